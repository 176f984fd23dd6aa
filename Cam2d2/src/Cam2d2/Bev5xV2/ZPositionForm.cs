/*
 * Non-modal dialog that moves the whole model along Z. When shown, it reads the model extents into
 * a bottom and a top field and keeps the two linked by the model height. OK translates everything
 * by the entered top minus the original top, and the bottom button puts the bottom at Z = 0.
 * ZPositionEvent opens the dialog and ends when it closes.
 */
using DALVEREX.DORROTRA;
using System;
using System.Windows.Forms;

namespace Cam2d2.Bev5xV2
{
    public partial class ZPositionForm : NonModalForm, IHelpIDOverride
    {
        /// <summary>
        /// Set in ZPositionForm_Shown from the extents at that time; both are 0 until then.
        /// </summary>
        double  maxz, dz;
        public string HelpID
        {
            get { return "Help_ZPosition"; }
        }

        Extents3d bb = new Extents3d();
        public ZPositionForm()
        {
            InitializeComponent();
            Translator.TranslateForm(this, true);
        }

        private void ZPositionForm_Shown(object sender, EventArgs e)
        {
            bb = BevAPI.ModelExtents;
            uniEdit1.Value =  bb.MinPoint.Z;
            uniEdit2.Value = bb.MaxPoint.Z;
            maxz = bb.MaxPoint.Z;
            // With extents from Z 5 to 25, dz is 20, so entering a bottom of 0 makes the top 20.
            dz = bb.MaxPoint.Z - bb.MinPoint.Z;
        }

        private void uniEdit1_Validated(object sender, System.EventArgs e)
        {
            uniEdit2.Value =  uniEdit1.Value + dz;
        }

        private void uniEdit2_Validated(object sender, System.EventArgs e)
        {
            uniEdit1.Value = uniEdit2.Value - dz;
        }

        private void button2_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        private void button1_Click(object sender, System.EventArgs e)
        {
            ApplyZPos();
            Close();
        }

        private void ApplyZPos()
        {
            // Only the top field is read; a bottom edit takes effect through uniEdit1_Validated
            // updating the top. With maxz 25 and a top of 30, the model moves +5.
            BevAPI.TranslateAll(new devDept.Geometry.Vector3D(0, 0, uniEdit2.Value - maxz));

        }

        private void button3_Click(object sender, EventArgs e)
        {
            // The move works out to dz - maxz, the negative of the old bottom: a bottom at 5 moves
            // by -5.
            uniEdit1.Value = 0;
            uniEdit2.Value = dz;
            ApplyZPos();
            Close();
        }
    }


    public class ZPositionEvent : Event3d5x
    {
        public ZPositionEvent(string Caption) : base(Caption) { }

        protected override void Startup()
        {
            var frm = new ZPositionForm() { Owner = BevAPI.MainForm };
            // End runs on every close, whether through OK, Cancel or the bottom button, so the
            // command finishes only when the dialog goes away.
            frm.FormClosed += Frm_FormClosed; ;
            frm.Show();
        }

        private void Frm_FormClosed(object sender, FormClosedEventArgs e)
        {
            End();
        }

        /// <summary>
        /// Sets the current command name and then runs the event, whose Startup shows the dialog
        /// owned by the main form.
        /// </summary>
        [Command("zposition")]
        public static void ZPositionCommand()
        {
            BevAPI.SetCommand(LTF.ZPosition);
            var cmd = new ZPositionEvent(LTF.ZPosition);
            cmd.Run();
        }
    }
}
