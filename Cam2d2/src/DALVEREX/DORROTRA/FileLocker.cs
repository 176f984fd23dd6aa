/*
 * Holds read streams opened with no sharing, so other processes cannot open those files until the
 * streams are released. LockFile opens a file and stores its stream in a static list. UnlockFile
 * finds the stream by name ignoring case, closes it and then re-probes the file. IsFileLocked
 * probes by attempting the same exclusive open.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DALVEREX.DORROTRA
{
    public static class FileLocker
    {
        private static List<FileStream> lockedfiles = new List<FileStream>();

        /// <summary>
        /// Locks the specified file.
        /// </summary>
        public static bool LockFile(string path)
        {
            // Returns false without locking when locking is switched off, the path is null or the
            // file is absent. After that, only paths with one particular uppercase ending qualify.
            if (!CoreAPI.SystemVariables.UseFileLocking || path == null || !File.Exists(path))
                return false;

            if (!path.ToUpperInvariant().EndsWith(ad.ajm.gvi()))
                return false;

            try
            {
                FileStream lockfile = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None);
                lockedfiles.Add(lockfile); // add to queue so we can access later
            }
            catch (IOException)
            {
                // A failed open, such as a file already held elsewhere, surfaces as an exception
                // rather than as false.
                throw new Exception(ad.ajm.ktf());
            }
            return true;
        }

        /// <summary>
        /// Unlocks a previously-locked file.
        /// </summary>
        public static bool UnlockFile(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return false;

            path = path.ToUpper();

            foreach (FileStream fs in lockedfiles)
            {
                // A match needs the same path text as the stream's Name, ignoring case.
                if (fs.Name.ToUpper() == path)
                {
                    // Breaking straight after Remove keeps the foreach from continuing over the
                    // changed list.
                    lockedfiles.Remove(fs);
                    fs.Close();
                    break;
                }
            }

            // The result is true while the file still refuses an exclusive open, and false once it
            // is free or missing.
            return IsFileLocked(path);
        }

        /// <summary>
        /// Returns whether the specified file is locked.
        /// </summary>
        public static bool IsFileLocked(string path)
        {
            FileStream stream = null;

            if (!File.Exists(path)) return false;

            try
            {
                // Any IOException from this exclusive open counts as locked, and the finally block
                // closes a successful probe.
                stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None);
            }
            catch (IOException)
            {
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            //file is not locked
            return false;
        }
    }
}
