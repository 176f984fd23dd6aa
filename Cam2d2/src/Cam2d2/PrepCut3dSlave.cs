/*
 * Places a copy of a master 3D cut by a 3D matrix. Start and end points come from the master's
 * points moved by that matrix, and the region comes from the master's region moved by the matrix's
 * 2D part, plus any rapid polyline. Lisp output is handed to the master, along with this matrix,
 * the rapid and this object's position in the current operations. XML stores a master index
 * through a shared static field instead of the master itself.
 */
using System;
using System.IO;

using SC = System.Collections;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System.Xml;

namespace Cam2d2
{
	public class PrepCut3dSlave : PrepBase
	{
		/// <summary>
		/// Static, so every instance shares it: each ReadFromXml overwrites it, and WriteToXml
		/// writes whatever value it holds at that moment.
		/// </summary>
		internal static int XmlMasterIndex = -1;
		public PrepCut3dSlave(Matrix3d m, PrepCut3d master)
		{
			Matrix = new Matrix3d(m);
			Master = master;
		}

		public PrepCut3dSlave() { }
		
		public override string TypeString
		{
			get { return "Cut3D (Slave)"; }
		}

		private Matrix3d mMatrix;
		public Matrix3d Matrix
		{
			get { return mMatrix; }
			set { mMatrix = value; }
		}

		private PrepCut3d mMaster;
		public PrepCut3d Master
		{
			get
			{
				return mMaster;
			}
			set
			{
				mMaster = value;
			}
		}

		public Poly3d Rapid;
		public double RapidPos = -1;

		/// <summary>
		/// Only the rapid polyline is mirrored about the Y axis through the origin; Matrix is left
		/// as is.
		/// </summary>
		internal override void ApplyMirrorY()
		{
			Matrix3d mtxr;

			mtxr = Matrix3d.Mirror(Point3d.Origo, Vector3d.YAxis);

			if (Rapid != null)
			{
				Rapid.Transform(mtxr);
			}
		}

		public override Point2d CutStart
		{
			get
			{
				// The master's 2D point is lifted to z = 0 so the 3D matrix can move it, then z is
				// dropped.
				Point3d pt = new Point3d(Master.CutStart.x, Master.CutStart.y, 0);
				pt.Transform(Matrix);

				return new Point2d(pt.x, pt.y); /* Yes, this is on purpose */
			}
		}

		public override Point2d PrepStart
		{
			get { return (Rapid != null) ? new Point2d(Rapid.Start.x, Rapid.Start.y) : CutStart; }
		}

		public override Point2d CutEnd
		{
			get
			{
				Point3d pt = new Point3d(Master.CutEnd.x, Master.CutEnd.y, 0);
				pt.Transform(Matrix);

				return new Point2d(pt.x, pt.y); /* Yes, this is on purpose */
			}
		}

		public override Region2d ToRegion()
		{
			Region2d Reg2;
			Matrix2d mtx;

			// The rapid is added after the transform, so Matrix is not applied to it.
			Reg2 = Master.ToRegion(false);

			mtx = Matrix.AsMatrix2d();

			Reg2.Transform(mtx);

			if (Rapid != null)
			{
				Reg2.AddRaw(Rapid.ToPoly2d());
			}

			return Reg2;
		}

		internal override void WriteLispData(StringWriter sw, int indent, Machine2 mac, Material2 mat, out double maxslope, ProcessSettings procSet, Matrix2d mtx)
		{
			int ind = procSet.CurrentOperations.IndexOf(this);

			Master.WriteLispData(sw, indent, mac, mat, out maxslope, procSet, Matrix, Rapid, ind);
		}

		public override PrepBase Copy()
		{
			// The copy shares the same Master; Rapid and RapidPos are not carried over.
			return new PrepCut3dSlave(Matrix, Master);
		}

		public override void WriteToXml(DIGWriterData wd, ref XmlNode where)
		{
			wd.WriteInteger(where, "masterindex", XmlMasterIndex);
			wd.WriteMatrix3d(where, "matrix", Matrix);
			wd.WriteReal(where, "rapidpos", RapidPos);
			PrepCut3d.WriteRapidPoly(Rapid, wd, where);
		}

		public override void ReadFromXml(DIGReaderData rd, XmlNode where)
		{
			XmlMasterIndex = rd.ReadInteger(where, "masterindex", -1);
			Matrix = rd.ReadMatrix3d(where, "matrix");
			// A missing value reads as 0, although a new instance starts at -1.
			RapidPos = rd.ReadReal(where, "rapidpos", 0);
			Rapid = PrepCut3d.ReadRapidPoly(rd, where);
		}
	}
}
