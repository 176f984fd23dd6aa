/*
 * Holds one part's outline, prepared in the sheet's frame for each allowed rotation and mirror
 * combination. Unless the region is already transformed, the constructor centres it on its
 * centroid and records that translation. It removes near-duplicate rotations and builds a region
 * and extents for each remaining one, so rots, Regions and Extents stay index-aligned. Idx comes
 * from a static counter shared by all parts.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System.Collections.Generic;

namespace DALVEREX.Nest
{
    public class NFPSPart
    {
        /// <summary>
        /// Taken from PartCount and then incremented, so indices follow creation order.
        /// </summary>
        public int Idx = -1;
        public static int PartCount;
        public LinkListNode<Entity> ent;
        public Matrix2d mat = new Matrix2d();
        public Matrix2d sheet;
        public int Priority;
        public double area, length;
        /// <summary>
        /// Each entry is (angle, mirrored); index i matches Regions[i] and Extents[i].
        /// </summary>
        public List<Pair<double, bool>> rots = new List<Pair<double, bool>>();
        public List<Extents2d> Extents = new List<Extents2d>();
        public List<Region2d> Regions = new List<Region2d>();

        /// <summary>
        /// Returns the first index with the same mirror flag and an angle equal under
        /// Calc.AngleEquals, or -1 when none matches.
        /// </summary>
        public int RotIndexOf(double r, bool m)
        {
            for (int i = 0; i < rots.Count; ++i)
            {
                if (m == rots[i].Second && Calc.AngleEquals(rots[i].First, r))
                {
                    return i;
                }
            }
            return -1;
        }
        public NFPSPart(Region2d r, LinkListNode<Entity> ent, double area, List<Pair<double, bool>> rots,
            Matrix2d sheet, bool transformed, int priority)
        {
            this.area = area;
            // Length comes from the first polygon of the region only.
            this.length = r[0].Length;
            this.ent = ent;
            this.sheet = sheet;
            this.Priority = priority;
            var original = new Region2d(r);
            var cg = original.Centroid;
            if (!transformed)
            {
                original.Translate(-cg.x, -cg.y);
                this.mat = Matrix2d.CreateTranslation(-cg.x, -cg.y);

            }
            foreach (var rot in rots)
            {
                AddRot(rot.First, rot.Second);
            }
            // An empty rotation list becomes a single unrotated, unmirrored entry.
            if (this.rots.Count <= 0)
                this.rots.Add(new Pair<double, bool>(0, false));

            Idx = PartCount++;

            var oreg = new Region2d(original);
            // The mirrored copy is reflected about the x axis through the origin, and its polygons
            // are reversed to restore winding.
            oreg.Mirror(Point2d.Origo, new Point2d(1, 0));
            oreg.ReversePolys();

            for (int i = 0; i < this.rots.Count; ++i)
            {
                var nr = !this.rots[i].Second ? new Region2d(original) : new Region2d(oreg);
                if (!transformed)
                {
                    // Rotation is applied before the sheet transform; a mirroring sheet flips
                    // winding again, so the polygons are reversed once more.
                    nr.Transform(Matrix2d.CreateRotation(this.rots[i].First) * sheet);
                    if (sheet.IsMirroring())
                    {
                        nr.ReversePolys();
                    }
                }
                this.Regions.Add(nr);
                this.Extents.Add(nr.Extents);
            }
        }

        private void AddRot(double r, bool m)
        {
            var r1 = Calc.NormalizeAngle(r);
            for (int i = 0; i < this.rots.Count; ++i)
            {
                // Rotations with the same mirror flag that lie within 3 degrees of an existing one
                // are dropped; for example, 0.02 rad (about 1.1°) next to 0 is skipped.
                if (m == rots[i].Second && Calc.Equals(rots[i].First, r1, 3 * Calc.deg2rad))
                {
                    return;
                }
            }
            this.rots.Add(new Pair<double, bool>(r1, m));
        }
    }

}
