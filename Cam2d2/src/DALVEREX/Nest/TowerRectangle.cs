/*
 * Describes one rectangle for the skyline nester: a source box, a quantity and how many have been
 * placed, and a Rotated flag that swaps Width and Height. Pos holds the placed lower-left corner.
 */
using System;
using DALVEREX.Genamo;

namespace DALVEREX.Nest;

public class TowerRectangle : IComparable
{
	public Extents2d Rect;

	public Point2d Pos = new Point2d(0.0, 0.0);

	public bool AllowRotation;

	public bool Rotated;

	public double Rot;

	public int Id;

	public int Qty;

	public int Nested;

	public TowerRectangle(Extents2d rect, bool allowrotation, double rot, int id, int qty)
	{
		Rect = rect;
		AllowRotation = allowrotation;
		Rot = rot;
		Id = id;
		Qty = qty;
		Nested = 0;
		// Rotatable rectangles start with Width at least Height.
		if (AllowRotation && rect.Height > rect.Width)
		{
			Rotated = true;
		}
	}

	public TowerRectangle(TowerRectangle r)
	{
		Rect = new Extents2d(r.Rect);
		AllowRotation = r.AllowRotation;
		Rotated = r.Rotated;
		Id = r.Id;
		Qty = r.Qty;
		Rot = r.Rot;
		Nested = r.Nested;
		if (r.Pos != null)
		{
			Pos = new Point2d(r.Pos);
		}
	}

	public double Width
	{
		get
		{
			if (Rotated)
			{
				return Rect.Height;
			}
			return Rect.Width;
		}
	}

	public double Height
	{
		get
		{
			if (Rotated)
			{
				return Rect.Width;
			}
			return Rect.Height;
		}
	}

	/// <summary>
	/// Sorts widest first, and tallest first among equal widths.
	/// </summary>
	public int CompareTo(object obj)
	{
		TowerRectangle towerRectangle = obj as TowerRectangle;
		if (Width > towerRectangle.Width)
		{
			return -1;
		}
		if (Width < towerRectangle.Width)
		{
			return 1;
		}
		return towerRectangle.Height.CompareTo(Height);
	}
}
