/*
 * Marks a static method that LoadLibrary registers as a builtin under Name.
 */
using System;

namespace DORROTRA.ILISP
{
    public class LispSharpAttribute: Attribute
    {
        public readonly string Name;
        public LispSharpAttribute(string funcname)
        {
            Name = funcname;
        }
    }
}
