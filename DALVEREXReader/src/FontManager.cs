using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using DALVEREX.Genamo;

namespace DALVEREXReader
{
    /// <summary>
    /// Character shapes for general notes (212). IGES font codes name stroke fonts; every code is
    /// drawn here with the system's sans-serif outline font, flattened to closed polylines.
    /// </summary>
    internal static class FontManager
    {
        const float EmSize = 100f;

        /// <summary>
        /// The outline of c with its baseline start at the origin, em size height, sheared by the
        /// slant angle (radians from the baseline, PI/2 upright). charwidth receives the advance.
        /// </summary>
        public static Region2d DecodeCharacter(char c, double height, double slant, ref double charwidth, int fontcode)
        {
            double s = height / EmSize;
            double shear = Math.Abs(Math.Sin(slant)) < 1e-9 ? 0 : Math.Cos(slant) / Math.Sin(slant);
            FontFamily family = FontFamily.GenericSansSerif;
            string str = c.ToString();

            using (Font font = new Font(family, EmSize, FontStyle.Regular, GraphicsUnit.Pixel))
            using (Bitmap bmp = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                SizeF size = g.MeasureString(str, font, PointF.Empty, StringFormat.GenericTypographic);
                charwidth = (c == ' ' ? EmSize * 0.3 : size.Width) * s;
            }

            float ascent = EmSize * family.GetCellAscent(FontStyle.Regular) / family.GetEmHeight(FontStyle.Regular);
            Region2d res = new Region2d();
            using (GraphicsPath path = new GraphicsPath())
            {
                path.AddString(str, family, (int)FontStyle.Regular, EmSize, PointF.Empty, StringFormat.GenericTypographic);
                if (path.PointCount == 0)
                    return res;
                path.Flatten();
                PointF[] pts = path.PathPoints;
                byte[] types = path.PathTypes;
                Poly2d poly = null;
                for (int i = 0; i < pts.Length; i++)
                {
                    if ((types[i] & 0x07) == 0)
                    {
                        poly = new Poly2d();
                        res.Add(poly);
                    }
                    double y = (ascent - pts[i].Y) * s;
                    poly.Add(pts[i].X * s + y * shear, y);
                    if ((types[i] & 0x80) != 0)
                        poly.Closed = true;
                }
            }
            return res;
        }
    }
}
