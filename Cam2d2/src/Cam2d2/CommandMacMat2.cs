/*
 * Opens the machine and material dialog on the current Mac2 and Mat2 variables and disposes the
 * form once it closes.
 */
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	public class CommandMacMat2 : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.MacMat;
			unique_id = M.sph();
		}

		public void Execute()
		{
			Machine2 mac2 = CamAPI.Variables.Mac2;
			Material2 mat2 = CamAPI.Variables.Mat2;
			using (MacMatForm2 form = new MacMatForm2(mac2, mat2))
			{
				form.ShowDialog();
			}
		}
	}
}
