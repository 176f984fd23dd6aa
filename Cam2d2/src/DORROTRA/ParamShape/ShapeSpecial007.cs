/*
 * Builds an Archimedean spiral of n turns whose radius grows from the origin by a per turn up to
 * n*a, then arc-fits the sampled points into one poly.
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
    [ParametricID("SPECIAL", "007")]
    public class ShapeSpecial007 : ParametricShape
    {
        public double a = 10;
        public int n = 4;

        [TypeConverter(typeof(DistanceConverter))]
        public double A
        {
            get => a;
            set => a = value;
        }

        public int N
        {
            get => n;
            set => n = Math.Max(1, value);
        }

        public override List<Entity> Generate()
        {
            Poly2d poly = new Poly2d();

            poly.Add(0, 0);
            double angle = n * Math.PI * 2;
            // The step is chosen so that a chord at the outer radius r=a*n sags 0.05 from the
            // curve, from r(1-cos(θ/2))=0.05. The defaults a=10, n=4 give angleStep of about 0.1
            // rad, near 63 samples per turn.
            double step = Math.PI / Math.Acos(1 - 0.05 / (a * n));
            double angleStep = Calc.TWO_PI / step;
            double radius;

            for (double ang = 0; ang < angle; ang += angleStep)
            {
                radius = ang / angle * n * a;
                poly.Add(radius * Math.Cos(ang), radius * Math.Sin(ang));
            }

            // The loop stops short of n full turns, so the endpoint (n*a, 0) is added explicitly.
            radius = n * a;
            poly.Add(radius * Math.Cos(0), radius * Math.Sin(0));
            poly = poly.ArcFit(0.1);

            return new List<Entity> { new EntityPoly(poly) };
        }
    }
}
