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
}
