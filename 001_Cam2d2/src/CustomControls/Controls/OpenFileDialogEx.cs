using System.Windows.Forms;

namespace CustomControls.Controls
{
    /// <summary>
    /// A panel that goes with the open-file dialog: the dialog tells it when the selected file or
    /// folder changes. (The native dialog hook that placed it inside the Windows dialog is not in
    /// the sources; nothing opens the preview dialog.)
    /// </summary>
    public class OpenFileDialogEx : UserControl
    {
        public virtual void OnFileNameChanged(string fileName)
        {
        }

        public virtual void OnFolderNameChanged(string folderName)
        {
        }
    }
}
