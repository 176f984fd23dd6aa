/*
 * Declares shared callback, enum and interface types: the operator signature taking an
 * ExecutionContext, tokenizer outcomes, and the byte codes of Type 1 charstring commands the Type
 * 1 decoder switches on.
 */
using DALVEREX.Genamo;

namespace PSN
{
    public delegate void OperandDelegate(ExecutionContext ps);

    internal delegate int EExecReadChar(bool advance);

    internal enum TokenizerResult
    {
        EOF,
        NUMBER,
        NAME,
        IMMEDIATE,
        STRING,
        PROCEDURE,
        PROCEDURE_END
    }
    
    /// <summary>
    /// Values are decrypted charstring bytes; DoCommand casts each byte to this type and hands
    /// codes not named here to number decoding, where byte 139 pushes 0.
    /// </summary>
    internal enum Type1Command
    {
        HSTEM = 1,
        VSTEM = 3,
        VMOVETO = 4,
        RLINETO = 5,
        HLINETO = 6,
        VLINETO = 7,
        RCURVETO = 8,
        CLOSEPATH = 9,
        CALLSUBR = 10,
        RETURN = 11,
        ESCAPE = 12,
        HSBW = 13,
        ENDCHAR = 14,
        RMOVETO = 21,
        HMOVETO = 22,
        VHCURVETO = 30,
        HVCURVETO = 31
    };
    
    /// <summary>
    /// Read from the byte that follows ESCAPE (12).
    /// </summary>
    internal enum Type1ExCommand
    {
        DOTSECTION = 0,
        VSTEM3 = 1,
        HSTEM3 = 2,
        SEAC = 6,
        SBW = 7,
        DIV = 12,
        CALLOTHERSUBR = 16,
        POP = 17,
        SETCURRENTPOINT = 33
    }

    public interface ITokenizable
    {
        int PeekChar();
        int ReadChar();
    }
}
