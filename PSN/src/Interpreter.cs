/*
 * Builds the state that every ExecutionContext shares: one global virtual memory and a set of
 * dictionaries allocated in it, which ExecutionContext reads through SystemDict, GlobalDict,
 * GlobalMemory, FontDirectory and Device. The constructor creates every dictionary first, then
 * lets each operator class add its operators to systemdict, and then adds constants and the named
 * dictionaries to systemdict. After that it fills the font name tables, statusdict, $error and
 * errordict. The two font tables are held only in fields and reached through internal properties,
 * not through systemdict. An ExecutionContext pushes systemdict and then globaldict as the bottom
 * of its own dictionary stack.
 */
using System;
using System.Collections;
using System.Reflection;

namespace PSN
{
	/// <summary>
	/// From page 89 of the oreilly book: "An implementation is allowed to provide a shared 
	/// dictionary as an extension".
	/// </summary>
	public class Interpreter
	{
		// VM
		VirtualMemory globalmemory;

		// base dictionaries
		internal TDict systemdict;
		/// <summary>
		/// Placed directly above systemdict on each ExecutionContext's dictionary stack, and also
		/// bound under the name globaldict in systemdict.
		/// </summary>
		internal TDict globaldict;
		
		// custom ones
		internal TDict statusdict;
		/// <summary>
		/// Returned by FontDirectory, which ExecutionContext forwards, and bound under
		/// FontDirectory in systemdict; globalfontdirectory is a separate dictionary bound under
		/// GlobalFontDirectory.
		/// </summary>
		internal TDict fontdirectory;
    internal TDict globalfontdirectory;
    internal TDict serverdict;
    internal TDict internaldict;
    
    // related to error dictionaries
    internal TDict errordict;
    /// <summary>
    /// This field holds the dictionary published as $error; that dictionary also has its own entry
    /// named errorinfo, which is a different value.
    /// </summary>
    internal TDict errorinfo;

		/// <summary>
		/// Handed to the GraphicState that each ExecutionContext creates in its constructor.
		/// </summary>
		Device device;

    /// <summary>
    /// Maps font names to other font names that are keys of fontfilemappings; built by
    /// CreateFontAliasMappings.
    /// </summary>
    TDict fontaliasmappings;

    /// <summary>
    /// Maps font names to font file names; built by CreateFontFileNameMappings.
    /// </summary>
    TDict fontfilemappings;

		public Interpreter( Device dev )
		{
			device = dev;
			// Created with true, while each ExecutionContext creates its local memory with false;
			// CurrentMemory returns this memory only while GlobalMode is set.
			globalmemory = new VirtualMemory(true);

			// systemdict must exist before the Register calls below, because RegisterSystemOp
			// writes straight into its hashtable.
			systemdict = new TDict( globalmemory, 100 );
			globaldict = new TDict( globalmemory, 10 );
			statusdict = new TDict( globalmemory, 10 );
      fontdirectory = new TDict(globalmemory, 10);
      globalfontdirectory = new TDict(globalmemory, 10);
      serverdict = new TDict(globalmemory, 10);
      internaldict = new TDict(globalmemory, 10);

      // this appears also in oreilly's book -- PLRM page 125. We will follow this documented behavior
      errorinfo = new TDict(globalmemory, 10);
			errordict = new TDict(globalmemory, 10);


			// fill global variables with data
			// OPERATORS
			OpVM.Register( this );
			// As OpVM.Register shows, each Register call binds its operators by name in systemdict
			// through RegisterSystemOp.
			OpMath.Register( this );
			OpStack.Register( this );
			OpStringDictArray.Register( this );

			// fill system dictionary with operands
			OpGraphicState.Register( this );
			OpMatrix.Register( this );
			OpPath.Register( this );
			OpPaint.Register (this );

			OpMisc.Register( this );	

			OpControl.Register( this );
			OpBoolean.Register( this );
			OpDevice.Register( this );

			OpFont.Register( this );
      OpAttrib.Register( this );
      OpFile.Register( this );
      OpParameters.Register( this );
      OpResource.Register( this );

			// These entries are added only after every operator class has registered.
			systemdict.Put( new TName("false", true), new TBool( false ) );
			systemdict.Put( new TName("true", true), new TBool( true ) );
			// The entry refers to systemdict itself, so a program can reach the dictionary by
			// name.
			systemdict.Put( new TName("systemdict", true), systemdict );
			systemdict.Put( new TName("globaldict", true), globaldict );
			systemdict.Put( new TName("statusdict", true), statusdict ); 
			systemdict.Put( new TName("serverdict", true), serverdict );

      // Both encodings are allocated in global memory, like every other dictionary made here.
      systemdict.Put(new TName("StandardEncoding", true),
        StandardEncoding.Create(globalmemory));

      systemdict.Put(new TName("ISOLatin1Encoding", true),
        ISOLatin1Encoding.Create(globalmemory));
     
      
      systemdict.Put( new TName("FontDirectory", true), fontdirectory );
      systemdict.Put( new TName("GlobalFontDirectory", true), globalfontdirectory );

			// A program reads the error state through the name $error, not through the field's
			// name.
			systemdict.Put( new TName("$error", true), errorinfo );
			systemdict.Put( new TName("errordict", true), errordict );

			// fill status dictionary
			CreateFontAliasMappings();
      // The two font builders only assign their fields and do not read each other, so their order
      // does not matter.
      CreateFontFileNameMappings();
			CreateStatusDict( statusdict );

			// Filled after being bound in systemdict; the same objects are passed to Put above and
			// to these methods.
			CreateErrorInfoDict( errorinfo );
			CreateErrorDict( errordict );
		}

		/// <summary>
		/// Sets the starting error state: no pending error, null placeholders for the error name,
		/// command, info and the three stack copies, stack recording on, binary reporting off.
		/// </summary>
		private void CreateErrorInfoDict( TDict errinf )
		{
			// at least, we try
			errinf.Put( new TName("newerror", true), new TBool(false) );
			errinf.Put( new TName("errorname", true), new TNull() );
			errinf.Put( new TName("command", true), new TNull() );
			errinf.Put( new TName("errorinfo", true), new TNull() );
			errinf.Put( new TName("ostack", true), new TNull() );
			errinf.Put( new TName("estack", true), new TNull() );
			errinf.Put( new TName("dstack", true), new TNull() );
			errinf.Put( new TName("recordstacks", true), new TBool(true) );
			errinf.Put( new TName("binary", true), new TBool(false) );			
		}

		private void CreateErrorDict( TDict errdic )
		{
			// GetFields with no flags returns only public fields, which are the names used as
			// error keys.
			FieldInfo[] fi = typeof( PostScriptError ).GetFields();
			// One empty array object is created here and passed as the value for every error name.
			TArray arr = new TArray( this.globalmemory, 0, false );

			foreach( FieldInfo f in fi )
			{
				string s = f.Name;

				// The instance field named value__ that backs an enum is skipped so that only
				// error names become keys.
				if ( s != "value__" )
					errdic.Put( new TName(s, true), arr );
			}

			// handleerror starts as an empty dictionary rather than a procedure.
			errdic.Put( new TName("handleerror", true), new TDict( globalmemory, 10 ) );
		}


		/// <summary>
		/// Assigning through the hashtable indexer replaces any earlier entry of the same name
		/// instead of throwing, as Hashtable.Add would, and it bypasses TDict.Put.
		/// </summary>
		internal void RegisterSystemOp( string name, OperandDelegate op )
		{
			// Each operator is wrapped in a TOperand that keeps its name together with the
			// delegate.
			systemdict.Hashtable[ new TName( name, true ) ] = 
				new TOperand( name, op );
		}

		public VirtualMemory GlobalMemory
		{
			get
			{
				return globalmemory;
			}
		}

		public TDict SystemDict
		{
			get
			{
				return systemdict;
			}
		}

		public TDict GlobalDict
		{
			get
			{
				return globaldict;
			}
		}

		public Device Device
		{
			get
			{
				return device;
			}
		}

    public TDict FontDirectory
    {
      get
      {
        return fontdirectory;
      }
    }

    internal TDict FontFileMappings
    {
      get
      {
        return fontfilemappings;
      }
    }

    internal TDict FontAliasMappings
    {
      get
      {
        return fontaliasmappings;
      }
    }


    /// <summary>
    /// Holds 35 entries; each value is a file name stored as a TName, and every alias target from
    /// CreateFontAliasMappings is one of these keys.
    /// </summary>
    private void CreateFontFileNameMappings()
    {
			// URW Bookman - based on Bookman
			fontfilemappings = new TDict( globalmemory, 40);
			fontfilemappings.Put( new TName("URWBookmanL-DemiBold", true ), 
				new TName("b018015l.pfb", true) );

			fontfilemappings.Put( new TName("URWBookmanL-DemiBoldItal", true ), 
				new TName("b018035l.pfb", true) );
		
			// The key is spelled in this shortened form, and the alias table must use exactly the
			// same spelling to reach it.
			fontfilemappings.Put( new TName("URWBookmanL-Ligh", true ), 
				new TName("b018012l.pfb", true) );

			fontfilemappings.Put( new TName("URWBookmanL-LighItal", true ), 
				new TName("b018032l.pfb", true) );

			// Nimbus Mono L - based on Courier
			fontfilemappings.Put( new TName("NimbusMonL-Regu", true), 
				new TName("n022003l.pfb", true) );

			fontfilemappings.Put( new TName("NimbusMonL-ReguObli", true), 
				new TName("n022023l.pfb", true) );
	
			fontfilemappings.Put( new TName("NimbusMonL-Bold", true), 
				new TName("n022004l.pfb", true) );

			fontfilemappings.Put( new TName("NimbusMonL-BoldObli", true), 
				new TName("n022024l.pfb", true) );

			// URW Gothic - based on AvantGarde
			fontfilemappings.Put( new TName("URWGothicL-Book", true), 
				new TName("a010013l.pfb", true) ); 
			
			fontfilemappings.Put( new TName("URWGothicL-BookObli", true), 
				new TName("a010033l.pfb", true) ); 
			
			fontfilemappings.Put( new TName("URWGothicL-Demi", true), 
				new TName("a010015l.pfb", true) ); 
			
			fontfilemappings.Put( new TName("URWGothicL-DemiObli", true), 
				new TName("a010035l.pfb", true) ); 


			// Nimbus Sans L - based on Helvetica
			fontfilemappings.Put( new TName("NimbusSanL-Regu", true ), 
				new TName("n019003l.pfb", true) );
		
			fontfilemappings.Put( new TName("NimbusSanL-ReguItal", true ), 
				new TName("n019023l.pfb", true) );
			
			fontfilemappings.Put( new TName("NimbusSanL-Bold", true ), 
				new TName("n019004l.pfb", true) );
			
			fontfilemappings.Put( new TName("NimbusSanL-BoldItal", true ), 
				new TName("n019024l.pfb", true) );
			
			fontfilemappings.Put( new TName("NimbusSanL-ReguCond", true ), 
				new TName("n019043l.pfb", true) );
			
			fontfilemappings.Put( new TName("NimbusSanL-ReguCondItal", true ), 
				new TName("n019063l.pfb", true) );
			
			fontfilemappings.Put( new TName("NimbusSanL-BoldCond", true ), 
				new TName("n019044l.pfb", true) );
			
			fontfilemappings.Put( new TName("NimbusSanL-BoldCondItal", true ), 
				new TName("n019064l.pfb", true) );

			// URW Palladio L - based on Palatino
			fontfilemappings.Put( new TName("URWPalladioL-Roma", true), 
				new TName("p052003l.pfb", true) ); 
			
			fontfilemappings.Put( new TName("URWPalladioL-Ital", true ), 
				new TName("p052023l.pfb", true) ); 
			
			fontfilemappings.Put( new TName("URWPalladioL-Bold", true), 
				new TName("p052004l.pfb", true) ); 
			
			fontfilemappings.Put( new TName("URWPalladioL-BoldItal", true ), 
				new TName("p052024l.pfb", true) ); 


			// Century Schoolbook L - based on NewCenturySchlbk
			fontfilemappings.Put( new TName("CenturySchL-Roma", true), 
				new TName("c059013l.pfb",true ) ); 
			
			fontfilemappings.Put( new TName("CenturySchL-Ital", true ), 
				new TName("c059033l.pfb", true ) ); 
			
			fontfilemappings.Put( new TName("CenturySchL-Bold", true), 
				new TName("c059016l.pfb",true) ); 
			
			fontfilemappings.Put( new TName("CenturySchL-BoldItal", true ), 
				new TName("c059036l.pfb", true ) ); 


			// Nimbus Roman No9 L - based on Times
			fontfilemappings.Put( new TName("NimbusRomNo9L-Regu", true ), 
				new TName("n021003l.pfb", true ) );

			fontfilemappings.Put( new TName("NimbusRomNo9L-ReguItal", true ), 
				new TName("n021023l.pfb", true ) );
			
			fontfilemappings.Put( new TName("NimbusRomNo9L-Medi", true ), 
				new TName("n021004l.pfb", true ) );
			
			fontfilemappings.Put( new TName("NimbusRomNo9L-MediItal", true ), 
				new TName("n021024l.pfb", true ) );

			// StandardSymL - no aliases for this guy. And it has a different font name (thou Symbol is also supported)
			fontfilemappings.Put( new TName("StandardSymL", true ), 
				new TName("s050000l.pfb", true ) );

			// URWChanceryL - based on ZapfChancery. MediumItalic
			fontfilemappings.Put( new TName( "URWChanceryL-MediItal", true ), 
				new TName("z003034l.pfb", true ) );

			// Dingbats
			fontfilemappings.Put( new TName( "Dingbats", true ), 
				new TName("d050000l.pfb", true ) );




    }

    /// <summary>
    /// Holds 35 entries, and each value is a key of fontfilemappings, so resolving a font takes two
    /// lookups: for example Symbol gives StandardSymL, and StandardSymL gives s050000l.pfb.
    /// </summary>
    private void CreateFontAliasMappings()
    {
      // map approximations from Adobe fonts to Type 1 in PSf90, or TrueType arch
			fontaliasmappings = new TDict(globalmemory, 40);
			fontaliasmappings.Put( new TName("Bookman-Demi", true ), 
				new TName("URWBookmanL-DemiBold", true) );
		
			fontaliasmappings.Put( new TName("Bookman-DemiItalic", true ), 
				new TName("URWBookmanL-DemiBoldItal", true) );

			// The target must be spelled exactly like the shortened file-map key, because lookups
			// match the whole name.
			fontaliasmappings.Put( new TName("Bookman-Light", true ), 
				new TName("URWBookmanL-Ligh", true) );

			fontaliasmappings.Put( new TName("Bookman-LightItalic", true ), 
				new TName("URWBookmanL-LighItal", true) );

			fontaliasmappings.Put( new TName("Courier", true), 
				new TName("NimbusMonL-Regu", true) );

			fontaliasmappings.Put( new TName("Courier-Oblique", true), 
				new TName("NimbusMonL-ReguObli", true) );
	
			fontaliasmappings.Put( new TName("Courier-Bold", true), 
				new TName("NimbusMonL-Bold", true) );

			fontaliasmappings.Put( new TName("Courier-BoldOblique", true), 
				new TName("NimbusMonL-BoldObli", true) );

			// URW Gothic -> AvantGarde
			fontaliasmappings.Put( new TName("AvantGarde-Book", true), 
				new TName("URWGothicL-Book", true) ); 
			
			fontaliasmappings.Put( new TName("AvantGarde-BookOblique", true), 
				new TName("URWGothicL-BookObli", true) ); 
			
			fontaliasmappings.Put( new TName("AvantGarde-Demi", true), 
				new TName("URWGothicL-Demi", true) ); 
			
			fontaliasmappings.Put( new TName("AvantGarde-DemiOblique", true), 
				new TName("URWGothicL-DemiObli", true) ); 


			// Nimbus Sans L -> Helvetica
			fontaliasmappings.Put( new TName("Helvetica", true ), 
				new TName("NimbusSanL-Regu", true) );
		
			fontaliasmappings.Put( new TName("Helvetica-Oblique", true ), 
				new TName("NimbusSanL-ReguItal", true) );
			
			fontaliasmappings.Put( new TName("Helvetica-Bold", true ), 
				new TName("NimbusSanL-Bold", true) );
			
			fontaliasmappings.Put( new TName("Helvetica-BoldOblique", true ), 
				new TName("NimbusSanL-BoldItal", true) );
			
			fontaliasmappings.Put( new TName("Helvetica-Narrow", true ), 
				new TName("NimbusSanL-ReguCond", true) );
			
			fontaliasmappings.Put( new TName("Helvetica-Narrow-Oblique", true ), 
				new TName("NimbusSanL-ReguCondItal", true) );
			
			fontaliasmappings.Put( new TName("Helvetica-Narrow-Bold", true ), 
				new TName("NimbusSanL-BoldCond", true) );
			
			fontaliasmappings.Put( new TName("Helvetica-Narrow-BoldOblique", true ), 
				new TName("NimbusSanL-BoldCondItal", true) );

			// URW Palladio L -> Palatino
			fontaliasmappings.Put( new TName("Palatino-Roman", true), 
				new TName("URWPalladioL-Roma", true) ); 
			
			fontaliasmappings.Put( new TName("Palatino-Italic", true ), 
				new TName("URWPalladioL-Ital", true) ); 
			
			fontaliasmappings.Put( new TName("Palatino-Bold", true), 
				new TName("URWPalladioL-Bold", true) ); 
			
			fontaliasmappings.Put( new TName("Palatino-BoldItalic", true ), 
				new TName("URWPalladioL-BoldItal", true) ); 


			// Century Schoolbook L -> NewCenturySchlbk
			fontaliasmappings.Put( new TName("NewCenturySchlbk-Roman", true), 
				new TName("CenturySchL-Roma", true) ); 
			
			fontaliasmappings.Put( new TName("NewCenturySchlbk-Italic", true ), 
				new TName("CenturySchL-Ital", true) ); 
			
			fontaliasmappings.Put( new TName("NewCenturySchlbk-Bold", true), 
				new TName("CenturySchL-Bold", true) ); 
			
			fontaliasmappings.Put( new TName("NewCenturySchlbk-BoldItalic", true ), 
				new TName("CenturySchL-BoldItal", true) ); 


			// Nimbus Roman No9 L -> Times
			fontaliasmappings.Put( new TName("Times-Roman", true ), 
				new TName("NimbusRomNo9L-Regu", true) );

			fontaliasmappings.Put( new TName("Times-Italic", true ), 
				new TName("NimbusRomNo9L-ReguItal", true) );
			
			fontaliasmappings.Put( new TName("Times-Bold", true ), 
				new TName("NimbusRomNo9L-Medi", true) );
			
			fontaliasmappings.Put( new TName("Times-BoldItalic", true ), 
				new TName("NimbusRomNo9L-MediItal", true) );

			// StandardSymL -> Symbol
			fontaliasmappings.Put( new TName("Symbol", true ), 
				new TName("StandardSymL", true) );


			// URWChanceryL -> ZapfChancery.MediumItalic
			fontaliasmappings.Put( new TName("ZapfChancery-MediumItalic", true ), 
				new TName( "URWChanceryL-MediItal", true ) );

			// Dingbats -> ZapfDingbats
			fontaliasmappings.Put( new TName("ZapfDingbats", true ), 
				new TName( "Dingbats", true ) );
    }




		/// <summary>
		/// Returns constant data that appears on the statusdict of any PostScript Interpretation
		/// </summary>
		private void CreateStatusDict( TDict t )
		{
			// Fills statusdict with fixed values; all strings are allocated in global memory.
			t.Put( 
				new TName( "product", true ), 
				new TString( globalmemory, "PS.Net".ToCharArray(), true ) );

			// The value is built from a char array, so the parentheses are stored as characters of
			// the string and are not string delimiters.
			t.Put( 
				new TName( "printername", true ), 
				new TString( globalmemory, "(PS.Net printer)".ToCharArray(), true ) );

			// Both counters start at zero.
			t.Put( new TName( "pagecount", true ), new TInt( 0 ) );
			t.Put( new TName( "pagetype", true ), new TInt( 0 ) );
		}
	}
}
