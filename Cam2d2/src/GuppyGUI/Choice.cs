/*
 * Wraps a drop-down list that accepts no typed text as a widget, with text items added by code and
 * each selection change reported through the widget's change event.
 */
using System.Windows.Forms;

namespace GuppyGUI
{
    /// <summary>
    /// A drop-down list of texts.
    /// </summary>
    public class Choice : Widget
    {
        ComboBox combo;

        public Choice(CompositeWidget parent) : base(parent, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 120 })
        {
            combo = (ComboBox)NativeObject;
            combo.SelectedIndexChanged += delegate { RaiseChanged(); };
        }

        public void Append(string s) { combo.Items.Add(s); }
        public void Clear() { combo.Items.Clear(); }
        /// <summary>
        /// An index out of range is ignored instead of throwing.
        /// </summary>
        public void RemoveIndex(int i) { if (i >= 0 && i < combo.Items.Count) combo.Items.RemoveAt(i); }
        public int Count { get { return combo.Items.Count; } }
        /// <summary>
        /// Gives null for an item that is not a string.
        /// </summary>
        public string this[int i] { get { return combo.Items[i] as string; } }
        public int SelectedIndex { get { return combo.SelectedIndex; } set { combo.SelectedIndex = value; } }
    }
}
