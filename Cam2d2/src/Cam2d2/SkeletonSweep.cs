/*
 * Sweeps a 2D region upward in height. Each polygon edge becomes a plane rising at 45° from the
 * base, and each vertex becomes a node that moves along the line where its two edge planes meet.
 * The nodes of each polygon sit in a circular doubly linked list. Compute puts ray-to-plane hits
 * from every node into a queue ordered by height and takes events lowest first, drawing the plan
 * outline at each event height. HandleEvent merges the two nodes of a collapsed edge into one and
 * queues new events for it. Nodes that leave a list are flagged processed so that later queue
 * entries naming them are ignored.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

namespace Cam2d2
{
    public class SkeletonSweep
    {

        /// <summary>
        /// Circular doubly linked ring of nodes. start is any node on the ring and serves as its
        /// entry point, and Add and Remove record the owning list in each node's L.
        /// </summary>
        internal class SWList : System.Collections.IEnumerable
        {
            SWNode start;
            int cnt;
            public SWList()
            {
            }
            public SWList(SWNode n)
            {
                start = n;
                n.next = n;
                n.prev = n;
            }
            public int Count
            {
                get { return cnt; }
            }
            public SWNode First
            {
                get { return start; }
            }
            /// <summary>
            /// An empty list turns the node into a one-node ring that points to itself. Otherwise
            /// the node goes in before start, which is the tail of the ring, so enumeration follows
            /// insertion order.
            /// </summary>
            public void Add(SWNode n)
            {
                if (start == null)
                {
                    cnt++;
                    n.next = n;
                    n.prev = n;
                    start = n;
                    n.L = this;
                    return;
                }
                AddBefore(n, start);
            }
            public void AddBefore(SWNode toadd, SWNode cur)
            {
                toadd.L = this;
                toadd.next = cur;
                toadd.prev = cur.prev;
                cur.prev.next = toadd;
                cur.prev = toadd;
                cnt++;
            }
            public void AddAfter(SWNode toadd, SWNode cur)
            {
                toadd.L = this;
                toadd.next = cur.next;
                toadd.prev = cur;
                cur.next = toadd;
                toadd.next.prev = toadd;
                cnt++;
            }
            /// <summary>
            /// Returns the node after n, or null when n was the only node. start moves on first so
            /// the ring keeps an entry point; if it still equals n, n pointed to itself. The
            /// removed node keeps its next, prev and L, and HandleEvent relies on that to reach its
            /// former neighbour.
            /// </summary>
            public SWNode Remove(SWNode n)
            {
                cnt--;
                //use pointer compare
                if (start == n) start = n.next;
                if (start == n)
                {
                    start = null;
                    return null;
                }
                n.prev.next = n.next;
                n.next.prev = n.prev;
                return n.next;
            }

            /// <summary>
            /// Moves the run from n1 forward to n2, both included, into a new list in the same
            /// order, so n2 must be reachable from n1 by following next. c.next is read before
            /// Remove and Add because Add rewires last's links.
            /// </summary>
            public SWList Split(SWNode n1, SWNode n2)
            {
                if (n1 == n2) throw new Exception(ad.ajm.uzk());
                SWList sl = new SWList();
                SWNode c = n1;
                SWNode last;
                do
                {
                    last = c;
                    c = c.next;
                    Remove(last);
                    sl.Add(last);
                }
                while (last != n2);
                return sl;
            }

            public System.Collections.IEnumerator GetEnumerator()
            {
                return new SWListEnumerator<SWNode>(this);
            }

            /// <summary>
            /// Goes once around the ring starting at First; MoveNext returns false when next wraps
            /// back to First.
            /// </summary>
            internal class SWListEnumerator<T> : System.Collections.IEnumerator
            {
                SWNode pos = null;
                SWList lst;
                public SWListEnumerator(SWList list)
                {
                    this.pos = null;
                    this.lst = list;
                }
                public void Reset()
                {
                    pos = null;
                }

                public object Current
                {
                    get
                    {
                        if (pos == null) throw new System.InvalidOperationException();
                        else return pos;
                    }
                }

                public bool MoveNext()
                {
                    if (pos == null)
                    {
                        if (lst.First == null) return false;
                        pos = lst.First;
                        return true;
                    }
                    pos = pos.next;
                    return !(pos == lst.First);
                }
            }


        }
        internal class SWPlane
        {
            public Plane3d plane;
            /// <summary>
            /// The plane holds the edge direction v and v2, which is the Z axis turned about v by
            /// -ang, so v × v2 is its normal. With ang = π/4 the plane rises one unit of height per
            /// unit of horizontal distance from the edge line.
            /// </summary>
            public SWPlane(Point3d p1, Point3d p2, double ang)
            {
                Vector3d v = p2 - p1;
                v.Normalize();
                Vector3d v2 = new(Vector3d.ZAxis);
                v2.Transform(Matrix3d.Rotate(p1, v, -ang));
                Vector3d norm = v.Cross(v2);
                plane = new(p1, norm);
            }
        }
        /// <summary>
        /// A moving vertex: pt is its base point and dir the unit direction it takes as height
        /// grows. prevplane and nextplane are the planes of the edges that end and start at it, and
        /// neighbouring nodes share the same plane objects.
        /// </summary>
        internal class SWNode
        {
            public SWPlane prevplane;
            public SWPlane nextplane;
            public Point3d pt;
            public SWNode next;
            public SWNode prev;
            public Vector3d dir;
            public SWList L;
            public bool processed;
            public SWNode(Point3d pt, SWPlane prevplane, SWPlane nextplane)
            {
                this.pt = pt;
                this.prevplane = prevplane;
                this.nextplane = nextplane;
                CalcDir(pt, prevplane.plane, nextplane.plane);
            }
            /// <summary>
            /// dir follows the line where the two edge planes meet, reversed if needed so that it
            /// points upward. It falls back to straight up when PlanePlane finds no line at 1e-6
            /// tolerance.
            /// </summary>
            void CalcDir(Point3d pt, Plane3d prevplane, Plane3d nextplane)
            {
                if (Intersect3d.PlanePlane(prevplane, nextplane, out Line3d l, 1e-6))
                {
                    if (l.End.z < l.Start.z) l.Reverse();
                    dir = l.End - l.Start;
                    dir.Normalize();
                }
                else dir = new(0, 0, 1);
            }
            public Point3d Get(double z)
            {
                // Distance along dir to reach height z. For example, pt at z 0 and dir (0.6, 0,
                // 0.8) give len 5 for z = 4 and the point (3, 0, 4). This also extends below pt.
                double len = (z - pt.z) / dir.z;
                return pt + dir * len;
            }
            public Point2d Get2d(double z)
            {
                double dz = z - pt.z;
                // Unlike Get, heights not above pt.z (within 1e-9) return the node's own xy, so a
                // node created at an event height keeps its position below it.
                if (dz <= 1e-9) return new (pt.x,pt.y);
                double len = dz / dir.z;
                Point3d p3 = pt + dir * len;
                return new (p3.x,p3.y);
            }
            /// <summary>
            /// Segment from this node to the next one at height z; PrevLine reuses the previous
            /// node's NextLine.
            /// </summary>
            public Line2d NextLine(double z)
            {
                return new(Get2d(z), next.Get2d(z));
            }
            public Line2d PrevLine(double z)
            {
                return prev.NextLine(z);
            }
        }
        /// <summary>
        /// Candidate event: n1's path meets the plane of n2's outgoing edge at pt. CompareTo orders
        /// by pt.z, so the queue gives the lowest event first.
        /// </summary>
        internal class SWInt : IComparable
        {
            public SWNode n1;
            public SWNode n2;
            public Point3d pt;
            public SWInt(SWNode n1, SWNode n2, Point3d pt)
            {
                this.n1 = n1;
                this.n2 = n2;
                this.pt = pt;
            }
            public int CompareTo(object obj)
            {
                return pt.z.CompareTo((obj as SWInt).pt.z);
            }
        }

        /// <summary>
        /// Intersects the infinite line through n.pt along n.dir with the plane of n2's outgoing
        /// edge, or returns null when PlaneLine reports no hit. The hit can lie below n.pt, and
        /// CreateEvents filters it by height.
        /// </summary>
        static SWInt IntersectPlanes(SWNode n, SWNode n2)
        {
            Plane3d pl = n2.nextplane.plane;
            Line3d l = new(n.pt, n.pt + n.dir);
            if (!Intersect3d.PlaneLine(pl, l, out Point3d pt)) return null;
            return new(n, n2, pt);
        }

        public static void Compute(Region2d reg)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();

            // Fixed sweep height: events at or above it are dropped, and the final plan is drawn
            // at this height.
            double maxz = 50;
            FastInside inside = new(reg);
            List<SWList> LAVS1 = new();
            SkipList<SWInt> Q = new();
            foreach (Poly2d pl in reg)
            {
                List<SWPlane> pls = new();
                SWList lav = new SWList();
                // One plane per edge, built from the arc's start and end points only.
                foreach (Arc2d arc in pl)
                {
                    Point3d b1 = new Point3d(arc.Start.x, arc.Start.y, 0);
                    Point3d b2 = new Point3d(arc.End.x, arc.End.y, 0);
                    SWPlane swp = new SWPlane(b1, b2, Math.PI / 4);
                    pls.Add(swp);
                }
                for (int i = 0; i < pl.EdgeCount; i++)
                {
                    // Vertex i takes edge i-1's plane as prev and edge i's plane as next. Calc.Mod
                    // wraps the index, so vertex 0 uses the last edge.
                    SWNode n = new(new(pl[i].x, pl[i].y, 0), pls[Calc.Mod(i - 1, pls.Count)], pls[i]);
                    lav.Add(n);
                }
                LAVS1.Add(lav);
            }

            // Seeds the queue from the starting path of every node.
            foreach (SWList lavs in LAVS1)
            {
                foreach (SWNode n in lavs)
                {
                    CreateEvents(LAVS1, lavs, n, inside, Q, maxz);
                }
            }

            // Events leave the queue in rising height, and the plan at each event height is drawn
            // before the event changes the lists.
            while (Q.Count > 0)
            {
                SWInt si = Q.First.Data;
                Q.Erase(Q.First);
                CadAPI.AddRegion(GetPlan(LAVS1, si.pt.z), CadColor.Yellow);
                HandleEvent(si, LAVS1, Q, inside, maxz);
            }

            CoreAPI.EchoLine(sw.ElapsedMilliseconds.ToString());

            CadAPI.AddRegion(GetPlan(LAVS1, maxz), CadColor.Magenta);

        }

        static void HandleEvent(SWInt si, List<SWList> LAVS, SkipList<SWInt> Q, FastInside inside, double maxz)
        {
            // Both nodes were already replaced by an earlier event, so this event is ignored.
            if (si.n1.processed && si.n2.processed) return;
            double z = si.pt.z;
            Point2d p2 = new(si.pt.x, si.pt.y);
            Line2d prev = si.n1.PrevLine(z);
            Line2d next = si.n1.NextLine(z);
            Line2d next2 = si.n2.NextLine(z);

            // Edge event: n1's outgoing segment has shrunk to zero at this height within one list.
            // The new node takes n1's prev plane and n1.next's next plane, so it moves along where
            // the two remaining edges' planes meet.
            if (next.Length < 1e-6 && si.n1.L == si.n2.L)
            {
                if (si.n1.processed) return;
                SWNode newn = new(si.pt, si.n1.prevplane, si.n1.next.nextplane);
                SWList L = si.n1.L;
                // Inserting before n1 and then removing n1 keeps the ring order. The second Remove
                // reaches the old neighbour through si.n1.next, which Remove left in place.
                L.AddBefore(newn, si.n1);
                L.Remove(si.n1);
                L.Remove(si.n1.next);
                si.n1.processed = true;
                si.n1.next.processed = true;
                // si.n1.L still refers to L because Remove does not clear it.
                CreateEvents(LAVS, si.n1.L, newn, inside, Q, maxz);
                return;
            }

            double prm = next2.Param(p2);
        }

        /// <summary>
        /// Builds one closed polygon per list from the node positions at height z. It uses Get,
        /// which extends a node's path downward rather than clamping it as Get2d does.
        /// </summary>
        static Region2d GetPlan(List<SWList> LAVS, double z)
        {
            Region2d reg = new();
            foreach (SWList lav in LAVS)
            {
                Poly2d pl = new();
                foreach (SWNode n in lav)
                {
                    Point3d p = n.Get(z);
                    pl.Add(new Point2d(p.x, p.y));
                }
                pl.Closed = true;
                reg.Add(pl);
            }
            return reg;
        }


        /// <summary>
        /// Intersects n's path with the outgoing-edge plane of every unprocessed node in all lists.
        /// Comparing plane references skips n's own two edge planes, which covers n itself and its
        /// previous node. Only hits with 0 &lt; z &lt; maxz whose xy is not contained by inside are
        /// queued, and col &gt;= 0 also draws those points.
        /// </summary>
        static void CreateEvents(List<SWList> LAVS, SWList L, SWNode n, FastInside inside, SkipList<SWInt> Q, double maxz, int col = -1)
        {
            foreach (SWList lavs in LAVS)
            {
                foreach (SWNode n2 in lavs)
                {
                    // Processed nodes show a message and are skipped.
                    if (n2.processed)
                    {
                        MessageBox.Show(ad.ajm.hbj());
                        continue;
                    }
                    SWPlane p1 = n2.nextplane;

                    if (p1 == n.prevplane || p1 == n.nextplane) continue;
                    SWInt i = IntersectPlanes(n, n2);
                    if (i == null) continue;
                    if (!(i.pt.z > 0 && i.pt.z < maxz)) continue;
                    Point2d p = new(i.pt.x, i.pt.y);

                    if (!inside.Contains(p))
                    {
                        if (col >= 0)
                            CadAPI.AddPoint(p, col);
                        Q.Add(i);
                    }
                }
            }
        }
    }
}
