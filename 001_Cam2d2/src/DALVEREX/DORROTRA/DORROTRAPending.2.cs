using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// The state of one .dig read: the document, the drawing read into, and the objects read so
    /// far by FID (layers, line types and blocks as their nodes in the drawing). A value that is
    /// missing or does not parse gives the default.
    /// </summary>
    public class DIGReaderData
    {
        public XmlDocument Document;
        public Drawing Drawing;

        /// <summary>
        /// FID to the object read for it.
        /// </summary>
        public Dictionary<int, object> ObjectCache = new Dictionary<int, object>();

        /// <summary>
        /// What could not be read; the drawing is read on without it.
        /// </summary>
        public List<string> ErrorLog = new List<string>();

        public DIGReaderData(XmlDocument doc, Drawing drawing)
        {
            this.Document = doc;
            this.Drawing = drawing;
        }

        public object GetCachedObject(int fid)
        {
            object o;
            ObjectCache.TryGetValue(fid, out o);
            return o;
        }

        static XmlElement Value(XmlNode where, string name)
        {
            if (where == null)
                return null;
            return where[XmlConvert.EncodeLocalName(name)];
        }

        public bool HasKey(XmlNode where, string name)
        {
            return Value(where, name) != null;
        }

        public string ReadString(XmlNode where, string name, string def = "")
        {
            XmlElement e = Value(where, name);
            return e == null ? def : e.InnerText;
        }

        public int ReadInteger(XmlNode where, string name, int def = 0)
        {
            int v;
            XmlElement e = Value(where, name);
            if (e != null && int.TryParse(e.InnerText, NumberStyles.Integer, CultureInfo.InvariantCulture, out v))
                return v;
            return def;
        }

        public double ReadReal(XmlNode where, string name, double def = 0)
        {
            double v;
            XmlElement e = Value(where, name);
            if (e != null && double.TryParse(e.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                return v;
            return def;
        }

        public bool ReadBool(XmlNode where, string name, bool def = false)
        {
            XmlElement e = Value(where, name);
            if (e == null)
                return def;
            string s = e.InnerText.Trim();
            if (s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase))
                return true;
            if (s == "0" || string.Equals(s, "false", StringComparison.OrdinalIgnoreCase))
                return false;
            return def;
        }

        /// <summary>
        /// Null when missing or when a number does not parse.
        /// </summary>
        public double[] ReadRealArray(XmlNode where, string name)
        {
            XmlElement e = Value(where, name);
            if (e == null)
                return null;
            string[] parts = e.InnerText.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            double[] res = new double[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                if (!double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out res[i]))
                    return null;
            }
            return res;
        }

        public Matrix2d ReadMatrix(XmlNode where, string name, Matrix2d def)
        {
            double[] v = ReadRealArray(where, name);
            if (v == null || v.Length != 6)
                return def;
            return new Matrix2d(v[0], v[1], v[2], v[3], v[4], v[5]);
        }

        /// <summary>
        /// The sixteen numbers of a 3D matrix, row by row; the unit matrix when missing.
        /// </summary>
        public Matrix3d ReadMatrix3d(XmlNode where, string name)
        {
            double[] v = ReadRealArray(where, name);
            Matrix3d m = new Matrix3d();
            if (v == null || v.Length != 16)
                return m;
            for (int i = 0; i < 16; i++)
                m[i / 4, i % 4] = v[i];
            return m;
        }
    }
}

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// The state of one .dig write: the XML document, its tables (Linetypes, Layers, Blocks,
    /// Entities), and the FID of every object written so far. An object that others refer to is
    /// written once, as an element with an FID attribute, and referred to by that number.
    /// Each value is an element named after its key holding the value as text.
    /// </summary>
    public class DIGWriterData
    {
        public XmlDocument Document;
        public XmlElement Root;
        public XmlElement Linetypes;
        public XmlElement Layers;
        public XmlElement Blocks;
        public XmlElement Entities;

        /// <summary>
        /// Object written so far to its FID.
        /// </summary>
        public Dictionary<object, int> ObjectCache = new Dictionary<object, int>();

        private int nextfid = 1;

        public DIGWriterData()
        {
            Document = new XmlDocument();
            Root = Document.CreateElement(dig.ROOT);
            Document.AppendChild(Root);
            Linetypes = AddTable(dig.LINETYPES);
            Layers = AddTable(dig.LAYERS);
            Blocks = AddTable(dig.BLOCKS);
            Entities = AddTable(dig.ENTITIES);
        }

        XmlElement AddTable(string name)
        {
            XmlElement e = Document.CreateElement(name);
            Root.AppendChild(e);
            return e;
        }

        /// <summary>
        /// A new element in parent for obj, with the next FID.
        /// </summary>
        public XmlElement CreateFIDObject(XmlNode parent, string name, object obj, out int fid)
        {
            fid = nextfid++;
            XmlElement e = Document.CreateElement(XmlConvert.EncodeLocalName(name));
            e.SetAttribute(dig.FID, fid.ToString(CultureInfo.InvariantCulture));
            parent.AppendChild(e);
            ObjectCache[obj] = fid;
            return e;
        }

        /// <summary>
        /// The FID of obj, writing obj first when it has not been written yet. Table objects and
        /// entities make their own element; any other object gets one in FidObjects.
        /// </summary>
        public void FindObjectOrCreateIt(object obj, out int fid)
        {
            if (ObjectCache.TryGetValue(obj, out fid))
                return;
            IDrawingXmlIO io = obj as IDrawingXmlIO;
            if (io == null)
                throw new Exception("Cannot write object of type " + obj.GetType().Name);
            XmlNode where = null;
            if (!(obj is Layer || obj is LineType || obj is BlockDefinition || obj is Entity))
            {
                XmlNode fidobjects = Root[dig.FIDOBJECTS];
                if (fidobjects == null)
                {
                    fidobjects = Document.CreateElement(dig.FIDOBJECTS);
                    Root.AppendChild(fidobjects);
                }
                where = CreateFIDObject(fidobjects, obj.GetType().Name, obj, out fid);
            }
            io.WriteToXml(this, ref where);
            fid = ObjectCache[obj];
        }

        XmlElement Value(XmlNode where, string name, string text)
        {
            XmlElement e = Document.CreateElement(XmlConvert.EncodeLocalName(name));
            e.InnerText = text;
            where.AppendChild(e);
            return e;
        }

        public void WriteString(XmlNode where, string name, string value)
        {
            Value(where, name, value ?? "");
        }

        public void WriteInteger(XmlNode where, string name, int value)
        {
            Value(where, name, value.ToString(CultureInfo.InvariantCulture));
        }

        public void WriteReal(XmlNode where, string name, double value)
        {
            Value(where, name, value.ToString("R", CultureInfo.InvariantCulture));
        }

        public void WriteBool(XmlNode where, string name, bool value)
        {
            Value(where, name, value ? "1" : "0");
        }

        /// <summary>
        /// Numbers separated by spaces.
        /// </summary>
        public void WriteRealArray(XmlNode where, string name, double[] values)
        {
            string[] s = new string[values.Length];
            for (int i = 0; i < values.Length; i++)
                s[i] = values[i].ToString("R", CultureInfo.InvariantCulture);
            Value(where, name, string.Join(" ", s));
        }

        /// <summary>
        /// The six numbers of the matrix; a null matrix writes nothing.
        /// </summary>
        public void WriteMatrix(XmlNode where, string name, Matrix2d m)
        {
            if (m == null)
                return;
            double[] v = new double[6];
            for (int i = 0; i < 6; i++)
                v[i] = m[i];
            WriteRealArray(where, name, v);
        }

        /// <summary>
        /// The sixteen numbers of a 3D matrix, row by row; a null matrix writes nothing.
        /// </summary>
        public void WriteMatrix3d(XmlNode where, string name, Matrix3d m)
        {
            if (m == null)
                return;
            double[] v = new double[16];
            for (int i = 0; i < 16; i++)
                v[i] = m[i / 4, i % 4];
            WriteRealArray(where, name, v);
        }
    }
}

namespace DALVEREX.DORROTRA
{
    using System.Windows.Forms;

    /// <summary>
    /// The block dialog: the block's name, its objects and base point (each picked in the view:
    /// the button closes the dialog with that Action and CommandBlock shows it again), and how
    /// the objects are kept: retained, converted to an insert of the block, or deleted.
    /// </summary>
    public class CreateBlockForm : Form
    {
        public CreateBlockFormAction Action;
        public Point2d Basepoint = new Point2d(0, 0);
        public List<LinkListNode<Entity>> Entities = new List<LinkListNode<Entity>>();
        public bool CreateImage;

        readonly TextBox name = new TextBox();
        readonly Label count = new Label();
        readonly Label basept = new Label();
        readonly RadioButton retain = new RadioButton();
        readonly RadioButton convert = new RadioButton();
        readonly RadioButton delete = new RadioButton();

        public string BlockName
        {
            get { return name.Text.Trim(); }
            set { name.Text = value; }
        }

        public CreateBlockForm()
        {
            Text = LTF.CreateBlock;
            ClientSize = new System.Drawing.Size(320, 200);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            Controls.Add(new Label { Text = LTF.Name, Left = 10, Top = 12, Width = 80 });
            name.SetBounds(95, 10, 215, 20);
            Controls.Add(name);
            AddButton(LTF.SelectObjects, 10, 40, CreateBlockFormAction.PickObjects);
            count.SetBounds(140, 44, 170, 20);
            Controls.Add(count);
            AddButton(LTF.SpecifyBasePoint, 10, 70, CreateBlockFormAction.SelectBasePoint);
            basept.SetBounds(140, 74, 170, 20);
            Controls.Add(basept);
            retain.SetBounds(10, 100, 100, 20);
            convert.SetBounds(110, 100, 100, 20);
            delete.SetBounds(210, 100, 100, 20);
            retain.Text = "Retain";
            convert.Text = "Convert";
            delete.Text = LTF.Delete;
            convert.Checked = true;
            Controls.Add(retain);
            Controls.Add(convert);
            Controls.Add(delete);
            Button ok = new Button { Text = LTF.OK, Left = 150, Top = 165, Width = 75 };
            ok.Click += (s, e) =>
            {
                if (BlockName.Length == 0 || Entities.Count == 0)
                    return;
                Close(retain.Checked ? CreateBlockFormAction.CreateBlockRetain : delete.Checked ? CreateBlockFormAction.CreateBlockDelete : CreateBlockFormAction.CreateBlockConvert);
            };
            Controls.Add(ok);
            Button cancel = new Button { Text = LTF.Cancel, Left = 235, Top = 165, Width = 75, DialogResult = DialogResult.Cancel };
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
            Shown += (s, e) =>
            {
                count.Text = Entities.Count.ToString();
                basept.Text = Format.PointToString(CoreAPI.CurrentDrawing, Basepoint);
            };
        }

        void AddButton(string text, int x, int y, CreateBlockFormAction action)
        {
            Button b = new Button { Text = text, Left = x, Top = y, Width = 120 };
            b.Click += (s, e) => Close(action);
            Controls.Add(b);
        }

        void Close(CreateBlockFormAction action)
        {
            Action = action;
            DialogResult = DialogResult.OK;
        }
    }
}

namespace DALVEREX.DORROTRA
{
    using System.Windows.Forms;

    /// <summary>
    /// The parameters of a parametric shape, edited in a grid with the shape's picture beside it.
    /// Insert and Create image close the dialog with that Action (CommandParametricShapes acts and,
    /// for a picture or with ReturnWhenDone, shows it again); Close leaves DropDead.
    /// </summary>
    public class EditParametricPartForm : Form
    {
        public static bool SpecifyAngle;
        public static bool ReturnWhenDone;

        public EditShapeAction Action;
        public bool MultiInsert;
        public PictureBox pictureBox1 = new PictureBox();

        readonly ParamShape shape;
        readonly DataGridView grid = new DataGridView();
        readonly CheckBox multi = new CheckBox();
        readonly CheckBox angle = new CheckBox();
        readonly CheckBox again = new CheckBox();

        public EditParametricPartForm(ParamShape shape)
        {
            this.shape = shape;
            Text = shape.Group + " " + shape.Name;
            ClientSize = new System.Drawing.Size(520, 330);
            grid.SetBounds(10, 10, 250, 250);
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.RowHeadersVisible = false;
            grid.Columns.Add("Name", LTF.Name);
            grid.Columns.Add("Value", LTF.Value);
            grid.Columns[0].ReadOnly = true;
            foreach (KeyValuePair<string, double> kv in shape.Params)
                grid.Rows.Add(kv.Key, Format.RealToStringExact(kv.Value));
            grid.CellValueChanged += (s, e) => { ReadParams(); ShowImage(); };
            Controls.Add(grid);
            pictureBox1.SetBounds(270, 10, 240, 250);
            pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
            Controls.Add(pictureBox1);
            multi.SetBounds(10, 268, 120, 20);
            multi.Text = "Multi";
            angle.SetBounds(140, 268, 120, 20);
            angle.Text = LTF.Angle;
            angle.Checked = SpecifyAngle;
            again.SetBounds(270, 268, 240, 20);
            again.Checked = ReturnWhenDone;
            Controls.Add(multi);
            Controls.Add(angle);
            Controls.Add(again);
            AddButton(LTF.Insert, 10, EditShapeAction.Insert);
            AddButton(LTF.Image, 120, EditShapeAction.CreateImage);
            Button close = new Button { Text = LTF.Close, Left = 435, Top = 298, Width = 75, DialogResult = DialogResult.Cancel };
            close.Click += (s, e) => Action = EditShapeAction.DropDead;
            Controls.Add(close);
            CancelButton = close;
            Shown += (s, e) => ShowImage();
        }

        void AddButton(string text, int x, EditShapeAction action)
        {
            Button b = new Button { Text = text, Left = x, Top = 298, Width = 100 };
            b.Click += (s, e) =>
            {
                ReadParams();
                Action = action;
                MultiInsert = multi.Checked;
                SpecifyAngle = angle.Checked;
                ReturnWhenDone = again.Checked;
                DialogResult = DialogResult.OK;
            };
            Controls.Add(b);
        }

        /// <summary>
        /// The values typed in the grid become the shape's parameters (a value that does not read
        /// keeps the old one).
        /// </summary>
        void ReadParams()
        {
            foreach (DataGridViewRow row in grid.Rows)
            {
                string key = row.Cells[0].Value as string;
                if (key != null && shape.Params.ContainsKey(key))
                    shape.Params[key] = Format.ParseReal(Convert.ToString(row.Cells[1].Value), shape.Params[key]);
            }
        }

        void ShowImage()
        {
            System.Drawing.Image old = pictureBox1.Image;
            pictureBox1.Image = shape.GetThumbnail(pictureBox1.ClientSize.Width, pictureBox1.ClientSize.Height);
            if (old != null)
                old.Dispose();
        }
    }

    /// <summary>
    /// The libraries parametric shapes are read from: the list kept in the data folder, edited
    /// (add, remove). Apply says whether the list changed; it is written back then.
    /// </summary>
    public class ParametricDllsForm : Form
    {
        readonly ListBox list = new ListBox();

        ParametricDllsForm(List<string> files)
        {
            Text = LTF.ParametricShapes;
            ClientSize = new System.Drawing.Size(480, 260);
            list.SetBounds(10, 10, 460, 200);
            foreach (string f in files)
                list.Items.Add(f);
            Controls.Add(list);
            Button add = new Button { Text = LTF.Add, Left = 10, Top = 225, Width = 80 };
            add.Click += (s, e) =>
            {
                using (OpenFileDialog dlg = new OpenFileDialog { Filter = "*.dll|*.dll" })
                    if (dlg.ShowDialog(this) == DialogResult.OK && !list.Items.Contains(dlg.FileName))
                        list.Items.Add(dlg.FileName);
            };
            Controls.Add(add);
            Button remove = new Button { Text = LTF.Delete, Left = 100, Top = 225, Width = 80 };
            remove.Click += (s, e) => { if (list.SelectedIndex >= 0) list.Items.RemoveAt(list.SelectedIndex); };
            Controls.Add(remove);
            Button ok = new Button { Text = LTF.OK, Left = 310, Top = 225, Width = 75, DialogResult = DialogResult.OK };
            Controls.Add(ok);
            Button cancel = new Button { Text = LTF.Cancel, Left = 395, Top = 225, Width = 75, DialogResult = DialogResult.Cancel };
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public static bool Apply(List<string> files)
        {
            using (ParametricDllsForm f = new ParametricDllsForm(files))
            {
                if (f.ShowDialog() != DialogResult.OK)
                    return false;
                List<string> now = new List<string>();
                foreach (object o in f.list.Items)
                    now.Add((string)o);
                if (now.Count == files.Count && now.TrueForAll(files.Contains))
                    return false;
                System.IO.File.WriteAllLines(CoreAPI.PathData + ad.ajm.knb(), now.ToArray());
                return true;
            }
        }
    }
}
