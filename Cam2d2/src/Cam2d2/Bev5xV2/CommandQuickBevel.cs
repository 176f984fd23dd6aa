/*
 * Runs the QuickBevel command: it loads the material and machine defaults, records the command,
 * and starts an event that shows the non-modal bevel form. The event and the form end together,
 * because cancelling closes the form and closing the form ends the event.
 */
using DALVEREX.DORROTRA;

namespace Cam2d2.Bev5xV2
{
    class CommandQuickBevel
    {
        [Command("QuickBevel")]
        public static void QuickBevel()
        {
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            BevAPI.SetCommand(LTF.QuickBevel);
            EventQuickBevel e = new EventQuickBevel("Quick Bevel");
            e.Run();


        }

    }

    class EventQuickBevel : Event3d5x
    {
        QuickBevelForm frm;
        public EventQuickBevel(string Caption) : base(Caption)
        {}

        protected override void Startup()
        {
            frm = new QuickBevelForm();            
            frm.Owner =BevAPI.MainForm;
            frm.FormClosed += frm_FormClosed;
            frm.Show();
        }

        public override void OnCancel()
        {
            // frm is only set once Startup runs, so a cancel before then skips straight to the
            // base handler.
            if (frm!=null)
                frm.Close();
            base.OnCancel();
        }
        public override void Cleanup()
        {
        }
        /// <summary>
        /// Ends the event however the form is closed, whether by its Close button, by the window
        /// frame or by OnCancel.
        /// </summary>
        void frm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            End();
        }
    }
}
