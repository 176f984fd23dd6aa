/*
 * Draws on a GDI+ Graphics, which is either created here from a picture or a control and disposed
 * with the painter, or lent by the caller. Every constructor ends in the private one, which
 * installs a matrix mapping painter y to Height - y, so lines, polygons and paths are issued in
 * painter coordinates and GDI+ flips them; picture drawing resets that matrix for a moment and
 * flips by hand. Pens and brushes are built from the current attributes for each call and disposed
 * right after it. The static helpers convert paths both ways and turn a Transform2 into a Matrix.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Turtle
{
    /// <summary>
    /// Painter drawing on a PictureGDIPlus through GDI+. Painter coordinates are y up, so the
    /// picture's rows are flipped: pixel row y is image row Height - 1 - y. Also holds the
    /// conversions between GFXPath and GDI+ paths that the other painters use for text.
    /// </summary>
    public class PainterGDIPlus : Painter
    {
        /// <summary>
        /// Set only when the painter was made from a picture whose image is a Bitmap; pixel access
        /// then goes straight to it, and it remains the picture's.
        /// </summary>
        private readonly Bitmap bitmap;
        private readonly Graphics gfx;
        private readonly bool ownsgfx;
        private readonly int width, height;

        public PainterGDIPlus(PictureGDIPlus pic)
            : this(Graphics.FromImage(pic.Image), true, pic.Width, pic.Height)
        {
            bitmap = pic.Image as Bitmap;
        }

        /// <summary>Paints on the caller's Graphics, which stays the caller's.</summary>
        public PainterGDIPlus(Graphics g)
            : this(g, false, (int)g.VisibleClipBounds.Width, (int)g.VisibleClipBounds.Height)
        {
        }

        /// <summary>Paints on the control's client area.</summary>
        public PainterGDIPlus(System.Windows.Forms.Control control)
            : this(control.CreateGraphics(), true, control.ClientSize.Width, control.ClientSize.Height)
        {
        }

        /// <summary>A painter on a one-pixel bitmap, for measuring text and fonts.</summary>
        public PainterGDIPlus(bool offscreen)
            : this(new PictureGDIPlus(1, 1))
        {
        }

        private PainterGDIPlus(Graphics g, bool ownsgfx, int width, int height)
        {
            gfx = g;
            this.ownsgfx = ownsgfx;
            this.width = width;
            this.height = height;
            // With height 100, painter y 0 lands on device y 100 and y 100 on device y 0, so a
            // unit square at y 0 fills row 99, the bottom row.
            gfx.Transform = new Matrix(1, 0, 0, -1, 0, height);
        }

        public static Matrix TransformToMatrix(Transform2 tm)
        {
            // The values go in Matrix order m11, m12, m21, m22, dx, dy, so a point maps to (x·ax +
            // y·bx + tx, x·ay + y·by + ty), narrowed to float.
            return new Matrix((float)tm.ax, (float)tm.ay, (float)tm.bx, (float)tm.by, (float)tm.tx, (float)tm.ty);
        }

        /// <summary>The GDI+ path as a GFXPath: lines, cubic Beziers, closed figures.</summary>
        public static GFXPath GetGFXPath(GraphicsPath gp)
        {
            GFXPath path = new GFXPath();
            if (gp.PointCount == 0)
                return path;
            PointF[] pts = gp.PathPoints;
            byte[] types = gp.PathTypes;
            for (int i = 0; i < pts.Length; i++)
            {
                // The mask leaves only the point type; the close flag is tested separately after
                // the segment is added.
                int t = types[i] & (int)PathPointType.PathTypeMask;
                if (t == (int)PathPointType.Start)
                    path.MoveTo(pts[i].X, pts[i].Y);
                else if (t == (int)PathPointType.Bezier3 && i + 2 < pts.Length)
                {
                    // A cubic segment uses this point and the next two as control and end points;
                    // when fewer than three points remain, the point is added as a line instead.
                    path.BezierTo(pts[i].X, pts[i].Y, pts[i + 1].X, pts[i + 1].Y, pts[i + 2].X, pts[i + 2].Y);
                    // Skips the two points just used, so the close flag below is read from the
                    // segment's end point.
                    i += 2;
                }
                else
                    path.LineTo(pts[i].X, pts[i].Y);
                if ((types[i] & (int)PathPointType.CloseSubpath) != 0)
                    path.CloseSubPath();
            }
            return path;
        }

        /// <summary>The GFXPath flattened into a GDI+ path.</summary>
        public static GraphicsPath GetGraphicsPath(GFXPath path)
        {
            GraphicsPath gp = new GraphicsPath();
            PointF last = PointF.Empty;
            bool open = false;
            // Curves are flattened with tolerance 0.25, and each step arrives as one op on one
            // point, so only straight lines reach GDI+.
            path.Flatten(0.25, delegate(double x, double y, FlattenPathOp op)
            {
                PointF p = new PointF((float)x, (float)y);
                if (op == FlattenPathOp.MoveTo)
                {
                    // A move starts a new figure, so the next line is not joined to the previous
                    // one.
                    gp.StartFigure();
                    open = false;
                }
                else
                {
                    // Each line runs from the previous op's point; a close op adds its own line
                    // before the figure is closed.
                    gp.AddLine(last, p);
                    open = true;
                    if (op == FlattenPathOp.Close)
                    {
                        gp.CloseFigure();
                        open = false;
                    }
                }
                last = p;
            });
            return gp;
        }

        System.Drawing.Color DrawColor
        {
            // Opacity is clamped to 0..1 and scaled to an alpha byte with truncation: opacity 0.5
            // and colour 0xFF0000 give alpha 127 and red 255; any bits of Color above the low 24
            // are dropped.
            get { return System.Drawing.Color.FromArgb((int)(Math.Max(0, Math.Min(1, Opacity)) * 255), System.Drawing.Color.FromArgb(Color & 0xFFFFFF)); }
        }

        public override int Width { get { return width; } }
        public override int Height { get { return height; } }

        public override Rectangle2i Clip
        {
            get { return base.Clip; }
            set
            {
                base.Clip = value;
                // The stored clip is read back and passed in painter coordinates; GDI+ puts a clip
                // rectangle through the world transform, so the flip applies to it too.
                Rectangle2i c = Clip;
                gfx.SetClip(new RectangleF(c.XMin, c.YMin, c.Width, c.Height));
            }
        }

        public override bool AntiGrain
        {
            get { return base.AntiGrain; }
            set
            {
                base.AntiGrain = value;
                gfx.SmoothingMode = value ? SmoothingMode.AntiAlias : SmoothingMode.None;
            }
        }

        public override void SetPixel(int x, int y, int rgb)
        {
            // Without a bitmap, a 1x1 rectangle is filled through the flip matrix and lands on row
            // Height - 1 - y, as the bitmap path does, with GDI+ clipping it; with a bitmap,
            // Bitmap.SetPixel throws outside the image, so out-of-range pixels are skipped. Either
            // way the alpha byte is forced to 255.
            if (bitmap == null)
            {
                using (Brush b = new SolidBrush(System.Drawing.Color.FromArgb(unchecked((int)0xFF000000) | rgb)))
                    gfx.FillRectangle(b, x, y, 1, 1);
            }
            else if (x >= 0 && y >= 0 && x < Width && y < Height)
                bitmap.SetPixel(x, Height - 1 - y, System.Drawing.Color.FromArgb(unchecked((int)0xFF000000) | rgb));
        }

        public override int GetPixel(int x, int y)
        {
            // Only a bitmap can be read back.
            if (bitmap == null)
                return 0;
            // x and y must lie inside the bitmap, since Bitmap.GetPixel throws otherwise; the
            // alpha byte is dropped from the result.
            return bitmap.GetPixel(x, Height - 1 - y).ToArgb() & 0xFFFFFF;
        }

        /// <summary>The colour everywhere; -1 clears to transparent (as the image dumper asks for it).</summary>
        public override void Clear(int rgb)
        {
            gfx.Clear(rgb == -1 ? System.Drawing.Color.Transparent : System.Drawing.Color.FromArgb(unchecked((int)0xFF000000) | rgb));
        }

        /// <summary>A pen of the current colour, width and dashes (GDI+ scales dashes by the width).</summary>
        private Pen CreatePen()
        {
            // Widths below 1, including 0, still give a one-pixel pen.
            Pen pen = new Pen(DrawColor, (float)Math.Max(1, LineWidth));
            double[] dashes = CurrentDashes;
            if (dashes != null)
                pen.DashPattern = Array.ConvertAll(dashes, d => (float)Math.Max(d, 0.01));
            return pen;
        }

        public override void DrawLine(double x1, double y1, double x2, double y2)
        {
            using (Pen pen = CreatePen())
                gfx.DrawLine(pen, (float)x1, (float)y1, (float)x2, (float)y2);
        }

        public override void DrawPolyLine(bool close, params double[] xy)
        {
            // Fewer than two points draw nothing; an odd trailing number is dropped, so seven
            // numbers give three points.
            if (xy == null || xy.Length < 4)
                return;
            PointF[] pts = new PointF[xy.Length / 2];
            for (int i = 0; i < pts.Length; i++)
                pts[i] = new PointF((float)xy[2 * i], (float)xy[2 * i + 1]);
            using (Pen pen = CreatePen())
            {
                if (close)
                    gfx.DrawPolygon(pen, pts);
                else
                    gfx.DrawLines(pen, pts);
            }
        }

        /// <summary>A solid, hatch or picture brush for the current fill style.</summary>
        private Brush CreateBrush()
        {
            if (FillStyle == FillStyle.Hatch)
            {
                HatchStyle hs;
                switch (Hatch)
                {
                    case Hatch.Horizontal: hs = HatchStyle.Horizontal; break;
                    case Hatch.Vertical: hs = HatchStyle.Vertical; break;
                    case Hatch.ForwardDiagonal: hs = HatchStyle.ForwardDiagonal; break;
                    case Hatch.BackwardDiagonal: hs = HatchStyle.BackwardDiagonal; break;
                    case Hatch.Cross: hs = HatchStyle.Cross; break;
                    case Hatch.DiagonalCross: hs = HatchStyle.DiagonalCross; break;
                    // Any other hatch value falls back to a checkerboard; hatches are drawn in the
                    // current colour over a transparent background.
                    default: hs = HatchStyle.LargeCheckerBoard; break;
                }
                return new HatchBrush(hs, DrawColor, System.Drawing.Color.Transparent);
            }
            // A pattern fill with no picture falls through to a solid brush.
            if (FillStyle == FillStyle.Pattern && Pattern != null)
            {
                PictureGDIPlus pp = Pattern as PictureGDIPlus ?? new PictureGDIPlus(Pattern.ToSoftPicture());
                TextureBrush tb = new TextureBrush(pp.Image, WrapMode.Tile);
                // The bitmap is stored top row first; mirrored so its bottom row sits at y = 0.
                Matrix m = new Matrix(1, 0, 0, -1, 0, pp.Height);
                // Appending makes the pattern transform act after the mirror.
                m.Multiply(TransformToMatrix(PatternTransform), MatrixOrder.Append);
                tb.Transform = m;
                return tb;
            }
            return new SolidBrush(DrawColor);
        }

        public override void FillPath(GFXPath path)
        {
            using (GraphicsPath gp = GetGraphicsPath(path))
            using (Brush b = CreateBrush())
            {
                // EvenOdd maps to Alternate; every other fill mode is drawn as nonzero winding.
                gp.FillMode = FillMode == FillMode.EvenOdd ? System.Drawing.Drawing2D.FillMode.Alternate : System.Drawing.Drawing2D.FillMode.Winding;
                gfx.FillPath(b, gp);
            }
        }

        public override void DrawPicture(Picture p, double x, double y)
        {
            // The position is truncated to whole pixels and the picture is copied at its own size,
            // without Transform.
            Blit(p, (int)x, (int)y, p.Width, p.Height, 0, 0, p.Width, p.Height);
        }

        /// <summary>The picture at (x,y), one unit per picture pixel, through the transform (turned, mirrored).</summary>
        public override void DrawPictureT(Picture p, double x, double y)
        {
            PictureGDIPlus gp = p as PictureGDIPlus ?? new PictureGDIPlus(p.ToSoftPicture());
            // The image's upper left, upper right and lower left corners, on the flipped rows.
            PointF[] pts = new PointF[3];
            // The corners are listed upper-left, upper-right, lower-left, the order DrawImage
            // takes for a parallelogram, so a turning or mirroring transform turns or mirrors the
            // image.
            double[] c = { x, y + p.Height, x + p.Width, y + p.Height, x, y };
            for (int i = 0; i < 3; i++)
            {
                double px, py;
                Transform.Apply(c[2 * i], c[2 * i + 1], out px, out py, true);
                // Flipped with Height rather than Height - 1 because these are edges, not rows,
                // matching the constructor's matrix: with an identity transform and Height 100, a
                // 10x5 picture at (0,0) gets the corners (0,95), (10,95) and (0,100).
                pts[i] = new PointF((float)px, (float)(Height - py));
            }
            GraphicsState st = gfx.Save();
            gfx.ResetTransform();
            gfx.DrawImage(gp.Image, pts);
            gfx.Restore(st);
            // Only a picture converted just above is disposed; the caller's picture is left alone.
            if (gp != p)
                gp.Dispose();
        }

        public override void Blit(Picture p, int dst_x, int dst_y, int dst_w, int dst_h, int src_x, int src_y, int src_w, int src_h)
        {
            PictureGDIPlus gp = p as PictureGDIPlus ?? new PictureGDIPlus(p.ToSoftPicture());
            // Drawn unflipped: both boxes are given bottom-up, the image is stored top-down.
            GraphicsState st = gfx.Save();
            gfx.ResetTransform();
            // Both rectangles turn from bottom-up to top-down rows: with Height 100, dst_y 10 and
            // dst_h 20, the image goes to device rows 70 to 90.
            gfx.DrawImage(gp.Image, new Rectangle(dst_x, Height - dst_y - dst_h, dst_w, dst_h),
                new Rectangle(src_x, p.Height - src_y - src_h, src_w, src_h), GraphicsUnit.Pixel);
            gfx.Restore(st);
            if (gp != p)
                gp.Dispose();
        }

        public override Picture CreatePictureFromSize(int width, int height)
        {
            return new PictureGDIPlus(width, height);
        }

        public override Picture CreatePictureFromSoftPicture(SoftPicture img)
        {
            return new PictureGDIPlus(img);
        }

        public override void Flush()
        {
            gfx.Flush();
        }

        public override void Dispose()
        {
            // A Graphics lent by the caller is left open for the caller to dispose.
            if (ownsgfx)
                gfx.Dispose();
        }
    }
}
