/*
 * Finds the closest pair of points between same-tagged polygon outlines, builds a concave outline
 * from a Delaunay triangulation by peeling off long outer edges, and holds several interactive
 * test commands. FindClosestPolys narrows arc pairs with per-polygon grids and a distance bound
 * that shrinks as closer pairs are found. ConcaveHull keeps a skip list of outer triangle edges;
 * CanRemove and IsVertexOnHull decide whether a triangle may go, and JoinEdges walks the kept
 * edges into one closed polygon. The remaining methods read a nest file, time area code, clip
 * regions, search box placements along a picked direction, and lay out point grids for CAD
 * preview.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using DALVEREX;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;

using Turtle;

namespace Cam2d2
{
    public partial class CommandSelnonia : IUserCommand
    {
        /// <summary>
        /// Returns the shortest connecting line, shorter than maxdist, between arcs of two
        /// different polygons from the regions, or null if no pair comes that close. maxdist is
        /// lowered each time a closer pair is found, so later boxes and extents tests prune harder:
        /// with maxdist 5, a hit of length 2 means later arc pairs whose extents lie more than 2
        /// apart are skipped.
        /// </summary>
        private Line2d FindClosestPolys(List<Region2d> regs, double maxdist)
		{
            List<Poly2d> polys = new List<Poly2d>();

            List<LevInfo> lilist = new List<LevInfo>();

            //
            // Push all polygons onto a list and determine parents through LevInfo
            // The LevInfo system sorts LevInfo structures by level, i.e. this makes sure that every parent polygons are placed in before any child polygons
            //
            foreach (Region2d reg in regs)
            {
				foreach (Poly2d p in reg)
				{
                    // Each LevInfo records its polygon's position in polys, so the sorted list can
                    // be mapped back to the right polygon afterwards.
                    LevInfo li = new LevInfo(p, polys.Count);
                    lilist.Add(li);
                    polys.Add(p);
				}
            }

            // SortLevels reorders lilist and fills in Parent; the loop below reaches polygons
            // through li.Index, so the new order does not matter there.
            LevSort.SortLevels(lilist);

            foreach (LevInfo li in lilist)
            {
                // Tag holds the Parent value and is read back as an int below; only polygons with
                // equal Tag values are compared.
                polys[li.Index].Tag = li.Parent;
            }

            //
            // Create a GeometryGrid with gridwidth and gridheight equal 20, enough for now but ideally the number of gridcells should be proportional to the number of polys
            //
            List<GeometryGridArc2d> grids = new List<GeometryGridArc2d>();
            foreach (Poly2d p in polys)
            {
                // grids[i] belongs to polys[i]; the pair loop relies on this index match when it
                // collects arcs.
                grids.Add(new GeometryGridArc2d(p, 20, 20));
            }

            Line2d closest = null;

            //
            // This loop iterates over each and every polygon, so n * n / 2  
            //
            // The berformance can be improved if we construct a grid based on all the polygons in the problem and insert
            // the polylines into the grid to which they belong, as opposed to two grids, one for each polygon.
            //
            for (int p1 = 0; p1 < polys.Count; p1++)
            {
                Poly2d poly1 = polys[p1];

                //
                // Check is amoung polys on the same level?
                // Should this check be exchanged for a parent/child check instead?
                // 
                int lev1 = (int)poly1.Tag;

                //
                // Find extents for this polygon, offset them by maxdist to guarantee that we're not missing anything close
                //
                Extents2d box1 = poly1.Extents;
                // The small extra 1e-6 keeps arcs at exactly maxdist inside the box. box1 uses
                // maxdist as it stands when p1's pass starts, while box2 uses the value lowered
                // during that pass.
                box1.Offset(maxdist + 1e-6);

                //
                // Go on with the testing, checking the rest of the polygons, only polys with higher index since closest(p1, p2) = closest(p2, p1)
                // 
                for (int p2 = p1 + 1; p2 < polys.Count; p2++)
                {
                    Poly2d poly2 = polys[p2];

                    //
                    // Do as above, performace improvement is obtained if check was a parent/child check
                    //
                    int lev2 = (int)poly2.Tag;
                    // Pairs with different tags are never measured, so the result can only join
                    // polygons that share a tag.
                    if (lev1 != lev2) continue;

                    Extents2d box2 = poly2.Extents;
                    // Both boxes are widened, so their overlap covers every area where an arc of
                    // one polygon can lie within maxdist of the other.
                    box2.Offset(maxdist + 1e-6);
                    
                    //
                    // Check only intersection areas of the two polys
                    //
                    Extents2d overlap = box1.GetOverlap(box2);

                    //
                    // Collect child arcs in each grid into two separate lists
                    //
                    List<Arc2d> arcs1 = grids[p1].Collect(overlap, true);
                    // Only arcs inside the shared overlap are compared, which leaves out parts of
                    // each polygon that are too far from the other to matter.
                    List<Arc2d> arcs2 = grids[p2].Collect(overlap, true);

                    //
                    // Iterate over arcs1 and arcs2, construct extents and check against closesest known so far
                    //
                    // Note that every points p1 belongs to arcs1, and every point p2 belongs to arcs 2.
                    // Note the use of p1 - p2 is not at all intentional.
                    //
                    foreach (Arc2d a1 in arcs1)
                    {
                        foreach (Arc2d a2 in arcs2)
                        {
                            Extents2d ext1 = a1.Tag as Extents2d;
                            Extents2d ext2 = a2.Tag as Extents2d;
                            // Each arc's Tag is read as its Extents2d; if even the boxes are
                            // farther apart than the current best, the arcs cannot be closer, so
                            // the exact test is skipped.
                            if (Distance2d.ExtentsExtents(ext1, ext2) > maxdist) continue;

                            //
                            // Get closest points between the two arcs
                            //
                            Line2d l = ClosestPoints2d.ArcArc(a1, a2, false);

                            //
                            // Check if better so far, if so, remember.
                            // Note that closest(p1, p2) and closest(p2, p1) return lines with opposite directions
                            //
                            double ldist = l.Length;
                            // The strict less-than keeps the first line found among equal lengths,
                            // and any line no shorter than the starting maxdist is never returned.
                            if (ldist < maxdist)
                            {
                                maxdist = ldist;
                                closest = l;
                            }
                        }
                    }
                }
            }


            // Stays null when no arc pair came closer than the maxdist passed in, or when no two
            // polygons share a tag.
            return closest;
		}

        /// <summary>
        /// Measures every arc pair with ClosestLine and keeps the shortest; the first of equal
        /// lengths wins, and an empty list on either side gives null.
        /// </summary>
        private Line2d FindMinDist(List<Arc2d> arcs1, List<Arc2d> arcs2)
        {
            double mindist = double.MaxValue;
            Line2d closest = null;

            foreach (Arc2d a1 in arcs1)
            {
                foreach (Arc2d a2 in arcs2)
                {
                    Line2d test = ClosestLine(a1, a2);
                    if (test.Length < mindist)
                    {
                        mindist = test.Length;
                        closest = test;
                    }
                }
            }
            return closest;
        }

        /// <summary>
        /// Builds five candidate lines and returns the shortest. One joins the points where the
        /// line between centres crosses each circle, used only if both points lie on their arcs.
        /// The other four go from each endpoint of one arc to the closest point on the other arc.
        /// </summary>
        private Line2d ClosestLine(Arc2d a1, Arc2d a2)
        {
            Line2d l = new Line2d(a1.Center, a2.Center);

            Circle2d c1 = new Circle2d(a1.Center, a1.Radius);
            Circle2d c2 = new Circle2d(a2.Center, a2.Radius);

            // Intersecting each full circle with the line between centres gives up to two points
            // per circle; the loops below keep the first one that falls within the arc's sweep.
            List<Point2d> pts1 = Intersect2d.CircleLine(c1, l);
            List<Point2d> pts2 = Intersect2d.CircleLine(c2, l);

            Point2d cp1 = null;
            Point2d cp2 = null;

            foreach (Point2d pt in pts1)
            {
                if(a1.IsCirclePointOnArc(pt))
                {
                    cp1 = pt;
                    break;
                }
            }

            foreach (Point2d pt in pts2)
            {
                if (a2.IsCirclePointOnArc(pt))
                {
                    cp2 = pt;
                    break;
                }
            }

            Line2d l3 = null;

            if(cp1 != null && cp2 != null)
            {
                l3 = new Line2d(cp1, cp2);
            }

            // These endpoint lines cover the cases where the closest point of an arc is one of its
            // ends rather than a point on the centre line.
            Line2d l1 = new Line2d(a1.Start, a2.ClosestPoint(a1.Start));
            Line2d l2 = new Line2d(a1.End, a2.ClosestPoint(a1.End));

            Line2d l4 = new Line2d(a2.Start, a1.ClosestPoint(a2.Start));
            Line2d l5 = new Line2d(a2.End, a1.ClosestPoint(a2.End));


            double d1 = l3 != null ? l3.Length : double.MaxValue;
            double d2 = l1.Length;
            double d3 = l2.Length;
            double d4 = l4.Length;
            double d5 = l5.Length;

            // On ties the candidates win in the order l3, l1, l2, l4, l5; a missing l3 counts as
            // double.MaxValue, so it can never be chosen.
            if(d1 <= d2 && d1 <= d3 && d1 <= d4 && d1 <= d5)
            {
                return l3;
            }

            if(d2 <= d3 && d2 <= d4 && d2 <= d5)
            {
                return l1;
            }

            if(d3 <= d4 && d3 <= d5)
            {
                return l2;
            }

            if(d4 <= d5)
            {
                return l4;
            }

            return l5;
        }

        /// <summary>
        /// Peels triangles off a Delaunay triangulation starting from its outer edges, then joins
        /// the remaining outer edges into one closed polygon. Edge slot 0, 1 and 2 stand for ab, bc
        /// and ac, and a negative neighbour index marks an outer edge. The triads in tris are
        /// changed in place, so the caller's triangulation no longer has its original neighbour
        /// links after the call.
        /// </summary>
        public static Poly2d ConcaveHull(List<Point2d> pts, List<DelaunayTriangulator.Triad> tris, double v)
        {
            //
            // Find singular edges
            //
            // Any "triangle" with only two neighbours is a singular triangle, the pointless edge
            // can however be removed if it is longer than v. If the edge is removed, the adjacent
            // triangle then becomes a singular triangle.
            //
            SkipList<DelaunayTriangulator.TEdge> edges = new SkipList<DelaunayTriangulator.TEdge>();

            for (int i = 0; i < tris.Count; i++)
            {
                //
                // Check if triangle is already recognized to have an edge on the outside, if not, this is a triangle
                // that is eligable for removal.
                //
                DelaunayTriangulator.Triad tri = tris[i];

                // Each outer edge is stored with its triangle index, slot and length; the length
                // is what the skip list orders by and what the loop compares with v.
                if (tri.ab < 0)
                {
                    edges.Add(new DelaunayTriangulator.TEdge(i, 0, pts[tri.a].Distance(pts[tri.b])));
                }

                if (tri.bc < 0)
                {
                    edges.Add(new DelaunayTriangulator.TEdge(i, 1, pts[tri.b].Distance(pts[tri.c])));
                }

                if (tri.ac < 0)
                {
                    edges.Add(new DelaunayTriangulator.TEdge(i, 2, pts[tri.c].Distance(pts[tri.a])));
                }
            }


            //
            // Iterate over singular triangles
            //
            List<DelaunayTriangulator.TEdge> finalEdges = new List<DelaunayTriangulator.TEdge>();

            // The loop ends when the list is empty or its front edge is shorter than v. Edges left
            // in the list at that point stay part of the outline and are added to finalEdges
            // below.
            while (edges.Count > 0)
            {
                //
                // Pick shortest singular edge
                //
                DelaunayTriangulator.TEdge min = edges.First.Data;

                //
                // Ignore singular triangles with too short edges, as well as edges adjecent to triangles that
                // become singular and thus there shorted edges pops up in order at the beginning.
                //
                if (min.length < v) break;

                //
                // Remove the edge from the candidates and move on with the algorithm
                //
                edges.Erase(edges.First);

                // An entry whose slot no longer holds a negative index is not an outer edge any
                // more, so it is dropped.
                if (tris[min.TIdx].Edge(min.EIdx) >= 0) continue;

                //
                // Check if triangle can be removed
                //
                // Note: Triangles can be falsly discovered as singular, see above, therefore, the triangles needs to be checked
                // several times in the loop. This is primarily because the implementation is somewhat clumsy and could be improved.
                //
                if (!CanRemove(min, tris, pts))
                {
                    // An edge whose triangle may not be removed becomes part of the final outline
                    // right away.
                    finalEdges.Add(min);
                    continue;
                }

                //
                // Cruise around the internals of the singular triangle until the exterior edge is found. 
                //
                DelaunayTriangulator.Triad tri = tris[min.TIdx];

                // The other two slots of the removed triangle give the neighbours that become
                // exposed; for an ab edge (slot 0) these are the bc and ac neighbours.
                int tIdx1 = tri.Edge((min.EIdx + 1) % 3);
                int tIdx2 = tri.Edge((min.EIdx + 2) % 3);

                //
                // Internal edges of adjecent triangles
                //
                int e1 = GetEdge(tris[tIdx1], min.TIdx);
                // The removed triangle sits in a different slot in each neighbour, so GetEdge
                // finds which one. A -1 means the links do not match and the triangle is left
                // alone.
                int e2 = GetEdge(tris[tIdx2], min.TIdx);

                //
                // Safety code
                //
                if (e1 < 0 || e2 < 0) continue;

                //
                // NOTE: There is still unsolved cases.
                //
                // Outdated. The e1 and e2 should not be the problem. It is still unsolved cases.
                // Currently the algorithm proceeds with an equal amount of singular and non-singular triangles
                // depending on the generation of randome numbers in the test, however over 1/3 of the triangles are singular.
                //
                // The approach used with an addition of singular triangles from the start was less severe, only about a fourth
                // if the triangles were singular triangles.
                //
                if (e1 == 0)
                {
                    // Marking the neighbour's shared slot as outer and queuing it with its length
                    // makes that neighbour a candidate in turn. The removed triangle's own edge
                    // entry is gone, so the outline now runs over the two inner edges instead.
                    tris[tIdx1].ab = -1;
                    DelaunayTriangulator.TEdge edge = new DelaunayTriangulator.TEdge(tIdx1, e1, pts[tris[tIdx1].a].Distance(pts[tris[tIdx1].b]));
                    edges.Add(edge);
                }
                else if (e1 == 1)
                {
                    tris[tIdx1].bc = -1;
                    DelaunayTriangulator.TEdge edge = new DelaunayTriangulator.TEdge(tIdx1, e1, pts[tris[tIdx1].b].Distance(pts[tris[tIdx1].c]));
                    edges.Add(edge);
                }
                else
                {
                    tris[tIdx1].ac = -1;
                    DelaunayTriangulator.TEdge edge = new DelaunayTriangulator.TEdge(tIdx1, e1, pts[tris[tIdx1].a].Distance(pts[tris[tIdx1].c]));
                    edges.Add(edge);
                }

                if (e2 == 0)
                {
                    tris[tIdx2].ab = -1;
                    DelaunayTriangulator.TEdge edge = new DelaunayTriangulator.TEdge(tIdx2, e2, pts[tris[tIdx2].a].Distance(pts[tris[tIdx2].b]));
                    edges.Add(edge);
                }
                else if (e2 == 1)
                {
                    tris[tIdx2].bc = -1;
                    DelaunayTriangulator.TEdge edge = new DelaunayTriangulator.TEdge(tIdx2, e2, pts[tris[tIdx2].b].Distance(pts[tris[tIdx2].c]));
                    edges.Add(edge);
                }
                else
                {
                    tris[tIdx2].ac = -1;
                    DelaunayTriangulator.TEdge edge = new DelaunayTriangulator.TEdge(tIdx2, e2, pts[tris[tIdx2].a].Distance(pts[tris[tIdx2].c]));
                    edges.Add(edge);
                }
            }

            // Maps each point index to the indices it is joined to by a kept outline edge.
            Dictionary<int, List<int>> connections = new Dictionary<int, List<int>>();
            foreach (DelaunayTriangulator.TEdge e in edges)
            {
                finalEdges.Add(e);
            }

            foreach (DelaunayTriangulator.TEdge fe in finalEdges)
            {
                // An edge in slot e runs from vertex e to vertex (e + 1) % 3, so slot 2 joins
                // vertex 2 back to vertex 0, matching the c-to-a lines in PlotEdge.
                int idx0 = tris[fe.TIdx].Vertex(fe.EIdx);
                int idx1 = tris[fe.TIdx].Vertex((fe.EIdx + 1) % 3);

                if (!connections.ContainsKey(idx0)) connections[idx0] = new List<int>();
                if (!connections.ContainsKey(idx1)) connections[idx1] = new List<int>();

                connections[idx0].Add(idx1);
                connections[idx1].Add(idx0);
            }

            // JoinEdges uses the first key of an empty dictionary, so an input with no outline
            // edges at all throws at that point.
            return JoinEdges(connections, pts);
        }



        /// <summary>
        /// Walks the adjacency lists from the first key, marking each link used by setting it to
        /// -1, and adds each point reached to a closed, counter-clockwise polygon. At each point
        /// the link back to the previous point is cleared and the first link still unused is
        /// followed. For a square with links 0:[1,3], 1:[0,2], 2:[1,3], 3:[2,0], the walk adds 0,
        /// 1, 2 and 3 in that order.
        /// </summary>
        private static Poly2d JoinEdges(Dictionary<int, List<int>> dict, List<Point2d> pts)
        {
            Poly2d poly = new Poly2d();

            // dict.Keys.First() throws InvalidOperationException when no edges were kept.
            int start = dict.Keys.First();
            int pre = start;

            poly.Add(pts[start]);

            // The first step is taken before the loop, so that the loop always has a previous
            // point to rule out.
            poly.Add(pts[dict[start][0]]);

            int next = dict[start][0];
            // Clearing the start's first link stops the walk from leaving the start the same way a
            // second time.
            dict[start][0] = -1;

            start = next;

            while (true)
            {
                int nex = -1;
                List<int> lst = dict[start];

                // Where a point has more than two links, the first one still unused is taken and
                // the others are left.
                for (int i = 0; i < lst.Count; i++)
                {
                    if (lst[i] == pre)
                    {
                        lst[i] = -1;
                    }

                    if (lst[i] >= 0)
                    {
                        nex = lst[i];
                        lst[i] = -1;
                        break;
                    }
                }

                // The walk ends at the first point with no link left that is unused and not the
                // previous point.
                if (nex < 0) break;

                poly.Add(pts[nex]);

                pre = start;
                start = nex;
            }

            // Closed and Direction are set after all points are added, so the walk order itself
            // does not have to be counter-clockwise.
            poly.Closed = true;
            poly.Direction = Direction.CCW;

            return poly;
        }

        /// <summary>
        /// Walks from the front and hands the new edge to Insert together with the first link whose
        /// length is smaller, or appends it when none is. Equal lengths do not stop the walk, so
        /// the new edge goes past entries of the same length.
        /// </summary>
        private static void InsertSorted(LinkList<DelaunayTriangulator.TEdge> edges, DelaunayTriangulator.TEdge add)
        {
            for (var link = edges.First; link != null; link = link.Next)
            {
                if (add.length > link.Data.length)
                {
                    edges.Insert(link, add);
                    return;
                }
            }

            edges.AddLast(add);
        }

        /// <summary>
        /// Returns the slot (0 = ab, 1 = bc, 2 = ac) in adj that points to triangle t, or -1 when
        /// adj is not linked to t.
        /// </summary>
        private static int GetEdge(DelaunayTriangulator.Triad adj, int t)
        {
            if (adj.ab == t) return 0;
            if (adj.bc == t) return 1;
            if (adj.ac == t) return 2;
            return -1;
        }

        /// <summary>
        /// A triangle may lose its outer edge only if its two other edges are both inner and its
        /// third vertex is not already on the outline. The vertex checked is the one index, of 0, 1
        /// and 2, that the edge's own Vertex(e), Vertex(e + 1) pair does not use. Removing a
        /// triangle whose third vertex is already on the outline would make the outline touch
        /// itself at that point.
        /// </summary>
        private static bool CanRemove(DelaunayTriangulator.TEdge e, List<DelaunayTriangulator.Triad> tris, List<Point2d> pts)
        {
            DelaunayTriangulator.Triad tri = tris[e.TIdx];

            if (e.EIdx == 0)
            {
                if (tri.bc < 0) return false;
                if (tri.ac < 0) return false;
                // For the ab edge, vertex index 2 is the one not on the edge.
                if (IsVertexOnHull(tri, 2, tris, pts)) return false;
            }
            else if (e.EIdx == 1)
            {
                if (tri.ab < 0) return false;
                if (tri.ac < 0) return false;
                if (IsVertexOnHull(tri, 0, tris, pts)) return false;
            }
            else
            {
                if (tri.ab < 0) return false;
                if (tri.bc < 0) return false;
                if (IsVertexOnHull(tri, 1, tris, pts)) return false;
            }

            return true;
        }

        /// <summary>
        /// Checks whether vertex v of t lies on the outline. It walks the fan of triangles around
        /// that vertex through the links of the edges that touch it, and returns true when it finds
        /// an outer edge or a triangle that does not hold the vertex. It returns false when the
        /// walk gets back to t or cannot carry on.
        /// </summary>
        private static bool IsVertexOnHull(DelaunayTriangulator.Triad t, int v, List<DelaunayTriangulator.Triad> tris, List<Point2d> pts)
        {
            int vidx = t.Vertex(v);

            // Slot v joins vertex v to v + 1, and slot (v + 2) % 3 joins v + 2 back to v, so these
            // are the two edges that touch the vertex.
            int tcw = t.Edge(v);
            int tccw = t.Edge((v + 2) % 3);

            //
            // If the edges opposite the vertex are on the convex hull, i.e. has a negative index, then the
            // vertex is on the convex hull
            //
            if (tcw < 0 || tccw < 0) return true;

            //
            // Cruise around all adjacent triangle to check if end up back at the right place with the right
            // adjacency.
            //
            DelaunayTriangulator.Triad fromTri = t;
            // Each step goes to the neighbour across one of the two touching edges and leaves by
            // the other one, the one that does not lead back to the triangle it came from. The fan
            // is walked in a single direction only.
            while (tcw >= 0 && tris[tcw] != t)
            {
                v = tris[tcw].IndexOfVertex(vidx);

                // A neighbour without the vertex means the links around it do not form a clean
                // fan, which is treated as being on the outline.
                if (v < 0)
                {
                    return true;
                }

                int ttest1 = tris[tcw].Edge(v);
                int ttest2 = tris[tcw].Edge((v + 2) % 3);

                if (ttest1 < 0 || ttest2 < 0)
                {
                    return true;
                }

                // When neither touching edge leads back to fromTri, the walk breaks off and the
                // vertex counts as inner.
                if (tris[ttest1] == fromTri)
                {
                    fromTri = tris[tcw];
                    tcw = ttest2;
                }
                else if (tris[ttest2] == fromTri)
                {
                    fromTri = tris[tcw];
                    tcw = ttest1;
                }
                else break;
            }

            return false;
        }

        /// <summary>
        /// Gives the two slots of t that touch point pidx: a gives 0 and 2, b gives 1 and 0, and
        /// anything else is taken as c and gives 2 and 1, even when pidx is not in t.
        /// </summary>
        private static void GetAdjEdges(DelaunayTriangulator.Triad t, int pidx, out int e1, out int e2)
        {
            if (t.a == pidx)
            {
                e1 = 0;
                e2 = 2;
            }
            else if (t.b == pidx)
            {
                e1 = 1;
                e2 = 0;
            }
            else
            {
                e1 = 2;
                e2 = 1;
            }
        }

        /// <summary>
        /// Adds one CAD line in colour col for each edge, using the same slot-to-vertex pairs as
        /// PlotEdge, and returns the created entity nodes in edge order.
        /// </summary>
        private static List<LinkListNode<Entity>> PlotEdges(List<DelaunayTriangulator.TEdge> edges, List<DelaunayTriangulator.Triad> tris, List<Point2d> pts, int col)
		{
            List<LinkListNode<Entity>> lst = new List<LinkListNode<Entity>>();

            foreach (DelaunayTriangulator.TEdge e in edges)
            {
                if (e.EIdx == 0)
                {
                    lst.Add(CadAPI.AddLine(new Line2d(pts[tris[e.TIdx].a], pts[tris[e.TIdx].b]), col));
                }
                else if (e.EIdx == 1)
                {
                    lst.Add(CadAPI.AddLine(new Line2d(pts[tris[e.TIdx].b], pts[tris[e.TIdx].c]), col));
                }
                else
                {
                    lst.Add(CadAPI.AddLine(new Line2d(pts[tris[e.TIdx].c], pts[tris[e.TIdx].a]), col));
                }
            }

            return lst;
        }

        /// <summary>
        /// Slot 0 draws a to b, slot 1 b to c, and any other slot c to a.
        /// </summary>
        private static LinkListNode<Entity> PlotEdge(DelaunayTriangulator.TEdge e, List<DelaunayTriangulator.Triad> tris, List<Point2d> pts, int col)
        {
            if (e.EIdx == 0)
            {
                return CadAPI.AddLine(new Line2d(pts[tris[e.TIdx].a], pts[tris[e.TIdx].b]), col);
            }
            else if (e.EIdx == 1)
            {
                return CadAPI.AddLine(new Line2d(pts[tris[e.TIdx].b], pts[tris[e.TIdx].c]), col);
            }
            else
            {
               return CadAPI.AddLine(new Line2d(pts[tris[e.TIdx].c], pts[tris[e.TIdx].a]), col);
            }
        }
        /// <summary>
        /// Draws a line between two points picked by index in pts.
        /// </summary>
        private static LinkListNode<Entity> PlotEdge(int p1, int p2, List<Point2d> pts, int col)
        {
            return CadAPI.AddLine(new Line2d(pts[p1], pts[p2]), col);
            
        }

        /// <summary>
        /// Asks for a rectangle, builds a random polygon from it with Calc.RandomPoly, and draws
        /// the rectangle in yellow and the polygon in red.
        /// </summary>
        private void TestRandomPoly()
		{
            Extents2d ext;
            CoreAPI.GetRectangle(out ext, null, 0);

            Poly2d p = Calc.RandomPoly(5, 10, ext);
            CadAPI.AddExtents(ext, CadColor.Yellow);
            CadAPI.AddPoly(p, CadColor.Red);
        }

        private void OpenNestFile()
		{
            string filename = "Choose rot";

            using(OpenFileDialog ofd = new OpenFileDialog())
            {
                if (ofd.ShowDialog() == DialogResult.OK)
				{
                    filename = ofd.FileName;
                }
                else
                {
                    return;
                }
            }

            

            string[] entry = System.IO.File.ReadAllLines(filename);
            // Tokens must be separated by single spaces: Split(' ') yields empty tokens for runs
            // of spaces, and int.Parse throws on those.
            string[] ss = entry[1].Trim().Split(' ');

            int width = int.Parse(ss[0]);
            int height = int.Parse(ss[1]);

            Extents2d ext = new Extents2d(0, 0, width, height);
            CamAPI.CreateSheet(ext.ToPoly(), 0.0, "Choose rot");



            for (int i = 2; i < entry.Length; i++)
            {
                Poly2d p = new Poly2d();

                ss = entry[i].Trim().Split(' ');

                // The loop starts at index 1, so the first token of each part line is skipped; an
                // odd number of coordinates runs past the end of ss.
                for(int j = 1; j < ss.Length; j += 2)
                {
                    int x = int.Parse(ss[j]);
                    int y = int.Parse(ss[j + 1]);

                    p.Add(new Point2d(x, y));
                }

                p.Closed = true;

                CamAPI.CreatePart(p, 1, "Choose rot");
            }
        }

        /// <summary>
        /// While a point is being picked, draws an arc from the origin to the cursor with Math.PI /
        /// 2 as its third argument, plus the vector InterpolateVectors gives at 51 points along it.
        /// </summary>
        private void TestArcInterpolate()
		{
            CoreAPI.GetPoint(out Point2d cor, null, "Select point", delegate (XORDrawer s)
            {
                Painter p = s.GetPainter();
                Arc2d a = Arc2d.CreateSED(Point2d.Origo, s.TrackingPoint, Math.PI / 2);
                
                Vector3d sv = new Vector3d(-20, 0, 0);
                Vector3d ev = new Vector3d(-20, 0, 0);

                p.DrawArcT(a.Start.x, a.Start.y, a.End.x, a.End.y, a.Bulge);

                // The limit 1.01 instead of 1 makes sure the step at u = 1 is drawn even though
                // repeated additions of 0.02 do not add up to exactly 1.
                for(double u = 0; u <= 1.01; u += 0.02)
				{
                    Vector3d t = a.InterpolateVectors(sv, ev, u, false, false);
                    Point2d pos = a.Eval(u);
                    Vector2d v = new Vector2d(t.x, t.y);

                    p.DrawLineT(pos.x, pos.y, pos.x + v.x, pos.y + v.y);
				}
            }, null, GetPointFlags.SetLastPoint);

		}
        /// <summary>
        /// Builds 10000 random closed polygons, then times SignedArea against SignedAreaOLD over
        /// all of them and shows both totals and both times in milliseconds.
        /// </summary>
        private void TestPolyArea()
		{
            int polyCount = 10000;

            List<Poly2d> polys = new List<Poly2d>();
            for(int i = 0; i < polyCount; i++)
			{
                // rnd.Next(1000) gives 0 to 999, so each polygon has 10 to 1009 nodes.
                int nodes = 10 + rnd.Next(1000);
                polys.Add(SlumpPoly(nodes));
			}

            var sw = System.Diagnostics.Stopwatch.StartNew();

            double totsum1 = 0.0;
            double totsum2 = 0.0;

            foreach(Poly2d p in polys)
			{
                totsum1 += p.SignedArea;
			}

            double ct1 = sw.ElapsedMilliseconds;

            foreach (Poly2d p in polys)
            {
                totsum2 += p.SignedAreaOLD;
            }

            // The stopwatch keeps running, so subtracting ct1 leaves only the time of the second
            // loop.
            double ct2 = sw.ElapsedMilliseconds - ct1;

            MessageBox.Show(totsum1.ToString() + "\n" + totsum2.ToString() + "\n" + ct1.ToString() + "\n" + ct2.ToString());
        }
        /// <summary>
        /// Points fall in [-100, 100) on both axes, with a third PolyPoint2d value in [-2, 2).
        /// </summary>
        private Poly2d SlumpPoly(int nodes)
		{
            Poly2d p = new Poly2d();
            for (int i = 0; i < nodes; i++)
            {
                PolyPoint2d pp = new PolyPoint2d(rnd.NextDouble() * 200 - 100, rnd.NextDouble() * 200 - 100, rnd.NextDouble() * 4 - 2);
                p.Add(pp);
            }

            p.Closed = true;

            return p;
        }

        /// <summary>
        /// Intersects the two picked regions with PolyClip2d and draws the result in red.
        /// </summary>
        private void PolyClip()
		{
            Region2d a = SelectRegions("Select region A");
            Region2d b = SelectRegions("select region B");

            CadAPI.AddRegion(PolyClip2d.Intersect(a, b), CadColor.Red);
        }
            
        /// <summary>
        /// Takes the combined extents of a first selection as a fixed box and of a second one as a
        /// moving box. The user then picks a point, and the moving box is shifted along the line
        /// from its centre toward that point to where FindMinBox finds the smallest shared bounding
        /// box; the result is drawn in green.
        /// </summary>
        private void TestMinBBox()
        {
            InputSelect inS = new InputSelect("Select objects to move", null, InputSelectStyle.UseExisting);

            if (inS.Activate() != InputResult.OK)
			{
                return;
			}

            Extents2d ifIsStatic = new Extents2d();

            foreach(LinkListNode<Entity> e in inS.SelectedEntites)
			{
                ifIsStatic.Append(e.Data.ToRegion().Extents);
			}

            inS = new InputSelect("Select objects to move", null, InputSelectStyle.UseExisting);

            if (inS.Activate() != InputResult.OK)
            {
                return;
            }

            Extents2d ifIsDynamic = new Extents2d();
            foreach (LinkListNode<Entity> e in inS.SelectedEntites)
            {
                ifIsDynamic.Append(e.Data.ToRegion().Extents);
            }

            CoreAPI.GetPoint(out Point2d ep1, null, "Choose dynamic point", null, ifIsDynamic.Center, GetPointFlags.SetLastPoint);

            Point2d p0 = ifIsDynamic.Center;

            CadAPI.AddLine(p0, ep1, CadColor.Yellow);

            // Only the extents are moved and drawn; the selected entities stay where they are.
            Vector2d v = FindMinBox(ifIsStatic, ifIsDynamic, p0, ep1);
            ifIsDynamic.Translate(v);

            CadAPI.AddExtents(ifIsDynamic, CadColor.Green);
        }

        /// <summary>
        /// Searches for how far to move boxMoving along the unit direction from p1 to p2 so that
        /// the box enclosing both boxes has the smallest area. With a fixed box spanning 0..10 by
        /// 0..10, a moving box spanning 20..30 by 0..10 and a leftward direction, val 0 gives 30 by
        /// 10 = 300 and val 10 gives 20 by 10 = 200.
        /// </summary>
        private Vector2d FindMinBox(Extents2d boxStationary, Extents2d boxMoving, Point2d p1, Point2d p2)
        {
            Vector2d vec = new Vector2d(p1, p2);
            vec.Normalize();

            double dist = p1.Distance(p2);

            // Calc.FindMin is given 0.0 and dist, the length from p1 to p2, as the bounds for val,
            // which the function reads as a distance along vec.
            Calc.FindMin(delegate (double val, object userdata)
                 {
                     Vector2d v = vec * val;
                     double left = Math.Min(boxStationary.Left, boxMoving.Left + v.x);
                     double right = Math.Max(boxStationary.Right, boxMoving.Right + v.x);
                     double bottom = Math.Min(boxStationary.Bottom, boxMoving.Bottom + v.y);
                     double top = Math.Max(boxStationary.Top, boxMoving.Top + v.y);

                     // The union box's sides are the outer extremes of the fixed box and the
                     // shifted moving box.
                     return (right - left) * (top - bottom);
                 }
            , null, 0.0001, 100, 0.0, dist, out double val);

            return vec * val;
        }

        /// <summary>
        /// Same search as FindMinBox, but the value minimised is the perimeter of the enclosing box
        /// instead of its area.
        /// </summary>
        private Vector2d FindMinLength(Extents2d boxStationary, Extents2d boxMoving, Point2d p1, Point2d p2)
        {
            Vector2d vec = new Vector2d(p1, p2);
            vec.Normalize();

            double dist = p1.Distance(p2);

            Calc.FindMin(delegate (double val, object userdata)
            {
                Vector2d v = vec * val;
                double left = Math.Min(boxStationary.Left, boxMoving.Left + v.x);
                double right = Math.Max(boxStationary.Right, boxMoving.Right + v.x);
                double bottom = Math.Min(boxStationary.Bottom, boxMoving.Bottom + v.y);
                double top = Math.Max(boxStationary.Top, boxMoving.Top + v.y);

                return (right - left) * 2.0 + (top - bottom) * 2.0;
            }
            , null, 0.0001, 100, 0.0, dist, out double val);

            return vec * val;
        }

        /// <summary>
        /// Same search along p1 to p2, but each bound is the inner one of the two boxes, so the
        /// product is the size of their overlap.
        /// </summary>
        private Vector2d FindMaxOverlap(Extents2d boxStationary, Extents2d boxMoving, Point2d p1, Point2d p2)
        {
            Vector2d vec = new Vector2d(p1, p2);
            vec.Normalize();

            double dist = p1.Distance(p2);

            Calc.FindMin(delegate (double val, object userdata)
            {
                Vector2d v = vec * val;
                double left = Math.Max(boxStationary.Left, boxMoving.Left + v.x);
                double right = Math.Min(boxStationary.Right, boxMoving.Right + v.x);
                double bottom = Math.Max(boxStationary.Bottom, boxMoving.Bottom + v.y);
                double top = Math.Min(boxStationary.Top, boxMoving.Top + v.y);

                // The sign is flipped so that minimising with FindMin gives the largest overlap.
                return -(right - left) * (top - bottom);
            }
            , null, 0.0001, 100, 0.0, dist, out double val);

            return vec * val;
        }

        /// <summary>
        /// Takes the extents of a selection, an origin point and a spacing point, then shows while
        /// the cursor moves the grid of points FillRectangle lays over those extents, starting from
        /// the cursor.
        /// </summary>
        private void TestFillRect()
        {
            InputSelect inS = new InputSelect("Select fill", null, InputSelectStyle.UseExisting);

            if (inS.Activate() != InputResult.OK)
            {
                return;
            }

            Extents2d box = new Extents2d();

            foreach (LinkListNode<Entity> e in inS.SelectedEntites)
            {
                box.Append(e.Data.ToRegion().Extents);
            }

            CoreAPI.GetPoint(out Point2d ep1, null, "Choose origo", null, null, GetPointFlags.SetLastPoint);
            CoreAPI.GetPoint(out Point2d ep2, null, "Choose spacing", null, ep1, GetPointFlags.SetLastPoint);

            Vector2d v = new Vector2d(ep1, ep2);
            // The horizontal step is the absolute x spacing, while each row is offset by the whole
            // vector v, so rows shift sideways by v.x per row.
            CoreAPI.GetPoint(out Point2d ep3, null, "Choose rot", delegate (XORDrawer xs)
            {
                Painter p = xs.GetPainter();
                List<Point2d> pts = new List<Point2d>();
                List<Point2d> res = FillRectangle(xs.TrackingPoint, Math.Abs(v.x), v, box, pts);

                foreach (Point2d d in res)
                {
                    p.DrawMarkT(d.x, d.y, MarkType.BallCross, 4);
                }
            }, null, GetPointFlags.SetLastPoint);
        }

        /// <summary>
        /// Returns grid points covering ifp: row s starts at P0 + v * s, and each row holds points
        /// dx apart. Each row start is also added to bps. v.y must be positive; with a negative
        /// value the start index is not below end and no rows are made.
        /// </summary>
        private List<Point2d> FillRectangle(Point2d P0, double dx, Vector2d v, Extents2d ifp, List<Point2d> bps)
        {
            List<Point2d> dps = new List<Point2d>();

            Vector2d vu = new Vector2d(dx, 0);

            double dy = v.y;
            // start is the lowest row index at or above ifp.Bottom and end is one past the highest
            // at or below ifp.Top, each within 1e-6. With P0.y = 0, dy = 3, Bottom 0 and Top 10,
            // rows 0 to 3 are made, at y 0, 3, 6 and 9.
            int start = (int)Math.Ceiling((ifp.Bottom - P0.y - 1e-6) / dy);
            int end = (int)Math.Ceiling((ifp.Top - P0.y + 1e-6) / dy);

            for (int s = start; s < end; s++)
            {
                Point2d pt = P0 + (v * s);
                bps.Add(pt);

                // The same rounding picks the columns from ifp.Left to ifp.Right, measured from
                // this row's own start, since each row is offset by v.x.
                int a = (int)Math.Ceiling((ifp.Left - pt.x - 1e-6) / dx);
                int b = (int)Math.Ceiling((ifp.Right - pt.x + 1e-6) / dx);

                for (int u = a; u < b; u++)
                {
                    dps.Add(pt + vu * u);
                }
            }

            return dps;
        }
        /// <summary>
        /// Puts the arcs of both polylines into an OverScan2d, tagged 0 and 1 with 1e-6 as the last
        /// argument, and lets FindOverlaps hand candidate arc pairs to the callback, which computes
        /// their intersection.
        /// </summary>
        private Point2d FastPolyInt(Poly2d pline1, Poly2d pline2)
        {
            OverScan2d<Arc2d> overs = new OverScan2d<Arc2d>();

            foreach (Arc2d a in pline1)
            {
                overs.Add(a, 0, 1e-6);
            }

            foreach (Arc2d a in pline2)
            {
                overs.Add(a, 1, 1e-6);
            }

            Point2d res = null;

            // The callback returns true once ArcArc yields a point; res keeps the first point from
            // the last call made, and stays null when the callback is never called.
            overs.FindOverlaps(delegate (Arc2d a1, Arc2d a2)
            {
                Intersect2d.ArcArc(a1, a2, out res, out Point2d p);
                return res != null;
            });

            return res;
        }

    }
}
