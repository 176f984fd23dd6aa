/*
 * Tool setup actions numbered None 0 through PickActiveDistance 8.
 */
namespace Cam2d2
{
	public enum ToolSetupAction
	{
		None,
		PropertyPicker,
		MinimizeDistance,
		PickDistance,
		EqualDistance,
		Apply,
		Explode,
		Auto,
		PickActiveDistance
	}
}
