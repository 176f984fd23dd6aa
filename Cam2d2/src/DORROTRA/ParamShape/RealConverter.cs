/*
 * Converts plain real-valued properties between text and double: text is parsed independent of
 * culture, and doubles are shown rounded to the current drawing's linear precision.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using DALVEREX.DORROTRA;

namespace DORROTRA.ParamShape
{
    public class RealConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return (sourceType == typeof(string));
        }
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return (destinationType == typeof(double));
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var s = value as string;
            if (s == null)
                return base.ConvertFrom(context, culture, value);

            // Invariant culture makes the dot the decimal separator whatever culture argument is
            // passed; Float style allows a sign, an exponent and surrounding whitespace but no
            // thousands separators.
            return Double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is double)
            {
                // Reads CoreAPI.CurrentDrawing, so showing a value needs a current drawing to be
                // set.
                return Format.RealToString((double)value, CoreAPI.CurrentDrawing.Variables.LinearPrecision);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
