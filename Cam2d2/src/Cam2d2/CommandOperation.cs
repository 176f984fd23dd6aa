namespace Cam2d2
{
	/// <summary>
	/// The operation codes of a part's operation blocks as NCLisp2 files them (CutPartData.NoOpt)
	/// and passes them to WritePart: drilling 1, marking 2, pre-piercing 3, cutting 4, and 7 for
	/// a 3D operation with a measure point, whose blocks go out first.
	/// </summary>
	public enum CommandOperation
	{
		DRILL = 0x01,
		MARK = 0x02,
		BLOCK = 0x03,
		TOOLDELAY = 0x07
	}
}
