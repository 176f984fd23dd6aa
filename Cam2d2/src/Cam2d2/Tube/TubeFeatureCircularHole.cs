/*
 * Defines a circular hole on a tube: the radius-based constructor passes the base hole a polygon
 * made from a circle of that radius centred at the origin and also keeps the radius. Copying and
 * XML reading and writing call the base class first and then handle Radius.
 */
using System.Windows.Forms;
using System.Xml;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using devDept.Eyeshot.Entities;

namespace Cam2d2.Tube
{
	/// <summary>
	/// Holes on tubes equals circles in 3+2 world. Should probably not use 2d circle.. well, let's try to see.
	/// </summary>
	public class TubeFeatureCircularHole : TubeFeatureHole
	{
		/// <summary>
		/// Zero unless set by the radius or copy constructor or by ReadFromXML; the parameterless
		/// constructor leaves it at zero.
		/// </summary>
		public double Radius = 0.0;
		
		public TubeFeatureCircularHole()
		{
		}
		
		public TubeFeatureCircularHole(TubeFeatureCircularHole tf) : base(tf)
		{
			Radius = tf.Radius;
		}
		
		public TubeFeatureCircularHole(double radius, double pos, double angle, double longitude_tilt, double latitude_tilt, double chamfer_depth, double chamfer_angle)
			: base((new Circle2d(Point2d.Origo, radius)).ToPoly(), pos, angle, longitude_tilt, latitude_tilt, chamfer_depth, chamfer_angle)
		{
			Radius = radius;
		}
		
		public override void WriteToXml(DIGWriterData wd, ref XmlNode where)
		{
			base.WriteToXml(wd, ref where);
			wd.WriteReal(where, "Radius", Radius);
		}
		
		public override void ReadFromXML(DIGReaderData rd, XmlNode where)
		{
			base.ReadFromXML(rd, where);
			Radius = rd.ReadReal(where, "Radius");
		}
		
		public override TubeFeature Copy()
		{
			return new TubeFeatureCircularHole(this);
		}
	}
}
