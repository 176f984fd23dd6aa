// Stand-in for the Windows Media Player interop library (WMPLib): the program only imports the
// namespace (Program.cs, MachineForm2.HeadHandlers.cs, B3D5XV2Form.FileCommands.cs) and calls nothing in it, so the
// player class is declared with no members.
namespace WMPLib
{
    public class WindowsMediaPlayer
    {
    }
}
