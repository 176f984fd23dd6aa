using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.Genamo;

namespace Cam2d2.Tube
{
	/// <summary>
	/// Flattens a hole outline lying across several tube faces into one 2D polygon on the XY plane,
	/// offsets it outwards and wraps the result as a tube feature.
	/// </summary>
	public static class FeatureOffset
	{
		/*
		We want to rotate the actual thing to get the input feature laying on the XY plane.
		*/

		private static Point3d ComputeBasePoint(TubeFeatureHole hole, Dictionary<Quad3d, MappedQuad> quadMap)
		{
			// The ray starts on the tube axis at the hole position and runs 10000 units out along
			// the hole angle, far enough to leave any quad it can hit.
			Line3d startDir = new Line3d(new Point3d(0, 0, hole.Pos), new Point3d(Math.Cos(hole.Angle) * 10000, 
			                                                                    Math.Sin(hole.Angle) * 10000, 
			                                                                    hole.Pos));
			foreach (KeyValuePair<Quad3d, MappedQuad> kvp in quadMap)
			{
				Point3d interSect = null;
				// The first quad the ray crosses wins, and its base point is stored so that later
				// transforms move it together with the geometry.
				if (Intersect3d.QuadSegment2(kvp.Key, startDir, out interSect))
				{
					kvp.Value.BasePoint = new Point3d(interSect);
					return kvp.Value.BasePoint;
				}
				
			}
			throw new Exception("Unable to find start point in geometry piece");
		}
		
		/// <summary>
		/// A copy of one owning quad and its contour segments, so transforms never touch the
		/// caller's quads or geometry.
		/// </summary>
		private class MappedQuad
		{
			public Quad3d TransformedQuad;
			public Point3d BasePoint;
			
			public List<FeatureGeometry> TransformedGeometries = new List<FeatureGeometry>();

			
			public void Transform(Matrix3d mat)
			{
				TransformedQuad.Transform(mat);
				foreach (FeatureGeometry fg in TransformedGeometries)
				{
					fg.Transform(mat);
				}
				if (BasePoint != null)
				{
					BasePoint.Transform(mat);
				}
			}
			
			public override string ToString()
			{
				return "Transformed geometries count" + TransformedGeometries.Count.ToString() + " Transformerd quad normal: " + TransformedQuad.Normal.ToString();
			}
			
		}
		
		/// <summary>
		/// A sentinel order value set only for the duration of Offset, and it must not collide with
		/// real order numbers.
		/// </summary>
		private const int magicOrder = -1234567; //a magic number to indetify the starting geometry that would otherwise be confused with the first one because of the lead-in geometry.
		
		public static TubeFeatureWrap Offset(TubeFeatureHole hole, List<FeatureGeometry> geom, Tube3d tube3d, double offsetDistance, bool reverseOutput)
		{
			int idxStart=0;
			if (geom[0].IsLead) {idxStart = 1;}
			// Index 0 is skipped when it is a lead-in, so the marked piece is the first real
			// contour segment.
			int oldOrder = geom[idxStart].Order;
			// Offset throws on several paths, so the finally block below always puts the original
			// order back, and the caller's list comes out with its numbering unchanged.
			geom[idxStart].Order = magicOrder; //replace the order of first geom piece so we can find it again
			try
			{
				// The contour must close: the first non-lead start has to meet the last end within
				// 1e-06, or the joined 2D polygon would not be a single closed loop.
				if (geom[idxStart].Start.Distance(geom[geom.Count - 1].End) > 1e-06) //if they don't match the input is probably inconsistent
				{
					throw new Exception("Geometry is inconsistent. Are you sure you have included all feature geometries?");
				}
				// The quads come back in CCW order around the tube axis, and To2d relies on that
				// order to unfold them one after another.
				var order = GetSortedQuads(hole, geom, tube3d);
				var orderedCopy = CreateQuadMap(order, geom); //Create geometry referencing quads instead of order number. It will be easier to sort...
				// The base point is taken before flattening because the ray from the axis is
				// defined in tube coordinates; To2d then moves it along with its quad.
				Point3d baseP = ComputeBasePoint(hole, orderedCopy);
				To2d(order, orderedCopy);
				Poly2d offsetPoly = GetOffset2dPoly(orderedCopy, offsetDistance);
				if (reverseOutput)
				{
					offsetPoly.Reverse();
				}
				return new TubeFeatureWrap(offsetPoly, hole.Pos, hole.Angle, new Point2d(baseP.x, baseP.y), false, 0.1);
			}
			finally
			{
				geom[idxStart].Order = oldOrder;
			}
		}
		
		private static Poly2d GetOffset2dPoly(Dictionary<Quad3d, MappedQuad> quadMap, double dist)
		{
			Poly2d poly = Get2dPoly(quadMap);
			poly.Direction = Direction.CCW;
			poly.Closed = true;
			//Offset outwards!
			Region2d res = poly.OffsetUnion(dist, OffsetGapType.Arc, 10000.0);
			Poly2d biggestPiece;
			if (res.Count == 1) //great. clean offset
			{
				biggestPiece = res[0];
			}
			else
			{
				if (res.Count == 0) {throw new Exception("Offset collapsed geometry. Try using a smaller tool diameter.");}
				// The comparison is negated so the largest area sorts first.
				res.Polys.Sort(delegate(Poly2d a, Poly2d b) {return - a.Area.CompareTo(b.Area);}); //sort in descending order
				biggestPiece = res.Polys[0];
				// A second piece with an area above 1.0 means the outline did not close into one
				// loop. Smaller pieces are treated as offset debris and dropped.
				if (res.Polys[1].Area > 1.0) {throw new Exception("Geometry is inconsistent.");} //if there are more polys with similar area - error
			}
			//Find the index of our rotated start node and make it the start node...
			FeatureGeometry rotatedStartGeometry = FindMagicOrderSegment(quadMap);
			Point2d rotatedStartPoint = new Point2d(rotatedStartGeometry.Start.x, rotatedStartGeometry.Start.y);
			// The polygon is rotated so that it starts at the node nearest the first real segment,
			// so the cut begins where the lead-in ends.
			int closestIdx = biggestPiece.ClosestNode(rotatedStartPoint);
			MakeNodeIndexFirst(biggestPiece, closestIdx);
			biggestPiece = biggestPiece.DouglasPeucker(0.01); //simplify results - especially of offseting like this...
			return biggestPiece;
		}
		
		/// <summary>
		/// Rotates the point list so startNode becomes index 0. Example: with 5 points and
		/// startNode 2, the order becomes 2,3,4,0,1. When startNode is 0, nothing changes.
		/// </summary>
		private static void MakeNodeIndexFirst(Poly2d result, int startNode)
		{
			PolyPoint2d[] removed = new PolyPoint2d[startNode];
			result.Points.CopyTo(0, removed, 0, startNode);
			result.Points.RemoveRange(0, startNode);
			result.Points.AddRange(removed);
		}
		
		private static FeatureGeometry FindMagicOrderSegment(Dictionary<Quad3d, MappedQuad> quadMap)
		{
			foreach (MappedQuad mq in quadMap.Values)
			{
				foreach (FeatureGeometry fg in mq.TransformedGeometries)
				{
					if (fg.Order == magicOrder)
					{
						return fg;
					}
				}
			}
			throw new Exception("Unable to find magic order geometry in correct quad");
		}
		
		/// <summary>
		/// Each step rotates quad i and all quads after it about quad i's first corner, by the
		/// angle between its normal and the first normal. This unrolls the faces like a hinge
		/// chain, so everything ends up coplanar with the first quad.
		/// </summary>
		private static void To2d(List<Quad3d> quads, Dictionary<Quad3d, MappedQuad> quadMap)
		{
			Vector3d first = quads[0].Normal;
			for (int i = 1; i < quads.Count; i++)
			{
				MappedQuad mq = quadMap[quads[i]];
				double angle = first.Angle(mq.TransformedQuad.Normal);
				Matrix3d firstToI = Matrix3d.Rotate(mq.TransformedQuad.Point(0), Vector3d.ZAxis, - angle);
				//actually we need to rotate all the first nodes of all the quads first to i, so...
				for (int j = i; j < quads.Count; j++)
				{
					mq = quadMap[quads[j]];
					mq.Transform(firstToI);
				}
			}
			//first one is now aligned to XY
			//now compute angle to XAxis and rotate all CCW, then rotate points to convient planes :)
			double angle2 = Vector2d.YAxis.AngleCW(new Vector2d(first.x, first.y));
			// Turns the first face's plane into XY: a rotation about Z by angle2, then -90° about
			// X, then -90° about Z.
			Matrix3d firstXAxis = Matrix3d.Rotate(Point3d.Origo, Vector3d.ZAxis, angle2) * Matrix3d.Rotate(Point3d.Origo, Vector3d.XAxis, - Math.PI * 0.5) * Matrix3d.Rotate(Point3d.Origo, Vector3d.ZAxis, - Math.PI * 0.5);
			foreach (MappedQuad mq in quadMap.Values)
			{
				mq.Transform(firstXAxis);
			}
		}
		
		private static Poly2d Get2dPoly(Dictionary<Quad3d, MappedQuad> quadMap)
		{
			Join2d joint = new Join2d();
			foreach (MappedQuad mq in quadMap.Values)
			{
				foreach (FeatureGeometry fg in mq.TransformedGeometries)
				{
					Line2d toAdd = new Line2d(fg.Start.x, fg.Start.y, fg.End.x, fg.End.y);
					joint.Add(toAdd);
				}
			}
			// The segments are joined with a 1e-06 tolerance. When more than one loop results,
			// only the largest is kept.
			Region2d res = joint.Compute(1e-06);
			if (res.Count != 1)
			{
				res.Polys.Sort(delegate(Poly2d a, Poly2d b) {return b.Area.CompareTo(a.Area);}); //sort in descending order
			}
			return res[0];
		}
		
		
		private static Dictionary<Quad3d, MappedQuad> CreateQuadMap(List<Quad3d> quads, List<FeatureGeometry> geoms)
		{
			Dictionary<Quad3d, MappedQuad> quadMap = new Dictionary<Quad3d, MappedQuad>();
			//prepare the map
			foreach (FeatureGeometry fg in geoms)
			{
				// Lead-ins are left out of the map, so they never become part of the offset
				// polygon.
				if (fg.IsLead) {continue;} //don't include leadin(s)
				if (quadMap.ContainsKey(fg.Owner))
				{
					// Each segment is copied, so the transforms change only the map's geometry.
					quadMap[fg.Owner].TransformedGeometries.Add(new FeatureGeometry(fg));
				}
				else
				{
					MappedQuad newMap = new MappedQuad();
					newMap.TransformedQuad = new Quad3d(fg.Owner);
					newMap.TransformedGeometries.Add(new FeatureGeometry(fg));
					quadMap[fg.Owner] = newMap;
				}
			}
			return quadMap;
		}
		
		private static List<Quad3d> GetSortedQuads(TubeFeatureHole hole, List<FeatureGeometry> geoms, Tube3d tube3d)
		{
			List<Quad3d> quads = new List<Quad3d>();
			Set<Quad3d> cuttingQuads = new Set<Quad3d>();
			foreach (FeatureGeometry fg in geoms)
			{
				if (fg.IsLead) {continue;} //don't include leadin(s)
				if (fg.Owner == null) { throw new Exception("Not all quads set on geometry (null).");}
				cuttingQuads.Add(fg.Owner);
			}
			
			quads.AddRange(cuttingQuads);
			
			// need this to to sort the input, so we can build our final polygon check CCW/CW correct.
			Vector2d baseVector = null;
			
			// Ends up holding the midpoint of the last body quad that is not cut. Sorting angles
			// from there keeps the wrap-around point of the CCW ordering out of the hole.
			foreach (Quad3d quad in tube3d.BodyQuads)
			{
				if (! cuttingQuads.Contains(quad))
				{
					Line2d segment = new Line2d(quad.Point(0).x, quad.Point(0).y, quad.Point(2).x, quad.Point(2).y);
					baseVector = new Vector2d(segment.MidPoint.x, segment.MidPoint.y);
				}
			}
			
			//find a geometry that does not intersect, position a line in middle, and go from there
			if (baseVector == null)
			{
				throw new Exception("Geometry inconsistent, no non-affected quads nearby");
			}
			//sort quads by CCW angle
			quads.Sort(delegate(Quad3d a, Quad3d b)
			           {
			           	Point3d pa = a.Point(0);
			           	Point3d pb = b.Point(0);
			           	Vector2d va = new Vector2d(pa.x, pa.y);
			           	Vector2d vb = new Vector2d(pb.x, pb.y);
			           	return baseVector.AngleCCW(va).CompareTo(baseVector.AngleCCW(vb));
			           });
			
			return quads;
		}
	}
}
