/*
 * Registers a rectangle under STANDARD 001 that is A wide and B tall and centred on the origin;
 * Generate rebuilds it from the current A and B on every call.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System.Collections.Generic;
using System.ComponentModel;
using devDept.Graphics;
using DALVEREX.DORROTRA.CAD;

namespace DORROTRA.ParamShape
{
    [ParametricID("STANDARD", "001")]
    public class Shape1 : ParametricShape
    {
        [TypeConverter(typeof(DistanceConverter))]
        public double A { get; set; } = 200;
        [TypeConverter(typeof(DistanceConverter))]
        public double B { get; set; } = 100;

        public override List<Entity> Generate()
        {
            // With the defaults the corner arguments are (-100,-50) and (100,50).
            return StandardShapesUtil.EntityList(
                    new EntityPoly(StandardShapesUtil.Rectangle(-A / 2, -B / 2, A / 2, B / 2))
                );
        }
    }
}
