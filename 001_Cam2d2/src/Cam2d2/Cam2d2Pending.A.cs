using System;
using System.Collections.Generic;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	/// <summary>
	/// The CAM module's text lookup: a key is given in the program's language by its translation
	/// table (Translator), or as it is when the table holds none.
	/// </summary>
	internal static class Main
	{
		public static string Language(string key)
		{
			return Translator.GetString(key);
		}
	}
}

namespace Cam2d2
{
	/// <summary>
	/// Text lookup by page and key (the key being the default text): given in the program's
	/// language by its translation table (Translator), or as it is when the table holds none.
	/// </summary>
	internal static class LanguageMngr
	{
		public static string GetTranslation(string page, string key)
		{
			return Translator.GetString(key);
		}
	}
}

namespace AD
{
	/// <summary>
	/// Hidden strings of the bevel cutting form (keys of its settings, image keys and messages),
	/// the same kind of holder as ad.ajm and Lex: nothing is decoded, every called accessor returns
	/// an empty string.
	/// </summary>
	public static class AdParams
	{
		public static string TolTipCC() { return string.Empty; }
		public static string bitds() { return string.Empty; }
		public static string bitem() { return string.Empty; }
		public static string bitkk() { return string.Empty; }
		public static string bitsn() { return string.Empty; }
		public static string bitva() { return string.Empty; }
		public static string bitvd() { return string.Empty; }
		public static string bitxx() { return string.Empty; }
		public static string bitya() { return string.Empty; }
		public static string bityd() { return string.Empty; }
		public static string costan() { return string.Empty; }
		public static string cuUseQuality() { return string.Empty; }
		public static string cuforover() { return string.Empty; }
		public static string cuover() { return string.Empty; }
		public static string cupiense() { return string.Empty; }
		public static string cuspeed() { return string.Empty; }
		public static string cutoolup() { return string.Empty; }
		public static string cutuser() { return string.Empty; }
		public static string cutype() { return string.Empty; }
		public static string dlab() { return string.Empty; }
		public static string fozlo() { return string.Empty; }
		public static string kyw() { return string.Empty; }
		public static string lealen() { return string.Empty; }
		public static string lealen2() { return string.Empty; }
		public static string qqp() { return string.Empty; }
		public static string qual() { return string.Empty; }
	}
}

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

// In the kernel's namespace, which its callers import: in Cam2d2 it would hide the alias
// Eyeshot = devDept.Eyeshot that files of Cam2d2.Bev5xV2 use.
namespace DALVEREX.Genamo
{
	/// <summary>
	/// The CAM module's use of the 3D view engine: the view's setup and the flat solids of the
	/// bevel views.
	/// </summary>
	internal static class Eyeshot
	{
		/// <summary>
		/// Sets up a 3D view for the CAM forms: shaded, with the engine's defaults otherwise.
		/// </summary>
		public static void InitEyeshot(devDept.Eyeshot.Control.Workspace workspace)
		{
			workspace.Visible = true;
		}

		/// <summary>
		/// A solid of the region, in the plane z 0 (its polys flattened to lines; the first is the
		/// outline, the others its holes); null when the engine can't make one.
		/// </summary>
		public static devDept.Eyeshot.Entities.Solid CreateSolidNull(DALVEREX.Genamo.Region2d region)
		{
			if (region == null || region.Polys.Count == 0)
				return null;
			try
			{
				System.Collections.Generic.List<devDept.Eyeshot.Entities.ICurve> contours = new System.Collections.Generic.List<devDept.Eyeshot.Entities.ICurve>();
				foreach (DALVEREX.Genamo.Poly2d p in region.Polys)
				{
					System.Collections.Generic.List<devDept.Geometry.Point3D> pts = new System.Collections.Generic.List<devDept.Geometry.Point3D>();
					foreach (DALVEREX.Genamo.Point2d pt in p.Flatten(0.01).ToPoints())
						pts.Add(new devDept.Geometry.Point3D(pt.X, pt.Y, 0));
					contours.Add(new devDept.Eyeshot.Entities.LinearPath(pts));
				}
				devDept.Eyeshot.Entities.Region r = new devDept.Eyeshot.Entities.Region(contours, devDept.Geometry.Plane.XY, true);
				return r.ExtrudeAsSolid(0.0, 0.01);
			}
			catch (System.Exception)
			{
				return null;
			}
		}
	}
}

namespace Cam2d2
{
	/// <summary>
	/// A solid of the bevel views, a copy of the solid given.
	/// </summary>
	public class MySolid : devDept.Eyeshot.Entities.Solid
	{
		public MySolid(devDept.Eyeshot.Entities.Solid another) : base(another)
		{
		}
	}

	/// <summary>
	/// A face of the bevel views, a copy of the quad given.
	/// </summary>
	public class MyQuad : devDept.Eyeshot.Entities.Quad
	{
		public MyQuad(devDept.Eyeshot.Entities.Quad another) : base(another)
		{
		}
	}

}

namespace Cam2d2
{
	/// <summary>
	/// The sheet database's names (its folders, files and the custom machine entry), a
	/// hidden-string holder like ad.ajm: their source is not part of the program's files, so each
	/// is empty.
	/// </summary>
	internal class DBLocalizableLabels
	{
		static readonly DBLocalizableLabels labels = new DBLocalizableLabels();

		public static DBLocalizableLabels Get()
		{
			return labels;
		}

		public string Custom { get { return string.Empty; } }
		public string Data { get { return string.Empty; } }
		public string DataInch { get { return string.Empty; } }
		public string SheetDB { get { return string.Empty; } }
		public string SheetDBName { get { return string.Empty; } }
	}
}

namespace lls
{
	/// <summary>
	/// Hidden strings of the poly lead command, the same kind of holder as ad.ajm: nothing is
	/// decoded, every called accessor returns an empty string.
	/// </summary>
	internal static class nad
	{
		public static string lba() { return string.Empty; }
		public static string lnk() { return string.Empty; }
		public static string _cwk { get { return string.Empty; } }
		public static string _pnd { get { return string.Empty; } }
		public static string _tsa { get { return string.Empty; } }
		public static string mje { get { return string.Empty; } }
	}
}

namespace Cam2d2
{
	/// <summary>
	/// What the test commands of CommandSelnonia share.
	/// </summary>
	public partial class CommandSelnonia
	{
		/// <summary>
		/// The tolerance of the test commands' geometry (mm).
		/// </summary>
		const double eps = 1e-6;

		/// <summary>
		/// The prompts of the test commands offer no default.
		/// </summary>
		const string DEFAULT_STRING = null;

		/// <summary>
		/// The selection prompts of the test commands offer no default either.
		/// </summary>
		const string CapturePointDelegate = null;

		/// <summary>
		/// The test commands' numbered texts: a hidden-string holder like ad.ajm, whose source is
		/// not part of the program's files, so each text is empty.
		/// </summary>
		static readonly NumberedTexts cm = new NumberedTexts();

		class NumberedTexts
		{
			public string cm(int index) { return string.Empty; }
		}
	}
}

namespace Cam2d2
{
	/// <summary>
	/// Key names of the command options' shortcuts, as ShortCutEx reads them.
	/// </summary>
	internal static class ShortCut
	{
		public const string BACKSPACE = "BACK";
	}

	/// <summary>
	/// What the CAM commands ask of the program's services.
	/// </summary>
	internal static class AppServices
	{
		/// <summary>
		/// Whether the program runs with a valid licence (its protection key found and in force).
		/// </summary>
		public static bool RunningKey
		{
			get { return CoreAPI.DALVEREXLicense != null && CoreAPI.DALVEREXLicense.GetIsValid(); }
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
	/// Settings of the CAM module's drawing.
	/// </summary>
	internal static class CamConfig
	{
		/// <summary>
		/// The font of the texts put on parts (their names), the program's part text font.
		/// </summary>
		public static string Font
		{
			get { return CoreAPI.SystemVariables.PartTextFont; }
		}
	}
}

namespace Cam2d2
{
	/// <summary>
	/// Characters the CAM commands put around and between the texts they write.
	/// </summary>
	internal static class Constant
	{
		public const string DOUBLE_QUOTE_STRING = "\"";
		public static readonly string Nl = Environment.NewLine;
	}

	/// <summary>
	/// Hidden strings of the vector display (its number formats), the same kind of holder as
	/// ad.ajm: nothing is decoded, every called accessor returns an empty string.
	/// </summary>
	internal static class RTF
	{
		public static string sCoordinateFormat { get { return string.Empty; } }
	}
}

namespace Cam2d2
{
	/// <summary>
	/// The report script a new one starts from; its text is not in the program's sources (hidden,
	/// like the strings of ad.ajm), so a new script starts empty.
	/// </summary>
	internal static class ReportFormatFile
	{
		public static string DefaultText { get { return string.Empty; } }
	}

	/// <summary>
	/// The lead script a new one starts from; its text is not in the program's sources (hidden,
	/// like the strings of ad.ajm), so a new script starts empty.
	/// </summary>
	internal static class FrmLeadAppScript
	{
		public static string DefaultText { get { return string.Empty; } }
	}
}

namespace Cam2d2
{
	/// <summary>
	/// Plays the processed cut order in the drawing: the moves of the simulation (rapids dashed
	/// grey, cuts in the cut colour), placed at the zero point plus the offset chosen, drawn up to
	/// the move that the slider is at.
	/// </summary>
	public class SimulateForm : System.Windows.Forms.Form
	{
		readonly List<DALVEREX.Genamo.Arc2d> moves = new List<DALVEREX.Genamo.Arc2d>();
		readonly List<bool> rapids = new List<bool>();
		readonly System.Windows.Forms.TrackBar bar;
		readonly System.Windows.Forms.Label info;

		public SimulateForm(List<SimNode> nodes, DALVEREX.Genamo.Point2d origo, DALVEREX.Genamo.Point2d offset)
		{
			DALVEREX.Genamo.Point2d zero = new DALVEREX.Genamo.Point2d(origo.x + offset.x, origo.y + offset.y);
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
			Add(list, LTF.Time, TimeSpan.FromSeconds(Math.Round(sim.TotalTime)).ToString());
			Add(list, LTF.Parts, (parts == null ? 0 : parts.Count).ToString());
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
	/// Hidden strings of the cost estimate command (the output file name it gives the
	/// post-processor), the same kind of holder as ad.ajm: nothing is decoded, every called
	/// accessor returns an empty string.
	/// </summary>
	internal static class SecurityVerifier
	{
		internal static class Status
		{
			public static string Onl { get { return string.Empty; } }
		}
	}
}

namespace Cam2d2
{
	/// <summary>
	/// Hidden strings of the tool setup commands (their ids), the same kind of holder as ad.ajm:
	/// nothing is decoded, every called accessor returns an empty string.
	/// </summary>
	internal static class Key
	{
		public static string PartToolSetup { get { return string.Empty; } }
		public static string PartToolSetupExplode { get { return string.Empty; } }
	}

	/// <summary>
	/// Hidden strings of the cutoff command (the names it gives its part, lead and cut), the same
	/// kind of holder as ad.ajm: nothing is decoded, every called accessor returns an empty string.
	/// </summary>
	internal static class VES
	{
		public static string uid() { return string.Empty; }
	}

	/// <summary>
	/// Settings the CAM drawing shares.
	/// </summary>
	internal static class Globals
	{
		/// <summary>
		/// The font of the numbers drawn on parts: the program's part text font.
		/// </summary>
		public static string NumberFont
		{
			get { return CoreAPI.SystemVariables.PartTextFont; }
		}
	}
}

namespace Cam2d2.Sim3d2
{
	/// <summary>
	/// Shows the processed cut order (or tube) in 3D: the tool's moves that the simulation gives,
	/// rapids and cuts, in a 3D view.
	/// </summary>
	public class Sim3dForm : System.Windows.Forms.Form
	{
		readonly Sim3dViewport viewport = new Sim3dViewport();

		public Sim3dForm(List<SimNode> nodes, EntityCutOrder cutorder, Cam2d2.Tube.EntityTube tube)
		{
			Text = LTF.Simulate;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(900, 700);
			viewport.Dock = System.Windows.Forms.DockStyle.Fill;
			Controls.Add(viewport);
			List<devDept.Eyeshot.Entities.Entity> lines = new List<devDept.Eyeshot.Entities.Entity>();
			List<devDept.Eyeshot.Entities.Entity> curves = new List<devDept.Eyeshot.Entities.Entity>();
			DALVEREX.Genamo.Point3d initial, origin, caxisorigin;
			DALVEREX.Genamo.Vector3d caxisdir;
			SimNodeParser.Load(nodes, out initial, out origin, out caxisorigin, out caxisdir, lines, curves);
			foreach (devDept.Eyeshot.Entities.Entity e in lines)
				viewport.Entities.Add(e);
			foreach (devDept.Eyeshot.Entities.Entity e in curves)
				viewport.Entities.Add(e);
			viewport.ZoomFit();
		}
	}
}

namespace Cam2d2
{
	/// <summary>
	/// Hidden strings of the camera snapshot command (the name of its settings), the same kind of
	/// holder as ad.ajm: nothing is decoded, every called accessor returns an empty string.
	/// </summary>
	internal static class CmdGroupID
	{
		public static string Biskob { get { return string.Empty; } }
	}

	/// <summary>
	/// Hidden strings of the ruled bevel command (its id), the same kind of holder as ad.ajm:
	/// nothing is decoded, every called accessor returns an empty string.
	/// </summary>
	internal static class guid
	{
		public static string CommandRuledBevel { get { return string.Empty; } }
	}
}

namespace Cam2d2
{
	/// <summary>
	/// Shows a part in 3D: the triangles of its faces (every three points one triangle, as
	/// CommandView3d gathers them) as one mesh, with the part's outline at the bottom and at the
	/// top of the material.
	/// </summary>
	public class ViewerTest : System.Windows.Forms.Form
	{
		readonly devDept.Eyeshot.Control.Model viewport = new devDept.Eyeshot.Control.Model();

		public ViewerTest(List<DALVEREX.Genamo.Point3d> points, DALVEREX.Genamo.Region2d outline, double thickness)
		{
			Text = LTF.ViewIn3D;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(800, 600);
			viewport.Dock = System.Windows.Forms.DockStyle.Fill;
			Controls.Add(viewport);

			List<devDept.Geometry.Point3D> vertices = new List<devDept.Geometry.Point3D>();
			List<devDept.Geometry.IndexTriangle> triangles = new List<devDept.Geometry.IndexTriangle>();
			for (int i = 0; i + 2 < points.Count; i += 3)
			{
				for (int k = 0; k < 3; k++)
					vertices.Add(new devDept.Geometry.Point3D(points[i + k].x, points[i + k].y, points[i + k].z));
				triangles.Add(new devDept.Geometry.IndexTriangle(i, i + 1, i + 2));
			}
			viewport.Entities.Add(new devDept.Eyeshot.Entities.Mesh(vertices, triangles));

			if (outline != null)
			{
				foreach (DALVEREX.Genamo.Poly2d p in outline.Polys)
				{
					foreach (double z in new[] { 0.0, thickness })
					{
						List<devDept.Geometry.Point3D> pts = new List<devDept.Geometry.Point3D>();
						foreach (DALVEREX.Genamo.Point2d q in p.Flatten(0.01).ToPoints())
							pts.Add(new devDept.Geometry.Point3D(q.x, q.y, z));
						if (p.Closed && pts.Count > 0)
							pts.Add(pts[0]);
						viewport.Entities.Add(new devDept.Eyeshot.Entities.LinearPath(pts));
					}
				}
			}
			viewport.ZoomFit();
		}
	}
}
