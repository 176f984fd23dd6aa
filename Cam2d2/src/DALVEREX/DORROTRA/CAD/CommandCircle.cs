using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
	/// <summary>
	/// Command Circle
	/// Methods for drawing a circle by given definition points.
	/// </summary>
	public class CommandCircle : IUserCommand
	{
		//------------------------------------------------------------------------------
		// IUserCommand
		//------------------------------------------------------------------------------
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name      = LTF.Circle;
			unique_id = "DALVEREX.DORROTRA.CAD.CommandCircle";
		}
		//------------------------------------------------------------------------------
		// Execute
		//------------------------------------------------------------------------------
		public void Execute()
		{
			Apply(null);
		}
		//------------------------------------------------------------------------------
		// Apply
		// for variing user input 
		//------------------------------------------------------------------------------
		public static void Apply(string opt)
		{
			Drawing drw = CoreAPI.GetDrawingOrExcept();

			CoreAPI.UnselectAll();

			// Input method
			InputCircle input = new InputCircle(drw);
			// The option ids of InputCircle (as the 2P, 2PR and 3P commands pass them) choose a fixed
			// input method; any other value, including null from Execute, lets InputCircle offer its own choice.
			if (opt == _Tr._("Circle2PR"))
			{
				if (input.Circle2P() != InputResult.OK) { return; }
			}
			else if (opt == _Tr._("Circle2PR2"))
			{
				if (input.Circle2PR() != InputResult.OK) {return;}			
			}
			else if (opt == _Tr._("Circle3PR"))
			{
				if (input.Circle3P() != InputResult.OK) { return; }
			}
			else
			{
				// Cancelled
				if (input.Activate() != InputResult.OK){ return; }
			}

			// The new radius becomes the default for the next circle, and the center becomes the
			// last point for relative input.
			CadAPI.Variables.CircleDefaultRadius = input.circle.Radius;
			CadAPI.AddCircle(input.circle, ColorMethodType.byEntity);
			drw.Variables.LastPoint  = new Point2d(input.circle.Center);
			CoreAPI.TemporaryInfoText = "";
		}
	}
}
