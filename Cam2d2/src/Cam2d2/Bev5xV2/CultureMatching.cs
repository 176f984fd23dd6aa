namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Texts of the head adjust form; like Lex, each gives an empty string.
	/// </summary>
	public static class CultureMatching
	{
		public static class FormDialogs
		{
			public static class HeadAdjustForm
			{
				public static string NoValidFound { get { return string.Empty; } }
				public static string Normal { get { return string.Empty; } }
				public static string Singularity { get { return string.Empty; } }
				public static string TransformViewerType { get { return string.Empty; } }
			}
		}
	}
}
