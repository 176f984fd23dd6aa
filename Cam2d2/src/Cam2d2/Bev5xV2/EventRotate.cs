/*
 * Runs an interactive rotation by showing a RotateForm for the given entities and axis. The form
 * is not modal and is owned by the main window. Closing the form ends the event, whether the user
 * closes it or a cancel does.
 */
using Entity = devDept.Eyeshot.Entities.Entity;
using System.Collections.Generic;
using System.Windows.Forms;

using DALVEREX.DORROTRA;
using devDept.Eyeshot.Entities;

namespace Cam2d2.Bev5xV2
{
    public class EventRotate : Event3d5x
    {
        RotateForm frm;

        Line axis;
        List<Entity> ents;

        public EventRotate(string Caption, List<Entity> ents, Line axis) : base(Caption)
        {
            this.axis = axis;
            this.ents = ents;
        }

        protected override void Startup()
        {
            frm = new RotateForm(ents, axis);
            frm.Owner = BevAPI.MainForm;
            frm.FormClosed += new FormClosedEventHandler(frm_FormClosed);
            frm.Show();
        }

        /// <summary>
        /// Closing the form here raises FormClosed, which calls End before the base cancel runs.
        /// </summary>
        public override void OnCancel()
        {
            if (frm != null)
                frm.Close();

            base.OnCancel();
        }

        void frm_FormClosed(object sender, FormClosedEventArgs e)
        {
            End();
        }
    }
}
