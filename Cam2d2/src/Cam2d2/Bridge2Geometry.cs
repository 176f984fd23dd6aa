/*
 * Wraps one part outline for bridging: the constructor converts the PartPoly to a Poly2d, tags
 * that poly with its wrapper, and indexes every arc in a 25 by 25 lookup grid spanning the given
 * extents. Bridge2Cluster collects such geometries together with a merged poly and a start point.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System;
using System.Collections.Generic;

namespace Cam2d2
{
	public class Bridge2Geometry : IExtents2d
	{
		public bool Used;
		public Extents2d _Extents;
		public PartPoly PartPoly;
		public Poly2d Poly;
		public LinkListNode<Entity> SourcePart;
		public GeometryGrid2d<Arc2d> LookupGrid;
		public Bridge2Cluster Cluster;

		public Bridge2Geometry(PartPoly ply, Extents2d ext, LinkListNode<Entity> srcpart)
		{
			PartPoly = ply;
			Poly = ply.ToPoly();
			Extents = ext;
			SourcePart = srcpart;
			// The back-reference lets code that holds only the Poly2d, such as a grid hit, reach
			// its wrapper.
			Poly.Tag = this;
			LookupGrid = new GeometryGrid2d<Arc2d>(Extents, 25, 25);
			foreach (Arc2d arc in Poly)
				LookupGrid.Add(arc);
		}

		public Extents2d Extents { get => _Extents; set => _Extents = value; }
		public int Index { get; internal set; }
	}

	public class Bridge2Cluster
	{
		public List<Bridge2Geometry> geometries = new List<Bridge2Geometry>();
		public Poly2d mergedGeometry;
		public Point2d StartPoint;
	}
}
