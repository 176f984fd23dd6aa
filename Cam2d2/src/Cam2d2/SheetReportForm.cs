/*
 * Shows a dialog that lists the file names in the drawing's unit folder (Model.MM when metric,
 * Model.IN otherwise) and lets the user filter and check them. It then either builds a sheet
 * report or exports a CSV. Each action rebuilds a .dig path in the Models subfolder from the text
 * of a checked item. It reads the file's material from its CAMVariables object and collects its
 * EntitySheet entities to total area and weight. The Report button picks the DORROTRAReport2 path
 * or the RunReport3 dataset path by the NewReports system variable. The list is filled on Shown
 * and refilled by ApplyFilter, and the select-all checkbox state is reapplied after each fill.
 */
using DORROTRA.Report2;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.Report3;

namespace Cam2d2
{
	#region Sheet Report Form
	/// <summary>
	/// Sheet Report Form
	/// </summary>
	public class SheetReportForm : Form
	{
		private IContainer components;
		private Panel panel1;
		private Button button3;
		private Button button2;
		private CheckBox checkBox1;
		/// <summary>
		/// Item text is a file name without extension; the report and export actions rebuild the
		/// .dig path from it.
		/// </summary>
		private ListView listView1;
		private ColumnHeader columnHeader1;
		private Panel panel2;
		private Button button4;
		private Button button1;
		private Label label3;
		private TextBox Thickness;
		private Label label2;
		private Label label1;
		private TextBox Material;
		private Button button5;

        /// <summary>
        /// Releases used resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// Constructor
        /// </summary>
        public SheetReportForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Lists every file in the folder whatever its extension, skipping only RECIPE. Files that
		/// differ only in extension appear as separate items with the same text.
		/// </summary>
		private void SheetReportForm_Shown(object sender, EventArgs e)
		{
			bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;
			string modelDirectory = CoreAPI.PathShared + @"Model.MM\";
			if (!metric)
				modelDirectory = CoreAPI.PathShared + @"Model.IN\";

			if (!Directory.Exists(modelDirectory))
				Directory.CreateDirectory(modelDirectory);

			foreach (string file in Directory.GetFiles(modelDirectory))
			{
				string name = Path.GetFileNameWithoutExtension(file);
				if (name == "RECIPE")
					continue;

				listView1.Items.Add(name);
			}

			// checkBox1 starts checked, so every item starts checked.
			for (int i = 0; i < listView1.Items.Count; i++)
				listView1.Items[i].Checked = checkBox1.Checked;
		}

		private void button2_Click(object sender, EventArgs e)
		{
			if (CoreAPI.SystemVariables.NewReports)
			{
				RunReportNewReport();
				return;
			}

			RunReportNew();
		}

		private void RunReportNew()
		{
			using (DORROTRAReport2 report = new DORROTRAReport2())
			{
				// The .dig files are read from the Models subfolder, not from the folder the list
				// was filled from.
				string sheetDirectory = CoreAPI.PathShared + (CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric ? @"Model.MM\Models\" : @"Model.IN\Models\");
				int sheetCount = 0;
				double totalArea = 0.0;
				double totalWeight = 0.0;

				// Checked entries whose .dig file is missing are skipped without a message.
				foreach (int index in listView1.CheckedIndices)
				{
					string fileName = sheetDirectory + listView1.Items[index].Text + ".dig";
					if (!File.Exists(fileName))
						continue;

					Stream stream = File.Open(fileName, FileMode.Open, FileAccess.Read);
					Drawing drawing = new Drawing();
					Extents2d extents = new Extents2d();
					FileReaderDIG reader = new FileReaderDIG();
					Point2d basePoint;
					reader.ReadStream(stream, drawing, drawing.ModelSpace, ref extents, out basePoint, true);
					stream.Close();

					// Files whose CAMVariables holds no material are skipped.
					Material2 mat = (drawing.DrawingObjects["CAMVariables"] as CAMVariables).Mat2;
					if (mat == null)
						continue;

					List<EntitySheet> sheets = new List<EntitySheet>();
					CoreAPI.TraverseEntities(drawing.ModelSpace.Data, delegate (LinkListNode<Entity> ent)
					{
						EntitySheet sheet = ent.Data as EntitySheet;
						if (sheet != null)
							sheets.Add(sheet);
					});

					foreach (EntitySheet sheet in sheets)
					{
						sheetCount++;
						// Area is in mm², and 1e-06 turns it into m²: a 3000 × 1500 mm sheet is
						// 4,500,000 mm², or 4.5 m².
						double area = sheet.Geometry.Area * 1e-06;
						totalArea += area;
						// Area times thickness in mm gives mm³, and 1e-09 turns that into m³. For
						// example, 4.5e6 × 2 × 7850 × 1e-09 = 70.65 kg, matching the kilogram unit
						// used below.
						totalWeight += sheet.Geometry.Area * mat.Thickness * mat.Density * 1e-09;

						List<Entity> entities = new List<Entity>();
						entities.Add(sheet);

						// Each sheet appends one value to each Sheet* field, in the same order for
						// every sheet.
						report.AddString("SheetMaterial", mat.Name, "");
						report.AddString("SheetQuality", mat.SelectedQuality.Name, "");
						report.AddDouble("SheetThickness", mat.Thickness, 3, false, "");
						report.AddEMF("SheetImage", entities, 300, 300, 300, 300, "");
						report.AddString("SheetName", sheet.Name, "");
						report.AddDouble("SheetWidth", sheet.Geometry.Extents.Width, UnitType.Millimeter, UnitType.Inch, 1, 2, true, true, "");
						report.AddDouble("SheetHeight", sheet.Geometry.Extents.Height, UnitType.Millimeter, UnitType.Inch, 1, 2, true, true, "");
						report.AddDouble("SheetArea", area, UnitType.SquareMeter, UnitType.SquareFoot, 3, 3, true, true, "");
						report.AddDouble("SheetWeight", sheet.Geometry.Area * mat.Thickness * mat.Density * 1e-09, UnitType.KiloGram, UnitType.USPound, 3, 3, true, true, "");
						report.AddString("SheetInfo", sheet.Info, "");
					}
				}

				// With nothing counted, the message is shown and the using block still disposes
				// the report.
				if (sheetCount <= 0)
				{
					MessageBox.Show("No sheets found");
					return;
				}

				report.AddInt("TotalCount", sheetCount, "");
				report.AddDouble("TotalArea", totalArea, UnitType.SquareMeter, UnitType.SquareFoot, 3, 3, true, true, "");
				report.AddDouble("TotalWeight", totalWeight, UnitType.KiloGram, UnitType.USPound, 3, 3, true, true, "");

				Directory.CreateDirectory(CoreAPI.PathShared + @"Reports\SheetReport\");
				// The template from PathRes overwrites the shared copy on every run.
				File.Copy(CoreAPI.PathRes + @"Reports\SheetReport\SheetReport.rtf", CoreAPI.PathShared + @"Reports\SheetReport\SheetReport.rtf", true);

				string reportFile;
				// The last chosen template name is read with SheetReport.rtf as the default. It is
				// saved back only if SelectReport succeeds, and only the file name is stored.
				using (UserConfig config = new UserConfig("SheetReport", false, false))
				{
					reportFile = config.String("ReportFile", "SheetReport.rtf");
				}

				if (!report.SelectReport(CoreAPI.PathShared + @"Reports\SheetReport\", ref reportFile))
					return;

				using (UserConfig config = new UserConfig("SheetReport", false, false))
				{
					config["ReportFile"] = Path.GetFileName(reportFile);
				}

				report.Run(reportFile, "", true, false, "");
			}
		}

		private void RunReportNewReport()
		{
			Material2 mat;
			Machine2 mac;
			// mat is replaced by each file's own material inside the loop below.
			CamAPI.GetMatMacOrDefault(out mat, out mac);

			Dictionary<string, Dictionary<string, MergeFieldFormat>> formats;
			DataSet data = RunReport3.CreateDataset(out formats);
			RunReport3.RegisterReport(data, null);
			RunReport3.RegisterMaterial(data);
			RunReport3.RegisterMachine(data);

			bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;
			// Both unit systems use the table and template key "Model.MM\".
			DataTable sheetTable = data.Tables[@"Model.MM\"];
			string sheetDirectory = CoreAPI.PathShared + @"Model.MM\Models\";
			if (!metric)
				sheetDirectory = CoreAPI.PathShared + @"Model.IN\Models\";

			int sheetCount = 0;
			double totalArea = 0.0;
			double totalWeight = 0.0;

			foreach (int index in listView1.CheckedIndices)
			{
				DataTable fileTable = data.Tables["Files"];
				string fileName = sheetDirectory + listView1.Items[index].Text + ".dig";
				if (!File.Exists(fileName))
					continue;

				Stream stream = File.Open(fileName, FileMode.Open, FileAccess.Read);
				Drawing drawing = new Drawing();
				Extents2d extents = new Extents2d();
				FileReaderDIG reader = new FileReaderDIG();
				Point2d basePoint;
				reader.ReadStream(stream, drawing, drawing.ModelSpace, ref extents, out basePoint, true);
				stream.Close();

				mat = (drawing.DrawingObjects["CAMVariables"] as CAMVariables).Mat2;
				if (mat == null)
					continue;

				List<EntitySheet> sheets = new List<EntitySheet>();
				CoreAPI.TraverseEntities(drawing.ModelSpace.Data, delegate (LinkListNode<Entity> ent)
				{
					EntitySheet sheet = ent.Data as EntitySheet;
					if (sheet != null)
						sheets.Add(sheet);
				});

				// These per-file totals feed one row in the Files table for each file read.
				double fileSheetCount = 0.0;
				double fileArea = 0.0;
				double fileWeight = 0.0;
				foreach (EntitySheet sheet in sheets)
				{
					DataRow sheetRow = sheetTable.Rows.Add();
					sheetCount++;
					fileSheetCount++;
					// Area stays in mm² here and is converted only when written to the Files and
					// Totals rows.
					double area = sheet.Geometry.Area;
					totalArea += area;
					fileArea += area;
					totalWeight += area * mat.Thickness * mat.Density * 1e-09;
					fileWeight += area * mat.Thickness * mat.Density * 1e-09;
					RunReport3.AddSheet(sheetRow, sheet, false, drawing, false);
				}

				// A row is added for every file read that has a material, even one with no sheets.
				DataRow fileRow = fileTable.Rows.Add();
				fileRow["Name"] = Path.GetFileNameWithoutExtension(fileName);
				fileRow["Count"] = fileSheetCount;
				// 4,500,000 mm² becomes 4.5 m² for metric drawings, or about 48.44 ft² otherwise.
				fileRow["Area"] = UnitConverter.Convert(fileArea, UnitType.SquareMillimeter, metric ? UnitType.SquareMeter : UnitType.SquareFoot);
				fileRow["Weight"] = UnitConverter.Convert(fileWeight, UnitType.KiloGram, metric ? UnitType.KiloGram : UnitType.USPound);
			}

			if (sheetCount <= 0)
			{
				MessageBox.Show("No sheets found");
				return;
			}

			DataRow totalRow = data.Tables["Totals"].Rows.Add();
			totalRow["Count"] = sheetCount;
			totalRow["Area"] = UnitConverter.Convert(totalArea, UnitType.SquareMillimeter, metric ? UnitType.SquareMeter : UnitType.SquareFoot);
			totalRow["Weight"] = UnitConverter.Convert(totalWeight, UnitType.KiloGram, metric ? UnitType.KiloGram : UnitType.USPound);

			// An empty template name skips running the report.
			string template = RunReport3.SelectTemplate(@"Model.MM\");
			if (template != "")
				RunReport3.RunReport(@"Model.MM\", template, "", data, formats, false, false, false, null);
		}

		private void checkBox1_CheckedChanged(object sender, EventArgs e)
		{
			for (int i = 0; i < listView1.Items.Count; i++)
				listView1.Items[i].Checked = checkBox1.Checked;
		}

		/// <summary>
		/// Clears both filters and rebuilds the list unfiltered.
		/// </summary>
		private void button4_Click(object sender, EventArgs e)
		{
			Material.Text = "";
			Thickness.Text = "";
			ApplyFilter();
		}

		/// <summary>
		/// Rebuilds the list from the folder on each call. Thickness is matched as raw,
		/// case-sensitive substring text, so "2" also matches names containing "12" or "2.5".
		/// Material is compared in upper case on both sides, so its match ignores case.
		/// </summary>
		private void ApplyFilter()
		{
			string materialFilter = Material.Text.ToUpperInvariant();
			string thicknessFilter = Thickness.Text;

			listView1.Items.Clear();

			bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;
			string modelDirectory = CoreAPI.PathShared + @"Model.MM\";
			if (!metric)
				modelDirectory = CoreAPI.PathShared + @"Model.IN\";

			foreach (string file in Directory.GetFiles(modelDirectory))
			{
				string name = Path.GetFileNameWithoutExtension(file);
				if (name == "RECIPE")
					continue;
				if (thicknessFilter != "" && !name.Contains(thicknessFilter))
					continue;
				if (materialFilter != "" && !name.ToUpperInvariant().Contains(materialFilter))
					continue;

				listView1.Items.Add(name);
			}

			for (int i = 0; i < listView1.Items.Count; i++)
				listView1.Items[i].Checked = checkBox1.Checked;
		}

		private void button1_Click(object sender, EventArgs e)
		{
			ApplyFilter();
		}

		/// <summary>
		/// An empty box is accepted. Text that does not parse as an invariant-culture number
		/// cancels the focus change, so "2.5" passes and "2,5" does not. The parsed value itself is
		/// discarded.
		/// </summary>
		private void Thickness_Validating(object sender, CancelEventArgs e)
		{
			if (Thickness.Text == "")
				return;

			double value;
			if (!double.TryParse(Thickness.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
				e.Cancel = true;
		}

		/// <summary>
		/// Writes one semicolon-separated line per sheet, with no header and no quoting. Each line
		/// holds material, quality, thickness, length unit, sheet name, info, weight and weight
		/// unit.
		/// </summary>
		private void button5_Click(object sender, EventArgs e)
		{
			bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;
			string sheetDirectory = CoreAPI.PathShared + @"Model.MM\Models\";
			if (!metric)
				sheetDirectory = CoreAPI.PathShared + @"Model.IN\Models\";

			string kilogramSymbol = UnitConverter.Units[UnitType.KiloGram].Symbol;
			string poundSymbol = UnitConverter.Units[UnitType.USPound].Symbol;
			string millimeterSymbol = UnitConverter.Units[UnitType.Millimeter].Symbol;
			string inchSymbol = UnitConverter.Units[UnitType.Inch].Symbol;
			string weightUnit = metric ? kilogramSymbol : poundSymbol;
			string lengthUnit = metric ? millimeterSymbol : inchSymbol;

			StringBuilder csv = new StringBuilder();
			foreach (int index in listView1.CheckedIndices)
			{
				string fileName = sheetDirectory + listView1.Items[index].Text + ".dig";
				if (!File.Exists(fileName))
					continue;

				Stream stream = File.Open(fileName, FileMode.Open, FileAccess.Read);
				Drawing drawing = new Drawing();
				Extents2d extents = new Extents2d();
				FileReaderDIG reader = new FileReaderDIG();
				Point2d basePoint;
				reader.ReadStream(stream, drawing, drawing.ModelSpace, ref extents, out basePoint, true);
				stream.Close();

				Material2 mat = (drawing.DrawingObjects["CAMVariables"] as CAMVariables).Mat2;
				if (mat == null)
					continue;

				// Each sheet is paired with the extents read during traversal, and these pairs are
				// what IsPartInsideSheet checks parts against.
				List<Pair<EntitySheet, Extents2d>> sheets = new List<Pair<EntitySheet, Extents2d>>();
				List<EntityPart> parts = new List<EntityPart>();
				CoreAPI.TraverseEntities(drawing.ModelSpace.Data, delegate (LinkListNode<Entity> ent)
				{
					if (ent.Data is EntitySheet)
					{
						EntitySheet sheet = ent.Data as EntitySheet;
						sheets.Add(new Pair<EntitySheet, Extents2d>(sheet, sheet.Geometry.Extents));
						return;
					}
					if (ent.Data is EntityPart)
						parts.Add(ent.Data as EntityPart);
				});

				foreach (Pair<EntitySheet, Extents2d> sheet in sheets)
				{
					// The sheet weight is reduced by the outer area of each part found inside it.
					// For example, (4.5e6 − 1e6) mm² × 2 mm × 7850 × 1e-09 = 54.95 kg. A negative
					// result is clamped to 0.
					double weight = sheet.First.Geometry.Area * mat.Thickness * mat.Density * 1e-09;
					foreach (EntityPart part in parts)
					{
						if (CamAPI.IsPartInsideSheet(part, sheet))
							weight -= part.Part.Part.Original.AreaOuter * mat.Thickness * mat.Density * 1e-09;
					}
					if (weight < 0.0)
						weight = 0.0;

					double displayWeight = UnitConverter.Convert(weight, UnitType.KiloGram, metric ? UnitType.KiloGram : UnitType.USPound);
					double displayThickness = UnitConverter.Convert(mat.Thickness, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
					// ToString("0.00") uses the current culture, so the decimal separator may be a
					// comma.
					csv.AppendLine(mat.Name + ";" + mat.SelectedQuality.Name + ";" + displayThickness.ToString("0.00") + ";" + lengthUnit + ";" + sheet.First.Name + ";" + sheet.First.Info + ";" + displayWeight.ToString("0.00") + ";" + weightUnit);
				}
			}

			// The dialog appears even when no lines were built, and cancelling discards the text.
			using (SaveFileDialog dialog = new SaveFileDialog())
			{
				dialog.Filter = "CSV files (*.csv)|*.csv";
				dialog.DefaultExt = "csv";
				dialog.OverwritePrompt = true;
				dialog.AddExtension = true;
				if (dialog.ShowDialog() != DialogResult.OK)
					return;

				File.WriteAllText(dialog.FileName, csv.ToString());
			}
		}

		/// <summary>
		/// The Report button is the AcceptButton, so Enter runs the report. The Cancel button
		/// closes the dialog with DialogResult.Cancel. The Shown handler that fills the list is
		/// attached here.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel1 = new Panel();
			this.checkBox1 = new CheckBox();
			this.button3 = new Button();
			this.button2 = new Button();
			this.listView1 = new ListView();
			this.columnHeader1 = new ColumnHeader();
			this.panel2 = new Panel();
			this.button4 = new Button();
			this.button1 = new Button();
			this.label3 = new Label();
			this.Thickness = new TextBox();
			this.label2 = new Label();
			this.label1 = new Label();
			this.Material = new TextBox();
			this.button5 = new Button();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.button5);
			this.panel1.Controls.Add(this.checkBox1);
			this.panel1.Controls.Add(this.button3);
			this.panel1.Controls.Add(this.button2);
			this.panel1.Dock = DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 440);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(472, 38);
			this.panel1.TabIndex = 0;
			// 
			// checkBox1
			// 
			this.checkBox1.AutoSize = true;
			this.checkBox1.Checked = true;
			this.checkBox1.CheckState = CheckState.Checked;
			this.checkBox1.Location = new System.Drawing.Point(12, 11);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(15, 14);
			this.checkBox1.TabIndex = 3;
			this.checkBox1.UseVisualStyleBackColor = true;
			this.checkBox1.CheckedChanged += new EventHandler(this.checkBox1_CheckedChanged);
			// 
			// button3
			// 
			this.button3.DialogResult = DialogResult.Cancel;
			this.button3.Location = new System.Drawing.Point(239, 6);
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size(75, 23);
			this.button3.TabIndex = 2;
			this.button3.Text = "Cancel";
			this.button3.UseVisualStyleBackColor = true;
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(158, 6);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(75, 23);
			this.button2.TabIndex = 1;
			this.button2.Text = "Report";
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new EventHandler(this.button2_Click);
			// 
			// listView1
			// 
			this.listView1.CheckBoxes = true;
			this.listView1.Columns.AddRange(new ColumnHeader[] { this.columnHeader1 });
			this.listView1.Dock = DockStyle.Fill;
			this.listView1.FullRowSelect = true;
			this.listView1.GridLines = true;
			this.listView1.HeaderStyle = ColumnHeaderStyle.None;
			this.listView1.HideSelection = false;
			this.listView1.LabelWrap = false;
			this.listView1.Location = new System.Drawing.Point(0, 65);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(472, 375);
			this.listView1.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.listView1.TabIndex = 2;
			this.listView1.UseCompatibleStateImageBehavior = false;
			this.listView1.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Width = 300;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.button4);
			this.panel2.Controls.Add(this.button1);
			this.panel2.Controls.Add(this.label3);
			this.panel2.Controls.Add(this.Thickness);
			this.panel2.Controls.Add(this.label2);
			this.panel2.Controls.Add(this.label1);
			this.panel2.Controls.Add(this.Material);
			this.panel2.Dock = DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(472, 65);
			this.panel2.TabIndex = 3;
			// 
			// button4
			// 
			this.button4.Location = new System.Drawing.Point(361, 36);
			this.button4.Name = "button4";
			this.button4.Size = new System.Drawing.Size(75, 23);
			this.button4.TabIndex = 7;
			this.button4.Text = "Clear";
			this.button4.UseVisualStyleBackColor = true;
			this.button4.Click += new EventHandler(this.button4_Click);
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(361, 8);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(75, 23);
			this.button1.TabIndex = 6;
			this.button1.Text = "Apply";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new EventHandler(this.button1_Click);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(252, 21);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(56, 13);
			this.label3.TabIndex = 5;
			this.label3.Text = "Thickness";
			// 
			// Thickness
			// 
			this.Thickness.Location = new System.Drawing.Point(252, 39);
			this.Thickness.Name = "Thickness";
			this.Thickness.Size = new System.Drawing.Size(79, 20);
			this.Thickness.TabIndex = 4;
			this.Thickness.Validating += new CancelEventHandler(this.Thickness_Validating);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(58, 21);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(44, 13);
			this.label2.TabIndex = 3;
			this.label2.Text = "Material";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(13, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(29, 13);
			this.label1.TabIndex = 2;
			this.label1.Text = "Filter";
			// 
			// Material
			// 
			this.Material.Location = new System.Drawing.Point(58, 39);
			this.Material.Name = "Material";
			this.Material.Size = new System.Drawing.Size(188, 20);
			this.Material.TabIndex = 0;
			// 
			// button5
			// 
			this.button5.Location = new System.Drawing.Point(385, 6);
			this.button5.Name = "button5";
			this.button5.Size = new System.Drawing.Size(75, 23);
			this.button5.TabIndex = 4;
			this.button5.Text = "Export";
			this.button5.UseVisualStyleBackColor = true;
			this.button5.Click += new EventHandler(this.button5_Click);
			// 
			// SheetReportForm
			// 
			this.AcceptButton = this.button2;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.button3;
			this.ClientSize = new System.Drawing.Size(472, 478);
			this.Controls.Add(this.listView1);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SheetReportForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Sheet Report";
			this.Shown += new EventHandler(this.SheetReportForm_Shown);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this.ResumeLayout(false);
		}
	}
	#endregion
}
