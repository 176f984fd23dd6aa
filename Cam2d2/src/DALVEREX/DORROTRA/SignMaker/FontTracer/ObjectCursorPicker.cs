/*
 * Picks the base polyline and a point on it in two or three prompts. First the user selects an
 * entity, then places a side point while a line is drawn to the entity. The entity is flattened
 * with FlattenAccuracy, and the contour holding the segment nearest the selection becomes the
 * polyline. The cursor point is moved to the foot of the side point on that polyline. If the side
 * point lies on the polyline, a further prompt takes it on the perpendicular there. The getters
 * are meant to be read after Activate returns OK.
 */
using System;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;
using Turtle;

namespace DALVEREX.DORROTRA.SignMaker.FontTracer
{
	/// <summary>
	/// Object Cursor の Cursor と Poly を求める Picker.
	/// </summary>
	public class ObjectCursorPicker
	{
		Poly2d poly;
		Point2d cursorpoint;
		Point2d sidepoint;
		
		/// <summary>
		/// 動作を開始する
		/// </summary>
		/// <returns>OK かキャンセル</returns>
		public InputResult Activate()
		{
			// After Cancel the fields may still hold null or partial results.
			if (! GetBasePointAndPoly(out cursorpoint, out poly, out sidepoint)) return InputResult.Cancel;
			return InputResult.OK;
		}
		
		public Poly2d GetPoly()
		{
			return poly;
		}

		public Point2d GetCursorPoint()
		{
			return cursorpoint;
		}
		
		public Point2d GetSidePoint()
		{
			return sidepoint;
		}
		
		// endpointと自然文字ポリラインをpolyに格納
		private bool GetBasePointAndPoly(out Point2d cursorPoint, out Poly2d basePoly, out Point2d sidePoint)
		{
			cursorPoint = null;
			basePoly = null;
			sidePoint = null;

			LinkListNode<Entity> nearestNode = null;

			if (CoreAPI.SelectEntity(out nearestNode, out cursorPoint, LTF.PickObject, null) != InputResult.OK)
				return false;

			MarkerLineDrawer drawer = new MarkerLineDrawer(CoreAPI.CurrentDrawing, nearestNode.Data);
			if (CoreAPI.GetPoint(out sidePoint, cursorPoint, LTF.PlaceCursor,
			                     new PaintDelegate(drawer.Paint), null, GetPointFlags.SetLastPoint) != InputResult.OK)
				return false;
			
			Region2d region = nearestNode.Data.ToRegion(CalcTolerance(nearestNode.Data));

			int ri, si;
			// The first out value indexes the region, which picks the contour used as the
			// polyline.
			region.ClosestSegment(cursorPoint, out ri, out si);
			basePoly = new Poly2d(region[ri]);
			// The returned cursor point is the projection of the side point, not the original
			// pick.
			cursorPoint = basePoly.ClosestPoint(sidePoint);
			
			// A side point within 1e-6 of the polyline cannot tell which side was meant.
			if (sidePoint.Distance(cursorPoint) < 1e-06) {
				// 基線ポイントが入力されなかった場合には、Cursor点で基線点を垂直に二分するように設定
				double param = basePoly.Param(cursorPoint);
				double ang;
				basePoly.Eval(param, out ang);
				// The line is only 1 unit long, but the prompt below uses ClosestPointInfinite, so
				// the whole perpendicular is usable.
				Line2d markerline = new Line2d(cursorPoint, cursorPoint.Polar(ang + Math.PI / 2, 1));
				// GetPoint で直線上にポイントを記入したのと同じ手続きにする。
				Point2d p = sidePoint;
				Point2d picked;
				if (CoreAPI.GetPoint(out picked, cursorPoint, LTF.SpecifySide, delegate(XORDrawer s) {
				                     	Painter pr = s.GetPainter();
				                     	Point2d cur = markerline.ClosestPointInfinite(s.TrackingPoint);
				                     	pr.DrawLineT(markerline.X1, markerline.Y1, cur.x, cur.y);
				                     	// The closure keeps the last tracked projection, and that
				                     	// becomes sidePoint. For example, with ang 0 and a cursor
				                     	// 3 units across and 2 units along from the point, p is 2
				                     	// units up the perpendicular.
				                     	p = cur;
				                     }, null, GetPointFlags.SetLastPoint) != InputResult.OK)
				    return false;
				sidePoint = p;
			}
			
			return true;
		}
		
		class MarkerLineDrawer
		{
			public MarkerLineDrawer(Drawing drawing, Entity entity)
			{
				closest = new Closest2d<Region2d>();
				closest.Add(entity.ToRegion());
			}
			
			public void Paint(XORDrawer drawer)
			{
				Point2d tkpos = drawer.TrackingPoint;
				// The line runs from the tracking point to its foot on the selected entity's
				// region.
				Point2d vpos = closest.FromPoint(tkpos).ClosestPoint(tkpos);
				drawer.DrawWorldLine(drawer.TrackingPoint, vpos);
			}
			
			Closest2d<Region2d> closest;
		}
		
		// 頂点から最も近い Drawing のオブジェクトを返す
		LinkListNode<Entity> FindClosestEntity(Point2d basePoint)
		{
			LinkListNode<Entity> entityNearest = null;
			LinkListNode<Entity> entity = CoreAPI.CurrentDrawing.ModelSpace.Data.Entities.First;
			// Scans the list in order with a strict comparison, so a tie keeps the first entity.
			// An empty drawing returns null.
			double distMin = double.PositiveInfinity;
			while (entity != null) {
				double dist = entity.Data.ToRegion().Distance(basePoint);
				if (dist < distMin) {
					distMin = dist;
					entityNearest = entity;
				}
				entity = entity.Next;
			}
			return entityNearest;
		}
		
		// 自然文字に属するオブジェクトからPolyに変換するときの精度を計算
		double CalcTolerance(Entity entity)
		{
			// Returns the system-wide flatten accuracy for every entity.
			return CoreAPI.SystemVariables.FlattenAccuracy;
		}
	}
}
