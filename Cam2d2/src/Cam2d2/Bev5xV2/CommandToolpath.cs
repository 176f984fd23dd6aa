/*
 * Runs the toolpath command: it replaces the toolpaths, opens the toolpath form as a modeless
 * child of the main window and keeps the event alive until the form closes. On close the form's
 * OpenCurves choice is copied into the event, toolpaths are shown and the event ends. After Run
 * returns, ToolPath reads that flag and, when it is set, chains straight into the contours
 * command.
 */
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using ad;

namespace Cam2d2.Bev5xV2
{

    internal class CommandToolpath
    {
        [Command("ToolPath")]
        public static void ToolPath()
        {
            BevAPI.SetCommand(LTF.Toolpath);
            BevAPI.ReplaceToolpaths();
            EventToolpath evt = new EventToolpath(ajm.dkb());
            evt.Run();
            // OpenCurves is set only in frm_FormClosed, so this reads the choice made when the
            // form closed.
            if (evt.OpenCurves)
                CommandContours.Contours();
        }
    }

    class EventToolpath : Event3d5x
    {
        ToolpathForm frm;
        public bool OpenCurves;

        public EventToolpath(string Caption) : base(Caption) { }

        protected override void Startup()
        {
            frm = new ToolpathForm();
            frm.Owner = BevAPI.MainForm;
            frm.FormClosed += frm_FormClosed;
            frm.Show();
        }
        /// <summary>
        /// Closing the form raises FormClosed, which copies OpenCurves, shows toolpaths and calls
        /// End, all before base.OnCancel runs.
        /// </summary>
        public override void OnCancel()
        {
            if (frm != null)
                    frm.Close();
            base.OnCancel();
        }
        public override void Cleanup()
        {
        }

        void frm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Copied before End so ToolPath can still read the choice after Run returns.
            OpenCurves = frm.OpenCurves;
            BevAPI.ShowToolpaths(true);
            End();
        }
    }
}
