using DALVEREX.Genamo;
using Turtle;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// A grip of a selected entity: a point that can be dragged to stretch it. ID tells the entity
    /// which of its points it is. Drawn as a square of GripPixels in the grip colour.
    /// </summary>
    public class Grip : Point2d
    {
        public int ID;

        public Grip(int id, double x, double y) : base(x, y)
        {
            this.ID = id;
        }

        public Grip(int id, Point2d pt) : base(pt.x, pt.y)
        {
            this.ID = id;
        }

        protected static SystemVariables SystemVariables
        {
            get { return CoreAPI.SystemVariables; }
        }

        public virtual void Draw(Painter p)
        {
            int sz = SystemVariables.GripPixels;
            p.Color = SystemVariables.RGBGrip;
            p.LineWidth = 1;
            double x0, y0;
            p.Transform.Apply(x, y, out x0, out y0, true);
            if (SystemVariables.FilledGrips)
                p.FillRectangle(x0 - sz, y0 - sz, x0 + sz, y0 + sz);
            else
                p.DrawPolyLine(true, x0 - sz, y0 - sz, x0 + sz, y0 - sz, x0 + sz, y0 + sz, x0 - sz, y0 + sz);
        }

        /// <summary>
        /// Whether a view pixel is on the grip's square.
        /// </summary>
        public bool HitTest(int cursorx, int cursory)
        {
            Drawing drw = CoreAPI.CurrentDrawing;
            if (drw == null)
                return false;
            Point2i p = DirectDrawUtil.ToScreen(drw, this);
            int sz = SystemVariables.GripPixels;
            return System.Math.Abs(p.X - cursorx) <= sz && System.Math.Abs(p.Y - cursory) <= sz;
        }
    }
}
