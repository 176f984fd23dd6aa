// Stand-in for TX Text Control's document server (TXTextControl.DocumentServer): mail merge of a
// data table into a text control's merge fields, the merge-field wrappers and the data source
// description used by the report designer.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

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
