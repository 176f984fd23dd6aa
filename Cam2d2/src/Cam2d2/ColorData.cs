namespace Cam2d2
{
	/// <summary>
	/// Colours by their index in the program's palette (ColorUtil: 1 red, 2 yellow).
	/// </summary>
	internal enum ColorData
	{
		Red = 1,
		Yellow = 2
	}
}
