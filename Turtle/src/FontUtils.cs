using System;
using System.Collections.Generic;
using System.Drawing;

namespace Turtle
{
    /// <summary>
    /// Font scaled so that a capital H is 1000 pixels high (FontUtils.PathScale). The metrics are in
    /// units of the H height and are multiplied by the text size when used.
    /// </summary>
    public class CachedFont
    {
        internal readonly Font Font;
        internal readonly double AscentPixels;
        internal readonly double DescentPixels;
        internal readonly double LineSpacingPixels;
        public CachedFont(Font f, double linespace_pixels, double ascent_pixels, double descent_pixels)
        {
            Font = f;
            AscentPixels = ascent_pixels;
            DescentPixels = descent_pixels;
            LineSpacingPixels = linespace_pixels;
        }
    }

    public static class FontUtils
    {
        /// <summary>
        /// Keyed by the full name string including style. There is no eviction and no locking, so
        /// it is not safe for concurrent use.
        /// </summary>
        static Dictionary<string, CachedFont> _fontCache = new Dictionary<string, CachedFont>();

        /// <summary>The font's pixels to the capital height.</summary>
        internal const float PathScale = 1000f;

        internal static CachedFont FindOrCreateFont(string pangoname)
        {
            try
            {
                // Names that are empty or start with '*' return null, meaning no font. Any
                // exception below also returns null, so callers must handle null.
                if ((string.IsNullOrEmpty(pangoname)) || pangoname[0] == '*')
                {
                    return null;
                }

                if (pangoname == null)
                    return null;

                // Cache many font names
                CachedFont f;
                if (_fontCache.TryGetValue(pangoname, out f))
                    return f;

                String fontname;
                bool bold;
                bool italic;

                // Parse font name and style
                if (!ParsePangoString(pangoname, out fontname, out bold, out italic))
                    return null;

                // Determine available style and use it
                Font gfxfont;
                FontFamily fontfamily = new FontFamily(fontname);

                // Get first available style in order of preference
                FontStyle fontstyle = FindAFontStyle(fontfamily, bold, italic);

                // Measure the height using GraphicsPath
                float drawingsize, baseline;
                using (System.Drawing.Drawing2D.GraphicsPath gpath = new System.Drawing.Drawing2D.GraphicsPath())
                {
                    string testchar = "H";
                    drawingsize = PathScale; // The first guess
                    gpath.AddString(testchar, fontfamily, (int)fontstyle, drawingsize, Point.Empty, StringFormat.GenericTypographic);
                    RectangleF bounds = gpath.GetBounds();
                    // Scales the trial size by PathScale/height of the H outline. For example, if H
                    // is 700 high at size 1000, the size becomes about 1430: the font is made
                    // PathScale pixels to the H (libgdiplus lays the glyphs out on whole pixels and
                    // their outlines on a 1/64 pixel grid), and its metrics and measures are divided
                    // back by PathScale.
                    drawingsize = drawingsize / bounds.Height * PathScale; // Norm to PathScale high letter H
                    gfxfont = new Font(fontname, drawingsize, fontstyle, GraphicsUnit.Pixel);
                    // Where the layout puts the baseline (the foot of the H): the cell ascent on GDI+,
                    // rounded up to a whole pixel by Mono's libgdiplus.
                    gpath.Reset();
                    gpath.AddString(testchar, fontfamily, (int)fontstyle, drawingsize, Point.Empty, StringFormat.GenericTypographic);
                    baseline = gpath.GetBounds().Bottom / PathScale;
                }

                // Design units per em, divided by the pixel size, convert family metrics into the
                // same H-normalised unit as the font.
                double ems_per_meter = (double)fontfamily.GetEmHeight(fontstyle) / gfxfont.Size * PathScale;
                double linespace = fontfamily.GetLineSpacing(fontstyle) / ems_per_meter;
                double ascent = baseline;
                double descent = fontfamily.GetCellDescent(fontstyle) / ems_per_meter;

                f = new CachedFont(gfxfont, linespace, ascent, descent);

                _fontCache[pangoname] = f;

                return f;
            }
            catch
            {
                return null; // Failed for some reason
            }
        }

        /// <summary>
        /// Expects "Name,style words", for example "Arial,bold italic". Style words other than bold
        /// and italic are ignored, and matching is case-sensitive.
        /// </summary>
        public static bool ParsePangoString(string instr, out string name, out bool bold, out bool italic)
        {
            name = null;
            bold = false;
            italic = false;
            if (instr == null)
                return false;
            string[] ss = instr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (ss.Length == 0)
                return false;
            name = ss[0];
            if (ss.Length >= 2)
            {
                ss = ss[1].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (String str in ss)
                {
                    if (str == "italic")
                        italic = true;
                    else if (str == "bold")
                        bold = true;
                }
            }
            return true;
        }

        static StringFormat _measureformat = null;

        /// <summary>
        /// Created lazily and shared. MeasureTrailingSpaces keeps trailing spaces in the measured
        /// width, so right and centre alignment stay correct.
        /// </summary>
        static StringFormat MeasureStringFormat
        {
            get
            {
                if (_measureformat == null)
                {
                    _measureformat = new StringFormat(StringFormat.GenericTypographic);
                    _measureformat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
                }
                return _measureformat;
            }
        }

        /// <summary>
        /// Picks the requested style if the family has it, then falls back through regular, bold,
        /// italic, underline and strikeout. It returns Regular even if nothing is reported as
        /// available.
        /// </summary>
        internal static FontStyle FindAFontStyle(FontFamily family, bool bold, bool italic)
        {
            if (bold && italic && family.IsStyleAvailable(FontStyle.Bold | FontStyle.Italic))
                return FontStyle.Bold | FontStyle.Italic;
            if (bold && family.IsStyleAvailable(FontStyle.Bold))
                return FontStyle.Bold;
            if (italic && family.IsStyleAvailable(FontStyle.Italic))
                return FontStyle.Italic;
            if (family.IsStyleAvailable(FontStyle.Regular))
                return FontStyle.Regular;
            if (family.IsStyleAvailable(FontStyle.Bold))
                return FontStyle.Bold;
            if (family.IsStyleAvailable(FontStyle.Italic))
                return FontStyle.Italic;
            if (family.IsStyleAvailable(FontStyle.Underline))
                return FontStyle.Underline;
            if (family.IsStyleAvailable(FontStyle.Strikeout))
                return FontStyle.Strikeout;
            return FontStyle.Regular;
        }

        /// <summary>
        /// Transforms are composed so the ones on the left apply first: scale, then alignment
        /// shift, Y flip, rotation, translation, then t after that. The flip turns the Y-down text
        /// layout into the Y-up drawing space.
        /// </summary>
        public static Transform2 GetTextTransform(CachedFont cf, Graphics gfx, string txt, double x, double y, double size, double angle, TextAlign align, Transform2 t)
        {
            var tran = Transform2.Translate(x, y);

            if (angle != 0)
                tran = Transform2.Rotate(angle) * tran;

            tran = Transform2.Stretch(1, -1) * tran; // Flip the Y axis

            {
                // Move origin based on alignment
                double dx, dy;
                ComputeTextAlign(cf, gfx, align, txt, size, out dx, out dy);
                tran = Transform2.Translate(dx, dy) * tran;
            }
            // Scale font height
            tran = Transform2.Scale(size / PathScale) * tran;
            if (t != null)
                return (tran * t); // Where t will be applied first, i.e. local transform
            return tran;
        }

        /// <summary>
        /// The offsets are in the scaled text unit, already multiplied by size. With no vertical
        /// flag the text stands on its descent line (as Bottom), and with no horizontal flag dx stays 0.
        /// </summary>
        public static void ComputeTextAlign(CachedFont cf, Graphics gfx, TextAlign align, string text, double size, out double dx, out double dy)
        {
            dx = dy = 0;
            // First handle vertical alignment
            if ((align & TextAlign.Baseline) != 0)
                dy = -cf.AscentPixels * size; // The glyphs are laid out from the top of the line, the baseline an ascent below
            else if ((align & TextAlign.Middle) != 0)
                dy = (0.5 - cf.AscentPixels) * size; // Half the capital height (the H is one unit high) above the baseline
            else if ((align & TextAlign.Top) != 0)
                dy = (1 - cf.AscentPixels) * size;
            else
                dy = -(cf.AscentPixels + cf.DescentPixels) * size;

            // Handle horizontal alignment
            if ((align & TextAlign.Left) != 0)
            {
                dx = 0;
                return;
            }
            else
            {
                double w, h; // Compute textlen
                if ((align & TextAlign.Center) != 0)
                {
                    GetTextSize(cf, gfx, text, size, out w, out h);
                    dx = -w / 2;
                    return;
                }
                else if ((align & TextAlign.Right) != 0)
                {
                    GetTextSize(cf, gfx, text, size, out w, out h);
                    dx = -w;
                }
            }
        }

        /// <summary>
        /// Width and height are scaled by size. A null font measures as zero instead of throwing.
        /// </summary>
        public static void GetTextSize(CachedFont cf, Graphics gfx, string txt, double size, out double w, out double h)
        {
            if (cf == null)
            {
                w = h = 0;
                return;
            }

            SizeF textsize = gfx.MeasureString(txt, cf.Font, int.MaxValue, MeasureStringFormat);
            w = textsize.Width / PathScale * size;
            h = textsize.Height / PathScale * size;
        }
    }
}
