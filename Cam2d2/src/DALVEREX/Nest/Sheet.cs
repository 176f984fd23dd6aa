/*
 * Builds a nesting sheet from outline polygons, flattening and storing each one. Prepare then
 * transforms copies with the engine's sheet transform and rasterises them, together with a border
 * rectangle, into a SpanGrid.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace DALVEREX.Nest
{
	public class Sheet
	{
		NestEngine nest;

		public List<ExactPoly> Geometry;
		public List<ExactPoly> TransformedGeometry;
		public SpanGrid Grid;
		public SpanGrid OriginalGrid;
		public double GrainAngle;
		public System.Drawing.Rectangle Box;
		public Extents2d BBox;
		public double Area;
		public int Used;
		public int Quantity = 1;
		
		public Sheet(NestEngine n, List<Poly2d> polys, int qty, double ga)
		{
			nest = n;
			Quantity = qty;
			GrainAngle = ga;
			Geometry = new List<ExactPoly>();

			// The flatten tolerance is a fifth of the engine's grid size. Signed areas are summed,
			// so an outline wound the other way lowers Area.
			foreach (Poly2d p in polys) {
				Poly2d pcopy = p.Flatten(n.GridSize * 0.2, FlattenMode.Normal);
				Geometry.Add(new ExactPoly(pcopy));
				Area += p.SignedArea;
			}
			
			Prepare();
		}

		void Prepare()
		{	// Transform each polygon to SpanGrid axes using the sheet transform
			// Calculate the bounding box for the SpanGrid
			// A small border is added around the sheet before the SpanGrid is built
			List<Poly2d> polys = new List<Poly2d>();
			TransformedGeometry = new List<ExactPoly>();
			BBox = new Extents2d();

			foreach (ExactPoly p in Geometry) {									
				ExactPoly p2 = new ExactPoly(p);
				p2.Reverse();				
				p2.Transform(nest.SheetTransform);
				p2.Reset();
				BBox.Append(p2.Extents);
				polys.Add(p2);
				TransformedGeometry.Add(p2);				
			}
			
			Extents2d bb1 = new Extents2d(BBox);
			bb1.Offset(0.5);
			polys.Add(bb1.ToPoly());
			OriginalGrid = new SpanGrid(polys, nest.GridSize);
			Grid = new SpanGrid(OriginalGrid);
			// Box uses the grid's own width and height, starting at the origin.
			Box = new System.Drawing.Rectangle(0, 0, OriginalGrid.Width, OriginalGrid.Height);
			
		}
	}
}
