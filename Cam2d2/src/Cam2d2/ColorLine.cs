/*
 * Draws a straight line and an arc whose color blends from a start color to an end color. Each
 * DirectDraw regenerates the entity, sets the painter attributes, then calls DrawLineT with one
 * color per endpoint. The arc is drawn as 100 short chords, with end colors taken from a two-stop
 * map at parameters 0 and 1.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System.Drawing;
using Turtle;

namespace Cam2d2
{
    internal class ColorLine : EntityLine
    {
        int col1;
        int col2;

        public ColorLine(Point2d p1, Point2d p2, Color col1, Color col2)
            : base(p1.x, p1.y, p2.x, p2.y)
        {
            // Masking with 0xffffff keeps only the RGB bytes and drops alpha; opaque red
            // 0xFFFF0000 becomes 0xFF0000.
            this.col1 = col1.ToArgb() & 0xffffff;
            this.col2 = col2.ToArgb() & 0xffffff;
        }


        ///====================================================
        /// This function is called when it is necessary to force
        /// the drawing of an entity.
        ///====================================================
        public override void DirectDraw(Painter painter, RegenData regdata, DirectDrawMode drawmode, Drawing drw)
        {
            Regenerate(painter);

            this.SetDirectPainterAttribs(painter, regdata, drawmode);
            painter.DrawLineT(Line.Start.x, Line.Start.y,
                         Line.End.x, Line.End.y, col1, col2);
        }

    }

    class ColorArc : EntityArc
    {
        ColorMap cmap;

        public ColorArc(Arc2d a, Color col1, Color col2)
            : base(a)
        {
            cmap = new ColorMap();
            cmap.Add(0.0, col1);
            cmap.Add(1.0, col2);
        }

        ///====================================================
        /// This function is called when it is necessary to force
        /// the drawing of an entity.
        ///====================================================
        public override void DirectDraw(Painter painter, RegenData regdata, DirectDrawMode drawmode, Drawing drw)
        {
            Regenerate(painter);
            this.SetDirectPainterAttribs(painter, regdata, drawmode);
           
            // Step i spans parameters i/100 to (i+1)/100, so i=0 covers 0.0 to 0.01 and i=99 ends
            // at 1.0. Neighbouring chords share endpoints and colors.
            for (int i = 0; i < 100; i++)
            {
                double d = (double)i / 100.0;
                double dd = (double)(i + 1) / 100.0;

                var p1 = Arc.Eval(d);
                var p2 = Arc.Eval(dd);

                int c1 = cmap.Get(d).ToArgb();
                int c2 = cmap.Get(dd).ToArgb();

                c1 &= 0xffffff;
                c2 &= 0xffffff;

                painter.DrawLineT(p1.x, p1.y, p2.x, p2.y, c1, c2);
            }
        }
    }



}
