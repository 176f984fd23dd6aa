/*
 * Replaces a stretch of a polyline in model space with a straight edge or an arc, and repeats
 * until the user cancels. Execute gathers every EntityPoly node with its bounding box and asks for
 * a first point, which GetClosestPoly snaps to the nearest poly. It then asks for a second point,
 * which GetPointOnPolyEnt snaps onto that same poly. Once the two snap points are ordered by their
 * parameter along the poly, InputEdgeFixArc supplies a third point or a default. ReplacePolyArc
 * then rebuilds the poly around the new arc and swaps it into the drawing.
 */
using ad;
using DORROTRA.CAMTools;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System;
using System.Collections.Generic;
using System.Linq;
using Turtle;
namespace DORROTRA.CAMTools
{
    public class CommandEdgeFix : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.EdgeFix;
            unique_id = "DORROTRA_{15E37DE9-599C-4E22-9AB8-E3506064E7DC}";
        }

        /// <summary>
        /// Returns the nearest poly node and, through closept, its nearest point; an empty list
        /// gives null for both. The box distance is a cheap filter: the exact ClosestPoint distance
        /// is computed only when from lies inside a box or the box is nearer than the best match so
        /// far. Only a strictly smaller distance replaces the best, so on ties the earlier list
        /// entry wins.
        /// </summary>
        private LinkListNode<Entity> GetClosestPoly(List<Pair<LinkListNode<Entity>, Extents2d>> ents, Point2d from, out Point2d closept)
        {
            double dc = Double.MaxValue;
            LinkListNode<Entity> closest = null;
            closept = null;

            foreach (Pair<LinkListNode<Entity>, Extents2d> pp in ents)
            {
                double db = pp.Second.Distance(from);
                if (pp.Second.Contains(from) || db < dc)
                {
                    Point2d p1 = ((EntityPoly)pp.First.Data).Poly.ClosestPoint(from);
                    db = p1.Distance(from);
                    if (db < dc)
                    {
                        closept = p1;
                        dc = db;
                        closest = pp.First;
                    }
                }
            }

            return closest;
        }

        private void GetPointOnPolyEnt(LinkListNode<Entity> ipoly, Point2d from, out Point2d where)
        {
            EntityPoly p = ipoly.Data as EntityPoly;
            Poly2d poly = p.Poly;

            where = poly.ClosestPoint(from);
        }

        /// <summary>
        /// Swaps the piece of the poly between the arc's two end points for the arc. The arc's ends
        /// should lie on the poly, since their parameters decide where it is split. After the swap
        /// below, p1 is the lower parameter and the arc runs from p1's point toward p2's.
        /// </summary>
        static private void ReplacePolyArc(LinkListNode<Entity> p, Arc2d a)
        {
            EntityPoly pe = p.Data as EntityPoly;
            Poly2d poly = new Poly2d(pe.Poly);

            // A poly whose ends meet within 0.000001 is handled as a loop, so the closed branch
            // below is taken even if the flag was not set.
            if (poly.Start.Distance(poly.End) < 0.000001)
            {
                poly.Closed = true;
            }

            double p1 = poly.Param(a.Start);
            double p2 = poly.Param(a.End);

            Poly2d pseg1, pseg2, pseg3, pseg4;
            if (p1 > p2)
            {
                double tmp = p1;
                p1 = p2;
                p2 = tmp;

                a.Reverse();
            }

            // For a loop, both pieces between the two points are candidates, and the one nearer
            // the arc's midpoint is dropped. p2 is looked up again because it must be measured on
            // the split piece, not on the original poly.
            if (poly.Closed)
            {
                poly.Split(p1, out pseg1, out pseg4);
                p2 = pseg1.Param(a.End);

                pseg1.Split(p2, out pseg2, out pseg3);

                poly.Clear();
                // If pseg2 is the nearer piece, the result is the arc followed by pseg3; otherwise
                // it is pseg2 followed by the reversed arc, so the outline stays continuous either
                // way.
                if (pseg2.Distance(a.MidPoint) < pseg3.Distance(a.MidPoint))
                {
                    poly.Add(a);
                    poly.Add(pseg3, false);
                }
                else
                {
                    poly.Add(pseg2, false);
                    a.Reverse();
                    poly.Add(a);
                }
                // Both ways the outline ends on its start node, which closing makes a repeat.
                poly.Pop();
                poly.Closed = true;
            }
            else
            {
                // For an open poly, the parts before p1 and after p2 are kept with the arc between
                // them, and the part in between is discarded. Example: on a poly with parameters 0
                // to 3 and arc ends at 1.2 and 2.5, the result is 0 to 1.2, then the arc, then 2.5
                // to 3.
                poly.Split(p1, out pseg1, out pseg2);
                p2 = pseg2.Param(a.End);
                pseg2.Split(p2, out pseg3, out pseg4);
                poly = pseg1;
                poly.Add(a);
                poly.Add(pseg4, false);
            }

            // The old entity's base properties are copied to the new poly, which then takes the
            // node's place in the current drawing.
            EntityPoly np = new EntityPoly(poly);
            p.Data.CopyBasePropertiesTo(np);
            CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, p, np);
        }

        public void Execute()
        {
            if (!CoreAPI.GetLicInfo(ajm.jya()))
                return;

            Drawing drw = CoreAPI.CurrentDrawing;

            Point2d pt1, pt2;
            LinkListNode<Entity> p;

            List<Pair<LinkListNode<Entity>, Extents2d>> polyents
                = new List<Pair<LinkListNode<Entity>, Extents2d>>();

            // Extents are read once here and reused on every pass of the loop below.
            for (p = drw.ModelSpace.Data.Entities.First; p != null; p = p.Next)
                if (p.Data is EntityPoly)
                    polyents.Add(new Pair<LinkListNode<Entity>, Extents2d>(p, p.Data.Extents));

            if (polyents.Count <= 0)
            {
                CoreAPI.EchoLine(LTF.NotPossible);
                return;
            }

            // Randomly reorders the candidates; because GetClosestPoly keeps the first of equally
            // near polys, which poly wins a tie varies from run to run.
            Random rnd = new Random();
            for (int i = 0; i < polyents.Count; i++)
            {
                Pair<LinkListNode<Entity>, Extents2d> d = polyents[i];
                int k = rnd.Next(polyents.Count);
                Pair<LinkListNode<Entity>, Extents2d> swap = polyents[k];
                polyents[k] = d;
                polyents[i] = swap;
            }

            // Primerul punct trebuie sa dea doar pe poly
            do
            {
                Point2d splitpt1;
                // Cancelling here ends the command. While tracking, the preview draws a line from
                // the cursor to its snap point on the nearest poly.
                if (CoreAPI.GetPoint(out pt1, null, LTF.SelectFirstPoint,
                    delegate(XORDrawer s)
                    {
                        Point2d cp2;
                        GetClosestPoly(polyents, s.TrackingPoint, out cp2);
                        s.DrawWorldLine(s.TrackingPoint, cp2);
                    }, null, GetPointFlags.SetLastPoint) != InputResult.OK)
                {
                    CoreAPI.UpdateGFX(UpdateGFXMode.Overlay);
                    return;
                }

                // modent and splitpt1 are fixed at this point. The second prompt's preview snaps
                // only to this poly and marks splitpt1 with a red cross drawn in screen
                // coordinates, 3 pixels to each side.
                LinkListNode<Entity> modent = GetClosestPoly(polyents, pt1, out splitpt1);
                if (CoreAPI.GetPoint(out pt2, null, LTF.SpecifySecondPoint,
                    delegate(XORDrawer s)
                    {
                        Point2d p2;
                        GetPointOnPolyEnt(modent, s.TrackingPoint, out p2);
                        s.DrawWorldLine(s.TrackingPoint, p2);
                        s.SetPen(false, 2, 0xFF0000, false);

                        Point2i ptt = DirectDrawUtil.ToScreen(CoreAPI.CurrentDrawing, splitpt1);
                        s.DrawLine(ptt.X - 3, ptt.Y - 3, ptt.X + 3, ptt.Y + 3);
                        s.DrawLine(ptt.X + 3, ptt.Y - 3, ptt.X - 3, ptt.Y + 3);
                    }, null, GetPointFlags.SetLastPoint) != InputResult.OK)
                {
                    CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                    return;
                }

                Point2d splitpt2;
                GetPointOnPolyEnt(modent, pt2, out splitpt2);

                Poly2d poply = ((EntityPoly)modent.Data).Poly;
                // Orders the snap points by parameter so the arc runs in the poly's own direction;
                // ReplacePolyArc checks the order again.
                if (poply.Param(splitpt1) > poply.Param(splitpt2))
                {
                    Point2d u = splitpt1;
                    splitpt1 = splitpt2;
                    splitpt2 = u;
                }

                InputEdgeFixArc inp = new InputEdgeFixArc(drw, splitpt1, splitpt2);
                InputResult irs = inp.Activate();

                // Cancel leaves the loop with no change. Default builds an arc with a zero third
                // argument, which is a straight edge. Any other result builds the arc through the
                // picked point.
                if (irs == InputResult.Cancel)
                {
                    break;
                }
                Arc2d targarc;
                if (irs == InputResult.Default)
                {
                    targarc = new Arc2d(splitpt1, splitpt2, 0);
                }
                else
                {
                    targarc = Arc2d.Create3p(splitpt1, inp.SelectedPoint, splitpt2);
                }

                ReplacePolyArc(modent, targarc);

                CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            } while (true);
        }
    }
}
