/*
 * Shows a number with its unit symbol in an autosized child Label. The number is kept in val in
 * value units. For display it is converted into an edit unit chosen from UnitConverter's current
 * unit system, where USInch can swap in the US units. It is then formatted with a decimal count
 * chosen by DecimalMode. Every property setter calls SetSymbolText, which fills the template's
 * unit and value placeholders and writes the result to the label; the label's resize then resizes
 * the control. EditValue reads and writes the number in edit units, converting to and from value
 * units.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Globalization;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// This class is an implementation of the 'UniLabel' control.
    /// </summary>
    public class UniLabel : System.Windows.Forms.UserControl
    {
        #region Fields

        /// <summary>
        /// Holds the rendered text; FormattedSymbolText returns it as is.
        /// </summary>
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Stored in ValueUnit/ValueUnitPer, or in EditUnit/EditUnitPer where those are None; never
        /// in the US edit units.
        /// </summary>
        private double val;
        /// <summary>
        /// Template: SetSymbolText replaces Constants.LabelMaskStart with the unit symbol and
        /// Constants.Mask with the formatted number.
        /// </summary>
        private string symboltext = Constants.LabelMask;
        /// <summary>
        /// Used instead of symboltext only in USInch mode, with USEditUnit set and this string
        /// non-empty.
        /// </summary>
        private string ussymboltext = "";
        private UnitType editunit;
        private UnitType editperunit;
        private UnitType useditunit;
        private UnitType useditperunit;
        private UnitType valueunit;
        private UnitType valueperunit;
        private int decimalplaces;
        private int usdecimalplaces;
        private bool fixeddecimals;
        private DecimalMode decimalmode;

        private System.ComponentModel.IContainer components;

        #endregion

        public UniLabel()
        {
            InitializeComponent();
            // Matches the DefaultValue attributes. Assigning the fields directly skips
            // SetSymbolText, so the label keeps its designer text until a setter or SetSymbolText
            // runs.
            decimalplaces = 3; usdecimalplaces = 4;
        }

        [System.ComponentModel.DefaultValue(0.0), Bindable(true), Category("Formatting and units")
        , Description("The actual value of the control in units given by ValueUnit and ValueUnitPer")]
        public double Value
        {
            get
            {
                return val;
            }
            set
            { 
                // Every setter rebuilds the label text at once, so setting several properties in a
                // row reformats each time.
                val = value; SetSymbolText(); 
            }
        }

        [System.ComponentModel.DefaultValue(3), Bindable(true), Category("Formatting and units")
        , Description("The number of decimals to use when the sysem is in metric mode.")]
        public int DecimalPlaces
        {
            get
            {
                return decimalplaces;
            }
            set
            {
                decimalplaces = value; SetSymbolText();
            }
        }
        [System.ComponentModel.DefaultValue(4), Bindable(true), Category("Formatting and units")
        , Description("The number of decimals to use when the sysem is in US mode. If the USEditUnit is set to None, the value of DecimalPlaces is used instead.")]
        public int USDecimalPlaces
        {
            get
            {
                return usdecimalplaces;
            }
            set
            {
                usdecimalplaces = value; SetSymbolText();
            }
        }

        [System.ComponentModel.DefaultValue(DecimalMode.FromDecimalPlaces), Bindable(true), Category("Formatting and units"),
        Description("How the number of decimals to use is obtained.")]
        public DecimalMode DecimalMode
        {
            get { return decimalmode; }
            set { decimalmode = value; SetSymbolText();  }
        }

        [System.ComponentModel.DefaultValue(false), Bindable(true), Category("Formatting and units")
        , Description("If the formatting uses fixed number of decimals (true) or if it trucates zeroes (false).")]
        public bool FixedDecimals
        {
            get { return fixeddecimals; }
            set { fixeddecimals = value; SetSymbolText(); }
        }


        [System.ComponentModel.DefaultValue("@ #"), Bindable(true), Category("Formatting and units")
        , Description("If not empty, this string overrides the suffix symbol for the current edit unit."), Localizable(true)]
        public string SymbolText
        {
            get
            {
                return symboltext;
            }
            set { symboltext = value; SetSymbolText(); }
        }

        [System.ComponentModel.DefaultValue(""), Bindable(true), Category("Formatting and units")
        , Description("If not empty, this string overrides the suffix symbol for the current edit unit.")]
        public string USSymbolText
        {
            get
            {
                return ussymboltext;
            }
            set
            {
                ussymboltext = value; SetSymbolText();
            }
        }

        /// <summary>
        /// In FromDecimalPlaces mode, USDecimalPlaces is used only when the system is not Metric
        /// and USEditUnit is set; otherwise DecimalPlaces applies. The Angular and Linear modes
        /// take the count from UnitConverter's global settings.
        /// </summary>
        int ActualDecimalPlaces
        {
            get
            {
                if (decimalmode == DecimalMode.FromDecimalPlaces)
                {
                    if (UnitConverter.UnitSystem == UnitSystem.Metric) return DecimalPlaces;
                    if (useditunit == UnitType.None) return DecimalPlaces;
                    return USDecimalPlaces;
                }
                else if (decimalmode == DecimalMode.AngularUnits) return UnitConverter.GetAngularDecimalPlaces();
                else if (decimalmode == DecimalMode.LinearUnits) return UnitConverter.GetLinearDecimalPlaces();
                // Any other DecimalMode value falls back to 3 decimals.
                return 3;
            }
        }

        string FormatString
        {
            get
            {
                int dp = ActualDecimalPlaces;
                // Fixed mode fills Constants.F with dp. The other pattern repeats '#' dp times,
                // e.g. '###' for dp = 3; in .NET custom numeric formats each '#' prints a digit
                // only where needed.
                if (fixeddecimals) return string.Format(Constants.F, dp);
                return Constants.PZeros + new string('#',dp) + Constants.Dot;
            }
        }


        [System.ComponentModel.DefaultValue(UnitType.None), Bindable(true), Category("Formatting and units")
        , Description("The main unit type we edit.")]
        public UnitType EditUnit
        {
            get
            {
                return editunit;
            }
            set
            {
                editunit = value;
                SetSymbolText();
            }
        }

        [System.ComponentModel.DefaultValue(UnitType.None), Bindable(true), Category("Formatting and units")
        , Description("The main /per unit type we edit. Set to None to ignore. ('straight conversion')")]
        public UnitType EditUnitPer
        {
            get
            {
                return editperunit;
            }
            set
            {
                editperunit = value;
                SetSymbolText();
            }
        }

        [System.ComponentModel.DefaultValue(UnitType.None), Bindable(true), Category("Formatting and units")
        , Description("The unit type we edit if the system is in US mode. If set to None, The value of EditUnit is used.")]
        public UnitType USEditUnit
        {
            get
            {
                return useditunit;
            }
            set
            {
                useditunit = value;
                SetSymbolText();
            }
        }

        [System.ComponentModel.DefaultValue(UnitType.None), Bindable(true), Category("Formatting and units")
        , Description("The /per unit type we edit if the system is in US mode. If set to None, The value of EditUnitPer is used.")]
        public UnitType USEditUnitPer
        {
            get
            {
                return useditperunit;
            }
            set
            {
                useditperunit = value;
                SetSymbolText();
            }
        }

        [System.ComponentModel.DefaultValue(UnitType.None), Bindable(true), Category("Formatting and units")
        , Description("The unit type Value property uses. If set to None, The value of EditUnit is used.")]
        public UnitType ValueUnit
        {
            get
            {
                return valueunit;
            }
            set
            {
                valueunit = value;
                SetSymbolText();
            }
        }

        [System.ComponentModel.DefaultValue(UnitType.None), Bindable(true), Category("Formatting and units")
        , Description("The /per unit type Value property uses. If set to None, The value of EditUnitPer is used.")]
        public UnitType ValueUnitPer
        {
            get
            {
                return valueperunit;
            }
            set
            {
                valueperunit = value;
                SetSymbolText();
            }
        }

        /// <summary>
        /// DefaultLinearUnits and DefaultAngularUnits are placeholders resolved to UnitConverter's
        /// current defaults.
        /// </summary>
        bool IsDefaultUnit(UnitType u)
        {
            return (u == UnitType.DefaultAngularUnits) || (u == UnitType.DefaultLinearUnits);
        }

        UnitType ActualEditUnit()
        {
            UnitType u = EditUnit;
            // The US unit replaces EditUnit only in USInch mode, only when EditUnit is not a
            // default placeholder, and only when USEditUnit is set; whichever unit is chosen, a
            // placeholder is then resolved. Example: EditUnit = DefaultLinearUnits is kept even in
            // USInch mode and becomes UnitConverter.DefaultLinearUnits.
            if (UnitConverter.UnitSystem == UnitSystem.USInch && !IsDefaultUnit(u) && USEditUnit != UnitType.None) u = USEditUnit;
            if (u == UnitType.DefaultLinearUnits) return UnitConverter.DefaultLinearUnits;
            if (u == UnitType.DefaultAngularUnits) return UnitConverter.DefaultAngularUnits;
            return u;
        }

        UnitType ActualEditPerUnit()
        {
            UnitType u = EditUnitPer;
            // Same selection as ActualEditUnit, applied to the per unit.
            if (UnitConverter.UnitSystem == UnitSystem.USInch && !IsDefaultUnit(u) && USEditUnitPer != UnitType.None) u = USEditUnitPer;
            if (u == UnitType.DefaultLinearUnits) return UnitConverter.DefaultLinearUnits;
            if (u == UnitType.DefaultAngularUnits) return UnitConverter.DefaultAngularUnits;
            return u;
        }

        /// <summary>
        /// The US symbol override is tied to USEditUnit: with USEditUnit None, ussymboltext is
        /// ignored even in USInch mode.
        /// </summary>
        string ActualSymbolText()
        {
            if (UnitConverter.UnitSystem == UnitSystem.USInch)
            {
                if (USEditUnit == UnitType.None) return symboltext;
                else
                {
                    if (ussymboltext != Constants.Empty) return ussymboltext;
                    return symboltext;
                }
            }
            return symboltext; // metric
        }

        public void SetSymbolText()
        {
            string sym = ActualSymbolText();
            UnitType u = ActualEditUnit(); UnitType pu = ActualEditPerUnit();
            string usym = UnitConverter.GetLogic(u).Symbol;
            // When the per unit's symbol is empty, only the main symbol is shown. Otherwise the
            // two are joined with Constants.Slash, giving A, Slash, B for symbols A and B.
            string pusym = UnitConverter.GetLogic(pu).Symbol;
            string full;
            if (pusym == Constants.Empty)  full = usym;
            else full = usym + Constants.Slash + pusym;

            // Both placeholders are replaced wherever they occur; a template without them is shown
            // unchanged.
            sym = sym.Replace(Constants.LabelMaskStart, full);
            sym = sym.Replace(Constants.Mask, CalcValueText());

            // Changing the autosized label's text can resize it, which in turn resizes the control
            // through label1_Resize.
            label1.Text = sym;
        }

        public string FormattedSymbolText
        {
            get
            {
                return label1.Text;
            }
        }


        /// <summary>
        /// Invariant culture keeps '.' as the decimal separator regardless of the user's locale.
        /// </summary>
        string RTOS(double val)
        {
            return string.Format(CultureInfo.InvariantCulture, FormatString, val);
        }
        /// <summary>
        /// Parses with the same invariant culture as RTOS, and returns false rather than throwing
        /// on bad text.
        /// </summary>
        bool ATOF(string str, out double res)
        {
            return Double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out res);
        }

        /// <summary>
        /// Converts val from value units into the actual edit units and formats it. If either per
        /// unit is None, the per parts are dropped and a single-unit conversion is done; otherwise
        /// the rate is converted in both parts. Example: with ValueUnit None, EditUnit X, USInch
        /// mode and USEditUnit Y, the conversion runs from X to Y.
        /// </summary>
        public string CalcValueText()
        {
            UnitType u = ActualEditUnit();
            UnitType pu = ActualEditPerUnit();
            UnitType vu = ValueUnit, vpu = ValueUnitPer;
            // The fallback is the raw EditUnit/EditUnitPer, not the US or resolved unit, so val
            // keeps its meaning when the unit system changes.
            if (vu == UnitType.None) vu = EditUnit;
            if (vpu == UnitType.None) vpu = EditUnitPer;
            double tmp;
            // two step conversion?
            if (pu == UnitType.None || vpu == UnitType.None)
                tmp = UnitConverter.Convert(val, vu, u);
            else
                tmp = UnitConverter.Convert(val, vu, vpu, u, pu);
            return RTOS(tmp);
        }

        private void UserControl1_Load(object sender, System.EventArgs e)
        {
            SetSymbolText();
        }

        /// <summary>
        /// The getter repeats CalcValueText's conversion without formatting. The setter runs it
        /// backwards, from edit units into value units, stores val and rebuilds the text.
        /// </summary>
        public double EditValue
        {
            get
            {
                UnitType u = ActualEditUnit();
                UnitType pu = ActualEditPerUnit();
                UnitType vu = ValueUnit, vpu = ValueUnitPer;
                if (vu == UnitType.None) vu = EditUnit;
                if (vpu == UnitType.None) vpu = EditUnitPer;
                double tmp;
                // two step conversion?
                if (pu == UnitType.None || vpu == UnitType.None)
                    tmp = UnitConverter.Convert(val, vu, u);
                else
                    tmp = UnitConverter.Convert(val, vu, vpu, u, pu);
                return tmp;
            }
            set
            {
                UnitType u = ActualEditUnit();
                UnitType pu = ActualEditPerUnit();
                UnitType vu = ValueUnit, vpu = ValueUnitPer;
                if (vu == UnitType.None) vu = EditUnit;
                if (vpu == UnitType.None) vpu = EditUnitPer;
                double tmp;
                // two step conversion?
                if (pu == UnitType.None || vpu == UnitType.None)
                    tmp = UnitConverter.Convert(value, u, vu);
                else
                    tmp = UnitConverter.Convert(value, u, pu, vu, vpu);
                val = tmp; SetSymbolText();
            }
        }

        private void label1_Resize(object sender, System.EventArgs e)
        {
            // Keeps the control just wider than the autosized label, which sits at x = 1.
            this.Size = new System.Drawing.Size(label1.Width + 3, label1.Height);
        }

        private void label1_DoubleClick(object sender, System.EventArgs e)
        {
            // The label covers the control, so its double-click is re-raised as the control's own
            // DoubleClick.
            OnDoubleClick(e);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only a managed dispose frees the designer container.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(1, 0);
            this.label1.Margin = new System.Windows.Forms.Padding(0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(28, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = Constants.LabelMask;
            this.label1.DoubleClick += new System.EventHandler(this.label1_DoubleClick);
            this.label1.Resize += new System.EventHandler(this.label1_Resize);
            // 
            // UniLabel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.label1);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "UniLabel";
            this.Size = new System.Drawing.Size(100, 13);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
