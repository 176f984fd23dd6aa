/*
 * Exceptions for interpreter errors: LispException carries the message with the reported source
 * description and position, and QuitException carries an optional message.
 */
using System;

namespace DORROTRA.ILISP
{
    public class LispException : System.Exception
    {
        public string SourceFile;
        public int SourcePosition;

        public LispException(string msg, string sourcefile, int sourcepos):base(msg)
        {
            SourceFile = sourcefile;
            SourcePosition = sourcepos;
        }
    }
    public class QuitException : System.Exception
    {
        public QuitException(string msg) : base(msg)
        {}
        public QuitException():base()
        {}
    }

}
