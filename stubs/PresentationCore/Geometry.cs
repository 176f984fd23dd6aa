// Stand-in for WPF's PresentationCore on Mono: glyph runs and the path geometry of their outlines,
// taken from the system's fonts through System.Drawing (GDI+).
using System;
using System.Collections.Generic;
using System.Windows.Markup;
using Gdi = System.Drawing;

namespace System.Windows.Media
{
    public enum ToleranceType
    {
        Absolute,
        Relative
    }

    public class GlyphRun
    {
        readonly GlyphTypeface face;
        readonly double emSize;
        readonly IList<ushort> glyphs;
        readonly Point origin;
        readonly IList<double> advances;
        readonly IList<Point> offsets;

        public GlyphRun(GlyphTypeface glyphTypeface, int bidiLevel, bool isSideways, double renderingEmSize,
            IList<ushort> glyphIndices, Point baselineOrigin, IList<double> advanceWidths, IList<Point> glyphOffsets,
            IList<char> characters, string deviceFontName, IList<ushort> clusterMap, IList<bool> caretStops,
            XmlLanguage language)
        {
            face = glyphTypeface;
            emSize = renderingEmSize;
            glyphs = glyphIndices;
            origin = baselineOrigin;
            advances = advanceWidths;
            offsets = glyphOffsets;
        }

        /// <summary>The outlines of the glyphs, each placed on the baseline at the sum of the advances
        /// before it (plus its offset, if given), y growing downwards.</summary>
        public Geometry BuildGeometry()
        {
            PathGeometry geometry = new PathGeometry();
            double scale = emSize / GlyphTypeface.DesignSize;
            double ascent = GlyphTypeface.DesignSize * face.Family.GetCellAscent(face.Style) / face.Family.GetEmHeight(face.Style);
            double x = origin.X;
            for (int i = 0; i < glyphs.Count; i++)
            {
                double gx = x, gy = origin.Y;
                if (offsets != null)
                {
                    gx += offsets[i].X;
                    gy -= offsets[i].Y;
                }
                using (Gdi.Drawing2D.GraphicsPath path = new Gdi.Drawing2D.GraphicsPath())
                {
                    // The stub draws each glyph index as if it were a character code, by casting
                    // it to char, while WPF treats glyph indices as positions in the font's glyph
                    // table.
                    path.AddString(((char)glyphs[i]).ToString(), face.Family, (int)face.Style, GlyphTypeface.DesignSize,
                        new Gdi.PointF(0, 0), GlyphTypeface.Format);
                    if (path.PointCount > 0)
                    {
                        Gdi.PointF[] pts = path.PathPoints;
                        byte[] types = path.PathTypes;
                        Func<int, Point> at = k => new Point(gx + pts[k].X * scale, gy + (pts[k].Y - ascent) * scale);
                        PathFigure figure = null;
                        for (int k = 0; k < pts.Length; k++)
                        {
                            switch (types[k] & 0x07)
                            {
                                case 0:
                                    figure = new PathFigure { StartPoint = at(k) };
                                    geometry.Figures.Add(figure);
                                    break;
                                case 1:
                                    figure.Segments.Add(new LineSegment { Point = at(k) });
                                    break;
                                case 3:
                                    figure.Segments.Add(new BezierSegment { Point1 = at(k), Point2 = at(k + 1), Point3 = at(k + 2) });
                                    k += 2;
                                    break;
                            }
                        }
                    }
                }
                x += advances[i];
            }
            return geometry;
        }
    }

    public abstract class Geometry
    {
        /// <summary>The outline of the geometry. Glyph outlines of a font are already outlines (closed,
        /// not crossing each other), so the figures are handed back as they are.</summary>
        public PathGeometry GetOutlinedPathGeometry(double tolerance, ToleranceType type)
        {
            PathGeometry outline = new PathGeometry();
            foreach (PathFigure figure in ((PathGeometry)this).Figures)
                outline.Figures.Add(figure);
            return outline;
        }
    }

    public sealed class PathGeometry : Geometry
    {
        public PathFigureCollection Figures { get; } = new PathFigureCollection();
    }

    public sealed class PathFigure
    {
        public Point StartPoint { get; set; }
        public PathSegmentCollection Segments { get; } = new PathSegmentCollection();
    }

    public abstract class PathSegment
    {
    }

    public sealed class LineSegment : PathSegment
    {
        public Point Point { get; set; }
    }

    public sealed class BezierSegment : PathSegment
    {
        public Point Point1 { get; set; }
        public Point Point2 { get; set; }
        public Point Point3 { get; set; }
    }

    public sealed class QuadraticBezierSegment : PathSegment
    {
        public Point Point1 { get; set; }
        public Point Point2 { get; set; }
    }

    public sealed class PolyBezierSegment : PathSegment
    {
        public PointCollection Points { get; } = new PointCollection();
    }

    public sealed class PolyLineSegment : PathSegment
    {
        public PointCollection Points { get; } = new PointCollection();
    }

    /// <summary>
    /// The stub's PointCollection has no Add, so the Points of PolyBezierSegment and
    /// PolyLineSegment are always empty, unlike WPF's, which can be filled.
    /// </summary>
    public sealed class PointCollection
    {
        readonly List<Point> points = new List<Point>();
        public int Count => points.Count;
        public Point this[int index] => points[index];
    }

    public sealed class PathFigureCollection
    {
        readonly List<PathFigure> items = new List<PathFigure>();
        /// <summary>
        /// Add is internal in the stub, while WPF's PathFigureCollection.Add is public.
        /// </summary>
        internal void Add(PathFigure figure) { items.Add(figure); }
        public Enumerator GetEnumerator() => new Enumerator(items);

        public struct Enumerator : IDisposable
        {
            List<PathFigure>.Enumerator inner;
            internal Enumerator(List<PathFigure> items) { inner = items.GetEnumerator(); }
            public PathFigure Current => inner.Current;
            public bool MoveNext() => inner.MoveNext();
            public void Dispose() { }
        }
    }

    public sealed class PathSegmentCollection
    {
        readonly List<PathSegment> items = new List<PathSegment>();
        internal void Add(PathSegment segment) { items.Add(segment); }
        public Enumerator GetEnumerator() => new Enumerator(items);

        public struct Enumerator : IDisposable
        {
            List<PathSegment>.Enumerator inner;
            internal Enumerator(List<PathSegment> items) { inner = items.GetEnumerator(); }
            public PathSegment Current => inner.Current;
            public bool MoveNext() => inner.MoveNext();
            public void Dispose() { }
        }
    }
}
