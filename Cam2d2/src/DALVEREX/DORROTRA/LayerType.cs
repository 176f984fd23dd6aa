namespace DALVEREX.DORROTRA
{
	/// <summary>
	/// The colours that the ISO post-processor draws its output with: the cut moves.
	/// </summary>
	internal static class LayerType
	{
		public const int CutLayer = 1;
	}
}
