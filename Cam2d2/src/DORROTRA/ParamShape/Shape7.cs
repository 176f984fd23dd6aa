/*
 * Registers under STANDARD 007 an A by B rectangle from the origin with a single circle whose
 * centre (C, D) is an absolute point, not an inset from a corner, and whose size comes from E.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System.Collections.Generic;
using System.ComponentModel;
using devDept.Graphics;
using DALVEREX.DORROTRA.CAD;

namespace DORROTRA.ParamShape
{
    [ParametricID("STANDARD", "007")]
    public class Shape7 : ParametricShape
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
        private double c = 80;          // Circle x coord
        private double d = 70;          // Circle y coord
        private double e = 50;          // Circle diameter

        /// <summary>
        /// The defaults centre the circle at (80,70) inside a 200 by 150 rectangle and pass half of
        /// E, 25, as its third argument.
        /// </summary>
        public override List<Entity> Generate()
        {
            return StandardShapesUtil.EntityList(
                    new EntityPoly(StandardShapesUtil.Rectangle(0, 0, a, b)),
                    new EntityCircle(c, d, e/2)
                );
        }
    }
}
