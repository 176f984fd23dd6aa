/*
 * Shows the captions from a list of caption and action pairs and returns the action whose caption
 * is picked. The form keeps the caller's list itself, not a copy. It rebuilds the ListBox from
 * that list on every showing and keeps the earlier choice when its caption is still there. After
 * the dialog closes, GetAction finds the pair by the selected caption.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.Forms
{
    /// <summary>
    /// Picks one of the custom commands by its caption.
    /// </summary>
    public class CustomCommandForm : Form
    {
        List<Pair<string, Action>> commands;
        ListBox list = new ListBox();

        public CustomCommandForm(List<Pair<string, Action>> commands)
        {
            this.commands = commands;
            Text = LTF.CustomCommand;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 420);
            list.Location = new Point(8, 8);
            list.Size = new Size(344, 370);
            list.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // Closes only when an item is selected, so a double-click with nothing selected does
            // nothing.
            list.DoubleClick += delegate { if (list.SelectedIndex >= 0) DialogResult = DialogResult.OK; };
            Controls.Add(list);
            // OK closes even with nothing selected. GetSelectedRow then gives an empty string, and
            // GetAction returns null unless some caption is itself empty.
            Button ok = new Button { Text = LTF.OK, DialogResult = DialogResult.OK, Location = new Point(196, 388), Width = 75, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            Button cancel = new Button { Text = LTF.Cancel, DialogResult = DialogResult.Cancel, Location = new Point(277, 388), Width = 75, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        protected override void OnShown(EventArgs e)
        {
            // The list is filled anew each time, as commands are added while the program runs.
            string selected = GetSelectedRow();
            // The selected caption was read before Clear, which drops the selection, so TrySelect
            // can restore it afterwards.
            list.Items.Clear();
            foreach (Pair<string, Action> c in commands)
                list.Items.Add(c.First);
            TrySelect(selected);
            base.OnShown(e);
        }

        public void TrySelect(string caption)
        {
            // TrySelect can be called before the first showing, while the list is still empty.
            // Filling it here lets the caption be found, and OnShown later refills the list and
            // selects the caption again.
            if (list.Items.Count == 0)
            {
                foreach (Pair<string, Action> c in commands)
                    list.Items.Add(c.First);
            }
            // IndexOf finds the first equal caption, so with duplicate captions the first one is
            // selected. A null or unknown caption leaves the current selection as it is.
            int i = caption == null ? -1 : list.Items.IndexOf(caption);
            if (i >= 0)
                list.SelectedIndex = i;
        }

        /// <summary>
        /// The caption of the chosen command; empty when none is chosen.
        /// </summary>
        public string GetSelectedRow()
        {
            return list.SelectedItem as string ?? "";
        }

        public Action GetAction()
        {
            string caption = GetSelectedRow();
            foreach (Pair<string, Action> c in commands)
            {
                // The lookup goes by caption, so with duplicate captions the first pair's action
                // is returned, whichever of them was clicked.
                if (c.First == caption)
                    return c.Second;
            }
            return null;
        }
    }
}
