using System.ComponentModel;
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

	/// <summary>
	/// Property grid editor named for ToolPathSettings.Engagement; edited through its rows.
	/// </summary>
	public class EngagementEditor : UITypeEditor
	{
	}

	/// <summary>
	/// Property grid editor named for ToolPathSettings.ToolPos; edited through its rows.
	/// </summary>
	public class ToolPosEditor : UITypeEditor
	{
	}

	/// <summary>
	/// Property grid editor named for ToolPathSettings.Vectors; edited through its rows.
	/// </summary>
	public class EditVectors : UITypeEditor
	{
	}

	/// <summary>
	/// Shows the lead settings as an expandable row, so Leadin and Leadout are edited in the grid.
	/// </summary>
	public class LeadSettingsConverter : ExpandableObjectConverter
	{
	}
}
