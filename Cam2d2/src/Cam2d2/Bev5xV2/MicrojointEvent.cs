/*
 * Wraps microjoint editing as an event. Startup opens a MicrojointForm for the given tool path,
 * owned by the main window and shown without blocking, and the event ends when that form closes.
 */
using System.Windows.Forms;
using DALVEREX.DORROTRA;

namespace Cam2d2.Bev5xV2
{
    public class MicrojointEvent : Event3d5x
    {
        MicrojointForm frm;
        EntityToolPath tp;
	    
        public MicrojointEvent(string Caption, EntityToolPath tp) : base (Caption)
        {
            this.tp = tp;
        }

        protected override void Startup()
        {
            frm = new MicrojointForm(tp);
            frm.FormClosed += new FormClosedEventHandler(Frm_FormClosed);
            frm.Owner = BevAPI.MainForm;
            frm.Show();
        }

        void Frm_FormClosed(object sender, FormClosedEventArgs e)
        {
            End();
        }
    }
}
