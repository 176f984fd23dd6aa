using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// The host's commands, modules, apps, help, news and blocks.
    /// </summary>
    public static partial class CoreAPI
    {
        private static readonly object commandlog_lock = new object();

        /// <summary>
        /// Records that a command was run: one line (time, name) in CommandLog.txt in the data folder.
        /// Runs on a worker task, so a failure to write is dropped.
        /// </summary>
        public static void RegisterCommandLogAsynch(string name)
        {
            try
            {
                lock (commandlog_lock)
                    System.IO.File.AppendAllText(PathData + "CommandLog.txt", DateTime.Now.ToString("s") + "\t" + name + Environment.NewLine);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Tells the user when the Visual C++ runtime of the given year (the native libraries need
        /// it) is not installed, and whether it is. Only Windows has it (elsewhere: true).
        /// </summary>
        public static bool CheckVSRedistributable(int year)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return true;
            string ver = year == 2013 ? "12.0" : year == 2015 ? "14.0" : "11.0";
            string key = @"SOFTWARE\Microsoft\VisualStudio\" + ver + @"\VC\Runtimes\" + (Environment.Is64BitProcess ? "x64" : "x86");
            object inst = null;
            using (var k = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(key))
                if (k != null) inst = k.GetValue("Installed");
            if (inst == null || Convert.ToInt32(inst) != 1)
            {
                EchoLine("The Visual C++ " + year + " runtime (" + (Environment.Is64BitProcess ? "x64" : "x86") + ") is not installed.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// The assemblies whose commands, file formats and modules are loaded.
        /// </summary>
        public static List<Assembly> LoadedModules
        {
            get { return Program.MainForm == null ? new List<Assembly>() : Program.MainForm.loadedassemblies; }
        }

        /// <summary>
        /// The apps (scripts and libraries) the user has loaded, in the order of their buttons.
        /// </summary>
        public static List<LoadedApp> LoadedApps = new List<LoadedApp>();

        /// <summary>
        /// Starts a registered command by its id, as if typed, without echoing it when silent.
        /// </summary>
        public static void InvokeUserCommand(string commandid, bool silent)
        {
            Program.MainForm.InvokeUserCommand(commandid, silent);
        }

        public static void RunUserCommand(string commandid)
        {
            Program.MainForm.RunUserCommand(commandid);
        }

        public static void ShowHelpDoc(string tag)
        {
            Program.ShowHelpDoc(tag);
        }

        /// <summary>
        /// Closes the help window, so that the next help shown loads the help document anew.
        /// </summary>
        public static void LoadHelpDoc()
        {
            Program.EndHelpDoc();
        }

        /// <summary>
        /// Messages waiting to be shown in the info panel: text, and whether it goes to the
        /// command line too.
        /// </summary>
        public static List<Pair<string, bool>> NewsMessages = new List<Pair<string, bool>>();

        /// <summary>
        /// Shows a message in the info panel of the main window; while one is shown, the next
        /// waits until it is closed.
        /// </summary>
        public static void ShowNewsMessage(string message, bool addToLog)
        {
            MainForm form = Program.MainForm;
            if (form == null || form.InfoPanel.Visible)
            {
                NewsMessages.Add(new Pair<string, bool>(message, addToLog));
                return;
            }
            form.InfoLabel.Text = message;
            form.InfoPanel.Visible = true;
            if (addToLog)
                WriteLine(message);
        }

        /// <summary>
        /// The web proxy of the settings, or null for a direct connection.
        /// </summary>
        public static WebProxy Proxy;

        public static void CreateProxy()
        {
            Proxy = null;
            if (!SystemVariables.UseProxy || string.IsNullOrWhiteSpace(SystemVariables.ProxyHost))
                return;
            int port;
            WebProxy proxy = int.TryParse(SystemVariables.ProxyPort, out port)
                ? new WebProxy(SystemVariables.ProxyHost, port)
                : new WebProxy(SystemVariables.ProxyHost);
            if (!string.IsNullOrEmpty(SystemVariables.ProxyUser))
                proxy.Credentials = new NetworkCredential(SystemVariables.ProxyUser, SystemVariables.ProxyPassword);
            Proxy = proxy;
        }

        /// <summary>
        /// A registration for a Chinese-speaking market fixes the language.
        /// </summary>
        public static bool IsChinaLock
        {
            get
            {
                foreach (RegistrationInfo r in RegistrationInfoProvider.GetRegistrationInfos())
                {
                    if (r.IsChinese())
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Shows the form maximized on the second screen, or on the first when there is one.
        /// </summary>
        public static void MaximizeToSecondaryMonitor(Form form)
        {
            Screen[] screens = Screen.AllScreens;
            Screen screen = screens.Length > 1 ? screens[1] : Screen.PrimaryScreen;
            form.StartPosition = FormStartPosition.Manual;
            form.Location = screen.WorkingArea.Location;
            form.WindowState = FormWindowState.Maximized;
        }

        static Dictionary<string, string> blockaliases = new Dictionary<string, string>();

        /// <summary>
        /// A block read from a file under a name the drawing already has gets a new name; the
        /// alias records it.
        /// </summary>
        public static void DefineBlockAlias(string name, string newname)
        {
            blockaliases[name] = newname;
        }

        /// <summary>
        /// The name, or the name with the first free number appended when the drawing has a
        /// block of that name.
        /// </summary>
        public static string GenerateBlockName(Drawing drw, string name)
        {
            if (drw.BlockByName(name) == null)
                return name;
            for (int i = 1; ; i++)
            {
                string s = name + "_" + i.ToString();
                if (drw.BlockByName(s) == null)
                    return s;
            }
        }

        /// <summary>
        /// The ids of the options of the fillet input.
        /// </summary>
        public static class SNA
        {
            public const string OPolyline = "Polyline";
            public const string OTrim = "Trim";
            public const string OZero = "Zero";
        }

        /// <summary>
        /// The parametric shapes offered by the shape command, in list order.
        /// </summary>
        public static List<ParamShape> ParametricShapes = new List<ParamShape>();

        /// <summary>
        /// The functions the loaded libraries offer to scripts.
        /// </summary>
        public static List<DllAPIInfo> DllCallbacks = new List<DllAPIInfo>();

        /// <summary>
        /// The help tag of the command running now (its hash tag, or its id) and the help file
        /// (null: the program's own); null when no command runs.
        /// </summary>
        public static Pair<string, string> GetCurrentCommandHelpId()
        {
            MainForm form = Program.MainForm;
            if (form == null || !form.user_command_active || string.IsNullOrEmpty(form.LastCommand))
                return null;
            IHelpHashTag tag = form.GetUserCommand(form.LastCommand) as IHelpHashTag;
            return new Pair<string, string>(tag != null ? tag.HashTag : form.LastCommand, null);
        }

        /// <summary>
        /// A name in upper or lower case, the same in every culture (LISP symbol names).
        /// </summary>
        public static string ToUpper(string s)
        {
            return s.ToUpperInvariant();
        }

        public static string ToLower(string s)
        {
            return s.ToLowerInvariant();
        }
    }
}
