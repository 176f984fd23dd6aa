/*
 * Combinable option flags, with None as zero, and a parameterless hook for running a command
 * option.
 */
using System;

namespace DALVEREX.DORROTRA
{
    [Flags]
    public enum CommandOptionFlag {None=0, RightMenu=1, Console=2 }    
    public interface IUserCommandOption    
    {
        void CommandOption();
    }
}
