/*
 * Dialog that takes tool diameter, feed and five distances A-E and shows derived TAC angle and
 * distance, VOC and LAG values. AddVal loads the last inputs from the "ADDTVLFORM" user settings,
 * shows the dialog and copies the results out on OK. The OK click stores the inputs back.
 * UpdateTVL recomputes every derived label whenever an edit is validated or the lag method radio
 * changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
    public partial class ADDTVLForm : Form, DALVEREX.DORROTRA.IHelpIDOverride
    {

        public double TAC;
        public double VOC;
        public double LAG;
        public double diam;
        public double feed;
       
        private double thickness;

        public ADDTVLForm(double diam, double feed, double thickness, double a, double b, double c, double d, double e,bool lagmethod1)
        {
            InitializeComponent();
            DALVEREX.DORROTRA.Translator.TranslateForm(this, true);
            this.thickness = thickness;
            this.ToolDiameter.Value = diam;
            this.Feed.Value = feed;
            this.A.Value = a;
            this.B.Value = b;
            this.C.Value = c;
            this.D.Value = d;
            this.E.Value = e;
            this.radioButton1.Checked = lagmethod1;
            this.radioButton2.Checked = !lagmethod1;
            UpdateTVL();
            this.Text = DALVEREX.DORROTRA.LTF.Add + " " +
                DALVEREX.DORROTRA.Format.DistToString(DALVEREX.DORROTRA.CoreAPI.CurrentDrawing, thickness, false, true);
        }
        #region IHelpIDOverride Members

        public string HelpID
        {
            get { return "#DXF2G-ADDTVL"; }
        }

        #endregion
        /// <summary>
        /// output values in mm
        /// </summary>
        /// <returns></returns>
        public static bool AddVal(ref double diam, double thickness, out double feed, out double tac, out double voc, out double lag)
        {
            // On cancel these zeros are returned, feed holds the stored setting and diam is
            // unchanged.
            tac = 0;
            voc = 0;
            lag = 0;
            feed = 100;
            double a = 1;
            double b = 1;
            double c = 1;
            double d = 1;
            double e = 1;
            bool l1 = true;

            using (UserConfig uc = new UserConfig("ADDTVLFORM", false, false))
            {
                feed = uc.Real(".FEED", 100);
                a = uc.Real("", 50);
                b = uc.Real(".FGM", 50);
                c = uc.Real(".FGC", 50);
                d = uc.Real(".FGN", 5);
                e = uc.Real(".FGO", 5);
                l1 = uc.Bool("LAG1", true);
            }

            using (ADDTVLForm f = new ADDTVLForm(diam, feed, thickness, a, b, c, d, e, l1))
            {
                if (f.ShowDialog() == DialogResult.OK)
                {
                    tac = f.TAC;
                    voc = f.VOC;
                    lag = f.LAG;
                    diam = f.diam;
                    feed = f.feed;
                    return true;

                }
                return false;
            }
        }

        /// <summary>
        /// Returns minus half the arctangent of (C-B)/thickness in degrees: C-B = 10 with thickness
        /// 10 gives atan(1) = 45°, halved to 22.5, so -22.5; near-zero thickness or ratio gives 0.
        /// </summary>
        private double TACAngle()
        {
            //erturn angel in degrees
            double v = thickness;
            double u = C.Value - B.Value;
            if (System.Math.Abs(v) < 1e-6)
            {
                return 0;
            }
            double d = u / v;
            if (System.Math.Abs(d) <= 1e-6)
            {
                return 0;
            }

            double a = -System.Math.Atan(d) * 0.5 * 180 / System.Math.PI;
            return a;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // The outputs are filled only here, and TAC takes the distance label TAC2, not the
            // angle shown in TAC1.
            this.TAC = this.TAC2.Value;
            this.VOC = this.VOC1.Value;
            this.LAG = this.LAG1.Value;
            this.diam = this.ToolDiameter.Value;
            this.feed = Feed.Value;

            using (UserConfig uc = new UserConfig("ADDTVLFORM", false, false))
            {
                uc[".FEED"] = Feed.Value;
                uc[""] = A.Value;
                uc[".FGM"] = B.Value;
                uc[".FGC"] = C.Value;
                uc[".FGN"] = D.Value;
                uc[".FGO"] = E.Value;
                uc["LAG1"] = this.radioButton1.Checked;
            }
        }


        /// <summary>
        /// TAC2 = C-B, and LAG = E-D, halved with the second method. VOC = B-A+diameter, so B 50, A
        /// 50, diameter 10 gives VOC 10.
        /// </summary>
        private void UpdateTVL()
        {
            TAC1.Value = TACAngle();
            TAC2.Value = C.Value - B.Value;
            LAG1.Value = E.Value - D.Value;
            if (radioButton2.Checked == true)
            {
                LAG1.Value = LAG1.Value / 2.0;
            }
            VOC1.Value = B.Value - A.Value + ToolDiameter.Value;
        }
        

        private void ADDTVLForm_Shown(object sender, EventArgs e)
        {
            Feed.Focus();
            Feed.SelectAll();
        }

        private void ToolDiameter_Validated(object sender, EventArgs e)
        {
            UpdateTVL();
        }

        /// <summary>
        /// Both radio buttons share this handler, so switching method runs it twice.
        /// </summary>
        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButton1.Checked == true)
            {
                pictureBox2.Image = DALVEREX.DORROTRA.Glyphs.Lag1;
            }
            else
            {
                pictureBox2.Image = DALVEREX.DORROTRA.Glyphs.Lag2;
            }
            UpdateTVL();
        }
    }
}
