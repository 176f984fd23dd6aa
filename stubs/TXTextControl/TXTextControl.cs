// Stand-in for TX Text Control's document server (TXTextControl.DocumentServer): mail merge of a
// data table into a text control's merge fields, the merge-field wrappers and the data source
// description used by the report designer.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Drawing.Printing;
using System.IO;
using System.Text;

namespace TXTextControl.DocumentServer
{
    /// <summary>Merges the first row of a table: each merge field's text becomes its column's value.</summary>
    public class MailMerge : IDisposable
    {
        public class ImageMergedEventArgs : EventArgs
        {
            public int ID { get; set; }
            public System.Drawing.Image Image { get; set; }
        }
        public class BarcodeMergedEventArgs : EventArgs
        {
            public Barcode.BarcodeFrame Barcode { get; set; }
        }
        public class FieldMergedEventArgs : EventArgs { }
        public class BlockRowMergedEventArgs : EventArgs { }

        public event EventHandler<ImageMergedEventArgs> ImageMerged;
        public event EventHandler<BarcodeMergedEventArgs> BarcodeMerged;
        public TextControl TextComponent { get; set; }

        /// <summary>
        /// The mergeAll argument is ignored, so only the first row is merged. In TX Text Control,
        /// passing true merges every row of the table. This stub also replaces each field's text in
        /// the plain document text only once, at the first match.
        /// </summary>
        public void Merge(DataTable table, bool mergeAll)
        {
            if (TextComponent == null || table == null || table.Rows.Count == 0) return;
            DataRow row = table.Rows[0];
            string text = TextComponent.Text;
            foreach (var f in TextComponent.ApplicationFields)
            {
                var mf = new Fields.MergeField(f);
                if (mf.Name == null || !table.Columns.Contains(mf.Name)) continue;
                string value = mf.Format(row[mf.Name]);
                if (!string.IsNullOrEmpty(f.Text) && text.Contains(f.Text))
                {
                    int i = text.IndexOf(f.Text, StringComparison.Ordinal);
                    text = text.Substring(0, i) + value + text.Substring(i + f.Text.Length);
                }
                f.Text = value;
            }
            TextComponent.Text = text;
            // ImageMerged fires here once for every image in the control, with Image left null,
            // whatever the data holds. TX Text Control raises it for the merge fields that stand
            // for images.
            foreach (var img in TextComponent.Images)
                ImageMerged?.Invoke(this, new ImageMergedEventArgs { ID = img.ID });
            foreach (var bc in TextComponent.Barcodes)
                BarcodeMerged?.Invoke(this, new BarcodeMergedEventArgs { Barcode = bc });
        }

        public void Dispose() { }
    }
}

namespace TXTextControl.DocumentServer.Fields
{
    public static class Constants
    {
        public const string TXMergeField = "MERGEFIELD";
        public const string TXDateField = "DATE";
        public const string TXIncludeText = "INCLUDETEXT";
        public const string TXIfField = "IF";
        public const string TXNextIfField = "NEXTIF";
    }

    public enum DialogResult { OK, Cancel }

    public enum TextFormatOptions { None, UppercaseAll, LowercaseAll, UppercaseFirstLetterOfFirstWord, UppercaseFirstLetterOfEachWord }

    /// <summary>A DATE application field.</summary>
    public class DateField
    {
        public ApplicationField ApplicationField { get; }
        public DateField() : this(new ApplicationField(Constants.TXDateField, DateTime.Now.ToShortDateString(), new string[0])) { }
        public DateField(ApplicationField field) { ApplicationField = field; }
        /// <summary>The field's settings dialog; this stand-in shows none.</summary>
        public DialogResult ShowDialog() => DialogResult.Cancel;
        public DialogResult ShowDialog(System.Windows.Forms.IWin32Window owner, bool rightToLeft) => DialogResult.Cancel;
    }

    /// <summary>An INCLUDETEXT, IF or NEXTIF application field, as the designer edits it.</summary>
    public class IncludeText
    {
        public ApplicationField ApplicationField { get; }
        public IncludeText(ApplicationField field) { ApplicationField = field; }
        /// <summary>The field's settings dialog; this stand-in shows none.</summary>
        public DialogResult ShowDialog(System.Windows.Forms.IWin32Window owner, bool rightToLeft) => DialogResult.Cancel;
    }

    public class IfField
    {
        public ApplicationField ApplicationField { get; }
        public IfField(ApplicationField field) { ApplicationField = field; }
        public DialogResult ShowDialog(System.Windows.Forms.IWin32Window owner, bool rightToLeft) => DialogResult.Cancel;
    }

    public class NextIfField
    {
        public ApplicationField ApplicationField { get; }
        public NextIfField(ApplicationField field) { ApplicationField = field; }
        public DialogResult ShowDialog(System.Windows.Forms.IWin32Window owner, bool rightToLeft) => DialogResult.Cancel;
    }

    /// <summary>A MERGEFIELD application field: parameter 0 is the column name.</summary>
    public class MergeField
    {
        public ApplicationField ApplicationField { get; }
        public MergeField() : this(new ApplicationField(Constants.TXMergeField, "", new[] { "" })) { }
        public MergeField(ApplicationField field) { ApplicationField = field; }
        public string Name
        {
            get => ApplicationField.Parameters != null && ApplicationField.Parameters.Length > 0 ? ApplicationField.Parameters[0] : null;
            set { ApplicationField.Parameters = new[] { value }; ApplicationField.Name = value; }
        }
        public string Text { get => ApplicationField.Text; set => ApplicationField.Text = value; }
        public string NumericFormat { get => ApplicationField.NumericFormat; set => ApplicationField.NumericFormat = value; }
        public string DateTimeFormat { get => ApplicationField.DateTimeFormat; set => ApplicationField.DateTimeFormat = value; }
        public TextFormatOptions TextFormat { get => (TextFormatOptions)ApplicationField.TextFormat; set => ApplicationField.TextFormat = (int)value; }
        public string TextAfter { get => ApplicationField.TextAfter; set => ApplicationField.TextAfter = value; }

        /// <summary>The value as the field shows it: its numeric, date or text format, then TextAfter.</summary>
        internal string Format(object value)
        {
            string s;
            if (value is IFormattable f && !string.IsNullOrEmpty(NumericFormat) && !(value is DateTime)) s = f.ToString(NumericFormat, null);
            else if (value is DateTime d && !string.IsNullOrEmpty(DateTimeFormat)) s = d.ToString(DateTimeFormat);
            else s = Convert.ToString(value);
            switch (TextFormat)
            {
                case TextFormatOptions.UppercaseAll: s = s.ToUpper(); break;
                case TextFormatOptions.LowercaseAll: s = s.ToLower(); break;
                case TextFormatOptions.UppercaseFirstLetterOfFirstWord: if (s.Length > 0) s = char.ToUpper(s[0]) + s.Substring(1); break;
                case TextFormatOptions.UppercaseFirstLetterOfEachWord: s = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(s); break;
            }
            return s + (TextAfter ?? "");
        }
        /// <summary>The field's settings dialog; this stand-in shows none.</summary>
        public DialogResult ShowDialog(System.Windows.Forms.IWin32Window owner, bool rightToLeft) => DialogResult.Cancel;
    }

    public class NextField
    {
        public ApplicationField ApplicationField { get; }
        public NextField() { ApplicationField = new ApplicationField("NEXT", "", new string[0]); }
        public NextField(ApplicationField field) { ApplicationField = field; }
    }
}

namespace TXTextControl.DocumentServer.DataSources
{
    public class DataColumnInfo
    {
        public string ColumnName { get; set; }
    }

    public class DataTableInfo
    {
        public string TableName { get; set; }
        public DataColumnInfo[] Columns { get; set; } = new DataColumnInfo[0];
        public DataTableInfo[] ChildTables { get; set; } = new DataTableInfo[0];
    }

    /// <summary>Describes the tables and columns of the data set the report merges.</summary>
    public class DataSourceManager
    {
        public DataTableInfo[] DataTables { get; private set; } = new DataTableInfo[0];
        public DataTableInfo MasterDataTableInfo { get; set; }

        public void LoadDataSet(DataSet ds)
        {
            var infos = new Dictionary<DataTable, DataTableInfo>();
            foreach (DataTable t in ds.Tables)
                infos[t] = new DataTableInfo
                {
                    TableName = t.TableName,
                    Columns = t.Columns.Cast<DataColumn>().Select(c => new DataColumnInfo { ColumnName = c.ColumnName }).ToArray()
                };
            foreach (var kv in infos)
                kv.Value.ChildTables = ds.Relations.Cast<DataRelation>().Where(r => r.ParentTable == kv.Key).Select(r => infos[r.ChildTable]).ToArray();
            DataTables = infos.Values.ToArray();
            MasterDataTableInfo = DataTables.FirstOrDefault(i => !ds.Relations.Cast<DataRelation>().Any(r => r.ChildTable.TableName == i.TableName));
        }

        /// <summary>True where the table is a merge block (a child table of the data set).</summary>
        public static bool IsMergeBlock(SubTextPart part) => part != null && part.Name != null && part.Name.StartsWith("txmb_");
    }
}

// Stand-in for TX Text Control: namespaces the program imports (Program.cs,
// PartProperties.cs, Report3Form.cs) but calls nothing from; each holds one empty type so that
// the imports resolve.
namespace TXTextControl.Document { public class DocumentNamespace { } }
namespace TXTextControl.DocumentServer.Windows.Forms
{
    public class FormsNamespace { }

    /// <summary>The dialog that sets the merge blocks' filter and sort order; an empty dialog here.</summary>
    public class EditMergeBlocksDialog : System.Windows.Forms.Form
    {
        public EditMergeBlocksDialog(DataSources.DataSourceManager dataSourceManager, TextControl textControl) { }
    }
}
namespace TXDocumentServer { public class DocumentServerNamespace { } }

// Stand-in for TX Text Control's ribbon user interface (TXTextControl.Windows.Forms.Ribbon), the
// barcode frame and control (TXTextControl.Barcode) and the chart drawing events
// (TXTextControl.DataVisualization): plain WinForms controls that hold what the designer sets.
namespace TXTextControl.Windows.Forms.Ribbon
{
    public class RibbonButton : Button
    {
        /// <summary>Ribbon items take the ribbon's colour (a transparent back colour).</summary>
        public RibbonButton() { SetStyle(ControlStyles.SupportsTransparentBackColor, true); }
        public System.Drawing.Image LargeIcon { get; set; }
        public System.Drawing.Image SmallIcon { get; set; }
        public string KeyTip { get; set; }
    }
    public class RibbonSeperator : Control
    {
        public RibbonSeperator() { SetStyle(ControlStyles.SupportsTransparentBackColor, true); }
    }
    public class RibbonTab : TabPage
    {
        /// <summary>The tab's groups of items (a stand-in tab starts with five empty ones).</summary>
        public List<RibbonGroup> RibbonGroups { get; } = Enumerable.Range(0, 5).Select(i => new RibbonGroup()).ToList();
    }
    public class RibbonGroup
    {
        public List<Control> RibbonItems { get; } = new List<Control>();
    }
    public class RibbonFormattingTab : RibbonTab { }
    public class RibbonInsertTab : RibbonTab { }
    public class RibbonPageLayoutTab : RibbonTab { }
    public class RibbonViewTab : RibbonTab { }
    public class RibbonReportingTab : RibbonTab
    {
        public enum RibbonItem { BlockField, EditMergeBlocks, FormFields, BarcodeField, ExecuteScriptWhenMerging }
        readonly Dictionary<RibbonItem, Control> items = new Dictionary<RibbonItem, Control>();
        /// <summary>The tab's built-in item (a plain button here).</summary>
        public Control FindItem(RibbonItem item)
        {
            if (!items.TryGetValue(item, out Control c))
                items[item] = c = new RibbonButton { Text = item.ToString() };
            return c;
        }
        public DocumentServer.DataSources.DataSourceManager DataSourceManager { get; } = new DocumentServer.DataSources.DataSourceManager();
    }
    public class RibbonTableLayoutTab : RibbonTab
    {
        public enum RibbonItem { MenuButtonDistribute }
        readonly Dictionary<RibbonItem, Control> items = new Dictionary<RibbonItem, Control>();
        /// <summary>The tab's built-in item: the Distribute menu holds four buttons here.</summary>
        public Control FindItem(RibbonItem item)
        {
            if (!items.TryGetValue(item, out Control c))
            {
                var m = new RibbonMenuButton();
                for (int i = 0; i < 4; i++) m.DropDownItems.Add(new RibbonButton());
                items[item] = c = m;
            }
            return c;
        }
    }
    public class RibbonMenuButton : RibbonButton
    {
        public List<Control> DropDownItems { get; } = new List<Control>();
    }
    public class RibbonFrameLayoutTab : RibbonTab { }
    public class RibbonFormulaTab : RibbonTab { }
    public class RibbonFormFieldsTab : RibbonTab { }
    public class RibbonChartLayoutTab : RibbonTab { }

    public class ContextualTabGroup : Component2
    {
        public string Header { get; set; }
        public List<RibbonTab> ContextualTabs { get; } = new List<RibbonTab>();
        public bool Visible { get; set; }
        public Color BackColor { get; set; }
        public string Name { get; set; }
    }

    public class Component2 : System.ComponentModel.Component { }

    public class Ribbon : TabControl
    {
        public List<Control> ApplicationMenuItems { get; } = new List<Control>();
        public List<ContextualTabGroup> ContextualTabGroups { get; } = new List<ContextualTabGroup>();
        public bool HotTrack { get; set; }
    }

    public class RibbonForm : Form
    {
        /// <summary>
        /// The buttons are dropped here, so no quick access toolbar is filled; the TX RibbonForm
        /// places them on its quick access toolbar.
        /// </summary>
        public void SetQuickAccessToolbarStandardItems(RibbonButton[] items) { }
    }
}

namespace TXTextControl.Barcode
{
    /// <summary>Where the barcode sits in its frame.</summary>
    public enum Alignment { TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight }

    public class BarcodeFrame : FrameBase
    {
        public TXBarcodeControl Barcode { get; set; } = new TXBarcodeControl();
    }

    public enum BarcodeType { Automatic, QRCode, Code128, Code39, EAN13, DataMatrix, PDF417 }

    public class TXBarcodeControl : UserControl
    {
        public BarcodeType BarcodeType { get; set; }
        public Alignment Alignment { get; set; }
        public int UpperTextLength { get; set; }
        public bool ShowText { get; set; }
        public int Angle { get; set; }
        public string AdditionalText { get; set; }
        public static string GetDefaultText(BarcodeType type) => type == BarcodeType.EAN13 ? "123456789012" : "12345678";
        public static int GetMinimumTextLength(BarcodeType type) => type == BarcodeType.EAN13 ? 12 : 1;
        public static int GetMaximumTextLength(BarcodeType type) => type == BarcodeType.EAN13 ? 13 : 1000;
        public static bool IsTextValid(BarcodeType type, string text) =>
            text != null && text.Length >= GetMinimumTextLength(type) && text.Length <= GetMaximumTextLength(type);
        public static bool IsTextValid(BarcodeType type, string text, out string error)
        {
            error = IsTextValid(type, text) ? "" : "Invalid text length";
            return error.Length == 0;
        }
    }
}

namespace TXTextControl.DataVisualization
{
    public class DrawingEventArgs : EventArgs { }
    public delegate void DrawingEventHandler(object sender, DrawingEventArgs e);
    public class ChartFrame : FrameBase { }
}

// Stand-in for TX Text Control (TXTextControl): the word-processing control the report designer
// (DALVEREX/DORROTRA/Report3) edits its templates in. It keeps the document as plain text plus
// its merge fields, tables, images and sections; it renders no pages. Save writes plain text
// (PlainText, InternalUnicodeFormat, RichTextFormat, WordprocessingML) or a one-font PDF
// (AdobePDF); Load reads those text formats back.
namespace TXTextControl
{
    public enum StreamType { PlainText, RichTextFormat, AdobePDF, WordprocessingML, InternalUnicodeFormat, HTMLFormat, MSWord }
    public enum BinaryStreamType { InternalUnicodeFormat, MSWord, AdobePDF }
    public enum InsertionMode { Insert, Overwrite }
    public enum ImageSaveMode { Link, SaveAsData }
    public enum HorizontalAlignment { Left, Center, Right, Justify }
    public enum VerticalAlignment { Top, Center, Bottom }
    public enum RulerBarAlignment { Left, Top }
    public enum TableAddPosition { Before, After }
    public enum MeasuringUnit { Twips, Millimeter, Inch, Point, Pixel, Centimeter }
    public enum AppendSettings { None, StartWithNewSection, StartWithNewPage }

    public class UserDefinedPropertyDictionary : Hashtable { }

    public class LoadSettings
    {
        public UserDefinedPropertyDictionary UserDefinedDocumentProperties { get; set; } = new UserDefinedPropertyDictionary();
    }

    public class SaveSettings
    {
        public UserDefinedPropertyDictionary UserDefinedDocumentProperties { get; set; } = new UserDefinedPropertyDictionary();
        public string SavedFile { get; set; }
    }

    public class ParagraphFormat
    {
        public HorizontalAlignment Alignment { get; set; }
    }

    /// <summary>The selected span of the document text.</summary>
    public class Selection
    {
        readonly TextControl owner;
        internal Selection(TextControl owner) { this.owner = owner; }
        public int Start { get; set; }
        public int Length { get; set; }
        public ParagraphFormat ParagraphFormat { get; set; } = new ParagraphFormat();
        public string Text
        {
            get
            {
                int s = Math.Min(Start, owner.Text.Length);
                return owner.Text.Substring(s, Math.Min(Length, owner.Text.Length - s));
            }
            set
            {
                int s = Math.Min(Start, owner.Text.Length);
                int l = Math.Min(Length, owner.Text.Length - s);
                owner.Text = owner.Text.Substring(0, s) + (value ?? "") + owner.Text.Substring(s + l);
                Length = (value ?? "").Length;
            }
        }
    }

    /// <summary>A list of the control's objects with the TX lookups (GetItem: the current one).</summary>
    public class ItemCollection<T> : IEnumerable<T> where T : class
    {
        internal readonly List<T> items = new List<T>();
        public int Count => items.Count;
        /// <summary>
        /// Here GetItem returns the item most recently added, or null once that item is removed. TX
        /// Text Control's GetItem gives the item at the current input position or selection.
        /// </summary>
        public T GetItem() => current;
        internal T current;
        public void Add(T item) { items.Add(item); current = item; }
        public bool Remove(T item) { if (current == item) current = null; return items.Remove(item); }
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class ApplicationField
    {
        public string TypeName { get; set; }
        public string[] Parameters { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
        public bool ShowActivated { get; set; }
        public bool DoubledInputPosition { get; set; }
        public bool Deleteable { get; set; } = true;
        public bool Editable { get; set; } = true;
        public ApplicationField(string typeName, string text, string[] parameters) { TypeName = typeName; Text = text; Parameters = parameters; }
        // The merge formats a MergeField keeps on its field.
        internal string NumericFormat, DateTimeFormat, TextAfter;
        internal int TextFormat;
    }

    public class ApplicationFieldCollection : ItemCollection<ApplicationField> { }

    public class FrameBase
    {
        public string Name { get; set; }
        public Size Size { get; set; }
        public int ID { get; set; }
    }

    public class Image : FrameBase
    {
        public Image() { }
        public Image(System.Drawing.Image image, int filterIndex) { Picture = image; ExportFilterIndex = filterIndex; if (image != null) Size = image.Size; }
        public Image(string fileName, int filterIndex) { FileName = fileName; ExportFilterIndex = filterIndex; }
        public System.Drawing.Image Picture { get; set; }
        public string FileName { get; set; }
        public int ExportFilterIndex { get; set; }
        public ImageSaveMode SaveMode { get; set; }
        public double HorizontalScaling { get; set; } = 100;
        public double VerticalScaling { get; set; } = 100;
    }

    public class ImageCollection : ItemCollection<Image>
    {
        /// <summary>
        /// The textPosition argument is ignored here. The image is only appended to the list and
        /// always reported as added, whereas TX Text Control inserts it into the text at that
        /// position.
        /// </summary>
        public bool Add(Image image, int textPosition) { Add(image); return true; }
    }
    public class FrameCollection : ItemCollection<FrameBase> { }

    public class TableCellFormat
    {
        public Color BackColor { get; set; } = Color.White;
        public Color LeftBorderColor { get; set; } = Color.Black;
        public Color RightBorderColor { get; set; } = Color.Black;
        public Color TopBorderColor { get; set; } = Color.Black;
        public Color BottomBorderColor { get; set; } = Color.Black;
        public int LeftBorderWidth { get; set; }
        public int RightBorderWidth { get; set; }
        public int TopBorderWidth { get; set; }
        public int BottomBorderWidth { get; set; }
        public int LeftTextDistance { get; set; }
        public int RightTextDistance { get; set; }
        public int TopTextDistance { get; set; }
        public int BottomTextDistance { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
    }

    public class TableCell
    {
        public int Row { get; internal set; }
        public int Column { get; internal set; }
        public int Start { get; internal set; }
        public int Width { get; set; }
        public string Text { get; set; } = "";
        public TableCellFormat CellFormat { get; set; } = new TableCellFormat();
    }

    public class TableRow
    {
        public int Row { get; internal set; }
        public int MinimumHeight { get; set; }
        public bool AllowPageBreak { get; set; } = true;
        public bool IsHeader { get; set; }
        public TableCellFormat CellFormat { get; set; } = new TableCellFormat();
        internal TableRowCollection owner;
        /// <summary>Makes the row the current one of its table.</summary>
        public void Select() { if (owner != null) owner.current = this; }
    }

    public class TableColumn
    {
        public int Column { get; internal set; }
    }

    public class TableCellCollection : IEnumerable<TableCell>
    {
        internal readonly List<TableCell> cells = new List<TableCell>();
        public TableCell GetItem(int row, int column) => cells.FirstOrDefault(c => c.Row == row && c.Column == column);
        /// <summary>The cell at the input position: here the first cell of the current row.</summary>
        public TableCell GetItem() => rows?.current == null ? cells.FirstOrDefault() : cells.FirstOrDefault(c => c.Row == rows.current.Row);
        internal TableRowCollection rows;
        public int Count => cells.Count;
        public IEnumerator<TableCell> GetEnumerator() => cells.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => cells.GetEnumerator();
    }

    public class TableRowCollection : IEnumerable<TableRow>
    {
        internal readonly List<TableRow> rows = new List<TableRow>();
        readonly Table table;
        internal TableRowCollection(Table t) { table = t; }
        public int Count => rows.Count;
        public TableRow GetItem(int row) => rows.FirstOrDefault(r => r.Row == row);
        internal TableRow current;
        /// <summary>The current row (the one last selected).</summary>
        public TableRow GetItem() => current;
        /// <summary>Removes the current row.</summary>
        public bool Remove() => current != null && Remove(current.Row);
        /// <summary>
        /// The position argument is ignored: rows are always appended after the last row, each with
        /// one empty cell per column. TX Text Control inserts them before or after the current row.
        /// </summary>
        public bool Add(TableAddPosition position, int count)
        {
            for (int i = 0; i < count; i++) table.AddRow();
            return true;
        }
        /// <summary>
        /// The remaining rows and cells keep their Row numbers here, while TX Text Control numbers
        /// table rows by their position.
        /// </summary>
        public bool Remove(int row)
        {
            if (current != null && current.Row == row) current = null;
            rows.RemoveAll(r => r.Row == row);
            table.Cells.cells.RemoveAll(c => c.Row == row);
            return true;
        }
        public IEnumerator<TableRow> GetEnumerator() => rows.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => rows.GetEnumerator();
    }

    public class TableColumnCollection : IEnumerable<TableColumn>
    {
        internal readonly List<TableColumn> columns = new List<TableColumn>();
        public int Count => columns.Count;
        public IEnumerator<TableColumn> GetEnumerator() => columns.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => columns.GetEnumerator();
    }

    public class Table
    {
        public int ID { get; set; }
        public TableRowCollection Rows { get; }
        public TableColumnCollection Columns { get; } = new TableColumnCollection();
        public TableCellCollection Cells { get; } = new TableCellCollection();
        public Table(int rows, int columns, int id)
        {
            ID = id;
            Rows = new TableRowCollection(this);
            Cells.rows = Rows;
            for (int c = 1; c <= columns; c++) Columns.columns.Add(new TableColumn { Column = c });
            for (int r = 0; r < rows; r++) AddRow();
        }
        internal void AddRow()
        {
            int r = Rows.Count + 1;
            Rows.rows.Add(new TableRow { Row = r, owner = Rows });
            for (int c = 1; c <= Columns.Count; c++) Cells.cells.Add(new TableCell { Row = r, Column = c });
        }
    }

    public class TableCollection : ItemCollection<Table>
    {
        public bool GridLines { get; set; }
        public Table GetItem(int id) => items.FirstOrDefault(t => t.ID == id);
        public bool Add(int rows, int columns, int id) { Add(new Table(rows, columns, id)); return true; }
    }

    public class PageSize
    {
        public double Width { get; set; } = 11906;
        public double Height { get; set; } = 16838;
    }

    public class PageMargins
    {
        public double Left { get; set; } = 1134;
        public double Right { get; set; } = 1134;
        public double Top { get; set; } = 1134;
        public double Bottom { get; set; } = 1134;
    }

    public class SectionFormat
    {
        public PageSize PageSize { get; set; } = new PageSize();
        public PageMargins PageMargins { get; set; } = new PageMargins();
        public bool Landscape { get; set; }
    }

    public class Section
    {
        public SectionFormat Format { get; set; } = new SectionFormat();
    }

    public class SectionCollection : ItemCollection<Section> { }

    public class Page
    {
        public enum PageContent { All, Text }
        public int Number { get; internal set; }
        public int Start { get; internal set; }
        public int Length { get; internal set; }
        /// <summary>A blank page image of A4 at the given resolution (the stand-in renders no text).</summary>
        public Bitmap GetImage(double dpi, PageContent content) => new Bitmap((int)(8.27 * dpi), (int)(11.69 * dpi));
    }

    public class PageCollection : List<Page> { }

    public class InputPosition
    {
        public int TextPosition { get; }
        public InputPosition(int textPosition) { TextPosition = textPosition; }
    }

    public class TextPart { }
    public class TextPartCollection
    {
        readonly TextPart main = new TextPart();
        public TextPart GetMainText() => main;
        /// <summary>
        /// Does nothing here; in TX Text Control it makes the given part the one that input and
        /// editing go to.
        /// </summary>
        public void Activate(TextPart part) { }
    }

    public class SubTextPart
    {
        public string Name { get; set; }
        public int ID { get; set; }
        public SubTextPart(string name, int id) { Name = name; ID = id; }
        public SubTextPart(string name, int id, int start, int length) : this(name, id) { Start = start; Length = length; }
        public int Start { get; set; }
        public int Length { get; set; }
    }
    public class SubTextPartCollection : ItemCollection<SubTextPart>
    {
        /// <summary>
        /// keepText and keepNested are ignored; the part is only dropped from the list, while TX
        /// Text Control deletes the part's text when keepText is false.
        /// </summary>
        public bool Remove(SubTextPart part, bool keepText, bool keepNested) => Remove(part);
    }

    public class FrameEventArgs : EventArgs
    {
        public FrameBase Frame { get; }
        public FrameEventArgs(FrameBase frame) { Frame = frame; }
    }
    public delegate void FrameEventHandler(object sender, FrameEventArgs e);

    public class TextFieldEventArgs : EventArgs
    {
        public ApplicationField TextField { get; }
        public TextFieldEventArgs(ApplicationField f) { TextField = f; }
    }
    public delegate void TextFieldEventHandler(object sender, TextFieldEventArgs e);

    public class TextContextMenuEventArgs : EventArgs
    {
        public ContextMenuStrip TextContextMenu { get; set; }
        public TextContextMenuLocation ContextMenuLocation { get; set; }
    }
    public delegate void TextContextMenuEventHandler(object sender, TextContextMenuEventArgs e);

    [Flags]
    public enum TextContextMenuLocation { Text = 1, Field = 2, Frame = 4, Table = 8 }

    /// <summary>The colours the control marks its fields and frames with.</summary>
    public class DisplayColors
    {
        public Color FormFieldColor { get; set; } = Color.Gray;
    }

    public class TableEventArgs : EventArgs
    {
        public Table Table { get; }
        public TableEventArgs(Table t) { Table = t; }
    }
    public delegate void TableEventHandler(object sender, TableEventArgs e);

    public class DrawingCollection
    {
        /// <summary>
        /// Always null here, even while a chart is active; TX Text Control returns the drawing that
        /// is activated.
        /// </summary>
        public object GetActivatedItem() => null;
    }

    public class RulerBar : UserControl
    {
        public RulerBarAlignment Alignment { get; set; }
    }

    public class StatusBar : UserControl { }

    /// <summary>The text-editing control: a plain panel that holds the document.</summary>
    public class TextControl : UserControl
    {
        string text = "";
        public TextControl() { Selection = new Selection(this); Sections.Add(new Section()); }

        public override string Text { get => text; set { text = value ?? ""; Changed?.Invoke(this, EventArgs.Empty); } }
        public Selection Selection { get; set; }
        public ApplicationFieldCollection ApplicationFields { get; } = new ApplicationFieldCollection();
        public TableCollection Tables { get; } = new TableCollection();
        public ImageCollection Images { get; } = new ImageCollection();
        public FrameCollection Frames { get; } = new FrameCollection();
        public ItemCollection<Barcode.BarcodeFrame> Barcodes { get; } = new ItemCollection<Barcode.BarcodeFrame>();
        public DrawingCollection Drawings { get; } = new DrawingCollection();
        public SectionCollection Sections { get; } = new SectionCollection();
        public TextPartCollection TextParts { get; } = new TextPartCollection();
        public SubTextPartCollection SubTextParts { get; } = new SubTextPartCollection();
        public InsertionMode InsertionMode { get; set; }
        public MeasuringUnit PageUnit { get; set; } = MeasuringUnit.Twips;
        public InputPosition InputPosition { get; set; } = new InputPosition(0);
        public Point ScrollLocation { get; set; }
        public bool CanPrint => true;
        public bool CanEdit { get; set; } = true;
        public DisplayColors DisplayColors { get; } = new DisplayColors();
        public string FormattingPrinter { get; set; }
        public bool HideSelection { get; set; }
        public Windows.Forms.Ribbon.Ribbon Ribbon { get; set; }
        public RulerBar RulerBar { get; set; }
        public RulerBar VerticalRulerBar { get; set; }
        public StatusBar StatusBar { get; set; }
        public string[] UserNames { get; set; }

        public event EventHandler Changed;
        /// <summary>
        /// InputPositionChanged and the frame, drawing, context-menu, text-field and table events
        /// below are declared but never raised in this stub. TX Text Control raises them as the
        /// user works in the document. Only Changed fires here, and only from the Text setter.
        /// </summary>
        public event EventHandler InputPositionChanged;
        public event FrameEventHandler FrameSelected;
        public event FrameEventHandler FrameDeselected;
        public event FrameEventHandler FrameDoubleClicked;
        public event DataVisualization.DrawingEventHandler DrawingActivated;
        public event DataVisualization.DrawingEventHandler DrawingDeselected;
        public event TextContextMenuEventHandler TextContextMenuOpening;
        public event TextFieldEventHandler TextFieldCreated;
        public event TableEventHandler TableDeleted;

        /// <summary>
        /// Sections, sub-text parts and barcodes survive here, and Changed is not raised. TX Text
        /// Control's ResetContents clears the whole document.
        /// </summary>
        public void ResetContents()
        {
            text = "";
            ApplicationFields.items.Clear(); Tables.items.Clear(); Images.items.Clear(); Frames.items.Clear();
            Selection.Start = Selection.Length = 0;
        }
        /// <summary>
        /// No undo history is kept, so these calls do nothing here. In TX Text Control,
        /// BeginUndoAction and EndUndoAction group the edits between them into one undo step.
        /// </summary>
        public void ClearUndo() { }
        public void BeginUndoAction(string name) { }
        public void EndUndoAction() { }
        public void SelectAll() { Selection.Start = 0; Selection.Length = text.Length; }
        public void Select(int start, int length) { Selection.Start = start; Selection.Length = length; }
        /// <summary>
        /// Find and the Print and PrintPreview overloads do nothing in this stub. TX Text Control
        /// shows its find dialog, prints the document, or opens a print preview.
        /// </summary>
        public void Find() { }
        public void Print(string docName) { }
        public void Print(PrintDocument doc) { }
        public void PrintPreview(string docName) { }

        /// <summary>One page per form feed of the text.</summary>
        public PageCollection GetPages()
        {
            var pages = new PageCollection { null };
            int start = 0, n = 1;
            foreach (var part in text.Split('\f'))
            {
                pages.Add(new Page { Number = n++, Start = start, Length = part.Length });
                start += part.Length + 1;
            }
            return pages;
        }

        public void Save(string fileName, StreamType type) => Save(fileName, type, new SaveSettings());
        /// <summary>
        /// HTMLFormat and MSWord also fall through to plain UTF-8 text here, where TX Text Control
        /// writes HTML or a Word document.
        /// </summary>
        public void Save(string fileName, StreamType type, SaveSettings settings)
        {
            if (type == StreamType.AdobePDF) File.WriteAllBytes(fileName, Pdf.Write(text));
            else File.WriteAllText(fileName, text, Encoding.UTF8);
            settings.SavedFile = fileName;
        }
        public void Save(out byte[] data, BinaryStreamType type, SaveSettings settings)
        {
            // InternalUnicodeFormat and MSWord give the UTF-8 bytes of the plain text here, not
            // the binary formats TX Text Control produces.
            data = type == BinaryStreamType.AdobePDF ? Pdf.Write(text) : Encoding.UTF8.GetBytes(text);
        }

        public void Load(string fileName, StreamType type) => Load(fileName, type, new LoadSettings());
        /// <summary>A loaded document is not a change (Changed tells of edits and merges).</summary>
        public void Load(string fileName, StreamType type, LoadSettings settings)
        {
            ResetContents();
            // The stream type and the settings are ignored: the file is read as plain text
            // whatever its format, and UserDefinedDocumentProperties is left empty. TX Text
            // Control parses the format and fills those properties from the document.
            text = File.ReadAllText(fileName);
        }
        public void Load(byte[] data, BinaryStreamType type) { ResetContents(); text = Encoding.UTF8.GetString(data); }
        /// <summary>Asks for a file to open; cancelled in this stand-in.</summary>
        public DialogResult Load(StreamType types, LoadSettings settings) => DialogResult.Cancel;

        public void Append(string fileName, StreamType type, AppendSettings settings)
        {
            // The type is ignored and the file is read as plain text. Both StartWithNewSection and
            // StartWithNewPage only add a form feed, which GetPages treats as a page break; no
            // Section is added, unlike TX Text Control, which starts a new section.
            Text = text + (settings == AppendSettings.None ? "" : "\f") + File.ReadAllText(fileName);
        }
    }

    /// <summary>Writes text as a PDF: Helvetica 10 pt on A4 pages, one page per form feed or 60 lines.</summary>
    static class Pdf
    {
        public static byte[] Write(string text)
        {
            var pages = new List<List<string>>();
            foreach (var part in text.Replace("\r", "").Split('\f'))
            {
                var lines = part.Split('\n');
                for (int i = 0; i < lines.Length || i == 0; i += 60)
                    pages.Add(lines.Skip(i).Take(60).ToList());
            }
            var objs = new List<string>();
            int n = pages.Count;
            objs.Add("<< /Type /Catalog /Pages 2 0 R >>");
            objs.Add("<< /Type /Pages /Kids [" + string.Join(" ", Enumerable.Range(0, n).Select(i => (4 + 2 * i) + " 0 R")) + "] /Count " + n + " >>");
            objs.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            foreach (var page in pages)
            {
                var sb = new StringBuilder("BT /F1 10 Tf 12 TL 56 800 Td\n");
                foreach (var l in page)
                    sb.Append('(').Append(l.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") '\n");
                sb.Append("ET");
                int self = objs.Count + 1;
                objs.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (self + 1) + " 0 R >>");
                string content = sb.ToString();
                objs.Add("<< /Length " + Encoding.GetEncoding(1252).GetByteCount(content) + " >>\nstream\n" + content + "\nendstream");
            }
            var ms = new MemoryStream();
            var enc = Encoding.GetEncoding(1252);
            void W(string s) { var b = enc.GetBytes(s); ms.Write(b, 0, b.Length); }
            W("%PDF-1.4\n");
            var offsets = new List<long>();
            for (int i = 0; i < objs.Count; i++)
            {
                offsets.Add(ms.Position);
                W((i + 1) + " 0 obj\n" + objs[i] + "\nendobj\n");
            }
            long xref = ms.Position;
            W("xref\n0 " + (objs.Count + 1) + "\n0000000000 65535 f \n");
            foreach (var o in offsets) W(o.ToString("D10") + " 00000 n \n");
            W("trailer\n<< /Size " + (objs.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            return ms.ToArray();
        }
    }
}
