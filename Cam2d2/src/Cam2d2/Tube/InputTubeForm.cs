/*
 * Non-modal input dialog hosting a given form for tube input.
 */
using System.Windows.Forms;
using DALVEREX.DORROTRA;

namespace Cam2d2.Tube
{
	public class InputTubeForm : InputNonModalDialog
	{
		public InputTubeForm(Form f)
			: base(f)
		{
		}
	}
}
