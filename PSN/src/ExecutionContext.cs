using System;
using System.Collections;
using System.Collections.Generic;

namespace PSN
{
	/// <summary>
	/// The ExecutionContext represents a single execution context for any PostScript program.
	/// </summary>
	public class ExecutionContext
	{
		Interpreter interpreter;
		VirtualMemory localmemory = new VirtualMemory(false);
		GraphicState graphicstate;
		List<TAny> opstack = new List<TAny>();
		List<TAny> execstack = new List<TAny>();

		List<TDict> dictstack = new List<TDict>();
    List<GraphicState> gstatestack = new List<GraphicState>();
		TDict userdict;
    TDict resources;
    
		bool globalmode;
		bool arraypackingmode;

		// operators
		
		public ExecutionContext(Interpreter i)
		{
			// Each interpreter instance has a globalmemory, as well as a systemdict, 
			// etc. extra config informatio will be included.
			interpreter = i;

			// from "Dictionaries", page 90, and demo42:
			// "there is an initial dictionary stack consisting of systemdict, 
			// then the shareddict (if present), and then globaldict"
			dictstack.Add( i.SystemDict );
			// The stack has no shared dictionary, so userdict goes straight on top of globaldict.
			dictstack.Add( i.GlobalDict );

      // The execution stack is initially empty
      
			// from "Dictionaries", page 90:
			// "Although systemdict is always on the bottom of the dictionary stack, because it cannot be removed, globaldict is not 
			// necessarily on top of it. If the shareddict is present, it is initially on top of globaldict." 
			// "the current dictionary is not predefined; 
			// userdict becomes the current dictionary whenever begin is used (or, for some interpreter’s, when the system 
			// starts). Only the current dictionary is affected; even if begin pushes userdict onto the stack, the top dictionary at that time remains undisturbed." 			
			userdict = new TDict( localmemory, 10 );
			// userdict lives in local memory, so save and restore roll back its contents.
			dictstack.Add( userdict );

			userdict.Put( new TName("userdict", true), userdict );

			// The graphics state starts tagged with the current save level, which is what restore
			// matches against.
			graphicstate = new GraphicState( this, i.Device, localmemory.SaveLevel );

			TName name = new TName( "Category", true );

      // The resource table starts with one category, named by the key Generic and stored under
      // Category.
      resources = new TDict(LocalMemory, 0);
      DefineResource(name, new TDict(LocalMemory, 0), new TName("Generic", true));       
      this.Reset();
		}

    /// <summary>
    /// A category of Category, in any letter case, defines a whole category dictionary under the
    /// key; any other category must already exist, or the lookup returns null and Put fails.
    /// </summary>
    public TAny DefineResource(TName category, TAny instance, TAny key)
    {
      // according to p.379 this might be incorrect, but it should get the job done.
      if (category.NameString.ToUpper() == "CATEGORY")
        resources.Put(key, instance);
      else
        ( resources.Get(category) as TDict ).Put(key, instance);

      return instance;
    }

    /// <summary>
    /// Throws undefinedresource when the category or the key is missing; a category of Category, in
    /// any letter case, looks the key up in the top-level table.
    /// </summary>
    public TAny FindResource(TName category, TAny key)
    {
      TDict resdict;

      // according to p.379 this might be incorrect, but it should get the job done.
      if (category.NameString.ToUpper() == "CATEGORY")
        resdict = resources;
      else 
      {
        if (!resources.Hashtable.ContainsKey(category))
          throw new Stop(PostScriptError.undefinedresource, "Resource category: "+category.NameString+" not found");

        resdict = resources.Get(category) as TDict;
      }

      // resdict now points to either category dict, or either the resource category dict
      if (! resdict.Hashtable.ContainsKey(key))
        throw new Stop(PostScriptError.undefinedresource, "Resource category: "+category.NameString+" does not contain resource key:"+key.ToString());

      return resdict.Get(key);
    }


		public Interpreter Interpreter
		{
			get
			{
				return interpreter;
			}
		}

		public bool GlobalMode
		{
			get
			{
				return globalmode;
			}
			set 
			{
				globalmode = value;
			}
		}
		
		public bool ArrayPackingMode
		{
			get
			{
				return arraypackingmode;
			}
			set
			{
				arraypackingmode = value;
			}
		}

		public List<TAny> OpStack
		{
			get 
			{
				return opstack;
			}
		}

		public List<TDict> DictStack
		{
			get
			{
				return dictstack;
			}
		}

		public List<TAny> ExecStack
		{
			get
			{
				return execstack;
			}
		}

    public List<GraphicState> GraphicStateStack
    {
      get
      {
        return gstatestack;
      }
    }

		public GraphicState GraphicState
		{
			get
			{
				return graphicstate;
			}
			set 
			{
				graphicstate = value;
			}
		}
		
		public VirtualMemory LocalMemory
		{
			get 
			{
				return localmemory;
			}
			set 
			{
				localmemory = value;
			}
		}

    public VirtualMemory GlobalMemory
    {
      get 
      {
        return interpreter.GlobalMemory;
      }
    }
    
		/// <summary>
		/// Memory new composites should be allocated from: the interpreter's global memory in
		/// global mode, else this context's local memory.
		/// </summary>
		public VirtualMemory CurrentMemory
		{
			get
			{
				if(globalmode )
					// even in global mode, there is always the virtual memory
					// where the interpreter was initialized.
					return interpreter.GlobalMemory;
				else
					return localmemory;
			}
		}

		public TDict CurrentDictionary
		{
			get
			{
				return dictstack[dictstack.Count-1];
			}
		}
		
		public void PushOp( TAny op )
		{
			// p.530 defines that all objects that pushed into the opstack will be clone'd
			// upon entering it. We won't implement that.

			opstack.Add( op );
		}

		public void PushOpClone( TAny op )
		{
			// This is called by all op.Execs when they push a value into the stack.
			opstack.Add( op.Clone() as TAny );
		}

		/// <summary>
		/// Asking for more than the stack holds throws before anything is removed; zero or a
		/// negative count does nothing.
		/// </summary>
		public void PopOp( int num )
		{
			if ( num > opstack.Count )
				throw new Exception("stackunderflow");

			if ( num <= 0 )
				return;

			opstack.RemoveRange( opstack.Count - num, num );
		}

		internal void PushExec( TAny t )
		{
			execstack.Add( t );
		}

		internal void PopExec()
		{
			if( execstack.Count > 0 )
				execstack.RemoveAt( execstack.Count - 1 );
		}

		/// <summary>
		/// A negative index counts from the top: -1 is the top item and -2 the one below it. Out of
		/// range throws stackunderflow.
		/// </summary>
		public TAny PeekOp( int idx )
		{
			int tidx = idx;
			if( idx < 0 )
				tidx = opstack.Count + idx;

			if( tidx < 0 || tidx >= opstack.Count )
				throw new Stop(PostScriptError.stackunderflow, "PeekOp => tried to read below stack");

			return opstack[tidx];
		}

		// Tokens can be any object that can be tokenized, by default,
		// only Streams and Strings are.
		public void ExecuteTokens( ITokenizable tokens )
		{
			TAny t;
			Tokenizer ptz = new Tokenizer();
			TFile tz = tokens as TFile;
			
			// A string source stops after one object is read because tz is null and the loop
			// condition becomes false; a file source runs until EOF or until ReadObject returns
			// null.
			do 
			{
				t = ptz.ReadObject( this, tokens );

				if ( t == null )
					return;

				// Literal types must be handled here, since they have a
				// custom implementation of .Exec() -- according to p.53.
				if (t is TArray)
					PushOp( t );
				else
				{
					t.Exec( this );
				}
			} while ( tz == null || !tz.EOF() );
		}

		// NOTE: lookup algorithm has been changed for performance purposes (pp. )
		// since now all TDictionaries can contain all the symbols of the interpreter.
		public TAny SearchDictStack( TAny key, out TDict where )
		{
			// Searched from the top down, so a key in userdict hides the same key in globaldict or
			// systemdict.
			for( int i = dictstack.Count - 1; i >= 0; i-- )  // very inefficient way of doing this, but should work to begin with
			{
				Hashtable hh = dictstack[i].Hashtable;

        if (hh.ContainsKey(key))
				{
					where = dictstack[i];
					return hh[key] as TAny;
				}
			}

			where = null;
			return null;
		}

		public TAny ResolveIdentifier( TAny key )
		{
			TDict d;
			
			// find symbol in virtual memory
			TAny p = SearchDictStack( key, out d );

			if ( p == null )
				throw new Stop(PostScriptError.undefined, "symbol " + key.ToString() + " not found");

			// since all dictionaries share a common virtual memory
			// there is no need to keep track of what dictionary this object belongs to.

			return p;
		}

    int randomstate = 1;
    public int RandomState
    {
      get { return randomstate; }
      set { randomstate = value; }
    }

    public void Reset()
    {
      opstack.Clear();
      execstack.Clear();
      // The dictionary stack is reset before graphics are initialised; the stack clears leave no
      // save marks in the graphics-state stack.
      OpStringDictArray.cleardictstack(this);
      gstatestack.Clear();
      OpGraphicState.initgraphics(this);
    }

		internal void ShrinkExecStack( int newsize )
		{
			while( execstack.Count > newsize )
				execstack.RemoveAt( execstack.Count - 1);
		}

    public void DoString( string str )
    {
      TFile t;

      t = TFile.CreateFromString(str);
      PushOp( t );
      OpAttrib.cvx( this );

      // Quit ends the run quietly; any other exception goes to the caller.
      try
      {
        OpControl.exec(this);
      }
      catch (Exception e)
      {
        if (!(e is Quit))
          throw e;
      }
    }

		public void DoFile( string filename )
    {
      TFile t;

      t = TFile.CreateFromFile( filename );
      this.DoTFile( t );      
		}

    public void DoStream(System.IO.Stream s)
    {
      TFile t;

      t = TFile.CreateFromStream(s);
      this.DoTFile(t);
    }

    internal void DoTFile(TFile f)
    {
      PushOp(f);
      OpAttrib.cvx(this);

      try
      {
        OpControl.exec(this);
      }
      catch (Exception e)
      {
        // Quit returns normally, and an exit with no enclosing loop turns into invalidexit.
        if (e is Quit)
          return;
        else if (e is ExitException)
          throw new Stop(PostScriptError.invalidexit,"unhandled exit");
        else
          throw;
      }
    }

    public TDict FontDirectory
    {
      get
      {
        return interpreter.FontDirectory;
      }
    }

    internal TFile CurrentFile
    {
      get
      {
        // Scans from the top of the execution stack, so the innermost file being run wins.
        for (int i = execstack.Count - 1; i >= 0; i--)
        {
          TFile t = execstack[i] as TFile;

          if (t != null)
            return t;
        }

        throw new Exception(
          "currentfile => cannot find a currentfile = corrupted execution context (?)");
      }
    }

    internal double ReadNumber(int idx)
    {
      TNumber tn;
      tn = PeekOp(idx) as TNumber;

      if (tn == null)
        throw new Stop(PostScriptError.typecheck,
          "Number operand expected");

      return tn.RealValue;
    }

    internal int ReadInt(int idx)
    {
      TInt ti;
      ti = PeekOp(idx) as TInt;

      if (ti == null)
        throw new Stop(PostScriptError.typecheck,
          "Integer operand expected");

      return ti.IntValue;
    }

    internal TArray ReadArray(int idx)
    {
      TArray ta;

      ta = PeekOp(idx) as TArray;

      if (ta == null)
        throw new Stop(PostScriptError.typecheck,
          "Array operand expected");

      return ta;
    }

    internal TFile ReadFile(int idx)
    {
      TFile fp;

      fp = PeekOp(idx) as TFile;

      if (fp == null)
        throw new Stop(PostScriptError.typecheck,
          "File operand expected");

      return fp;

    }

    internal TString ReadString(int idx)
    {
      TString s;

      s = PeekOp(idx) as TString;

      if (s == null)
        throw new Stop(PostScriptError.typecheck,
          "String operand expected");

      return s;
    }

    internal TArray ReadProcedure(int idx)
    {
      TArray a = ReadArray(idx);
      // A literal array is not a procedure, so only executable arrays get through.
      if (a.Literal)
        throw new Stop(PostScriptError.typecheck,
          "Procedure operand expected");

      return a;
    }
	}
}
