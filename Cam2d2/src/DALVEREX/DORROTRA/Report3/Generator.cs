/*
 * MergeFieldFormat says how one value is shown in a mail-merge field. It can turn the value into
 * text itself with GetString, or copy its settings onto a TXTextControl MergeField with Set. Its
 * factory methods build a format for each kind of value, and AsAuto picks one from a runtime value
 * or a Type. SamplesForm is a modal dialog that shows each "*.text" file in a folder as a
 * thumbnail tile. Clicking a tile stores that file's path in SelectedFile, and LoadSample returns
 * that path after OK or "" otherwise.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DALVEREX.DORROTRA.Properties;
using TXTextControl.DocumentServer.Fields;
using DialogResult = System.Windows.Forms.DialogResult;
namespace DALVEREX.DORROTRA.Report3
{
    #region --- Field Format

    public class MergeFieldFormat
    {
        /// <summary>
        /// A .NET numeric format string. When it is non-null, Set copies it and ignores
        /// DateTimeFormat and TextFormat.
        /// </summary>
        public string             NumericFormat;
        public string             DateTimeFormat;
        /// <summary>
        /// When true and neither format string is set, Set copies no format at all.
        /// </summary>
        public bool               Image = false;
        /// <summary>
        /// The unit is shown only when this is true. GetString appends it for double values only,
        /// while Set adds it as TextAfter for any value.
        /// </summary>
        public bool               showunit;
        public TextFormatOptions  TextFormat;
        public string             Description;
        public string             unit;


        public MergeFieldFormat(string desc = "")
        {
            this.Description = desc;
            this.unit        = String.Empty;
        }

        /// <summary>
        /// Types are checked in order and the first branch that matches wins. For example, a double
        /// with NumericFormat "n2", unit "mm" and showunit true gives "1,234.50 mm" under en-US.
        /// Any exception, including the one from a null val reaching ToString, returns "".
        /// </summary>
        public string GetString(object val)
        {
            try
            {
                if (val is double && NumericFormat != null)
                {
                    double d     = (double)val;
                    string unit_ = String.Empty;
                    // A single space separates the number from its unit.
                    if (showunit) unit_ = " " + this.unit;
                    return d.ToString(NumericFormat) + unit_;
                }
                else if (val is DateTime && DateTimeFormat != null)
                    return ((System.DateTime)val).ToString(DateTimeFormat);
                else if (val is TimeSpan && DateTimeFormat != null)
                    return ((System.TimeSpan)val).ToString(DateTimeFormat);
                else if (val is int && NumericFormat != null)
                    return ((int)val).ToString(NumericFormat);
                else if (val is string)
                {
                    string st = (string)val;

                    // TextInfo comes from the current culture and is used only for title case.
                    // ToTitleCase leaves all-uppercase words as they are, so "ABC def" becomes
                    // "ABC Def".
                    TextInfo textInfo = System.Globalization.CultureInfo.CurrentCulture.TextInfo;
                    switch (TextFormat)
                    {
                        case TextFormatOptions.None: return st;
                        case TextFormatOptions.UppercaseAll: return st.ToUpper();
                        case TextFormatOptions.LowercaseAll: return st.ToLower();
                        case TextFormatOptions.UppercaseFirstLetterOfFirstWord: return ToUpperFirstLetter(st);
                        case TextFormatOptions.UppercaseFirstLetterOfEachWord: return textInfo.ToTitleCase(st);
                        default: return st.ToString();
                    }
                }
                else if (val is System.Drawing.Image)
                    return String.Empty;

                return val.ToString();
            }
            catch { return String.Empty; }
        }
        /// <summary>
        /// Capitalises the first character and lowercases all the rest, so "hELLO wORLD" becomes
        /// "Hello world". Null or empty input comes back unchanged.
        /// </summary>
        private string ToUpperFirstLetter(string source)
        {
            if (String.IsNullOrEmpty(source))
                return source;
            char[] letters = source.ToCharArray();
            letters[0] = char.ToUpper(letters[0]);
            for (int i = 1; i < letters.Length; i++) letters[i] = char.ToLower(letters[i]);
            return new string(letters);
        }
        /// <summary>
        /// At most one of the three formats is copied, in this order of precedence: numeric, then
        /// date, then text. TextAfter is always overwritten, so a unit left from an earlier format
        /// is cleared.
        /// </summary>
        public void Set(MergeField f)
        {
            if (this.NumericFormat != null) 
                f.NumericFormat = this.NumericFormat;
            else if (this.DateTimeFormat != null) 
                f.DateTimeFormat = this.DateTimeFormat;
            else if (this.Image == false) 
                f.TextFormat = this.TextFormat;

            if (!showunit || this.unit == String.Empty) f.TextAfter = String.Empty;
            else                                        f.TextAfter = " " + this.unit;
        }

        /// <summary>
        /// A dec of 2 gives the format "n2". The unit is stored, but showunit stays false, so the
        /// caller must set it before the unit appears.
        /// </summary>
        public static MergeFieldFormat AsDouble(int dec, string unit, string desc)
        {
            return new MergeFieldFormat(desc) { NumericFormat = "n" + dec.ToString(), unit = unit };
        }
        public static MergeFieldFormat AsCurrency(int dec, string desc = "")
        {
            // The "c" format uses the current culture's currency symbol and its number of
            // decimals.
            return new MergeFieldFormat(desc) { NumericFormat = "c" + dec.ToString() };
        }
        public static MergeFieldFormat AsDate (string desc = "")
        {
            return new MergeFieldFormat(desc) { DateTimeFormat = "yyyy-MM-dd" };
        }
        public static MergeFieldFormat AsTime(string desc = "")
        {
            // The empty string is non-null, so GetString still takes the TimeSpan branch. Set
            // likewise copies "" as the field's DateTimeFormat.
            return new MergeFieldFormat(desc) { DateTimeFormat = String.Empty };
        }
        public static MergeFieldFormat AsInt(string desc = "")
        {
            return new MergeFieldFormat(desc) { NumericFormat = "d" };
        }
        public static MergeFieldFormat AsString(string desc = "")
        {
            return new MergeFieldFormat(desc);
        }
        public static MergeFieldFormat AsImage(string desc = "")
        {
            return new MergeFieldFormat(desc) { Image = true };
        }
        /// <summary>
        /// Same as AsString. A bool reaches the final val.ToString() in GetString and shows as
        /// "True" or "False".
        /// </summary>
        public static MergeFieldFormat AsBool(string desc = "")
        {
            return new MergeFieldFormat(desc);
        }

        /// <summary>
        /// Doubles get three decimals and no unit. Null and any unlisted type fall back to a string
        /// format.
        /// </summary>
        public static MergeFieldFormat AsAuto(Object val,string desc = "")
        {
            if (val is double) return AsDouble(3,"",desc);
            if (val is int)    return AsInt(desc);
            if (val is DateTime)    return AsDate(desc);
            if (val is TimeSpan) return AsTime(desc);
            if (val is string)  return AsString(desc);
            if (val is System.Drawing.Image) return AsImage(desc);
            if (val is bool)  return AsBool(desc);
            return AsString(desc);
        }

        /// <summary>
        /// Types are matched exactly, so a subclass such as Bitmap does not match typeof(Image) and
        /// falls back to AsString.
        /// </summary>
        public static MergeFieldFormat AsAuto(Type t)
        {
            String desc = String.Empty;
            if (t == typeof(double)) return AsDouble(3, "", desc);
            if (t == typeof(int)) return AsInt(desc);
            if (t == typeof(DateTime)) return AsDate(desc);
            if (t == typeof(TimeSpan)) return AsTime(desc);
            if (t == typeof(string)) return AsString(desc);
            if (t == typeof(System.Drawing.Image)) return AsImage(desc);
            if (t == typeof(bool)) return AsBool(desc);
            return AsString(desc);
        }
    }

    #endregion --- Merge Field Format ---
}// NameSpace

namespace DALVEREX.DORROTRA.Report3
{
    public class SamplesForm : Form
    {
        /// <summary>
        /// The two lists run in parallel: the integer in each tile's Tag indexes both panels and
        /// files.
        /// </summary>
        List<Panel> panels = new List<Panel>();
        List<string> files = new List<string>();
        string path;
        /// <summary>
        /// Stays "" until a tile is clicked, and is reset to "" if the click cannot be resolved to
        /// a tile.
        /// </summary>
        public string SelectedFile = ""; 

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.LinkLabel linkLabel1;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;

        public SamplesForm(string path)
        {
            InitializeComponent();
            this.path = path;
        }
        /// <summary>
        /// The form is disposed when the using block ends. Cancel or closing the window returns "".
        /// </summary>
        public static string LoadSample(String path)
        {
            using (SamplesForm smf = new SamplesForm(path))
                if (smf.ShowDialog() == DialogResult.OK) return smf.SelectedFile;
            return "";
        }

        /// <summary>
        /// Any exception, such as a missing folder, is swallowed. Tiles added before the failure
        /// stay, and the rest of the list is skipped.
        /// </summary>
        private void SamplesForm_Load(object sender, EventArgs e)
        {

            linkLabel1.Text = "";
            linkLabel1.Enabled = false;

            int X = 0, Y = 0;
            try
            {
                // This local shadows the field, so this.files is written explicitly below.
                var files = System.IO.Directory.GetFiles(path, "*.text");
                foreach (var file in files)
                {
                    var fl = System.IO.Path.GetFileName(file);
                    var fld = System.IO.Path.GetFileNameWithoutExtension(file);

                    // A PNG with the same base name in the same folder is used as the thumbnail.
                    // Without one, the built-in report image is shown.
                    var pic_webPath = (path + "\\" + fld + ".png");

                    Image pic = Resources.report;
                    if (System.IO.File.Exists(pic_webPath))
                        pic = Image.FromFile(pic_webPath);

                    if (pic != null)
                    {
                        var panel = new Panel();
                        panel.BackColor = System.Drawing.SystemColors.Control;
                        panel.BorderStyle = System.Windows.Forms.BorderStyle.None;
                        panel.Size = new System.Drawing.Size(110, 170);
                        panel.Parent = this.flowLayoutPanel1;
                        panel.MouseDown += Pnl_MouseDown;
                        panel.DoubleClick += Pnl_DoubleClick;
                        // The Tag is read before panels.Add, so it equals this tile's index. The
                        // label and picture box get the same value, so a click on any of the three
                        // resolves to the same entry.
                        panel.Tag = panels.Count;


                        var lbl = new Label() { Parent = panel, AutoSize = false, Dock = DockStyle.Bottom, TextAlign = System.Drawing.ContentAlignment.MiddleCenter, Text = fld, Tag = panels.Count};
                        lbl.MouseDown += Pnl_MouseDown;
                        lbl.DoubleClick += Pnl_DoubleClick;
                        lbl.BackColor = System.Drawing.Color.Transparent;

                        var pb = new PictureBox() { Size = new System.Drawing.Size(100, 140), SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.White, BorderStyle = BorderStyle.FixedSingle,Parent = panel, Location = new System.Drawing.Point(5, 5) };
                        pb.MouseDown += Pnl_MouseDown;
                        pb.DoubleClick += Pnl_DoubleClick;

                        X++;
                        if (X > 3) { X = 0; Y++; }

                        pb.Image = pic;
                        pb.Tag = panels.Count;

                        panels.Add(panel);
                        this.files.Add(file);

                    }
                }
            }
            catch (Exception)
            { }
        }

        private void Pnl_DoubleClick(object sender, EventArgs e)
        {
            // Setting DialogResult closes a modal form. The MouseDown from the first click has
            // already set SelectedFile.
            DialogResult = DialogResult.OK;
        }

        private void Pnl_MouseDown(object sender, MouseEventArgs e)
        {
            // Clears every highlight first so only one tile looks selected.
            foreach (var pnl in panels)
                pnl.BackColor = SystemColors.Control;

            // Stays -1 if the sender is none of the three tile control types.
            int i = -1;
            if (sender is Panel)
                i = (int)((sender as Panel).Tag);
            else if (sender is Label)
                i = (int)((sender as Label).Tag);
            else if (sender is PictureBox)
                i = (int)((sender as PictureBox).Tag);

            if (i >= 0)
            {
                panels[i].BackColor = SystemColors.ControlDark;
                SelectedFile = files[i];
            }
            else
                SelectedFile = "";

        }

        private void button1_Click(object sender, EventArgs e)
        {

        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Passes the label text to the shell, which opens it as a file or URL.
            System.Diagnostics.Process.Start(linkLabel1.Text);
        }

        /// <summary>
        /// components holds imageList1, so disposing it also frees that image list.
        /// </summary>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SamplesForm));
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "report.png");
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.linkLabel1);
            this.panel1.Controls.Add(this.button2);
            this.panel1.Controls.Add(this.button1);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // linkLabel1
            // 
            resources.ApplyResources(this.linkLabel1, "linkLabel1");
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.TabStop = true;
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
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
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // SamplesForm
            // 
            this.AcceptButton = this.button1;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.panel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SamplesForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.SamplesForm_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
