/*
 * Lets the user edit the page margins and paper size of a TX Text Control section in a modal
 * dialog. Apply shows the form, and Load reads the section's format into six UniEdit fields
 * through ToMM. The OK handler converts those values back through ToVal and writes them to the
 * same section. Width and height are swapped on the way in and on the way out whenever the section
 * is landscape.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TXTextControl;

namespace DALVEREX.DORROTRA.Report3
{
	public class PageSetupForm : System.Windows.Forms.Form
	{
		TXTextControl.TextControl textControl1;
		/// <summary>
		/// Width and height in millimetres, as shown when the dialog loaded.
		/// </summary>
		double w, h;

		public PageSetupForm(TXTextControl.TextControl textControl1)
		{
			InitializeComponent();
			this.textControl1 = textControl1;
		}

		/// <summary>
		/// Opens the dialog modally. Only the OK handler writes to the document, so Cancel changes
		/// nothing.
		/// </summary>
		static public void Apply(TXTextControl.TextControl textControl1)
		{
			// The using block disposes the form after ShowDialog returns, because closing a modal
			// form does not dispose it.
			using(	var dlg = new PageSetupForm(textControl1)	)
				dlg.ShowDialog();
		}

		private System.ComponentModel.IContainer components;
		/// <summary>
		/// These fields hide the inherited Control members of the same names, so inside this class
		/// Top, Left, Width and Height mean the edit boxes.
		/// </summary>
		UniEdit Top;
		GroupBox groupBox1;
		UniEdit Right;
		UniEdit Left;
		UniEdit Bottom;
		UniEdit Width;
		GroupBox groupBox2;
		UniEdit Height;
		Button button1;
		Button button2;
		/// <summary>
		/// Each button's DialogResult closes the dialog; Enter and Esc trigger OK and Cancel
		/// through AcceptButton and CancelButton.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.Height = new DALVEREX.DORROTRA.UniEdit();
			this.Width = new DALVEREX.DORROTRA.UniEdit();
			this.Right = new DALVEREX.DORROTRA.UniEdit();
			this.Left = new DALVEREX.DORROTRA.UniEdit();
			this.Bottom = new DALVEREX.DORROTRA.UniEdit();
			this.Top = new DALVEREX.DORROTRA.UniEdit();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.Right);
			this.groupBox1.Controls.Add(this.Left);
			this.groupBox1.Controls.Add(this.Bottom);
			this.groupBox1.Controls.Add(this.Top);
			this.groupBox1.Location = new System.Drawing.Point(12, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(220, 106);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "여백";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.Height);
			this.groupBox2.Controls.Add(this.Width);
			this.groupBox2.Location = new System.Drawing.Point(12, 124);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(220, 66);
			this.groupBox2.TabIndex = 4;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "용지";
			// 
			// button1
			// 
			this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button1.Location = new System.Drawing.Point(44, 196);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(75, 23);
			this.button1.TabIndex = 5;
			this.button1.Text = "OK";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button2.Location = new System.Drawing.Point(126, 195);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(75, 23);
			this.button2.TabIndex = 6;
			this.button2.Text = "cancel";
			this.button2.UseVisualStyleBackColor = true;
			// 
			// Height
			// 
			this.Height.DecimalPlaces = 1;
			this.Height.DefaultColor = System.Drawing.Color.Blue;
			this.Height.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.Height.EditValue = 0;
			this.Height.Location = new System.Drawing.Point(116, 19);
			this.Height.Name = "Height";
			this.Height.Size = new System.Drawing.Size(93, 36);
			this.Height.SymbolText = "Height";
			this.Height.TabIndex = 4;
			this.Height.TextBackColor = System.Drawing.SystemColors.Window;
			this.Height.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.Height.USDecimalPlaces = 2;
			this.Height.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.Height.Validated += new System.EventHandler(this.Height_Validated);
			// 
			// Width
			// 
			this.Width.DecimalPlaces = 1;
			this.Width.DefaultColor = System.Drawing.Color.Blue;
			this.Width.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.Width.EditValue = 0;
			this.Width.Location = new System.Drawing.Point(6, 19);
			this.Width.Name = "Width";
			this.Width.Size = new System.Drawing.Size(93, 36);
			this.Width.SymbolText = "Width";
			this.Width.TabIndex = 3;
			this.Width.TextBackColor = System.Drawing.SystemColors.Window;
			this.Width.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.Width.USDecimalPlaces = 2;
			this.Width.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.Width.Validated += new System.EventHandler(this.Width_Validated);
			// 
			// Right
			// 
			this.Right.DecimalPlaces = 1;
			this.Right.DefaultColor = System.Drawing.Color.Blue;
			this.Right.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.Right.EditValue = 0;
			this.Right.Location = new System.Drawing.Point(116, 61);
			this.Right.Name = "Right";
			this.Right.Size = new System.Drawing.Size(93, 36);
			this.Right.SymbolText = "Right";
			this.Right.TabIndex = 3;
			this.Right.TextBackColor = System.Drawing.SystemColors.Window;
			this.Right.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.Right.USDecimalPlaces = 2;
			this.Right.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			// 
			// Left
			// 
			this.Left.DecimalPlaces = 1;
			this.Left.DefaultColor = System.Drawing.Color.Blue;
			this.Left.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.Left.EditValue = 0;
			this.Left.Location = new System.Drawing.Point(6, 61);
			this.Left.Name = "Left";
			this.Left.Size = new System.Drawing.Size(93, 36);
			this.Left.SymbolText = "Left";
			this.Left.TabIndex = 2;
			this.Left.TextBackColor = System.Drawing.SystemColors.Window;
			this.Left.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.Left.USDecimalPlaces = 2;
			this.Left.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			// 
			// Bottom
			// 
			this.Bottom.DecimalPlaces = 1;
			this.Bottom.DefaultColor = System.Drawing.Color.Blue;
			this.Bottom.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.Bottom.EditValue = 0;
			this.Bottom.Location = new System.Drawing.Point(116, 19);
			this.Bottom.Name = "Bottom";
			this.Bottom.Size = new System.Drawing.Size(93, 36);
			this.Bottom.SymbolText = "Bottom";
			this.Bottom.TabIndex = 1;
			this.Bottom.TextBackColor = System.Drawing.SystemColors.Window;
			this.Bottom.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.Bottom.USDecimalPlaces = 2;
			this.Bottom.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			// 
			// Top
			// 
			this.Top.DecimalPlaces = 1;
			this.Top.DefaultColor = System.Drawing.Color.Blue;
			this.Top.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.Top.EditValue = 0;
			this.Top.Location = new System.Drawing.Point(6, 19);
			this.Top.Name = "Top";
			this.Top.Size = new System.Drawing.Size(93, 36);
			this.Top.SymbolText = "Top";
			this.Top.TabIndex = 0;
			this.Top.TextBackColor = System.Drawing.SystemColors.Window;
			this.Top.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.Top.USDecimalPlaces = 2;
			this.Top.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			// 
			// PageSetupForm
			// 
			this.AcceptButton = this.button1;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.button2;
			this.ClientSize = new System.Drawing.Size(244, 227);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PageSetupForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "페이지 설정";
			this.Load += new System.EventHandler(this.PageSetupForm_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void PageSetupForm_Load(object sender, EventArgs e)
		{
			// Only the section returned by GetItem() is read, and the OK handler writes back to
			// that same section.
			var s = textControl1.Sections.GetItem();
			Top.Value = ToMM(s.Format.PageMargins.Top);
			Bottom.Value = ToMM(s.Format.PageMargins.Bottom);
			Left.Value = ToMM(s.Format.PageMargins.Left);
			Right.Value = ToMM(s.Format.PageMargins.Right);
			// A landscape section stored as 210 by 297 mm shows Width 297 and Height 210; on OK,
			// 297 >= 210 sets landscape again and stores 210 by 297.
			Width.Value = ToMM(s.Format.Landscape ? s.Format.PageSize.Height : s.Format.PageSize.Width);
			Height.Value = ToMM(s.Format.Landscape ? s.Format.PageSize.Width : s.Format.PageSize.Height);
			w = Width.Value;
			h = Height.Value;
		}

		/// <summary>
		/// Converts a value from the control's PageUnit to millimetres. Any unit not listed here
		/// passes through unchanged. Twips example: 1440 gives 25.4 mm.
		/// </summary>
		double ToMM(double v)
		{
			if(textControl1.PageUnit == MeasuringUnit.Millimeter)
				return v;
			else if(textControl1.PageUnit == MeasuringUnit.Point)
				return v * 25.4 / 72;
			else if(textControl1.PageUnit == MeasuringUnit.Pixel)
				return v * 25.4 /96;
			else if(textControl1.PageUnit == MeasuringUnit.Twips)
				return v * 25.4 /1440;
			return v;
		}

		/// <summary>
		/// Inverse of ToMM. The two must stay paired unit for unit, so that opening the dialog and
		/// pressing OK leaves the values unchanged. Pixels at 96 per inch: 25.4 mm gives 96.
		/// </summary>
		double ToVal(double v)
		{
			if(textControl1.PageUnit == MeasuringUnit.Millimeter)
				return v;
			else if(textControl1.PageUnit == MeasuringUnit.Point)
				return v * 72 / 25.4;
			else if(textControl1.PageUnit == MeasuringUnit.Pixel)
				return v * 96 / 25.4;
			else if(textControl1.PageUnit == MeasuringUnit.Twips)
				return v * 1440 / 25.4;
			return v;
		}

		private void Width_Validated(object sender, EventArgs e)
		{
		}

		private void Height_Validated(object sender, EventArgs e)
		{
		}

		private void button1_Click(object sender, EventArgs e)
		{
			var s = textControl1.Sections.GetItem();

			// Equal width and height also count as landscape. The flag is set before the sizes
			// because the branch below reads it back.
			s.Format.Landscape = Width.Value >= Height.Value;
			// Margins are written as entered, with no swap for orientation.
			s.Format.PageMargins.Top = ToVal(Top.Value);
			s.Format.PageMargins.Bottom = ToVal(Bottom.Value);
			s.Format.PageMargins.Left = ToVal(Left.Value);
			s.Format.PageMargins.Right = ToVal(Right.Value);
			// In landscape the entered width goes to PageSize.Height and the entered height to
			// PageSize.Width.
			if(s.Format.Landscape)
			{
				s.Format.PageSize.Width = ToVal(Height.Value);
				s.Format.PageSize.Height = ToVal(Width.Value);
			}
			else
			{
				s.Format.PageSize.Width = ToVal(Width.Value);
				s.Format.PageSize.Height = ToVal(Height.Value);
			}
		}
	}
}
