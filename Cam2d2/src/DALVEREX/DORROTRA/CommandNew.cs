/*
 * Creates a new drawing, either by opening the configured default template or by building a blank
 * drawing. A blank drawing gets dimension settings read from the CFG directory. Every path ends by
 * giving the drawing a generated name from a counter shared by all calls and refreshing the
 * displayed name. When the template path is set but the file is missing, or opening it fails, a
 * warning is shown and the blank-drawing path runs instead.
 */
using System;
using Bev5xV2 = Cam2d2.Bev5xV2;

namespace DALVEREX.DORROTRA
{
    public class CommandNew : IUserCommand
    {
        /// <summary>
        /// Only the name and id are set; the shortcut passed by reference is left unchanged.
        /// </summary>
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortcut)
        {
            name = LTF.New;
            unique_id = "873639c9-3772-4fc5-8f34-49c12dff789b";
        }

        public void Execute()
        {
            Apply();
        }

        /// <summary>
        /// Returns LTF.Noname followed by the current counter value, then advances the counter. The
        /// first call in a process ends in 1, the second in 2. Numbers are not reused when drawings
        /// close.
        /// </summary>
        public static string GenerateDefaultDrawingName()
        {
            string result = LTF.Noname + DrawingNameIndex.ToString();
            DrawingNameIndex++;
            return result;
        }

        /// <summary>
        /// Static, so the sequence is shared by every new drawing for the life of the process.
        /// </summary>
        static int DrawingNameIndex = 1;

        public static void Apply()
        {
            // An empty setting means no template is configured and skips straight to the
            // blank-drawing path.
            string defaultTemplatePath = CoreAPI.SystemVariables.DefaultTemplate;

            if (defaultTemplatePath != String.Empty)
            {
                if (!System.IO.File.Exists(defaultTemplatePath))
                {
                    System.Windows.Forms.MessageBox.Show("WARNING: Default template " + defaultTemplatePath + " does not exist. Using hard coded defaults instead.");
                    // The blank drawing becomes CoreAPI.CurrentDrawing, which the next lines
                    // configure.
                    Program.MainForm.CreateNewDrawing(true);
                    DALVEREX.DORROTRA.CAD.DimensionSettings settings = new DALVEREX.DORROTRA.CAD.DimensionSettings();
                    settings.LoadFromCFG(Bev5xV2.SystemDirectory.CFGDirectory);
                    CoreAPI.CurrentDrawing.SetDimensionSettings(settings);
                    CoreAPI.CurrentDrawing.FileName = GenerateDefaultDrawingName();
                    CoreAPI.UpdateDisplayName();
                }
                else
                {
                    try
                    {
                        // CommandOpen.Apply reports a locked or missing file with a message box
                        // and returns without throwing. Comparing the current drawing before and
                        // after the call is how such a silent failure is detected and turned into
                        // an exception.
                        object previousDrawing = CoreAPI.CurrentDrawing;
                        CommandOpen.Apply(defaultTemplatePath, false, false, false);
                        if (object.ReferenceEquals(CoreAPI.CurrentDrawing, previousDrawing))
                            throw new System.Exception("Default template " + defaultTemplatePath + " could not be opened.");
                        // When locking is on, the template file is unlocked, because the opened
                        // drawing is renamed below and no longer refers to the template's path.
                        if (CoreAPI.SystemVariables.UseFileLocking)
                        {
                            FileLocker.UnlockFile(defaultTemplatePath);
                        }
                        // Replaces the template path that CommandOpen.Apply stored in FileName, so
                        // the new drawing does not point at the template file.
                        CoreAPI.CurrentDrawing.FileName = GenerateDefaultDrawingName();
                        CoreAPI.UpdateDisplayName();
                    }
                    catch (System.Exception ex)
                    {
                        // Catches the exception thrown above as well as any failure inside the
                        // open, then falls back to the same blank-drawing setup.
                        System.Windows.Forms.MessageBox.Show("WARNING: Error loading default template file: " + ex.Message +
                            "\n\tStack Trace: " + ex.StackTrace);
                        Program.MainForm.CreateNewDrawing(true);
                        DALVEREX.DORROTRA.CAD.DimensionSettings settings = new DALVEREX.DORROTRA.CAD.DimensionSettings();
                        settings.LoadFromCFG(Bev5xV2.SystemDirectory.CFGDirectory);
                        CoreAPI.CurrentDrawing.SetDimensionSettings(settings);
                        CoreAPI.CurrentDrawing.FileName = GenerateDefaultDrawingName();
                        CoreAPI.UpdateDisplayName();
                    }
                }
            }
            else
            {
                Program.MainForm.CreateNewDrawing(true);

                DALVEREX.DORROTRA.CAD.DimensionSettings settings = new DALVEREX.DORROTRA.CAD.DimensionSettings();
                settings.LoadFromCFG(Bev5xV2.SystemDirectory.CFGDirectory);
                CoreAPI.CurrentDrawing.SetDimensionSettings(settings);

                CoreAPI.CurrentDrawing.FileName = GenerateDefaultDrawingName();

                CoreAPI.UpdateDisplayName();
            }
        }
    }
}
