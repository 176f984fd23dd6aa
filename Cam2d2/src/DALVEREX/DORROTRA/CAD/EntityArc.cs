/*
 * Wraps one Arc2d as a drawing entity and passes geometry work such as extents, transforms,
 * regions and offsets to that arc. Around it the class adds CAD behaviour: grips, stretching,
 * snapping, XML persistence and info output. Stretching runs from the selected grips through
 * ComputeStretchArcFromGrips into CreateStretchedArc, which rebuilds the arc through three points.
 * SketchStretched draws that result on a throwaway copy, while Stretch stores it. TransformConvert
 * decides whether a transformed arc stays an arc or becomes a line or an ellipse. The private arc
 * field is the only state specific to this entity.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using DALVEREX.Genamo;
using System.Windows.Forms;
using Turtle;
namespace DALVEREX.DORROTRA.CAD
{
	/// <summary>
	/// Drawing entity holding a circular arc.
	/// </summary>
	public class EntityArc : Entity, IOffsettable, IDrawingXmlIO
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public EntityArc()
			: base()
		{
		}

		/// <summary>
		/// Builds a new Arc2d instance from the given arc, so Transform or Stretch later act on
		/// that instance and not on the caller's object.
		/// </summary>
		public EntityArc(DALVEREX.Genamo.Arc2d arc)
		{
			this.arc = new DALVEREX.Genamo.Arc2d(arc);
		}
		/// <summary>
		/// copy ctor
		/// </summary>
		public EntityArc(EntityArc ea)
			: base(ea)
		{
			// The copy gets its own new Arc2d built from the source's arc, so transforming or
			// offsetting the copy leaves the source entity's arc instance alone.
			this.arc = new DALVEREX.Genamo.Arc2d(ea.arc);
		}
		/// <summary>
		/// Returns the entity's own arc object, not a new one; changes made through it happen
		/// without the Uncache call that Transform makes.
		/// </summary>
		public DALVEREX.Genamo.Arc2d Arc
		{
			get { return arc; }
		}
		//-----------------------------------------------------------------------	
		public override object GetAttribute(string which)
		{
			// Four keys map to the arc's start point, end point, center and radius; any other key
			// falls through to the base entity.
			if (which == ad.ajm.rxd())
				return arc.Start;
			if (which == ad.ajm.xpu())
				return arc.End;
			if (which == ad.ajm.nvh())
				return arc.Center;
			if (which == ad.ajm.siv())
				return arc.Radius;
			return base.GetAttribute(which);
		}
		//-----------------------------------------------------------------------
		public override bool Regenerate(Turtle.Painter painter)
		{
			if (!base.Regenerate(painter))
				return false;
			return true;
		}
		//-----------------------------------------------------------------------	
		public override void DirectDraw(Turtle.Painter painter, RegenData regdata, DirectDrawMode drawmode, DALVEREX.DORROTRA.Drawing drw)
		{
			// Regenerate and the painter attributes come first; the arc is then drawn from only
			// its two endpoints and bulge, the same values that WriteToXml persists.
			this.Regenerate(painter);
			this.SetDirectPainterAttribs(painter, regdata, drawmode);
			painter.DrawArcT(arc.Start.x, arc.Start.y, arc.End.x, arc.End.y, arc.Bulge);
		}
		//-----------------------------------------------------------------------		
		public override void GetGripPoints(List<Grip> grips)
		{
			// Grip IDs are fixed as 0 for the start, 1 for the arc midpoint and 2 for the end;
			// ComputeStretchArcFromGrips relies on these IDs to choose which points move.
			Grip g0 = new Grip(0, arc.X1, arc.Y1);
			grips.Add(g0);
			DALVEREX.Genamo.Point2d p = this.arc.MidPoint;
			Grip g1 = new Grip(1, p.x, p.y);
			grips.Add(g1);
			Grip g2 = new Grip(2, arc.X2, arc.Y2);
			grips.Add(g2);
		}
		//-----------------------------------------------------------------------		
		public override void Transform(DALVEREX.Genamo.Matrix2d matrix)
		{
			this.Uncache();
			this.arc.Transform(matrix);
		}
		//-----------------------------------------------------------------------
		public override Entity Copy()
		{
			return new EntityArc(this);
		}
		//-----------------------------------------------------------------------
		public override DALVEREX.Genamo.Extents2d Extents
		{
			get
			{
				return this.arc.Extents;
			}
		}
		//-----------------------------------------------------------------------
		//stretchflags == 0     -->   might not be valid but do not crash
		//stretchflags == 1  starting point only (starting point number = 0)
		//stretchflags == 2  middle point only (middle point number == 1)
		//stretchflags == 3  starting and middle
		//stretchflags == 4  ending
		//stretchflags == 5  starting and ending
		//stretchflags == 6  middle and ending
		//stretchflags == 7  all 3
		internal static DALVEREX.Genamo.Arc2d CreateStretchedArc(DALVEREX.Genamo.Arc2d source,
													int stretchflags,
													DALVEREX.Genamo.Vector2d stretch)
		{
			// Example: flags 5 (binary 101) move the start and end by the vector and keep the
			// midpoint, and Create3p fits a new arc through the three points. Flags 8 mask to 0,
			// so nothing moves and the arc is refitted through its own points. The points are new
			// instances, so translating them leaves source unchanged.
			int sf = stretchflags & 7; //limit to just those 3 bits, rest unnecessary
			DALVEREX.Genamo.Point2d s = new DALVEREX.Genamo.Point2d(source.Start);
			DALVEREX.Genamo.Point2d m = new DALVEREX.Genamo.Point2d(source.MidPoint);
			DALVEREX.Genamo.Point2d e = new DALVEREX.Genamo.Point2d(source.End);
			if ((sf & 1) != 0)
				s.Translate(stretch);
			if ((sf & 2) != 0)
				m.Translate(stretch);
			if ((sf & 4) != 0)
				e.Translate(stretch);
			return DALVEREX.Genamo.Arc2d.Create3p(s, m, e);
		}
		/// <summary>
		/// Turns the grip list into the 3-bit mask that CreateStretchedArc expects. Grips with
		/// other IDs are ignored, and repeated IDs set the same bit again. An empty list gives mask
		/// 0.
		/// </summary>
		private DALVEREX.Genamo.Arc2d
		ComputeStretchArcFromGrips(List<Grip> grips, DALVEREX.Genamo.Vector2d stretch)
		{
			int sf = 0;
			for (int t = 0; t < grips.Count; t++)
			{
				Grip g = grips[t];
				if (g.ID == 0)
					sf |= 1;
				else if (g.ID == 1)
					sf |= 2;
				else if (g.ID == 2)
					sf |= 4;
			}
			return CreateStretchedArc(this.arc, sf, stretch);
		}
		//-----------------------------------------------------------------------	
		public override void SketchStretched(XORDrawer s, List<Grip> grips, Vector2d stretch)
		{
			// Works on a copy, so the preview leaves this entity's arc as it is; the copy is drawn
			// through the XOR drawer's painter with the current drawing's regen data.
			EntityArc er = new EntityArc(this);
			er.UndefineBasicProperties();
			er.arc = ComputeStretchArcFromGrips(grips, stretch);
			Turtle.Painter p = s.GetPainter();
			er.DirectDraw(p, CoreAPI.CurrentDrawing.CreateRegenData(),
						DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
		}
		//-----------------------------------------------------------------------	
		public override void Stretch(List<Grip> grips, Vector2d stretch)
		{
			// Stores the same refitted arc that SketchStretched only previews.
			this.arc = ComputeStretchArcFromGrips(grips, stretch);
		}
		//-----------------------------------------------------------------------	
		public override DALVEREX.Genamo.Region2d ToRegion(double tolerance)
		{
			return this.arc.ToRegion(tolerance);
		}
		//-----------------------------------------------------------------------	
		public override void TransformConvert(DALVEREX.Genamo.Matrix2d matrix,
			List<Entity> addto)
		{
			// Vectors of radius length along x and y are pushed through the matrix to test whether
			// it keeps circles round. Equal lengths and a right angle between them, in either
			// turning direction so mirroring is allowed, keep an arc. Example: a uniform scale of
			// 2 gives lengths 2r and 2r, so the arc stays an arc. Scaling only x by 2 gives 2r
			// against r, so the arc becomes an ellipse.
			double radius = arc.Radius;
			DALVEREX.Genamo.Vector2d xvec = new DALVEREX.Genamo.Vector2d(radius, 0);
			DALVEREX.Genamo.Vector2d yvec = new DALVEREX.Genamo.Vector2d(0, radius);
			xvec.Transform(matrix);
			yvec.Transform(matrix);
			// An arc that Arc2d reports as Linear becomes a line entity, with base properties
			// copied before the matrix is applied.
			if (arc.Linear)
			{
				DALVEREX.Genamo.Line2d line = DALVEREX.Genamo.Line2d.CreateFromArc(arc);
				EntityLine el = new EntityLine(line);
				base.CopyBasePropertiesTo(el);
				el.Transform(matrix);
				addto.Add(el);
			}
			else if (Calc.Equals(xvec.Length, yvec.Length) &&
				(Calc.Equals(xvec.AngleCCW(yvec), Math.PI / 2) ||
				 Calc.Equals(xvec.AngleCW(yvec), Math.PI / 2)))
			{//pure arc, just transform it
				// Transforms a copy and adds it, leaving this entity unchanged; the same holds for
				// the line and ellipse branches.
				EntityArc ear = this.Copy() as EntityArc;
				ear.arc.Transform(matrix);
				addto.Add(ear);
			}
			else
			{ //convert into ellipse
				DALVEREX.Genamo.Ellipse2d ell;
				// The ellipse sweeps counter clockwise from its start angle to its end angle. A
				// clockwise arc therefore has its start and end angles swapped so the same piece
				// of curve is kept.
				if (arc.Direction == Direction.CounterClockwise)
				{
					// Both radii equal the arc radius and the rotation is 0, so before the
					// transform this ellipse lies on the arc's own circle.
					ell = new Ellipse2d(arc.Center, radius, radius, 0.0,
					  arc.StartAngle, arc.EndAngle);
				}
				else
				{
					ell = new Ellipse2d(arc.Center, radius, radius, 0.0,
					  arc.EndAngle, arc.StartAngle);
				}
				ell.Transform(matrix);
				EntityEllipse eel = new EntityEllipse(ell);
				base.CopyBasePropertiesTo(eel);
				addto.Add(eel);
			}
		}
		//-----------------------------------------------------------------------	
		public override bool ResolveIntersectionSnap(Entity otherent,
											 DALVEREX.Genamo.Point2d pickpos,
											 DALVEREX.Genamo.Point2d otherpickpos,
											 List<DALVEREX.Genamo.Point2d> intpts)
		{
			// For lines, arcs and circles, at most the first two points of the Intersect2d result
			// are added, and true is returned only if there was at least one. The pick positions
			// are not used in these three cases.
			EntityLine eline;
			EntityArc earc;
			EntityCircle ecircle;
			EntityPoly epoly;
			List<DALVEREX.Genamo.Point2d> results;
			eline = otherent as EntityLine;
			if (eline != null)
			{
				results = DALVEREX.Genamo.Intersect2d.CircleLine(this.arc, eline.Line);
				if (results.Count > 0)
				{
					intpts.Add(results[0]);
					if (results.Count > 1)
						intpts.Add(results[1]);
					return true;
				}
				else
					return false;
			}
			earc = otherent as EntityArc;
			if (earc != null)
			{
				results = DALVEREX.Genamo.Intersect2d.CircleCircle(earc.Arc, arc);
				if (results.Count > 0)
				{
					intpts.Add(results[0]);
					if (results.Count > 1)
						intpts.Add(results[1]);
					return true;
				}
				else
					return false;
			}
			ecircle = otherent as EntityCircle;
			if (ecircle != null)
			{
				results = DALVEREX.Genamo.Intersect2d.CircleCircle(ecircle.Circle, arc);
				if (results.Count > 0)
				{
					intpts.Add(results[0]);
					if (results.Count > 1)
						intpts.Add(results[1]);
					return true;
				}
				else
					return false;
			}
			//look up to epoly intersection implementation first
			epoly = otherent as EntityPoly;
			// A polyline partner is handed to the polyline's own method with this arc as its other
			// entity. The two pick positions are passed in swapped order so each stays with its
			// own entity.
			if (epoly != null)
				return epoly.ResolveIntersectionSnap(this, otherpickpos,
					pickpos, intpts);
			return base.ResolveIntersectionSnap(otherent, pickpos, otherpickpos,
				intpts);
		}
		public override bool ResolveSnap(ObjectSnapType type,
							 DALVEREX.Genamo.Point2d pickpoint,
							 DALVEREX.Genamo.Point2d lastpoint,
							 ref DALVEREX.Genamo.Point2d result)
		{
			// Only the centroid snap is handled here, using the arc's WireCentroid; every other
			// snap type goes to the base entity.
			if (type == ObjectSnapType.Centroid)
			{
				result = arc.WireCentroid;
				return true;
			}
			return base.ResolveSnap(type, pickpoint, lastpoint, ref result);
		}
		public bool Offset(List<Entity> result, double dist,
			OffsetGapMode mode, Point2d pickpoint, Point2d sidepoint)
		{
			EntityArc ear = this.Copy() as EntityArc;
			// The side is found by testing sidepoint against this entity as a polyline, and a left
			// side negates the distance. Example of the check that follows: radius 5, positive
			// bulge and distance -6 give 5 + (-6) = -1, so nothing is added and false is returned.
			// With a negative bulge the distance's sign is flipped before adding.
			Side side = CadUtil.OffsetSide(this.ToPoly(), sidepoint);
			if (side == Side.Left)
				dist = -dist;
			// moved to or past its center, the arc has no offset
			if (!arc.Linear && arc.Radius + (arc.Bulge > 0 ? dist : -dist) <= 0)
				return false;
			ear.arc = ear.arc.Offset(dist);
			result.Add(ear);
			return true;
		}
		//-----------------------------------------------------------------------	
		public override void WriteToXml(DIGWriterData wd, ref XmlNode where)
		{
			// Base properties are written first, then start X and Y, end X and Y, and bulge;
			// ReadFromXml reads the same five keys, so the two methods must change together.
			base.WriteToXml(wd, ref where);
			wd.WriteReal(where, ad.ajm.joz(), arc.Start.X);
			wd.WriteReal(where, ad.ajm.joy(), arc.Start.Y);
			wd.WriteReal(where, ad.ajm.jpb(), arc.End.X);
			wd.WriteReal(where, ad.ajm.jpa(), arc.End.Y);
			wd.WriteReal(where, ad.ajm.mlo(), arc.Bulge);
		}
		//-----------------------------------------------------------------------
		public override void ReadFromXml(DIGReaderData rd, XmlNode where)
		{
			base.ReadFromXml(rd, where);
			// A fresh Arc2d is filled field by field; center, radius and angles are not persisted,
			// only start, end and bulge.
			arc = new DALVEREX.Genamo.Arc2d();
			arc.Start.x = rd.ReadReal(where, ad.ajm.joz());
			arc.Start.y = rd.ReadReal(where, ad.ajm.joy());
			arc.End.x = rd.ReadReal(where, ad.ajm.jpb());
			arc.End.y = rd.ReadReal(where, ad.ajm.jpa());
			arc.Bulge = rd.ReadReal(where, ad.ajm.mlo());
		}
		//-----------------------------------------------------------------------
		public override void WriteInfo()
		{
			// The drawing is fetched before any line is written, because it is needed to format
			// points, distances and angles. The arc block is skipped while arc is null, as it is
			// after the parameterless constructor until ReadFromXml runs.
			Drawing drw = CoreAPI.GetDrawingOrExcept();
			CoreAPI.WriteInfoLine(LTF.Arc.ToUpper());
			base.WriteInfo();
			if (arc != null)
			{
				CoreAPI.WriteInfoLine(LTF.Start + ad.ajm.dvy() + Format.PointToString(drw, arc.Start, false));
				CoreAPI.WriteInfoLine(LTF.End + ad.ajm.dvy() + Format.PointToString(drw, arc.End, false));
				CoreAPI.WriteInfoLine(LTF.Center + ad.ajm.dvy() + Format.PointToString(drw, arc.Center, false));
				CoreAPI.WriteInfoLine(LTF.Radius + ad.ajm.dvy() + Format.DistToString(drw, arc.Radius, false, true));
				CoreAPI.WriteInfoLine(LTF.StartAngle + ad.ajm.dvy() + Format.AngleToString(drw, arc.StartAngle, false, true));
				CoreAPI.WriteInfoLine(LTF.EndAngle + ad.ajm.dvy() + Format.AngleToString(drw, arc.EndAngle, false, true));
				CoreAPI.WriteInfoLine(LTF.SweepAngle + ad.ajm.dvy() + Format.AngleToString(drw, arc.SweepAngle, false, true));
				CoreAPI.WriteInfoLine(LTF.Length + ad.ajm.dvy() + Format.DistToString(drw, arc.Length, false, true));
				CoreAPI.WriteInfoLine(LTF.Bulge + ad.ajm.dvy() + Format.RealToStringExact(arc.Bulge));
				CoreAPI.WriteInfoLine(LTF.Height + ad.ajm.dvy() + Format.RealToStringExact(arc.SegmentHeight));
				if (this.arc.Tag != null)
					CoreAPI.WriteInfoLine(ad.ajm.zmb() + this.arc.Tag.ToString());
			}
		}
		//-----------------------------------------------------------------------		
		public override DALVEREX.Genamo.Geometry2d GetPendingTangentObject(GetPointFlags filter,
											  DALVEREX.Genamo.Point2d clospt)
		{
			// Offers a new arc for tangent input only when the filter asks for circular tangents;
			// otherwise null is returned.
			if (filter.HasFlag(GetPointFlags.TanCircular))
				return new DALVEREX.Genamo.Arc2d(this.arc);
			return null;
		}
		public override DALVEREX.Genamo.Geometry2d GetPendingPerpendObject(DALVEREX.Genamo.Point2d clospt)
		{
			// Unlike the tangent case, a perpendicular object is offered unconditionally.
			return new DALVEREX.Genamo.Arc2d(this.arc);
		}
		/// <summary>
		/// The entity's only geometry; it is null until a constructor taking an arc or ReadFromXml
		/// sets it.
		/// </summary>
		private DALVEREX.Genamo.Arc2d arc;
	}
}
