/*
 * Runs the Line command as a loop that asks for points and adds a red line from the previous point
 * to each new one, taking an undo snapshot per line. curp keeps the first point, lastp the current
 * end, lines counts the lines drawn, and oldPoints holds the first point followed by every later
 * endpoint. Back undoes the last line and rewinds to the point before it. Close joins the current
 * end to the first point and ends the command. A null point or Done also ends the loop.
 */
using System.Collections.Generic;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Translators;
using devDept.Eyeshot;
using Line = devDept.Eyeshot.Entities.Line;

namespace Cam2d2.Bev5xV2
{
    class CommandLine
    {
        [Command("Line")]
        public static void Line()
        {
            BevAPI.SetCommand(LTF.Line);
            Point3D lastp = null;
            Point3D curp = null;
            int lines = 0;
            EventOption done = new EventOption(ad.ajm.jkf()/*"Done"*/, LTF.Done, new ShortKey(System.Windows.Forms.Keys.Enter), true);
            EventOption back = new EventOption(ad.ajm.hbr()/*"Back"*/, LTF.Back, new ShortKey(System.Windows.Forms.Keys.Back), true);
            EventOption close = new EventOption(ad.ajm.efr()/*"Close"*/, LTF.Close, new ShortKey(System.Windows.Forms.Keys.C, false, true, false), true);
            List<Point3D> oldPoints = new List<Point3D>();
            while (true)
            {
                Point3D p = null;
                // The first prompt differs from the later ones because no line can exist yet and
                // Back has nothing to undo.
                if (curp == null)
                {
                    EventOption eoPoint;
                    p = BevAPI.GetPoint(LTF.SpecifyFirstPoint, out eoPoint, null, null, null, GetPointAccept.Lastpoint, true, ad.ajm.dkb());
                }
                else if ((lines == 0) && (curp != null))
                {
                    p = BevAPI.GetPoint(LTF.SpecifyNextPoint, curp, null, GetPointAccept.Ends, true, ad.ajm.dkb());
                }
                else if (lines == 1)
                {
                    EventOption eoPoint;
                    p = BevAPI.GetPoint(LTF.SpecifyNextPoint, out eoPoint, GetPoint.LastPoint, null, BevAPI.ConvertToList(back), GetPointAccept.Ends, true, ad.ajm.dkb());
                    // With exactly one line, Back undoes it and rewinds to the first point. lines
                    // returns to 0, and oldPoints is left holding only that first point.
                    if (eoPoint == back)
                    {
                        BevAPI.Viewport.UndoMicro();
                        lastp = curp;
                        lines--;
                        oldPoints.RemoveAt(oldPoints.Count - 1);
                        continue;
                    }
                }
                else
                {
                    EventOption eoPoint;
                    p = BevAPI.GetPoint(LTF.SpecifyNextPoint, out eoPoint, GetPoint.LastPoint, null, BevAPI.ConvertToList(back, close), GetPointAccept.Ends, true, ad.ajm.dkb());
                    if (eoPoint == back)
                    {
                        BevAPI.Viewport.UndoMicro();
                        // After more lines, Back resumes from the start point of the removed line.
                        lines--;
                        // For example, after points A, B and C, oldPoints is [A, B, C] and lines
                        // is 2. Back removes C, so B becomes both lastp and GetPoint.LastPoint.
                        oldPoints.RemoveAt(oldPoints.Count - 1);
                        lastp = oldPoints[oldPoints.Count - 1];
                        GetPoint.LastPoint = lastp;
                        continue;
                    }
                    else if (eoPoint == close)
                    {
                        // Close adds a line from the current end back to the first point without
                        // taking an undo snapshot, then leaves the command directly.
                        BevAPI.Viewport.Add(new Line(lastp, curp), System.Drawing.Color.Red, false);
                        GetPoint.LastPoint = curp;
                        oldPoints.Add(curp);
                        return;
                    }
                    else if (eoPoint == done)
                        break;
                }
                // A null point ends the loop.
                if (p == null)
                    break;
                // The first point only sets curp; a line is drawn from the second point onward.
                if (lastp != null)
                {
                    lines++;
                    BevAPI.Viewport.Add(new Line(lastp, p), System.Drawing.Color.Red, false);
                    // Each line gets its own undo snapshot, and Back calls UndoMicro once for each
                    // line it removes.
                    BevAPI.Viewport.UndoSnapshot(ad.ajm.jkg()/*"Add New Line"*/, true);
                    oldPoints.Add(p);
                }
                else
                {
                    oldPoints.Add(p);
                    curp = p;
                }
                lastp = p;
                BevAPI.Viewport.Invalidate();
            }
        }
    }
}
