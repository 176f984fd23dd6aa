/*
 * Runs the fillet pick loop with radius zero and no radius prompt, so the picked legs simply meet.
 */
using System;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
	class CommandFilletZero : IUserCommand
	{
		public void GetCommandInfo(out String name, out String unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.Fillet + CoreAPI.SNA.OZero;
			unique_id = CoreAPI.UID_COMMAND_FILLETZERO;
		}

		public void Execute()
		{
			CommandFillet.Apply(0);
		}
	}
}
