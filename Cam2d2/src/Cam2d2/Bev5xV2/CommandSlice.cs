/*
 * Runs the section command by collecting the model's triangles and passing them to a SliceEvent.
 */
using System.Collections.Generic;

using DALVEREX.DORROTRA;

using devDept.Eyeshot.Entities;
using devDept.Geometry;
using DALVEREX.Genamo;
using Entity = devDept.Eyeshot.Entities.Entity;

namespace Cam2d2.Bev5xV2
{
    class CommandSlice
    {
        [Command("Section")]
        public static void Slice()
        {
            BevAPI.SetCommand(DALVEREX.DORROTRA.LTF.Slice);

            List<Triangle3d> tris = BevAPI.GetTriangles(null, true);

            SliceEvent se = new SliceEvent(DALVEREX.DORROTRA.LTF.Slice, tris);

            se.Run();
        }

        /// <summary>
        /// Builds a flat triangle list from every surface and mesh entity in the viewport; surfaces
        /// are first converted to meshes, and other entity types are skipped. Each index triangle
        /// becomes a Triangle3d by copying its three vertex positions.
        /// </summary>
        private static List<Triangle3d> CollectTriangles()
        {
            List<Triangle3d> tris = new List<Triangle3d>();
            foreach (Entity ent in BevAPI.Viewport.Entities)
            {
                if (ent is Surface)
                {
                    Mesh m = (ent as Surface).ConvertToMesh();
                    foreach (IndexTriangle tria in m.Triangles)
                    {
                        Point3d p1 = new Point3d(m.Vertices[tria.V1].X, m.Vertices[tria.V1].Y, m.Vertices[tria.V1].Z);
                        Point3d p2 = new Point3d(m.Vertices[tria.V2].X, m.Vertices[tria.V2].Y, m.Vertices[tria.V2].Z);
                        Point3d p3 = new Point3d(m.Vertices[tria.V3].X, m.Vertices[tria.V3].Y, m.Vertices[tria.V3].Z);
                        Triangle3d tri = new Triangle3d(p1, p2, p3);
                        tris.Add(tri);
                    }
                }
                else if (ent is Mesh)
                {
                    Mesh m = ent as Mesh;
                    foreach (IndexTriangle tria in m.Triangles)
                    {
                        Point3d p1 = new Point3d(m.Vertices[tria.V1].X, m.Vertices[tria.V1].Y, m.Vertices[tria.V1].Z);
                        Point3d p2 = new Point3d(m.Vertices[tria.V2].X, m.Vertices[tria.V2].Y, m.Vertices[tria.V2].Z);
                        Point3d p3 = new Point3d(m.Vertices[tria.V3].X, m.Vertices[tria.V3].Y, m.Vertices[tria.V3].Z);
                        Triangle3d tri = new Triangle3d(p1, p2, p3);
                        tris.Add(tri);
                    }
                }
            }
            return tris;
        }

        /// <summary>
        /// Flattens the curve into points using tolerance acc, then casts each point along v onto
        /// the plane. The intersection is stored as 2D plane coordinates. Points whose line along v
        /// does not meet the plane are dropped, so the polygon can have fewer points than the
        /// flattened curve.
        /// </summary>
        private static Poly2d Project(ICurve c, devDept.Geometry.Plane p, Vector3D v, double acc)
        {
            Poly2d poly = new Poly2d();
            Point3D[] points = BevAPI.FlattenICurve(c, acc).ToArray();
            foreach (Point3D p3 in points)
            {
                Point3D p4;
                Segment3D seg = new Segment3D(p3, p3 + v);
                if (seg.IntersectWith(p, true, out p4))
                {
                    Point2D p5 = p.Project(p4);
                    poly.Add(p5.X, p5.Y);
                }
            }
            return poly;
        }
    }
}
