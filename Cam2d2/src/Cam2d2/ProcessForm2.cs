/*
 * Shows a preview of a cut order or tube, runs a Lisp post processor in a mode picked by the
 * clicked button or key, and reports the outcome through Action and ProcessResult before closing.
 * The cost estimate button passes mode 0, report 1, 2D simulate 2, NC 3 and 3D simulate 4 to
 * RunPostProcessor. When a run succeeds, those handlers set Action and close, and the caller then
 * reads ProcessResult. The NC path also stores the NC file and total time on the cut order and can
 * write job and cost reports with backup copies. Static WriteCommand and TransferLispNames turn
 * values and LISPName-tagged properties into Lisp command lines, and CachedProcessSettings is
 * static state shared by every instance.
 */
using Image = System.Drawing.Image;
using Button = System.Windows.Forms.Button;
using DORROTRA.ILISP;
using DALVEREX;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using Cam2d2.LispEditor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Cam2d2.Bev5xV2;
using Cam2d2.Tube;
using GuppyGUI;
using Format = DALVEREX.DORROTRA.Format;

namespace Cam2d2;

public class ProcessForm2 : Form
{
    /// <summary>
    /// Machine settings used when posting and building reports; Uncache and the machine editor menu
    /// replace it.
    /// </summary>
    private Machine2 machine;

    private Material2 material;

    /// <summary>
    /// The follow-up the caller should perform after the dialog closes; it stays None when the form
    /// is dismissed without a successful run.
    /// </summary>
    public ProcessAction Action;

    private EntityCutOrder cutorder;

    private EntityTube tube;

    /// <summary>
    /// Shared by all instances; it is passed into CreateForPosting and replaced by that call's
    /// return value on every F5.
    /// </summary>
    internal static LispEditForm3 lispeditor3;

    /// <summary>
    /// Static, so it survives across form instances; the constructor and Uncache reset it to null,
    /// report creation reads PrintJob and PrintCost from it, and the editor setup reads
    /// PreparationFile.
    /// </summary>
    public static ProcessSettings CachedProcessSettings;

    /// <summary>
    /// When true, WriteCommand ignores its listofdata argument and always emits the non-list form.
    /// </summary>
    internal static bool UseDORROTRA2LSP;

    /// <summary>
    /// Result of the last post-processor run; the constructor seeds it from an existing NC file so
    /// View NC works before any run.
    /// </summary>
    public ProcessResult ProcessResult;

    /// <summary>
    /// Static: once Ctrl+F5 sets it, every later F5 in this process opens the editor in advanced
    /// mode, even from a new form.
    /// </summary>
    private static bool advanced_edit_mode;

    private Button CostEstimateButton;

    private Button ReportButton;

    private Button SimulateButton;

    private Button NCButton;

    private Button ViewNCButton;

    private Button button1;

    private ToolTip toolTip1;

    private TextBox textBox1;

    private PictureBox pictureBox1;

    private Panel panel1;

    private ContextMenuStrip Select2D3D;

    private ToolStripMenuItem Item2D;

    private ToolStripMenuItem Item3D;

    private Button strategyButton;

    private ContextMenuStrip strategyDropDown;

    private ToolStripMenuItem toolStripMenuItem1;

    private ToolStripMenuItem toolStripMenuItem2;

    private Button button2;

    private ToolStripMenuItem machineToolStripMenuItem;

    private IContainer components;

    public ProcessForm2(Machine2 mac, Material2 mat, EntityCutOrder cutorder, EntityTube tube, string testfile = null, bool sim2d = true)
    {
        this.machine = mac;
        this.material = mat;
        this.cutorder = cutorder;
        this.tube = tube;
        this.InitializeComponent();
        DALVEREX.DORROTRA.Translator.TranslateForm(this, true);
        this.SimulateButton.Enabled = sim2d;
        // Cleared on each open so settings from an earlier form are not reused.
        CachedProcessSettings = null;
        this.Action = ProcessAction.None;
        bool hasCutOrder = this.cutorder != null;
        bool hasTube = this.tube != null;
        int width = this.Width;
        // Restores the saved width, using the designer width as default; ProcessForm2_FormClosing
        // writes it back under the same key.
        using (DALVEREX.DORROTRA.UserConfig userConfig = new DALVEREX.DORROTRA.UserConfig(CoreStrings.gcgo, false, false))
        {
            width = userConfig.Int(CoreStrings.drqm, width);
        }
        this.Width = width;
        // Here hasCutOrder is false, so cost and report are off and simulate/NC follow hasTube;
        // with only a tube, simulate and NC are on, with neither all four are off. This overrides
        // the sim2d setting.
        if (this.cutorder == null)
        {
            this.SimulateButton.Enabled = hasCutOrder | hasTube;
            this.CostEstimateButton.Enabled = hasCutOrder;
            this.ReportButton.Enabled = hasCutOrder;
            this.NCButton.Enabled = (hasCutOrder | hasTube);
        }
        this.ViewNCButton.Enabled = false;
        // An existing NC file seeds ProcessResult with an empty node list, which enables View NC
        // without reposting.
        if (hasCutOrder && cutorder.NCFile != null && CoreAPI.FileExists(cutorder.NCFile, 1000))
        {
            this.ProcessResult = new ProcessResult(cutorder.NCFile, new List<SimNode>());
            this.ViewNCButton.Enabled = true;
        }

        // Runs after InitializeComponent because the image is sized from the picture box's client
        // area.
        pictureBox1.Image = GenerateImage();
    }

    /// <summary>
    /// Renders the parts of every cut order node (skipping nodes without a part) plus the cut order
    /// itself; the tube is drawn only when there is no cut order, and with neither the list is
    /// empty.
    /// </summary>
    private Image GenerateImage()
    {
        List<Entity> list = new List<Entity>();
        if (cutorder != null)
        {
            foreach (CutOrderNode node in cutorder.Nodes)
            {
                if (node.Part != null)
                {
                    list.Add(node.Part);
                }
            }
            list.Add(cutorder);
        }
        else if(tube!=null)
        {
            list.Add(tube);
        }
        ImageDumper2 @im = new DALVEREX.DORROTRA.ImageDumper2();

        return im.CreateImage(list, pictureBox1.ClientSize.Width, pictureBox1.ClientSize.Height, 4, ColorUtil.ImageBackColor, true, true);
    }

    /// <summary>
    /// View NC handler: warns when the generated file cannot be found, then launches notepad on it
    /// either way; nothing happens when no output file is recorded.
    /// </summary>
    private void button5_Click(object sender, EventArgs e)
    {
        pictureBox1.Visible = false;
        textBox1.Visible = true;
        if (ProcessResult != null && ProcessResult.GeneratedOutFile != StringsG.Empty)
        {
            if (!CoreAPI.FileExists(ProcessResult.GeneratedOutFile, 3000))
            {
                MessageBox.Show(CamStrings.Filen + ProcessResult.GeneratedOutFile + CamStrings.Doesnotexist);
            }
            Process.Start(StringsG.notepad, ProcessResult.GeneratedOutFile);
        }
    }

    /// <summary>
    /// Mode 0 run; on success the caller receives ProcessResult with Action set to CostEstimate.
    /// </summary>
    private void CostEstimateButton_Click(object sender, EventArgs e)
    {
        pictureBox1.Visible = false;
        textBox1.Visible = true;
        if (RunPostProcessor(out ProcessResult, 0, StringsG.Empty))
        {
            Action = ProcessAction.CostEstimate;
            Close();
        }
    }

    private void NCButton_Click(object sender, EventArgs e)
    {
        // Trial licenses stop here, before any output is written.
        if (CoreAPI.TrialLicense)
        {
            MessageBox.Show(DALVEREX.DORROTRA.LTF.CantDoThisInTrialMode);
            return;
        }

        pictureBox1.Visible = false;
        textBox1.Visible = true;
        // On failure the form stays open with the log visible in textBox1.
        if (!RunPostProcessor(out ProcessResult, 3, StringsG.Empty))
        {
            return;
        }
        if (cutorder != null)
        {
            // Total time is computed from the simulation nodes and stored on the cut order
            // together with the new NC file path.
            SimNodeInfo inf = new SimNodeInfo(ProcessResult.SimNodes, 0.0);
            cutorder.NCFile = ProcessResult.GeneratedOutFile;
            cutorder.TotalTime = inf.TotalTime;
        }
        if (machine.ReportCreateAutomatically || machine.ReportCreateAutomaticallyCost)
        {
            string strings = CamStrings.ProducingReportsNow;
            // The info text depends on which report kinds are enabled: both, job only, or cost
            // only.
            if (machine.ReportCreateAutomatically && machine.ReportCreateAutomaticallyCost)
            {
                strings = CamStrings.Report + machine.ReportPostTemplate + CamStrings.isconly2AndCost + machine.ReportCostTemplate;
            }
            else if (machine.ReportCreateAutomatically)
            {
                strings = CamStrings.Report1 + machine.ReportPostTemplate;
            }
            else
            {
                strings = CamStrings.Report1 + machine.ReportCostTemplate;
            }
            Window my_win = BevAPI.ShowNonModalInfo(strings, CamStrings.CreatingReports);

            // Each creator checks its own flag, so only enabled reports are produced; the info
            // window stays up until both have returned.
            CreateJobReport();
            CreateCostReport();

            my_win.Dispose();
        }
    }

    /// <summary>
    /// Writes the job report for the last NC output. Example: output "part1.nc" gives "part1" plus
    /// the TheReportFilename2 suffix, and an empty name falls back to CamStrings.job.
    /// </summary>
    private void CreateJobReport()
    {
        if (machine.ReportCreateAutomatically && cutorder != null)
        {
            string reportName = Path.GetFileNameWithoutExtension(ProcessResult.GeneratedOutFile);
            if (reportName == StringsG.Empty)
            {
                reportName = CamStrings.job;
            }
            reportName += CamStrings.TheReportFilename2;
            // If the folder cannot be created, the failure is logged and no report is written.
            if (!Directory.Exists(machine.ReportFolder))
            {
                try
                {
                    Directory.CreateDirectory(machine.ReportFolder);
                }
                catch
                {
                    CoreAPI.WriteLine(CamStrings.ReportFolderNotCreated);
                    return;
                }
            }
            // The folder and name are joined by plain concatenation, so ReportFolder must already
            // end in a path separator.
            string reportFile = machine.ReportFolder + reportName + StringsG.docxext;
            if (machine.ReportCreatePDF)
            {
                reportFile = machine.ReportFolder + reportName + StringsG.pdfext;
            }
            // Places the report beside the NC file instead, keeping the docx or pdf extension
            // chosen above.
            if (machine.ReportSameAsNC)
            {
                string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(ProcessResult.GeneratedOutFile);
                reportFile = Path.Combine(Path.GetDirectoryName(ProcessResult.GeneratedOutFile), fileNameWithoutExtension) + CamStrings.TheReportFilename2 + Path.GetExtension(reportFile);
            }

            CommandProcess2.RunReportNew(ProcessResult.SimNodes, cutorder, reportFile, ProcessResult.GeneratedOutFile, CachedProcessSettings.PrintJob);
            
            // The backup copy is made only when the backup folder differs from the report folder
            // and the report exists; an existing copy is overwritten, and creation or copy errors
            // end the method silently.
            if (machine.ReportMakeBackup)
            {
                if (!Directory.Exists(machine.ReportBackupFolder))
                {
                    try
                    {
                        Directory.CreateDirectory(machine.ReportBackupFolder);
                    }
                    catch
                    {
                        return;
                    }
                }
                if (machine.ReportBackupFolder != machine.ReportFolder && CoreAPI.FileExists(reportFile, 3000))
                {
                    string destFileName = machine.ReportBackupFolder + Path.GetFileName(reportFile);
                    try
                    {
                        File.Copy(reportFile, destFileName, overwrite: true);
                        return;
                    }
                    catch
                    {
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same steps as CreateJobReport, but driven by the Cost-suffixed machine settings and written
    /// by CostEstimateForm.RunAutoReport.
    /// </summary>
    private void CreateCostReport()
    {
        if (machine.ReportCreateAutomaticallyCost && cutorder != null)
        {
            string reportName = Path.GetFileNameWithoutExtension(ProcessResult.GeneratedOutFile);
            if (reportName == StringsG.Empty)
            {
                reportName = CamStrings.job;
            }
            reportName += CamStrings.TheReportFilenameCost;
            if (!Directory.Exists(machine.ReportFolderCost))
            {
                try
                {
                    Directory.CreateDirectory(machine.ReportFolderCost);
                }
                catch
                {
                    CoreAPI.WriteLine(CamStrings.ReportFolderNotCreated);
                    return;
                }
            }
            // Plain concatenation again, so ReportFolderCost must end in a separator.
            string reportFile = machine.ReportFolderCost + reportName + StringsG.docxext;
            if (machine.ReportCreatePDFCost)
            {
                reportFile = machine.ReportFolderCost + reportName + StringsG.pdfext;
            }
            if (machine.ReportSameAsNCCost)
            {
                string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(ProcessResult.GeneratedOutFile);
                reportFile = Path.Combine(Path.GetDirectoryName(ProcessResult.GeneratedOutFile), fileNameWithoutExtension) + CamStrings.TheReportFilenameCost + Path.GetExtension(reportFile);
            }
            CostEstimateForm.RunAutoReport(ProcessResult.SimNodes, cutorder, reportFile, ProcessResult.GeneratedOutFile, CachedProcessSettings.PrintCost);
            if (machine.ReportMakeBackupCost)
            {

                if (!Directory.Exists(machine.ReportBackupFolderCost))
                {
                    try
                    {
                        Directory.CreateDirectory(machine.ReportBackupFolderCost);
                    }
                    catch
                    {
                        return;
                    }
                }
                // The backup is skipped when it would land in the report folder itself; errors are
                // swallowed.
                if (machine.ReportBackupFolderCost != machine.ReportFolderCost && CoreAPI.FileExists(reportFile, 3000))
                {
                    string destFileName = machine.ReportBackupFolderCost + Path.GetFileName(reportFile);
                    try
                    {
                        File.Copy(reportFile, destFileName, overwrite: true);
                        return;
                    }
                    catch
                    {
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the union of all sheet extents; an empty list yields a freshly constructed
    /// Extents2d.
    /// </summary>
    internal static Extents2d GetSheetsExtents(List<EntitySheet> sheets)
    {
        Extents2d ext = new Extents2d();
        foreach (EntitySheet sheet in sheets)
        {
            ext.Append(sheet.Extents);
        }
        return ext;
    }

    private void WriteTubePrep(StreamWriter sw)
    {
    }

    /// <summary>
    /// Reflects over the object's public properties and emits one command for each property tagged
    /// with LISPNameAttribute, using the first such attribute. A non-empty Help text adds a line
    /// before the command.
    /// </summary>
    internal static void TransferLispNames(object obj, TextWriter sw, bool ascomment = false)
    {

        PropertyInfo[] properties = obj.GetType().GetProperties();
        Type typeFromHandle = typeof(LISPNameAttribute);
        PropertyInfo[] array = properties;
        foreach (PropertyInfo pinfo in array)
        {
            object[] customAttributes = pinfo.GetCustomAttributes(typeFromHandle, inherit: true);
            if (Enumerable.Count(customAttributes) > 0)
            {
                object value = pinfo.GetValue(obj, null);
                LISPNameAttribute att = (LISPNameAttribute)customAttributes[0];
                if (att.Help != null && att.Help!=StringsG.Empty)
                {
                    sw.WriteLine(CamStrings.LTGSPSBGT + att.Name + CamStrings.DQ + att.Help);
                }
                // In comment mode CamStrings.N is written before the command on the same line; the
                // help line above is not prefixed.
                if (ascomment)
                {
                    sw.Write(CamStrings.N);
                }
                // The symbol built from the attribute name comes first, then the property value,
                // using the non-list form.
                WriteCommand(sw, 0, CamStrings.GSQ, listofdata: false, new Symbol(att.Name), value);
            }
        }
    }

    /// <summary>
    /// Convenience overload that always requests the list form.
    /// </summary>
    public static string WriteCommand(TextWriter writer, int indent, string cmdname, params object[] data)
    {
        return WriteCommand(writer, indent, cmdname, listofdata: true, data);
    }

    /// <summary>
    /// Builds one line: indent tabs, CamStrings.LT, the command name, an opening chosen by
    /// listofdata, each value formatted by its type, and a closing that matches the opening. The
    /// line is written when writer is non-null and always returned.
    /// </summary>
    public static string WriteCommand(TextWriter writer, int indent, string cmdname, bool listofdata, params object[] data)
    {
        // This flag overrides the caller's choice before anything is built.
        if(UseDORROTRA2LSP)
        {
            listofdata = false;
        }
        StringBuilder stringBuilder;
        string indentText = StringsG.Empty;
        // Example: indent 2 gives two tab characters; 0 gives no prefix.
        if (indent != 0)
        {
            indentText = new string('\t', indent);
        }

        if (listofdata)
        {
            stringBuilder = new StringBuilder(indentText + CamStrings.LT + cmdname + CamStrings.SLTN);
        }
        else
        {
            stringBuilder = new StringBuilder(indentText + CamStrings.LT + cmdname + CamStrings.h6);
        }

        for (int i = 0; i < data.Length; i++)
        {
            object obj = data[i];
            if (obj is double)
            {
                // Invariant culture keeps the decimal separator the same whatever the user's
                // locale.
                stringBuilder.Append(string.Format(CultureInfo.InvariantCulture, CamStrings.RealFormat, (double)obj));
            }
            else if (obj is int)
            {
                stringBuilder.Append(obj.ToString());
            }
            else if (obj is Enum)
            {
                // The unboxing cast needs an enum whose underlying type is int; any other
                // underlying type throws InvalidCastException.
                stringBuilder.Append(((int)obj).ToString());
            }
            else if (obj is string)
            {
                stringBuilder.Append(QuotedEscapeString((string)obj));
            }
            else if (obj is bool)
            {
                stringBuilder.Append(((bool)obj) ? CamStrings.C : CamStrings.I);
            }
            else if (obj == null)
            {
                stringBuilder.Append(CamStrings.I);
            }
            else if (obj is Symbol)
            {
                stringBuilder.Append(((Symbol)obj).ToString());
            }
            else if (obj.GetType() == typeof(byte))
            {
                // Bytes are written as their number rather than as a character.
                stringBuilder.Append((int)(byte)obj);
            }
            else if (obj is Extents2d)
            {
                Extents2d extents2d = obj as Extents2d;

                // In the non-list form, structured values get a quote prefix so the reader takes
                // them as data; extents are rounded to 3 decimals and points to 6.
                if (!listofdata)
                {
                    stringBuilder.Append('\'');
                }
                stringBuilder.Append(string.Format(CamStrings.sb, Format.RealToString(extents2d.Left, 3), Format.RealToString(extents2d.Bottom, 3), Format.RealToString(extents2d.Right, 3), Format.RealToString(extents2d.Top, 3)));
            }
            else if (obj is Point2d)
            {
                Point2d point2d = obj as Point2d;

                if (!listofdata)
                {
                    stringBuilder.Append('\'');
                }
                stringBuilder.Append(string.Format(CamStrings.sc, Format.RealToString(point2d.x, 6), Format.RealToString(point2d.y, 6)));
            }
            else if (obj is Vector3d)
            {
                Vector3d point4d = (Vector3d)obj;
                if (!listofdata)
                {
                    stringBuilder.Append(CamStrings.squotelb);
                }
                stringBuilder.Append(string.Format(CamStrings.sd, Format.RealToString(point4d.x, 6), Format.RealToString(point4d.y, 6), Format.RealToString(point4d.z, 6)));
            }
            else if (obj is List<double>)
            {
                // Vectors and double lists use CamStrings.squotelb as their prefix instead of a
                // single quote character.
                if (!listofdata)
                {
                    stringBuilder.Append(CamStrings.squotelb);
                }

                stringBuilder.Append(CamStrings.LT);
                foreach (double item in obj as List<double>)
                {
                    // Each item is followed by CamStrings.h6, including the last one.
                    stringBuilder.Append(Format.RealToString(item, 6) + CamStrings.h6);
                }
                stringBuilder.Append(CamStrings.RTlb);
            }
            else
            {
                // Any type not handled above ends the whole command with an exception naming that
                // type.
                if (!(obj is Point3d))
                {
                    throw new Exception(CamStrings.xxx + obj.GetType().Name + CamStrings.RTlb);
                }


                Point3d point3d = obj as Point3d;

                if (!listofdata)
                {
                    stringBuilder.Append('\'');
                }
                stringBuilder.Append(string.Format(CamStrings.sd, Format.RealToString(point3d.x, 6), Format.RealToString(point3d.y, 6), Format.RealToString(point3d.z, 6)));
            }
            // Values are separated by single spaces, and none is added after the last.
            if (i != data.Length - 1)
            {
                stringBuilder.Append(' ');
            }
        }
        if (listofdata)
        {
            stringBuilder.Append(CamStrings.RTRT);
        }
        else
        {
            stringBuilder.Append(CamStrings.RTlb);
        }
        string line = stringBuilder.ToString();
        if (writer != null)
        {
            writer.WriteLine(line);
        }
        return line;
    }

    /// <summary>
    /// The first replacement runs before the others, so text inserted by the later replacements is
    /// not rewritten by it; the last one also replaces CamStrings.draj inside the text.
    /// </summary>
    private static string EscapeString(string p)
    {
        p = p.Replace(CamStrings.bs, CamStrings.bsbs);
        p = p.Replace(StringsG.dd, CamStrings.bsdd);
        p = p.Replace(CamStrings.n, CamStrings.bsn);
        p = p.Replace(CamStrings.r, CamStrings.bsr);
        p = p.Replace(CamStrings.draj, CamStrings.bst);
        return p;
    }

    private static string QuotedEscapeString(string p)
    {
        // Because EscapeString has already replaced every CamStrings.draj, the delimiters added
        // here are the only ones left in the result.
        return CamStrings.draj + EscapeString(p) + CamStrings.draj;
    }

    private void button1_Click(object sender, EventArgs e)
    {
        Close();
    }
    
    /// <summary>
    /// Callers pass their ProcessResult field as the out argument, so the field is overwritten even
    /// when the run fails. Exceptions from the engine are shown in a message box and reported as
    /// false.
    /// </summary>
    public bool RunPostProcessor(out ProcessResult procRes, int processmode, string fname = "")
    {
        NCLisp2 nCLisp = null;
        try
        {
            textBox1.Clear();
            procRes = null;
            try
            {
                // The engine writes its log into textBox1 and gets the preview bitmap along with
                // the selected mode and output name.
                nCLisp = new NCLisp2(textBox1, pictureBox1.Image as Bitmap, machine, material, tube, cutorder, processmode, fname);
                if (!nCLisp.RunPostProcessor(out procRes))
                {
                    return false;
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
            if (processmode == 2)
            {
                // In 2D simulation mode (2) the nodes pass through FixSpeedInterpolate with 4
                // before being handed over; other modes use the engine's nodes as they are.
                procRes.SimNodes = SimNode.FixSpeedInterpolate(nCLisp.SimNodes, 4);
            }
            else
            {
                procRes.SimNodes = nCLisp.SimNodes;
            }
            // View NC is enabled only when this run produced an output file; otherwise the field
            // keeps the engine's value.
            if (nCLisp.GeneratedOutFile != null)
            {
                procRes.GeneratedOutFile = nCLisp.GeneratedOutFile;
                ViewNCButton.Enabled = true;
            }
        }
        finally
        {
            // Disposal happens on every path, including the early returns inside the try.
            nCLisp?.Dispose();
        }
        return true;
    }

    private void ProcessForm2_KeyPress(object sender, KeyPressEventArgs e)
    {

    }

    /// <summary>
    /// Prepares a mode-0 engine with no output box or image for the Lisp editor, and redirects its
    /// standard output into textBox1.
    /// </summary>
    private void InitEditorLispEngine3(bool advanced)
    {
        NCLisp2 lisp = new NCLisp2(null, null, machine, material, tube, cutorder, 0, StringsG.Empty);
        lisp.StdOutCallback = delegate (string str)
        {
            textBox1.AppendText(str);
        };
        ProcessSettings prepfile = ProcessForm2.CachedProcessSettings;
        // Advanced mode with nothing cached builds a new preparation file from the common LSP
        // file; a failure shows a reset message.
        if (advanced && ProcessForm2.CachedProcessSettings == null)
        {
            try
            {
                lisp.Load(NCLisp2.CommonLSPFile);
                prepfile = lisp.CreatePreparationFile(cutorder, tube, null, callInitialize: true, editMode: true);
            }
            catch (Exception)
            {
                MessageBox.Show(CamStrings.ErrorRunningPreparationSNowResetting);
            }
        }

        if (advanced)
        {
            try
            {
                // Runs the preparation text in the engine; errors raised here are ignored.
                lisp.DoString(prepfile.PreparationFile, CamStrings.PreparationFile);
            }
            catch (Exception)
            {
            }
        }

        // Passes the cached preparation text, a fallback constant when the cache exists but holds
        // no text, or null when nothing is cached.
        lispeditor3 = LispEditForm3.CreateForPosting(lisp, machine.Type, lispeditor3, advanced, machine.PostProcessorFile, (CachedProcessSettings != null) ? (CachedProcessSettings.PreparationFile ?? CamStrings.Noarrayxmarrayempty) : null);
    }

    private void ProcessForm2_KeyDown(object sender, KeyEventArgs e)
    {
        // The first clause is always true when the key is F5, so this branch runs on F5 with or
        // without Shift; KeyPreview lets the form see these keys even when a child control has
        // focus.
        if ((e.KeyCode != Keys.F6 || !CoreAPI.IsShiftDown()) && e.KeyCode == Keys.F5)
        {
            // Ctrl+F5 switches advanced mode on for the rest of the process.
            if (CoreAPI.IsControlDown())
            {
                advanced_edit_mode = true;
            }
            InitEditorLispEngine3(advanced_edit_mode);
            lispeditor3.ShowDialog();
            // If the editor closes with Run set, the normal NC generation path runs, including its
            // trial check and reports.
            if (lispeditor3.Run)
            {
                NCButton_Click(sender, e);
            }
        }
        else if (e.KeyCode == Keys.D3)
        {
            if (RunPostProcessor(out ProcessResult, 4, StringsG.Empty))
            {
                Action = ProcessAction.Simulate3d;
                Close();
            }
            else
            {
                MessageBox.Show(CamStrings.pleaseUseCtrlF5ToCorrectLast);
            }
        }
    }

    /// <summary>
    /// 2D simulation run (mode 2); its nodes are speed-interpolated in RunPostProcessor.
    /// </summary>
    private void SimulateButton_Click(object sender, EventArgs e)
    {
        pictureBox1.Visible = false;
        textBox1.Visible = true;
        if (RunPostProcessor(out ProcessResult, 2, StringsG.Empty))
        {
            Action = ProcessAction.Simulate;
            Close();
        }
    }

    /// <summary>
    /// 3D simulation run (mode 4); the form closes only on success.
    /// </summary>
    private void button2_Click(object sender, EventArgs e)
    {
        pictureBox1.Visible = false;
        textBox1.Visible = true;
        if (RunPostProcessor(out ProcessResult, 4, StringsG.Empty))
        {
            Action = ProcessAction.Simulate3d;
            Close();
            return;
        }

    }

    /// <summary>
    /// Same 2D run as SimulateButton_Click, started from the Select2D3D menu.
    /// </summary>
    private void Item2D_Click(object sender, EventArgs e)
    {
        pictureBox1.Visible = false;
        textBox1.Visible = true;
        if (RunPostProcessor(out ProcessResult, 2, StringsG.Empty))
        {
            Action = ProcessAction.Simulate;
            Close();
        }
    }

    /// <summary>
    /// Same 3D run as button2_Click, started from the Select2D3D menu.
    /// </summary>
    private void Item3D_Click(object sender, EventArgs e)
    {
        
        pictureBox1.Visible = false;
        textBox1.Visible = true;
        if (RunPostProcessor(out ProcessResult, 4, StringsG.Empty))
        {
            Action = ProcessAction.Simulate3d;
            Close();
            return;
        }
    }

    private void ProcessForm2_VisibleChanged(object sender, EventArgs e)
    {
    }

    private void ReportButton_Click(object sender, EventArgs e)
    {
        pictureBox1.Visible = false;
        textBox1.Visible = true;
        // Keeps the previous output path because the mode 1 run replaces ProcessResult. Example: a
        // form opened with NC file "a.nc" returns a report result whose GeneratedOutFile is again
        // "a.nc".
        string text = string.Empty;
        if (ProcessResult != null)
        {
            text = ProcessResult.GeneratedOutFile;
        }
        if (RunPostProcessor(out ProcessResult, 1, StringsG.Empty))
        {
            ProcessResult.GeneratedOutFile = text;
            Action = ProcessAction.Report;
            Close();
        }
    }

    private void strategyButton_Click(object sender, EventArgs e)
    {
        // Opens the menu at the mouse position instead of beside the button.
        strategyDropDown.Show(Cursor.Position);
    }

    private void toolStripMenuItem1_Click(object sender, EventArgs e)
    {
        // After the command is applied, Uncache reloads the machine and material it may have
        // changed.
        CommandMethod.Apply();

        Uncache();
    }

    /// <summary>
    /// Drops the shared cached settings and reloads the current material and machine; if loading
    /// fails, the old objects are kept and a message is shown.
    /// </summary>
    public void Uncache()
    {
        CachedProcessSettings = null;
        Material2 mat;
        Machine2 mac;

        if (CamAPI.GetMatMac(out mat, out mac))
        {
            machine = mac;
            material = mat;
        }
        else
        {
            MessageBox.Show(CamStrings.ThereSProblemWithTheMachine);
        }
    }

    private void toolStripMenuItem2_Click(object sender, EventArgs e)
    {
        CommandCuttingParameters.Apply();
        Uncache();
    }

    private void ProcessForm2_Load(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Saves the width under the same key the constructor reads.
    /// </summary>
    private void ProcessForm2_FormClosing(object sender, FormClosingEventArgs e)
    {
        using (DALVEREX.DORROTRA.UserConfig igemsu = new DALVEREX.DORROTRA.UserConfig(CoreStrings.gcgo, false, false))
        {
            igemsu[CoreStrings.drqm] = base.Width;
        }
    }

    private void strategyDropDown_Opening(object sender, CancelEventArgs e)
    {

    }

    /// <summary>
    /// Replaces the tooltip text with its translation each time it pops up; the handler is removed
    /// during the change and added back afterwards.
    /// </summary>
    private void toolTip1_Popup(object sender, PopupEventArgs e)
    {
        toolTip1.Popup -= new System.Windows.Forms.PopupEventHandler(toolTip1_Popup);
        toolTip1.SetToolTip(e.AssociatedControl, DALVEREX.DORROTRA.Translator.GetString(toolTip1.GetToolTip(e.AssociatedControl)));
        toolTip1.Popup += new System.Windows.Forms.PopupEventHandler(toolTip1_Popup);
    }

    private void machineToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // Only expert users may open the machine editor.
        if (!DALVEREX.DORROTRA.CoreAPI.SystemVariables.ExpertUser)
        {
            MessageBox.Show(DALVEREX.DORROTRA.LTF.AccessDenied);
            return;
        }
        Machine2 mac2 = machine;

        // The trimmed password is stored back on the machine object.
        mac2.Password = mac2.Password.Trim();
        if (mac2.ActivatePassword && mac2.Password != StringsG.Empty)
        {
            string result = StringsG.Empty;
            while (true)
            {
                // Cancelling the prompt returns without opening the editor; a wrong entry shows a
                // message and asks again.
                if (!InputStringForm.Show(DALVEREX.DORROTRA.LTF.Password, DALVEREX.DORROTRA.LTF.EnterPassword, ref result, true, false, true))
                {
                    return;
                }
                if (result == CamStrings.HARDHAT || result.Trim() == mac2.Password)
                {
                    break;
                }
                MessageBox.Show(DALVEREX.DORROTRA.LTF.WrongPassword);
            }
        }

        // mac2 is the same object as machine, and it is saved only when the dialog returns OK.
        MachineForm2 machineForm = new MachineForm2(mac2);
        if (machineForm.ShowDialog() == DialogResult.OK)
        {
            mac2.Save();
        }
        machine = mac2;

        // Uncache then reloads the machine from CamAPI, replacing the field set just above.
        Uncache();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout. button1 is the CancelButton and carries DialogResult Cancel, so Escape
    /// closes the form with Action still None.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProcessForm2));
        this.button1 = new System.Windows.Forms.Button();
        this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
        this.ViewNCButton = new System.Windows.Forms.Button();
        this.NCButton = new System.Windows.Forms.Button();
        this.SimulateButton = new System.Windows.Forms.Button();
        this.ReportButton = new System.Windows.Forms.Button();
        this.CostEstimateButton = new System.Windows.Forms.Button();
        this.strategyButton = new System.Windows.Forms.Button();
        this.button2 = new System.Windows.Forms.Button();
        this.textBox1 = new System.Windows.Forms.TextBox();
        this.pictureBox1 = new System.Windows.Forms.PictureBox();
        this.panel1 = new System.Windows.Forms.Panel();
        this.Select2D3D = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.Item2D = new System.Windows.Forms.ToolStripMenuItem();
        this.Item3D = new System.Windows.Forms.ToolStripMenuItem();
        this.strategyDropDown = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        this.machineToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        ((System.ComponentModel.ISupportInitialize)this.pictureBox1).BeginInit();
        this.panel1.SuspendLayout();
        this.Select2D3D.SuspendLayout();
        this.strategyDropDown.SuspendLayout();
        this.SuspendLayout();
        // 
        // button1
        // 
        resources.ApplyResources(this.button1, "button1");
        this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.button1.Name = "button1";
        this.button1.UseVisualStyleBackColor = true;
        this.button1.Click += new System.EventHandler(this.button1_Click);
        this.toolTip1.Popup += new System.Windows.Forms.PopupEventHandler(this.toolTip1_Popup);
        // 
        // ViewNCButton
        // 
        this.ViewNCButton.Cursor = System.Windows.Forms.Cursors.Hand;
        this.ViewNCButton.FlatAppearance.BorderSize = 0;
        resources.ApplyResources(this.ViewNCButton, "ViewNCButton");
        this.ViewNCButton.Name = "ViewNCButton";
        this.toolTip1.SetToolTip(this.ViewNCButton, resources.GetString("ViewNCButton.ToolTip"));
        this.ViewNCButton.UseVisualStyleBackColor = true;
        this.ViewNCButton.Click += new System.EventHandler(this.button5_Click);
        // 
        // NCButton
        // 
        this.NCButton.Cursor = System.Windows.Forms.Cursors.Hand;
        this.NCButton.FlatAppearance.BorderSize = 0;
        resources.ApplyResources(this.NCButton, "NCButton");
        this.NCButton.Name = "NCButton";
        this.toolTip1.SetToolTip(this.NCButton, resources.GetString("NCButton.ToolTip"));
        this.NCButton.UseVisualStyleBackColor = true;
        this.NCButton.Click += new System.EventHandler(this.NCButton_Click);
        // 
        // SimulateButton
        // 
        this.SimulateButton.Cursor = System.Windows.Forms.Cursors.Hand;
        this.SimulateButton.FlatAppearance.BorderSize = 0;
        resources.ApplyResources(this.SimulateButton, "SimulateButton");
        this.SimulateButton.ForeColor = System.Drawing.Color.Blue;
        this.SimulateButton.Name = "SimulateButton";
        this.toolTip1.SetToolTip(this.SimulateButton, resources.GetString("SimulateButton.ToolTip"));
        this.SimulateButton.UseVisualStyleBackColor = true;
        this.SimulateButton.Click += new System.EventHandler(this.SimulateButton_Click);
        // 
        // ReportButton
        // 
        this.ReportButton.Cursor = System.Windows.Forms.Cursors.Hand;
        this.ReportButton.FlatAppearance.BorderSize = 0;
        resources.ApplyResources(this.ReportButton, "ReportButton");
        this.ReportButton.Name = "ReportButton";
        this.toolTip1.SetToolTip(this.ReportButton, resources.GetString("ReportButton.ToolTip"));
        this.ReportButton.UseVisualStyleBackColor = true;
        this.ReportButton.Click += new System.EventHandler(this.ReportButton_Click);
        // 
        // CostEstimateButton
        // 
        this.CostEstimateButton.Cursor = System.Windows.Forms.Cursors.Hand;
        this.CostEstimateButton.FlatAppearance.BorderSize = 0;
        resources.ApplyResources(this.CostEstimateButton, "CostEstimateButton");
        this.CostEstimateButton.Name = "CostEstimateButton";
        this.toolTip1.SetToolTip(this.CostEstimateButton, resources.GetString("CostEstimateButton.ToolTip"));
        this.CostEstimateButton.UseVisualStyleBackColor = true;
        this.CostEstimateButton.Click += new System.EventHandler(this.CostEstimateButton_Click);
        // 
        // strategyButton
        // 
        this.strategyButton.Cursor = System.Windows.Forms.Cursors.Hand;
        this.strategyButton.FlatAppearance.BorderSize = 0;
        resources.ApplyResources(this.strategyButton, "strategyButton");
        this.strategyButton.Name = "strategyButton";
        this.toolTip1.SetToolTip(this.strategyButton, resources.GetString("strategyButton.ToolTip"));
        this.strategyButton.UseVisualStyleBackColor = true;
        this.strategyButton.Click += new System.EventHandler(this.strategyButton_Click);

        this.button2.Cursor = System.Windows.Forms.Cursors.Hand;
        this.button2.FlatAppearance.BorderSize = 0;
        resources.ApplyResources(this.button2, "button2");
        this.button2.ForeColor = System.Drawing.Color.Blue;
        this.button2.Name = "button2";
        this.toolTip1.SetToolTip(this.button2, resources.GetString("button2.ToolTip"));
        this.button2.UseVisualStyleBackColor = true;
        this.button2.Click += new System.EventHandler(this.button2_Click);
        // 
        // textBox1
        // 
        this.textBox1.BackColor = System.Drawing.SystemColors.Info;
        this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        resources.ApplyResources(this.textBox1, "textBox1");
        this.textBox1.Name = "textBox1";
        this.textBox1.TabStop = false;
        // 
        // pictureBox1
        // 
        this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        resources.ApplyResources(this.pictureBox1, "pictureBox1");
        this.pictureBox1.Name = "pictureBox1";
        this.pictureBox1.TabStop = false;
        // 
        // panel1
        // 
        resources.ApplyResources(this.panel1, "panel1");
        this.panel1.Controls.Add(this.textBox1);
        this.panel1.Controls.Add(this.pictureBox1);
        this.panel1.Name = "panel1";
        // 
        // Select2D3D
        // 
        this.Select2D3D.ImageScalingSize = new System.Drawing.Size(20, 20);
        this.Select2D3D.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.Item2D,
            this.Item3D});
        this.Select2D3D.Name = "Select2D3D";
        resources.ApplyResources(this.Select2D3D, "Select2D3D");
        // 
        // Item2D
        // 
        this.Item2D.Name = "Item2D";
        resources.ApplyResources(this.Item2D, "Item2D");
        this.Item2D.Click += new System.EventHandler(this.Item2D_Click);
        // 
        // Item3D
        // 
        this.Item3D.Name = "Item3D";
        resources.ApplyResources(this.Item3D, "Item3D");
        this.Item3D.Click += new System.EventHandler(this.Item3D_Click);
        // 
        // strategyDropDown
        // 
        this.strategyDropDown.ImageScalingSize = new System.Drawing.Size(20, 20);
        this.strategyDropDown.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem2,
            this.toolStripMenuItem1,
            this.machineToolStripMenuItem});
        this.strategyDropDown.Name = "Select2D3D";
        resources.ApplyResources(this.strategyDropDown, "strategyDropDown");
        this.strategyDropDown.Opening += new System.ComponentModel.CancelEventHandler(this.strategyDropDown_Opening);
        // 
        // toolStripMenuItem2
        // 
        this.toolStripMenuItem2.Name = "toolStripMenuItem2";
        resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
        this.toolStripMenuItem2.Click += new System.EventHandler(this.toolStripMenuItem2_Click);
        // 
        // toolStripMenuItem1
        // 
        this.toolStripMenuItem1.Name = "toolStripMenuItem1";
        resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
        this.toolStripMenuItem1.Click += new System.EventHandler(this.toolStripMenuItem1_Click);
        // 
        // machineToolStripMenuItem
        // 
        this.machineToolStripMenuItem.Name = "machineToolStripMenuItem";
        resources.ApplyResources(this.machineToolStripMenuItem, "machineToolStripMenuItem");
        this.machineToolStripMenuItem.Click += new System.EventHandler(this.machineToolStripMenuItem_Click);
        // 
        // ProcessForm2
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.button1;
        this.Controls.Add(this.button2);
        this.Controls.Add(this.strategyButton);
        this.Controls.Add(this.ViewNCButton);
        this.Controls.Add(this.panel1);
        this.Controls.Add(this.SimulateButton);
        this.Controls.Add(this.button1);
        this.Controls.Add(this.ReportButton);
        this.Controls.Add(this.NCButton);
        this.Controls.Add(this.CostEstimateButton);
        this.KeyPreview = true;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "ProcessForm2";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ProcessForm2_FormClosing);
        this.Load += new System.EventHandler(this.ProcessForm2_Load);
        this.VisibleChanged += new System.EventHandler(this.ProcessForm2_VisibleChanged);
        this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ProcessForm2_KeyDown);
        this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ProcessForm2_KeyPress);
        ((System.ComponentModel.ISupportInitialize)this.pictureBox1).EndInit();
        this.panel1.ResumeLayout(false);
        this.panel1.PerformLayout();
        this.Select2D3D.ResumeLayout(false);
        this.strategyDropDown.ResumeLayout(false);
        this.ResumeLayout(false);

    }

    // A hidden string (the message that a 3D cut cannot be processed), of the same kind as
    // ad.ajm; not in the sources, so empty.
    public static string PREPCUT3DNOTALLOWED => "";
}
