using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using ad;

namespace Cam2d2
{
	class CommandMethod : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.MachineMethod;
			unique_id = CommandMethod_GetCommandInfo_1();
		}

		public void Execute()
		{
			Apply();
		}

		/// <summary>
		/// Needs a license and expert-user rights; if the dialog is cancelled, nothing is saved.
		/// </summary>
		public static void Apply()
		{
			if (!CoreAPI.CheckLicense(CommandMethod_Apply_1()))
				return;

			if(!CoreAPI.SystemVariables.ExpertUser)
			{
				MessageBox.Show(LTF.AccessDenied);
				return; 
			}
			Machine2 m;
			Material2 ma;
			if(!CamAPI.GetMatMac(out ma, out m))
				return;

			MethodForm form = new MethodForm(m);
			if(form.ShowDialog() == DialogResult.OK)
			{
				// The machine and the material are both saved because the form edits the machine's
				// cutting method.
				m.Save();
				ma.Save();
			}
		}

		// This command's hidden strings, of the same kind as ad.ajm: their source is not part of the
		// program's files, so each is empty.
		static string CommandMethod_GetCommandInfo_1() => string.Empty;
		static string CommandMethod_Apply_1() => string.Empty;
	}
}
