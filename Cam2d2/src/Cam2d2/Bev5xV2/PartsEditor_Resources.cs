/*
 * Adds five read-only text properties for distance input, point input and next/previous events to
 * PartsEditor_Resources; each getter keeps no state and needs no setup.
 */
namespace Cam2d2.Bev5xV2
{
	public static partial class PartsEditor_Resources
	{
		public static string DistanceInput { get { return string.Empty; } }
		public static string PointInput { get { return string.Empty; } }
		public static string PointInput1 { get { return string.Empty; } }
		public static string NextPreviousEvent { get { return string.Empty; } }
		public static string NextPreviousEvent1 { get { return string.Empty; } }
	}
}
