using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DORROTRA.ILISP;
using DALVEREX.Genamo;

using TXTextControl;
using TXTextControl.DataVisualization;
using TXTextControl.DocumentServer;
using TXTextControl.DocumentServer.DataSources;
using TXTextControl.DocumentServer.Fields;
using TXTextControl.Windows.Forms.Ribbon;
using SWF = System.Windows.Forms;
using TXTextControl.DocumentServer.Windows.Forms;
using Size = System.Drawing.Size;
using Image = System.Drawing.Image;
using DialogResult = System.Windows.Forms.DialogResult;

namespace DALVEREX.DORROTRA.Report3
{
	/// <summary>
	/// The REP: callbacks, the ribbon and side-panel handlers and the merge code all read and write
	/// the same instance fields, so a script run changes what the next merge, the table combo and
	/// the field list show.
	/// </summary>
	public class Report3Form : RibbonForm,IHelpIDOverride
	{
		#region Public members

		/// <summary>
		/// Constant help key handed out through IHelpIDOverride; it does not depend on the mode or
		/// on the loaded template.
		/// </summary>
		public string HelpID
		{
			get
			{
				return "Report3";
			}
		}
		/// <summary>
		/// Unmerged template bytes, null until the first switch into report mode;
		/// MergeIntoCurrentDocument writes them just before merging and loads them back when
		/// leaving report mode.
		/// </summary>
		private byte[] document;
		/// <summary>
		/// Full path of the picture inserted for image columns; built from PathRes once in the
		/// constructor and used by InsertMergeField, which links the file rather than embedding it.
		/// </summary>
		private string ImagePlaceholder;

		/// <summary>
		/// Placeholder width-to-height ratios, rebuilt on every merge and indexed by the image IDs
		/// MergeIntoCurrentDocument assigns just before merging; Mm_ImageMerged reads them while
		/// the merge runs.
		/// </summary>
		private List<double> aspectratios;

		/// <summary>
		/// Template path used as it stands for loading and saving, while docName shows it with
		/// PathRes in front. SpecifyTemplateName replaces it with a name in the same folder ending
		/// in ".igtxd".
		/// </summary>
		public string TemplateFile;

		/// <summary>
		/// Target of the merged report. An empty string means no file yet, so SaveReport falls back
		/// to the Save As dialog and AutoSave is skipped; set by callers, by REP:SET-RESULTFILENAME
		/// and by a successful SaveAs.
		/// </summary>
		public string ResultFileName;
		/// <summary>
		/// Subfolder name below "svg/" in PathRes where M_Samples_Click asks SamplesForm for a
		/// sample template.
		/// </summary>
		public string ReportName;

        /// <summary>
        /// Data merged into the report. Every REP: function and the side panel read it at call
        /// time, so it has to be set before the form is shown; RunScript replaces the object
        /// itself, not only its contents.
        /// </summary>
        public DataSet MainDataSet;		
        /// <summary>
        /// Baseline that RunScript copies into MainDataSet before each run; scripts only ever see
        /// the copy, so this one keeps its state across runs.
        /// </summary>
        public DataSet MainDataSetBeforeScript;

        /// <summary>
        /// Display formats keyed by table name and then column name. Only REP:ADD-COLUMN adds
        /// entries; GetFormat hands out a fresh default for anything missing, and FieldExists uses
        /// the keys to recognise column names.
        /// </summary>
        public Dictionary<string,Dictionary<string, MergeFieldFormat>> fieldformat = new Dictionary<string, Dictionary<string,MergeFieldFormat>>();
		/// <summary>
		/// Paths of documents appended after the merge when AttachDocs is set; the constructor
		/// replaces this list with its own copy of the caller's list, and each file's format comes
		/// from its extension.
		/// </summary>
		public List<string> AttachedSheetDocuments = new List<string>();

		/// <summary>
		/// Printer used by PrintReport; an empty string keeps the default of a new PrintDocument.
		/// The quick print button does not look at it.
		/// </summary>
		public string Printer = "";
		/// <summary>
		/// Gate for InsertDocs; when false the attachment list is kept but nothing is appended to
		/// the report.
		/// </summary>
		public bool AttachDocs;
        /// <summary>
        /// Saves the report to ResultFileName after the startup toggle and again on each later
        /// switch into report mode; set by callers or by REP:AUTOSAVE.
        /// </summary>
        public bool AutoSave;
        /// <summary>
        /// Prints the report once, at the end of Report3Form_Shown; set by callers or by
        /// REP:AUTOPRINT.
        /// </summary>
        public bool AutoPrint;
        /// <summary>
        /// Closes the form right after the save and print steps of Report3Form_Shown; closing still
        /// runs the FormClosing prompts, depending on the unsaved flags at that moment.
        /// </summary>
        public bool SilentMode;
		#endregion

		#region Private members

		private const StreamType DefaultSaveTypes = StreamType.WordprocessingML | StreamType.AdobePDF | StreamType.RichTextFormat | StreamType.PlainText;
		/// <summary>
		/// Set of stream types offered by the control's open dialog in m_Open_Click.
		/// </summary>
		private const StreamType DefaultLoadTypes = (StreamType)7935;
        /// <summary>
        /// Read directly by Report3Form_FormClosing; every other caller goes through NeedSave,
        /// which picks one of the two by mode.
        /// </summary>
        private bool needSaveTemplate;
        private bool needSaveReport;
        /// <summary>
        /// Starts true, so the form begins in template mode; MergeIntoCurrentDocument is the only
        /// code that flips it, after it has merged or reloaded the document.
        /// </summary>
        private bool EditTemplate = true;
        /// <summary>
        /// Report script text, taken from the ReportScript document property when a template is
        /// loaded and written back by TemplateSaveSettings; empty means RunScript does nothing.
        /// </summary>
        private string startupscript = "";
        /// <summary>
        /// Engine passed in by the caller; InitLISP binds this form's REP: functions to it during
        /// construction.
        /// </summary>
        private Cam2d2.DORROTRALispEngine L;
        /// <summary>
        /// Button added to the reporting tab by ModifyReportRibbon; it opens the merge block dialog
        /// for filtering and sorting.
        /// </summary>
        private RibbonButton FilterSortButton;

        /// <summary>
        /// Entities handed to a script by REP:ENTS, in list order; null or empty makes that
        /// function return nil.
        /// </summary>
        public List<LinkListNode<Entity>> LispEnts;

        /// <summary>
        /// Set to true by REP:QUIT; the form only records the request.
        /// </summary>
        public bool QuitAfterScript;

		/// <summary>
		/// Named table designs loaded in Report3Form_Load; a later format with the same name
		/// overwrites an earlier one.
		/// </summary>
		private Dictionary<string, TableFormat> StandardTables = new Dictionary<string, TableFormat>();
		/// <summary>
		/// Table ID to design name. The map is serialised into the template, applied to every table
		/// after each merge and reapplied when Tab adds a row to a table.
		/// </summary>
		private Dictionary<int, string> TableDesign = new Dictionary<int, string>();
		/// <summary>
		/// Twips per millimetre: 1440 per inch divided by 25.4 is about 56.69.
		/// </summary>
		private double mmtotwips = 56.6925562673621;
		/// <summary>
		/// Template and report keep separate unsaved flags; which one this reads or writes depends
		/// on EditTemplate at the moment of the call.
		/// </summary>
		private bool NeedSave 
		{
			get
			{
				if(EditTemplate)
					return needSaveTemplate;
				else
					return needSaveReport;
			}
			set
			{
				if(EditTemplate)
					needSaveTemplate = value;
				else
					needSaveReport = value;
			}
		}
		/// <summary>
		/// In template mode the path is relative to PathRes; a report without a file name shows as
		/// "Report".
		/// </summary>
		public string docName
		{
			get
			{
				if(EditTemplate)
				{
					return CoreAPI.PathRes+TemplateFile;
				}
				else if(ResultFileName == "")
				{
					return "Report";
				}
				return CoreAPI.PathRes+ResultFileName;
			}
			// The setter stores the raw name while the getter adds PathRes, so in template mode
			// setting "a.igtxd" reads back as PathRes + "a.igtxd".
			set
			{
				if(EditTemplate)
					TemplateFile = value;
				else
					ResultFileName = value;
			}
		}
        #endregion

        /// <summary>
        /// InitializeComponent runs first because every later step touches its controls. The field
        /// panel starts collapsed and the title empty until Report3Form_Shown sets it; the
        /// TextControl events hooked at the end keep the unsaved flag and the contextual ribbon
        /// groups in step with the document.
        /// </summary>
        public Report3Form(Cam2d2.DORROTRALispEngine L, List<string> AttachedSheetDocs, bool attachdocs = false)
        {
            InitializeComponent();
            AttachDocs = attachdocs;
            AttachedSheetDocuments = new List<string>();
            // A copy is taken, so later changes to the caller's list do not reach the form; a null
            // list throws in AddRange.
            AttachedSheetDocuments.AddRange(AttachedSheetDocs);
            ModifyReportRibbon();
            InitializeAppMenu();
            this.Text = "";
            this.splitContainer1.Panel2Collapsed = true;
            // Derived from PathRes once, so a later change of PathRes does not move the
            // placeholder path.
            ImagePlaceholder = CoreAPI.PathRes + "placeholder.jpg";
            this.L = L;
            // Must follow the assignment above, because InitLISP registers on the L field, not on
            // the constructor parameter.
            InitLISP();
            textControl1.Changed += TextControl1_Changed;
            textControl1.InputPositionChanged += TextControl1_InputPositionChanged;
            textControl1.FrameSelected += TextControl1_FrameSelected;
            textControl1.FrameDeselected += TextControl1_FrameDeselected;
            textControl1.DrawingActivated += TextControl1_DrawingActivated;
            textControl1.DrawingDeselected += TextControl1_DrawingDeselected;
        }

        #region LISP functions
        /// <summary>
        /// Binds each REP: name to a method of this instance. Every callback reads its arguments in
        /// order with the Get*Arg calls, which advance args by reference, then hands the remainder
        /// to CheckArgSentinel; callbacks that take a table name return nil for an unknown table
        /// and T on success.
        /// </summary>
        private void InitLISP()
        {
            L.Defun("REP:GET-TABLES", RepGetTables);
            L.Defun("REP:GET-COLUMNS", RepGetColumns);
            L.Defun("REP:GET-CELL", RepGetCell);
            L.Defun("REP:SAVE-IMAGE", RepSaveImage);
            L.Defun("REP:ROW-COUNT", RepRowCount);
			L.Defun("REP:ADD-TABLE", RepAddTable);
			L.Defun("REP:ADD-COLUMN", RepAddColumn);
			L.Defun("REP:ADD-ROW", RepAddRow);
			L.Defun("REP:SET-CELL", RepSetCell);
			L.Defun("REP:SET-UNIT", RepSetUnit);
			L.Defun("REP:SET-DECIMALS", RepSetDecimals);
			L.Defun("REP:SAVE-XML", RepSaveXML);
			L.Defun("REP:DATE", RepDate);
			L.Defun("REP:TIME", RepTime);
			L.Defun("REP:ENTS",RepEnts);
            L.Defun("REP:AUTOSAVE", RepAutoSave);
            L.Defun("REP:AUTOPRINT", RepAutoPrint);
            L.Defun("REP:SET-RESULTFILENAME", RepSetResFile);
            L.Defun("REP:QUIT", RepQuit);
        }

        /// <summary>
        /// Ignores any arguments and returns nil.
        /// </summary>
        private object RepQuit(LispEngine L, Cons args)
        {
            QuitAfterScript = true;
            return null;
        }

        /// <summary>
        /// Takes one string, the new ResultFileName; it is used by the next SaveReport, AutoSave or
        /// title update.
        /// </summary>
        private object RepSetResFile(LispEngine L, Cons args)
        {
            string s = "";
            L.GetStringArg(ref args, ref s);
            L.CheckArgSentinel(args);
            ResultFileName = s;
            return null;
        }

        /// <summary>
        /// Only raises the flag; see AutoPrint for when it is read.
        /// </summary>
        private object RepAutoPrint(LispEngine L, Cons args)
        {
            AutoPrint = true;
            return null;
        }

        /// <summary>
        /// Only raises the flag; see AutoSave for when it is read.
        /// </summary>
        private object RepAutoSave(LispEngine L, Cons args)
        {
            AutoSave = true;
            return null;
        }

        /// <summary>
        /// Example: stored entities A, B, C give the Lisp list (A B C).
        /// </summary>
        private object RepEnts(LispEngine L, Cons args)
        {
            if (LispEnts == null || LispEnts.Count <= 0)
                return null;
            Cons result = null;
            // Consed from the last entity back, so the list keeps the stored order.
            for (int i = LispEnts.Count - 1; i >= 0; i--)
            {
                result = new Cons(LispEnts[i], result);
            }
            return result;
        }

		
		/// <summary>
		/// Parsing of the date argument is left to the engine, which has to be a DORROTRALispEngine
		/// for the cast to work.
		/// </summary>
		private object RepDate(LispEngine l, Cons args)
		{
			return (l as Cam2d2.DORROTRALispEngine).GetDateArg(l,ref args);
		}
		
		/// <summary>
		/// Takes one number of seconds. Example: 90 gives a TimeSpan of 1 minute 30 seconds.
		/// </summary>
		private object RepTime(LispEngine l, Cons args)
		{
			double seconds = 0.0;
			l.GetNumberArg(ref args,ref seconds);
			l.CheckArgSentinel(args);
			return TimeSpan.FromSeconds(seconds);
		}
		/// <summary>
		/// Names come back in the order of MainDataSet.Tables, including tables a script added with
		/// REP:ADD-TABLE.
		/// </summary>
		private object RepGetTables(LispEngine l, Cons args)
        {
            var tables = new List<object>();
            foreach (DataTable t in MainDataSet.Tables)
            {
                tables.Add(t.TableName);
            }
            return LispEngine.ArrayToList(tables);
        }
        /// <summary>
        /// Takes one table name and returns nil for an unknown table; for script tables the list
        /// includes the link column RepAddTable adds.
        /// </summary>
        private object RepGetColumns(LispEngine l, Cons args)
        {
            var tableName = "";
            l.GetStringArg(ref args, ref tableName);
            l.CheckArgSentinel(args);
            if (!MainDataSet.Tables.Contains(tableName))
                return null;
            var columns = new List<object>();
            foreach (DataColumn c in MainDataSet.Tables[tableName].Columns)
            {
                columns.Add(c.ColumnName);
            }
            return LispEngine.ArrayToList(columns);
        }
        /// <summary>
        /// Arguments are output file, table, column and zero-based row. Returns T only when that
        /// cell holds an Image; an out-of-range row, an unknown column or a failed save all give
        /// nil.
        /// </summary>
        private object RepSaveImage(LispEngine l, Cons args)
        {
            var outfile = "";
            var tableName = "";
            var columName = "";
            var rownr = 0;
            l.GetStringArg(ref args, ref outfile);
            l.GetStringArg(ref args, ref tableName);
            l.GetStringArg(ref args, ref columName);
            l.GetIntArg(ref args, ref rownr);
            l.CheckArgSentinel(args);
            // DataTableCollection's string indexer returns null for an unknown name instead of
            // throwing, which is what this check and the same check in the other table callbacks
            // rely on.
            var dtable = MainDataSet.Tables[tableName];
            if (dtable == null)
                return null;
            try
            {
                var v = dtable.Rows[rownr][columName];
                if (v is Image)
                {
                    (v as Image).Save(outfile);
                    return TypeT.T;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Arguments are table, column and zero-based row. The raw cell value is returned, so an
        /// empty cell comes back as DBNull.Value rather than nil, while a bad row or column gives
        /// nil.
        /// </summary>
        private object RepGetCell(LispEngine l, Cons args)
        {
            var tableName = "";
            var columName = "";
            var rownr = 0;
            l.GetStringArg(ref args, ref tableName);
            l.GetStringArg(ref args, ref columName);
            l.GetIntArg(ref args, ref rownr);
            l.CheckArgSentinel(args);
            var dtable = MainDataSet.Tables[tableName];
            if (dtable == null)
                return null;
            try
            {
                return dtable.Rows[rownr][columName];
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Takes one table name; the count includes every row, and an unknown table gives nil.
        /// </summary>
        private object RepRowCount(LispEngine l, Cons args)
        {
            var tableName = "";
            l.GetStringArg(ref args, ref tableName);
            l.CheckArgSentinel(args);
            var dtable = MainDataSet.Tables[tableName];
            if (dtable == null)
                return null;
            return dtable.Rows.Count;
        }
		
		/// <summary>
		/// Takes the new table's name. A name already in the data set makes Tables.Add throw, so
		/// nothing is added and nil comes back; the table starts with only the link column, and
		/// REP:ADD-COLUMN adds the data columns.
		/// </summary>
		private object RepAddTable(LispEngine l, Cons args)
        {
            var tableName = "";
            l.GetStringArg(ref args, ref tableName);
            l.CheckArgSentinel(args);
            var tbl = new DataTable(tableName);
            try
            {
				tbl.Columns.Add(Constants.RepFk,typeof(int)).DefaultValue = 1;
                MainDataSet.Tables.Add(tbl);
				// The new table is linked by its RepFk column to the main table's RepPk column;
				// RepFk defaults to 1, so every row added later belongs to the main record with
				// key 1. If any step throws, the script gets nil; a table added before the
				// relation fails stays in the data set.
				MainDataSet.Relations.Add(Constants.RepMainTable + tableName, MainDataSet.Tables[Constants.RepMainTable].Columns[Constants.RepPk], tbl.Columns[Constants.RepFk]);
                return TypeT.T;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Appends a row whose cells take the column defaults, so the link column gets 1 and each
        /// REP:ADD-COLUMN column gets its sample value; the new row's index is the old row count.
        /// </summary>
        private object RepAddRow(LispEngine l, Cons args)
        {
            var tableName = "";
            l.GetStringArg(ref args, ref tableName);
            l.CheckArgSentinel(args);
            var dtable = MainDataSet.Tables[tableName];
            if (dtable == null)
                return null;
            try
            {
                dtable.Rows.Add();
                return TypeT.T;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Arguments are table, column name, sample value and description. The sample fixes both
        /// the column type and its default, and a duplicate column name throws in Columns.Add
        /// before fieldformat is touched.
        /// </summary>
        private object RepAddColumn(LispEngine l, Cons args)
        {
            var tableName = "";
            var columnName = "";
			var desc = "";
            object o = null;
            l.GetStringArg(ref args, ref tableName);
            l.GetStringArg(ref args, ref columnName);
            l.GetArg(ref args, ref o);
            l.GetStringArg(ref args, ref desc);
            l.CheckArgSentinel(args);
            var dtable = MainDataSet.Tables[tableName];
            if (dtable == null)
                return null;
            try
            {
                // The column type is taken from the sample value, so a null value throws here and
                // the call returns nil without adding anything.
                var col = new DataColumn(columnName, o.GetType());
                col.DefaultValue = o;
                dtable.Columns.Add(col);
				if(!fieldformat.ContainsKey(tableName))
					fieldformat[tableName] = new Dictionary<string, MergeFieldFormat>();
				// The format is stored per table and column name; RepSetUnit and RepSetDecimals
				// only work on columns that got an entry here and return nil when it has no
				// NumericFormat.
				fieldformat[tableName][columnName] = MergeFieldFormat.AsAuto(o,desc);
				fieldformat[tableName][columnName].Description = desc;
                return TypeT.T;
            }
            catch
            {
                return null;
            }
        }

		/// <summary>
		/// Arguments are table, column and unit text. Only columns registered by REP:ADD-COLUMN can
		/// take a unit; any other column makes the dictionary lookup throw, which the catch turns
		/// into nil. TableList_SelectedIndexChanged shows the unit next to the description.
		/// </summary>
		private object RepSetUnit(LispEngine l, Cons args)
        {
			var tableName = "";
            var columnName = "";
			var desc = "";
            l.GetStringArg(ref args, ref tableName);
            l.GetStringArg(ref args, ref columnName);
            l.GetStringArg(ref args, ref desc);
            l.CheckArgSentinel(args);
            var dtable = MainDataSet.Tables[tableName];
            if (dtable == null)
                return null;
            try
			{
				if(fieldformat[tableName][columnName].NumericFormat == null)
					return null;

				fieldformat[tableName][columnName].unit = desc;
				fieldformat[tableName][columnName].showunit = true;
				return TypeT.T;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Arguments are table, column and decimal count; the lookup rule is the same as in
		/// RepSetUnit.
		/// </summary>
		private object RepSetDecimals(LispEngine l, Cons args)
        {
			var tableName = "";
            var columnName = "";
			var desc = 0;
            l.GetStringArg(ref args, ref tableName);
            l.GetStringArg(ref args, ref columnName);
            l.GetIntArg(ref args, ref desc);
            l.CheckArgSentinel(args);
            var dtable = MainDataSet.Tables[tableName];
            if (dtable == null)
                return null;
            try
			{
				if(fieldformat[tableName][columnName].NumericFormat == null)
					return null;

				// Example: 2 gives "F2", a fixed-point format with two decimals.
				fieldformat[tableName][columnName].NumericFormat = "F"+desc.ToString();
				return TypeT.T;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Arguments are table, column, zero-based row and value. The row has to exist already (see
		/// REP:ADD-ROW), and a value the column type cannot take throws inside DataRow and gives
		/// nil.
		/// </summary>
		private object RepSetCell(LispEngine l, Cons args)
        {
            var tableName = "";
            var columnName = "";
            var rowNr = 0;
            object o = null;
            l.GetStringArg(ref args, ref tableName);
            l.GetStringArg(ref args, ref columnName);
            l.GetIntArg(ref args, ref rowNr);
            l.GetArg(ref args, ref o);
            l.CheckArgSentinel(args);
            var dtable = MainDataSet.Tables[tableName];
            if (dtable == null)
                return null;
            try
            {
                dtable.Rows[rowNr][columnName] = o;
                return TypeT.T;
            }
            catch
            {
                return null;
            }
        }

		/// <summary>
		/// Takes the output path. WriteXml(string) is called in its default mode, so only the data
		/// is written, without a schema; on failure the error is shown in a message box and nil is
		/// returned.
		/// </summary>
		private object RepSaveXML(LispEngine l, Cons args)
        {
            var filename = "";
            l.GetStringArg(ref args, ref filename);
            l.CheckArgSentinel(args);
            try
            {
                DataSet ds = MainDataSet.Copy();
                foreach (DataTable table in ds.Tables)
                {
                    // Image column names are collected first because table.Columns cannot be
                    // changed while it is being enumerated.
                    List<string> imgcols = new List<string>();
                    foreach (DataColumn col in table.Columns)
                    {
                        if (col.DataType == typeof(Image))
                        {
                            imgcols.Add(col.ColumnName);
                        }
                    }
                    foreach (string col in imgcols)
                    {
                        // Images are written as base64 text in a sibling column named with the
                        // "____b64" suffix, and the image column itself is removed, because
                        // WriteXml cannot serialise Image values. A copy is used so MainDataSet
                        // keeps its images.
                        table.Columns.Add(col + "____b64", typeof(string));
                    }
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        foreach (var col in imgcols)
                        {
                            // Cells without an Image, such as DBNull, leave their base64 column
                            // empty.
                            if (table.Rows[i][col] is Image)
                            {
                                var inp64 = ImageToBase64((Image)table.Rows[i][col]);
                                table.Rows[i][col + "____b64"] = inp64;
                            }
                        }
                    }
                    foreach (string col in imgcols)
                    {
                        table.Columns.Remove(col);
                    }
                }
                ds.WriteXml(filename);
                return TypeT.T;
            }
            catch (Exception e)
            {
                MessageBox.Show("Fehler beim Exportieren des XML-Datenfiles\n" + e.Message);
                return null;
            }
        }

        private string ImageToBase64(Image image)
        {
            try
            {
                Bitmap img = (image as Bitmap);
                if (img == null)
                    return null;
                MemoryStream ms = new MemoryStream();
                // Images are always re-encoded as JPEG; anything that is not a Bitmap gives null
                // and a failed encode gives an empty string.
                img.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                ms.Position = 0;
                // InsertLineBreaks breaks the base64 text into lines of 76 characters.
                return Convert.ToBase64String(ms.ToArray(), Base64FormattingOptions.InsertLineBreaks);
            }
            catch
            {
                return "";
            }
        }

        #endregion

        #region TextControl events

        /// <summary>
        /// NeedSave maps to the flag of the current mode, so edits made while the report is shown
        /// mark the report, not the template.
        /// </summary>
        private void TextControl1_Changed(object sender, EventArgs e)
        {
            this.NeedSave = true;
        }
        #endregion

        #region AppMenu events

        /// <summary>
        /// Wires the application menu buttons; the TextControl handlers and the side-panel handlers
        /// are hooked in the constructor and in InitializeComponent.
        /// </summary>
        private void InitializeAppMenu()
        {
            //App menu
            this.m_NewBtn.Click += m_NewBtn_Click;
            this.m_Open.Click += m_Open_Click;
            this.m_Samples.Click += M_Samples_Click;
            this.m_SaveBtn.Click += m_SaveBtn_Click;
            this.m_SaveAsBtn.Click += m_SaveAsBtn_Click;
            this.m_PrintPreviewBtn.Click += m_PrintPreviewBtn_Click;
            this.m_PrintBtn.Click += m_PrintBtn_Click;
            this.m_QuickPrintBtn.Click += m_QuickPrintBtn_Click;
            this.m_AttachedSheetFiles.Click += m_AttachedSheetFiles_Click;
            this.m_NewTemplate.Click += m_NewTemplate_Click;
            this.m_DefaultTemplate.Click += M_DefaultTemplate_Click;
            this.m_EditScriptBtn.Click += M_EditScriptBtn_Click;
            this.m_Reconnect.Click += M_Reconnect_Click;
            this.m_ToggleReportBtn.Click += M_ToggleReportBtn_Click;

            // The quick-access printer selector is the fourth item of the table tab's Distribute
            // menu.
            var printerSel = (((RibbonMenuButton) ribbonTableLayoutTab1.FindItem(RibbonTableLayoutTab.RibbonItem.MenuButtonDistribute)).DropDownItems[3] as RibbonButton);
            base.SetQuickAccessToolbarStandardItems(new RibbonButton[] { this.m_ToggleReportBtn, printerSel, this.m_QuickPrintBtn});

            // The design button goes into the first group of the table layout tab and calls
            // DesignTable for the table at the input position.
            var designButton = new RibbonButton { LargeIcon = imageList1.Images["magicwand"], Text = Program.LTF.TableDesign };
            designButton.Click += M_btnTableDesign_Click;
            this.ribbonTableLayoutTab1.RibbonGroups[0].RibbonItems.Add(designButton);
        }

        /// <summary>
        /// Prints straight to the default printer of a new PrintDocument without a dialog; unlike
        /// PrintReport it does not apply the Printer field.
        /// </summary>
        void m_QuickPrintBtn_Click(object sender, System.EventArgs e)
        {
            if (!this.textControl1.CanPrint)
            {
                MessageBox.Show(Program.LTF.NoPrinterWasFoundForPrinting);
                return;
            }
			var docPrint = new PrintDocument();
			try
            {
                this.textControl1.Print(docPrint);
            }
            catch
            {
                MessageBox.Show("Der Drucker " + docPrint.PrinterSettings.PrinterName + " ist zur Zeit nicht verfügbar.");
            }
        }

		void m_AttachedSheetFiles_Click(object sender, System.EventArgs e)
		{
			ListAttachmentsForm.Apply(AttachedSheetDocuments);
		}

		/// <summary>
		/// Loads a sample template picked through SamplesForm. The user first names the copy with
		/// SpecifyTemplateName, seeded with the sample's file name, so the sample file itself is
		/// never the save target; the loaded text is then marked unsaved because nothing has been
		/// written to TemplateFile yet.
		/// </summary>
		void M_Samples_Click(object sender, EventArgs e)
		{
            var sample = SamplesForm.LoadSample(CoreAPI.PathRes + "svg/"+ReportName);
            if (!File.Exists(sample))
				return;

			try
			{
				if(this.NeedSave)
				{
					var answer = MessageBox.Show(Program.LTF.SaveChangedTemplate,Program.LTF.Info,MessageBoxButtons.YesNoCancel,MessageBoxIcon.Question);
					if(answer == DialogResult.Cancel)
						return;

					if(answer == DialogResult.Yes)
						Save();
				}
				if(!SpecifyTemplateName(sample))
					return;
                this.Text = docName;
                startupscript = "";
				var loadSettings = new LoadSettings();
				this.textControl1.Load(sample,StreamType.InternalUnicodeFormat,loadSettings);
				if (loadSettings.UserDefinedDocumentProperties != null)
				{
					foreach (DictionaryEntry item in loadSettings.UserDefinedDocumentProperties)
					{
						if (item.Key.ToString() == "ReportScript")
						{
							startupscript = item.Value.ToString();
						}
						else if (item.Key.ToString() == "DorrotraTableDesign")
						{
							StringToTableDesign(item.Value.ToString());
							continue;
						}
					}
				}

				this.NeedSave = true;
                Refresh();
            }
			catch
			{
				MessageBox.Show(Program.LTF.ThisTemplateCanNotBeLoaded);
			}
		}

        private void M_btnTableDesign_Click(object sender, EventArgs e)
        {
            DesignTable();
        }

        #endregion

        private void M_DefaultTemplate_Click(object sender, EventArgs e)
		{
			try
			{
				if(this.NeedSave)
				{
					var answer = MessageBox.Show(Program.LTF.SaveChangedTemplate,Program.LTF.Info,MessageBoxButtons.YesNoCancel,MessageBoxIcon.Question);
					if(answer == DialogResult.Cancel)
						return;

					if(answer == DialogResult.Yes)
						Save();
				}

                // The default template is reports/<folder>/<folder>.igtxd, named after the folder
                // holding the current template. With Ctrl held the current document is saved there
                // instead of loaded.
                string dirName = Directory.GetParent(TemplateFile).Name;
                // Example: TemplateFile "reports/Offer/a.igtxd" gives the folder name "Offer" and
                // the path PathRes + "reports/Offer/Offer.igtxd".
                string defaultTemplateFile = CoreAPI.PathRes + "reports/" + dirName + "/"+ dirName+".igtxd";
                if (CoreAPI.IsControlDown())
                {
                    this.textControl1.Save(defaultTemplateFile, StreamType.InternalUnicodeFormat, TemplateSaveSettings());
                    MessageBox.Show("Report wurde als neue Standardvorlage gespeichert.");
                }			
				else if (File.Exists(defaultTemplateFile))
				{
					// TemplateFile stays as it was, so the next save writes the loaded default
					// content to the current template, which is why the document is marked unsaved
					// afterwards.
					this.startupscript = "";
					var loadSettings = new LoadSettings();
					this.textControl1.Load(defaultTemplateFile, StreamType.InternalUnicodeFormat, loadSettings);
					if (loadSettings.UserDefinedDocumentProperties != null)
					{
						foreach (DictionaryEntry item in loadSettings.UserDefinedDocumentProperties)
						{
							if (item.Key.ToString() == "ReportScript")
							{
								this.startupscript = item.Value.ToString();
							}
							else if (item.Key.ToString() == "DorrotraTableDesign")
							{
								StringToTableDesign(item.Value.ToString());
							}
						}
					}
					this.NeedSave = true;
				}
				else
				{
					MessageBox.Show("Die Datei existiert nicht: " + defaultTemplateFile);
				}
			}
			catch
			{
				MessageBox.Show(Program.LTF.ThisTemplateCanNotBeLoaded);
			}
		}

		/// <summary>
		/// Asks for a new name and saves the current document under it; the content is not cleared,
		/// so the new template starts as a copy of what is on screen, script and table designs
		/// included.
		/// </summary>
		void m_NewTemplate_Click(object sender, EventArgs e)
		{
			if(this.NeedSave)
			{
				var answer = MessageBox.Show(Program.LTF.SaveChangedTemplate,Program.LTF.Info,MessageBoxButtons.YesNoCancel,MessageBoxIcon.Question);
				if(answer == DialogResult.Cancel)
					return;

				if(answer == DialogResult.Yes)
					Save();
			}
			if(this.SpecifyTemplateName())
			{
				this.Text = docName;
				Refresh();
				this.SaveTemplate();
			}
		}

		/// <summary>
		/// Returns false when the user cancels or refuses to overwrite; on success TemplateFile
		/// points at the new name in the same folder. Characters not allowed in file names become
		/// '_'.
		/// </summary>
		private bool SpecifyTemplateName(string rname = "")
		{
			// Example: TemplateFile "reports/Offer/a.igtxd" gives the folder "reports/Offer/" and
			// the offered name "a", or "a_neu" when a.igtxd already exists there.
			var folder = Path.GetDirectoryName(TemplateFile) + "/";
			if (rname == "")
			{
				rname = this.TemplateFile;
			}

			var name0 = Path.GetFileNameWithoutExtension(rname);
			var name = name0;
			// An existing file gets "_neu" offered as the name, so accepting the default does not
			// overwrite it.
			if (File.Exists(folder + name + ".igtxd"))
			{
				name = name0 + "_neu";
			}
			if (!InputStringForm.Show(LTF.Name, "Dateiname:", ref name, true, false, false))
				return false;

			// Example: a typed name "Offer:1" is stored as "Offer_1.igtxd".
			var invalids = Path.GetInvalidFileNameChars();
			foreach (var c in invalids)
			{
				name = name.Replace(c, '_');
			}
			if (File.Exists(folder + name + ".igtxd"))
			{
				// This file already exists, overwrite?
				if (MessageBox.Show(this, LTF.ThisFileAllreadyExistsOverwrite, "Datei " + name, MessageBoxButtons.YesNo) != DialogResult.Yes)
				{
					return false;
				}
			}
            this.TemplateFile = folder + name + ".igtxd";
			return true;
		}

		void M_ToggleReportBtn_Click(object sender, EventArgs e)
		{
			ToggleReport();
		}

		/// <summary>
		/// Reloads the data source and then locks every application field in the same way new merge
		/// fields are created, so fields that came in from a file behave like inserted ones.
		/// </summary>
		private void M_Reconnect_Click(object sender, System.EventArgs e)
		{
			LoadDataset();
			foreach(ApplicationField field in this.textControl1.ApplicationFields)
			{
				field.ShowActivated = true;
				field.DoubledInputPosition = true;
				field.Deleteable = false;
				field.Editable = false;
			}
		}

		/// <summary>
		/// The script goes through a file under PathData because the editor is a separate command;
		/// the text is read back after InvokeUserCommand returns and is then marked unsaved.
		/// </summary>
		void M_EditScriptBtn_Click(object sender, EventArgs e)
		{
            // Script editing applies to the template only; ToggleReport also disables this button
            // while the report is shown.
            if (!this.EditTemplate)
            {
                return;
            }
            // Fixed file path, overwritten on each call; it carries the script text to the editor
            // command and back.
            var file = CoreAPI.PathData + @"\ReportScript.ilsp";
            File.WriteAllText(file, this.startupscript);
            MainForm.SetAppToRun(file, "");
            Program.MainForm.InvokeUserCommand("60DFC12B-1035-4f73-B4D2-71C21D93C226", true);
            this.startupscript = File.ReadAllText(file);
            this.NeedSave = true;
            // The default button is No; answering Yes runs the script against a fresh copy of
            // MainDataSetBeforeScript and reloads the data source.
            if (MessageBox.Show(Program.LTF.RunScriptQuestion, LTF.Info, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.No)
            {
                RunScript();
            }
		}

		/// <summary>
		/// Opens a file through the control's own dialog. TemplateFile is not changed, so a later
		/// template save writes the opened content to the current template path; the script and
		/// table design are then taken from the file's document properties when it has them.
		/// </summary>
		void m_Open_Click(object sender, System.EventArgs e)
		{
			LoadSettings loadSettings = new LoadSettings();			
			
			if(this.textControl1.Load(DefaultLoadTypes, loadSettings) == DialogResult.OK)
			{
				this.NeedSave = true;
			}
			
			// check for custom metadata to extract the script loading template
			if (loadSettings.UserDefinedDocumentProperties != null)
			{
				foreach (DictionaryEntry item in loadSettings.UserDefinedDocumentProperties)
				{
					if (item.Key.ToString() == "ReportScript")
					{
						this.startupscript = item.Value.ToString();
						
						continue;
					}
					else if (item.Key.ToString() == "DorrotraTableDesign")
					{
						StringToTableDesign(item.Value.ToString());
						continue;
					}
				}
			}
		}

		/// <summary>
		/// docName is passed to the control as the name of the print document.
		/// </summary>
		void m_PrintBtn_Click(object sender, EventArgs e)
		{
			if(this.textControl1.CanPrint)
				this.textControl1.Print(this.docName);
		}

		/// <summary>
		/// Nothing is shown when the control reports that it cannot print; docName becomes the
		/// preview's document name.
		/// </summary>
		void m_PrintPreviewBtn_Click(object sender, System.EventArgs e)
		{
			if(!this.textControl1.CanPrint)
				return;

			this.textControl1.PrintPreview(this.docName);
		}

		void m_SaveAsBtn_Click(object sender, EventArgs e)
		{
            if (CoreAPI.IsControlDown())
            {
                // Ctrl+Save As exports page 1 as PNG at 100% instead of saving the document;
                // GetPages is indexed from 1 here.
                var bmp = textControl1.GetPages()[1].GetImage(100.0, TXTextControl.Page.PageContent.All);
                SaveFileDialog sf = new SaveFileDialog();
                sf.FileName = Path.GetFileNameWithoutExtension(TemplateFile);
                sf.Filter = "PNG Image|*.png";
                if (sf.ShowDialog() == DialogResult.OK)
                {
                    bmp.Save(sf.FileName, System.Drawing.Imaging.ImageFormat.Png);
                }
                return;
            }
            SaveAs();
        }

        /// <summary>
        /// Saves the report in a file the user picks. The filter order (txt, rtf, tt3, usf) has to
        /// match the 1-based FilterIndex values set below and the extension mapping in
        /// GetStreamTypeFromFile.
        /// </summary>
        public void SaveAs()
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			string formatsList ="";
			formatsList += "ASCII Textformat|*.txt";
			formatsList += "|Rich Text Format|*.rtf";
			formatsList += "|Teletex|*.tt3";
			formatsList += "|US Formatted Text|*.usf";
			saveFileDialog.Filter = formatsList; 

			// With a known result file the dialog opens on its folder and name and preselects the
			// filter from the extension; an extension not listed keeps filter 1.
			if(this.ResultFileName != "")
			{
				saveFileDialog.InitialDirectory = Path.GetDirectoryName(this.ResultFileName);
				saveFileDialog.FileName = Path.GetFileName(this.ResultFileName);
				saveFileDialog.DefaultExt = Path.GetExtension(this.ResultFileName);
				saveFileDialog.FilterIndex = 1;

				string upperExtension = ResultFileName.ToUpperInvariant();

				if (upperExtension.EndsWith(".RTF"))
				{
					saveFileDialog.FilterIndex = 2;
				}
				else if (upperExtension.EndsWith(".TXT"))
				{
					saveFileDialog.FilterIndex = 1;
				}
				else if (upperExtension.EndsWith(".TT3"))
				{
					saveFileDialog.FilterIndex = 3;
				}
				else if (upperExtension.EndsWith(".USF"))
				{
					saveFileDialog.FilterIndex = 4;
				}
			}

			if (saveFileDialog.ShowDialog() == DialogResult.OK)
			{
				foreach(TXTextControl.Image img in this.textControl1.Images)
				{
					// Before saving, every image is set to link rather than embed, with export
					// filter 3; both Save and SaveAs do this.
					img.ExportFilterIndex = 3;
					img.SaveMode = TXTextControl.ImageSaveMode.Link;
				}
				StreamType streamType = GetStreamTypeFromFile(saveFileDialog.FileName);

				var saveSettings = new SaveSettings();
				try
				{
					textControl1.Save(saveFileDialog.FileName,streamType,saveSettings);
				}
				catch(Exception ex)
				{
					MessageBox.Show(Program.LTF.AnErrorOccurredWhileSavingTheTemplate + ex.Message);
				}

				// extract new filename from save return value
				if (!string.IsNullOrEmpty(saveSettings.SavedFile))
				{
					this.ResultFileName = saveSettings.SavedFile;
					this.Text = this.docName;
					this.NeedSave = false;
					this.Refresh();
				}
			}
		}

		/// <summary>
		/// The mode decides the target: template mode writes TemplateFile with its script and
		/// designs, report mode writes ResultFileName or asks through Save As.
		/// </summary>
		public void Save()
		{
			foreach(TXTextControl.Image img in this.textControl1.Images)
			{
				img.ExportFilterIndex = 3;
				img.SaveMode = TXTextControl.ImageSaveMode.Link;
			}
			if (this.EditTemplate)
            {
				this.SaveTemplate();
			}
			else
				this.SaveReport();
		}

		void m_SaveBtn_Click(object sender, System.EventArgs e)
		{
			this.Save();
		}

		/// <summary>
		/// Clears the document but keeps TemplateFile and the script, so a later save writes the
		/// empty document to the current template.
		/// </summary>
		void m_NewBtn_Click(object sender, EventArgs e)
		{
			if(this.NeedSave)
			{
				var answer = MessageBox.Show(Program.LTF.SaveChangedTemplate,Program.LTF.Info,MessageBoxButtons.YesNoCancel,MessageBoxIcon.Question);
				if(answer == DialogResult.Cancel)
					return;

				if(answer == DialogResult.Yes)
					Save();
			}
			textControl1.ResetContents();
			this.NeedSave = true;
		}

		/// <summary>
		/// Looks up placeholder.jpg among the assembly's manifest resources, first by exact name
		/// and then by any name ending in ".PLACEHOLDER.JPG" compared in upper case, and returns
		/// the path of placeholder.jpg under PathData.
		/// </summary>
		private string LoadImagePlaceholder()
        {
			var thisassembly = Assembly.GetExecutingAssembly();
            var name = "placeholder.jpg";
			var stream = thisassembly.GetManifestResourceStream(name);
			if(stream == null)
			{
				var prop = "." + name.ToUpper();
				var resnames = thisassembly.GetManifestResourceNames();
				foreach(var p in resnames)
				{
					if(p.ToUpper().EndsWith(prop))
					{
						stream = thisassembly.GetManifestResourceStream(p);
						break;
					}
				}
			}
            return CoreAPI.PathData + "placeholder.jpg";
        }

		/// <summary>
		/// Frames and drawings share the frame tools group, so it is hidden only when neither a
		/// frame nor a drawing is still selected; TextControl1_FrameDeselected uses the same test.
		/// </summary>
		void  TextControl1_DrawingDeselected(object sender, TXTextControl.DataVisualization.DrawingEventArgs e)
		{
			if(this.textControl1.Frames.GetItem() == null && this.textControl1.Drawings.GetActivatedItem() == null)
				this.m_grpFrameTools.Visible = false;
		}

		void  TextControl1_DrawingActivated(object sender, TXTextControl.DataVisualization.DrawingEventArgs e)
		{
			this.m_grpFrameTools.Visible = true;
		}

		void  TextControl1_FrameDeselected(object sender, TXTextControl.FrameEventArgs e)
		{
			if(this.textControl1.Frames.GetItem() == null && this.textControl1.Drawings.GetActivatedItem() == null)
				this.m_grpFrameTools.Visible = false;
		}

		/// <summary>
		/// A chart frame gets the chart layout tab added to the group once and the header "Chart
		/// Tools"; the group is shown for every selected frame.
		/// </summary>
		void  TextControl1_FrameSelected(object sender, TXTextControl.FrameEventArgs e)
		{
			if(e.Frame is TXTextControl.DataVisualization.ChartFrame)
			{
				this.m_grpFrameTools.Header = "Chart Tools";
				if(!this.m_grpFrameTools.ContextualTabs.Contains(this.ribbonChartLayoutTab1))
					this.m_grpFrameTools.ContextualTabs.Add(this.ribbonChartLayoutTab1);
			}
			this.m_grpFrameTools.Visible = true;
		}

		/// <summary>
		/// Table tools appear only while the input position is inside a table and not inside an
		/// application field.
		/// </summary>
		void  TextControl1_InputPositionChanged(object sender, System.EventArgs e)
		{
			if(this.textControl1.ApplicationFields.GetItem() != null)
			{
				this.m_grpTableTools.Visible = false;
			}
			else
				this.m_grpTableTools.Visible = (this.textControl1.Tables.GetItem() != null);
		}

        #region Events Handling

        /// <summary>
        /// Order matters: the template and data must be loaded before ToggleReport merges them, and
        /// the report exists only after the toggle, so save and print come last. SilentMode closes
        /// the form once that is done.
        /// </summary>
        private void Report3Form_Shown(object sender, EventArgs e)
        {
            this.Text = docName;            
            this.LoadTemplate();
            this.LoadDataset();
            this.PopulateTableCombo();
            // The form starts in template mode, so this single toggle merges the data and the form
            // opens on the report.
            ToggleReport();
            // AutoSave needs a result file name; without one SaveReport would open the SaveAs
            // dialog.
            if (AutoSave && ResultFileName != "")
            {
                SaveReport();
            }
            // A preset result file without AutoSave leaves the report flagged unsaved
            // (EditTemplate is false by now), so closing asks whether to save it.
            if (ResultFileName != "" && !AutoSave)
                this.NeedSave = true;
            if (AutoPrint)
            {
                PrintReport();
            }
            if (SilentMode)
                this.Close();
        }

        private void PopulateMasterTables()
		{
        }

		/// <summary>
		/// The table name is read from the clicked button's Tag.
		/// </summary>
		private void Btn_Click(object sender, EventArgs e)
		{
			string selectedTable = (string)(sender as RibbonButton).Tag;
			SetMasterTable(selectedTable);
		}


		/// <summary>
		/// The master table is always item 0 and its child tables follow; the previous selection is
		/// restored by name or falls back to 0.
		/// </summary>
		private void PopulateTableCombo()
		{
            // preserve the current selection
            string selected = TableCombo.Text;
			TableCombo.Items.Clear();
			// MasterDataTableInfo has to exist, so LoadDataset must run before this; setting
			// SelectedIndex below raises SelectedIndexChanged, which refills TableList.
			TableCombo.Items.Add(ribbonReportingTab1.DataSourceManager.MasterDataTableInfo.TableName);
			foreach(DataTableInfo info in ribbonReportingTab1.DataSourceManager.MasterDataTableInfo.ChildTables)
			{
				TableCombo.Items.Add(info.TableName);
			}
            // check if there is a previous selection

            int i = TableCombo.Items.IndexOf(selected);

            if (i >= 0)
            {
                TableCombo.SelectedIndex = i;
            }
            else
            {
                TableCombo.SelectedIndex = 0;
            }
        }


		/// <summary>
		/// The save extensions are mapped to stream types: .txt to WordprocessingML, .tt3 to PDF,
		/// .usf to plain text, .rtf to RTF; anything else falls back to WordprocessingML. SaveAs
		/// and AttachDocs depend on this same mapping.
		/// </summary>
		private StreamType GetStreamTypeFromFile(string f)
		{
			// default value
			StreamType streamType = StreamType.WordprocessingML;

			string upperFileName = f.ToUpperInvariant();

			if (upperFileName.EndsWith(".RTF"))
				streamType = StreamType.RichTextFormat;
			else if (upperFileName.EndsWith(".TXT"))
				streamType = StreamType.WordprocessingML;
			else if (upperFileName.EndsWith(".TT3"))
				streamType = StreamType.AdobePDF;
			else if (upperFileName.EndsWith(".USF"))
				streamType = StreamType.PlainText;

			return streamType;
		}

		/// <summary>
		/// Writes the report in the format GetStreamTypeFromFile picks from ResultFileName's
		/// extension; with no name it hands over to SaveAs and returns.
		/// </summary>
		private void SaveReport()
		{
			if(this.ResultFileName == "")
			{
				this.SaveAs();
				return;
			}
			try
			{
				var streamType = GetStreamTypeFromFile(this.ResultFileName);
				this.textControl1.Save(this.ResultFileName, streamType);
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			// The report is marked saved after the attempt, whether or not an error message was
			// shown.
			this.NeedSave = false;
		}

		/// <summary>
		/// Print path used by AutoPrint: no dialog, nothing at all when the control cannot print,
		/// and a message naming Printer when printing throws.
		/// </summary>
		private void PrintReport()
		{
			if (!this.textControl1.CanPrint)
				return;

			var docPrint = new PrintDocument();
			if (Printer != "")
			{
				docPrint.PrinterSettings.PrinterName = Printer;
			}
			try
			{
				this.textControl1.Print(docPrint);
			}
			catch
			{
				MessageBox.Show("Der Drucker "+Printer+" ist zur Zeit nicht verfügbar.");
			}
		}

		/// <summary>
		/// Runs the template script against fresh data. An empty script leaves MainDataSet as it
		/// is; on an error the message is shown, MainDataSet keeps whatever the script changed
		/// before failing and the data source is not reloaded.
		/// </summary>
		private void RunScript()
		{
            if (startupscript != "")
			{
				try
				{
					// Every run starts from the copy taken before any script, so running the
					// script again does not add its tables, columns or rows a second time.
					MainDataSet = MainDataSetBeforeScript.Copy();
                    L.DoString(startupscript, "ReportScript");
                    // The data source manager has to be reloaded after the script changes
                    // MainDataSet, or the ribbon and table list still show the old structure.
                    this.LoadDataset();
					this.PopulateTableCombo();
				}
				catch(Exception ex)
				{
					MessageBox.Show("Aktualisierung der Daten mit dem Script nicht möglich!\n"+ex.Message);
				}
            }
		}

        /// <summary>
        /// A zero-length file counts as empty; callers check existence first, because
        /// FileInfo.Length throws for a missing file.
        /// </summary>
        private bool IsFileEmpty(string fname)
        {
            FileInfo f = new FileInfo(fname);
            if (f.Length == 0)
                return true;
            return false;
        }

		/// <summary>
		/// A missing, empty or unreadable template is replaced by an empty document and saved at
		/// once, so the file exists from then on.
		/// </summary>
		private void LoadTemplate()
		{
			if(!File.Exists(TemplateFile))
			{
				this.textControl1.ResetContents();
                SaveTemplate();
                return;
			}
            if(IsFileEmpty(TemplateFile))
            {
                this.textControl1.ResetContents();
                SaveTemplate();
                return;
            }

            // The script is cleared first so a template without a ReportScript property does not
            // keep the previous one.
            this.startupscript = "";

			var loadSettings = new LoadSettings();

			try
            {
                this.textControl1.Load(TemplateFile, StreamType.InternalUnicodeFormat, loadSettings);
            }
            catch
            {
                this.textControl1.ResetContents();
                SaveTemplate();
                return;
            }


			// Only the two known keys are used and other properties are ignored; a template
			// without a table design property leaves TableDesign as it was.
			if (loadSettings.UserDefinedDocumentProperties != null)
			{
				foreach (DictionaryEntry item in loadSettings.UserDefinedDocumentProperties)
				{
					if (item.Key.ToString() == "ReportScript")
					{
						this.startupscript = item.Value.ToString();						
						continue;
					}
					else if (item.Key.ToString() == "DorrotraTableDesign")
					{
						StringToTableDesign(item.Value.ToString());
						continue;
					}
				}
			}
		}

		/// <summary>
		/// In report mode the stored unmerged bytes are written, so the template file never
		/// receives merged data.
		/// </summary>
		private void SaveTemplate()
		{
			try
			{
				if(EditTemplate)
					this.textControl1.Save(this.TemplateFile, StreamType.InternalUnicodeFormat, TemplateSaveSettings());
				else
					File.WriteAllBytes(this.TemplateFile, this.document);
			}
			catch(Exception ex)
			{
			  MessageBox.Show("Fehler beim Speichern der Vorlage: "+ex.Message);
			}
			NeedSave = false;
		}

		/// <summary>
		/// Has to run after any change to MainDataSet's structure, because the table combo, the
		/// frame data menus and FindTable all read the manager's MasterDataTableInfo.
		/// </summary>
		private void LoadDataset()
		{
            this.ribbonReportingTab1.DataSourceManager.LoadDataSet(this.MainDataSet);
		}

		private void SetMasterTable(string table)
		{
		}

        #endregion


		/// <summary>
		/// Script and table design travel inside the template as user-defined document properties;
		/// every load path reads both keys back, so a new key must be added in all of them.
		/// </summary>
		private SaveSettings TemplateSaveSettings()
		{
			var p = new UserDefinedPropertyDictionary();
			p.Add("ReportScript", this.startupscript);
			p.Add("DorrotraTableDesign",TableDesignToString());
			return new SaveSettings { UserDefinedDocumentProperties = p };
		}

		/// <summary>
		/// Serialised as one "id;name" line per table, invariant culture, so StringToTableDesign
		/// can read it back on any locale.
		/// </summary>
		private string TableDesignToString()
		{
			string res = "";

			foreach(KeyValuePair<int, string> p in TableDesign)
			{
				res += p.Key.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";" + p.Value + "\n";
			}
			return res;
		}

		/// <summary>
		/// Lines that do not split into exactly two parts, including the empty line after the last
		/// newline, are skipped. A design name containing ';' is dropped, and a non-numeric id
		/// throws out of int.Parse.
		/// </summary>
		private void StringToTableDesign(string text)
		{
			TableDesign.Clear();
			var lines = text.Split(new char[] { '\n' });
			foreach(var line in lines)
			{
				var parts = line.Split(new char[] { ';' });
				if(parts.Length == 2)
				{
					TableDesign[int.Parse(parts[0],System.Globalization.CultureInfo.InvariantCulture)] = parts[1];
				}
			}
		}

        /// <summary>
        /// Switches between template and report. Entering report mode it shows the wait panel,
        /// reloads the data source, numbers the images, stores the template bytes, merges and then
        /// post-processes the result; leaving report mode it reloads the stored template.
        /// </summary>
        private void MergeIntoCurrentDocument()
		{
			if (EditTemplate)
			{
				bool saveNeed = NeedSave;
                this.panel1.Visible = true;
				// DoEvents lets the wait panel paint before the long merge blocks the UI thread.
				Application.DoEvents();
				var dataSourceManager = this.ribbonReportingTab1.DataSourceManager;
				this.LoadDataset();
				var idx = 1;
				// Index 0 holds a 1.0 filler because image IDs are numbered from 1, so
				// aspectratios[e.ID] in Mm_ImageMerged lines up with the placeholder image that
				// received that ID.
				aspectratios = new List<double>();
                aspectratios.Add(1.0);
				foreach (TXTextControl.Image img in textControl1.Images)
				{
					// IDs are rewritten on every merge so each placeholder maps to its own slot in
					// aspectratios; a placeholder with zero height gives an infinite or NaN ratio
					// here.
					img.ID = idx++;
					var s = img.Size;
					var wd = s.Width * img.HorizontalScaling;
					var ht = s.Height * img.VerticalScaling;
					// Example: a 300x200 placeholder scaled 30% both ways gives 90/60 = 1.5.
					var aspect = wd / ht;
					aspectratios.Add(aspect);
				}

				// The unmerged template is kept in the document field before merging, so switching
				// back reloads it, and SaveTemplate in report mode writes these bytes instead of
				// the merged text.
				textControl1.Save(out document, BinaryStreamType.InternalUnicodeFormat, TemplateSaveSettings());

				// The image and barcode handlers are attached before Merge runs, so every merged
				// image passes through Mm_ImageMerged; the MailMerge object is disposed once the
				// merge returns.
				using (var mm = new TXTextControl.DocumentServer.MailMerge())
				{
					mm.ImageMerged += Mm_ImageMerged;
					mm.BarcodeMerged += Mm_BarcodeMerged;
					mm.TextComponent = textControl1;
					// Only the main table is passed; child tables reach the merge through the
					// relations RepAddTable sets up on the data set.
					mm.Merge(MainDataSet.Tables[Constants.RepMainTable], true);
                }
                this.ReplaceSVG();
				// Runs after the merge because it tests the merged table contents, and before
				// ApplyTableDesign so the design is applied to the final row count.
				RemoveEmptyTableRows();
				ApplyTableDesign();
				// Attachments are appended last, so their tables are not touched by
				// RemoveEmptyTableRows or ApplyTableDesign.
				InsertDocs();
				this.panel1.Visible = false;
				NeedSave = saveNeed;
			}
			else
            {
				// Reloading the stored bytes discards the merged report and any edits made to it;
				// only a SaveReport before the toggle keeps them.
				textControl1.Load(document, BinaryStreamType.InternalUnicodeFormat);
			}

			// EditTemplate flips only after the merge or reload, so NeedSave and docName before
			// this line still refer to the mode being left; the state saved at the start is
			// restored onto the template flag, not the report flag.
			EditTemplate = !EditTemplate;
			this.Text = this.docName;
			this.Refresh();
			// The undo history is cleared so undo cannot step back across a mode switch; the main
			// text is then activated and the caret and scroll position go back to the top.
			this.textControl1.ClearUndo();
			this.textControl1.TextParts.Activate(this.textControl1.TextParts.GetMainText());
			this.textControl1.Selection.Start = 0;
            this.textControl1.Selection.Length = 0;
            this.textControl1.ScrollLocation = new Point(this.textControl1.ScrollLocation.X, 0);
        }
		
		/// <summary>
		/// Appends each attached file at the end of the document in its own section, with the
		/// stream type taken from its extension.
		/// </summary>
		private void InsertDocs()
		{
			if(this.AttachDocs && this.AttachedSheetDocuments != null && this.AttachedSheetDocuments.Count > 0)
			{
				foreach(var doc in this.AttachedSheetDocuments)
				{
					this.textControl1.Append(doc, this.GetStreamTypeFromFile(doc), AppendSettings.StartWithNewSection);
				}
			}
		}

        private void ReplaceSVG()
        {
        }

		/// <summary>
		/// Runs during the merge for each image field; e.ID is the ID the placeholder got in
		/// MergeIntoCurrentDocument, and assigning e.Image makes the merge insert the padded bitmap
		/// instead of the delivered one.
		/// </summary>
		void Mm_ImageMerged(object sender, TXTextControl.DocumentServer.MailMerge.ImageMergedEventArgs e)
		{
			// A field that delivered no image keeps the merge's default handling.
			if (e.Image == null)
				return;

			// A merged image narrower than the placeholder's ratio is padded sideways to that
			// ratio; wider images are left as delivered. Example: 100x200 against 1.5 gives wd
			// 300, max 200, scale 0.667, canvas 200x133 with the image drawn 67x133 centred at x
			// 66.
			var aspect = aspectratios[e.ID];
			if(e.Image.Width / (double) e.Image.Height < aspect)
			{
				// The longer side of the merged image caps the padded width so the canvas never
				// exceeds it.
				var max = Math.Max(e.Image.Width,e.Image.Height);
				var ht = e.Image.Height;
				var wd = (int) (e.Image.Height * aspect);
				var scale = 1.0;
				if(wd>max)
				{
					scale = max/(double)wd;
				}
				var resized = ResizeImage(e.Image,(int)(wd*scale),(int)(ht*scale),scale);
				e.Image = resized;
			}
			return;
		}
		
		/// <summary>
		/// Draws the source scaled by scale into a white width x height bitmap, centred
		/// horizontally and top-aligned; width and height are expected to already include the same
		/// scale.
		/// </summary>
		public static Bitmap ResizeImage(Image image, int width, int height, double scale)
		{
			double srcwidth = image.Width*scale;
			double srcheight = image.Height*scale;
			
			int x = (int) ((width-srcwidth)/2);
			var destRect = new Rectangle(x, 0, (int)srcwidth, (int)srcheight);
			// The caller owns the returned bitmap; Mm_ImageMerged hands it to the merge through
			// e.Image.
			var destImage = new Bitmap(width, height);
			// The source resolution is copied so the padded bitmap keeps the same dots per inch as
			// the original.
			destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

			using (var graphics = Graphics.FromImage(destImage))
			{
				graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
				graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
				graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
				graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

				using (var wrapMode = new System.Drawing.Imaging.ImageAttributes())
				{
					// TileFlipXY keeps the high-quality filter from sampling outside the source
					// edge, which would show as a faint border.
					wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
					// The canvas is cleared to white before drawing, so the padding around the
					// scaled image is white rather than transparent.
					graphics.Clear(Color.White);
					graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
				}
			}

			return destImage;
		}
		
		/// <summary>
		/// Applies stored designs to every table in the document; a table with no stored design, or
		/// with a design name missing from StandardTables, stays as it is.
		/// </summary>
		private void ApplyTableDesign()
		{
			foreach(TXTextControl.Table t in this.textControl1.Tables)
			{
				ApplyTableDesign(t);
			}
		}
		private void ApplyTableDesign(TXTextControl.Table t)
		{
			if(TableDesign.ContainsKey(t.ID) && StandardTables.ContainsKey(TableDesign[t.ID]))
			{
				// The selection is moved into the table first because Apply is given the control
				// and works on the current position; GetItem(1,1).Start is 1-based, hence the -1.
				this.textControl1.Selection.Start = t.Cells.GetItem(1,1).Start-1;
				StandardTables[TableDesign[t.ID]].Apply(t,this.textControl1);
			}
		}

		void Mm_FieldMerged(object sender, TXTextControl.DocumentServer.MailMerge.FieldMergedEventArgs e)
		{
        }

		void Mm_BarcodeMerged(object sender, TXTextControl.DocumentServer.MailMerge.BarcodeMergedEventArgs e)
		{
		}

		void Mm_BlockRowMerged(object sender, TXTextControl.DocumentServer.MailMerge.BlockRowMergedEventArgs e)
		{
        }

		private void RemoveEmptyTableRows()
		{
            foreach (TXTextControl.Table table in this.textControl1.Tables)
            {
            	// The last row is selected and its selection length compared with the column
            	// count: a row whose cells hold only their cell ends is treated as empty and
            	// removed. Tables are checked last row only, once each.
            	table.Rows.GetItem(table.Rows.Count).Select();
            	if (this.textControl1.Selection.Length == table.Columns.Count)
            	{
            		this.textControl1.Selection.Length = 0;
            		table.Rows.Remove();
            	}
            }
        }

        /// <summary>
        /// Builds the context menu from the location flags: frame items, then either field items or
        /// the translate item, and in template mode a last entry naming the table FindTable
        /// reports.
        /// </summary>
        private void textControl1_TextContextMenuOpening(object sender, TextContextMenuEventArgs e)
		{
            if ((e.ContextMenuLocation & TextContextMenuLocation.Frame) != 0)
			{
				// context menu for images
				this.AddFrameContextMenuItems(e.TextContextMenu);
			}

			if ((e.ContextMenuLocation & TextContextMenuLocation.Field) != 0)
			{
				// context menu for merge fields
				this.AddFieldContextMenuItems(e.TextContextMenu);
			}
			else if ((e.ContextMenuLocation & TextContextMenuLocation.Text) != 0)
			{
				// context menu for text
				this.AddTranslateContextMenuItem(e.TextContextMenu);				
			}
			if(this.EditTemplate)
			{
				var t = FindTable();
				e.TextContextMenu.Items.Add(new ToolStripSeparator());
				e.TextContextMenu.Items.Add("Tabelle: "+t);
			}
		}

		/// <summary>
		/// The translate item is added only when text is selected; clicking it turns the selection
		/// into a merge field.
		/// </summary>
		private void AddTranslateContextMenuItem(System.Windows.Forms.ContextMenuStrip contextMenuStrip)
		{
			if(this.textControl1.Selection.Text != "")
			{
				contextMenuStrip.Items.Add(new ToolStripSeparator());

				contextMenuStrip.Items.Add(LTF.Translate+" ...").Click += new EventHandler(this.TranslateClick);
			}
		}
		
		private void TranslateClick(object sender, EventArgs e)
        {
            TranslateSelectedText();
        }
        /// <summary>
        /// Turns selected text that names a main-table column into a merge field. Example:
        /// selecting "menge" where fieldformat lists "Menge" for the main table gives the column
        /// "Menge"; inside the main table's block the field is named "Menge", elsewhere the main
        /// table name and a dot come first. Nothing happens inside a field, and an unknown name
        /// shows a message.
        /// </summary>
        private void TranslateSelectedText()
        {
            string txt = textControl1.Selection.Text;
            if(textControl1.ApplicationFields.GetItem() != null)
                return;
            string table = FindTable();
            string tname = Constants.RepMainTable;
            string fname = txt;
            if (!FieldExists(tname, ref fname))
            {
                MessageBox.Show("Feld " + txt + " ist nicht in der Tabelle vorhanden.");
                return;
            }
            // The selected text is removed first, so the new field takes its place at the same
            // position.
            textControl1.Selection.Text = "";
            var format = GetFormat(tname, fname);
            string name = tname + "." + fname;
			if(tname == table)
				name = fname;
            var mf = new MergeField();
			mf.Name = name;
            mf.ApplicationField.ShowActivated = true;
            mf.ApplicationField.DoubledInputPosition = true;
            mf.ApplicationField.Deleteable = false;
            mf.ApplicationField.Editable = false;

			format.Set(mf);
			

			// Text is set on both the field and its ApplicationField so the placeholder shows at
			// once.
			mf.Text = "<<" + name + ">>"; // force redraw
			mf.ApplicationField.Text = "<<" + name + ">>";
            textControl1.ApplicationFields.Add(mf.ApplicationField);
        }

		/// <summary>
		/// Adds an item that opens the barcode dialog for the current barcode, with no table name
		/// and no data source.
		/// </summary>
		private void AddBarcodeProperties(System.Windows.Forms.ContextMenuStrip contextMenuStrip)
		{
			var editButton = new ToolStripButton("Edit Properties ...");
			editButton.Click += Btn_Click1;
			contextMenuStrip.Items.Add(editButton);
		}

		void Btn_Click1(object sender, EventArgs e)
		{
			BarcodePropertiesForm.Edit(this.textControl1.Barcodes.GetItem(),"",null);
		}
		
		/// <summary>
		/// A named frame that is not a chart shows its name as a disabled item;
		/// FrameDataSourceColItem_Click stores the dotted data path in that name.
		/// </summary>
		private void AddFrameContextMenuItems(System.Windows.Forms.ContextMenuStrip contextMenuStrip)
		{
			var frame = this.textControl1.Frames.GetItem();

            if (frame != null && !(frame is ChartFrame))
            {
                if (frame.Name != "")
                {
                    contextMenuStrip.Items.Add(new ToolStripSeparator());
                    contextMenuStrip.Items.Add(frame.Name).Enabled = false;
                }
            }

		}

		/// <summary>
		/// The submenu starts with one entry so it shows an arrow, and its real entries are built
		/// on DropDownOpening; it is disabled when the control is not editable or no data source is
		/// loaded.
		/// </summary>
		private void AddSelectFrameDataSourceMenuItem(System.Windows.Forms.ContextMenuStrip contextMenuStrip)
		{
			var selectDataSourceItem = new System.Windows.Forms.ToolStripMenuItem(Program.LTF.AssignDataField, null);
			selectDataSourceItem.DropDownOpening += SelectFrameDataSourceMenuItem_DropDownOpening;
			selectDataSourceItem.DropDownItems.Add(Program.LTF.Empty);

			// disable the context menu item if in layout mode
			selectDataSourceItem.Enabled = this.textControl1.CanEdit && this.ribbonReportingTab1.DataSourceManager.MasterDataTableInfo != null;

			contextMenuStrip.Items.Add(selectDataSourceItem);
		}

		private void SelectFrameDataSourceMenuItem_DropDownOpening(object sender, EventArgs e)
		{
			var mnuItm = sender as System.Windows.Forms.ToolStripMenuItem;
			if (mnuItm == null) return;

			this.AddSelectFrameDataSourceMenuItems(mnuItm, this.ribbonReportingTab1.DataSourceManager.MasterDataTableInfo);
		}

		/// <summary>
		/// Rebuilds a submenu: each column becomes a clickable item and each child table a submenu
		/// filled the same way when it opens, so the tree is built one level at a time.
		/// </summary>
		private void AddSelectFrameDataSourceMenuItems(SWF.ToolStripMenuItem mnuItm, DataTableInfo table)
		{
			mnuItm.DropDownItems.Clear();

			// iterate columns
			foreach (DataColumnInfo tblInfo in table.Columns)
			{
				System.Windows.Forms.ToolStripMenuItem itm;

                itm = new System.Windows.Forms.ToolStripMenuItem(tblInfo.ColumnName, null, FrameDataSourceColItem_Click);
				mnuItm.DropDownItems.Add(itm);
			}

			// iterate child tables
			foreach (DataTableInfo childTableInfo in table.ChildTables)
			{
				var itm = new System.Windows.Forms.ToolStripMenuItem(childTableInfo.TableName, null);

                itm.Tag = childTableInfo;

				itm.DropDownOpening += FrameDataSourceTblItem_DropDownOpening;
				itm.DropDownItems.Add(Program.LTF.Empty);

				mnuItm.DropDownItems.Add(itm);
			}
		}

		private void FrameDataSourceTblItem_DropDownOpening(object sender, EventArgs e)
		{
			// get the menu item that was clicked
			// the menu contains all the columns of the table
			var mnuItm = sender as System.Windows.Forms.ToolStripMenuItem;
			if (mnuItm == null) return;

			// get the DataTableInfo that was tagged to the menu item
			var tblInfo = mnuItm.Tag as DataTableInfo;
			if (tblInfo == null) return;

			this.AddSelectFrameDataSourceMenuItems(mnuItm, tblInfo);
		}

		/// <summary>
		/// Names the selected frame after the clicked column's dotted path; nothing happens when no
		/// frame is selected.
		/// </summary>
		private void FrameDataSourceColItem_Click(object sender, EventArgs e)
		{
			// cast the sender object to ToolStripMenuItem
			var mnuItm = sender as System.Windows.Forms.ToolStripMenuItem;
			if (mnuItm == null) return;

			// get the current frame focused in the document
			TXTextControl.FrameBase frm = this.textControl1.Frames.GetItem();
			if (frm == null) return;

			frm.Name = this.GenerateFieldName(mnuItm);
		}

		/// <summary>
		/// This method generates a data source name from the given data source menu items
		/// </summary>
		/// <param name="mnuItm">The menu item that represents the data source column</param>
		/// <returns></returns>
		private string GenerateFieldName(System.Windows.Forms.ToolStripMenuItem mnuItm)
		{
			// the list that is containing the various table names
			var lItms = new List<string>();

			while (mnuItm != null)
			{
				// check if we are in the last node
				if (mnuItm.GetCurrentParent() is SWF.ContextMenuStrip) break;

				lItms.Add(mnuItm.Text);

				// set it to the next parent
				mnuItm = mnuItm.OwnerItem as System.Windows.Forms.ToolStripMenuItem;
			}

			// reverse the list to get the right order of the table names
			lItms.Reverse();

			// join the strings together to one back with "." as seperator
			return String.Join(".", lItms.ToArray());
		}

		/// <summary>
		/// The properties and delete items appear only while the input position is in a field, and
		/// are enabled only when the control is editable.
		/// </summary>
		private void AddFieldContextMenuItems(System.Windows.Forms.ContextMenuStrip contextMenuStrip)
		{
			if (this.textControl1.ApplicationFields.GetItem() != null)
			{
				contextMenuStrip.Items.Add(new ToolStripSeparator());
				var propButton = new ToolStripMenuItem("&Properties...", null) { Enabled = this.textControl1.CanEdit };
				propButton.Click += ItmFieldProps_Click;
				contextMenuStrip.Items.Add(propButton);			

				var delItem = new System.Windows.Forms.ToolStripMenuItem("&Löschen",null) { Enabled = this.textControl1.CanEdit};

				delItem.Click += ItmDeleteField_Click;

				contextMenuStrip.Items.Add(delItem);
			}
		}

		/// <summary>
		/// Removes the whole field at once, since fields are created as non-deletable text.
		/// </summary>
		private void ItmDeleteField_Click(object sender, EventArgs e)
		{
			var field = this.textControl1.ApplicationFields.GetItem();
			if (field == null) return;

			this.textControl1.ApplicationFields.Remove(field);
		}

		/// <summary>
		/// Opens the dialog matching the field's type name; other field types do nothing, and any
		/// exception, including a missing field, is swallowed.
		/// </summary>
		private void ItmFieldProps_Click(object sender, EventArgs e)
		{
			var rtl = this.RightToLeft == SWF.RightToLeft.Yes;
			try
			{
				var field = this.textControl1.ApplicationFields.GetItem();

				// check the field type and create a new FieldAdapter object from the current application field
				switch (field.TypeName)
				{
					// merge field
					case TXTextControl.DocumentServer.Fields.Constants.TXMergeField:
						new TXTextControl.DocumentServer.Fields.MergeField(field).ShowDialog(this,rtl);
						break;

					// date field
					case TXTextControl.DocumentServer.Fields.Constants.TXDateField:
						new DateField(field).ShowDialog(this, rtl);
						break;

					// include text
					case TXTextControl.DocumentServer.Fields.Constants.TXIncludeText:
						new IncludeText(field).ShowDialog(this, rtl);
						break;

					// if field
					case TXTextControl.DocumentServer.Fields.Constants.TXIfField:
						new IfField(field).ShowDialog(this, rtl);
						break;

					// next if field
					case TXTextControl.DocumentServer.Fields.Constants.TXNextIfField:
						new NextIfField(field).ShowDialog(this, rtl);
						break;
				}
			}
			catch
			{
			}
		}
		
		

		/// <summary>
		/// Keyboard shortcuts; a handled key returns early and any other key goes on to the
		/// control. Ctrl+P when the control cannot print only marks the key as handled.
		/// </summary>
		private void textControl1_KeyDown(object sender, KeyEventArgs e)
		{
            switch (e.KeyCode)
            {
                case Keys.F5:
                    ToggleReport();
                    return;
                case Keys.F6:
                    {
                        var tb = this.textControl1.Tables.GetItem();
                        if (tb == null)
                            return;
                        tb.Cells.GetItem();
                        return;
                    }
                // Delete or Backspace on a field removes the whole field, because fields are made
                // non-deletable as text; the data source is then reloaded.
                case Keys.Delete:
                case Keys.Back:
                    {

                        var fld = this.textControl1.ApplicationFields.GetItem();
                        if (fld != null)
                        {
                            this.textControl1.ApplicationFields.Remove(fld);
                            this.LoadDataset();
                            return;
                        }
                        break;
                    }
                case Keys.Insert:
                    if (!e.Control && !e.Alt && !e.Shift)
                    {
                        // Plain Insert switches between insert and overwrite mode.
                        this.textControl1.InsertionMode = this.textControl1.InsertionMode == TXTextControl.InsertionMode.Insert ? TXTextControl.InsertionMode.Overwrite : TXTextControl.InsertionMode.Insert;
                        return;
                    }
                    break;
                case Keys.T:
                    if (e.Control && !e.Alt && !e.Shift)
                    {
                        this.TranslateSelectedText();
                        return;
                    }
                    break;
                case Keys.A:
                    if (e.Control && !e.Alt && !e.Shift)
                    {
                        this.textControl1.SelectAll();
                        return;
                    }
                    break;
                case Keys.S:
                    if (e.Control && !e.Alt && !e.Shift)
                    {
                        this.Save();
                        return;
                    }
                    break;
                case Keys.F:
                    if (e.Control && !e.Alt && !e.Shift)
                    {
                        this.textControl1.Find();
                        return;
                    }
                    break;
                case Keys.P:
                    if (e.Control && !e.Alt && !e.Shift)
                    {
                        if (this.textControl1.CanPrint)
                        {
                            this.textControl1.Print(this.docName);
                            return;
                        }
                        else
                        {
                            e.Handled = true;
                        }
                        return;
                    }
                    break;
            }
        }

		private void ToggleReport()
		{
			// Read before the toggle: the field panel is collapsed when leaving template mode and
			// shown when returning to it.
			this.splitContainer1.Panel2Collapsed = this.EditTemplate;
			
			this.MergeIntoCurrentDocument();
			
			// Script editing and data reconnecting apply to the template and Save As to the
			// report, so these buttons follow the new value of EditTemplate.
			this.m_EditScriptBtn.Enabled = this.EditTemplate;
			this.m_Reconnect.Enabled = this.EditTemplate;

			if (this.EditTemplate)
			{
				// Returning to template mode clears the side panel's value and description, since
				// the field selection there is no longer current.
				richTextBox1.Clear();
				FieldValue.Text = "";
				this.m_ToggleReportBtn.Text = Program.LTF.EditReportCaption;
				// The reporting tab is present only in template mode; when it is removed the view
				// tab is selected first if it was the active one.
				this.ribbon1.Controls.Add(this.ribbonReportingTab1);
				this.ribbon1.SelectTab(this.ribbonReportingTab1);
				this.m_SaveAsBtn.Enabled = false;
				m_NewTemplate.Enabled = true;
				m_Samples.Enabled = true;
				m_DefaultTemplate.Enabled = true;
				this.textControl1.Focus();

			}
			else
			{
				this.m_ToggleReportBtn.Text = Program.LTF.EditTemplateCaption;
				if (this.ribbon1.SelectedTab == this.ribbonReportingTab1)
					this.ribbon1.SelectTab(this.ribbonViewTab1);
				this.ribbon1.Controls.Remove(this.ribbonReportingTab1);
				this.m_SaveAsBtn.Enabled = true;
				m_NewTemplate.Enabled = false;
				m_Samples.Enabled = false;
				m_DefaultTemplate.Enabled = false;
                // AutoSave also writes the report whenever the user switches into report mode.
                if(AutoSave && ResultFileName != "")
                    SaveReport();
                // AutoSave needs ResultFileName here as well, since SaveReport would otherwise
                // open the Save As dialog.
                this.textControl1.Focus();
            }
            Application.DoEvents();
		}

		/// <summary>
		/// Returns the table of the merge block at the input position, else the master table name,
		/// else "" when no data source is loaded.
		/// </summary>
		private string FindTable()
		{
			var subPart = this.textControl1.SubTextParts.GetItem();
			if (subPart != null && subPart.Name.StartsWith("Table:"))
			{
				// A block "Table:Orders" yields "Orders"; callers compare this string with plain
				// table names.
				return subPart.Name.Substring(6);
			}
			if (this.ribbonReportingTab1.DataSourceManager.MasterDataTableInfo != null)
			{
				return this.ribbonReportingTab1.DataSourceManager.MasterDataTableInfo.TableName;
			}
			return "";
		}

		private void textControl1_TextFieldCreated(object sender, TXTextControl.TextFieldEventArgs e)
		{
		}

		/// <summary>
		/// Standard table formats are loaded once per form and keyed by name; deleting a table
		/// later reloads the data source.
		/// </summary>
		private void Report3Form_Load(object sender, EventArgs e)
		{
			foreach (var fmt in SelectStandardTableForm.LoadStandardFormats())
			{
				StandardTables[fmt.Name] = fmt;
			}
			textControl1.TableDeleted += TextControl1_TableDeleted;
		}

		void TextControl1_TableDeleted(object sender, TXTextControl.TableEventArgs e)
		{
			this.LoadDataset();
		}

		void ModifyReportRibbon()
		{
			// Both buttons are looked up before anything is removed, because their icons are
			// reused for the new field data and filter/sort buttons.
			RibbonButton btnMember =  this.ribbonReportingTab1.FindItem(RibbonReportingTab.RibbonItem.BlockField) as RibbonButton;
			var btnEditMergeBlock = this.ribbonReportingTab1.FindItem(RibbonReportingTab.RibbonItem.EditMergeBlocks) as RibbonButton;

			// Groups are removed from the highest index down so earlier indices stay valid; the
			// item removals must come first as they address groups by their original indices.
			this.ribbonReportingTab1.RibbonGroups[1].RibbonItems.Remove(this.ribbonReportingTab1.FindItem(RibbonReportingTab.RibbonItem.FormFields));
			this.ribbonReportingTab1.RibbonGroups[1].RibbonItems.Remove(this.ribbonReportingTab1.FindItem(RibbonReportingTab.RibbonItem.BlockField));
			this.ribbonReportingTab1.RibbonGroups[1].RibbonItems.Remove(this.ribbonReportingTab1.FindItem(RibbonReportingTab.RibbonItem.BarcodeField));
			this.ribbonReportingTab1.RibbonGroups[2].RibbonItems.Remove(this.ribbonReportingTab1.FindItem(RibbonReportingTab.RibbonItem.ExecuteScriptWhenMerging));
			this.ribbonReportingTab1.RibbonGroups.Remove(this.ribbonReportingTab1.RibbonGroups[3]);
			this.ribbonReportingTab1.RibbonGroups.Remove(this.ribbonReportingTab1.RibbonGroups[2]);
			this.ribbonReportingTab1.RibbonGroups.Remove(this.ribbonReportingTab1.RibbonGroups[0]);


			// The wait panel is moved onto the form and filled so it covers everything while
			// MergeIntoCurrentDocument runs.
			this.panel1.Visible = false;
			this.panel1.Parent = this;
			this.panel1.Dock = DockStyle.Fill;
            this.panel1.BringToFront();
			this.panel1.Cursor = Cursors.WaitCursor;

            // After the removals only the original group 1 remains, now at index 0, so every
            // button added below goes into that group.
            var btnTest = new RibbonButton { LargeIcon = btnMember.LargeIcon, SmallIcon = btnMember.SmallIcon, Text = "Felddaten ändern" };
			btnTest.Click += M_btnTest_Click;
			this.ribbonReportingTab1.RibbonGroups[0].RibbonItems.Add(btnTest);



			// The next-record, date and print-preview buttons insert a Next field, insert a date
			// field and toggle the report.
			var eowButton = new RibbonButton { LargeIcon = imageList1.Images["cursor"], Text = "Nächste Zeile" };
			eowButton.Click += M_btnNext_Click;
			this.ribbonReportingTab1.RibbonGroups[0].RibbonItems.Add(eowButton);			

			var dateButton = new RibbonButton { LargeIcon = imageList1.Images["calendar"], Text = Program.LTF.InsertDate };
			dateButton.Click += M_btnDate_Click;
			this.ribbonReportingTab1.RibbonGroups[0].RibbonItems.Add(dateButton);

            try
            {
                var repButton = new RibbonButton { LargeIcon = imageList1.Images["delete_shards"], Text = Program.LTF.OpenPrintPreview };
                repButton.Click += M_btnRep_Click;
                this.ribbonReportingTab1.RibbonGroups[0].RibbonItems.Add(repButton);
            }
            catch
            {

            }
            this.FilterSortButton = new RibbonButton { LargeIcon = btnEditMergeBlock.LargeIcon, SmallIcon = btnEditMergeBlock.SmallIcon, Text = Program.LTF.EditMergeBlocksDialog };
			this.FilterSortButton.Click += M_btnEMB_Click;
			this.ribbonReportingTab1.RibbonGroups[0].RibbonItems.Add(this.FilterSortButton);

            try
            {
                var pageSetupButton = new RibbonButton { LargeIcon = imageList1.Images["layoutpage2"], Text = "Seite einrichten" };
                pageSetupButton.Click += PageSetupButton_Click;
                this.ribbonReportingTab1.RibbonGroups[0].RibbonItems.Add(pageSetupButton);
            }
            catch 
            {

            }
        }

        void PageSetupButton_Click(object sender, EventArgs e)
        {
            PageSetupForm.Apply(textControl1);
        }

        /// <summary>
        /// True when the input position is inside a SubTextPart that the DataSourceManager
        /// recognises as a merge block.
        /// </summary>
        private bool IsMergeBlock()
        {
            if (textControl1.SubTextParts == null)
                return false;
            var sub = textControl1.SubTextParts.GetItem();
            if (sub != null && DataSourceManager.IsMergeBlock(sub))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The document is marked unsaved whatever the dialog returns.
        /// </summary>
        private void M_btnEMB_Click(object sender, EventArgs e)
        {
            this.textControl1.Focus();
            var filterSort = new EditMergeBlocksDialog(this.ribbonReportingTab1.DataSourceManager, this.textControl1);
            filterSort.ShowDialog();

            this.NeedSave = true;

        }

        /// <summary>
        /// The checks run in order: the combo must not be on item 0, the input position must be
        /// outside any field, and FindTable must report the combo's first item; only then is the
        /// label table inserted.
        /// </summary>
        private void M_btnLabels_Click(object sender, EventArgs e)
        {
            if (this.TableCombo.SelectedIndex == 0)
            {
                MessageBox.Show(Program.LTF.LabelTablesCanOnlyBeCreatedFromMainTable);
                return;
            }
            if (this.textControl1.ApplicationFields.GetItem() != null)
            {
                MessageBox.Show(Program.LTF.CanOnlyBeExecutedOutsideOfOtherFields);
                return;
            }
            if (FindTable() != TableCombo.Items[0].ToString())
            {
                MessageBox.Show(Program.LTF.CanOnlyBeExecutedInRootTable);
                return;
            }
            this.InsertLabelsTable();
        }

        /// <summary>
        /// Builds a borderless grid matching a label sheet. Passing the column count to InsertTable
        /// means no prompt and no header row; afterwards the section margins are taken from the
        /// label sheet.
        /// </summary>
        private void InsertLabelsTable()
        {
            var label = LabelForm.SelectLabel(this.TableCombo.Text);
            if (label == null)
            {
                return;
            }
            int cols = label.Columns;
            // With spacing, a spacer column sits between label columns. Example: 3 labels give 5
            // columns, and the odd 1-based columns (1, 3, 5) get the label width.
            if (label.Space > 0) { cols = cols + (cols - 1); }
            var tid = InsertTable(false,cols);
            if (tid < 0)
                return;
            TXTextControl.Table t = this.textControl1.Tables.GetItem(tid);
            foreach (TXTextControl.TableRow r in t.Rows)
            {
                // Example: a 30 mm label gives a minimum row height of (int)(30 * 56.69) = 1700
                // twips.
                r.MinimumHeight = (int)(label.Height * mmtotwips);
                r.AllowPageBreak = false;
                r.Select();
                this.textControl1.Selection.ParagraphFormat.Alignment = TXTextControl.HorizontalAlignment.Center;
            }
            foreach (TXTextControl.TableCell r in t.Cells)
            {
                if ((r.Column - 1) % 2 == 0)
                    r.Width = (int)(label.Width * mmtotwips);
                else
                    r.Width = (int)(label.Space * mmtotwips); 
                r.CellFormat.VerticalAlignment = VerticalAlignment.Center;
                r.CellFormat.LeftBorderWidth = 0;
                r.CellFormat.RightBorderWidth = 0;
                r.CellFormat.BottomBorderWidth = 0;
                r.CellFormat.TopBorderWidth = 0;
            }
            var section = this.textControl1.Sections.GetItem();
            // Label margins are in millimetres and are converted to the control's page unit before
            // being set.
            section.Format.PageMargins.Left = mmToPageUint(label.Left);
            section.Format.PageMargins.Right = mmToPageUint(label.Right);
            section.Format.PageMargins.Bottom = mmToPageUint(label.Bottom);
            section.Format.PageMargins.Top = mmToPageUint(label.Top);
            this.NeedSave = true;
        }
        /// <summary>
        /// Converts millimetres to the control's page unit; Inch is in hundredths. PageUnitTomm is
        /// meant to be its inverse and must change with it.
        /// </summary>
        private double mmToPageUint(double mm)
        {
            if(this.textControl1.PageUnit == MeasuringUnit.Inch)
            {
                return UnitConverter.Convert(mm, UnitType.Millimeter, UnitType.Inch) * 100;
            }
            if (this.textControl1.PageUnit == MeasuringUnit.Twips)
            {
                return mm * 10.0;
            }
            if (this.textControl1.PageUnit == MeasuringUnit.Point)
            {
                return (mm);
            }
            if (this.textControl1.PageUnit == MeasuringUnit.Pixel)
            {
                return (mm * mmtotwips);
            }
            return (mm);
        }
        /// <summary>
        /// Example in Inch: 100 is 1 inch, returned as 25.4 mm.
        /// </summary>
        private double PageUnitTomm(double pu)
        {
            if (this.textControl1.PageUnit == MeasuringUnit.Inch)
            {
                return UnitConverter.Convert(pu / 100.0, UnitType.Inch, UnitType.Millimeter);
            }
            if (this.textControl1.PageUnit == MeasuringUnit.Twips)
            {
                return (pu / 10.0);
            }
            if (this.textControl1.PageUnit == MeasuringUnit.Point)
            {
                return (pu);
            }
            if (this.textControl1.PageUnit == MeasuringUnit.Pixel)
            {
                return (pu / mmtotwips);
            }
            return pu;
        }
        

        /// <summary>
        /// Inserts a date field set up in DateField's dialog and locks it like other inserted
        /// fields; nothing happens inside an existing field or when the dialog is not confirmed.
        /// </summary>
        private void M_btnDate_Click(object sender, EventArgs e)
		{
			if (this.textControl1.ApplicationFields.GetItem() != null)
				return;
			var dln = new DateField();
			if (dln.ShowDialog() == TXTextControl.DocumentServer.Fields.DialogResult.OK)
			{
				dln.ApplicationField.ShowActivated = true;
				dln.ApplicationField.DoubledInputPosition = true;
				dln.ApplicationField.Deleteable = false;
				dln.ApplicationField.Editable = false;
				this.textControl1.ApplicationFields.Add(dln.ApplicationField);
			}
		}

		/// <summary>
		/// Inserts a Next field locked like the other inserted fields; nothing happens inside an
		/// existing field.
		/// </summary>
		private void M_btnNext_Click(object sender, EventArgs e)
		{
			if (this.textControl1.ApplicationFields.GetItem() != null)
				return;
			// insert a Next field
			TXTextControl.DocumentServer.Fields.NextField fld = new TXTextControl.DocumentServer.Fields.NextField();

            fld.ApplicationField.ShowActivated = true;
            fld.ApplicationField.DoubledInputPosition = true;
            fld.ApplicationField.Deleteable = false;
            fld.ApplicationField.Editable = false;

			this.textControl1.ApplicationFields.Add(fld.ApplicationField);
        }

        private void M_btnMaster_DropDownOpening(object sender, EventArgs e)
		{
        }

		private void M_btnRep_Click(object sender, EventArgs e)
		{
			this.ToggleReport();
		}

		void M_btnTest_Click(object sender, EventArgs e)
		{
			this.EditProperties();
		}
		
		/// <summary>
		/// Edits whatever is under the cursor: a merge field's format first, then a barcode, and
		/// otherwise the design of the current table.
		/// </summary>
		private void EditProperties()
		{
			var app = this.textControl1.ApplicationFields.GetItem();
			if (app != null && app.TypeName == TXTextControl.DocumentServer.Fields.Constants.TXMergeField)
			{
				string tableName = FindTable();
				string fieldName = app.Name;
				// Dotted names are split at the first dot into table and column, with any further
				// dots ignored; otherwise the table comes from FindTable. Errors, for example a
				// table with no rows, are silently ignored.
				if(app.Name.Contains("."))
				{
					var parts = app.Name.Split(new char[] { '.' });
					tableName = parts[0];
					fieldName = parts[1];
				}

				try
				{
					var format = GetFormat(tableName, fieldName);
					var o = MainDataSet.Tables[tableName].Rows[0][fieldName];
					// The first row of the table supplies the sample value FieldPropertiesForm
					// previews.
					if (FieldPropertiesForm.Edit(tableName+"."+fieldName, format, o))
					{
						var merge = new TXTextControl.DocumentServer.Fields.MergeField(app);
						var val = merge.Text;
						format.Set(merge);
						// The visible text is saved before format.Set and put back afterwards, so
						// changing the format does not alter what the field shows.
						merge.ApplicationField.Text = val;
						this.NeedSave = true;
					}
				}
				catch
				{
				}
			}
			else
			{
				var barcode = this.textControl1.Barcodes.GetItem();
				if (barcode != null)
				{
					// A barcode gets the current table name only in template mode; in report mode
					// it gets an empty name.
					string tableName = FindTable();
					if(!this.EditTemplate)
						tableName = "";
					if(BarcodePropertiesForm.Edit(barcode,tableName,this.ribbonReportingTab1.DataSourceManager))
					{
						this.textControl1.Refresh();
						this.NeedSave = true;
					}
				}
				else
				{
					DesignTable();
				}
			}
        }

        /// <summary>
        /// Does nothing outside a table. The stored design is preselected in the dialog; choosing a
        /// design applies it and records it under the table ID, which ApplyTableDesign reads after
        /// each merge.
        /// </summary>
        void DesignTable()
        {
            var tb = textControl1.Tables.GetItem();
            if (tb != null)
            {
                TableFormat current = null;
                if (TableDesign.ContainsKey(tb.ID))
                {
                    // Throws if the stored design name no longer exists in StandardTables.
                    current = StandardTables[TableDesign[tb.ID]];
                }
                using (var f = new SelectStandardTableForm(current,StandardTables))
                {
                if (f.ShowDialog() == DialogResult.OK)
                {
					// Reset forgets the design and restores black 20-twip borders, white
					// background and the default cell spacing from a new TableCellFormat.
					if(f.ResetTable)
					{
						TableDesign.Remove(tb.ID);
						var fm = new TXTextControl.TableCellFormat();
						foreach(TXTextControl.TableRow row in tb.Rows)
						{
							row.MinimumHeight = 0;
						}
						foreach(TXTextControl.TableCell cell in tb.Cells)
						{
							cell.CellFormat.BackColor = Color.White;
							cell.CellFormat.LeftBorderColor = Color.Black;
							cell.CellFormat.LeftBorderWidth = 20;
							cell.CellFormat.RightBorderColor = Color.Black;
							cell.CellFormat.RightBorderWidth = 20;
							cell.CellFormat.BottomBorderColor = Color.Black;
							cell.CellFormat.BottomBorderWidth = 20;
							cell.CellFormat.TopBorderColor = Color.Black;
							cell.CellFormat.TopBorderWidth = 20;
							cell.CellFormat.VerticalAlignment = fm.VerticalAlignment;
							cell.CellFormat.BottomTextDistance = fm.BottomTextDistance;
							cell.CellFormat.TopTextDistance = fm.TopTextDistance;
							cell.CellFormat.LeftTextDistance = fm.LeftTextDistance;
							cell.CellFormat.RightTextDistance = fm.RightTextDistance;
						}
					}
					else if(f.RemoveFormat)
					{
						TableDesign.Remove(tb.ID);
					}
					else
					{
						f.Current.Apply(tb,this.textControl1);
						TableDesign[tb.ID] = f.Current.Name;
					}
					this.NeedSave = true;
				}
                }
			}
        }

        #region TableInsert
        private void TableCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 is always the master table (PopulateTableCombo adds it first), and table
            // insertion is only enabled for child tables.
            this.TableBtn.Enabled = this.TableCombo.SelectedIndex != 0;
            this.TableBtn.BackColor = this.TableCombo.SelectedIndex != 0 ? Color.White : SystemColors.Control;
            this.TableList.Items.Clear();
            // TableList is refilled with the columns of the table now selected in the combo.
            foreach (DataColumn col in MainDataSet.Tables[this.TableCombo.Text].Columns)
            {
                this.TableList.Items.Add(col.ColumnName);
            }
        }

       
        /// <summary>
        /// Inserts the double-clicked column at the input position and gives focus back to the
        /// document.
        /// </summary>
        private void TableList_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            InsertMergeField();
            this.textControl1.Focus();
        }

        private void InsertMergeField()
        {
            if (this.TableList.SelectedIndex < 0)
                return;
            if (this.textControl1.ApplicationFields.GetItem() != null)
                return;

            // A field inside the block of its own table uses the bare column name; other tables
            // are addressed as "table.column".
            var maintable = FindTable();
            // Example: combo "Items" and column "Price" give "Price" inside a "Table:Items" block
            // and "Items.Price" anywhere else.
            string t = this.TableCombo.Text;
            string c = this.TableList.SelectedItem.ToString();
            var format = GetFormat(t, c);
            string name = t + "." + c;
			if(t == maintable)
				name = c;
            if (format.Image)
            {
                // Image columns become a placeholder image named after the field at 30% scale, for
                // the merge to replace; its link mode keeps the file out of the template.
                var img = new TXTextControl.Image(ImagePlaceholder, 7);
                img.SaveMode = TXTextControl.ImageSaveMode.Link;
                img.HorizontalScaling = 30.0;
                img.VerticalScaling = 30.0;
                img.Name = name;
                this.textControl1.Images.Add(img, -1);
                return;
            }
			// Non-image columns become a locked merge field carrying the column's format from
			// fieldformat.
			var mf = new MergeField();
			mf.Name = name;
            mf.ApplicationField.ShowActivated = true;
            mf.ApplicationField.DoubledInputPosition = true;
            mf.ApplicationField.Deleteable = false;
            mf.ApplicationField.Editable = false;

            format.Set(mf);

            // Text is set on both the field and its ApplicationField so the placeholder shows at
            // once.
            mf.Text = "<<" + name + ">>"; // force redraw
			mf.ApplicationField.Text = "<<" + name + ">>";
            textControl1.ApplicationFields.Add(mf.ApplicationField);
        }

        /// <summary>
        /// Matching ignores case as a fallback, and c is replaced with the stored spelling so the
        /// merge field name matches the column.
        /// </summary>
        private bool FieldExists(string t, ref string c)
        {
            if (!fieldformat.ContainsKey(t))
                return false;
            var ts = fieldformat[t];
            if (ts.ContainsKey(c))
                return true;
            foreach(var f in ts.Keys)
            {
                if(f.ToUpperInvariant() == c.ToUpperInvariant())
                {
                    c = f;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Columns without an entry get a fresh "AutoText" format that is not stored, so changes to
        /// it are lost.
        /// </summary>
        private MergeFieldFormat GetFormat(string t, string c)
        {
            var nullformat = new MergeFieldFormat("AutoText");
            if (!fieldformat.ContainsKey(t))
                return nullformat;
            var ts = fieldformat[t];
            if (ts.ContainsKey(c))
                return ts[c];
            return nullformat;
        }

		/// <summary>
		/// Shows the selected column's first-row value through its format, and its description with
		/// the unit appended after " ( " when one is set; an empty table shows no value.
		/// </summary>
		private void TableList_SelectedIndexChanged(object sender, EventArgs e)
		{
            this.richTextBox1.Clear();
            this.FieldValue.Text = "";

            if (this.TableList.SelectedIndex < 0)
            {
                return;
            }
            string t = this.TableCombo.Text;
            string c = this.TableList.SelectedItem.ToString();
            var format = GetFormat(t, c);
            if (MainDataSet.Tables[t].Rows.Count > 0)
            {
				var val = MainDataSet.Tables[t].Rows[0][c];
                this.FieldValue.Text = format.GetString(val);
            }
            var description = format.Description;

            if (format.unit != "")
            {
                description += " ( " + format.unit;
            }
            this.richTextBox1.Text = description;

        }

        /// <summary>
        /// Inside a table the user may first rebind it to the combo's table; otherwise
        /// SelectTableForm picks 0 for a plain table, 1 for labels and 2 for a label printer page,
        /// and a negative result cancels.
        /// </summary>
        private void TableBtn_Click(object sender, EventArgs e)
        {
            if (this.textControl1.ApplicationFields.GetItem() != null)
            {
                MessageBox.Show(Program.LTF.CanOnlyBeSetOutsideOfOtherFields);
                return;
            }
            if (ChangeMergeBlock())
            {
                return;
            }
			var t = SelectTableForm.Select();
			if(t < 0)
				return;

			if(t == 0)
				InsertTable();
			else if(t == 1)
				InsertLabelsTable();
			else if(t == 2)
				InsertLabelPrinterTable();

			this.TableList.Focus();
			this.textControl1.Focus();
        }

		private void RemoveEmptyPages()
		{
			// A page of length 1 holds only its break, and that character is deleted; the
			// enumerator advances only for kept pages because a deletion moves the following page
			// into the current place.
			var pages = this.textControl1.GetPages().GetEnumerator();
			pages.MoveNext();
			for(int i = 0, l = this.textControl1.GetPages().Count; i < l; ++i)
			{
				var page = pages.Current;
				if(page.Length == 1)
				{
					textControl1.Select(page.Start-1,1);
					textControl1.Selection.Text = "";
				}
				else
					pages.MoveNext();
			}
		}

		/// <summary>
		/// Puts a single borderless cell at the start of the document that fills the printable
		/// page, then covers its row with a "Table:" block for the combo's table.
		/// </summary>
		private void InsertLabelPrinterTable()
		{
			textControl1.InputPosition = new TXTextControl.InputPosition(0);
			var tid = this.GetTableId();
			var section = this.textControl1.Sections.GetItem();
			var xw = section.Format.PageMargins.Left + section.Format.PageMargins.Right;
			var dw = section.Format.PageMargins.Bottom + section.Format.PageMargins.Top;
			if (!this.textControl1.Tables.Add(1, 1, tid))
				return;
			// The cell width is the page width less both side margins, converted from page units
			// to millimetres and then to twips.
			var w = PageUnitTomm(section.Format.PageSize.Width - xw);
			// The row height is the printable page height less 12 mm, so the single row leaves
			// room and does not force a second page.
			var h = PageUnitTomm(section.Format.PageSize.Height - dw) - 12;
			TXTextControl.Table t = this.textControl1.Tables.GetItem(tid);
			foreach (TXTextControl.TableRow r in t.Rows)
			{
				r.MinimumHeight = (int)(h * mmtotwips);
				r.AllowPageBreak = false;
				r.Select();
				textControl1.Selection.ParagraphFormat.Alignment = TXTextControl.HorizontalAlignment.Center;
			}
			foreach (TXTextControl.TableCell r in t.Cells)
			{
				r.Width = (int)(w * mmtotwips);
				r.CellFormat.VerticalAlignment = VerticalAlignment.Center;
				r.CellFormat.LeftBorderWidth = 0;
				r.CellFormat.RightBorderWidth = 0;
				r.CellFormat.BottomBorderWidth = 0;
				r.CellFormat.TopBorderWidth = 0;
			}
			t.Rows.GetItem(1).Select();	
			SubTextPart subTextPart = new SubTextPart("Table:" + this.TableCombo.Text, tid);
			textControl1.SubTextParts.Add(subTextPart);
			textControl1.Selection.Length = 0;
		}

		/// <summary>
		/// Returns true when the current table was rebound to the combo's table, so TableBtn_Click
		/// inserts no new table. An existing block is renamed; otherwise a new one covering the
		/// current row is added.
		/// </summary>
		private bool ChangeMergeBlock()
		{
			var tb = this.textControl1.Tables.GetItem();
			if (tb != null)
			{
				// Answering No, or a cursor that is in no row, returns false, and TableBtn_Click
				// then goes on to insert a new table.
				if (System.Windows.Forms.MessageBox.Show(LTF.DoYouWantToChangeTheCurrentTable, LTF.Field, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.Yes)
				{
					var row = tb.Rows.GetItem();
					if (row != null)
					{
						var sub = this.textControl1.SubTextParts.GetItem();
						if (sub != null && sub.Name.StartsWith("Table:"))
						{
							sub.Name = "Table:" + this.TableCombo.Text;
							return true;
						}
						else
						{
							row.Select();
							var subTextPart = new SubTextPart("Table:" + this.TableCombo.Text, tb.ID);
							this.textControl1.SubTextParts.Add(subTextPart);
							this.textControl1.Selection.Length = 0;
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the new table ID or -1 when the column prompt is cancelled or the table cannot
		/// be added. With a header the table has two rows, and the SubTextPart covering the merge
		/// block is placed over the selected data row.
		/// </summary>
		private int InsertTable(bool header = true, int cols = 0)
		{
			FindTable();
			if (cols <= 0)
			{
				cols = 3;
				if (CoreAPI.GetInt(ref cols, "Anzahl Spalte in der Tabelle eingeben:", 1) != InputResult.OK)
				{
					return -1;
				}

			}
			// Grid lines are switched on for the control's tables before the new table is added.
			this.textControl1.Tables.GridLines = true;
			var tid = this.GetTableId();
			if (header)
			{
				if (!this.textControl1.Tables.Add(2, cols, tid))
					return -1;
			}
			else
			{
				if (!this.textControl1.Tables.Add(1, cols, tid))
					return -1;
			}
			TXTextControl.Table t = this.textControl1.Tables.GetItem(tid);
			TXTextControl.TableRow r;
			if (header)
			{
				// The header row is light steel blue with 30-twip gray borders, 200 twips of text
				// distance above and below and 100 at the sides; it may break across pages.
				r = t.Rows.GetItem(1);
				r.IsHeader = true;
				r.CellFormat.BackColor = Color.LightSteelBlue;
				r.CellFormat.BottomBorderWidth = 30;
				r.CellFormat.BottomTextDistance = 200;
				r.CellFormat.TopBorderWidth = 30;
				r.CellFormat.TopTextDistance = 200;
				r.CellFormat.LeftBorderWidth = 30;
				r.CellFormat.LeftTextDistance = 100;
				r.CellFormat.RightBorderWidth = 30;
				r.CellFormat.RightTextDistance = 100;
				r.CellFormat.BottomBorderColor = Color.Gray;
				r.CellFormat.TopBorderColor = Color.Gray;
				r.CellFormat.LeftBorderColor = Color.Gray;
				r.CellFormat.RightBorderColor = Color.Gray;
				r.CellFormat.VerticalAlignment = VerticalAlignment.Top;
				r.AllowPageBreak = true;
			}
			// The data row is row 2 with a header and row 1 without; it gets the same borders with
			// 100 twips on every side and is selected so the block covers only that row.
			r = t.Rows.GetItem(header ? 2 : 1);
			if (header)
			{
				r.CellFormat.BottomBorderWidth = 30;
				r.CellFormat.BottomTextDistance = 100;
				r.CellFormat.TopBorderWidth = 30;
				r.CellFormat.TopTextDistance = 100;
				r.CellFormat.LeftBorderWidth = 30;
				r.CellFormat.LeftTextDistance = 100;
				r.CellFormat.RightBorderWidth = 30;
				r.CellFormat.RightTextDistance = 100;
				r.CellFormat.BottomBorderColor = Color.Gray;
				r.CellFormat.TopBorderColor = Color.Gray;
				r.CellFormat.LeftBorderColor = Color.Gray;
				r.CellFormat.RightBorderColor = Color.Gray;
				r.CellFormat.VerticalAlignment = VerticalAlignment.Top;
			}
			r.Select();

			// The "Table:" prefix and combo table name make up the block name that FindTable and
			// ChangeMergeBlock read back.
			SubTextPart subTextPart = new SubTextPart("Table:" + this.TableCombo.Text, tid);
			this.textControl1.SubTextParts.Add(subTextPart);
			this.textControl1.Selection.Length = 0;
			return tid;
		}

		/// <summary>
		/// New table IDs start at 10 and are one above the largest existing ID, so they never reuse
		/// an ID that TableDesign may still have a design stored for. Example: tables 10 and 14
		/// give 15.
		/// </summary>
		private int GetTableId()
		{
			int max = 10;
			foreach(TXTextControl.Table t in textControl1.Tables)
			{
				if(t.ID >= max)
				{
					max = t.ID+1;
				}
			}
			return max;
		}
		#endregion

		/// <summary>
		/// Also hooked to the KeyDown of TableList and TableCombo in InitializeComponent, so F5
		/// toggles the report from anywhere in the side panel.
		/// </summary>
		private void richTextBox1_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.F5)
			{
				ToggleReport();
			}
		}

        private void textControl1_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only Tab is handled, and only in the last cell of a table; any other tab is left to
            // the control.
            if (e.KeyChar == '\t')
            {
                var tb = this.textControl1.Tables.GetItem();
                if (tb != null)
                {
                    var c = tb.Cells.GetItem();
                    // Tab in the last cell of the last row adds a row, as in word processors;
                    // Handled stops the tab character being inserted too.
                    if (c != null && c.Row == tb.Rows.Count && c.Column == tb.Columns.Count)
                    {
						this.textControl1.Selection.Length = 0;
						var mrg = this.textControl1.SubTextParts.GetItem();
						if(mrg != null)
						{
							// The length is taken before the row is added; the block is removed
							// and added back with the old name, ID, start and length, so the block
							// covering the table is rebuilt after the new row exists.
							var len = mrg.Length;
							tb.Rows.Add(TXTextControl.TableAddPosition.After, 1);
							this.textControl1.SubTextParts.Remove(mrg,true,true);
							var subTextPart = new SubTextPart(mrg.Name, mrg.ID, mrg.Start,len);
                            this.textControl1.SubTextParts.Add(subTextPart);
						}
						else
	                        tb.Rows.Add(TXTextControl.TableAddPosition.After, 1);
                        // The new row receives the table's stored design, if it has one.
                        this.ApplyTableDesign(tb);
                        e.Handled = true;
                    }
                }
            }
        }

		/// <summary>
		/// Double-click edits the field, barcode or table design under the cursor.
		/// </summary>
		private void textControl1_DoubleClick(object sender, EventArgs e)
		{
			this.EditProperties();
		}

		/// <summary>
		/// The template prompt appears even in report mode, as needSaveTemplate is read directly;
		/// the report prompt appears only while the report is shown.
		/// </summary>
		private void Report3Form_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (this.needSaveTemplate)
			{
				DialogResult d = MessageBox.Show(Program.LTF.SaveTemplateBeforeClose, Program.LTF.Info, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
				if (d == DialogResult.Cancel)
				{
					e.Cancel = true;
					return;
				}
				if (d == DialogResult.Yes)
				{
					this.SaveTemplate();
				}
			}
			// Cancelling either prompt keeps the form open; Yes saves first, No closes without
			// saving.
			if (this.needSaveReport && !this.EditTemplate)
			{
				DialogResult d = MessageBox.Show(Program.LTF.SaveReportBeforeClose, Program.LTF.Info, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
				if (d == DialogResult.Cancel)
				{
					e.Cancel = true;
					return;
				}
				if (d == DialogResult.Yes)
				{
					this.SaveReport();
				}
			}
		}

		/// <summary>
		/// TableCombo is owner-drawn (DrawMode.OwnerDrawFixed), so this handler paints every item
		/// and looks each one up in MainDataSet.
		/// </summary>
		private void TableCombo_DrawItem(object sender, DrawItemEventArgs e)
		{
			if (e.Index < 0) return;

			DataTable dataSource = MainDataSet.Tables[TableCombo.Items[e.Index].ToString()];
			e.DrawBackground();
			// Tables with no rows are drawn in red, or pink when selected, as a warning that
			// fields from them will merge empty.
			var tc = dataSource.Rows.Count > 0 ? Brushes.Black : Brushes.Red;
            if ((e.State & DrawItemState.Selected) > 0)
            {
				tc = dataSource.Rows.Count > 0 ? Brushes.White : Brushes.Pink;
			}

			e.Graphics.DrawString(TableCombo.Items[e.Index].ToString(), TableCombo.Font, tc, e.Bounds);
		}

		private void textControl1_FrameDoubleClicked(object sender, TXTextControl.FrameEventArgs e)
		{
			this.EditProperties();
        }

        #region Designer

        /// <summary>
        /// ribbonReportingTab1 is disposed explicitly because ToggleReport removes it from
        /// ribbon1.Controls in report mode, where disposing the ribbon's child controls would not
        /// reach it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
                this.ribbonReportingTab1.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the form: the TextControl in the left pane of splitContainer1, the side panel
        /// with TableBtn, TableCombo, TableList, value label and description box in the fixed right
        /// pane, and the ribbon with its tabs and contextual groups above. It also wires the
        /// remaining TextControl handlers and the form's Load, Shown and FormClosing events; panel1
        /// starts in the left pane until ModifyReportRibbon moves it onto the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Report3Form));
            this.textControl1 = new TXTextControl.TextControl();
            this.ribbon1 = new TXTextControl.Windows.Forms.Ribbon.Ribbon();
            this.m_NewBtn = new TXTextControl.Windows.Forms.Ribbon.RibbonButton();
            this.m_Open = new TXTextControl.Windows.Forms.Ribbon.RibbonButton();
            this.m_SaveBtn = new TXTextControl.Windows.Forms.Ribbon.RibbonButton();
            this.m_SaveAsBtn = new TXTextControl.Windows.Forms.Ribbon.RibbonButton();
            this.m_PrintPreviewBtn = new TXTextControl.Windows.Forms.Ribbon.RibbonButton();
            this.m_PrintBtn = new TXTextControl.Windows.Forms.Ribbon.RibbonButton();
            this.m_QuickPrintBtn = new TXTextControl.Windows.Forms.Ribbon.RibbonButton();
            this.m_AttachedSheetFiles = new TXTextControl.Windows.Forms.Ribbon.RibbonButton();
            this.ribbonSeperator1 = new TXTextControl.Windows.Forms.Ribbon.RibbonSeperator();
            this.m_Samples = new TXTextControl.Windows.Forms.Ribbon.RibbonButton();
            this.m_NewTemplate = new TXTextControl.Windows.Forms.Ribbon.RibbonButton();
            this.m_DefaultTemplate = new TXTextControl.Windows.Forms.Ribbon.RibbonButton();
            this.m_EditScriptBtn = new TXTextControl.Windows.Forms.Ribbon.RibbonButton();
            this.m_Reconnect = new TXTextControl.Windows.Forms.Ribbon.RibbonButton();
            this.m_ToggleReportBtn = new TXTextControl.Windows.Forms.Ribbon.RibbonButton();
            this.m_grpTableTools = new TXTextControl.Windows.Forms.Ribbon.ContextualTabGroup();
            this.ribbonTableLayoutTab1 = new TXTextControl.Windows.Forms.Ribbon.RibbonTableLayoutTab();
            this.m_formulaTab = new TXTextControl.Windows.Forms.Ribbon.RibbonFormulaTab();
            this.m_grpFrameTools = new TXTextControl.Windows.Forms.Ribbon.ContextualTabGroup();
            this.ribbonFrameLayoutTab1 = new TXTextControl.Windows.Forms.Ribbon.RibbonFrameLayoutTab();
            this.ribbonChartLayoutTab1 = new TXTextControl.Windows.Forms.Ribbon.RibbonChartLayoutTab();
            this.ribbonInsertTab1 = new TXTextControl.Windows.Forms.Ribbon.RibbonInsertTab();
            this.ribbonPageLayoutTab1 = new TXTextControl.Windows.Forms.Ribbon.RibbonPageLayoutTab();
            this.ribbonFormFieldsTab1 = new TXTextControl.Windows.Forms.Ribbon.RibbonFormFieldsTab();
            this.ribbonViewTab1 = new TXTextControl.Windows.Forms.Ribbon.RibbonViewTab();
            this.ribbonReportingTab1 = new TXTextControl.Windows.Forms.Ribbon.RibbonReportingTab();
            this.ribbonFormattingTab1 = new TXTextControl.Windows.Forms.Ribbon.RibbonFormattingTab();
            this.rulerBar2 = new TXTextControl.RulerBar();
            this.statusBar1 = new TXTextControl.StatusBar();
            this.rulerBar1 = new TXTextControl.RulerBar();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.TagPanel = new System.Windows.Forms.Panel();
            this.TableList = new System.Windows.Forms.ListBox();
            this.TableCombo = new System.Windows.Forms.ComboBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.FieldValue = new System.Windows.Forms.Label();
            this.TableBtn = new System.Windows.Forms.Button();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.ribbon1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.TagPanel.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // textControl1
            // 
            this.textControl1.DisplayColors.FormFieldColor = System.Drawing.Color.FromArgb(0, 0, 255);
            this.textControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textControl1.Font = new System.Drawing.Font("Arial", 10F);
            this.textControl1.FormattingPrinter = "Standard";
            this.textControl1.HideSelection = false;
            this.textControl1.Location = new System.Drawing.Point(0, 0);
            this.textControl1.Name = "textControl1";
            this.textControl1.Ribbon = this.ribbon1;
            this.textControl1.RulerBar = this.rulerBar2;
            this.textControl1.Size = new System.Drawing.Size(674, 958);
            this.textControl1.StatusBar = this.statusBar1;
            this.textControl1.TabIndex = 0;
            this.textControl1.Text = "textControl1";
            this.textControl1.UserNames = null;
            this.textControl1.VerticalRulerBar = this.rulerBar1;
            this.textControl1.TextContextMenuOpening += new TXTextControl.TextContextMenuEventHandler(this.textControl1_TextContextMenuOpening);
            this.textControl1.TextFieldCreated += new TXTextControl.TextFieldEventHandler(this.textControl1_TextFieldCreated);
            this.textControl1.FrameDoubleClicked += new TXTextControl.FrameEventHandler(this.textControl1_FrameDoubleClicked);
            this.textControl1.DoubleClick += new System.EventHandler(this.textControl1_DoubleClick);
            this.textControl1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textControl1_KeyDown);
            this.textControl1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textControl1_KeyPress);
            // 
            // ribbon1
            // 
            this.ribbon1.ApplicationMenuItems.AddRange(new System.Windows.Forms.Control[] {
            this.m_NewBtn,
            this.m_Open,
            this.m_SaveBtn,
            this.m_SaveAsBtn,
            this.m_PrintPreviewBtn,
            this.m_PrintBtn,
            this.m_QuickPrintBtn,
            this.m_AttachedSheetFiles,
            this.ribbonSeperator1,
            this.m_Samples,
            this.m_NewTemplate,
            this.m_DefaultTemplate,
            this.m_EditScriptBtn,
            this.m_Reconnect,
            this.m_ToggleReportBtn});
            this.ribbon1.ContextualTabGroups.Add(this.m_grpTableTools);
            this.ribbon1.ContextualTabGroups.Add(this.m_grpFrameTools);
            this.ribbon1.Controls.Add(this.ribbonInsertTab1);
            this.ribbon1.Controls.Add(this.ribbonPageLayoutTab1);
            this.ribbon1.Controls.Add(this.ribbonFormFieldsTab1);
            this.ribbon1.Controls.Add(this.ribbonViewTab1);
            this.ribbon1.Controls.Add(this.ribbonReportingTab1);
            this.ribbon1.Controls.Add(this.ribbonFormattingTab1);
            this.ribbon1.Dock = System.Windows.Forms.DockStyle.Top;
            this.ribbon1.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.ribbon1.HotTrack = true;
            this.ribbon1.Location = new System.Drawing.Point(0, 31);
            this.ribbon1.Name = "ribbon1";
            this.ribbon1.SelectedIndex = 1;
            this.ribbon1.Size = new System.Drawing.Size(982, 118);
            this.ribbon1.TabIndex = 1;
            this.ribbon1.Text = "ribbon1";
            // 
            // m_NewBtn
            // 
            this.m_NewBtn.BackColor = System.Drawing.Color.Transparent;
            this.m_NewBtn.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_NewBtn.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.m_NewBtn.KeyTip = "";
            this.m_NewBtn.LargeIcon = ((System.Drawing.Image)(resources.GetObject("m_NewBtn.LargeIcon")));
            this.m_NewBtn.Location = new System.Drawing.Point(0, 0);
            this.m_NewBtn.Margin = new System.Windows.Forms.Padding(0, 0, 1, 0);
            this.m_NewBtn.Name = "m_NewBtn";
            this.m_NewBtn.Size = new System.Drawing.Size(193, 38);
            this.m_NewBtn.TabIndex = 0;
            this.m_NewBtn.Text = "Neu";
            // 
            // m_Open
            // 
            this.m_Open.BackColor = System.Drawing.Color.Transparent;
            this.m_Open.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_Open.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.m_Open.KeyTip = "";
            this.m_Open.LargeIcon = Glyphs.Open11;
            this.m_Open.Location = new System.Drawing.Point(0, 38);
            this.m_Open.Margin = new System.Windows.Forms.Padding(0, 0, 1, 0);
            this.m_Open.Name = "m_Open";
            this.m_Open.Size = new System.Drawing.Size(193, 38);
            this.m_Open.TabIndex = 0;
            this.m_Open.Text = "Öffnen";
            // 
            // m_SaveBtn
            // 
            this.m_SaveBtn.BackColor = System.Drawing.Color.Transparent;
            this.m_SaveBtn.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_SaveBtn.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.m_SaveBtn.KeyTip = "";
            this.m_SaveBtn.LargeIcon = ((System.Drawing.Image)(resources.GetObject("m_SaveBtn.LargeIcon")));
            this.m_SaveBtn.Location = new System.Drawing.Point(0, 76);
            this.m_SaveBtn.Margin = new System.Windows.Forms.Padding(0, 0, 1, 0);
            this.m_SaveBtn.Name = "m_SaveBtn";
            this.m_SaveBtn.Size = new System.Drawing.Size(193, 38);
            this.m_SaveBtn.TabIndex = 0;
            this.m_SaveBtn.Text = "Speichern";
            // 
            // m_SaveAsBtn
            // 
            this.m_SaveAsBtn.BackColor = System.Drawing.Color.Transparent;
            this.m_SaveAsBtn.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_SaveAsBtn.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.m_SaveAsBtn.KeyTip = "";
            this.m_SaveAsBtn.LargeIcon = ((System.Drawing.Image)(resources.GetObject("m_SaveAsBtn.LargeIcon")));
            this.m_SaveAsBtn.Location = new System.Drawing.Point(0, 114);
            this.m_SaveAsBtn.Margin = new System.Windows.Forms.Padding(0, 0, 1, 0);
            this.m_SaveAsBtn.Name = "m_SaveAsBtn";
            this.m_SaveAsBtn.Size = new System.Drawing.Size(193, 38);
            this.m_SaveAsBtn.TabIndex = 0;
            this.m_SaveAsBtn.Text = "Speichern unter...";
            // 
            // m_PrintPreviewBtn
            // 
            this.m_PrintPreviewBtn.BackColor = System.Drawing.Color.Transparent;
            this.m_PrintPreviewBtn.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_PrintPreviewBtn.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.m_PrintPreviewBtn.KeyTip = "";
            this.m_PrintPreviewBtn.LargeIcon = Glyphs.printpreview;
            this.m_PrintPreviewBtn.Location = new System.Drawing.Point(0, 152);
            this.m_PrintPreviewBtn.Margin = new System.Windows.Forms.Padding(0, 0, 1, 0);
            this.m_PrintPreviewBtn.Name = "m_PrintPreviewBtn";
            this.m_PrintPreviewBtn.Size = new System.Drawing.Size(193, 38);
            this.m_PrintPreviewBtn.TabIndex = 0;
            this.m_PrintPreviewBtn.Text = "Druckvorschau";
            // 
            // m_PrintBtn
            // 
            this.m_PrintBtn.BackColor = System.Drawing.Color.Transparent;
            this.m_PrintBtn.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_PrintBtn.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.m_PrintBtn.KeyTip = "";
            this.m_PrintBtn.LargeIcon = Glyphs.printer;
            this.m_PrintBtn.Location = new System.Drawing.Point(0, 190);
            this.m_PrintBtn.Margin = new System.Windows.Forms.Padding(0, 0, 1, 0);
            this.m_PrintBtn.Name = "m_PrintBtn";
            this.m_PrintBtn.Size = new System.Drawing.Size(193, 38);
            this.m_PrintBtn.TabIndex = 0;
            this.m_PrintBtn.Text = "Drucken";
            // 
            // m_QuickPrintBtn
            // 
            this.m_QuickPrintBtn.BackColor = System.Drawing.Color.Transparent;
            this.m_QuickPrintBtn.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_QuickPrintBtn.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.m_QuickPrintBtn.KeyTip = "";
            this.m_QuickPrintBtn.LargeIcon = ((System.Drawing.Image)(resources.GetObject("m_QuickPrintBtn.LargeIcon")));
            this.m_QuickPrintBtn.Location = new System.Drawing.Point(0, 228);
            this.m_QuickPrintBtn.Margin = new System.Windows.Forms.Padding(0, 0, 1, 0);
            this.m_QuickPrintBtn.Name = "m_QuickPrintBtn";
            this.m_QuickPrintBtn.Size = new System.Drawing.Size(193, 38);
            this.m_QuickPrintBtn.SmallIcon = ((System.Drawing.Image)(resources.GetObject("m_QuickPrintBtn.SmallIcon")));
            this.m_QuickPrintBtn.TabIndex = 0;
            this.m_QuickPrintBtn.Text = "Schnelldruck";
            // 
            // m_AttachedSheetFiles
            // 
            this.m_AttachedSheetFiles.BackColor = System.Drawing.Color.Transparent;
            this.m_AttachedSheetFiles.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_AttachedSheetFiles.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.m_AttachedSheetFiles.KeyTip = "";
            this.m_AttachedSheetFiles.Location = new System.Drawing.Point(0, 266);
            this.m_AttachedSheetFiles.Margin = new System.Windows.Forms.Padding(0, 0, 1, 0);
            this.m_AttachedSheetFiles.Name = "m_AttachedSheetFiles";
            this.m_AttachedSheetFiles.Size = new System.Drawing.Size(193, 38);
            this.m_AttachedSheetFiles.TabIndex = 0;
            this.m_AttachedSheetFiles.Text = "Angehängte Dokumente";
            // 
            // ribbonSeperator1
            // 
            this.ribbonSeperator1.BackColor = System.Drawing.Color.Transparent;
            this.ribbonSeperator1.Dock = System.Windows.Forms.DockStyle.Top;
            this.ribbonSeperator1.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.ribbonSeperator1.Location = new System.Drawing.Point(0, 304);
            this.ribbonSeperator1.Margin = new System.Windows.Forms.Padding(0, 0, 1, 0);
            this.ribbonSeperator1.MinimumSize = new System.Drawing.Size(0, 5);
            this.ribbonSeperator1.Name = "ribbonSeperator1";
            this.ribbonSeperator1.Size = new System.Drawing.Size(193, 5);
            this.ribbonSeperator1.TabIndex = 0;
            this.ribbonSeperator1.TabStop = false;
            this.ribbonSeperator1.Text = "ribbonSeperator1";
            // 
            // m_Samples
            // 
            this.m_Samples.BackColor = System.Drawing.Color.Transparent;
            this.m_Samples.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_Samples.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.m_Samples.KeyTip = "";
            this.m_Samples.LargeIcon = ((System.Drawing.Image)(resources.GetObject("m_Samples.LargeIcon")));
            this.m_Samples.Location = new System.Drawing.Point(0, 309);
            this.m_Samples.Margin = new System.Windows.Forms.Padding(0, 0, 1, 0);
            this.m_Samples.Name = "m_Samples";
            this.m_Samples.Size = new System.Drawing.Size(193, 38);
            this.m_Samples.TabIndex = 0;
            this.m_Samples.Text = "Beispiele";
            // 
            // m_NewTemplate
            // 
            this.m_NewTemplate.BackColor = System.Drawing.Color.Transparent;
            this.m_NewTemplate.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_NewTemplate.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.m_NewTemplate.KeyTip = "";
            this.m_NewTemplate.LargeIcon = ((System.Drawing.Image)(resources.GetObject("m_NewTemplate.LargeIcon")));
            this.m_NewTemplate.Location = new System.Drawing.Point(0, 347);
            this.m_NewTemplate.Margin = new System.Windows.Forms.Padding(0, 0, 1, 0);
            this.m_NewTemplate.Name = "m_NewTemplate";
            this.m_NewTemplate.Size = new System.Drawing.Size(193, 38);
            this.m_NewTemplate.SmallIcon = ((System.Drawing.Image)(resources.GetObject("m_NewTemplate.SmallIcon")));
            this.m_NewTemplate.TabIndex = 0;
            this.m_NewTemplate.Text = "Neue Vorlage";
            // 
            // m_DefaultTemplate
            // 
            this.m_DefaultTemplate.BackColor = System.Drawing.Color.Transparent;
            this.m_DefaultTemplate.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_DefaultTemplate.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.m_DefaultTemplate.KeyTip = "";
            this.m_DefaultTemplate.LargeIcon = ((System.Drawing.Image)(resources.GetObject("m_DefaultTemplate.LargeIcon")));
            this.m_DefaultTemplate.Location = new System.Drawing.Point(0, 385);
            this.m_DefaultTemplate.Margin = new System.Windows.Forms.Padding(0, 0, 1, 0);
            this.m_DefaultTemplate.Name = "m_DefaultTemplate";
            this.m_DefaultTemplate.Size = new System.Drawing.Size(193, 38);
            this.m_DefaultTemplate.TabIndex = 0;
            this.m_DefaultTemplate.Text = "Standardvorlage";
            // 
            // m_EditScriptBtn
            // 
            this.m_EditScriptBtn.BackColor = System.Drawing.Color.Transparent;
            this.m_EditScriptBtn.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_EditScriptBtn.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.m_EditScriptBtn.KeyTip = "";
            this.m_EditScriptBtn.LargeIcon = ((System.Drawing.Image)(resources.GetObject("m_EditScriptBtn.LargeIcon")));
            this.m_EditScriptBtn.Location = new System.Drawing.Point(0, 423);
            this.m_EditScriptBtn.Margin = new System.Windows.Forms.Padding(0, 0, 1, 0);
            this.m_EditScriptBtn.Name = "m_EditScriptBtn";
            this.m_EditScriptBtn.Size = new System.Drawing.Size(193, 38);
            this.m_EditScriptBtn.TabIndex = 0;
            this.m_EditScriptBtn.Text = "Script bearbeiten";
            // 
            // m_Reconnect
            // 
            this.m_Reconnect.BackColor = System.Drawing.Color.Transparent;
            this.m_Reconnect.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_Reconnect.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.m_Reconnect.KeyTip = "";
            this.m_Reconnect.LargeIcon = ((System.Drawing.Image)(resources.GetObject("m_Reconnect.LargeIcon")));
            this.m_Reconnect.Location = new System.Drawing.Point(0, 461);
            this.m_Reconnect.Margin = new System.Windows.Forms.Padding(0, 0, 1, 0);
            this.m_Reconnect.Name = "m_Reconnect";
            this.m_Reconnect.Size = new System.Drawing.Size(193, 38);
            this.m_Reconnect.TabIndex = 0;
            this.m_Reconnect.Text = "Daten neu verbinden";
            // 
            // m_ToggleReportBtn
            // 
            this.m_ToggleReportBtn.BackColor = System.Drawing.Color.Transparent;
            this.m_ToggleReportBtn.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_ToggleReportBtn.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.m_ToggleReportBtn.KeyTip = "R";
            this.m_ToggleReportBtn.LargeIcon = ((System.Drawing.Image)(resources.GetObject("m_ToggleReportBtn.LargeIcon")));
            this.m_ToggleReportBtn.Location = new System.Drawing.Point(0, 499);
            this.m_ToggleReportBtn.Margin = new System.Windows.Forms.Padding(0, 0, 1, 0);
            this.m_ToggleReportBtn.Name = "m_ToggleReportBtn";
            this.m_ToggleReportBtn.Size = new System.Drawing.Size(193, 38);
            this.m_ToggleReportBtn.SmallIcon = ((System.Drawing.Image)(resources.GetObject("m_ToggleReportBtn.SmallIcon")));
            this.m_ToggleReportBtn.TabIndex = 0;
            this.m_ToggleReportBtn.Text = "Report anzeigen";
            // 
            // m_grpTableTools
            // 
            this.m_grpTableTools.BackColor = System.Drawing.Color.MediumAquamarine;
            this.m_grpTableTools.ContextualTabs.Add(this.ribbonTableLayoutTab1);
            this.m_grpTableTools.ContextualTabs.Add(this.m_formulaTab);
            this.m_grpTableTools.Header = "Table Tools";
            this.m_grpTableTools.Name = "m_grpTableTools";
            // 
            // ribbonTableLayoutTab1
            // 
            this.ribbonTableLayoutTab1.Location = new System.Drawing.Point(0, 0);
            this.ribbonTableLayoutTab1.Name = "ribbonTableLayoutTab1";
            this.ribbonTableLayoutTab1.Size = new System.Drawing.Size(200, 40);
            this.ribbonTableLayoutTab1.TabIndex = 0;
            // 
            // m_formulaTab
            // 
            this.m_formulaTab.Location = new System.Drawing.Point(0, 0);
            this.m_formulaTab.Name = "m_formulaTab";
            this.m_formulaTab.Size = new System.Drawing.Size(200, 40);
            this.m_formulaTab.TabIndex = 1;
            // 
            // m_grpFrameTools
            // 
            this.m_grpFrameTools.BackColor = System.Drawing.Color.LightGray;
            this.m_grpFrameTools.ContextualTabs.Add(this.ribbonFrameLayoutTab1);
            this.m_grpFrameTools.ContextualTabs.Add(this.ribbonChartLayoutTab1);
            this.m_grpFrameTools.Header = "Frame Tools";
            this.m_grpFrameTools.Name = "m_grpFrameTools";
            // 
            // ribbonFrameLayoutTab1
            // 
            this.ribbonFrameLayoutTab1.Location = new System.Drawing.Point(0, 0);
            this.ribbonFrameLayoutTab1.Name = "ribbonFrameLayoutTab1";
            this.ribbonFrameLayoutTab1.Size = new System.Drawing.Size(200, 40);
            this.ribbonFrameLayoutTab1.TabIndex = 0;
            // 
            // ribbonChartLayoutTab1
            // 
            this.ribbonChartLayoutTab1.Location = new System.Drawing.Point(0, 0);
            this.ribbonChartLayoutTab1.Name = "ribbonChartLayoutTab1";
            this.ribbonChartLayoutTab1.Size = new System.Drawing.Size(200, 40);
            this.ribbonChartLayoutTab1.TabIndex = 0;
            // 
            // ribbonInsertTab1
            // 
            this.ribbonInsertTab1.Location = new System.Drawing.Point(4, 24);
            this.ribbonInsertTab1.Name = "ribbonInsertTab1";
            this.ribbonInsertTab1.Size = new System.Drawing.Size(974, 90);
            this.ribbonInsertTab1.TabIndex = 2;
            this.ribbonInsertTab1.Text = "Einfügen";
            // 
            // ribbonPageLayoutTab1
            // 
            this.ribbonPageLayoutTab1.Location = new System.Drawing.Point(4, 24);
            this.ribbonPageLayoutTab1.Name = "ribbonPageLayoutTab1";
            this.ribbonPageLayoutTab1.Size = new System.Drawing.Size(974, 90);
            this.ribbonPageLayoutTab1.TabIndex = 3;
            // 
            // ribbonFormFieldsTab1
            // 
            this.ribbonFormFieldsTab1.Location = new System.Drawing.Point(4, 24);
            this.ribbonFormFieldsTab1.Name = "ribbonFormFieldsTab1";
            this.ribbonFormFieldsTab1.Size = new System.Drawing.Size(974, 90);
            this.ribbonFormFieldsTab1.TabIndex = 6;
            // 
            // ribbonViewTab1
            // 
            this.ribbonViewTab1.Location = new System.Drawing.Point(4, 24);
            this.ribbonViewTab1.Name = "ribbonViewTab1";
            this.ribbonViewTab1.Size = new System.Drawing.Size(974, 90);
            this.ribbonViewTab1.TabIndex = 4;
            // 
            // ribbonReportingTab1
            // 
            this.ribbonReportingTab1.Location = new System.Drawing.Point(4, 24);
            this.ribbonReportingTab1.Name = "ribbonReportingTab1";
            this.ribbonReportingTab1.Size = new System.Drawing.Size(974, 90);
            this.ribbonReportingTab1.TabIndex = 5;
            // 
            // ribbonFormattingTab1
            // 
            this.ribbonFormattingTab1.Location = new System.Drawing.Point(4, 24);
            this.ribbonFormattingTab1.Name = "ribbonFormattingTab1";
            this.ribbonFormattingTab1.Size = new System.Drawing.Size(974, 90);
            this.ribbonFormattingTab1.TabIndex = 1;
            // 
            // rulerBar2
            // 
            this.rulerBar2.Dock = System.Windows.Forms.DockStyle.Top;
            this.rulerBar2.Location = new System.Drawing.Point(0, 149);
            this.rulerBar2.Name = "rulerBar2";
            this.rulerBar2.Size = new System.Drawing.Size(982, 25);
            this.rulerBar2.TabIndex = 5;
            this.rulerBar2.Text = "rulerBar2";
            // 
            // statusBar1
            // 
            this.statusBar1.BackColor = System.Drawing.SystemColors.Control;
            this.statusBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.statusBar1.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.statusBar1.Location = new System.Drawing.Point(0, 1132);
            this.statusBar1.Name = "statusBar1";
            this.statusBar1.Size = new System.Drawing.Size(982, 22);
            this.statusBar1.TabIndex = 3;
            // 
            // rulerBar1
            // 
            this.rulerBar1.Alignment = TXTextControl.RulerBarAlignment.Left;
            this.rulerBar1.Dock = System.Windows.Forms.DockStyle.Left;
            this.rulerBar1.Location = new System.Drawing.Point(0, 174);
            this.rulerBar1.Name = "rulerBar1";
            this.rulerBar1.Size = new System.Drawing.Size(25, 958);
            this.rulerBar1.TabIndex = 4;
            this.rulerBar1.Text = "rulerBar1";
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "image0");
            this.imageList1.Images.SetKeyName(1, "delete_shards");
            this.imageList1.Images.SetKeyName(2, "image2");
            this.imageList1.Images.SetKeyName(3, "image3");
            this.imageList1.Images.SetKeyName(4, "image4");
            this.imageList1.Images.SetKeyName(5, "image5");
            this.imageList1.Images.SetKeyName(6, "image6");
            this.imageList1.Images.SetKeyName(7, "image7");
            this.imageList1.Images.SetKeyName(8, "image8");
            this.imageList1.Images.SetKeyName(9, "calendar");
            this.imageList1.Images.SetKeyName(10, "cursor");
            this.imageList1.Images.SetKeyName(11, "image11");
            this.imageList1.Images.SetKeyName(12, "magicwand");
            this.imageList1.Images.SetKeyName(13, "layoutpage2");
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panel1.Controls.Add(this.label1);
            this.panel1.Location = new System.Drawing.Point(55, 66);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(317, 206);
            this.panel1.TabIndex = 7;
            this.panel1.Visible = false;
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 24F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.SystemColors.Highlight;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(317, 206);
            this.label1.TabIndex = 0;
            this.label1.Text = "Bitte warten...";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // TagPanel
            // 
            this.TagPanel.BackColor = System.Drawing.SystemColors.Window;
            this.TagPanel.Controls.Add(this.TableList);
            this.TagPanel.Controls.Add(this.TableCombo);
            this.TagPanel.Controls.Add(this.panel2);
            this.TagPanel.Controls.Add(this.TableBtn);
            this.TagPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TagPanel.Location = new System.Drawing.Point(0, 0);
            this.TagPanel.Name = "TagPanel";
            this.TagPanel.Size = new System.Drawing.Size(279, 958);
            this.TagPanel.TabIndex = 8;
            // 
            // TableList
            // 
            this.TableList.BackColor = System.Drawing.SystemColors.Window;
            this.TableList.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TableList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TableList.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TableList.FormattingEnabled = true;
            this.TableList.ItemHeight = 16;
            this.TableList.Items.AddRange(new object[] {
            "Feld 1",
            "Feld 2",
            "Feld 3"});
            this.TableList.Location = new System.Drawing.Point(0, 56);
            this.TableList.Name = "TableList";
            this.TableList.Size = new System.Drawing.Size(279, 775);
            this.TableList.TabIndex = 2;
            this.TableList.SelectedIndexChanged += new System.EventHandler(this.TableList_SelectedIndexChanged);
            this.TableList.KeyDown += new System.Windows.Forms.KeyEventHandler(this.richTextBox1_KeyDown);
            this.TableList.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.TableList_MouseDoubleClick);
            // 
            // TableCombo
            // 
            this.TableCombo.Dock = System.Windows.Forms.DockStyle.Top;
            this.TableCombo.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.TableCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.TableCombo.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TableCombo.FormattingEnabled = true;
            this.TableCombo.Location = new System.Drawing.Point(0, 32);
            this.TableCombo.Name = "TableCombo";
            this.TableCombo.Size = new System.Drawing.Size(279, 24);
            this.TableCombo.TabIndex = 1;
            this.TableCombo.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.TableCombo_DrawItem);
            this.TableCombo.SelectedIndexChanged += new System.EventHandler(this.TableCombo_SelectedIndexChanged);
            this.TableCombo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.richTextBox1_KeyDown);
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.SystemColors.Control;
            this.panel2.Controls.Add(this.richTextBox1);
            this.panel2.Controls.Add(this.FieldValue);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Location = new System.Drawing.Point(0, 831);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(279, 127);
            this.panel2.TabIndex = 0;
            // 
            // richTextBox1
            // 
            this.richTextBox1.BackColor = System.Drawing.SystemColors.Info;
            this.richTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richTextBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.richTextBox1.ForeColor = System.Drawing.Color.Blue;
            this.richTextBox1.Location = new System.Drawing.Point(0, 20);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.ReadOnly = true;
            this.richTextBox1.Size = new System.Drawing.Size(279, 107);
            this.richTextBox1.TabIndex = 2;
            this.richTextBox1.Text = "";
            this.richTextBox1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.richTextBox1_KeyDown);
            // 
            // FieldValue
            // 
            this.FieldValue.BackColor = System.Drawing.Color.PaleGreen;
            this.FieldValue.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.FieldValue.Dock = System.Windows.Forms.DockStyle.Top;
            this.FieldValue.Location = new System.Drawing.Point(0, 0);
            this.FieldValue.Name = "FieldValue";
            this.FieldValue.Size = new System.Drawing.Size(279, 20);
            this.FieldValue.TabIndex = 5;
            this.FieldValue.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // TableBtn
            // 
            this.TableBtn.BackColor = System.Drawing.SystemColors.Window;
            this.TableBtn.Dock = System.Windows.Forms.DockStyle.Top;
            this.TableBtn.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.TableBtn.FlatAppearance.MouseDownBackColor = System.Drawing.Color.SkyBlue;
            this.TableBtn.FlatAppearance.MouseOverBackColor = System.Drawing.Color.LightBlue;
            this.TableBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.TableBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TableBtn.Location = new System.Drawing.Point(0, 0);
            this.TableBtn.Name = "TableBtn";
            this.TableBtn.Size = new System.Drawing.Size(279, 32);
            this.TableBtn.TabIndex = 1;
            this.TableBtn.Text = "Tabelle einfügen";
            this.TableBtn.UseVisualStyleBackColor = true;
            this.TableBtn.Click += new System.EventHandler(this.TableBtn_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.Location = new System.Drawing.Point(25, 174);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.panel1);
            this.splitContainer1.Panel1.Controls.Add(this.textControl1);
            this.splitContainer1.Panel2.Controls.Add(this.TagPanel);
            this.splitContainer1.Size = new System.Drawing.Size(957, 958);
            this.splitContainer1.SplitterDistance = 674;
            this.splitContainer1.TabIndex = 9;
            // 
            // Report3Form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(982, 1154);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.rulerBar1);
            this.Controls.Add(this.rulerBar2);
            this.Controls.Add(this.statusBar1);
            this.Controls.Add(this.ribbon1);
            this.MinimizeBox = false;
            this.Name = "Report3Form";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Report3Form";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Report3Form_FormClosing);
            this.Load += new System.EventHandler(this.Report3Form_Load);
            this.Shown += new System.EventHandler(this.Report3Form_Shown);
            this.ribbon1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.TagPanel.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Editor that holds the template in template mode and the merged report in report mode.
        /// </summary>
        private TXTextControl.TextControl textControl1;
        private TXTextControl.Windows.Forms.Ribbon.Ribbon ribbon1;
        private TXTextControl.Windows.Forms.Ribbon.ContextualTabGroup m_grpTableTools;
        private TXTextControl.Windows.Forms.Ribbon.RibbonTableLayoutTab ribbonTableLayoutTab1;
        private TXTextControl.Windows.Forms.Ribbon.ContextualTabGroup m_grpFrameTools;
        private TXTextControl.Windows.Forms.Ribbon.RibbonFrameLayoutTab ribbonFrameLayoutTab1;
        private TXTextControl.Windows.Forms.Ribbon.RibbonFormulaTab m_formulaTab;
        private TXTextControl.Windows.Forms.Ribbon.RibbonFormattingTab ribbonFormattingTab1;
        private TXTextControl.Windows.Forms.Ribbon.RibbonInsertTab ribbonInsertTab1;
        private TXTextControl.Windows.Forms.Ribbon.RibbonPageLayoutTab ribbonPageLayoutTab1;
        private TXTextControl.Windows.Forms.Ribbon.RibbonViewTab ribbonViewTab1;
        private TXTextControl.RulerBar rulerBar2;
        private TXTextControl.StatusBar statusBar1;
        private TXTextControl.RulerBar rulerBar1;
        private System.Windows.Forms.ImageList imageList1;
        private TXTextControl.Windows.Forms.Ribbon.RibbonButton m_SaveBtn;
        private TXTextControl.Windows.Forms.Ribbon.RibbonButton m_SaveAsBtn;
        private TXTextControl.Windows.Forms.Ribbon.RibbonButton m_PrintBtn;
        private TXTextControl.Windows.Forms.Ribbon.RibbonButton m_NewBtn;
        private TXTextControl.Windows.Forms.Ribbon.RibbonSeperator ribbonSeperator1;
        private TXTextControl.Windows.Forms.Ribbon.RibbonButton m_EditScriptBtn;
        private TXTextControl.Windows.Forms.Ribbon.RibbonButton m_Reconnect;
        private TXTextControl.Windows.Forms.Ribbon.RibbonButton m_ToggleReportBtn;
        private TXTextControl.Windows.Forms.Ribbon.RibbonButton m_PrintPreviewBtn;
        private TXTextControl.Windows.Forms.Ribbon.RibbonButton m_Open;
        /// <summary>
        /// Wait panel shown by MergeIntoCurrentDocument while the merge runs.
        /// </summary>
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Side panel for inserting tables and fields; ToggleReport collapses its pane while the
        /// report is shown.
        /// </summary>
        private System.Windows.Forms.Panel TagPanel;
        private System.Windows.Forms.SplitContainer splitContainer1;
        /// <summary>
        /// Columns of the table selected in TableCombo; double-clicking one inserts it as a field.
        /// </summary>
        private System.Windows.Forms.ListBox TableList;
        /// <summary>
        /// Master table at index 0 followed by its child tables, filled by PopulateTableCombo.
        /// </summary>
        private System.Windows.Forms.ComboBox TableCombo;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button TableBtn;
        private TXTextControl.Windows.Forms.Ribbon.RibbonReportingTab ribbonReportingTab1;
        /// <summary>
        /// Read-only description of the selected column, with its unit when one is set.
        /// </summary>
        private System.Windows.Forms.RichTextBox richTextBox1;
        private TXTextControl.Windows.Forms.Ribbon.RibbonButton m_NewTemplate;
        /// <summary>
        /// First-row value of the selected column, formatted through its MergeFieldFormat.
        /// </summary>
        private System.Windows.Forms.Label FieldValue;
        private TXTextControl.Windows.Forms.Ribbon.RibbonChartLayoutTab ribbonChartLayoutTab1;
        private TXTextControl.Windows.Forms.Ribbon.RibbonButton m_DefaultTemplate;
        private TXTextControl.Windows.Forms.Ribbon.RibbonButton m_Samples;
        private TXTextControl.Windows.Forms.Ribbon.RibbonFormFieldsTab ribbonFormFieldsTab1;
        private TXTextControl.Windows.Forms.Ribbon.RibbonButton m_AttachedSheetFiles;
        private TXTextControl.Windows.Forms.Ribbon.RibbonButton m_QuickPrintBtn;

        #endregion
    }
}
