/*
 * Two choices: CreatePart, which is 0 and the default, or OtherObjects, which is 1.
 */
namespace Cam2d2
{
	public enum CreatePartAction
	{
		CreatePart,
		OtherObjects
	}
}
