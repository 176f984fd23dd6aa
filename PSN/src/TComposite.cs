using System;

namespace PSN
{
	/// <summary>
	/// Base class for objects whose data sits in a VirtualMemory slot; the object itself holds only
	/// the memory, the slot index and the save level at creation.
	/// </summary>
	public abstract class TComposite : TAny
	{
		protected VirtualMemory memory;
		protected int vmindex;
		protected int savelevel;
		
		// Composite objects, are objects whose data consists of multiple values or components. 
		// in practice all objects save than simple are composite
		// they are allocated in virtual memories, and they may save their content before save levels.
		// this is mainly made for dictionaries, arrays and strings therefore they have their implementation
		// here
		protected void RegisterCompositeData( VirtualMemory mem, object data )
		{
			// The save level at creation is what restore compares against to find objects newer
			// than a save.
			savelevel = mem.SaveLevel;
			memory = mem;
			// The index is taken before Add, so it points at the slot Add is about to fill.
			vmindex = mem.Size;  // the object will be added at the end of the memory
			if ( !(data is ICloneable) )
				throw new Exception("Composite data objects must be cloneable");
			
			// Mem.Add involves Cloning and all.
			mem.Add( data as ICloneable );
		}

		protected object CompositeData
		{
			get
			{
				// Reads the slot on every access, so after a memory restore this returns the
				// restored data, not whatever the object held before.
				return memory[vmindex];
			}
		}

		public int SaveLevel
		{
			get
			{
				return savelevel;
			}
		}

		public VirtualMemory Memory
		{
			get
			{
				return memory;
			}
		}

		/// <summary>
		/// Copies only the reference to the slot, so both objects share one piece of data
		/// afterwards; CompositeClone is the one that gets a new slot.
		/// </summary>
		public void CopyTo( TComposite ct )
		{
			base.CopyTo (ct);
			ct.savelevel = savelevel;
			ct.memory = memory;
			ct.vmindex = vmindex;
		}
    /// <summary>
    /// Returns a copy that has its own cloned data in a new slot of the same memory, at the current
    /// save level.
    /// </summary>
    public TComposite CompositeClone()
    {
      TComposite ct = this.Clone() as TComposite;
      
      // TComposite.Clone() wont clone its composite data.
      // This routine will be called anytime a TComposite object is duplicated
      // and it will make sure its contents are dup'ed as well. 
      //
      // This is needed for 'dup' (and the like) to behave correctly when handling
      // composite objects.
      //
      // Sample: 
      // dup, put and get on dictionaries seem to behave this way:
      // /mydic 10 dict def
      // /a mydic def         ..... [1]      
      // 
      // mydic /c 100 put  
      // mydic /c get        ......[2]
      // a /c get            ......[3]
      //
      // The last line ([3]) shouldn't fail, and this means that in [1] 'a' must not reference 'mydic' but 
      // a replica of mydic.
      //

      if ( this.CompositeData is ICloneable )
        ct.RegisterCompositeData( memory, (this.CompositeData as ICloneable).Clone() );
      else
        throw new Exception("Composite data must be cloneable");

      return ct;
    }
	}
}
