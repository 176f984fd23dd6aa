/*
 * Builds a closed epitrochoid-style outline with N lobes: one lobe is sampled over an angle of
 * 2π/N and arc-fitted, then added N times into one poly, rotating it by 2π/N after each add.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System.Collections.Generic;
using System.ComponentModel;
using devDept.Graphics;
using System;
using DALVEREX.DORROTRA.CAD;

namespace DORROTRA.ParamShape
{
    [ParametricID("SPECIAL", "006 - Epitrochoid")]
    public class ShapeSpecial006 : ParametricShape
    {
        private double a = 160;
        private double b = 200;
        private int n = 5;

        [TypeConverter(typeof(DistanceConverter))]
        public double A
        {
            get => a;
            set => a = value;
        }

        [TypeConverter(typeof(DistanceConverter))]
        public double B
        {
            get => b;
            set => b = value;
        }

        public int N
        {
            get => n;
            set => n = Math.Max(1, value);
        }

        public override List<Entity> Generate()
        {
            // Only A+B and |A-B| matter. The defaults A=160, B=200, N=5 give radSmall 30, radBig
            // 150 and d 20, so points lie 160 to 200 from the origin, which are the smaller and
            // larger of A and B in either order.
            double radSmall = 0.5 * (A + B) / (N + 1.0);
            double radBig = N * radSmall;
            double d = Math.Abs(A - B) / 2.0;

            // The second term turns N+1 times as fast as t, so after a span of 2π/N the curve ends
            // at its start point rotated by 2π/N, which lets the rotated copies join end to end.
            double angleStep = Calc.TWO_PI / N;
            var poly = Calc.Flatten(0.0, angleStep, 0.01, t => new Point2d(
                (radBig + radSmall) * Math.Cos(t) + d * Math.Cos((radSmall + radBig) / radSmall * t),
                (radBig + radSmall) * Math.Sin(t) + d * Math.Sin((radSmall + radBig) / radSmall * t)
            ));

            poly = poly.ArcFit(0.011);

            Poly2d allPolies = new Poly2d();
            for (int i = 0; i < N; ++i)
            {
                allPolies.Add(poly, false);
                poly.Rotate(angleStep);
            }

            allPolies.Closed = true;
            allPolies.Clean();

            return new List<Entity> { new EntityPoly(allPolies) };
        }
    }
}
