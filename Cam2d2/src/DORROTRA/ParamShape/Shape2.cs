/*
 * Registers a rounded rectangle under STANDARD 002 whose size comes from A and B and whose corner
 * rounding comes from C, each property reading and writing its own backing field.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System.Collections.Generic;
using System.ComponentModel;
using devDept.Graphics;
using DALVEREX.DORROTRA.CAD;

namespace DORROTRA.ParamShape
{
    [ParametricID("STANDARD", "002")]
    public class Shape2 : ParametricShape
    {
        [TypeConverter(typeof(DistanceConverter))]
        public double A { get => a; set => a = value; }
        [TypeConverter(typeof(DistanceConverter))]
        public double B { get => b; set => b = value; }
        [TypeConverter(typeof(DistanceConverter))]
        public double C { get => c; set => c = value; }

        // Initial values
        private double a = 200;
        private double b = 100;
        private double c = 20;
        
        /// <summary>
        /// Unlike Shape1 the outline starts at the origin, so the defaults span (0,0) to (200,100)
        /// with rounding value 20.
        /// </summary>
        public override List<Entity> Generate()
        {
            return StandardShapesUtil.EntityList(
                    new EntityPoly(StandardShapesUtil.RoundedRectangle(0, 0, a, b, c))
                );
        }
    }
}
