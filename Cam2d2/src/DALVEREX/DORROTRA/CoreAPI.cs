namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Text to the user: the command line, the info label and the progress bar of the main window.
    /// Before the main window exists, output is dropped.
    /// </summary>
    public static partial class CoreAPI
    {
        public static void Write(string txt)
        {
            if (Program.MainForm != null)
                Program.MainForm.Write(txt);
        }

        public static void WriteLine(string txt)
        {
            if (Program.MainForm != null)
                Program.MainForm.WriteLine(txt);
        }

        /// <summary>
        /// A prompt on the command line; the user's input follows on the same line.
        /// </summary>
        public static void Echo(string txt)
        {
            Write(txt);
        }

        public static void EchoLine(string txt)
        {
            WriteLine(txt);
        }

        /// <summary>
        /// A line of information, as in the listing of an entity.
        /// </summary>
        public static void WriteInfoLine(string txt)
        {
            WriteLine(txt);
        }

        /// <summary>
        /// A notice inside a prompt, set apart from the prompt text.
        /// </summary>
        public static string NotifyString(string txt)
        {
            return "<" + txt + ">";
        }

        /// <summary>
        /// The name of a command or option inside a prompt.
        /// </summary>
        public static string CommandString(string txt)
        {
            return "[" + txt + "]";
        }

        /// <summary>
        /// The info text shown above the command line until it is replaced.
        /// </summary>
        public static string TemporaryInfoText
        {
            get { return Program.MainForm == null ? "" : Program.MainForm.GetTemporaryInfo(); }
            set { if (Program.MainForm != null) Program.MainForm.SetTemporaryInfo(value); }
        }

        /// <summary>Shows the info text for the given seconds.</summary>
        public static void ShowInfoMessage(string txt, int seconds)
        {
            ShowInfoMessageMS(txt, seconds * 1000);
        }

        /// <summary>
        /// Shows the info text for the given milliseconds, then clears it unless it was replaced.
        /// </summary>
        public static void ShowInfoMessageMS(string txt, int milliseconds)
        {
            TemporaryInfoText = txt;
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
            t.Interval = System.Math.Max(1, milliseconds);
            t.Tick += delegate
            {
                t.Stop();
                t.Dispose();
                if (TemporaryInfoText == txt)
                    TemporaryInfoText = "";
            };
            t.Start();
        }

        /// <summary>
        /// The text that follows the cursor: coordinates or what the active input shows.
        /// </summary>
        public static string RunningInfoText
        {
            get { return Program.MainForm == null ? "" : Program.MainForm.RunningText.Text; }
            set { if (Program.MainForm != null) Program.MainForm.RunningText.Text = value; }
        }

        /// <summary>
        /// Progress of a long operation, 0 to 1; a negative value hides the bar.
        /// </summary>
        public static void SetProgress(double factor)
        {
            if (Program.MainForm != null)
                Program.MainForm.SetProgress(factor);
        }

        public static void SetProgress(double factor, string txt)
        {
            if (Program.MainForm != null)
                Program.MainForm.SetProgress(factor, txt);
        }
    }
}
