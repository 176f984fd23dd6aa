using DALVEREX.DORROTRA.Report3;

namespace DALVEREX.Nest
{
    /// <summary>
    /// The nest texts by key; like Lex, each is empty (see PLAN.md, hidden strings).
    /// </summary>
    internal static class RG
    {
        public static string G(string key)
        {
            return "";
        }
    }

    /// <summary>
    /// The report data set's names the nest report fills (RunReport3.CreateDataset): the nest
    /// table and the sheets table, and their count, yield, area and tool-length columns.
    /// </summary>
    internal static class T
    {
        internal static class Id
        {
            public const string LINQ_NET_Query_Builder = DataStruct2.TableNest;
            public const string VseNestReportTemplate = DataStruct2.TableSheet;
            public const string Title_or_Caption = DataStruct2.TableParts;
            public const string TJEngineering1 = DataStruct2.YieldPercentage;
            public const string TJIconV2 = DataStruct2.PartForceYieldPercentage;
            public const string SubCaption = DataStruct2.ScrapTotArea;
            public const string Url = DataStruct2.NestArea;
            public const string text = DataStruct2.UsageScrap;
        }
    }
}

namespace DALVEREX.Nest
{
    /// <summary>
    /// The angles the strip nest turns its parts by.
    /// </summary>
    internal static class Constant
    {
        public const double PI = System.Math.PI;
        public const double PIby2 = System.Math.PI / 2;
        public const double TwoPI = System.Math.PI * 2;
    }

    /// <summary>
    /// How a nest result takes its colour: from its layer, its block, or the current colour
    /// (the logical colour numbers of DALVEREX.DORROTRA.LogicalColor).
    /// </summary>
    internal enum ColorMethod
    {
        byLayer = DALVEREX.DORROTRA.LogicalColor.ByLayer,
        byBlock = DALVEREX.DORROTRA.LogicalColor.ByBlock,
        byEntity = DALVEREX.DORROTRA.LogicalColor.Undefined
    }

    /// <summary>
    /// The licence features of the nest commands.
    /// </summary>
    internal enum DD_MODE
    {
        FIGURE_NEST
    }
}

namespace DALVEREX.Nest
{
    /// <summary>
    /// The 1D nest's texts by key; like Lex, each is empty (see PLAN.md, hidden strings).
    /// </summary>
    internal static class Resources
    {
        public static string Get(params long[] key)
        {
            return "";
        }
    }
}

namespace DALVEREX.Nest
{
    /// <summary>
    /// The single nest dialog's settings: the configuration it is kept in and its key; like Lex,
    /// texts without a key here are empty.
    /// </summary>
    internal static class MST
    {
        public static string f3032 { get { return ""; } }
        public static string f3033 { get { return ""; } }
    }
}

namespace DALVEREX.Nest
{
    /// <summary>
    /// How a part may be turned: only by its own rotations, or freely (every 10 degrees).
    /// </summary>
    internal static class RotationType
    {
        public const int Fixed = 0;
        public const int Free = 1;
    }
}

namespace DALVEREX.Nest
{
    using System.Windows.Forms;
    using DALVEREX.DORROTRA;

    /// <summary>
    /// The automatic nest dialog: the parts to nest with their quantities, the distance between
    /// parts (the material's to start with) and the nest direction. Nest closes it with OK, Add
    /// parts with Retry (CommandAutoNest picks more and shows it again), Close with Cancel.
    /// </summary>
    public class NestForm : Form
    {
        public NestInfo nestdata = new NestInfo(1.0);

        readonly ListBox parts = new ListBox();
        readonly TextBox distance = new TextBox();
        readonly ComboBox direction = new ComboBox();

        public NestForm(Cam2d2.Material2 mat, Cam2d2.Machine2 mac)
        {
            nestdata.PartDistance = mat.PartDistance;
            Text = LTF._Nest;
            ClientSize = new System.Drawing.Size(360, 300);
            parts.SetBounds(10, 10, 340, 190);
            Controls.Add(parts);
            Controls.Add(new Label { Text = LTF.Distance, Left = 10, Top = 213, Width = 100 });
            distance.SetBounds(115, 210, 80, 20);
            Controls.Add(distance);
            direction.DropDownStyle = ComboBoxStyle.DropDownList;
            direction.Items.AddRange(new object[] { NestDirection.Horizontal, NestDirection.Vertical, NestDirection.Auto });
            direction.SetBounds(205, 210, 145, 20);
            Controls.Add(direction);
            Button nest = new Button { Text = LTF._Nest, Left = 10, Top = 265, Width = 100 };
            nest.Click += (s, e) =>
            {
                nestdata.PartDistance = Format.ParseReal(distance.Text, nestdata.PartDistance);
                nestdata.Direction = (NestDirection)direction.SelectedItem;
                if (nestdata.Parts.Count > 0)
                    DialogResult = DialogResult.OK;
            };
            Controls.Add(nest);
            Button add = new Button { Text = LTF.SelectParts, Left = 120, Top = 265, Width = 100, DialogResult = DialogResult.Retry };
            Controls.Add(add);
            Button close = new Button { Text = LTF.Close, Left = 250, Top = 265, Width = 100, DialogResult = DialogResult.Cancel };
            Controls.Add(close);
            CancelButton = close;
        }

        public void AddPart(Cam2d2.EntityPart prt)
        {
            if (prt == null)
                return;
            foreach (NestPartInfo pi in nestdata.Parts)
                if (pi.Prt == prt)
                    return;
            nestdata.AddPart(prt);
            UpdateList();
        }

        public void Init()
        {
            distance.Text = Format.DistToString(CoreAPI.CurrentDrawing, nestdata.PartDistance, true);
            direction.SelectedItem = nestdata.Direction;
            UpdateList();
        }

        /// <summary>
        /// One line a part: its name and the quantity still to nest.
        /// </summary>
        public void UpdateList()
        {
            parts.Items.Clear();
            foreach (NestPartInfo pi in nestdata.Parts)
                parts.Items.Add(pi.Prt.Part.Part.Name + "  " + pi.Quantity);
        }
    }
}
