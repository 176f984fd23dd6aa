/*
 * Lets the user pick a zip archive and unpacks it into the application's data folder. If the
 * archive's bug-report folder then exists, it sets CoreAPI.BugReportPath to that folder and passes
 * each file of the config subfolder to CommandOpen.Apply, one after another. Files in the data
 * folder that match the fetch pattern are copied aside before the apply loop and copied back
 * afterwards. A cancelled dialog, a missing folder or any exception instead shows a message and
 * sets BugReportPath to an empty string.
 */
using System;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;
using System.Management;
using System.Diagnostics;
using System.IO;
using Ionic.Zip;

namespace Cam2d2
{
	class CommandRunBugReport : IUserCommand
	{
		#region IUserCommand Members

		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = Main.Language("commandrunbugreport");
			unique_id = Main.Language("commandrunbugreport_id");
		}

		public void Execute()
		{
			using (System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog())
			{
				ofd.Filter = Main.Language("openfiledialog_filterzipfile");
				ofd.Multiselect = false;

				if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					try
					{
						string path = CoreAPI.PathData;
						// An earlier extraction is deleted first, so the existence check after
						// unzipping reflects only this archive.
						if (Directory.Exists(path + Main.Language("bugreportfolder")))
						{
							Directory.Delete(path + Main.Language("bugreportfolder"), true);
						}

						using (ZipFile zip = ZipFile.Read(ofd.FileName))
						{
							foreach (ZipEntry z in zip)
							{
								// Entries whose resolved path would land outside the data folder
								// are skipped, not extracted.
								if (!EntryStaysInside(path, z.FileName)) continue;
								z.Extract(path, ExtractExistingFileAction.OverwriteSilently);
							}
						}
						if (!Directory.Exists(path + Main.Language("bugreportfolder")))
						{
							System.Windows.Forms.MessageBox.Show(Main.Language("unzipproblem"));
							CoreAPI.BugReportPath = "";
						}
						else
						{
							// This snapshot is taken before the apply loop, so the restore below
							// covers only files that existed at this point; matching files created
							// by Apply are left in place.
							string[] ccc = Directory.GetFiles(CoreAPI.PathData, Main.Language("allfetchpath"));
							string[] cc = Directory.GetFiles(path + Main.Language("bugreportfolder"));
							string[] ccf = Directory.GetFiles(path + Main.Language("bugreportfoldercfg"));
							CoreAPI.BugReportPath = path + Main.Language("bugreportfolder");
							// Each matching file gets a copy under the "oldpath" suffix; a copy
							// left over from an earlier run is overwritten.
							foreach (var item in Directory.GetFiles(CoreAPI.PathData, Main.Language("allfetchpath")))
							{
								File.Copy(item, item + Main.Language("oldpath"), true);
							}

							foreach (var item in ccf)
							{
								CommandOpen.Apply(item, false, false, true);
							}

							// Each backup overwrites its file, so the content from before Apply
							// ran is back on disk.
							foreach (var item in ccc)
							{
								File.Copy(item + Main.Language("oldpath"), item, true);
							}


							System.Windows.Forms.MessageBox.Show(Main.Language("bugreportactivated"));
							try
							{
								// Opening the folder is optional, so a failure here is ignored and
								// the report stays active.
								Process.Start(path + Main.Language("bugreportfolder"));
							}
							catch { }
						}
					}
					catch
					{
						System.Windows.Forms.MessageBox.Show(Main.Language("bugreportactivatedfail"));
						CoreAPI.BugReportPath = "";
					}
				}
				else
				{
					System.Windows.Forms.MessageBox.Show(Main.Language("bugreportnocanceled"));
					CoreAPI.BugReportPath = "";
				}
			}
		}

		#endregion

		/// <summary>
		/// Resolves the entry against the base folder and checks that the full path still starts
		/// with it, ignoring case. Example: base "C:\data" becomes "C:\data\", and "..\x.txt"
		/// resolves to "C:\x.txt", which returns false. The added trailing separator keeps
		/// "C:\data2\..." from passing. An empty or null base falls back to the current directory.
		/// </summary>
		private static bool EntryStaysInside(string baseDir, string entryName)
		{
			string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
			if (!root.EndsWith(Path.DirectorySeparatorChar.ToString())) root += Path.DirectorySeparatorChar;
			string target = Path.GetFullPath(Path.Combine(root, entryName));
			return target.StartsWith(root, StringComparison.OrdinalIgnoreCase);
		}
	}
}
