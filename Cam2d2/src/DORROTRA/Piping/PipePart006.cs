/*
 * A parametric piping part made from one connection between two knots. One knot sits at the origin
 * with half-sizes x1/2 and y1/2; the other sits at (cx, h, cy) with half-sizes x2/2 and y2/2.
 * Generate builds this at the default quad density, unfolds it and returns every unfolded polygon
 * as an entity, without the bend lines. The distance properties are edited through
 * DistanceConverter, so their stored values are millimetres.
 */
using System.Collections.Generic;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using ComponentModel = System.ComponentModel;
using TBitmap = System.Drawing.Bitmap;
using DORROTRA.ParamShape;

namespace DORROTRA.Piping
{
    [ParametricID("PIPING", "006")]
    public class PipePart006 : ParametricShape
    {
        double x1 = 100;
        double y1 = 150;
        double x2 = 50;
        double y2 = 70;
        double cx = 20;
        double cy = 0.0;
        double h = 120;

        /// <summary>
        /// Text typed here is read in default linear units and stored in millimetres.
        /// </summary>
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

        /// <summary>
        /// xfine raises the density to 100 quads per quadrant; Generate passes false, keeping the
        /// builder's default of 12.
        /// </summary>
        PipeBuilder Build(bool xfine)
        {
            PipeBuilder pb = new PipeBuilder();
            if (xfine)
                pb.SegmentsPerQuadrant = 100;
            Knot k1 = pb.AddKnot(new Point3d(0,0,0),0,0, x1/2, y1/2);
            // CY is used as the z coordinate, while h is the height along y.
            Knot k2 = pb.AddKnot(new Point3d(cx, h, cy), 0, 0, x2/2, y2/2);
            // With (-1,0,0) as the up vector and (0,1,0) as the override normal, the result
            // matches what PipePart007's MakeUpVector gives for a pipe along +Y.
            Connection conn = pb.Connect(k1, k2, new Vector3d(-1,0,0));
            conn.OverrideNormal = new Vector3d(0,1,0);
            return pb;
        }


        /// <summary>
        /// Every polygon of every unfolded region becomes one entity, holes and outline alike.
        /// </summary>
        public override List<Entity> Generate()
        {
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
            // The same stored glyph is returned whatever width and height are requested.
            return DALVEREX.DORROTRA.Glyphs._006;
        }

    }
}
