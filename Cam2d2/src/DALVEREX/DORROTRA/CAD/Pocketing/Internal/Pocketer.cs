/*
 * Turns a region in the normalized frame, with scan rows at integer Y, into zigzag fill paths.
 * Precomputation cuts each outline at its row crossings into pieces, makes a node at each crossing
 * where exactly two pieces meet, and pairs consecutive nodes in row order into segments that span
 * the inside on one row. FindPaths starts at the lowest unused node, crosses its segment when the
 * far end is free, otherwise follows an outline piece to the nearest free node on the same or a
 * higher row, and repeats until no move is left. Nodes are marked Used as they are visited, so no
 * node is visited twice.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD.Pocketing.Internal {

    public class Pocketer {
        Region2d region;
        /// <summary>
        /// Crossing points in row order (Y, then X), used both to build nodes and by
        /// FirstUnusedNode to pick each path's start.
        /// </summary>
        List<Point2d> slices;
        /// <summary>
        /// Maps a crossing point to its node; only nodes that were paired into a segment are added.
        /// </summary>
        PointLookup<Node> nodeLookup;
        List<Segment>segments;
        /// <summary>
        /// Gives each node its segment, the span on its row that FindUnusedNeighbour crosses.
        /// </summary>
        Dictionary<Node, Segment> segmentLookup;

        /// <summary>
        /// A crossing where two outline pieces meet; both pieces are stored so they start at the
        /// crossing, so following one leads away from it to its End.
        /// </summary>
        class Node {
            public readonly double X;
            public readonly double Y;
            public readonly Poly2d Poly1, Poly2;
            public bool Used;

            public Node(Point2d point, Poly2d poly1, Poly2d poly2) {
                Poly1 = GetPolyStartingFrom(point, poly1);
                Poly2 = GetPolyStartingFrom(point, poly2);
                X = point.x;
                Y = point.y;
            }

            Poly2d GetPolyStartingFrom(Point2d point, Poly2d poly) {
                // A reversed copy is made so the shared piece keeps its direction for the node at
                // its other end.
                if(poly.Start.Equals(point, 1e-6))
                    return poly;
                var reversed = new Poly2d(poly);
                reversed.Reverse();
                return reversed;
            }

            public override string ToString() {
                return string.Format("{0} {1}", Used ? "X" : " ", new Point2d(X, Y));
            }
        }

        class Segment {
            public readonly Node LeftNode, RightNode;

            public Segment(Node leftnode, Node rightnode) {
                LeftNode = leftnode;
                RightNode = rightnode;
            }

            public override string ToString() {
                return string.Format("{0} -- {1}", LeftNode, RightNode);
            }

            /// <summary>
            /// Returns the other end of the span if it is unused; null when that end is used or the
            /// node is neither end.
            /// </summary>
            public Node FindUnusedNeighbour(Node currentNode) {
                if(currentNode == RightNode && LeftNode.Used == false)
                    return LeftNode;
                if(currentNode == LeftNode && RightNode.Used == false)
                    return RightNode;
                return null;
            }
        }

        public static List<Poly2d> Pocket(Region2d r) {
            var pocketer = new Pocketer(r);
            return pocketer.ComputePaths();
        }

        /// <summary>
        /// Variant for a region in drawing coordinates: rotates by -angle and scales by 1/dist into
        /// the frame, pockets, then scales each path by dist and rotates it by angle.
        /// </summary>
        public static List<Poly2d> Pocket(Region2d r, double angle, double dist) {
            var shrank = new Region2d(r);
            shrank.Rotate(-angle);
            shrank.Scale(1.0 / dist);
            var pocketer = new Pocketer(shrank);
            var paths = pocketer.ComputePaths();
            foreach(var p in paths) {
                Geometry2d g = p;
                g.Scale(dist);
                g.Rotate(angle);
            }
            return paths;
        }

        Pocketer(Region2d  r) {
            region = r;
        }

        /// <summary>
        /// Precomputation has to run before FindPaths, which reads slices, nodeLookup and
        /// segmentLookup.
        /// </summary>
        List<Poly2d> ComputePaths() {
            Precomputation(region);
            return FindPaths();
        }

        void Precomputation(Region2d r) {
            slices = IntersectionPoints(r);
            // Outline pieces are indexed by both ends so every piece touching a crossing can be
            // found from that point.
            var polyLookup = CreatePathLookup(SliceRegion(r, slices));
            BuildSegmentsAndNodes(polyLookup);
        }

        void BuildSegmentsAndNodes(PointLookup<Poly2d> polyLookup) {
            segments = new List<Segment>();
            segmentLookup = new Dictionary<Node, Segment>();
            nodeLookup = new PointLookup<Node>();
            ComputeSegmentsAndNodes(polyLookup);
        }

        /// <summary>
        /// Crossings are walked in row order; each one where exactly two pieces meet becomes a
        /// node, and every two such nodes in turn become a segment, e.g. nodes at (0,3) and (10,3)
        /// give the span on row 3. Crossings with another piece count are skipped without resetting
        /// the pairing.
        /// </summary>
        void ComputeSegmentsAndNodes(PointLookup<Poly2d> polyLookup) {
            var nodesTemp = new List<Node>();
            var pointsTemp = new List<Point2d>();

            foreach(var point in slices) {
                var polys = polyLookup.Lookup(point);
                Node newNode = TryCreateNode(point, polys);
                if(newNode != null) {
                    nodesTemp.Add(newNode);
                    pointsTemp.Add(point);
                    TryAddSegment(nodesTemp, pointsTemp);
                }
            }
        }

        Node TryCreateNode(Point2d point, Set<Poly2d> polys) {
            // The lookup returns a set, so a piece found at both its ends counts once; any count
            // but two gives no node.
            if(polys.Count == 2)
                return CreateNodeFrom(point, polys);
            else
                return null;
        }

        void TryAddSegment(List<Node> nodesTemp, List<Point2d> pointsTemp) {
            if(nodesTemp.Count == 2 && pointsTemp.Count == 2) {
                var node1 = nodesTemp[0];
                var node2 = nodesTemp[1];
                var pt1 = pointsTemp[0];
                var pt2 = pointsTemp[1];
                AddSegmentAndNodes(node1, node2, pt1, pt2);
                nodesTemp.Clear();
                pointsTemp.Clear();
            }
        }

        void AddSegmentAndNodes(Node node1, Node node2, Point2d pt1, Point2d pt2) {
            var seg = new Segment(node1, node2);
            segments.Add(seg);
            segmentLookup[node1] = seg;
            segmentLookup[node2] = seg;
            // Nodes enter nodeLookup only here, so a node left without a partner is never reached
            // by the path search.
            nodeLookup.Add(pt1, node1);
            nodeLookup.Add(pt2, node2);
        }

        static Node CreateNodeFrom(Point2d point, Set<Poly2d> polys) {
            var arr = polys.ToArray();
            return new Node(point, arr[0], arr[1]);
        }

        /// <summary>
        /// Each piece is filed under its start and end; a piece whose ends coincide is still
        /// returned once at that point, because Lookup yields a set.
        /// </summary>
        static PointLookup<Poly2d> CreatePathLookup(Set<Poly2d> soup) {
            var lookup = new PointLookup<Poly2d>();
            foreach(var poly in soup) {
                lookup.Add(poly.Start, poly);
                lookup.Add(poly.End, poly);
            }
            return lookup;
        }

        static Set<Poly2d> SliceRegion(Region2d r, List<Point2d> slicePoints) {
            var soup = new Set<Poly2d>();
            foreach(var poly in r) {
                // Each outline is split only at the crossings on it (Split takes the nearest point
                // of the outline for any other point, which left pieces ending at no node).
                foreach(var p in poly.Split(slicePoints.FindAll(pt => poly.Distance(pt) < 0.0001))) {
                    p.Clean(0.0001);
                    // After Clean with tolerance 0.0001, pieces with no nodes or with length of
                    // 0.0001 or less are dropped, so they make no nodes of their own.
                    if(p.NodeCount > 0 && p.Length > 0.0001)
                        soup.Add(p);
                }
            }
            return soup;
        }

        static List<Point2d> IntersectionPoints(Region2d r) {
            var intersections = Connection.Slice(r);
            List<Point2d> points = new List<Point2d>();
            foreach(var c in intersections)
                points.Add(c.SlicePoint.Point);
            return points;
        }

        /// <summary>
        /// Each pass starts at the first unused node in row order, so every new path begins at the
        /// lowest, then leftmost, free crossing.
        /// </summary>
        List<Poly2d> FindPaths() {
            var result = new List<Poly2d>();
            while(true) {
                var startNode = FirstUnusedNode();
                if(startNode == null) break;
                var path = BuildPathFrom(startNode);
                result.Add(path);
            }
            return result;
        }

        /// <summary>
        /// Each node is marked used before stepping so no later move can return to it; e.g. from
        /// (0,1) with a span to (10,1), the path crosses to (10,1), climbs the right outline to
        /// (10,2), crosses to (0,2), climbs the left outline, and so on until Step finds no move.
        /// </summary>
        Poly2d BuildPathFrom(Node startNode) {
            Poly2d resultPoly = new Poly2d();
            resultPoly.Add(startNode.X, startNode.Y);
            Node currentNode = startNode;

            while(currentNode != null) {
                currentNode.Used = true;
                Poly2d addPoly = null;
                currentNode = Step(currentNode, out addPoly);
                // A null piece means Step found no move and the loop is about to end.
                if(addPoly != null)
                    resultPoly.Add(addPoly, false);
            }

            return resultPoly;
        }

        /// <summary>
        /// Steps on to the next node and gives the poly leading to it.
        /// </summary>
        Node Step(Node currentNode, out Poly2d addPoly) {
            // Crossing the span is tried first; only when its far end is used does the path follow
            // an outline piece.
            var unusedNeighbour = TryFindUnusedNeighbour(currentNode);
            if(unusedNeighbour != null) {
                currentNode = FollowNeighbour(unusedNeighbour, out addPoly);
                return currentNode;
            }

            return TryFollowPoly(currentNode, out addPoly);
        }

        Node TryFindUnusedNeighbour(Node currentNode) {
            var seg = segmentLookup[currentNode];
            return seg.FindUnusedNeighbour(currentNode);
        }

        Node FollowNeighbour(Node unusedNeighbour, out Poly2d addPoly) {
            addPoly = new Poly2d();
            addPoly.Add(unusedNeighbour.X, unusedNeighbour.Y);
            return unusedNeighbour;
        }

        /// <summary>
        /// Picks a value from the set of matches, or default(T), null for nodes, when nothing lies
        /// within the lookup box.
        /// </summary>
        T TryLookup<T>(PointLookup<T> lookup, Point2d point) {
            var set = lookup.Lookup(point);
            if(set.Count > 0)
                return set.Any;
            return default(T);
        }

        Node TryGetNodeAt(Point2d point) {
            return TryLookup(nodeLookup, point);
        }

        Node TryFollowPoly(Node currentNode, out Poly2d addPoly) {
            // Both outline pieces are tried; each leads from this crossing to the node at its End,
            // if there is one.
            var pathsTestSet = new Poly2d[] { currentNode.Poly1, currentNode.Poly2 };
            return FindBestPath(currentNode, pathsTestSet, out addPoly);
        }

        Node FindBestPath(Node currentNode, Poly2d[] testPaths, out Poly2d bestPath) {
            Node bestNode = null;
            bestPath = null;
            foreach(var testPath in testPaths) {
                // A piece ending where no node exists gives null and is never chosen.
                var testNode = TryGetNodeAt(testPath.End);
                testNode = ValidateMove(currentNode, testNode);
                if(BetterMove(currentNode, bestNode, testNode)) {
                    bestNode = testNode;
                    bestPath = testPath;
                }
            }
            return bestNode;
        }

        static bool BetterMove(Node currentNode, Node bestNode, Node testNode) {
            return testNode != null && Closer(currentNode, testNode, bestNode);
        }

        Node ValidateMove(Node from, Node to) {
            if(ValidMove(from, to))
                return to;
            else
                return null;
        }

        static bool ValidMove(Node from, Node to) {
            // A move may only reach an unused node on the same row or a higher one, so paths never
            // step downward.
            return Usable(to) && LessOrEqualY(from, to);
        }

        static bool LessOrEqualY(Node node1, Node node2) {
            int c = CompareY(node1, node2);
            // True when node1 is below node2, or on the same row within 0.001.
            return c == 0 || c == -1;
        }

        static double DistX(Node node1, Node node2) {
            return Math.Abs(node1.X - node2.X);
        }

        static int CompareY(Node node1, Node node2) {
            if(SameY(node1, node2))
                return 0;
            return node1.Y.CompareTo(node2.Y);
        }

        static bool SameY(Node node1, Node node2) {
            return Calc.Equals(node1.Y, node2.Y, 0.001);
        }

        /// <summary>
        /// Whether the test node beats the best node
        /// found so far. A lower Y wins; on the same line the one nearer in X wins; any candidate
        /// beats none.
        /// </summary>
        static bool Closer(Node currentNode, Node testNode, Node bestNode) {
            // The strict Y test comes before SameY and has no tolerance, so a candidate 0.0005
            // lower wins outright although SameY would place both on one row.
            if(bestNode == null)
                return true;
            else if(testNode.Y < bestNode.Y)
                return true;
            else if(SameY(testNode, bestNode)) {
                var testDist = DistX(currentNode, testNode);
                var bestDist = DistX(currentNode, bestNode);
                if(testDist < bestDist)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first crossing in row order that has an unused node; null ends FindPaths.
        /// </summary>
        Node FirstUnusedNode() {
            foreach(var point in slices) {
                var node = TryGetNodeAt(point);
                if(Usable(node))
                    return node;
            }
            return null;
        }

        static bool Usable(Node node) {
            return node != null && node.Used == false;
        }
    }

}
