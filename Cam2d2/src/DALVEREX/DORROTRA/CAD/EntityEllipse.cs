/*
 * Wraps an Ellipse2d, either full or an arc, as a CAD entity that draws, offers grips and snaps,
 * stretches, transforms, offsets, reports info and reads or writes XML. Most behaviour branches on
 * IsArc: arcs expose start, end and middle grips and snaps, while full ellipses expose four
 * quadrant grips. CreateStretchedEllipse computes the stretched shape both for the preview in
 * SketchStretched and for the real edit in Stretch, so the two agree. The default constructor
 * leaves the ellipse unset until ReadFromXml assigns it.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using Turtle;
using System.Xml;

namespace DALVEREX.DORROTRA.CAD
{
	/// <summary>
	/// Represents an ellipse in CAD objects
	/// </summary>
	public class EntityEllipse : Entity, IOffsettable, IDrawingXmlIO
	{
		private Ellipse2d ellipse;
		/// <summary>
		/// [default]
		/// </summary>
		public EntityEllipse()
		{
		}

		/// <summary>
		/// Use the specified ellipse
		/// </summary>
		/// <param name="e"></param>
		public EntityEllipse(Ellipse2d e)
		{
			ellipse = new Ellipse2d(e);
		}
		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="ent"></param>
		public EntityEllipse(EntityEllipse ent)
			: base(ent)
		{
			ellipse = new Ellipse2d(ent.ellipse);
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
			if (!DirectDrawUtil.IsTransformedRectangleVisible(painter, ellipse.Extents))
				return;

			SetDirectPainterAttribs(painter, regdata, drawmode);
			// For an arc, the end angle is raised by full turns until it is not below the start,
			// so the sweep passed to the painter is positive. A start of 5.5 and an end of 0.5
			// give an end of about 6.78 and a sweep of about 1.28 radians.
			if (ellipse.IsArc())
			{
				double end = ellipse.EndAngle;
				double start = ellipse.StartAngle;
				while (end < start)
					end += Math.PI * 2.0;
				painter.DrawEllipticArcT(ellipse.Center.x, ellipse.Center.y, ellipse.MajorRadius, ellipse.MinorRadius, ellipse.MajorAxis.Angle, start, end - start);
			}
			else
				painter.DrawEllipseT(ellipse.Center.x, ellipse.Center.y, ellipse.MajorRadius, ellipse.MinorRadius, ellipse.MajorAxis.Angle);
		}
		public override void GetGripPoints(List<Grip> grips)
		{
			Point2d ctr = ellipse.Center;
			// Grip 0 is the center. An arc adds start (1), end (2) and the point at the middle
			// parameter (3); a full ellipse adds Quadrant(0) to Quadrant(3) as IDs 1 to 4.
			// CreateStretchedEllipse relies on this numbering.
			grips.Add(new Grip(0, ctr.x, ctr.y));
			if (ellipse.IsArc())
			{
                grips.Add(new Grip(1,ellipse.Start));
				grips.Add(new Grip(2,ellipse.End));
				double start = ellipse.StartParam, end = ellipse.EndParam;
				while (start > end)
					end += Math.PI * 2.0;
				grips.Add(new Grip(3,ellipse.Eval(start + (end - start) * 0.5)));
			}
			else
			{
				grips.Add(new Grip(1, ellipse.Quadrant(0)));
				grips.Add(new Grip(2, ellipse.Quadrant(1)));
				grips.Add(new Grip(3, ellipse.Quadrant(2)));
				grips.Add(new Grip(4, ellipse.Quadrant(3)));
			}
		}
		public override void Transform(Matrix2d matrix)
		{
			Uncache();
			ellipse.Transform(matrix);
		}
		public override void TransformConvert(Matrix2d matrix, List<Entity> addto)
		{
			EntityEllipse e = Copy() as EntityEllipse;
			e.Transform( matrix);
			addto.Add(e);
		}
		public override Entity Copy()
		{
			return new EntityEllipse(this);
		}
		public override Extents2d Extents
		{
			get
			{
				return ellipse.Extents;
			}
		}
		public static Ellipse2d CreateStretchedEllipse(Ellipse2d e, List<Grip> grips, Vector2d stretch)
		{
			Ellipse2d result = new Ellipse2d(e);
			if (result.IsArc())
			{
				// Works on a copy of e. An arc moves as a whole when the only grip is the center
				// or when four grips are selected.
				if ((grips.Count == 1 && grips[0].ID == 0) || grips.Count == 4)
					result.Center += stretch;
				else
				{
					// Otherwise the start, end and middle points are collected in grip order, and
					// each grip with ID above 0 moves point ID-1 by the stretch. A center grip
					// mixed with other grips is ignored here.
					Point2d[] pts = new Point2d[3];
					pts[0] = e.Start;
					pts[1] = e.End;
					double start = e.StartParam, end = e.EndParam;
					while (start > end)
						end += Math.PI * 2.0;
					pts[2] = e.Eval(start + (end - start) * 0.5);

					for (int i = 0; i < grips.Count; i++)
					{
						if (grips[i].ID > 0)
							pts[grips[i].ID - 1] += stretch;
					}
					// The points are mapped by the unit-circle matrix, an arc through start,
					// middle and end is fitted there, and the inverse is applied through
					// EntityArc.TransformConvert. If a matrix cannot be inverted, or nothing comes
					// back, the unchanged copy is returned.
					Matrix2d m = e.UnitCircleMatrix;
					if (!m.IsInvertible)
						return result;
					pts[0].Transform( m);
					pts[1].Transform( m);
					pts[2].Transform( m);

					Arc2d a = Arc2d.Create3p(pts[0], pts[2], pts[1]);
					EntityArc arc = new EntityArc(a);
					List<Entity> list = new List<Entity>();
					arc.TransformConvert(m.Inverse, list);
					if ( list.Count > 0 && ((object)(list[0]) is EntityEllipse))
					{
						Ellipse2d ar2 = new Ellipse2d(((EntityEllipse)(object)(list[0])).Ellipse);
						if (!ar2.UnitCircleMatrix.IsInvertible)
							return result;
						result = ar2;
					}
					else if (list.Count > 0 && ((object)(list[0]) is EntityArc))
					{
						// When the mapped-back shape is still a circular arc, it becomes an
						// unrotated ellipse with both radii equal to the arc radius and with the
						// arc's angles.
						a = ((EntityArc)(object)(list[0])).Arc;
						result = (new Ellipse2d(a.Center, a.Radius, a.Radius, 0, a.StartAngle, a.EndAngle));
					}
				}
			}
			else if (grips.Find(
				delegate(Grip g)
				{
					return g.ID == 0;
				}
				) != null || grips.Count > 1)
			{
				// A full ellipse moves as a whole when the center grip is present or when more
				// than one grip is dragged. Otherwise grips[0] is read, so an empty list throws;
				// SketchStretched returns early on an empty list.
				result.Center.x += stretch.x;
				result.Center.y += stretch.y;
			}
			else if (grips[0].ID == 1 || grips[0].ID == 3)
			{
				// move a quad by projecting onto line going through center and that quad, which forms a line
				// major axis should equal the distance from center to that line
				Line2d l = new Line2d(result.Center, result.Center + result.MajorAxis);
				// With center (0,0), the major axis along x and the grip at (4,0) dragged by
				// (1,3), the point (5,3) projects to (5,0). The major radius becomes 5 and the
				// minor radius is kept.
				Point2d np = result.Quadrant(grips[0].ID - 1) + stretch;
				result = new Ellipse2d(result.Center, result.Center.Distance(l.ClosestPointInfinite(np)), result.MinorRadius, result.MajorAxis.Angle);
			}
			else if (grips[0].ID == 2 || grips[0].ID == 4)
			{
				// Grips 2 and 4 do the same along the minor axis and change only the minor radius;
				// any other single grip ID throws.
				Line2d l = new Line2d(result.Center, result.Center + result.MinorAxis);
				Point2d np = result.Quadrant(grips[0].ID - 1) + stretch;
				result = new Ellipse2d(result.Center, result.MajorRadius, result.Center.Distance(l.ClosestPointInfinite(np)), result.MajorAxis.Angle);
			}
			else
				throw new Exception(Language.Strings.EliBadGripId);
			return result;
		}
		public override void SketchStretched(XORDrawer s, List<Grip> grips, Vector2d stretch)
		{
			if (grips.Count < 1)
				return;
			// The preview is drawn from a copy whose basic properties are undefined and whose
			// ellipse is replaced by the stretched one; this entity is not changed.
			EntityEllipse sketch = new EntityEllipse(this);
			sketch.UndefineBasicProperties();
			sketch.ellipse = CreateStretchedEllipse(ellipse, grips, stretch);
			sketch.DirectDraw(s.GetPainter(), CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
		}
		public override void Stretch(List<Grip> grips, Vector2d stretch)
		{
			ellipse = CreateStretchedEllipse(ellipse, grips, stretch);
		}
		/// <summary>
		/// This entity's ellipse
		/// </summary>
		public Ellipse2d Ellipse
		{
			get{ return ellipse; }
		}

		public override Region2d ToRegion(double tolerance)
		{
			return ellipse.ToRegion(tolerance);
		}
		/// <summary>
		/// Handles snaps
		/// </summary>
		public override bool ResolveSnap(ObjectSnapType type, Point2d pickpoint, Point2d lastpoint, ref Point2d result)
		{
			// The tangent snap from the last point tries both sides. It returns false when neither
			// exists, uses the only one found, or else takes the one nearer the pick point.
			if (type == ObjectSnapType.Tangent)
			{
				Point2d p1 = ellipse.TangentPoint(lastpoint, Side.Left);
				Point2d p2 = ellipse.TangentPoint(lastpoint, Side.Right);
				if (p2 == null && p1 == null)
					return false;
				else if (p1 == null)
				{
					result = p2;
					return true;
				}
				else if (p2 == null)
				{
					result = p1;
					return true;
				}

                if (p1.SquaredDistance(pickpoint) < p2.SquaredDistance(pickpoint))
                    result = p1;
                else
                    result = p2;
                return true;
			}
			else if (type == ObjectSnapType.MidPoint)
			{
				// Midpoint and end point snaps exist only for arcs. The end point snap takes
				// whichever of the start and end parameter points lies nearer the pick point.
				if (!ellipse.IsArc())
					return false;
				result = ellipse.MidPoint;
				return true;
			}
			else if (type == ObjectSnapType.EndPoint)
			{
				if (ellipse.IsArc())
				{
					Point2d p1 = ellipse.Eval(ellipse.StartParam);
					Point2d p2 = ellipse.Eval(ellipse.EndParam);
					if (p1.SquaredDistance(pickpoint) < p2.SquaredDistance(pickpoint))
						result = p1;
					else
						result = p2;
					return true;
				}
				return false;
			}
			else if (type == ObjectSnapType.Center)
			{
				result = ellipse.Center;
				return true;
			}
			else if (type == ObjectSnapType.Intersection)
				return false;
			else if (type == ObjectSnapType.Nearest)
			{
				result = ellipse.ClosestPoint(pickpoint);
				return true;
			}
			else if (type == ObjectSnapType.Perpendicular)
			{
				// Takes the perpendicular foot from the last point that lies nearest the pick
				// point; cp[0] is read, so Perpendicular must return at least one point.
				Point2d[] cp = ellipse.Perpendicular(lastpoint);
				result = cp[0];
				for (int i = 1; i < cp.Length; i++)
				{
					if (pickpoint.SquaredDistance(cp[i]) < pickpoint.SquaredDistance(result))
						result = cp[i];
				}
				return true;
			}
			else if (type == ObjectSnapType.Quadrant)
			{
				Point2d q1 = ellipse.Quadrant(0);
				Point2d q2 = ellipse.Quadrant(1);
				Point2d q3 = ellipse.Quadrant(2);
				Point2d q4 = ellipse.Quadrant(3);
				result = q1;
				if (q2.SquaredDistance(pickpoint) < result.SquaredDistance(pickpoint))
					result = q2;
				if (q3.SquaredDistance(pickpoint) < result.SquaredDistance(pickpoint))
					result = q3;
				if (q4.SquaredDistance(pickpoint) < result.SquaredDistance(pickpoint))
					result = q4;
				return true;
			}

			return base.ResolveSnap(type, pickpoint, lastpoint, ref result);
		}
		public override void WriteInfo()
		{
			Drawing dwg = CoreAPI.GetDrawingOrExcept();

			CoreAPI.WriteInfoLine(LTF.Ellipse.ToUpper());
			base.WriteInfo();

			// Arcs report length and angles. Full ellipses report circumference and an area
			// converted from square millimetres to the drawing's area unit. Both show the major
			// and minor radii as X and Y.
			if (ellipse.IsArc())
			{
				CoreAPI.WriteInfoLine(LTF.Length + Language.Strings.Colon + Format.DistToString(dwg, ellipse.Length, false, true));
				CoreAPI.WriteInfoLine(LTF.Center + Language.Strings.Colon + Format.PointToString(dwg, ellipse.Center, false));
				CoreAPI.WriteInfoLine(LTF.StartAngle + Language.Strings.Colon + Format.AngleToString(dwg, ellipse.StartAngle, false, true));
				CoreAPI.WriteInfoLine(LTF.EndAngle + Language.Strings.Colon + Format.AngleToString(dwg, ellipse.EndAngle, false, true));
			}
			else
			{
				CoreAPI.WriteInfoLine(LTF.Circumference + Language.Strings.Colon + Format.DistToString(dwg, ellipse.Length, false, true));
				CoreAPI.WriteInfoLine(LTF.Center + Language.Strings.Colon + Format.PointToString(dwg, ellipse.Center, false));
				UnitType ut = CoreAPI.CorrespondingAreaUnit(dwg.Variables.LinearUnits);
				double area = UnitConverter.Convert(ellipse.Area, UnitType.SquareMillimeter, ut);
				CoreAPI.WriteInfoLine(LTF.Area + Language.Strings.Colon + Format.RealToString(area, dwg.Variables.LinearPrecision, false) + " " + UnitConverter.GetLogic(ut).Symbol);
			}
			CoreAPI.WriteInfoLine(LTF.Radius + "(X):" + Format.DistToString(dwg, ellipse.MajorRadius, false, true));
			CoreAPI.WriteInfoLine(LTF.Radius + "(Y):" + Format.DistToString(dwg, ellipse.MinorRadius, false, true));
		}
		public override bool ResolveIntersectionSnap(Entity otherent, Point2d pickpos, Point2d otherpickpos, List<Point2d> intpts)
		{
			// Two ellipses are intersected directly; any other entity is first flattened to a
			// region at the system flatten accuracy. The result is true only when at least one
			// point was added.
			if (otherent is EntityEllipse)
			{
				EntityEllipse otherel = otherent as EntityEllipse;
				List<Point2d> ipts = Intersect2d.EllipseEllipse(ellipse, otherel.ellipse);
				int ipct = ipts.Count;
				if (ipct == 0)
					return false;

				for (int i = 0; i < ipct; i++)
				{
					intpts.Add(ipts[i]);
				}
				return true;
			}

			List<Point2d> ipts2 = Intersect2d.RegionEllipse(otherent.ToRegion(CoreAPI.SystemVariables.FlattenAccuracy), ellipse);
			intpts.AddRange(ipts2);

			return (ipts2.Count > 0);
		}
        public override Geometry2d GetPendingTangentObject(GetPointFlags filter, Point2d clospt)
        {
            if (filter.HasFlag(GetPointFlags.TanElliptical))
                return new Ellipse2d(ellipse);
            return null;
        }
        public override Geometry2d GetPendingPerpendObject(Point2d clospt)
		{
			return new Ellipse2d(ellipse);
		}

		public override List<double> GetTangentAtPoint(Point2d pt)
		{
			List<double> lst = new List<double>();
			// A tangent is returned only when the point lies within 0.0001 of the ellipse;
			// otherwise the list is empty.
			if (Ellipse.Distance(pt) < 0.0001)
				lst.Add(ellipse.Tangent(pt));
			return lst;
		}
		public bool Offset(List<Entity> result, double dist, OffsetGapMode mode, Point2d pickpoint, Point2d sidepoint)
		{
			// The ellipse is arc-fitted to a polyline at the flatten accuracy and offset as an
			// EntityPoly carrying this entity's base properties, always with round gaps whatever
			// mode is passed. Fewer than two nodes means no offset.
			Poly2d pl = ellipse.ArcFit(CoreAPI.SystemVariables.FlattenAccuracy);
			if (pl.NodeCount < 2)
				return false;
			EntityPoly epl = new EntityPoly(pl);
			CopyBasePropertiesTo(epl);
			epl.Offset(result, dist, OffsetGapMode.Round, pickpoint, sidepoint);
			return true;
		}
		public override void WriteToXml(DIGWriterData wd, ref XmlNode where)
		{
			base.WriteToXml(wd, ref where);
			wd.WriteReal(where, ProjDataKey.EC_Center_x.GetString(), ellipse.Center.X);
			wd.WriteReal(where, ProjDataKey.EC_Center_y.GetString(), ellipse.Center.Y);
			wd.WriteReal(where, ProjDataKey.EE_MajorRadius.GetString(), ellipse.MajorRadius);
			wd.WriteReal(where, ProjDataKey.EE_MinorRadius.GetString(), ellipse.MinorRadius);
			// Rotation is written only when non-zero, and start and end only for arcs. ReadFromXml
			// defaults these keys to 0, 0 and 2π, so omitted values read back as a full, unrotated
			// ellipse.
			if (ellipse.MajorAxis.Angle != 0)
				wd.WriteReal(where, ProjDataKey.EE_Rotation.GetString(), ellipse.MajorAxis.Angle);
			if (ellipse.IsArc())
			{
				wd.WriteReal(where, ProjDataKey.EE_Start.GetString(), ellipse.StartAngle);
				wd.WriteReal(where, ProjDataKey.EE_End.GetString(), ellipse.EndAngle);
			}
		}
		public override void ReadFromXml(DIGReaderData rd, XmlNode where)
		{
			base.ReadFromXml(rd, where);
			double x = rd.ReadReal(where, ProjDataKey.EC_Center_x.GetString());
			double y = rd.ReadReal(where, ProjDataKey.EC_Center_y.GetString());
			double mjr = rd.ReadReal(where, ProjDataKey.EE_MajorRadius.GetString());
			double mnr = rd.ReadReal(where, ProjDataKey.EE_MinorRadius.GetString());
			// Radii smaller than 1e-6 in size are raised to 1e-6, so a stored 0 reads back as
			// 1e-6.
			if (Math.Abs(mjr) < 1e-6)
				mjr = 1e-6;
			if (Math.Abs(mnr) < 1e-6)
				mnr = 1e-6;
            double rot = rd.ReadReal(where, ProjDataKey.EE_Rotation.GetString(), 0);
			double stt = rd.ReadReal(where, ProjDataKey.EE_Start.GetString(), 0);
			double end = rd.ReadReal(where, ProjDataKey.EE_End.GetString(), Math.PI * 2.0);
			// Start 0 with end 2π selects the full-ellipse constructor; any other pair builds an
			// arc.
			if (stt == 0 && end == Math.PI * 2.0)
				ellipse = new Ellipse2d(new Point2d(x, y), mjr, mnr, rot);
			else
				ellipse = new Ellipse2d(new Point2d(x, y), mjr, mnr, rot, stt, end);
		}
	}
}
