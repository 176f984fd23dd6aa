using System.Windows.Forms;
using DALVEREX.Genamo;

namespace Cam2d2
{
	/// <summary>
	/// An edge of a contour in the bevel definition tree with the chamfer being edited for it;
	/// contour and idx are the indices of the contour and the edge in the part geometry.
	/// </summary>
	public class EdgeNode : TreeNode
	{
		public Arc2d a;
		public ChamferInfo chamfer;
		public int contour;
		public int idx;

		public EdgeNode(Arc2d a, ChamferInfo chamfer, int contour, int idx)
			: base("Edge " + (idx + 1))
		{
			this.a = a;
			this.chamfer = chamfer;
			this.contour = contour;
			this.idx = idx;
		}
	}
}
