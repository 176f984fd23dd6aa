/*
 * Turns a polyline into OpenGL vertices for a band half the line width on each side. Start sets
 * the origin and width. Each Add emits an offset pair at both ends of the segment from the
 * previous point. Close runs a segment back to the start and then re-emits the first segment's
 * offsets there.
 */
using OpenTK.Graphics.OpenGL;
using System;

namespace Turtle
{
    public class ThickLineBuilderTK
    {
        double lastX;
        double lastY;
        double startX;
        double startY;
        double halfWidth;
        double firstDX;
        double firstDY;
        bool first;
        public void Add( double x, double y )
        {
            // Adding 90 degrees to the segment angle gives its normal; a segment along +x yields
            // an offset of (0, halfWidth).
            double angle = MathUtil.Angle( lastX, lastY, x, y ) + Math.PI / 2;
            double dx = Math.Cos( angle ) * halfWidth;
            double dy = Math.Sin( angle ) * halfWidth;

            // The first segment's offsets are kept for Close.
            if( first )
            {
                firstDX = dx;
                firstDY = dy;
                first = false;
            }

            GL.Vertex2( lastX + dx, lastY + dy );
            GL.Vertex2( lastX - dx, lastY - dy );
            GL.Vertex2( x + dx, y + dy );
            GL.Vertex2( x - dx, y - dy );

            lastX = x;
            lastY = y;
        }

        public void Start( double x, double y, double lineWidth )
        {
            lastX = startX = x;
            lastY = startY = y;
            first = true;
            halfWidth = lineWidth * 0.5;
        }

        public void Close()
        {
            Add( startX, startY );
            if( !first )
            {
                // The start point is repeated with the first segment's offsets, so the closing
                // band ends on the edges where the outline began.
                GL.Vertex2( startX + firstDX, startY + firstDY );
                GL.Vertex2( startX - firstDX, startY - firstDY );
            }
        }
    }
}
