using System;
using System.IO;
using System.Reflection;
using System.Threading;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// The host's central API. This part holds the program's folders and version.
    /// Every folder path ends with a directory separator, so callers append file names directly.
    /// </summary>
    public static partial class CoreAPI
    {
        /// <summary>
        /// Serial handed to the viewport library's licence unlock at start.
        /// </summary>
        public static string EYESHOTSERIAL = "";

        /// <summary>
        /// Non-empty in development set-ups: bug reports go there and no update check is made.
        /// </summary>
        public static string BugReportPath = "";
        /// <summary>The program version a loaded bug report was written by (FileReaderISF sets it).</summary>
        public static string BugReportDORROTRAVersion = "";
        /// <summary>The newer version the update check found; empty when there is none (no update service here).</summary>
        public static string NewVersionString = "";

        /// <summary>
        /// True when the program runs under a debugger.
        /// </summary>
        public static bool InIDE
        {
            get { return System.Diagnostics.Debugger.IsAttached; }
        }

        static string WithSeparator(string path)
        {
            if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()) && !path.EndsWith("/") && !path.EndsWith("\\"))
                path += Path.DirectorySeparatorChar;
            return path;
        }

        /// <summary>
        /// The folder of the program's executable.
        /// </summary>
        public static string PathBin
        {
            get { return WithSeparator(AppDomain.CurrentDomain.BaseDirectory); }
        }

        /// <summary>
        /// The installation folder; the program's lsp and res folders are beneath it.
        /// </summary>
        public static string PathRoot
        {
            get { return PathBin; }
        }

        /// <summary>
        /// The installed resources (setup data, images, templates shipped with the program).
        /// </summary>
        public static string PathRes
        {
            get { return WithSeparator(Path.Combine(PathRoot, "res")); }
        }

        /// <summary>
        /// The installed LISP scripts (toolbar script among them).
        /// </summary>
        public static string PathLSP
        {
            get { return WithSeparator(Path.Combine(PathRoot, "lsp")); }
        }

        /// <summary>
        /// The user's data area of this major version: one folder per version, named like
        /// "210.0" for version 21, beside the folders of earlier versions (InitSystem copies the
        /// previous version's settings from there on the first start).
        /// </summary>
        public static string PathData
        {
            get
            {
                int m1, m2, m3, m4, m5;
                GetVersion(out m1, out m2, out m3, out m4, out m5);
                string root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DORROTRA");
                string path = WithSeparator(Path.Combine(root, m1.ToString() + "0.0"));
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// The data area without any developer redirection.
        /// </summary>
        public static string PathDataNoDebug
        {
            get { return PathData; }
        }

        /// <summary>
        /// The application's own data folder, the data area.
        /// </summary>
        public static string ApplicationData
        {
            get { return PathData; }
        }

        /// <summary>
        /// Drawing templates of the user.
        /// </summary>
        public static string PathTemplates
        {
            get { return WithSeparator(Path.Combine(PathData, "Templates")); }
        }

        /// <summary>
        /// The program's version from its assembly: major, minor, second minor (build), build
        /// (revision) and the pointer width in bits.
        /// </summary>
        public static void GetVersion(out int major, out int minor, out int minor2, out int build, out int rev)
        {
            Version v = Assembly.GetExecutingAssembly().GetName().Version;
            major = v.Major;
            minor = v.Minor;
            minor2 = Math.Max(v.Build, 0);
            build = Math.Max(v.Revision, 0);
            rev = IntPtr.Size * 8;
        }

        public static void clu(out int major, out int minor, out int minor2, out int build, out int rev)
        {
            GetVersion(out major, out minor, out minor2, out build, out rev);
        }

        /// <summary>
        /// "v" followed by the version, e.g. v21.3.5.
        /// </summary>
        public static string VersionString
        {
            get
            {
                int m1, m2, m3, m4, m5;
                GetVersion(out m1, out m2, out m3, out m4, out m5);
                return "v" + m1.ToString() + "." + m2.ToString() + "." + m3.ToString();
            }
        }

        /// <summary>
        /// The build time of the program, the time its file was written.
        /// </summary>
        public static DateTime VersionDate
        {
            get { return File.GetLastWriteTime(Assembly.GetExecutingAssembly().Location); }
        }

        /// <summary>
        /// The program's name; the long form is the one of the first console line.
        /// </summary>
        public static string ProductName(bool longname)
        {
            return longname ? "DORROTRA - DALVEREX Engineering Manufacturing System" : "DORROTRA";
        }

        /// <summary>
        /// File system checks with a time limit in milliseconds, so a network path that does not
        /// answer cannot hang the program: a check that does not finish in time counts as false.
        /// </summary>
        static bool WithTimeout(Func<bool> check, int milliseconds)
        {
            bool result = false;
            Thread t = new Thread(() => { try { result = check(); } catch { result = false; } });
            t.IsBackground = true;
            t.Start();
            if (!t.Join(milliseconds))
                return false;
            return result;
        }

        public static bool FileExists(string filename, int milliseconds)
        {
            return WithTimeout(() => File.Exists(filename), milliseconds);
        }

        public static bool DirectoryExists(string path, int milliseconds)
        {
            return WithTimeout(() => Directory.Exists(path), milliseconds);
        }

        public static bool CreateDirectory(string path, int milliseconds)
        {
            return WithTimeout(() => { Directory.CreateDirectory(path); return Directory.Exists(path); }, milliseconds);
        }

        /// <summary>
        /// Copies every file and subfolder of source into target, overwriting.
        /// </summary>
        public static void CopyFiles(string source, string target)
        {
            PreferencesForm.CopyDirectory(source, target, true);
        }
    }
}
