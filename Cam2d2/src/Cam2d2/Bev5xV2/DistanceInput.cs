/*
 * Dialog for entering a distance as an expression. The text box starts with the given string and
 * is solved again on every edit and on OK. The last result is kept in dist and returned in
 * millimeters by Distance.
 */
using System;
using System.Windows.Forms;
using DALVEREX.DORROTRA;

namespace Cam2d2.Bev5xV2
{
    public partial class DistanceInput : System.Windows.Forms.Form, IHelpIDOverride
    {
        double dist;

        public double Distance
        {
            get
            {
                // dist is held in the default linear units, so each read converts it to
                // millimeters.
                return UnitConverter.Convert(dist,UnitType.DefaultLinearUnits, UnitType.Millimeter);
            }
        }

        public string HelpID
        {
            get { return PartsEditor_Resources.DistanceInput; }
        }

        public DistanceInput(string str)
        {
            InitializeComponent();

            Translator.TranslateForm(this, true);

            PointEdit.Text = str;
            PointEdit.Focus();
            // The caret goes after the prefilled text; str must be non-null because its Length is
            // read.
            PointEdit.SelectionStart = str.Length;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            ParseEdit(PointEdit.Text, out dist);
        }

        bool IsValidKey(char c, bool allow_comma)
        {
            if (c < ' ')
                return true;

            string str = PartsEditor_Resources.PointInput;

            if (allow_comma)
                str += PartsEditor_Resources.PointInput1;

            return str.IndexOf(c) >= 0;
        }

        void PointEdit_KeyPress(object sender, KeyPressEventArgs e)
        {

        }

        private void PointEdit_TextChanged(object sender, EventArgs e)
        {
            ParseEdit(PointEdit.Text, out dist);
        }

        bool ParseEdit(string str, out double val)
        {
            // When Solve throws, val keeps this zero, so an expression that cannot be solved sets
            // dist to 0.
            val = 0;

            try
            {
                val = ExpressionSolver.Solve(ref str);
            }
            catch
            {
                return false;
            }

            return true;
        }
    }
}
