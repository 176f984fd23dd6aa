/*
 * Eyeshot model control that draws one highlighted line on top of the scene whenever its public
 * field is set.
 */
using System.Drawing;
using devDept.Eyeshot;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System.Windows.Forms;
using devDept.Eyeshot.Entities;

namespace Cam2d2
{
    class FormulaViewport : devDept.Eyeshot.Control.Model
    {
        public Line l;

        /// <summary>
        /// The line is drawn before the base overlay, 4 wide and in gold. Setting l to null removes
        /// it on the next redraw.
        /// </summary>
        protected override void DrawOverlay(devDept.Eyeshot.DrawSceneParams data)
        {
            if(l != null)
            {
                DrawLine(l, 4, Color.Gold);
            }
            base.DrawOverlay(data);
        }

        /// <summary>
        /// Projects the world endpoints to screen coordinates and draws between them. Size and
        /// colour change only when they are given; otherwise the render context's current state is
        /// used.
        /// </summary>
        public void DrawLine(Line l, float lw = 0, Color? col = null)
        {
            if (lw > 0)
            {
                this.RenderContext.SetLineSize(lw);
            }

            if (col != null)
            {
                this.RenderContext.SetColorWireframe(col.Value);
            }

            this.RenderContext.DrawLine(this.WorldToScreen(l.StartPoint), this.WorldToScreen(l.EndPoint));
        }
    }
}
