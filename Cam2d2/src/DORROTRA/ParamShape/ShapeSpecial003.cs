/*
 * Generates a closed super ellipse centred on the origin, with semi-axis A along x, semi-axis B
 * along y and exponent C.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

namespace DORROTRA.ParamShape
{
    [ParametricID("SPECIAL", "003 - Super ellipse")]
    public class ShapeSpecial003 : ParametricShape
    {
        double a = 750;
        double b = 500;
        double c = 2.5;

        [TypeConverter(typeof(DistanceConverter))]
        public double A
        {
            get { return a; }
            set { a = value; }
        }
        [TypeConverter(typeof(DistanceConverter))]
        public double B
        {
            get { return b; }
            set { b = value; }
        }



        [TypeConverter(typeof(RealConverter))]
        public double C
        {
            get { return c; }
            set { c = value; }
        }

        public override List<Entity> Generate()
        {


            // Only the first quadrant is computed, because cos and sin are non-negative there,
            // which keeps Math.Pow with the fractional exponent 2 / C from returning NaN; the
            // curve runs from (A, 0) at t = 0 to (0, B) at t = π/2.
            var poly = Calc.Flatten(0, Math.PI / 2, 0.05d,
                t =>
                {
                    var x = a * Math.Pow(Math.Cos(t), 2 / c);
                    var y = b * Math.Pow(Math.Sin(t), 2 / c);
                    return new Point2d(x, y);
                });

            poly = poly.ArcFit(0.1);

            // Mirroring across the y axis and then appending the reversed quarter gives the upper
            // half, (-A, 0) to (0, B) to (A, 0); a reversed copy of that half, mirrored across the
            // x axis, then continues through (0, -B) back to (-A, 0).
            Poly2d mir = new Poly2d();
            mir.Add(poly, false);
            poly.Reverse();
            mir.Mirror(Point2d.Origo, new Point2d(0, 100));
            mir.Add(poly, false);
            poly = new Poly2d(mir);
            poly.Reverse();
            poly.Mirror(Point2d.Origo, new Point2d(100, 0));
            mir.Add(poly, false);
            mir.Closed = true;
            mir.Clean();
            var lst = new List<Entity>() {new EntityPoly(mir)};

            return lst;
        }
    }
}
