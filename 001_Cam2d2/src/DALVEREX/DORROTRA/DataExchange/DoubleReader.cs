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

namespace DALVEREX.DORROTRA.DataExchange.Util
{
    using System.Collections.Generic;
    using DALVEREX.Genamo;

    /// <summary>
    /// Numbers of the text formats, '.' the decimal point whatever the culture.
    /// </summary>
    public static class DoubleUtil
    {
        public static double ParseDouble(string s)
        {
            return double.Parse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The numbers of a row split at the separators (empty items skipped).
        /// </summary>
        public static List<double> ParseLine(string line, char[] separators)
        {
            List<double> res = new List<double>();
            foreach (string item in line.Split(separators, StringSplitOptions.RemoveEmptyEntries))
                if (item.Trim().Length > 0)
                    res.Add(ParseDouble(item));
            return res;
        }
    }

    /// <summary>
    /// The text lines of a stream (read to its end, the stream left open).
    /// </summary>
    public static class StreamUtil
    {
        public static string[] ReadAllLines(System.IO.Stream stream)
        {
            List<string> lines = new List<string>();
            System.IO.StreamReader sr = new System.IO.StreamReader(stream);
            string line;
            while ((line = sr.ReadLine()) != null)
                lines.Add(line);
            return lines.ToArray();
        }
    }

    /// <summary>
    /// Adds what a reader makes to the block it reads into, in the given colour.
    /// </summary>
    public static class AddUtil
    {
        public static LinkListNode<Entity> AddEntity(Drawing target, LinkListNode<BlockDefinition> rootblock, Entity ent, int color)
        {
            ent.Color = color;
            return target.AddEntity(rootblock, ent);
        }
    }
}

namespace DALVEREX.DORROTRA.DataExchange
{
    /// <summary>
    /// The colour numbers the readers give what they read.
    /// </summary>
    public enum Col
    {
        Red = 1,
        Yellow = 2,
        Green = 3,
        Cyan = 4,
        Blue = 5,
        Magenta = 6,
        White = 7
    }
}
