/*
 * Dialog for object snapping settings stored in BevAPI. The constructor copies the global on/off
 * switch and each SnapEnum flag into checkboxes. OKBtn_Click writes them back. Cancel writes
 * nothing, so the globals change only through OK, and the OK button doubles as AcceptButton.
 */
using DALVEREX.DORROTRA;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Cam2d2.Bev5xV2
{
    public class ObjectSnapForm : Form, IHelpIDOverride
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox SnapGroup;
        private System.Windows.Forms.CheckBox SnapCheckbox;
        private System.Windows.Forms.PictureBox pictureBox7;
        private System.Windows.Forms.CheckBox Quadrant;
        private System.Windows.Forms.CheckBox Center;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.CheckBox Projected;
        private System.Windows.Forms.CheckBox MidPoint;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.PictureBox pictureBox4;
        private System.Windows.Forms.CheckBox EndPoint;
        private System.Windows.Forms.Button CancelBtn;
        private System.Windows.Forms.Button OKBtn;

        /// <summary>
        /// Help topic ID for this dialog, exposed through IHelpIDOverride.
        /// </summary>
        public string HelpID => Help.HelpID.ObjectSnap;

        /// <summary>
        /// Translation runs after the controls exist and before their states are set.
        /// </summary>
        public ObjectSnapForm()
        {
            this.InitializeComponent();
            Translator.TranslateForm(this, true);
            this.SnapCheckbox.Checked = BevAPI.UseObjectSnap;
            this.EndPoint.Checked = BevAPI.ObjectSnap.HasFlag(SnapEnum.Endpoint);
            this.MidPoint.Checked = BevAPI.ObjectSnap.HasFlag(SnapEnum.Midpoint);
            this.Center.Checked = BevAPI.ObjectSnap.HasFlag(SnapEnum.Center);
            this.Projected.Checked = BevAPI.ObjectSnap.HasFlag(SnapEnum.Projected);
            this.Quadrant.Checked = BevAPI.ObjectSnap.HasFlag(SnapEnum.Quadrant);
        }

        /// <summary>
        /// Sets BevAPI.ObjectSnap to exactly the checked set of flags, with no merging into the
        /// earlier value.
        /// </summary>
        private void OKBtn_Click(object sender, EventArgs e)
        {
            BevAPI.UseObjectSnap = this.SnapCheckbox.Checked;
            // Clears the flags first, so an unchecked box removes its flag.
            BevAPI.ObjectSnap = SnapEnum.None;
            if (this.EndPoint.Checked)
            {
                BevAPI.ObjectSnap |= SnapEnum.Endpoint;
            }
            if (this.MidPoint.Checked)
            {
                BevAPI.ObjectSnap |= SnapEnum.Midpoint;
            }
            if (this.Center.Checked)
            {
                BevAPI.ObjectSnap |= SnapEnum.Center;
            }
            if (this.Projected.Checked)
            {
                BevAPI.ObjectSnap |= SnapEnum.Projected;
            }
            if (this.Quadrant.Checked)
            {
                BevAPI.ObjectSnap |= SnapEnum.Quadrant;
            }
        }

        /// <summary>
        /// Disposes the designer's component container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-built layout. Texts and positions come from the form's resources, and OKBtn's
        /// Click runs OKBtn_Click.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Cam2d2.Bev5xV2.ObjectSnapForm));
            this.SnapGroup = new System.Windows.Forms.GroupBox();
            this.SnapCheckbox = new System.Windows.Forms.CheckBox();
            this.pictureBox7 = new System.Windows.Forms.PictureBox();
            this.Quadrant = new System.Windows.Forms.CheckBox();
            this.Center = new System.Windows.Forms.CheckBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.Projected = new System.Windows.Forms.CheckBox();
            this.MidPoint = new System.Windows.Forms.CheckBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.pictureBox4 = new System.Windows.Forms.PictureBox();
            this.EndPoint = new System.Windows.Forms.CheckBox();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.OKBtn = new System.Windows.Forms.Button();
            this.SnapGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
            this.SuspendLayout();
            // 
            // SnapGroup
            // 
            this.SnapGroup.Controls.Add(this.SnapCheckbox);
            this.SnapGroup.Controls.Add(this.pictureBox7);
            this.SnapGroup.Controls.Add(this.Quadrant);
            this.SnapGroup.Controls.Add(this.Center);
            this.SnapGroup.Controls.Add(this.pictureBox1);
            this.SnapGroup.Controls.Add(this.Projected);
            this.SnapGroup.Controls.Add(this.MidPoint);
            this.SnapGroup.Controls.Add(this.pictureBox2);
            this.SnapGroup.Controls.Add(this.pictureBox3);
            this.SnapGroup.Controls.Add(this.pictureBox4);
            this.SnapGroup.Controls.Add(this.EndPoint);
            resources.ApplyResources(this.SnapGroup, "SnapGroup");
            this.SnapGroup.Name = "SnapGroup";
            this.SnapGroup.TabStop = false;
            // 
            // SnapCheckbox
            // 
            resources.ApplyResources(this.SnapCheckbox, "SnapCheckbox");
            this.SnapCheckbox.Name = "SnapCheckbox";
            this.SnapCheckbox.UseVisualStyleBackColor = true;
            // 
            // pictureBox7
            // 
            resources.ApplyResources(this.pictureBox7, "pictureBox7");
            this.pictureBox7.Image = Glyphs.snap_quadrant;
            this.pictureBox7.Name = "pictureBox7";
            this.pictureBox7.TabStop = false;
            // 
            // Quadrant
            // 
            resources.ApplyResources(this.Quadrant, "Quadrant");
            this.Quadrant.Name = "Quadrant";
            this.Quadrant.UseVisualStyleBackColor = true;
            // 
            // Center
            // 
            resources.ApplyResources(this.Center, "Center");
            this.Center.Name = "Center";
            this.Center.UseVisualStyleBackColor = true;
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Image = Glyphs.snap_perpendicular;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // Projected
            // 
            resources.ApplyResources(this.Projected, "Projected");
            this.Projected.Name = "Projected";
            this.Projected.UseVisualStyleBackColor = true;
            // 
            // MidPoint
            // 
            resources.ApplyResources(this.MidPoint, "MidPoint");
            this.MidPoint.Name = "MidPoint";
            this.MidPoint.UseVisualStyleBackColor = true;
            // 
            // pictureBox2
            // 
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Image = Glyphs.snap_endpoint;
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // pictureBox3
            // 
            resources.ApplyResources(this.pictureBox3, "pictureBox3");
            this.pictureBox3.Image = Glyphs.snap_midpoint;
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.TabStop = false;
            // 
            // pictureBox4
            // 
            resources.ApplyResources(this.pictureBox4, "pictureBox4");
            this.pictureBox4.Image = Glyphs.snap_center;
            this.pictureBox4.Name = "pictureBox4";
            this.pictureBox4.TabStop = false;
            // 
            // EndPoint
            // 
            resources.ApplyResources(this.EndPoint, "EndPoint");
            this.EndPoint.Name = "EndPoint";
            this.EndPoint.UseVisualStyleBackColor = true;
            // 
            // CancelBtn
            // 
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.CancelBtn, "CancelBtn");
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.UseVisualStyleBackColor = true;
            // 
            // OKBtn
            // 
            this.OKBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.OKBtn, "OKBtn");
            this.OKBtn.Name = "OKBtn";
            this.OKBtn.UseVisualStyleBackColor = true;
            this.OKBtn.Click += new System.EventHandler(this.OKBtn_Click);
            // 
            // ObjectSnapForm
            // 
            this.AcceptButton = this.OKBtn;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CancelBtn;
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.OKBtn);
            this.Controls.Add(this.SnapGroup);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ObjectSnapForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SnapGroup.ResumeLayout(false);
            this.SnapGroup.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
