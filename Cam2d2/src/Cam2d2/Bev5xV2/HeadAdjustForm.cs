/*
 * Chooses major and minor rotation angles, in radians, for a head with a major and a minor rotary
 * axis along a toolpath, and lets the user inspect and adjust them in a dialog. The static
 * Calculate fills the shared vecrots cache with solver output per point, picks a starting pair by
 * look-ahead weight, then selects each point's solution relative to the previous pick, moving
 * rewinds and blending majors across singular points. The dialog repeats that walk in Recalc,
 * draws the head and offset path in the Eyeshot viewport, and hands edited flags and standoffs
 * back to the toolpath on OK.
 */
using Entity = devDept.Eyeshot.Entities.Entity;
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using Cam2d2.Sim3d2;
using devDept.Eyeshot;
using devDept.Geometry;
using KDG = DALVEREX.Genamo.KDTree3d<Cam2d2.Bev5xV2.HeadAdjustPos>;
using static Cam2d2.PrepCut3d;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using Point3DVec = Cam2d2.PrepCut3d.Point3DVec;
using devDept.Eyeshot.Control.Labels;
using devDept.Eyeshot.Entities;


namespace Cam2d2.Bev5xV2
{
    public partial class HeadAdjustForm : NonModalForm
    {
        /// <summary>
        /// Toolpath being edited; Load recalculates its sub-paths, CreatePaths asks it for tool
        /// positions, and OK stores HeadPos back on it.
        /// </summary>
        private EntityToolPath sp = null;
        /// <summary>
        /// 3D head model built by CreateHead; Recalc, the form's CalcWeight and GetValidVectors,
        /// and the Advance Next button read its axes, so it must exist before Recalc runs.
        /// </summary>
        private HeadUni head = null;
        private HeadConstruction headconstruction = HeadConstruction.Head0;
        /// <summary>
        /// Per-point result of the form's Recalc, index-aligned with HeadPos; Position,
        /// RedrawEyeshot and Animate read it by the current index.
        /// </summary>
        private List<AB5XVEC> Vectors = new List<AB5XVEC>();
        /// <summary>
        /// Points of the form's path, one per list box entry, holding the flags, standoffs and
        /// chosen angles the user edits.
        /// </summary>
        private List<HeadAdjustPos> HeadPos = new List<HeadAdjustPos>();
        private string headtype = CultureMatching.FormDialogs.HeadAdjustForm.TransformViewerType;
        /// <summary>
        /// Base point of the displayed head; Position and the frame loop of Animate set it before
        /// RedrawEyeshot draws.
        /// </summary>
        private double dx = 0, dy = 0, dz = 0;
        /// <summary>
        /// Major and minor angles in radians that RedrawEyeshot shows and passes to the head model.
        /// </summary>
        private double rmaj = 0, rmin = 0;
        /// <summary>
        /// Index into HeadPos, Vectors and the list box of the point currently shown.
        /// </summary>
        private int curidx = 0;
        private Machine2 mac;
        private Material2 mat;
        /// <summary>
        /// Passed to every SelectRot call in the walks except the static CalcWeight, which passes
        /// false; Calculate sets it from the machine setting on each call.
        /// </summary>
        public static bool interpolate = false;
        /// <summary>
        /// Limits in degrees used by the form's walk; CreateHead replaces the major pair with the
        /// machine's primary limits, while the minor pair stays at -90 to 90.
        /// </summary>
        private double majminlimit = -300;
        private double majmaxlimit = 300;
        private double minminlimit = -90;
        private double minmaxlimit = 90;
        /// <summary>
        /// Shared cache of solver output, one array per HeadPos entry, filled by CalcVecRots. Both
        /// the static Calculate and the form's Recalc fill it for their own points before they
        /// read it.
        /// </summary>
        private static List<double[]> vecrots;
        /// <summary>
        /// Viewport labels added by AddLabels, kept so ClearLabels removes exactly these.
        /// </summary>
        private List<devDept.Eyeshot.Control.Labels.Label> Labels = new List<devDept.Eyeshot.Control.Labels.Label>();
        /// <summary>
        /// Viewport entities drawn by CreatePaths, removed before each redraw and when the form
        /// closes.
        /// </summary>
        private List<Entity> toremove = new List<Entity>();
        /// <summary>
        /// Last vector's angles from the previous Calculate call; used as the starting pair only
        /// for heads whose major axis is infinite, so the next path continues from where the last
        /// one ended.
        /// </summary>
        public static double GlobalBestMajor = 0;
        public static double GlobalBestMinor = 0;

        /// <summary>
        /// Only stores the path and loads machine and material here; the point list and head model
        /// are built in Load.
        /// </summary>
        public HeadAdjustForm(EntityToolPath sp)
        {
            InitializeComponent();
            this.sp = sp;
            CamAPI.GetMatMacOrDefault(out mat, out mac);
        }

        /// <summary>
        /// Replaces the static cache with one solver array per point, entry i matching HeadPos[i].
        /// Each cut direction is normalized, rounded to four decimals per component and normalized
        /// again, so nearly equal directions give the same solver input; every method that calls
        /// the solver directly rounds the same way.
        /// </summary>
        private static void CalcVecRots(List<HeadAdjustPos> HeadPos, HeadDefinition head)
        {
            Vector3d majadjaxis = head.MajorAxis.Direction;
            Vector3d minadjaxis = head.MinorAxis1.Direction;
            vecrots = new List<double[]>();
            for (int i = 0; i < HeadPos.Count; i++)
            {
                double[] VecRot;
                Vector3d CutDir = new Vector3d(HeadPos[i].CutDir);
                CutDir.Normalize();
                CutDir.x = Math.Round(CutDir.x, 4);
                CutDir.y = Math.Round(CutDir.y, 4);
                CutDir.z = Math.Round(CutDir.z, 4);
                CutDir.Normalize();
                BevelToolSolver2.CalcVectorRotation(majadjaxis, minadjaxis, CutDir, out VecRot);
                vecrots.Add(VecRot);
            }
        }

        /// <summary>
        /// Returns the (major, minor) pair in X and Y, radians, with Z 0, or null when the solver
        /// fails. headpos 1, 2 and 3 rotate the head by 90, 180 and 270 degrees; any other value
        /// uses 0. One solution is returned as is; with two, the first is used unless its major is
        /// out of range, and when both majors fit, the one sharing olda's sign is preferred.
        /// Example: olda -0.5, majors 0.8 and -2.3, both in range, gives the second pair.
        /// </summary>
        public static Vector3d ABC(HeadDefinition head, int headpos, Vector3d dir, double olda)
        {
            //Build
            double cx = 0;
            if (headpos == 1) cx = 90;
            if (headpos == 2) cx = 180;
            if (headpos == 3) cx = 270;
            head.Rotate(cx * Calc.Deg2Rad);
            Vector3d majadjaxis = head.MajorAxis.Direction;
            Vector3d minadjaxis = head.MinorAxis1.Direction;

            dir.Normalize();
            dir.x = Math.Round(dir.x, 4);
            dir.y = Math.Round(dir.y, 4);
            dir.z = Math.Round(dir.z, 4);
            dir.Normalize();
            double[] VecRot;
            if (BevelToolSolver2.CalcVectorRotation(majadjaxis, minadjaxis, dir, out VecRot))
            {
                // Fewer than three entries means the solver gave a single pair.
                if (VecRot.Length < 3) return new Vector3d(VecRot[0], VecRot[1], 0);
                //Check valid
                if (VecRot[0] >= head.MajorMin * Calc.Deg2Rad && VecRot[0] <= head.MajorMax * Calc.Deg2Rad)
                {
                    // The second solution's major angle (index 2) against the major limits.
                    if (VecRot[2] >= head.MajorMin * Calc.Deg2Rad && VecRot[2] <= head.MajorMax * Calc.Deg2Rad)
                    {
                        //decide which is best
                        if (Math.Sign(olda) == Math.Sign(VecRot[0]))
                        {
                            return new Vector3d(VecRot[0], VecRot[1], 0);
                        }
                        else if (Math.Sign(olda) == Math.Sign(VecRot[2]))
                        {
                            return new Vector3d(VecRot[2], VecRot[3], 0);
                        }
                        else
                        {
                            // Neither major shares olda's sign, for example olda is 0 and both
                            // majors are non-zero: the first pair is used.
                            return new Vector3d(VecRot[0], VecRot[1], 0);
                        }
                    }
                    else
                    {
                        return new Vector3d(VecRot[0], VecRot[1], 0);
                    }
                }
                else
                {
                    // With the first major outside the limits the second pair is used.
                    return new Vector3d(VecRot[2], VecRot[3], 0);
                }
            }
            return null;
        }
        /// <summary>
        /// Variant of ABC that chooses by the smallest move from the previous pair (olda, oldb)
        /// rather than by sign. It builds eight signed offsets and returns olda and oldb plus the
        /// cheapest in-range offset, so the result stays close to the old angles even when they are
        /// several turns from the solver's own values.
        /// </summary>
        public static Vector3d ABCNew(HeadDefinition head, int headpos, Vector3d dir, double olda, double oldb)
        {
            //Build
            double cx = 0;
            if (headpos == 1) cx = 90;
            if (headpos == 2) cx = 180;
            if (headpos == 3) cx = 270;
            head.Rotate(cx * Calc.Deg2Rad);
            Vector3d majadjaxis = head.MajorAxis.Direction;
            Vector3d minadjaxis = head.MinorAxis1.Direction;

            dir.Normalize();
            dir.x = Math.Round(dir.x, 4);
            dir.y = Math.Round(dir.y, 4);
            dir.z = Math.Round(dir.z, 4);
            dir.Normalize();
            double[] VecRot;
            if (BevelToolSolver2.CalcVectorRotation(majadjaxis, minadjaxis, dir, out VecRot))
            {
                if (VecRot.Length == 0) return null;
                if (VecRot.Length < 3) return new Vector3d(VecRot[0], VecRot[1], 0);
                // Old and solver angles are normalized so the differences compare like with like;
                // the offsets are later added to the raw olda and oldb.
                double olda_n = Calc.NormalizeAngle(olda);
                double oldb_n = Calc.NormalizeAngle(oldb);
                double[] vr = new double[4];
                vr[0] = Calc.NormalizeAngle(VecRot[0]);
                vr[1] = Calc.NormalizeAngle(VecRot[1]);
                vr[2] = Calc.NormalizeAngle(VecRot[2]);
                vr[3] = Calc.NormalizeAngle(VecRot[3]);
                bool ok1 = true, ok2 = true;
                // Each solution gets a counterclockwise and a clockwise difference for both
                // angles; the clockwise ones are negated when paired below, so every offset
                // carries its direction of travel.
                double da1 = Calc.AngularDifferance(olda_n, vr[0], Direction.Ccw);
                double da2 = Calc.AngularDifferance(olda_n, vr[0], Direction.Cw);
                double db1 = Calc.AngularDifferance(oldb_n, vr[1], Direction.Ccw);
                double db2 = Calc.AngularDifferance(oldb_n, vr[1], Direction.Cw);
                double da3 = Calc.AngularDifferance(olda_n, vr[2], Direction.Ccw);
                double da4 = Calc.AngularDifferance(olda_n, vr[2], Direction.Cw);
                double db3 = Calc.AngularDifferance(oldb_n, vr[3], Direction.Ccw);
                double db4 = Calc.AngularDifferance(oldb_n, vr[3], Direction.Cw);
                // Entries 0 to 3 combine the directions for the first solution, entries 4 to 7 for
                // the second.
                List<Pair<double, double>> offsetcomb = new List<Pair<double, double>>();
                offsetcomb.Add(new Pair<double, double>(da1, db1));
                offsetcomb.Add(new Pair<double, double>(da1, -db2));
                offsetcomb.Add(new Pair<double, double>(-da2, db1));
                offsetcomb.Add(new Pair<double, double>(-da2, -db2));
                offsetcomb.Add(new Pair<double, double>(da3, db3));
                offsetcomb.Add(new Pair<double, double>(da3, -db4));
                offsetcomb.Add(new Pair<double, double>(-da4, db3));
                offsetcomb.Add(new Pair<double, double>(-da4, -db4));
                List<Tripple<double, double, double>> valid = new List<Tripple<double, double, double>>();
                double bestvalid = double.MaxValue;
                double maj1 = head.MajorMin * Calc.Deg2Rad;
                double maj2 = head.MajorMax * Calc.Deg2Rad;
                for (int i = 0; i < offsetcomb.Count; i++)
                {
                    double cmaj = olda + offsetcomb[i].First;
                    double cmin = oldb + offsetcomb[i].Second;
                    if (cmaj >= maj1 && cmaj <= maj2)
                    {
                        // Minor motion counts double: offsets 0.3 major and -0.2 minor weigh 0.3 +
                        // 0.4 = 0.7. Only the resulting major is checked against the head limits.
                        double weight = Math.Abs(offsetcomb[i].First) + Math.Abs(offsetcomb[i].Second) * 2;
                        valid.Add(new Tripple<double, double, double>(cmaj, cmin, weight));
                        if (i < 4 && ok1 == false) continue;
                        if (i >= 4 && ok2 == false) continue;
                        if (weight < bestvalid)
                        {
                            bestvalid = weight;
                        }
                    }
                }
                // Ascending by weight, so the first entry is the cheapest in-range candidate; with
                // none in range the method returns null.
                valid.Sort((a, b) => a.Third.CompareTo(b.Third));

                if (valid.Count <= 0)
                    return null;
                return new Vector3d(valid[0].First, valid[0].Second, 0);
            }
            return null;
        }

        /// <summary>
        /// Returns one vector per input point with major and minor angles in radians. The head is
        /// rotated by headpos as in ABC, each cut direction is negated, and each point carries the
        /// previous point's data, or its own for the first. togglestart asks for the other solution
        /// at the first non-singular point when Flip finds one in range. Side effects: vecrots is
        /// refilled, interpolate is set, an infinite-major head gets its major limits widened, and
        /// the last pair is stored in GlobalBestMajor and GlobalBestMinor.
        /// </summary>
        public static List<AB5XVEC> Calculate(List<Point3DVec> pts, HeadDefinition head, bool togglestart, int headpos)
        {
            Machine2 mac;
            Material2 mat;
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            interpolate = mac.ControllerAngleInterpolation;
            //Build
            double cx = 0;
            if (headpos == 1) cx = 90;
            if (headpos == 2) cx = 180;
            if (headpos == 3) cx = 270;
            head.Rotate(cx * Calc.Deg2Rad);

            List<HeadAdjustPos> HeadPos = new List<HeadAdjustPos>();

            bool hasrotinfo = false;
            for (int i = 0; i < pts.Count; i++)
            {
                // Any cut direction with a non-zero X or Y component counts as tilted; if none is,
                // every point later gets the same starting pair.
                if (!Calc.Equals(pts[i].CutDir.x, 0) || !Calc.Equals(pts[i].CutDir.y, 0))
                {
                    hasrotinfo = true;
                }
                if (i > 0)
                {
                    HeadPos.Add(new HeadAdjustPos(pts[i].Position, -pts[i].CutDir, pts[i - 1].ArcPos, pts[i - 1].Position, -pts[i - 1].CutDir));
                }
                else
                {
                    HeadPos.Add(new HeadAdjustPos(pts[i].Position, -pts[i].CutDir, pts[i].ArcPos, pts[i].Position, -pts[i].CutDir));
                }
            }

            List<AB5XVEC> Vectors = new List<AB5XVEC>();

            double startmaj = GlobalBestMajor;
            double startmin = GlobalBestMinor;
            // Limited heads start from zero and then search; infinite heads continue from the
            // previous call's end.
            if (!head.MajorInfinite)
                startmaj = startmin = 0;

            int firstvalididx = 0;
            CalcVecRots(HeadPos, head);
            if (!head.MajorInfinite && hasrotinfo)
            {
                // Searching from the first non-singular point avoids starting where the major
                // angle is undefined; if every point is singular this is 0.
                firstvalididx = GetFirstNonSingularityNode(HeadPos, head);
                CalcBestStart(HeadPos, firstvalididx, out startmaj, out startmin, head);
            }
            else
            {
                // Infinite major or no rotation info: the start is the first point's solution
                // picked by a single SelectRot against the starting pair.
                AB5XVEC vec = new AB5XVEC();
                double[] VecRot = vecrots[0];
                Vector3d majadjaxis = head.MajorAxis.Direction;
                Vector3d minadjaxis = head.MinorAxis1.Direction;
                vec.Pos = new Point3d(HeadPos[0].Position);
                vec.MajorAxis = new Vector3d(majadjaxis);
                vec.MinorAxis = new Vector3d(minadjaxis);
                if (!hasrotinfo)
                {
                    Vector3d de_dir = new Vector3d(HeadPos[0].CutDir);
                    de_dir.Normalize();
                    // Point 0 is singular when its reversed cut direction lies within 1E-6 rad of
                    // the major axis.
                    vec.Singularity = majadjaxis.Angle(-de_dir) < 1E-6;
                }
                vec.SelectRot(VecRot, head.MajorMin * Calc.Deg2Rad, head.MajorMax * Calc.Deg2Rad,
                    head.MinorMin * Calc.Deg2Rad, head.MinorMax * Calc.Deg2Rad, startmaj, startmin,
                    HeadPos[0], interpolate, false);
                startmaj = vec.Major;
                startmin = vec.Minor;
            }

            // From here the head passed in has no practical major limit, so every later SelectRot
            // and range check on it accepts any major.
            if (head.MajorInfinite)
            {
                head.MajorMin = double.MinValue;
                head.MajorMax = double.MaxValue;
            }

            // Flip writes the alternate pair onto that point; for limited heads
            // CalcBestStartFlipped may then shift its major by whole turns to a lower-weight
            // start.
            if (togglestart && Flip(HeadPos[firstvalididx], head, startmaj, startmin))
            {
                startmaj = HeadPos[firstvalididx].Major;
                startmin = HeadPos[firstvalididx].Minor;
                if (!head.MajorInfinite && hasrotinfo)
                {
                    CalcBestStartFlipped(HeadPos, firstvalididx, ref startmaj, ref startmin, head);
                }
            }

            if (!hasrotinfo)
            {
                foreach (HeadAdjustPos hp in HeadPos)
                {
                    hp.Major = startmaj;
                    hp.Minor = startmin;
                }
            }

            // Running pair: each point's SelectRot is measured against the last non-singular,
            // valid point's pick.
            double currentmaj = startmaj;
            double currentmin = startmin;
            // singskip is incremented once per point on both the singular and the normal path, so
            // inside this branch it equals i, and Vectors[singskip - 1] is the previous point's
            // vector.
            int singskip = 0;
            int rewinds = 0;



            for (int i = 0; i < HeadPos.Count; i++)
            {
                HeadAdjustPos hp = HeadPos[i];
                AB5XVEC vec = new AB5XVEC();
                Vectors.Add(vec);
                if (!hasrotinfo)
                {
                    vec.Major = hp.Major;
                    vec.Minor = hp.Minor;
                }
                else
                {
                    double[] VecRot = vecrots[i];
                    Vector3d majadjaxis = head.MajorAxis.Direction;
                    Vector3d minadjaxis = head.MinorAxis1.Direction;
                    Vector3d CutDir = new Vector3d(hp.CutDir);
                    CutDir.Normalize();
                    vec.Singularity = (majadjaxis.Angle(-CutDir) < 1E-6);
                    vec.Pos = new Point3d(hp.Position);
                    vec.MajorAxis = new Vector3d(majadjaxis);
                    vec.MinorAxis = new Vector3d(minadjaxis);

                    if (VecRot.Length != 0)
                    {
                        // Singular points keep only position and axes; InterpolateSingularity
                        // fills their angles after the loop, and the running pair is not advanced.
                        if (vec.Singularity)
                        {
                            singskip++;
                            continue;
                        }
                        vec.SelectRot(VecRot, head.MajorMin * Calc.Deg2Rad, head.MajorMax * Calc.Deg2Rad,
                            head.MinorMin * Calc.Deg2Rad, head.MinorMax * Calc.Deg2Rad, currentmaj, currentmin,
                            HeadPos[singskip], interpolate, false);
                        // SelectRot could not continue from the running pair: the rewind is moved
                        // to the previous point, which gets a new pair with the same minor and a
                        // different major, and this point is selected again from that pair.
                        if (vec.Rewind)
                        {
                            rewinds++;
                            vec.Rewind = false;
                            Vectors[singskip - 1].Rewind = true;
                            double bestma, bestmi;
                            CalcRewind(HeadPos, singskip - 1, out bestma, out bestmi, head, currentmaj, currentmin);
                            Vectors[singskip - 1].RewindMajor = bestma;
                            Vectors[singskip - 1].RewindMinor = bestmi;
                            currentmaj = bestma;
                            currentmin = bestmi;
                            vec.SelectRot(VecRot, head.MajorMin * Calc.Deg2Rad, head.MajorMax * Calc.Deg2Rad,
                            head.MinorMin * Calc.Deg2Rad, head.MinorMax * Calc.Deg2Rad, currentmaj, currentmin,
                            HeadPos[singskip], interpolate, false);
                        }
                        // A user-forced rewind restarts at this point from the best start pair for
                        // the rest of the path.
                        if (HeadPos[singskip].ForceRewind)
                        {
                            vec.Rewind = true;
                            double bestma, bestmi;
                            CalcBestStart(HeadPos, singskip, out bestma, out bestmi, head);
                            Vectors[singskip].RewindMajor = bestma;
                            Vectors[singskip].RewindMinor = bestmi;
                            currentmaj = bestma;
                            currentmin = bestmi;
                        }
                        else
                        {
                            currentmaj = vec.Major;
                            currentmin = vec.Minor;
                        }
                    }
                    else
                    {
                        // An empty solver result marks the vector invalid and leaves the running
                        // pair unchanged.
                        vec.Valid = false;
                    }
                    singskip++;
                }
            }

            // Singular majors are blended only after every normal point is known, since both
            // neighbours may be needed.
            InterpolateSingularity(HeadPos, head, Vectors);
            // Stored for the next call; with an infinite major axis it becomes that call's
            // starting pair.
            GlobalBestMajor = Vectors[Vectors.Count - 1].Major;
            GlobalBestMinor = Vectors[Vectors.Count - 1].Minor;
            return Vectors;
        }

        /// <summary>
        /// Index of the first point whose reversed cut direction is not within 1E-6 rad of the
        /// major axis, or 0 when all points are singular; the vector only holds the flag.
        /// </summary>
        private static int GetFirstNonSingularityNode(List<HeadAdjustPos> HeadPos, HeadDefinition head)
        {
            for (int i = 0; i < HeadPos.Count; i++)
            {
                HeadAdjustPos hp = HeadPos[i];
                AB5XVEC vec = new AB5XVEC();

                Vector3d majadjaxis = head.MajorAxis.Direction;
                Vector3d CutDir = new Vector3d(hp.CutDir);
                CutDir.Normalize();
                vec.Singularity = (majadjaxis.Angle(-CutDir) < 1E-6);

                if (!vec.Singularity) return i;
            }
            return 0;
        }
        /// <summary>
        /// Chooses the rewind pair at idx. Among the valid solver combinations there, only those
        /// whose minor is within 0.01 of oldminor are used, so the rewind turns the major axis
        /// only. Each candidate major and its whole-turn shifts inside the limits are weighted by
        /// CalcWeight over the rest of the path, and a major equal to oldmaj is refused. Shifts
        /// must beat the best by more than 0.1. With no candidate both outputs stay 0. Example:
        /// limits of 400 degrees (6.981 rad) each way and major 0.5 also try -5.783 and 6.783.
        /// </summary>
        private static void CalcRewind(List<HeadAdjustPos> HeadPos, int idx, out double bestma, out double bestmi, HeadDefinition head, double oldmaj, double oldminor)
        {
            bestma = 0;
            bestmi = 0;
            List<AB5XVEC> valid = GetValidVectors(new AB5XVEC(), HeadPos[idx], head);
            double bestv = double.MaxValue;
            foreach (AB5XVEC vec in valid)
            {
                if (Calc.Equals(vec.Minor, oldminor, 0.01))
                {
                    double cmaj = vec.Major;
                    double cmaj2 = vec.Major;
                    double w = CalcWeight(HeadPos, idx, vec.Major, vec.Minor, head);
                    if (w < bestv && !Calc.Equals(vec.Major, oldmaj))
                    {
                        bestv = w;
                        bestma = vec.Major;
                        bestmi = vec.Minor;
                    }
                    while (true)
                    {
                        cmaj -= Calc.PIx2;
                        if (cmaj < head.MajorMin * Calc.Deg2Rad)
                            break;
                        w = CalcWeight(HeadPos, idx, cmaj, vec.Minor, head);
                        if (w < bestv - 0.1)
                        {
                            if (!Calc.Equals(cmaj,oldmaj))
                            {
                                bestv = w;
                                bestma = cmaj;
                                bestmi = vec.Minor;
                            }
                        }
                    }
                    while (true)
                    {
                        cmaj2 += Calc.PIx2;
                        if (cmaj2 > head.MajorMax * Calc.Deg2Rad)
                            break;
                        w = CalcWeight(HeadPos, idx, cmaj2, vec.Minor, head);
                        if (w < bestv - 0.1)
                        {
                            if (!Calc.Equals(cmaj2, oldmaj))
                            {
                                bestv = w;
                                bestma = cmaj2;
                                bestmi = vec.Minor;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the minor and tests the given major shifted by whole turns within the limits,
        /// replacing it only when CalcWeight drops by more than 0.1; with an infinite major the
        /// inputs come back unchanged.
        /// </summary>
        private static void CalcBestStartFlipped(List<HeadAdjustPos> HeadPos, int idx, ref double bestma, ref double bestmi, HeadDefinition head)
        {
            double cmaj = bestma;
            double cmaj2 = bestma;
            double w = CalcWeight(HeadPos, idx, bestma, bestmi, head);
            if (!head.MajorInfinite)
            {
                while (true)
                {
                    cmaj -= Calc.PIx2;
                    if (cmaj < head.MajorMin * Calc.Deg2Rad)
                        break;
                    double w2 = CalcWeight(HeadPos, idx, cmaj, bestmi, head);
                    if (w2 < w - 0.1)
                    {
                        w = w2;
                        bestma = cmaj;
                    }
                }
                while (true)
                {
                    cmaj2 += Calc.PIx2;
                    if (cmaj2 > head.MajorMax * Calc.Deg2Rad)
                        break;
                    double w2 = CalcWeight(HeadPos, idx, cmaj2, bestmi, head);
                    if (w2 < w - 0.1)
                    {
                        w = w2;
                        bestma = cmaj2;
                    }
                }
            }
        }

        /// <summary>
        /// Picks the starting pair at idx with the lowest CalcWeight over the rest of the path,
        /// trying each valid solver combination and, for limited heads, its major shifted by every
        /// whole turn that stays in range. Every candidate, the base included, must beat the best
        /// by more than 0.1, so earlier candidates win near ties. Both outputs are 0 when there is
        /// no valid combination.
        /// </summary>
        private static void CalcBestStart(List<HeadAdjustPos> HeadPos, int idx, out double bestma, out double bestmi, HeadDefinition head)
        {
            bestma = 0;
            bestmi = 0;
            List<AB5XVEC> valid = GetValidVectors(new AB5XVEC(), HeadPos[idx], head);
            double bestv = double.MaxValue;
            foreach (AB5XVEC vec in valid)
            {
                double cmaj = vec.Major;
                double cmaj2 = vec.Major;
                double w = CalcWeight(HeadPos, idx, vec.Major, vec.Minor, head);
                if (w < bestv - 0.1)
                {
                    bestv = w;
                    bestma = vec.Major;
                    bestmi = vec.Minor;
                }
                if (!head.MajorInfinite)
                {
                    while (true)
                    {
                        cmaj -= Calc.PIx2;
                        if (cmaj < head.MajorMin * Calc.Deg2Rad)
                            break;
                        w = CalcWeight(HeadPos, idx, cmaj, vec.Minor, head);
                        if (w < bestv - 0.1)
                        {
                            bestv = w;
                            bestma = cmaj;
                            bestmi = vec.Minor;
                        }
                    }
                    while (true)
                    {
                        cmaj2 += Calc.PIx2;
                        if (cmaj2 > head.MajorMax * Calc.Deg2Rad)
                            break;
                        w = CalcWeight(HeadPos, idx, cmaj2, vec.Minor, head);
                        if (w < bestv - 0.1)
                        {
                            bestv = w;
                            bestma = cmaj2;
                            bestmi = vec.Minor;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Solves at pt and turns SelectRot's ValidCombinations, each (major, minor, weight), into
        /// vectors at pt's position. The selection runs from the angles of from; callers pass a
        /// fresh vector. The list is empty when the solver fails or SelectRot lists no
        /// combinations.
        /// </summary>
        private static List<AB5XVEC> GetValidVectors(AB5XVEC from, HeadAdjustPos pt, HeadDefinition head)
        {
            double[] VecRot;
            Vector3d majadjaxis = head.MajorAxis.Direction;
            Vector3d minadjaxis = head.MinorAxis1.Direction;
            Vector3d CutDir = new Vector3d(pt.CutDir);
            CutDir.Normalize();
            CutDir.x = Math.Round(CutDir.x, 4);
            CutDir.y = Math.Round(CutDir.y, 4);
            CutDir.z = Math.Round(CutDir.z, 4);
            CutDir.Normalize();
            List<AB5XVEC> valid = new List<AB5XVEC>();
            if (BevelToolSolver2.CalcVectorRotation(majadjaxis, minadjaxis, CutDir, out VecRot))
            {
                AB5XVEC vec = new AB5XVEC();
                vec.MajorAxis = majadjaxis;
                vec.MinorAxis = minadjaxis;
                vec.SelectRot(VecRot, head.MajorMin * Calc.Deg2Rad, head.MajorMax * Calc.Deg2Rad,
                    head.MinorMin * Calc.Deg2Rad, head.MinorMax * Calc.Deg2Rad, from.Major, from.Minor, pt, interpolate, false);
                for (int i = 0; i < vec.ValidCombinations.Count; i++)
                {
                    Tripple<double, double, double> comb = vec.ValidCombinations[i];
                    AB5XVEC v = new AB5XVEC();
                    v.Pos = pt.Position;
                    v.Major = comb.First;
                    v.Minor = comb.Second;
                    v.Weight = comb.Third;
                    valid.Add(v);
                }
            }
            return valid;
        }

        /// <summary>
        /// Simulates the walk from idx to the end starting at (startmaj, startmin), summing
        /// SelectRot's weight per point plus 3.14 for each point that needs a rewind. Singular
        /// points and empty solver results add nothing and keep the running pair. Reads vecrots by
        /// index, so the cache must have been built for this same list. Angle interpolation is
        /// always off here.
        /// </summary>
        private static double CalcWeight(List<HeadAdjustPos> HeadPos, int idx, double startmaj, double startmin, HeadDefinition head)
        {
            double currentmaj = startmaj;
            double currentmin = startmin;
            double weight = 0;
            for (int i = idx; i < HeadPos.Count; i++)
            {
                HeadAdjustPos hp = HeadPos[i];
                AB5XVEC vec = new AB5XVEC();
                double[] VecRot = vecrots[i];
                Vector3d majadjaxis = head.MajorAxis.Direction;
                Vector3d minadjaxis = head.MinorAxis1.Direction;
                Vector3d CutDir = new Vector3d(hp.CutDir);
                CutDir.Normalize();
                vec.Singularity = (majadjaxis.Angle(-CutDir) < 1E-6);
                vec.Pos = new Point3d(hp.Position);
                vec.MajorAxis = majadjaxis;
                vec.MinorAxis = minadjaxis;

                if (VecRot.Length != 0)
                {
                    if (!vec.Singularity)
                    {
                        vec.SelectRot(VecRot, head.MajorMin * Calc.Deg2Rad, head.MajorMax * Calc.Deg2Rad,
                            head.MinorMin * Calc.Deg2Rad, head.MinorMax * Calc.Deg2Rad, currentmaj, currentmin,
                            HeadPos[i], false, false);
                        currentmaj = vec.Major;
                        currentmin = vec.Minor;
                        weight += vec.Weight;
                        if (vec.Rewind) weight += 3.14;
                        if (vec.Singularity) weight += 3.14;
                    }
                }
                else
                {
                    vec.Valid = false;
                }
            }
            return weight;
        }

        /// <summary>
        /// For each singular vector, sets the major from the nearest non-singular vectors before
        /// and after it, blended by path length to each: with both found the value lies between
        /// them, with one found it is copied, with none the major is left as it is. The minor is
        /// taken from the solver's first solution.
        /// </summary>
        private static void InterpolateSingularity(List<HeadAdjustPos> HeadPos, HeadDefinition head, List<AB5XVEC> Vectors)
        {
            for (int i = 0; i < Vectors.Count; i++)
            {
                if (Vectors[i].Singularity)
                {
                    //reolve angle
                    double distprev, angprev;
                    bool preveq = FindPrev(i, out distprev, out angprev, Vectors, HeadPos);
                    double distnext, angnext;
                    bool nexteq = FindNext(i, out distnext, out angnext, Vectors, HeadPos);
                    if (preveq && nexteq)
                    {
                        double chodist = Calc.Map(distprev, 0, distprev + distnext, 0, 1.0);
                        Vectors[i].Major = Calc.Interpolate(angprev, angnext, chodist);
                    }
                    else if (preveq)
                    {
                        Vectors[i].Major = angprev;
                    }
                    else if (nexteq)
                    {
                        Vectors[i].Major = angnext;
                    }
                    double[] VecRot = vecrots[i];
                    if (VecRot.Length != 0)
                    {
                        Vectors[i].Minor = VecRot[1];
                    }

                }
            }
        }

        /// <summary>
        /// Walks forward summing segment lengths until the first non-singular vector and returns
        /// its major. Example: from point 2 with point 3 singular and point 4 not, dist is the
        /// length 2 to 3 plus 3 to 4. Returns false when none remains.
        /// </summary>
        private static bool FindNext(int i, out double dist, out double ang, List<AB5XVEC> Vectors, List<HeadAdjustPos> HeadPos)
        {
            dist = 0;
            ang = 0;
            for (int j = i + 1; j < Vectors.Count; j++)
            {
                dist += HeadPos[j - 1].Position.Distance(HeadPos[j].Position);
                if (!Vectors[j].Singularity)
                {
                    ang = Vectors[j].Major;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Mirror of FindNext, walking back toward point 0 and summing segment lengths the same
        /// way.
        /// </summary>
        private static bool FindPrev(int i, out double dist, out double ang, List<AB5XVEC> Vectors, List<HeadAdjustPos> HeadPos)
        {
            dist = 0;
            ang = 0;
            for (int j = i - 1; j >= 0; j--)
            {
                dist += HeadPos[j + 1].Position.Distance(HeadPos[j].Position);
                if (!Vectors[j].Singularity)
                {
                    ang = Vectors[j].Major;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the other solution at pt relative to the current pair (vmajor, vminor). If the
        /// current pair matches the solver's first solution the alternate is the second, otherwise
        /// the first; it is used only when its minor is in range. The alternate goes into pt.Major
        /// and pt.Minor, pt is marked Active, and CalcTurns moves the major by the whole turns
        /// separating vmajor from the matched solution. Returns true only if that major is in
        /// range; pt's fields stay written when the major check fails.
        /// </summary>
        private static bool Flip(HeadAdjustPos pt, HeadDefinition head, double vmajor, double vminor)
        {
            Vector3d majadjaxis = head.MajorAxis.Direction;
            Vector3d minadjaxis = head.MinorAxis1.Direction;
            Vector3d CutDir = new Vector3d(pt.CutDir);
            CutDir.Normalize();
            CutDir.x = Math.Round(CutDir.x, 4);
            CutDir.y = Math.Round(CutDir.y, 4);
            CutDir.z = Math.Round(CutDir.z, 4);
            CutDir.Normalize();

            double max = head.MajorMax * Calc.Deg2Rad;
            double min = head.MajorMin * Calc.Deg2Rad;
            double mimax = head.MinorMax * Calc.Deg2Rad;
            double mimin = head.MinorMin * Calc.Deg2Rad;
            if (BevelToolSolver2.CalcVectorRotation(majadjaxis, minadjaxis, CutDir, out double[] VecRot))
            {
                //Check if Flip is what we expect
                double vmajorAcc = Calc.NormalizeAngle(vmajor);
                // Both sides are normalized so a current pair several turns away still matches the
                // solver's values.
                double vminorAcc = Calc.NormalizeAngle(vminor);
                double vecrot0Acc = Calc.NormalizeAngle(VecRot[0]);
                double vecrot1Acc = Calc.NormalizeAngle(VecRot[1]);
                if (Calc.AngleEquals(vmajorAcc, vecrot0Acc,  1E-6) && Calc.AngleEquals(vminorAcc, vecrot1Acc, 1E-6))
                {
                    //Flip matches direction, Check to make sure we can ixactly clear this flip
                    if (VecRot[3] >= mimin && VecRot[3] <= mimax)
                    {
                        pt.Major = VecRot[2];
                        pt.Minor = VecRot[3];
                        pt.Active = true;
                        CalcTurns(head, vmajor, VecRot[0], ref pt.Major);
                        if (pt.Major >= min && pt.Major <= max)
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    //Flip does not match directions, are we going the other direction?
                    if (VecRot[1] >= mimin && VecRot[1] <= mimax)
                    {
                        pt.Major = VecRot[0];
                        pt.Minor = VecRot[1];
                        pt.Active = true;
                        CalcTurns(head, vmajor, VecRot[2], ref pt.Major);

                        if (pt.Major >= min && pt.Major <= max)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Inclusive test of a radian value against the head's major limits, which are held in
        /// degrees.
        /// </summary>
        public static bool MajorInRange(HeadDefinition head, double v1)
        {
            if (v1 < head.MajorMin * Calc.Deg2Rad) return false;
            if (v1 > head.MajorMax * Calc.Deg2Rad) return false;
            return true;
        }
        /// <summary>
        /// Moves maj by the number of whole turns that separate v from m. If m and v already match
        /// and maj is in range, maj is left alone. Otherwise v is stepped down, then up, by 2π
        /// while inside the limits; when n steps make it equal m, maj is shifted the same way up to
        /// n times, stopping before a shift that would leave the limits. Example: limits 6.981 rad
        /// each way, v 1.0 and m -5.283 match at n 1, so maj 2.0 becomes -4.283.
        /// </summary>
        private static void CalcTurns(HeadDefinition head, double m, double v, ref double maj)
        {
            if (Calc.AngleEquals(m, v,1E-6))
            {
                if (MajorInRange(head, maj))
                    return;
            }
            int count1 = 0;
            double t = v;
            while (true)
            {
                count1++;
                t -= Calc.PIx2;
                if (t < head.MajorMin * Calc.Deg2Rad)
                    break;
                if (Calc.AngleEquals(m, t, 1E-6))
                {
                    double t2 = maj;
                    for (int i = 0; i < count1; i++)
                    {
                        t2 -= Calc.PIx2;
                        if (t2 < head.MajorMin * Calc.Deg2Rad)
                            return;
                        maj = t2;
                    }
                    return;
                }
            }
            count1 = 0;
            t = v;
            while (true)
            {
                count1++;
                t += Calc.PIx2;
                if (t > head.MajorMax * Calc.Deg2Rad)
                    break;
                if (Calc.AngleEquals(m, t, 1E-6))
                {
                    double t2 = maj;
                    for (int i = 0; i < count1; i++)
                    {
                        t2 += Calc.PIx2;
                        if (t2 > head.MajorMax * Calc.Deg2Rad)
                            return;
                        maj = t2;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the form's point list from the toolpath's freshly recalculated sub-paths, then
        /// sets up the scene. Order matters: saved edits are transferred before paths are drawn so
        /// standoffs are known, CreatePaths sets each TmpStandoff that Position uses, and
        /// CreateHead precedes Recalc because the walk reads the head model and the limits
        /// CreateHead sets.
        /// </summary>
        private void HeadAdjustForm_Load(object sender, EventArgs e)
        {
            BevAPI.MainForm.VisibleToolpaths = false;
            BevAPI.UpdateVisibility();
            List<List<Point3DVec>> pths = new List<List<Point3DVec>>();
            sp.Recalculate(false, pths);
            int total = 0;
            for (int i = 0; i < pths.Count; i++)
            {
                List<Point3DVec> pth = pths[i];
                for (int j = 0; j < pth.Count; j++)
                {
                    // The last point of each sub-path is skipped, except in the final sub-path.
                    // Joined sub-paths therefore do not list the shared point twice. The last
                    // point of the last sub-path, having no next point, pairs with itself.
                    if (j < pth.Count - 1 || i == pths.Count - 1)
                    {
                        Point3DVec p = pth[j];
                        Point3DVec pn = j < pth.Count - 1 ? pth[j + 1] : p;
                        HeadAdjustPos ponew = new HeadAdjustPos(p.Position, p.CutDir, p.ArcPos, pn.Position, pn.CutDir);
                        // Sub-path end points are marked MainPos: they anchor standoff
                        // interpolation and are drawn red.
                        ponew.MainPos = (j == 0 || j == pth.Count - 1);
                        HeadPos.Add(ponew);
                        // List box entries are plain running indices, so a selected index is also
                        // an index into HeadPos and Vectors.
                        listBox1.Items.Add(total.ToString());
                        total++;
                    }
                }
            }
            TransferHeadPosData();
            CreatePaths();
            BevAPI.Invalidate();


            CreateHead();
            BevAPI.Viewport.Entities.Regen();
            // The scene extents are overridden with a fixed box of 50000 each way on every axis;
            // FormClosed turns the override off again.
            BevAPI.Viewport.BoundingBox.OverrideSceneExtents = true;
            BevAPI.Viewport.BoundingBox.Min = new Point3D(-50000, -50000, -50000);
            BevAPI.Viewport.BoundingBox.Max = new Point3D(50000, 50000, 50000);
            BevAPI.Viewport.ActiveViewport.Camera.NearPlaneDistanceFactor = 0.0001;
            head.CuttingOn = true;
            Recalc();
            // Set only after Recalc, because the SelectedIndexChanged handler calls Position,
            // which reads Vectors.
            listBox1.SelectedIndex = curidx;
            Position(curidx);
        }

        /// <summary>
        /// Redraws the offset path. For each point the toolpath gives the tool position along the
        /// cut direction; its distance from the point becomes TmpStandoff, and the drawn point lies
        /// a further Standoff against the cut direction. A line of the cut vector's length is drawn
        /// from there, red for main points and purple otherwise, and a yellow polyline joins the
        /// offset points.
        /// </summary>
        private void CreatePaths()
        {
            // Entities from the previous call are removed first so repeated edits replace the
            // drawing instead of adding to it.
            foreach (Entity e in toremove)
            {
                BevAPI.Viewport.Remove(e);
            }
            toremove.Clear();
            // Runs before the loop so in-between points already use blended standoffs.
            InterpolateStandoff();
            List<Point3D> pts = new List<Point3D>();
            foreach (HeadAdjustPos p in HeadPos)
            {
                Point3d pt = p.Position;
                Vector3d ve = p.CutDir;
                Line l1 = new Line(pt.x, pt.y, pt.z, pt.x + ve.x, pt.y + ve.y, pt.z + ve.z);
                Point3D topt = sp.CalcToolPos(l1);
                pt = new Point3d(topt.X, topt.Y, topt.Z);
                p.TmpStandoff = p.Position.Distance(pt);
                Vector3d cd = new Vector3d(p.CutDir);
                cd.Length = p.Standoff;
                pt = pt - cd;
                Point3d pt2 = pt - ve;
                Point3D pnt1 = new Point3D(pt.x, pt.y, pt.z);
                Point3D pnt2 = new Point3D(pt2.x, pt2.y, pt2.z);
                Line lnn = new Line(pnt1, pnt2);
                lnn.LineWeight = 2.0f;
                lnn.LineWeightMethod = colorMethodType.byLayer;
                toremove.Add(BevAPI.Viewport.Add(lnn, p.MainPos ? Color.Red : Color.MediumPurple, false));
                pts.Add(pnt1);
            }
            LinearPath lnn2 = new LinearPath(pts);
            lnn2.LineWeightMethod = colorMethodType.byLayer;
            lnn2.LineWeight = 2.0f;
            toremove.Add(BevAPI.Viewport.Add(lnn2, Color.Yellow, false));
        }

        /// <summary>
        /// Sets the standoff of each point between two consecutive main points from theirs, in
        /// proportion to path length from the earlier one. Example: main points with standoff 2 and
        /// 6 and segments 1, 1 and 2 put the in-between points at fractions 0.25 and 0.5 of the way
        /// from 2 to 6. The first point acts as an anchor even if not marked main; points after the
        /// last main point keep their values, and a zero-length span is skipped.
        /// </summary>
        private void InterpolateStandoff()
        {
            List<double> dists = new List<double>();
            double running = 0.0;
            dists.Add(0.0);
            int prev = 0;
            for (int i = 1; i < HeadPos.Count; i++)
            {
                double dist = HeadPos[i - 1].Position.Distance(HeadPos[i].Position);
                running += dist;
                if (HeadPos[i].MainPos)
                {
                    if (running > 0)
                    {
                        for (int j = prev + 1; j < i; j++)
                        {
                            double val = dists[j] / running;
                            HeadPos[j].Standoff = Calc.Interpolate(HeadPos[prev].Standoff, HeadPos[i].Standoff, val);
                        }
                    }
                    running = 0.0;
                    prev = i;
                }
                // dists[i] holds the path length from the last main point to point i, reset to 0
                // at each main point, so its indices match HeadPos.
                dists.Add(running);
            }
        }

        /// <summary>
        /// Restores edits saved on the toolpath by an earlier OK. Only saved points carrying a flag
        /// (Active, ForceRewind or MainPos) are indexed, and each current point takes the nearest
        /// one returned by the range query around its position, ties in distance going to the
        /// smaller cut-direction angle. Angles, flags and standoff are copied; points without a
        /// match keep their defaults.
        /// </summary>
        private void TransferHeadPosData()
        {
            if (sp.HeadPos != null)
            {
                //Engage has to be on the list so i am going to skip the ones that arent
                KDTree3d<HeadAdjustPos> curgo = new KDTree3d<HeadAdjustPos>();
                foreach (HeadAdjustPos prepes in sp.HeadPos)
                {
                    if (prepes.Active || prepes.ForceRewind || prepes.MainPos)
                        curgo.Insert(prepes);
                }
                foreach (HeadAdjustPos hp in HeadPos)
                {
                    Extents3d ext = new Extents3d(hp.Position, 1);
                    List<HeadAdjustPos> pts = curgo.GetRange(ext);
                    double distance = 0.0;
                    double angle = 0.0;
                    HeadAdjustPos nearest = null;
                    foreach (HeadAdjustPos p in pts)
                    {
                        double cur = p.Position.Distance(hp.Position);
                        double ang = p.CutDir.Angle(hp.CutDir);
                        if (nearest == null)
                        {
                            distance = cur;
                            angle = ang;
                            nearest = p;
                        }
                        else
                        {
                            if (Calc.Equals(distance, cur) && ang < angle)
                            {
                                distance = cur;
                                angle = ang;
                                nearest = p;
                            }
                            else if (cur < distance)
                            {
                                distance = cur;
                                angle = ang;
                                nearest = p;
                            }
                        }
                    }
                    if (nearest != null)
                    {
                        hp.Major = nearest.Major;
                        hp.Minor = nearest.Minor;
                        hp.ForceRewind = nearest.ForceRewind;
                        hp.Active = nearest.Active;
                        hp.Standoff = nearest.Standoff;
                        hp.MainPos = nearest.MainPos;
                    }
                }
            }
        }

        /// <summary>
        /// Moves the displayed head to point idx: its base is the point minus the cut direction
        /// scaled to Standoff plus TmpStandoff, so CreatePaths must have run. An invalid vector
        /// shows a message and leaves the view unchanged.
        /// </summary>
        private void Position(int idx)
        {
            AB5XVEC vec = Vectors[idx];
            if (!vec.Valid)
            {
                MessageBox.Show(CultureMatching.FormDialogs.HeadAdjustForm.NoValidFound);
                return;
            }
            Vector3d cd = new Vector3d(HeadPos[idx].CutDir);
            cd.Length = HeadPos[idx].Standoff + HeadPos[idx].TmpStandoff;
            dx = vec.Pos.x - cd.x;
            dy = vec.Pos.y - cd.y;
            dz = vec.Pos.z - cd.z;
            rmaj = vec.Major;
            rmin = vec.Minor;
            RedrawEyeshot();
        }

        /// <summary>
        /// Form version of the path walk. It uses the form's limits and the displayed head's axes,
        /// and first fills the static vecrots cache for the form's points from the same head
        /// definition. Active points chosen with Advance Next are not read here.
        /// </summary>
        private void Recalc()
        {
            // CalcWeight and InterpolateSingularity below read this cache by HeadPos index.
            CalcVecRots(HeadPos, mac.GetHeadDefinition());
            double startmaj, startmin;
            // Start pair: lowest-weight valid combination at point 0, with its turn shifts inside
            // the form's major limits.
            this.CalcBestStart(0, out startmaj, out startmin);
            Vectors.Clear();
            double currentmaj = startmaj;
            double currentmin = startmin;
            // As in Calculate, singskip advances once per point, so it equals the point's index.
            int singskip = 0;
            foreach (HeadAdjustPos hp in HeadPos)
            {
                AB5XVEC vec = new AB5XVEC();
                Vectors.Add(vec);
                double[] VecRot;
                Vector3d majadjaxis = new Vector3d(head.MajorAxis.X, head.MajorAxis.Y, head.MajorAxis.Z);
                Vector3d minadjaxis = new Vector3d(head.MinorAxis.X, head.MinorAxis.Y, head.MinorAxis.Z);
                Vector3d CutDir = new Vector3d(hp.CutDir);
                CutDir.Normalize();
                CutDir.x = Math.Round(CutDir.x, 4);
                CutDir.y = Math.Round(CutDir.y, 4);
                CutDir.z = Math.Round(CutDir.z, 4);
                CutDir.Normalize();

                vec.Singularity = (majadjaxis.Angle(-CutDir) < 1E-6);
                vec.Pos = new Point3d(hp.Position);
                if (BevelToolSolver2.CalcVectorRotation(majadjaxis, minadjaxis, CutDir, out VecRot))
                {
                    if (vec.Singularity)
                    {
                        singskip++;
                        continue;
                    }
                    vec.SelectRot(VecRot, majminlimit * Calc.Deg2Rad, majmaxlimit * Calc.Deg2Rad, minminlimit * Calc.Deg2Rad, minmaxlimit * Calc.Deg2Rad, currentmaj, currentmin, HeadPos[singskip], interpolate, false);
                    // A needed rewind is moved to the previous point, which restarts from
                    // CalcBestStart there rather than from the same-minor search Calculate uses.
                    if (vec.Rewind)
                    {
                        vec.Rewind = false;
                        Vectors[singskip - 1].Rewind = true;
                        double bestma, bestmi;
                        CalcBestStart(singskip - 1, out bestma, out bestmi);
                        Vectors[singskip - 1].RewindMajor = bestma;
                        Vectors[singskip - 1].RewindMinor = bestmi;
                        currentmaj = bestma;
                        currentmin = bestmi;
                        vec.SelectRot(VecRot, majminlimit * Calc.Deg2Rad, majmaxlimit * Calc.Deg2Rad, minminlimit * Calc.Deg2Rad, minmaxlimit * Calc.Deg2Rad, currentmaj, currentmin, HeadPos[singskip], interpolate, false);
                    }
                    // Forced rewinds, toggled by button4, restart from the best start for the rest
                    // of the path.
                    if (HeadPos[singskip].ForceRewind)
                    {
                        vec.Rewind = true;
                        double bestma, bestmi;
                        CalcBestStart(singskip, out bestma, out bestmi);
                        Vectors[singskip].RewindMajor = bestma;
                        Vectors[singskip].RewindMinor = bestmi;
                        currentmaj = bestma;
                        currentmin = bestmi;
                    }
                    else
                    {
                        currentmaj = vec.Major;
                        currentmin = vec.Minor;
                    }
                }
                else
                {
                    vec.Valid = false;
                }
                singskip++;
            }
            // Labels are rebuilt from the new Rewind flags and the Active flags.
            InterpolateSingularity();
            ClearLabels();
            AddLabels();
            BevAPI.Invalidate();
        }

        /// <summary>
        /// Adds an image label at each rewinding point (yellow glyph, red when forced by the user)
        /// and at each Active point (arrow glyph), recording them for ClearLabels.
        /// </summary>
        private void AddLabels()
        {
            for (int i = 0; i < Vectors.Count; i++)
            {
                if (Vectors[i].Rewind)
                {
                    Bitmap bmp = DALVEREX.DORROTRA.Glyphs.reload11yellow;
                    if (HeadPos[i].ForceRewind) bmp = DALVEREX.DORROTRA.Glyphs.reload11red;
                    ImageOnly lbl = new ImageOnly(Point3D.Origin, bmp);
                    lbl.Alignment = ContentAlignment.MiddleCenter;
                    lbl.Selectable = false;
                    lbl.Visible = true;
                    lbl.AnchorPoint = new Point3D(HeadPos[i].Position.x, HeadPos[i].Position.y, HeadPos[i].Position.z);
                    BevAPI.Viewport.ActiveViewport.Labels.Add(lbl);
                    Labels.Add(lbl);
                }
                if (HeadPos[i].Active)
                {
                    ImageOnly lbl = new ImageOnly(Point3D.Origin, DALVEREX.DORROTRA.Glyphs._16_arrow_right);
                    lbl.Alignment = ContentAlignment.MiddleCenter;
                    lbl.Selectable = false;
                    lbl.Visible = true;
                    lbl.AnchorPoint = new Point3D(HeadPos[i].Position.x, HeadPos[i].Position.y, HeadPos[i].Position.z);
                    BevAPI.Viewport.ActiveViewport.Labels.Add(lbl);
                    Labels.Add(lbl);
                }
            }
        }

        private void ClearLabels()
        {
            foreach (devDept.Eyeshot.Control.Labels.Label lbl in Labels)
            {
                BevAPI.Viewport.ActiveViewport.Labels.Remove(lbl);
            }
            Labels.Clear();
        }

        /// <summary>
        /// Same blending as the static version, over the form's Vectors and HeadPos and the cache
        /// Recalc filled.
        /// </summary>
        private void InterpolateSingularity()
        {
            for (int i = 0; i < Vectors.Count; i++)
            {
                if (Vectors[i].Singularity)
                {
                    //reolve angle
                    double distprev, angprev;
                    bool preveq = FindPrev(i, out distprev, out angprev);
                    double distnext, angnext;
                    bool nexteq = FindNext(i, out distnext, out angnext);
                    if (preveq && nexteq)
                    {
                        double chodist = Calc.Map(distprev, 0, distprev + distnext, 0, 1.0);
                        Vectors[i].Major = Calc.Interpolate(angprev, angnext, chodist);
                    }
                    else if (preveq)
                    {
                        Vectors[i].Major = angprev;
                    }
                    else if (nexteq)
                    {
                        Vectors[i].Major = angnext;
                    }
                    double[] VecRot = vecrots[i];
                    if (VecRot.Length != 0)
                    {
                        Vectors[i].Minor = VecRot[1];
                    }
                }
            }
        }

        /// <summary>
        /// Instance counterpart of the static FindNext over the form's lists.
        /// </summary>
        private bool FindNext(int i, out double dist, out double ang)
        {
            dist = 0;
            ang = 0;
            for (int j = i + 1; j < Vectors.Count; j++)
            {
                dist += HeadPos[j - 1].Position.Distance(HeadPos[j].Position);
                if (!Vectors[j].Singularity)
                {
                    ang = Vectors[j].Major;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Instance counterpart of the static FindPrev over the form's lists.
        /// </summary>
        private bool FindPrev(int i, out double dist, out double ang)
        {
            dist = 0;
            ang = 0;
            for (int j = i - 1; j >= 0; j--)
            {
                dist += HeadPos[j + 1].Position.Distance(HeadPos[j].Position);
                if (!Vectors[j].Singularity)
                {
                    ang = Vectors[j].Major;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Form version using the form's limits. Unlike the static one, the base major of each
        /// combination replaces the best on any improvement, only the turn shifts must beat it by
        /// more than 0.1, and shifts are tried whatever the head's MajorInfinite setting.
        /// </summary>
        private void CalcBestStart(int idx, out double bestma, out double bestmi)
        {
            bestma = 0;
            bestmi = 0;
            AB5XVEC vec = new AB5XVEC();
            List<AB5XVEC> valid = this.GetValidVectors(vec, HeadPos[idx]);
            double bestv = double.MaxValue;
            foreach (AB5XVEC posvec in valid)
            {
                double cmaj = posvec.Major;
                double cmaj2 = posvec.Major;
                double w = this.CalcWeight(idx, posvec.Major, posvec.Minor);
                if (w < bestv)
                    {
                        bestv = w;
                        bestma = posvec.Major;
                        bestmi = posvec.Minor;
                    }
                while (true) 
                {
                    cmaj -= Calc.PIx2;
                    if (cmaj < majminlimit * Calc.Deg2Rad)
                        break;
                    w = this.CalcWeight(idx, cmaj, posvec.Minor);
                    if (w < bestv - 0.1)
                    {
                        bestv = w;
                        bestma = cmaj;
                        bestmi = posvec.Minor;
                    }
                }
                while (true)
                {
                    cmaj2 += Calc.PIx2;
                    if (cmaj2 > majmaxlimit * Calc.Deg2Rad)
                        break;
                    w = this.CalcWeight(idx, cmaj2, posvec.Minor);
                    if (w < bestv - 0.1)
                    {
                        bestv = w;
                        bestma = cmaj2;
                        bestmi = posvec.Minor;
                    }
                }
            }
        }

        /// <summary>
        /// Form version: sums SelectRot weights over the rest of the path with the form's limits
        /// and the current interpolate setting, with no rewind penalty; singular and unsolved
        /// points are skipped.
        /// </summary>
        private double CalcWeight(int idx, double startmaj, double startmin)
        {
            double currentmaj = startmaj;
            double currentmin = startmin;
            double weight = 0;
            for (int i = idx; i < HeadPos.Count; i++)
            {
                HeadAdjustPos hp = HeadPos[i];
                AB5XVEC vec = new AB5XVEC();
                double[] VecRot = vecrots[i];
                Vector3d majadjaxis = new Vector3d(head.MajorAxis.X, head.MajorAxis.Y, head.MajorAxis.Z);
                Vector3d CutDir = new Vector3d(hp.CutDir);
                CutDir.Normalize();
                vec.Singularity = (majadjaxis.Angle(-CutDir) < 1E-6);
                vec.Pos = new Point3d(hp.Position);

                if (VecRot.Length != 0)
                {
                    if (!vec.Singularity)
                    {
                        vec.SelectRot(VecRot, majminlimit * Calc.Deg2Rad, majmaxlimit * Calc.Deg2Rad, minminlimit * Calc.Deg2Rad, minmaxlimit * Calc.Deg2Rad, currentmaj, currentmin, HeadPos[i], interpolate, false);
                        currentmaj = vec.Major;
                        currentmin = vec.Minor;
                        weight += vec.Weight;
                    }
                }
                else
                {
                    vec.Valid = false;
                }
            }
            return weight;
        }

        /// <summary>
        /// Same as the static version but with the displayed head's axes and the form's limits.
        /// </summary>
        private List<AB5XVEC> GetValidVectors(AB5XVEC from, HeadAdjustPos pt)
        {
            double[] VecRot;
            Vector3d majadjaxis = new Vector3d(head.MajorAxis.X, head.MajorAxis.Y, head.MajorAxis.Z);
            Vector3d minadjaxis = new Vector3d(head.MinorAxis.X, head.MinorAxis.Y, head.MinorAxis.Z);
            Vector3d CutDir = new Vector3d(pt.CutDir);
            CutDir.Normalize();
            CutDir.x = Math.Round(CutDir.x, 4);
            CutDir.y = Math.Round(CutDir.y, 4);
            CutDir.z = Math.Round(CutDir.z, 4);
            CutDir.Normalize();
            List<AB5XVEC> valid = new List<AB5XVEC>();
            if(BevelToolSolver2.CalcVectorRotation(majadjaxis, minadjaxis, CutDir, out VecRot))
            {
                AB5XVEC vec = new AB5XVEC();
                vec.SelectRot(VecRot, majminlimit * Calc.Deg2Rad, majmaxlimit * Calc.Deg2Rad, minminlimit * Calc.Deg2Rad, minmaxlimit * Calc.Deg2Rad, from.Major, from.Minor, pt, interpolate, false);
                for (int i = 0; i < vec.ValidCombinations.Count; i++)
                {
                    Tripple<double, double, double> comb = vec.ValidCombinations[i];
                    AB5XVEC v = new AB5XVEC();
                    v.Pos = pt.Position;
                    v.Major = comb.First;
                    v.Minor = comb.Second;
                    v.Weight = comb.Third;
                    valid.Add(v);
                }
            }
            return valid;
        }

        /// <summary>
        /// Rotation in degrees for the head construction: Head0 gives 0, Head180 and Head270 their
        /// angles, and every other value falls to the default of 90.
        /// </summary>
        public double ConstructionRotation
        {
            get
            {
                switch (headconstruction)
                {
                    case HeadConstruction.Head0:
                        return 0.0;
                    default:
                        return 90.0;
                    case HeadConstruction.Head180:
                        return 180;
                    case HeadConstruction.Head270:
                        return 270;
                }
            }
        }

        /// <summary>
        /// Builds the displayed head from the current machine and takes its primary limits as the
        /// form's major limits, in the degree units RedrawEyeshot compares against.
        /// </summary>
        private void CreateHead()
        {
            Material2 hmat;
            Machine2 hmac;
            CamAPI.GetMatMacOrDefault(out hmat, out hmac);
            head = new HeadUni(BevAPI.Viewport, hmac, false, hmac.GetHeadDefinition());
            majminlimit = hmac.HeadPrimaryMin;
            majmaxlimit = hmac.HeadPrimaryMax;
        }

        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A negative index means nothing is selected and is ignored.
            if (listBox1.SelectedIndex < 0) return;
            curidx = listBox1.SelectedIndex;
            Position(curidx);
        }

        /// <summary>
        /// Refreshes the readouts and moves the head model to (dx, dy, dz, rmaj, rmin). Angle
        /// readouts turn red outside the form's limits; tilt, the angle between the cut direction
        /// and -Z, turns red above the machine's maximum. Delta readouts show the move from the
        /// previous point, measured from its rewind pair when it rewinds; a previous major 1.2 and
        /// current 1.5 show 0.3. Tilt, delta and standoff use curidx, so during Animate they
        /// describe the segment's start.
        /// </summary>
        private void RedrawEyeshot()
        {
            uniLabel1.Value = rmaj;
            uniLabel2.Value = rmin;
            if (rmaj * Calc.Rad2Deg > majmaxlimit || rmaj * Calc.Rad2Deg < majminlimit)
            {
                uniLabel1.ForeColor = Color.Red;
            }
            else
            {
                uniLabel1.ForeColor = Color.Green;
            }
            if (rmin * Calc.Rad2Deg > minmaxlimit || rmin * Calc.Rad2Deg < minminlimit)
            {
                uniLabel2.ForeColor = Color.Red;
            }
            else
            {
                uniLabel2.ForeColor = Color.Green;
            }

            uniLabel3.Value = HeadPos[curidx].CutDir.Angle(-Vector3d.ZAxis);

            if (uniLabel3.Value > mac.HeadMaxTilt * Calc.Deg2Rad)
            {
                uniLabel3.ForeColor = Color.Red;
            }
            else
            {
                uniLabel3.ForeColor = Color.Green;
            }

            uniLabel1.Refresh();
            uniLabel2.Refresh();
            uniLabel3.Refresh();
            if (Vectors[curidx].Singularity)
            {
                label1.Text = CultureMatching.FormDialogs.HeadAdjustForm.Singularity;
            }
            else
            {
                label1.Text = CultureMatching.FormDialogs.HeadAdjustForm.Normal;
            }
            label1.Refresh();
            double ma = 0, mi = 0;
            if (curidx == 0)
            {
                ma = rmaj;
                mi = rmin;
            }
            else
            {
                if (Vectors[curidx - 1].Rewind)
                {
                    ma = Vectors[curidx].Major - Vectors[curidx - 1].RewindMajor;
                    mi = Vectors[curidx].Minor - Vectors[curidx - 1].RewindMinor;
                }
                else
                {
                    ma = Vectors[curidx].Major - Vectors[curidx - 1].Major;
                    mi = Vectors[curidx].Minor - Vectors[curidx - 1].Minor;
                }

            }
            MajRot.Value = ma;
            MinRot.Value = mi;
            MajRot.Refresh();
            MinRot.Refresh();
            Standoff.Value = HeadPos[curidx].Standoff;
            Standoff.Refresh();
            // The head model takes degrees, so the radian angles are converted here.
            head.TransformEyeshotModel(dx, dy, dz, rmaj * Calc.Rad2Deg, rmin * Calc.Rad2Deg, 0.0, 0.0, 0.0, null);
            head.UpdateConstraints();
            BevAPI.Viewport.Refresh();
        }

        /// <summary>
        /// Undoes the scene changes made in Load and CreatePaths: extents override, labels, head
        /// model, drawn path entities and hidden toolpaths.
        /// </summary>
        private void HeadAdjustForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            BevAPI.Viewport.BoundingBox.OverrideSceneExtents = false;
            ClearLabels();
            head.RemoveHead(BevAPI.Viewport);
            foreach (Entity ent in toremove)
            {
                BevAPI.Viewport.Remove(ent);
            }
            BevAPI.MainForm.VisibleToolpaths = true;
            BevAPI.UpdateVisibility();
        }

        /// <summary>
        /// Toggles a user-forced rewind at the current point and recomputes the whole walk.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            if (curidx < 0) return;
            HeadPos[curidx].ForceRewind = !HeadPos[curidx].ForceRewind;
            Recalc();
            Position(curidx);
        }

        /// <summary>
        /// Advance Next: a second click on an Active point clears it. Otherwise the point is marked
        /// Active with the other solver solution: if the shown pair matches the first solution the
        /// second is stored, else the first, both normalized. Recalc does not read these angles;
        /// the arrow label shows the flag and OK saves it with the point.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            if (curidx < 0) return;
            if (HeadPos[curidx].Active)
            {
                HeadPos[curidx].Active = false;
                Recalc();
                Position(curidx);
                return;
            }
            HeadAdjustPos hp = HeadPos[curidx];
            double[] VecRot;
            Vector3d majadjaxis = new Vector3d(head.MajorAxis.X, head.MajorAxis.Y, head.MajorAxis.Z);
            Vector3d minadjaxis = new Vector3d(head.MinorAxis.X, head.MinorAxis.Y, head.MinorAxis.Z);
            Vector3d CutDir = new Vector3d(hp.CutDir);
            CutDir.Normalize();
            CutDir.x = Math.Round(CutDir.x, 4);
            CutDir.y = Math.Round(CutDir.y, 4);
            CutDir.z = Math.Round(CutDir.z, 4);
            CutDir.Normalize();
            if (BevelToolSolver2.CalcVectorRotation(majadjaxis, minadjaxis, CutDir, out VecRot))
            {
                double vmajorAcc = Calc.NormalizeAngle(Vectors[curidx].Major);
                double vminorAcc = Calc.NormalizeAngle(Vectors[curidx].Minor);
                double vecrot0Acc = Calc.NormalizeAngle(VecRot[0]);
                double vecrot1Acc = Calc.NormalizeAngle(VecRot[1]);
                double vecrot2Acc = Calc.NormalizeAngle(VecRot[2]);
                double vecrot3Acc = Calc.NormalizeAngle(VecRot[3]);
                if (Calc.AngleEquals(vmajorAcc, vecrot0Acc, 1E-6) && Calc.AngleEquals(vminorAcc, vecrot1Acc, 1E-6))
                {
                    HeadPos[curidx].Major = vecrot2Acc;
                    HeadPos[curidx].Minor = vecrot3Acc;
                    HeadPos[curidx].Active = true;
                }
                else
                {
                    HeadPos[curidx].Major = vecrot0Acc;
                    HeadPos[curidx].Minor = vecrot1Acc;
                    HeadPos[curidx].Active = true;
                }
                Recalc();
                Position(curidx);
            }
        }

        /// <summary>
        /// Clear: drops every Active and ForceRewind flag; standoffs and main points are kept.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            foreach (HeadAdjustPos p in HeadPos)
            {
                p.Active = false;
                p.ForceRewind = false;
            }
            Recalc();
            Position(curidx);
        }

        /// <summary>
        /// Animates from the current point to the end one segment at a time; from the last point or
        /// a negative index it starts over at 0. DoEvents lets the viewport repaint between
        /// segments, and holding Ctrl stops after the current one.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            if (curidx < 0 || curidx >= HeadPos.Count - 1)
            {
                curidx = 0;
            }
            for (int i = curidx; i < HeadPos.Count - 1; i++)
            {
                Animate(i, i + 1);
                Application.DoEvents();
                if (CoreAPI.IsControlDown())
                {
                    break;
                }

            }
            // Syncs the list box with curidx, which Animate advanced to the last point reached.
            listBox1.SelectedIndex = curidx;
            Position(curidx);
        }

        /// <summary>
        /// Moves the head from point idx1 to idx2 in 30 steps. If idx1 rewinds, the head first
        /// turns in place to its rewind pair with cutting off, then moves to idx2 from that pair
        /// with cutting on. curidx ends at idx2.
        /// </summary>
        private void Animate(int idx1, int idx2)
        {
            AB5XVEC v1 = Vectors[idx1];
            AB5XVEC v2 = Vectors[idx2];
            Vector3d c1 = new Vector3d(HeadPos[idx1].CutDir);
            c1.Length = HeadPos[idx1].Standoff + HeadPos[idx1].TmpStandoff;
            Vector3d c2 = new Vector3d(HeadPos[idx2].CutDir);
            c2.Length = HeadPos[idx2].Standoff + HeadPos[idx2].TmpStandoff;

            if (v1.Rewind)
            {
                head.CuttingOn = false;
                Animate(v1.Pos - c1, v1.Pos - c1, v1.Major, v1.Minor, v1.RewindMajor, v1.RewindMinor, 30);
                head.CuttingOn = true;
                Animate(v1.Pos - c1, v2.Pos - c2, v1.RewindMajor, v1.RewindMinor, v2.Major, v2.Minor, 30);
            }
            else
            {
                Animate(v1.Pos - c1, v2.Pos - c2, v1.Major, v1.Minor, v2.Major, v2.Minor, 30);
            }
            curidx = idx2;
            Position(curidx);
        }

        /// <summary>
        /// Linear motion over steps + 1 frames, i running from 0 to steps inclusive, so both end
        /// poses are drawn. Example: a major change of 0.6 over 30 steps advances 0.02 rad per
        /// frame.
        /// </summary>
        private void Animate(Point3d p1, Point3d p2, double v1ma, double v1mi, double v2ma, double v2mi, int steps)
        {
            double dmaj = v2ma - v1ma;
            double dmin = v2mi - v1mi;
            double physteps = dmaj / steps;
            double phystepi = dmin / steps;
            for (int i = 0; i <= steps; i++)
            {
                double percentage = (double)i / (double)steps;
                Point3d np = p1.Interpolate(p2, percentage);
                dx = np.x;
                dy = np.y;
                dz = np.z;
                rmaj = v1ma + i * physteps;
                rmin = v1mi + i * phystepi;
                RedrawEyeshot();
            }
        }

        /// <summary>
        /// OK: gives the toolpath this form's point list with its flags, angles and standoffs;
        /// TransferHeadPosData reads it back when the form opens again for the same toolpath.
        /// </summary>
        private void button5_Click(object sender, EventArgs e)
        {
            sp.HeadPos = HeadPos;
            Close();
        }

        /// <summary>
        /// Cancel closes without storing; FormClosed still undoes the scene changes.
        /// </summary>
        private void button6_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Marks the edited point as main so InterpolateStandoff anchors on it, then redraws the
        /// paths, which recomputes in-between standoffs and TmpStandoff, before repositioning the
        /// head.
        /// </summary>
        private void Standoff_Validated(object sender, EventArgs e)
        {
            HeadPos[curidx].Standoff = Standoff.Value;
            HeadPos[curidx].MainPos = true;
            CreatePaths();
            BevAPI.Invalidate();
            Position(curidx);
        }
    }
}
