namespace Cam2d2
{
	/// <summary>
	/// The test file a post-processor run is compared with.
	/// </summary>
	internal static class ChooseTstFileForm
	{
		/// <summary>
		/// The file chosen, or null when none is.
		/// </summary>
		public static string ChooseTstFile()
		{
			using (System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog())
			{
				dlg.Filter = "*.tst|*.tst|*.*|*.*";
				return dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dlg.FileName : null;
			}
		}
	}
}
