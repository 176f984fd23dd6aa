/*
 * Generates a closed star polygon around the origin whose vertices alternate between radius A and
 * radius B, with N of each.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

namespace DORROTRA.ParamShape
{
    [ParametricID("SPECIAL", "002")]
    public class ShapeSpecial002 : ParametricShape
    {
        int n = 5;
        double a = 100;
        double b = 200;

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
        public int N
        {
            get { return n; }
            // At least 3 points, so the polygon always has at least six vertices.
            set { n = Math.Max(3, value); }
        }

        public override List<Entity> Generate()
        {
            // Splitting a full turn into 2N equal steps spaces the vertices evenly; with N = 5 the
            // step is 36°, putting A-radius vertices at 0°, 72°, 144° and so on, and B-radius
            // vertices at 36°, 108° and so on.
            double step = Math.PI * 2 / (n * 2);
            double angle = 0;

            var poly = new Poly2d();

            for (int i = 0; i < n; i++)
            {
                poly.Add(Math.Cos(angle) * a, Math.Sin(angle) * a);

                angle += step;

                poly.Add(Math.Cos(angle) * b, Math.Sin(angle) * b);

                angle += step;
            }

            poly.Closed = true;

            var lst = new List<Entity>() { new EntityPoly(poly) };

            return lst;
        }


    }
}
