/*
 * Shows a modal dialog that lists the viewport's layers, each checked when the layer is visible,
 * and switches a layer's visibility as its item is checked or unchecked. ShowLayerForm sets the
 * current command and opens the dialog. The Load handler fills the list from vp.Layers, and the
 * ItemCheck handler writes back to those same layer objects, then redraws.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using DALVEREX.DORROTRA;

namespace Cam2d2.Bev5xV2
{
    public class LayerForm : Form,IHelpIDOverride
    {
        public string HelpID => ADF.PartLayerMenu;

        Bev5xViewport vp;

        private IContainer components;
        private Panel panel1;
        private Button button6;
        private Button btnErase;
        private Button button3;
        private CheckedListBox checkedListBox1;

        public LayerForm()
        {
            InitializeComponent();
            Translator.TranslateForm(this, true);
            // The viewport is captured once here, so both the load and check handlers act on the
            // viewport that was active when the dialog was created.
            vp = BevAPI.Viewport;
        }

        private void LayerForm_Load(object sender, EventArgs e)
        {
            // Items are stored as layer names, with each check state matching the layer's current
            // visibility.
            foreach (var item in vp.Layers)
            {
                checkedListBox1.Items.Add(item.Name, item.Visible);
            }
        }


        [Command("Layer")]
        public static void ShowLayerForm()
        {
            BevAPI.SetCommand(LTF.Layer);
            // The using block disposes the dialog after ShowDialog returns, because a form shown
            // modally is not disposed when it closes.
            using (var dlg = new LayerForm())
                dlg.ShowDialog();
        }

        private void checkedListBox1_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            int index = e.Index;
            if (index < 0)
                return;
            // The item text is used as the key for a layer lookup, so list entries must match
            // layer names exactly.
            string s = checkedListBox1.Items[index] as string;

            vp.Layers.TryGetValue(s, out devDept.Eyeshot.Layer l);
            // ItemCheck fires before the check state changes, so e.NewValue is read instead of the
            // list's own state.
            l.Visible = (e.NewValue == CheckState.Checked);
            // Invalidate requests a repaint, so the visibility change shows in the viewport while
            // the dialog is still open.
            vp.Invalidate();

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LayerForm));
            this.panel1 = new Panel();
            this.button6 = new Button();
            this.btnErase = new Button();
            this.button3 = new Button();
            this.checkedListBox1 = new CheckedListBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            this.panel1.Controls.Add(this.button6);
            this.panel1.Controls.Add(this.btnErase);
            this.panel1.Controls.Add(this.button3);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            resources.ApplyResources(this.button6, "button6");
            this.button6.DialogResult = DialogResult.Cancel;
            this.button6.Name = "button6";
            this.button6.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.btnErase, "btnErase");
            this.btnErase.Image = StdBtnIcons.Remove;
            this.btnErase.Name = "btnErase";
            this.btnErase.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.button3, "button3");
            this.button3.Image = StdBtnIcons.Add;
            this.button3.Name = "button3";
            this.button3.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.checkedListBox1, "checkedListBox1");
            this.checkedListBox1.FormattingEnabled = true;
            this.checkedListBox1.Name = "checkedListBox1";
            this.checkedListBox1.ItemCheck += new ItemCheckEventHandler(this.checkedListBox1_ItemCheck);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.checkedListBox1);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LayerForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new EventHandler(this.LayerForm_Load);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
