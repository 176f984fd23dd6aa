/*
 * Supplies the objects, drop-down editors and type converters that a WinForms PropertyGrid uses to
 * show and edit tool path settings: engagement values, lead-in and lead-out values, a quality
 * swatch, translated yes/no flags and a piercing type that depends on the machine. The grid reads
 * the property attributes to decide what is visible, read-only and refreshed. It asks the
 * converters for display text and calls an editor's EditValue when the user opens a drop-down.
 * PiercingEditor and PiercingConverter each call CamAPI.GetMatMacOrDefault, so the current machine
 * type decides which piercing choices appear and how they are labelled. The list order in
 * BuildListBox must match the index mapping in GetIndex and GetPiercing for each machine type, or
 * the wrong piercing is stored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using devDept.Geometry;
using DALVEREX.DORROTRA;
using NestCNSMelbelia;

namespace Cam2d2.Bev5xV2 {
    /// <summary>
    /// ExpandableObjectConverter lets the grid show this object as a collapsible row whose children
    /// are the browsable properties below; the collapsed row's text comes from ToString.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class SettingsEngagement {
        /// <summary>
        /// Set only by the second constructor; the parameterless constructor leaves it null.
        /// </summary>
        private ToolPathSettings settings;
        private EngagementType mMode;
        public Plane Plane { get; set; } = devDept.Geometry.Plane.XY;
        /// <summary>
        /// Default constant distance used until the grid or code sets Length.
        /// </summary>
        private double mLength = 10.0;

        public SettingsEngagement() { }

        public SettingsEngagement(ToolPathSettings settings) {
            this.settings = settings;
        }

        /// <summary>
        /// RefreshProperties.All makes the grid re-read every property after Mode changes, so
        /// values that depend on the mode are redrawn.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(true)]
        [ReadOnly(false)]
        [Description("Engagement mode")]
        [DisplayName("Mode")]
        [TypeConverter(typeof(MyEnumConverter))]
        public EngagementType Mode {
            get {
                return mMode;
            }
            set {
                mMode = value;
            }
        }

        /// <summary>
        /// Changing Length also triggers a full grid refresh, for the same reason as Mode.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(true)]
        [ReadOnly(false)]
        [Description("Constant distance")]
        [DisplayName("Length")]
        [TypeConverter(typeof(DoubleConverter))]
        public double Length {
            get {
                return mLength;
            }
            set {
                mLength = value;
            }
        }

        /// <summary>
        /// Read-only only inside the grid; code can still assign it through the public setter.
        /// </summary>
        [Browsable(true)]
        [ReadOnly(true)]
        [Description("Min engagement length")]
        [DisplayName("Min engagement")]
        [TypeConverter(typeof(DoubleConverter))]
        public double MinEngagement {
            get; set;
        }

        [Browsable(true)]
        [ReadOnly(true)]
        [Description("Max engagement length")]
        [DisplayName("Max engagement")]
        [TypeConverter(typeof(DoubleConverter))]
        public double MaxEngagement {
            get; set;
        }

        /// <summary>
        /// Gives the collapsed row a translated "Engagement" label followed by ": ".
        /// </summary>
        public override string ToString() {
            return Translator.GetString("Engagement") + ": ";
        }
    }

    /// <summary>
    /// LeadSettingsConverter controls how the grid shows and expands this object.
    /// </summary>
    [TypeConverter(typeof(LeadSettingsConverter))]
    public class SettingsLeads {
        /// <summary>
        /// The lead-in length is stored as the length of this vector rather than in a separate
        /// field, so Leadin and LeadinVector always agree.
        /// </summary>
        [Browsable(false)]
        public Vector3D LeadinVector { get; set; } = new Vector3D(1, 0, 0);
        [Browsable(false)]
        public Vector3D LeadoutVector { get; set; } = new Vector3D(1, 0, 0);
        [Browsable(false)]
        public Plane LeadinPlane { get; set; } = Plane.XY;
        [Browsable(false)]
        public Plane LeadoutPlane { get; set; } = Plane.XY;
        /// <summary>
        /// Public fields are not properties, so the grid does not list them.
        /// </summary>
        public bool LeadinLISP = false;
        public bool LeadoutLISP = false;
        /// <summary>
        /// Auto-property initializers run before this body, so both vectors already hold (1,0,0)
        /// when the Leadin and Leadout setters run.
        /// </summary>
        public SettingsLeads(double lin, double lout) {
            Leadin = lin;
            Leadout = lout;
        }

        [RefreshProperties(RefreshProperties.All)]
        [Browsable(true)]
        [ReadOnly(false)]
        [Description("Leadin length")]
        [DisplayName("Leadin")]
        [TypeConverter(typeof(DoubleConverter))]
        public double Leadin {
            // Reads the length straight from the vector, so assigning a new LeadinVector also
            // changes Leadin.
            get {
                return LeadinVector.Length;
            }
            set {
                // A zero or degenerate vector has no direction, so it is reset to the X axis
                // before the new length is applied. For example, after Leadin = 0 the next Leadin
                // = 5 starts again from (1,0,0).
                if (LeadinVector.Length <= 0) {
                    LeadinVector = new Vector3D(1, 0, 0);
                }
                LeadinVector.Length = value;
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Browsable(true)]
        [ReadOnly(false)]
        [Description("Leadout length")]
        [DisplayName("Leadout")]
        [TypeConverter(typeof(DoubleConverter))]
        public double Leadout {
            // Mirrors Leadin for the lead-out vector.
            get {
                return LeadoutVector.Length;
            }
            set {
                // Same reset as Leadin: a zero-length lead-out vector is given the X direction
                // before its length is set.
                if (LeadoutVector.Length <= 0) {
                    LeadoutVector = new Vector3D(1, 0, 0);
                }
                LeadoutVector.Length = value;
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Browsable(true)]
        [ReadOnly(false)]
        [Description("Leadin radius")]
        [DisplayName("Leadin radius")]
        [TypeConverter(typeof(DoubleConverter))]
        public double LeadinRadius { get; set; }

        [RefreshProperties(RefreshProperties.All)]
        [Browsable(true)]
        [ReadOnly(false)]
        [Description("Leadout radius")]
        [DisplayName("Leadout radius")]
        [TypeConverter(typeof(DoubleConverter))]
        public double LeadoutRadius { get; set; }

        /// <summary>
        /// Approach and Retract are hidden from the grid and are set only from code.
        /// </summary>
        [Browsable(false)]
        public double Approach { get; set; }

        [Browsable(false)]
        public double Retract { get; set; }
    }

    /// <summary>
    /// Drop-down editor whose EditValue returns null when the host gives no editor service and
    /// otherwise returns the incoming value unchanged.
    /// </summary>
    internal class CuttingTypeEditor2 : UITypeEditor {
        public CuttingTypeEditor2() { }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
            return UITypeEditorEditStyle.DropDown;
        }

        /// <summary>
        /// The grid passes its service provider here; IWindowsFormsEditorService is what a
        /// drop-down editor needs in order to show a control.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (service == null) {
                return null;
            }
            List<Image> images = new List<Image>();
            List<string> mTypeNames = new List<string>();
            images.Add(Glyphs.Bev5XTypeRuled);
            images.Add(Glyphs.Bev5XTypeFixed);
            images.Add(Glyphs.Bev5XTypeFixed);
            images.Add(Glyphs.Bev5XTypeFixed);
            mTypeNames.Add("Fixed");
            mTypeNames.Add("Goodsense");
            mTypeNames.Add("Shift");
            mTypeNames.Add("Yaw");
            return value;
        }
    }

    /// <summary>
    /// Paints a coloured swatch for an integer quality level next to its value in the grid.
    /// </summary>
    internal class QualityEditor : UITypeEditor {
        /// <summary>
        /// Returning true makes the grid call PaintValue for the small preview box beside the
        /// value.
        /// </summary>
        public override bool GetPaintValueSupported(ITypeDescriptorContext context) { return true; }

        public override void PaintValue(PaintValueEventArgs e) {
            if (e.Value == null) {
                return;
            }
            // The value is cast to int, so the property must box an int or an int-based enum;
            // negative values paint nothing.
            int quality = (int)e.Value;
            if (quality >= 0) {
                Bitmap img = null;
                // Levels 0 to 4 each have their own glyph; any higher level falls back to the
                // Qual2 glyph.
                switch (quality) {
                    case 0: img = Glyphs.Qual0; break;
                    case 1: img = Glyphs.Qual1; break;
                    case 2: img = Glyphs.Qual2; break;
                    case 3: img = Glyphs.Qual3; break;
                    case 4: img = Glyphs.Qual4; break;
                    default: img = Glyphs.Qual2; break;
                }
                int bg_img_height = e.Bounds.Height;
                // Centres the image width inside the preview box: with bounds 20 wide and a
                // 16-wide image, offset = (20 - 16) * 0.5 = 2.
                int offset = (int)((e.Bounds.Width - img.Width) * 0.5);
                // The fill colour comes from the quality's RGB value, looked up through the
                // Quality enum cast from the same integer.
                Color bgcolor = ColorUtil.RGBToColor(CommandQuality.GetQualityRGB((Quality)quality));
                e.Graphics.FillRectangle(new SolidBrush(bgcolor),
                    e.Bounds.Left + offset,
                    e.Bounds.Top,
                    img.Width,
                    img.Height);
            }
        }
    }

    /// <summary>
    /// Shows bool properties as translated "NO"/"YES" text instead of True/False.
    /// </summary>
    [Serializable]
    internal class YesNoConverter : BooleanConverter {
        /// <summary>
        /// Index 0 is false and index 1 is true; ConvertTo and ConvertFrom both rely on this order.
        /// </summary>
        private string[] values = new string[2] {
        "NO",
        "YES"
        };

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
            // Only a bool going to string is translated; every other conversion goes to
            // BooleanConverter.
            if (value is bool b && destinationType == typeof(string)) {
                return Translator.GetString(values[b ? 1 : 0]);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
        public override object ConvertFrom(ITypeDescriptorContext context,
        CultureInfo culture, object value) {
            // A value that is not a string becomes null here, matches neither label, and falls
            // through to the base converter.
            String val = value as String;
            // Compares against the translated labels, so the text must match the current language
            // exactly.
            if (Translator.GetString(values[0]) == val) {
                return false;
            } else if (Translator.GetString(values[1]) == val) {
                return true;
            }
            // Text that matches neither translated label, such as "True", is left to
            // BooleanConverter to parse.
            return base.ConvertFrom(context, culture, value);
        }
    }

    /// <summary>
    /// Drop-down list editor for PiercingType whose choices depend on the current machine type.
    /// </summary>
    public class PiercingEditor : UITypeEditor {
        /// <summary>
        /// Stored by EditValue so the list box event handler can close the drop-down; it is set
        /// again on each edit.
        /// </summary>
        private IWindowsFormsEditorService editorService;
        /// <summary>
        /// mat and mac are refreshed from CamAPI at the start of every helper, so each call sees
        /// the machine that is current at that moment.
        /// </summary>
        private Material2 mat;
        private Machine2 mac;
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
            return UITypeEditorEditStyle.DropDown;
        }

        public override bool IsDropDownResizable {
            get { return false; }
        }

        /// <summary>
        /// When there is no context or provider, editing goes to the base UITypeEditor, which
        /// returns the value unchanged.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            if (context != null && provider != null) {
                editorService = (IWindowsFormsEditorService)
                  provider.GetService(typeof(IWindowsFormsEditorService));
                if (editorService != null) {
                    ListBox bx = BuildListBox();
                    // The current value is turned into a list position before the drop-down is
                    // shown so the existing choice appears selected; a null value selects the
                    // first item.
                    bx.SelectedIndex = value != null ? GetIndex((PiercingType)value) : 0;
                    // DropDownControl blocks until the drop-down closes, either by a selection or
                    // by the user clicking away.
                    editorService.DropDownControl(bx);
                    // With no selection the original value is kept; otherwise the chosen row is
                    // mapped back to a PiercingType.
                    if (bx.SelectedItem == null) return value;
                    else return GetPiercing(bx.SelectedIndex);
                }
                return value;
            }
            return base.EditValue(context, provider, value);
        }

        /// <summary>
        /// Maps a PiercingType to its row in the list built by BuildListBox for the same machine
        /// type. For example, on a laser machine Circular is row 1, and GetPiercing(1) returns
        /// Circular again.
        /// </summary>
        private int GetIndex(PiercingType pt) {
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            if (mac.Type == MachineType.WATER) {
                switch (pt) {
                    case PiercingType.OnContour: return 0;
                    case PiercingType.Direct: return 1;
                    case PiercingType.Stationary: return 2;
                    case PiercingType.Circular: return 3;
                    case PiercingType.Drilling: return 4;
                    case PiercingType.AirStart: return 5;
                    case PiercingType.User: return 6;
                    default: return 0;
                }
            }
            // Gas machines offer only three rows, so types they do not list, such as Direct, fall
            // back to row 0 (Circular).
            if (mac.Type == MachineType.GAS) {
                switch (pt) {
                    case PiercingType.Circular: return 0;
                    case PiercingType.AirStart: return 1;
                    case PiercingType.User: return 2;
                    default: return 0;
                }
            }
            if (mac.Type == MachineType.LASER) {
                switch (pt) {
                    case PiercingType.Direct: return 0;
                    case PiercingType.Circular: return 1;
                    case PiercingType.AirStart: return 2;
                    case PiercingType.User: return 3;
                    // On laser machines an unlisted type selects row 1, which is Circular, not row
                    // 0.
                    default: return 1;
                }
            }
            if (mac.Type == MachineType.PLASMA) {
                switch (pt) {
                    case PiercingType.Circular: return 0;
                    case PiercingType.Drilling: return 1;
                    case PiercingType.AirStart: return 2;
                    case PiercingType.User: return 3;
                    default: return 0;
                }
            }

            // Machine types not matched above use this six-row order, which has no Direct row.
            switch (pt) {
                case PiercingType.OnContour: return 0;
                case PiercingType.Stationary: return 1;
                case PiercingType.Circular: return 2;
                case PiercingType.Drilling: return 3;
                case PiercingType.AirStart: return 4;
                case PiercingType.User: return 5;
                default: return 1;
            }
        }

        /// <summary>
        /// Reverses GetIndex for each machine type: it turns the selected row back into a
        /// PiercingType, and an out-of-range row gives that machine's default.
        /// </summary>
        private PiercingType GetPiercing(int idx) {
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            if (mac.Type == MachineType.WATER) {
                switch (idx) {
                    case 0: return PiercingType.OnContour;
                    case 1: return PiercingType.Direct;
                    case 2: return PiercingType.Stationary;
                    case 3: return PiercingType.Circular;
                    case 4: return PiercingType.Drilling;
                    case 5: return PiercingType.AirStart;
                    case 6: return PiercingType.User;
                    default: return PiercingType.Direct;
                }
            }
            // On gas machines row 0 is labelled LTF.Normal in the list but is stored as Circular.
            if (mac.Type == MachineType.GAS) {
                switch (idx) {
                    case 0: return PiercingType.Circular;
                    case 1: return PiercingType.AirStart;
                    case 2: return PiercingType.User;
                    default: return PiercingType.Circular;
                }
            }
            if (mac.Type == MachineType.LASER) {
                switch (idx) {
                    case 0: return PiercingType.Direct;
                    case 1: return PiercingType.Circular;
                    case 2: return PiercingType.AirStart;
                    case 3: return PiercingType.User;
                    default: return PiercingType.Circular;
                }
            }
            if (mac.Type == MachineType.PLASMA) {
                switch (idx) {
                    case 0: return PiercingType.Circular;
                    case 1: return PiercingType.Drilling;
                    case 2: return PiercingType.AirStart;
                    case 3: return PiercingType.User;
                    default: return PiercingType.Circular;
                }
            }
            if (mac.Type == MachineType.WATER) {
                switch (idx) {
                    case 0: return PiercingType.OnContour;
                    case 1: return PiercingType.Stationary;
                    case 2: return PiercingType.Circular;
                    case 3: return PiercingType.Drilling;
                    case 4: return PiercingType.AirStart;
                    case 5: return PiercingType.User;
                    default: return PiercingType.Stationary;
                }
            }

            // Any machine type not handled above yields Direct.
            return PiercingType.Direct;
        }

        /// <summary>
        /// Builds the drop-down rows in the order GetIndex and GetPiercing expect; adding, removing
        /// or reordering a row here means changing both of those switches for the same machine
        /// type.
        /// </summary>
        private ListBox BuildListBox() {
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            ListBox listBox1 = new ListBox();
            listBox1.SelectionMode = SelectionMode.One;
            // Picking an item raises SelectedValueChanged, which closes the drop-down so one click
            // completes the edit.
            listBox1.SelectedValueChanged += Bx_SelectedValueChanged;
            if (mac.Type == MachineType.WATER) {
                listBox1.Items.Add(LTF.BlindLead);
                listBox1.Items.Add(LTF.Linear);
                listBox1.Items.Add(LTF.Stationary);
                listBox1.Items.Add(LTF.Circular);
                listBox1.Items.Add(LTF.Drilling);
                listBox1.Items.Add(LTF.AirStart);
                listBox1.Items.Add(LTF.User);
            } else if (mac.Type == MachineType.GAS) {
                listBox1.Items.Add(LTF.Normal);
                listBox1.Items.Add(LTF.AirStart);
                listBox1.Items.Add(LTF.User);
            } else if (mac.Type == MachineType.LASER) {
                listBox1.Items.Add(LTF.Linear);
                listBox1.Items.Add(LTF.Circular);
                listBox1.Items.Add(LTF.AirStart);
                listBox1.Items.Add(LTF.User);
            } else if (mac.Type == MachineType.PLASMA) {
                listBox1.Items.Add(LTF.Normal);
                listBox1.Items.Add(LTF.Drilling);
                listBox1.Items.Add(LTF.AirStart);
                listBox1.Items.Add(LTF.User);
            } else if (mac.Type == MachineType.WATER) {
                listBox1.Items.Add(LTF.BlindLead);
                listBox1.Items.Add(LTF.Stationary);
                listBox1.Items.Add(LTF.Circular);
                listBox1.Items.Add(LTF.Drilling);
                listBox1.Items.Add(LTF.AirStart);
                listBox1.Items.Add(LTF.User);
            }
            listBox1.BorderStyle = BorderStyle.Fixed3D;
            // Sizes the box to fit every row without scrolling: with 4 items and a 13-pixel font
            // the client height is 52.
            listBox1.ClientSize = new System.Drawing.Size(listBox1.ClientSize.Width, listBox1.Font.Height * listBox1.Items.Count);
            return listBox1;
        }

        /// <summary>
        /// Closing the drop-down returns control to DropDownControl in EditValue, which then reads
        /// the selection.
        /// </summary>
        private void Bx_SelectedValueChanged(object sender, EventArgs e) {
            editorService.CloseDropDown();
        }

        private void bx_SelectedIndexChanged(object sender, EventArgs e) {
            editorService.CloseDropDown();
        }
    }

    /// <summary>
    /// Converts PiercingType values to the machine-specific labels shown in the grid and back,
    /// using the same label text as PiercingEditor's list.
    /// </summary>
    internal class PiercingConverter : EnumConverter {
        private Material2 mat;
        private Machine2 mac;
        private Type _enumType;
        /// <summary>
        /// The label table is filled once in the constructor, so it reflects the machine that was
        /// current when this converter was created.
        /// </summary>
        private Dictionary<PiercingType, string> tostr = new Dictionary<PiercingType, string>();

        public PiercingConverter(Type type)
  : base(type) {
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            _enumType=type;
            if(mac.Type==MachineType.WATER) {
                tostr[PiercingType.OnContour]=LTF.BlindLead;
                tostr[PiercingType.Direct]=LTF.Linear;
                tostr[PiercingType.Stationary]=LTF.Stationary;
                tostr[PiercingType.Circular]=LTF.Circular;
                tostr[PiercingType.Drilling]=LTF.Drilling;
                tostr[PiercingType.AirStart]=LTF.AirStart;
                tostr[PiercingType.User]=LTF.User;
            } else if(mac.Type==MachineType.GAS) {
                // Gas and plasma machines show Circular under the LTF.Normal label, which matches
                // the first row of their drop-down lists.
                tostr[PiercingType.Circular]=LTF.Normal;
                tostr[PiercingType.AirStart]=LTF.AirStart;
                tostr[PiercingType.User]=LTF.User;
            } else if(mac.Type==MachineType.LASER) {
                tostr[PiercingType.Direct]=LTF.Linear;
                tostr[PiercingType.Circular]=LTF.Circular;
                tostr[PiercingType.AirStart]=LTF.AirStart;
                tostr[PiercingType.User]=LTF.User;
            } else if(mac.Type==MachineType.PLASMA) {
                tostr[PiercingType.Circular]=LTF.Normal;
                tostr[PiercingType.Drilling]=LTF.Drilling;
                tostr[PiercingType.AirStart]=LTF.AirStart;
                tostr[PiercingType.User]=LTF.User;
            } else {
                tostr[PiercingType.OnContour]=LTF.BlindLead;
                tostr[PiercingType.Stationary]=LTF.Stationary;
                tostr[PiercingType.Circular]=LTF.Circular;
                tostr[PiercingType.Drilling]=LTF.Drilling;
                tostr[PiercingType.AirStart]=LTF.AirStart;
                tostr[PiercingType.User]=LTF.User;
            }
        }

        /// <summary>
        /// Only string is offered as a target, so the grid always asks for display text.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destType) {
            return destType==typeof(String);
        }
        public override Object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type destType) {
            // Known values return their label from the table.
            if(tostr.ContainsKey((PiercingType)value))
                return tostr[(PiercingType)value];
            else
                return PiercingType.Stationary;
        }

        public override Boolean CanConvertFrom(ITypeDescriptorContext context, Type srcType) {
            return srcType==typeof(String);
        }
        /// <summary>
        /// Searches the table for a label that matches the text exactly; the first match wins, and
        /// text with no match gives Stationary.
        /// </summary>
        public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, Object value) {
            String s = (String)value;
            foreach(KeyValuePair<PiercingType, string> c in tostr) {
                if(s==c.Value)
                    return c.Key;
            }
            return PiercingType.Stationary;
        }
    }

    /// <summary>
    /// Carries a description string as the exception message.
    /// </summary>
    internal class BreakCommandException : Exception {
        public BreakCommandException(string description) : base(description) {
        }
    }
}
