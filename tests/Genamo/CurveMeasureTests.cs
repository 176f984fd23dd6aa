using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using Xunit;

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
