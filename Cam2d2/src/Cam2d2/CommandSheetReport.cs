using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	#region Command Report
	/// <summary>
	/// Command Report
	/// </summary>
	public class CommandSheetReport : IUserCommand
	{
		#region IUserCommand Members
		/// <summary>
		/// GetCommandInfo
		/// </summary>
		/// <param name="name"></param>
		/// <param name="unique_id"></param>
		/// <param name="shortkey"></param>
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
            name = LTF.SheetReport;
			unique_id = nameof(CommandSheetReport);
		}

		/// <summary>
		/// Execute
		/// </summary>
		public void Execute()
		{
            // Without the R24_1 license the command returns silently.
            if (!CoreAPI.HasRead(LIC_VER.R24_1))
                return;

			// The form is modal and is disposed when it closes.
			using (SheetReportForm form = new SheetReportForm())
				form.ShowDialog();
		}
		#endregion
	}
	#endregion
}
