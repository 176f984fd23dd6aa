/*
 * Shows a ResultForm as non-modal input that ignores Escape, letting the visible form draw its
 * highlight on each world redraw.
 */
using DALVEREX.DORROTRA;
using System.Windows.Forms;
using Turtle;

namespace NestCNSMelbelia
{
    internal class InputNestResult : InputNonModalDialog
    {
        public InputNestResult(Form frm) : base(frm)
        {
            ObeyEscape = false;
        }

        public override void OnRedrawWorld(Painter p)
        {
            base.OnRedrawWorld(p);

            if (this.frm.Visible)
                (this.frm as ResultForm).Highlight(p);
        }
    }
}
