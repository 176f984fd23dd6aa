/*
 * Builds flat parametric outlines for a CAD program. Each class holds a few editable distances
 * with fixed defaults, and its Generate override turns their current values into a list of
 * polylines and circles, in coordinates measured from the origin. Every class from Shape11 on is
 * nested inside Shape10, and each carries a ParametricID that pairs the "STANDARD" group with a
 * three-digit code. The properties only pass values through to fields and Generate reads the
 * fields on every call, so the whole protocol is to set properties and then call Generate. Apart
 * from Shape050 returning null when its count is below 1, no value is checked. Shape051 reuses
 * Shape050 by building one, copying its fields in and adding to its result.
 */
using System;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System.Collections.Generic;

namespace DORROTRA.ParamShape
{
    /// <summary>
    /// Rectangle a by b with all four corners chamfered, each cut c along x and d along y; the
    /// default fields give a 200 by 150 plate with 50 by 40 cuts.
    /// </summary>
    [ParametricID("STANDARD", "010")]
    public class Shape10 : ParametricShape
    {
        /// <summary>
        /// These are defaults only: the properties write straight into these fields, and Generate
        /// reads them again on every call, so later edits show up in the next outline.
        /// </summary>
        double a = 200, b = 150, c = 50, d = 40;

        /// <summary>
        /// The TypeConverter attribute is read through System.ComponentModel, for instance by a
        /// property grid, to show and parse the value with DistanceConverter; every distance
        /// property below repeats this pattern.
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
        public double A { get { return a; } set { a = value; } }
        [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
        public double B { get { return b; } set { b = value; } }
        [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
        public double C { get { return c; } set { c = value; } }
        [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
        public double D { get { return d; } set { d = value; } }

        /// <summary>
        /// Recomputes every vertex from the current fields on each call; no geometry is kept
        /// between calls.
        /// </summary>
        public override List<Entity> Generate()
        {
            // The outline snaps to a 4 by 4 grid: with defaults x = 0, 50, 150, 200 and y = 0, 40,
            // 110, 150. The cuts stay apart only while 2c <= a and 2d <= b; past that x2 falls
            // left of x1 (or y2 below y1) and the edges cross.
            double x0 = 0, x1 = c, x2 = a - c, x3 = a, y0 = 0, y1 = d, y2 = b - d, y3 = b;

            Poly2d poly = new Poly2d();

            // Vertices run counter-clockwise, starting at the left end of the bottom edge: bottom
            // edge, lower-right cut, right side, upper-right cut, top edge, upper-left cut, then
            // the left side.
            poly.Add(x1, y0);
            poly.Add(x2, y0);
            poly.Add(x3, y1);
            poly.Add(x3, y2);
            poly.Add(x2, y3);
            poly.Add(x1, y3);
            poly.Add(x0, y2);
            poly.Add(x0, y1);
            // Closing draws the last span from (x0, y1) back to (x1, y0), which is the lower-left
            // chamfer, so no vertex is needed for it.
            poly.Closed = true;

            // The single polyline is wrapped as an entity and returned in a list, the return form
            // the other Generate methods in this file also use.
            return StandardShapesUtil.EntityList(new EntityPoly(poly));
        }

        /// <summary>
        /// Rectangle a by b with only its two bottom corners chamfered (c along x, d along y), plus
        /// one round hole.
        /// </summary>
        [ParametricID("STANDARD", "011")]
        public class Shape11 : ParametricShape
        {
            double a = 200, b = 150, c = 50, d = 40;
            /// <summary>
            /// E and F place the hole centre and G is its diameter, halved where the circle is
            /// made; the defaults put a 40 wide hole at (100, 75), the middle of the 200 by 150
            /// plate.
            /// </summary>
            double e = 100, f = 75, g = 40;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double D { get { return d; } set { d = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double E { get { return e; } set { e = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double F { get { return f; } set { f = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double G { get { return g; } set { g = value; } }

            public override List<Entity> Generate()
            {
                Poly2d poly = new Poly2d();

                // There are six vertices: the bottom edge from (c, 0) to (a - c, 0), the
                // lower-right cut up to (a, d), the full right side, the top, and the left side
                // down to (0, d). Closing adds the lower-left cut back to (c, 0).
                poly.Add(c, 0);
                poly.Add(a - c, 0);
                poly.Add(a, d);
                poly.Add(a, b);
                poly.Add(0, b);
                poly.Add(0, d);
                poly.Closed = true;

                // The hole is a separate entity rather than part of the polyline, so the list
                // holds two entities, the outline first and then the hole.
                Circle2d circ = new Circle2d(e, f, g / 2);

                return StandardShapesUtil.EntityList(new EntityPoly(poly), new EntityCircle(circ));
            }
        }

        /// <summary>
        /// Rectangle a by b passed with c to StandardShapesUtil.RectangleEx. Shape14 and Shape15
        /// pass the same sizes; the only difference is the pair of flags, which are both true here.
        /// </summary>
        [ParametricID("STANDARD", "012")]
        public class Shape12 : ParametricShape
        {
            double a = 200, b = 150, c = 40;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }

            public override List<Entity> Generate()
            {
                return StandardShapesUtil.EntityList(
                    new EntityPoly(StandardShapesUtil.RectangleEx(0, 0, a, b, c, true, true)));
            }
        }

        /// <summary>
        /// The same RectangleEx outline as Shape12, with the same flags, plus one hole.
        /// </summary>
        [ParametricID("STANDARD", "013")]
        public class Shape13 : ParametricShape
        {
            double a = 200, b = 150, c = 40;
            /// <summary>
            /// D and E are the hole centre and F is its diameter; the defaults give a 40 wide hole
            /// at (100, 70).
            /// </summary>
            double d = 100, e = 70, f = 40;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double D { get { return d; } set { d = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double E { get { return e; } set { e = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double F { get { return f; } set { f = value; } }

            public override List<Entity> Generate()
            {
                return StandardShapesUtil.EntityList(
                    new EntityPoly(StandardShapesUtil.RectangleEx(0, 0, a, b, c, true, true)),
                    new EntityCircle(new Circle2d(d, e, f / 2)));
            }
        }

        /// <summary>
        /// RectangleEx with the flags false and true; everything else matches Shape12.
        /// </summary>
        [ParametricID("STANDARD", "014")]
        public class Shape14 : ParametricShape
        {
            double a = 200, b = 150, c = 40;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }

            public override List<Entity> Generate()
            {
                return StandardShapesUtil.EntityList(
                    new EntityPoly(StandardShapesUtil.RectangleEx(0, 0, a, b, c, false, true)));
            }
        }

        /// <summary>
        /// RectangleEx with both flags false; Shape16 and Shape17 start from this same outline and
        /// add an inner rectangle.
        /// </summary>
        [ParametricID("STANDARD", "015")]
        public class Shape15 : ParametricShape
        {
            double a = 200, b = 150, c = 40;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }

            public override List<Entity> Generate()
            {
                return StandardShapesUtil.EntityList(
                    new EntityPoly(StandardShapesUtil.RectangleEx(0, 0, a, b, c, false, false)));
            }
        }

        /// <summary>
        /// Shape15's outline with a rectangular cutout inside it.
        /// </summary>
        [ParametricID("STANDARD", "016")]
        public class Shape16 : ParametricShape
        {
            double a = 200, b = 150, c = 40;
            /// <summary>
            /// D and E are the cutout's lower-left corner, and F and G are its width and height;
            /// the defaults span (40, 40) to (160, 110), inside the 200 by 150 outline.
            /// </summary>
            double d = 40, e = 40, f = 120, g = 70;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double D { get { return d; } set { d = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double E { get { return e; } set { e = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double F { get { return f; } set { f = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double G { get { return g; } set { g = value; } }

            public override List<Entity> Generate()
            {
                // The cutout's far corner is the near corner plus the size, so F and G stay widths
                // rather than coordinates.
                return StandardShapesUtil.EntityList(
                    new EntityPoly(StandardShapesUtil.RectangleEx(0, 0, a, b, c, false, false)),
                    new EntityPoly(StandardShapesUtil.Rectangle(d, e, d + f, e + g)));
            }
        }

        /// <summary>
        /// Shape16 with the corners of the cutout rounded.
        /// </summary>
        [ParametricID("STANDARD", "017")]
        public class Shape17 : ParametricShape
        {
            double a = 200, b = 150, c = 40;
            /// <summary>
            /// H goes to RoundedRectangle as the rounding; the cutout keeps Shape16's placement,
            /// with its corner at (d, e) and a size of f by g.
            /// </summary>
            double d = 40, e = 40, f = 120, g = 70, h = 20;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double D { get { return d; } set { d = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double E { get { return e; } set { e = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double F { get { return f; } set { f = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double G { get { return g; } set { g = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double H { get { return h; } set { h = value; } }

            public override List<Entity> Generate()
            {
                return StandardShapesUtil.EntityList(
                    new EntityPoly(StandardShapesUtil.RectangleEx(0, 0, a, b, c, false, false)),
                    new EntityPoly(StandardShapesUtil.RoundedRectangle(d, e, d + f, e + g, h)));
            }
        }

        /// <summary>
        /// Rectangle with corner cuts
        /// </summary>
        [ParametricID("STANDARD", "018")]
        public class Shape18 : ParametricShape
        {
            /// <summary>
            /// C is the notch width along x and D is its height; the defaults give 30 by 30
            /// rectangular notches at the two bottom corners of a 200 by 150 plate.
            /// </summary>
            double a = 200, b = 150, c = 30, d = 30;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double D { get { return d; } set { d = value; } }

            public override List<Entity> Generate()
            {
                // ClosedPolyEnt reads the flat list as x, y pairs, here eight vertices. The path
                // runs along the bottom from (c, 0) to (a - c, 0), up the right notch to (a - c,
                // d), out to (a, d), round the top, and in through (0, d) to (c, d); closing drops
                // back to (c, 0).
                return StandardShapesUtil.EntityList(
                    StandardShapesUtil.ClosedPolyEnt(
                        c, 0, a - c, 0, a - c, d, a, d, a, b, 0, b, 0, d, c, d));
            }
        }

        /// <summary>
        /// Rectangle a by b with a c by d rectangular notch in each of its four corners.
        /// </summary>
        [ParametricID("STANDARD", "019")]
        public class Shape19 : ParametricShape
        {
            double a = 200, b = 150, c = 30, d = 30;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double D { get { return d; } set { d = value; } }

            public override List<Entity> Generate()
            {
                // This is the same grid as Shape10: with defaults x = 0, 30, 170, 200 and y = 0,
                // 30, 120, 150.
                double x0 = 0, x1 = c, x2 = a - c, x3 = a, y0 = 0, y1 = d, y2 = b - d, y3 = b;

                // There are twelve vertices, three per corner. At the lower right the path goes
                // (x2, y0), (x2, y1), (x3, y1), and it continues the same way round the other
                // corners counter-clockwise.
                return StandardShapesUtil.EntityList(
                    StandardShapesUtil.ClosedPolyEnt(x1, y0, x2, y0, x2, y1, x3, y1, x3, y2, x2, y2, x2, y3, x1, y3, x1, y2, x0, y2, x0, y1, x1, y1));
            }
        }

        /// <summary>
        /// Rectangle a by b with one rectangular notch, c wide and d deep, in its upper-right
        /// corner, which leaves an L shape.
        /// </summary>
        [ParametricID("STANDARD", "020")]
        public class Shape20 : ParametricShape
        {
            double a = 200, b = 150, c = 130, d = 70;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double D { get { return d; } set { d = value; } }

            public override List<Entity> Generate()
            {
                // The defaults trace (0, 0), (200, 0), (200, 80), (70, 80), (70, 150), (0, 150).
                // The right side stops d below the top, and the top edge stops c short of the
                // right.
                return StandardShapesUtil.EntityList(
                    StandardShapesUtil.ClosedPolyEnt(0, 0, a, 0, a, b - d, a - c, b - d, a - c, b, 0, b));
            }
        }

        /// <summary>
        /// Triangle whose bottom edge is a long and starts at x = b, with its third corner on the y
        /// axis at height c.
        /// </summary>
        [ParametricID("STANDARD", "021")]
        public class Shape21 : ParametricShape
        {
            double a = 200, b = 50, c = 130;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }

            public override List<Entity> Generate()
            {
                // The defaults give corners (50, 0), (250, 0) and (0, 130); with b = 0 the left
                // side becomes vertical and the points match Shape23's right triangle.
                return StandardShapesUtil.EntityList(
                    StandardShapesUtil.ClosedPolyEnt(b, 0, b + a, 0, 0, c));
            }
        }

        /// <summary>
        /// Triangle
        /// </summary>
        [ParametricID("STANDARD", "022")]
        public class Shape22 : ParametricShape
        {
            double a = 200, b = 150;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }

            public override List<Entity> Generate()
            {
                // The base is a long on the x axis and the apex sits centred over it at (a / 2,
                // b), so the two sloping sides are always equal.
                return StandardShapesUtil.EntityList(StandardShapesUtil.ClosedPolyEnt(0, 0, a, 0, a / 2, b));
            }
        }

        /// <summary>
        /// Right triangle
        /// </summary>
        [ParametricID("STANDARD", "023")]
        public class Shape23 : ParametricShape
        {
            double a = 140, b = 200;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }

            public override List<Entity> Generate()
            {
                // The right angle is at the origin, with A along x and B along y; the defaults
                // make the vertical leg the longer one, 200 against 140.
                return StandardShapesUtil.EntityList(
                    StandardShapesUtil.ClosedPolyEnt(0, 0, a, 0, 0, b));
            }
        }

        /// <summary>
        /// Triangle with a base of a and its apex at (c, b), so C slides the apex sideways. c = 0
        /// gives Shape23's right triangle, c = a / 2 gives Shape22's even one, and c outside 0 to a
        /// makes the apex overhang the base.
        /// </summary>
        [ParametricID("STANDARD", "024")]
        public class Shape24 : ParametricShape
        {
            double a = 140, b = 200, c = 30;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }

            public override List<Entity> Generate()
            {
                return StandardShapesUtil.EntityList(
                    StandardShapesUtil.ClosedPolyEnt(0, 0, a, 0, c, b));
            }
        }

        /// <summary>
        /// Shape22's triangle put through Offset; only the offset outline is returned, not the
        /// triangle it came from.
        /// </summary>
        [ParametricID("STANDARD", "025")]
        public class Shape25 : ParametricShape
        {
            double a = 200, b = 100, c = 20;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }

            public override List<Entity> Generate()
            {
                // Offset gets c as its distance and OffsetGapType.Round as its gap type; with
                // defaults that is 20 around a triangle 200 wide and 100 high.
                Poly2d poly =
                    StandardShapesUtil.ClosedPoly(0, 0, a, 0, a / 2, b).Offset(c, OffsetGapType.Round, 0);

                return StandardShapesUtil.EntityList(
                    new EntityPoly(poly));
            }
        }

        /// <summary>
        /// Shape24's triangle, with its apex at (c, b), put through the same Offset call as Shape25
        /// but with distance d.
        /// </summary>
        [ParametricID("STANDARD", "026")]
        public class Shape26 : ParametricShape
        {
            double a = 200, b = 100, c = 50, d = 20;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double D { get { return d; } set { d = value; } }

            public override List<Entity> Generate()
            {
                Poly2d poly =
                    StandardShapesUtil.ClosedPoly(0, 0, a, 0, c, b).Offset(d, OffsetGapType.Round, 0);

                return StandardShapesUtil.EntityList(
                    new EntityPoly(poly));
            }
        }

        /// <summary>
        /// Triangle with a base of a and its apex at (-b, c), so B is how far the apex leans left
        /// of the origin, plus one hole.
        /// </summary>
        [ParametricID("STANDARD", "027")]
        public class Shape27 : ParametricShape
        {
            double a = 200, b = 50, c = 130, d = 25, e = 50, f = 50;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double D { get { return d; } set { d = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double E { get { return e; } set { e = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double F { get { return f; } set { f = value; } }

            public override List<Entity> Generate()
            {
                // With defaults the apex is at (-50, 130) and the hole is 50 wide at (25, 50); D
                // and E are the hole centre and F is its diameter.
                return StandardShapesUtil.EntityList(
                    StandardShapesUtil.ClosedPolyEnt(0, 0, a, 0, -b, c),
                    new EntityCircle(new Circle2d(d, e, f / 2)));
            }
        }

        /// <summary>
        /// Shape22's even triangle with a hole on its centre line.
        /// </summary>
        [ParametricID("STANDARD", "028")]
        public class Shape28 : ParametricShape
        {
            double a = 200, b = 150, c = 50, d = 50;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double D { get { return d; } set { d = value; } }

            public override List<Entity> Generate()
            {
                // The hole's x is fixed at a / 2, so only its height C and diameter D are free;
                // the defaults put a 50 wide hole at (100, 50).
                return StandardShapesUtil.EntityList(
                    StandardShapesUtil.ClosedPolyEnt(0, 0, a, 0, a / 2, b),
                    new EntityCircle(new Circle2d(a / 2, c, d / 2)));
            }
        }

        /// <summary>
        /// Shape23's right triangle with a hole at (c, d) whose diameter is E.
        /// </summary>
        [ParametricID("STANDARD", "029")]
        public class Shape29 : ParametricShape
        {
            double a = 140, b = 200, c = 50, d = 50, e = 50;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double D { get { return d; } set { d = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double E { get { return e; } set { e = value; } }

            public override List<Entity> Generate()
            {
                return StandardShapesUtil.EntityList(
                    StandardShapesUtil.ClosedPolyEnt(0, 0, a, 0, 0, b),
                    new EntityCircle(new Circle2d(c, d, e / 2)));
            }
        }

        /// <summary>
        /// Shape24's triangle, with its apex at (c, b), plus a hole.
        /// </summary>
        [ParametricID("STANDARD", "030")]
        public class Shape30 : ParametricShape
        {
            double a = 140, b = 200, c = 30, d = 50, e = 60, f = 60;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double D { get { return d; } set { d = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double E { get { return e; } set { e = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double F { get { return f; } set { f = value; } }

            public override List<Entity> Generate()
            {
                // The hole centre takes its x from E and its y from D, the reverse of the D, E
                // order in Shape13 and Shape29. The defaults give (60, 50) with diameter F = 60.
                return StandardShapesUtil.EntityList(
                    StandardShapesUtil.ClosedPolyEnt(0, 0, a, 0, c, b),
                    new EntityCircle(new Circle2d(e, d, f / 2)));
            }
        }

        /// <summary>
        /// Rectangle a by b with its top-right corner cut off by a straight slant.
        /// </summary>
        [ParametricID("STANDARD", "031")]
        public class Shape31 : ParametricShape
        {
            double a = 200, b = 150, c = 60, d = 70;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double D { get { return d; } set { d = value; } }

            public override List<Entity> Generate()
            {
                // The slant runs from (a, d) on the right side to (c, b) on the top edge. D is
                // measured up from the bottom and C across from the left; the defaults give (200,
                // 70) to (60, 150).
                return StandardShapesUtil.EntityList(
                    StandardShapesUtil.ClosedPolyEnt(0, 0, a, 0, a, d, c, b, 0, b));
            }
        }

        /// <summary>
        /// Shape31's outline with the lower-left corner replaced by a concave quarter circle of
        /// radius e.
        /// </summary>
        [ParametricID("STANDARD", "032")]
        public class Shape32 : ParametricShape
        {
            double a = 200, b = 150, c = 60, d = 70, e = 40;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double D { get { return d; } set { d = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double E { get { return e; } set { e = value; } }

            public override List<Entity> Generate()
            {
                // The point list starts at (a, 0) and ends at (0, b) with no vertex at the origin,
                // because the arc appended next supplies that corner.
                Poly2d poly = StandardShapesUtil.ClosedPoly(a, 0, a, d, c, b, 0, b);

                // The arc is centred on the origin and runs clockwise from (0, e) on the left side
                // to (e, 0) on the bottom. With e = 40 it passes (28.3, 28.3), inside the plate,
                // so it scoops the corner out rather than rounding it outward; the outline then
                // joins (e, 0) back to (a, 0) to finish the bottom edge.
                poly.Add(Arc2d.CreateCSE(Point2d.Origo, new Point2d(0, e), new Point2d(e, 0), Direction.Clockwise));

                return StandardShapesUtil.EntityList(new EntityPoly(poly));
            }
        }

        /// <summary>
        /// Shape31's slanted top-right corner plus a straight chamfer, f along each axis, at the
        /// lower-left corner.
        /// </summary>
        [ParametricID("STANDARD", "033")]
        public class Shape33 : ParametricShape
        {
            double a = 200, b = 150, c = 60, d = 70, e = 40, f = 50;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double D { get { return d; } set { d = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double E { get { return e; } set { e = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double F { get { return f; } set { f = value; } }

            public override List<Entity> Generate()
            {
                // The outline starts at (f, 0) and ends at (0, f), so closing draws the lower-left
                // chamfer; the defaults cut it from (0, 50) to (50, 0).
                return StandardShapesUtil.EntityList(
                    StandardShapesUtil.ClosedPolyEnt(f, 0, a, 0, a, d, c, b, 0, b, 0, f));
            }
        }

        /// <summary>
        /// Rectangle a by b with a c by d notch at the top right whose inner corner is rounded with
        /// radius e, plus Shape32's concave quarter circle at the origin, here with radius f.
        /// </summary>
        [ParametricID("STANDARD", "034")]
        public class Shape34 : ParametricShape
        {
            double a = 200, b = 150, c = 60, d = 70, e = 40, f = 50;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double D { get { return d; } set { d = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double E { get { return e; } set { e = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double F { get { return f; } set { f = value; } }

            public override List<Entity> Generate()
            {
                // (x, y) is the notch's inner corner (a - c, b - d) moved e right and e up, which
                // puts the round's centre e away from both notch edges. With defaults the corner
                // is (140, 80) and the centre (180, 120). The round fits only while e <= c and e
                // <= d.
                double x = a - c + e, y = b - d + e;
                Poly2d poly = new Poly2d();

                // The right side runs up to the notch floor at (a, b - d), and the floor then
                // continues straight to the arc's start at (x, y - e).
                poly.Add(a, 0);
                poly.Add(a, b - d);
                // The arc runs clockwise about (x, y) from (x, y - e) to (x - e, y), with defaults
                // from (180, 80) to (140, 120). It leaves the floor horizontally and meets the
                // notch wall vertically, so both joins are smooth.
                poly.Add(Arc2d.CreateCSE(new Point2d(x, y), new Point2d(x, y - e), new Point2d(x - e, y), Direction.Clockwise));
                // The notch wall rises from the arc's end to the top edge at (a - c, b).
                poly.Add(a - c, b);
                poly.Add(0, b);
                // This is the same corner arc as Shape32, with radius f: clockwise about the
                // origin from (0, f) to (f, 0).
                poly.Add(Arc2d.CreateCSE(Point2d.Origo, new Point2d(0, f), new Point2d(f, 0), Direction.Clockwise));
                // Closing runs from (f, 0) back to the first vertex (a, 0), which gives the bottom
                // edge.
                poly.Closed = true;

                return StandardShapesUtil.EntityList(new EntityPoly(poly));
            }
        }

        /// <summary>
        /// Rectangle a by b with a c by d notch at the top right whose inner corner is chamfered e
        /// along x and f along y, plus a lower-left chamfer of g along x and h along y.
        /// </summary>
        [ParametricID("STANDARD", "035")]
        public class Shape35 : ParametricShape
        {
            double a = 200, b = 150, c = 110, d = 50, e = 40, f = 20, g = 50, h = 30;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double D { get { return d; } set { d = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double E { get { return e; } set { e = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double F { get { return f; } set { f = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double G { get { return g; } set { g = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double H { get { return h; } set { h = value; } }

            public override List<Entity> Generate()
            {
                // The defaults trace (50, 0), (200, 0), (200, 100), (130, 100), (90, 120), (90,
                // 150), (0, 150), (0, 30). The notch chamfer joins (a - c + e, b - d) on the floor
                // to (a - c, b - d + f) on the wall, and closing from (0, h) to (g, 0) makes the
                // lower-left cut.
                return StandardShapesUtil.EntityList(
                    StandardShapesUtil.ClosedPolyEnt(g, 0, a, 0, a, b - d, a - c + e, b - d, a - c, b - d + f, a - c, b, 0, b, 0, h));
            }
        }

        /// <summary>
        /// Four-sided outline: a bottom edge of a, a slant from (a, 0) up to (c, b - d), a vertical
        /// step up to the top at (c, b), and then across to (0, b).
        /// </summary>
        [ParametricID("STANDARD", "036")]
        public class Shape36 : ParametricShape
        {
            double a = 200, b = 150, c = 100, d = 70;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double D { get { return d; } set { d = value; } }

            public override List<Entity> Generate()
            {
                // With defaults the slant runs from (200, 0) to (100, 80) and the step rises to
                // (100, 150). With d = 0 the step shrinks to nothing and the points match
                // Shape37's, with (c, b) repeated.
                return StandardShapesUtil.EntityList(
                    StandardShapesUtil.ClosedPolyEnt(0, 0, a, 0, c, b - d, c, b, 0, b));
            }
        }

        /// <summary>
        /// Trapezoid with a bottom of a and a top of c, both starting at x = 0, so the left side is
        /// vertical and the right side slopes; the defaults give 200 at the bottom, 100 at the top
        /// and a height of 150.
        /// </summary>
        [ParametricID("STANDARD", "037")]
        public class Shape37 : ParametricShape
        {
            double a = 200, b = 150, c = 100;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }

            public override List<Entity> Generate()
            {
                return StandardShapesUtil.EntityList(
                    StandardShapesUtil.ClosedPolyEnt(0, 0, a, 0, c, b, 0, b));
            }
        }

        /// <summary>
        /// Trapezoid with a bottom edge a long from the origin and a top edge d long starting at x
        /// = c; the defaults put the top from (30, 150) to (130, 150).
        /// </summary>
        [ParametricID("STANDARD", "038")]
        public class Shape038 : ParametricShape
        {
            double a = 200, b = 150, c = 30, d = 100;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double D { get { return d; } set { d = value; } }

            public override List<Entity> Generate()
            {
                return StandardShapesUtil.EntityList(
                    StandardShapesUtil.ClosedPolyEnt(0, 0, a, 0, d + c, b, c, b));
            }
        }

        /// <summary>
        /// Triangle whose top corner is rounded, with a hole at the centre of that rounding.
        /// </summary>
        [ParametricID("STANDARD", "039")]
        public class Shape039 : ParametricShape
        {
            double a = 200, b = 150, c = 40, d = 60;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double D { get { return d; } set { d = value; } }

            public override List<Entity> Generate()
            {
                // FilletPoly rounds the tip with radius d about (d, b), met by the sides from (a, 0)
                // and from the origin (straight up x = 0); the closed result is a triangle with a
                // rounded tip.
                Poly2d poly = StandardShapesUtil.FilletPoly(new Point2d(a, 0), Point2d.Origo, new Point2d(d, b), d);
                // Closed makes the polyline join its end back to its start, which supplies the
                // span between the two base points handed to FilletPoly.
                poly.Closed = true;

                // The hole is centred on (d, b), the point given to FilletPoly, and C is used
                // directly as its radius rather than halved like the diameters elsewhere; the
                // defaults give a radius of 40 inside a rounding of radius 60.
                Circle2d circ = new Circle2d(d, b, c);

                return StandardShapesUtil.EntityList(
                    new EntityPoly(poly), new EntityCircle(circ));
            }
        }

        /// <summary>
        /// Shape039 with the tip point moved over the middle of the base to (a / 2, b), so the
        /// rounded triangle is symmetric.
        /// </summary>
        [ParametricID("STANDARD", "040")]
        public class Shape040 : ParametricShape
        {
            double a = 200, b = 160, c = 40, d = 60;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double D { get { return d; } set { d = value; } }

            public override List<Entity> Generate()
            {
                Poly2d poly = StandardShapesUtil.FilletPoly(new Point2d(a, 0), Point2d.Origo, new Point2d(a / 2, b), d);
                poly.Closed = true;

                // The radius is c again, not c / 2, and the circle is centred on the same point
                // FilletPoly rounds about.
                Circle2d circ = new Circle2d(a / 2, b, c);

                return StandardShapesUtil.EntityList(
                    new EntityPoly(poly), new EntityCircle(circ));
            }
        }

        /// <summary>
        /// Shape040's rounded triangle raised onto a rectangular base a wide and e high.
        /// </summary>
        [ParametricID("STANDARD", "041")]
        public class Shape041 : ParametricShape
        {
            double a = 200, b = 160, c = 40, d = 60, e = 50;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double D { get { return d; } set { d = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double E { get { return e; } set { e = value; } }

            public override List<Entity> Generate()
            {
                // The side feet are lifted to (a, e) and (0, e), so the tapered part starts e
                // above the bottom. With defaults the base is 200 by 50, the tip point is (100,
                // 160) and the rounding is 60.
                Poly2d poly = StandardShapesUtil.FilletPoly(new Point2d(a, e), new Point2d(0, e), new Point2d(a / 2, b), d);
                // These two points add the bottom of the base after the fillet points, and Closed
                // joins (a, 0) back to where the polyline began.
                poly.Add(0, 0);
                poly.Add(a, 0);
                poly.Closed = true;

                Circle2d circ = new Circle2d(a / 2, b, c);

                return StandardShapesUtil.EntityList(
                    new EntityPoly(poly), new EntityCircle(circ));
            }
        }

        /// <summary>
        /// Like Shape041, but the foot of the tapered part is f wide and centred on the base, which
        /// leaves a shoulder on each side.
        /// </summary>
        [ParametricID("STANDARD", "042")]
        public class Shape042 : ParametricShape
        {
            double a = 200, b = 160, c = 40, d = 60, e = 50, f = 160;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double D { get { return d; } set { d = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double E { get { return e; } set { e = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double F { get { return f; } set { f = value; } }

            public override List<Entity> Generate()
            {
                // g is the shoulder width on each side: (200 - 160) / 2 = 20 with defaults, so the
                // feet sit at (20, 50) and (180, 50). If f is larger than a, g turns negative and
                // the feet land outside the base.
                double g = (a - f) / 2;

                Poly2d poly = StandardShapesUtil.FilletPoly(new Point2d(a - g, e), new Point2d(g, e), new Point2d(a / 2, b), d);
                // (0, e) ends the left shoulder; the outline then goes down to (0, 0), across to
                // (a, 0) and up to (a, e), and closing joins (a, e) back to the polyline's first
                // point.
                poly.Add(0, e);
                poly.Add(0, 0);
                poly.Add(a, 0);
                poly.Add(a, e);
                poly.Closed = true;

                Circle2d circ = new Circle2d(a / 2, b, c);

                return StandardShapesUtil.EntityList(
                    new EntityPoly(poly), new EntityCircle(circ));
            }
        }

        /// <summary>
        /// Outline made of a bottom edge a long, an arc over the top and a left side, plus a hole.
        /// </summary>
        [ParametricID("STANDARD", "043")]
        public class Shape043 : ParametricShape
        {
            double a = 200, b = 200, c = 50;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }

            public override List<Entity> Generate()
            {
                Poly2d poly = new Poly2d();

                poly.Add(0, 0);
                poly.Add(a, 0);
                // Only the arc is added for the top, with end points (a, b) and (0, b). The right
                // side is the span from (a, 0) to (a, b), and closing from (0, b) back to (0, 0)
                // makes the left side.
                poly.Add(new Arc2d(a, b, 0, b, 1));
                poly.Closed = true;

                // The hole's centre (a / 2, b) is the midpoint of the line between the arc's end
                // points, and C is its radius, not its diameter.
                Circle2d circ = new Circle2d(a / 2, b, c);

                return StandardShapesUtil.EntityList(
                    new EntityPoly(poly), new EntityCircle(circ));
            }
        }

        /// <summary>
        /// Rectangle a by b with two of its edges bulged into arcs, plus a hole at the middle of
        /// each vertical side.
        /// </summary>
        [ParametricID("STANDARD", "044")]
        public class Shape044 : ParametricShape
        {
            double a = 200, b = 200, c = 100;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }

            public override List<Entity> Generate()
            {
                Extents2d extents = new Extents2d(0, 0, a, b);

                // Only the first polygon that ToRegion returns is used.
                Poly2d poly = extents.ToRegion()[0];
                // In the usual polyline sense, a bulge of 1 makes the span leaving that vertex a
                // half circle. Setting it on the second and fourth of the four vertices changes
                // two spans that share no corner.
                poly.Points[1].Bulge = 1;
                poly.Points[3].Bulge = 1;

                // The holes sit at (0, b / 2) and (a, b / 2), the midpoints of the vertical sides,
                // with diameter c; the defaults give holes 100 wide on a 200 by 200 block.
                return StandardShapesUtil.EntityList(
                    new EntityPoly(poly),
                    new EntityCircle(new Circle2d(0, b / 2, c / 2)),
                    new EntityCircle(new Circle2d(a, b / 2, c / 2)));
            }
        }

        /// <summary>
        /// Two circles centred on the origin with diameters a and b. Nothing forces a to be the
        /// larger, so swapping the values only swaps the order of the entities.
        /// </summary>
        [ParametricID("STANDARD", "045")]
        public class Shape045 : ParametricShape
        {
            double a = 200, b = 100;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }

            public override List<Entity> Generate()
            {
                return StandardShapesUtil.EntityList(
                    new EntityCircle(new Circle2d(0, 0, a / 2)),
                    new EntityCircle(new Circle2d(0, 0, b / 2)));
            }
        }

        /// <summary>
        /// Outline of two arcs whose chords are both a long, one with radius b and one with radius
        /// c, joined at their ends by straight spans.
        /// </summary>
        [ParametricID("STANDARD", "046")]
        public class Shape046 : ParametricShape
        {
            double a = 200, b = 460, c = 500;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }

            public override List<Entity> Generate()
            {
                // y0 is the vertical gap between the two chords, equal to the difference of the
                // radii; Math.Abs keeps it positive whichever radius is larger. With defaults |500
                // - 460| = 40, and with b equal to c the chords coincide.
                double y0 = Math.Abs(c - b);
                // The first arc goes from the origin to (a, 0) with radius b, counter-clockwise.
                // The second goes back from (a, y0) to (0, y0) with radius c, clockwise, so the
                // two run in opposite directions.
                Arc2d arc1 = Arc2d.CreateSER(Point2d.Origo, new Point2d(a, 0), b, Direction.CounterClockwise, false);
                Arc2d arc2 = Arc2d.CreateSER(new Point2d(a, y0), new Point2d(0, y0), c, Direction.Clockwise, false);

                Poly2d poly = new Poly2d();
                // Adding arc1 and then arc2 leaves a span from (a, 0) up to (a, y0) between them,
                // and Closed adds the span from (0, y0) down to the origin; both spans are y0
                // long.
                poly.Add(arc1);
                poly.Add(arc2);
                poly.Closed = true;

                return StandardShapesUtil.EntityList(new EntityPoly(poly));
            }
        }

        /// <summary>
        /// Ring sector: the area between radii a and b over an angle c, moved so that the inner
        /// arc's end on the x axis sits at the origin.
        /// </summary>
        [ParametricID("STANDARD", "047")]
        public class Shape047 : ParametricShape
        {
            double a = 200, b = 400;
            /// <summary>
            /// C is held in radians; the default is 30 degrees converted with MathHelper.ToRad, and
            /// the property names AngleConverter as its converter.
            /// </summary>
            double c = MathHelper.ToRad(30);

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(AngleConverter))]
            public double C { get { return c; } set { c = value; } }

            public override List<Entity> Generate()
            {
                // The inner arc, radius a, runs clockwise from angle c down to 0 and ends at (a,
                // 0). The outer arc, radius b, starts at (b, 0) and runs counter-clockwise back to
                // c. The straight span between them lies on the x axis, and Closed adds the span
                // between the two points at angle c.
                Arc2d arc1 = Arc2d.CreateCRAA(Point2d.Origo, a, c, 0, Direction.Clockwise);
                Arc2d arc2 = Arc2d.CreateCRAA(Point2d.Origo, b, 0, c, Direction.CounterClockwise);

                Poly2d poly = new Poly2d();
                poly.Add(arc1);
                poly.Add(arc2);
                poly.Closed = true;

                // Translating by -a moves (a, 0) to the origin; with defaults the straight span
                // then runs from (0, 0) to (200, 0).
                poly.Translate(-a, 0);

                return StandardShapesUtil.EntityList(new EntityPoly(poly));
            }
        }

        /// <summary>
        /// Arch-shaped outline 2c wide, with legs a high, a curved outer top and a curved opening
        /// between the legs.
        /// </summary>
        [ParametricID("STANDARD", "048")]
        public class Shape048 : ParametricShape
        {
            double a = 200, b = 70, c = 130;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }

            public override List<Entity> Generate()
            {
                // y0 is the leg width, c - b, and is used as an x value: 60 with defaults. Both
                // curved spans are centred on x = c: the inner one runs from c - b to c + b (60 to
                // 200) and the outer one from 2c back to 0 (260 to 0). b must stay below c, or y0
                // goes negative and the opening passes the left edge.
                double y0 = c - b;
                Poly2d poly = new Poly2d();
                poly.Add(0, 0);
                poly.Add(y0, 0);
                // The third argument is set only on the points that start the two curves: -1 here
                // for the inner curve to (y0 + 2b, a), and 1 at (2c, a) for the outer one. Read as
                // bulges in the usual polyline sense, both curves rise above y = a, because the
                // two spans run in opposite directions.
                poly.Add(y0, a, -1);
                // The explicit 0 makes the drop down the right side of the opening a straight span
                // to (c + b, 0).
                poly.Add(y0 + b * 2, a, 0);
                poly.Add(y0 + b * 2, 0);
                poly.Add(c * 2, 0);
                poly.Add(c * 2, a, 1);
                // Closing from (0, a) to (0, 0) draws the outer left side.
                poly.Add(0, a);
                poly.Closed = true;

                return StandardShapesUtil.EntityList(new EntityPoly(poly));
            }
        }

        /// <summary>
        /// Two nested arch outlines, both made by the Valve helper.
        /// </summary>
        [ParametricID("STANDARD", "049")]
        public class Shape049 : ParametricShape
        {
            double a = 150, b = 150, c = 70, d = 50;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double D { get { return d; } set { d = value; } }

            /// <summary>
            /// Builds an arch: a rectangle a wide and b high whose top edge is replaced by a
            /// counter-clockwise half circle from (a, b) over the top back to (0, b), centred on
            /// the top edge, then moved by (x, y). The parameters a and b shadow the fields of the
            /// same names.
            /// </summary>
            private Poly2d Valve(double x, double y, double a, double b)
            {
                // The point list ends at (a, b), where the arc starts, and the arc ends at (0, b),
                // the first point, so the closed outline has no extra straight span across the
                // top.
                Poly2d poly = StandardShapesUtil.ClosedPoly(
                    0, b, 0, 0, a, 0, a, b);
                poly.Add(Arc2d.CreateCSE(new Point2d(a / 2, b), new Point2d(a, b),
                    new Point2d(0, b), Direction.CounterClockwise));
                // The move comes after the arc is added, so the arc shifts with the points and the
                // arch lands with its lower-left corner at (x, y).
                poly.Translate(x, y);
                return poly;
            }

            public override List<Entity> Generate()
            {
                Poly2d poly1 = Valve(0, 0, a, b);
                // The inner arch is c wide and d high. It is placed at x = a / 2 - c / 2 so its
                // centre line matches the outer one, and at y = b - d so its straight sides end at
                // the same height b, which puts both half circles on the centre (a / 2, b). With
                // defaults the inner corner is (40, 100) and the arcs have radii 75 and 35 about
                // (75, 150).
                Poly2d poly2 = Valve(a / 2 - c / 2, b - d, c, d);

                return StandardShapesUtil.EntityList(
                    new EntityPoly(poly1), new EntityPoly(poly2));
            }
        }

        /// <summary>
        /// Flange: a centre circle of diameter a with n holes of diameter c spaced evenly on a
        /// pitch circle of diameter b.
        /// </summary>
        [ParametricID("STANDARD", "050")]
        public class Shape050 : ParametricShape
        {
            double a = 200, b = 150, c = 30;
            /// <summary>
            /// n counts the holes and has no type converter attribute; only values of 1 or more
            /// produce any geometry.
            /// </summary>
            int n = 8;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }
            public int N { get { return n; } set { n = value; } }

            public override List<Entity> Generate()
            {
                // For n below 1 no list is returned at all, not even the centre circle. Callers
                // get null, and Shape051 checks for it.
                if (n < 1)
                    return null;

                List<Entity> l = new List<Entity>();
                l.Add(new EntityCircle(0, 0, a / 2));
                // step splits the full turn into n equal angles in radians; with defaults that is
                // 2π / 8, or 45 degrees.
                double step = 2 * Math.PI / n, angle = 0;
                
                for (int i = 0; i < n; i++)
                {
                    // Each hole centre is taken at the current angle and a distance of b / 2 from
                    // the origin before the angle advances, so the first hole lies on the positive
                    // x axis, at (75, 0) with defaults.
                    Point2d p = Point2d.Origo.Polar(angle, b / 2);
                    angle += step;
                    // The hole radius is c / 2, 15 with defaults. The list holds the centre circle
                    // first, then the holes in order of increasing angle.
                    l.Add(new EntityCircle(p.x, p.y, c / 2));
                }

                return l;
            }
        }

        /// <summary>
        /// Shape050's flange with an extra centre hole of diameter d.
        /// </summary>
        [ParametricID("STANDARD", "051")]
        public class Shape051 : ParametricShape
        {
            double a = 200, b = 150, c = 30, d = 100;
            int n = 8;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double D { get { return d; } set { d = value; } }
            public int N { get { return n; } set { n = value; } }

            public override List<Entity> Generate()
            {
                // A new Shape050 gets this object's a, b, c and n, so the two classes share one
                // drawing routine; D is not passed and is applied afterward.
                List<Entity> l = new Shape050() { A = a, B = b, C = c, N = n }.Generate();
                // When n < 1, l is null and is returned as null. Otherwise the centre hole goes
                // last in the list, with radius 50 by default.
                if (l != null)
                    l.Add(new EntityCircle(0, 0, d / 2));
                return l;
            }
        }

        /// <summary>
        /// C-shaped profile f wide: a slot c high cut into the left side, with a flange b thick
        /// below it, a flange a thick above it, and a back wall d thick on the right.
        /// </summary>
        [ParametricID("STANDARD", "052")]
        public class Shape052 : ParametricShape
        {
            double a = 35, b = 20, c = 100, d = 20, f = 50;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double D { get { return d; } set { d = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double F { get { return f; } set { f = value; } }

            public override List<Entity> Generate()
            {
                List<Entity> l = new List<Entity>();

                Poly2d poly = new Poly2d();
                // The defaults trace (0, 0), (50, 0), (50, 155), (0, 155), (0, 120), (30, 120),
                // (30, 20), (0, 20). The slot reaches f - d = 30 in, and closing drops from (0, b)
                // to the origin.
                poly.Add(0, 0);
                poly.Add(f, 0);
                poly.Add(f, a + b + c);
                poly.Add(0, a + b + c);
                poly.Add(0, b + c);
                poly.Add(f - d, b + c);
                poly.Add(f - d, b);
                poly.Add(0, b);
                poly.Closed = true;

                l.Add(new EntityPoly(poly));

                return l;
            }
        }

        /// <summary>
        /// Shape052 without the bottom flange: a top flange a thick and f wide above a leg d wide
        /// on the right that runs down to y = 0.
        /// </summary>
        [ParametricID("STANDARD", "053")]
        public class Shape053 : ParametricShape
        {
            double a = 35, c = 100, d = 20, f = 50;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double D { get { return d; } set { d = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double F { get { return f; } set { f = value; } }

            public override List<Entity> Generate()
            {
                List<Entity> l = new List<Entity>();

                Poly2d poly = new Poly2d();
                // The defaults trace (30, 0), (50, 0), (50, 135), (0, 135), (0, 100), (30, 100),
                // and closing runs down the inner side of the leg. d must be between 0 and f for
                // the leg to stay within the flange width.
                poly.Add(f - d, 0);
                poly.Add(f, 0);
                poly.Add(f, a + c);
                poly.Add(0, a + c);
                poly.Add(0, c);
                poly.Add(f - d, c);
                poly.Closed = true;

                l.Add(new EntityPoly(poly));

                return l;
            }
        }

        /// <summary>
        /// Link outline: a circle of radius e at the origin and one of radius d at (0, a), wrapped
        /// by tangent lines and arcs, with a hole of diameter c and one of diameter b at the same
        /// centres.
        /// </summary>
        [ParametricID("STANDARD", "054")]
        public class Shape054 : ParametricShape
        {
            double a = 85, b = 30, c = 10, d = 25, e = 15;

            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double A { get { return a; } set { a = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double B { get { return b; } set { b = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double C { get { return c; } set { c = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double D { get { return d; } set { d = value; } }
            [System.ComponentModel.TypeConverter(typeof(DistanceConverter))]
            public double E { get { return e; } set { e = value; } }

            public override List<Entity> Generate()
            {
                // The H circles shape the outline and the Full circles are the holes. With
                // defaults the outline radii are 15 and 25, the hole radii 5 and 15, and the
                // centres 85 apart.
                Circle2d circH1 = new Circle2d(0, 0, e), circFull1 = new Circle2d(0, 0, c * 0.5);
                Circle2d circH2 = new Circle2d(0, a, d), circFull2 = new Circle2d(0, a, b * 0.5);

                List<Entity> l = new List<Entity>();
                // The holes go into the list first, so they are returned even when no outline can
                // be made.
                l.Add(new EntityCircle(circFull1));
                l.Add(new EntityCircle(circFull2));

                Line2d[] lines = circH1.CommonTangents(circH2);
                // When no tangents are returned the list holds just the two holes; otherwise only
                // the first two tangents are used.
                if (lines.Length == 0)
                    return l;

                Line2d tan1 = lines[0], tan2 = lines[1];
                // Each tangent is turned so that it starts at its lower end and runs upward. This
                // makes Start and End refer to the same ends on both lines before they are
                // compared.
                if (tan1.Start.y > tan1.End.y) tan1.Reverse();
                if (tan2.Start.y > tan2.End.y) tan2.Reverse();
                // After the swap tan1 is the tangent whose start has the larger x, so the outline
                // always walks up one side and down the other in the same turning sense.
                if (tan1.Start.x < tan2.Start.x)
                    Calc.Swap(ref tan1, ref tan2);
                // tan2 now runs downward, so the path climbs tan1, crosses the top, descends tan2
                // and crosses the bottom, each piece starting where the last one ended.
                tan2.Reverse();

                Poly2d poly = new Poly2d();
                poly.Add(tan1);
                // The top arc runs counter-clockwise from the end of tan1 to the start of tan2
                // around (0, a); with tan1 on the right this sweeps over the top, away from the
                // lower circle.
                poly.Add(Arc2d.CreateCSE(new Point2d(0, a), tan1.End, tan2.Start, Direction.CounterClockwise));
                poly.Add(tan2);
                // This arc runs counter-clockwise about the origin from tan2's lower end round to
                // tan1's start, the point the polyline began at, so the loop meets itself.
                poly.Add(Arc2d.CreateCSE(new Point2d(0, 0), tan2.End, tan1.Start, Direction.CounterClockwise));

                l.Add(new EntityPoly(poly));

                return l;
            }
        }
    }
}
