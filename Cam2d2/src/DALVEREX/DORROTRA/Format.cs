using System;
using System.Globalization;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Numbers as the user sees them: lengths, angles and areas in the units and precision of the
    /// drawing (values are kept in millimetres, radians counter-clockwise and square
    /// millimetres), always with a decimal point. trimzeros drops trailing zeros of the
    /// decimals, showunit appends the unit's symbol.
    /// </summary>
    public static class Format
    {
        public static readonly CultureInfo USCulture = CultureInfo.GetCultureInfo("en-US");

        public static string RealToString(double value, int decimals, bool trimzeros = false)
        {
            string s = value.ToString("F" + Math.Max(decimals, 0).ToString(), CultureInfo.InvariantCulture);
            if (trimzeros && s.Contains("."))
                s = s.TrimEnd('0').TrimEnd('.');
            if (s == "-0")
                s = "0";
            return s;
        }

        /// <summary>
        /// All the digits needed to read the same number back.
        /// </summary>
        public static string RealToStringExact(double value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        static string WithUnit(double value, UnitType unit, int decimals, bool trimzeros, bool showunit)
        {
            string s = RealToString(UnitConverter.Convert(value, BaseUnit(unit), unit), decimals, trimzeros);
            if (showunit && unit != UnitType.None)
                s += " " + UnitConverter.GetLogic(unit).Symbol;
            return s;
        }

        static UnitType BaseUnit(UnitType unit)
        {
            switch ((int)unit / 100)
            {
                case 1: return UnitType.Millimeter;
                case 3: return UnitType.SquareMillimeter;
                case 5: return UnitType.RadiansCCW;
                default: return unit;
            }
        }

        static UnitType LinearUnits(Drawing drw)
        {
            return drw == null ? UnitConverter.DefaultLinearUnits : drw.Variables.LinearUnits;
        }

        static int LinearPrecision(Drawing drw)
        {
            return drw == null ? UnitConverter.GetLinearDecimalPlaces() : drw.Variables.LinearPrecision;
        }

        public static string DistToString(Drawing drw, double dist, int decimals, bool trimzeros, bool showunit, UnitType unit)
        {
            if (unit == UnitType.None || unit == UnitType.DefaultLinearUnits)
                unit = LinearUnits(drw);
            return WithUnit(dist, unit, decimals, trimzeros, showunit);
        }

        public static string DistToString(Drawing drw, double dist, bool trimzeros = false, bool showunit = false)
        {
            return DistToString(drw, dist, LinearPrecision(drw), trimzeros, showunit, UnitType.None);
        }

        public static string AngleToString(Drawing drw, double angle, int decimals, bool trimzeros, bool showunit, UnitType unit)
        {
            if (unit == UnitType.None || unit == UnitType.DefaultAngularUnits)
                unit = drw == null ? UnitConverter.DefaultAngularUnits : drw.Variables.AngularUnits;
            return WithUnit(angle, unit, decimals, trimzeros, showunit);
        }

        public static string AngleToString(Drawing drw, double angle, bool trimzeros = false, bool showunit = false)
        {
            int decimals = drw == null ? UnitConverter.GetAngularDecimalPlaces() : drw.Variables.AngularPrecision;
            return AngleToString(drw, angle, decimals, trimzeros, showunit, UnitType.None);
        }

        /// <summary>
        /// An area (square millimetres) in the area unit, or in the square of a linear unit (None:
        /// the drawing's).
        /// </summary>
        public static string AreaToString(Drawing drw, double area, int decimals, bool trimzeros, bool showunit, UnitType unit)
        {
            if (unit == UnitType.None)
                unit = CoreAPI.CorrespondingAreaUnit(LinearUnits(drw));
            else if (CoreAPI.CorrespondingAreaUnit(unit) != UnitType.None)
                unit = CoreAPI.CorrespondingAreaUnit(unit);
            return WithUnit(area, unit, decimals, trimzeros, showunit);
        }

        public static string AreaToString(Drawing drw, double area, bool trimzeros = false, bool showunit = false)
        {
            return AreaToString(drw, area, LinearPrecision(drw), trimzeros, showunit, UnitType.None);
        }

        /// <summary>
        /// "x, y" in the drawing's linear units.
        /// </summary>
        public static string PointToString(Drawing drw, Point2d pt, bool showunit = false)
        {
            return DistToString(drw, pt.x, true, showunit) + ", " + DistToString(drw, pt.y, true, showunit);
        }

        /// <summary>
        /// A text that is no number reads as 0, as its callers take it (the machine window reads its
        /// head tilt choice, a word, through it on each OK; the part converter calls it as atof).
        /// </summary>
        public static double ParseReal(string src)
        {
            return Cam2d2.Bev5xV2.Format.ParseReal(src, 0);
        }

        public static double ParseReal(string src, double _default)
        {
            return Cam2d2.Bev5xV2.Format.ParseReal(src, _default);
        }

        public static double ParseReal(string src, out string remenant)
        {
            return Cam2d2.Bev5xV2.Format.ParseReal(src, out remenant);
        }

        /// <summary>
        /// A duration as h:mm:ss (m:ss below an hour).
        /// </summary>
        public static string SecondsToString(double seconds)
        {
            TimeSpan t = TimeSpan.FromSeconds(Math.Max(0, Math.Round(seconds)));
            if (t.TotalHours >= 1)
                return ((int)t.TotalHours).ToString() + ":" + t.Minutes.ToString("00") + ":" + t.Seconds.ToString("00");
            return t.Minutes.ToString() + ":" + t.Seconds.ToString("00");
        }

        public static string DateToString(DateTime date)
        {
            return date.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A prompt's option (or default) goes between these: "prompt [option]".
        /// </summary>
        public static string CloseBrackets()
        {
            return " [";
        }

        public static string RightMouseButton()
        {
            return "]";
        }

        public static string Seperator
        {
            get { return ": "; }
        }

        /// <summary>
        /// A small width (pen, line weight) in the small unit of the drawing's units; decimals
        /// below 0 take the drawing's precision.
        /// </summary>
        public static string SmallDistToString(Drawing drw, double dist, int decimals, bool trimzeros, bool showunit)
        {
            if (decimals < 0)
                decimals = LinearPrecision(drw);
            return DistToString(drw, dist, decimals, trimzeros, showunit, CoreAPI.SmallLinearUnit(LinearUnits(drw)));
        }

        /// <summary>
        /// With decimals places in metric units and usdecimals in US units, as UniEdit's
        /// DecimalPlaces and USDecimalPlaces.
        /// </summary>
        public static string DistToString(Drawing drw, double dist, bool trimzeros, bool showunit, int decimals, int usdecimals)
        {
            return DistToString(drw, dist, UnitConverter.UnitSystem == UnitSystem.Metric ? decimals : usdecimals, trimzeros, showunit, UnitType.None);
        }

        /// <summary>
        /// "x, y, z" in the drawing's linear units.
        /// </summary>
        public static string PointToString(Drawing drw, Point3d pt, bool showunit = false)
        {
            return DistToString(drw, pt.x, true, showunit) + ", " + DistToString(drw, pt.y, true, showunit) + ", " + DistToString(drw, pt.z, true, showunit);
        }

        /// <summary>
        /// A length (millimetres) in the given unit with that unit's decimals, trimmed of zeros;
        /// showunit appends the unit's symbol.
        /// </summary>
        public static string RealToString(double value, UnitType unit, bool showunit)
        {
            return DistToString(null, value, UnitConverter.GetLinearDecimalPlaces(), true, showunit, unit);
        }
    }
}
