/*
 * Registers cache-parameter operators that report fixed values and accept settings without storing
 * them.
 */
namespace PSN;
using DALVEREX.Genamo;

static class OpParameters
{
    /// <summary>
    /// Pushes seven integer zeros onto the operand stack.
    /// </summary>
    internal static void cachestatus(ExecutionContext ps)
    {
        ps.PushOp(new TInt(0));
        ps.PushOp(new TInt(0));
        ps.PushOp(new TInt(0));
        ps.PushOp(new TInt(0));
        ps.PushOp(new TInt(0));
        ps.PushOp(new TInt(0));
        ps.PushOp(new TInt(0));
    }

    internal static void setcachelimit(ExecutionContext ps)
    {
        // The top operand is read as an integer and then popped, with no other effect.
        ps.ReadInt(-1);
        ps.PopOp(1);
    }

    internal static void Register(Interpreter i)
    {
        i.RegisterSystemOp("cachestatus", cachestatus);
        i.RegisterSystemOp("setcachelimit",   setcachelimit);
    }
}
