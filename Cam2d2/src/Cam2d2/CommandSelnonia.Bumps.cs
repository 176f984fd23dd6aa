/*
 * Supplies geometry helpers and interactive test commands: collecting lattice points, picking a
 * hole node, offsetting a poly arc by arc, bumping and separating regions, and turning a
 * height-map image into an etching toolpath. Most commands share one pattern: prompt for entities
 * with InputSelect or CoreAPI.SelectEntity, return early on any result other than OK, convert the
 * selection to Region2d or Poly2d, run one geometry call, then draw the result with CadAPI in a
 * colour. MyOffset calls Arc2d.Offset2 and then joins neighbouring arcs. The helpers read the
 * class's eps tolerance and DEFAULT_STRING.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using Nest2 = DALVEREX.DORROTRA.Nest2;

namespace Cam2d2
{
	public partial class CommandSelnonia : IUserCommand
	{
		/// <summary>
		/// Collects points in a lattice starting from start point
		/// </summary>
		/// <param name="P0">Start point</param>
		/// <param name="u">First vector</param>
		/// <param name="v">Second vector</param>
		/// <param name="ifp">InterplotFieldPoints</param>
		/// <returns>List of points</returns>
		private List<Point2d> CollectLatticePoints(Point2d P0, Vector2d u, Vector2d v, Extents2d ifp)
		{
			List<Point2d> collectedpoints = new List<Point2d>();

            // Each row starts at P0. It steps back by u until it is left of ifp.Left - eps, then
            // steps forward and keeps only the points inside [Left - eps, Right + eps]. For the
            // stepping to end, u needs a positive X component. Example: Left 0, Right 10, u (4,0),
            // P0 (5,0): back to 1 and then -3, then forward adding 1, 5 and 9, stopping at 13.
            do
            {
                Point2d p = new Point2d(P0);
				while(p.X >= ifp.Left - eps)
					p -= u;
                while (p.X <= ifp.Right + eps)
                {
                    if (p.X >= ifp.Left - eps)
                    {
                        Point2d pp = new Point2d(p);
						collectedpoints.Add(pp);
                    }
                    p += u;
                }
                // Moves to the next row along v. The do-while always collects the first row, even
                // when P0 starts outside the vertical range.
                P0 += v;				
            }
            while (P0.y >= ifp.Bottom && P0.Y <= ifp.Top + eps);
			
			return collectedpoints;
		}
			
		/// <summary>
		/// Finds the lowest, then leftmost, node of the holes of the region where the contour turns right
		/// </summary>
		/// <returns>List holding the found point</returns>
		private List<Point2d> FindBestPos(DALVEREX.Genamo.Region2d reg, int p)
		{
			Point2d minpoint = null;
			// Starts at index 1, so the region's first poly is never searched.
			for (int ii = 1; ii < reg.Count; ++ii)
			{
				DALVEREX.Genamo.Poly2d poly = reg[ii];
				for (int jj = 0; jj < poly.NodeCount; ++jj)
				{
					// Only nodes where the path from the previous node through this one turns
					// right toward the next node are candidates.
					if (poly[jj + 1].Side(poly[jj - 1], poly[jj], eps) == Side.Right)
					{
						// The lowest Y wins. Y values equal within Calc.Equals are settled by the
						// smaller X.
						if (minpoint == null)
							minpoint = poly[jj];
						else if (Calc.Equals(poly[jj].Y, minpoint.y) && poly[jj].X < minpoint.X)
							minpoint = poly[jj];
						else if (poly[jj].Y < minpoint.y)
							minpoint = poly[jj];
					}
				}
			}
			// Holds null when no hole has a right-turning node.
			return new List<Point2d>() { minpoint };
		}
		
		private void TestArcParamEval()
		{
			LinkListNode<Entity> l;
			if (CoreAPI.SelectEntity(out l, "Välj Båge!", null, new EntityFilterDelegate (e => e is EntityArc)) != InputResult.OK)
                return;
			Arc2d arc = (l.Data as EntityArc).Arc;
			if (CoreAPI.SelectEntity(out l, "Välj en linje!", null, new EntityFilterDelegate (e => e is EntityLine)) != InputResult.OK)
                return;
			Line2d line = (l.Data as EntityLine).Line;
            Point2d pt1;
            CoreAPI.GetPoint(out pt1, null, "pt1", null, null, GetPointFlags.SetLastPoint);
            // The parameter of the picked point on the arc is reused to evaluate the line, so the
            // red and yellow points show the same t on both curves.
            double t = arc.Param(pt1);
            Point2d o1 = arc.Eval(t);
            Point2d o2 = line.Eval(t);
            CadAPI.AddPoint(o1, CadColor.Red);
            CadAPI.AddPoint(o2, CadColor.Yellow);
		}	
		
		private void PlotCollisionGeometry()
		{
			var poly = (CamAPI.SelectPart().Data as EntityPart).CollisionGeometry(false, true, true, false);
			foreach (Poly2d p in poly)
				CadAPI.AddPoly(p, CadColor.Red);
		}		
		
		private void FastInsideArcTest()
		{
			InputSelect select = new InputSelect("Välj Arker eller cirklar som test!", null, InputSelectStyle.UseExisting);
			// Accepts circles and closed polys only.
			select.Filter += new EntityFilterDelegate( e => {return e is EntityCircle || (e is EntityPoly && (e as EntityPoly).Poly.Closed == true);} );
			if (select.Activate() == InputResult.Cancel)
				return;
			List<Poly2d> polys = new List<Poly2d>();
			foreach (LinkListNode<Entity> it in select.SelectedEntites)
			{
				if (it.Data is EntityCircle )
				{
					polys.Add((it.Data as EntityCircle).ToPoly());
				}
				else
				{
					// Cleaned with a tolerance ten times eps before the union.
					Poly2d pp = new Poly2d((it.Data as EntityPoly).Poly);
					pp.Clean(eps * 10);
					polys.Add(pp);
				}
			}
			// Closed results are drawn in red and open ones in yellow.
			Region2d regions = PolyClip2d.Union(new Region2d(polys), true, false);
			foreach (Poly2d p in regions)
			{
				if (p.Closed)
					CadAPI.AddPoly(p, CadColor.Red);
				else
					CadAPI.AddPoly(p, CadColor.Yellow);
			}			
		}
		
		private void TestGeometryOpt()
		{
			Poly2d poly = SelectPoly("VÄLJ POLY");
			if (poly == null)
				return;
			double off = 10;
			CoreAPI.GetDist(out off, null, "offset distans:", off, null);
			poly.Clean(0.001);
			// Red shows the raw offset. Green shows the first poly of its self-union, cleaned.
			Poly2d res = MyOffset(poly, off);
			
			
			CadAPI.AddPoly(res, CadColor.Red);

			Region2d union = PolyClip2d.Union(res, false, false);
			if (union.Count <= 0)
			{
				MessageBox.Show("Fel uppstod vid offsetning!");
				return;
			}
			Poly2d resultpoly = union[0];
			resultpoly.Clean(0.001);
			CadAPI.AddPoly(resultpoly, CadColor.Green);
		}
		
		private Poly2d MyOffset(Poly2d pl, double off)
		{
			bool closed = pl.Closed;
			List<Arc2d> arcs = new List<Arc2d>();
			List<Arc2d> org = new List<Arc2d>();
			// Arcs shorter than eps are dropped. arcs and org are filled together, so org[ii] is
			// always the source of arcs[ii].
			foreach (Arc2d a in pl) // Skapa offresiderade bågar
			{
				if (a.Length < eps)
					continue;
				arcs.Add(a.Offset2(off));
				org.Add(a);
			}
			
			Poly2d res = new Poly2d();
			bool lmin = false;
			// Joins each offset arc to the next one in one of four ways: at an intersection, by
			// ending on the next arc, by starting the next arc at this end, or through a bridge
			// arc.
			for (int ii = 0; ii < arcs.Count; ++ii)
			{
				// The last arc of an open poly has no successor and is added as it is.
				if (!closed && ii == arcs.Count - 1)
				{
					res.Add(arcs[ii]);
					break;
				}
				Arc2d arc0 = new Arc2d(arcs[ii]);
				// Neighbours wrap with modulo, so on a closed poly the last arc is also joined to the
				// first; an open poly keeps its last arc unjoined.
				Arc2d arc1 = new Arc2d(arcs[(ii + 1) % arcs.Count]);
				Point2d ip0, ip1;
				// arc0 and arc1 are separate Arc2d objects, so trial edits on them leave arcs
				// unchanged until a branch writes into arcs.
				if (Intersect2d.ArcArc(arc0, arc1, out ip0, out ip1) > 0)
				{					
					// With two intersections, the point with the smaller parameter on the next arc
					// is kept, which is the one nearer that arc's start.
					if (ip1 != null) // tvåpunkt, kolla så att minimum igenom tangent punkt = max
					{
						double t0 = arcs[(ii + 1) % arcs.Count].Param(ip0);
						double t1 = arcs[(ii + 1) % arcs.Count].Param(ip1);
						if (t0 > t1)
							ip0 = ip1;
					}
					arcs[ii].SetEnd(ip0);
					arcs[(ii+ 1) % arcs.Count].SetStart(ip0);
					res.Add(arcs[ii]);
					lmin = ii == arcs.Count - 1;
				}
				else if (arc0.Distance(arc1.Start) < 0.001)
				{
					arcs[ii].SetEnd(arc1.Start);
					res.Add(arcs[ii]);					
					lmin = ii == arcs.Count - 1;
				}
				else if (arc1.Distance(arc0.End) < 0.001)
				{
					arcs[(ii + 1) % arcs.Count].SetStart(arc0.End);
					res.Add(arcs[ii]);
					lmin = ii == arcs.Count - 1;
				}
				else // Punkterna passar ej
				{
					// The bridge is built from the original corner org[ii].End and runs from the
					// end of this offset arc to the start of the next. Its direction follows the
					// sign of off.
					Arc2d bridge = Arc2d.CreateCSE(org[ii].End, arc0.End, arc1.Start, off > 0 ? Direction.CW : Direction.CCW); // Skapa brygga
					// A sweep above pi is replaced by its complement, so the bridge takes the
					// short way round the corner.
					if (bridge.SweepAngle > Math.PI + eps) // Se till så att vi först öppnar resticka
						bridge = bridge.Complement();
					
					// Trial: both neighbours are moved to the bridge midpoint. If they still pass
					// within 0.001 of the bridge ends and its quarter points, the corner is moved
					// to the midpoint and no bridge is added.
					arc0.SetEnd(bridge.MidPoint);
					arc1.SetStart(bridge.MidPoint);
					Point2d cm = bridge.Eval(0.25);
					Point2d cm2 = bridge.Eval(0.75);
					
					if (arc0.Distance(bridge.Start) < 0.001 && arc1.Distance(bridge.End) < 0.001 && arc0.Distance(cm) < 0.001 && arc1.Distance(cm2) < 0.001) // Flytta hörnen till bryggan
					{
						arcs[ii].SetEnd(bridge.MidPoint);
						arcs[(ii + 1) % arcs.Count].SetStart(bridge.MidPoint);
						res.Add(arcs[ii]);
						lmin = ii == arcs.Count - 1;
					}
					else
					{					
						res.Add(arcs[ii]);
						if (closed || ii < arcs.Count - 1)
							res.Add(bridge);
					}
				}				
			}
			// lmin is true only when the last join of a closed poly moved the first arc's start.
			// res[0] is then rebuilt so that it starts at the last arc's end.
			if (lmin)
			{
				Arc2d fa = res.Arc(0);
				fa.SetStart(arcs[arcs.Count - 1].End);
				res[0] = new PolyPoint2d(fa.X1, fa.Y1, fa.Bulge);
			}
			if (closed)
				res.TryClose(eps);
			return res;
		}
		
		private Arc2d OffsetArc(Arc2d a, double dist)
		{
			// A negative bulge flips the sign of dist, so a positive dist grows the radius for
			// either turning direction. Example: Re 5, dist 2 gives radius 7 for bulge > 0 and
			// radius 3 for bulge < 0.
			if (a.Bulge < 0)
				dist = -dist;
			Point2d C = a.Center;
			double Re = a.Radius;
			// The arc collapses. Circles of radius |dist| through both endpoints are tried, and
			// the centre on the side that matches the bulge sign is returned as a zero-length arc.
			// Null is returned when no centre fits.
			if (Re + dist <= 0)
			{
				Circle2d[] sol = Apollonius2d.ComputeTanTanRadius(a.Start, a.End, Math.Abs( dist) ).ToArray();
				Point2d cml = null;
				foreach (Circle2d cm in sol)
				{
					cml = cm.Center;
					Side side = cml.Side(a.Start, a.End, 0);
					if ( a.Bulge < 0 && side == Side.Right)
					  return new Arc2d(cml,cml,0);
					if (a.Bulge > 0 && side == Side.Left)
					  return new Arc2d(cml, cml, 0);
				}
				return null;
			}
			// Radial vectors from the centre are rescaled to the new radius, keeping the same
			// bulge and tag.
			Vector2d p0 = a.Start - C, p1 = a.End - C;
			p0.Length = Re + dist;
			p1.Length = Re + dist;
			Arc2d res = new Arc2d(C + p0, C + p1, a.Bulge);
			res.Tag = a.Tag;
			return res;
		}
		
		
		private void TestCollisionGeometry()
		{
			foreach (LinkListNode<Entity> l in CamAPI.SelectParts())
			{
				var poly = (l.Data as EntityPart).CollisionGeometry(true, true, true, false);
				CadAPI.AddRegion(new Region2d(poly), CadColor.Red);
			}
		}
		
		private void TestClipper()
		{
			InputSelect select = new InputSelect("Välj en Region!", DEFAULT_STRING, InputSelectStyle.Reselect);
			if (select.Activate() != InputResult.OK)
				return;
			Region2d region = new Region2d();
			foreach (LinkListNode<Entity> l in select.SelectedEntites)
				region.Add(l.Data.ToRegion());
			CadAPI.AddRegion((ClipperBoolean.Union(region)), CadColor.Red);
		}

		private void DebugBoolean()
		{
			InputSelect select = new InputSelect("Välj Region A", DEFAULT_STRING, InputSelectStyle.Reselect);
			if (select.Activate() != InputResult.OK)
				return;
			Region2d reg0 = new Region2d();
			foreach (LinkListNode<Entity> l in select.SelectedEntites)
				reg0.Add(l.Data.ToRegion());
			
			select = new InputSelect("Välj Region B", DEFAULT_STRING, InputSelectStyle.Reselect);
			if (select.Activate() != InputResult.OK)
				return;
			Region2d reg1 = new Region2d();
			foreach (LinkListNode<Entity> l in select.SelectedEntites)
				reg1.Add(l.Data.ToRegion());
			
			// Both regions are cleaned and normalized before the X separation is computed with a
			// step of 0.1. reg1 is moved only when a vector comes back.
			reg0.Clean(0.001); reg1.Clean(0.001);
			reg0.Normalize();
			reg1.Normalize();
			double cl;
			CoreAPI.GetDist(out cl, null, "separation", null, null);
			Vector2d v = Nest2.SpanGrid3.XSeparation(reg0, reg1, 0.1);

			if (v != null)
				reg1.Translate(v);
			CadAPI.AddRegion(reg1, CadColor.Red);

		}
		
		private void DrawPoint(Point2d pt, int colorindex)
		{
			// Redraw followed by Halt pauses after each added point, so geometry can be watched
			// step by step.
			CadAPI.AddPoint(pt, colorindex);
			DALVEREX.DORROTRA.CoreAPI.Redraw();
			DALVEREX.DORROTRA.CoreAPI.Halt();
		}
		
		private void DrawArc(Arc2d a, int colorindex)
		{
			CadAPI.AddArc(a, colorindex);
			CoreAPI.Redraw();
            CoreAPI.Halt();
		}

		private void DoBump(BeamBump Bump, Region2d r, Vector2d v)
        {
            double angle;
            double l = v.Length;
            // Only the length of the incoming v is kept. The first bump always pushes straight
            // down (angle 3*pi/2) by that length.
            v = Vector2d.CreateFromAngleAndLength(3 * Math.PI / 2, l);
            double d = Bump.Bump(r, v, out angle);
            v.Length = d;
            r.Translate(v);
            // Contact angles above pi are folded back by pi, so the second push points into the
            // upper half. Example: 5*pi/4 becomes pi/4.
            if (angle > Math.PI)
                angle -= Math.PI;
            v = Vector2d.CreateFromAngleAndLength(angle, l);
            // The cyan line shows the second push direction from the centroid before r is moved
            // again.
            CadAPI.AddLine(new Line2d(r.Centroid, r.Centroid + v), CadColor.Cyan);
            d = Bump.Bump(r, v, out angle);
            v.Length = d;
            r.Translate(v);            
        }
		
		private void TestBeamBump()
		{
			InputSelect select = new InputSelect("Select bump region", DEFAULT_STRING, InputSelectStyle.Reselect);
			if (select.Activate() != InputResult.OK)
				 return;
			Region2d bump = new Region2d();
			foreach (LinkListNode<Entity> l in select.SelectedEntites)
				bump.Add(l.Data.ToRegion());
			
			select = new InputSelect("Select target region", DEFAULT_STRING, InputSelectStyle.Reselect);
			if (select.Activate() != InputResult.OK)
				 return;
			Region2d target = new Region2d();
			foreach (LinkListNode<Entity> l in select.SelectedEntites)
				target.Add(l.Data.ToRegion());
			
			bump.Normalize();
            target.Normalize();
            // The bump tool is sized from the normalized bump region's extents before that region
            // is added to it.
            BeamBump Bump = new BeamBump(bump.Extents);
            Bump.Add(bump);
            
            Point2d center = target.Centroid;
            Vector2d dir = new Vector2d();
            Point2d pt;
            // The tracking delegate updates the captured dir on every cursor move, so DoBump
            // receives the last offset from the target centroid.
            CoreAPI.GetPoint(out pt, null, LTF.Bump, delegate (XORDrawer s)  {     s.GetPainter(); dir = s.TrackingPoint - center;}, center, GetPointFlags.SetLastPoint);
            DoBump(Bump, target, dir);
            CadAPI.AddRegion(target, CadColor.Red);
		}	
		
		private void TestFindEqualArea()
		{
            Random r = new Random();
			List<double> sizes = new List<double>();
			// r.Next(500) returns 0 to 499, so segment lengths run from 2 to 501.
			for (int ii = 0; ii < 300; ii++)
				sizes.Add(2 + r.Next(500));
			
			double d = 0;
            double l = 0;
            foreach (double ld in sizes)
            {
                 l += ld;
                 CadAPI.AddLine(new Line2d(d, 0, d + ld, 0), CadColor.Red);
                 CadAPI.AddCircle(new Circle2d(d, 0, 1), CadColor.Yellow);
                 d += ld;
			}
            CadAPI.AddCircle(new Circle2d(d, 0, 1), CadColor.Yellow);
			
            // r1 is between 1 and 20, and s is its share of the total length l.
            double r1 = 1 + r.Next(20);
            double s = r1 / l;
            d = 0;
            CadAPI.AddLine(new Line2d(0.0, 10.0, r1, 10.0), CadColor.Magenta);
            double ca = 0;
            double minEe = double.MaxValue;
            double maxEe = 0;
            foreach (double ld in sizes)
            {
                double ls = (ld / l);
                double err = Math.Abs(s - ls);
                // ee is 1 minus the gap between the random ratio s and each segment's share of the
                // total length; ca sums these, minEe holds the smallest and maxEe the largest.
                double ee = 1 -  err;
                ca += ee;
                CadAPI.AddText(Format.RealToString(ee, 3, true), new Point2d(d, 2), 3.0, CadColor.Red);
                d += ld;
                if (ee < minEe) minEe = ee;
                if (ee > maxEe) maxEe = ee;
            }
			CoreAPI.EchoLine(cm.cm(8286) + ca.ToString() + cm.cm(8287) + minEe.ToString() + cm.cm(8288) + maxEe.ToString());
		}
		
		private void BPolyTest()
		{
			InputSelect select = new InputSelect("Select poly rim and two arcs", DEFAULT_STRING, InputSelectStyle.Reselect);
			if (select.Activate() != InputResult.OK)
				return;
			List<Poly2d> polys = new List<Poly2d>();
			foreach (LinkListNode<Entity> l in select.SelectedEntites)
				polys.Add(l.Data.ToPoly());
			
			if (polys.Count == 0)
				return;
			// Only the first selected poly is merged.
			polys[0].MergeArcs(eps);
			CadAPI.AddPoly(polys[0], CadColor.Magenta);
		}
		
		private void Etch()
		{
			Material2 theMaterial;
			Machine2 theMachine;
			if (!CamAPI.GetMatMac(out theMaterial, out theMachine))
				return;			

			LinkListNode<Entity> l;
			if (CoreAPI.SelectEntity(out l, "Select a height map", null) != InputResult.OK)
				return;
			EntityImage image = l.Data as EntityImage;
			if (image == null)
				return;
			Extents2d ext = image.Extents;
			double min = 50;
			double max = 200;
			if (CoreAPI.GetDouble(ref min, "minimum Z", null, null, DEFAULT_STRING) != InputResult.OK)
				return;
			if (CoreAPI.GetDouble(ref max, "maximum Z", null, null, DEFAULT_STRING) != InputResult.OK)
				return;

			
			// Stripes are spaced at most 0.48 tool diameters apart. Example: width 100 and tool 10
			// give overlap 4.8, numlines = ceil(20.83) = 21, and d ≈ 4.762.
			double overlap = theMachine.ToolDiameter * 0.48;
			int numlines = (int)Math.Ceiling(ext.Width / overlap);
			double d = ext.Width / numlines;
			PartDef def = new PartDef();
			PartInstance inst = new PartInstance(def);
			HeightMap h = new HeightMap(image.Picture, ext.Width, ext.Height);
			h.Fit(min, max);
			double minz = h.Min;
			double deltaz = h.Max - minz;
			Extents2d extents = image.Extents;
			bool even = true;
			PartPoly poly = new PartPoly();
			// ii runs to numlines inclusive, so numlines + 1 lines cover the image from Left to
			// Right.
			for (int ii = 0; ii <= numlines; ++ii)
			{
				CoreAPI.SetProgress(ii / (double)numlines);
				Line2d l2 = new Line2d(ext.Left + (ii * d), ext.Bottom, ext.Left + (ii * d), ext.Top);
				// Every second line is reversed, giving a zigzag path.
				if (!even)
					l2.Reverse();
				even = !even;
				// Lines are moved into image-local coordinates for projection. extents.Left and
				// Bottom are added back when the part points are built.
				l2.Translate(-extents.Left, -extents.Bottom);
				List<Pair<Point3d, Vector3d>> result = h.Project(l2, false);
                Poly2d resp = new Poly2d();
                foreach (Pair<Point3d, Vector3d> p in result)
				{
					// The projected point's y, the distance along the vertical line, becomes the
					// 2D x, and its height z becomes the 2D y. LineFit(0.1) then reduces the
					// nodes.
					Point2d pt = new Point2d(p.First.y, p.First.z);
					resp.Add(pt);
				}
                resp = resp.LineFit(0.1);
                for (int j = 0; j < resp.NodeCount; ++j)
				{
                    PartPoint pp = new PartPoint(l2.Start.x + extents.Left, resp[j].x + extents.Bottom, 0);
					// Height is normalized over h.Min..h.Max and mapped onto min..max as the feed.
					// Example: min 50, max 200 and a midway height give 125.
					double f = (resp[j].y - minz) / deltaz;
					f = min + f * (max - min);
					pp.Feed = pp.Feed2 = f;
					poly.Add(pp);
				}
			}
			def.Geometry.Add(poly);
			PrepCut pc = new PrepCut(def, CuttingSource.Contour, def.Geometry.Count - 1, 0, 1, new Lead(cm.cm(7853), 0, 0, 0, 0, 0, 0, 0, PiercingType.OnContour), Compensation.Off, cm.cm(8290));
			pc.AWJRamping = false;
			inst.OperationsAdd(pc);
			EntityPart res = new EntityPart(inst, new Matrix2d());
			def.VoidPart = true;
			CoreAPI.AddEntity(CoreAPI.CurrentDrawing, res);
			CoreAPI.SetProgress(0);
			// The image is placed one Z level below the new part.
			image.Z = res.Z - 1;
			CoreAPI.Redraw();
		}
		
		private void  AddArrow()
		{
			Point2d pt0;
			if (CoreAPI.GetPoint(out pt0, null,  cm.cm(8292), null, null, GetPointFlags.SetLastPoint) != InputResult.OK)
				return;
			Point2d pt1;
			// The second point is rubber-banded from pt0.
			if (CoreAPI.GetPoint(out pt1, null, cm.cm(8292), null, pt0, GetPointFlags.SetLastPoint) != InputResult.OK)
				return;
			CadAPI.AddArrow(new Line2d(pt0, pt1), 11, CadColor.CurrentColor);
		}
		
		private void FindIntersections()
		{
			Poly2d p0 = SelectPoly(cm.cm(8293));
			if (p0 == null)
				return;
			Poly2d p1 = SelectPoly(cm.cm(8294));
			if (p1 == null)
				return;
			// Both polys are forced clockwise before intersecting.
			p0.Direction = Direction.CW;
			p1.Direction = Direction.CW;
			List<Point2d> interss = Intersect2d.PolyPoly(p0, p1);
			foreach (Point2d pt in interss)
				CadAPI.AddPoint(pt, CadColor.Red);
			// The list is reused: after the red crossing points are drawn, only p0's
			// self-intersections are collected and drawn in yellow.
			interss.Clear();
			Intersect2d.PolySelfIntersect(p0, interss);
			foreach (Point2d pt in interss)
				CadAPI.AddPoint(pt, CadColor.Yellow);
		}

        private void PlotConvHullPos(Region2d reg, int p)
        {
            Poly2d hull = ConvexHull2d.GrahamScan(reg);
 
            List<Pair<Point2d, double>> ppd = new List<Pair<Point2d, double>>();
            foreach(Poly2d poly in reg)
                for (int ii = 0; ii < poly.NodeCount; ++ii)
                {
                     // For every right-turning node of every poly, its distance to the region's
                     // convex hull is recorded.
                     if (poly[ii + 1].Side(poly[ii - 1], poly[ii], eps) == Side.Right)
                            {
                                
                                    double d = hull.Distance(poly[ii]);
                                    ppd.Add(new Pair<Point2d, double>(poly[ii], d));
                            }
                }
           // Sorting is descending by distance, so the nodes farthest inside the hull come first.
           ppd.Sort(delegate(Pair<Point2d, double> a, Pair<Point2d, double> b)
           {
                return b.Second.CompareTo(a.Second);
           }
                    );
           // p is capped at the candidate count. A non-positive p draws nothing.
           if (p > ppd.Count)
               p = ppd.Count;
           for (int ii = 0; ii < p; ++ii)
                CadAPI.AddPoint(ppd[ii].First, CadColor.Green);
        }

        private Poly2d SelectPoly(string prompt)
        {
            LinkListNode<Entity> l;
            if (CoreAPI.SelectEntity(out l, prompt, null) != InputResult.OK)
                return null;
            Poly2d p = l.Data.ToPoly();
            return p;
        }

        private Region2d SelectRegion(string prompt)
        {
            LinkListNode<Entity> l;
            if (CoreAPI.SelectEntity(out l, prompt, null) != InputResult.OK)
                return null;
            return l.Data.ToRegion();
        }

        private Region2d SelectRegions(string prompt)
        {
            Region2d res = new Region2d();
            InputSelect select = new InputSelect(prompt, DEFAULT_STRING, InputSelectStyle.Reselect);
            // On cancel an empty region is returned instead of null.
            if (select.Activate() != InputResult.OK)
                return res;
            foreach (LinkListNode<Entity> l in select.SelectedEntites)
                res.Add(l.Data.ToRegion());
            return res;
        }


       private void TestNewBump()
       {
			InputSelect select = new InputSelect("Select bump region", DEFAULT_STRING, InputSelectStyle.Reselect);
			if (select.Activate() != InputResult.OK)
				 return;
			Region2d bump = new Region2d();
			foreach (LinkListNode<Entity> l in select.SelectedEntites)
				bump.Add(l.Data.ToRegion());
			
			select = new InputSelect("Select target region", DEFAULT_STRING, InputSelectStyle.Reselect);
			if (select.Activate() != InputResult.OK)
				 return;
			Region2d target = new Region2d();
			foreach (LinkListNode<Entity> l in select.SelectedEntites)
				target.Add(l.Data.ToRegion());
			
			target.Normalize();
            bump.Normalize();
            target.Clean(0.0001);
            bump.Clean(0.0001);
            Point2d center = target.Centroid;
            Nest2.NE2BumpNEW Bump = new Nest2.NE2BumpNEW(bump.Extents);
            Bump.Add(bump);
            DirectDrawUtil.ToPath(target);
            Point2d pt;
            if (CoreAPI.GetPoint(out pt, null, LTF.Bump, delegate (XORDrawer s)  {
            }, center, GetPointFlags.SetLastPoint) != InputResult.OK)
                return;

            // Unlike DoBump, a single BumpOnce call returns the translation vector for the picked
            // direction, which is the picked point minus the target centroid.
            Vector2d va = Bump.BumpOnce(bump, target, pt - center);
            target.Translate(va);

            CadAPI.AddRegion(target, CadColor.Red);
       }


    }
}
