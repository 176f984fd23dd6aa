/*
 * Shows the axis segments collected by BevAPI as temporary PowderBlue lines, lets the user pick
 * one as an edge, and draws the picked one in red. The finally block removes the preview lines
 * whether the pick succeeds or throws, while the red line stays in the viewport.
 */
using System.Collections.Generic;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;
using System.Windows.Forms;
using devDept.Eyeshot.Control;
using System.Diagnostics.Eventing.Reader;
using Microsoft.CSharp.RuntimeBinder;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using System.Drawing;

namespace Cam2d2.Bev5xV2
{
    internal class CommandAxis
    {
        [Command("Axis")]
        public static void Axis()
        {
            BevAPI.SetCommand(LTF.Axis);
            List<Segment3D> lc = BevAPI.CollectAxis();
            // No axes found, so nothing is drawn.
            if (lc.Count <= 0) return;
            List<Line> ll = new List<Line>();
            foreach (Segment3D s in lc)
            {
                Line l = new Line(s);
                l.Color = Color.PowderBlue;
                BevAPI.Viewport.Entities.Add(l);
                ll.Add(l);
            }
            BevAPI.Viewport.Invalidate();

            // Selection works on separate Line copies, not on the preview entities in the
            // viewport.
            List<ICurve> lc1 = new List<ICurve>();
            foreach (Segment3D s in lc)
            {
                Line l = new Line(s.P0, s.P1);
                lc1.Add(l);
            }

            // Any exception from the selection or the drawing is swallowed, and the cleanup below
            // still runs.
            try
            {
                ICurve c;
                c = BevAPI.SelectICurve(LTF.SelectEdge, lc1, out EventOption e, out devDept.Geometry.Point3D p);
                BevAPI.Viewport.Add(new Line((Point3D)((Point2D)c.StartPoint).Clone(), (Point3D)((Point2D)c.EndPoint).Clone()), Color.Red, false);
            }
            catch { }
            finally
            {
                foreach (Line l in ll)
                {
                    BevAPI.Viewport.Remove(l);
                }
            }
            return;
        }
    }
}
