/*
 * Derives a stepped speed profile for one cut quality and thickness, then answers acceleration and
 * deceleration questions against it. Set fills High, Low, Steps, Acc, Dec and Feed from the
 * material and machine. Every other method calls Set first, so the fields always reflect the last
 * quality and thickness asked for, and callers may read them right after a call. Speed changes in
 * whole steps of Feed, each needing Acc distance to speed up or Dec distance to slow down. MaxAcc,
 * MaxDec and BestDec turn a length into a reachable speed, and Distance turns a speed change back
 * into a length.
 */
using System;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
    public class AbrQual
    {
        public double High;		// Höjdspeed
        public double Low;		// Minstaspeed
        public double Acc;		// Acc avstånd för 1 m/min
        public double Dec;		// Dec avstånd för 1 m/min
        public double Feed;		// Steghöjd för speed
        public int Steps;		// Antal steg
        public Material2 Mat;
        public Machine2 Mac;

        public AbrQual(Material2 mt, Machine2 mc)
        {
            Mat = mt;
            Mac = mc;
        }

        /// <summary>
        /// Highest speed reachable from s within length l: floor(l/Acc) steps minus one, each
        /// adding Feed, capped at High. With Acc 5 and Feed 2, s=10 and l=25 give
        /// floor(25.0001/5)-1 = 4 steps, so 18. The 0.0001 keeps an exact multiple from rounding
        /// down.
        /// </summary>
        public double MaxAcc(double s, double l, Quality q, double thick)
        {
            double a;
            Set(q, thick);
            a = (double)(s + (Math.Floor((l + 0.0001) / Acc) - 1.0) * Feed);
            if (a < (double)s) // Should never happen here
                return s;
            if (a > High)
                return High;
            return a;
        }

        /// <summary>
        /// Lowest speed reachable from s within l, using Dec per step; the result is not limited to
        /// Low. A zero Dec is set to 1 in the field itself and stays so until the next Set.
        /// </summary>
        public double MaxDec(double s, double l, Quality q, double thick)
        {
            double a;
            Set(q, thick);
            if (Dec == 0) Dec = 1;
            a = (double)(s - ((Math.Floor((l + 0.0001) / Dec)) - 1) * Feed);
            if (a > (double)s) //should never happend
                return s;
            return a;
        }

        /// <summary>
        /// Highest start speed from which s can still be reached by slowing down over l. It uses
        /// the MaxAcc formula with Dec in place of Acc and is capped at High; the balancing passes
        /// use it to lower an edge's start speed.
        /// </summary>
        public double BestDec(double s, double l, Quality q, double thick)
        {
            double a;
            Set(q, thick);
            if (Dec == 0) Dec = 1;
            a = (double)(s + ((Math.Floor((l + 0.0001) / Dec)) - 1) * Feed);
            if (a < (double)s) //should never happend
                return s;
            if (a > High)
                return High;
            return a;
        }

        /// <summary>
        /// True when s2 can be reached from s1 within l, with 0.0001 tolerance. Equal speeds
        /// succeed even for zero length; any other change needs a positive length.
        /// </summary>
        public bool Reach(double s1, double s2, double l, Quality q, double thick)
        {
            if (s1 == s2) return true;
            if (l <= 0) return false;
            Set(q, thick);
            if (s1 < s2)
            {
                if (MaxAcc(s1, l, q, thick) < s2 - 0.0001) return false;
            }
            else if (s1 > s2)
            {
                if (MaxDec(s1, l, q, thick) > s2 + 0.0001) return false;
            }
            else return true;
            return true;
        }

        /// <summary>
        /// Inverse of MaxAcc: the length needed to change between the speeds, as ceil(d/Feed)+1
        /// steps of Acc or Dec. With Acc 5 and Feed 2, going from 10 to 18 gives ceil(3.99995)+1 =
        /// 5 steps, so 25, and MaxAcc(10, 25) returns 18 again.
        /// </summary>
        public double Distance(double s1, double s2, Quality q, double thick)
        {
            Set(q, thick);
            if (Math.Abs((double)s1 - (double)s2) < 0.0001)
                return 0;
            double d, mul;
            if (s1 < s2)
            {
                d = (double)(s2 - s1);
                mul = Acc;
            }
            else
            {
                d = (double)(s1 - s2);
                mul = Dec;
            }
            return (double)(mul * (Math.Ceiling((double)((d - 0.0001) / Feed)) + 1));
        }

        /// <summary>
        /// Maps a turn angle in radians to a speed. 45 degrees or more gives Low, 3 degrees or less
        /// gives High, and angles in between are linear; with Low 100 and High 500, 24 degrees
        /// gives 100 + 400 * (1 - 21/42) = 300.
        /// </summary>
        public double AngleSpeed(double v, Quality q, double thick)
        {
            Set(q, thick);
            v *= Calc.RadToDeg;
            if (v >= 45f)
                return Low;
            if (v <= 3f)
                return High;
            return (double)(Low + ((High - Low) * (1 - ((v - 3) / (45 - 3)))));
        }

        public void Set(Quality q, double thick, bool clamp = true)
        {
            // Plain water takes its speeds, step count and total ramp distances from the selected
            // thickness entry and ignores q and thick.
            if (Mac.Type == MachineType.WATER)
            {
                double high, low;

                high = Mat.SelectedThickness.WaterHighSpeed;
                low = Mat.SelectedThickness.WaterLowSpeed;
                High = Math.Min(high, Mac.SpeedMaxCutting);
                Low = Math.Min(low, High);
                Steps = Math.Max(1, Mat.SelectedThickness.WaterSteps);
                if (Low == 0)
                    Low = 1;
                if (High == 0)
                    High = 1;
                // Acc and Dec are per-step distances, so the full ramp from Low to High spans the
                // table distance.
                Dec = ((double)(Mat.SelectedThickness.WaterDecDist)) / Steps;
                Acc = ((double)(Mat.SelectedThickness.WaterAccDist)) / Steps;
                if (Dec < 0)
                    Dec = 1;
                if (Acc < 0)
                    Acc = 1;
                Feed = (High - Low) / (Steps);
            }
            else
            {
                // Other machine types derive both speeds from FeedRate: High at the quality's
                // value and Low at a value raised by offset, which grows with thickness. With
                // these constants f = 7, so offset = 3 - 15/7 + thick/7, about 2.29 at thickness
                // 10; negative offsets are cut to zero.
                double laserq, c, d, e, f, offset, speed1, speed2;

                laserq = Material2.AWJQuality(q, Mat.SelectedThickness.AWJAutomatic);
                c = 15;
                d = 3;
                double maxmix = 50; // Maximum mixing ratio
                e = 8;
                f = (maxmix - c) / (e - d);

                offset = d - c / f + (double)(thick / f);
                if (offset < 0)
                    offset = 0;
                speed1 = (double)(Abrasive.FeedRate(Mac, Mat, laserq, thick) * Mac.GetAWJSpeedFactor());
                speed2 = (double)(Abrasive.FeedRate(Mac, Mat, (double)(laserq + offset), thick) * (double)Mac.GetAWJSpeedFactor());

                // Low never exceeds High before the per-quality HighFac and LowFac scalings are
                // applied.
                if (speed2 > speed1) speed2 = speed1;
                speed1 *= Mat.HighFac[(int)q];
                speed2 *= Mat.LowFac[(int)q];

                High = speed1;
                // With clamp, High is capped at the machine maximum and Low is raised to the
                // machine minimum, never above High; GetFeed can pass false to skip this.
                if (clamp)
                    High = Math.Min((double)speed1, Mac.SpeedMaxCutting);
                Low = Math.Min((double)speed2, High);
                if (clamp && Low < Mac.SpeedMinCutting)
                    Low = Math.Min(Mac.SpeedMinCutting, High);
                Steps = Math.Max(1, Mat.Steps[(int)q]);
                // Zero speeds become 1, so later step sizes and ratios stay defined.
                if (Low == 0)
                    Low = 1;
                if (High == 0)
                    High = 1;
                Dec = Mat.DecDist[(int)q] / (Steps);
                Acc = Mat.AccDist[(int)q] / (Steps);
                // Feed is the speed gained per step, so Steps steps lead exactly from Low to High.
                Feed = (double)(High - Low) / (Steps);
            }
        }
    };
}
