/*
 * Sequential values None 0, TaperOn 1 and RampingOff 2, declared without [Flags].
 */
namespace Cam2d2
{
	public enum ContourFlags
	{
		None,
		TaperOn,
		RampingOff
	}
}
