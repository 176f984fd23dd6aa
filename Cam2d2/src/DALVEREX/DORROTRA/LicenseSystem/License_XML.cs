/*
 * Builds a request as XML text, one element per line, from MyRequest fields, and parses reply XML
 * into XMLData with its XMLLicense list or into a list of XMLMessage. Element text and XPath keys
 * come from the string helper methods. Parsing uses try/catch, so malformed or partial replies
 * yield defaults, partial lists or null.
 */
using System;
using System.Windows.Forms;
using System.Globalization;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace DALVEREX.DORROTRA.LicenseSystem
{
    /// <summary>
    /// Numeric fields start at -1 and text fields at the acm() value. The constructor fills Version
    /// and DongleID, and the caller sets the remaining fields before ToXML.
    /// </summary>
    class MyRequest
    {
        public string Request { get; set; } = string.acm();
        public string SessionID { get; set; } = string.acm();
        public DateTime Now { get; set; } = DateTime.UtcNow;
        public int CustomerID { get; set; } = -1;
        public string Username { get; set; } = string.acm();
        public string Password { get; set; } = string.acm();
        public string FLAC { get; set; } = string.acm();
        public int LicenseID { get; set; } = -1;
        public int ComputerID { get; set; } = -1;
        public int DongleID { get; set; } = -1;
        public string LicenseName { get; set; } = string.acm();
        public string Version { get; set; } = string.acm();

        public MyRequest(string req)
        {
            Request = req;
            Version = CoreAPI.VersionString;
            DongleID = Dongle.GetDongleID();
        }
        public int Floating { get; set; }

        /// <summary>
        /// Only year, month and day are written, with invariant digits, so the time of day and the
        /// DateTimeKind are dropped. Year 2 pads to four digits, and month and day pad to two.
        /// </summary>
        public static string ToUTCXML(DateTime dt)
        {
            return dt.Year.ToString("0000", CultureInfo.InvariantCulture) + "-" +
                dt.Month.ToString("00", CultureInfo.InvariantCulture) + "-" +
                dt.Day.ToString("00", CultureInfo.InvariantCulture);

        }

        /// <summary>
        /// Each field sits between a fixed pair of markers, one line per field. The date written is
        /// the current UTC date, not the Now property. Floating, ComputerID and DongleID are
        /// written as plain numbers even when they are -1.
        /// </summary>
        public string ToXML()
        {
            StringBuilder xla = new StringBuilder();
            xla.AppendLine(string.jhn());
            xla.AppendLine(string.jho());
            xla.AppendLine(string.jhp() + Request + string.jhq());
            xla.AppendLine(string.jhr() + SessionID + string.jhs());
            xla.AppendLine(string.jht() + Floating.ToString(CultureInfo.InvariantCulture) + string.jhu());
            xla.AppendLine(string.jhv() + ToUTCXML(DateTime.UtcNow) + string.jhw());
            xla.AppendLine(string.jhx() + FLAC + string.jhy());
            xla.AppendLine(string.jhz() + Username + string.jia());
            xla.AppendLine(string.jib() + Password + string.jic());
            // A negative CustomerID, such as the default -1, writes a separate fixed line in place
            // of the number. LicenseID is handled the same way below.
            if (CustomerID < 0)
                xla.AppendLine(string.jie());
            else
                xla.AppendLine(string.jif() + CustomerID.ToString(CultureInfo.InvariantCulture) + string.jig());
            if (LicenseID < 0)
                xla.AppendLine(string.jih());
            else
                xla.AppendLine(string.jii() + LicenseID.ToString(CultureInfo.InvariantCulture) + string.jij());
            xla.AppendLine(string.jik() + ComputerID.ToString(CultureInfo.InvariantCulture) + string.jil());
            xla.AppendLine(string.jim() + DongleID.ToString(CultureInfo.InvariantCulture) + string.jin());
            xla.AppendLine(string.jio() + LicenseName + string.jip());
            xla.AppendLine(string.jiq() + Version + string.jir());
            xla.AppendLine(string.jis());
            return xla.ToString();
        }


    }

    /// <summary>
    /// Holds one license entry from a reply. LicenceID, ComputerID and LockID keep -1, and
    /// ValidationPeriod keeps 366, when the reply omits them.
    /// </summary>
    class XMLLicense
    {

        public int LicenceID { get; set; } = -1;
        public int ValidationPeriod { get; set; } = 366;

        public MyLicenseModule LicenseModule { get; set; }
        public DateTime RegistrationDate { get; set; }
        public DateTime ExpireDate { get; set; }
        public DateTime LastValidationDate { get; set; }
        public bool InUse { get; set; }
        public bool IsTemp { get; set; }
        public bool IsLocked { get; set; }
        public int ComputerID { get; set; } = -1;
        public int LockID { get; set; } = -1;
        string activationName = string.acm();
        public string ActivationName
        {
            get
            {
                return activationName;
            }
            set
            {
                activationName = value;
            }
        }

        public string DORROTRAVersion { get; set; } = string.acm();
        public string ResellerName { get; set; } = string.acm();
        public string ResellerLink { get; set; } = string.acm();

        /// <summary>
        /// Available only when the license is not expired, not locked and not in use. An ExpireDate
        /// equal to today's UTC date still counts as not expired.
        /// </summary>
        public bool IsAvailable()
        {
            if (ExpireDate < DateTime.UtcNow.Date)
                return false;
            if (IsLocked)
                return false;
            if (!InUse)
                return true;

            return false;
        }

    }

    class XMLMessage
    {
        public int id;
        public string message;
        public DateTime expire;
        public DateTime created;

        /// <summary>
        /// Each child of the selected list node becomes one message, and its text is Base64-decoded
        /// as UTF-8. Any failure, such as a missing node, a bad number, bad Base64 or a bad date,
        /// ends the loop silently. The result then holds only the messages already read and may be
        /// empty.
        /// </summary>
        public static List<XMLMessage> Load(string xml)
        {
            List<XMLMessage> messages = new List<XMLMessage>();

            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(xml);

                XmlNode node;
                node = doc.SelectSingleNode(string.jix());
                foreach (XmlNode n in node.ChildNodes)
                {
                    XMLMessage message = new XMLMessage();

                    node = n.SelectSingleNode(string.jiy());
                    message.id = int.Parse(node.InnerText, CultureInfo.InvariantCulture);
                    node = n.SelectSingleNode(string.jiz());
                    var utf8Bytes = Convert.FromBase64String(node.InnerText);
                    message.message = Encoding.UTF8.GetString(utf8Bytes);
                    node = n.SelectSingleNode(string.jja());
                    // The expiry date is stored as a UTC date with no time. Created is optional:
                    // when its node is absent, it falls back to the local DateTime.Now, time
                    // included.
                    message.expire = DateTime.SpecifyKind(DateTime.Parse(node.InnerText, CultureInfo.InvariantCulture), DateTimeKind.Utc).Date;
                    node = n.SelectSingleNode(string.jjb());
                    if (node != null)
                        message.created = DateTime.SpecifyKind(DateTime.Parse(node.InnerText, CultureInfo.InvariantCulture), DateTimeKind.Utc).Date;
                    else
                        message.created = DateTime.Now;
                    messages.Add(message);
                }
            }
            catch
            {

            }
            return messages;
        }
    }

    /// <summary>
    /// Holds a parsed server reply. The constructor never sets SelectedLicense.
    /// </summary>
    class XMLData
    {
        public int CompanyID { get; set; } = -1;
        public string CompanyName { get; set; } = string.acm();
        public string FLAC { get; set; } = string.acm();
        public string SessionID { get; set; } = string.acm();
        public DateTime Now { get; set; }
        public string RespondStatus { get; set; } = string.acm();
        public string RespondMessage { get; set; } = string.acm();
        public List<XMLLicense> Licenses = new List<XMLLicense>();
        public XMLLicense SelectedLicense;

        /// <summary>
        /// Any exception from the constructor, such as malformed XML or a missing required node,
        /// makes this return null instead.
        /// </summary>
        public static XMLData Load(string xml)
        {
            try
            {
                XMLData data = new XMLData(xml);
                return data;
            }
            catch
            {

            }
            return null;
        }

        public XMLData(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);

            XmlNode node;
            // The company fields are optional. Once one of them fails, for example a CompanyID
            // that is not a number, the fields after it keep their defaults.
            try
            {
                node = doc.SelectSingleNode(string.jjc());
                CompanyID = int.Parse(node.InnerText, CultureInfo.InvariantCulture);
                node = doc.SelectSingleNode(string.jjd());
                FLAC = node.InnerText;
                node = doc.SelectSingleNode(string.jje());
                CompanyName = node.InnerText;
            }
            catch
            {

            }
            // Now, SessionID, RespondStatus and RespondMessage are required. A missing node makes
            // node null, so the next line throws, and Load returns null.
            node = doc.SelectSingleNode(string.jjf());
            Now = DateTime.SpecifyKind(DateTime.Parse(node.InnerText, CultureInfo.InvariantCulture), DateTimeKind.Utc);
            node = doc.SelectSingleNode(string.jjg());
            SessionID = node.InnerText;
            node = doc.SelectSingleNode(string.jjh());
            RespondStatus = node.InnerText;
            node = doc.SelectSingleNode(string.jji());
            RespondMessage = node.InnerText;
            // A malformed license entry stops the loop. Entries added before it are kept, and the
            // failing entry is not added.
            try
            {
                node = doc.SelectSingleNode(string.jjj());
                foreach (XmlNode n in node.ChildNodes)
                {
                    XMLLicense license = new XMLLicense();

                    node = n.SelectSingleNode(string.jjk());
                    license.ResellerName = node.InnerText;
                    node = n.SelectSingleNode(string.jjl());
                    license.ResellerLink = node.InnerText;
                    node = n.SelectSingleNode(string.jjm());
                    license.LicenceID = int.Parse(node.InnerText, CultureInfo.InvariantCulture);
                    node = n.SelectSingleNode(string.jjn());
                    // The integer is cast to MyLicenseModule with no range check, so unknown
                    // numbers pass through as they are.
                    license.LicenseModule = (MyLicenseModule)int.Parse(node.InnerText, CultureInfo.InvariantCulture);
                    node = n.SelectSingleNode(string.jjo());
                    license.RegistrationDate = DateTime.SpecifyKind(DateTime.Parse(node.InnerText, CultureInfo.InvariantCulture), DateTimeKind.Utc).Date;
                    node = n.SelectSingleNode(string.jja());
                    // The same key as the XMLMessage expiry is used here, and the value is kept as
                    // a UTC date with no time.
                    license.ExpireDate = DateTime.SpecifyKind(DateTime.Parse(node.InnerText, CultureInfo.InvariantCulture), DateTimeKind.Utc).Date;
                    node = n.SelectSingleNode(string.jjq());
                    // When the text equals the jjr() value, LastValidationDate takes the
                    // RegistrationDate instead of being parsed.
                    if (node.InnerText == string.jjr())
                        license.LastValidationDate = license.RegistrationDate;
                    else
                        license.LastValidationDate = DateTime.SpecifyKind(DateTime.Parse(node.InnerText, CultureInfo.InvariantCulture), DateTimeKind.Utc).Date;
                    node = n.SelectSingleNode(string.jjs());
                    // ValidationPeriod, IsLocked, ComputerID and LockID are optional. Text equal
                    // to the acm() value keeps the field's default, while any other non-numeric
                    // text throws.
                    if (node.InnerText != string.acm())
                        license.ValidationPeriod = int.Parse(node.InnerText, CultureInfo.InvariantCulture);
                    node = n.SelectSingleNode(string.jjt());
                    // Only the exact integer 1 gives true, and every other integer gives false.
                    // InUse and IsTemp are required, so non-numeric text ends the loop.
                    license.InUse = int.Parse(node.InnerText, CultureInfo.InvariantCulture) == 1;
                    node = n.SelectSingleNode(string.jju());
                    license.IsTemp = int.Parse(node.InnerText, CultureInfo.InvariantCulture) == 1;
                    node = n.SelectSingleNode(string.jjv());
                    if (node.InnerText != string.acm())
                        license.IsLocked = int.Parse(node.InnerText, CultureInfo.InvariantCulture) == 1;
                    node = n.SelectSingleNode(string.jjw());
                    if (node.InnerText != string.acm())
                        license.ComputerID = int.Parse(node.InnerText, CultureInfo.InvariantCulture);
                    node = n.SelectSingleNode(string.jjx());
                    license.ActivationName = node.InnerText;
                    node = n.SelectSingleNode(string.jjy());
                    license.DORROTRAVersion = node.InnerText;
                    node = n.SelectSingleNode(string.jjz());
                    if (node.InnerText != string.acm())
                        license.LockID = int.Parse(node.InnerText, CultureInfo.InvariantCulture);


                    Licenses.Add(license);
                }
            }
            catch
            {

            }

        }

    }

}
