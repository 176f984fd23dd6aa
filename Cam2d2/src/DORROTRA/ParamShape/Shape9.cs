/*
 * Registers under STANDARD 009 a closed six-corner outline: an A by B rectangle from the origin
 * with its two corners on the y=0 edge cut off, each cut spanning C along x and D along y, so the
 * shape is symmetric about x = A/2.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System.Collections.Generic;
using System.ComponentModel;
using devDept.Graphics;
using DALVEREX.DORROTRA.CAD;

namespace DORROTRA.ParamShape
{
    [ParametricID("STANDARD", "009")]
    public class Shape9 : ParametricShape
    {
        [TypeConverter(typeof(DistanceConverter))]
        public double A { get => a; set => a = value; }
        [TypeConverter(typeof(DistanceConverter))]
        public double B { get => b; set => b = value; }
        [TypeConverter(typeof(DistanceConverter))]
        public double C { get => c; set => c = value; }
        [TypeConverter(typeof(DistanceConverter))]
        public double D { get => d; set => d = value; }

        // Initial values
        private double a = 200;         // total length
        private double b = 150;         // total height
        private double c = 50;          // x coord of top-left corner
        private double d = 40;        // y coord of top-left corner

        public override List<Entity> Generate()
        {
            // x3 mirrors x2 about a/2, which keeps the two cuts equal.
            double x1 = 0;
            double x2 = c;
            double x3 = a - c;
            double x4 = a;

            double y0 = 0;
            double y1 = d;
            double y2 = b;

            // The corners run in order around the outline. The defaults give (50,0), (150,0),
            // (200,40), (200,150), (0,150) and (0,40), and Closed adds the edge from corner 6 back
            // to corner 1.
            Poly2d poly = new Poly2d();
            poly.Add(x2, y0); // Corner 1
            poly.Add(x3, y0); // Corner 2
            poly.Add(x4, y1); // Corner 3
            poly.Add(x4, y2); // Corner 4
            poly.Add(x1, y2); // Corner 5
            poly.Add(x1, y1); // Corner 6
            poly.Closed = true;

            return StandardShapesUtil.EntityList(new EntityPoly(poly));
        }
    }
}
