/*
 * Edits a LoadedApp in a modal dialog, working on a new object built from the caller's one so that
 * the caller's entry stays as it was until OK. Apply creates the form, whose constructor fills the
 * fields from that object. On OK, Apply writes the text boxes and the check box into it and hands
 * it back through the ref parameter. A picked image goes into the object as soon as it is chosen,
 * so Cancel drops it together with the other edits.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Edits a loaded application's entry: name, group, shown or not, and its image (from a file).
    /// </summary>
    public class EditAppForm : Form
    {
        LoadedApp app;
        TextBox NameBox;
        TextBox GroupBox;
        CheckBox UsedBox;
        PictureBox ImageBox;
        Button ImageBtn;
        Button OkBtn;
        Button CancelBtn;

        public EditAppForm(LoadedApp l)
        {
            InitializeComponent();
            // All edits go into the object built from l, never into l itself, so Cancel needs no
            // undo step.
            app = new LoadedApp(l);
            NameBox.Text = app.Name;
            GroupBox.Text = app.Group;
            UsedBox.Checked = app.Used;
            ImageBox.Image = app.Image;
        }

        /// <summary>
        /// True on OK, with l replaced by the edited copy.
        /// </summary>
        public static bool Apply(ref LoadedApp l)
        {
            using (EditAppForm f = new EditAppForm(l))
            {
                if (f.ShowDialog() != DialogResult.OK)
                    return false;
                f.app.Name = f.NameBox.Text;
                f.app.Group = f.GroupBox.Text;
                f.app.Used = f.UsedBox.Checked;
                // From here the caller's variable refers to the edited object; any other reference
                // to the old object still sees the old values.
                l = f.app;
                return true;
            }
        }

        void ImageBtn_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog d = new OpenFileDialog())
            {
                d.Filter = "Images|*.png;*.bmp;*.gif;*.jpg;*.ico";
                if (d.ShowDialog() != DialogResult.OK)
                    return;
                // Image.FromFile keeps the file locked while the image lives, so the loaded image
                // is copied into a new Bitmap and disposed at once, which releases the file.
                using (Image img = Image.FromFile(d.FileName))
                    app.Image = new Bitmap(img);
                ImageBox.Image = app.Image;
            }
        }

        void InitializeComponent()
        {
            NameBox = new TextBox();
            GroupBox = new TextBox();
            UsedBox = new CheckBox();
            ImageBox = new PictureBox();
            ImageBtn = new Button();
            OkBtn = new Button();
            CancelBtn = new Button();
            SuspendLayout();
            Label l1 = new Label();
            l1.Text = "Name";
            l1.SetBounds(8, 11, 60, 20);
            NameBox.SetBounds(72, 8, 220, 22);
            Label l2 = new Label();
            l2.Text = "Group";
            l2.SetBounds(8, 39, 60, 20);
            GroupBox.SetBounds(72, 36, 220, 22);
            UsedBox.Text = "Used";
            UsedBox.SetBounds(72, 64, 120, 22);
            ImageBox.SetBounds(72, 92, 32, 32);
            ImageBox.SizeMode = PictureBoxSizeMode.Zoom;
            ImageBox.BorderStyle = BorderStyle.FixedSingle;
            ImageBtn.Text = "Image...";
            ImageBtn.SetBounds(112, 96, 90, 26);
            ImageBtn.Click += ImageBtn_Click;
            OkBtn.Text = "OK";
            OkBtn.DialogResult = DialogResult.OK;
            OkBtn.SetBounds(106, 136, 90, 26);
            CancelBtn.Text = "Cancel";
            CancelBtn.DialogResult = DialogResult.Cancel;
            CancelBtn.SetBounds(202, 136, 90, 26);
            ClientSize = new Size(300, 170);
            Controls.AddRange(new Control[] { l1, NameBox, l2, GroupBox, UsedBox, ImageBox, ImageBtn, OkBtn, CancelBtn });
            AcceptButton = OkBtn;
            CancelButton = CancelBtn;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Application";
            ResumeLayout(false);
        }
    }
}
