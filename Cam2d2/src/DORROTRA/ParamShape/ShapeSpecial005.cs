using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System.Collections.Generic;
using System.ComponentModel;
using devDept.Graphics;
using System;
using DALVEREX.DORROTRA.CAD;

namespace DORROTRA.ParamShape
{
    /// <summary>
    /// Plate with two end holes of diameter C, A apart, a centre cutout of diameter B, and an
    /// outline of four straight sides joined by arcs.
    /// </summary>
    [ParametricID("SPECIAL", "005")]
    public class ShapeSpecial005 : ParametricShape
    {
        [TypeConverter(typeof(DistanceConverter))]
        public double A { get => a; set => a = value; }
        [TypeConverter(typeof(DistanceConverter))]
        public double B { get => b; set => b = value; }
        [TypeConverter(typeof(DistanceConverter))]
        public double C { get => c; set => c = value; }
        [TypeConverter(typeof(DistanceConverter))]
        public double D { get => d; set => d = value; }
        [TypeConverter(typeof(DistanceConverter))]
        public double E { get => e; set => e = value; }

        private double a = 130;
        private double b = 70;      // Middle cutout diameter
        private double c = 25;
        private double d = 55;
        private double e = 20;      // Filleting radius

        public override List<Entity> Generate()
        {
            List<Entity> res = new List<Entity>();                    // Create list for returned entities

            var c1 = new Circle2d(a / 2, 0, c / 2);
            var c2 = new Circle2d(-a / 2, 0, c / 2);
            var c3 = new Circle2d(0, 0, b / 2);

            res.Add(new EntityCircle(c1));
            res.Add(new EntityCircle(c2));
            res.Add(new EntityCircle(c3));

            // Find a line tangential to the flush circle
            var tp = new Circle2d(0, 0, d - e).TangentPoint(new Point2d(a / 2, 0), Side.Right);
            // Returns null, not an empty list, when the hole centre lies inside that circle and no
            // tangent exists, for example when A/2 is at most D minus E.
            if (tp == null) return null;

            // The offset side must stay on the outside of the part; the arcs at lines 63 to 66
            // take their start direction from these lines.
            var l1 = new Line2d(a/2, 0, tp.x, tp.y).Offset(e); // Offset the selected tangential line
            var l2 = new Line2d(l1);
            l2.Reverse();
            // Each copy is reversed before mirroring so the four sides keep one travel direction
            // round the outline.
            l2.Mirror(Point2d.Origo, new Point2d(0, 100));      // Second line for mirror (above the x axis)
            var l3 = new Line2d(l2);
            l3.Reverse();
            l3.Mirror(Point2d.Origo, new Point2d(100, 0));      // Third and fourth lines for mirror
            var l4 = new Line2d(l3);
            l4.Reverse();
            l4.Mirror(Point2d.Origo, new Point2d(0, 100));      

            Poly2d box = new Poly2d();                      // Poly - Closed line
            // Each arc starts where one side ends, leaves along that side's angle and ends where
            // the next side begins, so the joins stay tangent.
            box.Add(Arc2d.CreateSED(l1.End, l2.Start, l1.Angle)); // Arc between offset line and mirrored second line
            box.Add(Arc2d.CreateSED(l2.End, l3.Start, l2.Angle)); // "" Second and third lines
            box.Add(Arc2d.CreateSED(l3.End, l4.Start, l3.Angle)); // "" Third and fourth lines
            box.Add(Arc2d.CreateSED(l4.End, l1.Start, l4.Angle)); // "" Fourth and first lines to close the box
            box.Closed = true;                              // Closing poly

            res.Add(new EntityPoly(box));                   // EntityPoly - entity including end and start points

            return res;
        }
    }
}
