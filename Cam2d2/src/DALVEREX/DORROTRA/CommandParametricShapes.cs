/*
 * Runs the parametric shapes command. On first use it loads the built-in shapes, plus the shapes
 * from each existing DLL path listed in a text file under CoreAPI.PathData. It then shows a shape
 * picker and an editor dialog. The picker form is kept in a static field, so its group list is
 * built once and reused across runs. From the editor the user either inserts the shape, picking a
 * position and optionally an angle with live previews from InputInsertShapePos and
 * InputShapeAngle, or saves a PNG of selected drawing entities. SelectShapeForm groups
 * CoreAPI.ParametricShapes by Group and can reload the DLL shapes after the DLL list is edited.
 */
using System;
using System.Collections.Generic;
using Turtle;
using DALVEREX.Genamo;
using System.Windows.Forms;
using System.IO;
using System.Drawing;


namespace DALVEREX.DORROTRA
{
    class CommandParametricShapes : IUserCommand
    {
        #region IUserCommand Members

        /// <summary>
        /// Reports the display name and id of the command; shortkey is left unchanged.
        /// </summary>
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.ParametricShapes;
            unique_id = ad.ajm.xjz();
        }

        /// <summary>
        /// Static so the same picker survives between executions; its firstshow flag then limits
        /// LoadParts to the first time the form is loaded.
        /// </summary>
        static SelectShapeForm spf = null;

        /// <summary>
        /// Places the shape generated from part's current parameters; with multi set it keeps
        /// asking for positions until the user cancels, adding one new copy per pass.
        /// </summary>
        public void InsertShape(ParamShape part, bool multi, bool specifyangle)
        {
            // This list is used only for the previews and is never transformed; an empty result
            // means there is nothing to place.
            List<Entity> ents = part.Generate();
            if (ents == null || ents.Count == 0)
                return;

            do
            {
                // Insert position input
                InputInsertShapePos spos = new InputInsertShapePos( new Point2d(0,0), ents, false );
                if (spos.Activate() != InputResult.OK)
                    break;

                Point2d pos = new Point2d(spos.SelectedPoint);
                double angle = 0;
                if (specifyangle)
                {
                    // Insert angle input
                    InputShapeAngle sa = new InputShapeAngle(pos, ents);
                    // OK takes the picked angle, Default keeps 0, and any other result abandons
                    // this insertion and all further ones.
                    InputResult res = sa.Activate();
                    if (res == InputResult.OK)
                        angle = sa.SelectedAngle;
                    else if (res == InputResult.Default)
                        angle = 0;
                    else
                        return;
                }
                // Rotates the generated shape about the origin by angle, then moves it to pos;
                // e.g. angle 0 and pos (10,5) just shift every point by (10,5).
                Matrix2d m = Matrix2d.CreateRotation(angle) * Matrix2d.CreateTranslation(pos.x, pos.y);
                // Generates fresh entities on each pass, because the ones added to the drawing are
                // transformed in place and must not be shared with the preview list or the next
                // copy.
                foreach (var e in part.Generate())
                {
                    e.Transform(m);
                    CoreAPI.AddEntity(CoreAPI.CurrentDrawing, e);
                }
                CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            } while (multi);
        }

        /// <summary>
        /// Loads shapes if none are loaded yet, lets the user pick one, then loops on the editor
        /// dialog until it asks to stop.
        /// </summary>
        public void Execute()
        {
            CoreAPI.GetDrawingOrExcept();
            CoreAPI.UnselectAll();
            // An empty shape list means nothing has been loaded yet.
            bool liststart = CoreAPI.ParametricShapes.Count > 0 ? false : true;

            if (liststart)
            {
                // load normal shapes
                CoreAPI.LoadParamParts();

                // load DLL shapes
                string luafilepaths = CoreAPI.PathData + ad.ajm.knb();
                // Creates the list file with default content when it is missing, so the read below
                // and the picker's button3 handler can rely on the file existing.
                if (!System.IO.File.Exists(luafilepaths))
                    System.IO.File.WriteAllText(luafilepaths, ad.ajm.dkb());

                var paths = System.IO.File.ReadAllLines(luafilepaths);
                // Listed paths that no longer exist are skipped without error.
                foreach (string path in paths)
                    if (System.IO.File.Exists(path))
                        CoreAPI.LoadDLLParamParts(path);
            }
            if (spf == null)
                spf = new SelectShapeForm();
            if (spf.ShowDialog() != DialogResult.OK)
                return;

            // The editor is kept across loop passes, so its parameter values persist between
            // insertions and image creations.
            using (EditParametricPartForm epf = new EditParametricPartForm(spf.SelectedShape))
            {
                do
                {
                    // The editor is shown again after each action; creating an image always
                    // returns to it, while inserting returns only when the static ReturnWhenDone
                    // flag is set.
                    epf.ShowDialog();

                    if (epf.Action == EditShapeAction.Insert)
                        InsertShape(spf.SelectedShape, epf.MultiInsert, EditParametricPartForm.SpecifyAngle);
                    else if (epf.Action == EditShapeAction.CreateImage)
                    {
                        // The image path is built from PathData and the shape's group and name,
                        // joined by the ad.ajm parts; the size matches the editor's picture box.
                        string fn = CoreAPI.PathData + ad.ajm.kmv() + 
                            spf.SelectedShape.Group + ad.ajm.efy() + spf.SelectedShape.Name + ad.ajm.jlz(); 
                        CreateImage( fn, epf.pictureBox1.ClientSize.Width, epf.pictureBox1.ClientSize.Height);
                    }
                    else
                        break;
                } while (epf.Action == EditShapeAction.CreateImage || EditParametricPartForm.ReturnWhenDone);
            }
        }

        /// <summary>
        /// Asks the user to select entities and saves them rendered as a PNG at filename; returns
        /// false on cancel or on any exception during selection, rendering or saving.
        /// </summary>
        bool CreateImage(string filename, int width, int height)
        {
            InputSelect sel = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.Reselect);

            try
            {
                // Select entites to add
                if (sel.Activate() != InputResult.OK)
                    return false;

                if (sel != null)
                {
                    if (sel.SelectedEntites.Count > 0)
                    {
                        // Unwraps the selected list nodes to the entities themselves for the image
                        // dumper.
                        List<Entity> ents = new List<Entity>();
                        foreach (var e in sel.SelectedEntites)
                            ents.Add(e.Data);

                        ImageDumper2 imd = new ImageDumper2();
                        Bitmap bmp = imd.CreateImage(ents, width, height, 2, Color.Transparent, true, true) as Bitmap;
                        // Deletes any previous image first so the save writes a fresh file.
                        if (System.IO.File.Exists(filename))
                            System.IO.File.Delete(filename);
                        bmp.Save(filename, System.Drawing.Imaging.ImageFormat.Png);
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        #endregion
    }

    // Class for inputing insert position of a part. It will rotate around the first inputed point if rotate is true.
    class InputInsertShapePos : InputPoint
    {
        List<Entity> ents;
        Point2d basept;
        bool Rotate;
        /// <summary>
        /// basept is the reference the tracking point is measured from; in rotate mode the shape is
        /// turned toward the cursor around basept instead of being moved.
        /// </summary>
        public InputInsertShapePos(Point2d basept, List<Entity> ents, bool rotate)
            : base(null, GetPointFlags.None, null)
        {
            this.ents = ents;
            this.basept = basept;
            this.Rotate = rotate;
        }

        protected override void OnPaintTempGraphics(XORDrawer s)
        {
            base.OnPaintTempGraphics(s);
            Point2d sp = s.TrackingPoint;
            Matrix2d m;
            // Rotate mode turns the shape by the angle from basept to the cursor and places it at
            // basept; otherwise the shape is moved by the cursor's offset from basept, e.g. basept
            // (0,0) and cursor (3,4) shift it by (3,4).
            if( Rotate)
                m = Matrix2d.CreateRotation(basept.Angle(sp)) * Matrix2d.CreateTranslation(basept.x, basept.y);
            else
                m = Matrix2d.CreateTranslation(sp.x - basept.x, sp.y - basept.y);
            CoreAPI.CurrentDrawing.CreateRegenData();
            var g = s.GetPainter();
            // The rubber line shows the angle being picked.
            if( Rotate)
                g.DrawLineT(basept.x, basept.y, sp.x, sp.y);
            // Each entity is drawn with m applied for the duration of the using block.
            using (new DirectSketch(g, m))
            {
                foreach (Entity e in ents)
                {
                    e.DirectDraw(g, CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
                }
            }
        }
    }

    /// <summary>
    /// Angle prompt for insertion that starts at 0 and previews the shape at basept, turned by the
    /// angle from basept to the cursor.
    /// </summary>
    public class InputShapeAngle : InputAngle
    {
        List<Entity> ents;
        Point2d basept;
        public InputShapeAngle(Point2d basept, List<Entity> ents)
            : base(LTF.SpecifyAngle, basept, 0)
        {
            this.basept = basept;
            this.ents = ents;
        }

        protected override void OnPaintTempGraphics(XORDrawer s)
        {
            Point2d sp = s.TrackingPoint;
            // Combines moving the shape to basept with a rotation about basept, so the preview
            // pivots on the insertion point as the cursor circles it.
            Matrix2d m = Matrix2d.CreateTranslation(basept.x, basept.y) * Matrix2d.CreateRotation(basept.Angle(sp), basept);
            CoreAPI.CurrentDrawing.CreateRegenData();
            var g = s.GetPainter();
            using (new DirectSketch(g, m))
            {
                foreach (Entity e in ents)
                {
                    e.DirectDraw(g, CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
                }
            }
        }
    }

    /// <summary>
    /// Modal picker with a list box of shape groups and a list view of the chosen group's shapes
    /// with thumbnails; on OK, SelectedShape holds the choice.
    /// </summary>
    public class SelectShapeForm : Form
    {
        bool firstshow = true;
        public ParamShape SelectedShape;

        private System.ComponentModel.IContainer components = null;
        private ListView listView1;
        private Label label1;
        private ImageList imageList1;
        private ListBox listBox1;
        private Button button1;
        private Button button2;
        private Button button3;

        public SelectShapeForm()
        {
            InitializeComponent();
            Translator.TranslateForm(this, true);
        }

        /// <summary>
        /// Only the first Load builds the groups, since the form instance is reused.
        /// </summary>
        private void SelectPartForm_Load(object sender, EventArgs e)
        {
            if (firstshow)
            {
                LoadParts();
                firstshow = false;
            }
        }

        /// <summary>
        /// Builds one list box entry per distinct Group, then tries to select the default group
        /// from ad.ajm.mba(); when that group exists, the selection change handler fills the list
        /// view.
        /// </summary>
        private void LoadParts()
        {
            listBox1.Items.Clear();
            Dictionary<string, List<ParamShape>> groups = new Dictionary<string, List<ParamShape>>();
            foreach (ParamShape ps in CoreAPI.ParametricShapes)
            {
                if (!groups.ContainsKey(ps.Group))
                    groups.Add(ps.Group, new List<ParamShape>());
                groups[ps.Group].Add(ps);
            }
            foreach (KeyValuePair<string, List<ParamShape>> kp in groups)
                listBox1.Items.Add(kp.Key);
            listBox1.SelectedItem = ad.ajm.mba();
        }

        /// <summary>
        /// Rebuilds the list view for the selected group; each item's key and image key are the
        /// shape name, and its Tag holds the ParamShape that a double click returns.
        /// </summary>
        private void listBox1_SelectedValueChanged(object sender, EventArgs e)
        {
            listView1.Clear();
            imageList1.Images.Clear();
            string sc = listBox1.SelectedItem as string;
            if (sc == null)
                return;
            foreach (ParamShape ps in CoreAPI.ParametricShapes)
            {
                if (ps.Group != sc)
                    continue;
                // Renders each thumbnail at the image list's size.
                using (Bitmap b = ps.GetThumbnail(imageList1.ImageSize.Width, imageList1.ImageSize.Height))
                    imageList1.Images.Add(ps.Name, b);
                listView1.Items.Add(ps.Name, ps.Name, ps.Name).Tag = ps;
            }
        }

        private void listView1_DoubleClick(object sender, EventArgs e)
        {
            if (listView1.SelectedItems.Count < 1)
                return;
            ParamShape ps = listView1.SelectedItems[0].Tag as ParamShape;
            if (ps == null)
                return;
            SelectedShape = ps;
            // Setting DialogResult closes the modal dialog with OK.
            DialogResult = DialogResult.OK;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // The OK button shares the double-click path, so it does nothing when no item is
            // selected.
            listView1_DoubleClick(null, null);
        }

        private void button2_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // OK is enabled only while exactly one item is selected.
            button1.Enabled = listView1.SelectedItems.Count == 1;
        }

        /// <summary>
        /// Reads the list file, which Execute creates before this form is shown. When
        /// ParametricDllsForm.Apply returns true, shapes whose dllfile differs from ad.ajm.dkb()
        /// are dropped, shapes are reloaded from each existing listed path, and the groups are
        /// rebuilt.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            string luafilepath = CoreAPI.PathData + ad.ajm.knb();
            List<string> prevdllfiles = new List<string>();
            foreach (string line in System.IO.File.ReadAllLines(luafilepath))
                prevdllfiles.Add(line);
            if (ParametricDllsForm.Apply(prevdllfiles))
            {
                List<ParamShape> newparts = new List<ParamShape>();
                foreach (ParamShape ps in CoreAPI.ParametricShapes)
                {
                    if (ps.dllfile == ad.ajm.dkb())
                        newparts.Add(ps);
                }
                // Replacing the shared list affects every later use of CoreAPI.ParametricShapes,
                // including Execute's check for whether loading is needed.
                CoreAPI.ParametricShapes = newparts;

                foreach (string line in System.IO.File.ReadAllLines(luafilepath))
                    if (System.IO.File.Exists(line))
                        CoreAPI.LoadDLLParamParts(line);
                LoadParts();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: button1 is the Accept (Enter) button, button2 the Cancel (Escape)
        /// button, and the Load handler triggers the first LoadParts.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectShapeForm));
            listView1 = new ListView();
            imageList1 = new ImageList(components);
            label1 = new Label();
            listBox1 = new ListBox();
            button1 = new Button();
            button2 = new Button();
            button3 = new Button();
            SuspendLayout();
            // 
            // listView1
            // 
            resources.ApplyResources(listView1, ad.ajm.edp());
            listView1.BackColor = Color.LightGray;
            listView1.HideSelection = false;
            listView1.LargeImageList = imageList1;
            listView1.MultiSelect = false;
            listView1.Name = ad.ajm.edp();
            listView1.Sorting = SortOrder.Ascending;
            listView1.UseCompatibleStateImageBehavior = false;
            listView1.SelectedIndexChanged += new EventHandler(listView1_SelectedIndexChanged);
            listView1.DoubleClick += new EventHandler(listView1_DoubleClick);
            // 
            // imageList1
            // 
            imageList1.ColorDepth = ColorDepth.Depth32Bit;
            resources.ApplyResources(imageList1, ad.ajm.mbb());
            imageList1.TransparentColor = Color.Transparent;
            // 
            // label1
            // 
            resources.ApplyResources(label1, ad.ajm.dlb());
            label1.Name = ad.ajm.dlb();
            // 
            // listBox1
            // 
            resources.ApplyResources(listBox1, ad.ajm.dxp());
            listBox1.FormattingEnabled = true;
            listBox1.Name = ad.ajm.dxp();
            listBox1.SelectedValueChanged += new EventHandler(listBox1_SelectedValueChanged);
            // 
            // button1
            // 
            resources.ApplyResources(button1, ad.ajm.dlc());
            button1.Name = ad.ajm.dlc();
            button1.UseVisualStyleBackColor = true;
            button1.Click += new EventHandler(button1_Click);
            // 
            // button2
            // 
            resources.ApplyResources(button2, ad.ajm.dky());
            button2.DialogResult = DialogResult.Cancel;
            button2.Name = ad.ajm.dky();
            button2.UseVisualStyleBackColor = true;
            button2.Click += new EventHandler(button2_Click);
            // 
            // button3
            // 
            resources.ApplyResources(button3, ad.ajm.dku());
            button3.Name = ad.ajm.dku();
            button3.UseVisualStyleBackColor = true;
            button3.Click += new EventHandler(button3_Click);
            // 
            // SelectShapeForm
            // 
            AcceptButton = button1;
            resources.ApplyResources(this, ad.ajm.dlf());
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = button2;
            Controls.Add(button3);
            Controls.Add(button2);
            Controls.Add(button1);
            Controls.Add(listBox1);
            Controls.Add(label1);
            Controls.Add(listView1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = ad.ajm.mbc();
            ShowIcon = false;
            ShowInTaskbar = false;
            Load += new EventHandler(SelectPartForm_Load);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
