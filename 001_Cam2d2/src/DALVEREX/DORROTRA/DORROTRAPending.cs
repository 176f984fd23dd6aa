
namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Text to the user: the command line, the info label and the progress bar of the main window.
    /// Before the main window exists, output is dropped.
    /// </summary>
    public static partial class CoreAPI
    {
        public static void Write(string txt)
        {
            if (Program.MainForm != null)
                Program.MainForm.Write(txt);
        }

        public static void WriteLine(string txt)
        {
            if (Program.MainForm != null)
                Program.MainForm.WriteLine(txt);
        }

        /// <summary>
        /// A prompt on the command line; the user's input follows on the same line.
        /// </summary>
        public static void Echo(string txt)
        {
            Write(txt);
        }

        public static void EchoLine(string txt)
        {
            WriteLine(txt);
        }

        /// <summary>
        /// A line of information, as in the listing of an entity.
        /// </summary>
        public static void WriteInfoLine(string txt)
        {
            WriteLine(txt);
        }

        /// <summary>
        /// A notice inside a prompt, set apart from the prompt text.
        /// </summary>
        public static string NotifyString(string txt)
        {
            return "<" + txt + ">";
        }

        /// <summary>
        /// The name of a command or option inside a prompt.
        /// </summary>
        public static string CommandString(string txt)
        {
            return "[" + txt + "]";
        }

        /// <summary>
        /// The info text shown above the command line until it is replaced.
        /// </summary>
        public static string TemporaryInfoText
        {
            get { return Program.MainForm == null ? "" : Program.MainForm.GetTemporaryInfo(); }
            set { if (Program.MainForm != null) Program.MainForm.SetTemporaryInfo(value); }
        }

        /// <summary>Shows the info text for the given seconds.</summary>
        public static void ShowInfoMessage(string txt, int seconds)
        {
            ShowInfoMessageMS(txt, seconds * 1000);
        }

        /// <summary>
        /// Shows the info text for the given milliseconds, then clears it unless it was replaced.
        /// </summary>
        public static void ShowInfoMessageMS(string txt, int milliseconds)
        {
            TemporaryInfoText = txt;
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
            t.Interval = System.Math.Max(1, milliseconds);
            t.Tick += delegate
            {
                t.Stop();
                t.Dispose();
                if (TemporaryInfoText == txt)
                    TemporaryInfoText = "";
            };
            t.Start();
        }

        /// <summary>
        /// The text that follows the cursor: coordinates or what the active input shows.
        /// </summary>
        public static string RunningInfoText
        {
            get { return Program.MainForm == null ? "" : Program.MainForm.RunningText.Text; }
            set { if (Program.MainForm != null) Program.MainForm.RunningText.Text = value; }
        }

        /// <summary>
        /// Progress of a long operation, 0 to 1; a negative value hides the bar.
        /// </summary>
        public static void SetProgress(double factor)
        {
            if (Program.MainForm != null)
                Program.MainForm.SetProgress(factor);
        }

        public static void SetProgress(double factor, string txt)
        {
            if (Program.MainForm != null)
                Program.MainForm.SetProgress(factor, txt);
        }
    }
}

namespace DALVEREX.DORROTRA
{
    public static partial class CoreAPI
    {
        /// <summary>
        /// The area unit of a length unit (mm gives mm², in gives in²); None for other units.
        /// </summary>
        public static UnitType CorrespondingAreaUnit(UnitType linear)
        {
            switch (UnitConverterResolve(linear))
            {
                case UnitType.Millimeter: return UnitType.SquareMillimeter;
                case UnitType.Centimeter: return UnitType.SquareCentimeter;
                case UnitType.Decimeter: return UnitType.SquareDecimeter;
                case UnitType.Meter: return UnitType.SquareMeter;
                case UnitType.Inch: return UnitType.SquareInch;
                case UnitType.Foot: return UnitType.SquareFoot;
                case UnitType.MilliInch: return UnitType.SquareMilliInches;
                default: return UnitType.None;
            }
        }

        static UnitType UnitConverterResolve(UnitType unit)
        {
            return unit == UnitType.DefaultLinearUnits ? UnitConverter.DefaultLinearUnits : unit;
        }
    }
}

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// A hidden-string holder (like ad.ajm): its strings are not in the sources; each accessor gives
    /// an empty string. Its LTF and Strings give the texts of the program's LTF and Strings.
    /// </summary>
    public static class Language
    {
        public static string G(string key) { return ""; }
        public static string S(string key) { return ""; }
        public static string dlp() { return ""; }
        public static string duv() { return ""; }
        public static string duw() { return ""; }
        public static string dvk() { return ""; }
        public static string dwu() { return ""; }
        public static string fjn() { return ""; }
        public static string fmd() { return ""; }
        public static string fte() { return ""; }
        public static string ftk() { return ""; }
        public static string gko() { return ""; }
        public static string gkr() { return ""; }
        public static string gku() { return ""; }
        public static string gkx() { return ""; }
        public static string hcs() { return ""; }
        public static string hct() { return ""; }
        public static string hcu() { return ""; }
        public static string hcv() { return ""; }
        public static string hcw() { return ""; }
        public static string hcx() { return ""; }
        public static string mne() { return ""; }
        public static string sli(string key) { return ""; }
        public static string slj(string key) { return ""; }
        public static string smh() { return ""; }
        public static string smi() { return ""; }
        public static string DepositName_0 { get { return ""; } }
        public static string Point { get { return ""; } }
        public static string SelectObjects { get { return ""; } }
        public static string SelectPolygon { get { return ""; } }
        public static string WholePoly_0 { get { return ""; } }
        public static string _Only_closed_polys_are { get { return ""; } }

        public static class LTF
        {
            public static string HeightMap { get { return global::DALVEREX.DORROTRA.LTF.HeightMap; } }
            public static string SelectObjects { get { return global::DALVEREX.DORROTRA.LTF.SelectObjects; } }
            public static string SpecifyMaxRadius { get { return global::DALVEREX.DORROTRA.LTF.SpecifyMaxRadius; } }
            public static string Unswell { get { return global::DALVEREX.DORROTRA.LTF.Unswell; } }
        }

        public static class Resources
        {
            public static string CombinationAnyFilter { get { return ""; } }
        }

        public static class Strings
        {
            public static string Colon { get { return global::DALVEREX.DORROTRA.Strings.Colon; } }
            public static string Comma { get { return global::DALVEREX.DORROTRA.Strings.Comma; } }
            public static string EliBadGripId { get { return ""; } }
        }
    }
}

namespace DALVEREX.DORROTRA
{
    using System;
    using System.Collections.Generic;
    using DALVEREX.Genamo;

    // Members the CAD commands and entities call (hostC).
    public static partial class CoreAPI
    {
        /// <summary>
        /// Adds ent with the given colour, layer, line type and line weight; 258, null and
        /// Undefined take the drawing's current ones.
        /// </summary>
        public static LinkListNode<Entity> AddEntity(Drawing drw, Entity ent, int color, LinkListNode<Layer> layer, LinkListNode<LineType> ltype, LineWeightID lwt)
        {
            ent.Color = color;
            ent.Layer = layer;
            ent.LineType = ltype;
            ent.LineWeightID = lwt;
            return drw.AddEntity(ent);
        }

        public static InputResult SelectEntity(out LinkListNode<Entity> ent, out Point2d pickpoint, string prompt)
        {
            return SelectEntity(out ent, out pickpoint, prompt, null);
        }
    }
}
