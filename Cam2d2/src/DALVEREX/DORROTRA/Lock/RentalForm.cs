/*
 * Shows a small fixed dialog with the rental text of the current licence, a refresh button and OK.
 * ShowDays reads CoreAPI.DALVEREXLicense afresh each time it runs. It runs at construction and
 * after every refresh attempt, so the label and the button's enabled state follow the licence
 * object as it stands.
 */
using System;

namespace DALVEREX.DORROTRA.Lock
{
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
                // Refresh reports failure by returning false with a message, which is shown under
                // the dialog's own title; success shows nothing.
                if (!CoreAPI.DALVEREXLicense.Refresh(out message, out connectionError))
                    System.Windows.Forms.MessageBox.Show(message, Text);
                // Runs whether or not the refresh worked, so a failed attempt still redraws the
                // days from the licence as it is.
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
            // The button is usable only when a licence is present and APICanRefresh is true; a
            // null licence also leaves the label empty.
            ae.DorrotraLicense license = CoreAPI.DALVEREXLicense;
            daysLabel.Text = license == null ? String.Empty : license.GetRentalButtonText();
            refreshButton.Text = LTF.Refresh;
            refreshButton.Enabled = license != null && license.APICanRefresh();
        }
    }
}
