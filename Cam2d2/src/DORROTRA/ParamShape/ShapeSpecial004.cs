/*
 * Generates a closed curve like a super ellipse, but with separate exponents: C shapes the x term
 * and D the y term, so the quarter curve need not be symmetric about its diagonal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

namespace DORROTRA.ParamShape
{
    [ParametricID("SPECIAL", "004 - Super ellipse 2")]
    public class ShapeSpecial004 : ParametricShape
    {
        double a = 700;
        double b = 500;
        double c = 3;
        double d = 1.1;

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

        [TypeConverter(typeof(RealConverter))]
        public double D
        {
            get { return d; }
            set { d = value; }
        }

        public override List<Entity> Generate()
        {


            // With the defaults at t = π/4, where cos = sin ≈ 0.7071, x = 700 · 0.7071^(2/3) ≈ 556
            // and y = 500 · 0.7071^(2/1.1) ≈ 266; only this quadrant is sampled, so the bases of
            // Math.Pow stay non-negative.
            var poly = Calc.Flatten(0, Math.PI / 2, 0.05d,
                t =>
                {
                    var x = a * Math.Pow(Math.Cos(t), 2 / c);
                    var y = b * Math.Pow(Math.Sin(t), 2 / d);
                    return new Point2d(x, y);
                });

            poly = poly.ArcFit(0.1);

            // The quarter from (A, 0) to (0, B) becomes a full loop by mirroring across the y axis
            // and then across the x axis, with reversals so that each appended piece starts where
            // the previous one ends.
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
            var lst = new List<Entity>() { new EntityPoly(mir) };

            return lst;
        }
    }
}
