/*
 * Creates a circle in one of two ways, depending on whether the viewport has a sketch plane.
 * Without one, the user picks three points. While the third point moves, a preview circle through
 * all three points and a radius line from its center to the cursor are drawn, and the radius is
 * shown as info text. With a sketch plane, the user picks a center and then a distance, with a
 * preview circle on that plane, and the chosen radius is kept for the next call. Both paths add
 * the final circle in red.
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
    class CommandCircles
    {
        /// <summary>
        /// This is shared across calls, starts at 1 and is only updated by the sketch-plane path.
        /// </summary>
        public static double lastradius = 1d;

        [Command("CircleCR")]
        public static void CircleCR()
        {
            BevAPI.SetCommand(LTF.Circle);

            double r = lastradius;
            if (BevAPI.Viewport.SketchPlane == null)
            {
                Point3D pt1 = BevAPI.GetPoint(LTF.SpecifyFirstPoint, null, null, GetPointAccept.Lastpoint, true);
                Point3D pt2 = BevAPI.GetPoint(LTF.SpecifySecondPoint, null, null, GetPointAccept.None, true);
                Point3D pt3 = BevAPI.GetPoint(LTF.SpecifyThirdPoint, null,
                    new Action<Point2D, Point3D>((a, b) =>
                    {
                        try
                        {
                            Circle c = new Circle(pt1, pt2, b);
                            BevAPI.SetInfo(LTF.Radius + ad.ajm.wke()+ DALVEREX.DORROTRA.Format.DistToString(CoreAPI.CurrentDrawing, c.Radius,false,true));
                            BevAPI.Viewport.Draw(c, 1f, Color.Red);
                            BevAPI.Viewport.Draw(new Line(c.Center, b), 1f, Color.Red);
                        }
                        catch { }
                    }),
                    GetPointAccept.None, true);
                // If the three picked points cannot form a circle, the command returns without
                // adding anything.
                try
                {
                    Circle c1 = new Circle(pt1, pt2, pt3);
                    BevAPI.Viewport.Add(c1, Color.Red);
                }
                catch { return; }
            }
            else
            {
                Point3D pt1 = BevAPI.GetPoint(LTF.SpecifyCenter, null, null, GetPointAccept.Lastpoint, true);
                // A null center ends the command.
                if (pt1 == null) return;
                // The previous radius r is offered as the default, and the preview uses the
                // distance from the center to each cursor position fp.
                r = BevAPI.GetDist(LTF.SpecifyRadius, pt1, r,
                    new Action<Point2D, Point3D>((pt, fp) =>
                    {
                        double dst = pt1.DistanceTo(fp);

                        BevAPI.SetInfo(LTF.Radius + ad.ajm.wke()+DALVEREX.DORROTRA.Format.DistToString(CoreAPI.CurrentDrawing, dst, false, true));
                        // A zero distance, when the cursor is on the center, draws no preview
                        // circle.
                        if (dst > 0)
                        {
                            try
                            {
                                BevAPI.Viewport.Draw(new Circle(BevAPI.Viewport.SketchPlane, pt1, dst));
                            }
                            catch { }
                        }
                    }));
                // For example, entering 5 stores 5, so the next sketch-plane circle offers 5 as
                // its default.
                lastradius = r;
                Circle c = new Circle(BevAPI.Viewport.SketchPlane, pt1, r);
                BevAPI.Viewport.Add(c, Color.Red);
            }
        }
    }
}
