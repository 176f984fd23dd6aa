using System.Drawing.Design;

namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Property grid editor named for ToolPathSettings.Leads; the leads are edited through their
	/// own rows (see LeadSettingsConverter), so the editor adds no dialog of its own.
	/// </summary>
	public class LeadEditor : UITypeEditor
	{
	}
}
