using System.Drawing;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// An option of the active input: shown in the right-click menu and/or the command-line prompt
    /// (by its flags), chosen by menu or by its shortcut key, and told apart by its ID.
    /// </summary>
    public class CmdOption
    {
        public CmdOption(string id, string menutext, Image glyph, CommandOptionFlag flags, ShortCutEx shortcut)
        {
            this.ID = id;
            this.MenuText = menutext;
            this.Glyph = glyph;
            this.Flags = flags;
            this.Shortcut = shortcut;
        }

        public string ID;
        public string MenuText;
        public Image Glyph;
        public CommandOptionFlag Flags;
        public ShortCutEx Shortcut;
        /// <summary>The option's tooltip on the command bar (empty unless a command sets it).</summary>
        public string Description;

        public bool ShowInRightMenu
        {
            get { return (Flags & CommandOptionFlag.RightMenu) != 0; }
        }

        public bool ShowInConsole
        {
            get { return (Flags & CommandOptionFlag.Console) != 0; }
        }
    }
}
