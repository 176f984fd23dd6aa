/*
 * Wraps a Circle2d as a CAD entity that draws, offers grips and snaps, stretches, transforms,
 * offsets, reports info and reads or writes XML. Grip IDs link GetGripPoints to Stretch and
 * SketchStretched: ID 0 is the center and IDs 1 to 4 are the quadrant points. OnDoubleClick and
 * Transform call Uncache when they change the circle, and Regenerate runs before each direct draw.
 * When a transform does not keep the shape round, TransformConvert emits an EntityEllipse instead.
 */
using System;
using System.Text;
using System.Collections.Generic;
using DALVEREX.Genamo;
using Turtle;
using System.Xml;

namespace DALVEREX.DORROTRA.CAD
{
	/// <summary>
	/// Represents a Circle in CAD objects. Contains center point and radius
	/// </summary>
	public class EntityCircle : Entity, IOffsettable, IDrawingXmlIO
	{
		private Circle2d circle;

		/// <summary>
		/// Creates a 0-radius circle at origion
		/// </summary>
		public EntityCircle()
		{
			circle = new Circle2d();
		}
		/// <summary>
		/// Creates a EntityCircle from given Circle2d
		/// </summary>
		/// <param name="cir"></param>
		public EntityCircle(Circle2d cir)
		{
			circle = new Circle2d(cir);
		}
		/// <summary>
		/// Constructor with components
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="rad"></param>
		public EntityCircle(double x, double y, double rad)
		{
			circle = new Circle2d(x, y, rad);
		}
		/// <summary>
		/// The Circle2d that describes the geometry of this entity
		/// </summary>
		public Circle2d Circle
		{
			get
			{
				return circle;
			}
		}
		/// <summary>
		/// Handler of doubleclick
		/// </summary>
		public override void OnDoubleClick(LinkListNode<Entity> self)
		{
            // The radius is passed by reference to the input form. The circle changes only when
            // Apply returns true; the entity is then deselected, uncached and the view redrawn.
            double radius = circle.Radius;
            if (RadiusDiameterInputForm.Apply(ref radius))
            {
                circle.Radius = radius;
                Selected = false;
                Uncache();
                CoreAPI.Redraw();
            }
		}
		public EntityCircle(EntityCircle ec)
			: base(ec)
		{
			circle = new Circle2d(ec.circle);
		}
		public override object GetAttribute(string which)
		{
			if (which == ProjData.GetString(ProjDataKey.EC_Center))
				return circle.Center;
			else if (which == ProjData.GetString(ProjDataKey.EC_Radius))
				return circle.Radius;

			return base.GetAttribute(which);
		}
		public override bool Regenerate(Painter painter)
		{
			if (!base.Regenerate(painter))
				return false;

			return true;
		}
		public override void DirectDraw(Painter painter, RegenData regdata, DirectDrawMode drawmode, Drawing drw)
		{
            Regenerate(painter);

            Point2d ctr = circle.Center;
            double rad = circle.Radius;
            // Culls by the bounding square, center plus or minus the radius, before any painter
            // attributes are set.
            if (!(DirectDrawUtil.IsTransformedRectangleVisible(painter, ctr.x - rad, ctr.y - rad, ctr.x + rad, ctr.y + rad)))
                return;


            SetDirectPainterAttribs(painter, regdata, drawmode);
            painter.DrawCircleT(circle.Center.x, circle.Center.y, circle.Radius);
		}
		public override void GetGripPoints(List<Grip> grips)
		{
			// Grip 0 is the center and grips 1 to 4 are Quadrant(0) to Quadrant(3). Stretch and
			// SketchStretched read these IDs, so the numbering must stay in step.
			grips.Add(new Grip(0,circle.Center.x,circle.Center.y));
			grips.Add(new Grip(1,circle.Quadrant(0)));
			grips.Add(new Grip(2,circle.Quadrant(1)));
			grips.Add(new Grip(3,circle.Quadrant(2)));
			grips.Add(new Grip(4,circle.Quadrant(3)));
		}
		public override void Transform(Matrix2d matrix)
		{
			Uncache();
			circle.Transform( matrix);
		}
		public override Entity Copy()
		{
			return new EntityCircle(this);
		}
		public override Extents2d Extents
		{
			get
			{
				return circle.Extents;
			}
		}
		public override void SketchStretched(XORDrawer s, List<Grip> grips, Vector2d stretch)
		{
			// Only previews: a temporary circle is drawn with the XOR painter and this entity is
			// left untouched. If grip 0 is among the grips, the circle moves and keeps its radius;
			// otherwise the radius is the distance from the center to the first grip plus the
			// stretch.
			bool drawcircle = false;
			foreach ( Grip g in grips) 
			{
				if (g.ID == 0)
				{
					drawcircle = true;
					break;
				}
			}

			double r = (grips[0] + stretch).Distance(circle.Center);
			Point2d c = new Point2d(circle.Center);
			if (drawcircle)
			{
				r = circle.Radius;
				c.Translate (stretch.x,stretch.y);
			}

			EntityCircle ms = new EntityCircle(new Circle2d(c,r));
			ms.DirectDraw (s.GetPainter() ,CoreAPI.CurrentDrawing.CreateRegenData(),DirectDrawMode.Normal,CoreAPI.CurrentDrawing);
		}
		public override void Stretch(List<Grip> grips, Vector2d stretch)
		{
			// Any grip with ID 0 moves the whole circle by the stretch. Otherwise only the radius
			// changes: with center (0,0) and a first grip at (5,0) stretched by (2,0), the new
			// radius is 7.
			bool dragwholecircle = false;
			int i;
			for (i = 0; i < grips.Count; i++)
			{
				if (grips[i].ID == 0)
				{
					dragwholecircle = true;
					break;
				}
			}

			if (dragwholecircle)
				Transform(Matrix2d.CreateTranslation(stretch.x, stretch.y));
			else
			{
				double r = (grips[0] + stretch).Distance(circle.Center);
				circle.Radius = r;
			}
		}
		public override Region2d ToRegion(double tolerance)
		{
			return circle.ToRegion(tolerance);
		}

		public override void TransformConvert(Matrix2d matrix, List<Entity> addto)
		{
			// circle to ellipse is only valid if the matrix is a 2D rotation
			double r = circle.Radius;
			// The images of the horizontal and vertical radius vectors decide the result. If they
			// keep equal length and stay at a right angle in either turning direction, a
			// transformed circle copy is added; a radius under 1e-6 is also kept as a circle. A
			// scale of (2,1) gives lengths 2r and r, so it falls through to the ellipse branch.
			Vector2d av = new Vector2d(r, 0);
			Vector2d bv = new Vector2d(0, r);

			av.Transform( matrix);
			bv.Transform( matrix);

			if (r < 1e-6 || (Calc.Equals(av.Length, bv.Length) && (Calc.Equals(av.AngleCCW(bv), Math.PI / 2.0) || Calc.Equals(av.AngleCW(bv), Math.PI / 2.0))))
			{
				EntityCircle ec = Copy() as EntityCircle;
				ec.circle.Transform( matrix);
				addto.Add(ec);
				return;
			}

			// The circle is rebuilt as an ellipse with both radii r, transformed, and given this
			// entity's base properties.
			Ellipse2d ellipse = new Ellipse2d(circle.Center, r, r);
			ellipse.Transform( matrix);

			EntityEllipse em = new EntityEllipse(ellipse);
			CopyBasePropertiesTo(em);
			addto.Add(em);
		}
		public override void WriteInfo()
		{
			Drawing dwg = CoreAPI.GetDrawingOrExcept();
			CoreAPI.WriteInfoLine(LTF.Circle.ToUpper());
			base.WriteInfo();
			CoreAPI.WriteInfoLine( LTF.Center + Language.Strings.Colon + Format.PointToString(dwg, circle.Center, false));
			CoreAPI.WriteInfoLine( LTF.Radius + Language.Strings.Colon + Format.DistToString(dwg, circle.Radius, false, true));
			CoreAPI.WriteInfoLine(LTF.Diameter + Language.Strings.Colon + Format.DistToString(dwg, circle.Radius * 2, false, true));
			CoreAPI.WriteInfoLine(LTF.Circumference + Language.Strings.Colon + Format.DistToString(dwg, circle.Length, false, true));
			// Area is taken in square millimetres and converted to the area unit that matches the
			// drawing's linear units before formatting.
			UnitType ut = CoreAPI.CorrespondingAreaUnit(dwg.Variables.LinearUnits);
			double area = UnitConverter.Convert(circle.Area, UnitType.SquareMillimeter, ut);
			CoreAPI.WriteInfoLine(LTF.Area + Language.Strings.Colon + Format.RealToString(area, dwg.Variables.LinearPrecision, false) + " " + UnitConverter.GetLogic(ut).Symbol);
		}
		public bool Offset(List<Entity> result, double dist, OffsetGapMode mode, Point2d pickpoint, Point2d sidepoint)
		{
			// The offset works on a copy, so the result keeps this entity's base properties.
			// Radius 5 offset by 2 gives 7 for an outside side point and 3 for one inside.
			EntityCircle offsetc = Copy() as EntityCircle;
			// A side point inside the circle shrinks it and a point outside grows it. An inset of
			// the radius or more leaves no circle (radius 5 inset by 8 has none).
			if( circle.Contains( sidepoint) && dist >= offsetc.circle.Radius)
				return false;
			if( circle.Contains( sidepoint))
				offsetc.circle.Radius = Math.Abs(offsetc.circle.Radius - dist); // inset
			else
				offsetc.circle.Radius = Math.Abs(offsetc.circle.Radius + dist); // outset
			result.Add(offsetc);
			return true;
		}
		public override void WriteToXml(DIGWriterData wd, ref XmlNode where)
		{
			// Base data is written first, then the center and radius under the same keys that
			// ReadFromXml looks up, after the base entity has read its own data.
			base.WriteToXml(wd, ref where);
			wd.WriteReal(where, ProjDataKey.EC_Center_x.GetString(), circle.Center.X);
			wd.WriteReal(where, ProjDataKey.EC_Center_y.GetString(), circle.Center.y);
			wd.WriteReal(where, ProjDataKey.EC_Radius.GetString(), circle.Radius);
		}
		public override void ReadFromXml(DIGReaderData rd, XmlNode where)
		{
			base.ReadFromXml(rd, where);
			circle.Center.x = rd.ReadReal(where, ProjDataKey.EC_Center_x.GetString());
			circle.Center.y = rd.ReadReal(where, ProjDataKey.EC_Center_y.GetString());
			circle.Radius = rd.ReadReal(where, ProjDataKey.EC_Radius.GetString());
		}
		public override bool ResolveSnap(ObjectSnapType type, Point2d pickpoint, Point2d lastpoint, ref Point2d result)
		{
			if (type == ObjectSnapType.Quadrant)
			{
				// Picks the quadrant point nearest the pick point. On a tie the lower index wins,
				// because only a strictly smaller distance replaces it.
				int closest = 0;
				for (int i = 1; i < 4; i++)
					if (circle.Quadrant(i).Distance(pickpoint) < circle.Quadrant(closest).Distance(pickpoint))
						closest = i;
				result = circle.Quadrant(closest);
				return true;
			}
			if (type == ObjectSnapType.Center)
			{
				result = new Point2d(circle.Center);
				return true;
			}
			// End point, intersection and midpoint snaps are answered false here and are not
			// passed on to the base entity.
			if( type == ObjectSnapType.EndPoint ||
				type == ObjectSnapType.Intersection ||
				type == ObjectSnapType.MidPoint)
			{
				return false;
			}
			return base.ResolveSnap(type, pickpoint, lastpoint, ref result);
		}
		public override Geometry2d GetPendingTangentObject(GetPointFlags filter, Point2d clospt)
		{
            // A copy of the circle is offered only when the flags allow circular tangents;
            // otherwise null means there is no tangent object.
            if (filter.HasFlag(GetPointFlags.TanCircular))
				return new Circle2d(circle);
			return null;
		}
		public override Geometry2d GetPendingPerpendObject(Point2d clospt)
		{
			return new Circle2d(circle);
		}

	}
}
