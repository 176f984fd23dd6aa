/*
 * Tests whether a moving body, placed at a given offset, touches a static body.
 * CollisionDetection3 builds one spatial grid per triangle list once, in its constructor. Each
 * Collision call then shifts only boxes and the few candidate triangles by the offset, narrows
 * both grids to the shared box region, and runs exact triangle-triangle tests inside an overlap
 * scan. CollisionOld first pairs grid cells through Col3Data records before it gathers triangles.
 * CollisionDetection4 instead puts both entity lists into two blocks and hands them to Eyeshot's
 * collision checker, moving the second block reference between calls.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using devDept;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

namespace Cam2d2.Bev5xV2
{
    public class CollisionDetection3
    {
        /// <summary>
        /// Box of the first (static) triangle list, offset by 1 after construction; the first grid
        /// is reset over it.
        /// </summary>
        DALVEREX.Genamo.Extents3d bb1;
        /// <summary>
        /// Box of the second (moving) triangle list at its untranslated position, offset by 1;
        /// queries on grid2 must be given in this frame.
        /// </summary>
        DALVEREX.Genamo.Extents3d bb2;


        public CollisionDetection3(List<Triangle3d> statictriangles, List<Triangle3d> movingtriangles)
        {
            //determine overall axis aligned bounding box of the static triangles
            bb1 = new DALVEREX.Genamo.Extents3d();
            foreach (Triangle3d t in statictriangles)
            {
                bb1.Append(t.Extents);
            }//next
            ExtentsStatic = bb1;
            bb1.Offset(1);

            //setup a regular grid containing static triangles 
            grid.Reset(bb1, 20);
            foreach (Triangle3d t in statictriangles)
            {
                grid.Add(t);
            }//next
            bb2 = new DALVEREX.Genamo.Extents3d();
            foreach (Triangle3d t in movingtriangles)
            {
                bb2.Append(t.Extents);
            }//next
            bb2.Offset(1);

            //setup a regular grid containing moving triangles 
            grid2.Reset(bb2, 20);
            foreach (Triangle3d t in movingtriangles)
            {
                grid2.Add(t);
            }//next
        }


        public DALVEREX.Genamo.Extents3d ExtentsStatic { get; set; }

        public int Count { get { return grid.Count; } }

        GeometryGrid3d<Triangle3d> grid = new GeometryGrid3d<Triangle3d>();
        GeometryGrid3d<Triangle3d> grid2 = new GeometryGrid3d<Triangle3d>();


        /// <summary>
        /// Adds a cell-level prefilter: candidate cells of both grids inside the overlap region are
        /// scanned against each other, and only cells paired with a non-empty cell of the other
        /// grid give triangles to the exact test.
        /// </summary>
        public bool CollisionOld(double dx, double dy, double dz)
        {
            //determine bounding box of moving triangles
            DALVEREX.Genamo.Extents3d cbb = new DALVEREX.Genamo.Extents3d(bb1);
            DALVEREX.Genamo.Extents3d bb2a = new DALVEREX.Genamo.Extents3d(bb2);
            bb2a.Translate(dx, dy, dz);

            // find intersection of both bounding boxes
            DALVEREX.Genamo.Extents3d cbb_ = cbb.GetOverlap(bb2a);

            // collect all putative overlapping triangles from moving list
            List<Tripple<int, int, int>> putativeTrianglesMovingIdx = grid.CollectCells(cbb_); //list of cell ids

            // Worked example: with the first box x [0,10], the second box x [0,2] and dx = 9, bb2a
            // is [9,11], the overlap is [9,10], and translating back gives [0,1], the part of
            // grid2 that can reach the static body.
            DALVEREX.Genamo.Extents3d bb2b = new DALVEREX.Genamo.Extents3d(cbb_);
            bb2b.Translate(-dx, -dy, -dz); //back to moving bounding box
            List<Tripple<int, int, int>> putativeTrianglesStaticIdx = grid2.CollectCells(bb2b); //list of cell ids

            // prepare for overscan computation

            OverScan3d<Col3Data> og = new OverScan3d<Col3Data>();
            List<Col3Data> l1 = new List<Col3Data>();
            List<Col3Data> l2 = new List<Col3Data>();
            foreach (Tripple<int, int, int> t in putativeTrianglesMovingIdx)
            {
                // Cells of the first grid are already at world position and are tagged id 0.
                Col3Data d = new Col3Data(t, grid.GetBox(t.First, t.Second, t.Third), 0);
                og.Add(d, 0, 0);
                l1.Add(d);
            }
            foreach (Tripple<int, int, int> t in putativeTrianglesStaticIdx)
            {
                DALVEREX.Genamo.Extents3d bb = grid2.GetBox(t.First, t.Second, t.Third);
                // Cells of grid2 are shifted by the offset so they can be compared with the first
                // grid's cells, and are tagged id 1.
                bb.Translate(dx, dy, dz);
                Col3Data d = new Col3Data(t, bb, 1);
                og.Add(d, 1, 0);
                l2.Add(d);
            }
            og.FindOverlaps((Col3Data cc1, Col3Data cc2) =>
            {
                // A pair already marked on both sides adds nothing new; this callback always
                // returns false, so it only marks cells.
                if (cc1.add && cc2.add) return false;
                // The id tells which cell comes from which grid, since the pair may arrive in
                // either order.
                Col3Data ccm = cc1.id == 0 ? cc1 : cc2;
                Col3Data ccs = cc1.id == 0 ? cc2 : cc1;
                bool b1 = grid.IsEmpty(ccm.pos.First, ccm.pos.Second, ccm.pos.Third);
                bool b2 = grid2.IsEmpty(ccs.pos.First, ccs.pos.Second, ccs.pos.Third);
                // Both cells must hold triangles before either is kept; a pair with an empty cell
                // cannot yield a collision.
                if (!b1 && !b2)
                {
                    cc1.add = true;
                    cc2.add = true;
                }
                return false;
            });

            //process candidates from first grid -> moving axis alinged bounding boxes
            Set<Triangle3d> putativeTrianglesMoving = new Set<Triangle3d>();
            Set<Triangle3d> putativeTrianglesStatic = new Set<Triangle3d>();
            foreach (Col3Data d in l1)
            {
                if (d.add)
                {
                    List<Pair<DALVEREX.Genamo.Extents3d, Triangle3d>> l = grid.GetTriangles(d.pos.First, d.pos.Second, d.pos.Third);
                    foreach (Pair<DALVEREX.Genamo.Extents3d, Triangle3d> t in l)
                    {
                        // Triangles of a kept cell are dropped when their box lies outside the
                        // overlap region.
                        if (t.First.Overlaps(cbb_))
                        {
                            putativeTrianglesMoving.Add(t.Second);
                        }
                    } // next
                }
            } // next
            foreach (Col3Data d in l2)
            {
                if (d.add)
                {
                    List<Pair<DALVEREX.Genamo.Extents3d, Triangle3d>> l = grid2.GetTriangles(d.pos.First, d.pos.Second, d.pos.Third);
                    foreach (Pair<DALVEREX.Genamo.Extents3d, Triangle3d> t in l)
                    {
                        // grid2 triangles are compared with bb2b, the overlap in grid2's own
                        // untranslated frame.
                        if (t.First.Overlaps(bb2b))
                        {
                            putativeTrianglesStatic.Add(t.Second);
                        }
                    } // next
                }
            } // next

            // With no candidates on one side, no pair can intersect.
            if (putativeTrianglesMoving.Count <= 0 || putativeTrianglesStatic.Count <= 0) return false;

            OverScan3d<Triangle3d> og2 = new OverScan3d<Triangle3d>();
            foreach (Triangle3d t in putativeTrianglesMoving)
            {
                og2.Add(t, 0, 0);
            }
            foreach (Triangle3d t in putativeTrianglesStatic)
            {
                // A copy is shifted, so grid2's stored triangles keep their original position for
                // later calls.
                Triangle3d t2 = new Triangle3d(t);
                t2.Translate(dx, dy, dz);
                og2.Add(t2, 1, 0);
            }

            bool res = false;
            // res is set inside the callback, which returns true as soon as one triangle pair
            // really intersects.
            og2.FindOverlaps((Triangle3d t1, Triangle3d t2) =>
            {
                if (Intersect3d.TriangleTriangle(t1, t2))
                {
                    res = true;
                    return true;
                }
                return false;
            });

            return res;
        }


        /// <summary>
        /// Intersects the static box with the moving box shifted by (dx, dy, dz). Only triangles of
        /// either grid inside that region are collected, moving ones are copied and shifted, and an
        /// overlap scan passes box-overlapping pairs to the exact triangle test.
        /// </summary>
        public bool Collision(double dx, double dy, double dz)
        {
            //determine bounding box of moving triangles
            DALVEREX.Genamo.Extents3d cbb = new DALVEREX.Genamo.Extents3d(bb1);
            DALVEREX.Genamo.Extents3d bb2a = new DALVEREX.Genamo.Extents3d(bb2);
            bb2a.Translate(dx, dy, dz);

            // find intersection of both bounding boxes
            DALVEREX.Genamo.Extents3d cbb_ = cbb.GetOverlap(bb2a);
            // If the shifted boxes do not overlap, the bodies are apart and no grid lookup is
            // needed.
            if (!cbb_.Valid)
                return false;

            // collect all putative overlapping triangles from moving list
            List<Triangle3d> movinglist = grid.Collect(cbb_); //list of triangles in static data within bounding box

            // Translating the overlap back by the negative offset puts it in grid2's frame,
            // because grid2 was built from untranslated triangles.
            DALVEREX.Genamo.Extents3d bb2b = new DALVEREX.Genamo.Extents3d(cbb_);
            bb2b.Translate(-dx, -dy, -dz); //back to moving bounding box
            List<Triangle3d> staticlist = grid2.Collect(bb2b); //list of triangles in moving data within bounding box

            OverScan3d<Triangle3d> og2 = new OverScan3d<Triangle3d>();
            foreach (Triangle3d t in movinglist)
            {
                og2.Add(t, 0, 0);
            }
            foreach (Triangle3d t in staticlist)
            {
                // Shifting copies leaves grid2 unchanged, so each call with a different offset
                // starts from the constructor's position.
                Triangle3d t2 = new Triangle3d(t);
                t2.Translate(dx, dy, dz);
                og2.Add(t2, 1, 0);
            }

            bool res = false;
            og2.FindOverlaps((Triangle3d t1, Triangle3d t2) =>
            {
                if (Intersect3d.TriangleTriangle(t1, t2))
                {
                    res = true;
                    return true;
                }
                return false;
            });

            return res;
        }

    }


    

    /// <summary>
    /// Uses Eyeshot's CollisionDetection: the static entities go into one block and the moving ones
    /// into another, and a reference to each is checked in both directions; coincident faces do not
    /// count as collisions.
    /// </summary>
    public class CollisionDetection4
    {
        devDept.Eyeshot.CollisionDetection cd;
        BlockReference br2;
        /// <summary>
        /// Largest BoxMax.Z among the static entities; it starts at 0, so it stays at 0 when every
        /// entity lies below that height.
        /// </summary>
        public double StatZMax;
        /// <summary>
        /// Position the moving block reference was last moved to; it starts at the origin, matching
        /// the untranslated reference.
        /// </summary>
        Point3d pos = new Point3d(0, 0, 0);

        public CollisionDetection4(List<Entity> stat, List<Entity> mov)
        {
            Block b1 = new Block(Res.BLOCK1);
            foreach (Entity e in stat)
            {
                b1.Entities.Add(e);
                StatZMax = Math.Max(StatZMax, e.BoxMax.Z);
            }
            Block b2 = new Block(Res.BLOCK2);
            b2.Entities.AddRange(mov);
            BlockKeyedCollection bkc = new BlockKeyedCollection();
            bkc.Add(b1);
            bkc.Add(b2);
            BlockReference br1 = new BlockReference(Res.BLOCK1);
            br2 = new BlockReference(Res.BLOCK2);
            List<Entity> le = new List<Entity>();
            le.Add(br1);
            le.Add(br2);
            cd = new devDept.Eyeshot.CollisionDetection(le, bkc, true, collisionCheckType.Bidirectional, 0, 0);
            cd.CoincidenceAsCollision = false;
        }

        /// <summary>
        /// Takes an absolute offset from the block's first placement, not a step: the reference is
        /// moved by the difference from the previous call. For example, (5,0,0) and then (7,0,0)
        /// translate it by 5 and then by 2.
        /// </summary>
        public bool Collision(double x, double y, double z)
        {
            Point3d pos1 = new Point3d(x, y, z);
            Vector3d v = pos1 - pos;
            pos = pos1;
            br2.Translate(v.x, v.y, v.z);
            cd.DoWork();
            // A collision is reported when the checker returns at least one result entry.
            return (cd.Result != null && cd.Result.Length != 0);
        }
    }


    /// <summary>
    /// Record for one grid cell in CollisionOld's overlap scan: pos is its cell index, id 0 marks
    /// the first grid and 1 marks grid2, and add is set once the cell is paired with a non-empty
    /// cell of the other grid.
    /// </summary>
    internal class Col3Data : IExtents3d
    {
        public Tripple<int, int, int> pos;
        public int id;
        public bool add;

        public Col3Data(Tripple<int, int, int> pos, DALVEREX.Genamo.Extents3d bb, int id)
        {
            this.pos = pos;
            this.id = id;
            Extents = bb;
        }

        public DALVEREX.Genamo.Extents3d Extents { get; set; }
    }
}
