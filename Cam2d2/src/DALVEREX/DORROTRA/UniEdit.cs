/*
 * Implements a WinForms user control that shows and edits one number through a label and a text
 * box, converting between the units the value is stored in and the units it is typed in. The
 * stored number lives in val, expressed in ValueUnit/ValueUnitPer, or EditUnit/EditUnitPer where
 * those are None. SetText converts val into the actual edit units and writes the formatted text.
 * Keystrokes set edited, and Validating then parses the text, converts it back, range-checks it
 * and stores it. Validated calls SetText to reformat the box. Nearly every setter that affects the
 * display calls SetText or SetSymbolText, so changes show at once.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// An edit control that handles edit units
    /// </summary>
    [System.ComponentModel.ToolboxItem(true)]
    public partial class UniEdit : UserControl
    {
        /// <summary>
        /// The stored number, always in value units. It is only changed through Value, EditValue or
        /// a successful Validating pass; SetText never writes back to it.
        /// </summary>
        private double val;
        private UnitType editunit;
        private UnitType editperunit;
        private UnitType useditunit;
        private UnitType useditperunit;
        private UnitType valueunit;
        private UnitType valueperunit;
        private int decimalplaces;
        private int usdecimalplaces;
        private bool fixeddecimals;
        /// <summary>
        /// Set by any keystroke that KeyPress lets through. Validating and IsValid parse the text
        /// box only while it is true, so text that SetText produced, rounded to the display
        /// decimals, is never read back into val. A successful Validating clears it.
        /// </summary>
        private bool edited;
        /// <summary>
        /// The label text placed before the unit suffix. The value held in CiHelper.NoSymbol
        /// suppresses the whole label, suffix included.
        /// </summary>
        private string symboltext = "";
        private string ussymboltext = "";
        private DecimalMode decimalmode;
        private bool suffixmode;
        /// <summary>
        /// Static, so it is shared by every instance. It is measured once, by the first constructor
        /// that finds it zero, using that instance's font.
        /// </summary>
        private static int suffixwidth;

        /// <summary>
        /// Validating and IsValid check the min and max bounds only when these flags are set. The
        /// bounds apply to the value converted to value units, not to the typed edit-unit number.
        /// </summary>
        private bool minvalueenabled;
        private bool maxvalueenabled;
        private bool defaultvalueenabled;
        private double minvalue = -1e6;
        private double maxvalue = 1e+6;
        private double defaultvalue;
        private Color defaultcolor = Color.Blue;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        protected System.Windows.Forms.Label Alabel1;
        protected System.Windows.Forms.TextBox textBox1;

        /// <summary>
        /// Constructor
        /// </summary>
        public UniEdit()
        {
            // The defaults 3 and 4 below match the DefaultValue attributes on DecimalPlaces and
            // USDecimalPlaces. This keeps the designer from serializing them.
            InitializeComponent();
            decimalplaces = 3;
            usdecimalplaces = 4;
            if (suffixwidth == 0)
                suffixwidth = TextRenderer.MeasureText(" ok ", this.Font).Width + 2;
        }

        [Category("Formatting and units")]
        [Description("The actual value of the control in units given by ValueUnit and ValueUnitPer")]
        [DefaultValue(typeof(double), "0")]
        [Bindable(true)]
        public double Value
        {
            get { return val; }
            set 
            { 
                val = value; 
                SetText(); 
            }
        }

        /// <summary>
        /// Math.Round defaults to banker's rounding, so 2.5 gives 2 and 3.5 gives 4. The cast then
        /// truncates the already rounded double.
        /// </summary>
        public int IntValue
        {
            get { return (int)Math.Round(val); }
        }


        [Category("Formatting and units")]
        [Description("If the DefaultValue should be considered")]
        [DefaultValue(typeof(bool), "false")]
        [Bindable(true)]
        public bool DefaultValueEnabled
        {
            get { return defaultvalueenabled; }
            set
            {
                defaultvalueenabled = value;
                SetText();
            }
        }

        /// <summary>
        /// Stored in the same value units as Value. SetText converts it alongside val and compares
        /// the two in value units when choosing the text color.
        /// </summary>
        [Category("Formatting and units")]
        [Description("The default value of the control in units given by ValueUnit and ValueUnitPer")]
        [Bindable(true)]
        [DefaultValue(typeof(double), "0")]
        public double DefaultValue
        {
            get { return defaultvalue; }
            set
            {
                defaultvalue = value;
                SetText();
            }
        }


        [Category("Formatting and units")]
        [Description("The color of the text if the value is not the same as the default value")]
        [Bindable(true)]
        public Color DefaultColor
        {
            get { return defaultcolor; }
            set
            {
                defaultcolor = value;
                SetText();
            }
        }


        [Category("Formatting and units")]
        [Description("If the MinValue should be considered when validating input data.")]
        [DefaultValue(typeof(bool), "false")]
        [Bindable(true)]
        public bool MinValueEnabled 
        { 
            get { return minvalueenabled; } 
            set { minvalueenabled = value; }
        }


        [Category("Formatting and units")]
        [Description("If the MaxValue should be considered when validating input data.")]
        [DefaultValue(typeof(bool), "false")]
        [Bindable(true)]
        public bool MaxValueEnabled 
        { 
            get { return maxvalueenabled; } 
            set { maxvalueenabled = value; }
        }


        [Category("Formatting and units")]
        [Description("The minimum value the user can enter. Considered if MinValueEnabled is true.")]
        [DefaultValue(typeof(double), "-1000000")]
        [Bindable(true)]
        public double MinValue
        {
            get { return minvalue; }
            set { minvalue = value; }
        }


        [Category("Formatting and units")]
        [Description("The maximum value the user can enter. Considered if MaxValueEnabled is true.")]
        [DefaultValue(typeof(double), "1000000")]
        [Bindable(true)]
        public double MaxValue
        {
            get { return maxvalue; }
            set { maxvalue = value; }
        }


        [Category("Formatting and units")]
        [Description("The number of decimals to use when the sysem is in metric mode.")]
        [DefaultValue(typeof(int), "3")]
        [Bindable(true)]
        public int DecimalPlaces
        {
            get { return decimalplaces; }
            set
            {
                decimalplaces = value;
                SetText();
            }
        }


        [Category("Formatting and units")]
        [Description("If symbol text is placed after the edit field.")]
        [DefaultValue(typeof(bool), "false")]
        [Bindable(true)]
        public bool SuffixMode
        {
            get { return suffixmode; }
            set
            {
                // Relayout happens only on a real change, so setting the same mode twice does not
                // shift the controls twice.
                if (suffixmode != value)
                {
                    // The label's text height is needed for centering and sizing. An empty label
                    // measures zero high, so a single space is measured instead to keep a line's
                    // height.
                    Size nor = TextRenderer.MeasureText(Alabel1.Text, Alabel1.Font);
                    if (nor.Height == 0)
                        nor = TextRenderer.MeasureText(" ", Alabel1.Font);
                    suffixmode = value;
                    if (suffixmode)
                    {
                        // In suffix mode the text box sits on the top row and leaves suffixwidth
                        // pixels on its right for the label. For example, with a text box 20 high
                        // and a label 13 high, the label top becomes (20 - 13) / 2 = 3.
                        textBox1.Width = ClientSize.Width - suffixwidth;
                        textBox1.Top = 0;
                        Alabel1.Left = textBox1.Left + textBox1.Width + 2;
                        ClientSize = new Size(ClientSize.Width, textBox1.Height + 4);
                        Alabel1.Top = textBox1.Top + (textBox1.Height - nor.Height) / 2;
                    }
                    else
                    {
                        // Outside suffix mode the label sits above the box, so the control's
                        // height is the box height plus one line of label text.
                        Alabel1.Left = -2;
                        Alabel1.Top = 0;
                        textBox1.Top = Alabel1.Top + Alabel1.Height;
                        ClientSize = new Size(ClientSize.Width, textBox1.Height + nor.Height);
                    }
                }
            }
        }

        [Category("Formatting and units")]
        [Description("The number of decimals to use when the sysem is in US mode. If the USEditUnit is set to None, the value of DecimalPlaces is used instead.")]
        [DefaultValue(typeof(int), "4")]
        [Bindable(true)]
        public int USDecimalPlaces
        {
            get { return usdecimalplaces; }
            set
            {
                usdecimalplaces = value;
                SetText();
            }
        }

        [Category("Formatting and units")]
        [Description("How the number of decimals to use is obtained.")]
        [DefaultValue(typeof(DecimalMode), "FromDecimalPlaces")]
        [Bindable(true)]
        public DecimalMode DecimalMode
        {
            get { return decimalmode; }
            set
            {
                decimalmode = value;
                SetText();
            }
        }

        [Category("Formatting and units")]
        [Description("If the formatting uses fixed number of decimals (true) or if it trucates zeroes (false).")]
        [DefaultValue(typeof(bool), "false")]
        [Bindable(true)]
        public bool FixedDecimals
        {
            get { return fixeddecimals; }
            set
            {
                fixeddecimals = value;
                SetText();
            }
        }

        [Category("Formatting and units")]
        [Description("If not empty, this string overrides the suffix symbol for the current edit unit.")]
        [DefaultValue(typeof(string), "")]
        [Localizable(true)]
        [Bindable(true)]
        public string SymbolText
        {
            get { return symboltext; }
            set
            {
                symboltext = value;
                SetSymbolText();
            }
        }

        [Category("Formatting and units")]
        [Description("If not empty, this string overrides the suffix symbol for the current edit unit.")]
        [DefaultValue(typeof(string), "")]
        [Bindable(true)]
        public string USSymbolText
        {
            get { return ussymboltext; }
            set
            {
                ussymboltext = value;
                SetSymbolText();
            }
        }

        #region private helpers
        

        /// <summary>
        /// In FromDecimalPlaces mode, metric uses DecimalPlaces. Any other unit system uses
        /// USDecimalPlaces, but only when a USEditUnit is set; otherwise it falls back to
        /// DecimalPlaces. The other modes defer to UnitConverter, and an unmatched mode gives 3.
        /// </summary>
        private int ActualDecimalPlaces
        {
            get 
            {
                if (DecimalMode == DecimalMode.FromDecimalPlaces)
                {
                    if (UnitConverter.UnitSystem == UnitSystem.Metric)
                        return DecimalPlaces;
                    else
                    {
                        if (USEditUnit == UnitType.None)
                            return DecimalPlaces;
                        else
                            return USDecimalPlaces;
                    }
                }
                else
                    if (DecimalMode == DecimalMode.AngularUnits)
                        return UnitConverter.GetAngularDecimalPlaces();
                    else
                        if (DecimalMode == DecimalMode.LinearUnits)
                            return UnitConverter.GetLinearDecimalPlaces();
                        else
                            return 3;
            }
        }

        /// <summary>
        /// Without fixed decimals the pattern is "{0:0." plus one '#' per decimal. For n = 3 this
        /// is "{0:0.###}", which turns 1.23456 into "1.235" and 2.5 into "2.5". The fixed variant
        /// comes from Constants.F with n filled in.
        /// </summary>
        private string FormatString
        {
            get
            {
                int n = ActualDecimalPlaces;
                if (fixeddecimals)
                    return string.Format(Constants.F, n);
                else
                    return RTOFormatBase + new string('#', n) + "}";
            }
        }

        #endregion

        #region EditUnit properties

        /// <summary>
        /// Measuring unit
        /// </summary>
        [Category("Formatting and units")]
        [Description("The main unit type we edit.")]
        [DefaultValue(typeof(UnitType), "none")]
        [Bindable(true)]
        public UnitType EditUnit
        {
            get { return editunit; }
            set
            { 
                editunit = value;
                SetSymbolText();
                SetText();
            }
        }

        /// <summary>
        /// /per unit type. If this is set to None: straight conversion.
        /// </summary>
        [Category("Formatting and units")]
        [Description("The main /per unit type we edit. Set to None to ignore. ('straight conversion')")]
        [DefaultValue(typeof(UnitType), "none")]
        [Bindable(true)]
        public UnitType EditUnitPer
        {
            get { return editperunit; }
            set 
            { 
                editperunit = value;
                SetSymbolText();
                SetText();
            }
        }

        [Category("Formatting and units")]
        [Description("The unit type we edit if the system is in US mode. If set to None, The value of EditUnit is used.")]
        [DefaultValue(typeof(UnitType), "none")]
        [Bindable(true)]
        public UnitType USEditUnit
        {
            get { return useditunit; }
            set { useditunit = value; SetSymbolText(); SetText(); }
        }

        [Category("Formatting and units")]
        [Description("The /per unit type we edit if the system is in US mode. If set to None, The value of EditUnitPer is used.")]
        [DefaultValue(typeof(UnitType), "none")]
        [Bindable(true)]
        public UnitType USEditUnitPer
        {
            get { return useditperunit; }
            set { useditperunit = value; SetSymbolText(); SetText(); }
        }

        [Category("Formatting and units")]
        [Description("The unit type Value property uses. If set to None, The value of EditUnit is used.")]
        [DefaultValue(typeof(UnitType), "none")]
        [Bindable(true)]
        public UnitType ValueUnit
        {
            get { return valueunit; }
            set { valueunit = value; SetText(); }
        }

        [Category("Formatting and units")]
        [Description("The /per unit type Value property uses. If set to None, The value of EditUnitPer is used.")]
        [DefaultValue(typeof(UnitType), "none")]
        [Bindable(true)]
        public UnitType ValueUnitPer
        {
            get { return valueperunit; }
            set { valueperunit = value; SetText(); }
        }

        /// <summary>
        /// These two unit types stand for whatever default the UnitConverter currently uses. They
        /// are resolved at display time rather than swapped for US units.
        /// </summary>
        private bool IsDefaultUnit(UnitType u)
        {
            return u == UnitType.DefaultAngularUnits || u == UnitType.DefaultLinearUnits;
        }

        /// <summary>
        /// A US unit replaces EditUnit only in USInch mode, only when EditUnit is not a default
        /// placeholder, and only when USEditUnit is not None. A default placeholder is then
        /// replaced by the converter's current default linear or angular unit.
        /// </summary>
        private UnitType ActualEditUnit()
        {
            UnitType ret = EditUnit;
            if ((UnitConverter.UnitSystem == UnitSystem.USInch) && !IsDefaultUnit(ret) && USEditUnit != UnitType.None)
                ret = USEditUnit;
            if (ret == UnitType.DefaultLinearUnits)
                return UnitConverter.DefaultLinearUnits;
            else
                if (ret == UnitType.DefaultAngularUnits)
                return UnitConverter.DefaultAngularUnits;
            else
                return ret;
        }

        /// <summary>
        /// Same selection as ActualEditUnit, applied to the per unit: the US per unit wins only in
        /// USInch mode, then default placeholders are resolved.
        /// </summary>
        private UnitType ActualEditPerUnit()
        {
            UnitType ret = EditUnitPer;
            if ((UnitConverter.UnitSystem == UnitSystem.USInch) && !IsDefaultUnit(ret) && USEditUnitPer != UnitType.None)
                ret = USEditUnitPer;
            if (ret == UnitType.DefaultLinearUnits)
                return UnitConverter.DefaultLinearUnits;
            else
                if (ret == UnitType.DefaultAngularUnits)
                return UnitConverter.DefaultAngularUnits;
            else
                return ret;
        }

        /// <summary>
        /// USSymbolText is used only in USInch mode with a USEditUnit set and a non-empty
        /// USSymbolText. Every other case uses SymbolText.
        /// </summary>
        private string ActualSymbolText()
        {
            if (UnitConverter.UnitSystem == UnitSystem.USInch)
            { // USInch
                if (USEditUnit == UnitType.None)
                    return symboltext;
                else
                    if (ussymboltext != "")
                        return ussymboltext;
                    else
                        return symboltext;
            }
            else // metric
                return symboltext;
        }

        /// <summary>
        /// Builds the label from the chosen symbol text and the unit symbols reported by
        /// UnitConverter.GetLogic. The per symbol is added after a slash only when it is non-empty.
        /// </summary>
        public void SetSymbolText()
        {
            string ret = ActualSymbolText();
            // The marker compares against the symbol text before any suffix is appended. It blanks
            // the label instead of showing units.
            if (ret == CiHelper.NoSymbol)
            {
                Alabel1.Text = "";
                return;
            }
            UnitType main = ActualEditUnit();
            UnitType per = ActualEditPerUnit();

            string suffix1 = UnitConverter.GetLogic(main).Symbol;
            string suffix2 = UnitConverter.GetLogic(per).Symbol;
            string suffix;
            if (suffix2 == "")
                suffix = suffix1;
            else
                suffix = suffix1 + CiHelper.Slash + suffix2;
            // If the main unit's symbol is "mm" and the per unit's is "min", symbol text "Feed"
            // becomes "Feed (mm/min)". In suffix mode it becomes "Feedmm/min", with nothing
            // inserted between them. When both unit symbols are empty, the label is just the
            // symbol text.
            if (suffix != "")
            {
                if (SuffixMode)
                    ret += suffix;
                else
                    ret += " (" + suffix + ")";
            }
            Alabel1.Text = ret;
        }

        /// <summary>
        /// Returns the final formatted symbol.
        /// </summary>
        public string FormattedSymbolText
        {
            get { return Alabel1.Text; }
        }

        /// <summary>
        /// Formats the contained value
        /// </summary>
        private string RTOS(double val)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, FormatString, val);
        }

        /// <summary>
        /// Converts string to double
        /// </summary>
        private bool ATOF(string str, out double res)
        {
            return double.TryParse(str, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out res);
        }

        /// <summary>
        /// Converts from value units to the actual edit units. Value units fall back to
        /// EditUnit/EditUnitPer, not to the resolved actual units.
        /// </summary>
        public void SetText()
        {
            UnitType main = ActualEditUnit();
            UnitType per = ActualEditPerUnit();
            UnitType val_main = ValueUnit;
            UnitType val_per = ValueUnitPer;
            if (val_main == UnitType.None)
                val_main = EditUnit;
            if (val_per == UnitType.None)
                val_per = EditUnitPer;
            double v, d;
            // A two-unit conversion needs both sides to have a per unit. If either per unit is
            // None, only the main units are converted.
            if ((per == UnitType.None) || (val_per == UnitType.None))
            {
                v = UnitConverter.Convert(val, val_main, main);
                d = UnitConverter.Convert(defaultvalue, val_main, main);
            }
            else
            {
                v = UnitConverter.Convert(val, val_main, val_per, main, per);
                d = UnitConverter.Convert(defaultvalue, val_main, val_per, main, per);
            }
            // The color compares DefaultValue and Value in value units with a 1e-6 tolerance. It
            // does not use the converted v and d. Any color assigned through TextForeColor is
            // overwritten on the next SetText.
            textBox1.ForeColor = (DefaultValueEnabled && Math.Abs(DefaultValue - Value) > 1e-6) ? DefaultColor : System.Drawing.SystemColors.WindowText;
            textBox1.Text = RTOS(v);
        }


        /// <summary>
        /// Returns the Default Value in the current dimensions
        /// </summary>
        public string DefaultValueText()
        {
            UnitType main = ActualEditUnit();
            UnitType per = ActualEditPerUnit();
            UnitType val_main = ValueUnit;
            UnitType val_per = ValueUnitPer;
            if (val_main == UnitType.None)
                val_main = EditUnit;
            if (val_per == UnitType.None)
                val_per = EditUnitPer;
            double d;
            if ((per == UnitType.None) || (val_per == UnitType.None))
            {
                UnitConverter.Convert(val, val_main, main);
                d = UnitConverter.Convert(defaultvalue, val_main, main);
            }
            else
            {
                UnitConverter.Convert(val, val_main, val_per, main, per);
                d = UnitConverter.Convert(defaultvalue, val_main, val_per, main, per);
            }
            return RTOS(d);
        }

        /// <summary>
        /// Checks if the entered value is valid.
        /// </summary>
        public bool IsValid()
        {
            if (!edited)
                return true;
            double v;
            // The parse uses the invariant culture, so '.' is the only decimal separator. KeyPress
            // already turns ',' into '.' as it is typed.
            if (ATOF(textBox1.Text, out v))
            {
                UnitType main = ActualEditUnit();
                UnitType per = ActualEditPerUnit();
                UnitType val_main = ValueUnit;
                UnitType val_per = ValueUnitPer;
                if (val_main == UnitType.None)
                    val_main = EditUnit;
                if (val_per == UnitType.None)
                    val_per = EditUnitPer;
                double nv;// normalized value
                // The conversion runs in the opposite direction to SetText, from edit units back
                // to value units, so the bounds are compared in value units.
                if ((per == UnitType.None) || (val_per == UnitType.None))
                    nv = UnitConverter.Convert(v, main, val_main);
                else
                    nv = UnitConverter.Convert(v, main, per, val_main, val_per);
                if (minvalueenabled && (nv < minvalue))
                {
                    return false;
                }
                if (maxvalueenabled && (nv > maxvalue))
                {
                    return false;
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion


        #region component events
        /// <summary>
        /// Validating never sets e.Cancel, so focus can always leave and Validated always follows.
        /// On a rejection the error icon stays on the label and val keeps its old number. SetText
        /// in Validated then rewrites the box from that unchanged val.
        /// </summary>
        private void textBox1_Validating(object sender, CancelEventArgs e)
        {
            // If nothing was typed, the displayed text may be a rounded form of val. Parsing it
            // would lose precision, so it is skipped.
            if (!edited)
                return;
            double v;
            if (ATOF(textBox1.Text, out v))
            {
                UnitType main = ActualEditUnit();
                UnitType per = ActualEditPerUnit();
                UnitType val_main = ValueUnit;
                UnitType val_per = ValueUnitPer;
                if (val_main == UnitType.None)
                    val_main = EditUnit;
                if (val_per == UnitType.None)
                    val_per = EditUnitPer;
                double nv;// normalized value
                if ((per == UnitType.None) || (val_per == UnitType.None))
                    nv = UnitConverter.Convert(v, main, val_main);
                else
                    nv = UnitConverter.Convert(v, main, per, val_main, val_per);
                if (minvalueenabled && (nv < minvalue))
                {
                    errorProvider1.SetError(Alabel1, "Value too low");
                    return;
                }
                if (maxvalueenabled && (nv > maxvalue))
                {
                    errorProvider1.SetError(Alabel1, "Value too high");
                    return;
                }
                // The error is cleared and the new value stored only after both bounds pass.
                // Clearing edited means later focus changes do not parse again.
                errorProvider1.SetError(Alabel1, "");
                val = nv;
                edited = false;
            }
            else
            {
                errorProvider1.SetError(Alabel1, "Value too high");
            }

        }
        /// <summary>
        /// Reformats the box after every validation, so accepted input shows with the configured
        /// decimals.
        /// </summary>
        private void textBox1_Validated(object sender, EventArgs e)
        {
            SetText();
        }

        /// <summary>
        /// In suffix mode only the text box width follows the control, and the label moves to its
        /// right. Otherwise the box spans the full width and the control's height snaps to the
        /// box's bottom edge.
        /// </summary>
        private void UserControl1_Resize(object sender, EventArgs e)
        {
            if (suffixmode)
            {
                textBox1.Top = 0;
                textBox1.Width = this.ClientSize.Width - suffixwidth;
                Alabel1.Left = textBox1.Width + 4;
            }
            else
            {
                textBox1.Width = this.Width;
                int h = textBox1.Top + textBox1.Height;
                if (this.Height != h)
                    this.Height = h;
            }
        }

        /// <summary>
        /// The label and text are built again on load so they reflect the property values set by
        /// the designer and the current unit system.
        /// </summary>
        private void UserControl1_Load(object sender, EventArgs e)
        {
            SetSymbolText();
            SetText();
        }

        /// <summary>
        /// A comma is mapped to '.' before the check, so it is accepted. Characters below 32 are
        /// control keys such as Backspace; they pass through unchanged and still set edited. Any
        /// other character not in NumericPermittedCharacters is swallowed by setting KeyChar to
        /// zero.
        /// </summary>
        private void textBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == ',')
                e.KeyChar = '.';
            if ((NumericPermittedCharacters.IndexOf(e.KeyChar) < 0) && (e.KeyChar >= 32))
                e.KeyChar = (char)0;
            else
                edited = true;
        }
        #endregion

        #region UserControl wrappers
        /// <summary>
        /// Returns the raw text box contents. These are edit-unit text, either formatted by SetText
        /// or as typed. It is read-only here.
        /// </summary>
        public string Text
        {
            get { return textBox1.Text; }
        }

        [DefaultValue(false)]
        [Bindable(true)]
        public bool ReadOnly
        {
            get { return textBox1.ReadOnly; }
            set { textBox1.ReadOnly = value; }
        }
        #endregion


        #region advanced functions

        /// <summary>
        /// Exposes val in the actual edit units. The setter converts the given edit-unit number
        /// back to value units before storing it and refreshing the text.
        /// </summary>
        public double EditValue
        {
            get 
            {
                UnitType main = ActualEditUnit();
                UnitType per = ActualEditPerUnit();
                UnitType val_main = ValueUnit;
                UnitType val_per = ValueUnitPer;
                if (val_main == UnitType.None)
                    val_main = EditUnit;
                if (val_per == UnitType.None)
                    val_per = EditUnitPer;
                double ret;
                // The getter and setter use the same None rule as SetText, so a round trip through
                // EditValue matches what the text box shows.
                if ((per == UnitType.None) || (val_per == UnitType.None))
                    ret = UnitConverter.Convert(val, val_main, main);
                else
                    ret = UnitConverter.Convert(val, val_main, val_per, main, per);
                return ret;
            }
            set
            {
                UnitType main = ActualEditUnit();
                UnitType per = ActualEditPerUnit();
                UnitType val_main = ValueUnit;
                UnitType val_per = ValueUnitPer;
                if (val_main == UnitType.None)
                    val_main = EditUnit;
                if (val_per == UnitType.None)
                    val_per = EditUnitPer;
                double res;
                if ((per == UnitType.None) || (val_per == UnitType.None))
                    res = UnitConverter.Convert(value, main, val_main);
                else
                    res = UnitConverter.Convert(value, main, per, val_main, val_per);
                val = res;
                SetText();
            }
        }

        public void SelectAll()
        {
            textBox1.SelectAll();
        }

        public System.Drawing.Color TextBackColor
        {
            get { return textBox1.BackColor; }
            set { textBox1.BackColor = value; }
        }

        public System.Drawing.Color TextForeColor
        {
            get { return textBox1.ForeColor; }
            set { textBox1.ForeColor = value; }
        }

        /// <summary>
        /// Raised for every text change in the box, whether from typing or from SetText. The sender
        /// is the inner text box, not this control.
        /// </summary>
        public delegate void ValueTextChangedHandler(object sender, EventArgs e);
        public event ValueTextChangedHandler ValueTextChanged;

        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            if (ValueTextChanged != null)
                ValueTextChanged(sender, e);
        }


        /// <summary>
        /// Forwards the inner text box's key previews to this control's own PreviewKeyDown, so
        /// handlers attached to the control also see keys pressed while the box has focus.
        /// </summary>
        private void textBox1_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            this.OnPreviewKeyDown(e);
        }
        #endregion

        #region designer

        /// <summary>
        /// Disposes the components container, which owns the error provider.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the label above the text box at the default 100×38 size and wires the text box
        /// events that drive editing and validation. The error provider reports against this
        /// control.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.Alabel1 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // Alabel1
            // 
            this.Alabel1.AutoSize = true;
            this.Alabel1.BackColor = System.Drawing.Color.Transparent;
            this.Alabel1.Location = new System.Drawing.Point(-2, 0);
            this.Alabel1.Margin = new System.Windows.Forms.Padding(0);
            this.Alabel1.Size = new System.Drawing.Size(42, 13);
            this.Alabel1.TabIndex = 0;
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(0, 16);
            this.textBox1.Margin = new System.Windows.Forms.Padding(0);
            this.textBox1.Size = new System.Drawing.Size(100, 20);
            this.textBox1.TabIndex = 1;
            this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            this.textBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox1_KeyPress);
            this.textBox1.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.textBox1_PreviewKeyDown);
            this.textBox1.Validating += new System.ComponentModel.CancelEventHandler(this.textBox1_Validating);
            this.textBox1.Validated += new System.EventHandler(this.textBox1_Validated);
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // UniEdit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.Alabel1);
            this.Size = new System.Drawing.Size(100, 38);
            this.Load += new System.EventHandler(this.UserControl1_Load);
            this.Resize += new System.EventHandler(this.UserControl1_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion


        // The format of a value without fixed decimals: this, a '#' per decimal, and "}".
        const string RTOFormatBase = "{0:0.";
        // What typing may enter (',' is turned into '.' first).
        const string NumericPermittedCharacters = "0123456789.-+eE";

        /// <summary>
        /// The symbol text marker for no label at all, and the unit/per-unit separator.
        /// </summary>
        static class CiHelper
        {
            /// <summary>
            /// A symbol text equal to NoSymbol makes SetSymbolText leave the label empty.
            /// </summary>
            public const string NoSymbol = "-";
            public const string Slash = "/";
        }
    }//!UniEdit


    /// <summary>
    /// FromDecimalPlaces is the first member, so it is the zero value a fresh control starts with.
    /// This matches the DecimalMode attribute default.
    /// </summary>
    public enum DecimalMode
    {
        // use the number of decimal places as the formatting number of decimal places
        FromDecimalPlaces,
        // use UnitConverter.GetAngularDecimalPlaces() as the formatting number of decimal places
        AngularUnits,
        // use UnitConverter.GetLinearDecimalPlaces() as the formatting number of decimal places
        LinearUnits
    }
}//namespace
