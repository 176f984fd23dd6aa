/*
 * Breaks one picked curve at points the user gives. Execute takes the entity, then gathers points
 * until GetPoint returns anything other than OK. Each point is snapped onto the entity and marked
 * with a temporary point entity. It then sends the points to the Break method for the entity's
 * type, which turns them into parameters or angles, splits the geometry and adds each piece as a
 * new entity with the original's base properties before erasing the original. The Break methods
 * use the drw field that Execute sets first.
 */
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
	/// <summary>
	/// Command Break
	/// Breaks an entity on the given points.
	/// </summary>
	public class CommandBreak : IUserCommand
	{
		private Drawing drw;
		//------------------------------------------------------------------------------
		// IUserCommand
		//------------------------------------------------------------------------------
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name       = LTF.Break;
			unique_id  = "DALVEREX.DORROTRA.CAD.CommandBreak";
		}
		//------------------------------------------------------------------------------
		// Execute
		//------------------------------------------------------------------------------
		public void Execute()
		{
			drw = CoreAPI.GetDrawingOrExcept();
			CoreAPI.UnselectAll();

			// Marker point entities shown at each snapped pick; they are erased after the break so
			// they don't stay in the drawing.
			List<LinkListNode<Entity>> tmpPoints = new List<LinkListNode<Entity>>();

			// Select Entity
			LinkListNode<Entity> node;
			InputResult result = CoreAPI.SelectEntity(out node, LTF.SelectObject, null);
			if (result != InputResult.OK) { return; }

			Point2d p;
			List<Point2d> pl = new List<Point2d>();
			CoreAPI.EchoLine("");
			// Any result other than OK ends input, and the points gathered so far are still used
			// for the break.
			while (CoreAPI.GetPoint(out p, null, LTF.SpecifyPoint, null, null, GetPointFlags.SetLastPoint) == InputResult.OK)
			{
				// Snapping puts each point on the curve so that the later Param call gets a point
				// that lies on it. An unsupported type returns at the first point, before any
				// marker is added.
				if (node.Data is EntityEllipse)
				{
					p = (node.Data as EntityEllipse).Ellipse.ClosestPoint(p);
				}
				else if (node.Data is EntityArc)
				{
					p = (node.Data as EntityArc).Arc.ClosestPoint(p);
				}
				else if (node.Data is EntityCircle)
				{
					p = (node.Data as EntityCircle).Circle.ClosestPoint(p);
				}
				else if (node.Data is EntityLine)
				{
					p = (node.Data as EntityLine).Line.ClosestPoint(p);
				}
				else if (node.Data is EntityPoly)
				{
					p = (node.Data as EntityPoly).Poly.ClosestPoint(p);
				}
				else
				{
					CoreAPI.Echo(CoreAPI.NotifyString(LTF.NotPossible));
					return;
				}
				pl.Add(p);
				tmpPoints.Add(CadAPI.AddPoint(p, ColorMethodType.byEntity));
			}

			// The type check runs again here because the loop may end before any point is given.
			if (node.Data is EntityEllipse)
			{
				BreakEllipse(node, pl);
			}
			else if (node.Data is EntityArc)
			{
				BreakArc(node, pl);
			}
			else if (node.Data is EntityCircle)
			{
				BreakCircle(node, pl);
			}
			else if (node.Data is EntityLine)
			{
				BreakLine(node, pl);
			}
			else if (node.Data is EntityPoly)
			{
				BreakPoly(node, pl);
			}
			else
			{
				CoreAPI.Echo(CoreAPI.NotifyString(LTF.NotPossible));
			}
			
			// Clean up
			drw.EraseEntities(tmpPoints);
			CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
		}
		//------------------------------------------------------------------------------
		// BreakPoly
		//------------------------------------------------------------------------------
		private void BreakPoly(LinkListNode<Entity> entity, List<Point2d> pts)
		{
			Poly2d poly = (entity.Data as EntityPoly).Poly;
			List<double> parameters = new List<double>();
			foreach (Point2d p in pts)
			{
				// Param maps each snapped point to its position along the polyline, and Split cuts
				// at those values.
				parameters.Add(poly.Param(p));
			}
			List<Poly2d> ps = poly.Split(parameters);
			foreach (Poly2d p in ps)
			{
				// Pieces shorter than 1e-06 are skipped, so no near-zero-length entity is added.
				if (p.Length < 1e-06){ continue; }
				EntityPoly ep = new EntityPoly(p);
				entity.Data.CopyBasePropertiesTo(ep);
				CoreAPI.AddEntity(drw, ep);
			}
			// The original is erased only after all pieces are added.
			drw.EraseEntity(entity);
		}
		//------------------------------------------------------------------------------
		// BreakLine
		//------------------------------------------------------------------------------
		private void BreakLine(LinkListNode<Entity> entity, List<Point2d> pts)
		{
			Line2d line = (entity.Data as EntityLine).Line;
			List<double> parameters = new List<double>();
			foreach (Point2d p in pts)
			{
				parameters.Add(line.Param(p));
			}
			List<Line2d> ls = line.Split(parameters);
			foreach (Line2d l in ls)
			{
				// Uses the same 1e-06 length filter as BreakPoly.
				if (l.Length < 1e-06){ continue; }
				EntityLine el = new EntityLine(l);
				entity.Data.CopyBasePropertiesTo(el);
				CoreAPI.AddEntity(drw, el);
			}
			drw.EraseEntity(entity);
		}
		//------------------------------------------------------------------------------
		// BreakCircle
		//------------------------------------------------------------------------------
		private void BreakCircle(LinkListNode<Entity> entity, List<Point2d> pts)
		{
			Circle2d circle = (entity.Data as EntityCircle).Circle;
			List<double> angles = new List<double>();
			// A point is dropped when a later point equals it within 1e-06, so only the last of
			// each group is kept. For example, picks A, B, A2 with A2 within 1e-06 of A give two
			// angles, from B and A2.
			for (int i = 0; i < pts.Count; i++)
			{
				bool ignorePoint = false;
				// Ignore too close points (equal up to the tolerance)
				for (int j = i+1; j < pts.Count; j++)
				{
					if (pts[i].Equals(pts[j], 1e-06))
					{
						ignorePoint = true;
						break;
					}
				}
				if (!ignorePoint)
				{
					// Each kept point becomes its angle as seen from the circle centre.
					angles.Add(circle.Center.Angle(pts[i]));
				}
			}
			// With fewer than two distinct angles, the method returns before splitting or erasing,
			// so the circle stays as it is.
			if (angles.Count < 2){ return; }
			List<Arc2d> arcs = circle.Split(angles);
			foreach (Arc2d a in arcs)
			{
				if (a.Length < 1e-06){ continue; }
				EntityArc ea = new EntityArc(a);
				entity.Data.CopyBasePropertiesTo(ea);
				CoreAPI.AddEntity(drw, ea);
			}
			drw.EraseEntity(entity);
		}
		//------------------------------------------------------------------------------
		// BreakArc
		//------------------------------------------------------------------------------
		private void BreakArc(LinkListNode<Entity> entity, List<Point2d> pts)
		{
			Arc2d arc = (entity.Data as EntityArc).Arc;
			List<double> parameters = new List<double>();
			foreach (Point2d p in pts)
			{
				// An arc is cut by parameters, like the line and polyline, and not by angles like
				// the full circle.
				parameters.Add(arc.Param(p));
			}
			List<Arc2d> ls = arc.Split(parameters);
			foreach (Arc2d l in ls)
			{
				if (l.Length < 1e-06) {continue;}
				EntityArc ea = new EntityArc(l);
				entity.Data.CopyBasePropertiesTo(ea);
				CoreAPI.AddEntity(drw, ea);
			}
			drw.EraseEntity(entity);
		}
		//------------------------------------------------------------------------------
		// BreakEllipse
		//------------------------------------------------------------------------------
		private void BreakEllipse(LinkListNode<Entity> entity, List<Point2d> pts)
		{
			Ellipse2d ellipse = (entity.Data as EntityEllipse).Ellipse;
			List<double> parameters = new List<double>();
			foreach (Point2d p in pts)
			{
				// An ellipse follows the same parameter, split, filter, add and erase steps as the
				// other curve types.
				parameters.Add(ellipse.Param(p));
			}
			List<Ellipse2d> el = ellipse.Split(parameters);
			foreach (Ellipse2d e in el)
			{
				if (e.Length < 1e-06){ continue; }
				EntityEllipse ee = new EntityEllipse(e);
				entity.Data.CopyBasePropertiesTo(ee);
				CoreAPI.AddEntity(drw, ee);
			}
			drw.EraseEntity(entity);
		}
	}
}
