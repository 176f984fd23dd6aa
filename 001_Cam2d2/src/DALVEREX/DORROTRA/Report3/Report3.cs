using System.IO;

namespace DALVEREX.DORROTRA.Report3
{
    /// <summary>
    /// The report generator's fixed names: the empty "no value", unit and path separators, where
    /// report templates are kept (Shared/reports/NAME/NAME.igtxd, as Report3Form's default
    /// template), the organizer database the extra part columns come from, and the user settings'
    /// sections and keys.
    /// </summary>
    internal static class Core
    {
        public const string Ignore = "";
        public const string Sep = "/";
        public const string SepLength = " ";
        public const string DrSep = @"\";
        public const string PathReport = @"reports\";
        public const string PathDefExt = ".igtxd";
        public const string PathJobImages = @"reports\jobimages\";
        public const string ReportName = "report" + PathDefExt;
        public const string FileProject = "organizer.mdb";
        public const string Toolset = "Toolset";
        public const string DefaultPlotstyle = "DEFAULT";

        public const string RegSection = "Report3";
        public const string SetupReports = "Report3.Templates";
        public const string RegPlotName = "PlotStyle";
        public const string RegTileSection = "Report3.Tiles";
        public const string RegTileRows = "Rows";
        public const string RegTileCount = "Count";
        public const string RegTileWidth = "Width";
        public const string RegTileHeight = "Height";
        public const string RegTileX = "X";
        public const string RegTileY = "Y";
    }

    /// <summary>
    /// The report designer's names: the main table of the report's data set and the key columns
    /// that link the other tables to it (those that RunReport3 makes), and the font of the table
    /// format previews.
    /// </summary>
    internal static class Constants
    {
        public const string RepMainTable = DataStruct2.TableReport;
        public const string RepPk = DataStruct2.IdField;
        public const string RepFk = DataStruct2.IdReportDB;
        public const string StandardFont = "Arial";
    }
}

namespace DALVEREX.DORROTRA.Report3
{
    /// <summary>
    /// The names in the report data set RunReport3 builds: its tables ("Table..." names the
    /// table) and their columns, which report templates name as merge fields; and the organizer's
    /// queries and columns (a part's Drawings row by its DBID, the PartInfo rows naming its extra
    /// columns; the ImportPart names without an organizer column read as empty).
    /// </summary>
    internal static class DataStruct2
    {
        public const string AllPartsHeight = "AllPartsHeight";
        public const string AllPartsWidth = "AllPartsWidth";
        public const string ColDate = "ColDate";
        public const string ColPartSheetCopies = "ColPartSheetCopies";
        public const string Cost = "Cost";
        public const string CostCurrency = "CostCurrency";
        public const string CostDecimals = "CostDecimals";
        public const string CostDistance = "CostDistance";
        public const string CostLength = "CostLength";
        public const string CostPerFoot = "CostPerFoot";
        public const string CostPerMeter = "CostPerMeter";
        public const string CutCost = "CutCost";
        public const string CuttingLengthCost = "CuttingLengthCost";
        public const string CuttingTimeCost = "CuttingTimeCost";
        public const string DrawingName = "DrawingName";
        public const string DrawingPath = "DrawingPath";
        public const string DrawingUnit = "DrawingUnit";
        public const string DrillTimeCost = "DrillTimeCost";
        public const string ExtendedPrefix = "Ext_";
        public const string FilterComment = "FilterComment";
        public const string HandlingCost = "HandlingCost";
        public const string HasBeenEdited = "HasBeenEdited";
        public const string HeadImage = "Image";
        public const string HourCost = "HourCost";
        public const string IdField = "IdField";
        public const string IdPart = "IdPart";
        public const string IdReportDB = "IdReportDB";
        public const string ImportPartArvikaDateCol = Organizer.Strings.Date;
        public const string ImportPartCustomerCol = Organizer.Strings.Customer;
        public const string ImportPartEditedCol = "ImportPartEditedCol";
        public const string ImportPartIdCol = Organizer.Strings.Id;
        public const string ImportPartInviCopiesCol = "ImportPartInviCopiesCol";
        public const string ImportPartMatCol = Organizer.Strings.Material;
        public const string ImportPartModifiedCol = "ImportPartModifiedCol";
        public const string ImportPartNameCol = Organizer.Strings.PartName;
        public const string ImportPartPOSTCol = "ImportPartPOSTCol";
        public const string ImportPartParentIdCol = "ImportPartParentIdCol";
        public const string ImportPartPartCopiesCol = Organizer.Strings.Quantity;
        public const string ImportPartQtyWeightCol = "ImportPartQtyWeightCol";
        public const string ImportPartQualCol = Organizer.Strings.Quality;
        public const string ImportPartThickCol = Organizer.Strings.Thickness;
        public const string ImportPartTotalInviCopiesCol = "ImportPartTotalInviCopiesCol";
        public const string InchString = "InchString";
        public const string InlayMat = "InlayMat";
        public const string InlayTotArea = "InlayTotArea";
        public const string JobAllCutArea = "JobAllCutArea";
        public const string JobAllCutWeight = "JobAllCutWeight";
        public const string JobAllMaxArea = "JobAllMaxArea";
        public const string JobAllMaxWeight = "JobAllMaxWeight";
        public const string JobAllMinArea = "JobAllMinArea";
        public const string JobAllMinWeight = "JobAllMinWeight";
        public const string JobAllSizeArea = "JobAllSizeArea";
        public const string JobAllSizeWeight = "JobAllSizeWeight";
        public const string JobCuttingLength = "JobCuttingLength";
        public const string JobCuttingTime = "JobCuttingTime";
        public const string JobDrillTime = "JobDrillTime";
        public const string JobHandlingTime = "JobHandlingTime";
        public const string JobMarkingLength = "JobMarkingLength";
        public const string JobMarkingTime = "JobMarkingTime";
        public const string JobMaxFeed = "JobMaxFeed";
        public const string JobMinFeed = "JobMinFeed";
        public const string JobOptFeed = "JobOptFeed";
        public const string JobOther1Time = "JobOther1Time";
        public const string JobOther2Time = "JobOther2Time";
        public const string JobOther3Time = "JobOther3Time";
        public const string JobPierceCount = "JobPierceCount";
        public const string JobPiercingLength = "JobPiercingLength";
        public const string JobPiercingTime = "JobPiercingTime";
        public const string JobRapidLength = "JobRapidLength";
        public const string JobRapidTime = "JobRapidTime";
        public const string JobSVGImage = "JobSVGImage";
        public const string JobSandWeight = "JobSandWeight";
        public const string JobSensorTime = "JobSensorTime";
        public const string JobTotalHours = "JobTotalHours";
        public const string JobTotalMinutes = "JobTotalMinutes";
        public const string JobTotalTime = "JobTotalTime";
        public const string MacNameCol = Organizer.Strings.Machine;
        public const string MachineAbrasive = "MachineAbrasive";
        public const string MachineMixingTube = "MachineMixingTube";
        public const string MachineOrifice = "MachineOrifice";
        public const string MachinePostDefined = "MachinePostDefined";
        public const string MachinePostProcessor = "MachinePostProcessor";
        public const string MarkingTimeCost = "MarkingTimeCost";
        public const string MatCost = "MatCost";
        public const string MatCuttingAbrasive = "MatCuttingAbrasive";
        public const string MatCuttingPressure = "MatCuttingPressure";
        public const string MatFlowLbs = "MatFlowLbs";
        public const string MatNameCol = "MatNameCol";
        public const string MatPiercingAbrasive = "MatPiercingAbrasive";
        public const string MatPiercingPressure = "MatPiercingPressure";
        public const string MaterialID = "MaterialID";
        public const string MaterialName = "MaterialName";
        public const string MillimeterString = "MillimeterString";
        public const string NCFile = "NCFile";
        public const string NCFileCreationDate = "NCFileCreationDate";
        public const string NCFileName = "NCFileName";
        public const string Name = "Name";
        public const string NestArea = "NestArea";
        public const string NestID = "NestID";
        public const string NestIndex = "NestIndex";
        public const string ObjectVariables = "ObjectVariables";
        public const string OriginalIdField = "OriginalIdField";
        public const string OtherCost1 = "OtherCost1";
        public const string OtherCost2 = "OtherCost2";
        public const string OtherCost3 = "OtherCost3";
        public const string PartCopies = "PartCopies";
        public const string PartCustomer = "PartCustomer";
        public const string PartDBIndex = "PartDBIndex";
        public const string PartForceYieldPercentage = "PartForceYieldPercentage";
        public const string PartInfoSelect = "SELECT * FROM PartInfo";
        public const string PartLastChanged = "PartLastChanged";
        public const string PartNameNum = "PartNameNum";
        public const string PartNodeCount = "PartNodeCount";
        public const string PartParentId = "PartParentId";
        public const string PartPierceCount = "PartPierceCount";
        public const string PartTotArea = "PartTotArea";
        public const string PartTotLength = "PartTotLength";
        public const string PartTotUsedArea = "PartTotUsedArea";
        public const string PartTotUsedLength = "PartTotUsedLength";
        public const string PartTotUsedWeight = "PartTotUsedWeight";
        public const string PartTotWeight = "PartTotWeight";
        public const string PartUnitArea = "PartUnitArea";
        public const string PartUnitHeight = "PartUnitHeight";
        public const string PartUnitLength = "PartUnitLength";
        public const string PartUnitWeight = "PartUnitWeight";
        public const string PartUnitWidth = "PartUnitWidth";
        public const string PartitionUser1Default = "PartitionUser1Default";
        public const string PartitionUser2Default = "PartitionUser2Default";
        public const string PartitionUser3Default = "PartitionUser3Default";
        public const string PartitionUser4Default = "PartitionUser4Default";
        public const string PartitionUser5Default = "PartitionUser5Default";
        public const string PartsWhere = "SELECT * FROM Drawings WHERE " + Organizer.Strings.PartDBID + " = ";
        public const string PierceCost = "PierceCost";
        public const string PierceCurrent = "PierceCurrent";
        public const string PiercingTimeCost = "PiercingTimeCost";
        public const string ProdBridge = "ProdBridge";
        public const string ProdCutArea = "ProdCutArea";
        public const string ProdCutLength = "ProdCutLength";
        public const string ProdCutWeight = "ProdCutWeight";
        public const string ProdLoads = "ProdLoads";
        public const string ProdPunch = "ProdPunch";
        public const string ProdSafe = "ProdSafe";
        public const string Quality = "Quality";
        public const string QualityDensity = "QualityDensity";
        public const string QualityName = "QualityName";
        public const string QualityThickness = "QualityThickness";
        public const string RapidTimeCost = "RapidTimeCost";
        public const string Reference = "Reference";
        public const string ScrapArea = "ScrapArea";
        public const string ScrapTotArea = "ScrapTotArea";
        public const string ScrapWeight = "ScrapWeight";
        public const string SensorTimeCost = "SensorTimeCost";
        public const string SensorTimeDistanceCost = "SensorTimeDistanceCost";
        public const string Setname = "Setname";
        public const string SheetCollarWidth = "SheetCollarWidth";
        public const string SheetFullHeight = "SheetFullHeight";
        public const string SheetFullWidth = "SheetFullWidth";
        public const string SheetInvHeight = "SheetInvHeight";
        public const string SheetInvTotArea = "SheetInvTotArea";
        public const string SheetInvTotCost = "SheetInvTotCost";
        public const string SheetInvTotLength = "SheetInvTotLength";
        public const string SheetInvTotScrapArea = "SheetInvTotScrapArea";
        public const string SheetInvTotScrapCost = "SheetInvTotScrapCost";
        public const string SheetInvTotScrapWeight = "SheetInvTotScrapWeight";
        public const string SheetInvTotUnusedArea = "SheetInvTotUnusedArea";
        public const string SheetInvTotUnusedCost = "SheetInvTotUnusedCost";
        public const string SheetInvTotUnusedWeight = "SheetInvTotUnusedWeight";
        public const string SheetInvTotUsedArea = "SheetInvTotUsedArea";
        public const string SheetInvTotUsedCost = "SheetInvTotUsedCost";
        public const string SheetInvTotUsedWeight = "SheetInvTotUsedWeight";
        public const string SheetInvTotWeight = "SheetInvTotWeight";
        public const string SheetInvWidth = "SheetInvWidth";
        public const string SheetPartAllCuttingLength = "SheetPartAllCuttingLength";
        public const string SheetPartTotArea = "SheetPartTotArea";
        public const string SheetPartTotCuttingLength = "SheetPartTotCuttingLength";
        public const string SheetPartTotLength = "SheetPartTotLength";
        public const string SheetPartTotTime = "SheetPartTotTime";
        public const string SheetPartTotWeight = "SheetPartTotWeight";
        public const string Storage = "Storage";
        public const string TableAllParts = "AllParts";
        public const string TableCost = "Cost";
        public const string TableExtSub = "ExtSub";
        public const string TableInlay = "Inlay";
        public const string TableInlayPart = "InlayPart";
        public const string TableInlayPartTranslation = "InlayPartTranslation";
        public const string TableInlayPartUnits = "InlayPartUnits";
        public const string TableInlayProduct = "InlayProduct";
        public const string TableInlayProductTranslation = "InlayProductTranslation";
        public const string TableInlayProductUnits = "InlayProductUnits";
        public const string TableInventory = "Inventory";
        public const string TableInventoryTranslation = "InventoryTranslation";
        public const string TableInventoryUnits = "InventoryUnits";
        public const string TableJob = "Job";
        public const string TableMachine = "Machine";
        public const string TableMaterial = "Material";
        public const string TableNest = "Nest";
        public const string TableOrgMachine = "OrgMachine";
        public const string TableOrgMat = "OrgMat";
        public const string TableOrgTranslation = "OrgTranslation";
        public const string TableOrgUnits = "OrgUnits";
        public const string TableOrganizer = "Organizer";
        public const string TablePartMachine = "PartMachine";
        public const string TablePartMat = "PartMat";
        public const string TablePartOrg = "PartOrg";
        public const string TablePartSimInfo = "PartSimInfo";
        public const string TablePartTranslation = "PartTranslation";
        public const string TablePartUnits = "PartUnits";
        public const string TableParts = "Parts";
        public const string TableReport = "Report";
        public const string TableReportAllParts = "ReportAllParts";
        public const string TableReportCost = "ReportCost";
        public const string TableReportExtSubs = "ReportExtSubs";
        public const string TableReportInlayParts = "ReportInlayParts";
        public const string TableReportInlayProducts = "ReportInlayProducts";
        public const string TableReportInlays = "ReportInlays";
        public const string TableReportJob = "ReportJob";
        public const string TableReportMachine = "ReportMachine";
        public const string TableReportMaterial = "ReportMaterial";
        public const string TableReportNest = "ReportNest";
        public const string TableReportOrganizer = "ReportOrganizer";
        public const string TableReportParts = "ReportParts";
        public const string TableReportSheet = "ReportSheet";
        public const string TableReportSheetInventory = "ReportSheetInventory";
        public const string TableReportSheetParts = "ReportSheetParts";
        public const string TableReportSheetReport = "ReportSheetReport";
        public const string TableReportSheetReportSummary = "ReportSheetReportSummary";
        public const string TableReportSimInfo = "ReportSimInfo";
        public const string TableReportTools = "ReportTools";
        public const string TableReportTranslation = "ReportTranslation";
        public const string TableReportUnits = "ReportUnits";
        public const string TableSheet = "Sheet";
        public const string TableSheetMachine = "SheetMachine";
        public const string TableSheetMat = "SheetMat";
        public const string TableSheetParts = "SheetParts";
        public const string TableSheetPartsUnits = "SheetPartsUnits";
        public const string TableSheetReport = "SheetReport";
        public const string TableSheetReportSummary = "SheetReportSummary";
        public const string TableSheetReportSummaryUnits = "SheetReportSummaryUnits";
        public const string TableSheetReportUnits = "SheetReportUnits";
        public const string TableSheetTranslation = "SheetTranslation";
        public const string TableSheetUnits = "SheetUnits";
        public const string TableSheets2Sheets = "Sheets2Sheets";
        public const string TableSimInfo = "SimInfo";
        public const string TableSimInfoMachine = "SimInfoMachine";
        public const string TableSimInfoMat = "SimInfoMat";
        public const string TableSimInfoTranslation = "SimInfoTranslation";
        public const string TableSimInfoUnits = "SimInfoUnits";
        public const string TableTools = "Tools";
        public const string TableTranslation = "Translation";
        public const string TableUnits = "Units";
        public const string TemplateName = "TemplateName";
        public const string Thickness = "Thickness";
        public const string ToolDiameter = "ToolDiameter";
        public const string ToolSet = "ToolSet";
        public const string TotCost = "TotCost";
        public const string TotCutCost = "TotCutCost";
        public const string TotCuttingLength = "TotCuttingLength";
        public const string TotCuttingTime = "TotCuttingTime";
        public const string TotDrillTime = "TotDrillTime";
        public const string TotHandlingCost = "TotHandlingCost";
        public const string TotHandlingTime = "TotHandlingTime";
        public const string TotMarkingLength = "TotMarkingLength";
        public const string TotMarkingTime = "TotMarkingTime";
        public const string TotMatCost = "TotMatCost";
        public const string TotOther1Time = "TotOther1Time";
        public const string TotOther2Time = "TotOther2Time";
        public const string TotOther3Time = "TotOther3Time";
        public const string TotOtherCost1 = "TotOtherCost1";
        public const string TotOtherCost2 = "TotOtherCost2";
        public const string TotOtherCost3 = "TotOtherCost3";
        public const string TotPierceCount = "TotPierceCount";
        public const string TotPiercingLength = "TotPiercingLength";
        public const string TotPiercingTime = "TotPiercingTime";
        public const string TotRapidLength = "TotRapidLength";
        public const string TotRapidTime = "TotRapidTime";
        public const string TotSensorTime = "TotSensorTime";
        public const string TotSheetArea = "TotSheetArea";
        public const string TotSheetCost = "TotSheetCost";
        public const string TotSheetWeight = "TotSheetWeight";
        public const string TotTotCost = "TotTotCost";
        public const string TotTotalHours = "TotTotalHours";
        public const string TotTotalTime = "TotTotalTime";
        public const string TotalNestOptions = "TotalNestOptions";
        public const string UsageScrap = "UsageScrap";
        public const string User1 = "User1";
        public const string User2 = "User2";
        public const string User3 = "User3";
        public const string User4 = "User4";
        public const string User5 = "User5";
        public const string Username = "Username";
        public const string YieldPercentage = "YieldPercentage";
    }
}

namespace DALVEREX.DORROTRA.Report3
{
    /// <summary>
    /// A report template's LISP script, kept beside the template with the extension .lsp; run by
    /// RunReport3 before the report is shown.
    /// </summary>
    internal static class ReportScriptForm
    {
        /// <summary>
        /// The script text, or Core.Ignore when the template has none.
        /// </summary>
        public static string LoadScript(string template)
        {
            string file = Path.ChangeExtension(template, ".lsp");
            return File.Exists(file) ? File.ReadAllText(file) : Core.Ignore;
        }
    }
}

namespace DALVEREX.DORROTRA.Report3
{
    /// <summary>
    /// The marks of a table design saved as text (TableFormat.Save/Load): Sub ends each part (the
    /// name, then each cell format), Separator parts a cell format's values; a Separator in the
    /// name is saved as SeparatorReplacement.
    /// </summary>
    internal static class XElem
    {
        public const string Sub = "\n";
        public const string Separator = ";";
        public const string SeparatorReplacement = ",";
    }
}
