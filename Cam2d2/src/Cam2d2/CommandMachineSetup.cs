/*
 * After the clu check and an expert-user check, shows machine setup, reloads material and machine,
 * updates CAM entities and redraws.
 */
using System.Windows.Forms;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	public class CommandMachineSetup : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.MachineSetup;
			unique_id = M.spg();
		}

		public void Execute()
		{
			if (!CoreAPI.clu(M.ksa()))
			{
				return;
			}

			if (!CoreAPI.SystemVariables.ExpertUser)
			{
				MessageBox.Show(LTF.AccessDenied);
				return;
			}

			MachineSetupForm MachForm = new MachineSetupForm(M.dkb());
			MachForm.ShowDialog();

			Material2 m2 = CamAPI.Variables.Mat2;
			if (m2 != null)
			{
				Machine2 m22;
				// GetMatMac overwrites m2, so the null check only decides whether this reload
				// happens.
				CamAPI.GetMatMac(out m2, out m22);
			}

			CamAPI.UpdateCAMEnts(-1d);
			CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
		}
	}
}
