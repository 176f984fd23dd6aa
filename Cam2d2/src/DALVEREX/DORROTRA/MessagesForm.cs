/*
 * Lists the text of each pending news message in a list box and lets the user toggle
 * CoreAPI.SystemVariables.CheckForMessages. Apply shows the form modally and writes the checkbox
 * back only on OK.
 */
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// The news messages waiting for the info panel (CoreAPI.NewsMessages), and whether the
    /// program looks for messages.
    /// </summary>
    public class MessagesForm : Form
    {
        ListBox listBox1;
        CheckBox CheckForMessages;
        Button OkButton;

        public MessagesForm()
        {
            // Must run first: the fields are created there and are null before it.
            InitializeComponent();
            foreach (Pair<string, bool> m in CoreAPI.NewsMessages)
                listBox1.Items.Add(m.First);
            CheckForMessages.Checked = CoreAPI.SystemVariables.CheckForMessages;
        }

        public static void Apply()
        {
            using (MessagesForm f = new MessagesForm())
            {
                if (f.ShowDialog() == DialogResult.OK)
                    CoreAPI.SystemVariables.CheckForMessages = f.CheckForMessages.Checked;
            }
        }

        void InitializeComponent()
        {
            listBox1 = new ListBox();
            CheckForMessages = new CheckBox();
            OkButton = new Button();
            SuspendLayout();
            listBox1.SetBounds(8, 8, 460, 260);
            listBox1.HorizontalScrollbar = true;
            CheckForMessages.Text = "Check for messages";
            CheckForMessages.SetBounds(8, 276, 300, 22);
            OkButton.Text = "OK";
            OkButton.SetBounds(378, 274, 90, 26);
            OkButton.DialogResult = DialogResult.OK;
            ClientSize = new Size(476, 308);
            Controls.Add(listBox1);
            Controls.Add(CheckForMessages);
            Controls.Add(OkButton);
            AcceptButton = OkButton;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Messages";
            ResumeLayout(false);
        }
    }
}
