/*
 * Registers under STANDARD 008 the rounded-corner version of STANDARD 007: an A by B outline from
 * the origin rounded by F, plus one circle centred at the absolute point (C, D) and sized from E.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System.Collections.Generic;
using System.ComponentModel;
using devDept.Graphics;
using DALVEREX.DORROTRA.CAD;

namespace DORROTRA.ParamShape
{
    [ParametricID("STANDARD", "008")]
    public class Shape8 : ParametricShape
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
        private double b = 130;         // Outer width
        private double c = 90;          // Circle x coord
        private double d = 70;          // Circle y coord
        private double e = 40;          // Circle diameter
        private double f = 20;          // Outer rounding diameter

        /// <summary>
        /// The defaults give a 200 by 130 outline rounded by 20 and a circle at (90,70) that
        /// receives half of E, 20, as its third argument. The circle's position does not depend on
        /// A, B or F.
        /// </summary>
        public override List<Entity> Generate()
        {
            return StandardShapesUtil.EntityList(
                    new EntityPoly(StandardShapesUtil.RoundedRectangle(0, 0, a, b, f)),
                    new EntityCircle(c, d, e/2)
                );
        }
    }
}
