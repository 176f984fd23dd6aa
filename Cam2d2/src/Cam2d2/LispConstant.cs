namespace Cam2d2
{
	/// <summary>
	/// The indent that a part header and its tool set command are written with.
	/// </summary>
	public enum LispConstant
	{
		CONF_GENERIC_PART = 1,
		CONF_GENERIC_TOOL = 1
	}
}
