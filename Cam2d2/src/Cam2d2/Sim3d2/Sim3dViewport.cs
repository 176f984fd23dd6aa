/*
 * An Eyeshot model view that sorts its entities for transparency before each viewport draw and
 * writes a status text in the overlay. The text is drawn only when it differs from the default
 * value it starts with, in the color and bold font set here.
 */
using System.Drawing;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Graphics;
using devDept.Geometry;

namespace Cam2d2.Sim3d2
{
    class Sim3dViewport : devDept.Eyeshot.Control.Model
    {
        public string SimText = ad.ajm.dkb();
        public Color SimTextColor = Color.Red;
        float _SimTextHeight = 10;
        public float SimTextHeight
        {
            get
            {
                return _SimTextHeight;
            }
            set
            {
                _SimTextHeight = value;
                // A System.Drawing Font cannot change size, so each new height builds a new font.
                SimFont = new Font(ad.ajm.gcb(), _SimTextHeight, FontStyle.Bold);
            }
        }
        Font SimFont = new System.Drawing.Font(ad.ajm.gcb(), 20, FontStyle.Bold);

        protected override void DrawViewport(DrawSceneParams myParams)
        {
            myParams.Entities = SortEntitiesForTransparency(
                myParams.Viewport, Entities
            );
            base.DrawViewport(myParams);
        }

        protected override void DrawOverlay(DrawSceneParams data)
        {
            // Text equal to the initial default value counts as no text, so nothing is drawn.
            if (SimText != ad.ajm.dkb())
            {
                DrawText(5, Size.Height - 1, SimText, SimFont, SimTextColor, ContentAlignment.TopLeft);
            }

            base.DrawOverlay(data);
        }
    }
}
