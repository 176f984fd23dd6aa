using System.Collections.Generic;

namespace DALVEREX.Genamo
{
    /// <summary>
    /// Finds the pairs of added objects whose boxes overlap, sweeping left to right, and hands each
    /// pair (the one met first as o1) to a callback.
    /// </summary>
    public class PlaneSweep2d
    {
        private List<Pair<IExtents2d, int>> objects = new List<Pair<IExtents2d, int>>();

        public void Add(IExtents2d obj, int id)
        {
            objects.Add(new Pair<IExtents2d, int>(obj, id));
        }

        /// <summary>
        /// True when a callback stopped the sweep or reported a find (see PlaneSweepResult).
        /// </summary>
        public bool Sweep(PlaneSweepCallback callback, ref List<PlaneSweepIntersection> res)
        {
            List<Pair<Extents2d, Pair<IExtents2d, int>>> items = new List<Pair<Extents2d, Pair<IExtents2d, int>>>();
            foreach (Pair<IExtents2d, int> o in objects)
                items.Add(new Pair<Extents2d, Pair<IExtents2d, int>>(o.First.Extents, o));
            items.Sort((a, b) => a.First.Left.CompareTo(b.First.Left));

            bool found = false;
            List<Pair<Extents2d, Pair<IExtents2d, int>>> active = new List<Pair<Extents2d, Pair<IExtents2d, int>>>();
            foreach (Pair<Extents2d, Pair<IExtents2d, int>> item in items)
            {
                Extents2d e = item.First;
                active.RemoveAll(a => a.First.Right < e.Left);
                foreach (Pair<Extents2d, Pair<IExtents2d, int>> a in active)
                {
                    if (a.First.Bottom > e.Top || e.Bottom > a.First.Top)
                        continue;
                    PlaneSweepResult r = callback(a.Second.First, item.Second.First, a.Second.Second, item.Second.Second, ref res);
                    if (r == PlaneSweepResult.Abort)
                        return true;
                    if (r == PlaneSweepResult.Register)
                        found = true;
                }
                active.Add(item);
            }
            return found;
        }
    }
}
