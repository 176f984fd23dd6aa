using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using ae;

namespace DALVEREX.DORROTRA.Lock
{
    /// <summary>
    /// The lock's helpers: the scrambling of the request and temp-code files (the protected key
    /// manager's shuffle and character-code encodings), the floating licence's checklist, and the
    /// codes that a licence must match. No code is made here: a code, key or password is never
    /// found valid, so every check that rests on one refuses.
    /// </summary>
    internal static class CUtil
    {
        private static bool mIsChecklist;

        /// <summary>
        /// The text of a lock file encoded: MyEncrypt2, then MyEncrypt. The callers give no key
        /// (an empty one), so none is applied.
        /// </summary>
        internal static string MyEncrypt(string text, string key)
        {
            MyEncrypt2(ref text);
            MyEncrypt(ref text);
            return text;
        }

        /// <summary>Undoes MyEncrypt(text, key).</summary>
        internal static string MyUncrypt(string text, string key)
        {
            MyUncrypt(ref text);
            MyUncrypt2(ref text);
            return text;
        }

        /// <summary>Each character written as its code (the last step of the encoding).</summary>
        internal static void MyEncrypt(ref string text)
        {
            ProtectedKeyLicenseManager.MyEncode1(ref text);
        }

        /// <summary>Undoes MyEncrypt: two digits to a character; left as it is when not digits.</summary>
        internal static void MyUncrypt(ref string text)
        {
            ProtectedKeyLicenseManager.MyDecode2(ref text);
        }

        /// <summary>The characters shuffled (the first step of the encoding).</summary>
        internal static void MyEncrypt2(ref string text)
        {
            ProtectedKeyLicenseManager.Scramble(ref text);
        }

        internal static void MyUncrypt2(ref string text)
        {
            ProtectedKeyLicenseManager.Descramble(ref text);
        }

        /// <summary>Whether the licence is taken from the checklist.</summary>
        internal static bool isChecklist(bool value)
        {
            mIsChecklist = value;
            return mIsChecklist;
        }

        /// <summary>The floating licence file set in the system variables, else empty.</summary>
        internal static string GetFloatingLicensePath()
        {
            return CoreAPI.SystemVariables.FloatingLicense ?? String.Empty;
        }

        /// <summary>This computer as the lock files name it.</summary>
        internal static string GetComputerFingerprint()
        {
            return Environment.MachineName.ToUpperInvariant();
        }

        /// <summary>The serial number of the drive; empty when the system does not give it.</summary>
        internal static string GetDriveId(string root)
        {
            try
            {
                return ProtectedKeyLicenseManager.GetDiskSerialNumber(root);
            }
            catch
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// The request code and the days that a temp-code password grants. No password is known
        /// here, so none is valid.
        /// </summary>
        internal static bool GetRequestCode(string password, ref string requestCode, ref int days)
        {
            return false;
        }

        /// <summary>The key held in a product's code; no code holds one here.</summary>
        internal static string GetCodeKey(string code)
        {
            return String.Empty;
        }

        /// <summary>The code that a licence file gives with the key; none is made here.</summary>
        internal static string MakeCode(string text, string key)
        {
            return String.Empty;
        }

        /// <summary>The users a code allows; none.</summary>
        internal static int GetLicenseCount(string code)
        {
            return 0;
        }

        /// <summary>
        /// The licence file that the product's code names for this version; no code names one here.
        /// </summary>
        internal static bool MakeFilename(string code, string productName, int majorVersion, int minorVersion, ref string filename, out ProductCheck productCheck)
        {
            productCheck = null;
            return false;
        }

        /// <summary>
        /// Reads the checklist as LicenseChecker.RegisterChecklist writes it: header lines, then one
        /// "product_major.minor=code" line a product. False when the file is missing or unreadable
        /// (told in a message when report is set).
        /// </summary>
        internal static bool LoadCheckList(string file, ref Dictionary<string, ChecklistItem> checklist, bool report = true)
        {
            if (checklist == null)
            {
                checklist = new Dictionary<string, ChecklistItem>();
            }
            try
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    int code = line.LastIndexOf(Licensing.CODESEPARATOR, StringComparison.Ordinal);
                    int separator = code < 0 ? -1 : line.LastIndexOf(Licensing.SEPARATOR, code, StringComparison.Ordinal);
                    if (line.StartsWith(Licensing.COMMENT, StringComparison.Ordinal) || separator <= 0)
                    {
                        continue;
                    }
                    string[] version = line.Substring(separator + 1, code - separator - 1).Split(Licensing.POINT[0]);
                    checklist[line.Substring(0, separator)] = new ChecklistItem(line.Substring(code + 1),
                        int.Parse(version[0], CultureInfo.InvariantCulture), version.Length > 1 ? int.Parse(version[1], CultureInfo.InvariantCulture) : 0);
                }
                return true;
            }
            catch (Exception ex)
            {
                if (report)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message, file);
                }
                return false;
            }
        }

        /// <summary>
        /// The licence files of the floating licence's folder: each License element of its checklist
        /// (the XML that LicenseData reads), with its end date as the expiry. Empty when unreadable.
        /// </summary>
        internal static List<ProductCheck> LoadProductChecklist(string file)
        {
            List<ProductCheck> checks = new List<ProductCheck>();
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(file);
                foreach (XmlElement license in doc.GetElementsByTagName("License"))
                {
                    string end = license.GetAttribute("End");
                    checks.Add(new ProductCheck(license.GetAttribute("Filename"), end.Length > 0,
                        end.Length > 0 ? DateTime.Parse(end, CultureInfo.InvariantCulture) : DateTime.MaxValue));
                }
            }
            catch
            {
            }
            return checks;
        }
    }

    /// <summary>The files of the temp-code lock, in the data folder.</summary>
    internal static class LockFilenames
    {
        internal const string REQUESTFILENAME = "request.lck";
        internal const string TEMPFILE = "tempcode.lck";
    }

    internal static class LockValues
    {
        /// <summary>Between the request code and its date in the request file.</summary>
        internal const string DOBLEENTER = "\n";
        /// <summary>Left out of a password as typed.</summary>
        internal const string FINGERPRINT = " ";
    }

    internal static class Filenames
    {
        internal const string checklist = "checklist.txt";
    }

    internal static class CommonConstants
    {
        /// <summary>The configuration that keeps the day of the last daily verification.</summary>
        internal const string TempRegDAT = "TempReg";
    }

    internal static class Params
    {
        internal static class RegValues
        {
            internal const string LASTYEAR = "LastYear";
            internal const string LASTMONTH = "LastMonth";
            internal const string LASTDAY = "LastDay";
        }
    }

    internal static class ProgramInfo
    {
        internal static string ProductName
        {
            get { return CoreAPI.ProductName(false); }
        }
    }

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
        internal const string LOCKFILEPATTERN = "*" + LOCKEXTENSION;
        internal static readonly string PATHSEPARATOR = Path.DirectorySeparatorChar.ToString();
        internal static readonly string CHECKLISTXML = PATHSEPARATOR + "checklist.xml";
        internal static readonly string TIMESTAMPFILE = PATHSEPARATOR + "timestamp.tmp";
        internal const string SERVERURL = "";
        internal const string GETLICENSES = "";
        internal const string CHECKLISTHEADER1 = COMMENT + " Checklist";
        internal const string CHECKLISTHEADER2 = COMMENT + " product" + SEPARATOR + "major" + POINT + "minor" + CODESEPARATOR + "code";
        internal const string CHECKLISTHEADER3 = COMMENT;
        internal const string BLOCKEDUSER = "The user is blocked.";
        internal const string LICENSEEXPIRED = "The licence has expired.";
        internal const string STARTDATEIN = "The licence has not started yet.";
        internal const string NOLICENSEFOUND = "No licence found.";
        internal const string FLOATINGFILENOTFOUND = "Floating licence file not found: ";
        internal const string LOGPRODUCTNOTFOUND = "Product not found: ";
        internal const string LOGINFILE = " in file ";
        internal const string VERSIONAVAILABLE = "Version available: ";
        internal const string VERSIONREQUIRED = ", version required: ";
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

    /// <summary>
    /// The rental (a temporary licence): the days it has left, and its refresh through the licence
    /// server when the licence allows one.
    /// </summary>
    public class RentalForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label daysLabel = new System.Windows.Forms.Label();
        private System.Windows.Forms.Button refreshButton = new System.Windows.Forms.Button();
        private System.Windows.Forms.Button okButton = new System.Windows.Forms.Button();

        public RentalForm()
        {
            daysLabel.SetBounds(12, 15, 220, 20);
            refreshButton.SetBounds(12, 45, 105, 25);
            okButton.SetBounds(127, 45, 105, 25);
            okButton.Text = LTF.OK;
            okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            refreshButton.Click += (sender, e) =>
            {
                string message;
                bool connectionError;
                if (!CoreAPI.DALVEREXLicense.Refresh(out message, out connectionError))
                    System.Windows.Forms.MessageBox.Show(message, Text);
                ShowDays();
            };
            Controls.AddRange(new System.Windows.Forms.Control[] { daysLabel, refreshButton, okButton });
            AcceptButton = okButton;
            ClientSize = new System.Drawing.Size(244, 82);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = LTF.License;
            ShowDays();
        }

        private void ShowDays()
        {
            ae.DorrotraLicense license = CoreAPI.DALVEREXLicense;
            daysLabel.Text = license == null ? String.Empty : license.GetRentalButtonText();
            refreshButton.Text = LTF.Refresh;
            refreshButton.Enabled = license != null && license.APICanRefresh();
        }
    }
}
