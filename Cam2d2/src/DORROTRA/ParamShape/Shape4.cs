/*
 * Registers the rounded form of the STANDARD 003 frame under STANDARD 004: an outer A by B
 * rectangle from the origin and an inner E by F rectangle placed at (C, D), with G rounding the
 * outer corners and H the inner ones. Both outlines are returned as separate polys in one list,
 * outer first.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System.Collections.Generic;
using System.ComponentModel;
using devDept.Graphics;
using DALVEREX.DORROTRA.CAD;

namespace DORROTRA.ParamShape
{
    [ParametricID("STANDARD", "004")]
    public class Shape4 : ParametricShape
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
        [TypeConverter(typeof(DistanceConverter))]
        public double G { get => g; set => g = value; }
        [TypeConverter(typeof(DistanceConverter))]
        public double H { get => h; set => h = value; }

        // Initial values
        private double a = 200;         // Outer length
        private double b = 100;         // Outer width
        private double c = 20;          // Inner length x coord of the bottom-left corner
        private double d = 20;          // Inner width y coord of the bottom-left corner
        private double e = 160;         // Inner length
        private double f = 60;          // Inner width
        private double g = 20;          // Outer rounding diameter
        private double h = 10;          // Inner rounding diameter

        /// <summary>
        /// The defaults give an outer (0,0)-(200,100) rounded by 20 and an inner (20,20)-(180,80)
        /// rounded by 10. Changing A or B does not move the inner rectangle, so C to F must be
        /// chosen to keep it inside.
        /// </summary>
        public override List<Entity> Generate()
        {
            return StandardShapesUtil.EntityList(
                    new EntityPoly(StandardShapesUtil.RoundedRectangle(0, 0, a, b, g)),
                    new EntityPoly(StandardShapesUtil.RoundedRectangle(c, d, c+e, d+f, h))
                );
        }
    }
}
