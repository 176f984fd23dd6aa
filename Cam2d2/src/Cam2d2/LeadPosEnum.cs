/*
 * Lead position choices; Auto is 0 and is therefore the default value.
 */
namespace Cam2d2
{
	public enum LeadPosEnum
	{
		Auto,
		BotLeft,
		BotMid,
		BotRight,
		MidLeft,
		MidRight,
		TopLeft,
		TopMid,
		TopRight,
		Longest,
		AlignedSide
	}
}
