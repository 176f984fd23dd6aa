/*
 * Copies selected entities repeatedly, chaining each copy from the previous one. After a base
 * point is picked, each loop pass duplicates the current set, adds the duplicates to the viewport
 * and drags them with the cursor until a second point is picked. CopyEnts returns the placed
 * copies, which become the source for the next pass, and passes the drop point back through its
 * ref parameter. When the pick returns null or anything throws, CopyEnts removes its copies and
 * returns null, which ends the loop and clears the selection.
 */
using Entity = devDept.Eyeshot.Entities.Entity;
using System;
using System.Collections.Generic;
using DALVEREX;
using DALVEREX.DORROTRA;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot;
using System.Drawing;
using Point = System.Drawing.Point;

namespace Cam2d2.Bev5xV2
{
    class CommandCopy
    {
        [Command("Copy")]
        public static void Copy()
        {
            BevAPI.SetCommand(LTF.Copy);
            List<Entity> ents = BevAPI.SelectEntitites(LTF.SelectObjects);
            Point3D pt1 = BevAPI.GetPoint(LTF.SpecifyBasePoint);
            // lastpt tracks where the latest copies were dropped, starting as a separate point
            // equal to the base point.
            Point3D lastpt = new Point3D(pt1.X, pt1.Y, pt1.Z);
            while (true)
            {
                List<Entity> ents2 = CopyEnts(ents, pt1, ref lastpt);
                if (ents2 == null) break;
                // For example, with base (0,0,0) and a pick at (10,0,0), the copies move 10 and
                // lastpt becomes (10,0,0). The next pass copies those copies and measures the drag
                // from (10,0,0), so a pick at (20,0,0) moves the new set another 10.
                pt1 = (Point3D)lastpt.Clone();
                ents = ents2;
            }
            BevAPI.ClearSelection();
        }

        private static List<Entity> CopyEnts(List<Entity> entsin, Point3D p1, ref Point3D lastpt)
        {
            List<Entity> ents = BevAPI.Copy(entsin);
            foreach (Entity ent in ents)
            {
                // Copies are added to the viewport at once so they are visible while being
                // dragged.
                BevAPI.Viewport.Add(ent, false);
            }
            // The preview lambda reassigns this local copy, and the caller's lastpt is only
            // written back after placement succeeds.
            Point3D lastp = (Point3D)lastpt.Clone();
            try
            {
                // The mouse position at prompt time is captured so the preview moves nothing until
                // the cursor actually moves.
                Point mpos = BevAPI.Viewport.currentMousePos;
                Point3D pt = BevAPI.GetPoint(LTF.SpecifySecondPoint, p1,
                    new Action<Point2D, Point3D>((a, b) =>
                    {
                        Transformation tmat = new Transformation();
                        Vector3D moveVec = new Vector3D(lastp, b);
                        Point cmpos = BevAPI.Viewport.currentMousePos;
                        if (cmpos.X != mpos.X || cmpos.Y != mpos.Y)
                        {
                            // The move is the increment from the previous preview position, so
                            // successive callbacks add up to the cursor position.
                            tmat.Translation(moveVec);
                            lastp = new Point3D(b.X, b.Y, b.Z);

                            foreach (Entity ent in ents)
                            {
                                ent.TransformBy(tmat);
                            }
                            BevAPI.Viewport.Entities.Regen();
                            BevAPI.Viewport.Invalidate();
                        }
                        mpos = cmpos;
                    }
                    ),
                    GetPointAccept.Ends, true);
                // A null pick removes this pass's copies and tells the caller to stop.
                if (pt == null)
                {
                    foreach (Entity ent in ents)
                    {
                        BevAPI.Viewport.Remove(ent);
                    }
                    return null;
                }
                else
                {
                    // The final move covers only the gap between the last preview position and the
                    // picked point.
                    Transformation tmat = new Transformation();
                    Vector3D moveVec = new Vector3D(lastp, pt);
                    tmat.Translation(moveVec);
                    lastp = pt;
                    foreach (Entity ent in ents)
                    {
                        ent.TransformBy(tmat);
                    }
                    BevAPI.Transform(new Transformation(1), ents);
                }
            }
            catch
            {
                foreach (Entity ent in ents)
                {
                    BevAPI.Viewport.Remove(ent);
                }
                return null;
            }
            lastpt = lastp;
            return ents;
        }
    }
}
