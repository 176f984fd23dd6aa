using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Xml.Serialization;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using DALVEREX.DORROTRA;

namespace DORROTRA.ParamShape
{
    /// <summary>
    /// Modal dialog that edits one parametric shape. The caller reads Action, MultiInsert and Shape
    /// after it closes; Shape may be replaced by the saved defaults for its type.
    /// </summary>
    public class EditShapeForm : Form
    {

        public ParametricShape Shape;
        public EditShapeAction Action;
        string partname, imagefile, category;
        /// <summary>
        /// Static so the checkbox choices carry over to the next dialog opened in the same session.
        /// </summary>
        public static bool ReturnWhenDone;
        public static bool SpecifyAngle;

        private System.ComponentModel.IContainer components;
        private TabbedPropertyGrid propertyGrid1;
        private System.Windows.Forms.Button OkBtn;
        private System.Windows.Forms.Button CancelBtn;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem createImageToolStripMenuItem;
        internal System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.CheckBox checkBox2;

        public bool MultiInsert = true;

        public EditShapeForm(ParametricShape editshape, string category, string partname, string imagefile)
        {
            InitializeComponent();

            DALVEREX.DORROTRA.Translator.TranslateForm(this);

            propertyGrid1.SetParent(this);

            // The grid points at the form only until Load selects Shape; LoadParameters may select
            // the saved shape before then.
            propertyGrid1.SelectedObject = this;
            Shape = editshape;
            // DropDead stays the result unless a button or the menu item sets another action, so
            // closing the window by other means inserts nothing.
            Action = EditShapeAction.DropDead;
            this.category = category;
            this.partname = partname;
            this.imagefile = imagefile;
            this.Text = partname;
            // Runs after category and partname are set, because ParameterFile is built from them.
            LoadParameters();

            // Shapes that cannot rotate get the angle option cleared and disabled, whatever was
            // chosen last time.
            if (editshape.CanRotate)
            {
                checkBox1.Checked = SpecifyAngle;
                checkBox1.Enabled = true;
            }
            else
            {
                checkBox1.Checked = false;
                checkBox1.Enabled = false;
            }


            checkBox2.Checked = ReturnWhenDone;


        }


        private void EditShapeForm_Load(object sender, EventArgs e)
        {
            propertyGrid1.SelectedObject = Shape;
        }

        private void createImageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Does not save the parameters, unlike the insert buttons.
            Action = EditShapeAction.CreateImage;
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        private void OkBtn_Click(object sender, EventArgs e)
        {
            SaveParameters();
            Action = EditShapeAction.Insert;
            // OK inserts once; button1 sets MultiInsert true to insert several.
            MultiInsert = false;
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        private void CancelBtn_Click(object sender, EventArgs e)
        {
            Action = EditShapeAction.DropDead;
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            SaveParameters();
            Action = EditShapeAction.Insert;
            MultiInsert = true;
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        /// <summary>
        /// One defaults file per category and part name, for example "SPECIAL_002.xml" inside the
        /// parameter directory.
        /// </summary>
        string ParameterFile => ModuleBoot.ShapeParameterDirectory + this.category + "_" + partname + ".xml";

        /// <summary>
        /// Writes the current parameters as the defaults for this shape type. Any failure is shown
        /// to the user and the dialog still closes with its result.
        /// </summary>
        void SaveParameters()
        {
            if (Shape != null)
                try
                {
                    XmlSerializer xs = new XmlSerializer(Shape.GetType());
                    StreamWriter wr = File.CreateText(ParameterFile);
                    xs.Serialize(wr, Shape);
                    wr.Close();
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                }
        }

        private void EditShapeForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Releases the thumbnail so that Activated loads it again if the form is shown later.
            pictureBox1.Image = null;
            if (Shape != null)
            {
                // The choices are kept only when a shape was being edited.
                ReturnWhenDone = checkBox2.Checked;
                SpecifyAngle = checkBox1.Checked;

            }
        }

        /// <summary>
        /// Replaces Shape with the saved defaults when a file exists. If the file does not hold a
        /// ParametricShape or cannot be read, the current Shape is kept.
        /// </summary>
        void LoadParameters()
        {
            if (Shape != null)
            {
                if (File.Exists(ParameterFile))
                {
                    ParametricShape loaded;
                    try
                    {
                        XmlSerializer xs = new XmlSerializer(Shape.GetType());
                        using (StreamReader wr = File.OpenText(ParameterFile))
                        {
                            loaded = xs.Deserialize(wr) as ParametricShape;
                        }
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    if (loaded == null)
                        return;
                    this.Shape = loaded;
                    propertyGrid1.SelectedObject = this.Shape;
                }
            }
        }

        /// <summary>
        /// Resets the defaults: writes a freshly constructed shape of the same type over the file
        /// and then loads it back, so the grid shows the constructor values.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            if (this.Shape != null)
            {
                Type t = this.Shape.GetType();
                ParametricShape obj = System.Activator.CreateInstance(t) as ParametricShape;
                XmlSerializer xs = new XmlSerializer(t);

                StreamWriter wr = File.CreateText(ParameterFile);
                xs.Serialize(wr, obj);
                wr.Close();

                LoadParameters();
            }
        }

        private void EditShapeForm_VisibleChanged(object sender, EventArgs e)
        {
            

        }

        private void EditShapeForm_Activated(object sender, EventArgs e)
        {
            // Activated fires each time the form gets focus, so the image is only loaded while
            // none is shown. A missing or unreadable image leaves the box empty.
            if (pictureBox1.Image == null)
            {
                try
                {
                    var path = ModuleBoot.ShapeImageDirectory + this.imagefile;
                    if (File.Exists(path))
                        pictureBox1.Image = Image.FromFile(path);
                }
                catch (Exception)
                {

                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditShapeForm));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.createImageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.OkBtn = new System.Windows.Forms.Button();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.propertyGrid1 = new TabbedPropertyGrid();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox1.ContextMenuStrip = this.contextMenuStrip1;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.createImageToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            // 
            // createImageToolStripMenuItem
            // 
            this.createImageToolStripMenuItem.Name = "createImageToolStripMenuItem";
            resources.ApplyResources(this.createImageToolStripMenuItem, "createImageToolStripMenuItem");
            this.createImageToolStripMenuItem.Click += new System.EventHandler(this.createImageToolStripMenuItem_Click);
            // 
            // OkBtn
            // 
            resources.ApplyResources(this.OkBtn, "OkBtn");
            this.OkBtn.Name = "OkBtn";
            this.OkBtn.UseVisualStyleBackColor = true;
            this.OkBtn.Click += new System.EventHandler(this.OkBtn_Click);
            // 
            // CancelBtn
            // 
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.CancelBtn, "CancelBtn");
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.UseVisualStyleBackColor = true;
            this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
            // 
            // checkBox1
            // 
            resources.ApplyResources(this.checkBox1, "checkBox1");
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // checkBox2
            // 
            resources.ApplyResources(this.checkBox2, "checkBox2");
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.UseVisualStyleBackColor = true;
            // 
            // propertyGrid1
            // 
            this.propertyGrid1.Cursor = System.Windows.Forms.Cursors.Arrow;
            resources.ApplyResources(this.propertyGrid1, "propertyGrid1");
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.PropertySort = System.Windows.Forms.PropertySort.Alphabetical;
            this.propertyGrid1.ToolbarVisible = false;
            // 
            // EditShapeForm
            // 
            this.AcceptButton = this.OkBtn;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CancelBtn;
            this.Controls.Add(this.checkBox2);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.propertyGrid1);
            this.Controls.Add(this.OkBtn);
            this.Controls.Add(this.CancelBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditShapeForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Activated += new System.EventHandler(this.EditShapeForm_Activated);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.EditShapeForm_FormClosed);
            this.Load += new System.EventHandler(this.EditShapeForm_Load);
            this.VisibleChanged += new System.EventHandler(this.EditShapeForm_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }


    /// <summary>
    /// PropertyGrid in which Tab moves to the next visible property while the mouse is over the
    /// grid.
    /// </summary>
    public class TabbedPropertyGrid : PropertyGrid
    {
        public TabbedPropertyGrid()
        {

        }

        public void SetParent(Form form)
        {
            if (form == null)
            {
                throw new ArgumentNullException("Parent form null");
            }

            // KeyPreview lets the form see Tab before focus navigation takes it.
            form.KeyPreview = true;
            form.KeyDown += new KeyEventHandler(this.Form_KeyDown);

        }

        private void Form_KeyDown(object sender, KeyEventArgs e)
        {
            // Tab keeps its normal focus behaviour when the cursor is outside the grid.
            if (!this.RectangleToScreen(this.ClientRectangle).Contains(Cursor.Position))
            {
                return;
            }

            if (e.KeyCode != Keys.Tab)
            {
                return;
            }

            e.Handled = true;
            e.SuppressKeyPress = true;

            var current = this.SelectedGridItem;

            if (current == null)
                return;

            var parent = current;
            while (parent.GridItemType != GridItemType.Root)
                parent = parent.Parent;

            List<GridItem> gridItems = new List<GridItem>();
            this.FindItems(parent, gridItems);

            int index = gridItems.IndexOf(current);

            index += 1;

            // After the last property the selection stays put rather than wrapping around.
            if (index >= gridItems.Count)
            {
                index = 0;
                return;
            }

            this.SelectedGridItem = gridItems[index];
        }

        /// <summary>
        /// Collects properties in display order, going into the children of expanded properties.
        /// Array elements are skipped.
        /// </summary>
        private void FindItems(GridItem item, List<GridItem> gridItems)
        {
            switch (item.GridItemType)
            {
                case GridItemType.Root:
                case GridItemType.Category:
                    foreach (GridItem i in item.GridItems)
                    {
                        FindItems(i, gridItems);
                    }
                    break;
                case GridItemType.Property:
                    gridItems.Add(item);
                    if (item.Expanded)
                    {
                        foreach (GridItem i in item.GridItems)
                        {
                            FindItems(i, gridItems);
                        }
                    }
                    break;
                case GridItemType.ArrayValue:
                    break;
            }
        }
    }

}
