/*
 * Turns keys into display text through one static class, LTF. Most members are get-only properties
 * whose getter takes the string returned by an ad.ajm method and hands it to the private
 * GetString, which passes it on unchanged to Translator.GetString. Where two properties call the
 * same ad.ajm method they act as aliases. A separate run of properties returns string literals and
 * never reaches Translator, so the language in effect does not change them. The _ method
 * translates a caller-supplied text by using that text itself as the key, and
 * GetSpecialRelativePath returns CoreAPI.PathLSP; the class has no fields, so its members need no
 * order of calls.
 */
namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Every property here reads its text afresh on each get and caches nothing. A value read after
    /// the language changes is in the new language. A string a caller stored earlier stays in the
    /// language it was read in.
    /// </summary>
    public static class LTF
    {
        #region DevError
        public static string DevError
        {
            get { return GetString(ad.ajm.zod()); }
        }
        #endregion
        #region LineType
        /// <summary>
        /// LineType calls ad.ajm.zoe(), while _LineType and Linetype both call ad.ajm.mif(). This
        /// code does not tie LineType to those two, so its text is looked up on its own, even
        /// though the names differ only in case or a leading underscore.
        /// </summary>
        public static string LineType
        {
            get { return GetString(ad.ajm.zoe()); }
        }
        #endregion
        #region Description
        public static string Description
        {
            get { return GetString(ad.ajm.zof()); }
        }
        #endregion
        #region ReadOnly
        public static string ReadOnly
        {
            get { return GetString(ad.ajm.zog()); }
        }
        #endregion
        #region CharacteristicError
        public static string CharacteristicError
        {
            get { return GetString(ad.ajm.zqa()); }
        }
        #endregion
        #region CurrentLoaded
        public static string CurrentLoaded
        {
            get { return GetString(ad.ajm.zqb()); }
        }
        #endregion
        #region Current_Scale
        public static string Current_Scale
        {
            get { return GetString(ad.ajm.zqc()); }
        }
        #endregion
        #region DefaultLanguageCHINA
        public static string DefaultLanguageCHINA
        {
            get { return GetString(ad.ajm.zqd()); }
        }
        #endregion
        #region DefaultPlotStyleName
        public static string DefaultPlotStyleName
        {
            get { return GetString(ad.ajm.zqe()); }
        }
        #endregion
        #region EN
        public static string EN
        {
            get { return GetString(ad.ajm.zqf()); }
        }
        #endregion
        #region FailedSharedFolder
        public static string FailedSharedFolder
        {
            get { return GetString(ad.ajm.zqg()); }
        }
        #endregion
        #region Feet_to_Meters
        public static string Feet_to_Meters
        {
            get { return GetString(ad.ajm.zqh()); }
        }
        #endregion
        #region GDI_GRAPHICS
        public static string GDI_GRAPHICS
        {
            get { return GetString(ad.ajm.zqi()); }
        }
        #endregion
        #region HMIDefaultFile
        public static string HMIDefaultFile
        {
            get { return GetString(ad.ajm.zqj()); }
        }
        #endregion
        #region HMIExtension
        public static string HMIExtension
        {
            get { return GetString(ad.ajm.zqk()); }
        }
        #endregion
        #region Inches_to_Millimeters
        public static string Inches_to_Millimeters
        {
            get { return GetString(ad.ajm.zql()); }
        }
        #endregion
        #region Meters_to_Feet
        public static string Meters_to_Feet
        {
            get { return GetString(ad.ajm.zqm()); }
        }
        #endregion
        #region OPENGL
        public static string OPENGL
        {
            get { return GetString(ad.ajm.zqn()); }
        }
        #endregion
        #region ProxyIsSet
        public static string ProxyIsSet
        {
            get { return GetString(ad.ajm.zqo()); }
        }
        #endregion
        #region Scripts
        public static string Scripts
        {
            get { return GetString(ad.ajm.zqp()); }
        }
        #endregion
        #region ShaedPathNotCud
        public static string ShaedPathNotCud
        {
            get { return GetString(ad.ajm.zqq()); }
        }
        #endregion
        #region Shared2DFolder
        public static string Shared2DFolder
        {
            get { return GetString(ad.ajm.zqr()); }
        }
        #endregion
        #region Shared3DFolder
        public static string Shared3DFolder
        {
            get { return GetString(ad.ajm.zqs()); }
        }
        #endregion
        #region SharedExtensionsFolder
        public static string SharedExtensionsFolder
        {
            get { return GetString(ad.ajm.zqt()); }
        }
        #endregion
        #region SharedPathNotWritable
        public static string SharedPathNotWritable
        {
            get { return GetString(ad.ajm.zqu()); }
        }
        #endregion
        #region SharedTableFolder
        public static string SharedTableFolder
        {
            get { return GetString(ad.ajm.zqv()); }
        }
        #endregion
        #region SystemLanguage
        public static string SystemLanguage
        {
            get { return GetString(ad.ajm.zqw()); }
        }
        #endregion
        #region TrainingHasExpired
        public static string TrainingHasExpired
        {
            get { return GetString(ad.ajm.zqx()); }
        }
        #endregion
        #region VariablesForm
        public static string VariablesForm
        {
            get { return GetString(ad.ajm.zqy()); }
        }
        #endregion
        #region ViewWindow
        public static string ViewWindow
        {
            get { return GetString(ad.ajm.zqz()); }
        }
        #endregion
        #region csc
        public static string csc
        {
            get { return GetString(ad.ajm.zra()); }
        }
        #endregion
        #region ctc_language
        /// <summary>
        /// ctc_language, SystemLanguage and language call three different methods (zrb, zqw and
        /// zrf), so this code gives no ground for treating their texts as interchangeable or for
        /// replacing one with another.
        /// </summary>
        public static string ctc_language
        {
            get { return GetString(ad.ajm.zrb()); }
        }
        #endregion
        #region ctc_plotstyle
        public static string ctc_plotstyle
        {
            get { return GetString(ad.ajm.zrc()); }
        }
        #endregion
        #region ctc_shared
        public static string ctc_shared
        {
            get { return GetString(ad.ajm.zrd()); }
        }
        #endregion
        #region dorrotra_ctableconf
        public static string dorrotra_ctableconf
        {
            get { return GetString(ad.ajm.zre()); }
        }
        #endregion
        #region language
        public static string language
        {
            get { return GetString(ad.ajm.zrf()); }
        }
        #endregion
        #region NA
        public static string NA
        {
            get { return GetString(ad.ajm.zrg()); }
        }
        #endregion
        #region InvalidLetters
        public static string InvalidLetters
        {
            get { return GetString(ad.ajm.zrh()); }
        }
        #endregion
        #region Zero
        public static string Zero
        {
            get { return GetString(ad.ajm.zri()); }
        }
        #endregion
        #region CantEliminateZ
        public static string CantEliminateZ
        {
            get { return GetString(ad.ajm.zrj()); }
        }
        #endregion
        #region Plotstyles
        /// <summary>
        /// Plotstyles (zrk), PlotStyle (mzh), ctc_plotstyle (zrc) and DefaultPlotStyleName (zqe)
        /// each call their own ad.ajm method; names that look alike here do not share a lookup.
        /// </summary>
        public static string Plotstyles
        {
            get { return GetString(ad.ajm.zrk()); }
        }
        #endregion
        #region SheetName
        /// <summary>
        /// Each property asks ad.ajm for a key and passes it to GetString. The key is fetched anew
        /// on every read.
        /// </summary>
        public static string SheetName
        {
            get { return GetString(ad.ajm.mhr()); }
        }
        #endregion
        #region SheetSize
        public static string SheetSize
        {
            get { return GetString(ad.ajm.mhs()); }
        }
        #endregion
        #region CutAreaTotal
        public static string CutAreaTotal
        {
            get { return GetString(ad.ajm.mht()); }
        }
        #endregion
        #region JOBReport
        public static string JOBReport
        {
            get { return GetString(ad.ajm.mhu()); }
        }
        #endregion
        #region MaxSpeed
        /// <summary>
        /// MaxSpeed calls mhv while Max calls mvm, and MinSpeed (mhw) and Min (mvu) are likewise
        /// separate, so the longer labels are looked up on their own and are not built from the
        /// short ones.
        /// </summary>
        public static string MaxSpeed
        {
            get { return GetString(ad.ajm.mhv()); }
        }
        #endregion
        #region MinSpeed
        public static string MinSpeed
        {
            get { return GetString(ad.ajm.mhw()); }
        }
        #endregion
        #region AverageSpeed
        /// <summary>
        /// AverageSpeed (mhx), Average (mkg), AverageTime (mkj), AverageBoxUtil (mkh) and
        /// AverageSheetUtil (mki) are five separate lookups with no alias among them.
        /// </summary>
        public static string AverageSpeed
        {
            get { return GetString(ad.ajm.mhx()); }
        }
        #endregion
        #region DrillingTime
        public static string DrillingTime
        {
            get { return GetString(ad.ajm.mhy()); }
        }
        #endregion
        #region Released
        public static string Released
        {
            get { return GetString(ad.ajm.mhz()); }
        }
        #endregion
        #region ToProduce
        public static string ToProduce
        {
            get { return GetString(ad.ajm.mia()); }
        }
        #endregion
        #region MaterialsUsed
        public static string MaterialsUsed
        {
            get { return GetString(ad.ajm.mib()); }
        }
        #endregion
        #region UniqueParts
        public static string UniqueParts
        {
            get { return GetString(ad.ajm.mic()); }
        }
        #endregion
        #region ESCOrSpaceClosestCon
        /// <summary>
        /// The key goes through GetString like any other. Any wording about ESC or Space comes only
        /// from the translation table.
        /// </summary>
        public static string ESCOrSpaceClosestCon
        {
            get { return GetString(ad.ajm.mie()); }
        }
        #endregion
        #region _LineType
        /// <summary>
        /// Shares its key with Linetype further down, so both names always show the same text.
        /// </summary>
        public static string _LineType
        {
            get { return GetString(ad.ajm.mif()); }
        }
        #endregion
        #region _LineWeight
        /// <summary>
        /// Shares its key with Lineweight further down, so both names always show the same text.
        /// </summary>
        public static string _LineWeight
        {
            get { return GetString(ad.ajm.mig()); }
        }
        #endregion
        #region _Nest
        /// <summary>
        /// _Nest (mih) and NEST (jxz) look alike but call different methods. Only the pairs that
        /// make the same call, such as _LineType with Linetype, are tied together by this code.
        /// </summary>
        public static string _Nest
        {
            get { return GetString(ad.ajm.mih()); }
        }
        #endregion
        #region _TOOLS
        /// <summary>
        /// _TOOLS (mii), Tools (ebh) and CAM_tools (mlx) are three separate lookups, so changing
        /// the text behind one is not tied by this code to the others.
        /// </summary>
        public static string _TOOLS
        {
            get { return GetString(ad.ajm.mii()); }
        }
        #endregion
        #region _TUBE
        public static string _TUBE
        {
            get { return GetString(ad.ajm.jgb()); }
        }
        #endregion
        #region About
        public static string About
        {
            get { return GetString(ad.ajm.mij()); }
        }
        #endregion
        #region AbrasiveCost
        public static string AbrasiveCost
        {
            get { return GetString(ad.ajm.mik()); }
        }
        #endregion
        #region AbrasiveFlow
        public static string AbrasiveFlow
        {
            get { return GetString(ad.ajm.mil()); }
        }
        #endregion
        #region AbrasiveQuality
        public static string AbrasiveQuality
        {
            get { return GetString(ad.ajm.mim()); }
        }
        #endregion
        #region Accept
        public static string Accept
        {
            get { return GetString(ad.ajm.jqf()); }
        }
        #endregion
        #region AccessDenied
        public static string AccessDenied
        {
            get { return GetString(ad.ajm.mio()); }
        }
        #endregion
        #region Accuracy
        /// <summary>
        /// Accuracy (knh), ToggleAccuracy (nkb) and the three DisplayAccuracy properties (npa, npb,
        /// npc) each make their own call.
        /// </summary>
        public static string Accuracy
        {
            get { return GetString(ad.ajm.knh()); }
        }
        #endregion
        #region ACommandIsCurrentlyActive
        /// <summary>
        /// Shares its key with CommandActive, so changing one key's translation changes both.
        /// </summary>
        public static string ACommandIsCurrentlyActive
        {
            get { return GetString(ad.ajm.mip()); }
        }
        #endregion
        #region Add
        /// <summary>
        /// Add goes through Translator, but AddTo further down returns a literal without any
        /// lookup. A caption built from both therefore follows the language only in part.
        /// </summary>
        public static string Add
        {
            get { return GetString(ad.ajm.fzc()); }
        }
        #endregion
        #region AddingParts
        public static string AddingParts
        {
            get { return GetString(ad.ajm.miq()); }
        }
        #endregion
        #region AddNewGroup
        public static string AddNewGroup
        {
            get { return GetString(ad.ajm.mir()); }
        }
        #endregion
        #region AddNewQuality
        public static string AddNewQuality
        {
            get { return GetString(ad.ajm.mis()); }
        }
        #endregion
        #region AddNewThickness
        public static string AddNewThickness
        {
            get { return GetString(ad.ajm.mit()); }
        }
        #endregion
        #region AddToQuickAccessTools
        /// <summary>
        /// AddToQuickAccessTools (miu) and AddToCustomToolbar (miv) are looked up, while the
        /// similar Addtoquicktoolbar and Removefromquicktoolbar further down return literals and
        /// skip Translator entirely.
        /// </summary>
        public static string AddToQuickAccessTools
        {
            get { return GetString(ad.ajm.miu()); }
        }
        #endregion
        #region AddToCustomToolbar
        public static string AddToCustomToolbar
        {
            get { return GetString(ad.ajm.miv()); }
        }
        #endregion
        #region AdjustBrightness
        public static string AdjustBrightness
        {
            get { return GetString(ad.ajm.miw()); }
        }
        #endregion
        #region AdvancedBevel
        public static string AdvancedBevel
        {
            get { return GetString(ad.ajm.mix()); }
        }
        #endregion
        #region AirStart
        public static string AirStart
        {
            get { return GetString(ad.ajm.miy()); }
        }
        #endregion
        #region Align
        public static string Align
        {
            get { return GetString(ad.ajm.miz()); }
        }
        #endregion
        #region AlignAxis
        public static string AlignAxis
        {
            get { return GetString(ad.ajm.mja()); }
        }
        #endregion
        #region Aligned
        public static string Aligned
        {
            get { return GetString(ad.ajm.mjb()); }
        }
        #endregion
        #region All
        public static string All
        {
            get { return GetString(ad.ajm.kdf()); }
        }
        #endregion
        #region AllKnownFiles
        /// <summary>
        /// AllKnownFiles (mjc) and AnyFile (mjn) reach Translator. AllFiles further down is a
        /// literal, so it stays the same whatever the language.
        /// </summary>
        public static string AllKnownFiles
        {
            get { return GetString(ad.ajm.mjc()); }
        }
        #endregion
        #region AllowMirror
        public static string AllowMirror
        {
            get { return GetString(ad.ajm.mjd()); }
        }
        #endregion
        #region ForceMirror
        public static string ForceMirror
        {
            get { return GetString(ad.ajm.mje()); }
        }
        #endregion
        #region AlreadyExists
        /// <summary>
        /// AlreadyExists (mjf), alreadyExistsOverwrite (mjg), NameAlreadyExists (mwj),
        /// TemplateAlreadyExists (njs) and ThisFileAllreadyExistsOverwrite (nju) are five separate
        /// lookups, none an alias of another.
        /// </summary>
        public static string AlreadyExists
        {
            get { return GetString(ad.ajm.mjf()); }
        }
        #endregion
        #region alreadyExistsOverwrite
        public static string alreadyExistsOverwrite
        {
            get { return GetString(ad.ajm.mjg()); }
        }
        #endregion
        #region AltPolyChamfer
        public static string AltPolyChamfer
        {
            get { return GetString(ad.ajm.mjh()); }
        }
        #endregion
        #region Analyze
        public static string Analyze
        {
            get { return GetString(ad.ajm.fjg()); }
        }
        #endregion
        #region Angle
        public static string Angle
        {
            get { return GetString(ad.ajm.fwn()); }
        }
        #endregion
        #region AnglesFrom
        public static string AnglesFrom
        {
            get { return GetString(ad.ajm.mji()); }
        }
        #endregion
        #region AngularDimension
        public static string AngularDimension
        {
            get { return GetString(ad.ajm.mjj()); }
        }
        #endregion
        #region AnonymousBlock
        public static string AnonymousBlock
        {
            get { return GetString(ad.ajm.mjk()); }
        }
        #endregion
        #region AnonymousBlocks
        public static string AnonymousBlocks
        {
            get { return GetString(ad.ajm.mjl()); }
        }
        #endregion
        #region AnonymousBlocksRemoved
        public static string AnonymousBlocksRemoved
        {
            get { return GetString(ad.ajm.mjm()); }
        }
        #endregion
        #region AnyFile
        public static string AnyFile
        {
            get { return GetString(ad.ajm.mjn()); }
        }
        #endregion
        #region Apply
        public static string Apply
        {
            get { return GetString(ad.ajm.fie()); }
        }
        #endregion
        #region APPS
        public static string APPS
        {
            get { return GetString(ad.ajm.mjo()); }
        }
        #endregion
        #region Arc
        /// <summary>
        /// Arc (mjp) and ArcTo (mjx) are separate from the five arc variants ArcCSE to ArcSER. Each
        /// of those variants shares its call with a longer alias further down.
        /// </summary>
        public static string Arc
        {
            get { return GetString(ad.ajm.mjp()); }
        }
        #endregion
        #region ArcCSE
        /// <summary>
        /// Shares its key with CenterStartEnd, so both names always show the same text.
        /// </summary>
        public static string ArcCSE
        {
            get { return GetString(ad.ajm.mjq()); }
        }
        #endregion
        #region ArcFit
        public static string ArcFit
        {
            get { return GetString(ad.ajm.mjr()); }
        }
        #endregion
        #region ArcSCA
        /// <summary>
        /// Shares its key with StartCenterAngle.
        /// </summary>
        public static string ArcSCA
        {
            get { return GetString(ad.ajm.mjs()); }
        }
        #endregion
        #region ArcSCL
        /// <summary>
        /// Shares its key with StartCenterLength.
        /// </summary>
        public static string ArcSCL
        {
            get { return GetString(ad.ajm.mjt()); }
        }
        #endregion
        #region ArcSEA
        /// <summary>
        /// Shares its key with StartEndAngle.
        /// </summary>
        public static string ArcSEA
        {
            get { return GetString(ad.ajm.mju()); }
        }
        #endregion
        #region ArcSED
        /// <summary>
        /// Shares its key with StartEndDirection.
        /// </summary>
        public static string ArcSED
        {
            get { return GetString(ad.ajm.mjv()); }
        }
        #endregion
        #region ArcSER
        /// <summary>
        /// Shares its key with StartEndRadius.
        /// </summary>
        public static string ArcSER
        {
            get { return GetString(ad.ajm.mjw()); }
        }
        #endregion
        #region ArcTo
        public static string ArcTo
        {
            get { return GetString(ad.ajm.mjx()); }
        }
        #endregion
        #region Area
        /// <summary>
        /// Area (gcw), PartArea (gdj), SheetArea (nes), NetArea (mwn), TotalPartArea (nky) and
        /// TotalSheetArea (nkz) each use their own call.
        /// </summary>
        public static string Area
        {
            get { return GetString(ad.ajm.gcw()); }
        }
        #endregion
        #region AreYouSure
        public static string AreYouSure
        {
            get { return GetString(ad.ajm.ejf()); }
        }
        #endregion
        #region Array
        /// <summary>
        /// Inside LTF, an expression that starts with Array, such as Array.Empty&lt;int&gt;(),
        /// binds to this string property rather than System.Array. C# looks up members of the
        /// enclosing class before namespaces, so code written here needs global::System.Array.
        /// Positions that name a type, such as declarations, are not affected.
        /// </summary>
        public static string Array
        {
            get { return GetString(ad.ajm.mjy()); }
        }
        #endregion
        #region AsSaved
        public static string AsSaved
        {
            get { return GetString(ad.ajm.mjz()); }
        }
        #endregion
        #region AsSelected
        public static string AsSelected
        {
            get { return GetString(ad.ajm.mka()); }
        }
        #endregion
        #region AttDef
        public static string AttDef
        {
            get { return GetString(ad.ajm.mkb()); }
        }
        #endregion
        #region Attribute
        public static string Attribute
        {
            get { return GetString(ad.ajm.mkc()); }
        }
        #endregion
        #region Auto
        public static string Auto
        {
            get { return GetString(ad.ajm.hdq()); }
        }
        #endregion
        #region Automatic
        public static string Automatic
        {
            get { return GetString(ad.ajm.mkd()); }
        }
        #endregion
        #region AutomaticISO
        public static string AutomaticISO
        {
            get { return GetString(ad.ajm.mke()); }
        }
        #endregion
        #region AutomaticPlane
        public static string AutomaticPlane
        {
            get { return GetString(ad.ajm.mkf()); }
        }
        #endregion
        #region Average
        public static string Average
        {
            get { return GetString(ad.ajm.mkg()); }
        }
        #endregion
        #region AverageBoxUtil
        public static string AverageBoxUtil
        {
            get { return GetString(ad.ajm.mkh()); }
        }
        #endregion
        #region AverageSheetUtil
        public static string AverageSheetUtil
        {
            get { return GetString(ad.ajm.mki()); }
        }
        #endregion
        #region AverageTime
        public static string AverageTime
        {
            get { return GetString(ad.ajm.mkj()); }
        }
        #endregion
        #region Axis
        /// <summary>
        /// Axis (fuc) and SelectAxis (ncm) are translated, but SpecifyAxis further down is a
        /// literal, so a prompt built from it does not follow the language.
        /// </summary>
        public static string Axis
        {
            get { return GetString(ad.ajm.fuc()); }
        }
        #endregion
        #region Back
        public static string Back
        {
            get { return GetString(ad.ajm.mkk()); }
        }
        #endregion
        #region Backward
        /// <summary>
        /// Back (mkk), Backward (mkl) and Forward (msa) are three separate lookups.
        /// </summary>
        public static string Backward
        {
            get { return GetString(ad.ajm.mkl()); }
        }
        #endregion
        #region becameClosed
        public static string becameClosed
        {
            get { return GetString(ad.ajm.mkm()); }
        }
        #endregion
        #region Bevel
        /// <summary>
        /// Bevel (mkn), BevelCut (mko), AdvancedBevel (mix), QuickBevel (nap) and DefineBevel (mpj)
        /// each call their own method; none is an alias.
        /// </summary>
        public static string Bevel
        {
            get { return GetString(ad.ajm.mkn()); }
        }
        #endregion
        #region BevelCut
        public static string BevelCut
        {
            get { return GetString(ad.ajm.mko()); }
        }
        #endregion
        #region Bezier
        public static string Bezier
        {
            get { return GetString(ad.ajm.mkp()); }
        }
        #endregion
        #region BHatch
        public static string BHatch
        {
            get { return GetString(ad.ajm.mkq()); }
        }
        #endregion
        #region BlindLead
        public static string BlindLead
        {
            get { return GetString(ad.ajm.mkr()); }
        }
        #endregion
        #region Block
        public static string Block
        {
            get { return GetString(ad.ajm.kxk()); }
        }
        #endregion
        #region Removed
        public static string Removed
        {
            get { return GetString(ad.ajm.jyl()); }
        }
        #endregion
        #region BlocksRemoved
        public static string BlocksRemoved
        {
            get { return GetString(ad.ajm.mks()); }
        }
        #endregion
        #region Blue
        public static string Blue
        {
            get { return GetString(ad.ajm.mkt()); }
        }
        #endregion
        #region Boolean
        /// <summary>
        /// Inside LTF, Boolean in an expression, such as Boolean.Parse(s), resolves to this
        /// property and does not compile. The bool keyword is not a simple name and keeps working,
        /// so bool.Parse is the form to use here.
        /// </summary>
        public static string Boolean
        {
            get { return GetString(ad.ajm.mku()); }
        }
        #endregion
        #region Bottom
        public static string Bottom
        {
            get { return GetString(ad.ajm.fkk()); }
        }
        #endregion
        #region BoundaryPoly
        public static string BoundaryPoly
        {
            get { return GetString(ad.ajm.mkv()); }
        }
        #endregion
        #region BoundaryScan
        public static string BoundaryScan
        {
            get { return GetString(ad.ajm.mkw()); }
        }
        #endregion
        #region BoundaryTrim
        public static string BoundaryTrim
        {
            get { return GetString(ad.ajm.mkx()); }
        }
        #endregion
        #region BoundingBox
        public static string BoundingBox
        {
            get { return GetString(ad.ajm.mky()); }
        }
        #endregion
        #region Box
        public static string Box
        {
            get { return GetString(ad.ajm.mkz()); }
        }
        #endregion
        #region BoxScale
        public static string BoxScale
        {
            get { return GetString(ad.ajm.mla()); }
        }
        #endregion
        #region BottomLeft
        public static string BottomLeft
        {
            get { return GetString(ad.ajm.mlb()); }
        }
        #endregion
        #region TopLeft
        public static string TopLeft
        {
            get { return GetString(ad.ajm.mlc()); }
        }
        #endregion
        #region BottomRight
        public static string BottomRight
        {
            get { return GetString(ad.ajm.mld()); }
        }
        #endregion
        #region TopRight
        public static string TopRight
        {
            get { return GetString(ad.ajm.mle()); }
        }
        #endregion
        #region BoxUtil
        public static string BoxUtil
        {
            get { return GetString(ad.ajm.mlf()); }
        }
        #endregion
        #region BPoly
        public static string BPoly
        {
            get { return GetString(ad.ajm.mlg()); }
        }
        #endregion
        #region Break
        public static string Break
        {
            get { return GetString(ad.ajm.mlh()); }
        }
        #endregion
        #region BreakToolpath
        public static string BreakToolpath
        {
            get { return GetString(ad.ajm.mli()); }
        }
        #endregion
        #region Bridge
        /// <summary>
        /// Bridge (mlj) and Bridges (fkf) are separate lookups. BridgeState and PickCurveForBridge
        /// further down are literals and never reach Translator.
        /// </summary>
        public static string Bridge
        {
            get { return GetString(ad.ajm.mlj()); }
        }
        #endregion
        #region Bridges
        public static string Bridges
        {
            get { return GetString(ad.ajm.fkf()); }
        }
        #endregion
        #region BringToFront
        public static string BringToFront
        {
            get { return GetString(ad.ajm.mlk()); }
        }
        #endregion
        #region Browser
        /// <summary>
        /// Shares its key with PartBrowser, so both names always show the same text.
        /// </summary>
        public static string Browser
        {
            get { return GetString(ad.ajm.mll()); }
        }
        #endregion
        #region BugReport
        public static string BugReport
        {
            get { return GetString(ad.ajm.mlm()); }
        }
        #endregion
        #region BuildingMenu
        public static string BuildingMenu
        {
            get { return GetString(ad.ajm.mln()); }
        }
        #endregion
        #region Bulge
        public static string Bulge
        {
            get { return GetString(ad.ajm.mlo()); }
        }
        #endregion
        #region Bump
        /// <summary>
        /// Bump calls ad.ajm.mlp(), the same call Quick makes further down, so Bump and Quick give
        /// the same text at any moment. Giving them different wording needs a different call in one
        /// of the two getters.
        /// </summary>
        public static string Bump
        {
            get { return GetString(ad.ajm.mlp()); }
        }
        #endregion
        #region ByBlock
        public static string ByBlock
        {
            get { return GetString(ad.ajm.mlq()); }
        }
        #endregion
        #region ByHeightSensor
        public static string ByHeightSensor
        {
            get { return GetString(ad.ajm.mlr()); }
        }
        #endregion
        #region ByLayer
        public static string ByLayer
        {
            get { return GetString(ad.ajm.mlt()); }
        }
        #endregion
        #region ByMeasuring
        public static string ByMeasuring
        {
            get { return GetString(ad.ajm.mlu()); }
        }
        #endregion
        #region ByZCoordinates
        public static string ByZCoordinates
        {
            get { return GetString(ad.ajm.mlv()); }
        }
        #endregion
        #region CAD
        public static string CAD
        {
            get { return GetString(ad.ajm.jxw()); }
        }
        #endregion
        #region Calculate
        public static string Calculate
        {
            get { return GetString(ad.ajm.mlw()); }
        }
        #endregion
        #region CAM
        public static string CAM
        {
            get { return GetString(ad.ajm.jxx()); }
        }
        #endregion
        #region CAM_tools
        public static string CAM_tools
        {
            get { return GetString(ad.ajm.mlx()); }
        }
        #endregion
        #region Camera
        public static string Camera
        {
            get { return GetString(ad.ajm.mly()); }
        }
        #endregion
        #region CameraCalibration
        public static string CameraCalibration
        {
            get { return GetString(ad.ajm.mlz()); }
        }
        #endregion
        #region CameraSnapshot
        public static string CameraSnapshot
        {
            get { return GetString(ad.ajm.mma()); }
        }
        #endregion
        #region Cancel
        public static string Cancel
        {
            get { return GetString(ad.ajm.duv()); }
        }
        #endregion
        #region Canceled
        public static string Canceled
        {
            get { return GetString(ad.ajm.mmb()); }
        }
        #endregion
        #region CannotInsertFile
        public static string CannotInsertFile
        {
            get { return GetString(ad.ajm.mmc()); }
        }
        #endregion
        #region CantDoThisInTrialMode
        public static string CantDoThisInTrialMode
        {
            get { return GetString(ad.ajm.mmd()); }
        }
        #endregion
        #region CantFindPostprocessor
        public static string CantFindPostprocessor
        {
            get { return GetString(ad.ajm.mme()); }
        }
        #endregion
        #region Category
        public static string Category
        {
            get { return GetString(ad.ajm.kdg()); }
        }
        #endregion
        #region CCW
        /// <summary>
        /// CCW (mmf) and CW (mpb) reach Translator. Clockwise, Counterclockwise, CounterClockwise,
        /// CircularClockwise and CircularCounterclockwise further down are literals and are never
        /// translated.
        /// </summary>
        public static string CCW
        {
            get { return GetString(ad.ajm.mmf()); }
        }
        #endregion
        #region Center
        public static string Center
        {
            get { return GetString(ad.ajm.mmg()); }
        }
        #endregion
        #region CenterStartEnd
        /// <summary>
        /// Alias of ArcCSE; both properties pass the same key.
        /// </summary>
        public static string CenterStartEnd
        {
            get { return GetString(ad.ajm.mjq()); }
        }
        #endregion
        #region Centroid
        public static string Centroid
        {
            get { return GetString(ad.ajm.mmh()); }
        }
        #endregion
        #region Chain
        /// <summary>
        /// Shares its key with ChainCutting.
        /// </summary>
        public static string Chain
        {
            get { return GetString(ad.ajm.mmi()); }
        }
        #endregion
        #region ChainCutting
        /// <summary>
        /// Alias of Chain; both properties pass the same key.
        /// </summary>
        public static string ChainCutting
        {
            get { return GetString(ad.ajm.mmi()); }
        }
        #endregion
        #region Chamfer
        public static string Chamfer
        {
            get { return GetString(ad.ajm.jjx()); }
        }
        #endregion
        #region Change
        public static string Change
        {
            get { return GetString(ad.ajm.fjd()); }
        }
        #endregion
        #region CharacterMap
        public static string CharacterMap
        {
            get { return GetString(ad.ajm.mmj()); }
        }
        #endregion
        #region CheckingFloatingLicense
        public static string CheckingFloatingLicense
        {
            get { return GetString(ad.ajm.mmk()); }
        }
        #endregion
        #region Circle
        public static string Circle
        {
            get { return GetString(ad.ajm.mml()); }
        }
        #endregion
        #region Circle2P
        /// <summary>
        /// Circle2P (mmm), From2Points (msf) and TwoPoints (nle) are three separate calls, and so
        /// are Circle2PR (mmn) and From2PointsAndRadius (msh). This code does not pair them.
        /// </summary>
        public static string Circle2P
        {
            get { return GetString(ad.ajm.mmm()); }
        }
        #endregion
        #region Circle2PR
        public static string Circle2PR
        {
            get { return GetString(ad.ajm.mmn()); }
        }
        #endregion
        #region Circle3P
        /// <summary>
        /// Circle3P (mmo), From3Points (msi) and ThreePoints (njv) are three separate lookups, so
        /// changing the text behind one is not tied to the others.
        /// </summary>
        public static string Circle3P
        {
            get { return GetString(ad.ajm.mmo()); }
        }
        #endregion
        #region Circular
        public static string Circular
        {
            get { return GetString(ad.ajm.mmp()); }
        }
        #endregion
        #region CircularHole
        /// <summary>
        /// CircularHole (jeg), SelectCircularHoles (ncn), SelectFilterCircularHole (ncv), Hole
        /// (jdf) and Holes (icn) each call a different method.
        /// </summary>
        public static string CircularHole
        {
            get { return GetString(ad.ajm.jeg()); }
        }
        #endregion
        #region CircularPiercingTurns
        public static string CircularPiercingTurns
        {
            get { return GetString(ad.ajm.mmq()); }
        }
        #endregion
        #region Circumference
        public static string Circumference
        {
            get { return GetString(ad.ajm.mmr()); }
        }
        #endregion
        #region Circumscribed
        public static string Circumscribed
        {
            get { return GetString(ad.ajm.mms()); }
        }
        #endregion
        #region CleanUp
        public static string CleanUp
        {
            get { return GetString(ad.ajm.mmt()); }
        }
        #endregion
        #region ClickToZoomIn
        public static string ClickToZoomIn
        {
            get { return GetString(ad.ajm.mmu()); }
        }
        #endregion
        #region Clone
        public static string Clone
        {
            get { return GetString(ad.ajm.hxs()); }
        }
        #endregion
        #region Close
        /// <summary>
        /// Close (fiy), CloseAll (mmv), Closed (mmw), becameClosed (mkm), NotClosed (mwy) and
        /// CloseWithoutSaving (mmy) are all separate lookups.
        /// </summary>
        public static string Close
        {
            get { return GetString(ad.ajm.fiy()); }
        }
        #endregion
        #region CloseAll
        public static string CloseAll
        {
            get { return GetString(ad.ajm.mmv()); }
        }
        #endregion
        #region Closed
        public static string Closed
        {
            get { return GetString(ad.ajm.mmw()); }
        }
        #endregion
        #region Closest
        public static string Closest
        {
            get { return GetString(ad.ajm.mmx()); }
        }
        #endregion
        #region CloseWithoutSaving
        public static string CloseWithoutSaving
        {
            get { return GetString(ad.ajm.mmy()); }
        }
        #endregion
        #region CNCControlled
        public static string CNCControlled
        {
            get { return GetString(ad.ajm.mmz()); }
        }
        #endregion
        #region CNCFile
        public static string CNCFile
        {
            get { return GetString(ad.ajm.mna()); }
        }
        #endregion
        #region Collar
        public static string Collar
        {
            get { return GetString(ad.ajm.htt()); }
        }
        #endregion
        #region CollarWidth
        public static string CollarWidth
        {
            get { return GetString(ad.ajm.htu()); }
        }
        #endregion
        #region Collision
        public static string Collision
        {
            get { return GetString(ad.ajm.jgz()); }
        }
        #endregion
        #region Color
        /// <summary>
        /// Inside LTF, Color in an expression means this property, even if a using directive for
        /// System.Drawing were added, because members of the class are found before imported types.
        /// Code here would need the fully qualified name with global:: in front.
        /// </summary>
        public static string Color
        {
            get { return GetString(ad.ajm.fui()); }
        }
        #endregion
        #region ColoredParts
        public static string ColoredParts
        {
            get { return GetString(ad.ajm.mnb()); }
        }
        #endregion
        #region ColorSelector
        public static string ColorSelector
        {
            get { return GetString(ad.ajm.mnc()); }
        }
        #endregion
        #region Command
        /// <summary>
        /// Command (mnd), CustomCommand (moo) and CommandActive (mip, shared with
        /// ACommandIsCurrentlyActive) are separate lookups. The CommandText properties further down
        /// are literals.
        /// </summary>
        public static string Command
        {
            get { return GetString(ad.ajm.mnd()); }
        }
        #endregion
        #region CommandActive
        /// <summary>
        /// Alias of ACommandIsCurrentlyActive; both properties pass the same key.
        /// </summary>
        public static string CommandActive
        {
            get { return GetString(ad.ajm.mip()); }
        }
        #endregion
        #region Common
        public static string Common
        {
            get { return GetString(ad.ajm.mne()); }
        }
        #endregion
        #region CommonCut
        public static string CommonCut
        {
            get { return GetString(ad.ajm.mnf()); }
        }
        #endregion
        #region CommonCutlines
        public static string CommonCutlines
        {
            get { return GetString(ad.ajm.mng()); }
        }
        #endregion
        #region Conditional
        public static string Conditional
        {
            get { return GetString(ad.ajm.mnh()); }
        }
        #endregion
        #region Connect
        /// <summary>
        /// Connect calls mni and ConnectToolpath calls mnn, so these two are not aliases. That
        /// differs from Disconnect and DisconnectToolpath, which both call mpv.
        /// </summary>
        public static string Connect
        {
            get { return GetString(ad.ajm.mni()); }
        }
        #endregion
        #region Console
        /// <summary>
        /// Inside LTF, Console.WriteLine(...) would resolve Console to this string property and
        /// fail to compile, because class members are looked up before the System namespace. Code
        /// here has to write global::System.Console.
        /// </summary>
        public static string Console
        {
            get { return GetString(ad.ajm.mnj()); }
        }
        #endregion
        #region CompositionFlyout
        public static string CompositionFlyout
        {
            get { return GetString(ad.ajm.mnk()); }
        }
        #endregion
        #region Confirm
        public static string Confirm
        {
            get { return GetString(ad.ajm.mnl()); }
        }
        #endregion
        #region Conics
        public static string Conics
        {
            get { return GetString(ad.ajm.mnm()); }
        }
        #endregion
        #region ConnectToolpath
        public static string ConnectToolpath
        {
            get { return GetString(ad.ajm.mnn()); }
        }
        #endregion
        #region Continue
        /// <summary>
        /// Continue (mno) and Continuous (mnp) are separate lookups despite the shared stem.
        /// </summary>
        public static string Continue
        {
            get { return GetString(ad.ajm.mno()); }
        }
        #endregion
        #region Continuous
        public static string Continuous
        {
            get { return GetString(ad.ajm.mnp()); }
        }
        #endregion
        #region Contour
        /// <summary>
        /// Shares its key with ContourCut.
        /// </summary>
        public static string Contour
        {
            get { return GetString(ad.ajm.hds()); }
        }
        #endregion
        #region Contours
        public static string Contours
        {
            get { return GetString(ad.ajm.mnq()); }
        }
        #endregion
        #region ContourAnalyzer
        public static string ContourAnalyzer
        {
            get { return GetString(ad.ajm.mnr()); }
        }
        #endregion
        #region ContourCut
        /// <summary>
        /// Alias of Contour; both properties pass the same key.
        /// </summary>
        public static string ContourCut
        {
            get { return GetString(ad.ajm.hds()); }
        }
        #endregion
        #region ConvexHull
        public static string ConvexHull
        {
            get { return GetString(ad.ajm.mns()); }
        }
        #endregion
        #region CopiedToClipboard
        /// <summary>
        /// CopiedToClipboard (gvm), CopyToClipboard (mnt) and Copy (ews) each call their own
        /// method.
        /// </summary>
        public static string CopiedToClipboard
        {
            get { return GetString(ad.ajm.gvm()); }
        }
        #endregion
        #region CopyToClipboard
        public static string CopyToClipboard
        {
            get { return GetString(ad.ajm.mnt()); }
        }
        #endregion
        #region Copy
        public static string Copy
        {
            get { return GetString(ad.ajm.ews()); }
        }
        #endregion
        #region Corner
        public static string Corner
        {
            get { return GetString(ad.ajm.hcv()); }
        }
        #endregion
        #region CornerCutout
        public static string CornerCutout
        {
            get { return GetString(ad.ajm.mnv()); }
        }
        #endregion
        #region Cost
        public static string Cost
        {
            get { return GetString(ad.ajm.gdb()); }
        }
        #endregion
        #region CostPiercing
        public static string CostPiercing
        {
            get { return GetString(ad.ajm.mnw()); }
        }
        #endregion
        #region couldNotBeUsed
        public static string couldNotBeUsed
        {
            get { return GetString(ad.ajm.mnx()); }
        }
        #endregion
        #region CouldNotFindPathToPoint
        public static string CouldNotFindPathToPoint
        {
            get { return GetString(ad.ajm.mny()); }
        }
        #endregion
        #region CouldNotSaveFile
        public static string CouldNotSaveFile
        {
            get { return GetString(ad.ajm.mnz()); }
        }
        #endregion
        #region Counter
        public static string Counter
        {
            get { return GetString(ad.ajm.moa()); }
        }
        #endregion
        #region Create
        /// <summary>
        /// Create (mob), CreateNew (mod), CreatePart (moe) and CreateBlock (moc) are separate.
        /// CreateCutorder further down is typed object rather than string.
        /// </summary>
        public static string Create
        {
            get { return GetString(ad.ajm.mob()); }
        }
        #endregion
        #region CreateBlock
        public static string CreateBlock
        {
            get { return GetString(ad.ajm.moc()); }
        }
        #endregion
        #region CreateNew
        public static string CreateNew
        {
            get { return GetString(ad.ajm.mod()); }
        }
        #endregion
        #region CreatePart
        public static string CreatePart
        {
            get { return GetString(ad.ajm.moe()); }
        }
        #endregion
        #region CreatePDF
        public static string CreatePDF
        {
            get { return GetString(ad.ajm.mof()); }
        }
        #endregion
        #region Cross
        public static string Cross
        {
            get { return GetString(ad.ajm.mog()); }
        }
        #endregion
        #region CrossingPolygon
        public static string CrossingPolygon
        {
            get { return GetString(ad.ajm.moh()); }
        }
        #endregion
        #region CurrentEdge
        public static string CurrentEdge
        {
            get { return GetString(ad.ajm.moi()); }
        }
        #endregion
        #region CurvedText
        /// <summary>
        /// CurvedText calls ad.ajm.moj(), the same call FontTracer makes further down, so both
        /// names yield the same text at any moment. Changing the text behind one changes the other.
        /// </summary>
        public static string CurvedText
        {
            get { return GetString(ad.ajm.moj()); }
        }
        #endregion
        #region Curvefit
        public static string Curvefit
        {
            get { return GetString(ad.ajm.mok()); }
        }
        #endregion
        #region Curve
        /// <summary>
        /// Curve (mol), Curves (mom), Curvefit (mok), SelectCurve (ncp) and SelectCurves (ncq) are
        /// five separate lookups; the singular and plural forms are not derived from each other.
        /// </summary>
        public static string Curve
        {
            get { return GetString(ad.ajm.mol()); }
        }
        #endregion
        #region Curves
        public static string Curves
        {
            get { return GetString(ad.ajm.mom()); }
        }
        #endregion
        #region Custom
        public static string Custom
        {
            get { return GetString(ad.ajm.mon()); }
        }
        #endregion
        #region CustomCommand
        public static string CustomCommand
        {
            get { return GetString(ad.ajm.moo()); }
        }
        #endregion
        #region CustomDistance
        public static string CustomDistance
        {
            get { return GetString(ad.ajm.mop()); }
        }
        #endregion
        #region Customer
        public static string Customer
        {
            get { return GetString(ad.ajm.fnj()); }
        }
        #endregion
        #region CustomizeToolbars
        public static string CustomizeToolbars
        {
            get { return GetString(ad.ajm.moq()); }
        }
        #endregion
        #region Cut
        /// <summary>
        /// Cut (ewr), Cutting (mow), CutParts (mou), CutOn (mor) and CutType (nlr) each use their
        /// own call.
        /// </summary>
        public static string Cut
        {
            get { return GetString(ad.ajm.ewr()); }
        }
        #endregion
        #region Cutoff
        public static string Cutoff
        {
            get { return GetString(ad.ajm.jdi()); }
        }
        #endregion
        #region CutOn
        public static string CutOn
        {
            get { return GetString(ad.ajm.mor()); }
        }
        #endregion
        #region CutOrder
        /// <summary>
        /// Shares its key with ManualCutOrder.
        /// </summary>
        public static string CutOrder
        {
            get { return GetString(ad.ajm.mot()); }
        }
        #endregion
        #region CutParts
        public static string CutParts
        {
            get { return GetString(ad.ajm.mou()); }
        }
        #endregion
        #region Cutting
        public static string Cutting
        {
            get { return GetString(ad.ajm.mow()); }
        }
        #endregion
        #region CuttingCost
        public static string CuttingCost
        {
            get { return GetString(ad.ajm.mox()); }
        }
        #endregion
        #region CuttingLength
        public static string CuttingLength
        {
            get { return GetString(ad.ajm.moy()); }
        }
        #endregion
        #region CuttingParameters
        public static string CuttingParameters
        {
            get { return GetString(ad.ajm.moz()); }
        }
        #endregion
        #region CuttingTime
        public static string CuttingTime
        {
            get { return GetString(ad.ajm.mpa()); }
        }
        #endregion
        #region CW
        public static string CW
        {
            get { return GetString(ad.ajm.mpb()); }
        }
        #endregion
        #region Cyan
        public static string Cyan
        {
            get { return GetString(ad.ajm.mpc()); }
        }
        #endregion
        #region CycleOff
        public static string CycleOff
        {
            get { return GetString(ad.ajm.mpd()); }
        }
        #endregion
        #region CycleOn
        public static string CycleOn
        {
            get { return GetString(ad.ajm.mpe()); }
        }
        #endregion
        #region Data_exchange
        /// <summary>
        /// Shares its key with DataExchange. The underscore and non-underscore names are two
        /// spellings of one entry.
        /// </summary>
        public static string Data_exchange
        {
            get { return GetString(ad.ajm.mpf()); }
        }
        #endregion
        #region DataExchange
        /// <summary>
        /// Alias of Data_exchange; both properties pass the same key.
        /// </summary>
        public static string DataExchange
        {
            get { return GetString(ad.ajm.mpf()); }
        }
        #endregion
        #region Date
        public static string Date
        {
            get { return GetString(ad.ajm.evz()); }
        }
        #endregion
        #region days
        public static string days
        {
            get { return GetString(ad.ajm.mpg()); }
        }
        #endregion
        #region Default
        public static string Default
        {
            get { return GetString(ad.ajm.ecg()); }
        }
        #endregion
        #region Define
        public static string Define
        {
            get { return GetString(ad.ajm.mph()); }
        }
        #endregion
        #region DefineAttributes
        public static string DefineAttributes
        {
            get { return GetString(ad.ajm.mpi()); }
        }
        #endregion
        #region DefineBevel
        public static string DefineBevel
        {
            get { return GetString(ad.ajm.mpj()); }
        }
        #endregion
        #region Delay
        public static string Delay
        {
            get { return GetString(ad.ajm.mpk()); }
        }
        #endregion
        #region DelClearAll
        public static string DelClearAll
        {
            get { return GetString(ad.ajm.mpl()); }
        }
        #endregion
        #region Delete
        /// <summary>
        /// Delete (drq), DeleteAll (mpm) and DelClearAll (mpl) are separate lookups.
        /// </summary>
        public static string Delete
        {
            get { return GetString(ad.ajm.drq()); }
        }
        #endregion
        #region DeleteAll
        public static string DeleteAll
        {
            get { return GetString(ad.ajm.mpm()); }
        }
        #endregion
        #region Design
        public static string Design
        {
            get { return GetString(ad.ajm.mpn()); }
        }
        #endregion
        #region Density
        public static string Density
        {
            get { return GetString(ad.ajm.mpo()); }
        }
        #endregion
        #region Depth
        public static string Depth
        {
            get { return GetString(ad.ajm.ham()); }
        }
        #endregion
        #region Diagonal
        public static string Diagonal
        {
            get { return GetString(ad.ajm.mpp()); }
        }
        #endregion
        #region Diameter
        /// <summary>
        /// Diameter (jcn), DiameterDimension (mpq), NozzleDiameter (mxf), OrificeDiameter (myc),
        /// ToolDiameter (nkk) and SpecifyDiameter (ngo) each call a different method.
        /// </summary>
        public static string Diameter
        {
            get { return GetString(ad.ajm.jcn()); }
        }
        #endregion
        #region DiameterDimension
        public static string DiameterDimension
        {
            get { return GetString(ad.ajm.mpq()); }
        }
        #endregion
        #region Dimension
        public static string Dimension
        {
            get { return GetString(ad.ajm.mpr()); }
        }
        #endregion
        #region DimensionStyle
        /// <summary>
        /// DimensionStyle calls mps and DimStyle calls mpt. Despite the similar names they are not
        /// aliases, unlike the pairs whose comments say they share a key.
        /// </summary>
        public static string DimensionStyle
        {
            get { return GetString(ad.ajm.mps()); }
        }
        #endregion
        #region DimStyle
        public static string DimStyle
        {
            get { return GetString(ad.ajm.mpt()); }
        }
        #endregion
        #region Direct
        public static string Direct
        {
            get { return GetString(ad.ajm.mpu()); }
        }
        #endregion
        #region Direction
        public static string Direction
        {
            get { return GetString(ad.ajm.dyz()); }
        }
        #endregion
        #region Disconnect
        /// <summary>
        /// Shares its key with DisconnectToolpath.
        /// </summary>
        public static string Disconnect
        {
            get { return GetString(ad.ajm.mpv()); }
        }
        #endregion
        #region DisconnectToolpath
        /// <summary>
        /// Alias of Disconnect; both properties pass the same key.
        /// </summary>
        public static string DisconnectToolpath
        {
            get { return GetString(ad.ajm.mpv()); }
        }
        #endregion
        #region Distance
        /// <summary>
        /// Distance (fyl), PartDistance (myi), CustomDistance (mop), SpecifyDistance (ngq) and
        /// SpecifyNewDistance (nhj) are translated. Dist further down is a literal.
        /// </summary>
        public static string Distance
        {
            get { return GetString(ad.ajm.fyl()); }
        }
        #endregion
        #region Divide
        public static string Divide
        {
            get { return GetString(ad.ajm.mpw()); }
        }
        #endregion
        #region DivideSheet
        public static string DivideSheet
        {
            get { return GetString(ad.ajm.mpx()); }
        }
        #endregion
        #region doesNotExist
        public static string doesNotExist
        {
            get { return GetString(ad.ajm.mpy()); }
        }
        #endregion
        #region Done
        public static string Done
        {
            get { return GetString(ad.ajm.mpz()); }
        }
        #endregion
        #region Dovetail
        public static string Dovetail
        {
            get { return GetString(ad.ajm.mqa()); }
        }
        #endregion
        #region Down
        /// <summary>
        /// Down calls mbu and Up calls mcu; neither is built from the other.
        /// </summary>
        public static string Down
        {
            get { return GetString(ad.ajm.mbu()); }
        }
        #endregion
        #region Draw
        public static string Draw
        {
            get { return GetString(ad.ajm.mqb()); }
        }
        #endregion
        #region DrawingNew
        public static string DrawingNew
        {
            get { return GetString(ad.ajm.mqc()); }
        }
        #endregion
        #region Drawing
        /// <summary>
        /// Drawing (jmt), DrawingNew (mqc), DrawingFile (mqd), DrawingSettings (mqe), DrawingUnits
        /// (mqf) and DrawingNote (nnq) are separate lookups.
        /// </summary>
        public static string Drawing
        {
            get { return GetString(ad.ajm.jmt()); }
        }
        #endregion
        #region DrawingFile
        public static string DrawingFile
        {
            get { return GetString(ad.ajm.mqd()); }
        }
        #endregion
        #region DrawingSettings
        public static string DrawingSettings
        {
            get { return GetString(ad.ajm.mqe()); }
        }
        #endregion
        #region DrawingUnits
        public static string DrawingUnits
        {
            get { return GetString(ad.ajm.mqf()); }
        }
        #endregion
        #region Drilling
        public static string Drilling
        {
            get { return GetString(ad.ajm.mqg()); }
        }
        #endregion
        #region DropCurve
        public static string DropCurve
        {
            get { return GetString(ad.ajm.mqh()); }
        }
        #endregion
        #region DumpImage
        public static string DumpImage
        {
            get { return GetString(ad.ajm.mqi()); }
        }
        #endregion
        #region PDFFiles
        public static string PDFFiles
        {
            get { return GetString(ad.ajm.mqj()); }
        }
        #endregion
        #region DWGFiles
        public static string DWGFiles
        {
            get { return GetString(ad.ajm.mqk()); }
        }
        #endregion
        #region DWFFiles
        public static string DWFFiles
        {
            get { return GetString(ad.ajm.mql()); }
        }
        #endregion
        #region DX
        /// <summary>
        /// DX calls kze and DY calls kzd, so the method names run in the reverse order of the
        /// properties. When checking or changing this pair, go by the call in each getter, not by
        /// order.
        /// </summary>
        public static string DX
        {
            get { return GetString(ad.ajm.kze()); }
        }
        #endregion
        #region DXFFiles
        public static string DXFFiles
        {
            get { return GetString(ad.ajm.mqm()); }
        }
        #endregion
        #region DY
        public static string DY
        {
            get { return GetString(ad.ajm.kzd()); }
        }
        #endregion
        #region Edge
        /// <summary>
        /// Edge (hye), EdgeCount (mqn), EdgeFix (lfo), CurrentEdge (moi) and SelectEdge (jjz) each
        /// make their own call.
        /// </summary>
        public static string Edge
        {
            get { return GetString(ad.ajm.hye()); }
        }
        #endregion
        #region EdgeCount
        public static string EdgeCount
        {
            get { return GetString(ad.ajm.mqn()); }
        }
        #endregion
        #region EdgeFix
        public static string EdgeFix
        {
            get { return GetString(ad.ajm.lfo()); }
        }
        #endregion
        #region Edit
        public static string Edit
        {
            get { return GetString(ad.ajm.jal()); }
        }
        #endregion
        #region EditExistingGroup
        public static string EditExistingGroup
        {
            get { return GetString(ad.ajm.mqo()); }
        }
        #endregion
        #region EditExistingQuality
        public static string EditExistingQuality
        {
            get { return GetString(ad.ajm.mqp()); }
        }
        #endregion
        #region EditExistingThickness
        public static string EditExistingThickness
        {
            get { return GetString(ad.ajm.mqq()); }
        }
        #endregion
        #region EditPart
        public static string EditPart
        {
            get { return GetString(ad.ajm.mqr()); }
        }
        #endregion
        #region EditScript
        /// <summary>
        /// EditScript (ema), ScriptEditor (nci), RunScript (ncb) and Scripts (zqp) are four
        /// separate lookups.
        /// </summary>
        public static string EditScript
        {
            get { return GetString(ad.ajm.ema()); }
        }
        #endregion
        #region EditSheet
        public static string EditSheet
        {
            get { return GetString(ad.ajm.mqs()); }
        }
        #endregion
        #region Ellipse
        public static string Ellipse
        {
            get { return GetString(ad.ajm.mqt()); }
        }
        #endregion
        #region EllipseSpecifyAxisEndpoint
        public static string EllipseSpecifyAxisEndpoint
        {
            get { return GetString(ad.ajm.mqu()); }
        }
        #endregion
        #region Empty
        /// <summary>
        /// Inside LTF, an unqualified Empty in an expression is this translated property.
        /// string.Empty still means the framework constant, because the string keyword is not
        /// looked up as a member. EmptyString and Empty_string further down are literals, not
        /// lookups.
        /// </summary>
        public static string Empty
        {
            get { return GetString(ad.ajm.mqv()); }
        }
        #endregion
        #region EncapsulatedPostScriptFiles
        public static string EncapsulatedPostScriptFiles
        {
            get { return GetString(ad.ajm.mqw()); }
        }
        #endregion
        #region Enclosing
        public static string Enclosing
        {
            get { return GetString(ad.ajm.mqx()); }
        }
        #endregion
        #region EnclosingCircle
        public static string EnclosingCircle
        {
            get { return GetString(ad.ajm.mqy()); }
        }
        #endregion
        #region End
        public static string End
        {
            get { return GetString(ad.ajm.mqz()); }
        }
        #endregion
        #region EndAngle
        /// <summary>
        /// EndAngle (mra) and SpecifyEndAngle (ngt) are separate lookups, as are Endpoint (mrb) and
        /// SpecifyEndPoint (ngu).
        /// </summary>
        public static string EndAngle
        {
            get { return GetString(ad.ajm.mra()); }
        }
        #endregion
        #region Endpoint
        public static string Endpoint
        {
            get { return GetString(ad.ajm.mrb()); }
        }
        #endregion
        #region EndTangent
        public static string EndTangent
        {
            get { return GetString(ad.ajm.mrc()); }
        }
        #endregion
        #region Enter
        public static string Enter
        {
            get { return GetString(ad.ajm.mrd()); }
        }
        #endregion
        #region EnterPassword
        public static string EnterPassword
        {
            get { return GetString(ad.ajm.mre()); }
        }
        #endregion
        #region EnterText
        public static string EnterText
        {
            get { return GetString(ad.ajm.mrf()); }
        }
        #endregion
        #region Erase
        /// <summary>
        /// Shares its key with RemoveCutting.
        /// </summary>
        public static string Erase
        {
            get { return GetString(ad.ajm.lfx()); }
        }
        #endregion
        #region Error
        public static string Error
        {
            get { return GetString(ad.ajm.frh()); }
        }
        #endregion
        #region errorsFound
        public static string errorsFound
        {
            get { return GetString(ad.ajm.mrg()); }
        }
        #endregion
        #region EstimatedTotalCost
        public static string EstimatedTotalCost
        {
            get { return GetString(ad.ajm.mrh()); }
        }
        #endregion
        #region ExistingCutOrder
        public static string ExistingCutOrder
        {
            get { return GetString(ad.ajm.mri()); }
        }
        #endregion
        #region Exit
        public static string Exit
        {
            get { return GetString(ad.ajm.jar()); }
        }
        #endregion
        #region Explode
        public static string Explode
        {
            get { return GetString(ad.ajm.mrj()); }
        }
        #endregion
        #region Export
        /// <summary>
        /// Export (mrk), ExportCurves (mrl) and ExportXML (mrm) are separate; the longer labels are
        /// not composed from Export.
        /// </summary>
        public static string Export
        {
            get { return GetString(ad.ajm.mrk()); }
        }
        #endregion
        #region ExportCurves
        public static string ExportCurves
        {
            get { return GetString(ad.ajm.mrl()); }
        }
        #endregion
        #region ExportXML
        public static string ExportXML
        {
            get { return GetString(ad.ajm.mrm()); }
        }
        #endregion
        #region Extend
        public static string Extend
        {
            get { return GetString(ad.ajm.mrn()); }
        }
        #endregion
        #region Extents
        public static string Extents
        {
            get { return GetString(ad.ajm.mro()); }
        }
        #endregion
        #region External
        /// <summary>
        /// External calls isg and Internal calls mtr; the pair is not derived from one key.
        /// </summary>
        public static string External
        {
            get { return GetString(ad.ajm.isg()); }
        }
        #endregion
        #region Fast
        public static string Fast
        {
            get { return GetString(ad.ajm.mrp()); }
        }
        #endregion
        #region Feed
        public static string Feed
        {
            get { return GetString(ad.ajm.fsm()); }
        }
        #endregion
        #region Fence
        public static string Fence
        {
            get { return GetString(ad.ajm.lgf()); }
        }
        #endregion
        #region File
        /// <summary>
        /// Inside LTF, File.Exists(...) or any other expression starting with File binds to this
        /// property, not System.IO.File, and does not compile. Such code needs
        /// global::System.IO.File.
        /// </summary>
        public static string File
        {
            get { return GetString(ad.ajm.jak()); }
        }
        #endregion
        #region FileNotFound
        public static string FileNotFound
        {
            get { return GetString(ad.ajm.mrq()); }
        }
        #endregion
        #region Files
        public static string Files
        {
            get { return GetString(ad.ajm.mrr()); }
        }
        #endregion
        #region Fillet
        public static string Fillet
        {
            get { return GetString(ad.ajm.jka()); }
        }
        #endregion
        #region FilletZero
        public static string FilletZero
        {
            get { return GetString(ad.ajm.mrs()); }
        }
        #endregion
        #region Find
        public static string Find
        {
            get { return GetString(ad.ajm.egx()); }
        }
        #endregion
        #region Fine
        public static string Fine
        {
            get { return GetString(ad.ajm.mrt()); }
        }
        #endregion
        #region Finish
        public static string Finish
        {
            get { return GetString(ad.ajm.mrv()); }
        }
        #endregion
        #region FixedZAxis
        public static string FixedZAxis
        {
            get { return GetString(ad.ajm.mrw()); }
        }
        #endregion
        #region Fixture
        public static string Fixture
        {
            get { return GetString(ad.ajm.mrx()); }
        }
        #endregion
        #region Flip
        public static string Flip
        {
            get { return GetString(ad.ajm.dvu()); }
        }
        #endregion
        #region FlowFiles
        public static string FlowFiles
        {
            get { return GetString(ad.ajm.mry()); }
        }
        #endregion
        #region FontTracer
        /// <summary>
        /// FontTracer calls moj, as CurvedText does. The two names cannot show different text while
        /// both getters make this call.
        /// </summary>
        public static string FontTracer
        {
            get { return GetString(ad.ajm.moj()); }
        }
        #endregion
        #region Foreground
        public static string Foreground
        {
            get { return GetString(ad.ajm.mrz()); }
        }
        #endregion
        #region Format
        /// <summary>
        /// Inside LTF, Format in an expression is this property. string.Format stays reachable
        /// through the string keyword, but an unqualified Format(...) call here would not compile.
        /// </summary>
        public static string Format
        {
            get { return GetString(ad.ajm.kyr()); }
        }
        #endregion
        #region Forward
        public static string Forward
        {
            get { return GetString(ad.ajm.msa()); }
        }
        #endregion
        #region Found
        public static string Found
        {
            get { return GetString(ad.ajm.msb()); }
        }
        #endregion
        #region FourPoints
        public static string FourPoints
        {
            get { return GetString(ad.ajm.msc()); }
        }
        #endregion
        #region Freeform
        public static string Freeform
        {
            get { return GetString(ad.ajm.msd()); }
        }
        #endregion
        #region From_hole
        public static string From_hole
        {
            get { return GetString(ad.ajm.mse()); }
        }
        #endregion
        #region From2Points
        public static string From2Points
        {
            get { return GetString(ad.ajm.msf()); }
        }
        #endregion
        #region From2PointsAndRadius
        public static string From2PointsAndRadius
        {
            get { return GetString(ad.ajm.msh()); }
        }
        #endregion
        #region From3Points
        public static string From3Points
        {
            get { return GetString(ad.ajm.msi()); }
        }
        #endregion
        #region FromCenterAnd1Point
        public static string FromCenterAnd1Point
        {
            get { return GetString(ad.ajm.msj()); }
        }
        #endregion
        #region FromContour
        public static string FromContour
        {
            get { return GetString(ad.ajm.msk()); }
        }
        #endregion
        #region Glide
        public static string Glide
        {
            get { return GetString(ad.ajm.msl()); }
        }
        #endregion
        #region GrainType180Degrees
        public static string GrainType180Degrees
        {
            get { return GetString(ad.ajm.msm()); }
        }
        #endregion
        #region GrainTypeFreeRotation
        public static string GrainTypeFreeRotation
        {
            get { return GetString(ad.ajm.msn()); }
        }
        #endregion
        #region GrainTypeNoRotation
        public static string GrainTypeNoRotation
        {
            get { return GetString(ad.ajm.mso()); }
        }
        #endregion
        #region Green
        public static string Green
        {
            get { return GetString(ad.ajm.msp()); }
        }
        #endregion
        #region Grid
        /// <summary>
        /// Grid (jvq), GridSettings (msq) and GridVisible (noq) are three separate lookups.
        /// </summary>
        public static string Grid
        {
            get { return GetString(ad.ajm.jvq()); }
        }
        #endregion
        #region GridSettings
        public static string GridSettings
        {
            get { return GetString(ad.ajm.msq()); }
        }
        #endregion
        #region Grip
        public static string Grip
        {
            get { return GetString(ad.ajm.msr()); }
        }
        #endregion
        #region Group
        public static string Group
        {
            get { return GetString(ad.ajm.mss()); }
        }
        #endregion
        #region GroutSize
        public static string GroutSize
        {
            get { return GetString(ad.ajm.mst()); }
        }
        #endregion
        #region HandlingCost
        public static string HandlingCost
        {
            get { return GetString(ad.ajm.msu()); }
        }
        #endregion
        #region HandlingTime
        public static string HandlingTime
        {
            get { return GetString(ad.ajm.msv()); }
        }
        #endregion
        #region Hatch
        public static string Hatch
        {
            get { return GetString(ad.ajm.msx()); }
        }
        #endregion
        #region HatchToggle
        public static string HatchToggle
        {
            get { return GetString(ad.ajm.msy()); }
        }
        #endregion
        #region Height
        /// <summary>
        /// Height (fex), HeightInPixels (msz), HeightMap (mta) and SpecifyHeight (nhc) each call
        /// their own method.
        /// </summary>
        public static string Height
        {
            get { return GetString(ad.ajm.fex()); }
        }
        #endregion
        #region HeightInPixels
        public static string HeightInPixels
        {
            get { return GetString(ad.ajm.msz()); }
        }
        #endregion
        #region HeightMap
        public static string HeightMap
        {
            get { return GetString(ad.ajm.mta()); }
        }
        #endregion
        #region Help
        public static string Help
        {
            get { return GetString(ad.ajm.jam()); }
        }
        #endregion
        #region History
        public static string History
        {
            get { return GetString(ad.ajm.mtb()); }
        }
        #endregion
        #region HoldControlToZoomOut
        public static string HoldControlToZoomOut
        {
            get { return GetString(ad.ajm.mtc()); }
        }
        #endregion
        #region Hole
        public static string Hole
        {
            get { return GetString(ad.ajm.jdf()); }
        }
        #endregion
        #region Holes
        public static string Holes
        {
            get { return GetString(ad.ajm.icn()); }
        }
        #endregion
        #region Horizontal
        public static string Horizontal
        {
            get { return GetString(ad.ajm.hcu()); }
        }
        #endregion
        #region HPGLFiles
        public static string HPGLFiles
        {
            get { return GetString(ad.ajm.mtd()); }
        }
        #endregion
        #region Id
        public static string Id
        {
            get { return GetString(ad.ajm.mte()); }
        }
        #endregion
        #region DORROTRATrialMode
        public static string DORROTRATrialMode
        {
            get { return GetString(ad.ajm.mtf()); }
        }
        #endregion
        #region IGESFiles
        public static string IGESFiles
        {
            get { return GetString(ad.ajm.mtg()); }
        }
        #endregion
        #region Image
        /// <summary>
        /// Inside LTF, Image in an expression binds to this property ahead of any imported Image
        /// type, so code added here needs the fully qualified name with global::.
        /// </summary>
        public static string Image
        {
            get { return GetString(ad.ajm.hml()); }
        }
        #endregion
        #region ImageTracer
        public static string ImageTracer
        {
            get { return GetString(ad.ajm.mth()); }
        }
        #endregion
        #region Imperial
        public static string Imperial
        {
            get { return GetString(ad.ajm.mti()); }
        }
        #endregion
        #region Import
        public static string Import
        {
            get { return GetString(ad.ajm.mtj()); }
        }
        #endregion
        #region ImportSheet
        public static string ImportSheet
        {
            get { return GetString(ad.ajm.mtk()); }
        }
        #endregion
        #region Invisible
        public static string Invisible
        {
            get { return GetString(ad.ajm.mtl()); }
        }
        #endregion
        #region IncompatibleFileVersion
        public static string IncompatibleFileVersion
        {
            get { return GetString(ad.ajm.mtm()); }
        }
        #endregion
        #region Info
        public static string Info
        {
            get { return GetString(ad.ajm.gcy()); }
        }
        #endregion
        #region Inkjet
        public static string Inkjet
        {
            get { return GetString(ad.ajm.mtn()); }
        }
        #endregion
        #region Inlay
        public static string Inlay
        {
            get { return GetString(ad.ajm.idp()); }
        }
        #endregion
        #region Inscribed
        public static string Inscribed
        {
            get { return GetString(ad.ajm.mto()); }
        }
        #endregion
        #region InsertBlock
        public static string InsertBlock
        {
            get { return GetString(ad.ajm.mtp()); }
        }
        #endregion
        #region InsertFilename
        public static string InsertFilename
        {
            get { return GetString(ad.ajm.mtq()); }
        }
        #endregion
        #region Internal
        public static string Internal
        {
            get { return GetString(ad.ajm.mtr()); }
        }
        #endregion
        #region Intersect
        /// <summary>
        /// Intersect (mts), Intersection (mtt) and SelfIntersection (nel) are separate lookups.
        /// </summary>
        public static string Intersect
        {
            get { return GetString(ad.ajm.mts()); }
        }
        #endregion
        #region Intersection
        public static string Intersection
        {
            get { return GetString(ad.ajm.mtt()); }
        }
        #endregion
        #region InvalidFile
        public static string InvalidFile
        {
            get { return GetString(ad.ajm.jfa()); }
        }
        #endregion
        #region InvalidPageSetup 
        public static string InvalidPageSetup
        {
            get { return GetString(ad.ajm.mtu()); }
        }
        #endregion
        #region InvalidPlotter
        public static string InvalidPlotter
        {
            get { return GetString(ad.ajm.mtv()); }
        }
        #endregion
        #region InvalidSelection
        public static string InvalidSelection
        {
            get { return GetString(ad.ajm.mtw()); }
        }
        #endregion
        #region InvalidValue
        public static string InvalidValue
        {
            get { return GetString(ad.ajm.mty()); }
        }
        #endregion
        #region Inventory
        public static string Inventory
        {
            get { return GetString(ad.ajm.mtz()); }
        }
        #endregion
        #region Join
        /// <summary>
        /// Shares its key with JoinParts.
        /// </summary>
        public static string Join
        {
            get { return GetString(ad.ajm.mua()); }
        }
        #endregion
        #region JoinParts
        /// <summary>
        /// Alias of Join; both properties pass the same key.
        /// </summary>
        public static string JoinParts
        {
            get { return GetString(ad.ajm.mua()); }
        }
        #endregion
        #region KeepOriginal
        public static string KeepOriginal
        {
            get { return GetString(ad.ajm.mub()); }
        }
        #endregion
        #region KeySpace
        public static string KeySpace
        {
            get { return GetString(ad.ajm.muc()); }
        }
        #endregion
        #region Label
        public static string Label
        {
            get { return GetString(ad.ajm.mud()); }
        }
        #endregion
        #region LantekFiles
        public static string LantekFiles
        {
            get { return GetString(ad.ajm.mue()); }
        }
        #endregion
        #region Large
        public static string Large
        {
            get { return GetString(ad.ajm.muf()); }
        }
        #endregion
        #region Last
        public static string Last
        {
            get { return GetString(ad.ajm.mug()); }
        }
        #endregion
        #region LastObject
        public static string LastObject
        {
            get { return GetString(ad.ajm.muh()); }
        }
        #endregion
        #region Layer
        /// <summary>
        /// Layer (kxo), LayerSelector (mui) and LayersRemoved (muj) each make their own call.
        /// </summary>
        public static string Layer
        {
            get { return GetString(ad.ajm.kxo()); }
        }
        #endregion
        #region LayerSelector
        public static string LayerSelector
        {
            get { return GetString(ad.ajm.mui()); }
        }
        #endregion
        #region LayersRemoved
        public static string LayersRemoved
        {
            get { return GetString(ad.ajm.muj()); }
        }
        #endregion
        #region Lead
        /// <summary>
        /// Lead (fjz), PolyLead (nni) and BlindLead (mkr) are translated. LeadInAndLeadOut,
        /// LeadInLength and LeadOutLength further down are literals.
        /// </summary>
        public static string Lead
        {
            get { return GetString(ad.ajm.fjz()); }
        }
        #endregion
        #region Leader
        public static string Leader
        {
            get { return GetString(ad.ajm.muk()); }
        }
        #endregion
        #region Left
        public static string Left
        {
            get { return GetString(ad.ajm.fey()); }
        }
        #endregion
        #region LeftOnOuter
        public static string LeftOnOuter
        {
            get { return GetString(ad.ajm.mul()); }
        }
        #endregion
        #region LeftToRight
        public static string LeftToRight
        {
            get { return GetString(ad.ajm.mum()); }
        }
        #endregion
        #region Length
        /// <summary>
        /// Length (idv), LengthInUnit (muo), CuttingLength (moy), MarkingLength (mvf), RapidLength
        /// (nav) and TotalLength (nkx) are six separate lookups.
        /// </summary>
        public static string Length
        {
            get { return GetString(ad.ajm.idv()); }
        }
        #endregion
        #region Lengthen
        public static string Lengthen
        {
            get { return GetString(ad.ajm.mun()); }
        }
        #endregion
        #region LengthInUnit
        public static string LengthInUnit
        {
            get { return GetString(ad.ajm.muo()); }
        }
        #endregion
        #region License
        public static string License
        {
            get { return GetString(ad.ajm.mup()); }
        }
        #endregion
        #region LimitExceeded
        public static string LimitExceeded
        {
            get { return GetString(ad.ajm.muq()); }
        }
        #endregion
        #region Limits
        public static string Limits
        {
            get { return GetString(ad.ajm.fic()); }
        }
        #endregion
        #region Line
        /// <summary>
        /// Line (mur), LineTo (muw), Linear (mus) and LinearDimension (muu) are separate lookups.
        /// SelectLine further down is a literal.
        /// </summary>
        public static string Line
        {
            get { return GetString(ad.ajm.mur()); }
        }
        #endregion
        #region Linear
        public static string Linear
        {
            get { return GetString(ad.ajm.mus()); }
        }
        #endregion
        #region LinearDimension
        public static string LinearDimension
        {
            get { return GetString(ad.ajm.muu()); }
        }
        #endregion
        #region LinearPiercing
        public static string LinearPiercing
        {
            get { return GetString(ad.ajm.muv()); }
        }
        #endregion
        #region LineTo
        public static string LineTo
        {
            get { return GetString(ad.ajm.muw()); }
        }
        #endregion
        #region Linetype
        /// <summary>
        /// Alias of _LineType; both properties pass the same key.
        /// </summary>
        public static string Linetype
        {
            get { return GetString(ad.ajm.mif()); }
        }
        #endregion
        #region Lineweight
        /// <summary>
        /// Alias of _LineWeight; both properties pass the same key.
        /// </summary>
        public static string Lineweight
        {
            get { return GetString(ad.ajm.mig()); }
        }
        #endregion
        #region LoadApp
        public static string LoadApp
        {
            get { return GetString(ad.ajm.mux()); }
        }
        #endregion
        #region LoadingModules
        public static string LoadingModules
        {
            get { return GetString(ad.ajm.muy()); }
        }
        #endregion
        #region Lock
        /// <summary>
        /// Lock calls muz, while Unlock calls nlk, which UnlockSheet shares. The locking text is
        /// therefore not paired with either unlock name.
        /// </summary>
        public static string Lock
        {
            get { return GetString(ad.ajm.muz()); }
        }
        #endregion
        #region Machinability
        public static string Machinability
        {
            get { return GetString(ad.ajm.mva()); }
        }
        #endregion
        #region Machine
        /// <summary>
        /// Machine (gdh), MachineSetup (mvc), MachineTemplate (mvd), MachineMethod (joo) and
        /// MachineCostHour (mvb) are translated. MachineDefaults further down is a literal.
        /// </summary>
        public static string Machine
        {
            get { return GetString(ad.ajm.gdh()); }
        }
        #endregion
        #region MachineCostHour
        public static string MachineCostHour
        {
            get { return GetString(ad.ajm.mvb()); }
        }
        #endregion
        #region MachineMethod
        public static string MachineMethod
        {
            get { return GetString(ad.ajm.joo()); }
        }
        #endregion
        #region MachineSetup
        public static string MachineSetup
        {
            get { return GetString(ad.ajm.mvc()); }
        }
        #endregion
        #region MachineTemplate
        public static string MachineTemplate
        {
            get { return GetString(ad.ajm.mvd()); }
        }
        #endregion
        #region MacMat
        /// <summary>
        /// MacMat calls ad.ajm.jkm(), the same call Select makes, so MacMat and Select give the
        /// same text at any moment. Changing the text behind that key changes both.
        /// </summary>
        public static string MacMat
        {
            get { return GetString(ad.ajm.jkm()); }
        }
        #endregion
        #region Magenta
        public static string Magenta
        {
            get { return GetString(ad.ajm.mve()); }
        }
        #endregion
        #region Manual
        public static string Manual
        {
            get { return GetString(ad.ajm.lnd()); }
        }
        #endregion
        #region ManualCutOrder
        /// <summary>
        /// Alias of CutOrder; both properties pass the same key.
        /// </summary>
        public static string ManualCutOrder
        {
            get { return GetString(ad.ajm.mot()); }
        }
        #endregion
        #region Marking
        public static string Marking
        {
            get { return GetString(ad.ajm.iiy()); }
        }
        #endregion
        #region MarkingLength
        public static string MarkingLength
        {
            get { return GetString(ad.ajm.mvf()); }
        }
        #endregion
        #region MarkingTime
        public static string MarkingTime
        {
            get { return GetString(ad.ajm.mvg()); }
        }
        #endregion
        #region Material
        /// <summary>
        /// Material (fsb), PickMaterial (mys), MaterialSetup (mvl), MaterialsUsed (mib) and
        /// MaterialMismatch (mvk) each use a separate call.
        /// </summary>
        public static string Material
        {
            get { return GetString(ad.ajm.fsb()); }
        }
        #endregion
        #region MaterialCost
        public static string MaterialCost
        {
            get { return GetString(ad.ajm.mvh()); }
        }
        #endregion
        #region MaterialCostArea
        public static string MaterialCostArea
        {
            get { return GetString(ad.ajm.mvi()); }
        }
        #endregion
        #region MaterialCostWeight
        public static string MaterialCostWeight
        {
            get { return GetString(ad.ajm.mvj()); }
        }
        #endregion
        #region MaterialMismatch
        public static string MaterialMismatch
        {
            get { return GetString(ad.ajm.mvk()); }
        }
        #endregion
        #region MaterialSetup
        public static string MaterialSetup
        {
            get { return GetString(ad.ajm.mvl()); }
        }
        #endregion
        #region Max
        public static string Max
        {
            get { return GetString(ad.ajm.mvm()); }
        }
        #endregion
        #region Measure
        public static string Measure
        {
            get { return GetString(ad.ajm.mvn()); }
        }
        #endregion
        #region Medium
        public static string Medium
        {
            get { return GetString(ad.ajm.dsg()); }
        }
        #endregion
        #region Metric
        /// <summary>
        /// Metric (mvo) and Imperial (mti) are looked up separately, so the two unit-system names
        /// are translated on their own.
        /// </summary>
        public static string Metric
        {
            get { return GetString(ad.ajm.mvo()); }
        }
        #endregion
        #region ModifySketchPlane
        public static string ModifySketchPlane
        {
            get { return GetString(ad.ajm.mvp()); }
        }
        #endregion
        #region UnitlessDrawingContains
        public static string UnitlessDrawingContains
        {
            get { return GetString(ad.ajm.mvq()); }
        }
        #endregion
        #region Micro_joints
        /// <summary>
        /// Shares its key with MicroJoints.
        /// </summary>
        public static string Micro_joints
        {
            get { return GetString(ad.ajm.mvr()); }
        }
        #endregion
        #region MicroJoints
        /// <summary>
        /// Alias of Micro_joints; both properties pass the same key.
        /// </summary>
        public static string MicroJoints
        {
            get { return GetString(ad.ajm.mvr()); }
        }
        #endregion
        #region Midpoint
        public static string Midpoint
        {
            get { return GetString(ad.ajm.mvs()); }
        }
        #endregion
        #region Migrate
        public static string Migrate
        {
            get { return GetString(ad.ajm.mvt()); }
        }
        #endregion
        #region Min
        public static string Min
        {
            get { return GetString(ad.ajm.mvu()); }
        }
        #endregion
        #region Mirror
        public static string Mirror
        {
            get { return GetString(ad.ajm.dzq()); }
        }
        #endregion
        #region Misc
        public static string Misc
        {
            get { return GetString(ad.ajm.mvv()); }
        }
        #endregion
        #region MissingLicenseFor
        public static string MissingLicenseFor
        {
            get { return GetString(ad.ajm.mvw()); }
        }
        #endregion
        #region MixingTube
        public static string MixingTube
        {
            get { return GetString(ad.ajm.mvx()); }
        }
        #endregion
        #region Model
        /// <summary>
        /// Model (mvy), Modelspace (mvz) and ModelVisible (nom) are three separate lookups.
        /// </summary>
        public static string Model
        {
            get { return GetString(ad.ajm.mvy()); }
        }
        #endregion
        #region Modelspace
        public static string Modelspace
        {
            get { return GetString(ad.ajm.mvz()); }
        }
        #endregion
        #region Modify
        public static string Modify
        {
            get { return GetString(ad.ajm.mwa()); }
        }
        #endregion
        #region Move
        /// <summary>
        /// Move (mwb), MoveTo (mwc), QuickMove (nar) and SuperMove (njh) each call their own
        /// method.
        /// </summary>
        public static string Move
        {
            get { return GetString(ad.ajm.mwb()); }
        }
        #endregion
        #region MoveTo
        public static string MoveTo
        {
            get { return GetString(ad.ajm.mwc()); }
        }
        #endregion
        #region MultiCopy
        public static string MultiCopy
        {
            get { return GetString(ad.ajm.mwd()); }
        }
        #endregion
        #region MultiLoops
        public static string MultiLoops
        {
            get { return GetString(ad.ajm.mwe()); }
        }
        #endregion
        #region MultiTools
        public static string MultiTools
        {
            get { return GetString(ad.ajm.mwf()); }
        }
        #endregion
        #region MultipleSolids
        public static string MultipleSolids
        {
            get { return GetString(ad.ajm.mwg()); }
        }
        #endregion
        #region N_gon
        /// <summary>
        /// Shares its key with NGon.
        /// </summary>
        public static string N_gon
        {
            get { return GetString(ad.ajm.mwi()); }
        }
        #endregion
        #region Name
        public static string Name
        {
            get { return GetString(ad.ajm.eju()); }
        }
        #endregion
        #region NameAlreadyExists
        public static string NameAlreadyExists
        {
            get { return GetString(ad.ajm.mwj()); }
        }
        #endregion
        #region NC_reader
        /// <summary>
        /// Shares its key with NCReader.
        /// </summary>
        public static string NC_reader
        {
            get { return GetString(ad.ajm.mwk()); }
        }
        #endregion
        #region NCReader
        /// <summary>
        /// Alias of NC_reader; both properties pass the same key.
        /// </summary>
        public static string NCReader
        {
            get { return GetString(ad.ajm.mwk()); }
        }
        #endregion
        #region Nearest
        public static string Nearest
        {
            get { return GetString(ad.ajm.mwl()); }
        }
        #endregion
        #region NEST
        public static string NEST
        {
            get { return GetString(ad.ajm.jxz()); }
        }
        #endregion
        #region NestReport
        /// <summary>
        /// NestReport (mwm), JOBReport (mhu), SheetReport (gko) and Report (gkl) are translated.
        /// REPORT_REPORT further down is a literal.
        /// </summary>
        public static string NestReport
        {
            get { return GetString(ad.ajm.mwm()); }
        }
        #endregion
        #region NetArea
        public static string NetArea
        {
            get { return GetString(ad.ajm.mwn()); }
        }
        #endregion
        #region New
        public static string New
        {
            get { return GetString(ad.ajm.jan()); }
        }
        #endregion
        #region NewProfile
        public static string NewProfile
        {
            get { return GetString(ad.ajm.mwo()); }
        }
        #endregion
        #region Next
        /// <summary>
        /// Next (egr), NextVersion (ken) and Previous (ego) are separate lookups.
        /// </summary>
        public static string Next
        {
            get { return GetString(ad.ajm.egr()); }
        }
        #endregion
        #region NextVersion
        public static string NextVersion
        {
            get { return GetString(ad.ajm.ken()); }
        }
        #endregion
        #region NGon
        /// <summary>
        /// Alias of N_gon; both properties pass the same key.
        /// </summary>
        public static string NGon
        {
            get { return GetString(ad.ajm.mwi()); }
        }
        #endregion
        #region No
        /// <summary>
        /// No calls dsk and Yes calls dsj. Each answer is translated on its own, so a table missing
        /// one does not affect the other.
        /// </summary>
        public static string No
        {
            get { return GetString(ad.ajm.dsk()); }
        }
        #endregion
        #region NoCompensation
        public static string NoCompensation
        {
            get { return GetString(ad.ajm.mwp()); }
        }
        #endregion
        #region NoCurrentDrawing
        public static string NoCurrentDrawing
        {
            get { return GetString(ad.ajm.mwq()); }
        }
        #endregion
        #region NoErrorsFound
        public static string NoErrorsFound
        {
            get { return GetString(ad.ajm.mwr()); }
        }
        #endregion
        #region NoFilter
        public static string NoFilter
        {
            get { return GetString(ad.ajm.mws()); }
        }
        #endregion
        #region Noname
        public static string Noname
        {
            get { return GetString(ad.ajm.eew()); }
        }
        #endregion
        #region None
        /// <summary>
        /// None calls fmo and Noname calls eew. NONE further down is a different member, because C#
        /// names are case-sensitive, and it returns a literal instead of a translation.
        /// </summary>
        public static string None
        {
            get { return GetString(ad.ajm.fmo()); }
        }
        #endregion
        #region NonUniform
        public static string NonUniform
        {
            get { return GetString(ad.ajm.mwt()); }
        }
        #endregion
        #region NoPreview
        public static string NoPreview
        {
            get { return GetString(ad.ajm.mwu()); }
        }
        #endregion
        #region Normal
        /// <summary>
        /// Normal (jqd), Normals (mwv), NormalToSurface (nlq) and PlaneNormal (mzf) are four
        /// separate lookups.
        /// </summary>
        public static string Normal
        {
            get { return GetString(ad.ajm.jqd()); }
        }
        #endregion
        #region Normals
        public static string Normals
        {
            get { return GetString(ad.ajm.mwv()); }
        }
        #endregion
        #region NoSketchPlaneDefined
        public static string NoSketchPlaneDefined
        {
            get { return GetString(ad.ajm.mww()); }
        }
        #endregion
        #region NotAllowed
        public static string NotAllowed
        {
            get { return GetString(ad.ajm.mwx()); }
        }
        #endregion
        #region NotClosed
        public static string NotClosed
        {
            get { return GetString(ad.ajm.mwy()); }
        }
        #endregion
        #region Note
        public static string Note
        {
            get { return GetString(ad.ajm.mwz()); }
        }
        #endregion
        #region NotFound
        public static string NotFound
        {
            get { return GetString(ad.ajm.mxa()); }
        }
        #endregion
        #region NothingToRedo
        public static string NothingToRedo
        {
            get { return GetString(ad.ajm.mxb()); }
        }
        #endregion
        #region NothingToUndo
        public static string NothingToUndo
        {
            get { return GetString(ad.ajm.mxc()); }
        }
        #endregion
        #region NotPossible
        public static string NotPossible
        {
            get { return GetString(ad.ajm.mxd()); }
        }
        #endregion
        #region Nozzle
        public static string Nozzle
        {
            get { return GetString(ad.ajm.mxe()); }
        }
        #endregion
        #region NozzleDiameter
        public static string NozzleDiameter
        {
            get { return GetString(ad.ajm.mxf()); }
        }
        #endregion
        #region NumberOfObjectsSelected
        /// <summary>
        /// NumberOfObjectsSelected (mxg) and NumberOfObjects (mxh) are separate; one is not the
        /// other with a suffix added.
        /// </summary>
        public static string NumberOfObjectsSelected
        {
            get { return GetString(ad.ajm.mxg()); }
        }
        #endregion
        #region NumberOfObjects
        public static string NumberOfObjects
        {
            get { return GetString(ad.ajm.mxh()); }
        }
        #endregion
        #region Tracking
        public static string Tracking
        {
            get { return GetString(ad.ajm.mxi()); }
        }
        #endregion
        #region ObjectProperties
        public static string ObjectProperties
        {
            get { return GetString(ad.ajm.mxj()); }
        }
        #endregion
        #region ObjectReplace
        public static string ObjectReplace
        {
            get { return GetString(ad.ajm.mxk()); }
        }
        #endregion
        #region ObjectsAffected
        public static string ObjectsAffected
        {
            get { return GetString(ad.ajm.mxl()); }
        }
        #endregion
        #region ObjectsCouldNotBeDeleted
        public static string ObjectsCouldNotBeDeleted
        {
            get { return GetString(ad.ajm.mxm()); }
        }
        #endregion
        #region ObjectsCouldNotBeExploded
        public static string ObjectsCouldNotBeExploded
        {
            get { return GetString(ad.ajm.mxn()); }
        }
        #endregion
        #region ObjectsCouldNotBeRemoved
        public static string ObjectsCouldNotBeRemoved
        {
            get { return GetString(ad.ajm.mxo()); }
        }
        #endregion
        #region ObjectsCreated
        public static string ObjectsCreated
        {
            get { return GetString(ad.ajm.mxp()); }
        }
        #endregion
        #region Obround
        public static string Obround
        {
            get { return GetString(ad.ajm.mxq()); }
        }
        #endregion
        #region Obstacles
        public static string Obstacles
        {
            get { return GetString(ad.ajm.mxr()); }
        }
        #endregion
        #region Offset
        /// <summary>
        /// Offset (jco), MultiOffset (mxs), OffsetToggle (mxt) and OffsetPart (njc) each make their
        /// own call.
        /// </summary>
        public static string Offset
        {
            get { return GetString(ad.ajm.jco()); }
        }
        #endregion
        #region MultiOffset
        public static string MultiOffset
        {
            get { return GetString(ad.ajm.mxs()); }
        }
        #endregion
        #region OffsetToggle
        public static string OffsetToggle
        {
            get { return GetString(ad.ajm.mxt()); }
        }
        #endregion
        #region OK
        public static string OK
        {
            get { return GetString(ad.ajm.duw()); }
        }
        #endregion
        #region Once
        public static string Once
        {
            get { return GetString(ad.ajm.mxu()); }
        }
        #endregion
        #region Zone
        public static string Zone
        {
            get { return GetString(ad.ajm.mxv()); }
        }
        #endregion
        #region EveryPiercing
        public static string EveryPiercing
        {
            get { return GetString(ad.ajm.mxw()); }
        }
        #endregion
        #region OnContour
        public static string OnContour
        {
            get { return GetString(ad.ajm.mxx()); }
        }
        #endregion
        #region OneSolid
        public static string OneSolid
        {
            get { return GetString(ad.ajm.mxy()); }
        }
        #endregion
        #region Open
        /// <summary>
        /// Open (jao), OpenSheet (mxz) and OpenSheetAdd (mya) are three separate lookups.
        /// </summary>
        public static string Open
        {
            get { return GetString(ad.ajm.jao()); }
        }
        #endregion
        #region OpenSheet
        public static string OpenSheet
        {
            get { return GetString(ad.ajm.mxz()); }
        }
        #endregion
        #region OpenSheetAdd
        public static string OpenSheetAdd
        {
            get { return GetString(ad.ajm.mya()); }
        }
        #endregion
        #region Operations
        public static string Operations
        {
            get { return GetString(ad.ajm.jml()); }
        }
        #endregion
        #region Order
        public static string Order
        {
            get { return GetString(ad.ajm.myb()); }
        }
        #endregion
        #region Organizer
        public static string Organizer
        {
            get { return GetString(ad.ajm.gtx()); }
        }
        #endregion
        #region Orifice
        public static string Orifice
        {
            get { return GetString(ad.ajm.hwt()); }
        }
        #endregion
        #region OrificeDiameter
        public static string OrificeDiameter
        {
            get { return GetString(ad.ajm.myc()); }
        }
        #endregion
        #region Origin
        public static string Origin
        {
            get { return GetString(ad.ajm.dzf()); }
        }
        #endregion
        #region Other
        public static string Other
        {
            get { return GetString(ad.ajm.myd()); }
        }
        #endregion
        #region Outer
        public static string Outer
        {
            get { return GetString(ad.ajm.mye()); }
        }
        #endregion
        #region OvercutUnit
        public static string OvercutUnit
        {
            get { return GetString(ad.ajm.hzt()); }
        }
        #endregion
        #region Pan
        public static string Pan
        {
            get { return GetString(ad.ajm.fhn()); }
        }
        #endregion
        #region Parametric
        public static string Parametric
        {
            get { return GetString(ad.ajm.myf()); }
        }
        #endregion
        #region ParametricShapes
        public static string ParametricShapes
        {
            get { return GetString(ad.ajm.myg()); }
        }
        #endregion
        #region Part
        /// <summary>
        /// Part (myh), Parts (duz) and PartText (myk) are separate. The plural comes from its own
        /// key, not from Part.
        /// </summary>
        public static string Part
        {
            get { return GetString(ad.ajm.myh()); }
        }
        #endregion
        #region PartArea
        public static string PartArea
        {
            get { return GetString(ad.ajm.gdj()); }
        }
        #endregion
        #region PartWeight
        public static string PartWeight
        {
            get { return GetString(ad.ajm.gdk()); }
        }
        #endregion
        #region PartBrowser
        /// <summary>
        /// Alias of Browser; both properties pass the same key.
        /// </summary>
        public static string PartBrowser
        {
            get { return GetString(ad.ajm.mll()); }
        }
        #endregion
        #region PartDistance
        public static string PartDistance
        {
            get { return GetString(ad.ajm.myi()); }
        }
        #endregion
        #region PartProperties
        /// <summary>
        /// Shares its key with Properties.
        /// </summary>
        public static string PartProperties
        {
            get { return GetString(ad.ajm.kxy()); }
        }
        #endregion
        #region Parts
        public static string Parts
        {
            get { return GetString(ad.ajm.duz()); }
        }
        #endregion
        #region PartsTooClose
        public static string PartsTooClose
        {
            get { return GetString(ad.ajm.myj()); }
        }
        #endregion
        #region PartText
        public static string PartText
        {
            get { return GetString(ad.ajm.myk()); }
        }
        #endregion
        #region Dragging
        public static string Dragging
        {
            get { return GetString(ad.ajm.myl()); }
        }
        #endregion
        #region Stamping
        public static string Stamping
        {
            get { return GetString(ad.ajm.mym()); }
        }
        #endregion
        #region Partwise
        public static string Partwise
        {
            get { return GetString(ad.ajm.myn()); }
        }
        #endregion
        #region Password
        public static string Password
        {
            get { return GetString(ad.ajm.gyk()); }
        }
        #endregion
        #region Paste
        public static string Paste
        {
            get { return GetString(ad.ajm.ewt()); }
        }
        #endregion
        #region Pause
        public static string Pause
        {
            get { return GetString(ad.ajm.myo()); }
        }
        #endregion
        #region Perpendicular
        public static string Perpendicular
        {
            get { return GetString(ad.ajm.myp()); }
        }
        #endregion
        #region PickCutOrder
        public static string PickCutOrder
        {
            get { return GetString(ad.ajm.myq()); }
        }
        #endregion
        #region PickGeometry
        public static string PickGeometry
        {
            get { return GetString(ad.ajm.myr()); }
        }
        #endregion
        #region PickMaterial
        public static string PickMaterial
        {
            get { return GetString(ad.ajm.mys()); }
        }
        #endregion
        #region PickNestArea
        public static string PickNestArea
        {
            get { return GetString(ad.ajm.myt()); }
        }
        #endregion
        #region PickObject
        public static string PickObject
        {
            get { return GetString(ad.ajm.myu()); }
        }
        #endregion
        #region PickPoints
        public static string PickPoints
        {
            get { return GetString(ad.ajm.myv()); }
        }
        #endregion
        #region PickRapid
        public static string PickRapid
        {
            get { return GetString(ad.ajm.myw()); }
        }
        #endregion
        #region PierceOff
        public static string PierceOff
        {
            get { return GetString(ad.ajm.myx()); }
        }
        #endregion
        #region PierceOn
        public static string PierceOn
        {
            get { return GetString(ad.ajm.myy()); }
        }
        #endregion
        #region Piercing
        /// <summary>
        /// Piercing (fjb), PiercingPosition (myz), PiercingTime (mza), LinearPiercing (muv),
        /// CircularPiercingTurns (mmq) and EveryPiercing (mxw) are translated. PiercingType,
        /// TiltedPiercing and SetVerticalPiercing further down are literals.
        /// </summary>
        public static string Piercing
        {
            get { return GetString(ad.ajm.fjb()); }
        }
        #endregion
        #region PiercingPosition
        public static string PiercingPosition
        {
            get { return GetString(ad.ajm.myz()); }
        }
        #endregion
        #region PiercingTime
        public static string PiercingTime
        {
            get { return GetString(ad.ajm.mza()); }
        }
        #endregion
        #region PlaceCursor
        public static string PlaceCursor
        {
            get { return GetString(ad.ajm.mzb()); }
        }
        #endregion
        #region PlaceObject
        public static string PlaceObject
        {
            get { return GetString(ad.ajm.mzc()); }
        }
        #endregion
        #region Plane
        /// <summary>
        /// Plane (lqf), SketchPlane (nfq) and SelectPlane (ndk) each call a different method.
        /// </summary>
        public static string Plane
        {
            get { return GetString(ad.ajm.lqf()); }
        }
        #endregion
        #region Follow
        public static string Follow
        {
            get { return GetString(ad.ajm.lgx()); }
        }
        #endregion
        #region FixedZ
        public static string FixedZ
        {
            get { return GetString(ad.ajm.mzd()); }
        }
        #endregion
        #region ToolPosition
        public static string ToolPosition
        {
            get { return GetString(ad.ajm.mze()); }
        }
        #endregion
        #region PlaneNormal
        public static string PlaneNormal
        {
            get { return GetString(ad.ajm.mzf()); }
        }
        #endregion
        #region Plot
        public static string Plot
        {
            get { return GetString(ad.ajm.mzg()); }
        }
        #endregion
        #region PlotStyle
        public static string PlotStyle
        {
            get { return GetString(ad.ajm.mzh()); }
        }
        #endregion
        #region Pocketing
        public static string Pocketing
        {
            get { return GetString(ad.ajm.mzi()); }
        }
        #endregion
        #region Point
        /// <summary>
        /// Inside LTF, Point in an expression binds to this property before any imported Point
        /// type, so code added here needs the fully qualified name with global::.
        /// </summary>
        public static string Point
        {
            get { return GetString(ad.ajm.mzj()); }
        }
        #endregion
        #region PointDrill
        public static string PointDrill
        {
            get { return GetString(ad.ajm.mzk()); }
        }
        #endregion
        #region PointFilter
        public static string PointFilter
        {
            get { return GetString(ad.ajm.mzl()); }
        }
        #endregion
        #region PointHasToBeInside
        public static string PointHasToBeInside
        {
            get { return GetString(ad.ajm.mzm()); }
        }
        #endregion
        #region PointStyle
        public static string PointStyle
        {
            get { return GetString(ad.ajm.mzn()); }
        }
        #endregion
        #region PolarArray
        public static string PolarArray
        {
            get { return GetString(ad.ajm.mzo()); }
        }
        #endregion
        #region RectangularArray
        public static string RectangularArray
        {
            get { return GetString(ad.ajm.mzp()); }
        }
        #endregion
        #region PolyJoint
        public static string PolyJoint
        {
            get { return GetString(ad.ajm.mzq()); }
        }
        #endregion
        #region Polyline
        /// <summary>
        /// Polyline (mzr), Polylines (mzu), PolylineEditor (mzs) and SelectPolyline (nds) are
        /// translated. Poly and SelectPoly further down are literals.
        /// </summary>
        public static string Polyline
        {
            get { return GetString(ad.ajm.mzr()); }
        }
        #endregion
        #region PolylineEditor
        public static string PolylineEditor
        {
            get { return GetString(ad.ajm.mzs()); }
        }
        #endregion
        #region PolylineNodesBeforeAfter
        public static string PolylineNodesBeforeAfter
        {
            get { return GetString(ad.ajm.mzt()); }
        }
        #endregion
        #region Polylines
        public static string Polylines
        {
            get { return GetString(ad.ajm.mzu()); }
        }
        #endregion
        #region Popups
        public static string Popups
        {
            get { return GetString(ad.ajm.mzv()); }
        }
        #endregion
        #region PositionDimension
        public static string PositionDimension
        {
            get { return GetString(ad.ajm.mzw()); }
        }
        #endregion
        #region Positions
        public static string Positions
        {
            get { return GetString(ad.ajm.mzx()); }
        }
        #endregion
        #region Postprocessor
        public static string Postprocessor
        {
            get { return GetString(ad.ajm.mzy()); }
        }
        #endregion
        #region PostScriptFiles
        public static string PostScriptFiles
        {
            get { return GetString(ad.ajm.mzz()); }
        }
        #endregion
        #region Preferences
        /// <summary>
        /// Preferences calls naa, while preferences further down differs only by case and returns a
        /// literal. Picking the wrong spelling silently drops the translation.
        /// </summary>
        public static string Preferences
        {
            get { return GetString(ad.ajm.naa()); }
        }
        #endregion
        #region Preparing
        public static string Preparing
        {
            get { return GetString(ad.ajm.nab()); }
        }
        #endregion
        #region PressNToAcceptHighlighted
        public static string PressNToAcceptHighlighted
        {
            get { return GetString(ad.ajm.nac()); }
        }
        #endregion
        #region PressESC
        /// <summary>
        /// PressESC is looked up through nad. PressEnter, OrPressEnter and Press_ENTER_to_accept
        /// further down are literals, so prompts mixing the two kinds follow the language only in
        /// part.
        /// </summary>
        public static string PressESC
        {
            get { return GetString(ad.ajm.nad()); }
        }
        #endregion
        #region PressPOrCTRLClick
        public static string PressPOrCTRLClick
        {
            get { return GetString(ad.ajm.nae()); }
        }
        #endregion
        #region Pressure
        public static string Pressure
        {
            get { return GetString(ad.ajm.dmm()); }
        }
        #endregion
        #region Previous
        public static string Previous
        {
            get { return GetString(ad.ajm.ego()); }
        }
        #endregion
        #region PreviousPlot
        public static string PreviousPlot
        {
            get { return GetString(ad.ajm.naf()); }
        }
        #endregion
        #region PreviousSelection
        public static string PreviousSelection
        {
            get { return GetString(ad.ajm.nag()); }
        }
        #endregion
        #region Print
        public static string Print
        {
            get { return GetString(ad.ajm.egt()); }
        }
        #endregion
        #region Process
        public static string Process
        {
            get { return GetString(ad.ajm.hbx()); }
        }
        #endregion
        #region Profiles
        public static string Profiles
        {
            get { return GetString(ad.ajm.nah()); }
        }
        #endregion
        #region Project
        public static string Project
        {
            get { return GetString(ad.ajm.nai()); }
        }
        #endregion
        #region Projected
        public static string Projected
        {
            get { return GetString(ad.ajm.naj()); }
        }
        #endregion
        #region Projection
        public static string Projection
        {
            get { return GetString(ad.ajm.nak()); }
        }
        #endregion
        #region Prompt
        public static string Prompt
        {
            get { return GetString(ad.ajm.kwt()); }
        }
        #endregion
        #region Properties
        /// <summary>
        /// Alias of PartProperties; both properties pass the same key.
        /// </summary>
        public static string Properties
        {
            get { return GetString(ad.ajm.kxy()); }
        }
        #endregion
        #region Purge
        public static string Purge
        {
            get { return GetString(ad.ajm.nal()); }
        }
        #endregion
        #region Puzzle
        public static string Puzzle
        {
            get { return GetString(ad.ajm.nam()); }
        }
        #endregion
        #region QSelect
        /// <summary>
        /// Shares its key with QuickSelect.
        /// </summary>
        public static string QSelect
        {
            get { return GetString(ad.ajm.nan()); }
        }
        #endregion
        #region Quadrant
        public static string Quadrant
        {
            get { return GetString(ad.ajm.nao()); }
        }
        #endregion
        #region Quality
        /// <summary>
        /// Quality (gbj), AddNewQuality (mis) and EditExistingQuality (mqp) are translated.
        /// OverrideQuality further down is a literal.
        /// </summary>
        public static string Quality
        {
            get { return GetString(ad.ajm.gbj()); }
        }
        #endregion
        #region Quantity
        public static string Quantity
        {
            get { return GetString(ad.ajm.dyi()); }
        }
        #endregion
        #region Quick
        /// <summary>
        /// Quick calls mlp, exactly as Bump does, so the two properties give identical text; they
        /// are tied by the call, not by name.
        /// </summary>
        public static string Quick
        {
            get { return GetString(ad.ajm.mlp()); }
        }
        #endregion
        #region QuickBevel
        public static string QuickBevel
        {
            get { return GetString(ad.ajm.nap()); }
        }
        #endregion
        #region QuickFilter
        public static string QuickFilter
        {
            get { return GetString(ad.ajm.naq()); }
        }
        #endregion
        #region QuickMove
        public static string QuickMove
        {
            get { return GetString(ad.ajm.nar()); }
        }
        #endregion
        #region QuickSelect
        /// <summary>
        /// Alias of QSelect; both properties pass the same key.
        /// </summary>
        public static string QuickSelect
        {
            get { return GetString(ad.ajm.nan()); }
        }
        #endregion
        #region Radius
        /// <summary>
        /// Radius (fyz), RadiusDimension (nas), SpecifyRadius (nhp) and SpecifyMaxRadius (nhi) each
        /// use a separate call.
        /// </summary>
        public static string Radius
        {
            get { return GetString(ad.ajm.fyz()); }
        }
        #endregion
        #region RadiusDimension
        public static string RadiusDimension
        {
            get { return GetString(ad.ajm.nas()); }
        }
        #endregion
        #region Rapid
        /// <summary>
        /// Rapid (nat), Rapids (nau), RapidTime (naw) and RapidsVisible (nop) are separate lookups.
        /// </summary>
        public static string Rapid
        {
            get { return GetString(ad.ajm.nat()); }
        }
        #endregion
        #region Rapids
        public static string Rapids
        {
            get { return GetString(ad.ajm.nau()); }
        }
        #endregion
        #region RapidLength
        public static string RapidLength
        {
            get { return GetString(ad.ajm.nav()); }
        }
        #endregion
        #region RapidTime
        public static string RapidTime
        {
            get { return GetString(ad.ajm.naw()); }
        }
        #endregion
        #region RecentFiles
        public static string RecentFiles
        {
            get { return GetString(ad.ajm.nax()); }
        }
        #endregion
        #region Recover
        public static string Recover
        {
            get { return GetString(ad.ajm.nay()); }
        }
        #endregion
        #region Rectangle
        /// <summary>
        /// Inside LTF, Rectangle in an expression binds to this property before any imported
        /// Rectangle type, so code written here must qualify that type fully with global::.
        /// </summary>
        public static string Rectangle
        {
            get { return GetString(ad.ajm.naz()); }
        }
        #endregion
        #region RectangleMulti
        public static string RectangleMulti
        {
            get { return GetString(ad.ajm.nba()); }
        }
        #endregion
        #region RectangleXYC
        public static string RectangleXYC
        {
            get { return GetString(ad.ajm.nbb()); }
        }
        #endregion
        #region Red
        public static string Red
        {
            get { return GetString(ad.ajm.nbc()); }
        }
        #endregion
        #region Redo
        /// <summary>
        /// Redo (ewx) and redone (nbd) use different keys, as do Undo (eww) and undone (nlg). The
        /// verb and its past form are translated separately rather than derived from each other.
        /// </summary>
        public static string Redo
        {
            get { return GetString(ad.ajm.ewx()); }
        }
        #endregion
        #region redone
        public static string redone
        {
            get { return GetString(ad.ajm.nbd()); }
        }
        #endregion
        #region Reference
        public static string Reference
        {
            get { return GetString(ad.ajm.gcz()); }
        }
        #endregion
        #region ReferenceByX
        public static string ReferenceByX
        {
            get { return GetString(ad.ajm.nbe()); }
        }
        #endregion
        #region ReferenceByY
        public static string ReferenceByY
        {
            get { return GetString(ad.ajm.nbf()); }
        }
        #endregion
        #region Regenerate
        public static string Regenerate
        {
            get { return GetString(ad.ajm.nbg()); }
        }
        #endregion
        #region Register
        /// <summary>
        /// Register calls nbh and RegisterSheet calls nnf; they are not aliases.
        /// </summary>
        public static string Register
        {
            get { return GetString(ad.ajm.nbh()); }
        }
        #endregion
        #region Relative
        public static string Relative
        {
            get { return GetString(ad.ajm.nbi()); }
        }
        #endregion
        #region Remaining
        public static string Remaining
        {
            get { return GetString(ad.ajm.nbj()); }
        }
        #endregion
        #region RemoveCutting
        /// <summary>
        /// Alias of Erase; both properties pass the same key.
        /// </summary>
        public static string RemoveCutting
        {
            get { return GetString(ad.ajm.lfx()); }
        }
        #endregion
        #region RemoveFromList
        public static string RemoveFromList
        {
            get { return GetString(ad.ajm.nbk()); }
        }
        #endregion
        #region Rename
        public static string Rename
        {
            get { return GetString(ad.ajm.nbl()); }
        }
        #endregion
        #region Repeat
        public static string Repeat
        {
            get { return GetString(ad.ajm.nbm()); }
        }
        #endregion
        #region Replace
        /// <summary>
        /// Replace (jas) and ObjectReplace (mxk) are separate lookups.
        /// </summary>
        public static string Replace
        {
            get { return GetString(ad.ajm.jas()); }
        }
        #endregion
        #region Report
        public static string Report
        {
            get { return GetString(ad.ajm.gkl()); }
        }
        #endregion
        #region RescaleImage
        public static string RescaleImage
        {
            get { return GetString(ad.ajm.nbn()); }
        }
        #endregion
        #region Reset
        public static string Reset
        {
            get { return GetString(ad.ajm.nbo()); }
        }
        #endregion
        #region Right
        public static string Right
        {
            get { return GetString(ad.ajm.fkn()); }
        }
        #endregion
        #region RightOnOuter
        public static string RightOnOuter
        {
            get { return GetString(ad.ajm.nbp()); }
        }
        #endregion
        #region RotationStep
        public static string RotationStep
        {
            get { return GetString(ad.ajm.nbq()); }
        }
        #endregion
        #region Rotate
        /// <summary>
        /// Rotate (fho), Rotation (fxb), RotateSmooth (nbs) and RotationStep (nbq) each make their
        /// own call.
        /// </summary>
        public static string Rotate
        {
            get { return GetString(ad.ajm.fho()); }
        }
        #endregion
        #region RotatedDimension
        public static string RotatedDimension
        {
            get { return GetString(ad.ajm.nbr()); }
        }
        #endregion
        #region RotateSmooth
        public static string RotateSmooth
        {
            get { return GetString(ad.ajm.nbs()); }
        }
        #endregion
        #region Rotation
        public static string Rotation
        {
            get { return GetString(ad.ajm.fxb()); }
        }
        #endregion
        #region Rough
        public static string Rough
        {
            get { return GetString(ad.ajm.nbt()); }
        }
        #endregion
        #region Run
        public static string Run
        {
            get { return GetString(ad.ajm.jay()); }
        }
        #endregion
        #region Ruled
        public static string Ruled
        {
            get { return GetString(ad.ajm.gpe()); }
        }
        #endregion
        #region SmoothConnect
        public static string SmoothConnect
        {
            get { return GetString(ad.ajm.nbu()); }
        }
        #endregion
        #region StopAtCollision
        public static string StopAtCollision
        {
            get { return GetString(ad.ajm.nbv()); }
        }
        #endregion
        #region Engagement
        public static string Engagement
        {
            get { return GetString(ad.ajm.hzn()); }
        }
        #endregion
        #region Constant
        public static string Constant
        {
            get { return GetString(ad.ajm.lel()); }
        }
        #endregion
        #region ToolLower
        public static string ToolLower
        {
            get { return GetString(ad.ajm.nbw()); }
        }
        #endregion
        #region ToolStock
        public static string ToolStock
        {
            get { return GetString(ad.ajm.nbx()); }
        }
        #endregion
        #region ToolTable
        public static string ToolTable
        {
            get { return GetString(ad.ajm.nby()); }
        }
        #endregion
        #region UpperLower
        public static string UpperLower
        {
            get { return GetString(ad.ajm.nbz()); }
        }
        #endregion
        #region UpperTable
        public static string UpperTable
        {
            get { return GetString(ad.ajm.nca()); }
        }
        #endregion
        #region RunScript
        public static string RunScript
        {
            get { return GetString(ad.ajm.ncb()); }
        }
        #endregion
        #region Samples
        public static string Samples
        {
            get { return GetString(ad.ajm.ncc()); }
        }
        #endregion
        #region Save
        /// <summary>
        /// Save (gku), SaveAs (jap), SaveAsTemplate (ncd), SaveTemplate (ncf), Saved (ndr) and
        /// Saving (ncg) are six separate lookups.
        /// </summary>
        public static string Save
        {
            get { return GetString(ad.ajm.gku()); }
        }
        #endregion
        #region SaveAs
        public static string SaveAs
        {
            get { return GetString(ad.ajm.jap()); }
        }
        #endregion
        #region SaveAsTemplate
        public static string SaveAsTemplate
        {
            get { return GetString(ad.ajm.ncd()); }
        }
        #endregion
        #region SaveBlock
        public static string SaveBlock
        {
            get { return GetString(ad.ajm.nce()); }
        }
        #endregion
        #region SaveChangesQuery
        public static string SaveChangesQuery
        {
            get { return GetString(ad.ajm.kix()); }
        }
        #endregion
        #region SaveTemplate
        public static string SaveTemplate
        {
            get { return GetString(ad.ajm.ncf()); }
        }
        #endregion
        #region Saving
        public static string Saving
        {
            get { return GetString(ad.ajm.ncg()); }
        }
        #endregion
        #region Scale
        /// <summary>
        /// Scale (nch), QuickScale (npd), Current_Scale (zqc), BoxScale (mla) and SpecifyScale
        /// (nhq) are translated. DefaultScale further down is a literal.
        /// </summary>
        public static string Scale
        {
            get { return GetString(ad.ajm.nch()); }
        }
        #endregion
        #region ScriptEditor
        public static string ScriptEditor
        {
            get { return GetString(ad.ajm.nci()); }
        }
        #endregion
        #region Search
        public static string Search
        {
            get { return GetString(ad.ajm.kdj()); }
        }
        #endregion
        #region SegmentsBeforeAfter
        public static string SegmentsBeforeAfter
        {
            get { return GetString(ad.ajm.ncj()); }
        }
        #endregion
        #region Select
        /// <summary>
        /// Select calls jkm, the same call as MacMat, so these two names always give the same text
        /// while both getters keep this call.
        /// </summary>
        public static string Select
        {
            get { return GetString(ad.ajm.jkm()); }
        }
        #endregion
        #region SelectAll
        /// <summary>
        /// SelectAll is looked up through nck, but DeselectAll further down is a literal. A pair of
        /// menu entries built from both would be half translated.
        /// </summary>
        public static string SelectAll
        {
            get { return GetString(ad.ajm.nck()); }
        }
        #endregion
        #region SelectArcOrCircle
        /// <summary>
        /// SelectArcOrCircle is translated through ncl. SelectArc further down is a literal and
        /// does not follow the language.
        /// </summary>
        public static string SelectArcOrCircle
        {
            get { return GetString(ad.ajm.ncl()); }
        }
        #endregion
        #region SelectAxis
        public static string SelectAxis
        {
            get { return GetString(ad.ajm.ncm()); }
        }
        #endregion
        #region SelectCircularHoles
        public static string SelectCircularHoles
        {
            get { return GetString(ad.ajm.ncn()); }
        }
        #endregion
        #region SelectColor
        public static string SelectColor
        {
            get { return GetString(ad.ajm.nco()); }
        }
        #endregion
        #region SelectCurve
        public static string SelectCurve
        {
            get { return GetString(ad.ajm.ncp()); }
        }
        #endregion
        #region SelectCurves
        public static string SelectCurves
        {
            get { return GetString(ad.ajm.ncq()); }
        }
        #endregion
        #region SelectCutOrder
        public static string SelectCutOrder
        {
            get { return GetString(ad.ajm.ncr()); }
        }
        #endregion
        #region SelectCutOrderOrParts
        public static string SelectCutOrderOrParts
        {
            get { return GetString(ad.ajm.ncs()); }
        }
        #endregion
        #region SelectCutOrderOrPressEnter
        public static string SelectCutOrderOrPressEnter
        {
            get { return GetString(ad.ajm.nct()); }
        }
        #endregion
        #region SelectEdge
        public static string SelectEdge
        {
            get { return GetString(ad.ajm.jjz()); }
        }
        #endregion
        #region SelectFilter
        public static string SelectFilter
        {
            get { return GetString(ad.ajm.ncu()); }
        }
        #endregion
        #region SelectFilterCircularHole
        public static string SelectFilterCircularHole
        {
            get { return GetString(ad.ajm.ncv()); }
        }
        #endregion
        #region SelectTiles
        public static string SelectTiles
        {
            get { return GetString(ad.ajm.ncw()); }
        }
        #endregion
        #region SelectFilterTile
        public static string SelectFilterTile
        {
            get { return GetString(ad.ajm.ncx()); }
        }
        #endregion
        #region SelectFirstCurve
        public static string SelectFirstCurve
        {
            get { return GetString(ad.ajm.ncy()); }
        }
        #endregion
        #region SelectFirstEdge
        public static string SelectFirstEdge
        {
            get { return GetString(ad.ajm.ncz()); }
        }
        #endregion
        #region SelectFirstPoint
        /// <summary>
        /// SelectFirstPoint (nda) and SpecifyFirstPoint (nhb) are separate lookups despite the
        /// similar meaning of their names.
        /// </summary>
        public static string SelectFirstPoint
        {
            get { return GetString(ad.ajm.nda()); }
        }
        #endregion
        #region SelectFont
        public static string SelectFont
        {
            get { return GetString(ad.ajm.ndb()); }
        }
        #endregion
        #region SelectMode
        public static string SelectMode
        {
            get { return GetString(ad.ajm.ndc()); }
        }
        #endregion
        #region SelectObject
        /// <summary>
        /// SelectObject (ndd), SelectObjects (ndg), PickObject (myu) and SpecifyFirstObject (nha)
        /// each call a different method.
        /// </summary>
        public static string SelectObject
        {
            get { return GetString(ad.ajm.ndd()); }
        }
        #endregion
        #region SelectObjectOrPressEnter
        /// <summary>
        /// SelectObjectOrPressEnter (nde), SelectCutOrderOrPressEnter (nct) and
        /// SelectToolpathOrPressEnter (neh) are whole translated texts. The separate OrPressEnter
        /// and PressEnter further down are literals, so these combined properties are not built
        /// from them.
        /// </summary>
        public static string SelectObjectOrPressEnter
        {
            get { return GetString(ad.ajm.nde()); }
        }
        #endregion
        #region SelectImages
        public static string SelectImages
        {
            get { return GetString(ad.ajm.ndf()); }
        }
        #endregion
        #region SelectObjects
        public static string SelectObjects
        {
            get { return GetString(ad.ajm.ndg()); }
        }
        #endregion
        #region SelectPart
        public static string SelectPart
        {
            get { return GetString(ad.ajm.ndh()); }
        }
        #endregion
        #region SelectParts
        public static string SelectParts
        {
            get { return GetString(ad.ajm.ndi()); }
        }
        #endregion
        #region SelectPath
        public static string SelectPath
        {
            get { return GetString(ad.ajm.ndj()); }
        }
        #endregion
        #region SelectPlane
        public static string SelectPlane
        {
            get { return GetString(ad.ajm.ndk()); }
        }
        #endregion
        #region SelectSurfaces
        public static string SelectSurfaces
        {
            get { return GetString(ad.ajm.ndl()); }
        }
        #endregion
        #region Storage
        public static string Storage
        {
            get { return GetString(ad.ajm.gda()); }
        }
        #endregion
        #region HorizontalPlane
        public static string HorizontalPlane
        {
            get { return GetString(ad.ajm.ndm()); }
        }
        #endregion
        #region LiftPlane
        public static string LiftPlane
        {
            get { return GetString(ad.ajm.ndn()); }
        }
        #endregion
        #region VerticalPlane
        public static string VerticalPlane
        {
            get { return GetString(ad.ajm.ndo()); }
        }
        #endregion
        #region RotatePlaneX
        public static string RotatePlaneX
        {
            get { return GetString(ad.ajm.ndp()); }
        }
        #endregion
        #region RotatePlaneY
        public static string RotatePlaneY
        {
            get { return GetString(ad.ajm.ndq()); }
        }
        #endregion
        #region Saved
        public static string Saved
        {
            get { return GetString(ad.ajm.ndr()); }
        }
        #endregion
        #region SelectPolyline
        public static string SelectPolyline
        {
            get { return GetString(ad.ajm.nds()); }
        }
        #endregion
        #region SelectRapid
        public static string SelectRapid
        {
            get { return GetString(ad.ajm.ndt()); }
        }
        #endregion
        #region SelectSecondCurve
        public static string SelectSecondCurve
        {
            get { return GetString(ad.ajm.ndu()); }
        }
        #endregion
        #region SelectSecondEdge
        public static string SelectSecondEdge
        {
            get { return GetString(ad.ajm.ndv()); }
        }
        #endregion
        #region SelectSheet
        /// <summary>
        /// SelectSheet (ndw), SelectSheets (ndx), SelectSheetsAndObstacles (ndy) and
        /// SpecifyOneAndOnlyOneSheet (nhm) are translated. SelectSheetsOnDrawing further down is a
        /// literal.
        /// </summary>
        public static string SelectSheet
        {
            get { return GetString(ad.ajm.ndw()); }
        }
        #endregion
        #region SelectSheets
        public static string SelectSheets
        {
            get { return GetString(ad.ajm.ndx()); }
        }
        #endregion
        #region SelectSheetsAndObstacles
        public static string SelectSheetsAndObstacles
        {
            get { return GetString(ad.ajm.ndy()); }
        }
        #endregion
        #region SelectSolids
        public static string SelectSolids
        {
            get { return GetString(ad.ajm.ndz()); }
        }
        #endregion
        #region SelectStartPoint
        /// <summary>
        /// SelectStartPoint (nea) and SpecifyStartPoint (nhz) are separate lookups.
        /// </summary>
        public static string SelectStartPoint
        {
            get { return GetString(ad.ajm.nea()); }
        }
        #endregion
        #region SelectSubtractFrom
        public static string SelectSubtractFrom
        {
            get { return GetString(ad.ajm.neb()); }
        }
        #endregion
        #region SelectSubtractWith
        public static string SelectSubtractWith
        {
            get { return GetString(ad.ajm.nec()); }
        }
        #endregion
        #region SelectSurface
        public static string SelectSurface
        {
            get { return GetString(ad.ajm.ned()); }
        }
        #endregion
        #region SelectTextEntity
        public static string SelectTextEntity
        {
            get { return GetString(ad.ajm.nee()); }
        }
        #endregion
        #region SelectToolpath
        public static string SelectToolpath
        {
            get { return GetString(ad.ajm.nef()); }
        }
        #endregion
        #region SelectToolpaths
        public static string SelectToolpaths
        {
            get { return GetString(ad.ajm.neg()); }
        }
        #endregion
        #region SelectToolpathOrPressEnter
        public static string SelectToolpathOrPressEnter
        {
            get { return GetString(ad.ajm.neh()); }
        }
        #endregion
        #region SelectLowerCurve
        public static string SelectLowerCurve
        {
            get { return GetString(ad.ajm.nei()); }
        }
        #endregion
        #region SelectUpperCurve
        public static string SelectUpperCurve
        {
            get { return GetString(ad.ajm.nej()); }
        }
        #endregion
        #region SelectZeroPoint
        /// <summary>
        /// SelectZeroPoint (nek), SpecifyZeroPoint (nil) and ZeroPoint (nmu) each make their own
        /// call.
        /// </summary>
        public static string SelectZeroPoint
        {
            get { return GetString(ad.ajm.nek()); }
        }
        #endregion
        #region SelfIntersection
        public static string SelfIntersection
        {
            get { return GetString(ad.ajm.nel()); }
        }
        #endregion
        #region SendToBack
        public static string SendToBack
        {
            get { return GetString(ad.ajm.nem()); }
        }
        #endregion
        #region SequenceViewer
        public static string SequenceViewer
        {
            get { return GetString(ad.ajm.nen()); }
        }
        #endregion
        #region ServiceCenter
        public static string ServiceCenter
        {
            get { return GetString(ad.ajm.neo()); }
        }
        #endregion
        #region Settings
        public static string Settings
        {
            get { return GetString(ad.ajm.ecx()); }
        }
        #endregion
        #region Setup
        public static string Setup
        {
            get { return GetString(ad.ajm.nep()); }
        }
        #endregion
        #region Shape
        public static string Shape
        {
            get { return GetString(ad.ajm.neq()); }
        }
        #endregion
        #region SharedFolder
        public static string SharedFolder
        {
            get { return GetString(ad.ajm.ner()); }
        }
        #endregion
        #region Sheet
        /// <summary>
        /// Sheet calls gri, while Sheets and SheetFlyout share edj, so the plural is not tied to
        /// the singular by this code.
        /// </summary>
        public static string Sheet
        {
            get { return GetString(ad.ajm.gri()); }
        }
        #endregion
        #region Scrap
        public static string Scrap
        {
            get { return GetString(ad.ajm.gjn()); }
        }
        #endregion
        #region SheetArea
        public static string SheetArea
        {
            get { return GetString(ad.ajm.nes()); }
        }
        #endregion
        #region SheetFlyout
        /// <summary>
        /// Shares its key with Sheets.
        /// </summary>
        public static string SheetFlyout
        {
            get { return GetString(ad.ajm.edj()); }
        }
        #endregion
        #region SheetInventory
        public static string SheetInventory
        {
            get { return GetString(ad.ajm.neu()); }
        }
        #endregion
        #region SheetReport
        public static string SheetReport
        {
            get { return GetString(ad.ajm.gko()); }
        }
        #endregion
        #region Sheets
        /// <summary>
        /// Alias of SheetFlyout; both properties pass the same key.
        /// </summary>
        public static string Sheets
        {
            get { return GetString(ad.ajm.edj()); }
        }
        #endregion
        #region SheetUtil
        public static string SheetUtil
        {
            get { return GetString(ad.ajm.nev()); }
        }
        #endregion
        #region Sheetwise
        public static string Sheetwise
        {
            get { return GetString(ad.ajm.nex()); }
        }
        #endregion
        #region ShowHead
        public static string ShowHead
        {
            get { return GetString(ad.ajm.ney()); }
        }
        #endregion
        #region ShowEdges
        public static string ShowEdges
        {
            get { return GetString(ad.ajm.nez()); }
        }
        #endregion
        #region ShowTank
        public static string ShowTank
        {
            get { return GetString(ad.ajm.nfa()); }
        }
        #endregion
        #region ShowRuled
        public static string ShowRuled
        {
            get { return GetString(ad.ajm.nfb()); }
        }
        #endregion
        #region ShowToolpath
        public static string ShowToolpath
        {
            get { return GetString(ad.ajm.nfc()); }
        }
        #endregion
        #region ShowSides
        public static string ShowSides
        {
            get { return GetString(ad.ajm.nfd()); }
        }
        #endregion
        #region ShowOrigin
        public static string ShowOrigin
        {
            get { return GetString(ad.ajm.nfe()); }
        }
        #endregion
        #region ShowCoordinates
        public static string ShowCoordinates
        {
            get { return GetString(ad.ajm.nff()); }
        }
        #endregion
        #region CtrlInvert
        public static string CtrlInvert
        {
            get { return GetString(ad.ajm.nfg()); }
        }
        #endregion
        #region Shortcut
        public static string Shortcut
        {
            get { return GetString(ad.ajm.nfh()); }
        }
        #endregion
        #region Shortcuts
        public static string Shortcuts
        {
            get { return GetString(ad.ajm.nfi()); }
        }
        #endregion
        #region Sign_maker
        /// <summary>
        /// Shares its key with SignMaker.
        /// </summary>
        public static string Sign_maker
        {
            get { return GetString(ad.ajm.nfj()); }
        }
        #endregion
        #region SignMaker
        /// <summary>
        /// Alias of Sign_maker; both properties pass the same key.
        /// </summary>
        public static string SignMaker
        {
            get { return GetString(ad.ajm.nfj()); }
        }
        #endregion
        #region Simplify
        public static string Simplify
        {
            get { return GetString(ad.ajm.fzx()); }
        }
        #endregion
        #region Simulate
        public static string Simulate
        {
            get { return GetString(ad.ajm.fuh()); }
        }
        #endregion
        #region Single
        /// <summary>
        /// Inside LTF, Single in an expression, such as Single.Parse(s), resolves to this property
        /// and does not compile. The float keyword is not looked up as a member and is the form to
        /// use here.
        /// </summary>
        public static string Single
        {
            get { return GetString(ad.ajm.fjt()); }
        }
        #endregion
        #region SingleTime
        public static string SingleTime
        {
            get { return GetString(ad.ajm.nfk()); }
        }
        #endregion
        #region Size
        /// <summary>
        /// Size (nfl), SizeX (nfm), SizeY (nfn), XSize (nng) and YSize (nnh) are five separate
        /// lookups. SizeX and XSize are not aliases, and neither are SizeY and YSize.
        /// </summary>
        public static string Size
        {
            get { return GetString(ad.ajm.nfl()); }
        }
        #endregion
        #region SizeX
        public static string SizeX
        {
            get { return GetString(ad.ajm.nfm()); }
        }
        #endregion
        #region SizeY
        public static string SizeY
        {
            get { return GetString(ad.ajm.nfn()); }
        }
        #endregion
        #region Sketch
        /// <summary>
        /// Sketch (nfo), SketchPlane (nfq) and SketchView (nol) each call a separate method.
        /// </summary>
        public static string Sketch
        {
            get { return GetString(ad.ajm.nfo()); }
        }
        #endregion
        #region SketchPlane
        public static string SketchPlane
        {
            get { return GetString(ad.ajm.nfq()); }
        }
        #endregion
        #region Skew
        public static string Skew
        {
            get { return GetString(ad.ajm.nfr()); }
        }
        #endregion
        #region Section
        public static string Section
        {
            get { return GetString(ad.ajm.nfs()); }
        }
        #endregion
        #region SlateExtractor
        public static string SlateExtractor
        {
            get { return GetString(ad.ajm.nft()); }
        }
        #endregion
        #region SlateGenerator
        public static string SlateGenerator
        {
            get { return GetString(ad.ajm.nfu()); }
        }
        #endregion
        #region Slice
        public static string Slice
        {
            get { return GetString(ad.ajm.nfv()); }
        }
        #endregion
        #region Slow
        public static string Slow
        {
            get { return GetString(ad.ajm.nfw()); }
        }
        #endregion
        #region Small
        public static string Small
        {
            get { return GetString(ad.ajm.nfx()); }
        }
        #endregion
        #region SnapFrom
        public static string SnapFrom
        {
            get { return GetString(ad.ajm.nfy()); }
        }
        #endregion
        #region SnapOff
        public static string SnapOff
        {
            get { return GetString(ad.ajm.nfz()); }
        }
        #endregion
        #region Solid
        /// <summary>
        /// Solid (nga), SelectSolids (ndz), ExtractSolid (nnd), OneSolid (mxy) and MultipleSolids
        /// (mwg) are separate lookups.
        /// </summary>
        public static string Solid
        {
            get { return GetString(ad.ajm.nga()); }
        }
        #endregion
        #region Pattern
        public static string Pattern
        {
            get { return GetString(ad.ajm.ngb()); }
        }
        #endregion
        #region Sort
        public static string Sort
        {
            get { return GetString(ad.ajm.flc()); }
        }
        #endregion
        #region SpacingBetweenX
        public static string SpacingBetweenX
        {
            get { return GetString(ad.ajm.ngc()); }
        }
        #endregion
        #region SpacingBetweenY
        public static string SpacingBetweenY
        {
            get { return GetString(ad.ajm.ngd()); }
        }
        #endregion
        #region SpecialCut
        public static string SpecialCut
        {
            get { return GetString(ad.ajm.nge()); }
        }
        #endregion
        #region SpecifyAngle
        public static string SpecifyAngle
        {
            get { return GetString(ad.ajm.ngf()); }
        }
        #endregion
        #region SpecifyBasePoint
        public static string SpecifyBasePoint
        {
            get { return GetString(ad.ajm.ngg()); }
        }
        #endregion
        #region SpecifyBasePointOnObject
        public static string SpecifyBasePointOnObject
        {
            get { return GetString(ad.ajm.ngh()); }
        }
        #endregion
        #region SpecifyCenter
        public static string SpecifyCenter
        {
            get { return GetString(ad.ajm.ngi()); }
        }
        #endregion
        #region SpecifyConnections
        public static string SpecifyConnections
        {
            get { return GetString(ad.ajm.ngj()); }
        }
        #endregion
        #region SpecifyControlPoint
        public static string SpecifyControlPoint
        {
            get { return GetString(ad.ajm.ngk()); }
        }
        #endregion
        #region SpecifyCorner
        /// <summary>
        /// SpecifyCorner (ngl), SpecifyFirstCorner (ngx), SpecifySecondCorner (ngy) and
        /// SpecifyOppositeCorner (nhn) each make their own call.
        /// </summary>
        public static string SpecifyCorner
        {
            get { return GetString(ad.ajm.ngl()); }
        }
        #endregion
        #region SpecifyCurviness
        public static string SpecifyCurviness
        {
            get { return GetString(ad.ajm.ngm()); }
        }
        #endregion
        #region SpecifyCuttingEdges
        public static string SpecifyCuttingEdges
        {
            get { return GetString(ad.ajm.ngn()); }
        }
        #endregion
        #region SpecifyDiameter
        public static string SpecifyDiameter
        {
            get { return GetString(ad.ajm.ngo()); }
        }
        #endregion
        #region SpecifyDirection
        public static string SpecifyDirection
        {
            get { return GetString(ad.ajm.ngp()); }
        }
        #endregion
        #region SpecifyDistance
        public static string SpecifyDistance
        {
            get { return GetString(ad.ajm.ngq()); }
        }
        #endregion
        #region SpecifyEdges
        public static string SpecifyEdges
        {
            get { return GetString(ad.ajm.ngr()); }
        }
        #endregion
        #region SpecifyEnd
        public static string SpecifyEnd
        {
            get { return GetString(ad.ajm.ngs()); }
        }
        #endregion
        #region SpecifyEndAngle
        public static string SpecifyEndAngle
        {
            get { return GetString(ad.ajm.ngt()); }
        }
        #endregion
        #region SpecifyEndPoint
        public static string SpecifyEndPoint
        {
            get { return GetString(ad.ajm.ngu()); }
        }
        #endregion
        #region SpecifyEndTangent
        public static string SpecifyEndTangent
        {
            get { return GetString(ad.ajm.ngv()); }
        }
        #endregion
        #region SpecifyFirstConnection
        public static string SpecifyFirstConnection
        {
            get { return GetString(ad.ajm.ngw()); }
        }
        #endregion
        #region SpecifyFirstCorner
        public static string SpecifyFirstCorner
        {
            get { return GetString(ad.ajm.ngx()); }
        }
        #endregion
        #region SpecifySecondCorner
        public static string SpecifySecondCorner
        {
            get { return GetString(ad.ajm.ngy()); }
        }
        #endregion
        #region SpecifyFirstLine
        public static string SpecifyFirstLine
        {
            get { return GetString(ad.ajm.ngz()); }
        }
        #endregion
        #region SpecifyFirstObject
        public static string SpecifyFirstObject
        {
            get { return GetString(ad.ajm.nha()); }
        }
        #endregion
        #region SpecifyFirstPoint
        public static string SpecifyFirstPoint
        {
            get { return GetString(ad.ajm.nhb()); }
        }
        #endregion
        #region SpecifyHeight
        public static string SpecifyHeight
        {
            get { return GetString(ad.ajm.nhc()); }
        }
        #endregion
        #region SpecifyLastPoint
        public static string SpecifyLastPoint
        {
            get { return GetString(ad.ajm.nhd()); }
        }
        #endregion
        #region SpecifyLeadin
        public static string SpecifyLeadin
        {
            get { return GetString(ad.ajm.nhe()); }
        }
        #endregion
        #region SpecifyLeadout
        public static string SpecifyLeadout
        {
            get { return GetString(ad.ajm.nhf()); }
        }
        #endregion
        #region SpecifyLeadPoint
        public static string SpecifyLeadPoint
        {
            get { return GetString(ad.ajm.nhg()); }
        }
        #endregion
        #region SpecifyLength
        public static string SpecifyLength
        {
            get { return GetString(ad.ajm.nhh()); }
        }
        #endregion
        #region SpecifyMaxRadius
        public static string SpecifyMaxRadius
        {
            get { return GetString(ad.ajm.nhi()); }
        }
        #endregion
        #region SpecifyNewDistance
        public static string SpecifyNewDistance
        {
            get { return GetString(ad.ajm.nhj()); }
        }
        #endregion
        #region SpecifyNewPosition
        public static string SpecifyNewPosition
        {
            get { return GetString(ad.ajm.nhk()); }
        }
        #endregion
        #region SpecifyNextPoint
        public static string SpecifyNextPoint
        {
            get { return GetString(ad.ajm.nhl()); }
        }
        #endregion
        #region SpecifyOneAndOnlyOneSheet
        public static string SpecifyOneAndOnlyOneSheet
        {
            get { return GetString(ad.ajm.nhm()); }
        }
        #endregion
        #region SpecifyOppositeCorner
        public static string SpecifyOppositeCorner
        {
            get { return GetString(ad.ajm.nhn()); }
        }
        #endregion
        #region SpecifyPoint
        public static string SpecifyPoint
        {
            get { return GetString(ad.ajm.nho()); }
        }
        #endregion
        #region SpecifyRadius
        public static string SpecifyRadius
        {
            get { return GetString(ad.ajm.nhp()); }
        }
        #endregion
        #region SpecifyScale
        public static string SpecifyScale
        {
            get { return GetString(ad.ajm.nhq()); }
        }
        #endregion
        #region SpecifySecondConnection
        public static string SpecifySecondConnection
        {
            get { return GetString(ad.ajm.nhr()); }
        }
        #endregion
        #region SpecifySecondLine
        public static string SpecifySecondLine
        {
            get { return GetString(ad.ajm.nhs()); }
        }
        #endregion
        #region SpecifySecondObject
        public static string SpecifySecondObject
        {
            get { return GetString(ad.ajm.nht()); }
        }
        #endregion
        #region SpecifySecondPoint
        public static string SpecifySecondPoint
        {
            get { return GetString(ad.ajm.nhu()); }
        }
        #endregion
        #region SpecifySide
        public static string SpecifySide
        {
            get { return GetString(ad.ajm.nhv()); }
        }
        #endregion
        #region SpecifySourceObject
        public static string SpecifySourceObject
        {
            get { return GetString(ad.ajm.nhw()); }
        }
        #endregion
        #region SpecifyStart
        public static string SpecifyStart
        {
            get { return GetString(ad.ajm.nhx()); }
        }
        #endregion
        #region SpecifyStartAngle
        public static string SpecifyStartAngle
        {
            get { return GetString(ad.ajm.nhy()); }
        }
        #endregion
        #region SpecifyStartPoint
        public static string SpecifyStartPoint
        {
            get { return GetString(ad.ajm.nhz()); }
        }
        #endregion
        #region SpecifyStartTangent
        public static string SpecifyStartTangent
        {
            get { return GetString(ad.ajm.nia()); }
        }
        #endregion
        #region SpecifyTargetObjects
        public static string SpecifyTargetObjects
        {
            get { return GetString(ad.ajm.nib()); }
        }
        #endregion
        #region SpecifyText
        public static string SpecifyText
        {
            get { return GetString(ad.ajm.nic()); }
        }
        #endregion
        #region SpecifyTextHeight
        public static string SpecifyTextHeight
        {
            get { return GetString(ad.ajm.nid()); }
        }
        #endregion
        #region SpecifyTextHeightAndSide
        public static string SpecifyTextHeightAndSide
        {
            get { return GetString(ad.ajm.nie()); }
        }
        #endregion
        #region SpecifyThirdPoint
        public static string SpecifyThirdPoint
        {
            get { return GetString(ad.ajm.nif()); }
        }
        #endregion
        #region SpecifyTolerance
        public static string SpecifyTolerance
        {
            get { return GetString(ad.ajm.nig()); }
        }
        #endregion
        #region SpecifyWidth
        public static string SpecifyWidth
        {
            get { return GetString(ad.ajm.nih()); }
        }
        #endregion
        #region SpecifyXLength
        public static string SpecifyXLength
        {
            get { return GetString(ad.ajm.nii()); }
        }
        #endregion
        #region SpecifyYLength
        public static string SpecifyYLength
        {
            get { return GetString(ad.ajm.nij()); }
        }
        #endregion
        #region SpecifyZ
        public static string SpecifyZ
        {
            get { return GetString(ad.ajm.nik()); }
        }
        #endregion
        #region SpecifyZeroPoint
        public static string SpecifyZeroPoint
        {
            get { return GetString(ad.ajm.nil()); }
        }
        #endregion
        #region SpecifyProbePoint
        public static string SpecifyProbePoint
        {
            get { return GetString(ad.ajm.nim()); }
        }
        #endregion
        #region Speed
        public static string Speed
        {
            get { return GetString(ad.ajm.fiw()); }
        }
        #endregion
        #region SpeedRamping
        public static string SpeedRamping
        {
            get { return GetString(ad.ajm.nin()); }
        }
        #endregion
        #region Speeds
        public static string Speeds
        {
            get { return GetString(ad.ajm.nio()); }
        }
        #endregion
        #region Spline
        public static string Spline
        {
            get { return GetString(ad.ajm.nip()); }
        }
        #endregion
        #region Split
        /// <summary>
        /// Shares its key with SplitParts.
        /// </summary>
        public static string Split
        {
            get { return GetString(ad.ajm.fzv()); }
        }
        #endregion
        #region SplitParts
        /// <summary>
        /// Alias of Split; both properties pass the same key.
        /// </summary>
        public static string SplitParts
        {
            get { return GetString(ad.ajm.fzv()); }
        }
        #endregion
        #region Spiral
        public static string Spiral
        {
            get { return GetString(ad.ajm.niq()); }
        }
        #endregion
        #region Standard
        public static string Standard
        {
            get { return GetString(ad.ajm.gpd()); }
        }
        #endregion
        #region Standoff
        public static string Standoff
        {
            get { return GetString(ad.ajm.grf()); }
        }
        #endregion
        #region StandardSheet
        public static string StandardSheet
        {
            get { return GetString(ad.ajm.nir()); }
        }
        #endregion
        #region Start
        /// <summary>
        /// Start (nis), StartAngle (nit) and SpecifyStart (nhx) are separate lookups.
        /// </summary>
        public static string Start
        {
            get { return GetString(ad.ajm.nis()); }
        }
        #endregion
        #region StartAngle
        public static string StartAngle
        {
            get { return GetString(ad.ajm.nit()); }
        }
        #endregion
        #region StartCenterAngle
        /// <summary>
        /// Alias of ArcSCA; both properties pass the same key.
        /// </summary>
        public static string StartCenterAngle
        {
            get { return GetString(ad.ajm.mjs()); }
        }
        #endregion
        #region StartCenterLength
        /// <summary>
        /// Alias of ArcSCL; both properties pass the same key.
        /// </summary>
        public static string StartCenterLength
        {
            get { return GetString(ad.ajm.mjt()); }
        }
        #endregion
        #region StartEndAngle
        /// <summary>
        /// Alias of ArcSEA; both properties pass the same key.
        /// </summary>
        public static string StartEndAngle
        {
            get { return GetString(ad.ajm.mju()); }
        }
        #endregion
        #region StartEndDirection
        /// <summary>
        /// Alias of ArcSED; both properties pass the same key.
        /// </summary>
        public static string StartEndDirection
        {
            get { return GetString(ad.ajm.mjv()); }
        }
        #endregion
        #region StartEndRadius
        /// <summary>
        /// Alias of ArcSER; both properties pass the same key.
        /// </summary>
        public static string StartEndRadius
        {
            get { return GetString(ad.ajm.mjw()); }
        }
        #endregion
        #region StartOnEnd
        public static string StartOnEnd
        {
            get { return GetString(ad.ajm.niu()); }
        }
        #endregion
        #region StartTangent
        public static string StartTangent
        {
            get { return GetString(ad.ajm.niv()); }
        }
        #endregion
        #region Stationary
        public static string Stationary
        {
            get { return GetString(ad.ajm.niw()); }
        }
        #endregion
        #region Status
        public static string Status
        {
            get { return GetString(ad.ajm.jtl()); }
        }
        #endregion
        #region Stock
        public static string Stock
        {
            get { return GetString(ad.ajm.nix()); }
        }
        #endregion
        #region Stop
        /// <summary>
        /// Stop calls edg and StopMessage calls niy; the message is not built from Stop.
        /// </summary>
        public static string Stop
        {
            get { return GetString(ad.ajm.edg()); }
        }
        #endregion
        #region StopMessage
        public static string StopMessage
        {
            get { return GetString(ad.ajm.niy()); }
        }
        #endregion
        #region Straight
        public static string Straight
        {
            get { return GetString(ad.ajm.niz()); }
        }
        #endregion
        #region Strategy
        public static string Strategy
        {
            get { return GetString(ad.ajm.ihr()); }
        }
        #endregion
        #region Stretch
        public static string Stretch
        {
            get { return GetString(ad.ajm.nja()); }
        }
        #endregion
        #region StretchPart
        public static string StretchPart
        {
            get { return GetString(ad.ajm.njb()); }
        }
        #endregion
        #region OffsetPart
        public static string OffsetPart
        {
            get { return GetString(ad.ajm.njc()); }
        }
        #endregion
        #region Style
        public static string Style
        {
            get { return GetString(ad.ajm.njd()); }
        }
        #endregion
        #region SubProgram 
        public static string SubProgram
        {
            get { return GetString(ad.ajm.nje()); }
        }
        #endregion
        #region SubSheet
        public static string SubSheet
        {
            get { return GetString(ad.ajm.njf()); }
        }
        #endregion
        #region Subtract
        public static string Subtract
        {
            get { return GetString(ad.ajm.njg()); }
        }
        #endregion
        #region SuperMove
        public static string SuperMove
        {
            get { return GetString(ad.ajm.njh()); }
        }
        #endregion
        #region Support
        public static string Support
        {
            get { return GetString(ad.ajm.nji()); }
        }
        #endregion
        #region Surface
        /// <summary>
        /// Surface (jjv), Surfaces (njj), SelectSurface (ned) and SelectSurfaces (ndl) are four
        /// separate lookups.
        /// </summary>
        public static string Surface
        {
            get { return GetString(ad.ajm.jjv()); }
        }
        #endregion
        #region Surfaces
        public static string Surfaces
        {
            get { return GetString(ad.ajm.njj()); }
        }
        #endregion
        #region SweepAngle
        public static string SweepAngle
        {
            get { return GetString(ad.ajm.njk()); }
        }
        #endregion
        #region Swell
        public static string Swell
        {
            get { return GetString(ad.ajm.njl()); }
        }
        #endregion
        #region System
        /// <summary>
        /// Inside LTF, any expression that starts with System, such as System.IO.Path.Combine(...),
        /// binds System to this string property and does not compile. C# looks up class members
        /// before namespaces, so such code must start with global::System; type positions such as
        /// declarations are unaffected.
        /// </summary>
        public static string System
        {
            get { return GetString(ad.ajm.njm()); }
        }
        #endregion
        #region SystemNeedsToBeRestarted
        public static string SystemNeedsToBeRestarted
        {
            get { return GetString(ad.ajm.njn()); }
        }
        #endregion
        #region SystemSettings
        public static string SystemSettings
        {
            get { return GetString(ad.ajm.njo()); }
        }
        #endregion
        #region TaglioFiles
        public static string TaglioFiles
        {
            get { return GetString(ad.ajm.njp()); }
        }
        #endregion
        #region Tangent
        /// <summary>
        /// Tangent (njq), Tangential (njr), StartTangent (niv), EndTangent (mrc) and ControlTangent
        /// (nnw) each use a separate call.
        /// </summary>
        public static string Tangent
        {
            get { return GetString(ad.ajm.njq()); }
        }
        #endregion
        #region Tangential
        public static string Tangential
        {
            get { return GetString(ad.ajm.njr()); }
        }
        #endregion
        #region TemplateAlreadyExists
        public static string TemplateAlreadyExists
        {
            get { return GetString(ad.ajm.njs()); }
        }
        #endregion
        #region Templates
        public static string Templates
        {
            get { return GetString(ad.ajm.gtq()); }
        }
        #endregion
        #region TACLAG
        public static string TACLAG
        {
            get { return GetString(ad.ajm.njt()); }
        }
        #endregion
        #region Text
        /// <summary>
        /// Text is translated through mcr. _Text further down is a separate member that returns a
        /// literal and is never translated.
        /// </summary>
        public static string Text
        {
            get { return GetString(ad.ajm.mcr()); }
        }
        #endregion
        #region Thickness
        public static string Thickness
        {
            get { return GetString(ad.ajm.fym()); }
        }
        #endregion
        #region ThisFileAllreadyExistsOverwrite
        public static string ThisFileAllreadyExistsOverwrite
        {
            get { return GetString(ad.ajm.nju()); }
        }
        #endregion
        #region ThreePoints
        public static string ThreePoints
        {
            get { return GetString(ad.ajm.njv()); }
        }
        #endregion
        #region Threshold
        public static string Threshold
        {
            get { return GetString(ad.ajm.fza()); }
        }
        #endregion
        #region Tile
        /// <summary>
        /// Tile (njw), TileCut (njx), TileExtract (njy), TileMaker (njz), SelectTiles (ncw) and
        /// SelectFilterTile (ncx) are six separate lookups.
        /// </summary>
        public static string Tile
        {
            get { return GetString(ad.ajm.njw()); }
        }
        #endregion
        #region TileCut
        public static string TileCut
        {
            get { return GetString(ad.ajm.njx()); }
        }
        #endregion
        #region TileExtract
        public static string TileExtract
        {
            get { return GetString(ad.ajm.njy()); }
        }
        #endregion
        #region TileMaker
        public static string TileMaker
        {
            get { return GetString(ad.ajm.njz()); }
        }
        #endregion
        #region Tilt
        public static string Tilt
        {
            get { return GetString(ad.ajm.fxj()); }
        }
        #endregion
        #region Time
        public static string Time
        {
            get { return GetString(ad.ajm.ewb()); }
        }
        #endregion
        #region to
        public static string to
        {
            get { return GetString(ad.ajm.nka()); }
        }
        #endregion
        #region ToggleAccuracy
        public static string ToggleAccuracy
        {
            get { return GetString(ad.ajm.nkb()); }
        }
        #endregion
        #region ToggleFullscreen
        public static string ToggleFullscreen
        {
            get { return GetString(ad.ajm.nkc()); }
        }
        #endregion
        #region ToggleMoveCopy
        public static string ToggleMoveCopy
        {
            get { return GetString(ad.ajm.nkd()); }
        }
        #endregion
        #region TogglePartDistance
        public static string TogglePartDistance
        {
            get { return GetString(ad.ajm.nke()); }
        }
        #endregion
        #region ToggleXJustify
        public static string ToggleXJustify
        {
            get { return GetString(ad.ajm.nkf()); }
        }
        #endregion
        #region ToggleYJustify
        public static string ToggleYJustify
        {
            get { return GetString(ad.ajm.nkg()); }
        }
        #endregion
        #region Tolerance
        /// <summary>
        /// Tolerance (nkh) and SpecifyTolerance (nig) are translated. ToleranceType further down is
        /// a literal.
        /// </summary>
        public static string Tolerance
        {
            get { return GetString(ad.ajm.nkh()); }
        }
        #endregion
        #region Tool_setup
        /// <summary>
        /// Shares its key with ToolSetup.
        /// </summary>
        public static string Tool_setup
        {
            get { return GetString(ad.ajm.nki()); }
        }
        #endregion
        #region ToolCostHour
        public static string ToolCostHour
        {
            get { return GetString(ad.ajm.nkj()); }
        }
        #endregion
        #region ToolDiameter
        public static string ToolDiameter
        {
            get { return GetString(ad.ajm.nkk()); }
        }
        #endregion
        #region ToolDistanceOutOfMachineRange
        public static string ToolDistanceOutOfMachineRange
        {
            get { return GetString(ad.ajm.nkl()); }
        }
        #endregion
        #region ToolOnLeft
        public static string ToolOnLeft
        {
            get { return GetString(ad.ajm.nkm()); }
        }
        #endregion
        #region ToolOnRight
        public static string ToolOnRight
        {
            get { return GetString(ad.ajm.nkn()); }
        }
        #endregion
        #region Toolpath
        /// <summary>
        /// Toolpath (nko), Toolpaths (nkp) and ToolpathToolSetup (nnx) are separate.
        /// ToolpathToolSetup is not an alias of ToolSetup or Tool_setup, which share nki.
        /// </summary>
        public static string Toolpath
        {
            get { return GetString(ad.ajm.nko()); }
        }
        #endregion
        #region Toolpaths
        public static string Toolpaths
        {
            get { return GetString(ad.ajm.nkp()); }
        }
        #endregion
        #region Tools
        public static string Tools
        {
            get { return GetString(ad.ajm.ebh()); }
        }
        #endregion
        #region ToolSetup
        /// <summary>
        /// Alias of Tool_setup; both properties pass the same key.
        /// </summary>
        public static string ToolSetup
        {
            get { return GetString(ad.ajm.nki()); }
        }
        #endregion
        #region ToolSetupExplode
        public static string ToolSetupExplode
        {
            get { return GetString(ad.ajm.nkq()); }
        }
        #endregion
        #region ToolSetupAuto
        public static string ToolSetupAuto
        {
            get { return GetString(ad.ajm.nkr()); }
        }
        #endregion
        #region TooManyTools
        public static string TooManyTools
        {
            get { return GetString(ad.ajm.nks()); }
        }
        #endregion
        #region TooShortDistanceForLead
        public static string TooShortDistanceForLead
        {
            get { return GetString(ad.ajm.nkt()); }
        }
        #endregion
        #region Top
        /// <summary>
        /// Top (fez) and Bottom (fkk) are separate, as are the four corner names TopLeft, TopRight,
        /// BottomLeft and BottomRight (mlc, mle, mlb, mld).
        /// </summary>
        public static string Top
        {
            get { return GetString(ad.ajm.fez()); }
        }
        #endregion
        #region TopColor
        public static string TopColor
        {
            get { return GetString(ad.ajm.nku()); }
        }
        #endregion
        #region TopsFiles
        public static string TopsFiles
        {
            get { return GetString(ad.ajm.nkv()); }
        }
        #endregion
        #region Total
        public static string Total
        {
            get { return GetString(ad.ajm.dyc()); }
        }
        #endregion
        #region TotalCost
        public static string TotalCost
        {
            get { return GetString(ad.ajm.nkw()); }
        }
        #endregion
        #region TotalLength
        public static string TotalLength
        {
            get { return GetString(ad.ajm.nkx()); }
        }
        #endregion
        #region TotalPartArea
        public static string TotalPartArea
        {
            get { return GetString(ad.ajm.nky()); }
        }
        #endregion
        #region TotalSheetArea
        public static string TotalSheetArea
        {
            get { return GetString(ad.ajm.nkz()); }
        }
        #endregion
        #region TotalTime
        public static string TotalTime
        {
            get { return GetString(ad.ajm.nla()); }
        }
        #endregion
        #region Trace
        public static string Trace
        {
            get { return GetString(ad.ajm.nlb()); }
        }
        #endregion
        #region Translate
        /// <summary>
        /// Translate calls kjh and Transform calls nlc; the similar names are not tied together.
        /// </summary>
        public static string Translate
        {
            get { return GetString(ad.ajm.kjh()); }
        }
        #endregion
        #region Transform
        public static string Transform
        {
            get { return GetString(ad.ajm.nlc()); }
        }
        #endregion
        #region Transparent
        public static string Transparent
        {
            get { return GetString(ad.ajm.kyu()); }
        }
        #endregion
        #region Trim
        public static string Trim
        {
            get { return GetString(ad.ajm.nld()); }
        }
        #endregion
        #region TwoPoints
        public static string TwoPoints
        {
            get { return GetString(ad.ajm.nle()); }
        }
        #endregion
        #region Type
        /// <summary>
        /// Inside LTF, Type in an expression, such as Type.GetType(name), binds to this property,
        /// not System.Type, and does not compile. typeof(...) and declarations are type positions
        /// and still work.
        /// </summary>
        public static string Type
        {
            get { return GetString(ad.ajm.jmk()); }
        }
        #endregion
        #region Underlay
        public static string Underlay
        {
            get { return GetString(ad.ajm.nlf()); }
        }
        #endregion
        #region Undo
        public static string Undo
        {
            get { return GetString(ad.ajm.eww()); }
        }
        #endregion
        #region undone
        public static string undone
        {
            get { return GetString(ad.ajm.nlg()); }
        }
        #endregion
        #region UnitFix
        public static string UnitFix
        {
            get { return GetString(ad.ajm.nlh()); }
        }
        #endregion
        #region Union
        public static string Union
        {
            get { return GetString(ad.ajm.nli()); }
        }
        #endregion
        #region UnknownFileFormat
        public static string UnknownFileFormat
        {
            get { return GetString(ad.ajm.nlj()); }
        }
        #endregion
        #region Unlock
        /// <summary>
        /// Shares its key with UnlockSheet.
        /// </summary>
        public static string Unlock
        {
            get { return GetString(ad.ajm.nlk()); }
        }
        #endregion
        #region UnlockSheet
        /// <summary>
        /// Alias of Unlock; both properties pass the same key.
        /// </summary>
        public static string UnlockSheet
        {
            get { return GetString(ad.ajm.nlk()); }
        }
        #endregion
        #region UnsupportedObjectType
        public static string UnsupportedObjectType
        {
            get { return GetString(ad.ajm.nll()); }
        }
        #endregion
        #region Unswell
        public static string Unswell
        {
            get { return GetString(ad.ajm.nlm()); }
        }
        #endregion
        #region Up
        public static string Up
        {
            get { return GetString(ad.ajm.mcu()); }
        }
        #endregion
        #region User
        /// <summary>
        /// User (hve), UserSettings (nlo), UserData (npf) and UserDataFolder (nln) each make their
        /// own call.
        /// </summary>
        public static string User
        {
            get { return GetString(ad.ajm.hve()); }
        }
        #endregion
        #region UserDataFolder
        public static string UserDataFolder
        {
            get { return GetString(ad.ajm.nln()); }
        }
        #endregion
        #region UserSettings
        public static string UserSettings
        {
            get { return GetString(ad.ajm.nlo()); }
        }
        #endregion
        #region UseHoles
        public static string UseHoles
        {
            get { return GetString(ad.ajm.nlp()); }
        }
        #endregion
        #region Util
        public static string Util
        {
            get { return GetString(ad.ajm.edk()); }
        }
        #endregion
        #region Value
        public static string Value
        {
            get { return GetString(ad.ajm.fbg()); }
        }
        #endregion
        #region Variable
        public static string Variable
        {
            get { return GetString(ad.ajm.lwr()); }
        }
        #endregion
        #region Fixed
        /// <summary>
        /// Fixed (gpb), FixedZ (mzd) and FixedZAxis (mrw) are three separate lookups.
        /// </summary>
        public static string Fixed
        {
            get { return GetString(ad.ajm.gpb()); }
        }
        #endregion
        #region NormalToSurface
        public static string NormalToSurface
        {
            get { return GetString(ad.ajm.nlq()); }
        }
        #endregion
        #region CutType
        public static string CutType
        {
            get { return GetString(ad.ajm.nlr()); }
        }
        #endregion
        #region Various
        public static string Various
        {
            get { return GetString(ad.ajm.nls()); }
        }
        #endregion
        #region Vectorize
        public static string Vectorize
        {
            get { return GetString(ad.ajm.nlt()); }
        }
        #endregion
        #region VersionMaybeNotOpenable
        public static string VersionMaybeNotOpenable
        {
            get { return GetString(ad.ajm.nlu()); }
        }
        #endregion
        #region Vertical
        public static string Vertical
        {
            get { return GetString(ad.ajm.nlv()); }
        }
        #endregion
        #region View
        /// <summary>
        /// View (nlw), ViewSaved (nlx), SaveView (noi) and RestoreView (noh) are separate.
        /// </summary>
        public static string View
        {
            get { return GetString(ad.ajm.nlw()); }
        }
        #endregion
        #region ViewSaved
        public static string ViewSaved
        {
            get { return GetString(ad.ajm.nlx()); }
        }
        #endregion
        #region View_in_3D
        /// <summary>
        /// Shares its key with ViewIn3D.
        /// </summary>
        public static string View_in_3D
        {
            get { return GetString(ad.ajm.nly()); }
        }
        #endregion
        #region ViewIn3D
        /// <summary>
        /// Alias of View_in_3D; both properties pass the same key.
        /// </summary>
        public static string ViewIn3D
        {
            get { return GetString(ad.ajm.nly()); }
        }
        #endregion
        #region Warning
        public static string Warning
        {
            get { return GetString(ad.ajm.nlz()); }
        }
        #endregion
        #region Weight
        /// <summary>
        /// Weight calls gcx and PartWeight calls gdk; the part label is not built from Weight.
        /// </summary>
        public static string Weight
        {
            get { return GetString(ad.ajm.gcx()); }
        }
        #endregion
        #region Width
        /// <summary>
        /// Width (few), WidthInPixels (nma) and SpecifyWidth (nih) each call a different method.
        /// </summary>
        public static string Width
        {
            get { return GetString(ad.ajm.few()); }
        }
        #endregion
        #region WidthInPixels
        public static string WidthInPixels
        {
            get { return GetString(ad.ajm.nma()); }
        }
        #endregion
        #region WindowPolygon
        public static string WindowPolygon
        {
            get { return GetString(ad.ajm.nmb()); }
        }
        #endregion
        #region Working
        public static string Working
        {
            get { return GetString(ad.ajm.nmc()); }
        }
        #endregion
        #region Wrap
        public static string Wrap
        {
            get { return GetString(ad.ajm.jdg()); }
        }
        #endregion
        #region WriteBlock
        public static string WriteBlock
        {
            get { return GetString(ad.ajm.nmd()); }
        }
        #endregion
        #region WrongPassword
        public static string WrongPassword
        {
            get { return GetString(ad.ajm.nme()); }
        }
        #endregion
        #region XFast
        public static string XFast
        {
            get { return GetString(ad.ajm.nmf()); }
        }
        #endregion
        #region XFine
        public static string XFine
        {
            get { return GetString(ad.ajm.nmg()); }
        }
        #endregion
        #region XOR
        public static string XOR
        {
            get { return GetString(ad.ajm.nmh()); }
        }
        #endregion
        #region XRough
        public static string XRough
        {
            get { return GetString(ad.ajm.nmi()); }
        }
        #endregion
        #region XSlow
        public static string XSlow
        {
            get { return GetString(ad.ajm.nmj()); }
        }
        #endregion
        #region XYPlane
        public static string XYPlane
        {
            get { return GetString(ad.ajm.nmk()); }
        }
        #endregion
        #region Yellow
        public static string Yellow
        {
            get { return GetString(ad.ajm.nml()); }
        }
        #endregion
        #region Yes
        public static string Yes
        {
            get { return GetString(ad.ajm.dsj()); }
        }
        #endregion
        #region XAxis
        /// <summary>
        /// XAxis (nmm), YAxis (nmn) and ZAxis (nmo) are translated. X, Y and ZeroAxis further down
        /// are literals.
        /// </summary>
        public static string XAxis
        {
            get { return GetString(ad.ajm.nmm()); }
        }
        #endregion
        #region YAxis
        public static string YAxis
        {
            get { return GetString(ad.ajm.nmn()); }
        }
        #endregion
        #region ZAxis
        public static string ZAxis
        {
            get { return GetString(ad.ajm.nmo()); }
        }
        #endregion
        #region Interpolate
        public static string Interpolate
        {
            get { return GetString(ad.ajm.nmp()); }
        }
        #endregion
        #region ZAxisMovement
        public static string ZAxisMovement
        {
            get { return GetString(ad.ajm.nmq()); }
        }
        #endregion
        #region YourLicenseHasExpired
        public static string YourLicenseHasExpired
        {
            get { return GetString(ad.ajm.nmr()); }
        }
        #endregion
        #region YZPlane
        public static string YZPlane
        {
            get { return GetString(ad.ajm.nms()); }
        }
        #endregion
        #region ZeroFillet
        /// <summary>
        /// ZeroFillet calls nmt while FilletZero calls mrs. The same words in reverse order are two
        /// separate lookups.
        /// </summary>
        public static string ZeroFillet
        {
            get { return GetString(ad.ajm.nmt()); }
        }
        #endregion
        #region ZeroPoint
        public static string ZeroPoint
        {
            get { return GetString(ad.ajm.nmu()); }
        }
        #endregion
        #region ProbePoint
        public static string ProbePoint
        {
            get { return GetString(ad.ajm.nmv()); }
        }
        #endregion
        #region DataPoints
        public static string DataPoints
        {
            get { return GetString(ad.ajm.nmw()); }
        }
        #endregion
        #region ZigZag
        public static string ZigZag
        {
            get { return GetString(ad.ajm.nmx()); }
        }
        #endregion
        #region Zoom
        public static string Zoom
        {
            get { return GetString(ad.ajm.fhm()); }
        }
        #endregion
        #region ZoomExtents
        public static string ZoomExtents
        {
            get { return GetString(ad.ajm.nmy()); }
        }
        #endregion
        #region ZoomObject
        public static string ZoomObject
        {
            get { return GetString(ad.ajm.nmz()); }
        }
        #endregion
        #region ZoomWindow
        public static string ZoomWindow
        {
            get { return GetString(ad.ajm.nna()); }
        }
        #endregion
        #region ZPosition
        public static string ZPosition
        {
            get { return GetString(ad.ajm.nnb()); }
        }
        #endregion
        #region ZXPlane
        public static string ZXPlane
        {
            get { return GetString(ad.ajm.nnc()); }
        }
        #endregion
        #region ExtractSolid
        public static string ExtractSolid
        {
            get { return GetString(ad.ajm.nnd()); }
        }
        #endregion
        #region SheetDatabase
        public static string SheetDatabase
        {
            get { return GetString(ad.ajm.nne()); }
        }
        #endregion
        #region RegisterSheet
        public static string RegisterSheet
        {
            get { return GetString(ad.ajm.nnf()); }
        }
        #endregion
        #region XSize
        public static string XSize
        {
            get { return GetString(ad.ajm.nng()); }
        }
        #endregion
        #region YSize
        public static string YSize
        {
            get { return GetString(ad.ajm.nnh()); }
        }
        #endregion
        #region PolyLead
        public static string PolyLead
        {
            get { return GetString(ad.ajm.nni()); }
        }
        #endregion
        #region Modified
        public static string Modified
        {
            get { return GetString(ad.ajm.gdc()); }
        }
        #endregion
        #region ChangeLog
        public static string ChangeLog
        {
            get { return GetString(ad.ajm.jxp()); }
        }
        #endregion
        #region CheckForUpdates
        public static string CheckForUpdates
        {
            get { return GetString(ad.ajm.jxh()); }
        }
        #endregion
        #region SelectedTVLWarning
        public static string SelectedTVLWarning
        {
            get { return GetString(ad.ajm.nnj()); }
        }
        #endregion
        #region MultiSheetMode
        /// <summary>
        /// Declared as object although GetString returns string, so callers get the text typed as
        /// object. Assigning it to a string needs a cast or ToString(), and comparing it with ==
        /// against a string compares references, not characters.
        /// </summary>
        public static object MultiSheetMode
        {
            get { return GetString(ad.ajm.nnk()); }
        }
        #endregion
        #region Options
        public static string Options
        {
            get { return GetString(ad.ajm.klw()); }
        }
        #endregion
        #region CreateCutorder
        /// <summary>
        /// Typed object like MultiSheetMode, so the same cast and reference-equality rules apply
        /// when a caller uses this text.
        /// </summary>
        public static object CreateCutorder
        {
            get { return GetString(ad.ajm.nnl()); }
        }
        #endregion
        #region NoBevelPartFound
        public static string NoBevelPartFound
        {
            get { return GetString(ad.ajm.nnm()); }
        }
        #endregion
        #region SeetsAddedMsg
        public static string SeetsAddedMsg
        {
            get { return GetString(ad.ajm.nnn()); }
        }
        #endregion
        #region FloatingLicenseCheckedOut
        public static string FloatingLicenseCheckedOut
        {
            get { return GetString(ad.ajm.nno()); }
        }
        #endregion
        #region ShowOnOpen
        public static string ShowOnOpen
        {
            get { return GetString(ad.ajm.nnp()); }
        }
        #endregion
        #region DrawingNote
        public static string DrawingNote
        {
            get { return GetString(ad.ajm.nnq()); }
        }
        #endregion
        #region ToggleColor
        public static string ToggleColor
        {
            get { return GetString(ad.ajm.nnr()); }
        }
        #endregion
        #region CenterHoles
        public static string CenterHoles
        {
            get { return GetString(ad.ajm.nns()); }
        }
        #endregion
        #region Subscription
        public static string Subscription
        {
            get { return GetString(ad.ajm.nnt()); }
        }
        #endregion
        #region PartBoxes
        /// <summary>
        /// Also typed object, so a caller that needs a string must cast it or call ToString(), and
        /// == against a string compares references.
        /// </summary>
        public static object PartBoxes
        {
            get { return GetString(ad.ajm.nnu()); }
        }
        #endregion
        #region AddOtherObjects
        public static string AddOtherObjects
        {
            get { return GetString(ad.ajm.nnv()); }
        }
        #endregion
        #region ControlTangent
        public static string ControlTangent
        {
            get { return GetString(ad.ajm.nnw()); }
        }
        #endregion
        #region ToolpathToolSetup
        public static string ToolpathToolSetup
        {
            get { return GetString(ad.ajm.nnx()); }
        }
        #endregion
        #region InstallNightlyBuildQ
        public static string InstallNightlyBuildQ
        {
            get { return GetString(ad.ajm.nny()); }
        }
        #endregion
        #region InstallLatestVersionQ
        public static string InstallLatestVersionQ
        {
            get { return GetString(ad.ajm.nnz()); }
        }
        #endregion
        #region PickInsideArea
        public static string PickInsideArea
        {
            get { return GetString(ad.ajm.noa()); }
        }
        #endregion
        #region ColoredSheets
        public static string ColoredSheets
        {
            get { return GetString(ad.ajm.nob()); }
        }
        #endregion
        #region SheetColor
        public static string SheetColor
        {
            get { return GetString(ad.ajm.noc()); }
        }
        #endregion
        #region MatStandardWarning
        public static string MatStandardWarning
        {
            get { return GetString(ad.ajm.noe()); }
        }
        #endregion
        #region ActiveRestSheetMsg
        public static string ActiveRestSheetMsg
        {
            get { return GetString(ad.ajm.nof()); }
        }
        #endregion
        #region DeleteDBMsg
        public static string DeleteDBMsg
        {
            get { return GetString(ad.ajm.nog()); }
        }
        #endregion
        #region RestoreView
        public static string RestoreView
        {
            get { return GetString(ad.ajm.noh()); }
        }
        #endregion
        #region SaveView
        public static string SaveView
        {
            get { return GetString(ad.ajm.noi()); }
        }
        #endregion
        #region FlatMode
        public static string FlatMode
        {
            get { return GetString(ad.ajm.noj()); }
        }
        #endregion
        #region ClosestView
        public static string ClosestView
        {
            get { return GetString(ad.ajm.nok()); }
        }
        #endregion
        #region SketchView
        public static string SketchView
        {
            get { return GetString(ad.ajm.nol()); }
        }
        #endregion
        #region ModelVisible
        public static string ModelVisible
        {
            get { return GetString(ad.ajm.nom()); }
        }
        #endregion
        #region ToolpathsVisible
        public static string ToolpathsVisible
        {
            get { return GetString(ad.ajm.non()); }
        }
        #endregion
        #region CurvesVisible
        public static string CurvesVisible
        {
            get { return GetString(ad.ajm.noo()); }
        }
        #endregion
        #region RapidsVisible
        public static string RapidsVisible
        {
            get { return GetString(ad.ajm.nop()); }
        }
        #endregion
        #region GridVisible
        public static string GridVisible
        {
            get { return GetString(ad.ajm.noq()); }
        }
        #endregion
        #region ZeroPointVisible
        public static string ZeroPointVisible
        {
            get { return GetString(ad.ajm.nor()); }
        }
        #endregion
        #region DataPointsVisible
        public static string DataPointsVisible
        {
            get { return GetString(ad.ajm.nos()); }
        }
        #endregion
        #region TableVisible
        public static string TableVisible
        {
            get { return GetString(ad.ajm.nou()); }
        }
        #endregion
        #region FixtureVisible
        public static string FixtureVisible
        {
            get { return GetString(ad.ajm.nov()); }
        }
        #endregion
        #region MeshFaceSelection
        public static string MeshFaceSelection
        {
            get { return GetString(ad.ajm.now()); }
        }
        #endregion
        #region Ortho
        public static string Ortho
        {
            get { return GetString(ad.ajm.nox()); }
        }
        #endregion
        #region ObjectSnap
        public static string ObjectSnap
        {
            get { return GetString(ad.ajm.noy()); }
        }
        #endregion
        #region PerspectiveProjection
        public static string PerspectiveProjection
        {
            get { return GetString(ad.ajm.jhi()); }
        }
        #endregion
        #region OrthographicProjection
        public static string OrthographicProjection
        {
            get { return GetString(ad.ajm.noz()); }
        }
        #endregion
        #region DisplayAccuracyNormal
        public static string DisplayAccuracyNormal
        {
            get { return GetString(ad.ajm.npa()); }
        }
        #endregion
        #region DisplayAccuracyHigh
        public static string DisplayAccuracyHigh
        {
            get { return GetString(ad.ajm.npb()); }
        }
        #endregion
        #region DisplayAccuracyExtraHigh
        public static string DisplayAccuracyExtraHigh
        {
            get { return GetString(ad.ajm.npc()); }
        }
        #endregion
        #region QuickScale
        public static string QuickScale
        {
            get { return GetString(ad.ajm.npd()); }
        }
        #endregion
        #region VeinsMatching
        public static string VeinsMatching
        {
            get { return GetString(ad.ajm.npe()); }
        }
        #endregion
        #region UserData
        public static string UserData
        {
            get { return GetString(ad.ajm.npf()); }
        }
        #endregion

        /// <summary>
        /// This is the single point where every property's key reaches Translator.
        /// Whatever that lookup does for an unknown key or a missing language is what every
        /// property returns.
        /// </summary>
        private static string GetString(string str)
        {
            // The key is forwarded unchanged, with no check or fallback of its own. Whatever
            // Translator.GetString returns for a key, including any null, reaches every property's
            // caller as is.
            return Translator.GetString(str);
        }

        // Texts the callers ask for that have no key here: each is empty, as the texts' names are hidden strings.
        public static string AddPartButton { get { return ""; } }
        /// <summary>
        /// From here to rAJ, each getter returns a string literal directly. GetString, Translator
        /// and ad.ajm are never called, so the language in effect has no bearing on these values
        /// and no lookup takes place.
        /// </summary>
        public static string AddSheetsButton { get { return ""; } }
        public static string AddTo { get { return ""; } }
        public static string Addtoquicktoolbar { get { return ""; } }
        /// <summary>
        /// AllFiles is a literal, unlike the translated AllKnownFiles and AnyFile.
        /// </summary>
        public static string AllFiles { get { return ""; } }
        public static string AngleTube { get { return ""; } }
        public static string ArrowLength { get { return ""; } }
        public static string ArrowWidth { get { return ""; } }
        public static string Assuming { get { return ""; } }
        public static string AttachNestParts { get { return ""; } }
        public static string Basepoint { get { return ""; } }
        public static string Bends { get { return ""; } }
        public static string Bin_TmcadLibDLL { get { return ""; } }
        public static string BridgeState { get { return ""; } }
        public static string Busy_General { get { return ""; } }
        public static string CNSNest { get { return ""; } }
        public static string CNSNestAll { get { return ""; } }
        public static string CNSNestAllShortcut { get { return ""; } }
        public static string CNSNestAll_Desc { get { return ""; } }
        public static string CNS_NestPart { get { return ""; } }
        /// <summary>
        /// CircularClockwise and CircularCounterclockwise return literals, while CW and CCW further
        /// up are translated.
        /// </summary>
        public static string CircularClockwise { get { return ""; } }
        public static string CircularCounterclockwise { get { return ""; } }
        public static string Clcrc { get { return ""; } }
        public static string Cldcld { get { return ""; } }
        /// <summary>
        /// Clockwise is a literal; the translated counterpart in this class is CW.
        /// </summary>
        public static string Clockwise { get { return ""; } }
        public static string CommandTextAngle { get { return ""; } }
        public static string CommandTextCharMap { get { return ""; } }
        public static string CommandTextFont { get { return ""; } }
        public static string CommandTextHeight { get { return ""; } }
        public static string CommandTextXToggle { get { return ""; } }
        public static string CommandTextYToggle { get { return ""; } }
        public static string Content { get { return ""; } }
        /// <summary>
        /// CounterClockwise and Counterclockwise differ only in case and are two members. Both
        /// return the same literal, so either spelling gives the same result.
        /// </summary>
        public static string CounterClockwise { get { return ""; } }
        public static string Counterclockwise { get { return ""; } }
        public static string Data { get { return ""; } }
        public static string DecimalSeparator { get { return ""; } }
        public static string DefaultScale { get { return ""; } }
        public static string DefaultSpecialStyle { get { return ""; } }
        /// <summary>
        /// DeselectAll is a literal, while SelectAll is translated through nck.
        /// </summary>
        public static string DeselectAll { get { return ""; } }
        // Searched for with String.Replace, which takes no empty string: one zero char.
        public static string Dim_TextPlaceholder { get { return "\0"; } }
        /// <summary>
        /// Dist is a literal; Distance is the translated one.
        /// </summary>
        public static string Dist { get { return ""; } }
        public static string DoYouWantToChangeTheCurrentTable { get { return ""; } }
        public static string ERROR0027 { get { return ""; } }
        public static string ERROR0028 { get { return ""; } }
        public static string EditTextBox { get { return ""; } }
        /// <summary>
        /// EmptyString and Empty_string return the same literal and are not translated. The Empty
        /// property further up is a lookup through mqv.
        /// </summary>
        public static string EmptyString { get { return ""; } }
        public static string Empty_string { get { return ""; } }
        public static string ErrorCreatingFolder { get { return ""; } }
        public static string ErrorSixAxisSinglePart { get { return ""; } }
        public static string Exempt { get { return ""; } }
        public static string F00_25X25534550766 { get { return ""; } }
        public static string F00_25X25536445141 { get { return ""; } }
        public static string F00_25X25538454455 { get { return ""; } }
        public static string F00_25X255478367777 { get { return ""; } }
        public static string F00_25X753 { get { return ""; } }
        public static string F00_25X8408450 { get { return ""; } }
        public static string F00_25X849250 { get { return ""; } }
        public static string F1 { get { return ""; } }
        public static string FOL { get { return ""; } }
        public static string FORMAT_DOUBLEDIST { get { return ""; } }
        public static string Field { get { return ""; } }
        public static string FixTopology { get { return ""; } }
        public static string Formats { get { return ""; } }
        public static string Full { get { return ""; } }
        public static string Half { get { return ""; } }
        public static string Handle { get { return ""; } }
        public static string HoldShift { get { return ""; } }
        public static string LTF_H_S54C658D7D9438CF7 { get { return ""; } }
        public static string LastPointWasSet { get { return ""; } }
        public static string Lastpoint { get { return ""; } }
        public static string LeadInAndLeadOut { get { return ""; } }
        public static string LeadInLength { get { return ""; } }
        public static string LeadOutLength { get { return ""; } }
        public static string MachineCode_MachineTab_NonModelessForms_PointInput { get { return ""; } }
        public static string MachineCode_MachineTab_NonModelessForms_PolarArrayForm { get { return ""; } }
        public static string MachineCode_MachineTab_NonModelessForms_PropertyForm { get { return ""; } }
        public static string MachineDefaults { get { return ""; } }
        public static string Main_V { get { return ""; } }
        public static string MissingPartsForRenest { get { return ""; } }
        public static string ModelExtrude { get { return ""; } }
        public static string ModelExtrudeAdd { get { return ""; } }
        public static string ModelExtrudeRemove { get { return ""; } }
        public static string MouseLeftToUseCurrent { get { return ""; } }
        /// <summary>
        /// NONE is a literal and a separate member from the translated None, because C# names are
        /// case-sensitive.
        /// </summary>
        public static string NONE { get { return ""; } }
        public static string NextObjectClickOne2 { get { return ""; } }
        public static string No_Candidate { get { return ""; } }
        public static string NonMatchingCutDir { get { return ""; } }
        public static string NotImplemented { get { return ""; } }
        public static string Numpad { get { return ""; } }
        public static string ObjectsErr { get { return ""; } }
        /// <summary>
        /// OrPressEnter is a literal and is not the source of the translated texts that end in
        /// OrPressEnter further up.
        /// </summary>
        public static string OrPressEnter { get { return ""; } }
        public static string Overlap { get { return ""; } }
        public static string OverrideQuality { get { return ""; } }
        /// <summary>
        /// PLUS0 through PLUS9 all return the same literal, so none of the ten gives a different
        /// value from another.
        /// </summary>
        public static string PLUS0 { get { return ""; } }
        public static string PLUS1 { get { return ""; } }
        public static string PLUS2 { get { return ""; } }
        public static string PLUS3 { get { return ""; } }
        public static string PLUS4 { get { return ""; } }
        public static string PLUS5 { get { return ""; } }
        public static string PLUS6 { get { return ""; } }
        public static string PLUS7 { get { return ""; } }
        public static string PLUS8 { get { return ""; } }
        public static string PLUS9 { get { return ""; } }
        public static string PerformNest { get { return ""; } }
        public static string PickCurveForBridge { get { return ""; } }
        public static string PiercingType { get { return ""; } }
        public static string PlaneLVL { get { return ""; } }
        public static string PlaneLevel { get { return ""; } }
        public static string Poly { get { return ""; } }
        /// <summary>
        /// PressEnter is a literal, while PressESC further up is translated.
        /// </summary>
        public static string PressEnter { get { return ""; } }
        public static string Press_ENTER_to_accept { get { return ""; } }
        public static string ProcessErrorInvalidOutFolder { get { return ""; } }
        public static string REPORT_REPORT { get { return ""; } }
        public static string Region { get { return ""; } }
        public static string Removefromquicktoolbar { get { return ""; } }
        public static string SOFTWARE_Wow6432NodeTransMagic { get { return ""; } }
        public static string ScriptNotExists { get { return ""; } }
        /// <summary>
        /// SelectArc is a literal; SelectArcOrCircle is the translated text.
        /// </summary>
        public static string SelectArc { get { return ""; } }
        public static string SelectContour { get { return ""; } }
        public static string SelectEntities { get { return ""; } }
        public static string SelectLine { get { return ""; } }
        public static string SelectNonEmpty { get { return ""; } }
        public static string SelectPoly { get { return ""; } }
        public static string SelectSetOne { get { return ""; } }
        public static string SelectSetTwo { get { return ""; } }
        public static string SelectSheetsOnDrawing { get { return ""; } }
        public static string SetSpeedByThickness { get { return ""; } }
        public static string SetVerticalPiercing { get { return ""; } }
        public static string SheetValueScriptBuildInName { get { return ""; } }
        public static string SheetValueScriptIsNone { get { return ""; } }
        public static string Slash { get { return ""; } }
        public static string SpecifyAxis { get { return ""; } }
        public static string SuppressAsOtherObject { get { return ""; } }
        public static string SurfaceLVL { get { return ""; } }
        public static string Tab { get { return ""; } }
        public static string Tag { get { return ""; } }
        public static string TextGapEngLow { get { return ""; } }
        public static string TextSizeEngLow { get { return ""; } }
        public static string TiltedPiercing { get { return ""; } }
        public static string ToCloseShape { get { return ""; } }
        public static string ToleranceType { get { return ""; } }
        public static string TransMagicDll { get { return ""; } }
        public static string UnitXS2 { get { return ""; } }
        public static string UnitsAre { get { return ""; } }
        public static string UnitsAreNotKnown { get { return ""; } }
        public static string Us1 { get { return ""; } }
        /// <summary>
        /// Us1_name through Us5_name return the same literal, as does Us1, so the five names cannot
        /// be told apart by their values.
        /// </summary>
        public static string Us1_name { get { return ""; } }
        public static string Us2_name { get { return ""; } }
        public static string Us3_name { get { return ""; } }
        public static string Us4_name { get { return ""; } }
        public static string Us5_name { get { return ""; } }
        public static string UserConfigName { get { return ""; } }
        public static string UserConfigShowAll { get { return ""; } }
        public static string Wait { get { return ""; } }
        public static string WidthxLength { get { return ""; } }
        public static string WitnessLineOffsetEngLow { get { return ""; } }
        /// <summary>
        /// X and Y are literals, and code inside LTF that writes X or Y in an expression gets these
        /// properties.
        /// </summary>
        public static string X { get { return ""; } }
        public static string Y { get { return ""; } }
        public static string YourMachineDoesNotAppearToHaveTransMagicInstalled { get { return ""; } }
        /// <summary>
        /// ZeroAxis is a literal; ZAxis and ZeroPoint are the translated ones.
        /// </summary>
        public static string ZeroAxis { get { return ""; } }
        public static string ZeroSymbol { get { return ""; } }
        /// <summary>
        /// _Text is a literal and separate from Text, which is translated through mcr.
        /// </summary>
        public static string _Text { get { return ""; } }
        public static string dotbtn { get { return ""; } }
        public static string fik { get { return ""; } }
        public static string lat { get { return ""; } }
        public static string minusbtn { get { return ""; } }
        /// <summary>
        /// preferences is a literal. Preferences, with a capital letter, is the translated one.
        /// </summary>
        public static string preferences { get { return ""; } }
        public static string rAJ { get { return ""; } }

        /// <summary>
        /// The folder the program keeps the files of a kind in (the LISP sources: PathLSP).
        /// </summary>
        public static string GetSpecialRelativePath(LTFFileType type)
        {
            // The result is CoreAPI.PathLSP, read when the method is called, for every LTFFileType
            // value passed in.
            return CoreAPI.PathLSP;
        }
        #region Refresh
        public static string Refresh
        {
            // Refresh comes after the literal block but, unlike its neighbours, is looked up
            // through GetString like the properties above.
            get { return GetString(ad.ajm.zwhd()); }
        }
        #endregion

        /// <summary>
        /// A text given in English, in the current language (as it is when the table has none).
        /// </summary>
        public static string _(string text)
        {
            // The caller's text is the key itself rather than a string from an ad.ajm call. Two
            // call sites passing identical text therefore share one table entry, and text that
            // differs by a single character is a different key.
            return GetString(text);
        }
        /// <summary>
        /// CNSSettingsTitle and Insert are literals like the block above. Insert is not looked up,
        /// though InsertBlock (mtp) and InsertFilename (mtq) are.
        /// </summary>
        public static string CNSSettingsTitle { get { return ""; } }
        public static string Insert { get { return ""; } }
    }
}
