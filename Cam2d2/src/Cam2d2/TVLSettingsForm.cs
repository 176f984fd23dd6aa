using DALVEREX.DORROTRA;

namespace Cam2d2
{
	/// <summary>
	/// Shows the TVL set of the default TVL file for editing and saves it back.
	/// </summary>
	internal static class TVLSettingsForm
	{
		public static void Apply()
		{
			TVLMat m = new TVLMat(ConfigXML.DefaultTVL);
			TVLForm.Apply(ref m, LTF.Tilt, 1);
			if (m.tvls.Count > 0)
				m.Save(ConfigXML.DefaultTVL);
		}
	}
}
