/*
 * Draws red bridge lines between two toolpaths near a picked point. It collects the non-slave
 * toolpaths that have a bottom curve and lets the user pick a point on one of their top curves.
 * Two points are then set around the pick, and FindClosest chooses the nearest other top curve.
 * Lines join the two paths at top and bottom level and link each top point to its bottom curve.
 */
using System;
using System.Collections.Generic;

using devDept.Graphics;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace Cam2d2.Bev5xV2
{
    class CommandBridge
    {
        [Command("Bridge")]
        public static void Bridge()
        {
            BevAPI.SetCommand(DALVEREX.DORROTRA.LTF.Bridge);

            // The bridge spans this length along the picked curve, half on each side of the pick.
            double bridgeLength = 2;
            List<EntityToolPath> toolpaths = BevAPI.GetAllToolpaths();
            if (toolpaths.Count <= 0) return;

            List<ICurve> allCurves = new List<ICurve>();
            List<EntityToolPath> allTp = new List<EntityToolPath>();
            foreach (EntityToolPath tp in toolpaths)
            {
                // Each curve kept here has its toolpath added at the same position. Replacing
                // toolpaths with allTp makes idx and idx2 valid for both lists.
                if (tp.Slave == false)
                {
                    if (tp.GetBlock().BotCurve != null)
                    {
                        allCurves.Add(tp.TopICurve());
                        allTp.Add(tp);
                    }
                }
            }
            toolpaths = allTp;

            Point3D pt = BevAPI.GetPointOnCurve(DALVEREX.DORROTRA.LTF.PickCurveForBridge, null, null, out EventOption opt, out int idx, null, allCurves.ToArray());
            // A missing point or an index outside the kept curves ends the command.
            if (pt == null || idx < 0 || idx >= allCurves.Count) return;

            
            CompCurve c1 = new CompCurve(allCurves[idx]);

            double pm = c1.Param(pt);

            // The length is turned into a parameter offset by dividing by the curve length.
            // Example: a curve of length 100 gives 0.02, so the points are evaluated at pm - 0.02
            // and pm + 0.02.
            double blen2 = bridgeLength / c1.Length;
            double pm1 = pm - blen2;
            double pm2 = pm + blen2;

            Point3D p1 = c1.Eval(pm1);
            Point3D p2 = c1.Eval(pm2);

            // find the other path
            int idx2 = FindClosest(allCurves, pt, idx, out Point3D pt2);
            // With no other eligible toolpath, FindClosest returns -1 and nothing is drawn.
            if (idx2 < 0) return;

            CompCurve c2 = new CompCurve(allCurves[idx2]);

            Point3D p4 = c2.ClosestPointTo(p1);
            Point3D p5 = c2.ClosestPointTo(p2);

            // these are the 2d points
            BevAPI.Viewport.Add(new Line(p1, p4), System.Drawing.Color.Red);
            BevAPI.Viewport.Add(new Line(p2, p5), System.Drawing.Color.Red);

            // now compute the 3d points
            CompCurve c3 = toolpaths[idx].BotCurve();
            CompCurve c4 = toolpaths[idx2].BotCurve();

            Point3D np1 = c3.ClosestPointTo(p1);
            Point3D np2 = c3.ClosestPointTo(p2);

            Point3D n2p1 = c4.ClosestPointTo(p4);
            Point3D n2p2 = c4.ClosestPointTo(p5);

            BevAPI.Viewport.Add(new Line(np1, n2p1), System.Drawing.Color.Red);
            BevAPI.Viewport.Add(new Line(np2, n2p2), System.Drawing.Color.Red);

            BevAPI.Viewport.Add(new Line(p1, np1), System.Drawing.Color.Red);
            BevAPI.Viewport.Add(new Line(p2, np2), System.Drawing.Color.Red);

            BevAPI.Viewport.Add(new Line(p4, n2p1), System.Drawing.Color.Red);
            BevAPI.Viewport.Add(new Line(p5, n2p2), System.Drawing.Color.Red);


        }

        /// <summary>
        /// Scans every curve except the one at idx for the point closest to pt and returns that
        /// curve's index, giving cp its closest point. With no other curve it returns -1, and cp
        /// stays a new Point3D. On a tie the first curve found is kept.
        /// </summary>
        static int FindClosest(List<ICurve> curves, Point3D pt, int idx, out Point3D cp)
        {
            int res = -1;
            cp = new Point3D();

            double d1 = Double.MaxValue;
            for (int i = 0; i < curves.Count; i++)
            {
                if (i != idx)
                {
                    double param;
                    curves[i].ClosestPointTo(pt, out param);
                    Point3D p3 = curves[i].PointAt(param);

                    double dd = pt.DistanceTo(p3);
                    if (dd < d1)
                    {
                        d1 = dd;
                        res = i;
                        cp = p3;
                    }
                }
            }
            return res;

        }

    }
}
