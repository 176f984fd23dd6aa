/*
 * Holds a static list of caption and action pairs and, when run as a user command, shows them
 * sorted by caption in a dialog and runs the chosen action. A caption that is already registered
 * is ignored. The dialog is built once and reused, and the last chosen row is kept in user config.
 */
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DALVEREX.DORROTRA.Forms;
namespace DALVEREX.DORROTRA
{
public class CommandCustom : IUserCommand
	{
		/// <summary>
		/// Shared across all instances; Execute sorts it in place by caption before showing the
		/// dialog.
		/// </summary>
		private static List<Pair<string, Action>> customCommands = new List<Pair<string, Action>>();
		private static Set<string> ids = new Set<string>();
		private static DALVEREX.DORROTRA.Forms.CustomCommandForm form = null;
		public static void Add(string caption, Action action)
		{
			if (ids.Contains(caption))
			{
				return;
			}
			ids.Add(caption);
			customCommands.Add(new Pair<string, Action>(caption, action));
		}
		public static void Add(string commandid, bool addalways = false)
		{
			// Registers only when addalways is true, using the command id as the caption and an
			// action that invokes that command.
			if (addalways)
			{
				Add(commandid, delegate
				{
					CoreAPI.InvokeUserCommand(commandid, false);
				});
			}
		}
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.CustomCommand;
			unique_id = ad.ajm.xbl();
			shortkey = new ShortCutEx(ad.ajm.xbm());
		}
		public void Execute()
		{
			this.SortCustomCommands();
			// Built on the first run only, so the stored last-used row is preselected just that
			// once.
			if (CommandCustom.form == null)
			{
				CommandCustom.form = new CustomCommandForm(CommandCustom.customCommands);
				CommandCustom.form.TrySelect(this.GetLastUsedCustomCommand());
			}
			if (CommandCustom.form.ShowDialog() == DialogResult.Cancel)
			{
				return;
			}
			this.SetLastUsedCustomCommand(CommandCustom.form.GetSelectedRow());
			Action action = CommandCustom.form.GetAction();
			if (action != null)
			{
				action();
			}
		}
		private void SetLastUsedCustomCommand(string cmdid)
		{
			using (UserConfig userConfig = new UserConfig(ad.ajm.xbn(), false, false))
			{
				userConfig[ad.ajm.xbo()] = cmdid;
			}
		}
		private string GetLastUsedCustomCommand()
		{
			string result = ad.ajm.dkb();
			using (UserConfig userConfig = new UserConfig(ad.ajm.xbn(), false, false))
			{
				result = userConfig.String(ad.ajm.xbo(), ad.ajm.dkb());
			}
			return result;
		}
		private void SortCustomCommands()
		{
			CommandCustom.customCommands.Sort((Pair<string, Action> a, Pair<string, Action> b) => a.First.CompareTo(b.First));
		}
	}
}
