using System;
using DALVEREX.DORROTRA;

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
