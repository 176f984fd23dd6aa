/*
 * Holds the settings for one head as settable properties: a name, a rotation position that starts
 * at the origin, an axis, several switches and a display color.
 */
using DALVEREX.Genamo;

namespace Cam2d2
{
    public class HeadDefinitionUnit
	{
		public string Name
		{
			get;
			set;
		}
		public Point3d RotationPos
		{
			get;
			set;
		} = Point3d.Origo;
		public HeadAxis Axis
		{
			get;
			set;
		}
		public bool PosRot
		{
			get;
			set;
		}
		public bool CutOn
		{
			get;
			set;
		}
		public bool NoCollision
		{
			get;
			set;
		}
		public bool Jet
		{
			get;
			set;
		}
		public bool Simulate
		{
			get;
			set;
		}
		public System.Drawing.Color Color
		{
			get;
			set;
		}
		public bool Linear1
		{
			get;
			set;
		}
		public bool Rotation1
		{
			get;
			set;
		}
	}
}
