/*
 * Runs a measure-point command as an event that opens a non-blocking DataPointsForm, owned by the
 * main window, and ends the event only when that form closes. Two static entry points set the
 * current command, then build and run the event. One passes no tool path with the flag set. The
 * other passes an existing tool path with the flag cleared.
 */
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Geometry;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace Cam2d2.Bev5xV2
{
    public class MeasurePointEvent : Event3d5x
    {
        EntityToolPath tp;
        bool newmp;

        public MeasurePointEvent(string Caption, EntityToolPath t, bool newmp) : base(Caption)
        {
            tp = t;
            this.newmp = newmp;
        }

        protected override void Startup()
        {
            DataPointsForm frm = new DataPointsForm(tp);
            frm.FormClosed += new FormClosedEventHandler(Frm_FormClosed);
            frm.Owner = BevAPI.MainForm;
            frm.Show();
        }

        /// <summary>
        /// Ending the event is tied to the form closing, so the command stays active for as long as
        /// the form is open.
        /// </summary>
        void Frm_FormClosed(object sender, FormClosedEventArgs e)
        {
            End();
        }

        [Command("DataPoints")]
        public static void MeasurePointCommand()
        {
            BevAPI.SetCommand(LTF.Measure);
            MeasurePointEvent cmd = new MeasurePointEvent("DataPoints", null, true);
            cmd.Run();
        }

        public static void EditMeasurePoint(EntityToolPath t)
        {
            BevAPI.SetCommand(LTF.Measure);
            MeasurePointEvent cmd = new MeasurePointEvent("DataPoints", t, false);
            cmd.Run();
        }
    }
}
