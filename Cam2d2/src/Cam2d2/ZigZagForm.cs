using System.Windows.Forms;
using System;
using System.Globalization;

namespace Cam2d2
{
	/// <summary>
	/// Asks for the zigzag cut order settings: zigzag or row by row, horizontal or vertical rows,
	/// the corner to start from, and whether the points are snapped to a regular grid with the
	/// given accuracy. The callers load and store the values themselves.
	/// </summary>
	public class ZigZagForm : Form
	{
		private RadioButton rbZigZag, rbRowByRow, rbHorizontal, rbVertical;
		private ComboBox cbCorner;
		private CheckBox cbRegGrid;
		private TextBox tbRegAcc;

		private static readonly SheetCorner[] corners = { SheetCorner.LowerLeft, SheetCorner.LowerRight, SheetCorner.UpperLeft, SheetCorner.UpperRight };

		public ZigZagForm()
		{
			Text = "Zigzag";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(260, 230);

			GroupBox gbPattern = new GroupBox() { Text = "Pattern", Left = 8, Top = 8, Width = 120, Height = 70 };
			rbZigZag = new RadioButton() { Text = "Zigzag", Left = 8, Top = 18, Width = 100, Checked = true };
			rbRowByRow = new RadioButton() { Text = "Row by row", Left = 8, Top = 42, Width = 100 };
			gbPattern.Controls.AddRange(new Control[] { rbZigZag, rbRowByRow });

			GroupBox gbDirection = new GroupBox() { Text = "Direction", Left = 132, Top = 8, Width = 120, Height = 70 };
			rbHorizontal = new RadioButton() { Text = "Horizontal", Left = 8, Top = 18, Width = 100, Checked = true };
			rbVertical = new RadioButton() { Text = "Vertical", Left = 8, Top = 42, Width = 100 };
			gbDirection.Controls.AddRange(new Control[] { rbHorizontal, rbVertical });

			Label lCorner = new Label() { Text = "Start corner", Left = 8, Top = 92, Width = 100 };
			cbCorner = new ComboBox() { Left = 132, Top = 88, Width = 120, DropDownStyle = ComboBoxStyle.DropDownList };
			cbCorner.Items.AddRange(new object[] { "Lower left", "Lower right", "Upper left", "Upper right" });
			cbCorner.SelectedIndex = 0;

			cbRegGrid = new CheckBox() { Text = "Regular grid", Left = 8, Top = 122, Width = 120 };
			Label lAcc = new Label() { Text = "Grid accuracy", Left = 8, Top = 152, Width = 100 };
			tbRegAcc = new TextBox() { Left = 132, Top = 148, Width = 120, Text = "3" };
			cbRegGrid.CheckedChanged += delegate { tbRegAcc.Enabled = cbRegGrid.Checked; };
			tbRegAcc.Enabled = false;

			Button ok = new Button() { Text = "OK", Left = 92, Top = 192, Width = 75, DialogResult = DialogResult.OK };
			Button cancel = new Button() { Text = "Cancel", Left = 177, Top = 192, Width = 75, DialogResult = DialogResult.Cancel };
			AcceptButton = ok;
			CancelButton = cancel;

			Controls.AddRange(new Control[] { gbPattern, gbDirection, lCorner, cbCorner, cbRegGrid, lAcc, tbRegAcc, ok, cancel });
		}

		/// <summary>
		/// True for zigzag (every other row reversed), false for row by row.
		/// </summary>
		public bool ZigZag
		{
			get { return rbZigZag.Checked; }
			set { rbZigZag.Checked = value; rbRowByRow.Checked = !value; }
		}

		public bool Horizontal
		{
			get { return rbHorizontal.Checked; }
			set { rbHorizontal.Checked = value; rbVertical.Checked = !value; }
		}

		/// <summary>
		/// One of the four sheet corners; any other value selects the lower left one.
		/// </summary>
		public SheetCorner StartCorner
		{
			get { return corners[cbCorner.SelectedIndex]; }
			set { cbCorner.SelectedIndex = Math.Max(0, Array.IndexOf(corners, value)); }
		}

		public bool RegGrid
		{
			get { return cbRegGrid.Checked; }
			set { cbRegGrid.Checked = value; }
		}

		/// <summary>
		/// The grid accuracy; text that is no number reads as 3.
		/// </summary>
		public double RegAcc
		{
			get
			{
				double d;
				if (!double.TryParse(tbRegAcc.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out d))
					d = 3.0;
				return d;
			}
			set { tbRegAcc.Text = value.ToString(CultureInfo.CurrentCulture); }
		}
	}
}
