/*
 * Marks a point with a cross and labels it with its X and Y values. An optional diameter value can
 * be shown as a third text line. The labels are offsets of pos from basepos, read through the
 * Position property. pos is the point that is drawn, gripped, stretched and transformed, while
 * basepos stays fixed. DirectDraw paints the mark and text lines, and Explode builds equivalent
 * point and text entities using the same vertical stacking. The XML write and read use the same
 * keys for basepos, pos, diam and showdiam, and ComputeParts returns null for every part.
 */
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;
using System.Xml;
using Turtle;

namespace DALVEREX.DORROTRA.CAD
{
	public class EntityDimPosition : EntityDim
	{
		/// <summary>
		/// The getter subtracts basepos but the setter stores the value as pos. With basepos
		/// (10,5), setting (3,4) then reading gives (-7,-1).
		/// </summary>
		Point2d Position { get => new Point2d(pos.x - basepos.x, pos.y - basepos.y); set => pos = value; }
		Point2d pos;
		double diam;
		bool showdiam;
		/// <summary>
		/// It defaults to the origin, so the offsets equal absolute coordinates unless a base is
		/// supplied.
		/// </summary>
		Point2d basepos = new Point2d(0.0, 0.0);

		/// <summary>
		/// No diameter and positions will be in absolute coordinates
		/// </summary>
		public EntityDimPosition()
		{
		}

		/// <summary>
		/// No diameter and positions will be in absolute coordinates
		/// </summary>
		public EntityDimPosition(Point2d pos)
		{
			this.pos = pos;
		}

		/// <summary>
		/// Diameter display and positions will be in absolute coordinates
		/// </summary>
		public EntityDimPosition(Point2d pos, double diam)
		{
			this.pos = pos;
			this.diam = diam;
			this.showdiam = true;
		}

		/// <summary>
		/// Diameter display and positions will be relative to basepos
		/// </summary>
		public EntityDimPosition(Point2d basepos, Point2d pos, double diam)
		{
			this.basepos = basepos;
			this.pos = pos;
			this.diam = diam;
			this.showdiam = true;
		}

		/// <summary>
		/// No diameter and positions will be relative to basepos
		/// </summary>
		public EntityDimPosition(Point2d basepos, Point2d pos)
		{
			this.basepos = basepos;
			this.pos = pos;
		}

		public EntityDimPosition(EntityDimPosition toCopy) : base(toCopy)
		{
			this.basepos = toCopy.basepos;
			// pos gets its own instance because Transform changes it in place. basepos is shared
			// with the source, and this class never mutates it in place.
			this.pos = new Point2d(toCopy.pos);
			this.diam = toCopy.diam;
			this.showdiam = toCopy.showdiam;
		}

		#region Seriliazation

		public override void WriteToXml(DIGWriterData wd, ref XmlNode where)
		{
			base.WriteToXml(wd, ref where);
			
			wd.WriteReal(where, "basePosX", basepos.X);
			wd.WriteReal(where, "basePosY", basepos.Y);

			wd.WriteReal(where, "posX", pos.X);
			wd.WriteReal(where, "posY", pos.Y);
			wd.WriteReal(where, "diam", diam);

			wd.WriteBool(where, "showdiam", showdiam);
		}

		public override void WriteInfo()
		{
			CoreAPI.WriteInfoLine(LTF.Positions.ToUpper());
			base.WriteInfo();
		}

		/// <summary>
		/// Missing keys give a zero base, a zero position and no diameter.
		/// </summary>
		public override void ReadFromXml(DIGReaderData rd, XmlNode where)
		{
			base.ReadFromXml(rd, where);

			this.basepos = new Point2d(rd.ReadReal(where, "basePosX", 0.0),
									   rd.ReadReal(where, "basePosY", 0.0));
			this.pos = new Point2d(rd.ReadReal(where, "posX", 0.0),
								   rd.ReadReal(where, "posY", 0.0));
			this.diam = rd.ReadReal(where, "diam", 0.0);
			this.showdiam = rd.ReadBool(where, "showdiam", false);
		}
		#endregion

		#region Update entity (displacement, etc.)
		public override bool IsValid => true;

		public override void GetGripPoints(List<Grip> grips)
		{
			// There is a single grip, index 0, at pos.
			grips.Add(new Grip(0, pos));
		}
		/// <summary>
		/// Only pos (and the diameter, by the scale) is transformed and basepos stays put, so moving
		/// or rotating the entity changes the displayed X and Y offsets.
		/// </summary>
		public override void Transform(Matrix2d matrix)
		{
			pos.Transform(matrix);
			// The diameter is multiplied by the length of the matrix column (m00, m10). For a
			// uniform scale of 2 turned by 90°, m00 is 0 and m10 is 2, giving a factor of 2.
			diam *= Math.Sqrt(matrix.m00 * matrix.m00 + matrix.m10 * matrix.m10);
			Uncache();
		}

		public override void Uncache()
		{
			base.Uncache();
		}

		public override Entity Copy() => new EntityDimPosition(this);
		#endregion

		#region Extents
		public override Extents2d Extents => ToRegion().Extents;

		public override void SketchStretched(XORDrawer s, List<Grip> grips, Vector2d stretch)
		{
			if (grips.Count > 0)
			{
				// The preview is drawn from a stretched copy, so the entity itself is not moved
				// while sketching.
				EntityDimPosition cpy = new EntityDimPosition(this);
				cpy.UndefineBasicProperties();
				cpy.Stretch(grips, stretch);
				cpy.DirectDraw(s.GetPainter(), new RegenData(CoreAPI.CurrentDrawing, s.GetPainter()), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
			}
		}

		public override void Stretch(List<Grip> grips, Vector2d stretch)
		{
			// Every grip moves pos, and basepos is untouched, so the displayed offsets change by
			// the stretch.
			pos += stretch;
		}
		#endregion

		#region Painting and regeneration

		public override bool Regenerate(Painter painter)
		{
			if(!base.Regenerate(painter))
				return false;

			return true;
		}

		

		
		public override void DirectDraw(Painter painter, RegenData regdata, DirectDrawMode mode, Drawing drw)
		{
			// Takes the scaled settings from regdata; Explode instead asks EntityDim for them.
			DimensionSettings sett = regdata.ScaledDimensionSettings;

			Regenerate(painter);
			SetDirectPainterAttribs(painter, regdata, mode);

			// In Selected mode, the painter color set by SetDirectPainterAttribs is left in place
			// for both the mark and the text.
			bool dc = mode != DirectDrawMode.Selected;

			if (dc)
				painter.Color = ColorUtil.DORROTRAIntToRGB(sett.LineColor);

			painter.DrawMarkT(pos.x, pos.y, MarkType.x, 10);

			// Values are multiplied by ValueScaling and formatted with DecimalPlaces as both the
			// minimum and maximum decimals.
			string xs = LTF.X + "=" + Format.DistToString(CoreAPI.CurrentDrawing, Position.x * sett.ValueScaling, false, false, sett.DecimalPlaces, sett.DecimalPlaces);
			string ys = LTF.Y + "=" + Format.DistToString(CoreAPI.CurrentDrawing, Position.y * sett.ValueScaling, false, false, sett.DecimalPlaces, sett.DecimalPlaces);

			// The diameter string is built even when showdiam is false.
			string ds = diameterSymbol + Format.DistToString(CoreAPI.CurrentDrawing, diam * sett.ValueScaling, false, false, sett.DecimalPlaces, sett.DecimalPlaces);

			if (dc)
				painter.Color = ColorUtil.DORROTRAIntToRGB(sett.TextColor);

			// Each following line drops by TextHeight + TextGap. With a gap of 0.5, a height of
			// 2.5 and pos.y 100, the three lines sit at 99.5, 96.5 and 93.5.
			GFXPath text = painter.GetTextPath(xs, pos.x + sett.TextGap, pos.y - sett.TextGap, sett.TextHeight, 0.0, TextAlign.LeftTop, Transform2.Identity);
			painter.DrawPathT(text);

			text = painter.GetTextPath(ys, pos.x + sett.TextGap, pos.y - sett.TextGap - sett.TextHeight - sett.TextGap, sett.TextHeight, 0.0, TextAlign.LeftTop, Transform2.Identity);
			painter.DrawPathT(text);

			if (showdiam)
			{
				text = painter.GetTextPath(ds, pos.x + sett.TextGap, pos.y - sett.TextGap - sett.TextHeight - sett.TextGap - sett.TextHeight - sett.TextGap, sett.TextHeight, 0.0, TextAlign.LeftTop, Transform2.Identity);
				painter.DrawPathT(text);
			}
		}

		#endregion

		protected override void ComputeParts(DimensionSettings dset, out Arc2d dimLine, out Line2d witness1, out Line2d witness2, out Point2d arrow1, out Point2d arrow2, out bool flippedArrows, out string dimtext)
		{
			dimLine = null;
			witness1 = null;
			witness2 = null;
			arrow1 = null;
			arrow2 = null;
			flippedArrows = false;
			dimtext = null;
		}

		public override ActionBehaviour Explode(List<Entity> result, Matrix2d matrix, bool recursive)
		{
			// Uses RealToString rather than the DistToString call used in DirectDraw, so exploded
			// text may be formatted differently from the drawn text.
			DimensionSettings dset = EntityDim.GetScaledDimSettings(null);			

			EntityPoint pnt = new EntityPoint(pos);
			pnt.Color = dset.LineColor;

			string xs = LTF.X + "=" + Format.RealToString(Position.x * dset.ValueScaling, dset.DecimalPlaces, false);
			string ys = LTF.Y + "=" + Format.RealToString(Position.y * dset.ValueScaling, dset.DecimalPlaces, false);
			string ds = diameterSymbol + Format.RealToString(diam * dset.ValueScaling, dset.DecimalPlaces, false);

			Point2d xtextPos = new Point2d(pos.x + dset.TextGap, pos.y - dset.TextGap);
			Point2d ytextPos = new Point2d(pos.x + dset.TextGap, pos.y - dset.TextGap - dset.TextHeight - dset.TextGap);
			Point2d dtextPos = new Point2d(pos.x + dset.TextGap, pos.y - dset.TextGap - dset.TextHeight - dset.TextGap - dset.TextHeight - dset.TextGap);

			// The exploded texts always use the default font and are placed at the same offsets as
			// in DirectDraw.
			EntityText xtext = new EntityText(EntityDim.DefaultFont, xs, xtextPos, 0.0, dset.TextHeight, TextJustify.Left, TextJustify.Right, 0.0);
			EntityText ytext = new EntityText(EntityDim.DefaultFont, ys, ytextPos, 0.0, dset.TextHeight, TextJustify.Left, TextJustify.Right, 0.0);
			EntityText dtext = new EntityText(EntityDim.DefaultFont, ds, dtextPos, 0.0, dset.TextHeight, TextJustify.Left, TextJustify.Right, 0.0);
			
			result.Add(pnt);
			result.Add(xtext);
			result.Add(ytext);

			// The result gains three entities, or four when the diameter is shown.
			if (showdiam)
				result.Add(dtext);

			return ActionBehaviour.Done;
		}
	}
}
