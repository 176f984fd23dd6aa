/*
 * Fills integer polygons by scan conversion, calling hline(x1, y, x2) for each run of interior
 * pixels on a row. ScanConvert finds each polygon's lowest, leftmost vertex and the overall row
 * range. AddPolyScans turns every sloped edge into per-row crossings, each with an X and a winding
 * direction, while CollectHorizontalSpans gathers flat edges per row. After each row is sorted by
 * X, the flat runs are merged in, and rows are filled by even-odd pairing or by nonzero winding
 * count. All polygons share the same rows, so their overlaps follow the chosen rule.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Turtle
{
    public static class FillPoly
    {
        public static void ScanConvert(List<List<Point>> polys, FillHLineDelegate hline, bool evenodd)
        {
            int ymin = int.MaxValue;
            int ymax = int.MinValue;
            bool hasedges = false;
            List<int> startpts = new List<int>();
            foreach (List<Point> p in polys)
                startpts.Add(FindMinMax(p, ref ymin, ref ymax, ref hasedges));
            if (!hasedges)
                return;
            int cnt = ymax - ymin + 1;
            List<AELIntersection>[] spans = new List<AELIntersection>[cnt];
            Dictionary<int, List<HorizontalSpan>> horspans = new Dictionary<int, List<HorizontalSpan>>();
            for (int i = 0; i < spans.Length; i++)
                spans[i] = new List<AELIntersection>(4);
            for (int i = 0; i < startpts.Count; i++)
            {
                int startidx = startpts[i];
                if (startidx >= 0)
                {
                    AddPolyScans(polys[i], startpts[i], ymin, spans, horspans);
                    CollectHorizontalSpans(polys[i], horspans, startidx, ymin);
                }
            }

            foreach (List<AELIntersection> x in spans)
                x.Sort((a, b) => { return a.X - b.X; });

            // Join horizontal spans to ordinary spans

            foreach (KeyValuePair<int, List<HorizontalSpan>> kvp in horspans)
            {
                int ypos = kvp.Key;
                bool sort = false;
                foreach (HorizontalSpan x in kvp.Value)
                {
                    if (MergeHorizontalSpan(spans[ypos], x))
                        sort = true;
                }
                if (sort)
                    spans[ypos].Sort((a, b) => { return a.X - b.X; });
            }

            for (int y = 0; y < cnt; y++)
            {
                List<AELIntersection> ihh = spans[y];
                if (evenodd)
                {
                    // Simple evenodd filling
                    bool draw = false;
                    int x1 = 0;
                    // Crossings pair up in order: at X 2, 5, 8 and 11 the row gets hline(2, y, 5)
                    // and hline(8, y, 11). An odd last crossing starts a run that is never drawn.
                    for (int i = 0; i < ihh.Count; i++)
                    {
                        int yy = ymin + y;
                        if (!draw)
                            x1 = ihh[i].X;
                        else
                            hline(x1, yy, ihh[i].X);

                        draw = !draw;
                    }
                }
                else
                {
                    // Nonzero filling
                    int n = 0;
                    int x1 = 0;
                    int ec = ihh.Count;
                    for (int i = 0; i < ec; i++)
                    {
                        int yy = ymin + y;
                        // n is the running winding sum. A run opens at a crossing met while n is 0
                        // and closes at the one that brings it back to 0. For crossings 2(+1),
                        // 4(+1), 7(-1), 9(-1), n goes 1, 2, 1, 0, giving one hline(2, y, 9), where
                        // even-odd would leave 4 to 7 unfilled.
                        if (n == 0)
                            x1 = ihh[i].X;
                        else if (n + ihh[i].YDir == 0)
                            hline(x1, yy, ihh[i].X);
                        n += ihh[i].YDir;
                    }
                }
            }
        }

        /// <summary>
        /// Records one polygon's flat edges per row, as [left, right] ranges carrying the direction
        /// of the sloped edge that led into them.
        /// </summary>
        private static void CollectHorizontalSpans(List<Point> poly, Dictionary<int, List<HorizontalSpan>> horspans, int startindex, int ymin)
        {
            int idx = startindex;
            int npts = poly.Count;
            int bottomdir = 1;
            bool horizontalBottom = false;
            // Find non-horizontal line at the bottom

            while (true)
            {
                int n = (idx + 1) % npts;
                if (poly[idx].Y != poly[n].Y)
                {
                    horizontalBottom = true;
                    break;
                }
                idx = n;
                if (idx == startindex)
                    break;
            }

            int leftx = 0;
            int rightx = 0;

            // Walks every edge once, widening leftx..rightx over consecutive flat edges and
            // resetting both to the end of each sloped edge.
            for (int i = 0; i < npts; i++)
            {
                int n = (idx + 1) % npts;
                if (poly[idx].Y != poly[n].Y)
                {
                    // Stepping to non-horizontal line ends horizontal edge span
                    bottomdir = poly[idx].Y < poly[n].Y ? 1 : -1;
                    leftx = poly[n].X;
                    rightx = poly[n].X;
                }
                else
                {
                    leftx = Math.Min(poly[idx].X, Math.Min(poly[n].X, leftx));
                    rightx = Math.Max(poly[idx].X, Math.Max(poly[n].X, rightx));
                    int p1 = poly[idx].Y;
                    // p2 is the Y of the vertex after the next one, so a run is judged once the
                    // edge following it leaves the row.
                    int p2 = poly[(n + 1) % npts].Y;
                    if (p2 != p1 && leftx != rightx)
                    {
                        int dir = p1 < p2 ? 1 : -1;           
                        // Handle these:
                        // top slope
                        // top local extrema
                        // degenerated cases which form line

                        // For example [(0,1)-(1,1)]-(2,2) for { (0,0), (0,1), (1,1), (2,2) }
                        // and            [ (0,1)-(1,1) ]  for { (0,0), (0,1), (1,1), (1,1) }
                        if (bottomdir == dir ||  Math.Abs(poly[n].X - poly[idx].X) < Math.Abs(leftx - rightx) )
                        {
                            List<HorizontalSpan> spans;
                            if (!horspans.TryGetValue(p1 - ymin, out spans))
                            {
                                spans = new List<HorizontalSpan>();
                                horspans[p1 - ymin] = spans;
                            }
                            spans.Add(new HorizontalSpan(leftx, rightx, bottomdir));
                        }
                    }
                }
                idx = n;
            }

        }

        /// <summary>
        /// Folds a flat run into a row's sorted crossings. Each pair overlapping [left, right] is
        /// removed, its directions are summed into netdir, and its extent is absorbed. Two
        /// crossings then replace them: left with the run's direction and right with netdir minus
        /// that, so the row's total direction change is unchanged. Row 3(+1), 6(-1) with run [5, 9]
        /// and direction +1 becomes 3(+1), 9(-1). Returns whether any pair was removed.
        /// </summary>
        static bool MergeHorizontalSpan(List<AELIntersection> hh, HorizontalSpan hspan)
        {
            int n = hh.Count;
            int left = hspan.Left;
            int right = hspan.Right;
            int netdir = 0;
            bool changes = false;
            // Walks the crossings in pairs; an odd last one (a row a spike of the outline only
            // touches) is left as it is. Because RemoveRange shifts later elements down, the next
            // pair to check lands at index x after a removal.
            for (int x = 0; x + 1 < n; x += 2)
            {
                if (right >= hh[x].X && left <= hh[x + 1].X)
                {
                    //           left[x] ... right[x+1]
                    // left..right
                    netdir += hh[x].YDir;
                    netdir += hh[x + 1].YDir;
                    if (hh[x].X < left)
                        left = hh[x].X;
                    if (hh[x + 1].X > right)
                        right = hh[x + 1].X;
                    hh.RemoveRange(x, 2);
                    n -= 2;
                    changes = true;
                }
            }
            hh.Add(new AELIntersection(left, hspan.YDir));
            hh.Add(new AELIntersection(right, netdir - hspan.YDir));
            return changes;
        }

        /// <summary>
        /// Emits one crossing per row for each sloped edge of a polygon, walking from the lowest,
        /// leftmost vertex. Each edge goes to RasterizeEdge with its lower end first. Where two
        /// edges keep the same direction through a shared vertex, that vertex's row must be counted
        /// once, so one of the two edges drops it.
        /// </summary>
        private static void AddPolyScans(List<Point> poly, int startindex, int ymin, List<AELIntersection>[] spans, Dictionary<int, List<HorizontalSpan>> horspans)
        {
            int n = poly.Count;
            int idx = startindex;
            int xhorizbefore = poly[startindex].X;
            int yhorizstart = poly[startindex].Y;
            int x = xhorizbefore;
            int y = yhorizstart;
            int startdir = 1;
            int prevdir = 0;
            int n1dir = 0;

            // Process closed chain, start at lowest-leftest point
            for (int i = 0; i < n; i++)
            {
                x = poly[idx].X;
                y = poly[idx].Y;
                int n1 = (idx + 1) % n;
                int x1 = poly[n1].X;
                int y1 = poly[n1].Y;
                if (y == y1)
                {
                    idx = n1;
                    continue; // Skip horizontal lines                        
                }
                // +1 for an edge going up in Y and -1 for one going down; GetNextDir and
                // GetPrevDir report the nearest sloped edges after and before it, passing over
                // flat ones.
                startdir = y < y1 ? 1 : -1;
                bool horizprev;
                bool horiznext;
                n1dir = GetNextDir(poly, n1, out horiznext);
                prevdir = GetPrevDir(poly, idx, out horizprev);
                // Process exact horizontal edge start to emit correct number of intersections
                // for both vertices when making current one horizontal edge. 
                if (xhorizbefore != x && startdir == prevdir)
                {
                    spans[y - ymin].Add(new AELIntersection((xhorizbefore + x) >> 1, prevdir));
                }
                if (startdir > 0)
                {
                    // For a rising edge, RasterizeEdge drops the bottom row when the previous
                    // sloped edge also rose across a flat run, because the midpoint crossing
                    // stands in for it. It drops the top row when the next sloped edge also rises,
                    // since that edge emits the shared row itself.
                    bool skipfirst = n1dir == startdir;
                    bool skiplast = prevdir == startdir && horizprev; // && previous edge was horizontal, if it merely ends at this endpoint, we don't need to do anything here.
                    RasterizeEdge(x, y - ymin, x1, y1 - ymin, skiplast, skipfirst, startdir, spans);
                }
                else
                {
                    // A falling edge is rasterized from its lower end. The lower row is dropped
                    // when the next sloped edge also falls after a flat run, and the upper row
                    // whenever the previous sloped edge also fell.
                    bool skipfirst = n1dir == startdir && horiznext;
                    bool skiplast = prevdir == startdir;
                    RasterizeEdge(x1, y1 - ymin, x, y - ymin, skipfirst, skiplast, startdir, spans);
                }
                xhorizbefore = x1;
                idx = n1;
            }
        }

        static void HandleHorizontalSpan(int ymin, List<AELIntersection>[] spans, Dictionary<int, List<HorizontalSpan>> horspans, int x1, int y1, int endx, int horspanleft, int horspanright, int dir, int prevdir)
        {
            if (horspanleft != horspanright)
            {
                bool addspan = (horspanleft == x1 && horspanright == endx) || (horspanleft == endx && horspanright == x1);

                if (dir == prevdir)
                {
                    spans[y1 - ymin].Add(new AELIntersection((endx + x1) >> 1, prevdir));
                    addspan = false;
                }

                if (!addspan)
                {
                    List<HorizontalSpan> spans1;
                    if (!horspans.TryGetValue(y1 - ymin, out spans1))
                    {
                        spans1 = new List<HorizontalSpan>();
                        horspans[y1 - ymin] = spans1;
                    }
                    spans1.Add(new HorizontalSpan(Math.Min(horspanleft, horspanright), Math.Max(horspanleft, horspanright), dir));
                }
            }
        }

        /// <summary>
        /// Walks forward from fromindex past flat edges and repeated vertices to the first edge
        /// that changes Y. It returns +1 if that edge rises, -1 if it falls, and 0 if all n - 1
        /// steps are flat; horiz is set when a skipped edge had nonzero length.
        /// </summary>
        private static int GetNextDir(List<Point> poly, int fromindex, out bool horiz)
        {
            int n = poly.Count;
            horiz = false;
            // Skip horizontals and duplicate vertices
            // Return first line direction or
            // cross winning direction, i.e.:
            //                    
            //  3 .---. 4
            //     \   \          -> 1
            //      +---+ 3
            //
            // 1 .---.  2    
            //    \   \         -> -1
            //     +---+ 3
            for (int i = 0; i < n - 1; i++)
            {
                int idx = (fromindex + 1) % n;
                int ytop = poly[fromindex].Y;
                int ytop1 = poly[idx].Y;
                if (ytop < ytop1)
                    return 1;
                if (ytop > ytop1)
                    return -1;
                if (poly[fromindex].X != poly[idx].X)
                    horiz = true;
                fromindex = idx;
            }
            return 0;
        }

        /// <summary>
        /// Works backwards in the same way as GetNextDir. The sign is that of the edge as traversed
        /// forward, so a higher previous vertex means the edge into fromindex falls, giving -1.
        /// </summary>
        private static int GetPrevDir(List<Point> poly, int fromindex, out bool horiz)
        {
            int n = poly.Count;
            horiz = false;
            // Skip horizontals and duplicate vertices
            // Return first line direction or
            // cross winning direction, i.e.:
            //
            // 3 .---. 4
            //    \   \     -> 1
            //     +---+ 3
            //
            //     3 .---. 4
            //    \   \     -> -1
            //     +---+ 1
            for (int i = 0; i < n - 1; i++)
            {
                int idx = fromindex - 1;
                if (idx < 0)
                    idx = n - 1;
                int ytop = poly[fromindex].Y;
                int ytop1 = poly[idx].Y;
                if (ytop < ytop1)
                    return -1;
                if (ytop > ytop1)
                    return 1;
                if (poly[fromindex].X != poly[idx].X)
                    horiz = true;
                fromindex = idx;
            }
            return 0;
        }

        /// <summary>
        /// A row crossing: X in pixels and YDir, +1 or -1, the winding step used by the nonzero
        /// rule.
        /// </summary>
        struct AELIntersection
        {
            public int X;
            public int YDir;

            public AELIntersection(int x, int ydir)
            {
                X = x;
                YDir = ydir;
            }
            public override string ToString()
            {
                return X + " ("+YDir+")";
            }
        }

        /// <summary>
        /// A flat run on one row from Left to Right, with the direction of the edge that arrived at
        /// it.
        /// </summary>
        struct HorizontalSpan
        {
            public int Left;
            public int Right;
            public int YDir;

            public HorizontalSpan(int left, int right, int ydir)
            {
                Left = left;
                Right = right;
                YDir = ydir;
            }
        }

        /// <summary>
        /// Widens ymin and ymax over a polygon's vertices and returns the index of its lowest
        /// vertex, with ties going to the smaller X. A polygon with fewer than two points returns
        /// -1 and leaves all three refs untouched.
        /// </summary>
        private static int FindMinMax(List<Point> pts, ref int ymin, ref int ymax, ref bool hasedges)
        {
            if (pts.Count < 2)
                return -1;
            hasedges = true;
            int lowest = 0;
            int cnt = pts.Count;
            for (int i = 0; i < cnt; i++)
            {
                int x = pts[i].X;
                int y = pts[i].Y;
                ymin = Math.Min(ymin, y);
                ymax = Math.Max(ymax, y);
                if (y < pts[lowest].Y)
                    lowest = i;
                else if (y == pts[lowest].Y)
                {
                    if (x < pts[lowest].X)
                        lowest = i;
                }
            }
            return lowest;
        }

        /// <summary>
        /// Expects y1 &lt; y2, with rows already offset by ymin; callers pass the lower end first
        /// and skip flat edges, so dy is never 0. X advances in 16.16 fixed point from a half-pixel
        /// start, which rounds each row's X to nearest. For (0,0) to (3,2), the step is 1.5 and
        /// rows 0, 1 and 2 get X 0, 2 and 3.
        /// </summary>
        private static void RasterizeEdge(int x1, int y1, int x2, int y2, bool skipfirst, bool skiplast, int ydir, List<AELIntersection>[] spans)
        {
            int dx = x2 - x1;
            int dy = y2 - y1;
            int dxdy = (dx << 16) / dy;
            int xx = (1 << 15);
            // Emit all pixels from x1,y1 until x2,y2, but exclude last or first point if required to.
            if (skipfirst)
            {
                // Skipping the first row still advances X by one step, so the remaining rows keep
                // their positions.
                xx += dxdy;
                y1++;
            }
            if (skiplast)
                y2--;
            for (int y = y1; y <= y2; y++)
            {
                spans[y].Add(new AELIntersection(x1 + (xx >> 16), ydir));
                xx += dxdy;
            }
        }
    }
}
