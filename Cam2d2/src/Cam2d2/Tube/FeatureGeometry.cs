using DALVEREX.Genamo;

namespace Cam2d2.Tube
{
	/// <summary>
	/// One straight piece of a tube feature's toolpath: a 3D segment on the tube surface, the
	/// quad of the tube mesh it lies on and its place in the path (-1 for pieces made by
	/// trimming or leads).
	/// </summary>
	public class FeatureGeometry : Line3d
	{
		public Quad3d Owner;
		public int Order = -1;
		public bool IsLead;
		/// <summary>
		/// Tool directions at the start and end, blended along the segment; null when the
		/// direction is taken from the tube at each point.
		/// </summary>
		public Vector3d v1, v2;

		public FeatureGeometry(Point3d start, Point3d end)
			: base(start, end)
		{
		}

		public FeatureGeometry(Point3d start, Point3d end, Quad3d owner, int order)
			: base(start, end)
		{
			Owner = owner;
			Order = order;
		}

		public FeatureGeometry(FeatureGeometry tocopy)
			: base(tocopy)
		{
			Owner = tocopy.Owner;
			Order = tocopy.Order;
			IsLead = tocopy.IsLead;
			if (tocopy.v1 != null)
				v1 = new Vector3d(tocopy.v1);
			if (tocopy.v2 != null)
				v2 = new Vector3d(tocopy.v2);
		}
	}
}
