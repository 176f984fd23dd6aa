/*
 * Interactive event offering Next (N key) and Previous (P key) options, plus an optional drawing
 * callback for its overlay.
 */
using System;
using System.Windows.Forms;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Eyeshot;
using DALVEREX.DORROTRA;

namespace Cam2d2.Bev5xV2
{
    internal class NextPrevEvent : Event3d5x
    {
        Action draw;
        public NextPrevEvent(string Caption,Action DrawFunc=null) : base(Caption)
        {
            this.AddOption(new EventOption(PartsEditor_Resources.NextPreviousEvent, LTF.Next, new ShortKey(Keys.N), true, true, true, null, true));
            this.AddOption(new EventOption(PartsEditor_Resources.NextPreviousEvent1, LTF.Previous, new ShortKey(Keys.P), true, true, true, null, true));

            draw = DrawFunc;
        }      
        public override void DrawOverlayFull(DrawSceneParams myParams)
        {
            base.DrawOverlayFull(myParams);

            // When a callback was given, it runs on each full overlay draw, after the base overlay
            // has been drawn.
            if (draw != null)
                draw.Invoke();
        }
    }
 
}
