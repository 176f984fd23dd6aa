/*
 * Runs the polyline drawing command: it asks for a first point, adds a polyline holding only that
 * point to the drawing, and hands it to InputPolyline to collect the remaining points.
 */
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
	internal class CommandPolyline : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.Polyline;
			unique_id = "{0F58E5F9-7E04-4R85-BX84-0R4D2FN8J797}";
		}

		public void Execute()
		{
			Drawing drawingOrExcept = CoreAPI.GetDrawingOrExcept();
			CoreAPI.UnselectAll();
			Point2d firstPoint;
			InputResult point = CoreAPI.GetPoint(out firstPoint, drawingOrExcept.Variables.LastPoint, LTF.SpecifyFirstPoint, null, null, GetPointFlags.SetLastPoint);
			if (point == InputResult.Cancel)
			{
				return;
			}
			Poly2d poly2d = new Poly2d();
			poly2d.Add(firstPoint);
			EntityPoly entityPoly = new EntityPoly(poly2d);
			LinkListNode<Entity> node = drawingOrExcept.AddEntity(entityPoly);
			drawingOrExcept.Variables.LastPoint = new Point2d(firstPoint);
			new InputPolyline(drawingOrExcept, entityPoly).Activate();
			// If no point beyond the first was added, the one-node entity is erased so the drawing
			// keeps no single-point polyline.
			if (entityPoly.Poly.NodeCount <= 1)
			{
				drawingOrExcept.EraseEntity(node);
			}
		}
	}
}
