/*
 * Lets the user pick the geometry a dimension is measured from. GetEdge turns a picked entity, or
 * two typed points, into a Line2d plus an angle mode. GetArcOrCircle turns a picked arc segment
 * into a Circle2d. Both convert the selected entity to a Region2d and call ClosestSegment with a
 * position to find the segment the user meant. In GetEdge the result of the entity prompt decides
 * the path: OK uses the entity, Cancel aborts, and any other result falls back to two point
 * prompts only when verticesOnEnter is set.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD {

    public static class DimUtils {
        /// <summary>
        /// Select two points or one entity (and optionally the two end vertices of the entity),
        /// inputs the end points of the entity and buils a line from them
        /// </summary>
        public static bool GetEdge(out Line2d edge, Drawing drw, bool verticesOnEnter, out DimAngleMode mode,
        			string prompt = null, bool selectEdge = false) {
            Point2d pt1, pt2;

            // /////////////////////////////////////////
            //  Select entity valid for dimensions
            // /////////////////////////////////////////
            InputEntity inputEnt = new InputEntity();
            if (prompt == null) {
            	prompt = LTF.SelectEdge;
            }
            // With verticesOnEnter the prompt also offers point entry, which is handled by the
            // fallback branch near the end of the method.
            CoreAPI.Echo(inputEnt.MakePrompt(prompt,
                verticesOnEnter ? LTF.SpecifyPoint : null));
            InputResult res = inputEnt.Activate();

            // Cancel still assigns both out values, so callers can ignore them whenever false is
            // returned.
            if (res == InputResult.Cancel) {
                edge = null;
                mode = DimAngleMode.Auto;
                return false;
            }

            CoreAPI.EchoLine(VProp.Resource.GetString("INT_DIMSELECTEDGE1"));
            if (res == InputResult.OK) {
                var pickedPoint = inputEnt.PickedPoint;
                // Flattening with the system FlattenAccuracy gives a region whose segments
                // ClosestSegment can search: segindex selects the polyline and vertindex the arc
                // within it.
                var reg = inputEnt.SelectedEntity.Data.ToRegion(CoreAPI.SystemVariables.FlattenAccuracy);
                if (selectEdge) {
                	inputEnt.SelectedEntity.Data.Selected = true;
                }
                reg.ClosestSegment(pickedPoint, out int segindex, out int vertindex);
                var arc = reg[segindex].Arc(vertindex);
                // A straight segment gives the edge directly from its two endpoints, with Auto
                // mode.
                if (arc.Linear == true) {
	                pt1 = new Point2d(arc.Start);
	                pt2 = new Point2d(arc.End);
	                edge = new Line2d(pt1, pt2);
	                mode = DimAngleMode.Auto;
                	return true;
                }
                
                // For a curved segment, the whole polyline that contains it is measured instead,
                // and its extents decide the direction of the dimension.
                var pl = reg[segindex];
                var ext2 = new Extents2d(pl.Extents);
                var dx = Math.Min(Math.Abs(inputEnt.PickedPoint.X - ext2.Left),   Math.Abs(ext2.Right  - inputEnt.PickedPoint.X));
                var dy = Math.Min(Math.Abs(inputEnt.PickedPoint.Y - ext2.Bottom), Math.Abs(ext2.Top    - inputEnt.PickedPoint.Y));
                // dx is the distance from the pick to the nearer left or right side of the box,
                // and dy the distance to the nearer top or bottom side. Example: extents 0..10 by
                // 0..4 and a pick at (5,3.5) give dx=5 and dy=0.5, so a horizontal edge spans the
                // width.
                if (dy < dx) {
	                // Points placed far beyond the left and right sides at the centre height make
	                // ClosestPoint return the polyline's leftmost and rightmost reach.
	                pt1 = pl.ClosestPoint(new Point2d(ext2.Left  - 1000000,  ext2.Center.Y));
	                pt2 = pl.ClosestPoint(new Point2d(ext2.Right + 1000000,  ext2.Center.Y));
	                edge = new Line2d(pt1, pt2);
	                mode = DimAngleMode.Horizontal;
                }
                else {
	                // Here the far points lie below and above the box, so the edge joins the
	                // polyline's lowest and highest points.
	                pt1 = pl.ClosestPoint(new Point2d(ext2.Center.X,  ext2.Bottom - 1000000));
	                pt2 = pl.ClosestPoint(new Point2d(ext2.Center.X,  ext2.Top    + 1000000));
	                edge = new Line2d(pt1, pt2);
	                mode = DimAngleMode.Vertical;
                }

                return true;
            }

            // Reached only for results other than OK and Cancel.
            if (verticesOnEnter) {
                mode = DimAngleMode.Auto;
                if (CoreAPI.GetPoint(out pt1, null, LTF.SpecifyFirstPoint, null, null, GetPointFlags.SetLastPoint) != InputResult.OK) {
                    edge = null;
                    return false;
                }

                // The second prompt draws a rubber-band line from pt1 to the cursor.
                if (CoreAPI.GetPoint(out pt2, null, LTF.SpecifySecondPoint, s =>
                    s.DrawWorldLine(pt1, s.TrackingPoint),
                    pt1, GetPointFlags.SetLastPoint) != InputResult.OK) {
                    edge = null;
                    return false;
                }

                edge = new Line2d(pt1, pt2);
                return true;
            }
            else {
                mode = DimAngleMode.Auto;
                edge = null;
                return false;
            }
        }
        /// <summary>
        /// Repeats the selection until the segment nearest the cursor is an arc. Returns null as
        /// soon as a selection does not end with OK.
        /// </summary>
        public static Circle2d GetArcOrCircle() {
            LinkListNode<Entity> entNode;
            for (; ; ) {
                if (CoreAPI.SelectEntity(out entNode, LTF.SelectArcOrCircle) != InputResult.OK) {
                    return null;
                }

                Region2d reg;
                // EntityPart objects are flattened with ToRegionAll at a fixed 0.001 tolerance;
                // other entities use the default ToRegion.
                if (entNode.Data is Cam2d2.EntityPart) {
                    reg = ((Cam2d2.EntityPart)entNode.Data).ToRegionAll(0.001);
                } else {
                    reg = entNode.Data.ToRegion();
                }
                // The current cursor world position is used to choose the segment.
                reg.ClosestSegment(CoreAPI.CursorWorldPosition, out int si, out int vi);
                Arc2d arc = reg[si].Arc(vi);
                // A linear segment falls through, and the loop asks for another selection.
                if (arc.Linear == false) {
                    return new Circle2d(arc.Center, arc.Radius);
                }

            }
        }
    }
}
