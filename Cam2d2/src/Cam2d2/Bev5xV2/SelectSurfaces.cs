/*
 * Lets the user toggle surfaces in the viewport by clicking and shows the outer boundary of the
 * current selection as thick red curves. Startup caches each surface's edges in dict, OnMouseMove
 * recolours the surface under the cursor, and OnMouseDown rebuilds SelectedCurves after each
 * toggle. The rebuild gathers the cached edges of every selected surface, drops pairs of edges
 * that lie on top of each other (shared borders), and chains what is left into CompositeCurve
 * loops. DrawOverlay then draws those loops, and Cleanup restores the normal colour on all
 * surfaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Graphics;
using devDept.Eyeshot.Entities;
using System.Windows.Forms;
using devDept.Geometry;
using ad;
using System.Drawing;
using devDept.Eyeshot;
using DALVEREX.DORROTRA;
using Point = System.Drawing.Point;
using Entity = devDept.Eyeshot.Entities.Entity;

namespace Cam2d2.Bev5xV2
{
    class SelectSurfaces : Event3d5x
    {
        /// <summary>
        /// Surface last painted with a hover colour; it is repainted with its normal or selected
        /// colour when the cursor leaves it.
        /// </summary>
        Surface Current;
        /// <summary>
        /// Edges per surface, filled once in Startup; OnMouseDown looks surfaces up here, so only
        /// surfaces present at Startup can contribute edges.
        /// </summary>
        Dictionary<Surface, List<ICurve>> dict = new Dictionary<Surface, List<ICurve>>();
        public List<CompositeCurve> SelectedCurves = new List<CompositeCurve>();
        public List<Surface> SelectedSurfaces = new List<Surface>();
        public SelectSurfaces(string Caption) : base(Caption)
        {
        }

        protected override void Startup()
        {
            AddOption(Event3d5x.Accept);
            foreach (Entity e in BevAPI.Viewport.Entities)
            {
                if (e is Surface)
                {
                    Surface srf = e as Surface;
                    dict[srf] = new List<ICurve>(srf.ExtractEdges());
                }
            }
        }
        public override void Cleanup()
        {
            foreach (Entity e in BevAPI.Viewport.Entities)
            {
                if (e is Surface)
                {
                    e.Color = NormalColor();
                }
            }
            base.Cleanup();
        }
        /// <summary>
        /// Hover colour depends on selection state, so a selected surface stays distinguishable
        /// while highlighted and returns to SelectedColor when the cursor moves off.
        /// </summary>
        public override void OnMouseMove(Point point)
        {
            int index = vp.GetEntityUnderMouseCursor(point, true);
            if (index < 0)
            {
                if (Current != null)
                {
                    Current.Color = SelectedSurfaces.Contains(Current) ? SelectedColor() : NormalColor();
                    vp.Invalidate();
                }
                return;
            }
            Surface s = vp.Entities[index] as Surface;
            if (Current != null && s != Current)
            {
                Current.Color = SelectedSurfaces.Contains(Current) ? SelectedColor() : NormalColor();
            }
            Current = s;
            if (Current != null)
            {
                Current.Color = SelectedSurfaces.Contains(Current) ? HighlightSelectedColor() : HighlightColor();
            }
            vp.Invalidate();
        }
        private Color NormalColor()
        {
            return BevAPI.MainForm.GetSurfaceColor();
        }
        /// <summary>
        /// Alpha follows the surface colour only when it is fully opaque; any translucent alpha
        /// becomes 200, e.g. a surface alpha of 100 yields a highlight alpha of 200.
        /// </summary>
        private Color HighlightColor()
        {
            Color c = BevAPI.MainForm.GetSurfaceColor();
            int a = c.A;
            if (a < 255)
            {
                a = 200;
            }
            return Color.FromArgb(a, 50, 50, 55);
        }
        private Color HighlightSelectedColor()
        {
            Color c = BevAPI.MainForm.GetSurfaceColor();
            int a = c.A;
            if (a < 255)
            {
                a = 200;
            }
            return Color.FromArgb(a, 13, 15, 86);
        }
        private Color SelectedColor()
        {
            Color c = BevAPI.MainForm.GetSurfaceColor();
            int a = c.A;
            if (a < 255)
            {
                a = 200;
            }
            return Color.FromArgb(a, 128, 125, 224);
        }
        /// <summary>
        /// A click toggles the surface in SelectedSurfaces, then recomputes the boundary from
        /// scratch over the whole selection rather than updating it incrementally.
        /// </summary>
        public override void OnMouseDown(Point point, MouseEventArgs e)
        {
            int index = vp.GetEntityUnderMouseCursor(point, true);
            if (index < 0)
            {
                return;
            }
            Surface s = vp.Entities[index] as Surface;
            if (s == null)
            {
                return;
            }
            if (SelectedSurfaces.Contains(s))
            {
                s.Color = NormalColor();
                SelectedSurfaces.Remove(s);
            }
            else
            {
                s.Color = SelectedColor();
                SelectedSurfaces.Add(s);
            }

            // Edges of neighbouring selected surfaces appear twice here, once from each surface;
            // RemoveOverlappingCurves deletes both copies so only the outer outline remains.
            List<ICurve> l = new List<ICurve>();
            foreach (Surface srf in SelectedSurfaces)
            {
                l.AddRange(dict[srf]);
            }

            RemoveOverlappingCurves(ref l);
            SelectedCurves = JoinCurves(l, 0.001);
            // Clearing Current stops the next mouse move from overwriting the colour just set by
            // the toggle.
            Current = null;
            vp.Invalidate();
        }
        public override void DrawOverlay(DrawSceneParams myParams)
        {
            vp.RenderContext.SetColorWireframe(Color.Red);
            vp.RenderContext.EnableThickLines();
            vp.RenderContext.SetLineSize(3, true);
            foreach (CompositeCurve c in SelectedCurves)
            {
                vp.Draw(c);
            }
            base.DrawOverlay(myParams);
        }
        /// <summary>
        /// Pairwise scan that nulls both members of the first matching pair found for curves[i], so
        /// each shared edge disappears entirely; survivors are collected in order into a new list
        /// that replaces the caller's.
        /// </summary>
        void RemoveOverlappingCurves(ref List<ICurve> curves)
        {
            List<ICurve> l = new List<ICurve>();
            for (int i = 0; i < curves.Count; i++)
            {
                if (curves[i] == null)
                {
                    continue;
                }
                for (int j = i + 1; j < curves.Count; j++)
                {
                    if (curves[j] == null)
                    {
                        continue;
                    }
                    if (IsAdjacent(curves[i], curves[j], 0.1))
                    {
                        curves[i] = null;
                        curves[j] = null;
                        break;
                    }
                }
                if (curves[i] != null)
                {
                    l.Add(curves[i]);
                }
            }
            curves = l;
        }
        /// <summary>
        /// True when a and b trace the same path within acc, in either direction: bounding boxes
        /// must overlap, matching endpoints must coincide, and the midpoint of a must lie on b.
        /// </summary>
        bool IsAdjacent(ICurve a, ICurve b, double acc)
        {
            Entity A = a as Entity;
            Entity B = b as Entity;
            // Bounding boxes are only available after Regen, so curves without one are regenerated
            // before their extents are compared.
            if (A.BoxMin == null)
            {
                A.Regen(vp.GetVisualRefinementDeviation());
            }
            if (B.BoxMin == null)
            {
                B.Regen(vp.GetVisualRefinementDeviation());
            }

            Extents3d ext1 = new Extents3d(
                (a as Entity).BoxMin,
                (a as Entity).BoxMax
            );
            Extents3d ext2 = new Extents3d(
                (b as Entity).BoxMin,
                (b as Entity).BoxMax
            );

            if (!ext1.Overlaps(ext2))
            {
                return false;
            }

            double d1 = a.StartPoint.DistanceTo(b.EndPoint);
            double d2 = a.EndPoint.DistanceTo(b.StartPoint);
            
            double d3 = a.StartPoint.DistanceTo(b.StartPoint);
            double d4 = a.EndPoint.DistanceTo(b.EndPoint);

            // First branch handles opposite directions (a's start on b's end and vice versa), the
            // second the same direction.
            if (d1 < acc && d2 < acc)
            {
         
                // Requires the crossed endpoint distances to be no smaller than the matched ones,
                // so a curve shorter than acc, whose endpoints all lie close together, is not
                // treated as opposite to any tiny neighbour.
                if (BevAPI.GreaterEqual(d3, d1)
                    && BevAPI.GreaterEqual(d3, d2)
                    && BevAPI.GreaterEqual(d4, d1)
                    && BevAPI.GreaterEqual(d4, d2))
                {
                    // Endpoints alone cannot tell apart two different curves joining the same
                    // points, such as two arcs bulging opposite ways; projecting a's midpoint onto
                    // b rejects them.
                    Point3D pt1 = a.PointAt(a.Domain.Mid);
                    double t;
                    b.Project(pt1, out t);
                    Point3D pt2 = b.PointAt(t);
                    if (pt1.DistanceTo(pt2) < acc)
                    {
                        return true;
                    }
                }
            }
            else if (d3 < acc && d4 < acc)
            {
                if (
                    BevAPI.GreaterEqual(d1, d3)
                    && BevAPI.GreaterEqual(d1, d4)
                    && BevAPI.GreaterEqual(d2, d3)
                    && BevAPI.GreaterEqual(d2, d4)
                    )
                {
                    Point3D pt1 = a.PointAt(a.Domain.Mid);
                    double t;
                    b.Project(pt1, out t);
                    Point3D pt2 = b.PointAt(t);
                    if (pt1.DistanceTo(pt2) < acc)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Consumes the passed list: each loop starts from the first remaining curve and grows
        /// greedily until FindNextAndRemove stops, so open chains also become a CompositeCurve.
        /// </summary>
        List<CompositeCurve> JoinCurves(List<ICurve> curves, double acc)
        {
            List<CompositeCurve> l = new List<CompositeCurve>();
            while (curves.Count > 0)
            {
                List<ICurve> loop = new List<ICurve> { curves[0] };
                curves.RemoveAt(0);
                do { } while (FindNextAndRemove(curves, loop, acc));
                l.Add(new CompositeCurve(loop));
            }
            return l;
        }
        private bool FindNextAndRemove(List<ICurve> curves, List<ICurve> loop, double acc)
        {
            if (curves.Count <= 0)
            {
                return false;
            }
            // Gap between the loop's own ends; below acc the loop is closed and growth stops.
            double e = loop[0].StartPoint.DistanceTo(loop[loop.Count - 1].EndPoint);
            if (e < acc)
            {
                return false;
            }

            int i = -1;
            double d = double.MaxValue;
            Point3D p1 = loop[loop.Count - 1].EndPoint;
            Point3D p2 = loop[0].StartPoint;
            for (int j = 0; j < curves.Count; j++)
            {
                double d1 = curves[j].StartPoint.DistanceTo(p1);
                double d2 = curves[j].EndPoint.DistanceTo(p1);

                double d3 = curves[j].StartPoint.DistanceTo(p2);
                double d4 = curves[j].EndPoint.DistanceTo(p2);

                double l = BevAPI.Min(d1, d2, d3, d4);
                if (l < d)
                {
                    i = j;
                    d = l;
                }
            }
            if (i < 0)
            {
                return false;
            }
            // Stops when the loop's ends are closer to each other than to any remaining curve,
            // e.g. a gap of 0.5 against a nearest candidate at 2.0 ends the chain.
            if (e < d)
            {
                return false;
            }
            AddCurve(loop, curves[i]);
            curves.RemoveAt(i);
            return true;
        }

        /// <summary>
        /// Attaches c at whichever loop end its nearest endpoint touches, reversing c in place when
        /// needed; because the edges come from dict, the cached edge objects keep the reversed
        /// direction.
        /// </summary>
        private void AddCurve(List<ICurve> loop, ICurve c)
        {
            Point3D p1 = loop[loop.Count - 1].EndPoint;
            Point3D p2 = loop[0].StartPoint;

            double d1 = c.StartPoint.DistanceTo(p1);
            double d2 = c.EndPoint.DistanceTo(p1);

            double d3 = c.StartPoint.DistanceTo(p2);
            double d4 = c.EndPoint.DistanceTo(p2);

            if (d1 <= d2 && d1 <= d3 && d1 <= d4)
            {
                loop.Add(c);
                return;
            }
            if (d2 <= d1 && d2 <= d3 && d2 <= d4)
            {
                c.Reverse();
                loop.Add(c);
                return;
            }
            if (d3 <= d1 && d3 <= d2 && d3 <= d4)
            {
                c.Reverse();
                loop.Insert(0, c);
                return;
            }
            loop.Insert(0, c);
        }
    }
}
