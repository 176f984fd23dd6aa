/*
 * Holds the state and number formatting shared by post-processors that turn processing events into
 * output text lines. A subclass overrides one On... handler per ProcData kind, builds each line
 * with the Format helpers and passes it to OutputLine, which appends to the list exposed by
 * Result. The constructor fixes the unit mode and the first line number once, so every later
 * FormatDist, FormatFeed and GetNextNText call depends on the machine and drawing given there.
 * Callers read Result after all events have been fed in.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Cam2d2.PostProcess {
    public abstract class PostProcessorAbstract {
        public readonly Machine2 Machine;
        public readonly Material2 Material;
        public readonly DALVEREX.DORROTRA.Drawing Drawing;
        public readonly ProcessUserOptions Options;
        /// <summary>
        /// True when distances and feeds are written in inches; set once in the constructor and not
        /// changed afterwards.
        /// </summary>
        public readonly bool InchOutput;
        /// <summary>
        /// Decimal places used by FormatPrice; subclasses can change it.
        /// </summary>
        protected int DecimalsCost = 2;
        /// <summary>
        /// Next number GetNextNText will emit; the constructor replaces the initial 1 with
        /// Machine.LineNumberStart.
        /// </summary>
        protected int CurrentNText = 1;
        /// <summary>
        /// Every output line in the order it was written.
        /// </summary>
        private List<string> result = new List<string>();

        public PostProcessorAbstract(DALVEREX.DORROTRA.Drawing drawing, Machine2 machine, Material2 material, ProcessUserOptions options) {
            Machine = machine;
            Material = material;
            Drawing = drawing;
            Options = options;
            this.InchOutput = ComputeIfOutputModeIsImperial(drawing, machine);
            CurrentNText = machine.LineNumberStart;
        }

        /// <summary>
        /// Unit choice: an explicit machine setting wins; any other value falls back to the unit
        /// system of the drawing passed in.
        /// </summary>
        public static bool ComputeIfOutputModeIsImperial(DALVEREX.DORROTRA.Drawing drawing, Machine2 machine) {
            // OutputUnit is stored as an int, so it is compared with the enum values cast to int.
            if (machine.OutputUnit == (int)OutputUnits.Millimeters) return false;
            else if (machine.OutputUnit == (int)OutputUnits.Inches) return true;
            else return (drawing.Variables.UnitSystem == DALVEREX.DORROTRA.UnitSystem.USInch);
        }

        /// <summary>
        /// Returns the live list that OutputLine appends to, not a copy, so lines written later
        /// also appear in a list that was read earlier.
        /// </summary>
        public virtual List<string> Result { get { return result;} }

        /// <summary>
        /// Builds a .NET custom numeric format from the resource prefix plus numdec placeholders:
        /// '#' drops trailing fractional zeros, while '0' always writes numdec digits. Invariant
        /// culture keeps '.' as the decimal separator whatever the system locale.
        /// </summary>
        public string FormatReal(double v, int numdec = 6, bool supressTrailingZeroes = false, bool supressTrailingDot = true) {
            string prefix;
            if (supressTrailingZeroes) prefix = Cam2d2ResStr.doubleformat0_ + new string('#', numdec);
            else prefix = Cam2d2ResStr.doubleformat0_ + new string('0', numdec);
            string s = v.ToString(prefix, CultureInfo.InvariantCulture);
            // When the dot is not suppressed and the value came out with no '.', the dot_ resource
            // is appended.
            if (!supressTrailingDot) {
                if (!s.Contains('.')) {
                    s += Cam2d2ResStr.dot_;
                }
            }
            return s;
        }

        public string FormatDist(double distMM) {
            // Input is always in millimeters; for inch output 50.8 mm becomes 2.0 before it is
            // formatted with the machine's movement decimals.
            if (InchOutput) distMM *= 1 / 25.4;
            return FormatReal(distMM, Machine.DecimalsMovement, Machine.SupressTrailingZeroes, Machine.SupressTrailingDots);
        }

        public string FormatAngle(double angleRadians) {
            // Radians to degrees: π/2 gives 90.
            double angle = (180.0 / Math.PI) * angleRadians;
            return FormatReal(angle, Machine.DecimalsAngles, Machine.SupressTrailingZeroes, Machine.SupressTrailingDots);
        }

        /// <summary>
        /// Delays and prices never get a trailing dot appended, whatever the machine setting.
        /// </summary>
        public string FormatDelay(double t) {
            return FormatReal(t, Machine.DecimalsDelay, Machine.SupressTrailingZeroes, true);
        }

        public string FormatPrice(double t) {
            return FormatReal(t, DecimalsCost, Machine.SupressTrailingZeroes, true);
        }

        public string FormatFeed(double feed) {
            // Feed is scaled by the same mm-to-inch factor as distances, so 2540 becomes 100.
            if (InchOutput) feed *= 1 / 25.4;
            return FormatReal(feed, Machine.DecimalsSpeed, Machine.SupressTrailingZeroes, true);
        }

        public string FormatMessage(string msg) {
            // With comments off an empty string is returned, so callers can concatenate the result
            // unconditionally.
            if (Options.AddComments) return Cam2d2ResStr.semicolon_ + msg;
            else return Cam2d2ResStr.empty;
        }

        public string FormatInt(int i) {
            return i.ToString(CultureInfo.InvariantCulture);
        }

        public string FormatInt(double d) {
            // The cast truncates toward zero: 2.9 gives 2 and -2.9 gives -2.
            return FormatInt((int)d);
        }

        /// <summary>
        /// Returns the current number, then advances by Machine.LineNumberIncrement; with start 10
        /// and increment 5, successive calls yield 10, 15 and 20 after the N_ prefix. When line
        /// numbers are off, the counter is left untouched.
        /// </summary>
        public string GetNextNText() {
            if (Machine.UseLineNumbers) {
                var s = Cam2d2ResStr.N_ + FormatInt(CurrentNText);
                CurrentNText += Machine.LineNumberIncrement;
                return s;
            }
            return Cam2d2ResStr.empty;
        }

        /// <summary>
        /// Single sink for output; overriding it redirects every line a subclass writes.
        /// </summary>
        public virtual void OutputLine(string line) {
            result.Add(line);
        }

        /// <summary>
        /// Each subclass must implement every handler below, even if it only writes a fixed line.
        /// </summary>
        public abstract void OnArc(ProcDataArc d);
        public abstract void OnChangeBarGram(ProcDataChangeBarGram d);
        public abstract void OnChangeMode(ProcDataChangeMode d);
        public abstract void OnChangeTool(ProcDataChangeTool d);
        public abstract void OnCutOff(ProcDataCutOff d);
        public abstract void OnDrilling(ProcDataDrilling d);
        public abstract void OnFooter(ProcDataFooter d);
        public abstract void OnProcessFinal(ProcDataFinal d);
        public abstract void OnFeedMode(ProcDataFeedMode d);
        public abstract void OnHeader(ProcDataHeader d);
        public abstract void OnInkjetText(ProcDataInkjetText d);
        public abstract void OnLine(ProcDataLine d);
        public abstract void OnMarkOn(ProcDataMarkOn d);
        public abstract void OnMeasure(ProcDataMeasure d);
        public abstract void OnBeginPart(ProcDataBeginPart d);
        public abstract void OnPiercing(ProcDataPiercing d);
        public abstract void OnQuality(ProcDataQuality d);
        public abstract void OnRapid(ProcDataRapid d);
        public abstract void OnRewind(ProcDataRewind d);
        public abstract void OnRotax(ProcDataRotax d);
        public abstract void OnStartRapid(ProcDataStartRapid d);
        public abstract void OnStop(ProcDataStop d);
        public abstract void OnTilt(ProcDataTilt d);
        public abstract void OnToolUp(ProcDataToolUp d);
        public abstract void OnToolDown(ProcDataToolDown d);
        public abstract void OnText(ProcDataText d);
    }

}
