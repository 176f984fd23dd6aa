/*
 * Adds the attribute snapshot helpers and the transformed curve calls to the painter. The curve
 * calls build a GFXPath in user coordinates and hand it to DrawPathT, so Transform is applied
 * while flattening. DrawMark draws point and snap markers in device pixels from DrawLine,
 * DrawPolyLine and the other untransformed calls, so the mark size never scales with the view.
 * GetTextBox and RGB are small conversions over GetTextBounds and GFXUtil.
 */
using System;
using System.IO;

namespace Turtle
{
    /// <summary>State helpers, marks and the transformed forms of the curve calls.</summary>
    public abstract partial class Painter
    {
        /// <summary>Free slot for the caller (the entity being drawn, for instance).</summary>
        public object Tag;

        /// <summary>
        /// The GraphicAttributes constructor reads this painter; Restore later hands the painter
        /// back to that object.
        /// </summary>
        public GraphicAttributes Save()
        {
            return new GraphicAttributes(this);
        }

        public void Restore(GraphicAttributes ga)
        {
            ga.Restore(this);
        }

        /// <summary>Back to the default attributes: black, opaque, thin, continuous, no transform, no clip.</summary>
        public void ResetAttributes()
        {
            GraphicAttributes.DefaultAttributes.Restore(this);
        }

        /// <summary>Puts t in front of the current transform, as a local transform.</summary>
        public void TransformBy(Transform2 t)
        {
            Transform = t * Transform;
        }

        public virtual Picture CreatePictureFromFile(string filename)
        {
            // The stream is disposed once the call returns, so CreatePictureFromStream must read
            // everything it needs first.
            using (FileStream fs = File.OpenRead(filename))
                return CreatePictureFromStream(fs);
        }

        public virtual void DrawArcT(double x1, double y1, double x2, double y2, double bulge)
        {
            // A one-command path, so DrawPathT flattens it under Transform to a tolerance measured
            // in pixels.
            GFXPath p = new GFXPath();
            p.MoveTo(x1, y1);
            p.ArcTo(x2, y2, bulge);
            DrawPathT(p);
        }

        public virtual void DrawCircleT(double cx, double cy, double radius)
        {
            GFXPath p = new GFXPath();
            // Two arcs of bulge 1 across the horizontal diameter, right to left and then back,
            // make the whole circle, the same way DrawCircle does.
            p.MoveTo(cx + radius, cy);
            p.ArcTo(cx - radius, cy, 1);
            p.ArcTo(cx + radius, cy, 1);
            p.CloseSubPath();
            DrawPathT(p);
        }

        public virtual void DrawEllipseT(double cx, double cy, double aradius, double bradius, double tilt)
        {
            DrawEllipticArcT(cx, cy, aradius, bradius, tilt, 0, 2 * Math.PI);
        }

        public virtual void DrawEllipticArcT(double cx, double cy, double aradius, double bradius, double tilt, double startangle, double sweepangle)
        {
            GFXPath p = new GFXPath();
            bool first = true;
            // The points are flattened in user units and mapped later, so the pixel tolerance is
            // divided by the mean scale: at determinant 16 (zoom 4), 0.25 becomes 0.0625. The
            // first point opens the path with MoveTo and the rest follow as LineTo.
            GeomUtil.FlattenEllipticArc(cx, cy, aradius, bradius, tilt, startangle, sweepangle, FlattenTolerance / Math.Sqrt(Math.Abs(Transform.Determinant)), true,
                delegate(double x, double y, FlattenPathOp op)
                {
                    if (first) p.MoveTo(x, y); else p.LineTo(x, y);
                    first = false;
                });
            DrawPathT(p);
        }

        public virtual void DrawRectangleT(double x1, double y1, double x2, double y2)
        {
            DrawPathT(RectanglePath(x1, y1, x2, y2));
        }

        /// <summary>A mark of the given pixel size centred on (x,y); flags combine.</summary>
        public virtual void DrawMark(double x, double y, MarkType mark, double size)
        {
            // h is half the size, so each shape spans size pixels. Each flag is tested on its own,
            // so combined flags overlay their shapes.
            double h = size / 2;
            if ((mark & MarkType.Pixel) != 0)
                SetPixel(GFXUtil.RealToInt(x), GFXUtil.RealToInt(y), Color);
            if ((mark & MarkType.LargeCross) != 0)
            {
                // LargeCross spans the whole surface and ignores size.
                DrawLine(0, y, Width, y);
                DrawLine(x, 0, x, Height);
            }
            if ((mark & MarkType.Cross) != 0)
            {
                DrawLine(x - h, y, x + h, y);
                DrawLine(x, y - h, x, y + h);
            }
            if ((mark & MarkType.DiagonalCross) != 0)
            {
                DrawLine(x - h, y - h, x + h, y + h);
                DrawLine(x - h, y + h, x + h, y - h);
            }
            if ((mark & MarkType.Slit) != 0)
                DrawLine(x, y - h, x, y + h);
            if ((mark & MarkType.Circle) != 0)
                DrawCircle(x, y, h);
            if ((mark & MarkType.Ellipsis) != 0)
                DrawEllipse(x, y, h, h / 2, 0);
            if ((mark & MarkType.Triangle) != 0)
                DrawPolyLine(true, x - h, y - h, x + h, y - h, x, y + h);
            if ((mark & MarkType.Diamond) != 0)
                DrawPolyLine(true, x - h, y, x, y - h, x + h, y, x, y + h);
            if ((mark & MarkType.Rectangle) != 0)
                DrawPolyLine(true, x - h, y - h, x + h, y - h, x + h, y + h, x - h, y + h);
            if ((mark & MarkType.FilledRectangle) != 0)
                FillRectangle(x - h, y - h, x + h, y + h);
            if ((mark & MarkType.Roof) != 0)
                DrawPolyLine(false, x - h, y, x, y + h, x + h, y);
            if ((mark & MarkType.Floor) != 0)
                DrawPolyLine(false, x - h, y, x, y - h, x + h, y);
            if ((mark & MarkType.Perpendicular) != 0)
            {
                DrawLine(x - h, y - h, x + h, y - h);
                DrawLine(x, y - h, x, y + h);
            }
            // the snap markers: endpoint, intersection, midpoint, ... of the point input
            if ((mark & (MarkType.SquareCorners | MarkType.SquareMidpoints)) != 0)
                DrawPolyLine(true, x - h, y - h, x + h, y - h, x + h, y + h, x - h, y + h);
            // SquareMidpoints also gets the square outline drawn just above, then adds a cross
            // through the centre.
            if ((mark & MarkType.SquareMidpoints) != 0)
            {
                DrawLine(x - h, y, x + h, y);
                DrawLine(x, y - h, x, y + h);
            }
            if ((mark & MarkType.LShapedCorners) != 0)
            {
                // q is half of h. Each corner gets an L whose two arms are q long, leaving the
                // middle of every side open. For example, size 8 gives h 4 and q 2, so the first L
                // runs (x-4,y-2), (x-4,y-4), (x-2,y-4).
                double q = h / 2;
                DrawPolyLine(false, x - h, y - q, x - h, y - h, x - q, y - h);
                DrawPolyLine(false, x + q, y - h, x + h, y - h, x + h, y - q);
                DrawPolyLine(false, x + h, y + q, x + h, y + h, x + q, y + h);
                DrawPolyLine(false, x - q, y + h, x - h, y + h, x - h, y + q);
            }
            if ((mark & MarkType.TriangleMidpoint) != 0)
                DrawPolyLine(true, x - h, y - h, x + h, y - h, x, y + h);
            if ((mark & MarkType.NSEWMidpoints) != 0)
            {
                // Four stubs from h/2 out to h, leaving the centre empty.
                DrawLine(x - h, y, x - h / 2, y);
                DrawLine(x + h / 2, y, x + h, y);
                DrawLine(x, y - h, x, y - h / 2);
                DrawLine(x, y + h / 2, x, y + h);
            }
            if ((mark & MarkType.DiamondMidpoint) != 0)
                DrawPolyLine(true, x - h, y, x, y - h, x + h, y, x, y + h);
            if ((mark & MarkType.Diagonals) != 0)
            {
                DrawLine(x - h, y - h, x + h, y + h);
                DrawLine(x - h, y + h, x + h, y - h);
            }
            // CrossCenter shares this circle with CircleCorners and then adds a cross of half the
            // size.
            if ((mark & (MarkType.CircleCorners | MarkType.CrossCenter)) != 0)
                DrawCircle(x, y, h);
            if ((mark & MarkType.CrossCenter) != 0)
            {
                DrawLine(x - h / 2, y, x + h / 2, y);
                DrawLine(x, y - h / 2, x, y + h / 2);
            }
            if ((mark & MarkType.HalfCircleWithCorner) != 0)
            {
                DrawArc(x - h, y, x + h, y, 1);
                DrawLine(x - h, y - h, x + h, y - h);
            }
            if ((mark & MarkType.WarningMark) != 0)
            {
                // A long stroke from y-h/2 to y+h and a short one from y-h to y-0.8h, with a gap
                // between them.
                DrawLine(x, y - h / 2, x, y + h);
                DrawLine(x, y - h, x, y - h * 0.8);
            }
            if ((mark & MarkType.Annulus) != 0)
            {
                DrawCircle(x, y, h);
                DrawCircle(x, y, h / 2);
            }
            if ((mark & MarkType.Star5) != 0)
                DrawStar(x, y, h, 5);
            if ((mark & MarkType.Star6) != 0)
                DrawStar(x, y, h, 6);
        }

        /// <summary>A star of n points around x, y: a line from each point to the next but one.</summary>
        void DrawStar(double x, double y, double r, int n)
        {
            for (int i = 0; i < n; i++)
            {
                double a1 = Math.PI / 2 + 2 * Math.PI * i / n, a2 = Math.PI / 2 + 2 * Math.PI * (i + 2) / n;
                DrawLine(x + r * Math.Cos(a1), y + r * Math.Sin(a1), x + r * Math.Cos(a2), y + r * Math.Sin(a2));
            }
        }

        /// <summary>The mark at the transformed point; its size stays in pixels.</summary>
        public virtual void DrawMarkT(double x, double y, MarkType mark, double size)
        {
            Transform.Apply(x, y, out x, out y, true);
            DrawMark(x, y, mark, size);
        }

        /// <summary>The axis-aligned box of the text: xmin, ymin, xmax, ymax.</summary>
        public virtual double[] GetTextBox(string txt, double x, double y, double size, double angle, TextAlign align)
        {
            // GetTextBounds returns four x,y pairs; growing a box over them gives the upright box
            // around rotated text.
            double[] b = GetTextBounds(txt, x, y, size, angle, align);
            Rectangle2 r = new Rectangle2();
            for (int i = 0; i < 8; i += 2)
                r.Append(b[i], b[i + 1]);
            return new double[] { r.XMin, r.YMin, r.XMax, r.YMax };
        }

        /// <summary>The colour of the given red, green and blue (0..255), as a 0xRRGGBB int.</summary>
        public static int RGB(int r, int g, int b)
        {
            // The byte cast keeps only the low 8 bits, so 256 becomes 0 and -1 becomes 255;
            // nothing is clamped.
            return GFXUtil.EncodeRGB((byte)r, (byte)g, (byte)b);
        }
    }
}
