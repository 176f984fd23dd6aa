namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Option ids of the bevel editor's input events. Their values are not in the sources: like
	/// Lex, each gives an empty string, and an event started with an empty option id just waits
	/// for input.
	/// </summary>
	public static class Bev5xAPI
	{
		public static string BevForm { get { return string.Empty; } }
	}
}
