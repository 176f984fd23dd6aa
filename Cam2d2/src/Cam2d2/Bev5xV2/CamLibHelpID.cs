namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Help topic ids of the module's forms.
	/// </summary>
	public static partial class CamLibHelpID
	{
		public static string DataPointsEvent { get { return nameof(DataPointsEvent); } }
	}
}
