/*
 * Builds a text cutting program from a selected polyline and puts it on the clipboard. It also
 * holds empirical models and brute-force fitting routines that work on measured test-cut tables.
 * The models map feed, thickness and a hardness value to lag, top width (CalcVOCFactor) and bottom
 * width (CalcBotWidth). GenerateTestCut sends each SplitLine sample through CalcTool, which
 * combines these models into a vector and has CalcIHEADRotation solve it into two head angles. The
 * static constructor fills the tables once. CollectByMaterialAndThickness regroups them for the
 * fitting and plotting helpers, which scan a parameter range for the smallest squared error and
 * draw measured and modeled curves in the CAD view.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Execute runs only GenerateTestCut. The other members are helpers that share the static
    /// tables and the two exponent constants.
    /// </summary>
    public class CommandCuttingLAB : IUserCommand
    {
        /// <summary>
        /// 80 entries, in ten blocks of 8 for thicknesses 5, 10, …, 50. Each block lists feeds in
        /// descending order. It is the one table that is public.
        /// </summary>
        public static List<TestCutData> AluData;
        /// <summary>
        /// 80 entries with the same layout as AluData: ten thickness blocks of 8, feeds descending
        /// within each block.
        /// </summary>
        private static List<TestCutData> StainlessData;
        /// <summary>
        /// 20 entries, in blocks of 4 for thicknesses 5, 15, 25, 35 and 45, feeds descending within
        /// each block.
        /// </summary>
        private static List<TestCutData> BrassData;
        /// <summary>
        /// Ten values. GetErr and Plot2 pair them with x = 5, 10, …, 50, the value at index i going
        /// to x = (i + 1) * 5.
        /// </summary>
        private static List<double> TACBaseAlu;
        private static List<double> TACBaseStainless;
        private static List<double> TACBaseBrass;
        public const double hardnessAlu = 255;
        public const double hardnessStainless = 969;
        public const double hardnessBrass = 412;
        /// <summary>
        /// The feed exponent in CalcBotWidth and the fixed exponent in FindBestBase.
        /// FindBestExponent searches the range -0.32 to -0.30, which contains this value.
        /// </summary>
        private const double TACExp = -0.3162;
        /// <summary>
        /// The thickness exponent in CalcBotWidth, and the exponent FindBestExp2 uses when it fits
        /// the TACBase lists.
        /// </summary>
        private const double TACBaseExp = -0.2195;

        /// <summary>
        /// Tries every integer hardness from 1 to 1999 through PlotLAG with drawing off, so each of
        /// the 1999 calls regroups all the tables. The strict comparison keeps the first h that
        /// reaches the lowest mean squared lag error. If mat matches no group, PlotLAG returns NaN;
        /// no comparison then succeeds and 0 is returned.
        /// </summary>
        private double FindBestHardness(string mat)
        {
            double besterr = double.MaxValue;
            double hard = 0;
            for (double h = 1; h < 2000; h++)
            {
                double err = PlotLAG(mat, h, false);
                if (err < besterr)
                {
                    besterr = err;
                    hard = h;
                }
            }
            return hard;
        }

        /// <summary>
        /// The command's only action. The selection, computation and clipboard output all happen
        /// inside GenerateTestCut.
        /// </summary>
        public void Execute()
        {
            GenerateTestCut();
        }

        /// <summary>
        /// Name and id always come from Strings, and shortkey is always replaced, so any incoming
        /// shortcut is discarded. The extra custom entry is registered only when CoreAPI.InIDE is
        /// true.
        /// </summary>
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = Strings.Keyboard_LAB;
            unique_id = Strings.CommandCuttingLAB_GetCommandInfo_CommandCuttingLAB;
            if (CoreAPI.InIDE)
            {
                CommandCustom.Add(Strings.CommandCuttingLAB_GetCommandInfo_Generate_Test_Cut, false);
            }
            shortkey = new ShortCutEx(Strings.CommandCuttingLAB_GetCommandInfo_ALT___UIucm__U___);
        }

        /// <summary>
        /// Power law 1.55 * feed^-0.065, which falls slowly as feed rises. For example, feed 100
        /// gives 1.55 * 0.741 ≈ 1.149. Feed 0 gives positive infinity, because Math.Pow of zero
        /// with a negative exponent is infinite.
        /// </summary>
        public double CalcVOCFactor(double feed)
        {
            return 1.55 * Math.Pow(feed, -0.065);
        }

        /// <summary>
        /// Lag is linear in hardness and feed and quadratic in thickness. For example, hard 260,
        /// thick 10 and feed 100 give 2.6e-5 * 100 * 100 = 0.26. CalcHardness and CalcFeed solve
        /// this same formula for their own unknown.
        /// </summary>
        public double CalcLAG(double feed, double thick, double hard)
        {
            return hard * 1e-7 * thick * thick * feed;
        }

        /// <summary>
        /// Inverse of CalcLAG for hardness. With the CalcLAG example, 0.26 / (1e-7 * 100 * 100) =
        /// 260. A zero feed or thickness makes the denominator 0, giving infinity or NaN.
        /// </summary>
        public double CalcHardness(double feed, double thick, double lag)
        {
            return lag / (1e-7 * thick * thick * feed);
        }

        /// <summary>
        /// Inverse of CalcLAG for feed. For example, 0.26 / (260 * 1e-7 * 10 * 10) = 0.26 / 0.0026
        /// = 100.
        /// </summary>
        public double CalcFeed(double lag, double thick, double hard)
        {
            return lag / (hard * 1e-7 * thick * thick);
        }

        /// <summary>
        /// A hardness-dependent coefficient times thick^TACBaseExp times feed^TACExp. The
        /// coefficient is 8.63 at hardness 260 and becomes negative above about 2571. For example,
        /// hard 260, thick 10 and feed 100 give 8.6298 * 0.6033 * 0.2331 ≈ 1.214.
        /// </summary>
        public double CalcBotWidth(double feed, double thick, double hard)
        {
            return (-0.00373462 * hard + 9.60079) * Math.Pow(thick, TACBaseExp) * Math.Pow(feed, TACExp);
        }

        /// <summary>
        /// Scans feed from 1 to just under 3000 in steps of 0.1, about 30,000 evaluations, and
        /// returns the feed whose bottom width is closest to 1. Because beste starts at MaxValue,
        /// the first sample always wins the first comparison. Ties keep the earlier feed. The
        /// repeated += 0.1 builds up floating-point drift, so later samples are not exact tenths.
        /// </summary>
        public double CalcTACZero(double thick, double hard)
        {
            double beste = double.MaxValue;
            double bestv = 1;
            for (double f = 1; f < 3000; f += .1)
            {
                double err = Math.Abs(1 - CalcBotWidth(f, thick, hard));
                if (err < beste)
                {
                    beste = err;
                    bestv = f;
                }
            }
            return bestv;
        }

        /// <summary>
        /// All three models are evaluated at one operating point. The results are a lag angle and a
        /// taper angle in radians (Math.Atan), plus the top width as kerffac. For example, feed
        /// 100, thick 10 and hard 260 give lag 0.26, so lagv = atan(0.026) ≈ 0.026. The same point
        /// gives topw 1.149 and botw 1.214, so tacv = atan(-0.0325 / 10) ≈ -0.0032. The taper is
        /// negative whenever the bottom is wider than the top.
        /// </summary>
        public void BosseData(double feed, double thick, double hard, out double lagv, out double tacv, out double kerffac)
        {
            double topw = CalcVOCFactor(feed);
            double botw = CalcBotWidth(feed, thick, hard);
            double lag = CalcLAG(feed, thick, hard);
            lagv = Math.Atan(lag / thick);
            tacv = Math.Atan((topw - botw) * .5 / thick);
            kerffac = topw;
        }

        /// <summary>
        /// Asks for an entity and returns silently if input is not OK or the entity is not an
        /// EntityPoly. If any segment is too short, the exception from SplitLine propagates before
        /// the message box or clipboard are touched. Otherwise it writes a fixed header, one line
        /// per sample point and a fixed trailer, then shows the text and copies it.
        /// </summary>
        public void GenerateTestCut()
        {
            LinkListNode<Entity> entn;
            var sel = CoreAPI.SelectEntity(out entn, Strings.CommandCuttingLAB_GenerateTestCut_Select_entity, null);
            if (sel != InputResult.OK)
                return;
            var ent = entn.Data;
            var poly = ent as EntityPoly;
            if (poly == null) return;
            // Every element of the converted polyline is read as an Arc2d but replaced by the
            // straight Line2d between its start and end points. Any curvature is therefore
            // dropped, and samples lie on the chord.
            Poly2d outer = poly.ToPoly();
            // Each tuple holds a sample point, the value SplitLine ramps between 68.21 and 130,
            // and the segment angle.
            List<Tuple<Point2d /*center*/, double /*thick*/, double /*ang*/>> cuts = new List<Tuple<Point2d, double, double>>();
            foreach (Arc2d a in outer)
            {
                cuts.AddRange(SplitLine(new Line2d(a.Start, a.End)));
            }
            var test = new StringBuilder();

            // The header is appended in a fixed order, each line taken as-is from a Strings
            // member. Only the start-position line further down carries computed values.
            test.AppendLine(Strings.CommandCuttingLAB_GenerateTestCut_IDENTIFICATION__LAG_80_TAC_PROGRAM_);
            test.AppendLine(Strings.CommandCuttingLAB_GenerateTestCut_Name_____LAG_80_TAC_throughcut_s_);
            test.AppendLine(Strings.CommandCuttingLAB_GenerateTestCut_Number___1);
            test.AppendLine(Strings.CommandCuttingLAB_GenerateTestCut_Version__1304w);
            test.AppendLine(Strings.CommandCuttingLAB_GenerateTestCut_Revision_0);
            test.AppendLine(Strings.CommandCuttingLAB_GenerateTestCut_Created__5_11_2016_11_55);
            test.AppendLine(Strings.CommandCuttingLAB_GenerateTestCut_Author___Sam_Sample);
            test.AppendLine(Strings.CommandCuttingLAB_GenerateTestCut_Machine__Max800);
            test.AppendLine(Strings.CommandCuttingLAB_GenerateTestCut_References_Links_Tools_LAG_xlb);
            test.AppendLine(Strings.CommandCuttingLAB_GenerateTestCut_Comments_);
            test.AppendLine(Strings.CommandCuttingLAB_GenerateTestCut_INITIALISATION__Initialisation_);
            test.AppendLine(Strings.CommandCuttingLAB_GenerateTestCut_ENDINITIALISATION__End_of_initialisation);
            test.AppendLine(Strings.CommandCuttingLAB_GenerateTestCut______Tools__LAG_xlb__P__prcnt__P__open__L____LAG_xlb____P__get__LT____LAG_xlb____primary__LT__P__get__Vm____LAG_xlb____primary__Vm__P__get__TT____LAG_xlb____primary__TT__P__get__Ve____LAG_xlb____primary__Ve__P__prcnt__L____P__close__L___);
            test.AppendLine(Strings.CommandCuttingLAB_GenerateTestCut______BaseIO__P__open__L____BaseIO_xlb____P__get__p1___BaseIO_xlb____primary__p1__P__get__pg___BaseIO_xlb____primary__pg__P__get__a3___BaseIO_xlb____primary__a3__P__prcnt__L____P__close__L___);

            // The polyline's start point, formatted with RTOS3, fills the two placeholders of this
            // line.
            test.AppendLine(string.Format(Strings.CommandCuttingLAB_GenerateTestCut_X_0_1F__Y_0_1F_O10_00__Z250_U0_0_W100_0_E0_0_A0_0_B0_0_C0_2F15_7_F6337, RTOS3(outer.Start.X), RTOS3(outer.Start.Y)));

            test.AppendLine(Strings.CommandCuttingLAB_GenerateTestCut_M98_P__prcnt__P__open__L____tholedourpath____P__get__RG____tholedourpath____primary__RG__P__get__RL____tholedourpath____primary__RL__P__close__L______F6337__P__prcnt__L____M98_P3_N__P__open__L____tholedourpath____L___N__P__get__O____tholedourpath____primary__O__L___Q__P__get__MK____tholedourpath____primary__MK__L___R__P__get__SD____tholedourpath____primary__SD__L_____C0_Q4__F6337_N);
            test.AppendLine(Strings.CommandCuttingLAB_GenerateTestCut_Revision_0);
            test.AppendLine(Strings.CommandCuttingLAB_GenerateTestCut_Created__5_11_2016_11_55);
            test.AppendLine(Strings.CommandCuttingLAB_GenerateTestCut_SAVESTARTPOS);
            test.AppendLine(Strings.CommandCuttingLAB_GenerateTestCut_XSTARTPOS30_00__YSTARTPOS_0_00);
            test.AppendLine(Strings.CommandCuttingLAB_GenerateTestCut_u_____);
            test.AppendLine(Strings.CommandCuttingLAB_GenerateTestCut_M3);
            test.AppendLine(Strings.CommandCuttingLAB_GenerateTestCut_G11);


            // Emits one program line per sample, in polyline segment order and, within a segment,
            // in SplitLine's order.
            foreach (var c in cuts)
            {
                double fpipev, tpipev;
                // The arguments are hardness 260, feed = Item2 (SplitLine's 68.21–130 ramp),
                // thickness 15.4 and the segment angle as the rotation about Z.
                Vector3d fpipe = CalcTool(260, c.Item2, 15.4, c.Item3, out fpipev, out tpipev);
                // CalcIHEADRotation's angles are converted to degrees only for output. CalcTool
                // and the solver keep working with the raw values.
                fpipev = Angle.ToDegrees(fpipev);
                tpipev = Angle.ToDegrees(tpipev);
                // Arguments in order: X and Y of the point, the minor then the major rotation,
                // Item2 truncated toward zero by the int cast, and the rotated vector, formatted
                // by its own formatting.
                test.AppendLine(string.Format(Strings.CommandCuttingLAB_GenerateTestCut_X_0_1F_Y_0_1FZ0__6U_D__1F_W__1F_E__1F_A__1F_B_S10_F1000_M10__u__0_2F__0_2F__0_2F__0_2F__I__d__Q1,
                    RTOS3(c.Item1.X),RTOS3(c.Item1.Y),
                    RTOS3(tpipev), RTOS3(fpipev), (int)c.Item2, fpipe));
            }

            test.AppendLine(Strings.CommandCuttingLAB_GenerateTestCut_G64G40G49_);
            test.AppendLine(Strings.CommandCuttingLAB_GenerateTestCut_G98G69);
            test.AppendLine(Strings.CommandCuttingLAB_GenerateTestCut_u_____);
            test.AppendLine(Strings.CommandCuttingLAB_GenerateTestCut_u_tholedourabort_tholedourpath_tholedoudist_3_00__Macro_AddOS_);
            test.AppendLine(Strings.CommandCuttingLAB_GenerateTestCut_G64G40G49_);
            test.AppendLine(Strings.CommandCuttingLAB_GenerateTestCut_M98_P__E_O__N__prcnt__P__open__L____tholedourpath____L_____P__get__O____tholedourpath____primary__O__L______L___L_Q__E_N___P__get__MK____tholedourpath____primary__MK__L_____L_____L_Q__E_N___P__get__SD____tholedourpath____primary__SD__L___F6337_N);
            test.AppendLine(Strings.CommandCuttingLAB_GenerateTestCut_u_u_u___);
            test.AppendLine(Strings.CommandCuttingLAB_GenerateTestCut_SAVEENDPOS);
            test.AppendLine(Strings.CommandCuttingLAB_GenerateTestCut_XENDPOS30_00__YENDPOS_0_00);
            test.AppendLine(Strings.CommandCuttingLAB_GenerateTestCut_ENDPROGRAMM);


            // MessageBox.Show blocks until it is closed, so the clipboard is written only
            // afterwards. The clipboard gets the program text without the message prefix.
            System.Windows.Forms.MessageBox.Show(Strings.CommandCuttingLAB_GenerateTestCut_DORROTRA_Cutting_data_copied_to_clipboard__ + test.ToString());
            Clipboard.SetText(test.ToString());
        }

        /// <summary>
        /// Builds a vector from the models and turns it into two head angles. For example, hard
        /// 260, feed 68.21 and thick 15.4 give lag ≈ 0.421, topw ≈ 1.197 and botw ≈ 1.246. That
        /// yields (0.421, -0.0245, -15.4) before the rotation by planeAngle.
        /// </summary>
        private Vector3d CalcTool(double hard, double feed, double thick, double planeAngle, out double majrot, out double minrot)
        {
            // The 1.016 factor scales only this top width. BosseData uses the unscaled
            // CalcVOCFactor result.
            double topw = CalcVOCFactor(feed) * 1.016;
            double botw = CalcBotWidth(feed, thick, hard);
            // X is the lag, Y is minus half the bottom–top width difference, and Z is minus the
            // thickness. The vector is built in the segment's own frame and only then rotated into
            // place.
            Vector3d fpipe = new Vector3d(CalcLAG(feed, thick, hard), -(botw - topw) / 2, -thick);
            fpipe.RotateZ(planeAngle);
            // CalcIHEADRotation throws if the solver returns no usable result. That exception
            // leaves GenerateTestCut before anything is output.
            CalcIHEADRotation(fpipe, out majrot, out minrot);
            return fpipe;
        }

        /// <summary>
        /// Returns seven samples per segment: three near the start, then four ending at the end
        /// point. For a line of length 30, ilen = 0.1, so samples fall at parameters 0.1, 0.2 and
        /// 0.3, then 0.7, 0.8, 0.9 and 1.0. The second value comes from Calc.Map of the loop index
        /// over 0..count onto 68.21..130.
        /// </summary>
        private List<Tuple<Point2d, double, double>> SplitLine(Line2d lin)
        {
            var lst = new List<Tuple<Point2d, double, double>>();
            double minthick = 68.21;
            double maxthick = 130;
            int count = 3;
            double slidewidth = 3;
            double ang = lin.Angle;
            // The first group reaches 9 units from the start and the second group starts 9 units
            // from the end, so anything under 18.1 is rejected. For example, a segment of length
            // 18 throws.
            if (lin.Length < slidewidth * count * 2 + .1)
                throw new Exception(Strings.CommandCuttingLAB_SplitLine_Cutting_line_is_too_short_for_TAC_improvement_test_cut_);
            // Steps are expressed as fractions of the length, so each step of ilen covers 3 units
            // of distance.
            double ilen = slidewidth / lin.Length;
            for (int i = 0; i < count; i++)
            {
                double dist = (i + 1) * ilen;
                double thick = Calc.Map(i, 0, count, minthick, maxthick);
                lst.Add(new Tuple<Point2d, double, double>(lin.Eval(dist), thick, ang));
            }
            // Counts down from count to 0, so the index reaches count here but not in the first
            // loop. The last entry lies at parameter 1, the line's end point.
            for (int i = count; i >= 0; i--)
            {
                double dist = 1 - i * ilen;
                double thick = Calc.Map(i, 0, count, minthick, maxthick);
                lst.Add(new Tuple<Point2d, double, double>(lin.Eval(dist), thick, ang));
            }
            return lst;
        }

        /// <summary>
        /// Hands the fixed init vector, the X axis and the target to BevelToolSolver2. A null
        /// result, or one with fewer than two values, throws.
        /// </summary>
        private void CalcIHEADRotation(Vector3d target, out double majrot, out double minrot)
        {
            Vector3d init = new Vector3d(0, .9063078, .4226183);
            Vector3d axis = new Vector3d(1, 0, 0);
            double[] ret;
            Cam2d2.BevelToolSolver2.CalcVectorRotation(init, axis, target, out ret);
            if (ret == null || ret.Length < 2)
                throw new Exception(Strings.CommandCuttingLAB_CalcIHEADRotation_Unable_to_solve_rotation_for_cutting_head_);
            // When the first solved angle's magnitude exceeds 1.57, the second pair (indices 2 and
            // 3) is used instead of the first.
            if (Math.Abs(ret[0]) > 1.57)
            {
                majrot = ret[2];
                minrot = ret[3];
            }
            else
            {
                majrot = ret[0];
                minrot = ret[1];
            }
        }


        /// <summary>
        /// Draws only the groups whose first entry's material equals this Strings value. Each group
        /// gets a polyline of measured bottom widths and a point per entry at the modeled width.
        /// Values are scaled by 100 and each drawn group is offset 200 higher.
        /// </summary>
        private void PlotTACBotWidth()
        {
            var groups = CollectByMaterialAndThickness();
            int i = 1;
            double kfac = 100;
            double tacy = 0;
            foreach (var l in groups)
            {
                if (l[0].Material != Strings.CommandCuttingLAB_PlotTACBotWidth__Stainless_Steel__)
                    continue;

                Poly2d poly = new Poly2d();

                foreach (var teup in l)
                {
                    poly.Add(teup.Feed, teup.BotWidth * kfac + tacy);

                    // The hardness for the model is picked per entry: 1034 when the material
                    // matches the filter string, otherwise 260.
                    double hard = 260;
                    if (teup.Material == Strings.CommandCuttingLAB_PlotTACBotWidth__Stainless_Steel__)
                        hard = 1034;
                    // The model points share color index i with their measured polyline, so each
                    // group's data and model match in color.
                    CadAPI.AddPoint(new Point2d(teup.Feed, CalcBotWidth(teup.Feed, teup.Thickness, hard) * kfac + tacy), i);
                }

                CadAPI.AddPoly(poly, i);
                i++;
                // i and tacy advance only for groups that were drawn, because skipped groups leave
                // through continue earlier.
                tacy += 200;
            }
        }

        /// <summary>
        /// Draws each matching group's measured bottom widths in red and a sampled model curve in
        /// yellow. Values are scaled by 100, and drawn groups are stacked 200 apart.
        /// </summary>
        private void PlotTACBotWidth2()
        {
            var groups = CollectByMaterialAndThickness();
            double kfac = 100;
            double tacy = 0;
            foreach (var l in groups)
            {
                if (l[0].Material != Strings.CommandCuttingLAB_PlotTACBotWidth__Aluminum___)
                    continue;

                Poly2d poly = new Poly2d();

                foreach (var teup in l)
                {
                    poly.Add(teup.Feed, teup.BotWidth * kfac + tacy);
                }
                // The tables list feeds in descending order, so the first and last entries are
                // swapped into ascending order. For the 5-thickness aluminium block, 2436.91 and
                // 251.71 become min 251.71 and max 2436.91, giving a step of about 21.85.
                double minf = l[0].Feed;
                double maxf = l[l.Count - 1].Feed;
                if (minf > maxf)
                    Calc.Swap(ref minf, ref maxf);
                Poly2d poly2 = new Poly2d();
                // About 101 samples cover the feed range. Floating-point accumulation can leave
                // the last sample just past maxf, so it is dropped.
                for (double f = minf; f <= maxf; f += (maxf - minf) / 100)
                {
                    double hard = 260;
                    if (l[0].Material != Strings.CommandCuttingLAB_PlotTACBotWidth__Aluminum___)
                        hard = 1034;
                    poly2.Add(new Point2d(f, CalcBotWidth(f, l[0].Thickness, hard) * kfac + tacy));
                }
                CadAPI.AddPoly(poly, CadColor.Red);
                CadAPI.AddPoly(poly2, CadColor.Yellow);
                tacy += 200;
            }
        }

        /// <summary>
        /// Returns the mean squared difference between each measured LAG and CalcLAG at the given
        /// hardness, over all groups whose material equals matname. It also builds measured and
        /// model polylines, scaled by 25 and stacked 200 apart, but adds them to the CAD view only
        /// when doPlot is true.
        /// </summary>
        private double PlotLAG(string matname, double hard, bool doPlot)
        {
            var groups = CollectByMaterialAndThickness();
            double kfac = 25;
            double tacy = 0;
            double toterr = 0;
            int totcnt = 0;
            foreach (var l in groups)
            {
                if (l[0].Material != matname)
                    continue;

                Poly2d poly = new Poly2d();

                foreach (var teup in l)
                {
                    poly.Add(teup.Feed, teup.LAG * kfac + tacy);
                    double lag2 = CalcLAG(teup.Feed, teup.Thickness, hard);
                    double err = teup.LAG - lag2;
                    // The squared error is summed over every entry of every matching group. Larger
                    // groups therefore weigh more than smaller ones.
                    toterr += err * err;
                    totcnt++;
                }
                double minf = l[0].Feed;
                double maxf = l[l.Count - 1].Feed;
                if (minf > maxf)
                    Calc.Swap(ref minf, ref maxf);
                Poly2d poly2 = new Poly2d();
                for (double f = minf; f <= maxf; f += (maxf - minf) / 100)
                {
                    poly2.Add(new Point2d(f, CalcLAG(f, l[0].Thickness, hard) * kfac + tacy));
                }
                if (doPlot)
                {
                    CadAPI.AddPoly(poly, CadColor.Red);
                    CadAPI.AddPoly(poly2, CadColor.Yellow);
                }
                tacy += 200;
            }
            // If no group matches, totcnt is 0, and 0.0 / 0 gives NaN rather than throwing.
            return toterr / totcnt;
        }

        /// <summary>
        /// Plots BrassData only: red points for measured top width times 100, and a yellow
        /// CalcVOCFactor curve at the same feeds.
        /// </summary>
        private void PlotVOC()
        {
            var data = new List<TestCutData>();
            data.AddRange(BrassData);

            double kfac = 100;
            List<double> feedLst = new List<double>();
            foreach (var teup in data)
            {
                feedLst.Add(teup.Feed);
                CadAPI.AddPoint(new Point2d(teup.Feed, teup.TopWidth * kfac), CadColor.Red);
            }
            // The data is grouped by thickness with descending feeds, so feeds are sorted to make
            // the model polyline run left to right without doubling back.
            feedLst.Sort();
            Poly2d poly = new Poly2d();
            foreach (double f in feedLst)
            {
                poly.Add(f, CalcVOCFactor(f) * kfac);
            }
            CadAPI.AddPoly(poly, CadColor.Yellow);
        }


        /// <summary>
        /// double.Parse uses the current culture, so the expected decimal separator follows the
        /// machine's settings. A malformed value throws FormatException.
        /// </summary>
        private double ATOF(string v)
        {
            return double.Parse(v);
        }

        /// <summary>
        /// Turns tab-separated clipboard rows into formatted program lines. Each row needs an
        /// identifier plus six numbers. The result is both placed on the clipboard and returned.
        /// </summary>
        private StringBuilder GenerateCodeFromClip(string clipdata)
        {
            StringBuilder ret = new StringBuilder();
            // Splitting on both CR and LF with RemoveEmptyEntries drops the empty piece between \r
            // and \n, so Windows line endings yield no blank rows.
            var strarr = clipdata.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string s in strarr)
            {
                // RemoveEmptyEntries also drops empty cells, so a blank cell shifts later columns
                // left. A row with fewer than seven remaining fields throws
                // IndexOutOfRangeException at the first missing index.
                var ss = s.Split(new[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
                string ident = ss[0];
                double thick = ATOF(ss[1]);
                double feed = ATOF(ss[2]);
                double botw = ATOF(ss[3]);
                double vocf = ATOF(ss[4]);
                double pipe = ATOF(ss[5]);
                double haybar = ATOF(ss[6]);
                string lstr = String.Format(Strings.CommandCuttingLAB_GenerateCodeFromClip_X_0__1F_Y_0__1F_Z_0_1F_U_0__1F_V_0__1F_E_2F_SY_P_1_G1_F6337_M10_X_0_1F_Y52_17_Z_0_1F_U_0__1F_V_0__1F_E_2F_SY_P_0__G1_XYUV_M98_P0000_99, ident, RTOS(thick), RTOS(feed), RTOS(botw), RTOS(vocf), RTOS(pipe), RTOS(haybar));
                ret.AppendLine(lstr);
            }
            Clipboard.SetText(ret.ToString());
            return ret;
        }

        /// <summary>
        /// Always writes with the invariant culture, so the decimal separator is '.' whatever the
        /// machine's culture is.
        /// </summary>
        private string RTOS(double thick)
        {
            return thick.ToString(CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Formatting is delegated to Format.RealToString with 3 and true as its settings. It is
        /// used for coordinates and angles in the test-cut program.
        /// </summary>
        private string RTOS3(double thick)
        {
            return Format.RealToString(thick, 3, true);
        }

        /// <summary>
        /// For each thickness group, fits only the base with the exponent fixed at TACExp. It then
        /// plots the group in the foreground color, each group 200 above the last.
        /// </summary>
        private void FindBestBase()
        {
            var groups = CollectByMaterialAndThickness();
            double dy = 0;
            foreach (var l in groups)
            {
                double newbase;
                // A base step of 0.00001 over -6..6 means about 1.2 million candidates per group,
                // each summing over all of the group's points.
                GetMinimumSquaredErrorGivenExp(l, TACExp, .00001, out newbase);
                Plot(l, newbase, TACExp, CadColor.Foreground, dy);
                dy += 200;
            }
        }

        /// <summary>
        /// Searches exponents from -0.32 to -0.30 in steps of 0.0001, about 201 values. Each
        /// exponent is scored by the average, over groups, of that group's best-base error. Each
        /// group is then plotted with the winning exponent and its own refitted base, and the
        /// result is reported in a message box.
        /// </summary>
        private double FindBestExponent()
        {
            double minexp = -.32;
            double maxexp = -.3;
            double expstep = .0001;
            double baseStep = .01;
            double bessemat = minexp;
            double expsemat = double.MaxValue;
            bool firstcheck = true;

            var groups = CollectByMaterialAndThickness();
            List<TestCutData> all = new List<TestCutData>();
            all.AddRange(AluData);
            all.AddRange(StainlessData);
            for (double exp = minexp; exp <= maxexp; exp += expstep)
            {
                // Each call refits every group's base over about 1201 candidates at step 0.01. The
                // whole search is therefore roughly 201 × 25 × 1201 inner sums.
                double semat = GetSquaredErrorGivenExp(groups, exp, baseStep);
                // firstcheck makes the first exponent the initial best even if its error is NaN or
                // MaxValue. After that, only strictly smaller errors replace it.
                if (firstcheck || semat < expsemat)
                {
                    firstcheck = false;
                    expsemat = semat;
                    bessemat = exp;
                }
            }
            int color = CadColor.Red;
            double dy = 0;
            foreach (var l in groups)
            {
                double newbase;
                GetMinimumSquaredErrorGivenExp(l, bessemat, baseStep, out newbase);
                Plot(l, newbase, bessemat, color, dy);
                // Colors are plain integer indices, so each group gets the next index after
                // CadColor.Red.
                color++;
                dy += 200;
            }
            System.Windows.Forms.MessageBox.Show(Strings.CommandCuttingLAB_FindBestExponent_Best_Fit___exp____ + bessemat.ToString() + Strings.CommandCuttingLAB_FindBestExponent__err____ + expsemat.ToString());
            return bessemat;
        }

        /// <summary>
        /// Draws one group as a polyline of measured bottom widths times 100, offset by dy. It adds
        /// a label with material, thickness and base, then a point per entry at bse * feed^exp on
        /// the same scale and offset.
        /// </summary>
        private void Plot(List<TestCutData> lst, double bse, double exp, int color, double dy)
        {
            double kfac = 100;
            Poly2d poly = new Poly2d();
            foreach (var t in lst)
            {
                poly.Add(t.Feed, t.BotWidth * kfac + dy);
            }
            CadAPI.AddPoly(poly, color);
            // The label sits 10 units below the group's baseline at x = 0. It uses lst[0], so lst
            // must not be empty.
            CadAPI.AddText(lst[0].Material + Strings.CommandCuttingLAB_Plot_ + lst[0].Thickness.ToString() + Strings.CommandCuttingLAB_Plot__ + bse.ToString(), new Point2d(0, dy - 10), 10, color);

            foreach (var t in lst)
            {
                double exf = bse * Math.Pow(t.Feed, exp);
                CadAPI.AddPoint(new Point2d(t.Feed, exf * kfac + dy), color);
            }
        }

        /// <summary>
        /// Concatenates aluminium, stainless and brass in that order, then cuts the sequence
        /// wherever the thickness changes. Groups are runs of consecutive entries, not a global
        /// grouping, so the tables' contiguous thickness blocks define them. Each table ends at 50
        /// and the next starts at 5, so with this data no group mixes materials, and there are 10 +
        /// 10 + 5 = 25 groups.
        /// </summary>
        private List<List<TestCutData>> CollectByMaterialAndThickness()
        {
            List<List<TestCutData>> ret = new List<List<TestCutData>>();
            List<TestCutData> all = new List<TestCutData>();
            all.AddRange(AluData);
            all.AddRange(StainlessData);
            all.AddRange(BrassData);
            // -1 acts as a "no previous entry" marker, so the first entry does not close an empty
            // group.
            double thick = -1;
            List<TestCutData> thisgrp = new List<TestCutData>();
            foreach (var data in all)
            {
                if (data.Thickness != thick && thick > -1)
                {
                    ret.Add(thisgrp);
                    thisgrp = new List<TestCutData>();
                }
                thisgrp.Add(data);
                thick = data.Thickness;
            }
            // The last run is closed after the loop. If all tables were empty, the result would be
            // one empty group.
            ret.Add(thisgrp);
            return ret;
        }

        /// <summary>
        /// Averages, over groups, each group's mean squared error at its own best base. Only the
        /// exponent is shared between groups. An empty colmat gives 0 / 0 = NaN.
        /// </summary>
        private double GetSquaredErrorGivenExp(List<List<TestCutData>> colmat, double exp, double baseStep)
        {
            double err = 0;
            foreach (var colthick in colmat)
            {
                double unusedbase;
                double thericklen = GetMinimumSquaredErrorGivenExp(colthick, exp, baseStep, out unusedbase);
                err += thericklen;
            }
            err /= colmat.Count;
            return err;
        }

        /// <summary>
        /// Scans bases from -6 to 6 by baseStep and sums the squared differences between bse *
        /// feed^exp and the measured BotWidth. It keeps the first base with the strictly smallest
        /// sum. The return is that sum divided by the entry count; the base is returned through
        /// bestBase.
        /// </summary>
        private double GetMinimumSquaredErrorGivenExp(List<TestCutData> mtrs, double exp, double baseStep, out double bestBase)
        {
            double bottomBaseStep = -6;
            double topBaseStep = 6;
            // bestBase starts at the lower bound. Since the first sum always beats MaxValue, it is
            // overwritten unless every sum is NaN.
            bestBase = bottomBaseStep;
            double minbase = double.MaxValue;
            for (double bse = bottomBaseStep; bse <= topBaseStep; bse += baseStep)
            {
                double sum = 0;
                foreach (var t in mtrs)
                {
                    double model = bse * Math.Pow(t.Feed, exp);
                    double measureTACBotWidth = t.BotWidth;
                    double err = model - measureTACBotWidth;
                    sum += err * err;
                }
                if (sum < minbase)
                {
                    minbase = sum;
                    bestBase = bse;
                }
            }
            // An empty list divides by zero and returns NaN. The best base then stays -6 because
            // no sum was ever computed.
            return minbase / mtrs.Count;
        }

        /// <summary>
        /// Fits a scale factor for the aluminium and stainless TACBase lists with the exponent
        /// fixed at TACBaseExp. It plots each in its own color and shows both factors. It always
        /// returns 0.
        /// </summary>
        private double FindBestExp2()
        {
            double besterr;
            // The out value is the best factor found by GetErr, not an error. The mean squared
            // error that GetErr returns is discarded here.
            GetErr(TACBaseAlu, TACBaseExp, out besterr);
            Plot2(TACBaseAlu, besterr, TACBaseExp, CadColor.Red);

            double besterr2;
            GetErr(TACBaseStainless, TACBaseExp, out besterr2);
            Plot2(TACBaseStainless, besterr2, TACBaseExp, CadColor.Yellow);
            System.Windows.Forms.MessageBox.Show(Strings.CommandCuttingLAB_FindBestExp2_best_base_for_alu____ + besterr.ToString() + Strings.CommandCuttingLAB_FindBestExp2__best_base_for_stainless____ + besterr2.ToString());
            return 0;
        }

        /// <summary>
        /// Draws the list as a polyline at x = 5, 10, 15, …, scaled by 10 on y. It adds a point per
        /// x at bestF * x^bestexp on the same scale, so fit and data can be compared.
        /// </summary>
        private void Plot2(List<double> bases, double bestF, double bestexp, int color)
        {
            Poly2d p = new Poly2d();
            double kf = 10;
            for (int i = 0; i < bases.Count; i++)
            {
                double val = bases[i];
                p.Add((i + 1) * 5, val * kf);
                CadAPI.AddPoint(new Point2d((i + 1) * 5, bestF * Math.Pow((i + 1) * 5, bestexp) * kf), color);
            }
            CadAPI.AddPoly(p, color);
        }

        /// <summary>
        /// Scans factors from 5 to 9 in steps of 0.0001, about 40,001 candidates. Each factor's
        /// total squared error is computed against the list, whose i-th value sits at x = 5 * (i +
        /// 1). It returns the mean squared error of the best factor; ties keep the lower factor.
        /// </summary>
        private double GetErr(List<double> bases, double exp, out double bestF)
        {
            double fbottom = 5;
            double ftop = 9;
            double fstep = 1e-4;
            // -1 survives only if every candidate's error is NaN, because a NaN comparison never
            // succeeds.
            bestF = -1;
            double mparbst = double.MaxValue;
            for (double f = fbottom; f <= ftop; f += fstep)
            {
                double merr = 0;
                // The x position restarts at 5 for every candidate factor and advances by 5 per
                // list value, so it matches Plot2's (i + 1) * 5.
                double fin = 5;
                for (int i = 0; i < bases.Count; i++)
                {
                    double val = bases[i];
                    double err = f * Math.Pow(fin, exp) - val;
                    merr += err * err;
                    fin += 5;
                }
                if (merr < mparbst)
                {
                    mparbst = merr;
                    bestF = f;
                }
            }
            // An empty list gives 0 / 0 = NaN, while bestF is still the first factor, 5.
            return mparbst / bases.Count;
        }


        /// <summary>
        /// Runs once, before the first instance is created or any static member is accessed. Every
        /// table is therefore filled before any method reads it.
        /// </summary>
        static CommandCuttingLAB()
        {
            AluData = new List<TestCutData>();

            // Argument order: material string, thickness, feed, then four measured values. Each
            // thickness block must stay contiguous, or CollectByMaterialAndThickness would split
            // it into separate groups.
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 5, 2436.91, 1.23, .8, 2.08, .7));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 5, 2124.74, .94, .66, 2.15, .45));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 5, 1812.57, .96, .61, 1.56, .25));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 5, 1500.4, .95, .71, 1.3, .2));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 5, 1188.23, .94, .7, 1.13, .15));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 5, 876.05, .95, .74, .83, .11));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 5, 563.88, 1.03, .82, .66, .06));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 5, 251.71, 1.01, 1, .41, .05));

            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 10, 1093.43, .95, .62, 3, .53));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 10, 953.36, .97, .67, 2.56, .50));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 10, 813.29, .96, .96, 2.52, .49));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 10, 673.22, 1, .68, 1.9, .32));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 10, 533.15, 1.02, .75, 1.54, .21));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 10, 393.08, 1.01, .86, 1.27, .16));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 10, 253.01, 1.05, .89, .89, .09));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 10, 112.94, 1.11, 1.01, .45, .09));

            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 15, 660.36, .99, .64, 4.07, .66));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 15, 575.77, 1, .67, 4.05, .9));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 15, 491.18, 1.03, .62, 3.3, .53));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 15, 406.58, 1.03, .65, 2.95, .49));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 15, 321.99, 1.07, .79, 2.10, .41));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 15, 237.40, 1.08, .83, 1.89, .25));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 15, 152.80, 1.09, .92, 1.14, .14));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 15, 68.21, 1.13, 1.13, .58, .07));

            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 20, 454.11, 1.03, .68, 4.38, .91));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 20, 395.93, 1.05, .69, 3.82, .70));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 20, 337.76, 1.04, .69, 3.30, .68));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 20, 279.59, 1.04, .72, 2.81, .51));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 20, 221.42, 1.05, .81, 2.42, .43));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 20, 163.25, 1.09, .87, 1.85, .21));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 20, 105.08, 1.14, 1.00, 1.21, .15));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 20, 46.91, 1.17, 1.23, .66, .12));

            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 25, 336.31, 1.05, .6, 4.77, .82));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 25, 293.23, 1.04, .67, 4.39, .87));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 25, 250.15, 1.05, .74, 3.91, .89));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 25, 207.07, 1.05, .73, 3.35, .68));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 25, 163.98, 1.05, .78, 2.81, .56));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 25, 120.90, 1.10, .90, 1.97, .32));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 25, 77.82, 1.09, 1.06, 1.22, .21));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 25, 34.74, 1.16, 1.34, .62, .12));

            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 30, 261.43, 1.05, .72, 5.82, 1.11));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 30, 227.94, 1.07, .78, 5.44, 1.12));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 30, 194.45, 1.08, .72, 5.02, 1.19));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 30, 160.96, 1.08, .76, 3.8, .73));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 30, 127.47, 1.11, .84, 3.02, .55));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 30, 93.98, 1.12, .96, 2.49, .46));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 30, 60.49, 1.15, 1.11, 1.64, .27));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 30, 27.00, 1.21, 1.48, .94, .10));

            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 35, 210.30, 1.09, .79, 6.64, 1.09));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 35, 183.36, 1.06, .78, 5.66, 1.27));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 35, 156.42, 1.08, .72, 4.54, 1.00));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 35, 129.48, 1.09, .80, 3.97, .81));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 35, 102.54, 1.12, .9, 3.52, .69));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 35, 75.6, 1.13, .98, 2.53, .45));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 35, 48.66, 1.16, 1.17, 1.69, .26));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 35, 21.72, 1.26, 1.58, 1.31, .19));

            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 40, 173.55, 1.11, .7, 6.52, 1.44));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 40, 151.32, 1.08, .78, 5.65, 1.21));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 40, 129.09, 1.09, .77, 4.96, 1.13));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 40, 106.86, 1.12, .84, 4.74, 1.14));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 40, 84.62, 1.11, .92, 3.48, .86));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 40, 62.39, 1.13, 1.00, 2.65, .7));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 40, 40.16, 1.16, 1.25, 1.89, .45));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 40, 17.93, 1.26, 1.67, .86, .26));

            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 45, 146.11, 1.08, .84, 6.88, 1.43));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 45, 127.39, 1.10, .80, 6.38, 1.4));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 45, 108.67, 1.09, .81, 5.49, 1.16));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 45, 89.96, 1.12, .88, 4.38, .88));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 45, 71.24, 1.11, .96, 3.52, .79));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 45, 52.52, 1.15, 1.08, 2.94, .57));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 45, 33.81, 1.18, 1.31, 2.06, .40));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 45, 15.09, 1.26, 1.78, .94, .15));

            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 50, 124.98, 1.05, .87, 7.48, 1.87));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 50, 108.97, 1.13, .89, 6.81, 1.49));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 50, 92.96, 1.12, .84, 6.01, 1.24));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 50, 76.95, 1.13, .85, 5.13, 1.18));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 50, 60.94, 1.14, .98, 4.06, .87));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 50, 44.93, 1.16, 1.18, 3.44, .79));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 50, 28.92, 1.19, 1.40, 2.10, .46));
            AluData.Add(new TestCutData(Strings.CommandCuttingLAB_Aluminum, 50, 12.91, 1.29, 1.90, 1.15, .20));

            // Same 8-per-thickness layout as AluData, with thicknesses 5 to 50 ascending and feeds
            // descending within each block.
            StainlessData = new List<TestCutData>();
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 5, 783.32, 1.06, .54, 2.77, .53));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 5, 682.98, 1.00, .56, 1.92, .32));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 5, 582.63, 1.01, .61, 2.05, .28));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 5, 482.29, 1.00, .68, 1.41, .13));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 5, 381.94, 1.01, .70, 1.17, .10));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 5, 281.60, 1.09, .77, .95, .02));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 5, 181.25, 1.06, .85, .71, .06));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 5, 80.91, 1.09, 1.00, .32, .12));

            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 10, 351.47, 1.03, .59, 3.57, .49));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 10, 306.45, 1.01, .59, 4.05, .34));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 10, 261.42, 1.08, .60, 2.81, .32));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 10, 216.40, 1.09, .59, 2.25, .28));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 10, 171.38, 1.07, .71, 1.95, .29));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 10, 126.35, 1.03, .79, 1.46, .08));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 10, 81.33, 1.20, .85, 1.08, .03));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 10, 36.30, 1.20, .99, .59, .01));

            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 15, 212.27, 1.12, .55, 5.02, .88));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 15, 185.08, 1.09, .57, 3.94, .79));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 15, 157.88, 1.11, .68, 3.11, .57));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 15, 130.69, 1.09, .67, 2.75, .42));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 15, 103.50, 1.09, .65, 2.26, .31));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 15, 76.31, 1.15, .79, 1.76, .17));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 15, 49.12, 1.16, .86, 1.15, .07));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 15, 21.93, 1.25, 1.11, .86, .11));

            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 20, 145.97, 1.10, .53, 5.63, 1.17));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 20, 127.27, 1.15, .57, 4.53, .87));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 20, 108.57, 1.10, .68, 4.25, .86));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 20, 89.87, 1.22, .63, 3.33, .52));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 20, 71.17, 1.23, .77, 2.85, .41));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 20, 52.47, 1.18, .79, 2.29, .30));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 20, 33.78, 1.17, .94, 1.66, .13));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 20, 15.08, 1.32, 1.19, .83, .06));

            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 25, 108.10, 1.23, .62, 6.07, 1.08));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 25, 94.26, 1.15, .65, 5.47, 1.12));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 25, 80.41, 1.21, .59, 4.95, .89));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 25, 66.56, 1.21, .69, 4.35, .72));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 25, 52.71, 1.21, .75, 3.18, .55));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 25, 38.86, 1.19, .87, 2.54, .37));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 25, 25.01, 1.24, 1.03, 2.00, .22));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 25, 11.17, 1.32, 1.35, 1.12, .14));

            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 30, 84.03, 1.15, .61, 6.52, 1.15));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 30, 73.27, 1.15, .64, 6.18, 1.19));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 30, 62.50, 1.21, .67, 5.28, 1.09));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 30, 51.74, 1.22, .64, 4.66, .77));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 30, 40.97, 1.25, .75, 3.72, .7));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 30, 30.21, 1.25, .90, 2.89, .51));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 30, 19.44, 1.21, .99, 2.04, .31));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 30, 8.68, 1.35, 1.34, 1.23, .02));

            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 35, 67.60, 1.23, .75, 7.73, 1.38));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 35, 58.94, 1.21, .68, 6.76, 1.25));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 35, 50.28, 1.25, .72, 5.92, 1.07));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 35, 41.62, 1.24, .75, 5.09, .95));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 35, 32.96, 1.30, .87, 4.41, .79));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 35, 24.30, 1.30, .96, 3.24, .54));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 35, 15.64, 1.29, 1.07, 2.33, .34));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 35, 6.98, 1.37, 1.47, 1.33, .16));

            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 40, 55.79, 1.22, .76, 8.04, 1.38));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 40, 48.64, 1.18, .72, 6.86, 1.17));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 40, 41.49, 1.21, .76, 6.35, 1.19));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 40, 34.35, 1.22, .76, 5.57, 1.05));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 40, 27.20, 1.22, .91, 4.79, .74));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 40, 20.05, 1.32, .96, 3.65, .65));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 40, 12.91, 1.30, 1.14, 2.48, .54));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 40, 5.76, 1.43, 1.62, 1.53, .40));

            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 45, 46.96, 1.18, .68, 8.42, 1.37));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 45, 40.95, 1.27, .70, 7.83, 1.40));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 45, 34.93, 1.18, .70, 6.54, 1.12));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 45, 28.92, 1.24, .78, 5.73, 1.00));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 45, 22.90, 1.30, .84, 4.87, .90));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 45, 16.88, 1.32, .99, 4.05, .75));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 45, 10.87, 1.37, 1.26, 2.97, .48));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 45, 4.85, 1.40, 1.84, 1.73, .24));

            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 50, 40.17, 1.26, .67, 9.13, 1.95));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 50, 35.03, 1.19, .82, 8.17, 1.47));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 50, 29.88, 1.22, .80, 7.30, 1.41));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 50, 24.73, 1.25, .82, 6.87, 1.21));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 50, 19.59, 1.25, .92, 5.07, 1.08));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 50, 14.44, 1.33, 1.06, 4.56, .91));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 50, 9.30, 1.33, 1.26, 3.01, .58));
            StainlessData.Add(new TestCutData(Strings.CommandCuttingLAB_Stainless_Steel, 50, 4.15, 1.52, 1.82, 1.89, .43));

            // Four rows per thickness rather than eight, so these groups contribute fewer points
            // to the averaged fitting errors.
            BrassData = new List<TestCutData>();

            // These entries carry the CommandCuttingLAB_PosStainless material string. A material
            // filter must compare against that string to select them.
            BrassData.Add(new TestCutData(Strings.CommandCuttingLAB_PosStainless, 5, 1155.73, .84, .4, 1.45, .22));
            BrassData.Add(new TestCutData(Strings.CommandCuttingLAB_PosStainless, 5, 810.28, 1.1, .6, .96, .1));
            BrassData.Add(new TestCutData(Strings.CommandCuttingLAB_PosStainless, 5, 464.83, .85, .56, .74, .04));
            BrassData.Add(new TestCutData(Strings.CommandCuttingLAB_PosStainless, 5, 119.38, .93, .75, .38, .04));

            BrassData.Add(new TestCutData(Strings.CommandCuttingLAB_PosStainless, 15, 313.18, .86, .43, 3.54, .48));
            BrassData.Add(new TestCutData(Strings.CommandCuttingLAB_PosStainless, 15, 219.57, .93, .51, 2.61, .43));
            BrassData.Add(new TestCutData(Strings.CommandCuttingLAB_PosStainless, 15, 125.96, .93, .57, 1.4, .18));
            BrassData.Add(new TestCutData(Strings.CommandCuttingLAB_PosStainless, 15, 32.35, 1.07, .88, .88, .05));

            BrassData.Add(new TestCutData(Strings.CommandCuttingLAB_PosStainless, 25, 159.5, .92, .46, 3.93, .68));
            BrassData.Add(new TestCutData(Strings.CommandCuttingLAB_PosStainless, 25, 111.83, .9, .59, 2.7, .4));
            BrassData.Add(new TestCutData(Strings.CommandCuttingLAB_PosStainless, 25, 64.15, .95, .68, 1.80, .23));
            BrassData.Add(new TestCutData(Strings.CommandCuttingLAB_PosStainless, 25, 16.48, 1.01, 1.07, .61, .04));

            BrassData.Add(new TestCutData(Strings.CommandCuttingLAB_PosStainless, 35, 99.74, .93, .63, 4.81, 1.23));
            BrassData.Add(new TestCutData(Strings.CommandCuttingLAB_PosStainless, 35, 69.92, .93, .6, 3.43, .78));
            BrassData.Add(new TestCutData(Strings.CommandCuttingLAB_PosStainless, 35, 40.11, .93, .79, 2.18, .4));
            BrassData.Add(new TestCutData(Strings.CommandCuttingLAB_PosStainless, 35, 10.3, 1.07, 1.26, .62, .09));

            BrassData.Add(new TestCutData(Strings.CommandCuttingLAB_PosStainless, 45, 69.29, .91, .59, 5.17, 1.20));
            BrassData.Add(new TestCutData(Strings.CommandCuttingLAB_PosStainless, 45, 48.58, 1.03, .65, 4.13, .77));
            BrassData.Add(new TestCutData(Strings.CommandCuttingLAB_PosStainless, 45, 27.87, 1.03, .84, 2.73, .59));
            BrassData.Add(new TestCutData(Strings.CommandCuttingLAB_PosStainless, 45, 7.16, 1.14, 1.47, .91, .15));


            // The list order matters: index i is paired with x = 5 * (i + 1) in GetErr and Plot2.
            TACBaseAlu = new List<double>();
            TACBaseAlu.Add(6.0);
            TACBaseAlu.Add(5.3975);
            TACBaseAlu.Add(4.5569);
            TACBaseAlu.Add(4.3423);
            TACBaseAlu.Add(4.0718);
            TACBaseAlu.Add(4.0621);
            TACBaseAlu.Add(3.9817);
            TACBaseAlu.Add(3.8763);
            TACBaseAlu.Add(3.9093);
            TACBaseAlu.Add(3.9207);

            // Ten values, paired with x positions the same way as TACBaseAlu.
            TACBaseStainless = new List<double>();
            TACBaseStainless.Add(4.3868);
            TACBaseStainless.Add(3.3984);
            TACBaseStainless.Add(3.0100);
            TACBaseStainless.Add(2.7958);
            TACBaseStainless.Add(2.7499);
            TACBaseStainless.Add(2.5501);
            TACBaseStainless.Add(2.6147);
            TACBaseStainless.Add(2.5989);
            TACBaseStainless.Add(2.5639);
            TACBaseStainless.Add(2.5330);
        }

        /// <summary>
        /// Draws a red CalcLAG curve for thickness t and hardness h at 100 feeds between f1 and f2,
        /// with lag scaled by 10 on y.
        /// </summary>
        internal void PlotLag(int t, double h, int f1, int f2)
        {
            Poly2d poly = new Poly2d();
            for (int i = 0; i < 100; i++)
            {
                // Dividing by 99 rather than 100 makes g run from exactly 0 to exactly 1, so both
                // f1 and f2 are sampled.
                double g = i / 99.0;
                double feed = Calc.Interpolate(f1, f2, g);
                double lag = CalcLAG(feed, t, h);
                poly.Add(feed, lag * 10);
            }
            CadAPI.AddPoly(poly, CadColor.Red);
        }
    }
}
