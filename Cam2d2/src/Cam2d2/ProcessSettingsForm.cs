namespace Cam2d2
{
	/// <summary>
	/// The settings file of a post-processor for a machine: beside the post-processor, named after
	/// it and the machine (a missing file is simply not loaded).
	/// </summary>
	internal static class ProcessSettingsForm
	{
		public static string PostProcessorConfigFile(string file, Machine2 mac)
		{
			if (string.IsNullOrEmpty(file))
				return "";
			return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(file) ?? "",
				System.IO.Path.GetFileNameWithoutExtension(file) + "." + mac.Name + System.IO.Path.GetExtension(file));
		}
	}
}
