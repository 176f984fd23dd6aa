/*
 * Holds a NestPart's exact and offset geometry for one set of transforms, together with its box
 * and area. Prepare builds grids from these and takes the offset grid's centroid. CalcGrid pairs
 * the offset outlines with a transformed copy and derives u1 and v1 from the pair. VariantPos
 * places a variant at a cell of the current sheet's grid.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DALVEREX.Genamo;

namespace DALVEREX.Nest;

public class Variant : IComparable
{
	public List<ExactPoly> Geometry;

	public Extents2d Box;

	public List<ExactPoly> OffsetGeometry;

	public SpanGrid Grid;

	public SpanGrid OffsetGrid;

	public NestPart Parent;

	public Point Pos;

	public bool Done;

	public Point CG;

	public double Sep;

	public List<Matrix2d> Transforms;

	public double Area;

	public int Tools = 1;

	public int Parts = 1;

	public Vector2d u1;

	public Vector2d v1;

	public Matrix2d pm1;

	public int RotIndex = -1;

	public bool GridPrepared;

	public Variant(NestPart p, List<ExactPoly> geometry, List<ExactPoly> offset, List<Matrix2d> trans)
	{
		Parent = p;
		Geometry = geometry;
		OffsetGeometry = offset;
		Transforms = trans;
		Tools = 1;
		Parts = trans.Count;
		Done = false;
		Box = new Extents2d();
		Area = 0.0;
		// Box and Area cover the exact geometry only, not the offset outlines.
		foreach (ExactPoly item in geometry)
		{
			Box.Append(item.Extents);
			Area += item.Area;
		}
	}

	public void Prepare()
	{
		// Needs Parent.nest set. CG is in offset-grid cells, which is what the comparers read.
		Grid = NestEngine.CreateGrid(Geometry, Parent.nest.GridSize);
		OffsetGrid = NestEngine.CreateGrid(OffsetGeometry, Parent.nest.GridSize);
		CG = OffsetGrid.Centroid();
	}

	public void CalcGrid()
	{
		int gridCount = 50;
		List<Poly2d> outlines = new List<Poly2d>();
		List<Poly2d> withPartners = new List<Poly2d>();
		Extents2d extents2d = new Extents2d();
		Extents2d extents2d2 = new Extents2d();
		foreach (Poly2d item in OffsetGeometry)
		{
			// A single outline that is not anticlockwise ends the method before pm1, u1, v1 or
			// GridPrepared are set.
			if (item.Direction != Direction.Anticlockwise)
			{
				return;
			}
			Poly2d poly2d = new Poly2d(item);
			extents2d.Append(poly2d.Extents);
			extents2d2.Append(poly2d.Extents);
			outlines.Add(poly2d);
			withPartners.Add(poly2d);
		}
		// Paired copies are added to withPartners, so the UV step sees both the original and its partner.
		// Grid spacing is the larger box side over 50.
		pm1 = Pair.PairMinBoxArea(outlines, gridCount);
		foreach (Poly2d item2 in outlines)
		{
			Poly2d poly2d2 = new Poly2d(item2);
			poly2d2.Transform(pm1);
			extents2d2.Append(poly2d2.Extents);
			withPartners.Add(poly2d2);
		}
		// For a paired box 200 by 120, the cell size passed to CalcUV is 200 / 50 = 4.
		SingleNest.CalcUV(withPartners, Math.Max(extents2d2.Width, extents2d2.Height) / (double)gridCount, extents2d2, out u1, out v1, true);
		GridPrepared = true;
	}

	public void NewSheet()
	{
		Pos.X = 0;
		Pos.Y = 0;
		Done = false;
	}

	public int Count => Transforms.Count;

	/// <summary>
	/// Orders by centroid row, then column, lowest first.
	/// </summary>
	public int CompareTo(object obj)
	{
		Variant variant = (Variant)obj;
		if (CG.Y < variant.CG.Y)
		{
			return -1;
		}
		if (CG.Y > variant.CG.Y)
		{
			return 1;
		}
		if (CG.X < variant.CG.X)
		{
			return -1;
		}
		if (CG.X > variant.CG.X)
		{
			return 1;
		}
		return 0;
	}
}

public class VariantPos : IComparable
{
	public Variant v;

	public Point pos;

	private Point cg;

	private int top;

	/// <summary>
	/// Shifts each exact polygon by the world offset between the sheet cell at pos and the variant
	/// grid's origin, then boxes the results.
	/// </summary>
	public Extents2d Extents
	{
		get
		{
			v.Parent.nest.CurrentSheet.Grid.GridToWorld(pos.X, pos.Y, out var x, out var y);
			v.OffsetGrid.GridToWorld(0, 0, out var x2, out var y2);
			Extents2d result = new Extents2d();
			foreach (ExactPoly item in v.Geometry)
			{
				ExactPoly exactPoly = new ExactPoly(item);
				exactPoly.Translate(x - x2, y - y2);
				result.Append(exactPoly.Extents);
			}
			return result;
		}
	}

	public VariantPos(Variant v, Point pos)
	{
		this.v = v;
		this.pos = pos;
		// cg and top are fixed here in sheet-grid cells, so later edits to pos leave the sort keys
		// unchanged.
		cg = new Point(v.CG.X + pos.X, v.CG.Y + pos.Y);
		top = pos.Y + v.Grid.Height;
	}

	public int CompareTo(object obj)
	{
		VariantPos variantPos = (VariantPos)obj;
		if (cg.Y < variantPos.cg.Y)
		{
			return -1;
		}
		if (cg.Y > variantPos.cg.Y)
		{
			return 1;
		}
		if (top < variantPos.top)
		{
			return -1;
		}
		if (top > variantPos.top)
		{
			return 1;
		}
		if (cg.X < variantPos.cg.X)
		{
			return -1;
		}
		if (cg.X > variantPos.cg.X)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Comparison for List.Sort that orders by top, then centroid column, ignoring the centroid
	/// row.
	/// </summary>
	public static int CompareTop(VariantPos v1, VariantPos v2)
	{
		if (v1.top < v2.top)
		{
			return -1;
		}
		if (v1.top > v2.top)
		{
			return 1;
		}
		if (v1.cg.X < v2.cg.X)
		{
			return -1;
		}
		if (v1.cg.X > v2.cg.X)
		{
			return 1;
		}
		return 0;
	}
}
