/*
 * Registers under STANDARD 005 an A by B rectangle from the origin with four circles placed
 * symmetrically near its corners, inset by C along x and by D along y, each sized from E.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System.Collections.Generic;
using System.ComponentModel;
using devDept.Graphics;
using DALVEREX.DORROTRA.CAD;

namespace DORROTRA.ParamShape
{
    [ParametricID("STANDARD", "005")]
    public class Shape5 : ParametricShape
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

        // Initial values
        private double a = 200;         // Outer length
        private double b = 150;         // Outer width
        private double c = 20;          // Left side circles x-axis offset
        private double d = 20;          // Bottom and top circles y-axis offset
        private double e = 20;          // Circle diameters

        public override List<Entity> Generate()
        {
            // The value named diameter is half of E and is what each EntityCircle receives as its
            // third argument, so E=20 passes 10.
            double diameter = e / 2;

            // The centres mirror across the rectangle's middle: the defaults give (20,20),
            // (180,20), (20,130) and (180,130).
            return StandardShapesUtil.EntityList(
                    new EntityPoly(StandardShapesUtil.Rectangle(0, 0, a, b)),
                    new EntityCircle(c, d, diameter),
                    new EntityCircle(a - c, d, diameter),
                    new EntityCircle(c, b - d, diameter),
                    new EntityCircle(a - c, b - d, diameter)
                );
        }
    }
}
