/*
 * Replays a list of simulation nodes once, when the object is built, to total times, lengths,
 * pierce counts and costs for the whole job and for each part. Analyze walks the nodes in order
 * and drives a SimBar through the static SimBar.CurrentTime clock. It resets that clock to zero
 * first and moves it forward after each recognised node. The last tool position and a mode (none,
 * piercing, cutting or marking) carry over from one node to the next. Motion and dwell nodes add
 * their time and length to Total and, once a SimPart node has chosen one, to that part's entry in
 * Parts. Cost nodes only keep the last value seen.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DALVEREX;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;

namespace Cam2d2
{
    public class SimNodeInfo
    {
        /// <summary>
        /// Source nodes, kept as passed; Analyze walks them in list order, and a null list leaves
        /// every total at its starting value.
        /// </summary>
        private List<SimNode> SimNodes;
        /// <summary>
        /// Simulated machine whose DriveTo calls create the bar and tool segments used to move the
        /// clock; Analyze builds a new one each time it runs.
        /// </summary>
        private SimBar machine;

        /// <summary>
        /// Set from the last SimSetup node. Before any setup MinFeed stays double.MaxValue, except
        /// that an empty node list sets it to 0.
        /// </summary>
        public double MinFeed;
        public double MaxFeed;
        /// <summary>
        /// Value of SimBar.CurrentTime after the last node, on the same scale as node durations;
        /// stays 0 when the node list is null.
        /// </summary>
        public double TotalTime;
        /// <summary>
        /// Adds machine.ActiveTools() for each SimPierceOn node rather than 1.
        /// </summary>
        public int PierceCount;
        /// <summary>
        /// Per-part totals keyed by the guid reached through SimPart's A.Part.Part.Part; a part
        /// seen again reuses its entry.
        /// </summary>
        public Dictionary<Guid, SimNodePartInfo> Parts;
        /// <summary>
        /// Part entities already counted, so Copies and CopiesSingle grow only the first time each
        /// entity appears.
        /// </summary>
        public Set<EntityPart> PartEnts;

        /// <summary>
        /// Each cost stays null unless a matching cost node occurs; when several occur, the last
        /// one wins.
        /// </summary>
        public double? CostMac;
        public double? CostMat;
        public double? CostTool;
        public double? CostAbrasive;
        public double? CostDist;
        public double? CostPiercing;

        /// <summary>
        /// Elapsed time per head, indexed by ActiveTools() minus one; rapid moves are left out.
        /// </summary>
        public double[] HeadTotalTime = new double[13];

        /// <summary>
        /// Whole-job totals, built with a null part; every motion is added here whether or not a
        /// part is current.
        /// </summary>
        public SimNodePartInfo Total = new SimNodePartInfo(null);
        /// <summary>
        /// One description string per SimToolset node, in node order.
        /// </summary>
        public List<string> ToolSets = new List<string>();
        /// <summary>
        /// Analysis runs at once, so every public field is filled when the constructor returns. A
        /// positive fixedspeed replaces every line and arc feed; zero or less keeps the node
        /// speeds.
        /// </summary>
        public SimNodeInfo(List<SimNode> nodes, double fixedspeed)
        {
            SimNodes = nodes;
            Parts = new Dictionary<Guid, SimNodePartInfo>();
            PartEnts = new Set<EntityPart>();
            Analyze(fixedspeed);
        }

        /// <summary>
        /// Resets the static SimBar.CurrentTime, which all SimBar users share, before the replay.
        /// </summary>
        private void Analyze(double fixedspeed)
        {
            Material2 mat; Machine2 mac;
            // mac supplies the head speeds, axis acceleration and centripetal limits used for tilt
            // and arc timing below.
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            machine = new SimBar();
            SimBar.CurrentTime = 0;

            // Start point of the next move. It is updated from machine.FirstToolPos() after each
            // node, so every line, rapid and arc begins where the tools ended.
            Point2d last = new Point2d(0,0);
            // Z height used to work out SimZ travel; SimSetup sets it from InitPos.Z.
            double lastz = 0;
            MinFeed = double.MaxValue;
            MaxFeed = 0;
            if (SimNodes != null && SimNodes.Count <= 0)
            {
                MinFeed = 0;
            }
            // The mode decides whether line, arc and delay time counts as piercing, marking or
            // cutting. Any mode other than Piercing or Marking, None included, is booked as
            // cutting.
            SimMode mode = SimMode.None;
            // Current part: null until the first SimPart node, then it points at the latest part.
            SimNodePartInfo part = null;
            
            int tool;
            // Summed absolute tilt per axis, in degrees.
            double Aval = 0;    //analyze tilt
            double Bval = 0;

            if (SimNodes == null)
            {
                return;
            }
            // A node that matches none of the motion or state types, a cost node included, hits
            // the continue and skips the clock and head accounting.
            foreach (SimNode n in SimNodes)
            {
                //The last one found is kept
                if(n is SimCostAbrasive)
                {
                    CostAbrasive = ((n as SimCostAbrasive).cost);
                }
                if (n is SimCostMac)
                {
                    CostMac = ((n as SimCostMac).cost);
                }
                if (n is SimCostMat)
                {
                    CostMat = ((n as SimCostMat).cost);
                }
                if (n is SimCostTool)
                {
                    CostTool = ((n as SimCostTool).cost);
                }
                if(n is SimCostDist)
                {
                    CostDist = ((n as SimCostDist).cost);
                }
                if(n is SimCostPiercing)
                {
                    CostPiercing = ((n as SimCostPiercing).cost);
                }

                // Clock before this node; used at the end to charge the node's elapsed time to the
                // active head.
                double firstTime = SimBar.CurrentTime;

                if (n is SimSetup)
                {
                    // Setup sets the feed limits, start Z and mode before it starts the bar.
                    MaxFeed = (n as SimSetup).MaxFeed;
                    MinFeed = (n as SimSetup).MinFeed;
                    lastz = (n as SimSetup).InitPos.Z;
                    mode = SimMode.None;
                    machine.Init((n as SimSetup));
                    machine.DriveTo(null, SimBar.CurrentTime);
                }
                else if (n is SimToolset)
                {
                    mode = SimMode.None;
                    machine.ToolSetup((n as SimToolset));
                    // ActiveTools is read as a bit mask in which bit i set lists tool i+1. For
                    // example, 5 (binary 101) gives "{1,3}" when MaxTools is at least 3.
                    int at = (n as SimToolset).ActiveTools;
                    List<double> toollist = new List<double>((n as SimToolset).ToolDists);
                    string toolset = "{";
                    for (int i = 0; i < ToolConfig.MaxTools; i++)
                    {
                        int act = (int)Math.Pow(2, i);
                        if ((at & act) == act)
                        {
                            if(toolset != "{")
                            {
                                toolset += ",";
                            }
                            toolset += (i + 1).ToString();
                        }
                    }
                    toolset += "}";
                    // Each tool distance is converted from millimetres to the default linear units
                    // and appended after the bracketed tool list, each followed by its own closing
                    // brace.
                    foreach (double tool2 in toollist)
                    {
                        double val = UnitConverter.Convert(tool2, UnitType.Millimeter, UnitType.DefaultLinearUnits);
                        toolset += Format.RealToString(val, 2, true) + "}";
                    }
                    ToolSets.Add(toolset);
                }
                else if (n is SimPierceOn)
                {
                    // The pierce count adds machine.ActiveTools() to Total, to the job counter and
                    // to the current part. The zero-length arc at last advances the bar without
                    // moving it.
                    Total.PierceCount += machine.ActiveTools(); ;
                    PierceCount += machine.ActiveTools();
                    if (part != null) part.PierceCount += machine.ActiveTools();
                    mode = SimMode.Piercing;
                    machine.DriveTo(new Arc2d(last, last, 0), SimBar.CurrentTime);
                }
                else if (n is SimPierceOff)
                {
                    // Leaving a pierce switches to cutting, so later lines and arcs are booked as
                    // cutting time.
                    mode = SimMode.Cutting;
                    machine.DriveTo(new Arc2d(last, last, 0), SimBar.CurrentTime);
                }
                else if (n is SimRapid)
                {
                    SimRapid A = n as SimRapid;
                    Arc2d arc = new Arc2d(last, new Point2d(A.X, A.Y), 0);
                    // AccelTime gets the straight length from last together with the node speed
                    // and acceleration. The result counts as rapid time but is kept out of
                    // HeadTotalTime.
                    double len = Calc.AccelTime(arc.Length, A.Speed, A.Acceleration, true);
                    machine.DriveTo(arc, SimBar.CurrentTime + len);
                    if (part != null)
                    {
                        part.RapidTime += len;
                        part.RapidLength += arc.Length;
                    }
                    Total.RapidTime += len;
                    Total.RapidLength += arc.Length;
                }
                else if (n is Sim3dTilt)
                {
                    // ADiff and BDiff are converted from radians to degrees; Ari and Brot are
                    // their absolute values.
                    double Ari = Math.Abs((n as Sim3dTilt).ADiff) * 360 / (2 * Math.PI);
                    double Brot = Math.Abs((n as Sim3dTilt).BDiff) * 360 / (2 * Math.PI);
                    Aval += Ari;
                    Bval += Brot;
                    // Each axis time comes from AccelTime with that head's max speed times 60 and
                    // the shared axis acceleration. It is scaled by 0.001 here and by 1000 below,
                    // so the two factors cancel.
                    double ta = Calc.AccelTime(Ari, mac.HeadPrimaryMaxSpeed * 60, mac.AxisAcceleration, true) * 0.001;

                    double tb = Calc.AccelTime(Brot, mac.HeadSecondaryMaxSpeed * 60, mac.AxisAcceleration, true) * 0.001;
                    // The longer axis time is charged as tilt time. For example, ta 0.2 and tb 0.5
                    // give trot 0.5, which becomes 500 after scaling.
                    double trot = Math.Max(ta, tb);
                    trot *= 1000;
                    machine.DriveTo(new Arc2d(last, last, 0), SimBar.CurrentTime + trot);
                    if (part != null) part.RapidTiltTime += trot;
                    Total.RapidTiltTime += trot;
                }
                else if (n is Sim3dToolDir)
                {
                }
                else if (n is SimLine)
                {
                    SimLine A = n as SimLine;
                    Arc2d arc = new Arc2d(last, new Point2d(A.X, A.Y), 0);
                    // Feed is the mean of the start and end speeds, replaced by a positive
                    // fixedspeed.
                    double speed = A.Speed; double speed2 = A.Speed2;
                    if (fixedspeed > 0)
                    {
                        speed = fixedspeed;
                        speed2 = fixedspeed;
                    }
                    // Time is the node's clength divided by the mean feed, times 60000, which is
                    // the same millisecond scale as the Seconds * 1000 of delays. For example,
                    // clength 100 at speeds 1000 and 3000 gives 100 / 2000 * 60000 = 3000.
                    double time = (A.clength / ((speed + speed2) * 0.5)) * 60000;
                    machine.DriveTo(arc, SimBar.CurrentTime + time);
                    // Head buckets here are indexed by ActiveTools() directly and skipped when it
                    // is 0.
                    tool = machine.ActiveTools();
                    // Marking is booked on its own. Piercing goes to the piercing buckets and
                    // every other mode to cutting, once for the current part and again for Total.
                    if (mode != SimMode.Marking)
                    {
                        if (part != null)
                        {
                            if (mode == SimMode.Piercing)
                            {
                                part.PiercingTime += time;
                                part.PiercingLength += A.clength;
                                if (tool > 0) part.HeadPiercingTime[tool] += time;
                            }
                            else
                            {
                                part.CuttingTime += time;
                                part.CuttingLength += A.clength;
                                if (tool > 0)
                                {
                                    part.HeadCuttingTime[tool] += time;
                                    part.HeadCuttingLength[tool] += A.clength;
                                }
                            }
                        }
                        if (mode == SimMode.Piercing)
                        {
                            Total.PiercingTime += time;
                            Total.PiercingLength += A.clength;
                            if (tool > 0) Total.HeadPiercingTime[tool] += time;
                        }
                        else
                        {
                            Total.CuttingTime += time;
                            Total.CuttingLength += A.clength;
                            if (tool > 0)
                            {
                                Total.HeadCuttingTime[tool] += time;
                                Total.HeadCuttingLength[tool] += A.clength;
                            }
                        }
                    }
                    else
                    {
                        if (part != null)
                        {
                            part.MarkingTime += time;
                            part.MarkingLength += A.clength;
                            if (tool > 0) part.HeadMarkingTime[tool] += time;
                        }
                        Total.MarkingTime += time;
                        Total.MarkingLength += A.clength;
                        if (tool > 0) Total.HeadMarkingTime[tool] += time;
                    }
                }
                else if (n is SimArc)
                {
                    SimArc A = n as SimArc;
                    // The arc is built from centre (I,J), start last, end (X,Y) and direction. Its
                    // geometric Length, not a node length, drives time and totals.
                    Arc2d arc = Arc2d.CreateCSE(new Point2d(A.I, A.J), last, new Point2d(A.X, A.Y), A.Dir);
                    double speed = A.Speed; double speed2 = A.Speed2;
                    if (fixedspeed > 0)
                    {
                        speed = fixedspeed;
                        speed2 = fixedspeed;
                    }

                    double speedA = (speed + speed2) * 0.5;
                    // When centripetal limiting is on, the mean feed is capped at sqrt(a·r), the
                    // speed at which centripetal acceleration equals a; the 60*60 puts it on the
                    // feed's scale. For example, a 1000 and radius 10 give sqrt(1000*3600*10) =
                    // 6000, so a mean of 8000 drops to 6000.
                    if (mac.CentripetalAcceleration > 0 && mac.EnableCentripetal)
                        speedA = Math.Min(speedA, Math.Sqrt(mac.CentripetalAcceleration * 60 * 60 * arc.Radius));

                    // For example, length 30 at 6000 gives 30 / 6000 * 60000 = 300.
                    double time = (arc.Length / speedA) * 60000;
                    machine.DriveTo(arc, SimBar.CurrentTime + time);
                    tool = machine.ActiveTools();
                    // Booking follows the same mode rules as SimLine, but uses arc.Length.
                    if (mode != SimMode.Marking)
                    {
                        if (part != null)
                        {
                            if (mode == SimMode.Piercing)
                            {
                                part.PiercingTime += time;
                                part.PiercingLength += arc.Length;
                                if (tool > 0) part.HeadPiercingTime[tool] += time;
                            }
                            else
                            {
                                part.CuttingTime += time;
                                part.CuttingLength += arc.Length;
                                if (tool > 0)
                                {
                                    part.HeadCuttingTime[tool] += time;
                                    part.HeadCuttingLength[tool] += arc.Length;
                                }
                            }
                        }
                        if (mode == SimMode.Piercing)
                        {
                            Total.PiercingTime += time;
                            Total.PiercingLength += arc.Length;
                            if (tool > 0) Total.HeadPiercingTime[tool] += time;
                        }
                        else
                        {
                            Total.CuttingTime += time;
                            Total.CuttingLength += arc.Length;
                            if (tool > 0)
                            {
                                Total.HeadCuttingTime[tool] += time;
                                Total.HeadCuttingLength[tool] += arc.Length;
                            }
                        }
                    }
                    else
                    {
                        if (part != null)
                        {
                            part.MarkingTime += time;
                            part.MarkingLength += arc.Length;
                            if (tool > 0) part.HeadMarkingTime[tool] += time;
                        }
                        Total.MarkingTime += time;
                        Total.MarkingLength += arc.Length;
                        if (tool > 0) Total.HeadMarkingTime[tool] += time;
                    }
                }
                else if (n is SimProbe)
                {
                    // Probe seconds become milliseconds and count only as sensor time, with no
                    // head bucket and no length.
                    double time = (n as SimProbe).Seconds * 1000;
                    machine.DriveTo(new Arc2d(last, last, 0), SimBar.CurrentTime + time);
                    Total.SensorTime += time;
                    if (part != null) part.SensorTime += time;
                    
                }
                else if (n is SimDelay)
                {
                    // Delay time is booked by mode like a motion, but adds no length.
                    double time = (n as SimDelay).Seconds * 1000;
                    machine.DriveTo(new Arc2d(last, last, 0), SimBar.CurrentTime + time);
                    tool = machine.ActiveTools();
                    if (mode != SimMode.Marking)
                    {
                        if (part != null)
                        {
                            if (mode == SimMode.Piercing)
                            {
                                part.PiercingTime += time;
                                if (tool > 0) part.HeadPiercingTime[tool] += time;
                            }
                            else
                            {
                                part.CuttingTime += time;
                                if (tool > 0) part.HeadCuttingTime[tool] += time;
                            }
                        }
                        if (mode == SimMode.Piercing)
                        {
                            Total.PiercingTime += time;
                            if (tool > 0) Total.HeadPiercingTime[tool] += time;
                        }
                        else
                        {
                            Total.CuttingTime += time;
                            if (tool > 0) Total.HeadCuttingTime[tool] += time;
                        }
                    }
                    else
                    {
                        if (part != null)
                        {
                            part.MarkingTime += time;
                            if (tool > 0) part.HeadMarkingTime[tool] += time;
                        }
                        Total.MarkingTime += time;
                        if (tool > 0) Total.HeadMarkingTime[tool] += time;
                    }
                }
                else if (n is SimPart)
                {
                    SimPart A = n as SimPart;
                    // A part entry is created the first time its guid is seen; later nodes add to
                    // it until another SimPart node appears.
                    if (!Parts.ContainsKey(A.Part.Part.Part.guid))
                    {
                        Parts.Add(A.Part.Part.Part.guid, new SimNodePartInfo(A.Part));
                    }
                    part = Parts[A.Part.Part.Part.guid];
                    if (!PartEnts.Contains(A.Part))
                    {
                        PartEnts.Add(A.Part);
                        // Only on an entity's first appearance, Copies grows by its tool count and
                        // CopiesSingle by one. For example, an entity with 3 tools adds 3 and 1.
                        part.Copies += A.Part.Tools.Count;
                        part.CopiesSingle += 1; //number of times this part is simulated
                    }
                    machine.DriveTo(new Arc2d(last, last, 0), SimBar.CurrentTime);
                }
                else if (n is SimOn)
                {
                    // SimOn chooses cutting or marking from IsCutting; SimOff returns to None.
                    if ((n as SimOn).IsCutting)
                    {
                        mode = SimMode.Cutting;
                    }
                    else
                    {
                        mode = SimMode.Marking;
                    }
                    machine.DriveTo(new Arc2d(last, last, 0), SimBar.CurrentTime);
                }
                else if (n is SimOff)
                {
                    mode = SimMode.None;
                    machine.DriveTo(new Arc2d(last, last, 0), SimBar.CurrentTime);
                }
                else if (n is SimZ)
                {
                    SimZ A = n as SimZ;
                    // Z travel is the absolute change from the previous Z. For example, lastz 10
                    // and ZPos 2 give 8, and lastz becomes 2.
                    double dist = Math.Abs(lastz - A.ZPos);
                    lastz = A.ZPos;
                    double time = Calc.AccelTime(dist, A.Speed, A.Acceleration, true);
                    machine.DriveTo(new Arc2d(last, last, 0), SimBar.CurrentTime + time);
                    Total.RapidTime += time;
                    Total.RapidLength += dist;
                    if (part != null)
                    {
                        part.RapidTime += time;
                        part.RapidLength += dist;
                    }
                }
                else if (n is SimDown)
                {
                    SimDown A = n as SimDown;
                    // Down and up moves book their given distance as rapid time and length, as a Z
                    // move does.
                    double time = Calc.AccelTime(A.Distance, A.Speed, A.Acceleration, true);
                    machine.DriveTo(new Arc2d(last, last, 0), SimBar.CurrentTime + time);
                    Total.RapidTime += time;
                    Total.RapidLength += A.Distance;
                    if (part != null)
                    {
                        part.RapidTime += time;
                        part.RapidLength += A.Distance;
                    }
                }
                else if (n is SimUp)
                {
                    SimUp A = n as SimUp;
                    double time = Calc.AccelTime(A.Distance, A.Speed, A.Acceleration, true);
                    machine.DriveTo(new Arc2d(last, last, 0), SimBar.CurrentTime + time);
                    Total.RapidTime += time;
                    Total.RapidLength += A.Distance;
                    if (part != null)
                    {
                        part.RapidTime += time;
                        part.RapidLength += A.Distance;
                    }
                }
                else if (n is SimDrill)
                {
                    SimDrill A = n as SimDrill;
                    // Drill time is Distance / Speed times 60000, plus ExtraTime seconds in
                    // milliseconds. For example, 5 at 100 with 0.5 extra gives 3000 + 500 = 3500.
                    double time = (A.Distance / A.Speed) * 60000;
                    double extratime = A.ExtraTime * 1000;
                    machine.DriveTo(new Arc2d(last, last, 0), SimBar.CurrentTime + time + extratime);
                    tool = machine.ActiveTools();
                    if (part != null)
                    {
                        part.DrillTime += time + extratime;
                        if (tool > 0) part.HeadDrillingTime[tool] += time + extratime;
                    }
                    Total.DrillTime += time + extratime;
                    if (tool > 0) Total.HeadDrillingTime[tool] += time + extratime;
                }
                else continue;

                //When a stop node is found, machine should not be decremented in time
                //Instead, its time should be frozen
                double lastTime = SimBar.CurrentTime;
                // For every other node, the clock jumps to the latest end among the bar and tool
                // segments that started at the current time. For example, CurrentTime 1000 with
                // ends 1500 and 1800 moves to 1800.
                if(!(n is SimStop))
                {
                    if (machine.Bar.start == SimBar.CurrentTime && machine.Bar.end > lastTime)
                        lastTime = machine.Bar.end;
                    for (int i = 0; i < machine.Tools.Count; i++)
                        if (machine.Tools[i].start == SimBar.CurrentTime && machine.Tools[i].end > lastTime)
                            lastTime = machine.Tools[i].end;
                }
                // If no segment starts now, lastTime stays at CurrentTime, so zero-duration nodes
                // leave the clock where it was.
                SimBar.CurrentTime = lastTime;
                // last and the active tool are read after the clock moves, so the next node starts
                // from the tools' new position.
                last = machine.FirstToolPos();
                tool = machine.ActiveTools();

                // The node's elapsed time, CurrentTime minus firstTime, goes to HeadTotalTime at
                // tool - 1 for the job, for Total and for the current part; rapids are skipped.
                if (tool > 0 && !(n is SimRapid))
                {
                    HeadTotalTime[tool - 1] += (SimBar.CurrentTime - firstTime);
                    Total.HeadTotalTime[tool - 1] += (SimBar.CurrentTime - firstTime);
                    if (part != null)
                    {
                        part.HeadTotalTime[tool - 1] += (SimBar.CurrentTime - firstTime);
                    }
                }
                
            }

            // TotalTime is the clock after the last node, so it includes every duration that moved
            // the clock, rapids among them.
            TotalTime = SimBar.CurrentTime;
        }
    }
}
