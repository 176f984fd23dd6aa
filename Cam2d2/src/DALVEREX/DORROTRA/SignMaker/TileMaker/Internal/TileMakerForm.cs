/*
 * Shows the fields of a TileMakerInput (tile width, tile height, joint size and pattern) and
 * writes the user's edits back into that same object. The constructor first copies the input's
 * values into the controls and only then attaches the write-back handlers. Text fields write back
 * once they pass validation, and the pattern combo writes back when its selection changes. The
 * input's PatternChanged event turns the width field on or off.
 */
namespace DALVEREX.DORROTRA.SignMaker.TileMaker.Internal
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;

    public class TileMakerForm : Form
    {
        /// <summary>
        /// Edits are written into this object while the dialog is still open, so values that were
        /// validated before Cancel stay in it.
        /// </summary>
        private readonly TileMakerInput input;

        /// <summary>
        /// Controls are filled before the Validated and SelectedIndexChanged handlers are attached,
        /// so these first assignments do not write back into input.
        /// </summary>
        public TileMakerForm(TileMakerInput input)
        {
            InitializeComponent();
            // This runs after InitializeComponent so that the controls it gets from the form
            // already exist.
            Translator.TranslateForm(this, true);
            this.input = input;

            edWidth.Value = input.TileWidth;
            edHeight.Value = input.TileHeight;
            edJoint.Value = input.JointSize;
            // The combo index is cast straight to and from Pattern, so the order of the combo
            // items must match the enum order.
            cbPattern.SelectedIndex = (int)input.TilePattern;
            // Width is disabled for hexagons because their shape comes from the height alone.
            input.PatternChanged += delegate (bool widthEnabled)
            {
                edWidth.Enabled = widthEnabled;
            };

            // Input changes only when a field loses focus after passing validation, not on every
            // keystroke.
            edWidth.Validated += delegate (object s, System.EventArgs e)
            {
                input.TileWidth = edWidth.Value;
            };
            edHeight.Validated += delegate (object s, System.EventArgs e)
            {
                input.TileHeight = edHeight.Value;
            };
            edJoint.Validated += delegate (object s, System.EventArgs e)
            {
                input.JointSize = edJoint.Value;
            };
            cbPattern.SelectedIndexChanged += delegate (object s, System.EventArgs e)
            {
                // The cast turns the combo's item position into a Pattern, so the item order
                // decides which pattern is stored.
                input.TilePattern = (TileMakerInput.Pattern)cbPattern.SelectedIndex;
            };
        }

        /// <summary>
        /// OK sets DialogResult explicitly, while Cancel relies on the DialogResult set on the
        /// button itself.
        /// </summary>
        private void btnOK_Click(object sender, System.EventArgs e)
        {
            // ShowDialog then returns OK to the caller.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TileMakerForm));
            this.edHeight = new DALVEREX.DORROTRA.UniEdit();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.edWidth = new DALVEREX.DORROTRA.UniEdit();
            this.cbPattern = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.edJoint = new DALVEREX.DORROTRA.UniEdit();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // edHeight
            // 
            this.edHeight.DefaultColor = System.Drawing.Color.Blue;
            this.edHeight.EditUnit = UnitType.DefaultLinearUnits;
            this.edHeight.EditValue = 0D;
            resources.ApplyResources(this.edHeight, "edHeight");
            this.edHeight.MinValue = 0D;
            this.edHeight.MinValueEnabled = true;
            this.edHeight.Name = "edHeight";
            this.edHeight.TextBackColor = System.Drawing.SystemColors.Window;
            this.edHeight.ValueUnit = UnitType.Millimeter;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.edWidth);
            this.groupBox1.Controls.Add(this.edHeight);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // edWidth
            // 
            this.edWidth.DefaultColor = System.Drawing.Color.Blue;
            this.edWidth.EditUnit = UnitType.DefaultLinearUnits;
            this.edWidth.EditValue = 0D;
            resources.ApplyResources(this.edWidth, "edWidth");
            this.edWidth.MinValue = 0D;
            this.edWidth.MinValueEnabled = true;
            this.edWidth.Name = "edWidth";
            this.edWidth.TextBackColor = System.Drawing.SystemColors.Window;
            this.edWidth.ValueUnit = UnitType.Millimeter;
            // 
            // cbPattern
            // 
            resources.ApplyResources(this.cbPattern, "cbPattern");
            this.cbPattern.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbPattern.FormattingEnabled = true;
            this.cbPattern.Items.AddRange(new object[] {
            resources.GetString("cbPattern.Items"),
            resources.GetString("cbPattern.Items1"),
            resources.GetString("cbPattern.Items2"),
            resources.GetString("cbPattern.Items3")});
            this.cbPattern.Name = "cbPattern";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // edJoint
            // 
            resources.ApplyResources(this.edJoint, "edJoint");
            this.edJoint.DefaultColor = System.Drawing.Color.Blue;
            this.edJoint.EditUnit = UnitType.DefaultLinearUnits;
            this.edJoint.EditValue = 0D;
            this.edJoint.MinValue = 0D;
            this.edJoint.MinValueEnabled = true;
            this.edJoint.Name = "edJoint";
            this.edJoint.TextBackColor = System.Drawing.SystemColors.Window;
            this.edJoint.ValueUnit = UnitType.Millimeter;
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // TileMakerForm
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.edJoint);
            this.Controls.Add(this.cbPattern);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TileMakerForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// InitializeComponent never creates this container, so it stays null and Dispose skips the
        /// components.Dispose branch.
        /// </summary>
        private IContainer components = null;
        private UniEdit edHeight;
        private System.Windows.Forms.GroupBox groupBox1;
        private UniEdit edWidth;
        private System.Windows.Forms.ComboBox cbPattern;
        private System.Windows.Forms.Label label1;
        private UniEdit edJoint;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
