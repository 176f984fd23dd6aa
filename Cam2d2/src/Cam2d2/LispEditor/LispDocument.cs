/*
 * Hosts a Scintilla editor as one tab of LispEditForm3. The constructor docks it into its TabPage,
 * sets up Lisp lexing, keywords, autocomplete, colours and two-space indentation, and records the
 * file's last write time. The tab caption shows the file name, plus an asterisk while modified;
 * both the FileName setter and ModifiedChanged refresh it. FileDate holds the last timestamp seen
 * on disk: LoadFile sets it, and ReloadIfNeeded compares against it to pick up outside edits.
 * Selection changes ask the parent form to update its status bar.
 */
using DALVEREX.DORROTRA;
using ScintillaNET;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Cam2d2.LispEditor
{
    public class LispDocument : Scintilla
    {
        TabPage tabpage;
        string filename;
        public LispFileType FileType;
        LispEditForm3 parent;
        /// <summary>
        /// If the file did not exist at construction, this keeps its default value, so a later
        /// ReloadIfNeeded treats any existing file as changed.
        /// </summary>
        public DateTime FileDate;

        public LispDocument(LispEditForm3 parent, TabPage tabpage, string filename, LispFileType filetype, string keywords, string autocomplete)
        {
            FileType = filetype;
            this.filename = filename;
            this.tabpage = tabpage;
            this.parent = parent;
            Dock = DockStyle.Fill;
            tabpage.Controls.Add(this);
            // This goes through the FileName setter to set the tab caption, so tabpage must be
            // assigned first.
            FileName = filename;
            // SetStyle derives each style's font from this Font, so it must be set before the
            // SetStyle calls.
            Font = font;
            IsBraceMatching = true;
            ConfigurationManager.Language = "lisp";
            Lexing.SetKeywords(0, keywords);
            AutoComplete.ListString = autocomplete;
            AutoComplete.IsCaseSensitive = false;

            SetStyle(2, Color.Black);
            SetStyle(10, Color.Red);
            SetStyle(3, Color.Blue);
            SetStyle(34, Color.White);
            SetStyle(35, Color.Orange);
            SetStyle(1, Color.Gray, italic: true);
            SetStyle(32, Color.Black);
            SetStyle(9, Color.Black);
            SetStyle(0, Color.Black);
            SetStyle(6, Color.Magenta);
            SetStyle(11, Color.DarkBlue);



            ModifiedChanged += LispDocument_ModifiedChanged;
            SelectionChanged += LispDocument_SelectionChanged;

            Selection.BackColor = Color.DarkBlue;
            Selection.ForeColor = Color.White;
            Selection.BackColorUnfocused = Color.Black;
            Selection.ForeColor = Color.LightGray;


            Indentation.IndentWidth = 2;
            Indentation.TabIndents = false;
            Indentation.UseTabs = false;
            Indentation.TabWidth = 2;
            Indentation.SmartIndentType = ScintillaNET.SmartIndent.CPP;
            // A missing file or an access failure leaves FileDate at its default.
            try
            {
                if (System.IO.File.Exists(filename))
                {
                    FileInfo fi = new FileInfo(filename);
                    FileDate = fi.LastWriteTime;
                }
            }
            catch { }
        }

        /// <summary>
        /// Removes trailing spaces, tabs and line-break characters on each line, and writes a line
        /// back only when something was removed; for example "(a)  " becomes "(a)".
        /// </summary>
        public void TrimLineEndings()
        {
            char[] skip = new char[] { '\n', '\r', '\t', ' ' };
            int l = Lines.Count;
            for (var i = 0; i < l; i++)
            {
                var x = Lines[i].Text.TrimEnd(skip);
                if (x.Length != Lines[i].Text.Length)
                    Lines[i].Text = x;
            }
        }

        private void LispDocument_SelectionChanged(object sender, EventArgs e)
        {
            parent.UpdateStatusBar();
        }

        /// <summary>
        /// Applies the flags on top of the control's Font; a White foreground also gets a LightBlue
        /// background.
        /// </summary>
        private void SetStyle(int index, Color color, bool bold = false, bool italic = false, bool underline = false)
        {
            FontStyle fontStyle = FontStyle.Regular;
            if (bold) fontStyle |= FontStyle.Bold;
            if (italic) fontStyle |= FontStyle.Italic;
            if (underline) fontStyle |= FontStyle.Underline;
            Styles[index].ForeColor = color;
            if (color == Color.White)
                Styles[index].BackColor = Color.LightBlue;
            Styles[index].Font = new Font(Font, fontStyle);
        }

        /// <summary>
        /// X is the caret's column and Y is the current line number.
        /// </summary>
        public Point Position
        {
            get
            {
                int p = CurrentPos;
                int x = GetColumn(p);
                int y = Lines.Current.Number;
                return new Point(x, y);
            }
        }

        /// <summary>
        /// Matches "(defun" or "(defcmd" in any case, then one or more spaces and a name that ends
        /// at a space or parenthesis. Each name maps to its start offset; for example "(DEFUN foo
        /// (x)" gives foo → 7. When a name repeats, the last match wins. touppercase folds names
        /// through CoreAPI.ToUpper, so different casings merge into one entry.
        /// </summary>
        public System.Collections.Generic.Dictionary<string,int> CollectExistingDefuns(bool touppercase)
        {
            var ret = new System.Collections.Generic.Dictionary<string, int>();

            var reg = new Regex(@"\((defun|defcmd) +([^ \(\)]+)", RegexOptions.IgnoreCase);
            foreach (Match m in reg.Matches(Text))
            {
                var g = m.Groups[2];
                var name = g.Value;
                if (touppercase)
                    name = CoreAPI.ToUpper(name);
                int pos = g.Index;
                ret[name] = pos;
            }
            return ret;
        }

        public void InsertSnippet(Keys keycode)
        {
        }

        private void LispDocument_ModifiedChanged(object sender, EventArgs e)
        {
            UpdateFilename();
        }

        /// <summary>
        /// Preparation documents are never reloaded. FileDate is updated before the question is
        /// asked, so a declined change is not offered again. When the answer is Yes, or question is
        /// false, the text is reloaded, the caret is put back at the same offset and the method
        /// returns true.
        /// </summary>
        public bool ReloadIfNeeded(bool question)
        {
            if (FileType != LispFileType.Preparation)
            {
                if (System.IO.File.Exists(filename))
                {
                    System.IO.FileInfo fi = new System.IO.FileInfo(filename);
                    if (fi.LastWriteTime != FileDate)
                    {
                        FileDate = fi.LastWriteTime;
                        var response = DialogResult.Yes;
                        if (question)
                            response = MessageBox.Show("Load modified file " + filename + "?", "Reload", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (response == DialogResult.Yes)
                        {
                            var cur = CurrentPos;
                            LoadFile(filename, Encoding.UTF8);
                            CurrentPos = cur;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Clearing Modified after replacing Text marks the loaded content as unchanged.
        /// </summary>
        public void LoadFile(string fname, Encoding enc)
        {
            Text = System.IO.File.ReadAllText(fname, enc);
            FileInfo fi = new FileInfo(fname);
            FileDate = fi.LastWriteTime;
            Modified = false;
        }

        /// <summary>
        /// Neither FileDate nor Modified changes here; unless the caller updates FileDate, the next
        /// ReloadIfNeeded sees the saved file as changed on disk.
        /// </summary>
        public void SaveFile(string fname, Encoding enc)
        {
            System.IO.File.WriteAllText(fname, Text, enc);
        }

        public string FileName
        {
            get
            {
                return filename;
            }
            set
            {
                filename = value;
                tabpage.Text = Path.GetFileName(value) + (Modified ? " *" : "");
            }
        }

        public void UpdateFilename()
        {
            tabpage.Text = Path.GetFileName(filename) + (Modified ? " *" : "");
        }


        /// <summary>
        /// One font instance is shared by every document.
        /// </summary>
        private static Font font = new Font("Courier New", 10);
    }
}
