/*
 * Non-modal dialog input whose world redraw first draws the base scene, then has the attached
 * form, which must be a PlayPrepCut, paint its highlight.
 */
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.ComponentModel.Design;

using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;

namespace Cam2d2
{
	class InputPlayBev: InputNonModalDialog
	{	

		public InputPlayBev(Form frm) : base(frm)
		{
			
			
		}
	

				
		public override void OnRedrawWorld(Turtle.Painter p)
		{			
			base.OnRedrawWorld(p);
			
			((PlayPrepCut)frm).Highlight(p);
			
		}
	}
}
