/*
 * A dialog that lists part ids with their names, shows a preview of the selected part and returns
 * the id the user confirms. The ids and names are parallel lists, so names needs at least as many
 * entries as ids. The preview comes from the MySQL store when enabled, otherwise from the part's
 * Part file or its ActiveCad file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace DALVEREX.DORROTRA.Organizer {
    public class RegisterReplaceForm : Form {
        private IContainer components;
        private ListView listView1;
        private ColumnHeader columnHeader9;
        private ColumnHeader columnHeader10;
        private PictureBox pictureBox1;
        private Button button1;
        private Button button2;
        /// <summary>
        /// Stays -1 unless OK is clicked while a row is selected. RegisterReplacePart also returns
        /// -1 when the dialog is cancelled.
        /// </summary>
        public int selid = -1;

        public RegisterReplaceForm(List<int> ids, List<String> names) {
            InitializeComponent();
            Translator.TranslateForm(this, true);
            for (int i = 0; i < ids.Count; i++) {
                List<String> items = new List<string>();
                items.Add(ids[i].ToString());
                items.Add(names[i]);
                listView1.Items.Add(new ListViewItem(items.ToArray()));
            }
        }

        public static int RegisterReplacePart(List<int> ids, List<String> names) {
            using (RegisterReplaceForm form = new RegisterReplaceForm(ids, names)) {
                if (DialogResult.OK == form.ShowDialog())
                    return form.selid;
                else
                    return -1;
            }
        }


        /// <summary>
        /// Clears the picture box first, so a row with no preview shows blank. The sources are
        /// tried in order: the MySQL preview, the Part file, then the ActiveCad file.
        /// </summary>
        private void SetImage() {
            pictureBox1.Image = null;
            Graphics g = pictureBox1.CreateGraphics();
            g.Clear(SystemColors.ButtonFace);
            g.Dispose();

            if (listView1.SelectedItems.Count <= 0)
                return;

            int id = int.Parse(listView1.SelectedItems[0].Text, NumberStyles.Integer, CultureInfo.InvariantCulture);

            if (CoreAPI.SystemVariables.OrganizerUseMySQL) {
                Image img = OrganizerForm.GetSQLPartPreview(id);
                if (img != null) {
                    // GetThumbnailImage at the source's own size gives a separate image of the
                    // same dimensions.
                    pictureBox1.Image = img.GetThumbnailImage(img.Width, img.Height, null, IntPtr.Zero);
                    return;
                }
            }

            String filename = CoreAPI.PathShared + FilePaths.OrganizerFiles + id.ToString() + Strings.Part;
            String filenameACD = CoreAPI.PathShared + FilePaths.OrganizerFiles + id.ToString() + Strings.ActiveCad;
            if (File.Exists(filename)) {
                // A locked Part file is unlocked to read its preview and locked again afterwards,
                // so its lock state is the same as before.
                bool was_locked = FileLocker.IsFileLocked(filename);
                if (was_locked)
                    FileLocker.UnlockFile(filename);
                FileReaderDIG reader = new FileReaderDIG();
                String version = Strings.NoValue;
                Image img = reader.GetPreviewImage(filename, ref version);
                if (img != null) {
                    pictureBox1.Image = img.GetThumbnailImage(img.Width, img.Height, null, IntPtr.Zero);
                }
                if (was_locked)
                    FileLocker.LockFile(filename);
            } else if (File.Exists(filenameACD)) {
                pictureBox1.Image = GetACDPreviewImage(filenameACD);
            }
        }

        /// <summary>
        /// Reads the 32-bit value at byte 11 as the position of the preview block. At that
        /// position, another 32-bit value gives the length, and that many bytes are decoded as an
        /// image. A position of zero or less, a decode that is not a Bitmap, or any exception gives
        /// null.
        /// </summary>
        private Image GetACDPreviewImage(String filename) {
            FileStream fs = null;
            MemoryStream ms = null;
            try {
                fs = File.OpenRead(filename);
                BinaryReader br = new BinaryReader(fs);
                fs.Seek(11, SeekOrigin.Begin);
                int filepos = br.ReadInt32();
                if (filepos <= 0) {
                    br.Close();
                    return null;
                }
                fs.Seek(filepos, SeekOrigin.Begin);
                int sstart = br.ReadInt32();
                ms = new MemoryStream(br.ReadBytes(sstart));
                Bitmap img = null;
                using (Image src = Image.FromStream(ms)) {
                    if (src is Bitmap)
                        img = new Bitmap(src);
                }
                ms.Dispose();
                fs.Close();
                return img;
            } catch (Exception) {
                try {
                    if (ms != null)
                        ms.Close();
                    if (fs != null)
                        fs.Close();
                } catch (Exception) { }
                return null;
            }
        }

        private void listView1_SelectedIndexChanged(object sender, EventArgs e) {
            SetImage();
        }

        private void button1_Click(object sender, EventArgs e) {
            selid = -1;
            if (listView1.SelectedItems.Count <= 0)
                return;

            // The id is parsed back from the text that the constructor wrote in the first column.
            selid = int.Parse(listView1.SelectedItems[0].Text, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        private void RegisterReplaceForm_Shown(object sender, EventArgs e) {
            // Selecting the first row when the form is shown raises SelectedIndexChanged, so a
            // preview appears at once.
            listView1.Items[0].Selected = true;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            listView1 = new ListView();
            columnHeader9 = new ColumnHeader();
            columnHeader10 = new ColumnHeader();
            pictureBox1 = new PictureBox();
            button1 = new Button();
            button2 = new Button();
            ((ISupportInitialize)pictureBox1).BeginInit();
            SuspendLayout();

            listView1.Columns.AddRange(new ColumnHeader[] { columnHeader9, columnHeader10 });
            listView1.FullRowSelect = true;
            listView1.GridLines = true;
            listView1.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            listView1.HideSelection = false;
            listView1.Location = new Point(12, 12);
            listView1.MultiSelect = false;
            listView1.Name = "listView1";
            listView1.Size = new Size(269, 146);
            listView1.TabIndex = 4;
            listView1.UseCompatibleStateImageBehavior = false;
            listView1.View = View.Details;
            listView1.SelectedIndexChanged += new EventHandler(listView1_SelectedIndexChanged);

            columnHeader9.Text = Strings.Id;

            columnHeader10.Text = LTF.Data;
            columnHeader10.Width = 200;

            pictureBox1.BorderStyle = BorderStyle.Fixed3D;
            pictureBox1.Location = new Point(287, 12);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size(186, 146);
            pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBox1.TabIndex = 3;
            pictureBox1.TabStop = false;

            button1.DialogResult = DialogResult.OK;
            button1.Location = new Point(163, 164);
            button1.Name = "button1";
            button1.Size = new Size(75, 23);
            button1.TabIndex = 5;
            button1.Text = Strings.OK;
            button1.UseVisualStyleBackColor = true;
            button1.Click += new EventHandler(button1_Click);

            button2.DialogResult = DialogResult.Cancel;
            button2.Location = new Point(245, 164);
            button2.Name = "button2";
            button2.Size = new Size(75, 23);
            button2.TabIndex = 6;
            button2.Text = Strings.Cancel;
            button2.UseVisualStyleBackColor = true;

            AcceptButton = button1;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = button2;
            ClientSize = new Size(482, 195);
            Controls.Add(button2);
            Controls.Add(button1);
            Controls.Add(listView1);
            Controls.Add(pictureBox1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "RegisterReplaceForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.RegisterReplaceTitle;
            Shown += new EventHandler(RegisterReplaceForm_Shown);
            ((ISupportInitialize)pictureBox1).EndInit();
            ResumeLayout(false);
        }
    }
}
