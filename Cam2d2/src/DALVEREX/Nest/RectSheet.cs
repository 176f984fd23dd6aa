/*
 * Represents a rectangular sheet kept in portrait form: a landscape sheet is turned on
 * construction, and mat maps back to drawing orientation. Update derives utilisation figures from
 * the placed parts, and these drive CompareTo and so the ranking of sheets. PlotSheet and Poly map
 * the parts and the outline back through mat.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

namespace DALVEREX.Nest
{
	public class RectSheet : IComparable
	{
		public Extents2d sheet;
		public List<RectPart> parts;
		public double UtilBox, UtilSheet, UtilLength;
		public double Length;
		public int Count;
		public double PartArea;
		public bool rotated;
		
		List<LinkListNode<Entity>> ents = new List<LinkListNode<Entity>>();
		public Matrix2d mat = new Matrix2d();
		
		/// <summary>
		/// A sheet wider than tall is rotated a quarter turn and mirrored about the y axis. mat is
		/// then inverted so that it undoes that change.
		/// </summary>
		public RectSheet(Extents2d sheet)
		{
			if( sheet.Width > sheet.Height ) {
				mat = Matrix2d.CreateRotation(Math.PI * 0.5) * Matrix2d.CreateMirroring(new Point2d(0,0), new Point2d(0, 1));
				rotated = true;
			}
			this.sheet = new Extents2d(sheet);
			this.sheet.Transform(mat);
			mat = mat.Inverse;
		}

		/// <summary>
		/// The sheet box, matrix and drawn-entity list are shared with the source. Only the part
		/// list is copied, part by part.
		/// </summary>
		public RectSheet(RectSheet s)
		{
			rotated = s.rotated;
			sheet = s.sheet;
			UtilBox = s.UtilBox; UtilSheet = s.UtilSheet; UtilLength = s.UtilLength;
			Length = s.Length;
			Count = s.Count;
			PartArea = s.PartArea;
			ents = s.ents;
			mat = s.mat;
			parts = new List<RectPart>();
			foreach (RectPart rp in s.parts) {
				parts.Add(new RectPart(rp));
			}
		}

		public void Clear(){parts.Clear(); Update(); }

		public void Update()
		{			
			PartArea = 0;
			Count = parts.Count;
			if (Count <= 0)
			{
				UtilSheet = UtilBox = UtilLength = Length = 0;
				return;
			}
			Extents2d bb = new Extents2d();
			foreach (RectPart rp in parts) {
				Extents2d pb = new Extents2d(rp.part);
				pb.Transform(rp.mat);
				bb.Append(pb);
				PartArea += rp.area;
			}
			// Parts of total area 300 on a sheet of area 1000 give a UtilSheet of 0.3.
			UtilSheet = PartArea / sheet.Area;
			UtilBox = PartArea / bb.Area;
			UtilLength = bb.Height / sheet.Height;
			Length = bb.Height;
		}
		
		public void PlotSheet(int col)
		{
			CoreAPI.CurrentDrawing.EraseEntities(ents);
			ents.Clear();
			if (Count <= 0) return;
			foreach (RectPart rp in parts) {
				Entity e = rp.ent.Data.Copy();
				e.Transform(rp.mat * mat);
				ents.Add(CoreAPI.CurrentDrawing.AddEntity(e));
			}
		}
		
		public void Activate() { foreach (RectPart rp in parts) rp.active = true; }

		public int CompareTo(object obj)
		{
			RectSheet rr = obj as RectSheet;
			if (UtilSheet < rr.UtilSheet)
				return -1;
			else if( UtilSheet == rr.UtilSheet )
				return this.UtilLength.CompareTo(rr.UtilLength);
			return 1;
		}
		
		public Poly2d Poly()
		{
			Poly2d p = sheet.ToPoly();
			p.Transform(mat);
			return p;
		}
	}
}
