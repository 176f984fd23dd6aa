/*
 * Builds a support package for the current session: a text report of user contact details, the
 * problem description, hardware, software, folder, license, material and machine data, plus copies
 * of preference, parameter and postprocessor files, the logbook, the current drawing and any files
 * the user attached. GetSystemInfo produces the report text, which is shared by the preview button
 * and by SaveZip. SaveZip stages everything under PathData + ad.ajm.gvo() and zips that folder
 * under an entry folder with the same name. OpenReportFile reverses the process: it extracts such
 * a package back into PathData, where it expects to find PathData + ad.ajm.gvo(), and then opens
 * the contained drawings with the report's preferences. The ZipLog field records progress during
 * SaveZip, so the error text shows how far a failed save got.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Management;
using System.Net;
using System.Text;
using System.Windows.Forms;
using Ionic.Zip;
using Turtle;

namespace Cam2d2
{
    public partial class BugReportForm : Form
    {
        public BugReportForm()
        {
            // The controls must exist before TranslateForm runs, which is why this call comes
            // first.
            InitializeComponent();
            DALVEREX.DORROTRA.Translator.TranslateForm(this, true);
        }

        /// <summary>
        /// Holds progress markers for SaveZip, which resets it on entry and appends a marker before
        /// each step. The catch blocks in SaveSupport and button1_Click add it to the error text,
        /// so its last marker shows which step threw.
        /// </summary>
        private string ZipLog = ad.ajm.dkb();

        /// <summary>
        /// Prefills the contact fields from the user config section ad.ajm.gsa(). The keys are the
        /// same values the designer uses as the controls' Name. Contact falls back to
        /// Environment.UserName when nothing is stored.
        /// </summary>
        private void BugReportForm_Shown(object sender, EventArgs e)
        {
            using (DALVEREX.DORROTRA.UserConfig Config = new DALVEREX.DORROTRA.UserConfig(ad.ajm.gsa(), false, false))
            {
                Company.Text = Config.String(ad.ajm.gsb(), ad.ajm.dkb());
                Contact.Text = Config.String(ad.ajm.gsc(), Environment.UserName);
                Telephone.Text = Config.String(ad.ajm.gsd(), ad.ajm.dkb());
            }

        }

        /// <summary>
        /// Writes the contact fields back under the same keys that BugReportForm_Shown reads. This
        /// prefills the next report, even when the form is cancelled.
        /// </summary>
        private void BugReportForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            using (DALVEREX.DORROTRA.UserConfig Config = new DALVEREX.DORROTRA.UserConfig(ad.ajm.gsa(), false, false))
            {
                Config[ad.ajm.gsb()] = Company.Text;
                Config[ad.ajm.gsc()] = Contact.Text;
                Config[ad.ajm.gsd()] = Telephone.Text;
            }
        }

        /// <summary>
        /// Previews the report by writing GetSystemInfo's text to PathData + ad.ajm.gse() and
        /// opening that file through the shell. The wait cursor covers only report building,
        /// because that step runs WMI and registry queries.
        /// </summary>
        private void button7_Click(object sender, EventArgs e)
        {
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMac(out mat, out mac);

            Cursor current = Cursor;
            Cursor = Cursors.WaitCursor;
            string Data = GetSystemInfo();
            File.WriteAllText(DALVEREX.DORROTRA.CoreAPI.PathData + ad.ajm.gse(), Data);
            Cursor = current;
            Process.Start(DALVEREX.DORROTRA.CoreAPI.PathData + ad.ajm.gse());
        }

        /// <summary>
        /// Assembles the plain-text report section by section. mat and mac can be null and are
        /// checked before use. Hardware details sit in their own try block, so a failing query only
        /// replaces the remaining lines of that block.
        /// </summary>
        private string GetSystemInfo()
        {
            Material2 mat = CamAPI.Variables.Mat2;
            Machine2 mac = CamAPI.Variables.Mac2;

            StringBuilder Data = new StringBuilder();
            Data.AppendLine(ad.ajm.gsf() + DateTime.Now.ToShortDateString());
            Data.AppendLine(ad.ajm.gsg() + DateTime.Now.ToShortTimeString());
            Data.AppendLine(ad.ajm.gsh() + Company.Text);
            Data.AppendLine(ad.ajm.gsi() + Contact.Text);
            Data.AppendLine(ad.ajm.gsj() + Telephone.Text);
            Data.AppendLine(ad.ajm.gsk() + textBox2.Text);
            // The description is added with Append and not AppendLine. The two lines that follow
            // end its last line before the next section starts.
            Data.AppendLine(ad.ajm.gsl());
            Data.Append(textBox3.Text);
            Data.AppendLine(ad.ajm.dkb());
            Data.AppendLine(ad.ajm.dkb());
            Data.AppendLine(ad.ajm.gsm());
            Data.AppendLine(ad.ajm.gsn() + Dns.GetHostName().ToString());
            Data.AppendLine(ad.ajm.gso() + ae.afd.cvi());

            try
            {
                Microsoft.VisualBasic.Devices.Computer comp = new Microsoft.VisualBasic.Devices.Computer();

                // OS Architecture
                string arch = Environment.Is64BitOperatingSystem ? ad.ajm.gsq() : ad.ajm.gsp();

                Data.AppendLine(ad.ajm.gsr() + comp.Info.OSFullName + ad.ajm.dne() + arch + ad.ajm.gdr() + comp.Info.OSVersion + ad.ajm.dmo());
                Data.AppendLine(ad.ajm.gss() + (IntPtr.Size == 8 ? ad.ajm.gsq() : ad.ajm.gsp()));
                Data.AppendLine(ad.ajm.gst() + Environment.MachineName);
                Data.AppendLine(ad.ajm.gsu() + Environment.ProcessorCount.ToString());
                // Any exception in GetProcessorName, GetCPUSpeed or GetVideoName jumps to the
                // catch at 322. Lines already appended stay, and the rest of the block is replaced
                // by the single ad.ajm.gtf() line.
                Data.AppendLine(ad.ajm.gsv() + GetProcessorName() + ad.ajm.dne() + GetCPUSpeed());
                Data.AppendLine(ad.ajm.gsw() + GetVideoName());

                // Display Info
                using (Painter Painter = DALVEREX.DORROTRA.CoreAPI.GFX.CreateDisplayPainter())
                    Data.AppendLine(ad.ajm.gsx() + Painter.Info);

                // User Info
                Data.AppendLine(ad.ajm.gsy() + Environment.UserDomainName);
                Data.AppendLine(ad.ajm.gsz() + Environment.UserName);
                Data.AppendLine(ad.ajm.gta() + Environment.Version?.ToString());
                // TotalPhysicalMemory is in bytes, and integer division by 1048576 gives whole
                // MiB. For example, 17179869184 bytes becomes 16384. The invariant culture keeps
                // the number free of group separators.
                Data.AppendLine(ad.ajm.gtb() + (comp.Info.TotalPhysicalMemory / 1048576).ToString(CultureInfo.InvariantCulture) + ad.ajm.gtc());
                Data.AppendLine(ad.ajm.gte() + comp.Info.InstalledUICulture.NativeName);
            }
            catch
            {
                Data.AppendLine(ad.ajm.gtf());
            }

            Data.AppendLine(ad.ajm.dkb());
            Data.AppendLine(ad.ajm.gtg());
            Data.AppendLine(DALVEREX.DORROTRA.CoreAPI.ProductName(false) + ad.ajm.dne() + DALVEREX.DORROTRA.CoreAPI.VersionString + ad.ajm.dne() + DALVEREX.DORROTRA.CoreAPI.VersionDate.ToShortDateString() + ad.ajm.dne() + DALVEREX.DORROTRA.CoreAPI.VersionDate.ToLongTimeString());

            // Engine version
            try
            {
                // Only the version out-parameter is kept. Failures here or in the CNS calls are
                // swallowed, so the report simply lacks these two lines.
                devDept.Eyeshot.Control.Workspace.GetAssembly(out _, out _, out _, out var Version, out _);
                string CnsVersion = CNS.GetMajorVersion() + ad.ajm.dne() + CNS.GetBuildVersion();
                Data.AppendLine(ad.ajm.gth() + Version.ToString());
                Data.AppendLine(ad.ajm.gti() + CnsVersion);
            }
            catch
            {
                // Ignored
            }

            Data.AppendLine(ad.ajm.gtj());
            // Each row is formatted by CheckFoldersForm.GetRow from a label and a path. The rows
            // from 351 onward point at subfolders of PathShared that SaveZip later reads parameter
            // files from.
            Data.AppendLine(CheckFoldersForm.GetRow(ad.ajm.gtk(), DALVEREX.DORROTRA.CoreAPI.PathShared));
            Data.AppendLine(CheckFoldersForm.GetRow(ad.ajm.gtl(), DALVEREX.DORROTRA.CoreAPI.PathData));
            Data.AppendLine(CheckFoldersForm.GetRow(ad.ajm.gtm(), DALVEREX.DORROTRA.CoreAPI.PathBin));
            Data.AppendLine(CheckFoldersForm.GetRow(ad.ajm.gtn(), DALVEREX.DORROTRA.CoreAPI.PathLSP));
            Data.AppendLine(CheckFoldersForm.GetRow(ad.ajm.gto(), DALVEREX.DORROTRA.CoreAPI.PathRes));
            Data.AppendLine(CheckFoldersForm.GetRow(ad.ajm.gtp(), DALVEREX.DORROTRA.CoreAPI.PathRoot));
            Data.AppendLine(CheckFoldersForm.GetRow(ad.ajm.gtq(), DALVEREX.DORROTRA.CoreAPI.PathTemplates));

            Data.AppendLine(CheckFoldersForm.GetRow(ad.ajm.fsb(), DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gtr()));
            Data.AppendLine(CheckFoldersForm.GetRow(ad.ajm.gts(), DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gtt()));
            Data.AppendLine(CheckFoldersForm.GetRow(ad.ajm.gdh(), DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gtu()));
            Data.AppendLine(CheckFoldersForm.GetRow(ad.ajm.gtv(), DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gtw()));
            Data.AppendLine(CheckFoldersForm.GetRow(ad.ajm.gtx(), DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gty()));
            Data.AppendLine(CheckFoldersForm.GetRow(ad.ajm.gtz(), DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gua()));
            Data.AppendLine(CheckFoldersForm.GetRow(ad.ajm.gub(), DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.guc()));
            Data.AppendLine(CheckFoldersForm.GetRow(ad.ajm.edj(), DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gjq()));

            // Output and report folders belong to the selected machine, so they are listed only
            // when one is selected.
            if (mac != null)
            {
                Data.AppendLine(CheckFoldersForm.GetRow(ad.ajm.gud(), mac.OutputFolder));
                Data.AppendLine(CheckFoldersForm.GetRow(ad.ajm.gue(), mac.OutputBackupFolder));
                Data.AppendLine(CheckFoldersForm.GetRow(ad.ajm.gkl(), mac.ReportFolder));
                Data.AppendLine(CheckFoldersForm.GetRow(ad.ajm.guf(), mac.ReportBackupFolder));
                Data.AppendLine(CheckFoldersForm.GetRow(ad.ajm.gug(), mac.ReportFolderCost));
                Data.AppendLine(CheckFoldersForm.GetRow(ad.ajm.guh(), mac.ReportBackupFolderCost));
            }

            Data.AppendLine(ad.ajm.dkb());
            Data.AppendLine(ad.ajm.gui());

            // Actualizaciones
            var Updates = ae.afd.cve();
            // Each update entry adds one line: ad.ajm.guj() followed by that entry's cul() text.
            foreach (var Update in Updates)
                Data.AppendLine(ad.ajm.guj() + Update.cul());

            // TEMP file
            {
                // Reports the temp code, the figure from cxt() and the value from ae.afd.cuz().
                // After that comes one line per cxw() entry, built from its key, Number, Count and
                // Name.
                var FolderInfo = new ae.afi(DALVEREX.DORROTRA.CoreAPI.PathData);
                string TempCode = GetTempCode();
                Data.AppendLine(ad.ajm.guk() + TempCode + ad.ajm.dne() + FolderInfo.cxt().ToString() + ad.ajm.gul());
                Data.AppendLine(ad.ajm.gum() + ae.afd.cuz());
                var Elementos = FolderInfo.cxw();
                foreach (var Entry in Elementos)
                    Data.AppendLine(Entry.Key + ad.ajm.efy() + Entry.Value.Number.ToString() + ad.ajm.dtz() + Entry.Value.Count.ToString() + ad.ajm.dne() + Entry.Value.Name);
            }

            Data.AppendLine(ad.ajm.dkb());
            Data.AppendLine(ad.ajm.gun());

            // Dongle
            if (DALVEREX.DORROTRA.CoreAPI.DALVEREXLicense != null)
            {
                Data.Append(DALVEREX.DORROTRA.CoreAPI.DALVEREXLicense.czc());
                Data.Append(DALVEREX.DORROTRA.CoreAPI.DALVEREXLicense.czp());
            }
            else
            {
                var Temp = new ae.DorrotraLicense();
                Temp.dam();
                Data.Append(Temp.czc());
                Data.Append(Temp.czp());
            }

            Data.AppendLine(ad.ajm.dkb());
            Data.AppendLine(ad.ajm.guo());

            // The current drawing's unit system decides both how the thickness is formatted here
            // and, in SaveZip, which parameter folder is used.
            bool Metric = (DALVEREX.DORROTRA.CoreAPI.CurrentDrawing.Variables.UnitSystem == DALVEREX.DORROTRA.UnitSystem.Metric);
            if (mat != null)
            {
                MaterialThickness matThickness = mat.SelectedThickness;
                MaterialQuality matQuality = mat.SelectedQuality;
                string sMat = mat.DisplayName + ad.ajm.ggl();
                // A null quality is replaced by ad.ajm.gup(), so the material, quality and
                // thickness parts keep their order.
                sMat += matQuality != null ? matQuality.Name + ad.ajm.ggl() : ad.ajm.gup();
                // Metric thickness is written in millimeters with 3 decimals and imperial
                // thickness in inches with 4. Roughly the same resolution results, because one
                // inch is 25.4 mm.
                sMat += DALVEREX.DORROTRA.Format.DistToString(DALVEREX.DORROTRA.CoreAPI.CurrentDrawing, matThickness.Thickness, Metric ? 3 : 4, true, false, Metric ? 
                    DALVEREX.DORROTRA.UnitType.Millimeter : DALVEREX.DORROTRA.UnitType.Inch);
                Data.AppendLine(ad.ajm.guq() + sMat);
            }
            else
                Data.AppendLine(ad.ajm.gur());

            if (mac != null)
            {
                Data.AppendLine(ad.ajm.gus() + mac.Name);
                Data.AppendLine(ad.ajm.gut() + mac.PPName);
            }
            else
                Data.AppendLine(ad.ajm.guu());

            Data.AppendLine(ad.ajm.guv() + (Metric ? ad.ajm.dsj() : ad.ajm.dsk()));
            Data.AppendLine(ad.ajm.guw() + DALVEREX.DORROTRA.CoreAPI.CurrentDrawing.FileName);

            return Data.ToString();
        }

        /// <summary>
        /// Reads an integer from the registry, with 0 as the default when the value name is
        /// missing, and appends the unit text ad.ajm.guz().
        /// </summary>
        private string GetCPUSpeed()
        {
            return (int) Microsoft.Win32.Registry.GetValue(ad.ajm.gux(), ad.ajm.guy(), 0) + ad.ajm.guz();
        }

        /// <summary>
        /// Runs a WMI query and keeps the property ad.ajm.eju() of the last result that has it.
        /// With two processors the second name wins. With no results the ad.ajm.dkb() value is
        /// returned.
        /// </summary>
        private string GetProcessorName()
        {
            string Name = ad.ajm.dkb();
            var searcher = new ManagementObjectSearcher(ad.ajm.gva(), ad.ajm.gvb());
            foreach (var o in searcher.Get())
            {
                var hd = (ManagementObject) o;
                if (hd[ad.ajm.eju()] != null)
                    Name = hd[ad.ajm.eju()].ToString();
            }

            return Name;
        }

        /// <summary>
        /// Name and memory are each taken from the last adapter that reports them. They are tracked
        /// separately, so on a machine with several adapters the two may come from different
        /// adapters.
        /// </summary>
        private string GetVideoName()
        {
            string Name = ad.ajm.dkb(), RamMemory = ad.ajm.dkb();
            var searcher = new ManagementObjectSearcher(ad.ajm.gva(), ad.ajm.gvc());
            foreach (var o in searcher.Get())
            {
                var hd = (ManagementObject) o;
                if (hd[ad.ajm.eju()] != null)
                    Name = hd[ad.ajm.eju()].ToString();
                if (hd[ad.ajm.gvd()] != null)
                    RamMemory = hd[ad.ajm.gvd()].ToString();
            }

            return Name + ad.ajm.dne() + RamMemory;
        }

        /// <summary>
        /// Returns the contents of the file PathData + ad.ajm.gve() when it exists, otherwise the
        /// value from ad.ajm.gvf().
        /// </summary>
        private string GetTempCode()
        {
            if (File.Exists(DALVEREX.DORROTRA.CoreAPI.PathData + ad.ajm.gve()))
                return File.ReadAllText(DALVEREX.DORROTRA.CoreAPI.PathData + ad.ajm.gve());
            return ad.ajm.gvf();
        }

        /// <summary>
        /// Adds the chosen files to the attachment list. The same path can be added twice, and
        /// SaveZip then copies it twice under distinct names.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog Dlg = new OpenFileDialog())
            {
                Dlg.Multiselect = true;
                if (Dlg.ShowDialog() == DialogResult.OK)
                {
                    foreach (string Filename in Dlg.FileNames)
                        listBox1.Items.Add(Filename);
                }
            }
        }

        /// <summary>
        /// Delete removes only the selected entry. SelectedIndex is -1 when nothing is selected, so
        /// the check skips that case.
        /// </summary>
        private void listBox1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
                if (listBox1.SelectedIndex >= 0)
                    listBox1.Items.RemoveAt(listBox1.SelectedIndex);
        }

        /// <summary>
        /// Offers the same package save as button1_Click, but it is public and suggests a file
        /// name. When the current drawing's upper-cased name ends with ad.ajm.gvi(), its extension
        /// is swapped for ad.ajm.gvh(); otherwise ad.ajm.gvj() is proposed.
        /// </summary>
        public void SaveSupport()
        {
            using (SaveFileDialog Dlg = new SaveFileDialog())
            {
                Dlg.Filter = ad.ajm.gvg();
                Dlg.SupportMultiDottedExtensions = true;
                Dlg.DefaultExt = ad.ajm.gvh();
                Dlg.OverwritePrompt = true;
                // AddExtension together with DefaultExt appends ad.ajm.gvh() when the user types a
                // name without an extension.
                Dlg.AddExtension = true;

                if (DALVEREX.DORROTRA.CoreAPI.CurrentDrawing != null && DALVEREX.DORROTRA.CoreAPI.CurrentDrawing.FileName.ToUpperInvariant().EndsWith(ad.ajm.gvi()))
                    Dlg.FileName = Path.ChangeExtension(DALVEREX.DORROTRA.CoreAPI.CurrentDrawing.FileName, ad.ajm.gvh());
                else
                    Dlg.FileName = ad.ajm.gvj();

                if (Dlg.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        SaveZip(Dlg.FileName);
                    }
                    catch (Exception ex)
                    {
                        // The message, stack trace and ZipLog progress go both to the clipboard
                        // and to the message box, so the user can paste the full failure text. The
                        // two save paths differ only in the trailing ad.ajm.gvl() or ad.ajm.gvm()
                        // text.
                        string Text = ad.ajm.gvk() + ex.Message + ad.ajm.dqb() + ex.StackTrace + ad.ajm.dqb() + ZipLog;
                        Clipboard.SetText(Text);
                        MessageBox.Show(Text + ad.ajm.gvl());
                    }
                }
            }
        }

        /// <summary>
        /// Saves the package to a path the user picks, with no name suggested. The wait cursor is
        /// shown while SaveZip runs.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMac(out mat, out mac);

            using (SaveFileDialog Dlg = new SaveFileDialog())
            {
                Dlg.Filter = ad.ajm.gvg();
                Dlg.SupportMultiDottedExtensions = true;
                Dlg.DefaultExt = ad.ajm.gvh();
                Dlg.OverwritePrompt = true;
                Dlg.AddExtension = true;

                if (Dlg.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        Cursor current = Cursor;
                        Cursor = Cursors.WaitCursor;
                        SaveZip(Dlg.FileName);
                        Cursor = current;
                    }
                    catch (Exception ex)
                    {
                        string Text = ad.ajm.gvk() + ex.Message + ad.ajm.dqb() + ex.StackTrace + ad.ajm.dqb() + ZipLog;
                        Clipboard.SetText(Text);
                        MessageBox.Show(Text + ad.ajm.gvm());
                    }
                }
            }
        }

        /// <summary>
        /// Steps run in a fixed order. First the staging folder is rebuilt, then the report,
        /// logbook, attachments and drawing are written, then preference, font, kit, theme,
        /// parameter and postprocessor files are copied. Finally the zip is written, the staging
        /// folder is removed and the zip is placed on the clipboard. Any uncaught exception leaves
        /// the staging folder in place for the next run to delete.
        /// </summary>
        private void SaveZip(string filename)
        { 
            ZipLog = ad.ajm.gvn();
            string PathTemp = DALVEREX.DORROTRA.CoreAPI.PathData + ad.ajm.gvo();
            // Removing the old staging tree keeps files from an earlier run out of the new
            // package.
            if (Directory.Exists(PathTemp)) Directory.Delete(PathTemp, true);

            ZipLog += ad.ajm.gvp();
            // Every destination subfolder is created up front, because File.Copy and CopyFiles do
            // not create missing directories.
            Directory.CreateDirectory(PathTemp);
            ZipLog += ad.ajm.gvq();
            Directory.CreateDirectory(PathTemp + ad.ajm.gvr());
            ZipLog += ad.ajm.gvs();
            Directory.CreateDirectory(PathTemp + ad.ajm.gvt());
            ZipLog += ad.ajm.gvu();
            Directory.CreateDirectory(PathTemp + ad.ajm.gvv());
            ZipLog += ad.ajm.gvw();
            Directory.CreateDirectory(PathTemp + ad.ajm.gvx());
            ZipLog += ad.ajm.gvy();
            Directory.CreateDirectory(PathTemp + ad.ajm.gvz());
            ZipLog += ad.ajm.gwa();
            Directory.CreateDirectory(PathTemp + ad.ajm.gwb());
            ZipLog += ad.ajm.gwc();
            Directory.CreateDirectory(PathTemp + ad.ajm.gwd());
            ZipLog += ad.ajm.gwe();
            Directory.CreateDirectory(PathTemp + ad.ajm.gwf());
            ZipLog += ad.ajm.gwg();
            Directory.CreateDirectory(PathTemp + ad.ajm.gwh());
            ZipLog += ad.ajm.gwi();
            Directory.CreateDirectory(PathTemp + ad.ajm.gwj());
            ZipLog += ad.ajm.gwk();
            Directory.CreateDirectory(PathTemp + ad.ajm.gwl());
            ZipLog += ad.ajm.gwm();
            Directory.CreateDirectory(PathTemp + ad.ajm.gwn());
            ZipLog += ad.ajm.gwo();
            Directory.CreateDirectory(PathTemp + ad.ajm.gwp());
            ZipLog += ad.ajm.gwq();
            Directory.CreateDirectory(PathTemp + ad.ajm.gwr());
            Directory.CreateDirectory(PathTemp + ad.ajm.gws());
            Directory.CreateDirectory(PathTemp + ad.ajm.gwt());
            Directory.CreateDirectory(PathTemp + ad.ajm.gwu());
            Directory.CreateDirectory(PathTemp + ad.ajm.gwv());
            Directory.CreateDirectory(PathTemp + ad.ajm.gww());
            Directory.CreateDirectory(PathTemp + ad.ajm.gwx());
            Directory.CreateDirectory(PathTemp + ad.ajm.gwy());
            ZipLog += ad.ajm.gwz();
            Directory.CreateDirectory(PathTemp + ad.ajm.gxa());
            ZipLog += ad.ajm.gxb();
            Directory.CreateDirectory(PathTemp + ad.ajm.gxc());
            ZipLog += ad.ajm.gxd();
            Directory.CreateDirectory(PathTemp + ad.ajm.gxe());
            ZipLog += ad.ajm.gxf();
            Directory.CreateDirectory(PathTemp + ad.ajm.gxg());
            ZipLog += ad.ajm.gxh();

            // Write information file
            string Data = GetSystemInfo();
            ZipLog += ad.ajm.gxi();
            File.WriteAllText(PathTemp + ad.ajm.gxj(), Data);

            // Logbook
            ZipLog += ad.ajm.gxk();
            File.WriteAllText(PathTemp + ad.ajm.gxl(), DALVEREX.DORROTRA.CoreAPI.CurrentDrawing.LogBookToString());

            // Add files sent by user
            ZipLog += ad.ajm.gxm();
            // Attachments that no longer exist are skipped without notice. AddFileToFolder renames
            // any whose name is already taken in the attachment folder.
            for (int i = 0; i < listBox1.Items.Count; ++i)
            {
                string file = listBox1.Items[i].ToString();
                if (File.Exists(file))
                    AddFileToFolder(file, PathTemp + ad.ajm.gvr());
            }

            // Add current drawing
            ZipLog += ad.ajm.gxn();
            // A failed drawing save only shows a message. The package is still built without the
            // drawing.
            try
            {
                DALVEREX.DORROTRA.CoreAPI.SaveCurrentDrawing(PathTemp + ad.ajm.gxo());
            }
            catch
            {
                MessageBox.Show(ad.ajm.gxp());
            }

            // Add dalverex.lsp
            ZipLog += ad.ajm.gxq();
            // This copy has no existence check, so a missing source file throws and ends SaveZip.
            // The second file at 648 is optional.
            File.Copy(DALVEREX.DORROTRA.CoreAPI.PathLSP + ad.ajm.gxr(), PathTemp + ad.ajm.gxs());
            if (File.Exists(DALVEREX.DORROTRA.CoreAPI.PathLSP + ad.ajm.gxt()))
                File.Copy(DALVEREX.DORROTRA.CoreAPI.PathLSP + ad.ajm.gxt(), PathTemp + ad.ajm.gxu());

            // Add preferences
            ZipLog += ad.ajm.gxv();
            Material2 mat = CamAPI.Variables.Mat2;
            Machine2 mac = CamAPI.Variables.Mac2;

            // Copies only the top-level files of PathData into the ad.ajm.gvv() subfolder.
            // OpenReportFile later reads the configuration files back from that subfolder.
            if (Directory.Exists(DALVEREX.DORROTRA.CoreAPI.PathData))
                CopyFiles(DALVEREX.DORROTRA.CoreAPI.PathData, PathTemp + ad.ajm.gvv());

            // dorrotra preferences
            ZipLog += ad.ajm.gxw();
            if (Directory.Exists(DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gxx()))
                CopyFiles(DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gxy(), PathTemp + ad.ajm.gwj(), ad.ajm.gxz());
            if (Directory.Exists(DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gya()))
                CopyFiles(DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gya(), PathTemp + ad.ajm.gws(), ad.ajm.gyb());

            // V4
            if (Directory.Exists(DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gyc()))
                CopyFiles(DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gyc(), PathTemp + ad.ajm.gwt(), ad.ajm.gyb());

            // V5
            if (Directory.Exists(DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gyd()))
                CopyFiles(DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gyd(), PathTemp + ad.ajm.gwu(), ad.ajm.gyb());

            // V6
            if (Directory.Exists(DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gye()))
                CopyFiles(DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gye(), PathTemp + ad.ajm.gwv(), ad.ajm.gyb());

            // Machines
            if (Directory.Exists(DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gyf()))
                CopyFiles(DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gyf(), PathTemp + ad.ajm.gww(), ad.ajm.gyb());

            // Materials
            if (Directory.Exists(DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gyg()))
                CopyFiles(DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gyg(), PathTemp + ad.ajm.gwx(), ad.ajm.gyb());

            // Headers
            if (Directory.Exists(DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gkf()))
                CopyFiles(DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gkf(), PathTemp + ad.ajm.gwy(), ad.ajm.gyb());

            // Tools
            if (Directory.Exists(DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gmw()))
                CopyFiles(DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gmw(), PathTemp + ad.ajm.gwl());
            // The head definition folder is not among the pre-created subfolders, so it is created
            // here before copying. This happens only when a machine is selected and its folder
            // exists.
            if (mac != null && Directory.Exists(DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.fwi() + mac.HeadDefinition))
            {
                Directory.CreateDirectory(PathTemp + ad.ajm.gyh() + mac.HeadDefinition);
                CopyFiles(DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.fwi() + mac.HeadDefinition, PathTemp + ad.ajm.gyh() + mac.HeadDefinition);
            }

            // Configurable frames
            if (Directory.Exists(DALVEREX.DORROTRA.CoreAPI.PathData + ad.ajm.gyi()))
            {
                string LastFile = ad.ajm.dkb();
                // The key ad.ajm.gyk() is set to the ad.ajm.dkb() value while the frame files are
                // copied. The user's stored value is saved in LastFile first and written back at
                // 710.
                using(var Config = new DALVEREX.DORROTRA.UserConfig(ad.ajm.gyj(), false, false))
                {
                    LastFile = Config.String(ad.ajm.gyk(), ad.ajm.dkb());
                    Config[ad.ajm.gyk()] = ad.ajm.dkb();
                }
                CopyFiles(DALVEREX.DORROTRA.CoreAPI.PathData + ad.ajm.gyi(), PathTemp + ad.ajm.gvx());
                using(var Config = new DALVEREX.DORROTRA.UserConfig(ad.ajm.gyj(), false, false))
                    Config[ad.ajm.gyk()] = LastFile;
            }

            // fonts
            ZipLog += ad.ajm.gyl();
            if (Directory.Exists(DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gtv()))
                CopyFiles(DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gtv(), PathTemp + ad.ajm.gwb());

            // kits
            ZipLog += ad.ajm.gym();
            if (Directory.Exists(DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gyn()))
                CopyFiles(DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gyn(), PathTemp + ad.ajm.gxc());

            // themes
            ZipLog += ad.ajm.gyo();
            if (Directory.Exists(DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gyp()))
                CopyFiles(DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gyp(), PathTemp + ad.ajm.gxe());

            // materials - frames
            ZipLog += ad.ajm.gyq();
            if (Directory.Exists(DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gyr()))
                CopyFiles(DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gyr(), PathTemp + ad.ajm.gxg());

            // parameters
            ZipLog += ad.ajm.gys();

            // V4
            ZipLog += ad.ajm.gyt();
            // The material parameter file is taken from the ad.ajm.gtr() folder for metric
            // drawings and from ad.ajm.gtt() otherwise. These are the same folders GetSystemInfo
            // lists at 351 and 352.
            bool Metric = (DALVEREX.DORROTRA.CoreAPI.CurrentDrawing.Variables.UnitSystem == DALVEREX.DORROTRA.UnitSystem.Metric);
            if (mat != null)
            {
                if (Metric)
                {
                    ZipLog += ad.ajm.gyu();
                    // No existence check is made here. A missing parameter file for the selected
                    // material throws and aborts the package.
                    File.Copy(DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gtr() + mat.Name + ad.ajm.efz(), PathTemp + ad.ajm.gyv() + mat.Name + ad.ajm.efz());
                    ZipLog += ad.ajm.gyw();
                    string PathDxf = DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gyx();
                    if (File.Exists(PathDxf))
                        File.Copy(PathDxf, PathTemp + ad.ajm.gyy());
                    string PathDalverex = DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gyz();
                    if (File.Exists(PathDalverex))
                        File.Copy(PathDalverex, PathTemp + ad.ajm.gza());
                }
                else
                {
                    ZipLog += ad.ajm.gzb();
                    File.Copy(DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gtt() + mat.Name + ad.ajm.efz(), PathTemp + ad.ajm.gzc() + mat.Name + ad.ajm.efz());
                    ZipLog += ad.ajm.gzd();
                    string PathDxf = DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gze();
                    if (File.Exists(PathDxf))
                        File.Copy(PathDxf, PathTemp + ad.ajm.gzf());
                }
            }
            ZipLog += ad.ajm.gzg();
            if (mac != null)
            {
                ZipLog += ad.ajm.gzh();
                // The machine parameter file comes from the ad.ajm.gtu() folder, listed in the
                // report at 353, and is copied unconditionally.
                File.Copy(DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gtu() + mac.Name + ad.ajm.efz(), PathTemp + ad.ajm.gzi() + mac.Name + ad.ajm.efz());

                ZipLog += ad.ajm.gzj();
                string PathDxfMatMac = DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gzk();
                ZipLog += ad.ajm.gzl();
                if (File.Exists(PathDxfMatMac)) File.Copy(PathDxfMatMac, PathTemp + ad.ajm.gzm());
                string PathDalverexMatMac = DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gzn();
                ZipLog += ad.ajm.gzo();
                if (File.Exists(PathDalverexMatMac)) File.Copy(PathDalverexMatMac, PathTemp + ad.ajm.gzp());

                ZipLog += ad.ajm.gzq();
                // Postprocessor files are named from the machine's _ppnameppi and _ppnameipf
                // fields. Copy failures are swallowed so the package is still produced without
                // them.
                string PathPpDalverex = DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gua() + mac._ppnameppi + ad.ajm.gzr();
                if (File.Exists(PathPpDalverex))
                {
                    try
                    {
                        File.Copy(PathPpDalverex, PathTemp + ad.ajm.gzs() + mac._ppnameppi + ad.ajm.gzr());
                    }
                    catch
                    {
                    }
                }

                PathPpDalverex = DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.gua() + mac._ppnameipf + ad.ajm.gzt();
                if (File.Exists(PathPpDalverex))
                {
                    try
                    {
                        File.Copy(PathPpDalverex, PathTemp + ad.ajm.gzs() + mac._ppnameipf + ad.ajm.gzt());
                    }
                    catch
                    {
                    }
                }

                // Copies the files of each immediate subfolder of PathShared + ad.ajm.fzh() into
                // the ad.ajm.gwh() staging folder.
                CopySubfolders(DALVEREX.DORROTRA.CoreAPI.PathShared + ad.ajm.fzh(), PathTemp + ad.ajm.gwh());
            }

            // Save preferences zip
            ZipLog += ad.ajm.gzu();
            // The dialog's overwrite prompt has already confirmed replacing the file. It is
            // deleted so the ZipFile starts from an empty archive.
            if (File.Exists(filename)) File.Delete(filename);

            ZipLog += ad.ajm.gzv();
            using (ZipFile ZipPackage = new ZipFile(filename))
            {
                ZipLog += ad.ajm.gzw();
                // Entries are stored under the folder name ad.ajm.gvo(). Extracting into PathData
                // in OpenReportFile therefore recreates PathData + ad.ajm.gvo(), which is the
                // folder it checks for.
                ZipPackage.AddDirectory(PathTemp, ad.ajm.gvo());
                ZipLog += ad.ajm.gzx();
                ZipPackage.Save(filename);
                ZipLog += ad.ajm.gzy();
            }

            ZipLog += ad.ajm.gzz();
            if (Directory.Exists(PathTemp)) Directory.Delete(PathTemp, true);

            ZipLog += ad.ajm.haa();
            // Putting the zip on the clipboard as a file drop list lets the user paste it directly
            // into an email or folder.
            Clipboard.SetFileDropList(new StringCollection {filename});
            MessageBox.Show(filename + ad.ajm.hab());
        }

        /// <summary>
        /// Mirrors only one level: each direct subfolder and its files are copied, and deeper
        /// folders are ignored. File.Copy is called without overwrite, so a name that already
        /// exists in the destination throws.
        /// </summary>
        private void CopySubfolders(string from, string to)
        {
            foreach (string directory in Directory.EnumerateDirectories(from))
            {
                string RealName = Path.GetFileName(directory);
                string Dest = to + ad.ajm.drl() + RealName;
                Directory.CreateDirectory(to + ad.ajm.drl() + RealName);

                foreach (var filename in Directory.GetFiles(directory))
                    File.Copy(filename, Dest + ad.ajm.drl() + Path.GetFileName(filename));
            }
        }

        /// <summary>
        /// Copies the top-level files of source into dest, overwriting existing ones. Subfolders
        /// are not copied, and dest must already exist.
        /// </summary>
        private void CopyFiles(string source, string dest)
        {
            var filenames = Directory.GetFiles(source);
            foreach (var filename in filenames)
            {
                var justName = Path.GetFileName(filename);
                var targetPath = Path.Combine(dest, justName);
                File.Copy(filename, targetPath, true);
            }
        }

        /// <summary>
        /// Same as the two-argument overload, but only files matching the search pattern ext are
        /// taken.
        /// </summary>
        private void CopyFiles(string source, string dest, string ext)
        {
            var filenames = Directory.GetFiles(source, ext);
            foreach (var filename in filenames)
            {
                var justName = Path.GetFileName(filename);
                var targetPath = Path.Combine(dest, justName);
                File.Copy(filename, targetPath, true);
            }
        }

        /// <summary>
        /// Picks a free name by appending a counter. If "a.dxf" exists, it tries "a" + ad.ajm.efy()
        /// + "0" + ".dxf", then the same with "1", and so on, stopping at the first name not
        /// present.
        /// </summary>
        private void AddFileToFolder(string drw, string folder)
        {
            int I = 0;
            string Name = Path.GetFileNameWithoutExtension(drw);
            string Extension = Path.GetExtension(drw);

            string WriteName = folder + ad.ajm.drl() + Name + Extension;
            while (File.Exists(WriteName))
            {
                WriteName = folder + ad.ajm.drl() + Name + ad.ajm.efy() + I.ToString() + Extension;
                ++I;
            }

            File.Copy(drw, WriteName);
        }

        /// <summary>
        /// Loads the chosen file into the current drawing's model space. BugReportPath is cleared
        /// first. On success the form closes; on a read error the error is ignored and the form
        /// stays open.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog Dlg = new OpenFileDialog())
            {
                Dlg.Filter = ad.ajm.hac();
                Dlg.Multiselect = false;

                if (Dlg.ShowDialog() == DialogResult.OK)
                {
                    DALVEREX.DORROTRA.CoreAPI.BugReportPath = ad.ajm.dkb();
                    using (FileStream Stream = new FileStream(Dlg.FileName, FileMode.Open))
                    {
                        var Reader = new DALVEREX.DORROTRA.DataExchange.FileReaderISF();
                        var Extents = new DALVEREX.Genamo.Extents2d();
                        DALVEREX.Genamo.Point2d UpperRight;
                        try
                        {
                            Reader.ReadStream(Stream, DALVEREX.DORROTRA.CoreAPI.CurrentDrawing, DALVEREX.DORROTRA.CoreAPI.CurrentDrawing.ModelSpace, ref Extents, out UpperRight, true);
                            Close();
                        }
                        catch
                        {
                            // Ignored
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Extracts a package into PathData, backs up the current configuration files, opens each
        /// drawing in the package, and then copies the package's configuration files over the live
        /// ones. It returns false after showing a message on any failure, and BugReportPath is
        /// cleared in that case.
        /// </summary>
        public static bool OpenReportFile(Stream stream)
        {
            try
            {
                string PathFrom = DALVEREX.DORROTRA.CoreAPI.PathData;
                // A previous extraction is removed so stale files cannot be mixed with this
                // package.
                if (Directory.Exists(PathFrom + ad.ajm.gvo())) Directory.Delete(PathFrom + ad.ajm.gvo(), true);

                using (var Zip = ZipFile.Read(stream))
                    foreach (ZipEntry zipPackageEntry in Zip)
                    {
                        // Entries that would resolve outside PathData are skipped rather than
                        // extracted.
                        if (!IsInsideFolder(PathFrom, zipPackageEntry.FileName))
                            continue;
                        zipPackageEntry.Extract(PathFrom, ExtractExistingFileAction.OverwriteSilently);
                    }

                // A package not built by SaveZip lacks the ad.ajm.gvo() folder and is rejected
                // here.
                if (!Directory.Exists(PathFrom + ad.ajm.gvo()))
                {
                    MessageBox.Show(ad.ajm.had());
                    DALVEREX.DORROTRA.CoreAPI.BugReportPath = ad.ajm.dkb();
                    return false;
                }

                string[] ConfigFiles = Directory.GetFiles(PathFrom + ad.ajm.gvo() + ad.ajm.gvv(), ad.ajm.hae());
                Directory.GetFiles(PathFrom + ad.ajm.haf());
                string[] DrawingFiles = Directory.GetFiles(PathFrom + ad.ajm.hag());

                // BugReportPath is set before any drawing is opened and stays set after a
                // successful return.
                DALVEREX.DORROTRA.CoreAPI.BugReportPath = PathFrom + ad.ajm.hah();

                // Save current Preferences
                var CurrentConfigFiles = Directory.GetFiles(DALVEREX.DORROTRA.CoreAPI.PathData, ad.ajm.hae());
                // Each live configuration file gets a copy with the suffix ad.ajm.hai() before the
                // drawings are opened. Earlier backups with the same name are overwritten.
                foreach (string file in CurrentConfigFiles)
                    File.Copy(file, file + ad.ajm.hai(), true);
                foreach (string file in DrawingFiles)
                    DALVEREX.DORROTRA.CommandOpen.Apply(file, false, false, true, false);

                // Restore Preferences
                foreach (string file in ConfigFiles)
                {
                    // The extracted file's creation time is read first and reapplied to the copy,
                    // so the placed file keeps the creation time it had in the package.
                    DateTime OldTime = File.GetCreationTime(file);
                    File.Copy(file, DALVEREX.DORROTRA.CoreAPI.PathData + Path.GetFileName(file), true);
                    File.SetCreationTime(DALVEREX.DORROTRA.CoreAPI.PathData + Path.GetFileName(file), OldTime);
                }

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ad.ajm.haj() + ex.Message);
                DALVEREX.DORROTRA.CoreAPI.BugReportPath = ad.ajm.dkb();
                return false;
            }
        }

        /// <summary>
        /// Resolves the entry against the folder and checks the prefix case-insensitively. With
        /// folder "C:\Data", the entry "x\y.txt" gives "C:\Data\x\y.txt" and passes, while
        /// "..\other.txt" gives "C:\other.txt" and fails. An empty or null folder means the current
        /// directory.
        /// </summary>
        private static bool IsInsideFolder(string folder, string entryName)
        {
            string Base = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            // The trailing separator keeps "C:\Data2\f" from passing as inside "C:\Data".
            if (!Base.EndsWith(Path.DirectorySeparatorChar.ToString()))
                Base += Path.DirectorySeparatorChar;
            string Target = Path.GetFullPath(Path.Combine(Base, entryName));
            return Target.StartsWith(Base, StringComparison.OrdinalIgnoreCase);
        }

        private void ShowGuppyInfo(string text, string caption)
        {
            // Shows the text in a modal, resizable dialog 1024 pixels wide and as tall as this
            // form, with a memo filling its contents.
            var Dlg = new GuppyGUI.Util.Dialog(caption, GuppyGUI.DecorationFlags.Maximize, ad.ajm.fiy(), ad.ajm.dkb()) {Width = 1024, Height = Height};
            var Memo = new GuppyGUI.Memo(Dlg.Contents) {Value = text, ExpandX = true, ExpandY = true};
            Dlg.ShowModal();
        }

        /// <summary>
        /// Opens the folder check dialog modally and disposes it after it closes.
        /// </summary>
        private void button5_Click(object sender, EventArgs e)
        {
            using (var Dlg = new CheckFoldersForm())
                Dlg.ShowDialog();
        }

        private void button6_Click(object sender, EventArgs e)
        {
            // Shows the current drawing's logbook, the same text SaveZip writes into the package,
            // in the info dialog.
            ShowGuppyInfo(DALVEREX.DORROTRA.CoreAPI.CurrentDrawing.LogBookToString(), DALVEREX.DORROTRA.LTF.Info);
        }
    }
}
