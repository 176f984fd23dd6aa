/*
 * Registers Lisp-callable builtins on the post-processing engine, along with the run logic that
 * drives it. Most Sim functions read their arguments in order, append one simulation node to the
 * shared SimNodes list and return null. The runtime, cut length and sand weight queries later
 * summarise that same list through SimNodeInfo, and they raise an error unless a SimSetup node is
 * already in it. The head-angle helpers that consult the machine resolve a head definition from
 * it, and apply a Z rotation from the head position only when they have to derive that definition.
 * RunPostProcessor runs the config load, the common Lisp file, the preparation source and a final
 * Lisp string in sequence, closing open files at the end, while the split helpers re-evaluate a
 * caller-given command for the pieces of a line or arc with engine variables temporarily
 * overwritten.
 */
using DORROTRA.ILISP;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Cam2d2
{
    public partial class NCLisp2 : DORROTRALispEngine
    {
        /// <summary>
        /// The three values are read in the order SimUp's constructor lists them. C# evaluates
        /// arguments left to right, so each Get call consumes the next Lisp argument, and
        /// reordering the constructor call would change which input feeds which parameter.
        /// CheckArgSentinel is called only once every expected argument has been taken from args.
        /// </summary>
        Object LISPSimUp(LispEngine L, Cons args)
        {
            SimNodes.Add(new SimUp(GetDouble(L, ref args), GetSpeed(L, ref args), GetAcceleration(L, ref args)));
            L.CheckArgSentinel(args);
            return null;
        }
        Object LISPSimDelay(LispEngine L, Cons args)
        {
            SimNodes.Add(new SimDelay(GetDouble(L, ref args)));
            L.CheckArgSentinel(args);
            return null;
        }
        Object LISPSimDrill(LispEngine L, Cons args)
        {
            // The first argument is narrowed to byte, so integers outside 0 to 255 wrap (300
            // becomes 44). The other three are read left to right as number, speed, number.
            SimDrill drill = new SimDrill((byte)GetInt(L, ref args), GetDouble(L, ref args), GetSpeed(L, ref args), GetDouble(L, ref args));
            // A fifth argument is optional: ExtraTime is set only when arguments remain after the
            // first four, otherwise it keeps the node's own default.
            if (args != null)
                drill.ExtraTime = GetDouble(L, ref args);
            SimNodes.Add(drill);
            L.CheckArgSentinel(args);
            return null;
        }
        Object LISPSimMeasure(LispEngine L, Cons args)
        {
            // Takes no arguments, so the sentinel check runs on the untouched list.
            SimNodes.Add(new SimMeasure());
            L.CheckArgSentinel(args);
            return null;
        }
        Object LISPSimPartid(LispEngine L, Cons args)
        {
            // procSet is assigned in RunPostProcessor before the preparation source is evaluated,
            // so calls made from that source and later see its part table.
            int part_id = GetInt(L, ref args);
            L.CheckArgSentinel(args);
            LinkListNode<Entity> part_node;
            if (!procSet.PartEntityLUT.TryGetValue(part_id, out part_node))
                Errors.Error(L, Extensions.zfn() + part_id.ToString());
            // The as-cast yields null when the looked-up entity is not an EntityPart, and that
            // null is what SimPart receives.
            EntityPart part = part_node.Data as EntityPart;
            SimNodes.Add(new SimPart(part));
            return null;
        }
        Object LISPSimPierceOn(LispEngine L, Cons args)
        {
            SimNodes.Add(new SimPierceOn());
            L.CheckArgSentinel(args);
            return null;
        }
        Object LISPSimPierceOff(LispEngine L, Cons args)
        {
            SimNodes.Add(new SimPierceOff());
            L.CheckArgSentinel(args);
            return null;
        }
        Object LISPSimInfoText(LispEngine L, Cons args)
        {
            String str = GetString(L, ref args);
            L.CheckArgSentinel(args);
            // Splitting on '\n' gives one SimInfoText node per line: "a\nb" adds two nodes, a
            // trailing newline adds a final empty one, and Windows line ends leave '\r' at the end
            // of each line.
            String[] lines = str.Split('\n');
            foreach (String line in lines)
                SimNodes.Add(new SimInfoText(line));
            return null;
        }


        Object LISPSimText(LispEngine L, Cons args)
        {
            string s = GetString(L, ref args);
            // Colour and height are optional and start at red and 20. GetIntArg and GetNumberArg
            // take them from args in that order, so a height can only be passed after a colour.
            int color = CadColor.Red;
            double height = 20;
            L.GetIntArg(ref args, ref color);
            L.GetNumberArg(ref args, ref height);
            L.CheckArgSentinel(args);
            // The integer colour is converted to a drawing colour and the height narrowed to float
            // before the node is built.
            SimNodes.Add(new SimText(s, ColorUtil.DORROTRAIntToColor(color), (float)height));
            return null;
        }
        /// <summary>
        /// Each of the six cost builtins takes exactly one number and appends the matching cost
        /// node; they differ only in node type.
        /// </summary>
        Object LISPSSimCostMac(LispEngine L, Cons args)
        {
            SimNodes.Add(new SimCostMac(GetDouble(L, ref args)));
            L.CheckArgSentinel(args);
            return null;
        }
        Object LISPSSimCostMat(LispEngine L, Cons args)
        {
            SimNodes.Add(new SimCostMat(GetDouble(L, ref args)));
            L.CheckArgSentinel(args);
            return null;
        }
        Object LISPSSimCostTool(LispEngine L, Cons args)
        {
            SimNodes.Add(new SimCostTool(GetDouble(L, ref args)));
            L.CheckArgSentinel(args);
            return null;
        }
        Object LISPSSimCostAbrasive(LispEngine L, Cons args)
        {
            SimNodes.Add(new SimCostAbrasive(GetDouble(L, ref args)));
            L.CheckArgSentinel(args);
            return null;
        }
        Object LISPSSimCostDist(LispEngine L, Cons args)
        {
            SimNodes.Add(new SimCostDist(GetDouble(L, ref args)));
            L.CheckArgSentinel(args);
            return null;
        }
        Object LISPSSimCostPiercing(LispEngine L, Cons args)
        {
            SimNodes.Add(new SimCostPiercing(GetDouble(L, ref args)));
            L.CheckArgSentinel(args);
            return null;
        }
        Object LispSimDAxis(LispEngine L, Cons args)
        {
            SimNodes.Add(new SimDAxis(GetDouble(L, ref args)));
            L.CheckArgSentinel(args);
            return null;
        }
        Object LispSimLAxis1(LispEngine L, Cons args)
        {
            // Two numbers, read left to right into the constructor; the R variant below follows
            // the same pattern.
            SimNodes.Add(new SimLAxis1(GetDouble(L, ref args), GetDouble(L, ref args)));
            L.CheckArgSentinel(args);
            return null;
        }
        Object LispSimRAxis1(LispEngine L, Cons args)
        {
            SimNodes.Add(new SimRAxis1(GetDouble(L, ref args), GetDouble(L, ref args)));
            L.CheckArgSentinel(args);
            return null;
        }
        object LISPAngle3d(DORROTRA.ILISP.LispEngine L, DORROTRA.ILISP.Cons args)
        {
            Vector3d v1 = GetVector3d(L, ref args);
            Vector3d v2 = GetVector3d(L, ref args);
            // Both vectors are normalised before Angle is taken, so the result depends only on
            // direction, not length.
            v1.Normalize();
            v2.Normalize();
            return v1.Angle(v2);
        }
        object LISPABTORA(LispEngine L, Cons args)
        {
            // Turns head angles in radians into a projected XY angle and a tilt, continuing from
            // an optional previous angle old_ra. ab and bt are converted to degrees because the
            // head definition is called with degrees, while the returned pair is in radians.
            double ab = 0, bt = 0, old_ra = 0;
            L.GetNumberArg(ref args, ref ab);
            L.GetNumberArg(ref args, ref bt);
            // old_ra is optional and stays 0 when only two arguments are given.
            if (args != null)
                L.GetNumberArg(ref args, ref old_ra);

            ab *= MathHelper.RadToDeg;
            bt *= MathHelper.RadToDeg;

            base.CheckArgSentinel(args);

            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            HeadDefinition hd = mac.HeadDef;
            // phi0 stays 0 when the machine carries its own head definition. Only a derived
            // definition is turned, by 90, 180 or 270 degrees for head positions 1, 2 or 3; any
            // other position keeps 0.
            double phi0 = 0;
            if (hd == null)
            {
                hd = mac.GetHeadDefinition();

                int headPos = mac.HeadPos;
                if (headPos == 1)
                    phi0 = 90;
                else if (headPos == 2)
                    phi0 = 180;
                else if (headPos == 3)
                    phi0 = 270;
            }
            Vector3d toolDirection = hd.GetToolVector(ab, bt);
            toolDirection.Normalize();
            toolDirection.RotateZ(phi0 * MathHelper.DegToRad);
            // Dropping z gives the tool direction projected onto the XY plane, whose Angle becomes
            // visibleAb.
            Vector2d visibleToolDirection = new Vector2d(toolDirection.x, toolDirection.y);

            // This is π minus the angle to +Z: a tool pointing straight down (angle π) gives 0,
            // and a horizontal tool gives π/2.
            double visibleBt = Math.PI - Vector3d.ZAxis.Angle(toolDirection);

            double visibleAb = visibleToolDirection.Angle;
            // A positive input bt negates the tilt, while zero or negative input keeps it
            // non-negative.
            if (bt > 0)
                visibleBt = -visibleBt;

            // The projected angle is moved by whole turns, in degrees, until it lies within 180 of
            // ab. For ab 350 and visibleAb 10, 10 < 350 and the gap 340 exceeds 180, so 360 is
            // added once to give 370, a gap of 20.
            visibleAb *= MathHelper.RadToDeg;
            if (visibleAb < ab)
            {
                while (Math.Abs(ab - visibleAb) > 180)
                    visibleAb += 360;
            }
            else
            {
                while (Math.Abs(visibleAb - ab) > 180)
                    visibleAb -= 360;
            }
            visibleAb *= MathHelper.DegToRad;

            // da and ds are the CCW and CW turns from old_ra to visibleAb. The result is old_ra
            // plus the CCW turn or minus the CW turn, whichever is smaller, with ties going CW, so
            // the value continues from old_ra by the shorter turn.
            double da = Calc.AngularDifferance(old_ra, visibleAb, Direction.CCW);
            double ds = Calc.AngularDifferance(old_ra, visibleAb, Direction.CW);
            if (da < ds)
                visibleAb = old_ra + da;
            else
                visibleAb = old_ra - ds;

            // Returns a two-element list (angle, tilt), both in radians.
            return LispEngine.ArrayToList(new List<object> { visibleAb, visibleBt });
        }
        object LISPTRANSAB(LispEngine L, Cons args)
        {
            double ab = 0.0, bt = 0.0;
            // Rotates a point by the head's rotation matrix for ab and bt, taken in radians and
            // converted to degrees, then by phi0 about Z. The result is returned as a
            // three-element list.
            Point3d pIn = GetPoint3d(L, ref args);
            L.GetNumberArg(ref args, ref ab);
            L.GetNumberArg(ref args, ref bt);
            ab *= MathHelper.RadToDeg;
            bt *= MathHelper.RadToDeg;
            base.CheckArgSentinel(args);

            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            HeadDefinition hd = mac.HeadDef;
            double phi0 = 0;
            if (hd == null)
            {
                hd = mac.GetHeadDefinition();

                int headPos = mac.HeadPos;
                if (headPos == 1)
                    phi0 = 90;
                else if (headPos == 2)
                    phi0 = 180;
                else if (headPos == 3)
                    phi0 = 270;
            }
            // The point's coordinates are copied into a vector, which is then rotated.
            Vector3d v = new Vector3d(pIn.X, pIn.Y, pIn.Z);
            Matrix3d R = hd.ToolRotationMatrix(ab, bt);
            v.Transform(R);
            v.RotateZ(phi0 * MathHelper.DegToRad);

            return LispEngine.ArrayToList(new List<object> { v.x, v.y, v.z });
        }
        object LISPABTOVEC(LispEngine L, Cons args)
        {
            // Returns the unit tool direction for ab and bt in radians as an x y z list, with the
            // same phi0 handling as LISPABTORA.
            double ab = 0, bt = 0;
            L.GetNumberArg(ref args, ref ab);
            L.GetNumberArg(ref args, ref bt);
            ab *= MathHelper.RadToDeg;
            bt *= MathHelper.RadToDeg;
            base.CheckArgSentinel(args);

            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            HeadDefinition hd = mac.HeadDef;
            double phi0 = 0;
            if (hd == null)
            {
                hd = mac.GetHeadDefinition();

                int headPos = mac.HeadPos;
                if (headPos == 1)
                    phi0 = 90;
                else if (headPos == 2)
                    phi0 = 180;
                else if (headPos == 3)
                    phi0 = 270;
            }
            Vector3d toolDirection = hd.GetToolVector(ab, bt);
            toolDirection.Normalize();
            toolDirection.RotateZ(phi0 * MathHelper.DegToRad);
            return LispEngine.ArrayToList(new List<object> { toolDirection.x, toolDirection.y, toolDirection.z });
        }
        object LISPAHEAD(LispEngine L, Cons args)
        {
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            // Takes one angle vol in radians and uses it as bt with ab 0, then reports two
            // magnitudes: |π/2 − |ab||, where ab is half the differential angle between the
            // solver's first and third rotations, and |bt| measured from straight down. It returns
            // the integer -1 instead of a list when no head definition is found or the solver
            // fails, so callers must test the result type.
            double vol = 0.0;
            L.GetNumberArg(ref args, ref vol);
            L.CheckArgSentinel(args);

            HeadDefinition hd = mac.HeadDef;
            double phi0 = 0.0;
            if (hd == null)
            {
                hd = mac.GetHeadDefinition();
                int headPos = mac.HeadPos;

                if (headPos == 1)
                    phi0 = 90;
                else if (headPos == 2)
                    phi0 = 180;
                else if (headPos == 3)
                    phi0 = 270;
            }
            // A head definition that is still null after the fallback returns -1 before any vector
            // work.
            if (hd == null) return -1;

            // Check for ab and bt angle
            Vector3d toolDirection = hd.GetToolVector(0, vol * MathHelper.RadToDeg);
            toolDirection.Normalize();
            toolDirection.RotateZ(phi0 * MathHelper.DegToRad);
            double bt = Math.PI - Vector3d.ZAxis.Angle(toolDirection);

            double[] rat;
            // The solver resolves the direction against the head's major axis and first minor
            // axis; only entries 0 and 2 of rat are used here.
            if (!BevelToolSolver2.CalcVectorRotation(hd.MajorAxis.Direction, hd.MinorAxis1.Direction, toolDirection, out rat))
                return -1;

            // For example, if ab comes out 0 the first result is π/2, and if ab is ±π/2 it is 0.
            double ab = 0.5 * Calc.DifferentialAngle(rat[0], rat[2]);
            return LispEngine.ArrayToList(new List<object> { Math.Abs(Math.PI / 2.0 - Math.Abs(ab)), Math.Abs(bt) });
        }
        object LISPVECTOAB(LispEngine L, Cons args)
        {
            // Goes from a tool direction back to head rotations and returns every value the solver
            // gives as a list. It returns null when no head definition exists or the solver fails.
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            Vector3d toolDirection = GetVector3d(L, ref args);
            L.CheckArgSentinel(args);

            HeadDefinition hd = mac.HeadDef;
            double phi0 = 0.0;
            if (hd == null)
            {
                hd = mac.GetHeadDefinition();
                int headPos = mac.HeadPos;

                if (headPos == 1)
                    phi0 = 90;
                else if (headPos == 2)
                    phi0 = 180;
                else if (headPos == 3)
                    phi0 = 270;
            }
            if (hd == null)
                return null;

            // Check for ab and bt angle
            toolDirection.RotateZ(-phi0 * MathHelper.DegToRad);

            // toolDirection was turned by -phi0 just above, cancelling the +phi0 turn the forward
            // helpers apply, so the solver sees the direction in the head definition's own frame.
            double[] rat;
            if (!BevelToolSolver2.CalcVectorRotation(hd.MajorAxis.Direction, hd.MinorAxis1.Direction, toolDirection, out rat))
                return null;

            // GrowList appends each rotation while newEnd tracks the tail, keeping the solver's
            // order; newList stays null for an empty result.
            Cons newList = null, newEnd = null;
            foreach (double r in rat)
                LispEngine.GrowList(ref newEnd, ref newList, r);
            return newList;
        }
        object LISPCalcTool5x(LispEngine L, Cons args)
        {
            // Uses the same solver as the head helpers but with the reference axes passed in
            // directly, so no machine data is read. Returns null on failure, otherwise the
            // rotations in solver order.
            Vector3d xaxisWSG = GetVector3d(L, ref args);
            Vector3d tOrig = GetVector3d(L, ref args);
            Vector3d v1 = GetVector3d(L, ref args);
            L.CheckArgSentinel(args);

            double[] result;
            if (!BevelToolSolver2.CalcVectorRotation(xaxisWSG, tOrig, v1, out result))
                return null;

            Cons newList = null, newEnd = null;

            foreach (double r in result)
                LispEngine.GrowList(ref newEnd, ref newList, r);
            return newList;
        }
        object LISPCalcTool5xOffset(LispEngine L, Cons args)
        {
            // Arguments come in two triples, second rotation first: axis, pivot point and angle
            // for the tool offset, then the same for the head offset.
            Vector3d vAxisSecond = GetVector3d(L, ref args);
            Point3d pToolOfs = GetPoint3d(L, ref args);
            double angleZSecond = GetDouble(L, ref args);

            Vector3d vAxisFirst = GetVector3d(L, ref args);
            Point3d pHeadOfs = GetPoint3d(L, ref args);
            double angleZFirst = GetDouble(L, ref args);

            // Each matrix rotates about an axis through its offset point rather than the origin.
            Matrix3d mSecond = Matrix3d.Rotate(pToolOfs, vAxisSecond, angleZSecond);
            Matrix3d mFirst = Matrix3d.Rotate(pHeadOfs, vAxisFirst, angleZFirst);

            // Matrix products do not commute, so swapping mFirst and mSecond generally changes
            // where the origin lands.
            Matrix3d total = mFirst * mSecond;
            // Transforming the origin yields where the chained rotations carry point (0,0,0),
            // returned as a three-element list.
            Point3d result = new Point3d(0, 0, 0);
            result.Transform(total);

            return new Cons(result.x, new Cons(result.y, new Cons(result.z)));
        }

        double CalculateSandWeight(SimNodeInfo info)
        {
            // Sums abrasive use over head counts 1 to 12 for AWJ machines only; any other machine
            // type gives 0. Each flow comes from the selected thickness (marking from the material
            // itself) unless its ByMachine flag selects the machine's single abrasive flow.
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            double abrasive_cut = mat.SelectedThickness.AWJCuttingAbrasiveFlow;
            double abrasive_mark = mat.AWJMarkingAbrasiveFlow;
            double abrasive_pierce = mat.SelectedThickness.AWJPiercingAbrasiveFlow;
            if (mat.SelectedThickness.AWJCuttingAbrasiveFlowByMachine)
                abrasive_cut = mac.AWJAbrasiveFlow;
            if (mat.AWJMarkingAbrasiveFlowByMachine)
                abrasive_mark = mac.AWJAbrasiveFlow;
            if (mat.SelectedThickness.AWJPiercingAbrasiveFlowByMachine)
                abrasive_pierce = mac.AWJAbrasiveFlow;

            Double weight = 0.0;
            // Index i is both the array index and a multiplier, so the time arrays must hold at
            // least 13 entries. Each term is flow × time × 0.001/60 × i × 0.001: with flow 400,
            // cutting time 120000 and i 2, 120000 × 0.001 / 60 = 2, and 400 × 2 × 2 × 0.001 = 1.6.
            for (int i = 1; i <= 12; i++)
            {
                if (mat.SelectedMachineType == MachineType.AWJ)
                {
                    // Piercing
                    Double tmp = (abrasive_pierce * (info.Total.HeadPiercingTime[i] * 0.001 / 60.0) * (i) * 0.001);
                    weight += tmp;

                    // Markings
                    tmp = (abrasive_mark * (info.Total.HeadMarkingTime[i] * 0.001 / 60.0) * (i) * 0.001);
                    weight += tmp;

                    // Cutting
                    tmp = (abrasive_cut * (info.Total.HeadCuttingTime[i] * 0.001 / 60.0) * (i) * 0.001);
                    weight += tmp;
                }
            }
            return weight;
        }

        Object LISPSandWeight(LispEngine L, Cons args)
        {
            // SimNodeInfo is only built after a SimSetup node is confirmed somewhere in SimNodes;
            // without one an error is reported.
            bool found = false;
            foreach (SimNode node in SimNodes)
            {
                if (node is SimSetup)
                {
                    found = true;
                    break;
                }
            }
            if (!found)
                Errors.Error(L, Extensions.zfo());

            // Summarises from index 0, over the whole list collected so far, so the result changes
            // as more Sim nodes are appended.
            SimNodeInfo info = new SimNodeInfo(SimNodes, 0);
            return CalculateSandWeight(info);
        }
        Object LISPSimRuntime(LispEngine L, Cons args)
        {
            // Uses the same SimSetup guard as LISPSandWeight, with its own error message, and
            // returns the total simulated time.
            bool found = false;
            foreach (SimNode node in SimNodes)
            {
                if (node is SimSetup)
                {
                    found = true;
                    break;
                }
            }
            if (!found)
                Errors.Error(L, Extensions.zfp());

            SimNodeInfo info = new SimNodeInfo(SimNodes, 0);
            return info.TotalTime;
        }

        Object LISPSimCutlength(LispEngine L, Cons args)
        {
            // Uses the same SimSetup guard again and returns the totals' cutting length.
            bool found = false;
            foreach (SimNode node in SimNodes)
            {
                if (node is SimSetup)
                {
                    found = true;
                    break;
                }
            }
            if (!found)
                Errors.Error(L, Extensions.zfq());
            SimNodeInfo info = new SimNodeInfo(SimNodes, 0);
            return info.Total.CuttingLength;
        }
        Object LispSim3dSetup(LispEngine L, Cons args)
        {
            // Both strings are upper-cased, so the node gets the same value whatever case the
            // script used.
            String phi = GetString(L, ref args).ToUpper();
            String rai = GetString(L, ref args).ToUpper();

            SimNodes.Add(new Sim3dSetup(phi, rai));
            return null;
        }
        Object LispSim3dTilt(LispEngine L, Cons args)
        {
            // Four numbers in fixed order: workpiece phi and rai, then tube phi and rai.
            double phi_workpiece = GetDouble(L, ref args);
            double rai_workpiece = GetDouble(L, ref args);
            double phi_tube = GetDouble(L, ref args);
            double rai_tube = GetDouble(L, ref args);
            L.CheckArgSentinel(args);

            SimNodes.Add(new Sim3dTilt(phi_workpiece, rai_workpiece, phi_tube, rai_tube));

            return null;
        }
        Object LispSim3dTooldir(LispEngine L, Cons args)
        {
            // ar and al start at 0 and are taken from args in that order.
            double ar = 0, al = 0;
            L.GetNumberArg(ref args, ref ar);
            L.GetNumberArg(ref args, ref al);

            SimNodes.Add(new Sim3dToolDir(ar, al));
            return null;
        }
        Object LispSim3dRotaxis(LispEngine L, Cons args)
        {
            // The location is read as a vector and copied into a point, while the direction stays
            // a vector.
            Vector3d loc = GetVector3dArg(L, ref args, false, true);
            Point3d locp = new Point3d(loc.x, loc.y, loc.z);

            Vector3d dir = GetVector3dArg(L, ref args, false, true);

            L.CheckArgSentinel(args);

            Sim3dRotaxis s = new Sim3dRotaxis(locp, dir);
            SimNodes.Add(s);
            return null;
        }
        /// <summary>
        /// Computed on every access from the current machine, whose flag picks one of two Lisp file
        /// names under CoreAPI.PathRoot. Being static, it reads the global material and machine
        /// rather than anything on an engine instance.
        /// </summary>
        public static String CommonLSPFile
        {
            get
            {
                Material2 mat;
                Machine2 mac;
                CamAPI.GetMatMacOrDefault(out mat, out mac);
                if (mac.UseDORROTRA2LSP)
                    return CoreAPI.PathRoot + Extensions.zfr();
                else
                    return CoreAPI.PathRoot + Extensions.zfs();
            }
        }
        /// <summary>
        /// Runs the post-processor in a fixed order: optional config file, common Lisp file,
        /// preparation source built from cutorder and tube, then one final Lisp string. Each
        /// failing step returns false with procRes left null. On success, procRes wraps
        /// GeneratedOutFile and the SimNodes the scripts appended.
        /// </summary>
        internal bool RunPostProcessor(out ProcessResult procRes)
        {
            String file = mac.PostProcessorFile;
            // StdOutCallback is set before any Lisp runs, so output from every later step,
            // including quit messages caught by the helpers below, is appended to textout.
            StdOutCallback = (String s) => { textout.AppendText(s); };
            procRes = null;
            String cfgFile = ProcessSettingsForm.PostProcessorConfigFile(file, mac);
            if (CoreAPI.FileExists(cfgFile, 1000))
            {
                try
                {
                    Load(cfgFile);
                }
                catch (Exception ex)
                {
                    // A config load error only shows a message box and does not stop the run.
                    MessageBox.Show(Extensions.zft() + cfgFile + Extensions.zfu() + ex.Message);
                }
            }

            // LISP Datei vorab ausführen
            bool quit_called;
            // A script that quits during the common file stops the run just like an error, even
            // though RunLispFileWithEditor reports success.
            if (!RunLispFileWithEditor(CommonLSPFile, out quit_called) || quit_called)
                return false;

            // procSet must be set before the preparation source runs, since LISPSimPartid looks
            // parts up in its table.
            procSet = CreatePreparationFile(cutorder, tube, null, true, false);
            if (procSet == null) return false;

            if (!DoLispStringWithEditor(procSet.PreparationFile, Extensions.zfv()))
                return false;

            try
            {
                // The engine variable is read after the preparation source, which can set it; a
                // missing or non-int value counts as -1.
                Object dummy_mode = this[Extensions.zel()];

                int dummy = -1;
                if (dummy_mode is int)
                    dummy = (int)dummy_mode;
                // With -1 the first string runs and its outcome is ignored, so the method still
                // succeeds. Any other value runs the second string under the post-processor file
                // name, and a failure there returns false.
                if (dummy == -1)
                    DoLispStringWithEditor(Extensions.zfw(), Extensions.zfx());
                else if (!DoLispStringWithEditor(Extensions.zfy(), file))
                    return false;
            }
            finally
            {
                // finally closes the files the scripts opened, also when a step returns false or
                // throws.
                base.CloseAllFiles();
            }

            procRes = new ProcessResult(GeneratedOutFile, SimNodes);
            return true;
        }
        bool RunLispFileWithEditor(String file, out bool quit_called)
        {
            // A missing file counts as success with nothing loaded. A quit also returns true,
            // signalled through quit_called. A LispException marks its own file and position in
            // the editor and returns false, and any other exception goes to a message box and
            // returns false.
            quit_called = false;
            try
            {
                if (CoreAPI.FileExists(file, 3000))
                    Load(file);
                return true;
            }
            catch (QuitException ex)
            {
                StdOutCallback(ex.Message);
                quit_called = true;
                return true;
            }
            catch (LispException ex)
            {
                LispEditor.LispEditForm3.SetError(ex.SourceFile, ex.SourcePosition, ex.Message);
                StdOutCallback(ex.Message);
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }
        public bool DoLispStringWithEditor(String src, String srcdescription)
        {
            // This overload discards the evaluation result.
            Object dummy;
            return DoLispStringWithEditor(src, srcdescription, out dummy);
        }
        public bool DoLispStringWithEditor(String src, String srcdescription, out Object result)
        {
            // Follows the same outcome rules as RunLispFileWithEditor, except that a quit returns
            // true with result left null. Editor errors are pinned to srcdescription, since the
            // source is a string rather than a file.
            result = null;
            try
            {
                result = DoString(src, srcdescription);
                return true;
            }
            catch (QuitException ex)
            {
                StdOutCallback(ex.Message);
                return true;
            }
            catch (LispException ex)
            {
                LispEditor.LispEditForm3.SetError(srcdescription, ex.SourcePosition, ex.Message);
                StdOutCallback(ex.Message);
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        // Arc handling
        public Object LISPSplitArc(LispEngine L, Cons args)
        {
            // Parameter holen
            Symbol line_command = null;
            // Re-runs a line command for an arc that may be cut at a split point. The arc end
            // comes from the first argument, while the start position and two centre values come
            // from engine variables and may be int or double; any other type reports an error.
            Point2d arc_end = GetPointArg(L, ref args, false, true);

            Object start_x_obj = L[Extensions.vgb()];
            Object start_y_obj = L[Extensions.vgd()];
            Object ic_x_obj = L[Extensions.vfp()];
            Object ic_y_obj = L[Extensions.vfs()];

            double start_x;
            if (start_x_obj is double) { start_x = (double)start_x_obj; }
            else if (start_x_obj is int) { start_x = (int)start_x_obj; }
            else { Errors.Error(L, Extensions.zfz()); return null; }

            double start_y;
            if (start_y_obj is double) { start_y = (double)start_y_obj; }
            else if (start_y_obj is int) { start_y = (int)start_y_obj; }
            else { Errors.Error(L, Extensions.zga()); return null; }

            double ic_x;
            if (ic_x_obj is double) { ic_x = (double)ic_x_obj; }
            else if (ic_x_obj is int) { ic_x = (int)ic_x_obj; }
            else { Errors.Error(L, Extensions.zgb()); return null; }

            double ic_y;
            if (ic_y_obj is double) { ic_y = (double)ic_y_obj; }
            else if (ic_y_obj is int) { ic_y = (int)ic_y_obj; }
            else { Errors.Error(L, Extensions.zgc()); return null; }

            // The direction is CCW whenever the direction variable holds any non-null value.
            bool ccw = L[Extensions.zgd()] != null;
            // arc_split may be null, which takes the unsplit path.
            Point2d arc_split = GetPointArg(L, ref args, true, true);
            L.GetSymbolArg(ref args, ref line_command, true);

            // The arc is built from a centre made of the two centre values, arc_end, the start
            // variables and the chosen direction.
            Arc2d arc = Arc2d.CreateCSE(new Point2d(ic_x, ic_y), arc_end, new Point2d(start_x, start_y), ccw ? Direction.CCW : Direction.CW);
            Object result = null;


            // A split only happens when the point lies within 0.001 of the arc and at least 0.001
            // away from its start; otherwise the command is evaluated once unchanged.
            if ((arc_split != null) && (arc.Distance(arc_split) < 0.001) && (arc.Start.Distance(arc_split) >= 0.001))
            {
                Arc2d left, right;
                arc.Split(arc.Param(arc_split), out left, out right);
                result = null;
                // Pieces of length 0.001 or less are skipped, so result holds the value of the
                // last evaluated piece, or null if neither piece is long enough.
                if (left.Length > 0.001)
                {
                    // Before each evaluation the start variables are overwritten with that piece's
                    // end.
                    L[Extensions.vgb()] = left.End.X;
                    L[Extensions.vgd()] = left.End.Y;
                    result = L.Eval(new Cons(line_command));
                }
                if (right.Length > 0.001)
                {
                    // The right piece's centre is stored relative to its end (centre minus end).
                    // When the machine uses incremental circle centres, the two centre variables
                    // read at the top are overwritten too.
                    double ic_x_internal = right.Center.X - right.End.X;
                    double ic_y_internal = right.Center.Y - right.End.Y;

                    L[Extensions.vgb()] = right.End.X;
                    L[Extensions.vgd()] = right.End.Y;
                    L[Extensions.vfr()] = ic_x_internal;
                    L[Extensions.vfu()] = ic_y_internal;
                    if (mac.IncrementalCircleCenter)
                    {
                        L[Extensions.vfp()] = ic_x_internal;
                        L[Extensions.vfs()] = ic_y_internal;
                    }
                    result = L.Eval(new Cons(line_command));

                }
            }
            else
            {
                result = L.Eval(new Cons(line_command));
            }

            // Only the two start variables are restored to their original objects; centre
            // variables written for the right piece keep those values after return.
            L[Extensions.vgb()] = start_x_obj;
            L[Extensions.vgd()] = start_y_obj;

            return result;
        }
        public Object LISPSplitLine(LispEngine L, Cons args)
        {
            // Parameter holen
            Symbol line_command = null;
            // Line counterpart of LISPSplitArc, with the same start-variable handling, 0.001
            // tolerance and per-piece evaluation of the command, but no centre values.
            Point2d arc_end = GetPointArg(L, ref args, false, true);

            Object start_x_obj = L[Extensions.vgb()];
            Object start_y_obj = L[Extensions.vgd()];

            double start_x;
            if (start_x_obj is double) { start_x = (double)start_x_obj; }
            else if (start_x_obj is int) { start_x = (int)start_x_obj; }
            else { Errors.Error(L, Extensions.zfz()); return null; }

            double start_y;
            if (start_y_obj is double) { start_y = (double)start_y_obj; }
            else if (start_y_obj is int) { start_y = (int)start_y_obj; }
            else { Errors.Error(L, Extensions.zga()); return null; }

            Point2d line_split = GetPointArg(L, ref args, true, true);
            L.GetSymbolArg(ref args, ref line_command, true);

            Line2d line = new Line2d(arc_end, new Point2d(start_x, start_y));
            Object result = null;

            // A split point at the line's start fails the second test, so the command runs once on
            // the whole line.
            if ((line_split != null) && (line.Distance(line_split) < 0.001) && (line.Start.Distance(line_split) >= 0.001))
            {
                Line2d left, right;
                line.Split(line.Param(line_split), out left, out right);
                if (left.Length > 0.001)
                {
                    L[Extensions.vgb()] = left.End.X;
                    L[Extensions.vgd()] = left.End.Y;
                    result = L.Eval(new Cons(line_command));
                }
                if (right.Length > 0.001)
                {
                    L[Extensions.vgb()] = right.End.X;
                    L[Extensions.vgd()] = right.End.Y;
                    result = L.Eval(new Cons(line_command));
                }
            }
            else
            {
                result = L.Eval(new Cons(line_command));
            }


            // The start variables are restored to the original objects even when the command ran
            // on split pieces.
            L[Extensions.vgb()] = start_x_obj;
            L[Extensions.vgd()] = start_y_obj;

            return result;

        }

        public bool CutorderContainsBevel(EntityCutOrder co, Tube.EntityTube tube)
        {
            // Any non-null tube counts as bevelled regardless of the cut order.
            if (tube != null)
                return true;
            if (co == null) return false;
            // The first part operation that is a PrepCut3d, or a PrepCut with a bevel mode other
            // than None, gives true; a null order or no such operation gives false.
            foreach (CutOrderNode node in co.Nodes)
            {
                if (node.Part is EntityPart entPart)
                {
                    foreach (PrepBase prep in entPart.Part.Operations)
                    {
                        if (prep is PrepCut3d _)
                            return true;
                        if ((prep is PrepCut prepCut) && (prepCut.bevel != BevelMode.None))
                            return true;
                    }
                }
            }
            return false;
        }
        public bool CutorderContainsPrepCut3D(EntityCutOrder co)
        {
            // Narrower than CutorderContainsBevel: it ignores tubes and plain bevelled cuts and
            // looks for PrepCut3d only.
            if (co == null) return false;
            foreach (CutOrderNode node in co.Nodes)
            {
                if (node.Part is EntityPart entPart)
                {
                    foreach (var prep in entPart.Part.Operations)
                    {
                        if (prep is PrepCut3d)
                            return true;
                    }
                }
            }
            return false;
        }

        public EntityPart CollectAllInkjet(EntityCutOrder cutorder)
        {
            // Merges every part label that has a name into one new EntityPart of inkjet text
            // operations. Returns null when the machine has no inkjet or no part has such a label.
            if (!mac.HasInkJet)
                return null;
            EntityPart ep = null;

            var assoc_objs = cutorder.GetAssociatedParts();
            // Parts are visited in the order SortInkjetParts gives relative to the cut order's
            // zero point, which fixes the order of the generated text operations.
            assoc_objs = SortInkjetParts(assoc_objs, cutorder.ZeroPoint.As2dPoint());

            foreach (LinkListNode<Entity> node in assoc_objs)
            {
                EntityPart ep_part = node.Data as EntityPart;
                if (ep_part != null)
                {
                    List<PartLabel> relevant = new List<PartLabel>();
                    foreach (PartLabel label in ep_part.Labels)
                    {
                        if (!String.IsNullOrWhiteSpace(label.LabelName))
                            relevant.Add(label);
                    }
                    if (relevant.Count > 0)
                    {
                        // The collecting part is created lazily on the first labelled part, with a
                        // fresh PartDef and a default Matrix2d.
                        if (ep == null)
                        {
                            PartDef pd = new PartDef();
                            ep = new EntityPart(pd, new Matrix2d());
                        }
                        // Every ghost transform of the part gets its own copy of each label, so a
                        // part with 3 ghost transforms and 2 labels adds 6 texts.
                        var all_transforms = ep_part.Tools.ComputeGhostTransforms();
                        foreach (Matrix2d tf in all_transforms)
                        {
                            foreach (PartLabel label in relevant)
                            {
                                if (!String.IsNullOrWhiteSpace(label.LabelName))
                                {
                                    // The operation is created with AttachedObjects.Count as its
                                    // index before the text is added, so it refers to the entity
                                    // appended just after it. Adding the entity first would shift
                                    // the index by one.
                                    PrepText inkjet = new PrepText(ep.Part.Part, CuttingSource.AttachedObject, ep.Part.Part.AttachedObjects.Count, Extensions.jiv(), false);
                                    ep.Part.OperationsAdd(inkjet);
                                    // The label text is placed by the part's matrix combined with
                                    // the ghost transform, and its height comes from the label,
                                    // given the machine's LabelHeight.
                                    EntityText et = ep_part.GetLabelTextEntity(label, mac, ep_part.Matrix * tf);
                                    et.Height = label.GetHeight(mac.LabelHeight);
                                    ep.Part.Part.AttachedObjects.Add(et);
                                }
                            }
                        }
                    }
                }
            }
            return ep;
        }
    }
}
