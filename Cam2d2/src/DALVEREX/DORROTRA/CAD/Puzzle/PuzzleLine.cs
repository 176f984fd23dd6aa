using System;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD.Puzzle
{
namespace Internal
    {
        public static class PuzzleLine
        {
            // One head on the unit scale, with a guide point at each end.
            static readonly Point2d[] head = {
                new Point2d(-2, 0), new Point2d(-1, 0), new Point2d(-0.3, 0.1), new Point2d(-0.35, 0.45),
                new Point2d(-0.6, 0.9), new Point2d(0, 1.2), new Point2d(0.6, 0.9), new Point2d(0.35, 0.45),
                new Point2d(0.3, 0.1), new Point2d(1, 0), new Point2d(2, 0) };

            /// <summary>
            /// The cut from p1 to p2 with one head in the middle of each of the heads pieces along
            /// it; each head points to a random side.
            /// </summary>
            public static Poly2d ComputePuzzleLine2(Random r, Point2d p1, Point2d p2, double scale, int heads)
            {
                Poly2d pl = new Poly2d();
                pl.Add(p1.x, p1.y);
                double ang = p1.Angle(p2);
                for (int i = 0; i < heads; i++)
                {
                    HeadInsert h = new HeadInsert(head);
                    if (r.Next(2) == 0) h.Flip();
                    h.Scale(scale);
                    h.Rotate(ang);
                    double t = (i + 0.5) / heads;
                    h.Translate(p1.x + (p2.x - p1.x) * t, p1.y + (p2.y - p1.y) * t);
                    foreach (PolyPoint2d p in h.ToPoly(15).Points) pl.Add(p.x, p.y);
                }
                pl.Add(p2.x, p2.y);
                return pl;
            }
        }
    }
}
