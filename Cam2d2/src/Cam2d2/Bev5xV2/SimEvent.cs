using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using DALVEREX.DORROTRA;

namespace Cam2d2.Bev5xV2
{
    /// <summary>
    /// Steps the tool through the cutting positions of a toolpath: the tool line at the current
    /// position is drawn over the scene and the caption tells which one it is and its tilt; Next
    /// and Previous move it, Accept ends the simulation.
    /// </summary>
    public class SimEvent : Event3d5x
    {
        List<Line> lines = new List<Line>();
        int index;
        string caption;
        EventOption OptionNext;
        EventOption OptionPrevious;

        public SimEvent(string Caption, EntityToolPath tp) : base(Caption)
        {
            caption = Caption;
            foreach (List<Line> loop in tp.Recalculate(false))
            {
                foreach (Line l in loop)
                {
                    // The lines are in the toolpath's own frame.
                    Line w = (Line)l.Clone();
                    w.TransformBy(tp.Transformation);
                    lines.Add(w);
                }
            }
            OptionNext = new EventOption(BevAPI.AllocateShortCut(), LTF.Next, new ShortKey(Keys.N));
            OptionPrevious = new EventOption(BevAPI.AllocateShortCut(), LTF.Previous, new ShortKey(Keys.P));
            AddOption(OptionNext);
            AddOption(OptionPrevious);
            AddOption(Accept);
        }

        protected override void Startup()
        {
            Show();
        }

        public override void OptionSelected(EventOption o, bool byshortkey)
        {
            if (o == OptionNext)
            {
                if (index < lines.Count - 1)
                    index++;
                Show();
            }
            else if (o == OptionPrevious)
            {
                if (index > 0)
                    index--;
                Show();
            }
            else
            {
                base.OptionSelected(o, byshortkey);
            }
        }

        void Show()
        {
            if (index < lines.Count)
            {
                Vector3D dir = new Vector3D(lines[index].StartPoint, lines[index].EndPoint);
                dir.Normalize();
                // The tilt is the angle of the tool line to the vertical, whichever way it runs.
                double tilt = Math.Min(Vector3D.AngleBetween(Vector3D.AxisZ, dir), Math.PI - Vector3D.AngleBetween(Vector3D.AxisZ, dir));
                SetCaption(caption + " " + (index + 1).ToString() + "/" + lines.Count.ToString() + " "
                    + DALVEREX.DORROTRA.Format.AngleToString(CoreAPI.CurrentDrawing, tilt, 2, true, true, UnitType.DegreesCCW));
            }
            BevAPI.Invalidate();
        }

        public override void DrawOverlay(DrawSceneParams myParams)
        {
            base.DrawOverlay(myParams);
            if (index < lines.Count)
            {
                vp.Draw(lines[index], 4, Color.Yellow);
            }
        }
    }
}
