/*
 * Produces one fixed outline, scaled uniformly so that its width equals the property S. The static
 * constructor builds the outline once as a closed polyline shared by all instances and records its
 * width. Generate builds a new Poly2d from that shared outline, scales it by S divided by the
 * recorded width, and returns it as the only entity in the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

namespace DORROTRA.ParamShape
{
    [ParametricID("SPECIAL", "001")]
    public class ShapeSpecial001 : ParametricShape
    {
        /// <summary>
        /// Target width; defaults to 200.
        /// </summary>
        double s = 200;

        /// <summary>
        /// Built once in the static constructor and used as the template by every Generate call, so
        /// it must not be modified in place.
        /// </summary>
        static Poly2d basepoly;
        /// <summary>
        /// Width of basepoly's extents, the divisor that turns S into a scale factor.
        /// </summary>
        static double basewidth;

        /// <summary>
        /// Runs once before the class is first used, filling basepoly from literal vertices and
        /// then measuring it.
        /// </summary>
        static ShapeSpecial001()
        {
            // Shared top y value, so every vertex placed on it lies on one horizontal line.
            var ymax = 20.8175;

            basepoly = new Poly2d();
            basepoly.Add(new PolyPoint2d(77.6125, 7.38, 0.351818028337478));
            basepoly.Add(new PolyPoint2d(73.2325, 12.9225, -0.0360192147603831));
            basepoly.Add(new PolyPoint2d(69.4425, 14.0775, -0.889241901706063));
            basepoly.Add(new PolyPoint2d(70.01, 15.7, -0.0954239155756634));
            basepoly.Add(new PolyPoint2d(73.95, 14.7425, 0));
            basepoly.Add(new PolyPoint2d(76.885, 19.45, 0.2112079692312));
            basepoly.Add(new PolyPoint2d(67.315, 20.7375, 0.245891766405155));
            basepoly.Add(new PolyPoint2d(61.85, 16.4175, 0.261644814981027));
            basepoly.Add(new PolyPoint2d(62.605, 10.1575, 0.168289006274638));
            basepoly.Add(new PolyPoint2d(67.2125, 8.125, -0.154310399720737));
            basepoly.Add(new PolyPoint2d(69.865, 7.2125, -0.513938674042456));
            basepoly.Add(new PolyPoint2d(69.1075, 5.665, -0.228318817075446));
            basepoly.Add(new PolyPoint2d(63.855, 7.055, 0));
            basepoly.Add(new PolyPoint2d(61.7375, 4.2325, -0.00175021000001989));
            basepoly.Add(new PolyPoint2d(58.915, ymax, 0));
            basepoly.Add(new PolyPoint2d(52.9175, ymax, 0));
            basepoly.Add(new PolyPoint2d(49.7425, 10.585, 0));
            basepoly.Add(new PolyPoint2d(46.92, ymax, 0));
            basepoly.Add(new PolyPoint2d(40.9225, ymax, 0.0139131082560976));
            basepoly.Add(new PolyPoint2d(38.45, 5.645, 0));
            basepoly.Add(new PolyPoint2d(31.045, 5.645, 0));
            basepoly.Add(new PolyPoint2d(31.045, 8.115, 0));
            basepoly.Add(new PolyPoint2d(37.7475, 8.115, -0.000495901163580389));
            basepoly.Add(new PolyPoint2d(38.455, 13.055, 0));
            basepoly.Add(new PolyPoint2d(31.045, 13.055, 0));
            basepoly.Add(new PolyPoint2d(31.045, 15.525, 0));
            basepoly.Add(new PolyPoint2d(39.16, 15.525, 0));
            basepoly.Add(new PolyPoint2d(39.865, ymax, 0));
            basepoly.Add(new PolyPoint2d(25.755, ymax, 0));
            basepoly.Add(new PolyPoint2d(25.755, 13.055, 0));
            basepoly.Add(new PolyPoint2d(15.5225, 13.055, 0));
            basepoly.Add(new PolyPoint2d(15.5225, 8.115, 0));
            basepoly.Add(new PolyPoint2d(19.405, 8.115, -0.0646918465920417));
            basepoly.Add(new PolyPoint2d(19.1925, 7.575, -0.479749474646601));
            basepoly.Add(new PolyPoint2d(11.7825, 7.525, -0.953291843743294));
            basepoly.Add(new PolyPoint2d(18.895, 13.9875, 0));
            basepoly.Add(new PolyPoint2d(22.975, 18.0675, 0.5590591686661));
            basepoly.Add(new PolyPoint2d(5.2925, 13.76, 0));
            basepoly.Add(new PolyPoint2d(5.2925, ymax, 0));
            basepoly.Add(new PolyPoint2d(0, ymax, 0));
            basepoly.Add(new PolyPoint2d(0, 0.35, 0));
            basepoly.Add(new PolyPoint2d(5.2925, 0.35, 0));
            basepoly.Add(new PolyPoint2d(5.38, 7.47, 0.726538400511771));
            basepoly.Add(new PolyPoint2d(25.755, 7.4075, 0));
            basepoly.Add(new PolyPoint2d(25.755, 0.35, 0));
            basepoly.Add(new PolyPoint2d(43.725, 0.35, 0));
            basepoly.Add(new PolyPoint2d(44.805, 10.2325, 0));
            basepoly.Add(new PolyPoint2d(46.92, 0.35, 0));
            basepoly.Add(new PolyPoint2d(52.565, 0.35, 0));
            basepoly.Add(new PolyPoint2d(55.035, 10.2325, 0));
            basepoly.Add(new PolyPoint2d(56.0925, 0.35, 0));
            basepoly.Add(new PolyPoint2d(62.09, 0.35, 0));
            basepoly.Add(new PolyPoint2d(62.09, 1.0575, 0.144912252557161));
            basepoly.Add(new PolyPoint2d(72.3425, 0.7125, 0.35275322524224));
            // The outline is closed, joining the last vertex back to the first, before its extents
            // are measured below.
            basepoly.Closed = true;


            // The vertex x values span 0 to 77.6125, so if the extents match that span, the
            // default S of 200 gives a scale factor of about 200 / 77.6125 ≈ 2.58.
            basewidth = basepoly.Extents.Width;

        }

        /// <summary>
        /// Width of the logo
        /// </summary>
        [TypeConverter(typeof(DistanceConverter))]
        public double S
        {
            get { return s; }
            // The lower bound keeps the scale factor positive and nonzero; setting 0 or -5 stores
            // 0.0001.
            set { s = Math.Max(value, 0.0001); }
        }
        public override List<Entity> Generate()
        {
            // The template itself is not scaled; only the Poly2d built from it here is.
            var poly = new Poly2d(basepoly);
            // One factor serves both axes, so the height follows the width; S = 100 makes the
            // result half as wide and half as tall as at the default of 200.
            poly.Scale(s / basewidth);


            var lst = new List<Entity>() { new EntityPoly(poly) };

            return lst;
        }


    }
}
