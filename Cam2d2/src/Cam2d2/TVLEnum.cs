/*
 * Three codes: TAC 0, VOC 1 and LAG 2.
 */
namespace Cam2d2
{
	internal enum TVLEnum
	{
		TAC,
		VOC,
		LAG
	}
}
