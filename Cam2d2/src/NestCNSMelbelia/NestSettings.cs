/*
 * Holds the nesting options that users edit in a property grid, where the attributes set which
 * properties show, their captions, descriptions, defaults and converters. NestSettings is the
 * root, and CommonCut and Torch are nested groups that expand in the grid, with the Use flag as
 * their collapsed text. Clone copies the root first, then swaps in copies of both groups so no
 * group object is shared. The nesting command reads PartDistance or PartDistanceByMaterial,
 * NestDirection, Torch.Use and Debug.
 */
using System;
using System.ComponentModel;
using static CNS;



#pragma warning disable CS8618
namespace NestCNSMelbelia
{
    /// <summary>
    /// Serializable settings; Clone must copy the nested setting objects, since a memberwise copy
    /// would share them.
    /// </summary>
    [Serializable]
    public class NestSettings
    {
        /// <summary>
        /// Hidden from the grid. ToString returns it, so it is the text shown wherever a settings
        /// object is turned into a string.
        /// </summary>
        [Browsable(false)]
        public string Name { get; set; } = DALVEREX.DORROTRA.LTF.CNSSettingsTitle;

        [Browsable(false)]
        public bool AutoSave { get; set; }

        /// <summary>
        /// With no attributes, Index shows in the grid under its own name and has no description.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Hidden from the grid. The nesting command passes it to the result form together with the
        /// settings.
        /// </summary>
        [Browsable(false)]
        public bool Debug { get; set; }

        /// <summary>
        /// Used only while PartDistanceByMaterial is false. The command applies half of it per
        /// side, so a value of 4 leaves 2 on each part and a gap of 4 between neighbours.
        /// </summary>
        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Interpart gap")]
        [DisplayName("Part distance")]
        [DefaultValue(0)]
        [TypeConverter(typeof(DoubleConverter))]
        public double PartDistance { get; set; } = 0;

        /// <summary>
        /// When true, the material part distance replaces PartDistance in the commands above.
        /// </summary>
        [Browsable(true)]
        [ReadOnly(false)]
        public bool PartDistanceByMaterial { get; set; } = true;

        /// <summary>
        /// With no initializer this starts at the enum's zero value. Only Automatic together with
        /// Torch.Use being false turns on the last flag that the command passes to AddSheetToOrder.
        /// </summary>
        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Nest direction")]
        [DisplayName("Direction")]
        [TypeConverter(typeof(MyEnumConverter))]
        public ObjectiveEnum NestDirection { get; set; }

        /// <summary>
        /// DefaultValue matches the initializer, so the grid treats 30 as the unchanged value that
        /// a reset returns to.
        /// </summary>
        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Runtime seconds")]
        [DisplayName("Runtime")]
        [DefaultValue(30)]
        public int Runtime { get; set; } = 30;

        /// <summary>
        /// With no initializer or DefaultValue, this starts at the enum's zero value.
        /// </summary>
        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Sheet multiplicity")]
        [DisplayName("Multiplicity")]
        public MultiplicityPreference Multiplicity { get; set; }

        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Nest origin")]
        [DisplayName("Origin")]
        [DefaultValue(StartCornerEnum.byMachine)]
        public StartCornerEnum Origin { get; set; } = StartCornerEnum.byMachine;

        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Allow parts to be mirrored")]
        [DisplayName("Mirror")]
        public MirrorPartEnum Mirror { get; set; }

        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Nest filler parts after frontline")]
        [DisplayName("Fillers after frontline")]
        public bool FillersAfterFrontLine { get; set; }

        /// <summary>
        /// Takes a custom editor alongside the expandable converter of SettingsCommonCut, so the
        /// group can be expanded or edited through that editor.
        /// </summary>
        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Common cut settings")]
        [DisplayName("Common cut")]
        [Editor(typeof(CommonCutEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public SettingsCommonCut CommonCut { get; set; } = new SettingsCommonCut();

        /// <summary>
        /// When Use is set, the automatic direction flag sent with each sheet is false, even if
        /// NestDirection is Automatic.
        /// </summary>
        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Multi torch settings")]
        [DisplayName("Multi torch")]
        public SettingsMultiTorch Torch { get; set; } = new SettingsMultiTorch();

        /// <summary>
        /// Unlike Runtime, this has no DefaultValue attribute, so the grid has no value to reset it
        /// to.
        /// </summary>
        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Text height for sheet layout info")]
        [DisplayName("Text height")]
        public double TextHeight { get; set; } = 30;
        /// <summary>
        /// Torch and CommonCut are cloned on their own so a copy can be edited without changing the
        /// original.
        /// </summary>
        public NestSettings Clone()
        {
            // MemberwiseClone copies every field, including the references to both groups. Those
            // two are replaced on the next lines, and Name stays shared, which is harmless since
            // strings cannot change.
            NestSettings res = (NestSettings)MemberwiseClone();
            res.Torch = Torch.Clone();
            res.CommonCut = CommonCut.Clone();
            return res;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// ExpandableObjectConverter lets the grid open this group into its own properties under the
    /// Common cut row.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class SettingsCommonCut
    {
        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Use common cut")]
        [DisplayName("Use")]
        [DefaultValue(false)]
        public bool Use { get; set; }

        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Common cut distance")]
        [DisplayName("Distance")]
        [TypeConverter(typeof(DoubleConverter))]
        public double Distance { get; set; }

        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Common cut perfect alignment")]
        [DisplayName("Perfect alignment")]
        public bool PerfectAlignment { get; set; }

        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Common cut no holes")]
        [DisplayName("No holes")]
        public bool NoHoles { get; set; }
        /// <summary>
        /// With no Browsable attribute this still shows in the grid, under its own name and with no
        /// description, as ApplyToAll does.
        /// </summary>
        public bool GapTooldiam { get; set; } = true;

        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Common cut preference")]
        [DisplayName("Preference")]
        public CommonCutCuttingPreference Preference { get; set; } = CommonCutCuttingPreference.Strong;
        
        public bool ApplyToAll { get; set; } = true;

        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Common cut safety")]
        [DisplayName("Safety")]
        public CommonCutSafetyPreference SafetyPreference { get; set; } = CommonCutSafetyPreference.Aggressive;

        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Common cut minimum length")]
        [DisplayName("Minimum length")]
        [TypeConverter(typeof(DoubleConverter))]
        public double MinLength { get; set; } = 10;

        /// <summary>
        /// DefaultValue matches the initializer of 100. MinLength has no such attribute, so only
        /// MaxRatio can be reset to its default in the grid.
        /// </summary>
        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Common cut max regarding ratio")]
        [DisplayName("Max ratio")]
        [DefaultValue(100)]
        [TypeConverter(typeof(DoubleConverter))]
        public double MaxRatio { get; set; } = 100;

        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Common cut only bi-module")]
        [DisplayName("Bi mode only")]
        public bool BiMode { get; set; }

        /// <summary>
        /// The property grid shows only the Use flag as the collapsed value.
        /// </summary>
        public override string ToString()
        {
            return Use.ToString();
        }

        /// <summary>
        /// A shallow copy is enough here as every member is a value type or enum.
        /// </summary>
        internal SettingsCommonCut Clone()
        {
            return (SettingsCommonCut)MemberwiseClone();
        }
    }

    /// <summary>
    /// Expands in the grid the same way as the common cut group. Its Use flag is the only member
    /// the command reads directly.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class SettingsMultiTorch
    {

        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Use multi torch")]
        [DisplayName("Use")]
        [DefaultValue(false)]
        public bool Use { get; set; }

        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Min distance")]
        [DisplayName("Min distance")]
        [TypeConverter(typeof(DoubleConverter))]
        public double MinDist { get; set; }

        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Max distance")]
        [DisplayName("Max distance")]
        [TypeConverter(typeof(DoubleConverter))]
        public double MaxDist { get; set; }

        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Number of torches")]
        [DisplayName("Quantity")]
        public int Quantity { get; set; } = 2;

        /// <summary>
        /// FixedDist and Mode carry no display attributes, so they show under their own property
        /// names.
        /// </summary>
        public double FixedDist { get; set; } = 100;

        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Pref")]
        [DisplayName("Pref")]
        public int Pref { get; set; } = 2;

        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Manual torch move")]
        [DisplayName("Manual move")]
        public bool ManualMove { get; set; } = false;
        public MultiTorchMode Mode { get; set; } = MultiTorchMode.Dynamic;

        public override string ToString()
        {
            return Use.ToString();
        }

        /// <summary>
        /// A shallow copy is enough because every member is a bool, an int, a double or an enum.
        /// </summary>
        internal SettingsMultiTorch Clone()
        {
            return (SettingsMultiTorch)MemberwiseClone();
        }
    }
}
