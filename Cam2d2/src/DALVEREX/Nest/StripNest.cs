/*
 * Nests parts inside a strip by shrinking its length and removing overlaps. Run sweeps over the
 * active parts, and MovePart slides each one along x or y with InsertPart to a position of least
 * penalized overlap. Each pair's overlap data lives in the shared PartStat matrix stat, which
 * RemovePart, FindMin, SaveState and RestoreState update in turn. Parts are added with AddPart and
 * the sheet is set before Initialize, which must come before Run.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;

namespace DALVEREX.Nest
{
	public class StripNest
	{
		public List<StripPart> parts = new List<StripPart>();

		public Extents2d sheet;
		/// <summary>
		/// Symmetric: stat[i,j] and stat[j,i] refer to the same PartStat per unordered pair; the
		/// diagonal stays null.
		/// </summary>
		public PartStat[,] stat;

		public double maxarea;
		public double lambda;

		public int totcount;

		public double partarea;

		/// <summary>
		/// Scratch copy of one column of stat, one entry per part, filled by SaveState and copied
		/// back by RestoreState.
		/// </summary>
		private List<PartStat> row = new List<PartStat>();
		private Extents2d statebb = new Extents2d();
		private Matrix2d statemat = new Matrix2d();
		private Point2d statept = new Point2d();
		private Random rnd = new Random();
		/// <summary>
		/// Checked on every sweep of Run; when set, Run erases its preview and returns false.
		/// </summary>
		public static bool done;

		public StripNest()
		{
		}

		/// <summary>
		/// Deep copy that keeps the shared-object symmetry of stat in the new matrix; row gets
		/// fresh entries built from lambda.
		/// </summary>
		public StripNest(StripNest sn)
		{
			sheet = new Extents2d(sn.sheet);
			maxarea = sn.maxarea;
			lambda = sn.lambda;
			totcount = sn.totcount;
			partarea = sn.partarea;
			foreach (var p in sn.parts)
			{
				parts.Add(new StripPart(p));
				row.Add(new PartStat(lambda));
			}
			stat = new PartStat[parts.Count, parts.Count];
			for (int i = 0; i < parts.Count; i++)
			{
				for (int j = i + 1; j < parts.Count; j++)
				{
					var p = new PartStat(sn.stat[i, j]);
					stat[i, j] = p;
					stat[j, i] = p;
				}
			}
		}

		/// <summary>
		/// Returns true once the augmented overlap reaches zero, with sheet.Right trimmed to the
		/// parts; it returns false when Escape is held or done is set.
		/// </summary>
		public bool Run()
		{
			List<LinkListNode<Entity>> plot = new List<LinkListNode<Entity>>();

			rnd = new Random();
			List<int> indices = new List<int>();
			for (int i = 0; i < parts.Count; i++)
				indices.Add(i);
			int count = parts.Count;
			// With 10 parts, penalties reset after 500 stale sweeps and the length is relaxed
			// after 1000.
			int stopafter = 5 * count * count;
			int stopafter2 = 10 * count * count;
			// ud is the length at which the total part area would exactly fill the strip height,
			// so the strip is never set shorter than that.
			double ud = partarea / sheet.Height;
			double rf = 0.01;
			double maxl = sheet.Width;

			ResetPenalties();

			// The first length is 1% below the sheet width, e.g. 990 for width 1000.
			double l = maxl * (1.0 - rf);
			if (l < ud)
				l = ud;
			SetLength(l);

			LengthDecreased();
			int iters = 0;
			int stalecount = 0;
			int stalecount2 = 0;
			ActivateAll();
			double ov = AugmentedOverlap();
			while (ov > 0.0)
			{
				// Holding Ctrl draws the current positions; plot keeps those entities so they can
				// be erased later.
				if (CoreAPI.IsControlDown())
					PlotSolution(plot);
				Application.DoEvents();
				if (CoreAPI.IsEscapeDown() || done)
				{
					CoreAPI.CurrentDrawing.EraseEntities(plot);
					plot.Clear();
					return false;
				}

				if (stalecount > stopafter || rnd.NextDouble() < 0.001)
				{
					stalecount = 0;
					ResetPenalties();
					ActivateAll();
				}
				if (stalecount2 > stopafter2)
				{
					stalecount2 = 0;
					// Shrinking rf lengthens the strip back toward maxl: rf 0.01 to 0.007 moves l
					// from 990 to 993 for width 1000, so no parts need relocating.
					rf *= 0.7;
					l = maxl * (1.0 - rf);
					if (l < ud)
						l = ud;
					SetLength(l);
					ActivateAll();
				}

				int count2 = 0;
				// Parts are moved in a fresh random order each sweep.
				Calc.RandomShuffle(indices, rnd);
				foreach (int i in indices)
				{
					if (parts[i].active)
					{
						Application.DoEvents();
						MovePart(i);
						count2++;
					}
				}
				double newov = AugmentedOverlap();
				if (newov <= 0.0) break;
				double r = ov / newov;
				if (newov > ov)
				{
					r = ov / newov;
				}
				// With no active parts, or a gain under 0.1% (ov 100 to newov 99.95 gives r of
				// about 1.0005), the search is stuck, so the worst pair is penalized.
				if (count2 == 0 || (r >= 1.0 && r < 1.001))
				{
					ov = AugmentedOverlap();
					Penalize();
				}
				else
					ov = newov;
				stalecount++;
				iters++;
				stalecount2++;
			}

			// Trims the sheet to the right edge of the non-stationary parts.
			sheet.Right = PartExtents().Right;
			CoreAPI.CurrentDrawing.EraseEntities(plot);
			plot.Clear();
			return true;
		}

		private void PlotSolution(List<LinkListNode<Entity>> p)
		{
			// Drops the previous preview before drawing the new one.
			CoreAPI.CurrentDrawing.EraseEntities(p);
			p.Clear();

			foreach (StripPart sp in this.parts)
				p.AddRange(CadAPI.AddRegion(sp.Part, -11534243));
			CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
		}

		public double Utilization
		{
			// Total part area over sheet area, meaningful after Run trims sheet.Right.
			get { return partarea / sheet.Area; }
		}

		public Extents2d PartExtents()
		{
			Extents2d ext = new Extents2d();
			foreach (StripPart sp in parts)
			{
				// Stationary parts do not count toward the used extent.
				if (sp.stationary) continue;
				ext.Append(sp.Extents);
			}
			return ext;
		}

		public void SetSheet(Extents2d sheet)
		{
			this.sheet = new Extents2d(sheet);
		}

		public void AddPart(Cam2d2.EntityPart prt, int rot, bool mirror)
		{
			// rot is in degrees and is converted to radians.
			StripPart sp = new StripPart(prt, rot * (Math.PI / 180.0), mirror);
			parts.Add(sp);
			if (sp.area > maxarea)
				maxarea = sp.area;
		}

		public void Initialize()
		{
			// The penalty weight is 2% of the largest part area, e.g. 10 for maxarea 500.
			lambda = maxarea * 0.02;
			stat = new PartStat[parts.Count, parts.Count];
			partarea = 0;
			for (int i = 0; i < parts.Count; i++)
			{
				partarea += parts[i].area;
				row.Add(new PartStat(lambda));
				for (int j = i + 1; j < parts.Count; j++)
				{
					var p = new PartStat(lambda);
					stat[i, j] = p;
					stat[j, i] = p;
				}
			}
			sheet.Right = PartExtents().Right;
		}

		/// <summary>
		/// Paired with RestoreState, this lets MovePart keep the stat column of its best trial
		/// while it tries other placements.
		/// </summary>
		public void SaveState(int idx)
		{
			for (int i = 0; i < parts.Count; i++)
			{
				if (i == idx) continue;
				row[i].CopyFrom(stat[i, idx]);
			}
		}

		public void RestoreState(int idx)
		{
			for (int i = 0; i < parts.Count; i++)
			{
				if (i == idx) continue;
				stat[i, idx].CopyFrom(row[i]);
			}
		}

		/// <summary>
		/// FindMin adds coefficients into these entries, so each insertion attempt is preceded by a
		/// reset of the part's pairs.
		/// </summary>
		public void RemovePart(int idx)
		{
			for (int i = 0; i < parts.Count; i++)
			{
				if (i == idx) continue;
				stat[i, idx].Reset();
			}
		}

		/// <summary>
		/// Places the part at the start of the sliding axis, keeping ptpos on the other axis, then
		/// finds the slide distance t in [mint, maxt] with least penalized overlap. pt receives the
		/// final position and area the minimum.
		/// </summary>
		public bool InsertPart(int idx, Point2d ptpos, bool horizontal, ref Point2d pt, ref double area)
		{
			double op = horizontal ? ptpos.y : ptpos.x;
			StripPart part = parts[idx];
			Extents2d bm = part.Extents;
			double hd = horizontal ? bm.Width * 0.5 : bm.Height * 0.5;
			pt = horizontal ? new Point2d(sheet.Left - hd, op) : new Point2d(op, sheet.Bottom - hd);
			part.MoveTo(pt);

			// Check for part sticking out of sheet
			if (bm.Top > sheet.Top + 1e-6 & horizontal) return false;
			if (bm.Bottom < sheet.Bottom - 1e-6 & horizontal) return false;
			if (bm.Left < sheet.Left - 1e-6 && !horizontal) return false;
			if (bm.Right > sheet.Right + 1e-6 && !horizontal) return false;

			// Example with sheet Left 0, width 1000 and part width 40: the start center is -20,
			// t=40 puts the left edge at 0, and t=1000 puts the right edge at 1000.
			double mint = hd * 2 ;
			double maxt = horizontal ? sheet.Width : sheet.Height;

			List<BreakPoint> lst = new List<BreakPoint>();
			List<int> idxlst = new List<int>();
			for (int i = 0; i < parts.Count; i++)
			{
				if (i == idx)
					continue;
				// Only parts whose extents share the band across the sliding direction can be met
				// while sliding.
				if (horizontal && !OverlapHor(bm, parts[i].Extents))
					continue;
				if (!horizontal && !OverlapVer(bm, parts[i].Extents))
					continue;
				idxlst.Add(i);
				foreach (Poly2d mp in parts[idx].Part)
				{
					int edgec = mp.EdgeCount;
					for (int mk = 1; mk <= edgec; mk++)
					{
						Line2d lnm = new Line2d(mp.Points[mk - 1], mp.Points[mk % edgec]);
						foreach (Poly2d p in parts[i].Part)
						{
							int c = p.EdgeCount;
							for (int j = 1; j <= c; j++)
							{
								Point2d p1 = p.Points[j - 1];
								Point2d p2 = p.Points[j % c];
								AddBreakPoints(lst, lnm.Start, lnm.End, idx, p1, p2, i, maxt, horizontal);
							}
						}
					}
				}
			}
			// These zero-coefficient sentinels make FindMin evaluate both ends of the range; i1
			// equals i2, so no pair is credited.
			lst.Add(new BreakPoint(mint, 0, 0, 0, idx, idx));
			lst.Add(new BreakPoint(maxt, 0, 0, 0, idx, idx));
			lst.Sort();

			double t = FindMin(lst, mint, maxt, idxlst, ref area, horizontal);
			if (horizontal)
				pt.Translate(t, 0);
			else
				pt.Translate(0, t);
			totcount++;
			return true;
		}

		public bool OverlapHor(Extents2d bm, Extents2d bs)
		{
			// Open intervals: edges that merely touch do not count as overlapping.
			if (bm.Top <= bs.Bottom || bm.Bottom >= bs.Top)
				return false;
			return true;
		}

		public bool OverlapVer(Extents2d bm, Extents2d bs)
		{
			if (bm.Right <= bs.Left || bm.Left >= bs.Right)
				return false;
			return true;
		}

		public void UpdateOverlap(double t, int idx1, List<int> pidx)
		{
			foreach (int i in pidx)
				stat[i, idx1].UpdateMinOverlap(t);
		}

		public double Overlap()
		{
			double o = 0;
			for (int i = 0; i < parts.Count; i++)
				for (int j = i + 1; j < parts.Count; j++)
					o += stat[i, j].Overlap;
			return o;
		}

		public double AugmentedOverlap()
		{
			double o = 0;
			for (int i = 0; i < parts.Count; i++)
				for (int j = i + 1; j < parts.Count; j++)
					o += stat[i, j].AugmentedOverlap();
			return o;
		}

		public void Activate(int idx)
		{
			for (int i = 0; i < parts.Count; i++)
			{
				if (i == idx) continue;
				if (stat[i, idx].Overlap > 0)
					parts[i].active = true;
			}
		}

		public double Overlap(int idx)
		{
			double ov = 0;
			for (int i = 0; i < parts.Count; i++)
			{
				if (i == idx) continue;
				ov += stat[i, idx].Overlap;
			}
			return ov;
		}

		public double AugmentedOverlap(int idx)
		{
			double ov = 0;
			for (int i = 0; i < parts.Count; i++)
			{
				if (i == idx) continue;
				ov += stat[i, idx].AugmentedOverlap();
			}
			return ov;
		}

		public void ResetPenalties()
		{
			for (int i = 0; i < parts.Count; i++)
			{
				for (int j = i + 1; j < parts.Count; j++)
				{
					stat[i, j].Penalty = 0;
				}
			}
		}

		/// <summary>
		/// Adds up the sorted breakpoints so that, from each T on, the overlap is acloc*t*t +
		/// bcloc*t + cloc, and evaluates it plus the penalty only at breakpoints. If maxt &lt;
		/// mint, nothing is evaluated, so it returns 0 and leaves mina at double.MaxValue.
		/// </summary>
		double FindMin(List<BreakPoint> f, double mint, double maxt, List<int> pidx, ref double mina, bool horizontal)
		{
			double a = (mint + maxt) * 0.5;
			double mintc = 0;
			double acloc = 0, bcloc = 0, cloc = 0;
			mina = double.MaxValue;
			double eps = 0.000000001;
			int i1 = f[0].i1;
			for (int i = 0; i < f.Count; i++)
			{
				acloc += f[i].A;
				bcloc += f[i].B;
				cloc += f[i].C;
				int i2 = f[i].i2;
				double t = f[i].T;
				double tofs = i == f.Count - 1 ? t : f[i + 1].T;
				// The per-pair coefficients are kept in stat so that GetPenalty and UpdateOverlap
				// can evaluate each pair alone.
				if (i1 != i2)
				{
					stat[i1, i2].A += f[i].A;
					stat[i1, i2].B += f[i].B;
					stat[i1, i2].C += f[i].C;
				}
				// Coincident breakpoints are summed before any evaluation.
				if (i < f.Count - 1 && Calc.Equals(t, tofs))
					continue;
				if (tofs <= mint) continue;
				if (t < mint) continue;
				// Past the midpoint a, a value within eps of the best still replaces it; before
				// the midpoint it must beat the best by eps.
				double ddir = t > a ? -1 : 1;
				double zt = acloc * t * t + bcloc * t + cloc + GetPenalty(i1, t, pidx);
				if (zt < mina - eps * ddir)
				{
					mintc = t;
					mina = zt;
					UpdateOverlap(mintc, i1, pidx);
				}
				// Zero overlap cannot be improved, so the scan stops.
				if (mina <= 0.0)
				{
					mina = 0;
					break;
				}
			}
			return mintc;
		}

		private double GetPenalty(int idx, double t, List<int> pidx)
		{
			double p = 0;
			foreach (int i in pidx)
			{
				if (stat[idx, i].Penalty <= 0) continue;
				// Adds lambda times the penalty only for pairs still overlapping at t, e.g. 10 * 2
				// = 20.
				if (stat[idx, i].A * t * t + stat[idx, i].B * t + stat[idx, i].C > 1e-6)
					p += lambda * stat[idx, i].Penalty;
			}
			return p;
		}

		private bool GE(double a, double b)
		{
			if (Math.Abs(a - b) <= 1e-9) return true;
			return a > b;
		}

		private bool LE(double a, double b)
		{
			if (Math.Abs(a - b) <= 1e-9) return true;
			return a < b;
		}

		void AddBreakPoints2(List<BreakPoint> bps, Point2d pm1, Point2d pm2, int pl1, Point2d ps1, Point2d ps2, int pl2, double maxt, bool horizontal)
		{
			bool m1f = false;
			bool s1f = false;
			double c, d, eq, ep;
			c = d = eq = ep = 0;
			if (horizontal)
			{
				if (Calc.Equals(pm1.y, pm2.y))
					return;
				if (Calc.Equals(ps1.y, ps2.y))
					return;
				// swap on y if needed
				if (pm1.y > pm2.y)
				{
					Point2d t = pm1;
					pm1 = pm2;
					pm2 = t;
					m1f = true;
				}
				if (ps1.y > ps2.y)
				{
					Point2d t = ps1;
					ps1 = ps2;
					ps2 = t;
					s1f = true;
				}
				// one moving left, other moving right
				if (m1f == s1f) return;
				// intervals on y do not overlap
				if (LE(pm2.y, ps1.y) || GE(pm1.y, ps2.y))
					return;

				// Calculate difference between x 
				if (pm1.y >= ps1.y)
				{
					c = GetX(ps1, ps2, pm1.Y) - pm1.X;
					ep = pm1.y;
				}
				else
				{
					c = ps1.x - GetX(pm1, pm2, ps1.y);
					ep = ps1.y;
				}

				if (pm2.y <= ps2.y)
				{
					d = GetX(ps1, ps2, pm2.y) - pm2.x;
					eq = pm2.y;
				}
				else
				{
					d = ps2.x - GetX(pm1, pm2, ps2.y);
					eq = ps2.y;
				}
			}
			else
			{
				if (Calc.Equals(pm1.x, pm2.x))
					return;
				if (Calc.Equals(ps1.x, ps2.x))
					return;
				// swap on x if needed
				if (pm1.x > pm2.x)
				{
					Point2d t = pm1;
					pm1 = pm2;
					pm2 = t;
					m1f = true;
				}
				if (ps1.x > ps2.x)
				{
					Point2d t = ps1;
					ps1 = ps2;
					ps2 = t;
					s1f = true;
				}
				// one moving down, other moving up
				if (m1f == s1f) return;
				// intervals on x do not overlap
				if (LE(pm2.x, ps1.x) || GE(pm1.x, ps2.x))
					return;

				// Calculate difference between y 
				if (pm1.x >= ps1.x)
				{
					c = GetY(ps1, ps2, pm1.x) - pm1.y;
					ep = pm1.x;
				}
				else
				{
					c = ps1.Y - GetY(pm1, pm2, ps1.x);
					ep = ps1.x;
				}

				if (pm2.x <= ps2.x)
				{
					d = GetY(ps1, ps2, pm2.x) - pm2.y;
					eq = pm2.x;
				}
				else
				{
					d = ps2.y - GetY(pm1, pm2, ps2.x);
					eq = ps2.x;
				}
			}

			if (c > maxt && d > maxt)
				return;

			// always order c <= d
			if (c > d)
			{
				double swap = c;
				c = d;
				d = swap;
			}

			double k = eq - ep;
			double cm = m1f ? -1 : 1;
			if (!horizontal) cm = -cm;

			// c and d are the same
			if (Calc.Equals(c, d))
			{
				if (c <= maxt)
					bps.Add(new BreakPoint(c, 0, 2 * k * cm, pl1, pl2));
				return;
			}

			// c <= t <= d
			double g = 2 * k * c / (c - d);
			double h = (2 * k - g) / d;
			double aq = 2 * k - g;
			double lq = -h;

			if (c <= maxt)
				bps.Add(new BreakPoint(c, h * cm, g * cm, pl1, pl2));
			if (d <= maxt)
				bps.Add(new BreakPoint(d, lq * cm, aq * cm, pl1, pl2));
		}

		/// <summary>
		/// Adds breakpoints for the overlap swept between a moving edge and a fixed edge as the
		/// moving part slides by t. Edges that run along the sliding direction add nothing.
		/// </summary>
		void AddBreakPoints(List<BreakPoint> bps, Point2d pm1, Point2d pm2, int pl1, Point2d ps1, Point2d ps2, int pl2, double maxt, bool horizontal)
		{
			bool m1f = false;
			bool s1f = false;
			double c, d, eq, ep;
			c = d = eq = ep = 0;
			if (horizontal)
			{
				if (Calc.Equals(pm1.y, pm2.y))
					return;
				if (Calc.Equals(ps1.y, ps2.y))
					return;
				// swap on y if needed
				if (pm1.y > pm2.y)
				{
					Point2d t = pm1;
					pm1 = pm2;
					pm2 = t;
					m1f = true;
				}
				if (ps1.y > ps2.y)
				{
					Point2d t = ps1;
					ps1 = ps2;
					ps2 = t;
					s1f = true;
				}
				// intervals on y do not overlap
				if (LE(pm2.y, ps1.y) || GE(pm1.y, ps2.y))
					return;

				// Calculate difference between x 
				if (pm1.y >= ps1.y)
				{
					// c and d are the gaps along the sliding axis at the ends, ep and eq, of the
					// shared span across it.
					c = GetX(ps1, ps2, pm1.Y) - pm1.X;
					ep = pm1.y;
				}
				else
				{
					c = ps1.x - GetX(pm1, pm2, ps1.y);
					ep = ps1.y;
				}

				if (pm2.y <= ps2.y)
				{
					d = GetX(ps1, ps2, pm2.y) - pm2.x;
					eq = pm2.y;
				}
				else
				{
					d = ps2.x - GetX(pm1, pm2, ps2.y);
					eq = ps2.y;
				}
			}
			else
			{
				if (Calc.Equals(pm1.x, pm2.x))
					return;
				if (Calc.Equals(ps1.x, ps2.x))
					return;
				// swap on x if needed
				if (pm1.x > pm2.x)
				{
					Point2d t = pm1;
					pm1 = pm2;
					pm2 = t;
					m1f = true;
				}
				if (ps1.x > ps2.x)
				{
					Point2d t = ps1;
					ps1 = ps2;
					ps2 = t;
					s1f = true;
				}
				// intervals on x do not overlap
				if (LE(pm2.x, ps1.x) || GE(pm1.x, ps2.x))
					return;

				// Calculate difference between y 
				if (pm1.x >= ps1.x)
				{
					c = GetY(ps1, ps2, pm1.x) - pm1.y;
					ep = pm1.x;
				}
				else
				{
					c = ps1.Y - GetY(pm1, pm2, ps1.x);
					ep = ps1.x;
				}

				if (pm2.x <= ps2.x)
				{
					d = GetY(ps1, ps2, pm2.x) - pm2.y;
					eq = pm2.x;
				}
				else
				{
					d = ps2.y - GetY(pm1, pm2, ps2.x);
					eq = ps2.x;
				}
			}

			// Contact begins beyond the range, so nothing is added.
			if (c > maxt && d > maxt)
				return;

			// always order c <= d
			if (c > d)
			{
				double swap = c;
				c = d;
				d = swap;
			}

			// Between c and d the area is k*(t-c)^2/(2h), and past d it grows linearly as k*t -
			// k*d + k*h/2. Example: k=2, c=1, d=3 gives 2 at t=3 and 4 at t=4.
			double k = eq - ep;
			double h = d - c;
			// cm is -1 when both edges run the same way along that axis and +1 otherwise; FindMin
			// sums these signed terms over all edge pairs.
			double cm = s1f == m1f ? -1 : 1;

			double eb = 0;
			double ac = 0;
			double lq = 0;
			if (Math.Abs(h) > 1e-9)
			{
				eb = k / (2 * h);
				ac = -k * c / h;
				lq = k * c * c / (2 * h);
			}
			else
			{
				// When c equals d the quadratic part vanishes, and only the linear term k*(t-d)
				// from d on remains.
				h = 0;
			}

			if (c <= maxt)
				bps.Add(new BreakPoint(c, eb * cm, ac * cm, lq * cm, pl1, pl2));
			if (d <= maxt)
			{
				double aq = -k * d + k * h / 2;
				bps.Add(new BreakPoint(d, -eb * cm, (k - ac) * cm, (aq - lq) * cm, pl1, pl2));
			}
		}

		private double GetX(Point2d a, Point2d b, double y)
		{
			double x1 = b.x - a.x;
			double y1 = b.y - a.y;
			if (x1 != 0)
			{
				// Vertical segments return a.x; horizontal ones never reach here because
				// AddBreakPoints filters them out.
				return (y - a.y) / (y1 / x1) + a.x;
			}
			else
			{
				return a.x;
			}
		}

		private double GetY(Point2d a, Point2d b, double x)
		{
			double x1 = b.x - a.x;
			double y1 = b.y - a.y;
			if (y1 != 0)
			{
				return (x - a.x) / (x1 / y1) + a.y;
			}
			else
			{
				return a.y;
			}
		}

		internal void SetLength(double l)
		{
			this.sheet.Right = this.sheet.Left + l;
		}

		/// <summary>
		/// Each non-stationary part past the right edge is reinserted by horizontal sliding at a
		/// random height that fits, e.g. a center between 10 and 90 for a sheet from 0 to 100 and a
		/// part 20 high.
		/// </summary>
		internal void LengthDecreased()
		{
			// Move parts that stick out beyond the right edge of the sheet
			for (int i = 0; i < parts.Count; i++)
			{
				if (parts[i].stationary) continue;

				Extents2d ext = parts[i].Extents;
				if (ext.Right > this.sheet.Right + 1e-6)
				{
					Point2d pt1 = ext.Center;
					RemovePart(i);

					Point2d pt = new Point2d();
					double area = 0;

					double b1 = this.sheet.Bottom + ext.Height * 0.5;
					double b2 = this.sheet.Top - ext.Height * 0.5;
					pt1.y = rnd.NextDouble() * (b2 - b1) + b1;
					InsertPart(i, pt1, true, ref pt, ref area);
					parts[i].MoveTo(pt);
					parts[i].active = true;
					Activate(i);
				}
			}
		}

		/// <summary>
		/// Tries every entry of sp.lst with both slide directions in random order, keeps the least
		/// overlap, and restores that trial's stat column. If no insertion succeeds, idx becomes -1
		/// and the part keeps its position.
		/// </summary>
		internal void MovePart(int i)
		{
			StripPart sp = parts[i];
			if (sp.stationary)
				return;

			double t = AugmentedOverlap(i);
			if (t <= 0)
				sp.active = false;
			List<int> idxlst = new List<int>();
			for (int j = 0; j < parts.Count; j++)
			{
				if (i == j || stat[i, j].Overlap <= 0)
					continue;
				idxlst.Add(j);
			}

			// find a new position for shape i such that the				    
			// overlap with other parts is minimized
			Point2d pt = sp.Extents.Center;
			Point2d min_pt = new Point2d(pt);
			int min_idx = -1;
			double mina = -1;

			Calc.RandomShuffle(sp.lst, rnd);
			foreach (int k in sp.lst)
			{
				double marea = 0;
				sp.idx = k;
				Point2d ipt = new Point2d();
				RemovePart(i);
				RemovePart(i);
				bool horizontal = rnd.NextDouble() < 0.5;
				if (InsertPart(i, pt, horizontal, ref ipt, ref marea))
				{
					if (min_idx < 0 || marea < mina)
					{
						SaveState(i);
						min_pt = ipt;
						min_idx = k;
						mina = marea;
						if (mina <= 0) break;
					}
				}
				RemovePart(i);
				if (InsertPart(i, pt, !horizontal, ref ipt, ref marea))
				{
					if (min_idx < 0 || marea < mina)
					{
						SaveState(i);
						min_pt = ipt;
						min_idx = k;
						mina = marea;
						if (mina <= 0) break;
					}
				}
			}
			sp.idx = min_idx;
			sp.MoveTo(min_pt);
			RestoreState(i);
			mina = AugmentedOverlap(i);

			// An unchanged overlap means the move gained nothing, so the part sleeps until
			// something activates it again.
			if (Calc.Equals(mina, t))
			{
				sp.active = false;
				return;
			}

			// Parts that overlapped before the move and parts overlapping after it are woken.
			foreach (int j in idxlst)
				parts[j].active = true;
			Activate(i);
		}

		internal void Penalize()
		{
			int s1 = -1;
			int s2 = -1;
			double maxv = 0;
			for (int i = 0; i < parts.Count; i++)
			{
				for (int j = i + 1; j < parts.Count; j++)
				{
					double v = stat[i, j].Utility();
					if (v > maxv)
					{
						s1 = i;
						s2 = j;
						maxv = v;
					}
				}
			}
			// When no pair has positive utility, nothing is penalized.
			if (s1 < 0) return;
			stat[s1, s2].Penalty++;
			parts[s1].active = true;
			parts[s2].active = true;
		}

		internal void ActivateAll()
		{
			foreach (StripPart sp in parts)
				sp.active = true;
		}

		internal void AddSheet(Cam2d2.EntitySheet sht)
		{
			this.sheet = sht.Extents;
		}
	}

	/// <summary>
	/// Marks a slide distance T from which A, B and C are added to the overlap quadratic of moving
	/// part i1 against part i2; CompareTo orders breakpoints by T for the sort in InsertPart.
	/// </summary>
	public class BreakPoint : IComparable
	{
		public double T;
		public double A;
		public double B;
		public double C;
		public int i1 = -1;
		public int i2 = -1;

		public BreakPoint(double t, double a, double b, double c, int idx1, int idx2)
		{
			this.T = t;
			this.A = a;
			this.B = b;
			this.C = c;
			this.i1 = idx1;
			this.i2 = idx2;
		}

		public BreakPoint(double t, double b, double c, int idx1, int idx2)
		{
			this.T = t;
			this.A = 0;
			this.B = b;
			this.C = c;
			this.i1 = idx1;
			this.i2 = idx2;
		}

		public int CompareTo(object obj)
		{
			BreakPoint f = obj as BreakPoint;
			return this.T.CompareTo(f.T);
		}
	}
}
