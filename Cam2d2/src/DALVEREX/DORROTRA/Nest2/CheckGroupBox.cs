/*
 * A UserControl that draws a group-box frame with a checkbox in its caption, where the checkbox
 * decides whether the other child controls are enabled. The states dictionary remembers each
 * child's Enabled value, so unchecking can disable everything and re-checking can put back what
 * was there before rather than enabling all. SaveStates takes the snapshots, SetEnabled restores
 * them and SetState overrides them one child at a time. The Load handler applies the initial
 * checked state once the designer's children exist, and every toggle raises CheckedChanged with
 * the group box as sender.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace DALVEREX.DORROTRA.Nest2
{
    /// <summary>
    /// Provides a modified GroupBox which can be disabled and enabled by a checkbox.
    /// </summary>
    [Designer ("System.Windows.Forms.Design.ParentControlDesigner, System.Design")]
    public class CheckGroupBox : UserControl
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.CheckBox checkBox1;

        // Holds the states of all child controls
        private Dictionary<Control, bool> states = new Dictionary<Control, bool>();

        /// <summary>
        /// At this point Controls holds only the checkbox, so the snapshot is empty; the Load
        /// handler takes it again.
        /// </summary>
        public CheckGroupBox()
        {
            InitializeComponent();

            // Save the current status for all child controls
            SaveStates();
        }

        /// <summary>
        /// Browsable and serialized so the caption can be set in the designer; OnTextChanged copies
        /// it onto the checkbox.
        /// </summary>
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get
            {
                return base.Text;
            }

            set
            {
                base.Text = value;
            }
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            checkBox1.Text = this.Text;
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaint(e);
            // The frame starts 6 pixels down, so its top edge runs behind the checkbox, which sits
            // at y 0 and is 17 high, and the checkbox serves as the caption.
            int yPos = 6;
            Rectangle boundingRect = new Rectangle(0, yPos, this.Width, this.Height - yPos);
            GroupBoxRenderer.DrawGroupBox(e.Graphics, boundingRect, GroupBoxState.Normal);
        }

        protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaintBackground(e);
        }

        [Browsable(true)]
        [DefaultValue(false)]
        public bool Checked
        {
            get
            {
                return this.checkBox1.Checked;
            }

            set
            {
                checkBox1.Checked = value;
            }
        }

        public delegate void CheckedChangedHandler(object sender, EventArgs e);
        public event CheckedChangedHandler CheckedChanged;

        /// <summary>
        /// Children are enabled or disabled before subscribers are notified, so handlers see them
        /// already updated.
        /// </summary>
        private void checkBox1_CheckedChanged_1(object sender, System.EventArgs e)
        {
            // If the box is checked, enable all controls else disable them
            if (checkBox1.Checked)
                SetEnabled();
            else
                SetDisabled();

            // Call the CheckedChanged event
            if (CheckedChanged != null)
                CheckedChanged (this, e);
        }

        /// <summary>
        /// The snapshot has to come before disabling; taken afterwards, it would record every child
        /// as disabled.
        /// </summary>
        private void SetDisabled()
        {
            // Saves the states before disabling all controls
            SaveStates();

            // Disable all child controls
            foreach (Control c in Controls)
            {
                if (c != checkBox1) c.Enabled = false;
            }
        }

        private void SetEnabled()
        {
            // Restore the states for all controls
            foreach (Control c in Controls)
            {
                if (c == checkBox1)
                    continue;

                // A child added since the last snapshot is missing from the dictionary;
                // re-snapshotting every child's current value first keeps the lookup below from
                // throwing.
                if (!states.ContainsKey(c))
                    SaveStates();

                c.Enabled = states[c];
            }
        }

        /// <summary>
        /// If GroupBox is disabled use this to override the saved state
        /// </summary>
        /// <param name="c"></param>
        /// <param name="enabled"></param>
        public void SetState(Control c, bool enabled)
        {
            // The indexer adds the entry or replaces it, so this value is what the next SetEnabled
            // applies to c.
            states[c] = enabled;
        }

        private void SaveStates()
        {
            states.Clear();

            foreach (Control c in Controls)
            {
                if (c != checkBox1)
                {
                    states[c] = c.Enabled;
                }
            }
        }

        private void CheckGroupBox_Load(object sender, System.EventArgs e)
        {
            // Count is zero when the constructor ran before any children were added, so the
            // snapshot is taken now.
            if (states.Count <= 0)
                SaveStates();

            if (checkBox1.Checked)
                SetEnabled();
            else
                SetDisabled();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Places the checkbox at the top left, hooks its CheckedChanged to the toggle handler, and
        /// hooks Load.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(10, 0);
            this.checkBox1.Name = "";
            this.checkBox1.Size = new System.Drawing.Size(80, 17);
            this.checkBox1.TabIndex = 0;
            this.checkBox1.Text = "";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged_1);
            // 
            // CheckGroupBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkBox1);
            this.Name = "";
            this.Size = new System.Drawing.Size(211, 131);
            this.Load += new System.EventHandler(this.CheckGroupBox_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
