/*
 * Shows a fixed-size dialog with the current drawing's file name and an entity count passed in by
 * the caller.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DALVEREX.DORROTRA.Forms
{
    /// <summary>
    /// The status of the current drawing: its file and the number of its entities.
    /// </summary>
    public class StatusForm : Form
    {
        public StatusForm(int entitycount)
        {
            Text = LTF.Status;
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new Size(360, 110);
            Drawing drw = CoreAPI.CurrentDrawing;
            Label info = new Label
            {
                Location = new Point(10, 10),
                Size = new Size(340, 60),
                Text = (drw != null ? drw.FileName : "") + "\n" + entitycount.ToString()
            };
            Controls.Add(info);
            Button ok = new Button { Text = LTF.OK, DialogResult = DialogResult.OK, Location = new Point(275, 78), Width = 75 };
            Controls.Add(ok);
            AcceptButton = ok;
            // OK is both accept and cancel button, so Enter and Escape both close the form with
            // OK.
            CancelButton = ok;
        }
    }
}
