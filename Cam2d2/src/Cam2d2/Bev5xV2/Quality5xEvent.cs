using System;
using System.Collections.Generic;
using System.Windows.Forms;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;

namespace Cam2d2.Bev5xV2
{
    /// <summary>
    /// Paints cutting qualities on sections of a toolpath: the user picks where a section starts
    /// and ends on the path, and it gets the quality chosen among the options (the path's own
    /// until another is chosen). Clear removes every section; Accept ends.
    /// </summary>
    public class Quality5xEvent : Event3d5x
    {
        EntityToolPath tp;

        public Quality5xEvent(string Caption, EntityToolPath tp) : base(Caption)
        {
            this.tp = tp;
        }

        protected override void Startup()
        {
            ToolPathBlock block = tp.GetBlock(null);
            Quality quality = tp.Settings.Quality;
            Dictionary<EventOption, Quality> qualities = new Dictionary<EventOption, Quality>();
            List<EventOption> options = new List<EventOption>();
            for (Quality q = Quality.XRough; q <= Quality.XFine; q++)
            {
                EventOption o = new EventOption(BevAPI.AllocateShortCut(), new QualityCombo.Item<Quality>(q).ToString(), new ShortKey(Keys.D1 + (int)q));
                qualities[o] = q;
                options.Add(o);
            }
            EventOption clear = new EventOption(BevAPI.AllocateShortCut(), LTF.Delete, new ShortKey(Keys.C));
            options.Add(clear);
            options.Add(Accept);
            try
            {
                Point3D start = null;
                while (true)
                {
                    CompositeCurve path = tp.GetSubcurve().ToCompositeCurve();
                    Point3D pt = BevAPI.GetPointOnCurve(Caption + " " + new QualityCombo.Item<Quality>(quality).ToString(), start, null,
                        out EventOption option, out int idx, options, path);
                    if (option != null && qualities.ContainsKey(option))
                    {
                        quality = qualities[option];
                        continue;
                    }
                    if (option == clear)
                    {
                        block.Qualities.Clear();
                        start = null;
                        tp.Recalculate();
                        continue;
                    }
                    if (option != null || pt == null)
                    {
                        break;
                    }
                    if (start == null)
                    {
                        start = pt;
                        continue;
                    }
                    SetSection(block, Param(block, start), Param(block, pt), quality);
                    start = null;
                    tp.Recalculate();
                    BevAPI.Invalidate();
                }
            }
            catch (BreakCommandException)
            {
            }
            End();
        }

        /// <summary>
        /// The parameter (0 to 1) on the block's path of a picked world point.
        /// </summary>
        double Param(ToolPathBlock block, Point3D world)
        {
            Transformation inv = (Transformation)tp.Transformation.Clone();
            inv.Invert();
            Point3D local = (Point3D)world.Clone();
            local.TransformBy(inv);
            return block.SubCurve.Param(block.SubCurve.ClosestPointTo(local));
        }

        /// <summary>
        /// Gives the section between the two parameters the quality q; the sections it covers are
        /// cut back, so the list stays sorted and without overlaps as QualityCount reads it.
        /// </summary>
        static void SetSection(ToolPathBlock block, double p1, double p2, Quality q)
        {
            double l = Math.Min(p1, p2), r = Math.Max(p1, p2);
            if (r - l <= 1e-9)
                return;
            List<Pair<Interval, Quality>> res = new List<Pair<Interval, Quality>>();
            foreach (Pair<Interval, Quality> s in block.Qualities)
            {
                if (s.First.Left < l)
                    res.Add(new Pair<Interval, Quality>(new Interval(s.First.Left, Math.Min(s.First.Right, l)), s.Second));
                if (s.First.Right > r)
                    res.Add(new Pair<Interval, Quality>(new Interval(Math.Max(s.First.Left, r), s.First.Right), s.Second));
            }
            res.Add(new Pair<Interval, Quality>(new Interval(l, r), q));
            res.Sort((a, b) => a.First.Left.CompareTo(b.First.Left));
            block.Qualities.Clear();
            block.Qualities.AddRange(res);
        }
    }
}
