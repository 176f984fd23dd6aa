/*
 * Draws a three-point arc. The user picks a start point and a second point, then a last point
 * while a preview arc through all three follows the cursor, and the final arc is added to the
 * viewport in red.
 */
using System;
using DALVEREX;
using DALVEREX.DORROTRA;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot;
using System.Drawing;

namespace Cam2d2.Bev5xV2
{
    class CommandArc
    {
        [Command("Arc")]
        public static void Arc()
        {
            BevAPI.SetCommand(LTF.Arc);
            Point3D pt1 = BevAPI.GetPoint(LTF.SpecifyFirstPoint, null, null, GetPointAccept.Lastpoint, true);
            Point3D pt2 = BevAPI.GetPoint(LTF.SpecifyNextPoint, pt1, null, GetPointAccept.Lastpoint, true);
            // The callback runs for each cursor position fp, and any exception while building the
            // preview arc is ignored so the cursor can keep moving.
            Point3D pt3 = BevAPI.GetPoint(LTF.SpecifyLastPoint, null,
                new Action<Point2D, Point3D>((pt, fp) => {
                    try
                    {
                        Arc arc = new Arc(pt1, pt2, fp, false);
                        if (arc != null)
                            BevAPI.Viewport.Draw(arc);
                    }
                    catch { }
                }),
                GetPointAccept.Lastpoint, true);
            // If building the final arc throws, nothing is added.
            try
            {
                Arc arc = new Arc(pt1, pt2, pt3, false);
                BevAPI.Viewport.Add(arc, Color.Red);
            }
            catch { }
        }
    }
}
