using System;
using System.IO;
using System.Runtime.InteropServices;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Sends data straight to a printer queue through the Win32 spooler API, bypassing GDI
    /// rendering, so the bytes must already be in the printer's own language.
    /// </summary>
    public class RawPrinterHelper
    {
        // Structure and API declarions:
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public class DOCINFOA
        {
            /// <summary>
            /// Each field is marshalled as an ANSI string pointer to match the "A" entry points
            /// declared below.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string pDocName;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pOutputFile;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pDataType;
        }
        #region Wrapper functions

        /// <summary>
        /// @nonlocalizable
        /// </summary>
        [DllImport("winspool.Drv", EntryPoint = "OpenPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool OpenPrinter([MarshalAs(UnmanagedType.LPStr)] string szPrinter, out IntPtr hPrinter, IntPtr pd);

        /// <summary>
        /// @nonlocalizable
        /// </summary>
        [DllImport("winspool.Drv", EntryPoint = "ClosePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool ClosePrinter(IntPtr hPrinter);

        /// <summary>
        /// @nonlocalizable
        /// </summary>
        [DllImport("winspool.Drv", EntryPoint = "StartDocPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool StartDocPrinter(IntPtr hPrinter, Int32 level, [In, MarshalAs(UnmanagedType.LPStruct)] DOCINFOA di);

        /// <summary>
        /// @nonlocalizable
        /// </summary>
        [DllImport("winspool.Drv", EntryPoint = "EndDocPrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool EndDocPrinter(IntPtr hPrinter);

        /// <summary>
        /// @nonlocalizable
        /// </summary>
        [DllImport("winspool.Drv", EntryPoint = "StartPagePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool StartPagePrinter(IntPtr hPrinter);

        /// <summary>
        /// @nonlocalizable
        /// </summary>
        [DllImport("winspool.Drv", EntryPoint = "EndPagePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool EndPagePrinter(IntPtr hPrinter);

        /// <summary>
        /// @nonlocalizable
        /// </summary>
        [DllImport("winspool.Drv", EntryPoint = "WritePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool WritePrinter(IntPtr hPrinter, IntPtr pBytes, Int32 dwCount, out Int32 dwWritten);

        #endregion

        /////////////////////////////////////////////////////////////////
        // SendBytesToPrinter()
        // When the function is given a printer name and an unmanaged array
        // of bytes, the function sends those bytes to the print queue.
        // Returns true on success, false on failure.

        public static bool SendBytesToPrinter(string szPrinterName, IntPtr pBytes, Int32 dwCount)
        {
            // dwError is captured but never returned, so callers only ever see true or false.
            Int32 dwError = 0, dwWritten = 0;
            IntPtr hPrinter = new System.IntPtr(0);
            DOCINFOA di = new DOCINFOA();
            bool bSuccess = false; // Assume failure unless you specifically succeed.

            // The document name and data type come from ad.ajm; the data type decides how the
            // spooler treats the bytes.
            di.pDocName = ad.ajm.ivk();
            di.pDataType = ad.ajm.ivl();

            // Open the printer.
            if (OpenPrinter(szPrinterName.Normalize(), out hPrinter, System.IntPtr.Zero))
            {
                // Start a document.
                if (StartDocPrinter(hPrinter, 1, di))
                {
                    // Start a page.
                    if (StartPagePrinter(hPrinter))
                    {
                        // Write your bytes.
                        bSuccess = WritePrinter(hPrinter, pBytes, dwCount, out dwWritten);
                        // EndPagePrinter and EndDocPrinter run even when the write fails, so the
                        // job is closed out instead of left open in the queue.
                        EndPagePrinter(hPrinter);
                    }
                    EndDocPrinter(hPrinter);
                }
                // The handle is closed whenever OpenPrinter succeeded, whatever happened after it.
                ClosePrinter(hPrinter);
            }
            // If you did not succeed, GetLastError may give more information
            // about why not.
            if (bSuccess == false)
            {
                // Read straight after the failing call, because any later Win32 call may overwrite
                // the last error.
                dwError = Marshal.GetLastWin32Error();
            }
            return bSuccess;
        }

       

        /// <summary>
        /// The whole file is read into memory, so its length must fit in Int32; Convert.ToInt32
        /// throws above 2 GB. A missing file throws from the FileStream constructor instead of
        /// returning false.
        /// </summary>
        public static bool SendFileToPrinter(string szPrinterName, string szFileName)
        {
            // Open the file.
            FileStream fs = new FileStream(szFileName, FileMode.Open, FileAccess.Read);
            // Create a BinaryReader on the file.
            BinaryReader br = new BinaryReader(fs);
            Byte[] bytes = new Byte[fs.Length];
            bool success = false;           
            IntPtr ptrUnmanagedBytes = new System.IntPtr(0);
            int nLength = Convert.ToInt32(fs.Length);
            // Read the contents of the file into the array.
            bytes = br.ReadBytes(nLength);
            // The stream is closed before printing so the file is not held open for the spool
            // call.
            fs.Close();
            // Allocate some unmanaged memory for those bytes.
            ptrUnmanagedBytes = Marshal.AllocCoTaskMem(nLength);
            // Copy the managed byte array into the unmanaged array.
            Marshal.Copy(bytes, 0, ptrUnmanagedBytes, nLength);
            // Send the unmanaged bytes to the printer.
            success = SendBytesToPrinter(szPrinterName, ptrUnmanagedBytes, nLength);
            // Free the unmanaged memory that you allocated earlier.
            Marshal.FreeCoTaskMem(ptrUnmanagedBytes);
            // The unmanaged buffer has been freed by this point; if an earlier step throws it is
            // not freed and the stream is not closed.
            return success;
        }
        /// <summary>
        /// Returns the result of SendBytesToPrinter.
        /// </summary>
        public static bool SendStringToPrinter(string szPrinterName, string szString)
        {
            IntPtr pBytes;
            // The count is the number of bytes the string takes in the ANSI code page.
            Int32 dwCount;
            // How many ANSI bytes does the string take?
            dwCount = System.Text.Encoding.Default.GetByteCount(szString);
            // Assume that the printer is expecting ANSI text, and then convert
            // the string to ANSI text.
            pBytes = Marshal.StringToCoTaskMemAnsi(szString);
            // Send the converted ANSI string to the printer.
            bool bSuccess = SendBytesToPrinter(szPrinterName, pBytes, dwCount);
            // StringToCoTaskMemAnsi allocates with the COM allocator, so it has to be released
            // with FreeCoTaskMem.
            Marshal.FreeCoTaskMem(pBytes);
            return bSuccess;
        }
    }
}
