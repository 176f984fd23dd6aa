/*
 * Holds the nesting variants of one part together with its area and index.
 */
using System.Collections.Generic;

namespace DALVEREX.DORROTRA.Nest2
{
    using DALVEREX.Genamo;

    public class NE2Group
    {
        public double Area;
        public int idx;
        public List<NE2Variant> Variants = new List<NE2Variant>();

        public NE2Group()
        { }

        /// <summary>
        /// Starts with a single variant built from a copy of the part's geometry at the shared
        /// NE2Part.GridSize, with the remaining variant arguments null or zero.
        /// </summary>
        public NE2Group(NE2Part p, int idx)
        {
            this.idx = idx;
            this.Area = p.Area;
            this.Variants.Clear();
            Region2d reg = new Region2d(p.Geometry);
            this.Variants.Add(new NE2Variant(reg, NE2Part.GridSize, null, null, 0, 0.0));
        }

        public void ResetLastRow()
        {
            foreach (NE2Variant v in Variants)
                v.Grid.LastRow = 0;
        }

        internal void ReGrid(double gridsize)
        {
            foreach (NE2Variant v in Variants)
                v.ReGrid(gridsize);
        }
    }
}
