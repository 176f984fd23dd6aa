/*
 * Opens a file dialog on the Samples folder under CoreAPI.PathRes and opens each chosen file
 * through CommandOpen.Apply.
 */
using System;
using System.Windows.Forms;
namespace DALVEREX.DORROTRA.Commands
{
	/// <summary>
	/// Summary description for CommandShowSamples.
	/// </summary>
	public class CommandOpenSamples : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.Samples;
			unique_id = "Telnevel.Commands.OpenSamples";
		}
		public void Execute()
		{

			#region string fileName
			string fileName;
			bool retVal = CoreAPI.SelectOpenFileName(out fileName, false, true, CoreAPI.PathRes + @"Samples", null);
			#endregion

			if (retVal)
			{
				#region loop through file names!
				// The chosen names arrive as one string separated by '|', so a single pick becomes
				// a one-element split.
				string[] parts = fileName.Split('|');
				foreach (string part in parts)
					CommandOpen.Apply(part, true, false, true, false); 
				#endregion
			}

		}
	}
}
