/*
 * Two modal dialogs that read their settings from DALVEREX.DORROTRA.UserConfig and write them
 * back. The tile dialog fills its editors from the TileFixtureSettings section when it is shown.
 * Only when OK is pressed does it save them back and copy them into public fields for the caller.
 * The tip-up dialog loads its limits in the constructor from a section whose key includes the Name
 * returned by CamAPI.GetMatMac. It records in Action which button closed it, and it saves the
 * editor values whenever it closes. Callers read the public fields and properties after ShowDialog
 * returns.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using System.Windows.Forms;

namespace Cam2d2
{
    public class TileFixtureForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// These fields are filled only by button1_Click, so after Cancel they keep their default
        /// value of zero.
        /// </summary>
        public int rows, cols;
        public double deltax, deltay;
        public double stopx, stopy;

        public TileFixtureForm()
        {
            InitializeComponent();

            DALVEREX.DORROTRA.Translator.TranslateForm(this, true);
        }

        private void TileFixtureForm_Shown(object sender, EventArgs e)
        {
            // Stored values override the designer values. When a key is missing the defaults 3, 3,
            // 1.0, 1.0, 0.0 and 0.0 apply, so the 300 set on DeltaX in InitializeComponent is
            // replaced by 1.0 the first time the dialog is shown.
            using (DALVEREX.DORROTRA.UserConfig config = new DALVEREX.DORROTRA.UserConfig(Cam2d2.Resource1.TileFixtureSettings, false, false))
            {
                Rows.Value = config.Int(Resource1.TileFixtureRows, 3);
                Columns.Value = config.Int(Resource1.TileFixtureCols, 3);
                DeltaX.Value = config.Real(Resource1.TileFixtureDeltaX, 1.0);
                DeltaY.Value = config.Real(Resource1.TileFixtureDeltaY, 1.0);
                StopX.Value = config.Real(Resource1.TileFixtureStopX, 0.0);
                StopY.Value = config.Real(Resource1.TileFixtureStopY, 0.0);
            }
        }

        /// <summary>
        /// button1 carries DialogResult.OK, so the form closes after this handler has saved the
        /// settings and copied the values.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            using (DALVEREX.DORROTRA.UserConfig config = new DALVEREX.DORROTRA.UserConfig(Cam2d2.Resource1.TileFixtureSettings, false, false))
            {
                // Rows and Columns are saved as integers through IntValue, while the four lengths
                // are saved as the editors' real Value.
                config[Resource1.TileFixtureRows] = Rows.IntValue;
                config[Resource1.TileFixtureCols] = Columns.IntValue;
                config[Resource1.TileFixtureDeltaX] = DeltaX.Value;
                config[Resource1.TileFixtureDeltaY] = DeltaY.Value;
                config[Resource1.TileFixtureStopX] = StopX.Value;
                config[Resource1.TileFixtureStopY] = StopY.Value;
            }

            // The caller reads these plain public fields rather than the private editors.
            rows = Rows.IntValue;
            cols = Columns.IntValue;
            deltax = DeltaX.Value;
            deltay = DeltaY.Value;
            stopx = StopX.Value;
            stopy = StopY.Value;
        }

        #region Designer functions

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }


        private DALVEREX.DORROTRA.UniEdit Rows;
        private DALVEREX.DORROTRA.UniEdit Columns;
        private DALVEREX.DORROTRA.UniEdit DeltaY;
        private DALVEREX.DORROTRA.UniEdit DeltaX;
        private DALVEREX.DORROTRA.UniEdit StopX;
        private DALVEREX.DORROTRA.UniEdit StopY;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TileFixtureForm));
            this.Rows = new DALVEREX.DORROTRA.UniEdit();
            this.Columns = new DALVEREX.DORROTRA.UniEdit();
            this.DeltaY = new DALVEREX.DORROTRA.UniEdit();
            this.DeltaX = new DALVEREX.DORROTRA.UniEdit();
            this.StopX = new DALVEREX.DORROTRA.UniEdit();
            this.StopY = new DALVEREX.DORROTRA.UniEdit();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // Rows
            // 
            this.Rows.DecimalPlaces = 0;
            this.Rows.EditValue = 3.0D;
            resources.ApplyResources(this.Rows, "Rows");
            this.Rows.MinValue = 1.0D;
            this.Rows.MinValueEnabled = true;
            this.Rows.Name = "Rows";
            this.Rows.TextBackColor = System.Drawing.SystemColors.Window;
            this.Rows.USDecimalPlaces = 0;
            this.Rows.Value = 3.0D;
            // 
            // Columns
            // 
            this.Columns.DecimalPlaces = 0;
            this.Columns.EditValue = 3.0D;
            resources.ApplyResources(this.Columns, "Columns");
            this.Columns.MinValue = 1.0D;
            this.Columns.MinValueEnabled = true;
            this.Columns.Name = "Columns";
            this.Columns.TextBackColor = System.Drawing.SystemColors.Window;
            this.Columns.USDecimalPlaces = 0;
            this.Columns.Value = 3.0D;
            // 
            // DeltaY
            // 
            this.DeltaY.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.DeltaY.EditValue = 300.0D;
            resources.ApplyResources(this.DeltaY, "DeltaY");
            this.DeltaY.MinValue = 0.0D;
            this.DeltaY.MinValueEnabled = true;
            this.DeltaY.Name = "DeltaY";
            this.DeltaY.TextBackColor = System.Drawing.SystemColors.Window;
            this.DeltaY.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.DeltaY.Value = 300.0D;
            this.DeltaY.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            // 
            // DeltaX
            // 
            this.DeltaX.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.DeltaX.EditValue = 300.0D;
            resources.ApplyResources(this.DeltaX, "DeltaX");
            this.DeltaX.MinValue = 0.0D;
            this.DeltaX.MinValueEnabled = true;
            this.DeltaX.Name = "DeltaX";
            this.DeltaX.TextBackColor = System.Drawing.SystemColors.Window;
            this.DeltaX.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.DeltaX.Value = 300.0D;
            this.DeltaX.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            // 
            // StopX
            // 
            this.StopX.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.StopX.EditValue = 0.0D;
            resources.ApplyResources(this.StopX, "StopX");
            this.StopX.MinValue = 0.0D;
            this.StopX.Name = "StopX";
            this.StopX.TextBackColor = System.Drawing.SystemColors.Window;
            this.StopX.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.StopX.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            // 
            // StopY
            // 
            this.StopY.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.StopY.EditValue = 0.0D;
            resources.ApplyResources(this.StopY, "StopY");
            this.StopY.MinValue = 0.0D;
            this.StopY.Name = "StopY";
            this.StopY.TextBackColor = System.Drawing.SystemColors.Window;
            this.StopY.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.StopY.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // TileFixtureForm
            // 
            this.AcceptButton = this.button1;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.StopY);
            this.Controls.Add(this.StopX);
            this.Controls.Add(this.DeltaX);
            this.Controls.Add(this.DeltaY);
            this.Controls.Add(this.Columns);
            this.Controls.Add(this.Rows);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TileFixtureForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Shown += new System.EventHandler(this.TileFixtureForm_Shown);
            this.ResumeLayout(false);

        }

        #endregion
    }

    public class TipupAvoidanceForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// This is reset to None on Load and set by each button handler. FindCollisions and
        /// BoxRapids also close with DialogResult.OK, so callers must check Action and not only the
        /// dialog result.
        /// </summary>
        internal TipupAvoidanceAction Action;

        /// <summary>
        /// This is set only when button2 is pressed, and it holds the index selected in comboBox1
        /// at that moment.
        /// </summary>
        public int boxdir;

        #region Designer functions

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private System.Windows.Forms.Button OkBtn;
        private System.Windows.Forms.Button CancelBtn;
        private System.Windows.Forms.GroupBox groupBox1;
        private DALVEREX.DORROTRA.UniEdit uniEdit1;
        private DALVEREX.DORROTRA.UniEdit uniEdit2;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.ComboBox comboBox1;
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TipupAvoidanceForm));
            this.OkBtn = new System.Windows.Forms.Button();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.uniEdit2 = new DALVEREX.DORROTRA.UniEdit();
            this.uniEdit1 = new DALVEREX.DORROTRA.UniEdit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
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
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.comboBox1);
            this.groupBox1.Controls.Add(this.button2);
            this.groupBox1.Controls.Add(this.button1);
            this.groupBox1.Controls.Add(this.uniEdit2);
            this.groupBox1.Controls.Add(this.uniEdit1);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // comboBox1
            // 
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Items.AddRange(new object[] {
            resources.GetString("comboBox1.Items"),
            resources.GetString("comboBox1.Items1")});
            resources.ApplyResources(this.comboBox1, "comboBox1");
            this.comboBox1.Name = "comboBox1";
            // 
            // button2
            // 
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // uniEdit2
            // 
            this.uniEdit2.DecimalMode = DALVEREX.DORROTRA.DecimalMode.LinearUnits;
            this.uniEdit2.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.uniEdit2.EditValue = 100D;
            this.uniEdit2.FixedDecimals = true;
            resources.ApplyResources(this.uniEdit2, "uniEdit2");
            this.uniEdit2.Name = "uniEdit2";
            this.uniEdit2.TextBackColor = System.Drawing.SystemColors.Window;
            this.uniEdit2.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.uniEdit2.Value = 100D;
            this.uniEdit2.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            // 
            // uniEdit1
            // 
            this.uniEdit1.DecimalMode = DALVEREX.DORROTRA.DecimalMode.LinearUnits;
            this.uniEdit1.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.uniEdit1.EditValue = 100D;
            this.uniEdit1.FixedDecimals = true;
            resources.ApplyResources(this.uniEdit1, "uniEdit1");
            this.uniEdit1.Name = "uniEdit1";
            this.uniEdit1.TextBackColor = System.Drawing.SystemColors.Window;
            this.uniEdit1.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.uniEdit1.Value = 100D;
            this.uniEdit1.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            // 
            // TipupAvoidanceForm
            // 
            this.AcceptButton = this.OkBtn;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CancelBtn;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.OkBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TipupAvoidanceForm";
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.TipupAvoidanceForm_FormClosed);
            this.Load += new System.EventHandler(this.TipupAvoidanceForm_Load);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        public TipupAvoidanceForm()
        {
            InitializeComponent();

            DALVEREX.DORROTRA.Translator.TranslateForm(this, true);

            // Settings are kept per name: the section key is TipupAvoidanceSettings followed by
            // the Name of the second out value.
            CamAPI.GetMatMac(out var mat, out var m);
            using (var cfg = new DALVEREX.DORROTRA.UserConfig(Cam2d2.Resource1.TipupAvoidanceSettings + m.Name, false, false))
            {
                this.uniEdit1.Value = cfg.Real(Cam2d2.Resource1.TipupAvoidanceMinTipupWidth, 100.0);
                this.uniEdit2.Value = cfg.Real(Cam2d2.Resource1.TipupAvoidanceMinTipupHeight, 100.0);
                // The stored value must be 0 or 1, the indexes of the two items that
                // InitializeComponent adds to comboBox1.
                this.comboBox1.SelectedIndex = cfg.Int(Cam2d2.Resource1.TipupAvoidanceBoxDir, 0);
            }
        }

        public double MinTipupWidth
        {
            get { return this.uniEdit1.Value; }
        }

        public double MinTipupHeight
        {
            get { return this.uniEdit2.Value; }
        }

        /// <summary>
        /// OkBtn has no DialogResult in the designer, so setting it here is what closes the form.
        /// </summary>
        private void OkBtn_Click(object sender, EventArgs e)
        {
            Action = TipupAvoidanceAction.OK;
            DialogResult = DialogResult.OK;
        }

        private void CancelBtn_Click(object sender, EventArgs e)
        {
            Action = TipupAvoidanceAction.Cancel;
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// This closes with DialogResult.OK like the OK button, so Action is the only thing that
        /// tells the two apart.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            Action = TipupAvoidanceAction.FindCollisions;
            DialogResult = DialogResult.OK;
        }

        private void TipupAvoidanceForm_Load(object sender, EventArgs e)
        {
            Action = TipupAvoidanceAction.None;
        }

        private void button2_Click(object sender, EventArgs e)
        {
            this.Action = TipupAvoidanceAction.BoxRapids;
            boxdir = comboBox1.SelectedIndex;
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// This runs however the form closes, Cancel included, so edited values are saved even when
        /// the action is cancelled. It uses GetMatMacOrDefault where the constructor uses
        /// GetMatMac, and in both the section key ends with the returned Name.
        /// </summary>
        private void TipupAvoidanceForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            CamAPI.GetMatMacOrDefault(out var tlist, out var m);
            using (var cfg = new DALVEREX.DORROTRA.UserConfig(Cam2d2.Resource1.TipupAvoidanceSettings + m.Name, false, false))
            {
                cfg[Cam2d2.Resource1.TipupAvoidanceMinTipupWidth] = this.uniEdit1.Value;
                cfg[Cam2d2.Resource1.TipupAvoidanceMinTipupHeight] = this.uniEdit2.Value;
                cfg[Cam2d2.Resource1.TipupAvoidanceBoxDir] = this.comboBox1.SelectedIndex;
            }
        }

        /// <summary>
        /// Stores the geometry that is used when checking for rapid collisions, and computes
        /// the extents of the geometry for a quick check.
        /// </summary>
        internal class BoxRapidData
        {
            internal BoxRapidData(Extents2d ext, Region2d geometry)
            {
                extents = ext;
                this.geometry = geometry;
            }

            internal Extents2d extents;

            internal Region2d geometry;
        }
    }
}
