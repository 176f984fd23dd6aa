/*
 * Wraps a list box of strings as a widget. Selection changes raise the change event, and
 * MultiSelect switches between single and extended multiple selection.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace GuppyGUI
{
    public class ListBox : Widget
    {
        System.Windows.Forms.ListBox list;

        public ListBox(CompositeWidget parent) : base(parent, new System.Windows.Forms.ListBox { Width = 120, Height = 100 })
        {
            list = (System.Windows.Forms.ListBox)NativeObject;
            list.SelectedIndexChanged += delegate { RaiseChanged(); };
        }

        public void Append(string s) { list.Items.Add(s); }
        public void Clear() { list.Items.Clear(); }
        /// <summary>
        /// Out-of-range indices, including -1 for no selection, are ignored instead of throwing.
        /// </summary>
        public void RemoveIndex(int i) { if (i >= 0 && i < list.Items.Count) list.Items.RemoveAt(i); }
        public int SelectedIndex { get { return list.SelectedIndex; } set { list.SelectedIndex = value; } }

        /// <summary>
        /// Copies the selection into a new list on each read, so callers may change it freely; the
        /// list is empty when nothing is selected.
        /// </summary>
        public List<int> SelectedIndices
        {
            get
            {
                List<int> res = new List<int>();
                foreach (int i in list.SelectedIndices)
                    res.Add(i);
                return res;
            }
        }

        public bool MultiSelect
        {
            // Only extended selection reads as true, so a box in any other mode reports false.
            get { return list.SelectionMode == SelectionMode.MultiExtended; }
            set { list.SelectionMode = value ? SelectionMode.MultiExtended : SelectionMode.One; }
        }
    }
}
