/*
 * Edits the application's settings in a modal dialog. Load copies values from
 * CoreAPI.SystemVariables and a UserConfig store into the controls, and OkBtn_Click writes them
 * back, saves them and redraws. Most edits stay in the controls until OK. Some handlers act at
 * once: anti-grain rendering, HMI button visibility, part text colour and font, sheet colour, and
 * the proxy test button. Anti-grain is restored on close unless the result is OK, and HMI
 * visibility is restored by Cancel. CreateSharedFolders and CopyDirectory are static helpers that
 * prepare the shared folder tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using DALVEREX.DORROTRA.CAD;

namespace DALVEREX.DORROTRA;

public partial class PreferencesForm : Form
{
    /// <summary>
    /// Anti-grain value captured in Load before its checkbox starts writing live changes into the
    /// system variables; FormClosed puts it back unless the dialog ended with OK.
    /// </summary>
    private bool oldantigrain;
    private System.ComponentModel.IContainer components;
    private CheckBox SnapCheckbox;
    private UniEdit OrthoStepEdit;
    private CheckBox Nearest;
    private CheckBox Intersection;
    private CheckBox Center;
    private CheckBox MidPoint;
    private CheckBox EndPoint;
    private CheckBox OrthoCheckbox;
    private CheckBox Tangent;
    private CheckBox Quadrant;
    private CheckBox Perpendicular;
    private Button OKBtn;
    private Button CancelBtn;
    private TabControl tabControl1;
    private TabPage tabPage1;
    private UniEdit GripSize;
    private UniEdit PickboxSize;
    private UniEdit CursorSize;
    private Panel TopColor;
    private Label lblTopColor;
    private Panel BottomColor;
    private CheckBox GradientViewport;
    private Label lblBottomColor;
    private TabPage tabPage2;
    private TabPage tabPage3;
    private UniEdit UndoSteps;
    private ColorDialog colorDialog1;
    private Panel GripColor;
    private Label label4;
    private Panel GridColor;
    private Label label5;
    private Label label6;
    private ComboBox LangCombo;
    private CheckBox FilledGrips;
    private Button button1;
    private Label label7;
    private FolderBrowserDialog folderBrowserDialog1;
    private CheckBox GridVisibleCheckbox;
    private PictureBox pictureBox8;
    private PictureBox pictureBox7;
    private PictureBox pictureBox6;
    private PictureBox pictureBox5;
    private PictureBox pictureBox4;
    private PictureBox pictureBox3;
    private PictureBox pictureBox2;
    private PictureBox pictureBox1;
    private GroupBox CursorGroup;
    private GroupBox GripsGroup;
    private GroupBox GridGroup;
    private GroupBox BackgroundGroup;
    private ComboBox UnitlessCombo;
    private Label label1;
    private CheckBox TransparentImagesCheckbox;
    private UniEdit GridDY;
    private UniEdit GridDX;
    private RadioButton GridPointsRadiobutton;
    private RadioButton GridLinesRadiobutton;
    private GroupBox OrthoGroup;
    private GroupBox SnapGroup;
    private CheckBox ExpertUser;
    private UniEdit AutosaveDelay;
    /// <summary>
    /// Item 0 is the placeholder default entry and items 1 onward are up to five remembered shared
    /// paths, so the list holds at most six items.
    /// </summary>
    private ComboBox SharedPathCombo;
    private CheckBox AntiGrainGraphics;
    private CheckBox UseFileLocking;
    private CheckBox FilledSheets;
    private CheckBox FilledReports;
    private Label label2;
    internal ComboBox PlotStylesList;
    private CheckBox reverseZoom;
    private CheckBox autodetectDXFDWG;
    private CheckBox CompressFile;
    private Label label3;
    private ComboBox spacePriority;
    private CheckBox UseOpenGL;
    private CheckBox ForceFilePreview;
    private CheckBox NewReports;
    private UniEdit FloatingTimeout;
    private CheckBox RunScripts;
    private CheckBox HMIVisible;
    private Button HMIButton;
    private TextBox HMIFileName;
    private CheckBox SnapToGrid;
    private CheckBox ShowCaptions;
    private TabPage tabPage4;
    private Panel panel1;
    private TextBox ProxyHost;
    private Label label11;
    private Label label8;
    private TextBox ProxyPassword;
    private TextBox ProxyPort;
    private Label label10;
    private Label label9;
    private TextBox ProxyUserName;
    private CheckBox UseProxy;
    private Button button2;
    private Button button4;
    private Button button3;
    private CheckBox TransparentParts;
    private Button button5;
    private Button button6;
    private Button AutoSaveFolder;
    private CheckBox ShowNC;
    private CheckBox UseMacMatCaching;
    private Button button7;
    private Label label12;
    private Panel panel2;

    public PreferencesForm()
    {
        InitializeComponent();
        Translator.TranslateForm(this, true);
    }

    public PreferencesForm(int index)
    {
        InitializeComponent();
        Translator.TranslateForm(this, true);
        // Opens on the given tab; the tab control holds four pages, indices 0 to 3.
        tabControl1.SelectedIndex = index;
    }

    private void groupBox1_Enter(object sender, EventArgs e)
    {
    }

    private void checkBox12_CheckedChanged(object sender, EventArgs e)
    {
    }

    private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
    {
    }

    private void label3_Click(object sender, EventArgs e)
    {
    }

    private System.Drawing.Color RGBToColor(int rgb) => ColorUtil.RGBToColor(rgb);

    /// <summary>
    /// Fills every control from the current settings. Setting Checked here fires the wired
    /// CheckedChanged handlers only when the value differs from the designer's unchecked default,
    /// which is why the Update...Group calls further down run explicitly.
    /// </summary>
    private void PreferencesForm_Load(object sender, EventArgs e)
    {
        // The language list is locked when CoreAPI.IsChinaLock is set, and FillLanguageCombo then
        // also forces a fixed language.
        LangCombo.Enabled = (!CoreAPI.IsChinaLock);
        LoadSharedPaths();
        SystemVariables sysvars = CoreAPI.SystemVariables;
        GradientViewport.Checked = sysvars.GradientBackground;
        TopColor.BackColor = RGBToColor(sysvars.RGBGradientTop);
        BottomColor.BackColor = RGBToColor(sysvars.RGBGradientBottom);
        panel2.BackColor = ColorUtil.DORROTRAIntToColor(CoreAPI.SystemVariables.SheetColor);

        GripSize.Value = sysvars.GripPixels;
        GripColor.BackColor = RGBToColor(sysvars.RGBGrip);

        CursorSize.Value = sysvars.HairCrossPixels;
        PickboxSize.Value = sysvars.AperturePixels;

        GridVisibleCheckbox.Checked = sysvars.GridOn;
        GridColor.BackColor = RGBToColor(sysvars.RGBGrid);
        GridDX.Value = sysvars.GridDX;
        GridDY.Value = sysvars.GridDY;
        // When GridMode is neither Points nor Lines, both radio buttons stay unchecked, and OK
        // then stores Lines because it picks Points only when that button is checked.
        GridPointsRadiobutton.Checked = (sysvars.GridMode == GridMode.Points);
        GridLinesRadiobutton.Checked = (sysvars.GridMode == GridMode.Lines);

        SnapCheckbox.Checked = sysvars.RunningObjectSnap;
        SnapToGrid.Checked = sysvars.GridSnap;
        // DefaultSnapMode is a flag set, and each checkbox below mirrors one of its bits through
        // SnapModeOn.
        ObjectSnapType snapmode = sysvars.DefaultSnapMode;
        EndPoint.Checked = this.SnapModeOn(snapmode, ObjectSnapType.EndPoint);
        MidPoint.Checked = this.SnapModeOn(snapmode, ObjectSnapType.MidPoint);
        Center.Checked = this.SnapModeOn(snapmode, ObjectSnapType.Center);
        Intersection.Checked = this.SnapModeOn(snapmode, ObjectSnapType.Intersection);
        Nearest.Checked = this.SnapModeOn(snapmode, ObjectSnapType.Nearest);
        Perpendicular.Checked = this.SnapModeOn(snapmode, ObjectSnapType.Perpendicular);
        Quadrant.Checked = this.SnapModeOn(snapmode, ObjectSnapType.Quadrant);
        Tangent.Checked = this.SnapModeOn(snapmode, ObjectSnapType.Tangent);

        OrthoCheckbox.Checked = sysvars.AnchorOn;
        OrthoStepEdit.Value = sysvars.AnchorStepAngle;
        SharedPathCombo.Text = CoreAPI.PathShared;
        TransparentImagesCheckbox.Checked = sysvars.TransparentImages;
        ShowCaptions.Checked = sysvars.ShowCaptions;
        UseMacMatCaching.Checked = sysvars.UseMacMatCaching;
        reverseZoom.Checked = sysvars.ReverseZoom;
        UseProxy.Checked = sysvars.UseProxy;
        ProxyHost.Text = sysvars.ProxyHost;
        ProxyPort.Text = sysvars.ProxyPort;
        ProxyUserName.Text = sysvars.ProxyUser;
        ProxyPassword.Text = sysvars.ProxyPassword;
        // Set directly from the stored flag, because UseProxy_CheckedChanged fires only when the
        // checkbox actually changes from unchecked.
        panel1.Enabled = sysvars.UseProxy;
        FloatingTimeout.Value = sysvars.FloatingTimeout;
        ExpertUser.Checked = sysvars.ExpertUser;
        // Stored FileScaleMode values map to combo indices one lower; for example, a stored 2
        // selects index 1, and OK adds the 1 back.
        UnitlessCombo.SelectedIndex = (int)sysvars.FileScaleMode - 1;
        ForceFilePreview.Checked = CoreAPI.SystemVariables.ForceFilePreview;
        // Setting this fires HMIVisible_CheckedChanged when the value changes, and that handler
        // already shows or hides the main form's HMI button.
        HMIVisible.Checked = CoreAPI.SystemVariables.HMIVisble;
        HMIFileName.Text = CoreAPI.SystemVariables.HMIFileName;
        // Set explicitly because the CheckedChanged handler runs only when the value changes from
        // unchecked.
        HMIButton.Enabled = HMIVisible.Checked;
        FilledGrips.Checked = sysvars.FilledGrips;
        FilledSheets.Checked = sysvars.FilledSheets;
        TransparentParts.Checked = sysvars.TransparentParts;
        ShowNC.Checked = sysvars.ShowNC;
        UndoSteps.Value = sysvars.UndoSteps;
        AutosaveDelay.Value = sysvars.AutoSaveDelayMinutes;
        this.FillLanguageCombo();
        this.UpdateOrthoGroup();
        this.UpdateSnapGroup();
        this.UpdateGridGroup();
        this.UpdateBackgroundGroup();
        // The checkbox shows only whether the stored driver equals the OpenGL name; any other
        // stored driver shows unchecked.
        UseOpenGL.Checked = (CoreAPI.SystemVariables.GraphicDriver == LTF.OPENGL);
        // Captured before the checkbox is set, since setting it can fire
        // AntiGrainGraphics_CheckedChanged, which writes the system variable and redraws.
        oldantigrain = CoreAPI.SystemVariables.AntiGrainGraphics;
        AntiGrainGraphics.Checked = this.oldantigrain;
        UseFileLocking.Checked = CoreAPI.SystemVariables.UseFileLocking;
        CompressFile.Checked = CoreAPI.SystemVariables.CompressFile;
        FilledReports.Checked = CoreAPI.SystemVariables.FilledReports;
        NewReports.Checked = CoreAPI.SystemVariables.NewReports;
        RunScripts.Checked = CoreAPI.SystemVariables.RunReportScripts;
        // The plot style name lives in the UserConfig store rather than in the system variables; a
        // missing key gives an empty name.
        string plotstyle = string.Empty;
        using (UserConfig config = new UserConfig(LTF.dorrotra_ctableconf, false, false))
        {
            plotstyle = config.String(LTF.ctc_plotstyle, string.Empty);
        }
        this.FillPlotStylesList(plotstyle);
    }

    /// <summary>
    /// Reloads the styles from CommandPlotPDF2 and selects the first whose ToString matches
    /// selectname ignoring case, so "monochrome" matches "Monochrome". With no match, including an
    /// empty name, index 0 is chosen, which relies on the list holding at least one style.
    /// </summary>
    private void FillPlotStylesList(string selectname)
    {
        PlotStylesList.Items.Clear();
        List<PlotStyle> styles = CommandPlotPDF2.LoadPlotStyles();
        foreach (PlotStyle plotStyle in styles)
        {
            PlotStylesList.Items.Add(plotStyle);
        }
        int index = 0;
        foreach (object item in PlotStylesList.Items)
        {
            if (item.ToString().ToUpper() == selectname.ToUpper())
            {
                PlotStylesList.SelectedIndex = index;
                return;
            }
            index++;
        }
        PlotStylesList.SelectedIndex = 0;
    }

    /// <summary>
    /// Rebuilds the history with the placeholder first, then at most five entries from the
    /// semicolon-separated value. Empty pieces are dropped, so "A;;B;" yields A and B.
    /// </summary>
    private void LoadSharedPaths()
    {
        SharedPathCombo.Items.Clear();
        SharedPathCombo.Items.Add("<" + LTF.Default + ">");
        using (UserConfig config = new UserConfig(LTF.dorrotra_ctableconf, false, false))
        {
            string[] paths = config.String(LTF.ctc_shared, string.Empty).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < Math.Min(5, paths.Length); i++)
            {
                SharedPathCombo.Items.Add(paths[i]);
            }
        }
    }

    /// <summary>
    /// A mode counts as on when its bit survives the AND.
    /// </summary>
    private bool SnapModeOn(ObjectSnapType snapmode, ObjectSnapType objectsnapmode) => (snapmode & objectsnapmode) != ObjectSnapType.None;

    /// <summary>
    /// Adds an empty LangInfo entry, then one entry per name in the first element of the translator
    /// resource, skipping English. The stored two-letter code picks the selection, with index 0 as
    /// the fallback.
    /// </summary>
    private void FillLanguageCombo()
    {
        LangCombo.Items.Clear();
        LangCombo.Items.Add(new LangInfo(string.Empty));
        string language = string.Empty;
        if (CoreAPI.IsChinaLock)
        {
            language = LTF.DefaultLanguageCHINA;
        }
        else
        {
            using (UserConfig userConfig = new UserConfig(LTF.dorrotra_ctableconf, false, false))
            {
                language = userConfig.String(LTF.ctc_language, string.Empty);
                // The system-language marker is mapped to empty, which is the same value OK writes
                // when no specific language is chosen.
                if (language == LTF.SystemLanguage)
                {
                    language = string.Empty;
                }
            }
        }
        // If the resource cannot be read or split, the list keeps only the empty entry.
        try
        {
            string[] names = Translator.LoadLTFResource()[0].Split(';');
            foreach (string name in names)
            {
                if (name.ToUpperInvariant() != LTF.EN.ToUpperInvariant())
                {
                    // A name that LangInfo rejects is dropped without stopping the rest of the
                    // list.
                    try
                    {
                        LangInfo langinfo = new LangInfo(name);
                        LangCombo.Items.Add(langinfo);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        catch
        {
        }
        foreach (object item in LangCombo.Items)
        {
            LangInfo langInfo = (LangInfo)item;
            // Entries without a Culture never match, and the comparison is exact on the two-letter
            // code.
            if (langInfo.Culture != null && langInfo.Culture.TwoLetterISOLanguageName == language)
            {
                LangCombo.SelectedItem = langInfo;
                break;
            }
        }
        if (LangCombo.SelectedIndex < 0)
        {
            LangCombo.SelectedIndex = 0;
        }
    }

    /// <summary>
    /// The dialog opens on the current swatch colour. A new colour is kept only in the panel until
    /// OK converts it with ColorToRGB.
    /// </summary>
    private void TopColor_Click(object sender, EventArgs e)
    {
        colorDialog1.Color = TopColor.BackColor;
        if (colorDialog1.ShowDialog() == DialogResult.OK)
        {
            TopColor.BackColor = colorDialog1.Color;
        }
    }

    /// <summary>
    /// Same pattern as the top colour swatch.
    /// </summary>
    private void BottomColor_Click(object sender, EventArgs e)
    {
        colorDialog1.Color = BottomColor.BackColor;
        if (colorDialog1.ShowDialog() == DialogResult.OK)
        {
            BottomColor.BackColor = colorDialog1.Color;
        }
    }

    /// <summary>
    /// Same pattern as the top colour swatch; the grid colour is stored on OK.
    /// </summary>
    private void GridColor_Click(object sender, EventArgs e)
    {
        colorDialog1.Color = GridColor.BackColor;
        if (colorDialog1.ShowDialog() == DialogResult.OK)
        {
            GridColor.BackColor = colorDialog1.Color;
        }
    }

    /// <summary>
    /// Packs the channels as 0xRRGGBB and drops alpha; for example, R=255, G=128, B=0 gives
    /// 0xFF8000, which is 16744448.
    /// </summary>
    private int ColorToRGB(System.Drawing.Color col)
    {
        return ((int)col.R << 16) | ((int)col.G << 8) | (int)col.B;
    }

    /// <summary>
    /// Writes every control back into CoreAPI.SystemVariables, updates the UserConfig store, saves,
    /// redraws and sets DialogResult to OK. restartNeeded collects the changes that are announced
    /// as needing a restart: caching mode, graphics driver and language.
    /// </summary>
    private void OkBtn_Click(object sender, EventArgs e)
    {
        bool restartNeeded = false;
        CoreAPI.SystemVariables.GradientBackground = GradientViewport.Checked;
        CoreAPI.SystemVariables.RGBGradientTop = ColorToRGB(TopColor.BackColor);
        CoreAPI.SystemVariables.RGBGradientBottom = ColorToRGB(BottomColor.BackColor);
        CoreAPI.SystemVariables.GripPixels = GripSize.IntValue;
        CoreAPI.SystemVariables.RGBGrip = ColorToRGB(GripColor.BackColor);
        CoreAPI.SystemVariables.FilledGrips = FilledGrips.Checked;
        CoreAPI.SystemVariables.FilledSheets = FilledSheets.Checked;
        CoreAPI.SystemVariables.ShowNC = ShowNC.Checked;
        CoreAPI.SystemVariables.TransparentParts = TransparentParts.Checked;

        CoreAPI.SystemVariables.HairCrossPixels = CursorSize.IntValue;
        CoreAPI.SystemVariables.AperturePixels = PickboxSize.IntValue;
        CoreAPI.SystemVariables.GridOn = GridVisibleCheckbox.Checked;
        CoreAPI.SystemVariables.RGBGrid = ColorToRGB(GridColor.BackColor);
        CoreAPI.SystemVariables.GridDX = GridDX.Value;
        CoreAPI.SystemVariables.GridDY = GridDY.Value;
        // Stores Points only when its radio button is checked; any other state stores Lines.
        CoreAPI.SystemVariables.GridMode = ((!GridPointsRadiobutton.Checked) ? GridMode.Lines : GridMode.Points);

        CoreAPI.SystemVariables.RunningObjectSnap = SnapCheckbox.Checked;
        CoreAPI.SystemVariables.GridSnap = SnapToGrid.Checked;
        // Compared before the assignment, so the cache is rebuilt only when the path text really
        // changed.
        bool sharedChanged = CoreAPI.SystemVariables.PathShared != SharedPathCombo.Text;
        // Runs while the old path is still stored, so the old folder's content can seed a new,
        // empty folder.
        CopySharedFilesIfEmpty(CoreAPI.SystemVariables.PathShared, SharedPathCombo.Text);
        CoreAPI.SystemVariables.PathShared = SharedPathCombo.Text;
        // Creates the standard subfolders under CoreAPI.PathShared after the new path has been
        // stored.
        CreateSharedFolders();
        if (sharedChanged && MainForm.MMCache != null)
        {
            MainForm.MMCache.Recache();
        }
        CoreAPI.SystemVariables.FloatingTimeout = FloatingTimeout.IntValue;
        CoreAPI.SystemVariables.TransparentImages = TransparentImagesCheckbox.Checked;
        CoreAPI.SystemVariables.ShowCaptions = ShowCaptions.Checked;
        // Compared with the stored value before it is overwritten, because a change in caching
        // mode triggers the restart message.
        if (CoreAPI.SystemVariables.UseMacMatCaching != UseMacMatCaching.Checked)
        {
            restartNeeded = true;
        }
        CoreAPI.SystemVariables.UseMacMatCaching = UseMacMatCaching.Checked;
        CoreAPI.SystemVariables.ReverseZoom = reverseZoom.Checked;
        CoreAPI.SystemVariables.UseProxy = UseProxy.Checked;
        CoreAPI.SystemVariables.ProxyHost = ProxyHost.Text;
        CoreAPI.SystemVariables.ProxyPort = ProxyPort.Text;
        CoreAPI.SystemVariables.ProxyUser = ProxyUserName.Text;
        CoreAPI.SystemVariables.ProxyPassword = ProxyPassword.Text;
        // Rebuilds the proxy from the values just stored.
        CoreAPI.CreateProxy();
        CoreAPI.SystemVariables.ExpertUser = ExpertUser.Checked;
        // Stores the index plus one, capped at 4: index 0 stores 1 and index 3 stores 4, while no
        // selection (-1) stores 0.
        CoreAPI.SystemVariables.FileScaleMode = (UnitlessDrawingUnits)Math.Min(4, UnitlessCombo.SelectedIndex + 1);
        CoreAPI.SystemVariables.ForceFilePreview = ForceFilePreview.Checked;
        CoreAPI.SystemVariables.HMIVisble = HMIVisible.Checked;
        CoreAPI.SystemVariables.HMIFileName = HMIFileName.Text;
        // Re-applies the HMI visibility to the main form and lays out its toolbar again so the
        // button change shows.
        Program.MainForm.HMIbutton.Visible = CoreAPI.SystemVariables.HMIVisble;
        Program.MainForm.toolbar.LayoutDrawings();
        // Starts from Point, so that bit is set whatever boxes are checked; each checked box then
        // ORs in its own bit.
        ObjectSnapType objectSnapType = ObjectSnapType.Point;
        if (EndPoint.Checked)
        {
            objectSnapType |= ObjectSnapType.EndPoint;
        }
        if (MidPoint.Checked)
        {
            objectSnapType |= ObjectSnapType.MidPoint;
        }
        if (Center.Checked)
        {
            objectSnapType |= ObjectSnapType.Center;
        }
        if (Intersection.Checked)
        {
            objectSnapType |= ObjectSnapType.Intersection;
        }
        if (Nearest.Checked)
        {
            objectSnapType |= ObjectSnapType.Nearest;
        }
        if (Perpendicular.Checked)
        {
            objectSnapType |= ObjectSnapType.Perpendicular;
        }
        if (Quadrant.Checked)
        {
            objectSnapType |= ObjectSnapType.Quadrant;
        }
        if (Tangent.Checked)
        {
            objectSnapType |= ObjectSnapType.Tangent;
        }
        CoreAPI.SystemVariables.DefaultSnapMode = objectSnapType;
        CoreAPI.SystemVariables.AnchorOn = OrthoCheckbox.Checked;
        CoreAPI.SystemVariables.AnchorStepAngle = OrthoStepEdit.Value;
        CoreAPI.SystemVariables.UndoSteps = UndoSteps.IntValue;
        CoreAPI.SystemVariables.AutoSaveDelayMinutes = AutosaveDelay.IntValue;
        ColorUtil.ReinitializeGlobalPalette();
        string language;
        // No selection or index 0 gives an empty language; otherwise the chosen culture's
        // two-letter code is used.
        if (LangCombo.SelectedIndex <= 0)
        {
            language = string.Empty;
        }
        else
        {
            language = (LangCombo.SelectedItem as LangInfo).Culture.TwoLetterISOLanguageName;
        }
        // Only a driver change flags a restart, and an unchanged driver is not rewritten.
        string graphicDriver = (!UseOpenGL.Checked) ? LTF.GDI_GRAPHICS : LTF.OPENGL;
        if (CoreAPI.SystemVariables.GraphicDriver != graphicDriver)
        {
            restartNeeded = true;
            CoreAPI.SystemVariables.GraphicDriver = graphicDriver;
        }
        CoreAPI.SystemVariables.UseFileLocking = UseFileLocking.Checked;
        CoreAPI.SystemVariables.FilledReports = FilledReports.Checked;
        CoreAPI.SystemVariables.NewReports = NewReports.Checked;
        CoreAPI.SystemVariables.RunReportScripts = RunScripts.Checked;
        CoreAPI.SystemVariables.CompressFile = CompressFile.Checked;
        using (UserConfig userConfig = new UserConfig(LTF.dorrotra_ctableconf, false, false))
        {
            // The language is written and a restart is flagged only when it differs from the
            // stored value.
            if (userConfig.String(LTF.ctc_language, string.Empty) != language)
            {
                userConfig[LTF.ctc_language] = language;
                restartNeeded = true;
            }
            List<string> paths = new List<string>();
            bool first = true;
            // The first item is the placeholder and is skipped. The rest are stored in list order,
            // joined with LTF.csc, and read back by LoadSharedPaths.
            foreach (object entry in SharedPathCombo.Items)
            {
                string item = (string)entry;
                if (first)
                {
                    first = false;
                }
                else
                {
                    paths.Add(item);
                }
            }
            userConfig[LTF.ctc_shared] = string.Join(LTF.csc, paths);
            // Stores the displayed text of the selected plot style, which FillPlotStylesList later
            // matches ignoring case.
            userConfig[LTF.ctc_plotstyle] = PlotStylesList.Text;
        }
        // A failed save is ignored, and the values set above stay in CoreAPI.SystemVariables.
        try
        {
            CoreAPI.SaveSystemVariables();
        }
        catch (Exception)
        {
        }
        CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
        // The modal form closes only after this handler returns, so the restart message appears
        // while it is still open.
        base.DialogResult = DialogResult.OK;
        if (restartNeeded)
        {
            MessageBox.Show(LTF.SystemNeedsToBeRestarted);
        }
    }

    /// <summary>
    /// Ensures four subfolders exist by concatenating their names onto CoreAPI.PathShared. Only
    /// when the extensions folder is first created is it filled from the Scripts folder under
    /// PathRes. Any exception stops the remaining steps and shows one message naming the shared
    /// path.
    /// </summary>
    internal static void CreateSharedFolders()
    {
        try
        {
            if (!Directory.Exists(CoreAPI.PathShared + LTF.SharedTableFolder))
            {
                Directory.CreateDirectory(CoreAPI.PathShared + LTF.SharedTableFolder);
            }
            if (!Directory.Exists(CoreAPI.PathShared + LTF.Shared2DFolder))
            {
                Directory.CreateDirectory(CoreAPI.PathShared + LTF.Shared2DFolder);
            }
            if (!Directory.Exists(CoreAPI.PathShared + LTF.Shared3DFolder))
            {
                Directory.CreateDirectory(CoreAPI.PathShared + LTF.Shared3DFolder);
            }
            if (!Directory.Exists(CoreAPI.PathShared + LTF.SharedExtensionsFolder))
            {
                Directory.CreateDirectory(CoreAPI.PathShared + LTF.SharedExtensionsFolder);
                PreferencesForm.CopyDirectory(Path.Combine(CoreAPI.PathRes, LTF.Scripts), CoreAPI.PathShared + LTF.SharedExtensionsFolder, true);
            }
        }
        catch (Exception)
        {
            MessageBox.Show(LTF.FailedSharedFolder + CoreAPI.PathShared + LTF.CharacteristicError);
        }
    }

    /// <summary>
    /// Copies every file of SourcePath, then recurses into each subdirectory. overwriteexisting is
    /// passed to FileInfo.CopyTo, so with false an existing target file throws, and the method
    /// returns false. A missing source copies nothing and returns true.
    /// </summary>
    internal static bool CopyDirectory(string SourcePath, string DestinationPath, bool overwriteexisting)
    {
        bool ok = false;
        try
        {
            // LTF.End is appended only when it is missing, so file and folder names can be
            // concatenated straight onto both paths.
            SourcePath = (SourcePath.EndsWith(LTF.End) ? SourcePath : (SourcePath + LTF.End));
            DestinationPath = (DestinationPath.EndsWith(LTF.End) ? DestinationPath : (DestinationPath + LTF.End));
            if (Directory.Exists(SourcePath))
            {
                if (!Directory.Exists(DestinationPath))
                {
                    Directory.CreateDirectory(DestinationPath);
                }
                string[] files = Directory.GetFiles(SourcePath);
                foreach (string fileName in files)
                {
                    FileInfo fileInfo = new FileInfo(fileName);
                    fileInfo.CopyTo(DestinationPath + fileInfo.Name, overwriteexisting);
                }
                string[] directories = Directory.GetDirectories(SourcePath);
                foreach (string path in directories)
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(path);
                    if (!PreferencesForm.CopyDirectory(path, DestinationPath + directoryInfo.Name, overwriteexisting))
                    {
                        ok = false;
                    }
                }
            }
            ok = true;
        }
        catch (Exception)
        {
            ok = false;
        }
        return ok;
    }

    /// <summary>
    /// Copies the old shared tree only when both folders exist and the new one has no files and no
    /// subfolders, so content is never merged into a folder that already holds anything.
    /// </summary>
    private void CopySharedFilesIfEmpty(string oldshared, string newshared)
    {
        if (!Directory.Exists(oldshared) || !Directory.Exists(newshared))
        {
            return;
        }
        if (Directory.GetFiles(newshared).Length != 0)
        {
            return;
        }
        if (Directory.GetDirectories(newshared).Length != 0)
        {
            return;
        }
        PreferencesForm.CopyDirectory(oldshared, newshared, true);
    }

    /// <summary>
    /// Grip colour picker, using the same pattern as the background swatches.
    /// </summary>
    private void panel1_Click(object sender, EventArgs e)
    {
        colorDialog1.Color = GripColor.BackColor;
        if (colorDialog1.ShowDialog() == DialogResult.OK)
        {
            this.GripColor.BackColor = this.colorDialog1.Color;
        }
    }

    /// <summary>
    /// Reverts the main form's HMI button to the stored setting, undoing live changes made by
    /// HMIVisible_CheckedChanged.
    /// </summary>
    private void CancelBtn_Click(object sender, EventArgs e)
    {
        Program.MainForm.HMIbutton.Visible = CoreAPI.SystemVariables.HMIVisble;
        Program.MainForm.toolbar.LayoutDrawings();
        base.DialogResult = DialogResult.Cancel;
    }

    /// <summary>
    /// Browses for a shared folder. The path gets a trailing separator, is validated, and is then
    /// moved or inserted at position 1, right after the placeholder.
    /// </summary>
    private void button1_Click(object sender, EventArgs e)
    {
        folderBrowserDialog1.RootFolder = Environment.SpecialFolder.MyComputer;
        if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
        {
            string path = folderBrowserDialog1.SelectedPath;
            string directorySeparatorChar = Path.DirectorySeparatorChar.ToString();
            if (!ValidateSharedPath(path + directorySeparatorChar))
            {
                return;
            }
            // Picking a folder already listed only moves it up; for example, [Default, A, B, C]
            // with B chosen becomes [Default, B, A, C].
            int index = SharedPathCombo.Items.IndexOf(path + directorySeparatorChar);
            if (index >= 0)
            {
                SharedPathCombo.Items.RemoveAt(index);
            }
            SharedPathCombo.Items.Insert(1, path + directorySeparatorChar);
            // Six items are the placeholder plus five paths, the same count LoadSharedPaths reads
            // back; a new folder added to a full list pushes the last entry off.
            while (SharedPathCombo.Items.Count > 6)
            {
                SharedPathCombo.Items.RemoveAt(SharedPathCombo.Items.Count - 1);
            }
            SharedPathCombo.Text = path + directorySeparatorChar;
        }
    }

    /// <summary>
    /// Rejects any path inside CoreAPI.PathRoot with a case-insensitive prefix test, then any
    /// folder where a probe file cannot be created; each rejection shows its own message.
    /// </summary>
    private bool ValidateSharedPath(string path)
    {
        string upperInvariant = CoreAPI.PathRoot.ToUpperInvariant();
        if (path.ToUpperInvariant().StartsWith(upperInvariant))
        {
            MessageBox.Show(LTF.ShaedPathNotCud);
            return false;
        }
        if (!this.IsDirectoryWritable(path))
        {
            MessageBox.Show(LTF.SharedPathNotWritable);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Probes by creating a randomly named file with DeleteOnClose, so the file is removed when the
    /// using block closes it. Any exception, such as a missing folder or denied access, returns
    /// false.
    /// </summary>
    public bool IsDirectoryWritable(string dirPath)
    {
        try
        {
            using (FileStream fileStream = File.Create(Path.Combine(dirPath, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose))
            {
            }
            return true;
        }
        catch
        {
            return false;
        }
    }

    private void GradientViewport_CheckStateChanged(object sender, EventArgs e)
    {
        this.UpdateBackgroundGroup();
    }

    /// <summary>
    /// Without a gradient only the top colour is used, so the bottom swatch and its label are
    /// disabled and the top label switches to a plain colour caption.
    /// </summary>
    private void UpdateBackgroundGroup()
    {
        bool gradient = GradientViewport.Checked;
        BottomColor.Enabled = gradient;
        lblBottomColor.Enabled = gradient;
        lblTopColor.Text = ((!gradient) ? LTF.Color : LTF.TopColor);
    }

    private void ShowGrid_CheckedChanged(object sender, EventArgs e)
    {
        this.UpdateGridGroup();
    }

    private void UpdateGridGroup()
    {
        this.ToggleControlsByCheckbox(GridGroup, GridVisibleCheckbox);
    }

    /// <summary>
    /// Enables or disables every other child of the group to match the checkbox, including labels
    /// and picture boxes. The checkbox itself stays enabled so it can be turned back on.
    /// </summary>
    private void ToggleControlsByCheckbox(Control groupcontrol, CheckBox checkbox)
    {
        foreach (Control control in groupcontrol.Controls)
        {
            if (control != checkbox)
            {
                control.Enabled = checkbox.Checked;
            }
        }
    }

    private void GradientViewport_CheckedChanged(object sender, EventArgs e)
    {
    }

    private void SnapCheckbox_CheckedChanged(object sender, EventArgs e)
    {
        this.UpdateSnapGroup();
    }

    private void UpdateSnapGroup()
    {
        this.ToggleControlsByCheckbox(SnapGroup, SnapCheckbox);
    }

    private void OrthoCheckbox_CheckedChanged(object sender, EventArgs e)
    {
        this.UpdateOrthoGroup();
    }

    private void UpdateOrthoGroup()
    {
        this.ToggleControlsByCheckbox(OrthoGroup, OrthoCheckbox);
    }

    private void UserSettingsForm_Shown(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Swallows every key, so the combo's text changes only through browsing or picking a listed
    /// entry.
    /// </summary>
    private void SharedPathCombo_KeyDown(object sender, KeyEventArgs e)
    {
        e.SuppressKeyPress = true;
        e.Handled = true;
    }

    /// <summary>
    /// Choosing the placeholder clears the selection. The replacement text is set through
    /// BeginInvoke, so it runs after the ComboBox finishes handling the selection change.
    /// </summary>
    private void SharedPathCombo_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (SharedPathCombo.SelectedIndex == 0)
        {
            SharedPathCombo.SelectedIndex = -1;
            this.BeginInvoke(new Action(() =>
            {
                SharedPathCombo.Text = CoreAPI.PathData + LTF.DefaultPlotStyleName;
            }));
        }
    }

    /// <summary>
    /// Applied live: the system variable is written and the view redrawn at once, before OK;
    /// FormClosed restores the captured value unless the result is OK.
    /// </summary>
    private void AntiGrainGraphics_CheckedChanged(object sender, EventArgs e)
    {
        CoreAPI.SystemVariables.AntiGrainGraphics = this.AntiGrainGraphics.Checked;
        CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
    }

    /// <summary>
    /// Any close other than OK, including the window's close box, puts back the anti-grain value
    /// captured in Load.
    /// </summary>
    private void PreferencesForm_FormClosed(object sender, FormClosedEventArgs e)
    {
        if (base.DialogResult != DialogResult.OK)
        {
            CoreAPI.SystemVariables.AntiGrainGraphics = this.oldantigrain;
        }
    }

    /// <summary>
    /// Picks the HMI file; with an empty field the dialog starts from LTF.HMIDefaultFile. The
    /// chosen name stays in the read-only text box until OK stores it.
    /// </summary>
    private void button2_Click(object sender, EventArgs e)
    {
        using (OpenFileDialog openFileDialog = new OpenFileDialog())
        {
            openFileDialog.Multiselect = false;
            openFileDialog.Filter = LTF.HMIExtension;
            openFileDialog.FileName = HMIFileName.Text;
            if (HMIFileName.Text == string.Empty)
            {
                openFileDialog.FileName = LTF.HMIDefaultFile;
            }
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                HMIFileName.Text = openFileDialog.FileName;
            }
        }
    }

    /// <summary>
    /// Shows or hides the main form's HMI button immediately; CancelBtn_Click restores the stored
    /// state.
    /// </summary>
    private void HMIVisible_CheckedChanged(object sender, EventArgs e)
    {
        HMIButton.Enabled = HMIVisible.Checked;
        Program.MainForm.HMIbutton.Visible = HMIVisible.Checked;
        Program.MainForm.toolbar.LayoutDrawings();
    }

    private void UseProxy_CheckedChanged(object sender, EventArgs e)
    {
        panel1.Enabled = UseProxy.Checked;
    }

    /// <summary>
    /// Applies a proxy at once from the field values without storing them, and a port that is not
    /// an integer returns without any message. Credentials are set only when the user name is not
    /// blank; otherwise default credentials are used.
    /// </summary>
    private void button2_Click_1(object sender, EventArgs e)
    {
        int port;
        if (!int.TryParse(ProxyPort.Text, out port))
        {
            return;
        }
        CoreAPI.Proxy = new System.Net.WebProxy(ProxyHost.Text, port);
        if (ProxyUserName.Text.Trim() != string.Empty)
        {
            CoreAPI.Proxy.Credentials = new System.Net.NetworkCredential(ProxyUserName.Text, ProxyPassword.Text);
            CoreAPI.Proxy.UseDefaultCredentials = false;
        }
        else
        {
            CoreAPI.Proxy.UseDefaultCredentials = true;
        }
        CoreAPI.Proxy.BypassProxyOnLocal = false;
        // The confirmation text depends on whether the license is a training license.
        if (CoreAPI.DALVEREXLicense.IsTrainingLicense())
        {
            MessageBox.Show(LTF.TrainingHasExpired);
        }
        else
        {
            MessageBox.Show(LTF.ProxyIsSet);
        }
    }

    /// <summary>
    /// Keeps focus in the port box until its text parses as an integer, so "80a" or an empty box
    /// cannot be left.
    /// </summary>
    private void ProxyPort_Validating(object sender, System.ComponentModel.CancelEventArgs e)
    {
        int port;
        if (!int.TryParse(ProxyPort.Text, out port))
        {
            e.Cancel = true;
        }
    }

    /// <summary>
    /// Stored at once when the colour form returns true, not on OK, so Cancel does not undo it.
    /// </summary>
    private void button4_Click(object sender, EventArgs e)
    {
        int rgb = CoreAPI.SystemVariables.PartTextColor;
        if (ColorForm.SelectColor(LTF.Color, false, false, ref rgb, false))
        {
            CoreAPI.SystemVariables.PartTextColor = rgb;
        }
    }

    /// <summary>
    /// The font ID is stored at once, not on OK, so Cancel does not undo it.
    /// </summary>
    private void button3_Click(object sender, EventArgs e)
    {
        SelectFontForm selectFontForm = new SelectFontForm(CoreAPI.SystemVariables.PartTextFont);
        if (selectFontForm.ShowDialog() == DialogResult.OK)
        {
            CoreAPI.SystemVariables.PartTextFont = selectFontForm.SelectedFont.FontID;
        }
    }

    private void button5_Click(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Preset colours are written only to the swatches and the gradient box, so OK saves them like
    /// manual picks.
    /// </summary>
    private void DefaultLight(object sender, EventArgs e)
    {
        TopColor.BackColor = System.Drawing.Color.FromArgb(215, 215, 227);
        BottomColor.BackColor = System.Drawing.Color.FromArgb(250, 250, 250);
        GridColor.BackColor = System.Drawing.Color.Black;
        GradientViewport.Checked = true;
        UpdateBackgroundGroup();
    }
    private void DefaultDark(object sender, EventArgs e)
    {
        TopColor.BackColor = System.Drawing.Color.FromArgb(70, 100, 100);
        BottomColor.BackColor = System.Drawing.Color.FromArgb(0, 0, 0);
        GridColor.BackColor = System.Drawing.Color.White;
        GradientViewport.Checked = true;
        UpdateBackgroundGroup();
    }

    /// <summary>
    /// Builds a new two-item menu on each press and shows it just below the button, after moving
    /// focus to the group.
    /// </summary>
    private void button5_MouseDown(object sender, MouseEventArgs e)
    {
        BackgroundGroup.Focus();
        ContextMenuStrip ctx = new ContextMenuStrip
        {
            ShowCheckMargin = false,
            ShowImageMargin = false,
        };
        var ti1 = new ToolStripMenuItem("Dark default", null, DefaultDark);
        var ti2 = new ToolStripMenuItem("Light default", null, DefaultLight);
        ctx.Items.AddRange(new ToolStripItem[] { ti1, ti2 });
        ctx.Show(button5, new System.Drawing.Point(0, button5.Height), ToolStripDropDownDirection.Default);
    }

    /// <summary>
    /// Opens the shared path text with the shell; failures such as a missing folder are ignored.
    /// </summary>
    private void button6_Click(object sender, EventArgs e)
    {
        try
        {
            System.Diagnostics.Process.Start(SharedPathCombo.Text);
        }
        catch { }
    }

    /// <summary>
    /// Opens the main form's autosave folder with the shell; failures are ignored.
    /// </summary>
    private void AutoSaveFolder_Click(object sender, EventArgs e)
    {
        try
        {
            System.Diagnostics.Process.Start(Program.MainForm.AutoSavePath);
        }
        catch { }
    }

    /// <summary>
    /// Resets the sheet colour to a fixed value, stores it at once and redraws without waiting for
    /// OK.
    /// </summary>
    private void button7_Click(object sender, EventArgs e)
    {
        CoreAPI.SystemVariables.SheetColor = -9868950;
        panel2.BackColor = ColorUtil.DORROTRAIntToColor(CoreAPI.SystemVariables.SheetColor);
        CoreAPI.Redraw();
    }

    /// <summary>
    /// Sheet colour edits are stored immediately. A chosen colour also turns FilledSheets on in the
    /// system variables before the redraw.
    /// </summary>
    private void panel2_Click(object sender, EventArgs e)
    {
        int rgb = CoreAPI.SystemVariables.SheetColor;
        if (ColorForm.SelectColor(LTF.SheetColor, true, true, ref rgb, false))
        {
            CoreAPI.SystemVariables.SheetColor = rgb;
            CoreAPI.SystemVariables.FilledSheets = true;
            panel2.BackColor = ColorUtil.DORROTRAIntToColor(rgb);
            CoreAPI.Redraw();
        }
    }
}
