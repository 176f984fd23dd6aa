/*
 * Runs the Boolean command, combining closed shapes (circles, full ellipses, closed polylines) by
 * union, subtract, intersect or a winding-based union. BooleanSelect lets the user pick entities
 * or choose the operation. Subtract and Intersect then collect two separate sets. The chosen
 * entities are flattened into regions with forced orientations and passed to PolyClip2d. The
 * result polys are added to the drawing, and the source entities are erased.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
	internal class CommandBoolean : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.Boolean;
			unique_id = "JKF3";
		}

		/// <summary>
		/// Callbacks handed to PolyClip2d during union. They draw an intermediate arc or point, and
		/// they halt for a redraw when halt is set.
		/// </summary>
		void DrawArc(Genamo.Arc2d a, int col, bool halt)
		{
			CadAPI.AddArc(a, col);
			if (halt)
			{
				CoreAPI.RedrawHalt();
			}
		}

		void DrawPoint(Point2d pt, int col, bool halt)
		{
			CadAPI.AddPoint(pt, col);
			if (halt)
			{
				CoreAPI.RedrawHalt();
			}
		}

		public void Execute()
		{
			Drawing drw = CoreAPI.GetDrawingOrExcept();
			List<LinkListNode<Entity>> s1 = new List<LinkListNode<Entity>>();
			List<LinkListNode<Entity>> s2 = new List<LinkListNode<Entity>>();

			BooleanSelect select = new BooleanSelect();
			select.Filter += new EntityFilterDelegate(ss_Filter);
			// Choosing an option other than Union ends the selection with OK. The test proceeds
			// whenever the input succeeds or another operation was chosen.
			if (select.Activate() == InputResult.OK || select.type != BoolType.Union)
			{
				// Winding always asks for a fresh selection, and so does Union when nothing was
				// selected before the option.
				if (select.type == BoolType.Winding || (select.type == BoolType.Union && select.SelectedEntites.Count <= 0))
				{
				
					InputSelect input = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.Reselect);
					input.Filter += new EntityFilterDelegate(ss_Filter);
					if (input.Activate() != InputResult.OK)
					{
						return;
					}
						
					s1 = input.SelectedEntites;			
				}
				else
				{
					if (select.type != BoolType.Union)
					{
						string prompt1 = LTF.SelectObjects + " "+LTF.SelectSetTwo;
						string prompt2 = LTF.SelectObjects + " " + LTF.SelectSetOne;
						if (select.type == BoolType.Subtract)
						{
							prompt1 = LTF.SelectSubtractFrom;
							prompt2 = LTF.SelectSubtractWith;
						}
						if (!SelectTwoSets(s1, s2, prompt1, prompt2))
						{
							return;
						}
					}
					else
					{
						s1 = select.SelectedEntites;
					}
				}

				Region2d r1 = new Region2d();
				Region2d r2 = new Region2d();

				foreach(LinkListNode<Entity> node in s1)
				{
					Entity e = node.Data;
					Region2d nr = e.ToRegion(CoreAPI.SystemVariables.FlattenAccuracy);
					// Set-one polys are forced CCW, except with Winding, which keeps each poly's
					// own direction.
					if (select.type != BoolType.Winding)
					{
						foreach(Poly2d p in nr.Polys)
						{
							p.Direction = Direction.CCW;
						}
					}				
					r1.Add(nr);					
				}

				foreach(LinkListNode<Entity> node in s2)
				{
					Entity e = node.Data;
					Region2d nr = e.ToRegion(CoreAPI.SystemVariables.FlattenAccuracy);
					foreach(Poly2d p in nr.Polys)
					{
						// For Subtract, set-two polys are made CW. They are then added to set one
						// and passed to the same Union call, so the subtraction rests on the
						// opposite orientation.
						if (select.type == BoolType.Subtract)
						{
							p.Direction = Direction.CW;
						}
						else
						{
							p.Direction = Direction.CCW;
						}
						
					}
					r2.Add(nr);
				}

				Region2d res = new Region2d();
				switch (select.type)
				{
					case BoolType.Union:
					case BoolType.Winding:
						PolyClip2d.DrawArc = new PolyClip2d.DrawArcDelegate(DrawArc);
						PolyClip2d.DrawPoint = new PolyClip2d.DrawPointDelegate(DrawPoint);
						res = PolyClip2d.Union(r1, false, false);
						break;
					case BoolType.Subtract:
						r1.Add(r2);
						res = PolyClip2d.Union(r1, false, false);
						break;
					case BoolType.Intersect:
						res = PolyClip2d.Intersect(r1, r2);
						break;
				}

				foreach(Poly2d p in res.Polys)
				{
					// Closed result polys take the current colour, and open ones are drawn red.
					CadAPI.AddPoly(p, p.Closed ? CadColor.CurrentColor : CadColor.Red);
				}

				// The source entities are erased only after the results have been added.
				drw.EraseEntities(s1);
				drw.EraseEntities(s2);
			}
		}

		/// <summary>
		/// Fills s1 and s2 from two prompts. The second filter excludes anything already in s1, so
		/// no entity ends up in both sets. It returns false if either selection is not OK.
		/// </summary>
		private bool SelectTwoSets(List<LinkListNode<Entity>> s1, List<LinkListNode<Entity>> s2, string p1, string p2)
		{
			InputSelect input = new InputSelect(p1, null, InputSelectStyle.Reselect);
			input.Filter += new EntityFilterDelegate(ss_Filter);
			if (input.Activate() != InputResult.OK)
			{
				return false;
			}
			s1.AddRange(input.SelectedEntites);

			input = new InputSelect(p2, null, InputSelectStyle.Reselect);
			input.Filter += new EntityFilterDelegate(ss_Filter);
			input.Filter += new EntityFilterDelegate((Entity e) => 
			{
				return s1.Find((LinkListNode<Entity> n) => { return (n.Data == e); }) == null;
			});
			if (input.Activate() != InputResult.OK)
			{
				return false;
			}
			s2.AddRange(input.SelectedEntites);

			return true;
		}

		/// <summary>
		/// Accepts only closed shapes: circles, ellipses that are not arcs, and closed polylines.
		/// </summary>
		private bool ss_Filter(Entity ent)
		{
			if (ent is EntityCircle)
			{
				return true;
			}

			EntityEllipse ee = ent as EntityEllipse;
			if (ee != null && !ee.Ellipse.IsArc())
			{
				return true;
			}

			EntityPoly ep = ent as EntityPoly;
			if (ep != null && ep.Poly.Closed)
			{
				return true;
			}

			return false;
		}
	}

	/// <summary>
	/// Selection input that also offers the operation options. type starts as Union and keeps the
	/// last option chosen.
	/// </summary>
	class BooleanSelect : InputSelect
	{
		internal BoolType type = BoolType.Union;

		public BooleanSelect() : base(LTF.SelectObjects, null, InputSelectStyle.Reselect)
		{}
		
		public override void GetCmdOptions(List<CmdOption> res)
		{
			res.Add(new CmdOption(
				"Boolean_Union",
				LTF.Union,
				null,
				CommandOptionFlag.RightMenu | CommandOptionFlag.Console,
				new ShortCutEx(ShortKeys.CmdBooleanUnion)));

			res.Add(new CmdOption(
				"Boolean_Subtract",
				LTF.Subtract,
				null,
				CommandOptionFlag.RightMenu | CommandOptionFlag.Console,
				new ShortCutEx(ShortKeys.CommandBooleanSubtract)));

			res.Add(new CmdOption(
				"Boolean_Intersect",
				LTF.Intersect,
				null,
				CommandOptionFlag.RightMenu | CommandOptionFlag.Console,
				new ShortCutEx(ShortKeys.CommandBooleanIntersect)));

			res.Add(new CmdOption(
				"Winding",
				"Winding",
				null,
				CommandOptionFlag.RightMenu | CommandOptionFlag.Console, 
				new ShortCutEx(ShortKeys.CommandBooleanWinding)));
							
			res.Add(null);
			base.GetCmdOptions(res);
		}

		public override void OnCmdOption(CmdOption opt)
		{
			if(opt.ID == "Boolean_Subtract")
			{
				type = BoolType.Subtract;
				CoreAPI.Echo(CoreAPI.NotifyString(LTF.Subtract));
			}
			else if(opt.ID == "Boolean_Union")
			{
				type = BoolType.Union;
				CoreAPI.Echo(CoreAPI.NotifyString(LTF.Union));
			}
			else if (opt.ID == "Boolean_XOR")
			{
				type = BoolType.XOR;
				CoreAPI.Echo(CoreAPI.NotifyString(LTF.XOR));
			}
			else if (opt.ID == "Boolean_Intersect")
			{
				type = BoolType.Intersect;
				CoreAPI.Echo(CoreAPI.NotifyString(LTF.Intersect));
			}
			else if (opt.ID == "Winding")
			{
				type = BoolType.Winding;
				CoreAPI.Echo("Winding");
			}
			else
			{
				base.OnCmdOption(opt);
				return;
			}

			// Any recognised operation option finishes the selection immediately, with whatever
			// was picked so far.
			InputResult = DALVEREX.DORROTRA.InputResult.OK;			
		}
	}
}
