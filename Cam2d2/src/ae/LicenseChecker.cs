/*
 * Decides whether a product may run, trying a temporary-code file first, then a floating license
 * on a shared path or a local checklist of product codes. Floating checks count users by lock
 * files beside the shared license: each running computer holds one open, and any lock file that
 * can still be deleted is treated as stale and removed. Open lock streams are kept in a static
 * list shared by all instances, so the locks last until ReleaseLocks closes them. The temp file
 * written by the temporary-code dialog is read back here and checked against the executable's
 * drive and a day allowance. Every successful check rewrites it with a fresh last-use stamp.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net;
using System.IO;
using System.Threading;
using DALVEREX.DORROTRA;    
using DALVEREX.DORROTRA.Lock;

namespace ae
{
    public class LicenseChecker
    {
        /// <summary>
        /// Path prefix for both the checklist file and the temp-code file; it stays null with the
        /// parameterless constructor.
        /// </summary>
        private string mSignature;
        private Dictionary<string, ChecklistItem> mChecklist = new Dictionary<string, ChecklistItem>();
        /// <summary>
        /// Licenses consulted, in list order, by the license-file overload of checkLicense.
        /// </summary>
        public List<LicenseData> mLicenses = new List<LicenseData>();
        /// <summary>
        /// Static so that streams opened by any instance stay open for the whole process, which
        /// keeps their lock files undeletable by other computers.
        /// </summary>
        private static List<FileStream> mLockFiles = new List<FileStream>();

        public LicenseChecker() { }

        /// <summary>
        /// Loads the checklist eagerly from the signature-prefixed file and then calls
        /// isChecklist(true). The Checklist getter reloads only if the field is later set to null.
        /// </summary>
        public LicenseChecker(string signature)
        {
            mSignature = signature;

            CUtil.LoadCheckList(signature + Filenames.checklist, ref mChecklist, false);

            CUtil.isChecklist(true);
        }

        /// <summary>
        /// Downloads license data from Licensing.GETLICENSES plus the MyEncrypt form of SERVERURL
        /// followed by the product name. Returns null when loading fails, when IsValid rejects the
        /// data, or when anything throws, network errors included.
        /// </summary>
        private LicenseData GetLicense(string productName)
        {
            try
            {
                WebClient lWC = new WebClient();

                string lChecklistEncrypted = Licensing.SERVERURL + productName;
                string lChecklistFilename = CUtil.MyEncrypt(lChecklistEncrypted, String.Empty);

                LicenseData lData = LicenseData.Load(lWC.DownloadString(Licensing.GETLICENSES + lChecklistFilename));
                if (lData == null)
                {
                    return null;
                }
                else
                {
                    int lExp;
                    if (!lData.IsValid(out lExp))
                    {
                        return null;
                    }
                    else
                    {
                        return lData;
                    }
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns true at most once per calendar day. It compares today with the date stored in
        /// the TempRegDAT config and, when they differ, stores today. With nothing stored the year
        /// defaults to 1970, so the first call returns true.
        /// </summary>
        public static bool DailyVerification()
        {
            DateTime lDTNow = DateTime.Now;
            DateTime lDTSaved;

            using (UserConfig lConfig = new UserConfig(CommonConstants.TempRegDAT, false, false))
            {
                int lYear = lConfig.Int(Params.RegValues.LASTYEAR, 1970);
                int lMonth = lConfig.Int(Params.RegValues.LASTMONTH, lDTNow.Month);
                int lDay = lConfig.Int(Params.RegValues.LASTDAY, lDTNow.Day);

                lDTSaved = new DateTime(lYear, lMonth, lDay);
            }

            if (lDTNow.Year == lDTSaved.Year &&
                lDTNow.Month == lDTSaved.Month &&
                lDTNow.Day == lDTSaved.Day)
            {
                return false;
            }

            // The config is opened a second time to write; the first block only reads.
            using (UserConfig lConfig = new UserConfig(CommonConstants.TempRegDAT, false, false))
            {
                lConfig[Params.RegValues.LASTYEAR] = lDTNow.Year;
                lConfig[Params.RegValues.LASTMONTH] = lDTNow.Month;
                lConfig[Params.RegValues.LASTDAY] = lDTNow.Day;
            }

            return true;
        }

        /// <summary>
        /// The entry point. With checkFreeLicences set, a valid temp-code file wins before anything
        /// else. If a floating license path is configured, the file-server check runs under
        /// progress text and a wait cursor, which the finally block restores even on error.
        /// Otherwise the local checklist decides.
        /// </summary>
        public bool checkLicense(string productName, int productMajorVersion, int productMinorVersion, out ProductCheck productCheckOut, bool noLock = false, bool checkFreeLicences = true)
        {
            productCheckOut = null;

            if (checkFreeLicences && checkTempCodeLicenseFile())
            {
                return true;
            }

            if (CUtil.GetFloatingLicensePath() != String.Empty)
            {
                bool flag = false;
                try
                {
                    if (Program.MainForm != null)
                    {
                        CoreAPI.SetProgress(0, LTF.CheckingFloatingLicense + ProgramInfo.ProductName);
                        Program.MainForm.Cursor = Cursors.WaitCursor;
                        Application.DoEvents();
                    }

                    // This calls the five-parameter file-server overload, not this method, because
                    // C# prefers the candidate that needs no default argument filled in.
                    flag = checkLicense(productName, productMajorVersion, productMinorVersion, out productCheckOut, noLock);
                }
                catch (Exception ex)
                {
                    // Any exception in the floating check is shown to the user and counted as a
                    // failure.
                    MessageBox.Show("Licensing error: " + ex.Message);
                    flag = false;
                }
                finally
                {
                    if (Program.MainForm != null)
                    {
                        CoreAPI.SetProgress(0, String.Empty);
                        Program.MainForm.Cursor = Cursors.Default;
                        Application.DoEvents();
                    }
                }

                return flag;
            }
            else
            {
                string lFilename = String.Empty;
                return CheckDServerLicense(productName, productMajorVersion, productMinorVersion, ref lFilename, out productCheckOut);
            }
        }

        // from license file
        public bool checkLicense(string productName, ref string filename, out ProductCheck productCheckOut, out string exp)
        {
            // Walks mLicenses in order. The first license that is blocked, expired or not yet
            // started ends the search with that reason in exp, even if a later license would pass.
            // The first license with sockets left for the product sets filename and succeeds.
            exp = String.Empty;
            productCheckOut = null;

            DateTime lToday = DateTime.Now;

            foreach (LicenseData lData in mLicenses)
            {
                if (lData.mBlockedUser)
                {
                    exp = Licensing.BLOCKEDUSER;
                    return false;
                }

                if (lData.mDTEnd < lToday)
                {
                    exp = Licensing.LICENSEEXPIRED;
                    return false;
                }

                if (lData.mDTStart > lToday)
                {
                    exp = Licensing.STARTDATEIN;
                    return false;
                }

                if (lData.GetSocketsLeftInProduct(productName) > 0)
                {
                    filename = lData.mFilename;
                    return true;
                }
            }

            exp = Licensing.NOLICENSEFOUND;
            return false;
        }

        public bool checkTempCodeLicenseFile()
        {
            int lDaysLeft = 0;
            // Only validity matters here, but a successful check still rewrites the file's
            // last-use stamp.
            return CheckTempFile(mSignature + LockFilenames.TEMPFILE, ref lDaysLeft);
        }

        public int GetTempCodeDaysLeft()
        {
            int lDaysLeft = 0;
            if (!CheckTempFile(mSignature + LockFilenames.TEMPFILE, ref lDaysLeft))
            {
                return 0;
            }

            return lDaysLeft;
        }

        private bool CheckTempFile(string fileName, ref int daysLeft)
        {
            if (!File.Exists(fileName))
            {
                return false;
            }

            DateTime lNow = DateTime.Now;

            // The file must be exactly one line; anything else makes it invalid.
            string[] lLines = File.ReadAllLines(fileName);
            if (lLines.Length != 1)
            {
                return false;
            }

            // Undoes the outer layer in the reverse of the write order, MyUncrypt first and then
            // MyUncrypt2. Each field below is undone the same way.
            CUtil.MyUncrypt(ref lLines[0]);
            CUtil.MyUncrypt2(ref lLines[0]);

            string[] lParts = lLines[0].Split('-');
            // Expects password, drive id, creation stamp and last-use stamp. The last-use stamp is
            // replaced but never read.
            if (lParts.Length != 4)
            {
                return false;
            }

            string lPassword = lParts[0];
            string lDriveId = lParts[1];
            string lCreated = lParts[2];

            CUtil.MyUncrypt(ref lPassword);
            CUtil.MyUncrypt2(ref lPassword);
            CUtil.MyUncrypt(ref lDriveId);
            CUtil.MyUncrypt2(ref lDriveId);
            CUtil.MyUncrypt(ref lCreated);
            CUtil.MyUncrypt2(ref lCreated);

            // The creation stamp was written with ToFileTime, so FromFileTime turns it back into
            // local time.
            DateTime lCreation = DateTime.FromFileTime(long.Parse(lCreated));

            int lDays = 0;
            string lRequestCode = String.Empty;
            // The day allowance comes from the password. If lDays stays 0, the expiry test below
            // fails as soon as any time has passed since creation.
            CUtil.GetRequestCode(lPassword, ref lRequestCode, ref lDays);

            if (CUtil.GetDriveId(Path.GetPathRoot(Application.ExecutablePath)) != lDriveId)
            {
                return false;
            }

            // An allowance above 366 days is refused outright: the file is deleted and the main
            // form is flagged to show the temp-code page.
            if (lDays > 366)
            {
                MainForm.ShowTempCodePage = true;
                File.Delete(fileName);
                return false;
            }

            // Example: with 30 days allowed and 10.5 days elapsed, the remaining span is 19.5
            // days, whose Days is 19, plus 1 gives 20. This is set before the expiry test, so
            // daysLeft holds a value even when the check then fails.
            daysLeft = (TimeSpan.FromDays(lDays) - (lNow - lCreation)).Days + 1;

            // The file has expired once the current time passes creation plus the allowance.
            if (lNow > lCreation + TimeSpan.FromDays(lDays))
            {
                return false;
            }

            string lTicks = lNow.ToFileTime().ToString();
            CUtil.MyEncrypt2(ref lTicks);
            CUtil.MyEncrypt(ref lTicks);

            // Keeps the first three fields exactly as stored and replaces only the fourth with the
            // current time.
            string lContent = lParts[0] + "-" + lParts[1] + "-" + lParts[2] + "-" + lTicks;
            CUtil.MyEncrypt2(ref lContent);
            CUtil.MyEncrypt(ref lContent);

            File.WriteAllText(fileName, lContent);
            File.SetLastAccessTime(fileName, lNow);
            // WriteAllText has just run, so the creation time is put back to the recorded creation
            // moment.
            File.SetCreationTime(fileName, lCreation);

            return true;
        }

        internal int LicenseCount()
        {
            return mLicenses.Count;
        }

        public bool CheckDServerLicense(string productName, int productMajorVersion, int productMinorVersion, ref string filename, out ProductCheck productCheckOut)
        {
            productCheckOut = null;

            if (!Checklist.ContainsKey(productName))
            {
                return false;
            }

            // Requires a checklist entry for the product. Its code, the product name and the
            // version go to CUtil.MakeFilename, which also supplies productCheckOut.
            if (CUtil.MakeFilename(Checklist[productName].mCode, productName, productMajorVersion, productMinorVersion, ref filename, out productCheckOut))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Probes the path on a worker thread so that an unreachable share cannot block the caller
        /// past FloatingTimeout. On timeout the answer is false and the thread is aborted.
        /// </summary>
        public bool FileExistsWithTimeout(string path)
        {
            bool lExists = true;

            Thread lThread = new Thread(new ThreadStart(() => { lExists = File.Exists(path); }));
            lThread.Start();

            if (!lThread.Join(CoreAPI.SystemVariables.FloatingTimeout))
            {
                lExists = false;
                lThread.Abort();
            }

            return lExists;
        }

        /// <summary>
        /// Closes and deletes the lock files held by this process whose part before '@' does not
        /// start with productName. Locks for that product, and names without '@', are kept. Nothing
        /// happens if the floating license is unreachable or no locks are held.
        /// </summary>
        public void ReleaseLocks(string productName)
        {
            string lLicensePath = CUtil.GetFloatingLicensePath();

            if (!FileExistsWithTimeout(lLicensePath) || mLockFiles.Count <= 0)
            {
                return;
            }

            CUtil.GetComputerFingerprint();

            List<FileStream> lKeptFiles = new List<FileStream>();

            foreach (FileStream lStream in mLockFiles)
            {
                string lName = lStream.Name;
                List<string> lOutList = new List<string>(Path.GetFileNameWithoutExtension(lName).Split('@'));

                if (lOutList.Count > 1)
                {
                    if (lOutList[0].StartsWith(productName))
                    {
                        lKeptFiles.Add(lStream);
                    }
                    else
                    {
                        try
                        {
                            // The stream is closed first because the file cannot be deleted while
                            // this process holds it open. Failures are ignored, and the stream
                            // leaves the list either way.
                            lStream.Close();
                            File.Delete(lName);
                        }
                        catch { }
                    }
                }
                else
                {
                    lKeptFiles.Add(lStream);
                }
            }

            mLockFiles = lKeptFiles;
        }

        // from file server
        public bool checkLicense(string productName, int productMajorVersion, int productMinorVersion, out ProductCheck productCheckOut, bool noLock = false)
        {
            // The display name of the requested product and version, used as the title of the
            // message boxes.
            string lProductName = productName + Licensing.SEPARATOR + productMajorVersion.ToString() + Licensing.POINT + productMinorVersion.ToString();
            string lLicensePath = CUtil.GetFloatingLicensePath();

            productCheckOut = null;

            if (!FileExistsWithTimeout(lLicensePath))
            {
                MessageBox.Show(Licensing.FLOATINGFILENOTFOUND + lLicensePath, lProductName);
                return false;
            }

            Dictionary<string, ChecklistItem> lChecklist = new Dictionary<string, ChecklistItem>();
            CUtil.LoadCheckList(lLicensePath, ref lChecklist);

            if (!lChecklist.ContainsKey(productName))
            {
                if (CoreAPI.CurrentDrawing != null)
                {
                    CoreAPI.CurrentDrawing.Log(Licensing.LOGPRODUCTNOTFOUND + productName + Licensing.LOGINFILE + lLicensePath);
                }
                return false;
            }

            int lMajor = lChecklist[productName].mMajorVersion;
            int lMinor = lChecklist[productName].mMinorVersion;

            // The file's version must be at least the requested one. A file at 3.2 fails a request
            // for 3.4 on the minor number, while a file at 4.0 passes.
            if (lMajor < productMajorVersion || lMajor == productMajorVersion && lMinor < productMinorVersion)
            {
                MessageBox.Show(Licensing.VERSIONAVAILABLE + lMajor.ToString() + Licensing.POINT + lMinor.ToString() + Licensing.VERSIONREQUIRED + productMajorVersion.ToString() + Licensing.POINT + productMinorVersion.ToString() + Licensing.VERSIONINFILE + lLicensePath, lProductName);
                if (CoreAPI.CurrentDrawing != null)
                {
                    CoreAPI.CurrentDrawing.Log(Licensing.VERSIONAVAILABLE + lMajor.ToString() + Licensing.POINT + lMinor.ToString() + Licensing.VERSIONREQUIRED + productMajorVersion.ToString() + Licensing.POINT + productMinorVersion.ToString() + Licensing.VERSIONLOGINFILE + lLicensePath);
                }
                return false;
            }

            string lCode = lChecklist[productName].mCode;

            // Codes shorter than seven characters are rejected before any key is derived from
            // them.
            if (lCode.Length < 7)
            {
                MessageBox.Show(Licensing.INVALIDCODE, lProductName);
                if (CoreAPI.CurrentDrawing != null)
                {
                    CoreAPI.CurrentDrawing.Log(Licensing.LOGINVALIDCODE + lCode);
                }
                return false;
            }

            string lComputer = CUtil.GetComputerFingerprint();
            List<ProductCheck> lProductChecklist = CUtil.LoadProductChecklist(Path.GetDirectoryName(lLicensePath) + Licensing.CHECKLISTXML);
            List<string> lLockFilenames = new List<string>(Directory.GetFiles(Path.GetDirectoryName(lLicensePath), Licensing.LOCKFILEPATTERN));

            Dictionary<string, int> lUsedList = new Dictionary<string, int>();
            lUsedList.Clear();

            // Built from the file's version rather than the requested one, so locks are counted
            // per licensed version.
            string lVersionedName = productName + Licensing.SEPARATOR + lMajor.ToString() + Licensing.POINT + lMinor.ToString();

            // A lock whose owner still holds it open cannot be deleted, so only live locks reach
            // the catch branch, and deletable ones are removed as stale. Live locks are counted by
            // the part before '@'. If this computer already holds one for this version, the check
            // succeeds at once and productCheckOut stays null.
            foreach (string lLockFilename in lLockFilenames)
            {
                try
                {
                    File.Delete(lLockFilename);
                }
                catch
                {
                    List<string> lOutList = new List<string>(Path.GetFileNameWithoutExtension(lLockFilename).Split('@'));

                    if (lOutList.Count > 1)
                    {
                        if (lOutList[0] == lVersionedName && lOutList[1] == lComputer)
                        {
                            return true;
                        }

                        if (lUsedList.ContainsKey(lOutList[0]))
                        {
                            lUsedList[lOutList[0]] += 1;
                        }
                        else
                        {
                            lUsedList[lOutList[0]] = 1;
                        }
                    }
                }
            }

            // A key is derived from the checklist code. A non-expired product check is accepted
            // when MakeCode of its file name plus the versioned name equals the code, ignoring
            // case.
            string lKey = CUtil.GetCodeKey(lCode);
            DateTime lNow = DateTime.Now;

            foreach (ProductCheck lProductCheck in lProductChecklist)
            {
                if (lProductCheck.HasExpiration && lProductCheck.ExpirationDate < lNow)
                {
                    MessageBox.Show("License file is outdated:" + lProductCheck.Filename + " - " + lProductCheck.ExpirationDate.ToShortDateString(), lProductName);
                    continue;
                }

                string lTestCode = CUtil.MakeCode(lProductCheck.Filename + lVersionedName, lKey);

                if (lTestCode.ToUpper() == lCode.ToUpper())
                {
                    int lMaxUsers = CUtil.GetLicenseCount(lTestCode.ToUpper());

                    // The user limit comes from the matched code. With 3 allowed and 3 live locks
                    // counted, the limit is reported and the loop moves on to the next product
                    // check instead of succeeding.
                    if (lUsedList.ContainsKey(lVersionedName) && lUsedList[lVersionedName] >= lMaxUsers)
                    {
                        MessageBox.Show(Licensing.MAXUSERSREACHED + lMaxUsers.ToString() + Licensing.USERSFOR + lVersionedName, lProductName);
                    }
                    else
                    {
                        // The lock name is the versioned name, the '@' separator and the computer
                        // fingerprint, the same shape the counting loop splits.
                        string lLockName = lVersionedName + Licensing.SEPARATORARROBASE + lComputer + Licensing.LOCKEXTENSION;

                        if (!noLock && !File.Exists(lLockName))
                        {
                            // File.Open with only a mode opens the file unshared, so the lock
                            // stays undeletable by others while this process holds the stream.
                            // noLock skips taking a seat.
                            mLockFiles.Add(File.Open(Path.GetDirectoryName(lLicensePath) + Licensing.PATHSEPARATOR + lLockName, FileMode.Create));
                        }

                        productCheckOut = lProductCheck;
                        return true;
                    }
                }
            }

            // When nothing matched, the message differs between an empty product checklist and
            // codes that did not match.
            if (lProductChecklist.Count <= 0)
            {
                MessageBox.Show(Licensing.ERROR0002, lProductName);
            }
            else
            {
                MessageBox.Show(Licensing.ERROR0001, lProductName);
            }

            // The log lists every product check file with its expiry and every lock file seen, to
            // help diagnose the failure.
            if (CoreAPI.CurrentDrawing != null)
            {
                CoreAPI.CurrentDrawing.Log(Licensing.LOGCHECKLIST);
                CoreAPI.CurrentDrawing.Log(Licensing.LOGLICENSEFILES);

                foreach (ProductCheck lProductCheck in lProductChecklist)
                {
                    CoreAPI.CurrentDrawing.Log(lProductCheck.Filename);
                    if (lProductCheck.HasExpiration)
                    {
                        CoreAPI.CurrentDrawing.Log(Licensing.LOGEXPIRES + lProductCheck.ExpirationDate.ToShortDateString());
                    }
                }

                CoreAPI.CurrentDrawing.Log(Licensing.LOGLOCKFILES);

                foreach (string lLockFilename in lLockFilenames)
                {
                    CoreAPI.CurrentDrawing.Log(lLockFilename);
                }
            }

            return false;
        }

        /// <summary>
        /// Checks seats against LicenseData read from the CHECKLISTXML file beside the floating
        /// license. found turns true once the data loads and the clock test passes, so a caller can
        /// tell a present but refusing license from a missing one.
        /// </summary>
        private bool CheckNetworkLicense(string productName, bool noLock, out bool found)
        {
            found = false;

            string lLicensePath = CUtil.GetFloatingLicensePath();

            if (!FileExistsWithTimeout(lLicensePath))
            {
                MessageBox.Show(Licensing.FLOATINGFILENOTFOUND + lLicensePath);
                return false;
            }

            string lLicenseFile = Path.GetDirectoryName(lLicensePath) + Licensing.CHECKLISTXML;
            if (!File.Exists(lLicenseFile))
            {
                return false;
            }

            LicenseData lData = LicenseData.Load(File.ReadAllText(lLicenseFile), 0u);
            if (lData == null || lData.mBlockedUser)
            {
                return false;
            }

            // Writes an empty stamp file on the share and reads its write time back as server
            // time. The license file's write time must lie within two hours of it: 1.5 hours apart
            // passes, 2.5 fails.
            File.WriteAllText(Path.GetDirectoryName(lLicensePath) + Licensing.TIMESTAMPFILE, String.Empty);
            DateTime lServerTime = File.GetLastWriteTime(Path.GetDirectoryName(lLicensePath) + Licensing.TIMESTAMPFILE);
            TimeSpan lDifference = File.GetLastWriteTime(lLicenseFile) - lServerTime;

            if (Math.Abs(lDifference.TotalHours) > 2)
            {
                MessageBox.Show(Licensing.CLOCKMISMATCH);
                return false;
            }

            DateTime lNow = DateTime.Now;
            found = true;

            if (lData.mDTEnd < lNow)
            {
                MessageBox.Show(Licensing.NETWORKLICENSEEXPIRED);
                return false;
            }

            if (lData.mDTStart > lNow)
            {
                MessageBox.Show(Licensing.NETWORKLICENSENOTSTARTED);
                return false;
            }

            // Sockets left are checked before counting and used again afterwards as the user
            // limit.
            if (lData.GetSocketsLeftInProduct(productName) <= 0)
            {
                return false;
            }

            string lComputer = CUtil.GetComputerFingerprint();
            List<string> lLockFilenames = new List<string>(Directory.GetFiles(Path.GetDirectoryName(lLicensePath), Licensing.LOCKFILEPATTERN));

            Dictionary<string, int> lUsedList = new Dictionary<string, int>();
            lUsedList.Clear();

            // The same stale-lock sweep as the file-server check, but keyed by the plain product
            // name without a version.
            foreach (string lLockFilename in lLockFilenames)
            {
                try
                {
                    File.Delete(lLockFilename);
                }
                catch
                {
                    List<string> lOutList = new List<string>(Path.GetFileNameWithoutExtension(lLockFilename).Split('@'));

                    if (lOutList.Count > 1)
                    {
                        if (lOutList[0] == productName && lOutList[1] == lComputer)
                        {
                            return true;
                        }

                        if (lUsedList.ContainsKey(lOutList[0]))
                        {
                            lUsedList[lOutList[0]] += 1;
                        }
                        else
                        {
                            lUsedList[lOutList[0]] = 1;
                        }
                    }
                }
            }

            int lSockets = lData.GetSocketsLeftInProduct(productName);

            // With 5 sockets and 5 live locks for the product, a sixth computer is refused.
            if (lUsedList.ContainsKey(productName) && lUsedList[productName] >= lSockets)
            {
                MessageBox.Show(Licensing.NETWORKMAXUSERS + lSockets.ToString() + Licensing.USERSFOR + productName);
                return false;
            }

            string lLockName = productName + Licensing.SEPARATORARROBASE + lComputer + Licensing.LOCKEXTENSION;

            // Unless noLock is set, a seat is taken by opening the lock file and keeping the
            // stream in mLockFiles.
            if (!noLock)
            {
                mLockFiles.Add(File.Open(Path.GetDirectoryName(lLicensePath) + Licensing.PATHSEPARATOR + lLockName, FileMode.Create));
            }

            return true;
        }

        /// <summary>
        /// Returns the product names in the local checklist, in the dictionary's enumeration order.
        /// </summary>
        public List<string> GetDserverLicenceList()
        {
            List<string> lLicences = new List<string>();

            foreach (KeyValuePair<string, ChecklistItem> lPair in Checklist)
            {
                lLicences.Add(lPair.Key);
            }

            return lLicences;
        }

        public Dictionary<string, ChecklistItem> Checklist
        {
            set { mChecklist = value; }
            // Reloads from the signature-prefixed file only when the field is null, and falls back
            // to an empty dictionary if loading fails, so callers never get null.
            get
            {
                if (mChecklist == null && !CUtil.LoadCheckList(mSignature + Filenames.checklist, ref mChecklist, false))
                {
                    mChecklist = new Dictionary<string, ChecklistItem>();
                }

                return mChecklist;
            }
        }

        /// <summary>
        /// Writes three header lines, then one line per checklist product: name, SEPARATOR, major,
        /// POINT, minor, CODESEPARATOR and code.
        /// </summary>
        public void RegisterChecklist(string pFileName)
        {
            List<string> lContent = new List<string>();

            lContent.Add(Licensing.CHECKLISTHEADER1);
            lContent.Add(Licensing.CHECKLISTHEADER2);
            lContent.Add(Licensing.CHECKLISTHEADER3);

            foreach (KeyValuePair<string, ChecklistItem> lProduct in Checklist)
            {
                lContent.Add(lProduct.Key + Licensing.SEPARATOR + lProduct.Value.mMajorVersion.ToString() + Licensing.POINT + lProduct.Value.mMinorVersion.ToString() + Licensing.CODESEPARATOR + lProduct.Value.mCode);
            }

            File.WriteAllLines(pFileName, lContent.ToArray());
        }
    }
}
