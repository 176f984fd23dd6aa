/*
 * Turns SVG colour text into an RGB value packed as 0xRRGGBB. It tries hex notation, then rgb(),
 * then a colour name through System.Drawing, and falls back to the caller's default when nothing
 * matches.
 */
using System;
using System.Globalization;

namespace DALVEREX.DORROTRA.DataExchange.SVG
{
    /// <summary>
    /// An SVG colour as 0xRRGGBB. Get reads "#rgb", "#rrggbb", "rgb(r, g, b)" (numbers or
    /// percentages) and the colour keywords; "none" gives None, which the targets skip.
    /// </summary>
    public class SvgColor
    {
        public static readonly SvgColor Black = new SvgColor(0);
        /// <summary>
        /// None has the same RGB as Black, so only the instance tells them apart, and a check for
        /// None must compare the reference.
        /// </summary>
        public static readonly SvgColor None = new SvgColor(0);

        public readonly int RGB;

        public SvgColor(int rgb)
        {
            RGB = rgb;
        }

        /// <summary>
        /// The colour the text names, or def when it names none.
        /// </summary>
        public static SvgColor Get(string str, SvgColor def)
        {
            if (str == null) return def;
            string s = str.Trim();
            if (s.Length == 0) return def;
            if (s.Equals("none", StringComparison.OrdinalIgnoreCase)) return None;
            if (s[0] == '#')
            {
                string hex = s.Substring(1);
                // Each of the three hex digits is doubled, so #f0a becomes ff00aa, which is
                // 0xFF00AA.
                if (hex.Length == 3)
                    hex = new string(new[] { hex[0], hex[0], hex[1], hex[1], hex[2], hex[2] });
                int v;
                // Any length other than 3 or 6 after the #, or a digit that is not hex, gives def.
                // Six hex digits always fit in an int.
                if (hex.Length == 6 && int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v))
                    return new SvgColor(v);
                return def;
            }
            if (s.StartsWith("rgb(", StringComparison.OrdinalIgnoreCase) && s.EndsWith(")"))
            {
                // The Substring drops "rgb(" and the closing ")". Exactly three comma-separated
                // parts are required, so "rgb(1,2)" gives def.
                string[] parts = s.Substring(4, s.Length - 5).Split(',');
                if (parts.Length != 3) return def;
                int rgb = 0;
                foreach (string p in parts)
                {
                    string t = p.Trim();
                    bool percent = t.EndsWith("%");
                    if (percent) t = t.Substring(0, t.Length - 1);
                    double d;
                    if (!double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return def;
                    // Percentages are scaled to 0–255 before clamping and rounding. rgb(100%, 50%,
                    // 0) gives 255, then 127.5 rounded to 128, then 0, which is 0xFF8000. Numbers
                    // out of range are clamped, so 300 gives 255 and -5 gives 0.
                    if (percent) d = d * 255 / 100;
                    // Each part is shifted in from the right, so the first part ends up in the red
                    // byte.
                    rgb = (rgb << 8) | (int)Math.Round(Math.Max(0, Math.Min(255, d)));
                }
                return new SvgColor(rgb);
            }
            System.Drawing.Color c = System.Drawing.Color.FromName(s);
            // Names that are not known colours, and system colours, fall through to def. Masking
            // with 0xFFFFFF drops the alpha byte.
            if (c.IsKnownColor && !c.IsSystemColor)
                return new SvgColor(c.ToArgb() & 0xFFFFFF);
            return def;
        }
    }
}
