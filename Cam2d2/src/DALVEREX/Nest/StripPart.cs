/*
 * Holds one shape for strip nesting as parallel lists of flattened orientation variants, with idx
 * picking the one that Part, Extents and Matrix read and write. Outlines built from a polyline or
 * region have one stationary variant, while parts built from an EntityPart get one per rotation
 * step plus optional mirrored ones. Translate moves the chosen variant, and Plot adds a
 * transformed copy of the entity to the current drawing.
 */
using System;
using System.Collections.Generic;
using Cam2d2;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

namespace DALVEREX.Nest;

public class StripPart : IComparable
{
	public EntityPart prt;

	public LinkListNode<Entity> n;

	public bool active;

	public bool stationary;

	public double area;

	public int idx;

	/// <summary>
	/// parts, bb and mat line up by index, so each orientation is appended to all three together.
	/// </summary>
	private List<Region2d> parts = new List<Region2d>();

	private List<Extents2d> bb = new List<Extents2d>();

	private List<Matrix2d> mat = new List<Matrix2d>();

	public List<int> lst = new List<int>();

	public Region2d Part
	{
		get
		{
			return parts[idx];
		}
		set
		{
			parts[idx] = value;
		}
	}

	public Extents2d Extents
	{
		get
		{
			return bb[idx];
		}
		set
		{
			bb[idx] = value;
		}
	}

	public Matrix2d Matrix
	{
		get
		{
			return mat[idx];
		}
		set
		{
			mat[idx] = value;
		}
	}

	public int Count => bb.Count;

	public StripPart(StripPart p)
	{
		prt = p.prt;
		n = p.n;
		active = p.active;
		stationary = p.stationary;
		area = p.area;
		idx = p.idx;
		foreach (Region2d part in p.parts)
		{
			parts.Add(new Region2d(part));
		}
		foreach (Extents2d item in p.bb)
		{
			bb.Add(new Extents2d(item));
		}
		foreach (Matrix2d item2 in p.mat)
		{
			mat.Add(new Matrix2d(item2));
		}
		for (int i = 0; i < bb.Count; i++)
		{
			lst.Add(i);
		}
	}

	public StripPart(Poly2d pl)
	{
		Region2d region2d = new Region2d(pl);
		region2d = region2d.Flatten(0.1, FlattenMode.Max);
		prt = null;
		stationary = true;
		area = region2d.Area;
		parts.Add(region2d);
		bb.Add(pl.Extents);
		mat.Add(new Matrix2d());
		for (int i = 0; i < bb.Count; i++)
		{
			lst.Add(i);
		}
	}

	public StripPart(Region2d r)
	{
		prt = null;
		stationary = true;
		r = r.Flatten(0.1, FlattenMode.Max);
		area = r.Area;
		parts.Add(r);
		bb.Add(r.Extents);
		mat.Add(new Matrix2d());
		for (int i = 0; i < bb.Count; i++)
		{
			lst.Add(i);
		}
	}

	public StripPart(EntityPart prt, double rot, bool mirror)
	{
		this.prt = prt;
		Region2d region2d = new Region2d(prt.Part.Part.Original);
		region2d.Transform(prt.Matrix);
		// Tolerance scales with size: a part 250 units tall is flattened to within 0.5.
		double accuracy = region2d.Extents.Height / 500.0;
		region2d = region2d.Flatten(accuracy, FlattenMode.Max);
		region2d.Clean(0.01);
		active = false;
		area = region2d.Area;
		idx = 0;
		parts.Add(region2d);
		bb.Add(region2d.Extents);
		mat.Add(new Matrix2d());
		// Adds one variant per multiple of rot below 2π, each rotated about the origin from the
		// unrotated region.
		if (rot > 0.0)
		{
			double angle = rot;
			while (angle < Math.PI * 2.0)
			{
				Matrix2d matrix2d = Matrix2d.CreateRotation(angle);
				Region2d rotated = new Region2d(region2d);
				rotated.Transform(matrix2d);
				parts.Add(rotated);
				mat.Add(matrix2d);
				bb.Add(rotated.Extents);
				angle += rot;
			}
		}
		if (mirror)
		{
			Matrix2d mirrorMatrix = Matrix2d.CreateMirroring(new Point2d(0.0, 0.0), new Point2d(0.0, 1.0));
			// Each entry combines the y-axis mirror with a rotation by a multiple of rot. With rot
			// = 0 the break keeps only the plain mirror, since the angle would never grow.
			for (double mirrorAngle = 0.0; mirrorAngle < Math.PI * 2.0; mirrorAngle += rot)
			{
				Matrix2d mirrorRotation = mirrorMatrix * Matrix2d.CreateRotation(mirrorAngle);
				Region2d mirrored = new Region2d(region2d);
				mirrored.Transform(mirrorRotation);
				for (int i = 0; i < mirrored.Count; i++)
				{
					// Loops are reversed after mirroring to restore their winding.
					mirrored[i].Reverse();
				}
				parts.Add(mirrored);
				mat.Add(mirrorRotation);
				bb.Add(mirrored.Extents);
				if (rot == 0.0)
				{
					break;
				}
			}
		}
		for (int j = 0; j < bb.Count; j++)
		{
			lst.Add(j);
		}
	}

	public void Translate(Vector2d v)
	{
		Translate(v.x, v.y);
	}

	public void Translate(double dx, double dy)
	{
		Part.Translate(dx, dy);
		Matrix *= Matrix2d.CreateTranslation(dx, dy);
		Extents.Translate(dx, dy);
	}

	public void MoveTo(Point2d pt)
	{
		Point2d center = Extents.Center;
		Translate(pt - center);
	}

	/// <summary>
	/// Stationary strips plot nothing. Otherwise the source entity is copied and moved by the
	/// current matrix, and its drawing node is kept in n.
	/// </summary>
	public LinkListNode<Entity> Plot()
	{
		if (stationary)
		{
			return null;
		}
		EntityPart entityPart = new EntityPart(prt);
		entityPart.Transform(Matrix);
		n = CoreAPI.CurrentDrawing.AddEntity(entityPart);
		return n;
	}

	public void Draw(int col)
	{
		CadAPI.AddRegion(Part, col);
	}

	/// <summary>
	/// Ascending by area; obj must be a StripPart.
	/// </summary>
	public int CompareTo(object obj)
	{
		return area.CompareTo((obj as StripPart).area);
	}
}
