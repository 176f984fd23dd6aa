using DALVEREX.Genamo;
using System.Windows.Forms;

namespace DALVEREX.DORROTRA
{
	class CommandDrawingNote : IUserCommand
	{

		// ============================================================================================
		// Interface:

		public void Execute()
		{
			// Get the current drawing:
			Drawing drawing = CoreAPI.CurrentDrawing;
			// With no drawing open the command does nothing.
			if (drawing != null)
			{
				drawing.ShowDrawingNote();
			}
		}

		/// <summary>
		/// Only name and unique_id are set; shortkey is passed through unchanged.
		/// </summary>
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			// The name of the command:
			name = LTF.DrawingNote;
			// A unique identifier:
			unique_id = this.GetType().FullName;
		}
	}
}
