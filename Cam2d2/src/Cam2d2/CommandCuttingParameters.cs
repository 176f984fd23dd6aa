/*
 * Opens the cutting parameters dialog for the current machine and material, after CoreAPI.clu
 * allows it; on OK it saves the machine and refreshes CAM entities and the display.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System.Windows.Forms;
using Cam2d2;

namespace Cam2d2
{
	public class CommandCuttingParameters : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.CuttingParameters;
			unique_id = "{E18DD417-4D92-439b-A1D1-EBF7DD756654}";
		}

		public void Execute()
		{
			Apply();
		}

		public static void Apply()
		{
			if (!CoreAPI.clu(LTF.Cldcld))
				return;

			Machine2 mac;
			Material2 mat;

			if (!CamAPI.GetMatMac(out mat, out mac))
				return;

			using (CuttingParametersForm f = new CuttingParametersForm(mac, mat))
			{
				if (f.ShowDialog() == DialogResult.OK)
				{
					mac.Save();
					CamAPI.UpdateCAMEnts();
					CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
				}
			}
		}
	}
}
