using System;
using System.IO;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using TXTextControl;

namespace DORROTRA.Report2
{
    /// <summary>
    /// The help viewer: shows a help document (.docx) and jumps to the topic of a help id.
    /// </summary>
    public class ViewDocx : Form
    {
        private TextControl text;

        public ViewDocx(string file)
        {
            Width = 900;
            Height = 700;
            Text = Path.GetFileNameWithoutExtension(file);
            text = new TextControl();
            text.Dock = DockStyle.Fill;
            Controls.Add(text);
            text.Load(file, StreamType.WordprocessingML);
        }

        /// <summary>
        /// The help document of the mode: the LISP and machine handbooks, or (Normal) the file the
        /// help id names, all in the Help folder beside the program's resources.
        /// </summary>
        public static string HelpFilePath(HelpMode mode, DALVEREX.Genamo.Pair<string, string> helpIdAndFile = null)
        {
            string name = mode == HelpMode.Normal && helpIdAndFile != null && !string.IsNullOrEmpty(helpIdAndFile.Second)
                ? helpIdAndFile.Second : mode.ToString();
            if (!Path.HasExtension(name)) name += ".docx";
            return Path.Combine(Path.Combine(CoreAPI.PathRes, "Help"), name);
        }

        /// <summary>Selects the first place the topic is named; nothing happens when it is not found.</summary>
        public void TryJumpTo(string topic)
        {
            if (string.IsNullOrEmpty(topic)) return;
            int i = text.Text.IndexOf(topic, StringComparison.OrdinalIgnoreCase);
            if (i < 0) return;
            text.Selection.Start = i;
            text.Selection.Length = topic.Length;
        }
    }
}
