/*
 * Estimates curvature at each point of a 2D polyline. The points are projected onto 180 directions
 * one degree apart, and the code counts how often a point is a local extreme of those height
 * profiles with a significant swing. The constructor does all projection and scaling up front;
 * GetCurvature, MinScale, MaxScale, CountMax and GetHmaps then only read the stored tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.Genamo;
using System.Threading.Tasks;
using DALVEREX.DORROTRA;

namespace Cam2d2.Bev5xV2
{
    partial class Abrasive5X
    {
        /// <summary>
        /// heights[ang][n] is the signed distance of point n from a line through the origin at
        /// angle ang. H[ang] is the spread of that profile. scale[ang][n] is the normalised swing
        /// at an extreme, and 0 at any other point.
        /// </summary>
        internal class Curvature
        {
            private List<Point2d> pts;
            private List<List<double>> heights = new List<List<double>>();
            private List<List<double>> scale = new List<List<double>>();
            private List<double> H = new List<double>();
            /// <summary>
            /// Half-width of the neighbourhood, in points, used for both swings and counting.
            /// </summary>
            private int s = 6;

            public Curvature(List<Point2d> pts)
            {
                this.pts = pts;
                // Every row and every H slot is allocated before the parallel loop, so the loop
                // only assigns into existing slots and no list changes size while it runs.
                for (int n = 0; n < 180; ++n)
                {
                    List<double> dbls = new List<double>();
                    foreach (Point2d p1 in pts)
                    {
                        dbls.Add(0);
                    }
                    heights.Add(dbls);
                    H.Add(0);
                }
                // Each angle writes only its own heights row and its own H entry.
                Parallel.For(0, 180, (int ang) =>
                {
                    Vector2d v = Vector2d.CreateFromAngle(ang * Math.PI / 180);
                    Line2d l = new Line2d(Point2d.Origo, Point2d.Origo + v);
                    double min = double.MaxValue;
                    double max = double.MinValue;
                    for (int n = 0; n < pts.Count; ++n)
                    {
                        Point2d p = pts[n];
                        double d = l.DistanceInfinite(p);
                        // Points that are not on the left side get a negative distance, which
                        // turns the distances into a signed height profile.
                        if (l.Side(p) != Side.Left)
                        {
                            d = -d;
                        }
                        heights[ang][n] = d;
                        if (d < min)
                        {
                            min = d;
                        }
                        if (d > max)
                        {
                            max = d;
                        }
                    }
                    H[ang] = max - min;
                });
                for (int ang = 0; ang < 180; ++ang)
                {
                    List<double> scls = new List<double>();

                    for (int n = 0; n < pts.Count; ++n)
                    {
                        // At an extreme, the swing is the largest height difference to any point
                        // within s on each side. The smaller side's swing is divided by the
                        // profile's total spread.
                        if (!IsExtreme(ang, n))
                        {
                            scls.Add(0);
                        }
                        else
                        {
                            double val = heights[ang][n];
                            double m1 = GetMax(ang, n - s, n, val);
                            double m2 = GetMax(ang, n, n + s, val);
                            double m3 = m1;
                            // The first point has no preceding neighbours and uses only the
                            // following side; the last point uses only the preceding side.
                            if (n == 0)
                            {
                                m3 = m2;
                            }
                            else if (n >= pts.Count - 1)
                            {
                                m3 = m1;
                            }
                            else
                            {
                                m3 = Math.Min(m1, m2);
                            }
                            scls.Add(m3 / H[ang]);
                        }
                    }
                    scale.Add(scls);
                }
            }

            /// <summary>
            /// End points always count as extremes. An interior point counts only as a strict local
            /// minimum or maximum, so flat runs with equal neighbours do not count.
            /// </summary>
            bool IsExtreme(int ang, int idx)
            {
                if (idx == 0 || idx >= pts.Count - 1)
                {
                    return true;
                }
                double val = heights[ang][idx];
                double valm1 = heights[ang][idx - 1];
                double valp1 = heights[ang][idx + 1];
                if (valm1 > val && valp1 > val)
                {
                    return true;
                }
                if (valm1 < val && valp1 < val)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// One polyline per angle, giving height against distance travelled along the points.
            /// </summary>
            public List<Poly2d> GetHmaps()
            {
                List<Poly2d> hmaps = new List<Poly2d>();
                for (int ang = 0; ang < 180; ++ang)
                {
                    Poly2d h = new Poly2d();
                    double d = 0;
                    for (int n = 0; n < pts.Count; ++n)
                    {
                        h.Add(d, heights[ang][n]);
                        if (n < pts.Count - 1)
                        {
                            d += pts[n].Distance(pts[n + 1]);
                        }
                    }
                    hmaps.Add(h);
                }

                return hmaps;
            }

            /// <summary>
            /// Counts, over all 180 angles and the points within s of idx, the extremes whose
            /// normalised swing exceeds lam. The count is scaled to an angle; with s=6, 12 hits
            /// give 2π*12/2160 = π/90.
            /// </summary>
            public double GetCurvature(int idx, double lam)
            {
                int cnt = 0;
                for (int ang = 0; ang < 180; ++ang)
                {
                    for (int n = idx - s; n <= idx + s; ++n)
                    {
                        if (n >= 0 && n <= pts.Count - 1)
                        {
                            if (IsExtreme(ang, n))
                            {
                                if (scale[ang][n] > lam)
                                {
                                    ++cnt;
                                }
                            }
                        }
                    }
                }
                return (2 * Math.PI * cnt) / (2 * s * 180);
            }

            /// <summary>
            /// Largest absolute difference from h among the heights at indices i1..i2 that fall
            /// inside the point range. Returns 0 if no index falls inside.
            /// </summary>
            double GetMax(int ang, int i1, int i2, double h)
            {
                double max = 0;
                for (int n = i1; n <= i2; ++n)
                {
                    if (n >= 0 && n < pts.Count)
                    {
                        double diff = Math.Abs(heights[ang][n] - h);
                        if (diff > max)
                        {
                            max = diff;
                        }
                    }
                }
                return max;
            }

            /// <summary>
            /// Smallest stored scale value over all angles and points. Any non-extreme point makes
            /// it 0.
            /// </summary>
            public double MinScale()
            {
                double min = double.MaxValue;
                for (int ang = 0; ang < 180; ++ang)
                {
                    foreach (double d in scale[ang])
                    {
                        if (d < min)
                        {
                            min = d;
                        }
                    }
                }
                return min;
            }

            public double MaxScale()
            {
                double max = double.MinValue;
                for (int ang = 0; ang < 180; ++ang)
                {
                    foreach (double d in scale[ang])
                    {
                        if (d > max)
                        {
                            max = d;
                        }
                    }
                }
                return max;
            }


            /// <summary>
            /// Fraction of the 180 angles at which point idx is a strict local extreme. idx must
            /// have neighbours on both sides, otherwise the indexing throws.
            /// </summary>
            public double CountMax(int idx)
            {
                int cnt = 0;
                for (int n = 0; n < H.Count; ++n)
                {
                    double val = heights[n][idx];
                    double valm1 = heights[n][idx - 1];
                    double valp1 = heights[n][idx + 1];
                    if (valm1 < val && valp1 < val)
                    {
                        ++cnt;
                    }
                    else if (valm1 > val && valp1 > val)
                    {
                        ++cnt;
                    }
                }
                return ((double)cnt) / H.Count;
            }
        }
    }
}
