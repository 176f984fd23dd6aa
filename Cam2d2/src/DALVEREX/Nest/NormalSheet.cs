/*
 * Pairs a sheet with its assigned parts and nesting result. It draws the result polygons and a
 * utilisation label into the current drawing and lets sheets be sorted by utilisation.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

namespace DALVEREX.Nest
{
	public class NormalSheet : IComparable
	{
		public Sheet sheet;
		public List<NestPart> parts = new List<NestPart>();
		
		public SheetResult res;
		
		List< LinkListNode<Entity> > ents = new List< LinkListNode<Entity> >();
		
		Extents2d box;
		
		public NormalSheet(Sheet sheet)
		{
			this.sheet = sheet;
			box = new Extents2d();
			foreach (ExactPoly ep in sheet.Geometry) 
				box.Append(ep.Extents);
		}
		
		public void Clear(){parts.Clear(); res = null;}
		
		public void PlotSheet(int col)
		{
			// Erasing the previous call's entities first makes repeated calls replace the plot.
			// res must be set whenever parts is not empty.
			CoreAPI.CurrentDrawing.EraseEntities(ents);
			ents.Clear();
			if (parts.Count <= 0) return;
			
			foreach (Poly2d pl in res.Polys)
				ents.Add(CadAPI.AddPoly(pl, col));
				
			// Draw the sheet utilisation below the sheet box
			double th = box.Width * 0.3;
			string s = Format.RealToString(res.UtilSheet, 2, true);
			// With a box 1000 wide, th is 300 and the text starts 450 below the box bottom.
			Point2d p = new Point2d(box.Left, box.Bottom-th*1.5);
			EntityText et = new EntityText(Strings.SheetText(), s , p, 0, th);
			ents.Add(CoreAPI.CurrentDrawing.AddEntity(et));

		}
		
		public void Activate(){foreach (NestPart np in parts) np.Nested = 0;}

		/// <summary>
		/// Orders sheets by ascending utilisation. Equal values give 1, never 0.
		/// </summary>
		public int CompareTo(object obj)
		{
			NormalSheet sr = obj as NormalSheet;
			if( res.UtilSheet < sr.res.UtilSheet )
				return -1;
			return 1;
		}
	}
}
