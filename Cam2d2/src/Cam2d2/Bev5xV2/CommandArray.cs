/*
 * Runs an interactive polar array. The command collects entities and a rotation axis, then passes
 * them to an event that shows a PolarArrayForm owned by the main window. While the event runs, its
 * overlay draws the form's current axis and rotation arrow in blue. Closing the form turns
 * toolpaths back on and ends the event. Cancelling closes the form, which fires the same close
 * handler before the base cancel runs.
 */
using Entity = devDept.Eyeshot.Entities.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using DALVEREX;
using DALVEREX.DORROTRA;
using Turtle;
using Cam2d2.Bev5xV2;
using devDept.Eyeshot;
using System.Drawing;
using System.Windows.Forms;

namespace Cam2d2.Bev5xV2
{
    class CommandArray
    {
        [Command("PolarArray")]
        public static void PolarArray()
        {
            BevAPI.SetCommand(LTF.PolarArray);
            List<Entity> ents = BevAPI.SelectEntitites(LTF.SelectObjects);
            // An empty selection ends the command before the axis is requested.
            if (ents.Count <= 0) return;
            Line pnToRot = BevAPI.GetAxis(LTF.SelectAxis);
            // A null axis means none was chosen, so nothing is started.
            if (pnToRot == null) return;
            EventPolarArray evt = new EventPolarArray(LTF.PolarArray, ents, pnToRot);
            evt.Run();
        }
    }
    class EventPolarArray : Event3d5x
    {
        PolarArrayForm frm;
        List<Entity> ents;
        Line axis;

        public EventPolarArray(string Caption, List<Entity> ents, Line axis)
            : base(Caption)
        {
            this.ents = ents;
            this.axis = axis;
        }
        public override void DrawOverlay(DrawSceneParams myParams)
        {
            // The axis is read from the form, not from the constructor argument, so the overlay
            // shows whatever axis the form currently holds; frm must already exist, which means
            // Startup has run.
            if (frm.Axis!=null)
            {
                vp.DrawScreenAxis(frm.Axis, Color.Blue);
                vp.DrawScreenRotArrow(frm.Axis, frm.Reversed,Color.Blue);
            }
            base.DrawOverlay(myParams);
        }

        /// <summary>
        /// The form is shown modelessly, and the event stays active until the form's close handler
        /// calls End.
        /// </summary>
        protected override void Startup()
        {
            frm = new PolarArrayForm(ents, axis);
            frm.Owner = BevAPI.MainForm;
            frm.FormClosed += new FormClosedEventHandler(frm_FormClosed);
            frm.Show();
        }

        public override void OnCancel()
        {
            if (frm != null) frm.Close();
            base.OnCancel();
        }

        /// <summary>
        /// Clears the viewport selection left over from picking the entities.
        /// </summary>
        public override void Cleanup()
        {
            vp.Entities.ClearSelection();
        }

        /// <summary>
        /// This runs however the form is closed, whether by the user or by OnCancel.
        /// </summary>
        void frm_FormClosed(object sender, FormClosedEventArgs e)
        {
            BevAPI.ShowToolpaths(true);
            End();            
        }        
    }
}
