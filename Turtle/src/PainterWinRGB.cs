/*
 * Rasterizes drawing calls into a PictureWinRGB in software. Every pixel written by lines, fills,
 * pictures and blits goes through SetPixel, which drops pixels outside the clip box or the picture
 * and blends by opacity, so those rules hold for all drawing. Solid and dashed lines both end in
 * SolidLine. Fills are clipped, flattened into integer polygons and scan converted into spans that
 * are colored solid, by hatch or by pattern.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Turtle
{
    /// <summary>
    /// The software painter: draws into a PictureWinRGB pixel by pixel. Thin lines are
    /// Bresenham lines, thick lines and fills go through FillPoly's scan converter, all clipped
    /// to the clip box. Opacity below 1 blends with the pixels already there.
    /// </summary>
    public class PainterWinRGB : Painter
    {
        private readonly PictureWinRGB pic;

        public PainterWinRGB(PictureWinRGB pic)
        {
            this.pic = pic;
        }

        public override int Width { get { return pic.Width; } }
        public override int Height { get { return pic.Height; } }

        public override void SetPixel(int x, int y, int rgb)
        {
            Rectangle2i c = Clip;
            if (x < c.XMin || y < c.YMin || x >= c.XMax || y >= c.YMax || x >= Width || y >= Height || x < 0 || y < 0)
                return;
            // Each channel moves from the old value toward the new one by the opacity. Red 200
            // painted with red 100 at opacity 0.25 gives 200 + (100 - 200) * 0.25 = 175. A
            // negative opacity counts as 0 and leaves the pixel unchanged.
            if (Opacity < 1)
            {
                int old = pic.GetPixel(x, y);
                double a = Math.Max(0, Opacity);
                rgb = GFXUtil.EncodeRGB(
                    (byte)(GFXUtil.Red(old) + (GFXUtil.Red(rgb) - GFXUtil.Red(old)) * a),
                    (byte)(GFXUtil.Green(old) + (GFXUtil.Green(rgb) - GFXUtil.Green(old)) * a),
                    (byte)(GFXUtil.Blue(old) + (GFXUtil.Blue(rgb) - GFXUtil.Blue(old)) * a));
            }
            pic.SetPixel(x, y, rgb);
        }

        public override int GetPixel(int x, int y)
        {
            return pic.GetPixel(x, y);
        }

        public override void Clear(int rgb)
        {
            // Writes the pixel array directly, so unlike the other calls it ignores the clip box
            // and opacity.
            int[] px = pic.Soft.Pixels;
            for (int i = 0; i < px.Length; i++)
                px[i] = rgb;
        }

        public override void DrawLine(double x1, double y1, double x2, double y2)
        {
            // A null dash array means a solid line. Otherwise each part is a run of x,y pairs
            // drawn as joined solid segments, and a part with fewer than two points draws nothing.
            double[] dashes = CurrentDashes;
            if (dashes == null)
            {
                SolidLine(x1, y1, x2, y2);
                return;
            }
            List<List<double>> parts;
            DashGenerator.MakeLine(x1, y1, x2, y2, Math.Max(1, LineWidth), dashes, out parts);
            foreach (List<double> part in parts)
                for (int i = 0; i + 3 < part.Count; i += 2)
                    SolidLine(part[i], part[i + 1], part[i + 2], part[i + 3]);
        }

        /// <summary>Dashed polylines are cut into dashes once, along their whole length.</summary>
        public override void DrawPolyLine(bool close, params double[] xy)
        {
            if (xy == null || xy.Length < 4)
                return;
            double[] dashes = CurrentDashes;
            if (dashes == null)
            {
                // Points are x,y pairs: with six values the loop draws segments 0-1 and 1-2, close
                // adds 2-0, and an odd trailing value is never read.
                for (int i = 0; i + 3 < xy.Length; i += 2)
                    SolidLine(xy[i], xy[i + 1], xy[i + 2], xy[i + 3]);
                if (close)
                    SolidLine(xy[xy.Length - 2], xy[xy.Length - 1], xy[0], xy[1]);
                return;
            }
            List<List<double>> parts;
            DashGenerator.MakePoly(close, xy, Math.Max(1, LineWidth), dashes, out parts);
            foreach (List<double> part in parts)
                for (int i = 0; i + 3 < part.Count; i += 2)
                    SolidLine(part[i], part[i + 1], part[i + 2], part[i + 3]);
        }

        private void SolidLine(double x1, double y1, double x2, double y2)
        {
            // Widths above 1.5 become a filled rectangle, and anything thinner is a one-pixel
            // Bresenham line.
            if (LineWidth > 1.5)
            {
                // A thick line is the rectangle around it, with square ends.
                double len = GeomUtil.Distance(x1, y1, x2, y2);
                if (len <= 0)
                    return;
                double h = LineWidth / 2;
                // n is the normal and e the direction, each scaled to half the width, and e is
                // zero for flat caps. For (0,0) to (10,0) at width 4 with square ends, h = 2, n =
                // (0,2), e = (2,0), and the corners are (-2,2), (12,2), (12,-2) and (-2,-2).
                double nx = -(y2 - y1) / len * h, ny = (x2 - x1) / len * h;
                double ex = EndCaps == EndCap.Flat ? 0 : (x2 - x1) / len * h, ey = EndCaps == EndCap.Flat ? 0 : (y2 - y1) / len * h;
                GFXPath p = new GFXPath();
                p.MoveTo(x1 + nx - ex, y1 + ny - ey);
                p.LineTo(x2 + nx + ex, y2 + ny + ey);
                p.LineTo(x2 - nx + ex, y2 - ny + ey);
                p.LineTo(x1 - nx - ex, y1 - ny - ey);
                p.CloseSubPath();
                FillSolid(p, false);
                return;
            }
            // Segments reaching far outside are cut to the clip box first, so the walk stays short.
            double t0 = 0, t1 = 1;
            Rectangle2i c = Clip;
            // The box is one pixel wider on each side than the clip. t0 and t1 come back as the
            // fractions of the segment that are kept, and the exact cut is left to SetPixel.
            if (!Clipper.ClipLine(x1, y1, x2, y2, c.XMin - 1, c.YMin - 1, c.XMax + 1, c.YMax + 1, ref t0, ref t1))
                return;
            int ix1 = GFXUtil.RealToInt(x1 + (x2 - x1) * t0), iy1 = GFXUtil.RealToInt(y1 + (y2 - y1) * t0);
            int ix2 = GFXUtil.RealToInt(x1 + (x2 - x1) * t1), iy2 = GFXUtil.RealToInt(y1 + (y2 - y1) * t1);
            // Integer Bresenham: dy is kept negative and err tracks the offset from the ideal
            // line. Each step moves in x, in y or in both, and both endpoints are plotted; the
            // loop stops only on landing exactly on the second one.
            int dx = Math.Abs(ix2 - ix1), dy = -Math.Abs(iy2 - iy1);
            int sx = ix1 < ix2 ? 1 : -1, sy = iy1 < iy2 ? 1 : -1;
            int err = dx + dy;
            while (true)
            {
                SetPixel(ix1, iy1, Color);
                if (ix1 == ix2 && iy1 == iy2)
                    break;
                int e2 = 2 * err;
                if (e2 >= dy) { err += dy; ix1 += sx; }
                if (e2 <= dx) { err += dx; iy1 += sy; }
            }
        }

        public override void FillPath(GFXPath path)
        {
            FillSolid(path, FillMode == FillMode.EvenOdd);
        }

        private void FillSolid(GFXPath path, bool evenodd)
        {
            Rectangle2i c = Clip;
            GFXPath clipped;
            if (!Clipper.ClipPath(path, c.XMin, c.YMin, c.XMax, c.YMax, out clipped))
                return;
            List<List<Point>> polys = new List<List<Point>>();
            List<Point> contour = null;
            // Points are rounded to pixels. A new contour starts at each MoveTo, or at the first
            // point if the path does not begin with one, and a point equal to the previous one is
            // skipped.
            clipped.Flatten(FlattenTolerance, delegate(double x, double y, FlattenPathOp op)
            {
                Point pt = new Point(GFXUtil.RealToInt(x), GFXUtil.RealToInt(y));
                if (op == FlattenPathOp.MoveTo || contour == null)
                {
                    contour = new List<Point>();
                    polys.Add(contour);
                }
                if (contour.Count == 0 || contour[contour.Count - 1] != pt)
                    contour.Add(pt);
            });
            int rgb = Color;
            FillStyle style = FillStyle;
            Hatch hatch = Hatch;
            // The pattern is used only when it is set; with FillStyle.Pattern and no pattern,
            // spans fall through to the plain color.
            SoftPicture pattern = style == FillStyle.Pattern && Pattern != null ? Pattern.ToSoftPicture() : null;
            Transform2 pt = PatternTransform;
            // Each covered row span runs from x1 to x2 with both ends included. evenodd is true
            // only for FillMode.EvenOdd, and thick lines pass false.
            FillPoly.ScanConvert(polys, delegate(int x1, int y, int x2)
            {
                for (int x = x1; x <= x2; x++)
                {
                    if (pattern != null)
                    {
                        double px, py;
                        pt.ApplyInverse(x, y, out px, out py, true);
                        // Each pixel is mapped back through the inverse pattern transform and
                        // wrapped into the tile. C#'s % keeps the sign, so a negative result gets
                        // the tile size added: for a pattern of width 8, px = -3 gives -3 and then
                        // 5.
                        int ix = (int)Math.Floor(px) % pattern.Width, iy = (int)Math.Floor(py) % pattern.Height;
                        SetPixel(x, y, pattern.GetPixel(ix < 0 ? ix + pattern.Width : ix, iy < 0 ? iy + pattern.Height : iy));
                    }
                    else if (style != FillStyle.Hatch || HatchHit(hatch, x, y))
                        SetPixel(x, y, rgb);
                }
            }, evenodd);
        }

        /// <summary>Whether the hatch paints pixel (x,y): lines 4 pixels apart, diagonals 8.</summary>
        private static bool HatchHit(Hatch hatch, int x, int y)
        {
            int mx = x & 7, my = y & 7;
            switch (hatch)
            {
                case Hatch.Horizontal: return (y & 3) == 2;
                case Hatch.Vertical: return (x & 3) == 2;
                case Hatch.ForwardDiagonal: return ((mx + my) & 7) == 0;
                case Hatch.BackwardDiagonal: return mx == my;
                case Hatch.Cross: return (y & 3) == 2 || (x & 3) == 2;
                case Hatch.DiagonalCross: return ((mx + my) & 7) == 0 || mx == my;
                // Any other hatch gives a checkerboard of 4 by 4 cells: x = 5, y = 1 falls in cell
                // (1,0), whose sum is odd, so it is not painted.
                default: return ((x >> 2) + (y >> 2)) % 2 == 0;
            }
        }

        public override void DrawPicture(Picture p, double x, double y)
        {
            SoftPicture sp = p.ToSoftPicture();
            // The picture is placed at the rounded position without scaling. Each pixel goes
            // through SetPixel, so it is clipped and blended.
            int ox = GFXUtil.RealToInt(x), oy = GFXUtil.RealToInt(y);
            for (int j = 0; j < sp.Height; j++)
                for (int i = 0; i < sp.Width; i++)
                    SetPixel(ox + i, oy + j, sp.GetPixel(i, j));
        }

        /// <summary>Copies the source box of p scaled onto the destination box, nearest pixel.</summary>
        public override void Blit(Picture p, int dst_x, int dst_y, int dst_w, int dst_h, int src_x, int src_y, int src_w, int src_h)
        {
            if (dst_w <= 0 || dst_h <= 0)
                return;
            SoftPicture sp = p.ToSoftPicture();
            for (int j = 0; j < dst_h; j++)
            {
                // Integer division picks the source pixel at or below the exact position. With
                // src_w 4 and dst_w 8, i = 0..7 reads columns 0,0,1,1,2,2,3,3 counted from src_x.
                // Source points outside the picture are skipped and leave their destination pixels
                // untouched.
                int sy = src_y + j * src_h / dst_h;
                for (int i = 0; i < dst_w; i++)
                {
                    int sx = src_x + i * src_w / dst_w;
                    if (sx >= 0 && sy >= 0 && sx < sp.Width && sy < sp.Height)
                        SetPixel(dst_x + i, dst_y + j, sp.GetPixel(sx, sy));
                }
            }
        }

        public override Picture CreatePictureFromSize(int width, int height)
        {
            return new PictureWinRGB(width, height);
        }

        public override Picture CreatePictureFromSoftPicture(SoftPicture img)
        {
            PictureWinRGB p = new PictureWinRGB(img.Width, img.Height);
            // All of img's pixels are copied into the new picture's array, so that array must be
            // at least as long.
            Array.Copy(img.Pixels, p.Soft.Pixels, img.Pixels.Length);
            return p;
        }

        public override void Dispose()
        {
        }
    }
}
