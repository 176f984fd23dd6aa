/*
 * Fetches an entity through BevAPI.GetEntity, filtered to EntityToolPath instances whose Slave
 * flag is false, then opens a HeadAdjustForm for it owned by the main window. The event ends only
 * when that form closes.
 */
using System;
using System.Windows.Forms;

namespace Cam2d2.Bev5xV2
{
    using DALVEREX.Genamo;
    using devDept.Eyeshot.Entities;

    public class HeadAdjustEvent : Event3d5x
    {
        private HeadAdjustForm frm;
        public HeadAdjustEvent(String Caption) : base(Caption) { }
        protected override void Startup()
        {
            var tp = (EntityToolPath)BevAPI.GetEntity(DALVEREX.DORROTRA.LTF.SelectToolpath,
                (Entity e) => e is EntityToolPath && !(e as EntityToolPath).Slave);

            frm = new HeadAdjustForm(tp);
            frm.Owner = BevAPI.MainForm;
            frm.FormClosed += Frm_FormClosed;
            // Show is non-modal, so Startup returns at once and End runs later from the FormClosed
            // handler.
            frm.Show();
        }
        private void Frm_FormClosed(object sender,FormClosedEventArgs e)
        {
            End();
        }
    }
}
