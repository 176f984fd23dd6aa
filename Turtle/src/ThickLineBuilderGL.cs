/*
 * Emits OpenGL vertices for a thick polyline: each Add outputs the previous and new points offset
 * to both sides by half the width, and Close returns to the start.
 */
using Turtle.OpenGL;

namespace Turtle
{
    public class ThickLineBuilderGL
    {
        double lastX;
        double lastY;
        double startX;
        double startY;
        double halfWidth;
        double firstDX;
        double firstDY;
        bool first;        

        public void Add(double x, double y)
        {            
            // A quarter turn is added so the offset runs across the segment; e.g. lineWidth 4
            // gives halfWidth 2, and angle2 PI/2 gives dx 0, dy 2.
            double angle2 = MathUtil.Angle(lastX, lastY, x, y) + System.Math.PI / 2;
            double dx = System.Math.Cos(angle2) * halfWidth;
            double dy =  System.Math.Sin(angle2) * halfWidth;
            
            if (this.first)
            {
                // Saved so Close can re-emit the first segment's edge at the start point.
                firstDX = dx;
                firstDY = dy;
                this.first = false;
            }

            GL.Vertex2(lastX + dx, lastY + dy);
            GL.Vertex2(lastX - dx, lastY - dy);
            GL.Vertex2(x + dx, y + dy);
            GL.Vertex2(x - dx, y - dy);
            
            lastX = x;
            lastY = y;
        }

        /// <summary>
        /// Call before Add, which measures each segment from lastX, lastY.
        /// </summary>
        public void Start(double x, double y, double lineWidth)
        {            
            this.lastX = this.startX = x;
            this.lastY = this.startY = y;
            this.first = true;
            this.halfWidth = lineWidth * 0.5;
        }

        public void Close()
        {
            Add(startX, startY);

            if (!first)
            {
                GL.Vertex2(startX + firstDX, startY + firstDY);
                GL.Vertex2(startX - firstDX, startY - firstDY);
            }
        }
    }
}
