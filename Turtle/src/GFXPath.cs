/*
 * Records drawing commands as a list of node objects and turns them into points later, through a
 * callback. Every command goes through Add, which also moves the pen to the node's end point;
 * CloseSubPath relies on this when it searches backwards for the last plain MoveTo. Transform
 * rebuilds the list from transformed copies of each node. Flatten and TransformFlatten walk the
 * nodes in order, and each node takes the previous end point by ref as its start. Extents reuses
 * TransformFlatten to grow a box over every emitted point.
 */
using System.Collections.Generic;

namespace Turtle
{
    /// <summary>
    /// A painter path: a list of commands (MoveTo, LineTo, ArcTo, BezierTo, CloseSubPath), each
    /// ending at its own point. Flatten turns it into points for the painters.
    /// </summary>
    public class GFXPath
    {
        /// <summary>
        /// Every command is stored as the base type, and line, arc, bezier and close commands are
        /// told apart by their runtime type.
        /// </summary>
        private List<GFXPathMoveTo> nodes = new List<GFXPathMoveTo>();
        /// <summary>
        /// End point of the last node added; only CloseSubPath reads it, as the close point when no
        /// MoveTo is found.
        /// </summary>
        private double penx, peny;

        public GFXPath()
        {
        }

        private void Add(GFXPathMoveTo node)
        {
            nodes.Add(node);
            penx = node.X;
            peny = node.Y;
        }

        /// <summary>
        /// A null transform leaves the point unchanged, so every overload that takes a transform
        /// also accepts null.
        /// </summary>
        private static void Apply(Transform2 t, ref double x, ref double y)
        {
            if (t != null)
                t.Apply(x, y, out x, out y, true);
        }

        public void MoveTo(double x, double y)
        {
            Add(new GFXPathMoveTo(x, y));
        }

        public void MoveTo(double x, double y, Transform2 t)
        {
            Apply(t, ref x, ref y);
            MoveTo(x, y);
        }

        public void LineTo(double x, double y)
        {
            Add(new GFXPathLineTo(x, y));
        }

        public void LineTo(double x, double y, Transform2 t)
        {
            Apply(t, ref x, ref y);
            LineTo(x, y);
        }

        public void ArcTo(double x, double y, double bulge)
        {
            Add(new GFXPathArcTo(x, y, bulge));
        }

        /// <summary>A mirroring transform turns the arc the other way.</summary>
        public void ArcTo(double x, double y, double bulge, Transform2 t)
        {
            Apply(t, ref x, ref y);
            if (t != null && t.Determinant < 0)
                bulge = -bulge;
            ArcTo(x, y, bulge);
        }

        public void BezierTo(double x1, double y1, double x2, double y2, double x3, double y3)
        {
            Add(new GFXPathBezierTo(x1, y1, x2, y2, x3, y3));
        }

        /// <summary>Closes back to the start of the current subpath.</summary>
        public void CloseSubPath()
        {
            double sx = penx, sy = peny;
            for (int i = nodes.Count - 1; i >= 0; i--)
            {
                // This is an exact type test because the other commands derive from GFXPathMoveTo,
                // so an is-test would stop at any node.
                if (nodes[i].GetType() == typeof(GFXPathMoveTo))
                {
                    sx = nodes[i].X;
                    sy = nodes[i].Y;
                    break;
                }
            }
            // If the list holds no MoveTo, the close goes to the pen itself and the closing
            // segment has zero length.
            Add(new GFXPathCloseSubPath(sx, sy));
        }

        public void AppendPath(GFXPath path)
        {
            // The node objects are shared with the source path, not copied, and the pen ends at
            // the appended path's last node.
            foreach (GFXPathMoveTo node in path.nodes)
                Add(node);
        }

        public void Clear()
        {
            nodes.Clear();
            penx = peny = 0;
        }

        /// <summary>Transforms every command in place.</summary>
        public void Transform(Transform2 t)
        {
            // A fresh list is filled through Add, so afterwards the pen sits at the last
            // transformed end point.
            List<GFXPathMoveTo> old = nodes;
            nodes = new List<GFXPathMoveTo>(old.Count);
            foreach (GFXPathMoveTo node in old)
                Add(Transformed(node, t));
        }

        private static GFXPathMoveTo Transformed(GFXPathMoveTo node, Transform2 t)
        {
            // Arc and bezier carry extra data (bulge, control points) and transform themselves;
            // the MoveTo fallback comes last because every node type derives from it.
            if (node is GFXPathArcTo)
                return ((GFXPathArcTo)node).Transformed(t);
            if (node is GFXPathBezierTo)
                return ((GFXPathBezierTo)node).Transformed(t);
            double x, y;
            t.Apply(node.X, node.Y, out x, out y, true);
            if (node is GFXPathCloseSubPath)
                return new GFXPathCloseSubPath(x, y);
            if (node is GFXPathLineTo)
                return new GFXPathLineTo(x, y);
            return new GFXPathMoveTo(x, y);
        }

        public void Flatten(double tol, FlattenCallback lcb)
        {
            // Each node starts from the previous node's end point, and the first node starts at
            // (0,0).
            double px = 0, py = 0;
            foreach (GFXPathMoveTo node in nodes)
                node.Flatten(ref px, ref py, tol, lcb);
        }

        public void TransformFlatten(double tol, Transform2 t, FlattenCallback lcb)
        {
            // Null means no transform, so callers may pass null.
            if (t == null)
                t = Transform2.Identity;
            double px = 0, py = 0;
            foreach (GFXPathMoveTo node in nodes)
                node.TransformFlatten(ref px, ref py, tol, t, lcb);
        }

        /// <summary>Box of the flattened path.</summary>
        public Rectangle2 Extents
        {
            // The identity transform keeps the box in path coordinates.
            get { return GetTransformedExtents(Transform2.Identity); }
        }

        public Rectangle2 GetTransformedExtents(Transform2 t)
        {
            Rectangle2 r = new Rectangle2();
            // The fixed 0.01 tolerance samples curves finely, so the box hugs each arc; the op is
            // not looked at, so MoveTo and Close points count too.
            TransformFlatten(0.01, t, delegate(double x, double y, FlattenPathOp op) { r.Append(x, y); });
            return r;
        }

        public override string ToString()
        {
            return string.Join(" ", nodes.ConvertAll(n => n.ToString()).ToArray());
        }

        /// <summary>The path's nodes in order (move-to, line-to, arc-to, bezier-to).</summary>
        public IList<GFXPathMoveTo> PathPoints
        {
            // The wrapper cannot be edited through. Transform swaps in a new list, so a wrapper
            // taken before that call keeps showing the old nodes.
            get { return nodes.AsReadOnly(); }
        }
    }
}
