/*
 * Chooses the major and minor rotation angles for a tool direction by comparing two candidate
 * angle pairs with the previous angles and the axis limits. The internal SelectRot can
 * interpolate: it steps through five directions on the arc in def. Each step's result becomes the
 * previous angles for the next step. The private SelectRot does the actual choice and writes
 * Major, Minor, Weight, TiltError, Rewind and both combination lists. MajorAxis, MinorAxis and
 * Singularity must be set before calling. TiltError and Rewind are only ever set to true here,
 * never cleared.
 */
using System;
using System.Collections.Generic;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;


namespace Cam2d2
{
    public class AB5XVEC
    {

        public bool Valid = true;

        public Vector3d MajorAxis;
        public Vector3d MinorAxis;

        public int PointIdx = -1;
        public Point3d Pos;

        public double Major;
        public double Minor;

        public bool Singularity;
        public bool Rewind = false;

        public double RewindMajor;
        public double RewindMinor;
        public bool TiltError;
        public double Weight;

        /// <summary>
        /// Each triple is (major, minor, weight) in unwrapped radians, and the list is rebuilt on
        /// every private SelectRot call.
        /// </summary>
        public List<Tripple<double, double, double>> ValidCombinations;
        public List<Tripple<double, double, double>> InvalidCombinations;

        /// <summary>
        /// ababin holds two candidate solutions: [0],[1] are major/minor of the first and [2],[3]
        /// of the second.
        /// </summary>
        internal void SelectRot(double[] ababin, double majminlimit, double majmaxlimit,
                double minminlimit, double minmaxlimit, double oldmaj, double oldmin, Bev5xV2.HeadAdjustPos def, bool interpolate, bool drawtext = false)
        {
            if (interpolate)
            {
                // Without usable arc data, or when def forces a head position or the arc is
                // linear, a single direct selection on ababin is made.
                if (def == null || def.Active == true || def.Arc == null || MajorAxis == null || MinorAxis == null || def.Arc.Linear == true)
                {
                    SelectRot(ababin, majminlimit, majmaxlimit, minminlimit, minmaxlimit, oldmaj, oldmin, def);
                    return;
                }
                // With cnt 6 the loop uses t = 0.2, 0.4, 0.6, 0.8, 1.0; t = 0 is skipped because
                // the previous angles already stand for that end of the arc.
                int cnt = 6;



                double[] zababin;
                double tmaj = oldmaj;
                double tmin = oldmin;
                for (int i = 1; i < cnt; i++)
                {
                    double t = (double)i / (double)(cnt - 1);

                    Vector3d v = def.Arc.InterpolateVectors(def.PrevDir, def.CutDir, t, false, false);
                    v.Normalize();
                    // When no rotation is found for a step, that step is skipped and tmaj/tmin
                    // keep the last good result.
                    if (BevelToolSolver2.CalcVectorRotation(MajorAxis, MinorAxis, v, out zababin))
                    {
                        SelectRot(zababin, majminlimit, majmaxlimit, minminlimit, minmaxlimit, tmaj, tmin, def);
                        // A rewind at any step drops the interpolation and repeats the choice once
                        // on the final ababin from the original angles; Rewind stays true.
                        if (Rewind == true)
                        {
                            //redo with current
                            SelectRot(ababin, majminlimit, majmaxlimit, minminlimit, minmaxlimit, oldmaj, oldmin, def);
                            return;
                        }
                        tmaj = Major;
                        tmin = Minor;
                        if (drawtext)
                        {
                            CadAPI.AddArc(def.Arc.ToArc2d(), CadColor.Yellow);
                            Point2d pp = def.Arc.ToArc2d().Eval(t);
                            CadAPI.AddPoint(pp, CadColor.Red);
                            CadAPI.AddText((Major * 180 / System.Math.PI).ToString(RTF.sCoordinateFormat) + "/" +
                                (Minor * 180 / System.Math.PI).ToString(RTF.sCoordinateFormat), pp, .01, CadColor.Green);
                        }
                    }
                }
            }
            else //way or rewind
            {
                SelectRot(ababin, majminlimit, majmaxlimit, minminlimit, minmaxlimit, oldmaj, oldmin, def);
            }
        }

        /// <summary>
        /// Gives the shortest angular distance: for a = 0.1 and b = 6.2, |a-b| = 6.1 and 2π - 6.1 ≈
        /// 0.18, so 0.18 is returned.
        /// </summary>
        private static double AngleGap(double a, double b)
        {
            double d = System.Math.Abs(a - b) % (2 * System.Math.PI);
            return System.Math.Min(d, 2 * System.Math.PI - d);
        }

        private void SelectRot(double[] ababin, double majminlimit, double majmaxlimit,
            double minminlimit, double minmaxlimit, double oldmaj, double oldmin, Bev5xV2.HeadAdjustPos def)
        {
            // Normalized copies are used only to measure differences; new positions are built from
            // the raw oldmaj/oldmin so accumulated turns beyond one revolution are kept.
            double tmaj = DALVEREX.Genamo.Calc.NormalizeAngle(oldmaj);
            double tmin = DALVEREX.Genamo.Calc.NormalizeAngle(oldmin);
            double[] vec=new double[]{
              
                DALVEREX.Genamo.Calc.NormalizeAngle(ababin[0]),
                DALVEREX.Genamo.Calc.NormalizeAngle(ababin[1]),
                DALVEREX.Genamo.Calc.NormalizeAngle(ababin[2]),
                DALVEREX.Genamo.Calc.NormalizeAngle(ababin[3])
            };

            bool one = true;
            bool two = true;
            // With a forced head position, the solution nearer to def.Major/def.Minor is kept and
            // copied over the other, so both halves of the candidate list describe it.
            if (def!=null && def.Active==true)
            {
                double cmaj = DALVEREX.Genamo.Calc.NormalizeAngle(def.Major);
                double cmin = DALVEREX.Genamo.Calc.NormalizeAngle(def.Minor);
                double d1=AngleGap(cmaj,vec[0])+AngleGap(cmin,vec[1]);
                double d2=AngleGap(cmaj,vec[2])+AngleGap(cmin,vec[3]);
                if (d1 < d2)
                {
                    two = false;
                    vec[2] = vec[0];
                    vec[3] = vec[1];
                }
                else
                {
                    one = false;
                    vec[0] = vec[2];
                    vec[1] = vec[3];
                }

            }

            //Makes sure not to make another revolution
            double mm1 = Calc.AngularDifferance(tmaj, vec[0], Direction.CounterClockwise);
            // For each target angle both turning directions are measured; the clockwise values are
            // negated below so they become negative offsets.
            double mm2 = Calc.AngularDifferance(tmaj, vec[0], Direction.Clockwise);
            double mi1 = Calc.AngularDifferance(tmin, vec[1], Direction.CounterClockwise);
            double mi2 = Calc.AngularDifferance(tmin, vec[1], Direction.Clockwise);
            double mm3 = Calc.AngularDifferance(tmaj, vec[2], Direction.CounterClockwise);
            double mm4 = Calc.AngularDifferance(tmaj, vec[2], Direction.Clockwise);
            double mi3 = Calc.AngularDifferance(tmin, vec[3], Direction.CounterClockwise);
            double mi4 = Calc.AngularDifferance(tmin, vec[3], Direction.Clockwise);

            // Eight candidates: indexes 0-3 come from the first solution and 4-7 from the second,
            // each with all four direction mixes.
            List<Pair<double, double>> diffs = new List<Pair<double, double>>();
            diffs.Add(new Pair<double, double>(mm1, mi1));
            diffs.Add(new Pair<double, double>(mm1, -mi2));
            diffs.Add(new Pair<double, double>(-mm2, mi1));
            diffs.Add(new Pair<double, double>(-mm2, -mi2));
            diffs.Add(new Pair<double, double>(mm3, mi3));
            diffs.Add(new Pair<double, double>(mm3, -mi4));
            diffs.Add(new Pair<double, double>(-mm4, mi3));
            diffs.Add(new Pair<double, double>(-mm4, -mi4));

            //all combinations

            ValidCombinations = new List<Tripple<double,double,double>>();
            InvalidCombinations = new List<Tripple<double, double, double>>();
            int best = -1;
            double w = double.MaxValue;
            for (int i = 0; i < diffs.Count; i++)
            {
                // Limits are checked on the unwrapped angle, e.g. oldmaj 6.5 plus offset 0.3 gives
                // 6.8, tested against majminlimit..majmaxlimit.
                double nmajx = oldmaj + diffs[i].First;
                double nminx = oldmin + diffs[i].Second;
                if ((nmajx >= majminlimit && nmajx <= majmaxlimit) &&
                          (nminx >= minminlimit && nminx <= minmaxlimit))
                {
                    // At a singularity the major axis is held at oldmaj and its offset zeroed, so
                    // only minor motion adds to the weight; the limit check above still used the
                    // moved major.
                    if (Singularity == true)
                    {
                        nmajx = oldmaj;
                        diffs[i].First = 0;
                    }

                    // Minor motion costs double: offsets 0.1 major and 0.05 minor give weight 0.2.
                    double wx0 = System.Math.Abs(diffs[i].First) + 2 * System.Math.Abs(diffs[i].Second);
                    ValidCombinations.Add(new Tripple<double, double, double>(nmajx, nminx, wx0));

                    // Indexes 0-3 count only while one is true and 4-7 only while two is true.
                    if ((i >= 4 || one == true) && (i < 4 || two == true))
                    {
                        if (wx0 < w)
                        {
                            best = i;
                            w = wx0;
                        }
                    }
                }
                else
                {
                     double wx0= System.Math.Abs(diffs[i].First) + 2 * System.Math.Abs(diffs[i].Second);
                     InvalidCombinations.Add(new Tripple<double, double, double>(nmajx, nminx, wx0));
              
                }
            }

            ValidCombinations.Sort(delegate(Tripple<double, double, double> a, Tripple<double, double, double> b) { return a.Third.CompareTo(b.Third); });
            InvalidCombinations.Sort(delegate(Tripple<double, double, double> a, Tripple<double, double, double> b) { return a.Third.CompareTo(b.Third); });
            
            // No candidate lies within the limits, so the cheapest out-of-limit pair is used and
            // flagged as a tilt error.
            if (best < 0)
            {
                Major = InvalidCombinations[0].First;
                Minor = InvalidCombinations[0].Second;
                Weight = InvalidCombinations[0].Third;
                TiltError = true;
                return;
            }


            // Rewind is set when an out-of-limit pair is cheaper and its major lies closer to
            // oldmaj, in degrees, than the best valid major.
            if (InvalidCombinations.Count > 0 && InvalidCombinations[0].Third<w)
            {
                double da0 = System.Math.Abs(oldmaj - ValidCombinations[0].First) * 180 / System.Math.PI;
                double da1=System.Math.Abs(oldmaj - InvalidCombinations[0].First) * 180 / System.Math.PI;
                if (da1 < da0)
                {
                    Rewind = true;
                } 
            }

            // The result is the lowest-weight entry of the sorted valid list, not diffs[best].
            Major = ValidCombinations[0].First;
            Minor = ValidCombinations[0].Second;
            Weight=ValidCombinations[0].Third;
        }
    }

}
