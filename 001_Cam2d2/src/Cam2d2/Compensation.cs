namespace Cam2d2
{
	public enum Compensation
	{
		/// <summary>
		/// Unknown is -1, so default(Compensation) is Off, not Unknown.
		/// </summary>
		Unknown = -1,
		Off,
		ToolOnLeft,
		ToolOnRight
	}
}
