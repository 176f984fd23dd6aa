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
