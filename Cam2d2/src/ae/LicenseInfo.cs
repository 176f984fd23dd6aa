/*
 * Holds one licensee's per-section levels, validity date and issue date. It builds them either
 * from an XML license file or from an encoded nine-field save string, and ToSaveString writes them
 * back out. The static constructor fills two parallel name lists; a section's position there is
 * also its position in each instance's Levels. DaysLeft, IsExpired and Update compare the stored
 * dates with the local clock. Every load failure is caught and reported as a null result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace ae
{

    public class LicenseInfo
    {
        /// <summary>
        /// section names
        /// </summary>
        public static List<string> SectionNames = new List<string>();

        /// <summary>
        /// names shows in license
        /// </summary>
        public static List<string> DisplayNames = new List<string>();

        /// <summary>
        /// Each pair is added in lockstep, so an index into SectionNames is also valid for
        /// DisplayNames and for Levels built by LoadFromFile; adding a section means adding both
        /// entries at the same position.
        /// </summary>
        static LicenseInfo()
        {
            SectionNames.Add(ad.ajm.krz());
            DisplayNames.Add(ad.ajm.jxw());

            SectionNames.Add(ad.ajm.jye());
            DisplayNames.Add(ad.ajm.poh());

            SectionNames.Add(ad.ajm.jya());
            DisplayNames.Add(ad.ajm.poi());

            SectionNames.Add(ad.ajm.jyd());
            DisplayNames.Add(ad.ajm.poj());

            SectionNames.Add(ad.ajm.ksa());
            DisplayNames.Add(ad.ajm.pok());

            // This section uses the same value for its section name and its display name.
            SectionNames.Add(ad.ajm.hwk());
            DisplayNames.Add(ad.ajm.hwk());

            SectionNames.Add(ad.ajm.fnv());
            DisplayNames.Add(ad.ajm.pom());

            SectionNames.Add(ad.ajm.dvd());
            DisplayNames.Add(ad.ajm.pon());

            SectionNames.Add(ad.ajm.ksb());
            DisplayNames.Add(ad.ajm.poo());

            SectionNames.Add(ad.ajm.jmx());
            DisplayNames.Add(ad.ajm.poq());

            SectionNames.Add(ad.ajm.dvx());
            DisplayNames.Add(ad.ajm.gtx());

            SectionNames.Add(ad.ajm.ksd());
            DisplayNames.Add(ad.ajm.por());

            SectionNames.Add(ad.ajm.ksc());
            DisplayNames.Add(ad.ajm.pot());

            SectionNames.Add(ad.ajm.jyb());
            DisplayNames.Add(ad.ajm.pou());

            SectionNames.Add(ad.ajm.jlf());
            DisplayNames.Add(ad.ajm.pov());
        }

        public string Licensee; //licensee

        /// <summary>
        /// LoadFromFile stores one value per SectionNames entry, while FromString keeps however
        /// many values the string holds, so the count need not match SectionNames.
        /// </summary>
        public List<int> Levels = new List<int>();

        public System.DateTime ValidTo; //valid to

        public System.DateTime IssueDate; //issue date

        public bool IsUnlimited;

        public LicenseInfo(string name, System.DateTime validTo, System.DateTime issueDate, List<int> licenses)
        {
            Licensee = name;
            ValidTo = validTo;
            IssueDate = issueDate;
            Levels = licenses;
            IsUnlimited = false;
        }

        /// <summary>
        /// Levels stays the empty list from its initializer and ValidTo keeps its default value.
        /// </summary>
        public LicenseInfo(string name, System.DateTime issueDate)
        {
            Licensee = name;
            IssueDate = issueDate;
            IsUnlimited = true;
        }

        /// <summary>
        /// how many days left?
        /// </summary>
        /// <returns></returns>
        internal int DaysLeft()
        {
            if (IsUnlimited)
            {
                // -1 marks an unlimited license, which has no meaningful ValidTo.
                return -1;
            }

            // The cast truncates toward zero: 1.9 days gives 1, and half a day past ValidTo gives
            // 0, so 0 also covers a just-expired license.
            return (int) (ValidTo - System.DateTime.Now).TotalDays;
        }

        /// <summary>
        /// is license expired?
        /// </summary>
        /// <returns></returns>
        internal bool IsExpired()
        {
            // Only year, month and day are compared, so a license stays valid through the whole
            // ValidTo day; ValidTo the 10th at 00:00 with now the 10th at 23:00 is not expired.
            // IsUnlimited is not consulted, so an unlimited instance, whose ValidTo is left at its
            // default, reports expired.
            System.DateTime now = System.DateTime.Now;

            if (now.Year > ValidTo.Year)
            {
                return true;
            }

            if (now.Year == ValidTo.Year)
            {
                if (now.Month > ValidTo.Month)
                {
                    return true;
                }

                if (now.Month == ValidTo.Month)
                {
                    if (now.Day > ValidTo.Day)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// load from license file
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static LicenseInfo LoadFromFile(string file)
        {
            System.Collections.Generic.Dictionary<string, int> licenses = new System.Collections.Generic.Dictionary<string, int>();

            try
            {
                // afd.cva returns the same value as its second argument when reading fails, and
                // that is treated as no license.
                string data = afd.cva(file, ad.ajm.dkb());
                if (data == ad.ajm.dkb())
                {
                    return null;
                }

                XmlDocument document = new XmlDocument();
                // A null resolver stops the parser from fetching external resources referenced by
                // the document.
                document.XmlResolver = null;
                document.LoadXml(data);

                string licensee = document.SelectSingleNode(ad.ajm.pow()).InnerText;

                // The expiry date is parsed with the current culture, unlike the issue date below,
                // which uses the invariant culture.
                System.DateTime validTo = System.DateTime.Parse(document.SelectSingleNode(ad.ajm.pox()).InnerText);
                
                System.DateTime issueDate = System.DateTime.Parse(document.SelectSingleNode(ad.ajm.poy()).InnerText, CultureInfo.InvariantCulture);
                // Read as UTC timestamp and convert to local time
                var utcTime = System.DateTime.SpecifyKind(issueDate, System.DateTimeKind.Utc);
                var localTime = utcTime.ToLocalTime();
                // Time of day is dropped after conversion, so 23:30 UTC becomes the next calendar
                // day in a zone one or more hours ahead of UTC.
                issueDate = new System.DateTime(localTime.Year, localTime.Month, localTime.Day);

                XmlNode root = document.SelectSingleNode(ad.ajm.poz());
                
                // A child missing either node causes a NullReferenceException, and a non-numeric
                // level makes Int32.Parse throw; both are caught and give null.
                foreach (XmlNode node in root.ChildNodes)
                {
                    XmlNode section = node.SelectSingleNode(ad.ajm.ppa());
                    XmlNode licenseNode = node.SelectSingleNode(ad.ajm.dyi());

                    string sectionName = section.InnerText;
                    string licenseData = licenseNode.InnerText;

                    // Everything from the first underscore on is dropped and the rest uppercased,
                    // so "abc_2" becomes "ABC"; if two nodes normalise to the same name, the later
                    // one wins.
                    string[] sectionParts = sectionName.Split('_');
                    sectionName = sectionParts[0];
                    sectionName = sectionName.ToUpperInvariant();

                    licenses[sectionName] = System.Int32.Parse(licenseData);
                }

                List<int> nl = new List<int>();
                // The levels are reordered into SectionNames order, and a section absent from the
                // file gets level 0.
                foreach (string n in SectionNames)
                {
                    if (licenses.ContainsKey(n))
                    {
                        nl.Add(licenses[n]);
                    }
                    else
                    {
                        nl.Add(0);
                    }
                }

                return new LicenseInfo(licensee, validTo, issueDate, nl);
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Get the level of a function
        /// </summary>
        /// <param name="func">not empty one</param>
        /// <returns></returns>
        public int GetLevel(string func)
        {
            // An unknown name gives -1, distinct from 0 for a known section the license does not
            // grant.
            int index = SectionNames.IndexOf(func);
            if (index < 0)
            {
                return -1;
            }

            return Levels[index];
        }

        /// <summary>
        /// convert it to string for saving.
        /// </summary>
        /// <returns></returns>
        public string ToSaveString()
        {
            // Nine fields are written in a fixed order that FromString reads back by position.
            // FromString uses field 0, the save time, as the new instance's issue date. The fourth
            // field holds ValidTo again and the fifth holds IssueDate.
            string nowTxt = afd.cuz(System.DateTime.Now);
            string validTo = afd.cuz(ValidTo);
            string startTs = afd.cuz(ValidTo);
            string endTs = afd.cuz(IssueDate);
            // FromString does not read this field or the two that follow.
            string myName = IsUnlimited ? ad.ajm.dmw() : ad.ajm.dmx();
            string empty1 = ad.ajm.ppb();
            string empty2 = ad.ajm.fla();

            // FromString splits this field on ';' and parses each part as an integer.
            string ll = string.Join(ad.ajm.ejy(), Levels);

            string data = nowTxt + ad.ajm.gcn() + Licensee + ad.ajm.gcn() + validTo + ad.ajm.gcn() + startTs + ad.ajm.gcn() + endTs + ad.ajm.gcn() + myName + ad.ajm.gcn() + empty1 +
                          ad.ajm.gcn() + empty2 + ad.ajm.gcn() + ll;

            string result = afd.cuz(data, ad.ajm.dkb());

            return result;
        }

        /// <summary>
        /// Convert a license string to object.
        /// </summary>
        /// <param name="content"></param>
        /// <param name="marker"></param>
        /// <returns></returns>
        public static LicenseInfo FromString(string content, uint marker = 0)
        {
            try
            {
                content = afd.cva(content, ad.ajm.dkb());
                if (content == ad.ajm.dkb())
                {
                    return null;
                }

                // The decoded text must split into exactly nine lines, matching the fields written
                // by ToSaveString.
                string[] lines = content.Split('\n');

                string myName = ad.ajm.dkb();

                if (lines.Length != 9)
                {
                    return null;
                }

                if (!afd.cuz(lines[0], out System.DateTime nowTs))
                {
                    return null;
                }

                myName = lines[1];
                if (marker > 0)
                {
                    if (marker.ToString(System.Globalization.CultureInfo.InvariantCulture) != myName)
                    {
                        return null;
                    }
                }

                if (!afd.cuz(lines[2], out System.DateTime validTo))
                {
                    return null;
                }

                if (!afd.cuz(lines[3], out System.DateTime startTs))
                {
                    return null;
                }

                if (!afd.cuz(lines[4], out System.DateTime endTs))
                {
                    return null;
                }

                // An empty level field yields one empty part, and Int32.Parse throws on it, so the
                // result is null.
                string[] licenses = lines[8].Split(';');
                if (licenses.Length < 1)
                {
                    return null;
                }

                List<int> licenses2 = new List<int>();

                for (int i = 0; i < licenses.Length; ++i)
                {
                    licenses2.Add(System.Int32.Parse(licenses[i]));
                }

                // Instances built here are never unlimited, and Levels keeps the string's order
                // and count.
                return new LicenseInfo(myName, validTo, nowTs, licenses2);
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// is a turtle license
        /// </summary>
        /// <returns></returns>
        public bool IsTurtleLicense()
        {
            // True when the section named by ad.ajm.jmx() has a level above 0; an unknown section
            // gives -1 and so false.
            return GetLevel(ad.ajm.jmx()) > 0;
        }

        /// <summary>
        /// is a kern license
        /// </summary>
        /// <returns></returns>
        public bool IsKernLicense()
        {
            // A positive level for the ad.ajm.jmx() section takes precedence, so a license cannot
            // be both kinds.
            if (GetLevel(ad.ajm.jmx()) > 0)
            {
                return false;
            }

            return GetLevel(ad.ajm.krz()) > 0;
        }

        /// <summary>
        /// Update license with latest one
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool Update(out int value)
        {
            // value reports the outcome: 0 when no entry from afd.cvf() has the same licensee, 1
            // on success, and 3, 2 or 4 for the rejections below. Only the first matching entry is
            // examined.
            value = 0;

            foreach (LicenseInfo item in afd.cvf())
            {
                if (item.Licensee == Licensee)
                {
                    // Checked first: a local clock earlier than this license's own issue date
                    // stops the update with code 3.
                    if (System.DateTime.Now < IssueDate)
                    {
                        value = 3;

                        return false;
                    }

                    // Code 2 rejects an entry issued before this license.
                    if (item.IssueDate < IssueDate)
                    {
                        value = 2;

                        return false;
                    }

                    // Code 4 rejects an entry whose issue date is still in the future.
                    if (System.DateTime.Now < item.IssueDate)
                    {
                        value = 4;

                        return false;
                    }

                    value = 1;
                    // Only IssueDate is adopted; licensee, levels and ValidTo stay as they were.
                    IssueDate = item.IssueDate;

                    return true;
                }
            }

            return false;
        }
    }
}
