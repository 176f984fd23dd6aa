/*
 * A non-modal form that copies the selected entities around an axis and along it. The constructor
 * and SetSelected highlight the source entities, and button1 lets the user pick a new axis while
 * the form is hidden. OkBtn_Click builds a grid of axial rows, each shifted along the axis, by
 * angular copies. It clones every entity for each cell except the original one, adds the clones to
 * the viewport and closes the form.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using DALVEREX;
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Entity = devDept.Eyeshot.Entities.Entity;

namespace Cam2d2.Bev5xV2
{
	public class PolarArrayForm : NonModalForm, DALVEREX.DORROTRA.IHelpIDOverride
	{
		public Line Axis;
		public bool Reversed;
		List<Entity> ents;

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button button1;
		public DALVEREX.DORROTRA.UniEdit Angle;
		public DALVEREX.DORROTRA.UniEdit Copies;
		private System.Windows.Forms.Button OkBtn;
		private System.Windows.Forms.Button CancelBtn;
		private System.Windows.Forms.CheckBox checkBox2;
		public DALVEREX.DORROTRA.UniEdit AxialCopies;
		public DALVEREX.DORROTRA.UniEdit AxialDistance;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;

		public string HelpID => DALVEREX.DORROTRA.LTF.MachineCode_MachineTab_NonModelessForms_PolarArrayForm;
		public PolarArrayForm(List<Entity> ents, Line axis)
		{
			InitializeComponent();
			DALVEREX.DORROTRA.Translator.TranslateForm(this, true);
			this.ents = ents;
			this.Axis = axis;
			SetSelected();


		}

		/// <summary>
		/// Clears the viewport selection and selects only the source entities.
		/// </summary>
		void SetSelected()
		{
			BevAPI.Viewport.Entities.ClearSelection();
			foreach (var ent in ents)
				ent.Selected = true;
			BevAPI.Viewport.Invalidate();
		}

		private void button1_Click(object sender, EventArgs e)
		{
			Visible = false;
			try
			{
				Axis = BevAPI.GetAxis(DALVEREX.DORROTRA.LTF.SelectAxis);
			}
			finally
			{
				// The form reappears and the source is reselected even when the axis pick throws.
				BevAPI.Viewport.Redraw();
				Visible = true;
				SetSelected();
			}
		}

		private void OkBtn_Click(object sender, EventArgs e)
		{
			int axialCopies = AxialCopies.IntValue;
			double axialDist = AxialDistance.Value;

			int copies = Copies.IntValue;
			double anglerad = this.Angle.Value * (Math.PI / 180);
			// With fewer than two copies in both directions nothing is created.
			if (copies < 2 && axialCopies < 2)
				return;
			// Copies are spread so the first and last sit at the ends of the angle: 4 copies over
			// 90 degrees step 30 degrees. At 360 degrees the step becomes angle / copies, so 4
			// copies lie 90 degrees apart and the last does not land on the first.
			double anglediff = copies > 1 ? anglerad / (copies - 1) : 0;
			if (Calc.Equals(Math.Abs(Angle.Value), 360))
				anglediff = anglerad / copies;

			Vector3D dir = new Vector3D(Axis.StartPoint, Axis.EndPoint);
			dir.Normalize();


			for (int ax = 0; ax < axialCopies; ax++)
			{
				Transformation tr = new Transformation();
				var y1 = dir * axialDist * ax;
				tr.Translation(y1);
				for (int i = 0; i < copies; i++)
				{
					// Cell (0, 0) is the source itself and is not cloned.
					if (ax == 0 && i == 0)
						continue;

					double angle = anglediff * i;

					foreach (var ent in ents)
					{
						Transformation tr1 = new Transformation();
						// Swapping the axis end points flips the rotation direction.
						if (Reversed)
							tr1.Rotation(angle, Axis.EndPoint, Axis.StartPoint);
						else
							tr1.Rotation(angle, Axis.StartPoint, Axis.EndPoint);

						tr1 *= tr;

						if (ent is EntityToolPath)
						{
							// Tool path entities are cloned as block references and wrapped in a
							// new EntityToolPath marked Slave.
							var newent = new EntityToolPath((BlockReference)ent.Clone());
							newent.Slave = true;
							newent.TransformBy(tr1);
							var axis = Tube5XForm.Axis;
							BevAPI.Viewport.Add(newent, false);
						}
						else
						{
							Entity newent = (Entity)ent.Clone();
							newent.TransformBy(tr1);
							BevAPI.Viewport.Add(newent, false);

						}


					}
				}
			}
			// Rapids are updated once, after all copies are added.
			BevAPI.UpdateRapids();
			Close();
		}

		private void checkBox2_CheckedChanged(object sender, EventArgs e)
		{
			// Flips Reversed on every change rather than reading Checked.
			Reversed = !Reversed;
			BevAPI.Viewport.Redraw();
		}

		private void CancelBtn_Click(object sender, EventArgs e)
		{

			Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Defaults are 4 copies over 360 degrees and one axial row with a spacing of 1.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PolarArrayForm));
			this.button1 = new System.Windows.Forms.Button();
			this.OkBtn = new System.Windows.Forms.Button();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.checkBox2 = new System.Windows.Forms.CheckBox();
			this.Copies = new DALVEREX.DORROTRA.UniEdit();
			this.Angle = new DALVEREX.DORROTRA.UniEdit();
			this.AxialCopies = new DALVEREX.DORROTRA.UniEdit();
			this.AxialDistance = new DALVEREX.DORROTRA.UniEdit();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();

			resources.ApplyResources(this.button1, "button1");
			this.button1.Name = "button1";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);

			this.OkBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.OkBtn, "OkBtn");
			this.OkBtn.Name = "OkBtn";
			this.OkBtn.UseVisualStyleBackColor = true;
			this.OkBtn.Click += new System.EventHandler(this.OkBtn_Click);

			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.CancelBtn, "CancelBtn");
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.UseVisualStyleBackColor = true;
			this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);

			resources.ApplyResources(this.checkBox2, "checkBox2");
			this.checkBox2.Name = "checkBox2";
			this.checkBox2.UseVisualStyleBackColor = true;
			this.checkBox2.CheckedChanged += new System.EventHandler(this.checkBox2_CheckedChanged);

			this.Copies.DecimalPlaces = 0;
			this.Copies.EditValue = 4D;
			resources.ApplyResources(this.Copies, "Copies");
			this.Copies.MinValue = 1D;
			this.Copies.MinValueEnabled = true;
			this.Copies.Name = "Copies";
			this.Copies.TextBackColor = System.Drawing.SystemColors.Window;
			this.Copies.USDecimalPlaces = 0;
			this.Copies.Value = 4D;

			this.Angle.DecimalMode = DALVEREX.DORROTRA.DecimalMode.AngularUnits;
			this.Angle.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
			this.Angle.EditValue = 360D;
			resources.ApplyResources(this.Angle, "Angle");
			this.Angle.MaxValue = 360D;
			this.Angle.MinValue = 0.001D;
			this.Angle.Name = "Angle";
			this.Angle.TextBackColor = System.Drawing.SystemColors.Window;
			this.Angle.USEditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
			this.Angle.Value = 360D;
			this.Angle.ValueUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;

			this.AxialCopies.DecimalPlaces = 0;
			this.AxialCopies.EditValue = 1D;
			resources.ApplyResources(this.AxialCopies, "AxialCopies");
			this.AxialCopies.MinValue = 1D;
			this.AxialCopies.MinValueEnabled = true;
			this.AxialCopies.Name = "AxialCopies";
			this.AxialCopies.TextBackColor = System.Drawing.SystemColors.Window;
			this.AxialCopies.USDecimalPlaces = 0;
			this.AxialCopies.Value = 1D;

			this.AxialDistance.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.AxialDistance.EditValue = 1D;
			resources.ApplyResources(this.AxialDistance, "AxialDistance");
			this.AxialDistance.MinValue = 1D;
			this.AxialDistance.Name = "AxialDistance";
			this.AxialDistance.TextBackColor = System.Drawing.SystemColors.Window;
			this.AxialDistance.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.AxialDistance.Value = 1D;

			this.groupBox1.Controls.Add(this.AxialCopies);
			this.groupBox1.Controls.Add(this.AxialDistance);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;

			this.groupBox2.Controls.Add(this.Copies);
			this.groupBox2.Controls.Add(this.Angle);
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;

			this.AcceptButton = this.OkBtn;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.CancelBtn;
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.checkBox2);
			this.Controls.Add(this.CancelBtn);
			this.Controls.Add(this.OkBtn);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PolarArrayForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
