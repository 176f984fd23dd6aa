/*
 * Builds its dialog at run time: the constructor docks a two-column table at the top and an OK and
 * Cancel strip at the bottom. Each public adder then appends a label and a control as the next
 * table row and returns that control, so the caller reads its value after ShowDialog. The
 * unit-bearing adders all go through AddEdit, which differ only in the units they pass.
 */
using System;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	/// <summary>
	/// A dialog of named values, one row each (distances, angles, feeds, numbers, switches, names,
	/// qualities), with OK and Cancel below them. The forms of the module that only edit a few
	/// values are made of it.
	/// </summary>
	public class ValueForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// With two columns, controls fill label then control, row by row; every Add call adds
		/// exactly two, which keeps rows aligned.
		/// </summary>
		readonly System.Windows.Forms.TableLayoutPanel table = new System.Windows.Forms.TableLayoutPanel();

		public ValueForm(string caption)
		{
			Text = caption;
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = false;
			ShowInTaskbar = false;
			// No size is set, so the form grows or shrinks to fit the table and the button strip.
			AutoSize = true;
			AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			table.ColumnCount = 2;
			table.AutoSize = true;
			table.Dock = System.Windows.Forms.DockStyle.Top;
			table.Padding = new System.Windows.Forms.Padding(8);
			// Right-to-left flow puts the first button added, Cancel, at the far right with OK to
			// its left.
			System.Windows.Forms.FlowLayoutPanel buttons = new System.Windows.Forms.FlowLayoutPanel
			{
				FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft,
				Dock = System.Windows.Forms.DockStyle.Bottom,
				AutoSize = true,
				Padding = new System.Windows.Forms.Padding(8)
			};
			System.Windows.Forms.Button cancel = new System.Windows.Forms.Button { Text = LTF.Cancel, DialogResult = System.Windows.Forms.DialogResult.Cancel };
			System.Windows.Forms.Button ok = new System.Windows.Forms.Button { Text = LTF.OK, DialogResult = System.Windows.Forms.DialogResult.OK };
			buttons.Controls.Add(cancel);
			buttons.Controls.Add(ok);
			// Enter and Esc close the dialog through these buttons' DialogResult values.
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.Add(table);
			Controls.Add(buttons);
		}

		T Add<T>(string label, T control) where T : System.Windows.Forms.Control
		{
			table.Controls.Add(new System.Windows.Forms.Label { Text = label, AutoSize = true, Anchor = System.Windows.Forms.AnchorStyles.Left });
			// Every value control gets the same fixed width of 140.
			control.Width = 140;
			table.Controls.Add(control);
			return control;
		}

		UniEdit AddEdit(string label, double value, UnitType edit, UnitType editper, UnitType us, UnitType usper, UnitType valueunit)
		{
			UniEdit e = Add(label, new UniEdit());
			e.EditUnit = edit;
			e.EditUnitPer = editper;
			e.USEditUnit = us;
			e.USEditUnitPer = usper;
			e.ValueUnit = valueunit;
			e.Value = value;
			return e;
		}

		/// <summary>A distance in millimetres (shown in inches in the US unit system).</summary>
		public UniEdit AddDist(string label, double value)
		{
			return AddEdit(label, value, UnitType.Millimeter, UnitType.None, UnitType.Inch, UnitType.None, UnitType.Millimeter);
		}

		/// <summary>An angle in radians, shown in degrees.</summary>
		public UniEdit AddAngle(string label, double value)
		{
			return AddEdit(label, value, UnitType.DegreesCCW, UnitType.None, UnitType.DegreesCCW, UnitType.None, UnitType.RadiansCCW);
		}

		/// <summary>A feed in millimetres per minute.</summary>
		public UniEdit AddFeed(string label, double value)
		{
			return AddEdit(label, value, UnitType.Millimeter, UnitType.Minute, UnitType.Inch, UnitType.Minute, UnitType.Millimeter);
		}

		public System.Windows.Forms.NumericUpDown AddNumber(string label, int value, int min, int max)
		{
			// Minimum and Maximum are set before Value, and the value is clamped so NumericUpDown
			// never throws; for example, value 12 with range 0..10 shows 10.
			return Add(label, new System.Windows.Forms.NumericUpDown { Minimum = min, Maximum = max, Value = Math.Max(min, Math.Min(max, value)) });
		}

		public System.Windows.Forms.CheckBox AddCheck(string label, bool value)
		{
			return Add(label, new System.Windows.Forms.CheckBox { Checked = value });
		}

		public System.Windows.Forms.TextBox AddText(string label, string value)
		{
			// A null value shows as an empty box.
			return Add(label, new System.Windows.Forms.TextBox { Text = value ?? "" });
		}

		public QualityCombo AddQuality(string label, Quality value)
		{
			QualityCombo q = Add(label, new QualityCombo());
			// The quality is set after the combo has been added to the table.
			q.SelectedQuality = value;
			return q;
		}
	}
}
