/*
 * Exposes arc drawing as several user commands. Each one forwards a fixed option code to
 * CommandArc.Apply, which runs the matching InputArc input method. When the input succeeds, Apply
 * adds the arc to the drawing.
 */
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
	/// <summary>
	/// Each small command class differs only in its name, id and the option code it passes.
	/// shortkey is left as the caller passed it.
	/// </summary>
	class CommandArcCSE : IUserCommand
	{
		#region IUserCommand İşlemcileri

		public void GetCommandInfo( out string name, out string unique_id, ref ShortCutEx shortkey )
		{
			name = LTF.ArcCSE;
			unique_id = "wPFODlNT";
		}

		public void Execute()
		{
			CommandArc.Apply("CSE");
		}

		#endregion
	}
	class CommandArcSCA : IUserCommand
	{
		#region IUserCommand İşlemcileri

		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.ArcSCA;
			unique_id = "gQOoWsDV";
		}

		public void Execute()
		{
			CommandArc.Apply( "SCA" );
		}

		#endregion
	}
	class CommandArcSCL : IUserCommand
	{
		#region IUserCommand İşlemcileri

		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.ArcSCL;
			unique_id = "HmGxQVdC";
		}

		public void Execute()
		{
			CommandArc.Apply("SCL");
		}

		#endregion
	}
	class CommandArcSEA : IUserCommand
	{
		#region IUserCommand İşlemcileri

		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.ArcSEA;
			unique_id = "tCNvsVkb";
		}

		public void Execute()
		{
			CommandArc.Apply( "SEA" );
		}

		#endregion
	}
	class CommandArcSED : IUserCommand
	{
		#region IUserCommand İşlemcileri

		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.ArcSED;
			unique_id = "oFMALkEE";
		}

		public void Execute()
		{
			CommandArc.Apply("SED");
		}

		#endregion
	}
	class CommandArcSER : IUserCommand
	{
		#region IUserCommand İşlemcileri

		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.ArcSER;
			unique_id = "RajqZUop";
		}

		public void Execute()
		{
			CommandArc.Apply( "SER" );
		}

		#endregion
	}

	public class CommandArc : IUserCommand
	{
		#region IUserCommand İşlemcileri

		public void GetCommandInfo( out string name, out string unique_id, ref ShortCutEx shortkey )
		{
			name = LTF.Arc;
			unique_id = "jdJoWHhL";
		}

		public void Execute()
		{
			Apply( "" );
		}

		#endregion

		/// <summary>
		/// Clears the selection first, then collects the arc interactively on the current drawing.
		/// </summary>
		public static void Apply( string opt )
		{
			CoreAPI.UnselectAll();
			Drawing drawing = CoreAPI.GetDrawingOrExcept();
			
			InputArc ia = new InputArc( drawing );
			InputResult rtn = InputResult.Cancel;
			// An empty or unknown code falls through to the general Activate input.
			if( opt == "CSE" )
				rtn = ia.ArcCSE();
			else if( opt == "SCA" )
				rtn = ia.ArcSCA();
			else if( opt == "SCL" )
				rtn = ia.ArcSCL();
			else if( opt == "SEA" )
				rtn = ia.ArcSEA();
			else if( opt == "SED" )
				rtn = ia.ArcSED();
			else if( opt == "SER" )
				rtn = ia.ArcSER();
			else rtn = ia.Activate();
			
			// Any other result adds nothing to the drawing.
			if( rtn == InputResult.OK )
			{
				CadAPI.AddArc( ia.arc, ColorDefinition.Default );
				// Stores a copy of the arc's end so that later input can continue from it.
				drawing.Variables.LastPoint = new Point2d( ia.arc.End );
			}
		}
	}
}
