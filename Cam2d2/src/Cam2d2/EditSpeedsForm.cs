/*
 * Edits, in place, the cutting speed settings of a material's selected thickness for five quality
 * levels: XRough, Rough, Medium, Fine and XFine. These map to index 0 to 4 of the
 * AWJHighFac/AWJLowFac properties and of StepFac. Apply snapshots the settings, shows the dialog
 * and restores the snapshot unless it closes with OK. On load, ConvertAuto normalizes the factors,
 * SetDefaults computes each editor's default under temporarily neutral settings, and PopulateEdits
 * fills the editors from the stored factors. Validated handlers turn each edited absolute value
 * back into a stored factor and refresh the editors that depend on it.
 */
#region Using directives) {
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
#endregion
namespace Cam2d2
{
    public partial class EditSpeedsForm : Form, DALVEREX.DORROTRA.IHelpIDOverride
    {
        /// <summary>
        /// The material whose SelectedThickness the handlers read and write directly, with no local
        /// copy, so cancelling relies on the snapshot taken in Apply.
        /// </summary>
        private Material2 mat;
        /// <summary>
        /// Passed along with mat to the feed, speed and TAC calculations.
        /// </summary>
        private Machine2 mac;
        /// <summary>
        /// Created in the Load handler after ConvertAuto; the Validated handlers call fm.TVL, so
        /// they depend on Load having run first.
        /// </summary>
        private FormulaMaterial fm;
        /// <summary>
        /// Help key required by IHelpIDOverride, looked up through the translator by numeric id on
        /// every read.
        /// </summary>
        public string HelpID
        {
            get
            {
                return Translator.GetString(525914);
            }
        }
        /// <summary>
        /// Scratch outputs of fm.TVL shared by all the handlers; each call overwrites them, and
        /// only tac is passed on, to TACAngle.
        /// </summary>
        double tac, voc, lag;
        /// <summary>
        /// Editor whose default value DefPanel is showing, or null while the panel is hidden;
        /// panel2_MouseClick copies that default into it.
        /// </summary>
        UniEdit CurDef;
        /// <summary>
        /// Per-quality multipliers, index 0 to 4 for XRough to XFine; every acc/dec distance is
        /// Thickness × StepFac[i] × stored factor, so the list must hold at least five entries.
        /// </summary>
        List<double> StepFac = new List<double>();
        /// <summary>
        /// Only stores references and sets up the controls; no feed is read until the Load handler
        /// runs.
        /// </summary>
        public EditSpeedsForm(Material2 mat, Machine2 mac, bool allow_tacadjust)
        {
            InitializeComponent();
            // Runs after InitializeComponent, since translation needs the controls to exist.
            Translator.TranslateForm(this, true);

            this.mat = mat;
            this.mac = mac;
            // Replaces the empty initial list; StepFac is not reassigned afterwards, so the
            // multipliers stay fixed for the life of the form.
            StepFac = Material2.AccDecFactors();
            // When TAC adjustment is not allowed, the editor and its label are disabled but
            // PopulateEdits still shows the stored value.
            if (!allow_tacadjust)
            {
                TACAdjustment.Enabled = label25.Enabled = false;
            }
        }
        /// <summary>
        /// Shows the dialog modally and returns true on OK. Because the form edits
        /// mat.SelectedThickness in place, it first snapshots the AWJ factors, the converted and
        /// automatic flags, TAC adjustment, arc factor and corner data. On any other result it
        /// writes those back and returns false. Only the values captured here are restored; other
        /// fields the handlers write keep their new values.
        /// </summary>
        public static bool Apply(Material2 mat, Machine2 mac, bool allow_tacadj)
        {
            // Captured before the form is created, because the form's Load handler already changes
            // these fields through ConvertAuto.
            double old_XRLowFac = mat.SelectedThickness.AWJLowFac0;
            double old_FLowFac = mat.SelectedThickness.AWJLowFac1;
            double old_MLowFac = mat.SelectedThickness.AWJLowFac2;
            double old_RLowFac = mat.SelectedThickness.AWJLowFac3;
            double old_XFLowFac = mat.SelectedThickness.AWJLowFac4;
            double old_XRHighFac = mat.SelectedThickness.AWJHighFac0;
            double old_FHighFac = mat.SelectedThickness.AWJHighFac1;
            double old_MHighFac = mat.SelectedThickness.AWJHighFac2;
            double old_RHighFac = mat.SelectedThickness.AWJHighFac3;
            double old_XFHighFac = mat.SelectedThickness.AWJHighFac4;
            bool old_converted = mat.SelectedThickness.AWJConverted;
            bool old_auto = mat.SelectedThickness.AWJAutomatic;
            double oldTAC = mat.SelectedThickness.TACAdjustment;
            double oldArc = mat.SelectedThickness.ArcFac;
            // SaveCorners returns the corner data as an array that LoadCorners below takes back.
            double[] oldcorners = mat.SelectedThickness.SaveCorners();
            // The using block disposes the form on both paths, before any restore happens.
            using (EditSpeedsForm f = new EditSpeedsForm(mat, mac, allow_tacadj))
            {
                // OK keeps every change the handlers made, including those from ConvertAuto.
                if (f.ShowDialog() == DialogResult.OK)
                    return true;
            }

            // Reached on Cancel or any other close; this also undoes the AWJConverted and
            // AWJAutomatic changes made by ConvertAuto in the Load handler.
            mat.SelectedThickness.LoadCorners(oldcorners);
            mat.SelectedThickness.AWJLowFac0 = old_XRLowFac;
            mat.SelectedThickness.AWJLowFac1 = old_FLowFac;
            mat.SelectedThickness.AWJLowFac2 = old_MLowFac;
            mat.SelectedThickness.AWJLowFac3 = old_RLowFac;
            mat.SelectedThickness.AWJLowFac4 = old_XFLowFac;
            mat.SelectedThickness.AWJHighFac0 = old_XRHighFac;
            mat.SelectedThickness.AWJHighFac1 = old_FHighFac;
            mat.SelectedThickness.AWJHighFac2 = old_MHighFac;
            mat.SelectedThickness.AWJHighFac3 = old_RHighFac;
            mat.SelectedThickness.AWJHighFac4 = old_XFHighFac;
            mat.SelectedThickness.AWJAutomatic = old_auto;
            mat.SelectedThickness.AWJConverted = old_converted;
            mat.SelectedThickness.TACAdjustment = oldTAC;
            mat.SelectedThickness.ArcFac = oldArc;
            return false;
        }
        /// <summary>
        /// Order matters: ConvertAuto rewrites the AWJ factors, fm must exist before any TAC angle
        /// is computed, and SetDefaults must restore the settings it resets before PopulateEdits
        /// reads them.
        /// </summary>
        private void EditSpeedsForm_Load(object sender, EventArgs e)
        {
            // Placeholders until UniEdit_Enter fills in the computed acceleration.
            label21.Text = " V = ";
            label22.Text = " V = ";


            // No editor has focus yet, so no default is offered.
            DefPanel.Visible = false;
            CurDef = null;

            // Runs on every opening; after the first conversion of a thickness it only clears
            // AWJAutomatic.
            ConvertAuto(mat, mac);
            // Built after ConvertAuto has updated mat.
            fm = new FormulaMaterial(mat, mac);
            // Sets DefaultValue on the editors and puts the fields it snapshots back as they were.
            this.SetDefaults();
            // Fills the current values last, after the defaults are set and the settings restored.
            this.PopulateEdits();
        }
        /// <summary>
        /// Turns the tac value from fm.TVL into the angle shown in the TAC editors. tac is the
        /// width difference of the kerf, so each side leans by half of it: the angle is the
        /// arctangent of half tac over the thickness, in degrees, with the sign flipped.
        /// Example: thickness 10 and tac 1 give atan(0.05), 2.86°, shown as -2.86.
        /// </summary>
        private double TACAngle(double tac)
        {
            double T = mat.Thickness;
            double V = tac;
            // A near-zero thickness would make tac divided by thickness blow up, so the angle is
            // reported as 0.
            if (Math.Abs(T) < 1.0e-6)
                return 0.0;
            double vt = V / T;
            // A ratio within 1e-6 of zero is treated as a straight cut rather than a tiny signed
            // angle.
            if (Math.Abs(vt) <= 1.0e-6)
                return 0.0;
            return -Math.Atan(vt * 0.5) * 180.0 / Math.PI;
        }
        /// <summary>
        /// Fills every value editor from the current stored settings. Feeds come from
        /// Abrasive.GetFeed, which the Validated handlers rely on to reflect the current AWJ
        /// factors. Corner speeds are the low feed times the corner factor, acc/dec distances are
        /// Thickness × StepFac × factor, and percentages are factor × 100. Steps come from
        /// CalcSteps and TAC angles from fm.TVL via TACAngle. Nothing is written back to mat.
        /// </summary>
        private void PopulateEdits()
        {
            // Built anew on each call so it sees the factors as they are now.
            Abrasive ab = new Abrasive(mat, mac);
            // Arc factor and TAC adjustment are shown as stored, without conversion.
            TACAdjustment.Value = mat.SelectedThickness.TACAdjustment;
            ArcFactor.Value = mat.SelectedThickness.ArcFac;

            // XRough uses index 0 of StepFac and of the AWJ factors.
            AbrQual q = ab.GetFeed(Quality.XRough, mat.Thickness, false);
            XRoughHigh.Value = q.High;
            XRoughLow.Value = q.Low;
            // For example, low feed 400 and inner factor 0.5 give a corner speed of 200.
            XRoughCorner.Value = q.Low * mat.SelectedThickness.XRCornerFactorInner;
            XRoughOuterCorner.Value = q.Low * mat.SelectedThickness.XRCornerFactorOuter;
            // For example, thickness 10, StepFac[0] 2 and factor 1.5 give 30; XRoughAcc_Validated
            // reverses this as 30 / (10 × 2).
            XRoughAcc.Value = mat.Thickness * StepFac[0] * mat.SelectedThickness.XROuterCornerAccFactor;
            XRoughDec.Value = mat.Thickness * StepFac[0] * mat.SelectedThickness.XROuterCornerDecFactor;
            XRoughAccCorner.Value = mat.Thickness * StepFac[0] * mat.SelectedThickness.XRInnerCornerAccFactor;
            XRoughDecCorner.Value = mat.Thickness * StepFac[0] * mat.SelectedThickness.XRInnerCornerDecFactor;
            // A stored factor of 1.0 shows as 100.
            XRoughHighFac.Value = mat.SelectedThickness.AWJHighFac0 * 100.0;
            XRoughLowFac.Value = mat.SelectedThickness.AWJLowFac0 * 100.0;

            // Uses the stored step factor, not a stored step count.
            XRoughSteps.Value = CalcSteps(XRoughHigh.Value, XRoughLow.Value, mat.SelectedThickness.XRStepFactor);

            // The first TVL call, at the high feed, gives the high-feed angle; the second
            // overwrites tac with the low-feed result.
            fm.TVL(mat.Thickness, XRoughHigh.Value, out tac, out voc, out lag);
            XRoughTAC.Value = TACAngle(tac);
            fm.TVL(mat.Thickness, XRoughLow.Value, out tac, out voc, out lag);
            XRoughTACLow.Value = TACAngle(tac);


            // Rough: the same formulas with index 1.
            q = ab.GetFeed(Quality.Rough, mat.Thickness, false);
            RoughHigh.Value = q.High;
            RoughLow.Value = q.Low;
            RoughCorner.Value = q.Low * mat.SelectedThickness.RCornerFactorInner;
            RoughOuterCorner.Value = q.Low * mat.SelectedThickness.RCornerFactorOuter;
            RoughAcc.Value = mat.Thickness * StepFac[1] * mat.SelectedThickness.ROuterCornerAccFactor;
            RoughDec.Value = mat.Thickness * StepFac[1] * mat.SelectedThickness.ROuterCornerDecFactor;
            RoughAccCorner.Value = mat.Thickness * StepFac[1] * mat.SelectedThickness.RInnerCornerAccFactor;
            RoughDecCorner.Value = mat.Thickness * StepFac[1] * mat.SelectedThickness.RInnerCornerDecFactor;
            RoughHighFac.Value = mat.SelectedThickness.AWJHighFac1 * 100.0;
            RoughLowFac.Value = mat.SelectedThickness.AWJLowFac1 * 100.0;
            fm.TVL(mat.Thickness, RoughHigh.Value, out tac, out voc, out lag);
            RoughTAC.Value = TACAngle(tac);
            fm.TVL(mat.Thickness, RoughLow.Value, out tac, out voc, out lag);
            RoughTACLow.Value = TACAngle(tac);

            RoughSteps.Value = CalcSteps(RoughHigh.Value, RoughLow.Value, mat.SelectedThickness.RStepFactor);

            // Medium: the same formulas with index 2.
            q = ab.GetFeed(Quality.Medium, mat.Thickness, false);
            MediumHigh.Value = q.High;
            MediumLow.Value = q.Low;
            MediumCorner.Value = q.Low * mat.SelectedThickness.MCornerFactorInner;
            MediumOuterCorner.Value = q.Low * mat.SelectedThickness.MCornerFactorOuter;
            MediumAcc.Value = mat.Thickness * StepFac[2] * mat.SelectedThickness.MOuterCornerAccFactor;
            MediumDec.Value = mat.Thickness * StepFac[2] * mat.SelectedThickness.MOuterCornerDecFactor;
            MediumAccCorner.Value = mat.Thickness * StepFac[2] * mat.SelectedThickness.MInnerCornerAccFactor;
            MediumDecCorner.Value = mat.Thickness * StepFac[2] * mat.SelectedThickness.MInnerCornerDecFactor;
            MediumHighFac.Value = mat.SelectedThickness.AWJHighFac2 * 100.0;
            MediumLowFac.Value = mat.SelectedThickness.AWJLowFac2 * 100.0;
            fm.TVL(mat.Thickness, MediumHigh.Value, out tac, out voc, out lag);
            MediumTAC.Value = TACAngle(tac);
            fm.TVL(mat.Thickness, MediumLow.Value, out tac, out voc, out lag);
            MediumTACLow.Value = TACAngle(tac);

            MediumSteps.Value = CalcSteps(MediumHigh.Value, MediumLow.Value, mat.SelectedThickness.MStepFactor);

            // Fine: the same formulas with index 3.
            q = ab.GetFeed(Quality.Fine, mat.Thickness, false);
            FineHigh.Value = q.High;
            FineLow.Value = q.Low;
            FineCorner.Value = q.Low * mat.SelectedThickness.FCornerFactorInner;
            FineOuterCorner.Value = q.Low * mat.SelectedThickness.FCornerFactorOuter;
            FineAcc.Value = mat.Thickness * StepFac[3] * mat.SelectedThickness.FOuterCornerAccFactor;
            FineDec.Value = mat.Thickness * StepFac[3] * mat.SelectedThickness.FOuterCornerDecFactor;
            FineAccCorner.Value = mat.Thickness * StepFac[3] * mat.SelectedThickness.FInnerCornerAccFactor;
            FineDecCorner.Value = mat.Thickness * StepFac[3] * mat.SelectedThickness.FInnerCornerDecFactor;
            FineHighFac.Value = mat.SelectedThickness.AWJHighFac3 * 100.0;
            FineLowFac.Value = mat.SelectedThickness.AWJLowFac3 * 100.0;
            fm.TVL(mat.Thickness, FineHigh.Value, out tac, out voc, out lag);
            FineTAC.Value = TACAngle(tac);
            fm.TVL(mat.Thickness, FineLow.Value, out tac, out voc, out lag);
            FineTACLow.Value = TACAngle(tac);

            FineSteps.Value = CalcSteps(FineHigh.Value, FineLow.Value, mat.SelectedThickness.FStepFactor);

            // XFine: the same formulas with index 4.
            q = ab.GetFeed(Quality.XFine, mat.Thickness, false);
            XFineHigh.Value = q.High;
            XFineLow.Value = q.Low;
            XFineCorner.Value = q.Low * mat.SelectedThickness.XFCornerFactorInner;
            XFineOuterCorner.Value = q.Low * mat.SelectedThickness.XFCornerFactorOuter;
            XFineAcc.Value = mat.Thickness * StepFac[4] * mat.SelectedThickness.XFOuterCornerAccFactor;
            XFineDec.Value = mat.Thickness * StepFac[4] * mat.SelectedThickness.XFOuterCornerDecFactor;
            XFineAccCorner.Value = mat.Thickness * StepFac[4] * mat.SelectedThickness.XFInnerCornerAccFactor;
            XFineDecCorner.Value = mat.Thickness * StepFac[4] * mat.SelectedThickness.XFInnerCornerDecFactor;
            XFineHighFac.Value = mat.SelectedThickness.AWJHighFac4 * 100.0;
            XFineLowFac.Value = mat.SelectedThickness.AWJLowFac4 * 100.0;

            fm.TVL(mat.Thickness, XFineHigh.Value, out tac, out voc, out lag);
            XFineTAC.Value = TACAngle(tac);
            fm.TVL(mat.Thickness, XFineLow.Value, out tac, out voc, out lag);
            XFineTACLow.Value = TACAngle(tac);
            XFineSteps.Value = CalcSteps(XFineHigh.Value, XFineLow.Value, mat.SelectedThickness.XFStepFactor);
        }

        /// <summary>
        /// Computes the value each editor would show under neutral settings and stores it as the
        /// editor's DefaultValue, which the default panel offers. It snapshots the same fields
        /// Apply does and sets TAC adjustment to 0, arc factor and every AWJ factor to 1, and the
        /// corners to their defaults. It then runs the PopulateEdits formulas against DefaultValue
        /// instead of Value and restores the snapshot. Step and acc/dec factors are read as stored,
        /// so their defaults depend on what SetDefaultCorners resets.
        /// </summary>
        private void SetDefaults()
        {
            double old_XRLowFac = mat.SelectedThickness.AWJLowFac0;
            double old_FLowFac = mat.SelectedThickness.AWJLowFac1;
            double old_MLowFac = mat.SelectedThickness.AWJLowFac2;
            double old_RLowFac = mat.SelectedThickness.AWJLowFac3;
            double old_XFLowFac = mat.SelectedThickness.AWJLowFac4;
            double old_XRHighFac = mat.SelectedThickness.AWJHighFac0;
            double old_FHighFac = mat.SelectedThickness.AWJHighFac1;
            double old_MHighFac = mat.SelectedThickness.AWJHighFac2;
            double old_RHighFac = mat.SelectedThickness.AWJHighFac3;
            double old_XFHighFac = mat.SelectedThickness.AWJHighFac4;
            bool old_converted = mat.SelectedThickness.AWJConverted;
            bool old_auto = mat.SelectedThickness.AWJAutomatic;
            double oldTAC = mat.SelectedThickness.TACAdjustment;
            double oldArc = mat.SelectedThickness.ArcFac;
            // Every field reset below must be in this snapshot and in the restore at the end, or
            // opening the form would change it.
            double[] oldcorners = mat.SelectedThickness.SaveCorners();

            mat.SelectedThickness.TACAdjustment = 0.0;
            // Neutral values: no TAC adjustment, arc factor 1 and unscaled feeds.
            mat.SelectedThickness.ArcFac = 1.0;
            mat.SelectedThickness.AWJHighFac0 = 1.0;
            mat.SelectedThickness.AWJHighFac1 = 1.0;
            mat.SelectedThickness.AWJHighFac2 = 1.0;
            mat.SelectedThickness.AWJHighFac3 = 1.0;
            mat.SelectedThickness.AWJHighFac4 = 1.0;
            mat.SelectedThickness.AWJLowFac0 = 1.0;
            mat.SelectedThickness.AWJLowFac1 = 1.0;
            mat.SelectedThickness.AWJLowFac2 = 1.0;
            mat.SelectedThickness.AWJLowFac3 = 1.0;
            mat.SelectedThickness.AWJLowFac4 = 1.0;
            // Must run before the corner factors are read below, so the defaults use default
            // corners.
            mat.SelectedThickness.SetDefaultCorners();

            // Created after the reset so GetFeed returns feeds for factor 1.
            Abrasive ab = new Abrasive(mat, mac);

            // From here on the formulas match PopulateEdits but write DefaultValue.
            AbrQual q = ab.GetFeed(Quality.XRough, mat.Thickness, false);
            XRoughHigh.DefaultValue = q.High;
            XRoughLow.DefaultValue = q.Low;
            XRoughCorner.DefaultValue = q.Low * mat.SelectedThickness.XRCornerFactorInner;
            XRoughOuterCorner.DefaultValue = q.Low * mat.SelectedThickness.XRCornerFactorOuter;
            XRoughAcc.DefaultValue = mat.Thickness * StepFac[0] * mat.SelectedThickness.XROuterCornerAccFactor;
            XRoughDec.DefaultValue = mat.Thickness * StepFac[0] * mat.SelectedThickness.XROuterCornerDecFactor;
            XRoughAccCorner.DefaultValue = mat.Thickness * StepFac[0] * mat.SelectedThickness.XRInnerCornerAccFactor;
            XRoughDecCorner.DefaultValue = mat.Thickness * StepFac[0] * mat.SelectedThickness.XRInnerCornerDecFactor;
            // Always 100 here, since the factor was just set to 1.0.
            XRoughHighFac.DefaultValue = mat.SelectedThickness.AWJHighFac0 * 100.0;
            XRoughLowFac.DefaultValue = mat.SelectedThickness.AWJLowFac0 * 100.0;
            // Takes the feeds straight from q, because the editors hold the current values, not
            // the defaults.
            XRoughSteps.DefaultValue = CalcSteps(q.High, q.Low, mat.SelectedThickness.XRStepFactor);

            q = ab.GetFeed(Quality.Rough, mat.Thickness, false);
            RoughHigh.DefaultValue = q.High;
            RoughLow.DefaultValue = q.Low;
            RoughCorner.DefaultValue = q.Low * mat.SelectedThickness.RCornerFactorInner;
            RoughOuterCorner.DefaultValue = q.Low * mat.SelectedThickness.RCornerFactorOuter;
            RoughAcc.DefaultValue = mat.Thickness * StepFac[1] * mat.SelectedThickness.ROuterCornerAccFactor;
            RoughDec.DefaultValue = mat.Thickness * StepFac[1] * mat.SelectedThickness.ROuterCornerDecFactor;
            RoughAccCorner.DefaultValue = mat.Thickness * StepFac[1] * mat.SelectedThickness.RInnerCornerAccFactor;
            RoughDecCorner.DefaultValue = mat.Thickness * StepFac[1] * mat.SelectedThickness.RInnerCornerDecFactor;
            RoughHighFac.DefaultValue = mat.SelectedThickness.AWJHighFac1 * 100.0;
            RoughLowFac.DefaultValue = mat.SelectedThickness.AWJLowFac1 * 100.0;
            RoughSteps.DefaultValue = CalcSteps(q.High, q.Low, mat.SelectedThickness.RStepFactor);

            q = ab.GetFeed(Quality.Medium, mat.Thickness, false);
            MediumHigh.DefaultValue = q.High;
            MediumLow.DefaultValue = q.Low;
            MediumCorner.DefaultValue = q.Low * mat.SelectedThickness.MCornerFactorInner;
            MediumOuterCorner.DefaultValue = q.Low * mat.SelectedThickness.MCornerFactorOuter;
            MediumAcc.DefaultValue = mat.Thickness * StepFac[2] * mat.SelectedThickness.MOuterCornerAccFactor;
            MediumDec.DefaultValue = mat.Thickness * StepFac[2] * mat.SelectedThickness.MOuterCornerDecFactor;
            MediumAccCorner.DefaultValue = mat.Thickness * StepFac[2] * mat.SelectedThickness.MInnerCornerAccFactor;
            MediumDecCorner.DefaultValue = mat.Thickness * StepFac[2] * mat.SelectedThickness.MInnerCornerDecFactor;
            MediumHighFac.DefaultValue = mat.SelectedThickness.AWJHighFac2 * 100.0;
            MediumLowFac.DefaultValue = mat.SelectedThickness.AWJLowFac2 * 100.0;
            MediumSteps.DefaultValue = CalcSteps(q.High, q.Low, mat.SelectedThickness.MStepFactor);

            q = ab.GetFeed(Quality.Fine, mat.Thickness, false);
            FineHigh.DefaultValue = q.High;
            FineLow.DefaultValue = q.Low;
            FineCorner.DefaultValue = q.Low * mat.SelectedThickness.FCornerFactorInner;
            FineOuterCorner.DefaultValue = q.Low * mat.SelectedThickness.FCornerFactorOuter;
            FineAcc.DefaultValue = mat.Thickness * StepFac[3] * mat.SelectedThickness.FOuterCornerAccFactor;
            FineDec.DefaultValue = mat.Thickness * StepFac[3] * mat.SelectedThickness.FOuterCornerDecFactor;
            FineAccCorner.DefaultValue = mat.Thickness * StepFac[3] * mat.SelectedThickness.FInnerCornerAccFactor;
            FineDecCorner.DefaultValue = mat.Thickness * StepFac[3] * mat.SelectedThickness.FInnerCornerDecFactor;
            FineHighFac.DefaultValue = mat.SelectedThickness.AWJHighFac3 * 100.0;
            FineLowFac.DefaultValue = mat.SelectedThickness.AWJLowFac3 * 100.0;
            FineSteps.DefaultValue = CalcSteps(q.High, q.Low, mat.SelectedThickness.FStepFactor);

            q = ab.GetFeed(Quality.XFine, mat.Thickness, false);
            XFineHigh.DefaultValue = q.High;
            XFineLow.DefaultValue = q.Low;
            XFineCorner.DefaultValue = q.Low * mat.SelectedThickness.XFCornerFactorInner;
            XFineOuterCorner.DefaultValue = q.Low * mat.SelectedThickness.XFCornerFactorOuter;
            XFineAcc.DefaultValue = mat.Thickness * StepFac[4] * mat.SelectedThickness.XFOuterCornerAccFactor;
            XFineDec.DefaultValue = mat.Thickness * StepFac[4] * mat.SelectedThickness.XFOuterCornerDecFactor;
            XFineAccCorner.DefaultValue = mat.Thickness * StepFac[4] * mat.SelectedThickness.XFInnerCornerAccFactor;
            XFineDecCorner.DefaultValue = mat.Thickness * StepFac[4] * mat.SelectedThickness.XFInnerCornerDecFactor;
            XFineHighFac.DefaultValue = mat.SelectedThickness.AWJHighFac4 * 100.0;
            XFineLowFac.DefaultValue = mat.SelectedThickness.AWJLowFac4 * 100.0;
            XFineSteps.DefaultValue = CalcSteps(q.High, q.Low, mat.SelectedThickness.XFStepFactor);

            // Restores the snapshot so that computing defaults leaves mat as it was.
            mat.SelectedThickness.LoadCorners(oldcorners);
            mat.SelectedThickness.AWJLowFac0 = old_XRLowFac;
            mat.SelectedThickness.AWJLowFac1 = old_FLowFac;
            mat.SelectedThickness.AWJLowFac2 = old_MLowFac;
            mat.SelectedThickness.AWJLowFac3 = old_RLowFac;
            mat.SelectedThickness.AWJLowFac4 = old_XFLowFac;
            mat.SelectedThickness.AWJHighFac0 = old_XRHighFac;
            mat.SelectedThickness.AWJHighFac1 = old_FHighFac;
            mat.SelectedThickness.AWJHighFac2 = old_MHighFac;
            mat.SelectedThickness.AWJHighFac3 = old_RHighFac;
            mat.SelectedThickness.AWJHighFac4 = old_XFHighFac;
            mat.SelectedThickness.AWJAutomatic = old_auto;
            mat.SelectedThickness.AWJConverted = old_converted;
            mat.SelectedThickness.TACAdjustment = oldTAC;
            mat.SelectedThickness.ArcFac = oldArc;
        }
        /// <summary>
        /// Number of speed steps between the high feed hf and the low feed lf: (hf − lf) / (hf ×
        /// fac), clamped to 1..50. It is the inverse of XRoughSteps_Validated, which stores fac =
        /// (hf − lf) / (hf × steps). Example: hf 1000, lf 400 and fac 0.1 give 600 / 100 = 6 steps.
        /// </summary>
        private double CalcSteps(double hf, double lf, double fac)
        {
            // A low feed at or above the high feed is moved just below it, so the difference stays
            // positive; with hf 1000 and fac 0.1 this gives 0.01 / 100, which the clamp raises to
            // 1.
            if (hf <= lf)
                lf = hf - 0.01;
            // A zero or negative factor would give no step size, so 0.1 is used instead.
            if (fac <= 0.0)
                fac = 0.1;
            double diff = hf - lf;
            double step = hf * fac;
            return Calc.Clamp(diff / step, 1, 50);
        }
        /// <summary>
        /// One-time conversion of a thickness's AWJ factors. Once AWJConverted is set, later calls
        /// only clear AWJAutomatic. Otherwise the low factors are reset to 1, and the high factors
        /// too when AWJAutomatic was set. The thickness is then marked as converted and not
        /// automatic. The overload below has the same effect on mat.SelectedThickness.
        /// </summary>
        public static void ConvertAuto(MaterialThickness mt)
        {
            if (mt.AWJConverted)
            {
                // Already converted: only the automatic flag is cleared, so repeated calls keep
                // factors the user has set.
                mt.AWJAutomatic = false;
                return;
            }
            if (mt.AWJAutomatic)
            {
                mt.AWJHighFac0 = 1.0;
                mt.AWJHighFac1 = 1.0;
                mt.AWJHighFac2 = 1.0;
                mt.AWJHighFac3 = 1.0;
                mt.AWJHighFac4 = 1.0;
            }
            // Low factors are reset on the first conversion whether or not the thickness was
            // automatic.
            mt.AWJLowFac0 = 1.0;
            mt.AWJLowFac1 = 1.0;
            mt.AWJLowFac2 = 1.0;
            mt.AWJLowFac3 = 1.0;
            mt.AWJLowFac4 = 1.0;
            mt.AWJAutomatic = false;
            mt.AWJConverted = true;
        }
        /// <summary>
        /// Variant used by the Load handler. Both branches reset the low factors, and the automatic
        /// branch also resets the high factors.
        /// </summary>
        public static void ConvertAuto(Material2 mat, Machine2 mac)
        {
            MaterialThickness mt = mat.SelectedThickness;
            if (mt.AWJConverted)
            {
                mt.AWJAutomatic = false;
                return;
            }
            if (mt.AWJAutomatic)
            {
                mt.AWJLowFac0 = 1.0;
                mt.AWJLowFac1 = 1.0;
                mt.AWJLowFac2 = 1.0;
                mt.AWJLowFac3 = 1.0;
                mt.AWJLowFac4 = 1.0;
                mt.AWJHighFac0 = 1.0;
                mt.AWJHighFac1 = 1.0;
                mt.AWJHighFac2 = 1.0;
                mt.AWJHighFac3 = 1.0;
                mt.AWJHighFac4 = 1.0;
            }
            else
            {
                mt.AWJLowFac0 = 1.0;
                mt.AWJLowFac1 = 1.0;
                mt.AWJLowFac2 = 1.0;
                mt.AWJLowFac3 = 1.0;
                mt.AWJLowFac4 = 1.0;
            }

            mt.AWJAutomatic = false;
            mt.AWJConverted = true;
        }

        /// <summary>
        /// After confirmation, resets TAC adjustment, arc factor, every AWJ factor and the corners
        /// of mat.SelectedThickness to neutral values, then redisplays. The change is made in place
        /// on mat.
        /// </summary>
        private void DefaultBtn_Click(object sender, EventArgs e)
        {
            // Button2, No, is the default button, so pressing Enter leaves the settings unchanged.
            if (MessageBox.Show(LTF.AreYouSure, LTF.Default, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                return;
            mat.SelectedThickness.TACAdjustment = 0.0;
            mat.SelectedThickness.ArcFac = 1.0;
            mat.SelectedThickness.AWJHighFac0 = 1.0;
            mat.SelectedThickness.AWJHighFac1 = 1.0;
            mat.SelectedThickness.AWJHighFac2 = 1.0;
            mat.SelectedThickness.AWJHighFac3 = 1.0;
            mat.SelectedThickness.AWJHighFac4 = 1.0;
            mat.SelectedThickness.AWJLowFac0 = 1.0;
            mat.SelectedThickness.AWJLowFac1 = 1.0;
            mat.SelectedThickness.AWJLowFac2 = 1.0;
            mat.SelectedThickness.AWJLowFac3 = 1.0;
            mat.SelectedThickness.AWJLowFac4 = 1.0;
            // Corner settings go back to their defaults through the thickness itself.
            mat.SelectedThickness.SetDefaultCorners();
            this.PopulateEdits();
        }

        /// <summary>
        /// Shared Validated handler for the five high-feed editors. It sets the quality's high
        /// factor to 1 to get the base feed from GetFeed, then stores entered / base as the new
        /// factor. Example: base 1000 and entered 1200 store 1.2, shown as 120. The high-feed TAC
        /// angle and the step count are then refreshed. The stored step factor is kept, so the
        /// displayed step count changes with the feeds.
        /// </summary>
        private void XRoughHigh_Validated(object sender, EventArgs e)
        {
            UniEdit ue = sender as UniEdit;
            if (ue == null)
                return;
            // The sender is matched by reference to pick the quality and its index.
            if (ue == XRoughHigh)
            {
                mat.SelectedThickness.AWJHighFac0 = 1.0;
                // Built after the reset so GetFeed sees factor 1.
                Abrasive ab = new Abrasive(mat, mac);
                AbrQual q = ab.GetFeed(Quality.XRough, mat.Thickness, false);
                // Dividing by the base feed gives the factor that GetFeed will apply from now on.
                mat.SelectedThickness.AWJHighFac0 = XRoughHigh.Value / q.High;
                XRoughHighFac.Value = mat.SelectedThickness.AWJHighFac0 * 100.0;
                fm.TVL(mat.Thickness, XRoughHigh.Value, out tac, out voc, out lag);
                XRoughTAC.Value = TACAngle(tac);
                // The step count is derived from the stored step factor and both displayed feeds.
                XRoughSteps.Value = CalcSteps(XRoughHigh.Value, XRoughLow.Value, mat.SelectedThickness.XRStepFactor);
            }
            else if (ue == RoughHigh)
            {
                // Rough, index 1; the remaining branches repeat this with their own index.
                mat.SelectedThickness.AWJHighFac1 = 1.0;
                Abrasive ab = new Abrasive(mat, mac);
                AbrQual q = ab.GetFeed(Quality.Rough, mat.Thickness, false);
                mat.SelectedThickness.AWJHighFac1 = RoughHigh.Value / q.High;
                RoughHighFac.Value = mat.SelectedThickness.AWJHighFac1 * 100.0;
                fm.TVL(mat.Thickness, RoughHigh.Value, out tac, out voc, out lag);
                RoughTAC.Value = TACAngle(tac);
                RoughSteps.Value = CalcSteps(RoughHigh.Value, RoughLow.Value, mat.SelectedThickness.RStepFactor);
            }
            else if (ue == MediumHigh)
            {
                mat.SelectedThickness.AWJHighFac2 = 1.0;
                Abrasive ab = new Abrasive(mat, mac);
                AbrQual q = ab.GetFeed(Quality.Medium, mat.Thickness, false);
                mat.SelectedThickness.AWJHighFac2 = MediumHigh.Value / q.High;
                MediumHighFac.Value = mat.SelectedThickness.AWJHighFac2 * 100.0;
                fm.TVL(mat.Thickness, MediumHigh.Value, out tac, out voc, out lag);
                MediumTAC.Value = TACAngle(tac);
                MediumSteps.Value = CalcSteps(MediumHigh.Value, MediumLow.Value, mat.SelectedThickness.MStepFactor);
            }
            else if (ue == FineHigh)
            {
                mat.SelectedThickness.AWJHighFac3 = 1.0;
                Abrasive ab = new Abrasive(mat, mac);
                AbrQual q = ab.GetFeed(Quality.Fine, mat.Thickness, false);
                mat.SelectedThickness.AWJHighFac3 = FineHigh.Value / q.High;
                FineHighFac.Value = mat.SelectedThickness.AWJHighFac3 * 100.0;
                fm.TVL(mat.Thickness, FineHigh.Value, out tac, out voc, out lag);
                FineTAC.Value = TACAngle(tac);
                FineSteps.Value = CalcSteps(FineHigh.Value, FineLow.Value, mat.SelectedThickness.FStepFactor);
            }
            else if (ue == XFineHigh)
            {
                mat.SelectedThickness.AWJHighFac4 = 1.0;
                Abrasive ab = new Abrasive(mat, mac);
                AbrQual q = ab.GetFeed(Quality.XFine, mat.Thickness, false);
                mat.SelectedThickness.AWJHighFac4 = XFineHigh.Value / q.High;
                XFineHighFac.Value = mat.SelectedThickness.AWJHighFac4 * 100.0;
                fm.TVL(mat.Thickness, XFineHigh.Value, out tac, out voc, out lag);
                XFineTAC.Value = TACAngle(tac);
                XFineSteps.Value = CalcSteps(XFineHigh.Value, XFineLow.Value, mat.SelectedThickness.XFStepFactor);
            }
        }

        /// <summary>
        /// Inverse of the handler above, for the percentage editors. The percentage × 0.01 becomes
        /// the stored high factor, so 120 becomes 1.2. The high-feed editor is then reread from
        /// GetFeed, followed by its TAC angle and step count.
        /// </summary>
        private void XRoughHighFac_Validated(object sender, EventArgs e)
        {
            UniEdit ue = sender as UniEdit;
            if (ue == null)
                return;
            if (ue == XRoughHighFac)
            {
                // 0.01 turns the percentage back into a factor.
                mat.SelectedThickness.AWJHighFac0 = XRoughHighFac.Value * 0.01;
                Abrasive ab = new Abrasive(mat, mac);
                AbrQual q = ab.GetFeed(Quality.XRough, mat.Thickness, false);
                // Reread rather than computed, so the display matches what GetFeed produces.
                XRoughHigh.Value = q.High;
                fm.TVL(mat.Thickness, XRoughHigh.Value, out tac, out voc, out lag);
                XRoughTAC.Value = TACAngle(tac);
                XRoughSteps.Value = CalcSteps(XRoughHigh.Value, XRoughLow.Value, mat.SelectedThickness.XRStepFactor);
            }
            else if (ue == RoughHighFac)
            {
                mat.SelectedThickness.AWJHighFac1 = RoughHighFac.Value * 0.01;
                Abrasive ab = new Abrasive(mat, mac);
                AbrQual q = ab.GetFeed(Quality.Rough, mat.Thickness, false);
                RoughHigh.Value = q.High;
                fm.TVL(mat.Thickness, RoughHigh.Value, out tac, out voc, out lag);
                RoughTAC.Value = TACAngle(tac);
                RoughSteps.Value = CalcSteps(RoughHigh.Value, RoughLow.Value, mat.SelectedThickness.RStepFactor);
            }
            else if (ue == MediumHighFac)
            {
                mat.SelectedThickness.AWJHighFac2 = MediumHighFac.Value * 0.01;
                Abrasive ab = new Abrasive(mat, mac);
                AbrQual q = ab.GetFeed(Quality.Medium, mat.Thickness, false);
                MediumHigh.Value = q.High;
                fm.TVL(mat.Thickness, MediumHigh.Value, out tac, out voc, out lag);
                MediumTAC.Value = TACAngle(tac);
                MediumSteps.Value = CalcSteps(MediumHigh.Value, MediumLow.Value, mat.SelectedThickness.MStepFactor);
            }
            else if (ue == FineHighFac)
            {
                mat.SelectedThickness.AWJHighFac3 = FineHighFac.Value * 0.01;
                Abrasive ab = new Abrasive(mat, mac);
                AbrQual q = ab.GetFeed(Quality.Fine, mat.Thickness, false);
                FineHigh.Value = q.High;
                fm.TVL(mat.Thickness, FineHigh.Value, out tac, out voc, out lag);
                FineTAC.Value = TACAngle(tac);
                FineSteps.Value = CalcSteps(FineHigh.Value, FineLow.Value, mat.SelectedThickness.FStepFactor);
            }
            else if (ue == XFineHighFac)
            {
                mat.SelectedThickness.AWJHighFac4 = XFineHighFac.Value * 0.01;
                Abrasive ab = new Abrasive(mat, mac);
                AbrQual q = ab.GetFeed(Quality.XFine, mat.Thickness, false);
                XFineHigh.Value = q.High;
                fm.TVL(mat.Thickness, XFineHigh.Value, out tac, out voc, out lag);
                XFineTAC.Value = TACAngle(tac);
                XFineSteps.Value = CalcSteps(XFineHigh.Value, XFineLow.Value, mat.SelectedThickness.XFStepFactor);
            }
        }

        /// <summary>
        /// Stores the adjustment and redisplays everything, since PopulateEdits reads every value
        /// from mat.
        /// </summary>
        private void TACAdjustment_Validated(object sender, EventArgs e)
        {
            mat.SelectedThickness.TACAdjustment = TACAdjustment.Value;
            PopulateEdits();
        }



        private void XFineTACLow_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Runs when an editor gains focus. The two labels always show Medium figures. label21
        /// shows the acceleration from the Medium inner corner speed up to the high feed over the
        /// inner acc distance. label22 shows the same with the outer corner speed and outer acc
        /// distance. The default panel appears only for editors whose default is enabled.
        /// </summary>
        private void UniEdit_Enter(object sender, EventArgs e)
        {
            UniEdit ue = sender as UniEdit;
            // Computed on every focus change, whichever editor gained focus.
            label21.Text = " V = " + CalcAcc(MediumAccCorner.Value, MediumCorner.Value, MediumHigh.Value);
            label22.Text = " V = " + CalcAcc(MediumAcc.Value, MediumOuterCorner.Value, MediumHigh.Value);
            // A non-UniEdit sender still updates the labels but hides the panel.
            if (ue != null && ue.DefaultValueEnabled)
            {
                // Shows the editor's default as text in the panel.
                label17.Text = ue.DefaultValueText();
                DefPanel.Visible = true;
                CurDef = ue;
            }
            else
            {
                DefPanel.Visible = false;
                CurDef = null;
            }
        }

        /// <summary>
        /// Hides the panel and forgets the editor when focus leaves it.
        /// </summary>
        private void UniEdit_Leave(object sender, EventArgs e)
        {
            DefPanel.Visible = false;
            CurDef = null;
        }

        /// <summary>
        /// Stores outer corner factor = corner speed / displayed low feed, for example 150 / 300 =
        /// 0.5, the inverse of PopulateEdits.
        /// </summary>
        private void XRoughOuterCorner_Validated(object sender, EventArgs e)
        {
            UniEdit ue = sender as UniEdit;
            if (ue == null)
                return;
            if (ue == XRoughOuterCorner)
                mat.SelectedThickness.XRCornerFactorOuter = XRoughOuterCorner.Value / XRoughLow.Value;
            else if (ue == RoughOuterCorner)
                mat.SelectedThickness.RCornerFactorOuter = RoughOuterCorner.Value / RoughLow.Value;
            else if (ue == MediumOuterCorner)
                mat.SelectedThickness.MCornerFactorOuter = MediumOuterCorner.Value / MediumLow.Value;
            else if (ue == FineOuterCorner)
                mat.SelectedThickness.FCornerFactorOuter = FineOuterCorner.Value / FineLow.Value;
            else if (ue == XFineOuterCorner)
                mat.SelectedThickness.XFCornerFactorOuter = XFineOuterCorner.Value / XFineLow.Value;
        }

        /// <summary>
        /// Same as the outer handler, for the inner corner factor, which the Low handlers use to
        /// keep the inner corner speed in proportion to the low feed.
        /// </summary>
        private void XRoughCorner_Validated(object sender, EventArgs e)
        {
            UniEdit ue = sender as UniEdit;
            if (ue == null)
                return;
            if (ue == XRoughCorner)
                mat.SelectedThickness.XRCornerFactorInner = XRoughCorner.Value / XRoughLow.Value;
            else if (ue == RoughCorner)
                mat.SelectedThickness.RCornerFactorInner = RoughCorner.Value / RoughLow.Value;
            else if (ue == MediumCorner)
                mat.SelectedThickness.MCornerFactorInner = MediumCorner.Value / MediumLow.Value;
            else if (ue == FineCorner)
                mat.SelectedThickness.FCornerFactorInner = FineCorner.Value / FineLow.Value;
            else if (ue == XFineCorner)
                mat.SelectedThickness.XFCornerFactorInner = XFineCorner.Value / XFineLow.Value;
        }

        /// <summary>
        /// Stores outer acc factor = distance / (Thickness × StepFac[i]), the inverse of
        /// PopulateEdits; for example 30 / (10 × 2) = 1.5.
        /// </summary>
        private void XRoughAcc_Validated(object sender, EventArgs e)
        {
            UniEdit ue = sender as UniEdit;
            if (ue == null)
                return;
            if (ue == XRoughAcc)
                mat.SelectedThickness.XROuterCornerAccFactor = XRoughAcc.Value / (mat.Thickness * StepFac[0]);
            else if (ue == RoughAcc)
                mat.SelectedThickness.ROuterCornerAccFactor = RoughAcc.Value / (mat.Thickness * StepFac[1]);
            else if (ue == MediumAcc)
                mat.SelectedThickness.MOuterCornerAccFactor = MediumAcc.Value / (mat.Thickness * StepFac[2]);
            else if (ue == FineAcc)
                mat.SelectedThickness.FOuterCornerAccFactor = FineAcc.Value / (mat.Thickness * StepFac[3]);
            else if (ue == XFineAcc)
                mat.SelectedThickness.XFOuterCornerAccFactor = XFineAcc.Value / (mat.Thickness * StepFac[4]);
        }

        /// <summary>
        /// Same conversion for the outer dec distance.
        /// </summary>
        private void XRoughDec_Validated(object sender, EventArgs e)
        {
            UniEdit ue = sender as UniEdit;
            if (ue == null)
                return;
            if (ue == XRoughDec)
                mat.SelectedThickness.XROuterCornerDecFactor = XRoughDec.Value / (mat.Thickness * StepFac[0]);
            else if (ue == RoughDec)
                mat.SelectedThickness.ROuterCornerDecFactor = RoughDec.Value / (mat.Thickness * StepFac[1]);
            else if (ue == MediumDec)
                mat.SelectedThickness.MOuterCornerDecFactor = MediumDec.Value / (mat.Thickness * StepFac[2]);
            else if (ue == FineDec)
                mat.SelectedThickness.FOuterCornerDecFactor = FineDec.Value / (mat.Thickness * StepFac[3]);
            else if (ue == XFineDec)
                mat.SelectedThickness.XFOuterCornerDecFactor = XFineDec.Value / (mat.Thickness * StepFac[4]);
        }

        /// <summary>
        /// Same conversion for the inner-corner acc distance, stored as the inner acc factor.
        /// </summary>
        private void XRoughAccCorner_Validated(object sender, EventArgs e)
        {
            UniEdit ue = sender as UniEdit;
            if (ue == null)
                return;
            if (ue == XRoughAccCorner)
                mat.SelectedThickness.XRInnerCornerAccFactor = XRoughAccCorner.Value / (mat.Thickness * StepFac[0]);
            else if (ue == RoughAccCorner)
                mat.SelectedThickness.RInnerCornerAccFactor = RoughAccCorner.Value / (mat.Thickness * StepFac[1]);
            else if (ue == MediumAccCorner)
                mat.SelectedThickness.MInnerCornerAccFactor = MediumAccCorner.Value / (mat.Thickness * StepFac[2]);
            else if (ue == FineAccCorner)
                mat.SelectedThickness.FInnerCornerAccFactor = FineAccCorner.Value / (mat.Thickness * StepFac[3]);
            else if (ue == XFineAccCorner)
                mat.SelectedThickness.XFInnerCornerAccFactor = XFineAccCorner.Value / (mat.Thickness * StepFac[4]);
        }
        /// <summary>
        /// Constant acceleration needed to go from v0 to v1 over distance s, a = (v1² − v0²) /
        /// (2s), formatted with one decimal and a unit. Example: v1 10, v0 4 and s 21 give 84 / 42
        /// = 2.0. Division of doubles does not throw, so s 0 yields infinity or NaN text.
        /// </summary>
        private string CalcAcc(double s, double v0, double v1)
        {
            double a = (v1 * v1 - v0 * v0) / (2.0 * s);
            return a.ToString(LTF.F1) + LTF.UnitXS2;
        }

        /// <summary>
        /// Same conversion for the inner-corner dec distance.
        /// </summary>
        private void XRoughDecCorner_Validated(object sender, EventArgs e)
        {
            UniEdit ue = sender as UniEdit;
            if (ue == null)
                return;
            if (ue == XRoughDecCorner)
                mat.SelectedThickness.XRInnerCornerDecFactor = XRoughDecCorner.Value / (mat.Thickness * StepFac[0]);
            else if (ue == RoughDecCorner)
                mat.SelectedThickness.RInnerCornerDecFactor = RoughDecCorner.Value / (mat.Thickness * StepFac[1]);
            else if (ue == MediumDecCorner)
                mat.SelectedThickness.MInnerCornerDecFactor = MediumDecCorner.Value / (mat.Thickness * StepFac[2]);
            else if (ue == FineDecCorner)
                mat.SelectedThickness.FInnerCornerDecFactor = FineDecCorner.Value / (mat.Thickness * StepFac[3]);
            else if (ue == XFineDecCorner)
                mat.SelectedThickness.XFInnerCornerDecFactor = XFineDecCorner.Value / (mat.Thickness * StepFac[4]);
        }

        /// <summary>
        /// Stores step factor = (high − low) / (high × steps), the inverse of CalcSteps; for
        /// example 1000, 400 and 6 steps give 600 / 6000 = 0.1. No clamp applies here.
        /// </summary>
        private void XRoughSteps_Validated(object sender, EventArgs e)
        {
            UniEdit ue = sender as UniEdit;
            if (ue == null)
                return;
            if (ue == XRoughSteps)
                mat.SelectedThickness.XRStepFactor = (XRoughHigh.Value - XRoughLow.Value) / (XRoughHigh.Value * XRoughSteps.Value);
            else if (ue == RoughSteps)
                mat.SelectedThickness.RStepFactor = (RoughHigh.Value - RoughLow.Value) / (RoughHigh.Value * RoughSteps.Value);
            else if (ue == MediumSteps)
                mat.SelectedThickness.MStepFactor = (MediumHigh.Value - MediumLow.Value) / (MediumHigh.Value * MediumSteps.Value);
            else if (ue == FineSteps)
                mat.SelectedThickness.FStepFactor = (FineHigh.Value - FineLow.Value) / (FineHigh.Value * FineSteps.Value);
            else if (ue == XFineSteps)
                mat.SelectedThickness.XFStepFactor = (XFineHigh.Value - XFineLow.Value) / (XFineHigh.Value * XFineSteps.Value);
        }

        /// <summary>
        /// Clicking the default panel copies the current editor's default into it and calls
        /// Validate on that editor; nothing happens when no editor is current.
        /// </summary>
        private void panel2_MouseClick(object sender, MouseEventArgs e)
        {
            if (CurDef != null)
            {
                // Value is replaced before Validate, so the editor validates the default.
                CurDef.Value = CurDef.DefaultValue;
                CurDef.Validate();
            }
        }

        /// <summary>
        /// Hover, press and release colours give the default panel button-like feedback.
        /// </summary>
        private void DefPanel_MouseEnter(object sender, EventArgs e)
        {
            DefPanel.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
        }

        private void DefPanel_MouseLeave(object sender, EventArgs e)
        {
            DefPanel.BackColor = System.Drawing.SystemColors.ControlLight;

        }

        private void DefPanel_MouseDown(object sender, MouseEventArgs e)
        {
            DefPanel.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
        }

        private void DefPanel_MouseUp(object sender, MouseEventArgs e)
        {
            DefPanel.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
        }

        /// <summary>
        /// Stores the arc factor and redisplays everything from mat.
        /// </summary>
        private void ArcFactor_Validated(object sender, EventArgs e)
        {
            mat.SelectedThickness.ArcFac = ArcFactor.Value;
            PopulateEdits();
        }

        /// <summary>
        /// After confirmation, recomputes every quality from Abrasive2.SpeedInfo. It resets TAC
        /// adjustment, arc factor, AWJ factors and corner factors to 1. For each quality it takes
        /// the base feed from GetFeed, stores the SpeedInfo feeds as factors of it, sets the step,
        /// acc and dec editors, and stores step and acc/dec factors with the same formulas as the
        /// Validated handlers. The acc distance goes to both inner and outer, and likewise dec.
        /// PopulateEdits then redisplays every editor from the stored factors.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(LTF.AreYouSure, LTF.Default, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                return;
            // Unlike DefaultBtn_Click, this sets each corner factor to 1 directly instead of
            // calling SetDefaultCorners.
            mat.SelectedThickness.TACAdjustment = 0.0;
            mat.SelectedThickness.ArcFac = 1.0;
            mat.SelectedThickness.AWJHighFac0 = 1.0;
            mat.SelectedThickness.AWJHighFac1 = 1.0;
            mat.SelectedThickness.AWJHighFac2 = 1.0;
            mat.SelectedThickness.AWJHighFac3 = 1.0;
            mat.SelectedThickness.AWJHighFac4 = 1.0;
            mat.SelectedThickness.AWJLowFac0 = 1.0;
            mat.SelectedThickness.AWJLowFac1 = 1.0;
            mat.SelectedThickness.AWJLowFac2 = 1.0;
            mat.SelectedThickness.AWJLowFac3 = 1.0;
            mat.SelectedThickness.AWJLowFac4 = 1.0;
            mat.SelectedThickness.XRCornerFactorInner = 1.0;
            mat.SelectedThickness.XRCornerFactorOuter = 1.0;
            mat.SelectedThickness.RCornerFactorInner = 1.0;
            mat.SelectedThickness.RCornerFactorOuter = 1.0;
            mat.SelectedThickness.MCornerFactorInner = 1.0;
            mat.SelectedThickness.MCornerFactorOuter = 1.0;
            mat.SelectedThickness.FCornerFactorInner = 1.0;
            mat.SelectedThickness.FCornerFactorOuter = 1.0;
            mat.SelectedThickness.XFCornerFactorInner = 1.0;
            mat.SelectedThickness.XFCornerFactorOuter = 1.0;

            //XR
            Abrasive ab = new Abrasive(mat, mac);
            // GetFeed runs after the factors were set to 1, so q holds base feeds; for example vh
            // 1100 over q.High 1000 stores 1.1.
            AbrQual q = ab.GetFeed(Quality.XRough, mat.Thickness, false);
            double vh, vl;
            int nsteps;
            double awjacc, awjdec;
            // SpeedInfo returns the high and low feeds, a step count and the acc and dec distances
            // for the quality.
            Abrasive2.SpeedInfo(mat, mac, Quality.XRough, out vh, out vl, out nsteps, out awjacc, out awjdec);
            mat.SelectedThickness.AWJHighFac0 = vh / q.High;
            mat.SelectedThickness.AWJLowFac0 = vl / q.Low;
            XRoughHighFac.Value = mat.SelectedThickness.AWJHighFac0 * 100.0;
            XRoughLowFac.Value = mat.SelectedThickness.AWJHighFac0 * 100.0;
            // PopulateEdits at the end replaces these editor values with ones computed from the
            // factors stored below.
            XRoughSteps.Value = nsteps;
            XRoughAccCorner.Value = awjacc;
            XRoughAcc.Value = awjacc;
            XRoughDec.Value = awjdec;
            XRoughDecCorner.Value = awjdec;
            // Same formula as XRoughSteps_Validated; for example vh 1000, vl 400 and 6 steps give
            // 0.1.
            mat.SelectedThickness.XRStepFactor = (vh - vl) / (vh * nsteps);
            // Distances become factors of Thickness × StepFac[0], as in XRoughAcc_Validated.
            mat.SelectedThickness.XRInnerCornerAccFactor = awjacc / (mat.Thickness * StepFac[0]);
            mat.SelectedThickness.XRInnerCornerDecFactor = awjdec / (mat.Thickness * StepFac[0]);
            mat.SelectedThickness.XROuterCornerAccFactor = awjacc / (mat.Thickness * StepFac[0]);
            mat.SelectedThickness.XROuterCornerDecFactor = awjdec / (mat.Thickness * StepFac[0]);

            //R
            q = ab.GetFeed(Quality.Rough, mat.Thickness, false);
            // Rough, index 1: the same steps as XRough.
            Abrasive2.SpeedInfo(mat, mac, Quality.Rough, out vh, out vl, out nsteps, out awjacc, out awjdec);
            mat.SelectedThickness.AWJHighFac1 = vh / q.High;
            mat.SelectedThickness.AWJLowFac1 = vl / q.Low;
            RoughHighFac.Value = mat.SelectedThickness.AWJHighFac1 * 100.0;
            RoughLowFac.Value = mat.SelectedThickness.AWJHighFac1 * 100.0;
            RoughSteps.Value = nsteps;
            RoughAccCorner.Value = awjacc;
            RoughAcc.Value = awjacc;
            RoughDec.Value = awjdec;
            RoughDecCorner.Value = awjdec;
            mat.SelectedThickness.RStepFactor = (vh - vl) / (vh * nsteps);
            mat.SelectedThickness.RInnerCornerAccFactor = awjacc / (mat.Thickness * StepFac[1]);
            mat.SelectedThickness.RInnerCornerDecFactor = awjdec / (mat.Thickness * StepFac[1]);
            mat.SelectedThickness.ROuterCornerAccFactor = awjacc / (mat.Thickness * StepFac[1]);
            mat.SelectedThickness.ROuterCornerDecFactor = awjdec / (mat.Thickness * StepFac[1]);

            //M
            q = ab.GetFeed(Quality.Medium, mat.Thickness, false);
            // Medium, index 2: the same steps as XRough.
            Abrasive2.SpeedInfo(mat, mac, Quality.Medium, out vh, out vl, out nsteps, out awjacc, out awjdec);
            mat.SelectedThickness.AWJHighFac2 = vh / q.High;
            mat.SelectedThickness.AWJLowFac2 = vl / q.Low;
            MediumHighFac.Value = mat.SelectedThickness.AWJHighFac2 * 100.0;
            MediumLowFac.Value = mat.SelectedThickness.AWJHighFac2 * 100.0;
            MediumSteps.Value = nsteps;
            MediumAccCorner.Value = awjacc;
            MediumAcc.Value = awjacc;
            MediumDec.Value = awjdec;
            MediumDecCorner.Value = awjdec;
            mat.SelectedThickness.MStepFactor = (vh - vl) / (vh * nsteps);
            mat.SelectedThickness.MInnerCornerAccFactor = awjacc / (mat.Thickness * StepFac[2]);
            mat.SelectedThickness.MInnerCornerDecFactor = awjdec / (mat.Thickness * StepFac[2]);
            mat.SelectedThickness.MOuterCornerAccFactor = awjacc / (mat.Thickness * StepFac[2]);
            mat.SelectedThickness.MOuterCornerDecFactor = awjdec / (mat.Thickness * StepFac[2]);

            //F
            q = ab.GetFeed(Quality.Fine, mat.Thickness, false);
            // Fine, index 3: the same steps as XRough.
            Abrasive2.SpeedInfo(mat, mac, Quality.Fine, out vh, out vl, out nsteps, out awjacc, out awjdec);
            mat.SelectedThickness.AWJHighFac3 = vh / q.High;
            mat.SelectedThickness.AWJLowFac3 = vl / q.Low;
            FineHighFac.Value = mat.SelectedThickness.AWJHighFac3 * 100.0;
            FineLowFac.Value = mat.SelectedThickness.AWJHighFac3 * 100.0;
            FineSteps.Value = nsteps;
            FineAccCorner.Value = awjacc;
            FineAcc.Value = awjacc;
            FineDec.Value = awjdec;
            FineDecCorner.Value = awjdec;
            mat.SelectedThickness.FStepFactor = (vh - vl) / (vh * nsteps);
            mat.SelectedThickness.FInnerCornerAccFactor = awjacc / (mat.Thickness * StepFac[3]);
            mat.SelectedThickness.FInnerCornerDecFactor = awjdec / (mat.Thickness * StepFac[3]);
            mat.SelectedThickness.FOuterCornerAccFactor = awjacc / (mat.Thickness * StepFac[3]);
            mat.SelectedThickness.FOuterCornerDecFactor = awjdec / (mat.Thickness * StepFac[3]);

            //XF
            q = ab.GetFeed(Quality.XFine, mat.Thickness, false);
            // XFine, index 4: the same steps as XRough.
            Abrasive2.SpeedInfo(mat, mac, Quality.XFine, out vh, out vl, out nsteps, out awjacc, out awjdec);
            mat.SelectedThickness.AWJHighFac4 = vh / q.High;
            mat.SelectedThickness.AWJLowFac4 = vl / q.Low;
            XFineHighFac.Value = mat.SelectedThickness.AWJHighFac4 * 100.0;
            XFineLowFac.Value = mat.SelectedThickness.AWJHighFac4 * 100.0;
            XFineSteps.Value = nsteps;
            XFineAccCorner.Value = awjacc;
            XFineAcc.Value = awjacc;
            XFineDec.Value = awjdec;
            XFineDecCorner.Value = awjdec;
            mat.SelectedThickness.XFStepFactor = (vh - vl) / (vh * nsteps);
            mat.SelectedThickness.XFInnerCornerAccFactor = awjacc / (mat.Thickness * StepFac[4]);
            mat.SelectedThickness.XFInnerCornerDecFactor = awjdec / (mat.Thickness * StepFac[4]);
            mat.SelectedThickness.XFOuterCornerAccFactor = awjacc / (mat.Thickness * StepFac[4]);
            mat.SelectedThickness.XFOuterCornerDecFactor = awjdec / (mat.Thickness * StepFac[4]);

            // Redisplays all editors from the values now stored in mat.
            PopulateEdits();
        }

        /// <summary>
        /// Shows a message with Medium figures derived from the editors. The speeds are divided by
        /// 60, and t1 = (V² − vc²) / (2 × inner acc distance). t2 is half of (V² − l²) / (2 × outer
        /// acc distance), twoAD = (V² − vc²) / 0.5 and s2 = (V² − vc²) / (2 × t2). Example: high
        /// 600, corner 240 and inner acc distance 21 give V 10, vc 4 and t1 = 84 / 42 = 2.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            // Uses the Medium editors only, whichever quality has focus.
            double v = MediumHigh.Value;
            double l = MediumLow.Value;
            double vc = MediumCorner.Value;
            double sc = MediumAccCorner.Value;
            double s = MediumAcc.Value;
            double V = v / 60.0;
            vc /= 60.0;
            l /= 60.0;
            double t1 = (V * V - vc * vc) / (2.0 * sc);
            double t2 = (V * V - l * l) / (2.0 * s);
            // Halved after the division, so t2 is (V² − l²) / (4s).
            t2 *= 0.5;
            // Dividing by 0.5 doubles the difference of squares.
            double twoAD = (V * V - vc * vc) / 0.5;
            double s2 = (V * V - vc * vc) / (2.0 * t2);
            MessageBox.Show(LTF.F00_25X753 + MediumCorner.Text + LTF.F00_25X8408450 + MediumHigh.Text + LTF.F00_25X849250 + MediumAccCorner.Text +
                 LTF.F00_25X25538454455 + t1.ToString() + LTF.F00_25X25534550766 +
                twoAD.ToString() + LTF.F00_25X25536445141 + s2.ToString() + LTF.F00_25X255478367777);
        }

        /// <summary>
        /// Translates a tooltip each time it pops up, using its current text as the translator key.
        /// The handler is detached while the text is replaced and attached again afterwards, so
        /// setting the tooltip cannot run it again.
        /// </summary>
        private void toolTip1_Popup(object sender, PopupEventArgs e)
        {
            toolTip1.Popup -= new PopupEventHandler(toolTip1_Popup);
            // The next popup passes this replaced text back to the translator.
            toolTip1.SetToolTip(e.AssociatedControl, Translator.GetString(toolTip1.GetToolTip(e.AssociatedControl)));
            toolTip1.Popup += new PopupEventHandler(toolTip1_Popup);
        }

        /// <summary>
        /// Shared Validated handler for the five low-feed editors. Both factors of the quality are
        /// set to 1 so GetFeed returns base feeds. The high factor is then rebuilt from the
        /// high-feed editor, and the low factor becomes entered / base, for example 300 / 400 =
        /// 0.75, shown as 75. The corner speeds follow the new low feed through the stored corner
        /// factors, and the low-feed TAC angle and steps are refreshed.
        /// </summary>
        private void XRoughLow_Validated(object sender, EventArgs e)
        {
            UniEdit ue = sender as UniEdit;
            if (ue == null)
                return;
            if (ue == XRoughLow)
            {
                // Because the high factor is reset as well, it must be rebuilt from XRoughHigh
                // just below.
                mat.SelectedThickness.AWJLowFac0 = 1.0;
                mat.SelectedThickness.AWJHighFac0 = 1.0;
                Abrasive ab = new Abrasive(mat, mac);
                AbrQual q = ab.GetFeed(Quality.XRough, mat.Thickness, false);
                // XRoughHigh holds the current high feed, so this restores the high factor that
                // was reset above.
                mat.SelectedThickness.AWJHighFac0 = XRoughHigh.Value / q.High;
                // The low factor is relative to the base low feed.
                mat.SelectedThickness.AWJLowFac0 = XRoughLow.Value / q.Low;
                XRoughLowFac.Value = mat.SelectedThickness.AWJLowFac0 * 100.0;
                // For example, low 300 and inner factor 0.5 give 150; the corners keep their ratio
                // to the low feed.
                XRoughCorner.Value = ue.Value * mat.SelectedThickness.XRCornerFactorInner;
                XRoughOuterCorner.Value = ue.Value * mat.SelectedThickness.XRCornerFactorOuter;
                // Only the low-feed angle is refreshed, since the high feed did not change.
                fm.TVL(mat.Thickness, XRoughLow.Value, out tac, out voc, out lag);
                XRoughTACLow.Value = TACAngle(tac);
                XRoughSteps.Value = CalcSteps(XRoughHigh.Value, XRoughLow.Value, mat.SelectedThickness.XRStepFactor);
            }
            else if (ue == RoughLow)
            {
                mat.SelectedThickness.AWJLowFac1 = 1.0;
                mat.SelectedThickness.AWJHighFac1 = 1.0;
                Abrasive ab = new Abrasive(mat, mac);
                AbrQual q = ab.GetFeed(Quality.Rough, mat.Thickness, false);
                mat.SelectedThickness.AWJHighFac1 = RoughHigh.Value / q.High;
                mat.SelectedThickness.AWJLowFac1 = RoughLow.Value / q.Low;
                RoughLowFac.Value = mat.SelectedThickness.AWJLowFac1 * 100.0;
                RoughCorner.Value = ue.Value * mat.SelectedThickness.RCornerFactorInner;
                RoughOuterCorner.Value = ue.Value * mat.SelectedThickness.RCornerFactorOuter;
                fm.TVL(mat.Thickness, RoughLow.Value, out tac, out voc, out lag);
                RoughTACLow.Value = TACAngle(tac);
                RoughSteps.Value = CalcSteps(RoughHigh.Value, RoughLow.Value, mat.SelectedThickness.RStepFactor);
            }
            else if (ue == MediumLow)
            {
                mat.SelectedThickness.AWJLowFac2 = 1.0;
                mat.SelectedThickness.AWJHighFac2 = 1.0;
                Abrasive ab = new Abrasive(mat, mac);
                AbrQual q = ab.GetFeed(Quality.Medium, mat.Thickness, false);
                mat.SelectedThickness.AWJHighFac2 = MediumHigh.Value / q.High;
                mat.SelectedThickness.AWJLowFac2 = MediumLow.Value / q.Low;
                MediumLowFac.Value = mat.SelectedThickness.AWJLowFac2 * 100.0;
                MediumCorner.Value = ue.Value * mat.SelectedThickness.MCornerFactorInner;
                MediumOuterCorner.Value = ue.Value * mat.SelectedThickness.MCornerFactorOuter;
                fm.TVL(mat.Thickness, MediumLow.Value, out tac, out voc, out lag);
                MediumTACLow.Value = TACAngle(tac);
                MediumSteps.Value = CalcSteps(MediumHigh.Value, MediumLow.Value, mat.SelectedThickness.MStepFactor);
            }
            else if (ue == FineLow)
            {
                mat.SelectedThickness.AWJLowFac3 = 1.0;
                mat.SelectedThickness.AWJHighFac3 = 1.0;
                Abrasive ab = new Abrasive(mat, mac);
                AbrQual q = ab.GetFeed(Quality.Fine, mat.Thickness, false);
                mat.SelectedThickness.AWJHighFac3 = FineHigh.Value / q.High;
                mat.SelectedThickness.AWJLowFac3 = FineLow.Value / q.Low;
                FineLowFac.Value = mat.SelectedThickness.AWJLowFac3 * 100.0;
                FineCorner.Value = ue.Value * mat.SelectedThickness.FCornerFactorInner;
                FineOuterCorner.Value = ue.Value * mat.SelectedThickness.FCornerFactorOuter;
                fm.TVL(mat.Thickness, FineLow.Value, out tac, out voc, out lag);
                FineTACLow.Value = TACAngle(tac);
                FineSteps.Value = CalcSteps(FineHigh.Value, FineLow.Value, mat.SelectedThickness.FStepFactor);
            }
            else if (ue == XFineLow)
            {
                mat.SelectedThickness.AWJLowFac4 = 1.0;
                mat.SelectedThickness.AWJHighFac4 = 1.0;
                Abrasive ab = new Abrasive(mat, mac);
                AbrQual q = ab.GetFeed(Quality.XFine, mat.Thickness, false);
                mat.SelectedThickness.AWJHighFac4 = XFineHigh.Value / q.High;
                mat.SelectedThickness.AWJLowFac4 = XFineLow.Value / q.Low;
                XFineLowFac.Value = mat.SelectedThickness.AWJLowFac4 * 100.0;
                XFineCorner.Value = ue.Value * mat.SelectedThickness.XFCornerFactorInner;
                XFineOuterCorner.Value = ue.Value * mat.SelectedThickness.XFCornerFactorOuter;
                fm.TVL(mat.Thickness, XFineLow.Value, out tac, out voc, out lag);
                XFineTACLow.Value = TACAngle(tac);
                XFineSteps.Value = CalcSteps(XFineHigh.Value, XFineLow.Value, mat.SelectedThickness.XFStepFactor);
            }
        }

        /// <summary>
        /// Inverse of the handler above, for the low percentage editors. The percentage × 0.01
        /// becomes the low factor, and the low-feed editor is reread from GetFeed. The corner
        /// speeds, low-feed TAC angle and steps then follow from it.
        /// </summary>
        private void XRoughLowFac_Validated(object sender, EventArgs e)
        {
            UniEdit ue = sender as UniEdit;
            if (ue == null)
                return;
            if (ue == XRoughLowFac)
            {
                // For example, 75 becomes 0.75.
                mat.SelectedThickness.AWJLowFac0 = XRoughLowFac.Value * 0.01;
                Abrasive ab = new Abrasive(mat, mac);
                AbrQual q = ab.GetFeed(Quality.XRough, mat.Thickness, false);
                XRoughLow.Value = q.Low;
                // Corner speeds use the new low feed times the unchanged corner factors.
                XRoughCorner.Value = q.Low * mat.SelectedThickness.XRCornerFactorInner;
                XRoughOuterCorner.Value = q.Low * mat.SelectedThickness.XRCornerFactorOuter;
                fm.TVL(mat.Thickness, XRoughLow.Value, out tac, out voc, out lag);
                XRoughTACLow.Value = TACAngle(tac);
                // Steps use the stored step factor with the new low feed.
                XRoughSteps.Value = CalcSteps(XRoughHigh.Value, XRoughLow.Value, mat.SelectedThickness.XRStepFactor);
            }
            else if (ue == RoughLowFac)
            {
                mat.SelectedThickness.AWJLowFac1 = RoughLowFac.Value * 0.01;
                Abrasive ab = new Abrasive(mat, mac);
                AbrQual q = ab.GetFeed(Quality.Rough, mat.Thickness, false);
                RoughLow.Value = q.Low;
                RoughCorner.Value = q.Low * mat.SelectedThickness.RCornerFactorInner;
                RoughOuterCorner.Value = q.Low * mat.SelectedThickness.RCornerFactorOuter;
                fm.TVL(mat.Thickness, RoughLow.Value, out tac, out voc, out lag);
                RoughTACLow.Value = TACAngle(tac);
                RoughSteps.Value = CalcSteps(RoughHigh.Value, RoughLow.Value, mat.SelectedThickness.RStepFactor);

            }
            else if (ue == MediumLowFac)
            {
                mat.SelectedThickness.AWJLowFac2 = MediumLowFac.Value * 0.01;
                Abrasive ab = new Abrasive(mat, mac);
                AbrQual q = ab.GetFeed(Quality.Medium, mat.Thickness, false);
                MediumLow.Value = q.Low;
                MediumCorner.Value = q.Low * mat.SelectedThickness.MCornerFactorInner;
                MediumOuterCorner.Value = q.Low * mat.SelectedThickness.MCornerFactorOuter;
                fm.TVL(mat.Thickness, MediumLow.Value, out tac, out voc, out lag);
                MediumTACLow.Value = TACAngle(tac);
                MediumSteps.Value = CalcSteps(MediumHigh.Value, MediumLow.Value, mat.SelectedThickness.MStepFactor);
            }
            else if (ue == FineLowFac)
            {
                mat.SelectedThickness.AWJLowFac3 = FineLowFac.Value * 0.01;
                Abrasive ab = new Abrasive(mat, mac);
                AbrQual q = ab.GetFeed(Quality.Fine, mat.Thickness, false);
                FineLow.Value = q.Low;
                FineCorner.Value = q.Low * mat.SelectedThickness.FCornerFactorInner;
                FineOuterCorner.Value = q.Low * mat.SelectedThickness.FCornerFactorOuter;
                fm.TVL(mat.Thickness, FineLow.Value, out tac, out voc, out lag);
                FineTACLow.Value = TACAngle(tac);
                FineSteps.Value = CalcSteps(FineHigh.Value, FineLow.Value, mat.SelectedThickness.FStepFactor);
            }
            else if (ue == XFineLowFac)
            {
                mat.SelectedThickness.AWJLowFac4 = XFineLowFac.Value * 0.01;
                Abrasive ab = new Abrasive(mat, mac);
                AbrQual q = ab.GetFeed(Quality.XFine, mat.Thickness, false);
                XFineLow.Value = q.Low;
                XFineCorner.Value = q.Low * mat.SelectedThickness.XFCornerFactorInner;
                XFineOuterCorner.Value = q.Low * mat.SelectedThickness.XFCornerFactorOuter;
                fm.TVL(mat.Thickness, XFineLow.Value, out tac, out voc, out lag);
                XFineTACLow.Value = TACAngle(tac);
                XFineSteps.Value = CalcSteps(XFineHigh.Value, XFineLow.Value, mat.SelectedThickness.XFStepFactor);
            }
        }
    }
}
