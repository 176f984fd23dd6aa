/*
 * Asks for one string in a modal dialog built entirely in code. The private constructor lays out
 * the prompt, an input control, an optional check box and the buttons. The static Show and
 * ShowChecked create the form, show it, dispose of it, and copy the text back through ref only on
 * OK. Field refers to whichever control takes the text, the combo box or, for passwords, a masked
 * text box, and every later read goes through it.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// A small dialog asking for one line of text: the prompt above the field, the caption in the
    /// title bar. With a list of names, the field offers them to pick from. True on OK.
    /// </summary>
    public class InputStringForm : Form
    {
        Label label = new Label();
        ComboBox field = new ComboBox();
        CheckBox check = new CheckBox();

        InputStringForm(string prompt, string caption, string value, bool selectall, bool numeric, bool password,
            IEnumerable<string> items, string checktext)
        {
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            // The extra 24 pixels fit the check box row and match y += 24 below, so the buttons
            // sit at y 66 without the check box and at 90 with it.
            ClientSize = new Size(320, checktext == null ? 100 : 124);

            label.Text = prompt;
            label.SetBounds(10, 8, 300, 18);
            field.SetBounds(10, 30, 300, 22);
            // With no items, the Simple style shows only an edit box without a drop-down list.
            field.DropDownStyle = items == null ? ComboBoxStyle.Simple : ComboBoxStyle.DropDown;
            if (items != null)
                foreach (string s in items)
                    field.Items.Add(s);
            field.Text = value ?? "";
            if (numeric)
                field.RightToLeft = RightToLeft.Yes;
            Controls.Add(label);
            Controls.Add(field);
            if (password)
            {
                // A combo box cannot mask its text, so a masked field replaces it.
                TextBox tb = new TextBox();
                tb.UseSystemPasswordChar = true;
                tb.Bounds = field.Bounds;
                // The starting value was set on the combo box above, so it is copied across.
                tb.Text = field.Text;
                // The combo box stays in the field member, but nothing reads it once Field points
                // to the text box.
                Controls.Remove(field);
                Controls.Add(tb);
                Field = tb;
            }
            else
                Field = field;

            int y = 60;
            if (checktext != null)
            {
                check.Text = checktext;
                check.SetBounds(10, y, 300, 20);
                Controls.Add(check);
                y += 24;
            }

            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.SetBounds(150, y + 6, 75, 25);
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.SetBounds(235, y + 6, 75, 25);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;

            Shown += delegate
            {
                // Focus and caret are set on Shown because the controls cannot take focus before
                // the form is visible.
                Field.Focus();
                if (Field is TextBox)
                {
                    TextBox t = (TextBox)Field;
                    if (selectall) t.SelectAll(); else t.Select(t.Text.Length, 0);
                }
                else
                {
                    // Uses field directly, since Field is typed as Control and Control has no
                    // SelectAll or Select(start, length).
                    if (selectall) field.SelectAll(); else field.Select(field.Text.Length, 0);
                }
            };
        }

        /// <summary>
        /// Set once in the constructor and read by Shown, Show and ShowChecked.
        /// </summary>
        Control Field;

        public static bool Show(string prompt, string caption, ref string value, bool selectall = true, bool numeric = false,
            bool password = false, IEnumerable<string> items = null)
        {
            // A null check text keeps the check box off the form and leaves the shorter height.
            using (InputStringForm f = new InputStringForm(prompt, caption, value, selectall, numeric, password, items, null))
            {
                if (f.ShowDialog() != DialogResult.OK)
                    return false;
                value = f.Field.Text;
                return true;
            }
        }

        /// <summary>
        /// As Show, with a check box under the field; the check box state is returned even when
        /// the dialog is cancelled.
        /// </summary>
        public static bool ShowChecked(string prompt, string checktext, ref string value, ref bool isChecked)
        {
            // The prompt also serves as the title, with select-all on and no numeric alignment,
            // masking or list.
            using (InputStringForm f = new InputStringForm(prompt, prompt, value, true, false, false, null, checktext))
            {
                // Set after construction because the constructor takes only the check box's text.
                f.check.Checked = isChecked;
                DialogResult res = f.ShowDialog();
                // Read before the result is tested. On Cancel, value keeps what was passed in.
                isChecked = f.check.Checked;
                if (res != DialogResult.OK)
                    return false;
                value = f.Field.Text;
                return true;
            }
        }
    }
}
