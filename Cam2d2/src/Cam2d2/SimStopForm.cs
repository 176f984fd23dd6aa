/*
 * Shows a modal dialog with a message and a checkbox, translated on construction. Show returns
 * true, meaning abort, when the user leaves the checkbox unticked, and false when it is ticked.
 */
using DALVEREX.DORROTRA;
using System;
using System.Windows.Forms;

namespace Cam2d2
{
    public partial class SimStopForm : Form
    {
        public SimStopForm()
        {
            InitializeComponent();
            Translator.TranslateForm(this, true);
        }

        public static Boolean Show(String msg)
        {
            Boolean abort = false;
            using (SimStopForm form = new SimStopForm())
            {
                form.label1.Text = msg;
                form.ShowDialog();
                abort = !form.checkBox1.Checked;
            }
            return abort;
        }
    }
}
