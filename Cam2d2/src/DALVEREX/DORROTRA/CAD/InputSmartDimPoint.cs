/*
 * Provides a point input that snaps to geometry near the cursor and turns the snapped entity into
 * a geometry object stored in Result. That object is a circle, arc, line or point, or the cursor
 * point itself when nothing snapped. The snap mode is kept at Point outside snap solving, and the
 * object snap modes used to find entities are held separately in defsnap. While hovering it
 * highlights the candidate and calls an optional preview callback with the earlier pick, so the
 * command can show what the pick would produce.
 */
using System;
using Cam2d2;
using DALVEREX.Genamo;
using Turtle;

namespace DALVEREX.DORROTRA.CAD
{
    class InputSmartDimPoint:BasicDimensionGetPoint
    {
        public object Result;
        object prevSnapObj;
        Action<Painter, object, object, Point2d, Point2d, Point2d, DimAngleMode> snapDrawFunc;
        Point2d prevPickPoint;
        Point2d globalLastPoint;
        /// <summary>
        /// Object snap modes used for solving, kept apart from snaptype, which is held at Point
        /// between solves.
        /// </summary>
        ObjectSnapType defsnap = ObjectSnapType.EndPoint | ObjectSnapType.Nearest;

        public InputSmartDimPoint(Point2d basept, object prevSnapObj, Action<Painter, object, object, Point2d, Point2d, Point2d, DimAngleMode> extraDrawFunc, Point2d prevPickPoint):base(basept, prevSnapObj)
        {
            snapDrawFunc = extraDrawFunc;
            this.prevSnapObj = prevSnapObj;
            // The earlier pick point is kept and passed to the preview callback as pick1.
            this.prevPickPoint = prevPickPoint;
            // The drawing's last point is captured at construction and restored before the click
            // is snapped.
            this.globalLastPoint = CoreAPI.CurrentDrawing.Variables.LastPoint;
        }

        private double GetSnapDist(Drawing drawing)
        {
            const double SNAP_DIST = 16;
            return SNAP_DIST * DirectDrawUtil.WorldScale;
        }

        public override void OnActivate(bool active)
        {
            base.OnActivate(active);

            if(active)
            {
                // Point is set on activation so the object snap modes only take effect inside the
                // explicit solves below.
                snaptype = ObjectSnapType.Point;
            }

            MakePrompt(G.DefaultText, null);
        }

        /// <summary>
        /// If snaptype was changed from Point, for example by the user, it becomes the new default
        /// minus Point; a plain Point value leaves defsnap as it was.
        /// </summary>
        void UpdateDefaultSnap()
        {
            // maintain previously set snap mode as a backup
            if(snaptype != ObjectSnapType.Point)
            {
                defsnap = snaptype;
                defsnap &= ~ObjectSnapType.Point; // remove Point if present
            }

            // set to Point
            snaptype = ObjectSnapType.Point;
        }

        protected override void OnPaintTempGraphics(XORDrawer s)
        {
            try
            {
                UpdateDefaultSnap();
                snaptype = defsnap;

                InputPoint.SnapResult snapr = new InputPoint.SnapResult(s.TrackingPoint);
                autosnapon = SnapMode.On;
                SolveSnapPoint(ref snapr);

                object snapobj = CalcDimObject(snapr.SnapType, s.TrackingPoint, snapr.Position, snapr.Entity);

                // The callback gets the tracking point both as cursor and as the second pick, with
                // the earlier pick as the first.
                if (snapDrawFunc != null)
                    snapDrawFunc(s.GetPainter(), prevSnapObj, null, s.TrackingPoint, prevPickPoint, s.TrackingPoint, LinearAngleMode);

                // The highlight appears only on a real snap, since with no snap CalcDimObject
                // returns the cursor itself.
                if (snapobj != null && snapr.SnapType != ObjectSnapType.None)
                    DrawSnapObject(s.GetPainter(), snapobj);

                // Point is restored before base painting, and again in finally, so an exception
                // cannot leave the object snap modes active.
                snaptype = ObjectSnapType.Point;
                base.OnPaintTempGraphics(s);
            }
            finally
            {
                snaptype = ObjectSnapType.Point;
            }
        }

        void DrawSnapObject(Painter painter, object snapobj)
        {
            painter.Color = 0xFF4500;
            painter.LineWidth = 3.0;

            if (snapobj is Circle2d)
            {
                Point2d c = ((Circle2d)snapobj).Center;
                painter.DrawCircleT(c.x, c.y, ((Circle2d)snapobj).Radius); 
            }
            else if (snapobj is Line2d)
            {
                Point2d s = ((Line2d)snapobj).Start;
                Point2d e = ((Line2d)snapobj).End;
                painter.DrawLineT(s.X, s.Y, e.X, e.Y);
            }
            else if (snapobj is Arc2d)
            {
                Point2d s1 = ((Arc2d)snapobj).Start;
                Point2d e1 = ((Arc2d)snapobj).End;
                painter.DrawArcT(s1.X, s1.Y, e1.X, e1.Y, ((Arc2d)snapobj).Bulge);
            }
            else if(snapobj is Point2d)
            {
                Point2d pt = (Point2d)snapobj;
                painter.DrawMarkT(pt.x, pt.y, MarkType.Square, 5);
            }
        }

        /// <summary>
        /// Non-nearest snaps give the snapped point; nearest snaps give the entity's own geometry.
        /// A dimension entity gives null, as does a nearest snap on an entity type not listed.
        /// </summary>
        object CalcDimObject(ObjectSnapType ost, Point2d cursor, Point2d snappt, LinkListNode<Entity> ient)
        {
            if (ient == null || ost == ObjectSnapType.None)
                return cursor;

            Entity ent = ient.Data;

            if (ent is EntityDim)
                return null;

            GetSnapDist(CoreAPI.CurrentDrawing);

            if (ost == ObjectSnapType.Nearest)
            {
                if (ent is EntityCircle)
                    return ((EntityCircle)ent).Circle;
                else if (ent is EntityArc)
                {
                    Arc2d arc = ((EntityArc)ent).Arc;

                    // A linear arc becomes a Line2d so it is classified and dimensioned as a line.
                    if (arc.Linear)
                    {
                        return new Line2d(arc.Start, arc.End);
                    }
                    else
                        return arc;
                }
                else if (ent is EntityLine)
                    return ((EntityLine)ent).Line;
                else if (ent is EntityPoly)
                {
                    Poly2d pol = ((EntityPoly)ent).Poly;
                    // For a polyline, only the segment nearest the cursor is used.
                    Arc2d arc = pol.Arc(pol.ClosestSegment(cursor));

                    if (arc.Linear)
                        return new Line2d(arc.Start, arc.End);
                    else
                        return arc;
                }
                else if (ent is EntityEllipse || ent is EntitySpline)
                {
                    return snappt;
                }
                else if (ent is EntityPart)
                {
                    // Parts, sheets and hatches are turned into regions and reduced to the single
                    // segment nearest the cursor.
                    Region2d aRegion = ((EntityPart)ent).ToRegionAll(0.001);
                    return ClosestRegionSegment(cursor, aRegion);
                }
                else if (ent is EntitySheet)
                {
                    Region2d aRegion = ent.ToRegion();
                    return ClosestRegionSegment(cursor, aRegion);
                }
                else if (ent is EntityHatch)
                {
                    Region2d aRegion = ((EntityHatch)ent).RawRegion;
                    return ClosestRegionSegment(cursor, aRegion);
                }
            }
            else
            {
                return snappt;
            }

            return null;            
        }

        private static object ClosestRegionSegment(Point2d cursor, Region2d aRegion)
        {
            int i, j;
            aRegion.ClosestSegment(cursor, out i, out j);
            // i selects the contour and j the segment within it; a linear segment is returned as a
            // Line2d.
            Arc2d arc = aRegion[i].Arc(j);

            if (arc.Linear)
                return new Line2d(arc.Start, arc.End);
            else
                return arc;
        }

        protected override void OnMouseDown(Point2d pos)
        {
            // Restores the last point captured at construction before solving, then records the
            // snapped position as the new last point.
            CoreAPI.CurrentDrawing.Variables.LastPoint = globalLastPoint;
            // selecting object
            snaptype = this.defsnap;
            autosnapon = SnapMode.On;
            SnapResult snapr = new SnapResult(pos);
            SolveSnapPoint(ref snapr);
            CoreAPI.CurrentDrawing.Variables.LastPoint = snapr.Position;
            Result = CalcDimObject(snapr.SnapType, pos, snapr.Position, snapr.Entity);

            // A null result, for example on a dimension entity, falls back to the clicked
            // position, so Result is a bare point.
            if (Result == null)
                Result = pos;

            base.OnMouseDown(pos);
        }
    }
}
