/*
 * Loads a G-code file, parses it into absolute positions and draws each move in the shared 3D
 * viewport: feeds and rapids as line or arc entities, plus short tool-direction vectors, each tied
 * to the text line that produced it. The form lists the file's lines, and choosing a line recolors
 * every move up to and including it. The event class opens the form, draws a circle and cross at
 * the chosen line's position, and maps a click on a drawn entity back to its line. Per-line lists
 * keep one slot per text line, so slot index, list-box index and the entity's EntityData agree.
 * Closing through button1 keeps the drawn entities; any other close removes them, and the display
 * settings are saved to user config.
 */
using Entity = devDept.Eyeshot.Entities.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Control;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using devDept.Geometry;
using System.IO;

namespace Cam2d2.Bev5xV2
{
    /// <summary>
    /// Non-modal viewer whose per-line entity lists are rebuilt by LoadNC whenever the axis
    /// letters, arc mode or vector length change.
    /// </summary>
    public class NCReader3DForm : NonModalForm, DALVEREX.DORROTRA.IHelpIDOverride
    {
        /// <summary>
        /// The whole file text goes to the parser, while lines feeds the list box and sets how many
        /// slots each per-line list gets.
        /// </summary>
        string gcode = "";
        string fname;
        string[] lines;

        /// <summary>
        /// After LoadNC, each of these four lists holds exactly one slot per text line, null where
        /// that line produced nothing; slot i belongs to lines[i].
        /// </summary>
        List<devDept.Eyeshot.Entities.Entity> Lines = new List<Entity>();
        List<devDept.Eyeshot.Entities.Entity> Rapids = new List<Entity> ();
        List<devDept.Eyeshot.Entities.Entity> CutDirs = new List<Entity>();
        /// <summary>
        /// Slot i is the absolute position after line i; LoadNC fills null slots forward, so none
        /// stays null.
        /// </summary>
        List<DALVEREX.Genamo.Point3d> Positions = new List<DALVEREX.Genamo.Point3d>();

        /// <summary>
        /// Offset added to every parsed X, Y and Z and to arc centres, so the program is drawn
        /// relative to the picked point.
        /// </summary>
        Point3d basepoint;
        int filebytelen;
        HeadDefinition head;
        /// <summary>
        /// Only button1 clears this, so FormClosing leaves the drawn entities in the viewport after
        /// an accept and removes them otherwise.
        /// </summary>
        bool deleteall = true;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panel1;
        internal System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.ComboBox ArcModeCombo;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox ShowRapids;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.CheckBox ShowCutVectors;
        private System.Windows.Forms.TextBox MinorAxis;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox MajorAxis;
        private System.Windows.Forms.Label label2;
        private DALVEREX.DORROTRA.UniEdit VecLength;

        /// <summary>
        /// The head definition of the current machine is fetched once here and used by AddCutDir;
        /// the file itself is not read until Load.
        /// </summary>
        public NCReader3DForm(string fname, DALVEREX.Genamo.Point3d pt)
        {
            InitializeComponent();
            DALVEREX.DORROTRA.Translator.TranslateForm(this,true);
            Material2 mat;
            Machine2 mach;
            CamAPI.GetMatMacOrDefault(out mat, out mach);
            head = mach.GetHeadDefinition();

            this.fname = fname;
            this.basepoint = pt;
        }

        /// <summary>
        /// With no list selection (index -1) this falls back to slot 0, which LoadNC always sets to
        /// the base point.
        /// </summary>
        public Point3d Pos
        {
            get
            {
                if (LineNr < 0)
                    return Positions[0];
                return Positions[LineNr];
            }
        }

        /// <summary>
        /// Setting this selects the list item, which raises SelectedIndexChanged and so recolors
        /// the moves.
        /// </summary>
        public int LineNr
        {
            get
            {
                return listBox1.SelectedIndex;
            }
            set
            {
                listBox1.SelectedIndex = value;
            }
        }

        public string HelpID
        {
            get
            {
                return "";
            }
        }

        #region file loading

        /// <summary>
        /// The file is read both as one text, for the parser, and as lines, for the list and slot
        /// count; the byte length is only shown in the status bar.
        /// </summary>
        private void NCReader3DForm_Load(object sender, EventArgs e)
        {
            FileInfo fi = new FileInfo(fname);
            filebytelen = (int)fi.Length;
            gcode = File.ReadAllText(fname);
            lines = File.ReadAllLines(fname);
            listBox1.Items.Clear();
            foreach (string line in lines)
                listBox1.Items.Add(line);

            using (DALVEREX.DORROTRA.UserConfig uc = new DALVEREX.DORROTRA.UserConfig("FormNCReader3D", false, false))
            {
                // Assigning the index can raise ArcModeCombo_SelectedIndexChanged, which calls
                // LoadNC, so lines must already be read here; the LoadNC below rebuilds again with
                // every setting restored.
                ArcModeCombo.SelectedIndex = uc.Int("Interpretion", 0);
                ShowRapids.Checked = uc.Bool("ShowRapids", true);
                ShowCutVectors.Checked = uc.Bool("ShowCutVectors", true);
                MajorAxis.Text = uc.String("MajorAxis", "X");
                MinorAxis.Text = uc.String("MinorAxis", "Y");
                VecLength.Value = uc.Real("VecLength",10);
            }
            Material2 mat;
            Machine2 mach;
            CamAPI.GetMatMacOrDefault(out mat,out mach);
            // Without this machine option the cut vectors are unchecked and locked; unchecking
            // raises CheckedChanged, which finds CutDirs still empty.
            if (!mach.UseDORROTRA2LSP)
            {
                // disable CutVectors
                ShowCutVectors.Checked = false;
                ShowCutVectors.Enabled = false;
            }
            
            LoadNC(fname);
            
            // Zooming only after LoadNC so the fit includes the new entities.
            BevAPI.Viewport.ZoomFit();
        }

        void LoadNC(string fileName)
        {
            // The selection is kept so a rebuild triggered by a settings change returns to the
            // same line.
            int linenr = listBox1.SelectedIndex;

            // delete all old entities
            DeleteAllEnts();
            Lines.Clear();
            Rapids.Clear();
            CutDirs.Clear();
            Positions.Clear();

            // get extra lines
            foreach (string line in lines) 
            {
                // Padding every list with nulls lets the loop below assign by line number in any
                // order.
                Lines.Add(null);
                Rapids.Add(null);
                CutDirs.Add(null);
                Positions.Add(null);
            }

            // map axis
            TrajectoryCalculator.CNCParserSettings set = new TrajectoryCalculator.CNCParserSettings();
            // A box that does not hold exactly one character keeps these defaults; for example an
            // empty MajorAxis keys 'A' to AAxis.
            char ma = 'A';
            char mi = 'B';

            if(MajorAxis.Text.Length ==1)
                ma = MajorAxis.Text[0];
            if (MinorAxis.Text.Length == 1)
                mi = MinorAxis.Text[0];

            // The character from each text box is the key under which the parser's axis map stores
            // AAxis and BAxis respectively.
            set.AxisMap[ma] = TrajectoryCalculator.CNCParserAxes.AAxis;
            set.AxisMap[mi] = TrajectoryCalculator.CNCParserAxes.BAxis;

            set.IncrementalArcs = false;

            // Parse the G-Code text
            List<TrajectoryCalculator.CNCLineData> cncData = 
                TrajectoryCalculator.CNCParser.ParseGCode(gcode, set);

            Point3d current = new Point3d(basepoint);
            Positions[0] = new Point3d(current);
            CutDirs[0] = AddCutDir(current, 0, 0);
            foreach (TrajectoryCalculator.CNCLineData data in cncData)
            {
                // Only lines that change X, Y, Z, A or B make geometry; other lines keep null
                // entity slots and inherit a position in the fill pass.
                if((data.ChangedAxes & (
                    TrajectoryCalculator.CNCParserAxes.XAxis |
                    TrajectoryCalculator.CNCParserAxes.YAxis |
                    TrajectoryCalculator.CNCParserAxes.ZAxis |
                    TrajectoryCalculator.CNCParserAxes.AAxis |
                    TrajectoryCalculator.CNCParserAxes.BAxis)) != 0)
                {
                    // Shifted by the base point; for example basepoint (100,0,5) and a parsed X10
                    // Y0 Z0 gives (110,0,5).
                    Point3d pos = new Point3d(data.AbsPosition.X, data.AbsPosition.Y, data.AbsPosition.Z);
                    pos.x += basepoint.x;
                    pos.y += basepoint.y;
                    pos.z += basepoint.z;

                    if (data.ArcCenter != null)         // arc
                    {
                        // The centre takes the start point's Z, so the arc lies in the horizontal
                        // plane of where the move began.
                        Point3d arcCenter = new Point3d(
                            data.ArcCenter.x+basepoint.x,
                            data.ArcCenter.y+ basepoint.y,
                            current.z);
                        
                        if(data.Rapid)
                            Rapids[data.LineNumber-1] = AddArc(current, pos, arcCenter, data.CCW);
                        else
                            Lines[data.LineNumber - 1] = AddArc(current, pos, arcCenter, data.CCW);
                    }
                    else
                    {
                        if(data.Rapid)
                            Rapids[data.LineNumber - 1] = AddLine(current, pos);
                        else
                            Lines[data.LineNumber - 1] = AddLine(current, pos);
                    }
                    // The next segment starts where this one ended.
                    current = pos;
                    Positions[data.LineNumber-1] = new Point3d(current);
                    // The vector is drawn at the end point with the A and B of the parser's
                    // absolute position.
                    CutDirs[data.LineNumber - 1] = AddCutDir(pos, data.AbsPosition.A, data.AbsPosition.B);
                }
            }
            current = new Point3d(0,0,0);
            for (int i = 0; i < Positions.Count; i++)
            {
                if (Positions[i] == null)
                    Positions[i] = current;
                else
                    current = Positions[i];
            }

            // add to view
            for (int i=0; i<Lines.Count; i++)
            {
                Entity ent = Lines[i];
                if (ent == null)
                    continue;
                ent.LineWeightMethod = colorMethodType.byLayer;
                // EntityData carries the slot index so OnMouseDown can map a clicked entity back
                // to its list line.
                ent.EntityData = i;
                BevAPI.Viewport.Add(ent, Color.Gray,false);
            }
            for (int i = 0; i < Rapids.Count; i++)
            {
                Entity ent = Rapids[i];
                if (ent == null)
                    continue;
                ent.LineWeightMethod = colorMethodType.byLayer;
                ent.EntityData = i;
                ent.LineTypeName = "Dashed";
                ent.LineTypeMethod = colorMethodType.byLayer;
                BevAPI.Viewport.Add(ent, Color.LightGray,false);
            }
            for (int i = 0; i < CutDirs.Count; i++)
            {
                Entity ent = CutDirs[i];
                if (ent == null)
                    continue;
                ent.LineWeightMethod = colorMethodType.byLayer;
                ent.EntityData = i;
                BevAPI.Viewport.Add(ent, Color.DimGray,false);
            }
            if (linenr < 0)
                linenr = 0;

            listBox1.SelectedIndex = linenr;
            // Called directly because assigning an unchanged SelectedIndex raises no event, and
            // the new entities still need their colors.
            UpdateColors(linenr);
            // Re-applies the checkboxes, since freshly added entities would otherwise be shown
            // regardless of them.
            UpdateVisability();
        }

        #endregion
        
        private void UpdateVisability()
        {
            for (int i = 0; i < Rapids.Count; i++)
            {
                Entity ent = Rapids[i];
                if (ent == null)
                    continue;
                ent.Visible = ShowRapids.Checked;
            }
            for (int i = 0; i < CutDirs.Count; i++)
            {
                Entity ent = CutDirs[i];
                if (ent == null)
                    continue;
                ent.Visible = ShowCutVectors.Checked;
            }
            BevAPI.Invalidate();
        }

        Entity AddCutDir(Point3d pt, double A, double B)
        {
            // The head turns the A and B angles into a tool direction, which is scaled to the
            // chosen length; with VecLength 10 the line runs 10 units from the point along that
            // direction.
            Vector3d v = head.GetToolVector(A, B);
            v.Length = VecLength.Value;

            return new Line(pt.x, pt.y, pt.z, pt.x + v.x, pt.y + v.y, pt.z + v.z);
        }

        Entity AddLine(Point3d p1, Point3d p2)
        {
            return new Line(p1.X, p1.Y, p1.Z, p2.X, p2.Y, p2.z);
        }

        Entity AddArc(Point3d p1, Point3d p2, Point3d c, bool ccw)
        {
            // The arc is built in XY from centre, start, end and direction, then placed at the
            // start Z, so the arc keeps the start Z even when the move's end Z differs.
            DALVEREX.Genamo.Arc2d arc2d = DALVEREX.Genamo.Arc2d.CreateCSE(new Point2d(c.x, c.y),
                new Point2d(p1.x, p1.y), new Point2d(p2.x, p2.y),
                ccw?Direction.Counterclockwise: Direction.Clockwise);
            DALVEREX.Genamo.Arc3d arc3d = new DALVEREX.Genamo.Arc3d(arc2d, p1.z);
            return BevAPI.Arc3dToEntity(arc3d);
        }

        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateColors(listBox1.SelectedIndex);
        }
        /// <summary>
        /// Moves up to nr count as done: with nr=5, slots 0 to 5 are red with weight 2, slot 5 gets
        /// weight 4, and the status reads "6 of N". With nr=-1 nothing is highlighted and it reads
        /// "0 of N".
        /// </summary>
        void UpdateColors(int nr)
        {
            toolStripStatusLabel1.Text = (nr + 1).ToString() + " of "+listBox1.Items.Count.ToString() +" Filesize "+filebytelen.ToString()+" Bytes";
            for (int i = 0; i < Lines.Count; i++)
            {
                Entity ent = Lines[i];
                if (ent == null)
                    continue;
                if (i <= nr)
                {
                    ent.Color = Color.Red;
                    ent.LineWeight = 2;
                }
                else
                {
                    ent.Color = Color.Gray;
                    ent.LineWeight = 1;
                }
                if (i == nr)
                    ent.LineWeight = 4;
            }
            for (int i = 0; i < Rapids.Count; i++)
            {
                Entity ent = Rapids[i];
                if (ent == null)
                    continue;
                if (i <= nr)
                {
                    ent.Color = Color.Blue;

                }
                else
                {
                    ent.Color = Color.LightGray;
                }
                if (i == nr)
                    ent.LineWeight = 3;
                else
                    ent.LineWeight = 1;
            }
            for (int i = 0; i < CutDirs.Count; i++)
            {
                Entity ent = CutDirs[i];
                if (ent == null)
                    continue;
                if (i <= nr)
                {
                    ent.Color = Color.Yellow;
                }
                else
                {
                    ent.Color = Color.DimGray;
                }
            }
            BevAPI.Invalidate();
        }

        /// <summary>
        /// Accept keeps the entities (deleteall false) and shows the whole program as done. Rapids
        /// or vectors hidden by their checkbox are removed rather than left invisible in the
        /// viewport.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            deleteall = false;
            UpdateColors(listBox1.Items.Count-1);
            if (!ShowRapids.Checked)
            {
                foreach (Entity ent in Rapids)
                {
                    if (ent == null)
                        continue;
                    BevAPI.Viewport.Remove(ent);
                }
            }
            if (!ShowCutVectors.Checked)
            {
                foreach (Entity ent in CutDirs)
                {
                    if (ent == null)
                        continue;
                    BevAPI.Viewport.Remove(ent);
                }
            }
            Close();
        }

        /// <summary>
        /// Closing with deleteall still true makes FormClosing remove every entity this form added.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Settings are written under the same keys and section Load reads, so the next opening
        /// starts with them.
        /// </summary>
        private void NCReader3DForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (deleteall)
                DeleteAllEnts();

            using (DALVEREX.DORROTRA.UserConfig uc = new DALVEREX.DORROTRA.UserConfig("FormNCReader3D", false, false))
            {
                uc["Interpretion"]= ArcModeCombo.SelectedIndex;
                uc["ShowRapids"] =ShowRapids.Checked;
                uc["ShowCutVectors"] = ShowCutVectors.Checked;
                uc["MajorAxis"] = MajorAxis.Text;
                uc["MinorAxis"]= MinorAxis.Text;
                uc["VecLength"]= VecLength.Value;
            }
        }

        /// <summary>
        /// Removes only entities held in the three lists; points added by button3 are not tracked
        /// and stay.
        /// </summary>
        private void DeleteAllEnts()
        {
            foreach (Entity ent in Lines)
            {
                if (ent == null)
                    continue;
                BevAPI.Viewport.Remove(ent);
            }
            foreach (Entity ent in Rapids)
            {
                if (ent == null)
                    continue;
                BevAPI.Viewport.Remove(ent);
            }
            foreach (Entity ent in CutDirs)
            {
                if (ent == null)
                    continue;
                BevAPI.Viewport.Remove(ent);
            }
            BevAPI.Invalidate();
        }

        private void button3_Click(object sender, EventArgs e)
        {
            // Adds a green point of size 8 at the current line's position; it gets no int
            // EntityData, so clicking it selects no line.
            devDept.Eyeshot.Entities.Point ent = new devDept.Eyeshot.Entities.Point(Pos.x, Pos.y, Pos.z, 8);
            BevAPI.Viewport.Add(ent, Color.Green,false);
            BevAPI.Invalidate();
        }

        private void ShowRapids_CheckedChanged(object sender, EventArgs e)
        {
            // Same loop as the rapid part of UpdateVisability, run alone when only this box
            // changes.
            for (int i = 0; i < Rapids.Count; i++)
            {
                Entity ent = Rapids[i];
                if (ent == null)
                    continue;
                ent.Visible = ShowRapids.Checked;
            }
            BevAPI.Invalidate();
        }

        private void ShowCutVectors_CheckedChanged(object sender, EventArgs e)
        {
            for (int i = 0; i < CutDirs.Count; i++)
            {
                Entity ent = CutDirs[i];
                if (ent == null)
                    continue;
                ent.Visible = ShowCutVectors.Checked;
            }
            BevAPI.Invalidate();
        }

        /// <summary>
        /// Also wired to MinorAxis's Validated event; any axis letter change needs a full reparse
        /// because the axis map is built in LoadNC.
        /// </summary>
        private void MajorAxis_Validated(object sender, EventArgs e)
        {
            LoadNC(fname);
        }

        private void ArcModeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadNC(fname);
        }

        /// <summary>
        /// The vector length is fixed when each vector is created, so changing it means rebuilding
        /// all entities.
        /// </summary>
        private void VecLength_Validated(object sender, EventArgs e)
        {
            LoadNC(fname);
        }

        /// <summary>
        /// Runs after the form is visible, so the notice appears over it; the matching disabling of
        /// the checkbox happens in Load.
        /// </summary>
        private void NCReader3DForm_Shown(object sender, EventArgs e)
        {
            Material2 mat;
            Machine2 mach;
            CamAPI.GetMatMacOrDefault(out mat, out mach);

            if (!mach.UseDORROTRA2LSP)
            {
                MessageBox.Show("Cutvector output not available");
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.VecLength = new DALVEREX.DORROTRA.UniEdit();
            this.ShowCutVectors = new System.Windows.Forms.CheckBox();
            this.MinorAxis = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.MajorAxis = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.ShowRapids = new System.Windows.Forms.CheckBox();
            this.button3 = new System.Windows.Forms.Button();
            this.ArcModeCombo = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.panel1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.VecLength);
            this.panel1.Controls.Add(this.ShowCutVectors);
            this.panel1.Controls.Add(this.MinorAxis);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.MajorAxis);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.statusStrip1);
            this.panel1.Controls.Add(this.ShowRapids);
            this.panel1.Controls.Add(this.button3);
            this.panel1.Controls.Add(this.ArcModeCombo);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.button2);
            this.panel1.Controls.Add(this.button1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 331);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(434, 116);
            this.panel1.TabIndex = 0;
            // 
            // VecLength
            // 
            this.VecLength.DefaultColor = System.Drawing.Color.Blue;
            this.VecLength.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.VecLength.EditValue = 10D;
            this.VecLength.Location = new System.Drawing.Point(352, 3);
            this.VecLength.Name = "VecLength";
            this.VecLength.Size = new System.Drawing.Size(70, 36);
            this.VecLength.SymbolText = "";
            this.VecLength.TabIndex = 17;
            this.VecLength.TextBackColor = System.Drawing.SystemColors.Window;
            this.VecLength.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.VecLength.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.VecLength.Value = 10D;
            this.VecLength.Validated += new System.EventHandler(this.VecLength_Validated);
            // 
            // ShowCutVectors
            // 
            this.ShowCutVectors.AutoSize = true;
            this.ShowCutVectors.Checked = true;
            this.ShowCutVectors.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ShowCutVectors.Location = new System.Drawing.Point(14, 68);
            this.ShowCutVectors.Name = "ShowCutVectors";
            this.ShowCutVectors.Size = new System.Drawing.Size(80, 17);
            this.ShowCutVectors.TabIndex = 16;
            this.ShowCutVectors.Text = "";
            this.ShowCutVectors.UseVisualStyleBackColor = true;
            this.ShowCutVectors.CheckedChanged += new System.EventHandler(this.ShowCutVectors_CheckedChanged);
            // 
            // MinorAxis
            // 
            this.MinorAxis.Location = new System.Drawing.Point(289, 19);
            this.MinorAxis.MaxLength = 1;
            this.MinorAxis.Name = "MinorAxis";
            this.MinorAxis.Size = new System.Drawing.Size(57, 20);
            this.MinorAxis.TabIndex = 15;
            this.MinorAxis.Text = "Y";
            this.MinorAxis.Validated += new System.EventHandler(this.MajorAxis_Validated);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(286, 3);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(54, 13);
            this.label3.TabIndex = 14;
            this.label3.Text = "";
            // 
            // MajorAxis
            // 
            this.MajorAxis.Location = new System.Drawing.Point(226, 19);
            this.MajorAxis.MaxLength = 1;
            this.MajorAxis.Name = "MajorAxis";
            this.MajorAxis.Size = new System.Drawing.Size(57, 20);
            this.MajorAxis.TabIndex = 13;
            this.MajorAxis.Text = "X";
            this.MajorAxis.Validated += new System.EventHandler(this.MajorAxis_Validated);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(223, 3);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(54, 13);
            this.label2.TabIndex = 12;
            this.label2.Text = "";
            // 
            // statusStrip1
            // 
            this.statusStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 94);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Padding = new System.Windows.Forms.Padding(2, 0, 14, 0);
            this.statusStrip1.Size = new System.Drawing.Size(434, 22);
            this.statusStrip1.TabIndex = 11;
            this.statusStrip1.Text = "";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(12, 17);
            this.toolStripStatusLabel1.Text = "";
            // 
            // ShowRapids
            // 
            this.ShowRapids.AutoSize = true;
            this.ShowRapids.Checked = true;
            this.ShowRapids.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ShowRapids.Location = new System.Drawing.Point(14, 46);
            this.ShowRapids.Name = "ShowRapids";
            this.ShowRapids.Size = new System.Drawing.Size(59, 17);
            this.ShowRapids.TabIndex = 10;
            this.ShowRapids.Text = "";
            this.ShowRapids.UseVisualStyleBackColor = true;
            this.ShowRapids.CheckedChanged += new System.EventHandler(this.ShowRapids_CheckedChanged);
            // 
            // button3
            // 
            this.button3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button3.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.button3.Location = new System.Drawing.Point(347, 68);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(75, 23);
            this.button3.TabIndex = 9;
            this.button3.Text = "";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // ArcModeCombo
            // 
            this.ArcModeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ArcModeCombo.FormattingEnabled = true;
            this.ArcModeCombo.Items.AddRange(new object[] {
            " ",
            " ",
            " "});
            this.ArcModeCombo.Location = new System.Drawing.Point(11, 19);
            this.ArcModeCombo.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.ArcModeCombo.Name = "ArcModeCombo";
            this.ArcModeCombo.Size = new System.Drawing.Size(190, 21);
            this.ArcModeCombo.TabIndex = 7;
            this.ArcModeCombo.SelectedIndexChanged += new System.EventHandler(this.ArcModeCombo_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label1.Location = new System.Drawing.Point(11, 3);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(52, 13);
            this.label1.TabIndex = 8;
            this.label1.Text = "";
            // 
            // button2
            // 
            this.button2.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Location = new System.Drawing.Point(220, 68);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 1;
            this.button2.Text = "";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button1
            // 
            this.button1.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.button1.Location = new System.Drawing.Point(139, 68);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // listBox1
            // 
            this.listBox1.BackColor = System.Drawing.SystemColors.Info;
            this.listBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBox1.Font = new System.Drawing.Font("", 9F);
            this.listBox1.FormattingEnabled = true;
            this.listBox1.ItemHeight = 12;
            this.listBox1.Location = new System.Drawing.Point(0, 0);
            this.listBox1.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(434, 331);
            this.listBox1.TabIndex = 3;
            this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
            // 
            // NCReader3DForm
            // 
            this.AcceptButton = this.button1;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.ClientSize = new System.Drawing.Size(434, 447);
            this.Controls.Add(this.listBox1);
            this.Controls.Add(this.panel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(450, 486);
            this.Name = "NCReader3DForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NCReader3DForm_FormClosing);
            this.Load += new System.EventHandler(this.NCReader3DForm_Load);
            this.Shown += new System.EventHandler(this.NCReader3DForm_Shown);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

    }

    /// <summary>
    /// Asks for a base point, starting from the viewport zero point, then for a file; if the file
    /// dialog is cancelled, no event runs.
    /// </summary>
    class CommandNCReader3D
    {
        [Command("NCReader3D")]
        public static void NCReader3D()
        {
            BevAPI.SetCommand(LTF.NCReader);
            GetPoint.LastPoint = (Point3D)BevAPI.Viewport.ZeroPoint.Clone();
            Point3D pt = BevAPI.GetPoint(LTF.SpecifyBasePoint, null, null, GetPointAccept.Lastpoint, true, "");

            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    EventNCReader3D ed = new EventNCReader3D(LTF.NCReader, ofd.FileName, BevAPI.Point3d(pt));
                    ed.Run();
                }
            }
        }
    }

    /// <summary>
    /// Viewport event that owns the form for as long as the event runs: Startup creates the form,
    /// and closing the form ends the event.
    /// </summary>
    class EventNCReader3D: Event3d5x
    {
        NCReader3DForm frm;
        string fname;
        DALVEREX.Genamo.Point3d pt;

        public EventNCReader3D(string Caption,string fname, DALVEREX.Genamo.Point3d pt) : base(Caption)
        {
            this.fname = fname;
            this.pt = pt;
        }

        /// <summary>
        /// Relies on frm having been created in Startup; draws a circle of radius 20 and a cross of
        /// size 10 in screen space at the selected line's position.
        /// </summary>
        public override void DrawOverlay(DrawSceneParams myParams)
        {
            base.DrawOverlay(myParams);

            DALVEREX.Genamo.Point3d pt = frm.Pos;
            Point3D p = new Point3D(pt.X,pt.Y,pt.z);

            BevAPI.Viewport.DrawCircle(BevAPI.Viewport.WorldToScreen(p), 20);
            BevAPI.Viewport.DrawCross(BevAPI.Viewport.WorldToScreen(p), 10);
        }

        /// <summary>
        /// Only entities with an int EntityData, as set by LoadNC, select a line; setting LineNr
        /// then recolors through the list box event.
        /// </summary>
        public override void OnMouseDown(System.Drawing.Point point, System.Windows.Forms.MouseEventArgs e)
        {
            int index = vp.GetEntityUnderMouseCursor(e.Location, true);
            if (index < 0)
                return;

            devDept.Eyeshot.Entities.Entity ent = vp.Entities[index];
            if (ent == null)
                return;
            if (!(ent.EntityData is int))
                return;
            int lineNr = (int)ent.EntityData;
            if(lineNr >= 0)
                frm.LineNr = lineNr;
        }

        /// <summary>
        /// The form is owned by the main window and shown non-modally, so the viewport keeps taking
        /// mouse input while it is open.
        /// </summary>
        protected override void Startup()
        {
            frm = new NCReader3DForm(fname,pt);
            frm.Owner = BevAPI.MainForm;
            frm.FormClosed += new FormClosedEventHandler(frm_FormClosed);
            frm.Show();
        }

        /// <summary>
        /// Closing the form raises FormClosed, whose handler calls End, before the base cancel
        /// runs.
        /// </summary>
        public override void OnCancel()
        {
            if (frm != null)
            {
                frm.Close();
            }
            base.OnCancel();
        }

        public override void Cleanup()
        {
            
        }

        /// <summary>
        /// Ends the event however the form was closed, whether by its buttons, by the window or by
        /// OnCancel.
        /// </summary>
        void frm_FormClosed(object sender, FormClosedEventArgs e)
        {
            End();
        }
    }
}
