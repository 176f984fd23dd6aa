namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Editor commands named by an enum value rather than a string: the name is the command name
	/// and the key of the command's saved settings.
	/// </summary>
	public enum CustomCommand
	{
		Extrude
	}
}
