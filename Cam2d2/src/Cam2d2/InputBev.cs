/*
 * Non-modal dialog input that, after the normal world redraw, lets the attached CutBevelForm2
 * paint its highlight.
 */
using Turtle;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	class InputBev: InputNonModalDialog
	{	

		public InputBev(System.Windows.Forms.Form frm) : base(frm)
		{
			
			
		}
	

				
		public override void OnRedrawWorld(Painter p)
		{			
			base.OnRedrawWorld(p);
			
			((CutBevelForm2)frm).Highlight(p);
			
		}
	}
}
