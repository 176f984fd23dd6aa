/*
 * Lets the user pick a material and thickness from a Lua parameter file, then copies that entry's
 * values into the Material2 passed in. When shown, the form reopens the file saved in the user
 * configuration. Failing that, it looks for one through two fixed .ini files, and failing that it
 * asks for a folder. LoadMaterial parses the file line by line into the materials map and fills
 * the material list, and choosing a material fills the thickness list from that map, preselecting
 * entries that match mat's name and thickness. Accepting reads the chosen ThickInfo by list index
 * and writes its values into mat.SelectedThickness, while the public Selected fields report the
 * choice to the caller.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace Cam2d2
{
    public class MaterialImportForm : Form
    {
        /// <summary>
        /// Maps each material name to its thickness entries, in the order the lines appear in the
        /// file. comboBox2 indices map straight onto these lists, so the two must stay in the same
        /// order. LoadMaterial fills this map and never clears it, so loading a second file adds to
        /// what is already here.
        /// </summary>
        private Dictionary<string, List<ThickInfo>> materials = new Dictionary<string, List<ThickInfo>>();
        /// <summary>
        /// Material whose current name and thickness preselect the lists, and whose
        /// SelectedThickness receives the chosen values on OK.
        /// </summary>
        private Material2 mat;
        /// <summary>
        /// Path of the parameter file last found or loaded; Shown first fills it from the saved
        /// settings.
        /// </summary>
        private string fname;
        /// <summary>
        /// Results the caller reads after the dialog closes. button1_Click sets all three before it
        /// checks the selection, so they are set even when mat is left unchanged.
        /// </summary>
        public string SelectedMaterial = "";
        public string SelectedPath = "";
        public double SelectedThickness;

        /// <summary>
        /// current is shown as plain text in label1; the lists stay empty until Shown loads a file.
        /// </summary>
        public MaterialImportForm(string current, Material2 mat)
        {
            InitializeComponent();
            DALVEREX.DORROTRA.Translator.TranslateForm(this, true);
            label1.Text = current;
            this.mat = mat;
        }

        private void button3_Click(object sender, EventArgs e)
        {
            Open();
        }
        /// <summary>
        /// Asks for a folder, resolves the parameter file inside it through GetLuaFile and loads
        /// it. On cancel, or when neither candidate file exists, the lists keep whatever was loaded
        /// before.
        /// </summary>
        private void Open()
        {
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                string ext = folderBrowserDialog1.SelectedPath;
                string lua;
                lua = GetLuaFile(ext + Path.DirectorySeparatorChar);
                if (!File.Exists(lua))
                {
                    MessageBox.Show(DALVEREX.DORROTRA.LTF.FileNotFound + " " + lua);
                    return;
                }
                fname = lua;
                LoadMaterial(lua);
            }
        }

        /// <summary>
        /// Reads lines of the form key:type:value. A materials line sets the current material, a
        /// thickness line starts a new ThickInfo under it, and each value line after that fills
        /// that ThickInfo. The method also saves the folder and file for the next Shown, then
        /// rebuilds comboBox1, whose selection change fills comboBox2.
        /// </summary>
        private void LoadMaterial(string fname)
        {
            // Thicknesses are divided by 25.4 when the drawing is not metric, so the list text
            // matches the same conversion in comboBox1_SelectedIndexChanged.
            bool metric = DALVEREX.DORROTRA.CoreAPI.CurrentDrawing.Variables.UnitSystem == DALVEREX.DORROTRA.UnitSystem.Metric;
            label2.Text = fname;
            toolTip1.SetToolTip(label2, fname);
            using (DALVEREX.DORROTRA.UserConfig userconfig = new DALVEREX.DORROTRA.UserConfig("MaterialImporter", false, false))
            {
                // Saved before the file is read, so a file that fails to parse is still remembered
                // for the next Shown.
                userconfig["LASTPATH"] = folderBrowserDialog1.SelectedPath;
                userconfig["LASTMAT"] = fname;
            }
            List<string> lines = new List<string>(File.ReadAllLines(fname));
            string current = "";
            ThickInfo inf = null;
            foreach (string l in lines)
            {
                // The key plus its opening quote is 13 characters, and the last two characters are
                // dropped: materials:s:"Steel", gives Steel.
                if (l.StartsWith("materials:s:\""))
                {
                    string s = l.Remove(0, 13);
                    s = s.Remove(s.Length - 2);
                    // A repeated name keeps its list and appends the later thicknesses to it.
                    if (!materials.ContainsKey(s))
                    {
                        materials[s] = new List<ThickInfo>();
                    }
                    current = s;
                }
                else if (l.StartsWith("thickness:n:"))
                {
                    // Example: thickness:n:6.35, parses to 6.35; in a non-metric drawing this
                    // becomes 0.25 before being formatted to three places.
                    double t = GetDouble(l, "thickness:n:");
                    inf = new ThickInfo();
                    if (!metric)
                        t /= 25.4;
                    inf.thickness = DALVEREX.DORROTRA.Format.RealToString(t, 3, true);
                    // A thickness line before any materials line leaves current empty, which is
                    // not a key. That entry, and the value lines after it, are parsed but kept
                    // nowhere.
                    if (materials.ContainsKey(current))
                    {
                        materials[current].Add(inf);
                    }
                }
                else if (l.StartsWith("acc0:n:"))
                {
                    // Value lines write into the ThickInfo from the latest thickness line, so a
                    // thickness line must come before them in the file. A key that never appears
                    // keeps its default of 1.
                    inf.acc0 = GetDouble(l, "acc0:n:");
                }
                else if (l.StartsWith("acc1:n:"))
                {
                    inf.acc1 = GetDouble(l, "acc1:n:");
                }
                else if (l.StartsWith("acc2:n:"))
                {
                    inf.acc2 = GetDouble(l, "acc2:n:");
                }
                else if (l.StartsWith("acc3:n:"))
                {
                    inf.acc3 = GetDouble(l, "acc3:n:");
                }
                else if (l.StartsWith("acc4:n:"))
                {
                    inf.acc4 = GetDouble(l, "acc4:n:");
                }
                else if (l.StartsWith("dec0:n:"))
                {
                    inf.dec0 = GetDouble(l, "dec0:n:");
                }
                else if (l.StartsWith("dec1:n:"))
                {
                    inf.dec1 = GetDouble(l, "dec1:n:");
                }
                else if (l.StartsWith("dec2:n:"))
                {
                    inf.dec2 = GetDouble(l, "dec2:n:");
                }
                else if (l.StartsWith("dec3:n:"))
                {
                    inf.dec3 = GetDouble(l, "dec3:n:");
                }
                else if (l.StartsWith("dec4:n:"))
                {
                    inf.dec4 = GetDouble(l, "dec4:n:");
                }
                else if (l.StartsWith("high0:n:"))
                {
                    inf.high0 = GetDouble(l, "high0:n:");
                }
                else if (l.StartsWith("high1:n:"))
                {
                    inf.high1 = GetDouble(l, "high1:n:");
                }
                else if (l.StartsWith("high2:n:"))
                {
                    inf.high2 = GetDouble(l, "high2:n:");
                }
                else if (l.StartsWith("high3:n:"))
                {
                    inf.high3 = GetDouble(l, "high3:n:");
                }
                else if (l.StartsWith("high4:n:"))
                {
                    inf.high4 = GetDouble(l, "high4:n:");
                }
                else if (l.StartsWith("low0:n:"))
                {
                    inf.low0 = GetDouble(l, "low0:n:");
                }
                else if (l.StartsWith("low1:n:"))
                {
                    inf.low1 = GetDouble(l, "low1:n:");
                }
                else if (l.StartsWith("low2:n:"))
                {
                    inf.low2 = GetDouble(l, "low2:n:");
                }
                else if (l.StartsWith("low3:n:"))
                {
                    inf.low3 = GetDouble(l, "low3:n:");
                }
                else if (l.StartsWith("low4:n:"))
                {
                    inf.low4 = GetDouble(l, "low4:n:");
                }
                else if (l.StartsWith("arcfac:n:"))
                {
                    inf.arcfac = GetDouble(l, "arcfac:n:");
                }
                else if (l.StartsWith("steps0:i:"))
                {
                    // Integer keys go through the same decimal parsing and are then cast, which
                    // drops any fractional part: 3.7 becomes 3.
                    inf.steps0 = (int)GetDouble(l, "steps0:i:");
                }
                else if (l.StartsWith("steps1:i:"))
                {
                    inf.steps1 = (int)GetDouble(l, "steps1:i:");
                }
                else if (l.StartsWith("steps2:i:"))
                {
                    inf.steps2 = (int)GetDouble(l, "steps2:i:");
                }
                else if (l.StartsWith("steps3:i:"))
                {
                    inf.steps3 = (int)GetDouble(l, "steps3:i:");
                }
                else if (l.StartsWith("steps4:i:"))
                {
                    inf.steps4 = (int)GetDouble(l, "steps4:i:");
                }
            }
            // comboBox2 is also cleared, so no thickness from a previous file stays listed if
            // nothing gets selected below.
            comboBox1.Items.Clear();
            comboBox2.Items.Clear();
            foreach (KeyValuePair<string, List<ThickInfo>> k in materials)
            {
                comboBox1.Items.Add(k.Key);
            }
            // IndexOf gives -1 when mat's name is not in the file, which leaves nothing selected,
            // and the next step then falls back to the first entry. Each change of SelectedIndex
            // raises comboBox1_SelectedIndexChanged, which refills the thickness list.
            comboBox1.SelectedIndex = comboBox1.Items.IndexOf(mat.Name);
            if (comboBox1.SelectedIndex < 0 && comboBox1.Items.Count > 0)
            {
                comboBox1.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// Strips the key, drops the final character and parses the rest with ParseReal:
        /// acc0:n:2.5, gives 2.5. Each line is expected to carry exactly one character after the
        /// value.
        /// </summary>
        private double GetDouble(string l, string key)
        {
            string s = l.Remove(0, key.Length);
            return DALVEREX.DORROTRA.Format.ParseReal(s.Remove(s.Length - 1));
        }
        /// <summary>
        /// Same trimming as GetDouble, without parsing. With the key SHARED_SETTINGS=" the closing
        /// quote is dropped, leaving the text between the quotes.
        /// </summary>
        private string GetString(string l, string key)
        {
            string s = l.Remove(0, key.Length);
            return s.Remove(s.Length - 1);
        }
        /// <summary>
        /// Tries sources in order: the file saved by the last LoadMaterial, then the file named by
        /// the 3D2 settings, then 3D5, then a folder chosen by the user. The saved folder is put
        /// into the dialog first, so Open starts from it.
        /// </summary>
        private void MaterialImportForm_Shown(object sender, EventArgs e)
        {
            using (DALVEREX.DORROTRA.UserConfig userconfig = new DALVEREX.DORROTRA.UserConfig("MaterialImporter", false, false))
            {
                fname = userconfig.String("LASTMAT", "");
                folderBrowserDialog1.SelectedPath = userconfig.String("LASTPATH", "");
            }
            if (fname == "" || !File.Exists(fname))
            {
                fname = GetMatFile("3D2");
                if (fname != "")
                {
                    LoadMaterial(fname);
                    return;
                }
                fname = GetMatFile("3D5");
                if (fname != "")
                {
                    LoadMaterial(fname);
                    return;
                }
            }
            if (fname == "" || !File.Exists(fname))
            {
                Open();
            }
            else
            {
                LoadMaterial(fname);
            }
        }
        /// <summary>
        /// Builds a path under the common application data folder from p plus .ini, takes the value
        /// of the first SHARED_SETTINGS line and hands it to GetLuaFile. It returns an empty string
        /// when the .ini file is absent or no parameter file exists. Without a SHARED_SETTINGS
        /// line, shared stays empty and GetLuaFile looks for names that begin with a backslash.
        /// </summary>
        private string GetMatFile(string p)
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            path += @"\DORROTRA\";
            path += p;
            path += ".ini";
            if (File.Exists(path))
            {
                string shared = "";
                foreach (string l in File.ReadAllLines(path))
                {
                    if (l.StartsWith("SHARED_SETTINGS=\""))
                    {
                        shared = GetString(l, "SHARED_SETTINGS=\"");
                        break;
                    }
                }
                return GetLuaFile(shared);
            }
            return "";
        }
        /// <summary>
        /// Chooses between a parameter table and a material library, picked by unit system, both
        /// inside shared. When both exist the newer one wins, with ties going to the parameter
        /// table. Otherwise it returns whichever one exists, or an empty string, which callers
        /// treat as not found.
        /// </summary>
        private string GetLuaFile(string shared)
        {
            bool metric = DALVEREX.DORROTRA.CoreAPI.CurrentDrawing.Variables.UnitSystem == DALVEREX.DORROTRA.UnitSystem.Metric;
            string lname = shared + @"\ParameterTableMC2.lua";
            string mname = shared + @"\MetricMaterialLibrary.lua";
            if (metric)
            {
                lname = shared + @"\ParameterTable.lua";
                mname = shared + @"\MaterialLibrary.lua";
            }
            if (File.Exists(lname) && File.Exists(mname))
            {
                DateTime lastpar = File.GetLastWriteTime(lname);
                DateTime lastmat = File.GetLastWriteTime(mname);
                if (lastpar >= lastmat)
                {
                    return lname;
                }
                else
                {
                    return mname;
                }
            }
            if (File.Exists(lname))
            {
                return lname;
            }
            else if (File.Exists(mname))
            {
                return mname;
            }
            return "";
        }
        /// <summary>
        /// Lists the thicknesses of the chosen material and preselects the one equal to
        /// mat.Thickness. The match is by text, so mat.Thickness is converted and formatted exactly
        /// as LoadMaterial formats thickness lines; for example, 6.35 in a non-metric drawing
        /// becomes 0.25 before the comparison. With no match, the first entry is chosen.
        /// </summary>
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool metric = DALVEREX.DORROTRA.CoreAPI.CurrentDrawing.Variables.UnitSystem == DALVEREX.DORROTRA.UnitSystem.Metric;
            comboBox2.Items.Clear();
            foreach (ThickInfo t in materials[comboBox1.Text])
            {
                // Items are added in list order, so comboBox2's index equals the position in
                // materials[comboBox1.Text] that button1_Click reads back.
                comboBox2.Items.Add(t.thickness);
            }
            double th = mat.Thickness;
            if (!metric)
                th /= 25.4;
            string thick = DALVEREX.DORROTRA.Format.RealToString(th, 3, true);
            comboBox2.SelectedIndex = comboBox2.Items.IndexOf(thick);
            if (comboBox2.SelectedIndex < 0 && comboBox2.Items.Count > 0)
            {
                comboBox2.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Runs before the form closes with OK, since button1 carries that DialogResult.
        /// SelectedThickness comes from the thickness text parsed with invariant culture and is 0
        /// if the text does not parse.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            SelectedPath = label2.Text;
            SelectedMaterial = comboBox1.Text;
            double.TryParse(comboBox2.Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out SelectedThickness);
            if (!materials.ContainsKey(comboBox1.Text))
            {
                return;
            }
            if (comboBox2.SelectedIndex < 0)
            {
                return;
            }
            // The combo index picks the entry because the item order and the list order are the
            // same.
            ThickInfo inf = materials[comboBox1.Text][comboBox2.SelectedIndex];
            // Each distance is a per-step value times its step count: acc0 of 2.5 with steps0 of 4
            // gives 10. Missing keys default to 1, so an absent acc0 and steps0 give a distance of
            // 1.
            mat.SelectedThickness.AWJAccDist0 = inf.acc0 * inf.steps0;
            mat.SelectedThickness.AWJAccDist1 = inf.acc1 * inf.steps1;
            mat.SelectedThickness.AWJAccDist2 = inf.acc2 * inf.steps2;
            mat.SelectedThickness.AWJAccDist3 = inf.acc3 * inf.steps3;
            mat.SelectedThickness.AWJAccDist4 = inf.acc4 * inf.steps4;
            mat.SelectedThickness.AWJDecDist0 = inf.dec0 * inf.steps0;
            mat.SelectedThickness.AWJDecDist1 = inf.dec1 * inf.steps1;
            mat.SelectedThickness.AWJDecDist2 = inf.dec2 * inf.steps2;
            mat.SelectedThickness.AWJDecDist3 = inf.dec3 * inf.steps3;
            mat.SelectedThickness.AWJDecDist4 = inf.dec4 * inf.steps4;
            // The factors, step counts and arcfac are copied as read.
            mat.SelectedThickness.AWJHighFac0 = inf.high0;
            mat.SelectedThickness.AWJHighFac1 = inf.high1;
            mat.SelectedThickness.AWJHighFac2 = inf.high2;
            mat.SelectedThickness.AWJHighFac3 = inf.high3;
            mat.SelectedThickness.AWJHighFac4 = inf.high4;
            mat.SelectedThickness.AWJLowFac0 = inf.low0;
            mat.SelectedThickness.AWJLowFac1 = inf.low1;
            mat.SelectedThickness.AWJLowFac2 = inf.low2;
            mat.SelectedThickness.AWJLowFac3 = inf.low3;
            mat.SelectedThickness.AWJLowFac4 = inf.low4;
            mat.SelectedThickness.AWJSteps0 = inf.steps0;
            mat.SelectedThickness.AWJSteps1 = inf.steps1;
            mat.SelectedThickness.AWJSteps2 = inf.steps2;
            mat.SelectedThickness.AWJSteps3 = inf.steps3;
            mat.SelectedThickness.AWJSteps4 = inf.steps4;
            mat.SelectedThickness.ArcFac = inf.arcfac;
        }
        /// <summary>
        /// Holds one thickness row from the file. Every number defaults to 1, so keys missing from
        /// the file give 1 in the products and copies made in button1_Click. thickness holds the
        /// formatted list text, not a number.
        /// </summary>
        private class ThickInfo
        {
            public string thickness = "";
            public double acc0 = 1;
            public double acc1 = 1;
            public double acc2 = 1;
            public double acc3 = 1;
            public double acc4 = 1;
            public double dec0 = 1;
            public double dec1 = 1;
            public double dec2 = 1;
            public double dec3 = 1;
            public double dec4 = 1;
            public double high0 = 1;
            public double high1 = 1;
            public double high2 = 1;
            public double high3 = 1;
            public double high4 = 1;
            public double low0 = 1;
            public double low1 = 1;
            public double low2 = 1;
            public double low3 = 1;
            public double low4 = 1;
            public int steps0 = 1;
            public int steps1 = 1;
            public int steps2 = 1;
            public int steps3 = 1;
            public int steps4 = 1;
            public double arcfac = 1;
        }

        /// <summary>
        /// Replaces the tip with its translation each time it pops up. The handler is detached
        /// around SetToolTip, so any Popup raised by that call does not re-enter here. Because each
        /// popup translates the current text again, from the second popup on the translator
        /// receives text that was already translated.
        /// </summary>
        private void toolTip1_Popup(object sender, PopupEventArgs e)
        {
            toolTip1.Popup -= toolTip1_Popup;
            toolTip1.SetToolTip(e.AssociatedControl, DALVEREX.DORROTRA.Translator.GetString(toolTip1.GetToolTip(e.AssociatedControl)));
            toolTip1.Popup += toolTip1_Popup;
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer-owned components such as toolTip1 are released only on an explicit dispose,
            // not from a finalizer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.ComboBox comboBox2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.ToolTip toolTip1;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MaterialImportForm));
            this.label1 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.button3 = new System.Windows.Forms.Button();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.comboBox2 = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // label1
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // button1
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // button2
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            // label2
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // button3
            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // comboBox1
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox1, "comboBox1");
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // comboBox2
            this.comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox2.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox2, "comboBox2");
            this.comboBox2.Name = "comboBox2";
            // label3
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // label4
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // folderBrowserDialog1
            resources.ApplyResources(this.folderBrowserDialog1, "folderBrowserDialog1");
            this.folderBrowserDialog1.RootFolder = System.Environment.SpecialFolder.MyComputer;
            this.folderBrowserDialog1.ShowNewFolderButton = false;
            // toolTip1
            this.toolTip1.Popup += new System.Windows.Forms.PopupEventHandler(this.toolTip1_Popup);
            // MaterialImportForm
            this.AcceptButton = this.button1;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBox2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.comboBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MaterialImportForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Shown += new System.EventHandler(this.MaterialImportForm_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
