/*
 * A parametric branched piping part made from two connections. A main pipe runs up the y axis from
 * the origin to (0, h1, 0), going from diameter d1 to d2. A branch of diameter d3 leaves a
 * junction on the main pipe and ends at (l, h2, 0). The junction's position is computed from the
 * angle a so that the branch rises at that angle. Generate nudges d3 before building, unfolds the
 * result and returns its polygons as entities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using ComponentModel = System.ComponentModel;
using Drawing2D = System.Drawing.Drawing2D;
using TBitmap = System.Drawing.Bitmap;
using TFont = System.Drawing.Font;
using TSize = System.Drawing.Size;
using DORROTRA.ParamShape;

namespace DORROTRA.Piping
{
    [ParametricID("PIPING", "007")]
    public class PipePart007 : ParametricShape
    {
        double l = 214;
        double h1 = 300;
        double h2 = 264;
        double d1 = 300;
        double d2 = 280;
        double d3 = 100;
        double a = Math.PI / 4;

        [ComponentModel.TypeConverter(typeof(DistanceConverter))]
        public double L
        {
            get { return l; }
            set { l = value; }
        }
        [ComponentModel.TypeConverter(typeof(DistanceConverter))]
        public double H1
        {
            get { return h1; }
            set { h1 = value; }
        }
        [ComponentModel.TypeConverter(typeof(DistanceConverter))]
        public double H2
        {
            get { return h2; }
            set { h2 = value; }
        }
        [ComponentModel.TypeConverter(typeof(DistanceConverter))]
        public double D1
        {
            get { return d1; }
            set { d1 = value; }
        }
        [ComponentModel.TypeConverter(typeof(DistanceConverter))]
        public double D2
        {
            get { return d2; }
            set { d2 = value; }
        }
        [ComponentModel.TypeConverter(typeof(DistanceConverter))]
        public double D3
        {
            get { return d3; }
            set { d3 = value; }
        }
        /// <summary>
        /// Text typed here is read in default angular units and stored as counterclockwise radians;
        /// the default is π/4.
        /// </summary>
        [ComponentModel.TypeConverter(typeof(AngleConverter))]
        public double A
        {
            get { return a; }
            set { a = value; }
        }

        PipeBuilder Build(bool xfine)
        {
            PipeBuilder pb = new PipeBuilder();
            if (xfine)
                pb.SegmentsPerQuadrant = 100;
            double r1 = d1 / 2;
            double r2 = d2 / 2;
            double r3 = d3 / 2;
            // Gives the junction height h2 − tan(a)·l as a fraction of h1. With the defaults,
            // tan(π/4)=1 and (264 − 214)/300 ≈ 0.167, a height of 50, so the branch rises 214 over
            // a run of 214, which is 45°. If tan(a)·l exceeds h2, the fraction is negative.
            double h = (h2 - Math.Tan(a) * l) / h1;
            Knot k40 = pb.AddKnot(new Point3d(0, 0, 0), 0, 0, r1, r1); // end of f40
            Knot k80 = pb.AddKnot(new Point3d(0, h1, 0), 0, 0, r2, r2); // start of 80
            Connection conn80 = pb.Connect(k40, k80, MakeUpVector(k40, k80));
            Knot k100 = pb.AddKnot(new Point3d(l, h2, 0), 0, 0, r3, r3); // end of 100
            // The junction knot gets the branch's radius r3 for both sizes, so the branch starts
            // at its own diameter.
            Knot k100j = pb.AddJunction(conn80, h, 0, 0, r3, r3);
            pb.Connect(k100j, k100, MakeUpVector(k100j, k100));
            return pb;
        }

        /// <summary>
        /// Takes the unit direction from k2 to k3 and crosses the Z axis with it. For the main pipe
        /// along +Y this gives (-1,0,0). For the default branch, direction (1,1,0)/√2, it gives
        /// (-1,1,0)/√2.
        /// </summary>
        Vector3d MakeUpVector(Knot k2, Knot k3)
        {
            Vector3d uphill = k3 - k2;
            uphill.Normalize();
            Vector3d updir = Vector3d.ZAxis.Cross(uphill);
            return updir;
        }


        public override List<Entity> Generate()
        {
            if (Calc.Equals(d1, d2, 0.01) && Calc.Equals(d1, d3, 0.01))
                d3 = Math.Min(d1, d3) - 0.01; //Unfolding fails if all the pipes have the same diameter
            PipeBuilder pb = Build(false);
            List<Region2d> regs = pb.Unfold();
            List<Entity> entities = new List<Entity>();
            foreach (Region2d reg in regs)
                foreach (Poly2d poly in reg.Polys)
                    entities.Add(new EntityPoly(poly));
            return entities;
        }

        public override TBitmap GetThumbnail(int width, int height)
        {
            // The same stored glyph is returned whatever size is asked for.
            return DALVEREX.DORROTRA.Glyphs._007;
        }

    }
}
