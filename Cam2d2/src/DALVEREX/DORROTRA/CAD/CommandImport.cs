/*
 * Inserts one or more drawing files into the current drawing, either each placed by the insert
 * itself or laid out side by side to the right of everything already drawn, with optional
 * file-name labels. Apply loads its options from user config and lets the first file confirm them
 * through CommandImportForm. It processes the files in order and writes the options back after the
 * loop. A failed insert or a cancelled label placement stops the remaining files but still saves
 * the options.
 */
using System;
using System.IO;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
    public class CommandImport : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Import;
            unique_id = Encryption.Import;
        }

        public void Execute()
        {
            Drawing dr = CoreAPI.GetDrawingOrExcept();

            string files;
            // The chosen names come back as one string, which Apply receives split at '|'.
            if (CoreAPI.SelectOpenFileName(out files, false, true, null, null))
            {
                Apply(files.Split('|'));
            }
        }

        public static void Apply(string[] files)
        {
            Drawing dr = CoreAPI.GetDrawingOrExcept();
            bool first = true;

            bool doText = false;
            double textHeight = 10;

            double allSpacing = 10;
            bool sideBySide = false;
            bool autoName = false;

            // Defaults apply when config holds no value: height 10, spacing 10 and all flags off.
            using (UserConfig cfg = new UserConfig(Encryption.UCPath, false, false))
            {
                textHeight = cfg.Real(Encryption.TextHeight, 10);
                doText = cfg.Bool(Encryption.DoText, false);
                sideBySide = cfg.Bool(Encryption.SideBySide, false);
                autoName = cfg.Bool(Encryption.AutoName, false);
                allSpacing = cfg.Real(Encryption.AllSpacing, 10);
            }

            foreach (string f in files)
            {
                // Runs only before the first file; cancelling the form returns before anything is
                // inserted and before the options are saved.
                if (first)
                    if (!CommandImportForm.Apply(ref sideBySide, ref doText, ref allSpacing))
                        return;

                CoreAPI.WriteLine(Encryption.Colon + f + Encryption.Colon);

                if (!sideBySide)
                {
                    // Each insert gets a fresh Guid string as its second argument, and a false
                    // result ends the loop.
                    if (!CoreAPI.InsertFile(f, Guid.NewGuid().ToString(), null, true, true, true, true))
                        break;

                    if (doText)
                    {
                        if (first)
                        {
                            double backtit = textHeight;
                            // The height prompt appears once, for the first file. Cancelling it
                            // keeps the previous height and sets autoName, which is then saved
                            // with the other options.
                            if (CoreAPI.GetDist(out textHeight, null, LTF.SpecifyHeight, textHeight) == InputResult.Cancel)
                            {
                                autoName = true;
                                textHeight = backtit;
                            }
                        }
                        // A zero or negative height falls back to 10.
                        if (textHeight <= 0)
                            textHeight = 10;

                        if (!InsertText(Path.GetFileNameWithoutExtension(f), ref textHeight, autoName))
                            break;
                    }
                }
                else
                {
                    // The insertion point is the bottom-right corner of the extents of everything
                    // drawn so far. Spacing is added only when those extents have width, e.g.
                    // extents ending at x=200 with spacing 10 put the next file at x=210.
                    Extents2d allext = DirectDrawUtil.ExtentsAll(true, false);
                    Point2d p = allext.BottomRight;

                    if (allext.Width > 0)
                        p.x += allSpacing;

                    if (!CoreAPI.InsertFile(f, Guid.NewGuid().ToString(), p, false, true, true, true))
                        break;

                    String name = Path.GetFileNameWithoutExtension(f);

                    if (doText)
                    {
                        if (first)
                        {
                            double backtit = textHeight;
                            if (CoreAPI.GetDist(out textHeight, null, LTF.SpecifyHeight, textHeight) == InputResult.Cancel)
                            {
                                autoName = true;
                                textHeight = backtit;
                            }
                        }
                        if (textHeight <= 0)
                            textHeight = 10;

                        // The label goes at the insertion point with zero rotation.
                        EntityText ent = new EntityText(Encryption.RealTTF, name, p, 0, textHeight);
                        CoreAPI.AddEntity(CoreAPI.CurrentDrawing, ent);
                    }
                }

                // Cleared only after the first file is done, so the form and the height prompt run
                // once.
                first = false;
            }

            // Saves whatever the run ended with, including a height changed by the prompts.
            using (UserConfig cfg = new UserConfig(Encryption.UCPath, false, false))
            {
                cfg[Encryption.TextHeight] = textHeight;
                cfg[Encryption.DoText] = doText;
                cfg[Encryption.SideBySide] = sideBySide;
                cfg[Encryption.AutoName] = autoName;
                cfg[Encryption.AllSpacing] = allSpacing;
            }

            CoreAPI.EchoLine(Encryption.EmpryString);
        }

        /// <summary>
        /// Lets the user place a file-name label with a live preview. Holding Shift asks for a new
        /// height first, and a non-positive height becomes 10. Returns false only when the point
        /// prompt is cancelled, which makes Apply stop; other non-OK results return true without
        /// adding text.
        /// </summary>
        static bool InsertText(string name, ref double height, bool auto)
        {
            if (CoreAPI.IsShiftDown())
            {
                double tit;
                if (CoreAPI.GetDist(out tit, null, LTF.SpecifyHeight, height) != InputResult.Cancel)
                {
                    height = tit;
                }
            }

            if (height <= 0)
                height = 10;

            // A lambda cannot capture a ref parameter, so the preview uses this copy of the
            // height.
            double res = height;

            Point2d txtbl;

            InputResult ir = CoreAPI.GetPoint(out txtbl,
                                              null,
                                              LTF.SpecifyPoint,
                                              (s) =>
                                              {
                                                  EntityText ent = new EntityText(Encryption.RealTTF, name, s.TrackingPoint, 0, res);
                                                  ent.DirectDraw(s.GetPainter(), CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);

                                              },
                                              null,
                                              GetPointFlags.SetLastPoint);

            if (ir == InputResult.OK)
            {
                EntityText ent = new EntityText(Encryption.RealTTF, name, txtbl, 0, height);
                CoreAPI.AddEntity(CoreAPI.CurrentDrawing, ent);
                CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            }

            if (ir == InputResult.Cancel)
                return false;

            return true;
        }

    }
}
