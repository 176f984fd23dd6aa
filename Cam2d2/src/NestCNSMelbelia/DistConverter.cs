using System;
using System.ComponentModel;
using System.Globalization;
using DALVEREX.DORROTRA;

namespace NestCNSMelbelia
{
    /// <summary>
    /// Shows a distance in the sheet property grid. The property has already turned it into the
    /// drawing's unit, so only the drawing's linear precision is applied; typed text is read back
    /// through Format.ParseReal.
    /// </summary>
    class DistConverter : DoubleConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is double && destinationType == typeof(string))
                return Format.RealToString((double)value, CoreAPI.CurrentDrawing.Variables.LinearPrecision);
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string s = value as string;
            if (s != null)
                return Format.ParseReal(s);
            return base.ConvertFrom(context, culture, value);
        }
    }
}
