namespace Cam2d2
{
	/// <summary>
	/// The licence features the CAM commands ask CoreAPI about (by name).
	/// </summary>
	internal enum licenseFeature
	{
		CamModule
	}
}
