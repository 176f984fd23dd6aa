namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Where the dialogs keep their control states in the user configuration. The toolpath
	/// dialog's Show all box is read from the section and key its change handler writes.
	/// </summary>
	public static class UserParam
	{
		public static class Data
		{
			public static string Param_ToolpathForm_panel1_ShowAll_Checked { get { return ad.ajm.jfm(); } }
			public static string Param_ToolpathForm_panel1_ShowAll_Title { get { return ad.ajm.wrr(); } }
		}
	}
}
