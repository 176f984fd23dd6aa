/*
 * A modal dialog for editing seven machine values: X, Y and Z as lengths and A to D as
 * counter-clockwise angles. Apply builds the form from the caller's values, shows it, and copies
 * the edited values back through its ref parameters only when the dialog ends with OK. The Apply
 * button copies the controls into the public fields as it closes the dialog, so Cancel leaves the
 * fields as the constructor set them. A hidden debug button runs a head-rotation check on the B
 * value.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace Cam2d2.Sim3d2
{
	public class Sim3dManualInputForm : Form
	{
		private System.ComponentModel.IContainer components;

		private UniEdit X;
		private UniEdit Y;
		private UniEdit Z;
		private UniEdit A;
		private UniEdit B;
		private UniEdit C;
		private UniEdit D;
		private Button button1;
		private Button button2;
		private Button button3;

		/// <summary>
		/// The dialog's result values, first set from the constructor arguments and replaced only
		/// in button1_Click.
		/// </summary>
		public double x, y, z, a, b, c, d;

		#region Windows Form Designer generated code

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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.X = new DALVEREX.DORROTRA.UniEdit();
            this.Y = new DALVEREX.DORROTRA.UniEdit();
            this.Z = new DALVEREX.DORROTRA.UniEdit();
            this.A = new DALVEREX.DORROTRA.UniEdit();
            this.B = new DALVEREX.DORROTRA.UniEdit();
            this.C = new DALVEREX.DORROTRA.UniEdit();
            this.D = new DALVEREX.DORROTRA.UniEdit();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // X
            // 
            this.X.DefaultColor = System.Drawing.Color.Blue;
            this.X.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.X.EditValue = 0;
            this.X.Location = new System.Drawing.Point(13, 13);
            this.X.Name = "X";
            this.X.Size = new System.Drawing.Size(95, 36);
            this.X.SymbolText = "X";
            this.X.TabIndex = 0;
            this.X.TextBackColor = System.Drawing.SystemColors.Window;
            this.X.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.X.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // Y
            // 
            this.Y.DefaultColor = System.Drawing.Color.Blue;
            this.Y.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.Y.EditValue = 0;
            this.Y.Location = new System.Drawing.Point(13, 55);
            this.Y.Name = "Y";
            this.Y.Size = new System.Drawing.Size(95, 36);
            this.Y.SymbolText = "Y";
            this.Y.TabIndex = 1;
            this.Y.TextBackColor = System.Drawing.SystemColors.Window;
            this.Y.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.Y.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // Z
            // 
            this.Z.DefaultColor = System.Drawing.Color.Blue;
            this.Z.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.Z.EditValue = 0;
            this.Z.Location = new System.Drawing.Point(13, 97);
            this.Z.Name = "Z";
            this.Z.Size = new System.Drawing.Size(95, 36);
            this.Z.SymbolText = "Z";
            this.Z.TabIndex = 2;
            this.Z.TextBackColor = System.Drawing.SystemColors.Window;
            this.Z.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.Z.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // A
            // 
            this.A.DefaultColor = System.Drawing.Color.Blue;
            this.A.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            this.A.EditValue = 0;
            this.A.Location = new System.Drawing.Point(114, 13);
            this.A.Name = "A";
            this.A.Size = new System.Drawing.Size(95, 36);
            this.A.SymbolText = "A";
            this.A.TabIndex = 3;
            this.A.TextBackColor = System.Drawing.SystemColors.Window;
            this.A.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.A.USDecimalPlaces = 3;
            // 
            // B
            // 
            this.B.DefaultColor = System.Drawing.Color.Blue;
            this.B.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            this.B.EditValue = 0;
            this.B.Location = new System.Drawing.Point(114, 55);
            this.B.Name = "B";
            this.B.Size = new System.Drawing.Size(95, 36);
            this.B.SymbolText = "B";
            this.B.TabIndex = 4;
            this.B.TextBackColor = System.Drawing.SystemColors.Window;
            this.B.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.B.USDecimalPlaces = 3;
            // 
            // C
            // 
            this.C.DefaultColor = System.Drawing.Color.Blue;
            this.C.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            this.C.EditValue = 0;
            this.C.Location = new System.Drawing.Point(114, 97);
            this.C.Name = "C";
            this.C.Size = new System.Drawing.Size(95, 36);
            this.C.SymbolText = "C";
            this.C.TabIndex = 5;
            this.C.TextBackColor = System.Drawing.SystemColors.Window;
            this.C.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.C.USDecimalPlaces = 3;
            // 
            // D
            // 
            this.D.DefaultColor = System.Drawing.Color.Blue;
            this.D.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            this.D.EditValue = 0;
            this.D.Location = new System.Drawing.Point(215, 13);
            this.D.Name = "D";
            this.D.Size = new System.Drawing.Size(95, 36);
            this.D.SymbolText = "D";
            this.D.TabIndex = 6;
            this.D.TextBackColor = System.Drawing.SystemColors.Window;
            this.D.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.D.USDecimalPlaces = 3;
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.Location = new System.Drawing.Point(82, 144);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 7;
            this.button1.Text = "Apply";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Location = new System.Drawing.Point(163, 144);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 8;
            this.button2.Text = "Cancel";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(233, 68);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(75, 23);
            this.button3.TabIndex = 9;
            this.button3.Text = "AHEAD";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Visible = false;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // Sim3dManualInputForm
            // 
            this.AcceptButton = this.button1;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.ClientSize = new System.Drawing.Size(320, 179);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.D);
            this.Controls.Add(this.C);
            this.Controls.Add(this.B);
            this.Controls.Add(this.A);
            this.Controls.Add(this.Z);
            this.Controls.Add(this.Y);
            this.Controls.Add(this.X);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Sim3dManualInputForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Simulation Manual Input";
            this.ResumeLayout(false);

		}
		#endregion

        #endregion
        #region debug
        /// <summary>
        /// The button is created invisible, so this runs only if it is shown; B is treated as
        /// degrees here and the returned error is discarded.
        /// </summary>
        void button3_Click(object sender, EventArgs e)
        {
            AHEAD_TEST(this.B.Value * Constants.DEGS2RADS);
        }
        /// <summary>
        /// Takes b in radians and measures how far half the differential angle between the first
        /// and third solver C values is from π/2; when the half angle is 1.5 rad the result is
        /// about 0.0708, and -1 means no head definition or no solver solution.
        /// </summary>
        public double AHEAD_TEST(double b)
        {
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            HeadDefinition hd = mac.HeadDef;
            // HACK: since we do not have a way to pass in head at current
            // position to calcualtion, we look at the head position
            // and make sure it is at default position (0 degrees)
            // NOTE: this might have side effect if the
            // default head position is not zero
            double DBG_PositionDegrees = 0.0;
            if (hd == null)
            {
                // Without a stored head definition, head positions 1, 2 and 3 become 90, 180 and
                // 270 degrees of rotation about Z; any other position leaves 0.
                hd = mac.GetHeadDefinition();
                int pos = mac.HeadPos;
                if (pos == 1)
                {
                    DBG_PositionDegrees = 90.0;
                }
                else if (pos == 2)
                {
                    DBG_PositionDegrees = 180.0;
                }
                else if (pos == 3)
                {
                    DBG_PositionDegrees = 270.0;
                }
            }
            if (hd == null)
            {
                return -1;
            }
            // The major angle is fixed at 0 and b is converted back to degrees for GetToolVector,
            // then the vector is turned about Z by the head position offset.
            Vector3d toolVector = hd.GetToolVector(0.0, b * Calc.RadToDeg);
            toolVector.Normalize();
            toolVector.RotateZ(DBG_PositionDegrees * Constants.DEGS2RADS);
            double[] cValues;
            if (!BevelToolSolver2.CalcVectorRotation(
                hd.MajorAxis.Direction, hd.MinorAxis1.Direction,
                toolVector, out cValues))
            {
                return -1;
            }
            double rotation = 0.5 * Calc.DifferentialAngle(cValues[0], cValues[2]);
            const double G87 = Constants.HALF_PI;
            double error = Math.Abs(G87 - Math.Abs(rotation));
            return error;
        }
        #endregion
        /// <summary>
        /// Runs as the OK button closes the dialog, so Apply reads the edited values from the
        /// fields afterwards.
        /// </summary>
        private void button1_Click(object sender, System.EventArgs e)
        {
            this.x = X.Value;
            this.y = Y.Value;
            this.z = Z.Value;
            this.a = A.Value;
            this.b = B.Value;
            this.c = C.Value;
            this.d = D.Value;
        }

        public Sim3dManualInputForm(double x, double y, double z, double a, double b, double c, double d)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            Translator.TranslateForm(this, true);

            this.x = x;
            this.y = y;
            this.z = z;
            this.a = a;
            this.b = b;
            this.c = c;
            this.d = d;

            // The controls start from the incoming values, so the user edits from the current
            // state.
            this.X.Value = x;
            this.Y.Value = y;
            this.Z.Value = z;
            this.A.Value = a;
            this.B.Value = b;
            this.C.Value = c;
            this.D.Value = d;
        }

        /// <summary>
        /// On Cancel or any result other than OK, the ref arguments keep their values and false is
        /// returned; the using block disposes the form either way.
        /// </summary>
        public static bool Apply(ref double x, ref double y, ref double z, ref double a, ref double b, ref double c, ref double d)
        {
            using (Sim3dManualInputForm form = new Sim3dManualInputForm(x, y, z, a, b, c, d))
            {
                if (form.ShowDialog() == DialogResult.OK)
                {
                    x = form.x;
                    y = form.y;
                    z = form.z;
                    a = form.a;
                    b = form.b;
                    c = form.c;
                    d = form.d;
                    return true;
                }
            }
            return false;
        }
    }
}
