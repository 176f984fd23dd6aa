using System;
using System.Globalization;

namespace DALVEREX.DORROTRA.DataExchange
{
    /// <summary>
    /// Reads the numbers of one text row in turn (separated by blanks, tabs, commas or
    /// semicolons; '.' is the decimal point). Reading past the last number throws.
    /// </summary>
    public class DoubleReader
    {
        private readonly string[] items;
        private int pos;

        public DoubleReader(string row)
        {
            items = (row ?? "").Split(new char[] { ' ', '\t', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public bool AnyLeft
        {
            get { return pos < items.Length; }
        }

        public double ReadNext()
        {
            if (pos >= items.Length)
                throw new FormatException("No number left on the row");
            return double.Parse(items[pos++], NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
