using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	/// <summary>
	/// The files and settings of the developer test commands, kept in the program's data folder.
	/// </summary>
	internal static class ConfigXML
	{
		public static string DefaultTVL { get { return Path.Combine(CoreAPI.ApplicationData, "Default.tvl"); } }

		public static string LentixPolyRead { get { return Path.Combine(CoreAPI.ApplicationData, "LentixPoly.txt"); } }

		public static string ReportTemplate { get { return Path.Combine(CoreAPI.ApplicationData, "Report.docx"); } }

		public static string ReportSaveLocationBase { get { return Path.Combine(CoreAPI.ApplicationData, "Report"); } }

		/// <summary>
		/// Marks where the IV starts in an encrypted message; DecryptMessage skips its 9 chars.
		/// </summary>
		public const string IVDifferentiator = "|IVSTART|";
	}

	/// <summary>
	/// How far two closed outlines are apart in shape, whatever their place and size.
	/// </summary>
	internal static class ShapeSimilarity
	{
		/// <summary>
		/// Both outlines are moved to their centroids and scaled to unit area; a is turned in steps
		/// of a degree and the mean distance of its nodes to b's outline taken at each. Returns the
		/// lowest mean (0 for like shapes); angle is the turn (radians, about a's centroid) that
		/// gives it.
		/// </summary>
		public static double Calculate(Poly2d a, Poly2d b, out double angle)
		{
			List<Point2d> pts = Normalized(a).ToPoints();
			Poly2d nb = Normalized(b);
			double best = double.MaxValue;
			angle = 0;
			for (int deg = 0; deg < 360 && pts.Count > 0; deg++)
			{
				double r = deg * Math.PI / 180, c = Math.Cos(r), s = Math.Sin(r), sum = 0;
				foreach (Point2d p in pts)
					sum += nb.Distance(new Point2d(p.x * c - p.y * s, p.x * s + p.y * c));
				if (sum / pts.Count < best)
				{
					best = sum / pts.Count;
					angle = r;
				}
			}
			return best;
		}

		static Poly2d Normalized(Poly2d p)
		{
			Poly2d res = new Poly2d(p);
			Point2d c = res.Centroid;
			double area = Math.Abs(res.Area);
			res.Transform(Matrix2d.CreateTranslation(-c.x, -c.y) * Matrix2d.CreateScaling(area > 0 ? 1 / Math.Sqrt(area) : 1));
			return res;
		}
	}

	/// <summary>
	/// Thins a polyline's nodes.
	/// </summary>
	internal static class PolygonSimplification
	{
		/// <summary>
		/// Drops at most numSteps nodes, one at a time: each time the node nearest to the straight
		/// line between its neighbours, while that distance is below dist. Arcs become straight
		/// edges; the ends of an open poly stay.
		/// </summary>
		public static Poly2d Calculate(Poly2d p, int numSteps, double dist)
		{
			List<Point2d> pts = p.ToPoints();
			int min = p.Closed ? 3 : 2;
			for (int step = 0; step < numSteps && pts.Count > min; step++)
			{
				int best = -1;
				double bestd = dist;
				int n = pts.Count;
				for (int i = p.Closed ? 0 : 1; i < (p.Closed ? n : n - 1); i++)
				{
					double d = new Line2d(pts[(i + n - 1) % n], pts[(i + 1) % n]).Distance(pts[i]);
					if (d < bestd)
					{
						bestd = d;
						best = i;
					}
				}
				if (best < 0)
					break;
				pts.RemoveAt(best);
			}
			Poly2d res = new Poly2d();
			foreach (Point2d pt in pts)
				res.Add(pt);
			res.Closed = p.Closed;
			return res;
		}
	}

	public partial class CommandSelnonia
	{
		/// <summary>
		/// The selection prompts of the test commands offer no default.
		/// </summary>
		static class CAD
		{
			internal const string SelectableFilter = null;
		}

		/// <summary>
		/// A stand-in for the new licence system's evaluation codes (the test command
		/// NewLicenseSystem): it makes no code and takes none.
		/// </summary>
		static class Activation
		{
			internal static string Generate(bool evaluation)
			{
				return null;
			}
		}

		static class Licensing
		{
			internal static void InsertEvalCode(string code)
			{
			}
		}
	}

	/// <summary>
	/// Shows the program's commands with the shortkeys they are bound to.
	/// </summary>
	internal static class ShortkeyMappingsForm
	{
		public static void Apply()
		{
			MainForm main = Program.MainForm;
			if (main == null)
				return;
			using (Form f = new Form())
			using (ListView list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true })
			{
				list.Columns.Add(LTF.Name, 300);
				list.Columns.Add(string.Empty, 150);
				foreach (KeyValuePair<string, IUserCommand> cmd in main.usercommands)
				{
					string name, id;
					ShortCutEx shortcut = null;
					cmd.Value.GetCommandInfo(out name, out id, ref shortcut);
					ShortCutEx user = InputRoot.GetShortcutForCommandID(cmd.Key);
					list.Items.Add(new ListViewItem(new string[] { name, user == null ? string.Empty : user.ToString() }));
				}
				f.Controls.Add(list);
				f.ClientSize = new Size(480, 400);
				f.StartPosition = FormStartPosition.CenterParent;
				f.ShowDialog();
			}
		}
	}

	/// <summary>
	/// Changes the settings of several machines at once: the machines ticked are edited together
	/// (a value set applies to all of them) and saved on OK.
	/// </summary>
	internal static class MacMultiChangeForm
	{
		public static void Apply()
		{
			using (Form f = new Form())
			{
				CheckedListBox macs = new CheckedListBox { Dock = DockStyle.Left, Width = 180, CheckOnClick = true };
				PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill };
				Button ok = new Button { Text = LTF.OK, Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
				string folder = CoreAPI.PathShared + "Machines\\";
				if (Directory.Exists(folder))
					foreach (string file in Directory.GetFiles(folder, "*.IMD"))
						macs.Items.Add(Path.GetFileNameWithoutExtension(file));
				List<Machine2> loaded = new List<Machine2>();
				macs.ItemCheck += delegate (object sender, ItemCheckEventArgs e)
				{
					Machine2 mac = Machine2.Load((string)macs.Items[e.Index]);
					if (mac == null)
						return;
					loaded.RemoveAll(m => m.Name == mac.Name);
					if (e.NewValue == CheckState.Checked)
						loaded.Add(mac);
					grid.SelectedObjects = loaded.ToArray();
				};
				f.Controls.Add(grid);
				f.Controls.Add(macs);
				f.Controls.Add(ok);
				f.AcceptButton = ok;
				f.ClientSize = new Size(600, 450);
				f.StartPosition = FormStartPosition.CenterParent;
				if (f.ShowDialog() != DialogResult.OK)
					return;
				foreach (Machine2 mac in loaded)
					mac.Save();
			}
		}
	}

	/// <summary>
	/// Shows the TVL set of the default TVL file for editing and saves it back.
	/// </summary>
	internal static class TVLSettingsForm
	{
		public static void Apply()
		{
			TVLMat m = new TVLMat(ConfigXML.DefaultTVL);
			TVLForm.Apply(ref m, LTF.Tilt, 1);
			if (m.tvls.Count > 0)
				m.Save(ConfigXML.DefaultTVL);
		}
	}

	/// <summary>
	/// The head angles of the current machine's 5-axis head for a tool tilt and direction that
	/// are asked for.
	/// </summary>
	internal static class AB5XForm
	{
		static double tilt, direction;

		public static void Apply()
		{
			Material2 mat;
			Machine2 mac;
			if (!CamAPI.GetMatMac(out mat, out mac) || !mac.Has5XKinematics)
				return;
			using (ValueForm f = new ValueForm(LTF.Machine))
			{
				UniEdit t = f.AddAngle(LTF.Tilt, tilt);
				UniEdit d = f.AddAngle(LTF.Direction, direction);
				if (f.ShowDialog() != DialogResult.OK)
					return;
				tilt = t.Value;
				direction = d.Value;
			}
			Vector3d dir = new Vector3d(Math.Sin(tilt) * Math.Cos(direction), Math.Sin(tilt) * Math.Sin(direction), Math.Cos(tilt));
			List<PrepCut3d.Point3DVec> pts = new List<PrepCut3d.Point3DVec> { new PrepCut3d.Point3DVec(new Point3d(0, 0, 0), -dir, Quality.None) };
			List<AB5XVEC> res = Bev5xV2.HeadAdjustForm.Calculate(pts, mac.GetHeadDefinition(), false, mac.HeadPos);
			if (res.Count > 0)
				MessageBox.Show(Format.RealToString(res[0].Major * Calc.RadToDeg, 3, true) + " / " + Format.RealToString(res[0].Minor * Calc.RadToDeg, 3, true), LTF.Machine);
		}
	}

	/// <summary>
	/// The sheet database: its sheets (name, material, thickness, size, quantity) with the
	/// preview of the one selected; a sheet may be deleted. apply is set when the user goes on to
	/// nest.
	/// </summary>
	public static class SheetDBForm
	{
		public static void Apply(out bool apply)
		{
			DALVEREX.DORROTRA.DB.DBSQLite3 db = DALVEREX.DORROTRA.DB.DBSQLite3.CreateSheet(SheetDB.SheetDBName);
			List<SheetDB> sheets = new List<SheetDB>();
			List<DALVEREX.DORROTRA.DB.Row> rows = db.Select("SELECT * FROM sheets");
			if (rows != null)
				foreach (DALVEREX.DORROTRA.DB.Row row in rows)
					sheets.Add(new SheetDB { id = row.AsInt("id"), name = row.AsString("name"), mat = row.AsString("mat"), thick = row.AsDouble("thick"), xsize = row.AsDouble("xsize"), ysize = row.AsDouble("ysize"), quantity = row.AsInt("quantity") });
			using (Form f = new Form())
			{
				ListView list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false };
				PictureBox preview = new PictureBox { Dock = DockStyle.Right, Width = 256, SizeMode = PictureBoxSizeMode.Zoom };
				FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
				Button close = new Button { Text = LTF.Close, DialogResult = DialogResult.Cancel };
				Button nest = new Button { Text = LTF.OK, DialogResult = DialogResult.OK };
				Button delete = new Button { Text = LTF.Delete };
				buttons.Controls.AddRange(new Control[] { close, nest, delete });
				foreach (string col in new string[] { LTF.Name, LTF.Material, LTF.Thickness, "X", "Y", LTF.Quantity })
					list.Columns.Add(col, 90);
				foreach (SheetDB s in sheets)
					list.Items.Add(new ListViewItem(new string[] { s.name, s.mat, Format.RealToString(s.thick, 3, true), Format.RealToString(s.xsize, 1, true), Format.RealToString(s.ysize, 1, true), s.quantity.ToString() }) { Tag = s });
				list.SelectedIndexChanged += delegate
				{
					preview.Image = list.SelectedItems.Count > 0 ? ((SheetDB)list.SelectedItems[0].Tag).PreviewImage : null;
				};
				delete.Click += delegate
				{
					if (list.SelectedItems.Count == 0)
						return;
					((SheetDB)list.SelectedItems[0].Tag).DeleteFromDB();
					list.Items.Remove(list.SelectedItems[0]);
				};
				f.Controls.Add(list);
				f.Controls.Add(preview);
				f.Controls.Add(buttons);
				f.AcceptButton = nest;
				f.CancelButton = close;
				f.Text = LTF.SheetDatabase;
				f.ClientSize = new Size(800, 450);
				f.StartPosition = FormStartPosition.CenterParent;
				apply = f.ShowDialog() == DialogResult.OK;
			}
		}

		public static string SheetDBName { get { return SheetDB.SheetDBName; } }

		/// <summary>
		/// Puts a loaded database sheet into the current drawing, with the entities stored on it;
		/// the sheet's node, or null when nothing is loaded.
		/// </summary>
		public static LinkListNode<Entity> InsertToDrawing(SheetDB sdb)
		{
			if (sdb.sht == null)
				return null;
			foreach (LinkListNode<Entity> e in sdb.ents)
				CoreAPI.AddEntity(CoreAPI.CurrentDrawing, e.Data.Copy());
			return CoreAPI.AddEntity(CoreAPI.CurrentDrawing, sdb.sht);
		}
	}

	/// <summary>
	/// Registers the sheets selected in the sheet database, each with the parts on it, in the
	/// quantity asked for.
	/// </summary>
	internal static class SheetDBRegisterForm
	{
		public static void Apply(List<LinkListNode<Entity>> sheets)
		{
			int qty;
			using (ValueForm f = new ValueForm(LTF.RegisterSheet))
			{
				NumericUpDown q = f.AddNumber(LTF.Quantity, 1, 1, 9999);
				if (f.ShowDialog() != DialogResult.OK)
					return;
				qty = (int)q.Value;
			}
			foreach (LinkListNode<Entity> node in sheets)
			{
				EntitySheet sht = node.Data as EntitySheet;
				if (sht == null)
					continue;
				SheetDB db = new SheetDB();
				CamAPI.GetMatMacOrDefault(out db.mat2, out db.mac);
				db.InsertOrUpdate2(sht, CamAPI.FindAllEntityPartsAndCutordersOnSheet(sht), qty);
			}
		}
	}
}
