// Stand-in for ScintillaNET (the source-code editor control of the LISP editor,
// Cam2d2/LispEditor): a multi-line TextBox with the members the editor calls. Text, caret,
// selection, lines and the modified flag work on the TextBox; styling, lexing, auto-completion
// and printing settings are kept but do not change what is shown.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ScintillaNET
{
    public enum SmartIndent { None, CPP, Simple }

    public class Style
    {
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
        public Font Font { get; set; }
        public float Size { get; set; }
    }

    public class StyleCollection
    {
        readonly Dictionary<int, Style> styles = new Dictionary<int, Style>();
        public Style this[int index] { get { if (!styles.TryGetValue(index, out Style s)) styles[index] = s = new Style(); return s; } }
        // The predefined styles, at Scintilla's style numbers.
        public Style Default => this[32];
        public Style LineNumber => this[33];
        public Style BraceLight => this[34];
        public Style BraceBad => this[35];
        public Style ControlChar => this[36];
        public Style IndentGuide => this[37];
        public Style LastPredefined => this[39];
        public Style Max => this[127];
    }

    /// <summary>The selection of the control's text.</summary>
    public class Selection
    {
        readonly Scintilla owner;
        internal Selection(Scintilla owner) { this.owner = owner; }
        public int Start { get => owner.SelectionStart; set => owner.SelectionStart = value; }
        public int Length { get => owner.SelectionLength; set => owner.SelectionLength = value; }
        public string Text { get => owner.SelectedText; set => owner.SelectedText = value; }
        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
        public Color BackColorUnfocused { get; set; }
    }

    /// <summary>One line of the text (numbered from 0); setting Text replaces the line.</summary>
    public class Line
    {
        readonly Scintilla owner;
        internal Line(Scintilla owner, int number) { this.owner = owner; Number = number; }
        public int Number { get; }
        public string Text
        {
            get => owner.Text.Split('\n')[Number].TrimEnd('\r');
            set
            {
                var lines = owner.Text.Split('\n');
                bool cr = lines[Number].EndsWith("\r");
                lines[Number] = value + (cr ? "\r" : "");
                owner.Text = string.Join("\n", lines);
            }
        }
    }

    public class LineCollection
    {
        readonly Scintilla owner;
        internal LineCollection(Scintilla owner) { this.owner = owner; }
        public int Count => owner.Text.Split('\n').Length;
        public Line this[int index] => new Line(owner, index);
        /// <summary>The line holding the caret.</summary>
        public Line Current => new Line(owner, owner.Text.Substring(0, owner.CurrentPos).Count(c => c == '\n'));
    }

    public class ConfigurationManager
    {
        public string Language { get; set; }
    }

    public class Lexing
    {
        readonly Dictionary<int, string> keywords = new Dictionary<int, string>();
        public void SetKeywords(int set, string list) { keywords[set] = list; }
    }

    public class AutoComplete
    {
        public string ListString { get; set; }
        public bool IsCaseSensitive { get; set; }
    }

    public class Indentation
    {
        public int IndentWidth { get; set; }
        public bool TabIndents { get; set; }
        public bool UseTabs { get; set; }
        public int TabWidth { get; set; }
        public SmartIndent SmartIndentType { get; set; }
    }

    public class Scrolling
    {
        public int HorizontalWidth { get; set; }
    }

    public class UndoRedo
    {
        readonly TextBoxBase owner;
        internal UndoRedo(TextBoxBase owner) { this.owner = owner; }
        public void EmptyUndoBuffer() => owner.ClearUndo();
    }

    /// <summary>The find, replace, go-to and print dialogs: this stand-in shows none.</summary>
    public class FindReplace
    {
        public void ShowFind() { }
        public void ShowReplace() { }
    }

    public class GoTo
    {
        public void ShowGoToDialog() { }
    }

    public class Printing
    {
        public bool Print() => false;
        public void PrintPreview() { }
        public void ShowPageSetupDialog(IWin32Window owner) { }
    }

    public class Scintilla : TextBox
    {
        public Scintilla()
        {
            Multiline = true;
            AcceptsTab = true;
            ScrollBars = ScrollBars.Both;
            WordWrap = false;
            Selection = new Selection(this);
            Lines = new LineCollection(this);
            UndoRedo = new UndoRedo(this);
        }

        public StyleCollection Styles { get; } = new StyleCollection();
        public new Selection Selection { get; }
        public new LineCollection Lines { get; }
        public ConfigurationManager ConfigurationManager { get; } = new ConfigurationManager();
        public Lexing Lexing { get; } = new Lexing();
        public AutoComplete AutoComplete { get; } = new AutoComplete();
        public Indentation Indentation { get; } = new Indentation();
        public Scrolling Scrolling { get; } = new Scrolling();
        public UndoRedo UndoRedo { get; }
        public FindReplace FindReplace { get; } = new FindReplace();
        public GoTo GoTo { get; } = new GoTo();
        public Printing Printing { get; } = new Printing();
        public bool IsBraceMatching { get; set; }
        public bool IsReadOnly { get => ReadOnly; set => ReadOnly = value; }

        /// <summary>The caret position (a character index).</summary>
        public int CurrentPos
        {
            get => SelectionStart;
            set { SelectionStart = Math.Max(0, Math.Min(value, TextLength)); SelectionLength = 0; }
        }

        public event EventHandler SelectionChanged;
        /// <summary>
        /// This stub raises SelectionChanged only after a key or mouse button is released, so caret
        /// moves and selections made from code, through CurrentPos or Selection.Start, raise
        /// nothing; Scintilla reports a selection change whatever made it.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e) { base.OnKeyUp(e); SelectionChanged?.Invoke(this, EventArgs.Empty); }
        protected override void OnMouseUp(MouseEventArgs e) { base.OnMouseUp(e); SelectionChanged?.Invoke(this, EventArgs.Empty); }

        /// <summary>The column of a position within its line.</summary>
        public int GetColumn(int position) => position - Text.Substring(0, position).LastIndexOf('\n') - 1;

        public void InsertText(int position, string text)
        {
            // Replacing the whole Text here puts the caret back at the start and makes the edit
            // box drop its undo history. Scintilla's InsertText edits in place, records an undo
            // step, and carries a caret that lies after the insertion point along with its text.
            Text = Text.Insert(Math.Max(0, Math.Min(position, TextLength)), text);
        }

        /// <summary>The word (letters, digits, '-', '_', '*') around a position.</summary>
        public string GetWordFromPosition(int position)
        {
            string t = Text;
            Func<char, bool> w = c => char.IsLetterOrDigit(c) || c == '-' || c == '_' || c == '*';
            int s = Math.Max(0, Math.Min(position, t.Length)), e = s;
            while (s > 0 && w(t[s - 1])) s--;
            while (e < t.Length && w(t[e])) e++;
            return t.Substring(s, e - s);
        }
    }
}
