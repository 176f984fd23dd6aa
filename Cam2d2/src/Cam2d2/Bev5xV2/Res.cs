namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Names of the two blocks the collision test builds.
	/// </summary>
	public static partial class Res
	{
		public static string BLOCK1 { get { return nameof(BLOCK1); } }
		public static string BLOCK2 { get { return nameof(BLOCK2); } }
	}
}
