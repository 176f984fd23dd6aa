/*
 * Attribute that carries a name and optional help text in read-only fields; the one-argument
 * constructor leaves Help null.
 */
using System;

namespace Cam2d2
{
    internal class LISPNameAttribute : Attribute
    {
        public readonly string Name;
        public readonly string Help;

        public LISPNameAttribute(string name)
        {
            Name = name;
            Help = null;
        }

        public LISPNameAttribute(string name, string help)
        {
            Name = name;
            Help = help;
        }
    }
}
