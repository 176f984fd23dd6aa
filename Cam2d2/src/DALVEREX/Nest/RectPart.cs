/*
 * Holds one rectangular part for rectangle nesting: its extents and area, drawing entity,
 * placement matrix, and an active flag that nesting clears once the part is placed.
 */
using System;
using DALVEREX;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
namespace DALVEREX.Nest
{
	public class RectPart : IComparable
	{
		public Extents2d part;
		public double area;
		public bool active = true;
		public LinkListNode<Entity> ent;
		
		public Matrix2d mat = new Matrix2d();
		public int Quantity = 1;
		public string Name = Strings.PartName();
		
		public RectPart(Extents2d part, LinkListNode<Entity> ent, int qty = 1, string name = "")
		{
			this.part = part;
			this.ent = ent;
			Quantity = qty;
			Name = name;
			active = true;
			area = part.Area;
		}
		
		public RectPart(RectPart p)
		{
			part = p.part; active = p.active; area = p.area;
			ent = p.ent;
			Quantity = p.Quantity;
			Name = p.Name;
			mat = new Matrix2d(p.mat);
		}

		/// <summary>
		/// Compares the other part's area to this one, so sorting puts the largest parts first.
		/// </summary>
		public int CompareTo(object obj)
		{
			return (obj as RectPart).area.CompareTo(area);
		}

		public override string ToString()
		{
			return Name;
		}

	}
}
