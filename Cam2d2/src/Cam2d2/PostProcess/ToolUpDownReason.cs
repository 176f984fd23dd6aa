/*
 * Numbering starts at Initialization 1 and counts up, so ThreedDFiveX is 8.
 */
namespace Cam2d2.PostProcess
{
	public enum ToolUpDownReason
	{
		Initialization = 1,
		BetweenDrillings,
		BetweenMarkings,
		BetweenPrePiercings,
		BetweenPartCuttings,
		BetweenParts,
		CleanOrPressureChange,
		ThreedDFiveX
	}
}
