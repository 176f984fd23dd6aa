/*
 * A read-only hash tag, hidden from property browsers by Browsable(false).
 */
using System.ComponentModel;

namespace DALVEREX.DORROTRA
{
    public interface IHelpHashTag
    {
        [Browsable(false)]
        string HashTag { get; }
    }
}
