/*
 * A dialog that lists the template files in the templates folder. From it the user can mark one as
 * the default, delete or rename the others, or double-click an entry to start a new drawing from
 * it. UpdateList rebuilds the list and reselects an entry by name, and UpdateButtons enables the
 * actions for the single selected entry. Entries do not store which one is the default; each reads
 * CoreAPI.SystemVariables.DefaultTemplate whenever it is displayed, so setting that variable and
 * refreshing the list moves the mark. When the dialog closes, the variable is written back from
 * the list.
 */
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using System;
using System.IO;

namespace DALVEREX.DORROTRA
{
    public partial class TemplateForm : Form
    {
        public TemplateForm()
        {
            InitializeComponent();

            Translator.TranslateForm(this, true);
        }

        private void TemplateForm_Load(object sender, EventArgs e)
        {
            Text = LTF.Templates;
            UpdateList();
        }

        /// <summary>
        /// Reloads the list with the empty entry first, then one entry per file with the template
        /// extension. tryselect is matched case-insensitively as a substring of each entry's
        /// display text, and the last match wins. For example, "plan" picks "#floorplan" over
        /// "plan" when "#floorplan" is listed later.
        /// </summary>
        private void UpdateList(string tryselect = null)
        {
            string dir = CoreAPI.PathTemplates;
            listTemplates.Items.Clear();

            listTemplates.Items.Add(TemplateEntry.Empty);

            // Without a templates folder the list holds only the empty entry, and the method ends
            // here.
            if (!Directory.Exists(dir))
            {
                return;
            }

            string[] files = Directory.GetFiles(dir, "*." + extension);
            foreach (string s in files)
                listTemplates.Items.Add(new TemplateEntry(s));

            if (tryselect != null)
            {
                TemplateEntry sel = null;
                foreach (TemplateEntry te in listTemplates.Items)
                {
                    if (te.ToString().ToLower().Contains(tryselect.ToLower()))
                        sel = te;
                }
                if (sel != null)
                    listTemplates.SelectedItem = sel;
            }

            UpdateButtons();
        }

        private static string extension = "tpl";

        private void btnSetDefault_Click(object sender, EventArgs e)
        {
            if (SelectedTemplate == null)
                return;

            string name = SelectedTemplate.Name;
            SetDefaultTemplate(name);
        }

        /// <summary>
        /// The default is taken from the selected entry's file name. name only chooses which entry
        /// to reselect after the rebuilt list redraws the '#' marks.
        /// </summary>
        private void SetDefaultTemplate(string name)
        {
            CoreAPI.SystemVariables.DefaultTemplate = SelectedTemplate.FileName;
            UpdateList(name);
        }

        private void listTemplates_DoubleClick(object sender, EventArgs e)
        {
            if (listTemplates.SelectedItem == null)
                return;

            var te = listTemplates.SelectedItem as TemplateEntry;

            // For the empty entry, the default is switched to that entry's file name only while
            // CommandNew.Apply runs and is then restored, so a blank drawing is made without
            // changing the user's default.
            if (te.IsEmpty)
            {
                var before = CoreAPI.SystemVariables.DefaultTemplate;
                SetDefaultTemplate(TemplateEntry.Empty.Name);
                CommandNew.Apply();
                CoreAPI.SystemVariables.DefaultTemplate = before;
            }
            else
            {
                OpenNewDefaultTemplateDrawing(te);

            }
            CoreAPI.UpdateDisplayName();

            Close();
        }

        private static void OpenNewDefaultTemplateDrawing(TemplateEntry te)
        {
            // Unlock file after command as this should just be a template never to be saved !!

            CommandOpen.Apply(te.FileName, false, false, true, false);
            // The opened drawing gets a generated default name, so its file name no longer points
            // at the template.
            CoreAPI.CurrentDrawing.FileName = CommandNew.GenerateDefaultDrawingName();

            FileLocker.UnlockFile(te.FileName);
        }

        private void button4_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (!CanIManipulateSelectedTemplate())
                return;

            if (MessageBox.Show(LTF.AreYouSure, "", MessageBoxButtons.YesNo) == DialogResult.No)
                return;

            // Any failure from File.Delete is ignored; the list is reloaded either way and shows
            // whatever files remain.
            try
            {
                File.Delete(SelectedTemplate.FileName);
            }
            catch
            {
            }
            UpdateList();
        }

        private void listTemplates_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            bool issel = SelectedTemplate != null;
            btnSetDefault.Enabled = issel && !SelectedTemplate.IsDefault;

            var can = CanIManipulateSelectedTemplate();
            btnDelete.Enabled = can;
            btnRename.Enabled = can;
        }

        /// <summary>
        /// Null unless exactly one item is selected.
        /// </summary>
        private TemplateEntry SelectedTemplate
        {
            get
            {
                if (listTemplates.SelectedIndices.Count != 1)
                    return null;
                return listTemplates.SelectedItems[0] as TemplateEntry;
            }
        }

        /// <summary>
        /// The empty entry and the current default cannot be deleted or renamed.
        /// </summary>
        private bool CanIManipulateSelectedTemplate()
        {
            if (SelectedTemplate == null)
                return false;
            if (SelectedTemplate.IsEmpty)
                return false;
            if (SelectedTemplate.IsDefault)
                return false;
            return true;
        }

        private void btnRename_Click(object sender, EventArgs e)
        {
            if (!CanIManipulateSelectedTemplate())
                return;

            string fname = SelectedTemplate.FileName;
            string name = Path.GetFileNameWithoutExtension(SelectedTemplate.FileName);

            if (InputStringForm.Show(LTF.Name, LTF.Name, ref name, true, false, false))
            {
                // The check runs on the typed name and may change it; the target path is built
                // from the result.
                if (!CoreUtil.ValidateObjectName(ref name))
                {
                    MessageBox.Show(LTF.InvalidValue);
                    return;
                }

                string nname = Path.Combine(new FileInfo(fname).DirectoryName, name + "." + extension);
                // Renaming to the same path does nothing, and a path already used by another file
                // is refused with a message.
                if (nname == fname)
                    return;

                if (File.Exists(nname))
                {
                    MessageBox.Show(LTF.TemplateAlreadyExists);
                    return;
                }

                File.Move(fname, nname);
                UpdateList(name);
            }
        }

        private void TemplateForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Stores the file name of the first entry marked default, or clears the variable when
            // none is marked. For example, if the default points at a file that is not in the
            // folder, no entry carries '#' and the default becomes empty.
            bool found = false;
            foreach (TemplateEntry te in listTemplates.Items)
                if (te.IsDefault)
                {
                    CoreAPI.SystemVariables.DefaultTemplate = te.FileName;
                    found = true;
                    break;
                }

            if (!found)
                CoreAPI.SystemVariables.DefaultTemplate = "";
        }
    }

    /// <summary>
    /// Defines a template entry.
    /// </summary>
    public class TemplateEntry
    {
        private readonly string filename;

        private readonly bool empty;
        private readonly bool def;

        internal TemplateEntry(string filename, bool empty = false, bool def = false)
        {
            this.filename = filename;
            this.empty = empty;
            this.def = def;
        }

        /// <summary>
        /// Each access creates a new instance with an empty file name and the empty flag set.
        /// </summary>
        public static TemplateEntry Empty { get { return new TemplateEntry("", true); } }

        public bool IsEmpty { get { return empty; } }
        /// <summary>
        /// Derived from ToString, so it follows the current DefaultTemplate value rather than
        /// anything stored in the entry.
        /// </summary>
        public bool IsDefault { get { return ToString().StartsWith("#"); } }
        public string FileName { get { return filename; } }
        public string Name { get { return Path.GetFileNameWithoutExtension(FileName); } }

        /// <summary>
        /// Must be overridden to appear correct in the list.
        /// </summary>
        public override string ToString()
        {
            string desc;

            if (empty)
                desc = "(" + LTF.Empty + ")";
            else
                desc = Path.GetFileNameWithoutExtension(filename);

            // A '#' prefix marks the entry whose file name equals the current default, and
            // IsDefault reads this mark.
            if (filename == CoreAPI.SystemVariables.DefaultTemplate)
                return "#" + desc;
            return desc;
        }
    }
}
