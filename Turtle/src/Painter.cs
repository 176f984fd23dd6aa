/*
 * Keeps the drawing state in private fields behind virtual properties, so a backend can override a
 * property to react to changes while the base still stores the value. Curves are flattened to
 * points and sent to DrawPolyLine, which splits dashed styles and ends in DrawLine. Paths are
 * flattened and cut into separate polylines at each MoveTo or Close. Rectangles, triangles and
 * gradients end in FillPath. The T variants apply Transform to the points first, or while
 * flattening in the case of paths. Pictures go through Blit or are set pixel by pixel.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Turtle
{
    /// <summary>
    /// Base of every painter (screen, OpenGL, PDF). It keeps the drawing state and draws the
    /// curves, polylines, paths and text through the few primitives a backend must provide:
    /// DrawLine, FillPath, pixels and pictures. Coordinates are pixels, y up; the *T methods
    /// apply Transform first.
    /// </summary>
    public abstract partial class Painter : IDisposable
    {
        /// <summary>The dash array a Custom line style starts with: 9 on, 3 off.</summary>
        public static readonly double[] DefaultLineStyleDashes = { 9, 3 };

        /// <summary>
        /// Field defaults: colour 0, opacity 1, line width 0, continuous lines, solid fill,
        /// even-odd fill and identity transforms.
        /// </summary>
        private int color = 0;
        private double opacity = 1;
        private double linewidth = 0;
        private bool antigrain = false;
        /// <summary>
        /// Null means no clip, and the Clip getter then reports the whole surface.
        /// </summary>
        private Rectangle2i clip = null;
        private Picture pattern = null;
        private Hatch hatch = Hatch.Cross;
        /// <summary>
        /// This field shares the static default array until LineStyleDashes is set, so writing into
        /// the returned array changes the default for every painter.
        /// </summary>
        private double[] linestyledashes = DefaultLineStyleDashes;
        private LineStyle linestyle = LineStyle.Continuous;
        private FillStyle fillstyle = FillStyle.Solid;
        private EndCap endcaps = EndCap.Flat;
        private LineJoin linejoin = LineJoin.Bevel;
        private Transform2 transform = Transform2.Identity;
        private Transform2 patterntransform = Transform2.Identity;
        private FillMode fillmode = FillMode.EvenOdd;
        private string font = null;

        /// <summary>Buffer the curve clippers write visible pieces to (Clipper.ClipCircle ...).</summary>
        protected double[] clipbuffer = new double[1000];

        /// <summary>Filled regions brighten from left to right where the backend supports it.</summary>
        public bool SimpleGradient = false;

        /// <summary>Flattening tolerance in pixels for curves drawn by the base class.</summary>
        protected double FlattenTolerance = 0.25;

        #region Attributes
        public virtual string Info
        {
            // Reports the concrete painter's type name unless a backend overrides it.
            get { return GetType().Name; }
        }

        public virtual int Color { get { return color; } set { color = value; } }
        public virtual double Opacity { get { return opacity; } set { opacity = value; } }
        public virtual double LineWidth { get { return linewidth; } set { linewidth = value; } }
        public virtual bool AntiGrain { get { return antigrain; } set { antigrain = value; } }

        /// <summary>The clip box; with no clip set it reads as the whole surface.</summary>
        public virtual Rectangle2i Clip
        {
            // A new full-surface rectangle is built on every read, so it follows Width and Height.
            get { return clip ?? new Rectangle2i(0, 0, Width, Height); }
            // A value equal to Rectangle2i.Empty under == clears the clip.
            set { clip = value == Rectangle2i.Empty ? null : value; }
        }

        // A picture or hatch set is the fill from then on (the program sets FillStyle back itself).
        public virtual Picture Pattern { get { return pattern; } set { pattern = value; if (value != null) fillstyle = FillStyle.Pattern; } }
        /// <summary>
        /// A hatch always switches the fill style, while Pattern switches it only for a non-null
        /// picture.
        /// </summary>
        public virtual Hatch Hatch { get { return hatch; } set { hatch = value; fillstyle = FillStyle.Hatch; } }
        public virtual double[] LineStyleDashes { get { return linestyledashes; } set { linestyledashes = value; } }
        public virtual LineStyle LineStyle { get { return linestyle; } set { linestyle = value; } }
        public virtual FillStyle FillStyle { get { return fillstyle; } set { fillstyle = value; } }
        public virtual EndCap EndCaps { get { return endcaps; } set { endcaps = value; } }
        public virtual LineJoin LineJoin { get { return linejoin; } set { linejoin = value; } }
        /// <summary>
        /// Null is stored as the identity, so Transform is never null and the T methods can call
        /// Apply without a check.
        /// </summary>
        public virtual Transform2 Transform { get { return transform; } set { transform = value ?? Transform2.Identity; } }
        public virtual Transform2 PatternTransform { get { return patterntransform; } set { patterntransform = value ?? Transform2.Identity; } }
        public virtual FillMode FillMode { get { return fillmode; } set { fillmode = value; } }
        public virtual string Font { get { return font; } set { font = value; } }

        /// <summary>The dash array of the current line style, null for continuous lines.</summary>
        protected double[] CurrentDashes
        {
            get
            {
                // The fixed styles get a new array on each read, while Custom returns
                // LineStyleDashes itself. Lengths alternate on and off: DashDot is 9 on, 3 off, 3
                // on, 3 off.
                switch (LineStyle)
                {
                    case LineStyle.Dot: return new double[] { 3, 3 };
                    case LineStyle.Dash: return new double[] { 9, 3 };
                    case LineStyle.DashDot: return new double[] { 9, 3, 3, 3 };
                    case LineStyle.DashDotDot: return new double[] { 9, 3, 3, 3, 3, 3 };
                    case LineStyle.Custom: return LineStyleDashes;
                    default: return null;
                }
            }
        }
        #endregion

        #region Surface
        public abstract int Width { get; }
        public abstract int Height { get; }
        public abstract void SetPixel(int x, int y, int rgb);
        public abstract int GetPixel(int x, int y);
        public abstract void Clear(int rgb);

        /// <summary>96 pixels per inch unless the backend knows better.</summary>
        public virtual void MillimetersToPixels(double mmx, double mmy, out double pixx, out double pixy)
        {
            // 25.4 millimetres per inch, so 10 mm gives 10 / 25.4 * 96, about 37.8 pixels.
            pixx = mmx / 25.4 * 96.0;
            pixy = mmy / 25.4 * 96.0;
        }

        public virtual void Flush()
        {
        }

        public abstract void Dispose();
        #endregion

        #region Lines and curves
        public abstract void DrawLine(double x1, double y1, double x2, double y2);

        public virtual void DrawLineT(double x1, double y1, double x2, double y2)
        {
            Transform.Apply(x1, y1, out x1, out y1, true);
            Transform.Apply(x2, y2, out x2, out y2, true);
            DrawLine(x1, y1, x2, y2);
        }

        /// <summary>A transformed line shaded from rgb1 to rgb2; this base draws it in rgb1.</summary>
        public virtual void DrawLineT(double x1, double y1, double x2, double y2, int rgb1, int rgb2)
        {
            int old = Color;
            Color = rgb1;
            DrawLineT(x1, y1, x2, y2);
            Color = old;
        }

        /// <summary>xy holds x,y pairs; dashes run on along the whole line.</summary>
        public virtual void DrawPolyLine(bool close, params double[] xy)
        {
            // Fewer than two points (four numbers) draw nothing.
            if (xy == null || xy.Length < 4)
                return;
            double[] dashes = CurrentDashes;
            if (dashes != null)
            {
                List<List<double>> parts;
                // The line width, at least 1, and the close flag go to DashGenerator together with
                // the pattern, so no extra closing line is drawn after the dashed parts.
                DashGenerator.MakePoly(close, xy, Math.Max(1, LineWidth), dashes, out parts);
                foreach (List<double> part in parts)
                    for (int i = 0; i + 3 < part.Count; i += 2)
                        DrawLine(part[i], part[i + 1], part[i + 2], part[i + 3]);
                return;
            }
            // One DrawLine per pair of consecutive points: three points give two lines, and a
            // closed shape adds a third back to the first point.
            for (int i = 0; i + 3 < xy.Length; i += 2)
                DrawLine(xy[i], xy[i + 1], xy[i + 2], xy[i + 3]);
            if (close)
                DrawLine(xy[xy.Length - 2], xy[xy.Length - 1], xy[0], xy[1]);
        }

        public virtual void DrawPolyLineT(bool close, params double[] xy)
        {
            // A transformed copy is drawn and the caller's array is left unchanged; dashes are
            // then measured in pixels, after the transform.
            DrawPolyLine(close, TransformXY(Transform, xy));
        }

        protected static double[] TransformXY(Transform2 t, double[] xy)
        {
            double[] r = new double[xy.Length];
            // An odd trailing number is not read and stays 0 in the result.
            for (int i = 0; i + 1 < xy.Length; i += 2)
                t.Apply(xy[i], xy[i + 1], out r[i], out r[i + 1], true);
            return r;
        }

        private void DrawFlattened(Action<FlattenCallback> flatten, bool close)
        {
            List<double> pts = new List<double>();
            // The op is not looked at, so every flattened point joins one polyline.
            flatten(delegate(double x, double y, FlattenPathOp op) { pts.Add(x); pts.Add(y); });
            DrawPolyLine(close, pts.ToArray());
        }

        public virtual void DrawCircle(double cx, double cy, double radius)
        {
            DrawFlattened(cb =>
            {
                // The second arc ends where the first began, at (cx+radius, cy), so the circle is
                // stroked with close false.
                GeomUtil.FlattenArc(cx + radius, cy, cx - radius, cy, 1, true, FlattenTolerance, cb);
                GeomUtil.FlattenArc(cx - radius, cy, cx + radius, cy, 1, false, FlattenTolerance, cb);
            }, false);
        }

        public virtual void DrawArc(double x1, double y1, double x2, double y2, double bulge)
        {
            DrawFlattened(cb => GeomUtil.FlattenArc(x1, y1, x2, y2, bulge, true, FlattenTolerance, cb), false);
        }

        public virtual void DrawEllipse(double cx, double cy, double aradius, double bradius, double tilt)
        {
            DrawFlattened(cb => GeomUtil.FlattenEllipse(cx, cy, aradius, bradius, tilt, FlattenTolerance, true, cb), false);
        }

        public virtual void DrawEllipticArc(double cx, double cy, double aradius, double bradius, double tilt, double startangle, double sweepangle)
        {
            DrawFlattened(cb => GeomUtil.FlattenEllipticArc(cx, cy, aradius, bradius, tilt, startangle, sweepangle, FlattenTolerance, true, cb), false);
        }
        #endregion

        #region Paths
        /// <summary>Strokes each subpath as a polyline; a Close op closes it.</summary>
        public virtual void DrawPath(GFXPath path)
        {
            StrokeFlattened(cb => path.Flatten(FlattenTolerance, cb));
        }

        public virtual void DrawPathT(GFXPath path)
        {
            // Each node maps its flattened points through Transform, keeping the tolerance in
            // pixels.
            StrokeFlattened(cb => path.TransformFlatten(FlattenTolerance, Transform, cb));
        }

        private void StrokeFlattened(Action<FlattenCallback> flatten)
        {
            List<double> pts = new List<double>();
            flatten(delegate(double x, double y, FlattenPathOp op)
            {
                // A MoveTo ends the current run and draws it open, then starts a new run at its
                // point; a run with only one point is dropped.
                if (op == FlattenPathOp.MoveTo)
                {
                    if (pts.Count >= 4)
                        DrawPolyLine(false, pts.ToArray());
                    pts.Clear();
                    pts.Add(x);
                    pts.Add(y);
                }
                else if (op == FlattenPathOp.Close)
                {
                    // On Close the run is drawn closed, and the close point begins the next run,
                    // so a following LineTo continues from there.
                    if (pts.Count >= 4)
                        DrawPolyLine(true, pts.ToArray());
                    pts.Clear();
                    pts.Add(x);
                    pts.Add(y);
                }
                else
                {
                    pts.Add(x);
                    pts.Add(y);
                }
            });
            // Whatever is left after the last op, an open subpath, is drawn open.
            if (pts.Count >= 4)
                DrawPolyLine(false, pts.ToArray());
        }

        /// <summary>Fills the path in pixel coordinates by the current FillMode.</summary>
        public abstract void FillPath(GFXPath path);

        public virtual void FillPathT(GFXPath path)
        {
            // A copy keeps the caller's path in its own coordinates: AppendPath shares the nodes,
            // but Transform replaces them only in the copy's list.
            GFXPath p = new GFXPath();
            p.AppendPath(path);
            p.Transform(Transform);
            // A picture fill's pixels are units of the path's space, as the path is.
            Transform2 pt = PatternTransform;
            // The composed pattern transform lasts only for this FillPath; the original is put
            // back afterwards.
            PatternTransform = pt * Transform;
            FillPath(p);
            PatternTransform = pt;
        }

        protected static GFXPath RectanglePath(double x1, double y1, double x2, double y2)
        {
            GFXPath p = new GFXPath();
            p.MoveTo(x1, y1);
            p.LineTo(x2, y1);
            p.LineTo(x2, y2);
            p.LineTo(x1, y2);
            p.CloseSubPath();
            return p;
        }

        /// <summary>The corners are inclusive: x2 and y2 are filled too.</summary>
        public virtual void FillRectangle(double x1, double y1, double x2, double y2)
        {
            // Sorting accepts corners in any order, and +1 makes the far edges inclusive:
            // (2,2)-(4,4) becomes a path from 2 to 5, three pixels wide.
            GFXUtil.Sort(ref x1, ref x2);
            GFXUtil.Sort(ref y1, ref y2);
            FillPath(RectanglePath(x1, y1, x2 + 1, y2 + 1));
        }

        public virtual void FillRectangleT(double x1, double y1, double x2, double y2)
        {
            // Unlike FillRectangle there is no sort and no +1, because the corners are exact path
            // coordinates transformed with the path.
            FillPathT(RectanglePath(x1, y1, x2, y2));
        }

        /// <summary>Rows shade from y1color at y1 to y2color at y2.</summary>
        public virtual void FillGradientRectangle(double x1, double y1, double x2, double y2, int y1color, int y2color)
        {
            // When Sort reports true the colours are swapped along with the ends, so each colour
            // stays on its own edge.
            if (GFXUtil.Sort(ref y1, ref y2))
            {
                int t = y1color;
                y1color = y2color;
                y2color = t;
            }
            int old = Color;
            // One row per pixel of height, at least one. For y from 10 to 13.5, n is 4 and rows
            // are filled at 10 through 14. f steps 0, 0.25 up to 1, so the last row is exactly
            // y2color.
            int n = Math.Max(1, (int)Math.Ceiling(y2 - y1));
            for (int i = 0; i <= n; i++)
            {
                double f = (double)i / n;
                // Each channel is interpolated separately and truncated by the byte cast.
                Color = GFXUtil.EncodeRGB(
                    (byte)(GFXUtil.Red(y1color) + (GFXUtil.Red(y2color) - GFXUtil.Red(y1color)) * f),
                    (byte)(GFXUtil.Green(y1color) + (GFXUtil.Green(y2color) - GFXUtil.Green(y1color)) * f),
                    (byte)(GFXUtil.Blue(y1color) + (GFXUtil.Blue(y2color) - GFXUtil.Blue(y1color)) * f));
                FillRectangle(x1, y1 + i, x2, y1 + i);
            }
            Color = old;
        }

        public virtual void FillTriangle(double x1, double y1, double x2, double y2, double x3, double y3)
        {
            GFXPath p = new GFXPath();
            p.MoveTo(x1, y1);
            p.LineTo(x2, y2);
            p.LineTo(x3, y3);
            p.CloseSubPath();
            FillPath(p);
        }

        public virtual void FillTriangleT(double x1, double y1, double x2, double y2, double x3, double y3)
        {
            // Only the three corners are mapped; FillTriangle then fills in pixels.
            Transform.Apply(x1, y1, out x1, out y1, true);
            Transform.Apply(x2, y2, out x2, out y2, true);
            Transform.Apply(x3, y3, out x3, out y3, true);
            FillTriangle(x1, y1, x2, y2, x3, y3);
        }
        #endregion

        #region Compiled regions
        /// <summary>Draws a path made by CompileRegion: filled or outlined as it was compiled.</summary>
        public virtual void RenderCompiledRegion(CompiledGFXPath path)
        {
            // Draws from OriginalPath every time; this base keeps no other compiled form.
            if (path.Filled)
                FillPath(path.OriginalPath);
            else
                DrawPath(path.OriginalPath);
        }

        public virtual void RenderCompiledRegionT(CompiledGFXPath path)
        {
            if (path.Filled)
                FillPathT(path.OriginalPath);
            else
                DrawPathT(path.OriginalPath);
        }
        #endregion

        #region Pictures
        public abstract void DrawPicture(Picture p, double x, double y);

        /// <summary>
        /// Draws the picture into the box its corners are transformed to (scaled with the view); a
        /// turned or mirrored picture pixel by pixel, each taking the picture pixel it falls on.
        /// </summary>
        public virtual void DrawPictureT(Picture p, double x, double y)
        {
            Transform2 t = Transform;
            // Nonzero ay or bx, or a negative ax or by, sends the picture down the per-pixel path;
            // otherwise Blit stretches it.
            if (t.ay != 0 || t.bx != 0 || t.ax < 0 || t.by < 0)
            {
                SoftPicture sp = p.ToSoftPicture();
                Rectangle2 box = new Rectangle2();
                // The four mapped corners are boxed, so the scan covers only pixels the picture
                // can reach.
                foreach (double[] c in new[] { new[] { x, y }, new[] { x + p.Width, y }, new[] { x, y + p.Height }, new[] { x + p.Width, y + p.Height } })
                {
                    double cx, cy;
                    t.Apply(c[0], c[1], out cx, out cy, true);
                    box.Append(cx, cy);
                }
                Rectangle2i clip = Clip;
                // The scan is also cut to the clip box. Each pixel centre is mapped back into the
                // picture, so every covered device pixel takes exactly one picture pixel and none
                // is left empty.
                for (int j = (int)Math.Max(clip.YMin, Math.Floor(box.YMin)); j < Math.Min(clip.YMax, box.YMax); j++)
                    for (int i = (int)Math.Max(clip.XMin, Math.Floor(box.XMin)); i < Math.Min(clip.XMax, box.XMax); i++)
                    {
                        double u, v;
                        t.ApplyInverse(i + 0.5, j + 0.5, out u, out v, true);
                        if (u >= x && v >= y && u < x + p.Width && v < y + p.Height)
                            SetPixel(i, j, sp.GetPixel((int)(u - x), (int)(v - y)));
                    }
                return;
            }
            double x2, y2;
            Transform.Apply(x + p.Width, y + p.Height, out x2, out y2, true);
            Transform.Apply(x, y, out x, out y, true);
            // The destination is the rounded box between the two mapped corners, with Min and Abs
            // allowing either corner order; the whole picture is the source.
            Blit(p, (int)Math.Round(Math.Min(x, x2)), (int)Math.Round(Math.Min(y, y2)), (int)Math.Round(Math.Abs(x2 - x)), (int)Math.Round(Math.Abs(y2 - y)), 0, 0, p.Width, p.Height);
        }

        public abstract void Blit(Picture p, int dst_x, int dst_y, int dst_w, int dst_h, int src_x, int src_y, int src_w, int src_h);
        public abstract Picture CreatePictureFromSize(int width, int height);

        public virtual Picture CreatePictureFromStream(Stream str)
        {
            return CreatePictureFromSoftPicture(SoftPicture.FromStream(str));
        }

        public abstract Picture CreatePictureFromSoftPicture(SoftPicture img);

        public virtual Picture MakeCompatiblePicture(Picture p)
        {
            return CreatePictureFromSoftPicture(p.ToSoftPicture());
        }

        /// <summary>Copies the pixels of the box (x1,y1)-(x2,y2), inclusive, into pic.</summary>
        public virtual void CopyPicture(ref Picture pic, int x1, int y1, int x2, int y2)
        {
            GFXUtil.Sort(ref x1, ref x2);
            GFXUtil.Sort(ref y1, ref y2);
            // The box is inclusive: (0,0)-(2,1) copies 3 by 2 pixels.
            SoftPicture sp = new SoftPicture(x2 - x1 + 1, y2 - y1 + 1);
            for (int y = y1; y <= y2; y++)
                for (int x = x1; x <= x2; x++)
                    sp.SetPixel(x - x1, y - y1, GetPixel(x, y));
            // The old picture is disposed before the new one replaces it in pic, so the caller
            // must hold no other reference to it.
            if (pic != null)
                pic.Dispose();
            pic = CreatePictureFromSoftPicture(sp);
        }
        #endregion
    }
}
