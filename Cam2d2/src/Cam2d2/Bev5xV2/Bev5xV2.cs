/*
 * Defines two tube hole shapes and two tube cutoff operations, each able to save its parameters to
 * XML and rebuild itself from that XML. The holes build a 2D outline centred on the origin, kept
 * both as a curve entity in Geometry and as a polygon in Polys. Both cutoffs place themselves the
 * same way: a ray in the YZ plane, turned by Rot, is intersected with the tube's outer profile.
 * The hit point, shifted by Pos along X, carries a YZ cutting plane tilted by Tilt. The
 * cylindrical cutoff splits the tube by that plane, then cuts a circular through-hole with the
 * same placement, and shows that hole's preview.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using DALVEREX.Genamo;
using DORROTRA.ParamShape;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using devDept.NurbsGeometry;
using System.Xml.Linq;
using System.Globalization;
using TriangleNet.Topology;

namespace Cam2d2.Bev5xV2
{
	class TubeCircularHole : TubeHole
	{
		public double Radius = 20;
		public TubeCircularHole(double r)
		{
			Radius = r;
			Name = "Circular Hole";
		}
		/// <summary>
		/// Each element read here must be present, because Element returns null for a missing name
		/// and reading Value then throws. The names must match those written by WriteElement, and
		/// numbers are parsed with the invariant culture, the same format XElement uses when
		/// writing them.
		/// </summary>
		public TubeCircularHole(XElement x)
		{
			Name = x.Element("Name").Value;
			Valid = Convert.ToBoolean(x.Element("Valid").Value);
			Pos = double.Parse(x.Element("Position").Value, NumberStyles.Float, CultureInfo.InvariantCulture);
			Rot = double.Parse(x.Element("Rotation2").Value, NumberStyles.Float, CultureInfo.InvariantCulture);
			Tilt = double.Parse(x.Element("Tilt").Value, NumberStyles.Float, CultureInfo.InvariantCulture);
			Offset = double.Parse(x.Element("Offset").Value, NumberStyles.Float, CultureInfo.InvariantCulture);
			RotAxis = double.Parse(x.Element("RotatedAround").Value, NumberStyles.Float, CultureInfo.InvariantCulture);
			Through = Convert.ToBoolean(x.Element("Through").Value);
			Radius = double.Parse(x.Element("Radius").Value, NumberStyles.Float, CultureInfo.InvariantCulture);
		}
		public override void GenerateGeometry()
		{
			// Clearing first keeps repeated calls from piling up old outlines.
			Geometry.Clear();
			Polys.Clear();
			// The circle lies in the XY plane centred on the origin, with a matching 2D polygon
			// added to Polys.
			Geometry.Add(new Circle(new Point3D(0, 0, 0), Radius));
			Polys.Add(new Circle2d(0, 0, Radius).ToPoly());
		}
		public override XElement WriteElement()
		{
			XElement x = new XElement("Circular");
			x.Add(new XElement("Name", Name));
			x.Add(new XElement("Valid", Valid));
			x.Add(new XElement("Position", Pos));
			x.Add(new XElement("Rotation2", Rot));
			x.Add(new XElement("Tilt", Tilt));
			x.Add(new XElement("Offset", Offset));
			x.Add(new XElement("RotatedAround", RotAxis));
			x.Add(new XElement("Through", Through));
			x.Add(new XElement("Radius", Radius));
			return x;
		}
	}
	class TubeRectangularHole : TubeHole
	{
		public double X = 100;
		public double Y = 100;
		public double Fillet;
		public TubeRectangularHole(double x, double y, double f)
		{
			X = x;
			Y = y;
			Fillet = f;
			Name = "Rectangular Hole";
		}
		public TubeRectangularHole(XElement x)
		{
			Name = x.Element("Name").Value;
			Valid = Convert.ToBoolean(x.Element("Valid").Value);
			Pos = double.Parse(x.Element("Position").Value, NumberStyles.Float, CultureInfo.InvariantCulture);
			Rot = double.Parse(x.Element("Rotation2").Value, NumberStyles.Float, CultureInfo.InvariantCulture);
			Tilt = double.Parse(x.Element("Tilt").Value, NumberStyles.Float, CultureInfo.InvariantCulture);
			Offset = double.Parse(x.Element("Offset").Value, NumberStyles.Float, CultureInfo.InvariantCulture);
			RotAxis = double.Parse(x.Element("RotatedAround").Value, NumberStyles.Float, CultureInfo.InvariantCulture);
			Through = Convert.ToBoolean(x.Element("Through").Value);
			X = double.Parse(x.Element("X1").Value, NumberStyles.Float, CultureInfo.InvariantCulture);
			Y = double.Parse(x.Element("Y1").Value, NumberStyles.Float, CultureInfo.InvariantCulture);
			Fillet = double.Parse(x.Element("Fillet").Value, NumberStyles.Float, CultureInfo.InvariantCulture);
		}
		/// <summary>
		/// Produces a rounded rectangle X by Y, centred on the origin, as both a curve in the XY
		/// plane and a 2D polygon.
		/// </summary>
		public override void GenerateGeometry()
		{
			double w = Math.Min(X, Y);
			// The fillet is clamped to half the shorter side, and the field itself is overwritten,
			// so WriteElement saves the clamped value. For example X=100, Y=40, Fillet=30 gives
			// w=40 and Fillet=20.
			Fillet = Math.Min(w * 0.5, Fillet);
			Poly2d rr = StandardShapesUtil.RoundedRectangle(0, 0, X, Y, Fillet);
			// Moving the extents centre to the origin gives the same reference point as the
			// circular hole.
			rr.Translate(-rr.Extents.Center.x, -rr.Extents.Center.y);
			Geometry.Clear();
			Geometry.Add(BevAPI.Poly2dToICurve(rr, Plane.XY));
			Polys.Clear();
			Polys.Add(rr);
		}
		public override XElement WriteElement()
		{
			XElement x = new XElement("Rectangular");
			x.Add(new XElement("Name", Name));
			x.Add(new XElement("Valid", Valid));
			x.Add(new XElement("Position", Pos));
			x.Add(new XElement("Rotation2", Rot));
			x.Add(new XElement("Tilt", Tilt));
			x.Add(new XElement("Offset", Offset));
			x.Add(new XElement("RotatedAround", RotAxis));
			x.Add(new XElement("Through", Through));
			x.Add(new XElement("X1", X));
			x.Add(new XElement("Y1", Y));
			x.Add(new XElement("Fillet", Fillet));
			return x;
		}
	}
	internal class TubePlanarCutoff : TubeOperation
	{
		public double Rot;
		public double Tilt;
		/// <summary>
		/// Picks which side of the cutting plane survives: true keeps the first "left" piece, false
		/// the first "right" piece.
		/// </summary>
		public bool TrimEnd = true;
		public TubePlanarCutoff()
		{
			Name = "Planar Cutoff";
		}
		public TubePlanarCutoff(XElement x)
		{
			Name = x.Element("Name").Value;
			Valid = Convert.ToBoolean(x.Element("Valid").Value);
			Pos = double.Parse(x.Element("Position").Value, NumberStyles.Float, CultureInfo.InvariantCulture);
			Rot = double.Parse(x.Element("Rotation2").Value, NumberStyles.Float, CultureInfo.InvariantCulture);
			Tilt = double.Parse(x.Element("Tilt").Value, NumberStyles.Float, CultureInfo.InvariantCulture);
			TrimEnd = Convert.ToBoolean(x.Element("TrimEnd").Value);
		}
		public override XElement WriteElement()
		{
			XElement x = new XElement("TubePlanarCutoff");
			x.Add(new XElement("Name", Name));
			x.Add(new XElement("Valid", Valid));
			x.Add(new XElement("Position", Pos));
			x.Add(new XElement("Rotation2", Rot));
			x.Add(new XElement("Tilt", Tilt));
			x.Add(new XElement("TrimEnd", TrimEnd));
			return x;
		}
		/// <summary>
		/// The tube is replaced and true returned only when the split succeeds and the chosen side
		/// has at least one piece. Otherwise the tube is left unchanged and the result is false.
		/// Any extra pieces beyond index 0 are discarded.
		/// </summary>
		public override bool Apply(ref Solid tube, TubeData td)
		{
			var p = GetPlane(td);
			Solid[] left;
			Solid[] right;
			bool split = tube.SplitBy(p, out left, out right);
			if (split)
			{
				if (TrimEnd && left.Length > 0)
				{
					tube = left[0];
					return true;
				}
				else if (!TrimEnd && right.Length > 0)
				{
					tube = right[0];
					return true;
				}
			}

			return false;
		}
		/// <summary>
		/// Same rule as the Solid overload, with success judged by booleanFailureType.Success
		/// instead of a bool.
		/// </summary>
		public override bool Apply(ref Brep tube, TubeData td)
		{
			var p = GetPlane(td);
			Brep[] left;
			Brep[] right;
			booleanFailureType bft = tube.SplitBy(p, out left, out right);
			if (bft == booleanFailureType.Success)
			{
				if (TrimEnd && left.Length > 0)
				{
					tube = left[0];
					return true;
				}
				else if (!TrimEnd && right.Length > 0)
				{
					tube = right[0];
					return true;
				}
			}

			return false;
		}
		public override Transformation GetTransformation(TubeData td)
		{
			Line l = new Line(0, 0, 0, 0, 0, 10000);
			l.Rotate(Rot, Vector3D.AxisX);
			Point3D[] ips = td.Outer.IntersectWith(l, 0, true);

			if (ips.Length == 0)
				return null;
			var t1 = new Transformation();
			var t2 = new Transformation();
			var t3 = new Transformation();
			t1.Rotation(Tilt, Vector3D.AxisY);
			t2.Rotation(Rot, Vector3D.AxisX);
			t3.Translation(ips[0].X + Pos, ips[0].Y, ips[0].Z);
			return t3 * t2 * t1;
		}
		private Plane GetPlane(TubeData td)
		{
			// The untransformed YZ plane has its normal along X, so with zero Tilt the cut is
			// square to the X direction.
			var p = Plane.YZ;
			p.TransformBy(GetTransformation(td));
			return p;
		}
		public override void UpdatePreview(TubeData td)
		{
			Preview = CreatePreview(td);
		}
		/// <summary>
		/// Draws a rectangle in the cutting plane's own coordinates, sized from the interval
		/// returned by GetInterval. For Left=-10 and Right=10 the corners are (-20,-30), (20,-30),
		/// (20,10) and (-20,10). The result holds a filled quad and its outline path.
		/// </summary>
		internal List<Entity> CreatePreview(TubeData td)
		{
			var p = GetPlane(td);
			var i = GetInterval(td);
			var p1 = new Point2D(i.Left * 2, i.Left * 3);
			var p2 = new Point2D(i.Right * 2, i.Left * 3);
			var p3 = new Point2D(i.Right * 2, i.Right);
			var p4 = new Point2D(i.Left * 2, i.Right);
			var quad = new Quad(p, p1, p2, p3, p4);
			var lp = new LinearPath(p, new[]{ p1, p2, p3, p4 });
			return new List<Entity>() { quad, lp };
		}
	}
	internal class TubeCylindricalCutoff : TubeOperation
	{
		public double Rot;
		public double Tilt;
		public double Offset;
		public double Radius = 100;
		public bool TrimEnd = true;
		public TubeCylindricalCutoff()
		{
			Name = "Cylindrical Cutoff";
		}
		public TubeCylindricalCutoff(XElement x)
		{
			Name = x.Element("Name").Value;
			Valid = Convert.ToBoolean(x.Element("Valid").Value);
			Pos = double.Parse(x.Element("Position").Value, NumberStyles.Float, CultureInfo.InvariantCulture);
			Rot = double.Parse(x.Element("Rotation2").Value, NumberStyles.Float, CultureInfo.InvariantCulture);
			Tilt = double.Parse(x.Element("Tilt").Value, NumberStyles.Float, CultureInfo.InvariantCulture);
			// Offset is optional when loading; if the element is absent it keeps its default of 0.
			// Every other element here is still required.
			XElement offset = x.Element("Offset");
			if (offset != null)
				Offset = double.Parse(offset.Value, NumberStyles.Float, CultureInfo.InvariantCulture);
			TrimEnd = Convert.ToBoolean(x.Element("TrimEnd").Value);
			Radius = double.Parse(x.Element("Radius").Value, NumberStyles.Float, CultureInfo.InvariantCulture);
		}
		public override XElement WriteElement()
		{
			XElement x = new XElement("TubeCylindricalCutoff");
			x.Add(new XElement("Name", Name));
			x.Add(new XElement("Valid", Valid));
			x.Add(new XElement("Position", Pos));
			x.Add(new XElement("Rotation2", Rot));
			x.Add(new XElement("Tilt", Tilt));
			x.Add(new XElement("Offset", Offset));
			x.Add(new XElement("TrimEnd", TrimEnd));
			x.Add(new XElement("Radius", Radius));
			return x;
		}
		/// <summary>
		/// The hole copies this cutoff's placement and radius, so the plane cut and the hole share
		/// one position on the tube.
		/// </summary>
		private TubeCircularHole GetHole()
		{
			return new TubeCircularHole(Radius) { Through = true, Pos = Pos, Rot = Rot, Tilt = Tilt, Offset = Offset };
		}
		/// <summary>
		/// Unlike the planar cutoff, a failed split or an empty chosen side does not stop the
		/// operation. The tube is swapped only when a piece exists. The hole is then cut
		/// regardless, and its result becomes the return value.
		/// </summary>
		public override bool Apply(ref Solid tube, TubeData td)
		{
			var p = GetPlane(td);
			Solid[] left;
			Solid[] right;
			bool split = tube.SplitBy(p, out left, out right);
			if (split)
			{
				if (TrimEnd && left.Length > 0)
				{
					tube = left[0];
				}
				else if (!TrimEnd && right.Length > 0)
				{
					tube = right[0];
				}
			}
			return GetHole().Apply(ref tube, td);
		}
		/// <summary>
		/// Brep version of the same sequence: an optional plane trim, then the through-hole, whose
		/// result is returned.
		/// </summary>
		public override bool Apply(ref Brep tube, TubeData td)
		{
			var p = GetPlane(td);
			Brep[] left;
			Brep[] right;
			booleanFailureType bft = tube.SplitBy(p, out left, out right);
			if (bft == booleanFailureType.Success)
			{
				if (TrimEnd && left.Length > 0)
				{
					tube = left[0];
				}
				else if (!TrimEnd && right.Length > 0)
				{
					tube = right[0];
				}
			}
			return GetHole().Apply(ref tube, td);
		}
		public override Transformation GetTransformation(TubeData td)
		{
			Line l = new Line(0, 0, 0, 0, 0, 10000);
			l.Rotate(Rot, Vector3D.AxisX);
			Point3D[] ips = td.Outer.IntersectWith(l, 0, true);

			if (ips.Length == 0)
				return null;
			var t1 = new Transformation();
			var t2 = new Transformation();
			var t3 = new Transformation();
			t1.Rotation(Tilt, Vector3D.AxisY);
			t2.Rotation(Rot, Vector3D.AxisX);
			t3.Translation(ips[0].X + Pos, ips[0].Y, ips[0].Z);
			return t3 * t2 * t1;
		}
		/// <summary>
		/// Applies the same transformation used for the hole, so the split plane passes through the
		/// hole's placement point.
		/// </summary>
		public Plane GetPlane(TubeData td)
		{
			var p = Plane.YZ;
			p.TransformBy(GetTransformation(td));
			return p;
		}
		public override void UpdatePreview(TubeData td)
		{
			Preview = CreatePreview(td);
		}
		/// <summary>
		/// Only the hole's preview is shown; the cutting plane itself is not drawn.
		/// </summary>
		internal List<Entity> CreatePreview(TubeData td)
		{
			return GetHole().CreatePreview(td);
		}
	}
	
}
