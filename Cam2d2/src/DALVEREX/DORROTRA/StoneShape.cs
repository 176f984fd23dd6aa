/*
 * Holds the placement data for stone matching. StoneTab pairs a sheet and its flattened outline
 * with the shapes laid on it. StoneShape keeps a part's untransformed, flattened region, a drawing
 * path, and a clearance offset region with its own path. Moves and rotations accumulate in trans
 * and are applied only when a placed copy is needed: ToRegion, TransformPoint and Overlaps use it
 * forward, and IsIn uses it inverted.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DALVEREX.Genamo;
using Turtle;
using Cam2d2;
using Point2d = DALVEREX.Genamo.Point2d;

namespace DALVEREX.DORROTRA
{
    public class StoneTab
    {
        //图块形状
        public EntitySheet sheet;
        public Region2d sheetregion;
        public List<StoneShape> shapes;
        public Transform2 Transform;
        public int Color = 255;
        public int Opactiy = 20;

        public StoneTab(EntitySheet s)
        {
            sheet = s;
            // The sheet is flattened with the same 0.04 tolerance that the shapes use.
            sheetregion = s.Geometry.Flatten(0.04, FlattenMode.OnlyUnstableEdges);
            shapes = new List<StoneShape>();
            Transform = Transform2.Identity;
        }
    }

    public class StoneShape
    {
        public EntityPart prt;
        public Region2d region;
        public Region2d offset;
        public GFXPath path;
        public GFXPath offsetpath;

        public Image Image { get; set; }
        public bool Selected { get; set; }
        public Transform2 trans = Transform2.Identity;
        public Transform2 movetrans = Transform2.Identity;
        public StoneShape(EntityPart prt)
        {
            this.prt = prt;
            region = prt.ToRegion();
            region = region.Flatten(0.04, FlattenMode.OnlyUnstableEdges);
            path = DirectDrawUtil.ToPath(region);
            // Every new shape starts with a clearance offset of 4.
            Offset(4);
        }

        /// <summary>
        /// With a radius of zero or less, the offset is a plain copy of the region. Otherwise the
        /// last argument is five times the radius, so a radius of 4 gives 20. offsetpath is rebuilt
        /// in both cases, so it always matches offset.
        /// </summary>
        public void Offset(double radius)
        {
            if (radius <= 0)
                offset = new Region2d(region);
            else
            {
                offset = region.OffsetUnion(radius, OffsetGapType.Round, radius * 5);
                offset = offset.Flatten(0.04, FlattenMode.OnlyUnstableEdges);
            }
            offsetpath = DirectDrawUtil.ToPath(offset);
        }

        public Region2d ToRegion()
        {
            // The region is copied, so the stored region stays untransformed.
            var r = new Region2d(region);
            r.Transform(DirectDrawUtil.TransformToMatrix(trans));
            return r;
        }

        public void Translate(double dx, double dy)
        {
            trans *= Transform2.Translate(dx, dy);
        }

        public bool IsIn(Point2d pt)
        {
            // The point is mapped back into local coordinates, so it can be tested against the
            // untransformed region.
            trans.ApplyInverse(pt.x, pt.y, out var x, out var y, true);
            return region.Contains(new Point2d(x, y));
        }

        internal Point2d TransformPoint(Point2d p)
        {
            trans.Apply(p.x, p.y, out var x, out var y, true);
            return new Point2d(x, y);
        }

        internal void Rotate90(Point2d pos)
        {
            // Rotates a quarter turn about pos, composed onto the existing placement.
            trans *= Transform2.Rotate(Math.PI / 2, pos.x, pos.y);
        }

        internal bool Overlaps(Extents2d bb)
        {
            // This local shadows the field, so the tests below use the placed outline.
            var region = ToRegion();
            var extent = region.Extents;
            if (!bb.Overlaps(extent))
                return false;
            if (bb.Contains(extent))
                return true;
            // This catches a box that lies wholly inside the region, which has no boundary
            // crossings.
            if (region.Contains(bb.BottomLeft))
                return true;
            List<Point2d> temp = new List<Point2d>();
            if (Intersect2d.RegionPoly(region, bb.ToPoly(), temp) > 0)
                return true;
            return false;
        }
    }

}
