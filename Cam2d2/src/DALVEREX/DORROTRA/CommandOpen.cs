/*
 * Opens drawing files into the editor. Execute and Recover let the user pick one or more files,
 * from the normal location or from the auto-save folder. Each chosen file is passed to Apply.
 * Apply checks, in order, that the file is not locked, optionally switches to an already-open
 * copy, and checks that the file exists. It then closes the untouched starting drawing, loads the
 * file and resets its undo history and modified flag. Finally it hands the drawing to the main
 * form, zooms to it and records it in the recent-files list. A finally block always closes the
 * progress window and may show the drawing's note.
 */
using System;

namespace DALVEREX.DORROTRA
{
    public class CommandOpen : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortcut)
        {
            name = LTF.Open;
            unique_id = "989d3e52-16fb-42ae-a987-28d18c4ee149";
        }

        public void Execute()
        {
            string filenames;
            // The dialog returns several names joined by '|', and each one is opened in turn. This
            // path also adds each file to the recent list and passes true for usemastermachine.
            if (CoreAPI.SelectOpenFileName(out filenames, false, true))
            {
                foreach (string filename in filenames.Split('|'))
                {
                    Apply(filename, true, false, true, true);
                }
            }
        }

        public static void Recover()
        {
            string filenames;
            // Same as Execute, but the dialog starts in the auto-save folder and the other Apply
            // options keep their defaults.
            if (CoreAPI.SelectOpenFileName(out filenames, false, true, Program.MainForm.AutoSavePath))
            {
                foreach (string filename in filenames.Split('|'))
                {
                    Apply(filename, true, false);
                }
            }
        }

        /// <summary>
        /// switchIfAlreadyOpen activates a drawing whose FileName matches instead of loading the
        /// file again. showprogress controls the "working" window. usemastermachine is passed
        /// through to CreateNewDrawing.
        /// </summary>
        public static void Apply(string filename, bool addtomru,
            bool switchIfAlreadyOpen = false,
            bool showprogress = true,
            bool usemastermachine = false)
        {

            // check if lock file exists. If so, abort.
            if ( FileLocker.IsFileLocked(filename) )
            {
                System.Windows.Forms.MessageBox.Show("The file is already in use by other user. Please create a copy of this file or join this drawing from the History Browser panel.");
                return;
            }

            if (switchIfAlreadyOpen)
            {
                // check if already open

                if (TryFindDrawingAndSwitch(filename))
                {
                    return;
                }
            }

            // The existence check comes after the switch attempt, so a drawing that is already
            // open can be activated even if its file has since been removed.
            if (!System.IO.File.Exists(filename))
            {
                System.Windows.Forms.MessageBox.Show("File: " + filename + " " + LTF.doesNotExist);
                return;
            }

            // Runs before loading, so the lone untouched start drawing is replaced by the opened
            // file rather than left beside it.
            TryCloseNoname1();

            // Passed by reference to the loader. If it is still invalid afterwards,
            // zoom-to-extents is used instead of the stored view.
            DALVEREX.Genamo.Extents2d extents = new DALVEREX.Genamo.Extents2d();
            GuppyGUI.Window infowindow = null;
            if (showprogress)
            {
                infowindow = Cam2d2.Bev5xV2.BevAPI.ShowNonModalInfo(LTF.Working, "");
            }
            Drawing newdrawing = null;
            try
            {
                newdrawing = CoreAPI.LoadDrawingFile(filename, ref extents);

                // The comparison is case-insensitive: "part.igst" becomes "PART.IGST" and is
                // skipped, while any other extension gets the main form's default units.
                if (!filename.ToUpperInvariant().EndsWith(".IGST"))
                {
                    Program.MainForm.SetDefaultUnits(newdrawing);
                }

                // Building the drawing records undo operations and sets Modified (for example in
                // AddLayer and AddDrawingObject), so both are reset. This leaves a freshly loaded
                // file with nothing to undo and no unsaved changes.
                newdrawing.ClearUndo();
                newdrawing.Modified = false;
                newdrawing.FileName = filename;
                Program.MainForm.CreateNewDrawing(true, newdrawing, usemastermachine);
                CoreAPI.UpdateDisplayName();
                if (extents.Valid)
                {
                    // The zoom acts on CoreAPI.CurrentDrawing, which relies on CreateNewDrawing
                    // having made the loaded drawing current.
                    DirectDrawUtil.ZoomWindow(CoreAPI.CurrentDrawing, extents);
                    CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
                }
                else
                {
                    CommandZoomExtents.Apply();
                }
                if (addtomru)
                {
                    Program.MainForm.AddToMRU(filename);
                }
            }
            finally
            {
                // Runs after success and after an exception alike. The window is disposed only
                // when it was created. The note is shown whenever a drawing object was loaded,
                // even if a later step threw.
                if (showprogress)
                {
                    infowindow.Dispose();
                }

                if ((newdrawing != null) && (newdrawing.Variables.ShowNoteOnOpen)
                    && (newdrawing.Variables.Note != String.Empty))
                {
                    newdrawing.ShowDrawingNote();
                }
            }
        }

        /// <summary>
        /// Only acts when exactly one drawing is open, it was never modified, and its FileName is
        /// exactly "Noname1" (a case-sensitive match).
        /// </summary>
        static void TryCloseNoname1()
        {
            // try to close noname 1

            if (CoreAPI.Drawings.Count == 1)
            {
                Drawing d = CoreAPI.Drawings[0];
                if ((!d.EverModified) && (d.FileName == "Noname1"))
                {
                    CoreAPI.CloseDrawing(d);
                }
            }
        }

        /// <summary>
        /// Both paths are upper-cased and have backslashes turned into slashes, so "C:\a\B.dwg"
        /// matches "c:/A/b.dwg". Relative and absolute forms of the same file do not match. The
        /// first match decides the result, which is whatever ActivateDrawing returns. Drawings
        /// without a file name are skipped.
        /// </summary>
        static bool TryFindDrawingAndSwitch(string filename)
        {
            string par_upcase = filename.ToUpperInvariant().Replace('\\', '/');
            foreach (Drawing d in CoreAPI.Drawings)
            {
                if (d.FileName != null)
                {
                    if (d.FileName.Replace('\\', '/').ToUpperInvariant() == par_upcase)
                    {
                        return CoreAPI.ActivateDrawing(d);
                    }
                }
            }
            return false;
        }
    }
}
