/*
 * Paints the shared background of tab headers, the area under the tabs and button frames, using
 * one set of colours, pens and brushes. Each Draw method builds a path with one of the two private
 * path builders, fills it, then adds its border lines. Every Draw call switches the Graphics to
 * anti-aliasing and leaves it that way for later drawing.
 */
using System.Drawing.Drawing2D;
using System.Drawing;

namespace DALVEREX.DORROTRA.RPTools
{
    public static class RPDrawUtil
    {
        /// <summary>
        /// Background shades shared by all tab painters. The light one fills active or hovered tabs
        /// and the tab area. The dark one fills idle tabs.
        /// </summary>
        public static Color RGBLightBG = Color.FromArgb(245, 245, 245);
        public static Color RGBDarkBG = Color.FromArgb(211, 211, 211);
        public static Color RGBHooverBG = Color.FromArgb(231, 231, 231); 

        /// <summary>
        /// These pens and brushes are static and shared for the whole process, and several are
        /// stock system objects, so callers use them without disposing them.
        /// </summary>
        public static Pen PenDarkBorder = Pens.LightGray;
        public static Pen PenLightBorder = Pens.White;
        public static Pen PenActiveBorder = Pens.Gray;
        public static Pen PenBorder = new Pen(Color.FromArgb(184, 184, 184));


        /// <summary>
        /// Same colour as the light background, so a line drawn with it blends into the tab area
        /// fill.
        /// </summary>
        public static Pen PenLight = new Pen(RPDrawUtil.RGBLightBG);


        public static Brush BrushInactive = new SolidBrush(Color.FromArgb(60, 60, 60));
        public static Brush BrushHighlight = new SolidBrush(Color.FromArgb(60, 60, 60));

        public static Brush BrushHoover = new SolidBrush(RGBHooverBG);


        public static void DrawButtonFrame(Graphics g, int x, int y, int w, int h, bool pressed, Color topcolor, Color botcolor, Pen bordercolor, int radius = 4)
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;

            var path = RPDrawUtil.RoundRectPath(x, y, w, h, radius);

            Color color1 = topcolor;
            Color color2 = botcolor;

            // When pressed, the two gradient colours swap, so the bottom colour is at the top.
            using (var brush = new LinearGradientBrush(new System.Drawing.Rectangle(x, y, w, h), pressed ? color2 : color1, pressed ? color1 : color2, LinearGradientMode.Vertical))
                g.FillPath(brush, path);
        }

        public static void DrawTabFrame(Graphics g, int x, int y, int w, int h, bool highlight, bool active)
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;

            var path = RPDrawUtil.RoundTabPath(x, y, w, h, 0);
          

            // Active or hovered tabs get the light fill, idle ones the dark fill.
            using (var brush = new SolidBrush(active|| highlight ? RGBLightBG : RGBDarkBG))
                g.FillPath(brush, path);


            // The side borders are drawn at 0 and w-1 in the control's own coordinates, the first
            // and last visible pixel columns.
            g.DrawLine(RPDrawUtil.PenBorder, 0, 0, 0, h);
            g.DrawLine(RPDrawUtil.PenBorder, w-1, 0, w -1, h);


            // An inactive tab keeps a border along its bottom row. The active one paints that row
            // in the area colour instead, matching the fill of DrawTabArea.
            if (!active)
                g.DrawLine(RPDrawUtil.PenBorder, 0, h-1, w, h-1);

            else
                g.DrawLine(RPDrawUtil.PenLight, 0, h-1, w, h-1);
            
        }
        public static void DrawTabArea(Graphics g, int x, int y, int w, int h)
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;

            var path = RPDrawUtil.RoundRectPath(x, y, w, h, 0);

            using (var brush = new SolidBrush(RGBLightBG))
                g.FillPath(brush, path);

            // Only the top edge of the tab area is outlined.
            g.DrawLine(RPDrawUtil.PenBorder, 0, 0, w, 0);

        }

        // Generate GraphicsPath for rounded rectangle
        private static GraphicsPath RoundRectPath(int x, int y, int w, int h, int rad)
        {
            var path = new GraphicsPath();
            var diam = rad * 2;

            // A radius below 1 gives a plain rectangle covering w by h.
            if (rad < 1)
            {
                path.AddRectangle(new RectangleF(x, y, w, h));
                return path;
            }

            // Shrinking by one makes the right and bottom arcs end at x+w-1 and y+h-1. For
            // example, x=0, w=10 and rad=4 place the right arcs from 1 to 9.
            w--;
            h--;
            path.AddArc(x + w - rad * 2, y, diam, diam, 270, 90);
            path.AddArc(x + w - rad * 2, y + h - rad * 2, diam, diam, 0, 90);
            path.AddArc(x, y + h - rad * 2, diam, diam, 90, 90);
            path.AddArc(x, y, diam, diam, 180, 90);
            path.CloseFigure();

            return path;
        }
        private static GraphicsPath RoundTabPath(int x, int y, int w, int h, int rad)
        {
            var path = new GraphicsPath();


            // DrawTabFrame passes a radius of 0, so its tabs always take this rectangle branch.
            if (rad < 1)
            {

                path.AddRectangle(new RectangleF(x, y, w, h));
                return path;
            }

            w--;
            h--;
            var diam = rad * 2;
            // The rounded variant goes up the left side, over both top corners and down the right
            // side. It adds no bottom segment and never calls CloseFigure.
            path.AddLine(x, y + h, x, y + rad);
            path.AddArc(x, y, diam, diam, 180, 90);
            path.AddArc(x + w - rad * 2, y, diam, diam, 270, 90);
            path.AddLine(x + w, y + rad, x + w, y+ h);
          
            return path;
        }
    }
}
