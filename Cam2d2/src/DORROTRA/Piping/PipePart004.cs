/*
 * Defines parametric shape 004, an offset of constant diameter D: up Y for L1, a slanted run that
 * shifts sideways by C while rising L2, then up again for L3. With defaults the knots sit at
 * (0,0), (0,50), (40,150) and (40,200). Each consecutive pair becomes one run with an up vector in
 * the XY plane. Generate flattens the result into polyline entities.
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
    [ParametricID("PIPING", "004")]
    public class PipePart004 : ParametricShape
    {
        private double l1 = 50;
        private double l2 = 100;
        private double l3 = 50;
        private double c = 40;
        private double d = 100;

        [TypeConverter(typeof(DistanceConverter))]
        public double L1
        {
            get { return this.l1; }
            set { this.l1 = value; }
        }
        [TypeConverter(typeof(DistanceConverter))]
        public double L2
        {
            get { return this.l2; }
            set { this.l2 = value; }
        }
        [TypeConverter(typeof(DistanceConverter))]
        public double L3
        {
            get { return this.l3; }
            set { this.l3 = value; }
        }

        [TypeConverter(typeof(DistanceConverter))]
        public double C
        {
            get { return this.c; }
            set { this.c = value; }
        }

        [TypeConverter(typeof(DistanceConverter))]
        public double D
        {
            get { return this.d; }
            set { this.d = value; }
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

            double radius = this.d / 2;

            Knot k0 = pb.AddKnot(new Point3d(0, 0, 0), 0, 0, radius, radius);
            Knot k1 = pb.AddKnot(new Point3d(0, this.l1, 0), 0, 0, radius, radius);
            // Both bends are mitred on planes whose normals average the adjacent directions; with
            // C = 0 the runs are collinear and each plane is square to the pipe.
            Knot k2 = pb.AddKnot(new Point3d(this.c, this.l1+this.l2, 0), 0, 0, radius, radius);
            Knot k3 = pb.AddKnot(new Point3d(this.c, this.l1+this.l2+this.l3, 0), 0, 0, radius, radius);
            pb.Connect(k0, k1, MakeUpVector(k0, k1));
            pb.Connect(k1, k2, MakeUpVector(k1, k2));
            pb.Connect(k2, k3, MakeUpVector(k2, k3));
            return pb;
        }

        /// <summary>
        /// For the default slanted run, direction (40,100) normalizes to about (0.37, 0.93, 0) and
        /// gives (−0.93, 0.37, 0).
        /// </summary>
        private Vector3d MakeUpVector(Knot k2, Knot k3)
        {
            Vector3d dir = k3 - k2;
            dir.Normalize();
            return Vector3d.ZAxis.Cross(dir);
        }

        public override System.Drawing.Bitmap GetThumbnail(int width, int height)
        {
            return Glyphs._004;
        }
    }
}
