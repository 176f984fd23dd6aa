/*
 * Finds how far a region can slide along a direction before it touches arcs stored in a spatial
 * grid. Bump rotates the moving region and nearby grid arcs so the motion points along -y. It then
 * splits them into x-monotone pieces and wraps each piece in a BeamEdge. Moving pieces running in
 * +x are paired with grid pieces running in -x. VerDist gives the vertical gap for each pair that
 * overlaps in x, and the smallest gap, capped at the direction length, is the allowed travel.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

namespace Cam2d2 {


   /// <summary>An Arc2d with extra edge management and curve intersection methods</summary>
   public class BeamEdge : IExtents2d {

      private Extents2d bb;
      public Arc2d a;

      double r;
      /// <summary>
      /// True when the piece lies on the lower half of its circle, so GetY takes the minus root.
      /// </summary>
      bool bottom;

      public BeamEdge(Arc2d a) {
         this.a = a;
         r = a.Radius;

         // This is based in the first XMono parts:
         bb = a.Extents;
         bottom = (a.SideXMonotone() == Side.LEFT);
      }

      public Extents2d Extents => bb;

      /// <summary>
      /// Straight pieces use the slope through their endpoints. Arcs use the circle equation:
      /// centre (0,0), r 5 and x 3 give 4 on the upper half or -4 on the lower. An x farther from
      /// the centre than r makes Math.Sqrt return NaN.
      /// </summary>
      public double GetY(double x) {
         if (a.Linear) {
            double dy = a.Y2 - a.Y1;
            double dx = a.X2 - a.X1;
            double m = dx / dy;
            return (x - a.X1) / m + a.Y1;
         }
         double ax = a.Center.x - x;
         double dsp = Math.Sqrt(r * r - ax * ax);
         if (bottom){
            return a.Center.Y - dsp;
         }
         return a.Center.Y + dsp;
      }

      /// <summary>
      /// The foot of the perpendicular from e's centre to this line gives a direction, and one
      /// radius that way lands on e's circle point nearest the line, where e runs parallel to the
      /// line.
      /// </summary>
      private double GetTangentX(BeamEdge e) {
         Point2d closestPoint = new Line2d(a.Start, a.End).ClosestPointInfinite(e.a.Center); // this is always perpendicular
         return e.a.Center.Polar(e.a.Center.Angle(closestPoint), e.r).X;
      }

      /// <summary>
      /// Measures the vertical gap from this edge, which lies above, down to e, never more than
      /// maxt. Because e runs right to left, e.a.X2 is its left end. Ends are checked first, then
      /// an interior x where both slopes match. Gaps below -eps are ignored. pt and angle give the
      /// contact point and tangent angle.
      /// </summary>
      internal double VerDist(BeamEdge e, double maxt, out Point2d pt, out double angle) {
         double eps = 0.001;
         double t = maxt;
         pt = null;
         angle = 0;
         if (a.X1 >= e.a.X2) {
            var dy1 = a.Y1 - e.GetY(a.X1);
            if (dy1 < t && dy1 > -eps) {
               pt = new Point2d(a.X1, a.Y1 - dy1);
               angle = e.a.Tangent(pt);
               t = dy1;
            }
         } else {
            var dy2 = GetY(e.a.X2) - e.a.Y2;
            if (dy2 < t && dy2 > -eps) {
               pt = new Point2d(e.a.X2, e.a.Y2);
               angle = a.Tangent(new Point2d(e.a.X2, e.a.Y2 + dy2));
               t = dy2;
            }
         }
         if (a.X2 <= e.a.X1) {
            var dy1 = a.Y2 - e.GetY(a.X2);
            if (dy1 < t && dy1 > -eps) {
               pt = new Point2d(a.X2, a.Y2 - dy1);
               angle = e.a.Tangent(pt);
               t = dy1;
            }
         } else {
            var dy2 = GetY(e.a.X1) - e.a.Y1;
            if (dy2 < t && dy2 > -eps) {
               pt = new Point2d(e.a.X1, e.a.Y1);
               angle = a.Tangent(new Point2d(e.a.X1, e.a.Y1 + dy2));
               t = dy2;
            }
         }

         // A gap of 1e-6 or less counts as contact.
         if (t <= 1e-6) {
            return 0;
         }
         // Between two straight pieces the gap is linear in x, so its minimum lies at an end
         // already checked.
         if (a.Linear && e.a.Linear){
            return t;
         }
         double x = double.MaxValue; // start with impossible tangent point


         if (a.Linear || e.a.Linear) { // One linear, one arc
            if (a.Linear && !e.bottom){
               x = GetTangentX(e);
            }else if (e.a.Linear && bottom){
               x = e.GetTangentX(this);
            }// top should be impossible
         } else {

            // Here the gap is an upper arc minus a lower arc, which is concave, so its minimum is
            // at an end.
            if (!bottom && e.bottom) {
               return t; // impossible to have clearance
            }
            // Both pieces are upper halves, and this is the x where each circle sits at the same
            // angle from its centre. Centres at x 10 and 0 with radii 3 and 1 give m 2, p 15, x
            // -5.
            if (!bottom && !e.bottom && r > e.r) { // See if a left hand side has clearence?
               double m = r - e.r;
               double bx = a.Center.x - e.a.Center.x;
               double p = r * bx / m;
               x = a.Center.x - p;
            } else if (bottom && !e.bottom) {
               double m = r + e.r;
               double bx = a.Center.x - e.a.Center.x;
               double p = r * bx / m;
               x = a.Center.x - p;
            } else if (bottom && e.bottom && r < e.r) {
               double m = e.r - r;
               double bx = e.a.Center.x - a.Center.x;
               double p = e.r * bx / m;
               x = e.a.Center.x - p;
            }

         }
         // The candidate must lie strictly inside both x ranges. double.MaxValue never does, so
         // unhandled cases keep the end result.
         if (x > a.X1 && x<a.X2 && x>e.a.X2 && x < e.a.X1) {
            //Table method is good
         } else {
            return t;
         }

         double ey = e.GetY(x);
         double dy = GetY(x) - ey;
         if (dy < t && dy > -eps) {
            pt = new Point2d(x, ey);
            angle = e.a.Tangent(pt);
            t = dy;
            if (t < 1e-6) { // cant get clearance so better off just continuing
               return 0;
            }
         }
         return t;
      }
   }

   public class BeamBump {

      private GeometryGrid2d<Arc2d> grid;

      public BeamBump(BeamBump b) {
         grid = new GeometryGrid2d<Arc2d>(b.grid);
      }
      /// <summary>
      /// Cells are about 200 units with at least 10 per axis: a width of 1500 gets 10 columns, a
      /// width of 4000 gets 20.
      /// </summary>
      public BeamBump(Extents2d sheet) {
         int ncellx = (int)(sheet.Width / 200);
         int ncelly = (int)(sheet.Height / 200);
         if (ncellx < 10) ncellx = 10;
         if (ncelly < 10) ncelly = 10;
         grid = new GeometryGrid2d<Arc2d>(sheet, ncellx, ncelly);
      }
      public void Add(Region2d r) {
         foreach (var pl in r)
            foreach (var a in pl)
               grid.Add(a);
      }
      public List<LinkListNode<Entity>> Plot(int col) {
         var l = new List<LinkListNode<Entity>>();
         foreach (var d in grid.Collect(grid.Extents)) {
            l.Add(CadAPI.AddArc(d, col));
         }
         return l;
      }
      /// <summary>
      /// Returns travel from dir.Length down to 0 at contact. cpang is the contact tangent angle in
      /// sheet coordinates, or 3*PI/2 when nothing is hit.
      /// </summary>
      public double Bump(Region2d reg, Vector2d dir, out double cpang) {
         cpang = 3 * Math.PI / 2; // send it to the bottom of the sheet?

         // Rotating by -dir.Angle - 90 degrees turns dir to point along -y, so travel becomes a
         // drop in y.
         double mx = Math.Cos(-dir.Angle - Calc.DEGTORAD90);
         double my = Math.Sin(-dir.Angle - Calc.DEGTORAD90);

         double eps = 0.0001;
         double t = dir.Length;

         // Get Extents of the moving region
         Extents2d ex = new Extents2d();
         List<BeamEdge> bottombeams = new List<BeamEdge>();
         foreach (Poly2d pl in reg) {
            foreach (Arc2d a in pl) {
               // Extents are taken before rotation, so the search box stays in grid coordinates.
               ex.Append(a.Extents);
               double tmpx = a.X1 * mx - a.Y1 * my;
               a.Start.y = a.Y1 * mx + a.X1 * my;
               a.Start.x = tmpx;

               tmpx = a.X2 * mx - a.Y2 * my;
               a.End.y = a.Y2 * mx + a.X2 * my;
               a.End.x = tmpx;



               foreach (var xmon in a.MakeXMonotone()) {
                  if (xmon.X2 > xmon.X1) {
                     bottombeams.Add(new BeamEdge(xmon)); // make a secondary object that can handle linear and circle geometry
                  }
               }
            }
         }
         // form an extents of the region moved dir
         Extents2d ext2 = new Extents2d(ex);
         // The box spans the region at start and end positions, plus a 0.1 margin.
         ext2.Translate(dir);
         // Union of these is the epo3rt search extents
         ex.Append(ext2);
         ex.Offset(0.1);
         //get beams from grid that are xmonotonic
         List<BeamEdge> topbeams = new List<BeamEdge>();
         foreach (Arc2d a in grid.Collect(ex)) {
            Arc2d ac = new Arc2d(a);
            double tmpx = ac.X1 * mx - ac.Y1 * my;
            ac.Start.y = ac.Y1 * mx + ac.X1 * my;
            ac.Start.x = tmpx;

            tmpx = ac.X2 * mx - ac.Y2 * my;
            ac.End.y = ac.Y2 * mx + ac.X2 * my;
            ac.End.x = tmpx;

            foreach (var xmon in ac.MakeXMonotone()) {
               if (xmon.X2 < xmon.X1) {
                  topbeams.Add(new BeamEdge(xmon)); // make a secondary object that can handle linear and circle geometry
               }
            }
         }
         // Nothing lies in the swept box, so the full length is allowed.
         if (topbeams.Count <= 0) {
            return t;
         }

         //sort top from highest to lowest
         topbeams.Sort((s1, s2) => s2.Extents.Top.CompareTo(s1.Extents.Top));
         //sort bottom from lowest to highest
		 bottombeams.Sort((s1, s2) => s1.Extents.Bottom.CompareTo(s2.Extents.Bottom));
         Point2d pt = null;

         //Once beams are in clearance only a narrow search area is needed.  Limit search to Y level of
         //highest clearance candidate - eps

         foreach (BeamEdge b in bottombeams) {
            // Bottoms rise along the sorted list, so once one is more than t above the highest
            // top, no later beam can reach.
            if (b.Extents.Bottom - topbeams[0].Extents.Top >= t + eps) {
               break;
            }
            foreach (BeamEdge tgt in topbeams) {
               // Skips pairs too far apart vertically or not overlapping in x by more than eps.
               if ((b.Extents.Bottom - tgt.Extents.Top >= t + eps) || b.Extents.Left > tgt.Extents.Right - eps || b.Extents.Right < tgt.Extents.Left + eps) {
                  continue;
               }
               double angle;
               var x = b.VerDist(tgt, t, out Point2d pt2, out angle);
               if (x < t) {
                  t = x;
                  pt = pt2;
                  cpang = angle;
                  if (t <= 1e-6) break;
               }
            }
            if (t <= 1e-6) break;
         }

         if (t <= 1e-6) {
            t = 0;
         }

         // Rotating by dir.Angle + 90 degrees undoes the earlier rotation.
         if (pt != null) {
            pt.Rotate(dir.Angle + Calc.DEGTORAD90);
            cpang += dir.Angle + Calc.DEGTORAD90;
         }

         return t;
      }


   }
}
