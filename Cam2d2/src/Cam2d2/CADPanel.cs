using System.Windows.Forms;

namespace Cam2d2
{
	/// <summary>
	/// The panel that CADPanelEntity items are drawn in; an entity is handed it while the mouse
	/// hovers or drags.
	/// </summary>
	public class CADPanel : UserControl
	{
	}
}
