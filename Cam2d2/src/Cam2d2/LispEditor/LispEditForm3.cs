/*
 * A tabbed Lisp source editor with an interactive console underneath. Each tab's TabPage carries
 * its LispDocument in Tag, and the menus, toolbar and helpers all reach the active document
 * through CurrentDocument. The console pane is a Scintilla control whose typed input is evaluated
 * by the LispEngine passed to the constructor. Static fields hold the keyword and autocomplete
 * lists, the code templates, a pending error and two special tab pages, so they outlive a single
 * form and are shared by every instance. Callers get a form from CreateForPosting or
 * CreateForAppEdit, may call SetError before showing it, and read Run after it closes.
 */
using DORROTRA.Report2;
using DORROTRA.ILISP;
using DALVEREX.DORROTRA;
using PSN;
using ScintillaNET;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Path = System.IO.Path;

namespace Cam2d2.LispEditor {
    /// <summary>
    /// The main menu built in CreateMenus and the designer toolbar are bound to the same click
    /// handlers, so a change to a handler affects both.
    /// </summary>
    public class LispEditForm3 : Form {
        /// <summary>
        /// Shared by all instances: the first constructor that finds the console pane expanded
        /// collapses it and clears this flag, so later forms keep the designer layout.
        /// </summary>
        private static bool firstshow = true;

        private LispEngine lispengine;
        /// <summary>
        /// Refilled by ParseCodeTemplates on each CreateForPosting call and read by insertClick; it
        /// stays empty when no template file exists.
        /// </summary>
        private static System.Collections.Generic.List<CodeTemplate> CodeTemplates = new System.Collections.Generic.List<CodeTemplate>();
        /// <summary>
        /// Newline-separated word list handed to every new LispDocument; the constructor replaces
        /// this initial value through ParseLispSymbols before any document is created.
        /// </summary>
        private static string keywords = "(),\n";
        /// <summary>
        /// Read from disk once per process and joined with newlines like the keywords; if the file
        /// is missing it stays null and the next constructor tries again.
        /// </summary>
        private static string autocomplete = null;

        /// <summary>
        /// The pending error is static so SetError works before any form exists; Form1_Shown
        /// consumes it and then clears it.
        /// </summary>
        private static string error_sourcefile = null;
        private static int error_position = -1;
        private static string error_message = null;

        /// <summary>
        /// These remember the common-library and preparation tabs so that, after a non-advanced
        /// call removed them from the tab control, a later CreateForPosting can add the same pages
        /// back.
        /// </summary>
        private static TabPage tabpage_igemslsp = null;
        private static TabPage tabpage_preparation = null;

        /// <summary>
        /// Text index where the editable console input begins, just after the last "&gt; " prompt;
        /// the key handlers refuse edits before it, making earlier console text read-only history.
        /// </summary>
        private int console_caret_start;

        /// <summary>
        /// Set to null by the help form's own FormClosing handler; helpform_visible records at form
        /// close whether help was open, so the next Shown reopens it.
        /// </summary>
        private ViewDocx helpform;
        private bool helpform_visible;
        /// <summary>
        /// Cleared on every Shown, set by runClick just before closing, and cleared again if a
        /// failed save cancels the close, so callers see true only when closing was triggered by
        /// Run.
        /// </summary>
        public bool Run;

        private Scintilla console;

        /// <summary>
        /// Caret position saved by the last successful gotoFunction; -1 means no jump yet, and only
        /// one level is kept.
        /// </summary>
        private int positionBeforeGotoFunction=-1;

        /// <summary>
        /// ParseLispSymbols must run before any NewFile or OpenFile, because documents take the
        /// keyword list at construction. The console handlers are attached before MakeConsolePrompt
        /// writes the first prompt.
        /// </summary>
        internal LispEditForm3(LispEngine lispengine) {
            InitializeComponent();
            // Runs right after InitializeComponent, before the console and the menus are created
            // in code.
            DALVEREX.DORROTRA.Translator.TranslateForm(this, false);


            console = new Scintilla();
            console.ConfigurationManager.Language = "null";
            console.Dock = System.Windows.Forms.DockStyle.Fill;
            console.Name = "console";
            console.Scrolling.HorizontalWidth = 100;
            // Every console style gets the same size so prompt, output and brace highlights render
            // at one size.
            console.Styles.BraceBad.Size = 7;
            console.Styles.BraceLight.Size = 7;
            console.Styles.ControlChar.Size = 7;
            console.Styles.Default.BackColor = System.Drawing.SystemColors.Window;
            console.Styles.Default.Size = 7;
            console.Styles.IndentGuide.Size = 7;
            console.Styles.LastPredefined.Size = 7;
            console.Styles.LineNumber.Size = 7;
            console.Styles.Max.Size = 7;

            // The handlers named syntaxEdit1_* serve the console, not an editor tab; they enforce
            // the prompt boundary.
            this.console.KeyDown += new System.Windows.Forms.KeyEventHandler(this.syntaxEdit1_KeyDown);
            this.console.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.syntaxEdit1_KeyPress);
            splitContainer1.Panel2.Controls.Add(console);

            CreateMenus();

            this.lispengine=lispengine;
            ParseLispSymbols(lispengine);
            if (autocomplete == null) {
                // Only the first constructor that finds the file loads it; the text then serves
                // every document created afterwards.
                String path = Path.Combine(CoreAPI.PathRoot, "lsp", "autocomplete2.txt");
                if (File.Exists(path)) {
                    string[] words = File.ReadAllLines(path);
                    autocomplete = string.Join("\n", words);
                }
            }
            MakeConsolePrompt();
            if (firstshow) {
                if (!splitContainer1.Panel2Collapsed) {
                    this.splitContainer1.Panel2Collapsed = true;
                    firstshow = false;
                }
            }
        }

        /// <summary>
        /// Base is not called, so the HelpRequested event is not raised here; help is reached
        /// through helpClick instead.
        /// </summary>
        protected override void OnHelpRequested(HelpEventArgs hevent){
            hevent.Handled = true;
        }

        /// <summary>
        /// Cancelling makes a click on the title-bar help button do nothing.
        /// </summary>
        protected override void OnHelpButtonClicked(CancelEventArgs e) {
            e.Cancel=true;
        }


        /// <summary>
        /// A null handler or Shortcut.None leaves the item without a click handler or shortcut; the
        /// item is added to parent and also returned.
        /// </summary>
        private MenuItem AddMenuItem(MenuItem parent, string caption, EventHandler click, Shortcut sc) {

            MenuItem i=new MenuItem(caption);
            if (click != null)
                i.Click+=click;

            if (sc != Shortcut.None)
                i.Shortcut=sc;

            parent.MenuItems.Add(i);
            return i;
        }

        /// <summary>
        /// Menus are built in code rather than in the designer. Exit uses Alt+F4 and Close (current
        /// tab only) uses Ctrl+F4.
        /// </summary>
        private void CreateMenus() {
            Menu=new MainMenu();
            MenuItem FileMenu=Menu.MenuItems.Add("File");
            MenuItem EditMenu=Menu.MenuItems.Add("Edit");
            MenuItem HelpMenu=Menu.MenuItems.Add("Help");

            AddMenuItem(FileMenu, "New", new EventHandler(newClick), Shortcut.CtrlN);
            AddMenuItem(FileMenu, "Open", new EventHandler(openClick), Shortcut.CtrlO);
            AddMenuItem(FileMenu, "Save", new EventHandler(saveClick), Shortcut.CtrlS);
            AddMenuItem(FileMenu, "Save As...", new EventHandler(saveAsClick), Shortcut.CtrlShiftS);
            AddMenuItem(FileMenu, "Close", new EventHandler(closeClick), Shortcut.CtrlF4);
            FileMenu.MenuItems.Add("-");
            AddMenuItem(FileMenu, "Print Layout", new EventHandler(printPreviewClick),Shortcut.None);
            AddMenuItem(FileMenu, "&Print", new EventHandler(printClick), Shortcut.CtrlP);
            AddMenuItem(FileMenu, "Page Setup", new EventHandler(pageSetupClick), Shortcut.None);
            FileMenu.MenuItems.Add("-");
            AddMenuItem(FileMenu, "Exit", new EventHandler(exitClick), Shortcut.AltF4);

            AddMenuItem(EditMenu, "Search", new EventHandler(findClick), Shortcut.CtrlF);
            AddMenuItem(EditMenu, "Replace", new EventHandler(replaceClick), Shortcut.CtrlH);
            AddMenuItem(EditMenu, "Goto Line", new EventHandler(gotoLineClick), Shortcut.CtrlG);
            AddMenuItem(EditMenu, "List Functions", new EventHandler(functionsClick), Shortcut.F8);
            AddMenuItem(EditMenu, "Goto Function", new EventHandler(gotoFunction), Shortcut.F2);
            AddMenuItem(EditMenu, "Undo Goto Function", new EventHandler(undoGotoFunction), Shortcut.F4);
            AddMenuItem(EditMenu, "Insert Function", new EventHandler(insertClick), Shortcut.None);
            AddMenuItem(EditMenu, "Run", new EventHandler(runClick), Shortcut.F5);
            AddMenuItem(HelpMenu, "Help", new EventHandler(helpClick), Shortcut.F1);
        }
       
        /// <summary>
        /// Restores only the caret, not the selection; consecutive jumps overwrite the saved
        /// position, so only the latest can be undone.
        /// </summary>
        private void undoGotoFunction(object sender, EventArgs e) {
            if (positionBeforeGotoFunction < 0)
                return;
            if (CurrentDocument == null)
                return;
            CurrentDocument.CurrentPos = positionBeforeGotoFunction;
        }

        /// <summary>
        /// Uses the word under the caret as a function name and compares it case-insensitively with
        /// the keys of the defun map, whose values are text positions. For example, with the caret
        /// on "foo" and a key "FOO" at 120, the caret moves to 120 and three characters are
        /// selected. The old position is saved only when a match is found.
        /// </summary>
        private void gotoFunction(object sender, EventArgs e) {
            LispDocument doc = CurrentDocument;
            if (doc != null) {
                Dictionary<string, int> functions = doc.CollectExistingDefuns(false);
                string funcName = doc.GetWordFromPosition(doc.CurrentPos).ToUpperInvariant();
                if (string.IsNullOrWhiteSpace(funcName))
                    return;

                foreach (var kvp in functions) {
                    if (kvp.Key.ToUpperInvariant() == funcName) {
                        positionBeforeGotoFunction = doc.CurrentPos;
                        doc.CurrentPos = kvp.Value;
                        doc.Selection.Start = kvp.Value;
                        doc.Selection.Length = funcName.Length;
                        return;
                    }
                }
                MessageBox.Show("Function not found in this file: " + funcName);
            }
        }

        private void FuncMenu_Popup(object sender, EventArgs e) {
            MessageBox.Show("No implementation done, yet.");
        }

        /// <summary>
        /// Static, so an error can be queued before the form is shown; Form1_Shown selects that
        /// file's tab, moves the caret to the position and prints the message.
        /// </summary>
        public static void SetError(string sourcefile,int sourceposition,string message){
            error_sourcefile= sourcefile;
            error_position= sourceposition;
            error_message= message;
        }

        /// <summary>
        /// Clears state shared by every instance, not just this form.
        /// </summary>
        public void ResetError(){
            error_sourcefile=null;
            error_position=-1;
            error_message=null;
        }

        protected override bool ProcessDialogKey(Keys keyData) {
            // Alt+W with a document tab active inserts a fixed string at the caret and moves the
            // caret past its full length; returning true ends processing of the key. With no
            // document, the key goes to base handling.
            if (keyData == (Keys.W | Keys.Alt) && CurrentDocument != null) {
                string sNew = "W cetki \x00DF=Çetki ⌀=Φ ⊻=V ∇=W \x00B0=⚬\x00B9\x00B2\x00B3ⁿ∞±";
                CurrentDocument.InsertText(CurrentDocument.CurrentPos, sNew);
                CurrentDocument.CurrentPos += sNew.Length;
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Returns a new form, or the given one refreshed, holding three special documents: the
        /// common library file, a read-only preparation buffer and the post-processor file.
        /// Existing tabs are classified by FileType and reloaded, and missing ones are opened. Tabs
        /// already showing another file are repointed. In non-advanced mode the common and
        /// preparation tabs are detached but kept in the static fields for a later advanced call.
        /// </summary>
        internal static LispEditForm3 CreateForPosting(LispEngine lispengine, MachineType mactype,
            LispEditForm3 form, bool advancedmode, string postfile, string preparationstring) {


            if (form == null) {
                form = new LispEditForm3(lispengine);
            }
            // The engine's output callback is reassigned on every call, so engine output goes to
            // the console of the form most recently passed here.
            lispengine.StdOutCallback = new LispTextOutDelegate(delegate(string s) {
                form.console.AppendText(s + Environment.NewLine);
            });

            // Adds back pages removed by an earlier non-advanced call; the IndexOf check keeps a
            // page from being added twice.
            if ((tabpage_igemslsp != null) && (form.tabControl1.TabPages.IndexOf(tabpage_igemslsp) < 0))
                form.tabControl1.TabPages.Add(tabpage_igemslsp);

            if ((tabpage_preparation != null) && (form.tabControl1.TabPages.IndexOf(tabpage_preparation) < 0))
                form.tabControl1.TabPages.Add(tabpage_preparation);

            LispDocument docDORROTRALsp = null;
            LispDocument docPreparation = null;
            LispDocument docPost = null;
            // If two tabs share a file type, the later tab wins. ReloadIfNeeded(false) runs on
            // every document tab, whatever its type.
            foreach (TabPage page in form.tabControl1.TabPages) {
                LispDocument doc = page.Tag as LispDocument;
                if (doc != null) {
                    if (doc.FileType == LispFileType.PostProcessor)
                        docPost = doc;
                    else if (doc.FileType == LispFileType.DORROTRALsp)
                        docDORROTRALsp = doc;
                    else if (doc.FileType == LispFileType.Preparation)
                        docPreparation = doc;

                    doc.ReloadIfNeeded(false);
                }
            }
            if (docDORROTRALsp == null) {
                // OpenFile returns null when loading throws, so the static page is recorded only
                // after a successful open.
                docDORROTRALsp = form.OpenFile(NCLisp2.CommonLSPFile,LispFileType.DORROTRALsp);
                if (docDORROTRALsp != null)
                    tabpage_igemslsp = docDORROTRALsp.Parent as TabPage;
            } else if (docDORROTRALsp.FileName != NCLisp2.CommonLSPFile) {
                docDORROTRALsp.FileName = NCLisp2.CommonLSPFile;
                docDORROTRALsp.LoadFile(NCLisp2.CommonLSPFile, Encoding.UTF8);
                docDORROTRALsp.UndoRedo.EmptyUndoBuffer();
            }

            // The preparation text is generated by the caller, not read from disk; Modified is
            // cleared so it never counts as unsaved when the form closes.
            if (docPreparation == null) {
                // preparation code
                docPreparation = form.NewFile(LispFileType.Preparation);
                docPreparation.Text = preparationstring;
                docPreparation.IsReadOnly = true;
                docPreparation.FileName = "<Preparation Code> (for debugging purposes only)";
                tabpage_preparation = docPreparation.Parent as TabPage;
                docPreparation.Modified = false;
            } else if (docPreparation.Text != preparationstring) {
                // Read-only is lifted around the assignment because the editor rejects text
                // changes while read-only, then restored.
                docPreparation.IsReadOnly = false;
                docPreparation.Text = preparationstring;
                docPreparation.Modified = false;
                docPreparation.IsReadOnly = true;
            }

            if (docPost == null) {
                docPost = form.OpenFile(postfile, LispFileType.PostProcessor);
            } else if (docPost.FileName != postfile) {
                docPost.FileName = postfile;
                docPost.LoadFile(postfile, Encoding.UTF8);
            }

            // Only the tab pages are removed; the documents stay reachable through
            // tabpage_preparation and tabpage_igemslsp and return on the next advanced call.
            if (!advancedmode) {
                form.tabControl1.TabPages.Remove(docPreparation.Parent as TabPage);
                if (docDORROTRALsp != null)
                    form.tabControl1.TabPages.Remove(docDORROTRALsp.Parent as TabPage);
            }

            ParseCodeTemplates(mactype);

            // The flag is set only after the directory check passes, so a failed check is retried
            // on the next call; after that the dialogs keep whatever directory the user navigated
            // to.
            if (!opendirinitialized) {
                string aincdir = CoreAPI.PathShared + "\\mcs_scripts\\";
                if (CoreAPI.DirectoryExists(aincdir, 3000)) {
                    form.openFileDialog1.InitialDirectory = aincdir;
                    form.saveFileDialog1.InitialDirectory = aincdir;
                    opendirinitialized = true;
                }
            }

            return form;
        }

        /// <summary>
        /// Reuses or creates a form and brings the given file's tab forward. Every open document is
        /// reloaded if needed. The path match is exact string equality, so a path differing only in
        /// case or form opens a second tab. A file that does not exist opens nothing, and the form
        /// is returned either way.
        /// </summary>
        internal static LispEditForm3 CreateForAppEdit(LispEngine lispengine, LispEditForm3 form, String file) {
            if (form == null) {
                form = new LispEditForm3(lispengine);
                // Only a newly created form drops toolStripButton5, the toolbar button wired to
                // insertClick.
                form.toolStripButton5.Dispose(); // menu post editor
            }
            lispengine.StdOutCallback = new LispTextOutDelegate(delegate(string s) {
                form.console.AppendText(s + Environment.NewLine);
            });
            LispDocument doc = null;
            foreach (TabPage page in form.tabControl1.TabPages) {
                LispDocument _doc = page.Tag as LispDocument;
                if (_doc != null) {
                    _doc.ReloadIfNeeded(false);
                    if (_doc.FileName == file) {
                        form.tabControl1.SelectedTab = page;
                        doc = _doc;
                    }
                }
            }
            if (doc == null) {
                if (File.Exists(file)) {
                    doc = form.OpenFile(file, LispFileType.Standard);
                }
            }

            return form;
        }

        /// <summary>
        /// Null when no document is active, when the document has only a generated name such as
        /// NewFile3, or when its file no longer exists.
        /// </summary>
        public string CurrentFileName {
            get {
                var doc = CurrentDocument;
                if (doc == null)
                    return null;
                var filename = doc.FileName;
                if (filename == null || !File.Exists(filename))
                    return null;
                return filename;
            }
        }
        /// <summary>
        /// The template file is split on '#'. In each chunk the first line becomes the tooltip and
        /// the rest is the code, which must contain "defun &lt;name&gt; " for the chunk to count.
        /// For example, "Header\n(defun foo (x) ...)" gives tooltip "Header", name "foo" and code
        /// "(defun foo (x) ...)". A chunk with no newline is skipped. A '#' inside code also splits
        /// a chunk. The list is cleared first so templates from an earlier machine type don't
        /// linger.
        /// </summary>
        private static void ParseCodeTemplates(MachineType mactype) {
            CodeTemplates.Clear();
            string templatefile = TemplateFileFromMachineType(mactype);
            string path = CoreAPI.PathRoot + @"\lsp\CodeTemplates\" + templatefile;
            Regex r = new Regex(@"defun (?<name>\S+) ", RegexOptions.IgnoreCase);
            if (File.Exists(path)) {
                var items = File.ReadAllText(path).Split(new string[1] { "#" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string _item in items) {
                    string ItemText = "";
                    ItemText = _item.Split('\n')[0].Trim();
                    int code_idx = _item.IndexOf('\n');
                    if (code_idx >= 0) {
                        string code = _item.Substring(code_idx).Trim();
                        Match m = r.Match(code);
                        if (m.Success) {
                            string funcname = m.Groups["name"].Value;
                            CodeTemplates.Add(new CodeTemplate(code, funcname, ItemText));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Any machine type not listed falls back to the generic template file.
        /// </summary>
        private static String TemplateFileFromMachineType(MachineType type) {
            switch (type) {
                case MachineType.GAS: return "OtherTemplatesGAS.txt";
                case MachineType.LASER: return "OtherTemplatesLaser.txt";
                case MachineType.PLASMA: return "OtherTemplatesPlasma.txt";
                case MachineType.WATER: return "OtherTemplatesWater.txt";
                default: return "OtherTemplates.txt";
            }
        }
        /// <summary>
        /// Collects every engine symbol bound to a LispFunction or LispSharpDelegate, adds each
        /// name twice (through CoreAPI.ToUpper and CoreAPI.ToLower) plus seven fixed names, and
        /// overwrites the static keyword list used by all documents created later.
        /// </summary>
        private void ParseLispSymbols(LispEngine L) {
            var funcs = new List<string>();
            foreach (var sym in L.SymbolLUT.Values) {
                if (sym.Value is LispFunction || sym.Value is LispSharpDelegate) {
                    funcs.Add(DALVEREX.DORROTRA.CoreAPI.ToUpper(sym.Name));
                    funcs.Add(DALVEREX.DORROTRA.CoreAPI.ToLower(sym.Name));
                }
            }

            funcs.Add("EERSTE_MATERIAAL_FOUT");
            funcs.Add("LASPARAMETERS_LEZEN_FOUT");
            funcs.Add("MATERIAALDUUR");
            funcs.Add("PVSVERSION");
            funcs.Add("TIJDVOORFRESKOP");
            funcs.Add("TIJDNAFRESKOP");
            funcs.Add("SNIJDENZONDERBEWERKING");

            keywords = string.Join("\n", funcs);
        }

        private void toolStripButton1_Click(object sender, EventArgs e) {
            NewFile(LispFileType.Standard);
        }

        /// <summary>
        /// Static and never reset, so generated names keep counting up across forms: NewFile1,
        /// NewFile2 and so on.
        /// </summary>
        static int noname_counter = 1;
        /// <summary>
        /// The generated name is not a file on disk, so the first save of such a document goes
        /// through SaveAs. Tag links the tab to its document, which CurrentDocument relies on.
        /// </summary>
        public LispDocument NewFile(LispFileType type) {
            TabPage t = new TabPage();
            LispDocument ld = new LispDocument(this, t, "NewFile" + (noname_counter++), type, keywords, autocomplete);
            t.Tag = ld;
            tabControl1.TabPages.Add(t);
            tabControl1.SelectedTab = t;
            UpdateStatusBar();
            ld.Focus();
            UpdateCaption();
            return ld;
        }

        private void saveClick(object sender, EventArgs e) {
            SaveFile();
        }

        /// <summary>
        /// Falls back to the Save As dialog when the document's name is not an existing file.
        /// Line-end trimming happens before the write, and FileDate is refreshed from disk
        /// afterwards. Returns false only when no document is active or the dialog is cancelled;
        /// callers treat false as abort.
        /// </summary>
        private bool SaveFile() {
            LispDocument doc = CurrentDocument;
            if (doc == null)
                return false;

            var savefile = doc.FileName;
            if (!File.Exists(savefile)) {
                return SaveAs();
            }
            doc.TrimLineEndings();
            doc.SaveFile(savefile, Encoding.UTF8);
            doc.Modified = false;
            var f = new FileInfo(savefile);
            doc.FileDate = f.LastWriteTime;
            return true;
        }

        /// <summary>
        /// Null when there are no tabs, no selected tab, or the selected tab's Tag is not a
        /// LispDocument.
        /// </summary>
        private LispDocument CurrentDocument {
            get {
                if (tabControl1.TabPages.Count == 0)
                    return null;
                if (tabControl1.SelectedTab == null)
                    return null;
                return tabControl1.SelectedTab.Tag as LispDocument;
            }
        }

        private void saveAsClick(object sender, EventArgs e) {
            SaveAs();
        }

        /// <summary>
        /// The dialog is seeded with the current folder and name only when the file exists;
        /// otherwise the name is blank and the dialog keeps its last directory. Returns false on
        /// cancel.
        /// </summary>
        private bool SaveAs() {
            LispDocument doc = CurrentDocument;
            if (doc == null)
                return false;
            if (File.Exists(doc.FileName)) {
                saveFileDialog1.InitialDirectory = Path.GetDirectoryName(doc.FileName);
                saveFileDialog1.FileName = Path.GetFileName(doc.FileName);
            } else
                saveFileDialog1.FileName = "";

            if (saveFileDialog1.ShowDialog() == DialogResult.OK) {
                doc.TrimLineEndings();
                doc.SaveFile(saveFileDialog1.FileName, Encoding.UTF8);
                doc.FileName = saveFileDialog1.FileName;
                var f = new FileInfo(doc.FileName);
                doc.FileDate = f.LastWriteTime;
                UpdateCaption();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears the console on every show. If an error was queued, the console is opened, each
        /// tab whose file name equals the error file is selected with its caret at the error
        /// position, and the message is printed line by line. The error is then cleared so a later
        /// show doesn't repeat it.
        /// </summary>
        private void Form1_Shown(object sender, EventArgs e) {
            Run = false;

            console.Text = "";
            if (error_sourcefile != null) {
                this.splitContainer1.Panel2Collapsed = false;
                foreach (TabPage page in tabControl1.TabPages) {
                    LispDocument doc = page.Tag as LispDocument;
                    if (doc != null) {
                        if (doc.FileName == error_sourcefile) {
                            tabControl1.SelectedTab = page;
                            doc.CurrentPos = error_position;
                        }
                    }
                }
                if (error_message != null) {
                    foreach (var s in error_message.Split('\n')) {
                        console.AppendText(s + Environment.NewLine);
                    }
                }
            }
            ResetError();
            MakeConsolePrompt();
            if (helpform_visible)
                helpClick(null, new EventArgs());
        }

        private void UpdateCaption() {
            if (CurrentDocument != null)
                this.Text = "DORROTRA LISP Editor - " + CurrentDocument.FileName;
            else
                this.Text = "DORROTRA LISP Editor";
        }

        /// <summary>
        /// Keeps the focus, the caption and the line/column display in step with the newly selected
        /// tab.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e) {
            var doc = CurrentDocument;
            if (doc != null)
                doc.Focus();
            UpdateCaption();
            UpdateStatusBar();
        }

        private void newClick(object sender, EventArgs e) {
            NewFile(LispFileType.Standard);
        }

        private void exitClick(object sender, EventArgs e) {
            Close();
        }
        
        private void findClick(object sender, EventArgs e) {
            LispDocument doc = CurrentDocument;
            if (doc == null)
                return;
            doc.FindReplace.ShowFind();
        }

        private void replaceClick(object sender, EventArgs e) {
            LispDocument doc = CurrentDocument;
            if (doc == null)
                return;
            doc.FindReplace.ShowReplace();
        }

        private void gotoLineClick(object sender, EventArgs e) {
            LispDocument doc = CurrentDocument;
            if (doc == null)
                return;
            doc.GoTo.ShowGoToDialog();
        }

        /// <summary>
        /// Any exception from printing is discarded and nothing is reported.
        /// </summary>
        private void printClick(object sender, EventArgs e) {
            LispDocument doc = CurrentDocument;
            if (doc == null)
                return;
            try {
                doc.Printing.Print();
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Shared by every instance; set once CreateForPosting has pointed both file dialogs at the
        /// shared scripts folder.
        /// </summary>
        private static bool opendirinitialized = false;

        /// <summary>
        /// Starts the dialog in the current file's folder when that file exists and the directory
        /// check passes; otherwise the dialog keeps its last directory.
        /// </summary>
        private void openClick(object sender, EventArgs e) {
            openFileDialog1.FileName = "";
            if (CurrentFileName != null) {
                var dir = Path.GetDirectoryName(CurrentFileName);
                if (CoreAPI.DirectoryExists(dir, 3000))
                    openFileDialog1.InitialDirectory = dir;
            }

            if (openFileDialog1.ShowDialog() == DialogResult.OK) {
                OpenFile(openFileDialog1.FileName, LispFileType.Standard);
            }
        }

        /// <summary>
        /// The tab is added and selected before loading, and the undo buffer is emptied so the load
        /// itself cannot be undone. Any exception makes the method return null, and the caption is
        /// updated only on success.
        /// </summary>
        public LispDocument OpenFile(String filename, LispFileType type) {
            LispDocument doc = null;
            try {
                TabPage t = new TabPage();
                doc = new LispDocument(this, t, filename, type, keywords, autocomplete);
                t.Tag = doc;
                tabControl1.TabPages.Add(t);
                tabControl1.SelectedTab = t;
                doc.LoadFile(filename, Encoding.UTF8);
                doc.UndoRedo.EmptyUndoBuffer();
            } catch {
                return null;
            }
            UpdateCaption();
            return doc;
        }

        /// <summary>
        /// The newline comes first so output starts below the input line; MakeConsolePrompt then
        /// adds the next prompt on its own line.
        /// </summary>
        private void AddConsoleLine(string l) {
            console.AppendText(Environment.NewLine + l);
        }

        /// <summary>
        /// Return on an earlier console line copies that line, trimmed of blanks and '&gt;'
        /// characters, onto the end of the last line. For example, Enter on "&gt; (+ 1 2)" appends
        /// "(+ 1 2)" to the current input. Return on the last line evaluates everything after
        /// console_caret_start.
        /// </summary>
        private void syntaxEdit1_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Return) {
                int currentLineNo = console.Lines.Current.Number;
                if ((currentLineNo < console.Lines.Count - 1)) {
                    var text = console.Lines[currentLineNo].Text.Trim(' ', '\t', '\r', '\n', '>');
                    console.Lines[console.Lines.Count - 1].Text += text;
                    console.CurrentPos = console.Text.Length;
                } else {
                    string text = console.Text.Substring(console_caret_start);
                    if (text.Trim() != "") {
                        object dostring_result = null;
                        try {
                            // The input is evaluated with "console" as source name; the result, or
                            // an exception's message, is printed and a fresh prompt follows, even
                            // for blank input.
                            dostring_result = lispengine.DoString(text, "console");
                            AddConsoleLine(LispEngine.ObjectToString(dostring_result, true));
                        } catch (Exception ex) {
                            AddConsoleLine(ex.Message);
                        }
                    }
                    MakeConsolePrompt();
                }
                // Both flags are needed so Scintilla does not also insert a line break into the
                // console.
                e.Handled = true;
                e.SuppressKeyPress = true;
                return;
            } else if (e.KeyCode == Keys.Back) {
                // Stops Backspace from erasing the "> " prompt or history once the caret reaches
                // the input start.
                if (console.CurrentPos <= console_caret_start) {
                    e.SuppressKeyPress = true;
                    return;
                }
            } else if (e.KeyCode == Keys.Delete) {
                // Delete is refused when the selection begins inside the history, which would
                // remove read-only text.
                if (console.Selection.Start < console_caret_start) {
                    e.SuppressKeyPress = true;
                    return;
                }
            } else if (e.KeyCode == Keys.Home) {
                // Home goes to the input start, just after "> ", rather than to the start of the
                // line.
                console.CurrentPos = console_caret_start;
                e.SuppressKeyPress = true;
                return;
            } else if (e.KeyCode == Keys.W && e.Modifiers == Keys.Alt) {
                MessageBox.Show("W cetki ß=Çetki ⌀=Φ ⊻=V ∇=W °=⚬¹²³ⁿ∞±");
                return;
            } else
                return;
        }

        /// <summary>
        /// Every place that ends console input or writes output must call this afterwards, because
        /// it resets console_caret_start to the new end of text; a stale index would let history be
        /// edited.
        /// </summary>
        private void MakeConsolePrompt() {
            console.AppendText(Environment.NewLine + "> ");
            console_caret_start = console.Text.Length;
            console.CurrentPos = console.Text.Length;
        }

        /// <summary>
        /// When the caret sits in the history, the typed character is replaced by code 0; the
        /// prompt boundary is checked here because KeyDown passes ordinary keys through.
        /// </summary>
        private void syntaxEdit1_KeyPress(object sender, KeyPressEventArgs e) {
            if (console.CurrentPos < console_caret_start) {
                e.KeyChar = (char)0;
                return;
            } else {
                return;
            }
        }

        /// <summary>
        /// Position gives X as the offset within the line and Y as the line index, both zero-based;
        /// they are shown one-based as "column : line", so (0, 4) reads "1 : 5".
        /// </summary>
        public void UpdateStatusBar() {
            LispDocument doc = CurrentDocument;
            if (doc == null) {
                CoordText.Text = "";
                return;
            }
            System.Drawing.Point p = doc.Position;
            CoordText.Text = (p.X + 1).ToString() + " : " + (p.Y + 1).ToString();
        }

        /// <summary>
        /// Returns Yes when there is nothing to ask about or the file was saved, No when changes
        /// are discarded, and Cancel when the user cancels or the save fails. Only Standard tabs
        /// are disposed; the special tabs are merely detached because the static fields and
        /// CreateForPosting reuse them.
        /// </summary>
        private DialogResult CloseCurrentFile() {
            var result = DialogResult.Yes;
            LispDocument doc = CurrentDocument;
            if (doc != null) {
                TabPage p = doc.Parent as TabPage;
                if (p != null) {
                    if (doc.Modified) {
                        result = MessageBox.Show(LTF.Save + "?", Application.ProductName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                        if (result == DialogResult.Yes) {
                            if (!SaveFile()) {
                                return DialogResult.Cancel;
                            }
                        } else if (result == DialogResult.Cancel) {
                            return DialogResult.Cancel;
                        }
                    }
                    if (doc.FileType == LispFileType.Standard)
                        p.Dispose();
                    else
                        tabControl1.TabPages.Remove(p);
                    UpdateCaption();
                }
            }
            return result;
        }

        private void closeClick(object sender, EventArgs e) {
            CloseCurrentFile();
        }

        /// <summary>
        /// Every modified document is selected in turn, because SaveFile works on CurrentDocument.
        /// There is no discard option: a cancelled or failed save cancels the close and clears Run.
        /// The originally selected tab is restored in all cases.
        /// </summary>
        private void LispEditForm_FormClosing(object sender, FormClosingEventArgs e) {
            var selectedTab = tabControl1.SelectedTab;
            try {
                foreach (TabPage page in tabControl1.TabPages) {
                    LispDocument doc = page.Tag as LispDocument;
                    if (doc != null) {
                        if (doc.Modified) {
                            tabControl1.SelectedTab = page;

                            if (!SaveFile()) {
                                e.Cancel = true;
                                Run = false;
                                break;
                            }
                        }

                    }
                }
            } finally {
                tabControl1.SelectedTab = selectedTab;
            }
            // Records whether help was open so Form1_Shown can reopen it next time.
            if (helpform != null) {
                helpform_visible = true;
                helpform.Close();
            } else {
                helpform_visible = false;
            }
        }

        private void printPreviewClick(object sender, EventArgs e) {
            LispDocument doc = CurrentDocument;
            if (doc == null)
                return;
            doc.Printing.PrintPreview();
        }

        private void pageSetupClick(object sender, EventArgs e) {
            LispDocument doc = CurrentDocument;
            if (doc == null)
                return;
            doc.Printing.ShowPageSetupDialog(this);
        }

        /// <summary>
        /// Finds the word around the caret: if the caret is not on a word character it steps one
        /// left, then expands both ways. In "(setq abc 5)" with X at 9, the space after "abc", idx
        /// moves to 8, expands left to 6, and the length becomes 3, giving "abc".
        /// </summary>
        private void helpClick(object sender, EventArgs e) {
            LispDocument doc = CurrentDocument;
            string funcname = "";
            if (doc != null) {
                System.Drawing.Point p = doc.Position;
                string line = doc.Lines[p.Y].Text;
                var idx = p.X;
                var length = 0;
                if (idx > 0) {
                    if (!IsWordChar(line, idx)) {
                        idx--;
                    }
                }
                if (IsWordChar(line, idx)) {
                    while (idx > 0 && IsWordChar(line, idx - 1)) {
                        idx--;
                    }
                    while (idx + length < line.Length && IsWordChar(line, idx + length)) {
                        length++;
                    }
                    funcname = line.Substring(idx, length);
                }
            }

            var helpfile = ViewDocx.HelpFilePath(HelpMode.Lisp);

            Material2 matactive;
            Machine2 macactive;
            CamAPI.GetMatMacOrDefault(out matactive, out macactive);

            // The help file choice depends on the active machine's UseDORROTRA2LSP flag, not on
            // the document.
            if (macactive.UseDORROTRA2LSP) {
                helpfile = ViewDocx.HelpFilePath(HelpMode.Lisp2);
            }

            if (!File.Exists(helpfile)) {
                MessageBox.Show("Help file not found at:\n\n" + helpfile);
                return;
            }
            // The help window is created once and owned by this form; its FormClosing handler
            // disposes it and nulls the field, so the next request builds a new one. TryJumpTo is
            // called even when no word was found.
            if (helpform == null) {
                helpform = new ViewDocx(helpfile);
                helpform.Owner = this;
                helpform.Location = new System.Drawing.Point(10, 10);
                helpform.FormClosing += delegate(object _sender, FormClosingEventArgs _e) {
                    helpform.Dispose();
                    helpform = null;
                };
            }
            helpform.Show();
            helpform.TryJumpTo(funcname);
        }

        /// <summary>
        /// Out-of-range indexes return false, so callers can probe idx - 1 or past the end without
        /// bounds checks; only whitespace, parentheses and the single quote separate words.
        /// </summary>
        private bool IsWordChar(string line, int index) {
            if (index >= 0 && index < line.Length) {
                var ch = line[index];
                if (char.IsWhiteSpace(ch))
                    return false;
                if (ch == '(' || ch == ')' || ch == '\'')
                    return false; // note: accepting quotes will make doing SearchNext weird, because it selects ' too
                return true;
            }
            return false;
        }

        private void functionsClick(object sender, EventArgs e) {
            LispDocument doc = CurrentDocument;
            if (doc == null)
                return;
            using (var dlg = new FunctionsForm(doc)) {
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// Shows one toggle per code template. A template whose CoreAPI.ToUpper name is already a
        /// key in the document's defun map is disabled. On "Select", the checked templates' code is
        /// appended at the end of the document, not at the caret, each surrounded by line breaks,
        /// and the document is marked modified. No dialog appears when there are no templates.
        /// </summary>
        private void insertClick(object sender, EventArgs e) {
            LispDocument doc = CurrentDocument;
            if (doc == null)
                return;
            var funcs = doc.CollectExistingDefuns(true);


            using (var dlg = new GuppyGUI.Util.Dialog("Insert Function", new string[4] { "Help", "Select", "Cancel", "" })) {
                var g = dlg.Contents;
                var widgets = new List<GuppyGUI.Toggle>();
                foreach (var ct in CodeTemplates) {
                    var c = new GuppyGUI.Toggle(g, ct.FuncName, false);
                    c.Tip = ct.ToolTip;
                    c.Tag = ct.Code;
                    widgets.Add(c);
                    if (funcs.ContainsKey(DALVEREX.DORROTRA.CoreAPI.ToUpper(ct.FuncName))) {
                        c.Enabled = false;
                        c.Checked = false;
                    }
                }
                if (widgets.Count > 0) {
                    if (dlg.ShowModal() as String == "Select") {
                        doc.AppendText(Environment.NewLine);
                        foreach (var c in widgets) {
                            if (c.Checked) {
                                doc.AppendText(Environment.NewLine);
                                var code = c.Tag as String;
                                doc.AppendText(code);
                                doc.AppendText(Environment.NewLine);
                            }
                        }
                        doc.CurrentPos = doc.TextLength - 1;
                        doc.Modified = true;
                    }
                }
            }


        }

        /// <summary>
        /// Run is set before Close so FormClosing can clear it again if saving is cancelled.
        /// </summary>
        private void runClick(object sender, EventArgs e) {
            Run = true;
            Close();
        }

        private void toolStripButton7_Click(object sender, EventArgs e) {
            if (!splitContainer1.Panel2Collapsed) {
                splitContainer1.Panel2Collapsed = true;
                return;
            }

            splitContainer1.Panel2Collapsed = false;
        }

        /// <summary>
        /// Each document reports whether it reloaded from disk; one prompt is written after all
        /// notices so console_caret_start points past them.
        /// </summary>
        private void LispEditForm_Activated(object sender, EventArgs e) {
            bool first = false;
            foreach (TabPage page in tabControl1.TabPages) {

                LispDocument doc = page.Tag as LispDocument;
                if (doc != null) {
                    if (doc.ReloadIfNeeded(true)) {
                        first = true;
                        AddConsoleLine("File has been changed: " + Path.GetFileName(doc.FileName));
                    }
                }
            }
            if (first)
                MakeConsolePrompt();
            UpdateCaption();
        }

        private void toolStripButton8_Click(object sender, EventArgs e) {
            functionsClick(sender, e);
        }

        private void tabControl1_TabIndexChanged(object sender, EventArgs e) {
            
        }

        private void LispEditForm3_FormClosed(object sender, FormClosedEventArgs e) {
            
        }

        /// <summary>
        /// Runs the script file from the Lisp folder in a fresh CoreLisp, not in this form's
        /// engine, with the selected text bound to "_doc_"; load errors are shown in a message box.
        /// </summary>
        private void toolStripButton4_Click(object sender, EventArgs e) {
            LispDocument doc = CurrentDocument;
            if (doc != null) {
                var path = Path.Combine(DALVEREX.DORROTRA.CoreAPI.PathLSP, "Dialct.lsp");
                if (!File.Exists(path)) {
                    MessageBox.Show("Dupe.lsp not found in:\n\n");
                    return;
                }
                var lisp = new DALVEREX.DORROTRA.CoreLisp();
                try {
                    lisp["_doc_"] = doc.Selection.Text;
                    lisp.Load(path);
                } catch (Exception ex) {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton BtnNew;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.ToolStripStatusLabel CoordText;
        private System.Windows.Forms.ToolStripButton toolStripButton2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton toolStripButton3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton toolStripButton5;
        private System.Windows.Forms.ToolStripButton toolStripButton6;
        private System.Windows.Forms.ToolStripButton toolStripButton7;
        private System.Windows.Forms.ToolStripButton toolStripButton8;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.ToolStripButton toolStripButton4;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The toolbar button names don't match their roles: BtnNew calls
        /// toolStripButton1_Click (new file), toolStripButton1 saves, toolStripButton2 runs,
        /// toolStripButton8 lists functions and toolStripButton7 toggles the console. KeyPreview
        /// lets the form see keys before the focused control, and Panel2 is fixed so resizing grows
        /// the tab area; the constructor fills Panel2 with the console.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LispEditForm3));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.BtnNew = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton3 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton8 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton7 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton5 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton4 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton6 = new System.Windows.Forms.ToolStripButton();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.CoordText = new System.Windows.Forms.ToolStripStatusLabel();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.toolStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.BtnNew,
            this.toolStripButton1,
            this.toolStripButton2,
            this.toolStripSeparator3,
            this.toolStripButton3,
            this.toolStripButton8,
            this.toolStripButton7,
            this.toolStripSeparator4,
            this.toolStripButton5,
            this.toolStripButton4,
            this.toolStripButton6});
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            // 
            // BtnNew
            // 
            this.BtnNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.BtnNew.Image = DALVEREX.DORROTRA.Glyphs.New;
            resources.ApplyResources(this.BtnNew, "BtnNew");
            this.BtnNew.Name = "BtnNew";
            this.BtnNew.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton1.Image = DALVEREX.DORROTRA.Glyphs.Save21;
            resources.ApplyResources(this.toolStripButton1, "toolStripButton1");
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Click += new System.EventHandler(this.saveClick);
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton2.Image = DALVEREX.DORROTRA.Glyphs.Run;
            resources.ApplyResources(this.toolStripButton2, "toolStripButton2");
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Click += new System.EventHandler(this.runClick);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // toolStripButton3
            // 
            this.toolStripButton3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton3.Image = DALVEREX.DORROTRA.Glyphs.Find;
            resources.ApplyResources(this.toolStripButton3, "toolStripButton3");
            this.toolStripButton3.Name = "toolStripButton3";
            this.toolStripButton3.Click += new System.EventHandler(this.findClick);
            // 
            // toolStripButton8
            // 
            this.toolStripButton8.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton8.Image = DALVEREX.DORROTRA.Glyphs.ToggleFunctionList;
            resources.ApplyResources(this.toolStripButton8, "toolStripButton8");
            this.toolStripButton8.Name = "toolStripButton8";
            this.toolStripButton8.Click += new System.EventHandler(this.toolStripButton8_Click);
            // 
            // toolStripButton7
            // 
            this.toolStripButton7.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton7.Image = DALVEREX.DORROTRA.Glyphs.ToggleConsole;
            resources.ApplyResources(this.toolStripButton7, "toolStripButton7");
            this.toolStripButton7.Name = "toolStripButton7";
            this.toolStripButton7.Click += new System.EventHandler(this.toolStripButton7_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // toolStripButton5
            // 
            this.toolStripButton5.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton5.Image = DALVEREX.DORROTRA.Glyphs.Insert1;
            resources.ApplyResources(this.toolStripButton5, "toolStripButton5");
            this.toolStripButton5.Name = "toolStripButton5";
            this.toolStripButton5.Click += new System.EventHandler(this.insertClick);
            // 
            // toolStripButton4
            // 
            this.toolStripButton4.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton4, "toolStripButton4");
            this.toolStripButton4.Name = "toolStripButton4";
            this.toolStripButton4.Click += new System.EventHandler(this.toolStripButton4_Click);
            // 
            // toolStripButton6
            // 
            this.toolStripButton6.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton6.Image = DALVEREX.DORROTRA.Glyphs.Help;
            resources.ApplyResources(this.toolStripButton6, "toolStripButton6");
            this.toolStripButton6.Name = "toolStripButton6";
            this.toolStripButton6.Click += new System.EventHandler(this.helpClick);
            // 
            // tabControl1
            // 
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.TabStop = false;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            this.tabControl1.TabIndexChanged += new System.EventHandler(this.tabControl1_TabIndexChanged);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.CoordText});
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Name = "statusStrip1";
            // 
            // CoordText
            // 
            this.CoordText.Name = "CoordText";
            resources.ApplyResources(this.CoordText, "CoordText");
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.DefaultExt = "lsp";
            resources.ApplyResources(this.saveFileDialog1, "saveFileDialog1");
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            resources.ApplyResources(this.openFileDialog1, "openFileDialog1");
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.tabControl1);
            // 
            // LispEditForm3
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolStrip1);
            this.KeyPreview = true;
            this.Name = "LispEditForm3";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Activated += new System.EventHandler(this.LispEditForm_Activated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.LispEditForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.LispEditForm3_FormClosed);
            this.Shown += new System.EventHandler(this.Form1_Shown);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
