
/*
 * Carries out save, restore, vmstatus, currentglobal and setglobal. save snapshots local memory,
 * tags the newest saved graphic state with the save level, and then raises that level. restore
 * checks all three stacks, puts memory back, and pops graphic states down to the tagged one.
 */
namespace PSN
{
  public static class OpVM
  {
    public static void save( ExecutionContext ps )
    {
      // The snapshot is always of local memory, even when GlobalMode is set.
      var datacopy = ps.LocalMemory.DataCopy();

      TSave save = new TSave( ps.CurrentMemory, datacopy, ps.GlobalMode, ps.ArrayPackingMode );

      // from the book's errata :     
      OpGraphicState.gsave(ps);
      // Tags the newest graphic-state entry with the level before the increment, so restore can
      // find where this save began.
      ps.GraphicStateStack[ ps.GraphicStateStack.Count - 1 ].SaveLevel = ps.LocalMemory.SaveLevel;

      ps.LocalMemory.SaveLevel++;

      ps.PushOp( save );

    }

    public static void restore( ExecutionContext ps )
    {
      TSave save = TSave.Cast( ps.PeekOp( -1 ) );

      // Step 1: verify stacks

      foreach ( TAny t in ps.OpStack )
      {
        TComposite tc = t as TComposite;
        // Any local composite made at a deeper save level than this save makes restore fail, and
        // the check runs before anything is changed.
        if ( tc != null && tc.Memory.Global == false && tc.SaveLevel > save.SaveLevel )
          throw new System.Exception( "invalidrestore" );
      }

      foreach ( TDict t in ps.DictStack )
      {
        TComposite tc = t as TComposite;
        if ( tc != null && tc.Memory.Global == false && tc.SaveLevel > save.SaveLevel )
          throw new System.Exception( "invalidrestore" );
      }

      foreach ( TAny t in ps.ExecStack )
      {
        TComposite tc = t as TComposite;
        if ( tc != null && tc.Memory.Global == false && tc.SaveLevel > save.SaveLevel )
          throw new System.Exception( "invalidrestore" );
      }

      // Step 2: Remove TSave object and restore memory content, dictionaries, etc
      ps.PopOp( 1 );  // remove  <save> op
      // Memory is put back only after all three stacks have passed the check.
      ps.LocalMemory.DataRestore( save.VMData );
      ps.LocalMemory.SaveLevel = save.SaveLevel;

      // from the book's errata :            
      while ( ps.GraphicStateStack.Count > 0 &&
              ps.GraphicStateStack[ ps.GraphicStateStack.Count - 1 ].SaveLevel
                != save.SaveLevel )
        ps.GraphicStateStack.RemoveAt( ps.GraphicStateStack.Count - 1 );

      // from pp. 118
      if ( ps.GraphicStateStack.Count == 0 )
        throw new System.Exception( "nuked graphic state stack" );

      // parts of this were revealed in the book's errata         
      ps.GraphicStateStack[ ps.GraphicStateStack.Count - 1 ].CopyTo( ps.GraphicState );
      // The matching saved graphic state is copied into the current one and then removed.
      ps.GraphicStateStack.RemoveAt( ps.GraphicStateStack.Count - 1 );


      // from pp. 118   
      ps.ArrayPackingMode = save.ArrayPackingMode;

      // from pp. 118 & on    
      ps.GlobalMode = save.GlobalMode;
    }

    internal static void vmstatus( ExecutionContext ps )
    {
      VirtualMemory m = ps.CurrentMemory;

      ps.PushOp( new TInt( m.SaveLevel ) );
      ps.PushOp( new TInt( m.Size ) );
      // Pushed in this order, so capacity ends up on top of the stack.
      ps.PushOp( new TInt( m.Capacity ) );
    }

    internal static void currentglobal( ExecutionContext ps )
    {
      ps.PushOp( new TBool( ps.GlobalMode ) );
    }

    internal static void setglobal( ExecutionContext ps )
    {
      // The value is read before the operand is popped.
      TBool b = TBool.Cast( ps.PeekOp( -1 ) );

      ps.PopOp( 1 );
      ps.GlobalMode = b.Value;
    }

    public static void Register( Interpreter i )
    {
      i.RegisterSystemOp( "save", save );
      i.RegisterSystemOp( "restore", restore );
      i.RegisterSystemOp( "vmstatus", vmstatus );
      i.RegisterSystemOp( "currentglobal", currentglobal );
      i.RegisterSystemOp( "setglobal", setglobal );
    }
  }
}
