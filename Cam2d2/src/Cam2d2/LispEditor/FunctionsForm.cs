/*
 * Lists the defun and defcmd names of a LispDocument in a sorted list box. Selecting an entry
 * moves the document's caret to that name and selects it. Escape or a double-click closes the
 * window.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.DORROTRA;

namespace Cam2d2.LispEditor
{
    class FunctionsForm : Form
    {
        LispDocument doc;

        public FunctionsForm(LispDocument doc)
        {
            this.doc = doc;
            Height = (int) (Screen.PrimaryScreen.Bounds.Height * 0.8);
            Width = 300;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "List of defuns";
            MinimizeBox = false;
            MaximizeBox = false;
            Icon = Program.MainForm.Icon;
            // KeyPreview lets the form see Escape before the focused list box does.
            KeyPreview = true;
            KeyDown += FunctionsForm_KeyDown;

            var lb = new ListBox();
            lb.Dock = DockStyle.Fill;
            Controls.Add(lb);

            lb.Sorted = true;
            // The original case is kept; a name defined twice appears once, at its last position,
            // because the dictionary overwrites.
            foreach (var a in doc.CollectExistingDefuns(false))
            {
                lb.Items.Add(new FuncDef(a.Key, a.Value));
            }

            lb.SelectedIndexChanged += lb_SelectedIndexChanged;
            lb.DoubleClick += lb_DoubleClick;
        }

        private void FunctionsForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                Close();

        }

        private void lb_DoubleClick(object sender, EventArgs e)
        {
            Close();
        }

        private void lb_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedItem is null when the selection is cleared, so nothing moves then.
            var f = (sender as ListBox).SelectedItem as FuncDef;
            if (f == null) return;

            doc.CurrentPos = f.Pos;
            doc.Selection.Start = f.Pos;
            doc.Selection.Length = f.Name.Length;
        }

        /// <summary>
        /// Pairs a name with its character offset; ToString supplies both the list text and the
        /// sort key.
        /// </summary>
        class FuncDef
        {
            public string Name;
            public int Pos;

            public FuncDef(string name, int pos)
            {
                Name = name;
                Pos = pos;
            }
            public override string ToString() { return Name; }
        }
    }
}
