/*
 * A 3D point that also carries a name, an integer id, a direction vector (default +Z) and a
 * probe-direction flag; transforming it moves the point and turns its vector together.
 */
using System.Xml.Linq;
using devDept.Geometry;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
namespace Cam2d2.Bev5xV2
{
	public class DataPoint : Point3D
	{
		public string name = ad.ajm.dkb();
		public int id = -1;
		public Vector3D vec = new Vector3D(0, 0, 1);
		public bool ProbeDirection = true;

		public DataPoint(double x, double y, double z, string name, int id)
			: base(x, y, z)
		{
			this.name = name;
			this.id = id;
		}

		public DataPoint(DataPoint d)
		{
			X = d.X;
			Y = d.Y;
			Z = d.Z;
			name = d.name;
			// The vector is cloned so that a copy can be transformed or negated without changing
			// the source point's vector.
			vec = (Vector3D)d.vec.Clone();
			ProbeDirection = d.ProbeDirection;
		}

		public double Length
		{
			get { return vec.Length; }
			set { vec.Length = value; }
		}

		public override void TransformBy(Transformation xform)
		{
			base.TransformBy(xform);
			// The vector gets the same transformation as the point, so the direction stays
			// attached to the point after a move or rotation.
			vec.TransformBy(xform);
		}

		public override string ToString()
		{
			return name;
		}
	}
}
