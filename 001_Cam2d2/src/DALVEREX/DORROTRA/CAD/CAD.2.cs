
namespace DALVEREX.DORROTRA.CAD
{
    /// <summary>
    /// A hidden-string holder (like ad.ajm): its strings are not in the sources; each accessor gives an empty string.
    /// </summary>
    public static class NY
    {
        public static string CH0() { return ""; }
        public static string CH1() { return ""; }
        public static string CH10() { return ""; }
        public static string CH140() { return ""; }
        public static string CH155() { return ""; }
        public static string CH156() { return ""; }
        public static string CH157() { return ""; }
        public static string CH158() { return ""; }
        public static string CH159() { return ""; }
        public static string CH160() { return ""; }
        public static string CH161() { return ""; }
        public static string CH162() { return ""; }
        public static string CH163() { return ""; }
        public static string CH164() { return ""; }
        public static string CH165() { return ""; }
        public static string CH166() { return ""; }
        public static string CH167() { return ""; }
        public static string CH168() { return ""; }
        public static string CH169() { return ""; }
        public static string CH170() { return ""; }
        public static string CH171() { return ""; }
        public static string CH172() { return ""; }
        public static string CH173() { return ""; }
        public static string CH174() { return ""; }
        public static string CH175() { return ""; }
        public static string CH176() { return ""; }
        public static string CH177() { return ""; }
        public static string CH178() { return ""; }
        public static string CH179() { return ""; }
        public static string CH18() { return ""; }
        public static string CH180() { return ""; }
        public static string CH181() { return ""; }
        public static string CH182() { return ""; }
        public static string CH183() { return ""; }
        public static string CH184() { return ""; }
        public static string CH185() { return ""; }
        public static string CH186() { return ""; }
        public static string CH187() { return ""; }
        public static string CH188() { return ""; }
        public static string CH189() { return ""; }
        public static string CH19() { return ""; }
        public static string CH191() { return ""; }
        public static string CH192() { return ""; }
        public static string CH193() { return ""; }
        public static string CH194() { return ""; }
        public static string CH195() { return ""; }
        public static string CH196() { return ""; }
        public static string CH197() { return ""; }
        public static string CH198() { return ""; }
        public static string CH199() { return ""; }
        public static string CH200() { return ""; }
        public static string CH201() { return ""; }
        public static string CH202() { return ""; }
        public static string CH203() { return ""; }
        public static string CH204() { return ""; }
        public static string CH205() { return ""; }
        public static string CH206() { return ""; }
        public static string CH207() { return ""; }
        public static string CH208() { return ""; }
        public static string CH209() { return ""; }
        public static string CH210() { return ""; }
        public static string CH211() { return ""; }
        public static string CH212() { return ""; }
        public static string CH213() { return ""; }
        public static string CH214() { return ""; }
        public static string CH215() { return ""; }
        public static string CH216() { return ""; }
        public static string CH217() { return ""; }
        public static string CH218() { return ""; }
        public static string CH219() { return ""; }
        public static string CH22() { return ""; }
        public static string CH220() { return ""; }
        public static string CH221() { return ""; }
        public static string CH222() { return ""; }
        public static string CH223() { return ""; }
        public static string CH224() { return ""; }
        public static string CH23() { return ""; }
        public static string CH25() { return ""; }
        public static string CH28() { return ""; }
        public static string CH29() { return ""; }
        public static string CH3() { return ""; }
        public static string CH4() { return ""; }
        public static string CH5() { return ""; }
        public static string CH6() { return ""; }
        public static string CH7() { return ""; }
        public static string CH9() { return ""; }
    }
}

namespace DALVEREX.DORROTRA.ServiceReference1
{
    // The request and response messages of the change-log web service (ChangeLogSoap in cad.cs).
    // The program calls none of its operations, so the messages carry nothing more.

    [System.ServiceModel.MessageContract] public class ReadCommandLogRequest { }
    [System.ServiceModel.MessageContract] public class ReadCommandLogResponse { }
    [System.ServiceModel.MessageContract] public class ReadDatabaseRequest { }
    [System.ServiceModel.MessageContract] public class ReadDatabaseResponse { }
    [System.ServiceModel.MessageContract] public class ReadDatabaseSubRequest { }
    [System.ServiceModel.MessageContract] public class ReadDatabaseSubResponse { }
    [System.ServiceModel.MessageContract] public class ReadLTFRequest { }
    [System.ServiceModel.MessageContract] public class ReadLTFResponse { }
    [System.ServiceModel.MessageContract] public class WriteDatabaseRequest { }
    [System.ServiceModel.MessageContract] public class WriteDatabaseResponse { }
    [System.ServiceModel.MessageContract] public class WriteDatabaseListRequest { }
    [System.ServiceModel.MessageContract] public class WriteDatabaseListResponse { }
    [System.ServiceModel.MessageContract] public class LastIDRequest { }
    [System.ServiceModel.MessageContract] public class LastIDResponse { }
}

namespace DALVEREX.DORROTRA.CAD
{
    // More hidden-string holders of the same kind as ad.ajm and NY, named by the CAD files: their
    // strings are not in the sources, so each member the callers name holds an empty string.
    public static class Encryption
    {
        public static readonly string AllSpacing = "";
        public static readonly string AutoName = "";
        public static readonly string Colon = "";
        public static readonly string DoText = "";
        public static readonly string EmpryString = "";
        public static readonly string EntityTag = "";
        public static readonly string HatchUnique = "";
        public static readonly string Image = "";
        public static readonly string ImageCursor = "";
        public static readonly string Import = "";
        public static readonly string InitialDirectory = "";
        public static readonly string Join = "";
        public static readonly string Lengthen = "";
        public static readonly string Line = "";
        public static readonly string PatternSolid = "";
        public static readonly string RealTTF = "";
        public static readonly string RescaleImage = "";
        public static readonly string SideBySide = "";
        public static readonly string Star = "";
        public static readonly string StarDotStar = "";
        public static readonly string TextHeight = "";
        public static readonly string UCPath = "";
        public static readonly string UserPath_Img = "";
    }
    public static class G
    {
        public static readonly string AA = "";
        public static readonly string AC = "";
        public static readonly string AL = "";
        public static readonly string AP = "";
        public static readonly string CC = "";
        public static readonly string CL = "";
        public static readonly string CP = "";
        public static readonly string DefaultText = "";
        public static readonly string LL = "";
        public static readonly string LP = "";
        public static readonly string PP = "";
        public static readonly string SmartDimension = "";
        public static readonly string aligned = "";
        public static readonly string auto_alignment = "";
        public static readonly string undo = "";
        public static readonly string vertical_alignment = "";
    }
    public static class XmlNames
    {
        public static readonly string BINARIES = "";
        public static readonly string ID = "";
        public static readonly string IMG_MATRIX = "";
        public static readonly string PICTURE = "";
        public static readonly string X = "";
        public static readonly string X1 = "";
        public static readonly string X2 = "";
        public static readonly string Y = "";
        public static readonly string Y1 = "";
        public static readonly string Y2 = "";
    }
    public static class LFS
    {
        public static readonly string ENTITY_HEIGHTFIELD_COLOSTOP_COUNT = "";
        public static readonly string ENTITY_HEIGHTFIELD_COLOSTOP_KEY = "";
        public static readonly string ENTITY_HEIGHTFIELD_COLOSTOP_VALUE = "";
        public static readonly string ENTITY_HEIGHTFIELD_DATA = "";
        public static readonly string ENTITY_HEIGHTFIELD_HEIGHT = "";
        public static readonly string ENTITY_HEIGHTFIELD_NUM_POINTS_X = "";
        public static readonly string ENTITY_HEIGHTFIELD_NUM_POINTS_Y = "";
        public static readonly string ENTITY_HEIGHTFIELD_WIDTH = "";
        public static readonly string ENTITY_HEIGHTFIELD_X = "";
        public static readonly string ENTITY_HEIGHTFIELD_Y = "";
    }
    public static class AttribNames
    {
        public static readonly string Area = "";
        public static readonly string BadReferenceToArray = "";
        public static readonly string Bulges = "";
        public static readonly string Clockwise = "";
        public static readonly string Close = "";
        public static readonly string Closed = "";
        public static readonly string EdgeCount = "";
        public static readonly string End = "";
        public static readonly string Points = "";
        public static readonly string Reverse = "";
        public static readonly string Start = "";
    }
    public static class LTA
    {
        public static readonly string End = "";
        public static readonly string Length = "";
        public static readonly string Start = "";
    }
    public static class CmdOptionsID
    {
        public static readonly string IDC_CLOSE = "";
        public static readonly string IDC_UNDO = "";
    }
    public static class ExtendedCommandsHandler
    {
        public static readonly string CuttingEdges = "";
        public static readonly string Fence = "";
        public static readonly string Undo = "";
    }
    public static class Translation
    {
        public static readonly string CmdOptionBegin = "";
        public static readonly string CmdOptionChanged = "";
        public static readonly string CurveInputMode = "";
        public static readonly string NumberInputMode = "";
    }
    public static class _Tr
    {
        public static string _(string key) { return Translator.GetString(key); }
    }
    public static class cadtext
    {
        public static string iym() { return ""; }
        public static string ykv() { return ""; }
        public static string ykw() { return ""; }
        public static string ykx() { return ""; }
        public static string yky() { return ""; }
        public static string ykz() { return ""; }
        public static string yla() { return ""; }
        public static string zln() { return ""; }
        public static string zlo() { return ""; }
        public static string zlp() { return ""; }
        public static string zlq() { return ""; }
        public static string zlr() { return ""; }
        public static string zls() { return ""; }
        public static string zlt() { return ""; }
    }
    public static class zFaUM
    {
        public static class SGs
        {
            public static string CompileLiteralString(string s) { return ""; }
        }
    }
    public class StandardStrings
    {
        public static readonly StandardStrings CurrentResource = new StandardStrings();
        public string BMP { get { return ""; } }
        public string HFFilter { get { return ""; } }
        public string IGES { get { return ""; } }
        public string JPG { get { return ""; } }
        public string PNG { get { return ""; } }
        public string STEP3D { get { return ""; } }
        public string STEPS { get { return ""; } }
        public string XXFileNotSupported { get { return ""; } }
    }
    public enum ProjDataKey { EC_Center, EC_Center_x, EC_Center_y, EC_Radius, EE_End, EE_MajorRadius, EE_MinorRadius, EE_Rotation, EE_Start }
    // The dimension commands' ids and setting names (CommandDim.cs), hidden strings too.
    public static class CommandIDS
    {
        public static readonly string CommandDimAngular = "";
        public static readonly string CommandDimDiameter = "";
        public static readonly string CommandDimLeader = "";
        public static readonly string CommandDimLinear = "";
        public static readonly string CommandDimPosition = "";
        public static readonly string CommandDimRadius = "";
        public static readonly string CommandDimSettings = "";
        public static readonly string CommandSketch = "";
    }
    public static class SysIDS
    {
        public static readonly string opt_opt_algn = "";
        public static readonly string opt_opt_horz = "";
        public static readonly string opt_opt_vert = "";
    }
    public static class SettingsIDS
    {
        public static readonly string dim_ang_dec_pla = "";
        public static readonly string dim_arrow_len = "";
        public static readonly string dim_dec_pla = "";
        public static readonly string dim_first_snap = "";
        public static readonly string dim_layer = "";
        public static readonly string dim_line_color = "";
        public static readonly string dim_next_snap = "";
        public static readonly string dim_scale = "";
        public static readonly string dim_suppress_zeroes = "";
        public static readonly string dim_text_color = "";
        public static readonly string dim_text_gap = "";
        public static readonly string dim_txt_height = "";
        public static readonly string dim_val_scale = "";
        public static readonly string dim_wit_ext = "";
        public static readonly string dim_wit_off = "";
    }
    public static class DatabaseIDS
    {
        public static readonly string default_ = "";
    }

    public static class ProjData
    {
        public static string GetString(this ProjDataKey key) { return ""; }
    }

    // The colour a CAD command gives what it adds: 258 (not set) takes the drawing's current colour.
    public static class ColorMethodType
    {
        public const int byEntity = 258;
    }

    // Entity colours by index; 258 is not set (the drawing's current colour).
    public static class ColorDefinition
    {
        public const int Default = 258;
    }

    // The pocketing command's colours for the pocket and the work extents (palette indexes).
    public static class EntityColors
    {
        public const int N1_SubLayer_Work = 1;
        public const int N5_Layer_5_Interior = 5;
    }

    // The dimension commands' prompt texts, hidden strings too.
    public static class VProp
    {
        public static class Resource
        {
            public static string GetString(string key) { return ""; }
        }
    }

    // Hidden strings by number (the height map's end-of-table marker).
    public static class General
    {
        public static string HF(int n) { return ""; }
    }

    // The skew command's caption, a hidden string too.
    public static class Res
    {
        public static readonly string COMMAND_CAPTION_BLKSKEW = "";
    }

    // Whole numbers as text, as the messages show them.
    public static class String1
    {
        public static string FromInt(int n) { return n.ToString(); }
    }
}

namespace DALVEREX.DORROTRA.CAD.Wyk
{
    public static class Wyk
    {
        public static readonly string tqdDoleTsfMsj = "";
        public static readonly string tqdDoleTsfMsk = "";
        public static readonly string wqtCuogw = "";
        public static readonly string xvkFzju = "";
        public static readonly string xvkFzjv = "";
        public static readonly string xvkFzkh = "";
        public static readonly string xvkFzki = "";
        public static readonly string xvkFzkj = "";
        public static readonly string xvkFzkk = "";
        public static readonly string xvkFzkl = "";
        public static readonly string xvkFzkm = "";
    }
}

namespace DALVEREX.DORROTRA.CAD
{
    // A glyph of the command prompts, a hidden string too.
    public static class GlyphsCore
    {
        public static readonly string Chevrons = "";
    }
}
