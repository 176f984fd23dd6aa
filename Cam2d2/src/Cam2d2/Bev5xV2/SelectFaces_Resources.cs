/*
 * A partial class with two message properties, each computed on every get with no stored state.
 */
namespace Cam2d2.Bev5xV2
{
	public static partial class SelectFaces_Resources
	{
		public static string DropCurveMsg { get { return string.Empty; } }
		public static string DropCurveMsgTitle { get { return string.Empty; } }
	}
}
