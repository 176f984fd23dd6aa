namespace Cam2d2
{
	/// <summary>
	/// Palette colours the CAM commands draw their previews in (104, as the lead previews of the
	/// part editing and quick commands).
	/// </summary>
	internal enum PresetColors
	{
		Preview = 104
	}
}
