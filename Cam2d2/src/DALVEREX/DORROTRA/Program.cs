/*
 * Starts the desktop application and supplies the pieces it needs at startup and while drawing: a
 * toolstrip renderer, object snapping, single-instance control, help-window control and a loader
 * for TX Text Control assemblies. Main runs a fixed sequence: it checks the bitness folder, opens
 * the GUI library, unlocks the Eyeshot library, parses the command line, checks for a single
 * instance, initialises the system and the language, and then runs MainForm. A second launch sends
 * its command-line arguments to the first instance's window as WM_COPYDATA messages and exits.
 * ObjectSnap.Snap collects the entities under the pick box and picks a snap point by priority tier
 * and then by distance to the cursor. Once TxTextControlLibraryDispatcher is hooked on an
 * AppDomain, it loads TX assemblies from the x86 or x64 subfolder that matches the process
 * bitness.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Linq;
using Turtle;
using System.IO;
using DALVEREX.Genamo;
using System.Text;
using System.Reflection;
using System.Globalization;
using WMPLib;
using System.Net;
using System.IO.Compression;
using GuppyGUI;
using devDept.Eyeshot;
using TXTextControl.DocumentServer;
using TXTextControl;
using TXDocumentServer;
using Ionic.Zlib;
using Ionic.Zip;
using devDept.Serialization;
using DALVEREX.DORROTRA.CAD;
using System.Net.NetworkInformation;
using System.Threading;
using static DALVEREX.DORROTRA.InputSystem;
using System.Runtime.InteropServices;

namespace DALVEREX.DORROTRA
{
    internal class CustomToolStripProfessionalRenderer : ToolStripProfessionalRenderer
    {
        /// <summary>
        /// Left empty on purpose, so no border is painted around tool strips drawn with this
        /// renderer.
        /// </summary>
        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
        }
        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
        {
            base.OnRenderButtonBackground(e);
            // The base background is painted first, and only a hovered or selected button then
            // gets a flat light-gray fill over its content rectangle.
            if (e.Item.Selected)
            {
                using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(231, 231, 231)))
                {
                    e.Graphics.FillRectangle(brush, e.Item.ContentRectangle);
                }
            }
        }
        protected override void OnRenderItemBackground(ToolStripItemRenderEventArgs e)
        {
            base.OnRenderItemBackground(e);
        }
    }
    /// <summary>
    /// Turns a cursor position into a snapped point on nearby entities, using the previous point as
    /// the reference for relative snaps such as perpendicular and tangent.
    /// </summary>
    public class ObjectSnap
    {
        /// <summary>
        /// lastpoint may be null; in that case tangent snapping is only possible when NullTangent
        /// is set.
        /// </summary>
        public ObjectSnap(Drawing drw, Point2d lastpoint)
        {
            this.drawing = drw;
            this.lastpoint = lastpoint;
        }
        /// <summary>
        /// When true, a tangent snap is accepted at the raw cursor position and needs no previous
        /// point.
        /// </summary>
        public bool NullTangent
        {
            get
            {
                return nulltangent;
            }
            set
            {
                nulltangent = value;
            }
        }
        /// <summary>
        /// Adds a candidate only when trytype is one of the flags in allconcidered, the entity
        /// reports success and the point it returns is not null.
        /// </summary>
        private void TrySnapEntity(LinkListNode<Entity> entit, Point2d pos, ObjectSnapType allconcidered, ObjectSnapType trytype,List<Tripple<LinkListNode<Entity>, ObjectSnapType, Point2d>> snappts)
        {
            Point2d resultpt = null;
            if ((allconcidered&trytype) != 0)
            {
                if (entit.Data.ResolveSnap(trytype, pos, this.lastpoint, ref resultpt))
                {
                    if (resultpt != null)
                    {
                        snappts.Add(new Tripple<LinkListNode<Entity>, ObjectSnapType, Point2d>(entit, trytype, resultpt));
                    }
                }
            }
        }
        /// <summary>
        /// Returns the snap type that was used, moves pos onto the chosen point and sets snappedent
        /// to the entity it belongs to, or to null. Candidates are gathered in tiers: the main snap
        /// types first, then tangent only if nothing was found, then intersections, and nearest
        /// only if every earlier tier found nothing.
        /// </summary>
        public ObjectSnapType Snap(ObjectSnapType snap, ref Point2d pos, out LinkListNode<Entity> snappedent)
        {
            snappedent = null;
            if (snap == ObjectSnapType.None)
            {
                return ObjectSnapType.None;
            }
            else if (snap == ObjectSnapType.Point)
            {
                return ObjectSnapType.Point;
            }
            else
            {
                // Candidates come from CoreAPI.CurrentDrawing at the cursor's pick box; the
                // drawing field is not read here.
                List<LinkListNode<Entity>> entitlist = DirectDrawUtil.GetEntsUnderPickBox(CoreAPI.CurrentDrawing, pos);

                List<Tripple<LinkListNode<Entity>, ObjectSnapType, Point2d>> snappts = new List<Tripple<LinkListNode<Entity>, ObjectSnapType, Point2d>>();
                foreach (LinkListNode<Entity> entit in entitlist)
                {
                    TrySnapEntity(entit, pos, snap, ObjectSnapType.EndPoint, snappts);
                    TrySnapEntity(entit, pos, snap, ObjectSnapType.MidPoint, snappts);
                    TrySnapEntity(entit, pos, snap, ObjectSnapType.Center, snappts);
                    TrySnapEntity(entit, pos, snap, ObjectSnapType.Perpendicular, snappts);
                    TrySnapEntity(entit, pos, snap, ObjectSnapType.Quadrant, snappts);
                    TrySnapEntity(entit, pos, snap, ObjectSnapType.Grip, snappts);
                    TrySnapEntity(entit, pos, snap, ObjectSnapType.Centroid, snappts);
                    TrySnapEntity(entit, pos, snap, ObjectSnapType.Intersection, snappts);
                }
                // Tangent is a fallback: it is tried only when none of the eight types above
                // produced a point.
                if (snappts.Count<=0)
                {
                    foreach (LinkListNode<Entity> entit in entitlist)
                    {
                        // With NullTangent the cursor position itself becomes the tangent
                        // candidate; otherwise a previous point is needed to work out a tangent.
                        if (this.nulltangent && ((snap) & ObjectSnapType.Tangent) != 0)
                        {
                            snappts.Add(new Tripple<LinkListNode<Entity>, ObjectSnapType, Point2d>(entit, ObjectSnapType.Tangent, pos));
                        }
                        else if (this.lastpoint != null)
                        {
                            TrySnapEntity(entit, pos, snap, ObjectSnapType.Tangent, snappts);
                        }
                    }
                }
                if ((snap & ObjectSnapType.Intersection)!=0)
                {
                    // find all pairs of intersection
                    if (entitlist.Count>= 2)
                    {
                        var ipoints = new List<Point2d>();
                        for (int i=0;i< entitlist.Count;i++)
                        {
                            for (int j=i+1;j< entitlist.Count;j++)
                            {
                                // Cleared for each pair because every point in the list is added
                                // below; without this, points from an earlier pair would be added
                                // again.
                                ipoints.Clear();
                                if (entitlist[i].Data.ResolveIntersectionSnap(entitlist[j].Data, pos, pos, ipoints))
                                {
                                    foreach(var pt in ipoints)
                                    {
                                        snappts.Add(new Tripple<LinkListNode<Entity>, ObjectSnapType, Point2d>(entitlist[i],
                                            ObjectSnapType.Intersection, pt));
                                    }
                                }
                            }
                        }
                    }
                    else if (entitlist.Count==1 && snap== ObjectSnapType.Intersection)
                    {
                        CoreAPI.EchoLine(Languages.MultilingualResource.GetMultilingualString("Specify second entity for intersection snap"));
                        LinkListNode<Entity> ent2;
                        Point2d intendSnapPt2;
                        if (CoreAPI.SelectEntity(out ent2, out intendSnapPt2, LTF.SpecifySecondPoint
                            , null)== InputResult.OK)
                        {
                            var ipoints = new List<Point2d>();
                            // The pair is tried in both orders, with the pick points swapped to
                            // match, and the reverse order is used only if the first order finds
                            // nothing.
                            if (entitlist[0].Data.ResolveIntersectionSnap(ent2.Data, pos, intendSnapPt2, ipoints))
                            {
                                foreach (var pt in ipoints)
                                {
                                    snappts.Add(new Tripple<LinkListNode<Entity>, ObjectSnapType, Point2d>(entitlist[0],
                                           ObjectSnapType.Intersection, pt));
                                    // pos becomes the second pick point, so the closest-candidate
                                    // choice below measures from where the second entity was
                                    // picked.
                                    pos = intendSnapPt2;
                                }
                            }
                            else if (ent2.Data.ResolveIntersectionSnap(entitlist[0].Data, intendSnapPt2, pos, ipoints))
                            {
                                foreach (var pt in ipoints)
                                {
                                    snappts.Add(new Tripple<LinkListNode<Entity>, ObjectSnapType, Point2d>(entitlist[0],
                                           ObjectSnapType.Intersection, pt));
                                    pos = intendSnapPt2;
                                }
                            }
                        }
                    }
                }
                // Nearest is the last fallback, so it never wins over a more specific snap that
                // was found.
                if (snappts.Count == 0)
                {
                    foreach (LinkListNode<Entity> entit in entitlist)
                    {
                        TrySnapEntity(entit, pos, snap, ObjectSnapType.Nearest, snappts);
                    }
                }
                // Linear scan for the candidate closest to pos; on a tie the earlier one is kept.
                // Example: at distances 3, 1.5 and 2, index 1 wins.
                if (snappts.Count > 0)
                {
                    //resolve the snap that is closest to the cursor pos
                    int i = 0;
                    double dist = pos.Distance(snappts[i].Third);
                    for (int j = 1; j < snappts.Count; j++)
                    {
                        double dist2 = pos.Distance(snappts[j].Third);
                        if (dist2 < dist)
                        {
                            dist = dist2;
                            i = j;
                        }
                    }
                    pos = snappts[i].Third;
                    snappedent = snappts[i].First;
                    return snappts[i].Second;
                }
                // No candidate was found anywhere, so the raw position is kept; the result is
                // reported as Point only if that flag was requested.
                if ((snap & ObjectSnapType.Point) != 0)
                {
                    return ObjectSnapType.Point;
                }
                return ObjectSnapType.None;
            }
        }
        private Drawing drawing;
        private Point2d lastpoint;
        private bool nulltangent;
    }
 public static class Program
    {
        /// <summary>
        /// Held in a static field so the owned named mutex stays referenced for the life of the
        /// process and the next launch sees it as taken.
        /// </summary>
        static Mutex DORROTRAMutex;
        public static string ToolbarFile = Languages.MultilingualResource.GetMultilingualString("");
        public static bool Terminated = false;
        public static MainForm MainForm;
        public static string DefaultDrawingFontFamily = "Simplex";
        /// <summary>
        ///  is set to true, causes the systems (main drawing) to render in translation generation mode.
        /// </summary>
        public static bool TranslationGenerationMode = false;
        public static ProgramReleaseState ReleaseState = ProgramReleaseState.Production;
        /// <summary>
        /// window message constant for sending strings (such as inputs from the command prompt) between application instances.
        /// </summary>
        public const uint WM_COPYDATA = 0x004A;
        /// <summary>
        /// The ShowWindow function sets the specified window's show state.
        /// </summary>
        /// <param name="hWnd">A handle to the window.</param>
        /// <param name="nCmdShow">Controls how the window is to be shown</param>
        /// <returns>If the window was previously visible, the return value is nonzero.
        /// If the window was previously hidden, the return value is zero.</returns>
        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        private static extern int ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// This function puts the thread that created the specified window into the foreground and 
        /// activates the window. Keyboard input is directed to the window, and various visual cues are changed for the user.
        /// </summary>
        /// <param name="hWnd">A handle to the window that should be activated and brought to the foreground. </param>
        /// <returns>If the window was brought to the foreground, the return value is nonzero.
        /// If the window was not brought to the foreground, the return value is zero.</returns>
        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern int SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// The IsIconic function determines whether the specified window is minimized (iconic).
        /// </summary>
        /// <param name="hWnd">A handle to the window to be tested.</param>
        /// <returns>If the window is iconic, the return value is nonzero.
        /// If the window is not iconic, the return value is zero.</returns>
        [DllImport("user32.dll", EntryPoint = "IsIconic")]
        private static extern int IsIconic(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessageTimeout(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam,
               SendMessageTimeoutFlags fuFlags, uint uTimeout, out IntPtr lpdwResult);

        /// <summary>
        /// Flag values match the Win32 SMTO_* constants and can be combined with a bitwise OR.
        /// </summary>
        [Flags]
        public enum SendMessageTimeoutFlags : uint
        {
            SMTO_NORMAL = 0x0,
            SMTO_BLOCK = 0x1,
            SMTO_ABORTIFHUNG = 0x2,
            SMTO_NOTIMEOUTIFNOTHUNG = 0x8
        }

        /// <summary>
        /// Same layout as the Win32 COPYDATASTRUCT: cbData is the byte length of the buffer at
        /// lpData.
        /// </summary>
        internal struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        [DllImport("user32.dll")]
        private static extern bool SetProcessDPIAware();

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern uint GlobalGetAtomName(ushort nAtom, System.Text.StringBuilder lpBuffer, int nSize);

        /// <summary>
        /// The FindWindow function retrieves a handle to the top-level window whose class name and window name match the specified strings.
        /// This function does not search child windows.
        /// </summary>
        /// <param name="lpClassName">Pointer to a null-terminated string that specifies the class name or is an atom that identifies the class name.</param>
        /// <param name="lpWindowName">Pointer to a null-terminated string that specifies the window name.</param>
        /// <returns>If the function succeeds, the return value is the handle to the window that has the specified class name and window name.
        /// If the function fails, the return value is NULL.</returns>
        [DllImport("user32.dll")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        [STAThread]
        static void Main()
        {
            // This internal debug flag activates convenient message box displaying when subsequent stages of Program.Main are entered.  
            bool DEBUGGING = File.Exists(CoreAPI.PathBin + Languages.MultilingualResource.GetMultilingualString("TurnOnDEBUGGING"));
            // A marker file in PathBin turns on message boxes that report each startup stage.
            if (DEBUGGING)
            {
                MessageBox.Show(Languages.MultilingualResource.GetMultilingualString("DEBUGGING = true"));
            }

            if (DEBUGGING)
            {
                MessageBox.Show(Languages.MultilingualResource.GetMultilingualString("main_1"));
            }
            string inprocdir = Languages.MultilingualResource.GetMultilingualString("x64");
            // A 32-bit process (4-byte pointers) will not start unless the x86 subfolder exists; a
            // 64-bit process skips this check.
            if (IntPtr.Size == 4)
            {
                inprocdir = Languages.MultilingualResource.GetMultilingualString("x86");

                if (!Directory.Exists(System.IO.Path.Combine(CoreAPI.PathBin, inprocdir)))
                {
                    MessageBox.Show(Languages.MultilingualResource.GetMultilingualString("Cannot find x86 directory."));
                    return;
                }
            }

            if (DEBUGGING)
            {
                MessageBox.Show(Languages.MultilingualResource.GetMultilingualString("main_3"));
            }

            GuppyGUI.Guppy.Open();
            // The thread's UI culture is fixed to invariant; the application's own display
            // language is chosen later through Translator.InitLanguage.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
            if (DEBUGGING)
            {
                MessageBox.Show(Languages.MultilingualResource.GetMultilingualString("main_4"));
            }
            // This unlock, Guppy.Open and the folder check all run before the try block, so an
            // exception thrown by them is not caught by the handler below.
            devDept.LicenseManager.Unlock(CoreAPI.EYESHOTSERIAL);

            try
            {
                if (DEBUGGING)
                {
                    MessageBox.Show(Languages.MultilingualResource.GetMultilingualString("main_6"));
                }
                string[] args = Environment.GetCommandLineArgs();
                if (DEBUGGING)
                {
                    MessageBox.Show(Languages.MultilingualResource.GetMultilingualString("main_7"));
                }
                // The loop stops one argument before the end, so a "toolbar" switch always has a
                // following value to read; if the switch appears more than once, the last one
                // wins.
                for (int i=1; i< args.Length-1; ++i)
                {
                    if (args[i]== Languages.MultilingualResource.GetMultilingualString("toolbar"))
                    {
                        Program.ToolbarFile = args[i + 1];
                    }
                }
                // With exactly one argument equal to the "flatten" string (the comparison
                // lowercases the argument), the application runs in translation generation mode
                // and skips the single-instance check, so it can run alongside an existing
                // instance.
                if (args.Length == 2 && args[1].ToLower() == Languages.MultilingualResource.GetMultilingualString("flatten"))
                {
                    if (DEBUGGING)
                    {
                        MessageBox.Show(Languages.MultilingualResource.GetMultilingualString("main_9"));
                    }
                    TranslationGenerationMode = true;
                    if (DEBUGGING)
                    {
                        MessageBox.Show(Languages.MultilingualResource.GetMultilingualString("main_10"));
                    }
                }
                else if (!File.Exists(CoreAPI.PathBin +
                      Languages.MultilingualResource.GetMultilingualString("TurnOffSingletonCheck"))
                      && !SingletonCheck())
                {
                    if (DEBUGGING)
                    {
                        MessageBox.Show(Languages.MultilingualResource.GetMultilingualString("main_12"));
                    }
                    return;
                }

                if (DEBUGGING)
                {
                    MessageBox.Show(Languages.MultilingualResource.GetMultilingualString("main_10"));
                }
                // Runs before the language is read and before MainForm is constructed.
                MainForm.InitSystem();

                // have to read this here because we need to initialize the translator.
                if (DEBUGGING)
                {
                    MessageBox.Show(Languages.MultilingualResource.GetMultilingualString("main_13"));
                }

                using (var usercfg = new UserConfig("Language", false, false))
                {
                    string defaultlanguage = usercfg.String("currentlanguage", Languages.MultilingualResource.GetMultilingualString("en-US"));
                    // A stored value using the underscore form is changed to the hyphenated
                    // culture name before it is passed to the translator.
                    if (defaultlanguage == Languages.MultilingualResource.GetMultilingualString("en_US"))
                    {
                        defaultlanguage = Languages.MultilingualResource.GetMultilingualString("en-US");
                    }
                    var reginfo = RegistrationInfoProvider.GetRegistrationInfos();
                    // Any registration entry that reports Chinese overrides the stored language;
                    // it does not matter where it appears in the list.
                    foreach (RegistrationInfo attr in reginfo)
                    {
                        if (attr.IsChinese())
                        {
                            defaultlanguage = Languages.MultilingualResource.GetMultilingualString("zh-TW");
                        }
                    }
                    Translator.InitLanguage(defaultlanguage);
                }
                if (DEBUGGING)
                {
                    MessageBox.Show(Languages.MultilingualResource.GetMultilingualString("main_10"));
                }
                if (DEBUGGING)
                {
                    MessageBox.Show(Languages.MultilingualResource.GetMultilingualString("main_14"));
                }

                // Called before any form is created, so the visual styles apply to MainForm and
                // its controls.
                Application.EnableVisualStyles();
                if (DEBUGGING)
                {
                    MessageBox.Show(Languages.MultilingualResource.GetMultilingualString("main_10"));
                }
                if (DEBUGGING)
                {
                    MessageBox.Show(Languages.MultilingualResource.GetMultilingualString("main_18"));
                }
                MainForm = new MainForm();
                if (DEBUGGING)
                {
                    MessageBox.Show(Languages.MultilingualResource.GetMultilingualString("main_10"));
                }
                if (DEBUGGING)
                {
                    MessageBox.Show(Languages.MultilingualResource.GetMultilingualString("main_22"));
                }
                // Blocks until the main form closes. Any exception thrown inside the try block
                // ends Main with a message box showing only the exception message.
                Application.Run(MainForm);
            }

            catch (Exception ex)
            {
                MessageBox.Show(Languages.MultilingualResource.GetMultilingualString("Exception in Main() : ") + ex.Message);
            }
        }

        static bool CheckFramework4()
        {
            return true;
        }

        /// <summary>
        /// Returns the main window of another process with the same process name and the same
        /// executable path, taking the first match with a window; IntPtr.Zero if there is none.
        /// </summary>
        static IntPtr GetOldInstanceMainWindowHWND()
        {

            IntPtr hWnd = IntPtr.Zero;
            Process curprocess = Process.GetCurrentProcess();
            foreach (Process p in Process.GetProcessesByName(curprocess.ProcessName))
            {
                if (p.Id != curprocess.Id &&
                    p.MainModule.FileName == curprocess.MainModule.FileName &&  // it is possible that multiple instances of the same version are installed in different directories
                    p.MainWindowHandle != IntPtr.Zero)
                {
                    hWnd = p.MainWindowHandle;
                    break;
                }
            }
            return hWnd;
        }
        /// <summary>
        /// Returns false when no HMI window is found. Otherwise it restores the window if it is
        /// minimised (SW_RESTORE is 9) and brings it to the foreground.
        /// </summary>
        public static bool ShowHMI()
        {
            IntPtr hWnd = FindHMIWindow();
            if (hWnd == IntPtr.Zero)
            {
                return false; //not launched yet
            }
            int SW_RESTORE = 9;
            if (IsIconic(hWnd) != 0)
            {
                Program.ShowWindow(hWnd, SW_RESTORE);
            }
            Program.SetForegroundWindow(hWnd);
            return true;
        }
        public static IntPtr FindHMIWindow()
        {

            IntPtr hWnd = IntPtr.Zero;
            // A process counts only if its executable file name matches, compared in upper case,
            // and it has a main window.
            foreach (Process p in Process.GetProcessesByName("dalverex_hmi64"))
            {
                if (!string.IsNullOrWhiteSpace(p.MainModule.FileName) &&
                    Path.GetFileName(p.MainModule.FileName).ToUpper() == "DALVEREX_HMI64.EXE" &&
                    p.MainWindowHandle != IntPtr.Zero)
                {
                    hWnd = p.MainWindowHandle;
                    break;
                }
            }
            return hWnd;
        }
        /// <summary>
        /// The mutex is requested with initial ownership; createdNew is false when another process
        /// already created a mutex with that name.
        /// </summary>
        static bool IsThisInstanceRunnable()
        {
            bool createdNew;
            DORROTRAMutex = new Mutex(true, Languages.MultilingualResource.GetMultilingualString("IGRIP"), out createdNew);
            if (!createdNew)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Brings the earlier instance to the front and sends it every command-line argument except
        /// the executable path (index 0), one WM_COPYDATA message per argument.
        /// </summary>
        static void ActivateOldInstance()
        {
            //Turn on the old instance
            int SW_RESTORE = 9;
            IntPtr hWnd = GetOldInstanceMainWindowHWND();
            if (hWnd != IntPtr.Zero)
            {
                // A minimised window is restored first, because bringing it to the foreground
                // alone would leave it minimised.
                if (IsIconic(hWnd) != 0)
                {
                    Program.ShowWindow(hWnd, SW_RESTORE);
                }
                Program.SetForegroundWindow(hWnd);
                // Do Data Copy Handling
                string[] args = Environment.GetCommandLineArgs();
                for (int i = 1; i < args.Length; ++i)
                {
                    var cs = new COPYDATASTRUCT();

                    IntPtr lpBuff = Marshal.AllocHGlobal(
                        Marshal.SizeOf(typeof(COPYDATASTRUCT)));

                    cs.dwData = (IntPtr)0;
                    // Byte count of the UTF-16 text without a terminator: "a.dwg" has 5
                    // characters, so 10 bytes.
                    cs.cbData = args[i].Length * 2;
                    cs.lpData = Marshal.StringToHGlobalUni(args[i]);

                    Marshal.StructureToPtr(cs, lpBuff, false);

                    IntPtr res = IntPtr.Zero;

                    // Waits up to 5000 ms per argument and gives up early if the target is hung;
                    // the result is not checked.
                    SendMessageTimeout(hWnd, WM_COPYDATA, IntPtr.Zero, lpBuff,

                       SendMessageTimeoutFlags.SMTO_BLOCK | SendMessageTimeoutFlags.SMTO_ABORTIFHUNG, 5000, out res);

                    // Both buffers are freed right after the synchronous send returns; WM_COPYDATA
                    // data only has to stay valid while the receiver handles the message.
                    Marshal.FreeHGlobal(cs.lpData);
                    Marshal.FreeHGlobal(lpBuff);
                }
            }

        }
        /// <summary>
        /// One shared help form, created on first use and then reused.
        /// </summary>
        static HelpDocForm helpform = null;
        /// <summary>
        /// Asks a separately running help window, found by its title, to close by sending it the
        /// "exit" text through WM_COPYDATA; does nothing if no such window exists.
        /// </summary>
        public static void EndHelpDoc()
        {
            IntPtr hWnd = FindWindow(null, Languages.MultilingualResource.GetMultilingualString("Onlinehelp/Handbook"));
            string tag = Languages.MultilingualResource.GetMultilingualString("exit");
            if (hWnd != IntPtr.Zero)
            {
                var cs = new COPYDATASTRUCT();

                IntPtr lpBuff = Marshal.AllocHGlobal(
                    Marshal.SizeOf(typeof(COPYDATASTRUCT)));

                cs.dwData = (IntPtr)0;
                cs.cbData = tag.Length * 2;
                cs.lpData = Marshal.StringToHGlobalUni(tag);

                Marshal.StructureToPtr(cs, lpBuff, false);

                IntPtr res = IntPtr.Zero;

                SendMessageTimeout(hWnd, WM_COPYDATA, IntPtr.Zero, lpBuff,

                   SendMessageTimeoutFlags.SMTO_BLOCK | SendMessageTimeoutFlags.SMTO_ABORTIFHUNG, 5000, out res);

                Marshal.FreeHGlobal(cs.lpData);
                Marshal.FreeHGlobal(lpBuff);
            }
        }
        /// <summary>
        /// Any failure while creating, showing or navigating the help form is shown in a message
        /// box instead of being thrown to the caller.
        /// </summary>
        public static void ShowHelpDoc(string tag)
        {
            try
            {
                if (helpform == null)
                {
                    helpform = new HelpDocForm();
                }
                helpform.Show();
                helpform.TryJumpTo(tag);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Returns false when another instance owns the mutex, after that instance has been
        /// activated. If the other instance has no window, the arguments are not passed on, but
        /// this launch still ends.
        /// </summary>
        static bool SingletonCheck()
        {
            if (!IsThisInstanceRunnable())
            {
                ActivateOldInstance();
                return false;
            }

            return true;
        }
        public static void PlaceFormAtRight(Form form)
        {
            // Relies on Main having assigned MainForm; calling it earlier dereferences null.
            MainForm.PlaceFormAtRight(form);
        }

        // Texts asked for through Program; like LTF's, the ones without a key are empty.
        public static string Txt839 { get { return ""; } }
        public static string Txt4791 { get { return ""; } }
        public static string Txt4792 { get { return ""; } }
        public static string Txt4793 { get { return ""; } }
        public static string Txt4794 { get { return ""; } }
        public static string Txt4795 { get { return ""; } }
        public static string Txt4796 { get { return ""; } }
        public static string Txt4797 { get { return ""; } }
        public static string Txt4798 { get { return ""; } }

        /// <summary>
        /// Inside Program the name LTF refers to this nested class, so Empty and Info use global::
        /// qualification to reach the namespace-level LTF; without it they would refer back to this
        /// class.
        /// </summary>
        public static class LTF
        {
            public static string Empty { get { return global::DALVEREX.DORROTRA.LTF.Empty; } }
            public static string Info { get { return global::DALVEREX.DORROTRA.LTF.Info; } }
            public static string AnErrorOccurredWhileSavingTheTemplate { get { return ""; } }
            public static string AssignDataField { get { return ""; } }
            public static string CanOnlyBeExecutedInRootTable { get { return ""; } }
            public static string CanOnlyBeExecutedOutsideOfOtherFields { get { return ""; } }
            public static string CanOnlyBeSetOutsideOfOtherFields { get { return ""; } }
            public static string EditMergeBlocksDialog { get { return ""; } }
            public static string EditReportCaption { get { return ""; } }
            public static string EditTemplateCaption { get { return ""; } }
            public static string InsertDate { get { return ""; } }
            public static string LabelTablesCanOnlyBeCreatedFromMainTable { get { return ""; } }
            public static string NoPrinterWasFoundForPrinting { get { return ""; } }
            public static string OpenPrintPreview { get { return ""; } }
            public static string RunScriptQuestion { get { return ""; } }
            public static string SaveChangedTemplate { get { return ""; } }
            public static string SaveReportBeforeClose { get { return ""; } }
            public static string SaveTemplateBeforeClose { get { return ""; } }
            public static string TableDesign { get { return ""; } }
            public static string ThisTemplateCanNotBeLoaded { get { return ""; } }
        }
    }

    public static class TxTextControlLibraryDispatcher
    {
        /// <summary>
        /// Both folders are placed next to the executing assembly's module, so the TX binaries are
        /// looked up in x86 and x64 subfolders of the program's own directory.
        /// </summary>
        static TxTextControlLibraryDispatcher()
        {
            string dllRoot = Path.GetDirectoryName(Assembly.GetExecutingAssembly().ManifestModule.FullyQualifiedName);
            FolderNameX86 = Path.Combine(dllRoot, Languages.MultilingualResource.GetMultilingualString("x86"));
            FolderNameX64 = Path.Combine(dllRoot, Languages.MultilingualResource.GetMultilingualString("x64"));
        }

        public static string FolderNameX86 { get; set; }
        public static string FolderNameX64 { get; set; }

        public static void HookOnCurrentAppDomain()
        {
            HookOnAppDomain(AppDomain.CurrentDomain);
        }

        /// <summary>
        /// Both handlers are added together and removed together when the domain unloads.
        /// </summary>
        public static void HookOnAppDomain(AppDomain appDomainToHookOn)
        {
            appDomainToHookOn.DomainUnload
                += new EventHandler(AppDomain_DomainUnload);
            appDomainToHookOn.AssemblyResolve
                += new ResolveEventHandler(AppDomain_AssemblyResolve);
        }
        static Assembly AppDomain_AssemblyResolve(Object sender,
            ResolveEventArgs args)
        {
            // Only TXTextControl and TXDocumentServer assemblies are redirected, and satellite
            // resource assemblies are excluded. Returning null leaves resolution to other handlers
            // or lets the load fail as it normally would.
            if ((
                args.Name.StartsWith(Languages.MultilingualResource.GetMultilingualString("TXTextControl"))
                || args.Name.StartsWith(Languages.MultilingualResource.GetMultilingualString("TXDocumentServer"))
                ) &&
                !args.Name.Contains(Languages.MultilingualResource.GetMultilingualString("resources")))
                return LoadAssembly(args);
            return null;
        }

        private static Assembly LoadAssembly(ResolveEventArgs args)
        {
            // The simple name before the first comma plus ".dll" becomes the file name, for
            // example "TXDocumentServer, Culture=neutral" becomes TXDocumentServer.dll, taken from
            // the x64 folder when pointers are 8 bytes and from the x86 folder otherwise.
            return Assembly.LoadFrom(
                 Path.Combine(IntPtr.Size == 8 ? FolderNameX64 : FolderNameX86,
                 args.Name.Split(new char[] { ',' })[0] +
                 Languages.MultilingualResource.GetMultilingualString(".dll")));
        }

        /// <summary>
        /// Removes both handlers from the unloading domain, so that domain keeps no references to
        /// this class's handlers.
        /// </summary>
        static void AppDomain_DomainUnload(object sender, EventArgs e)
        {
            AppDomain appDomainThatUnloads = (AppDomain)sender;
            appDomainThatUnloads.DomainUnload
                -= new EventHandler(AppDomain_DomainUnload);
            appDomainThatUnloads.AssemblyResolve
                -= new ResolveEventHandler(AppDomain_AssemblyResolve);
        }
    }
}
