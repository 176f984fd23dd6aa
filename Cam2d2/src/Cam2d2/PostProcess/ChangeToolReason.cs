/*
 * Tool change reasons numbered 1 to 9; no member is 0, so the default value has no name.
 */
namespace Cam2d2.PostProcess
{
	public enum ChangeToolReason
	{
		SkipToolInit = 1,
		ChangeActiveManually = 2,
		ChangeActiveByCNC = 3,
		ChangeDistanceManually = 4,
		ChangeDistanceByCNC = 5,
		ChangeDistanceAndActiveManually = 6,
		ChangeDistanceManuallyActiveByCNC = 7,
		ChangeDistanceByCNCActiveManually = 8,
		ChangeDistanceAndActiveByCNC = 9
	}
}
