using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using Xunit;
using System.Linq;

namespace Tests.Genamo
{
    /// <summary>
    /// Bulge arcs and the polygon measures built on them: length, area, inside, parameters.
    /// </summary>
    public class CurveMeasureTests
    {
        [Fact]
        public void BulgeOneIsACounterClockwiseHalfCircle()
        {
            Arc2d a = new Arc2d(2, 0, -2, 0, 1);
            Assert.Equal(2, a.Radius, 12);
            Assert.True(a.Center.IsEqualTo(new Point2d(0, 0), 1e-12));
            Assert.Equal(2 * Math.PI, a.Length, 12);
            Assert.True(a.MidPoint.IsEqualTo(new Point2d(0, 2), 1e-12));
            Assert.Equal(Math.PI / 2, a.StartTangent, 12);
            Assert.True(new Arc2d(2, 0, -2, 0, -1).MidPoint.IsEqualTo(new Point2d(0, -2), 1e-12));
        }

        [Fact]
        public void ArcsMadeFromPointsAgreeWithTheBulge()
        {
            Arc2d a = Arc2d.Create3p(new Point2d(1, 0), new Point2d(0, 1), new Point2d(-1, 0));
            Assert.Equal(1, a.Bulge, 12);
            Arc2d b = Arc2d.CreateSED(new Point2d(1, 0), new Point2d(0, 1), Math.PI / 2);
            Assert.Equal(Math.Tan(Math.PI / 8), b.Bulge, 12);
            Arc2d c = Arc2d.CreateCRAA(new Point2d(0, 0), 1, 0, Math.PI / 2, Direction.CW);
            Assert.Equal(1.5 * Math.PI, c.Length, 12);
            Assert.Equal(0.5 * Math.PI, c.Complement().Length, 12);
        }

        [Fact]
        public void AreaAndLengthCountTheArcs()
        {
            Poly2d circle = new Circle2d(0, 0, 3).ToPoly();
            Assert.Equal(Math.PI * 9, circle.SignedArea, 12);
            Assert.Equal(Math.PI * 6, circle.Length, 12);

            // a 4 x 2 rectangle with a half circle on top of its upper edge
            Poly2d p = new Poly2d();
            p.Add(0, 0);
            p.Add(4, 0);
            p.Add(4, 2, 1);
            p.Add(0, 2);
            p.Closed = true;
            Assert.Equal(8 + Math.PI * 2, p.Area, 12);
            Assert.Equal(Direction.CCW, p.Direction);
            p.Reverse();
            Assert.Equal(-(8 + Math.PI * 2), p.SignedArea, 12);
            Assert.Equal(8 + Math.PI * 2, p.Area, 12);
        }

        [Fact]
        public void InsideFollowsTheArcsNotTheChords()
        {
            Poly2d p = new Poly2d();
            p.Add(0, 0);
            p.Add(4, 0);
            p.Add(4, 2, 1);
            p.Add(0, 2);
            p.Closed = true;
            Assert.True(p.Inside(new Point2d(2, 3.5)));
            Assert.False(p.Inside(new Point2d(0.2, 3.5)));
            // a bulge into the shape cuts it away
            p[2].Bulge = -1;
            Assert.False(p.Inside(new Point2d(2, 1.5)));
            Assert.True(p.Inside(new Point2d(0.2, 0.2)));
        }

        [Fact]
        public void ParametersRunAlongTheLength()
        {
            Poly2d p = new Poly2d(new Point2d(0, 0), new Point2d(10, 0), new Point2d(10, 10));
            Assert.True(p.Eval(0.25).IsEqualTo(new Point2d(5, 0), 1e-12));
            Assert.Equal(0.75, p.Param(new Point2d(12, 5)), 12);
            List<Poly2d> parts = p.Split(0.25, 0.75);
            Assert.Equal(3, parts.Count);
            Assert.Equal(10, parts[1].Length, 12);
            Assert.Equal(15, p.SubPoly(0.25, 0.75).Length, 12);
        }

        [Fact]
        public void ArcFitRebuildsAFlattenedCircle()
        {
            Poly2d flat = new Circle2d(0, 0, 5).ToPoly().Flatten(0.001, FlattenMode.Arc);
            Poly2d fitted = flat.ArcFit(0.01);
            Assert.True(fitted.NodeCount < 6);
            Assert.Equal(Math.PI * 25, fitted.Area, 1);
        }
    }
}

namespace Tests.Genamo
{
    public class Geometry3dTests
    {
        static void Near(Point3d expected, Point3d actual)
        {
            Assert.True(expected.Distance(actual) < 1e-9, "expected " + expected + " got " + actual);
        }

        [Fact]
        public void TransformsComposeInOrderAndInvert()
        {
            // Quarter turn about Z through (1,0,0), then a shift: A*B applies A first.
            Matrix3d m = Matrix3d.Rotate(new Point3d(1, 0, 0), Vector3d.ZAxis, Math.PI / 2) * Matrix3d.Translate(0, 0, 5);
            Point3d p = new Point3d(2, 0, 0);
            p.Transform(m);
            Near(new Point3d(1, 1, 5), p);
            p.Transform(m.Inverse);
            Near(new Point3d(2, 0, 0), p);

            Vector3d v = new Vector3d(1, 0, 0);
            v.Transform(m);
            Near(new Point3d(0, 1, 0), v.ToPoint());

            Point3d q = new Point3d(1, 2, 3);
            q.Transform(Matrix3d.Mirror(new Point3d(0, 1, 0), Vector3d.YAxis));
            Near(new Point3d(1, 0, 3), q);

            Assert.Equal(Math.PI / 2, Vector3d.XAxis.DiffrentialAngle(Vector3d.YAxis, Vector3d.ZAxis), 9);
            Assert.Equal(-Math.PI / 2, Vector3d.XAxis.DiffrentialAngle(Vector3d.YAxis, Vector3d.NegZAxis), 9);
        }

        [Fact]
        public void PlaneAndLineIntersections()
        {
            Plane3d pl = new Plane3d(new Point3d(0, 0, 2), new Vector3d(0, 0, 3));
            Assert.True(pl.ParametricIntersect(new Point3d(1, 1, 0), new Point3d(1, 1, 4), out double t));
            Assert.Equal(0.5, t, 9);
            Assert.False(pl.ParametricIntersect(new Point3d(0, 0, 0), new Point3d(1, 0, 0), out t));
            Assert.Equal(Side.Left, pl.Side(new Point3d(5, 5, 1)));
            Near(new Point3d(5, 5, 2), pl.ClosestPoint(new Point3d(5, 5, 9)));

            // Skew lines: X axis and a line along Y at height 1 through x=2.
            Line3d a = new Line3d(0, 0, 0, 4, 0, 0), b = new Line3d(2, -1, 1, 2, 1, 1);
            a.ClosestParams(b, out double t1, out double t2);
            Near(new Point3d(2, 0, 0), a.Eval(t1));
            Near(new Point3d(2, 0, 1), b.Eval(t2));
            Assert.Equal(1.0, a.Distance(new Point3d(5, 0, 0)), 9);
            Assert.Equal(0.0, a.DistanceInfinite(new Point3d(5, 0, 0)), 9);

            var tri = new Triangle3d(new Point3d(0, 0, 1), new Point3d(4, 0, 1), new Point3d(0, 4, 1));
            Assert.True(Intersect3d.TriangleLineParametric(tri, new Line3d(1, 1, 0, 1, 1, 4), out t));
            Assert.Equal(0.25, t, 9);
            Assert.False(Intersect3d.TriangleLineParametric(tri, new Line3d(3, 3, 0, 3, 3, 4), out t));
            Assert.True(Intersect3d.PlanePlane(pl, new Plane3d(new Point3d(3, 0, 0), Vector3d.XAxis), out Line3d common, 1e-9));
            Assert.Equal(0.0, common.DistanceInfinite(new Point3d(3, 7, 2)), 9);
            Assert.True(Intersect3d.LineCylinderParametric(new Line3d(-5, 0, 0, 5, 0, 0), new Point3d(0, 0, 0), new Point3d(0, 0, 1), 2, out t1, out t2));
            Assert.Equal(new[] { 0.3, 0.7 }, new[] { Math.Round(t1, 9), Math.Round(t2, 9) });
            Assert.Equal(0.4, Intersect3d.RayCappedCone(new Line3d(-5, 0, 0.5, 5, 0, 0.5), new Point3d(0, 0, 0), new Point3d(0, 0, 1), 1, 1), 6);
        }

        [Fact]
        public void ArcThroughThreePoints()
        {
            Arc3d arc = new Arc3d(new Point3d(1, 0, 0), new Point3d(0, 1, 0), new Point3d(-1, 0, 0));
            Near(new Point3d(0, 0, 0), arc.Center);
            Assert.Equal(Math.PI, arc.SweepAngle, 9);
            Assert.Equal(1.0, arc.Bulge, 9);
            Near(new Point3d(0, 1, 0), arc.MidPoint);
            Assert.Equal(0.25, arc.Param(new Point3d(3, 3, 7)), 9);
            Assert.Equal(0.0, arc.Param(new Point3d(1, -5, 0)), 9);
            Near(new Point3d(0, 1, 0), new Point3d(arc.Tangent(0).x, arc.Tangent(0).y, arc.Tangent(0).z));
            Assert.True(new Arc3d(new Point3d(0, 0, 0), new Point3d(1, 1, 1), new Point3d(2, 2, 2)).Linear);

            // From a start tangent: leaving (1,0,0) along +Y to (-1,0,0) is the same half circle.
            Arc3d same = new Arc3d(new Point3d(1, 0, 0), new Point3d(-1, 0, 0), new Vector3d(0, 1, 0));
            Near(arc.MidPoint, same.MidPoint);
        }
    }
}

namespace Tests.Genamo
{
    public class GridSearchTests
    {
        [Fact]
        public void GridsFindOverlappingItemsOnceAndWalkRays()
        {
            var tris = new List<Triangle3d>();
            for (int i = 0; i < 10; i++)
                tris.Add(new Triangle3d(new Point3d(i, 0, 0), new Point3d(i + 1, 0, 0), new Point3d(i, 1, 0)));
            var big = new Triangle3d(new Point3d(0, 0, 5), new Point3d(10, 0, 5), new Point3d(0, 10, 5));
            var g3 = new GeometryGrid3d<Triangle3d>(new Extents3d(0, 0, 0, 10, 10, 5), 5);
            g3.Add(tris);
            g3.Add(big);
            Assert.Equal(new[] { tris[3], tris[4] }, g3.Collect(new Extents3d(3.5, 0.2, -1, 4.2, 0.3, 1)));
            Assert.Single(g3.Collect(0, 9, 5, 0.5));
            // A ray up through (4.2,0.1) meets tris[4] first (tris[3] touches only its box) and then the big one.
            var met = new List<Triangle3d>();
            g3.Traverse(new Point3d(4.2, 0.1, -1), Vector3d.ZAxis, (t, x, y, z) => { met.Add(t); return t == big; });
            Assert.Equal(big, met.Last());
            Assert.Contains(tris[4], met);
            Assert.DoesNotContain(tris[9], met);

            var g2 = new GeometryGrid2d<Arc2d>(new Extents2d(0, 0, 10, 10), 4, 4);
            var arcs = new[] { new Arc2d(0, 0, 10, 10, 0), new Arc2d(8, 1, 9, 2, 0) };
            foreach (var a in arcs) g2.Add(a);
            Assert.Equal(new[] { arcs[0] }, g2.Collect(new Extents2d(4, 4, 6, 6)));
            Assert.Equal(2, new GeometryGrid2d<Arc2d>(g2).Collect(g2.Extents).Count);

            var sg = new SegmentGrid(new Extents2d(0, 0, 4, 4), 4, 4);
            var walked = new List<string>();
            sg.Traverse(new Line2d(0.5, 0.5, 3.5, 1.9), (x, y) => walked.Add(x + "," + y));
            Assert.Equal(new[] { "0,0", "1,0", "1,1", "2,1", "3,1" }, walked);

            var eg = new ExtentsGrid2d<Extents2d>(2);
            var boxes = new[] { new Extents2d(0, 0, 1, 1), new Extents2d(5, 5, 9, 9) };
            foreach (var b in boxes) eg.Add(b);
            Assert.Equal(new[] { boxes[1] }, eg.FindOverlapping(new Extents2d(8, 8, 20, 20)).ToArray());
            eg.Remove(boxes[1]);
            Assert.Empty(eg.FindOverlapping(new Extents2d(8, 8, 20, 20)));
        }

        [Fact]
        public void TreesAndSweep()
        {
            var kd = new KDTree2d<Point2d>();
            for (int i = 0; i < 100; i++) kd.Insert(new Point2d(i % 10, i / 10));
            var found = new List<Point2d>();
            kd.GetRange(2, 3, 4, 3.5, ref found);
            Assert.Equal(new[] { 2.0, 3.0, 4.0 }, found.Select(p => p.x).OrderBy(x => x));

            var it = new IntervalTree<string>();
            it.Add("a", 0, 1); it.Add("b", 0.5, 2); it.Add("c", 3, 4);
            Assert.Equal(new[] { "a", "b" }, it.Find(0.75).OrderBy(s => s));
            Assert.Empty(it.Find(2.5));

            var g = new Dijkstra();
            var n = Enumerable.Range(0, 4).Select(i => new DijkstraNode()).ToArray();
            foreach (var x in n) g.Add(x);
            g.Connect(n[0], n[1], 1); g.Connect(n[1], n[3], 5); g.Connect(n[0], n[2], 2); g.Connect(n[2], n[3], 1);
            g.FindShortestPath(n[0], n[3]);
            Assert.Equal(new[] { n[2], n[0], null }, new[] { n[3].Previous, n[3].Previous.Previous, n[0].Previous });

            var sl = new SkipList<string>();
            var nodes = new[] { "d", "b", "c", "a", "b" }.Select(x => sl.Add(x)).ToList();
            sl.Erase(nodes[1]);
            sl.Erase(sl.First);
            Assert.Equal(new[] { "b", "c", "d" }, sl.ToArray());
            Assert.Equal(3, sl.Count);

            // Two overlapping squares: their common part counts as outside (even-odd).
            var reg = new Region2d();
            foreach (var sq in new[] { Square(0, 0).Select(a => a.Start), Square(0.5, 0.5).Select(a => a.Start) })
            {
                var pl = new Poly2d();
                foreach (var pt in sq) pl.Add(pt.x, pt.y);
                pl.Closed = true;
                reg.Add(pl);
            }
            var inside = new FastInside(reg);
            Assert.True(inside.Contains(new Point2d(0.25, 1)));
            Assert.False(inside.Contains(new Point2d(1, 1)));
            Assert.False(inside.Contains(new Point2d(3, 1)));

            // Two squares crossing each other: the sweep hands over only pairs from the two sets.
            var sweep = new PlaneSweep2d();
            foreach (var a in Square(0, 0)) sweep.Add(a, 0);
            foreach (var a in Square(1, 1)) sweep.Add(a, 1);
            var res = new List<PlaneSweepIntersection>();
            int calls = 0;
            bool hit = sweep.Sweep((PlaneSweepCallback)((IExtents2d o1, IExtents2d o2, int id1, int id2, ref List<PlaneSweepIntersection> r) =>
            {
                calls++;
                if (id1 == id2) return PlaneSweepResult.OK;
                r.Add(new PlaneSweepIntersection(null, id1, id2));
                return PlaneSweepResult.Abort;
            }), ref res);
            Assert.True(hit);
            Assert.Single(res);
            Assert.True(calls < 16);
        }

        [Fact]
        public void SpanGridRastersAndNests()
        {
            var sq = new Poly2d();
            sq.Add(0.2, 0.2); sq.Add(3.8, 0.2); sq.Add(3.8, 3.8); sq.Add(0.2, 3.8);
            sq.Closed = true;
            var part = new SpanGrid(new List<Poly2d> { sq }, 1);
            Assert.Equal(new[] { 4, 4, 16 }, new[] { part.Width, part.Height, part.Area() });

            var sheet = new SpanGrid(10, 4, new System.Drawing.Point(0, 0), 1);
            sheet.Insert(part, 0, 0);
            int step = 1;
            Assert.True(sheet.Overlap(part, 2, 0, ref step));
            Assert.Equal(2, step);
            var pos = new System.Drawing.Point();
            Assert.True(sheet.Nest(part, new System.Drawing.Point(0, 0), new System.Drawing.Rectangle(0, 0, 10, 4), ref pos, 1));
            Assert.Equal(new System.Drawing.Point(4, 0), pos);
            Assert.False(sheet.Nest(part, new System.Drawing.Point(0, 0), new System.Drawing.Rectangle(0, 0, 7, 4), ref pos, 1));

            // The free rest of the sheet is one 6 by 4 remnant.
            var rest = new BinGrid(sheet).NestRectangles(1, 2, 3).Single();
            Assert.Equal(new[] { 4.0, 0, 10, 4 }, new[] { rest.Left, rest.Bottom, rest.Right, rest.Top });
        }

        [Fact]
        public void BumpDistanceStopsAtFirstContact()
        {
            Poly2d Box(double x, double y, double w)
            {
                var p = new Poly2d();
                p.Add(x, y); p.Add(x + w, y); p.Add(x + w, y + w); p.Add(x, y + w);
                p.Closed = true;
                return p;
            }
            var mov = new List<Poly2d> { Box(0, 0, 1) };
            var stat = new List<Poly2d> { Box(3, 0.5, 1), Box(0.2, -4, 0.5) };
            Assert.Equal(2.0, BumpDistance.Distance(mov, stat, 0, 10), 9);
            Assert.Equal(3.5, BumpDistance.Distance(mov, stat, -System.Math.PI / 2, 10), 9);
            Assert.Equal(10.0, BumpDistance.Distance(mov, stat, System.Math.PI / 2, 10), 9);
        }

        static IEnumerable<Arc2d> Square(double x, double y)
        {
            yield return new Arc2d(x, y, x + 2, y, 0);
            yield return new Arc2d(x + 2, y, x + 2, y + 2, 0);
            yield return new Arc2d(x + 2, y + 2, x, y + 2, 0);
            yield return new Arc2d(x, y + 2, x, y, 0);
        }
    }
}

namespace Tests.Genamo
{
    /// <summary>
    /// Offsets and boolean operations on regions (Clipper2 underneath), and the even-odd reading
    /// of holes that area and inside tests rest on.
    /// </summary>
    public class RegionRuleTests
    {
        static Region2d Square(double x, double y, double size)
        {
            return new Extents2d(x, y, x + size, y + size).ToRegion();
        }

        [Fact]
        public void OffsetGrowsWithRoundCornersAndShrinksBack()
        {
            Region2d grown = Square(0, 0, 10).Offset(1);
            Assert.Equal(100 + 40 + Math.PI, grown.Area, 2);
            Assert.Equal(64, Square(0, 0, 10).Offset(-1).Area, 3);
            Assert.Equal(144, Square(0, 0, 10).Offset(1, OffsetGapType.Extended, 4).Area, 3);
        }

        [Fact]
        public void BooleansOfOverlappingSquares()
        {
            Region2d a = Square(0, 0, 10), b = Square(5, 5, 10);
            Assert.Equal(175, a.Union(b).Area, 6);
            Assert.Equal(75, a.Difference(b).Area, 6);
            Assert.Equal(25, a.Intersection(b).Area, 6);
            Assert.Equal(175, ClipperBoolean.Union(new Region2d(a.Polys[0], b.Polys[0])).Area, 6);
            // small parts keep their size (no rounding to the clipper's default two decimals)
            Assert.Equal(2.5e-5, Square(0, 0, 0.005).Union().Area, 10);
        }

        [Fact]
        public void WindingUnionSubtractsClockwiseOutlinesAndJoinClosesChains()
        {
            Region2d r = Square(0, 0, 10);
            Poly2d cut = Square(5, 5, 10).Polys[0];
            cut.Reverse();
            r.Add(cut);
            Assert.Equal(75, PolyClip2d.Union(r, false, false).Area, 6);

            Join2d j = new Join2d();
            j.Add(new Arc2d(0, 0, 4, 0, 0));
            j.Add(new Arc2d(0, 4, 4, 0, 0));
            j.Add(new Arc2d(0, 0, 0, 4, 0));
            Region2d joined = j.Compute(1e-9);
            Assert.Single(joined.Polys);
            Assert.True(joined[0].Closed);
            Assert.Equal(8, joined[0].Area, 12);
        }

        [Fact]
        public void HoleCountsNegativeAndIsOutside()
        {
            Region2d r = Square(0, 0, 10);
            r.Add(Square(2, 2, 2));
            Assert.Equal(96, r.Area, 9);
            Assert.True(r.Inside(new Point2d(1, 1)));
            Assert.False(r.Inside(new Point2d(3, 3)));
            Assert.Equal(96, r.Offset(0).Area, 3);

            // Normalize turns the outline counter clockwise and the hole clockwise.
            r.Polys[0].Reverse();
            r.Normalize();
            Assert.Equal(Direction.CCW, r.Polys[0].Direction);
            Assert.Equal(Direction.CW, r.Polys[1].Direction);
            Assert.Single(r.NormalizeSplit());
        }

        [Fact]
        public void TriangulationJoinsEachHoleByACutThatStaysInTheArea()
        {
            // the nearest corner lies across the hole's own diagonal; the cut to a corner of an
            // earlier hole must come from its side; a cut may not run through a corner of another
            var cases = new[] {
                new[] { new Extents2d(1, 1, 2, 2) },
                new[] { new Extents2d(15, 7, 17, 8), new Extents2d(14, 10, 16, 11) },
                new[] { new Extents2d(16, 2, 17, 3), new Extents2d(15, 4, 16, 5) } };
            foreach (Extents2d[] holes in cases)
            {
                Region2d r = Square(0, 0, 20);
                foreach (Extents2d h in holes)
                    r.Add(h.ToPoly());
                r.Normalize();
                Region2d tri = new Decompose2d().Triangulate(r), pieces = new Decompose2d().YMonotonePieces(r);
                Assert.Equal(r.Area, tri.Polys.Sum(t => t.SignedArea), 9);
                Assert.Equal(r.Area, pieces.Polys.Sum(t => t.SignedArea), 9);
            }
        }

        [Fact]
        public void BoundaryScanFindsTheFaceAroundThePickWithItsIslands()
        {
            BoundaryPoly2d scan = new BoundaryPoly2d();
            scan.Add(Square(0, 0, 10));
            scan.Add(new Arc2d(0, 0, 10, 10, 0));
            scan.Add(Square(6, 1, 1));
            Region2d r = scan.Compute(new Point2d(8, 5), null, false);
            Assert.Single(r.Polys);
            Assert.Equal(50, r.Area, 9);
            r = scan.Compute(new Point2d(8, 5), null, true);
            Assert.Equal(2, r.Count);
            Assert.Equal(49, r.Area, 9);
            Assert.Empty(scan.Compute(new Point2d(20, 5), null, true).Polys);
        }

        [Fact]
        public void PolyOffsetGoesRightOfTheDirectionOfTravel()
        {
            Poly2d sq = Square(0, 0, 10).Polys[0];
            Assert.Equal(Direction.CCW, sq.Direction);
            Assert.Equal(144, sq.Offset(1, OffsetGapType.Extended, 4).Area, 3);
            sq.Reverse();
            Assert.Equal(64, sq.Offset(1, OffsetGapType.Extended, 4).Area, 3);

            // the offset command's trimmed offsets keep arcs and cut inner loops away
            Region2d round = Offset2d.GetTrimmed(Square(0, 0, 10).Polys[0], 1, 0, OffsetGapType.Revolve);
            Assert.Equal(100 + 40 + Math.PI, round.Area, 3);
            Assert.Equal(144, Offset2d.GetTrimmed(Square(0, 0, 10).Polys[0], 1, 1000, OffsetGapType.Chamfer).Area, 3);
            Assert.Equal(64, Offset2d.GetTrimmed(Square(0, 0, 10).Polys[0], -1, 1000, OffsetGapType.Chamfer).Area, 3);

            // a circle's offset stays a few arcs
            Poly2d ring = new Circle2d(0, 0, 5).ToPoly().Offset(-1, OffsetGapType.Round);
            Assert.True(ring.NodeCount <= 6);
            Assert.Equal(Math.PI * 16, ring.Area, 2);

            Poly2d line = new Poly2d(new Point2d(0, 0), new Point2d(10, 0));
            Poly2d right = line.Offset(2, OffsetGapType.Round);
            Assert.Equal(-2, right.Start.y, 9);
            Assert.InRange(line.Swell(2).Area, 40 + Math.PI * 4 - 0.05, 40 + Math.PI * 4);
        }
    }
}

namespace Tests.Genamo
{
    /// <summary>
    /// Matrix order and inverse, mirroring of arcs and ellipses, and the intersections that
    /// trim, fillet and snap rest on.
    /// </summary>
    public class TransformAndIntersectTests
    {
        [Fact]
        public void ProductAppliesTheLeftMatrixFirst()
        {
            Point2d p = new Point2d(1, 0);
            p.Transform(Matrix2d.CreateRotation(Math.PI / 2) * Matrix2d.CreateTranslation(10, 0));
            Assert.True(p.IsEqualTo(new Point2d(10, 1), 1e-12));
            Matrix2d m = Matrix2d.CreateScaling(2, 3) * Matrix2d.CreateRotation(0.3) * Matrix2d.CreateTranslation(4, 5);
            p.Transform(m);
            p.Transform(m.Inverse);
            Assert.True(p.IsEqualTo(new Point2d(10, 1), 1e-12));
        }

        [Fact]
        public void MirroringKeepsArcsOnTheirMirroredCircle()
        {
            Poly2d p = new Poly2d();
            p.Add(0, 0, 1);
            p.Add(2, 0);
            Point2d mid = p.Arc(0).MidPoint;
            p.Mirror(new Point2d(0, 5), new Point2d(1, 5));
            Assert.True(p.Arc(0).MidPoint.IsEqualTo(new Point2d(mid.x, 10 - mid.y), 1e-12));
            Assert.Equal(-1, p[0].Bulge);
        }

        [Fact]
        public void EllipseStaysOnItsCurveUnderShearAndMirror()
        {
            Ellipse2d e = new Ellipse2d(new Point2d(1, 2), 4, 1, 0.4);
            Matrix2d m = Matrix2d.CreateShearing(0.5, 0) * Matrix2d.CreateMirroring(new Point2d(0, 0), new Point2d(1, 1));
            List<Point2d> before = new List<Point2d>();
            for (int i = 0; i < 8; i++)
                before.Add(e.Eval(i * Math.PI / 4));
            e.Transform(m);
            Assert.True(e.MajorRadius >= e.MinorRadius);
            foreach (Point2d q in before)
            {
                q.Transform(m);
                Assert.True(e.Distance(q) < 1e-6);
            }
        }

        [Fact]
        public void IntersectionsRespectTheEndsOfEdges()
        {
            Arc2d quarter = Arc2d.CreateCRAA(new Point2d(0, 0), 1, 0, Math.PI / 2, Direction.CCW);
            Line2d across = new Line2d(-2, 0.5, 2, 0.5);
            Assert.Equal(2, Intersect2d.CircleLine(quarter, across).Count);
            List<Point2d> hits = Intersect2d.ArcSegment(quarter, across);
            Assert.Single(hits);
            Assert.Equal(Math.Sqrt(0.75), hits[0].x, 12);

            Point2d p;
            Assert.True(Intersect2d.LineLine(new Line2d(0, 0, 1, 1), new Line2d(0, 2, 1, 1), out p));
            Assert.False(Intersect2d.SegmentSegment(new Line2d(0, 0, 0.5, 0.5), new Line2d(0, 2, 0.5, 1.5), out p));

            Poly2d sq = new Extents2d(0, 0, 4, 4).ToPoly();
            Assert.Equal(2, Intersect2d.PolyPoly(sq, new Circle2d(4, 4, 1).ToPoly()).Count);
        }

        [Fact]
        public void ArcsOnOneCircleDoNotCrossMidOverlap()
        {
            // the centres, worked out from the bulges, differ by a rounding error
            Arc2d upper = Arc2d.CreateCRAA(new Point2d(0, 0), 5, 0, Math.PI), left = Arc2d.CreateCRAA(new Point2d(0, 0), 5, Math.PI / 2, Math.PI * 1.5);
            Assert.Empty(Intersect2d.ArcArc(upper, left));
        }

        [Fact]
        public void DistancesBetweenOutlines()
        {
            Poly2d a = new Extents2d(0, 0, 1, 1).ToPoly(), b = new Extents2d(3, 0.5, 4, 2).ToPoly();
            Assert.Equal(2, Distance2d.PolyPoly(a, b, true), 12);
            Assert.Equal(0, Distance2d.PolyPoly(new Extents2d(0, 0, 10, 10).ToPoly(), a, true));
            Line2d l = ClosestPoints2d.ArcArc(new Circle2d(0, 0, 1).ToPoly().Arc(0), new Arc2d(3, 3, 3, -3, 0), false);
            Assert.True(l.Start.IsEqualTo(new Point2d(1, 0), 1e-9) && l.End.IsEqualTo(new Point2d(3, 0), 1e-9));
        }

        [Fact]
        public void TouchingCirclesOfPointsAndLines()
        {
            List<Circle2d> c = Apollonius2d.ComputeTanTanTan(new Point2d(0, 0), new Point2d(2, 0), new Point2d(0, 2));
            Assert.Single(c);
            Assert.True(c[0].Center.IsEqualTo(new Point2d(1, 1), 1e-9));
            // a triangle's in- and excircles
            Assert.Equal(4, Apollonius2d.ComputeTanTanTan(new Line2d(0, 0, 4, 0), new Line2d(0, 0, 0, 3), new Line2d(4, 0, 0, 3)).Count);
            List<Circle2d> f = Apollonius2d.ComputeTanTanRadius(new Line2d(0, 0, 10, 0), new Line2d(0, 0, 0, 10), 1);
            Assert.Equal(4, f.Count);
            Assert.Contains(f, x => x.Center.IsEqualTo(new Point2d(1, 1), 1e-12));
        }

        [Fact]
        public void RationalsStayExact()
        {
            Rat64 tenth = (Rat64)0.1;
            Rat64 sum = Rat64.Zero;
            for (int i = 0; i < 10; i++)
                sum = sum + tenth;
            Assert.True(sum == tenth * (Rat64)10.0);
            Assert.True(((Rat64)1.0 / (Rat64)3.0) * (Rat64)3.0 == Rat64.One);
        }
    }
}
