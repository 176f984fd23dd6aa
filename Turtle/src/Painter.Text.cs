using System;
using System.Collections.Generic;
using System.Drawing;

namespace Turtle
{
    /// <summary>
    /// Text for every painter. A TrueType font name ("Arial,bold") is laid out by GDI+ and
    /// filled; an SHX font ("file://path.shx") is built from its stroke glyphs and drawn as
    /// lines. Text size is the height of a capital letter.
    /// </summary>
    public abstract partial class Painter
    {
        static Bitmap measurebitmap;
        static Dictionary<string, SHXFont> shxfonts = new Dictionary<string, SHXFont>();
        static Dictionary<SHXFont, Dictionary<int, GFNGlyph>> shxglyphs = new Dictionary<SHXFont, Dictionary<int, GFNGlyph>>();

        /// <summary>
        /// The TrueType font the name gives, or null for an SHX font (a font name GDI+ doesn't
        /// know may still give a substitute, so SHX names are looked at first). No name (the
        /// default state) is the basic font, Arial, as the program names it.
        /// </summary>
        private CachedFont TrueTypeFont()
        {
            if (FindSHXFont(Font) != null)
                return null;
            string name = string.IsNullOrEmpty(Font) ? "Arial" : Font;
            // The program's font ids carry their style after "::" ("Arial::BI": bold, italic).
            int style = name.IndexOf("::");
            if (style >= 0)
                name = name.Substring(0, style) + "," + (name.IndexOf('B', style) > 0 ? " bold" : "") + (name.IndexOf('I', style) > 0 ? " italic" : "");
            return FontUtils.FindOrCreateFont(name);
        }

        /// <summary>A Graphics to measure text with; disposed by the caller.</summary>
        protected static Graphics CreateMeasureGraphics()
        {
            if (measurebitmap == null)
                measurebitmap = new Bitmap(1, 1);
            Graphics g = Graphics.FromImage(measurebitmap);
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            return g;
        }

        /// <summary>The SHX font the name points to, or null. Read files are kept.</summary>
        internal static SHXFont FindSHXFont(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            string file = name.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? name.Substring(7) : name;
            if (!file.EndsWith(".shx", StringComparison.OrdinalIgnoreCase))
                return null;
            SHXFont f;
            if (shxfonts.TryGetValue(file, out f))
                return f;
            try
            {
                f = SHXFont.Read(file);
            }
            catch (Exception)
            {
                f = null;
            }
            shxfonts[file] = f;
            return f;
        }

        static GFNGlyph GetGlyph(SHXFont f, int rune)
        {
            Dictionary<int, GFNGlyph> glyphs;
            if (!shxglyphs.TryGetValue(f, out glyphs))
                shxglyphs[f] = glyphs = new Dictionary<int, GFNGlyph>();
            GFNGlyph g;
            if (!glyphs.TryGetValue(rune, out g))
            {
                double dx;
                GFXPath path = f.RawGetGlyph(rune, out dx);
                glyphs[rune] = g = new GFNGlyph(path, dx);
            }
            return g;
        }

        /// <summary>Capital height of the SHX font in its own units.</summary>
        static double SHXUnit(SHXFont f)
        {
            return f.BaseUp > 0 ? f.BaseUp : 1;
        }

        static double SHXWidth(SHXFont f, string txt)
        {
            double w = 0;
            foreach (char c in txt)
                w += GetGlyph(f, c).DX;
            return w / SHXUnit(f);
        }

        /// <summary>Text-space to drawing-space transform for SHX text of unit capital height.</summary>
        static Transform2 SHXTextTransform(SHXFont f, string txt, double x, double y, double size, double angle, TextAlign align, Transform2 t)
        {
            double dx = 0, dy;
            if ((align & TextAlign.Baseline) != 0)
                dy = 0;
            else if ((align & TextAlign.Middle) != 0)
                dy = -0.5;
            else if ((align & TextAlign.Top) != 0)
                dy = -1;
            else
                dy = f.BaseDown / SHXUnit(f);
            if ((align & TextAlign.Center) != 0)
                dx = -SHXWidth(f, txt) / 2;
            else if ((align & TextAlign.Right) != 0)
                dx = -SHXWidth(f, txt);
            Transform2 tran = Transform2.Translate(dx, dy) * Transform2.Scale(size) * Transform2.Rotate(angle) * Transform2.Translate(x, y);
            return t != null ? tran * t : tran;
        }

        public GFXPath GetTextPath(string txt, double x, double y, double size, double angle, TextAlign align)
        {
            return GetTextPath(txt, x, y, size, angle, align, null);
        }

        public virtual GFXPath GetTextPath(string txt, double x, double y, double size, double angle, TextAlign align, Transform2 t)
        {
            CachedFont cf = TrueTypeFont();
            if (cf != null)
            {
                using (Graphics gfx = CreateMeasureGraphics())
                using (System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath())
                {
                    Transform2 fontt = FontUtils.GetTextTransform(cf, gfx, txt, x, y, size, angle, align, t);
                    gp.AddString(txt, cf.Font.FontFamily, (int)cf.Font.Style, cf.Font.Size,
                        new PointF(0, 0), StringFormat.GenericTypographic);
                    gp.Transform(PainterGDIPlus.TransformToMatrix(fontt));
                    return PainterGDIPlus.GetGFXPath(gp);
                }
            }
            GFXPath path = new GFXPath();
            SHXFont f = FindSHXFont(Font);
            if (f == null || string.IsNullOrEmpty(txt))
                return path;
            Transform2 tt = SHXTextTransform(f, txt, x, y, size, angle, align, t);
            double unit = SHXUnit(f);
            double penx = 0;
            foreach (char c in txt)
            {
                GFNGlyph g = GetGlyph(f, c);
                GFXPath gp = new GFXPath();
                gp.AppendPath(g.Path);
                gp.Transform(Transform2.Translate(penx, 0) * Transform2.Scale(1 / unit) * tt);
                path.AppendPath(gp);
                penx += g.DX;
            }
            return path;
        }

        private void InternalDrawText(string txt, double x, double y, double size, double angle, TextAlign align, Transform2 t)
        {
            GFXPath path = GetTextPath(txt, x, y, size, angle, align, t);
            if (TrueTypeFont() != null)
            {
                FillMode old = FillMode;
                FillMode = FillMode.NonZero;
                FillPath(path);
                FillMode = old;
            }
            else
                DrawPath(path);
        }

        public virtual void DrawText(string txt, double x, double y, double size, double angle, TextAlign align)
        {
            InternalDrawText(txt, x, y, size, angle, align, null);
        }

        public virtual void DrawTextT(string txt, double x, double y, double size, double angle, TextAlign align)
        {
            InternalDrawText(txt, x, y, size, angle, align, Transform);
        }

        public virtual void GetTextSize(string txt, double size, out double w, out double h)
        {
            CachedFont cf = TrueTypeFont();
            if (cf != null)
            {
                using (Graphics gfx = CreateMeasureGraphics())
                    FontUtils.GetTextSize(cf, gfx, txt, size, out w, out h);
                return;
            }
            SHXFont f = FindSHXFont(Font);
            if (f == null)
            {
                w = h = 0;
                return;
            }
            w = SHXWidth(f, txt) * size;
            h = size;
        }

        /// <summary>The four corners of the text box, x,y pairs, counter-clockwise from the top left.</summary>
        public virtual double[] GetTextBounds(string txt, double x, double y, double size, double angle, TextAlign align)
        {
            CachedFont cf = TrueTypeFont();
            double w, h;
            // In the font's pixels (FontUtils.PathScale to the capital height) for a TrueType font.
            GetTextSize(txt, cf != null ? FontUtils.PathScale : 1, out w, out h);
            double[] box;
            Transform2 tt;
            if (cf != null)
            {
                box = new double[] { 0, h, w, h, w, 0, 0, 0 };
                using (Graphics gfx = CreateMeasureGraphics())
                    tt = FontUtils.GetTextTransform(cf, gfx, txt, x, y, size, angle, align, Transform2.Identity);
            }
            else
            {
                SHXFont f = FindSHXFont(Font);
                if (f == null)
                    return new double[] { x, y, x, y, x, y, x, y };
                box = new double[] { 0, 1, w, 1, w, 0, 0, 0 };
                tt = SHXTextTransform(f, txt, x, y, size, angle, align, null);
            }
            for (int i = 0; i < 8; i += 2)
                tt.Apply(box[i], box[i + 1], out box[i], out box[i + 1], true);
            return box;
        }

        /// <summary>Line spacing, ascent and descent for text of the given size; filled is false for stroke fonts.</summary>
        public virtual void GetFontDim(double size, out double linespace_pixels, out double ascent_pixels, out double descent_pixels, out bool filled)
        {
            CachedFont cf = TrueTypeFont();
            if (cf != null)
            {
                ascent_pixels = cf.AscentPixels * size;
                descent_pixels = cf.DescentPixels * size;
                linespace_pixels = cf.LineSpacingPixels * size;
                filled = true;
                return;
            }
            SHXFont f = FindSHXFont(Font);
            double down = f != null ? f.BaseDown / SHXUnit(f) : 0;
            ascent_pixels = size;
            descent_pixels = size * down;
            linespace_pixels = size * (1 + down);
            filled = false;
        }
    }
}
