/*
 * Wraps either a 3D segment or a contour together with its bounding extents, so that both kinds
 * can be stored in and collected from the same GeometryGrid3d.
 */
using devDept.Geometry;
using DALVEREX.Genamo;

namespace Cam2d2.Bev5xV2
{
    class AutoGridObj : IExtents3d
    {
        public Segment3D s;
        public EntityContour c;

        /// <summary>
        /// Stays empty when the parameterless constructor is used, and then neither s nor c is set.
        /// </summary>
        private DALVEREX.Genamo.Extents3d bb = new DALVEREX.Genamo.Extents3d();

        public AutoGridObj() { }

        public AutoGridObj(Segment3D s)
        {
            this.s = s;
            bb = new DALVEREX.Genamo.Extents3d(s.P0.X, s.P0.Y, s.P0.Z, s.P1.X, s.P1.Y, s.P1.Z);
        }

        public AutoGridObj(EntityContour c)
        {
            this.c = c;
            bb = new DALVEREX.Genamo.Extents3d(c.BoxMin.X, c.BoxMin.Y, c.BoxMin.Z, c.BoxMax.X, c.BoxMax.Y, c.BoxMax.Z);
        }

        public DALVEREX.Genamo.Extents3d Extents { get { return bb; } }
    }
}
