/*
 * Collects the settings for copying selected drawing entities as a rectangular grid, a circular
 * array around a centre, or a series along a path, in a modal dialog with one tab for each. The
 * caller passes the selection to SetObjects, shows the form, and then reads the field values and
 * action. btnOK and each pick button set action, close with DialogResult.OK, and so tell the
 * caller either to apply the array or which value to pick from the drawing before reopening.
 * UpdateAll runs on Load and whenever Method or Rotate changes, and keeps the enabled fields in
 * step with the chosen mode. AngleBetween_Validated recomputes whichever circular value is derived
 * from the other two.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;

using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
	/// <summary>
	/// Summary description for ArrayForm.
	/// </summary>
	public class ArrayForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Written just before the dialog closes through btnOK or a pick button. btnCancel has no
		/// handler, so a cancel leaves the previous value in place.
		/// </summary>
		public ArrayFormResultEnum action;
		/// <summary>
		/// Kept from SetObjects together with the extents computed from it.
		/// </summary>
		List<LinkListNode<Entity>> selected;
		/// <summary>
		/// Union of the extents of every selected item. It is rebuilt on each SetObjects call.
		/// </summary>
		Extents2d bbox;

		/// <summary>
		/// Designer container for non-control components, disposed in Dispose.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		public System.Windows.Forms.Button btnOK;
		public System.Windows.Forms.Button btnCancel;
		public System.Windows.Forms.TabControl tabControl1;
		public System.Windows.Forms.TabPage tabPage1;
		public UniEdit Rows;
		public System.Windows.Forms.TabPage tabPage2;
		public UniEdit DeltaX;
		public UniEdit Columns;
		public UniEdit DeltaY;
		public System.Windows.Forms.Button DeltaButton;
		public System.Windows.Forms.Button DeltaYButton;
		public System.Windows.Forms.Button DeltaXButton;
		public System.Windows.Forms.ComboBox Method;
		public System.Windows.Forms.Button CenterButton;
		public System.Windows.Forms.Button AngleToFillButton;
		public UniEdit AngleToFill;
		public UniEdit CenterY;
		public UniEdit CenterX;
		public UniEdit NumberOfItems;
		public System.Windows.Forms.CheckBox Rotate;
		public System.Windows.Forms.Label label3;
		public System.Windows.Forms.Button AngleBetweenButton;
		public UniEdit AngleBetween;
		public System.Windows.Forms.ComboBox comboBox2;
		public System.Windows.Forms.Button button9;
		public System.Windows.Forms.Button button10;
		public UniEdit uniEdit11;
		public UniEdit uniEdit12;
		public UniEdit uniEdit13;
		public System.Windows.Forms.PictureBox pictureBox1;
		public System.Windows.Forms.Button BaseButton;
		public UniEdit BaseY;
		public UniEdit BaseX;
		private System.Windows.Forms.PictureBox pictureBox3;
		private System.Windows.Forms.PictureBox pictureBox2;
		public System.Windows.Forms.Button AreaButton;
		private System.Windows.Forms.Button button3;
		public System.Windows.Forms.TabPage tabPage3;
		public UniEdit PathDist;
		public UniEdit PathQty;
		public System.Windows.Forms.CheckBox PathRotate;
		public System.Windows.Forms.Button button1;
		public UniEdit PathY;
		public UniEdit PathX;
		
		/// <summary>
		/// Also fixes the default path reference point at the centre of the combined extents of
		/// every selected item.
		/// </summary>
		public void SetObjects(List<LinkListNode<Entity>> objects)
		{
			selected= objects;
			// Starting from fresh extents stops a second call from growing the box with an earlier
			// selection.
			bbox = new Extents2d();
			foreach(LinkListNode<Entity> e in selected)
			{
				bbox.Append(e.Data.Extents);
			}
			// Overwrites whatever path point was typed before, so calling SetObjects again resets
			// it.
			PathX.Value = bbox.Center.x;
			PathY.Value = bbox.Center.y;
		}

		/// <summary>
		/// InitializeComponent must run first, because every control field is null until it does.
		/// The defaults below would throw without it.
		/// </summary>
		public ArrayForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            //set translation tags
            Translator.TranslateForm(this, true);

            //set default values
            PathQty.Value = 1.0;
			// Rows, Columns and PathQty have a minimum of 1, so these defaults are the smallest
			// valid counts.
			PathDist.Value = 1;

			// Grid defaults of one row and one column with unit spacing give a single copy.
			Rows.Value = 1;
			Columns.Value = 1;
			DeltaX.Value = 1;
			DeltaY.Value = 1;

			// The circular centre starts at the origin until it is typed or picked.
			CenterX.Value = 0.0;
			CenterY.Value = 0.0;

			// Setting Method and Rotate can raise their change events, which call UpdateAll before
			// all defaults are in place. Load runs it again afterwards.
			Method.SelectedIndex = 0;
			NumberOfItems.Value = 4;
			// A full turn with 4 items and a quarter-turn step agree with the rule in
			// AngleBetween_Validated for index 0.
			AngleToFill.Value = System.Math.PI * 2;
			AngleBetween.Value = System.Math.PI / 2;

			Rotate.Checked = true;
			// The base point is only editable when Rotate is unchecked, per UpdateAll.
			BaseX.Value = 0.0;
			BaseY.Value = 0.0;
		}

        private void ArrayForm_Load(object sender, System.EventArgs e)
        {
            // Runs once after the constructor's defaults, so the enabled states match them even if
            // a default assignment raised no change event.
            UpdateAll();
        }

		/// <summary>
		/// Enables only the inputs that the current Method and Rotate state use. Must run after any
		/// change to either, or disabled fields can be left editable.
		/// </summary>
		void UpdateAll()
		{
			if(Rotate.Checked)
			{
                // The preview image follows Rotate: array2 when copies turn with the array, array1
                // when they keep their orientation.
                pictureBox1.Image = GlyphsCAD.array2;
            }
			else
			{
                pictureBox1.Image = GlyphsCAD.array1;
            }

			// The base point is editable only when copies are not rotated.
			BaseX.Enabled = ! Rotate.Checked;
			BaseY.Enabled = ! Rotate.Checked;
			BaseButton.Enabled = ! Rotate.Checked;

			// Index 2 derives the count from the angles, so its field is read-only; index 1
			// derives the fill angle, and index 0 derives the angle between.
			NumberOfItems.Enabled = !(Method.SelectedIndex == 2);
			AngleToFill.Enabled = !(Method.SelectedIndex == 1);
			AngleBetween.Enabled =  Method.SelectedIndex != 0;

			// Each pick button follows its field, so a value that Method derives cannot be picked
			// from the drawing either.
			AngleToFillButton.Enabled =  AngleToFill.Enabled;
			AngleBetweenButton.Enabled = AngleBetween.Enabled;
		}

		private void Method_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateAll();
		}

		private void Rotate_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateAll();
        }

        /// <summary>
        /// Each pick button closes the dialog with OK and records in action which value the caller
        /// should pick from the drawing before reopening it.
        /// </summary>
        private void DeltaXButton_Click(object sender, System.EventArgs e)
        {
			action = ArrayFormResultEnum.DeltaX;
			DialogResult = DialogResult.OK;
			Close();
		}

		private void DeltaYButton_Click(object sender, System.EventArgs e)
		{
			action = ArrayFormResultEnum.DeltaY;
			DialogResult = DialogResult.OK;
			Close();
		}

		private void DeltaButton_Click(object sender, System.EventArgs e)
		{
			action = ArrayFormResultEnum.Delta;
			DialogResult = DialogResult.OK;
			Close();
		}

		private void CenterButton_Click(object sender, System.EventArgs e)
		{
			action = ArrayFormResultEnum.Center;
			DialogResult = DialogResult.OK;
			Close();
		}

		private void AngleToFillButton_Click(object sender, System.EventArgs e)
		{
			action = ArrayFormResultEnum.AngleToFill;
			DialogResult = DialogResult.OK;
			Close();
		}

		private void AngleBetweenButton_Click(object sender, System.EventArgs e)
		{
			action = ArrayFormResultEnum.AngleBetween;
			DialogResult = DialogResult.OK;
			Close();
		}

		private void BaseButton_Click(object sender, System.EventArgs e)
		{
			action = ArrayFormResultEnum.Base;
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Wired to btnOK, so a plain confirm is reported as ArrayFormResultEnum.OK rather than as
		/// a pick.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			action = ArrayFormResultEnum.OK;
			DialogResult = DialogResult.OK;
			Close();
		}

		private void AreaButton_Click(object sender, System.EventArgs e)
		{
			action = ArrayFormResultEnum.Area;
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Keeps the circular-array fields consistent; wired to the Validated event of
		/// AngleBetween, AngleToFill and NumberOfItems. The Method index picks which value is
		/// derived from the other two, matching the field that UpdateAll leaves disabled.
		/// </summary>
		private void AngleBetween_Validated(object sender, System.EventArgs e)
		{
			if(Method.SelectedIndex==0)//number and fill
			{
				// A full circle puts the last copy on top of the first, so the angle is split into
				// N gaps instead of N-1. Example: 2*PI with 4 items gives PI/2 per step, while PI
				// with 4 items gives PI/3.
				if(Calc.Equals(AngleToFill.Value,System.Math.PI*2,0.001))//if angle to fill is a circle use double m_counts 
				{
					// IntValue is used, so the count is taken as a whole number. A count of zero
					// gives a zero step instead of a division by zero.
					AngleBetween.Value= NumberOfItems.IntValue==0?0:AngleToFill.Value/((double)NumberOfItems.IntValue);
					
				}
				else
				{
					// One item or fewer has no gap to divide by, so the angle between becomes 0
					// rather than a division by zero.
					AngleBetween.Value =  NumberOfItems.IntValue<=1?0:AngleToFill.Value/((double)(NumberOfItems.IntValue-1));
				}
			}
			else if(Method.SelectedIndex==1)//number and angle
			{
				// Multiplies by N rather than N-1. For example, 4 items at PI/2 give 2*PI, which
				// is the full-circle case that index 0 splits back into PI/2.
				AngleToFill.Value = AngleBetween.Value * NumberOfItems.IntValue;
			}
			else//fill and angle
			{
				// Truncates toward zero before Abs, so a remainder is dropped. Example: 2*PI /
				// (PI/3) gives 6. A zero step gives 0 items instead of infinity.
				NumberOfItems.Value = AngleBetween.Value == 0 ? 0 : Math.Abs((int)(AngleToFill.Value/AngleBetween.Value));
			}
		}

		private void button3_Click(object sender, System.EventArgs e)
		{
			// Reports SpacingBetween for the grid tab's spacing request.
			action = ArrayFormResultEnum.SpacingBetween;
			DialogResult = DialogResult.OK;
			Close();
		}

        private void DeltaX_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The default the command shows when it asks for the gaps; none set: the value itself.
        /// </summary>
        public string SpacingBetweenX;

        /// <summary>
        /// The path tab button reports Base, the same result as BaseButton.
        /// </summary>
        private void button1_Click_1(object sender, EventArgs e)
        {
			action = ArrayFormResultEnum.Base;
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Controls added to the form are released by base.Dispose. Only the components container
		/// needs its own call.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Layout and localized text come from the form's resources through ApplyResources. Event
		/// wiring is done here too: btnOK goes to button1_Click, the path tab's button goes to
		/// button1_Click_1, and the Validated events of AngleBetween, AngleToFill and NumberOfItems
		/// all go to AngleBetween_Validated. The minimum of 1 on Rows, Columns, NumberOfItems and
		/// PathQty and the minimum of 0 on AngleToFill are set here. Linear fields store
		/// millimetres, and angles are stored as counter-clockwise radians.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ArrayForm));
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.button3 = new System.Windows.Forms.Button();
			this.pictureBox3 = new System.Windows.Forms.PictureBox();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.AreaButton = new System.Windows.Forms.Button();
			this.DeltaButton = new System.Windows.Forms.Button();
			this.DeltaYButton = new System.Windows.Forms.Button();
			this.DeltaXButton = new System.Windows.Forms.Button();
			this.DeltaY = new UniEdit();
			this.DeltaX = new UniEdit();
			this.Columns = new UniEdit();
			this.Rows = new UniEdit();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.BaseButton = new System.Windows.Forms.Button();
			this.Rotate = new System.Windows.Forms.CheckBox();
			this.Method = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.BaseY = new UniEdit();
			this.BaseX = new UniEdit();
			this.AngleBetween = new UniEdit();
			this.AngleToFill = new UniEdit();
			this.CenterY = new UniEdit();
			this.CenterX = new UniEdit();
			this.NumberOfItems = new UniEdit();
			this.AngleBetweenButton = new System.Windows.Forms.Button();
			this.CenterButton = new System.Windows.Forms.Button();
			this.AngleToFillButton = new System.Windows.Forms.Button();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.PathRotate = new System.Windows.Forms.CheckBox();
			this.PathDist = new UniEdit();
			this.PathQty = new UniEdit();
			this.comboBox2 = new System.Windows.Forms.ComboBox();
			this.uniEdit11 = new UniEdit();
			this.uniEdit12 = new UniEdit();
			this.uniEdit13 = new UniEdit();
			this.button9 = new System.Windows.Forms.Button();
			this.button10 = new System.Windows.Forms.Button();
			this.button1 = new System.Windows.Forms.Button();
			this.PathY = new UniEdit();
			this.PathX = new UniEdit();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			this.tabPage2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.tabPage3.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Name = "btnOK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.button1_Click);
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// tabControl1
			// 
			resources.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Controls.Add(this.tabPage3);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.button3);
			this.tabPage1.Controls.Add(this.pictureBox3);
			this.tabPage1.Controls.Add(this.pictureBox2);
			this.tabPage1.Controls.Add(this.AreaButton);
			this.tabPage1.Controls.Add(this.DeltaButton);
			this.tabPage1.Controls.Add(this.DeltaYButton);
			this.tabPage1.Controls.Add(this.DeltaXButton);
			this.tabPage1.Controls.Add(this.DeltaY);
			this.tabPage1.Controls.Add(this.DeltaX);
			this.tabPage1.Controls.Add(this.Columns);
			this.tabPage1.Controls.Add(this.Rows);
			resources.ApplyResources(this.tabPage1, "tabPage1");
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// button3
			// 
			this.button3.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.button3, "button3");
			this.button3.Name = "button3";
			this.button3.UseVisualStyleBackColor = true;
			this.button3.Click += new System.EventHandler(this.button3_Click);
			// 
			// pictureBox3
			// 
			this.pictureBox3.Image = GlyphsCAD.Columns;
			resources.ApplyResources(this.pictureBox3, "pictureBox3");
			this.pictureBox3.Name = "pictureBox3";
			this.pictureBox3.TabStop = false;
			// 
			// pictureBox2
			// 
			this.pictureBox2.Image = GlyphsCAD.Rows;
			resources.ApplyResources(this.pictureBox2, "pictureBox2");
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.TabStop = false;
			// 
			// AreaButton
			// 
			resources.ApplyResources(this.AreaButton, "AreaButton");
			this.AreaButton.Name = "AreaButton";
			this.AreaButton.TabStop = false;
			this.AreaButton.UseVisualStyleBackColor = true;
			this.AreaButton.Click += new System.EventHandler(this.AreaButton_Click);
			// 
			// DeltaButton
			// 
			resources.ApplyResources(this.DeltaButton, "DeltaButton");
			this.DeltaButton.Name = "DeltaButton";
			this.DeltaButton.TabStop = false;
			this.DeltaButton.UseVisualStyleBackColor = true;
			this.DeltaButton.Click += new System.EventHandler(this.DeltaButton_Click);
			// 
			// DeltaYButton
			// 
			resources.ApplyResources(this.DeltaYButton, "DeltaYButton");
			this.DeltaYButton.Name = "DeltaYButton";
			this.DeltaYButton.TabStop = false;
			this.DeltaYButton.UseVisualStyleBackColor = true;
			this.DeltaYButton.Click += new System.EventHandler(this.DeltaYButton_Click);
			// 
			// DeltaXButton
			// 
			resources.ApplyResources(this.DeltaXButton, "DeltaXButton");
			this.DeltaXButton.Name = "DeltaXButton";
			this.DeltaXButton.TabStop = false;
			this.DeltaXButton.UseVisualStyleBackColor = true;
			this.DeltaXButton.Click += new System.EventHandler(this.DeltaXButton_Click);
			// 
			// DeltaY
			// 
			this.DeltaY.DefaultColor = System.Drawing.Color.Blue;
			this.DeltaY.EditUnit = UnitType.Millimeter;
			this.DeltaY.EditValue = 0D;
			resources.ApplyResources(this.DeltaY, "DeltaY");
			this.DeltaY.Name = "DeltaY";
			this.DeltaY.TextBackColor = System.Drawing.SystemColors.Window;
			this.DeltaY.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.DeltaY.USEditUnit = UnitType.Inch;
			this.DeltaY.ValueUnit = UnitType.Millimeter;
			// 
			// DeltaX
			// 
			this.DeltaX.DefaultColor = System.Drawing.Color.Blue;
			this.DeltaX.EditUnit = UnitType.Millimeter;
			this.DeltaX.EditValue = 0D;
			resources.ApplyResources(this.DeltaX, "DeltaX");
			this.DeltaX.Name = "DeltaX";
			this.DeltaX.TextBackColor = System.Drawing.SystemColors.Window;
			this.DeltaX.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.DeltaX.USEditUnit = UnitType.Inch;
			this.DeltaX.ValueUnit = UnitType.Millimeter;
			this.DeltaX.Load += new System.EventHandler(this.DeltaX_Load);
			// 
			// Columns
			// 
			this.Columns.DecimalPlaces = 0;
			this.Columns.DefaultColor = System.Drawing.Color.Blue;
			this.Columns.EditValue = 0D;
			resources.ApplyResources(this.Columns, "Columns");
			this.Columns.MinValue = 1D;
			this.Columns.MinValueEnabled = true;
			this.Columns.Name = "Columns";
			this.Columns.TextBackColor = System.Drawing.SystemColors.Window;
			this.Columns.TextForeColor = System.Drawing.SystemColors.WindowText;
			// 
			// Rows
			// 
			this.Rows.DecimalPlaces = 0;
			this.Rows.DefaultColor = System.Drawing.Color.Blue;
			this.Rows.EditValue = 0D;
			resources.ApplyResources(this.Rows, "Rows");
			this.Rows.MinValue = 1D;
			this.Rows.MinValueEnabled = true;
			this.Rows.Name = "Rows";
			this.Rows.TextBackColor = System.Drawing.SystemColors.Window;
			this.Rows.TextForeColor = System.Drawing.SystemColors.WindowText;
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.pictureBox1);
			this.tabPage2.Controls.Add(this.BaseButton);
			this.tabPage2.Controls.Add(this.Rotate);
			this.tabPage2.Controls.Add(this.Method);
			this.tabPage2.Controls.Add(this.label3);
			this.tabPage2.Controls.Add(this.BaseY);
			this.tabPage2.Controls.Add(this.BaseX);
			this.tabPage2.Controls.Add(this.AngleBetween);
			this.tabPage2.Controls.Add(this.AngleToFill);
			this.tabPage2.Controls.Add(this.CenterY);
			this.tabPage2.Controls.Add(this.CenterX);
			this.tabPage2.Controls.Add(this.NumberOfItems);
			this.tabPage2.Controls.Add(this.AngleBetweenButton);
			this.tabPage2.Controls.Add(this.CenterButton);
			this.tabPage2.Controls.Add(this.AngleToFillButton);
			resources.ApplyResources(this.tabPage2, "tabPage2");
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.Color.White;
			this.pictureBox1.Image = GlyphsCAD.array2;
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// BaseButton
			// 
			resources.ApplyResources(this.BaseButton, "BaseButton");
			this.BaseButton.Name = "BaseButton";
			this.BaseButton.TabStop = false;
			this.BaseButton.UseVisualStyleBackColor = true;
			this.BaseButton.Click += new System.EventHandler(this.BaseButton_Click);
			// 
			// Rotate
			// 
			resources.ApplyResources(this.Rotate, "Rotate");
			this.Rotate.Name = "Rotate";
			this.Rotate.UseVisualStyleBackColor = true;
			this.Rotate.CheckedChanged += new System.EventHandler(this.Rotate_CheckedChanged);
			// 
			// Method
			// 
			this.Method.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.Method.FormattingEnabled = true;
			this.Method.Items.AddRange(new object[] {
			resources.GetString("Method.Items"),
			resources.GetString("Method.Items1"),
			resources.GetString("Method.Items2")});
			resources.ApplyResources(this.Method, "Method");
			this.Method.Name = "Method";
			this.Method.SelectedIndexChanged += new System.EventHandler(this.Method_SelectedIndexChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// BaseY
			// 
			this.BaseY.DefaultColor = System.Drawing.Color.Blue;
			this.BaseY.EditUnit = UnitType.Millimeter;
			this.BaseY.EditValue = 0D;
			resources.ApplyResources(this.BaseY, "BaseY");
			this.BaseY.Name = "BaseY";
			this.BaseY.TextBackColor = System.Drawing.SystemColors.Window;
			this.BaseY.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.BaseY.USEditUnit = UnitType.Inch;
			this.BaseY.ValueUnit = UnitType.Millimeter;
			// 
			// BaseX
			// 
			this.BaseX.DefaultColor = System.Drawing.Color.Blue;
			this.BaseX.EditUnit = UnitType.Millimeter;
			this.BaseX.EditValue = 0D;
			resources.ApplyResources(this.BaseX, "BaseX");
			this.BaseX.Name = "BaseX";
			this.BaseX.TextBackColor = System.Drawing.SystemColors.Window;
			this.BaseX.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.BaseX.USEditUnit = UnitType.Inch;
			this.BaseX.ValueUnit = UnitType.Millimeter;
			// 
			// AngleBetween
			// 
			this.AngleBetween.DecimalMode = DecimalMode.AngularUnits;
			this.AngleBetween.DefaultColor = System.Drawing.Color.Blue;
			this.AngleBetween.EditUnit = UnitType.DefaultAngularUnits;
			this.AngleBetween.EditValue = 0D;
			resources.ApplyResources(this.AngleBetween, "AngleBetween");
			this.AngleBetween.Name = "AngleBetween";
			this.AngleBetween.TextBackColor = System.Drawing.SystemColors.Window;
			this.AngleBetween.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.AngleBetween.ValueUnit = UnitType.RadiansCCW;
			this.AngleBetween.Validated += new System.EventHandler(this.AngleBetween_Validated);
			// 
			// AngleToFill
			// 
			this.AngleToFill.DecimalMode = DecimalMode.AngularUnits;
			this.AngleToFill.DefaultColor = System.Drawing.Color.Blue;
			this.AngleToFill.EditUnit = UnitType.DefaultAngularUnits;
			this.AngleToFill.EditValue = 0D;
			resources.ApplyResources(this.AngleToFill, "AngleToFill");
			this.AngleToFill.MinValue = 0D;
			this.AngleToFill.MinValueEnabled = true;
			this.AngleToFill.Name = "AngleToFill";
			this.AngleToFill.TextBackColor = System.Drawing.SystemColors.Window;
			this.AngleToFill.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.AngleToFill.ValueUnit = UnitType.RadiansCCW;
			this.AngleToFill.Validated += new System.EventHandler(this.AngleBetween_Validated);
			// 
			// CenterY
			// 
			this.CenterY.DefaultColor = System.Drawing.Color.Blue;
			this.CenterY.EditUnit = UnitType.Millimeter;
			this.CenterY.EditValue = 0D;
			resources.ApplyResources(this.CenterY, "CenterY");
			this.CenterY.Name = "CenterY";
			this.CenterY.TextBackColor = System.Drawing.SystemColors.Window;
			this.CenterY.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.CenterY.USEditUnit = UnitType.Inch;
			this.CenterY.ValueUnit = UnitType.Millimeter;
			// 
			// CenterX
			// 
			this.CenterX.DefaultColor = System.Drawing.Color.Blue;
			this.CenterX.EditUnit = UnitType.Millimeter;
			this.CenterX.EditValue = 0D;
			resources.ApplyResources(this.CenterX, "CenterX");
			this.CenterX.Name = "CenterX";
			this.CenterX.TextBackColor = System.Drawing.SystemColors.Window;
			this.CenterX.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.CenterX.USEditUnit = UnitType.Inch;
			this.CenterX.ValueUnit = UnitType.Millimeter;
			// 
			// NumberOfItems
			// 
			this.NumberOfItems.DecimalPlaces = 0;
			this.NumberOfItems.DefaultColor = System.Drawing.Color.Blue;
			this.NumberOfItems.EditValue = 0D;
			resources.ApplyResources(this.NumberOfItems, "NumberOfItems");
			this.NumberOfItems.MinValue = 1D;
			this.NumberOfItems.MinValueEnabled = true;
			this.NumberOfItems.Name = "NumberOfItems";
			this.NumberOfItems.TextBackColor = System.Drawing.SystemColors.Window;
			this.NumberOfItems.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.NumberOfItems.Validated += new System.EventHandler(this.AngleBetween_Validated);
			// 
			// AngleBetweenButton
			// 
			resources.ApplyResources(this.AngleBetweenButton, "AngleBetweenButton");
			this.AngleBetweenButton.Name = "AngleBetweenButton";
			this.AngleBetweenButton.TabStop = false;
			this.AngleBetweenButton.UseVisualStyleBackColor = true;
			this.AngleBetweenButton.Click += new System.EventHandler(this.AngleBetweenButton_Click);
			// 
			// CenterButton
			// 
			resources.ApplyResources(this.CenterButton, "CenterButton");
			this.CenterButton.Name = "CenterButton";
			this.CenterButton.TabStop = false;
			this.CenterButton.UseVisualStyleBackColor = true;
			this.CenterButton.Click += new System.EventHandler(this.CenterButton_Click);
			// 
			// AngleToFillButton
			// 
			resources.ApplyResources(this.AngleToFillButton, "AngleToFillButton");
			this.AngleToFillButton.Name = "AngleToFillButton";
			this.AngleToFillButton.TabStop = false;
			this.AngleToFillButton.UseVisualStyleBackColor = true;
			this.AngleToFillButton.Click += new System.EventHandler(this.AngleToFillButton_Click);
			// 
			// tabPage3
			// 
			this.tabPage3.Controls.Add(this.button1);
			this.tabPage3.Controls.Add(this.PathY);
			this.tabPage3.Controls.Add(this.PathX);
			this.tabPage3.Controls.Add(this.PathRotate);
			this.tabPage3.Controls.Add(this.PathDist);
			this.tabPage3.Controls.Add(this.PathQty);
			resources.ApplyResources(this.tabPage3, "tabPage3");
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.UseVisualStyleBackColor = true;
			// 
			// PathRotate
			// 
			resources.ApplyResources(this.PathRotate, "PathRotate");
			this.PathRotate.Checked = true;
			this.PathRotate.CheckState = System.Windows.Forms.CheckState.Checked;
			this.PathRotate.Name = "PathRotate";
			this.PathRotate.UseVisualStyleBackColor = true;
			// 
			// PathDist
			// 
			this.PathDist.DefaultColor = System.Drawing.Color.Blue;
			this.PathDist.EditUnit = UnitType.Millimeter;
			this.PathDist.EditValue = 0D;
			resources.ApplyResources(this.PathDist, "PathDist");
			this.PathDist.Name = "PathDist";
			this.PathDist.TextBackColor = System.Drawing.SystemColors.Window;
			this.PathDist.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.PathDist.USEditUnit = UnitType.Inch;
			this.PathDist.ValueUnit = UnitType.Millimeter;
			// 
			// PathQty
			// 
			this.PathQty.DecimalPlaces = 0;
			this.PathQty.DefaultColor = System.Drawing.Color.Blue;
			this.PathQty.EditValue = 0D;
			resources.ApplyResources(this.PathQty, "PathQty");
			this.PathQty.MinValue = 1D;
			this.PathQty.MinValueEnabled = true;
			this.PathQty.Name = "PathQty";
			this.PathQty.TextBackColor = System.Drawing.SystemColors.Window;
			this.PathQty.TextForeColor = System.Drawing.SystemColors.WindowText;
			// 
			// comboBox2
			// 
			this.comboBox2.FormattingEnabled = true;
			resources.ApplyResources(this.comboBox2, "comboBox2");
			this.comboBox2.Name = "comboBox2";
			// 
			// uniEdit11
			// 
			this.uniEdit11.DecimalMode = DecimalMode.LinearUnits;
			this.uniEdit11.DefaultColor = System.Drawing.Color.Blue;
			this.uniEdit11.EditUnit = UnitType.DefaultLinearUnits;
			this.uniEdit11.EditValue = 0D;
			resources.ApplyResources(this.uniEdit11, "uniEdit11");
			this.uniEdit11.Name = "uniEdit11";
			this.uniEdit11.TextBackColor = System.Drawing.SystemColors.Window;
			this.uniEdit11.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.uniEdit11.ValueUnit = UnitType.Millimeter;
			// 
			// uniEdit12
			// 
			this.uniEdit12.DecimalMode = DecimalMode.LinearUnits;
			this.uniEdit12.DefaultColor = System.Drawing.Color.Blue;
			this.uniEdit12.EditUnit = UnitType.DefaultLinearUnits;
			this.uniEdit12.EditValue = 0D;
			resources.ApplyResources(this.uniEdit12, "uniEdit12");
			this.uniEdit12.Name = "uniEdit12";
			this.uniEdit12.TextBackColor = System.Drawing.SystemColors.Window;
			this.uniEdit12.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.uniEdit12.ValueUnit = UnitType.Millimeter;
			// 
			// uniEdit13
			// 
			this.uniEdit13.DecimalPlaces = 0;
			this.uniEdit13.DefaultColor = System.Drawing.Color.Blue;
			this.uniEdit13.EditValue = 0D;
			resources.ApplyResources(this.uniEdit13, "uniEdit13");
			this.uniEdit13.MinValue = 1D;
			this.uniEdit13.MinValueEnabled = true;
			this.uniEdit13.Name = "uniEdit13";
			this.uniEdit13.TextBackColor = System.Drawing.SystemColors.Window;
			this.uniEdit13.TextForeColor = System.Drawing.SystemColors.WindowText;
			// 
			// button9
			// 
			this.button9.Image = GlyphsCAD.GetCorner;
			resources.ApplyResources(this.button9, "button9");
			this.button9.Name = "button9";
			this.button9.UseVisualStyleBackColor = true;
			// 
			// button10
			// 
			this.button10.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button10.Image = GlyphsCAD.GetAngle;
			resources.ApplyResources(this.button10, "button10");
			this.button10.Name = "button10";
			this.button10.UseVisualStyleBackColor = true;
			// 
			// button1
			// 
			resources.ApplyResources(this.button1, "button1");
			this.button1.Name = "button1";
			this.button1.TabStop = false;
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click_1);
			// 
			// PathY
			// 
			this.PathY.DefaultColor = System.Drawing.Color.Blue;
			this.PathY.EditUnit = UnitType.Millimeter;
			this.PathY.EditValue = 0D;
			resources.ApplyResources(this.PathY, "PathY");
			this.PathY.Name = "PathY";
			this.PathY.TextBackColor = System.Drawing.SystemColors.Window;
			this.PathY.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.PathY.USEditUnit = UnitType.Inch;
			this.PathY.ValueUnit = UnitType.Millimeter;
			// 
			// PathX
			// 
			this.PathX.DefaultColor = System.Drawing.Color.Blue;
			this.PathX.EditUnit = UnitType.Millimeter;
			this.PathX.EditValue = 0D;
			resources.ApplyResources(this.PathX, "PathX");
			this.PathX.Name = "PathX";
			this.PathX.TextBackColor = System.Drawing.SystemColors.Window;
			this.PathX.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.PathX.USEditUnit = UnitType.Inch;
			this.PathX.ValueUnit = UnitType.Millimeter;
			// 
			// ArrayForm
			// 
			this.AcceptButton = this.btnOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ArrayForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.ArrayForm_Load);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			this.tabPage2.ResumeLayout(false);
			this.tabPage2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.tabPage3.ResumeLayout(false);
			this.tabPage3.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion
    }
}
