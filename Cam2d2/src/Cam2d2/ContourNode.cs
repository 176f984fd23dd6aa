using System.Windows.Forms;

namespace Cam2d2
{
	/// <summary>
	/// A contour of the part in the bevel definition tree; its children are the contour's
	/// EdgeNodes. idx is the contour's index in the part geometry, pl the contour placed by the
	/// part's matrix.
	/// </summary>
	public class ContourNode : TreeNode
	{
		public PartPoly pl;
		public int idx;

		public ContourNode(PartPoly pl, int idx)
			: base("Contour " + (idx + 1))
		{
			this.pl = pl;
			this.idx = idx;
		}
	}
}
