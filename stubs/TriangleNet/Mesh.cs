// A stand-in for the Triangle.NET library (TriangleNet.Mesh, TriangleNet.Topology), which is
// not served here: only the members the project calls.
using System.Collections.Generic;
using TriangleNet.Geometry;

namespace TriangleNet.Topology
{
    public class Triangle
    {
        private readonly Vertex[] v;

        public Triangle(Vertex a, Vertex b, Vertex c)
        {
            v = new[] { a, b, c };
        }

        public Vertex GetVertex(int index)
        {
            return v[index];
        }
    }
}

namespace TriangleNet.Meshing
{
    public interface IMesh
    {
    }
}

namespace TriangleNet
{
    public class Mesh : Meshing.IMesh
    {
        public readonly List<Topology.Triangle> Triangles = new List<Topology.Triangle>();
    }
}
