namespace Cam2d2
{
	public partial class NCLisp2
	{
		// The names of the commands that the measuring, drilling and special marking write
		// (hidden strings, see IGFORMAT).
		static class Transform2
		{
			public const string Dimension3DDrillRect = "";
			public const string LW = "";
			public const string LWDXYZEOABC = "";
			public const string LWYZ = "";
		}
	}
}
