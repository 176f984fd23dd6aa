/*
 * Opens a support archive, a ZIP file, and unpacks it into the data folder. From it, the first
 * drawing is loaded through FileReaderDIG, the settings .dat files are installed over the current
 * ones after a backup copy, and REPORT.TXT is shown in a dialog. It also sets shared CoreAPI
 * state: BugReportPath is a placeholder until extraction succeeds and is reset to it on failure,
 * and BugReportDORROTRAVersion is taken from the report text. Automatic report creation is then
 * switched off on the current machine.
 */
using Image = System.Drawing.Image;
using DALVEREX.DORROTRA.Forms;
using GuppyGUI;
using GuppyGUI.Util;
using Ionic.Zip;
using DALVEREX.DORROTRA.CAD;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Block = DALVEREX.DORROTRA.BlockDefinition;
using Entity = DALVEREX.DORROTRA.Entity;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.DataExchange
{
    class FileReaderISF : IFileReader
    {
        /// <summary>
        /// The success flag from OpenReportFile is dropped, so a failed open still returns normally
        /// after the message has been shown.
        /// </summary>
        public void ReadStream(Stream stream, Drawing target, LinkListNode<Block> rootblock, ref Extents2d viewextents, out Point2d inspt, bool readvariables = true)
        {
            OpenReportFile(stream, target, rootblock, ref viewextents, out inspt, readvariables);
        }
       
        /// <summary>
        /// An ISF is a ZIP file that can contain multiple files. Here the content of that ZIP is extracted. The file that is to be opend for display in DaNalyzer
        /// is loaded in the Drawing control. The settings files are copied into the data folder.
        /// </summary>
        /// <param name="stream">The input filestream, it begins with "PK" indicating a zip file.</param>
        /// <param name="target">See other implementations of IFileReader.ReadStream.</param>
        /// <param name="rootblock">See other implementations of IFileReader.ReadStream.</param>
        /// <param name="viewextents">See other implementations of IFileReader.ReadStream.</param>
        /// <param name="inspt">See other implementations of IFileReader.ReadStream.</param>
        /// <param name="readvariables">See other implementations of IFileReader.ReadStream.</param>
        private bool OpenReportFile(Stream stream, Drawing target, LinkListNode<Block> rootblock, ref Extents2d viewextents, out Point2d inspt, bool readvariables)
        {
            // The out parameter is assigned before the try, because the catch path returns without
            // setting it.
            inspt = new Point2d();
            try
            {
                CoreAPI.BugReportPath = "No Report Available"; //var is used for reporting, overwritten if a report actually is uploaded
                string datapath = CoreAPI.PathData;
                //Check for previous extraction
                if (Directory.Exists(datapath + "dorrotra"))
                {
                    // Deleting any earlier dorrotra folder keeps old files from mixing with this
                    // archive, so the later existence check reflects this archive only.
                    Directory.Delete(datapath + "dorrotra", true);
                }

                using (ZipFile zip = ZipFile.Read(stream))
                {
                    foreach (ZipEntry e in zip)
                    {
                        try
                        {
                            // '?' is replaced by '_' before the check, matching the name the
                            // fallback writes; entries that resolve outside the data folder are
                            // skipped silently.
                            if (!IsInsideFolder(datapath, e.FileName.Replace('?', '_')))
                            {
                                continue;
                            }
                            // datapath is joined by plain string concatenation here and below, so
                            // it is expected to end with a directory separator.
                            e.Extract(datapath, ExtractExistingFileAction.OverwriteSilently);
                        }
                        catch (Exception ex)
                        {
                            // If extraction fails, the entry is written through an explicit stream
                            // to a name with every '?' turned into '_'. A second failure only
                            // shows a message, and the loop goes on with the next entry.
                            try
                            {
                                string output = String.Join("_", e.FileName.Split(new char[] { '?' }));
                                if (!IsInsideFolder(datapath, output))
                                {
                                    continue;
                                }
                                var fs2 = new FileStream(datapath + output, System.IO.FileMode.Create);
                                e.Extract(fs2);
                                fs2.Close();
                                MessageBox.Show("Encountered non-ascii character in: " + e.FileName + ", extracted file as: " + output);
                            }
                            catch
                            {
                                MessageBox.Show("For some reason, we were unable to extract " + e.FileName + ". Error: " + ex.Message);
                            }
                        }
                    }
                }
                if (!Directory.Exists(datapath + "dorrotra"))
                {
                    MessageBox.Show("This file is missing the 'dorrotra' directory! Invalid ISF.");
                    CoreAPI.BugReportPath = "No Report Available"; //var is used for reporting, overwritten if a report actually is uploaded
                    return false;
                }
                // Directory.GetFiles throws when settings, settings\dims or drawings is missing,
                // which sends control to the outer catch.
                string[] settingsfiles = Directory.GetFiles(datapath + @"dorrotra\settings", "*.dat");
                string[] dimfiles = Directory.GetFiles(datapath + @"dorrotra\settings\dims");
                string[] drawingfiles = Directory.GetFiles(datapath + @"dorrotra\drawings");
                CoreAPI.BugReportPath = datapath + @"dorrotra\reports\00*";
                // Every existing .dat in the data folder is copied to a .dorrotra_ext_save file,
                // overwriting any earlier backup, before the settings copy further down replaces
                // the files.
                foreach (var sfile in Directory.GetFiles(CoreAPI.PathData, "*.dat"))
                {
                    File.Copy(sfile, sfile + ".dorrotra_ext_save", true);
                }

                // Only the first path returned for the drawings folder is loaded.
                if (drawingfiles.Length > 0)
                {

                    var i = new FileReaderDIG();
                    using (FileStream filestream = new FileStream(drawingfiles[0], FileMode.Open))
                    {
                        i.ReadStream(filestream, target, rootblock, ref viewextents, out inspt, readvariables);
                    }
                }
                foreach (var r in settingsfiles)
                {
                    // The creation time is taken before the copy and set again afterwards, so
                    // installed files keep the archive's times; the copy is skipped when the
                    // source already is the destination.
                    var z = File.GetCreationTime(r);
                    if (r != CoreAPI.PathData + Path.GetFileName(r))
                        File.Copy(r, CoreAPI.PathData + Path.GetFileName(r), true);
                    File.SetCreationTime(CoreAPI.PathData + Path.GetFileName(r), z);
                }
                // A missing REPORT.TXT throws into the outer catch after the drawing and settings
                // have already been applied; none of that is undone.
                string txt = File.ReadAllText(CoreAPI.PathData + @"dorrotra\REPORT.TXT");
                CoreAPI.BugReportDORROTRAVersion = FindDorrotraVersion(txt);
                ShowGuppyInfo(txt, LTF.Info);

                // Report and cost-report creation are turned off so that opening the archive does
                // not produce new reports on the current machine.
                Cam2d2.CamAPI.GetMatMacOrDefault(out var material, out var machine);
                machine.ReportCreateAutomatically = false;
                machine.ReportCreateAutomaticallyCost = false;
                return true;
            }
            catch
            {
                MessageBox.Show("There was an error reading the ISF file. It may be corrupt. If this is incorrect, you may want zip an extracted ISF and try again, as sometimes corrupt data is left in the files.");
                CoreAPI.BugReportPath = "No Report Available"; //var is used for reporting, overwritten if a report actually is uploaded
            }
            return false;
        }

        /// <summary>
        /// Resolves relativeName against the folder and checks that the result still starts with
        /// it. For example, with folder C:\data the name ..\x resolves to C:\x and returns false.
        /// The trailing separator is added so that C:\database\x does not match C:\data by prefix.
        /// An empty folder means the current directory.
        /// </summary>
        private static bool IsInsideFolder(string folder, string relativeName)
        {
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(basePath, relativeName));
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Takes a fixed 11-character slice placed relative to the first "Version:" in the text.
        /// </summary>
        private string FindDorrotraVersion(string txt)
        {
            int n = txt.IndexOf("Version:");
            string ver = txt.Substring(n + 7, 11);
            return ver;
        }

        /// <summary>
        /// Shows the text in a fixed-size modal GuppyGUI dialog with a memo filling it; the dialog
        /// result is not used.
        /// </summary>
        private void ShowGuppyInfo(string text, string caption)
        {
            Dialog dlg = new Dialog(caption, DecorationFlags.TitleBar, "OK", "Cancel")
            { Width = 1024, Height = 538 };
            Memo memo = new Memo(dlg.Contents);
            memo.Value = text;
            memo.ExpandX = true;
            memo.ExpandY = true;
            dlg.ShowModal();
        }

        public void GetSupportedFormats(List<DrawingFormat> datas)
        {
            datas.Add(new DrawingFormat(LTF.Support, "DaNalyzerFile (*.isf)|*.isf|", typeof(FileReaderISF)));
        }

    

        /// <summary>
        /// No preview is offered for this format.
        /// </summary>
        public Image GetPreviewImage(string filename, ref string extrainfo)
        {
            return null;
        }
    }
}
