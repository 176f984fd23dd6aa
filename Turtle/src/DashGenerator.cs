/*
 * Splits a line or polyline into dashes following a pattern of lengths that alternately draw and
 * skip, returning each drawn piece as a flat list of x,y coordinates. MakeLine and MakePoly seed
 * the result with the start point and the pattern state. InternalMakeLine advances that state
 * along each segment, so in a polyline the pattern carries on across corners instead of
 * restarting.
 */
using System.Collections.Generic;

namespace Turtle
{
    public static class DashGenerator
    {
        public static void MakeLine(double x1, double y1, double x2, double y2, double dashscale, double[] dashes, out List<List<double>> result_xy)
        {
            // A scale below 1 is raised to 1, so dashes are never shorter than the pattern's own
            // lengths.
            if (dashscale < 1)
                dashscale = 1;

            result_xy = new List<List<double>>();
            List<double> first = new List<double>();
            first.Add(x1);
            first.Add(y1);
            result_xy.Add(first);

            int dashidx = 0;
            // This reads dashes[0], so the pattern must hold at least one length.
            double dashleft = dashes[0] * dashscale;
            bool dashon = true;
            InternalMakeLine(x1, y1, x2, y2, dashscale, dashes, ref dashidx, ref dashleft, ref dashon, result_xy);
        }

        public static void MakePoly(bool close, double[] xy, double dashscale, double[] dashes, out List<List<double>> result_xy)
        {
            if (dashscale < 1)
                dashscale = 1;

            int n = xy.Length;
            result_xy = new List<List<double>>();
            List<double> first = new List<double>();
            // Fewer than two coordinates give an empty result, without even the start point.
            if (n < 2)
                return;

            double cx = xy[0];
            double cy = xy[1];
            first.Add(cx);
            first.Add(cy);

            result_xy.Add(first);
            int dashidx = 0;
            double dashleft = dashes[0] * dashscale;
            bool dashon = true;
            int i = 2;
            while (i < n)
            {
                double x = xy[i++];
                double y = xy[i++];
                InternalMakeLine(cx, cy, x, y, dashscale, dashes, ref dashidx, ref dashleft, ref dashon, result_xy);
                cx = x;
                cy = y;
            }
            // The closing segment back to the first point is drawn only for three or more points,
            // that is, more than four coordinates.
            if (n > 4 && close)
                InternalMakeLine(cx, cy, xy[0], xy[1], dashscale, dashes, ref dashidx, ref dashleft, ref dashon, result_xy);
        }

        static void InternalMakeLine(double x1, double y1, double x2, double y2, double dashscale, double[] dashes,
            ref int dashidx, ref double dashleft, ref bool dashon, List<List<double>> lxy)
        {
            double distance = GeomUtil.Distance(x1, y1, x2, y2);
            int dashcount = dashes.Length;
            // Segments shorter than 0.001 are skipped without changing the dash state.
            if (distance < 0.001 || dashcount <= 0)
                return;

            double dx = x2 - x1;
            double dy = y2 - y1;
            dx = dx / distance;
            dy = dy / distance;
            List<double> currentlist = lxy[lxy.Count - 1];
            // With dashes {4, 2} from (0,0) to (10,0), the dash ends at (4,0) and a new list
            // opens. The gap then ends at (6,0), which starts that list. The remaining 4 is not
            // less than 4, so the loop stops and (10,0) ends the second piece, leaving dashleft at
            // 0.
            while (dashleft < distance)
            {
                distance = distance - dashleft;
                x1 = x1 + dx * dashleft;
                y1 = y1 + dy * dashleft;
                currentlist.Add(x1);
                currentlist.Add(y1);
                dashon = !dashon;
                dashidx = (dashidx + 1) % dashcount;
                dashleft = dashes[dashidx] * dashscale;
                if (!dashon)
                {
                    currentlist = new List<double>();
                    lxy.Add(currentlist);
                }
            }
            // If the line ends inside a gap, the open list gets no point here and may stay empty
            // in the result.
            if (dashon && dashleft > 0.001)
            {
                currentlist.Add(x2);
                currentlist.Add(y2);
            }
            dashleft = dashleft - distance;
        }
    }
}
