/*
 * Defines parametric shape 005, a branch: a trunk up Y for L1 splitting at k1 into arms ending at
 * (−L4, L3) and (L5, L2). Trunk knots use D1, and each arm changes from D1 to its own end
 * diameter, D2 or D3. Three runs meet at k1, so each is mitred there against the other two.
 * Generate unfolds the whole into polyline entities.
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
    [ParametricID("PIPING", "005")]
    public class PipePart005 : ParametricShape
    {
        private double l1 = 300;
        private double l2 = 600;
        private double l3 = 600;
        private double l4 = 250;
        private double l5 = 250;
        private double d1 = 300;
        private double d2 = 300;
        private double d3 = 300;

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
        public double L4
        {
            get { return this.l4; }
            set { this.l4 = value; }
        }
        [TypeConverter(typeof(DistanceConverter))]
        public double L5
        {
            get { return this.l5; }
            set { this.l5 = value; }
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
        [TypeConverter(typeof(DistanceConverter))]
        public double D3
        {
            get { return this.d3; }
            set { this.d3 = value; }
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

            double radius1 = this.d1 / 2;
            double radius2 = this.d2 / 2;
            double radius3 = this.d3 / 2;

            Knot k0 = pb.AddKnot(new Point3d(0, 0, 0), 0, 0, radius1, radius1);
            // With defaults k1 is at (0,300) and the arms end at (−250,600) and (250,600).
            Knot k1 = pb.AddKnot(new Point3d(0, this.l1, 0), 0, 0, radius1, radius1);
            Knot k2 = pb.AddKnot(new Point3d(-this.l4, this.l3, 0), 0, 0, radius2, radius2);
            Knot k3 = pb.AddKnot(new Point3d(this.l5, this.l2, 0), 0, 0, radius3, radius3);
            // For the trunk, GetLines finds both arms leaving k1 and builds two planes. For an
            // arm, the trunk already arrives at k1 and the other arm is reversed to arrive there
            // too. Each point takes the plane at the lowest parameter.
            pb.Connect(k0, k1, MakeUpVector(k0, k1));
            pb.Connect(k1, k2, MakeUpVector(k1, k2));
            pb.Connect(k1, k3, MakeUpVector(k1, k3));
            return pb;
        }

        /// <summary>
        /// For the default left arm, direction (−250,300) normalizes to about (−0.64, 0.77, 0) and
        /// gives (−0.77, −0.64, 0).
        /// </summary>
        private Vector3d MakeUpVector(Knot k2, Knot k3)
        {
            Vector3d dir = k3 - k2;
            dir.Normalize();
            return Vector3d.ZAxis.Cross(dir);
        }

        public override System.Drawing.Bitmap GetThumbnail(int width, int height)
        {
            return Glyphs._005;
        }
    }
}
