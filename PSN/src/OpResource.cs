/*
 * Registers the resource operators, which read their operands from the top of the stack, pop them,
 * and delegate to the execution context.
 */
namespace PSN;

public static class OpResource
{
  public static void Register(Interpreter i)
    {
       i.RegisterSystemOp("findresource", findresource);
       i.RegisterSystemOp("defineresource", defineresource);
       i.RegisterSystemOp("undefineresource", undefineresource);
    }

  public static void findresource(ExecutionContext ps)
  {
    // The key is on top of the stack and the category just below it.
    TName name         = TName.Cast(ps.PeekOp(-1));
    TName categoryname = TName.Cast(ps.PeekOp(-2));
    ps.PopOp(2);
    ps.PushOp(ps.FindResource(name, categoryname));
  }
  public static void defineresource(ExecutionContext ps)
  {
    // Operands from the top are key, instance and category; the instance is pushed back after it
    // is defined.
    TName key          = TName.Cast(ps.PeekOp(-1));
    TAny  instance     = ps.PeekOp(-2);
    TName categoryname = TName.Cast(ps.PeekOp(-3));
    ps.PopOp(3);
    ps.DefineResource(key, instance, categoryname);
    ps.PushOp(instance);
  }
  public static void undefineresource(ExecutionContext ps)
  {
    // Reads the key and category, then pops both operands.
    TName key          = TName.Cast(ps.PeekOp(-1));
    TName categoryname = TName.Cast(ps.PeekOp(-2));
    ps.PopOp(2);
  }
}
