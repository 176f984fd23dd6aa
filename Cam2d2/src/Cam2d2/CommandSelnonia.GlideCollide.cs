/*
 * Provides interactive 2D commands: a radial lens remap of a selected image, and cursor-driven
 * dragging of moving geometry that stops at stationary geometry and slides along it. In the drag
 * commands, each cursor update goes to ResolveMovement. ResolveMovement calls GBump, which rotates
 * both shapes so the motion runs along +x and then uses GShoot to find how far vertices can travel
 * before hitting edges. CalcNewDirs then turns the contacts into sliding directions.
 * OverlapCollide adds sheet collars, an overlap-check mode, and optional rotation about a contact
 * through RotateBody and BumpAngle. The moving region and its reference point are changed in
 * place, so motion builds up across cursor updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using MPR;

namespace Cam2d2 {
	public partial class CommandSelnonia : IUserCommand {
		private void LensCorrection() {
			LinkListNode<Entity> ee;
			// The method returns when nothing is picked; the casts that follow expect an image
			// entity whose picture is a PictureGDIPlus.
			CoreAPI.SelectEntity(out ee);
			if (ee == null) return;
			EntityImage ei = ee.Data as EntityImage;
			Turtle.PictureGDIPlus p = ei.Picture as Turtle.PictureGDIPlus;
			// The picture is copied into a WinRGB picture so the loop below can read pixels with
			// GetPixel.
			Turtle.PictureWinRGB p2 = new Turtle.PictureWinRGB(p.Width, p.Height);
			using (Turtle.PainterWinRGB pnt = new Turtle.PainterWinRGB(p2))
				pnt.Blit(p, 0, 0, p.Width, p.Height, 0, 0, p.Width, p.Height);
			Turtle.PictureWinRGB p3 = new Turtle.PictureWinRGB(p.Width, p.Height);
			// These are the radial coefficients for x and y. Because they are negative, 1 - k*r2
			// is above 1, so each output pixel samples from nearer the centre.
			double k1 = -0.002;
			double k2 = -0.002;
			for (int x = 0; x < p3.Width; x++)
				for (int y = 0; y < p3.Height; y++) {
					int r = 0, g = 0, b = 0;
					// Pixel coordinates are mapped to the range -1 up to just under 1; for
					// example, x = 0 with width 100 gives -1.
					double px = (2 * x - p3.Width) / (double)(p3.Width);
					double py = (2 * y - p3.Height) / (double)(p3.Height);
					double r2 = px * px + py * py;
					// The inverse mapping uses two fixed-point steps. The first uses the output
					// radius; the second recomputes the radius from that estimate. For the corner
					// at px = py = -1, r2 = 2 and dx ≈ -0.99602, r2p ≈ 1.98406, ndx ≈ -0.99605, so
					// ax = (int)0.1975 = 0.
					double dx = px / (1 - k1 * r2);
					double dy = py / (1 - k2 * r2);
					double r2p = dx * dx + dy * dy;
					double ndx = px / (1 - k1 * r2p);
					double ndy = py / (1 - k2 * r2p);
					int ax = (int)((ndx + 1) * p3.Width / 2);
					int ay = (int)((ndy + 1) * p3.Height / 2);
					// When the sample falls outside the picture, the output pixel stays black
					// because r, g and b start at zero.
					if (ax >= 0 && ax < p3.Width && ay >= 0 && ay < p3.Height) {
						int clr = p2.GetPixel(ax, ay);
						r += (clr & 0xff0000) >> 16;
						g += (clr & 0x00ff00) >> 8;
						b += (clr & 0x0000ff) >> 0;
					}
					p3.UnsafeSetPixel(x, y, (r << 16) | (g << 8) | b);
				}
			EntityImage e = new EntityImage(p3);
			// The new image is scaled to the source's width and then offset by that width along x.
			double scale = ei.Extents.Width / e.Extents.Width;
			e.Transform(Matrix2d.CreateScaling(scale)*Matrix2d.CreateTranslation(ei.Extents.Width,0));
			CoreAPI.AddEntity(CoreAPI.CurrentDrawing, e);
		}

		private void CameraTest() {
		}

		private void GlideCollide() {
			InputSelect iis = new InputSelect("Select moving entities:", CAD.SelectableFilter, InputSelectStyle.Reselect);
			if (iis.Activate() != InputResult.OK) return;
			Region2d regm = new Region2d();
			foreach (LinkListNode<Entity> e in iis.SelectedEntites)
				regm.Add(e.Data.ToRegion());

			iis = new InputSelect("Select stationary entities:", CAD.SelectableFilter, InputSelectStyle.Reselect);
			if (iis.Activate() != InputResult.OK) return;
			Region2d regs = new Region2d();
			foreach (LinkListNode<Entity> e in iis.SelectedEntites)
				regs.Add(e.Data.ToRegion());
			Point2d cg = regm.Centroid;
			DirectDrawUtil.ToPath(regm);
			Point2d p;
			// Each tracking call runs ResolveMovement toward the cursor, which moves regm in
			// place, so the drawing continues from where the previous update left the region. The
			// loop ends when GetPoint returns anything other than OK.
			while (CoreAPI.GetPoint(out p, null, LTF.SpecifyCorner,
				(s) => {
					Turtle.Painter pnt = s.GetPainter();
					ResolveMovement(regs, regm, cg, s.TrackingPoint, pnt);
					pnt.DrawPathT(DirectDrawUtil.ToPath(regm));
				}, cg, GetPointFlags.SetLastPoint) == InputResult.OK) {
			};
		}

		/// <summary>
		/// Moves regm and cg toward pt as far as the stationary polygons allow, sliding along
		/// contacts, and returns the contact list from the last GBump call.
		/// </summary>
		private List<GManifold> ResolveMovement(Region2d regs, Region2d regm, Point2d cg, Point2d pt, Turtle.Painter p) {
			List<GManifold> f = null;
			List<Vector2d> dirs = new List<Vector2d>();
			dirs.Add(pt - cg);
			bool first = true;
			bool done;
			// The first pass always translates, even when the allowed length is zero, so that
			// contacts and new directions exist. Later passes try the directions from shortest to
			// longest and restart at the first one that moves more than 1e-06. The loop ends when
			// none does.
			do {
				done = true;
				foreach (Vector2d v in dirs) {
					List<GManifold> tmp = new List<GManifold>();
					double len = GBump(regm.Polys, regs.Polys, v, tmp, p);
					// Every GBump call overwrites f, so the returned list may come from a
					// direction that could not move.
					f = tmp;
					if (len > 1e-06 || first) {
						first = false;
						v.Length = len;
						// The moving region is moved by the bump length, then new directions
						// are found by projecting the target onto each contact tangent. The loop
						// restarts with the shortest of these, which gives a slide along the
						// surface.
						regm.Translate(v);
						cg.Translate(v);
						dirs = CalcNewDirs(pt, cg, tmp);
						done = false;
						break;
					}
				}
			} while (!done);
			return f;
		}

		/// <summary>
		/// Projects the target onto each contact's tangent line through cg. For example, with cg
		/// (0,0), pt (3,4) and a normal pointing along +y, the tangent runs along x, the projection
		/// is (3,0), and the direction is (3,0). Zero-length directions are dropped, and the rest
		/// are sorted shortest first.
		/// </summary>
		private List<Vector2d> CalcNewDirs(Point2d pt, Point2d cg, List<GManifold> manifold) {
			List<Vector2d> lv = new List<Vector2d>();
			if (manifold.Count <= 0) {
				if ((pt - cg).Length > 1e-06)
					lv.Add(pt - cg);
				return lv;
			}
			foreach (GManifold m in manifold) {
				Line2d l = new Line2d(cg, cg.Polar(m.n.Angle + Math.PI / 2, 1));
				Point2d p = l.ClosestPointInfinite(pt);
				if ((p - cg).Length > 1e-06)
					lv.Add(p - cg);
			}
			lv.Sort((a, b) => a.Length.CompareTo(b.Length));
			return lv;
		}

		/// <summary>
		/// This is the single-contact form of CalcNewDirs and uses only the first manifold entry.
		/// </summary>
		private Vector2d GetNewDir(Point2d pt, Point2d cg, List<GManifold> manifold) {
			if (manifold.Count <= 0)
				return pt - cg;
			Line2d l = new Line2d(cg, cg.Polar(manifold[0].n.Angle + Math.PI / 2, 1));
			Point2d p = l.ClosestPointInfinite(pt);
			return p - cg;
		}

		/// <summary>
		/// Applies the standard rotation by the angle whose cosine and sine are given, grows bb to
		/// cover each rotated vertex, and returns a closed copy.
		/// </summary>
		private Poly2d GRotate(Poly2d pl, double cosa, double sina, ref Extents2d bb) {
			Poly2d pl2 = new Poly2d();
			for (int i = 0; i < pl.NodeCount; i++) {
				Point2d p = new Point2d(
					pl.Points[i].x * cosa - pl.Points[i].y * sina,
					pl.Points[i].y * cosa + pl.Points[i].x * sina);
				pl2.Add(p);
				bb.Append(p);
			}
			pl2.Closed = true;
			return pl2;
		}

		/// <summary>
		/// Returns how far the moving polygons can travel along dir, capped at dir's length. It
		/// also fills manifold with the contacts found at that distance, expressed in the unrotated
		/// frame.
		/// </summary>
		private double GBump(List<Poly2d> moving, List<Poly2d> stationary, Vector2d dir,
			List<GManifold> manifold, Turtle.Painter pnt = null) {
			double len = dir.Length;
			// Rotating by minus the direction's angle turns the motion into a move along +x by
			// len.
			double cosa = Math.Cos(-dir.Angle);
			double sina = Math.Sin(-dir.Angle);
			List<Poly2d> stat = new List<Poly2d>();
			List<Poly2d> mov = new List<Poly2d>();
			Extents2d bbm = new Extents2d();
			Extents2d bbs = new Extents2d();
			// stat receives the rotated moving polygons with box bbm, and mov receives the rotated
			// stationary ones with box bbs; the code below uses them in that sense.
			foreach (Poly2d pl in moving) {
				stat.Add(GRotate(pl, cosa, sina, ref bbm));
			}
			foreach (Poly2d pl in stationary) {
				mov.Add(GRotate(pl, cosa, sina, ref bbs));
			}
			// No collision is possible if the moving box, even after travelling len, ends left of
			// the stationary box, or if it already starts right of it.
			if (bbm.Right + len <= bbs.Left || bbm.Left >= bbs.Right) {
				return len;
			}

			// This is the y band where both boxes overlap, widened by the tolerance; if the band
			// is empty, the shapes pass each other.
			double top = Math.Min(bbm.Top, bbs.Top) + 1e-06;
			double bot = Math.Max(bbm.Bottom, bbs.Bottom) - 1e-06;
			if (top < bot) {
				return len;
			}
			// The x windows are widened by the travel length so that edges reachable during the
			// move are kept.
			double ll = bbs.Left - len - 1e-06;
			double lr = bbm.Right + len + 1e-06;

			List<Point2d> pts1 = new List<Point2d>();
			List<Point2d> pts2 = new List<Point2d>();
			List<Line2d> lines1 = new List<Line2d>();
			List<Line2d> lines2 = new List<Line2d>();
			// From the moving shapes, this keeps rising edges in the window and RightOuter
			// vertices, each tagged with its ClassifyPoint class.
			foreach (Poly2d a in stat) {
				for (int j = 0; j < a.NodeCount; ++j) {
					Point2d p = a[j], n = a[j - 1], np = a[j + 1];
					if (Math.Max(p.X, np.X) > ll && Math.Min(p.X, np.X) < bbs.Right &&
						np.Y > p.Y + 1e-06 && np.Y > bot && p.Y < top) {
						lines1.Add(new Line2d(p, np));
					}
					if (p.X > ll && p.x < bbs.Right && p.Y > bot && p.Y < top && RightOuter(p, n, np)) {
						Point2d p2 = new Point2d(p);
						p2.Tag = ClassifyPoint(p, n, np);
						pts1.Add(p2);
					}
				}
			}

			// From the stationary shapes, this keeps falling edges and LeftOuter vertices in the
			// same way.
			foreach (Poly2d a in mov) {
				for (int j = 0; j < a.NodeCount; ++j) {
					Point2d p = a[j], n = a[j - 1], np = a[j + 1];
					if (Math.Min(p.X, np.X) < lr && Math.Max(p.X, np.X) > bbm.Left &&
						np.Y < p.Y - 1e-06 && np.Y < top && p.Y > bot) {
						lines2.Add(new Line2d(p, np));
					}
					if (p.X < lr && p.X > bbm.Left && p.Y > bot && p.Y < top && LeftOuter(p, n, np)) {
						Point2d p2 = new Point2d(p);
						p2.Tag = ClassifyPoint(p, n, np);
						pts2.Add(p2);
					}
				}
			}
			// Moving vertices are shot right at stationary edges, then stationary vertices are
			// shot left at moving edges. Both calls share len, so the second can only shorten what
			// the first found.
			GShoot(pts1, lines2, ref len, true, manifold, pnt, dir.Angle);
			GShoot(pts2, lines1, ref len, false, manifold, pnt, dir.Angle);
			double ang = dir.Angle;
			foreach (GManifold m in manifold) {
				m.p1.Rotate(ang);
				m.p2.Rotate(ang);
				m.n.Rotate(ang);
			}

			return len;
		}

		/// <summary>
		/// Returns 0 when both neighbours are at or below cur (a peak), 1 when both are at or above
		/// (a valley), and 2 otherwise.
		/// </summary>
		private int ClassifyPoint(Point2d cur, Point2d prev, Point2d next) {
			if (Calc.LessEqual(prev.y, cur.y, 1e-06) && Calc.LessEqual(next.y, cur.y, 1e-06)) return 0;
			if (Calc.GreaterEqual(prev.y, cur.y, 1e-06) && Calc.GreaterEqual(next.y, cur.y, 1e-06)) return 1;
			return 2;
		}

		/// <summary>
		/// Gives the y at x on the line through a and b. It returns defy for a near-vertical line.
		/// For example, a (0,0), b (2,4) and x 1 give 1 / 0.5 = 2.
		/// </summary>
		private double GetY(Point2d a, Point2d b, double x, double defy) {
			double cdx = b.x - a.x;
			double cdy = b.y - a.y;
			if (Math.Abs(cdx) < 1e-06)
				return defy;
			if (cdy != 0)
				return (x - a.x) / (cdx / cdy) + a.y;
			return a.y;
		}

		/// <summary>
		/// Shortens t to the nearest hit of any point against any line along x. It keeps every
		/// contact tied at that distance, with p1 on the moving side and p2 on the stationary side.
		/// </summary>
		private void GShoot(List<Point2d> pts, List<Line2d> lines, ref double t, bool toright, List<GManifold> manifold, Turtle.Painter pnt, double ang) {
			IntervalTree<Line2d> tree = new IntervalTree<Line2d>();
			foreach (Line2d l in lines)
				tree.Add(l, Math.Min(l.Y1, l.Y2) - 1e-06, Math.Max(l.Y1, l.Y2) + 1e-06);

			foreach (Point2d p in pts) {
				int depth = (int)p.Tag;
				// Lines are indexed by their y span so that only edges crossing the point's height
				// are tested.
				foreach (Line2d l in tree.Find(p.y)) {
					Extents2d eb = new Extents2d(l.X1, l.Y1, l.X2, l.Y2);
					if (toright && p.x + t + 1e-06 < eb.Left)
						continue;
					else if (!toright && p.x - t - 1e-06 > eb.Right)
						continue;
					else if (p.y > eb.Top + 1e-06)
						continue;
					else if (p.y < eb.Bottom - 1e-06)
						continue;
					else if (Calc.Equals(p.y, eb.Top) && depth == 1)
						continue;
					else if (Calc.Equals(p.y, eb.Bottom) && depth == 0)
						continue;
					// Despite its name, iy is the x where the edge crosses the point's height.
					double iy = Calc.GetX(l.Start, l.End, p.y);
					double dist = toright ? iy - p.x : p.x - iy;
					if (dist < -1e-06)
						continue;
					Point2d pt = new Point2d(iy, p.y);
					// A hit equal to t adds another simultaneous contact; a nearer hit replaces
					// all earlier ones. In the rotated frame, each normal is turned from the edge
					// so that it points against the motion.
					if (Calc.Equals(dist, t, 1e-06)) {
						if (toright)
							manifold.Add(new GManifold(new Point2d(p), pt, new Vector2d(pt, pt.Polar(l.Angle - Math.PI / 2, 1))));
						else
							manifold.Add(new GManifold(pt, new Point2d(p), new Vector2d(pt, pt.Polar(l.Angle + Math.PI / 2, 1))));
					} else if (dist < t) {
						t = dist;
						manifold.Clear();

						if (toright)
							manifold.Add(new GManifold(new Point2d(p), pt, new Vector2d(pt, pt.Polar(l.Angle - Math.PI / 2, 1))));
						else
							manifold.Add(new GManifold(pt, new Point2d(p), new Vector2d(pt, pt.Polar(l.Angle + Math.PI / 2, 1))));
					}
				}
			}
		}

		private bool RightOuter(Point2d cur, Point2d prev, Point2d next) {
			return (cur.Side(prev, next, 1e-06) == Side.Right && (prev.y < cur.y || next.y > cur.y));
		}

		private bool LeftOuter(Point2d cur, Point2d prev, Point2d next) {
			return (cur.Side(prev, next, 1e-06) == Side.Right && (prev.y > cur.y || next.y < cur.y));
		}

		/// <summary>
		/// Probes from the moving region along dir and from the stationary region along minus dir,
		/// and returns the shorter hit, or whichever one exists.
		/// </summary>
		private Line2d FindBestRay(Region2d regm, Region2d regs, Vector2d dir) {
			Line2d l1 = ShootRays(regm, regs, dir);
			Line2d l2 = ShootRays(regs, regm, -dir);
			if (l1 == null)
				return l2;
			if (l2 == null)
				return l1;
			if (l1.Length < l2.Length)
				return l1;
			else
				return l2;
		}

		// Shoot a ray from from into to in the given direction

		private Line2d ShootRays(Region2d from, Region2d to, Vector2d dir) {
			// Each probe runs from a vertex to vertex plus dir; the result is the shortest hit
			// over all vertices, or null.
			double len = Double.MaxValue;
			Line2d ret = null;
			foreach (Poly2d pl in from) {
				for (int i = 0; i < pl.NodeCount; ++i) {
					Line2d r = new Line2d(pl[i], pl[i] + dir);
					Line2d n = ShootRay(r, to);
					if (n != null && n.Length < len) {
						len = n.Length;
						ret = n;
					}
				}
			}
			return ret;
		}

		// Return the shortest ray that hits region r from line l.Start

		private Line2d ShootRay(Line2d l, Region2d r) {
			Line2d ret = null;
			double len = Double.MaxValue;

			foreach (Poly2d pl in r) {
				foreach (Arc2d a in pl) {
					foreach (Point2d pt in Intersect2d.ArcSegment(a, l)) {
						if (l.Start.Distance(pt) < len) {
							len = l.Start.Distance(pt);
							ret = new Line2d(l.Start, pt);
						}
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Offsets each counterclockwise polygon of length at least 0.001 by minus w with round
		/// gaps; a polygon whose offset throws adds nothing.
		/// </summary>
		public Region2d ComputeCollarGeometry(EntitySheet s, double w) {
			Region2d r = new Region2d();
			foreach (Poly2d p in s.Geometry.Polys) {
				if (p.Length >= 0.001 && p.Direction == Direction.CCW) {
					try {
						Region2d reg = p.OffsetUnion(-w, OffsetGapType.Round, 100);
						r.Polys.AddRange(reg);
					} catch {
					}
				}
			}
			return r;
		}

		/// <summary>
		/// Makes every sheet polygon counterclockwise, then adds the collar offset reversed, with
		/// its width at least 0.01.
		/// </summary>
		private Region2d CalcSheet(EntitySheet s, double dist = 0) {
			Region2d r = new Region2d();
			foreach (Poly2d p in s.Geometry) {
				if (p.Direction == Direction.CW) {
					Poly2d p2 = new Poly2d(p);
					p2.Reverse();
					r.Add(p2);
				} else {
					r.Add(new Poly2d(p));
				}
			}
			Region2d collar = ComputeCollarGeometry(s, Math.Max(s.CollarWidth, 0.01));
			collar.ReversePolys();
			r.Add(collar);
			return r;
		}

		/// <summary>
		/// Builds the stationary region from all placed parts flattened at 0.1 plus the sheet
		/// regions, then lets the user drag the selected parts against it and place them
		/// repeatedly.
		/// </summary>
		private void OverlapCollide() {
			List<LinkListNode<Entity>> allParts = CamAPI.FindAllParts(false);
			List<LinkListNode<Entity>> movelist = CamAPI.SelectParts();
			List<EntitySheet> sheets = CamAPI.FindAllSheets();
			Region2d rs = new Region2d();
			foreach (LinkListNode<Entity> e in allParts) {
				Region2d p = new Region2d((e.Data as EntityPart).Part.Part.Original);
				p.Transform((e.Data as EntityPart).Matrix);
				rs.Add(p.Flatten(0.1));
			}

			foreach (EntitySheet s in sheets) {
				rs.Add(CalcSheet(s));
			}

			CadAPI.AddRegion(rs, CadColor.Yellow);
			CoreAPI.Redraw();

			Region2d rm = new Region2d();
			foreach (LinkListNode<Entity> e in movelist) {
				Region2d p = new Region2d((e.Data as EntityPart).Part.Part.Original);
				p.Transform((e.Data as EntityPart).Matrix);
				rm.Add(p.Flatten(0.1));
			}

			Extents2d bbs = rs.Extents;
			List<RigidBody> bs = CreateBody(rs);
			// The grid cell size is the larger extent divided by the part count; for example, 1000
			// by 500 with 20 parts gives 50.
			ExtentsGrid2d<RigidBody> grid = new ExtentsGrid2d<RigidBody>(Math.Max(rs.Extents.Width, rs.Extents.Height) / allParts.Count);
			foreach (RigidBody b in bs)
				grid.Add(b);
			List<RigidBody> mov = CreateBody(rm);
			Point2d cg = rm.Centroid;
			bool overlapmode = true;
			bool rotate = true;
			Point2d p2;
			while (CoreAPI.GetPoint(out p2, null, LTF.Bump, (s) => {
				// Rotation is on only while Shift is held.
				rotate = CoreAPI.IsShiftDown();
				Turtle.Painter pnt = s.GetPainter();
				// Alt re-anchors cg at the cursor without moving the region, so later motion is
				// measured from the new anchor.
				if (CoreAPI.IsAltDown()) {
					pnt.Color = 0xFFC0CB;
					pnt.Opacity = 0.5;
					pnt.FillPathT(DALVEREX.DORROTRA.DirectDrawUtil.ToPath(rm));
					pnt.Opacity = 1;
					cg = s.TrackingPoint;
					return;
				}
				if (CoreAPI.IsControlDown())
					overlapmode = true;
				// While CheckOverlap reports an overlap, the outline is drawn red. Once it reports
				// none, the command switches to sliding mode until Ctrl forces overlap mode back
				// on.
				if (overlapmode) {
					if (CheckOverlap(rm, grid, mov, cg, s.TrackingPoint, bbs)) {
						pnt.Color = 0xFF0000;
						pnt.DrawPathT(DALVEREX.DORROTRA.DirectDrawUtil.ToPath(rm));
					} else
						overlapmode = false;
				}
				if (!overlapmode) {
					// ResolveMovement moves cg in place, so the difference from this copy is the
					// translation applied to the rigid bodies.
					Point2d aa = new Point2d(cg);
					List<GManifold> f = ResolveMovement(rs, rm, cg, s.TrackingPoint, null);
					foreach (RigidBody m in mov)
						m.Translate(new Vector2d(cg.x - aa.x, cg.y - aa.y));
					if (rotate && f != null && f.Count > 0) {
						// The pivot is the contact whose moving-side point lies nearest the
						// cursor.
						GManifold ma = f[0];
						Line2d pp = new Line2d(cg, s.TrackingPoint);
						foreach (GManifold ff in f) {
							if (s.TrackingPoint.Distance(ff.p1) < s.TrackingPoint.Distance(ma.p1))
								ma = ff;
						}
						RotateBody(rs, rm, cg, s.TrackingPoint, mov, ma.p1, ma.n, pnt);
					}
					Turtle.GFXPath path;
					pnt.Color = rotate ? 0x0000FF : 0x800080;
					pnt.Opacity = 0.5;
					path = DirectDrawUtil.ToPath(rm);
					pnt.FillPathT(path);
					pnt.Opacity = 1;
					pnt.Color = 0xFF8C00;
					pnt.DrawPathT(path);
				}
				pnt.Color = 0xFFFFFF;
				pnt.DrawLineT(cg.x, cg.y, s.TrackingPoint.x, s.TrackingPoint.y);
			}, null, GetPointFlags.SetLastPoint) == InputResult.OK){
				// A click in sliding mode commits the shape. It is drawn, added to the stationary
				// region, its extents and grid, and is then an obstacle for the next placement.
				if (!overlapmode) {
					CadAPI.AddSolidRegion(rm, 117);
					CadAPI.AddRegion(rm, 159);
					overlapmode = true;
					rs.Add(new Region2d(rm));
					bbs.Append(rm.Extents);
					List<RigidBody> lst = CreateBody(rm);
					foreach (RigidBody b in lst)
						grid.Add(b);
				}
			} 
		}

		// Rotate the moving body

		private void RotateBody(Region2d rs, Region2d rm, Point2d cg, Point2d pos, List<RigidBody> mov, Point2d cp, Vector2d n, Turtle.Painter pnt = null) {
			// Rotates the moving shape about contact cp toward the cursor, limited by BumpAngle.
			Line2d l = new Line2d(cp, cp + n);

			double radius = cp.Distance(cg);
			double s = Math.Min(l.DistanceInfinite(pos), pos.Distance(cg));
			Circle2d circle = new Circle2d(cp, radius);
			double density = s / (circle.Length);
			double a = density * Math.PI * 2;

			if (a > Math.PI / 2)
				a = Math.PI / 2;
			Direction dir = l.Side(pos, 0) == Side.Left ? Direction.CW : Direction.CCW;

			// Angle and direction come from the shorter arc about cp from cg to the circle point
			// nearest the cursor, replacing the values above. For example, cp (0,0), cg (10,0) and
			// cursor (0,20) give cpt (0,10), a quarter turn counterclockwise.
			Point2d cpt = circle.ClosestPoint(pos);
			Arc2d ac1 = Arc2d.CreateCSE(cp, cg, cpt, Direction.CCW);
			Arc2d ac2 = Arc2d.CreateCSE(cp, cg, cpt, Direction.CW);

			if (ac1.SweepAngle < ac2.SweepAngle) {
				a = ac1.SweepAngle;
				dir = Direction.CCW;
			} else {
				a = ac2.SweepAngle;
				dir = Direction.CW;
			}
			BumpAngle(rs.Polys, rm.Polys, cp, dir, ref a, pnt, cg);

			if (a > 0) {
				// Clockwise is applied as a negative angle, and the same rotation moves the
				// region, the bodies and cg.
				if (dir == Direction.CW) a = -a;
				rm.Rotate(a, cp);
				Matrix2d m = Matrix2d.CreateRotation(a, cp);
				foreach (RigidBody b in mov)
					b.Transform(m);
				cg.Rotate(a, cp);
			}
		}

		/// <summary>
		/// Collects the polygons that the swept rotation can reach and passes them to ShootArc,
		/// which receives ang by reference and may change it.
		/// </summary>
		private void BumpAngle(List<Poly2d> stat, List<Poly2d> mov, Point2d cp, Direction dir, ref double ang, Turtle.Painter pnt, Point2d cg) {
			Extents2d movLocus = new Extents2d();
			List<Extents2d> movExtents = new List<Extents2d>();

			foreach (Poly2d m in mov) {
				Extents2d b = new Extents2d();
				for (int i = 0; i < m.NodeCount; ++i) {
					Point2d p = m[i];
					movLocus.Append(p);
					b.Append(p);
					// The locus covers each vertex plus the arc it sweeps about cp, so the box
					// bounds the whole rotation.
					Arc2d a = Arc2d.CreateCSA(cp, p, ang, dir);
					movLocus.Append(a.Extents);
				}
				movExtents.Add(b);
			}

			Extents2d statLocus = new Extents2d();
			List<Extents2d> statExtents = new List<Extents2d>();

			foreach (Poly2d s in stat) {
				Extents2d b = new Extents2d();
				for (int i = 0; i < s.NodeCount; ++i) {
					Point2d p = s[i];
					statLocus.Append(p);
					b.Append(p);
					// Stationary vertices sweep the opposite way, which is their motion relative
					// to the rotating shape.
					Arc2d a = Arc2d.CreateCSA(cp, p, ang, dir == Direction.CCW ? Direction.CW : Direction.CCW);
					statLocus.Append(a.Extents);
				}
				statExtents.Add(b);
			}
			List<Poly2d> st = new List<Poly2d>();
			for (int i = 0; i < stat.Count; ++i)
				if (movLocus.Overlaps(statExtents[i]))
					st.Add(stat[i]);
			List<Poly2d> mo = new List<Poly2d>();
			for (int i = 0; i < mov.Count; ++i)
				if (movLocus.Overlaps(movExtents[i]))
					mo.Add(mov[i]);

			// ShootArc is called once in each order, with the direction reversed for the second
			// call.
			ShootArc(st, mo, cp, dir, ref ang, pnt, movLocus);
			ShootArc(mo, st, cp, dir == Direction.CCW ? Direction.CW : Direction.CCW, ref ang, pnt, movLocus);
		}
	}
}
