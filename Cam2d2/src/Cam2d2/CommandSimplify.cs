/*
 * Reduces the vertices of a closed polyline with only straight edges and adds the result to the
 * drawing as a new polyline. Each vertex sits in a circular linked list, which gives its
 * neighbours, and in a skip list ordered by the area of the triangle it forms with them. The loop
 * removes the smallest-area vertex that passes the k-d tree check and recomputes its two
 * neighbours. It stops at the requested count, when the removed area would exceed the allowed
 * share of the original, or when no vertex qualifies.
 */
using System;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;

namespace Cam2d2
{
    internal class CommandSimplify : IUserCommand
    {
        #region IUserCommand Members

        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
 			name = LTF.Simplify;
            unique_id = Main.Language("commandsimplify_id");
           CommandCustom.Add(unique_id, false);
        }

        public void Execute()
        {
            LinkListNode<Entity> sel;
            if (CoreAPI.SelectEntity(out sel, Main.Language("selectpoly"), null,
                 delegate(Entity e)
                        {
                            return e is EntityPoly;
                        }) != InputResult.OK) return;
            Poly2d pl = new Poly2d((sel.Data as EntityPoly).Poly);
            if (!pl.Closed)
            {
                System.Windows.Forms.MessageBox.Show(Main.Language("shouldbeinclousure"));
                return;
            }
            foreach (var v in pl)
            {
                if (!v.Linear)
                {
                    System.Windows.Forms.MessageBox.Show(Main.Language("polyshouldbelineaars"));
                    return;
                }
            }
            // CalcArea's side test depends on the vertex order, so the direction is fixed before
            // simplifying.
            pl.Direction = Direction.CounterClockwise;
            int cnt = 10;
            if (CoreAPI.GetInt(ref cnt, Main.Language("pointsforthesimplification"), null, null) != InputResult.OK) return;
            double pr = 0;
            // The percentage is limited to 0 to 100 and scaled by 0.01 below; 0 disables the area
            // limit, because Simplify2 checks it only when the budget is above zero.
            if (CoreAPI.GetDouble(ref pr, Main.Language("theamountpercentage"), 0, 100.0, "") != InputResult.OK) return;

            int nbInit = pl.EdgeCount;
            double origArea = pl.Area;
            pl = Simplify2(pl, cnt, pr * 0.01);
            int nbCout = pl.EdgeCount;
            double newArea = pl.Area;
            // Signed percent change. Example: an area of 200 reduced to 190 gives 95 - 100 = -5.
            double areaPerc = ((newArea / origArea) * 100) - 100;
            CoreAPI.TemporaryInfoText = nbInit + Main.Language("to") + nbCout + Main.Language("points") + Format.AreaToString(CoreAPI.CurrentDrawing, newArea - origArea, false, true) + Main.Language("sizeof") + Format.RealToString(areaPerc, 2, true) + Main.Language("ofarea");
            CadAPI.AddPoly(pl, CadColor.CurrentColor);
        }

        Poly2d Simplify2(Poly2d pl, int cnt, double amount)
        {
            LinkList<SimplifyNode> nodes = new LinkList<SimplifyNode>();
            KDTree2d<Point2d> kd = new KDTree2d<Point2d>();
            // Budget of area that removals may use up. Example: an area of 400 at 0.05 allows 20.
            double totalArea = pl.Area * amount;
            foreach (Point2d pt in pl.Points)
            {
                SimplifyNode sn = new SimplifyNode(pt);
                sn.n = nodes.AddLast(sn);
                kd.Insert(pt);
            }

            // Areas are computed only after every node is linked, so the first and last vertices
            // already find their wrap-around neighbours.
            foreach (SimplifyNode sn in nodes)
            {
                CalcArea(nodes, sn.n);
            }

            // The skip list orders nodes through SimplifyNode.CompareTo, so iterating it visits
            // the smallest triangle first.
            SkipList<SimplifyNode> t = new SkipList<SimplifyNode>();
            foreach (SimplifyNode sn in nodes)
            {
                sn.s = t.Add(sn);
            }

            bool done = false;
            double areaUsed = 0;
            while (!done && nodes.Count > cnt)
            {
                bool foundone = false;
                foreach (SimplifyNode cur in t)
                {
                    // check stopping criteria
                    // 1) Take smallest area
                    // 2) if the next smallest area is greater than double.MaxValue, collinear points
                    //    we are done, 
                    if (cur.area >= double.MaxValue)
                    {
                        done = true;
                        break;
                    }
                    LinkListNode<SimplifyNode> prev = cur.n.Prev;
                    LinkListNode<SimplifyNode> next = cur.n.Next;
                    // The list is not circular, so missing neighbours wrap to the other end.
                    if (prev == null) prev = nodes.Last;
                    if (next == null) next = nodes.First;
                    Point2d p0 = prev.Data.pt;
                    Point2d p1 = cur.pt;
                    Point2d p2 = next.Data.pt;
                    if (ValidTriangle(p0, p2, p1, kd))
                    {
                        // check for error
                        if (totalArea > 0 && (cur.area + areaUsed) > totalArea)
                        {
                            done = true;
                            break;
                        }
                        areaUsed += cur.area;
                        // The neighbours leave the skip list before their areas change, because
                        // its order is keyed on area; they go back in after CalcArea.
                        t.Erase(cur.s);
                        nodes.Erase(cur.n);
                        t.Erase(prev.Data.s);
                        t.Erase(next.Data.s);
                        CalcArea(nodes, prev);
                        CalcArea(nodes, next);
                        prev.Data.s = t.Add(prev.Data);
                        next.Data.s = t.Add(next.Data);
                        foundone = true;
                        // The skip list was just modified, so iteration restarts from the new
                        // smallest area.
                        break;
                    }
                }
                // If every candidate failed ValidTriangle, nothing more can be removed.
                if (!foundone) break;
            }
            Poly2d ret = new Poly2d();
            foreach (SimplifyNode sn in nodes)
            {
                ret.Add(sn.pt);
            }
            ret.Closed = true;

            return ret;
        }

        /// <summary>
        /// Gets the vertices inside the triangle's bounding box from the k-d tree and rejects the
        /// triangle if any of them is Inside all three edges at a 1e-6 tolerance. The tree keeps
        /// every original vertex, including ones already removed.
        /// </summary>
        bool ValidTriangle(Point2d p0, Point2d p1, Point2d p2, KDTree2d<Point2d> kd)
        {
            Extents2d e = new Extents2d();
            e.Append(p0);
            e.Append(p1);
            e.Append(p2);
            foreach (Point2d pt in kd.GetRange(e))
            {
                Side s0 = pt.Side(p0, p1, 1e-6);
                Side s1 = pt.Side(p1, p2, 1e-6);
                Side s2 = pt.Side(p2, p0, 1e-6);
                if (s0 == Side.Inside &&
                    s1 == Side.Inside &&
                    s2 == Side.Inside)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Orders by area alone. The s and n handles let a node be erased from the skip list and
        /// the linked list directly. The area starts at double.MaxValue until CalcArea sets it.
        /// </summary>
        internal class SimplifyNode : IComparable
        {
            public double area;
            public Point2d pt;
            public SkipListNode<SimplifyNode> s;
            public LinkListNode<SimplifyNode> n;
            public SimplifyNode(Point2d pt)
            {
                this.pt = pt;
                this.area = double.MaxValue;
                this.s = null;
                this.n = null;
            }

            public int CompareTo(object obj)
            {
                SimplifyNode sn = obj as SimplifyNode;
                return this.area.CompareTo(sn.area);
            }
        }

        /// <summary>
        /// A vertex that is Outside the line from its previous to its next neighbour keeps
        /// double.MaxValue, which places it at the end of the order and stops the main loop when
        /// reached. Any other vertex gets the absolute area of its triangle.
        /// </summary>
        void CalcArea(LinkList<SimplifyNode> pts, LinkListNode<SimplifyNode> n)
        {
            LinkListNode<SimplifyNode> prev = n.Prev;
            LinkListNode<SimplifyNode> next = n.Next;
            if (prev == null) prev = pts.Last;
            if (next == null) next = pts.First;

            Point2d p0 = prev.Data.pt;
            Point2d p1 = n.Data.pt;
            Point2d p2 = next.Data.pt;

            n.Data.area = double.MaxValue;
            if (p1.Side(p0, p2, 1e-6) != Side.Outside)
            {
                n.Data.area = Math.Abs(Calc.TriangleArea(p0,p1,p2));
            }
        }
        #endregion
    }
}
