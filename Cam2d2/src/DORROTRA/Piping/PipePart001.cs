/*
 * Defines parametric piping shape 001: a straight tapered run up the Y axis for H, diameter D2 at
 * the bottom and D1 at the top. Generate builds the pipe, unfolds it into flat regions and turns
 * every polygon of every region into a polyline entity. The thumbnail is a fixed glyph whatever
 * size is requested.
 */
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
    [ParametricID("PIPING", "001")]
    public class PipePart001 : ParametricShape
    {
        double h = 100;
        double d1 = 50;
        double d2 = 100;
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
            // Generate always passes false, so the builder keeps its own segment count.
            if (xfine)
                pb.SegmentsPerQuadrant = 100;

            Knot k0 = pb.AddKnot(new Point3d(0, 0, 0), 0, 0, d2 / 2, d2 / 2);
            Knot k1 = pb.AddKnot(new Point3d(0, h, 0), 0, 0, d1 / 2, d1 / 2);
            // Up vector -X is perpendicular to the run's +Y direction; it equals what MakeUpVector
            // gives in the other parts.
            pb.Connect(k0, k1, new Vector3d(-1, 0, 0));

            return pb;
        }

        public override System.Drawing.Bitmap GetThumbnail(int width, int height)
        {
            return Glyphs._001;
        }

        [TypeConverter(typeof(DistanceConverter))]
        public double H
        {
            get { return this.h; }
            set { this.h = value; }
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
    }
}
