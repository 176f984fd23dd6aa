/*
 * Dialog that edits a copy of a SimTool's name and eight dimensions A to H through unit-aware edit
 * boxes. The constructor copies the given tool into the tool field and fills the boxes from it,
 * and the OK button writes the box values back into that copy, so the caller's object is never
 * changed. Cancel closes without writing, and button3 sets tool to null and closes with OK.
 */
using System;
using System.Windows.Forms;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using DALVEREX.DORROTRA;


namespace Cam2d2.Bev5xV2
{
    public class SimToolForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        UniEdit A;
        UniEdit B;
        UniEdit C;
        UniEdit D;
        UniEdit E;
        UniEdit F;
        UniEdit G;
        UniEdit H;
        public SimTool tool;
        private System.Windows.Forms.TextBox TName;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button button3;

        public SimToolForm(SimTool tool)
        {
            InitializeComponent();
            // Copied so edits reach the caller only through this field.
            this.tool = new SimTool(tool);
            TName.Text = tool.Name;
            A.Value = tool.A;
            B.Value = tool.B;
            C.Value = tool.C;
            D.Value = tool.D;
            E.Value = tool.E;
            F.Value = tool.F;
            G.Value = tool.G;
            H.Value = tool.H;
        }

        /// <summary>
        /// Button1's DialogResult is OK, so the dialog closes with OK after this handler copies the
        /// values.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
			tool.Name = TName.Text;
			tool.A=A.Value;
			tool.B=B.Value;
			tool.C=C.Value;
			tool.D=D.Value;
			tool.E=E.Value;
			tool.F=F.Value;
			tool.G=G.Value;
			tool.H=H.Value;
        }

        private void button3_Click(object sender, EventArgs e)
        {
            // The dialog still returns OK, so a caller reading tool after OK must handle null.
            tool = null;
            this.DialogResult = DialogResult.OK;
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SimToolForm));
            this.TName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.H = new DALVEREX.DORROTRA.UniEdit();
            this.G = new DALVEREX.DORROTRA.UniEdit();
            this.F = new DALVEREX.DORROTRA.UniEdit();
            this.E = new DALVEREX.DORROTRA.UniEdit();
            this.D = new DALVEREX.DORROTRA.UniEdit();
            this.C = new DALVEREX.DORROTRA.UniEdit();
            this.B = new DALVEREX.DORROTRA.UniEdit();
            this.A = new DALVEREX.DORROTRA.UniEdit();
            this.button3 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // TName
            // 
            resources.ApplyResources(this.TName, "TName");
            this.TName.Name = "TName";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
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
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // H
            // 
            this.H.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.H.EditValue = 25D;
            this.H.FixedDecimals = true;
            resources.ApplyResources(this.H, "H");
            this.H.MinValue = 0D;
            this.H.Name = "H";
            this.H.TextBackColor = System.Drawing.SystemColors.Window;
            this.H.USDecimalPlaces = 3;
            this.H.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.H.Value = 25D;
            this.H.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            // 
            // G
            // 
            this.G.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.G.EditValue = 13D;
            this.G.FixedDecimals = true;
            resources.ApplyResources(this.G, "G");
            this.G.MinValue = 0D;
            this.G.Name = "G";
            this.G.TextBackColor = System.Drawing.SystemColors.Window;
            this.G.USDecimalPlaces = 3;
            this.G.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.G.Value = 13D;
            this.G.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            // 
            // F
            // 
            this.F.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.F.EditValue = 40D;
            this.F.FixedDecimals = true;
            resources.ApplyResources(this.F, "F");
            this.F.MinValue = 0D;
            this.F.Name = "F";
            this.F.TextBackColor = System.Drawing.SystemColors.Window;
            this.F.USDecimalPlaces = 3;
            this.F.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.F.Value = 40D;
            this.F.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            // 
            // E
            // 
            this.E.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.E.EditValue = 12D;
            this.E.FixedDecimals = true;
            resources.ApplyResources(this.E, "E");
            this.E.MinValue = 0D;
            this.E.Name = "E";
            this.E.TextBackColor = System.Drawing.SystemColors.Window;
            this.E.USDecimalPlaces = 3;
            this.E.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.E.Value = 12D;
            this.E.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            // 
            // D
            // 
            this.D.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.D.EditValue = 3D;
            this.D.FixedDecimals = true;
            resources.ApplyResources(this.D, "D");
            this.D.MinValue = 0D;
            this.D.Name = "D";
            this.D.TextBackColor = System.Drawing.SystemColors.Window;
            this.D.USDecimalPlaces = 3;
            this.D.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.D.Value = 3D;
            this.D.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            // 
            // C
            // 
            this.C.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.C.EditValue = 32D;
            this.C.FixedDecimals = true;
            resources.ApplyResources(this.C, "C");
            this.C.MinValue = 0D;
            this.C.Name = "C";
            this.C.TextBackColor = System.Drawing.SystemColors.Window;
            this.C.USDecimalPlaces = 3;
            this.C.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.C.Value = 32D;
            this.C.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            // 
            // B
            // 
            this.B.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.B.EditValue = 12D;
            this.B.FixedDecimals = true;
            resources.ApplyResources(this.B, "B");
            this.B.MinValue = 0D;
            this.B.MinValueEnabled = true;
            this.B.Name = "B";
            this.B.TextBackColor = System.Drawing.SystemColors.Window;
            this.B.USDecimalPlaces = 3;
            this.B.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.B.Value = 12D;
            this.B.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            // 
            // A
            // 
            this.A.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.A.EditValue = 3D;
            this.A.FixedDecimals = true;
            resources.ApplyResources(this.A, "A");
            this.A.MinValue = 0D;
            this.A.MinValueEnabled = true;
            this.A.Name = "A";
            this.A.TextBackColor = System.Drawing.SystemColors.Window;
            this.A.USDecimalPlaces = 3;
            this.A.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.A.Value = 3D;
            this.A.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            // 
            // button3
            // 
            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // SimToolForm
            // 
            this.AcceptButton = this.button1;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.Controls.Add(this.button3);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.TName);
            this.Controls.Add(this.H);
            this.Controls.Add(this.G);
            this.Controls.Add(this.F);
            this.Controls.Add(this.E);
            this.Controls.Add(this.D);
            this.Controls.Add(this.C);
            this.Controls.Add(this.B);
            this.Controls.Add(this.A);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SimToolForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
