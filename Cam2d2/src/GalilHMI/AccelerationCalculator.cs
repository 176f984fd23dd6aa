/*
 * Models motion along one segment as up to three constant-acceleration phases: from the entry feed
 * to feed1, then to feed2, then to the exit feed. Init must run first. It splits the length into
 * phase lengths, picks the phase speeds and times, and returns the total time. GetPar and GetFeed
 * then map a time since segment start to a length fraction or a speed, and GetFeedPar maps a
 * length fraction to a speed, all reading the state Init left. When Init finds no room for a
 * middle phase, ShortSeg is set and the profile is a single accelerate-then-decelerate peak.
 */
using System;
using System.Linq;
using DALVEREX.Genamo;

namespace GalilHMI
{
    public class AccelerationCalculator
    {
        /// <summary>
        /// Total segment length; each position is divided by it to give a fraction from 0 to 1.
        /// </summary>
        double seglength;
        /// <summary>
        /// Phase lengths set by Init; together they add up to seglength.
        /// </summary>
        double length1;
        double length2;
        double length3;

        /// <summary>
        /// Phase durations; phase boundaries in time are t1 and t1 + t2.
        /// </summary>
        double t1;
        double t2;
        double t3;
        double feed0;
        double feed1;
        double feed2;
        double feed3;
        /// <summary>
        /// When true, phase 2 is empty, feed2 is 0, and phase 3 starts from feed1.
        /// </summary>
        bool ShortSeg;

        /// <summary>
        /// Finds the distance travelled with s = v0*t + acc*t*t/2 in the phase that contains t.
        /// Each phase's acc comes from its end speeds and length, because v1^2 - v0^2 = 2*acc*L
        /// holds under constant acceleration.
        /// </summary>
        public double GetPar(double t)
        {
            double dist = 0;

            if (t <= t1)
            {
                // The 1e-09 guard avoids dividing by a zero phase length; an empty first phase
                // leaves the distance at 0.
                if (length1 > 1e-09)
                {
                    double acc = ((feed1 * feed1) - (feed0 * feed0)) / (2 * length1);
                    double tt = t;
                    dist = feed0 * tt + (acc * tt * tt) * 0.5;
                }
            }
            else if (t <= t1 + t2)
            {
                if (length2 > 1e-09)
                {
                    double v2 = feed1;
                    double v3 = feed2;
                    double acc = ((v3 * v3) - (v2 * v2)) / (2 * length2);
                    double tt = t - t1;
                    dist = length1 + v2 * tt + acc * tt * tt * 0.5;
                }
                else
                {
                    dist = length1;
                }
            }
            else
            {
                if (length3 > 1e-09)
                {
                    double v2 = feed2;
                    double v3 = feed3;
                    if (ShortSeg)
                    {
                        v2 = feed1;
                    }
                    double acc = ((v3 * v3) - (v2 * v2)) / (2 * length3);
                    double tt = t - t1 - t2;
                    dist = length1 + length2 + v2 * tt + acc * tt * tt * 0.5;
                }
                else
                {
                    dist = length1 + length2;
                }
            }

            double par = dist / seglength;

            return par;
        }

        /// <summary>
        /// Gives the speed at a length fraction from v^2 = v0^2 + 2*acc*dist. The local t1 and t2
        /// here are fraction boundaries, not the time fields.
        /// </summary>
        public double GetFeedPar(double par)
        {
            double t1 = length1 / seglength;
            double t2 = (length1 + length2) / seglength;

            // The t1 > 0 test sends fractions past an empty first phase on to the later branches.
            if (par <= t1 && t1 > 0)
            {
                double acc = ((feed1 * feed1) - (feed0 * feed0)) / (2 * length1);
                double dist = seglength * par;

                // v^2 = v0^2 + 2*acc*dist

                return Math.Sqrt(feed0 * feed0 + 2 * acc * dist);
            }
            else if (par <= t2 && t2 > 0)
            {
                double v2 = feed1;
                double v3 = feed2;
                double acc = ((v3 * v3) - (v2 * v2)) / (2 * length2);
                double dist = seglength * par - length1;

                // v^2 = v0^2 + 2*acc*dist

                return Math.Sqrt(v2 * v2 + 2 * acc * dist);
            }
            else
            {
                double v2 = feed2;
                double v3 = feed3;
                if (ShortSeg)
                    v2 = feed1;
                double acc = ((v3 * v3) - (v2 * v2)) / (2 * length3);
                double dist = seglength * par - length1 - length2;

                // v^2 = v0^2 + 2*acc*dist

                return Math.Sqrt(Math.Max(0, v2 * v2 + 2 * acc * dist));
            }
        }

        /// <summary>
        /// Gives the speed at a time as v0 + acc*t within the phase, using the same per-phase acc
        /// as GetPar.
        /// </summary>
        public double GetFeed(double t)
        {
            if (t <= t1 && t1 > 0)
            {
                double acc = ((feed1 * feed1) - (feed0 * feed0)) / (2 * length1);
                double tt = t;
                return feed0 + acc * tt;
            }
            else if (t <= t1 + t2 && t2 > 0)
            {
                double v2 = feed1;
                double v3 = feed2;
                double acc = ((v3 * v3) - (v2 * v2)) / (2 * length2);
                double tt = t - t1;
                return v2 + acc * tt;
            }
            else
            {
                double v2 = feed2;
                double v3 = feed3;
                if (ShortSeg)
                    v2 = feed1;

                double acc = ((v3 * v3) - (v2 * v2)) / (2 * length3);
                double tt = t - t1 - t2;
                return v2 + acc * tt;
            }
        }




        /// <summary>
        /// Calculate the feed profile of the segment and return its total time
        /// </summary>
        public double Init(double F0, double F1, double EntryFeed, double ExitFeed, double Acc, double Dec, double Length)
        {
            seglength = Length;
            feed0 = EntryFeed;
            feed3 = ExitFeed;

            Point2d p0 = new Point2d(0, F0);
            Point2d p1 = new Point2d(Length, F1);
            // Rate of change of v^2 per unit length along a limit line running from F0 at the
            // start to F1 at the end; F0 == F1 gives 0.
            double mr = (F1 * F1 - F0 * F0) / (2 * Length);

            Point2d p2 = new Point2d(0, EntryFeed);
            Point2d p3 = new Point2d(Length, ExitFeed);

            // Highest speed from which the exit feed can be reached with full deceleration
            double v3 = Math.Sqrt(ExitFeed * ExitFeed + 2 * Dec * Length);

            /* v * v - v0 * v0 = 2 * acc * s */

            // col = distance until max speed
            double col = (v3 * v3 - EntryFeed * EntryFeed) / (2 * Acc + 2 * Dec);

            // a is where acceleration from EntryFeed meets the limit line, from EntryFeed^2 +
            // 2*Acc*a = F0^2 + 2*mr*a. b is where the deceleration curve ending at v3 meets it.
            double a = (F0 * F0 - EntryFeed * EntryFeed) / (2 * Acc - 2 * mr);
            double b = (F0 * F0 - v3 * v3) / (-2 * Dec - 2 * mr);

            // Speeds at col, a and b; v3b is clamped at 0 before the square root.
            double v1 = Math.Sqrt(EntryFeed * EntryFeed + 2 * Acc * col);
            double v2 = Math.Sqrt(EntryFeed * EntryFeed + 2 * Acc * a);
            double v3b = Math.Sqrt(Math.Max(0, v3 * v3 - 2 * Dec * b));

            // A denominator of zero, such as Acc equal to mr, makes a or b infinite or NaN, and
            // the code falls back to the peak profile.
            if (!double.IsNaN(a) && !double.IsNaN(b) &&
                !double.IsInfinity(a) && !double.IsInfinity(b))
            {

                // Exit and entry feedrate problems exist beneath this line
                // so exit directly if there are no problems
                if (b - a > 0 && a < Length && a >= 0)
                {
                    // Plateau case: the limit line is reached at a and left at b, both inside the
                    // segment.
                    ShortSeg = false;
                    //Left part is at Acc, then F, then Dec 
                    feed1 = v2;
                    feed2 = v3b;

                    // Entry profile
                    length1 = a;
                    length2 = (b - a);
                    length3 = Length - b;

                    // Abs keeps the times positive whether the speed rises or falls.
                    t1 = Math.Abs((feed1 - feed0) / Acc);
                    // A constant-acceleration phase lasts its length divided by its mean speed.
                    t2 = 2 * length2 / (feed1 + feed2);
                    t3 = Math.Abs((feed3 - feed2) / Dec);

                    // Total time
                    return t1 + t2 + t3;
                }
                else
                {
                    // Example: EntryFeed = ExitFeed = 0, Acc = Dec = 1, Length = 2, F0 = F1 = 10
                    // gives v3 = 2 and col = 1, with a = 50 and b = -48, so this branch runs. Then
                    // feed1 = 1.414, t1 = t3 = 1.414, and the total time is 2.83.
                    feed2 = 0;
                    length2 = 0;
                    t2 = 0;
                    // Short seg
                    ShortSeg = true;
                    feed1 = v1;
                    length1 = col;
                    length3 = Length - col;

                    t1 = Math.Abs((feed1 - feed0) / Acc);
                    t3 = Math.Abs((feed3 - feed1) / Dec);

                    // Total time
                    return t1 + t2 + t3;

                }
            }
            else
            {
                feed2 = 0;
                length2 = 0;
                t2 = 0;
                // Short seg
                ShortSeg = true;
                feed1 = v1;
                length1 = col;
                length3 = Length - col;

                t1 = Math.Abs((feed1 - feed0) / Acc);
                t3 = Math.Abs((feed3 - feed1) / Dec);

                // Total time
                return t1 + t2 + t3;
            }

        }
    }

}
