using System;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// A file format offered by a file reader or writer: its name, its extension or file filter
    /// text (like ".acd", "*.skm" or "Name (*.isf)|*.isf|"), and the reader or writer class.
    /// </summary>
    public class DrawingFormat
    {
        public DrawingFormat(string name, string extension, Type type)
        {
            Name = name;
            Extension = extension;
            Type = type;
        }

        public string Name { get; private set; }

        public string Extension { get; private set; }

        public Type Type { get; private set; }
    }
}
