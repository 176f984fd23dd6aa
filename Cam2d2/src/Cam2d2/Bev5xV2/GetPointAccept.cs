/*
 * Point acceptance choices: None 0, Ends 1 and Lastpoint 2.
 */
namespace Cam2d2.Bev5xV2
{
	public enum GetPointAccept
	{
		None,
		Ends,
		Lastpoint
	}
}
