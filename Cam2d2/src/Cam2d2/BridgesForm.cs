/*
 * Dialog that collects bridge settings: compensation side, bridge width and whether to offset by
 * half the largest tool diameter. On Shown it restores the last choices from a UserConfig section,
 * and on FormClosing it writes them back under the same keys. Callers read Compensation, Radius
 * and BridgeWidth once it closes.
 */
using System;
using System.Windows.Forms;

using DALVEREX.DORROTRA;

using System.Web;

namespace Cam2d2 {
	public partial class BridgesForm : Form {
		private Machine2 mac;
		private Material2 mat;

		public BridgesForm( Machine2 mac, Material2 mat ) {
			InitializeComponent();
			// Translation runs after InitializeComponent so that the controls it translates
			// already exist.
			Translator.TranslateForm( this, true );
			this.mac = mac;
			this.mat = mat;
		}

		private void OkBtn_Click( object sender, EventArgs e ) {
			DialogResult = DialogResult.OK;
		}

		private void CancelBtn_Click( object sender, EventArgs e ) {
			DialogResult = DialogResult.Cancel;
		}

        public Compensation Compensation {
            get { return compensationCombo1.SelectedCompensation; }
        }
        public double Radius {
            // Returns the largest tool's radius when checked, and 0 otherwise.
            get { return (checkBox1.Checked)? CamAPI.MaxToolDiameter()*0.5 :0; }
        }
        public double BridgeWidth {
            get { return uniEdit1.Value; }
        }
        /// <summary>
        /// FormClosing fires on OK, Cancel or the close box, so the choices are saved in every
        /// case.
        /// </summary>
        private void BridgesForm_FormClosing(object sender, FormClosingEventArgs e) {
            using (UserConfig uc = new UserConfig(ad.ajm.fjm(), false, false)) {
                uc[ad.ajm.fjn()] = leadCombo1.SelectedLead.Name;
                uc[ad.ajm.fjo()] = (int)compensationCombo1.SelectedCompensation;
                uc[ad.ajm.fjp()] = uniEdit1.Value;
                uc[ad.ajm.fjq()] = checkBox1.Checked;
            }
        }
	/// <summary>
	/// Each read passes a default that is used when the key is absent, such as a width of 2.0 and
	/// an unchecked box.
	/// </summary>
	private void BridgesForm_Shown(object sender, EventArgs e) {
            using (UserConfig uc = new UserConfig(ad.ajm.fjm(), false, false)) {
                leadCombo1.SetLead( uc.String(ad.ajm.fjn(), ad.ajm.dkb()));
                compensationCombo1.SelectedCompensation = (Compensation)uc.Int(ad.ajm.fjo(), 2);
                uniEdit1.Value = uc.Real( ad.ajm.fjp(), 2.0 );
                checkBox1.Checked = uc.Bool(ad.ajm.fjq(), false);
            }
        }
    }
}
