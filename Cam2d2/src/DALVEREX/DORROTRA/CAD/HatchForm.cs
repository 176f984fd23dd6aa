/*
 * Shows a modal dialog for hatch settings (style, angle, spacing, pattern name and scale), loads
 * them from CadAPI.Variables and writes most edits straight back as the user makes them.
 * HatchForm_Load fills the fields and both combo boxes, and setting their SelectedIndex runs the
 * change handlers that store the style and pattern and enable only the fields that style uses. The
 * closing buttons record their choice in action, and OK also stores all values. The texture button
 * changes cur and redraws while the dialog stays open. cur and selected are read in Load and
 * Shown, so they must be set before the dialog is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace DALVEREX.DORROTRA.CAD
{
    /// <summary>
    /// Hatch settings dialog. Every exit closes with DialogResult.OK, so callers tell the outcome
    /// apart only by action.
    /// </summary>
    public class HatchForm : Form
    {
        /// <summary>
        /// Only read in HatchForm_Shown, where its count decides whether OK is enabled; nothing in
        /// this form adds to it.
        /// </summary>
        public Region2d selected = new Region2d();
        /// <summary>
        /// Written by each closing button handler just before Close, so after the dialog returns it
        /// names the button that ended it.
        /// </summary>
        public HatchFormResultEnum action;
        /// <summary>
        /// Read in Load to enable Select and Pick, and by the texture button, which changes it only
        /// when it is not null.
        /// </summary>
        public EntityHatch cur;

        private IContainer components;
        public Button AngleButton;
        public UniEdit Angle;
        public Button DistanceButton;
        public UniEdit Distance;
        public Button btnCancel;
        public Button btnOK;
        private ComboBox comboBox1;
        private Label label1;
        private Button button3;
        private Button button4;
        private ComboBox comboBox2;
        private Label label2;
        public UniEdit Scale;
        private PictureBox pictureBox1;
        private Button button1;

        public HatchForm()
        {
            InitializeComponent();

            // setzt die übersetzbaren Texte automatisch
            Translator.TranslateForm(this, true);
        }

        private void DistanceButton_Click(object sender, EventArgs e)
        {
            action = HatchFormResultEnum.Distance;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void AngleButton_Click(object sender, EventArgs e)
        {
            action = HatchFormResultEnum.Angle;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void HatchForm_Load(object sender, EventArgs e)
        {
            // Select and Pick are offered only while cur is null.
            button3.Enabled = button4.Enabled = cur == null;

            // These three values are loaded before either combo box is filled, so they are in
            // place before the combo change handlers enable or disable their fields.
            Angle.Value = CadAPI.Variables.HatchAngle;
            Distance.Value = CadAPI.Variables.HatchSpacing;
            Scale.Value = CadAPI.Variables.HatchScale;

            comboBox2.Items.Clear();
            foreach (KeyValuePair<string, HatchPattern> KVP in HatchPattern.Patterns)
            {
                // Keys are added in the dictionary's enumeration order, so the thumbnail shown at
                // index 0 after a fallback is the first key enumerated.
                _ = comboBox2.Items.Add(KVP.Key);
            }
            // A stored pattern name not in the list falls back to the first entry, which needs at
            // least one registered pattern. Setting SelectedIndex fires
            // comboBox2_SelectedIndexChanged, which writes HatchPattern back and draws the
            // thumbnail.
            int idx = comboBox2.Items.IndexOf(CadAPI.Variables.HatchPattern);
            if (idx < 0) idx = 0;
            comboBox2.SelectedIndex = idx;

            comboBox1.Items.Clear();
            // This order fixes indices 0 to 3 used below and in comboBox1_SelectedIndexChanged;
            // keep them in step.
            _ = comboBox1.Items.Add(LTF.Diagonal);            
            _ = comboBox1.Items.Add(LTF.Cross);
            _ = comboBox1.Items.Add(LTF.Solid);
            _ = comboBox1.Items.Add(LTF.Pattern);

            // Texture and any other mode show as Solid (index 2). Selecting it fires
            // comboBox1_SelectedIndexChanged, which then stores Solid.
            if (CadAPI.Variables.HatchStyleMode == HatchStyle.Diagonal)
                comboBox1.SelectedIndex = 0;
            else if (CadAPI.Variables.HatchStyleMode == HatchStyle.Cross)
                comboBox1.SelectedIndex = 1;
            else if (CadAPI.Variables.HatchStyleMode == HatchStyle.Pattern)
                comboBox1.SelectedIndex = 3;
            else
                comboBox1.SelectedIndex = 2;

        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Scale has no Validated handler, so this line is the only place its value reaches
            // HatchScale. Angle and Distance are stored again here in case their Validated
            // handlers have not yet run.
            CadAPI.Variables.HatchAngle = Angle.Value;
            CadAPI.Variables.HatchSpacing = Distance.Value;
            CadAPI.Variables.HatchScale = Scale.Value;
            // comboBox2 is a DropDownList, so Text is the selected pattern key or empty when
            // nothing is selected.
            CadAPI.Variables.HatchPattern = comboBox2.Text;
            action = HatchFormResultEnum.OK;
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// The designer gives btnCancel DialogResult.Cancel, but this handler runs after that and
        /// sets OK; only action = Cancel marks the cancel.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            action = HatchFormResultEnum.Cancel;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void button3_Click(object sender, EventArgs e)
        {
            action = HatchFormResultEnum.Select;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void button4_Click(object sender, EventArgs e)
        {
            action = HatchFormResultEnum.Pick;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 2 and any other index, including -1, store Solid. For example, picking "Cross"
            // gives index 1, which stores HatchStyle.Cross.
            if (comboBox1.SelectedIndex == 0)
                CadAPI.Variables.HatchStyleMode = HatchStyle.Diagonal;
            else if (comboBox1.SelectedIndex == 1)
                CadAPI.Variables.HatchStyleMode = HatchStyle.Cross;
            else if (comboBox1.SelectedIndex == 3)
                CadAPI.Variables.HatchStyleMode = HatchStyle.Pattern;
            else
                CadAPI.Variables.HatchStyleMode = HatchStyle.Solid;

            // Angle applies to all but Solid, spacing only to Diagonal and Cross, pattern name and
            // scale only to Pattern.
            Angle.Enabled = AngleButton.Enabled = comboBox1.SelectedIndex != 2;
            comboBox2.Enabled = comboBox1.SelectedIndex == 3;
            Scale.Enabled = comboBox1.SelectedIndex == 3;
            // The condition is true only for indices 0 and 1, that is, Diagonal and Cross.
            Distance.Enabled = comboBox1.SelectedIndex < 2;
            DistanceButton.Enabled = comboBox1.SelectedIndex < 2;
        }

        private void HatchForm_Shown(object sender, EventArgs e)
        {

            // OK stays disabled until selected holds at least one region.
            btnOK.Enabled = selected.Count > 0;
            // Shown runs after Load, so Angle and Distance are read from the variables a second
            // time when the dialog appears; Scale is not reloaded here.
            Angle.Value = CadAPI.Variables.HatchAngle;
            Distance.Value = CadAPI.Variables.HatchSpacing;
        }

        /// <summary>
        /// Stored on leaving the field, so the value is saved before AngleButton or DistanceButton
        /// closes the dialog.
        /// </summary>
        private void Angle_Validated(object sender, EventArgs e)
        {
            CadAPI.Variables.HatchAngle = Angle.Value;
        }

        private void Distance_Validated(object sender, EventArgs e)
        {
            CadAPI.Variables.HatchSpacing = Distance.Value;
        }

        private void comboBox2_SelectedIndexChanged(object sender, EventArgs e)
        {
            CadAPI.Variables.HatchPattern = comboBox2.Text;
            // A new thumbnail sized to the picture box is built on every selection change,
            // including the one set in Load.
            pictureBox1.Image = HatchPattern.Thumbnail(comboBox2.Text, pictureBox1.Width, pictureBox1.Height);
        }

        /// <summary>
        /// Applies the texture to cur and redraws at once; the dialog stays open.
        /// </summary>
        private void button1_Click_1(object sender, EventArgs e)
        {
            // The using block disposes the file dialog whether or not a file was chosen.
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    Texture tex = new Texture(dlg.FileName);
                    if (tex != null && cur != null)
                    {
                        // The style is set on cur, and HatchStyleMode is set as the default too.
                        // comboBox1 has no Texture entry, so it still shows the previous style.
                        cur.style = HatchStyle.Texture;
                        cur.Texture = tex;
                        CadAPI.Variables.HatchStyleMode = HatchStyle.Texture;
                        CoreAPI.Redraw();
                    }
                }
            }

        }

        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; base.Dispose then disposes the child
            // controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Texts, positions and sizes come from the form's resources. Handler names differ from the
        /// controls they serve: btnOK runs button1_Click, btnCancel runs button2_Click, and button1
        /// (texture) runs button1_Click_1. Enter and Escape trigger btnOK and btnCancel through
        /// AcceptButton and CancelButton. Distance and Scale store millimetres and Angle stores
        /// counter-clockwise radians, while the user types in the default units. Scale enforces a
        /// minimum of 0.001.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(HatchForm));
            this.btnCancel = new Button();
            this.btnOK = new Button();
            this.comboBox1 = new ComboBox();
            this.label1 = new Label();
            this.button3 = new Button();
            this.button4 = new Button();
            this.DistanceButton = new Button();
            this.AngleButton = new Button();
            this.comboBox2 = new ComboBox();
            this.label2 = new Label();
            this.pictureBox1 = new PictureBox();
            this.button1 = new Button();
            this.Scale = new UniEdit();
            this.Distance = new UniEdit();
            this.Angle = new UniEdit();
            ((ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.button2_Click);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.button1_Click);
            // 
            // comboBox1
            // 
            this.comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox1, "comboBox1");
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.SelectedIndexChanged += new EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // button3
            // 
            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new EventHandler(this.button3_Click);
            // 
            // button4
            // 
            resources.ApplyResources(this.button4, "button4");
            this.button4.Name = "button4";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new EventHandler(this.button4_Click);
            // 
            // DistanceButton
            // 
            resources.ApplyResources(this.DistanceButton, "DistanceButton");
            this.DistanceButton.Name = "DistanceButton";
            this.DistanceButton.TabStop = false;
            this.DistanceButton.UseVisualStyleBackColor = true;
            this.DistanceButton.Click += new EventHandler(this.DistanceButton_Click);
            // 
            // AngleButton
            // 
            resources.ApplyResources(this.AngleButton, "AngleButton");
            this.AngleButton.Name = "AngleButton";
            this.AngleButton.TabStop = false;
            this.AngleButton.UseVisualStyleBackColor = true;
            this.AngleButton.Click += new EventHandler(this.AngleButton_Click);
            // 
            // comboBox2
            // 
            this.comboBox2.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox2.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox2, "comboBox2");
            this.comboBox2.Name = "comboBox2";
            this.comboBox2.SelectedIndexChanged += new EventHandler(this.comboBox2_SelectedIndexChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // pictureBox1
            // 
            this.pictureBox1.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click_1);
            // 
            // Scale
            // 
            this.Scale.DefaultColor = Color.Blue;
            this.Scale.DefaultValue = 1D;
            this.Scale.EditValue = 1D;
            resources.ApplyResources(this.Scale, "Scale");
            this.Scale.MinValue = 0.001D;
            this.Scale.MinValueEnabled = true;
            this.Scale.Name = "Scale";
            this.Scale.TextBackColor = SystemColors.Window;
            this.Scale.TextForeColor = SystemColors.WindowText;
            this.Scale.Value = 1D;
            this.Scale.ValueUnit = UnitType.Millimeter;
            // 
            // Distance
            // 
            this.Distance.DecimalMode = DecimalMode.LinearUnits;
            this.Distance.DefaultColor = Color.Blue;
            this.Distance.EditUnit = UnitType.DefaultLinearUnits;
            this.Distance.EditValue = 0D;
            resources.ApplyResources(this.Distance, "Distance");
            this.Distance.Name = "Distance";
            this.Distance.TextBackColor = SystemColors.Window;
            this.Distance.TextForeColor = SystemColors.WindowText;
            this.Distance.ValueUnit = UnitType.Millimeter;
            this.Distance.Validated += new EventHandler(this.Distance_Validated);
            // 
            // Angle
            // 
            this.Angle.DecimalMode = DecimalMode.AngularUnits;
            this.Angle.DefaultColor = Color.Blue;
            this.Angle.EditUnit = UnitType.DefaultAngularUnits;
            this.Angle.EditValue = 0D;
            resources.ApplyResources(this.Angle, "Angle");
            this.Angle.MinValue = 0D;
            this.Angle.Name = "Angle";
            this.Angle.TextBackColor = SystemColors.Window;
            this.Angle.TextForeColor = SystemColors.WindowText;
            this.Angle.ValueUnit = UnitType.RadiansCCW;
            this.Angle.Validated += new EventHandler(this.Angle_Validated);
            // 
            // HatchForm
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.button1);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.Scale);
            this.Controls.Add(this.comboBox2);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.button4);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.DistanceButton);
            this.Controls.Add(this.Distance);
            this.Controls.Add(this.AngleButton);
            this.Controls.Add(this.Angle);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "HatchForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new EventHandler(this.HatchForm_Load);
            this.Shown += new EventHandler(this.HatchForm_Shown);
            ((ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
