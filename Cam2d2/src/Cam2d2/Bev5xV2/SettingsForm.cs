/*
 * Runs a settings dialog that loads the viewport and main window's display state into its controls
 * on Shown, and pushes most edits straight back through per-control handlers. Loading the controls
 * fires those same handlers, so the background is reapplied several times while the dialog opens.
 * The two background radios and the Gradient box share one handler. The Cancel handler uses only
 * isdark, captured on Shown. Display tolerance takes effect only through button3, which
 * regenerates and recompiles curve, Brep and surface entities, and button4 toggles normals.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Imaging;
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Eyeshot.Control;
using MySqlConnector;
using System.Management;
using Ionic.Zip;
using Microsoft.VisualBasic;
using System.Security.Principal;
using DALVEREX.DORROTRA;
using Newtonsoft.Json;
using Microsoft.Win32;
using static System.Resources.ResXFileRef;
using System.Runtime;

namespace Cam2d2.Bev5xV2
{
    /// <summary>
    /// Dialog edits display settings live on the viewport and main window. OK persists only
    /// background choices, and Cancel reverts only the background.
    /// </summary>
    public class SettingsForm : Form, IHelpIDOverride
    {
        /// <summary>
        /// Background state captured when the dialog is shown; Cancel restores it.
        /// </summary>
        bool isdark = false;




        /// <summary>
        /// Fixed help topic key for IHelpIDOverride, the same for every instance.
        /// </summary>
        public string HelpID { get { return @"Preferences"; } }


        public SettingsForm()
        {
            // Creates and wires every control, so the translation call that follows runs on a
            // fully populated form.
            InitializeComponent();
            Translator.TranslateForm(this, true);


        }



        /// <summary>
        /// OK writes Gradient and IsDark to the "Appearance" config and reapplies the background.
        /// Shading, transparency and tolerance are not written here.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            // Gradient is stored whichever radio is chosen. The using block disposes the config
            // only after both keys are set. This handler still runs when Enter triggers OK through
            // AcceptButton.
            using (UserConfig uc = new UserConfig("Appearance", false, false))
            {
                uc["Gradient"] = Gradient.Checked;
                // radioButton1 is the light choice, and the else branch means radioButton2 is
                // checked and IsDark is stored as true.
                if (radioButton1.Checked)
                {

                    BevAPI.SetLight(Gradient.Checked);
                    uc["IsDark"] = false;
                }
                else
                {
                    BevAPI.SetDark(Gradient.Checked);
                    uc["IsDark"] = true;
                }
            }
        }

        private void SettingsForm_Shown(object sender, EventArgs e)
        {
            // Setting these controls fires their change handlers, so the viewport and window are
            // reassigned their current values while the dialog opens.
            isdark = BevAPI.IsDarkBackground;
            // isdark is read first because each of these three sets fires the shared handler. For
            // a dark background, setting Gradient calls SetLight while radioButton1 still holds
            // its designer default. Unchecking radioButton1 then calls SetDark, and checking
            // radioButton2 calls SetDark again.
            Gradient.Checked = BevAPI.IsGradientBackground;
            radioButton1.Checked = !isdark;
            radioButton2.Checked = isdark;
            // The Shading list index is used directly as the display mode value, so the four list
            // items must stay in the enum's order.
            Shading.SelectedIndex = (int)BevAPI.Viewport.ActiveViewport.DisplayMode;
            Transparent.Checked = BevAPI.MainForm.IsTransparent;
            // Set explicitly because the Transparent handler runs only when Checked actually
            // changes, which it does not if it already matches.
            Transparency.Enabled = Transparent.Checked;
            // The track bar allows 1..254; a stored transparency outside that range makes this
            // assignment throw.
            Transparency.Value = BevAPI.MainForm.Transparency;
            // Only shows the current deviation. The box has no change handler, so edits do nothing
            // until button3 is clicked.
            DisplayTolerance.Value = BevAPI.Viewport.GetVisualRefinementDeviation();
        }

        /// <summary>
        /// Shared by both radio buttons and the Gradient box, so any of them reapplies the
        /// background at once as a preview.
        /// </summary>
        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
            // Switching radios unchecks one and checks the other, so this runs twice per switch
            // with the same outcome. Toggling Gradient runs it once with the current radio.
            if (radioButton1.Checked)
            {
                BevAPI.SetLight(Gradient.Checked);
            }
            else
            {
                BevAPI.SetDark(Gradient.Checked);
            }
        }

        /// <summary>
        /// Cancel restores the background captured on Shown. Shading, transparency and normals
        /// changes made meanwhile stay in effect.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            // Only the light or dark choice comes from isdark. Gradient is taken from the box as
            // it stands now.
            if (isdark)
            {
                BevAPI.SetDark(Gradient.Checked);
            }
            else
            {
                BevAPI.SetLight(Gradient.Checked);
            }
        }

        private void Shading_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Casts through byte; this relies on the index matching the enum order, as noted in
            // Shown.
            BevAPI.Viewport.ActiveViewport.DisplayMode = (displayType)(byte)Shading.SelectedIndex;
            BevAPI.Invalidate();
        }

        private void Transparency_ValueChanged(object sender, EventArgs e)
        {
            BevAPI.MainForm.Transparency = Transparency.Value;
            // Reasserts transparency only when enabled, so dragging the slider while unchecked
            // stores the level without turning transparency on.
            if (Transparent.Checked)
            {
                BevAPI.MainForm.IsTransparent = true;
            }
        }

        private void Transparent_CheckedChanged(object sender, EventArgs e)
        {
            // Unchecking turns transparency off and greys out the slider, while the stored level
            // in MainForm.Transparency is kept.
            BevAPI.MainForm.IsTransparent = Transparent.Checked;
            Transparency.Enabled = Transparent.Checked;
        }

        private void button3_Click(object sender, EventArgs e)
        {
            new RegenOptions()
            {
                Async = false
            };
            // Only curves, Breps and surfaces are retessellated with the new deviation; other
            // entity types keep their current tessellation.
            var rp = new RegenParams(DisplayTolerance.Value, BevAPI.Viewport);
            // Built once and reused for every entity in the loop.
            var curvecp = new CompileParams(BevAPI.Viewport);
            foreach (var ent in BevAPI.Viewport.Entities)
            {
                if (ent is ICurve || ent is Brep || ent is Surface)
                {
                    // Regen runs with the new deviation and then Compile rebuilds the graphics, so
                    // both calls are needed and must stay in this order.
                    ent.RegenMode = regenType.CompileOnly;
                    ent.Regen(rp);
                    ent.Compile(curvecp);

                }


            }
            // A single redraw after all entities are rebuilt, rather than one per entity.
            BevAPI.Invalidate();
        }

        private void button4_Click(object sender, EventArgs e)
        {
            // Toggles the current state rather than reading a control, so each click flips normals
            // on or off.
            BevAPI.Viewport.ShowNormals = !BevAPI.Viewport.ShowNormals;
            BevAPI.Invalidate();
        }

        /// <summary>
        /// InitializeComponent never assigns this, so it stays null and Dispose skips it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radioButton2;
        private System.Windows.Forms.RadioButton radioButton1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.ComboBox Shading;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TrackBar Transparency;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.CheckBox Transparent;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Button button3;
        private DALVEREX.DORROTRA.UniEdit DisplayTolerance;
        private System.Windows.Forms.CheckBox Gradient;
        private System.Windows.Forms.Button button4;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds every control from localized resources and wires the handlers, with Gradient and
        /// both radios sharing radioButton1_CheckedChanged. The track bar's 1..254 range is set
        /// inside BeginInit/EndInit. Layout stays suspended until the end. AcceptButton and
        /// CancelButton map Enter and Esc to button1 and button2, so their Click handlers run
        /// before the dialog closes with OK or Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsForm));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.button4 = new System.Windows.Forms.Button();
            this.Gradient = new System.Windows.Forms.CheckBox();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.Shading = new System.Windows.Forms.ComboBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.Transparency = new System.Windows.Forms.TrackBar();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.Transparent = new System.Windows.Forms.CheckBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.button3 = new System.Windows.Forms.Button();
            this.DisplayTolerance = new DALVEREX.DORROTRA.UniEdit();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Transparency)).BeginInit();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.Gradient);
            this.groupBox1.Controls.Add(this.radioButton2);
            this.groupBox1.Controls.Add(this.radioButton1);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // button4
            // 
            resources.ApplyResources(this.button4, "button4");
            this.button4.Name = "button4";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // Gradient
            // 
            resources.ApplyResources(this.Gradient, "Gradient");
            this.Gradient.Checked = true;
            this.Gradient.CheckState = System.Windows.Forms.CheckState.Checked;
            this.Gradient.Name = "Gradient";
            this.Gradient.UseVisualStyleBackColor = true;
            this.Gradient.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // radioButton2
            // 
            resources.ApplyResources(this.radioButton2, "radioButton2");
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.UseVisualStyleBackColor = true;
            this.radioButton2.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // radioButton1
            // 
            resources.ApplyResources(this.radioButton1, "radioButton1");
            this.radioButton1.Checked = true;
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.TabStop = true;
            this.radioButton1.UseVisualStyleBackColor = true;
            this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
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
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // Shading
            // 
            this.Shading.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Shading.FormattingEnabled = true;
            this.Shading.Items.AddRange(new object[] {
            resources.GetString("Shading.Items"),
            resources.GetString("Shading.Items1"),
            resources.GetString("Shading.Items2"),
            resources.GetString("Shading.Items3")});
            resources.ApplyResources(this.Shading, "Shading");
            this.Shading.Name = "Shading";
            this.Shading.SelectedIndexChanged += new System.EventHandler(this.Shading_SelectedIndexChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.Shading);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // Transparency
            // 
            resources.ApplyResources(this.Transparency, "Transparency");
            this.Transparency.LargeChange = 10;
            this.Transparency.Maximum = 254;
            this.Transparency.Minimum = 1;
            this.Transparency.Name = "Transparency";
            this.Transparency.TickFrequency = 10;
            this.Transparency.TickStyle = System.Windows.Forms.TickStyle.None;
            this.Transparency.Value = 1;
            this.Transparency.ValueChanged += new System.EventHandler(this.Transparency_ValueChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.Transparent);
            this.groupBox3.Controls.Add(this.Transparency);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // Transparent
            // 
            resources.ApplyResources(this.Transparent, "Transparent");
            this.Transparent.Name = "Transparent";
            this.Transparent.UseVisualStyleBackColor = true;
            this.Transparent.CheckedChanged += new System.EventHandler(this.Transparent_CheckedChanged);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.button3);
            this.groupBox4.Controls.Add(this.DisplayTolerance);
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // button3
            // 
            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // DisplayTolerance
            // 
            this.DisplayTolerance.DecimalPlaces = 4;
            this.DisplayTolerance.DefaultColor = System.Drawing.Color.Blue;
            this.DisplayTolerance.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.DisplayTolerance.EditValue = 0.1D;
            resources.ApplyResources(this.DisplayTolerance, "DisplayTolerance");
            this.DisplayTolerance.MinValue = 0.001D;
            this.DisplayTolerance.MinValueEnabled = true;
            this.DisplayTolerance.Name = "DisplayTolerance";
            this.DisplayTolerance.SuffixMode = true;
            this.DisplayTolerance.TextBackColor = System.Drawing.SystemColors.Window;
            this.DisplayTolerance.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.DisplayTolerance.USDecimalPlaces = 5;
            this.DisplayTolerance.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.DisplayTolerance.Value = 0.1D;
            // 
            // SettingsForm
            // 
            this.AcceptButton = this.button1;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.Controls.Add(this.button4);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Shown += new System.EventHandler(this.SettingsForm_Shown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.Transparency)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
