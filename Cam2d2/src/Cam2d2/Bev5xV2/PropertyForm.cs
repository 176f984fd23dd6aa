/*
 * Shows any object's properties in a PropertyGrid under a given caption, with the form translated
 * and tied to a help id.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Immutable;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot;
using Entity = devDept.Eyeshot.Entities.Entity;
using Quad = devDept.Eyeshot.Entities.Quad;
using DALVEREX;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace Cam2d2.Bev5xV2
{
  public class PropertyForm : System.Windows.Forms.Form, DALVEREX.DORROTRA.IHelpIDOverride
        {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PropertyGrid propertyGrid1;

        public PropertyForm(object obj,string caption)
        {
            InitializeComponent();
            DALVEREX.DORROTRA.Translator.TranslateForm(this, true);
            propertyGrid1.SelectedObject=obj;
            // The caption is assigned after TranslateForm, so it is the title shown.
            Text = caption;
        }

        public string HelpID => LTF.MachineCode_MachineTab_NonModelessForms_PropertyForm;

        /// <summary>
        /// Disposes the designer components container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyForm));
            this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this.SuspendLayout();

            resources.ApplyResources(this.propertyGrid1, "propertyGrid1");
            this.propertyGrid1.Name = "propertyGrid1";

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.propertyGrid1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PropertyForm";
            this.ResumeLayout(false);
        }
    }
}
