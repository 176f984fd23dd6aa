/*
 * Reads an older dimension record from XML and turns it into one of the current dimension
 * entities. ReadFromXml fills the dimension kind, the angle selector, a base point, a rotation,
 * two lines L1 and L2, the text and the text position. ConvertToNewEntity then picks a converter
 * by kind, and that converter builds an EntityDimLinear, EntityDimCircular or EntityDimAngular
 * from those fields. The entity itself offers no editing: its grip, stretch and part overrides are
 * empty, Copy throws, and Transform only clears the cache. LegacyDimStyle separately holds style
 * values read from an XML node.
 */
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;
using System.Xml;

namespace DALVEREX.DORROTRA.CAD
{
	public class EntityDimLegacy : EntityDim, IUpdateFromDeprecatedEntity
	{
		public class LegacyDimStyle
		{
			public string Name = LTF.Default;
			public LegacyDimArrowHead ArrowHead1 = LegacyDimArrowHead.FilledTriangle;
			public double ArrowLength1 = 3.0;
			public double ArrowWidth1 = 1.0;
			public LegacyDimArrowHead ArrowHead2 = LegacyDimArrowHead.FilledTriangle;
			public double ArrowLength2 = 3.0;
			public double ArrowWidth2 = 1.0;
			public int LineColor = CadColor.Yellow;
			public int TextColor = CadColor.Green;
			public double TextSize = 3.5;
			public double TextGap = 0.625;
			public double WitnessOffset = 0.625;
			public double WitnessExtension = 1.25;
			public string DefaultLayer = LTF.Default;
			public int LinearDecimals = 2;
			public int AngularDecimals = 1;
			public double FirstDimensionSnap = 12.0;
			public double AdjacentDimensionSnap = 10.0;
			public double Scale = 1.0;
			public double DimScale = 1.0;
			public LegacyDimTextPos TextPos = LegacyDimTextPos.Center;
			public double TextFlipoverAngle = 30.0;
			public string FontName = EntityDim.DefaultFont;
			public bool Leg1Visible = true;
			public bool Leg2Visible = true;
			public bool Arrow1Visible = true;
			public bool Arrow2Visible = true;
			public bool TextVisible = true;
			public string Text = LTF.Default;
			public string DecimalSeparator = LTF.DecimalSeparator;
			public LegacyDimToleranceType ToleranceType = LegacyDimToleranceType.None;
			public double UpperToleranceLimit = 3.0;
			public double LowerToleranceLimit = 2.0;

			public void ReadFromXml(DIGReaderData rd, XmlNode where)
			{
				// The fallback passed in is -1, so a node without this key returns at once and
				// every field keeps its initializer value.
				if (rd.ReadInteger(where, LTF.DefaultSpecialStyle, -1) == -1)
					return;

				Name = rd.ReadString(where, "name");
				// Arrowheads are not read from the node; both are always reset to FilledTriangle.
				ArrowHead1 = LegacyDimArrowHead.FilledTriangle;
				ArrowHead2 = LegacyDimArrowHead.FilledTriangle;
				ArrowLength1 = rd.ReadReal(where, LTF.ArrowLength + "1");
				ArrowLength2 = rd.ReadReal(where, LTF.ArrowLength + "2");
				ArrowWidth1 = rd.ReadReal(where, LTF.ArrowWidth + "1");
				ArrowWidth2 = rd.ReadReal(where, LTF.ArrowWidth + "2");
				LineColor = rd.ReadInteger(where, "lineColor");
				TextColor = rd.ReadInteger(where, "textColor");
				TextSize = rd.ReadReal(where, LTF.TextSizeEngLow);
				TextGap = rd.ReadReal(where, LTF.TextGapEngLow);
				WitnessOffset = rd.ReadReal(where, LTF.WitnessLineOffsetEngLow);
				WitnessExtension = rd.ReadReal(where, "witnessExtension");
				DefaultLayer = rd.ReadString(where, "defaultLayer");
				LinearDecimals = rd.ReadInteger(where, "linearDecimals");
				AngularDecimals = rd.ReadInteger(where, "angularDecimals");
				FirstDimensionSnap = rd.ReadReal(where, "firstDimensionSnap");
				AdjacentDimensionSnap = rd.ReadReal(where, "adjacentDimensionSnap");
				Scale = rd.ReadReal(where, "dimScale");
				DimScale = rd.ReadReal(where, "textScale");
				TextFlipoverAngle = rd.ReadReal(where, "textFlipoverAngle");

				FontName = rd.ReadString(where, "fontName");
				// ToUpper makes the comparison case-insensitive, so "Standard" or "standard" is
				// also replaced by the default font.
				if (FontName.ToUpper() == "STANDARD")
					FontName = EntityDim.DefaultFont;

				TextPos = (LegacyDimTextPos)rd.ReadInteger(where, "textPosType");
				Leg1Visible = rd.ReadBool(where, "leg1Visible");
				Leg2Visible = rd.ReadBool(where, "leg2Visible");
				Arrow1Visible = rd.ReadBool(where, "arrow1Visible");
				Arrow2Visible = rd.ReadBool(where, "arrow2Visible");
				TextVisible = rd.ReadBool(where, "textVisible");
				Text = rd.ReadString(where, LTF._Text);
				DecimalSeparator = rd.ReadString(where, LTF.DecimalSeparator);
				// These fallbacks (0, 3.0 and 2.0) match the field initializers, so missing
				// tolerance keys give the same values as a fresh style.
				ToleranceType = (LegacyDimToleranceType)rd.ReadInteger(where, LTF.ToleranceType, 0);
				UpperToleranceLimit = rd.ReadReal(where, "toleranceUpper", 3.0);
				LowerToleranceLimit = rd.ReadReal(where, "toleranceLower", 2.0);
			}
		}

		public enum LegacyDimTextPos
		{
			Center,
			Leg1,
			Leg2,
			Custom
		}

		public enum LegacyDimArrowHead
		{
			Wedge = 1,
			Triangle = 2,
			FilledTriangle = 3,
			None = 4,
			Circle = 5,
			FilledCircle = 6,
			Rectangle = 7,
			FilledRectangle = 8,
			Slash = 9,
			IntegralSign = 10,
			OpenTriangle = 11,
			DimensionOrigin = 12
		}

		public enum LegacyDimToleranceType
		{
			None,
			Symetrical,
			Deviation,
			Limits
		}

		/// <summary>
		/// The stored integer is cast straight to this enum, so 0 is Horizontal and 6 is Rotated;
		/// ConvertToNewEntity returns null for any other value.
		/// </summary>
		enum LegacyDimType { Horizontal, Vertical, Aligned, Angular, Diameter, Radius, Rotated }
		/// <summary>
		/// Used only by ConvertAngular, where it picks which direction of each line, forward or
		/// negated, bounds the measured angle.
		/// </summary>
		enum LegacyDimAngleType { p1p2, p2p1i, p1ip2i, p2ip1, p2p1, p2ip1i }

		LegacyDimType Type = LegacyDimType.Horizontal;

		LegacyDimAngleType AngType = LegacyDimAngleType.p1p2;

		bool OverlapLegs = false;

		Point2d basepnt;

		double rotation;

		/// <summary>
		/// For the linear kinds, L1's endpoints are the measured points. For the circular kinds,
		/// L1.Start and L1.Length are passed to the new entity. L2 is used only by the angular
		/// conversion.
		/// </summary>
		Line2d L1, L2;

		LegacyDimTextPos textPos = LegacyDimTextPos.Center;

		public override Entity Copy() => throw new Exception(LTF.NotImplemented);

		public override void GetGripPoints(List<Grip> grips)
		{
		}

		public override void SketchStretched(XORDrawer s, List<Grip> grips, Vector2d stretch)
		{
		}

		public override void Stretch(List<Grip> grips, Vector2d stretch)
		{
		}

		/// <summary>
		/// No geometry is moved; only the cache is cleared.
		/// </summary>
		public override void Transform(Matrix2d matrix)
		{
			Uncache();
		}

		protected override void ComputeParts(DimensionSettings dset, out Arc2d dimLine, out Line2d witness1, out Line2d witness2, out Point2d arrow1, out Point2d arrow2, out bool flippedArrows, out string dimText)
		{
			dimLine = null;
			witness1 = null;
			witness2 = null;
			arrow1 = null;
			arrow2 = null;
			flippedArrows = false;
			dimText = null;
		}

		public override void ReadFromXml(DIGReaderData rd, XmlNode where)
		{
			// The base entity's fields, including the text field that is overwritten below, are
			// read first.
			base.ReadFromXml(rd, where);
			Type = (LegacyDimType)rd.ReadInteger(where, LTF.Type);
			AngType = (LegacyDimAngleType)rd.ReadInteger(where, "angleType");
			OverlapLegs = rd.ReadBool(where, "overlapLegs");
			basepnt = new Point2d(rd.ReadReal(where, "basePntX"), rd.ReadReal(where, "basePntY"));
			// Only rotation, text and textPosType are given explicit fallbacks; a missing rotation
			// gives 0.
			rotation = rd.ReadReal(where, LTF.Rotation, 0.0);
			// L1 runs from point 1 to point 2 and L2 from point 3 to point 4.
			L1 = new Line2d(rd.ReadReal(where, LTF.X + "1"), rd.ReadReal(where, LTF.Y + "1"), rd.ReadReal(where, LTF.X + "2"), rd.ReadReal(where, LTF.Y + "2"));
			L2 = new Line2d(rd.ReadReal(where, LTF.X + "3"), rd.ReadReal(where, LTF.Y + "3"), rd.ReadReal(where, LTF.X + "4"), rd.ReadReal(where, LTF.Y + "4"));
			text = rd.ReadString(where, LTF._Text, string.Empty);
			textPos = (LegacyDimTextPos)rd.ReadInteger(where, "textPosType", 0);
		}

		/// <summary>
		/// Returns null when the kind is outside the enum, or when the angular lines do not
		/// intersect.
		/// </summary>
		public Entity ConvertToNewEntity()
		{
			switch(Type)
			{
				case LegacyDimType.Horizontal:
					return ConvertHorizontal();
				case LegacyDimType.Vertical:
					return ConvertVertical();
				case LegacyDimType.Aligned:
					return ConvertAligned();
				case LegacyDimType.Rotated:
					return ConvertRotated();
				case LegacyDimType.Diameter:
					return ConvertDiameter();
				case LegacyDimType.Radius:
					return ConvertRadius();
				case LegacyDimType.Angular:
					return ConvertAngular();
			}
			return null;
		}

		private Entity ConvertAngular()
		{
			Point2d p;
			// Parallel lines have no vertex, so no angular dimension is produced.
			if (!Intersect2d.LineLine(L1, L2, out p))
				return null;

			// The radius is taken before L1 and L2 are rebuilt. It is the distance from the vertex
			// to the old base point, so the new arc passes at that same radius.
			double dist = p.Distance(basepnt);
			// Each line is replaced by a unit-length line from its start along the same angle.
			// L1.End and L2.End below are therefore one unit from each start, not the stored
			// second endpoints. This overwrites the fields.
			L1 = new Line2d(L1.Start, L1.Start + Vector2d.CreateFromAngle(L1.Angle));
			L2 = new Line2d(L2.Start, L2.Start + Vector2d.CreateFromAngle(L2.Angle));

			Vector2d v1 = new Vector2d(0, 0);
			Vector2d v2 = new Vector2d(0, 0);
			switch (AngType)
			{
				case LegacyDimAngleType.p1p2:
					// An undefined selector value falls through to the same directions as p1p2.
					default:
					v1 = Vector2d.CreateFromAngle(L1.Angle);
					v2 = Vector2d.CreateFromAngle(L2.Angle);

					break;
				case LegacyDimAngleType.p2p1i:
					v1 = Vector2d.CreateFromAngle(L2.Angle);
					v2 = -Vector2d.CreateFromAngle(L1.Angle);

					break;
				case LegacyDimAngleType.p1ip2i:
					v1 = -Vector2d.CreateFromAngle(L1.Angle);
					v2 = -Vector2d.CreateFromAngle(L2.Angle);

					break;
				case LegacyDimAngleType.p2ip1:
					v1 = -Vector2d.CreateFromAngle(L2.Angle);
					v2 = Vector2d.CreateFromAngle(L1.Angle);

					break;
				case LegacyDimAngleType.p2p1:
					v1 = Vector2d.CreateFromAngle(L2.Angle);
					v2 = Vector2d.CreateFromAngle(L1.Angle);
				
					break;
				case LegacyDimAngleType.p2ip1i:
					v1 = -Vector2d.CreateFromAngle(L2.Angle);
					v2 = -Vector2d.CreateFromAngle(L1.Angle);
					
					break;
			}

			// This is the start angle plus half the counterclockwise sweep. For example, if v1
			// lies at 0 and the sweep to v2 is π/2, the bisector lies at π/4.
			double bissectAngle = v1.Angle + v1.AngleCCW(v2) * 0.5;
			Point2d arcPoint = p.Polar(bissectAngle, dist);

			// The end points do not depend on AngType; the selector changes only which side the
			// arc point lands on.
			Point2d end1 = L1.End;
			Point2d end2 = L2.End;



			EntityDimAngular eda = new EntityDimAngular(p, end1, end2, arcPoint);

			eda.text = text ?? string.Empty;
			// The legacy base point becomes the text position, whatever textPos was.
			eda.textPosition = new Point2d(this.basepnt);

			return eda;
		}

		private Entity ConvertDiameter()
		{
			// The diameter and radius conversions differ only in this last constructor argument.
			EntityDimCircular edc = new EntityDimCircular(L1.Start, L1.Length, basepnt, true);

			edc.text = text ?? string.Empty;
			edc.textPosition = new Point2d(this.basepnt);

			return edc;
		}

		private Entity ConvertRadius()
		{
			EntityDimCircular edc = new EntityDimCircular(L1.Start, L1.Length, basepnt, false);

			edc.text = text ?? string.Empty;
			edc.textPosition = new Point2d(this.basepnt);

			return edc;
		}

		private Entity ConvertHorizontal()
		{
			// Null text becomes LTF.Default here, whereas the circular and angular conversions use
			// an empty string. The angle argument is 0 here, π/2 for vertical and the stored
			// rotation for rotated; aligned passes true with 0.
			EntityDimLinear result = new EntityDimLinear(L1.Start, L1.End, basepnt, text ?? LTF.Default, false, 0.0);
			// A Center position keeps whatever text position the constructor gives; any other
			// value pins the text to the legacy base point.
			if (textPos != LegacyDimTextPos.Center)
				result.textPosition = new Point2d(this.basepnt);

			return result;
		}

		private Entity ConvertVertical()
		{
			EntityDimLinear result = new EntityDimLinear(L1.Start, L1.End, basepnt, text ?? LTF.Default, false, Math.PI / 2);
			if (textPos != LegacyDimTextPos.Center)
				result.textPosition = new Point2d(this.basepnt);

			return result;
		}

		private Entity ConvertAligned()
		{
			EntityDimLinear result = new EntityDimLinear(L1.Start, L1.End, basepnt, text ?? LTF.Default, true, 0.0);
			if (textPos != LegacyDimTextPos.Center)
				result.textPosition = new Point2d(this.basepnt);

			return result;
		}

		private Entity ConvertRotated()
		{
			EntityDimLinear result = new EntityDimLinear(L1.Start, L1.End, basepnt, text ?? LTF.Default, false, rotation);
			if (textPos != LegacyDimTextPos.Center)
				result.textPosition = new Point2d(this.basepnt);

			return result;
		}
	}
}
