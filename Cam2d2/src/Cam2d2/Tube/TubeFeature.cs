/*
 * Holds the settings shared by every tube cutting feature and the rules built on them: thresholds
 * that decide whether a lead-in or chamfer exists, XML saving and loading of those settings, and
 * conversion of a feature's path into polar points. Subclasses supply the geometry through
 * GetGeometry and GetChamferGeometry. The plural helpers GetGeometries and GetChamferGeometries,
 * and GetPolarPoints, call back into those overrides. Reading and writing must use the same keys
 * in the same meaning, since ReadFromXML falls back to defaults for any missing key.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using DALVEREX.Genamo;

using DALVEREX.DORROTRA;

namespace Cam2d2.Tube
{
	public abstract class TubeFeature
	{
		public string Username = ad.ajm.dkb();
		public Quality Quality = Quality.Medium;
		public PiercingType Piercing = PiercingType.Stationary;

		public double Overcut = 0;
		public double Pos = 0;
		public double Angle = 0;
		public double CutStart = 0;
		public double CutLength = 0;
		public double LeadinLength = 0;

		public double ChamferDepth = 0;
		public double ChamferAngle = 0;

		public bool DoStraightCut = true;

		public abstract List<FeatureGeometry> GetGeometry( EntityTube bodyent, Tube3d bodygeom, out bool closed, GeometryFlags flags, double offset = 0.0 );

		public abstract bool EditParams( EntityTube tube );

		public abstract TubeFeature Copy();

		internal abstract void WriteLispData( System.IO.TextWriter sw, int indent, Machine2 machine, Material2 material, EntityTube bodyent, Tube3d bodygeom );

		public TubeFeature() { }
		/// <summary>
		/// Copies every settings field, so a subclass Copy can start from this and only add its own
		/// fields.
		/// </summary>
		public TubeFeature(TubeFeature tf)
		{
			Username = tf.Username;
			Quality = tf.Quality;
			Overcut= tf.Overcut;
			CutStart = tf.CutStart;
			CutLength = tf.CutLength;
			Piercing = tf.Piercing;
			LeadinLength = tf.LeadinLength;
			Pos = tf.Pos;
			Angle = tf.Angle;
			ChamferDepth = tf.ChamferDepth;
			ChamferAngle = tf.ChamferAngle;
			DoStraightCut = tf.DoStraightCut;
		}

		public bool HasLeadin()
		{
			// Values at or below 0.001 count as no lead-in, so tiny rounding leftovers do not
			// produce one.
			return LeadinLength > 0.001;
		}

		public bool HasChamfer()
		{
			// Both values must exceed 0.001; a depth without an angle, or the reverse, means no
			// chamfer.
			return ((ChamferDepth > 0.001) && (ChamferAngle > 0.001));
		}


		public bool HasStraightCut(GeometryFlags flags)
		{
			// This flag forces a straight cut even when DoStraightCut is false.
			if (flags.HasFlag( GeometryFlags.IgnoreNoStraightCutFlag))
			{
				return true;
			}
			return DoStraightCut;
		}

		public override string ToString()
		{
			return Username;
		}

		public virtual void WriteToXml(DIGWriterData wd, ref XmlNode where)
		{
			// The first matching type check decides the type tag written, so a type that passes
			// several checks gets the earliest one; a type matching none gets a message box and no
			// tag, but its fields are still written below.
			if (this is TubeFeatureCircularHole)
				wd.WriteString(where, ad.ajm.dny(), ad.ajm.jde());
			else if(this is TubeFeatureHole)
				wd.WriteString(where, ad.ajm.dny(), ad.ajm.jdf());
			else if(this is TubeFeatureWrap)
				wd.WriteString(where, ad.ajm.dny(), ad.ajm.jdg());
			else if (this is TubeFeatureCylindricalCutoff)
				wd.WriteString(where, ad.ajm.dny(), ad.ajm.jdh());
			else if(this is TubeFeatureCutoff)
				wd.WriteString(where, ad.ajm.dny(), ad.ajm.jdi());
			else 
				MessageBox.Show(ad.ajm.jdj() + GetType().UnderlyingSystemType.Name);

			wd.WriteString(where, ad.ajm.jdk(), Username);
			wd.WriteReal(where, ad.ajm.jdl(), Pos);
			wd.WriteReal(where, ad.ajm.jdm(), Angle);
			wd.WriteReal(where, ad.ajm.jdn(), CutStart);
			wd.WriteReal(where, ad.ajm.jdo(), CutLength);
			wd.WriteReal(where, ad.ajm.jdp(), LeadinLength);
			wd.WriteInteger(where, ad.ajm.jdq(), (int)Piercing);
			wd.WriteInteger(where, ad.ajm.jdr(), (int)Quality);
			wd.WriteReal(where, ad.ajm.jds(), Overcut);
			wd.WriteReal(where, "real_overcutdistance", LeadinLength);
			wd.WriteReal(where, ad.ajm.jdt(), ChamferAngle);
			wd.WriteReal(where, ad.ajm.jdu(), ChamferDepth);
			wd.WriteBool(where, ad.ajm.jdv(), DoStraightCut);
		}

		public virtual void ReadFromXML(DIGReaderData rd, XmlNode where)
		{
			Username = rd.ReadString(where, ad.ajm.jdk(), ad.ajm.dkb());
			// When a key is absent, Piercing falls back to Direct and CutLength to 1. These
			// defaults differ from the field initialisers, while the chamfer values keep whatever
			// they held before the call.
			Pos = rd.ReadReal(where, ad.ajm.jdl(), 0);
			Angle = rd.ReadReal(where, ad.ajm.jdm(), 0);
			CutStart = rd.ReadReal(where, ad.ajm.jdn(), 0);
			CutLength = rd.ReadReal(where, ad.ajm.jdo(), 1);
			LeadinLength = rd.ReadReal(where, ad.ajm.jdp(), 0);
			Piercing = (PiercingType)rd.ReadInteger(where, ad.ajm.jdq(), (int)PiercingType.Direct);
			Quality = (Quality)rd.ReadInteger(where, ad.ajm.jdr(), (int)Quality.Medium);
			Overcut = rd.ReadReal(where, ad.ajm.jds(), 0);
			// Reads the same "real_overcutdistance" key that WriteToXml fills from LeadinLength,
			// so it replaces the value read just above; when that key is absent, the value
			// read from the earlier key is kept.
			LeadinLength = rd.ReadReal(where, "real_overcutdistance", LeadinLength);
			ChamferAngle = rd.ReadReal(where, ad.ajm.jdt(), ChamferAngle);
			ChamferDepth = rd.ReadReal(where, ad.ajm.jdu(), ChamferDepth);
			DoStraightCut = rd.ReadBool(where, ad.ajm.jdv(), true);
		}

		public virtual void CalcDirVectors(EntityTube tube, List<Line3d> target, List<FeatureGeometry> fgeom, double veclen)
		{
			// do nothing
		}

		/// <summary>
		/// The base returns null, so GetDir below yields null for segments without stored vectors
		/// unless a subclass overrides this.
		/// </summary>
		public virtual Vector3d GetDir(Point3d pos, EntityTube tube)
		{
			return null;
		}

		public Vector3d GetDir(FeatureGeometry f, double par, EntityTube tube)
		{
			Point3d pos = f.Eval(par);
			// With stored end vectors the direction is interpolated linearly. For example, par 0.5
			// gives the midpoint of v1 and v2, and par 0 gives v1.
			if (f.v1 == null)
			{
				return GetDir(pos, tube);
			}
			else
			{
				return f.v1 + par * (f.v2 - f.v1 );
			}
		}

		PolarPoint3d GetPolarPoint( Point3d p )
		{
			// Uses only x and y for the angle and radius about the origin and keeps z, so (3, 4,
			// 7) gets radius 5 and height 7.
			PolarPoint3d pp = new PolarPoint3d(Point2d.Origo.Angle(new Point2d(p.x, p.y)), Point2d.Origo.Distance(new Point2d(p.x, p.y)), p.z);
			return pp;
		}

		protected List<PolarPoint3d> GetPolarPoints(EntityTube bodyent, Tube3d bodygeom, GeometryFlags flags, double offset)
		{
			bool closed;
			var geom = GetGeometry(bodyent, bodygeom, out closed, flags, offset);
			if (geom == null) return null;

			List<PolarPoint3d> polarPoints = new List<PolarPoint3d>();
			// Takes the first segment's start, then each segment's end. This assumes the segments
			// chain end to start, giving n+1 points for n segments and an empty list for no
			// segments; a null geometry is passed on as null.
			if ( geom.Count > 0)
			{
				polarPoints.Add(GetPolarPoint(geom[0].Start));
				foreach (var line in geom)
				{
					polarPoints.Add(GetPolarPoint(line.End));
				}
			}
			return polarPoints;
		}

        public virtual void GetChamferGeometry(
            EntityTube tubeEntity, Tube3d tube3d, out List<Line3d> newDirVectors, 
            out List<FeatureGeometry> newFeatureGeoms, double toolOffset = 0, 
            GeometryFlags flags = GeometryFlags.None)
		{
			// Subclasses that support chamfers must override this; otherwise GetChamferGeometries
			// fails too.
			throw new Exception("unknown  GetChamferGeometry for tube feature " + GetType().ToString());
		}

        public virtual void GetChamferGeometries(EntityTube tubeEntity, Tube3d tube3d, 
            out List<List<Line3d>> newDirVectors, out List<List<FeatureGeometry>> newFeatureGeoms, 
            double toolOffset = 0, GeometryFlags flags = GeometryFlags.None)
		{
			// Without a straight cut the chamfer path is requested with a lead-in added to the
			// caller's flags.
			if (!HasStraightCut(flags))
				flags |= GeometryFlags.CreateLeadIn;

			List<Line3d> newDirVectors1;
			List<FeatureGeometry> newFeatureGeoms1;
            GetChamferGeometry(tubeEntity, tube3d, out newDirVectors1, out newFeatureGeoms1, toolOffset, flags);

			newDirVectors = new List<List<Line3d>>();
			newFeatureGeoms = new List<List<FeatureGeometry>>();

			// Each result is wrapped as the single entry of its outer list, so callers handle
			// single-path and multi-path features alike.
			newDirVectors.Add( newDirVectors1);
			newFeatureGeoms.Add( newFeatureGeoms1);
		}

		public virtual List<List<FeatureGeometry>> GetGeometries( EntityTube bodyent, Tube3d bodygeom, out bool closed, GeometryFlags flags, double offset)
		{
			// Yields one entry holding GetGeometry's result, even when that result is null.
			return new List<List<FeatureGeometry>>() { GetGeometry(bodyent, bodygeom, out closed, flags, offset) };
		}

	}
}
