/*
 * Opens a modal two-column list of every user command of the main window, showing each command's
 * name beside the shortcut bound to its dictionary key. Nothing opens when there is no main
 * window, and the second column stays blank for commands without a binding.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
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
				// ShowDialog blocks until the dialog closes; the using blocks then dispose both
				// the form and the list.
				f.ShowDialog();
			}
		}
	}
}
