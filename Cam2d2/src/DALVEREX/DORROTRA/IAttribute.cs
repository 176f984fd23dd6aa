/*
 * A named attribute made of a key, a value and a prompt string, all readable and writable.
 */
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
    public interface IAttribute
    {
        string Key { get; set; }
        string Value { get; set; }
        string Prompt { get; set; }
    }
   
}
