/*
 * Shows a modal settings dialog for common cut lines and previews, over the drawing, the shared
 * lines that the current part distance and minimum length produce. The constructor builds one
 * region per part from the contours that have no operation of their own, over every ghost
 * transform. The Shown handler restores saved choices, hooks the redraw event and runs the first
 * RecalcCCLines; SystemEvents_OnRedrawWorld paints the resulting arcs until FormClosed unhooks it.
 * Validating the distance or minimum length reruns the preview, and OK copies control values into
 * the public fields and writes them under the keys Shown reads.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using Turtle;

namespace Cam2d2
{
    /// <summary>
    /// Dialog for common cut line settings. Public fields are filled from the controls only when
    /// the OK button is clicked; after Cancel they keep whatever values they held before.
    /// </summary>
    public class CommonCutlineForm : Form
    {
        #region Public Fields

        /// <summary>
        /// Manual distance between parts. It is updated from uniEdit1 only while that box is
        /// enabled, and it is put back into uniEdit1 when tool distance is switched off.
        /// </summary>
        public double PartDistance;
        public bool UseToolDistance = true;
        public double CCMinLength;
        public double LeadLength;
        public PiercingType Piercing = PiercingType.Stationary;
        public int SortIndex;
        public bool TrimToSheet;
        public bool SkipHoles;
        public bool AutoOnSep;
        /// <summary>
        /// Selected index of comboBox1, expected in the range 0 to 2 that
        /// comboBox1_SelectedIndexChanged and pictureBox1_MouseDown work with.
        /// </summary>
        public int ccmode;
        public bool cconly;
        #endregion Public Fields
        #region Private Fields

        /// <summary>
        /// One region per part, built once in the constructor, so parts added or moved while the
        /// dialog is open are not reflected in the preview.
        /// </summary>
        private System.Collections.Generic.List<Region2d> allparts = new System.Collections.Generic.List<Region2d>();
        /// <summary>
        /// Tool diameter of the current or default machine, read once in the constructor; it fills
        /// uniEdit1 while checkBox2 is checked.
        /// </summary>
        private double mactooldiam;
        /// <summary>
        /// Set only by button1_Click from Gap and GapDist; they keep their default values when the
        /// dialog is cancelled.
        /// </summary>
        public bool UseGap;
        public double GapDistance;
        #endregion Private Fields

        #region Public Constructors

        public CommonCutlineForm()
        {
            InitializeComponent();
            // Pairs with the subscription added in Shown. Without the removal, the closed form
            // would keep painting its preview on every redraw.
            FormClosed += CommonCutlineForm_FormClosed;

            #region Translate form
            DALVEREX.DORROTRA.Translator.TranslateForm(this, true);

            Material2 mat;
            Machine2 mac;

            // Only the machine is used here; the material output is ignored.
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            mactooldiam = mac.ToolDiameter;

            // Collects, per part, every contour that has no operation of its own, copied into each
            // ghost transform, so repeated instances of a part all take part in the shared-line
            // search.
            foreach (LinkListNode<Entity> node in CamAPI.FindAllParts(false))
            {
                var e = node.Data as EntityPart;

                System.Collections.Generic.List<Poly2d> polys = new();
                Region2d pr = new();
                // The empty list assigned just above is replaced here; only the list returned by
                // GetGeometry is used.
                polys = e.GetGeometry();

                foreach (Matrix2d m in e.Tools.ComputeGhostTransforms())
                {
                    // The index i must match the Index stored on the part's operations, so the
                    // order returned by GetGeometry matters to HasOperation.
                    for (int i = 0; i < polys.Count; i++)
                    {
                        if (!HasOperation(e, i))
                        {
                            // Copy before transforming so the part's own geometry is left
                            // unchanged by each ghost transform.
                            Poly2d p = new Poly2d(polys[i]);
                            p.Transform(m);
                            pr.Add(p);
                        }
                    }
                }
                // A region is added for every part, so it is empty when every contour of the part
                // has an operation or the part has no ghost transforms.
                allparts.Add(pr);
            }
            #endregion Translate form
        }
        #endregion Public Constructors

        #region Private Methods

        /// <summary>
        /// True when the part has an operation whose source is the part itself and whose index is
        /// idx.
        /// </summary>
        private bool HasOperation(EntityPart part, int idx)
        {
            foreach (var p in part.Part.Operations)
            {
                // Only operations whose source is Contour exclude a contour; an operation with
                // another source at the same index does not.
                if (p.Source == CuttingSource.Contour && p.Index == idx)
                    return true;
            }

            return false;
        }

        #endregion Private Methods
        #region Public Methods

        private void button1_Click(object sender, EventArgs e)
        {
            // The message is shown, but the values are still taken and saved, and the dialog still
            // closes with OK.
            if (cclines.Count <= 0)
            {
                System.Windows.Forms.MessageBox.Show(ad.ajm.hcb());
            }
            // PartDistance is not read from uniEdit1 here; it already holds the last value
            // validated while uniEdit1 was enabled.
            UseToolDistance = checkBox2.Checked;
            CCMinLength = MinLength.Value;
            LeadLength = uniEdit2.Value;
            Piercing = piercingCombo1.SelectedPiercingType;
            SortIndex = comboSort.SelectedIndex;
            TrimToSheet = checkBox1.Checked;
            SkipHoles = IgnoreHoles.Checked;
            AutoOnSep = AutoOnSeparated.Checked;
            ccmode = comboBox1.SelectedIndex;
            cconly = CommonCutsOnly.Checked;
            cross = qualityCombo1.SelectedQuality;
            // HolesFirst is always set to true, whatever the dialog shows, and the matching config
            // key below is always written as true.
            HolesFirst = true;
            UseGap = Gap.Checked;
            GapDistance = GapDist.Value;

            // Saves the choices for the user so the next Shown restores them. The keys must stay
            // the same as the ones read in CommonCutlineForm_Shown.
            using (var ini = new UserConfig(ad.ajm.hcc(), false, false))
            {
                ini[ad.ajm.hcd()] = PartDistance;
                ini[ad.ajm.hce()] = checkBox2.Checked;
                ini[ad.ajm.hcf()] = CCMinLength;
                ini[ad.ajm.hcg()] = LeadLength;
                // Enums are stored as int so that Shown can cast them back with ini.Int.
                ini[ad.ajm.gom()] = (int)Piercing;
                ini[ad.ajm.hch()] = comboSort.SelectedIndex;
                ini[ad.ajm.gfh()] = checkBox1.Checked;
                ini[ad.ajm.hci()] = IgnoreHoles.Checked;
                ini[ad.ajm.hcj()] = AutoOnSeparated.Checked;
                ini[ad.ajm.hck()] = comboBox1.SelectedIndex;
                ini[ad.ajm.hcl()] = (int)qualityCombo1.SelectedQuality;
                ini[ad.ajm.hcm()] = true;
                ini[ad.ajm.hcn()] = CommonCutsOnly.Checked;

                ini[ad.ajm.hco()] = Gap.Checked;
                ini[ad.ajm.hcp()] = GapDist.Value;
            }
        }
        /// <summary>
        /// Restores saved settings and subscribes to redraws so the preview lines are painted over
        /// the drawing.
        /// </summary>
        private void CommonCutlineForm_Shown(object sender, EventArgs e)
        {
            // Subscribed on Shown rather than in the constructor, so a dialog that is built but
            // never shown adds no handler for FormClosed to remove.
            SystemEvents.OnRedrawWorld += SystemEvents_OnRedrawWorld;

            using (var ini = new UserConfig(ad.ajm.hcc(), false, false))
            {
                // PartDistance is loaded here, before checkBox2 is restored, so that unchecking it
                // later puts back the saved distance rather than zero.
                uniEdit1.Value = PartDistance = ini.Real(ad.ajm.hcd(), 1);
                checkBox2.Checked = ini.Bool(ad.ajm.hce(), true);
                MinLength.Value = ini.Real(ad.ajm.hcf(), 0);
                uniEdit2.Value = ini.Real(ad.ajm.hcg(), 4);
                // Defaults differ between the field initialisers (Stationary, XFine) and the
                // fallbacks used here (Direct, Medium). The fallback values win when no setting is
                // stored yet.
                piercingCombo1.SelectedPiercingType = (PiercingType)ini.Int(ad.ajm.gom(), (int)PiercingType.Direct);
                comboSort.SelectedIndex = ini.Int(ad.ajm.hch(), 0);
                checkBox1.Checked = ini.Bool(ad.ajm.gfh(), false);
                IgnoreHoles.Checked = ini.Bool(ad.ajm.hci(), false);
                AutoOnSeparated.Checked = ini.Bool(ad.ajm.hcj(), false);
                comboBox1.SelectedIndex = ini.Int(ad.ajm.hck(), 0);
                qualityCombo1.SelectedQuality = (Quality)ini.Int(ad.ajm.hcl(), (int)Quality.Medium);

                // GapDist is set before Gap, so Gap_CheckedChanged, if it fires, enables or
                // disables an edit box that already holds its value.
                GapDist.Value = ini.Real(ad.ajm.hcp(), 3);
                Gap.Checked = ini.Bool(ad.ajm.hco(), false);
            }
            // Applies the same rule as comboSort_SelectedIndexChanged, so the button state matches
            // the restored sort index.
            EditSortBtn.Enabled = comboSort.SelectedIndex == 1;
            // oldcc and oldmin start at -1 and the edit boxes have a minimum of 0, so this first
            // call always computes the lines.
            RecalcCCLines();
        }

        private void SystemEvents_OnRedrawWorld(object sender, RedrawEventArgs e)
        {
            // Runs on every world redraw while the dialog is open and reads cclines as it stands
            // at that moment.
            var painter = e.painter;

            painter.Color = 0xFFFF00;
            painter.LineWidth = 2;

            // Draws the current preview lines in yellow at width 2; an empty list draws nothing.
            foreach (var arc in cclines)
                painter.DrawArcT(arc.X1, arc.Y1, arc.X2, arc.Y2, arc.Bulge);
        }

        private void CommonCutlineForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            SystemEvents.OnRedrawWorld -= SystemEvents_OnRedrawWorld;
            // The redraw after unsubscribing repaints the view without the preview lines.
            CoreAPI.Redraw();
        }
        #endregion Public Methods
        #region Private Fields

        /// <summary>
        /// Distance and minimum length used for the current cclines. Starting at -1, below the edit
        /// boxes' minimum of 0, makes the first comparison in RecalcCCLines fail.
        /// </summary>
        private double oldcc = -1;
        private double oldmin = -1;

        private IContainer components;

        private PiercingCombo piercingCombo1;
        #endregion Private Fields
        #region Private Methods

        /// <summary>
        /// Skips the rebuild when neither distance nor minimum length changed since the last run,
        /// because GetCCLines runs over all parts.
        /// </summary>
        private void RecalcCCLines()
        {
            // Exact comparison of doubles. For example, after a run with distance 2 and minimum 0,
            // validating again with 2 and 0 returns here, while changing the minimum to 5 rebuilds
            // the lines.
            if (uniEdit1.Value == oldcc && MinLength.Value == oldmin)
                return;

            cclines.Clear();
            // GetCCLines works on the regions cached in the constructor, not on fresh geometry.
            cclines = CommandCommonCutline.GetCCLines(allparts, uniEdit1.Value, MinLength.Value);

            oldcc = uniEdit1.Value;
            oldmin = MinLength.Value;
            // The redraw raises OnRedrawWorld, which paints the new cclines.
            CoreAPI.Redraw();
        }
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Indices 0 and 1 are partwise and sheetwise; the third mode (index 2) shows only the
            // common-cut option.
            AutoOnSeparated.Enabled = (comboBox1.SelectedIndex < 2);
            // Mode 0 shows lead, piercing, trim, sort and gap controls and hides quality. Mode 1
            // shows quality and hides the sort and gap controls. Any other index, including -1,
            // falls through to the common-cut-only layout below.
            if (comboBox1.SelectedIndex == 0)
            {
                pictureBox1.Image = Glyphs.partwise;
                qualityCombo1.Visible = false;
                label3.Visible = false;
                uniEdit2.Visible = true;
                label1.Visible = true;
                piercingCombo1.Visible = true;
                checkBox1.Visible = true;
                label2.Visible = true;
                comboSort.Visible = true;
                EditSortBtn.Visible = true;
                CommonCutsOnly.Visible = false;
                Gap.Visible = true;
                GapDist.Visible = true;
                return;
            }
            else if (comboBox1.SelectedIndex == 1)
            {
                pictureBox1.Image = Glyphs.sheetwise;
                qualityCombo1.Visible = true;
                label3.Visible = true;                
                uniEdit2.Visible = true;
                label1.Visible = true;
                piercingCombo1.Visible = true;
                checkBox1.Visible = true;
                label2.Visible = false;
                comboSort.Visible = false;
                EditSortBtn.Visible = false;
                CommonCutsOnly.Visible = false;
                Gap.Visible = false;
                GapDist.Visible = false;
                return;
            }

            // Mode 2 hides every lead, piercing, quality, sort and gap control, leaving only
            // CommonCutsOnly visible in the panel.
            pictureBox1.Image = Glyphs.cc_lines;
            qualityCombo1.Visible = false;
            label3.Visible = false;
            uniEdit2.Visible = false;
            label1.Visible = false;
            piercingCombo1.Visible = false;
            checkBox1.Visible = false;
            label2.Visible = false;
            comboSort.Visible = false;
            EditSortBtn.Visible = false;
            CommonCutsOnly.Visible = true;
            Gap.Visible = false;
            GapDist.Visible = false;

        }
        /// <summary>
        /// Frees the designer components container only on an explicit dispose, then lets the base
        /// form release its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-built layout. It sets a minimum of 0 on each distance edit box and wires the
        /// Validated, CheckedChanged, SelectedIndexChanged, Click and Shown handlers that the rest
        /// of the form relies on.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommonCutlineForm));
            label1 = new System.Windows.Forms.Label();
            comboSort = new System.Windows.Forms.ComboBox();
            label2 = new System.Windows.Forms.Label();
            button1 = new System.Windows.Forms.Button();
            button2 = new System.Windows.Forms.Button();
            checkBox1 = new System.Windows.Forms.CheckBox();
            comboBox1 = new System.Windows.Forms.ComboBox();
            pictureBox1 = new System.Windows.Forms.PictureBox();
            panel1 = new System.Windows.Forms.Panel();
            EditSortBtn = new System.Windows.Forms.Button();
            GapDist = new UniEdit();
            Gap = new System.Windows.Forms.CheckBox();
            checkBox2 = new System.Windows.Forms.CheckBox();
            MinLength = new UniEdit();
            CommonCutsOnly = new System.Windows.Forms.CheckBox();
            qualityCombo1 = new QualityCombo();
            label3 = new System.Windows.Forms.Label();
            uniEdit1 = new UniEdit();
            piercingCombo1 = new PiercingCombo();
            uniEdit2 = new UniEdit();
            button3 = new System.Windows.Forms.Button();
            button4 = new System.Windows.Forms.Button();
            IgnoreHoles = new System.Windows.Forms.CheckBox();
            AutoOnSeparated = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).BeginInit();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // comboSort
            // 
            comboSort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboSort.FormattingEnabled = true;
            comboSort.Items.AddRange(new object[] { resources.GetString("comboSort.Items"), resources.GetString("comboSort.Items1"), resources.GetString("comboSort.Items2"), resources.GetString("comboSort.Items3"), resources.GetString("comboSort.Items4"), resources.GetString("comboSort.Items5") });
            resources.ApplyResources(comboSort, "comboSort");
            comboSort.Name = "comboSort";
            comboSort.SelectedIndexChanged += new System.EventHandler(comboSort_SelectedIndexChanged);
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // button1
            // 
            button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(button1, "button1");
            button1.Name = "button1";
            button1.UseVisualStyleBackColor = true;
            button1.Click += new System.EventHandler(button1_Click);
            // 
            // button2
            // 
            button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(button2, "button2");
            button2.Name = "button2";
            button2.UseVisualStyleBackColor = true;
            // 
            // checkBox1
            // 
            resources.ApplyResources(checkBox1, "checkBox1");
            checkBox1.Name = "checkBox1";
            checkBox1.UseVisualStyleBackColor = true;
            // 
            // comboBox1
            // 
            comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBox1.FormattingEnabled = true;
            comboBox1.Items.AddRange(new object[] { resources.GetString("comboBox1.Items"), resources.GetString("comboBox1.Items1"), resources.GetString("comboBox1.Items2") });
            resources.ApplyResources(comboBox1, "comboBox1");
            comboBox1.Name = "comboBox1";
            comboBox1.SelectedIndexChanged += new System.EventHandler(comboBox1_SelectedIndexChanged);
            // 
            // pictureBox1
            // 
            pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pictureBox1.Image = DALVEREX.DORROTRA.Glyphs.cc_lines;
            resources.ApplyResources(pictureBox1, "pictureBox1");
            pictureBox1.Name = "pictureBox1";
            pictureBox1.TabStop = false;
            pictureBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(pictureBox1_MouseDown);
            // 
            // panel1
            // 
            panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            panel1.Controls.Add(EditSortBtn);
            panel1.Controls.Add(GapDist);
            panel1.Controls.Add(button3);
            panel1.Controls.Add(Gap);
            panel1.Controls.Add(checkBox2);
            panel1.Controls.Add(MinLength);
            panel1.Controls.Add(CommonCutsOnly);
            panel1.Controls.Add(qualityCombo1);
            panel1.Controls.Add(label3);
            panel1.Controls.Add(uniEdit1);
            panel1.Controls.Add(piercingCombo1);
            panel1.Controls.Add(uniEdit2);
            panel1.Controls.Add(checkBox1);
            panel1.Controls.Add(label1);
            panel1.Controls.Add(label2);
            panel1.Controls.Add(comboSort);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // 
            // EditSortBtn
            // 
            resources.ApplyResources(EditSortBtn, "EditSortBtn");
            EditSortBtn.Image = DALVEREX.DORROTRA.StdBtnIcons.Edit;
            EditSortBtn.Name = "EditSortBtn";
            EditSortBtn.UseVisualStyleBackColor = true;
            EditSortBtn.Click += new System.EventHandler(EditSortBtn_Click);
            // 
            // GapDist
            // 
            GapDist.DefaultColor = System.Drawing.Color.Blue;
            GapDist.EditUnit = UnitType.Millimeter;
            GapDist.EditValue = 0D;
            resources.ApplyResources(GapDist, "GapDist");
            GapDist.MinValue = 0D;
            GapDist.MinValueEnabled = true;
            GapDist.Name = "GapDist";
            GapDist.TextBackColor = System.Drawing.SystemColors.Window;
            GapDist.TextForeColor = System.Drawing.SystemColors.WindowText;
            GapDist.USEditUnit = UnitType.Inch;
            GapDist.ValueUnit = UnitType.Millimeter;
            // 
            // Gap
            // 
            resources.ApplyResources(Gap, "Gap");
            Gap.Name = "Gap";
            Gap.UseVisualStyleBackColor = true;
            Gap.CheckedChanged += new System.EventHandler(Gap_CheckedChanged);
            // 
            // checkBox2
            // 
            resources.ApplyResources(checkBox2, "checkBox2");
            checkBox2.Name = "checkBox2";
            checkBox2.UseVisualStyleBackColor = true;
            checkBox2.CheckedChanged += new System.EventHandler(checkBox2_CheckedChanged);
            // 
            // MinLength
            // 
            MinLength.DefaultColor = System.Drawing.Color.Blue;
            MinLength.EditUnit = UnitType.Millimeter;
            MinLength.EditValue = 0D;
            resources.ApplyResources(MinLength, "MinLength");
            MinLength.MinValue = 0D;
            MinLength.MinValueEnabled = true;
            MinLength.Name = "MinLength";
            MinLength.TextBackColor = System.Drawing.SystemColors.Window;
            MinLength.TextForeColor = System.Drawing.SystemColors.WindowText;
            MinLength.USEditUnit = UnitType.Inch;
            MinLength.ValueUnit = UnitType.Millimeter;
            MinLength.Validated += new System.EventHandler(MinLength_Validated);
            // 
            // CommonCutsOnly
            // 
            resources.ApplyResources(CommonCutsOnly, "CommonCutsOnly");
            CommonCutsOnly.Name = "CommonCutsOnly";
            CommonCutsOnly.UseVisualStyleBackColor = true;
            // 
            // qualityCombo1
            // 
            resources.ApplyResources(qualityCombo1, "qualityCombo1");
            qualityCombo1.Name = "qualityCombo1";
            qualityCombo1.SelectedQuality = Quality.Medium;
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // uniEdit1
            // 
            uniEdit1.DefaultColor = System.Drawing.Color.Blue;
            uniEdit1.EditUnit = UnitType.Millimeter;
            uniEdit1.EditValue = 0D;
            resources.ApplyResources(uniEdit1, "uniEdit1");
            uniEdit1.MinValue = 0D;
            uniEdit1.MinValueEnabled = true;
            uniEdit1.Name = "uniEdit1";
            uniEdit1.TextBackColor = System.Drawing.SystemColors.Window;
            uniEdit1.TextForeColor = System.Drawing.SystemColors.WindowText;
            uniEdit1.USEditUnit = UnitType.Inch;
            uniEdit1.ValueUnit = UnitType.Millimeter;
            uniEdit1.Validated += new System.EventHandler(uniEdit1_Validated);
            // 
            // piercingCombo1
            // 
            resources.ApplyResources(piercingCombo1, "piercingCombo1");
            piercingCombo1.Name = "piercingCombo1";
            piercingCombo1.SelectedPiercingType = PiercingType.Direct;
            // 
            // uniEdit2
            // 
            uniEdit2.DefaultColor = System.Drawing.Color.Blue;
            uniEdit2.EditUnit = UnitType.Millimeter;
            uniEdit2.EditValue = 0D;
            resources.ApplyResources(uniEdit2, "uniEdit2");
            uniEdit2.MinValue = 0D;
            uniEdit2.MinValueEnabled = true;
            uniEdit2.Name = "uniEdit2";
            uniEdit2.TextBackColor = System.Drawing.SystemColors.Window;
            uniEdit2.TextForeColor = System.Drawing.SystemColors.WindowText;
            uniEdit2.USEditUnit = UnitType.Inch;
            uniEdit2.ValueUnit = UnitType.Millimeter;
            // 
            // button3
            // 
            button3.Image = Glyphs.dorrotra_info_on_selected_24;
            resources.ApplyResources(button3, "button3");
            button3.Name = "button3";
            button3.UseVisualStyleBackColor = true;
            button3.Click += new System.EventHandler(button3_Click);
            // 
            // button4
            // 
            resources.ApplyResources(button4, "button4");
            button4.Name = "button4";
            button4.UseVisualStyleBackColor = true;
            button4.Click += new System.EventHandler(button4_Click);
            // 
            // IgnoreHoles
            // 
            resources.ApplyResources(IgnoreHoles, "IgnoreHoles");
            IgnoreHoles.Name = "IgnoreHoles";
            IgnoreHoles.UseVisualStyleBackColor = true;
            // 
            // AutoOnSeparated
            // 
            resources.ApplyResources(AutoOnSeparated, "AutoOnSeparated");
            AutoOnSeparated.Name = "AutoOnSeparated";
            AutoOnSeparated.UseVisualStyleBackColor = true;
            // 
            // CommonCutlineForm
            // 
            AcceptButton = button1;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = button2;
            Controls.Add(AutoOnSeparated);
            Controls.Add(IgnoreHoles);
            Controls.Add(panel1);
            Controls.Add(pictureBox1);
            Controls.Add(comboBox1);
            Controls.Add(button2);
            Controls.Add(button1);
            Controls.Add(button4);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "CommonCutlineForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            Shown += new System.EventHandler(CommonCutlineForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).EndInit();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();

        }
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboSort;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label3;
        private QualityCombo qualityCombo1;
        private UniEdit uniEdit1;
        private UniEdit uniEdit2;
        private System.Windows.Forms.CheckBox CommonCutsOnly;
        private System.Windows.Forms.Button button3;
        private UniEdit MinLength;
        private System.Windows.Forms.CheckBox checkBox2;
        private System.Windows.Forms.Button button4;
        private System.Windows.Forms.CheckBox Gap;
        private UniEdit GapDist;
        private System.Windows.Forms.Button EditSortBtn;
        private System.Windows.Forms.CheckBox IgnoreHoles;
        private System.Windows.Forms.CheckBox AutoOnSeparated;
        /// <summary>
        /// Default quality, replaced from qualityCombo1 only when OK is clicked.
        /// </summary>
        public Quality cross = Quality.XFine;
        public bool HolesFirst = true;

        #region Private Methods
        /// <summary>
        /// Reports the closest pair of parts within a search tolerance and adds the connecting line
        /// as a preview entity. For example, a distance of 2 gives a tolerance of 6; a distance of
        /// 0 falls back to 10.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            // Queries the parts again rather than using allparts, so parts changed after the
            // dialog opened are included here.
            var entities = CamAPI.FindAllParts(false);
            var regions = new System.Collections.Generic.List<Region2d>();

            foreach (var node in entities)
            {
                // Uses each part's whole region, not the allparts regions that leave out contours
                // with operations.
                regions.Add((node.Data as EntityPart).ToRegion());
            }

            double cctol = uniEdit1.Value * 3;
            if (cctol <= 0)
                cctol = 10.0;

            var line = CommandCommonCutline.ClosestRegions(regions, cctol, false);

            // A null line means no pair of regions lies within cctol; the message then reports the
            // tolerance that was searched.
            if (line == null)
            {
                System.Windows.Forms.MessageBox.Show(ad.ajm.hcq() + Format.DistToString(CoreAPI.CurrentDrawing, cctol, false, true));
                return;
            }

            System.Windows.Forms.MessageBox.Show(ad.ajm.hcr() + Format.DistToString(CoreAPI.CurrentDrawing, line.Length, false, true));
            // Unlike cclines, this line is added to the drawing as an entity in the preview
            // colour, not painted by the redraw handler.
            DALVEREX.DORROTRA.CAD.CadAPI.AddLine(line, (int)PresetColors.Preview);
        }
        private void MinLength_Validated(object sender, EventArgs e)
        {
            // Validated fires when focus leaves the box, so the preview is rebuilt once per edit
            // rather than on every keystroke.
            RecalcCCLines();
        }

        private void checkBox2_CheckedChanged(object sender, EventArgs e)
        {
            // While tool distance is used, the distance comes from the machine tool diameter and
            // cannot be edited. Unchecking it puts back the last manual PartDistance.
            uniEdit1.Enabled = !checkBox2.Checked;
            if (checkBox2.Checked)
            {
                // Setting Value in code does not raise Validated, so RecalcCCLines is called
                // explicitly below.
                uniEdit1.Value = mactooldiam;
            }
            else
            {
                uniEdit1.Value = PartDistance;
            }
            RecalcCCLines();
        }

        /// <summary>
        /// Arcs of the current preview. Each rebuild replaces the list, the redraw handler paints
        /// it, and an empty list triggers the message on OK.
        /// </summary>
        System.Collections.Generic.List<Arc2d> cclines = new System.Collections.Generic.List<Arc2d>();
        private void uniEdit1_Validated(object sender, EventArgs e)
        {
            // Validated can fire while the box is disabled; checking Enabled stops the tool
            // diameter from overwriting the manual PartDistance.
            if (uniEdit1.Enabled)
            {
                PartDistance = uniEdit1.Value;
                RecalcCCLines();
            }
        }

        /// <summary>
        /// Forces a rebuild even when the distance and minimum length have not changed.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            // Same steps as RecalcCCLines without the change check. Updating oldcc and oldmin
            // keeps a later RecalcCCLines with the same values from rebuilding again.
            cclines.Clear();
            cclines = CommandCommonCutline.GetCCLines(allparts, uniEdit1.Value, MinLength.Value);

            oldcc = uniEdit1.Value;
            oldmin = MinLength.Value;
            CoreAPI.Redraw();
        }

        private void pictureBox1_MouseDown(object sender, MouseEventArgs e)
        {
            // Clicking the picture cycles through the three modes: 0, 1, 2, then back to 0.
            comboBox1.SelectedIndex = (comboBox1.SelectedIndex + 1) % 3;
        }

        private void Gap_CheckedChanged(object sender, EventArgs e)
        {
            // The gap distance can be edited only while Gap is checked, but button1_Click saves
            // GapDist.Value either way.
            GapDist.Enabled = Gap.Checked;
        }


        #endregion Private Methods

        private void comboSort_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 1 is the only sort choice whose settings can be edited through EditSortBtn.
            EditSortBtn.Enabled = comboSort.SelectedIndex == 1;
        }

        private void EditSortBtn_Click(object sender, EventArgs e)
        {
            // Only the machine name is used; the material output is ignored.
            CamAPI.GetMatMacOrDefault(out var mat, out var mac);
            // Sort settings are kept per machine; the machine name is part of the config section.
            using (var ini = new UserConfig(ad.ajm.hcs() + mac.Name, false, false))
            {
                // Fallbacks when nothing is stored yet: zigzag and horizontal on, corner 0, grid
                // registration off and an accuracy of 3.
                var zzf = new ZigZagForm();
                zzf.ZigZag = ini.Bool(ad.ajm.hct(), true);
                zzf.Horizontal = ini.Bool(ad.ajm.hcu(), true);
                zzf.StartCorner = (SheetCorner)ini.Int(ad.ajm.hcv(), 0);
                zzf.RegGrid = ini.Bool(ad.ajm.hcw(), false);
                zzf.RegAcc = ini.Real(ad.ajm.hcx(), 3);

                // On cancel nothing is written, so the stored sort settings stay as they were.
                if (zzf.ShowDialog() != DialogResult.OK)
                    return;

                // Written only after OK and inside the same using block, under the same
                // per-machine section the values were read from.
                ini[ad.ajm.hct()] = zzf.ZigZag;
                ini[ad.ajm.hcu()] = zzf.Horizontal;
                ini[ad.ajm.hcv()] = zzf.StartCorner;
                ini[ad.ajm.hcw()] = zzf.RegGrid;
                ini[ad.ajm.hcx()] = zzf.RegAcc;
            }
        }
        #endregion Public Methods
    }
}
