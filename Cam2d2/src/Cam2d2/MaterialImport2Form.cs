/*
 * Lets the user choose a folder of MATL1 pattern files, parses the material entries from the
 * newest of them, and pairs each distinct entry name with a material from the library list passed
 * to the constructor. On confirmation it builds and saves new Material2 records. On Shown the last
 * file and folder are read from the "Import" UserConfig, with matamap.pat lookups and the folder
 * dialog as fallbacks. Every load goes through LoadMaterial, which fills the grid from matr9 and
 * mats and writes that config back. button1_Click reads the grid back, resolves names with FindR10
 * and FindR9, and builds each result with CreateR9.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DALVEREX.Genamo;
using System.Xml.Serialization;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
    public partial class MaterialImport2Form : Form
    {
        /// <summary>
        /// Full path of the pattern file currently shown. Open, Shown and the radio handler set it
        /// before calling LoadMaterial, which reads it.
        /// </summary>
        string fname;
        /// <summary>
        /// Library materials supplied by the caller. The combo column items, the name uniqueness
        /// checks and FindBestIndex all index this list, so its order must stay fixed while the
        /// form is open.
        /// </summary>
        List<Material2> mats;
        /// <summary>
        /// Entries parsed from fname by ImportMaterial. Several entries may share one name, one per
        /// thickness, and FindR9 gathers all of them.
        /// </summary>
        List<MatR9Info> matr9 = new List<MatR9Info>();
        /// <summary>
        /// Materials built and saved by button1_Click. It is public so the caller can read it after
        /// the dialog closes; entries are appended and never removed.
        /// </summary>
        public List<Material2> mr9 = new List<Material2>();
        /// <summary>
        /// Five values in the order of the XRough, Rough, Medium, Fine and XFine labels, as listed
        /// in listBox1 and written to sliceng.pat.
        /// </summary>
        List<double> qvalues = new List<double>();

        /// <summary>
        /// Translation runs after InitializeComponent because the controls must exist first. The
        /// caller's list reference is stored as given.
        /// </summary>
        public MaterialImport2Form(List<Material2> mats)
        {
            InitializeComponent();
            Translator.TranslateForm(this, true);
            this.mats = mats;
        }

        /// <summary>
        /// Browse button; it reuses Open, the same path Shown takes when no remembered file is
        /// usable.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            Open();
        }

        /// <summary>
        /// Shows the folder dialog and picks the most recently written of four pattern files in the
        /// chosen folder. Cancelling, or choosing a folder without matl1qltpars.pat, leaves the
        /// form and the fname field unchanged.
        /// </summary>
        private void Open()
        {
            // Only an OK result proceeds. SelectedPath may already hold the folder restored from
            // the config in MaterialImport2Form_Shown.
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                string d = folderBrowserDialog1.SelectedPath;
                string opath = d + Path.DirectorySeparatorChar + "matl1qltpars.pat";
                string mat1_0 = folderBrowserDialog1.SelectedPath + Path.DirectorySeparatorChar + "MATL1_0.pat";
                string mat1_1 = folderBrowserDialog1.SelectedPath + Path.DirectorySeparatorChar + "MATL1_1.pat";
                string mat1_2 = folderBrowserDialog1.SelectedPath + Path.DirectorySeparatorChar + "MATL1_2.pat";
                // This local shadows the field, so the field only changes after a file is
                // confirmed to exist.
                string fname = opath;

                // The three checks run in order, each against the winner so far, so fname ends as
                // the newest file. Example: base at hour 1, MATL1_0 at hour 2, MATL1_1 at hour 0,
                // MATL1_2 at hour 3 gives MATL1_0 and then MATL1_2. A candidate is only considered
                // while the current fname exists, so a folder without matl1qltpars.pat never
                // reaches the MATL1 files.
                if (File.Exists(fname) && File.Exists(mat1_0) && File.GetLastWriteTime(mat1_0) > File.GetLastWriteTime(fname)) fname = mat1_0;
                if (File.Exists(fname) && File.Exists(mat1_1) && File.GetLastWriteTime(mat1_1) > File.GetLastWriteTime(fname)) fname = mat1_1;
                if (File.Exists(fname) && File.Exists(mat1_2) && File.GetLastWriteTime(mat1_2) > File.GetLastWriteTime(fname)) fname = mat1_2;

                // Returns without touching the field when the chosen file is absent.
                if (!File.Exists(fname)) return;
                this.fname = fname;
                LoadMaterial();
            }
        }

        /// <summary>
        /// Reloads everything from this.fname: the folder label, the remembered config, the radio
        /// selection, the quality values and the grid. It runs again on each radio change, so it
        /// must tolerate repeated calls.
        /// </summary>
        private void LoadMaterial()
        {
            // label2 holds the folder. The radio matching below and the radio handler use it as
            // the directory part of each candidate path, joined with a backslash.
            label2.Text = Path.GetDirectoryName(this.fname);
            toolTip1.SetToolTip(label2, label2.Text);
            // Remembers the folder and file so MaterialImport2Form_Shown can reload them next
            // time. The using block disposes the config right after the two writes.
            using (UserConfig rc = new UserConfig("Import", false, false))
            {
                rc["Folder"] = folderBrowserDialog1.SelectedPath;
                rc["File"] = this.fname;
            }
            // The radio texts double as file names. The radio handler builds fname from label2 and
            // these texts, so renaming them changes which files are loaded.
            this.radioButton1.Text = "MATL1_0.pat";
            this.radioButton2.Text = "MATL1_1.pat";
            this.radioButton3.Text = "MATL1_2.pat";
            this.radioButton4.Text = "matl1qltpars.pat";
            // Checks the radio whose file is fname, comparing case-insensitively; an unknown name
            // falls back to radioButton1. When this changes the checked button, CheckedChanged
            // runs the shared handler, which rebuilds fname from the same folder and text and
            // calls this method again. In that nested call the matching radio is already checked,
            // so setting it raises no further event.
            if ((label2.Text + @"\" + radioButton1.Text).ToUpper() == this.fname.ToUpper()) radioButton1.Checked = true;
            else if ((label2.Text + @"\" + radioButton2.Text).ToUpper() == this.fname.ToUpper()) radioButton2.Checked = true;
            else if ((label2.Text + @"\" + radioButton3.Text).ToUpper() == this.fname.ToUpper()) radioButton3.Checked = true;
            else if ((label2.Text + @"\" + radioButton4.Text).ToUpper() == this.fname.ToUpper()) radioButton4.Checked = true;
            else radioButton1.Checked = true;
       
            // The quality file is always matlqtpars.pat beside the selected pattern file,
            // whichever of the four is chosen. GetQValues returns defaults when that file is
            // absent.
            string qname = Path.GetDirectoryName(this.fname) + "\\matlqtpars.pat";
            qvalues = GetQValues(qname);
            listBox1.Items.Clear();
            // Indexes 0 to 4 are safe because GetQValues always returns exactly five values.
            listBox1.Items.Add(LTF.XRough + ": " + Format.RealToString(qvalues[0], 2, true));
            listBox1.Items.Add(LTF.Rough + ": " + Format.RealToString(qvalues[1], 2, true));
            listBox1.Items.Add(LTF.Medium + ": " + Format.RealToString(qvalues[2], 2, true));
            listBox1.Items.Add(LTF.Fine + ": " + Format.RealToString(qvalues[3], 2, true));
            listBox1.Items.Add(LTF.XFine + ": " + Format.RealToString(qvalues[4], 2, true));

            // For each name, only the first entry's density and machinability are kept. Later
            // entries with the same name stay separate in matr9 as further thicknesses but do not
            // change the grid text.
            matr9 = ImportMaterial(this.fname);
            Set<string> names = new Set<string>();
            Dictionary<string, double> density = new Dictionary<string, double>();
            Dictionary<string, double> machinability = new Dictionary<string, double>();
            // names is filled from matr9, skipping names already seen.
            foreach(var mat in matr9)
            {
                if(!names.Contains(mat.name))
                {
                    names.Add(mat.name);
                    density[mat.name] = mat.density;
                    machinability[mat.name] = mat.machinability;
                }
            }


            // Column 1 is the combo column. Each item text is the library name followed by a
            // bracketed density and machinability, which button1_Click strips again by splitting
            // at '['. Density is truncated to an int for display: 7850.9 shows as 7850.
            DataGridViewComboBoxColumn cmb = dataGridView1.Columns[1] as DataGridViewComboBoxColumn;
            foreach(var m in mats)
            {
                cmb.Items.Add(m.Name + " [" + ((int)m.Density) + " kg/m³, " + m.Machinability.ToString() + " mm³/min]");
            }
            // The grid is rebuilt from scratch on every load, with one row per distinct entry
            // name.
            dataGridView1.Rows.Clear();
            foreach(var n in names)
            {
                int r = dataGridView1.Rows.Add();
                // Cell 0 shows the entry name with its bracketed values. button1_Click recovers
                // the name by taking the text before the first '[' and trimming it.
                dataGridView1.Rows[r].Cells[0].Value = n + " ["+((int)density[n]).ToString()+" kg/m³, "+ machinability[n].ToString() + " mm³/min]";
                // Falls back to the closest library material when no library material has the bare
                // name. FindBestIndex returns an index into mats, and that index is used on the
                // combo because the items were added in mats order.
                int index = mats.FindIndex(x => x.Name == n);
                if (index < 0) index = this.FindBestIndex(density[n], machinability[n]);
                dataGridView1.Rows[r].Cells[1].Value = cmb.Items[index];

                // Proposes a new library name. Invalid file name characters become '_', then a
                // numeric suffix is appended until no library material has the name, compared
                // case-insensitively. Example: with Steel and Steel_0 already present, the
                // proposal for Steel becomes Steel_1.
                string fname = FixFilename(n);
                string f = fname;
                int k = 0;
                while (this.NameExists(f))
                {
                    f = fname + "_" + (k++);
                }
                dataGridView1.Rows[r].Cells[2].Value = f;
            }
        }

        /// <summary>
        /// Starts from five default values and overrides each one whose MATLQT_ key begins a
        /// trimmed line. A missing file or missing key keeps the default, and a repeated key keeps
        /// its last value. GetDouble2 parses everything after the key, whereas GetDouble also drops
        /// the final character.
        /// </summary>
        private List<double> GetQValues(string qname)
        {
            List<double> values = new List<double>();
            values.Add(1.5);
            values.Add(2);
            values.Add(3);
            values.Add(4);
            values.Add(5);
            if (File.Exists(qname))
            {
                foreach(string l in File.ReadAllLines(qname))
                {
                    // Lines are trimmed first, so leading spaces before a key are accepted.
                    string L = l.Trim();
                    if (L.StartsWith("MATLQT_XRUF="))
                    {
                        values[0] = GetDouble2(L, "MATLQT_XRUF=");
                    }
                    else if (L.StartsWith("MATLQT_RUF="))
                    {
                        values[1] = GetDouble2(L, "MATLQT_RUF=");
                    }
                    else if (L.StartsWith("MATLQT_MEDIUM="))
                    {
                        values[2] = GetDouble2(L, "MATLQT_MEDIUM=");
                    }
                    else if (L.StartsWith("MATLQT_FINE="))
                    {
                        values[3] = GetDouble2(L, "MATLQT_FINE=");
                    }
                    else if (L.StartsWith("MATLQT_XFINE="))
                    {
                        values[4] = GetDouble2(L, "MATLQT_XFINE=");
                    }
                }
            }
            return values;
        }

        /// <summary>
        /// Chooses the library material closest to an imported entry. Scanning from index 0, a
        /// candidate whose machinability Calc.Equals deems equal to the current best's competes on
        /// density distance; any other candidate competes on machinability distance. Example:
        /// target 7800 and 100 with A(2700, 300), B(7850, 100), C(7900, 100): B replaces A because
        /// 0 &lt; 200. C ties B on machinability and loses on density, 100 against 50, so 1 is
        /// returned. An empty mats gives 0.
        /// </summary>
        private int FindBestIndex(double density, double machinability)
        {
            int best = 0;
            for (int m = 0; m < mats.Count; m++)
            {
                if (Calc.Equals(mats[m].Machinability, mats[best].Machinability))  
                {
                    if (Math.Abs(mats[m].Density - density) < Math.Abs(mats[best].Density - density)) best = m;
                }
                else
                {
                    if (Math.Abs(mats[m].Machinability - machinability) < Math.Abs(mats[best].Machinability - machinability)) best = m;
                }
            }
            return best;
        }

        /// <summary>
        /// Parses the pattern file into MatR9Info records. A trimmed line starting with MatName
        /// closes the current record and opens a new one, and key lines before the first MatName
        /// are ignored. Every other line is matched against the key prefixes in the order written,
        /// the first match wins, and unknown keys are skipped. Records are not merged, so several
        /// records with one name stay separate.
        /// </summary>
        private List<MatR9Info> ImportMaterial(string fname)
        {
            List<MatR9Info> mats = new List<MatR9Info>();
            #region Import File   
            // The whole file is read at once, and an I/O error from File.ReadAllLines propagates
            // to the caller.
            List<string> lines = new List<string>(File.ReadAllLines(fname));
            MatR9Info mat = null;
            foreach(string line in lines)
            {
                // Trimming lets indented lines match; the key comparison itself is case-sensitive.
                string l = line.Trim();
                if (l.StartsWith("MatName"))
                {
                    // Drops the first seven characters and the last two, leaving the name between
                    // the key and the line terminator. Any change to the MatName line layout must
                    // keep these two counts in step.
                    string name = l.Remove(0, 7);
                    name = name.Remove(name.Length - 2);
                    // The previous record is only stored once the next MatName is seen; the last
                    // record is stored after the loop.
                    if (mat != null)
                    {
                        mats.Add(mat);
                    }
                    mat = new MatR9Info();
                    mat.name = name;
                }
                if (mat != null)
                {
                    // Each branch strips its own key with GetDouble or GetString, and both also
                    // drop the final character of the line.
                    if (l.StartsWith("Map_lock="))
                    {
                        // Integer fields are parsed as doubles and cast, which truncates toward
                        // zero: 1.9 becomes 1 and -1.9 becomes -1.
                        mat.locked = (int)GetDouble(l, "Map_lock=");
                    }
                    else if (l.StartsWith("awj="))
                    {
                        mat.awj = (int)GetDouble(l, "awj=");
                    }
                    else if (l.StartsWith("general="))
                    {
                        mat.general = (int)GetDouble(l, "general=");
                    }
                    else if (l.StartsWith("las="))
                    {
                        mat.las = (int)GetDouble(l, "las=");
                    }
                    else if (l.StartsWith("gas="))
                    {
                        mat.gas = (int)GetDouble(l, "gas=");
                    }
                    else if (l.StartsWith("plasma="))
                    {
                        mat.plasma = (int)GetDouble(l, "plasma=");
                    }
                    else if (l.StartsWith("mark_use_abr="))
                    {
                        mat.mark_use_abr = (int)GetDouble(l, "mark_use_abr=");
                    }
                    else if (l.StartsWith("point_use_abr="))
                    {
                        mat.point_use_abr = (int)GetDouble(l, "point_use_abr=");
                    }
                    else if (l.StartsWith("pierce_vacuum="))
                    {
                        mat.pierce_vacuum = (int)GetDouble(l, "pierce_vacuum=");
                    }
                    else if (l.StartsWith("density="))
                    {
                        mat.density = GetDouble(l, "density=");
                    }
                    else if (l.StartsWith("cost="))
                    {
                        mat.cost = GetDouble(l, "cost=");
                    }
                    else if (l.StartsWith("usertext="))
                    {
                        // GetString turns a value of ? into an empty string.
                        mat.usertext = GetString(l, "usertext=");
                    }
                    else if (l.StartsWith("thick="))
                    {
                        mat.thick = GetDouble(l, "thick=");
                    }
                    else if (l.StartsWith("acc_dist0="))
                    {
                        mat.acc_dist0 = GetDouble(l, "acc_dist0=");
                    }
                    else if (l.StartsWith("acc_dist1="))
                    {
                        mat.acc_dist1 = GetDouble(l, "acc_dist1=");
                    }
                    else if (l.StartsWith("acc_dist2="))
                    {
                        mat.acc_dist2 = GetDouble(l, "acc_dist2=");
                    }
                    else if (l.StartsWith("acc_dist3="))
                    {
                        mat.acc_dist3 = GetDouble(l, "acc_dist3=");
                    }
                    else if (l.StartsWith("acc_dist4="))
                    {
                        mat.acc_dist4 = GetDouble(l, "acc_dist4=");
                    }
                    else if (l.StartsWith("dec_dist0="))
                    {
                        mat.dec_dist0 = GetDouble(l, "dec_dist0=");
                    }
                    else if (l.StartsWith("dec_dist1="))
                    {
                        mat.dec_dist1 = GetDouble(l, "dec_dist1=");
                    }
                    else if (l.StartsWith("dec_dist2="))
                    {
                        mat.dec_dist2 = GetDouble(l, "dec_dist2=");
                    }
                    else if (l.StartsWith("dec_dist3="))
                    {
                        mat.dec_dist3 = GetDouble(l, "dec_dist3=");
                    }
                    else if (l.StartsWith("dec_dist4="))
                    {
                        mat.dec_dist4 = GetDouble(l, "dec_dist4=");
                    }
                    else if (l.StartsWith("high_fac0="))
                    {
                        mat.high_fac0 = GetDouble(l, "high_fac0=");
                    }
                    else if (l.StartsWith("high_fac1="))
                    {
                        mat.high_fac1 = GetDouble(l, "high_fac1=");
                    }
                    else if (l.StartsWith("high_fac2="))
                    {
                        mat.high_fac2 = GetDouble(l, "high_fac2=");
                    }
                    else if (l.StartsWith("high_fac3="))
                    {
                        mat.high_fac3 = GetDouble(l, "high_fac3=");
                    }
                    else if (l.StartsWith("high_fac4="))
                    {
                        mat.high_fac4 = GetDouble(l, "high_fac4=");
                    }
                    else if (l.StartsWith("low_fac0="))
                    {
                        mat.low_fac0 = GetDouble(l, "low_fac0=");
                    }
                    else if (l.StartsWith("low_fac1="))
                    {
                        mat.low_fac1 = GetDouble(l, "low_fac1=");
                    }
                    else if (l.StartsWith("low_fac2="))
                    {
                        mat.low_fac2 = GetDouble(l, "low_fac2=");
                    }
                    else if (l.StartsWith("low_fac3="))
                    {
                        mat.low_fac3 = GetDouble(l, "low_fac3=");
                    }
                    else if (l.StartsWith("low_fac4="))
                    {
                        mat.low_fac4 = GetDouble(l, "low_fac4=");
                    }
                    else if (l.StartsWith("arc_fac2="))
                    {
                        mat.arc_fac2 = GetDouble(l, "arc_fac2=");
                    }
                    else if (l.StartsWith("steps0="))
                    {
                        // The steps values later multiply the acceleration and deceleration
                        // distances in CreateR9.
                        mat.steps0 = (int)GetDouble(l, "steps0=");
                    }
                    else if (l.StartsWith("steps1="))
                    {
                        mat.steps1 = (int)GetDouble(l, "steps1=");
                    }
                    else if (l.StartsWith("steps2="))
                    {
                        mat.steps2 = (int)GetDouble(l, "steps2=");
                    }
                    else if (l.StartsWith("steps3="))
                    {
                        mat.steps3 = (int)GetDouble(l, "steps3=");
                    }
                    else if (l.StartsWith("steps4="))
                    {
                        mat.steps4 = (int)GetDouble(l, "steps4=");
                    }
                    else if (l.StartsWith("part_distance="))
                    {
                        mat.part_distance = GetDouble(l, "part_distance=");
                    }
                    else if (l.StartsWith("pierce_diam="))
                    {
                        mat.pierce_diam = GetDouble(l, "pierce_diam=");
                    }
                    else if (l.StartsWith("abrasive_flow_piercing="))
                    {
                        mat.abrasive_flow_piercing = GetDouble(l, "abrasive_flow_piercing=");
                    }
                    else if (l.StartsWith("abrasive_flow_cutting="))
                    {
                        mat.abrasive_flow_cutting = GetDouble(l, "abrasive_flow_cutting=");
                    }
                    else if (l.StartsWith("abrasive_flow_marking="))
                    {
                        mat.abrasive_flow_marking = GetDouble(l, "abrasive_flow_marking=");
                    }
                    else if (l.StartsWith("pressure_piercing="))
                    {
                        mat.pressure_piercing = GetDouble(l, "pressure_piercing=");
                    }
                    else if (l.StartsWith("pressure_cutting="))
                    {
                        mat.pressure_cutting = GetDouble(l, "pressure_cutting=");
                    }
                    else if (l.StartsWith("pressure_marking="))
                    {
                        mat.pressure_marking = GetDouble(l, "pressure_marking=");
                    }
                    else if (l.StartsWith("standoff="))
                    {
                        mat.standoff = GetDouble(l, "standoff=");
                    }
                    else if (l.StartsWith("loop_radius="))
                    {
                        mat.loop_radius = GetDouble(l, "loop_radius=");
                    }
                    else if (l.StartsWith("technology0="))
                    {
                        mat.technology0 = GetString(l, "technology0=");
                    }
                    else if (l.StartsWith("technology1="))
                    {
                        mat.technology1 = GetString(l, "technology1=");
                    }
                    else if (l.StartsWith("technology2="))
                    {
                        mat.technology2 = GetString(l, "technology2=");
                    }
                    else if (l.StartsWith("technology3="))
                    {
                        mat.technology3 = GetString(l, "technology3=");
                    }
                    else if (l.StartsWith("technology4="))
                    {
                        mat.technology4 = GetString(l, "technology4=");
                    }

                    else if (l.StartsWith("options0="))
                    {
                        mat.options0 = GetString(l, "options0=");
                    }
                    else if (l.StartsWith("options1="))
                    {
                        mat.options1 = GetString(l, "options1=");
                    }
                    else if (l.StartsWith("options2="))
                    {
                        mat.options2 = GetString(l, "options2=");
                    }
                    else if (l.StartsWith("options3="))
                    {
                        mat.options3 = GetString(l, "options3=");
                    }
                    else if (l.StartsWith("options4="))
                    {
                        mat.options4 = GetString(l, "options4=");
                    }
                    else if (l.StartsWith("laser_cut_feed0="))
                    {
                        mat.laser_cut_feed0 = GetDouble(l, "laser_cut_feed0=");
                    }
                    else if (l.StartsWith("laser_cut_feed1="))
                    {
                        mat.laser_cut_feed1 = GetDouble(l, "laser_cut_feed1=");
                    }
                    else if (l.StartsWith("laser_cut_feed2="))
                    {
                        mat.laser_cut_feed2 = GetDouble(l, "laser_cut_feed2=");
                    }
                    else if (l.StartsWith("laser_cut_feed3="))
                    {
                        mat.laser_cut_feed3 = GetDouble(l, "laser_cut_feed3=");
                    }
                    else if (l.StartsWith("laser_cut_feed4="))
                    {
                        mat.laser_cut_feed4 = GetDouble(l, "laser_cut_feed4=");
                    }
                    else if (l.StartsWith("circ_pierce="))
                    {
                        mat.circ_pierce = GetDouble(l, "circ_pierce=");
                    }
                    else if (l.StartsWith("cut_feed0="))
                    {
                        mat.cut_feed0 = GetDouble(l, "cut_feed0=");
                    }
                    else if (l.StartsWith("cut_feed_max0="))
                    {
                        mat.cut_feed_max0 = GetDouble(l, "cut_feed_max0=");
                    }
                    else if (l.StartsWith("mark_feed0="))
                    {
                        mat.mark_feed0 = GetDouble(l, "mark_feed0=");
                    }
                    else if (l.StartsWith("mark_delay0="))
                    {
                        mat.mark_delay0 = GetDouble(l, "mark_delay0=");
                    }
                    else if (l.StartsWith("point_delay0="))
                    {
                        mat.point_delay0 = GetDouble(l, "point_delay0=");
                    }
                    else if (l.StartsWith("stat_pierce0="))
                    {
                        mat.stat_pierce0 = GetDouble(l, "stat_pierce0=");
                    }
                    else if (l.StartsWith("part_dist0="))
                    {
                        mat.part_dist0 = GetDouble(l, "part_dist0=");
                    }
                    else if (l.StartsWith("pierce_dia0="))
                    {
                        mat.pierce_dia0 = GetDouble(l, "pierce_dia0=");
                    }

                    else if (l.StartsWith("cut_feed1="))
                    {
                        mat.cut_feed1 = GetDouble(l, "cut_feed1=");
                    }
                    else if (l.StartsWith("cut_feed_max1="))
                    {
                        mat.cut_feed_max1 = GetDouble(l, "cut_feed_max1=");
                    }
                    else if (l.StartsWith("mark_feed1="))
                    {
                        mat.mark_feed1 = GetDouble(l, "mark_feed1=");
                    }
                    else if (l.StartsWith("mark_delay1="))
                    {
                        mat.mark_delay1 = GetDouble(l, "mark_delay1=");
                    }
                    else if (l.StartsWith("point_delay1="))
                    {
                        mat.point_delay1 = GetDouble(l, "point_delay1=");
                    }
                    else if (l.StartsWith("stat_pierce1="))
                    {
                        mat.stat_pierce1 = GetDouble(l, "stat_pierce1=");
                    }
                    else if (l.StartsWith("part_dist1="))
                    {
                        mat.part_dist1 = GetDouble(l, "part_dist1=");
                    }
                    else if (l.StartsWith("pierce_dia1="))
                    {
                        mat.pierce_dia1 = GetDouble(l, "pierce_dia1=");
                    }

                    else if (l.StartsWith("cut_feed2="))
                    {
                        mat.cut_feed2 = GetDouble(l, "cut_feed2=");
                    }
                    else if (l.StartsWith("cut_feed_max2="))
                    {
                        mat.cut_feed_max2 = GetDouble(l, "cut_feed_max2=");
                    }
                    else if (l.StartsWith("mark_feed2="))
                    {
                        mat.mark_feed2 = GetDouble(l, "mark_feed2=");
                    }
                    else if (l.StartsWith("mark_delay2="))
                    {
                        mat.mark_delay2 = GetDouble(l, "mark_delay2=");
                    }
                    else if (l.StartsWith("point_delay2="))
                    {
                        mat.point_delay2 = GetDouble(l, "point_delay2=");
                    }
                    else if (l.StartsWith("stat_pierce2="))
                    {
                        mat.stat_pierce2 = GetDouble(l, "stat_pierce2=");
                    }
                    else if (l.StartsWith("part_dist2="))
                    {
                        mat.part_dist2 = GetDouble(l, "part_dist2=");
                    }
                    else if (l.StartsWith("pierce_dia2="))
                    {
                        mat.pierce_dia2 = GetDouble(l, "pierce_dia2=");
                    }

                    else if (l.StartsWith("cut_feed3="))
                    {
                        mat.cut_feed3 = GetDouble(l, "cut_feed3=");
                    }
                    else if (l.StartsWith("cut_feed_max3="))
                    {
                        mat.cut_feed_max3 = GetDouble(l, "cut_feed_max3=");
                    }
                    else if (l.StartsWith("mark_feed3="))
                    {
                        mat.mark_feed3 = GetDouble(l, "mark_feed3=");
                    }
                    else if (l.StartsWith("mark_delay3="))
                    {
                        mat.mark_delay3 = GetDouble(l, "mark_delay3=");
                    }
                    else if (l.StartsWith("point_delay3="))
                    {
                        mat.point_delay3 = GetDouble(l, "point_delay3=");
                    }
                    else if (l.StartsWith("stat_pierce3="))
                    {
                        mat.stat_pierce3 = GetDouble(l, "stat_pierce3=");
                    }
                    else if (l.StartsWith("part_dist3="))
                    {
                        mat.part_dist3 = GetDouble(l, "part_dist3=");
                    }
                    else if (l.StartsWith("pierce_dia3="))
                    {
                        mat.pierce_dia3 = GetDouble(l, "pierce_dia3=");
                    }

                    else if (l.StartsWith("cut_feed4="))
                    {
                        mat.cut_feed4 = GetDouble(l, "cut_feed4=");
                    }
                    else if (l.StartsWith("cut_feed_max4="))
                    {
                        mat.cut_feed_max4 = GetDouble(l, "cut_feed_max4=");
                    }
                    else if (l.StartsWith("mark_feed4="))
                    {
                        mat.mark_feed4 = GetDouble(l, "mark_feed4=");
                    }
                    else if (l.StartsWith("mark_delay4="))
                    {
                        mat.mark_delay4 = GetDouble(l, "mark_delay4=");
                    }
                    else if (l.StartsWith("point_delay4="))
                    {
                        mat.point_delay4 = GetDouble(l, "point_delay4=");
                    }
                    else if (l.StartsWith("stat_pierce4="))
                    {
                        mat.stat_pierce4 = GetDouble(l, "stat_pierce4=");
                    }
                    else if (l.StartsWith("part_dist4="))
                    {
                        mat.part_dist4 = GetDouble(l, "part_dist4=");
                    }
                    else if (l.StartsWith("pierce_dia4="))
                    {
                        mat.pierce_dia4 = GetDouble(l, "pierce_dia4=");
                    }
                    else if (l.StartsWith("stat_pierce_low="))
                    {
                        mat.stat_pierce_low = GetDouble(l, "stat_pierce_low=");
                    }
                    else if (l.StartsWith("circ_pierce_low="))
                    {
                        mat.circ_pierce_low = GetDouble(l, "circ_pierce_low=");
                    }
                    else if (l.StartsWith("machinability="))
                    {
                        // machinability and density feed the grid text, FindBestIndex and the
                        // created material.
                        mat.machinability = GetDouble(l, "machinability=");
                    }
                    else if (l.StartsWith("linear_dist0="))
                    {
                        mat.linear_dist0 = GetDouble(l, "linear_dist0=");
                    }
                    else if (l.StartsWith("linear_dist1="))
                    {
                        mat.linear_dist1 = GetDouble(l, "linear_dist1=");
                    }
                    else if (l.StartsWith("linear_dist2="))
                    {
                        mat.linear_dist2 = GetDouble(l, "linear_dist2=");
                    }
                    else if (l.StartsWith("linear_dist3="))
                    {
                        mat.linear_dist3 = GetDouble(l, "linear_dist3=");
                    }
                    else if (l.StartsWith("linear_dist4="))
                    {
                        mat.linear_dist4 = GetDouble(l, "linear_dist4=");
                    }
                    else if (l.StartsWith("overcut_dist0="))
                    {
                        mat.overcut_dist0 = GetDouble(l, "overcut_dist0=");
                    }
                    else if (l.StartsWith("overcut_dist1="))
                    {
                        mat.overcut_dist1 = GetDouble(l, "overcut_dist1=");
                    }
                    else if (l.StartsWith("overcut_dist2="))
                    {
                        mat.overcut_dist2 = GetDouble(l, "overcut_dist2=");
                    }
                    else if (l.StartsWith("overcut_dist3="))
                    {
                        mat.overcut_dist3 = GetDouble(l, "overcut_dist3=");
                    }
                    else if (l.StartsWith("overcut_dist4="))
                    {
                        mat.overcut_dist4 = GetDouble(l, "overcut_dist4=");
                    }
                    else if (l.StartsWith("kerf_dev0="))
                    {
                        mat.kerf_dev0 = GetDouble(l, "kerf_dev0=");
                    }
                    else if (l.StartsWith("kerf_dev1="))
                    {
                        mat.kerf_dev1 = GetDouble(l, "kerf_dev1=");
                    }
                    else if (l.StartsWith("kerf_dev2="))
                    {
                        mat.kerf_dev2 = GetDouble(l, "kerf_dev2=");
                    }
                    else if (l.StartsWith("kerf_dev3="))
                    {
                        mat.kerf_dev3 = GetDouble(l, "kerf_dev3=");
                    }
                    else if (l.StartsWith("kerf_dev4="))
                    {
                        mat.kerf_dev4 = GetDouble(l, "kerf_dev4=");
                    }
                    else if (l.StartsWith("user0="))
                    {
                        mat.user0 = GetDouble(l, "user0=");
                    }
                    else if (l.StartsWith("user1="))
                    {
                        mat.user1 = GetDouble(l, "user1=");
                    }
                    else if (l.StartsWith("user2="))
                    {
                        mat.user2 = GetDouble(l, "user2=");
                    }
                    else if (l.StartsWith("user3="))
                    {
                        mat.user3 = GetDouble(l, "user3=");
                    }
                    else if (l.StartsWith("user4="))
                    {
                        mat.user4 = GetDouble(l, "user4=");
                    }
                    else if (l.StartsWith("arc_fac0="))
                    {
                        mat.arc_fac0 = GetDouble(l, "arc_fac0=");
                    }
                    else if (l.StartsWith("arc_fac1="))
                    {
                        mat.arc_fac1 = GetDouble(l, "arc_fac1=");
                    }
                    else if (l.StartsWith("arc_fac2="))
                    {
                        mat.arc_fac2 = GetDouble(l, "arc_fac2=");
                    }
                    else if (l.StartsWith("arc_fac3="))
                    {
                        mat.arc_fac3 = GetDouble(l, "arc_fac3=");
                    }
                    else if (l.StartsWith("arc_fac4="))
                    {
                        mat.arc_fac4 = GetDouble(l, "arc_fac4=");
                    }
                    else if (l.StartsWith("angle_high0="))
                    {
                        mat.angle_high0 = GetDouble(l, "angle_high0=");
                    }
                    else if (l.StartsWith("angle_high1="))
                    {
                        mat.angle_high1 = GetDouble(l, "angle_high1=");
                    }
                    else if (l.StartsWith("angle_high2="))
                    {
                        mat.angle_high2 = GetDouble(l, "angle_high2=");
                    }
                    else if (l.StartsWith("angle_high3="))
                    {
                        mat.angle_high3 = GetDouble(l, "angle_high3=");
                    }
                    else if (l.StartsWith("angle_high4="))
                    {
                        mat.angle_high4 = GetDouble(l, "angle_high4=");
                    }
                    else if (l.StartsWith("angle_low0="))
                    {
                        mat.angle_low0 = GetDouble(l, "angle_low0=");
                    }
                    else if (l.StartsWith("angle_low1="))
                    {
                        mat.angle_low1 = GetDouble(l, "angle_low1=");
                    }
                    else if (l.StartsWith("angle_low2="))
                    {
                        mat.angle_low2 = GetDouble(l, "angle_low2=");
                    }
                    else if (l.StartsWith("angle_low3="))
                    {
                        mat.angle_low3 = GetDouble(l, "angle_low3=");
                    }
                    else if (l.StartsWith("angle_low4="))
                    {
                        mat.angle_low4 = GetDouble(l, "angle_low4=");
                    }
                    else if (l.StartsWith("taper_angle0="))
                    {
                        mat.taper_angle0 = GetDouble(l, "taper_angle0=");
                    }
                    else if (l.StartsWith("taper_angle1="))
                    {
                        mat.taper_angle1 = GetDouble(l, "taper_angle1=");
                    }
                    else if (l.StartsWith("taper_angle2="))
                    {
                        mat.taper_angle2 = GetDouble(l, "taper_angle2=");
                    }
                    else if (l.StartsWith("taper_feed0="))
                    {
                        mat.taper_feed0 = GetDouble(l, "taper_feed0=");
                    }
                    else if (l.StartsWith("taper_feed1="))
                    {
                        mat.taper_feed1 = GetDouble(l, "taper_feed1=");
                    }
                    else if (l.StartsWith("taper_feed2="))
                    {
                        mat.taper_feed2 = GetDouble(l, "taper_feed2=");
                    }
                    else if (l.StartsWith("taper_lock="))
                    {
                        mat.taper_lock = (int)GetDouble(l, "taper_lock=");
                    }
                    else if (l.StartsWith("taper_lock_info="))
                    {
                        mat.taper_lock_info = GetString(l, "taper_lock_info=");
                    }
                    else if (l.StartsWith("cut_cost0="))
                    {
                        mat.cut_cost0 = GetDouble(l, "cut_cost0=");
                    }
                    else if (l.StartsWith("cut_cost1="))
                    {
                        mat.cut_cost1 = GetDouble(l, "cut_cost1=");
                    }
                    else if (l.StartsWith("cut_cost2="))
                    {
                        mat.cut_cost2 = GetDouble(l, "cut_cost2=");
                    }
                    else if (l.StartsWith("cut_cost3="))
                    {
                        mat.cut_cost3 = GetDouble(l, "cut_cost3=");
                    }
                    else if (l.StartsWith("cut_cost4="))
                    {
                        mat.cut_cost4 = GetDouble(l, "cut_cost4=");
                    }
                    else if (l.StartsWith("pierce_cost0="))
                    {
                        mat.pierce_cost0 = GetDouble(l, "pierce_cost0=");
                    }
                    else if (l.StartsWith("pierce_cost1="))
                    {
                        mat.pierce_cost1 = GetDouble(l, "pierce_cost1=");
                    }
                    else if (l.StartsWith("pierce_cost2="))
                    {
                        mat.pierce_cost2 = GetDouble(l, "pierce_cost2=");
                    }
                    else if (l.StartsWith("pierce_cost3="))
                    {
                        mat.pierce_cost3 = GetDouble(l, "pierce_cost3=");
                    }
                    else if (l.StartsWith("pierce_cost4="))
                    {
                        mat.pierce_cost4 = GetDouble(l, "pierce_cost4=");
                    }
                }
            }
            // Stores the record still open at end of file. An empty file, or one without MatName,
            // returns an empty list.
            if (mat != null)
            {
                mats.Add(mat);
            }
            #endregion

            return mats;
        }

        /// <summary>
        /// Strips the key and parses the rest as it is; only the quality file lines use this.
        /// </summary>
        private double GetDouble2(string l, string key)
        {
            l = l.Remove(0, key.Length);
            return Format.ParseReal(l);
        }
        /// <summary>
        /// Strips the key and the final character before parsing, so key=value followed by one
        /// trailing character parses value. A line holding only the key leaves an empty string, and
        /// Remove then throws ArgumentOutOfRangeException.
        /// </summary>
        private double GetDouble(string l, string key)
        {
            l = l.Remove(0, key.Length);
            string error;
            return Format.ParseReal(l.Remove(l.Length - 1), out error); 
        }

        /// <summary>
        /// Like GetDouble, drops the key and the final character, and a lone ? stands for an empty
        /// value. Example: usertext=abcX yields abc.
        /// </summary>
        private string GetString(string l, string key)
        {
            l = l.Remove(0, key.Length);
            l = l.Remove(l.Length - 1);
            if (l == "?") l = "";
            return l;
        }

        /// <summary>
        /// Looks for matamap.pat in subfolder p of the common application data folder. It takes the
        /// text after the first line starting with MATAMAP= as a directory prefix and returns that
        /// prefix joined to matl1qltpars.pat if that file exists; otherwise it returns an empty
        /// string.
        /// </summary>
        private string GetMatFile(string p)
        {
            string d = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            d = d + "\\" + p + "\\matamap.pat";
            if (File.Exists(d))
            {
                string path = "";
                string[] lines = File.ReadAllLines(d);
                foreach(string l in lines)
                {
                    if (l.StartsWith("MATAMAP="))
                    {
                        // 8 is the length of MATAMAP=. The prefix is joined with no separator, so
                        // it must already end with one. Without a MATAMAP= line the prefix stays
                        // empty, and the bare file name is checked against the current directory.
                        path = l.Substring(8);
                        break;
                    }
                }

                string fname = path + "matl1qltpars.pat";
                if (File.Exists(fname)) return fname;
            }
            return "";
        }

        /// <summary>
        /// Restores the last file and folder from the Import config that LoadMaterial writes. When
        /// that file is gone, it tries the paths named by the matamap files in subfolders 1 and 2,
        /// in that order, before falling back to the folder dialog.
        /// </summary>
        private void MaterialImport2Form_Shown(object sender, EventArgs e)
        {
            using (UserConfig rc = new UserConfig("Import", false, false))
            {
                // Assigns the field that LoadMaterial reads.
                this.fname = rc.String("File", "");
                this.folderBrowserDialog1.SelectedPath = rc.String("Folder", "");
            }
            if (fname == "" || !File.Exists(fname))
            {
                // GetMatFile returns an empty string when matamap.pat or the file it names is
                // missing, so each attempt is tested before loading.
                fname = GetMatFile("1");
                if (fname != "")
                {
                    this.LoadMaterial();
                    return;
                }
                fname = GetMatFile("2");
                if (fname != "")
                {
                    this.LoadMaterial();
                    return;
                }
            }


            // With these five defaults, a cancelled dialog still leaves five values for
            // button1_Click to write. When a file loads, GetQValues replaces the list.
            qvalues.Add(1.5);
            qvalues.Add(2);
            qvalues.Add(3);
            qvalues.Add(4);
            qvalues.Add(5);
            // Still no usable file, so the folder dialog opens; cancelling it leaves the grid
            // empty.
            if (fname == "" || !File.Exists(fname))
            {
                Open();
                return;
            }
            LoadMaterial();
        }

        /// <summary>
        /// OK button. It asks for confirmation with No preselected; answering No sets DialogResult
        /// to None, which keeps the dialog open despite the button's OK result. Otherwise each grid
        /// row whose library choice and entry name both resolve yields one new material. All new
        /// materials are then saved, and the quality values are optionally written.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(LTF.AreYouSure, LTF.Import, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.No)
            {
                this.DialogResult = DialogResult.None;
                return;
            }
            string log = "";
            for(int r = 0; r < dataGridView1.Rows.Count; r++)
            {
                string r9 = dataGridView1.Rows[r].Cells[0].Value as string;
                string r10 = dataGridView1.Rows[r].Cells[1].Value as string;
                string newname = dataGridView1.Rows[r].Cells[2].Value as string;
                // Cuts the bracketed values off both display texts, so "Steel [7850 kg/m³, 100
                // mm³/min]" becomes "Steel". A name that itself contains [ is cut at that point
                // too.
                r9 = r9.Split('[')[0].Trim();
                r10 = r10.Split('[')[0].Trim();

                // m10 is the library template chosen in the combo. FindR10 compares the stripped
                // text with library names exactly.
                Material2 m10 = FindR10(r10);
                if (m10 != null)
                {
                    List<MatR9Info> m9 = FindR9(r9);
                    // Rows whose entry name matches no parsed entry are skipped without a message.
                    if(m9.Count > 0)
                    {
                        // newname is taken from the grid as typed. CreateR9 applies FixFilename
                        // and its own uniqueness loop.
                        mr9.Add(CreateR9(m10, m9, newname));
                        log = log + m9[0].name + " (R9) -> " + mr9[mr9.Count - 1].Name + " (R10)\r\n";
                    }
                }
            }

            // Every row is built before any material is saved.
            foreach(var m in mr9)
            {
                m.Save();
            }

            // checkBox1 starts checked. When it is checked, the five quality values replace the
            // whole of sliceng.pat in the shared folder, one value per line with two decimals.
            if(checkBox1.Checked)
            {
                string qname = CoreAPI.PathShared + @"\sliceng.pat";
                List<string> qlines = new List<string>();
                foreach(double v in qvalues)
                {
                    qlines.Add(Format.RealToString(v, 2, false));
                }
                File.WriteAllLines(qname, qlines);
            }
        }

        /// <summary>
        /// Replaces each character listed by Path.GetInvalidFileNameChars with '_'; for example A/B
        /// becomes A_B. The length is unchanged, so an empty name stays empty.
        /// </summary>
        private string FixFilename(string fname)
        {
            foreach(char c in Path.GetInvalidFileNameChars())
            {
                fname = fname.Replace(c, '_');
            }
            return fname;
        }

        /// <summary>
        /// Builds one library material from the chosen template and all imported entries of one
        /// name. The template file is copied under the new name and loaded, and its qualities are
        /// replaced by a single default quality. Its thicknesses are then rebuilt with one per
        /// entry, each starting from the template thickness nearest that entry's thick value. The
        /// caller must pass at least one entry, since mr9[0] is read.
        /// </summary>
        private Material2 CreateR9(Material2 mr10, List<MatR9Info> mr9, string newname)
        {
            // Entries from MATL1_1.pat and matl1qltpars.pat are treated as inch values, and
            // lengths below are scaled by 25.4. Entries from the other two files are taken as they
            // are.
            bool inch = radioButton2.Checked || radioButton4.Checked;
            Material2 mat = new Material2();
            string fname = FixFilename(newname);
            // Checks the name against the library and appends _0, _1 and so on while the name is
            // taken.
            int n = 0;
            while(this.NameExists(fname))
            {
                fname = newname + "_" + (n++);
            }

            // The target folder depends on the current drawing's unit system: mtl for metric,
            // mtl.in otherwise. The template is read from the same folder.
            string newfile = CoreAPI.PathShared + @"\mtl\"+fname+".mtl.xml";
            if (CoreAPI.CurrentDrawing.Variables.UnitSystem != UnitSystem.Metric) newfile = CoreAPI.PathShared + @"\mtl.in\" + fname + ".mtl.xml";

            // The template file is looked up by library name in that unit folder, and File.Copy
            // throws when it is missing.
            string oldfile = CoreAPI.PathShared + @"\mtl\" + mr10.Name + ".mtl.xml";
            if (CoreAPI.CurrentDrawing.Variables.UnitSystem != UnitSystem.Metric) oldfile = CoreAPI.PathShared + @"\mtl.in\" + mr10.Name + ".mtl.xml";
            // Overwrites any existing file of that name. The new material starts as the template's
            // content, and everything not set below keeps the template's values.
            File.Copy(oldfile, newfile, true);
            mat = Material2.Load(fname, mr10.Thickness, mr10.SelectedQuality.Name);
            // The loaded thickness list is kept aside before AvailableThicknesses is cleared, so
            // FindBestThickness can still pick from the template's thicknesses.
            List<MaterialThickness> thickness = new List<MaterialThickness>(mat.AvailableThicknesses);

            mat.Name = fname;
            // Leaves exactly one quality, a new MaterialQuality, and selects it by the name
            // Default. Each rebuilt thickness then lists that quality's name.
            mat.AvailableQualities.Clear();
            mat.AvailableQualities.Add(new MaterialQuality());
            mat.SelectQuality("Default");
            // Material-wide density and machinability come from the first entry only.
            mat.Density = mr9[0].density;
            mat.Machinability = mr9[0].machinability;
            mat.AvailableThicknesses.Clear();
            foreach (var m9 in mr9)
            {
                // Starts from the template thickness nearest this entry, or from a new
                // MaterialThickness when the template has none, and then overwrites the thickness
                // value itself.
                MaterialThickness t = this.FindBestThickness(thickness, m9.thick);
                t.Thickness = m9.thick;
                t.AvailableQualities.Add(mat.SelectedQuality.Name);
                // A flag field set to exactly 1 enables the process; any other value disables it.
                t.AvailableAWJ = (m9.awj == 1);
                t.AvailableWater = (m9.general == 1);
                t.AvailablePlasma = (m9.plasma == 1);
                t.AvailableOxyfuel = m9.gas  == 1;
                t.AvailableLaser = m9.las == 1;
                // Each distance is a per-step value multiplied by the step count: acc_dist0 0.3
                // with steps0 4 gives 1.2. Missing keys keep the defaults 0.3 and 1, giving 0.3.
                t.AWJAccDist0 = m9.acc_dist0 * m9.steps0;
                t.AWJAccDist1 = m9.acc_dist1 * m9.steps1;
                t.AWJAccDist2 = m9.acc_dist2 * m9.steps2;
                t.AWJAccDist3 = m9.acc_dist3 * m9.steps3;
                t.AWJAccDist4 = m9.acc_dist4 * m9.steps4;
                t.AWJDecDist0 = m9.dec_dist0 * m9.steps0;
                t.AWJDecDist1 = m9.dec_dist1 * m9.steps1;
                t.AWJDecDist2 = m9.dec_dist2 * m9.steps2;
                t.AWJDecDist3 = m9.dec_dist3 * m9.steps3;
                t.AWJDecDist4 = m9.dec_dist4 * m9.steps4;
                t.AWJHighFac0 = m9.high_fac0;
                t.AWJHighFac1 = m9.high_fac1;
                t.AWJHighFac2 = m9.high_fac2;
                t.AWJHighFac3 = m9.high_fac3;
                t.AWJHighFac4 = m9.high_fac4;
                t.AWJLowFac0 = m9.low_fac0;
                t.AWJLowFac1 = m9.low_fac1;
                t.AWJLowFac2 = m9.low_fac2;
                t.AWJLowFac3 = m9.low_fac3;
                t.AWJLowFac4 = m9.low_fac4;
                t.AWJSteps0 = m9.steps0;
                t.AWJSteps1 = m9.steps1;
                t.AWJSteps2 = m9.steps2;
                t.AWJSteps3 = m9.steps3;
                t.AWJSteps4 = m9.steps4;
                t.ArcFac = m9.arc_fac2;


                // Suffixes 0 to 4 map to AWJ, water, plasma, oxyfuel and laser throughout this
                // loop. In inch mode a part distance of 4 becomes 101.6; in metric mode it stays
                // 4.
                t.AWJPartDistance = m9.part_dist0 * (inch ? 25.4 : 1);
                t.WaterPartDistance = m9.part_dist1 * (inch ? 25.4 : 1);
                t.PlasmaPartDistance = m9.part_dist2 * (inch ? 25.4 : 1);
                t.OxyfuelPartDistance = m9.part_dist3 * (inch ? 25.4 : 1);
                t.LaserPartDistance = m9.part_dist4 * (inch ? 25.4 : 1);





                // AWJAutomatic is always cleared for imported thicknesses.
                t.AWJAutomatic = false;
                t.AWJTechnology = m9.technology0;
                t.WaterTechnology = m9.technology1;
                t.OxyfuelTechnology = m9.technology3;
                t.LaserTechnology = m9.technology4;
                t.AWJOptions = m9.options0;
                t.WaterOptions = m9.options1;
                t.OxyfuelOptions = m9.options3;
                t.LaserOptions = m9.options4;

                // The user values are stored as text by double.ToString with the current culture,
                // so 1.5 may become 1,5 where a comma is the decimal separator.
                t.AWJUser = m9.user0.ToString();
                t.WaterUser = m9.user1.ToString();
                t.OxyfuelUser = m9.user3.ToString();
                t.LaserUser = m9.user4.ToString() ;

                // A value of 0 means the machine decides: the ByMachine flag is set and the
                // template value is kept. A positive value is copied and the flag is cleared. A
                // negative value is not copied but still clears the flag, leaving the template's
                // value in place.
                if (m9.abrasive_flow_piercing > 0) t.AWJPiercingAbrasiveFlow = m9.abrasive_flow_piercing;
                t.AWJPiercingAbrasiveFlowByMachine = m9.abrasive_flow_piercing == 0;

                if (m9.pressure_piercing > 0) t.AWJPiercingPressure = m9.pressure_piercing;
                t.AWJPiercingPressureByMachine = m9.pressure_piercing == 0;

                // Piercing diameters get the same 25.4 scaling as part distances in inch mode: 1.4
                // becomes 35.56.
                t.AWJCircularPiercingDiameter = m9.pierce_dia0 * (inch ? 25.4 : 1);
                t.AWJStationaryPiercing = m9.stat_pierce0;
                t.AWJCircularPiercing = m9.circ_pierce;

                if (m9.abrasive_flow_cutting > 0) t.AWJCuttingAbrasiveFlow = m9.abrasive_flow_cutting;
                t.AWJCuttingAbrasiveFlowByMachine = m9.abrasive_flow_cutting == 0;

                if (m9.pressure_cutting > 0) t.AWJCuttingPressure = m9.pressure_cutting;
                t.AWJCuttingPressureByMachine = m9.pressure_cutting == 0;

                t.AWJFixedSpeed = m9.cut_feed0;
                t.AWJLinearPiercingDistance = m9.linear_dist0;
                t.LaserLinearPiercingDistance = m9.linear_dist4;
                t.AWJOvercutDistance = m9.overcut_dist0;
                t.WaterPiercingOvercutDistance = m9.overcut_dist1;

                // Water, plasma and oxyfuel cutting speeds come from cut_feed1 to cut_feed3; AWJ
                // takes cut_feed0 as its fixed speed above.
                t.WaterCuttingSpeed = m9.cut_feed1;

                t.PlasmaCuttingSpeed = m9.cut_feed2;

                t.OxyfuelCuttingSpeed = m9.cut_feed3;


                // Costs and piercing times use the same suffix mapping, 1 to 4 for water through
                // laser.
                t.WaterCuttingCost = m9.cut_cost1;
                t.PlasmaCuttingCost = m9.cut_cost2;
                t.OxyfuelCuttingCost = m9.cut_cost3;
                t.LaserCuttingCost = m9.cut_cost4;


                t.WaterPiercingCost = m9.pierce_cost1;
                t.PlasmaPiercingCost = m9.pierce_cost2;
                t.OxyfuelPiercingCost = m9.pierce_cost3;
                t.LaserPiercingCost = m9.pierce_cost4;


                t.WaterPiercingTime = m9.stat_pierce1;
                t.PlasmaPiercingTime = m9.stat_pierce2;
                t.OxyfuelPiercingTime = m9.stat_pierce3;
                t.LaserPiercingTime = m9.stat_pierce4;


                t.PlasmaPiercingDiameter = m9.pierce_dia2 * (inch ? 25.4 : 1);
                t.OxyfuelPiercingDiameter = m9.pierce_dia3 * (inch ? 25.4 : 1);
                t.LaserPiercingDiameter = m9.pierce_dia4 * (inch ? 25.4 : 1);




                t.PlasmaLoopRadius = m9.loop_radius;

                // The five laser feeds map in order from XFast down to XSlow.
                t.LaserCuttingSpeedXFast = m9.laser_cut_feed0;
                t.LaserCuttingSpeedFast = m9.laser_cut_feed1;
                t.LaserCuttingSpeedMedium = m9.laser_cut_feed2;
                t.LaserCuttingSpeedSlow = m9.laser_cut_feed3 ;
                t.LaserCuttingSpeedXSlow = m9.laser_cut_feed4;



                // These assignments are on the material, not the thickness. Each pass overwrites
                // them, so the last entry's cost and marking values are the ones kept.
                mat.SelectedQuality.Cost = m9.cost;

                // mark_use_abr equal to 1 turns abrasive marking on. Marking flow and pressure
                // follow the same zero-means-machine rule as cutting.
                mat.AWJMarkingUseAbrasive = m9.mark_use_abr == 1;
                if (m9.abrasive_flow_marking > 0) mat.AWJMarkingAbrasiveFlow = m9.abrasive_flow_marking;
                mat.AWJMarkingAbrasiveFlowByMachine = m9.abrasive_flow_marking == 0;

                if (m9.pressure_marking > 0) mat.AWJMarkingPressure = m9.pressure_marking;
                mat.AWJMarkingPressureByMachine = m9.pressure_marking == 0;

                mat.AWJMarkingSpeed = m9.mark_feed0;
                mat.WaterMarkingSpeed = m9.mark_feed1;
                mat.PlasmaMarkingSpeed = m9.mark_feed2;
                mat.OxyfuelMarkingSpeed = m9.mark_feed3;
                mat.LaserMarkingSpeed = m9.mark_feed4;
                // Each thickness is added after all its fields are set. Entries with the same
                // thick value are added as separate thicknesses.
                mat.AvailableThicknesses.Add(t);
            }




            // Selects the thickness of the first entry.
            mat.SelectThickness(mr9[0].thick);
            return mat;
        }



        /// <summary>
        /// Returns the element with the smallest absolute difference to t, keeping the earlier one
        /// on ties, and hands back its Copy() rather than the list element. Example: thicknesses 2,
        /// 5 and 10 with t 6 give differences 4, 1 and 4, so 5 is chosen. An empty list gives a new
        /// MaterialThickness.
        /// </summary>
        private MaterialThickness FindBestThickness(List<MaterialThickness> thicknesses, double t)
        {
            MaterialThickness thickness = null;
            double diff = double.MaxValue;

            foreach (MaterialThickness m in thicknesses)
            {
                double d = Math.Abs(m.Thickness - t);
                if (thickness == null || d < diff)
                {
                    thickness = m;
                    diff = d;
                }
            }

            if (thickness == null)
            {
                return new MaterialThickness();
            }

            return thickness.Copy();
        }

        /// <summary>
        /// Case-insensitive match against the library list only. Materials created earlier in the
        /// same import are not in mats, so they are not found here.
        /// </summary>
        private bool NameExists(string fname)
        {
            foreach(var m in mats)
            {
                if (m.Name.ToUpper() == fname.ToUpper()) return true;
            }
            return false;
        }

        /// <summary>
        /// Collects every parsed entry whose trimmed name equals r9 exactly, case included, in file
        /// order. An empty list means no match.
        /// </summary>
        private List<MatR9Info> FindR9(string r9)
        {
            List<MatR9Info> mats = new List<MatR9Info>();
            r9 = r9.Trim();
            foreach (var m in matr9)
            {
                if (m.name.Trim() == r9) mats.Add(m);
            }
            return mats;
        }

        /// <summary>
        /// Returns the first library material whose name equals r10 exactly, or null.
        /// </summary>
        private Material2 FindR10(string r10)
        {
            foreach (var m in mats)
            {
                if (m.Name == r10) return m;
            }
            return null;
        }

        /// <summary>
        /// Shared CheckedChanged handler for all four radios. It also runs for the button being
        /// unchecked and acts on whichever radio is checked at that moment; with none checked it
        /// returns without reloading. Otherwise fname is rebuilt from the folder in label2 and the
        /// radio text, and the whole form is reloaded from that file.
        /// </summary>
        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
            if(radioButton1.Checked)
            {
                fname = label2.Text + @"\" + radioButton1.Text;
            }
            else if (radioButton2.Checked)
            {
                fname = label2.Text + @"\" + radioButton2.Text;
            }
            else if (radioButton3.Checked)
            {
                fname = label2.Text + @"\" + radioButton3.Text;
            }
            else if (radioButton4.Checked)
            {
                fname = label2.Text + @"\" + radioButton4.Text;
            }
            else return;
            LoadMaterial();
        }

        /// <summary>
        /// Holds one material entry parsed by ImportMaterial; the initializers are the values kept
        /// when the file omits a key. Numbered fields come in five sets, suffix 0 to 4, which
        /// CreateR9 maps to AWJ, water, plasma, oxyfuel and laser.
        /// </summary>
        private class MatR9Info
        {
            public string name = "";
            /// <summary>
            /// CreateR9 compares the process flags with 1. awj and general default to on, and the
            /// other processes default to off.
            /// </summary>
            public int locked = 1;
            public int awj = 1;
            public int general = 1;
            public int las;
            public int gas;
            public int plasma;

            public int mark_use_abr;
            public int point_use_abr;
            public int pierce_vacuum;

            /// <summary>
            /// thick picks the nearest template thickness in CreateR9 and becomes that thickness's
            /// value.
            /// </summary>
            public double thick = 1;
            public double density = 2700.000027;
            public double cost = 1;
            public string usertext = "";

            public double abrasive_flow_piercing;
            public double abrasive_flow_cutting;
            public double abrasive_flow_marking;

            public double pressure_piercing;
            public double pressure_cutting;
            public double pressure_marking;

            public double standoff;
            public double part_distance = 4;
            public double pierce_diam = 1.4;
            public double loop_radius = 1.2;

            public string technology0 = "";
            public string technology1 = "";
            public string technology2 = "";
            public string technology3 = "";
            public string technology4 = "";

            public string options0 = "";
            public string options1 = "";
            public string options2 = "";
            public string options3 = "";
            public string options4 = "";

            public double laser_cut_feed0 = 1000;
            public double laser_cut_feed1 = 900;
            public double laser_cut_feed2 = 800;
            public double laser_cut_feed3 = 700;
            public double laser_cut_feed4 = 600;

            public double cut_feed0 = 1000;
            public double cut_feed_max0 = 1000;
            public double mark_feed0 = 4000;
            public double mark_delay0;
            public double point_delay0 = 0.5;
            public double stat_pierce0 = 1;
            public double part_dist0 = 4;
            public double pierce_dia0 = 1.4;
            public string outer_lead0 = "";
            public string hole_lead0 = "";
            public string corner_lead0 = "";
            public string alt_lead0 = "";

            public double circ_pierce = 1;
            public double cut_feed1 = 1000;
            public double cut_feed_max1 = 1000;
            public double mark_feed1 = 2000;
            public double mark_delay1 = 0.1;
            public double point_delay1 = 2;
            public double stat_pierce1 = 5;
            public double part_dist1 = 4;
            public double pierce_dia1 = 1.4;
            public string outer_lead1 = "";
            public string hole_lead1 = "";
            public string corner_lead1 = "";
            public string alt_lead1 = "";

            public double cut_feed2 = 1000;
            public double cut_feed_max2 = 1000;
            public double mark_feed2 = 2000;
            public double mark_delay2 = 0.1;
            public double point_delay2 = 2;
            public double stat_pierce2 = 5;
            public double part_dist2 = 4;
            public double pierce_dia2 = 1.4;
            public string outer_lead2 = "";
            public string hole_lead2 = "";
            public string corner_lead2 = "";
            public string alt_lead2 = "";

            public double cut_feed3 = 1000;
            public double cut_feed_max3 = 1000;
            public double mark_feed3 = 2000;
            public double mark_delay3 = 0.1;
            public double point_delay3 = 2;
            public double stat_pierce3 = 5;
            public double part_dist3 = 4;
            public double pierce_dia3 = 1.4;
            public string outer_lead3 = "";
            public string hole_lead3 = "";
            public string corner_lead3 = "";
            public string alt_lead3 = "";

            public double cut_feed4 = 1000;
            public double cut_feed_max4 = 1000;
            public double mark_feed4 = 2000;
            public double mark_delay4 = 0.1;
            public double point_delay4 = 2;
            public double stat_pierce4 = 5;
            public double part_dist4 = 4;
            public double pierce_dia4 = 1.4;
            public string outer_lead4 = "";
            public string hole_lead4 = "";
            public string corner_lead4 = "";
            public string alt_lead4 = "";

            public double stat_pierce_low = 2;
            public double circ_pierce_low = 2;
            public double machinability = 220;

            public double acc_dist0 = 0.3;
            public double acc_dist1 = 0.3;
            public double acc_dist2 = 0.3;
            public double acc_dist3 = 0.3;
            public double acc_dist4 = 0.3;
            public double dec_dist0 = 0.3;
            public double dec_dist1 = 0.3;
            public double dec_dist2 = 0.3;
            public double dec_dist3 = 0.3;
            public double dec_dist4 = 0.3;
            public double linear_dist0 = 0.3;
            public double linear_dist1 = 0.3;
            public double linear_dist2 = 0.3;
            public double linear_dist3 = 0.3;
            public double linear_dist4 = 0.3;
            public double overcut_dist0 = 0.3;
            public double overcut_dist1 = 0.3;
            public double overcut_dist2 = 0.3;
            public double overcut_dist3 = 0.3;
            public double overcut_dist4 = 0.3;
            public double kerf_dev0 = 0;
            public double kerf_dev1 = 0;
            public double kerf_dev2 = 0;
            public double kerf_dev3 = 0;
            public double kerf_dev4 = 0;
            public double user0 = 0;
            public double user1 = 0;
            public double user2 = 0;
            public double user3 = 0;
            public double user4 = 0;

            public double high_fac0 = 1;
            public double high_fac1 = 1;
            public double high_fac2 = 1;
            public double high_fac3 = 1;
            public double high_fac4 = 1;
            public double low_fac0 = 1;
            public double low_fac1 = 1;
            public double low_fac2 = 1;
            public double low_fac3 = 1;
            public double low_fac4 = 1;

            public double arc_fac0 = 1;
            public double arc_fac1 = 1;
            public double arc_fac2 = 1;
            public double arc_fac3 = 1;
            public double arc_fac4 = 1;

            public double angle_high0 = 0.0;
            public double angle_high1 = 0.0;
            public double angle_high2 = 0.0;
            public double angle_high3 = 0.0;
            public double angle_high4 = 0.0;
            public double angle_low0 = 0.0;
            public double angle_low1 = 0.0;
            public double angle_low2 = 0.0;
            public double angle_low3 = 0.0;
            public double angle_low4 = 0.0;

            /// <summary>
            /// Step counts default to 1, so without a steps key the acceleration and deceleration
            /// distances pass through CreateR9 unchanged.
            /// </summary>
            public int steps0 = 1;
            public int steps1 = 1;
            public int steps2 = 1;
            public int steps3 = 1;
            public int steps4 = 1;

            public double taper_angle0 = 0;
            public double taper_angle1 = 0;
            public double taper_angle2 = 0;
            public double taper_feed0 = 300;
            public double taper_feed1 = 110;
            public double taper_feed2 = 22;
            public int taper_lock = 0;
            public string taper_lock_info = "";

            public double cut_cost0 = 1;
            public double cut_cost1 = 1;
            public double cut_cost2 = 1;
            public double cut_cost3 = 1;
            public double cut_cost4 = 1;
            public double pierce_cost0 = 1;
            public double pierce_cost1 = 1;
            public double pierce_cost2 = 1;
            public double pierce_cost3 = 1;
            public double pierce_cost4 = 1;



        }

        /// <summary>
        /// Validates only column 2, the new name. The fixed name is checked against the library,
        /// and the typed text against the other rows' values, both case-insensitively. On a clash a
        /// message is shown and the edit is cancelled, so the cell stays in edit. Both checks run,
        /// so a name that clashes in several places shows several messages.
        /// </summary>
        private void dataGridView1_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (e.ColumnIndex != 2) return;
            string n = this.FixFilename(e.FormattedValue.ToString());
            if (this.NameExists(n))
            {
                MessageBox.Show(LTF.AlreadyExists);
                e.Cancel = true;
            }
            for (int r = 0; r < dataGridView1.Rows.Count; r++)
            {
                if (r != e.RowIndex)
                {
                    if (dataGridView1.Rows[r].Cells[e.ColumnIndex].Value.ToString().ToUpper() == e.FormattedValue.ToString().ToUpper())
                    {
                        MessageBox.Show(LTF.AlreadyExists);
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// Translates the tooltip text each time it pops up. The handler detaches itself around
        /// SetToolTip and reattaches afterwards, so any Popup raised during that call does not run
        /// it again. label2's tooltip holds the folder path set in LoadMaterial, and that text is
        /// also passed through Translator.GetString.
        /// </summary>
        private void toolTip1_Popup(object sender, PopupEventArgs e)
        {
            toolTip1.Popup -= new PopupEventHandler(this.toolTip1_Popup);
            toolTip1.SetToolTip(e.AssociatedControl, Translator.GetString(toolTip1.GetToolTip(e.AssociatedControl)));
            toolTip1.Popup += new PopupEventHandler(this.toolTip1_Popup);
        }


    }
}
