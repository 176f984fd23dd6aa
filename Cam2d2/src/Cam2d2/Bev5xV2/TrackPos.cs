/*
 * Runs an optional drawing callback during each full overlay draw and ends on the first mouse
 * press. This lets a caller show temporary graphics until the user clicks.
 */
using devDept.Eyeshot.Entities;
using DALVEREX.DORROTRA;
using System;
using System.Drawing;
using System.Windows.Forms;

using Point = System.Drawing.Point;

namespace Cam2d2.Bev5xV2
{
    class TrackPos : Event3d5x
    {
        Action DrawFunc;
        public TrackPos(string Caption, Action DrawFunc=null) : base(Caption)
        {
            this.DrawFunc = DrawFunc;
        }

        protected override void Startup()
        {
            AddOption(Accept);
        }
        public override void DrawOverlayFull(devDept.Eyeshot.DrawSceneParams myParams)
        {
            if (DrawFunc != null)
                DrawFunc();

            // Both pops run after the callback, and they run whether or not a callback was given.
            vp.RenderContext.PopShader();
            vp.RenderContext.PopDepthStencilState();

        }
        public override void OnMouseDown(Point point, MouseEventArgs e)
        {
            // Any mouse button ends the event, whatever the point.
            End();
        }
    }
}
