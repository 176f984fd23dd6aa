namespace Cam2d2
{
    partial class BugReportForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BugReportForm));
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.textBox3 = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.Contact = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.Telephone = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.Company = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.button4 = new System.Windows.Forms.Button();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.button7 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button5 = new System.Windows.Forms.Button();
            this.button6 = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBox2
            // 
            resources.ApplyResources(this.textBox2, ad.ajm.fbk());
            this.textBox2.Name = ad.ajm.fbk();
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, ad.ajm.dtj());
            this.label2.Name = ad.ajm.dtj();
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, ad.ajm.eav());
            this.label3.Name = ad.ajm.eav();
            // 
            // textBox3
            // 
            this.textBox3.AcceptsReturn = true;
            this.textBox3.AcceptsTab = true;
            resources.ApplyResources(this.textBox3, ad.ajm.gic());
            this.textBox3.Name = ad.ajm.gic();
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, ad.ajm.ebw());
            this.label4.Name = ad.ajm.ebw();
            // 
            // Contact
            // 
            resources.ApplyResources(this.Contact, ad.ajm.gsc());
            this.Contact.Name = ad.ajm.gsc();
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, ad.ajm.dyd());
            this.label5.Name = ad.ajm.dyd();
            // 
            // Telephone
            // 
            resources.ApplyResources(this.Telephone, ad.ajm.gsd());
            this.Telephone.Name = ad.ajm.gsd();
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, ad.ajm.dzr());
            this.label6.Name = ad.ajm.dzr();
            // 
            // Company
            // 
            resources.ApplyResources(this.Company, ad.ajm.gsb());
            this.Company.Name = ad.ajm.gsb();
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, ad.ajm.dlc());
            this.button1.Name = ad.ajm.dlc();
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button3
            // 
            this.button3.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.button3, ad.ajm.dku());
            this.button3.Name = ad.ajm.dku();
            this.button3.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.button4);
            this.groupBox1.Controls.Add(this.listBox1);
            resources.ApplyResources(this.groupBox1, ad.ajm.dte());
            this.groupBox1.Name = ad.ajm.dte();
            this.groupBox1.TabStop = false;
            // 
            // button4
            // 
            resources.ApplyResources(this.button4, ad.ajm.dkt());
            this.button4.Name = ad.ajm.dkt();
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // listBox1
            // 
            resources.ApplyResources(this.listBox1, ad.ajm.dxp());
            this.listBox1.FormattingEnabled = true;
            this.listBox1.Name = ad.ajm.dxp();
            this.listBox1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBox1_KeyDown);
            // 
            // button7
            // 
            resources.ApplyResources(this.button7, ad.ajm.flm());
            this.button7.Name = ad.ajm.flm();
            this.button7.UseVisualStyleBackColor = true;
            this.button7.Click += new System.EventHandler(this.button7_Click);
            // 
            // button2
            // 
            resources.ApplyResources(this.button2, ad.ajm.dky());
            this.button2.Name = ad.ajm.dky();
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button5
            // 
            resources.ApplyResources(this.button5, ad.ajm.dti());
            this.button5.Name = ad.ajm.dti();
            this.button5.UseVisualStyleBackColor = true;
            this.button5.Click += new System.EventHandler(this.button5_Click);
            // 
            // button6
            // 
            resources.ApplyResources(this.button6, ad.ajm.dks());
            this.button6.Name = ad.ajm.dks();
            this.button6.UseVisualStyleBackColor = true;
            this.button6.Click += new System.EventHandler(this.button6_Click);
            // 
            // BugReportForm
            // 
            resources.ApplyResources(this, ad.ajm.dlf());
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button3;
            this.Controls.Add(this.button6);
            this.Controls.Add(this.button5);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button7);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.Company);
            this.Controls.Add(this.Telephone);
            this.Controls.Add(this.Contact);
            this.Controls.Add(this.textBox3);
            this.Controls.Add(this.textBox2);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = ad.ajm.hak();
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BugReportForm_FormClosing);
            this.Shown += new System.EventHandler(this.BugReportForm_Shown);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox textBox2;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBox3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox Contact;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox Telephone;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox Company;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button button4;
        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.Button button7;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button5;
        private System.Windows.Forms.Button button6;
    }
}
