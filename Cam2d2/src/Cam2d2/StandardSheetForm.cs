/*
 * Shows a modal dialog for picking a sheet size from a stored list. There is one list for metric
 * drawings and one for US inch drawings, chosen by the current drawing's unit system. Each list is
 * a string of "width,height" entries separated by ';'. FillSheetDefList sorts the entries by width
 * and then height, and fills the combo box together with a parallel list of the same sizes in
 * millimetres. The add and remove buttons rewrite the stored string and refill the list. OK copies
 * the chosen millimetre size into SelectedSheet, and a static copy of the last chosen text is
 * reselected the next time the list is filled.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
    public class StandardSheetForm : Form
    {
        private System.ComponentModel.IContainer components;
        private ComboBox SizeCombo;
        private Label label1;
        private Button button1;
        private Button button2;
        private Button CancelBtn;
        private Button OKBtn;

        public StandardSheetForm()
        {
            InitializeComponent();
            Translator.TranslateForm(this, true);

            FillSheetDefList();
        }

        private void FillSheetDefList()
        {
            string sheets;

            bool metric = !(CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.USInch);

            if (metric)
                sheets = CamAPI.SystemVariables.StandardSheetsMetric;
            else
                sheets = CamAPI.SystemVariables.StandardSheetsImperial;

            // RemoveEmptyEntries drops empty segments, so an empty variable or a trailing ';' adds
            // no items.
            string[] wxh = sheets.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);

            SizeCombo.Items.Clear();
            MetricSizes.Clear();

            wxh = Sort(wxh);

            foreach (string widthxheight in wxh)
            {
                string[] wh = widthxheight.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);

                // Entries that do not split into exactly two parts get no combo item and no size,
                // so they stay out of both lists.
                if (wh.Length == 2)
                {
                    double x = Format.ParseReal(wh[0]);
                    double y = Format.ParseReal(wh[1]);

                    // Inch entries are shown with inch marks but stored in millimetres, so "48,96"
                    // shows as 48"x96" and stores 1219.2 x 2438.4.
                    if (!metric)
                    {
                        SizeCombo.Items.Add(wh[0] + "\"x" + wh[1] + "\"");
                        MetricSizes.Add(new Vector2d(UnitConverter.Convert(x, UnitType.Inch, UnitType.Millimeter), UnitConverter.Convert(y, UnitType.Inch, UnitType.Millimeter)));
                    }
                    else
                    {
                        SizeCombo.Items.Add(wh[0] + "mm x " + wh[1]);
                        MetricSizes.Add(new Vector2d(x, y));
                    }
                }
            }

            int selection = SizeCombo.Items.IndexOf(lastselection);
            
            // Index 0 falls to the else branch, which selects item 0 anyway; -1 (text not found,
            // or empty on first use) also selects the first item when any exist.
            if (selection > 0)
                SizeCombo.SelectedIndex = selection;
            else if (SizeCombo.Items.Count > 0)
                SizeCombo.SelectedIndex = 0;

            // The text is kept so that the next refill, even in a new instance, reselects this
            // entry.
            lastselection = SizeCombo.Text;
        }

        private string[] Sort(string[] entries)
        {
            List<string> list = new List<string>(entries);

            // Entries that do not split into two parts compare as equal to anything, so their
            // position is not defined. For well-formed entries "1000,2000", "500,3000" and
            // "1000,500", the order is 500,3000 then 1000,500 then 1000,2000, with height deciding
            // only when the widths count as equal under Calc.Equals.
            list.Sort((string a, string b) =>
            {
                string[] wha = a.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);

                if (wha.Length != 2) return 0;

                double vax = Format.ParseReal(wha[0]);
                double vay = Format.ParseReal(wha[1]);

                string[] whb = b.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);

                if (whb.Length != 2) return 0;

                double vbx = Format.ParseReal(whb[0]);
                double vby = Format.ParseReal(whb[1]);

                if (Calc.Equals(vax, vbx))
                    return vay.CompareTo(vby);
                else
                    return vax.CompareTo(vbx);
            });

            return list.ToArray();
        }

        /// <summary>
        /// Same order and count as the combo items, and always in millimetres whatever the unit
        /// system.
        /// </summary>
        private List<Vector2d> MetricSizes = new List<Vector2d>();

        /// <summary>
        /// Set only when OK is clicked with an item selected.
        /// </summary>
        public Vector2d SelectedSheet;

        private void StandardSheetForm_Load(object sender, EventArgs e)
        {
        }

        private void OKBtn_Click(object sender, EventArgs e)
        {
            // Without a selection, DialogResult is not set and the dialog stays open.
            if(SizeCombo.SelectedIndex < 0) return;

            SelectedSheet = MetricSizes[SizeCombo.SelectedIndex];

            DialogResult = DialogResult.OK;

            lastselection = SizeCombo.Text;
        }

        private void CancelBtn_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            bool metric = !(CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.USInch);

            using (EnterStandardSheetForm sheetform = new EnterStandardSheetForm())
            {
                if (sheetform.ShowDialog() == DialogResult.OK)
                {
                    Vector2d v = new Vector2d(sheetform.SheetWidth, sheetform.SheetHeight);

                    // Each value is formatted with the drawing's distance format and joined with
                    // ','. The entry is then appended with a ';' separator unless the list is
                    // empty.
                    string v2 = Format.DistToString(CoreAPI.CurrentDrawing, v.x, false, false) + "," + Format.DistToString(CoreAPI.CurrentDrawing, v.y, false, false);

                    if (metric)
                    {
                        if(CamAPI.SystemVariables.StandardSheetsMetric == "")
                            CamAPI.SystemVariables.StandardSheetsMetric = v2;
                        else
                            CamAPI.SystemVariables.StandardSheetsMetric += ";" + v2;
                    }
                    else
                    {
                        if (CamAPI.SystemVariables.StandardSheetsImperial == "")
                            CamAPI.SystemVariables.StandardSheetsImperial = v2;
                        else
                            CamAPI.SystemVariables.StandardSheetsImperial += ";" + v2;
                    }

                    FillSheetDefList();

                    // Falls back to the last combo item when FindSheet finds no size equal to the
                    // entered one.
                    int index = SizeCombo.Items.Count - 1;

                    //find sheetsize
                    int newindex = FindSheet(v);

                    if (newindex >= 0) 
                        index = newindex;

                    SizeCombo.SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// Linear search that returns the first index whose millimetre size matches both
        /// coordinates under Calc.Equals, or -1.
        /// </summary>
        private int FindSheet(Vector2d v)
        {
            for(int i = 0; i < MetricSizes.Count; i++)
            {
                Vector2d m = MetricSizes[i];

                if (Calc.Equals(v.x, m.x) && Calc.Equals(v.y, m.y))
                    return i;
            }

            return -1;
        }

        private void button2_Click(object sender, EventArgs e)
        {
            int index = SizeCombo.SelectedIndex;

            if (index < 0) return;

            bool metric = !(CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.USInch);

            string sheets;

            if (metric)
                sheets = CamAPI.SystemVariables.StandardSheetsMetric;
            else
                sheets = CamAPI.SystemVariables.StandardSheetsImperial;

            string[] wxh = sheets.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);

            // Sorts the same way as FillSheetDefList, so that the selected combo index picks the
            // matching stored entry for removal.
            wxh = Sort(wxh);

            List<string> list = new List<string>(wxh);

            list.RemoveAt(index);

            wxh = list.ToArray();

            // Rejoins the remaining entries with ';' in sorted order, so the stored order changes
            // after a removal.
            sheets = string.Join(";", wxh);

            if (metric)
                CamAPI.SystemVariables.StandardSheetsMetric = sheets;
            else
                CamAPI.SystemVariables.StandardSheetsImperial = sheets;

            FillSheetDefList();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StandardSheetForm));
            this.SizeCombo = new ComboBox();
            this.label1 = new Label();
            this.button1 = new Button();
            this.button2 = new Button();
            this.CancelBtn = new Button();
            this.OKBtn = new Button();
            this.SuspendLayout();
            // 
            // SizeCombo
            // 
            this.SizeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.SizeCombo.FormattingEnabled = true;
            resources.ApplyResources(this.SizeCombo, "SizeCombo");
            this.SizeCombo.Name = "SizeCombo";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // button1
            // 
            this.button1.Image = StdBtnIcons.Add;
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Image = StdBtnIcons.Remove;
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new EventHandler(this.button2_Click);
            // 
            // CancelBtn
            // 
            this.CancelBtn.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(this.CancelBtn, "CancelBtn");
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.UseVisualStyleBackColor = true;
            this.CancelBtn.Click += new EventHandler(this.CancelBtn_Click);
            // 
            // OKBtn
            // 
            resources.ApplyResources(this.OKBtn, "OKBtn");
            this.OKBtn.Name = "OKBtn";
            this.OKBtn.UseVisualStyleBackColor = true;
            this.OKBtn.Click += new EventHandler(this.OKBtn_Click);
            // 
            // StandardSheetForm
            // 
            this.AcceptButton = this.OKBtn;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.CancelBtn;
            this.Controls.Add(this.OKBtn);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.SizeCombo);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StandardSheetForm";
            this.ShowInTaskbar = false;
            this.Load += new EventHandler(this.StandardSheetForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Static, so every instance shares it for the life of the process.
        /// </summary>
        static string lastselection = "";
    }
}
