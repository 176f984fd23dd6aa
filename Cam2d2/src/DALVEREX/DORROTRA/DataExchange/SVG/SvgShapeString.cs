/*
 * Turns a text string into outline path geometry. ToPath takes the current text settings from the
 * context: font family, style, weight, size and baseline position. FindFont maps those settings to
 * a WPF GlyphTypeface. RenderContentString then lays the characters out as a GlyphRun, outlines
 * its geometry and copies each figure into an SvgPathGeometry as move, line, cubic and quadratic
 * commands. Null or whitespace-only text yields an empty path.
 */
using System;
using DALVEREX.Genamo;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using System.Globalization;

namespace DALVEREX.DORROTRA.DataExchange.SVG
{
    internal class SvgShapeString : SvgShape
    {
        /// <summary>
        /// Raw character content; may be null, in which case ToString returns an empty string.
        /// </summary>
        public string Text;
        public SvgShapeString(string text, System.Xml.XmlNode node, SvgDocument document, SvgObject parent) : base(node, document, parent)
        {
            Text = text;
        }
        public override string ToString()
        {
            return Text??"";
        }
        public override SvgPathGeometry ToPath(SvgContext context)
        {
            SvgPathGeometry path = new SvgPathGeometry();
            if (!string.IsNullOrWhiteSpace(Text))
            {
                // The text settings were placed in the context by the enclosing text element
                // before its children render.
                RenderContentString(context.TextData,Text, path);
            }
            return path;
        }
        void RenderContentString(SvgTextData data, string txt,SvgPathGeometry svggeom)
        {
            // Falls back to the fixed default typeface when the requested combination cannot be
            // resolved.
            GlyphTypeface font = FindFont(data.fontFamily, data.fontStyle, data.fontWeight);
            List<ushort> glyphindexes = new List<ushort>();
            List<double> advanceWidths = new List<double>();
            // Characters absent from the font's glyph map are skipped, which keeps the glyph index
            // and advance width lists the same length as the GlyphRun requires.
            foreach(char c in txt)
            {
                ushort glyphindex;
                if(font.CharacterToGlyphMap.TryGetValue(c,out glyphindex))
                {
                    glyphindexes.Add(glyphindex);
                    // Advance widths are in em units and are scaled to the font size; a width of
                    // 0.5 at emsize 16 gives 8.
                    advanceWidths.Add(font.AdvanceWidths[glyphindex] * data.emsize);
                }
            }
            Point pt = new Point(data.xpos, data.ypos);
            // The run starts at the baseline point, uses bidi level 0 and is not sideways; unused
            // per-glyph arrays are passed as null.
            GlyphRun run = new GlyphRun(font, 0, false, data.emsize,  glyphindexes,pt,advanceWidths,null,null,null,null,null,null);
            Geometry geom = run.BuildGeometry();
            // Outlining at a relative tolerance of 0.01 turns the glyph geometry into plain path
            // figures before segment conversion.
            foreach(PathFigure pf in geom.GetOutlinedPathGeometry(0.01,ToleranceType.Relative).Figures)
            {
                // Each figure starts a new subpath at its start point.
                svggeom.MoveTo(pf.StartPoint.X,pf.StartPoint.Y);
                foreach (PathSegment seg in pf.Segments)
                {
                    LineSegment lseg = seg as LineSegment;
                    if (lseg != null)
                    {
                        svggeom.LineTo(lseg.Point.X, lseg.Point.Y);
                    }
                    else
                    {
                        BezierSegment bseg = seg as BezierSegment;
                        if(bseg != null)
                        {
                            svggeom.CubicTo(bseg.Point1.X, bseg.Point1.Y, bseg.Point2.X, bseg.Point2.Y, bseg.Point3.X, bseg.Point3.Y);
                        }
                        else
                        {
                            QuadraticBezierSegment qseg = seg as QuadraticBezierSegment;
                            if(qseg != null)
                            {
                                svggeom.QuadricTo(qseg.Point1.X, qseg.Point1.Y, qseg.Point2.X, qseg.Point2.Y);
                            }
                            else
                            {
                                PolyBezierSegment pbseg = seg as PolyBezierSegment;
                                if (pbseg != null)
                                {
                                    PointCollection pts = pbseg.Points;
                                    // Points come in groups of three: two control points and an
                                    // end point. Six points therefore give two cubic segments.
                                    for (int i = 0; i < pts.Count; i += 3)
                                    {
                                        svggeom.CubicTo(pts[i].X, pts[i].Y, pts[i+1].X, pts[i+1].Y, pts[i + 2].X, pts[i + 2].Y);
                                    }
                                }
                                else
                                {
                                    PolyLineSegment plseg = seg as PolyLineSegment;
                                    if (plseg != null)
                                    {
                                        PointCollection pts = plseg.Points;
                                        for (int i = 0; i < pts.Count; ++i)
                                        {
                                            svggeom.LineTo(pts[i].X, pts[i].Y);
                                        }
                                    }
                                    else
                                    {
                                        // Any other segment type, such as an arc, aborts the
                                        // conversion with an exception.
                                        throw new Exception("unknown segment type: " + seg.GetType().UnderlyingSystemType.ToString());
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Fallback typeface, loaded once from a fixed font file path when the type initializes.
        /// </summary>
        static GlyphTypeface defaultGlyphTypeface = new GlyphTypeface(new System.Uri(@"C:/Windows/Fonts/Arial.ttf"));

        private static GlyphTypeface FindFont(string fontFamily, string fontStyle, string fontWeight)
        {
            FontFamily family = new FontFamily(GenericSVGFamilyToWindowsFamily(fontFamily));
            FontStyle winstyle;
            switch(fontStyle)
            {
                case "italic":
                    winstyle = FontStyles.Italic;
                    break;
                case "oblique":
                    winstyle = FontStyles.Oblique;
                    break;
                default:
                    winstyle = FontStyles.Normal;
                    break;
            }
            FontWeight winweight;
            switch(fontWeight)
            {
                case "normal":
                    winweight = FontWeights.Normal;
                    break;
                case "bold":
                    winweight = FontWeights.Bold;
                    break;
                case "extra_bold":
                    winweight = FontWeights.ExtraBold;
                    break;
                case "light":
                    winweight = FontWeights.Light;
                    break;
                default:
                    double weight;
                    // Numeric weights are parsed culture-invariantly and clamped to 1..1000, so
                    // "1500" becomes 1000 and "650" stays 650. Other unrecognized keywords fall
                    // back to normal weight.
                    if(double.TryParse(fontWeight,NumberStyles.Float,CultureInfo.InvariantCulture,out weight))
                    {
                        weight = Calc.Clamp(weight, 1, 1000);
                        winweight = FontWeight.FromOpenTypeWeight((int)weight);
                    }
                    else
                    {
                        winweight = FontWeights.Normal;
                    }
                    break;
            }
            Typeface face = new Typeface(family, winstyle, winweight, FontStretches.Normal);
            GlyphTypeface typeface;
            // Not every family, style and weight combination resolves to a glyph typeface; the
            // default covers that case.
            if (face.TryGetGlyphTypeface(out typeface))
            {
                return typeface;
            }
            else
            {
                return defaultGlyphTypeface;
            }
        }
        /// <summary>
        /// Matching is case-insensitive and ignores surrounding whitespace, and an empty family
        /// maps to Arial. Any other value, including a comma-separated family list, is returned
        /// unchanged as the family name.
        /// </summary>
        static string GenericSVGFamilyToWindowsFamily(string svgfamily)
        {
            switch(svgfamily.ToLowerInvariant().Trim())
            {
                case "":
                case "sans-serif":
                    return "Arial";
                case "serif":
                    return "Times New Roman";
                case "monospace":
                    return "Courier New";
                case "display":
                    return "Impact";
                case "handwriting":
                    return "Reenie Beanie";
                default:
                    return svgfamily;
            }
        }
    }
}
