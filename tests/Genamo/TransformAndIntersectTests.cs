using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using Xunit;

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
