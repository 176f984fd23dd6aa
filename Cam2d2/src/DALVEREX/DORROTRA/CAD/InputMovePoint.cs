/*
 * Shows a preview of a set of entities being moved while a target point is chosen relative to a
 * base point. The combined extents of the entities are collected in the constructor. On each paint
 * the entities are drawn translated by the cursor's offset from the base point, along with a
 * dashed rectangle of the shifted extents.
 */
using System.Collections.Generic;
using Turtle;
using System.Windows.Forms;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
	public class InputMovePoint : InputPoint
	{
		List<LinkListNode<Entity>> ents;
		Extents2d ext;
		List<Region2d> tomove = new List<Region2d>();

		/// <summary>
		/// The constructor builds the combined extents once from every entity, so the preview
		/// rectangle only needs shifting on each paint.
		/// </summary>
		public InputMovePoint(Point2d basept, List<LinkListNode<Entity>> ents)
			: base(basept,GetPointFlags.SetLastPoint)
		{
			this.ents = ents;
			ext = new Extents2d();
			foreach (LinkListNode<Entity> ent in ents)
			{
				ext.Append(ent.Data.Extents);
				tomove.Add(ent.Data.ToRegion());
			}
		}

		protected override void OnPaintTempGraphics(XORDrawer s)
		{
			Point2d p = s.TrackingPoint;
			// The offset is cursor minus base point. For example, base (10,10) and cursor (15,12)
			// give dx 5 and dy 2.
			double dx = p.x - BasePoint.x;
			double dy = p.y - BasePoint.y;
			Matrix2d mat = Matrix2d.CreateTranslation(dx, dy);

			Painter pnt = s.GetPainter();

            RegenData rd = CoreAPI.CurrentDrawing.CreateRegenData();

			// DirectSketch applies the translation while each entity is drawn, so the entities
			// themselves are not changed.
			using (new DirectSketch(pnt, mat))
			{
				foreach (LinkListNode<Entity> ent in ents)
				{
					ent.Data.DirectDraw(pnt, rd, DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
				}
			}

			// With the example offset, extents (0,0)-(4,3) are drawn as a dashed rectangle from
			// (5,2) to (9,5); extents that are not Valid draw no rectangle.
			if (ext.Valid)
			{
				// The painter state is saved and restored around the dashed style so the base
				// class's temporary graphics are drawn with the original style.
				GraphicAttributes gat = pnt.Save();
				pnt.LineStyle = LineStyle.Dash2;
				pnt.DrawRectangleT(ext.Left + dx, ext.Bottom + dy, ext.Right + dx, ext.Top + dy);
				pnt.Restore(gat);
			}

			base.OnPaintTempGraphics(s);
		}

		public override string GetRunningText(Point2d cursorpos)
		{
			// With a base point set, the running text gives the angle and distance from it to the
			// cursor.
			if (BasePoint != null)
				return CalcRunningTextAngleDist(BasePoint, cursorpos);
			else
				return base.GetRunningText(cursorpos);
		}
	}
}
