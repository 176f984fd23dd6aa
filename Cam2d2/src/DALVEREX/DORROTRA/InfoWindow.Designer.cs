namespace DALVEREX.DORROTRA {
    using System.Windows.Forms;

    public class InfoWindow : System.Windows.Forms.Form {
        
        private System.ComponentModel.IContainer components;
        internal System.Windows.Forms.TextBox textBox1;
        private ContextMenuStrip dummy;

        public InfoWindow() {
            this.InitializeComponent();
            Translator.TranslateForm(this, true);
        }

        private void InfoWindow_KeyPress(object sender, KeyPressEventArgs e)
        {
            if ((int)e.KeyChar == (char)Keys.Escape)
            {
                this.Visible = false;
            }
            if (!CoreAPI.IsControlDown())
            {
                e.Handled = true;
            }
        }
        
    	internal void WriteLine(string line) {
            if (!this.Visible) this.Show();
            textBox1.AppendText(line + "\r\n");
    	}
        
        private void InfoWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = true;
            this.Visible = false;
        }

        private void textBox1_KeyDown(object sender, KeyEventArgs e)
        {
        }
        
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InfoWindow));
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.dummy = new ContextMenuStrip(this.components);
            this.SuspendLayout();
            // 
            // textBox1
            // 
            this.textBox1.BackColor = System.Drawing.SystemColors.Info;
            this.textBox1.ContextMenuStrip = this.dummy;
            resources.ApplyResources(this.textBox1, "textBox1");
            this.textBox1.Name = "textBox1";
            this.textBox1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox1_KeyDown);
            // 
            // dummy
            // 
            this.dummy.Name = "dummy";
            resources.ApplyResources(this.dummy, "dummy");
            // 
            // InfoWindow
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBox1);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InfoWindow";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.InfoWindow_FormClosing);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.InfoWindow_KeyPress);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
