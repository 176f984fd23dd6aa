/*
 * Node and edge types for a planar graph whose edges are lines or arcs, plus an intersection
 * record for a plane sweep. Each NFPNode holds its outgoing edges, and each edge knows its target
 * node (to) and its reverse edge (twin). Nodes at one place are merged with Add, and
 * RemoveDuplicates sorts each node's edges with CompareTo. Follow then steps from an arriving edge
 * to a neighbouring unvisited outgoing edge. Points match within 1e-4 for nodes and 1e-6 for
 * edges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.Genamo;

namespace Cam2d2
{
    public partial class CommandSelnonia : DALVEREX.DORROTRA.IUserCommand
    {
        #region NFP2
        internal partial class NFPEdge : Arc2d, IComparable {
            /// <summary>
            /// Caches StartTangent as the sort key. A value that Calc.AngleEquals treats as zero
            /// within 1e-6 is stored as exactly 0, so such edges sort together.
            /// </summary>
            public void SetAngle() {
				angle = StartTangent;
				if (Calc.AngleEquals(angle, 0, 1e-6))
                    angle = 0;
			}
            /// <summary>
            /// Two edges match when they reach the same node object and their midpoints agree
            /// within 1e-6, so a line and an arc between the same two nodes stay distinct.
            /// </summary>
            public bool IsSame(NFPEdge e)
            {
                if (to == e.to && MidPoint.Distance(e.MidPoint) < 1e-6)
                    return true;
                return false;
            }

			/// <summary>
			/// Orders edges by start angle. Edges leaving in the same direction (within 1e-9) come
			/// in this order: clockwise arcs with the smallest radius first, then lines, then
			/// counter-clockwise arcs with the largest radius first. For a shared tangent this runs
			/// from the edge bending hardest right to the one bending hardest left, continuing the
			/// counter-clockwise order around the node.
			/// </summary>
			public int CompareTo(object obj) {
                NFPEdge o = obj as NFPEdge;
				if (!Calc.Equals(angle, o.angle,1e-9))
					return angle.CompareTo(o.angle);

                int isArc = 2;
                if(Linear) {                    
                    isArc = 0;
				} else if (Bulge < 0) {
					isArc = 1; //isCW
				}

				int isArc2 = 2;
				if (o.Linear) {
					
					isArc2 = 0;
				} else if (o.Bulge < 0) {
					isArc2 = 1;//isCW
				}

				if(isArc==0&&isArc2==0) {
					// Two lines inside the tolerance still compare their raw angles, so a
					// difference below 1e-9 decides their order.
					return angle.CompareTo(o.angle);
				}
				if(isArc==0&&isArc2==1) {
					return 1;
                }
				if (isArc == 0 && isArc2 == 2) {
					return -1;
				}
				if (isArc == 1 && isArc2 == 0) {
					return -1;
				}
				if (isArc == 1 && isArc2 == 1) {
					return Radius.CompareTo(o.Radius);
				}
				if (isArc == 1 && isArc2 == 2) {
					return -1;
				}
				if (isArc == 2 && isArc2 == 0) {
					return 1;
				}
				if (isArc == 2 && isArc2 == 1) {
					return 1;
				}
				if (isArc == 2 && isArc2 == 2) {
					return o.Radius.CompareTo(Radius);
				}

				return 0;
            }
        }
        /// <summary>
        /// A graph node at a point; edges holds the edges leaving it.
        /// </summary>
        internal class NFPNode : Point2d {
            public List<NFPEdge> edges = new List<NFPEdge>();
            public NFPNode(Point2d pt) : base(pt) {
                
            }
            public void Add(NFPEdge e) {
                edges.Add(e);
            }
            /// <summary>
            /// Absorbs another node at the same place. Its edges move here, and each twin's target
            /// is redirected to this node so the reverse edges no longer lead to the absorbed node.
            /// </summary>
            public void Add(NFPNode n) {
				foreach (NFPEdge e in n.edges) {
					e.twin.to= this;
					edges.Add(e);
				}
			}
            public void Sort()
            {
                edges.Sort();
            }

            /// <summary>
            /// Compares y first, then x, each within 1e-4, so sorting brings coincident nodes
            /// together; (1, 2.00005) and (1.00003, 2) compare equal.
            /// </summary>
            public override int CompareTo(object pnt) {
				double eps = 1e-4;
				NFPNode n = pnt as NFPNode;
				if (Calc.Equals(y, n.y, eps)) {
					if (Calc.Equals(x, n.x, eps)) {
						return 0;
					} else {
						return x.CompareTo(n.x);
					}
				} else {
					return y.CompareTo(n.y);
				}				
			}

            /// <summary>
            /// Finds the twin of the arriving edge here and returns the edge just before it, with
            /// the index taken through Calc.Mod with the edge count. In counter-clockwise order,
            /// that is the first edge met when sweeping clockwise from the direction back along the
            /// arrival. Returns null when the twin is not in this node or that edge is already
            /// visited, so edges must be sorted first.
            /// </summary>
            internal NFPEdge Follow(NFPEdge from) {
				NFPEdge target = from.twin;

                int index = -1;
                for (int i = 0; i < edges.Count; i++) {
                    if(edges[i]==target) {
                        index = i;
                        break;
                    }
                }
                if (index == -1)
                    return null;

				if (!edges[Calc.Mod(index - 1, edges.Count)].visited)
					return edges[Calc.Mod(index - 1, edges.Count)];

				return null;
            }

            /// <summary>
            /// Drops edges that end back at this node, sorts the rest, and keeps only the first of
            /// each run of IsSame edges. The check against res[0] also catches a last edge equal to
            /// the first. Each dropped edge's twin is removed from the far node, so the remaining
            /// edges still come in pairs.
            /// </summary>
            internal void RemoveDuplicates() {
                List<NFPEdge> toRemove = new List<NFPEdge>();
                foreach (NFPEdge n in edges) {
                    if (n.to == this)
                        toRemove.Add(n);
                }
                foreach (NFPEdge n2 in toRemove)
                    edges.Remove(n2);

                if (edges.Count <= 0)
                    return;
                edges.Sort();
                List<NFPEdge> res = new List<NFPEdge>();

                res.Add(edges[0]);
                for (int i = 1; i < edges.Count; i++) {
                    if (edges[i].IsSame(res[res.Count - 1])) {
                        edges[i].to.edges.Remove(edges[i].twin);
                    } else if (edges[i].IsSame(res[0])) {
                        edges[i].to.edges.Remove(edges[i].twin);
                    } else {
                        res.Add(edges[i]);
                    }
                }
                edges = res;

			}
		}
        #endregion

        #region IntersectionCode
        /// <summary>
        /// Intersection record carrying a parameter value par; sorting uses ID1 from the base
        /// class, not par.
        /// </summary>
        internal class InterInfo : PlaneSweepIntersection, IComparable {
            public double par;
            public InterInfo(double par, int id) : base(null, id, -1) {
                this.par = par;
            }
            public int CompareTo(object obj) {
                return ID1.CompareTo((obj as InterInfo).ID1);
            }
        }
        #endregion
    }
}
