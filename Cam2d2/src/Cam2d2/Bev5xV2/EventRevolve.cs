/*
 * Runs an interactive revolve command: it asks for a region and then an axis through a
 * RevolveForm, and ends at once if either comes back null. Otherwise it shows the form as a
 * non-modal window owned by the main window, outlines the region and axis in the viewport while
 * the form is open, and ends the command when the form closes.
 */
using ad;
using DALVEREX.DORROTRA;
using System.Windows.Forms;
using System.Drawing;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Eyeshot;

namespace Cam2d2.Bev5xV2
{
    class EventRevolve : Event3d5x
    {
        RevolveForm frm;

        public EventRevolve(string Caption) : base(Caption)
        {
        }

        public override void DrawOverlayFull(DrawSceneParams myParams)
        {
            // Startup always assigns frm before the form is shown, but Reg and Axis may still be
            // null, so each is drawn only when present.
            if (frm.Reg != null)
            {
                foreach (ICurve c in frm.Reg.ContourList)
                {
                    vp.Draw(c, 3f, Color.DarkBlue, false);
                }
            }
            if (frm.Axis != null)
            {
                vp.DrawScreenAxis(frm.Axis, Color.Blue);
            }
        }

        protected override void Startup()
        {
            frm = new RevolveForm();
            frm.GetRegion();
            // Each missing input ends the command before the form is shown or subscribed, so no
            // close handler is left attached.
            if (frm.Reg == null)
            {
                End();
                return;
            }
            frm.GetAxis();
            if (frm.Axis == null)
            {
                End();
                return;
            }
            frm.Owner = BevAPI.MainForm;
            // The form is non-modal, so the command stays active until this handler ends it.
            frm.FormClosed += new FormClosedEventHandler(frm_FormClosed);
            frm.Show();
        }

        void frm_FormClosed(object sender, FormClosedEventArgs e)
        {
            End();
        }
    }
}
