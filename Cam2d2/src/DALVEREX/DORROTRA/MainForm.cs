/*
 * Runs the main window of a drawing application. It builds the toolbar from a Lisp script, finds
 * command and file-format plugins by reflection, passes mouse, key and window messages to the
 * active event sink, and renders the current drawing. Rendering has two layers: a full render
 * paints the scene and saves it as clear_background_picture, and an overlay pass restores that
 * picture and draws the temporary graphics over it. The inrendering flag stops either layer from
 * re-entering, and need_redraw decides which layer a paint runs. Commands go through
 * InternalRunUserCommand, which holds user_command_active while a command runs, queues a command
 * that arrives meanwhile, and runs a pending autosave first. Startup is ordered: the constructor
 * builds the corner buttons, Form1_Load prepares graphics and unit callbacks, and MainForm_Shown
 * checks the licence, builds the toolbar, loads plugins, opens the first drawing and then handles
 * the command line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using DORROTRA.CAMTools;
using DORROTRA.ILISP;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.IO;
using System.Diagnostics;
using System.Threading;
using ImageTracer;
using System.Security.Cryptography;
using System.Globalization;
using Apps = DALVEREX.DORROTRA;

namespace DALVEREX.DORROTRA
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Graphics back end. Form1_Load sets it up with the driver and viewport size,
        /// MainPanel_Resize resizes it, and the render methods ask it for painters and flips.
        /// </summary>
        public GFX GFX = new GFX();

        /// <summary>
        /// Mouse position in world units, snapped to the grid when grid snap is on. SetWorldPos
        /// sets it, and mouse-downs, running text and double-click picking read it.
        /// </summary>
        public DALVEREX.Genamo.Point2d MouseWorldPos = new DALVEREX.Genamo.Point2d();

        /// <summary>
        /// Mouse position in bottom-up viewport pixels (rows flipped by FlipY). SetWorldPos
        /// recomputes it from the world point, so after snapping it sits on a grid node and not on
        /// the raw mouse pixel.
        /// </summary>
        private Turtle.Point2i mousePos = new Turtle.Point2i(0, 0);

        public Turtle.Point2i GetMousePos
        {
            get
            {
                return mousePos;
            }
        }

        public Panel DockPanel
        {
            get
            {
                return LeftPanel;
            }
        }

        /// <summary>
        /// When true, each full render writes its elapsed milliseconds into the window title in
        /// place of the normal caption.
        /// </summary>
        bool redrawTiming = false;

        /// <summary>
        /// Set by UpdateGFX for a SoftRedraw request and cleared at the start of each full render.
        /// MainPanel_Paint reads it to choose between a full render and an overlay restore.
        /// </summary>
        internal bool need_redraw = false;

        /// <summary>
        /// Invisible cursor made by CreateVoidCursor and set on the viewport, so only the drawn
        /// crosshair marks the mouse. The normal arrow is put back while toolbar or context menus
        /// are open, and this one returns when they close.
        /// </summary>
        Cursor voidcursor = null;

        /// <summary>
        /// Built by the first LispCreateHlpID call and shared by every later help id that has no
        /// address of its own. It is static, so one value serves the whole process.
        /// </summary>
        static string defaultHelpURL = "";

        /// <summary>
        /// System double-click interval in milliseconds. MainPanel_MouseDown uses it to drop a
        /// second left click at the command root.
        /// </summary>
        [DllImport("user32.dll")]
        static extern uint GetDoubleClickTime();

        /// <summary>
        /// Builds a cursor from monochrome AND and XOR masks. CreateVoidCursor uses it for the
        /// invisible cursor.
        /// </summary>
        [DllImport("user32.dll")]
        static extern IntPtr CreateCursor(IntPtr hInst, int xHotSpot, int yHotSpot,
                                          int nWidth, int nHeight, byte[] pvANDPlane, byte[] pvXORPlane);

        /// <summary>
        /// With a null name it returns the handle of this process's executable module, which
        /// CreateCursor takes as its instance handle.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern IntPtr GetModuleHandle(string lpModuleName);

        /// <summary>
        /// Time of the last left click accepted at the command root, in milliseconds (DateTime
        /// ticks divided by 10000). It is compared with the double-click interval.
        /// </summary>
        private long leftmousetime = 0;

        /// <summary>
        /// Command id to command instance. TryAsUserCommand fills it while plugins are scanned, and
        /// a later type that reports the same id replaces the earlier one.
        /// </summary>
        internal Dictionary<string, IUserCommand> usercommands = new Dictionary<string, IUserCommand>();
        /// <summary>
        /// Old help mapping from id to target and tag, filled by LispCreateHelpID.
        /// </summary>
        internal Dictionary<string, DALVEREX.Genamo.Pair<string, string>> helpIdMap = new Dictionary<string, DALVEREX.Genamo.Pair<string, string>>();
        /// <summary>
        /// Tells which help lookup is in use. The last help function the toolbar script calls
        /// decides it: the old one sets false and the new one sets true.
        /// </summary>
        internal static bool UseNewHelp = true;
        /// <summary>
        /// New help mapping from id to help tag, filled by LispCreateHlpID and read by
        /// TryGetHelpTag.
        /// </summary>
        internal Dictionary<string, string> helpIdMapNew = new Dictionary<string, string>();
        /// <summary>
        /// Help address for each id, either the script's own or the default one. TryGetHelpUrl
        /// reads it.
        /// </summary>
        internal Dictionary<string, string> helpIdURL = new Dictionary<string, string>();

        /// <summary>
        /// Id of the last command started. F1 and the help panel pass it to the help system so help
        /// matches the recent command.
        /// </summary>
        internal String LastCommand = "";

        /// <summary>
        /// Formats reported by every IFileReader type found while scanning. The writer list below
        /// is filled the same way from IFileWriter types.
        /// </summary>
        private List<DrawingFormat> filereaderformats = new List<DrawingFormat>();
        private List<DrawingFormat> filewriterformats = new List<DrawingFormat>();

        /// <summary>
        /// Prefix of the window title used by SetDisplayName. It starts from the release state and
        /// version, and CreateToolbar replaces it when Images\BaseName.txt exists.
        /// </summary>
        private string PreName = GetDefaultProgName();

        /// <summary>
        /// Static counters of flips, full redraws and overlay passes. All instances share them, and
        /// the properties below increase them.
        /// </summary>
        private static int flipcnt = 0;
        private static int redrawcnt = 0;
        private static int overlaycnt = 0;

        /// <summary>
        /// Each set also calls SetDebugCaption, so every ++ in the render paths goes through this
        /// setter.
        /// </summary>
        public int FlipCnt
        {
            set
            {
                flipcnt = value;
                SetDebugCaption();
            }
            get
            {
                return flipcnt;
            }
        }
        public int RedrawCnt
        {
            set
            {
                redrawcnt = value;
                SetDebugCaption();
            }
            get
            {
                return redrawcnt;
            }
        }

        public int OverlayCnt
        {
            set
            {
                overlaycnt = value;
                SetDebugCaption();
            }
            get
            {
                return overlaycnt;
            }
        }
        /// <summary>
        /// True while a command runs, and also for the length of a left mouse-down. It blocks
        /// closing, drag-drop, double-click commands and direct starts of a new command; a new
        /// command is queued instead.
        /// </summary>
        public bool user_command_active;
        /// <summary>
        /// Null means the command root. ActiveEventSink falls back to InputRoot.SingletonInstance
        /// in that case.
        /// </summary>
        private EventSink active_event_sink;
        /// <summary>
        /// Pixel area, bottom-up, that the last WinRGB overlay drew on. The next overlay restores
        /// this area from the saved background and adds it to its partial flip. A full WinRGB
        /// render empties it.
        /// </summary>
        private Turtle.Rectangle2 olddirtyrect = new Turtle.Rectangle2();
        /// <summary>
        /// Recent-files list. It exists only when the toolbar script asks for it, and AddToMRU
        /// allows it to be null.
        /// </summary>
        private MRUList mrulist;
        /// <summary>
        /// Text, font and point size set by the script's viewport-text function. Both full render
        /// paths draw the text at the upper-right corner when it is not blank.
        /// </summary>
        private string upperRightViewportText = "";
        private string upperRightViewportFont = "Verdana";
        private double upperRightViewportFontSize = 12.0;

        /// <summary>
        /// Open drawings in tab order. CurrentDrawing must be one of them, and CloseDrawing picks
        /// the next current drawing by index in this list.
        /// </summary>
        private List<Drawing> allDrawings = new List<Drawing>();
        /// <summary>
        /// Backing field of CurrentDrawing. Its setter is the only place that assigns it, so the
        /// activation event and the toolbar stay in step.
        /// </summary>
        Drawing __currentDrawing = null;
        /// <summary>
        /// Created in MainForm_Shown when the UseMacMatCaching system variable is on.
        /// </summary>
        public static Cam2d2.MacMatCache MMCache;
        /// <summary>
        /// When it is set before MainForm_Shown runs, that method opens a web page once the toolbar
        /// is built.
        /// </summary>
        public static bool ShowTempCodePage = false;
        /// <summary>
        /// Re-entry guard shared by the full render and overlay paths of both back ends. A call
        /// made while it is set returns without drawing.
        /// </summary>
        private bool inrendering = false;
        /// <summary>
        /// Assemblies whose types are scanned for commands and file formats. LoadPlugins adds the
        /// executing assembly before it scans.
        /// </summary>
        internal List<System.Reflection.Assembly> loadedassemblies = new List<Assembly>();
        public RPTools.RPToolBar toolbar = null;
        /// <summary>
        /// Built-in apps tab, or null when the toolbar script turned it off. AppToolbarNumControls
        /// keeps its control count from before custom apps were loaded into it.
        /// </summary>
        internal static RPTools.RPToolBarTabArea AppToolbar = null;
        internal static RPTools.RPToolBarTabArea CustomToolbar = null;
        internal static int AppToolbarNumControls = 0;
        /// <summary>
        /// Copy of the last finished full scene, and of any back-buffer changes made after it.
        /// Overlay passes blit or draw it to wipe the previous temporary graphics without a full
        /// render.
        /// </summary>
        public Turtle.Picture clear_background_picture = null;
        public RPTools.RPQuickToolButton HMIbutton = null;
        public RPTools.RPQuickToolButton Rentalbutton = null;
        /// <summary>
        /// Path and display name of a Lisp app, set by SetAppToRun. InternalRunUserCommand also
        /// sets the path for .LSP ids. The static getters below expose both.
        /// </summary>
        private static string appFileToRun = "";
        private static string appFileToRunName = "";
        /// <summary>
        /// Colour generator for part colours. Each time coloured parts are switched on from the
        /// popup menu it is replaced by one with a random start value.
        /// </summary>
        private static NestCNSMelbelia.ColorSmooth col = new NestCNSMelbelia.ColorSmooth(0.01, 0.5, 0.8);

        private int NumStatusBarStaticItems = 1;

        /// <summary>
        /// Prepares the form before it is shown. The licence, toolbar, plugins and first drawing
        /// come later, in MainForm_Shown.
        /// </summary>
        public MainForm()
        {
            GlobalMarker.Initialize();
            InitializeComponent();
            Translator.TranslateForm(this, true);
            CommandLabel3.Text = "";
            ConsoleLabel.Text = "";
            // Calls the protected SetStyle through reflection so these buttons cannot take
            // keyboard focus away from the viewport.
            HelpButton.GetType().GetMethod("SetStyle", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(HelpButton, new object[] { ControlStyles.Selectable, false });
            PopupButton.GetType().GetMethod("SetStyle", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(PopupButton, new object[] { ControlStyles.Selectable, false });
            OrthoButton.GetType().GetMethod("SetStyle", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(OrthoButton, new object[] { ControlStyles.Selectable, false });
            SnapButton.GetType().GetMethod("SetStyle", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(SnapButton, new object[] { ControlStyles.Selectable, false });
            ColorButton.GetType().GetMethod("SetStyle", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ColorButton, new object[] { ControlStyles.Selectable, false });
            ProgressPanel.GetType().GetMethod("SetStyle", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ProgressPanel, new object[] { ControlStyles.Selectable, false });
            // Double buffering is set through reflection because the property is protected on
            // Panel.
            ProgressPanel.GetType().GetProperty("DoubleBuffered", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ProgressPanel, true, null);
            panel2.GetType().GetProperty("DoubleBuffered", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(panel2, true, null);
            // Registers this form as the program's main form before help loading and the rest of
            // setup run.
            Program.MainForm = this;
            CoreAPI.LoadHelpDoc();
            toolStrip1.Renderer = new CustomToolStripProfessionalRenderer();

            // check if this app should be maximized on the secondary display
            int tmp = 0;
            // A nonzero value is written in MainForm_FormClosing when the form last closed on a
            // screen that is not the primary one. It makes the form open maximized on the
            // secondary monitor; otherwise the form is maximized where it opens.
            using (var cfg = new UserConfig("App"))
                tmp = cfg.Int("MinimizedToSecondaryDisplay");
            if (tmp > 0)
                CoreAPI.MaximizeToSecondaryMonitor(this);
            else
                this.WindowState = FormWindowState.Maximized;

            // Small button pinned to the form's top-right corner and brought in front of the other
            // controls. Its visibility follows the HMIVisble system variable.
            HMIbutton = new RPTools.RPQuickToolButton(null, "HMI", Glyphs.HMISwitch);
            HMIbutton.BackColor = RPTools.RPDrawUtil.RGBDarkBG;
            HMIbutton.FlatColor = RPTools.RPDrawUtil.RGBDarkBG;
            HMIbutton.Top = 1;
            HMIbutton.Width = 23;
            // Placed flush with the right edge of the client area. The right anchor keeps it there
            // when the form is resized.
            HMIbutton.Left = this.ClientSize.Width - HMIbutton.Width;
            HMIbutton.Height = 23;
            HMIbutton.Text = "HMI";
            HMIbutton.Click += Hmibtn_Click;
            HMIbutton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            HMIbutton.Visible = CoreAPI.SystemVariables.HMIVisble;
            this.Controls.Add(HMIbutton);
            HMIbutton.BringToFront();

            // Sits just left of the HMI button. MainForm_Shown later sets its caption, colour and
            // visibility from the licence.
            Rentalbutton = new RPTools.RPQuickToolButton(null, "Rentalbutton", null);
            Rentalbutton.BackColor = RPTools.RPDrawUtil.RGBDarkBG;
            Rentalbutton.FlatColor = RPTools.RPDrawUtil.RGBDarkBG;
            Rentalbutton.Top = 1;
            Rentalbutton.Width = 120;
            Rentalbutton.Left = this.ClientSize.Width - Rentalbutton.Width - HMIbutton.Width;
            Rentalbutton.Height = 23;
            Rentalbutton.Caption = LTF.Subscription;
            Rentalbutton.Click += Rentalbutton_Click; ;
            Rentalbutton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            Rentalbutton.Visible = true;

            ToolTips.SetToolTip(Rentalbutton, "Hello");
            this.Controls.Add(Rentalbutton);
            Rentalbutton.BringToFront();
        }

        /// <summary>
        /// Opens the licence user form for the current licence.
        /// </summary>
        private void Rentalbutton_Click(object sender, EventArgs e)
        {
            LicenseSystem.LicenseUserForm.Apply(CoreAPI.DALVEREXLicense);
        }

        /// <summary>
        /// F6 in HandleKey reaches this handler too. A missing executable is reported with its
        /// path. When Program.ShowHMI returns false, the executable is started as a new process.
        /// </summary>
        private void Hmibtn_Click(object sender, EventArgs e)
        {
            if (!File.Exists(CoreAPI.SystemVariables.HMIFileName))
            {
                MessageBox.Show("HMI executable file could not be found!" + CoreAPI.SystemVariables.HMIFileName);
                return;
            }
            if (!Program.ShowHMI())
                Process.Start(CoreAPI.SystemVariables.HMIFileName);
        }

        /// <summary>
        /// Armed by the autosave timer. The next InternalRunUserCommand reads it, clears it and
        /// runs the save before the command.
        /// </summary>
        internal bool AutoSaveTrigger
        {
            get
            {
                return autosave_trigger;
            }
            set
            {
                autosave_trigger = value;
            }
        }

        /// <summary>
        /// Stores a Lisp app's path and display name in static fields, read back through
        /// AppFileToRun and AppFileToRunName.
        /// </summary>
        public static void SetAppToRun(string appFileName, string appName)
        {
            MainForm.appFileToRun = appFileName;
            MainForm.appFileToRunName = appName;
        }

        public static string AppFileToRun
        {
            get { return MainForm.appFileToRun; }
        }
        public static string AppFileToRunName
        {
            get { return MainForm.appFileToRunName; }
        }

        /// <summary>
        /// Also drops a save that is already armed, so a trigger from the old settings does not
        /// fire under the new ones.
        /// </summary>
        internal void UpdateAutoSaveSettings()
        {
            AutoSaveTrigger = false;
            // Negative delays count as 0, which leaves autosave off. Example: 5 minutes gives an
            // interval of 300000 ms.
            int m = Math.Max(CoreAPI.SystemVariables.AutoSaveDelayMinutes, 0);
            this.AutoSaveTimer.Enabled = false;
            if (m > 0)
            {
                this.AutoSaveTimer.Interval = m * 1000 * 60;
                this.AutoSaveTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Adds a command's shortcut text to the tooltip of a toolbar button or menu item. Nothing
        /// happens when the object or id is null, the id is not a registered command, or the
        /// command has no shortcut.
        /// </summary>
        private void UpdateToolTip(object obj, string cmdid)
        {
            IUserCommand ucmd;
            if (cmdid == null || obj == null || !usercommands.TryGetValue(cmdid, out ucmd))
                return;
            string keystr = GetShortkey(cmdid);
            if (keystr == null || keystr == "")
                return;
            RPTools.RPToolButton btn = obj as RPTools.RPToolButton;
            if (btn != null)
            {
                // Quick-access buttons keep their tooltip and gain the key in brackets. Other
                // buttons get only the key when captions are shown, and the bracketed form
                // otherwise. Each call appends again.
                if (btn is RPTools.RPQuickToolButton)
                    btn.ToolTipText += " (" + keystr + ")";
                else if (RPTools.RPToolBar.ShowCaptions)
                    btn.ToolTipText = keystr;
                else
                    btn.ToolTipText += " (" + keystr + ")";
                return;
            }
            RPTools.RPMenuItem mit = obj as RPTools.RPMenuItem;
            if (mit != null)
            {
                // Menu items get only the key as their tooltip, which replaces any earlier text.
                mit.ToolTipText = keystr;
                return;
            }
        }

        /// <summary>
        /// Runs the toolbar Lisp script, with the builder methods below bound to numbered function
        /// names; the script creates tabs, groups, buttons and menus through them. When no toolbar
        /// file is found, a message is shown and add_apps_tab stays true.
        /// </summary>
        private void CreateToolbarFromScript(out bool add_apps_tab)
        {
            add_apps_tab = true;
            CoreLisp L = new CoreLisp();
            string liscreps = CoreAPI.PathLSP;
            string data = CoreAPI.PathData;
            string filename = Path.Combine(liscreps, Program.ToolbarFile);
            // Search order: the configured toolbar file in the script folder, then
            // toolbar.base.txt in the data folder, then toolbar.base.txt and toolbar.default.txt
            // in the script folder.
            if (!File.Exists(filename))
            {
                filename = Path.Combine(data, "toolbar.base.txt");
                if (!File.Exists(filename))
                {
                    filename = Path.Combine(liscreps, "toolbar.base.txt");
                    if (!File.Exists(filename))
                    {
                        filename = Path.Combine(liscreps, "toolbar.default.txt");
                        if (!File.Exists(filename))
                        {
                            MessageBox.Show("Toolbar file not found");
                            return;
                        }
                    }
                }
            }

            // Captured by the lambda bound to function 6 and copied to the out parameter once the
            // script has run.
            bool appstab = true;

            // Binds script function names to the builders below. The script must call them by
            // these names, so renaming one here breaks existing toolbar scripts.
            L.Defun("1", LispCreateToolbarTab);

            L.Defun("2", LispCreateToolbarButton);
            L.Defun("3", LispCreateToolbarGroup);
            L.Defun("4", LispCreateSystemButton);
            L.Defun("5", LispCreateSystemRecentFiles);
            // The script can call this function to leave out the built-in apps tab.
            L.Defun("6", (LE, args) => { appstab = false; return null; });

            // Legacy function that should not be used by new scripts...
            L.Defun("7", LispCreateHelpID);
            L.Defun("8", LispCreateHlpID);
            L.Defun("9", LispLanguage);
            L.Defun("10", LispVPText);

            try
            {
                // Changes the process-wide current directory so relative paths inside the script
                // resolve against the script folder. The change is never undone.
                Directory.SetCurrentDirectory(CoreAPI.PathLSP);
                // Nothing here removes the tabs and buttons built before a script error, so a
                // faulty script leaves a partial toolbar.
                L.Load(filename);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Toolbar loading error: " + ex.Message);
            }

            // After a script error, appstab still holds whatever value it had when the error
            // occurred.
            add_apps_tab = appstab;
        }

        /// <summary>
        /// Script form: text, then an optional font and an optional size. Arguments that are left
        /// out keep the values set before.
        /// </summary>
        private object LispVPText(LispEngine L, Cons args)
        {
            L.GetStringArg(ref args, ref upperRightViewportText);
            if (args != null)
                L.GetStringArg(ref args, ref upperRightViewportFont);
            if (args != null)
                L.GetNumberArg(ref args, ref upperRightViewportFontSize);
            return null;
        }

        /// <summary>
        /// Takes no arguments. When the UI language is set to automatic, the current culture's
        /// two-letter code is returned instead, for example "sv" or "en".
        /// </summary>
        private object LispLanguage(LispEngine L, Cons args)
        {
            L.CheckArgSentinel(args);
            string twoiso = Translator.TwoLetterLanguage;
            if (twoiso == ApplicationLanguages.Auto)
                twoiso = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            return twoiso;
        }

        [Obsolete("Should not be used when the new help system is in the works")]
        private object LispCreateHelpID(LispEngine L, Cons args)
        {
            // Any call switches the program back to the old help lookup, even when the arguments
            // are then ignored.
            UseNewHelp = false;
            string id = null;
            string what = null;
            string tag = null;
            L.GetStringArg(ref args, ref id);
            L.GetStringArg(ref args, ref what);
            if (args != null)
            {
                L.GetStringArg(ref args, ref tag);
            }
            L.CheckArgSentinel(args);
            if (string.IsNullOrWhiteSpace(id) || string.IsNullOrWhiteSpace(what))
                return null;
            helpIdMap[id] = new Genamo.Pair<string, string>(what, tag);
            return null;
        }

        /// <summary>
        /// Script form: id, help tag, optional address. An empty address gives the shared default
        /// address.
        /// </summary>
        private object LispCreateHlpID(LispEngine L, Cons args)
        {
            UseNewHelp = true;
            // The default help address is built once, from the first value returned by clu, and
            // reused for every id without its own address.
            if (string.IsNullOrEmpty(defaultHelpURL))
            {
                int m1, m2, m3, m4, m5;
                CoreAPI.clu(out m1, out m2, out m3, out m4, out m5);
                defaultHelpURL = "https://help.example/Media/3DNC/PlusDocs/v" + m1.ToString() + "/SE/";
            }
            string id = null;
            string what = null;
            string url = "";
            L.GetStringArg(ref args, ref id);
            L.GetStringArg(ref args, ref what);
            if (args != null)
            {
                L.GetStringArg(ref args, ref url);
            }
            // A repeated id overwrites its earlier tag and address.
            helpIdMapNew[id] = what;
            if (url != "")
                helpIdURL[id] = url;
            else
                helpIdURL[id] = defaultHelpURL;
            return null;
        }

        /// <summary>
        /// Takes one tab name and returns the new tab area. The script passes that area to the
        /// group and button functions as their parent.
        /// </summary>
        private object LispCreateToolbarTab(LispEngine L, Cons args)
        {
            string tabname = null;
            L.GetStringArg(ref args, ref tabname);

            L.CheckArgSentinel(args);

            {
                return toolbar.AddTab(tabname);
            }
        }

        /// <summary>
        /// Script form: parent, caption (the type argument), image or nil, uid, shortcut or nil.
        /// The parent's type decides what is built. A tab area gets a button, a button gets a
        /// drop-down menu item, and a menu item gets a sub-item. A caption of "-" makes a separator
        /// instead.
        /// </summary>
        private object LispCreateToolbarButton(LispEngine L, Cons args)
        {
            string name = null;
            string uid = null;
            string type = null;
            string accel = null;

            object incoming = null;
            L.GetArg(ref args, ref incoming, true);

            RPTools.RPToolBarTabArea parentarea = incoming as RPTools.RPToolBarTabArea;
            RPTools.RPToolButton parenttool = incoming as RPTools.RPToolButton;
            RPTools.RPMenuItem parentmenu = incoming as RPTools.RPMenuItem;

            // A parent of any other type is reported through Errors.BadArgumentType.
            if (parentarea == null && parenttool == null && parentmenu == null)
                Errors.BadArgumentType(L, "in method addToolItem (pane)", incoming);
            L.GetStringArg(ref args, ref type);
            if (type == "-")
            {
                // A separator is added only under a menu item or a button. Under a tab area
                // nothing is added, and the remaining arguments are not read.
                if (parentmenu != null && type == "-")
                    parentmenu.DropDownItems.Add(new System.Windows.Forms.ToolStripSeparator());
                else if (parenttool != null)
                    parenttool.LeftMenu.Items.Add(new System.Windows.Forms.ToolStripSeparator());
                return null;
            }

            // A nil in this position skips the optional image argument. The same convention is
            // used for the shortcut below.
            if (args != null && args.Car == null)
                args = args.Cdr as Cons;
            else
                L.GetStringArg(ref args, ref name);
            L.GetStringArg(ref args, ref uid);
            if (args != null && args.Car == null)
                args = args.Cdr as Cons;
            else
            {
                L.GetStringArg(ref args, ref accel);
                // A non-empty shortcut is mapped to the uid in the command-root key map when the
                // button is built.
                if (!string.IsNullOrEmpty(accel))
                    InputRoot.SingletonInstance.MapCommandKey(new ShortCutEx(accel), uid);
            }
            L.CheckArgSentinel(args);

            // A null name, from a nil image argument, gives a null image.
            var img = GetToolImage(name);

            if (parentarea != null)
                return AddButtonTo(parentarea, type, img, uid);
            else if (parenttool != null)
                return AddMenuItemTo(parenttool, type, img, uid);
            else
                return AddSubItemTo(parentmenu, type, img, uid);
        }

        /// <summary>
        /// Returns null for a null name or when loading fails. The exception is swallowed, so a bad
        /// image only leaves the item without a picture.
        /// </summary>
        private static Image GetToolImage(string imgfile)
        {
            Image img = null;
            if (imgfile != null)
            {
                // A name with a dot four characters from the end, like "x.png", is taken as a file
                // in the images folder. Other strings are passed on as given, which may be inline
                // base64 data.
                bool looksline_a_filename = imgfile.Length > 4 && imgfile[imgfile.Length - 4] == '.';
                try
                {
                    if (looksline_a_filename)     // Assume filename is w/o image directory...
                        imgfile = Path.Combine(CoreAPI.PathRes, "Images", imgfile);
                    img = CoreLisp.ImageFromFileOrBase64(imgfile);
                }
                catch { }
            }
            return img;
        }

        private object LispCreateSystemButton(LispEngine L, Cons args)
        {
            // Reuses the button builder with the system button as its parent, so system items
            // follow the same argument rules.
            var c = new Cons(toolbar.SystemButton, args);
            return LispCreateToolbarButton(L, c);
        }

        /// <summary>
        /// Optional image argument. Adds a recent-files entry to the system button's menu and
        /// creates the MRU list that fills its sub-items. A second call replaces mrulist with a new
        /// list.
        /// </summary>
        private object LispCreateSystemRecentFiles(LispEngine L, Cons args)
        {
            string imgfile = "";
            if (args != null)
                L.GetStringArg(ref args, ref imgfile);
            L.CheckArgSentinel(args);
            var img = GetToolImage(imgfile);
            {
                var topitem = new RPTools.RPMenuItem(LTF.RecentFiles, img, null, null);
                toolbar.SystemButton.LeftMenu.Items.Add(topitem);

                // Now create dynamic sublist
                mrulist = new MRUList(topitem, toolbar);

                mrulist.AddDummyItem();
            }
            return null;
        }

        /// <summary>
        /// Script form: tab area, caption. FinishGroup returns the group's button, and the script
        /// can pass it to the button function as a parent for menu items, as CreateToolbar does
        /// with AddMenuItemTo.
        /// </summary>
        private object LispCreateToolbarGroup(LispEngine L, Cons args)
        {
            string caption = null;
            object tmp = null;
            L.GetArg(ref args, ref tmp, true);
            RPTools.RPToolBarTabArea pane = tmp as RPTools.RPToolBarTabArea;
            if (pane == null)
                Errors.BadArgumentType(L, "in method addToolGroup (pane)", tmp);
            L.GetStringArg(ref args, ref caption);
            return pane.FinishGroup(caption);
        }

        /// <summary>
        /// Builds the toolbar. Resource files can override the title prefix, the icon and the
        /// system button image. The script then adds its tabs, the built-in apps tab and custom
        /// toolbar follow, and the layout is fixed before the control joins the form.
        /// MainForm_Shown calls it after the licence check.
        /// </summary>
        private void CreateToolbar()
        {
            // When this file exists, its text replaces the window title prefix.
            if (File.Exists(CoreAPI.PathRes + "Images\\BaseName.txt"))
                PreName = File.ReadAllText(CoreAPI.PathRes + "Images\\BaseName.txt");

            if (File.Exists(CoreAPI.PathRes + "Images\\igemsplus.ico"))
                this.Icon = new System.Drawing.Icon(CoreAPI.PathRes + "Images\\igemsplus.ico");

            Image sysbutton;
            if (File.Exists(CoreAPI.PathRes + "Images\\sysbutton.png"))
                sysbutton = Image.FromFile(CoreAPI.PathRes + "Images\\sysbutton.png");
            else
                sysbutton = Glyphs.sysbutton_new;

            RPTools.RPToolBar.ShowCaptions = CoreAPI.SystemVariables.ShowCaptions;
            toolbar = new RPTools.RPToolBar(CoreAPI.PathData + "CustomTools.xml", sysbutton, true, LTF.AddToQuickAccessTools, LTF.Delete, LTF.AddToCustomToolbar, LTF.Delete, true);
            // Quick buttons that the user adds later get shortcut tooltips through the same logic
            // as the scripted ones.
            toolbar.QuickButtonAdded += (s, e) => UpdateToolTip(s, ((RPTools.RPQuickToolButton)s).Tag as string);
            // While a toolbar menu is open, the viewport shows the normal arrow; the invisible
            // cursor comes back when the menu closes.
            toolbar.MenuShown += (s,e) => MainPanel.Cursor = Cursors.Default;
            toolbar.MenuHidden += (s, e) => MainPanel.Cursor = voidcursor;
            bool add_apps_tab = true;
            CreateToolbarFromScript(out add_apps_tab);
            // Create builtin tab after all other tabs
            if (add_apps_tab)
            {
                AppToolbar = toolbar.AddTab(LTF.APPS);
                AddButtonTo(AppToolbar, LTF.Settings, GetToolImage("dorrotra_settings.png"), "SystemVariables");
                var submenu2 = AppToolbar.FinishGroup(LTF.Tools);
                AddMenuItemTo(submenu2, LTF.ScriptEditor, GetToolImage("script.png"), "ScriptEditor");
                // Counted before ReloadCustomApps adds custom apps to the tab.
                AppToolbarNumControls = AppToolbar.Controls.Count;

                Apps.CommandAppLoad.ReloadCustomApps(false);
            }

            toolbar.CreateCustomToolbar();

            toolbar.FinalizeLayout();

            // Stretches the toolbar from its left edge to the full width of the form.
            toolbar.Width = this.Width - toolbar.Left;

            this.Controls.Add(toolbar);
        }

        bool autosave_trigger = false;

        /// <summary>
        /// Rebuilds the layer menu on every click: an Edit entry, a separator, then one entry per
        /// layer. The current layer has a check, and layers used by the selection are in bold blue.
        /// With no drawing the menu stays empty.
        /// </summary>
        private void layerbutton_Click(object sender, EventArgs e)
        {
            RPTools.RPToolButton button = sender as RPTools.RPToolButton;

            button.ClearLeftMenu();

            if (CurrentDrawing == null)
                return;

            AddEditLayersItemTo(button);
            button.AddLeftMenuItem(null);

            Layer curlayer = CoreAPI.CurrentDrawing.Variables.CurrentLayer.Data;

            bool no_selection;
            var initial_sel_layers = GetLayersToMark(curlayer, out no_selection);

            foreach (Layer layer in CurrentDrawing.Layers)
            {
                Image img = null;
                if (layer == curlayer)
                    img = Glyphs.green_check;
                var item = button.AddLeftMenuItem(layer.Name, img);
                // With no selection nothing is bolded, although the returned set holds the current
                // layer.
                if (!no_selection && initial_sel_layers.Contains(layer))
                {
                    item.Font = new Font(item.Font, FontStyle.Bold);
                    item.ForeColor = Color.Blue;
                }

                // A copy per iteration, so each click handler switches to its own layer.
                Layer change_to_layer = layer;
                item.Click += (s, a) => SwitchToLayer(change_to_layer);
            }
        }

        /// <summary>
        /// Return list of all layers that do matter for this change.
        /// Will return a list of the current layer if there is no selection.
        /// </summary>
        /// <param name="currentlayer"></param>
        /// <param name="no_selection">Tells if it was no selection...</param>
        /// <returns></returns>
        private static Genamo.Set<Layer> GetLayersToMark(Layer currentlayer, out bool no_selection)
        {
            Selection sel = new Selection(CoreAPI.CurrentDrawing);
            if (sel.Count == 0)
            {
                no_selection = true;
                return new Genamo.Set<Layer>(currentlayer);
            }
            no_selection = false;
            return new Genamo.Set<Layer>(from ent in sel select ent.Layer.Data);
        }

        /// <summary>
        /// The Edit entry runs the layer manager command through the normal click handler and shows
        /// its shortcut as tooltip.
        /// </summary>
        private void AddEditLayersItemTo(RPTools.RPToolButton button)
        {
            string cmdid = "LayerManager";
            var item = button.AddLeftMenuItem(LTF.Edit, null, cmdid);
            item.Tag = cmdid;
            item.Click += new RPTools.RPToolButtonExecuteEventHandler(ToolbarButtonClick);
            item.ToolTipText = GetShortkey(cmdid);
        }

        /// <summary>
        /// Registers the uid's caption and image in the shared command map, replacing any earlier
        /// entry, then adds the button. The uid goes in Tag, where ToolbarButtonClick reads it.
        /// </summary>
        private RPTools.RPToolButton AddButtonTo(RPTools.RPToolBarTabArea parent, string text, Image image, string uid)
        {
            RPTools.RPToolBar.CommandMap[uid] = new Tuple<string, Image>(text, image);
            RPTools.RPToolButton btn = parent.AddButton(text, image, uid, true);
            btn.Tag = uid;
            // The layer button rebuilds its menu on each click instead of running a command.
            if (uid == "LayerManager")
                btn.Click += new RPTools.RPToolButtonExecuteEventHandler(layerbutton_Click);
            else
                btn.Click += new RPTools.RPToolButtonExecuteEventHandler(ToolbarButtonClick);
            return btn;
        }

        private RPTools.RPMenuItem AddMenuItemTo(RPTools.RPToolButton parent, string text, Image image, string uid)
        {
            // The first registration of a uid wins for menu items. AddButtonTo always overwrites
            // it.
            if (!RPTools.RPToolBar.CommandMap.ContainsKey(uid))
                RPTools.RPToolBar.CommandMap[uid] = new Tuple<string, Image>(text, image);
            var item = parent.AddLeftMenuItem(text, image, uid);
            InitMenuItem(item, uid);
            return item;
        }

        /// <summary>
        /// The sub-item is built against the toolbar's tab control and appended to the parent's
        /// drop-down list.
        /// </summary>
        private RPTools.RPMenuItem AddSubItemTo(RPTools.RPMenuItem parent, string caption, Image image, string uid)
        {
            if (!RPTools.RPToolBar.CommandMap.ContainsKey(uid))
                RPTools.RPToolBar.CommandMap[uid] = new Tuple<string, Image>(caption, image);
            var item = new RPTools.RPMenuItem(caption, image, uid, toolbar.TabControl);
            parent.DropDownItems.Add(item);
            InitMenuItem(item, uid);
            return item;
        }

        /// <summary>
        /// Adds an entry to the system button's menu, following the same command-map rule as the
        /// other menu builders.
        /// </summary>
        private RPTools.RPMenuItem AddAppMenuItemTo(RPTools.RPToolBar parent, string text, Image image, string uid)
        {
            if (!RPTools.RPToolBar.CommandMap.ContainsKey(uid))
                RPTools.RPToolBar.CommandMap[uid] = new Tuple<string, Image>(text, image);
            var item = parent.SystemButton.AddLeftMenuItem(text, image, uid);
            InitMenuItem(item, uid);
            return item;
        }

        /// <summary>
        /// The uid goes in Tag because ToolbarButtonClick reads the command id from there.
        /// </summary>
        private void InitMenuItem(RPTools.RPMenuItem item, string uid)
        {
            item.Tag = uid;
            item.Click += new RPTools.RPToolButtonExecuteEventHandler(ToolbarButtonClick);
        }

        /// <summary>
        /// Buttons arrive as Controls and menu items as ToolStripMenuItems; both carry the command
        /// id in Tag. A sender of any other type, or a Tag that is not a string, is reported in a
        /// message.
        /// </summary>
        private void ToolbarButtonClick(object sender, EventArgs e)
        {
            string uid = null;
            Control control = sender as Control;
            if (control == null)
            {
                ToolStripMenuItem mit = sender as ToolStripMenuItem;
                if (mit == null)
                {
                    MessageBox.Show("Error in ToolbarButtonClick");
                    return;
                }
                uid = mit.Tag as string;
            }
            else
            {
                uid = control.Tag as string;
            }

            if (uid == null)
            {
                MessageBox.Show("Error in ToolbarButtonClick (2)");
                return;
            }

            RunUserCommand(uid);
            // Each click adds another Idle handler. Application_Idle does nothing unless a command
            // was queued by InternalRunUserCommand.
            Application.Idle += Application_Idle;
        }

        /// <summary>
        /// Runs the command queued by InternalRunUserCommand. The field is cleared before the run,
        /// so a later call of this handler does not run the same command twice.
        /// </summary>
        void Application_Idle(object sender, EventArgs e)
        {
            if (CommandToRun != null)
            {
                var cmd = CommandToRun;
                CommandToRun = null;
                InternalRunUserCommand(cmd);
            }
        }

        /// <summary>
        /// Only the latest queued id is kept. A second queueing before the idle handler runs
        /// replaces the first.
        /// </summary>
        string CommandToRun = null;

        public List<DrawingFormat> FileReaderFormats
        {
            get
            {
                return filereaderformats;
            }
        }

        public List<DrawingFormat> FileWriterFormats
        {
            get
            {
                return filewriterformats;
            }
        }

        /// <summary>
        /// Setting null hands input back to the command root.
        /// </summary>
        public EventSink ActiveEventSink
        {
            get
            {
                if (active_event_sink == null)
                    return InputRoot.SingletonInstance;
                else
                    return active_event_sink;
            }
            set
            {
                active_event_sink = value;
            }
        }

        /// <summary>
        /// Turns a top-down window row into a bottom-up viewport row. With a 600-pixel-high client,
        /// row 0 becomes 599 and row 599 becomes 0.
        /// </summary>
        public int FlipY(int y)
        {
            return MainPanel.ClientSize.Height - y - 1;
        }

        /// <summary>
        /// Applies the unit settings saved in the DORROTRA user configuration to a new drawing,
        /// then writes the result back.
        /// </summary>
        internal void SetDefaultUnits(Drawing d)
        {
            // True only for an en-US culture. It decides the inch defaults used when no setting is
            // saved.
            bool de = System.Globalization.CultureInfo.CurrentCulture.Name == "en-US";
            int lu, au, us, lp, ap;

            using (var cfg = new UserConfig("DORROTRA"))
            {
                lu = cfg.Int("LengthUnit", -1);
                au = cfg.Int("AngleUnit", -1);
                us = cfg.Int("UnitSystem", -1);
                lp = cfg.Int("LengthPrecision", -1);
                ap = cfg.Int("AnglePrecision", -1);
            }

            // A missing setting is -1. On an en-US culture that selects inch units, otherwise the
            // drawing default is kept. The values are then written back so they exist next time.
            if (lu < 0)
            {
                if (de)
                    d.Variables.LinearUnits = UnitType.Inch;
            }
            else
                d.Variables.LinearUnits = (UnitType)lu;

            if (us < 0)
            {
                if (de)
                    d.Variables.UnitSystem = UnitSystem.USInch;
            }
            else
                d.Variables.UnitSystem = (UnitSystem)us;
            // Angle units and both precisions have no culture default. A missing value keeps the
            // drawing's own.
            if (au >= 0)
                d.Variables.AngularUnits = (UnitType)au;
            if (lp >= 0)
                d.Variables.LinearPrecision = lp;
            if (ap >= 0)
                d.Variables.AngularPrecision = ap;

            // Set back values if they did not exist
            using (var cfg = new UserConfig("DORROTRA"))
            {
                cfg["LengthUnit"] = (int)d.Variables.LinearUnits;
                cfg["AngleUnit"] = (int)d.Variables.AngularUnits;
                cfg["UnitSystem"] = (int)d.Variables.UnitSystem;
                cfg["LengthPrecision"] = d.Variables.LinearPrecision;
                cfg["AnglePrecision"] = d.Variables.AngularPrecision;
            }
        }

        /// <summary>
        /// Makes a new empty drawing with the user's default units.
        /// </summary>
        internal void CreateNewDrawing(bool activate)
        {
            Drawing d = new Drawing();
            SetDefaultUnits(d);
            CreateNewDrawing(activate, d);
        }

        /// <summary>
        /// Returns a copy, so callers can close drawings while they loop over the result.
        /// </summary>
        internal List<Drawing> GetAllDrawings()
        {
            List<Drawing> drawings = new List<Drawing>();
            drawings.AddRange(this.allDrawings);
            return drawings;
        }

        /// <summary>
        /// Registers a drawing as an open drawing and makes it current. It can swap in the master
        /// machine, then zooms to the drawing's limits, requests a redraw and clears the drawing's
        /// undo history.
        /// </summary>
        internal void CreateNewDrawing(bool activate, Drawing d, bool usemastermachine = false)
        {
            TabPage p = new TabPage();
            p.ToolTipText = d.FileName;

            // Locks the file unless it is already locked, and CloseDrawing unlocks it.
            if (!FileLocker.IsFileLocked(d.FileName) )
                FileLocker.LockFile(d.FileName);

            p.Tag = d;
            if (d.FileName != null && d.FileName != "")
                p.Text = Path.GetFileName(d.FileName);
            else
                p.Text = LTF.Noname;

            allDrawings.Add(d);
            if (toolbar != null)
                toolbar.AddDrawing(d);
            MainPanel.Cursor = voidcursor;

            // Must follow allDrawings.Add, because the setter throws for a drawing that is not in
            // that list.
            CurrentDrawing = d;

            // The master machine is loaded only when no machine is set or the current one has a
            // different name. Replacing an existing machine is reported to the user.
            if (usemastermachine && CoreAPI.SystemVariables.MasterMachine != "")
            {
                Cam2d2.Machine2 oldMac2 = Cam2d2.CamAPI.Variables.Mac2;
                if (oldMac2 == null || oldMac2.Name != CoreAPI.SystemVariables.MasterMachine)
                {
                    Cam2d2.Machine2 zMac2 = Cam2d2.Machine2.Load(CoreAPI.SystemVariables.MasterMachine);
                    if (zMac2 != null)
                    {
                        Cam2d2.CamAPI.Variables.Mac2 = zMac2;
                        if (Cam2d2.CamAPI.Variables.Mac2 != null && Cam2d2.CamAPI.Variables.Mac2.MachineTemplate != null)
                        {
                            // The template file name is the shared path, then "MachineConfig",
                            // then the machine's template value, then ".dxf".
                            Cam2d2.Machine2.LoadMachineTemplate(CoreAPI.PathShared + "MachineConfig" + Cam2d2.CamAPI.Variables.Mac2.MachineTemplate + ".dxf");
                        }
                        CoreAPI.CurrentDrawing.Variables.MachineTemplateVisible = true;
                        if (oldMac2 != null)
                            MessageBox.Show("Master machine replaces machine: " + oldMac2.Name);
                    }
                }
            }

            var area = new Genamo.Extents2d(d.Variables.Limit1, d.Variables.Limit2);
            // Zooms to the drawing limits with a margin of 5% of their height. Example: limits 100
            // units high give 5 units of padding.
            area.Offset(area.Height * 0.05);
            DirectDrawUtil.ZoomWindow(d, area);
            CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
            CurrentDrawing.ClearUndo();
        }

        /// <summary>
        /// Runs once closing has been allowed. It ends the help document, saves the system
        /// variables, tells shutdown listeners, and stops background licence validation when a
        /// licence object exists.
        /// </summary>
        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            Program.EndHelpDoc();
            CoreAPI.SaveSystemVariables();
            SystemEvents.TriggerOnSystemShutdown();

            if (CoreAPI.DALVEREXLicense != null)
                CoreAPI.DALVEREXLicense.CloseBackgroundValidation();
        }

        /// <summary>
        /// Starts the graphics with the viewport's size, deletes day-old autosaves, starts the
        /// autosave timer and resets the colour palette. It also connects the unit converter to the
        /// current drawing through the Get... callbacks below.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            CoreAPI.CheckVSRedistributable(2013);
            CoreAPI.TemporaryInfoText = "";
            String gd = CoreAPI.SystemVariables.GraphicDriver;
            GFX.Init(gd, MainPanel.ClientSize.Width, MainPanel.ClientSize.Height, MainPanel);
            CleanOldAutoSaveFiles();
            UpdateAutoSaveSettings();
            ColorUtil.ReinitializeGlobalPalette();

            MouseWheel += OnMouseWheel;
            UnitConverter.SetAngularDecimalsCallback(new UnitDecimalsDelegate(GetAngularPrecision));
            UnitConverter.SetLinearDecimalsCallback(new UnitDecimalsDelegate(GetLinearPrecision));
            UnitConverter.SetAngularUnitsCallback(new UnitTypeDelegate(GetAngularUnits));
            UnitConverter.SetLinearUnitsCallback(new UnitTypeDelegate(GetLinearUnits));
            UnitConverter.SetUnitSystemCallback(new UnitSystemDelegate(GetUnitSystem));
            SystemEvents.OnActivateDrawing += SystemEvents_OnActivateDrawing;

            // The invisible cursor must exist before CreateNewDrawing sets it on the viewport.
            // Drawings are first made in MainForm_Shown, which runs after this.
            CreateVoidCursor();
        }

        /// <summary>
        /// Keeps the units button text in step with whichever drawing becomes current.
        /// </summary>
        void SystemEvents_OnActivateDrawing(object sender, ActivateDrawingEventArgs e)
        {
            SetUnitsButton();
        }

        /// <summary>
        /// Returns null when the command has no shortcut.
        /// </summary>
        private string GetShortkey(string cmdid)
        {
            ShortCutEx shortcut = InputRoot.GetShortcutForCommandID(cmdid);
            if (shortcut == null)
                return null;
            return shortcut.ToString();
        }

        /// <summary>
        /// Throws KeyNotFoundException for an id that is not in usercommands.
        /// InternalRunUserCommand calls it only after it has found the id.
        /// </summary>
        private string GetCmdName(string cmdid)
        {
            string id, name;
            ShortCutEx shortcut = null;
            usercommands[cmdid].GetCommandInfo(out name, out id, ref shortcut);
            return name;
        }

        /// <summary>
        /// With no drawing, the unit callbacks fall back to 2 decimals, counter-clockwise degrees,
        /// millimetres and metric.
        /// </summary>
        private int GetAngularPrecision()
        {
            Drawing d = CoreAPI.CurrentDrawing;
            if (d == null)
                return 2;
            return d.Variables.AngularPrecision;
        }

        private int GetLinearPrecision()
        {
            Drawing d = CoreAPI.CurrentDrawing;
            if (d == null)
                return 2;
            return d.Variables.LinearPrecision;
        }

        private UnitType GetAngularUnits()
        {
            Drawing d = CoreAPI.CurrentDrawing;
            if (d == null)
                return UnitType.DegreesCCW;
            return d.Variables.AngularUnits;
        }

        private UnitType GetLinearUnits()
        {
            Drawing d = CoreAPI.CurrentDrawing;
            if (d == null)
                return UnitType.Millimeter;
            return d.Variables.LinearUnits;
        }

        private UnitSystem GetUnitSystem()
        {
            Drawing d = CoreAPI.CurrentDrawing;
            if (d == null)
                return UnitSystem.Metric;
            return d.Variables.UnitSystem;
        }

        /// <summary>
        /// During a command, a right click shows a menu with Enter first, then the active sink's
        /// options. A null option becomes a separator, and options not marked for the right menu
        /// are left out.
        /// </summary>
        private void RightMousePressed()
        {
            if (!this.user_command_active)
            {
                // Without an active command, a right click acts like Enter. Code 13 is the Enter
                // key code.
                CoreUtil.SimulateKeyPress(13);
                return;
            }
            ContextMenuStrip menu = ContextMnu;

            MainPanel.PointToScreen(new Point(this.GetMousePos.X, this.GetMousePos.Y));

            menu.Items.Clear();
            var item = menu.Items.Add(LTF.Enter + " / " + LTF.KeySpace + " / " + LTF.Accept);
            item.Click += delegate(object sender, EventArgs e)
            {
                CoreUtil.SimulateKeyPress(13);
            };
            item.Image = Glyphs.green_check;
            menu.Items.Add(new ToolStripSeparator());

            // Each option is kept in its item's Tag, which MainPopup2_ItemClicked reads back when
            // the item is clicked.
            List<CmdOption> otpions = new List<CmdOption>();
            this.ActiveEventSink.GetCmdOptions(otpions);

            foreach (CmdOption op in otpions)
            {
                if (op == null)
                {
                    ToolStripSeparator sp2 = new ToolStripSeparator();
                    menu.Items.Add(sp2);
                }
                else if (op.ShowInRightMenu)
                {
                    ToolStripItem item2;
                    if (op.Glyph != null)
                        item2 = menu.Items.Add(op.MenuText, op.Glyph);
                    else
                        item2 = menu.Items.Add(op.MenuText);
                    item2.Tag = op;
                }
            }
            if (menu.Items.Count == 0)
                return;

            // Shown at the mouse position in form coordinates. The normal arrow is set so the menu
            // can be used.
            Point p = Program.MainForm.PointToClient(Cursor.Position);

            menu.Show(this, p);
            MainPanel.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Appends text to the console box and copies its last meaningful part to the console label
        /// under the toolbar options.
        /// </summary>
        public void Write(string txt)
        {
            // The prompt marker is added only to the first text written after a WriteLine.
            if (this.newLine)
            {
                txt = "> " + txt;

                this.newLine = false;
            }

            // The text is still prefixed when hidden, but nothing is appended, so the console
            // drops output while the form is invisible.
            if (!this.Visible) return;
            textBox1.AppendText(txt);

            string stripped = txt;

            if (stripped == "> ")
            {
                this.ConsoleLabel.Text = "";
                return;
            }
            if (stripped.StartsWith("> "))
                stripped = stripped.Substring(2);
            // Text that ends in a prompt marker, such as "NAME> " from InternalRunUserCommand, is
            // not copied to the console label.
            if (stripped.EndsWith("> "))
            {
                stripped = "";
                return;
            }
            if (stripped != "")
                this.ConsoleLabel.Text = stripped;
        }
        /// <summary>
        /// Set by WriteLine. It makes the next Write start with the prompt marker.
        /// </summary>
        private bool newLine = false;

        public void ClearCommandInfo()
        {
            CommandLabel3.Text = "";
            ConsoleLabel.Text = "";
            ClearOptions();
        }

        /// <summary>
        /// Adds no line break of its own. It only marks that the next Write begins with the prompt
        /// marker.
        /// </summary>
        public void WriteLine(string txt)
        {
            Write(txt);
            this.newLine = true;
        }

        private void OnMouseWheel(object sender, MouseEventArgs e)
        {
            Drawing d = CurrentDrawing;
            if (d == null)
                return;

            // One wheel notch scales the visible area by 1.2, or by 1/1.2, about the mouse world
            // point. Example: 100 units wide becomes 120 when zooming out.
            double scale;
            if (e.Delta < 0)
                scale = 1.2;
            else
                scale = 1 / 1.2;

            // ReverseZoom swaps the two wheel directions.
            if (CoreAPI.SystemVariables.ReverseZoom)
                scale = 1 / scale;

            Genamo.Extents2d visible = DirectDrawUtil.VisibleWorldRect(d);
            visible.Scale(scale, MouseWorldPos);
            DirectDrawUtil.ZoomWindow(d, visible);
            // Renders at once instead of waiting for a paint, so the zoom shows immediately.
            RenderEntities(null);
        }

        /// <summary>
        /// Redraws only the temporary layer over the saved scene: tracking graphics, overlay
        /// listeners and markers. clear restores the background first, fuscreen_flip asks for a
        /// whole-viewport flip, and gdi_drawrect adds an area that must be flipped too.
        /// </summary>
        internal void RenderOverlay(bool clear, int cursorx, int cursory, bool fuscreen_flip, Turtle.Rectangle2 gdi_drawrect)
        {
            if (GFX.IsOpenGL)
                RenderOverlayOpenGL(clear, cursorx, cursory, fuscreen_flip, gdi_drawrect);
            else
                RenderOverlayWinRGB(clear, cursorx, cursory, fuscreen_flip, gdi_drawrect);
        }

        /// <summary>
        /// This path does not use the dirty rectangle, fuscreen_flip or gdi_drawrect. It always
        /// redraws the whole saved picture and flips the whole viewport.
        /// </summary>
        internal void RenderOverlayOpenGL(bool clear, int cursorx, int cursory, bool fuscreen_flip, Turtle.Rectangle2 gdi_drawrect)
        {
            // This guard stops re-entrant rendering, for instance when a paint message arrives
            // while an overlay or redraw is still running.
            if (inrendering)
                return;
            Drawing drawing = CurrentDrawing;
            if (drawing == null)
                return;

            inrendering = true;
            try
            {
                using (var painter = GFX.CreateDisplayPainter())
                {
                    Genamo.Extents2d visible = DirectDrawUtil.VisibleWorldRect(drawing);
                    // Pixels per world unit across the viewport width. Example: a 1000-pixel panel
                    // showing 200 world units gives a scale of 5.
                    double transform_scale = this.MainPanel.ClientSize.Width / visible.Width;
                    OverlayCnt++;

                    // Moves the visible area's lower-left corner to the origin and scales world
                    // units to pixels.
                    painter.Transform = Turtle.Transform2.Translate(-visible.Left, -visible.Bottom) * Turtle.Transform2.Scale(transform_scale);
                    // Saved so it can be put back after a back-buffer listener may have changed
                    // the painter's transform.
                    var olddxfoffset = painter.Transform;
                    if (clear && this.clear_background_picture != null)
                    {
                        painter.ResetAttributes();
                        painter.DrawPicture(this.clear_background_picture, 0, 0);
                    }

                    // When a listener wants to change the back buffer, it draws into the painter,
                    // and the result becomes the new saved background. Later overlays then keep
                    // its changes.
                    if (SystemEvents.NeedModifyBackBufferEvent)
                    {
                        SystemEvents.TriggerOnModifyBackBuffer(painter, CoreAPI.CurrentDrawing);
                        painter.CopyPicture(ref this.clear_background_picture, 0, 0, painter.Width - 1, painter.Height - 1);
                    }

                    painter.Transform = olddxfoffset;
                    GlobalMarker.Paint(painter);
                    XORDrawer tdrawer = new XORDrawer(painter);
                    // The tracking point is the given cursor pixel converted to world units.
                    tdrawer.TrackingPoint = DirectDrawUtil.ToWorld(drawing, cursorx, cursory);
                    tdrawer.CursorPosition = new Point(cursorx, cursory);

                    try
                    {
                        painter.Color = ColorUtil.DORROTRAIntToRGB(DORROTRAColor.Foreground);
                        // Here overlay listeners draw before the sink's temporary graphics. The
                        // WinRGB path uses the opposite order.
                        SystemEvents.TriggerOnRedrawOverlay(painter, drawing);

                        ActiveEventSink.TriggerTempGraphics(tdrawer);
                    }
                    catch (Exception tg_ex) { CoreAPI.WriteLine("Exception in tempgraphics: " + tg_ex.Message); }

                    FlipCnt++;
                    GFX.Flip(painter, 0, 0, painter.Width - 1, painter.Height - 1);
                }
            }
            catch (Exception e)
            {
                CoreAPI.WriteLine(e.Message);
            }
            finally { inrendering = false; }
        }

        /// <summary>
        /// Flips only what changed. Temporary graphics are drawn through a recorder that collects
        /// their pixel bounds, and the flip covers those bounds together with the previous
        /// overlay's bounds.
        /// </summary>
        internal void RenderOverlayWinRGB(bool clear, int cursorx, int cursory, bool fuscreen_flip, Turtle.Rectangle2 gdi_drawrect)
        {
            if (inrendering)
                return;
            Drawing drawing = CurrentDrawing;
            if (drawing == null)
                return;

            inrendering = true;
            try
            {
                using (var painter = GFX.CreateDisplayPainter())
                {
                    var bbox_recorder = new Turtle.PainterExtentsRecorder();

                    Genamo.Extents2d visible = DirectDrawUtil.VisibleWorldRect(drawing);
                    double transform_scale = this.MainPanel.ClientSize.Width / visible.Width;

                    OverlayCnt++;

                    painter.Transform = Turtle.Transform2.Translate(-visible.Left, -visible.Bottom) * Turtle.Transform2.Scale(transform_scale);
                    var olddxfoffset = painter.Transform;
                    if (clear && this.clear_background_picture != null)
                    {
                        painter.ResetAttributes();
                        // Repaints only the area dirtied by the previous overlay, copying it from
                        // the saved background picture. The floor and ceiling widen the area to
                        // whole pixels so no remnants are left behind.
                        int x = (int)Math.Floor(olddirtyrect.XMin), y = (int)Math.Floor(olddirtyrect.YMin);
                        int w = (int)Math.Ceiling(olddirtyrect.Width), h = (int)Math.Ceiling(olddirtyrect.Height);
                        painter.Blit(this.clear_background_picture, x, y, w, h, x, y, w, h);
                    }

                    if (SystemEvents.NeedModifyBackBufferEvent)
                    {
                        SystemEvents.TriggerOnModifyBackBuffer(painter, CoreAPI.CurrentDrawing);
                        painter.CopyPicture(ref this.clear_background_picture, 0, 0, painter.Width - 1, painter.Height - 1);
                    }

                    // Drawing through the aggregate paints the display and records bounds at the
                    // same time. The restore and back-buffer steps above went straight to the
                    // painter and are not recorded.
                    Turtle.Painter p2 = new Turtle.PainterAggregate(painter, bbox_recorder);
                    p2.Transform = olddxfoffset;
                    XORDrawer tdrawer = new XORDrawer(p2);
                    tdrawer.TrackingPoint = DirectDrawUtil.ToWorld(drawing, cursorx, cursory);
                    tdrawer.CursorPosition = new Point(cursorx, cursory);
                    try
                    {
                        p2.Color = ColorUtil.DORROTRAIntToRGB(DORROTRAColor.Foreground);
                        ActiveEventSink.TriggerTempGraphics(tdrawer);
                        SystemEvents.TriggerOnRedrawOverlay(p2, drawing);
                    }
                    catch (Exception tg_ex) { CoreAPI.WriteLine("Exception in tempgraphics: " + tg_ex.Message); }
                    var bbox = bbox_recorder.RecordedExtents;
                    // Grows the recorded bounds by the cursor size plus one pixel, so the
                    // crosshair drawn around the tracking point is included in the next partial
                    // flip.
                    bbox = bbox.Offset(tdrawer.TempGraphicsCursorSize + 1);
                    // The whole viewport is flipped, and only the new bounds are kept as the next
                    // dirty area.
                    if (fuscreen_flip)
                    {
                        GFX.Flip(painter, 0, 0, painter.Width - 1, painter.Height - 1);
                        FlipCnt++;
                        olddirtyrect = bbox;
                    }
                    else
                    {
                        // Flip or partial flip...
                        Turtle.Rectangle2 dr = new Turtle.Rectangle2();
                        dr.Append(bbox);
                        // The flip area must include the old overlay bounds as well as the new
                        // ones, or the previous overlay would stay on screen where nothing now
                        // covers it.
                        dr.Append(olddirtyrect);
                        if (gdi_drawrect != null)
                            dr.Append(gdi_drawrect);

                        if (!dr.Empty)
                        {
                            // Clipped to the painter's pixel range, 0 to width-1 and 0 to
                            // height-1, before the flip.
                            dr = new Turtle.Rectangle2(Math.Max(0, dr.XMin), Math.Max(0, dr.YMin), Math.Min(painter.Width - 1, dr.XMax), Math.Min(painter.Height - 1, dr.YMax));
                            // Skips the flip when the clipped area is below about one pixel, since
                            // a partial flip that small would have no visible effect.
                            if (dr.Area > 0.9) // Ignore less than 1x1 pixels...
                                GFX.Flip(painter, Turtle.GFXUtil.RealToInt(dr.XMin), Turtle.GFXUtil.RealToInt(dr.YMin), Turtle.GFXUtil.RealToInt(dr.XMax), Turtle.GFXUtil.RealToInt(dr.YMax));
                        }
                        olddirtyrect = bbox;
                    }

                    // Clamps the stored dirty rectangle to the painter size so the next blit from
                    // the background picture stays inside the bitmap.
                    if (!olddirtyrect.Empty)
                        olddirtyrect = new Turtle.Rectangle2(Math.Max(0, olddirtyrect.XMin), Math.Max(0, olddirtyrect.YMin),
                                                         Math.Min(painter.Width, olddirtyrect.XMax), Math.Min(painter.Height, olddirtyrect.YMax));
                }
            }
            catch (Exception e)
            {
                CoreAPI.WriteLine(e.Message);
            }
            finally { inrendering = false; }
        }

        private void SetDebugCaption()
        {
        }
        

        /// <summary>
        /// Draws the grid over the drawing limits, whichever corner is which, either as lines or as
        /// one pixel per node. Every node goes through ToScreen before drawing. With a zero step in
        /// dots mode the loops would not move forward, and only the dot limit would end them.
        /// </summary>
        private void DrawGrid(Turtle.Painter where, Drawing drw)
        {
            double dx = CoreAPI.SystemVariables.GridDX;
            double dy = CoreAPI.SystemVariables.GridDY;
            DALVEREX.Genamo.Point2d p1 = drw.Variables.Limit1;
            DALVEREX.Genamo.Point2d p2 = drw.Variables.Limit2;
            double x1 = Math.Min(p1.x, p2.x);
            double x2 = Math.Max(p1.x, p2.x);
            double y1 = Math.Min(p1.y, p2.y);
            double y2 = Math.Max(p1.y, p2.y);
            int rgb = CoreAPI.SystemVariables.RGBGrid;

            if (CoreAPI.SystemVariables.GridMode == GridMode.Lines)
            {
                where.Color = rgb;
                // The count is rounded down so the lines end exactly on a grid multiple inside the
                // limits, and each axis is capped at 1000 lines. Example: a width of 103 with dx
                // 10 gives 11 lines, running from x1 to x1+100.
                int nx = (int)Math.Floor((x2 - x1) / dx);
                int ny = (int)Math.Floor((y2 - y1) / dy);
                x2 = x1 + dx * nx;
                y2 = y1 + dy * ny;
                nx++;
                ny++;
                if (nx > 1000)
                    nx = 1000;
                if (ny > 1000)
                    ny = 1000;
                for (int i = 0; i < nx; i++)
                {
                    double x = x1 + dx * i;
                    Turtle.Point2i s1 = DirectDrawUtil.ToScreen(drw, new Genamo.Point2d(x, y1));
                    Turtle.Point2i s2 = DirectDrawUtil.ToScreen(drw, new Genamo.Point2d(x, y2));
                    where.DrawLine(s1.X, s1.Y, s2.X, s2.Y);
                }
                for (int i = 0; i < ny; i++)
                {
                    double y = y1 + dy * i;
                    Turtle.Point2i s1 = DirectDrawUtil.ToScreen(drw, new Genamo.Point2d(x1, y));
                    Turtle.Point2i s2 = DirectDrawUtil.ToScreen(drw, new Genamo.Point2d(x2, y));
                    where.DrawLine(s1.X, s1.Y, s2.X, s2.Y);
                }
            }
            else
            {
                int nrDots = 0;

                for (double x = x1; x <= x2; x += dx)
                {
                    for (double y = y1; y <= y2; y += dy)
                    {
                        Turtle.Point2i s = DirectDrawUtil.ToScreen(drw, new DALVEREX.Genamo.Point2d(x, y));
                        where.SetPixel(s.X, s.Y, rgb);
                        // Dots mode stops after about one million pixels so a fine grid over large
                        // limits cannot stall the redraw.
                        if (nrDots++ > 1000000)
                            return;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the live cursor position, not the last mouse event, in bottom-up viewport pixels.
        /// </summary>
        internal Point AsyncCursorPosition
        {
            get
            {
                Point probe = MainPanel.PointToClient(Cursor.Position);
                return new Point(probe.X, FlipY(probe.Y));
            }
        }

        /// <summary>
        /// Full render of the current drawing followed by an overlay pass with a full flip, on
        /// whichever back end is active.
        /// </summary>
        public void RenderEntities(Turtle.Rectangle2 gdi_drawrect)
        {
            if (GFX.IsOpenGL)
                RenderEntitiesOpenGL(gdi_drawrect);
            else
                RenderEntitiesWinRGB(gdi_drawrect);
        }
        /// <summary>
        /// Order: background, grid, entities in draw order (selected ones drawn again in selected
        /// mode), grips of selected entities, world graphics from the sink and listeners, then the
        /// text labels. The finished frame is saved as the clear background before the overlay
        /// pass.
        /// </summary>
        public void RenderEntitiesWinRGB(Turtle.Rectangle2 gdi_drawrect)
        {
            if (inrendering)
                return;
            inrendering = true;
            need_redraw = false;
            Drawing drawing = CurrentDrawing;
            // A full render replaces the whole frame, so no old overlay area is left to restore.
            olddirtyrect = new Turtle.Rectangle2();
            if (drawing == null)
            {
                // The flag is cleared before the early return so a later render is not blocked
                // while there is no drawing.
                inrendering = false;
                using (var painter = GFX.CreateDisplayPainter())
                {
                    // With no drawing, the viewport is cleared to a fixed colour and flipped, and
                    // no overlay pass runs.
                    painter.Clear(0xa9d9e9);
                    GFX.Flip(painter, 0, 0, painter.Width - 1, painter.Height - 1);
                }
                return;
            }
            Stopwatch sw = new Stopwatch();
            sw.Start();
            using (var painter = GFX.CreateDisplayPainter())
            {
                try
                {
                    if (CoreAPI.SystemVariables.GradientBackground)
                        painter.FillGradientRectangle(0, 0, painter.Width - 1, painter.Height - 1, CoreAPI.SystemVariables.RGBGradientBottom, CoreAPI.SystemVariables.RGBGradientTop);
                    else
                        painter.Clear(CoreAPI.SystemVariables.RGBGradientTop);
                    // Keeps the redraw id between 0 and 999999 so it never overflows, however many
                    // redraws there are.
                    drawing.CurrentRedrawID = (drawing.CurrentRedrawID + 1) % 1000000;
                    painter.Transform = drawing.CurrentViewTransform;
                    if (CoreAPI.SystemVariables.GridOn)
                        DrawGrid(painter, drawing);
                    RedrawCnt++;
                    painter.AntiGrain = CoreAPI.SystemVariables.AntiGrainGraphics;
                    Genamo.Matrix2d current = new Genamo.Matrix2d();
                    bool lineweighton = CoreAPI.SystemVariables.LineWeightOn;

                    RegenData rd = new RegenData(drawing);
                    List<Entity> selected_entities = new List<Entity>();

                    foreach (Entity ent in drawing.DrawOrder)
                    {
                        // The entity being drawn is set as the painter's Tag, and the Tag is
                        // cleared after the loop.
                        painter.Tag = ent;
                        // Entities on hidden layers are skipped, whether selected or not, so they
                        // also get no grips.
                        if (ent.Layer.Data.Visible)
                        {
                            ent.DirectDraw(painter, rd, DirectDrawMode.Normal, drawing);
                            if (ent.Selected)
                            {
                                ent.DirectDraw(painter, rd, DirectDrawMode.Selected, drawing);
                                selected_entities.Add(ent);
                            }
                        }
                    }
                    painter.Tag = null;
                    // Grips are drawn only when the active sink asks for them, and only for the
                    // selected entities drawn above.
                    if (CoreAPI.ActiveEventSink.DrawGrips)
                    {
                        painter.ResetAttributes();
                        painter.Transform = drawing.CurrentViewTransform;
                        foreach (Entity e in selected_entities)
                        {
                            List<Grip> grips = e.Grips;
                            if (grips != null)
                                foreach (Grip gr in grips)
                                    gr.Draw(painter);
                        }
                    }

                    painter.ResetAttributes();
                    painter.Transform = drawing.CurrentViewTransform;
                    ActiveEventSink.OnRedrawWorld(painter);
                    SystemEvents.TriggerOnRedrawWorld(painter, drawing);
                    // Drawn in screen space in red, placed from an 8 mm distance converted to
                    // pixels. y counts up from the bottom, so Height minus twice that distance is
                    // near the top.
                    if (!string.IsNullOrWhiteSpace(drawing.GlobalTextInfo))
                    {
                        painter.Transform = Turtle.Transform2.Identity;
                        painter.Font = "Segoe UI";
                        painter.AntiGrain = false;
                        painter.Color = 0xFF0000;
                        double px, py;
                        painter.MillimetersToPixels(8, 8, out px, out py);
                        painter.DrawText(drawing.GlobalTextInfo, px, painter.Height - px * 2, px, 0, Turtle.TextAlign.Top | Turtle.TextAlign.Left);
                    }
                    if (!string.IsNullOrWhiteSpace(this.upperRightViewportText))
                    {
                        painter.ResetAttributes();
                        painter.Color = 0xFF0000;
                        painter.Font = this.upperRightViewportFont;
                        // Placed 4 pixels in from the viewport's upper-right corner. Rows count up
                        // from the bottom, so Height minus 4 is near the top.
                        painter.DrawText(this.upperRightViewportText, this.MainPanel.Width - 4, this.MainPanel.Height - 4, this.upperRightViewportFontSize, 0, Turtle.TextAlign.Top | Turtle.TextAlign.Right);
                    }
                }
                catch (Exception e)
                {
                    CoreAPI.WriteLine("MainForm.cs, RenderEntities(), exception occurred: " + e.Message);
                    // CurrentDrawing should probably never be null for a file to be created.
                    // It has been an issue with some exceptions in CoreAPI.UpdateDisplayName after
                    // showing a message box for this exception.
                    CoreAPI.CurrentDrawing.Log("Internal error:\n" + e.StackTrace);
                }
                finally
                {
                    // Cleared before the overlay call below, whose own guard would otherwise make
                    // it return at once.
                    inrendering = false;
                    // The finished scene is saved as the clear background so the overlay passes
                    // can restore it without a full redraw. This runs even after an exception.
                    painter.CopyPicture(ref this.clear_background_picture, 0, 0, painter.Width - 1, painter.Height - 1);
                }
            }
            sw.Stop();
            if (redrawTiming)
                this.Text = sw.ElapsedMilliseconds.ToString();

            // Draws the overlay immediately with a full-screen flip so the newly rendered scene
            // and the temporary graphics appear together.
            RenderOverlayWinRGB(false, GetMousePos.X, GetMousePos.Y, true, gdi_drawrect);
            // Refreshes the running text for the mouse's world position after every full render.
            CoreAPI.RunningInfoText = ActiveEventSink.GetRunningText(MouseWorldPos);
        }

        /// <summary>
        /// Same steps as the WinRGB render, except the background order noted below. It leaves the
        /// dirty rectangle alone, because only the WinRGB overlay uses it.
        /// </summary>
        public void RenderEntitiesOpenGL(Turtle.Rectangle2 gdi_drawrect)
        {
            if (inrendering)
                return;
            inrendering = true;
            need_redraw = false;
            Drawing drawing = CurrentDrawing;
            if (drawing == null)
            {
                inrendering = false;
                using (var painter = GFX.CreateDisplayPainter())
                {
                    painter.Clear(0xa9d9e9);
                    GFX.Flip(painter, 0, 0, painter.Width - 1, painter.Height - 1);
                }
                return;
            }
            Stopwatch sw = new Stopwatch();
            sw.Start();
            using (var painter = GFX.CreateDisplayPainter())
            {
                try
                {
                    // Unlike the WinRGB path, the OpenGL path always clears first and only then
                    // draws the gradient on top.
                    painter.Clear(CoreAPI.SystemVariables.RGBGradientTop);
                    if (CoreAPI.SystemVariables.GradientBackground)
                        painter.FillGradientRectangle(0, 0, painter.Width - 1, painter.Height - 1, CoreAPI.SystemVariables.RGBGradientBottom, CoreAPI.SystemVariables.RGBGradientTop);

                    drawing.CurrentRedrawID = (drawing.CurrentRedrawID + 1) % 1000000;
                    painter.Transform = drawing.CurrentViewTransform;
                    if (CoreAPI.SystemVariables.GridOn)
                        DrawGrid(painter, drawing);
                    RedrawCnt++;
                    painter.AntiGrain = CoreAPI.SystemVariables.AntiGrainGraphics;
                    Genamo.Matrix2d current = new Genamo.Matrix2d();
                    bool lineweighton = CoreAPI.SystemVariables.LineWeightOn;

                    RegenData rd = new RegenData(drawing);
                    List<Entity> selected_entities = new List<Entity>();

                    foreach (Entity ent in drawing.DrawOrder)
                    {
                        painter.Tag = ent;
                        if (ent.Layer.Data.Visible)
                        {
                            ent.DirectDraw(painter, rd, DirectDrawMode.Normal, drawing);
                            if (ent.Selected)
                            {
                                ent.DirectDraw(painter, rd, DirectDrawMode.Selected, drawing);
                                selected_entities.Add(ent);
                            }
                        }
                    }
                    painter.Tag = null;
                    if (CoreAPI.ActiveEventSink.DrawGrips)
                    {
                        painter.ResetAttributes();
                        painter.Transform = drawing.CurrentViewTransform;
                        foreach (Entity e in selected_entities)
                        {
                            List<Grip> grips = e.Grips;
                            if (grips != null)
                                foreach (Grip gr in grips)
                                    gr.Draw(painter);
                        }
                    }

                    painter.ResetAttributes();
                    painter.Transform = drawing.CurrentViewTransform;
                    ActiveEventSink.OnRedrawWorld(painter);
                    SystemEvents.TriggerOnRedrawWorld(painter, drawing);
                    if (!string.IsNullOrWhiteSpace(drawing.GlobalTextInfo))
                    {
                        painter.Transform = Turtle.Transform2.Identity;
                        painter.Font = "Segoe UI";
                        painter.AntiGrain = false;
                        painter.Color = 0xFF0000;
                        double px, py;
                        painter.MillimetersToPixels(8, 8, out px, out py);
                        painter.DrawText(drawing.GlobalTextInfo, px, painter.Height - px * 2, px, 0, Turtle.TextAlign.Top | Turtle.TextAlign.Left);
                    }
                    if (!string.IsNullOrWhiteSpace(this.upperRightViewportText))
                    {
                        painter.ResetAttributes();
                        painter.Color = 0xFF0000;
                        painter.Font = this.upperRightViewportFont;
                        painter.DrawText(this.upperRightViewportText, this.MainPanel.Width - 4, this.MainPanel.Height - 4, this.upperRightViewportFontSize, 0, Turtle.TextAlign.Top | Turtle.TextAlign.Right);
                    }
                }
                catch (Exception e)
                {
                    CoreAPI.WriteLine("MainForm.cs, RenderEntities(), exception occurred: " + e.Message);
                    // CurrentDrawing should probably never be null for a file to be created.
                    // It has been an issue with some exceptions in CoreAPI.UpdateDisplayName after
                    // showing a message box for this exception.
                    CoreAPI.CurrentDrawing.Log("Internal error:\n" + e.StackTrace);
                }
                finally
                {
                    inrendering = false;
                    painter.CopyPicture(ref this.clear_background_picture, 0, 0, painter.Width - 1, painter.Height - 1);
                }
            }
            sw.Stop();
            if (redrawTiming)
                this.Text = sw.ElapsedMilliseconds.ToString();

            RenderOverlayOpenGL(false, GetMousePos.X, GetMousePos.Y, true, gdi_drawrect);
            CoreAPI.RunningInfoText = ActiveEventSink.GetRunningText(MouseWorldPos);
        }

        /// <summary>
        /// Scans the executing assembly for commands and file formats, then raises the startup
        /// event. The event is raised even when the scan failed part way.
        /// </summary>
        private void LoadPlugins()
        {
            loadedassemblies.Add(Assembly.GetExecutingAssembly());
            try
            {
                ScanAssemblies();
            }
            catch (Exception e)
            {
                MessageBox.Show("Hittade ingen namnrymd med plugin-kommandon: " + e.Message);
            }
            SystemEvents.TriggerOnSystemStartup();
        }

        /// <summary>
        /// Each type is tried as a command and as a file reader or writer. The module boot methods
        /// then run in a fixed order. An exception at any step ends the scan, and the boot calls
        /// after it are skipped.
        /// </summary>
        private void ScanAssemblies()
        {
            foreach (Assembly a in loadedassemblies)
            {
                foreach (Type t in a.GetTypes())
                {
                    TryAsUserCommand(t);
                    TryAsFileReader(t);
                }
            }

            DALVEREX.DORROTRA.CAD.ModuleBoot.Load();
            Cam2d2.ModuleBoot.Load();
            ImageTracer.ModuleBoot.Load();
            DALVEREX.DORROTRA.SignMaker.TileMaker.Internal.ModuleBoot.Load();
            global::DORROTRA.CAMTools.ModuleBoot.Load();
            global::DORROTRA.ParamShape.ModuleBoot.Load();
            global::DORROTRA.Piping.ModuleBoot.Load();
            ModuleBoot.Load();
            CoreAPI.WriteLine("");
        }

        /// <summary>
        /// Creates instances through the parameterless constructor; a type that is both reader and
        /// writer is created twice. Creation is not guarded here, so an abstract class or one with
        /// no such constructor throws and ends the scan.
        /// </summary>
        private void TryAsFileReader(Type t)
        {
            if (t.IsInterface)
                return;

            if (typeof(IFileReader).IsAssignableFrom(t))
            {
                IFileReader cmd = System.Activator.CreateInstance(t) as IFileReader;
                if (cmd != null)
                    cmd.GetSupportedFormats(filereaderformats);
            }

            if (typeof(IFileWriter).IsAssignableFrom(t))
            {
                IFileWriter cmd = System.Activator.CreateInstance(t) as IFileWriter;
                if (cmd != null)
                    cmd.GetSupportedFormats(filewriterformats);
            }
        }

        /// <summary>
        /// A type that cannot be created or that fails to describe itself is echoed to the console
        /// and skipped, and the scan goes on.
        /// </summary>
        private void TryAsUserCommand(Type t)
        {
            if (t.IsInterface)
                return;

            if (typeof(IUserCommand).IsAssignableFrom(t))
            {
                IUserCommand cmd = null;
                bool creation_ok = false;
                try
                {
                    cmd = (IUserCommand)System.Activator.CreateInstance(t);
                    creation_ok = true;
                }
                catch (Exception e)
                {
                    CoreAPI.EchoLine("Could not instanciate plugin class " + t.Name + ": " + e.Message);
                }
                if (creation_ok)
                {
                    string CmdName, CmdID;
                    ShortCutEx Shortcut = null;
                    try
                    {
                        cmd.GetCommandInfo(out CmdName, out CmdID, ref Shortcut);
                        // A later command reporting the same id replaces the earlier one.
                        usercommands[CmdID] = cmd;
                        if (Shortcut != null)
                            InputRoot.SingletonInstance.MapCommandKey(Shortcut, CmdID);
                    }
                    catch (Exception e)
                    {
                        CoreAPI.EchoLine("Exception in constructor of " + t.Name + ": " + e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a registered command for the given command uid
        /// if present, else null.
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        public IUserCommand GetUserCommand(string uid)
        {
            if (usercommands.ContainsKey(uid))
            {
                return usercommands[uid];
            }
            else { return null; }
        }

        private void MainPanel_Paint(object sender, PaintEventArgs e)
        {
            int cheight = MainPanel.ClientSize.Height;
            // Converts the clip rectangle from top-down window coordinates to the bottom-up
            // viewport coordinates used by FlipY. Example: with a 600-pixel-high client and a clip
            // at Y=10, Height=20, the rectangle spans rows 569 to 589.
            Turtle.Rectangle2 rdt = new Turtle.Rectangle2(e.ClipRectangle.X, cheight - (e.ClipRectangle.Y + e.ClipRectangle.Height) - 1, e.ClipRectangle.X + e.ClipRectangle.Width - 1, cheight - e.ClipRectangle.Y - 1);
            if (WindowState == FormWindowState.Minimized)
                return;
            if (CurrentDrawing == null)
            {
                // With no drawing, the panel is filled grey through its own Graphics, bypassing
                // the graphics back end.
                using (var g = MainPanel.CreateGraphics())
                    g.FillRectangle(Brushes.DarkGray, MainPanel.ClientRectangle);
                return;
            }
            // A full render is done only when a redraw is pending. Otherwise the overlay is
            // restored over the saved background.
            if (need_redraw)
                RenderEntities(rdt);
            else
                RenderOverlay(true, GetMousePos.X, GetMousePos.Y, false, rdt);
        }

        public Drawing CurrentDrawing
        {
            get
            {
                return __currentDrawing;
            }
            set
            {
                // Setting null skips the activation event and only tells the toolbar.
                if (value == null)
                {
                    __currentDrawing = null;
                    toolbar.ActivateDrawing();
                    return;
                }
                // Only drawings registered in allDrawings can become current. Any other drawing
                // throws.
                if (allDrawings.Contains(value))
                {
                    // Setting the drawing that is already current does nothing, so the activation
                    // event fires only on a real change.
                    if (value != __currentDrawing)
                    {
                        __currentDrawing = value;
                        SystemEvents.TriggerOnActivateDrawing(__currentDrawing);
                        toolbar.ActivateDrawing();
                    }
                }
                else
                    throw new Exception("CurrentDrawing is not contained in list of valid drawings");
            }
        }

        /// <summary>
        /// Reacts only when the pixel changed. A middle-button drag pans the view and renders
        /// fully. Other moves update the world position and redraw only the overlay.
        /// </summary>
        private void MainPanel_MouseMove(object sender, MouseEventArgs e)
        {
            int Y = FlipY(e.Y);
            if (e.X != GetMousePos.X || Y != this.GetMousePos.Y)
            {
                Drawing drawing = CurrentDrawing;

                if (drawing == null)
                {
                    CoreAPI.RunningInfoText = "";
                    return;
                }
                try
                {
                    if (e.Button == MouseButtons.Middle)
                    {
                        int dx = e.X - GetMousePos.X;
                        int dy = Y - GetMousePos.Y;
                        // Pans by the pixel difference from the last stored position. Rows are
                        // flipped, so moving the mouse 10 pixels up shifts the view 10 pixels up.
                        drawing.CurrentViewTransform = drawing.CurrentViewTransform * Turtle.Transform2.Translate(dx, dy);
                        SetWorldPos(e.X, Y);
                        RenderEntities(null);
                    }
                    else
                    {
                        SetWorldPos(e.X, Y);
                        // After SetWorldPos, GetMousePos is the snapped position, so the overlay
                        // is drawn at the grid node.
                        RenderOverlay(true, GetMousePos.X, GetMousePos.Y, false, null);
                    }
                }
                catch (Exception xyzzy)
                {
                    CoreAPI.WriteLine("Error in MouseMove: " + xyzzy.Message);
                }
                CoreAPI.RunningInfoText = ActiveEventSink.GetRunningText(MouseWorldPos);
            }
        }

        /// <summary>
        /// Expects a current drawing, because both conversions use it.
        /// </summary>
        private void SetWorldPos(int x, int y)
        {
            MouseWorldPos = DirectDrawUtil.ToWorld(CurrentDrawing, x, y);
            if (CoreAPI.SystemVariables.GridSnap)
            {
                // Rounds to the nearest grid node. Example: x=7.4 with GridDX=5 becomes 5, and 7.6
                // becomes 10.
                MouseWorldPos.x = Math.Round(MouseWorldPos.x / CoreAPI.SystemVariables.GridDX) * CoreAPI.SystemVariables.GridDX;
                MouseWorldPos.y = Math.Round(MouseWorldPos.y / CoreAPI.SystemVariables.GridDY) * CoreAPI.SystemVariables.GridDY;
            }
            // The screen position is recomputed from the snapped world point so the cursor is
            // drawn on the grid node.
            mousePos = DirectDrawUtil.ToScreen(CurrentDrawing, MouseWorldPos);
        }

        private void MainPanel_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (this.ActiveEventSink is InputRoot)
                {
                    // Ticks divided by 10000 gives milliseconds, the same unit GetDoubleClickTime
                    // returns. A second click within that window is dropped so a double-click does
                    // not also trigger two mouse-downs at the root.
                    long leftmousenow = DateTime.Now.Ticks / 10000;
                    if (leftmousenow - leftmousetime < GetDoubleClickTime())
                        return;
                    leftmousetime = leftmousenow;
                }
                Drawing drawing = CurrentDrawing;
                bool old = user_command_active;
                try
                {
                    // Marks a command as active during the mouse-down, and the finally block
                    // restores the earlier value even if the event sink throws.
                    user_command_active = true;
                    if (drawing != null)
                    {
                        SetWorldPos(e.X, FlipY(e.Y));
                        ActiveEventSink.TriggerMouseDown(this.MouseWorldPos);
                    }
                    else
                        ActiveEventSink.TriggerMouseDown(Genamo.Point2d.Origo);
                }
                finally
                {
                    user_command_active = old;
                }
            }
            else if (e.Button == MouseButtons.Right)
                RightMousePressed();
        }

        private void MainPanel_SizeChanged(object sender, EventArgs e)
        {
            CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
        }

        /// <summary>
        /// Escape is sent to listeners before anything else, even when it only closes the context
        /// menu. InternalRunUserCommand calls this handler with a null sender to cancel a running
        /// command.
        /// </summary>
        private void MainForm_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Escape:
                    SystemEvents.TriggerOnEscapePressed();
                    break;
                default:
                    break;
            }

            if (e.KeyCode == Keys.Escape && ContextMnu.Visible)
            {
                // If context menu is visible, hide it!
                ContextMnu.Close();
                return;
            }
            if (this.ActiveEventSink is InputRoot)
            {
                // At the command root, Delete is remapped to the E key and Backspace to Ctrl+Z
                // before the key is handled.
                if (e.KeyCode == Keys.Delete)
                    e = new KeyEventArgs(Keys.E);
                if (e.KeyCode == Keys.Back)
                    e = new KeyEventArgs(Keys.Z | Keys.Control);
            }
            this.HandleKey(e);
        }
        /// <summary>
        /// Function keys with fixed meanings are handled here. Every other key goes to the active
        /// sink, and so do F5 and Z without their special modifiers.
        /// </summary>
        public void HandleKey(KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.F1:
                    Translator.InvokeHelp(this, NothingToHelpFor);
                    break;
                case Keys.F8:
                    ToggleOrtho(); break;
                case Keys.F5:
                    if (e.Modifiers == Keys.Control)
                        ToggleGlobalMarker();
                    else
                        this.ActiveEventSink.OnKeyDown(e);
                    break;
                case Keys.F6:
                    Hmibtn_Click(this, new EventArgs());
                    break;
                case Keys.F3:
                    ToggleGridSnap();
                    break;
                case Keys.F9:
                    ToggleOSnap(); break;
                case Keys.Z:
                    // Ctrl+Shift+Z toggles transparent parts. Backspace at the root arrives as
                    // plain Ctrl+Z and goes to the sink.
                    if (e.Modifiers == (System.Windows.Forms.Keys.Control | Keys.Shift))
                    {
                        CoreAPI.SystemVariables.TransparentParts = !CoreAPI.SystemVariables.TransparentParts;
                        CoreAPI.Redraw();
                    }
                    else
                        this.ActiveEventSink.OnKeyDown(e);
                    break;
                default:
                    this.ActiveEventSink.OnKeyDown(e);
                    break;
            }
        }

        private void ToggleGlobalMarker()
        {
            GlobalMarker.On = !GlobalMarker.On;
            CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
            if (GlobalMarker.On)
                CoreAPI.EchoLine("Global Marker turned ON.");
            else
                CoreAPI.EchoLine("Global Marker turned OFF.");
        }

        /// <summary>
        /// Shows the system cursor again when the mouse leaves the viewport while a drawing is
        /// open.
        /// </summary>
        private void MainPanel_MouseLeave(object sender, EventArgs e)
        {
            if (CoreAPI.CurrentDrawing != null)
                Cursor.Show();
        }

        private void MainPanel_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                ActiveEventSink.OnMouseUp();
        }
        /// <summary>
        /// Refuses to close during a command. Otherwise it writes the logbook, lets the close-all
        /// command close the drawings (which may cancel), and records which screen the form is on
        /// for the next start.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = false;
            // Closing is refused while a command is running, unless the program is already
            // terminating.
            if (user_command_active || (!(ActiveEventSink is InputRoot)))
            {
                if (!Program.Terminated)
                {
                    MessageBox.Show(LTF.ACommandIsCurrentlyActive);
                    e.Cancel = true;
                    return;
                }
            }
            // The logbook file is overwritten with the current drawing's log, or with a fixed note
            // when no drawing is open.
            if (CoreAPI.CurrentDrawing != null)
                File.WriteAllText(CoreAPI.PathData + @"\logbook.log", CoreAPI.CurrentDrawing.LogBookToString());
            else
                File.WriteAllText(CoreAPI.PathData + @"\logbook.log", "No drawings in this session.");

            if (!Apps.CommandCloseAll.Apply(true))
            {
                e.Cancel = true;
                return;
            }

            // Stored as 1 when the form is on a screen other than the primary one. The constructor
            // reads it back at the next start.
            Screen scr = Screen.FromControl(Program.MainForm);
            using (var cfg = new UserConfig("App"))
                cfg["MinimizedToSecondaryDisplay"] = scr.Primary ? 0 : 1;
        }

        /// <summary>
        /// Logs the command name on a background task, so the UI thread does not wait. Errors in
        /// the task are not observed here.
        /// </summary>
        private void RegisterCommandLog(string name)
        {
            var task = new System.Threading.Tasks.Task(() =>
            {
                CoreAPI.RegisterCommandLogAsynch(name);
            });
            task.Start();
        }

        /// <summary>
        /// A mode that is on gives its button a darker grey than a mode that is off, the same
        /// colours ToggleOrtho and ToggleOSnap use.
        /// </summary>
        internal void UpdateToggleButtonsStates()
        {
            if (CoreAPI.SystemVariables != null)
            {
                OrthoButton.BackColor = CoreAPI.SystemVariables.AnchorOn ? Color.FromArgb(211, 211, 211) : Color.FromArgb(245, 245, 245);
                SnapButton.BackColor = CoreAPI.SystemVariables.RunningObjectSnap ? Color.FromArgb(211, 211, 211) : Color.FromArgb(245, 245, 245);
            }
        }

        /// <summary>
        /// Builds the title prefix from the first value of clu and the release state. The text ends
        /// in "v", so a version written after it reads as part of it.
        /// </summary>
        private static string GetDefaultProgName()
        {
            int m1, m2, m3, m4, m5;
            CoreAPI.clu(out m1, out m2, out m3, out m4, out m5);
            // Small version numbers are shown as a year. Example: 14 becomes 2014 in the title.
            if (m1 > 10)
                m1 += 2000;
            switch (Program.ReleaseState)
            {
                case ProgramReleaseState.Alpha:
                    return "DORROTRA - DALVEREX Engineering Manufacturing System " + m1.ToString() + " ALPHA v";
                case ProgramReleaseState.Beta:
                    return "DORROTRA - DALVEREX Engineering Manufacturing System " + m1.ToString() + " BETA v";
                default:
                    return "DORROTRA - DALVEREX Engineering Manufacturing System " + m1.ToString() + " v";
            }
        }

        /// <summary>
        /// Startup after the form appears, in this order: licence check, toolbar, console line,
        /// plugins and shortcuts (the tooltip pass needs them), the first drawing, command-line
        /// files, trial handling, then the 3D5X command or the update check, and last a Lisp file
        /// given on the command line.
        /// </summary>
        private void MainForm_Shown(object sender, EventArgs e)
        {

            SplashForm.TryShow();

            CoreAPI.CreateProxy();
            WriteWJSLog(CoreAPI.PathData + "WJS.log", "General init about to start...");
            {
                CoreAPI.TrialLicense = false;
                CoreAPI.clu(true);
                if (CoreAPI.DALVEREXLicense.APICanRefresh())
                {
                    CoreAPI.DALVEREXLicense.StartBackgroundValidation();
                }
                // When the Starter check fails, the session is marked as a trial.
                if (!CoreAPI.clu("Starter", true, false, true))
                {
                    CoreAPI.TrialLicense = true;
                }

                CoreAPI.DALVEREXLicense.CheckAndValidateLicense();
            }

            WriteWJSLog(CoreAPI.PathData + "WJS.log", "License check okay...");
            WriteWJSLog(CoreAPI.PathData + "WJS.log", "License type: " + CoreAPI.DALVEREXLicense.GetLicenseType().ToString() );
            WriteWJSLog(CoreAPI.PathData + "WJS.log", "Trial mode:" + CoreAPI.TrialLicense.ToString());
            WriteWJSLog(CoreAPI.PathData + "WJS.log", "Show temp code page: " + ShowTempCodePage.ToString());

            CreateToolbar();

            WriteWJSLog(CoreAPI.PathData + "WJS.log", "Toolbar created...");

            if (CoreAPI.DALVEREXLicense.APICanRefresh())
            {
                Rentalbutton.Visible = true;
                Rentalbutton.Caption = CoreAPI.DALVEREXLicense.GetRentalButtonText();
                Rentalbutton.BackColor = Color.FromArgb(0xc0, 0xff, 0xc0);
                Rentalbutton.FlatColor = Color.FromArgb(0xc0, 0xff, 0xc0);
            }
            else
            {
                Rentalbutton.Visible = false;
            }

            Rentalbutton.Visible = false;
            Application.DoEvents();

            if (ShowTempCodePage)
            {
                Process.Start("http://news.example/2021/tempcode");
            }

            WriteWJSLog(CoreAPI.PathData + "WJS.log", "Rental verificaitono updated...");

            WriteFirstConsoleLine();
            WriteWJSLog(CoreAPI.PathData + "WJS.log", "First console line created...");
            DPIFixForBottomPanel();
            WriteWJSLog(CoreAPI.PathData + "WJS.log", "DPI fix created...");

            Random r = new Random(0);

            UpdateToggleButtonsStates();

            WriteWJSLog(CoreAPI.PathData + "WJS.log", "Toggle buttons states updated...");

            // Plugins must be loaded before the tooltip pass, which only handles ids found in
            // usercommands.
            LoadPlugins();
            InputRoot.SingletonInstance.AddUserShortkeys(CoreAPI.PathData + "Shortkeys.txt");

            WriteWJSLog(CoreAPI.PathData + "WJS.log", "Shortkeys and plugings loaded...");

            RecurseUpdateTooltips(toolbar);

            WriteWJSLog(CoreAPI.PathData + "WJS.log", "Recurse update tooltips updated...");

            // In translation generation mode, the dump command runs and the program exits without
            // opening a drawing.
            if (Program.TranslationGenerationMode)
            {
                InternalRunUserCommand("DumpTranslation");
                Application.Exit();
                return;
            }

            WriteWJSLog(CoreAPI.PathData + "WJS.log", "Calling CommandNew.apply...");

            // Opens the first drawing before any command-line files are handled.
            CommandNew.Apply();
            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            if (CoreAPI.SystemVariables.UseMacMatCaching)
                MMCache = new Cam2d2.MacMatCache();

            WriteWJSLog(CoreAPI.PathData + "WJS.log", "MAC Mat cache created...");

            // Added once the first drawing exists. Each later activation renders at once when no
            // command runs, or requests a soft redraw during a command, and then refreshes the
            // colour indicator.
            SystemEvents.OnActivateDrawing += delegate(object __sender, ActivateDrawingEventArgs ea)
            {
                if (user_command_active)
                    CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
                else
                    RenderEntities(null);
                UpdateObjectPropertyCombos();
            };

            WriteWJSLog(CoreAPI.PathData + "WJS.log", "activate drawing updated...");

            UpdateObjectPropertyCombos();

            WriteWJSLog(CoreAPI.PathData + "WJS.log", "Updated object property combos...");

            string[] cmdarray = Environment.GetCommandLineArgs();
            bool next3d5x = false, nextlisp = false, legacy_hide = false;
            string liscmd = "";
            Cam2d2.Bev5xV2.Command3D5XV2.fname = "";

            WriteWJSLog(CoreAPI.PathData + "WJS.log", "Starting iterating command lines...");

            // Index 0 is the executable path. Flags that take a value consume the argument that
            // follows them.
            for (int idx = 1; idx < cmdarray.Length; ++idx)
            {
                string cmditem = cmdarray[idx];
                // LEGACY_HIDE makes the loop skip the argument after it.
                if (legacy_hide)
                {
                    legacy_hide = false;
                }
                else if (next3d5x)
                {
                    Cam2d2.Bev5xV2.Command3D5XV2.fname = cmditem;
                    next3d5x = false;
                }
                else if (nextlisp)
                {
                    liscmd = cmditem; nextlisp = false;
                }
                else if (cmditem.ToUpperInvariant() == "/3D5X")
                {
                    next3d5x = true;
                }
                else if (cmditem.ToUpperInvariant() == "/IGNORE")
                {
                }
                else if (cmditem.ToUpperInvariant() == "/LISP")
                {
                    nextlisp = true;
                }
                else if (cmditem.ToUpperInvariant() == "LEGACY_HIDE")
                {
                    legacy_hide = true;
                }
                else
                {
                    try
                    {
                        // .IGPN files are not opened. They are handed to the 3D5X command after
                        // licence checks finish.
                        if (cmdarray[idx].ToUpperInvariant().EndsWith(".IGPN"))
                            Cam2d2.Bev5xV2.Command3D5XV2.fname = cmdarray[idx];
                        else
                            CommandOpen.Apply(cmdarray[idx], true, false, true);
                    }
                    catch (Exception ecmd)
                    {
                        CoreAPI.WriteLine(ecmd.Message);
                    }
                }
            }

            WriteWJSLog(CoreAPI.PathData + "WJS.log", "Command line args handled...");

            {
                // Only a Trial licence type shows the trial form. Declining it, or having no trial
                // rentals left, exits the program.
                if (CoreAPI.TrialLicense)
                {
                    WriteWJSLog(CoreAPI.PathData + "WJS.log", "Trial license detected. Asking for ok to apply Trial license...");

                    if (CoreAPI.DALVEREXLicense.GetLicenseType() == LicenseSystem.MyLicenseType.Trial)
                    {
                        // Wait for splash form to close if it is shown.
                        while (SplashForm.IsShown)
                        {
                            Application.DoEvents();
                            Thread.Sleep(100);
                        }

                        if (LicenseSystem.TrialForm.Apply())
                            CoreAPI.TrialLicense = (!CoreAPI.clu("Starter", false, true, true));
                        else
                        {
                            WriteWJSLog(CoreAPI.PathData + "WJS.log", "Trial mode denied... exiting");
                            Application.Exit();
                            return;
                        }
                        if (CoreAPI.TrialLicense && CoreAPI.DALVEREXLicense.GetMaxTrialRentals() <= 0)
                        {
                            WriteWJSLog(CoreAPI.PathData + "WJS.log", "Max trial rental reached... exiting");
                            Application.Exit();
                            return;
                        }
                    }
                    if (CoreAPI.TrialLicense)
                        CoreAPI.ShowNewsMessage(LTF.DORROTRATrialMode, true);
                }
            }

            // A 3D5X file given on the command line that exists runs that command, and the update
            // check is skipped.
            if (!string.IsNullOrWhiteSpace(Cam2d2.Bev5xV2.Command3D5XV2.fname) && File.Exists(Cam2d2.Bev5xV2.Command3D5XV2.fname))
            {
                RunUserCommand("Cam2d2.Bev5xV2.Command3D5XV2");
            }
            else
            {
                CheckForNewVersion();
            }

            // A Lisp file given with /LISP runs last, in a new Lisp engine.
            if (liscmd != "")
            {
                new Cam2d2.DORROTRALispEngine().Load(liscmd);
            }
        }

        private void WriteWJSLog(string v1, string v2)
        {
        }

        /// <summary>
        /// Checks at most once every 14 days, only for a valid local licence and outside DEV mode.
        /// It offers the updater when the published version is newer and clu accepts the year and
        /// lead values taken from that version string.
        /// </summary>
        private void CheckForNewVersion()
        {
            if (CoreAPI.BugReportPath != "")
                return;     // Were in DEV or similar mode. No auto-updates whatsoever are needed..

            if (CoreAPI.DALVEREXLicense.GetLicenseType() != LicenseSystem.MyLicenseType.Local || !CoreAPI.DALVEREXLicense.IsLicenseValid())
                return;     // Only for valid local licenses...

            DateTime storedtime;
            bool autoupdate;
            using (var cfg = new UserConfig("App"))
            {
                if (!DateTime.TryParse(cfg.String("LastUpdateCheckDate", ""), out storedtime))
                    storedtime = DateTime.MinValue;
                autoupdate = cfg.Bool("UpdateCheckActivated", true);
            }
            DateTime now = DateTime.Now;
            // Counts whole calendar days, ignoring the time of day. A missing or unreadable stored
            // date counts as long ago, so the check runs and stores today's date.
            int delta = (now.Date - storedtime.Date).Days;
            // Example: a last check on the 1st and today the 15th gives 14, so the check runs; the
            // 14th gives 13, so it does not.
            if (delta >= 14)
            {
                // With checks turned off, the date is not stored, so the interval test passes
                // again at every start.
                if (!autoupdate)
                    return;
                using (var cfg = new UserConfig("App"))
                    cfg["LastUpdateCheckDate"] = DateTime.Now.Date.ToString(CultureInfo.InvariantCulture);
                string str = CoreAPI.NewVersionString;
                if (str == "")
                    return;
                // Assumes the version string is at least 7 characters long, with two digits at
                // index 3 and one at index 6. A shorter or non-numeric string throws here.
                string minor_s = str.Substring(3, 2);
                string leadweek_s = str.Substring(6, 1);
                int year = int.Parse(minor_s, CultureInfo.InvariantCulture);
                int lead = int.Parse(leadweek_s, CultureInfo.InvariantCulture);
                if (!CoreAPI.clu(year, lead))
                    return;

                if (str != "" && AutoUpdateForm.IsNewer(CoreAPI.VersionString, str))
                {
                    AutoUpdateForm.Apply();
                }
            }
        }

        /// <summary>
        /// On a first start (no Setup folder in the data area) it copies settings from the previous
        /// version's folder, or else from the installed Setup resources. It then loads the system
        /// variables and creates the shared folders. It uses only paths, no form.
        /// </summary>
        public static void InitSystem()
        {
            int m1, m2, m5, m3, m4;

            string prefixpath = CoreAPI.PathData.TrimEnd(new char[] { '\\', '/' });
            CoreAPI.clu(out m1, out m2, out m5, out m3, out m4);

            string pathres = "";

            bool SubstituteSettings = false;

            if (!Directory.Exists(Path.Combine(prefixpath, "Setup")))
            {
                // First time startup will here be corrected from different DORROTRA-version-based
                // settings to file from this version. Note that the main CTOR will be called once
                // the data-area have been copied over for default settings...

                try
                {

                    int preversion = m1 - 1;
                    // Versions up to 14 look for data from version 10. Otherwise the folder is
                    // named after the previous major version, e.g. m1=21 gives "200.0".
                    if (preversion <= 13)
                        preversion = 10;
                    // The previous version's folder is a sibling of the data folder, named by the
                    // version number followed by "0.0".
                    pathres = Path.Combine(Path.GetDirectoryName(prefixpath), preversion.ToString() + "0.0");
                    SubstituteSettings = true;

                    if (Directory.Exists(pathres))
                    {
                        // Previous version existed...
                        PreferencesForm.CopyDirectory(pathres, prefixpath, true);
                        // Always reset special folders for this version of DORROTRA when run the first time...
                        // Last version is named also TFX.TXRNC in special folders...
                        if (preversion == 20)
                        {
                            prefixpath = Path.Combine(prefixpath, "TFX.TXRNC");
                            Directory.Delete(prefixpath, true);
                            Directory.CreateDirectory(prefixpath);
                            pathres = Path.Combine(CoreAPI.PathRes, "TFX.TXRNC");
                            PreferencesForm.CopyDirectory(pathres, prefixpath, true);
                        }
                    }
                    else
                    {
                        // Copy file system data from vanilla resources (Example latest use of 2.0) installation
                        prefixpath = Path.Combine(prefixpath, "Setup");
                        Directory.CreateDirectory(prefixpath);
                        pathres = Path.Combine(CoreAPI.PathRes, "Setup");
                        PreferencesForm.CopyDirectory(pathres, prefixpath, true);
                    }
                }
                catch (Exception fse)
                {
                    MessageBox.Show("Failed to set up default data area: " + fse.Message);
                }
            }
            // Loaded after the copy, so a first start reads the copied settings.
            CoreAPI.LoadSystemVariables();

            if (SubstituteSettings)
            {
                // A shared path that still points into the copied "Setup" folder is cleared so the
                // new installation picks its own default.
                if (CoreAPI.SystemVariables.PathShared.Trim(new char[] { '\\', '/' }) == Path.Combine(pathres, "Setup"))
                    CoreAPI.SystemVariables.PathShared = "";
                CoreAPI.SaveSystemVariables();
            }

            PreferencesForm.CreateSharedFolders();
        }

        /// <summary>
        /// Walks the control tree. Toolbar buttons and all their menu levels get shortcut tooltips,
        /// and other controls are searched for buttons inside them.
        /// </summary>
        private void RecurseUpdateTooltips(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                RPTools.RPToolButton btn = child as RPTools.RPToolButton;
                if (btn != null)
                {
                    UpdateToolTip(btn, btn.Tag as string);
                    if (btn.LeftMenu != null)
                    {
                        foreach (var it in btn.LeftMenu.Items)
                        {
                            var item = it as RPTools.RPMenuItem;
                            if (item != null)
                            {
                                UpdateToolTip(item, item.Tag as string);
                                RecurseUpdateMenuTooltips(item);
                            }
                        }
                    }
                }
                else
                    RecurseUpdateTooltips(child);
            }
        }

        private void RecurseUpdateMenuTooltips(RPTools.RPMenuItem parent)
        {
            foreach (var anyChild in parent.DropDownItems)
            {
                RPTools.RPMenuItem child = anyChild as RPTools.RPMenuItem;
                if (child != null)
                {
                    UpdateToolTip(child, child.Tag as string);
                    RecurseUpdateMenuTooltips(child);
                }
            }
        }

        private void DPIFixForBottomPanel()
        {
            int base_height = ColorButton.Height;
        }

        private void WriteFirstConsoleLine()
        {
            // E.g. DORROTRA - DALVEREX Engineering Manufacturing System 2014 v13.221.5 - #.##.#. DirectDrawGDI [OpenGL v2.1.2 on Intel HD 2000 64Mb]
            string progname = CoreAPI.ProductName(true);
            string restname = "[© " + DateTime.Now.Year.ToString() + " DALVEREX AB]";
            string builddate = CoreAPI.VersionDate.ToString("yyyy-MM-dd");
            string version = CoreAPI.VersionString.Substring(1);
            if (IntPtr.Size == 4)
                version += " x32";
            else
                version += " x64";

            string firstline = String.Join(" ", new string[] { progname, restname, "-", "Compiled", builddate, "-", "SW", version, "-", "HW", this.GFX.DriverString });

            this.Write(firstline);
        }

        /// <summary>
        /// Refreshes the colour indicator for the current drawing, and does nothing when no drawing
        /// is open.
        /// </summary>
        public void UpdateObjectPropertyCombos()
        {
            Drawing drawing = CurrentDrawing;

            if (drawing == null)
                return;

            UpdateColorIndicator(drawing);
        }

        /// <summary>
        /// Paints the colour button's image with the colour of the selected entities. Without a
        /// selection it uses the current colour, resolved against the current layer's colour. Only
        /// entities in model space are checked.
        /// </summary>
        private void UpdateColorIndicator(Drawing drawing)
        {
            var layercol = ColorUtil.DORROTRAIntToRGB(drawing.Variables.CurrentLayer.Data.ColorIndex);
            // Even though we don't have a flat color, we still might paint it against the layercolor!
            BlockDefinition parentblock = drawing.ModelSpace.Data;

            Color col = ColorUtil.DORROTRAIntToColor(drawing.Variables.CurrentColor, layercol);
            int selcount = 0;
            foreach (Entity ent in parentblock.Entities)
            {
                if (ent.Selected)
                {
                    Color c2 = ColorUtil.DORROTRAIntToColor(ent.Color);
                    // Shows the common colour of the selected entities. Mixed colours show as
                    // transparent, and with no selection the current drawing colour is shown.
                    if (selcount == 0)
                        col = c2;
                    else if (col != c2)
                    {
                        col = Color.Transparent;
                        break;
                    }
                    ++selcount;
                }
            }

            using (var brush = new SolidBrush(col))
            {
                using (Graphics g = Graphics.FromImage(ColorButton.Image))
                {
                    g.FillRectangle(brush, 0, 0, ColorButton.Image.Width, ColorButton.Image.Height);
                    g.DrawRectangle(Pens.Black, 0, 0, ColorButton.Image.Width - 1, ColorButton.Image.Height - 1);
                }
            }

            ColorButton.Invalidate();
        }

        /// <summary>
        /// Runs a command directly, without the queueing, logging, undo step or console handling of
        /// InternalRunUserCommand. silent turns echo off for the call, and the old value is
        /// restored afterwards. An unknown id throws.
        /// </summary>
        public void InvokeUserCommand(string commandid, bool silent)
        {
            IUserCommand cmd;
            bool currecho = CoreAPI.SystemVariables.EchoMode;

            if (silent)
                CoreAPI.SystemVariables.EchoMode = false;

            try
            {
                if (!usercommands.TryGetValue(commandid, out cmd))
                    throw new Exception("Command " + commandid + " does not exist!");
                cmd.Execute();
            }
            catch (Exception ex)
            {
                // Rethrowing with "throw ex" resets the stack trace. The finally block still
                // restores the echo mode.
                throw ex;
            }
            finally
            {
                CoreAPI.SystemVariables.EchoMode = currecho;
            }
        }

        /// <summary>
        /// Public way into the full command cycle, including queueing when a command is already
        /// active.
        /// </summary>
        public void RunUserCommand(string commandid)
        {
            InternalRunUserCommand(commandid);
        }

        /// <summary>
        /// Full command cycle: help shortcut, logging, pending autosave, queueing when busy, lookup
        /// (.LSP ids go to the Lisp start command), execution, undo step, then cleanup of progress,
        /// options, echo and console.
        /// </summary>
        private void InternalRunUserCommand(string commandid)
        {
            // The "Help" id shows help for the last command and does not run anything.
            if (commandid == "Help")
            {
                Translator.InvokeHelp(this, LastCommand ?? NothingToHelpFor);
                return;
            }
            if (CurrentDrawing != null)
                CurrentDrawing.Log(commandid);
            // The timer only sets a flag. The actual save runs at the start of the next command,
            // never in the middle of one.
            if (AutoSaveTrigger)
            {
                AutoSaveTrigger = false;
                DoAutoSave();
            }

            // A command is already running. The new one is queued and Escape is simulated, and
            // Application_Idle runs it once the current command has unwound.
            if (user_command_active)
            {
                CommandToRun = commandid;
                MainForm_KeyDown(null, new KeyEventArgs(Keys.Escape));
                return;
            }
            IUserCommand cmd = null;
            string appfile = null;

            if (!usercommands.TryGetValue(commandid, out cmd))
            {
                // An .LSP id that is not a registered command runs through the Lisp start command,
                // with the file kept in appFileToRun. Example: "tool.lsp" with no folder resolves
                // under Setup.EGMLsp in the shared path.
                if (commandid.ToUpper().EndsWith(".LSP"))
                {
                    appfile = commandid;
                    if (!usercommands.TryGetValue("DALVEREX.DORROTRA.Apps.CommandStart", out cmd))
                    {
                        MessageBox.Show("The builtin lisp app command was not found. Unable to run LISP code.");
                        return;
                    }
                }
                else
                {
                    CoreAPI.EchoLine("Command " + commandid + " does not exist!");
                    return;
                }
            }

            // Always true at this point, because the active case returned above.
            if (!user_command_active)
            {
                user_command_active = true;
                string name = "";
                if (appfile != null)
                {
                    name = Path.GetFileNameWithoutExtension(appfile);
                }
                else
                {
                    string n = GetCmdName(commandid);
                    if (n == null)
                        n = commandid;
                    name = n.ToUpper();
                }
                try
                {
                    LastCommand = commandid;
                    CoreAPI.TemporaryInfoText = name;
                    // Writes "NAME> " to the console; Write keeps such prompt text out of the
                    // console label.
                    CoreAPI.WriteLine(name + "> ");
                    if (appfile != null)
                    {
                        string path = Path.GetDirectoryName(appfile);
                        string fname = Path.GetFileName(appfile);
                        if (path.Trim() == "")
                            path = Path.Combine(CoreAPI.PathShared, "Setup.EGMLsp");
                        appFileToRun = Path.Combine(path, fname);
                    }
                    cmd.Execute();
                    if (ContextMnu.Visible)
                        ContextMnu.Hide();
                    // The early return skips the cleanup after the finally block, so the active
                    // flag and options are reset here. No undo step is recorded without a drawing.
                    if (CurrentDrawing == null)
                    {
                        user_command_active = false;
                        ClearOptions();
                        return;
                    }
                    // Undo and redo do not create their own undo step, or they would record
                    // themselves in the history they walk.
                    if (!(cmd is CommandUndo) && !(cmd is CommandRedo))
                        CurrentDrawing.UndoStep(commandid);
                    UpdateObjectPropertyCombos();
                }
                catch (Exception e)
                {
                    MessageBox.Show("Command threw an exception:\n" + e.Message);
                    this.WriteLine(e.Message);
                }
                finally
                {
                    // Runs in every outcome, including the early return: drawing event handlers
                    // are cleared and command-finished is raised.
                    SystemEvents.ClearDrawingEventHandlers();
                    SystemEvents.TriggerOnCommandFinished(CurrentDrawing);
                }
                // Clears the info text only if the command left it unchanged. Text the command set
                // itself stays visible.
                if (CoreAPI.TemporaryInfoText == name || name == "")
                    CoreAPI.TemporaryInfoText = "";
                SetProgress(0);
                ProgressPanel.Visible = false;
                user_command_active = false;
                ClearOptions();
                // Echo is forced back on after every command, whatever the value was before the
                // command started.
                CoreAPI.SystemVariables.EchoMode = true;
                // Ends a half-written console line first, so the blank line that follows always
                // starts on a fresh row.
                if (textBox1.Lines.Length > 0 && textBox1.Lines[textBox1.Lines.Length - 1].Trim().Length > 0)
                    WriteLine("");
                WriteLine("");
            }
            else
            {
                MessageBox.Show(LTF.ACommandIsCurrentlyActive);
            }
        }

        /// <summary>
        /// Autosave folder under the data folder, ending in a separator so file names can be
        /// appended.
        /// </summary>
        internal string AutoSavePath
        {
            get { return CoreAPI.PathData + @"\AutoSave\"; }
        }

        /// <summary>
        /// Skipped in trial mode. Each open drawing is saved under its own autosave name. Every
        /// failure is swallowed, so an autosave cannot stop the command that triggered it.
        /// </summary>
        private void DoAutoSave()
        {
            if (CoreAPI.TrialLicense)
                return;

            try
            {
                Directory.CreateDirectory(AutoSavePath);
                List<Drawing> drawings = CoreAPI.Drawings;
                int counter = 1;
                foreach (Drawing d in drawings)
                {
                    try
                    {
                        GenerateAutoSaveNameFor(d);

                        bool success = true;
                        try
                        {
                            FileWriterDIG writer = new FileWriterDIG();
                            // Each drawing is written first to a shared progress file and copied
                            // over its autosave only if the write succeeds, so a failed write
                            // cannot truncate the previous autosave.
                            FileStream fs = new FileStream(AutoSavePath + "progressfile.dig", FileMode.Create);
                            writer.WriteStream(fs, d, d.ModelSpace.Data, null);
                            fs.Close();
                        }
                        catch
                        {
                            success = false;
                        }

                        if (success)
                        {
                            File.Copy(AutoSavePath + "progressfile.dig", AutoSavePath + d.AutoSaveName, true);
                        }
                    }
                    catch
                    {

                    }
                    ++counter;
                }
            }
            catch (Exception)
            {
            }
        }

        private void CleanOldAutoSaveFiles()
        {
            if (!Directory.Exists(AutoSavePath))
                return;

            // Autosave files last written more than one day ago are deleted at startup.
            DateTime vor1dag = DateTime.Now - new TimeSpan(1, 0, 0, 0);

            foreach (string fil in Directory.GetFiles(AutoSavePath, "*.dig", SearchOption.TopDirectoryOnly))
            {
                try
                {
                    // Files whose time cannot be read, or that cannot be deleted, are skipped.
                    if ( File.GetLastWriteTime(fil) < vor1dag ) 
                    {
                        File.Delete(fil);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// The counter lives in the system variables, so numbering goes on across sessions once
        /// they are saved.
        /// </summary>
        private void GenerateAutoSaveNameFor(Drawing drw)
        {
            string path = AutoSavePath;
            if (drw.AutoSaveName == null)
            {
                // Increases the counter until it finds an unused file name. The name sticks to the
                // drawing for the rest of the session.
                while (true)
                {
                    // Example: with the counter at 3 and autosave3.dig present, the counter moves
                    // on and autosave4.dig is tried.
                    string name2 = "autosave" + CoreAPI.SystemVariables.AutoSaveCounter + ".dig";
                    if (!File.Exists(path + name2))
                    {
                        drw.AutoSaveName = name2;
                        break;
                    }
                    CoreAPI.SystemVariables.AutoSaveCounter++;
                }
            }
        }

        /// <summary>
        /// factor is the filled part of the bar, 0 to 1, drawn by ProgressPanel_Paint. The panel is
        /// made visible first, so a call with 0 shows an empty bar. Refresh repaints it at once.
        /// </summary>
        internal void SetProgress(double factor)
        {
            if (!ProgressPanel.Visible)
                ProgressPanel.Visible = true;

            // A negative factor resets the bar and hides it.
            if (factor < 0)
            {
                progress = 0;
                ProgressPanel.Visible = false;
            }
            else
            {
                progress = factor;
            }

            ProgressPanel.Refresh();
        }

        /// <summary>
        /// Sets the progress label text before updating the bar.
        /// </summary>
        internal void SetProgress(double factor, string txt)
        {
            this.lblProgress.Text = txt;
            this.SetProgress(factor);
        }

        private double progress = 0;

        /// <summary>
        /// A middle double-click zooms to the extents. A left double-click outside a command
        /// releases mouse capture and runs the double-click command on the first entity under the
        /// pick box.
        /// </summary>
        private void MainPanel_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Middle)
            {
                Apps.CommandZoomExtents.Apply();
                return;
            }
            if (e.Button == MouseButtons.Left)
            {
                if (this.user_command_active)
                {
                    return;
                }
                Drawing d = CoreAPI.CurrentDrawing;
                if (d == null)
                    return;
                List<Genamo.LinkListNode<Entity>> l = DirectDrawUtil.GetEntsUnderPickBox(d, MouseWorldPos);
                if (l.Count > 0)
                {
                    MainPanel.Capture = false;
                    Apps.CommandDoubleClick.doubleclicked_entity = l[0];
                    InternalRunUserCommand("Double_click");
                }
            }
        }

        /// <summary>
        /// Puts the invisible cursor back on the viewport when the context menu closes.
        /// </summary>
        private void MainPopup2_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            MainPanel.Cursor = voidcursor;
        }

        /// <summary>
        /// Hides the menu before handing the chosen option to the sink. The Enter item has no
        /// option in its Tag and only runs its own click.
        /// </summary>
        private void MainPopup2_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            CmdOption option = e.ClickedItem.Tag as CmdOption;
            ContextMnu.Hide();
            if (option != null)
            {
                this.ActiveEventSink.OnCmdOption(option);
            }
        }

        /// <summary>
        /// Escape (code 27) is not passed on while the context menu is open, matching the KeyDown
        /// handling.
        /// </summary>
        private void MainForm_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == 27 && ContextMnu.Visible)
                return;
            ActiveEventSink.OnKeyPress(e.KeyChar);
        }

        /// <summary>
        /// A drawing that is not open is ignored. Example: closing the second of three drawings
        /// leaves index 1, so the drawing after it becomes current.
        /// </summary>
        internal void CloseDrawing(Drawing drw)
        {
            int index = allDrawings.IndexOf(drw);
            if (index < 0)
                return;
            if (toolbar != null)
                toolbar.RemoveDrawing(drw);
            allDrawings.RemoveAt(index);
            FileLocker.UnlockFile(drw.FileName);
            // Walks the index back until it is a valid position in the shortened list. Closing the
            // last tab selects the new last drawing, and closing the only drawing leaves -1.
            for (; index >= allDrawings.Count; --index) ;
            if (index < 0)
            {
                MainPanel.Cursor = Cursors.Default;
                CurrentDrawing = null;
            }
            else
                CurrentDrawing = allDrawings[index];

            CoreAPI.UpdateDisplayName();
        }

        /// <summary>
        /// The title is the prefix followed by the given name. DEV mode adds the version in
        /// brackets.
        /// </summary>
        public void SetDisplayName(string dispname)
        {
            this.Text = PreName + dispname;
            if (CoreAPI.BugReportPath != "")
            {
                this.Text += " (DEV build of " + CoreAPI.BugReportDORROTRAVersion + ")";
            }
        }

        private void CreateVoidCursor()
        {
            IntPtr hinstance = GetModuleHandle(null);
            // A 32x32 cursor at one bit per pixel needs 128 bytes per plane. An AND plane of all
            // ones with a XOR plane of zeros leaves the screen unchanged, so the cursor is
            // invisible.
            byte[] andData = new byte[32 * (32 / 8)];
            byte[] xorData = new byte[32 * (32 / 8)];
            for (int i = 0; i < 32 * (32 / 8); ++i)
            {
                andData[i] = 0xff;
                xorData[i] = 0;
            }
            IntPtr voidbmp = CreateCursor(hinstance, 0, 0, 32, 32, andData, xorData);
            voidcursor = new Cursor(voidbmp);
        }

        /// <summary>
        /// Remembered from the last DragOver, because DragDrop passes it on to the paste command.
        /// </summary>
        bool rightButtonDrag = false;

        private void MainPanel_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Copy;
            // Bit 0x02 in KeyState is the right mouse button, so the drop can tell a right-drag
            // from a left-drag.
            if ((e.KeyState & 0x02) != 0)
                rightButtonDrag = true;
            else
                rightButtonDrag = false;
        }

        /// <summary>
        /// Drops are refused with no drawing or during a command. Otherwise the window is brought
        /// to the front and the data is pasted, with the right-drag state passed as a flag.
        /// </summary>
        private void MainPanel_DragDrop(object sender, DragEventArgs e)
        {
            if (CurrentDrawing == null || user_command_active)
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            CoreUtil.ForceForegroundWindow(this.Handle);
            Apps.CommandPaste.Apply(e.Data, false, rightButtonDrag);
        }

        /// <summary>
        /// A right click on either button opens preferences page 1. A left click toggles the mode
        /// that matches the button.
        /// </summary>
        private void OrthoOrOSnap_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
                using (var g = new PreferencesForm(1))
                    g.ShowDialog();
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                if ((sender as Button) == OrthoButton)
                    ToggleOrtho();
                if ((sender as Button) == SnapButton)
                    ToggleOSnap();
            }
        }

        private void PanelConsole_Resize(object sender, EventArgs e)
        {
        }

        public void SetTemporaryInfo(string txt)
        {
            this.CommandLabel3.Text = txt;
        }

        /// <summary>
        /// Makes the layer current by finding its node in the layer list by identity. It then moves
        /// any selected entities onto the node found by the layer's name, as one undoable change.
        /// </summary>
        private void SwitchToLayer(Layer layer)
        {
            if (CurrentDrawing == null)
                return;
            for (Genamo.LinkListNode<Layer> l = CurrentDrawing.Layer0; l != null; l = l.Next)
                if (l.Data == layer)
                    CurrentDrawing.Variables.CurrentLayer = l;

            UpdateColorIndicator(CurrentDrawing);
            Selection sel = new Selection(CurrentDrawing);
            if (sel.Count > 0)
            {
                Genamo.LinkListNode<Layer> layernode = CurrentDrawing.FindLayer(layer.Name);
                sel.ModifyEntities(delegate(Entity ent)
                {
                    ent.Layer = layernode;
                }, "Operation - Undo Changing Layer");
                this.Refresh();
            }
        }

        private void panelColor_MouseClick(object sender, MouseEventArgs e)
        {
            if (this.user_command_active)
                return;
            if (e.Button == MouseButtons.Left)
                RunUserCommand("CADColor");
        }

        protected override void WndProc(ref Message msg)
        {
            UInt32 msgid = (UInt32)msg.Msg;

            #region copy data message
            // WM_COPYDATA carries text from another process. While a command runs, the message is
            // not handled here and only reaches the base form.
            if (msgid == Program.WM_COPYDATA && !this.user_command_active)
            {
                // Copy data message
                Program.COPYDATASTRUCT cdata =
                  (Program.COPYDATASTRUCT)Marshal.PtrToStructure(msg.LParam, typeof(Program.COPYDATASTRUCT));
                // cbData counts bytes and the payload is UTF-16, so halving it gives the number of
                // characters. Example: 20 bytes gives 10 chars.
                string cmdline = Marshal.PtrToStringUni(cdata.lpData, cdata.cbData / 2);
                // "/3D5X" only sets a flag. The next message is then taken as the file for the
                // 3D5X command, not as a file to open.
                if (cmdline.ToUpper() == "/3D5X")
                    this.is3d5x = true;
                else if (this.is3d5x)
                {
                    this.is3d5x = false;
                    if (File.Exists(cmdline))
                    {
                        Cam2d2.Bev5xV2.Command3D5XV2.fname = cmdline;
                        this.RunUserCommand("Cam2d2.Bev5xV2.Command3D5XV2");
                    }
                }
                else if (File.Exists(cmdline))
                {
                    // Any other text that names an existing file is opened as a drawing.
                    Apps.CommandOpen.Apply(cmdline, true, true, true);
                }
            }
            #endregion
            #region global marker message
            else if (msgid == GlobalMarker.WM_IGEMSMARKER)
            {
                try
                {
                    StringBuilder tmp = new StringBuilder(255);
                    // WParam holds a global atom, whose name is the marker command text. Failures
                    // are ignored.
                    if (Program.GlobalGetAtomName((ushort)msg.WParam, tmp, 255) != 0)
                        GlobalMarker.OnCommand(tmp.ToString());
                }
                catch (Exception) { }
            }
            #endregion

            // Every message, handled here or not, is passed on to the base form.
            base.WndProc(ref msg);
        }

        /// <summary>
        /// Carries the /3D5X flag from one WM_COPYDATA message to the next.
        /// </summary>
        private bool is3d5x = false;

        /// <summary>
        /// Counts lines by newline characters, so an empty console counts as 1.
        /// </summary>
        public string ConsoleRowsText()
        {
            return NumberOfConsoleRows().ToString();
        }
        private int NumberOfConsoleRows()
        {
            return this.textBox1.Text.Split('\n').Length;
        }
        /// <summary>
        /// Keeps the console scrolled to its end after a resize.
        /// </summary>
        private void TextBoxConsole_Resize(object sender, EventArgs e)
        {
            this.textBox1.SelectionStart = this.textBox1.Text.Length;
            this.textBox1.SelectionLength = 0;
            this.textBox1.ScrollToCaret();
        }

        internal string GetTemporaryInfo()
        {
            return CommandLabel3.Text;
        }

        private void MainForm_KeyUp(object sender, KeyEventArgs e)
        {
        }

        public void FocusViewport()
        {
            MainPanel.Focus();
        }

        /// <summary>
        /// Drawn sunken when anchor mode is on and raised when it is off.
        /// </summary>
        private void panelOrtho_Paint(object sender, PaintEventArgs e)
        {
            if (CoreAPI.SystemVariables.AnchorOn)
                this.DrawPushedDownBorder(e);
            else
                this.DrawPulledUpBorder(e);
        }

        /// <summary>
        /// Uses the colour button's size for whichever panel raised the event. The outer rectangle
        /// is drawn in the shade pen and the inner one in dull, then the top and left edges are
        /// drawn again in dull and shine.
        /// </summary>
        private void DrawBevelBorder(PaintEventArgs e, Pen shine, Pen dull, Pen shade)
        {
            Rectangle recthudbutton = GetHUDButtonRectangle();

            e.Graphics.DrawRectangle(shade, recthudbutton);
            e.Graphics.DrawRectangle(dull, 1, 1, recthudbutton.Width - 2, recthudbutton.Height - 2);
            Point pts = new Point();
            Point dts = new Point(1, 1);
            Point dte = new Point(2, 2);

            e.Graphics.DrawLine(dull, pts, new Point(recthudbutton.Right - 1, 0));
            e.Graphics.DrawLine(shine, dts, new Point(recthudbutton.Right - 2, 1));
            e.Graphics.DrawLine(dull, pts, new Point(0, recthudbutton.Bottom - 1));
            e.Graphics.DrawLine(shine, dts, new Point(1, recthudbutton.Bottom - 2));
        }

        /// <summary>
        /// One pixel smaller than the button, because DrawRectangle's right and bottom edges fall
        /// one pixel past the given size.
        /// </summary>
        private Rectangle GetHUDButtonRectangle()
        {
            return new Rectangle(0, 0, this.ColorButton.Width - 1, this.ColorButton.Height - 1);
        }

        /// <summary>
        /// Swaps the light and dark pens of DrawPulledUpBorder.
        /// </summary>
        private void DrawPushedDownBorder(PaintEventArgs e)
        {
            this.DrawBevelBorder(e, Pens.Black, Pens.Gray, Pens.White);
        }

        public void DrawPulledUpBorder(PaintEventArgs e)
        {
            this.DrawBevelBorder(e, Pens.White, Pens.Gray, Pens.Black);
        }

        private void BevelBorder_Paint(object sender, PaintEventArgs e)
        {
            DrawPulledUpBorder(e);
        }

        private void panelOSnap_Paint(object sender, PaintEventArgs e)
        {
            if (CoreAPI.SystemVariables.RunningObjectSnap)
                this.DrawPushedDownBorder(e);
            else
                this.DrawPulledUpBorder(e);
        }

        /// <summary>
        /// Toggles running object snap, recolours its button and refreshes the overlay.
        /// </summary>
        private void ToggleOSnap()
        {
            CoreAPI.SystemVariables.RunningObjectSnap = !CoreAPI.SystemVariables.RunningObjectSnap;
            SnapButton.BackColor = CoreAPI.SystemVariables.RunningObjectSnap ? Color.FromArgb(211, 211, 211) : Color.FromArgb(245, 245, 245);
            CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
        }

        /// <summary>
        /// Recomputes the world position at once, so the cursor moves onto or off the grid without
        /// waiting for a mouse move.
        /// </summary>
        private void ToggleGridSnap()
        {
            CoreAPI.SystemVariables.GridSnap = ! CoreAPI.SystemVariables.GridSnap;
            Point P = MainPanel.PointToClient(Cursor.Position);
            this.SetWorldPos(P.X, FlipY(P.Y));
            CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
        }

        private void ToggleOrtho()
        {
            CoreAPI.SystemVariables.AnchorOn = !CoreAPI.SystemVariables.AnchorOn;
            OrthoButton.BackColor = CoreAPI.SystemVariables.AnchorOn ? Color.FromArgb(211, 211, 211) : Color.FromArgb(245, 245, 245);
            CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
        }

        /// <summary>
        /// Fits a form along the right side of this window: 120 pixels shorter than it, 60 pixels
        /// below its top and 16 pixels in from its right edge.
        /// </summary>
        internal void PlaceFormAtRight(Form form)
        {
            form.Height = this.Height - 30 - 90;
            form.Location = new Point(this.Location.X + this.Width - form.Width - 16, this.Location.Y + 60);
        }

        internal void AddToMRU(string fname)
        {
            mrulist?.AddToMRU(fname);
        }

        private void AutoSaveTimer_Tick(object sender, EventArgs e)
        {
            this.AutoSaveTrigger = true;
        }

        /// <summary>
        /// The mode is a set of flags, tested one bit at a time.
        /// </summary>
        internal void UpdateGFX(UpdateGFXMode mode)
        {
            var ov = (mode & UpdateGFXMode.Overlay) != 0;
            // SoftRedraw only marks the scene as dirty. The next paint then does a full render
            // instead of redrawing just the overlay.
            if ((mode & UpdateGFXMode.SoftRedraw) != 0)
                need_redraw = true;
            // Overlay requests repaint synchronously with Refresh, while others only invalidate
            // and wait for the next paint.
            if (ov)
                MainPanel.Refresh();
            else
                MainPanel.Invalidate();
        }

        /// <summary>
        /// Keeps the graphics back buffer the same size as the viewport.
        /// </summary>
        private void MainPanel_Resize(object sender, EventArgs e)
        {
            this.GFX.Resize(MainPanel.ClientSize.Width, MainPanel.ClientSize.Height);
        }

        /// <summary>
        /// Only the new help function in the toolbar script fills this map.
        /// </summary>
        public bool TryGetHelpUrl(string helpid, out string url)
        {
            if (helpIdURL.TryGetValue(helpid, out url))
            {
                return true;
            }

            return false;
        }

        public bool TryGetHelpTag(string helpid, out string helptag)
        {
            if (helpIdMapNew.TryGetValue(helpid, out helptag))
            {
                return true;
            }

            return false;
        }


        private void MainForm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {

        }

        private void HalpPanel_MouseClick(object sender, MouseEventArgs e)
        {
            Translator.InvokeHelp(this, LastCommand ?? NothingToHelpFor);
        }

        /// <summary>
        /// A single space, passed to the help system when there is nothing specific to show.
        /// </summary>
        const string NothingToHelpFor = " ";

        /// <summary>
        /// Builds a display-options menu above the popup button, with check marks from the current
        /// settings. Each item toggles one setting and redraws.
        /// </summary>
        private void panel1_Click(object sender, EventArgs e)
        {
            Cam2d2.Material2 currentmat;
            Cam2d2.Machine2 currentmac;
            Cam2d2.CamAPI.GetMatMacOrDefault(out currentmat, out currentmac);

            var menu = new ContextMenuStrip();
            menu.ShowCheckMargin = true;
            menu.ShowImageMargin = false;

            List<ToolStripItem> items = new List<ToolStripItem>();

            ToolStripMenuItem coloredparts = new ToolStripMenuItem(LTF.ColoredParts, null, ColoredPartsClicked);
            ToolStripMenuItem coloredparts_customer = new ToolStripMenuItem(LTF.ColoredParts + " / " + LTF.Customer, null, ColoredPartsCustomerClicked);
            ToolStripMenuItem coloredsheets = new ToolStripMenuItem(LTF.ColoredSheets, null, ColoredSheetsClicked);
            ToolStripMenuItem sheetcolor = new ToolStripMenuItem(LTF.SheetColor, null, SheetColorClicked);
            ToolStripMenuItem machinetemplate = new ToolStripMenuItem(LTF.MachineTemplate, null, MachineTemplateClicked);
            ToolStripMenuItem console = new ToolStripMenuItem(LTF.Console, null, ConsoleClicked);
            ToolStripMenuItem grid = new ToolStripMenuItem(LTF.Grid, null, GridClicked);

            coloredparts.Checked = CoreAPI.SystemVariables.ColoredParts;
            machinetemplate.Checked = CoreAPI.CurrentDrawing != null && CoreAPI.CurrentDrawing.Variables.MachineTemplateVisible;
            machinetemplate.Enabled = CoreAPI.CurrentDrawing != null;
            console.Checked = panel5.Visible;
            grid.Checked = CoreAPI.SystemVariables.GridOn;
            coloredsheets.Checked = CoreAPI.SystemVariables.FilledSheets;

            items.Add(coloredparts);
            items.Add(coloredparts_customer);
            items.Add(coloredsheets);
            items.Add(machinetemplate);
            items.Add(grid);
            items.Add(console);

            foreach (ToolStripItem item in items)
                menu.Items.Add(item);

            menu.Show(PopupButton, new Point(), ToolStripDropDownDirection.AboveLeft);
        }

        /// <summary>
        /// Picking a colour also turns filled sheets on.
        /// </summary>
        private void SheetColorClicked(object sender, EventArgs e)
        {
            int col = CoreAPI.SystemVariables.SheetColor;
            if (ColorForm.SelectColor(LTF.SheetColor, true, true, ref col))
            {
                CoreAPI.SystemVariables.SheetColor = col;
                CoreAPI.SystemVariables.FilledSheets = true;
                CoreAPI.Redraw();
            }
        }

        private void ColoredSheetsClicked(object sender, EventArgs e)
        {
            CoreAPI.SystemVariables.FilledSheets = !CoreAPI.SystemVariables.FilledSheets;
            CoreAPI.Redraw();
        }

        private void GridClicked(object sender, EventArgs e)
        {
            CoreAPI.SystemVariables.GridOn = !CoreAPI.SystemVariables.GridOn;
            CoreAPI.Redraw();
        }

        private void ColoredPartsCustomerClicked(object sender, EventArgs e)
        {
            // Always turns coloured parts on and recolours every part, unlike the plain toggle,
            // which keeps existing colours.
            CoreAPI.SystemVariables.ColoredParts = true;

            if (CoreAPI.SystemVariables.ColoredParts)
            {
                // Every part of the same customer gets the same colour. The generator is reseeded
                // at random on each click.
                col = new NestCNSMelbelia.ColorSmooth(new Random().NextDouble(), 0.5, 0.8);
                var dict = new Dictionary<string, Color>();
                foreach (Cam2d2.PartDef pd in Cam2d2.CamAPI.FindAllPartDefs(false))
                {
                    // Example: customers A, B, A give two colours, and both A parts share the
                    // first one.
                    dict[pd.Customer] = col.GetNextColor();
                }
                foreach (Cam2d2.PartDef pd in Cam2d2.CamAPI.FindAllPartDefs(false))
                {
                    pd.PartColor = dict[pd.Customer];
                    Cam2d2.DockedBrowser.TriggerOnRedrawPanel(pd);
                }
            }

            CoreAPI.Redraw();
        }
        private void ColoredPartsClicked(object sender, EventArgs e)
        {
            CoreAPI.SystemVariables.ColoredParts = !CoreAPI.SystemVariables.ColoredParts;

            if (CoreAPI.SystemVariables.ColoredParts)
            {
                col = new NestCNSMelbelia.ColorSmooth(new Random().NextDouble(), 0.5, 0.8);
                foreach (Cam2d2.PartDef pd in Cam2d2.CamAPI.FindAllPartDefs(false))
                {
                    // Keeps colours that parts already have, so only uncoloured parts get a new
                    // one.
                    if (!pd.PartColor.HasValue)
                        pd.PartColor = col.GetNextColor();
                    Cam2d2.DockedBrowser.TriggerOnRedrawPanel(pd);
                }
            }
            else
            {
                // Switching off only repaints the panels. The part colours stay stored for the
                // next time coloured parts are on.
                foreach (Cam2d2.PartDef pd in Cam2d2.CamAPI.FindAllPartDefs(false))
                {
                    Cam2d2.DockedBrowser.TriggerOnRedrawPanel(pd);
                }
            }

            CoreAPI.Redraw();
        }
        /// <summary>
        /// Expects a current drawing; the menu item is disabled without one. Showing the template
        /// loads its file, and hiding it loads an empty name.
        /// </summary>
        private void MachineTemplateClicked(object sender, EventArgs e)
        {
            CoreAPI.CurrentDrawing.Variables.MachineTemplateVisible = !CoreAPI.CurrentDrawing.Variables.MachineTemplateVisible;
            if (CoreAPI.CurrentDrawing.Variables.MachineTemplateVisible && Cam2d2.CamAPI.Variables.Mac2 != null
                && Cam2d2.CamAPI.Variables.Mac2.MachineTemplate != null)
                Cam2d2.Machine2.LoadMachineTemplate(CoreAPI.PathShared + "MachineConfig" + Cam2d2.CamAPI.Variables.Mac2.MachineTemplate + ".dxf");
            else
                Cam2d2.Machine2.LoadMachineTemplate("");
            CoreAPI.Redraw();
        }

        /// <summary>
        /// Adds a console option button. The default option acts as Enter, and other options go to
        /// the sink through Option_Click. Options not marked for the console are skipped.
        /// </summary>
        public void AddOption(CmdOption o, bool isdefault)
        {
            if (!o.ShowInConsole)
                return;
            ToolStripButton b = new ToolStripButton(o.MenuText);
            b.Tag = o;
            b.ToolTipText = o.Description;
            b.AutoToolTip = true;
            b.ForeColor = Color.Blue;
            if (isdefault)
            {
                b.Font = new Font(this.toolStrip1.Font, this.toolStrip1.Font.Style | FontStyle.Bold);
                b.Click += delegate { CoreUtil.SimulateKeyPress(13); }; ;
            }
            else
                b.Click += Option_Click;
            toolStrip1.Items.Add(b);
            toolStrip1.Items.Add(new ToolStripSeparator());
        }

        /// <summary>
        /// Removes every option button and separator.
        /// </summary>
        public void ClearOptions()
        {
            toolStrip1.Items.Clear();
        }

        /// <summary>
        /// Releases the strip's mouse capture before handing the option to the sink.
        /// </summary>
        private void Option_Click(object sender, EventArgs e)
        {
            toolStrip1.Capture = false;
            ToolStripButton b = sender as ToolStripButton;
            if (b != null)
            {
                CmdOption opt = (CmdOption)b.Tag;
                if (opt != null)
                {
                    this.ActiveEventSink.OnCmdOption(opt);
                }
            }
        }

        /// <summary>
        /// The splitter follows the console panel, and both are flipped together.
        /// </summary>
        private void ConsoleClicked(object sender, EventArgs e)
        {
            splitter1.Visible = !panel5.Visible;
            panel5.Visible = !panel5.Visible;
            splitter1.Refresh();
            panel5.Refresh();
        }

        /// <summary>
        /// Closes the info panel and shows the next queued news message, if there is one, removing
        /// it from the queue.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            InfoPanel.Visible = false;
            if (CoreAPI.NewsMessages.Count > 0)
            {
                string s = CoreAPI.NewsMessages[0].First;
                bool b = CoreAPI.NewsMessages[0].Second;
                CoreAPI.NewsMessages.RemoveAt(0);
                CoreAPI.ShowNewsMessage(s, b);
            }
        }

        /// <summary>
        /// Gives focus back to the viewport, then opens the link's data with the shell.
        /// </summary>
        private void InfoLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Program.MainForm.MainPanel.Focus();
            Process.Start(e.Link.LinkData.ToString());
        }

        private void panel1_MouseEnter(object sender, EventArgs e)
        {
        }
        private void panel1_MouseLeave(object sender, EventArgs e)
        {
        }

        private bool MouseIsOverControl(Panel btn)
        {
            return btn.ClientRectangle.Contains(btn.PointToClient(Cursor.Position));
        }

        private void PanelColorButton_Paint(object sender, PaintEventArgs e)
        {
        }

        private void HelpButton_Click(object sender, EventArgs e)
        {
        }

        private void OrthoButton_Click(object sender, EventArgs e)
        {
        }

        private void SnapButton_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Draws a separator line along the panel's top edge.
        /// </summary>
        private void panel2_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawLine(Pens.DarkGray, 0, 0, panel2.Width, 0);
        }

        private void ProgressPanel_Paint(object sender, PaintEventArgs e)
        {
            Rectangle r = new Rectangle(0, 2, ProgressPanel.Width, ProgressPanel.Height - 6);
            // Progress is a fraction from 0 to 1 of the bar width. Example: 0.25 on a 200-pixel
            // panel fills 50 pixels.
            r.Width = (int)(r.Width * progress);

            // With nothing filled, only the top line is drawn and no frame, so an empty bar stays
            // plain.
            if (r.Width == 0)
            {
                e.Graphics.DrawLine(Pens.DarkGray, 0, 0, ProgressPanel.Width, 0);
                return;
            }

            Color col1 = Color.FromArgb(0xff, 0x79, 0x79, 0xff);
            Color col2 = Color.FromArgb(0xff, 200, 200, 255);

            using (LinearGradientBrush linearGradientBrush = new LinearGradientBrush(r, col1, col2, LinearGradientMode.ForwardDiagonal))
            {
                e.Graphics.FillRectangle(linearGradientBrush, r);
            }
            // The frame spans the whole panel even when only part of it is filled.
            r.Width = ProgressPanel.Width - 1;
            e.Graphics.DrawRectangle(Pens.DarkGray, r);
            e.Graphics.DrawLine(Pens.DarkGray, 0, 0, ProgressPanel.Width, 0);
        }

        private void panel1_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawLine(Pens.DarkGray, 0, 0, panel1.Width, 0);
        }

        private void ConsoleLabel_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawLine(Pens.DarkGray, 0, 0, ConsoleLabel.Width, 0);
        }

        private void panel4_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawLine(Pens.DarkGray, 0, 0, panel4.Width, 0);
        }

        private void panel3_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawLine(Pens.DarkGray, 0, 0, panel3.Width, 0);
        }

        private void toolStrip1_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawLine(Pens.DarkGray, 0, 0, toolStrip1.Width, 0);
        }

        private void textBox1_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void textBox1_KeyPress(object sender, KeyPressEventArgs e)
        {

        }

        /// <summary>
        /// A right click on selected console text copies it, clears the selection and shows a short
        /// confirmation.
        /// </summary>
        private void textBox1_MouseDown(object sender, MouseEventArgs e)
        {
            if (textBox1.SelectionLength > 0 && e.Button == MouseButtons.Right)
            {
                CoreAPI.ShowInfoMessageMS(LTF.CopiedToClipboard, 400);
                textBox1.Copy();
                textBox1.SelectionLength = 0;
            }
        }

        private void button1_Click_1(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Moves focus off the button, shows the units dialog, then updates the button's text.
        /// </summary>
        private void button1_MouseClick(object sender, MouseEventArgs e)
        {
            this.panel4.Focus();
            using (var f = new UnitsForm())
                f.ShowDialog();
            SetUnitsButton();
        }

        /// <summary>
        /// Every linear unit other than millimetres shows the inch prefix. With no drawing the
        /// button reads "mm".
        /// </summary>
        public void SetUnitsButton()
        {
            Drawing d = CoreAPI.CurrentDrawing;
            if (d == null)
            {
                UnitsButton.Text = "mm";
                return;
            }
            if (d.Variables.LinearUnits == UnitType.Millimeter)
                UnitsButton.Text = LTFUnits.UnitMillimetersPrefix;
            else
                UnitsButton.Text = LTFUnits.UnitInchesPrefix;
        }
    }
}
