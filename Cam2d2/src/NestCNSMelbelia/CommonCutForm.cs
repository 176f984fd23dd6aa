namespace NestCNSMelbelia
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// What common cut means, opened from the nest settings' Common cut entry (CommonCutEditor):
    /// two parts placed edge to edge, the edge they share cut once (drawn thick).
    /// </summary>
    public class CommonCutForm : Form
    {
        readonly Panel picture = new Panel();

        public CommonCutForm()
        {
            Text = "Common cut";
            ClientSize = new Size(320, 220);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            picture.SetBounds(10, 10, 300, 160);
            picture.BackColor = Color.White;
            picture.Paint += Picture_Paint;
            Controls.Add(picture);
            Button ok = new Button { Text = "OK", Left = 220, Top = 182, Width = 90, DialogResult = DialogResult.OK };
            Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = ok;
        }

        void Picture_Paint(object sender, PaintEventArgs e)
        {
            using (Pen part = new Pen(Color.Gray, 1))
            using (Pen cut = new Pen(Color.Red, 3))
            {
                e.Graphics.DrawRectangle(part, 40, 30, 110, 100);
                e.Graphics.DrawRectangle(part, 150, 30, 110, 100);
                e.Graphics.DrawLine(cut, 150, 30, 150, 130);
            }
        }
    }
}
