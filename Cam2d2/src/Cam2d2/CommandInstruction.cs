namespace Cam2d2
{
	/// <summary>
	/// The kind of the first value of the program-stop command.
	/// </summary>
	public enum CommandInstruction
	{
		PROGSTOP = 1
	}
}
