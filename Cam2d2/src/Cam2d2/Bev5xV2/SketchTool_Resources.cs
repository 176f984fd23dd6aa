/*
 * Exposes fixed text for the sketch tool through static, read-only properties on a partial class.
 */
namespace Cam2d2.Bev5xV2
{
	public static partial class SketchTool_Resources
	{
		public static string AlignToolText1 { get { return string.Empty; } }
	}
}
