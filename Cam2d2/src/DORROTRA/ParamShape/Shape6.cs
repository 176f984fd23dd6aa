/*
 * Registers under STANDARD 006 the four-circle plate of STANDARD 005 with rounded outer corners:
 * an A by B outline from the origin rounded by E, plus four circles inset by C along x and D along
 * y, sized from F.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System.Collections.Generic;
using System.ComponentModel;
using devDept.Graphics;
using DALVEREX.DORROTRA.CAD;

namespace DORROTRA.ParamShape
{
    [ParametricID("STANDARD", "006")]
    public class Shape6 : ParametricShape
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
        [TypeConverter(typeof(DistanceConverter))]
        public double F { get => f; set => f = value; }

        // Initial values
        private double a = 200;         // Outer length
        private double b = 150;         // Outer width
        private double c = 20;          // Left side circles x-axis offset
        private double d = 20;          // Bottom and top circles y-axis offset
        private double e = 30;          // Outer rounding diameter
        private double f = 20;          // Circle diameters

        public override List<Entity> Generate()
        {
            // Half of F goes to each EntityCircle as its third argument; the default F=20 passes
            // 10.
            double diameter = f / 2;

            // With the defaults the outline spans (0,0)-(200,150) rounded by 30, and the circle
            // centres are (20,20), (180,20), (20,130) and (180,130).
            return StandardShapesUtil.EntityList(
                    new EntityPoly(StandardShapesUtil.RoundedRectangle(0, 0, a, b, e)),
                    new EntityCircle(c, d, diameter),
                    new EntityCircle(a - c, d, diameter),
                    new EntityCircle(c, b - d, diameter),
                    new EntityCircle(a - c, b - d, diameter)
                );
        }
    }
}
