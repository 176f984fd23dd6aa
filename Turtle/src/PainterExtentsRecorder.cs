/*
 * Stands in for a drawing surface and only widens the box RecordedExtents, through Record or
 * Append, for each pixel, line, filled path or picture it is given. Reading pixels, clearing and
 * disposal do nothing, and pictures it creates are software pictures.
 */
namespace Turtle
{
    /// <summary>
    /// A painter without a surface: it only records the box, in pixel coordinates, that all it
    /// is asked to draw would cover (RecordedExtents). Nothing is clipped.
    /// </summary>
    public class PainterExtentsRecorder : Painter
    {
        public readonly Rectangle2 RecordedExtents = new Rectangle2();

        public override int Width { get { return 0; } }
        public override int Height { get { return 0; } }

        /// <summary>
        /// Appends a square reaching grow from the point on every side: with grow 2, the point
        /// (10,0) adds the box (8,-2)-(12,2).
        /// </summary>
        private void Record(double x, double y, double grow)
        {
            RecordedExtents.Append(x - grow, y - grow, x + grow, y + grow);
        }

        public override void SetPixel(int x, int y, int rgb)
        {
            // A pixel covers the unit square from (x,y) to (x+1,y+1), so both of its corners are
            // recorded.
            Record(x, y, 0);
            Record(x + 1, y + 1, 0);
        }

        public override int GetPixel(int x, int y)
        {
            return 0;
        }

        public override void Clear(int rgb)
        {
        }

        public override void DrawLine(double x1, double y1, double x2, double y2)
        {
            // Each end is padded by half the line width: a line of width 4 from (0,0) to (10,0)
            // records (-2,-2)-(12,2).
            Record(x1, y1, LineWidth / 2);
            Record(x2, y2, LineWidth / 2);
        }

        public override void FillPath(GFXPath path)
        {
            Rectangle2 r = path.Extents;
            // An empty path adds nothing and leaves the box as it was.
            if (!r.Empty)
                RecordedExtents.Append(r.XMin, r.YMin, r.XMax, r.YMax);
        }

        public override void DrawPicture(Picture p, double x, double y)
        {
            // The picture is taken to cover its full size rightward and upward from (x,y).
            RecordedExtents.Append(x, y, x + p.Width, y + p.Height);
        }

        public override void Blit(Picture p, int dst_x, int dst_y, int dst_w, int dst_h, int src_x, int src_y, int src_w, int src_h)
        {
            RecordedExtents.Append(dst_x, dst_y, dst_x + dst_w, dst_y + dst_h);
        }

        public override Picture CreatePictureFromSize(int width, int height)
        {
            return new SoftPicture(width, height);
        }

        public override Picture CreatePictureFromSoftPicture(SoftPicture img)
        {
            // The same object is returned, not a copy.
            return img;
        }

        public override void Dispose()
        {
        }
    }
}
