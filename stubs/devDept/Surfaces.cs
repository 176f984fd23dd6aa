// Stand-in for devDept Eyeshot's analytic surfaces (devDept.Eyeshot.Entities): the surface
// entities the 5-axis bevel module saves and loads (Bev5xV2/SaveLoad.cs) and picks axes from
// (SelectAxis.cs), and the analytic descriptions of Brep faces (AnalyticSurf). They hold their
// NURBS form and defining data; the axis of a revolved shape is its plane's Z axis.
using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public class PlanarSurface : Surface
    {
        public Plane Plane { get; }
        public PlanarSurface(int degreeU, double[] knotsU, int degreeV, double[] knotsV, Point4D[,] controlPoints, Plane plane)
            : base(degreeU, knotsU, degreeV, knotsV, controlPoints) { Plane = plane; }
    }

    /// <summary>A surface of revolution: its plane's origin is the centre, its Z axis the axis.</summary>
    public class RevolvedSurface : Surface
    {
        public Plane Plane { get; }
        public RevolvedSurface(int degreeU, double[] knotsU, int degreeV, double[] knotsV, Point4D[,] controlPoints, ICurve generatrix, Plane plane)
            : base(degreeU, knotsU, degreeV, knotsV, controlPoints) { Plane = plane; }
        protected RevolvedSurface(int degreeU, double[] knotsU, int degreeV, double[] knotsV, Point4D[,] controlPoints, Plane plane)
            : base(degreeU, knotsU, degreeV, knotsV, controlPoints) { Plane = plane; }
        public Point3D Center => Plane.Origin;
        public Vector3D Axis => Plane.AxisZ;
    }

    public class CylindricalSurface : RevolvedSurface
    {
        public double Radius { get; }
        public CylindricalSurface(int degreeU, double[] knotsU, int degreeV, double[] knotsV, Point4D[,] controlPoints, ICurve curve, double radius, Plane plane)
            : base(degreeU, knotsU, degreeV, knotsV, controlPoints, plane) { Radius = radius; }
    }

    public class ConicalSurface : RevolvedSurface
    {
        public ConicalSurface(int degreeU, double[] knotsU, int degreeV, double[] knotsV, Point4D[,] controlPoints, ICurve curve, double height, Plane plane, double radius, Point3D apex)
            : base(degreeU, knotsU, degreeV, knotsV, controlPoints, plane) { }
    }

    public class SphericalSurface : RevolvedSurface
    {
        public double Radius { get; }
        public SphericalSurface(int degreeU, double[] knotsU, int degreeV, double[] knotsV, Point4D[,] controlPoints, ICurve curve, double radius, Plane plane)
            : base(degreeU, knotsU, degreeV, knotsV, controlPoints, plane) { Radius = radius; }
    }

    public class ToroidalSurface : RevolvedSurface
    {
        public double MajorRadius { get; }
        public double MinorRadius { get; }
        public ToroidalSurface(int degreeU, double[] knotsU, int degreeV, double[] knotsV, Point4D[,] controlPoints, ICurve curve, double majorRadius, double minorRadius, Plane plane)
            : base(degreeU, knotsU, degreeV, knotsV, controlPoints, plane) { MajorRadius = majorRadius; MinorRadius = minorRadius; }
    }

    /// <summary>A curve swept along a direction.</summary>
    public class TabulatedSurface : Surface
    {
        public Vector3D Generatrix { get; }
        public ICurve Directrix { get; }
        public TabulatedSurface(int degreeU, double[] knotsU, int degreeV, double[] knotsV, Point4D[,] controlPoints, Vector3D generatrix, ICurve directrix)
            : base(degreeU, knotsU, degreeV, knotsV, controlPoints) { Generatrix = generatrix; Directrix = directrix; }

        /// <summary>The cylinder this sweep is, where the directrix is a circle; false otherwise.</summary>
        public bool TryGetCylindrical(out Surface cylinder)
        {
            cylinder = null;
            if (!(Directrix is Circle c) || !Vector3D.AreParallel(c.Plane.AxisZ, Generatrix)) return false;
            cylinder = new CylindricalSurface(DegreeU, KnotVectorU, DegreeV, KnotVectorV, ControlPoints, Directrix, c.Radius, (Plane)c.Plane.Clone());
            return true;
        }
    }

    /// <summary>The analytic description of a Brep face: origin, axis and reference direction.</summary>
    public class AnalyticSurf : Surface
    {
        public Plane Plane { get; }
        protected AnalyticSurf() { }
        protected AnalyticSurf(Point3D origin, Vector3D axis, Vector3D refDirection)
        {
            Plane = new Plane(origin, refDirection, Vector3D.Cross(axis, refDirection));
        }
    }

    public class PlanarSurf : AnalyticSurf
    {
        public PlanarSurf(Point3D origin, Vector3D normal, Vector3D xAxis, double tol) : base(origin, normal, xAxis) { }
    }

    public class CylindricalSurf : AnalyticSurf
    {
        public double Radius { get; }
        public CylindricalSurf(Point3D origin, Vector3D axis, Vector3D refDirection, double radius, double tol) : base(origin, axis, refDirection) { Radius = radius; }
    }

    public class ConicalSurf : AnalyticSurf
    {
        public double Radius { get; }
        public double HalfAngle { get; }
        public ConicalSurf(Point3D origin, Vector3D axis, Vector3D refDirection, double radius, double halfAngle, double tol) : base(origin, axis, refDirection) { Radius = radius; HalfAngle = halfAngle; }
    }

    public class SphericalSurf : AnalyticSurf
    {
        public double Radius { get; }
        public SphericalSurf(Point3D origin, Vector3D axis, Vector3D refDirection, double radius, double tol) : base(origin, axis, refDirection) { Radius = radius; }
    }

    public class ToroidalSurf : AnalyticSurf
    {
        public double MajorRadius { get; }
        public double MinorRadius { get; }
        public ToroidalSurf(Point3D origin, Vector3D axis, Vector3D refDirection, double majorRadius, double minorRadius, double tol) : base(origin, axis, refDirection) { MajorRadius = majorRadius; MinorRadius = minorRadius; }
    }

    public class RevolvedSurf : AnalyticSurf
    {
        public ICurve Generatrix { get; }
        public RevolvedSurf(Point3D origin, Vector3D axis, Vector3D refDirection, ICurve generatrix, double tol) : base(origin, axis, refDirection) { Generatrix = generatrix; }
    }

    public class TabulatedSurf : AnalyticSurf
    {
        public ICurve Directrix { get; }
        public Vector3D Generatrix { get; }
        public TabulatedSurf(ICurve directrix, Vector3D generatrix, double tol) { Directrix = directrix; Generatrix = generatrix; }
    }

    public class NurbsSurf : AnalyticSurf
    {
        public NurbsSurf(int degreeU, double[] knotsU, int degreeV, double[] knotsV, Point4D[,] controlPoints, double tol)
        {
            DegreeU = degreeU; KnotVectorU = knotsU; DegreeV = degreeV; KnotVectorV = knotsV; ControlPoints = controlPoints;
        }
    }
}
