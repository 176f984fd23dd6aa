/*
 * Commands report their name, id and shortcut, then run through Execute; a separate interface can
 * override the help id.
 */
namespace DALVEREX.DORROTRA
{
    public interface IUserCommand
    {
        void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey);
        void Execute();
    }

    public interface IHelpIDOverride
    {
        string HelpID { get; }
    }
}
