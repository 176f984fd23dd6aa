/*
 * Converts SVG shape elements into SvgPathGeometry and draws them. SvgShape.Render pushes the
 * element onto the context, resolves stroke width and the fill and stroke paint servers, fills and
 * then strokes the same path, and pops the context. GetBoundingBox pushes the context the same
 * way, maps the path through the target's transform and measures its Box. Each subclass reads its
 * element's attributes through the context and builds a path: circles and ellipses from cubic
 * quarter arcs, rects with optional rounded corners, lines, polygons and path data strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using DALVEREX.Genamo;
using System.Globalization;

namespace DALVEREX.DORROTRA.DataExchange.SVG
{
    /// <summary>
    /// Base for shapes that draw only through the geometry returned by ToPath.
    /// </summary>
    public abstract class SvgShape : SvgObject
    {
        public SvgShape(XmlNode node, SvgDocument document, SvgObject parent)
            : base(node, document, parent)
        {
        }

        public override void Render(SvgTarget target, SvgContext context)
        {
            // Every Push is matched by the Pop at the end, and the style lookups between them
            // resolve against this element.
            context.Push(this, target, true);

            var strokeWidth = context.ResolveLength("stroke-width", 1.0, 1.0);
            // Fill defaults to black and stroke to none, the SVG initial values, and both use the
            // resolved stroke width.
            var paintFill = SvgPaintServer.Parse(context, context.ResolveString("fill", "black"), strokeWidth, target);
            var paintStroke = SvgPaintServer.Parse(context, context.ResolveString("stroke", "none"), strokeWidth, target);

            // One path serves both the fill and the stroke, and the fill is painted first so the
            // stroke lies on top.
            var pather = this.ToPath(context);
            paintFill.Fill(context, pather, target);
            paintStroke.Stroke(context, pather, target);

            context.Pop(target);
        }

        public override Extents2d GetBoundingBox(SvgContext context, SvgTarget target)
        {
            context.Push(this, target, false);
            // The path is mapped through target.Transform before Box is taken, so the extents are
            // in the target's coordinates.
            var result = ToPath(context).GetTransformed(target.Transform).Box;
            context.Pop(target);
            return result;
        }

        public abstract SvgPathGeometry ToPath(SvgContext context);
    }

    public class SvgShapeCircle : SvgShape
    {
        public SvgShapeCircle(XmlNode node, SvgDocument doc, SvgObject parent)
            : base(node, doc, parent)
        {
        }

        /// <summary>
        /// Builds the same four cubic quarter arcs as SvgPathGeometry.FromCircle with yscale 1,
        /// starting at (cx+r, cy) and closing there.
        /// </summary>
        public override SvgPathGeometry ToPath(SvgContext context)
        {
            SvgPathGeometry ret = new SvgPathGeometry();
            double cx = context.ResolveXCoord("cx", 0);
            double cy = context.ResolveYCoord("cy", 0);
            // The radius is resolved through the x-coordinate lookup, with a default of 0.
            double r = context.ResolveXCoord("r", 0);

            // "Approximation of a circle by cubic Bezier curves"

            double c = 0.551915024494 * r;

            ret.MoveTo(cx + r, cy);
            ret.CubicTo(cx + r, cy + c, cx + c, cy + r, cx, cy + r);
            ret.CubicTo(cx - c, cy + r, cx - r, cy + c, cx - r, cy);
            ret.CubicTo(cx - r, cy - c, cx - c, cy - r, cx, cy - r);
            ret.CubicTo(cx + c, cy - r, cx + r, cy - c, cx + r, cy);
            ret.Close();

            return ret;
        }
    }

    public class SvgShapeEllipse : SvgShape
    {
        public SvgShapeEllipse(XmlNode node, SvgDocument document, SvgObject parent)
            : base(node, document, parent)
        { }

        /// <summary>
        /// Passes the resolved center and radii to FromEllipse, which draws a circle of radius rx
        /// with y offsets scaled by ry/rx.
        /// </summary>
        public override SvgPathGeometry ToPath(SvgContext context)
        {
            double cx = context.ResolveXCoord("cx");
            double cy = context.ResolveYCoord("cy");
            double rx = context.ResolveXCoord("rx");
            double ry = context.ResolveYCoord("ry");

            return SvgPathGeometry.FromEllipse(cx, cy, rx, ry);
        }
    }

    public class SvgShapeLine : SvgShape
    {
        public SvgShapeLine(XmlNode node, SvgDocument document, SvgObject parent)
            : base(node, document, parent)
        {
        }

        /// <summary>
        /// Produces an open two-point path with no Close, from (x1, y1) to (x2, y2).
        /// </summary>
        public override SvgPathGeometry ToPath(SvgContext context)
        {
            SvgPathGeometry geom = new SvgPathGeometry();
            geom.MoveTo(context.ResolveXCoord("x1"), context.ResolveYCoord("y1"));
            geom.LineTo(context.ResolveXCoord("x2"), context.ResolveYCoord("y2"));

            return geom;
        }
    }

    public class SvgShapePath : SvgShape
    {
        public SvgShapePath(XmlNode node, SvgDocument document, SvgObject parent)
            : base(node, document, parent)
        {
        }

        public override SvgPathGeometry ToPath(SvgContext context)
        {
            try
            {
                // A missing "d" resolves to an empty string, which parses to a path with no
                // commands.
                return SvgPathGeometry.FromSVGString(context.ResolveString("d", ""));
            }
            catch (Exception)
            {
                throw;
            }
        }
    }

    public class SvgShapePolygon : SvgShape
    {

        /// <summary>
        /// Splits on spaces, line breaks, tabs, commas and semicolons and reads the numbers in
        /// pairs with the invariant culture, so "0,0 10,0 10,10" gives three points.
        /// </summary>
        private static List<Point2d> ParsePoints(string ptstr)
        {
            List<Point2d> points = new List<Point2d>();
            var ptparts = ptstr.Split(new char[] { ' ', '\n', '\r', ',', ';', '\t' },
                                      StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < ptparts.Length; i += 2)
            {
                double x = double.Parse(ptparts[i], System.Globalization.CultureInfo.InvariantCulture);
                double y = double.Parse(ptparts[i + 1], System.Globalization.CultureInfo.InvariantCulture);
                points.Add(new Point2d(x, y));
            }
            return points;
        }

        public SvgShapePolygon(XmlNode node, SvgDocument document, SvgObject parent)
            : base(node, document, parent)
        {
        }

        public override SvgPathGeometry ToPath(SvgContext context)
        {
            var ptstr = context.ResolveString("points", null);
            var points = ParsePoints(ptstr);
            SvgPathGeometry geom = new SvgPathGeometry();
            // Fewer than two points returns an empty path, so nothing is drawn or measured.
            if (points.Count < 2)
                return geom;

            geom.MoveTo(points[0]);
            for (int i = 1; i < points.Count; i++)
            {
                geom.LineTo(points[i]);
            }

            geom.Close();

            return geom;
        }
    }

    public class SvgShapeRect : SvgShape
    {
        public SvgShapeRect(XmlNode node, SvgDocument document, SvgObject parent)
            : base(node, document, parent)
        {
        }

        public override SvgPathGeometry ToPath(SvgContext context)
        {
            // NegativeInfinity marks an absent radius, so when only one of rx and ry is given it
            // is copied to the other, and when both are absent both become 0.
            double rx = context.ResolveXCoord("rx", double.NegativeInfinity);
            double ry = context.ResolveYCoord("ry", double.NegativeInfinity);
            if (rx == double.NegativeInfinity)
            {
                if (ry == double.NegativeInfinity)
                {
                    rx = 0.0;
                    ry = 0.0;
                }
                else
                {
                    rx = ry;
                }
            }
            else
            {
                if (ry == double.NegativeInfinity)
                {
                    ry = rx;
                }
            }

            double width = context.ResolveXCoord("width", 0.0);
            double height = context.ResolveYCoord("height", 0.0);

            // A corner radius cannot exceed half the side, so width 10 with rx 8 gives rx 5.
            if (rx > width / 2)
            {
                rx = width / 2;
            }

            if (ry > height / 2)
            {
                ry = height / 2;
            }

            double x = context.ResolveXCoord("x", 0.0);
            double y = context.ResolveYCoord("y", 0.0);

            // http://www.w3.org/TR/2008/PR-SVGTiny12-20081209/shapes.html#RectElement

            SvgPathGeometry geom = new SvgPathGeometry();
            // A radius below 1e-6 on either axis draws a plain four-corner rectangle.
            if (rx < 0.000001 || ry < 0.000001)
            {
                // No rounded corners
                geom.MoveTo(x, y);
                geom.LineTo(x + width, y);
                geom.LineTo(x + width, y + height);
                geom.LineTo(x, y + height);
                geom.Close();
            }
            else
            {
                // Draws clockwise in SVG's y-down axes from the left edge; each EllipseTo starts
                // at the last stored point, so every corner arc must directly follow the line or
                // move that ends where it begins.
                geom.MoveTo(x, y + ry);
                geom.EllipseTo(x + rx, y, rx, ry, 0, false, true);
                geom.LineTo(x + width - rx, y);
                geom.EllipseTo(x + width, y + ry, rx, ry, 0, false, true);
                geom.LineTo(x + width, y + height - ry);
                geom.EllipseTo(x + width - rx, y + height, rx, ry, 0, false, true);
                geom.LineTo(x + rx, y + height);
                geom.EllipseTo(x, y + height - ry, rx, ry, 0, false, true);
                geom.Close();
            }

            return geom;
        }
    }
}
