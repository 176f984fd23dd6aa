using System.Collections.Generic;
using System.Linq;
using DALVEREX.Genamo;
using Xunit;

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
