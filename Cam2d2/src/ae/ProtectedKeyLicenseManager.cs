/*
 * Finds the hardware license keys attached to the machine through two native DLL families. It
 * reads and writes text fields at fixed addresses on the Rockey keys and checks license tags
 * against the keys it found. Every Rockey scan follows one pattern: call 0 with its result
 * ignored, call 1 for the first key, then call 2 in a loop until it returns non-zero, with each
 * field access bracketed by calls 3 and 4. The static KeyFilledList caches the volume serial and
 * every key found, and TestLocalLicense matches tags built by GenerateKeyTag against it. The
 * remaining helpers scramble, digit-encode and checksum strings, and parse the scrambled files
 * that carry license, feature and web identity data.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using System.IO;
using DALVEREX.DORROTRA;

namespace ae
{
    using afb = ae.LicenseInfo;
    using afc = ae.User;
    using afh = ae.LicenseEntry;
    class ProtectedKeyLicenseManager
    {
        /// <summary>
        /// Radix for the check characters in GenerateKeyTag. It equals the 36 entries of
        /// M_DIC_NET_ARRAY, so any value reduced modulo it is a valid index.
        /// </summary>
        private static int I_VERIFY_SEED_NUM = 36;

        /// <summary>
        /// Digits followed by upper-case letters, so index 10 is 'A' and index 35 is 'Z'. The
        /// trailing checksum characters in GenerateKeyTag only ever use indices 0 to 15.
        /// </summary>
        private static char[] M_DIC_NET_ARRAY = {
            '0', '1', '2', '3', '4', '5', '6', '7', '8', '9',
            'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z'
        };

        /// <summary>
        /// Number of swaps Scramble performs; Descramble must regenerate exactly this many position
        /// pairs to undo them.
        /// </summary>
        private const int I_SCRAMBLE_TIME = 1000;
        /// <summary>
        /// How many (qd, hd) combinations TestLocalLicense tries before it gives up.
        /// </summary>
        private const int I_SEARCH_STEPS = 40;
        /// <summary>
        /// hd cycles from 1 up to this value; stepping past it resets hd to 1 and advances qd.
        /// </summary>
        private const int I_MAX_HD = 4;
        /// <summary>
        /// Modulus for the running sums in GenerateKeyTag, which keeps every partial sum below
        /// 65535 before it reseeds the generator.
        /// </summary>
        private const long I_VERIFY_BASE_NUM = 65535;

        /// <summary>
        /// Cached key text; null means not yet loaded, and the LicenseKey getter fills it on first
        /// use.
        /// </summary>
        private static string LicenseKeyStr = null;
        /// <summary>
        /// Null until ProtectOld first reads the user configuration, then holds the cached answer.
        /// </summary>
        private static bool? ProtectOldTag = null;
        /// <summary>
        /// Shared cache of every key source found. BuildKeyListToBuffer fills it, and only
        /// ClearKeyInfo or a rebuild empties it.
        /// </summary>
        private static List<afc> KeyFilledList = new List<afc>();
        /// <summary>
        /// Starts as the value of ad.ajm.dkb(); GetLocalIP treats that value as meaning not
        /// resolved yet.
        /// </summary>
        public static string LocalIP = ad.ajm.dkb();


        #region Rockey编程器

        /// <summary>
        /// Win32 volume query that GetDiskSerialNumber uses to read the serial of the drive holding
        /// the executable.
        /// </summary>
        [DllImport("Kernel32.dll", EntryPoint = "GetVolumeInformation", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool GetVolumeInformation(string lpRootPathName, StringBuilder lpVolumeNameBuffer, int nVolumeNameSize, out uint lpVolumeSerialNumber, out uint lpMaximumComponentLength, out uint lpFileSystemFlags, StringBuilder lpFileSystemNameBuffer, int nFileSystemNameSize);

        /// <summary>
        /// The same entry point is exported by a 32-bit and a 64-bit DLL, and DllRockeyMain picks
        /// one by process bitness. Every parameter is passed by reference so the native call can
        /// write results back into it.
        /// </summary>
        [DllImport("Rockey4ND.dll", EntryPoint = "Rockey")]
        static extern ushort Rockey(ushort function, ref ushort wHandle, ref uint lp1, ref uint lp2, ref ushort p1, ref ushort p2, ref ushort p3, ref ushort p4, ref byte buffer);
        [DllImport("Rockey4ND_X64.dll", EntryPoint = "Rockey")]
        static extern ushort Rockey_X64(ushort function, ref ushort wHandle, ref uint lp1, ref uint lp2, ref ushort p1, ref ushort p2, ref ushort p3, ref ushort p4, ref byte buffer);

        /// <summary>
        /// 32-bit and 64-bit bindings of the same five functions follow, and the Dll*ProKey
        /// wrappers choose between them. GetKeyList1 passes one vendor_code buffer through its
        /// whole sequence of calls.
        /// </summary>
        [DllImport("sx32w-32.dll", EntryPoint = "RNBOsproInitialize", CharSet = CharSet.Ansi)]
        static extern ushort RNBOsproInitialize32(byte[] vendor_code);

        [DllImport("sx32w-32.dll", EntryPoint = "RNBOsproSetContactServer", CharSet = CharSet.Ansi)]
        static extern ushort RNBOsproSetContactServer32(byte[] vendor_code, [MarshalAs(UnmanagedType.LPStr)] string strServerIP);

        [DllImport("sx32w-32.dll", EntryPoint = "RNBOsproFindFirstUnit", CharSet = CharSet.Ansi)]
        static extern ushort RNBOsproFindFirstUnit32(byte[] vendor_code, ushort unit_ver);

        [DllImport("sx32w-32.dll", EntryPoint = "RNBOsproFindNextUnit", CharSet = CharSet.Ansi)]
        static extern ushort RNBOsproFindNextUnit32(byte[] vendor_code);

        [DllImport("sx32w-32.dll", EntryPoint = "RNBOsproRead", CharSet = CharSet.Ansi)]
        static extern ushort RNBOsproRead32(byte[] vendor_code, ushort addr, ref ushort pwValue);

        [DllImport("sx32w-64.dll", EntryPoint = "RNBOsproInitialize", CharSet = CharSet.Ansi)]
        static extern ushort RNBOsproInitialize64(byte[] vendor_code);

        [DllImport("sx32w-64.dll", EntryPoint = "RNBOsproSetContactServer", CharSet = CharSet.Ansi)]
        static extern ushort RNBOsproSetContactServer64(byte[] vendor_code, [MarshalAs(UnmanagedType.LPStr)] string strServerIP);

        [DllImport("sx32w-64.dll", EntryPoint = "RNBOsproFindFirstUnit", CharSet = CharSet.Ansi)]
        static extern ushort RNBOsproFindFirstUnit64(byte[] vendor_code, ushort unit_ver);

        [DllImport("sx32w-64.dll", EntryPoint = "RNBOsproFindNextUnit", CharSet = CharSet.Ansi)]
        static extern ushort RNBOsproFindNextUnit64(byte[] vendor_code);

        [DllImport("sx32w-64.dll", EntryPoint = "RNBOsproRead", CharSet = CharSet.Ansi)]
        static extern ushort RNBOsproRead64(byte[] vendor_code, ushort addr, ref ushort pwValue);

        #endregion  //  Rockey编程器


        /// <summary>
        /// Linear congruential generator whose values run from 0 to 32767. Scramble, Descramble and
        /// GenerateKeyTag all seed it with 42, so they see the same sequence on every run.
        /// </summary>
        private class SimpleRandom
        {
            private long seed;

            /// <summary>
            /// The default seed 1 gives 41 as the first value: 1*214013+2531011 = 2745024, and
            /// 2745024 &gt;&gt; 16 = 41.
            /// </summary>
            public SimpleRandom()
            {
                seed = 1;
            }

            public SimpleRandom(long nSeed)
            {
                seed = nSeed;
            }

            public void SetSeed(long nSeed)
            {
                seed = nSeed;
            }

            public long Next()
            {
                // The seed is a 64-bit long, and only the 15 bits above bit 16 are returned. From
                // seed 42: 42*214013+2531011 = 11519557, and 11519557 >> 16 = 175.
                seed = seed * 214013L + 2531011L;
                return (seed >> 16) & 32767L;
            }

            /// <summary>
            /// Result lies in 0 to nMax-1; an nMax of zero throws DivideByZeroException.
            /// </summary>
            public long Next(int nMax)
            {
                return Next() % nMax;
            }

            public double NextDouble()
            {
                // Divides by the largest value Next can return, so the result lies in 0 to 1
                // inclusive.
                return Next() / 32767d;
            }

            public long GetSeed()
            {
                return seed;
            }
        }


        private enum CoreControl
        {
            GetLicInfo = 0,
            GetLMInfo = 1,
            Login = 2,
            GetLoginInfo = 3,
            Logout = 4,
            Read = 5,
            Write = 6,
            WriteKeyID = 7,
            ReadKeyID = 8,
            GetCount = 9,
            FindNext = 10,
            SetMode = 11,
            ChangePassword = 12,
            Release = 13,
            Clear = 14,
            GetKeyInfo = 15,
            GeneratePackage = 16,
            ReadRaw = 17,
            WriteRaw = 18
        }



        /// <summary>
        /// Lazily loaded key text. On first read it falls back to the value of ad.ajm.dkb(). It
        /// then takes the first element named ad.ajm.ppg() in the XML file under CoreAPI.PathData,
        /// or failing that the first element named ad.ajm.pph().
        /// </summary>
        public static string LicenseKey
        {
            get
            {
                if (LicenseKeyStr == null)
                {
                    // Assigned before the file is tried, so a missing or unreadable file still
                    // leaves a non-null value, and the file is not read again in this process.
                    LicenseKeyStr = ad.ajm.dkb();
                    string sXmlFile = CoreAPI.PathData + ad.ajm.kum();
                    if (File.Exists(sXmlFile))
                    {
                        // Any load or parse error is swallowed, and the fallback value set above
                        // is kept.
                        try
                        {
                            // 读取配置文件
                            System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
                            // With no resolver, external DTDs and entities referenced by the file
                            // are not fetched.
                            xmldoc.XmlResolver = null;
                            xmldoc.Load(sXmlFile);

                            // 读取License类型
                            XmlNodeList xmlNodes = xmldoc.GetElementsByTagName(ad.ajm.ppg());
                            if (xmlNodes.Count > 0)
                            {
                                LicenseKeyStr = xmlNodes[0].InnerText;
                            }
                            else
                            {
                                xmlNodes = xmldoc.GetElementsByTagName(ad.ajm.pph());
                                if (xmlNodes.Count > 0)
                                {
                                    LicenseKeyStr = xmlNodes[0].InnerText;
                                }
                            }

                        }
                        catch
                        {

                        }
                    }
                }
                return LicenseKeyStr;
            }

            set
            {
                // Setting only updates memory and the floating-license system variable; nothing is
                // written back to the XML file.
                LicenseKeyStr = value;
                CoreAPI.SystemVariables.FloatingLicense = value;
            }
        }



        static public bool ProtectOld
        {
            get
            {
                // Read from UserConfig once; later gets return the cached value until the setter
                // changes it.
                if (!ProtectOldTag.HasValue)
                {
                    // If the config read below throws, the field already holds false, so later
                    // gets return false without trying again.
                    ProtectOldTag = false;
                    using (UserConfig oConfig = new UserConfig(ad.ajm.ppi(), false, false))
                    {
                        ProtectOldTag = oConfig.Bool(ad.ajm.ppj(), false);
                    }
                }
                return ProtectOldTag.Value;
            }

            set
            {
                // Updates the cache and writes through to the same config entry the getter reads.
                ProtectOldTag = value;
                using (UserConfig oConfig = new UserConfig(ad.ajm.ppi(), false, false))
                {
                    oConfig[ad.ajm.ppj()] = value;
                }
            }
        }

        public static void ClearKeyInfo()
        {
            // Forces the next GetLocalKeyListToBuffer or GetKeyToTagList call to scan the hardware
            // again.
            KeyFilledList.Clear();
        }

        public static void GetLocalKeyListToBuffer()
        {
            // Returns whenever anything is cached. The volume serial entry is always added first,
            // so after a build the list is not empty and is not rebuilt until it is cleared.
            if (KeyFilledList.Count > 0)
            {
                return;
            }

            try
            {
                KeyFilledList = BuildKeyListToBuffer();
            }
            catch (Exception ex)
            {
                // Build failures are shown to the user rather than thrown. Entries added before
                // the failure stay in the shared list, and the count check above then keeps them.
                MessageBox.Show(ex.Message + ad.ajm.gcn(), ex.StackTrace);
            }
        }

        private static List<afc> BuildKeyListToBuffer()
        {
            // Clears and refills the shared list in place and returns that same instance, which
            // the caller assigns back to KeyFilledList.
            KeyFilledList.Clear();

            // Serial of the volume holding the executable, as decimal text, or the value of
            // ad.ajm.dkb() when the query fails.
            string driveLetter = GetDiskSerialNumber(Path.GetPathRoot(Application.ExecutablePath));

            // Each entry carries a source number as its first constructor argument. It is 0 here,
            // 2 for keys from GetKeyList2, 1 for keys from GetKeyList1, and 3 for the lines parsed
            // in GetWebValidInfo.
            KeyFilledList.Add(
                new afc(0, driveLetter, false, DateTime.Now, DateTime.Now, false, false));

            // Fixes the list order: volume serial first, then Rockey keys, then the keys found by
            // GetKeyList1.
            GetKeyList2(KeyFilledList);
            GetKeyList1(KeyFilledList);

            return KeyFilledList;
        }

        /// <summary>
        /// Returns the shared list itself, not a copy, so changes callers make show up in the
        /// cache.
        /// </summary>
        public static List<afc> GetKeyToTagList()
        {
            GetLocalKeyListToBuffer();
            return KeyFilledList;
        }



        public static string FormatDate(DateTime dt)
        {
            // Year, month and day are formatted with invariant culture, using format strings and a
            // separator from ad.ajm. TagUSBKey and GetKeyList2 read the result back through
            // ConvertDate.
            return dt.Year.ToString(ad.ajm.ppk(), CultureInfo.InvariantCulture)
                + ad.ajm.fis()
                + dt.Month.ToString(ad.ajm.iya(), CultureInfo.InvariantCulture)
                + ad.ajm.fis()
                + dt.Day.ToString(ad.ajm.iya(), CultureInfo.InvariantCulture);
        }

        public static bool ConvertDate(string s, out DateTime dt)
        {
            // Accepts exactly three dash-separated integers taken as year, month and day; a null
            // string throws here, before the try.
            List<string> tList = new List<string>(s.Split('-'));
            // On any failure dt stays default(DateTime), the minimum date, which is the value
            // GetKeyList2 stores when a field does not parse.
            dt = new DateTime();

            if (tList.Count != 3)
            {
                return false;
            }
            try
            {
                // Out-of-range parts such as month 13 or day 32 make the constructor throw, which
                // is reported as false, just like a non-numeric part.
                dt = new DateTime(
                    int.Parse(tList[0], CultureInfo.InvariantCulture),
                    int.Parse(tList[1], CultureInfo.InvariantCulture),
                    int.Parse(tList[2], CultureInfo.InvariantCulture));
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }



        #region SEC函数
        // 设置key的时间tag
        public static void TagUSBKey(bool bLater = true)
        {
            // One timestamp is taken up front and used for every key, so all keys get the same
            // date.
            DateTime dt = DateTime.Now;

            byte[] buffer = new byte[1000];
            ushort wHandle = 0;
            uint lp1 = 0, lp2 = 0;
            // The same p1 and p2 values are passed on every native call in this class; p3 and p4
            // start at zero.
            ushort p1 = 34865, p2 = 46264, p3 = 0, p4 = 0;

            ushort retCode = 0;

            // Only call 1 decides whether any key is present; if it fails, the method ends without
            // writing anything.
            DllRockeyMain(0, ref wHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer);
            retCode = DllRockeyMain(1, ref wHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer);

            if (retCode != 0)
            {
                return;
            }

            DateTime dtTag;
            // Address 50 holds the last tag date. It is overwritten when blank or unparseable,
            // when bLater is false, or when now is later than the stored date, so with bLater true
            // the date only moves forward.
            if (ConvertDate(DllReadUSBKey(lp1, wHandle, 50, 20), out dtTag))
            {
                if (!bLater || dt > dtTag)
                {
                    DllSetUSBKey(lp1, wHandle, 50, FormatDate(dt));
                }
            }
            else
            {
                DllSetUSBKey(lp1, wHandle, 50, FormatDate(dt));
            }

            // The record at address 121 is parsed with this key's ID. When it parses, its
            // IssueDate follows the same forward-only rule, and the record is serialized back in
            // place.
            uint usbCode = DllGetUSBKeyID(lp1, wHandle);
            afb tInUseKey = afb.FromString(DllReadUSBKey(lp1, wHandle, 121, 150), usbCode);
            if (tInUseKey != null)
            {
                if (!bLater || dt > tInUseKey.IssueDate)
                {
                    tInUseKey.IssueDate = dt;
                    DllSetUSBKey(lp1, wHandle, 121, tInUseKey.ToSaveString());
                }
            }

            // Repeats both updates for each further key until call 2 returns non-zero.
            while (DllRockeyMain(2, ref wHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer) == 0)
            {
                if (ConvertDate(DllReadUSBKey(lp1, wHandle, 50, 20), out dtTag))
                {
                    if (!bLater || dt > dtTag)
                    {
                        DllSetUSBKey(lp1, wHandle, 50, FormatDate(dt));
                    }
                }
                else
                {
                    DllSetUSBKey(lp1, wHandle, 50, FormatDate(dt));
                }


                usbCode = DllGetUSBKeyID(lp1, wHandle);
                tInUseKey = afb.FromString(DllReadUSBKey(lp1, wHandle, 121, 150), usbCode);
                if (tInUseKey != null)
                {
                    // Skips the record write when it would move IssueDate backward; the date at
                    // address 50 was already handled above.
                    if (bLater && dt <= tInUseKey.IssueDate)
                    {
                        continue;
                    }
                    tInUseKey.IssueDate = dt;
                    DllSetUSBKey(lp1, wHandle, 121, tInUseKey.ToSaveString());
                }
            } // wend
        }



        // 设置Key的LPV
        public static void SetUSBKeyLPV(string strKeyID, int nLPV)
        {
            // Key IDs arrive as text; a non-numeric ID ends the call without touching the
            // hardware.
            int nKeyID;
            if (!int.TryParse(strKeyID, out nKeyID))
            {
                return;
            }

            // Stored at address 100 as decimal text; for example, 1 is written as "1" followed by
            // a NUL.
            string strLPV = nLPV.ToString();

            byte[] buffer = new byte[1000];
            ushort wHandle = 0;
            uint lp1 = 0, lp2 = 0;
            ushort p1 = 34865, p2 = 46264, p3 = 0, p4 = 0;
            ushort retCode = 0;

            DllRockeyMain(0, ref wHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer);
            retCode = DllRockeyMain(1, ref wHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer);

            if (retCode != 0)
            {
                return;
            }

            // The first key is checked on its own because call 1 already positioned on it, and
            // call 2 then walks the rest. Only the first key with a matching ID is written.
            if (DllGetUSBKeyID(lp1, wHandle) == nKeyID)
            {
                DllSetUSBKey(lp1, wHandle, 100, strLPV);
                return;
            }

            while (DllRockeyMain(2, ref wHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer) == 0)
            {
                if (DllGetUSBKeyID(lp1, wHandle) == nKeyID)
                {
                    DllSetUSBKey(lp1, wHandle, 100, strLPV);
                    return;
                }
            }
        }



        // 获取Key的LPV
        public static string GetUSBKeyLPV(string strKeyID)
        {
            // Returns the value of ad.ajm.dkb() for a non-numeric ID, when no key is present, or
            // when no key has that ID. Otherwise it returns the text at address 100 of the first
            // match.
            int nKeyID;
            if (!int.TryParse(strKeyID, out nKeyID))
            {
                return ad.ajm.dkb();
            }

            byte[] buffer = new byte[1000];
            ushort wHandle = 0;
            uint lp1 = 0, lp2 = 0;
            ushort p1 = 34865, p2 = 46264, p3 = 0, p4 = 0;
            ushort retCode = 0;

            DllRockeyMain(0, ref wHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer);
            retCode = DllRockeyMain(1, ref wHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer);

            if (retCode != 0)
            {
                return ad.ajm.dkb();
            }

            if (DllGetUSBKeyID(lp1, wHandle) == nKeyID)
            {
                return DllReadUSBKey(lp1, wHandle, 100, 20);
            }

            while (DllRockeyMain(2, ref wHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer) == 0)
            {
                if (DllGetUSBKeyID(lp1, wHandle) == nKeyID)
                {
                    return DllReadUSBKey(lp1, wHandle, 100, 20);
                }
            }

            return ad.ajm.dkb();
        }



        // 获取Key的PID
        public static string GetUSBKeyPID(string strKeyID)
        {
            int nKeyID;
            if (!int.TryParse(strKeyID, out nKeyID))
            {
                return ad.ajm.dkb();
            }

            byte[] buffer = new byte[1000];
            ushort wHandle = 0;
            uint lp1 = 0, lp2 = 0;
            ushort p1 = 34865, p2 = 46264, p3 = 0, p4 = 0;
            ushort retCode = 0;

            DllRockeyMain(0, ref wHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer);
            retCode = DllRockeyMain(1, ref wHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer);

            if (retCode != 0)
            {
                return ad.ajm.dkb();
            }

            // Address 0 is the field SetUSBKeyInfo writes, so this returns the stored expiry text
            // or the value written on delete.
            if (DllGetUSBKeyID(lp1, wHandle) == nKeyID)
            {
                return DllReadUSBKey(lp1, wHandle, 0, 20);
            }

            while (DllRockeyMain(2, ref wHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer) == 0)
            {
                if (DllGetUSBKeyID(lp1, wHandle) == nKeyID)
                {
                    return DllReadUSBKey(lp1, wHandle, 0, 20);
                }
            }

            return ad.ajm.dkb();
        }



        // 设置Key的信息area(Expire date)
        public static void SetUSBKeyInfo(string strKeyID, DateTime dtExpire, bool bDelete = false)
        {
            int nKeyID;
            if (!int.TryParse(strKeyID, out nKeyID))
            {
                return;
            }

            // With bDelete, the formatted date is replaced by the value of ad.ajm.dkb(), so
            // dtExpire has no effect.
            string strDate = FormatDate(dtExpire);

            if (bDelete)
            {
                strDate = ad.ajm.dkb();
            }

            byte[] buffer = new byte[1000];
            ushort wHandle = 0;
            uint lp1 = 0, lp2 = 0;
            ushort p1 = 34865, p2 = 46264, p3 = 0, p4 = 0;
            ushort retCode = 0;

            DllRockeyMain(0, ref wHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer);
            retCode = DllRockeyMain(1, ref wHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer);

            if (retCode != 0)
            {
                return;
            }

            // Writes address 0 of the first key whose ID matches. GetKeyList2 sets its encrypted
            // flag whenever a parseable date is found there.
            if (DllGetUSBKeyID(lp1, wHandle) == nKeyID)
            {
                DllSetUSBKey(lp1, wHandle, 0, strDate);
                return;
            }

            while (DllRockeyMain(2, ref wHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer) == 0)
            {
                if (DllGetUSBKeyID(lp1, wHandle) == nKeyID)
                {
                    DllSetUSBKey(lp1, wHandle, 0, strDate);
                    return;
                }
            }
        }



        /// <summary>
        /// Routes every Rockey call to the DLL that matches the process, where 8-byte pointers mean
        /// a 64-bit process. Passing buffer[0] by reference hands the native side the first byte of
        /// the array. Any managed exception, such as a missing DLL, becomes return code 1, which
        /// every caller treats as failure or the end of enumeration.
        /// </summary>
        private static ushort DllRockeyMain(ushort function, ref ushort wHandle, ref uint lp1, ref uint lp2,
                                                 ref ushort p1, ref ushort p2, ref ushort p3, ref ushort p4, ref byte[] buffer)
        {
            try
            {
                //判断系统位
                if (System.IntPtr.Size == 8)
                {
                    return Rockey_X64(function, ref wHandle, ref lp1, ref lp2, ref p1, ref p2, ref p3, ref p4, ref buffer[0]);
                }
                else
                {
                    return Rockey(function, ref wHandle, ref lp1, ref lp2, ref p1, ref p2, ref p3, ref p4, ref buffer[0]);
                }
            }
            catch
            {
                return 1;
            }
        }



        /// <summary>
        /// Collects the IDs of all Rockey keys as decimal text, skipping any key whose ID reads as
        /// 0.
        /// </summary>
        private static void GetKeyList2(List<string> tStringList)
        {
            byte[] buffer = new byte[1000];
            ushort pHandle = 0;
            uint lp1 = 0, lp2 = 0;
            ushort p1 = 34865, p2 = 46264, p3 = 0, p4 = 0;

            DllRockeyMain(0, ref pHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer);
            if (DllRockeyMain(1, ref pHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer) != 0)
            {
                return;
            }

            uint usbID;
            usbID = DllGetUSBKeyID(lp1, pHandle);
            if (usbID > 0)
            {
                tStringList.Add(usbID.ToString());
            }

            while (DllRockeyMain(2, ref pHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer) == 0)
            {
                usbID = DllGetUSBKeyID(lp1, pHandle);
                if (usbID > 0)
                {
                    tStringList.Add(usbID.ToString());
                }
            } // wend
        }



        /// <summary>
        /// Adds one afc entry per Rockey key with a non-zero ID. The do-while form covers the key
        /// found by call 1 before call 2 advances.
        /// </summary>
        private static void GetKeyList2(List<afc> tKeyList)
        {
            byte[] buffer = new byte[1000];
            ushort pHandle = 0;
            uint lp1 = 0, lp2 = 0;
            ushort p1 = 34865, p2 = 46264, p3 = 0, p4 = 0;

            DllRockeyMain(0, ref pHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer);
            if (DllRockeyMain(1, ref pHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer) != 0)
            {
                return;
            }

            do
            {
                uint usbID = DllGetUSBKeyID(lp1, pHandle);
                if (usbID > 0)
                {
                    bool bEncrypted = false;
                    DateTime dtStart;
                    // A parseable date at address 0 sets the encrypted flag; when it does not
                    // parse, dtStart stays the minimum date.
                    if (ConvertDate(DllReadUSBKey(lp1, pHandle, 0, 20), out dtStart))
                    {
                        bEncrypted = true;
                    }

                    DateTime dtTag;
                    // The result is ignored, so an unparseable tag date also becomes the minimum
                    // date.
                    ConvertDate(DllReadUSBKey(lp1, pHandle, 50, 20), out dtTag);

                    string strLPV = DllReadUSBKey(lp1, pHandle, 100, 20);
                    // The sixth argument is true only when the text at address 100 equals
                    // ad.ajm.dmx().
                    tKeyList.Add(new afc(2, usbID.ToString(), bEncrypted, dtStart, dtTag, strLPV == ad.ajm.dmx(), false));
                }
            }
            while (DllRockeyMain(2, ref pHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer) == 0); // wend
        }



        // 得到USB Key的ID编号和上次存储的时间
        public static List<afb> GetLocalKeyList()
        {
            // IDs from GetKeyList1 come first, each stamped with the current time; the Rockey keys
            // follow.
            List<afb> retList = new List<afb>();

            List<string> tStringList = new List<string>();

            GetKeyList1(tStringList);
            foreach (string ss in tStringList)
            {
                retList.Add(new afb(ss, DateTime.Now));
            }

            byte[] buffer = new byte[1000];
            ushort pHandle = 0;
            uint lp1 = 0, lp2 = 0;
            ushort p1 = 34865, p2 = 46264, p3 = 0, p4 = 0;

            DllRockeyMain(0, ref pHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer);
            if (DllRockeyMain(1, ref pHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer) != 0)
            {
                return retList;
            }

            uint usbID;
            usbID = DllGetUSBKeyID(lp1, pHandle);
            if (usbID > 0)
            {
                DateTime dt;
                // A parseable date at address 50 becomes the entry's IssueDate. The entry is the
                // record at 121 when that parses, or a bare ID entry otherwise; a key with no
                // readable date is stamped with now.
                if (
                    ConvertDate(DllReadUSBKey(lp1, pHandle, 50, 20), out dt)
                )
                {
                    afb tInUse;

                    tInUse = afb.FromString(DllReadUSBKey(lp1, pHandle, 121, 150), usbID);

                    if (tInUse != null)
                    {
                        tInUse.IssueDate = dt;
                        retList.Add(tInUse);
                    }
                    else
                    {
                        retList.Add(new afb(usbID.ToString(), dt));
                    }
                }
                else
                {
                    retList.Add(new afb(usbID.ToString(), DateTime.Now));
                }
            }

            // Applies the same per-key handling to each further key.
            while (DllRockeyMain(2, ref pHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer) == 0)
            {
                usbID = DllGetUSBKeyID(lp1, pHandle);
                if (usbID > 0)
                {
                    DateTime dt;
                    if (
                            ConvertDate(DllReadUSBKey(lp1, pHandle, 50, 20), out dt)
                    )
                    {
                        afb tInUse;

                        tInUse = afb.FromString(DllReadUSBKey(lp1, pHandle, 121, 150), usbID);

                        if (tInUse != null)
                        {
                            tInUse.IssueDate = dt;
                            retList.Add(tInUse);
                        }
                        else
                        {
                            retList.Add(new afb(usbID.ToString(), dt));
                        }
                    }
                    else
                    {
                        retList.Add(new afb(usbID.ToString(), DateTime.Now));
                    }
                }
            } // wend

            return retList;
        }


        public static bool TryToRenewUsbKey(afb tKey)
        {
            // Unlimited licenses are never written. False also covers the cases where no key is
            // present or no key's ID text equals the licensee.
            if (tKey.IsUnlimited)
            {
                return false;
            }

            byte[] buffer = new byte[1000];
            ushort wHandle = 0;
            uint lp1 = 0, lp2 = 0;
            ushort p1 = 34865, p2 = 46264, p3 = 0, p4 = 0;

            DllRockeyMain(0, ref wHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer);
            if (DllRockeyMain(1, ref wHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer) != 0)
            {
                return false;
            }

            uint usbID = DllGetUSBKeyID(lp1, wHandle);
            // On the first key, the date and record are written and then the record is read back;
            // false is returned if the text read back differs from what was written.
            if (usbID > 0 && usbID.ToString() == tKey.Licensee)
            {
                DllSetUSBKey(lp1, wHandle, 50, FormatDate(tKey.IssueDate));

                string strOld = tKey.ToSaveString();
                DllSetUSBKey(lp1, wHandle, 121, strOld);

                string strNew = DllReadUSBKey(lp1, wHandle, 121, 150);

                if (strOld != strNew)
                {
                    return false;
                }

                return true;
            } // if

            // 继续自动机执行下面的程序
            do
            {
                if (DllRockeyMain(2, ref wHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer) != 0)
                {
                    return false;
                }
                usbID = DllGetUSBKeyID(lp1, wHandle);
            }
            while (usbID <= 0 || usbID.ToString() != tKey.Licensee); // wend

            // This branch writes without the read-back comparison that the first-key branch makes.
            DllSetUSBKey(lp1, wHandle, 50, FormatDate(tKey.IssueDate));
            DllSetUSBKey(lp1, wHandle, 121, tKey.ToSaveString());

            return true;
        }



        public static string GetUSBKeyExtInfo(int nKeyID)
        {
            byte[] buffer = new byte[1000];
            ushort wHandle = 0;
            uint lp1 = 0, lp2 = 0;
            ushort p1 = 34865, p2 = 46264, p3 = 0, p4 = 0;

            DllRockeyMain(0, ref wHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer);
            if (DllRockeyMain(1, ref wHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer) != 0)
            {
                return ad.ajm.dkb();
            }

            // Only the first key found is compared, so a matching ID on a later key still returns
            // the value of ad.ajm.dkb(). The uint ID and int argument are compared as longs, so a
            // negative nKeyID never matches.
            if (DllGetUSBKeyID(lp1, wHandle) == nKeyID)
            {
                return DllReadUSBKey(lp1, wHandle, 71, 20);
            }

            return ad.ajm.dkb();
        }

        public static bool SetUSBKeyExtInfo(int nKeyID, string strValue)
        {
            byte[] buffer = new byte[1000];
            ushort wHandle = 0;
            uint lp1 = 0, lp2 = 0;
            ushort p1 = 34865, p2 = 46264, p3 = 0, p4 = 0;

            DllRockeyMain(0, ref wHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer);
            if (DllRockeyMain(1, ref wHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer) != 0)
            {
                return false;
            }

            // Writes address 71 only when the first key's ID matches; true means the write was
            // issued, not that it was verified.
            if (DllGetUSBKeyID(lp1, wHandle) == nKeyID)
            {
                DllSetUSBKey(lp1, wHandle, 71, strValue);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Resets the first key with a non-zero ID: address 121 gets the value of ad.ajm.ppl(), and
        /// address 50 gets today's date.
        /// </summary>
        public static void ResetUSBKeyTag()
        {
            byte[] buffer = new byte[1000];
            ushort wHandle = 0;
            uint lp1 = 0, lp2 = 0;
            ushort p1 = 34865, p2 = 46264, p3 = 0, p4 = 0;

            DllRockeyMain(0, ref wHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer);
            if (DllRockeyMain(1, ref wHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer) != 0)
            {
                return;
            }

            if (DllGetUSBKeyID(lp1, wHandle) > 0)
            {
                DllSetUSBKey(lp1, wHandle, 121, ad.ajm.ppl());
                DllSetUSBKey(lp1, wHandle, 50, FormatDate(DateTime.Now));
                return;
            }

            do
            {
                if (DllRockeyMain(2, ref wHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer) != 0)
                {
                    return;
                }
            }
            while (DllGetUSBKeyID(lp1, wHandle) <= 0); // wend

            DllSetUSBKey(lp1, wHandle, 121, ad.ajm.ppl());
            DllSetUSBKey(lp1, wHandle, 50, FormatDate(DateTime.Now));
        }

        /// <summary>
        /// Returns the first key's ID, or -1 when no key is found or its ID is 0. In an unchecked
        /// context, IDs above int.MaxValue wrap to negative numbers in the cast.
        /// </summary>
        public static int GetFirstUSBKeyID()
        {
            byte[] buffer = new byte[1000];
            ushort wHandle = 0;
            uint lp1 = 0, lp2 = 0;
            ushort p1 = 34865, p2 = 46264, p3 = 0, p4 = 0;

            DllRockeyMain(0, ref wHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer);
            if (DllRockeyMain(1, ref wHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer) != 0)
            {
                return -1;
            }

            uint usbID = DllGetUSBKeyID(lp1, wHandle);
            if (usbID > 0)
            {
                return (int)usbID;
            }

            return -1;
        }



        /// <summary>
        /// These five wrappers pick the 64-bit or 32-bit DLL by pointer size, as DllRockeyMain
        /// does. They catch nothing, so a missing DLL throws to the caller.
        /// </summary>
        private static ushort DllInitializeProtecKey(byte[] vendor_code)
        {
            if (System.IntPtr.Size == 8)
            {
                return RNBOsproInitialize64(vendor_code);
            }
            else
            {
                return RNBOsproInitialize32(vendor_code);
            }
        }

        private static ushort DllSetContactServerProKey(byte[] vendor_code, string strServerIP)
        {
            if (System.IntPtr.Size == 8)
            {
                return RNBOsproSetContactServer64(vendor_code, strServerIP);
            }
            else
            {
                return RNBOsproSetContactServer32(vendor_code, strServerIP);
            }
        }

        private static ushort DllFindFirstUnitProKey(byte[] vendor_code, ushort unit_ver)
        {
            if (System.IntPtr.Size == 8)
            {
                return RNBOsproFindFirstUnit64(vendor_code, unit_ver);
            }
            else
            {
                return RNBOsproFindFirstUnit32(vendor_code, unit_ver);
            }
        }

        private static ushort DllFindNextUnitProKey(byte[] vendor_code)
        {
            if (System.IntPtr.Size == 8)
            {
                return RNBOsproFindNextUnit64(vendor_code);
            }
            else
            {
                return RNBOsproFindNextUnit32(vendor_code);
            }
        }

        private static ushort DllReadProKey(byte[] vendor_code, ushort addr, ref ushort pwValue)
        {
            if (System.IntPtr.Size == 8)
            {
                return RNBOsproRead64(vendor_code, addr, ref pwValue);
            }
            else
            {
                return RNBOsproRead32(vendor_code, addr, ref pwValue);
            }
        }



        private static void GetKeyList1(List<string> tStringList)
        {
            byte[] vendor_code = new byte[4112];  // vendor_code field must be 4112 bytes long
            ushort retCode;

            retCode = DllInitializeProtecKey(vendor_code);
            // Initialization codes 0 and 75 both let enumeration proceed; any other code adds
            // nothing to the list.
            if (retCode == 0 || retCode == 75)
            {
                // The result of setting the contact server is not checked.
                DllSetContactServerProKey(vendor_code, ad.ajm.ppm());

                ushort productID = 48391;
                // Enumerates units for product number 48391 and reads the word at address 0 of
                // each as its ID. A failed read skips that unit, and enumeration continues until
                // FindNext returns non-zero.
                retCode = DllFindFirstUnitProKey(vendor_code, productID);
                if (retCode == 0)
                {
                    do
                    {
                        ushort retData = 0x0;
                        if ((DllReadProKey(vendor_code, 0, ref retData)) == 0)
                        {
                            tStringList.Add(retData.ToString());
                        }
                        retCode = DllFindNextUnitProKey(vendor_code);
                    }
                    while (retCode == 0);
                }
            } // if
        }


        /// <summary>
        /// Follows the same sequence as the string overload, but each ID becomes an afc entry with
        /// source number 1.
        /// </summary>
        private static void GetKeyList1(List<afc> tStringList)
        {
            byte[] vendor_code = new byte[4112];  // vendor_code field must be 4112 bytes long
            ushort retCode;

            retCode = DllInitializeProtecKey(vendor_code);
            if (retCode == 0 || retCode == 75)
            {
                DllSetContactServerProKey(vendor_code, ad.ajm.ppm());

                ushort productID = 48391;
                retCode = DllFindFirstUnitProKey(vendor_code, productID);
                if (retCode == 0)
                {
                    do
                    {
                        ushort retData = 0x0;
                        if ((DllReadProKey(vendor_code, 0, ref retData)) == 0)
                        {
                            tStringList.Add(new afc(1, retData.ToString(), false, DateTime.Now, DateTime.Now, false, false));
                        }
                        retCode = DllFindNextUnitProKey(vendor_code);
                    }
                    while (retCode == 0);
                }
            } // if
        }

        /// <summary>
        /// lp1 is a by-value copy. It enters holding the value the enumeration call left and leaves
        /// holding whatever calls 3, 10 and 4 wrote, which is returned as the ID. The caller's own
        /// lp1 is unchanged, so its later reads and writes still receive the enumeration value.
        /// </summary>
        private static uint DllGetUSBKeyID(uint lp1, ushort pHandle)
        {
            byte[] buffer = new byte[1000];
            uint lp2 = 0;
            ushort p1 = 34865, p2 = 46264, p3 = 0, p4 = 0;

            DllRockeyMain(3, ref pHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer);
            DllRockeyMain(10, ref pHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer);
            DllRockeyMain(4, ref pHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer);
            return lp1;
        }


        /// <summary>
        /// Reads the text stored at address. byteCnt is overwritten with 200, so every read takes
        /// 200 bytes whatever count was requested, and the text ends at the first NUL, which
        /// DllSetUSBKey writes after each field. If call 3 fails, call 4 still runs and the value
        /// of ad.ajm.dkb() is returned.
        /// </summary>
        private static string DllReadUSBKey(uint lp1, ushort pHandle, ushort address, ushort byteCnt)
        {
            byte[] buffer = new byte[1024];
            uint lp2 = 0;
            ushort p1 = 34865, p2 = 46264;
            ushort p3 = 0, p4 = 0;
            string retData = ad.ajm.dkb();

            if (DllRockeyMain(3, ref pHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer) == 0)
            {
                byteCnt = (ushort)(200);
                if (DllRockeyMain(5, ref pHandle, ref lp1, ref lp2, ref address, ref byteCnt,
                                    ref p3, ref p4, ref buffer) == 0)
                {
                    retData = Encoding.ASCII.GetString(buffer);
                    // A NUL at index 0 means an empty field and returns at once; otherwise the
                    // text is cut at the first NUL.
                    int tt = retData.IndexOf('\0');
                    if (tt > 0)
                    {
                        retData = retData.Substring(0, tt);
                    }
                    else if (tt == 0)
                    {
                        return ad.ajm.dkb();
                    }
                }
            }
            DllRockeyMain(4, ref pHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer);
            return retData;
        }

        /// <summary>
        /// Writes strContent plus a trailing NUL at address. Convert.ToByte throws
        /// OverflowException for any character above 255. The return codes of calls 3, 6 and 4 are
        /// not checked, so callers cannot tell whether the write took place.
        /// </summary>
        private static void DllSetUSBKey(uint lp1, ushort pHandle, ushort address, string strContent)
        {
            byte[] buffer = new byte[strContent.Length + 1];
            ushort bytCnt;
            uint lp2 = 0;
            ushort p1 = 0, p2 = 0;
            ushort p3, p4 = 0;

            for (int i = 0; i < strContent.Length; i++)
            {
                buffer[i] = System.Convert.ToByte(strContent[i]);
            }
            buffer[strContent.Length] = 0;

            // The count includes the NUL; for example, a 10-character date writes 11 bytes.
            bytCnt = (ushort)(strContent.Length + 1);

            lp2 = 0;
            p1 = 34865;
            p2 = 46264;
            p3 = 0;
            p4 = 0;
            DllRockeyMain(3, ref pHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer);
            // For the write call, address and byte count travel in the p1 and p2 positions, as
            // they do in the read call in DllReadUSBKey.
            DllRockeyMain(6, ref pHandle, ref lp1, ref lp2, ref address, ref bytCnt,
                                ref p3, ref p4, ref buffer);
            DllRockeyMain(4, ref pHandle, ref lp1, ref lp2, ref p1, ref p2,
                                    ref p3, ref p4, ref buffer);
        }

        #endregion  // SEC函数




        #region 公共函数

        public static string GetDiskSerialNumber(string strRootDisk)
        {
            // Buffers for various strings we get back from the API.
            // The api only populates these buffers if you set the relevant
            // object to something not null.
            StringBuilder lpVolumeNameBuffer = new StringBuilder(256);
            StringBuilder lpFileSystemNameBuffer = new StringBuilder(256);

            // The interesting things we get back from the API :-)
            uint lpVolumeSerialNumber;
            uint lpMaximumComponentLength;
            uint lpFileSystemFlags;

            // (Supposedly) Lets us know if one of the API calls failed.
            bool functionReturnValue = GetVolumeInformation(strRootDisk,
                lpVolumeNameBuffer, lpVolumeNameBuffer.Capacity,
                out lpVolumeSerialNumber, out lpMaximumComponentLength,
                out lpFileSystemFlags, lpFileSystemNameBuffer,
                lpFileSystemNameBuffer.Capacity);

            // Failure returns the value of ad.ajm.dkb(); success returns the serial as unsigned
            // decimal text.
            if (!functionReturnValue)
            {
                return ad.ajm.dkb();
            }
            else
            {
                return lpVolumeSerialNumber.ToString();
            }
        }

        /// <summary>
        /// Takes the first IPv4 address of the host name and caches it in LocalIP. If no address is
        /// IPv4, the initial value stays, and DNS is queried again on the next call.
        /// </summary>
        public static string GetLocalIP()
        {
            if (LocalIP == ad.ajm.dkb())
            {
                IPHostEntry localHost = Dns.GetHostEntry(Dns.GetHostName());
                foreach (IPAddress lAdrs in localHost.AddressList)
                {
                    if (lAdrs.AddressFamily == AddressFamily.InterNetwork)
                    {
                        LocalIP = lAdrs.ToString();
                        break;
                    }
                }
            }
            return LocalIP;
        }

        /// <summary>
        /// XORs the UTF-8 bytes with the characters of ad.ajm.ppn() plus keyStr, repeating the key
        /// as needed, and appends a check byte before Base64 encoding. The check byte is the sum of
        /// the plain bytes modulo 256; for "AB" it is (65+66)%256 = 131. Key characters are 16
        /// bits, but the byte cast keeps only the low 8 bits of each XOR.
        /// </summary>
        public static string 加_解密(string str, string keyStr = "")
        {
            string key = ad.ajm.ppn();
            key += keyStr;

            byte[] bys = Encoding.UTF8.GetBytes(str);
            byte[] result = new byte[bys.Length + 1];
            byte verifyNumber = 0;
            for (int i = 0; i < bys.Length; i++)
            {
                verifyNumber = (byte)((verifyNumber + bys[i]) % 256);
                result[i] = (byte)(bys[i] ^ key[i % key.Length]);
            }
            result[bys.Length] = verifyNumber;

            return Convert.ToBase64String(result);
        }

        /// <summary>
        /// Inverse of 加_解密 when given the same keyStr. It decodes the Base64, XORs all but the last
        /// byte with the same key stream, and compares the sum of the results modulo 256 with that
        /// last byte. A mismatch, bad Base64 or an empty decoded array returns the value of
        /// ad.ajm.dkb().
        /// </summary>
        public static string S加_解密(string str, string keyStr = "")
        {
            try
            {
                string key = ad.ajm.ppn();
                key += keyStr;
                byte[] bys = Convert.FromBase64String(str);
                byte[] result = new byte[bys.Length - 1];
                byte verifyByte = bys[bys.Length - 1];

                for (int i = 0; i < bys.Length - 1; i++)
                {
                    result[i] = (byte)(bys[i] ^ key[i % key.Length]);
                }

                byte verifyNumber = 0;
                for (int j = 0; j < result.Length; j++)
                {
                    verifyNumber = (byte)((verifyNumber + result[j]) % 256);
                }

                if (verifyByte != verifyNumber)
                {
                    return ad.ajm.dkb();
                }

                return Encoding.UTF8.GetString(result);
            }
            catch
            {
                return ad.ajm.dkb();
            }
        }

        /// <summary>
        /// Replaces each character with its code in decimal, with no separator and variable width;
        /// for example, "A" becomes "65" and "z" becomes "122".
        /// </summary>
        public static void MyEncode1(ref string s)
        {
            int nLen = s.Length;
            string strResult = ad.ajm.dkb();

            for (int i = 0; i < nLen; i++)
            {
                strResult = strResult + ((long)s[i]).ToString();
            }

            s = strResult;
        }

        public static void MyDecode1(ref string s)
        {
            int nLen = s.Length;

            string sReturn = s;
            string strResult = ad.ajm.dkb();
            for (int i = 0; i < nLen; i += 2)
            {
                strResult = strResult + ((Byte)((sReturn[i] - 0x30) * 10 + sReturn[i + 1] - 0x30)).ToString();
            }

            s = strResult;
        }

        /// <summary>
        /// Reads the string as two-digit decimal character codes, so "6566" gives "AB". It undoes
        /// MyEncode1 only when every original code has two digits (10 to 99). An odd length or a
        /// non-numeric pair returns early and leaves s holding the original encoded text.
        /// </summary>
        public static void MyDecode2(ref string s)
        {
            int nLen = s.Length;
            string strResult = ad.ajm.dkb();

            for (int i = 0; i < nLen; i += 2)
            {
                if (i + 1 >= nLen)
                {
                    return;
                }
                int nTmp;
                if (!int.TryParse(s[i].ToString() + s[i + 1].ToString(), out nTmp))
                {
                    return;
                }
                strResult = strResult + Convert.ToChar(nTmp);
            }

            s = strResult;
        }



        /// <summary>
        /// Permutes the characters with 1000 swaps whose positions come from SimpleRandom seeded
        /// with 42, so the permutation depends only on the length. Positions are drawn from 0 to
        /// nLen-2, so the last character never moves; with two characters, every swap exchanges
        /// index 0 with itself.
        /// </summary>
        public static void Scramble(ref string strIn)
        {
            SimpleRandom randInt = new SimpleRandom(42);
            int nLen = strIn.Length;

            if (nLen <= 1)
            {
                return;
            }

            char[] cCache = strIn.ToCharArray();

            for (int i = 0; i < I_SCRAMBLE_TIME; i++)
            {
                int nP1 = (int)randInt.Next(nLen - 1);
                int nP2 = (int)randInt.Next(nLen - 1);

                char cTmp = cCache[nP1];
                cCache[nP1] = cCache[nP2];
                cCache[nP2] = cTmp;
            }

            strIn = new string(cCache);
        }



        /// <summary>
        /// Regenerates the same 1000 position pairs Scramble used, storing them from the end of the
        /// arrays backward, then applies them from the start. The last swap of Scramble is
        /// therefore undone first, and since each swap is its own inverse, this exactly reverses
        /// Scramble for a string of the same length.
        /// </summary>
        public static void Descramble(ref string strIn)
        {
            SimpleRandom randInt = new SimpleRandom(42);
            int nLen = strIn.Length;

            if (nLen <= 1)
            {
                return;
            }

            int[] nCache1 = new int[I_SCRAMBLE_TIME];
            int[] nCache2 = new int[I_SCRAMBLE_TIME];

            for (int i = I_SCRAMBLE_TIME - 1; i >= 0; i--)
            {
                nCache1[i] = (int)randInt.Next(nLen - 1);
                nCache2[i] = (int)randInt.Next(nLen - 1);
            }

            char[] cCache = strIn.ToCharArray();

            for (int i = 0; i < I_SCRAMBLE_TIME; i++)
            {
                char cTmp = cCache[nCache1[i]];
                cCache[nCache1[i]] = cCache[nCache2[i]];
                cCache[nCache2[i]] = cTmp;
            }
            strIn = new string(cCache);
        }

        /// <summary>
        /// Reads the seventh character of a tag as an offset from 'A', so 'C' gives 2; in a
        /// GenerateKeyTag result this is the third payload character. Tags shorter than 9
        /// characters give 0.
        /// </summary>
        public static int GetUsbDog(string strKeyTag)
        {
            if (strKeyTag.Length < 9)
            {
                return 0;
            }
            return (strKeyTag[6] - 'A');
        }

        /// <summary>
        /// Strips the four leading check characters and the two trailing checksum characters,
        /// returning the payload GenerateKeyTag embedded; a 10-character tag yields characters 4 to
        /// 7.
        /// </summary>
        public static string GetUsbKeyInfo(string strKeyTag)
        {
            if (strKeyTag.Length < 7)
            {
                return ad.ajm.dkb();
            }
            return strKeyTag.Substring(4, strKeyTag.Length - 6);
        }



        /// <summary>
        /// Builds a tag of four check characters, then the upper-cased value cut to 480 characters,
        /// then two checksum characters. The check characters depend on both strUsbID and the
        /// value, so the same value embedded for a different ID gives a different tag.
        /// </summary>
        public static string GenerateKeyTag(string strUsbID, string strValue)
        {
            string returnTag = ad.ajm.dkb();
            int nLen = strValue.Length;
            if (nLen > 20 * 24)
            {
                nLen = 20 * 24;
            }


            // 将所有字母变为大写
            strUsbID = strUsbID.ToUpper();
            strValue = strValue.ToUpper();

            uint sum = 0;

            SimpleRandom randm = new SimpleRandom(42);

            // Each character code is multiplied by the next generator value and weighted by its
            // 1-based position, all modulo 65535, first over the ID and then over the value; the
            // total reseeds the generator.
            long sumI = 0;
            for (int i = 0; i < strUsbID.Length; i++)
            {
                int aaa = (int)(((long)strUsbID[i] * randm.Next()) % I_VERIFY_BASE_NUM);
                sumI = (sumI + aaa * (i + 1)) % I_VERIFY_BASE_NUM;
            }

            for (int i = 0; i < nLen; i++)
            {
                int aaa = (int)(((long)strValue[i] * randm.Next()) % I_VERIFY_BASE_NUM);
                sumI = (sumI + aaa * (i + 1)) % I_VERIFY_BASE_NUM;
            }


            randm.SetSeed(sumI);

            // Each check character is M_DIC_NET_ARRAY[(v1 * code) % 36], where v1 runs from 0 to
            // 35 and code is a value character picked at a generated position. For example, v1 = 3
            // and 'A' (65) give 195 % 36 = 15, which is 'F'.
            for (int i = 0; i < 4; i++)
            {
                int v1 = (int)randm.Next(I_VERIFY_SEED_NUM);
                int iNumber = strValue[(int)randm.Next(nLen)];

                int xNumber = v1 * iNumber;

                returnTag = returnTag + M_DIC_NET_ARRAY[xNumber % I_VERIFY_SEED_NUM];

                // The checksum runs over every character written so far, weighted by 1-based
                // position and kept modulo 256.
                sum = (uint)((sum + returnTag[i] * (i + 1)) % 256);
            }

            for (int i = 0; i < nLen; i++)
            {
                returnTag = returnTag + strValue[i];

                // returnTag[i + 4] is the value character just appended, so each payload character
                // is weighted by its own position starting at 1.
                sum = (uint)((sum + returnTag[i + 4] * (i + 1)) % 256);
            }

            // sum is always below 256, so sum / 16 and sum % 16 each index 0 to 15; a sum of 200
            // gives 'C' then '8'.
            returnTag = returnTag + M_DIC_NET_ARRAY[sum / 16];
            returnTag = returnTag + M_DIC_NET_ARRAY[sum % 16];

            return returnTag;
        }

        /// <summary>
        /// Tries to reproduce licenseTag from each locally found key. The payload is taken from the
        /// tag itself, so only the check and checksum characters have to match. Those depend on the
        /// key's user name, licenseMac and the qd and hd counters joined into the ID string. On a
        /// match, the key and its user name are returned.
        /// </summary>
        public static bool TestLocalLicense(string licenseTag, string licenseMac, int nSearchQDays, int nSearchHDays, ref string embededLicense, out afc fKeyTag)
        {
            fKeyTag = null;
            if (licenseTag.Length < 7)
            {
                return false;
            }

            string strInfo = GetUsbKeyInfo(licenseTag);

            // qd and hd advance together over 40 steps: hd rises to 4, then wraps to 1 as qd
            // rises. Starting from qd 3 and hd 3, the tries are (3,3), (3,4), (4,1), (4,2) and so
            // on.
            int qd = nSearchQDays;
            int hd = nSearchHDays;

            DateTime timeNow = DateTime.Now;

            // 多步搜索

            for (int i = 0; i < I_SEARCH_STEPS; i++)
            {
                // The key list is scanned once and cached, so all 40 steps test the same keys.
                foreach (afc keyTag in GetKeyToTagList())
                {
                    // A key is tried when GetPasswordNeverExpires is false, or when
                    // GetPasswordExpirationDate is not before now and GetAccountExpirationDate is
                    // not after now.
                    if (
                        !keyTag.GetPasswordNeverExpires() ||
                        (!(keyTag.GetPasswordExpirationDate() < timeNow) &&
                        !(keyTag.GetAccountExpirationDate() > timeNow)))
                    {
                        string strTestID = GenerateKeyTag(
                            keyTag.GetUserName() + licenseMac + ad.ajm.efy() + qd.ToString() + ad.ajm.dtz() + hd.ToString(),
                            strInfo);

                        // The comparison ignores case, although GenerateKeyTag already upper-cases
                        // everything it emits.
                        if (strTestID.ToUpper() == licenseTag.ToUpper())
                        {
                            fKeyTag = keyTag;
                            embededLicense = keyTag.GetUserName();
                            return true;
                        }
                    }
                }

                hd++;
                if (hd > I_MAX_HD)
                {
                    qd++;
                    hd = 1;
                }
            }
            return false;
        }

        /// <summary>
        /// Loads a name-to-entry map from a file. With bProtected, the descrambled text must begin
        /// with a date, an ID, a content flag and a dog flag, which are applied to the matching
        /// Rockey key before the map is read. Without it, the raw file lines are used and the
        /// descrambled text is not consulted.
        /// </summary>
        public static bool GetKeyListFromFile(string mFile, ref Dictionary<string, afh> mKeyToDog, bool bProtected = false)
        {
            if (!File.Exists(mFile))
            {
                return false;
            }

            string mGetText = File.ReadAllText(mFile);

            string[] strLines = File.ReadAllLines(mFile);

            if (strLines.Length < 1)
            {

                MessageBox.Show(ad.ajm.ppo() + mFile);

                return false;
            }

            // Descrambles the whole file text as one string, line breaks included; it is split
            // into lines only afterward.
            Descramble(ref mGetText);

            string[] strValueLines = mGetText.Split(new char[] { '\n' });

            if (bProtected)
            {
                strLines = strValueLines;
                if (strLines.Length < 4)
                {

                    MessageBox.Show(ad.ajm.ppp() + mGetText +
                                                ad.ajm.dqb() + Path.GetFileName(mFile));
                    return false;
                }

                // strJudgeLine only feeds the error messages below.
                string strJudgeLine = strLines[0] + ad.ajm.dty() + strLines[1] + ad.ajm.dty() + strLines[2] + ad.ajm.dty() + strLines[3];

                DateTime dtBuildTime;
                if (!ConvertDate(strLines[0], out dtBuildTime))
                {
                    MessageBox.Show(ad.ajm.ppq() + strJudgeLine + ad.ajm.ppr() + Path.GetFileName(mFile));
                    return false;
                }

                string strID = strLines[1].Trim();
                string strContent = strLines[2].Trim();
                string strDog = strLines[3].Trim();
                // Content flag ad.ajm.ppt() writes the build date as the key's expiry, and
                // ad.ajm.ppu() clears it. Any other value shows diagnostics, lists the flag's
                // character codes and saves the descrambled text under CoreAPI.PathData before
                // returning false.
                if (strContent == ad.ajm.ppt())
                {
                    SetUSBKeyInfo(strID, dtBuildTime, false);
                }
                else if (strContent == ad.ajm.ppu())
                {
                    SetUSBKeyInfo(strID, DateTime.Now, true);
                }
                else
                {
                    MessageBox.Show(ad.ajm.ppv() + strContent + ad.ajm.ppr() + strContent.Length);
                    MessageBox.Show(ad.ajm.ppw() + strJudgeLine + ad.ajm.ppr() + Path.GetFileName(mFile));
                    string endstring = ad.ajm.dkb();
                    for (int i = 0; i < strContent.Length; i++)
                    {
                        endstring += ((int)strContent[i]) + ad.ajm.ejy();
                    }
                    MessageBox.Show(ad.ajm.ppx() + endstring);
                    File.WriteAllText(CoreAPI.PathData + ad.ajm.ppy(), mGetText);
                    return false;
                }


                // The dog flag sets the key's LPV to 1 or 0. The expiry write above has already
                // happened, so a bad dog flag still leaves the expiry changed.
                if (strDog == ad.ajm.ppz())
                {
                    SetUSBKeyLPV(strID, 1);
                }
                else if (strDog == ad.ajm.pqa())
                {
                    SetUSBKeyLPV(strID, 0);
                }
                else
                {
                    MessageBox.Show(ad.ajm.pqb() + strJudgeLine + ad.ajm.ppr() + Path.GetFileName(mFile));
                    return false;
                }
            }

            // Map lines are read only after a line that, trimmed and lower-cased, equals
            // ad.ajm.pqc(), and each has the form name_min.max=value. For abc_3.5=XYZ the entry is
            // "abc" with min 3, max 5 and value XYZ. A name without a suffix keeps min 10 and max
            // 0, and a later line with the same name replaces the earlier one.
            bool bFoundFloatKey = false;
            foreach (string s in strLines)
            {
                if (s.Trim().ToLower() == ad.ajm.pqc())
                {
                    bFoundFloatKey = true;
                }
                else if (bFoundFloatKey)
                {
                    string[] ssa = s.Trim().Split('=');
                    // Lines without exactly one '=' are skipped.
                    if (ssa.Length == 2)
                    {
                        List<string> tfInfo = new List<string>(ssa[0].Trim().Split('_'));
                        string fName = tfInfo[0];
                        int fMinNeedVersion = 10;
                        int fMaxNeedVersion = 0;
                        if (tfInfo.Count > 1)
                        {
                            if (!int.TryParse(tfInfo[1].Split('.')[0], out fMinNeedVersion))
                            {
                                fMinNeedVersion = 10;
                            }
                            if (!int.TryParse(tfInfo[1].Split('.')[1], out fMaxNeedVersion))
                            {
                                fMaxNeedVersion = 0;
                            }
                        }

                        afh retKey = new afh(ssa[1].Trim(), fMinNeedVersion, fMaxNeedVersion);
                        mKeyToDog[fName] = retKey;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Undoes MyEncode1 and then Scramble, the reverse of the order they are applied in, and
        /// splits the result into a three-digit number and the rest. For example, "007ABC" gives 7
        /// and ABC. Fewer than four characters or a non-numeric prefix returns false, and a failed
        /// parse leaves nNumber at 0.
        /// </summary>
        public static bool DecodeNumberedValue(string strData, ref string strValue, ref int nNumber)
        {
            MyDecode2(ref strData);
            Descramble(ref strData);

            if (strData.Length < 4)
            {
                return false;
            }

            if (!int.TryParse(strData.Substring(0, 3), out nNumber))
            {
                return false;
            }

            strValue = strData.Substring(3, strData.Length - 3);
            return true;
        }

        /// <summary>
        /// Writes the value of ad.ajm.dkb() first so the file exists and its creation time can be
        /// read. The ticks of that time form the first line, followed by one key-and-value line per
        /// feature. The whole text is then scrambled and digit-encoded and overwrites the file.
        /// </summary>
        public static void SynchronizeDataToDisk(Dictionary<string, string> dFeatureLPV, string strDataPath)
        {
            string strContent = ad.ajm.dkb();
            File.WriteAllText(strDataPath, strContent);

            DateTime dt = File.GetCreationTime(strDataPath);
            strContent = strContent + dt.Ticks.ToString() + ad.ajm.gcn();


            foreach (KeyValuePair<string, string> kvp in dFeatureLPV)
            {
                strContent = strContent + kvp.Key + ad.ajm.dne() + kvp.Value + ad.ajm.gcn();
            }

            Scramble(ref strContent);
            // Encoding is applied after scrambling, so readers must run MyDecode2 before
            // Descramble, as ReadDataFromFile does.
            MyEncode1(ref strContent);
            File.WriteAllText(strDataPath, strContent);
        }

        /// <summary>
        /// Reverses the SynchronizeDataToDisk encoding, then reads each line after the first by
        /// splitting it at spaces into a name_min.max part and a value. A read failure is shown to
        /// the user and leaves the dictionary unchanged.
        /// </summary>
        public static void ReadDataFromFile(string strDataPath, ref Dictionary<string, afh> dFeatureLPV)
        {
            string strContent = ad.ajm.dkb();
            try
            {
                strContent = File.ReadAllText(strDataPath);
            }
            catch (Exception e)
            {
                MessageBox.Show(ad.ajm.pqd() + e.Message);
                return;
            }

            MyDecode2(ref strContent);
            Descramble(ref strContent);
            List<string> strLines = new List<string>(strContent.Split('\n'));

            if (strLines.Count < 1)
            {
                MessageBox.Show(ad.ajm.pqe());
                return;
            }

            Int64 lastLine = 0;
            // The first line is parsed as a tick count, falling back to 0 when it is not numeric.
            if (!Int64.TryParse(strLines[0], out lastLine))
            {
                lastLine = 0;
            }

            for (int i = 1; i < strLines.Count; i++)
            {
                List<string> ssa = new List<string>(strLines[i].Split(' '));
                // Lines without a space are skipped; when a line has more than one space, only its
                // first two parts are used.
                if (ssa.Count <= 1)
                {
                    continue;
                }

                List<string> tfInfo = new List<string>(ssa[0].Trim().Split('_'));
                string fName = tfInfo[0];
                int fMinNeedVersion = 10;
                int fMaxNeedVersion = 0;
                if (tfInfo.Count > 1)
                {
                    if (!int.TryParse(tfInfo[1].Split('.')[0], out fMinNeedVersion))
                    {
                        fMinNeedVersion = 10;
                    }
                    if (!int.TryParse(tfInfo[1].Split('.')[1], out fMaxNeedVersion))
                    {
                        fMaxNeedVersion = 0;
                    }
                }

                // Entries are keyed by the part before the first underscore, so a later line with
                // the same name replaces the earlier one.
                afh retKey = new afh(ssa[1].Trim(), fMinNeedVersion, fMaxNeedVersion);
                dFeatureLPV[fName] = retKey;
            }
        }

        /// <summary>
        /// Returns the identity lines of a web file only when its first line's timestamp is no more
        /// than five minutes later than a fresh local reference time. If the file is missing or the
        /// timestamp is too late, the list is empty.
        /// </summary>
        public static List<string> GetWebIdentify(string sWebLastTimePath)
        {
            // Writing the side file and reading its last write time gives the current file-system
            // time. The side path is the directory name joined directly with ad.ajm.pqf().
            File.WriteAllText(Path.GetDirectoryName(sWebLastTimePath) + ad.ajm.pqf(), ad.ajm.dkb());


            DateTime dInside = File.GetLastWriteTime(Path.GetDirectoryName(sWebLastTimePath) + ad.ajm.pqf());


            List<string> retStringList = new List<string>();

            if (!File.Exists(sWebLastTimePath))
            {
                return retStringList;
            }

            string strContent = File.ReadAllText(sWebLastTimePath);
            MyDecode2(ref strContent);
            Descramble(ref strContent);
            List<string> strLines = new List<string>(strContent.Split('\n'));
            if (strLines.Count < 1)
            {
                return retStringList;
            }

            // A stamp 3 minutes past the reference passes and one 6 minutes past is rejected;
            // older stamps give a negative difference and pass. A first line that is not a date
            // throws out of this method.
            if ((DateTime.Parse(strLines[0], CultureInfo.InvariantCulture) - dInside).TotalMinutes > 5)
            {
                return retStringList;
            }

            for (int i = 1; i < strLines.Count; i++)
            {
                retStringList.Add(strLines[i].Trim());
            }

            return retStringList;
        }


        public static List<afc> GetWebValidInfo(string sWebLastTimePath)
        {
            // 清空内时
            File.WriteAllText(Path.GetDirectoryName(sWebLastTimePath) + ad.ajm.pqf(), ad.ajm.dkb());

            List<afc> retStringList = new List<afc>();

            if (!File.Exists(sWebLastTimePath))
            {
                return retStringList;
            }

            string strContent = File.ReadAllText(sWebLastTimePath);
            MyDecode2(ref strContent);
            Descramble(ref strContent);
            List<string> strLines = new List<string>(strContent.Split('\n'));
            if (strLines.Count < 3)
            {
                MessageBox.Show(ad.ajm.pqg());
                return retStringList;
            }

            if (strLines[0].Trim() != ad.ajm.pqh())
            {
                MessageBox.Show(ad.ajm.pqg());
                return retStringList;
            }

            // The line is only checked by parsing; the parsed date itself is not used.
            DateTime.Parse(strLines[1], CultureInfo.InvariantCulture);
            string strIdentity = strLines[2];


            // The identity entry comes first with source number 0, and every entry built here gets
            // true as its last argument.
            retStringList.Add(new afc(0, strIdentity, false, DateTime.Now, DateTime.Now, false, true));

            for (int i = 3; i < strLines.Count; i++)
            {
                List<string> ssa = new List<string>(strLines[i].Split('@'));
                if (ssa.Count != 4)
                {
                    continue;
                }

                // The fields are the embed name, a float flag (equal to ad.ajm.ppt()), a
                // dash-separated date and an ended flag (equal to ad.ajm.ppz()). Lines with a
                // different field count are ignored, but a single bad date discards every entry.
                string tEmbed = ssa[0];
                bool bFloat = (ssa[1] == ad.ajm.ppt());
                DateTime dt;
                if (!ConvertDate(ssa[2], out dt))
                {
                    MessageBox.Show(ad.ajm.pqi());
                    retStringList.Clear();
                    return retStringList;
                }
                bool bEnded = (ssa[3] == ad.ajm.ppz());


                retStringList.Add(new afc(3, tEmbed, bFloat, dt, DateTime.Now, bEnded, true));
            }

            return retStringList;
        }


        #endregion // 公共函数
    }
}
