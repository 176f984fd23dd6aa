/*
 * Nests parts onto one sheet by placing them on the sheet's cell grid, either one at a time at the
 * best free spot or as rows of a repeated pattern. Callers set Corner and Direction, add parts and
 * call SetSheet, which resets all per-sheet state; then one of Nest, Nest2, GridNest or
 * GridNestMulti fills the sheet and returns a SheetResult. Each placement goes through PlacePart
 * or InsertPart. These write to the shared CurrentSheet.Grid occupancy, the AccGrid polygon index,
 * the Result list, NestedArea, NestedBox and MaxY. All searching happens in one frame chosen by
 * corner and direction, and every stored transform is mapped back through SheetTransformInverse.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System.Windows.Forms;
using DALVEREX.Genamo;

namespace DALVEREX.Nest
{
	public class NestEngine
	{
		public Sheet CurrentSheet;
		public List<NestPart> Parts = new List<NestPart>();
		/// <summary>
		/// Spatial index of sheet and placed polygons; PlacePartExact queries it for neighbours
		/// near a new part.
		/// </summary>
		public AccelerationGrid AccGrid;
		/// <summary>
		/// Cell size in world units; set it through GridSize so the parts get prepared again.
		/// </summary>
		private double gridsize = 1.0;
		/// <summary>
		/// Half of this is the offset each variant gets, so two neighbours end up this far apart.
		/// </summary>
		public double PartDistance = 4;
		/// <summary>
		/// When true, PlacePart first tries PlacePartExact and falls back to plain grid insertion
		/// if that throws.
		/// </summary>
		public bool ExactNesting = true; 
		private StartCorner corner;
		private NestDirection direction;
		public Matrix2d SheetTransform, SheetTransformInverse;
		public NestProgress ProgressFunc;
		public double pairutil = 0.85;
		/// <summary>
		/// Highest top edge, in grid cells, of anything placed on the current sheet; null until the
		/// first placement and cleared by SetSheet.
		/// </summary>
		public int? MaxY;
		public ToolSetup Tools = new ToolSetup();
		public List<Result> Result = new List<Result>();
		/// <summary>
		/// Set by any setting change; Prepare then prepares every part once and clears it.
		/// </summary>
		public bool NeedPrepare = true;
		/// <summary>
		/// Union of placed extents; Nest2 measures packing efficiency against it.
		/// </summary>
		public Extents2d NestedBox = new Extents2d();
		public bool CompareCG = true;
		public Random rnd;
		/// <summary>
		/// Sum of v.Area over placed variants; the numerator of Nest2's efficiency ratio.
		/// </summary>
		public double NestedArea;

		public NestEngine(Random rnd)
		{
			this.rnd = rnd;
		}

		public void AddPart(NestPart p)
		{
			Parts.Add(p);
			// Recomputes the sheet transform now; part preparation is deferred to the next
			// Prepare.
			SheetPrepare();
			NeedPrepare = true;
		}

		public void ResetParts()
		{
			foreach (NestPart part in Parts)
				part.Reset();
		}

		/// <summary>
		/// Needs CurrentSheet set. Copies OriginalGrid so earlier placements vanish, then seeds a
		/// 50x50 AccGrid with the sheet's own geometry so parts collide with it.
		/// </summary>
		public void ResetSheet()
		{
			Result.Clear();
			NestedArea = 0;
			NestedBox = new Extents2d();
			CurrentSheet.Grid = new SpanGrid(CurrentSheet.OriginalGrid);
			AccGrid = new AccelerationGrid(CurrentSheet.BBox, 50, 50);
			foreach (ExactPoly poly in CurrentSheet.TransformedGeometry)
			{
				NestedBox.Append(poly.Extents);
				AccGrid.Add(new ExactPoly(poly));
			}
			// Keeps the horizontal span of the sheet geometry but gives the box zero height at its
			// bottom.
			NestedBox.Top = NestedBox.Bottom;
			// Parts are prepared before NewSheet is called on each of them.
			Prepare();
			foreach (NestPart p in Parts)
				p.NewSheet();
		}

		public void SetSheet(Sheet s)
		{
			this.CurrentSheet = s;
			ResetSheet();
			// Cleared after ResetSheet so no placement height carries over from the previous
			// sheet.
			MaxY = null;
		}

		/// <summary>
		/// Per part: fill below MaxY one copy at a time, move rect above MaxY, maybe lay a pattern
		/// at a random rotation, then fill what is left. Any exception, including a cancel from
		/// ProgressFunc, yields null.
		/// </summary>
		public SheetResult GridNestMulti(List<NestPart> tonest, Extents2d rect)
		{
			try
			{
				for (int idx = 0; idx < tonest.Count; idx++)
				{
					NestPart prt = tonest[idx];
					while (true)
					{
						VariantPos vpos = NestPartCG(prt, -1);
						// While MaxY is null this loop exits at once, so it only fills gaps once
						// something has been placed.
						if (vpos == null || MaxY == null)
							break;
						if (MaxY != null)
						{
							if (vpos.pos.Y + vpos.v.Grid.Height >= MaxY)
								break;
						}
						PlacePart(vpos.v, vpos.pos);
					}
					if (MaxY != null)
						rect.Bottom = MaxY.Value * this.GridSize + CurrentSheet.Grid.Pos.Y * this.GridSize + PartDistance * 0.5 + GridSize;

					// Overlap tests run against this snapshot, while inserts go into
					// CurrentSheet.Grid.
					SpanGrid grid = new SpanGrid(CurrentSheet.Grid);

					if (prt.Count > 3 && prt.Rotation.Count > 1)
					{
						// Yields -1 to Count-1; -1 skips the pattern. With two rotations the
						// values are -1, 0 and 1, so a third of the runs skip it.
						int rndrot = rnd.Next(prt.Rotation.Count + 1) - 1;
						if (rndrot >= 0 && rndrot < prt.Rotation.Count)
							NestPartGridMulti(prt, rect, prt.Rotation[rndrot], grid);
					}
					while (true)
					{
						VariantPos vpos = NestPartCG(prt, -1);
						if (vpos == null)
							break;
						PlacePart(vpos.v, vpos.pos);
					}
				}
				SheetResult ret = new SheetResult(CurrentSheet, corner, direction, Tools);
				foreach (Result res in Result)
					ret.Add(res);
				return ret;

			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Tries quantities from MaxQty down to MinQty. The first quantity that yields a pattern is
		/// laid out and ends the loop. Pattern types 0, 1 and 2 are tried in turn, and each result
		/// is handed to the next call so only the best survives.
		/// </summary>
		private void NestPartGridMulti(NestPart p, Extents2d rect, double rot, SpanGrid grid)
		{
			for (int QTY = Tools.MaxQty; QTY >= Tools.MinQty; QTY--)
				if (p.Count >= QTY)
				{
					SingleNestResult resone = null; ;
					Variant curv = p.CreateRotVariant(rot, QTY, PartDistance * 0.5);
					resone = GridNestVariant(p, rect, resone, curv, 0);
					// Lets the UI process messages between the longer pattern searches.
					System.Windows.Forms.Application.DoEvents();
					resone = GridNestVariant(p, rect, resone, curv, 1);
					System.Windows.Forms.Application.DoEvents();
					resone = GridNestVariant(p, rect, resone, curv, 2); // grid
					System.Windows.Forms.Application.DoEvents();
					if (resone != null)
					{
						int largestHeight = Int32.MinValue;
						foreach (Matrix2d m in resone.Parts)
						{
							if (p.Count < QTY)
								break;
							Point pos;
							VariantPos vpos;
							// Moves the pattern so its extents' bottom-left lands on rect's
							// bottom-left.
							Matrix2d gridmatrix = m * Matrix2d.CreateTranslation(rect.Left - resone.Extents.Left, rect.Bottom - resone.Extents.Bottom);
							// A pattern part whose grid Y rises above every earlier one starts a
							// new row. Before that, single copies are packed into the space below
							// the previous row's start. On the first row largestHeight is
							// Int32.MinValue, so nothing fits there.
							if (InsertPart(curv, gridmatrix, grid, out pos) != null)
								if (pos.Y > largestHeight)
								{
									while (true)
									{
										vpos = NestPartCG(curv.Parent, -1);
										if (vpos == null)
											break;
										if (vpos.pos.Y + vpos.v.Grid.Height >= largestHeight)
											break;
										PlacePart(vpos.v, vpos.pos);
									}
									largestHeight = pos.Y;
								}
						}
						break;
					}
				}
		}

		/// <summary>
		/// Lays one pattern at rotation rot only when more than one copy remains, then places the
		/// rest one at a time.
		/// </summary>
		public SheetResult GridNest(NestPart prt, double rot, Extents2d rect, SpanGrid grid)
		{
			try
			{
				if (prt.Count > 1)
					NestPartGrid(prt, rect, rot, grid);
				while (true)
				{
					VariantPos vpos = NestPartCG(prt, -1);
					if (vpos == null)
						break;
					PlacePart(vpos.v, vpos.pos);
				}
				SheetResult ret = new SheetResult(CurrentSheet, corner, direction, Tools);
				foreach (Result res in Result)
					ret.Add(res);
				return ret;
			}
			catch (Exception)
			{
				return null;
			}
		}

		private void NestPartGrid(NestPart p, Extents2d rect, double rot, SpanGrid grid)
		{
			for (int QTY = Tools.MaxQty; QTY >= Tools.MinQty; QTY--)
				if (p.Count >= QTY)
				{
					SingleNestResult resone = null; ;
					Variant curv = p.CreateRotVariant(rot, QTY, PartDistance * 0.5);
					// Picks pattern type 0 to 3 at random: min box area, max box overlap, plain
					// grid or min centre distance.
					int rndmetot = rnd.Next(4);
					resone = GridNestVariant(p, rect, resone, curv, rndmetot);

					if (resone != null)
					{
						int largestHeight = Int32.MinValue;
						foreach (Matrix2d m in resone.Parts)
						{
							if (p.Count < QTY)
								break;
							Point pos;
							VariantPos vpos;
							Matrix2d gridmatrix = m * Matrix2d.CreateTranslation(rect.Left - resone.Extents.Left,
								rect.Bottom - resone.Extents.Bottom);
							if (InsertPart(curv, gridmatrix, grid, out pos) != null)
								if (pos.Y > largestHeight)
								{
									while (true)
									{
										vpos = NestPartCG(curv.Parent, -1);
										if (vpos == null)
											break;
										if (vpos.pos.Y + vpos.v.Grid.Height >= largestHeight)
											break;
										PlacePart(vpos.v, vpos.pos);
									}
									largestHeight = pos.Y;
								}
						}
						break;
					}
				}
		}

		/// <summary>
		/// Builds a layout of copies of var within rect. Unless the type is plain grid, a second
		/// copy transformed by m2 joins the first. CalcUV derives lattice vectors from all copies
		/// with a step of max(width, height)/100. Each of 30 shifts of the start is counted row by
		/// row, and the best result by CompareToAuto is kept. An unknown type becomes 2, a single
		/// copy.
		/// </summary>
		static SingleNestResult GridNestVariant(NestPart p, Extents2d rect, SingleNestResult res, Variant var, int type)
		{
			int UV_U_QTY = 100;
			Extents2d ext = new Extents2d();
			Extents2d extrot = new Extents2d();
			Extents2d everything = new Extents2d();
			List<Poly2d> polys = new List<Poly2d>();
			List<Poly2d> polys_all = new List<Poly2d>();
			foreach (ExactPoly ep in var.OffsetGeometry)
			{
				Poly2d d = new Poly2d(ep);
				ext.Append(d.Extents);
				polys.Add(new Poly2d(d));
				polys_all.Add(new Poly2d(d));
			}
			// everything covers both copies, and row offsets are measured from its corner.
			everything.Append(ext);
			Matrix2d m2 = new Matrix2d();
			if (type == 0)
				m2 = Pair.PairMinBoxArea(polys, UV_U_QTY);
			else if (type == 1)
				m2 = Pair.PairMaxBoxOverlap(polys, UV_U_QTY);
			else if (type == 3)
				m2 = Pair.PairMinCGDist(polys, UV_U_QTY);
			else if (type == 4)
				m2 = Pair.PairMinBoxLength(polys, UV_U_QTY);
			else
				type = 2;
			
			
			foreach (Poly2d d in polys)
			{
				Poly2d dnew = new Poly2d(d);
				if (type != 2)
				{
					dnew.Transform(m2);
					polys_all.Add(dnew);
					extrot.Append(dnew.Extents);
				}
			}

			if (type != 2)
				everything.Append(extrot);
			
			// Example: a part 200 by 80 gives a step of 200/100 = 2.
			SingleNest.CalcUV(polys_all, Math.Max(ext.Width, ext.Height) / UV_U_QTY, everything, out var u, out var v, true);
			var ext4u = ext;
			int i = 30;
			
			for (int rot = 0; rot < i; rot++)
			{
				SingleNestResult cur = new SingleNestResult(rect, p.Area);
				// Example: u.x=60, rot=5 and i=30 shift the first column by 10.
				double shift = u.x * (rot / (double)i);
				int idx = 0;
				int max = p.Count;
				max = 0;
				while (true)
				{
					List<Matrix2d> ok = new List<Matrix2d>();
					Extents2d done = new Extents2d();
					// Each pass counts copies that fit in row idx. The loop ends when a row adds
					// nothing.
					SingleNest.Count(shift + ext4u.Left - everything.Left, ext4u.Bottom - everything.Bottom, ext4u, u, v,
						rect.Width, rect.Height, ref ok, ref done, new Matrix2d(), idx);
					if (type != 2)
						SingleNest.Count(shift + extrot.Left - everything.Left, extrot.Bottom - everything.Bottom, extrot, u, v,
							rect.Width, rect.Height, ref ok, ref done, m2, idx);
					if (ok.Count <= 0)
						break;
					if (max > 0 && (ok.Count + cur.Count > max))
						break;
					foreach (Matrix2d m in ok)
						cur.Parts.Add(new Matrix2d(m));
					cur.Extents.Append(done);
					idx++;
				}
				
				// A non-null res from an earlier pattern type must be beaten to be replaced.
				if (res == null || cur.CompareToAuto(res) < 0)
				{
					res = cur;
					res.var = var;
				}
			}
			return res;
		}

		/// <summary>
		/// Places each instance once, in order, using its own RotationIndex. Instances that do not
		/// fit are skipped.
		/// </summary>
		public SheetResult Nest(List<NestPart> instances)
		{
			try
			{
				for (int i = 0; i < instances.Count; i++)
				{
					VariantPos vpos = NestPartCG(instances[i], instances[i].RotationIndex);
					if (vpos != null)
						PlacePart(vpos.v, vpos.pos);
				}
				SheetResult ret = new SheetResult(CurrentSheet, corner, direction, Tools);
				foreach (Result res in Result)
					ret.Add(res);
				return ret;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// For each quantity level from high to low, collects placeable variants whose Tools equals
		/// the level and whose Count does not exceed the copies left. If the part's preferred
		/// VariantIndex fits, it alone is used. Otherwise the VariantPos sort order picks one. The
		/// first level with any fit decides. rot=-1 allows every rotation.
		/// </summary>
		private VariantPos NestPartCG(NestPart p, int rot)
		{
			for (int QTY = Tools.MaxQty; QTY >= Tools.MinQty; QTY--)
			{
				List<VariantPos> ret = new List<VariantPos>();
				for (int j = 0; j < p.Variants.Count; j++)
				{
					Variant v = p.Variants[j];
					if (rot >= 0 && v.RotIndex != rot)
						continue;
					if (rot >= 0 && v.RotIndex != rot)
						continue;
					if (v.Tools != QTY)
						continue;
					if (v.Count > p.Count)
						continue;
					VariantPos vpos = NestVariant(v);
					if (vpos == null)
						continue;
					if (j == p.VariantIndex)
					{
						ret.Clear();
						ret.Add(vpos);
						break;
					}
					else
						ret.Add(vpos);
				}
				if (ret.Count > 0)
				{
					ret.Sort();
					return ret[0];
				}
			}
			return null;
		}

		/// <summary>
		/// Searches from the variant's last position. A failure marks the variant Done, so later
		/// calls skip it at once.
		/// </summary>
		private VariantPos NestVariant(Variant v)
		{
			if (v.Done)
				return null;
			Point pos = new Point(0, 0);
			bool res = CurrentSheet.Grid.Nest(v.OffsetGrid, v.Pos, CurrentSheet.Box, ref pos, 1);
			VariantPos vpos = null;
			if (res)
				vpos = new VariantPos(v, pos);
			v.Pos = pos;
			v.Done = !res;
			return vpos;
		}
		/// <summary>
		/// Keeps choosing among all parts until no variant of any part fits.
		/// </summary>
		public SheetResult Nest2(List<NestPart> instances)
		{
			try
			{
				while (true)
				{
					VariantPos vpos = NestPartCG2(instances, -1);
					if (vpos == null)
						break;
					PlacePart(vpos.v, vpos.pos);
				}
				SheetResult ret = new SheetResult(CurrentSheet, corner, direction, Tools);
				foreach (Result res in Result)
					ret.Add(res);
				return ret;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Takes each part's best variant at the highest quantity level that has one. Each
		/// candidate is scored as (NestedArea + its area) / area of NestedBox grown by its extents.
		/// Example: 600 placed, 200 candidate and a grown box of 1000 give 0.8. The return is a
		/// random entry of that list.
		/// </summary>
		private VariantPos NestPartCG2(List<NestPart> instances, int rot)
		{
			int maxt = Tools.MaxQty;
			for (int QTY = maxt; QTY >= Tools.MinQty; QTY--)
			{
				List<VariantPos> best_by_parts = new List<VariantPos>();
				
				foreach (NestPart p in instances)
				{
					List<VariantPos> ret = new List<VariantPos>();
					for (int j = 0; j < p.Variants.Count; j++)
					{
						Variant v = p.Variants[j];
						if (rot >= 0 && v.RotIndex != rot)
							continue;
						if (rot >= 0 && v.RotIndex != rot)
							continue;
						if (v.Tools != QTY)
							continue;
						if (v.Count > p.Count)
							continue;
						VariantPos vpos = NestVariant(v);
						if (vpos == null)
							continue;
						ret.Add(vpos);
					}
					if (ret.Count > 0)
					{
						ret.Sort();
						best_by_parts.Add(ret[0]);
					}
				}
				if (best_by_parts.Count > 0)
				{
					List<Pair<double, int>> eff = new List<Pair<double, int>>();
					int idx = 0;
					Extents2d tmpext = new Extents2d(NestedBox);
					tmpext.Append(best_by_parts[0].Extents);
					double resval = (NestedArea + best_by_parts[0].v.Area) / tmpext.Area;
					eff.Add(new Pair<double, int>(resval, idx));
					for (int i = 1; i < best_by_parts.Count; i++)
					{
						tmpext = new Extents2d(NestedBox);
						tmpext.Append(best_by_parts[i].Extents);
						double val = (NestedArea + best_by_parts[i].v.Area) / tmpext.Area;
						eff.Add(new Pair<double, int>(val, i));
						if (val > resval)
						{
							resval = val;
							idx = i;
						}
					}

					eff.Sort((Pair<double, int> p1, Pair<double, int> p2) => { return -p1.First.CompareTo(p2.First); });

					return best_by_parts[eff[rnd.Next(eff.Count)].Second];
				}
			}
			return null;
		}

		public SheetResult GetSheetResult()
		{
			SheetResult ret = new SheetResult(CurrentSheet, corner, direction, Tools);
			foreach (Result res in Result)
				ret.Add(res);
			return ret;
		}

		/// <summary>
		/// Draws a line, redraws the view and calls CoreAPI.Halt.
		/// </summary>
		void DrawArc(Point2d p1, Point2d p2, int col)
		{
			CadAPI.AddLine(p1, p2, col);
			CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
			CoreAPI.Halt();
		}

		/// <summary>
		/// Places a variant at grid cell pos, then tries to push it down and then left toward
		/// neighbours. Each push is applied only when the measured gap lies between 1e-6 and three
		/// cells. The moved real geometry, not the offset geometry, is rasterised into the sheet
		/// grid.
		/// </summary>
		void PlacePartExact(Variant v, Point pos)
		{
			NestedArea += v.Area;
			double DIST = 3 * GridSize;
			double xin, yin, xout, yout;
			double trx = 0, try1 = 0;
			// World offset = sheet cell's world position minus the variant offset grid's origin.
			CurrentSheet.Grid.GridToWorld(pos.X, pos.Y, out xout, out yout);
			v.OffsetGrid.GridToWorld(0, 0, out xin, out yin);
			Extents2d ext = new Extents2d();
			List<Poly2d> polys = new List<Poly2d>();
			foreach (ExactPoly poly in v.Geometry)
			{
				polys.Add(new Poly2d(poly));
				polys[polys.Count - 1].Translate(xout - xin, yout - yin);
			}
			List<Poly2d> offpolys = new List<Poly2d>();
			foreach (ExactPoly poly in v.OffsetGeometry)
			{
				offpolys.Add(new Poly2d(poly));
				offpolys[offpolys.Count - 1].Translate(xout - xin, yout - yin);
				ext.Append(offpolys[offpolys.Count - 1].Extents);
			}
			// Collects neighbours in a margin slightly wider than the largest push.
			ext.Offset(DIST * 1.1);
			List<Poly2d> nearpolys = new List<Poly2d>();
			foreach (ExactPoly poly in AccGrid.Collect(ext))
				nearpolys.Add(poly);
			
			double dx = BumpDistance.Distance(offpolys, nearpolys, Math.PI * 1.5, DIST, null);
			if (dx > 1e-6 && dx < DIST)
			{
				for (int i = 0; i < offpolys.Count; i++)
					offpolys[i].Translate(0, -dx);
				for (int i = 0; i < polys.Count; i++)
					polys[i].Translate(0, -dx);
				try1 = -dx;
			}
			double dy = BumpDistance.Distance(offpolys, nearpolys, Math.PI, DIST, null);
			if (dy > 1e-6 && dy < DIST)
			{
				for (int i = 0; i < polys.Count; i++)
					polys[i].Translate(-dy, 0);
				trx = -dy;
			}

			for (int i = 0; i < polys.Count; i++)
			{
				NestedBox.Append(polys[i].Extents);
				AccGrid.Add(new ExactPoly(polys[i]));
			}

			// Includes both pushes so the stored transform matches the inserted geometry.
			Matrix2d shiftMatrix = Matrix2d.CreateTranslation(xout - xin + trx, yout - yin + try1);
			
			SpanGrid newgrid = new SpanGrid(polys, GridSize);
			Point newpos = newgrid.Pos;
			CurrentSheet.Grid.Insert(newgrid, newpos.X - CurrentSheet.Grid.Pos.X, newpos.Y - CurrentSheet.Grid.Pos.Y);
			Result.Add(new Result(v.Parent, v.Transforms[0] * shiftMatrix * SheetTransformInverse, CurrentSheet,
				v.Transforms.Count, v.Sep));
		}


		/// <summary>
		/// Updates MaxY and the nested count first. A false return from ProgressFunc aborts with an
		/// exception that the public nest methods turn into null.
		/// </summary>
		public void PlacePart(Variant v, Point pos)
		{
			if (MaxY == null || pos.Y + v.Grid.Height > MaxY)
				MaxY = pos.Y + v.Grid.Height;
			v.Parent.Nested += v.Count;
			if (ProgressFunc != null)
				if (!ProgressFunc(v.Parent, v.Count))
					throw new Exception(ad.ajm.jtv());
			if (ExactNesting)
			{
				try
				{
					PlacePartExact(v, pos);
					return;
				}
				catch
				{
				}
			}
			double xin, yin, xout, yout;
			CurrentSheet.Grid.GridToWorld(pos.X, pos.Y, out xout, out yout);
			v.OffsetGrid.GridToWorld(0, 0, out xin, out yin);
			// Offset between the unoffset and offset grids' origins, so the part's own cells land
			// inside the footprint found for the offset shape. Example: Grid at (12,7) and
			// OffsetGrid at (10,5) insert at pos+(2,2).
			int dif_x = v.Grid.Pos.X - v.OffsetGrid.Pos.X,
				dif_y = v.Grid.Pos.Y - v.OffsetGrid.Pos.Y;
			CurrentSheet.Grid.Insert(v.Grid, pos.X + dif_x, pos.Y + dif_y);
			Matrix2d m = Matrix2d.CreateTranslation(xout - xin, yout - yin);
			Result.Add(new Result(v.Parent, v.Transforms[0] * m * SheetTransformInverse, CurrentSheet,
				v.Transforms.Count, v.Sep));
			List<Poly2d> polys = new List<Poly2d>();
			NestedArea += v.Area;
			foreach (ExactPoly poly in v.Geometry)
			{
				ExactPoly newly = new ExactPoly(poly);

				newly.Translate(xout - xin, yout - yin);
				NestedBox.Append(newly.Extents);
				AccGrid.Add(newly);
			}
		}

		/// <summary>
		/// Places a variant at a fixed transform m instead of searching. It succeeds only if its
		/// cells do not overlap the snapshot grid, and returns the world extents or null. AccGrid
		/// receives the polygons before the overlap test.
		/// </summary>
		public Extents2d InsertPart(Variant v, Matrix2d m, SpanGrid grid, out Point pos)
		{
			Extents2d result = new Extents2d();
			Extents2d desired = new Extents2d();
			List<Poly2d> newpolys = new List<Poly2d>();
			foreach (ExactPoly poly in v.Geometry)
			{
				ExactPoly newpoly = new ExactPoly(poly);
				newpoly.Transform(m);
				result.Append(newpoly.Extents);
				ExactPoly desirednewpoly = new ExactPoly(newpoly);
				desirednewpoly.Transform(SheetTransformInverse);
				desired.Append(desirednewpoly.Extents);
				newpolys.Add(new Poly2d(newpoly));
				AccGrid.Add(new ExactPoly(newpolys[newpolys.Count - 1]));
			}
			Matrix2d fine = new Matrix2d();
			Extents2d ext1 = new Extents2d();
			foreach (ExactPoly poly in v.Parent.Geometry)
			{
				ExactPoly testpoly = new ExactPoly(poly);
				testpoly.Transform(v.Transforms[0] * m * SheetTransformInverse);
				ext1.Append(testpoly.Extents);
			}
			// If the part geometry's bottom-left under the stored transform drifts from that of
			// the placed geometry by more than 5e-6, a translation closes the gap.
			if (desired.BottomLeft.Distance(ext1.BottomLeft) > 5e-6)
			{
				var dv = desired.BottomLeft - ext1.BottomLeft;
				fine = Matrix2d.CreateTranslation(dv.x, dv.y);
			}
			var newgrid = new SpanGrid(newpolys, GridSize);
			
			// Converts the new grid's absolute origin to a cell position relative to the sheet
			// grid.
			pos = new Point(newgrid.Pos.X - CurrentSheet.Grid.Pos.X, newgrid.Pos.Y - CurrentSheet.Grid.Pos.Y);
			if (!grid.Overlap(newgrid, pos.X, pos.Y))
			{
				CurrentSheet.Grid.Insert(newgrid, pos.X, pos.Y);
				Result.Add(new Result(v.Parent, v.Transforms[0] * m * SheetTransformInverse * fine, CurrentSheet, v.Tools, v.Sep));
				if (ProgressFunc != null)
					if (!ProgressFunc(v.Parent, v.Tools))
						throw new Exception(ad.ajm.jtv());
				// Counts v.Tools copies here, where PlacePart counts v.Count.
				v.Parent.Nested += v.Tools;
				if (MaxY == null || pos.Y + newgrid.Height > MaxY)
					MaxY = pos.Y + newgrid.Height;
				return result;
			}
			else
				return null;
		}

		public void Prepare()
		{
			SheetPrepare();
			if (NeedPrepare)
			{
				for (int i = 0; i < Parts.Count; i++)
					Parts[i].Prepare();
				NeedPrepare = false;
			}
		}

		/// <summary>
		/// Picks the rotation or mirror that maps the chosen corner and direction onto the one
		/// working frame. BottomLeft with Horizontal matches no case and keeps the identity.
		/// </summary>
		private void SheetPrepare()
		{
			SheetTransform = new Matrix2d();
			if (Corner == StartCorner.BottomLeft && Direction == NestDirection.Vertical)
				SheetTransform = Matrix2d.CreateRotation(Math.PI * 0.5) * Matrix2d.CreateScaling(-1, 1);
			else if (Corner == StartCorner.BottomRight && Direction == NestDirection.Horizontal)
				SheetTransform = Matrix2d.CreateScaling(-1, 1);
			else if (Corner == StartCorner.BottomRight && Direction == NestDirection.Vertical)
				SheetTransform = Matrix2d.CreateRotation(-Math.PI * 0.5);
			else if (Corner == StartCorner.TopRight && Direction == NestDirection.Horizontal)
				SheetTransform = Matrix2d.CreateRotation(Math.PI);
			else if (Corner == StartCorner.TopRight && Direction == NestDirection.Vertical)
				SheetTransform = Matrix2d.CreateRotation(-Math.PI * 0.5) * Matrix2d.CreateScaling(-1, 1);
			else if (Corner == StartCorner.TopLeft && Direction == NestDirection.Horizontal)
				SheetTransform = Matrix2d.CreateScaling(1, -1);
			else if (Corner == StartCorner.TopLeft && Direction == NestDirection.Vertical)
				SheetTransform = Matrix2d.CreateRotation(Math.PI * 0.5);
			SheetTransformInverse = SheetTransform.Inverse;
		}

		/// <summary>
		/// Returns null for null input; otherwise rasterises the polygons at the given cell size.
		/// </summary>
		public static SpanGrid CreateGrid(List<ExactPoly> polys, double gridsize)
		{
			if (polys == null)
				return null;
			List<Poly2d> polms = new List<Poly2d>();
			foreach (ExactPoly poly in polys)
				polms.Add(poly);
			return new SpanGrid(polms, gridsize);
		}

		/// <summary>
		/// Returns a new list, so callers can change it without affecting Result.
		/// </summary>
		public List<Result> GetResult()
		{
			List<Result> lst = new List<Result>();
			foreach (Result res in Result)
				lst.Add(res);
			return lst;
		}

		public double GridSize
		{
			get { return this.gridsize; }
			set
			{
				gridsize = value;
				NeedPrepare = true;
			}
		}

		public StartCorner Corner
		{
			get
			{
				return corner;
			}
			set
			{
				corner = value;
				SheetPrepare();
				NeedPrepare = true;
			}
		}

		public double PairUtil
		{
			get
			{
				return pairutil;
			}
			set
			{
				pairutil = value;
				SheetPrepare();
				NeedPrepare = true;
			}
		}

		public NestDirection Direction
		{
			get
			{
				return direction;
			}
			set
			{
				// Auto is rejected; a concrete direction is needed to choose the transform.
				if (value == NestDirection.Auto)
					throw new Exception(ad.ajm.jtw());
				direction = value;
				SheetPrepare();
				NeedPrepare = true;
			}
		}

	}
}
