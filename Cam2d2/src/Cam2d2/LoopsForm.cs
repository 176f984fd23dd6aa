/*
 * Dialog pre-filled from its constructor arguments into public controls; its single button closes
 * it.
 */
using System;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
 
namespace Cam2d2
{
    public partial class LoopsForm : Form
    {
        public LoopsForm(bool loopactive, double threshold, double radius, Compensation uncompside)
        {
            InitializeComponent();
            Translator.TranslateForm(this, true);

            LoopEnabled.Checked = loopactive;
            Threshold.Value = threshold;
            Radius.Value = radius;

            // A negative side selects the first item; otherwise the enum's integer value minus one
            // is the index, so 2 selects index 1.
            Uncomp.SelectedIndex = uncompside < 0 ? 0 : ((int)uncompside) - 1;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
