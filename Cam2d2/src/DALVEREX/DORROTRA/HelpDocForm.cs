using System.Windows.Forms;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// The online help/handbook window: it shows the help page of a help id (the address the
    /// toolbar script gave the id, at the tag it gave it).
    /// </summary>
    public class HelpDocForm : Form
    {
        WebBrowser browser;

        public HelpDocForm()
        {
            Text = Languages.MultilingualResource.GetMultilingualString("Onlinehelp/Handbook");
            Width = 900;
            Height = 700;
            browser = new WebBrowser();
            browser.Dock = DockStyle.Fill;
            Controls.Add(browser);
            // Closing only hides the window, so the next help request shows it again.
            FormClosing += delegate(object sender, FormClosingEventArgs e)
            {
                if (e.CloseReason == CloseReason.UserClosing)
                {
                    e.Cancel = true;
                    Hide();
                }
            };
        }

        /// <summary>
        /// Shows the page of the help id; an id without an address leaves the page as it is.
        /// </summary>
        public void TryJumpTo(string helpid)
        {
            string url, tag;
            if (helpid == null || Program.MainForm == null || !Program.MainForm.TryGetHelpUrl(helpid, out url))
                return;
            if (Program.MainForm.TryGetHelpTag(helpid, out tag) && !string.IsNullOrEmpty(tag))
                url += "#" + tag;
            browser.Navigate(url);
        }
    }
}
