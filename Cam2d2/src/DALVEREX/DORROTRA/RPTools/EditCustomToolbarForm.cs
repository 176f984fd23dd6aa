/*
 * Shows the toolbar's buttons in a list that can be reordered and pruned without touching the
 * toolbar itself. The items are the button controls themselves, displayed by their Caption
 * property. Apply runs the dialog and hands back the remaining buttons in list order, leaving the
 * caller to rearrange or remove them on the toolbar.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace DALVEREX.DORROTRA.RPTools
{
    /// <summary>
    /// Edits the custom toolbar: its buttons listed by caption, moved up or down or removed.
    /// </summary>
    internal class EditCustomToolbarForm : Form
    {
        private readonly ListBox list = new ListBox();

        private EditCustomToolbarForm(RPToolBarTabArea toolbar)
        {
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new System.Drawing.Size(300, 260);
            list.DisplayMember = "Caption";
            list.SetBounds(8, 8, 200, 244);
            // Only RPToolButton children are taken, in the toolbar's control order; other controls
            // never reach the list, which is why Apply can cast every item back.
            foreach (Control c in toolbar.Controls)
                if (c is RPToolButton)
                    list.Items.Add(c);
            // Characters U+25B2 and U+25BC, up and down triangles.
            var up = new Button { Text = "\u25B2" };
            var down = new Button { Text = "\u25BC" };
            var remove = new Button { Text = "-" };
            var ok = new Button { Text = LTF.OK, DialogResult = DialogResult.OK };
            var cancel = new Button { Text = LTF.Cancel, DialogResult = DialogResult.Cancel };
            up.SetBounds(216, 8, 76, 26);
            down.SetBounds(216, 40, 76, 26);
            remove.SetBounds(216, 72, 76, 26);
            ok.SetBounds(216, 194, 76, 26);
            cancel.SetBounds(216, 226, 76, 26);
            up.Click += (s, e) => Move(-1);
            down.Click += (s, e) => Move(1);
            remove.Click += (s, e) =>
            {
                if (list.SelectedIndex >= 0)
                    list.Items.RemoveAt(list.SelectedIndex);
            };
            Controls.AddRange(new Control[] { list, up, down, remove, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// Moves the selected item by step through a remove and an insert, keeping it selected.
        /// With three items and index 2 selected, step 1 gives j = 3 and nothing happens; with
        /// index 1 and step -1 the item moves to the top. No selection (-1) also returns early.
        /// </summary>
        private void Move(int step)
        {
            int i = list.SelectedIndex, j = i + step;
            if (i < 0 || j < 0 || j >= list.Items.Count)
                return;
            object o = list.Items[i];
            list.Items.RemoveAt(i);
            list.Items.Insert(j, o);
            list.SelectedIndex = j;
        }

        /// <summary>
        /// The buttons in their new order, or null when cancelled.
        /// </summary>
        public static List<RPToolButton> Apply(RPToolBarTabArea toolbar)
        {
            using (var form = new EditCustomToolbarForm(toolbar))
            {
                if (form.ShowDialog() != DialogResult.OK)
                    return null;
                var result = new List<RPToolButton>();
                foreach (object o in form.list.Items)
                    result.Add((RPToolButton)o);
                return result;
            }
        }
    }
}
