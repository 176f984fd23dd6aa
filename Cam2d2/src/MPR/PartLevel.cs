/*
 * Sorts parts into a nesting tree in which a part lying inside a hole of another part becomes a
 * child of that hole. Add checks each part, shows a message and rejects it on failure, and
 * otherwise records its outline and holes as polygons tagged with tree nodes. Calc then links
 * those nodes under the root top, so it must follow the Add calls. MaxLevel and CollectLevel walk
 * the finished tree by depth, and TranslateRecursive moves a part together with everything nested
 * in it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Cam2d2;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

namespace MPR
{
    class PartLevel
    {
        List<Poly2d> polys = new List<Poly2d>();
        public HoleLevNode top;
        public bool Add(LinkListNode<DALVEREX.DORROTRA.Entity> n)
        {
            var part = n.Data as EntityPart;
            // All checks run before any polygon is stored, so a rejected part leaves nothing
            // behind.
            if(part.Tools.Count > 1)
            {
                MessageBox.Show(DORROTRAResources.ResString(8395));
                return false;
            }
            if(part.Part.OperationsCount > 0)
            {
                MessageBox.Show(DORROTRAResources.ResString(8396));
                return false;
            }
            Region2d r = part.ToRegion();
            int ccwcnt = 0;
            foreach(Poly2d poly in r)
                if(poly.Direction == Direction.CounterClockwise)
                    ccwcnt++;
            // A part with more than one counterclockwise polygon is rejected. Below, region item 0
            // becomes the outline and every later item becomes a hole forced counterclockwise.
            if(ccwcnt > 1)
            {
                MessageBox.Show(DORROTRAResources.ResString(8397));
                return false;
            }
            Poly2d outerpoly = new Poly2d(r[0]);
            PartLevNode p = new PartLevNode(n, outerpoly);
            outerpoly.Tag = p;
            polys.Add(outerpoly);
            for(int i = 1; i < r.Count; i++)
            {
                Poly2d inner = new Poly2d(r[i]);
                inner.Direction = Direction.CounterClockwise;
                HoleLevNode h = new HoleLevNode(inner);
                p.Holes.Add(h);
                inner.Tag = h;
                polys.Add(inner);
            }
            return true;
        }
        public void Calc()
        {
            top = new HoleLevNode();
            polys.Sort(delegate(Poly2d a, Poly2d b)
            {
                return b.Area.CompareTo(a.Area);
            });
            for(int i = 0; i < polys.Count; i++)
            {
                if(polys[i].Tag is HoleLevNode) continue;
                PartLevNode partNode = polys[i].Tag as PartLevNode;
                bool found = false;
                // Polygons are sorted largest first, so every possible container sits before index
                // i. Scanning backwards meets the smallest holes first, so a part joins the
                // innermost hole whose box overlaps its own and which contains the part's start
                // point.
                for(int j = i - 1; j >= 0; j--)
                {
                    if(polys[j].Tag is PartLevNode) continue;
                    HoleLevNode holeNode = polys[j].Tag as HoleLevNode;
                    if(partNode.box.Overlaps(holeNode.box) &&
                       polys[j].Contains(polys[i].Start))
                    {
                        holeNode.Parts.Add(partNode);
                        found = true;
                        break;
                    }
                }
                // A part inside no hole becomes a root part at level 0.
                if(!found) top.Parts.Add(polys[i].Tag as PartLevNode);
            }

        }
        /// <summary>
        /// Depth counts hole crossings: root parts are level 0, and a part inside a hole of a root
        /// part is level 1. Returns -1 before Calc and 0 when nothing is nested.
        /// </summary>
        public int MaxLevel()
        {
            if(top == null) return -1;
            int lev = 0;
            foreach(PartLevNode p in top.Parts)
            {
                foreach(HoleLevNode h in p.Holes)
                {
                    FindMaxLevel(h, 0, ref lev);
                }
            }
            return lev;
        }
        /// <summary>
        /// Returns the entity nodes of every part at depth lev. The list is empty before Calc or
        /// when no part sits at that depth.
        /// </summary>
        public List<LinkListNode<Entity>> CollectLevel(int lev)
        {
            List<LinkListNode<Entity>> res = new List<LinkListNode<Entity>>();
            if(top == null) return res;
            foreach(PartLevNode p in top.Parts)
            {
                Collect(p, 0, lev, res);
            }
            return res;
        }
        void Collect(PartLevNode p, int cur, int lev, List<LinkListNode<Entity>> res)
        {
            if(cur == lev)
            {
                res.Add(p.Part);
                return;
            }
            foreach(HoleLevNode h in p.Holes)
            {
                foreach(PartLevNode p2 in h.Parts)
                {
                    Collect(p2, cur + 1, lev, res);
                }
            }
        }
        void FindMaxLevel(HoleLevNode h, int curlev, ref int lev)
        {
            // An empty hole adds no level; each hole that holds parts raises the depth by one for
            // the parts inside it.
            if(h.Parts.Count <= 0) return;
            curlev++;
            if(curlev > lev) lev = curlev;
            foreach(PartLevNode p in h.Parts)
            {
                foreach(HoleLevNode h2 in p.Holes)
                {
                    FindMaxLevel(h2, curlev, ref lev);
                }
            }
        }
    }
    class PartLevNode
    {
        public LinkListNode<Entity> Part;
        public Poly2d Geometry;
        public Extents2d box;
        public List<HoleLevNode> Holes = new List<HoleLevNode>();
        public PartLevNode(LinkListNode<Entity> n, Poly2d outer)
        {
            Part = n;
            Geometry = outer;
            box = outer.Extents;
        }
        internal void TranslateRecursive(Vector2d v)
        {
            EntityPart part = Part.Data as EntityPart;
            // The drawing entry is replaced with a new EntityPart built from the old one, and Part
            // takes the returned node before the translation is applied to it.
            Part = CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, Part, new EntityPart(part));
            Part.Data.Transform(Matrix2d.CreateTranslation(v.x, v.y));
            Geometry.Translate(v);
            box.Translate(v);
            // Hole outlines move with the part and nested parts are moved recursively, so the
            // whole subtree keeps its relative layout.
            foreach(HoleLevNode h in Holes)
            {
                h.Geometry.Translate(v);
                foreach(PartLevNode p in h.Parts)
                {
                    p.TranslateRecursive(v);
                }
            }
        }
    }
    class HoleLevNode
    {
        public Poly2d Geometry;
        public Extents2d box;
        public List<PartLevNode> Parts = new List<PartLevNode>();
        /// <summary>
        /// Used only for the root top, which has no geometry or box.
        /// </summary>
        public HoleLevNode() { }
        public HoleLevNode(Poly2d pl)
        {
            Geometry = pl;
            box = pl.Extents;
        }
    }

}
