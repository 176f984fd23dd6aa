/*
 * Implements the Polyline command as an interactive point loop. Each accepted point after the
 * first adds a red preview line from the previous point and takes an undo snapshot, and every
 * point is collected in ppoints. sp holds the previous point, lp holds the first point, and c
 * counts the drawn segments. Back undoes the last segment, Close draws a segment back to the first
 * point, and a null point ends the loop. Afterwards the preview segments are rolled back with
 * UndoMicro until it returns false, and if at least two points were collected, one LinearPath is
 * added in their place.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using DALVEREX.DORROTRA;
using System;
using System.Collections.Generic;
using System.Drawing;
using ShortKey = Cam2d2.Bev5xV2.ShortKey;

namespace Cam2d2.Bev5xV2
{
    class CommandPolyline
    {
        /// <summary>
        /// Polyline command
        /// </summary>
        [Command("Polyline")]
        public static void Polyline()
        {
            //Set command to call back
            BevAPI.SetCommand(LTF.Polyline);

            //Record first and seccond points
            Point3D sp = null;
            Point3D lp = null;

            //Counter for lines
            int c = 0;

            //Shortkeys
            var done = new EventOption(LTF.Done, LTF.Done, new ShortKey(System.Windows.Forms.Keys.Return), true, true);
            var back = new EventOption(LTF.Back, LTF.Back, new ShortKey(System.Windows.Forms.Keys.Back), true, true);
            var close = new EventOption(LTF.Close, LTF.Close, new ShortKey(System.Windows.Forms.Keys.C, false, true, false), true, true);

            //Poly points
            var ppoints = new List<Point3D>();

            while (true)
            {
                Point3D p;

                //Get the next point
                if (lp == null)
                {
                    // lp is set only by the first accepted point, so a null lp means no point has
                    // been taken yet; it also holds the start point that Close returns to.
                    p = BevAPI.GetPoint(LTF.SpecifyFirstPoint, out EventOption opt, null, null, null, GetPointAccept.Lastpoint);
                }
                else if (c == 0 && lp != null)
                {
                    // With only the start point placed there is no segment to step back from, so
                    // no Back option is offered here. This branch is also reached again after Back
                    // removes the only segment.
                    p = BevAPI.GetPoint(LTF.SpecifyNextPoint, lp, null, GetPointAccept.Ends);
                }
                else if (c == 1)
                {
                    // With exactly one segment drawn, Back is offered; going back leaves only the
                    // start point, so sp becomes lp again and c returns to 0.
                    p = BevAPI.GetPoint(LTF.SpecifyNextPoint, out EventOption opt, GetPoint.LastPoint, null,
                        BevAPI.ConvertToList(back), GetPointAccept.Ends);

                    if (opt == back)
                    {
                        BevAPI.Viewport.UndoMicro();
                        sp = lp;
                        c--;
                        ppoints.RemoveAt(ppoints.Count - 1);

                        continue;
                    }
                }
                else
                {
                    // From two segments on, Close is offered as well, since a closed outline needs
                    // at least three points.
                    p = BevAPI.GetPoint(LTF.SpecifyNextPoint, out EventOption opt, GetPoint.LastPoint, null,
                        BevAPI.ConvertToList(back, close), GetPointAccept.Ends);

                    if (opt == back)
                    {
                        BevAPI.Viewport.UndoMicro();
                        c--;
                        ppoints.RemoveAt(ppoints.Count - 1);
                        // After the last point is dropped, the new last point becomes the anchor,
                        // and GetPoint.LastPoint is reset so the next prompt starts from it.
                        sp = ppoints[ppoints.Count - 1];
                        GetPoint.LastPoint = sp;

                        continue;
                    }
                    if (opt == close)
                    {
                        // Closing draws the final segment back to the first point and appends that
                        // point again. For example, points A, B, C become A, B, C, A, so the
                        // LinearPath ends where it began.
                        BevAPI.Viewport.Add(new Line(sp, lp), Color.Red, false);

                        GetPoint.LastPoint = lp;
                        ppoints.Add(lp);

                        break;
                    }
                    if (opt == done)
                    {
                        break;
                    }
                }

                //User pressed escape
                if (p == null) break;

                // Before the first point sp is null, so that point only starts the list. Each
                // later point increments c, draws a segment and takes an undo snapshot that Back
                // can revert.
                if (sp != null)
                {
                    c++;
                    BevAPI.Viewport.Add(new Line(sp, p), Color.Red, false);
                    BevAPI.Viewport.UndoSnapshot("", true);
                    ppoints.Add(p);
                }
                else
                {
                    ppoints.Add(p);
                    lp = p;
                }

                sp = p;

                BevAPI.Viewport.Invalidate();
            }

            //Reset undo
            while (BevAPI.Viewport.UndoMicro()) ;

            //Convert list of Point3Ds into a real polyline
            if (ppoints.Count > 1)
            {
                // A single collected point produces no entity; two or more become one LinearPath
                // that replaces the rolled-back preview lines.
                var almostpoly = new LinearPath(ppoints);
                BevAPI.Viewport.Add(almostpoly, Color.Red, false);
            }
        }
    }
}
