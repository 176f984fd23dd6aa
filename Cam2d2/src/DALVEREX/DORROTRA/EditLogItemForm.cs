/*
 * A modal dialog edits one change-log entry: its version, type, important and private flags, text
 * and tags, and marks misspelled words in the text as the user types. Apply builds the form, shows
 * it and turns the dialog result into its return value and out flags. The constructor fills the
 * version combo and builds the spell checker, and the Load handler lists the tags and then loads
 * the entry through SetItem. OK copies the controls back into the entry through SetItemData, while
 * the arrow buttons copy, write the entry through ChangeLogForm.client and move to the
 * neighbouring element of the shared rows list. A Ctrl+click on a marked word opens a suggestion
 * menu, whose handlers act on the word held in ReplacePos and ReplaceWord.
 */
namespace DALVEREX.DORROTRA
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms;
    using NetSpell.SpellChecker;
    /// <summary>
    /// SetItemData writes the control values into the LogRow held in LogItm. After stepping, that
    /// is whichever element of rows is shown, not the one Apply was given.
    /// </summary>
    public class EditLogItemForm : Form
    {
        /// <summary>
        /// Built in the constructor. CheckSpelling and the Ctrl+click path both query it, and
        /// IgnoreClick adds words to its dictionary.
        /// </summary>
        internal Spelling SpellChecker;
        /// <summary>
        /// The entry now shown. SetItem replaces it each time an arrow button steps.
        /// </summary>
        private LogRow LogItm;
        /// <summary>
        /// Set only by the delete button after confirmation. Apply copies it out when the result is
        /// OK.
        /// </summary>
        public bool deleted;
        /// <summary>
        /// The ordered list that the arrow buttons step through. Elements are matched against
        /// LogItm with ==.
        /// </summary>
        private List<LogRow> rows;
        /// <summary>
        /// When true, SetItem disables delete and both arrow buttons.
        /// </summary>
        private bool isadd;
        /// <summary>
        /// Start offset of the word the suggestion menu was opened for. Suggest sets it; SuggestAdd
        /// and IgnoreClick read it.
        /// </summary>
        private int ReplacePos;
        /// <summary>
        /// Text of that word. Its length sets how much SuggestAdd and IgnoreClick select.
        /// </summary>
        private string ReplaceWord;
        private IContainer components = null;
        private RadioButton radioButtonNew;
        private RadioButton radioButtonChanged;
        private RadioButton radioButtonFixed;
        private RadioButton radioButtonRemoved;
        private RichTextBox richTextBox1;
        private ComboBox comboBox1;
        private Label label1;
        private Button button1;
        private Button button2;
        private Button DeleteBtn;
        private GroupBox groupBox1;
        private CheckedListBox checkedListBox1;
        private Button RightBtn;
        private Button LeftBtn;
        private GroupBox groupBox2;
        private CheckBox Important;
        private CheckBox IsPrivate;
        /// <summary>
        /// vdict maps combo index to version id and dict maps version id to combo index. Both are
        /// filled together in the constructor.
        /// </summary>
        private Dictionary<int, int> vdict = new Dictionary<int, int>();
        /// <summary>
        /// With versions of id 7 and 3 added in that order, vdict is {0:7, 1:3} and dict is {7:0,
        /// 3:1}.
        /// </summary>
        private Dictionary<int, int> dict = new Dictionary<int, int>();
        /// <summary>
        /// The combo keeps the order of Versions. The entry's values and the tags are not loaded
        /// here but in the Load handler.
        /// </summary>
        public EditLogItemForm(List<LogVersion> Versions, LogRow itm, List<LogRow> rows, bool isadd)
        {
            this.InitializeComponent();
            this.rows = rows;
            this.isadd = isadd;
            this.LogItm = itm;
            foreach (LogVersion version in Versions)
            {
                // Add returns the new item's index. That index is what both dictionaries record.
                int index = this.comboBox1.Items.Add(version.VerStr());
                // A repeated version id overwrites its earlier dict entry, so the id then maps to
                // its last combo position.
                this.dict[version.id] = index;
                this.vdict[index] = version.id;
            }
            NetSpell.SpellChecker.Dictionary.WordDictionary wordDictionary = new NetSpell.SpellChecker.Dictionary.WordDictionary();
            wordDictionary.DictionaryFile = ad.ajm.kfn();
            wordDictionary.DictionaryFolder = CoreAPI.PathBin;
            // The user word file sits in the data folder, apart from the main dictionary file in
            // PathBin.
            wordDictionary.EnableUserFile = true;
            wordDictionary.UserFile = CoreAPI.PathData + ad.ajm.kfo();
            // Called after the file, folder and user file are set, and before the dictionary is
            // assigned to the checker.
            wordDictionary.Initialize();
            this.SpellChecker = new Spelling();
            // No library dialog is shown; misspellings are shown only by CheckSpelling's
            // colouring.
            this.SpellChecker.ShowDialog = false;
            // Words in capitals, HTML-like markup and words containing digits are skipped by the
            // checker, so they are never marked red.
            this.SpellChecker.IgnoreAllCapsWords = true;
            this.SpellChecker.IgnoreHtml = true;
            this.SpellChecker.IgnoreWordsWithDigits = true;
            this.SpellChecker.Dictionary = wordDictionary;
            this.SpellChecker.MisspelledWord += this.SpellChecker_MisspelledWord;
            this.SpellChecker.EndOfText += this.SpellChecker_EndOfText;
            this.SpellChecker.DoubledWord += this.SpellChecker_DoubledWord;
        }

        private void SpellChecker_DoubledWord(object sender, SpellingEventArgs args)
        {
        }

        private void SpellChecker_EndOfText(object sender, EventArgs args)
        {
        }

        private void SpellChecker_MisspelledWord(object sender, SpellingEventArgs args)
        {
        }

        /// <summary>
        /// Tags must be listed before SetItem, because SetItem checks them by index. Spelling is
        /// checked once the text has been loaded.
        /// </summary>
        private void EditLogItemForm_Load(object sender, EventArgs e)
        {
            // The order of these items fixes the indexes SetItem checks, and the order in which
            // SetItemData appends tags.
            this.checkedListBox1.Items.Add(ad.ajm.jxw());
            this.checkedListBox1.Items.Add(ad.ajm.jxx());
            this.checkedListBox1.Items.Add(ad.ajm.jxy());
            this.checkedListBox1.Items.Add(ad.ajm.jxz());
            this.checkedListBox1.Items.Add(ad.ajm.jya());
            this.checkedListBox1.Items.Add(ad.ajm.dvx());
            this.checkedListBox1.Items.Add(ad.ajm.jyb());
            this.checkedListBox1.Items.Add(ad.ajm.jyc());
            this.checkedListBox1.Items.Add(ad.ajm.jyd());
            this.checkedListBox1.Items.Add(ad.ajm.jye());
            this.checkedListBox1.Items.Add(ad.ajm.gtn());
            this.checkedListBox1.Items.Add(ad.ajm.jyf());
            this.checkedListBox1.Items.Add(ad.ajm.jyg());
            this.checkedListBox1.Items.Add(ad.ajm.jyh());
            this.checkedListBox1.Items.Add(ad.ajm.jyi());
            this.checkedListBox1.Items.Add(ad.ajm.jyj());
            this.SetItem(this.LogItm);
            this.CheckSpelling();
        }

        private void SetItem(LogRow itm)
        {
            // Throws KeyNotFoundException if the entry's version is not among the versions passed
            // in.
            this.comboBox1.SelectedIndex = this.dict[itm.version];
            // Each button is set from its own comparison, so a type outside these four leaves all
            // four unchecked. SetItemData then keeps the old type.
            this.radioButtonNew.Checked = itm.type == LogType.New;
            this.radioButtonChanged.Checked = itm.type == LogType.Changed;
            this.radioButtonFixed.Checked = itm.type == LogType.Fixed;
            this.radioButtonRemoved.Checked = itm.type == LogType.Removed;
            // Only the value 1 shows as checked, so any other stored value is saved back as 0.
            this.Important.Checked = itm.important == 1;
            this.IsPrivate.Checked = itm.isprivate == 1;
            // Surrounding whitespace is dropped here, and again when SetItemData saves.
            this.richTextBox1.Text = itm.info.Trim();
            for (int i = 0; i < this.checkedListBox1.Items.Count; i++)
            {
                // A tag counts as set when its prefixed name occurs in the tag string, which is
                // the form SetItemData builds.
                if (itm.tags.Contains(ad.ajm.dql() + this.checkedListBox1.Items[i].ToString()))
                {
                    this.checkedListBox1.SetItemChecked(i, true);
                }
                else
                {
                    this.checkedListBox1.SetItemChecked(i, false);
                }
            }
            // A negative id leaves the window title unchanged.
            if (itm.id >= 0)
            {
                // The title is a fixed prefix followed by the id, so id 42 ends the title in "42".
                Text = ad.ajm.kfp() + itm.id.ToString();
            }
            // Stored so that SetItemData and the arrow buttons act on the row now shown.
            this.LogItm = itm;
            // In add mode, deleting and stepping are disabled.
            if (this.isadd)
            {
                this.DeleteBtn.Enabled = false;
                this.LeftBtn.Enabled = false;
                this.RightBtn.Enabled = false;
                return;
            }
            // If the shown row is not in rows the result is -1. That turns Left off and leaves
            // Right on whenever rows is non-empty.
            int itemIndex = this.GetItemIndex(this.LogItm);
            // Left is enabled only past the first row and Right only before the last. An index of
            // -1 disables Left.
            this.LeftBtn.Enabled = itemIndex > 0;
            // With 3 rows, index 0 gives Left off and Right on, and index 2 gives Left on and
            // Right off. With 1 row both are off.
            this.RightBtn.Enabled = itemIndex < this.rows.Count - 1;
        }

        /// <summary>
        /// Returns true on OK, with deleted telling whether a delete was confirmed, and on Abort
        /// with aborted set. Any other result returns false. The form is disposed in either case.
        /// </summary>
        public static bool Apply(List<LogVersion> Versions, LogRow itm, out bool deleted, List<LogRow> rows, bool isadd, out bool aborted)
        {
            // Both out flags start false, so they are set on every return path.
            deleted = false;
            aborted = false;
            // The using block disposes the form once ShowDialog has returned and deleted has been
            // read.
            using (EditLogItemForm editLogItemForm = new EditLogItemForm(Versions, itm, rows, isadd))
            {
                // Blocks until the form closes. Cancel, from button2 or Escape, falls through to
                // the final return.
                DialogResult dialogResult = editLogItemForm.ShowDialog();
                if (dialogResult == DialogResult.OK)
                {
                    deleted = editLogItemForm.deleted;
                    return true;
                }
                if (dialogResult == DialogResult.Abort)
                {
                    aborted = true;
                    return true;
                }
            }
            // Reached on Cancel or on closing the window. Rows stepped away from with the arrow
            // buttons have still been written to the database.
            return false;
        }

        /// <summary>
        /// Copies the controls into LogItm. If no type button is checked, the type stays as it was.
        /// Tags are rebuilt from scratch.
        /// </summary>
        private void SetItemData()
        {
            // Tested in a fixed order; the group box lets only one of them be on at a time.
            if (this.radioButtonNew.Checked)
            {
                this.LogItm.type = LogType.New;
            }
            else if (this.radioButtonChanged.Checked)
            {
                this.LogItm.type = LogType.Changed;
            }
            else if (this.radioButtonFixed.Checked)
            {
                this.LogItm.type = LogType.Fixed;
            }
            else if (this.radioButtonRemoved.Checked)
            {
                this.LogItm.type = LogType.Removed;
            }
            this.LogItm.important = this.Important.Checked ? 1 : 0;
            this.LogItm.isprivate = this.IsPrivate.Checked ? 1 : 0;
            // Throws if no version is selected (SelectedIndex -1).
            this.LogItm.version = this.vdict[this.comboBox1.SelectedIndex];
            this.LogItm.info = this.richTextBox1.Text.Trim();
            // Tags start over from a fixed initial string. Each checked item, in list order,
            // appends the prefix and its name, which is exactly the form SetItem searches for.
            this.LogItm.tags = ad.ajm.dkb();
            foreach (object checkedItem in this.checkedListBox1.CheckedItems)
            {
                this.LogItm.tags = this.LogItm.tags + ad.ajm.dql() + checkedItem.ToString();
            }
        }

        /// <summary>
        /// The button's DialogResult is OK, so the form closes after this. Nothing is written to
        /// the database here.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            // Runs before the dialog closes, so Apply's caller sees the edited entry.
            this.SetItemData();
        }

        private void button3_Click(object sender, EventArgs e)
        {
            // No is the default button, so pressing Enter does not delete.
            if (MessageBox.Show(LTF.AreYouSure, LTF.Delete, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }
            // Only marks the entry and closes; the deleting itself is left to the caller through
            // Apply's deleted flag.
            this.deleted = true;
            // Setting DialogResult closes the modal form, so Apply returns true with deleted set.
            base.DialogResult = DialogResult.OK;
        }

        private void richTextBox1_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            // The link text is handed to the shell, which opens it with the default program for
            // that kind of link.
            Process.Start(e.LinkText);
        }

        private void RightBtn_Click(object sender, EventArgs e)
        {
            // The current entry is saved before stepping. A negative result keeps the dialog on
            // it.
            this.SetItemData();
            // WriteDatabase gets two fixed strings and the statement that LogItm.SQLUpdate builds
            // from the values just copied in.
            if (ChangeLogForm.client.WriteDatabase(ad.ajm.jyo(), ad.ajm.jyp(), this.LogItm.SQLUpdate()) < 0)
            {
                // On failure the form stays on this entry, whose edits are already copied into
                // LogItm.
                MessageBox.Show(ad.ajm.jzc());
                return;
            }
            // Rows are compared by reference. The loop stops before the last row, which has no
            // next entry.
            for (int i = 0; i < this.rows.Count - 1; i++)
            {
                if (this.rows[i] == this.LogItm)
                {
                    // SetItem reloads all controls, the title and the arrow state from the next
                    // row, and makes that row the new LogItm.
                    this.SetItem(this.rows[i + 1]);
                    return;
                }
            }
        }

        /// <summary>
        /// Linear search by reference that returns the first position of the shown row, or -1.
        /// </summary>
        private int GetItemIndex(LogRow itm)
        {
            for (int i = 0; i < this.rows.Count; i++)
            {
                if (this.rows[i] == this.LogItm)
                {
                    return i;
                }
            }
            return -1;
        }

        private void LeftBtn_Click(object sender, EventArgs e)
        {
            // Same save step as the Right button: copy the controls, write, and stay put if the
            // write returns a negative value.
            this.SetItemData();
            if (ChangeLogForm.client.WriteDatabase(ad.ajm.jyo(), ad.ajm.jyp(), this.LogItm.SQLUpdate()) < 0)
            {
                MessageBox.Show(ad.ajm.jzc());
                return;
            }
            // Starts at 1 because the first row has no previous entry.
            for (int i = 1; i < this.rows.Count; i++)
            {
                if (this.rows[i] == this.LogItm)
                {
                    // Steps to the previous row the same way the Right button steps to the next
                    // one.
                    this.SetItem(this.rows[i - 1]);
                    return;
                }
            }
        }

        private void richTextBox1_TextChanged(object sender, EventArgs e)
        {
            // Runs on every change to Text, including the load in SetItem and each replacement
            // made by SuggestAdd.
            this.CheckSpelling();
        }

        /// <summary>
        /// Splits the text on whitespace into (word, start offset) pairs and re-marks every
        /// misspelled word. For "ab  cd" the pairs are ("ab", 0) and ("cd", 4).
        /// </summary>
        private void CheckSpelling()
        {
            int selectionStart = this.richTextBox1.SelectionStart;
            int selectionLength = this.richTextBox1.SelectionLength;
            List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>();
            string str = ad.ajm.dkb();
            // Trace for "ab  cd": at index 2 "ab" is added at 2-2=0, index 3 adds nothing because
            // no word is pending, and after the loop "cd" is added at 6-2=4.
            for (int i = 0; i < this.richTextBox1.Text.Length; i++)
            {
                char c = this.richTextBox1.Text[i];
                if (char.IsWhiteSpace(c))
                {
                    if (str != ad.ajm.dkb())
                    {
                        // At whitespace index i the word ended just before i, so it started at i
                        // minus its length.
                        list.Add(new KeyValuePair<string, int>(str, i - str.Length));
                    }
                    str = ad.ajm.dkb();
                    continue;
                }
                // Any non-whitespace character, punctuation included, becomes part of the word, so
                // "word," is checked with its comma.
                str += c.ToString();
            }
            if (str != ad.ajm.dkb())
            {
                // The last word has no trailing whitespace, so it is added here, ending at the
                // text length.
                list.Add(new KeyValuePair<string, int>(str, this.richTextBox1.Text.Length - str.Length));
            }
            // All formatting is cleared first, so a word that has been corrected loses its old red
            // underline.
            this.richTextBox1.SelectionStart = 0;
            this.richTextBox1.SelectionLength = this.richTextBox1.Text.Length;
            // This Font constructor keeps the family and size of the selection's font and changes
            // only the style.
            this.richTextBox1.SelectionFont = new Font(this.richTextBox1.SelectionFont, FontStyle.Regular);
            this.richTextBox1.SelectionColor = Color.Black;
            foreach (KeyValuePair<string, int> keyValuePair in list)
            {
                // SpellCheck returning true is taken as a misspelling: that word alone is
                // underlined in red.
                if (this.SpellChecker.SpellCheck(keyValuePair.Key))
                {
                    // Select sets both start and length, so only this word gets the underline and
                    // red colour.
                    this.richTextBox1.Select(keyValuePair.Value, keyValuePair.Key.Length);
                    this.richTextBox1.SelectionFont = new Font(this.richTextBox1.SelectionFont, FontStyle.Underline);
                    this.richTextBox1.SelectionColor = Color.Red;
                }
            }
            // Select moved the caret, so the user's caret and selection are put back afterwards.
            // Before that, the insertion format is reset to plain black.
            this.richTextBox1.SelectionLength = 0;
            this.richTextBox1.SelectionFont = new Font(this.richTextBox1.SelectionFont, FontStyle.Regular);
            this.richTextBox1.SelectionColor = Color.Black;
            this.richTextBox1.SelectionStart = selectionStart;
            this.richTextBox1.SelectionLength = selectionLength;
            // Focus puts input in the text box, also when the check runs from the Load handler.
            this.richTextBox1.Focus();
            // Refresh repaints at once, so the new colours show straight away.
            this.richTextBox1.Refresh();
        }

        private void richTextBox1_MouseDown(object sender, MouseEventArgs e)
        {
            // Suggestions appear only on a Ctrl+click over a word that fails the check.
            if (!CoreAPI.IsControlDown())
            {
                return;
            }
            // GetCharIndexFromPosition gives the character nearest the click. GetWord turns it
            // into the surrounding word and that word's start.
            KeyValuePair<string, int> word = this.GetWord(this.richTextBox1.GetCharIndexFromPosition(e.Location));
            // The word must be non-empty and must still fail the check, the same test
            // CheckSpelling uses to mark words.
            if (!(word.Key == ad.ajm.dkb()) && this.SpellChecker.SpellCheck(word.Key))
            {
                this.Suggest(word.Key, word.Value, e.Location);
            }
        }

        private void Suggest(string text, int pos, Point loc)
        {
            // PhoneticNearMiss asks the library for both sound-alike and near-miss spellings.
            this.SpellChecker.SuggestionMode = Spelling.SuggestionEnum.PhoneticNearMiss;
            // At most five suggestions are shown. If there are none, no menu appears.
            this.SpellChecker.MaxSuggestions = 5;
            this.SpellChecker.Suggest(text);
            var suggestions = this.SpellChecker.Suggestions;
            if (suggestions.Count <= 0)
            {
                return;
            }
            // A new menu is built on each call. It holds one item per suggestion, all handled by
            // SuggestAdd, then a separator and an ignore item handled by IgnoreClick.
            ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
            contextMenuStrip.ShowCheckMargin = false;
            contextMenuStrip.ShowImageMargin = false;
            new List<ToolStripItem>();
            foreach (object current in suggestions)
            {
                contextMenuStrip.Items.Add(new ToolStripMenuItem(current.ToString(), null, new EventHandler(this.SuggestAdd)));
            }
            contextMenuStrip.Items.Add(new ToolStripSeparator());
            contextMenuStrip.Items.Add(new ToolStripMenuItem(ad.ajm.fzc(), null, new EventHandler(this.IgnoreClick)));
            // Kept in fields because the menu handlers run after this method has returned.
            this.ReplacePos = pos;
            this.ReplaceWord = text;
            // The menu opens at the click point, which is relative to the text box, and drops
            // below and to the right.
            contextMenuStrip.Show(this.richTextBox1, loc, ToolStripDropDownDirection.BelowRight);
        }

        private void SuggestAdd(object sender, EventArgs e)
        {
            // The clicked item's own text is the replacement word.
            string text = (sender as ToolStripMenuItem).Text;
            if (text != ad.ajm.dkb())
            {
                // Relies on the text not having changed since the menu opened. Setting
                // SelectedText changes Text, so TextChanged runs CheckSpelling again.
                this.richTextBox1.Select(this.ReplacePos, this.ReplaceWord.Length);
                // Plain black is set on the selection before replacing, so the inserted text does
                // not take on the red underline.
                this.richTextBox1.SelectionFont = new Font(this.richTextBox1.SelectionFont, FontStyle.Regular);
                this.richTextBox1.SelectionColor = Color.Black;
                this.richTextBox1.SelectedText = text;
            }
        }

        private void IgnoreClick(object sender, EventArgs e)
        {
            // Later checks accept the word. Only this occurrence is unmarked now; the others stay
            // red until the text next changes.
            this.SpellChecker.Dictionary.Add(this.ReplaceWord);
            // Clears the marking from the word at the stored offset and length only.
            this.richTextBox1.Select(this.ReplacePos, this.ReplaceWord.Length);
            this.richTextBox1.SelectionFont = new Font(this.richTextBox1.SelectionFont, FontStyle.Regular);
            this.richTextBox1.SelectionColor = Color.Black;
        }

        /// <summary>
        /// Returns the whitespace-delimited word under pos and its start offset. If pos is out of
        /// range or on whitespace, the key is left at its initial value and the offset is -1. For
        /// "foo bar" with pos 5 the result is ("bar", 4).
        /// </summary>
        private KeyValuePair<string, int> GetWord(int pos)
        {
            KeyValuePair<string, int> keyValuePair = new KeyValuePair<string, int>(ad.ajm.dkb(), -1);
            // start moves left from pos and ends on the word's first index.
            int start = pos;
            if (pos < 0 || pos >= this.richTextBox1.Text.Length)
            {
                return keyValuePair;
            }
            if (char.IsWhiteSpace(this.richTextBox1.Text[pos]))
            {
                return keyValuePair;
            }
            // Walks back to the first character after the preceding whitespace, or to index 0.
            for (int i = pos - 1; i >= 0; i--)
            {
                if (char.IsWhiteSpace(this.richTextBox1.Text[i]))
                {
                    break;
                }
                // For "foo bar" at pos 5, index 4 is 'b' so start becomes 4. Index 3 is a space,
                // so the loop stops there.
                start--;
            }
            string word = ad.ajm.dkb();
            // Reads forward from start to the next whitespace or the end of the text, so the whole
            // word is taken even past pos.
            for (int j = start; j < this.richTextBox1.Text.Length; j++)
            {
                char c = this.richTextBox1.Text[j];
                if (char.IsWhiteSpace(c))
                {
                    break;
                }
                word += c.ToString();
            }
            word = word.Trim();
            if (word != ad.ajm.dkb())
            {
                keyValuePair = new KeyValuePair<string, int>(word, start);
            }
            return keyValuePair;
        }

        protected override void Dispose(bool disposing)
        {
            // components is disposed only when disposing is true and the container exists.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates, lays out and wires the controls. AcceptButton and CancelButton make Enter act
        /// like OK and Escape like Cancel. Load is hooked here, which is how the tags and the entry
        /// get loaded when the form first shows.
        /// </summary>
        private void InitializeComponent()
        {
            this.radioButtonNew = new RadioButton();
            this.radioButtonChanged = new RadioButton();
            this.radioButtonFixed = new RadioButton();
            this.radioButtonRemoved = new RadioButton();
            this.richTextBox1 = new RichTextBox();
            this.comboBox1 = new ComboBox();
            this.label1 = new Label();
            this.button1 = new Button();
            this.button2 = new Button();
            this.DeleteBtn = new Button();
            this.groupBox1 = new GroupBox();
            this.checkedListBox1 = new CheckedListBox();
            this.RightBtn = new Button();
            this.LeftBtn = new Button();
            this.groupBox2 = new GroupBox();
            this.Important = new CheckBox();
            this.IsPrivate = new CheckBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            base.SuspendLayout();
            this.radioButtonNew.AutoSize = true;
            this.radioButtonNew.Location = new Point(6, 19);
            this.radioButtonNew.Name = ad.ajm.kfq();
            this.radioButtonNew.Size = new Size(47, 17);
            this.radioButtonNew.TabIndex = 0;
            this.radioButtonNew.TabStop = true;
            this.radioButtonNew.Text = ad.ajm.jan();
            this.radioButtonNew.UseVisualStyleBackColor = true;
            this.radioButtonChanged.AutoSize = true;
            this.radioButtonChanged.Location = new Point(6, 38);
            this.radioButtonChanged.Name = ad.ajm.kfr();
            this.radioButtonChanged.Size = new Size(68, 17);
            this.radioButtonChanged.TabIndex = 1;
            this.radioButtonChanged.TabStop = true;
            this.radioButtonChanged.Text = ad.ajm.jyk();
            this.radioButtonChanged.UseVisualStyleBackColor = true;
            this.radioButtonFixed.AutoSize = true;
            this.radioButtonFixed.Location = new Point(6, 57);
            this.radioButtonFixed.Name = ad.ajm.kfs();
            this.radioButtonFixed.Size = new Size(50, 17);
            this.radioButtonFixed.TabIndex = 2;
            this.radioButtonFixed.TabStop = true;
            this.radioButtonFixed.Text = ad.ajm.gpb();
            this.radioButtonFixed.UseVisualStyleBackColor = true;
            this.radioButtonRemoved.AutoSize = true;
            this.radioButtonRemoved.Location = new Point(6, 76);
            this.radioButtonRemoved.Name = ad.ajm.kft();
            this.radioButtonRemoved.Size = new Size(71, 17);
            this.radioButtonRemoved.TabIndex = 3;
            this.radioButtonRemoved.TabStop = true;
            this.radioButtonRemoved.Text = ad.ajm.jyl();
            this.radioButtonRemoved.UseVisualStyleBackColor = true;
            this.richTextBox1.AcceptsTab = true;
            this.richTextBox1.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.richTextBox1.AutoWordSelection = true;
            this.richTextBox1.EnableAutoDragDrop = true;
            this.richTextBox1.Font = new Font(ad.ajm.kfu(), 14f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.richTextBox1.Location = new Point(168, 12);
            this.richTextBox1.Name = ad.ajm.kfv();
            this.richTextBox1.Size = new Size(660, 550);
            this.richTextBox1.TabIndex = 4;
            this.richTextBox1.Text = ad.ajm.fmd();
            this.richTextBox1.LinkClicked += this.richTextBox1_LinkClicked;
            this.richTextBox1.TextChanged += this.richTextBox1_TextChanged;
            this.richTextBox1.MouseDown += this.richTextBox1_MouseDown;
            this.comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Location = new Point(12, 25);
            this.comboBox1.Name = ad.ajm.dwy();
            this.comboBox1.Size = new Size(150, 21);
            this.comboBox1.TabIndex = 5;
            this.label1.AutoSize = true;
            this.label1.Location = new Point(11, 9);
            this.label1.Name = ad.ajm.dlb();
            this.label1.Size = new Size(42, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = ad.ajm.kfw();
            this.button1.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            this.button1.DialogResult = DialogResult.OK;
            this.button1.Location = new Point(12, 513);
            this.button1.Name = ad.ajm.dlc();
            this.button1.Size = new Size(150, 23);
            this.button1.TabIndex = 7;
            this.button1.Text = ad.ajm.duw();
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += this.button1_Click;
            this.button2.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            this.button2.DialogResult = DialogResult.Cancel;
            this.button2.Location = new Point(12, 539);
            this.button2.Name = ad.ajm.dky();
            this.button2.Size = new Size(150, 23);
            this.button2.TabIndex = 8;
            this.button2.Text = ad.ajm.duv();
            this.button2.UseVisualStyleBackColor = true;
            this.DeleteBtn.Location = new Point(12, 453);
            this.DeleteBtn.Name = ad.ajm.kfx();
            this.DeleteBtn.Size = new Size(150, 23);
            this.DeleteBtn.TabIndex = 9;
            this.DeleteBtn.Text = ad.ajm.drq();
            this.DeleteBtn.UseVisualStyleBackColor = true;
            this.DeleteBtn.Click += this.button3_Click;
            this.groupBox1.Controls.Add(this.radioButtonNew);
            this.groupBox1.Controls.Add(this.radioButtonChanged);
            this.groupBox1.Controls.Add(this.radioButtonFixed);
            this.groupBox1.Controls.Add(this.radioButtonRemoved);
            this.groupBox1.Location = new Point(12, 52);
            this.groupBox1.Name = ad.ajm.dte();
            this.groupBox1.Size = new Size(150, 99);
            this.groupBox1.TabIndex = 10;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = ad.ajm.kdg();
            this.checkedListBox1.BackColor = SystemColors.Control;
            this.checkedListBox1.BorderStyle = BorderStyle.None;
            this.checkedListBox1.CheckOnClick = true;
            this.checkedListBox1.Dock = DockStyle.Fill;
            this.checkedListBox1.FormattingEnabled = true;
            this.checkedListBox1.Location = new Point(8, 16);
            this.checkedListBox1.Name = ad.ajm.duu();
            this.checkedListBox1.Size = new Size(139, 231);
            this.checkedListBox1.TabIndex = 11;
            this.RightBtn.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            this.RightBtn.FlatStyle = FlatStyle.Flat;
            this.RightBtn.Image = StdBtnIcons.stdbtn_right;
            this.RightBtn.ImeMode = ImeMode.NoControl;
            this.RightBtn.Location = new Point(120, 482);
            this.RightBtn.Name = ad.ajm.edx();
            this.RightBtn.Size = new Size(41, 28);
            this.RightBtn.TabIndex = 14;
            this.RightBtn.UseVisualStyleBackColor = true;
            this.RightBtn.Click += this.RightBtn_Click;
            this.LeftBtn.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            this.LeftBtn.FlatStyle = FlatStyle.Flat;
            this.LeftBtn.Image = StdBtnIcons.stdbtn_left;
            this.LeftBtn.ImeMode = ImeMode.NoControl;
            this.LeftBtn.Location = new Point(12, 482);
            this.LeftBtn.Name = ad.ajm.edz();
            this.LeftBtn.Size = new Size(41, 28);
            this.LeftBtn.TabIndex = 13;
            this.LeftBtn.UseVisualStyleBackColor = true;
            this.LeftBtn.Click += this.LeftBtn_Click;
            this.groupBox2.Controls.Add(this.checkedListBox1);
            this.groupBox2.Location = new Point(12, 197);
            this.groupBox2.Name = ad.ajm.dxl();
            this.groupBox2.Padding = new Padding(8, 3, 3, 3);
            this.groupBox2.Size = new Size(150, 250);
            this.groupBox2.TabIndex = 16;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = ad.ajm.fbv();
            this.Important.AutoSize = true;
            this.Important.Location = new Point(14, 158);
            this.Important.Name = ad.ajm.kdp();
            this.Important.Size = new Size(70, 17);
            this.Important.TabIndex = 17;
            this.Important.Text = ad.ajm.kdp();
            this.Important.UseVisualStyleBackColor = true;
            this.IsPrivate.AutoSize = true;
            this.IsPrivate.Location = new Point(14, 177);
            this.IsPrivate.Name = ad.ajm.kfy();
            this.IsPrivate.Size = new Size(59, 17);
            this.IsPrivate.TabIndex = 18;
            this.IsPrivate.Text = ad.ajm.kfz();
            this.IsPrivate.UseVisualStyleBackColor = true;
            base.AcceptButton = this.button1;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.CancelButton = this.button2;
            base.ClientSize = new Size(840, 570);
            base.Controls.Add(this.IsPrivate);
            base.Controls.Add(this.Important);
            base.Controls.Add(this.groupBox2);
            base.Controls.Add(this.RightBtn);
            base.Controls.Add(this.LeftBtn);
            base.Controls.Add(this.groupBox1);
            base.Controls.Add(this.DeleteBtn);
            base.Controls.Add(this.button2);
            base.Controls.Add(this.button1);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.comboBox1);
            base.Controls.Add(this.richTextBox1);
            this.MinimizeBox = false;
            base.Name = ad.ajm.kga();
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = ad.ajm.jal();
            base.Load += this.EditLogItemForm_Load;
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
