/*
 * Finds every .dig file under a folder read from the language table, loads each one into its own
 * Drawing, and collects the sheet entities in its model space. For each sheet it works out the
 * total area and the areas of the pieces that SheetInventoryForm.Calc reports, split into three
 * groups by CalcGroup. It turns these areas into weights using the file's material density and
 * thickness. Each sheet becomes one row in a StringBuilder, with column separators also taken from
 * the language table. Progress is shown in TemporaryInfoText while the scan runs, and the finished
 * table is written to whatever file the user picks in a save dialog.
 */
using System.Collections.Generic;
using System.Text;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using System.IO;
using System.Windows.Forms;

namespace Cam2d2
{
    /// <summary>
    /// Builds a table of sheet remnants and weights from every .dig file under a folder and saves
    /// it wherever the user chooses.
    /// </summary>
    public class CommandSheetcel : IUserCommand
    {
        #region IUserCommand Members

        /// <summary>
        /// Both the name and the unique id come from Main.Language, so the id depends on the loaded
        /// language table; shortkey is left as passed.
        /// </summary>
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = Main.Language("commandsheetcel");
            unique_id = Main.Language("commandsheetcel_id");
        }

        /// <summary>
        /// Depth-first: the files of a folder come before those of its subfolders, with no limit on
        /// depth.
        /// </summary>
        void GetAllFiles(string path, string pat, List<string> AllFiles )
        {
            // Neither listing call is wrapped in a try, so a missing or inaccessible folder throws
            // out of GetAllFiles and ends Execute before any file is read.
            string[] folders = Directory.GetDirectories(path);
            AllFiles.AddRange(Directory.GetFiles(path, pat));
            foreach (string folder in folders)
            {
                GetAllFiles(folder, pat, AllFiles);
            }
        }

        public void Execute()
        {
            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;
            // The unit-dependent folder is overwritten on the line after next, so only the
            // "sheetcelpath" value is actually scanned.
            string folder = CoreAPI.PathShared + "Configs";
            if (!metric) folder = CoreAPI.PathShared + "ConfigsInch";
            List<string> files = new List<string>();
            folder = Main.Language("sheetcelpath");
            // The list is filled once and in full before the loop, so files.Count is the total
            // shown in every progress message.
            GetAllFiles(folder, "*.dig", files);
            System.Text.StringBuilder sb = new StringBuilder();
            // The header order must match the column order appended per sheet below.
            sb.AppendLine(
                Main.Language("sheetcelpart1") + Main.Language("sheetcelpart1sep") +
                Main.Language("sheetcelpart2") + Main.Language("sheetcelpart2sep") + 
                Main.Language("sheetcelpart3") + Main.Language("sheetcelpart3sep") + 
                Main.Language("sheetcelpart4") + Main.Language("sheetcelpart4sep") +
                Main.Language("sheetcelpart5") + Main.Language("sheetcelpart5sep") +
                Main.Language("sheetcelpart6") + Main.Language("sheetcelpart6sep") +
                Main.Language("sheetcelpart7") + Main.Language("sheetcelpart7sep") +
                Main.Language("sheetcelpart8") + Main.Language("sheetcelpart8sep") +
                Main.Language("sheetcelpart9") + Main.Language("sheetcelpart9sep") +
                Main.Language("sheetcelpart10") + Main.Language("sheetcelpart10sep") +
                Main.Language("sheetcelpart11") + Main.Language("sheetcelpart11sep") +
                Main.Language("sheetcelpart12")
                );
            // Counting starts at 1 so the progress text reads naturally; for the third of ten
            // files it shows 3 and 10 between the separator strings.
            int index = 1;
            foreach (var file in files)
            {
                CoreAPI.TemporaryInfoText = Main.Language("nestingpart0") + Main.Language("nestingpart1sep") + index.ToString() + Main.Language("nestingpart2sep") + files.Count.ToString();
                CoreAPI.EchoLine(file);
                // Lets the progress text repaint during a long scan of many files.
                Application.DoEvents();
                index++;
                // A new reader and a new Drawing for each file mean no entities or variables carry
                // over from one file to the next.
                FileReaderDIG fr = new FileReaderDIG();
                DALVEREX.DORROTRA.Drawing d = new DALVEREX.DORROTRA.Drawing();
                // The stream stays open only while the file is read; an unreadable file is logged
                // and skipped.
                FileStream fs;
                try
                {
                    fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read);
                }
                catch
                {
                    CoreAPI.EchoLine(Main.Language("nestingpart3sep") + file);
                    continue;
                }
                using (fs)
                {
                    Extents2d ex = new Extents2d();
                    Point2d dpt;
                    try
                    {
                        // ReadStream loads the entities into d.ModelSpace; ex and dpt receive
                        // values that nothing below reads. The continue inside the using still
                        // disposes fs.
                        fr.ReadStream(fs, d, d.ModelSpace, ref ex, out dpt, true);
                    }
                    catch
                    {
                        CoreAPI.EchoLine(Main.Language("nestingpart3sep") + file);
                        continue;
                    }

                }
                // Files without a material are reported and skipped, because every weight needs
                // density and thickness.
                CAMVariables cv = d.DrawingObjects[Main.Language("DOcamvariables")] as CAMVariables;
                // A missing CAMVariables object and a CAMVariables object with no material are
                // both treated as having no material.
                Material2 mat = cv == null ? null : cv.Mat2;
                if (mat == null)
                {
                    CoreAPI.EchoLine(Main.Language("nestingpart4sep") + file);
                    continue;
                }
                string matname = mat.Name;
                string thname = mat.SelectedQuality.Name;
                double th = mat.Thickness;
                List<EntitySheet> sheets = new List<EntitySheet>() ;
                // Sheets are collected into a list first and processed afterwards, so the
                // per-sheet work runs outside the traversal callback.
                CoreAPI.TraverseEntities(
                    d.ModelSpace.Data,
                    (LinkListNode<Entity> ent) =>
                    {
                        EntitySheet es = ent.Data as EntitySheet;
                        if (es != null) sheets.Add(es);
                    });

                foreach (var sh in sheets)
                {
                    List<Extents2d> lp = new List<Extents2d>();
                    // Calc fills lp with extents for this sheet, and each extent is then
                    // classified by CalcGroup.
                    SheetInventoryForm.Calc(sh, lp);
                    // The factor 0.000001 converts mm² to m², so a 3000 x 1500 sheet gives 4.5.
                    double totalarea = sh.Geometry.Area*0.000001;
                    int countInterno = 0;
                    double sheetinterno = 0;
                    int countMangonear = 0;
                    double sheetMangonear = 0;
                    int countMangolarge = 0;
                    double sheetMangolarge = 0;
                    foreach (var ex in lp)
                    {
                        // Group 0 adds up as interno, group 1 as Mangonear, and any other value as
                        // Mangolarge.
                        int c = SheetInventoryForm.CalcGroup(ex);
                        if (c == 0)
                        {
                            countInterno++;
                            sheetinterno += ex.Area * 0.000001;
                        }
                        else if (c == 1)
                        {
                            countMangonear++;
                            sheetMangonear += ex.Area * 0.000001;
                        }
                        else
                        {
                            countMangolarge++;
                            sheetMangolarge += ex.Area * 0.000001;
                        }
                    }
                    // kg de manguera
                    double weightm2 = sheetMangonear * mat.Density * mat.Thickness * 0.001;
                    double weightm3 = sheetMangolarge * mat.Density * mat.Thickness * 0.001;
                    double weightm = sheetinterno * mat.Density * mat.Thickness * 0.001;
                    // Every weight is area times density times thickness times 0.001; for example,
                    // 4.5 with density 7850 and thickness 2 gives 4.5 × 7850 × 2 × 0.001 = 70.65.
                    double weight = totalarea * mat.Density * mat.Thickness * 0.001;
                    // Each row is built in the header's column order, with sheetcelpart1sep
                    // through sheetcelpart12sep between fields, and the source file path comes
                    // last after sheetcelpart12sep.
                    string line = "";
                    line += sh.Name + Main.Language("sheetcelpart1sep");
                    line += mat.Name + Main.Language("sheetcelpart2sep");
                    line += mat.SelectedQuality.Name + Main.Language("sheetcelpart3sep");
                    // Numbers are formatted to two decimals through Format.RealToString, so the
                    // saved text holds rounded values rather than full precision.
                    line += Format.RealToString(mat.Thickness, 2, true) + Main.Language("sheetcelpart4sep");
                    line += Format.RealToString(totalarea, 2, true) + Main.Language("sheetcelpart5sep");
                    // The area columns run large, then near, then interno, and the weight columns
                    // follow the same order.
                    line += Format.RealToString(sheetMangolarge, 2, true) + Main.Language("sheetcelpart6sep");
                    
                    line += Format.RealToString(sheetMangonear, 2, true) + Main.Language("sheetcelpart7sep");
                    line += Format.RealToString(sheetinterno, 2, true) + Main.Language("sheetcelpart8sep");
                    line += Format.RealToString(weight, 2, true) + Main.Language("sheetcelpart9sep");
                    line += Format.RealToString(weightm3, 2, true) + Main.Language("sheetcelpart10sep");
                    line += Format.RealToString(weightm2, 2, true) + Main.Language("sheetcelpart11sep");
                    line += Format.RealToString(weightm, 2, true) + Main.Language("sheetcelpart12sep");
                    line += file;
                    sb.AppendLine(line);
                }
            }
            // The progress text is cleared before the save dialog opens, so it does not linger
            // after the scan.
            CoreAPI.TemporaryInfoText = "";
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                // If the dialog is cancelled, the whole table is discarded and nothing is written.
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    // File.WriteAllText replaces any existing file at that path with the complete
                    // table in one write.
                    File.WriteAllText(sfd.FileName, sb.ToString());

                }
            }

        }

        #endregion
    }
}
