/*
 * Gathers the user-facing strings that need translating and, from the command, writes them to a
 * sorted UTF-8 text file, one per line. Strings come from markers in Lisp files, the public static
 * string properties of LTF, and string entries in the .resources embedded in each loaded assembly;
 * Apply also adds custom description and display-name attribute texts. Every traversal adds into
 * one shared Set<string>. The command also writes a list of .resx files into the directory chosen
 * for the output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
    public class CommandGenerateTranslation : IUserCommand
    {
        #region IUserCommand Members

        /// <summary>
        /// Registers the command's name and id, with Shift+Alt+Ctrl+G as its shortcut.
        /// </summary>
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = "Generate translate";
            unique_id = "BIGS-37602-01-5EC28FE6";
            shortkey = new ShortCutEx("Shift+Alt+Ctrl+G");
        }

        /// <summary>
        /// Returns the same strings the command collects, plus attribute texts, without showing a
        /// dialog or writing any file.
        /// </summary>
        public static Set<string> Apply()
        {
            Set<string> ltfsource = new Set<string>();

            TraverseLispTranslations(ltfsource);
            TraverseLTFTranslations(ltfsource);
            foreach (Assembly asm in Program.MainForm.loadedassemblies)
            {
                TraverseAssembly(asm, ltfsource);
            }
            foreach (Assembly asm in Program.MainForm.loadedassemblies)
            {
                TestPropertyTraverse(asm, ltfsource);
            }
            return ltfsource;
        }

        /// <summary>
        /// For enums, reads a CustomDescriptionAttribute from each named member and skips the
        /// property scan. For other types, checks the public properties' own attributes, not
        /// inherited ones, for a description or a display name.
        /// </summary>
        private static void TestPropertyTraverse(Assembly asm, Set<string> outscent)
        {
            foreach (Type type in asm.GetTypes())
            {
                if (type.IsEnum)
                {
                    foreach (string e_name in type.GetEnumNames())
                    {
                        NestCNSMelbelia.CustomDescriptionAttribute attr = type.GetMember(e_name).First().GetCustomAttribute<NestCNSMelbelia.CustomDescriptionAttribute>();
                        if (attr != null)
                        {
                            outscent.Add(attr.Description);
                        }
                    }

                    continue;
                }

                foreach (PropertyInfo pi in type.GetProperties())
                {
                    foreach (object attr_obj in pi.GetCustomAttributes(false))
                    {
                        NestCNSMelbelia.CustomDescriptionAttribute disc = attr_obj as NestCNSMelbelia.CustomDescriptionAttribute;
                        if (disc != null)
                        {
                            outscent.Add(disc.Description);
                        }

                        NestCNSMelbelia.CustomDisplayNameAttribute name_attr = attr_obj as NestCNSMelbelia.CustomDisplayNameAttribute;
                        if (name_attr != null)
                        {
                            outscent.Add(name_attr.DisplayName);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// The strings are collected before the dialog opens, so the collection runs even if the
        /// user cancels.
        /// </summary>
        public void Execute()
        {
            Set<string> ltfsource = new Set<string>();

            TraverseLispTranslations(ltfsource);
            TraverseLTFTranslations(ltfsource);
            foreach (Assembly asm in Program.MainForm.loadedassemblies)
            {
                TraverseAssembly(asm, ltfsource);
            }

            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.FileName = "textpair.txt";
                sfd.DefaultExt = ".txt";
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    string dname = System.IO.Path.GetDirectoryName(sfd.FileName);
                    // Writes non_row_resx.txt into the directory the user chose, beside the output
                    // file.
                    LogNonTranlatedRESX(dname + Path.DirectorySeparatorChar);
                    List<string> sent_list = new List<string>(ltfsource);
                    // Sorting gives a stable order, whatever order the traversals added the
                    // strings in.
                    sent_list.Sort();
                    File.WriteAllLines(sfd.FileName, sent_list.ToArray(), Encoding.UTF8);
                }
            }
        }

        #endregion

        /// <summary>
        /// The finally block sets ForceEnglish back to false even if a property getter throws.
        /// Properties whose value is not a string are skipped.
        /// </summary>
        private static void TraverseLTFTranslations(Set<string> outscent)
        {
            int ct_sart = outscent.Count;
            CoreAPI.Echo("Traversing LTF elements... ");

            PropertyInfo[] infos = typeof(LTF).GetProperties(BindingFlags.Public | BindingFlags.Static);

            try
            {
                Translator.ForceEnglish = true;
                foreach (PropertyInfo info in infos)
                {
                    string jctm = info.GetValue(null, null) as string;
                    if (jctm != null)
                    {
                        outscent.Add(jctm);
                    }
                }
            }
            finally
            {
                Translator.ForceEnglish = false;
            }

            // The count reported is how much the shared set grew during this pass.
            int delta = outscent.Count - ct_sart;

            CoreAPI.EchoLine(delta + " iterms found.");
        }

        /// <summary>
        /// Lists the .resx files under the DORROTRA folder, leaving out folders that hold no
        /// interface text and files mentioning ".TIF". Any earlier list is deleted first, so
        /// nothing stale is left if the folder is missing.
        /// </summary>
        private void LogNonTranlatedRESX(string p)
        {
            string textq = p + "non_row_resx.txt";
            if (File.Exists(textq))
            {
                File.Delete(textq);
            }
            // The folder is built from CoreAPI.PathRoot with backslash separators, the same style
            // the path filters below match against.
            string sourcefolder = CoreAPI.PathRoot + @"\DORROTRA\";
            if (!Directory.Exists(sourcefolder))
            {
                return;
            }
            string[] resxfilename = Directory.GetFiles(sourcefolder, "*.resx", SearchOption.AllDirectories);

            List<string> target = new List<string>();

            foreach (string resxfile in resxfilename)
            {
                // The folder checks are case-sensitive substring tests on the full path. The
                // ".TIF" test upper-cases the file's contents, so any casing of that text excludes
                // the file.
                if (resxfile.Contains(@"\Args\") || resxfile.Contains(@"\Installation\") || resxfile.Contains(@"\synchfont\") || resxfile.Contains(@"\Origin_BMP\") || resxfile.Contains(@"\DORROTRA\Origin_BMP\") || File.ReadAllText(resxfile).ToUpper().Contains(".TIF"))
                {
                    continue;
                }

                target.Add(resxfile);
            }

            // Writes the file even when no .resx file qualifies, leaving it empty.
            File.WriteAllLines(textq, target.ToArray());
        }

        private static void TraverseLispTranslations(Set<string> ltfsource)
        {
            int ct_sart = ltfsource.Count;
            CoreAPI.Echo("Traversing Lisp files... ");

            // Only .lsp files directly in this directory are read, not its subfolders.
            string dir = LTF.GetSpecialRelativePath(LTFFileType.Lisp);

            foreach (string s_file in Directory.GetFiles(dir, "*.lsp"))
            {
                foreach (string s_token in ParseLTFinLSP(s_file))
                {
                    string stoken = s_token.Trim();
                    // Drops blank tokens, and tokens starting with "MF_", after trimming.
                    if ((stoken == "") || stoken.StartsWith("MF_"))
                    {
                        continue;
                    }
                    if (ltfsource != null)
                    {
                        ltfsource.Add(stoken);
                    }
                }
            }

            int delta = ltfsource.Count - ct_sart;

            CoreAPI.EchoLine(delta + " iterms found.");
        }

        /// <summary>
        /// Returns the text between an uppercase "Q" and the marker "_TRANSLATE_NEEDED_00000000".
        /// For example, "QOpen file_TRANSLATE_NEEDED_00000000" yields "Open file".
        /// </summary>
        private static List<string> ParseLTFinLSP(string fname)
        {
            List<string> outscent = new List<string>();
            if (!File.Exists(fname))
            {
                return outscent;
            }
            try
            {
                string alltext = File.ReadAllText(fname);

                // "." does not match a newline, so each match stays within one line. The greedy
                // ".+" runs to the last marker on that line.
                Regex regex = new Regex(@"Q(.+)_TRANSLATE_NEEDED_00000000");
                MatchCollection mcc = regex.Matches(alltext);

                foreach (Match match in mcc)
                {
                    outscent.Add(match.Groups[1].Value);
                }
            }
            catch
            {
                MessageBox.Show("Problem lsp file:" + fname);
            }

            return outscent;
        }

        private static void TraverseAssembly(Assembly asm, Set<string> ltfsource)
        {
            int ct_sart = ltfsource.Count;
            CoreAPI.Echo("Traversing Assembly ... ");

            foreach (string rname in asm.GetManifestResourceNames())
            {
                // Only compiled .resources streams are read. Other embedded files are skipped.
                if (!rname.EndsWith(".resources"))
                {
                    continue;
                }

                // The build writes resources that hold objects for the deserializing reader, which also reads the plain ones.
                ResourceSet res_set = new ResourceSet(new System.Resources.Extensions.DeserializingResourceReader(asm.GetManifestResourceStream(rname)));
                // Strips the 10-character ".resources" suffix. For example,
                // "App.Form1.ja-JP.resources" becomes "App.Form1.ja-JP", whose ending tells the
                // culture.
                string culture = rname.Substring(0, rname.Length - 10);

                foreach (System.Collections.DictionaryEntry de in res_set)
                {
                    string key_str = de.Key as string;
                    string sent = de.Value as string;
                    // Skips entries with non-string keys or values, the value "0", and values
                    // longer than 200 characters.
                    if (key_str == null || sent == null || sent == "0" || sent.Length > 200)
                        continue;

                    // Japanese resources skip the key filter and may hold one-letter texts, since
                    // every string entry there is taken as text.
                    if (culture.EndsWith("ja-JP") || FilterTranslationKey(key_str, sent))
                    {
                        bool allowOneLetter = false;
                        if (culture.EndsWith("ja-JP"))
                        {
                            allowOneLetter = true;
                        }
                        // The escaped form replaces sent. It is added only when it has enough
                        // letters.
                        if (EscapeString(ref sent, allowOneLetter))
                        {
                            if (ltfsource != null)
                            {
                                ltfsource.Add(sent);
                            }
                        }
                    }
                }
            }

            int delta = ltfsource.Count - ct_sart;

            CoreAPI.EchoLine(delta + " iterms found.");
        }

        /// <summary>
        /// Keeps an entry only when its key ends with one of these suffixes, such as
        /// "button1.ToolTipText". EndsWith here is case-sensitive.
        /// </summary>
        private static bool FilterTranslationKey(string key, string value)
        {
            if (key.EndsWith("Column.HeaderText") ||
               key.EndsWith("ErrorMessage") ||
               key.EndsWith("DisplayName") ||
               key.EndsWith("Description") ||
               key.EndsWith("Caption") ||
               key.EndsWith("ToolTipText") ||
               key.EndsWith("ConfirmText") ||
               key.EndsWith("ConfirmCaption") ||
               key.EndsWith("Category") ||
               key.EndsWith(".HeaderText.Text") ||
               key.EndsWith(".ToolTip.Statustext") ||
               key.EndsWith("btnOpenFolder.ToolTip.Statustext") || 
               key.EndsWith("AcceptButton.Text") || 
               key.EndsWith("CancelButton.Text") || 
               key.EndsWith("btnImport.Text") || 
               key.EndsWith("btn_Reset.Text") ||
               key.EndsWith("textBoxOrigin.Text")  ||
               key.EndsWith("btn_Edit.Text") ||
               key.EndsWith("Text.Text") || 
               key.EndsWith(".Label.Text") ||
               key.EndsWith(".Header.Text") ||
               key.EndsWith(".ToolTipText") ||
               key.EndsWith(".FooterText") ||
               key.EndsWith("_Export.Text") ||
               key.EndsWith("_Import.Text") ||
               key.EndsWith("_Delete.Text") ||
               key.EndsWith("c_dgTablePatternList.Text") ||
               key.EndsWith(".Title") ||
               key.EndsWith("StartPosition")) return true;

            return false;
        }

        /// <summary>
        /// Rewrites p so that each entry fits on one output line. A newline becomes the two
        /// characters \n, a tab becomes \t, and a quote becomes \". Carriage returns are dropped.
        /// Letters are counted with Char.IsLetter. For example, "Line1\r\nLine 2" becomes
        /// "Line1\nLine 2" with 8 letters, so it is kept.
        /// </summary>
        private static bool EscapeString(ref string p, bool allow_one_letter_scentences)
        {
            int letter_count = 0;
            string sout = "";
            for (int i = 0; i < p.Length; i++)
            {
                char curr = p[i];

                if (Char.IsLetter(curr))
                {
                    ++letter_count;
                }

                if (curr == '\n')
                {
                    sout += @"\";
                    sout += "n";
                }
                else if (curr == '\t')
                {
                    sout += @"\";
                    sout += "t";
                }
                else if (curr == '\r')
                {
                    // Leaves sout unchanged, which removes the carriage return from the output.
                    sout = sout ?? "";
                }
                else if (curr == '\"')
                {
                    sout += @"\";
                    sout += "\"";
                }
                else
                {
                    sout += curr;
                }
            }
            p = sout;
            // A single letter such as "X" is rejected unless one-letter texts are allowed, as they
            // are for ja-JP resources.
            if (allow_one_letter_scentences) { return letter_count > 0; }
            return letter_count > 1;
        }
    }
}
