/*
 * Wraps a drop-down list in a user control for picking one of three compensation settings, and
 * re-raises the list's selection change as this control's own event. The constructor adds the
 * three items in a fixed order, and SelectedCompensation maps between that index order and the
 * Compensation values, so the item order and both mappings must change together.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using DALVEREX.DORROTRA;

namespace Cam2d2
{
    /// <summary>
    /// Summary description for CompensationCombo.
    /// </summary>
    public class CompensationCombo : UserControl
    {
        #region Public Constructors

        public CompensationCombo()
        {
            InitializeComponent();
            comboBox1.Items.Clear();
            comboBox1.Items.Add(LTF.ToolOnLeft);
            comboBox1.Items.Add(LTF.ToolOnRight);
            comboBox1.Items.Add(LTF.NoCompensation);
            // This raises the inner list's change event, but nobody outside can have subscribed
            // during construction, so no one sees it.
            comboBox1.SelectedIndex = 0;
        }

        #endregion Public Constructors
        #region Private Fields

        private IContainer components;

        private ComboBox comboBox1;

        #endregion Private Fields
        #region Public Events

        /// <summary>
        /// Raised by FireSelectedIndexChangedEvent on every selection change of the inner list,
        /// including changes made through the SelectedCompensation setter.
        /// </summary>
        [Category("Property Changed")]
        [Description("Fires when the selected index of the combobox changes")]
        public event System.EventHandler SelectedIndexChanged;

        #endregion Public Events
        #region Public Properties

        public Compensation SelectedCompensation
        {
            get
            {
                // Index 0 and any other index, including -1 when nothing is selected, read as
                // ToolOnLeft.
                if (comboBox1.SelectedIndex == 1)
                    return Compensation.ToolOnRight;
                else if (comboBox1.SelectedIndex == 2)
                    return Compensation.Off;
                else
                    return Compensation.ToolOnLeft;
            }
            set
            {
                // A value matching none of the three cases leaves the current selection as it is.
                if (value == Compensation.ToolOnLeft)
                    comboBox1.SelectedIndex = 0;
                else if (value == Compensation.ToolOnRight)
                    comboBox1.SelectedIndex = 1;
                else if (value == Compensation.Off)
                    comboBox1.SelectedIndex = 2;
            }
        }
        #endregion Public Properties
        #region Public Methods

        /// <summary>
        /// Fire the selectedindexchanged event
        /// </summary>
        /// <param name="e"></param>
        public void FireSelectedIndexChangedEvent(System.EventArgs e)
        {
            // The null check skips raising the event when no handler is attached.
            if (SelectedIndexChanged != null)
                SelectedIndexChanged(this, e);
        }

        #endregion Public Methods
        #region Protected Methods

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it may still be null here.
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        #endregion Protected Methods
        #region Private Methods

        /// <summary>
        /// Passes the inner event args on unchanged, with this control as the sender.
        /// </summary>
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            FireSelectedIndexChangedEvent(e);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            comboBox1 = new System.Windows.Forms.ComboBox();
            SuspendLayout();
            // 
            // comboBox1
            // 
            comboBox1.Dock = System.Windows.Forms.DockStyle.Top;
            comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBox1.FormattingEnabled = true;
            comboBox1.Location = new System.Drawing.Point(0, 0);
            comboBox1.Name = "comboBox1";
            comboBox1.Size = new System.Drawing.Size(141, 21);
            comboBox1.TabIndex = 0;
            comboBox1.SelectedIndexChanged += new System.EventHandler(comboBox1_SelectedIndexChanged);
            // 
            // CompensationCombo
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(comboBox1);
            Name = ad.ajm.hdl();
            Size = new System.Drawing.Size(141, 21);
            ResumeLayout(false);
        }

        #endregion Private Methods
    }
}
