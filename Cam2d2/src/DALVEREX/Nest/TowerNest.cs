/*
 * Packs rectangles on a sheet using a skyline: nodes in rising x, where each node's y is the floor
 * height up to the next node, and a final node sits at the sheet's top-right corner. Nest fills
 * the lowest gap with the widest rectangle that fits, or raises the gap to a neighbour. It then
 * rebuilds the skyline from the placed rectangles and lets RemoveTowers move the highest ones
 * lower. A sheet wider than tall is turned a quarter turn first, and the results are turned back.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;

namespace DALVEREX.Nest;

public class TowerNest
{
	private LinkList<Point2d> skyline = new LinkList<Point2d>();

	private List<TowerRectangle> rectangles = new List<TowerRectangle>();

	public void Add(Extents2d r, bool allowrotate, double rot, int id, int qty)
	{
		rectangles.Add(new TowerRectangle(r, allowrotate, rot, id, qty));
	}

	public List<TowerRectangle> Nest(Extents2d sheet)
	{
		bool turned = false;
		// Fixed rectangles are flipped so they keep their true orientation once the sheet is
		// turned; rotatable ones are left to FindRectangle.
		if (sheet.Width > sheet.Height)
		{
			foreach (TowerRectangle rectangle in rectangles)
			{
				if (!rectangle.AllowRotation)
				{
					rectangle.Rotated = !rectangle.Rotated;
				}
			}
			sheet.Rotate(Math.PI / 2.0);
			turned = true;
		}
		rectangles.Sort();
		foreach (TowerRectangle rectangle2 in rectangles)
		{
			rectangle2.Nested = 0;
		}
		skyline = new LinkList<Point2d>();
		skyline.AddFirst(sheet.BottomLeft);
		skyline.AddLast(sheet.TopRight);
		List<TowerRectangle> placed = new List<TowerRectangle>();
		// Each pass either places one rectangle or has RaiseGap remove a node. The loop therefore
		// ends once quantities run out and no gap is left below the top.
		while (skyline.Count > 1)
		{
			LinkListNode<Point2d> linkListNode = FindLowestGap();
			double gapWidth = GapSize(linkListNode);
			double height = skyline.Last.Data.Y - linkListNode.Data.Y;
			TowerRectangle towerRectangle = FindRectangle(gapWidth, height);
			if (towerRectangle == null)
			{
				if (linkListNode.Data.Y >= skyline.Last.Data.Y)
				{
					break;
				}
				RaiseGap(linkListNode);
				continue;
			}
			AddRectangle(linkListNode, towerRectangle);
			placed.Add(towerRectangle);
		}
		// Raised gaps no longer match the real outline, so the skyline is rebuilt from the placed
		// rectangles' tops alone.
		skyline.Clear();
		skyline.AddFirst(sheet.BottomLeft);
		skyline.AddLast(sheet.TopRight);
		foreach (TowerRectangle item in placed)
		{
			InsertRectangle(item);
		}
		CleanSkyline();
		RemoveTowers(ref placed);
		if (turned)
		{
			foreach (TowerRectangle rectangle3 in rectangles)
			{
				if (!rectangle3.AllowRotation)
				{
					rectangle3.Rotated = !rectangle3.Rotated;
				}
			}
			foreach (TowerRectangle item2 in placed)
			{
				// Turning by -π/2 maps corner (x, y) to (y, -x), the top-left of the turned
				// rectangle; subtracting its new height moves Pos to the lower-left.
				item2.Pos.Rotate(Math.PI / -2.0);
				item2.Rotated = !item2.Rotated;
				item2.Pos.y -= item2.Height;
			}
		}
		return placed;
	}

	/// <summary>
	/// Removes zero-width segments and merges a segment into the next when their heights are equal.
	/// The last node, the sheet top, is never erased.
	/// </summary>
	private void CleanSkyline()
	{
		if (skyline.Count < 2)
		{
			return;
		}
		LinkListNode<Point2d> linkListNode = skyline.First;
		while (linkListNode.Next.Next != null)
		{
			double x = linkListNode.Data.X;
			double x2 = linkListNode.Next.Data.X;
			double y = linkListNode.Data.Y;
			double y2 = linkListNode.Next.Data.Y;
			if ((x2 - x).Equals(0.0))
			{
				linkListNode = skyline.Erase(linkListNode);
			}
			else if (y.Equals(y2))
			{
				linkListNode.Data.y = Math.Max(y, y2);
				_ = skyline.Erase(linkListNode.Next);
			}
			else
			{
				linkListNode = linkListNode.Next;
			}
		}
	}

	/// <summary>
	/// Lifts out the rectangle with the highest top, lays it flat if it may rotate, and finds the
	/// lowest gap wide enough. It is put back there only if its top does not rise, and the loop
	/// repeats only while the top strictly drops.
	/// </summary>
	private void RemoveTowers(ref List<TowerRectangle> res)
	{
		if (res.Count <= 0)
		{
			return;
		}
		int tallest;
		TowerRectangle towerRectangle;
		bool moved;
		do
		{
			tallest = TallestRect(res);
			towerRectangle = new TowerRectangle(res[tallest]);
			double top = towerRectangle.Pos.Y + towerRectangle.Height;
			RemoveRectangle(towerRectangle);
			CleanSkyline();
			if (towerRectangle.AllowRotation && towerRectangle.Height > towerRectangle.Width)
			{
				towerRectangle.Rotated = !towerRectangle.Rotated;
			}
			moved = false;
			LinkListNode<Point2d> linkListNode = null;
			bool found = false;
			while (skyline.Count > 1)
			{
				linkListNode = FindLowestGap();
				double gapWidth = GapSize(linkListNode);
				if (!(towerRectangle.Width > gapWidth))
				{
					found = true;
					break;
				}
				if (linkListNode.Data.Y >= skyline.Last.Data.Y)
				{
					break;
				}
				RaiseGap(linkListNode);
			}
			if (found && !(towerRectangle.Height + linkListNode.Data.y > top))
			{
				res.RemoveAt(tallest);
				AddRectangle(linkListNode, towerRectangle);
				res.Add(towerRectangle);
				if (towerRectangle.Height + linkListNode.Data.y != top)
				{
					moved = true;
				}
			}
		}
		while (moved);
	}

	/// <summary>
	/// Lowers the span under r back to its bottom y, undoing InsertRectangle. A segment covering
	/// both edges splits into three, one inside drops to y, and one crossing an edge gets a new
	/// node at that edge.
	/// </summary>
	private void RemoveRectangle(TowerRectangle r)
	{
		double y = r.Pos.Y;
		double x = r.Pos.x;
		double right = r.Pos.x + r.Width;
		for (LinkListNode<Point2d> linkListNode = skyline.First; linkListNode.Next != null; linkListNode = linkListNode.Next)
		{
			double y2 = linkListNode.Data.Y;
			double x2 = linkListNode.Data.X;
			double x3 = linkListNode.Next.Data.X;
			if (x3 <= x)
			{
				continue;
			}
			if (x2 >= right)
			{
				break;
			}
			if (x2 < x && x3 > right)
			{
				linkListNode = skyline.Insert(linkListNode.Next, new Point2d(x, y));
				linkListNode = skyline.Insert(linkListNode.Next, new Point2d(right, y2));
				break;
			}
			if (x2 >= x && x3 <= right)
			{
				linkListNode.Data.y = y;
				continue;
			}
			if (x2 <= x && x3 <= right)
			{
				linkListNode = skyline.Insert(linkListNode.Next, new Point2d(x, y));
				continue;
			}
			if (x2 >= x && x3 >= right)
			{
				skyline.Insert(linkListNode, new Point2d(x2, y));
				linkListNode.Data.x = right;
				break;
			}
			MessageBox.Show("Unable to update the skyline.");
		}
	}

	public void PlotSkyline()
	{
		for (LinkListNode<Point2d> linkListNode = skyline.First; linkListNode.Next != null; linkListNode = linkListNode.Next)
		{
			CadAPI.AddLine(new Line2d(linkListNode.Data, new Point2d(linkListNode.Next.Data.X, linkListNode.Data.Y)), DALVEREX.DORROTRA.CadColor.Red);
		}
	}

	/// <summary>
	/// Returns the index of the highest top, taking the first one on ties; callers must pass a
	/// non-empty list.
	/// </summary>
	private int TallestRect(List<TowerRectangle> res)
	{
		int result = 0;
		for (int i = 0; i < res.Count; i++)
		{
			if (res[i].Pos.Y + res[i].Height > res[result].Pos.Y + res[result].Height)
			{
				result = i;
			}
		}
		return result;
	}

	/// <summary>
	/// Puts rect at the left end of gap pos: a new node at the gap's x takes the rectangle's top,
	/// and pos moves right by the width. For a gap from x=0 to 10 at y=5 and a 4 by 3 rectangle,
	/// this gives nodes (0,8) and (4,5). A used-up gap is erased, and an equal-height neighbour is
	/// merged in.
	/// </summary>
	private void AddRectangle(LinkListNode<Point2d> pos, TowerRectangle rect)
	{
		double top = pos.Data.Y + rect.Height;
		LinkListNode<Point2d> linkListNode = skyline.Insert(pos, new Point2d(pos.Data.X, top));
		pos.Data.x += rect.Width;
		rect.Pos.x = linkListNode.Data.X;
		rect.Pos.y = pos.Data.Y;
		if (GapSize(pos) <= 1E-06)
		{
			_ = skyline.Erase(pos);
		}
		if (linkListNode.Next != null && Calc.Equals(linkListNode.Next.Data.Y, linkListNode.Data.Y))
		{
			linkListNode.Data.y = Calc.Max(linkListNode.Data.y, linkListNode.Next.Data.y);
			_ = skyline.Erase(linkListNode.Next);
		}
		if (linkListNode.Prev != null && Calc.Equals(linkListNode.Prev.Data.y, linkListNode.Data.y))
		{
			linkListNode.Prev.Data.y = Calc.Max(linkListNode.Data.y, linkListNode.Prev.Data.y);
			_ = skyline.Erase(linkListNode);
		}
	}

	/// <summary>
	/// Lifts a gap that nothing fits to its lower neighbour and merges them. At the left edge it
	/// takes the next height, equal neighbours collapse into one, and otherwise it joins the lower
	/// side. For example, a gap at y=2 between heights 5 and 7 becomes part of the y=5 segment.
	/// </summary>
	private void RaiseGap(LinkListNode<Point2d> pos)
	{
		LinkListNode<Point2d> prev = pos.Prev;
		LinkListNode<Point2d> next = pos.Next;
		if (prev == null)
		{
			pos.Data.y = next.Data.y;
			_ = skyline.Erase(next);
		}
		else if (next == null)
		{
			_ = skyline.Erase(pos);
		}
		else if (Calc.Equals(prev.Data.Y, next.Data.Y))
		{
			prev.Data.y = Math.Max(prev.Data.y, next.Data.y);
			_ = skyline.Erase(pos);
			_ = skyline.Erase(next);
		}
		else if (prev.Data.Y < next.Data.Y)
		{
			_ = skyline.Erase(pos);
		}
		else
		{
			pos.Data.y = next.Data.y;
			_ = skyline.Erase(next);
		}
	}

	/// <summary>
	/// Raises the span under r to its top using the same four cases as RemoveRectangle; segments
	/// already at or above that top are left alone.
	/// </summary>
	private void InsertRectangle(TowerRectangle r)
	{
		double top = r.Pos.Y + r.Height;
		double x = r.Pos.x;
		double right = r.Pos.x + r.Width;
		for (LinkListNode<Point2d> linkListNode = skyline.First; linkListNode.Next != null; linkListNode = linkListNode.Next)
		{
			double x2 = linkListNode.Data.X;
			double x3 = linkListNode.Next.Data.X;
			double y = linkListNode.Data.Y;
			if (x3 <= x || y >= top)
			{
				continue;
			}
			if (x2 >= right)
			{
				break;
			}
			if (x2 < x && x3 > right)
			{
				linkListNode = skyline.Insert(linkListNode.Next, new Point2d(x, top));
				linkListNode = skyline.Insert(linkListNode.Next, new Point2d(right, y));
				break;
			}
			if (x2 >= x && x3 <= right)
			{
				linkListNode.Data.y = top;
				continue;
			}
			if (x2 <= x && x3 <= right)
			{
				linkListNode = skyline.Insert(linkListNode.Next, new Point2d(x, top));
				continue;
			}
			if (x2 >= x && x3 >= right)
			{
				skyline.Insert(linkListNode, new Point2d(x2, top));
				linkListNode.Data.x = right;
				break;
			}
			MessageBox.Show("Unable to update the skyline.");
		}
	}

	/// <summary>
	/// Returns a copy of the widest unused rectangle that fits spanw by spanh, preferring the
	/// larger area when widths are equal. The width-sorted list lets the scan stop once widths fall
	/// below the best, and a rotated fit ends it at once.
	/// </summary>
	private TowerRectangle FindRectangle(double spanw, double spanh)
	{
		TowerRectangle best = null;
		double bestWidth = 0.0;
		double bestArea = 0.0;
		bool swap = false;
		foreach (TowerRectangle rectangle in rectangles)
		{
			if (rectangle.Nested >= rectangle.Qty)
			{
				continue;
			}
			double width = rectangle.Width;
			double height = rectangle.Height;
			double area = width * height;
			if (best != null && width < bestWidth)
			{
				break;
			}
			if (width < spanw + 1E-06 && height < spanh + 1E-06)
			{
				if (best == null || width > bestWidth || (Math.Abs(width - bestWidth) < 1E-06 && area > bestArea))
				{
					best = rectangle;
					bestWidth = width;
					bestArea = area;
					swap = false;
				}
			}
			else if (rectangle.AllowRotation && height < spanw + 1E-06 && width < spanh + 1E-06 && (best == null || height > bestWidth || (Math.Abs(height - bestWidth) < 1E-06 && area > bestArea)))
			{
				best = rectangle;
				bestWidth = height;
				bestArea = area;
				swap = true;
				break;
			}
		}
		if (best == null)
		{
			return null;
		}
		best.Nested++;
		TowerRectangle placed = new TowerRectangle(best);
		if (swap)
		{
			placed.Rotated = !placed.Rotated;
		}
		return placed;
	}

	/// <summary>
	/// The lowest segment wins and ties go to the narrower one; the last node starts no gap and is
	/// skipped.
	/// </summary>
	private LinkListNode<Point2d> FindLowestGap()
	{
		LinkListNode<Point2d> lowest = skyline.First;
		double width = GapSize(lowest);
		double y = lowest.Data.Y;
		for (LinkListNode<Point2d> node = skyline.First; node.Next != null; node = node.Next)
		{
			double width2 = GapSize(node);
			double y2 = node.Data.Y;
			if (y2 < y || (y2 == y && width2 < width))
			{
				lowest = node;
				width = width2;
				y = y2;
			}
		}
		return lowest;
	}

	private double GapSize(LinkListNode<Point2d> n)
	{
		return n.Next.Data.X - n.Data.X;
	}
}
