/*
 * Dialog for editing a TubeFeatureCylindricalCutoff. The Shown handler copies the feature's values
 * into the controls. OK writes them back into the same object, and Cancel leaves it untouched.
 * Angle, tilt and chamfer angle are edited in degrees, while the values passed in and out are in
 * radians; lengths are edited in millimetres.
 */
using DALVEREX.DORROTRA;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Cam2d2.Tube
{
    public class CylindricalCutoffForm : Form
    {
        private TubeFeatureCylindricalCutoff f;

        private IContainer components;
        private Button button2;
        private Button button1;
        private TextBox Username;
        private UniEdit Angle;
        private UniEdit Pos;
        private Label label1;
        private UniEdit Tilt;
        private RadioButton radioButton1;
        private RadioButton radioButton2;
        private Label label2;
        private QualityCombo qualityCombo1;
        private UniEdit bridgeCount;
        private UniEdit bridgeLength;
        private UniEdit leadLength;
        private UniEdit ChamferDepth;
        private UniEdit ChamferAngle;
        private UniEdit Diameter;
        private UniEdit Offset;

        public CylindricalCutoffForm(TubeFeatureCylindricalCutoff f)
        {
            this.f = f;
            InitializeComponent();
            // Translation runs after InitializeComponent so that it reaches the controls it
            // creates.
            Translator.TranslateForm(this, true);
        }

        /// <summary>
        /// The two radio buttons are set from AtEnd in opposite ways, so exactly one of them ends
        /// up checked.
        /// </summary>
        private void CutoffForm_Shown(object sender, EventArgs e)
        {
            Username.Text = f.Username;
            qualityCombo1.SelectedQuality = f.Quality;
            Pos.Value = f.Pos;
            Angle.Value = f.Angle;
            Tilt.Value = f.Tilt;

            leadLength.Value = f.LeadinLength;
            bridgeCount.Value = f.BridgeCount;
            bridgeLength.Value = f.BridgeLength;
            ChamferDepth.Value = f.ChamferDepth;
            ChamferAngle.Value = f.ChamferAngle;
            Diameter.Value = f.Diameter;
            Offset.Value = f.Offset;

            radioButton2.Checked = f.AtEnd;
            radioButton1.Checked = !f.AtEnd;
        }

        private void button2_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Every field is written back; bridgeCount is read through IntValue and the other edits
        /// through Value. Setting DialogResult closes the modal dialog.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            f.Username = Username.Text;
            f.Quality = qualityCombo1.SelectedQuality;
            f.Pos = Pos.Value;
            f.Angle = Angle.Value;
            f.Tilt = Tilt.Value;
            f.AtEnd = radioButton2.Checked;

            f.LeadinLength = leadLength.Value;
            f.BridgeCount = bridgeCount.IntValue;
            f.BridgeLength = bridgeLength.Value;
            f.ChamferDepth = ChamferDepth.Value;
            f.ChamferAngle = ChamferAngle.Value;
            f.Diameter = Diameter.Value;
            f.Offset = Offset.Value;

            DialogResult = DialogResult.OK;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Text and layout come from resources keyed by control name. The Shown handler is wired
        /// here; without it the controls keep their designer defaults.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CylindricalCutoffForm));
            button2 = new Button();
            button1 = new Button();
            Username = new TextBox();
            label1 = new Label();
            radioButton1 = new RadioButton();
            radioButton2 = new RadioButton();
            label2 = new Label();
            ChamferDepth = new UniEdit();
            ChamferAngle = new UniEdit();
            leadLength = new UniEdit();
            bridgeLength = new UniEdit();
            bridgeCount = new UniEdit();
            qualityCombo1 = new QualityCombo();
            Tilt = new UniEdit();
            Angle = new UniEdit();
            Pos = new UniEdit();
            Diameter = new UniEdit();
            Offset = new UniEdit();
            SuspendLayout();
            // 
            // button2
            // 
            button2.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(button2, "button2");
            button2.Name = "button2";
            button2.UseVisualStyleBackColor = true;
            button2.Click += button2_Click;
            // 
            // button1
            // 
            button1.DialogResult = DialogResult.OK;
            resources.ApplyResources(button1, "button1");
            button1.Name = "button1";
            button1.UseVisualStyleBackColor = true;
            button1.Click += button1_Click;
            // 
            // Username
            // 
            resources.ApplyResources(Username, "Username");
            Username.Name = "Username";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // radioButton1
            // 
            resources.ApplyResources(radioButton1, "radioButton1");
            radioButton1.Name = "radioButton1";
            radioButton1.UseVisualStyleBackColor = true;
            // 
            // radioButton2
            // 
            resources.ApplyResources(radioButton2, "radioButton2");
            radioButton2.Checked = true;
            radioButton2.Name = "radioButton2";
            radioButton2.TabStop = true;
            radioButton2.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // ChamferDepth
            // 
            ChamferDepth.DecimalPlaces = 2;
            ChamferDepth.EditUnit = UnitType.Millimeter;
            ChamferDepth.EditValue = 0d;
            resources.ApplyResources(ChamferDepth, "ChamferDepth");
            ChamferDepth.MaxValue = 0d;
            ChamferDepth.MinValue = 0d;
            ChamferDepth.Name = "ChamferDepth";
            ChamferDepth.TextBackColor = SystemColors.Window;
            ChamferDepth.USDecimalPlaces = 3;
            ChamferDepth.USEditUnit = UnitType.Inch;
            // 
            // ChamferAngle
            // 
            ChamferAngle.DecimalPlaces = 2;
            ChamferAngle.EditUnit = UnitType.DegreesCCW;
            ChamferAngle.EditValue = 0d;
            resources.ApplyResources(ChamferAngle, "ChamferAngle");
            ChamferAngle.MaxValue = 360d;
            ChamferAngle.MinValue = 0d;
            ChamferAngle.Name = "ChamferAngle";
            ChamferAngle.TextBackColor = SystemColors.Window;
            ChamferAngle.USDecimalPlaces = 2;
            ChamferAngle.ValueUnit = UnitType.RadiansCCW;
            // 
            // leadLength
            // 
            leadLength.DecimalPlaces = 2;
            leadLength.EditUnit = UnitType.Millimeter;
            leadLength.EditValue = 0d;
            resources.ApplyResources(leadLength, "leadLength");
            leadLength.MaxValue = 0d;
            leadLength.MinValue = 0d;
            leadLength.MinValueEnabled = true;
            leadLength.Name = "leadLength";
            leadLength.TextBackColor = SystemColors.Window;
            leadLength.USDecimalPlaces = 3;
            leadLength.USEditUnit = UnitType.Inch;
            // 
            // bridgeLength
            // 
            bridgeLength.DecimalPlaces = 2;
            bridgeLength.EditUnit = UnitType.Millimeter;
            bridgeLength.EditValue = 0d;
            resources.ApplyResources(bridgeLength, "bridgeLength");
            bridgeLength.MaxValue = 0d;
            bridgeLength.MinValue = 0.01;
            bridgeLength.MinValueEnabled = true;
            bridgeLength.Name = "bridgeLength";
            bridgeLength.TextBackColor = SystemColors.Window;
            bridgeLength.USDecimalPlaces = 3;
            bridgeLength.USEditUnit = UnitType.Inch;
            // 
            // bridgeCount
            // 
            bridgeCount.DecimalPlaces = 0;
            bridgeCount.EditValue = 0d;
            resources.ApplyResources(bridgeCount, "bridgeCount");
            bridgeCount.MaxValue = 0d;
            bridgeCount.MinValue = 0d;
            bridgeCount.MinValueEnabled = true;
            bridgeCount.Name = "bridgeCount";
            bridgeCount.TextBackColor = SystemColors.Window;
            bridgeCount.USDecimalPlaces = 0;
            // 
            // qualityCombo1
            // 
            resources.ApplyResources(qualityCombo1, "qualityCombo1");
            qualityCombo1.Name = "qualityCombo1";
            qualityCombo1.SelectedQuality = Quality.Medium;
            // 
            // Tilt
            // 
            Tilt.DecimalPlaces = 2;
            Tilt.EditUnit = UnitType.DegreesCCW;
            Tilt.EditValue = 0d;
            resources.ApplyResources(Tilt, "Tilt");
            Tilt.MaxValue = 360d;
            Tilt.MinValue = 0d;
            Tilt.Name = "Tilt";
            Tilt.TextBackColor = SystemColors.Window;
            Tilt.USDecimalPlaces = 2;
            Tilt.ValueUnit = UnitType.RadiansCCW;
            // 
            // Angle
            // 
            Angle.DecimalPlaces = 2;
            Angle.EditUnit = UnitType.DegreesCCW;
            Angle.EditValue = 0d;
            resources.ApplyResources(Angle, "Angle");
            Angle.MaxValue = 360d;
            Angle.MinValue = 0d;
            Angle.Name = "Angle";
            Angle.TextBackColor = SystemColors.Window;
            Angle.USDecimalPlaces = 2;
            Angle.ValueUnit = UnitType.RadiansCCW;
            // 
            // Pos
            // 
            Pos.DecimalPlaces = 2;
            Pos.EditUnit = UnitType.Millimeter;
            Pos.EditValue = 0d;
            resources.ApplyResources(Pos, "Pos");
            Pos.MaxValue = 0d;
            Pos.MinValue = 0.01;
            Pos.MinValueEnabled = true;
            Pos.Name = "Pos";
            Pos.TextBackColor = SystemColors.Window;
            Pos.USDecimalPlaces = 3;
            Pos.USEditUnit = UnitType.Inch;
            // 
            // Diameter
            // 
            Diameter.DecimalPlaces = 2;
            Diameter.EditUnit = UnitType.Millimeter;
            Diameter.EditValue = 0d;
            resources.ApplyResources(Diameter, "Diameter");
            Diameter.MaxValue = 0d;
            Diameter.MinValue = 0.01;
            Diameter.MinValueEnabled = true;
            Diameter.Name = "Diameter";
            Diameter.TextBackColor = SystemColors.Window;
            Diameter.USDecimalPlaces = 3;
            Diameter.USEditUnit = UnitType.Inch;
            // 
            // Offset
            // 
            Offset.DecimalPlaces = 2;
            Offset.EditUnit = UnitType.Millimeter;
            Offset.EditValue = 0d;
            resources.ApplyResources(Offset, "Offset");
            Offset.MaxValue = 0d;
            Offset.MinValue = 0.01;
            Offset.Name = "Offset";
            Offset.TextBackColor = SystemColors.Window;
            Offset.USDecimalPlaces = 3;
            Offset.USEditUnit = UnitType.Inch;
            // 
            // CylindricalCutoffForm
            // 
            AcceptButton = button1;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = button2;
            Controls.Add(Offset);
            Controls.Add(Diameter);
            Controls.Add(ChamferDepth);
            Controls.Add(ChamferAngle);
            Controls.Add(leadLength);
            Controls.Add(bridgeLength);
            Controls.Add(bridgeCount);
            Controls.Add(label2);
            Controls.Add(qualityCombo1);
            Controls.Add(radioButton2);
            Controls.Add(radioButton1);
            Controls.Add(Tilt);
            Controls.Add(label1);
            Controls.Add(button2);
            Controls.Add(button1);
            Controls.Add(Username);
            Controls.Add(Angle);
            Controls.Add(Pos);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "CylindricalCutoffForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            Shown += CutoffForm_Shown;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
