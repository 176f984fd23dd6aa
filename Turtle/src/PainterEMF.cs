using System.Drawing;

namespace Turtle
{
    /// <summary>Paints on a PictureEMF through GDI+ (as PainterGDIPlus, y up).</summary>
    public class PainterEMF : PainterGDIPlus
    {
        readonly Graphics gfx;

        public PainterEMF(PictureEMF pic)
            : this(pic.CreateGraphics())
        {
        }

        PainterEMF(Graphics g)
            : base(g)
        {
            gfx = g;
        }

        public override void Dispose()
        {
            base.Dispose();
            gfx.Dispose();
        }
    }
}
