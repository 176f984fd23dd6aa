/*
 * Saves the current drawing back to its own file. If there is no usable existing file of the
 * expected type, it hands over to CommandSaveAs. Any lock on the file is released while it is
 * rewritten. The lock is restored only if it was held before.
 */
using System;
using System.IO;

namespace DALVEREX.DORROTRA
{
    class CommandSave : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Save;
            unique_id = ad.ajm.xhg();
        }
        public void Execute()
        {
            if (!CoreAPI.WarnMissingLicenseFeature(ad.ajm.krz())) return;
            Apply();
        }
        public static void Apply()
        {
            Drawing drw = CoreAPI.GetDrawingOrExcept();
            string filename = drw.FileName;
            // Falls back to Save As when the drawing has no name, when FileExists (called with
            // 3000) reports the file missing, or when the upper-cased extension differs from the
            // expected one.
            if (filename == null || !CoreAPI.FileExists(filename, 3000) || Path.GetExtension(filename).ToUpperInvariant() != ad.ajm.gvi())
            {
                CommandSaveAs.Apply();
                return;
            }

            // Records whether the file was locked before unlocking it, so the lock is taken again
            // only when it was present.
            bool locked = FileLocker.IsFileLocked(filename);
            FileLocker.UnlockFile(filename);

            CoreAPI.EchoLine(LTF.Saving + ad.ajm.kvi() + filename + ad.ajm.ekc());
            CoreAPI.TemporaryInfoText = ad.ajm.ekc() + filename + ad.ajm.kwb() + LTF.Saved;
            IFileWriter fw = CoreAPI.FindFileWriterForFile(filename);
            // Only the FileWriterDIG writer is used here; with any other writer the method returns
            // before writing and without relocking or clearing Modified.
            if (!(fw is FileWriterDIG dig))
            {
                return;
            }

            // FileMode.Create truncates the existing file before the drawing is streamed into it.
            FileStream stream = new FileStream(filename, FileMode.Create);
            dig.WriteStream(stream, drw, drw.ModelSpace.Data);
            stream.Close();

            if (locked)
            {
                FileLocker.LockFile(filename);
            }

            drw.Modified = false;
        }
    } 
}
