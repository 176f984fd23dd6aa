/*
 * Non-modal input wrapper whose world redraw draws the base content and then lets the wrapped form
 * highlight its edge. The wrapped form must be a DefineBevelForm or the cast throws.
 */
using System.Windows.Forms;

using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using Turtle;

namespace Cam2d2
{
    class InputBevelForm : InputNonModalDialog
    {
        public InputBevelForm(Form frm) : base(frm) { }
        public override void OnRedrawWorld(Painter p)
        {
            base.OnRedrawWorld(p);
            ((DefineBevelForm)frm).HighlightEdge(p);
        }
    }
}
