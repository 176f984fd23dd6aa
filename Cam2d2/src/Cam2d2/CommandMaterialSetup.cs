using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System.Windows.Forms;
using ad;

namespace Cam2d2
{
	/// <summary>
	/// Shows only a notice; it changes neither the machine nor the material.
	/// </summary>
	internal class CommandMaterialSetup : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.MaterialSetup;
			unique_id = CommandMaterialSetup_GetCommandInfo_1();
		}

		public void Execute()
		{
			MessageBox.Show(CommandMaterialSetup_Execute_1());
		}

		// This command's hidden strings, of the same kind as ad.ajm: their source is not part of the
		// program's files, so each is empty.
		static string CommandMaterialSetup_GetCommandInfo_1() => string.Empty;
		static string CommandMaterialSetup_Execute_1() => string.Empty;
	}
}
