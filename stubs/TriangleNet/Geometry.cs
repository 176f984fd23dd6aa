// A stand-in for the Triangle.NET library (TriangleNet.Geometry), which is not served here:
// only the members the project calls.
using System.Collections.Generic;

namespace TriangleNet.Geometry
{
    public class Vertex
    {
        public double X, Y;

        public Vertex(double x, double y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>A closed ring of vertices.</summary>
    public class Contour
    {
        public List<Vertex> Points;

        public Contour(IEnumerable<Vertex> points)
        {
            Points = new List<Vertex>(points);
        }
    }

    public interface IPolygon
    {
    }

    /// <summary>Outer rings and holes; Add(contour, true) adds a hole.</summary>
    public class Polygon : IPolygon
    {
        internal readonly List<Contour> Outer = new List<Contour>();
        internal readonly List<Contour> Holes = new List<Contour>();

        public void Add(Contour contour, bool hole)
        {
            (hole ? Holes : Outer).Add(contour);
        }
    }
}
