/*
 * Registers a rectangular frame under STANDARD 003: an outer A by B rectangle with one corner on
 * the origin and an inner E by F rectangle placed at (C, D). Generate returns the two outlines as
 * separate closed polys, outer first. The inner rectangle's position depends only on C to F, not
 * on A or B.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System.Collections.Generic;
using System.ComponentModel;
using devDept.Graphics;
using DALVEREX.DORROTRA.CAD;

namespace DORROTRA.ParamShape
{
    [ParametricID("STANDARD", "003")]
    public class Shape3 : ParametricShape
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
        private double b = 100;         // Outer width
        private double c = 20;          // Inner length x coord of the bottom-left corner
        private double d = 20;          // Inner width y coord of the bottom-left corner
        private double e = 160;         // Inner length
        private double f = 60;          // Inner width
        
        /// <summary>
        /// The defaults give outer corners (0,0)-(200,100) and inner corners (20,20)-(180,80),
        /// which leaves a 20-unit border on each side because c+e=180=a-20 and d+f=80=b-20.
        /// </summary>
        public override List<Entity> Generate()
        {
            return StandardShapesUtil.EntityList(
                    new EntityPoly(StandardShapesUtil.Rectangle(0, 0, a, b)),
                    new EntityPoly(StandardShapesUtil.Rectangle(c, d, c+e, d+f))
                );
        }
    }
}
