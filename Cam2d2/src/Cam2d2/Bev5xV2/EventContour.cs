/*
 * Runs the Curves command as a modeless ContourForm session and can chain into the toolpath
 * command. On startup the event shows contours, hides rapids, records the main form's transparency
 * and surface visibility, forces surfaces on and opens the form, which also draws the overlay.
 * Closing the form copies its OpenToolpath choice and ends the event, after which Contours calls
 * CommandToolpath.ToolPath if that flag is set. Cleanup makes contours, toolpaths and rapids
 * visible again and sets surfaces back to their recorded state.
 */
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using DALVEREX;
using DALVEREX.DORROTRA;
using Turtle;
using System.Windows.Forms;
using DrawSceneParams = devDept.Eyeshot.DrawSceneParams;

namespace Cam2d2.Bev5xV2
{
    class CommandContours
    {
        [Command("Curves")]
        public static void Contours()
        {
            BevAPI.SetCommand(LTF.Curves);
            EventContour evt = new EventContour(string.Empty);
            evt.Run();
            if (evt.OpenToolpath)
            {
                CommandToolpath.ToolPath();
            }
        }
    }

    class EventContour : Event3d5x
    {
        ContourForm frm;
        bool istransparent;
        /// <summary>
        /// This defaults to true, but Startup overwrites it with the main form's current state.
        /// </summary>
        bool surfacesvisible = true;
        public bool OpenToolpath;

        public EventContour(string Caption)
            : base(Caption)
        {
        }

        protected override void Startup()
        {
            BevAPI.ShowContours(true);
            BevAPI.ShowRapids(false);
            istransparent = BevAPI.MainForm.IsTransparent;
            surfacesvisible = BevAPI.MainForm.IsVisibleSurfaces;
            BevAPI.ShowSurfaces(true);
            frm = new ContourForm();
            frm.Owner = BevAPI.MainForm;
            frm.FormClosed += new FormClosedEventHandler(frm_FormClosed);
            frm.Show();
        }
        public override void OnCancel()
        {
            if (frm != null) frm.Close();
            base.OnCancel();
        }


        public override void DrawOverlay(DrawSceneParams myParams)
        {
            // This assumes Startup has already created frm.
            frm.DrawOverlay(myParams);
            base.DrawOverlay(myParams);
        }
        public override void Cleanup()
        {
            BevAPI.ShowContours(true);
            BevAPI.ShowToolpaths(true);
            BevAPI.ShowRapids(true);
            BevAPI.ShowSurfaces(surfacesvisible);
        }
        void frm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The choice is copied before End so Contours can read it from the event after Run
            // returns.
            OpenToolpath = frm.OpenToolpath;
            End();
        }
    }
}
