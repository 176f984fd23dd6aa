/*
 * Generates a spur gear outline from module, tooth count N, pressure angle A stored in radians,
 * and addendum and dedendum coefficients AD and DD. When D is nonzero it also adds a centre circle
 * given half of D. ComputeTooth builds one involute tooth, and Generate rotates copies of it
 * around the origin, joining them with root arcs into one closed poly.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System.Collections.Generic;
using System.ComponentModel;
using devDept.Graphics;
using System;
using DALVEREX.DORROTRA.CAD;

namespace DORROTRA.ParamShape
{

    [ParametricID("SPECIAL", "008 - Spur gear")]
    public class ShapeSpecial008 : ParametricShape
    {
        private double module = 1.0;
        private int numteeth = 36;
        private double pressangle = 20 * Calc.DEGRAD;
        private double addendum_coef = 1.0;
        private double dedendum_coef = 1.25;
        private double holediam = 3;

        public double Module { get => module; set => module = value; }
        public int N { get => numteeth; set => numteeth = value; }
        [TypeConverter(typeof(AngleConverter))]
        public double A { get => pressangle; set => pressangle = value; }
        public double AD { get => addendum_coef; set => addendum_coef = value; }
        public double DD { get => dedendum_coef; set => dedendum_coef = value; }
        public double D { get => holediam; set => holediam = value; }

        public override List<Entity> Generate()
        {
            // The defaults (module 1, 36 teeth, 20°) give pitch radius 18, base radius about
            // 16.91, addendum radius 19, dedendum radius 16.75 and a tooth thickness of π/2 ≈
            // 1.571 along the pitch circle.
            double pitchdiam = numteeth * module;
            double basediam = pitchdiam * Math.Cos(pressangle);
            double addendum = module * addendum_coef;
            double dedendum = module * dedendum_coef;
            double tooth_thickness = module * Math.PI / 2.0;
            var basecircle = new Circle2d(0, 0, basediam / 2);
            var pitchcircle = new Circle2d(0, 0, pitchdiam / 2);
            var dedendum_circle = new Circle2d(0, 0, pitchcircle.Radius - dedendum);
            var addendum_circle = new Circle2d(0, 0, pitchcircle.Radius + addendum);
            var onetooth = ComputeTooth(basecircle, pitchcircle, addendum_circle, dedendum_circle, tooth_thickness);
            double angle = Calc.TWO_PI / numteeth;
            var gear = new Poly2d();
            gear.Add(onetooth, false);
            double bulge = 0;
            // Together with the first tooth, N-1 in-place rotations make N teeth, and each pass
            // places the next tooth one pitch angle further on, 10° with the defaults.
            for (int i = 0; i < numteeth - 1; ++i)
            {
                onetooth.Rotate(angle);
                // Joins the previous tooth's last point to the next tooth's first point with an
                // arc about the origin. A sweep over π means the arc went the long way round, so
                // it is rebuilt clockwise.
                var betweenteeth = Arc2d.CreateCSE(pitchcircle.Center, gear.Last, onetooth.First);
                if (betweenteeth.SweepAngle > Math.PI)
                    betweenteeth = Arc2d.CreateCSE(pitchcircle.Center, gear.Last, onetooth.First, Direction.CW);
                bulge = betweenteeth.Bulge;
                gear.Add(betweenteeth);
                gear.Add(onetooth, false);

            }
            // The closing segment from the last tooth back to the first spans the same gap, so it
            // reuses the last gap arc's bulge.
            gear.Last.Bulge = bulge;
            gear.Closed = true;

            var res = new List<Entity>();
            res.Add(new EntityPoly(gear));
            if (Math.Abs(holediam) > 1e-6)
                res.Add(new EntityCircle(new Circle2d(0, 0, holediam / 2)));
            return res;
        }

        private Poly2d ComputeTooth(Circle2d basecircle, Circle2d pitchcircle, Circle2d addendum_circle,
                           Circle2d dedendum_circle, double tooth_thickness)
        {
            // Samples the involute from t=0 at (0, base radius) up to t=π/2, then cuts it where it
            // meets the addendum circle, which the defaults cross near t≈0.51. ForceIntersect
            // throws if the two do not meet.
            var involute = Calc.Flatten(0.0, Calc.PI / 2.0, 0.005, param => InvoluteEval(param, basecircle.Radius));
            var topintersect = ForceIntersect(addendum_circle, involute);

            var polys = involute.Split(topintersect);
            if (polys.Count < 1)
                throw new Exception("");

            involute = polys[0];
            involute.Reverse();

            double dedendumrad = dedendum_circle.Radius;
            double basedia = basecircle.Radius;
            // offset is the radius of a fillet centred at c1, level with the involute's base end,
            // that touches the dedendum circle. Since |c1|²=offset²+rb² equals (rd+offset)², c3
            // lies exactly offset from c1. The defaults give about 0.165.
            double offset = (basedia * basedia - dedendumrad * dedendumrad) / (2.0 * dedendumrad);
            Point2d c1 = new Point2d(involute.End.x - offset, involute.End.y);
            Point2d c2 = involute.End;
            Point2d c3 = dedendum_circle.ClosestPoint(c1);

            var arc = Arc2d.CreateCSE(c1, c2, c3, Direction.CW);
            involute.Add(arc);

            // Mirroring across the line through the pitch point and then rotating back by
            // thickness divided by pitch radius (about 0.087 rad, or 5°, with the defaults) leaves
            // the two flanks one tooth thickness apart on the pitch circle.
            Point2d midpoint = ForceIntersect(pitchcircle, involute);

            Poly2d reversedinv = new Poly2d(involute);
            reversedinv.Mirror(Point2d.Origo, midpoint);
            reversedinv.Rotate(-tooth_thickness / pitchcircle.Radius);

            // After reversing, the copy runs from root to tip. The arc about the origin joins the
            // two tips across the top land, and then the original flank runs from tip to root.
            reversedinv.Reverse();
            reversedinv.Add(Arc2d.CreateCSE(basecircle.Center, reversedinv.End, involute.Start));
            reversedinv.Add(involute, false);

            return reversedinv;
        }

        private Point2d ForceIntersect(Circle2d pitchcircle, Poly2d involute)
        {
            var tx = Intersect2d.PolyCircle(involute, pitchcircle);
            if (tx.Count <= 0)
                throw new Exception("");

            return tx[0];
        }

            private Point2d InvoluteEval(double ang, double rad)
        {
            return new Point2d(rad * (Math.Sin(ang) - ang * Math.Cos(ang)), rad * (Math.Cos(ang) + ang * Math.Sin(ang)));
        }
    }
}
