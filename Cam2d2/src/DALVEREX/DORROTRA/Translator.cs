using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
namespace DALVEREX.DORROTRA
{
	/// <summary>
	/// Static translation table for one language at a time. InitLanguage replaces the whole table,
	/// so strings read before it runs come back untranslated.
	/// </summary>
	public static class Translator
	{
		/// <summary>
		/// Two-letter language designation, like en, de, etc.
		/// </summary>
		public static string TwoLetterLanguage = "XX";
		
		/// <summary>
		/// If true, do not translate but return strings as they are.
		/// </summary>
		public static bool ForceEnglish = false;
		
		/// <summary>
		/// The dictionary to be used for the language. Holds translations for one language only.
		/// </summary>
		static Dictionary<string, string> ltfdict = new Dictionary<string, string>();
		
		/// <summary>
		/// Returns a list of all strings in the translator, the keys of the dictionary.
		/// </summary>
		public static List<string> GetKeys()
		{
			// The list is a snapshot of the current keys. A later InitLanguage does not change it.
			List<string> retvar = new List<string>();
			foreach (KeyValuePair<string, string> pair in ltfdict) {
				retvar.Add(pair.Key);
			}
			return retvar;
		}

		/// <summary>
		/// Evaluates if the string is map-able in dictionary.
		/// It returns true if the string has at least two letters.
		/// </summary>
		private static bool IsTranslatable(string s) {
			// Strings shorter than two characters are never looked up, and neither is the one
			// fixed string from ad.ajm.egi().
			if (string.IsNullOrEmpty(s) || s.Length<2 || s==ad.ajm.egi()) return false;
			int lettercount = 0;
			foreach (char c in s) {
				if (Char.IsLetter(c)) lettercount++;
				// Returns as soon as the second letter is seen, so digits and symbols anywhere
				// else do not count. For example "12mm" is looked up and "1.5" is not.
				if (lettercount>=2) return true;
			}
			return false;
		}

		/// <summary>
		/// Returns a translated string from the input.
		/// </summary>
		public static string GetString(string str)
		{
			// ForceEnglish bypasses the table completely, even when a language was loaded.
			if (ForceEnglish) return str;
			string ret;
			// A string missing from the table is returned as it was passed in, so callers never
			// get null back for a non-null input.
			if (IsTranslatable(str) && ltfdict.TryGetValue(str,out ret)) return ret;
			else return str;
		}
		
		/// <summary>
		/// Loops a single control and all its children where relevant, and translates their strings into desired language.
		/// </summary>
		/// <param name="ctrl">The control to be translated. If null, the call ends immediately.</param>
		public static void TranslateControl(Control ctrl)
		{
			if (ctrl == null) return;
			
			// Sets Text on every control, including controls whose text did not change.
			ctrl.Text = GetString(ctrl.Text);
			UniEdit ue = ctrl as UniEdit;
			if (ue != null) {
				ue.SymbolText = GetString(ue.SymbolText);
			}
			
			ComboBox comb = ctrl as ComboBox;
			if (comb != null) {
				for (int i=0;i<comb.Items.Count;++i) {
					// Only string items are translated. Items of any other type stay as they are,
					// so their displayed text is never translated.
					string itm = comb.Items[i] as string;
					if (itm != null) {
						comb.Items[i] = GetString(itm);
					}
				}
			}
			
			ListView lv = ctrl as ListView;
			if (lv != null) {
				foreach (ColumnHeader ch in lv.Columns) {
					ch.Text = GetString(ch.Text);
				}
			}
			
			DataGridView dgv = ctrl as DataGridView;
			if (dgv != null) {
				foreach (DataGridViewColumn dgc in dgv.Columns) {
					dgc.HeaderText = GetString(dgc.HeaderText);
				}
			}
			
			// Recurses depth first into all child controls, so a single call on a form covers
			// every nested panel and group box.
			if (ctrl.Controls != null) {
				foreach (Control subctrl in ctrl.Controls) {
					TranslateControl(subctrl);
				}
			}
		}
		
		/// <summary>
		/// The help id is taken from helpFor first, then from the form's IHelpIDOverride, and
		/// finally from the main form's last command.
		/// </summary>
		public static void InvokeHelp(Form frm, string helpFor = null)
		{
			string helpid = null;
			if (helpFor != null) {
				helpid = helpFor;
			} else {
				if (frm is IHelpIDOverride) {
					helpid = (frm as IHelpIDOverride).HelpID;
				}
			}
			if (string.IsNullOrWhiteSpace(helpid)) {
				helpid = Program.MainForm.LastCommand ?? string.Empty;
			}
			string url;
			// Ctrl-click on a help-edit workstation opens the raw help URL instead of the help
			// document. This only happens when the license is present and its help user matches.
			if (CoreAPI.IsControlDown() && CoreAPI.DALVEREXLicense != null && CoreAPI.DALVEREXLicense.IsHelpEditWorkstation && CoreAPI.DALVEREXLicense.HelpUser == ad.ajm.egi() && Program.MainForm.TryGetHelpUrl(helpid, out url)) {
				System.Diagnostics.Process.Start(url);
			} else {
				string reftag;
				if (Program.MainForm.TryGetHelpTag(helpid, out reftag)) {
					CoreAPI.ShowHelpDoc(reftag);
				} else {
					// try old tags:
					string[] oldnameparts = helpid.Split('.');
					CoreAPI.ShowHelpDoc(oldnameparts[oldnameparts.Length-1]);
				}
			}
		}

		/// <summary>
		/// Translates a whole dialog. Call it before Show*() to avoid flickering.
		/// </summary>
		/// <param name="frm">The form.</param>
		/// <param name="showhelp">True if help should be showed on pressing Help button for this dialog.</param>
		public static void TranslateForm(Form frm, bool showhelp=true)
		{
			TranslateControl(frm);
			// Translation still happens without a main form, but no help wiring is added.
			if (Program.MainForm==null) return;
			
			if (showhelp) {
				if (MainForm.UseNewHelp) {
					frm.HelpButton = true;
					// Setting Cancel stops the usual context-help cursor mode and opens help
					// directly.
					frm.HelpButtonClicked += delegate(object sender, System.ComponentModel.CancelEventArgs e){e.Cancel=true; InvokeHelp(frm, null);};
					frm.HelpRequested += delegate(object sender, HelpEventArgs e){InvokeHelp(frm, null);};
					// The Help button is hidden once the form is shown if the last command has no
					// help tag. The button is decided when the form is shown, not when it is
					// built.
					frm.Shown += delegate(object sender, EventArgs e){string helpid = Program.MainForm.LastCommand;
						string reftag;
						if (string.IsNullOrWhiteSpace(helpid) || !Program.MainForm.TryGetHelpTag(helpid, out reftag)) frm.HelpButton = false;
					};
				} else {
					// The help id is read once here and kept by the handlers. Later command
					// changes do not affect this form.
					Genamo.Pair<string,string> helpid = CoreAPI.GetCurrentCommandHelpId();
					if (helpid!=null && !string.IsNullOrWhiteSpace(helpid.First)) {
						frm.HelpButton = true;
						frm.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(delegate(object sender, System.ComponentModel.CancelEventArgs e){e.Cancel=true; ShowHelp(frm,helpid,HelpMode.Normal);});
						frm.HelpRequested += new HelpEventHandler(delegate(object sender, HelpEventArgs e){ShowHelp(frm,helpid,HelpMode.Normal);});
					}
				}
			}
		}
		
		public static void ShowHelp(Form frm, Genamo.Pair<string,string> helpIdAndFile, HelpMode helpmode)
		{
			// If the help file is missing, a message with its path is shown and no viewer opens.
			string helppath = global::DORROTRA.Report2.ViewDocx.HelpFilePath(helpmode, helpIdAndFile);
			if (!System.IO.File.Exists(helppath)) {
				MessageBox.Show(ad.ajm.jbs()+helppath);
				return;
			}
			global::DORROTRA.Report2.ViewDocx vd = new global::DORROTRA.Report2.ViewDocx(helppath);
			vd.Owner = frm;
			vd.Location = new System.Drawing.Point(10, 10);
			vd.Show();
			// The jump target is read again at this point rather than taken from helpIdAndFile.
			Genamo.Pair<string,string> helpid = CoreAPI.GetCurrentCommandHelpId();
			if (helpid!=null && !string.IsNullOrWhiteSpace(helpid.First)) vd.TryJumpTo(helpid.First);
		}
		
		/// <summary>
		/// Initializes the dictionary based on the embedded language resource.
		/// </summary>
		/// <param name="two_letter_name">Two letter language code. If not available, the strings are used as they are.</param>
		public static bool InitLanguage(string two_letter_name)
		{
			// An empty or blank code falls back to the current UI culture's two-letter code.
			if (string.IsNullOrWhiteSpace(two_letter_name)) two_letter_name = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
			TwoLetterLanguage = two_letter_name;

			ltfdict = new Dictionary<string, string>();
			string[] linesFromResource = LoadLTFResource();

			// The first line lists the language codes, separated by semicolons. Column 0 of each
			// later line is the lookup key.
			string[] langs = linesFromResource[0].Split(';');
			int current_lang_index = Array.IndexOf(langs, two_letter_name);
			int numlangs = langs.Length;
			
			for (int currentLine=1;currentLine<linesFromResource.Length;currentLine++) {
				string targetLanguages = linesFromResource[currentLine];
				if (!string.IsNullOrWhiteSpace(targetLanguages)) {
					string[] translations = targetLanguages.Split(';');
					// Every data line must have as many columns as the header line. The first bad
					// line stops loading and returns false, and the table keeps only the lines
					// read before it.
					if (translations.Length != numlangs) {
						MessageBox.Show(ad.ajm.npg()+currentLine.ToString()+ad.ajm.nph());
						return false;
					}
					// An unknown language maps each key to itself, so keys still register but
					// nothing changes.
					if (current_lang_index<0) {
						ltfdict[translations[0]]=translations[0];
					} else {
						string translation = translations[current_lang_index];
						// Blank cells fall back to the key text. A repeated key keeps the last row
						// read.
						if (!string.IsNullOrWhiteSpace(translation)) {
							ltfdict[translations[0]]=translation;
						} else {
							ltfdict[translations[0]]=translations[0];
						}
					}
				}
			}
			return true;
		}

		public static string[] LoadLTFResource()
		{
			Assembly a = System.Reflection.Assembly.GetExecutingAssembly();

			System.IO.Stream s = null;
			string[] m = a.GetManifestResourceNames();
			foreach (string n in m) {
				// The first manifest resource whose name ends with the expected suffix is used. If
				// none matches, an exception is thrown.
				if (n.EndsWith(ad.ajm.npi())) {
					s = a.GetManifestResourceStream(n);
					break;
				}
			}

			if (s == null) {
				throw new Exception(ad.ajm.npj());
			}
			System.IO.StreamReader sr = new System.IO.StreamReader(s);
			string resourceString = sr.ReadToEnd();
			s.Close();

			// The line-ending replacement happens before splitting on '\n'. Blank lines are
			// removed, so the header is always the first line that is not empty.
			string[] linesFromResource = resourceString.Replace(ad.ajm.iic(), ad.ajm.dkb())
				.Split(new char[]{'\n'},StringSplitOptions.RemoveEmptyEntries);
			return linesFromResource;			
		}

		/// <summary>
		/// A text by its number (a hidden string, of the same kind as ad.ajm; not in the sources,
		/// so empty).
		/// </summary>
		public static string GetString(int id)
		{
			return "";
		}

		/// <summary>
		/// As TranslateForm(frm, showhelp); with translateStatusStrip the items of the form's
		/// status strips are translated too (TranslateControl leaves tool strip items alone).
		/// </summary>
		public static void TranslateForm(Form frm, bool translateStatusStrip, bool showhelp = true)
		{
			TranslateForm(frm, showhelp);
			if (!translateStatusStrip) return;
			foreach (Control c in frm.Controls)
				if (c is StatusStrip)
					foreach (ToolStripItem item in ((StatusStrip)c).Items)
						item.Text = GetString(item.Text);
		}
	}
}
