/*
 * Lengthens or shortens a line, arc, open polyline or elliptic arc at the end nearer the pick.
 * Execute removes the picked entity, works out which end was picked and previews LengthenEntity at
 * the tracking point. On OK it re-adds the original and replaces it with the new entity; otherwise
 * it re-adds the original unchanged. Each per-type helper builds a new entity that keeps the far
 * end fixed and copies the base properties onto it. selent and param are fields, so the preview
 * lambda and the final call share them.
 */
using System;
using System.Linq;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
    public class CommandLengthen : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Lengthen;
            unique_id = Encryption.Lengthen;
        }

        public void Execute()
        {
            Drawing dr = CoreAPI.GetDrawingOrExcept();

            CoreAPI.UnselectAll();
            
            InputEntity ent = new InputEntity();

            ent.Filter += (Entity e) =>
            {
                if (e is EntityLine || e is EntityArc)
                    return true;

                var ep = e as EntityPoly;
                if (ep != null && !ep.Poly.Closed)
                    return true;

                var ee = e as EntityEllipse;
                if (ee != null && ee.Ellipse.IsArc())
                    return true;

                return false;
            };

            if (ent.Activate() == InputResult.OK)
            {
                selent = ent.SelectedEntity.Data;
                // The entity is taken out so only the preview shows while the point is chosen;
                // both outcomes below put something back.
                CoreAPI.CurrentDrawing.EraseEntity(ent.SelectedEntity);
                CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);

                // Only the first polygon of the region is used to locate the pick.
                Poly2d pol = selent.ToRegion(CoreAPI.SystemVariables.FlattenAccuracy)[0];

                // The closest point on the curve to the pick gives a parameter; above 0.5 the end
                // moves, otherwise the start.
                param = pol.Param(pol.ClosestPoint(ent.PickedPoint));

                Point2d basepnt = (param > 0.5) ? pol.End : pol.Start;

                Point2d pos;
                if (CoreAPI.GetPoint(out pos,
                                      null,
                                      LTF.SpecifyPoint,
                                      s =>
                                      {
                                          s.DrawWorldLine(basepnt, s.TrackingPoint);
                                          LengthenEntity(selent, param, s.TrackingPoint).DirectDraw(s.GetPainter(), CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
                                      },
                                      null,
                                      GetPointFlags.SetLastPoint) == InputResult.OK)
                {
                    Entity le = LengthenEntity(selent, param, pos);

                    // Re-adding first yields the list node that ReplaceEntity needs in order to
                    // swap in the lengthened entity.
                    LinkListNode<Entity> val = CoreAPI.AddEntity(dr, selent);
                    CoreAPI.ReplaceEntity(dr, val, le);
                }
                else
                {
                    // canceled, reput the entity
                    CoreAPI.AddEntity(dr, selent);
                }
            }

        }

        /// <summary>
        /// Returns null for any other type; the filter in Execute admits only these four.
        /// </summary>
        Entity LengthenEntity(Entity selent, double param, Point2d pos)
        {
            if (selent is EntityLine)
            {
                return LengthenLine((EntityLine)selent, param, pos);
            }
            else if (selent is EntityArc)
            {
                return LengthenArc((EntityArc)selent, param, pos);
            }
            else if (selent is EntityPoly)
            {
                return LengthenPoly((EntityPoly)selent, param, pos);
            }
            else if (selent is EntityEllipse)
            {
                return LengthenEllipse((EntityEllipse)selent, param, pos);
            }

            return null;
        }

        private EntityEllipse LengthenEllipse(EntityEllipse selent, double param, Point2d pos)
        {
            EntityEllipse retValue;
            // The new angle is the direction from the centre to pos, measured from the major axis
            // and normalized. It replaces the start angle when the start was picked and the end
            // angle otherwise, so only that end moves.
            double p3 = Calc.NormalizeAngle(selent.Ellipse.Center.Angle(pos) - selent.Ellipse.MajorAxis.Angle);
            double da = selent.Ellipse.StartAngle;
            double db = selent.Ellipse.EndAngle;
            if (param <= 0.5)
            {
                da = p3;
            }
            else
            {
                db = p3;
            }
            retValue = new EntityEllipse(new Ellipse2d(selent.Ellipse.Center, selent.Ellipse.MajorRadius, selent.Ellipse.MinorRadius, selent.Ellipse.MajorAxis.Angle, da, db));
            selent.CopyBasePropertiesTo(retValue);
            return retValue;
        }

        private EntityLine LengthenLine(EntityLine selent, double param, Point2d pos)
        {
            // pos is projected onto the infinite line, so the new end stays on it; the kept
            // endpoint becomes the start, so moving the start reverses the line. Example: line
            // (0,0)-(10,0) picked near its start with pos (-5,3) projects to (-5,0) and gives a
            // line from (10,0) to (-5,0).
            var p1 = selent.Line.ClosestPointInfinite(pos);

            var p2 = selent.Line.Start;
            var p3 = selent.Line.End;
            if (param <= 0.5)
            {
                p2 = selent.Line.End;
                p3 = selent.Line.Start;
            }

            EntityLine ent = new EntityLine(new Line2d(p2, p1));
            selent.CopyBasePropertiesTo(ent);
            return ent;
        }

        EntityArc LengthenArc(EntityArc selent, double param, Point2d pos)
        {
            Point2d newP;

            // A straight arc projects pos onto its chord line; a curved one takes the closest
            // point on its full circle, so the sweep can grow past its old end or shrink.
            if (selent.Arc.Linear)
                newP = (new Line2d(selent.Arc.Start, selent.Arc.End)).ClosestPointInfinite(pos);
            else
                newP = new Circle2d(selent.Arc.Center, selent.Arc.Radius).ClosestPoint(pos);

            Point2d basep = selent.Arc.Start;
            Point2d other = selent.Arc.End;

            Direction dir = selent.Arc.Direction;

            // When the start moves, the old end becomes the base and the direction is flipped, so
            // the arc is rebuilt from the fixed end toward the new point around the same centre.
            if (param <= 0.5)
            {
                basep = selent.Arc.End;
                other = selent.Arc.Start;
                if (dir == Direction.Clockwise)
                    dir = Direction.CounterClockwise;
                else if (dir == Direction.CounterClockwise)
                    dir = Direction.Clockwise;
            }

            EntityArc ent = new EntityArc(Arc2d.CreateCSE(selent.Arc.Center, basep, newP, dir));
            selent.CopyBasePropertiesTo(ent);
            return ent;
        }

        EntityPoly LengthenPoly(EntityPoly selent, double param, Point2d pos)
        {
            // Only the first or last edge changes, and it is extended the same way as a single
            // arc.
            Arc2d a = (param > 0.5) ? selent.Poly.LastEdge : selent.Poly.FirstEdge;

            Point2d newP;

            if (a.Linear)
                newP = (new Line2d(a.Start, a.End)).ClosestPointInfinite(pos);
            else
                newP = new Circle2d(a.Center, a.Radius).ClosestPoint(pos);

            Point2d basep = a.Start;
            Point2d other = a.End;

            Direction dir = a.Direction;

            if (param <= 0.5)
            {
                basep = a.End;
                other = a.Start;
                if (dir == Direction.Clockwise)
                    dir = Direction.CounterClockwise;
                else if (dir == Direction.CounterClockwise)
                    dir = Direction.Clockwise;
            }

            Arc2d newa = Arc2d.CreateCSE(a.Center, basep, newP, dir);
            Poly2d npol = new Poly2d();

            // When the end moves, every edge but the last is copied and the new edge is appended.
            if (param > 0.5)
            {
                for (int i = 0; i < selent.Poly.EdgeCount - 1; ++i)
                    npol.Add(selent.Poly.Arc(i));
                npol.Add(newa);
            }
            else
            {
                // When the start moves, the new edge was built from the fixed end outward, so it
                // is reversed to run from the new point into the remaining edges, keeping the
                // polyline's direction.
                newa.Reverse();
                npol.Add(newa);
                for (int i = 1; i < selent.Poly.EdgeCount ; ++i)
                    npol.Add(selent.Poly.Arc(i));
            }

            EntityPoly le = new EntityPoly(npol);
            selent.CopyBasePropertiesTo(le);
            return le;
        }

        Entity selent;
        double param;
    }

    
}
