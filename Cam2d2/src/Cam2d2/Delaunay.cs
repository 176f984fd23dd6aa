/*
 * Builds a Delaunay triangulation by inserting points one by one into a large enclosing triangle.
 * TriangleDAG keeps every triangle ever made as a history graph, so LocateTriangle finds the
 * current triangle holding a point by descending from the root. Calculate splits that triangle
 * into three, and LegalizeEdge flips edges that fail the circle test, recursing outward. NotLegal
 * handles the three enclosing vertices by their index, which is why the bounding triangle is kept
 * in the static TOPTRI. The result is the set of current leaf triangles, minus any that touch an
 * enclosing vertex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.Genamo;

namespace Cam2d2 {
    /// <summary>
    /// Generic tree node; AddChild also sets the child's parent, which Root depends on.
    /// </summary>
    public class NTreeNode<T> {
        public T val;
        public NTreeNode<T> parent;
        public List<NTreeNode<T>> children = new List<NTreeNode<T>>();
        public NTreeNode(T n) {
            val = n;
        }
        public void AddChild(NTreeNode<T> c) {
            c.parent = this;
            children.Add(c);
        }
        public bool Root { get { return parent == null; } }
        public bool Leaf { get { return children.Count <= 0; } }
    }
    public class Delaunay {
        /// <summary>
        /// Bounding triangle of the latest Calculate call, read through NotLegal during
        /// legalisation and shared by all calls.
        /// </summary>
        public static DTriangle TOPTRI=null;
        public static List<DTriangle> Calculate(List<Point2d> pts) {
            TriangleDAG dag = new TriangleDAG(TOPTRI = DTriangle.BoundingTriangle(pts));
            
            foreach (Point2d p in pts) {
                DTriangle t = dag.LocateTriangle(p);
                // Only points that Contains accepts are inserted; a point where LocateTriangle
                // returns null or Contains fails is skipped.
                if (t != null && t.Contains(p)) {
                    // Each child keeps one outer edge of t as its edge 0 and has the new point as
                    // vertex 2, so orientation and edge numbering follow the parent.
                    DTriangle c1 = new DTriangle(t.pts[0], t.pts[1], p);
                    DTriangle c2 = new DTriangle(t.pts[1], t.pts[2], p);
                    DTriangle c3 = new DTriangle(t.pts[2], t.pts[0], p);

                    // The children share edges pairwise. Each then takes over t's neighbour across
                    // its outer edge, and Link points that neighbour back at the child instead of
                    // t.
                    c1.Link(c2);
                    c1.Link(c3);
                    c2.Link(c3);

                    c1.Link(t.Adjacent[0]);
                    c2.Link(t.Adjacent[1]);
                    c3.Link(t.Adjacent[2]);

                    // t stays in the DAG as an inner node, so a later search reaching t descends
                    // into the child that contains the point.
                    t.Node.AddChild(c1);
                    t.Node.AddChild(c2);
                    t.Node.AddChild(c3);

                    // Each child's edge 0 is the outer edge taken from the split triangle.
                    LegalizeEdge(c1, 0);
                    LegalizeEdge(c2, 0);
                    LegalizeEdge(c3, 0);

                    Plot(dag);  
                }
            }

            return dag.GetTriangles();
        }
        private static List<LinkListNode<DALVEREX.DORROTRA.Entity>> ents = new List<LinkListNode<DALVEREX.DORROTRA.Entity>>();
        private static void Plot(TriangleDAG dag) {
        }
        /// <summary>
        /// Works on edge `edge` of t1. Nothing happens when there is no neighbour there or when
        /// NotLegal lets the edge stay.
        /// </summary>
        private static void LegalizeEdge(DTriangle t1, int edge) {
            if (edge < 0)
                return;
            DTriangle t2 = t1.Adjacent[edge];
            if (t2 == null)
                return;
            if (t1.NotLegal(edge, TOPTRI)) {
                // The clones keep the vertices and neighbours from before the flip and become the
                // DAG nodes for the old pair. Flip rewrites t1 and t2 in place into the new pair.
                DTriangle newT1 = t1.Clone();
                DTriangle newT2 = t2.Clone();

                int sideNod = t1.GetAdjacentSide(edge);
                int opId = t1.OppositeVertexId(edge);
                int opId2 = t2.OppositeVertexId(sideNod);

                t1.Flip(edge);
                DAGNode node1 = new DAGNode(newT1);
                DAGNode node2 = new DAGNode(newT2);

                // Every parent of the old nodes now points to the clone nodes. Both flipped
                // triangles hang under both clones, since either new triangle may overlap either
                // old one.
                foreach (DAGNode p in t1.Node.Parents) {
                    p.Children.Remove(t1.Node);
                    p.AddChild(node1);
                }
                foreach (DAGNode p in t2.Node.Parents) {
                    p.Children.Remove(t2.Node);
                    p.AddChild(node2);
                }
                t1.Node.Parents.Clear();
                t2.Node.Parents.Clear();

                node1.AddChild(t1.Node);
                node1.AddChild(t2.Node);

                node2.AddChild(t1.Node);
                node2.AddChild(t2.Node);

                // In every call the vertex opposite `edge` is the inserted point, so opId indexes
                // it and opId2 indexes the far vertex. After Flip, t1's edge (opId+1)%3 and t2's
                // edge opId2 are the two edges opposite the inserted point, and they are checked
                // next.
                LegalizeEdge(t1, (opId + 1) % 3);
                LegalizeEdge(t2, opId2);
            }

        }
    }
    /// <summary>
    /// Triangle with vertices pts. Adjacent[i] is the neighbour across edge i, from pts[i] to
    /// pts[(i+1)%3], and Node is the DAG node that currently stands for this triangle.
    /// </summary>
    public class DTriangle {  
        public DAGNode Node;
        public DTriangle[] Adjacent = new DTriangle[3];
        public Point2d[] pts = new Point2d[3];
        public DTriangle(Point2d p1, Point2d p2, Point2d p3) {
            pts[0] = p1;
            pts[1] = p2;
            pts[2] = p3;
        }
        public DTriangle Clone() {
            DTriangle res = new DTriangle(pts[0], pts[1], pts[2]);
            res.Adjacent[0] = Adjacent[0];
            res.Adjacent[1] = Adjacent[1];
            res.Adjacent[2] = Adjacent[2];
            return res;
        }
        /// <summary>
        /// Edge i uses vertices i and i+1, so the vertex off it is i+2; edge 1 gives vertex 0.
        /// </summary>
        public int OppositeVertexId(int edge) {
            return (edge + 2) % 3;
        }
        internal static DTriangle BoundingTriangle(List<Point2d> pts) {
            Extents2d bounding = new Extents2d();

            foreach (Point2d p in pts) {
                bounding.Append(p);
            }
            // Each corner sits three widths or heights beyond the extents of the input points.
            Point2d p1 = new Point2d(bounding.Right + bounding.Width * 3, bounding.Center.y);
            Point2d p2 = new Point2d(bounding.Center.X, bounding.Top + bounding.Height * 3);
            Point2d p3 = new Point2d(bounding.Left - bounding.Width * 3, bounding.Bottom - bounding.Height * 3);

            // Clockwise, so points inside lie to the right of every edge, as Contains expects.
            return new DTriangle(p1,p3,p2);
        }
        internal int GetAdjacentSide(int edge) {
            DTriangle tri = Adjacent[edge];
            if (tri == null)
                return -1;
            return tri.Side(GetEdge(edge));
        }

        /// <summary>
        /// Returns the index of this triangle's edge that runs the given pair in reverse, since two
        /// triangles of equal orientation traverse a shared edge in opposite directions. Points are
        /// compared with ==, and -1 means no such edge.
        /// </summary>
        public int Side(DALVEREX.Genamo.Pair<Point2d, Point2d> pnts) {
            if (pnts.First == pts[1] && pnts.Second == pts[0])
                return 0;
            if (pnts.First == pts[2] && pnts.Second == pts[1])
                return 1;
            if (pnts.First == pts[0] && pnts.Second == pts[2])
                return 2;
            return -1;
        }
        private Pair<Point2d, Point2d> GetEdge(int edge) {
            return new Pair<Point2d, Point2d>(pts[edge], pts[(edge + 1) % 3]);
        }
        /// <summary>
        /// Links across the first edge of this triangle that t holds reversed, setting Adjacent on
        /// both sides. Returns false when t is null or shares no edge.
        /// </summary>
        internal bool Link(DTriangle t) {
            if (t == null)
                return false;
            for (int i = 0; i < 3; i++) {
                int side = t.Side(GetEdge(i));
                if (side >= 0) {
                    Adjacent[i] = t;
                    t.Adjacent[side] = this;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Requires the point to be on the right of all three directed edges, each checked with a
        /// 1e-6 tolerance.
        /// </summary>
        internal bool Contains(Point2d pt) {
            if (pt.Side(pts[0], pts[1], 0.000001) != DALVEREX.Genamo.Side.Right)
                return false;
            if (pt.Side(pts[1], pts[2], 0.000001) != DALVEREX.Genamo.Side.Right)
                return false;
            if (pt.Side(pts[2], pts[0], 0.000001) != DALVEREX.Genamo.Side.Right)
                return false;
            return true;
        }
        /// <summary>
        /// Circle test for edge `edge`, which must have a neighbour. p3InCircle is true when the
        /// neighbour's vertex opposite the shared edge lies in the circle through this triangle.
        /// The vertices of top index as -1, -2 and -3 and all others as 0, so edges touching
        /// enclosing vertices are decided by these indexes.
        /// </summary>
        internal bool NotLegal(int edge, DTriangle top) {
            DTriangle adj = Adjacent[edge];
            int adjSide = GetAdjacentSide(edge);
            int edgeOpposite1 = edge;
            int edgeOpposite2 = (edge + 1) % 3;
            int edgeOpposite3 = (edge + 2) % 3;
            int adjEdgeOpposite3 = (adjSide + 2) % 3;

            int k1Index = GetTopIndex(pts[edgeOpposite1], top);
            int k2Index = GetTopIndex(pts[edgeOpposite2], top);
            int k3Index = GetTopIndex(pts[edgeOpposite3], top);
            int l3Index = GetTopIndex(adj.pts[adjEdgeOpposite3], top);

            bool p3InCircle = Circle2d.CreateFrom3Points( pts[0], pts[1], pts[2]).Contains(adj.pts[(adjSide + 2) % 3]);

            // An edge whose two ends are both enclosing vertices is never flipped.
            if(k1Index<0 && k2Index<0) {
                return false;
            }
            if(k1Index==0 && k2Index==0 && k3Index==0 && l3Index==0) {
                return p3InCircle;
            }
            // One end of the edge is an enclosing vertex. If both opposite vertices are real, the
            // circle test decides. Otherwise there is no flip when the smaller edge index is below
            // the smaller opposite index: for k1=-1, k2=0, k3=0, l3=-2, -1 < -2 is false, so the
            // circle test decides.
            if (k1Index < 0 || k2Index < 0) {   
                if (k3Index == 0 && l3Index == 0) {
                    return p3InCircle;
                }
                if (Math.Min(k1Index, k2Index) < Math.Min(k3Index, l3Index)) {                    
                    return false;
                }
                return p3InCircle;
                    
            }
            // Both ends of the edge are real here, so k1 and k2 are 0 and the result is false: an
            // edge between two input points is kept when an opposite vertex is an enclosing one.
            if (k3Index < 0 || l3Index < 0) {
                if (k1Index == 0 && k2Index == 0) {
                    return false;
                }
                if (Math.Min(k1Index, k2Index) < Math.Min(k3Index, l3Index)) {
                    return false;
                }
                return p3InCircle;
            }
            return false;
        }
        private int GetTopIndex(Point2d pt, DTriangle top) {
            if (pt == top.pts[0])
                return -1;
            if (pt == top.pts[1])
                return -2;
            if (pt == top.pts[2])
                return -3;

            return 0;

        }

        /// <summary>
        /// Turns the diagonal shared with Adjacent[s1]. For an old edge a→b with c opposite in t1
        /// and d in t2, t1 becomes (a, d, c) and t2 becomes (b, c, d). Each inherits the other's
        /// outer neighbour on the side that moved, and Link makes those neighbours point back.
        /// </summary>
        internal void Flip(int s1) {
            DTriangle t1 = this;
            DTriangle t2 = Adjacent[s1];
            int s2 = GetAdjacentSide(s1);

            DTriangle t1foo = t1.Adjacent[(s1 + 1) % 3];
            DTriangle t2foo = t2.Adjacent[(s2 + 1) % 3];

            int op1 = t1.OppositeVertexId(s1);
            int op2 = t2.OppositeVertexId(s2);

            t1.pts[(op1 + 2) % 3] = t2.pts[op2];
            t2.pts[(op2 + 2) % 3] = t1.pts[op1];

            t1.Adjacent[(op1 + 1) % 3] = t2foo;
            t1.Adjacent[(op1 + 2) % 3] = t2;

            t2.Adjacent[(op2 + 1) % 3] = t1foo;
            t2.Adjacent[(op2 + 2) % 3] = t1;

            if (t1foo != null)
                t1foo.Link(t2);
            if (t2foo != null)
                t2foo.Link(t1);
        }
        public Poly2d ToPoly() {
            Poly2d res = new Poly2d();
            res.Add(pts[0]);
            res.Add(pts[1]);
            res.Add(pts[2]);
            res.Closed = true;            
            return res;
        }
    }
    /// <summary>
    /// History of all triangles: root holds the bounding triangle, inner nodes are triangles that
    /// were split or flipped, and leaves form the current triangulation.
    /// </summary>
    public class TriangleDAG {
        private DAGNode root;
        private DTriangle top;
        public TriangleDAG(DTriangle top) {
            this.top = top;
            root = new DAGNode(top);
        }
        /// <summary>
        /// After a flip a leaf can hang under two parents, so Visited stops it from being collected
        /// twice. The flags are cleared afterwards so the next call starts fresh.
        /// </summary>
        internal List<DTriangle> GetTriangles() {
            List<DTriangle> res = new List<DTriangle>();

            GetLeafs(root, res);
            ResetVisited(root);

            return res;
        }

        private void ResetVisited(DAGNode n) {
            n.Visited = false;
            foreach(DAGNode node in n.Children) {
                ResetVisited(node);
            }
        }

        private void GetLeafs(DAGNode n, List<DTriangle> res) {
            if(n.Children.Count<=0  && !n.Visited) {
                n.Visited = true;
                if(!IsAtTop(n.t))
                    res.Add(n.t);
            }
            foreach(DAGNode c in n.Children) {
                GetLeafs(c, res);
            }

        }
        /// <summary>
        /// Any triangle using a vertex of the bounding triangle is left out of the result.
        /// </summary>
        private bool IsAtTop(DTriangle t) {
            for (int i = 0; i < 3; i++) {
                for(int j = 0;j< 3; j++) {
                    if (t.pts[i] == top.pts[j])
                        return true;
                }
            }
            return false;
        }
        internal DTriangle LocateTriangle(Point2d pt) {
            return Locate(root, pt);
        }
        /// <summary>
        /// Descends into the first child whose Contains accepts the point, and returns null when no
        /// child does.
        /// </summary>
        private DTriangle Locate(DAGNode n, Point2d pt) {
            if(n.Children.Count <= 0) {
                return n.t;
            }
            foreach (var c in n.Children) {
                if (c.t.Contains(pt)) {
                    return Locate(c, pt);
                }
            }
            return null;          
        }
    }
    public class DAGNode {
        public DTriangle t;
        public bool Visited;
        public List<DAGNode> Children = new List<DAGNode>();
        public List<DAGNode> Parents = new List<DAGNode>();
        /// <summary>
        /// Building a node also makes it the triangle's Node, replacing any earlier one;
        /// LegalizeEdge's clones rely on this.
        /// </summary>
        public DAGNode(DTriangle t) {
            this.t = t;
            t.Node = this;
        }
        /// <summary>
        /// Both overloads record the back link in Parents, which LegalizeEdge uses to rewire a
        /// node's parents.
        /// </summary>
        internal void AddChild(DAGNode n) {
            Children.Add(n);
            n.AddParent(this);
        }

        internal void AddChild(DTriangle t) {
            Children.Add(new DAGNode(t));
            t.Node.AddParent(this);
        }

        private void AddParent(DAGNode n) {
            Parents.Add(n);
        }
    }
}
