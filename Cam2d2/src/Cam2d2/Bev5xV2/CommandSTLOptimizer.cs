/*
 * Provides mesh commands. OptimizeSTL lets the user pick a mesh, bins its triangles in a 3D grid
 * and classifies each triangle as hidden or kept by casting rays through that grid. The hidden
 * triangles are shown in red so the user can choose any of them to restore. The mesh is then
 * rebuilt from the kept and restored triangles with compacted vertex indices and added in a
 * slightly greener surface colour. ExportMesh repeats the same mesh check and pick and opens a
 * save dialog. STLTriangle carries each triangle's source IndexTriangle so rebuilt meshes can
 * reuse the original vertices.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using culture = DALVEREX.DORROTRA.LanguageStrings.LTF;
using Genamo = DALVEREX.Genamo;
using Triangle = devDept.Eyeshot.Entities.Triangle;
using Entity = devDept.Eyeshot.Entities.Entity;

namespace Cam2d2.Bev5xV2
{
    internal class CommandSTLOptimizer
    {
        /// <summary>
        /// Export mesh
        /// </summary>
        [Command("ExportMesh")]
        public static void ExportMesh()
        {
            BevAPI.SetCommand(culture.ExportMesh);

            // Both commands first scan for any Mesh, so the user is never asked to pick when no
            // mesh exists.
            var hasmesh = false;
            foreach (var e in BevAPI.Viewport.Entities)
            {
                if (e is Mesh)
                {
                    hasmesh = true;
                    break;
                }
            }

            if (!hasmesh)
            {
                MessageBox.Show(culture.NoMeshesToOptimize);

                return;
            }

            Entity ent = null;

            // The picker accepts only Mesh entities; an exception while picking ends the command
            // without a message.
            var f = new PickEntity(culture.SelectMesh, (e) =>
            {
                return e is Mesh;
            });

            try
            {
                f.Run();

                if (f.SelectedEntity != null)
                {
                    ent = f.SelectedEntity;
                }
            }
            catch
            {
                return;
            }

            if (ent == null) return;

            // The dialog suggests the current drawing's file name without its extension.
            var sfd = new SaveFileDialog
            {
                FileName = Path.GetFileNameWithoutExtension(BevAPI.FileName),
                Filter = culture.StlFilter
            };

            if (sfd.ShowDialog() == DialogResult.OK)
            {
                var li = new List<Entity>();
                li.Add(ent);
            }
        }
        /// <summary>
        /// Optimize older stl files
        /// </summary>
        [Command("OptimizeSTL")]
        public static void STLOptimizer()
        {
            BevAPI.SetCommand(culture.OptimizeStl);

            //Check if we have a mesh
            var hasmesh = false;
            foreach (var e in BevAPI.Viewport.Entities)
            {
                if (e is Mesh)
                {
                    hasmesh = true;
                    break;
                }
            }

            if (!hasmesh)
            {
                MessageBox.Show(culture.NoMeshesToOptimize);

                return;
            }

            Entity ent = null;

            var f = new PickEntity(culture.SelectMesh, (e) =>
            {
                return e is Mesh;
            });

            try
            {
                f.Run();

                if (f.SelectedEntity != null)
                {
                    ent = f.SelectedEntity;
                }
            }
            catch
            {
                return;
            }

            if (ent == null) return;

            //Clear selection
            BevAPI.Viewport.Entities.ClearSelection();
            // Invalidate followed by DoEvents lets the viewport repaint the cleared selection
            // before the optimization loop occupies the UI thread.
            BevAPI.Invalidate();
            Application.DoEvents();

            //Get mesh
            var m = ent as Mesh;

            //Create grid
            var grid = CreateGrid(m);

            //Optimize
            var keep = new List<STLTriangle>();
            var deleted = Optimize(grid, keep);

            // If no triangle is classified as hidden, the original mesh stays in place unchanged.
            if (deleted.Count <= 0) return;

            //Original
            var origMesh = CreateNewMesh(m, keep);
            CreateNewMesh(m, deleted);

            // The picked mesh is replaced by a green mesh of the kept triangles only, so the user
            // sees what remains while choosing hidden triangles to restore.
            BevAPI.Viewport.Remove(m);
            BevAPI.Viewport.Add(origMesh,Color.Green,false);

            // The returned indices are positions in deleted, so each one maps straight back to a
            // hidden triangle that is re-added to keep.
            var nm = SelectErased(deleted);

            foreach (var n in nm)
            {
                keep.Add(deleted[n]);
            }

            BevAPI.Viewport.Remove(origMesh);

            // The final mesh is rebuilt from the kept triangles plus the restored ones, again
            // taking vertex positions from the source mesh m.
            var finalmesh = CreateNewMesh(m, keep);
            var c = BevAPI.MainForm.GetSurfaceColor();
            // The green channel is raised by 20 and capped at 255; for example, a green of 200
            // becomes 220 and a green of 240 becomes 255.
            BevAPI.Viewport.Add(finalmesh, Color.FromArgb(c.A, c.R, Math.Min(255, c.G + 20), c.B), false);
        }
        /// <summary>
        /// Select erased triangles
        /// </summary>
        /// <param name="deleted"></param>
        /// <returns></returns>
        static List<int> SelectErased(List<STLTriangle> deleted)
        {
            var li = new List<int>();
            var d = new Dictionary<Entity, int>();
            var ee = new List<Entity>();
            
            // Each hidden triangle becomes a temporary red Triangle entity, and d maps that entity
            // back to its index in deleted so picked entities can be translated into indices.
            for (var xx = 0; xx < deleted.Count; xx++)
            {
                var dd = deleted[xx];
                var tri = new Triangle(dd.p1.x, dd.p1.y, dd.p1.z, dd.p2.x, dd.p2.y, dd.p2.z, dd.p3.x, dd.p3.y, dd.p3.z);
                BevAPI.Viewport.Entities.Add(tri, 0, Color.Red);
                ee.Add(tri);
                d[tri] = xx;
            }

            BevAPI.Invalidate();

            try
            {
                // Only Triangle entities can be picked; if selection throws, the indices collected
                // so far are returned.
                var en = BevAPI.SelectEntitites(culture.SelectErased, (e) =>
                {
                    return e is Triangle;
                }, false);

                foreach(var e in en)
                {
                    li.Add(d[e]);
                }
            }
            catch
            {
                return li;
            }
            finally
            {
                // The finally block removes every temporary triangle, whether selection returned
                // normally or threw.
                foreach(var e in ee)
                {
                    BevAPI.Viewport.Entities.Remove(e);
                }
            }
            
            return li;
        }
        /// <summary>
        /// Creates a new mesh
        /// </summary>
        /// <param name="m"></param>
        /// <param name="keep"></param>
        /// <returns></returns>
        static Mesh CreateNewMesh(Mesh m, List<STLTriangle> keep)
        {
            // Only vertices used by the given triangles are collected, keyed by their original
            // index, so a vertex shared by several triangles is stored once.
            var d = new Dictionary<int, Point3D>();
            foreach (var k in keep)
            {
                d[k.ti.V1] = m.Vertices[k.ti.V1];
                d[k.ti.V2] = m.Vertices[k.ti.V2];
                d[k.ti.V3] = m.Vertices[k.ti.V3];
            }

            var dd = new Dictionary<int, int>();
            var ll = new List<Point3D>();

            foreach(var _d in d)
            {
                // dd maps each old vertex index to a new compact position in ll. For example, if
                // only vertices 3, 7 and 9 are used, they get the three positions 0 to 2, and
                // every triangle is remapped through dd.
                dd[_d.Key] = ll.Count;
                ll.Add(_d.Value);
            }

            var tt = new List<SmoothTriangle>();

            foreach (var k in keep)
            {
                tt.Add(new SmoothTriangle(dd[k.ti.V1], dd[k.ti.V2], dd[k.ti.V3]));
            }

            var n = new Mesh(
                ll.Count,
                tt.Count,
                Mesh.natureType.Smooth
                )
            {
                NormalAveragingMode =Mesh.normalAveragingType.AcrossFaces,
                    Vertices = ll.ToArray(),
                    Triangles = tt.ToArray()
            };

            return n;
        }
        /// <summary>
        /// Creates grid of mesh cells
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        static GeometryGrid3d<STLTriangle> CreateGrid(Mesh m)
        {
            var grid = new GeometryGrid3d<STLTriangle>();

            var trigen = new List<STLTriangle>();

            foreach (var t in m.Triangles)
            {
                // Each mesh triangle is copied into Genamo coordinates and keeps its
                // IndexTriangle, which CreateNewMesh later uses to look up the original vertices.
                var p1 = new Genamo.Point3d(m.Vertices[t.V1].X, m.Vertices[t.V1].Y, m.Vertices[t.V1].Z);
                var p2 = new Genamo.Point3d(m.Vertices[t.V2].X, m.Vertices[t.V2].Y, m.Vertices[t.V2].Z);
                var p3 = new Genamo.Point3d(m.Vertices[t.V3].X, m.Vertices[t.V3].Y, m.Vertices[t.V3].Z);
                var n = new STLTriangle(p1, p2, p3, t);

                trigen.Add(n);
            }

            // The extents are accumulated from all three vertices of every triangle, so the grid
            // covers the whole mesh.
            var e = new Genamo.Extents3d();

            foreach (var ee in trigen)
            {
                e.Append(ee.p1.x, ee.p1.y, ee.p1.z);
                e.Append(ee.p2.x, ee.p2.y, ee.p2.z);
                e.Append(ee.p3.x, ee.p3.y, ee.p3.z);
            }

            e.Offset(1);

            grid.Reset(e, 100);

            foreach (var tt in trigen)
            {
                grid.Add(tt);
            }

            return grid;
        }
        /// <summary>
        /// Optimizes the mesh
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="keep"></param>
        /// <returns></returns>
        static List<STLTriangle> Optimize(GeometryGrid3d<STLTriangle> grid, List<STLTriangle> keep)
        {
            var watch = new Stopwatch();
            watch.Start();

            var rnd = new Random();

            int cnt = 0;
            int delcnt = 0;

            var elements = grid.ToList();
            var deleted =new List<STLTriangle>();

            // Each triangle goes to exactly one of the two lists: keep, or deleted when IsHidden
            // returns true. Progress is posted before every 100th triangle and once more after the
            // loop.
            foreach (var t in elements)
            {
                if (cnt % 100 == 0)
                {
                    BevAPI.SetInfo(culture.ElapsedTime + watch.Elapsed.ToString(@"hh\:mm\:ss") + ", (" + cnt.ToString() + " / " + elements.Count.ToString() + ") tris checken, 'hidden': "+delcnt.ToString());
                }
                cnt++;

                // cnt2 = 20 sets how many sample points Calc.PointsVector generates for each test
                // point in IsHidden.
                if (IsHidden(t, grid, 5, 20, rnd))
                {
                    delcnt++;
                    deleted.Add(t);
                }
                else
                {
                    keep.Add(t);
                }
            }

            BevAPI.SetInfo(culture.ElapsedTime + watch.Elapsed.ToString(@"hh\:mm\:ss") + ", (" + cnt.ToString() + " / " + elements.Count.ToString() + ") tris checken, 'hidden': " + delcnt.ToString());

            return deleted;
        }
        /// <summary>
        /// Checks if a triangle is hidden
        /// </summary>
        /// <param name="tr"></param>
        /// <param name="grid"></param>
        /// <param name="cnt"></param>
        /// <param name="cnt2"></param>
        /// <param name="rnd"></param>
        /// <returns></returns>
        static bool IsHidden(Genamo.Triangle3d tr, GeometryGrid3d<STLTriangle> grid, int cnt, int cnt2, Random rnd)
        {
            // Triangles whose area is nearly zero are treated as hidden without any ray test.
            if (tr.Area < 0.000000001)
            {
                return true;
            }

            // Quick test first: a ray from the centroid along the reversed normal is walked
            // through the grid. If it hits no other triangle at a positive distance, the triangle
            // is kept.
            var ln = new Genamo.Line3d(tr.Centroid, tr.Centroid - tr.Normal);
            var intersects = false;

            grid.Traverse(ln.Start, ln.DirectionNormalized, (t,gx,gy,gz) =>
            {
                // The triangle under test is skipped so it cannot block its own ray; the callback
                // returns true once a hit at a positive distance is found.
                if (t == tr) return false;

                if (Genamo.Intersect3d.TriangleLineParametric(t, ln, out var d))
                {
                    if (d > 0)
                    {
                        intersects = true;
                        return true;
                    }
                }

                return false;
            });

            if (!intersects) return false;

            // Full test: the centroid and the three corners each get cnt2 rays toward points from
            // Calc.PointsVector. A single ray with no hit makes the triangle visible, so it is
            // hidden only if every ray is blocked; with cnt2 = 20 that means up to 4 × 20 = 80
            // traversals.
            var pnts = new List<Genamo.Point3d>();
                pnts.Add(tr.Centroid);
                pnts.Add(tr.p1);
                pnts.Add(tr.p2);
                pnts.Add(tr.p3);

            var hidden = true;

            foreach (var p in pnts)
            {
                var pp = Calc.PointsVector(p, tr.Normal, cnt2, rnd);

                foreach (var p1 in pp)
                {
                    var ln1 = new Genamo.Line3d(p, p1);

                    intersects = false;

                    grid.Traverse(ln1.Start, ln1.DirectionNormalized, (t, gx, gy, gz) =>
                    {
                        if (t == tr) return false;

                        if (Genamo.Intersect3d.TriangleLineParametric(t, ln1, out var d))
                        {
                            if (d > 0)
                            {
                                intersects = true;
                                return true;
                            }
                        }

                        return false;
                    });

                    if (!intersects)
                    {
                        hidden = false;
                        return false;
                    }
                }
            }

            return hidden;
        }
    }
    /// <summary>
    /// Triangle of a mesh with the index triangle it was made from
    /// </summary>
    internal class STLTriangle : Genamo.Triangle3d
    {
        /// <summary>
        /// Index triangle in the source mesh
        /// </summary>
        public IndexTriangle ti;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        public STLTriangle(Genamo.Point3d p1, Genamo.Point3d p2, Genamo.Point3d p3) : base(p1, p2, p3)
        {
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <param name="t"></param>
        public STLTriangle(Genamo.Point3d p1, Genamo.Point3d p2, Genamo.Point3d p3, IndexTriangle t) : base(p1, p2, p3)
        {
            // ti keeps the source mesh's vertex indices so CreateNewMesh can reuse the original
            // Point3D vertices.
            ti = t;
        }
    }
}
