/*
 * Arranges read-only texts in nested static classes by dialog and test command, so a caller writes
 * the full path, such as L.b3d5xv2form.test3paling.getp1. The getters keep no state and need no
 * setup.
 */
namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Texts of the editor's test commands and messages, by dialog. Their texts are not in the
	/// sources: like Lex, every called accessor returns an empty string.
	/// </summary>
	public static class L
	{
		public static class b3d5xv2form
		{
			public static string notnormal { get { return string.Empty; } }
			public static string notplanar { get { return string.Empty; } }
			public static string projectionfailed { get { return string.Empty; } }
			/// <summary>
			/// test3paling holds three get entries and nine _xcap entries; the _xcap entries fall
			/// into x, y and z groups whose names carry no suffix, 2 or 3.
			/// </summary>
			public static class test3paling
			{
				public static string getp1 { get { return string.Empty; } }
				public static string getp2 { get { return string.Empty; } }
				public static string getp3 { get { return string.Empty; } }
				public static string x2_xcap { get { return string.Empty; } }
				public static string x3_xcap { get { return string.Empty; } }
				public static string x_xcap { get { return string.Empty; } }
				public static string y2_xcap { get { return string.Empty; } }
				public static string y3_xcap { get { return string.Empty; } }
				public static string y_xcap { get { return string.Empty; } }
				public static string z2_xcap { get { return string.Empty; } }
				public static string z3_xcap { get { return string.Empty; } }
				public static string z_xcap { get { return string.Empty; } }
			}
			/// <summary>
			/// testcirclepoints and testwrap are siblings of test3paling, each nested one level
			/// under b3d5xv2form beside its three own messages.
			/// </summary>
			public static class testcirclepoints
			{
				public static string nrofpoints_xcap { get { return string.Empty; } }
				public static string selectcircle_xcap { get { return string.Empty; } }
			}
			public static class testwrap
			{
				public static string selectaxis_xcap { get { return string.Empty; } }
			}
		}
	}
}
