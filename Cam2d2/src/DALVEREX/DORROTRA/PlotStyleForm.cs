/*
 * A modal dialog that edits a PlotStyle in place, with one grid row for each color index from 1 to
 * 255, so grid row i always stands for index i+1. The grid holds no real data:
 * dataGridView1_CellPainting draws every cell straight from the PlotStyle.Color and
 * PlotStyle.Penwidth arrays. The buttons and double-clicks write into those arrays for all
 * selected rows, then invalidate the grid so it repaints. Those writes take effect at once, so
 * Cancel only leaves ColorMode unchanged. The caller must set PlotStyle before the form loads, and
 * "save as" (button1) registers a renamed copy with a CommandPlotPDF2 parent.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.DORROTRA.CAD;
using System.Globalization;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
	/// <summary>
	/// Pen set dialog.
	/// </summary>
	public class PlotStyleForm : Form
	{
    
		private System.Windows.Forms.Button OkButton;
		private System.Windows.Forms.Button CancelBtn;
		DataGridView dataGridView1;
        Button SelPlotColor;
        Button SelLineWeight;
        ComboBox comboBox1;
        Label label1;
        private Button button1;
        DataGridViewTextBoxColumn ColColor;
        DataGridViewTextBoxColumn ColPlotColor;
        DataGridViewTextBoxColumn ColLineweight;
        DataGridViewTextBoxColumn UsageColumn;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Owning form; button1_Click uses it only when it is a CommandPlotPDF2, to add the new
        /// named copy there.
        /// </summary>
        Form parent;

		/// <summary>
		/// Copied into the window title on Load.
		/// </summary>
		public string Caption = "";
        /// <summary>
        /// Edited directly rather than as a copy; it must be non-null before Load, because Load
        /// reads its ColorMode.
        /// </summary>
        public PlotStyle PlotStyle;
        /// <summary>
        /// Only disables OK; the color and line weight buttons still modify PlotStyle.
        /// </summary>
        public bool ReadOnly;

        public PlotStyleForm(Form parent)
		{
			InitializeComponent();
            // Runs after InitializeComponent so that all controls exist when they are translated.
            Translator.TranslateForm(this, translateStatusStrip: true);
			this.parent = parent;
        }
    
		private void ModalDialog2_Load(object sender, EventArgs e)
		{
            dataGridView1.Rows.Clear();
            // Index 0 gets no row, which gives the row i → index i+1 mapping used in every
            // handler.
            for ( int i = 1; i < 256; i++ )
            {
                int ni = dataGridView1.Rows.Add();
                DataGridViewRow row = dataGridView1.Rows[ni];
                // These texts are never shown, because CellPainting sets e.Handled and draws the
                // cells itself.
                row.Cells[0].Value = "Color " + i;
                row.Cells[1].Value = "Color " + i;
            }
            OkButton.Enabled = !ReadOnly;
            Text = Caption;

			// Combo mapping is 0 black and white, 1 grayscale, 2 for any other mode;
			// OkButton_Click applies the reverse mapping.
			if (PlotStyle.ColorMode == PlotColorMode.BlackAndWhite)
			{
				comboBox1.SelectedIndex = 0;
			}
			else if (PlotStyle.ColorMode == PlotColorMode.GrayScale)
			{
				comboBox1.SelectedIndex = 1;
			}
			else
			{
				comboBox1.SelectedIndex = 2;
            }
		}
    
		private void SelPlotColor_Click(object sender, EventArgs e)
		{
			// The color dialog starts at Foreground, and the chosen index is written to every
			// selected row, not only the clicked one.
			int sel_coloridx = CadColor.Foreground;

			if (ColorForm.SelectColor(LTF.Color, false, false, ref sel_coloridx, false))
			{
				for (int i = 0; i < dataGridView1.RowCount; i++ )
				{
					if ( dataGridView1.Rows[i].Selected )
					{
                        // row 0 is the 2d. It's not in the table.
                        int colorIndex = i + 1;
						// For example, the first grid row (i = 0) writes Color[1].
						PlotStyle.Color[colorIndex] = sel_coloridx;
					}	
				}					
			}
            // Forces a repaint, since the cells read the arrays only at paint time.
            dataGridView1.Invalidate();

		}
    
		private void CancelButton_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}
    
		private void OkButton_Click(object sender, EventArgs e)
		{
            // The combo choice reaches PlotStyle only here, on OK.
            if (comboBox1.SelectedIndex == 0)
                PlotStyle.ColorMode = PlotColorMode.BlackAndWhite;
            else if (comboBox1.SelectedIndex == 1)
                PlotStyle.ColorMode = PlotColorMode.GrayScale;
            else 
                PlotStyle.ColorMode = PlotColorMode.Color;

            DialogResult = DialogResult.OK;
        }

        private void PaintColorCell(Graphics g, Rectangle r, int idx)
        {
            // Draws the color swatch 4 px from the left edge, then the index number at Left + 25,
            // centred vertically.
            CoreUtil.DrawColorBlob(g, idx, r.Left + 4, r.Top + r.Height / 2 - 8);     

            string colorNumber = idx.ToString();
            SizeF sizef = g.MeasureString(colorNumber, dataGridView1.Font);
            g.DrawString(colorNumber, dataGridView1.Font, Brushes.Blue, 
                r.Left + 25, r.Top + r.Height / 2 - (int)(sizef.Height / 2f));
        }

        private void dataGridView1_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // RowIndex −1 is the header row, which keeps its default painting.
            if (e.RowIndex < 0)
                return;

            // Paints the background only, including the selection highlight; the content is drawn
            // below.
            e.PaintBackground(e.CellBounds, true);

            int idx;
            // Column 0 shows the fixed index, while column 1 shows its mapped plot color; for grid
            // row 4, column 0 shows 5 and column 1 shows Color[5].
            if (e.ColumnIndex == 0)
                idx = e.RowIndex + 1;               // 2D, 3D columns can't be changed
            else
                idx = PlotStyle.Color[e.RowIndex + 1];
            if (e.ColumnIndex <= 1)
            {
                PaintColorCell(e.Graphics, e.CellBounds, idx);           
            }
            else if (e.ColumnIndex == 2)
            {
                // The width is shown with 3 decimals in the small linear unit that matches the
                // drawing's linear units.
                double val = PlotStyle.Penwidth[e.RowIndex + 1];
                Drawing dwg = CoreAPI.CurrentDrawing;
                Rectangle r = e.CellBounds;
                Graphics gi = e.Graphics;
                string width = Format.DistToString(dwg, val, 3, false, true, 
                    CoreAPI.SmallLinearUnit(dwg.Variables.LinearUnits));
                SizeF sizef = gi.MeasureString(width, dataGridView1.Font);
                gi.DrawString(width, dataGridView1.Font, Brushes.Blue, r.Left + 2, r.Top + r.Height / 2 
                    - (int)(sizef.Height / 2f));
            }
            else if (e.ColumnIndex == 3)
            {
                // Only the listed indices get a usage label; every other row leaves this cell
                // blank.
                int ridx = e.RowIndex + 1;      // row 0 is 2d, not in table
                string use = null;
                switch (ridx)
                {
                    case 10: use = LTF.Quality + ": " + LTF.XRough; break;
                    case 170: use = LTF.Quality + ": " + LTF.Rough; break;
                    case 90: use = LTF.Quality + ": " + LTF.Medium; break;
                    case 130: use = LTF.Quality + ": " + LTF.Fine; break;
                    case 210: use = LTF.Quality + ": " + LTF.XFine; break;
                    case (int)ColorIndex.Cutting: use = LTF.Cutting; break;
                    case (int)ColorIndex.Marking: use = LTF.Marking; break;
                    case (int)ColorIndex.Sheet: use = LTF.Sheet; break;
                    case (int)ColorIndex.Rapid: use = LTF.Rapid; break;
                    case (int)ColorIndex.Lead: use = LTF.Lead; break;
                    case (int)ColorIndex.Part: use = LTF.Part; break;
                    case (int)ColorIndex.Inkjet: use = LTF.Inkjet; break;
                    case (int)ColorIndex.CutOrder: use = LTF.CutOrder; break;
                    case (int)ColorIndex.SuppressedPart: use = "Suppressed " + LTF.Part; break;
                }
                if (use != null)
                {
                    Graphics gi = e.Graphics;
                    SizeF sizef = gi.MeasureString(use, dataGridView1.Font);
                    Rectangle r = e.CellBounds;
                    gi.DrawString(use, dataGridView1.Font, Brushes.Blue, r.Left + 2, r.Top + r.Height / 2 
                        - (int)(sizef.Height / 2f));
                }
            }
            // Suppresses default content painting, so the cell Value strings are never drawn.
            e.Handled = true;
        }

        /// <summary>
        /// Returns the first selected row in grid order, or null when none is selected.
        /// </summary>
        DataGridViewRow FindASelectedRow()
        {
            for (int i = 0; i < dataGridView1.RowCount; i++)
			{
				DataGridViewRow row = dataGridView1.Rows[i];
				if ( row.Selected )
				{
                    return row;
                }
			}
            return null;
        }

        private void SelLineWeight_Click(object sender, EventArgs e)
		{
            // The first selected row supplies the starting text, but the entered value is applied
            // to every selected row.
            DataGridViewRow row = FindASelectedRow();
            if (row == null)
                return;
            int col_nr = row.Index + 1;

            Drawing dwg = CoreAPI.CurrentDrawing;
            var smallunit = CoreAPI.SmallLinearUnit(dwg.Variables.LinearUnits);

			var val = Format.DistToString(dwg, PlotStyle.Penwidth[col_nr], dwg.Variables.LinearPrecision, false, false, smallunit);

			// Keeps prompting until the value parses or the user cancels; each invalid entry shows
			// a message and asks again.
			while (InputStringForm.Show(LTF.Lineweight, "", ref val, true, false, false))
			{
				double pw;
                // Parsing uses the invariant culture, so the decimal separator must be '.', and
                // negative values are rejected.
                if (!double.TryParse(val, NumberStyles.Float, CultureInfo.InvariantCulture, out pw)
                    || pw < 0)
				{
					MessageBox.Show(LTF.InvalidValue);
				}
				else
				{
                    // Input is in the drawing's small unit; converting to millimetres keeps
                    // Penwidth in one unit whatever the display unit is.
                    pw = UnitConverter.Convert(pw, smallunit, UnitType.Millimeter);
                    for (int i = 0; i < dataGridView1.RowCount; i++)
                    {
                        if (dataGridView1.Rows[i].Selected)
                        {
                            // row 0 is the 2d. It's not in the table.
                            int colorIndex = i + 1;
                            PlotStyle.Penwidth[colorIndex] = pw;
                        }
                    }
                    dataGridView1.Invalidate();
					// Leaves the prompt loop after a successful update.
					return;
				}
			}
		}

        private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Ignores double-clicks on the header row.
            if (e.RowIndex < 0)
                return;
            // If double-clicked on lineweight
            if ( e.ColumnIndex == 2 )
            {
                // Column 2 edits the line weight; every other column, including usage, opens the
                // color picker.
                SelLineWeight_Click(sender, null);
            }
            else
            {
                // double click on color
                SelPlotColor_Click(sender, null);
            }
        }

        /// <summary>
        /// Intentionally empty; the selection is read only in OkButton_Click.
        /// </summary>
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void button1_Click(object sender, EventArgs e)
        {
            var s = "";

            // Loops until a name passes ValidateObjectName (which may adjust s through ref) or the
            // user cancels.
            while (InputStringForm.Show(LTF.Name, "", ref s, true, false, false))
            {
                if ( !CoreUtil.ValidateObjectName(ref s) )
                {
                    MessageBox.Show(LTF.InvalidValue);
                }
                else
                {
                    // Copies the current PlotStyle, including edits made in this dialog, under the
                    // new name.
                    var ps = new PlotStyle(PlotStyle) { Name = s };

                    // With any other parent, the copy is not stored anywhere.
                    if (parent is CommandPlotPDF2)
                    {
                        var cp = parent as CommandPlotPDF2;
                        cp.PlotStylesList.Items.Add(ps);
                        cp.plotstyles.Add(ps);
                        cp.PlotStylesList.SelectedItem = ps;
                        // Adds the copy to both the visible list and the backing collection,
                        // selects it, then persists the styles.
                        cp.SavePlotStyles();
                    }

                    // Closes without setting DialogResult to OK, so the ColorMode choice in the
                    // combo box is not applied to PlotStyle.
                    Close();
                    return;
                }
            }
        }

        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DALVEREX.DORROTRA.PlotStyleForm));
            this.OkButton = new System.Windows.Forms.Button();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.ColColor = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColPlotColor = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColLineweight = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.UsageColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SelPlotColor = new System.Windows.Forms.Button();
            this.SelLineWeight = new System.Windows.Forms.Button();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // OkButton
            // 
            resources.ApplyResources(this.OkButton, "OkButton");
            this.OkButton.Name = "OkButton";
            this.OkButton.UseVisualStyleBackColor = true;
            this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // CancelBtn
            // 
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.CancelBtn, "CancelBtn");
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.UseVisualStyleBackColor = true;
            this.CancelBtn.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeColumns = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColColor,
            this.ColPlotColor,
            this.ColLineweight,
            this.UsageColumn});
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellDoubleClick);
            this.dataGridView1.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dataGridView1_CellPainting);
            // 
            // ColColor
            // 
            this.ColColor.Frozen = true;
            resources.ApplyResources(this.ColColor, "ColColor");
            this.ColColor.Name = "ColColor";
            this.ColColor.ReadOnly = true;
            // 
            // ColPlotColor
            // 
            this.ColPlotColor.Frozen = true;
            resources.ApplyResources(this.ColPlotColor, "ColPlotColor");
            this.ColPlotColor.Name = "ColPlotColor";
            this.ColPlotColor.ReadOnly = true;
            // 
            // ColLineweight
            // 
            resources.ApplyResources(this.ColLineweight, "ColLineweight");
            this.ColLineweight.Name = "ColLineweight";
            this.ColLineweight.ReadOnly = true;
            // 
            // UsageColumn
            // 
            this.UsageColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.UsageColumn, "UsageColumn");
            this.UsageColumn.Name = "UsageColumn";
            this.UsageColumn.ReadOnly = true;
            // 
            // SelPlotColor
            // 
            resources.ApplyResources(this.SelPlotColor, "SelPlotColor");
            this.SelPlotColor.Name = "SelPlotColor";
            this.SelPlotColor.UseVisualStyleBackColor = true;
            this.SelPlotColor.Click += new System.EventHandler(this.SelPlotColor_Click);
            // 
            // SelLineWeight
            // 
            resources.ApplyResources(this.SelLineWeight, "SelLineWeight");
            this.SelLineWeight.Name = "SelLineWeight";
            this.SelLineWeight.UseVisualStyleBackColor = true;
            this.SelLineWeight.Click += new System.EventHandler(this.SelLineWeight_Click);
            // 
            // comboBox1
            // 
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Items.AddRange(new object[] {
            resources.GetString("comboBox1.Items"),
            resources.GetString("comboBox1.Items1"),
            resources.GetString("comboBox1.Items2")});
            resources.ApplyResources(this.comboBox1, "comboBox1");
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // PlotStyleForm
            // 
            this.AcceptButton = this.OkButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CancelBtn;
            this.Controls.Add(this.button1);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.SelLineWeight);
            this.Controls.Add(this.SelPlotColor);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.OkButton);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PlotStyleForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.ModalDialog2_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}


    /// <summary>
    /// Holds a plot color and a pen width for each of the 256 color indices 0–255, together with
    /// the color and line weight modes.
    /// </summary>
    [Serializable]
    public class PlotStyle
    {
        public string Name;
        /// <summary>
        /// Maps a drawing color index to the color index used when plotting.
        /// </summary>
        public int[] Color = new int[256];
        /// <summary>
        /// Pen width for each color index; the form stores these values in millimetres.
        /// </summary>
        public double[] Penwidth = new double[256];
        public PlotColorMode ColorMode = PlotColorMode.GrayScale;
        public PlotLineWeightMode LineWeightMode;
        public bool IsReportStyle;

        /// <summary>
        /// Leaves Name null and every Color and Penwidth entry at 0.
        /// </summary>
        public PlotStyle() { }
        /// <summary>
        /// Starts with an identity color map and 0.25 for every width, then overrides individual
        /// entries.
        /// </summary>
        public PlotStyle(string name, bool reportStyle)
        {
            Name = name;
            for (int i = 0; i < Color.Length; i++)
            {
                Color[i] = i;
                Penwidth[i] = 0.25;
            }

            Color[(int)ColorIndex.Part] = 254;

            Penwidth[1] = 0.25;     // cutting
            Penwidth[2] = 0.18;     // marking
            Penwidth[3] = 0.25;     // unused
            Penwidth[4] = 0.35;     // mark engraving
            Penwidth[5] = 0.25;     // rapid (travel)
            Penwidth[7] = 0.6;      // cut contour
            Penwidth[8] = 0.25;
            // Report styles widen the five quality indices to 0.9 and switch to Color mode.
            if (reportStyle)
            {
                IsReportStyle = reportStyle;
                Penwidth[10] = Penwidth[90] = Penwidth[130] = Penwidth[170] = Penwidth[210] = 0.9; // quality colors
                ColorMode = PlotColorMode.Color;
            }
        }
        /// <summary>
        /// Copies element by element, so the new style gets its own arrays and editing it leaves ps
        /// unchanged.
        /// </summary>
        public PlotStyle(PlotStyle ps)
        {
            Name = ps.Name;
            // Reads ps arrays up to index 255, so ps must have arrays of at least 256 entries.
            for (int i = 0; i < Color.Length; i++)
            {
                Color[i] = ps.Color[i];
                Penwidth[i] = ps.Penwidth[i];
            }
            ColorMode = ps.ColorMode;
            LineWeightMode = ps.LineWeightMode;
        }

        /// <summary>
        /// Returns Name so that list controls display the style by its name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Stores plot settings; the style is referenced by name through the PlotStyle string, not by
    /// object.
    /// </summary>
    public class PageSetup
    {
        public string Name;
        public string PlotterName = "";
        public int PlotArea;            // 0: Display, 1: Drawing, 2: View, 4: Window
        public bool Landscape;
        public Genamo.Point2d WindowP1 = Genamo.Point2d.Origo;
        public Genamo.Point2d WindowP2 = Genamo.Point2d.Origo;
        public double ScalePlotterUnits = 1;
        public double ScaleDrawingUnits = 1;
        public bool CenterOnPage = true;
        public string PlotStyle = "";
        public int Copies = 1;
        public bool ScaleFitOnPage = false;
        public double OffsetX; // in mm
        public double OffsetY; // in mm
        public System.Drawing.Printing.PaperSource Source;

        public PageSetup()
        {
        }
        /// <summary>
        /// The parameter shadows the field, so the assignment must go through this.
        /// </summary>
        public PageSetup(string Name)
        {
            this.Name = Name;
        }

        /// <summary>
        /// Lets list controls show the setup by its Name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }

}
