/*
 * Lead result codes: LeadOk 0, then RadiusTooSmall, LinearLengthToSmall and InvalidPosition.
 */
namespace Cam2d2
{
	public enum LeadResult
	{
		LeadOk,
		RadiusTooSmall,
		LinearLengthToSmall,
		InvalidPosition
	}
}
