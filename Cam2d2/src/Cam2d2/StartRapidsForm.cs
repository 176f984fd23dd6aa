/*
 * Edits a list of preset strings kept in the user configuration "CAM2D2", under the key List
 * (joined with ';') and the key Curset (the chosen one). The combo box is filled when the form is
 * shown. The add and remove buttons change only the combo box; button3 is both the accept and the
 * cancel button and writes the list and the current text back. ShowStartRapidsForm shows the
 * dialog modally and returns the combo text after it closes, however it was closed.
 */
using System;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
    public class StartRapidsForm : Form
    {
        private System.ComponentModel.IContainer components;
        private ComboBox comboBox1;
        private Label label1;
        private Button button1;
        private Button button2;
        private Button button3;

        public StartRapidsForm()
        {
            InitializeComponent();
            Translator.TranslateForm(this, true);
        }

        public static string ShowStartRapidsForm()
        {
            using (StartRapidsForm f = new StartRapidsForm())
            {
                f.ShowDialog();

                return f.comboBox1.Text;
            }
        }

        private void StartRapidsForm_Shown(object sender, EventArgs e)
        {
            comboBox1.Items.Clear();

            using (UserConfig file = new UserConfig("CAM2D2", false, false))
            {
                // Split keeps empty parts, so an empty stored list yields one empty item.
                string[] presets = file.String("List", "").Split(new char[] { ';' });

                comboBox1.Items.AddRange(presets);

                string curpreset = file.String("Curset", "");

                // IndexOf gives -1 when the stored preset is not in the list, which leaves nothing
                // selected.
                comboBox1.SelectedIndex = comboBox1.Items.IndexOf(curpreset);
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            string x = "";

            if (InputStringForm.Show(LTF.Attribute, "", ref x, false, false, false))
            {
                // ';' is the separator in the stored list, so it must not appear inside a preset.
                x = x.Replace(';', ',');

                int index = comboBox1.Items.Add(x);

                comboBox1.SelectedIndex = index;
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            int index = comboBox1.SelectedIndex;

            if (index >= 0)
            {
                comboBox1.Items.RemoveAt(index);

                // After removing the last item, the new last item is selected; when the list
                // becomes empty, index drops to -1 and nothing is selected.
                if (index >= comboBox1.Items.Count)
                    index--;

                if (index >= 0)
                    comboBox1.SelectedIndex = index;
            }
        }

        private void button3_Click(object sender, EventArgs e)
        {
            using (UserConfig file = new UserConfig("CAM2D2", false, false))
            {
                string[] presets = new string[comboBox1.Items.Count];

                for (int i = 0; i < comboBox1.Items.Count; i++)
                {
                    presets[i] = comboBox1.Items[i].ToString();
                }

                string list = string.Join(";", presets);

                file["List"] = list;
                file["Curset"] = comboBox1.Text;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StartRapidsForm));
            this.comboBox1 = new ComboBox();
            this.label1 = new Label();
            this.button1 = new Button();
            this.button2 = new Button();
            this.button3 = new Button();
            this.SuspendLayout();
            // 
            // comboBox1
            // 
            this.comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox1, "comboBox1");
            this.comboBox1.Name = "comboBox1";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // button1
            // 
            this.button1.Image = Glyphs.stdbtn_add;
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Image = Glyphs.stdbtn_remove;
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new EventHandler(this.button2_Click);
            // 
            // button3
            // 
            this.button3.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new EventHandler(this.button3_Click);
            // 
            // StartRapidsForm
            // 
            this.AcceptButton = this.button3;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.button3;
            this.Controls.Add(this.button3);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBox1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StartRapidsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Shown += new EventHandler(this.StartRapidsForm_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
