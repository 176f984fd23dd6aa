// Stand-in for WPF's PresentationCore on Mono: fonts, faces and glyph maps, served by the system's
// fonts through System.Drawing (GDI+, libgdiplus with fontconfig).
using System;
using System.Collections.Generic;
using System.IO;
using Gdi = System.Drawing;

namespace System.Windows
{
    public struct FontStyle
    {
        internal int Style; // 0 normal, 1 oblique, 2 italic
        internal FontStyle(int style) { Style = style; }
    }

    public static class FontStyles
    {
        public static FontStyle Normal => new FontStyle(0);
        public static FontStyle Oblique => new FontStyle(1);
        public static FontStyle Italic => new FontStyle(2);
    }

    public struct FontWeight
    {
        internal int Weight;
        public static FontWeight FromOpenTypeWeight(int weightValue)
        {
            if (weightValue < 1 || weightValue > 999)
                throw new ArgumentOutOfRangeException(nameof(weightValue));
            return new FontWeight { Weight = weightValue };
        }
    }

    public static class FontWeights
    {
        public static FontWeight Light => FontWeight.FromOpenTypeWeight(300);
        public static FontWeight Normal => FontWeight.FromOpenTypeWeight(400);
        public static FontWeight Bold => FontWeight.FromOpenTypeWeight(700);
        public static FontWeight ExtraBold => FontWeight.FromOpenTypeWeight(800);
    }

    public struct FontStretch
    {
        internal int Stretch;
    }

    public static class FontStretches
    {
        public static FontStretch Normal => new FontStretch { Stretch = 5 };
    }
}

namespace System.Windows.Markup
{
    /// <summary>The language of a glyph run; named by GlyphRun's constructor only.</summary>
    public class XmlLanguage
    {
        private XmlLanguage() { }
    }
}

namespace System.Windows.Media
{
    public class FontFamily
    {
        internal readonly string Name;
        public FontFamily(string familyName) { Name = familyName; }
    }

    public class Typeface
    {
        readonly FontFamily family;
        readonly FontStyle style;
        readonly FontWeight weight;

        public Typeface(FontFamily fontFamily, FontStyle style, FontWeight weight, FontStretch stretch)
        {
            family = fontFamily;
            this.style = style;
            this.weight = weight;
        }

        /// <summary>The installed face of the family (fontconfig picks the closest installed family for
        /// a name it doesn't hold, as it does for every program here); false when there is none.</summary>
        public bool TryGetGlyphTypeface(out GlyphTypeface glyphTypeface)
        {
            Gdi.FontStyle gdistyle = (weight.Weight >= 600 ? Gdi.FontStyle.Bold : Gdi.FontStyle.Regular)
                | (style.Style != 0 ? Gdi.FontStyle.Italic : Gdi.FontStyle.Regular);
            try
            {
                glyphTypeface = new GlyphTypeface(new Gdi.FontFamily(family.Name), gdistyle);
                return true;
            }
            catch (ArgumentException)
            {
                glyphTypeface = null;
                return false;
            }
        }
    }

    public class GlyphTypeface
    {
        /// <summary>Size, in pixels, at which outlines and advances are taken before scaling to em units.</summary>
        internal const float DesignSize = 2048f;

        internal readonly Gdi.FontFamily Family;
        internal readonly Gdi.FontStyle Style;
        readonly GlyphMap glyphMap = new GlyphMap();
        readonly AdvanceMap advances;

        /// <summary>The face in a font file, drawn through the installed family of the file's family name
        /// (libgdiplus draws a face of a private font collection at one fixed size only). A file not on this
        /// machine (a Windows font path) is looked up by its file name among the installed fonts.</summary>
        public GlyphTypeface(Uri typefaceSource)
        {
            string path = typefaceSource.IsFile ? typefaceSource.LocalPath : typefaceSource.OriginalString;
            string name = Path.GetFileNameWithoutExtension(path);
            if (File.Exists(path))
            {
                using (Gdi.Text.PrivateFontCollection collection = new Gdi.Text.PrivateFontCollection())
                {
                    collection.AddFontFile(path);
                    name = collection.Families[0].Name;
                }
            }
            Family = new Gdi.FontFamily(name);
            Style = Family.IsStyleAvailable(Gdi.FontStyle.Regular) ? Gdi.FontStyle.Regular : Gdi.FontStyle.Bold;
            advances = new AdvanceMap(this);
        }

        internal GlyphTypeface(Gdi.FontFamily family, Gdi.FontStyle style)
        {
            Family = family;
            Style = family.IsStyleAvailable(style) ? style : Gdi.FontStyle.Regular;
            advances = new AdvanceMap(this);
        }

        /// <summary>Character code to glyph index. GDI+ draws text by characters, so a glyph's index is its
        /// character's code.</summary>
        public IDictionary<int, ushort> CharacterToGlyphMap => glyphMap;

        /// <summary>Advance of each glyph, in em units.</summary>
        public IDictionary<ushort, double> AdvanceWidths => advances;

        internal static readonly Gdi.StringFormat Format = MakeFormat();

        static Gdi.StringFormat MakeFormat()
        {
            Gdi.StringFormat format = (Gdi.StringFormat)Gdi.StringFormat.GenericTypographic.Clone();
            format.FormatFlags |= Gdi.StringFormatFlags.MeasureTrailingSpaces | Gdi.StringFormatFlags.NoWrap;
            return format;
        }

        class GlyphMap : Dictionary<int, ushort>, IDictionary<int, ushort>
        {
            bool IDictionary<int, ushort>.TryGetValue(int key, out ushort value)
            {
                value = (ushort)key;
                return key >= 0 && key <= ushort.MaxValue;
            }
        }

        class AdvanceMap : Dictionary<ushort, double>, IDictionary<ushort, double>
        {
            readonly GlyphTypeface face;
            public AdvanceMap(GlyphTypeface face) { this.face = face; }

            double IDictionary<ushort, double>.this[ushort key]
            {
                get
                {
                    double advance;
                    if (!TryGetValue(key, out advance))
                    {
                        using (Gdi.Bitmap bitmap = new Gdi.Bitmap(1, 1))
                        using (Gdi.Graphics graphics = Gdi.Graphics.FromImage(bitmap))
                        using (Gdi.Font font = new Gdi.Font(face.Family, DesignSize, face.Style, Gdi.GraphicsUnit.Pixel))
                        {
                            graphics.PageUnit = Gdi.GraphicsUnit.Pixel;
                            advance = graphics.MeasureString(((char)key).ToString(), font, Gdi.PointF.Empty, Format).Width / DesignSize;
                        }
                        this[key] = advance;
                    }
                    return advance;
                }
                set { this[key] = value; }
            }
        }
    }
}
