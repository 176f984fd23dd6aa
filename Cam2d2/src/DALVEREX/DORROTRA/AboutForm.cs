/*
 * Shows an about dialog. The constructor builds the controls and then translates them. On Load,
 * the version and build-time labels are filled from CoreAPI. Clicking the release label opens
 * ChangeLogForm, button2 opens MessagesForm, and label5 and button1 start processes. The OK
 * button, or the Enter or Esc key, closes the dialog.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Drawing;

namespace DALVEREX.DORROTRA
{
/// <summary>
/// About dialog showing the version and build time, with links to the change log, the messages and
/// external help.
/// </summary>
public class AboutForm : System.Windows.Forms.Form
{
	/// <summary>
	/// Holds the ToolTip created in InitializeComponent, so Dispose releases it along with the
	/// form.
	/// </summary>
	private System.ComponentModel.IContainer components;
	private System.Windows.Forms.Button OkButton;
	private System.Windows.Forms.Label ReleaseLabel;
	private System.Windows.Forms.Label label4;
	private System.Windows.Forms.Label label5;
	private System.Windows.Forms.PictureBox pictureBox3;
	private System.Windows.Forms.Label lblBuildTime;
	private System.Windows.Forms.Label label14;
	private System.Windows.Forms.OpenFileDialog openFileDialog1;
    private ToolTip toolTip1;
    private Button button2;
    private Button button1;

	public AboutForm()
	{
		//
		// Required for Windows Form Designer support
		//
		InitializeComponent();
        
        // Translation runs after InitializeComponent so the resource texts already set are
        // replaced.
        Translator.TranslateForm(this, true);
    }


	protected override void Dispose( bool disposing ) 
	{
		if( disposing ) 
		{
			if (components != null) 
			{
				// Only runs on an explicit dispose; finalizer calls skip managed components.
				components.Dispose();
			}
		}
		base.Dispose( disposing );
	}

	private void AboutForm_Load(object sender, System.EventArgs e)
	{
		// Version text is set on load instead of at design time so it always matches the running
		// build.
		ReleaseLabel.Text = ad.ajm.jxu() + CoreAPI.VersionString;

		// Builds the text from a prefix, the short date, a separator and the long time, all taken
		// from the same CoreAPI.VersionDate value.
		lblBuildTime.Text = ad.ajm.ktg() + CoreAPI.VersionDate.ToShortDateString() +ad.ajm.dne() + CoreAPI.VersionDate.ToLongTimeString();

        // Enables button2 every time the form loads, whatever the designer set.
        button2.Enabled = true;
		
	}

	private void label5_Click(object sender, System.EventArgs e)
	{
		// Opens the target with the shell's default handler.
		System.Diagnostics.Process.Start(ad.ajm.kth());
	}

	private void OkButton_Click(object sender, System.EventArgs e)
	{
		// OkButton is also the AcceptButton and CancelButton and has DialogResult.Cancel, so Enter
		// and Esc close the form too.
		Close();
	}

    private void ReleaseLabel_Click(object sender, EventArgs e)
    {
		ChangeLogForm.Apply();
    }


    private void button1_Click(object sender, EventArgs e)
    {
		ChangeLogForm.Apply();
    }

    private void button2_Click(object sender, EventArgs e)
    {
		MessagesForm.Apply();
    }

    /// <summary>
    /// Wired to button1's Click in InitializeComponent.
    /// </summary>
    private void button1_Click_1(object sender, EventArgs e)
    {
		// Starts a file found under the program's bin folder.
		System.Diagnostics.Process.Start(CoreAPI.PathBin + ad.ajm.kti());
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// This method is required for Windows Form designer support.
    /// Do not change the method contents inside the source code editor. The Forms designer might
    /// not be able to load this method if it was changed manually.
    /// </summary>
    private void InitializeComponent()
	{
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutForm));
        this.OkButton = new System.Windows.Forms.Button();
        this.ReleaseLabel = new System.Windows.Forms.Label();
        this.label4 = new System.Windows.Forms.Label();
        this.label5 = new System.Windows.Forms.Label();
        this.pictureBox3 = new System.Windows.Forms.PictureBox();
        this.lblBuildTime = new System.Windows.Forms.Label();
        this.label14 = new System.Windows.Forms.Label();
        this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
        this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
        this.button2 = new System.Windows.Forms.Button();
        this.button1 = new System.Windows.Forms.Button();
        ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
        this.SuspendLayout();
        // 
        // OkButton
        // 
        resources.ApplyResources(this.OkButton, "OkButton");
        this.OkButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.OkButton.Name = "OkButton";
        this.OkButton.UseVisualStyleBackColor = true;
        this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
        // 
        // ReleaseLabel
        // 
        this.ReleaseLabel.Cursor = System.Windows.Forms.Cursors.Hand;
        resources.ApplyResources(this.ReleaseLabel, "ReleaseLabel");
        this.ReleaseLabel.ForeColor = System.Drawing.Color.Blue;
        this.ReleaseLabel.Name = "ReleaseLabel";
        this.toolTip1.SetToolTip(this.ReleaseLabel, resources.GetString("ReleaseLabel.ToolTip"));
        this.ReleaseLabel.Click += new System.EventHandler(this.ReleaseLabel_Click);
        // 
        // label4
        // 
        resources.ApplyResources(this.label4, "label4");
        this.label4.Name = "label4";
        // 
        // label5
        // 
        this.label5.Cursor = System.Windows.Forms.Cursors.Hand;
        resources.ApplyResources(this.label5, "label5");
        this.label5.ForeColor = System.Drawing.Color.Blue;
        this.label5.Name = "label5";
        this.label5.Click += new System.EventHandler(this.label5_Click);
        // 
        // pictureBox3
        // 
        this.pictureBox3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
        this.pictureBox3.Image = global::DALVEREX.DORROTRA.Glyphs.about_igemslogo;
        resources.ApplyResources(this.pictureBox3, "pictureBox3");
        this.pictureBox3.Name = "pictureBox3";
        this.pictureBox3.TabStop = false;
        // 
        // lblBuildTime
        // 
        resources.ApplyResources(this.lblBuildTime, "lblBuildTime");
        this.lblBuildTime.Name = "lblBuildTime";
        // 
        // label14
        // 
        resources.ApplyResources(this.label14, "label14");
        this.label14.Name = "label14";
        // 
        // openFileDialog1
        // 
        this.openFileDialog1.FileName = "openFileDialog1";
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
        this.toolTip1.SetToolTip(this.button1, resources.GetString("button1.ToolTip"));
        this.button1.UseVisualStyleBackColor = true;
        this.button1.Click += new System.EventHandler(this.button1_Click_1);
        // 
        // AboutForm
        // 
        this.AcceptButton = this.OkButton;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.OkButton;
        this.Controls.Add(this.button1);
        this.Controls.Add(this.button2);
        this.Controls.Add(this.label14);
        this.Controls.Add(this.OkButton);
        this.Controls.Add(this.ReleaseLabel);
        this.Controls.Add(this.label5);
        this.Controls.Add(this.lblBuildTime);
        this.Controls.Add(this.label4);
        this.Controls.Add(this.pictureBox3);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "AboutForm";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.Load += new System.EventHandler(this.AboutForm_Load);
        ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
        this.ResumeLayout(false);

    }
    #endregion
}
}
