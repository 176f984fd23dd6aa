/*
 * Runs an etch step by opening an EtchForm owned by the main form without blocking, and ends the
 * event when that form closes.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using DALVEREX.DORROTRA;
using System.Windows.Forms;

namespace Cam2d2.Bev5xV2
{
    public class EtchEvent : Event3d5x
    {
        public EtchEvent(string Caption) : base(Caption) { }

        protected override void Startup()
        {
            EtchForm frm = new EtchForm { Owner = BevAPI.MainForm };
            frm.FormClosed += Frm_FormClosed;
            frm.Show();
        }

        private void Frm_FormClosed(object sender, FormClosedEventArgs e)
        {
            End();
        }
    }
}
