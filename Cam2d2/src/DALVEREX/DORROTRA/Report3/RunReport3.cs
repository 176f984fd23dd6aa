/*
 * Builds and shows a data-driven report: CreateDataset makes a DataSet with one report row (id 1)
 * and many child tables, and for every column it registers a merge-field format with decimals,
 * unit symbol and description. The Register and Add methods then fill rows from the current
 * drawing's material, machine, parts, sheets, cut order and simulation results. They convert
 * millimetre-based values to metric or imperial units depending on the drawing's unit system.
 * RunReport adds the units and translation rows, runs the template and machine settings scripts on
 * a shared Lisp engine, and shows Report3Form modally; RunReportAPI does the same for a DataSet
 * built elsewhere. CreateDataset must run before the fill methods, because they look tables up by
 * name, and RegisterReport must add the report row before any child row is added. The static
 * AttachedSheetDocuments list is shared state: AddSheet fills it and CreateDataset clears it.
 */
using Cam2d2;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.DORROTRA.DB;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.Organizer;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using Turtle;

namespace DALVEREX.DORROTRA.Report3
{
    /// <summary>
    /// Has only static members, so every report built in the process shares the one
    /// AttachedSheetDocuments list and reads the current drawing through CoreAPI.
    /// </summary>
    public class RunReport3
    {

        /// <summary>
        /// Collects file paths from every sheet that AddSheet processes, and RunReport hands it to
        /// Report3Form. Because it is a plain list, the same path added by two sheets appears
        /// twice. CreateDataset empties it at the start of each new dataset.
        /// </summary>
        public static List<string> AttachedSheetDocuments = new List<string>();

        /// <summary>
        /// Fills the units and translation rows, names the report on the first report row, runs the
        /// template script and then the machine settings script, and shows the form modally.
        /// Scripts are run after the DataSet copy is taken, so the form keeps a copy of the data
        /// from before any script changes. Errors in the template script are shown and the report
        /// continues. Errors in the machine settings script are silently ignored.
        /// </summary>
        public static void RunReport(string reportname, string template, string resfile, DataSet ds, Dictionary<string, Dictionary<string,MergeFieldFormat>> fieldformat, bool autosave, bool autoprint, bool silentmode, List<LinkListNode<Entity>> ents = null)
        {
            // Any exception outside the two inner script blocks ends up in the outer handler,
            // which shows the message and stack trace; the form is then not shown. Examples are a
            // DataSet without a report table, or a report table with no rows.
            try
            {
                // Each call adds one new row to the units table and one to the translation table.
                // Calling RunReport twice on the same DataSet therefore leaves two rows in each of
                // those tables.
                RegisterUnits(ds);
                // RegisterTranslation writes one column per translation key, so the translation
                // table must have been built by CreateTranslationTable with the same key set; a
                // key without a column throws here.
                RegisterTranslation(ds);

                // The first report row is the one RegisterReport added, with id 1. If the report
                // table is empty, Rows[0] throws IndexOutOfRangeException and the outer handler
                // reports it.
                DataRow rep = ds.Tables[DataStruct2.TableReport].Rows[0];
                rep[DataStruct2.Name] = reportname;
                // The template name is reset to the ignore value first, so a report run without a
                // template does not keep a name from an earlier run on the same DataSet.
                rep[DataStruct2.TemplateName] = Core.Ignore;
                // Only the file-name part of the template path is stored. A template given as a
                // full path therefore shows in the report as just its file name with extension.
                if (template != Core.Ignore) rep[DataStruct2.TemplateName] = Path.GetFileName(template);

                // One engine is created here and handed to the form in its constructor before
                // either script runs. Both scripts therefore run on the same engine instance that
                // the form holds.
                DORROTRALispEngine lisp = new DORROTRALispEngine();

                // The shared AttachedSheetDocuments list is passed to the form. The third argument
                // is always false on this path, while RunReportAPI passes its own attachdocs flag.
                // The using block disposes the form after ShowDialog returns, and also on the
                // early return after a quitting script.
                using (Report3Form report3 = new Report3Form(lisp, AttachedSheetDocuments, false))
                {

                    report3.TemplateFile = template;
                    report3.ResultFileName = resfile;
                    // The form gets the live DataSet, not a copy, so changes the scripts make to
                    // it are what the form works with.
                    report3.MainDataSet = ds;
                    // This copy is taken before the scripts run, so it holds the data as it was
                    // before any script changed it.
                    report3.MainDataSetBeforeScript = ds.Copy();

                    // The format map built together with the tables decides how each column
                    // renders as a merge field: as a number with decimals and a unit, a date, a
                    // time, an image or a string.
                    report3.fieldformat = fieldformat;

                    report3.ReportName = reportname;

                    // AutoSave, AutoPrint and SilentMode are only set on this path. RunReportAPI
                    // leaves them as the form has them.
                    report3.AutoSave = autosave;
                    report3.AutoPrint = autoprint;
                    report3.SilentMode = silentmode;

                    report3.LispEnts = ents;
                    // The window state is set before ShowDialog so that the form opens minimized
                    // in silent mode and maximized otherwise.
                    report3.WindowState = silentmode ? System.Windows.Forms.FormWindowState.Minimized : System.Windows.Forms.FormWindowState.Maximized;

                    // Run Template script
                    try
                    {
                        // LoadScript is given the template path. A result equal to the ignore
                        // value counts as no script, so nothing runs in that case.
                        string script = ReportScriptForm.LoadScript(template);
                        // The RunReportScripts system variable can switch template scripts off.
                        // The machine settings script below does not check it and still runs.
                        if (script != Core.Ignore && CoreAPI.SystemVariables.RunReportScripts)
                        {
                            // An exception thrown while the script runs goes to the handler below.
                            // That handler shows a message box and then lets the machine settings
                            // script and the form go ahead.
                            lisp.DoString(script, "Report script");
                            // A script can end the run here, and then the form is never shown.
                            if (report3.QuitAfterScript)
                                return;
                        }
                    }
                    catch (Exception ex) { System.Windows.Forms.MessageBox.Show("Error in Template script: " + ex.Message); }

                    // Run Machine Settings script
                    try
                    {
                        // The script path is the shared folder joined to a fixed file name with a
                        // backslash, so every report uses the same machine settings script.
                        string MachineSettingsReportScriptFile = CoreAPI.PathShared + "\\MachineSettingsReport.scr";
                        // A missing file just skips the step. Read errors and script errors are
                        // swallowed by the empty catch, so a broken machine settings script gives
                        // no message.
                        if(File.Exists(MachineSettingsReportScriptFile))
                        {
                            string script = File.ReadAllText(MachineSettingsReportScriptFile);
                            // This runs after the template script, so it sees any data changes the
                            // template script made, and the pre-script copy taken earlier does not
                            // include its changes either.
                            lisp.DoString(script, "Machine settings Report script");
                        }                        
                    }
                    catch (Exception) { }

                    // ShowDialog blocks until the user closes the form. Saving or printing, if
                    // asked for, is left to the form itself.
                    report3.ShowDialog();

                }
            }
            catch (Exception e) { System.Windows.Forms.MessageBox.Show(e.Message + Environment.NewLine + e.StackTrace); }
        }

        /// <summary>
        /// Opens a report for an external DataSet. If the report table is missing, it creates a
        /// report row with id 1, adds a report id column set to 1 to every other table, and relates
        /// each table to that report row. Format entries are then rebuilt from the column types for
        /// every table, so any custom units or descriptions are replaced with automatic formats.
        /// </summary>
        public static void RunReportAPI(string reportname, string template, string resfile, DataSet ds, List<string> docs=null , bool attachdocs = false)
        {
            // As in RunReport, every failure in building or showing the report is shown as message
            // text plus stack trace, and the method returns normally.
            try
            {
                    // A fresh format map is built here rather than taken from the caller. For that
                    // reason every table in the external DataSet ends up with automatic formats
                    // only.
                    Dictionary<string, Dictionary<string, MergeFieldFormat>> fieldformat = new Dictionary<string, Dictionary<string, MergeFieldFormat>>();


                    // Check if we need to add report table.
                    if (!ds.Tables.Contains(DataStruct2.TableReport))
                    {
                        // Create Report table
                        DataTable tr = new DataTable(DataStruct2.TableReport);
                        // The report table's format entry must exist before CreateReportTable
                        // runs, because CreateReportTable looks its map up by table name and would
                        // throw KeyNotFoundException without it.
                        fieldformat[DataStruct2.TableReport] = new Dictionary<string, MergeFieldFormat>();
                        CreateReportTable(tr, fieldformat);
                        // The table is added to the DataSet before RegisterReport, because
                        // RegisterReport finds it through ds.Tables by name. RegisterReport also
                        // reads the current drawing's file name and unit system, so a drawing must
                        // be open.
                        ds.Tables.Add(tr);
                        // The report row is added without an image. Its IdField keeps the default
                        // of 1, which is the parent key for the relations added below.
                        RegisterReport(ds);
                        // Create relations manually, faster than reading it from database
                        foreach (DataTable f in ds.Tables)
                            if (f.TableName != DataStruct2.TableReport)
                            {
                                // If a table already has this column, the Add throws and the outer
                                // handler shows the error.
                                DataColumn c = f.Columns.Add(DataStruct2.IdReportDB, typeof(int));
                                // DefaultValue only applies to rows added from now on. When a
                                // column is added, existing rows hold null in it, so the loop
                                // below writes 1 into each of them explicitly.
                                c.DefaultValue = 1;
                                foreach (var r in f.Rows)
                                    ((DataRow)r)[c] = 1;
                                // The relation name is the report table name joined with the
                                // table's ToString, which is its name.
                                ds.Relations.Add(DataStruct2.TableReport + f, ds.Tables[DataStruct2.TableReport].Columns[DataStruct2.IdField], f.Columns[DataStruct2.IdReportDB]);
                            }
                  }

                    // Must register string format for all fields
                    foreach (DataTable f in ds.Tables)
                    {
                        // The assignment replaces any earlier map for the table. AsAuto receives
                        // only the column's data type, so no description or unit symbol is carried
                        // over.
                        fieldformat[f.TableName] = new Dictionary<string,MergeFieldFormat>();
                        foreach (DataColumn c in f.Columns)
                            fieldformat[f.TableName][c.ColumnName] = MergeFieldFormat.AsAuto(c.DataType);
                    }
                
                // When the caller supplied its own report table, that table must already hold at
                // least one row; otherwise Rows[0] throws and the outer handler reports it.
                DataRow rep = ds.Tables[DataStruct2.TableReport].Rows[0];
                rep[DataStruct2.Name] = reportname;
                // Unlike RunReport, there is no check against the ignore value here. The
                // template's file name is always written, even for an ignore template.
                rep[DataStruct2.TemplateName] = Path.GetFileName(template);

                // No script is run on this path. The engine is created only because the form's
                // constructor needs one.
                DORROTRALispEngine lisp = new DORROTRALispEngine();

                // A null document list is replaced with an empty one, so the form always gets a
                // list object.
                if (docs == null) docs = new List<string>();

                // The caller's own document list is passed, not the shared AttachedSheetDocuments
                // list. attachdocs goes to the form unchanged.
                using (Report3Form report3 = new Report3Form(lisp, docs, attachdocs))
                {

                    report3.TemplateFile = template;
                    report3.ResultFileName = resfile;
                    report3.MainDataSet = ds;
                    // No script runs on this path, so the copy matches the DataSet as it is when
                    // the form opens.
                    report3.MainDataSetBeforeScript = ds.Copy();

                    report3.fieldformat = fieldformat;

                    report3.ReportName = reportname;

                    // This path always opens maximized, and it sets no silent, autosave or
                    // autoprint values on the form.
                    report3.WindowState = System.Windows.Forms.FormWindowState.Maximized;

                    report3.ShowDialog();

                }
            }
            catch (Exception e) { System.Windows.Forms.MessageBox.Show(e.Message + Environment.NewLine + e.StackTrace); }
        }

        /// <summary>
        /// Builds every report table and its format map, then relates each table to the single
        /// report row through the report id column. The later relations are made without
        /// constraints, because those tables share the report id 1 and are only linked for template
        /// navigation. The attached documents list is reset here for each new report.
        /// </summary>
        public static DataSet CreateDataset(out Dictionary<string, Dictionary<string, MergeFieldFormat>> fieldformat)
        {
            // Documents collected by AddSheet from now on belong to this dataset. Any left from an
            // earlier report are dropped here.
            AttachedSheetDocuments.Clear();
            // Every table needs an empty format map before its Create method runs. Each Create
            // method looks up fieldformat by its own table name, and a missing entry throws
            // KeyNotFoundException.
            fieldformat = new Dictionary<string, Dictionary<string, MergeFieldFormat>>();
            fieldformat[DataStruct2.TableReport] = new Dictionary<string, MergeFieldFormat>();
            fieldformat[DataStruct2.TableParts] = new Dictionary<string, MergeFieldFormat>();
            fieldformat[DataStruct2.TableMaterial] = new Dictionary<string, MergeFieldFormat>();
            fieldformat[DataStruct2.TableOrganizer] = new Dictionary<string, MergeFieldFormat>();
            fieldformat[DataStruct2.TableSimInfo] = new Dictionary<string, MergeFieldFormat>();
            fieldformat[DataStruct2.TableCost] = new Dictionary<string, MergeFieldFormat>();
            fieldformat[DataStruct2.TableJob] = new Dictionary<string, MergeFieldFormat>();
            fieldformat[DataStruct2.TableMachine] = new Dictionary<string, MergeFieldFormat>();
            fieldformat[DataStruct2.TableSheet] = new Dictionary<string, MergeFieldFormat>();
            fieldformat[DataStruct2.TableExtSub] = new Dictionary<string, MergeFieldFormat>();
            fieldformat[DataStruct2.TableTools] = new Dictionary<string, MergeFieldFormat>();
            fieldformat[DataStruct2.TableNest] = new Dictionary<string, MergeFieldFormat>();
            fieldformat[DataStruct2.TableSheetReport] = new Dictionary<string, MergeFieldFormat>();
            fieldformat[DataStruct2.TableSheetReportSummary] = new Dictionary<string, MergeFieldFormat>();
            fieldformat[DataStruct2.TableInventory] = new Dictionary<string, MergeFieldFormat>();
            fieldformat[DataStruct2.TableInlay] = new Dictionary<string, MergeFieldFormat>();
            fieldformat[DataStruct2.TableInlayProduct] = new Dictionary<string, MergeFieldFormat>();
            fieldformat[DataStruct2.TableInlayPart] = new Dictionary<string, MergeFieldFormat>();
            fieldformat[DataStruct2.TableUnits] = new Dictionary<string, MergeFieldFormat>();
            fieldformat[DataStruct2.TableTranslation] = new Dictionary<string, MergeFieldFormat>();
            fieldformat[DataStruct2.TableSheetParts] = new Dictionary<string, MergeFieldFormat>();
            fieldformat[DataStruct2.TableAllParts] = new Dictionary<string, MergeFieldFormat>();

            // The DataSet name is DataStruct2.Setname, the same value LoadPlotStyle uses as its
            // UserConfig section.
            DataSet ds = new DataSet(DataStruct2.Setname);
            DataTable tr = new DataTable(DataStruct2.TableReport);
            DataTable t1 = new DataTable(DataStruct2.TableParts);
            DataTable t5 = new DataTable(DataStruct2.TableMaterial);
            DataTable t2 = new DataTable(DataStruct2.TableOrganizer);
            DataTable t3 = new DataTable(DataStruct2.TableSimInfo);
            DataTable t4 = new DataTable(DataStruct2.TableCost);
            DataTable t7 = new DataTable(DataStruct2.TableJob);
            DataTable t6 = new DataTable(DataStruct2.TableMachine);
            DataTable t8 = new DataTable(DataStruct2.TableSheet);
            DataTable t9 = new DataTable(DataStruct2.TableExtSub);
            DataTable t10 = new DataTable(DataStruct2.TableTools);
            DataTable t11 = new DataTable(DataStruct2.TableNest);
            DataTable t12 = new DataTable(DataStruct2.TableSheetReport);
            DataTable t14 = new DataTable(DataStruct2.TableInventory);
            DataTable t20 = new DataTable(DataStruct2.TableInlay);
            DataTable t21 = new DataTable(DataStruct2.TableInlayProduct);
            DataTable t22 = new DataTable(DataStruct2.TableInlayPart);
            DataTable t25 = new DataTable(DataStruct2.TableUnits);
            DataTable t26 = new DataTable(DataStruct2.TableTranslation);
            DataTable t13 = new DataTable(DataStruct2.TableSheetReportSummary);
            DataTable t27 = new DataTable(DataStruct2.TableSheetParts);
            DataTable t28 = new DataTable(DataStruct2.TableAllParts);

            // The Create methods only add columns and formats, not rows. Several of them read the
            // current drawing's unit system, user config and, for the organizer table, the shared
            // project database, so the schema depends on that state when this method is called.
            CreateReportTable(tr, fieldformat);
            CreatePartsTable(t1, fieldformat);
            CreateMaterialTable(t5, fieldformat);
            CreateOrganizerTable(t2, fieldformat);
            CreateSimInfoTable(t3, fieldformat);
            CreateCostTable(t4, fieldformat);
            CreateJobTable(t7, fieldformat);
            CreateMachineTable(t6, fieldformat);
            CreateSheetsTable(t8, fieldformat);
            CreateExtSubsTable(t9, fieldformat);
            CreateToolsTable(t10, fieldformat);
            CreateNestTable(t11, fieldformat);
            CreateSheetReportTable(t12, fieldformat);
            CreateSheetReportSummaryTable(t13, fieldformat);
            CreateSheetInventoryTable(t14, fieldformat);
            CreateInlayTable(t20, fieldformat);
            CreateInlayMaterialsTable(t21, fieldformat);
            CreateInlayPartsTable(t22, fieldformat);
            CreateUnitsTable(t25, fieldformat);
            CreateTranslationTable(t26, fieldformat);
            CreateSheetParts(t27, fieldformat);
            CreateAllParts(t28, fieldformat);

            // All tables must belong to the DataSet before relations are added below, because
            // Relations.Add requires both columns to be in tables of the same DataSet. The order
            // of these calls sets the order of ds.Tables.
            ds.Tables.Add(tr);
            ds.Tables.Add(t5);
            ds.Tables.Add(t6);
            ds.Tables.Add(t7);
            ds.Tables.Add(t4);
            ds.Tables.Add(t9);
            ds.Tables.Add(t10);
            ds.Tables.Add(t1);
            ds.Tables.Add(t3);
            ds.Tables.Add(t2);
            ds.Tables.Add(t8);
            ds.Tables.Add(t11);
            ds.Tables.Add(t12);
            ds.Tables.Add(t13);
            ds.Tables.Add(t14);
            ds.Tables.Add(t20);
            ds.Tables.Add(t21);
            ds.Tables.Add(t22);
            ds.Tables.Add(t25);
            ds.Tables.Add(t26);
            ds.Tables.Add(t27);
            ds.Tables.Add(t28);

            // Add relations
            ds.Relations.Add(DataStruct2.TableReportMaterial, tr.Columns[DataStruct2.IdField], t5.Columns[DataStruct2.IdReportDB]);   
            ds.Relations.Add(DataStruct2.TableReportMachine, tr.Columns[DataStruct2.IdField], t6.Columns[DataStruct2.IdReportDB]);   
            ds.Relations.Add(DataStruct2.TableReportJob, tr.Columns[DataStruct2.IdField], t7.Columns[DataStruct2.IdReportDB]);
            ds.Relations.Add(DataStruct2.TableReportCost, tr.Columns[DataStruct2.IdField], t4.Columns[DataStruct2.IdReportDB]);   
            ds.Relations.Add(DataStruct2.TableReportExtSubs, tr.Columns[DataStruct2.IdField], t9.Columns[DataStruct2.IdReportDB]);
            ds.Relations.Add(DataStruct2.TableReportTools, tr.Columns[DataStruct2.IdField], t10.Columns[DataStruct2.IdReportDB]);   
            ds.Relations.Add(DataStruct2.TableReportParts, tr.Columns[DataStruct2.IdField], t1.Columns[DataStruct2.IdReportDB]);   
            ds.Relations.Add(DataStruct2.TableReportAllParts, tr.Columns[DataStruct2.IdField], t28.Columns[DataStruct2.IdReportDB]);
            ds.Relations.Add(DataStruct2.TableReportSimInfo, tr.Columns[DataStruct2.IdField], t3.Columns[DataStruct2.IdReportDB]);   
            ds.Relations.Add(DataStruct2.TableReportOrganizer, tr.Columns[DataStruct2.IdField], t2.Columns[DataStruct2.IdReportDB]);   
            ds.Relations.Add(DataStruct2.TableReportSheet, tr.Columns[DataStruct2.IdField], t8.Columns[DataStruct2.IdReportDB]);   
            ds.Relations.Add(DataStruct2.TableReportSheetParts, tr.Columns[DataStruct2.IdField], t27.Columns[DataStruct2.IdReportDB]);
            // Parts link to organizer and sim info through the parts' auto-increment IdField and
            // the auto-increment IdPart columns of those tables. All of them start at the
            // DataTable default seed, so the nth row of each table matches. Because these
            // relations have constraints, each organizer or sim info row has to be added after its
            // parts row, and AddParts adds the parts row first in every loop.
            ds.Relations.Add(DataStruct2.TablePartOrg, t1.Columns[DataStruct2.IdField], t2.Columns[DataStruct2.IdPart]);   
            ds.Relations.Add(DataStruct2.TablePartSimInfo, t1.Columns[DataStruct2.IdField], t3.Columns[DataStruct2.IdPart]);   
            ds.Relations.Add(DataStruct2.TableReportNest, tr.Columns[DataStruct2.IdField], t11.Columns[DataStruct2.IdReportDB]);
            ds.Relations.Add(DataStruct2.TableReportSheetReport, tr.Columns[DataStruct2.IdField], t12.Columns[DataStruct2.IdReportDB]);   
            ds.Relations.Add(DataStruct2.TableReportSheetReportSummary, tr.Columns[DataStruct2.IdField], t13.Columns[DataStruct2.IdReportDB]);   
            ds.Relations.Add(DataStruct2.TableReportSheetInventory, tr.Columns[DataStruct2.IdField], t14.Columns[DataStruct2.IdReportDB]);   
            ds.Relations.Add(DataStruct2.TableReportInlays, tr.Columns[DataStruct2.IdField], t20.Columns[DataStruct2.IdReportDB]);   
            ds.Relations.Add(DataStruct2.TableReportInlayProducts, tr.Columns[DataStruct2.IdField], t21.Columns[DataStruct2.IdReportDB]);   
            ds.Relations.Add(DataStruct2.TableReportInlayParts, tr.Columns[DataStruct2.IdField], t22.Columns[DataStruct2.IdReportDB]);   
            // Relations made with false create no constraints, so many rows sharing report id 1 on
            // both sides are allowed.
            ds.Relations.Add(DataStruct2.TablePartMat, t1.Columns[DataStruct2.IdReportDB], t5.Columns[DataStruct2.IdReportDB], false);   
            ds.Relations.Add(DataStruct2.TablePartMachine, t1.Columns[DataStruct2.IdReportDB], t6.Columns[DataStruct2.IdReportDB], false);   
            ds.Relations.Add(DataStruct2.TableSheetMat, t8.Columns[DataStruct2.IdReportDB], t5.Columns[DataStruct2.IdReportDB], false);   
            ds.Relations.Add(DataStruct2.TableSheetMachine, t8.Columns[DataStruct2.IdReportDB], t6.Columns[DataStruct2.IdReportDB], false);   
            ds.Relations.Add(DataStruct2.TableSimInfoMat, t3.Columns[DataStruct2.IdReportDB], t5.Columns[DataStruct2.IdReportDB], false);   
            ds.Relations.Add(DataStruct2.TableSimInfoMachine, t3.Columns[DataStruct2.IdReportDB], t6.Columns[DataStruct2.IdReportDB], false);   
            ds.Relations.Add(DataStruct2.TableOrgMat, t2.Columns[DataStruct2.IdReportDB], t5.Columns[DataStruct2.IdReportDB], false);   
            ds.Relations.Add(DataStruct2.TableOrgMachine, t2.Columns[DataStruct2.IdReportDB], t6.Columns[DataStruct2.IdReportDB], false);   
            // Units and translation each hang under the report row through a constrained relation.
            // The relations marked false from other tables to them let templates reach the single
            // units or translation row from any row, because every row shares report id 1.
            ds.Relations.Add(DataStruct2.TableReportUnits, tr.Columns[DataStruct2.IdField], t25.Columns[DataStruct2.IdReportDB]);   
            ds.Relations.Add(DataStruct2.TablePartUnits, t1.Columns[DataStruct2.IdReportDB], t25.Columns[DataStruct2.IdReportDB], false);   
            ds.Relations.Add(DataStruct2.TableSimInfoUnits, t3.Columns[DataStruct2.IdReportDB], t25.Columns[DataStruct2.IdReportDB], false);   
            ds.Relations.Add(DataStruct2.TableOrgUnits, t2.Columns[DataStruct2.IdReportDB], t25.Columns[DataStruct2.IdReportDB], false);   
            ds.Relations.Add(DataStruct2.TableSheetUnits, t8.Columns[DataStruct2.IdReportDB], t25.Columns[DataStruct2.IdReportDB], false);   
            ds.Relations.Add(DataStruct2.TableInlayProductUnits, t21.Columns[DataStruct2.IdReportDB], t25.Columns[DataStruct2.IdReportDB], false);   
            ds.Relations.Add(DataStruct2.TableInlayPartUnits, t22.Columns[DataStruct2.IdReportDB], t25.Columns[DataStruct2.IdReportDB], false);   
            ds.Relations.Add(DataStruct2.TableInventoryUnits, t14.Columns[DataStruct2.IdReportDB], t25.Columns[DataStruct2.IdReportDB], false);   
            ds.Relations.Add(DataStruct2.TableSheetReportUnits, t12.Columns[DataStruct2.IdReportDB], t25.Columns[DataStruct2.IdReportDB], false);   
            ds.Relations.Add(DataStruct2.TableSheetReportSummaryUnits, t13.Columns[DataStruct2.IdReportDB], t25.Columns[DataStruct2.IdReportDB], false);   
            ds.Relations.Add(DataStruct2.TableReportTranslation, tr.Columns[DataStruct2.IdField], t26.Columns[DataStruct2.IdReportDB]);   
            ds.Relations.Add(DataStruct2.TablePartTranslation, t1.Columns[DataStruct2.IdReportDB], t26.Columns[DataStruct2.IdReportDB], false);   
            ds.Relations.Add(DataStruct2.TableSimInfoTranslation, t3.Columns[DataStruct2.IdReportDB], t26.Columns[DataStruct2.IdReportDB], false);   
            ds.Relations.Add(DataStruct2.TableOrgTranslation, t2.Columns[DataStruct2.IdReportDB], t26.Columns[DataStruct2.IdReportDB], false);   
            ds.Relations.Add(DataStruct2.TableSheetTranslation, t8.Columns[DataStruct2.IdReportDB], t26.Columns[DataStruct2.IdReportDB], false);   
            ds.Relations.Add(DataStruct2.TableInlayProductTranslation, t21.Columns[DataStruct2.IdReportDB], t26.Columns[DataStruct2.IdReportDB], false);   
            ds.Relations.Add(DataStruct2.TableInlayPartTranslation, t22.Columns[DataStruct2.IdReportDB], t26.Columns[DataStruct2.IdReportDB], false);   
            ds.Relations.Add(DataStruct2.TableInventoryTranslation, t14.Columns[DataStruct2.IdReportDB], t26.Columns[DataStruct2.IdReportDB], false);   
            // Sheet parts link to their sheet through OriginalIdField, which AddSheet sets to the
            // sheet's row position.
            ds.Relations.Add(DataStruct2.TableSheets2Sheets, t8.Columns[DataStruct2.OriginalIdField], t27.Columns[DataStruct2.OriginalIdField], false);   
            // Sheet parts reach the units row through the shared report id, in the same way as the
            // other unit relations.
            ds.Relations.Add(DataStruct2.TableSheetPartsUnits, t27.Columns[DataStruct2.IdReportDB], t25.Columns[DataStruct2.IdReportDB], false);

            // The returned DataSet has tables, relations and formats but no rows yet. The caller
            // fills the report row first and the other tables after it.
            return ds;
        }



        /// <summary>
        /// Builds the all-parts table, which gets one row per placed part from AddAllParts. It has
        /// the core columns of the parts table and the partition user columns, but no sheet-copy,
        /// sheet-total or used-total columns.
        /// </summary>
        static void CreateAllParts(DataTable t, Dictionary<string, Dictionary<string, MergeFieldFormat>> fieldformat)
        {
            // All paritition options
            string P_User1 = DataStruct2.PartitionUser1Default;
            // The defaults set above are read again as fallbacks from the user config section. A
            // partition renamed in the config therefore becomes the description of the matching
            // User column.
            string P_User2 = DataStruct2.PartitionUser2Default;
            string P_User3 = DataStruct2.PartitionUser3Default;
            string P_User4 = DataStruct2.PartitionUser4Default;
            string P_User5 = DataStruct2.PartitionUser5Default;
            using (UserConfig uc = new UserConfig(Core.RegSection, true))
            {
                P_User1 = uc.String(DataStruct2.User1, DataStruct2.PartitionUser1Default);
                P_User2 = uc.String(DataStruct2.User2, DataStruct2.PartitionUser2Default);
                P_User3 = uc.String(DataStruct2.User3, DataStruct2.PartitionUser3Default);
                P_User4 = uc.String(DataStruct2.User4, DataStruct2.PartitionUser4Default);
                P_User5 = uc.String(DataStruct2.User5, DataStruct2.PartitionUser5Default);
            }

            // Check to see if we need metric
            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;

            // Get units for all spesial values
            string Distance = UnitConverter.Units[UnitType.Millimeter].Symbol;
            // Symbols come from the UnitConverter table. Only the ones picked below end up in the
            // format entries.
            string Distance2 = UnitConverter.Units[UnitType.Inch].Symbol;
            string Area = UnitConverter.Units[UnitType.SquareMeter].Symbol;
            string areaImperial = UnitConverter.Units[UnitType.SquareInch].Symbol;
            string Area2 = UnitConverter.Units[UnitType.SquareFoot].Symbol;
            string Mass = UnitConverter.Units[UnitType.KiloGram].Symbol;
            string Mass2 = UnitConverter.Units[UnitType.USPound].Symbol;

            // Select metric or imperial
            string UnitDist = metric ? Distance : Distance2;
            string UnitArea = metric ? Area : areaImperial;
            string UnitMass = metric ? Mass : Mass2;

            // Register the fieldformat manually so that it comes out as strings, that has a default unit
            var ff = fieldformat[t.TableName];
            
            // Register fields
            AddCol(t, ff, DataStruct2.IdField, typeof(Int32), "DatabaseID", 0, Core.Ignore).AutoIncrement = true;
            t.PrimaryKey = new DataColumn[] { t.Columns[DataStruct2.IdField] };
            // The short AddCol form uses zero decimals and an empty unit, and Core.Ignore is the
            // description. The default of 1 ties every row to the single report row.
            AddCol(t, ff, DataStruct2.IdReportDB, typeof(Int32), Core.Ignore).DefaultValue = 1;
            // The image column holds System.Drawing.Image objects, which AddAllPart fills with an
            // 800-pixel rendering of the part.
            AddCol(t, ff, DataStruct2.HeadImage, typeof(Image), "Image", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.Name, typeof(String), "FileName", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.PartNameNum, typeof(Int32), "GeometryQuantity", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.PartCopies, typeof(Int32), "OrderedQty", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.PartCustomer, typeof(String), "Customer", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.User1, typeof(String), P_User1, 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.User2, typeof(String), P_User2, 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.User3, typeof(String), P_User3, 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.User4, typeof(String), P_User4, 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.User5, typeof(String), P_User5, 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.ColDate, typeof(DateTime), "ImportDate", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.PartDBIndex, typeof(Int32), "DatabaseIndex", 0, Core.Ignore);
            // The format keeps three decimals and the selected distance symbol. The stored value
            // is the converted double, so the symbol and the conversion must follow the same unit
            // system.
            AddCol(t, ff, DataStruct2.PartUnitWidth, typeof(double), "UnitWidth", 3, UnitDist);
            AddCol(t, ff, DataStruct2.PartUnitHeight, typeof(double), "UnitHeight", 3, UnitDist);
            AddCol(t, ff, DataStruct2.PartUnitArea, typeof(double), "UnitArea", 3, UnitArea);
            AddCol(t, ff, DataStruct2.PartUnitLength, typeof(double), "UnitLength", 3, UnitDist);
            AddCol(t, ff, DataStruct2.PartUnitWeight, typeof(double), "UnitWeight", 3, UnitMass);
            AddCol(t, ff, DataStruct2.ProdCutArea, typeof(double), "CutArea", 3, UnitArea);
            AddCol(t, ff, DataStruct2.ProdCutLength, typeof(double), "CutLength", 3, UnitDist);
            AddCol(t, ff, DataStruct2.ProdCutWeight, typeof(double), "CutWeight", 3, UnitMass);
            AddCol(t, ff, DataStruct2.PartTotLength, typeof(double), "TotLength", 3, UnitDist);
            AddCol(t, ff, DataStruct2.PartTotArea, typeof(double), "TotArea", 3, UnitArea);
            AddCol(t, ff, DataStruct2.PartTotWeight, typeof(double), "TotWeight", 3, UnitMass);
            // Node count is an int column that AddAllPart fills with the number of polygons in the
            // part's region.
            AddCol(t, ff, DataStruct2.PartNodeCount, typeof(int), "NodeCount", 0, Core.Ignore);            
        }
        /// <summary>
        /// Builds the sheet-parts table, with one row per part on a sheet, filled by AddSheetPart.
        /// It has no IdField of its own. OriginalIdField carries the index of the sheet the row
        /// belongs to, and that is what the sheet relation matches on.
        /// </summary>
        static void CreateSheetParts(DataTable t, Dictionary<string, Dictionary<string, MergeFieldFormat>> fieldformat)
        {
            // Check to see if we need metric
            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;

            // Get units for all spesial values
            string Distance = UnitConverter.Units[UnitType.Millimeter].Symbol;
            string Distance2 = UnitConverter.Units[UnitType.Inch].Symbol;
            string Area = UnitConverter.Units[UnitType.SquareMeter].Symbol;
            string areaImperial = UnitConverter.Units[UnitType.SquareInch].Symbol;
            string Area2 = UnitConverter.Units[UnitType.SquareFoot].Symbol;
            string Mass = UnitConverter.Units[UnitType.KiloGram].Symbol;
            string Mass2 = UnitConverter.Units[UnitType.USPound].Symbol;

            // Select metric or imperial
            string UnitDist = metric ? Distance : Distance2;
            string UnitArea = metric ? Area : areaImperial;
            string UnitMass = metric ? Mass : Mass2;

            // Register the fieldformat manually so that it comes out as strings, that has a default unit
            var ff = fieldformat[t.TableName];

            // Register fields
            AddCol(t, ff, DataStruct2.IdReportDB, typeof(Int32), Core.Ignore).DefaultValue = 1;
            // Described as SheetID in templates. AddSheetPart writes the one-based sheet position
            // that AddSheet computes.
            AddCol(t, ff, DataStruct2.OriginalIdField, typeof(Int32), "SheetID", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.HeadImage, typeof(Image), "Image", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.Name, typeof(String), "FileName", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.PartNameNum, typeof(Int32), "GeometryQuantity", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.PartCopies, typeof(Int32), "OrderedQty", 0, Core.Ignore);
            // Holds the number of copies of the part on this sheet, as opposed to the ordered
            // quantity in the column above.
            AddCol(t, ff, DataStruct2.ColPartSheetCopies, typeof(Int32), "SheetCopies", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.PartCustomer, typeof(String), "Customer", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.ColDate, typeof(DateTime), "ImportDate", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.PartDBIndex, typeof(Int32), "DatabaseIndex", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.PartUnitWidth, typeof(double), "UnitWidth", 3, UnitDist);
            AddCol(t, ff, DataStruct2.PartUnitHeight, typeof(double), "UnitHeight", 3, UnitDist);
            AddCol(t, ff, DataStruct2.PartUnitArea, typeof(double), "UnitArea", 3, UnitArea);
            AddCol(t, ff, DataStruct2.PartUnitLength, typeof(double), "UnitLength", 3, UnitDist);
            AddCol(t, ff, DataStruct2.PartUnitWeight, typeof(double), "UnitWeight", 3, UnitMass);
            AddCol(t, ff, DataStruct2.PartTotLength, typeof(double), "TotLength", 3, UnitDist);
            AddCol(t, ff, DataStruct2.PartTotArea, typeof(double), "TotArea", 3, UnitArea);
            AddCol(t, ff, DataStruct2.PartTotWeight, typeof(double), "TotWeight", 3, UnitMass);
            AddCol(t, ff, DataStruct2.PartNodeCount, typeof(int), "NodeCount", 0, Core.Ignore);
            // The sheet totals are the per-part values multiplied by the sheet copy count when
            // AddSheetPart fills them.
            AddCol(t, ff, DataStruct2.SheetPartTotArea, typeof(double), "SheetTotArea", 3, UnitArea);
            AddCol(t, ff, DataStruct2.SheetPartTotLength, typeof(double), "SheetTotLength", 3, UnitDist);
            AddCol(t, ff, DataStruct2.SheetPartTotWeight, typeof(double), "SheetTotWeight", 3, UnitMass);
        }


        /// <summary>
        /// Builds one string column for each translation key, named by the key itself, so templates
        /// can merge translated text. RegisterTranslation later fills a single row using the same
        /// keys.
        /// </summary>
        static void CreateTranslationTable(DataTable t, Dictionary<string, Dictionary<string, MergeFieldFormat>> fieldformat)
        {
            var ff = fieldformat[t.TableName];
            AddCol(t, ff, DataStruct2.IdReportDB, typeof(Int32), Core.Ignore).DefaultValue = 1;
            // A key that repeats, or that equals the IdReportDB column name, would make
            // Columns.Add throw DuplicateNameException, which stops the dataset from being built.
            foreach (string key in Translator.GetKeys())
            {
                AddCol(t, ff, key, typeof(String), Core.Ignore);
            }
        }
        /// <summary>
        /// Builds a single row of unit symbols stored as strings, which RegisterUnits fills.
        /// Existing field-name constants are reused as column keys; for example, the CostLength
        /// column holds the speed unit.
        /// </summary>
        static void CreateUnitsTable(DataTable t, Dictionary<string, Dictionary<string, MergeFieldFormat>> fieldformat)
        {
            var ff = fieldformat[t.TableName];        

            // Register fields
            AddCol(t, ff, DataStruct2.IdReportDB, typeof(Int32), Core.Ignore).DefaultValue = 1;
            // These are string columns, so AddCol registers a plain string format with the given
            // description and no decimals or unit.
            AddCol(t, ff, DataStruct2.PartUnitLength, typeof(string), "Unit");
            AddCol(t, ff, DataStruct2.PartUnitArea, typeof(string), "UnitRect");
            AddCol(t, ff, DataStruct2.PartUnitWeight, typeof(string), "UnitMass");
            AddCol(t, ff, DataStruct2.CostLength, typeof(string), "Velocity");
            AddCol(t, ff, DataStruct2.QualityDensity, typeof(string), "Density");
            AddCol(t, ff, DataStruct2.MatCuttingPressure, typeof(string), "Pressure");
            AddCol(t, ff, DataStruct2.MatFlowLbs, typeof(string), "RateImperial");
        }
        /// <summary>
        /// Inlay parts carry distance and area values only, so no mass symbol is picked here.
        /// </summary>
        static void CreateInlayPartsTable(DataTable t, Dictionary<string, Dictionary<string, MergeFieldFormat>> fieldformat)
        {
            // Check to see if we need metric
            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;

            // Get units for all spesial values
            string Distance = UnitConverter.Units[UnitType.Millimeter].Symbol;
            string Distance2 = UnitConverter.Units[UnitType.Inch].Symbol;
            string Area = UnitConverter.Units[UnitType.SquareMeter].Symbol;
            string areaImperial = UnitConverter.Units[UnitType.SquareInch].Symbol;
            string Area2 = UnitConverter.Units[UnitType.SquareFoot].Symbol;
            string Mass = UnitConverter.Units[UnitType.KiloGram].Symbol;
            string Mass2 = UnitConverter.Units[UnitType.USPound].Symbol;

            // Select metric or imperial
            string UnitDist = metric ? Distance : Distance2;
            string UnitArea = metric ? Area : areaImperial;

            var ff = fieldformat[t.TableName];
            
            AddCol(t, ff, DataStruct2.IdReportDB, typeof(Int32), Core.Ignore).DefaultValue = 1;
            AddCol(t, ff, DataStruct2.HeadImage, typeof(Image), "Image", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.Name, typeof(String), "FileName", 0, Core.Ignore);
            // The material column reuses the material table's name constant as its column name.
            AddCol(t, ff, DataStruct2.TableMaterial, typeof(String), "Material", 0, Core.Ignore);
            // The copy count column is described with the ColPartSheetCopies constant rather than
            // a literal text.
            AddCol(t, ff, DataStruct2.PartCopies, typeof(Int32), DataStruct2.ColPartSheetCopies, 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.PartUnitWidth, typeof(double), "UnitWidth", 3, UnitDist);
            AddCol(t, ff, DataStruct2.PartUnitHeight, typeof(double), "UnitHeight", 3, UnitDist);
            AddCol(t, ff, DataStruct2.PartUnitLength, typeof(double), "UnitLength", 3, UnitDist);
            AddCol(t, ff, DataStruct2.PartUnitArea, typeof(double), DataStruct2.PartUnitArea, 3, UnitArea);
            AddCol(t, ff, DataStruct2.InlayTotArea, typeof(double), "TotArea", 3, UnitArea);

        }
        /// <summary>
        /// Builds the inlay materials table: a material identifier, a name, and a unit length and
        /// area.
        /// </summary>
        static void CreateInlayMaterialsTable(DataTable t, Dictionary<string, Dictionary<string, MergeFieldFormat>> fieldformat)
        {
            // Check to see if we need metric
            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;

            // Get units for all spesial values
            string Distance = UnitConverter.Units[UnitType.Millimeter].Symbol;
            string Distance2 = UnitConverter.Units[UnitType.Inch].Symbol;
            string Area = UnitConverter.Units[UnitType.SquareMeter].Symbol;
            string areaImperial = UnitConverter.Units[UnitType.SquareInch].Symbol;
            string Area2 = UnitConverter.Units[UnitType.SquareFoot].Symbol;
            string Mass = UnitConverter.Units[UnitType.KiloGram].Symbol;
            string Mass2 = UnitConverter.Units[UnitType.USPound].Symbol;

            // Select metric or imperial
            string UnitDist = metric ? Distance : Distance2;
            string UnitArea = metric ? Area : areaImperial;

            var ff = fieldformat[t.TableName];
            
            AddCol(t, ff, DataStruct2.IdReportDB, typeof(Int32), Core.Ignore).DefaultValue = 1;
            AddCol(t, ff, DataStruct2.InlayMat, typeof(String), DataStruct2.InlayMat, 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.Name, typeof(String), "Material", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.PartUnitLength, typeof(double), "UnitLength", 3, UnitDist);
            AddCol(t, ff, DataStruct2.PartUnitArea, typeof(double), "UnitArea", 3, UnitArea);
        }
        /// <summary>
        /// Builds the inlay table: count columns for punching, bridges and safety, and unit sizes
        /// in distance and area.
        /// </summary>
        static void CreateInlayTable(DataTable t, Dictionary<string, Dictionary<string, MergeFieldFormat>> fieldformat)
        {
            // Check to see if we need metric
            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;

            // Get units for all spesial values
            string Distance = UnitConverter.Units[UnitType.Millimeter].Symbol;
            string Distance2 = UnitConverter.Units[UnitType.Inch].Symbol;
            string Area = UnitConverter.Units[UnitType.SquareMeter].Symbol;
            string areaImperial = UnitConverter.Units[UnitType.SquareInch].Symbol;
            string Area2 = UnitConverter.Units[UnitType.SquareFoot].Symbol;
            string Mass = UnitConverter.Units[UnitType.KiloGram].Symbol;
            string Mass2 = UnitConverter.Units[UnitType.USPound].Symbol;

            // Select metric or imperial
            string UnitDist = metric ? Distance : Distance2;
            string UnitArea = metric ? Area : areaImperial;

            var ff = fieldformat[t.TableName];
            
            AddCol(t, ff, DataStruct2.IdReportDB, typeof(Int32), Core.Ignore).DefaultValue = 1;
            AddCol(t, ff, DataStruct2.HeadImage, typeof(Image), "Image", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.ProdPunch, typeof(Int32), "PunchingQty", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.ProdBridge, typeof(Int32), "BridgeQty", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.ProdSafe, typeof(Int32), "SafetyQty", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.PartUnitWidth, typeof(double), "UnitWidth", 3, UnitDist);
            AddCol(t, ff, DataStruct2.PartUnitHeight, typeof(double), "UnitHeight", 3, UnitDist);
            AddCol(t, ff, DataStruct2.PartUnitLength, typeof(double), "UnitLength", 3, UnitDist);
            AddCol(t, ff, DataStruct2.PartUnitArea, typeof(double), "UnitArea", 3, UnitArea);
        }
        /// <summary>
        /// Builds the sheet inventory totals: areas, weights and costs. The cost columns have two
        /// decimals and no unit, and are not marked as currency, so they render as plain doubles
        /// rather than currency.
        /// </summary>
        static void CreateSheetInventoryTable(DataTable t, Dictionary<string, Dictionary<string, MergeFieldFormat>> fieldformat)
        {
            // Check to see if we need metric
            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;

            // Get units for all spesial values
            string Distance = UnitConverter.Units[UnitType.Millimeter].Symbol;
            string Distance2 = UnitConverter.Units[UnitType.Inch].Symbol;
            string Area = UnitConverter.Units[UnitType.SquareMeter].Symbol;
            string areaImperial = UnitConverter.Units[UnitType.SquareInch].Symbol;
            string Area2 = UnitConverter.Units[UnitType.SquareFoot].Symbol;
            string Mass = UnitConverter.Units[UnitType.KiloGram].Symbol;
            string Mass2 = UnitConverter.Units[UnitType.USPound].Symbol;

            // Select metric or imperial
            string UnitDist = metric ? Distance : Distance2;
            string UnitArea = metric ? Area : areaImperial;
            string UnitMass = metric ? Mass : Mass2;

            var ff = fieldformat[t.TableName];
            
            AddCol(t, ff, DataStruct2.IdReportDB, typeof(Int32), Core.Ignore).DefaultValue = 1;
            AddCol(t, ff, DataStruct2.SheetInvWidth, typeof(Double), "Width", 3, UnitDist);
            AddCol(t, ff, DataStruct2.SheetInvHeight, typeof(Double), "Height", 3, UnitDist);
            AddCol(t, ff, DataStruct2.SheetInvTotLength, typeof(Double), "TotLength", 3, UnitDist);
            AddCol(t, ff, DataStruct2.SheetInvTotArea, typeof(Double), "TotArea", 3, UnitArea);
            AddCol(t, ff, DataStruct2.SheetInvTotUsedArea, typeof(Double), "TotUsedArea", 3, UnitArea);
            AddCol(t, ff, DataStruct2.SheetInvTotUnusedArea, typeof(Double), "TotUnusedArea", 3, UnitArea);
            AddCol(t, ff, DataStruct2.SheetInvTotScrapArea, typeof(Double), "TotScrapArea", 3, UnitArea);
            AddCol(t, ff, DataStruct2.SheetInvTotWeight, typeof(Double), "TotWeight", 3, UnitMass);
            AddCol(t, ff, DataStruct2.SheetInvTotUsedWeight, typeof(Double), "TotUsedWeight", 3, UnitMass);
            AddCol(t, ff, DataStruct2.SheetInvTotUnusedWeight, typeof(Double), "TotUnusedWeight", 3, UnitMass);
            AddCol(t, ff, DataStruct2.SheetInvTotScrapWeight, typeof(Double), "TotScrapWeight", 3, UnitMass);
            AddCol(t, ff, DataStruct2.SheetInvTotCost, typeof(Double), "TotCost", 2, Core.Ignore);
            AddCol(t, ff, DataStruct2.SheetInvTotUsedCost, typeof(Double), "TotUsedCost", 2, Core.Ignore);
            AddCol(t, ff, DataStruct2.SheetInvTotUnusedCost, typeof(Double), "TotUnusedCost", 2, Core.Ignore);
            AddCol(t, ff, DataStruct2.SheetInvTotScrapCost, typeof(Double), "TotScrapCost", 2, Core.Ignore);
        }
        /// <summary>
        /// Builds the per-sheet report table. Only area and mass symbols are selected, because it
        /// holds no distance values.
        /// </summary>
        static void CreateSheetReportTable(DataTable t, Dictionary<string, Dictionary<string, MergeFieldFormat>> fieldformat)
        {
            // Check to see if we need metric
            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;

            // Get units for all spesial values
            string Distance = UnitConverter.Units[UnitType.Millimeter].Symbol;
            string Distance2 = UnitConverter.Units[UnitType.Inch].Symbol;
            string Area = UnitConverter.Units[UnitType.SquareMeter].Symbol;
            string areaImperial = UnitConverter.Units[UnitType.SquareInch].Symbol;
            string Area2 = UnitConverter.Units[UnitType.SquareFoot].Symbol;
            string Mass = UnitConverter.Units[UnitType.KiloGram].Symbol;
            string Mass2 = UnitConverter.Units[UnitType.USPound].Symbol;

            // Select metric or imperial
            string UnitArea = metric ? Area : areaImperial;
            string UnitMass = metric ? Mass : Mass2;

            var ff = fieldformat[t.TableName];
            
            AddCol(t, ff, DataStruct2.IdReportDB, typeof(Int32), Core.Ignore).DefaultValue = 1;
            AddCol(t, ff, DataStruct2.PartCopies, typeof(Int32), "PunchingQty", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.ProdLoads, typeof(Int32), "Loads", 0, Core.Ignore);
            // The unit symbol, not the description, decides which unit shows next to the value, so
            // this column renders with the area symbol.
            AddCol(t, ff, DataStruct2.PartUnitArea, typeof(Double), "UnitLength", 3, UnitArea);
            AddCol(t, ff, DataStruct2.PartUnitWeight, typeof(Double), "UnitWeight", 3, UnitMass);
            AddCol(t, ff, DataStruct2.Cost, typeof(Double), "TotalUsage", 2, Core.Ignore);
            AddCol(t, ff, DataStruct2.TotSheetArea, typeof(Double), "TotLength", 3, UnitArea);
            AddCol(t, ff, DataStruct2.TotSheetWeight, typeof(Double), "TotWeight", 3, UnitMass);
            AddCol(t, ff, DataStruct2.TotSheetCost, typeof(Double), "Usage", 2, Core.Ignore);            
        }
        /// <summary>
        /// Builds the sheet summary table, which has the same value columns as the sheet report
        /// table plus a sheet name.
        /// </summary>
        static void CreateSheetReportSummaryTable(DataTable t, Dictionary<string, Dictionary<string, MergeFieldFormat>> fieldformat)
        {
            // Check to see if we need metric
            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;

            // Get units for all spesial values
            string Distance = UnitConverter.Units[UnitType.Millimeter].Symbol;
            string Distance2 = UnitConverter.Units[UnitType.Inch].Symbol;
            string Area = UnitConverter.Units[UnitType.SquareMeter].Symbol;
            string areaImperial = UnitConverter.Units[UnitType.SquareInch].Symbol;
            string Area2 = UnitConverter.Units[UnitType.SquareFoot].Symbol;
            string Mass = UnitConverter.Units[UnitType.KiloGram].Symbol;
            string Mass2 = UnitConverter.Units[UnitType.USPound].Symbol;

            // Select metric or imperial
            string UnitArea = metric ? Area : areaImperial;
            string UnitMass = metric ? Mass : Mass2;

            var ff = fieldformat[t.TableName];
            
            AddCol(t, ff, DataStruct2.IdReportDB, typeof(Int32), Core.Ignore).DefaultValue = 1;
            AddCol(t, ff, DataStruct2.Name, typeof(String), "SheetName", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.PartCopies, typeof(Int32), "PunchingQty", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.ProdLoads, typeof(Int32), "LargeLoads", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.PartUnitArea, typeof(Double), "AvgLength", 3, UnitArea);
            AddCol(t, ff, DataStruct2.PartUnitWeight, typeof(Double), "AvgWeight", 3, UnitMass);
            AddCol(t, ff, DataStruct2.Cost, typeof(Double), "TotalUsage", 2, Core.Ignore);
            AddCol(t, ff, DataStruct2.TotSheetArea, typeof(Double), "TotLength", 3, UnitArea);
            AddCol(t, ff, DataStruct2.TotSheetWeight, typeof(Double), "TotWeight", 3, UnitMass);
            AddCol(t, ff, DataStruct2.TotSheetCost, typeof(Double), "Usage", 2, Core.Ignore);            
        }
        /// <summary>
        /// Builds the nest summary table. The parts and sheet table name constants are reused as
        /// column names for counts.
        /// </summary>
        static void CreateNestTable(DataTable t, Dictionary<string, Dictionary<string, MergeFieldFormat>> fieldformat)
        {
            // Check to see if we need metric
            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;

            // Get units for all spesial values
            string Area = UnitConverter.Units[UnitType.SquareMeter].Symbol;
            string areaImperial = UnitConverter.Units[UnitType.SquareInch].Symbol;
            string Area2 = UnitConverter.Units[UnitType.SquareFoot].Symbol;

            // Select metric or imperial
            string UnitArea = metric ? Area : areaImperial;

            var ff = fieldformat[t.TableName];
            
            AddCol(t, ff, DataStruct2.IdReportDB, typeof(Int32), Core.Ignore).DefaultValue = 1;
            AddCol(t, ff, DataStruct2.TableParts, typeof(Int32), "PartsOnSheet", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.TableSheet, typeof(Int32), "NestsOnSheet", 0, Core.Ignore);
            // Percentages have two decimals and no unit symbol.
            AddCol(t, ff, DataStruct2.YieldPercentage, typeof(Double), "OptUse", 2, Core.Ignore);
            AddCol(t, ff, DataStruct2.PartForceYieldPercentage, typeof(Double), "PartTotArea", 2, Core.Ignore);
            AddCol(t, ff, DataStruct2.ScrapTotArea, typeof(Double), "PartPerNestArea", 3, UnitArea);
            AddCol(t, ff, DataStruct2.NestArea, typeof(Double), "NestArea", 3, UnitArea);
            AddCol(t, ff, DataStruct2.UsageScrap, typeof(Double), "OptScrap", 2, Core.Ignore);            
        }
        /// <summary>
        /// Builds the tools table, with one string column per row naming a tool set, as AddTools
        /// fills it.
        /// </summary>
        static void CreateToolsTable(DataTable t, Dictionary<string, Dictionary<string, MergeFieldFormat>> fieldformat)
        {
            var ff = fieldformat[t.TableName];
                        
            AddCol(t, ff, DataStruct2.IdReportDB, typeof(Int32), Core.Ignore).DefaultValue = 1;
            AddCol(t, ff, DataStruct2.ToolSet, typeof(String), "UsedToolSets", 0, Core.Ignore);
        }
        /// <summary>
        /// Builds the subroutines table, listing names of subroutine operations found on the parts,
        /// as AddExtSubs fills it.
        /// </summary>
        static void CreateExtSubsTable(DataTable t, Dictionary<string, Dictionary<string, MergeFieldFormat>> fieldformat)
        {
            var ff = fieldformat[t.TableName];
            
            AddCol(t, ff, DataStruct2.IdReportDB, typeof(Int32), Core.Ignore).DefaultValue = 1;
            AddCol(t, ff, DataStruct2.Name, typeof(String), "SubName", 0, Core.Ignore);
        }
        /// <summary>
        /// Builds the sheets table, which AddSheet fills with one row per sheet: sizes, weights,
        /// costs, utilisation, scrap and inventory values.
        /// </summary>
        static void CreateSheetsTable(DataTable t, Dictionary<string, Dictionary<string, MergeFieldFormat>> fieldformat)
        {
            // Check to see if we need metric
            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;

            // Get units for all spesial values
            string Distance = UnitConverter.Units[UnitType.Millimeter].Symbol;
            string Distance2 = UnitConverter.Units[UnitType.Inch].Symbol;
            string Area = UnitConverter.Units[UnitType.SquareMeter].Symbol;
            string areaImperial = UnitConverter.Units[UnitType.SquareInch].Symbol;
            string Area2 = UnitConverter.Units[UnitType.SquareFoot].Symbol;
            string Mass = UnitConverter.Units[UnitType.KiloGram].Symbol;
            string Mass2 = UnitConverter.Units[UnitType.USPound].Symbol;
            
            // Select metric or imperial
            string UnitDist = metric ? Distance : Distance2;
            string UnitArea = metric ? Area : areaImperial;
            string UnitMass = metric ? Mass : Mass2;

            var ff = fieldformat[t.TableName];
            
            AddCol(t, ff, DataStruct2.IdReportDB, typeof(Int32), Core.Ignore).DefaultValue = 1;
            AddCol(t, ff, DataStruct2.HeadImage, typeof(Image), "Image", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.Name, typeof(String), "FileName", 0, Core.Ignore);
            // Described with the IdField constant. AddSheet writes the sheet's one-based row
            // position here, and sheet parts use it as their link.
            AddCol(t, ff, DataStruct2.OriginalIdField, typeof(Int32), DataStruct2.IdField, 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.PartCopies, typeof(Int32), "SheetQuantity", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.SheetCollarWidth, typeof(Double), "CollarWidth", 3, UnitDist);
            AddCol(t, ff, DataStruct2.PartUnitWidth, typeof(Double), "Width", 3, UnitDist);
            AddCol(t, ff, DataStruct2.PartUnitHeight, typeof(Double), "Height", 3, UnitDist);
            AddCol(t, ff, DataStruct2.SheetFullWidth, typeof(Double), "FullWidth", 3, UnitDist);
            AddCol(t, ff, DataStruct2.SheetFullHeight, typeof(Double), "FullHeight", 3, UnitDist);
            AddCol(t, ff, DataStruct2.PartUnitArea, typeof(Double), "UnitArea", 3, UnitArea);
            AddCol(t, ff, DataStruct2.PartUnitWeight, typeof(Double), "UnitWeight", 3, UnitMass);
            // Passing true for currency registers a two-decimal currency format, and the
            // description is dropped in AddCol.
            AddCol(t, ff, DataStruct2.Cost, typeof(Double), "UnitCost", 2, Core.Ignore, true);
            AddCol(t, ff, DataStruct2.CostPerMeter, typeof(Double), "UnitCostPerMeter", 2, Core.Ignore, true);
            AddCol(t, ff, DataStruct2.CostPerFoot, typeof(Double), "UnitCostPerFeet", 2, Core.Ignore, true);
            AddCol(t, ff, DataStruct2.TotSheetArea, typeof(Double), "TotArea", 3, UnitArea);
            AddCol(t, ff, DataStruct2.TotSheetWeight, typeof(Double), "TotWeight", 3, UnitMass);
            AddCol(t, ff, DataStruct2.TotSheetCost, typeof(Double), "TotCost", 2, Core.Ignore, true);
            AddCol(t, ff, DataStruct2.ScrapArea, typeof(Double), "ScrapArea", 3, UnitArea);
            AddCol(t, ff, DataStruct2.ScrapWeight, typeof(Double), "ScrapWeight", 3, UnitMass);
            AddCol(t, ff, DataStruct2.FilterComment, typeof(String), "Comment1", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.Storage, typeof(String), "Storage", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.Reference, typeof(String), "Reference", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.YieldPercentage, typeof(Double), "SheetYield", 2, Core.Ignore);
            AddCol(t, ff, DataStruct2.PartForceYieldPercentage, typeof(Double), "SheetYieldPriority", 2, Core.Ignore);
            AddCol(t, ff, DataStruct2.TableParts, typeof(Int32), "PartCount", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.ScrapTotArea, typeof(Double), "ScrapTotArea", 3, UnitArea);
            AddCol(t, ff, DataStruct2.UsageScrap, typeof(Double), "OptScrap", 2, Core.Ignore);
            AddCol(t, ff, DataStruct2.MaterialName, typeof(String), "MaterialName", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.Quality, typeof(String), "QualityName", 0, Core.Ignore);
            // The thickness column is described with the QualityThickness constant and formatted
            // with the distance unit.
            AddCol(t, ff, DataStruct2.Thickness, typeof(Double), DataStruct2.QualityThickness, 3, UnitDist);
            // The inventory columns are only filled when AddSheet is called with calcinventory
            // set. Otherwise they stay DBNull.
            AddCol(t, ff, DataStruct2.SheetInvTotArea, typeof(Double), "SheetInvTotArea", 3, UnitArea);
            AddCol(t, ff, DataStruct2.SheetInvTotUsedArea, typeof(Double), "SheetInvTotUsedArea", 3, UnitArea);
            AddCol(t, ff, DataStruct2.SheetInvTotUnusedArea, typeof(Double), "SheetInvTotUnusedArea", 3, UnitArea);
            AddCol(t, ff, DataStruct2.SheetInvTotWeight, typeof(Double), "SheetInvTotWeight", 3, UnitMass);
            AddCol(t, ff, DataStruct2.SheetInvTotUsedWeight, typeof(Double), "SheetInvTotUsedWeight", 3, UnitMass);
            AddCol(t, ff, DataStruct2.SheetInvTotUnusedWeight, typeof(Double), "SheetInvTotUnusedWeight", 3, UnitMass);
        }
        /// <summary>
        /// Builds the machine table. Pressure is in bar for metric and psi otherwise, and abrasive
        /// flow is grams or pounds per minute, joined with Core.Sep.
        /// </summary>
        static void CreateMachineTable(DataTable t, Dictionary<string, Dictionary<string, MergeFieldFormat>> fieldformat)
        {
            // Check to see if we need metric
            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;

            // Get units for all spesial values
            string Distance = UnitConverter.Units[UnitType.Millimeter].Symbol;
            string Distance2 = UnitConverter.Units[UnitType.Inch].Symbol;
            string Area = UnitConverter.Units[UnitType.SquareMeter].Symbol;
            string areaImperial = UnitConverter.Units[UnitType.SquareInch].Symbol;
            string Area2 = UnitConverter.Units[UnitType.SquareFoot].Symbol;
            string Mass = UnitConverter.Units[UnitType.KiloGram].Symbol;
            string Mass2 = UnitConverter.Units[UnitType.USPound].Symbol;
            string PressureSI = UnitConverter.Units[UnitType.PoundsPerSquareInch].Symbol;
            string BarSI = UnitConverter.Units[UnitType.Bar].Symbol;

            // Select metric or imperial
            string UnitDist = metric ? Distance : Distance2;
            string UnitPressure = metric ? BarSI : PressureSI;
            // The flow symbol is the mass symbol, the separator and the minute symbol, so it reads
            // as a rate in both unit systems.
            string UnitMassFlow = metric ? UnitConverter.Units[UnitType.Gram].Symbol + Core.Sep + UnitConverter.Units[UnitType.Minute].Symbol : UnitConverter.Units[UnitType.USPound].Symbol + Core.Sep + UnitConverter.Units[UnitType.Minute].Symbol;

            var ff = fieldformat[t.TableName];
            
            AddCol(t, ff, DataStruct2.IdReportDB, typeof(Int32), Core.Ignore).DefaultValue = 1;
            AddCol(t, ff, DataStruct2.Name, typeof(String), "MachineName", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.MachinePostProcessor, typeof(String), DataStruct2.MachinePostProcessor, 0, Core.Ignore);
            // The pressure column is also described with its own name constant. RegisterMachine
            // fills it from the material or the machine.
            AddCol(t, ff, DataStruct2.MatCuttingPressure, typeof(Double), DataStruct2.MatCuttingPressure, 2, UnitPressure);
            AddCol(t, ff, DataStruct2.MatCuttingAbrasive, typeof(Double), "AbrasiveFlow", 2, UnitMassFlow);
            AddCol(t, ff, DataStruct2.MachineMixingTube, typeof(String), "MixingTubeDiam", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.MachineOrifice, typeof(String), DataStruct2.MachineOrifice, 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.MachineAbrasive, typeof(String), "AbrasiveType", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.ToolDiameter, typeof(Double), "ToolDiameter", 3, UnitDist);
        }
        /// <summary>
        /// Builds the job table: images, NC file details, time spans, areas, weights, lengths and
        /// feeds for one cut order, which AddJob fills.
        /// </summary>
        static void CreateJobTable(DataTable t, Dictionary<string, Dictionary<string, MergeFieldFormat>> fieldformat)
        {
            var ff = fieldformat[t.TableName];
            
            // Check to see if we need metric
            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;

            // Get units for all spesial values
            string Distance = UnitConverter.Units[UnitType.Millimeter].Symbol;
            string Distance2 = UnitConverter.Units[UnitType.Inch].Symbol;
            string Area = UnitConverter.Units[UnitType.SquareMeter].Symbol;
            string areaImperial = UnitConverter.Units[UnitType.SquareInch].Symbol;
            string Area2 = UnitConverter.Units[UnitType.SquareFoot].Symbol;
            string Mass = UnitConverter.Units[UnitType.KiloGram].Symbol;
            string Mass2 = UnitConverter.Units[UnitType.USPound].Symbol;
            string minUnit = UnitConverter.Units[UnitType.Minute].Symbol;

            // Select metric or imperial
            string UnitDist = metric ? Distance : Distance2;
            string UnitArea = metric ? Area : areaImperial;
            string UnitMass = metric ? Mass : Mass2;
            // The speed symbol is distance per minute, so feeds read as millimetres per minute or
            // inches per minute.
            string UnitSpeed = metric ? Distance+Core.Sep+minUnit : Distance2 + Core.Sep+minUnit;
            
            AddCol(t, ff, DataStruct2.IdReportDB, typeof(Int32), Core.Ignore).DefaultValue = 1;
            AddCol(t, ff, DataStruct2.HeadImage, typeof(Image), DataStruct2.HeadImage, 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.JobSVGImage, typeof(String), DataStruct2.JobSVGImage, 0, Core.Ignore);
            // Width and height use two decimals here, while most other lengths in this table use
            // three.
            AddCol(t, ff, DataStruct2.PartUnitWidth, typeof(Double), "Width", 2, UnitDist);
            AddCol(t, ff, DataStruct2.PartUnitHeight, typeof(Double), "Height", 2, UnitDist);
            AddCol(t, ff, DataStruct2.AllPartsWidth, typeof(Double), "AllPartsWidth", 2, UnitDist);
            AddCol(t, ff, DataStruct2.AllPartsHeight, typeof(Double), "AllPartsHeight", 2, UnitDist);
            AddCol(t, ff, DataStruct2.NCFile, typeof(String), "NCFile", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.NCFileName, typeof(String), "FileName", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.NCFileCreationDate, typeof(DateTime), "FileCreationDate", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.ToolDiameter, typeof(Double), "MinCuttingWidth", 3, UnitDist);
            // TimeSpan columns get a time format. AddJob stores whole seconds in them.
            AddCol(t, ff, DataStruct2.JobRapidTime, typeof(TimeSpan), "RapidTime", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.JobPiercingTime, typeof(TimeSpan), "PiercingTime", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.JobMarkingTime, typeof(TimeSpan), "MarkingTime", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.JobCuttingTime, typeof(TimeSpan), "CuttingTime", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.JobDrillTime, typeof(TimeSpan), "DrillTime", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.JobHandlingTime, typeof(TimeSpan), "HandlingTime", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.JobOther1Time, typeof(TimeSpan), "Other1Time", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.JobOther2Time, typeof(TimeSpan), "Other2Time", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.JobOther3Time, typeof(TimeSpan), "Other3Time", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.JobSensorTime, typeof(TimeSpan), "SensorTime", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.JobTotalTime, typeof(TimeSpan), "TotalTime", 0, Core.Ignore);
            // Hours keep three decimals and minutes two, and both are stored without a unit
            // symbol.
            AddCol(t, ff, DataStruct2.JobTotalHours, typeof(Double), "TotalHours", 3, Core.Ignore);
            AddCol(t, ff, DataStruct2.JobTotalMinutes, typeof(Double), "TotalMinutes", 2, Core.Ignore);
            AddCol(t, ff, DataStruct2.JobAllSizeArea, typeof(Double), "AllSizeArea", 3, UnitArea);
            AddCol(t, ff, DataStruct2.ProdCutArea, typeof(Double), "AllExtendedArea", 3, UnitArea);
            AddCol(t, ff, DataStruct2.JobAllCutArea, typeof(Double), "AllCutArea", 3, UnitArea);
            AddCol(t, ff, DataStruct2.JobAllMaxArea, typeof(Double), "AllMaxArea", 3, UnitArea);
            AddCol(t, ff, DataStruct2.JobAllMinArea, typeof(Double), "AllMinArea", 3, UnitArea);
            AddCol(t, ff, DataStruct2.JobAllSizeWeight, typeof(Double), "AllSizeWeight", 3, UnitMass);
            AddCol(t, ff, DataStruct2.ProdCutWeight, typeof(Double), "AllExtendedWeight", 3, UnitMass);
            AddCol(t, ff, DataStruct2.JobAllCutWeight, typeof(Double), "AllCutWeight", 3, UnitMass);
            AddCol(t, ff, DataStruct2.JobAllMaxWeight, typeof(Double), "AllMaxWeight", 3, UnitMass);
            AddCol(t, ff, DataStruct2.JobAllMinWeight, typeof(Double), "AllMinWeight", 3, UnitMass);
            AddCol(t, ff, DataStruct2.JobSandWeight, typeof(Double), "SandWeight", 3, UnitMass);
            AddCol(t, ff, DataStruct2.JobCuttingLength, typeof(Double), "CuttingLength", 3, UnitDist);
            AddCol(t, ff, DataStruct2.JobRapidLength, typeof(Double), "RapidLength", 3, UnitDist);
            AddCol(t, ff, DataStruct2.JobMarkingLength, typeof(Double), "MarkingLength", 3, UnitDist);
            AddCol(t, ff, DataStruct2.JobPiercingLength, typeof(Double), "PiercingLength", 3, UnitDist);
            AddCol(t, ff, DataStruct2.JobPierceCount, typeof(Int32), "PierceCount", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.JobMinFeed, typeof(Double), "MinFeed", 3, UnitSpeed);
            AddCol(t, ff, DataStruct2.JobMaxFeed, typeof(Double), "MaxFeed", 3, UnitSpeed);
            AddCol(t, ff, DataStruct2.JobOptFeed, typeof(Double), "OptFeed", 3, UnitSpeed);
            
        }
        /// <summary>
        /// Builds the sim info table, with one row per part, holding per-copy and total times,
        /// lengths and costs from the simulation.
        /// </summary>
        static void CreateSimInfoTable(DataTable t, Dictionary<string, Dictionary<string, MergeFieldFormat>> fieldformat)
        {
            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;

            string Distance = UnitConverter.Units[UnitType.Millimeter].Symbol;
            string Distance2 = UnitConverter.Units[UnitType.Inch].Symbol;
            string Area = UnitConverter.Units[UnitType.SquareMeter].Symbol;
            string areaImperial = UnitConverter.Units[UnitType.SquareInch].Symbol;
            string Area2 = UnitConverter.Units[UnitType.SquareFoot].Symbol;
            string Mass = UnitConverter.Units[UnitType.KiloGram].Symbol;
            string Mass2 = UnitConverter.Units[UnitType.USPound].Symbol;

            // Only the distance unit is picked, because lengths are the only unit-bearing values
            // here. Costs use currency formats and times are TimeSpans.
            string UnitDist = metric ? Distance : Distance2;

            var ff = fieldformat[t.TableName];
            
            // This table has no IdField column. The auto-increment IdPart column is what the part
            // relation links on, so its rows must be added in the same order as the parts rows, as
            // AddParts does.
            AddCol(t, ff, DataStruct2.IdPart, typeof(Int32), Core.Ignore).AutoIncrement = true;
            AddCol(t, ff, DataStruct2.IdReportDB, typeof(Int32), Core.Ignore).DefaultValue = 1;
            // Pierce count is a double with one decimal, because AddPartInfo stores a per-copy
            // average. For example, 5 pierces over 2 copies gives 2.5.
            AddCol(t, ff, DataStruct2.PartPierceCount, typeof(Double), "PierceCount", 1, Core.Ignore);
            AddCol(t, ff, DataStruct2.JobPiercingTime, typeof(TimeSpan), "PiercingTime", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.JobRapidTime, typeof(TimeSpan), "RapidTime", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.JobHandlingTime, typeof(TimeSpan), "HandlingTime", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.JobOther1Time, typeof(TimeSpan), "Other1Time", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.JobOther2Time, typeof(TimeSpan), "Other2Time", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.JobOther3Time, typeof(TimeSpan), "Other3Time", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.JobMarkingTime, typeof(TimeSpan), "MarkingTime", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.JobCuttingTime, typeof(TimeSpan), "CuttingTime", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.JobDrillTime, typeof(TimeSpan), "DrillTime", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.JobSensorTime, typeof(TimeSpan), "SensorTime", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.JobTotalTime, typeof(TimeSpan), "TotalTime", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.JobTotalHours, typeof(Double), "JobTotalHours", 3, Core.Ignore);
            AddCol(t, ff, DataStruct2.JobRapidLength, typeof(Double), "RapidLength", 3, UnitDist);
            AddCol(t, ff, DataStruct2.JobCuttingLength, typeof(Double), "CuttingLength", 3, UnitDist);
            AddCol(t, ff, DataStruct2.JobMarkingLength, typeof(Double), "MarkingLength", 3, UnitDist);
            AddCol(t, ff, DataStruct2.JobPiercingLength, typeof(Double), "PiercingLength", 3, UnitDist);
            AddCol(t, ff, DataStruct2.SheetPartTotTime, typeof(TimeSpan), "SheetPartTotTime", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.SheetPartTotCuttingLength, typeof(Double), "SheetPartTotCuttingLength", 3, UnitDist);
            AddCol(t, ff, DataStruct2.SheetPartAllCuttingLength, typeof(Double), "SheetPartAllCuttingLength", 3, UnitDist);
            // Per-copy costs are currency formats with two decimals.
            AddCol(t, ff, DataStruct2.CutCost, typeof(Double), "CutCost", 2, Core.Ignore, true);
            AddCol(t, ff, DataStruct2.MatCost, typeof(Double), "MatCost", 2, Core.Ignore, true);
            AddCol(t, ff, DataStruct2.HandlingCost, typeof(Double), "HandlingCost", 2, Core.Ignore, true);
            AddCol(t, ff, DataStruct2.OtherCost1, typeof(Double), "OtherCost1", 2, Core.Ignore, true);
            AddCol(t, ff, DataStruct2.OtherCost2, typeof(Double), "OtherCost2", 2, Core.Ignore, true);
            AddCol(t, ff, DataStruct2.OtherCost3, typeof(Double), "OtherCost3", 2, Core.Ignore, true);
            AddCol(t, ff, DataStruct2.TotCost, typeof(Double), "TotCost", 2, Core.Ignore, true);
            AddCol(t, ff, DataStruct2.TotPierceCount, typeof(Int32), "TotPierceCount", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.TotPiercingTime, typeof(TimeSpan), "TotPiercingTime", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.TotRapidTime, typeof(TimeSpan), "TotRapidTime", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.TotHandlingTime, typeof(TimeSpan), "TotHandlingTime", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.TotOther1Time, typeof(TimeSpan), "TotOther1Time", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.TotOther2Time, typeof(TimeSpan), "TotOther2Time", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.TotOther3Time, typeof(TimeSpan), "TotOther3Time", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.TotMarkingTime, typeof(TimeSpan), "TotMarkingTime", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.TotCuttingTime, typeof(TimeSpan), "TotCuttingTime", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.TotDrillTime, typeof(TimeSpan), "TotDrillTime", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.TotSensorTime, typeof(TimeSpan), "TotSensorTime", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.TotTotalTime, typeof(TimeSpan), "TotTotalTime", 0, Core.Ignore);
            // Total hours are a three-decimal double rather than a TimeSpan, so they can exceed a
            // day without wrapping into days.
            AddCol(t, ff, DataStruct2.TotTotalHours, typeof(Double), "TotTotalHours", 3, Core.Ignore);
            AddCol(t, ff, DataStruct2.TotRapidLength, typeof(Double), "TotRapidLength", 3, UnitDist);
            AddCol(t, ff, DataStruct2.TotCuttingLength, typeof(Double), "TotCuttingLength", 3, UnitDist);
            AddCol(t, ff, DataStruct2.TotMarkingLength, typeof(Double), "TotMarkingLength", 3, UnitDist);
            AddCol(t, ff, DataStruct2.TotPiercingLength, typeof(Double), "TotPiercingLength", 3, UnitDist);
            AddCol(t, ff, DataStruct2.TotCutCost, typeof(Double), "TotCutCost", 2, Core.Ignore, true);
            AddCol(t, ff, DataStruct2.TotMatCost, typeof(Double), "TotMatCost", 2, Core.Ignore, true);
            AddCol(t, ff, DataStruct2.TotHandlingCost, typeof(Double), "TotHandlingCost", 2, Core.Ignore, true);
            AddCol(t, ff, DataStruct2.TotOtherCost1, typeof(Double), "TotOtherCost", 2, Core.Ignore, true);
            AddCol(t, ff, DataStruct2.TotOtherCost2, typeof(Double), "TotOtherCost", 2, Core.Ignore, true);
            AddCol(t, ff, DataStruct2.TotOtherCost3, typeof(Double), "TotOtherCost", 2, Core.Ignore, true);
            AddCol(t, ff, DataStruct2.TotTotCost, typeof(Double), "TotTotCost", 2, Core.Ignore, true);

        }
        /// <summary>
        /// Draws the parts of a cut order into the drawing as a grid of tiles: each part region in
        /// cyan with a red box around its cell. Tile count and cell size come from the tile section
        /// of user config.
        /// </summary>
        internal static void RegisterTiles(DataSet ds, EntityCutOrder co)
        {
            int countx = 0;
            double width = 0;
            double height = 0;
            Point2d offset = new Point2d();
            // Tile settings fall back to 3 per row and a cell of 1 by 1 when not configured.
            using (UserConfig conf = new UserConfig(Core.RegTileSection))
            {
                conf.Int(Core.RegTileRows, 3);
                countx = conf.Int(Core.RegTileCount, 3);
                width = conf.Real(Core.RegTileWidth, 1);
                height = conf.Real(Core.RegTileHeight, 1);
                offset.x = conf.Real(Core.RegTileX, 0);
                offset.y = conf.Real(Core.RegTileY, 0);
            }
            int workidx = 0;
            int county = 0;
            Point2d workpos = new Point2d(0, 0);
            foreach (CutOrderNode node in co.Nodes)
            {
                // Nodes without a part node, or whose part data is null, are skipped and do not
                // take a tile.
                if (node.PartNode != null && node.PartNode.Data != null)
                {

                    EntityPart ep = node.PartNode.Data as EntityPart;
                    // The region is built at a 0.1 tolerance. The inverse of the part matrix moves
                    // it back to the part's own coordinates, so every tile starts from the same
                    // origin before it is shifted to its cell.
                    Region2d r = ep.ToRegionAll(0.1);
                    r.Transform(ep.Matrix.Inverse);
                    r.Translate(workpos.x, workpos.y);
                    CadAPI.AddRegion(r, CadColor.Cyan);
                    // The red box marks the tile cell, from the cell corner to the corner plus the
                    // configured width and height.
                    CadAPI.AddExtents(new Extents2d(workpos, new Point2d(workpos.x + width, workpos.y + height)),CadColor.Red);

                    workidx++;
                    // Tiles are laid out in rows of countx. Example: with countx 3, the fourth
                    // part goes to column 0 of row 1. The configured row count is read but not
                    // used.
                    if (workidx >= countx)
                    {
                        workidx = 0;
                        county++;
                    }
                    // The position is recomputed from column and row each time. With width 50 and
                    // height 30 and three tiles per row, the fifth part is drawn at (50, 30).
                    workpos = new Point2d(workidx*width, county*height);

                }

            }

        }

        /// <summary>
        /// Builds the organizer table. AddOrganizer fills it with placeholders or with values from
        /// the shared project database, and it adds one extended info column for each info name the
        /// project defines.
        /// </summary>
        static void CreateOrganizerTable(DataTable t, Dictionary<string, Dictionary<string, MergeFieldFormat>> fieldformat)
        {
            // Check to see if we need metric
            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;

            // Get units for all spesial values
            string Distance = UnitConverter.Units[UnitType.Millimeter].Symbol;
            string Distance2 = UnitConverter.Units[UnitType.Inch].Symbol;
            string Area = UnitConverter.Units[UnitType.SquareMeter].Symbol;
            string areaImperial = UnitConverter.Units[UnitType.SquareInch].Symbol;
            string Area2 = UnitConverter.Units[UnitType.SquareFoot].Symbol;
            string Mass = UnitConverter.Units[UnitType.KiloGram].Symbol;
            string Mass2 = UnitConverter.Units[UnitType.USPound].Symbol;

            var ff = fieldformat[t.TableName];
            
            // Matches the parts table by insertion order through its auto-increment IdPart column.
            // This only holds while one organizer row is added for each part row.
            AddCol(t, ff, DataStruct2.IdPart, typeof(Int32), Core.Ignore).AutoIncrement = true;
            AddCol(t, ff, DataStruct2.IdReportDB, typeof(Int32), Core.Ignore).DefaultValue = 1;
            AddCol(t, ff, DataStruct2.PartDBIndex, typeof(Int32), "DatabaseIndex", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.NestID, typeof(String), "NestID", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.NestIndex, typeof(Int32), "NestIndex", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.TotalNestOptions, typeof(Int32), "TotalNestOptions", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.PartLastChanged, typeof(DateTime), "PartLastChanged", 0, Core.Ignore);            
            AddCol(t, ff, DataStruct2.TableMaterial, typeof(String), "MaterialName", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.Quality, typeof(String), "QualityName", 0, Core.Ignore);
            // Thickness is shown with no decimals and no unit here, unlike the material table,
            // which formats it with three decimals and the distance unit.
            AddCol(t, ff, DataStruct2.QualityThickness, typeof(Double), "QualityThickness", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.TableMachine, typeof(String), "MachineName", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.MachinePostDefined, typeof(Int32), "MachinePostDefined", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.HasBeenEdited, typeof(Boolean), "HasBeenEdited", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.PartParentId, typeof(Int32), "SheetID", 0, Core.Ignore);
            // Weight has three decimals but no unit symbol, because AddOrganizer stores the
            // database value as it is, without conversion.
            AddCol(t, ff, DataStruct2.PartUnitWeight, typeof(Double), "UnitWeight", 3, Core.Ignore);
            
            // If shared project exist then try a get extended values
            if (CoreAPI.FileExists(CoreAPI.PathShared + @"\" + Core.FileProject, 3000))
            {
                // Each row of the PartInfoSelect query gives one string column named
                // ExtendedPrefix plus the info name. Two rows with the same name would make
                // Columns.Add throw.
                foreach (Row v in DBSQLite3.Create(CoreAPI.PathShared + @"\" + Core.FileProject).Select(DataStruct2.PartInfoSelect))
                {
                    AddCol(t, ff, DataStruct2.ExtendedPrefix + v.AsString(DataStruct2.ImportPartNameCol), typeof(String), "ExtendedPartInfo", 0, Core.Ignore);
                }
            }
        }
        /// <summary>
        /// Builds the material table, which RegisterMaterial fills with one row for the active
        /// material: identity, thickness, density and piercing settings.
        /// </summary>
        static void CreateMaterialTable(DataTable t, Dictionary<string, Dictionary<string, MergeFieldFormat>> fieldformat)
        {
            // Check to see if we need metric
            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;

            // Get units for all spesial values
            string Distance = UnitConverter.Units[UnitType.Millimeter].Symbol;
            string Distance2 = UnitConverter.Units[UnitType.Inch].Symbol;
            string Area = UnitConverter.Units[UnitType.SquareMeter].Symbol;
            string PowerMetric = UnitConverter.Units[UnitType.CubicMeter].Symbol;
            string areaImperial = UnitConverter.Units[UnitType.SquareInch].Symbol;
            string Area2 = UnitConverter.Units[UnitType.SquareFoot].Symbol;
            string PowerImperial = UnitConverter.Units[UnitType.CubicFoot].Symbol;
            string Mass = UnitConverter.Units[UnitType.KiloGram].Symbol;
            string Mass2 = UnitConverter.Units[UnitType.USPound].Symbol;

            // Select metric or imperial
            string UnitDist = metric ? Distance : Distance2;
            // Density reads as mass per volume, for example kilograms per cubic metre for metric
            // drawings and pounds per cubic foot otherwise.
            string UnitDensity = metric ? Mass + Core.Sep + PowerMetric : Mass2 + Core.Sep + PowerImperial;
            string PressureSI = UnitConverter.Units[UnitType.PoundsPerSquareInch].Symbol;
            string BarSI = UnitConverter.Units[UnitType.Bar].Symbol;
            string UnitPressure = metric ? BarSI : PressureSI;
            string UnitMassFlow = metric ? UnitConverter.Units[UnitType.Gram].Symbol + Core.Sep + UnitConverter.Units[UnitType.Minute].Symbol : UnitConverter.Units[UnitType.USPound].Symbol + Core.Sep + UnitConverter.Units[UnitType.Minute].Symbol;

            var ff = fieldformat[t.TableName];
            
            AddCol(t, ff, DataStruct2.IdReportDB, typeof(Int32), Core.Ignore).DefaultValue = 1;
            AddCol(t, ff, DataStruct2.MaterialID, typeof(String), "MaterialID", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.Name, typeof(String), "MaterialName", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.QualityName, typeof(String), "QualityName", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.QualityThickness, typeof(Double), DataStruct2.QualityThickness, 3, UnitDist);
            AddCol(t, ff, DataStruct2.QualityDensity, typeof(Double), DataStruct2.QualityDensity, 3, UnitDensity);
            AddCol(t, ff, DataStruct2.MatPiercingPressure, typeof(Double), "MatPiercingPressure", 2, UnitPressure);
            AddCol(t, ff, DataStruct2.MatPiercingAbrasive, typeof(Double), "MatPiercingAbrasive", 2, UnitMassFlow);
            // The plasma pierce current has no decimals and no unit symbol.
            AddCol(t, ff, DataStruct2.PierceCurrent, typeof(Double), "PierceCurrent", 0, Core.Ignore);            
        }
        /// <summary>
        /// Builds the main parts table. Its auto-increment IdField is the primary key and the
        /// parent for the organizer and sim info relations, and AddPart fills each row.
        /// </summary>
        static void CreatePartsTable(DataTable t, Dictionary<string, Dictionary<string, MergeFieldFormat>> fieldformat)
        {
            // All paritition options
            string P_User1 = DataStruct2.PartitionUser1Default;
            string P_User2 = DataStruct2.PartitionUser2Default;
            string P_User3 = DataStruct2.PartitionUser3Default;
            string P_User4 = DataStruct2.PartitionUser4Default;
            string P_User5 = DataStruct2.PartitionUser5Default;

            using (UserConfig uc = new UserConfig(Core.RegSection, true))
            {
                P_User1 = uc.String(DataStruct2.User1, DataStruct2.PartitionUser1Default);
                P_User2 = uc.String(DataStruct2.User2, DataStruct2.PartitionUser2Default);
                P_User3 = uc.String(DataStruct2.User3, DataStruct2.PartitionUser3Default);
                P_User4 = uc.String(DataStruct2.User4, DataStruct2.PartitionUser4Default);
                P_User5 = uc.String(DataStruct2.User5, DataStruct2.PartitionUser5Default);
            }

            // Check to see if we need metric
            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;

            // Get units for all spesial values
            string Distance = UnitConverter.Units[UnitType.Millimeter].Symbol;
            string Distance2 = UnitConverter.Units[UnitType.Inch].Symbol;
            string Area = UnitConverter.Units[UnitType.SquareMeter].Symbol;
            string areaImperial = UnitConverter.Units[UnitType.SquareInch].Symbol;
            string Area2 = UnitConverter.Units[UnitType.SquareFoot].Symbol;
            string Mass = UnitConverter.Units[UnitType.KiloGram].Symbol;
            string Mass2 = UnitConverter.Units[UnitType.USPound].Symbol;

            // Select metric or imperial
            string UnitDist = metric ? Distance : Distance2;
            string UnitArea = metric ? Area : areaImperial;
            string UnitMass = metric ? Mass : Mass2;

            // Register the fieldformat manually so that it comes out as strings, that has a default unit
            var ff = fieldformat[t.TableName];
            
            // Register fields
            AddCol(t, ff, DataStruct2.IdField, typeof(Int32), "DatabaseID",0, Core.Ignore).AutoIncrement = true;
            t.PrimaryKey = new DataColumn[] { t.Columns[DataStruct2.IdField] };
            AddCol(t, ff, DataStruct2.IdReportDB, typeof(Int32), Core.Ignore).DefaultValue = 1;
            AddCol(t, ff, DataStruct2.HeadImage, typeof(Image), "Image",0, Core.Ignore);
            AddCol(t, ff, DataStruct2.Name, typeof(String), "FileName", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.PartNameNum, typeof(Int32), "GeometryQuantity", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.PartCopies, typeof(Int32), "OrderedQty", 0, Core.Ignore);
            // Holds the copies count that AddParts passes in, as opposed to the ordered quantity
            // in the column above.
            AddCol(t, ff, DataStruct2.ColPartSheetCopies, typeof(Int32), "SheetCopies", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.PartCustomer, typeof(String), "Customer", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.User1, typeof(String), P_User1, 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.User2, typeof(String), P_User2, 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.User3, typeof(String), P_User3, 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.User4, typeof(String), P_User4, 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.User5, typeof(String), P_User5, 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.ColDate, typeof(DateTime), "ImportDate", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.PartDBIndex, typeof(Int32), "DatabaseIndex", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.PartUnitWidth, typeof(double), "UnitWidth", 3, UnitDist);
            AddCol(t, ff, DataStruct2.PartUnitHeight, typeof(double), "UnitHeight", 3, UnitDist);
            AddCol(t, ff, DataStruct2.PartUnitArea, typeof(double), "UnitArea", 3, UnitArea);
            AddCol(t, ff, DataStruct2.PartUnitLength, typeof(double), "UnitLength", 3, UnitDist);
            AddCol(t, ff, DataStruct2.PartUnitWeight, typeof(double), "UnitWeight", 3, UnitMass);
            AddCol(t, ff, DataStruct2.ProdCutArea, typeof(double), "CutArea", 3, UnitArea);
            AddCol(t, ff, DataStruct2.ProdCutLength, typeof(double), "CutLength", 3, UnitDist);
            AddCol(t, ff, DataStruct2.ProdCutWeight, typeof(double), "CutWeight", 3, UnitMass);
            AddCol(t, ff, DataStruct2.PartTotLength, typeof(double), "TotLength", 3, UnitDist);
            AddCol(t, ff, DataStruct2.PartTotArea, typeof(double), "TotArea", 3, UnitArea);
            AddCol(t, ff, DataStruct2.PartTotWeight, typeof(double), "TotWeight", 3, UnitMass);
            AddCol(t, ff, DataStruct2.PartNodeCount, typeof(int), "NodeCount", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.SheetPartTotArea, typeof(double), "SheetTotArea", 3, UnitArea);
            AddCol(t, ff, DataStruct2.SheetPartTotLength, typeof(double), "SheetTotLength", 3, UnitDist);
            AddCol(t, ff, DataStruct2.SheetPartTotWeight, typeof(double), "SheetTotWeight", 3, UnitMass);
            // The used totals are only filled when the part region has at least one polygon.
            // Otherwise they stay DBNull.
            AddCol(t, ff, DataStruct2.PartTotUsedArea, typeof(double), "TotUsedArea", 3, UnitArea);
            AddCol(t, ff, DataStruct2.PartTotUsedLength, typeof(double), "TotUsedLength", 3, UnitDist);
            AddCol(t, ff, DataStruct2.PartTotUsedWeight, typeof(double), "TotUsedWeight", 3, UnitMass);
        }
        /// <summary>
        /// Builds the single-row report table. IdField is not auto-increment: it defaults to 1 and
        /// is the primary key, so a second row left at its default would break the key and throw.
        /// </summary>
        static void CreateReportTable(DataTable t1, Dictionary<string, Dictionary<string, MergeFieldFormat>> fieldformat)
        {
            var ff = fieldformat[t1.TableName];
            
            // Register fields
            AddCol(t1, ff, DataStruct2.IdField, typeof(Int32), Core.Ignore).DefaultValue = 1;
            AddCol(t1, ff, DataStruct2.Name,typeof(String), "ReportName", 0, Core.Ignore);
            AddCol(t1, ff, DataStruct2.TemplateName,typeof(String), "TemplateName", 0, Core.Ignore);
            AddCol(t1, ff, DataStruct2.DrawingPath, typeof(String), "DrawingPath", 0, Core.Ignore);
            AddCol(t1, ff, DataStruct2.DrawingName, typeof(String), "DrawingName", 0, Core.Ignore);
            AddCol(t1, ff, DataStruct2.DrawingUnit, typeof(String), "DrawingUnit", 0, Core.Ignore);
            AddCol(t1, ff, DataStruct2.Username, typeof(String), "WindowsUsername", 0, Core.Ignore);
            AddCol(t1, ff, DataStruct2.HeadImage, typeof(Image), DataStruct2.HeadImage, 0, Core.Ignore);
            // The primary key on IdField is also the unique parent key that each constrained
            // report relation needs.
            t1.PrimaryKey = new DataColumn[] { t1.Columns[DataStruct2.IdField] };
        }
        /// <summary>
        /// Builds the cost settings table: hour and per-operation costs as currency, plus decimals,
        /// currency name and a cost distance.
        /// </summary>
        static void CreateCostTable(DataTable t, Dictionary<string, Dictionary<string, MergeFieldFormat>> fieldformat)
        {
            var ff = fieldformat[t.TableName];
            
            // Check to see if we need metric
            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;

            // Get units for all spesial values
            string Distance = UnitConverter.Units[UnitType.Millimeter].Symbol;
            string Distance2 = UnitConverter.Units[UnitType.Inch].Symbol;
            string Area = UnitConverter.Units[UnitType.SquareMeter].Symbol;
            string areaImperial = UnitConverter.Units[UnitType.SquareInch].Symbol;
            string Area2 = UnitConverter.Units[UnitType.SquareFoot].Symbol;
            string Mass = UnitConverter.Units[UnitType.KiloGram].Symbol;
            string Mass2 = UnitConverter.Units[UnitType.USPound].Symbol;

            // Select metric or imperial
            string UnitDist = metric ? Distance : Distance2;

            // No method in this class adds rows to this table, so its rows come from elsewhere.
            AddCol(t, ff, DataStruct2.IdReportDB, typeof(Int32), Core.Ignore).DefaultValue = 1;
            AddCol(t, ff, DataStruct2.HourCost, typeof(Double), "HourCost", 2, Core.Ignore,true);            
            // The description and unit arguments are swapped on several cost columns, but because
            // currency is true AddCol ignores both, so the rendered format is the same either way.
            AddCol(t, ff, DataStruct2.HandlingCost, typeof(Double), Core.Ignore, 2, "HandlingCost", true);            
            AddCol(t, ff, DataStruct2.RapidTimeCost, typeof(Double), "RapidTimeCost", 2, Core.Ignore, true);
            AddCol(t, ff, DataStruct2.OtherCost1, typeof(Double), Core.Ignore, 2, "OtherCost1", true);
            AddCol(t, ff, DataStruct2.MarkingTimeCost, typeof(Double), "MarkingTimeCost", 2, Core.Ignore, true);
            AddCol(t, ff, DataStruct2.OtherCost2, typeof(Double), Core.Ignore, 2, "OtherCost2", true);
            AddCol(t, ff, DataStruct2.PiercingTimeCost, typeof(Double), "PiercingTimeCost", 2, Core.Ignore, true);
            AddCol(t, ff, DataStruct2.OtherCost3, typeof(Double), Core.Ignore, 2, "OtherCost3", true);
            AddCol(t, ff, DataStruct2.CuttingTimeCost, typeof(Double), Core.Ignore, 2, "CuttingTimeCost", true);
            AddCol(t, ff, DataStruct2.DrillTimeCost, typeof(Double), Core.Ignore, 2, "DrillTimeCost", true);
            AddCol(t, ff, DataStruct2.SensorTimeCost, typeof(Double), Core.Ignore, 2, "SensorTimeCost", true);
            AddCol(t, ff, DataStruct2.SensorTimeDistanceCost, typeof(Double), Core.Ignore, 2, "SensorDistCost", true);
            AddCol(t, ff, DataStruct2.CutCost, typeof(Double), Core.Ignore, 2, "CutCost", true);
            AddCol(t, ff, DataStruct2.MatCost, typeof(Double), Core.Ignore, 2, "MatCost", true);
            AddCol(t, ff, DataStruct2.PierceCost, typeof(Double), Core.Ignore, 2, "PierceCost", true);
            AddCol(t, ff, DataStruct2.CuttingLengthCost, typeof(Double), Core.Ignore, 2, "CuttingLengthCost", true);
            AddCol(t, ff, DataStruct2.TotCost, typeof(Double), Core.Ignore, 2, "TotCost", true);
            // Decimals and currency are stored as plain int and string columns, separate from the
            // currency formats above.
            AddCol(t, ff, DataStruct2.CostDecimals, typeof(Int32), "Decimals", 0, Core.Ignore);
            AddCol(t, ff, DataStruct2.CostCurrency, typeof(String), "Currency", 0, Core.Ignore);
            // The cost distance is a double with two decimals and the distance unit.
            AddCol(t, ff, DataStruct2.CostDistance, typeof(Double), "CostDistance", 2, UnitDist);
        }
        /// <summary>
        /// Adds a column to the table and registers how report merge fields render it, keyed by the
        /// same column name. Doubles marked as currency ignore both the description and the unit
        /// and only keep the decimal count. Types that are not matched fall back to string
        /// formatting, so a new column type still gets a format entry. Adding a name that already
        /// exists in the table throws from DataColumnCollection.Add before any format is
        /// registered.
        /// </summary>
        public static DataColumn AddCol(DataTable t, Dictionary<string, MergeFieldFormat> format ,string name,Type type, string desc, int dec = 0, string unit = "", bool currency = false)
        {
            // The column is added first. If the name already exists, Columns.Add throws and no
            // format entry is written, so the table and the map stay in step.
            DataColumn dc = t.Columns.Add(name, type);

            // Strings carry only a description, with no decimals or unit.
            if (type == typeof(String)) { format[name] = MergeFieldFormat.AsString(desc);            
               }
            else if (type == typeof(Double))
            {
                if (currency)
                {
                    // Currency formats keep only the decimal count. The ignore value is passed in
                    // place of a currency symbol.
                    format[name] = MergeFieldFormat.AsCurrency(dec, Core.Ignore);
                }
                else
                {
                    // Ordinary doubles keep decimals, the unit symbol and the description, in that
                    // argument order.
                    format[name] = MergeFieldFormat.AsDouble(dec, unit, desc);
                }

            }
            else if (type == typeof(Int32)) format[name] = MergeFieldFormat.AsInt(desc);
            else if (type == typeof(Image)) format[name] = MergeFieldFormat.AsImage(desc);
            else if (type == typeof(DateTime)) format[name] = MergeFieldFormat.AsDate(desc);
            else if (type == typeof(TimeSpan)) format[name] = MergeFieldFormat.AsTime(desc);
            else if (type == typeof(Boolean)) format[name] = MergeFieldFormat.AsBool(desc);
            else
            {
                // Any other type, such as Int64 or Decimal, is formatted as a string with its
                // description.
                format[name] = MergeFieldFormat.AsString(desc);             }

            // The column is returned so callers can set AutoIncrement or DefaultValue in the same
            // statement.
            return dc;
        }


        /// <summary>
        /// Adds the single report row. IdField keeps its default of 1, which all report relations
        /// use as their parent key. The drawing fields come from the current drawing, so a drawing
        /// must be open.
        /// </summary>
        public static void RegisterReport(DataSet s, Image img = null)
        {
            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;

            DataRow r2 = s.Tables[DataStruct2.TableReport].Rows.Add();
            // Name and template name get fixed placeholder values here. RunReport and RunReportAPI
            // overwrite both on the first row before the form opens.
            r2[DataStruct2.Name] = "Report";
            r2[DataStruct2.TemplateName] = DataStruct2.TemplateName;
            r2[DataStruct2.DrawingPath] = CoreAPI.CurrentDrawing.FileName;
            r2[DataStruct2.DrawingName] = Path.GetFileName(CoreAPI.CurrentDrawing.FileName);
            // The unit label follows only the unit system of the current drawing.
            r2[DataStruct2.DrawingUnit] = metric ? "Metric_mm" : "Imperial_inches";
            // The user name is the login name of the account running the process.
            r2[DataStruct2.Username] = Environment.UserName;
            r2[DataStruct2.HeadImage] = img;
        }
        /// <summary>
        /// Adds the one translation row, with the translated text for every key from Translator, in
        /// a column of the same name.
        /// </summary>
        static void RegisterTranslation(DataSet ds)
        {
            DataRow r2 = ds.Tables[DataStruct2.TableTranslation].Rows.Add();        
            foreach (string key in Translator.GetKeys())
            {
                r2[key] = Translator.GetString(key);
            }
        }
        /// <summary>
        /// Adds the one units row, built with the same metric or imperial choices as the Create
        /// methods, so templates can show unit symbols next to values.
        /// </summary>
        public static void RegisterUnits(DataSet s)
        {
            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;

            string Distance = UnitConverter.Units[UnitType.Millimeter].Symbol;
            string Distance2 = UnitConverter.Units[UnitType.Inch].Symbol;
            string Area = UnitConverter.Units[UnitType.SquareMeter].Symbol;
            string areaImperial = UnitConverter.Units[UnitType.SquareInch].Symbol;
            string Area2 = UnitConverter.Units[UnitType.SquareFoot].Symbol;
            string Mass = UnitConverter.Units[UnitType.KiloGram].Symbol;
            string Mass2 = UnitConverter.Units[UnitType.USPound].Symbol;
            string PressureSI = UnitConverter.Units[UnitType.PoundsPerSquareInch].Symbol;
            string BarSI = UnitConverter.Units[UnitType.Bar].Symbol;
            string PowerMetric = UnitConverter.Units[UnitType.CubicMeter].Symbol;
            string PowerImperial = UnitConverter.Units[UnitType.CubicFoot].Symbol;
            string minUnit = UnitConverter.Units[UnitType.Minute].Symbol;

            // Metric uses millimetres, square metres and kilograms; imperial uses inches, square
            // inches and US pounds.
            string UnitDist = metric ? Distance : Distance2;
            string UnitArea = metric ? Area : areaImperial;
            string UnitMass = metric ? Mass : Mass2;
            string UnitDensity = metric ? Mass + Core.Sep + PowerMetric : Mass2 + Core.Sep + PowerImperial;


            string UnitPressure = metric ? BarSI : PressureSI;
            string UnitMassFlow = metric ? UnitConverter.Units[UnitType.Gram].Symbol + Core.Sep + UnitConverter.Units[UnitType.Minute].Symbol : UnitConverter.Units[UnitType.USPound].Symbol + Core.Sep + UnitConverter.Units[UnitType.Minute].Symbol;
            // Speed is distance per minute, for example millimetres per minute for metric
            // drawings.
            string UnitSpeed = metric ? Distance + Core.Sep + minUnit : Distance2 + Core.Sep + minUnit;

            // RunReport calls this on every run, so each run adds another units row to the
            // DataSet.
            DataRow unitsr = s.Tables[DataStruct2.TableUnits].Rows.Add();
            unitsr[DataStruct2.PartUnitLength] = UnitDist;
            unitsr[DataStruct2.PartUnitArea] = UnitArea;
            unitsr[DataStruct2.PartUnitWeight] = UnitMass;
            // The CostLength column holds the speed symbol and MatFlowLbs holds the mass flow
            // symbol for both unit systems. The column names are only keys here.
            unitsr[DataStruct2.CostLength] = UnitSpeed;
            unitsr[DataStruct2.QualityDensity] = UnitDensity;
            unitsr[DataStruct2.MatCuttingPressure] = UnitPressure;
            unitsr[DataStruct2.MatFlowLbs] = UnitMassFlow;
        }

        /// <summary>
        /// Adds one material row from the active material, or the default one, converting
        /// thickness, density, abrasive flow and pressure for imperial drawings.
        /// </summary>
        public static void RegisterMaterial(DataSet s)
        {
            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;

            DataTable t = s.Tables[DataStruct2.TableMaterial];
            Material2 mat;
            Machine2 mac;
            // GetMatMacOrDefault returns both material and machine; only the material is used in
            // this method.
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            DataRow dr = t.Rows.Add();

            // Thickness is stored in millimetres and converted to inches only for imperial
            // drawings.
            double thick = UnitConverter.Convert(mat.Thickness,UnitType.Millimeter,metric?UnitType.Millimeter:UnitType.Inch);
            // The material id joins name, quality and the thickness text for the current drawing,
            // with Core.Sep between name and quality and Core.SepLength before the thickness.
            dr[DataStruct2.MaterialID] = mat.Name + Core.Sep + mat.SelectedQuality.Name + Core.SepLength + Format.DistToString(CoreAPI.CurrentDrawing, mat.Thickness, false, true);
            dr[DataStruct2.Name] = mat.Name;
            dr[DataStruct2.QualityName] = mat.SelectedQuality.Name;
            dr[DataStruct2.QualityThickness] = UnitConverter.Convert(mat.Thickness, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            // Density goes from kilograms per cubic metre to pounds per cubic foot for imperial
            // drawings. For metric it is converted to the same units.
            dr[DataStruct2.QualityDensity] = UnitConverter.Convert(mat.Density,UnitType.KiloGram,UnitType.CubicMeter,metric?UnitType.KiloGram:UnitType.USPound,metric?UnitType.CubicMeter:UnitType.CubicFoot);
            double abr = mat.SelectedThickness.AWJPiercingAbrasiveFlow;
            // The piercing abrasive flow is read in grams per minute and becomes pounds per minute
            // for imperial drawings.
            dr[DataStruct2.MatPiercingAbrasive] = UnitConverter.Convert(abr, UnitType.Gram,UnitType.Minute,metric?UnitType.Gram:UnitType.USPound,UnitType.Minute);
            // The piercing pressure is read in bar and becomes psi for imperial drawings.
            dr[DataStruct2.MatPiercingPressure] = UnitConverter.Convert(mat.SelectedThickness.AWJPiercingPressure, UnitType.Bar, metric ? UnitType.Bar : UnitType.PoundsPerSquareInch);
            dr[DataStruct2.PierceCurrent] = mat.SelectedThickness.PlasmaAmpere;            
        }



        /// <summary>
        /// Adds one machine row: name, post processor, cutting pressure and abrasive flow, mixing
        /// tube and orifice sizes, abrasive and tool diameter.
        /// </summary>
        public static void RegisterMachine(DataSet s)
        {
            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;
            DataTable t = s.Tables[DataStruct2.TableMachine];
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            DataRow dr = t.Rows.Add();
            dr[DataStruct2.Name] = mac.Name;
            dr[DataStruct2.MachinePostProcessor] = mac.PostProcessorFile;
            // The cutting pressure comes from the material thickness unless it is set to come from
            // the machine. In that case pure water machines use the water pressure and other
            // machines use the abrasive pressure.
            if (!mat.SelectedThickness.AWJCuttingPressureByMachine)
            {
                dr[DataStruct2.MatCuttingPressure] = UnitConverter.Convert(mat.SelectedThickness.AWJCuttingPressure, UnitType.Bar, metric ? UnitType.Bar : UnitType.PoundsPerSquareInch);
            }
            else
            {
                if (mac.Type == MachineType.WATER)
                    dr[DataStruct2.MatCuttingPressure] = UnitConverter.Convert(mac.WaterPressure, UnitType.Bar, metric ? UnitType.Bar : UnitType.PoundsPerSquareInch);
                else
                    dr[DataStruct2.MatCuttingPressure] = UnitConverter.Convert(mac.AWJPressure, UnitType.Bar, metric ? UnitType.Bar : UnitType.PoundsPerSquareInch);
            }
            // Abrasive flow follows its own by-machine flag, separate from the pressure flag
            // above, so one can come from the machine while the other comes from the material.
            if (mat.SelectedThickness.AWJCuttingAbrasiveFlowByMachine)
            {
                dr[DataStruct2.MatCuttingAbrasive] = UnitConverter.Convert(mac.AWJAbrasiveFlow, UnitType.Gram,UnitType.Minute,metric?UnitType.Gram:UnitType.USPound,UnitType.Minute);
            }
            else
            {
                dr[DataStruct2.MatCuttingAbrasive] = UnitConverter.Convert(mat.SelectedThickness.AWJCuttingAbrasiveFlow, UnitType.Gram, UnitType.Minute, metric ? UnitType.Gram : UnitType.USPound, UnitType.Minute);
            }
            // The mixing tube diameter in millimetres is formatted with three decimals.
            string mm = Format.RealToString(mac.AWJMixingTube, 3, true);
            // Converts millimetres to thousandths of an inch. Example: 0.762 mm / 25.4 × 1000 =
            // 30.
            string inch = Format.RealToString(mac.AWJMixingTube / 25.4 * 1000, 0, false);
            // Both sizes go into one string: millimetre value, MillimeterString, thousandths
            // value, InchString.
            dr[DataStruct2.MachineMixingTube] = mm + DataStruct2.MillimeterString + inch + DataStruct2.InchString;
            mm = Format.RealToString(mac.AWJOrifice, 3, true);
            // Orifices below 0.1 mm keep one decimal in thousandths. Example: 0.08 mm gives 3.1.
            inch = Format.RealToString(mac.AWJOrifice / 25.4 * 1000, mac.AWJOrifice < 0.1 ? 1 : 0, false);
            dr[DataStruct2.MachineOrifice] = mm + DataStruct2.MillimeterString + inch + DataStruct2.InchString;
            // The abrasive text uses the same two separators around the quality name and its
            // value, which is formatted with two decimals.
            dr[DataStruct2.MachineAbrasive] = mac.AWJAbrasiveQuality.Name + DataStruct2.MillimeterString + Format.RealToString(mac.AWJAbrasiveQuality.Value, 2, false) + DataStruct2.InchString;
            // The tool diameter is read in millimetres and becomes inches for imperial drawings.
            dr[DataStruct2.ToolDiameter] = UnitConverter.Convert(mac.ToolDiameter, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
        }
        // PLUS doesnt know the Cam2d entities, so we have to add it here manually
        public static void AddSheetPart(DataRow dr, EntityPart p, int copies, int sheetid)
        {
            // Fills one sheet-parts row for a part and its copy count on one sheet. The values
            // follow AddPart, but without the user fields and cut totals, and sheetid links the
            // row to its sheet.
            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            // The region is built from the part's original geometry and moved by the entity's
            // placement matrix, so its extents are those of the placed part.
            Region2d r = new Region2d(p.Part.Part.Original);
            r.Transform(p.Matrix);
            Extents2d ext = r.Extents;
            // The part is rendered at 800 pixels on its longer side. PartImage removes and then
            // restores the part's tools and operations while it draws.
            dr[DataStruct2.HeadImage] = PartImage(p, 800);
            dr[DataStruct2.Name] = p.Part.Part.Name;
            dr[DataStruct2.OriginalIdField] = sheetid;
            dr[DataStruct2.PartNameNum] = p.Part.Part.NameCount;
            // PartCopies holds the ordered quantity from the part, while the next column holds the
            // count on this sheet.
            dr[DataStruct2.PartCopies] = p.Part.Part.Quantity;
            dr[DataStruct2.ColPartSheetCopies] = copies;
            dr[DataStruct2.PartCustomer] = p.Part.Part.Customer;
            dr[DataStruct2.ColDate] = p.Part.Part.Date;
            dr[DataStruct2.PartDBIndex] = p.Part.Part.DBID;
            dr[DataStruct2.PartUnitWidth] = UnitConverter.Convert(ext.Width,UnitType.Millimeter,metric ? UnitType.Millimeter : UnitType.Inch);
            dr[DataStruct2.PartUnitHeight] = UnitConverter.Convert(ext.Height, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            dr[DataStruct2.PartUnitArea] = UnitConverter.Convert(r.Area, UnitType.SquareMillimeter, metric ? UnitType.SquareMeter : UnitType.SquareInch);
            dr[DataStruct2.PartUnitLength] = UnitConverter.Convert(r.Length, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            // Weight is area in square millimetres times thickness in millimetres times density,
            // scaled by 1e-9 to turn cubic millimetres into cubic metres. Example: 1,000,000 mm²
            // at 10 mm thick and 7850 kg/m³ gives 1e7 mm³, which is 0.01 m³ or 78.5 kg.
            dr[DataStruct2.PartUnitWeight] = UnitConverter.Convert(r.Area * mat.Thickness * mat.Density * 1e-9, UnitType.KiloGram, metric ? UnitType.KiloGram : UnitType.USPound);
            // The total columns use the bounding extents rather than the region. A 100 × 50 mm box
            // gives 5000 mm², stored as 0.005 m² whatever holes the part has.
            dr[DataStruct2.PartTotArea] = UnitConverter.Convert(ext.Area, UnitType.SquareMillimeter, metric ? UnitType.SquareMeter : UnitType.SquareInch);
            dr[DataStruct2.PartTotLength] = UnitConverter.Convert(ext.Length, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            dr[DataStruct2.PartTotWeight] = UnitConverter.Convert(ext.Area * mat.Thickness * mat.Density * 1e-9, UnitType.KiloGram, metric ? UnitType.KiloGram : UnitType.USPound);
            // The node count is the number of polygons in the region, outline and holes together.
            dr[DataStruct2.PartNodeCount] = r.Polys.Count;
            // Sheet totals multiply by copies. Four copies of a 0.002 m² part give 0.008 m².
            dr[DataStruct2.SheetPartTotArea] = UnitConverter.Convert(copies * r.Area, UnitType.SquareMillimeter, metric ? UnitType.SquareMeter : UnitType.SquareInch);
            dr[DataStruct2.SheetPartTotLength] = UnitConverter.Convert(copies * r.Length, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            dr[DataStruct2.SheetPartTotWeight] = UnitConverter.Convert(copies * r.Area * mat.Thickness * mat.Density * 1e-9, UnitType.KiloGram, metric ? UnitType.KiloGram : UnitType.USPound);
        }
        /// <summary>
        /// Fills one parts row for a part and its copy count. It adds the user fields and the cut
        /// and used totals to the values that AddSheetPart writes.
        /// </summary>
        public static void AddPart(DataRow dr, EntityPart p, int copies)
        {
            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            // The region is built from the part's original geometry and moved by the placement
            // matrix, so the sizes match the part as it lies in the drawing.
            Region2d r = new Region2d(p.Part.Part.Original);
            r.Transform(p.Matrix);
            Extents2d ext = r.Extents;
            dr[DataStruct2.HeadImage] = PartImage(p, 800);
            dr[DataStruct2.Name] = p.Part.Part.Name;
            dr[DataStruct2.PartNameNum] = p.Part.Part.NameCount;
            dr[DataStruct2.PartCopies] = p.Part.Part.Quantity;
            dr[DataStruct2.ColPartSheetCopies] = copies;
            dr[DataStruct2.PartCustomer] = p.Part.Part.Customer;
            // The five user fields are copied as they are. AddOrganizer can later overwrite
            // customer, name, ordered quantity and date from the database.
            dr[DataStruct2.User1] = p.Part.Part.User1;
            dr[DataStruct2.User2] = p.Part.Part.User2;
            dr[DataStruct2.User3] = p.Part.Part.User3;
            dr[DataStruct2.User4] = p.Part.Part.User4;
            dr[DataStruct2.User5] = p.Part.Part.User5;
            dr[DataStruct2.ColDate] = p.Part.Part.Date;
            dr[DataStruct2.PartDBIndex] = p.Part.Part.DBID;
            dr[DataStruct2.PartUnitWidth] = UnitConverter.Convert(ext.Width,UnitType.Millimeter,metric ? UnitType.Millimeter : UnitType.Inch);
            dr[DataStruct2.PartUnitHeight] = UnitConverter.Convert(ext.Height, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            dr[DataStruct2.PartUnitArea] = UnitConverter.Convert(r.Area, UnitType.SquareMillimeter, metric ? UnitType.SquareMeter : UnitType.SquareInch);
            dr[DataStruct2.PartUnitLength] = UnitConverter.Convert(r.Length, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            dr[DataStruct2.PartUnitWeight] = UnitConverter.Convert(r.Area * mat.Thickness * mat.Density * 1e-9, UnitType.KiloGram, metric ? UnitType.KiloGram : UnitType.USPound);
            dr[DataStruct2.PartTotArea] = UnitConverter.Convert(ext.Area, UnitType.SquareMillimeter, metric ? UnitType.SquareMeter : UnitType.SquareInch);
            dr[DataStruct2.PartTotLength] = UnitConverter.Convert(ext.Length, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            dr[DataStruct2.PartTotWeight] = UnitConverter.Convert(ext.Area * mat.Thickness * mat.Density * 1e-9, UnitType.KiloGram, metric ? UnitType.KiloGram : UnitType.USPound);
            dr[DataStruct2.PartNodeCount] = r.Polys.Count;
            dr[DataStruct2.SheetPartTotArea] = UnitConverter.Convert(copies * r.Area, UnitType.SquareMillimeter, metric ? UnitType.SquareMeter : UnitType.SquareInch);
            dr[DataStruct2.SheetPartTotLength] = UnitConverter.Convert(copies * r.Length, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            dr[DataStruct2.SheetPartTotWeight] = UnitConverter.Convert(copies * r.Area * mat.Thickness * mat.Density * 1e-9, UnitType.KiloGram, metric ? UnitType.KiloGram : UnitType.USPound);

            // The cut values come from the region's first polygon alone. With an empty region
            // these columns and the used totals stay DBNull.
            if (r.Count > 0)
            {
                dr[DataStruct2.ProdCutArea] = UnitConverter.Convert(r[0].Area, UnitType.SquareMillimeter, metric ? UnitType.SquareMeter : UnitType.SquareInch);
                dr[DataStruct2.ProdCutLength] = UnitConverter.Convert(r[0].Length, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
                dr[DataStruct2.ProdCutWeight] = UnitConverter.Convert(r[0].Area * mat.Thickness * mat.Density * 1e-9, UnitType.KiloGram, metric ? UnitType.KiloGram : UnitType.USPound);

                // The used totals multiply the first polygon's values by copies. Three copies of a
                // 0.01 m² outline give 0.03 m².
                dr[DataStruct2.PartTotUsedArea] = UnitConverter.Convert(copies * r[0].Area, UnitType.SquareMillimeter, metric ? UnitType.SquareMeter : UnitType.SquareInch);
                dr[DataStruct2.PartTotUsedLength] = UnitConverter.Convert(copies * r[0].Length, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
                dr[DataStruct2.PartTotUsedWeight] = UnitConverter.Convert(copies * r[0].Area * mat.Thickness * mat.Density * 1e-9, UnitType.KiloGram, metric ? UnitType.KiloGram : UnitType.USPound);
            }

        }
        /// <summary>
        /// Fills one sim info row from a part's simulation result: per-copy averages, sheet-part
        /// values, undivided totals, and costs both per copy and in total.
        /// </summary>
        public static void AddPartInfo(DataRow dr, SimNodePartInfo pi)
        {
            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            // Holding the copy count as a double makes every division below floating-point, so
            // averages keep their fractions.
            double copies = pi.Copies;
            // All per-part values divide by Copies, which is held as a double. A zero copy count
            // therefore gives Infinity or NaN instead of throwing, and a cast of that to int
            // inside the time lines produces an undefined value.
            dr[DataStruct2.PartPierceCount] = pi.PierceCount / copies;
            // Simulation times arrive in milliseconds. They are scaled to seconds and truncated to
            // whole seconds before becoming a TimeSpan. Example: 125,900 ms over 2 copies gives
            // 62.95 s, which is stored as 62 s.
            dr[DataStruct2.JobPiercingTime] = TimeSpan.FromSeconds((int)(pi.PiercingTime * 0.001 / copies));
            dr[DataStruct2.JobRapidTime] = TimeSpan.FromSeconds((int)(pi.RapidTime * 0.001 / copies));
            dr[DataStruct2.JobHandlingTime] = TimeSpan.FromSeconds((int)(pi.HandlingTime * 0.001 / copies));
            dr[DataStruct2.JobOther1Time] = TimeSpan.FromSeconds((int)(pi.Other1Time * 0.001 / copies));
            dr[DataStruct2.JobOther2Time] = TimeSpan.FromSeconds((int)(pi.Other2Time * 0.001 / copies));
            dr[DataStruct2.JobOther3Time] = TimeSpan.FromSeconds((int)(pi.Other3Time * 0.001 / copies));
            dr[DataStruct2.JobMarkingTime] = TimeSpan.FromSeconds((int)(pi.MarkingTime * 0.001 / copies));
            dr[DataStruct2.JobCuttingTime] = TimeSpan.FromSeconds((int)(pi.CuttingTime * 0.001 / copies));
            dr[DataStruct2.JobDrillTime] = TimeSpan.FromSeconds((int)(pi.DrillTime * 0.001 / copies));
            dr[DataStruct2.JobSensorTime] = TimeSpan.FromSeconds((int)(pi.SensorTime * 0.001 / copies));
            dr[DataStruct2.JobTotalTime] = TimeSpan.FromSeconds((int)(pi.TotalTime * 0.001 / copies));
            // Hours are kept as an untruncated double, so they can differ slightly from the
            // truncated TimeSpan in the row above. Example: 7,200,000 ms over 1 copy gives 2.0
            // hours.
            dr[DataStruct2.JobTotalHours] = (pi.TotalTime * 0.001 / copies) / 3600.0;
            // Lengths per copy are converted from millimetres to inches for imperial drawings.
            dr[DataStruct2.JobRapidLength] = UnitConverter.Convert(pi.RapidLength / copies, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            dr[DataStruct2.JobCuttingLength] = UnitConverter.Convert(pi.CuttingLength / copies, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            dr[DataStruct2.JobMarkingLength] = UnitConverter.Convert(pi.MarkingLength / copies, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            dr[DataStruct2.JobPiercingLength] = UnitConverter.Convert(pi.PiercingLength / copies, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            // These sheet-part values divide by CopiesSingle rather than Copies, so they follow a
            // different copy count than the per-part columns above.
            dr[DataStruct2.SheetPartTotTime] = TimeSpan.FromSeconds((int)(pi.TotalTime * 0.001 / (pi.CopiesSingle)));
            dr[DataStruct2.SheetPartTotCuttingLength] = UnitConverter.Convert(pi.CuttingLength / (pi.CopiesSingle), UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            // Multiplies the per-single length by the total copy count. With CuttingLength 6000
            // mm, CopiesSingle 3 and Copies 4, the result is 2000 × 4 = 8000 mm.
            dr[DataStruct2.SheetPartAllCuttingLength] = UnitConverter.Convert(copies * (pi.CuttingLength / (pi.CopiesSingle)), UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);


            // The Tot columns keep the simulation totals undivided, so they cover all copies.
            dr[DataStruct2.TotPierceCount] = pi.PierceCount;
            dr[DataStruct2.TotPiercingTime] = TimeSpan.FromSeconds((int)(pi.PiercingTime * 0.001));
            dr[DataStruct2.TotRapidTime] = TimeSpan.FromSeconds((int)(pi.RapidTime * 0.001));
            dr[DataStruct2.TotHandlingTime] = TimeSpan.FromSeconds((int)(pi.HandlingTime * 0.001));
            dr[DataStruct2.TotOther1Time] = TimeSpan.FromSeconds((int)(pi.Other1Time * 0.001));
            dr[DataStruct2.TotOther2Time] = TimeSpan.FromSeconds((int)(pi.Other2Time * 0.001));
            dr[DataStruct2.TotOther3Time] = TimeSpan.FromSeconds((int)(pi.Other3Time * 0.001));
            dr[DataStruct2.TotMarkingTime] = TimeSpan.FromSeconds((int)(pi.MarkingTime * 0.001));
            dr[DataStruct2.TotCuttingTime] = TimeSpan.FromSeconds((int)(pi.CuttingTime * 0.001));
            dr[DataStruct2.TotDrillTime] = TimeSpan.FromSeconds((int)(pi.DrillTime * 0.001));
            dr[DataStruct2.TotSensorTime] = TimeSpan.FromSeconds((int)(pi.SensorTime * 0.001));
            dr[DataStruct2.TotTotalTime] = TimeSpan.FromSeconds((int)(pi.TotalTime * 0.001));
            // Total hours come from milliseconds: 5,400,000 ms gives 1.5 hours.
            dr[DataStruct2.TotTotalHours] = (pi.TotalTime * 0.001) / 3600.0;
            dr[DataStruct2.TotRapidLength] = UnitConverter.Convert(pi.RapidLength, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            dr[DataStruct2.TotCuttingLength] = UnitConverter.Convert(pi.CuttingLength, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            dr[DataStruct2.TotMarkingLength] = UnitConverter.Convert(pi.MarkingLength, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            dr[DataStruct2.TotPiercingLength] = UnitConverter.Convert(pi.PiercingLength, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);

            // Each cost is stored once per copy and once as the total. Example: a cut cost of 90
            // over 3 copies stores 30 here and 90 in TotCutCost.
            dr[DataStruct2.CutCost] = pi.CutCost/copies;
            dr[DataStruct2.MatCost] = pi.MatCost/copies;
            dr[DataStruct2.TotMatCost] = pi.MatCost;
            dr[DataStruct2.HandlingCost] = pi.HandlingCost/copies;
            dr[DataStruct2.TotHandlingCost] = pi.HandlingCost;
            dr[DataStruct2.OtherCost1] = pi.OtherCost1/copies;
            dr[DataStruct2.TotOtherCost1] = pi.OtherCost1;
            dr[DataStruct2.OtherCost2] = pi.OtherCost2/copies;
            dr[DataStruct2.TotOtherCost2] = pi.OtherCost2;
            dr[DataStruct2.OtherCost3] = pi.OtherCost3/copies;
            dr[DataStruct2.TotOtherCost3] = pi.OtherCost3;
            // TotCost holds the per-copy total cost, and TotTotCost below holds the full total.
            dr[DataStruct2.TotCost] = pi.TotCost/copies;
            
            dr[DataStruct2.TotCutCost] = pi.CutCost;
            dr[DataStruct2.TotTotCost] = pi.TotCost;
        }
        /// <summary>
        /// Fills one organizer row with placeholder values, then overwrites them with the shared
        /// project database's record for the part when there is one. It also updates the linked
        /// parts row.
        /// </summary>
        public static void AddOrganizer(DataRow dr, EntityPart p, DataRow drp)
        {
            // Strings start as the ignore value and numbers as -1, so a template can tell that no
            // database values were found.
            dr[DataStruct2.NestID] = Core.Ignore;
            dr[DataStruct2.PartDBIndex] = -1;
            dr[DataStruct2.NestIndex] = -1;
            dr[DataStruct2.TotalNestOptions] = -1;
            dr[DataStruct2.TableMaterial] = Core.Ignore;
            dr[DataStruct2.Quality] = Core.Ignore;
            dr[DataStruct2.QualityThickness] = -1;
            dr[DataStruct2.TableMachine] = Core.Ignore;
            dr[DataStruct2.MachinePostDefined] = -1;
            // The last-changed time is the time the report is built until the database supplies
            // one.
            dr[DataStruct2.PartLastChanged] = DateTime.Now;
            dr[DataStruct2.HasBeenEdited] = false;
            dr[DataStruct2.PartParentId] = -1;
            dr[DataStruct2.PartUnitWeight] = -1.0;


            // Without the shared project file the placeholder values above remain: -1 for numbers
            // and the ignore value for strings.
            if (!File.Exists(CoreAPI.PathShared + @"\" + Core.FileProject))
                return;
            // Fetch from org database
            if (p.Part.Part.DBID >= 0)
            {
                // The project database is opened once for each part that has an id.
                DBSQLite3 orgdb = DBSQLite3.Create(CoreAPI.PathShared + @"\" + Core.FileProject);
                // The query is the PartsWhere text followed by the part's database id.
                var dr2 = orgdb.Select(DataStruct2.PartsWhere + p.Part.Part.DBID.ToString());
                // The extended info names are read again for every part, so they match the project
                // as it is now.
                List<Row> exts = orgdb.Select(DataStruct2.PartInfoSelect);
                if (dr2.Count > 0)
                {        
                    // The parts row's customer, name and ordered quantity are replaced by the
                    // database values, which is why the parts row is passed in as well.
                    drp[DataStruct2.PartCustomer] = dr2[0].AsString(DataStruct2.ImportPartCustomerCol);
                    drp[DataStruct2.Name] = dr2[0].AsString(DataStruct2.ImportPartNameCol);
                    drp[DataStruct2.PartCopies] = dr2[0].AsInt(DataStruct2.ImportPartPartCopiesCol);

                    dr[DataStruct2.NestID] = dr2[0].AsString(DataStruct2.MatNameCol);
                    dr[DataStruct2.PartDBIndex] = dr2[0].AsInt(DataStruct2.ImportPartIdCol);
                    dr[DataStruct2.NestIndex] = dr2[0].AsInt(DataStruct2.ImportPartInviCopiesCol);
                    dr[DataStruct2.TotalNestOptions] = dr2[0].AsInt(DataStruct2.ImportPartTotalInviCopiesCol);
                    dr[DataStruct2.TableMaterial] = dr2[0].AsString(DataStruct2.ImportPartMatCol);
                    dr[DataStruct2.Quality] = dr2[0].AsString(DataStruct2.ImportPartQualCol);
                    dr[DataStruct2.QualityThickness] = dr2[0].AsDouble(DataStruct2.ImportPartThickCol);
                    dr[DataStruct2.TableMachine] = dr2[0].AsString(DataStruct2.MacNameCol);
                    dr[DataStruct2.MachinePostDefined] = dr2[0].AsInt(DataStruct2.ImportPartPOSTCol);
                    // The import date goes to the parts row, converted with FromBorlandDate, and
                    // the modified date goes to the organizer row the same way.
                    drp[DataStruct2.ColDate] = OrganizerForm.FromBorlandDate(dr2[0].AsDouble(DataStruct2.ImportPartArvikaDateCol));
                    dr[DataStruct2.PartLastChanged] = OrganizerForm.FromBorlandDate(dr2[0].AsDouble(DataStruct2.ImportPartModifiedCol));
                    // The edited flag is true only when the database value is exactly 1.
                    dr[DataStruct2.HasBeenEdited] =  dr2[0].AsInt(DataStruct2.ImportPartEditedCol) == 1;
                    dr[DataStruct2.PartParentId] = dr2[0].AsInt(DataStruct2.ImportPartParentIdCol);
                    dr[DataStruct2.PartUnitWeight] = dr2[0].AsDouble(DataStruct2.ImportPartQtyWeightCol);
                }
                if (dr2.Count > 0)
                {
                    foreach (var d in exts)
                    {
                        string key = d.AsString(DataStruct2.ImportPartNameCol);
                        // The value is looked up by the extended info name, so the columns created
                        // in CreateOrganizerTable must match the project at report time.
                        string value = dr2[0][key].ToString();
                        dr[DataStruct2.ExtendedPrefix+key] = dr2[0][key].ToString();
                    }
                }
                
            }
        }
        /// <summary>
        /// Adds one all-parts row for each entity that is an EntityPart and skips the rest. There
        /// is no grouping, so each placed instance gets its own row.
        /// </summary>
        public static void AddAllParts(DataSet s, List<LinkListNode<Entity>> parts)
        {
            DataTable t2 = s.Tables[DataStruct2.TableAllParts];
            foreach (var ent in parts)
            {
                EntityPart ep = ent.Data as EntityPart;
                if (ep != null)
                    AddAllPart(t2.Rows.Add(), ep);
            }
        }
        /// <summary>
        /// Adds one all-parts row for each non-null part in the list, in list order.
        /// </summary>
        public static void AddAllParts(DataSet s, List<EntityPart> parts)
        {
            DataTable t2 = s.Tables[DataStruct2.TableAllParts];
            foreach (var ent in parts)
            {
                if (ent != null)
                    AddAllPart(t2.Rows.Add(), ent);
            }
        }

        /// <summary>
        /// Groups the entities with CountParts. Each group gives one parts row, one organizer row
        /// and one empty sim info row. The subroutines of all group representatives are then
        /// listed.
        /// </summary>
        public static void AddParts(DataSet s, List<LinkListNode<Entity>> parts)
        {
            DataTable t1 = s.Tables[DataStruct2.TableParts];
            DataTable t2 = s.Tables[DataStruct2.TableOrganizer];
            DataTable t3 = s.Tables[DataStruct2.TableSimInfo];
            List<EntityPart> eps = new List<EntityPart>();
            // Each group's First is the part used for the row, and Second holds the instances
            // counted into it.
            var ps = CamAPI.CountParts(parts);
            foreach (var kv in ps)
            {
                EntityPart ep = kv.First;
                eps.Add(ep);
                // The parts row is added before the organizer and sim info rows, because their
                // constrained relations need the parent id to exist.
                DataRow dr = t1.Rows.Add();
                DataRow dr2 = t2.Rows.Add();
                // The sim info row is added to keep the auto-increment ids in line with the parts
                // rows, even though it stays empty.
                t3.Rows.Add();
                int cnt = 0;
                foreach (var p in kv.Second)
                {
                    // The sheet copy count is the total number of tools across all instances of
                    // this part.
                    cnt += p.Tools.Count;
                }
                // The summed tool count becomes the copies value. Two instances with 2 and 3 tools
                // give 5 copies.
                AddPart(dr, ep, cnt);
                // The organizer step runs after AddPart, so database values overwrite the ones
                // AddPart wrote into the parts row.
                AddOrganizer(dr2, ep, dr);
            }
            // The subroutines table is filled from the parts of this call only.
            AddExtSubs(s, eps);
        }
        /// <summary>
        /// Fills one all-parts row with the same geometry values as AddPart, minus the copy counts,
        /// sheet totals and used totals.
        /// </summary>
        static void AddAllPart(DataRow dr, EntityPart p)
        {
            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            Region2d r = new Region2d(p.Part.Part.Original);
            r.Transform(p.Matrix);
            Extents2d ext = r.Extents;
            
            dr[DataStruct2.HeadImage] = PartImage(p, 800);
            dr[DataStruct2.Name] = p.Part.Part.Name;
            dr[DataStruct2.PartNameNum] = p.Part.Part.NameCount;
            dr[DataStruct2.PartCopies] = p.Part.Part.Quantity;
            dr[DataStruct2.PartCustomer] = p.Part.Part.Customer;
            dr[DataStruct2.User1] = p.Part.Part.User1;
            dr[DataStruct2.User2] = p.Part.Part.User2;
            dr[DataStruct2.User3] = p.Part.Part.User3;
            dr[DataStruct2.User4] = p.Part.Part.User4;
            dr[DataStruct2.User5] = p.Part.Part.User5;
            dr[DataStruct2.ColDate] = p.Part.Part.Date;
            dr[DataStruct2.PartDBIndex] = p.Part.Part.DBID;
            dr[DataStruct2.PartUnitWidth] = UnitConverter.Convert(ext.Width,UnitType.Millimeter,metric ? UnitType.Millimeter : UnitType.Inch);
            dr[DataStruct2.PartUnitHeight] = UnitConverter.Convert(ext.Height, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            dr[DataStruct2.PartUnitArea] = UnitConverter.Convert(r.Area, UnitType.SquareMillimeter, metric ? UnitType.SquareMeter : UnitType.SquareInch);
            dr[DataStruct2.PartUnitLength] = UnitConverter.Convert(r.Length, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            dr[DataStruct2.PartUnitWeight] = UnitConverter.Convert(r.Area * mat.Thickness * mat.Density * 1e-9, UnitType.KiloGram, metric ? UnitType.KiloGram : UnitType.USPound);
            dr[DataStruct2.PartTotArea] = UnitConverter.Convert(ext.Area, UnitType.SquareMillimeter, metric ? UnitType.SquareMeter : UnitType.SquareInch);
            dr[DataStruct2.PartTotLength] = UnitConverter.Convert(ext.Length, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            dr[DataStruct2.PartTotWeight] = UnitConverter.Convert(ext.Area * mat.Thickness * mat.Density * 1e-9, UnitType.KiloGram, metric ? UnitType.KiloGram : UnitType.USPound);
            dr[DataStruct2.PartNodeCount] = r.Polys.Count;

            if (r.Count > 0)
            {
                dr[DataStruct2.ProdCutArea] = UnitConverter.Convert(r[0].Area, UnitType.SquareMillimeter, metric ? UnitType.SquareMeter : UnitType.SquareInch);
                dr[DataStruct2.ProdCutLength] = UnitConverter.Convert(r[0].Length, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
                dr[DataStruct2.ProdCutWeight] = UnitConverter.Convert(r[0].Area * mat.Thickness * mat.Density * 1e-9, UnitType.KiloGram, metric ? UnitType.KiloGram : UnitType.USPound);
            }
        }
        /// <summary>
        /// Adds parts from simulation results: one parts, one organizer and one sim info row for
        /// each entry, so the auto-increment ids stay in step.
        /// </summary>
        public static void AddParts(DataSet s, List<SimNodePartInfo> pinfo)
        {
            DataTable t1 = s.Tables[DataStruct2.TableParts];
            DataTable t2 = s.Tables[DataStruct2.TableOrganizer];
            DataTable t3 = s.Tables[DataStruct2.TableSimInfo];
            List<EntityPart> eps = new List<EntityPart>();
            foreach (SimNodePartInfo spi in pinfo)
            {
                eps.Add(spi.Part);
                DataRow dr = t1.Rows.Add();
                DataRow dr2 = t2.Rows.Add();
                DataRow dr3 = t3.Rows.Add();
                // The simulation copy count is used as the copies value for the parts row.
                AddPart(dr, spi.Part, spi.Copies);
                AddOrganizer(dr2, spi.Part, dr);
                AddPartInfo(dr3, spi);
            }
            AddExtSubs(s, eps);
        }
        /// <summary>
        /// Uses calcutil and calcinventory but passes no drawing, so the sheet's cost and total
        /// cost columns are 0 on this path.
        /// </summary>
        public static void AddSheet(DataSet s, EntitySheet sht)
        {
            AddSheet(s.Tables[DataStruct2.TableSheet].Rows.Add(), sht, true, null, true);
        }
        /// <summary>
        /// Adds one sheets row for each entity that is an EntitySheet and skips every other kind.
        /// </summary>
        public static void AddSheets(DataSet s, List<LinkListNode<Entity>> ents)
        {
            foreach (var ent in ents)
            {
                if (ent.Data is EntitySheet) AddSheet(s, (EntitySheet)ent.Data);
            }
        }
        public static void AddSheet(DataRow dr, EntitySheet sht, bool calcutil = true, Drawing drw = null, bool calcinventory = false)
        {
            // Sheet files are collected in a static list that is cleared only by CreateDataset.
            // Adding sheets without recreating the dataset accumulates documents across reports.
            foreach (string s in sht.Files) AttachedSheetDocuments.Add(s);

            // The row has already been added before this call, so the index equals this sheet's
            // one-based position in the table. That index becomes OriginalIdField, which the
            // sheet-parts rows and the sheet-to-sheet relation use as the link.
            int index = dr.Table.Rows.Count;
            // When calcutil is false, utilisation, usage and part count stay 0 and the used
            // extents stay empty.
            double util = 0, usage = 0;
            int partcount = 0;
            double usedarea = 0;
            Extents2d used = new Extents2d();
            if (calcutil)
            {
                // Utils returns the part count, the placed part area in square millimetres and the
                // extents of the used region.
                sht.Utils(out partcount, out usedarea, out used);
                // Utilisation is the part area placed on the sheet divided by the full sheet area.
                // Usage divides the same area only by the bounding box of the used region.
                // Example: 0.6 m² of parts on a 1.5 m² sheet gives 40 % utilisation; with a 1.0 m²
                // used box it gives 60 % usage.
                util = usedarea / sht.Geometry.Area;
                // Usage stays 0 when there are no parts and no valid used extents, which avoids
                // dividing by an empty box.
                if (used.Valid)
                    usage = usedarea / used.Area;
            }

            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;
            // A drawing that is passed in overrides both the unit system and the material and
            // machine of the current drawing.
            if (drw != null)
                metric = drw.Variables.UnitSystem == UnitSystem.Metric;
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            if (drw != null)
            {
                CAMVariables cvar = drw.DrawingObjects[DataStruct2.ObjectVariables] as CAMVariables;
                mat = cvar.Mat2;
                mac = cvar.Mac2;
            }
            Region2d r = new Region2d(sht.Geometry);
            Extents2d ext = r.Extents;
            List<Entity> wents = new List<Entity>();
            wents.Add(sht);
            // The sheet is rendered alone at 1000 pixels on its longer side.
            dr[DataStruct2.HeadImage] = ReportImage(wents, 1000);
            dr[DataStruct2.Name] = sht.Name;
            dr[DataStruct2.OriginalIdField] = index;
            dr[DataStruct2.PartCopies] = sht.Quantity;
            dr[DataStruct2.SheetCollarWidth] = UnitConverter.Convert(sht.CollarWidth, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            dr[DataStruct2.PartUnitWidth] = UnitConverter.Convert(ext.Width, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            dr[DataStruct2.PartUnitHeight] = UnitConverter.Convert(ext.Height, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            // The full width and height come from the used extents given by Utils, not from the
            // sheet outline.
            dr[DataStruct2.SheetFullWidth] = UnitConverter.Convert(used.Width, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            dr[DataStruct2.SheetFullHeight] = UnitConverter.Convert(used.Height, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            // The sheet area comes from the sheet region; weight is area times thickness times
            // density, scaled by 1e-9 as in the part rows.
            dr[DataStruct2.PartUnitArea] = UnitConverter.Convert(r.Area, UnitType.SquareMillimeter, metric ? UnitType.SquareMeter : UnitType.SquareInch);
            dr[DataStruct2.PartUnitWeight] = UnitConverter.Convert(r.Area * mat.Thickness * mat.Density * 1e-9, UnitType.KiloGram, metric ? UnitType.KiloGram : UnitType.USPound);
            // The sheet value is only computed when a drawing is given. Otherwise cost and total
            // cost are reported as 0.
            dr[DataStruct2.Cost] = drw != null ? sht.GetSheetValue(mat, mac) : 0;
            double costperkg = sht.UseCostPerKg ? sht.CostPerKg : 0;
            dr[DataStruct2.CostPerMeter] = costperkg;
            // The cost per pound: a cost of 10 per kg becomes 4.54 in this column.
            dr[DataStruct2.CostPerFoot] = costperkg / 2.20462262;
            // The totals multiply by the sheet quantity. Three sheets of 1.5 m² give 4.5 m².
            dr[DataStruct2.TotSheetArea] = UnitConverter.Convert(r.Area * sht.Quantity, UnitType.SquareMillimeter, metric ? UnitType.SquareMeter : UnitType.SquareInch);
            dr[DataStruct2.TotSheetWeight] = UnitConverter.Convert(sht.Quantity*r.Area * mat.Thickness * mat.Density * 1e-9, UnitType.KiloGram, metric ? UnitType.KiloGram : UnitType.USPound);
            dr[DataStruct2.TotSheetCost] = drw != null ? sht.Quantity*sht.GetSheetValue(mat, mac) : 0;
            dr[DataStruct2.FilterComment] = sht.Info;
            dr[DataStruct2.Storage] = sht.Storage;
            dr[DataStruct2.Reference] = sht.Reference;
            // The ratios are stored as percentages, so 0.4 becomes 40.
            dr[DataStruct2.YieldPercentage] = util * 100;
            dr[DataStruct2.PartForceYieldPercentage] = usage * 100;
            dr[DataStruct2.TableParts] = partcount;
            // The ScrapTotArea column receives the placed part area from Utils, converted like the
            // other areas.
            dr[DataStruct2.ScrapTotArea] = UnitConverter.Convert(usedarea, UnitType.SquareMillimeter, metric ? UnitType.SquareMeter : UnitType.SquareInch);
            dr[DataStruct2.MaterialName] = mat.Name;
            dr[DataStruct2.Quality] = mat.SelectedQuality.Name;
            dr[DataStruct2.Thickness] = UnitConverter.Convert(mat.Thickness, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            if (calcinventory)
            {
                double used2, unused, scrap;
                // CalcSheetInventory returns three areas in square millimetres. Their weights use
                // density times thickness times 1e-9, the same scale as the part weights.
                sht.CalcSheetInventory(out used2, out unused, out scrap);

                dr[DataStruct2.SheetInvTotArea] = UnitConverter.Convert(used2, UnitType.SquareMillimeter, metric ? UnitType.SquareMeter : UnitType.SquareInch);
                dr[DataStruct2.SheetInvTotUsedArea] = UnitConverter.Convert(unused, UnitType.SquareMillimeter, metric ? UnitType.SquareMeter : UnitType.SquareInch);
                dr[DataStruct2.SheetInvTotUnusedArea] = UnitConverter.Convert(scrap, UnitType.SquareMillimeter, metric ? UnitType.SquareMeter : UnitType.SquareInch);

                dr[DataStruct2.SheetInvTotWeight] = UnitConverter.Convert(used2 * mat.Density * mat.Thickness * 1E-9, UnitType.KiloGram, metric ? UnitType.KiloGram : UnitType.USPound);
                dr[DataStruct2.SheetInvTotUsedWeight] = UnitConverter.Convert(unused * mat.Density * mat.Thickness * 1E-9, UnitType.KiloGram, metric ? UnitType.KiloGram : UnitType.USPound);
                dr[DataStruct2.SheetInvTotUnusedWeight] = UnitConverter.Convert(scrap * mat.Density * mat.Thickness * 1E-9, UnitType.KiloGram, metric ? UnitType.KiloGram : UnitType.USPound);
            }

            var eps = new List<EntityPart>();
            // FindAllPartsOnSheet returns pairs of a part and its count on the sheet, and it also
            // fills eps with the parts it found.
            var pts = CamAPI.FindAllPartsOnSheet(sht, false, eps);

            DataTable t1 = dr.Table.DataSet.Tables[DataStruct2.TableSheetParts];
            // The union starts empty and only gets the part outlines added in the loop below.
            Region2d all = new Region2d(); // union all parts to find scrap

            // Any part between the union exterior and the edge of the shet is a scrap
            foreach (EntityPart p in eps)
            {
                foreach (Poly2d po in p.ToRegionAll(0.1))
                {
                    // Only closed counter clockwise polys (the outlines) are added to the union, so the
                    // scrap subtraction below uses the outer part boundaries.
                    if (po.Closed && po.Direction == Direction.CCW)
                        all.Add(po);
                    
                }
            }

            // One sheet-parts row is added for each pair, with the count as sheet copies and index
            // as the link back to this sheet.
            foreach (var p in pts) AddSheetPart(t1.Rows.Add(), p.First, p.Second, index);
            all = all.Flatten(0.1);
            r = r.Flatten(0.1);
            // Scrap is the flattened sheet region minus the union of all part outlines. Both
            // regions are flattened at the same 0.1 tolerance before the Clipper subtraction.
            all = ClipperBoolean.Subtract(r, all);

            dr[DataStruct2.ScrapArea] = UnitConverter.Convert(all.Area, UnitType.SquareMillimeter, metric ? UnitType.SquareMeter : UnitType.SquareInch);
            dr[DataStruct2.ScrapWeight] = UnitConverter.Convert(all.Area * mat.Thickness * mat.Density * 1e-9, UnitType.KiloGram, metric ? UnitType.KiloGram : UnitType.USPound);
        }

        /// <summary>
        /// Lists each subroutine name used by the given parts in the subroutines table, one row per
        /// name.
        /// </summary>
        public static void AddExtSubs(DataSet s, List<EntityPart> prts)
        {
            DataTable t1 = s.Tables[DataStruct2.TableExtSub];
            // A set is used so that each subroutine name is listed once across all parts.
            Set<string> subs = new Set<string>();
            foreach (var p in prts)
            {
                // Each operation of each part is checked. Only point operations of type Subroutine
                // count, and their Attribute is used as the name.
                for(int i=0;i<p.Part.OperationsCount;i++)
                {
                    PrepBase pb = p.Part.OperationsGet(i);
                    if (pb is PrepPoint)
                    {
                        PrepPoint pp = pb as PrepPoint;
                       
                        if (pp.Type == PointType.Subroutine)
                            subs.Add(pp.Attribute);
                    }
                }
            }
            // Rows are added in the order the set yields its names.
            foreach (var sub in subs)
            {
                DataRow dr = t1.Rows.Add();
                dr[DataStruct2.Name] = sub;
            }
        }
        /// <summary>
        /// Lists the tool sets used by the simulation in the tools table.
        /// </summary>
        public static void AddTools(DataSet s, SimNodeInfo info)
        {
            DataTable t1 = s.Tables[DataStruct2.TableTools];
            List<string> tools = new List<string>();
            foreach (string t in info.ToolSets)
            {
                // Duplicates are removed and first-seen order is kept. ["A", "B", "A"] becomes
                // ["A", "B"].
                if (!tools.Contains(t)) tools.Add(t);
            }
            
            // When there is a single tool set without a plus sign, one row is added, and it is
            // left empty if the name starts with the generic tool set prefix. Otherwise each
            // distinct set gets a row, and generic names are shown only as the prefix.
            if (tools.Count == 1 && !tools[0].Contains("+"))
            {
                DataRow dr = t1.Rows.Add();              
                // info.ToolSets[0] is the same text as tools[0], because the first entry is always
                // kept. A single set "A" gives one row "A"; a single set "A+B" goes to the branch
                // below and also gives one row.
                if (!tools[0].StartsWith(Core.Toolset))  dr[DataStruct2.ToolSet] = info.ToolSets[0];               
            }
            else
            {
                foreach (string t in tools)
                {
                    DataRow dr = t1.Rows.Add();
                    
                    if (t.StartsWith(Core.Toolset) && !t.Contains("+"))
                        dr[DataStruct2.ToolSet] = Core.Toolset;
                    else
                        dr[DataStruct2.ToolSet] = t;
                }
            }
        }
        /// <summary>
        /// Fills the job row for a cut order: a picture of the area around it, NC file details,
        /// simulation times and lengths, part areas and weights, and feeds.
        /// </summary>
        public static void AddJob(DataSet ds, SimNodeInfo info, EntityCutOrder co)
        {            
            string nc = co.NCFile;
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;

           // Sand weight comes from the simulation info and is converted to pounds for imperial
           // drawings further down.
           double sw = CommandProcess2.CalcSandWeight(info);
            DataRow dr = ds.Tables[DataStruct2.TableJob].Rows.Add();
            EntitySheet es = CommandProcess2.GetSheet(co);
            // The job's own sheet is added to the sheet table as part of building the job row.
            if (es != null) 
			{	
				AddSheet(ds, es);
			}
            // The tile extents start from the cut order's extents and grow with every part in the
            // loop further down.
            Extents2d tileext = new Extents2d();
            tileext.Append(co.Extents);
            // The cached compensation radius is read here. Twice this value is stored as the
            // minimum cutting width.
            var compradius = ProcessForm2.CachedProcessSettings.CompensationRadius;
            List<Entity> wents = new List<Entity>();
            // The search box covers all cut order items and, when there is one, the sheet.
            Extents2d box = co.ExtentsAll();
            Extents2d sizexy = new Extents2d();
            double partarea = 0;
            if (es != null)
                box.Append(es.Extents);
            Extents2d bbox = new Extents2d(box);
            List<EntityPart> allparts = new List<EntityPart>();
            // The box is grown slightly so that entities touching its edge still count as
            // overlapping.
            box.Offset(0.01);
            // Walks every entity in the drawing. Those overlapping the box go into the picture,
            // and non-void parts also go into the part area and part list.
            CoreAPI.TraverseEntities(delegate(LinkListNode<Entity> e)
            {
                var ext = e.Data.Extents;
                // Add some extra area to dim, ext, w and string entities since we likely want these aswell
                if(e.Data is EntityDim) ext.Offset(4);
                if (ext.Overlaps(box))
                {
                    wents.Add(e.Data);
                    bbox.Append(e.Data.Extents);
                    if (e.Data is EntityPart)
                    {
                        var epart = e.Data as EntityPart;
                        // Skip void parts
                        if (!epart.Part.Part.VoidPart)
                        {
                            sizexy.Append(e.Data.Extents);
                            // Void parts are left out of the part area, the size extents and the
                            // part list. Area is counted once per tool, so a part with 3 tools
                            // counts three times.
                            partarea += epart.Part.Part.Original.Area * epart.Tools.Count;
                            allparts.Add(epart);
                        }
                    }
                }
            });
            // The job picture is rendered at 2000 pixels on its longer side.
            dr[DataStruct2.HeadImage] = ReportImage(wents, 2000);
            // CreateSVG returns the ignore value, so this column holds that value.
            dr[DataStruct2.JobSVGImage] = CreateSVG(wents, Core.PathJobImages);
            dr[DataStruct2.NCFile] = nc;
            // With no NC file, or a path that does not exist, the file name becomes the ignore
            // value and the date becomes now.
            if (nc == Core.Ignore || !File.Exists(nc))
            {
                dr[DataStruct2.NCFileName] = Core.Ignore;
                dr[DataStruct2.NCFileCreationDate] = DateTime.Now;
            }
            else
            {
                dr[DataStruct2.NCFileName] = Path.GetFileName(nc);
                DateTime time = File.GetCreationTime(nc);
                // File creation times before the year 2000 are treated as invalid and replaced
                // with the current time.
                if (time.Year < 2000)
                    time = DateTime.Now;

                dr[DataStruct2.NCFileCreationDate] = time;
            }
            dr[DataStruct2.ToolDiameter] = UnitConverter.Convert(compradius*2, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            // Job totals come from milliseconds. 5,400,000 ms gives a TimeSpan of 90 minutes, 1.5
            // hours and 90 minutes in the three columns.
            dr[DataStruct2.JobTotalTime] = TimeSpan.FromSeconds((int)(info.TotalTime * 0.001));
            dr[DataStruct2.JobTotalHours] = (info.TotalTime * 0.001)/3600.0;
            dr[DataStruct2.JobTotalMinutes] = (info.TotalTime * 0.001) / 60.0;
            dr[DataStruct2.JobRapidTime] = TimeSpan.FromSeconds((int)(info.Total.RapidTime * 0.001));
            dr[DataStruct2.JobCuttingTime] = TimeSpan.FromSeconds((int)(info.Total.CuttingTime * 0.001));
            dr[DataStruct2.JobMarkingTime] = TimeSpan.FromSeconds((int)(info.Total.MarkingTime * 0.001));
            dr[DataStruct2.JobPiercingTime] = TimeSpan.FromSeconds((int)(info.Total.PiercingTime * 0.001));
            dr[DataStruct2.JobDrillTime] = TimeSpan.FromSeconds((int)(info.Total.DrillTime * 0.001));
            dr[DataStruct2.JobSensorTime] = TimeSpan.FromSeconds((int)(info.Total.SensorTime * 0.001));
            dr[DataStruct2.JobCuttingLength] = UnitConverter.Convert(info.Total.CuttingLength, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            dr[DataStruct2.JobRapidLength] = UnitConverter.Convert(info.Total.RapidLength, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            dr[DataStruct2.JobMarkingLength] = UnitConverter.Convert(info.Total.MarkingLength, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            dr[DataStruct2.JobPiercingLength] = UnitConverter.Convert(info.Total.PiercingLength, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            dr[DataStruct2.JobPierceCount] = info.Total.PierceCount;

            // The cut area sums each part's full region area, the max area sums bounding box
            // areas, and the extended area sums only each part's first polygon.
            double xmax = 0, xmin = 0, pmax = 0;
            Extents2d allparts2 = new Extents2d();
            foreach (var p in allparts)
            {
                if (!p.Part.Part.VoidPart)
                {
                    Region2d r = p.ToRegion();
                    xmax += p.ToRegion().Area;
                    pmax += p.Extents.Area;
                    xmin += r[0].Area;
                }
                // Every collected part widens both the tile extents and the all-parts extents.
                tileext.Append(p.Extents);
                allparts2.Append(p.Extents);
            }

            // The size area is the area of the one box around all parts, not a sum over the parts.
            double sizearea = allparts2.Area;
            // Density in kg/m³ times thickness in mm times 0.001 gives kg per m². Example: 7850 ×
            // 10 × 0.001 = 78.5 kg/m². Areas in mm² are multiplied by 1e-6 to get m² before this
            // factor is applied.
            double kgperm2 = mat.Density * mat.Thickness * 0.001;
            dr[DataStruct2.JobAllSizeArea] = UnitConverter.Convert(sizearea, UnitType.SquareMillimeter, metric ? UnitType.SquareMeter : UnitType.SquareInch);
            dr[DataStruct2.ProdCutArea] = UnitConverter.Convert(xmin, UnitType.SquareMillimeter, metric ? UnitType.SquareMeter : UnitType.SquareInch);
            dr[DataStruct2.JobAllCutArea] = UnitConverter.Convert(xmax, UnitType.SquareMillimeter, metric ? UnitType.SquareMeter : UnitType.SquareInch);
            dr[DataStruct2.JobAllMaxArea] = UnitConverter.Convert(pmax, UnitType.SquareMillimeter, metric ? UnitType.SquareMeter : UnitType.SquareInch);
            // The minimum area and weight are given the same value as the all-cut area and weight.
            dr[DataStruct2.JobAllMinArea] = UnitConverter.Convert(xmax, UnitType.SquareMillimeter, metric ? UnitType.SquareMeter : UnitType.SquareInch);
            // Weights turn square millimetres into square metres and then multiply by kilograms
            // per square metre. 2,000,000 mm² at 78.5 kg/m² gives 157 kg.
            dr[DataStruct2.JobAllSizeWeight] = UnitConverter.Convert(sizearea * 1e-6 * kgperm2, UnitType.KiloGram, metric ? UnitType.KiloGram : UnitType.USPound);
            dr[DataStruct2.ProdCutWeight] = UnitConverter.Convert(xmin * 1e-6 * kgperm2, UnitType.KiloGram, metric ? UnitType.KiloGram : UnitType.USPound);
            dr[DataStruct2.JobAllCutWeight] = UnitConverter.Convert(xmax * 1e-6 * kgperm2, UnitType.KiloGram, metric ? UnitType.KiloGram : UnitType.USPound);
            dr[DataStruct2.JobAllMaxWeight] = UnitConverter.Convert(pmax * 1e-6 * kgperm2, UnitType.KiloGram, metric ? UnitType.KiloGram : UnitType.USPound);
            dr[DataStruct2.JobAllMinWeight] = UnitConverter.Convert(xmax * 1e-6 * kgperm2, UnitType.KiloGram, metric ? UnitType.KiloGram : UnitType.USPound);
            dr[DataStruct2.JobSandWeight] = UnitConverter.Convert(sw, UnitType.KiloGram, metric ? UnitType.KiloGram : UnitType.USPound);
            
            // The average feed is total cutting length divided by cutting time in minutes.
            // Example: 12,000 mm in 240,000 ms, which is 4 min, gives 3000 mm/min. A zero cutting
            // time makes this Infinity or NaN.
            double matflow = info.Total.CuttingLength / (info.Total.CuttingTime * 0.001 / 60);
            // Feeds are read in millimetres per minute and become inches per minute for imperial
            // drawings.
            dr[DataStruct2.JobMaxFeed] = UnitConverter.Convert(info.MaxFeed, UnitType.Millimeter,UnitType.Minute, metric ? UnitType.Millimeter : UnitType.Inch, UnitType.Minute);
            dr[DataStruct2.JobMinFeed] = UnitConverter.Convert(info.MinFeed, UnitType.Millimeter,UnitType.Minute,  metric ? UnitType.Millimeter : UnitType.Inch, UnitType.Minute);
            dr[DataStruct2.JobOptFeed] = UnitConverter.Convert(matflow, UnitType.Millimeter,UnitType.Minute, metric ? UnitType.Millimeter : UnitType.Inch, UnitType.Minute);            

            // The all-parts size covers the parts only, while the job width and height cover the
            // tile extents, which include the cut order.
            dr[DataStruct2.AllPartsWidth] = UnitConverter.Convert(allparts2.Width, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            dr[DataStruct2.AllPartsHeight] = UnitConverter.Convert(allparts2.Height, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            dr[DataStruct2.PartUnitWidth] = UnitConverter.Convert(tileext.Width, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            dr[DataStruct2.PartUnitHeight] = UnitConverter.Convert(tileext.Height, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
        }

        /// <summary>
        /// Returns the ignore value and does not read its arguments.
        /// </summary>
        private static string CreateSVG(List<Entity> wents, string path)
        {
            return Core.Ignore;

        }

        /// <summary>
        /// Unwraps the list nodes into entities and renders them with the entity-list overload.
        /// </summary>
        public static Image ReportImage(List<LinkListNode<Entity>> ents, int imgsize)
        {
            List<Entity> wents = new List<Entity>();
            foreach (var ent in ents)
            {
                wents.Add(ent.Data);
            }
            return ReportImage(wents, imgsize);
        }
        /// <summary>
        /// Renders the given entities to an image whose longer side is imgsize pixels, using the
        /// plot style from LoadPlotStyle. Returns null when rendering throws.
        /// </summary>
        public static Image ReportImage(List<Entity> wents, int imgsize)
        {
            // The material and machine are fetched but not passed to the rendering below.
            Machine2 mac2;
            Material2 mat2;
            CamAPI.GetMatMacOrDefault(out mat2, out mac2);
            Extents2d box = new Extents2d();
            foreach (Entity i in wents)
            {
                box.Append(i.Extents);
                if (i is EntityPart && ((EntityPart)i).Part.Part.VoidPart)
                {
                    // Void parts are raised to at least Z 1, which changes the entity itself and
                    // not only the image.
                    i.Z = Math.Max(1, i.Z);
                }
            }
            // The box is grown a little so that an empty or zero-height box does not give a zero
            // divisor.
            box.Offset(0.001);
            // The aspect ratio sets the image size. The longer side gets imgsize pixels and the
            // other side scales to match, and both are at least 1 pixel. Example: a 400 × 100 box
            // at size 2000 gives 2000 × 500.
            double sz = box.Width / box.Height;
            PlotStyle p = LoadPlotStyle();
            int x = imgsize;
            // Wide boxes keep x at imgsize and shrink y.
            int y = (int)(x / sz);
            // Tall boxes swap the roles. A 100 × 400 box at size 2000 first gives y = 8000, so y
            // becomes 2000 and x becomes 500.
            if (y > x)
            {
                y = imgsize;
                x = (int)(y * sz);
            }
            x = Math.Max(1, x);
            y = Math.Max(1, y);
            // The picture is created at the computed size before the painter and plotter draw into
            // it.
            PictureGDIPlus picture = new PictureGDIPlus(x, y);
            try
            {
                using (PainterGDIPlus painter = new PainterGDIPlus(picture))
                {
                    using (PlotterAggregate plotter = new PlotterAggregate(CoreAPI.CurrentDrawing, painter, p, 16777215))
                    {
                        ImageDumper2 dumper = new ImageDumper2();
                        // Draws the entities within box onto the picture with a white background
                        // and passes the FilledReports system variable through.
                        dumper.CreateImage(CoreAPI.CurrentDrawing, plotter, wents, box, 5, Color.White, true, CoreAPI.SystemVariables.FilledReports, true);
                    }
                }

            }
            catch { return null; }
            // The image comes from the picture after the painter and plotter have been disposed.
            return picture.Image;
        }
        /// <summary>
        /// Renders one part without its tools and operations. Both are removed for the drawing and
        /// put back in the finally block, even when rendering fails.
        /// </summary>
        public static Image PartImage(EntityPart ppart, int imgsize)
        {
            EntityPart p = ppart;
            Machine2 mac2;
            Material2 mat2;
            CamAPI.GetMatMacOrDefault(out mat2, out mac2);
            
            List<Entity> wents = new List<Entity>();

            // Remove all tools yo get clean image
            ToolConfig tools = new ToolConfig(ppart.Tools);
            // A minimal tool setup built with the machine's tool direction replaces the part's
            // tools for the rendering.
            ppart.Tools = ToolConfig.CreateFromTools(1,0,mac2.ToolDirection);
            
            // Remove all operations to get clean image
            List<PrepBase> ops = new List<PrepBase>();
            foreach(PrepBase pp in ppart.Part.Operations) ops.Add(pp);
            // The operations are copied to a list first and then cleared, so the finally block can
            // add them back in the same order.
            ppart.Part.OperationsClear();


            wents.Add(p);
            Extents2d box = p.Extents;
            // The box is not enlarged here, unlike in ReportImage. A zero-height box makes sz
            // infinite, y becomes 0 and is then raised to 1.
            double sz = box.Width / box.Height;
            PlotStyle plotstyle = LoadPlotStyle();
            int tiles = 1;
            if (plotstyle.ColorMode == PlotColorMode.Color)
            {
                AddQualityGraphics(p, wents);
                // Color plot styles also draw the edge quality arcs and render with 4 tiles
                // instead of 1.
                tiles = 4;
            }
            int x = imgsize;
            int y = (int)(x /(double)sz);
            if(y > x)
            {
                y = imgsize;
                x = (int)(y * sz);
            }
            x = Math.Max(1, x);
            y = Math.Max(1, y);
            // The picture is created at the computed size; the finally block runs after it is
            // drawn or after a failure.
            PictureGDIPlus picture = new PictureGDIPlus(x,y);
            try
            {
                using (PainterGDIPlus painter = new PainterGDIPlus(picture))
                {
                    using (PlotterAggregate plotter = new PlotterAggregate(CoreAPI.CurrentDrawing, painter, plotstyle, 16777215))
                    {
                        ImageDumper2 dumper = new ImageDumper2();
                        dumper.CreateImage(CoreAPI.CurrentDrawing, plotter, wents, box, tiles, Color.White, true, CoreAPI.SystemVariables.FilledReports, true);
                    }
                }
            }
            catch { return null; }
            finally
            {
                // Runs on success and also after the catch returns null, so the part always gets
                // its tools and operations back.
                ppart.Tools = tools;
                ppart.Part.OperationsAddRange(ops);
            }
            return picture.Image;
        }

        /// <summary>
        /// Adds one arc entity per edge of each polygon in the part's geometry, coloured by that
        /// edge's quality, so colour plots show the quality along the outline.
        /// </summary>
        private static void AddQualityGraphics(EntityPart p, List<Entity> wents)
        {
            foreach (PartPoly pt in p.Part.Part.Geometry)
            {
                for (int i = 0; i < pt.EdgeCount; i++)
                {
                    Arc2d a = pt.Arc(i);
                    // The arc is moved by the part matrix so that it lies on the placed part
                    // rather than on the original geometry.
                    a.Transform(p.Matrix);
                    int color = CommandQuality.GetQualityRGB(pt[i].Quality);
                    EntityArc newp = new EntityArc(a);
                    // The color is stored negated, presumably to mark it as a direct RGB value
                    // rather than an index.
                    newp.Color = -color;
                    wents.Add(newp);
                }
            }
        }

        /// <summary>
        /// Returns the plot style whose name matches the one saved in user config, or a new default
        /// style when none matches.
        /// </summary>
        static PlotStyle LoadPlotStyle()
        {
            string plotstylename = Core.Ignore;
            using (UserConfig rs = new UserConfig(DataStruct2.Setname))
            {
                // Plot style names are compared in upper case with the invariant culture. If no
                // style matches, the default style is used.
                plotstylename = rs.String(Core.RegPlotName, Core.Ignore).ToUpper(CultureInfo.InvariantCulture);
            }



            // The list of plot styles is loaded on every call, once for each image rendered.
            List<PlotStyle> pss = CommandPlotPDF2.LoadPlotStyles();



            foreach (var ps in pss)
            {
                if (ps.Name.ToUpper(CultureInfo.InvariantCulture) == plotstylename)
                {
                    // The first style whose upper-case name matches is returned, so among equal
                    // names the earliest in the list wins.
                    return ps;
                }
            }
            return new PlotStyle(Core.DefaultPlotstyle, false);
        }

        /// <summary>
        /// Writes one cell by table name, row index and column name. A missing table, row or column
        /// throws.
        /// </summary>
        private static void SetCell(DataSet ds, string table, string col, int idx, object val)
        {
            ds.Tables[table].Rows[idx][col] = val;
        }

        // Select report
        internal static string SelectTemplate(string reportname)
        {
            // Makes sure the report's folder exists under the shared path. CreateDirectory does
            // nothing when the folder is already there.
            Directory.CreateDirectory(CoreAPI.PathShared + @"\" + Core.PathReport + reportname);
            string template = Core.ReportName;

            // Was a template specified in setup?
            using (UserConfig rs = new UserConfig(Core.SetupReports))
            {
                // The template saved for this report name is used, or the report name plus the
                // default extension when none is saved.
                template = rs.String(reportname, reportname + Core.PathDefExt);
            }                
                
            string template2 = CoreAPI.PathShared + @"\" + Core.PathReport + reportname + Core.DrSep + template;
            // If the configured template is missing from the shared folder, the default template
            // is copied there from the resource folder. When there is no resource copy either, the
            // missing path is returned without asking the user to select one.
            if (!File.Exists(template2))
            {                
                // The fallback source is the report's default template in the resource folder.
                String templatefilescr = CoreAPI.PathRes + @"\" + Core.PathReport + reportname + Core.DrSep + reportname + Core.PathDefExt;
                if (!File.Exists(templatefilescr)) return template2;

                // The copy goes to the default template name, which replaces any file of that name
                // already there. The template variable still holds the configured name.
                template2 = CoreAPI.PathShared + @"\" + Core.PathReport + reportname + Core.DrSep + reportname + Core.PathDefExt;
                File.Copy(templatefilescr, template2, true);
            }
                
            // SelectReport gets the configured name as the dialog's starting choice. If the user
            // cancels, or there is no folder or template, the ignore value is returned and nothing
            // is saved.
            if (!SelectReport(CoreAPI.PathShared + @"\" + Core.PathReport + reportname, ref template))
                return Core.Ignore;
            using (UserConfig rs = new UserConfig(Core.SetupReports))
            {
                // The chosen template's file name is saved as the new default for this report
                // name.
                rs[reportname] = Path.GetFileName(template);
            }
            // The result is the full path from SelectReport, while the config above keeps only its
            // file name.
            return template;
        }

        // Find any report in that directory
        public static bool SelectReport(String path, ref String template)
        {
            // A missing folder is reported with a message made of a fixed key and the path, and
            // false is returned with template unchanged.
            if (!Directory.Exists(path))
            {
                System.Windows.Forms.MessageBox.Show("NoReportDirExist" + path);
                return false;
            }
            // All files with the default extension in the folder are candidates. Subfolders are
            // not searched.
            List<string> templates = new List<string>(Directory.GetFiles(path, "*" + Core.PathDefExt));
            if (templates.Count <= 0)
            {
                System.Windows.Forms.MessageBox.Show("NoTemplates" + path);
                return false;
            }

            // With exactly one template the user is not asked, and that one is returned as a full
            // path.
            if (templates.Count == 1)
            {
                template = templates[0];
                return true;
            }

            //Open dialog
            global::DORROTRA.Report2.SelectReportForm srf = new global::DORROTRA.Report2.SelectReportForm(path, template, "*" + Core.PathDefExt);
            if (srf.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The dialog's choice is joined to the folder path with the drive separator
                // constant.
                template = path + Core.DrSep + srf.template;
                return true;
            }

            // On cancel, false is returned and template keeps the value it came in with.
            return false;
        }
    }
}
