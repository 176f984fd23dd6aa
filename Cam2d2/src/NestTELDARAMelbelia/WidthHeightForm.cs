/*
 * Asks for a width and a height in a small dialog with two unit-aware fields, each with a minimum
 * of 1. GetWidthHeight fills the fields from w and h. On OK it copies the entered values back
 * through the refs and returns true; otherwise it leaves them unchanged.
 */
using IceCreamCalculator;
using DALVEREX.DORROTRA;
using System;
using System.Windows.Forms;

namespace NestTELDARAMelbelia
{
    public class WidthHeightForm : Form
    {
        /// <summary>
        /// These fields hide the inherited Width and Height, so f.Width reads the entered value,
        /// not the form's size.
        /// </summary>
        public double Width;
        public double Height;

        private System.ComponentModel.IContainer components;
        private UniEdit uniEdit1;
        private UniEdit uniEdit2;
        private Button button1;
        private Button button2;

        public WidthHeightForm(double w, double h, string width, string height, string caption)
        {
            InitializeComponent();
            Translator.TranslateForm(this, true);
            uniEdit1.Value = w;
            uniEdit2.Value = h;
            uniEdit1.SymbolText = width;
            uniEdit2.SymbolText = height;
            Text = caption;
        }

        public static bool GetWidthHeight(ref double w, ref double h, string width, string height, string caption)
        {
            using (var f = new WidthHeightForm(w, h, width, height, caption))
            {
                if (f.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                w = f.Width;
                h = f.Height;
                return true;
            }
        }

        /// <summary>
        /// Runs before the OK DialogResult closes the dialog, so the values are copied while the
        /// fields still exist.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            Width = uniEdit1.Value;
            Height = uniEdit2.Value;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WidthHeightForm));
            this.uniEdit1 = new DALVEREX.DORROTRA.UniEdit();
            this.uniEdit2 = new DALVEREX.DORROTRA.UniEdit();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // uniEdit1
            // 
            this.uniEdit1.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.uniEdit1.EditValue = 0D;
            resources.ApplyResources(this.uniEdit1, "uniEdit1");
            this.uniEdit1.MinValue = 1D;
            this.uniEdit1.MinValueEnabled = true;
            this.uniEdit1.Name = "uniEdit1";
            this.uniEdit1.TextBackColor = System.Drawing.SystemColors.Window;
            this.uniEdit1.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // uniEdit2
            // 
            this.uniEdit2.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.uniEdit2.EditValue = 0D;
            resources.ApplyResources(this.uniEdit2, "uniEdit2");
            this.uniEdit2.MinValue = 1D;
            this.uniEdit2.MinValueEnabled = true;
            this.uniEdit2.Name = "uniEdit2";
            this.uniEdit2.TextBackColor = System.Drawing.SystemColors.Window;
            this.uniEdit2.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // WidthHeightForm
            // 
            this.AcceptButton = this.button1;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.uniEdit2);
            this.Controls.Add(this.uniEdit1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WidthHeightForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

        }
    }
}
