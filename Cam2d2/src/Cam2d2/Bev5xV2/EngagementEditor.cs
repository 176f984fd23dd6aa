using System.Drawing.Design;

namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Property grid editor named for ToolPathSettings.Engagement; edited through its rows.
	/// </summary>
	public class EngagementEditor : UITypeEditor
	{
	}
}
