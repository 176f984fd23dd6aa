using System;
using System.ComponentModel;
using System.Globalization;
using DALVEREX.DORROTRA;

namespace NestCNSMelbelia
{
    /// <summary>
    /// Shows a sheet value in the property grid with two decimals; typed text is read back through
    /// Format.ParseReal.
    /// </summary>
    class CostConverter : DoubleConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is double && destinationType == typeof(string))
                return Format.RealToString((double)value, 2);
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
