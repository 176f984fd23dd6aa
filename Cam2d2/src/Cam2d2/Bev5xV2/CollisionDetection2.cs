using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;
using System.Linq;

using bev = Cam2d2.Bev5xV2;

namespace Cam2d2.Bev5xV2
{
    /// <summary>
    /// Checks a set of static triangles against moving triangles placed by a matrix; static
    /// triangles are bucketed once in a grid so each query only tests triangles near the overlap
    /// region.
    /// </summary>
    public class CollisionDetection2
    {
        Extents3d bb1; // overall box of static triangles


        /// <summary>
        /// The static list is walked twice, once for the overall box and once to fill the grid, so
        /// it must not change in between.
        /// </summary>
        public CollisionDetection2(List<Triangle3d> statictriangles)
        {
            //determine overall axis aligned bounding box of the static triangles
            bb1 = new Extents3d();
            foreach (Triangle3d t in statictriangles)
            {
                bb1.Append(t.Extents);
            }//next
            // ExtentsStatic receives the box before the 1 unit offset below; whether it shares the
            // instance with bb1 depends on Extents3d.
            ExtentsStatic = bb1;
            // The grid box is grown by 1 so triangles lying on the outer faces still fall inside a
            // cell.
            bb1.Offset(1);

            //setup a regular grid containing static triangles 
            grid.Reset(bb1, 100);
            foreach (Triangle3d t in statictriangles)
            {
                grid.Add(t);
            }//next
        }


        public Extents3d ExtentsStatic { get; set; }


        public int Count { get { return grid.Count; } }


        GeometryGrid3d<Triangle3d> grid = new GeometryGrid3d<Triangle3d>();


        /// <summary>
        /// Transforms copies of the moving triangles by m, so the caller's list is left unchanged;
        /// returns true on the first intersecting pair.
        /// </summary>
        public bool Collision(List<Triangle3d> mt, Matrix3d m)
        {
            //determine bounding box of moving triangles
            Extents3d bb2 = new Extents3d();
            List<Pair<Triangle3d, Extents3d>> tbb = new List<Pair<Triangle3d, Extents3d>>();
            foreach (Triangle3d t in mt)
            {
                // A copy is made so the transform does not alter the caller's triangles between
                // calls.
                Triangle3d t0 = new Triangle3d(t.p1, t.p2, t.p3);
                t0.Transform(m);
                Extents3d bb3 = t0.Extents;
                tbb.Add(new Pair<Triangle3d, Extents3d>(t0, bb3));
                bb2.Append(bb3);
            }//next

            // find intersection of both bounding boxes
            Extents3d bb = bb1.GetOverlap(bb2);

            // collect all putative overlapping triangles from moving list
            List<Triangle3d> movinglist = new List<Triangle3d>();
            foreach (Pair<Triangle3d, Extents3d> pair in tbb)
            {
                // Only moving triangles whose own box touches the overlap region can hit a static
                // triangle.
                if (pair.Second.Overlaps(bb))
                {
                    movinglist.Add(pair.First);
                }
            } // next


            List<Triangle3d> staticlist = grid.Collect(bb); //list of triangles in static data within bounding box
            // Plain nested loop over both filtered lists: cost is static count times moving count,
            // so it relies on the overlap box keeping both lists small.
            foreach (Triangle3d tt in staticlist)
            {
                foreach (Triangle3d t in movinglist)
                {
                    if (Intersect3d.TriangleTriangle(tt, t)) return true;
                } // next
            } // next

            return false;
        }


        /// <summary>
        /// Same test as the list overload, but the moving triangles come from a grid, so whole
        /// cells outside the static box are skipped before any triangle is transformed.
        /// </summary>
        public bool Collision(GeometryGrid3d<Triangle3d> tg, Matrix3d m)
        {
            Set<Triangle3d> set = new Set<Triangle3d>();
            Extents3d bb2 = new Extents3d(); // overall bounding box of the collected moving triangles
            List<Pair<Triangle3d, Extents3d>> tbb = new List<Pair<Triangle3d, Extents3d>>();

            // collected moving triangles in the bounding box of the static triangles
            for (int ix = 0; ix < tg.xcnt; ix++)
            {
                for (int iy = 0; iy < tg.ycnt; iy++)
                {
                    for (int iz = 0; iz < tg.zcnt; iz++)
                    {
                        // get (moving) box and triangles
                        Extents3d bb = tg.GetBox(ix, iy, iz);
                        List<Pair<DALVEREX.Genamo.Extents3d, Triangle3d>> trilist = tg.GetTriangles(ix, iy, iz);

                        // Empty or undefined cells are skipped before transforming their box.
                        if ((object)bb == null || trilist == null || trilist.Count <= 0) continue;

                        // transform moving triangles into their correct position
                        bb.Transform(m);

                        // continue only if box overlaps box of static region
                        if (!bb1.Overlaps(bb)) continue;

                        // A triangle spanning several cells appears in each of them; the set makes
                        // sure it is transformed and tested once.
                        foreach (Pair<DALVEREX.Genamo.Extents3d, Triangle3d> p in trilist)
                        {
                            // avoid processing same triangle in different cells
                            if (set.Contains(p.Second)) continue;
                            set.Add(p.Second);

                            // transform triangle to new position
                            Triangle3d t0 = new Triangle3d(p.Second);
                            t0.Transform(m);
                            Extents3d bb_ = t0.Extents;

                            // continue only if triangle overlaps box of static region
                            if (!bb_.Overlaps(bb1)) continue;

                            // remember moving overall bounding box 
                            bb2.Append(bb_);

                            // add transformed moving triangle
                            tbb.Add(new Pair<Triangle3d, Extents3d>(t0, bb_));
                        }

                    }
                } // next
            } // next

            // compute overall bounding box of overlap (intersection) region
            Extents3d bbo = bb1.GetOverlap(bb2);

            // create a filtered list of moving triangles
            List<Triangle3d> movinglist = new List<Triangle3d>();
            foreach (Pair<Triangle3d, Extents3d> pair in tbb)
            {
                if (pair.Second.Overlaps(bbo))
                {
                    movinglist.Add(pair.First);
                }
            } // next

            // compute a filtered list of static triangles
            List<Triangle3d> staticlist = grid.Collect(bbo);

            bool res = false;

            // Static triangles go in with id 0 and moving ones with id 1, so the overlap scan
            // pairs triangles from the two groups.
            OverScan3d<Triangle3d> og = new OverScan3d<Triangle3d>();
            foreach (Triangle3d t in staticlist)
            {
                og.Add(t, 0, 0);
            }
            foreach (Triangle3d t in movinglist)
            {
                og.Add(t, 1, 0);
            }
            og.FindOverlaps((Triangle3d t1, Triangle3d t2) =>
            {
                if (Intersect3d.TriangleTriangle(t1, t2))
                {
                    res = true;
                    // Returning true stops the scan once a hit is found.
                    return true;
                }
                return false;
            });

            return res;
        }


        /// <summary>
        /// Copies each indexed mesh triangle into a standalone Triangle3d; vertices shared by
        /// several faces are duplicated.
        /// </summary>
        public static List<Triangle3d> ToTriangle3d(Mesh m)
        {
            List<Triangle3d> res = new List<Triangle3d>();
            foreach (devDept.Geometry.IndexTriangle tt in m.Triangles)
            {
                Point3d p1 = new Point3d(m.Vertices[tt.V1].X, m.Vertices[tt.V1].Y, m.Vertices[tt.V1].Z);
                Point3d p2 = new Point3d(m.Vertices[tt.V2].X, m.Vertices[tt.V2].Y, m.Vertices[tt.V2].Z);
                Point3d p3 = new Point3d(m.Vertices[tt.V3].X, m.Vertices[tt.V3].Y, m.Vertices[tt.V3].Z);
                Triangle3d t = new Triangle3d(p1, p2, p3);
                res.Add(t);
            }//next
            return res;
        }


        /// <summary>
        /// retrieve triangles from all explodable entities in block, including any sub-blocks (blocks in block)
        /// </summary>
        public static List<Triangle3d> ToTriangle3d(BlockReference br, Design vp)
        {
            List<Entity> l = new List<Entity>();
            ExplodeRecursive(vp, br, l);
            foreach (Entity e in l)
                e.Regen(0.1);
            return BevAPI.GetTriangles(l, true);
        }

        /// <summary>
        /// recursively explode all entities of blockreference into entity collection. Note: not to be used directly
        /// </summary>
        private static void ExplodeRecursive(Design vp, BlockReference br, List<Entity> toadd)
        {
            IEnumerable<Entity> le = vp.Entities.Explode(br, true, false, false); //explode blockreference
            foreach (Entity e in le)
            {
                // Nested block references are expanded in turn, so only leaf entities reach the
                // list.
                if (e is BlockReference)
                    ExplodeRecursive(vp, (BlockReference)e, toadd);
                else
                    toadd.Add(e);
            }//next
        }
    }
}
