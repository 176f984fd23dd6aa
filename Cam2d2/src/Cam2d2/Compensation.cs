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
		ToolOnRight,
		/// <summary>
		/// The controller compensates on the path by itself (no offset is computed here).
		/// </summary>
		AutoOnPath,
		/// <summary>
		/// An engraving (of the ACD files): above every cutting compensation.
		/// </summary>
		GuppyEngraving
	}
}
