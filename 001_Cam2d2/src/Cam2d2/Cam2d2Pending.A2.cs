using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	/// <summary>
	/// Shows the program's folders, each with whether it exists and can be written to; GetRow
	/// gives one such line (the bug report lists its folders with it).
	/// </summary>
	public class CheckFoldersForm : System.Windows.Forms.Form
	{
		public CheckFoldersForm()
		{
			Text = "Folders";
			ClientSize = new System.Drawing.Size(700, 300);
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			System.Text.StringBuilder rows = new System.Text.StringBuilder();
			rows.AppendLine(GetRow("Shared", CoreAPI.PathShared));
			rows.AppendLine(GetRow("Data", CoreAPI.PathData));
			rows.AppendLine(GetRow("Bin", CoreAPI.PathBin));
			rows.AppendLine(GetRow("LSP", CoreAPI.PathLSP));
			rows.AppendLine(GetRow("Resources", CoreAPI.PathRes));
			rows.AppendLine(GetRow("Root", CoreAPI.PathRoot));
			rows.AppendLine(GetRow("Templates", CoreAPI.PathTemplates));
			System.Windows.Forms.TextBox box = new System.Windows.Forms.TextBox()
			{
				Multiline = true, ReadOnly = true, ScrollBars = System.Windows.Forms.ScrollBars.Both, WordWrap = false,
				Dock = System.Windows.Forms.DockStyle.Fill, Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9),
				Text = rows.ToString()
			};
			Controls.Add(box);
		}

		/// <summary>
		/// The name, the folder, and whether the folder exists and can be written to (a file is
		/// made and deleted there to find out).
		/// </summary>
		public static string GetRow(string name, string folder)
		{
			string state;
			if (string.IsNullOrEmpty(folder))
				state = "not set";
			else if (!System.IO.Directory.Exists(folder))
				state = "missing";
			else
			{
				try
				{
					string probe = System.IO.Path.Combine(folder, System.Guid.NewGuid().ToString("N") + ".tmp");
					System.IO.File.WriteAllText(probe, "");
					System.IO.File.Delete(probe);
					state = "ok";
				}
				catch (System.Exception)
				{
					state = "read only";
				}
			}
			return name + ": " + folder + " (" + state + ")";
		}
	}
}

namespace Cam2d2
{
	/// <summary>
	/// The text filter of part creation (which texts may name a part; patterns as CreatePartForm
	/// matches them) and the map that reads a part text into its name, quantity, customer and
	/// date: the text is cut at the separator and each piece is taken as the field the map names
	/// at its place (name, qty, customer, date; any other word skips the piece). Both are kept in
	/// the CAM settings ("TextFilter", "TextMap", "TextMapSeparator").
	/// </summary>
	public class CreatePartNameFilterMapForm : System.Windows.Forms.Form
	{
		System.Windows.Forms.TextBox filter, map, separator;

		public CreatePartNameFilterMapForm()
		{
			Text = "Part text";
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(360, 150);
			MinimizeBox = MaximizeBox = false;
			filter = AddRow("Filter", 10);
			map = AddRow("Map", 40);
			separator = AddRow("Separator", 70);
			System.Windows.Forms.Button ok = new System.Windows.Forms.Button() { Text = LTF.OK, Left = 190, Top = 110, DialogResult = System.Windows.Forms.DialogResult.OK };
			System.Windows.Forms.Button cancel = new System.Windows.Forms.Button() { Text = LTF.Cancel, Left = 275, Top = 110, DialogResult = System.Windows.Forms.DialogResult.Cancel };
			Controls.Add(ok);
			Controls.Add(cancel);
			AcceptButton = ok;
			CancelButton = cancel;
			using (UserConfig cfg = new UserConfig(CamAPI.AppName, false, false))
			{
				filter.Text = cfg.String("TextFilter", "");
				map.Text = cfg.String("TextMap", "name");
				separator.Text = cfg.String("TextMapSeparator", ";");
			}
		}

		System.Windows.Forms.TextBox AddRow(string label, int top)
		{
			Controls.Add(new System.Windows.Forms.Label() { Text = label, Left = 10, Top = top + 3, Width = 80 });
			System.Windows.Forms.TextBox box = new System.Windows.Forms.TextBox() { Left = 95, Top = top, Width = 255 };
			Controls.Add(box);
			return box;
		}

		/// <summary>
		/// Shows the form; on OK the filter and the map are kept. True then.
		/// </summary>
		public static bool Apply()
		{
			using (CreatePartNameFilterMapForm form = new CreatePartNameFilterMapForm())
			{
				if (form.ShowDialog() != System.Windows.Forms.DialogResult.OK)
					return false;
				using (UserConfig cfg = new UserConfig(CamAPI.AppName, false, false))
				{
					cfg["TextFilter"] = form.filter.Text;
					cfg["TextMap"] = form.map.Text;
					cfg["TextMapSeparator"] = form.separator.Text;
				}
				return true;
			}
		}

		/// <summary>
		/// Reads a part text by the map kept; a field the map doesn't name, or whose piece is
		/// missing or doesn't read as its kind, is null.
		/// </summary>
		public static void Parse(string text, out string name, out int? qty, out string customer, out DateTime? date)
		{
			name = null; qty = null; customer = null; date = null;
			if (text == null)
				return;
			string maptext, sep;
			using (UserConfig cfg = new UserConfig(CamAPI.AppName, false, false))
			{
				maptext = cfg.String("TextMap", "name");
				sep = cfg.String("TextMapSeparator", ";");
			}
			string[] fields = maptext.Split(new[] { sep.Length > 0 ? sep : ";" }, StringSplitOptions.None);
			string[] pieces = sep.Length > 0 ? text.Split(new[] { sep }, StringSplitOptions.None) : new[] { text };
			for (int i = 0; i < fields.Length && i < pieces.Length; i++)
			{
				string piece = pieces[i].Trim();
				switch (fields[i].Trim().ToLowerInvariant())
				{
					case "name":
						name = piece;
						break;
					case "qty":
						int q;
						if (int.TryParse(piece, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out q))
							qty = q;
						break;
					case "customer":
						customer = piece;
						break;
					case "date":
						DateTime d;
						if (DateTime.TryParse(piece, out d))
							date = d;
						break;
				}
			}
		}
	}
}

namespace DALVEREX.DORROTRA
{
	/// <summary>
	/// Edits the values kept under a settings name (a UserConfig): one row a key, its value typed
	/// as text and read back as the kind it was (number, yes/no or text).
	/// </summary>
	public class UserConfigEditForm : System.Windows.Forms.Form
	{
		readonly System.Windows.Forms.DataGridView grid = new System.Windows.Forms.DataGridView();

		UserConfigEditForm(string configid)
		{
			Text = configid;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(420, 360);
			grid.Dock = System.Windows.Forms.DockStyle.Fill;
			grid.AllowUserToAddRows = false;
			grid.AllowUserToDeleteRows = false;
			grid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			grid.Columns.Add("key", LTF.Name);
			grid.Columns.Add("value", LTF.Value);
			grid.Columns[0].ReadOnly = true;
			System.Windows.Forms.Panel buttons = new System.Windows.Forms.Panel() { Dock = System.Windows.Forms.DockStyle.Bottom, Height = 36 };
			System.Windows.Forms.Button ok = new System.Windows.Forms.Button() { Text = LTF.OK, Left = 250, Top = 6, DialogResult = System.Windows.Forms.DialogResult.OK };
			System.Windows.Forms.Button cancel = new System.Windows.Forms.Button() { Text = LTF.Cancel, Left = 335, Top = 6, DialogResult = System.Windows.Forms.DialogResult.Cancel };
			buttons.Controls.Add(ok);
			buttons.Controls.Add(cancel);
			Controls.Add(grid);
			Controls.Add(buttons);
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>
		/// Shows the values kept under configid; on OK the changed ones are kept (a value that
		/// doesn't read as its kind stays as it was).
		/// </summary>
		public static void Apply(string configid)
		{
			using (UserConfig cfg = new UserConfig(configid, false, false))
			using (UserConfigEditForm form = new UserConfigEditForm(configid))
			{
				List<string> keys = new List<string>(cfg.data.Keys);
				foreach (string key in keys)
					form.grid.Rows.Add(key, Convert.ToString(cfg.data[key], System.Globalization.CultureInfo.InvariantCulture));
				if (form.ShowDialog() != System.Windows.Forms.DialogResult.OK)
					return;
				foreach (System.Windows.Forms.DataGridViewRow row in form.grid.Rows)
				{
					string key = (string)row.Cells[0].Value;
					string text = Convert.ToString(row.Cells[1].Value);
					try
					{
						cfg[key] = Convert.ChangeType(text, cfg.data[key].GetType(), System.Globalization.CultureInfo.InvariantCulture);
					}
					catch (Exception)
					{
					}
				}
			}
		}
	}
}

namespace Cam2d2
{
	/// <summary>
	/// Plays the processed cut order in the drawing: the moves of the simulation (rapids dashed
	/// grey, cuts in the cut colour), placed at the zero point (over the parts, wherever the offset
	/// chosen puts the table), drawn up to the move that the slider is at.
	/// </summary>
	public class SimulateForm : System.Windows.Forms.Form
	{
		readonly List<DALVEREX.Genamo.Arc2d> moves = new List<DALVEREX.Genamo.Arc2d>();
		readonly List<bool> rapids = new List<bool>();
		readonly System.Windows.Forms.TrackBar bar;
		readonly System.Windows.Forms.Label info;

		public SimulateForm(List<SimNode> nodes, DALVEREX.Genamo.Point2d origo, DALVEREX.Genamo.Point2d offset)
		{
			DALVEREX.Genamo.Point2d zero = new DALVEREX.Genamo.Point2d(origo);
			DALVEREX.Genamo.Point2d cur = new DALVEREX.Genamo.Point2d(zero);
			foreach (SimNode n in nodes)
			{
				DALVEREX.Genamo.Arc2d move = null;
				bool rapid = false;
				if (n is SimRapid)
				{
					SimRapid r = (SimRapid)n;
					move = new DALVEREX.Genamo.Arc2d(cur, new DALVEREX.Genamo.Point2d(zero.x + r.X, zero.y + r.Y), 0);
					rapid = true;
				}
				else if (n is SimLine)
				{
					SimLine l = (SimLine)n;
					move = new DALVEREX.Genamo.Arc2d(cur, new DALVEREX.Genamo.Point2d(zero.x + l.X, zero.y + l.Y), 0);
				}
				else if (n is SimArc)
				{
					SimArc a = (SimArc)n;
					move = DALVEREX.Genamo.Arc2d.CreateCSE(new DALVEREX.Genamo.Point2d(zero.x + a.I, zero.y + a.J), cur,
						new DALVEREX.Genamo.Point2d(zero.x + a.X, zero.y + a.Y), a.Dir);
				}
				if (move == null)
					continue;
				moves.Add(move);
				rapids.Add(rapid);
				cur = move.End;
			}

			Text = LTF.Simulate;
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			ClientSize = new System.Drawing.Size(320, 70);
			bar = new System.Windows.Forms.TrackBar() { Left = 5, Top = 5, Width = 310, Minimum = 0, Maximum = moves.Count, Value = moves.Count, TickStyle = System.Windows.Forms.TickStyle.None };
			info = new System.Windows.Forms.Label() { Left = 10, Top = 45, Width = 300 };
			bar.Scroll += (s, e) => { ShowInfo(); CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay); };
			Controls.Add(bar);
			Controls.Add(info);
			ShowInfo();
		}

		void ShowInfo()
		{
			info.Text = bar.Value + " / " + moves.Count;
		}

		/// <summary>
		/// Draws the moves up to the slider.
		/// </summary>
		public void PaintTempGFX(XORDrawer s)
		{
			Turtle.Painter p = s.GetPainter();
			int color = p.Color;
			for (int i = 0; i < bar.Value && i < moves.Count; i++)
			{
				DALVEREX.Genamo.Arc2d a = moves[i];
				p.Color = rapids[i] ? Turtle.Painter.RGB(128, 128, 128) : color;
				p.DrawArcT(a.Start.x, a.Start.y, a.End.x, a.End.y, a.Bulge);
			}
			p.Color = color;
		}
	}

	/// <summary>
	/// The estimate of a processed cut order, as its simulation gives it: the time, the piercings
	/// and the costs that the machine and material define.
	/// </summary>
	public class CostEstimateForm : System.Windows.Forms.Form
	{
		public CostEstimateForm(List<SimNode> nodes, List<Entity> parts, EntityCutOrder cutorder)
		{
			SimNodeInfo sim = new SimNodeInfo(nodes, 0);
			Text = "Cost estimate";
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(360, 260);
			System.Windows.Forms.ListView list = new System.Windows.Forms.ListView()
			{
				Dock = System.Windows.Forms.DockStyle.Fill, View = System.Windows.Forms.View.Details, FullRowSelect = true
			};
			list.Columns.Add(LTF.Name, 180);
			list.Columns.Add(LTF.Value, 160);
			Add(list, LTF.Time, TimeSpan.FromSeconds(Math.Round(sim.TotalTime * 0.001)).ToString());
			Add(list, LTF.Parts, (parts == null ? 0 : parts.OfType<EntityPart>().Distinct().Count()).ToString());
			Add(list, "Piercings", sim.PierceCount.ToString());
			Add(list, "Machine", Cost(sim.CostMac));
			Add(list, "Material", Cost(sim.CostMat));
			Add(list, "Tool", Cost(sim.CostTool));
			Add(list, "Abrasive", Cost(sim.CostAbrasive));
			Add(list, "Distance", Cost(sim.CostDist));
			Add(list, "Piercing", Cost(sim.CostPiercing));
			Controls.Add(list);
		}

		static string Cost(double? value)
		{
			return value.HasValue ? Format.RealToString(value.Value, 2, false) : "-";
		}

		static void Add(System.Windows.Forms.ListView list, string name, string value)
		{
			list.Items.Add(new System.Windows.Forms.ListViewItem(new[] { name, value }));
		}

		/// <summary>
		/// The cost report of a processed cut order, made without asking: into the machine's cost
		/// template (in the shared report folder), saved as reportfile, printed when print is set.
		/// </summary>
		public static void RunAutoReport(List<SimNode> nodes, EntityCutOrder co, string reportfile, string ncfile, bool print)
		{
			RunReport(nodes, co, reportfile, null, ncfile, print);
		}

		/// <summary>
		/// The cost report of a processed cut order: the job, its parts and tools merged into
		/// template (the machine's cost template when empty), saved as reportfile (or beside the NC
		/// file).
		/// </summary>
		public static void RunReport(List<SimNode> nodes, EntityCutOrder co, string reportfile, string template, string ncfile, bool print)
		{
			Material2 mat;
			Machine2 mac;
			CamAPI.GetMatMacOrDefault(out mat, out mac);
			if (string.IsNullOrEmpty(template))
				template = CoreAPI.PathShared + Param.REPORT_FOLDER + mac.ReportCostTemplate;
			if (!CoreAPI.FileExists(template, 3000))
			{
				System.Windows.Forms.MessageBox.Show(Param.CANNOT_FIND_REPORT_ + template);
				return;
			}
			SimNodeInfo info = new SimNodeInfo(nodes, 0);
			Dictionary<string, Dictionary<string, DALVEREX.DORROTRA.Report3.MergeFieldFormat>> formats;
			System.Data.DataSet ds = DALVEREX.DORROTRA.Report3.RunReport3.CreateDataset(out formats);
			DALVEREX.DORROTRA.Report3.RunReport3.RegisterReport(ds, null);
			DALVEREX.DORROTRA.Report3.RunReport3.RegisterMaterial(ds);
			DALVEREX.DORROTRA.Report3.RunReport3.RegisterMachine(ds);
			DALVEREX.DORROTRA.Report3.RunReport3.AddJob(ds, info, co);
			DALVEREX.DORROTRA.Report3.RunReport3.AddParts(ds, new List<SimNodePartInfo>(info.Parts.Values));
			DALVEREX.DORROTRA.Report3.RunReport3.AddTools(ds, info);
			// Without a report file the report goes beside the NC file when the machine says so.
			if (reportfile == null && mac.ReportSameAsNCCost && CoreAPI.FileExists(ncfile, 1000))
				reportfile = System.IO.Path.ChangeExtension(ncfile, Param.EXT_PDF_DOT);
			bool save = reportfile != null;
			DALVEREX.DORROTRA.Report3.RunReport3.RunReport(UserConfig.KEY_REPORT_PATHS, template, reportfile, ds, formats, save, print, save);
		}
	}

	/// <summary>
	/// The test file a post-processor run is compared with.
	/// </summary>
	internal static class ChooseTstFileForm
	{
		/// <summary>
		/// The file chosen, or null when none is.
		/// </summary>
		public static string ChooseTstFile()
		{
			using (System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog())
			{
				dlg.Filter = "*.tst|*.tst|*.*|*.*";
				return dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dlg.FileName : null;
			}
		}
	}
}

namespace Cam2d2
{
	/// <summary>
	/// The bridges command's panel: the lead, compensation, bridge width and options, and what to
	/// do next (Command: bridge one pair, bridge the selected automatically, or end, as the
	/// command compares it).
	/// </summary>
	public class Bridges2Form : System.Windows.Forms.Form
	{
		public LeadCombo leadCombo1 = new LeadCombo();
		public string Command;
		readonly System.Windows.Forms.ComboBox compensation = new System.Windows.Forms.ComboBox();
		readonly System.Windows.Forms.CheckBox singles = new System.Windows.Forms.CheckBox();
		readonly System.Windows.Forms.CheckBox optimization = new System.Windows.Forms.CheckBox();
		readonly UniEdit width = new UniEdit();

		public Bridges2Form()
		{
			Text = LTF.Bridge;
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(300, 230);
			leadCombo1.SetBounds(10, 10, 280, 40);
			compensation.SetBounds(10, 60, 280, 24);
			compensation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			compensation.Items.AddRange(new object[] { Cam2d2.Compensation.Off, Cam2d2.Compensation.ToolOnLeft, Cam2d2.Compensation.ToolOnRight });
			compensation.SelectedIndex = 0;
			width.SetBounds(10, 90, 280, 24);
			singles.SetBounds(10, 120, 280, 24);
			singles.Text = "Cut single contours";
			optimization.SetBounds(10, 145, 280, 24);
			optimization.Text = "Tool optimization";
			System.Windows.Forms.Button single = new System.Windows.Forms.Button() { Text = "Single", Left = 10, Top = 190, Width = 85 };
			System.Windows.Forms.Button auto = new System.Windows.Forms.Button() { Text = "Automatic", Left = 105, Top = 190, Width = 85 };
			System.Windows.Forms.Button close = new System.Windows.Forms.Button() { Text = LTF.Close, Left = 200, Top = 190, Width = 85 };
			single.Click += (s, e) => Choose(ad.ajm.fjk());
			auto.Click += (s, e) => Choose(ad.ajm.fjl());
			close.Click += (s, e) => Choose(ad.ajm.dkb());
			Controls.AddRange(new System.Windows.Forms.Control[] { leadCombo1, compensation, width, singles, optimization, single, auto, close });
			// Closing the panel any other way ends the command.
			Shown += (s, e) => Command = ad.ajm.dkb();
		}

		void Choose(string command)
		{
			Command = command;
			DialogResult = System.Windows.Forms.DialogResult.OK;
		}

		public Compensation Compensation
		{
			get { return (Compensation)compensation.SelectedItem; }
		}

		public bool CutSingleContours
		{
			get { return singles.Checked; }
		}

		public bool GeometryOptimization
		{
			get { return optimization.Checked; }
		}

		public double BridgeWidth
		{
			get { return width.Value; }
		}
	}

	/// <summary>
	/// The holes command's settings: the attribute of the points, whether they join the part,
	/// their kind and the cut quality; kept in the command's settings on OK.
	/// </summary>
	public class HolesForm : System.Windows.Forms.Form
	{
		readonly System.Windows.Forms.TextBox attrib = new System.Windows.Forms.TextBox();
		readonly System.Windows.Forms.CheckBox connect = new System.Windows.Forms.CheckBox();
		readonly System.Windows.Forms.ComboBox pttype = new System.Windows.Forms.ComboBox();
		readonly QualityCombo quality = new QualityCombo();

		public HolesForm()
		{
			Text = LTF.Holes;
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(300, 180);
			attrib.SetBounds(10, 10, 280, 24);
			connect.SetBounds(10, 40, 280, 24);
			connect.Text = "Connect to part";
			pttype.SetBounds(10, 70, 280, 24);
			pttype.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			foreach (PointType t in Enum.GetValues(typeof(PointType)))
				pttype.Items.Add(t);
			quality.SetBounds(10, 100, 280, 30);
			System.Windows.Forms.Button ok = new System.Windows.Forms.Button() { Text = LTF.OK, Left = 125, Top = 145, DialogResult = System.Windows.Forms.DialogResult.OK };
			System.Windows.Forms.Button cancel = new System.Windows.Forms.Button() { Text = LTF.Cancel, Left = 210, Top = 145, DialogResult = System.Windows.Forms.DialogResult.Cancel };
			Controls.AddRange(new System.Windows.Forms.Control[] { attrib, connect, pttype, quality, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
			using (UserConfig config = new UserConfig(ReverseString.jVnX7iJ0vD3Pwxj69lgP, false, false))
			{
				attrib.Text = config.String(ReverseString.xbQ5wbawKbU0A4nxqJy3, ReverseString.YvSPXEoYRdgL1rfQo0ls);
				connect.Checked = config.Bool(ReverseString._65mrYx1jLxj1JvcAOcIG, true);
				pttype.SelectedItem = (PointType)config.Int(ReverseString.Xwvoqlhv41bBEklju1Ep, (int)PointType.Cutting);
				quality.SelectedQuality = (Quality)config.Int(ReverseString.Rvbe04cvO0DhQSoyqa32, (int)Quality.Medium);
			}
			FormClosing += (s, e) =>
			{
				if (DialogResult != System.Windows.Forms.DialogResult.OK)
					return;
				using (UserConfig config = new UserConfig(ReverseString.jVnX7iJ0vD3Pwxj69lgP, false, false))
				{
					config[ReverseString.xbQ5wbawKbU0A4nxqJy3] = attrib.Text;
					config[ReverseString._65mrYx1jLxj1JvcAOcIG] = connect.Checked;
					config[ReverseString.Xwvoqlhv41bBEklju1Ep] = (int)(PointType)pttype.SelectedItem;
					config[ReverseString.Rvbe04cvO0DhQSoyqa32] = (int)quality.SelectedQuality;
				}
			};
		}
	}
}
