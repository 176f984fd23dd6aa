using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	public class AttributeForm : Form
	{
		private IContainer components;

		private Button button4;

		private Button button3;

		private Button button2;

		private Button button1;

		private ComboBox comboBox1;
		private string selected = "";

		public AttributeForm()
		{
			InitializeComponent();
			Translator.TranslateForm(this, true);
		}

		public static bool SelectAttribute(ref string name)
		{
			using (AttributeForm attributeForm = new AttributeForm())
			{
				attributeForm.selected = name;
				if (attributeForm.ShowDialog() == DialogResult.OK)
				{
					name = attributeForm.selected;
					return true;
				}
				return false;
			}
		}


		private void AttributeForm_Shown(object sender, EventArgs e)
		{
			comboBox1.Items.Clear();
			var file = CoreAPI.PathShared + "attribute.txt";
			List<String> attributes = new List<string>();
			if (File.Exists(file))
				attributes = new List<String>(File.ReadAllLines(file));
			foreach (String abc in attributes)
			{
				string a = abc.Trim();
				if (a != "")
					comboBox1.Items.Add(a);
			}
            if (comboBox1.Items.IndexOf(this.selected) >= 0)
			{
				comboBox1.SelectedIndex = comboBox1.Items.IndexOf(selected);
			}
			else
			{
				using (UserConfig usrConfig = new UserConfig("Cam2d", false, false))
				{
					string currAttr = usrConfig.String("Attribute", "");
					comboBox1.SelectedIndex = comboBox1.Items.IndexOf(currAttr);
				}
			}
			if(comboBox1.SelectedIndex < 0 && comboBox1.Items.Count > 0)
			{ 
				comboBox1.SelectedIndex = 0;
			}
		}

		private void button3_Click(object sender, EventArgs e)
		{
			if (comboBox1.Items.Count > 0)
			{
				using (UserConfig usrConfig = new UserConfig("Cam2d", false, false))
				{
					usrConfig["Attribute"] = comboBox1.Text;
				}
				selected = comboBox1.Text;
			}
			else
			{
				this.DialogResult = DialogResult.None;
            }
        }

		private void AttributeForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			string file = CoreAPI.PathShared + "attribute.txt";
			var Lines = new List<string>();
			for(int i = 0; i < comboBox1.Items.Count; i++)
			{
				Lines.Add(comboBox1.Items[i].ToString());
			}
			try
			{
				File.WriteAllLines(file, Lines.ToArray());

			}
			catch
			{

			}
		}
		private void button1_Click(object sender, EventArgs e)
		{
			string attributeName = "";
			bool showEnterBox = InputStringForm.Show(DALVEREX.DORROTRA.LTF.Attribute, "", ref attributeName, false, false, false);
			if (showEnterBox)
			{
				attributeName = attributeName.Trim();
				if (attributeName == "") return;
				int ind = comboBox1.Items.Add(attributeName);
				comboBox1.SelectedIndex = ind;
			}
		}

		private void button2_Click(object sender, EventArgs e)
		{
			var i = comboBox1.SelectedIndex;
			if (i >= 0)
			{
				comboBox1.Items.RemoveAt(i);
				if (i >= comboBox1.Items.Count)
				i--;
				if (i >= 0)
					comboBox1.SelectedIndex = i;
			}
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
			ComponentResourceManager resources = new ComponentResourceManager(typeof(AttributeForm));
			this.button4 = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.button1 = new System.Windows.Forms.Button();
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// button4
			// 
			this.button4.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.button4, "button4");
			this.button4.Name = "button4";
			this.button4.UseVisualStyleBackColor = true;
			// 
			// button3
			// 
			this.button3.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.button3, "button3");
			this.button3.Name = "button3";
			this.button3.UseVisualStyleBackColor = true;
			this.button3.Click += new System.EventHandler(this.button3_Click);
			// 
			// button2
			// 
			resources.ApplyResources(this.button2, "button2");
			this.button2.Name = "button2";
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// button1
			// 
			resources.ApplyResources(this.button1, "button1");
			this.button1.Name = "button1";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// comboBox1
			// 
			this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox1.FormattingEnabled = true;
			resources.ApplyResources(this.comboBox1, "comboBox1");
			this.comboBox1.Name = "comboBox1";
			// 
			// AttributeForm
			// 
			this.AcceptButton = this.button3;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.button4;
			this.Controls.Add(this.button4);
			this.Controls.Add(this.button3);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.comboBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AttributeForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AttributeForm_FormClosing);
			this.Shown += new System.EventHandler(this.AttributeForm_Shown);
			this.ResumeLayout(false);
		}
	}
}
