/*
 * Shows a dialog of stored sheets with thumbnails, kept in one shared drawing file. The caller can
 * add its own sheets, remove entries and pick sheets to return. Loading reads every EntitySheet
 * from the file. dict links each list item to its sheet. needsave marks edits, and SaveSheets
 * rewrites the whole file from dict only when needsave is set.
 */
using Cam2d2;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;


namespace NestTELDARAMelbelia
{
    public class SheetStorageForm : Form
    {
        List<EntitySheet> newsheets;
        /// <summary>
        /// This list is filled only when the user confirms a selection.
        /// </summary>
        public List<EntitySheet> SelectedSheets = new List<EntitySheet>();
        Dictionary<ListViewItem, EntitySheet> dict = new Dictionary<ListViewItem, EntitySheet>();
        bool needsave;

        private IContainer components;
        private Panel panel1;
        private ListView listView1;
        private ImageList imageList1;
        private Button button2;
        private Button button1;
        private Button button3;
        private Button button17;
        private Button button4;


        public SheetStorageForm(List<EntitySheet> sheets)
        {
            InitializeComponent();
            Translator.TranslateControl(this);
            newsheets = sheets;
        }

        /// <summary>
        /// Returns the chosen sheets on OK, otherwise null.
        /// </summary>
        public static List<EntitySheet> Apply(List<EntitySheet> sheets)
        {
            using (var f = new SheetStorageForm(sheets))
            {
                if (f.ShowDialog() == DialogResult.OK)
                {
                    return f.SelectedSheets;
                }
            }
            return null;
        }

        private void SheetStorageForm_Load(object sender, EventArgs e)
        {
            string filename = CoreAPI.PathShared + SOptions.Sheets;
            List<EntitySheet> sheets = new List<EntitySheet>();
            if (CoreAPI.FileExists(filename, 2000))
            {
                CoreAPI.TraverseEntities(filename, (LinkListNode<Entity> ent) =>
                {
                    if (ent.Data is EntitySheet)
                    {
                        sheets.Add((EntitySheet)ent.Data);
                    }
                });
            }

            button17.Enabled = newsheets.Count > 0;

            foreach (EntitySheet s in sheets)
            {
                AddSheet(s);
            }

            if (listView1.Items.Count > 0)
            {
                listView1.Items[0].Selected = true;
            }
        }

        /// <summary>
        /// The thumbnail is stored under the sheet name, and the item uses that name as its image
        /// key.
        /// </summary>
        private void AddSheet(EntitySheet s)
        {
            Image img = ReportImage(s, 100);
            imageList1.Images.Add(s.Name, img);

            ListViewItem it = listView1.Items.Add(s.Name, s.Name);
            dict[it] = s;
        }
        public static Image ReportImage(Entity ent, int imgsize)
        {
            List<Entity> ents = new List<Entity>();
            ents.Add(ent);
            var id = new ImageDumper2();
            var img = id.CreateImage(ents, imgsize, imgsize, 3, Color.White, true, true);
            return img;
        }

        /// <summary>
        /// Does nothing when nothing is selected. Otherwise it saves pending edits before returning
        /// the selection with OK.
        /// </summary>
        void SelectAndClose()
        {
            if (listView1.SelectedItems.Count < 1)
            {
                return;
            }

            SaveSheets();

            foreach (ListViewItem it in listView1.SelectedItems)
            {
                SelectedSheets.Add(dict[it]);
            }

            DialogResult = DialogResult.OK;
        }

        private void SaveSheets()
        {
            if (!needsave)
            {
                return;
            }

            var filename = CoreAPI.PathShared + SOptions.Sheets;
            // Makes sure the CodeSheets folder under the shared path exists before writing.
            if (!Directory.Exists(CoreAPI.PathShared + SOptions.CodeSheets))
            {
                Directory.CreateDirectory(CoreAPI.PathShared + SOptions.CodeSheets);
            }
            var drw = new Drawing();
            foreach (var pair in dict)
            {
                var sh = pair.Value;
                // Block is cleared on each sheet before it is added to the new drawing that gets
                // written.
                sh.Block = null;
                CoreAPI.AddEntity(drw, sh);
            }
            var drw_writer = new FileWriterDIG();
            // FileMode.Create replaces any existing file, so the file ends up holding exactly the
            // sheets still in dict.
            FileStream fs = new FileStream(filename, FileMode.Create);
            drw_writer.WriteStream(fs, drw, drw.ModelSpace.Data, null);
            fs.Close();
        }

        private void listView1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            SelectAndClose();
        }

        /// <summary>
        /// Keeps edits and then closes as cancel. button2 closes as cancel without saving.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            SaveSheets();
            DialogResult = DialogResult.Cancel;
        }

        private void button3_Click(object sender, EventArgs e)
        {
            // The selection is copied first because removing items changes SelectedItems while it
            // is being enumerated.
            List<ListViewItem> remove = new List<ListViewItem>();
            foreach (ListViewItem it in listView1.SelectedItems)
            {
                remove.Add(it);
            }
            foreach (ListViewItem it in remove)
            {
                needsave = true;
                dict.Remove(it);
                listView1.Items.Remove(it);
            }
            if (listView1.Items.Count > 0)
            {
                listView1.Items[0].Selected = true;
            }
        }

        /// <summary>
        /// The sheets passed in can be added only once, because the button disables itself.
        /// </summary>
        private void button17_Click(object sender, EventArgs e)
        {
            foreach (EntitySheet s in newsheets)
            {
                AddSheet(s);
            }
            button17.Enabled = false;

            if (newsheets.Count > 0)
                needsave = true;

            if (listView1.Items.Count > 0)
            {
                listView1.Items[0].Selected = true;
            }
        }

        private void button4_Click(object sender, EventArgs e)
        {
            SelectAndClose();
        }

        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            button4.Enabled = listView1.SelectedItems.Count > 0;

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SheetStorageForm));
            this.panel1 = new System.Windows.Forms.Panel();
            this.button4 = new System.Windows.Forms.Button();
            this.button17 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.listView1 = new System.Windows.Forms.ListView();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.button4);
            this.panel1.Controls.Add(this.button17);
            this.panel1.Controls.Add(this.button3);
            this.panel1.Controls.Add(this.button2);
            this.panel1.Controls.Add(this.button1);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // button4
            // 
            resources.ApplyResources(this.button4, "button4");
            this.button4.Name = "button4";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // button17
            // 
            this.button17.Image = global::DALVEREX.DORROTRA.StdBtnIcons.Add;
            resources.ApplyResources(this.button17, "button17");
            this.button17.Name = "button17";
            this.button17.UseVisualStyleBackColor = true;
            this.button17.Click += new System.EventHandler(this.button17_Click);
            // 
            // button3
            // 
            this.button3.Image = global::DALVEREX.DORROTRA.StdBtnIcons.Remove;
            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // button2
            // 
            resources.ApplyResources(this.button2, "button2");
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // listView1
            // 
            resources.ApplyResources(this.listView1, "listView1");
            this.listView1.HideSelection = false;
            this.listView1.LargeImageList = this.imageList1;
            this.listView1.Name = "listView1";
            this.listView1.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
            this.listView1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listView1_MouseDoubleClick);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "dummy.psn");
            // 
            // SheetStorageForm
            // 
            this.AcceptButton = this.button4;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.panel1);
            this.MinimizeBox = false;
            this.Name = "SheetStorageForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.SheetStorageForm_Load);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
