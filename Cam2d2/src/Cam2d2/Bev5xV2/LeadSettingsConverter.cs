using System.ComponentModel;

namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Shows the lead settings as an expandable row, so Leadin and Leadout are edited in the grid.
	/// </summary>
	public class LeadSettingsConverter : ExpandableObjectConverter
	{
	}
}
