/*
 * Cuts corners between pairs of lines or arcs in a dialog-driven loop. The outer loop shows
 * CornerCutoutForm, which returns a mode, the radius and a flag that sends the user to a distance
 * prompt for the radius. The inner loop lets the user pick two segments, or Ctrl-pick a polyline
 * to treat all its corners. For each corner, GetIntpt finds where the infinite extensions meet,
 * FixArc trims both segments back to a circle of the radius, and a new arc through the trim points
 * is added. The command ends only when the dialog is cancelled.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.DORROTRA;

namespace DORROTRA.CAMTools
{
    public class CommandCornerCutout : IUserCommand
    {
        #region IUserCommand Members
        private double radius = 0.55;

        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.CornerCutout;
            unique_id = ad.ajm.ruk();
        }

        public void Execute()
        {
            while (true)
            {
                int mode;
                bool fixedrad;
                if (!CornerCutoutForm.Apply(out mode, ref radius, out fixedrad))
                    return;
                // With the flag set, the distance prompt replaces the radius unless cancelled, and
                // the loop returns to the dialog without cutting.
                if (fixedrad)
                {
                    double d;
                    if (CoreAPI.GetDist(out d, null, LTF.SpecifyDistance+ad.ajm.gdr()+LTF.CtrlInvert+ad.ajm.dmo(), radius, null) != InputResult.Cancel)
                        radius = d;
                    continue;
                }
                while (true)
                {
                    List<Point2d> pickpoints = new List<Point2d>();
                    bool isclosed;
                    List<Pair<Arc2d, LinkListNode<Entity>>> arcs = GetArcs(pickpoints, out isclosed);
                    
                    // Cancelling a pick, or ending up with fewer than two segments, drops back to
                    // the dialog.
                    if (arcs == null || arcs.Count < 2)
                        break;

                    int cnt = arcs.Count;
                    // A closed polyline is treated as a ring, so the last segment pairs with the
                    // first through the modulo; otherwise n segments give n-1 corners. Trimmed
                    // segments and new nodes are written back into arcs, so the next corner starts
                    // from the already trimmed segment.
                    for (int i = 0; i < arcs.Count; i++)
                    {
                        if (isclosed == false)
                        {
                            if (i >= arcs.Count - 1)
                                break;
                        }
                        Arc2d arc1 = arcs[i].First;
                        LinkListNode<Entity> node1 = arcs[i].Second;
                        Arc2d arc2 = arcs[(i+1)%cnt].First;
                        LinkListNode<Entity> node2 = arcs[(i+1) % cnt].Second;

                        Point2d pickpoint1 = arc1.End;
                        Point2d pickpoint2 = arc2.Start;
                        // pickpoints is filled only in the two-pick case, with one cursor position
                        // per segment. Polylines use the segment ends instead.
                        if (pickpoints.Count > 0)
                        {
                            pickpoint1 = pickpoints[i];
                            pickpoint2 = pickpoints[(i + 1) % cnt];
                        }

                        Point2d intpt = GetIntpt(arc1, arc2, pickpoint1, pickpoint2);
                        if (intpt != null)
                        {
                            // Both segments are turned to start at the end nearer the corner, so
                            // their start tangents point away from it along each segment.
                            if (arc1.Start.Distance(intpt) > arc1.End.Distance(intpt))
                                arc1.Reverse();

                            if (arc2.Start.Distance(intpt) > arc2.End.Distance(intpt))
                                arc2.Reverse();

                            // cutpoint lies radius along the direction from the corner toward the
                            // point Calc.Bisect gives for the two start tangents. Modes 0 and 1
                            // instead centre the cut circle on the corner and move intpt radius
                            // the opposite way, so the new arc passes through a point of that
                            // circle. In modes 2 and 3 the circle passes through the corner
                            // itself.
                            Point2d bipoint = Calc.Bisect(intpt, intpt + Vector2d.CreateFromAngle(arc1.StartTangent), intpt + Vector2d.CreateFromAngle(arc2.StartTangent));
                            Point2d cutpoint = intpt.Polar(intpt.Angle(bipoint), radius);
                            
                            if (mode == 0 || mode == 1)
                            {
                                cutpoint = new Point2d(intpt);
                                intpt = intpt.Polar(intpt.Angle(bipoint), -radius);
                            }


                            Circle2d cutcircle = new Circle2d(cutpoint, radius);

                            FixArc(ref arc1, cutcircle);
                            FixArc(ref arc2, cutcircle);

                            arcs[i].First = arc1;
                            arcs[(i + 1) % cnt].First = arc2;

                            CoreAPI.CurrentDrawing.EraseEntity(node1);
                            CoreAPI.CurrentDrawing.EraseEntity(node2);

                            if (arc1.Linear)
                                arcs[i].Second = CadAPI.AddLine(arc1.Start, arc1.End, CadColor.Foreground);
                            else
                                arcs[i].Second = CadAPI.AddArc(arc1, CadColor.Foreground);

                            if (arc2.Linear)
                                arcs[(i + 1) % cnt].Second = CadAPI.AddLine(arc2.Start, arc2.End, CadColor.Foreground);
                            else
                                arcs[(i + 1) % cnt].Second = CadAPI.AddArc(arc2, CadColor.Foreground);

                            // The connecting arc runs from the trim point on arc1 through intpt to
                            // the trim point on arc2. Mode 3 mirrors it about its chord and mode 1
                            // takes its complement.
                            Arc2d newarc = Arc2d.Create3p(arc1.Start, intpt, arc2.Start);
                            if (mode == 1 || mode == 3)
                            {
                                if (mode == 3)
                                    newarc.Mirror(newarc.Start, newarc.End);
                                else
                                    newarc = newarc.Complement();
                            }
                            CadAPI.AddArc(newarc, CadColor.Foreground);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects the segments for one cut. A Ctrl-pick on a polyline explodes it into separate
        /// entities in the drawing, erases the polyline and returns every piece, with isclosed
        /// taken from the polyline. Otherwise two picks are made, the first highlighted while the
        /// second is chosen, and both cursor positions go into pickpoints. Returns null when the
        /// first pick yields neither a segment nor a polyline, or the second yields no segment.
        /// </summary>
        private List<Pair<Arc2d, LinkListNode<Entity>>> GetArcs(List<Point2d> pickpoints, out bool isclosed)
        {
            isclosed = false;
            List<Pair<Arc2d, LinkListNode<Entity>>> arcs = new List<Pair<Arc2d, LinkListNode<Entity>>>();
            LinkListNode<Entity> node1;
            LinkListNode<Entity> node2;
            Poly2d poly;
            Arc2d arc1 = GetArc(LTF.SelectObject + ad.ajm.rul(), out node1, true, out poly);
            if (arc1 == null && poly != null)
            {
                isclosed = poly.Closed;
                List<Entity> entlist = new List<Entity>();
                ((EntityPoly)node1.Data).Explode(entlist, new Matrix2d(), false);
                CoreAPI.CurrentDrawing.EraseEntity(node1);
                int i = 0;
                foreach (Entity e in entlist)
                {
                    LinkListNode<Entity> node = CoreAPI.AddEntity(CoreAPI.CurrentDrawing, e);
                    Arc2d a = null;
                    if (node.Data is EntityLine)
                        a = Arc2d.CreateFromLine(((EntityLine)node.Data).Line);
                    else if (node.Data is EntityArc)
                        a = new Arc2d(((EntityArc)node.Data).Arc);

                    arcs.Add(new Pair<Arc2d, LinkListNode<Entity>>(a, node));
                    i++;
                }
                return arcs;
            }
            else if (arc1 == null)
            {
                return null;
            }
            node1.Data.Selected = true;
            Point2d pickpoint1 = new Point2d(CoreAPI.CursorWorldPosition);
            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            Arc2d arc2 = GetArc(LTF.SelectObject + ad.ajm.rum(), out node2, false, out poly);
            if (arc2 == null)
            {
                return null;
            }
            Point2d pickpoint2 = new Point2d(CoreAPI.CursorWorldPosition);
            node1.Data.Selected = false;
            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);

            pickpoints.Add(pickpoint1);
            pickpoints.Add(pickpoint2);
            arcs.Add(new Pair<Arc2d, LinkListNode<Entity>>(arc1, node1));
            arcs.Add(new Pair<Arc2d, LinkListNode<Entity>>(arc2, node2));
            return arcs;
        }

        /// <summary>
        /// Trims arc so that it starts where it meets cutcircle, both taken as infinite. The circle
        /// becomes a three-point Arc2d through quadrant points, so IntersectInfiniteInfinite treats
        /// it as a full circle. No intersection leaves arc unchanged and one is used directly. Of
        /// two, the start giving the shorter arc is kept: a line from the corner (0,0) to (10,0)
        /// against radius 0.55 meets at (0.55,0) and (-0.55,0), and (0.55,0) gives the shorter
        /// line.
        /// </summary>
        private void FixArc(ref Arc2d arc, Circle2d cutcircle)
        {
            List<Point2d> pts = IntersectInfiniteInfinite(arc, Arc2d.Create3p(cutcircle.Quadrant(0), cutcircle.Quadrant(1), cutcircle.Quadrant(2)));
            if (pts.Count == 0)
                return;
            if (pts.Count == 1)
            {
                arc.SetStart(pts[0]);
                return;
            }
            Arc2d a1 = new Arc2d(arc);
            Arc2d a2 = new Arc2d(arc);
            a1.SetStart(pts[0]);
            a2.SetStart(pts[1]);

            if (a1.Length < a2.Length)
            {
                arc = a1;
            }
            else
            {
                arc = a2;
            }
        }

        /// <summary>
        /// Returns the meeting point of the two segments' infinite extensions, or null when there
        /// is none (e.g. parallel lines). Of two candidates it returns the one nearer pickpt1.
        /// </summary>
        private Point2d GetIntpt(Arc2d a1, Arc2d a2, Point2d pickpt1, Point2d pickpt2)
        {
            List<Point2d> ip = IntersectInfiniteInfinite(a1, a2);

            Point2d ipt;
            
            if (ip.Count == 0)
                return null;
            if (ip.Count == 1)
                return ip[0];
            if (ip[0].Distance(pickpt1) < ip[1].Distance(pickpt1))
                ipt = ip[0];
            else
                ipt = ip[1];
            return ipt;
        }

        /// <summary>
        /// Lets the user pick a line, arc or polyline and returns it as an Arc2d. With allowpoly
        /// and Ctrl held on a polyline, only poly is set and null is returned. A polyline picked
        /// otherwise is exploded into separate entities and erased, and ent becomes the piece whose
        /// index equals the segment closest to the cursor. Other entity kinds give null.
        /// </summary>
        private Arc2d GetArc(string prompt, out LinkListNode<Entity> ent, bool allowpoly, out Poly2d poly)
        {
            ent = null;
            poly = null;
            if (allowpoly)
                prompt += ad.ajm.run();

            if (CoreAPI.SelectEntity(out ent, prompt, null, (e) => e is EntityArc || e is EntityLine || e is EntityPoly) != InputResult.OK)
                return null;
            if (allowpoly && ent.Data is EntityPoly && CoreAPI.IsControlDown())
            {
                poly = (ent.Data as EntityPoly).Poly;
                return null;
            }
            if (ent.Data is EntityPoly)
            {
                List<Entity> entlist = new List<Entity>();
                ((EntityPoly)ent.Data).Explode(entlist, new Matrix2d(), false);

                int touchseg = ((EntityPoly)ent.Data).Poly.ClosestSegment(CoreAPI.CursorWorldPosition);

                CoreAPI.CurrentDrawing.EraseEntity(ent);
                ent = null;
                int i = 0;
                foreach (Entity e in entlist)
                {
                    LinkListNode<Entity> node = CoreAPI.AddEntity(CoreAPI.CurrentDrawing, e);
                    if (i == touchseg)
                        ent = node;
                    i++;
                }

            }
            if (ent == null)
                return null;
            Arc2d arc = null;
            if ((ent.Data is EntityLine))
            {
                arc = Arc2d.CreateFromLine(((EntityLine)ent.Data).Line);
            }
            else if (ent.Data is EntityArc)
            {
                arc = new Arc2d(((EntityArc)ent.Data).Arc);
            }

            return arc;
        }

        /// <summary>
        /// Intersects the two segments as full circles or infinite lines, chosen by which of them
        /// are linear, so a corner is found even when the segments stop short of each other.
        /// </summary>
        private static List<Point2d> IntersectInfiniteInfinite(Arc2d a1, Arc2d a2)
        {
            if (a1.Linear)
            {
                if (a2.Linear)
                {
                    return Intersect2d.LineLine(Line2d.CreateFromArc(a1), Line2d.CreateFromArc(a2));
                }
                else
                {
                    return Intersect2d.CircleLine(a2, Line2d.CreateFromArc(a1));
                }
            }
            if (a2.Linear)
            {
                return Intersect2d.CircleLine(a1, Line2d.CreateFromArc(a2));
            }
            else
            {
                return Intersect2d.CircleCircle(a1, a2);
            }
        }
        #endregion
    }
}
