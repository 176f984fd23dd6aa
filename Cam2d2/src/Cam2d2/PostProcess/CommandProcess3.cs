/*
 * Runs the post processor for the current drawing as a menu command. Execute gets the drawing, the
 * material and machine, and the cut order, and stops at the first of these it can't get. It then
 * asks GetUserOptions for the run's settings, wraps a PostProcessorLISP in a
 * PostProcessorSimTrans, and has a PreProcessor drive both over the cut order using the tool
 * radius. The lines the inner post processor collects in Result are joined and written to a
 * temporary file. GetUserOptions converts between the machine's millimetre values and display
 * units, and it builds each toggle through MakeToggle, which counts the visible ones to decide
 * whether a dialog appears at all.
 */
using System;
using System.Windows.Forms;

using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System.Globalization;
using GuppyGUI;
using System.IO;
using Cam2d2.Sim3d2;
using System.Text;
using System.Diagnostics;
using NetSpell.SpellChecker;
using Ionic.Zip;
using Button = GuppyGUI.Button;
using Label = GuppyGUI.Label;

namespace Cam2d2.PostProcess
{
    /// <summary>
    /// Menu command that asks the user for options, runs the post processor over the drawing's cut
    /// order, writes the program to a temporary file and opens it with the shell.
    /// </summary>
    public class CommandProcess3 : IUserCommand
    {
        /// <summary>
        /// Every early return leaves no file written; only the cut-order case and a failed run tell
        /// the user why.
        /// </summary>
        public void Execute()
        {

            Machine2 machine;
            Material2 material;
            EntityCutOrder sOrder1;

            // The drawing decides, together with the machine, whether output is imperial, and it
            // is what the post processor reads.
            Drawing drawing1 = CoreAPI.CurrentDrawing;
            if (drawing1 == null)
                return;

            if (!CamAPI.GetMatMac(out material, out machine))
                return;

            // The cut order depends on the machine, so this must come after GetMatMac.
            if (!Utils.GetCutOrder(out sOrder1, machine))
            {
                MessageBox.Show(ErpGlobal.Languages.Get("NoCutParamFound"));
                return;
            }

            // Imperial output switches the dialog to inches, so every value shown and typed is
            // converted; the returned options are in millimetres either way.
            bool machineModeIsImperial = PostProcessorAbstract.ComputeIfOutputModeIsImperial(drawing1, machine);

            // metric is the opposite of the machine's output mode, so inch output means inch
            // editing.
            ProcessUserOptions UserOption = GetUserOptions(material, machine, !machineModeIsImperial);

            // The post processor is built before the user has answered, so the null check below
            // only runs after it exists.
            PostProcessorAbstract post = new PostProcessorLISP(drawing1, machine, material, UserOption);

            // The pre-processor drives this wrapper, while the program text is read afterwards
            // from post, the inner post processor.
            PostProcessorSimTrans sim3dpost = new PostProcessorSimTrans(post);

            // Both arguments give the tool radius. For example, a 1.2 tool diameter gives 0.6 for
            // each.
            ProcessSettings Cs = new ProcessSettings(machine.ToolDiameter / 2, machine.ToolDiameter * 0.5);

            // A null here means the user cancelled the dialog.
            if (UserOption == null) return;

            PreProcessor PreP = new PreProcessor(sim3dpost, Cs, UserOption);

            string errorMessage;
            // On false, errorMessage holds the text shown to the user.
            bool result = PreP.RunPostprocessor(sOrder1, out errorMessage);

            if (!result)
            {
                MessageBox.Show(errorMessage);
                return;
            }

            System.Text.StringBuilder resultArray = new StringBuilder();

            // Each entry becomes one line, and AppendLine ends every line with the platform's
            // newline, the last one included.
            foreach (string s in post.Result)
            {
                resultArray.AppendLine(s);
            }

            String resultfile = ErpGlobal.MaskProvider.MaskName("controller.tmp");
            // WriteAllText replaces any existing file of that name and writes UTF-8 without a byte
            // order mark.
            File.WriteAllText(resultfile, resultArray.ToString());

            // Opens the file with whatever program the shell links to its extension.
            Process.Start(resultfile);


        }

        /// <summary>
        /// The init value codes two things. 0 and 3 hide the toggle, and 2 or more checks it. So 1
        /// is shown and unchecked, 2 is shown and checked, and 3 is hidden but checked. A hidden
        /// toggle gets no parent but still gives its value to the options.
        /// </summary>
        private Toggle MakeToggle(Window parent, string caption, int initval, ref int visibleToggleCount)
        {
            bool visible = initval != 0 && initval != 3;

            // visibleToggleCount is passed by ref, so one counter totals all the toggles of the
            // dialog.
            if (visible)
                ++visibleToggleCount;

            // Checked depends on the value alone, so 3 gives a checked toggle the user never sees;
            // any value above 3 is shown and checked, and a negative value is shown and unchecked.
            return new Toggle(visible ? parent : null, caption) { Checked = initval >= 2 };
        }

        /// <summary>
        /// Returns null on cancel.
        /// </summary>
        private ProcessUserOptions GetUserOptions(Material2 material, Machine2 machine, bool metric)
        {

            // Builds every control first and shows the window only when a toggle is visible;
            // whenever the method does not return null, the options read the controls, shown or
            // not.
            Window window = new Window(machine.Name) { DecorationFlags = DecorationFlags.None, Margin = new Margin(8) };

            int visibleToggleCount = 0;

            // setup conversion for metric/imperial

            double toMM = metric ? 1 : 25.4;
            // Stored values are in millimetres. toEditValue turns them into display units, and
            // toMM turns what the user typed back. For example, 25.4 mm shows as 1.0000 in.
            double toEditValue = metric ? 1 : 0.03937007874015748;

            // make the edit fields for the AWJ machine

            if (machine.Type == MachineType.AWJ)
            {
                // The AWJ frame only shows values; nothing in it feeds the returned options.
                Frame awjframe = new Frame(window, ErpGlobal.Languages.Get("AWJData"));
                awjframe.ExpandX = true;

                Frame f = new Frame(awjframe, null, false) { ChildrenExpandX = false, Align = LayoutAlign.West, WrapCount = 2 };

                new Label(f, ErpGlobal.Languages.Get("TotalCorrection") + ':') { Align = LayoutAlign.East };
                new Label(f, Format.RealToString(machine.GetAWJSpeedFactor(), 2));
                new Label(f, ErpGlobal.Languages.Get("Pressure") + ':') { Align = LayoutAlign.East };
                // Pressure is shown in whole bar, or converted at 14.50326 psi per bar; the int
                // cast drops the fraction, so 4000 bar shows as 58013 psi.
                if (metric)
                    new Label(f, ((int)machine.AWJPressure).ToString() + ' ' + ErpGlobal.Languages.Get("bar"));
                else
                    new Label(f, ((int)(machine.AWJPressure * 14.50326)).ToString() + ' ' + ErpGlobal.Languages.Get("psi"));
                new Label(f, ErpGlobal.Languages.Get("Flow") + ':') { Align = LayoutAlign.East };
                // Metric flow is shown as a whole number; imperial flow is divided by 453.5924
                // grams per pound and shown with two decimals, so 400 shows as 0.88.
                if (metric)
                    new Label(f, ((int)machine.AWJAbrasiveFlow).ToString() + ' ' + ErpGlobal.Languages.Get("gMinStd"));
                else
                    new Label(f, Format.RealToString(machine.AWJAbrasiveFlow / 453.5924, 2) + ' ' + ErpGlobal.Languages.Get("lbsMin"));

                // This spacer is added only for AWJ machines, after their frame.
                new Fill(window) { Height = 8 };
            }


            Frame tmpframe = new Frame(window, null, false) { ChildrenExpandX = false, Align = LayoutAlign.Center, WrapCount = 3 };

            new Label(tmpframe, LTF.ToolDiameter) { Align = LayoutAlign.East };

            // Shown with three decimals in millimetres or four in inches, so a 1.2 mm diameter
            // shows as 0.0472.
            Edit editToolDiameter = new Edit(tmpframe) { Text = Format.RealToString(machine.ToolDiameter * toEditValue, metric ? 3 : 4) };
            new Label(tmpframe, metric ? ErpGlobal.Languages.Get("mm") : ErpGlobal.Languages.Get("in"));

            new Label(tmpframe, LTF.Underlay) { Align = LayoutAlign.East };

            // ZStandOff fills the Underlay field, and the returned options carry its final text as
            // Underlay.
            Edit editUnderlay = new Edit(tmpframe) { Text = Format.RealToString(machine.ZStandOff * toEditValue, metric ? 3 : 4) };
            new Label(tmpframe, metric ? ErpGlobal.Languages.Get("mm") : ErpGlobal.Languages.Get("in"));

            new Fill(window) { Height = 8 };

            // make the toggles

            var cbVoidPressureInit = MakeToggle(window, ErpGlobal.Languages.Get("NoPressureStart"), machine.SkipPressureInit, ref visibleToggleCount);
            // Toggles are added to the window in the order they are made here, and each one's
            // Checked state feeds one option in the object returned below, so a new toggle needs
            // an entry in both places.
            var cbAWJStartPumpAutoI = MakeToggle(window, ErpGlobal.Languages.Get("StartPumpAutImmediately"), machine.AWJStartPumpAutoI, ref visibleToggleCount);

            var cbVoidPressureChanges = MakeToggle(window, ErpGlobal.Languages.Get("NoPressureChange"), machine.SkipPressureChanges, ref visibleToggleCount);
            var cbVoidAbrasiveFlowChanges = MakeToggle(window, ErpGlobal.Languages.Get("NoAbrasiveFlowChange"), machine.SkipAbrasiveFlowChanges, ref visibleToggleCount);
            var cbPiercingAlways = MakeToggle(window, ErpGlobal.Languages.Get("AlwaysPierce"), machine.PiercingAlways, ref visibleToggleCount);
            var cbSerialProduction = MakeToggle(window, ErpGlobal.Languages.Get("SerialProductionMode"), machine.SerialProduction, ref visibleToggleCount);
            var cbAWJStopPumpAutoI = MakeToggle(window, ErpGlobal.Languages.Get("StopPumpAutomatically"), machine.AWJStopPumpAutoI, ref visibleToggleCount);
            var cbVoidToolInit = MakeToggle(window, ErpGlobal.Languages.Get("NoToolInitFile"), machine.SkipToolInit, ref visibleToggleCount);
            var cbStoppAfterFirstCut = MakeToggle(window, ErpGlobal.Languages.Get("StopAfterFirstToolpath"), machine.StopAfterFirstCut, ref visibleToggleCount);
            var cbAWJStopAfterFirstPart = MakeToggle(window, ErpGlobal.Languages.Get("StopAfterFirstPartOrObject"), machine.StopAfterFirstPartI, ref visibleToggleCount);
            var cbAddComments = MakeToggle(window, ErpGlobal.Languages.Get("AddComments"), machine.AddCommentsI, ref visibleToggleCount);
            var cbViewOutputFile = MakeToggle(window, ErpGlobal.Languages.Get("ViewOutputFiles"), machine.ViewOutputFileI, ref visibleToggleCount);

            // These toggles control moves between positions and read their machine values with the
            // same 0 to 3 code as the ones above.
            var cbLiftZBetweenDrillings = MakeToggle(window, ErpGlobal.Languages.Get("MoveToInitBetweenDrill"), machine.DrillLiftZI, ref visibleToggleCount);
            var cbLiftZBetweenEtching = MakeToggle(window, ErpGlobal.Languages.Get("MoveToInitBetweenEtch"), machine.MarkingLiftZI, ref visibleToggleCount);
            var cbInkjetMarking = MakeToggle(window, ErpGlobal.Languages.Get("InkjetMarking"), machine.MarkingInkjet, ref visibleToggleCount);
            var cbLiftZBetweenPiercing = MakeToggle(window, ErpGlobal.Languages.Get("MoveToInitBetweenPierce"), machine.PiercingLiftZI, ref visibleToggleCount);
            var cbLiftZBetweenCutting = MakeToggle(window, ErpGlobal.Languages.Get("MoveToInitBetweenCutting"), machine.CuttingLiftZ, ref visibleToggleCount);
            var cbLiftZBetweenParts = MakeToggle(window, ErpGlobal.Languages.Get("MoveToInitBetweenParts"), machine.CuttingLiftZParts, ref visibleToggleCount);
            var cbPneumaticStrokeDrilling = MakeToggle(window, ErpGlobal.Languages.Get("ExtendRetractDrill"), machine.DrillPneumatic, ref visibleToggleCount);
            var cbPneumaticStrokeEtching = MakeToggle(window, ErpGlobal.Languages.Get("ExtendRetractEtch"), machine.MarkingPneumatic, ref visibleToggleCount);
            var cbPneumaticStrokePiercing = MakeToggle(window, ErpGlobal.Languages.Get("ExtendRetractPierce"), machine.PiercingPneumatic, ref visibleToggleCount);
            var cbPneumaticStrokeCutting = MakeToggle(window, ErpGlobal.Languages.Get("ExtendRetractCutting"), machine.CuttingPneumatic, ref visibleToggleCount);
            var cbUseTAC = MakeToggle(window, ErpGlobal.Languages.Get("AutomaticTiltControl"), machine.TAC, ref visibleToggleCount);

            var cbRotaryAxisPrefered = MakeToggle(window, ErpGlobal.Languages.Get("OptimalRotaryAxisPositioning"), machine.Tube6AxisPrefere, ref visibleToggleCount);

            var cbParkingPosition = MakeToggle(window, ErpGlobal.Languages.Get("UseHomePosition"), machine.UseParking, ref visibleToggleCount);

            var cbMakeBackup = MakeToggle(window, ErpGlobal.Languages.Get("CopyControllerDataToBackupFolder"), machine.OutputMakeBackupI, ref visibleToggleCount);

            // When no toggle is visible the dialog is never shown, and the options come straight
            // from the machine values and the edit fields' starting text.
            if (visibleToggleCount > 0)
            {
                new Fill(window) { Height = 8 };

                Frame controllpanel = new Frame(window, null, false) { ExpandX = true, Vertical = false };
                new Fill(controllpanel) { ExpandX = true };
                // The OK button's response is the string the check after ShowModal looks for;
                // Cancel carries null, as Escape does.
                new Button(controllpanel, LTF.OK) { Response = "OK", Default = true, UniformWidth = true };
                new Button(controllpanel, LTF.Cancel) { Response = null, UniformWidth = true };
                new Fill(controllpanel) { ExpandX = true };

                // Escape closes with a null response, which counts as a cancel.
                window.EvRawKeyDown += delegate (GuppyKeyArgs e) { if (e.Key.KeyCode == KeyCode.KC_Escape) window.Close(null); };

                // Shared by both fields: each EvEnter overwrites it, so it holds the text of
                // whichever field was entered last.
                string entryValue = null;

                // The text is saved on entry so that invalid input can be put back to its last
                // value.
                editToolDiameter.EvEnter += delegate (GuppyEventArgs e) { entryValue = editToolDiameter.Text; editToolDiameter.SelectAll(); };
                editUnderlay.EvEnter += delegate (GuppyEventArgs e) { entryValue = editUnderlay.Text; editUnderlay.SelectAll(); };

                // Runs when the field is validated and checks the value in millimetres against the
                // machine's MaxToolDiameter.
                editToolDiameter.EvValidating += delegate (GuppyEventArgs e)
                {
                    double value;
                    string message = null;

                    // Parsing is culture-invariant, and NumberStyles.Float allows no group
                    // separators, so a decimal point is needed in any locale and 1,5 is refused as
                    // incorrect input.
                    if (double.TryParse(((Edit)e.Sender).Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    {
                        // Checks run in millimetres: in inch mode 0.05 becomes 1.27 before it is
                        // compared.
                        value *= toMM;

                        // A value below zero or above the machine's maximum is refused; the
                        // maximum in the message is shown in display units with three decimals, so
                        // a 2 mm maximum reads 0.079 in inch mode.
                        if (value < 0)
                            message = ErpGlobal.Languages.Get("ToolPathIsNegative");
                        // The small tolerance stops a value entered at exactly the maximum from
                        // failing through rounding when it is converted from inches.
                        if (value > machine.MaxToolDiameter + 0.000001)
                            message = ErpGlobal.Languages.Get("ToolPathTooLarge") + " " + Format.RealToString(machine.MaxToolDiameter * toEditValue, 3);
                    }
                    else
                        message = ErpGlobal.Languages.Get("IncorrectInput");

                    // On refusal the field gets back the text saved on entry and selects it, so
                    // the rejected text does not stay in the field.
                    if (message != null)
                    {
                        MessageBox.Show(message);
                        editToolDiameter.Text = entryValue;
                        editToolDiameter.SelectAll();
                    }
                };

                // Follows the same pattern as the diameter check, but against a fixed range rather
                // than a machine value.
                editUnderlay.EvValidating += delegate (GuppyEventArgs e)
                {
                    double value;
                    string message = null;

                    if (double.TryParse(((Edit)e.Sender).Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    {
                        // In inch mode, -0.1 becomes -2.54 mm, which is inside the range.
                        value *= toMM;

                        // Limits are in millimetres. A negative stand-off down to -3 is allowed.
                        const double min = -3;
                        const double max = 800;

                        // In inch mode the message shows the range as -0.118 and 31.496, the
                        // millimetre limits converted and given with three decimals.
                        if (value < min || value > max)
                            message = ErpGlobal.Languages.Get("OutsideRange") + ' ' + Format.RealToString(min * toEditValue, 3, false) + ' ' + ErpGlobal.Languages.Get("And") + ' ' + Format.RealToString(max * toEditValue, 3, false);
                    }
                    else
                        message = ErpGlobal.Languages.Get("IncorrectInput");

                    if (message != null)
                    {
                        MessageBox.Show(message);
                        editUnderlay.Text = entryValue;
                        editUnderlay.SelectAll();
                    }
                };

                // show the window and wait for the ok or cancel button

                string res = window.ShowModal() as string;

                // Cancel, Escape and closing the window all give a null response.
                if (res == null || res != "OK")
                    return null;

            }

            // Both numbers are parsed again from the fields' final text and converted to
            // millimetres. When the window was not shown, that text is the machine value as
            // formatted above, so in inch mode a 1.2 mm diameter comes back as 0.0472 × 25.4 =
            // 1.19888 mm.
            return new ProcessUserOptions()
            {
                // general

                SkipPressureInit = cbVoidPressureInit.Checked,
                StartPumpAutomatically = cbAWJStartPumpAutoI.Checked,
                SkipPressureChanges = cbVoidPressureChanges.Checked,
                SkipAbrasiveFlowChanges = cbVoidAbrasiveFlowChanges.Checked,
                PiercingAlways = cbPiercingAlways.Checked,
                SerialProduction = cbSerialProduction.Checked,
                StopPumpAutomatically = cbAWJStopPumpAutoI.Checked,
                SkipToolInit = cbVoidToolInit.Checked,
                StopAfterFirstCut = cbStoppAfterFirstCut.Checked,
                StopAfterFirstPart = cbAWJStopAfterFirstPart.Checked,
                AddComments = cbAddComments.Checked,
                ViewOutputFile = cbViewOutputFile.Checked,

                // between positions
                LiftZBetweenDrillings = cbLiftZBetweenDrillings.Checked,
                LiftZBetweenEtching = cbLiftZBetweenEtching.Checked,
                InkjetMarking = cbInkjetMarking.Checked,
                LiftZBetweenPiercing = cbLiftZBetweenPiercing.Checked,
                LiftZBetweenCutting = cbLiftZBetweenCutting.Checked,
                LiftZBetweenParts = cbLiftZBetweenParts.Checked,
                PneumaticStrokeDrilling = cbPneumaticStrokeDrilling.Checked,
                PneumaticStrokeEtching = cbPneumaticStrokeEtching.Checked,
                PneumaticStrokePiercing = cbPneumaticStrokePiercing.Checked,
                PneumaticStrokeCutting = cbPneumaticStrokeCutting.Checked,
                UseTAC = cbUseTAC.Checked,

                RotaryAxisPrefered = cbRotaryAxisPrefered.Checked,

                EndWithParkingPosition = cbParkingPosition.Checked,

                CopyToBackupFolder = cbMakeBackup.Checked,

                Underlay = double.Parse(editUnderlay.Text, CultureInfo.InvariantCulture) * toMM,
                ToolDiameter = double.Parse(editToolDiameter.Text, CultureInfo.InvariantCulture) * toMM
            };
        }

        /// <summary>
        /// Besides giving the name and id, it passes the id to CommandCustom.Add; shortkey is left
        /// as the caller passed it.
        /// </summary>
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Process;
            // The id must stay the same, because it is the key the command is registered under.
            unique_id = "Cam2d2.PostProcess.CommandProcess3";

            CommandCustom.Add(unique_id);
        }



    }



}
