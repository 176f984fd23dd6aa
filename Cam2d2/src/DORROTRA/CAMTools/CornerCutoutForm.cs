using System;
using System.Windows.Forms;
using DALVEREX.DORROTRA;

namespace DORROTRA.CAMTools
{
    /// <summary>
    /// The corner cutout dialog: one of four relief shapes (CommandCornerCutout's modes 0-3) and
    /// the radius in use; the radius button closes it asking the command for a new radius.
    /// </summary>
    public class CornerCutoutForm : Form
    {
        /// <summary>
        /// The chosen shape carries over to the next time the dialog opens.
        /// </summary>
        private static int lastmode;

        private readonly RadioButton[] modes = new RadioButton[4];
        private bool fixedrad;

        private CornerCutoutForm(double radius)
        {
            Text = LTF.CornerCutout;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(260, 190);
            for (int i = 0; i < 4; i++)
            {
                modes[i] = new RadioButton { Text = (i + 1).ToString(), Left = 12, Top = 12 + i * 26, Width = 100, Checked = i == lastmode };
                Controls.Add(modes[i]);
            }
            var radbtn = new Button { Text = LTF.Radius + " " + radius.ToString("0.###"), Left = 130, Top = 12, Width = 118 };
            radbtn.Click += (s, e) => { fixedrad = true; DialogResult = DialogResult.OK; };
            var ok = new Button { Text = LTF.OK, Left = 92, Top = 152, Width = 75, DialogResult = DialogResult.OK };
            var cancel = new Button { Text = LTF.Cancel, Left = 173, Top = 152, Width = 75, DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { radbtn, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// False when cancelled. The radius is shown, not edited here.
        /// </summary>
        public static bool Apply(out int mode, ref double radius, out bool fixedrad)
        {
            using (var form = new CornerCutoutForm(radius))
            {
                bool ok = form.ShowDialog() == DialogResult.OK;
                mode = Array.FindIndex(form.modes, m => m.Checked);
                fixedrad = form.fixedrad;
                if (ok)
                    lastmode = mode;
                return ok;
            }
        }
    }
}
