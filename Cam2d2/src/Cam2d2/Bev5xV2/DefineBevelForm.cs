/*
 * Turns a picked contour into a closed counterclockwise polygon at the height of its first
 * flattened point. Each polygon item gets an offset distance from a random angle between 5 and 25
 * degrees, and the raw offset segments are drawn as yellow lines in the viewport.
 */
using devDept.Geometry;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Cam2d2.Bev5xV2
{
    internal class DefineBevelForm
    {
        public static void Apply()
        {
            Point3D p;
            CompCurve cc = new CompCurve(BevAPI.GetContour(LTF.SelectCurve, false, null, out p), 0.001);
            var pp = cc.Flatten2(0.01);
            Poly2d poly = new Poly2d();
            foreach (var dp in pp)
                poly.Add(new DALVEREX.Genamo.Point2d(dp.X, dp.Y));
            poly.Closed = true;
            poly.Clean(0.01);
            // The whole polygon is placed at the Z of the first flattened point.
            double z = pp[0].Z;
            poly.Direction = Direction.Counterclockwise;
            Random rand = new Random();
            List<double> lst = new List<double>();
            // One distance per item of poly, in the same order, for the per-segment offset below.
            foreach (var seg in poly)
            {
                var deg = Calc.Map(rand.NextDouble(), 0, 1, 5, 25);
                // The random value is mapped onto 5 to 25 degrees, and the distance is z times its
                // tangent. Example: z = 10 and 20° give about 3.64, stored as -3.64.
                var dist = z * Math.Tan(deg * Calc.DegToRad);

                lst.Add(-dist);
            }
            foreach (var seg in Offset2d.GetRawOffsetExtend(poly, lst, 10000))
            {
                var ln = new Line2d(seg.Start, seg.End);
                var k1 = new devDept.Geometry.Point3D(ln.X1, ln.Y1, z);
                var k2 = new devDept.Geometry.Point3D(ln.X2, ln.Y2, z);
                var x = new devDept.Eyeshot.Entities.Line(k1, k2);
                BevAPI.Viewport.Add(x, Color.Yellow, false);
            }
        }
    }
}
