/*
 * Forwards each machining event of the CAM process to a LISP script that writes the program text.
 * The constructor creates a LispEnginePostProcess and loads a fixed .lsp file into it. Each On...
 * override copies fields of its event data into global LISP variables named "pd-...", all through
 * SetVar, and then runs the script function for that event through TryCall. SetVar converts .NET
 * values into LISP values: bools become T or nil, and points, vectors, extents and double arrays
 * become lists. Many names such as pd-X, pd-feed and pd-reason are set by several events, and no
 * call clears names it does not set itself.
 */
using System;
using System.Text;
using System.Windows.Forms;
using DORROTRA;
using DALVEREX;
using DALVEREX.DORROTRA;
using Genamo = DALVEREX.Genamo;
using ILISP = global::DORROTRA.ILISP;

namespace Cam2d2.PostProcess
{
    /// <summary>
    /// Adapts the event callbacks of PostProcessorAbstract to a LISP script. Every handler must set
    /// its variables before calling the script function, because that function reads them as
    /// globals and gets no arguments.
    /// </summary>
    public class PostProcessorLISP : PostProcessorAbstract
    {
        /// <summary>
        /// An instance of the LISP engine that is integrated with DORROTRA CAM 
        /// to provide a LISP post-processor.
        /// </summary>
        LispEnginePostProcess lisp;

        /// <summary>
        /// The name (complete path) of the ".lsp" file that is being 
        /// post-processed right.
        /// </summary>
        string lispPP;

        /// <summary>
        /// This causes a dump of the arguments of the drilling call to
        /// the post-procsessor script. It is complemntary information
        /// to allow manual development of the post-processor.
        /// </summary>
        bool clipboardDumpDevel = false;

        /// <summary>
        /// PostProcessorLISP constructor loads the post-processor script.
        /// </summary>
        public PostProcessorLISP(Drawing drawing, Machine2 machine, Material2 material, ProcessUserOptions options)
            : base(drawing, machine, material, options)
        {
            // The engine is built with a reference back to this post-processor before any script
            // is loaded. A load failure therefore happens after the engine already exists.
            lisp = new LispEnginePostProcess(this);

            try
            {
                // The script path is fixed under CoreAPI.PathShared and does not depend on the
                // constructor arguments. It is stored before Load is called, so OnFooter can later
                // report its file name.
                lispPP = System.IO.Path.Combine(CoreAPI.PathShared, "PostProcessorFolder", "PostProcessorFile.lsp");
                // Loading runs the script's top-level forms, which is how the handler functions
                // such as ON-ARC become defined for TryCall to find.
                lisp.Load(lispPP);
            }
            catch(Exception xc)
            {
                // Any load or parse error, including a missing file, is shown to the user with the
                // full exception text.
                MessageBox.Show("Part Of LISP Post Processor Implementation. Discontinuous Programme:\n" + xc);
                // The rethrow keeps the original stack trace. The constructor therefore fails, and
                // no post-processor is created with a half-loaded script.
                throw;
            }
        }

        /// <summary>
        /// Publishes a bar/gram change, such as pressure or abrasive flow, to the script. The names
        /// pd-bar, pd-gpm, pd-delay and pd-highpressure are also written by OnPiercing, so the
        /// script sees whichever of the two events ran last.
        /// </summary>
        public override void OnChangeBarGram(ProcDataChangeBarGram d)
        {
            // clip stays null here, so SetVar records nothing and the clipboard block is skipped.
            // Only OnDrilling can create a buffer.
            StringBuilder clip = null;

            SetVar("pd-bar", d.Bar, clip);
            SetVar("pd-barrel", d.BarRelative, clip);
            SetVar("pd-bleed", d.Bleed, clip);
            SetVar("pd-changebar", d.ChangeBar, clip);
            SetVar("pd-changegram", d.ChangeGram, clip);
            SetVar("pd-clean", d.Clean, clip);
            SetVar("pd-delay", d.Delay, clip);
            SetVar("pd-gpm", d.GramsPerMinute, clip);
            SetVar("pd-gramrel", d.GramRelative, clip);
            SetVar("pd-highpressure", d.HighPressure, clip);
            SetVar("pd-init", d.Init, clip);
            SetVar("pd-ppm", d.PoundsPerMinute, clip);
            SetVar("pd-message", d.Message, clip);
            SetVar("pd-psi", d.PSI, clip);
            SetVar("pd-reason", d.Reason, clip);
            SetVar("pd-reduce", d.Reduce, clip);
            SetVar("pd-var", d.Variable, clip);

            if(clip != null)
            {
                Clipboard.SetText(clip.ToString());
                MessageBox.Show("Variables copied to clipboard. ChangeBarGram");
            }

            // This call comes after every SetVar, so ON-CHANGE-BAR-GRAM reads the values of this
            // event rather than those of an earlier one.
            TryCall("ON-CHANGE-BAR-GRAM");
        }

        /// <summary>
        /// yOu can mOdify tHe cAse OFf anY chaRActer on the syMbol name subsTRing of "ON-ARC".
        ///  "ON-Arc" is an acceptable variation since symbols are case insensitive in COMMON LISP.
        /// </summary>
        /// <param name="v">"ON-ARC"</param>
        private bool TryCall(string v)
        {
            // The indexer returns whatever the symbol is bound to. The "as" cast turns both an
            // unbound name and a non-function value into null.
            ILISP.LispFunction fn = lisp[v] as ILISP.LispFunction;
            // A missing handler is not an error. A script only has to define the events it wants
            // to emit code for, and every other event is silently skipped.
            if(fn == null)
                return(false);

            // The function is called with null arguments, because all of its data comes from the
            // pd- globals set just before. Callers ignore the true/false result.
            lisp.CallLispFunction(fn, null);

            return(true);
        }

        #region Interface Overrides

        /// <summary>
        /// Publishes one arc move. The end point and midpoint come from d.Arc, while the centre
        /// offsets, axis angles and feeds come from d itself.
        /// </summary>
        public override void OnArc(ProcDataArc d)
        {
            StringBuilder clip = null;

            SetVar("pd-A", d.A, clip);
            SetVar("pd-Amotor", d.AMotor, clip);
            SetVar("pd-AB-mode", d.HaveAB, clip);
            SetVar("pd-B", d.B, clip);
            SetVar("pd-Bmotor", d.BMotor, clip);
            SetVar("pd-C", d.C, clip);
            SetVar("pd-feed", d.Feed, clip);
            SetVar("pd-feed-end", d.FeedEnd, clip);
            SetVar("pd-flags", d.Flags, clip);
            SetVar("pd-feed-start", d.FeedStart, clip);
            SetVar("pd-I", d.I, clip); // relative center
            SetVar("pd-Iabs", d.IAbs, clip);
            SetVar("pd-Irel", d.IRel, clip);
            SetVar("pd-J", d.J, clip); // relative center
            SetVar("pd-Jabs", d.JAbs, clip);
            SetVar("pd-Jrel", d.JRel, clip);
            // Length, radius and sweep are read from the arc geometry, so they describe the arc
            // itself rather than any other value carried in d.
            SetVar("pd-len", d.Arc.Length, clip);
            SetVar("pd-Rarc", d.Arc.Radius, clip);
            SetVar("pd-sweep", d.Arc.SweepAngle, clip);
            // The sweep is compared with Math.PI, so it is in radians. For example, 1.5 gives T
            // and 3.2 gives nil. A half circle of exactly PI also gives nil, because the test is
            // strict.
            SetVar("pd-sweepless180", d.Arc.SweepAngle < Math.PI, clip);
            SetVar("pd-slope", d.Slope, clip);
            SetVar("pd-targetdir", d.TargetDir, clip);
            // The X and Y of the end point go into separate variables instead of a point list, so
            // the script can format each axis on its own.
            SetVar("pd-X", d.Arc.End.X, clip);
            SetVar("pd-Xmid", d.Arc.MidPoint.X, clip);
            SetVar("pd-Y", d.Arc.End.Y, clip);
            SetVar("pd-Ymid", d.Arc.MidPoint.Y, clip);
            SetVar("pd-Z", d.Z, clip);
            SetVar("pd-Zref", d.ZRef, clip);

            if(clip != null)
            {
                Clipboard.SetText(clip.ToString());
                MessageBox.Show("Variables copied to clipboard. Arc");
            }

            TryCall("ON-ARC");
        }

        /// <summary>
        /// Publishes the data of a new part. pd-part-extents is also set by OnHeader, and a part's
        /// own extents replace the header's box until the next header.
        /// </summary>
        public override void OnBeginPart(ProcDataBeginPart d)
        {
            StringBuilder clip = null;

            SetVar("pd-part-name", d.Name, clip);
            SetVar("pd-part-customer", d.Customer, clip);
            SetVar("pd-part-date", d.Date, clip);
            SetVar("pd-part-quantity", d.Quantity, clip);
            SetVar("pd-part-connected", d.Connected, clip);
            SetVar("pd-part-id", d.ID, clip);
            // If Extents is a Genamo.Extents2d, SetVar turns it into the list (left bottom right
            // top).
            SetVar("pd-part-extents", d.Extents, clip);
            SetVar("pd-part-attribute", d.OrderAttribute, clip);

            if(clip != null)
            {
                Clipboard.SetText(clip.ToString());
                MessageBox.Show("Variables copied to clipboard. BeginPart");
            }

            // ON-BEGIN-PART runs after the part variables are in place, so the script can, for
            // example, print the part name and id.
            TryCall("ON-BEGIN-PART");
        }

        /// <summary>
        /// Publishes a mode switch as two integers, pd-oldmode and pd-newmode.
        /// </summary>
        public override void OnChangeMode(ProcDataChangeMode d)
        {
            StringBuilder clip = null;

            // enum values need to be transformed to be set in a lisp env
            if(d.OldMode < 0)
                SetVar("pd-oldmode", null, clip);
            else
                SetVar("pd-oldmode", d.OldMode, clip);
            // NewMode goes through the Enum branch of SetVar and becomes its integer value, with
            // no negative check.
            SetVar("pd-newmode", d.NewMode, clip);

            if(clip != null)
            {
                Clipboard.SetText(clip.ToString());
                MessageBox.Show("Variables copied to clipboard. ChangeMode");
            }

            // ON-CHANGE-MODE can test pd-oldmode for nil to see whether a previous mode exists.
            TryCall("ON-CHANGE-MODE");
        }

        /// <summary>
        /// Publishes a tool change. pd-X and pd-Y here hold the next position (NextX/NextY), and
        /// they replace any earlier position values until a later move sets them again.
        /// </summary>
        public override void OnChangeTool(ProcDataChangeTool d)
        {
            StringBuilder clip = null;

            SetVar("pd-active-control", d.ActiveControl, clip);
            SetVar("pd-change-active", d.ChangeActive, clip);
            SetVar("pd-change-distance", d.ChangeDistance, clip);
            SetVar("pd-distance-control", d.DistanceControl, clip);
            SetVar("pd-feed", d.Feed, clip);
            SetVar("pd-index", d.Index, clip);
            SetVar("pd-max-distance", d.MaxDistance, clip);
            SetVar("pd-max-tools", d.MaxTools, clip);
            SetVar("pd-min-distance", d.MinDistance, clip);
            SetVar("pd-message", d.Message, clip);
            SetVar("pd-message-active", d.MessageActive, clip);
            SetVar("pd-message-distance", d.MessageDistance, clip);
            SetVar("pd-offset", d.Offset, clip);
            SetVar("pd-pack", d.Pack, clip);
            SetVar("pd-parking", d.Parking, clip);
            SetVar("pd-reason", d.Reason, clip);
            SetVar("pd-skip", d.Skip, clip);
            SetVar("pd-tooldist", d.ToolDist, clip);
            // If ToolList or ToolDist is a double[], SetVar turns it into a LISP list in array
            // order. An empty array becomes nil.
            SetVar("pd-toollist", d.ToolList, clip);
            SetVar("pd-toolmask", d.ToolMask, clip);
            SetVar("pd-X", d.NextX, clip);
            SetVar("pd-Y", d.NextY, clip);

            if(clip != null)
            {
                Clipboard.SetText(clip.ToString());
                MessageBox.Show("Variables copied to clipboard. ChangeTool");
            }

            TryCall("ON-CHANGE-TOOL");
        }

        /// <summary>
        /// Publishes the end of a cut. The script function called is DO-LEAD-OUT, not ON-CUT-OFF,
        /// so a script that only defines ON-CUT-OFF produces nothing for this event.
        /// </summary>
        public override void OnCutOff(ProcDataCutOff d)
        {
            StringBuilder clip = null;

            SetVar("pd-cutoff-changekerf", d.ChangeKerf, clip);
            // pd-delay and pd-cutoff-time both receive DelayTime, so the script can read the same
            // value under either name.
            SetVar("pd-delay", d.DelayTime, clip);
            SetVar("pd-cutoff-kerf", d.Kerf, clip);
            // pd-low is shared with OnPiercing. A bool becomes T or nil, so a false
            // EndWithLowPressure reads as nil in the script.
            SetVar("pd-low", d.EndWithLowPressure, clip);
            SetVar("pd-cutoff-etching", d.Etching, clip);
            SetVar("pd-cutoff-time", d.DelayTime, clip);
            SetVar("pd-toolmask", d.ToolMask, clip);
            SetVar("pd-abrasive", d.UseAbrasive, clip);
            SetVar("pd-wacode", d.WACode, clip);

            if(clip != null)
            {
                Clipboard.SetText(clip.ToString());
                MessageBox.Show("Variables copied to clipboard. CutOff");
            }

            TryCall("DO-LEAD-OUT");
        }

        public override void OnDrilling(ProcDataDrilling d)
        {
            // Only drilling takes the dump switch from the field; when it is on, every drilling step
            // copies its variables to the clipboard and waits for the user to close a message box.
            StringBuilder clip = clipboardDumpDevel ? new StringBuilder() : null;

            // The pd-drill-* names are also set by OnHeader with header defaults. The values from
            // each drilling step replace them from here on.
            SetVar("pd-drilling-attribute", d.Attribute, clip);
            SetVar("pd-drill-depth", d.Depth, clip);
            SetVar("pd-drill-drill-by-type", d.DrillByType, clip);
            SetVar("pd-drill-drill-feed", d.DrillFeed, clip);
            SetVar("pd-drill-sequence-count", d.SequenceCount, clip);
            SetVar("pd-drill-index", d.Index, clip);
            SetVar("pd-drill-rpm", d.RPM, clip);
            SetVar("pd-drill-step", d.Step, clip);
            SetVar("pd-feed", d.Feed, clip);
            // The X and Y of Position are split into scalars, so the script gets two numbers
            // rather than a point list.
            SetVar("pd-X", d.Position.X, clip);
            SetVar("pd-Y", d.Position.Y, clip);
            SetVar("pd-Z", d.Z, clip);
            SetVar("pd-drill-hole-diameter", d.HoleDiameter, clip);

            if(clip != null)
            {
                // Clipboard.SetText needs an STA thread. The message box is modal, so
                // post-processing stops at every drilling step until the user closes it.
                Clipboard.SetText(clip.ToString());
                MessageBox.Show("Variables copied to clipboard. Drilling");
            }

            // ON-DRILLING runs once for each drilling event, after all thirteen variables have
            // been set.
            TryCall("ON-DRILLING");
        }

        /// <summary>
        /// Sets no variables. ON-FEED-MODE sees only the pd- values that earlier events left in the
        /// engine.
        /// </summary>
        public override void OnFeedMode(ProcDataFeedMode d)
        {
            StringBuilder clip = null;

            if(clip != null)
            {
                Clipboard.SetText(clip.ToString());
                MessageBox.Show("Variables copied to clipboard. FeedMode");
            }

            // The event data d is not passed on in any form, so the script cannot tell one
            // feed-mode event from another.
            TryCall("ON-FEED-MODE");
        }

        /// <summary>
        /// Publishes end-of-program totals and the park position in pd-X/pd-Y. The script function
        /// called is PROGRAM-TAIL-END.
        /// </summary>
        public override void OnFooter(ProcDataFooter d)
        {
            StringBuilder clip = null;

            SetVar("pd-footer-totalcuttinglength", d.TotalCuttingLength, clip);
            SetVar("pd-footer-totalseconds", d.TotalSeconds, clip);
            SetVar("pd-footer-runtime", d.RunTime, clip);
            SetVar("pd-footer-build", d.DORROTRAVersion, clip);
            // This takes the name of the loaded script without folder or extension. For the fixed
            // path used by the constructor, it yields "PostProcessorFile".
            SetVar("pd-footer-ppname", System.IO.Path.GetFileNameWithoutExtension(lispPP), clip);
            SetVar("pd-footer-pumpstopauto", d.AutoPumpStop, clip);
            SetVar("pd-X", d.RawParkX, clip);
            SetVar("pd-Y", d.RawParkY, clip);

            if(clip != null)
            {
                Clipboard.SetText(clip.ToString());
                MessageBox.Show("Variables copied to clipboard. Footer");
            }

            // PROGRAM-TAIL-END runs here. OnProcessFinal separately calls PROGRAM-TAIL, so the
            // script can split its closing output between the two.
            TryCall("PROGRAM-TAIL-END");
        }

        /// <summary>
        /// Publishes the machine, material and process settings once, before any motion. Besides
        /// the pd-header-* names, it seeds shared names such as pd-feed, pd-Z, pd-max-tools,
        /// pd-part-extents, pd-cutoff-time and the pd-drill-* set, which later events overwrite.
        /// </summary>
        public override void OnHeader(ProcDataHeader d)
        {
            StringBuilder clip = null;

            // The explicit int casts here give the same result as the Enum branch of SetVar. The
            // script receives the numeric value of the enum, not its name.
            SetVar("pd-header-direction", (int)d.RotationAxisDirection, clip);
            SetVar("pd-header-origin", d.RotationAxisOrigin, clip);
            SetVar("pd-header-reversed", d.RotationAxisReverse, clip);
            // A null AbrasiveQuality is replaced by the member name of AbrasiveWAQuality.Unknown
            // as a string ("Unknown"), so pd-header-abrasivequality is always a string and never
            // nil.
            SetVar("pd-header-abrasivequality", d.AbrasiveQuality ?? AbrasiveWAQuality.Unknown.ToString(), clip);
            SetVar("pd-header-abrasiveflow", d.AbrasiveFlow, clip);
            SetVar("pd-header-absolute", d.Absolute, clip);
            SetVar("pd-header-alloy", d.Alloy, clip);
            // This is stored under pd-part-extents, the same name OnBeginPart uses, so the box of
            // the whole sheet stays visible until a part sets its own.
            SetVar("pd-part-extents", d.Box, clip);
            SetVar("pd-header-build", d.Build, clip);
            SetVar("pd-header-can5axis", d.CanDoFiveAxis, clip);
            SetVar("pd-header-has-rotation-axis", d.HasRotationAxis, clip);
            SetVar("pd-header-circular-piercing-feed", d.CircularPiercingFeed, clip);
            SetVar("pd-header-circular-piercing-radius", d.CircularPiercingRadius, clip);
            SetVar("pd-header-circular-piercing-time", d.CircularPiercingTime, clip);
            SetVar("pd-header-circular-piercing-turns", d.CircularPiercingTurns, clip);
            SetVar("pd-header-contains-job", (int)d.ContainsJob, clip);
            SetVar("pd-header-cuttingpressure", d.CuttingPressure, clip);
            SetVar("pd-header-cuttingabrasiveflow", d.CuttingAbrasiveFlow, clip);
            SetVar("pd-header-cuttingupz", d.CuttingUpZ, clip);
            SetVar("pd-header-date", d.Date, clip);
            SetVar("pd-header-digfile", d.DIGFile, clip);
            SetVar("pd-drill-drill-by-type", (int)d.DrillByType, clip);
            SetVar("pd-drill-drill-feed", d.FeedDrilling, clip);
            SetVar("pd-drill-rpm", d.DrillRPM, clip);
            SetVar("pd-drill-step", d.DrillStep, clip);
            SetVar("pd-header-drillupz", d.DrillUpZ, clip);
            // pd-feed starts as the fixed feed. Each later move event (line, arc, rapid, tool
            // change, drilling, quality) replaces it with its own feed.
            SetVar("pd-feed", d.FeedFixed, clip);
            SetVar("pd-header-feedfine", d.FeedFine, clip);
            SetVar("pd-header-filenumber", d.FileNumber, clip);
            SetVar("pd-header-highpressure", d.HighPressure, clip);
            SetVar("pd-header-highflow", d.HighFlow, clip);
            SetVar("pd-header-kerfradius", d.KerfRadius, clip);
            SetVar("pd-header-kin", (int)d.Kinematic, clip);
            SetVar("pd-header-lowatend", d.LowAtEnd, clip);
            SetVar("pd-header-lowpressure", d.LowPressure, clip);
            SetVar("pd-header-lowflow", d.LowFlow, clip);
            SetVar("pd-header-machine", d.Machine, clip);
            SetVar("pd-header-machinetype", (int)d.MachineType, clip);
            SetVar("pd-header-etchingpressure", d.EtchingPressure, clip);
            SetVar("pd-header-etchbytype", (int)d.EtchByType, clip);
            SetVar("pd-header-etchingflow", d.EtchingFlow, clip);
            SetVar("pd-header-etchingupz", d.EtchingUpZ, clip);
            SetVar("pd-header-maxslope", d.MaxSlope, clip);
            SetVar("pd-header-maxspeed", d.MaxSpeed, clip);
            SetVar("pd-header-maxtilt", d.MaxTilt, clip);
            SetVar("pd-max-tools", d.MaxTools, clip);
            SetVar("pd-header-feedmedium", d.FeedMedium, clip);
            SetVar("pd-header-metric", d.Metric, clip);
            SetVar("pd-header-minspeed", d.MinSpeed, clip);
            SetVar("pd-header-gcodename", d.GCodeName, clip);
            SetVar("pd-header-nlines", d.NLines, clip);
            SetVar("pd-header-orificediameter", d.OrificeDiameter, clip);
            SetVar("pd-header-partupz", d.PartUpZ, clip);
            SetVar("pd-header-piercingpressure", d.PiercingPressure, clip);
            SetVar("pd-header-piercebytype", (int)d.PierceByType, clip);
            SetVar("pd-header-piercingflow", d.PiercingFlow, clip);
            SetVar("pd-header-pierceupz", d.PierceUpZ, clip);
            SetVar("pd-header-stationarypiercingtime", d.StationaryPiercingTime, clip);
            SetVar("pd-header-pumpstartauto", d.PumpStartAutomatic, clip);
            SetVar("pd-footer-pumpstopauto", d.PumpStopAutomatic, clip);
            SetVar("pd-header-feedrough", d.FeedRough, clip);
            SetVar("pd-header-sensordist", d.SensorDist, clip);
            SetVar("pd-header-sensorminlift", d.SensorMinLift, clip);
            SetVar("pd-header-sensormode", (int)d.SensorMode, clip);
            SetVar("pd-header-sensorsec", d.SensorSeconds, clip);
            SetVar("pd-header-sheetsizex", d.SheetSizeX, clip);
            SetVar("pd-header-sheetsizey", d.SheetSizeY, clip);
            SetVar("pd-header-feedetching", d.FeedEtching, clip);
            SetVar("pd-header-feedrapid", d.FeedRapid, clip);
            SetVar("pd-header-standoff", d.Standoff, clip);
            SetVar("pd-header-materialthickness", d.MaterialThickness, clip);
            SetVar("pd-cutoff-time", d.Time, clip);
            SetVar("pd-header-toolchanges", d.ToolChanges, clip);
            SetVar("pd-header-tubediameter", d.TubeDiameter, clip);
            SetVar("pd-header-machinetype", d.MachineType, clip);
            SetVar("pd-header-uses5axis", d.UsesFiveAxis, clip);
            SetVar("pd-header-usesrotaxis", d.UsesRotationAxis, clip);
            SetVar("pd-header-usesdrill", d.UsesDrill, clip);
            SetVar("pd-header-fine-xfeed", d.FeedXFine, clip);
            SetVar("pd-header-rough-xfeed", d.FeedXRough, clip);
            // The header's Z for moves between parts becomes the starting pd-Z, which the first
            // motion event overwrites.
            SetVar("pd-Z", d.BetweenPartUpZ, clip);
            SetVar("pd-header-zbase", (int)d.ZBase, clip);
            SetVar("pd-header-zmaxmove", d.ZMaxMove, clip);
            SetVar("pd-header-zmaxup", d.ZMaxUp, clip);
            SetVar("pd-header-zaxiscount", d.ZAxisCount, clip);
            SetVar("pd-zmode", d.ZMode, clip);
            SetVar("pd-header-zmovedown", d.ZMoveDown, clip);
            SetVar("pd-header-zmoveup", d.ZMoveUp, clip);

            if(clip != null)
            {
                Clipboard.SetText(clip.ToString());
                MessageBox.Show("Variables copied to clipboard. Header");
            }

            // ON-HEADER is called once all the header variables exist, so the script can emit the
            // program start in one function.
            TryCall("ON-HEADER");
        }

        /// <summary>
        /// Converts one value to a LISP value and binds it to name. An earlier binding of the same
        /// name is replaced.
        /// </summary>
        void SetVar(string name, object val, StringBuilder allvars)
        {
            // Only the name line is appended to the dump buffer. The converted value is not
            // written into it.
            if(allvars != null)
            {
                allvars.AppendLine("Variable "+name+" set to:");
            }

            // null, int, double and string are stored as they are. A null therefore arrives in the
            // script as nil, just like false. Any other numeric type, such as float, long or
            // decimal, falls through to the exception at the end.
            if(val == null || val is int || val is double || val is string)
            {
                // no conversion is needed
            }
            else if(val is bool)
            {
                // boolean to lisp false
                if(!(bool)val)
                    val = null;
                else
                    val = ILISP.TypeT.T;
            }
            else if(val is Genamo.Vector3d)
            {
                var A = val as Genamo.Vector3d;
                // Builds a proper list of three elements, (x y z). The innermost Cons holds z with
                // no explicit tail.
                val = new ILISP.Cons(A.x, new ILISP.Cons(A.y, new ILISP.Cons(A.z)));
            }
            else if(val is Genamo.Point3d)
            {
                var A = val as Genamo.Point3d;
                val = new ILISP.Cons(A.x, new ILISP.Cons(A.y, new ILISP.Cons(A.z)));
            }
            else if(val is Genamo.Extents2d)
            {
                var A = val as Genamo.Extents2d;
                // Extents become a four-element list in the order left, bottom, right, top. A box
                // from (0,0) to (100,50) becomes (0 0 100 50).
                val = new ILISP.Cons(A.Left, new ILISP.Cons(A.Bottom, new ILISP.Cons(A.Right, new ILISP.Cons(A.Top))));
            }
            else if(val is Genamo.Point2d)
            {
                var A = val as Genamo.Point2d;
                // 2D points and vectors become two-element lists (x y).
                val = new ILISP.Cons(A.x, new ILISP.Cons(A.y));
            }
            else if(val is Genamo.Vector2d)
            {
                var A = val as Genamo.Vector2d;
                val = new ILISP.Cons(A.x, new ILISP.Cons(A.y));
            }
            else if(val is Enum)
            {
                // Unboxing a boxed enum to int works only when the enum's underlying type is int.
                // For any other underlying type, the cast throws InvalidCastException.
                val = (int)val;
            }
            else if(val is double[])
            {
                // head and tail start null and are updated through ref by GrowList for each
                // element. An empty array therefore leaves head null and stores nil.
                ILISP.Cons head = null;
                ILISP.Cons tail = null;

                foreach(var d in val as double[])
                {
                    ILISP.LispEngine.GrowList(ref tail, ref head, d);
                }

                val = head;
            }
            else
                throw new Exception("Unknown Type " + val.GetType().UnderlyingSystemType.ToString() + " for post processor variable");

            // The binding is made only after a conversion succeeds, so a value that throws leaves
            // the old binding of that name unchanged.
            lisp[name] = val;
        }

        /// <summary>
        /// Publishes inkjet text with its centre split into pd-X and pd-Y. pd-angle, pd-length,
        /// pd-height, pd-font and pd-text are the same names OnText uses.
        /// </summary>
        public override void OnInkjetText(ProcDataInkjetText d)
        {
            StringBuilder clip = null;

            SetVar("pd-angle", d.Angle, clip);
            SetVar("pd-length", d.Length, clip);
            SetVar("pd-height", d.Height, clip);
            SetVar("pd-font", d.Font, clip);
            SetVar("pd-text", d.Text, clip);
            SetVar("pd-X", d.Center.X, clip);
            SetVar("pd-Y", d.Center.Y, clip);
            SetVar("pd-Z", d.Z, clip);
            SetVar("pd-feed-end", d.EndFeed, clip);

            if(clip != null)
            {
                Clipboard.SetText(clip.ToString());
                MessageBox.Show("Variables copied to clipboard. InkjetText");
            }

            TryCall("ON-INKJET-TEXT");
        }

        /// <summary>
        /// Publishes a straight move. The target comes from Pos, and pd-len, pd-slope and the A/B/C
        /// axis values describe this segment only.
        /// </summary>
        public override void OnLine(ProcDataLine d)
        {
            StringBuilder clip = null;

            SetVar("pd-A", d.A, clip);
            SetVar("pd-Amotor", d.AMotor, clip);
            SetVar("pd-B", d.B, clip);
            SetVar("pd-Bmotor", d.BMotor, clip);
            SetVar("pd-AB-mode", d.HaveAB, clip);
            SetVar("pd-C", d.C, clip);
            SetVar("pd-deltatofeeddist", d.Delta, clip);
            SetVar("pd-feed", d.Feed, clip);
            SetVar("pd-feed-end", d.FeedEnd, clip);
            // Flags is cast to int here. Without the cast, SetVar's Enum branch would give the
            // same number.
            SetVar("pd-flags", (int)d.Flags, clip);
            SetVar("pd-feed-start", d.FeedStart, clip);
            // The line's kerf goes into pd-cutoff-kerf, the name OnCutOff also uses.
            SetVar("pd-cutoff-kerf", d.Kerf, clip);
            SetVar("pd-len", d.Length, clip);
            SetVar("pd-slope", d.Slope, clip);
            SetVar("pd-targetdir", d.TargetDir, clip);
            SetVar("pd-X", d.Pos.x, clip);
            SetVar("pd-Y", d.Pos.y, clip);
            SetVar("pd-Z", d.Z, clip);
            SetVar("pd-Zref", d.ZRef, clip);

            if(clip != null)
            {
                Clipboard.SetText(clip.ToString());
                MessageBox.Show("Variables copied to clipboard. Line");
            }

            TryCall("ON-LINE");
        }

        /// <summary>
        /// Sets no variables before ON-MARK-ON runs.
        /// </summary>
        public override void OnMarkOn(ProcDataMarkOn d)
        {
            StringBuilder clip = null;

            if(clip != null)
            {
                Clipboard.SetText(clip.ToString());
                MessageBox.Show("Variables copied to clipboard. MarkOn");
            }

            TryCall("ON-MARK-ON");
        }

        /// <summary>
        /// Sets no variables before ON-MEASURE runs. The script sees only values left by earlier
        /// events.
        /// </summary>
        public override void OnMeasure(ProcDataMeasure d)
        {
            StringBuilder clip = null;

            if(clip != null)
            {
                Clipboard.SetText(clip.ToString());
                MessageBox.Show("Variables copied to clipboard. Measure");
            }

            TryCall("ON-MEASURE");
        }

        /// <summary>
        /// Publishes the piercing parameters for the start of a cut. Several names are shared with
        /// OnHeader, OnCutOff and OnChangeBarGram, so piercing values replace theirs until those
        /// events run again.
        /// </summary>
        public override void OnPiercing(ProcDataPiercing d)
        {
            StringBuilder clip = null;

            SetVar("pd-drilling-attribute", d.Attribute, clip);
            SetVar("pd-bar", d.Pressure, clip);
            SetVar("pd-in-circular", d.Circular, clip);
            SetVar("pd-header-circular-piercing-feed", d.CircularFeed, clip);
            SetVar("pd-header-circular-piercing-radius", d.CircularRadius, clip);
            SetVar("pd-header-circular-piercing-turns", d.CircularTurns, clip);
            SetVar("pd-flags", d.Flags, clip);
            SetVar("pd-delay", d.Delay, clip);
            // The sign of Edge is exposed as a bool, and the raw value goes into pd-in-edge-abs.
            // For example, Edge = -2 gives pd-in-edge T and pd-in-edge-abs -2, while Edge = 3
            // gives nil and 3.
            SetVar("pd-in-edge", d.Edge < 0, clip);
            SetVar("pd-in-edge-abs", d.Edge, clip);
            SetVar("pd-gpm", d.AbrasiveFlow, clip);
            SetVar("pd-highpressure", d.HighPressure, clip);
            SetVar("pd-in-kerf", d.Kerf, clip);
            SetVar("pd-low", d.EndWithLowPressure, clip);
            SetVar("pd-in-lowhigh", d.LowHigh, clip);
            SetVar("pd-header-maxslope", d.MaxSlope, clip);
            SetVar("pd-cutoff-etching", d.Etching, clip);
            // d.Time is published twice, here and as pd-cutoff-time below, so both names hold the
            // same number after this event.
            SetVar("pd-header-stationarypiercingtime", d.Time, clip);
            SetVar("pd-piercingmode", d.PiercingMode, clip);
            SetVar("pd-pierceside", d.Side, clip);
            SetVar("pd-speed-ramp", d.SpeedRamp, clip);
            SetVar("pd-tac", d.TACFlag, clip);
            SetVar("pd-cutoff-time", d.Time, clip);
            SetVar("pd-abrasive", d.UseAbrasive, clip);
            SetVar("pd-in-bevel", d.UseBevel, clip);
            SetVar("pd-in-bevel-tac", d.UseBevelTAC, clip);
            SetVar("pd-in-tac", d.UseTAC, clip);
            SetVar("pd-in-vacuum", d.VacuumAssist, clip);
            SetVar("pd-in-vacuumdelay", d.VacuumDelay, clip);
            SetVar("pd-wacode", d.WACode, clip);

            if(clip != null)
            {
                Clipboard.SetText(clip.ToString());
                MessageBox.Show("Variables copied to clipboard. Piercing");
            }

            TryCall("ON-PIERCING");
        }

        /// <summary>
        /// Sets no variables and has no dump block. PROGRAM-TAIL runs with whatever pd- values are
        /// still bound, which is usually those of the footer.
        /// </summary>
        public override void OnProcessFinal(ProcDataFinal d)
        {
            TryCall("PROGRAM-TAIL");
        }

        public override void OnQuality(ProcDataQuality d)
        {
            StringBuilder clip = null;

            // The flag and its negation are both published, so the script can test either without
            // calling not. For example, true gives pd-initial T and pd-initial-not nil.
            SetVar("pd-initial", d.InitialQuality, clip);
            SetVar("pd-initial-not", !d.InitialQuality, clip);
            // The enum is shifted to start at one. A Quality whose integer value is 0 reaches the
            // script as 1.
            SetVar("pd-quality", ((int)d.Quality) + 1, clip);
            // The straight-line feed of this quality replaces pd-feed until the next event that
            // sets it.
            SetVar("pd-feed", d.StraightFeed, clip);

            if(clip != null)
            {
                Clipboard.SetText(clip.ToString());
                MessageBox.Show("Variables copied to clipboard. Quality");
            }

            TryCall("ON-QUALITY");
        }

        /// <summary>
        /// Publishes a rapid move. It sets pd-C but not A or B, so pd-A and pd-B keep the values of
        /// the last line, arc or tilt.
        /// </summary>
        public override void OnRapid(ProcDataRapid d)
        {
            StringBuilder clip = null;

            SetVar("pd-C", d.C, clip);
            SetVar("pd-feed", d.Feed, clip);
            SetVar("pd-reason", d.Reason, clip);
            SetVar("pd-X", d.Pos.X, clip);
            SetVar("pd-Y", d.Pos.Y, clip);
            SetVar("pd-Z", d.Z, clip);

            if(clip != null)
            {
                Clipboard.SetText(clip.ToString());
                MessageBox.Show("Variables copied to clipboard. Rapid");
            }

            TryCall("ON-RAPID");
        }

        /// <summary>
        /// Sets no variables before ON-REWIND runs.
        /// </summary>
        public override void OnRewind(ProcDataRewind d)
        {
            StringBuilder clip = null;

            if(clip != null)
            {
                Clipboard.SetText(clip.ToString());
                MessageBox.Show("Variables copied to clipboard. Rewind");
            }

            TryCall("ON-REWIND");
        }

        /// <summary>
        /// Sets no variables before ON-ROTAX runs, even though the header publishes rotation-axis
        /// settings that the script can still read.
        /// </summary>
        public override void OnRotax(ProcDataRotax d)
        {
            StringBuilder clip = null;

            if(clip != null)
            {
                Clipboard.SetText(clip.ToString());
                MessageBox.Show("Variables copied to clipboard. Rotax");
            }

            TryCall("ON-ROTAX");
        }

        /// <summary>
        /// Sets no variables before ON-START-RAPID runs. The target of the rapid is only published
        /// later, by OnRapid.
        /// </summary>
        public override void OnStartRapid(ProcDataStartRapid d)
        {
            StringBuilder clip = null;

            if(clip != null)
            {
                Clipboard.SetText(clip.ToString());
                MessageBox.Show("Variables copied to clipboard. StartRapid");
            }

            TryCall("ON-START-RAPID");
        }

        /// <summary>
        /// Publishes a program stop. pd-conditional becomes T or nil, so the script can pick
        /// between its stop codes.
        /// </summary>
        public override void OnStop(ProcDataStop d)
        {
            StringBuilder clip = null;

            SetVar("pd-message", d.Message, clip);
            SetVar("pd-conditional", d.Conditional, clip);
            SetVar("pd-reason", d.Reason, clip);

            if(clip != null)
            {
                Clipboard.SetText(clip.ToString());
                MessageBox.Show("Variables copied to clipboard. Stop");
            }

            TryCall("ON-STOP");
        }

        /// <summary>
        /// Publishes engraved text. The attribute is stored under pd-drilling-attribute, the same
        /// name drilling and piercing use.
        /// </summary>
        public override void OnText(ProcDataText d)
        {
            StringBuilder clip = null;

            SetVar("pd-angle", d.Angle, clip);
            SetVar("pd-drilling-attribute", d.Attribute, clip);
            SetVar("pd-height", d.Height, clip);
            SetVar("pd-length", d.Length, clip);
            SetVar("pd-font", d.Font, clip);
            SetVar("pd-text", d.Text, clip);
            SetVar("pd-fonttype", d.FontType, clip);
            SetVar("pd-X", d.Center.X, clip);
            SetVar("pd-Y", d.Center.Y, clip);

            if(clip != null)
            {
                Clipboard.SetText(clip.ToString());
                MessageBox.Show("Variables copied to clipboard. Text");
            }

            TryCall("ON-TEXT");
        }

        /// <summary>
        /// Publishes a change of tilt only, A, B and C with the reason. The position variables are
        /// left as the last move set them.
        /// </summary>
        public override void OnTilt(ProcDataTilt d)
        {
            StringBuilder clip = null;

            SetVar("pd-A", d.A, clip);
            SetVar("pd-B", d.B, clip);
            SetVar("pd-C", d.C, clip);
            SetVar("pd-reason", d.Reason, clip);

            if(clip != null)
            {
                Clipboard.SetText(clip.ToString());
                MessageBox.Show("Variables copied to clipboard. Tilt");
            }

            TryCall("ON-TILT");
        }

        /// <summary>
        /// Publishes a tool-down. The sensor settings reuse the pd-header-sensor* names, so
        /// per-event sensor values replace the header's from here on. The function called is
        /// DO-TOOL-DOWN.
        /// </summary>
        public override void OnToolDown(ProcDataToolDown d)
        {
            StringBuilder clip = null;

            SetVar("pd-down-feed", d.ZFeed, clip);
            SetVar("pd-down-initdown", d.InitDown, clip);
            SetVar("pd-down-initpartwise", d.InitPartwise, clip);
            SetVar("pd-down-initpartwise", d.InitPartwise, clip);
            SetVar("pd-message", d.Message, clip);
            SetVar("pd-reason", d.Reason, clip);
            SetVar("pd-header-sensordist", d.SensorDist, clip);
            // If SensorMode is an enum, SetVar turns it into its integer value, matching the
            // explicit cast the header uses for the same name.
            SetVar("pd-header-sensormode", d.SensorMode, clip);
            SetVar("pd-header-sensorsec", d.SensorSec, clip);
            SetVar("pd-strokehead", d.PneumaticStroke, clip);
            SetVar("pd-Z", d.Z, clip);
            SetVar("pd-zmode", d.ZMode, clip);
            SetVar("pd-Zref", d.ZRef, clip);

            if(clip != null)
            {
                Clipboard.SetText(clip.ToString());
                MessageBox.Show("Variables copied to clipboard. ToolDown");
            }

            TryCall("DO-TOOL-DOWN");
        }

        /// <summary>
        /// Publishes a tool-up with its position in pd-X/pd-Y/pd-Z. The function called is
        /// DO-TOOL-UP, the same DO- naming used for tool-down and lead-out.
        /// </summary>
        public override void OnToolUp(ProcDataToolUp d)
        {
            StringBuilder clip = null;

            SetVar("pd-message", d.Message, clip);
            SetVar("pd-down-feed", d.ZFeed, clip);
            SetVar("pd-strokehead", d.PneumaticStroke, clip);
            SetVar("pd-reason", d.Reason, clip);
            SetVar("pd-X", d.X, clip);
            SetVar("pd-Y", d.Y, clip);
            SetVar("pd-Z", d.Z, clip);
            // If ZMode is an enum, the Enum branch of SetVar turns it into an integer, as for the
            // pd-zmode values set by the header and by tool-down.
            SetVar("pd-zmode", d.ZMode, clip);

            if(clip != null)
            {
                Clipboard.SetText(clip.ToString());
                MessageBox.Show("Variables copied to clipboard. ToolUp");
            }

            TryCall("DO-TOOL-UP");
        }

        #endregion
    }
}
