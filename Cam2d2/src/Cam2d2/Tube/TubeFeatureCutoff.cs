/*
 * Builds a cutoff that cuts a tube along a plane. The plane passes through the Z axis near Pos,
 * and its Z-axis normal is rotated by Tilt about Y and by Angle about Z. Each body quad the plane
 * crosses adds one segment, and the joined loop can be split into separate stubs between bridges,
 * each with an optional lead-in along Z. WriteLispData turns the cut parts, and any chamfer parts,
 * into point commands. GetChamferGeometries shifts each segment end in z by an amount scaled from
 * the chamfer angle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using devDept.Eyeshot.Entities;


namespace Cam2d2.Tube
{
	/// <summary>
	/// Cutoff (a cutoff for nowdays) is basically a circular geometry, but it has bridges and is straight circle on
	/// surface, i.e. the tube's normal on the cutting point is the normal of the cutting plane.)
	/// </summary>
	public class TubeFeatureCutoff : TubeFeature
	{
		/// <summary>
		/// Tilt is combined with a rotation about Z by Angle to orient the cutting plane; AtEnd
		/// sets the sign of the offset shift, the lead-in direction and the chamfer z direction.
		/// </summary>
		public double Tilt = 0.0;
		public bool AtEnd = true;
		/// <summary>
		/// Bridges only take effect with the OverCut flag, a positive count and a length above
		/// 1e-06; otherwise the loop stays whole.
		/// </summary>
		public int BridgeCount = 0;
		public double BridgeLength = 0.0;
		
		public TubeFeatureCutoff(double pos, double angle, double tilt, bool atend, double leadinLength,
		                         int bridgeCount, double bridgeLength, double chamferDepth, double chamferAngle)
		{
			Pos = pos;
			Angle = angle;
			Tilt = tilt;
			AtEnd = atend;
			LeadinLength = leadinLength;
			BridgeCount = bridgeCount;
			BridgeLength = bridgeLength;
			ChamferDepth = chamferDepth;
			ChamferAngle = chamferAngle;
		}
		public TubeFeatureCutoff() {}
		
		public TubeFeatureCutoff(TubeFeatureCutoff tocopy) : base(tocopy)
		{
			Tilt = tocopy.Tilt;
			AtEnd = tocopy.AtEnd;
			BridgeCount = tocopy.BridgeCount;
			BridgeLength = tocopy.BridgeLength;
		}

		public override List<FeatureGeometry> GetGeometry(EntityTube bodyent, Tube3d bodygeom, out bool closed, GeometryFlags flags, double offset)
		{
			// The bridge-separated parts are flattened in order, so each part's lead-in appears
			// inline before that part's segments.
			List<List<FeatureGeometry>> subpart = GetGeometries(bodyent, bodygeom, out closed, flags, offset);
			List<FeatureGeometry> result = new List<FeatureGeometry>();
			foreach (List<FeatureGeometry> part in subpart)
			{
				result.AddRange(part);
			}
			return result;
		}
		
		public override List<List<FeatureGeometry>> GetGeometries(EntityTube bodyent, Tube3d bodygeom, out bool closed, GeometryFlags flags, double offset)
		{
			closed = true;
			List<FeatureGeometry> wholeGeometry = new List<FeatureGeometry>();
			//collect the whole geometry
			Point3d centerOfHole = new Point3d(0, 0, AtEnd ? Pos - offset : Pos + offset);
			Matrix3d totalRotation = Matrix3d.Rotate(centerOfHole, Vector3d.YAxis, Tilt) *
                            		 Matrix3d.Rotate(centerOfHole, Vector3d.ZAxis, Angle);
			// With Tilt and Angle both zero the normal stays on Z, so the plane is perpendicular
			// to the Z axis.
			Vector3d normal = new Vector3d(0, 0, 1);
			normal.Transform(totalRotation);
			Plane3d cuttingPlane = new Plane3d(centerOfHole, normal);
			
			Line3d quadTrim = null;
			foreach (Quad3d quad in bodygeom.BodyQuads)
			{
				// Each quad crossed by the plane contributes one segment owned by that quad, with
				// order -1.
				if (Intersect3d.QuadPlane(quad, cuttingPlane, ref quadTrim))
				{
					wholeGeometry.Add(new FeatureGeometry(quadTrim.Start, quadTrim.End, quad, -1));
				}
			}
			// If the plane misses every body quad, an empty part list is returned, so there is
			// nothing to cut.
			if (wholeGeometry.Count == 0) {return new List<List<FeatureGeometry>>();}
			// The unordered segments are chained from the first segment's start with a 1e-06
			// tolerance, and only the first resulting chain is kept.
			wholeGeometry = Util.Join3d(wholeGeometry, wholeGeometry[0].Start, 1e-06)[0];
			
			//and split it on bridges...
			List<List<FeatureGeometry>> subpart = SplitForBridges(wholeGeometry, flags);
			subpart = InsertLeadsIfAny(subpart, flags);
			return subpart;
		}

		/// <summary>
		/// Takes every array of geometries and inserts a lead-in(s) if applicable
		/// </summary>
		/// <param name="subparts">geometries to alert</param>
		/// <returns>new geometry array</returns>
		protected List<List<FeatureGeometry>> InsertLeadsIfAny(List<List<FeatureGeometry>> subparts, GeometryFlags flags)
		{
			// Without the CreateLeadIn flag or a lead-in, the same list instance is returned
			// unchanged.
			if (!flags.HasFlag(GeometryFlags.CreateLeadIn) || !HasLeadin()) {return subparts;}
			List<List<FeatureGeometry>> result = new List<List<FeatureGeometry>>();
			// The lead-in starts LeadinLength away from each part's first point along z, upward
			// for AtEnd and downward otherwise: start z 50 and length 3 gives 53 or 47.
			double lenToLeadin = LeadinLength * (AtEnd ? 1 : -1);
			foreach (List<FeatureGeometry> parts in subparts)
			{
				List<FeatureGeometry> resultparts = new List<FeatureGeometry>();
				Point3d secondPoint = parts[0].Start;
				FeatureGeometry leadfg = new FeatureGeometry(new Point3d(secondPoint.x, secondPoint.y, secondPoint.z + lenToLeadin), new Point3d(secondPoint), parts[0].Owner, -1);
				leadfg.IsLead = true;
				resultparts.Add(leadfg);
				resultparts.AddRange(parts);
				result.Add(resultparts);
			}
			return result;
		}
		/// <summary>
		/// Given a list of Geometry, splits it into actually contiguous lines...
		/// </summary>
		protected List<List<FeatureGeometry>> SplitForBridges(List<FeatureGeometry> original, GeometryFlags flags)
		{
			List<List<FeatureGeometry>> result = new List<List<FeatureGeometry>>();
			if (! flags.HasFlag(GeometryFlags.OverCut) || BridgeCount <= 0 || BridgeLength <= 1e-06) //the shared class doesn't know the bridges, so forget bridging if not in overcut mode, we need at least one bridge and one non-bridged stub of the circle...
			{
				result.Add(new List<FeatureGeometry>(original)); //take whole geom
				return result;
			}
			//compute the length of the stub of circle without bridges...
			double originalLength = 0.0;
			foreach (FeatureGeometry fg in original)
			{
				originalLength += fg.Length;
			}
			// Each stub and bridge pair takes an equal share of the loop: a loop 300 long with 3
			// bridges of 10 gives stubs of 90. A stub under 0.0001 returns no parts at all.
			double stubLength = (originalLength / BridgeCount) - BridgeLength;
			if (stubLength < 0.0001) {return new List<List<FeatureGeometry>>();}
			LinkedList<FeatureGeometry> remains = new LinkedList<FeatureGeometry>(original);
			//cut the geometry in two spots, the stublength of original lead to new
			for (int i = 0; i < BridgeCount; i++)
			{
				List<FeatureGeometry> newStub = Munch(remains, stubLength);
				Munch(remains, BridgeLength);
				result.Add(newStub);
			}
			return result;
		}
		
		/// <summary>
		/// Given some 'remains' of geometry, take a list of geometry out of them until lengthS in removed
		/// </summary>
		/// <param name="remains">the remains of a remains operation</param>
		/// <param name="length">the length that should be munched</param>
		/// <returns>the new list of remains</returns>
		private List<FeatureGeometry> Munch(LinkedList<FeatureGeometry> remains, double length)
		{
			// Whole segments shorter than the remaining length are moved into the result. The
			// segment that reaches the length is split there, and its tail stays at the head of
			// remains. For segments of 40 and 60 and a length of 90, the 40 is taken whole and the
			// 60 is split at 50/60.
			List<FeatureGeometry> munch = new List<FeatureGeometry>();
			while (remains.Count > 0)
			{
				double len = remains.First.Value.Length;
				FeatureGeometry fg = remains.First.Value;
				if (len < length)
				{
					munch.Add(fg);
					length -= len;
					remains.RemoveFirst();
				}
				else
				{
					// In this branch len is at least length, so len below 1e-06 means almost
					// nothing is left to take; the segment is left in place instead of dividing by
					// it.
					if (len < 1e-06) {break;}
					double factor = length / len;
					Point3d ciPoint = fg.Eval(factor);
					munch.Add(new FeatureGeometry(fg.Start, ciPoint, fg.Owner, remains.First.Value.Order));
					remains.First.Value = new FeatureGeometry(ciPoint, fg.End, fg.Owner, fg.Order);
					break;
				}
			}
			return munch;
		}
		
		public override bool EditParams(EntityTube tube)
		{
			// Returns true only when the dialog, which is given this feature, closes with OK.
			using (CutoffForm form = new CutoffForm(this)) 
			{
				if (form.ShowDialog() == DialogResult.OK)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}
		public override void WriteToXml(DIGWriterData wd, ref XmlNode where)
		{
			// Cutoff fields are written before the base fields. On reading, missing AtEnd,
			// BridgeCount and BridgeLength fall back to true, 0 and 0.0.
			wd.WriteReal(where, "Tilt", Tilt);
			wd.WriteBool(where, "AtEnd", AtEnd);
			wd.WriteInteger(where, "BridgeCount", BridgeCount);
			wd.WriteReal(where, "BridgeLength", BridgeLength);
			base.WriteToXml(wd, ref where);
		}
		
		public override void ReadFromXML(DIGReaderData rd, XmlNode where)
		{
			Tilt = rd.ReadReal(where, "Tilt");
			AtEnd = rd.ReadBool(where, "AtEnd", true);
			BridgeCount = rd.ReadInteger(where, "BridgeCount", 0);
			BridgeLength = rd.ReadReal(where, "BridgeLength", 0.0);
			base.ReadFromXML(rd, where);
		}
		
		public override TubeFeature Copy()
		{
			return new TubeFeatureCutoff(this);
		}
		
		internal override void WriteLispData(System.IO.TextWriter sw, int indent, Machine2 machine, Material2 material, EntityTube bodyent, Tube3d bodygeom)
		{
			bool hasChamfer = HasChamfer();
			bool closed = true;

			// Cut parts are requested with a lead-in, tool offset and overcut, so bridges split
			// them; the offset is minus half the tool diameter.
			List<List<FeatureGeometry>> fgeomByParts = GetGeometries(bodyent, bodygeom, out closed, GeometryFlags.CreateLeadIn | GeometryFlags.ToolOffset | GeometryFlags.OverCut, - machine.ToolDiameter * 0.5);
			List<List<FeatureGeometry>> fgeom = null;
			List<List<Line3d>> newVecs = null;
			if (hasChamfer) 
			{ 
				// Chamfer parts get no lead-in. ReverseChamfer is requested when the feature also
				// has a straight cut, and each chamfer part is matched to a cut part by the index
				// cIdx.
				GeometryFlags gflag = GeometryFlags.ToolOffset | GeometryFlags.OverCut;
				if (HasStraightCut(GeometryFlags.None)) {gflag |= GeometryFlags.ReverseChamfer;}
				GetChamferGeometries(bodyent, bodygeom, out newVecs, out fgeom, - machine.ToolDiameter * 0.5, gflag); 
			}
			bool isFirst = true;
			int cIdx = 0;
			foreach (List<FeatureGeometry> flist in fgeomByParts)
			{
				bool hasLeadin;
				List<Point3d> points =  Util.GeometriesToPoints(flist, out hasLeadin);
				// Every part after the first begins by going to clearance, so the gap between
				// parts is crossed there.
				if (!isFirst)
				{
					ProcessForm2.WriteCommand(sw, indent + 1, "goto_clearance", false);
				}

				//first points go to clearance height, not pierce height
				ProcessForm2.WriteCommand(sw, indent, "first_clear", false, Angle, Pos, Piercing, LeadinLength, (int)this.Quality + 1, hasLeadin, HasChamfer());
				foreach (Point3d p in points)
				{
					// Each point is written as its polar angle around Z and its z. The tube
					// direction at the matching tube point is rotated a quarter turn about Z and
					// written negated, in z, x, y order.
					double cangle = Point2d.Origo.Angle(new Point2d(p.x, p.y));
					Point3d onTube = bodyent.GetPointOnTube(cangle, p.z);
					Vector3d dir = GetDir(onTube, bodyent);
					Matrix3d rot1 = Matrix3d.Rotate(Point3d.Origo, Vector3d.ZAxis, Math.PI * 0.5);
					dir.Transform(rot1);
					ProcessForm2.WriteCommand(sw, indent + 1, "add_point", false, cangle, p.z, - dir.z, - dir.x, - dir.y);
				}
				if (hasChamfer)
				{
					// Chamfer directions come from the chamfer lines rather than from GetDir, one
					// line taken per point in order.
					List<FeatureGeometry> chamferfg = fgeom[cIdx];
					List<Line3d> chamferln = newVecs[cIdx];
					++cIdx;
					bool hasLeadin_;

					points =  Util.GeometriesToPoints(chamferfg, out hasLeadin_);
					int c = 0;
					foreach (Point3d p in points)
					{
						double cangle = Point2d.Origo.Angle(new Point2d(p.x, p.y));
						bodyent.GetPointOnTube(cangle, p.z);
						Vector3d dir = chamferln[c++].Direction;
						dir.Normalize();
						Matrix3d rot1 = Matrix3d.Rotate(Point3d.Origo, Vector3d.ZAxis, Math.PI * 0.5);
						dir.Transform(rot1);
						ProcessForm2.WriteCommand(sw, indent + 1, "add_point", false, cangle, p.z, - dir.z, - dir.x, - dir.y);
					}
				}
				isFirst = false;
			}
			ProcessForm2.WriteCommand(sw, indent + 1, "goto_clearance");
			
		}
		
		public override DALVEREX.Genamo.Vector3d GetDir(DALVEREX.Genamo.Point3d pos, EntityTube tube)
		{
			// Points from the axis point at z Pos out to pos, normalized, so any z difference from
			// Pos tilts the direction.
			Vector3d dir = new Vector3d(pos - new Point3d(0, 0, Pos));
			dir.Normalize();
			return dir;
		}
		
		public override void CalcDirVectors(EntityTube tube, List<Line3d> target, List<FeatureGeometry> fgeom, double veclen)
		{
			Point3d center = new Point3d(0, 0, Pos);
			// Adds one line of length veclen at each segment start, pointing away from the axis
			// point at z Pos; lead segments point straight out from the axis at their own z
			// instead.
			for (int i = 0; i < fgeom.Count; i++)
			{
				FeatureGeometry geom = fgeom[i];
				Vector3d dir = geom.Start - center;
				if (geom.IsLead)
				{
					dir = geom.Start - new Point3d(0, 0, geom.Start.z);
				}
				
				dir.Length = veclen;
				target.Add(new Line3d(geom.Start, geom.Start + dir));
				// When a segment starts more than 0.01 from the previous end, a second line is
				// added at that previous end.
				if (i > 0 && geom.Start.Distance(fgeom[i - 1].End) > 0.01)
				{
					Point3d pos = fgeom[i - 1].End;
					dir = pos - center;
					dir.Length = veclen;
					target.Add(new Line3d(pos, pos + dir));
				}
			}
			
			// A final line at the last end closes the list.
			Point3d lastPoint = fgeom[fgeom.Count - 1].End;
			Vector3d lastDir = lastPoint - center;

			lastDir.Length = veclen;
			target.Add(new Line3d(lastPoint, lastPoint + lastDir));
			
			
		}
		
		public override void GetChamferGeometries(EntityTube tubeEntity, Tube3d tube3d, out List<List<Line3d>> newDirVectors, out List<List<FeatureGeometry>> newFeatureGeoms,  double toolOffset = 0.0, GeometryFlags flags = GeometryFlags.None)
		{
			bool trash;
			// Geometry uses the caller's flags and offset. dirvectors holds one GetDir vector per
			// segment start plus one for each part's last end, so it has one more entry than the
			// part has segments.
			List<List<FeatureGeometry>> fgeom = GetGeometries(tubeEntity, tube3d, out trash, flags, toolOffset);
			List<List<Vector3d>> dirvectors = new List<List<Vector3d>>();
			foreach (List<FeatureGeometry> flist in fgeom)
			{
				List<Vector3d> vlist = new List<Vector3d>();
				dirvectors.Add(vlist);
				foreach (FeatureGeometry fg in flist)
				{
					vlist.Add(GetDir(fg.Start, tubeEntity));
				}
				vlist.Add(GetDir(flist[flist.Count - 1].End, tubeEntity));
			}
			/*
			 * process:
			 * make a line from inner to the depth and angle of chamfer. (just lix it down)
			 * make a vector (FeatureGeometry) for each piece, representing the
			 * chamfer movement, i.e. from a point to the corresponding chamfer point in a direction.
			 */
			double mulz = AtEnd ? 1 : -1;
			// Full z shift for the whole chamfer angle: depth times the tangent of the angle,
			// signed by AtEnd; depth 2 at an angle of pi/4 gives 2, or -2 when not at the end.
			double totalIncrement = ChamferDepth * Math.Tan(ChamferAngle) * mulz;
			newFeatureGeoms = new List<List<FeatureGeometry>>();
			// A unit vector in the XZ plane, tilted by ChamferAngle and scaled to depth over
			// cosine so its x part equals ChamferDepth; it is rotated below to each point's polar
			// angle.
			Vector3d incVector = new Vector3d(Math.Cos(ChamferAngle), 0, Math.Sin(ChamferAngle) * - mulz);
			incVector.Length = ChamferDepth / Math.Cos(ChamferAngle);
			newDirVectors = new List<List<Line3d>>();
			FeatureGeometry last = null;
			int idx = 0;
			foreach (List<FeatureGeometry> flist in fgeom)
			{
				//tehse are the resualts..
				List<FeatureGeometry> resl = new List<FeatureGeometry>();
				List<Line3d> resv = new List<Line3d>();
				newFeatureGeoms.Add(resl);
				newDirVectors.Add(resv);
				List<Vector3d> origV = dirvectors[idx++];
				// this loop is fro each piece...
				
				//TO decide position ON tube we need to calculate the angle of the start point of the angle...
				int cnt = 0;
				foreach (FeatureGeometry fg in flist)
				{
					Vector3d toLine4line1 = new Vector3d(incVector);
					toLine4line1.Transform(Matrix3d.Rotate(Point3d.Origo, Vector3d.ZAxis, (Point2d.Origo.Angle(new Point2d(fg.Start.x, fg.Start.y)))));
					Vector3d toLine4line2 = new Vector3d(incVector);
					toLine4line2.Transform(Matrix3d.Rotate(Point3d.Origo, Vector3d.ZAxis,(Point2d.Origo.Angle(new Point2d(fg.End.x, fg.End.y)))));
					Vector3d vec1 = origV[cnt];
					Vector3d vec2 = origV[cnt+1];
					++cnt;
					FeatureGeometry newfg = new FeatureGeometry(fg);
					// The angle between the rotated chamfer vector and the tube direction, divided
					// by ChamferAngle, scales the shift: a ratio of 1 moves that end by minus the
					// full totalIncrement.
					double sangle = toLine4line1.Angle(vec1) / ChamferAngle;
					double eangle = toLine4line2.Angle(vec2) / ChamferAngle;
					newfg.Start.z -= totalIncrement * sangle;
					newfg.End.z -= totalIncrement * (eangle);
					resl.Add(newfg);
					resv.Add(new Line3d(newfg.Start, newfg.Start + toLine4line1));
					// Keeps the part's final segment so a closing chamfer line can be added at its
					// end.
					last = newfg;
					newfg.v1 = new Vector3d(toLine4line1);
					newfg.v2 = new Vector3d(toLine4line2);
				}
				Vector3d toLine4line3 = new Vector3d(incVector);
				toLine4line3.Transform(Matrix3d.Rotate(Point3d.Origo, Vector3d.ZAxis,(Point2d.Origo.Angle(new Point2d(last.End.x, last.End.y)))));
				resv.Add(new Line3d(last.End, last.End + toLine4line3));
			}
			// Only when ReverseChamfer is set and a straight cut exists, each part's lines and
			// segments are reversed in order, and each segment is also reversed in direction.
			if (flags.HasFlag(GeometryFlags.ReverseChamfer) && HasStraightCut(flags))
			{
				foreach (List<Line3d> l3ds in newDirVectors)
				{
					l3ds.Reverse();
				}
				foreach (List<FeatureGeometry> fgs in newFeatureGeoms)
				{
					fgs.Reverse();
					foreach (FeatureGeometry fg in fgs)
					{
						fg.Reverse();
					}
				}
			}
		}
		
		public override void GetChamferGeometry(EntityTube tubeEntity, Tube3d tube3d, out List<Line3d> newDirVectors, out List<FeatureGeometry> newFeatureGeoms, double toolOffset = 0.0, GeometryFlags flags = GeometryFlags.None)
		{
			List<List<Line3d>> newDirs;
			List<List<FeatureGeometry>> newFGs;
			// The per-part chamfer results are flattened into single lists in part order.
			GetChamferGeometries(tubeEntity, tube3d, out newDirs, out newFGs, toolOffset, flags);
			newDirVectors = new List<Line3d>();
			newFeatureGeoms = new List<FeatureGeometry>();
			foreach (List<Line3d> dirset in newDirs)
			{
				newDirVectors.AddRange(dirset);
			}
			foreach (List<FeatureGeometry> gmset in newFGs)
			{
				newFeatureGeoms.AddRange(gmset);
			}
		}
	}
}
