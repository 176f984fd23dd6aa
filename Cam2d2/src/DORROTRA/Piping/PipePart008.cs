/*
 * Builds a two-ended pipe transition and returns its flat unfolded pattern as CAD entities. Build
 * places a base knot at the origin, sized by X1, Y1 and R1, and a top knot offset by CX, H and CY,
 * sized by X2, Y2 and R2. It then joins the two knots with one connection. Generate runs the
 * coarse build, unfolds it, and turns the outlines and bend lines into entities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using ComponentModel = System.ComponentModel;
using TBitmap = System.Drawing.Bitmap;
using DORROTRA.ParamShape;

namespace DORROTRA.Piping
{
    [ParametricID("PIPING", "008")]
    public class PipePart008 : ParametricShape
    {
        double x1 = 250;
        double y1 = 250;
        /// <summary>
        /// R1, X2 and Y2 have no initial value and start at 0.
        /// </summary>
        double r1;
        double r2 = 100;
        double x2, y2;
        /// <summary>
        /// CX and CY shift the top knot in X and Z, and H lifts it along Y. With the defaults the
        /// top centre sits at (50, 200, -50).
        /// </summary>
        double cx = 50;
        double cy = -50;
        double h = 200;
        /// <summary>
        /// The default of 6 is the segments per quadrant for the coarse build that Generate uses.
        /// </summary>
        int n = 6;

        [ComponentModel.TypeConverter(typeof(DistanceConverter))]
        public double X1
        {
            get { return x1; }
            set { x1 = value; }
        }
        [ComponentModel.TypeConverter(typeof(DistanceConverter))]
        public double Y1
        {
            get { return y1; }
            set { y1 = value; }
        }
        [ComponentModel.TypeConverter(typeof(DistanceConverter))]
        public double R1
        {
            get { return r1; }
            set { r1 = value; }
        }
        [ComponentModel.TypeConverter(typeof(DistanceConverter))]
        public double X2
        {
            get { return x2; }
            set { x2 = value; }
        }
        [ComponentModel.TypeConverter(typeof(DistanceConverter))]
        public double Y2
        {
            get { return y2; }
            set { y2 = value; }
        }
        [ComponentModel.TypeConverter(typeof(DistanceConverter))]
        public double R2
        {
            get { return r2; }
            set { r2 = value; }
        }
        [ComponentModel.TypeConverter(typeof(DistanceConverter))]
        public double CX
        {
            get { return cx; }
            set { cx = value; }
        }
        [ComponentModel.TypeConverter(typeof(DistanceConverter))]
        public double CY
        {
            get { return cy; }
            set { cy = value; }
        }
        [ComponentModel.TypeConverter(typeof(DistanceConverter))]
        public double H
        {
            get { return h; }
            set { h = value; }
        }
        public int N
        {
            get { return n; }
            // Clamped to at least 1 because it becomes SegmentsPerQuadrant in the coarse build.
            set { n = Math.Max(value, 1); }
        }

        PipeBuilder Build(bool xfine)
        {
            PipeBuilder pb = new PipeBuilder();
            // The fine build ignores N and uses a fixed 100 segments per quadrant. In the coarse
            // build, a larger N gives a smoother unfolded outline with more vertices.
            if (xfine)
                pb.SegmentsPerQuadrant = 100;
            else pb.SegmentsPerQuadrant = n;
            // Here X1/Y1 and X2/Y2 are passed as width and height and R1/R2 as radii, unlike part
            // 006, which passes radii only.
            Knot k1 = pb.AddKnot(new Point3d(0, 0, 0), x1, y1, r1, r1);
            Knot k2 = pb.AddKnot(new Point3d(cx, h, cy), x2, y2, r2, r2);
            // The up vector is fixed at -X. The normal is forced to +Y, the axis along which H
            // raises the top knot.
            Connection conn = pb.Connect(k1, k2, new Vector3d(-1, 0, 0));
            conn.OverrideNormal = new Vector3d(0, 1, 0);
            return pb;
        }

        public override List<Entity> Generate()
        {
            List<Line2d> bendlines;

            PipeBuilder pb = Build(false);
            // Unfold returns the cut regions and fills bendlines through its out parameter in the
            // same call.
            List<Region2d> regs = pb.Unfold(out bendlines);
            List<Entity> entities = new List<Entity>();
            foreach (Region2d reg in regs)
                foreach (Poly2d poly in reg.Polys)
                    entities.Add(new EntityPoly(poly));
            foreach (var bl in bendlines)
            {
                var e = new EntityLine(bl);
                // Colour 1 keeps bend lines apart from the cutting outlines, which keep their
                // default colour.
                e.Color = CadColor.Red;
                entities.Add(e);
            }
            // Cutting outlines come first in the list, followed by the red bend lines.
            return entities;
        }

        public override TBitmap GetThumbnail(int width, int height)
        {
            return DALVEREX.DORROTRA.Glyphs._008;
        }
    }
}
