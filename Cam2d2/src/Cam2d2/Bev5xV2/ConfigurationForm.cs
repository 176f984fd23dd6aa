namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// The bevel module's settings file (a UserConfig id).
	/// </summary>
	public static class ConfigurationForm
	{
		public static string ConfigurationFile { get { return "Bev5xConfiguration"; } }
	}
}
