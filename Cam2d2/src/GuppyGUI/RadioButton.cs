/*
 * Wraps an auto-sized radio button as a widget. Check changes raise the change event, and Button
 * switches between the round mark and a push-button look.
 */
using System.Windows.Forms;

namespace GuppyGUI
{
    public class RadioButton : Widget
    {
        System.Windows.Forms.RadioButton radio;

        public RadioButton(CompositeWidget parent, string caption) : base(parent, new System.Windows.Forms.RadioButton())
        {
            radio = (System.Windows.Forms.RadioButton)NativeObject;
            radio.Text = caption;
            radio.AutoSize = true;
            // CheckedChanged fires both when this button becomes checked and when another in its
            // container unchecks it, so one switch gives two events across a group.
            radio.CheckedChanged += delegate { RaiseChanged(); };
        }

        public string Caption { get { return radio.Text; } set { radio.Text = value; Relayout(); } }
        public bool Checked { get { return radio.Checked; } set { radio.Checked = value; } }

        public bool Button
        {
            get { return radio.Appearance == Appearance.Button; }
            set { radio.Appearance = value ? Appearance.Button : Appearance.Normal; }
        }
    }
}
