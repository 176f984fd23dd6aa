/*
 * Two property-grid converters let a double be edited as text. Parsing takes the string in
 * invariant-culture number format and converts it from the user's default units into internal
 * units: counterclockwise radians for angles and millimetres for distances. Formatting hands a
 * double to the current drawing's angle or distance formatter. Input that is not a string goes to
 * the base TypeConverter, and so does output when the value is not a double.
 */
using System;
using System.Text;

namespace DORROTRA.ParamShape
{
    using System;
    using System.Globalization;
    using DALVEREX.DORROTRA;

    public class AngleConverter : System.ComponentModel.TypeConverter
    {
        /// <summary>
        /// Only string sources are accepted, which matches ConvertFrom handling nothing but strings
        /// itself.
        /// </summary>
        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(double);
        }

        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var sVal = value as string;
            if (sVal == null)
                return base.ConvertFrom(context, culture, value);
            // The culture argument is ignored, so "1.5" parses the same under any UI culture,
            // while "1,5" throws FormatException. NumberStyles.Float allows a sign, an exponent
            // and surrounding whitespace, but not thousands separators.
            return UnitConverter.Convert(double.Parse(sVal, NumberStyles.Float, CultureInfo.InvariantCulture), UnitType.DefaultAngularUnits, UnitType.RadiansCCW);
        }

        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is double)
            {
                double d = (double)value;
                // The text comes from the current drawing's angle format; the two false flags are
                // passed through unchanged.
                return Format.AngleToString(CoreAPI.CurrentDrawing, d, false, false);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

    }

    public class DistanceConverter : System.ComponentModel.TypeConverter
    {
        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(double);
        }

        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var sVal = value as string;
            if (sVal == null)
                return base.ConvertFrom(context, culture, value);
            // The parsed number is taken as the default linear unit and returned in millimetres,
            // so the properties using this converter hold millimetres.
            return UnitConverter.Convert(double.Parse(sVal, NumberStyles.Float, CultureInfo.InvariantCulture), UnitType.DefaultLinearUnits, UnitType.Millimeter);
        }

        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is double)
            {
                double d = (double)value;
                // The value is formatted with the current drawing's distance settings and not with
                // the culture argument.
                return Format.DistToString(CoreAPI.CurrentDrawing, d, false, false);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

    }
}
