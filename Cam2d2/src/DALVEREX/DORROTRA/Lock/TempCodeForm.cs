/*
 * Runs the temporary-code dialog. When shown, it reuses a dated request file under
 * CoreAPI.PathData if it is recent enough, or creates a new one, and displays that file's
 * six-letter code. When the user submits a password, it checks the password against the stored
 * code and, on success, replaces the request file with a temp file bound to the executable's
 * drive. The request file holds one MyEncrypt text with the code and the date separated by a
 * newline. The temp file holds password, drive id and two time stamps joined by dashes, and each
 * part and the whole are run through MyEncrypt2 and then MyEncrypt. The third button deletes both
 * files.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Threading;

using ae;
using DALVEREX.DORROTRA.Lock;
using System.Globalization;
using System.Security.Cryptography;

namespace DALVEREX.DORROTRA.Lock
{
    public partial class TempCodeForm : Form
    {
        /// <summary>
        /// The controls must exist before TranslateForm walks the form, so InitializeComponent runs
        /// first.
        /// </summary>
        public TempCodeForm()
        {
            InitializeComponent();
            Translator.TranslateForm(this, true);
        }

        private void TempCodeForm_Shown(object sender, EventArgs e)
        {
            string lRequest = CreateRequest();
            lRequest = lRequest.Replace('0', 'O');
            lRequest = lRequest.Replace('1', 'I');

            textBox1.Text = lRequest;
        }

        private string CreateRequest()
        {
            // create a new request code if old ones expire
            if (!CheckRequestFileDate(CoreAPI.PathData + LockFilenames.REQUESTFILENAME))
            {
                // This runs both when the file is missing and when its date is out of range, so an
                // expired code is overwritten with a fresh one and a fresh date.
                CreateRequestFile();
            }

            // null error
            if (!File.Exists(CoreAPI.PathData + LockFilenames.REQUESTFILENAME))
            {
                // If no request file exists even after creation, the dialog shows ERROR0027,
                // closes, and returns an empty code for display.
                MessageBox.Show(LTF.ERROR0027);
                Close();
                return String.Empty;
            }

            // get its content
            return GetRequestCode(CoreAPI.PathData + LockFilenames.REQUESTFILENAME);
        }

        private void CreateRequestFile()
        {
            char[] lAlphaCharsPlusNumbers = { 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'J', 'K', 'L', 'M', 'N', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z' };
            int lAlphaLength = lAlphaCharsPlusNumbers.Length;

            String lRequestContent = String.Empty;
            using (RandomNumberGenerator lRandom = RandomNumberGenerator.Create())
            {
                // Six picks from 24 letters give 24^6, about 191 million, possible codes.
                for (int i = 0; i < 6; ++i)
                {
                    lRequestContent += lAlphaCharsPlusNumbers[NextIndex(lRandom, lAlphaLength)].ToString();
                }
            }
            // The date is written as year-month-day without zero padding, so month 3 is written as
            // 3. CheckRequestFileDate reads each part back with int.Parse under the invariant
            // culture.
            lRequestContent += LockValues.DOBLEENTER + DateTime.Today.Year.ToString(CultureInfo.InvariantCulture) + "-" + DateTime.Today.Month.ToString(CultureInfo.InvariantCulture) + "-" + DateTime.Today.Day.ToString(CultureInfo.InvariantCulture);

            File.WriteAllText(CoreAPI.PathData + LockFilenames.REQUESTFILENAME, CUtil.MyEncrypt(lRequestContent, String.Empty));
        }

        /// <summary>
        /// Uses rejection sampling. For max 24, the limit is 256 - 16 = 240, so bytes 240-255 are
        /// drawn again and each index 0-23 comes from exactly 10 byte values. max must be between 1
        /// and 256.
        /// </summary>
        private static int NextIndex(RandomNumberGenerator rng, int max)
        {
            byte[] lByte = new byte[1];
            int lLimit = 256 - (256 % max);
            do
            {
                rng.GetBytes(lByte);
            }
            while (lByte[0] >= lLimit);

            return lByte[0] % max;
        }

        /// <summary>
        /// Returns the text before the newline, or an empty string when the decrypted content does
        /// not split into exactly two pieces.
        /// </summary>
        private string GetRequestCode(string fname)
        {
            string lEncryptedContent = CUtil.MyUncrypt(File.ReadAllText(fname), String.Empty);

            string[] lTmpStr = lEncryptedContent.Split('\n');
            if (lTmpStr.Length != 2)
            {
                return String.Empty;
            }

            return lTmpStr[0];
        }

        /// <summary>
        /// Returns true only for a well-formed file whose date is 0 to 7 days before today. A file
        /// written 8 days ago gives Days 8 and is rejected, and so is any date after today.
        /// </summary>
        private bool CheckRequestFileDate(string fname)
        {
            if (!File.Exists(fname))
            {
                return false;
            }

            string lEncryptedContent = CUtil.MyUncrypt(File.ReadAllText(fname), String.Empty);

            string[] lTmpStr = lEncryptedContent.Split('\n');
            if (lTmpStr.Length != 2)
            {
                return false;
            }
            string[] lCompo = lTmpStr[1].Split('-');
            if (lCompo.Length != 3)
            {
                return false;
            }
            int year = int.Parse(lCompo[0], CultureInfo.InvariantCulture);
            int month = int.Parse(lCompo[1], CultureInfo.InvariantCulture);
            int day = int.Parse(lCompo[2], CultureInfo.InvariantCulture);
            DateTime lDate = new DateTime(year, month, day);
            TimeSpan lDaysExpired = DateTime.Today - lDate;
            if ((lDaysExpired.Days > 7) || (lDaysExpired.Days < 0))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Validates a typed password. The stored date may be at most 7 days old, and
        /// CUtil.GetRequestCode must turn the password into a code equal to the one stored in the
        /// file.
        /// </summary>
        private bool CheckRequestFile(string password, string fname)
        {
            string lEncryptedContent = CUtil.MyUncrypt(File.ReadAllText(fname), String.Empty);

            string[] lTmpStr = lEncryptedContent.Split('\n');
            if (lTmpStr.Length != 2)
            {
                return false;
            }
            String lRequestCode = lTmpStr[0];
            string[] lCompo = lTmpStr[1].Split('-');
            if (lCompo.Length != 3)
            {
                return false;
            }
            int year = int.Parse(lCompo[0], CultureInfo.InvariantCulture);
            int month = int.Parse(lCompo[1], CultureInfo.InvariantCulture);
            int day = int.Parse(lCompo[2], CultureInfo.InvariantCulture);
            DateTime lDate = new DateTime(year, month, day);
            TimeSpan lDaysExpired = DateTime.Today - lDate;
            if (lDaysExpired.Days > 7)
            {
                return false;
            }

            string tmpRequestCode = String.Empty;
            int days = 0;

            if (!CUtil.GetRequestCode(password, ref tmpRequestCode, ref days))
            {
                return false;
            }

            if (tmpRequestCode != lRequestCode)
            {
                return false;
            }

            return true;
        }

        private void button3_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Ties the temp file to the drive holding the executable through GetDriveId. The file time
        /// goes in twice: once as the creation stamp and once as the last-use stamp that
        /// LicenseChecker.CheckTempFile later rewrites.
        /// </summary>
        private void CreateTempFile(string password, string fname)
        {
            string lUserID = CUtil.GetDriveId(Path.GetPathRoot(Application.ExecutablePath));
            DateTime lNow = DateTime.Now;
            string lTicks = lNow.ToFileTime().ToString();

            CUtil.MyEncrypt2(ref lUserID);
            CUtil.MyEncrypt(ref lUserID);
            CUtil.MyEncrypt2(ref lTicks);
            CUtil.MyEncrypt(ref lTicks);
            CUtil.MyEncrypt2(ref password);
            CUtil.MyEncrypt(ref password);

            // Field order matters: password, drive id, creation stamp, last-use stamp. The reader
            // splits on dashes and expects exactly four parts.
            string lContent = password + "-" + lUserID + "-" + lTicks + "-" + lTicks;
            CUtil.MyEncrypt2(ref lContent);
            CUtil.MyEncrypt(ref lContent);

            File.WriteAllText(fname, lContent);
            // The file times are set to the same moment that the content records.
            File.SetLastAccessTime(fname, lNow);
            File.SetCreationTime(fname, lNow);
        }

        private void textBox2_TextChanged(object sender, EventArgs e)
        {
            // The submit button is enabled only when the input holds non-blank text.
            button2.Enabled = textBox2.Text.Trim().Length > 0;
        }

        private void button2_Click(object sender, EventArgs e)
        {
            // Surrounding whitespace and every occurrence of LockValues.FINGERPRINT are removed
            // before validation.
            string lPassWord = textBox2.Text.Trim().Replace(LockValues.FINGERPRINT, String.Empty);

            if (!CheckRequestFile(lPassWord, CoreAPI.PathData + LockFilenames.REQUESTFILENAME))
            {
                MessageBox.Show(LTF.ERROR0028);
                return;
            }

            // The request file is deleted before the temp file is written, so the next showing of
            // the dialog generates a new code.
            File.Delete(CoreAPI.PathData + LockFilenames.REQUESTFILENAME);
            CreateTempFile(lPassWord, CoreAPI.PathData + LockFilenames.TEMPFILE);
            Close();
        }

        private void button3_Click_1(object sender, EventArgs e)
        {
            // Withdraws both any pending request and any temp license. File.Delete does nothing
            // when a file is absent.
            File.Delete(CoreAPI.PathData + LockFilenames.REQUESTFILENAME);
            File.Delete(CoreAPI.PathData + LockFilenames.TEMPFILE);
            Close();
        }
    }
}
