/*
 * Gathers the fixed text the floating-licence code builds on. It holds the separators and
 * lock-file extension that lock and checklist names are assembled from, file names that already
 * carry a leading directory separator, and the header lines a checklist starts with. It also holds
 * user and log messages, some of them fragments meant to be joined with product names, versions
 * and file paths. Everything is a const except the three strings that depend on the platform's
 * directory separator; those are static readonly and are computed when the class is first used.
 */
using System.IO;

namespace DALVEREX.DORROTRA.Lock
{
    /// <summary>
    /// The floating licence's names and messages: lock files "product_major.minor@COMPUTER.lck"
    /// beside the licence file, the checklist lines "product_major.minor=code". The licence server
    /// has no address here.
    /// </summary>
    internal static class Licensing
    {
        internal const string SEPARATOR = "_";
        internal const string POINT = ".";
        internal const string CODESEPARATOR = "=";
        internal const string COMMENT = "#";
        internal const string SEPARATORARROBASE = "@";
        internal const string LOCKEXTENSION = ".lck";
        /// <summary>
        /// Wildcard form of the lock extension, "*.lck", suited to listing every lock file in a
        /// folder.
        /// </summary>
        internal const string LOCKFILEPATTERN = "*" + LOCKEXTENSION;
        /// <summary>
        /// This cannot be a const because Path.DirectorySeparatorChar is only known at run time: a
        /// backslash on Windows, a slash on Unix-like systems.
        /// </summary>
        internal static readonly string PATHSEPARATOR = Path.DirectorySeparatorChar.ToString();
        /// <summary>
        /// Starts with the separator so it can be appended straight to a folder path that has no
        /// trailing separator. Static fields initialize in text order, so PATHSEPARATOR must stay
        /// declared above this line and the next, or both would be built before it is set.
        /// </summary>
        internal static readonly string CHECKLISTXML = PATHSEPARATOR + "checklist.xml";
        internal static readonly string TIMESTAMPFILE = PATHSEPARATOR + "timestamp.tmp";
        internal const string SERVERURL = "";
        internal const string GETLICENSES = "";
        internal const string CHECKLISTHEADER1 = COMMENT + " Checklist";
        /// <summary>
        /// Evaluates to "# product_major.minor=code", the same layout as a checklist entry but
        /// behind the comment marker.
        /// </summary>
        internal const string CHECKLISTHEADER2 = COMMENT + " product" + SEPARATOR + "major" + POINT + "minor" + CODESEPARATOR + "code";
        /// <summary>
        /// A bare comment marker, giving a comment line with no text after the two headers.
        /// </summary>
        internal const string CHECKLISTHEADER3 = COMMENT;
        internal const string BLOCKEDUSER = "The user is blocked.";
        internal const string LICENSEEXPIRED = "The licence has expired.";
        internal const string STARTDATEIN = "The licence has not started yet.";
        internal const string NOLICENSEFOUND = "No licence found.";
        /// <summary>
        /// Ends with a space, like the other prefixes ending in ": ", so the path or value is
        /// appended right after it.
        /// </summary>
        internal const string FLOATINGFILENOTFOUND = "Floating licence file not found: ";
        internal const string LOGPRODUCTNOTFOUND = "Product not found: ";
        internal const string LOGINFILE = " in file ";
        internal const string VERSIONAVAILABLE = "Version available: ";
        internal const string VERSIONREQUIRED = ", version required: ";
        /// <summary>
        /// Starts with a newline, unlike VERSIONLOGINFILE, so a displayed message puts the file on
        /// its own line while a log entry stays on one line.
        /// </summary>
        internal const string VERSIONINFILE = "\nin file ";
        internal const string VERSIONLOGINFILE = " in file ";
        internal const string INVALIDCODE = "Invalid licence code.";
        internal const string LOGINVALIDCODE = "Invalid licence code: ";
        internal const string MAXUSERSREACHED = "Maximum number of users reached: ";
        internal const string USERSFOR = " users for ";
        internal const string ERROR0001 = "No licence file matches the licence code.";
        internal const string ERROR0002 = "No licence files found.";
        internal const string LOGCHECKLIST = "Checklist:";
        internal const string LOGLICENSEFILES = "Licence files:";
        internal const string LOGEXPIRES = "Expires: ";
        internal const string LOGLOCKFILES = "Lock files:";
        internal const string CLOCKMISMATCH = "The clock of this computer differs from the licence server's.";
        internal const string NETWORKLICENSEEXPIRED = "The network licence has expired.";
        internal const string NETWORKLICENSENOTSTARTED = "The network licence has not started yet.";
        internal const string NETWORKMAXUSERS = "Maximum number of network users reached: ";
    }
}
