/*
 * Writes the current drawing to a new file and makes that file the drawing's name. A caller can
 * pass a file name, which skips the save dialog but needs a matching file writer. Otherwise the
 * user picks a name and writer in the save dialog. File locks move from the old name to the new
 * one only when the drawing is among the open drawings.
 */
using System.IO;

namespace DALVEREX.DORROTRA
{
    class CommandSaveAs : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.SaveAs;
            unique_id = ad.ajm.xhh();
        }
        public void Execute()
        {
            if (!CoreAPI.WarnMissingLicenseFeature(ad.ajm.krz())) return;
            Apply();
        }
        public static void Apply(string filename = null)
        {
            Drawing drw = CoreAPI.GetDrawingOrExcept();
            string origfilename = drw.FileName;
            // Holds the name from before the save, because origfilename is passed by ref to the
            // dialog and may be replaced.
            string oldFileName = drw.FileName;
            IFileWriter filewriter = null;

            if (filename != null)
            {
                filewriter = CoreAPI.FindFileWriterForFile(filename);
                if (filewriter == null)
                {
                    // A supplied name with no writer for its type is rejected before anything is
                    // unlocked or written.
                    throw new System.Exception(ad.ajm.xhi() + filename);
                }
            }

            bool drawingIsOpen = CoreAPI.Drawings.Contains(drw);
            // With a supplied name the dialog is short-circuited, and filewriter keeps the writer
            // found above.
            if (filename != null
              || CoreAPI.SelectSaveFileName(ref origfilename, out filewriter, true, true, ad.ajm.xgs()))
            {
                if (drawingIsOpen)
                {
                    FileLocker.UnlockFile(oldFileName);
                }

                if (filename != null)
                {
                    origfilename = filename;
                }

                CoreAPI.EchoLine(LTF.Saving + ad.ajm.kvi() + origfilename + ad.ajm.ekc());
                FileStream stream = new FileStream(origfilename, FileMode.Create);
                filewriter.WriteStream(stream, drw, drw.ModelSpace.Data);
                stream.Close();
                drw.Modified = false;
                // The name is updated only after a successful write, so the display name and MRU
                // entry use the new path.
                drw.FileName = origfilename;
                CoreAPI.UpdateDisplayName();
                Program.MainForm.AddToMRU(origfilename);

                if (drawingIsOpen)
                {
                    FileLocker.LockFile(origfilename);
                }
            }
        }
    }
}
