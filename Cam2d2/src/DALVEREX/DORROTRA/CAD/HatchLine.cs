using System;
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
	/// <summary>
	/// Represents an individual 2d hatch line
	/// </summary>
	public class HatchLine
	{
		/// <summary>
		/// Angle (in radians) measured ccw-positive from the x axis
		/// </summary>
		public double Angle;
		/// <summary>
		/// 'first-point offset' in the direction of the hatch line
		/// </summary>
		public Point2d Origin = new Point2d();
		/// <summary>
		/// Delta to give the next hatch line in the direction of the hatch line
		/// </summary>
		public double DX;
		/// <summary>
		/// Direction of the next hatch line, orthogonal to this one
		/// </summary>
		public double DY;
		/// <summary>
		/// A list of values that describe the allocation of successive on and off spaces along
		/// the hatch line. A positive value indicates an on space, while a negative value indicates an off space.
		/// The pattern repeats infinitely-- there is not necessarily a pause at the end of the pattern.
		/// Units are in CAD units.
		/// </summary>
		public List<double> Pattern = new List<double>();
		/// <summary>
		/// Assigns to pattern the total pattern length, measured as the spatial sum of all pattern
		/// components, absolute
		/// </summary>
		public double PatternLength;

		public HatchLine()
		{
		}
		private void CreateLine(double angdeg, double ox, double oy, double dx, double dy, List<double> dashes)
		{
			Angle = angdeg * (Math.PI / 180.0);
			Origin = new Point2d(ox, oy);
			DX = dx;
			DY = dy;
			foreach (double d in dashes)
				Pattern.Add(d);
			// The length is the sum of absolute dash values, so gaps count too. For example,
			// dashes 5, −2, 0 give 7.
			PatternLength = CalcPatternLength();
		}
		/// <summary>
		/// Create a hatchline with values (angles are in degrees)
		/// </summary>
		public HatchLine(double angdeg, double ox, double oy, double dx, double dy, List<double> dashes)
		{
			// Dashes are appended to Pattern, which starts empty at construction.
			CreateLine(angdeg, ox, oy, dx, dy, dashes);
		}
		/// <summary>
		/// Create a hatchline with values (angles are in degrees)
		/// </summary>
		public HatchLine(double ang, double ox, double oy, double dx, double dy, params double[] dashes)
		{
			List<double> list = new List<double>();
			foreach (double d in dashes)
				list.Add(d);
			CreateLine(ang, ox, oy, dx, dy, list);
		}
		private double CalcPatternLength()
		{
			double total = 0;
			foreach (double d in Pattern)
				total += Math.Abs(d);
			return total;
		}
		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="h"></param>
		public HatchLine(HatchLine h)
		{
			Angle = h.Angle;
			Origin = new Point2d(h.Origin);
			DX = h.DX;
			DY = h.DY;
			PatternLength = h.PatternLength;
			foreach (double v in h.Pattern)
				Pattern.Add(v);
		}
		/// <summary>
		/// Scale the hatchline by the specified factor
		/// </summary>
		public void Scale(double s)
		{
			// A factor of exactly 1 returns early and changes nothing.
			if (s == 1.0)
				return;
			DX *= s;
			DY *= s;
			Origin.Scale(s);
			for (int i = 0; i < Pattern.Count; i++)
				Pattern[i] = Pattern[i] * s;
			// PatternLength is scaled along with the dashes rather than recalculated. A negative
			// factor would therefore make it negative while the sum of absolute values stays
			// positive.
			PatternLength *= s;
		}
		internal string ToCodeString()
		{
			// Angles are written back in degrees, the same unit the constructors take, in the
			// order angle, origin x, origin y, DX, DY, then the dashes.
			string s = Format.RealToStringExact(Angle * (180.0 / Math.PI));
			s += Language.Strings.Comma + Format.RealToStringExact(Origin.x);
			s += Language.Strings.Comma + Format.RealToStringExact(Origin.y);
			s += Language.Strings.Comma + Format.RealToStringExact(DX);
			s += Language.Strings.Comma + Format.RealToStringExact(DY);
			foreach (double d in Pattern)
				s += Language.Strings.Comma + Format.RealToStringExact(d);
			return s;
		}
	}
}
