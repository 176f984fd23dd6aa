/*
 * A dialog where the user types a point as up to three comma-separated expressions, which are
 * solved and converted from the default linear units to millimetres. button1_Click turns the
 * result into a 3D point. One value is a distance from the base point toward the mouse point,
 * measured along the snap axis or within the sketch plane. Two or three values are coordinates,
 * optionally relative to the base point, and in plane coordinates when a sketch plane is given.
 * Invalid input sets DialogResult to None so the dialog stays open; Pos then gives the result.
 */
using devDept.Geometry;
using DALVEREX;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace Cam2d2.Bev5xV2
{
	public class PointInput : Form, DALVEREX.DORROTRA.IHelpIDOverride
	{
		Point3D basepoint;
		Point3D mousepoint;
		Point3D pt;
		Plane sketchplane;
		Segment3D axis;

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.TextBox PointEdit;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.CheckBox RelativePointCheck;

		/// <summary>
		/// Builds a new Point3D from pt's coordinates on each call.
		/// </summary>
		public Point3D Pos { get { return new Point3D(pt.X, pt.Y, pt.Z); } }
		public string HelpID => LTF.MachineCode_MachineTab_NonModelessForms_PointInput;
		public PointInput(Point3D mousepos, Point3D basepoint, string str, Plane sketchplane, Segment3D SnapAxis)
		{
			InitializeComponent();
			Translator.TranslateForm(this, true);

			// Without a base point relative input cannot work, so the check box is cleared and
			// disabled.
			if (basepoint == null)
			{
				RelativePointCheck.Checked = false;
				RelativePointCheck.Enabled = false;
			}
			this.sketchplane = sketchplane;
			this.basepoint = basepoint;
			this.mousepoint = mousepos;
			this.axis = SnapAxis;
			PointEdit.Text = str;
			PointEdit.Focus();
			// Puts the caret after the preset text.
			PointEdit.SelectionStart = str.Length;
		}

		void button1_Click(object sender, EventArgs e)
		{
			int n = ParsePoint(PointEdit.Text, out pt);
			if (n == 0)
			{
				pt = null;
				// None overrides the OK result that button1 carries, so the dialog stays open.
				DialogResult = DialogResult.None;
				return;
			}
			if (n == 1) // distance only
			{
				// Example: the base point projects onto the axis, the mouse point projects further
				// along it, and a typed 20 gives the point 20 from the base projection toward the
				// mouse projection.
				if (sketchplane == null && axis != null && basepoint != null)
				{
					var bpt = axis.PointAt(axis.Project(basepoint));
					var mpt = axis.PointAt(axis.Project(mousepoint));
					Vector3D dir = new Vector3D(bpt, mpt);
					dir.Length = pt.X;
					pt = bpt + dir;
				}
				else
				if (sketchplane == null || basepoint == null || mousepoint == null)
				{
					// With no direction to measure along, a single value is accepted only in
					// relative mode as an X offset from the base point; otherwise the input is
					// rejected.
					if (RelativePointCheck.Checked && basepoint != null)
					{
						Point3D offset = new Point3D(basepoint.X, basepoint.Y, basepoint.Z);
						if (sketchplane != null)
						{
							var ptprj = sketchplane.Project(basepoint);
							pt.X += ptprj.X;
							pt.Y += ptprj.Y;
						}
						else
							pt = new Point3D(pt.X + offset.X, pt.Y + offset.Y, pt.Z + offset.Z);
					}
					else
					{
						pt = null;
						DialogResult = DialogResult.None;
					}
				}
				else
				{
					// Both points are projected into 2D plane coordinates, and the vector between
					// them is scaled to the typed distance before the result is mapped back onto
					// the plane.
					var bpt = sketchplane.Project(basepoint);
					var mpt = sketchplane.Project(mousepoint);

					Vector2D dir = new Vector2D(bpt, mpt);
					dir.Length = pt.X;

					var point = bpt + dir;
					pt = sketchplane.PointAt(point);
				}
			}
			else
			{
				if (RelativePointCheck.Checked && basepoint != null)
				{
					Point3D offset = new Point3D(basepoint.X, basepoint.Y, basepoint.Z);

					// With a sketch plane the base point is added in plane coordinates, and only
					// to X and Y.
					if (sketchplane != null)
					{
						var ptprj = sketchplane.Project(basepoint);
						pt.X += ptprj.X;
						pt.Y += ptprj.Y;
					}
					else
						pt = new Point3D(pt.X + offset.X, pt.Y + offset.Y, pt.Z + offset.Z);
				}

				// X and Y are plane coordinates; with three values, the third moves the point
				// along the plane's unit Z axis.
				if (sketchplane != null)
				{
					var zval = pt.Z;
					var point = new Point3D(pt.X, pt.Y);
					pt = sketchplane.PointAt(point);
					if (n == 3) // z as well
					{
						Vector3D dir = ((Vector3D)sketchplane.AxisZ.Clone());
						dir.Normalize();
						pt += dir * zval;
					}
				}
			}


		}

		private void PointEdit_KeyDown(object sender, KeyEventArgs e)
		{
			// R toggles relative mode instead of being typed.
			ShortKey key = new ShortKey(Keys.R, false, false, false);
			if (key.MatchesKeyEvent(e))
			{
				RelativePointCheck.Checked ^= true;
				e.Handled = true;
				return;
			}
		}

		/// <summary>
		/// Characters below 32, such as backspace, always pass; others must appear in
		/// LTT.ValidPointChar, or in LTT.Comma when commas are allowed.
		/// </summary>
		bool IsValidKey(char c, bool allow_comma)
		{
			if (c < 32)
				return true;
			string validkey = LTT.ValidPointChar;
			if (allow_comma)
				validkey += LTT.Comma;

			return (validkey.IndexOf(c) >= 0);


		}

		private void PointEdit_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Space is swallowed and runs the OK logic.
			if (e.KeyChar == ' ')
			{
				e.Handled = true;
				button1_Click(sender, null);
			}
			if (!IsValidKey(e.KeyChar, true))
			{
				e.Handled = true;
				return;

			}


		}

		private void PointEdit_TextChanged(object sender, EventArgs e)
		{
			ParsePoint(PointEdit.Text, out _);
		}

		/// <summary>
		/// 0 if no valid coordinates were found
		/// 1 if only a valid X component was found
		/// 2 if valid X and Y components 
		/// 3 is all components
		/// </summary>
		/// <param name="str"></param>
		/// <param name="pt"></param>
		/// <returns></returns>
		int ParsePoint(string str, out Point3D pt)
		{
			pt = new Point3D();
			// Solve takes str by ref and the loop reads what remains, dropping one leading comma
			// between values, and any exception from Solve returns 0. Example "10,20": X is 10,
			// the remainder ",20" loses its comma, Y is 20, then the empty string breaks the loop
			// at i = 1, which returns 2.
			int i = 0;
			for (i = 0; i < 3; i++)
			{
				if (str.Length == 0)
					break;
				double val = 0;
				try
				{
					val = ExpressionSolver.Solve(ref str);
				}
				catch
				{
					return 0;
				}
				// Each value is converted from DefaultLinearUnits to millimetres.
				val = UnitConverter.Convert(val, UnitType.DefaultLinearUnits, UnitType.Millimeter);
				if (i == 0)
					pt.X = val;
				else if (i == 1)
					pt.Y = val;
				else
					pt.Z = val;


				if (str.Length == 0)
					break;
				if (str[0] == ',')
					str = str.Remove(0, 1);

			}
			// An empty string breaks before any value and still returns 1, with all coordinates 0.
			return i + 1;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PointInput));
			this.PointEdit = new System.Windows.Forms.TextBox();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.RelativePointCheck = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();

			resources.ApplyResources(this.PointEdit, "PointEdit");
			this.PointEdit.Name = "PointEdit";
			this.PointEdit.TextChanged += new System.EventHandler(this.PointEdit_TextChanged);
			this.PointEdit.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PointEdit_KeyDown);
			this.PointEdit.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.PointEdit_KeyPress);

			this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.button1, "button1");
			this.button1.Name = "button1";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);

			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.button2, "button2");
			this.button2.Name = "button2";
			this.button2.UseVisualStyleBackColor = true;

			resources.ApplyResources(this.RelativePointCheck, "RelativePointCheck");
			this.RelativePointCheck.Checked = true;
			this.RelativePointCheck.CheckState = System.Windows.Forms.CheckState.Checked;
			this.RelativePointCheck.Name = "RelativePointCheck";
			this.RelativePointCheck.UseVisualStyleBackColor = true;

			this.AcceptButton = this.button1;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.button2;
			this.Controls.Add(this.RelativePointCheck);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.PointEdit);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PointInput";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
