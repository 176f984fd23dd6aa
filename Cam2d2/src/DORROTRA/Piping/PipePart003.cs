/*
 * Defines parametric shape 003, a right-angle elbow of two runs in the XY plane: up Y for L2, then
 * along +X for L1. The corner knot takes the mean of the two end radii, so D1 = 150 and D2 = 100
 * give radii 75, 62.5 and 50. Generate unfolds the built pipe into polyline entities, and the
 * thumbnail is a fixed glyph.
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
    [ParametricID("PIPING", "003")]
    public class PipePart003 : ParametricShape
    {
        private double d1=150;
        private double d2=150;
        private double l1=250;
        private double l2=200;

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

            Knot k0 = pb.AddKnot(new Point3d(0, 0, 0), 0, 0, radius1, radius1);
            // Being shared, k1 is where GetLines mitres both runs on the plane with normal (0.5,
            // 0.5, 0), the average of +Y and +X.
            Knot k1 = pb.AddKnot(new Point3d(0, this.l2, 0), 0, 0, (radius1+radius2)/2, (radius1 + radius2) / 2);
            Knot k2 = pb.AddKnot(new Point3d(this.l1, this.l2, 0), 0, 0, radius2, radius2);
            pb.Connect(k0, k1, MakeUpVector(k0,k1));
            pb.Connect(k1, k2, MakeUpVector(k1, k2));
            return pb;
        }

        /// <summary>
        /// Horizontal perpendicular of the run: Z crossed with its unit direction.
        /// </summary>
        private Vector3d MakeUpVector(Knot k2, Knot k3)
        {
            Vector3d dir = k3 - k2;
            dir.Normalize();
            return Vector3d.ZAxis.Cross(dir);
        }

        public override System.Drawing.Bitmap GetThumbnail(int width, int height)
        {
            return Glyphs._003;
        }
    }
}
