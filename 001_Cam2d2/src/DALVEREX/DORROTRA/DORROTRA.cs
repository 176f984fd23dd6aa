using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DALVEREX.DORROTRA
{
    /// <summary>Color numbers with a meaning (as layer 0's color 7: drawn in the foreground color).</summary>
    public static class DORROTRAColor
    {
        public const int Foreground = 7;
    }
}

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Drawing value names: the keys of a drawing's tables (Drawing.drawingobjects) and the names
    /// of its built-in layer and line types.
    /// </summary>
    public static class DVN
    {
        public const string LINE_TYPE_LIST = "LINE_TYPE_LIST";
        public const string AUX_LINE_TYPE_LIST = "AUX_LINE_TYPE_LIST";
        public const string LAYER_LIST = "LAYER_LIST";
        public const string BLOCK_LIST = "BLOCK_LIST";
        public const string VARIABLES = "VARIABLES";
        public const string LAYER_ZERO = DrawingTables.Layer0Name;
        public const string LINE_TYPE_BYLAYER = "ByLayer";
        public const string LINE_TYPE_BYBLOCK = "ByBlock";
        public const string LINE_TYPE_CONTINUOUS = DrawingTables.ContinuousLineName;
    }
}

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// A file format offered by a file reader or writer: its name, its extension or file filter
    /// text (like ".acd", "*.skm" or "Name (*.isf)|*.isf|"), and the reader or writer class.
    /// </summary>
    public class DrawingFormat
    {
        public DrawingFormat(string name, string extension, Type type)
        {
            Name = name;
            Extension = extension;
            Type = type;
        }

        public string Name { get; private set; }

        public string Extension { get; private set; }

        public Type Type { get; private set; }
    }
}

namespace DALVEREX.DORROTRA
{
    /// <summary>The names of the layer and line type every drawing has.</summary>
    public static class DrawingTables
    {
        public const string Layer0Name = "0";
        public const string ContinuousLineName = "Continuous";
    }
}

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// A small dialog asking for one line of text: the prompt above the field, the caption in the
    /// title bar. With a list of names, the field offers them to pick from. True on OK.
    /// </summary>
    public class InputStringForm : Form
    {
        Label label = new Label();
        ComboBox field = new ComboBox();
        CheckBox check = new CheckBox();

        InputStringForm(string prompt, string caption, string value, bool selectall, bool numeric, bool password,
            IEnumerable<string> items, string checktext)
        {
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            ClientSize = new Size(320, checktext == null ? 100 : 124);

            label.Text = prompt;
            label.SetBounds(10, 8, 300, 18);
            field.SetBounds(10, 30, 300, 22);
            field.DropDownStyle = items == null ? ComboBoxStyle.Simple : ComboBoxStyle.DropDown;
            if (items != null)
                foreach (string s in items)
                    field.Items.Add(s);
            field.Text = value ?? "";
            if (numeric)
                field.RightToLeft = RightToLeft.Yes;
            Controls.Add(label);
            Controls.Add(field);
            if (password)
            {
                // A combo box cannot mask its text, so a masked field replaces it.
                TextBox tb = new TextBox();
                tb.UseSystemPasswordChar = true;
                tb.Bounds = field.Bounds;
                tb.Text = field.Text;
                Controls.Remove(field);
                Controls.Add(tb);
                Field = tb;
            }
            else
                Field = field;

            int y = 60;
            if (checktext != null)
            {
                check.Text = checktext;
                check.SetBounds(10, y, 300, 20);
                Controls.Add(check);
                y += 24;
            }

            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.SetBounds(150, y + 6, 75, 25);
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.SetBounds(235, y + 6, 75, 25);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;

            Shown += delegate
            {
                Field.Focus();
                if (Field is TextBox)
                {
                    TextBox t = (TextBox)Field;
                    if (selectall) t.SelectAll(); else t.Select(t.Text.Length, 0);
                }
                else
                {
                    if (selectall) field.SelectAll(); else field.Select(field.Text.Length, 0);
                }
            };
        }

        Control Field;

        public static bool Show(string prompt, string caption, ref string value, bool selectall = true, bool numeric = false,
            bool password = false, IEnumerable<string> items = null)
        {
            using (InputStringForm f = new InputStringForm(prompt, caption, value, selectall, numeric, password, items, null))
            {
                if (f.ShowDialog() != DialogResult.OK)
                    return false;
                value = f.Field.Text;
                return true;
            }
        }

        /// <summary>
        /// As Show, with a check box under the field; the check box state is returned even when
        /// the dialog is cancelled.
        /// </summary>
        public static bool ShowChecked(string prompt, string checktext, ref string value, ref bool isChecked)
        {
            using (InputStringForm f = new InputStringForm(prompt, prompt, value, true, false, false, null, checktext))
            {
                f.check.Checked = isChecked;
                DialogResult res = f.ShowDialog();
                isChecked = f.check.Checked;
                if (res != DialogResult.OK)
                    return false;
                value = f.Field.Text;
                return true;
            }
        }
    }
}

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// A hidden-string holder (like ad.ajm): its strings are not in the sources; each accessor gives an empty string.
    /// </summary>
    public static class LT
    {
        public static string dkb() { return ""; }
        public static string goo() { return ""; }
        public static string gos() { return ""; }
        public static string gpa() { return ""; }
        public static string jec() { return ""; }
        public static string jei() { return ""; }
        public static string rvj() { return ""; }
        public static string rvk() { return ""; }
        public static string rvl() { return ""; }
        public static string rvn() { return ""; }
        public static string swo() { return ""; }
        public static string vpj() { return ""; }
        public static string vpk() { return ""; }
        public static string vpl() { return ""; }
        public static string vpm() { return ""; }
        public static string vpn() { return ""; }
        public static string vpo() { return ""; }
        public static string vpp() { return ""; }
        public static string vpq() { return ""; }
        public static string vpr() { return ""; }
        public static string vps() { return ""; }
        public static string vpt() { return ""; }
        public static string vpu() { return ""; }
        public static string vpv() { return ""; }
        public static string vpw() { return ""; }
        public static string vpx() { return ""; }
        public static string vpy() { return ""; }
        public static string vpz() { return ""; }
        public static string vqa() { return ""; }

        public static class AppVeyorToolkit
        {
            public static string cfg { get { return ""; } }
        }

        public static class Common
        {
            public static string Empty { get { return ""; } }
            public static string Quote { get { return ""; } }
            public static string Space { get { return ""; } }
            public static string Zero { get { return ""; } }
        }

        public static class Eng
        {
            public static string oiaugiuwieufoisyfisygeih { get { return ""; } }
            public static string rhcznsmhalwuebh { get { return ""; } }
            public static string ناشهکبٸنگبٸپگبیگنشبنکرز { get { return ""; } }
        }

        public static class Extension
        {
            public static string Suffix { get { return ""; } }
        }

        public static class Input
        {
            public static string Prt { get { return ""; } }
        }

        public static class Literal
        {
            public static string MonthNames { get { return ""; } }
        }

        public static class Number
        {
            public static string Blank { get { return ""; } }
            public static string One { get { return ""; } }
            public static string Zero { get { return ""; } }
        }

        public static class Punctuation
        {
            public static string SoundHole { get { return ""; } }
        }

        public static class Symbol
        {
            public static string Percent { get { return ""; } }
        }

        public static class Tray
        {
            public static string MatOnly { get { return ""; } }
        }

        public static class WTF
        {
            public static string Duration { get { return ""; } }
        }
    }
}

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// A registration of this installation: the country it is registered for.
    /// </summary>
    public class RegistrationInfo
    {
        public RegistrationInfo(string country)
        {
            this.Country = country;
        }

        public string Country { get; private set; }

        /// <summary>
        /// Registered for a Chinese-speaking market; the program then runs in Chinese.
        /// </summary>
        public bool IsChinese()
        {
            string c = (Country ?? "").Trim().ToUpperInvariant();
            return c == "CN" || c == "TW" || c == "HK" || c.StartsWith("ZH");
        }
    }
}

namespace DALVEREX.DORROTRA
{
    // The program's string resources; their table is not in the sources, so each string that
    // the callers name is empty (as with the hidden-string holders ad.ajm and Lex).
    internal static class Strings
    {
        public static string ACAD_NoPlotStyleTable => string.Empty;
        public static string ADYearSeparator => string.Empty;
        public static string ActiveCad => string.Empty;
        public static string AddVariable => string.Empty;
        public static string AutomaticQuality => string.Empty;
        public static string Bev_Types_RalleriaWarp_025 => string.Empty;
        public static string Bev_Types_TextForm__0_010 => string.Empty;
        public static string Bev_Types_TextForm__0_011 => string.Empty;
        public static string Bev_Types_TextForm__0_012 => string.Empty;
        public static string ByStatic3axis => string.Empty;
        public static string CAMVariables => string.Empty;
        public static string Cancel => string.Empty;
        public static string Colon => string.Empty;
        public static string Comma => string.Empty;
        public static string CommaSpace => string.Empty;
        public static string CommandCuttingLAB_Aluminum => string.Empty;
        public static string CommandCuttingLAB_CalcIHEADRotation_Unable_to_solve_rotation_for_cutting_head_ => string.Empty;
        public static string CommandCuttingLAB_FindBestExp2__best_base_for_stainless____ => string.Empty;
        public static string CommandCuttingLAB_FindBestExp2_best_base_for_alu____ => string.Empty;
        public static string CommandCuttingLAB_FindBestExponent_Best_Fit___exp____ => string.Empty;
        public static string CommandCuttingLAB_FindBestExponent__err____ => string.Empty;
        public static string CommandCuttingLAB_GenerateCodeFromClip_X_0__1F_Y_0__1F_Z_0_1F_U_0__1F_V_0__1F_E_2F_SY_P_1_G1_F6337_M10_X_0_1F_Y52_17_Z_0_1F_U_0__1F_V_0__1F_E_2F_SY_P_0__G1_XYUV_M98_P0000_99 => string.Empty;
        public static string CommandCuttingLAB_GenerateTestCut_Author___Sam_Sample => string.Empty;
        public static string CommandCuttingLAB_GenerateTestCut_Comments_ => string.Empty;
        public static string CommandCuttingLAB_GenerateTestCut_Created__5_11_2016_11_55 => string.Empty;
        public static string CommandCuttingLAB_GenerateTestCut_DORROTRA_Cutting_data_copied_to_clipboard__ => string.Empty;
        public static string CommandCuttingLAB_GenerateTestCut_ENDINITIALISATION__End_of_initialisation => string.Empty;
        public static string CommandCuttingLAB_GenerateTestCut_ENDPROGRAMM => string.Empty;
        public static string CommandCuttingLAB_GenerateTestCut_G11 => string.Empty;
        public static string CommandCuttingLAB_GenerateTestCut_G64G40G49_ => string.Empty;
        public static string CommandCuttingLAB_GenerateTestCut_G98G69 => string.Empty;
        public static string CommandCuttingLAB_GenerateTestCut_IDENTIFICATION__LAG_80_TAC_PROGRAM_ => string.Empty;
        public static string CommandCuttingLAB_GenerateTestCut_INITIALISATION__Initialisation_ => string.Empty;
        public static string CommandCuttingLAB_GenerateTestCut_M3 => string.Empty;
        public static string CommandCuttingLAB_GenerateTestCut_M98_P__E_O__N__prcnt__P__open__L____tholedourpath____L_____P__get__O____tholedourpath____primary__O__L______L___L_Q__E_N___P__get__MK____tholedourpath____primary__MK__L_____L_____L_Q__E_N___P__get__SD____tholedourpath____primary__SD__L___F6337_N => string.Empty;
        public static string CommandCuttingLAB_GenerateTestCut_M98_P__prcnt__P__open__L____tholedourpath____P__get__RG____tholedourpath____primary__RG__P__get__RL____tholedourpath____primary__RL__P__close__L______F6337__P__prcnt__L____M98_P3_N__P__open__L____tholedourpath____L___N__P__get__O____tholedourpath____primary__O__L___Q__P__get__MK____tholedourpath____primary__MK__L___R__P__get__SD____tholedourpath____primary__SD__L_____C0_Q4__F6337_N => string.Empty;
        public static string CommandCuttingLAB_GenerateTestCut_Machine__Max800 => string.Empty;
        public static string CommandCuttingLAB_GenerateTestCut_Name_____LAG_80_TAC_throughcut_s_ => string.Empty;
        public static string CommandCuttingLAB_GenerateTestCut_Number___1 => string.Empty;
        public static string CommandCuttingLAB_GenerateTestCut_References_Links_Tools_LAG_xlb => string.Empty;
        public static string CommandCuttingLAB_GenerateTestCut_Revision_0 => string.Empty;
        public static string CommandCuttingLAB_GenerateTestCut_SAVEENDPOS => string.Empty;
        public static string CommandCuttingLAB_GenerateTestCut_SAVESTARTPOS => string.Empty;
        public static string CommandCuttingLAB_GenerateTestCut_Select_entity => string.Empty;
        public static string CommandCuttingLAB_GenerateTestCut_Version__1304w => string.Empty;
        public static string CommandCuttingLAB_GenerateTestCut_XENDPOS30_00__YENDPOS_0_00 => string.Empty;
        public static string CommandCuttingLAB_GenerateTestCut_XSTARTPOS30_00__YSTARTPOS_0_00 => string.Empty;
        public static string CommandCuttingLAB_GenerateTestCut_X_0_1F_Y_0_1FZ0__6U_D__1F_W__1F_E__1F_A__1F_B_S10_F1000_M10__u__0_2F__0_2F__0_2F__0_2F__I__d__Q1 => string.Empty;
        public static string CommandCuttingLAB_GenerateTestCut_X_0_1F__Y_0_1F_O10_00__Z250_U0_0_W100_0_E0_0_A0_0_B0_0_C0_2F15_7_F6337 => string.Empty;
        public static string CommandCuttingLAB_GenerateTestCut______BaseIO__P__open__L____BaseIO_xlb____P__get__p1___BaseIO_xlb____primary__p1__P__get__pg___BaseIO_xlb____primary__pg__P__get__a3___BaseIO_xlb____primary__a3__P__prcnt__L____P__close__L___ => string.Empty;
        public static string CommandCuttingLAB_GenerateTestCut______Tools__LAG_xlb__P__prcnt__P__open__L____LAG_xlb____P__get__LT____LAG_xlb____primary__LT__P__get__Vm____LAG_xlb____primary__Vm__P__get__TT____LAG_xlb____primary__TT__P__get__Ve____LAG_xlb____primary__Ve__P__prcnt__L____P__close__L___ => string.Empty;
        public static string CommandCuttingLAB_GenerateTestCut_u_____ => string.Empty;
        public static string CommandCuttingLAB_GenerateTestCut_u_tholedourabort_tholedourpath_tholedoudist_3_00__Macro_AddOS_ => string.Empty;
        public static string CommandCuttingLAB_GenerateTestCut_u_u_u___ => string.Empty;
        public static string CommandCuttingLAB_GetCommandInfo_ALT___UIucm__U___ => string.Empty;
        public static string CommandCuttingLAB_GetCommandInfo_CommandCuttingLAB => string.Empty;
        public static string CommandCuttingLAB_GetCommandInfo_Generate_Test_Cut => string.Empty;
        public static string CommandCuttingLAB_PlotTACBotWidth__Aluminum___ => string.Empty;
        public static string CommandCuttingLAB_PlotTACBotWidth__Stainless_Steel__ => string.Empty;
        public static string CommandCuttingLAB_Plot_ => string.Empty;
        public static string CommandCuttingLAB_Plot__ => string.Empty;
        public static string CommandCuttingLAB_PosStainless => string.Empty;
        public static string CommandCuttingLAB_SplitLine_Cutting_line_is_too_short_for_TAC_improvement_test_cut_ => string.Empty;
        public static string CommandCuttingLAB_Stainless_Steel => string.Empty;
        public static string ContainHeadDefinition => string.Empty;
        public static string Customer => string.Empty;
        public static string Cut => string.Empty;
        public static string CutDistance => string.Empty;
        public static string Date => string.Empty;
        public static string Dkb() => string.Empty;
        public static string Dkf() => string.Empty;
        public static string Dkr() => string.Empty;
        public static string Dkt() => string.Empty;
        public static string Dku() => string.Empty;
        public static string Dkv() => string.Empty;
        public static string Dkw() => string.Empty;
        public static string Dky() => string.Empty;
        public static string Dlb() => string.Empty;
        public static string Dlc() => string.Empty;
        public static string Dmw() => string.Empty;
        public static string Drl() => string.Empty;
        public static string Drs() => string.Empty;
        public static string Dtj() => string.Empty;
        public static string Duv() => string.Empty;
        public static string Dzf() => string.Empty;
        public static string Ebh() => string.Empty;
        public static string EliBadGripId => string.Empty;
        public static string EmptyString => string.Empty;
        public static string EndRapidPos => string.Empty;
        public static string ErrorMessage => string.Empty;
        public static string Fbc() => string.Empty;
        public static string Ffz() => string.Empty;
        public static string Fge() => string.Empty;
        public static string Fhi() => string.Empty;
        public static string Fhj() => string.Empty;
        public static string Fhk() => string.Empty;
        public static string Fhl() => string.Empty;
        public static string Fhm() => string.Empty;
        public static string Fhn() => string.Empty;
        public static string Fho() => string.Empty;
        public static string Fhp() => string.Empty;
        public static string Fhq() => string.Empty;
        public static string Fhr() => string.Empty;
        public static string Fhs() => string.Empty;
        public static string Fht() => string.Empty;
        public static string Fhu() => string.Empty;
        public static string Fhv() => string.Empty;
        public static string Fhw() => string.Empty;
        public static string Fio() => string.Empty;
        public static string Fiq() => string.Empty;
        public static string Fiw() => string.Empty;
        public static string Fun() => string.Empty;
        public static string Fwi() => string.Empty;
        public static string Fwj() => string.Empty;
        public static string Fwk() => string.Empty;
        public static string Fwl() => string.Empty;
        public static string Fwm() => string.Empty;
        public static string Fwn() => string.Empty;
        public static string Fwo() => string.Empty;
        public static string Fwp() => string.Empty;
        public static string Fwq() => string.Empty;
        public static string Fwr() => string.Empty;
        public static string Fws() => string.Empty;
        public static string Fwt() => string.Empty;
        public static string Fwu() => string.Empty;
        public static string Fwv() => string.Empty;
        public static string Fww() => string.Empty;
        public static string Fwx() => string.Empty;
        public static string Fwy() => string.Empty;
        public static string Fwz() => string.Empty;
        public static string Fxa() => string.Empty;
        public static string Fxb() => string.Empty;
        public static string Fxc() => string.Empty;
        public static string Fxd() => string.Empty;
        public static string Fxe() => string.Empty;
        public static string Fxf() => string.Empty;
        public static string Fxg() => string.Empty;
        public static string Fxh() => string.Empty;
        public static string Fxi() => string.Empty;
        public static string Fxj() => string.Empty;
        public static string Fxk() => string.Empty;
        public static string Fxl() => string.Empty;
        public static string Fxm() => string.Empty;
        public static string Fxn() => string.Empty;
        public static string Fxo() => string.Empty;
        public static string Fxp() => string.Empty;
        public static string Fxq() => string.Empty;
        public static string Fxr() => string.Empty;
        public static string Fxs() => string.Empty;
        public static string Fxt() => string.Empty;
        public static string Id => string.Empty;
        public static string Keyboard_LAB => string.Empty;
        public static string Lag => string.Empty;
        public static string LeadLength => string.Empty;
        public static string Machine => string.Empty;
        public static string Master => string.Empty;
        public static string Material => string.Empty;
        public static string Matrix => string.Empty;
        public static string NewLine => string.Empty;
        public static string NoValue => string.Empty;
        public static string OK => string.Empty;
        public static string OrderVariablePos => string.Empty;
        public static string OrganizerCommand => string.Empty;
        public static string Part => string.Empty;
        public static string PartDBID => string.Empty;
        public static string PartName() => string.Empty;
        public static string PartsOrganizer => string.Empty;
        public static string Piercing => string.Empty;
        public static string Pos => string.Empty;
        public static string Quality => string.Empty;
        public static string Quantity => string.Empty;
        public static string RapidPos => string.Empty;
        public static string RegisterCommand => string.Empty;
        public static string RegisterReplaceTitle => string.Empty;
        public static string SelectVariables => string.Empty;
        public static string Separator => string.Empty;
        public static string SheetText() => string.Empty;
        public static string Should => string.Empty;
        public static string Thickness => string.Empty;
        public static string Tolerance => string.Empty;
        public static string Type => string.Empty;
        public static string VariableRowId => string.Empty;
        public static string ZipFilename => string.Empty;
        public static string ZipFilenames => string.Empty;
        public static string _4Cut => string.Empty;
        public static string _4CutSlave => string.Empty;
        public static string alldot => string.Empty;
        // File patterns: Mono refuses an empty pattern (Windows finds no file for it), so each is one
        // control character that matches no file.
        public static string dot3ppi => "\u0001";
        public static string dotref => "\u0001";
        public static string idString => string.Empty;
        public static string ja => string.Empty;
        public static string resolutionIs => string.Empty;
    }
}

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// A hidden-string holder (like ad.ajm): its strings are not in the sources; each accessor gives an empty string.
    /// </summary>
    public static class Txt
    {
        public static string Apply_table_formatting { get { return ""; } }
        public static string Use5xCutting { get { return ""; } }
        public static string acyh { get { return ""; } }
        public static string dkt { get { return ""; } }
        public static string dku { get { return ""; } }
        public static string dkw { get { return ""; } }
        public static string dlb { get { return ""; } }
        public static string dlf { get { return ""; } }
        public static string dtj { get { return ""; } }
        public static string dwy { get { return ""; } }
        public static string dxz { get { return ""; } }
        public static string dyd { get { return ""; } }
        public static string dzm { get { return ""; } }
        public static string dzr { get { return ""; } }
        public static string eab { get { return ""; } }
        public static string eav { get { return ""; } }
        public static string ebw { get { return ""; } }
        public static string elw { get { return ""; } }
        public static string fbk { get { return ""; } }
        public static string gic { get { return ""; } }
        public static string huu { get { return ""; } }
        public static string iar { get { return ""; } }
        public static string ias { get { return ""; } }
        public static string iat { get { return ""; } }
        public static string ifk { get { return ""; } }
        public static string iugems { get { return ""; } }
        public static string iul { get { return ""; } }
        public static string izny { get { return ""; } }
        public static string jvt { get { return ""; } }
        public static string kyu { get { return ""; } }
        public static string rckb { get { return ""; } }
        public static string rdsd { get { return ""; } }
        public static string rfkf { get { return ""; } }
        public static string sBahakutt { get { return ""; } }
        public static string ykd { get { return ""; } }
    }
}

namespace DALVEREX.DORROTRA
{
    /// <summary>The names of an entity's built-in attributes (Entity.GetAttribute/SetAttribute).</summary>
    public static class atrNames
    {
        public const string Color = "Color";
        public const string Layer = "Layer";
        public const string Length = "Length";
        public const string Type = "TYPE";
        public const string Selected = "Selected";
        public const string Extents = "Extents";
        public const string Z = "Z";
        public const string LineWeightID = "LineWeightID";
    }
}

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Element and attribute names of the .dig drawing file (XML, optionally gzip-compressed).
    /// </summary>
    internal static class dig
    {
        public const string ROOT = "DIG";
        public const string FID = "FID";
        public const string ROOTBLOCK = "RootBlockFID";
        public const string LINETYPES = "Linetypes";
        public const string LAYERS = "Layers";
        public const string BLOCKS = "Blocks";
        public const string ENTITIES = "Entities";
        public const string FIDOBJECTS = "FidObjects";
        public const string VARIABLES = "DrawingVariables";
        public const string VIEW = "View";
        public const string INSBASE = "InsertionBase";

        public const string SYSTEMVARIABLES = "SystemVariables";
        public const string METRIC = "Metric";

        public const string IMAGE = "Preview";
        public const string IMAGE_DATA = "Data";
        public const string IMAGE_YEAR = "Year";
        public const string IMAGE_MONTH = "Month";
        public const string IMAGE_DAY = "Day";
        public const string IMAGE_WEEKDAY = "Weekday";
        public const string IMAGE_TIME = "Time";

        public const string MATERIAL = "Material";
        public const string MATERIAL_NAME = "Name";
        public const string MATERIAL_STATUS = "Status";
        public const string MATERIAL_THICK = "Thickness";
        public const string MATERIAL_QUALITY = "Quality";

        public const string INFOSTRING_SEPRATOTR = "\n";
    }

    /// <summary>
    /// The .dig format as offered by its file reader and writer.
    /// </summary>
    internal static class xio
    {
        public const string BST_FORMAT_NAME = "DIG drawing (*.dig)";
        public const string BST_FORMAT_EXTENSION = "*.dig";
    }
}

namespace DALVEREX.DORROTRA
{
    /// <summary>A version of the change log: its id and the text shown for it.</summary>
    public class LogVersion
    {
        public int id;

        public string version;

        public LogVersion(int id, string version)
        {
            this.id = id;
            this.version = version;
        }

        public string VerStr()
        {
            return version;
        }
    }

    /// <summary>
    /// One change-log entry: the version it belongs to, its kind, flags, text and tags. An id
    /// below 0 marks an entry not yet stored.
    /// </summary>
    public class LogRow
    {
        public int id = -1;

        public int version;

        public LogType type;

        public int important;

        public int isprivate;

        public string info = string.Empty;

        public string tags = string.Empty;

        /// <summary>
        /// The statement that stores the entry (insert when it has no id yet), values as parameters.
        /// </summary>
        public MySqlConnector.MySqlCommand SQLUpdate()
        {
            MySqlConnector.MySqlCommand command = new MySqlConnector.MySqlCommand(id < 0
                ? "INSERT INTO changelog (version, type, important, isprivate, info, tags) VALUES (@version, @type, @important, @isprivate, @info, @tags)"
                : "UPDATE changelog SET version = @version, type = @type, important = @important, isprivate = @isprivate, info = @info, tags = @tags WHERE id = @id");
            command.Parameters.AddWithValue("@id", id);
            command.Parameters.AddWithValue("@version", version);
            command.Parameters.AddWithValue("@type", (int)type);
            command.Parameters.AddWithValue("@important", important);
            command.Parameters.AddWithValue("@isprivate", isprivate);
            command.Parameters.AddWithValue("@info", info);
            command.Parameters.AddWithValue("@tags", tags);
            return command;
        }
    }
}

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Command prompt texts (a hidden-string holder like Lex: each accessor returns an empty
    /// string). Code of this namespace that means the framework's Activator names System.Activator.
    /// </summary>
    public static class Activator
    {
        public static string EditLineText { get { return string.Empty; } }
    }

    // Translated labels, a string resource like Strings: its table is not in the sources, so
    // each label the callers name is empty.
    internal static class TL
    {
        public static string FileInfo2 => string.Empty;
    }

    /// <summary>
    /// The point input's hidden strings (its option ids, prompts and the polar flag characters), a
    /// holder of the same kind as Lex: each accessor gives an empty string (PLAN.md).
    /// </summary>
    internal static class Info
    {
        public static string ClickSecondObject() => string.Empty;
        public static string GetCenter() => string.Empty;
        public static string GetCentroid() => string.Empty;
        public static string GetEndPoint() => string.Empty;
        public static string GetGrip() => string.Empty;
        public static string GetIntersection() => string.Empty;
        public static string GetMidPoint() => string.Empty;
        public static string GetNearestPoint() => string.Empty;
        public static string GetObjectAnchor() => string.Empty;
        public static string GetPerpend() => string.Empty;
        public static string GetPointFilter() => string.Empty;
        public static string GetPointFilterX() => string.Empty;
        public static string GetPointFilterY() => string.Empty;
        public static string GetPointFilterZ() => string.Empty;
        public static string GetPolarFlags() => string.Empty;
        public static string GetQuadrant() => string.Empty;
        public static string GetSnapFrom() => string.Empty;
        public static string GetSnapOff() => string.Empty;
        public static string GetTangent() => string.Empty;
        public static string GetTracking() => string.Empty;
        public static string RunningSnapDist2Ang() => string.Empty;
    }
}
