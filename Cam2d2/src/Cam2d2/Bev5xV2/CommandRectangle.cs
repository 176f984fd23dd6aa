using System;
using System.Collections.Generic;
using DALVEREX.DORROTRA;
using devDept.Eyeshot;
using Point3d = devDept.Geometry.Point3D;
using Point2d = devDept.Geometry.Point2D;
using Vector = devDept.Geometry.Vector3D;
using devDept.Eyeshot.Entities;
using Plane = devDept.Geometry.Plane;
using System.Windows.Forms;

namespace Cam2d2.Bev5xV2
{
    /// <summary>
    /// Draws an axis-aligned rectangle in the sketch plane from two corner points picked by the
    /// user.
    /// </summary>
    class CommandRectangle
    {
        [Command("Rectangle")]
        public static void Rectangle()
        {
            BevAPI.SetCommand(DALVEREX.DORROTRA.LTF.Rectangle);

            // If no sketch plane is active, the user is asked for a plane, XY is used when none is
            // given, and the result goes through the form's SetSketchPlane; a null result cancels
            // the command.
            Plane p = BevAPI.Viewport.SketchPlane;
            if (p == null)
            {
                p = BevAPI.SelectPlane(false);
                if (p == null)
                    p = Plane.XY;
                p = B3D5XV2Form.SetSketchPlane(p);
            }
            if (p == null) return;

            // A null p2 means the viewport had no sketch plane, so p is set only for this command
            // and cleared again in the finally block.
            Plane p2 = BevAPI.Viewport.SketchPlane;
            if (p2 == null)
                BevAPI.SetSketchPlane(p);

            try
            {
                Point3d p1 = BevAPI.GetPoint(DALVEREX.DORROTRA.LTF.SpecifyFirstPoint, null, null,
                    GetPointAccept.Lastpoint, true);
                // While the second point is moved, this callback draws the rectangle that would
                // result and shows its width and height with two decimals.
                Point3d p2a = BevAPI.GetPoint(DALVEREX.DORROTRA.LTF.SpecifySecondPoint, null, (Point2d pt, Point3d fp) =>
                {
                    LinearPath lp = CreateRect(p1, fp, out double dx, out double dy);
                    // Starts at 1 so each pass draws the edge from vertex i-1 to vertex i; the
                    // five vertices give the four edges.
                    for (int i = 1; i < lp.Vertices.Length; i++)
                    {
                        Point2d p3 = BevAPI.Viewport.WorldToScreen(lp.Vertices[i - 1]);
                        Point2d p4 = BevAPI.Viewport.WorldToScreen(lp.Vertices[i]);

                        BevAPI.Viewport.RenderContext.DrawLine(p3, p4);
                    }
                    BevAPI.SetInfo(dx.ToString("F2") + "," + dy.ToString("F2"));                  
                }, GetPointAccept.Ends, true);


                LinearPath lp2 = CreateRect(p1, p2a, out double dx2, out double dy2);
               
                BevAPI.Viewport.Add(lp2, System.Drawing.Color.Red, false);
            }
            catch
            {
            }
            finally
            {
                if (p2 == null)
                    BevAPI.SetSketchPlane(null);
            }
        }

        /// <summary>
        /// Projects both points into 2D sketch-plane coordinates and builds the rectangle from
        /// their minimum and maximum X and Y, so the pick order does not matter. Example: (5,1) and
        /// (2,4) give corners (2,1), (5,1), (5,4), (2,4), with dx = 3 and dy = 3. The path repeats
        /// the first corner to close the outline.
        /// </summary>
        public static LinearPath CreateRect(Point3d p1, Point3d p2, out double dx, out double dy)
        {
            Point2d p11 = BevAPI.Viewport.SketchPlane.Project(p1);
            Point2d p21 = BevAPI.Viewport.SketchPlane.Project(p2);

            Point2d p12 = new Point2d(Math.Min(p11.X, p21.X), Math.Min(p11.Y, p21.Y));
            Point2d p13 = new Point2d(Math.Max(p11.X, p21.X), Math.Min(p11.Y, p21.Y));
            Point2d p14 = new Point2d(Math.Max(p11.X, p21.X), Math.Max(p11.Y, p21.Y));
            Point2d p15 = new Point2d(Math.Min(p11.X, p21.X), Math.Max(p11.Y, p21.Y));
            List<Point2d> list = new List<Point2d>();
            list.Add(p12);
            list.Add(p13);
            list.Add(p14);
            list.Add(p15);
            list.Add(p12);
            
            dx = p12.DistanceTo(p13);
            dy = p12.DistanceTo(p15);

            return new LinearPath(BevAPI.Viewport.SketchPlane, p12, p13, p14, p15, p12);         
        }
    }
}
