/*
 * Once an open drawing is confirmed, lets the user choose sheets through
 * CommandHistory.SelectSheets and shows them in a modal SheetInventoryForm. A null result from the
 * selection ends the command without showing the form.
 */
using System.Collections.Generic;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using System.Windows.Forms;

namespace Cam2d2
{
	public class CommandSheetInventory : IUserCommand
	{
		#region IUserCommand Members

		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.SheetInventory;
            unique_id = Main.Language("commandsheetinventory_id");
		}

		public void Execute()
		{
			if (!CoreAPI.clu(Main.Language("opendrawingwarning"))) return; // No drawing opened

			List<EntitySheet> sheets = CommandHistory.SelectSheets();
			if (sheets == null) return;
			SheetInventoryForm sif = new SheetInventoryForm(sheets);
			sif.ShowDialog();
		}

		#endregion
	}
}
