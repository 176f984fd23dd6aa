/*
 * Asks for a distance from the base point and uses it as the text height. The same cursor position
 * also decides which side of the polyline the text goes on. The constructor takes the polyline
 * segment nearest the base point as an arc, and its normal angle is the tangent plus 90 degrees.
 * While tracking, the code draws a line along that normal as long as the cursor distance, negated
 * on the outside. A click fixes the height and the side.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;

namespace DALVEREX.DORROTRA.SignMaker.CurvedText
{
	class TextHeightAndSide : InputDistance
	{
		public TextHeightAndSide(Point2d basePoint, Poly2d basePoly) : base(LTF.SpecifyTextHeightAndSide, basePoint, null)
		{
			this.basePoint = basePoint;
			this.basePoly = basePoly;
			nearestArc = basePoly.Arc(basePoly.ClosestSegment(basePoint));
			this.normalAngle = nearestArc.Tangent(basePoint) + System.Math.PI / 2.0;
		}
		
		public override void OnActivate(bool active)
		{
			base.OnActivate(active);
		}
		
		protected override void OnPaintTempGraphics(XORDrawer s)
		{
			side = CadUtil.OffsetSide(nearestArc.ToPoly(), s.TrackingPoint);

			double sign = 1.0;
			if (side == Side.Outside) {
				sign = -1;
			}

			double dist = basePoint.Distance(s.TrackingPoint);
			Point2d temp = basePoint.Polar(normalAngle, dist * sign);
			s.DrawWorldLine(basePoint, temp);
			
			s.SetPen(true, 0, 0xffffff);
			s.DrawWorldLine(basePoint, s.TrackingPoint);

			base.OnPaintTempGraphics(s);
		}
		
		protected override void OnMouseDown(Point2d pos)
		{
			base.OnMouseDown(pos);
			// Recomputes the side from the click itself, so it does not depend on the last paint.
			SelectedDistance = basePoint.Distance(pos);
			side = CadUtil.OffsetSide(nearestArc.ToPoly(), pos);
			           
			CoreAPI.EchoLine(Format.DistToString(CoreAPI.CurrentDrawing, SelectedDistance, false, false));
		}
		
		public double TextHeight {
			get { return SelectedDistance; }
		}
		
		public Side TextSide {
			get { return side; }
		}
		
		Point2d basePoint;
		Poly2d basePoly;
		double normalAngle;
		Arc2d nearestArc;
		Side side;
	}
}
