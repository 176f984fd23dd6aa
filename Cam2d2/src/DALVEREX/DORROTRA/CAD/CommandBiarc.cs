/*
 * Joins two ends with a smooth connection made of two arcs, in a pick loop that ends when either
 * selection is cancelled. Picking the same entity twice bridges its end back to its start and
 * closes it. Picking two entities joins their picked ends into one polyline: the polyline replaces
 * the first entity, which also gives it its properties, and the second entity is erased. The picks
 * are kept in static fields while a round runs.
 */
using System;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
	class CommandBiarc : IUserCommand
	{
		static LinkListNode<Entity> ent1;
		static LinkListNode<Entity> ent2;

		public void GetCommandInfo(out String name, out String unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.SmoothConnect;
			unique_id = CoreAPI.UID_COMMAND_BIARC;
			CommandCustom.Add(unique_id, false);
		}

		public void Execute()
		{
			Point2d selpnt1, selpnt2;
			Poly2d chain1, chain2;
			double vangle1, vangle2;
			Arc2d biarc1 = null, biarc2 = null;
			EntityPoly ep;
			while (true)
			{
				if (CoreAPI.SelectEntity(out ent1, out selpnt1, LTF.SpecifyFirstObject, null, FilletFilter) != InputResult.OK) break;
				if (CoreAPI.SelectEntity(out ent2, out selpnt2, LTF.SpecifySecondObject, null, FilletFilter) != InputResult.OK) break;
				// One entity picked twice: the arcs leave the end along the end tangent and arrive
				// at the start along the start tangent, then the chain is closed.
				if (ent1 == ent2)
				{
					chain1 = ent1.Data.ToPoly();
					chain1.Eval(0, out vangle1);
					chain1.Eval(1, out vangle2);
					if (Calc.Biarc(chain1.End, Vector2d.CreateFromAngle(vangle2), chain1.Start, Vector2d.CreateFromAngle(vangle1), ref biarc1, ref biarc2))
					{
						chain1.Closed = false;
						chain1.Add(biarc1);
						chain1.Add(biarc2);
						chain1.TryClose();
						ep = new EntityPoly(chain1);
						ent1.Data.CopyBasePropertiesTo(ep);
						CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, ent1, ep);
					}
				}
				else
				{
					chain1 = ent1.Data.ToPoly();
					double param = chain1.Param(chain1.ClosestPoint(selpnt1));
					chain2 = ent2.Data.ToPoly();
					double param2 = chain2.Param(chain2.ClosestPoint(selpnt2));
					// The code treats parameter 0 as the start and 1 as the end, as the Eval calls
					// do. A first pick at 0.2 reverses chain1, so its picked end becomes End. A
					// second pick at 0.8 reverses chain2, so its picked end becomes Start.
					if (param <= 0.5) chain1.Reverse();
					if (param2 >= 0.5) chain2.Reverse();
					chain1.Eval(1, out vangle1);
					chain2.Eval(0, out vangle2);
					if (Calc.Biarc(chain1.End, Vector2d.CreateFromAngle(vangle1), chain2.Start, Vector2d.CreateFromAngle(vangle2), ref biarc1, ref biarc2))
					{
                        // The joined polyline runs through chain1, then the two arcs, then chain2.
                        Poly2d np = new Poly2d();
                        np.Add(chain1, false);
                        np.Add(biarc1);
                        np.Add(biarc2);
                        np.Add(chain2, false);
						ep = new EntityPoly(np);
						ent1.Data.CopyBasePropertiesTo(ep);
						CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, ent1, ep);
						CoreAPI.CurrentDrawing.EraseEntity(ent2);
					}
				}
			}
		}

		/// <summary>
		/// Both picks may be polylines, lines, arcs or elliptical arcs.
		/// </summary>
		static bool FilletFilter(Entity ent)
		{
			EntityEllipse e = ent as EntityEllipse;
			if (e != null && e.Ellipse.IsArc()) return true; // accepting only elliptical arcs
			return (ent is EntityPoly || ent is EntityLine || ent is EntityArc);
		}
	}
}
