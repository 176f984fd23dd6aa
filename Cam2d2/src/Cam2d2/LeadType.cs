/*
 * Lead kinds numbered Generic 0 through Speedup 6.
 */
namespace Cam2d2
{
	public enum LeadType
	{
		Generic,
		External,
		Internal,
		Corner,
		Alternative,
		Microjoint,
		Speedup
	}
}
