/*
 * Turns a region into one continuous spiral path for pocketing. Apply collects the region's
 * outlines and every inward offset at multiples of the step until none remains. It then lets
 * LevSort find which outline contains which and folds chains of single-child levels into nodes of
 * a small tree. CreateSpiral walks that tree depth-first, joining each chain into a spiral and
 * bridging it onto the growing result. The bridging is done by SpiralBridgeConnect, which cuts
 * both outlines near their closest points and links the open ends.
 */
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Cam2d2
{
    internal class SpiralPocket
    {

        public static Poly2d Apply(Region2d r, double dist)
        {
            // A null or empty region gives null; a negative step is used as its absolute value.
            if (r == null || r.Count <= 0) return null;
            dist = Math.Abs(dist);
            r.Normalize();
            List<Poly2d> plines = new List<Poly2d>();
            plines.AddRange(r.Polys);
            double dst = dist;
            while (true)
            {
                // Offsets grow by dist each pass, e.g. with dist 2 they are -2, -4, -6, until an
                // offset comes back empty.
                Region2d o = r.OffsetUnion(-dst, OffsetGapType.OffsetSquare, 0.0);
                if (o == null || o.Count <= 0) break;
                plines.AddRange(o.Polys);
                dst += dist;
            }
            // LevSort the lines
            List<LevInfo> assorted = new List<LevInfo>();
            for (int i = 0; i < plines.Count; i++)
            {
                // Each LevInfo carries its index into plines so tree nodes can refer back to the
                // polylines.
                assorted.Add(new LevInfo(plines[i], i));
            }

            LevSort.SortLevels(assorted);

            // Build the levels N-tree
            NTreeNode<List<int>> ntree = new NTreeNode<List<int>>(new List<int>());
            // The tree starts from the first entry after level sorting.
            CalcSpiralLevels(assorted, 0, ntree);

            // Build the spiral
            Poly2d res = new Poly2d();
            CreateSpiral(plines, ntree, dist, ref res);
            return res;
        }

        private static void CreateSpiral(List<Poly2d> polys, NTreeNode<List<int>> tree, double d, ref Poly2d res)
        {
            List<Poly2d> tl = new List<Poly2d>();
            foreach (int i in tree.val) tl.Add(polys[i]);
            Poly2d next = CreateSpiral(tl, 0, d);
            res = SpiralBridgeConnect(res, next, d);
            // Make sure there is no intersection the next time
            if (tree.children.Count > 1)
            {
                // When the node branches, children are visited in order of distance from this
                // node's last polyline to each child's first, nearest first.
                Poly2d nxt = polys[tree.val[tree.val.Count - 1]];
                Dictionary<NTreeNode<List<int>>, double> dict = new Dictionary<NTreeNode<List<int>>, double>();
                foreach (var ch in tree.children)
                {
                    dict[ch] = Distance2d.PolyPoly(nxt, polys[ch.val[0]], true);
                }

                tree.children.Sort((a, b) =>
                {
                    return dict[a].CompareTo(dict[b]);
                });
            }

            foreach (var ch in tree.children)
            {
                CreateSpiral(polys, ch, d, ref res);
            }
        }
        private static Poly2d CreateSpiral(List<Poly2d> pls, int par, double bridge)
        {
            Poly2d p = new Poly2d();
            p.Add(pls[0], false);
            // The first outline is opened from parameter par on, then each later outline is
            // bridged on in list order.
            p = p.SubPoly(par, 1.0);
            p.Closed = true;
            for (int i = 1; i < pls.Count; i++)
            {
                p = SpiralBridgeConnect(p, pls[i], bridge);
            }
            return p;
        }

        private static Poly2d SpiralBridgeConnect(Poly2d pl1, Poly2d pl2, double bridge)
        {
            // An empty result, as on the first call with a new Poly2d, simply becomes pl2.
            if (pl1.NodeCount <= 0) return pl2;

            Line2d x = ClosestPoints2d.PolyPoly2(pl1, pl2, bridge + 1e-6, bridge * 2);
            double p1 = pl1.Param(x.Start);
            double p2 = pl2.Param(x.End);
            // Calc extremation
            double pd1 = bridge / pl1.Length;
            double pd2 = bridge / pl2.Length;

            // Four candidate links pair the points one step before or after the closest points;
            // the shortest link decides where each outline is cut.
            Line2d l1 = new Line2d(pl1.Eval(p1 - pd1), pl2.Eval(p2 - pd2));
            Line2d l2 = new Line2d(pl1.Eval(p1 + pd1), pl2.Eval(p2 + pd2));
            Line2d l3 = new Line2d(pl1.Eval(p1 - pd1), pl2.Eval(p2 + pd2));
            Line2d l4 = new Line2d(pl1.Eval(p1 + pd1), pl2.Eval(p2 - pd2));

            double L1 = l1.Length;
            double L2 = l2.Length;
            double L3 = l3.Length;
            double L4 = l4.Length;
            if (L1 <= L2 && L1 <= L3 && L1 <= L4)
            {
                pl1 = pl1.SubPoly(p1, 1.0 - pd1);
                pl2 = pl2.SubPoly(p2, 1.0 - pd2);
            }
            else if (L2 <= L1 && L2 <= L3 && L2 <= L4)
            {
                pl1 = pl1.SubPoly(p1 + pd1, 1.0 - pd1);
                pl2 = pl2.SubPoly(p2 + pd2, 1.0 - pd2);
            }
            else if (L3 <= L1 && L3 <= L2 && L3 <= L4)
            {
                pl1 = pl1.SubPoly(p1, 1.0 - pd1);
                pl2 = pl2.SubPoly(p2 + pd2, 1.0 - pd2);
            }
            else
            {
                pl1 = pl1.SubPoly(p1 + pd1, 1.0 - pd1);
                pl2 = pl2.SubPoly(p2, 1.0 - pd2);
            }
            // Check the end points to possibly reverse pl2
            if (pl1.End.Distance(pl2.End) < pl1.End.Distance(pl2.Start))
                pl2.Reverse();

            // Join the two polylines
            pl1.Add(pl2, false);
            // pl2 is reversed first when its end lies nearer pl1's end, so the join is short, and
            // the combined path is marked closed.
            pl1.Closed = true;
            return pl1;
        }

        private static void CalcSpiralLevels(List<LevInfo> linfo, int idx, NTreeNode<List<int>> n)
        {
            LevInfo l = linfo[idx];
            n.val.Add(l.Index);

            // Only one child so keeps going
            if (l.Children.Count == 1)
            {
                // A single child continues the same node, so a chain of nested outlines becomes
                // one list. Children are searched only after idx, which relies on SortLevels
                // placing them later.
                for (int i = idx + 1; i < linfo.Count; i++)
                {
                    if (linfo[i].Index == l.Children[0])
                    {
                        CalcSpiralLevels(linfo, i, n);
                        break;
                    }
                }
            }
            else if (l.Children.Count > 1)
            {
                // Each of several children starts its own tree node; an outline with no children
                // ends the branch.
                foreach (int ci in l.Children)
                {
                    NTreeNode<List<int>> nl = new NTreeNode<List<int>>(new List<int>());
                    n.AddChild(nl);
                    for (int i = idx + 1; i < linfo.Count; i++)
                    {
                        if (linfo[i].Index == ci)
                        {
                            CalcSpiralLevels(linfo, i, nl);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tree node holding one chain of polyline indices, with parent links set by AddChild.
        /// </summary>
        class NTreeNode<T>
        {
            public T val;
            public NTreeNode<T> parent;
            public List<NTreeNode<T>> children = new List<NTreeNode<T>>();
            public NTreeNode(T n)
            {
                val = n;
            }
            public void AddChild(NTreeNode<T> c)
            {
                c.parent = this;
                children.Add(c);
            }

            /// <summary>
            /// If the node has a parent or not.
            /// </summary>
            public bool Root { get { return parent == null; } }
            /// <summary>
            /// If the node has any children or not
            /// </summary>
            public bool Leaf { get { return children.Count <= 0; } }
        };
    }
}
