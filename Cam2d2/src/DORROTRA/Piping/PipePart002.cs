/*
 * Defines parametric shape 002: a bend of straight tapered runs round a circle of radius R about
 * the origin, turning through A in the XY plane from (R,0). The diameter narrows linearly from D1
 * to D2. Build rejects implausible inputs, places knots at the corners of a polygon circumscribed
 * about that circle and connects consecutive knots. Generate unfolds the result into polyline
 * entities.
 */
using System;
using System.Collections.Generic;
using DALVEREX;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System.Drawing;
using System.ComponentModel;
using DORROTRA.ParamShape;

namespace DORROTRA.Piping
{
    [ParametricID("PIPING", "002")]
    public class PipePart002 : ParametricShape
    {
        private int n = 4;
        private double r = 200;
        private double d1 = 150;
        private double d2 = 150;
        private double a = Math.PI/2.0;

        public int N
        {
            get { return this.n; }
            set { this.n = value; }
        }

        [TypeConverter(typeof(DistanceConverter))]
        public double R
        {
            get { return this.r; }
            set { this.r = value; }
        }

        [TypeConverter(typeof(DistanceConverter))]
        public double D1
        {
            get { return this.d1; }
            set { this.d1 = value; }
        }

        [TypeConverter(typeof(DistanceConverter))]
        public double D2
        {
            get { return this.d2; }
            set { this.d2 = value; }
        }

        [TypeConverter(typeof(AngleConverter))]
        public double A
        {
            get { return this.a; }
            set { this.a = value; }
        }

        public override System.Collections.Generic.List<DALVEREX.DORROTRA.Entity> Generate()
        {
            PipeBuilder pb = this.Build(false);
            List<Region2d> regs = pb.Unfold();
            List<Entity> ents = new List<Entity>();
            foreach (Region2d reg in regs)
            {
                foreach (Poly2d poly2d in reg.Polys)
                {
                    ents.Add(new EntityPoly(poly2d));
                }
            }
            return ents;
        }

        private PipeBuilder Build(bool xfine)
        {
            PipeBuilder pb = new PipeBuilder();
            if (xfine)
                pb.SegmentsPerQuadrant = 100;

            //numbers make sure that the requested outputs are plausible.
            if (this.n < 2)
            {
                throw new Exception("Minimum 2 Bends");
            }
            if (this.a < 0.08)
            {
                throw new Exception("Angle too small");
            }
            // Turn per interior knot; defaults N = 4, A = π/2 give π/6, and the 3.1 cap keeps
            // angle/2 below π/2, where the tangent below diverges.
            double angle = a / (this.n - 1);
            if (angle > 3.1)
            {
                throw new Exception("Swerve too big, Negative Diameter!");
            }

            int xtraknot = this.n + 1;

            Point3d point = new Point3d(this.r, 0, 0);
            List<Knot> knots = new List<Knot>();
            double halfD1 = d1 / 2;
            // (R, offset) is where the tangents at 0 and angle meet, since R·cos θ + offset·sin θ
            // = R; defaults give 200 · tan(π/12) ≈ 53.6.
            double offset = r * Math.Tan(angle / 2);

            knots.Add(pb.AddKnot(point, 0, 0, halfD1, halfD1));
            point.Transform(Matrix3d.Translate(0, offset, 0));

            // Even step from D1 to D2: D1 = 150, D2 = 110, N = 4 give 10 and interior diameters
            // 140, 130, 120.
            double slopedlength = ((d1 - d2) / this.n);
            double diameter = d1 - slopedlength;
            // N − 1 interior knots, each the previous corner rotated by angle about Z.
            for (int i = 0; i < xtraknot - 2; i++)
            {
                halfD1 = diameter / 2;
                Knot k = pb.AddKnot(point, 0, 0, halfD1, halfD1);
                knots.Add(k);
                point.Transform(Matrix3d.Rotate(new Point3d(0, 0, 0), new Vector3d(0, 0, 1), angle));
                diameter -= slopedlength;
            }

            // The last knot is the tangent point at angle A, making N + 1 knots and N runs.
            point = new Point3d(Math.Cos(a) * this.r, Math.Sin(a) * this.r, 0);
            knots.Add(pb.AddKnot(point, 0, 0, d2 / 2, d2 / 2));

            for (int i = 0; i < knots.Count-1; i++)
            {
                Connection c=pb.Connect(knots[i], knots[i + 1], MakeUpVector(knots[i], knots[i + 1]));
                // Even-numbered runs split at South; the others keep North.
                if (i % 2 == 0)
                    c.SplitPoint = SplitPoint.South;
            }
            return pb;
        }

        /// <summary>
        /// Z crossed with the unit direction: the in-plane perpendicular to the left, e.g. +Y gives
        /// −X.
        /// </summary>
        private Vector3d MakeUpVector(Knot k2, Knot k3)
        {
            Vector3d dir = k3 - k2;
            dir.Normalize();
            return Vector3d.ZAxis.Cross(dir);
        }

        public override System.Drawing.Bitmap GetThumbnail(int width, int height)
        {
            return Glyphs._002;
        }
    }
}
