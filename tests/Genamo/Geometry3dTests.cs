using System;
using DALVEREX.Genamo;
using Xunit;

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
