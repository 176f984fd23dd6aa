/*
 * Rounds the corner between two picked curves with an arc of a set radius, or with radius zero
 * trims or extends them until they meet. Execute asks for the radius and hands it to Apply, which
 * loops over pairs of picks. Lines, arcs and circles become Arc2d legs. ComputeFilletArc finds the
 * fillet circle's center where the legs, offset by the radius, cross, and TrimFilletLegArcs cuts
 * the legs at the fillet's ends. Two picks on one polyline are edited in place by
 * FilletPolySegment, while a polyline picked with another entity is exploded first. The static
 * pick fields carry the current picks into these helpers, so they must be set before the helpers
 * run.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
	internal class CommandFillet : IUserCommand
	{
		/// <summary>
		/// FilletFilter, ComputeFilletArc, TrimFilletLegArcs and ComputeParalellFillet read these
		/// current picks instead of taking them as parameters.
		/// </summary>
		static LinkListNode<Entity> ent1;
		static LinkListNode<Entity> ent2;
		static Point2d pick1;
		static Point2d pick2;

		public void GetCommandInfo(out String name, out String unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.Fillet;
			unique_id = CoreAPI.UID_COMMAND_FILLET;
		}

		public void Execute()
		{
			FilletDistance id = new FilletDistance(LTF.Radius, CadAPI.Variables.FilletRadius);
			if (id.Activate() == InputResult.Cancel) return;
			double filletradius;
			// The zero option skips the save, so the stored default radius is left unchanged.
			if (id.zero) filletradius = 0;
			else
			{
				filletradius = id.SelectedDistance;
				CadAPI.Variables.FilletRadius = filletradius;
			}			
			Apply(filletradius);
		}

		class FilletDistance : InputDistance
		{
			/// <summary>
			/// Set by the zero option, which ends the input with OK even though no distance was
			/// typed.
			/// </summary>
			public bool zero;

			public FilletDistance(String prompt, double defdist) : base(prompt, null, defdist) {}
			
			public override void GetCmdOptions(List<CmdOption> res)
			{
				res.Add(new CmdOption(CoreAPI.SNA.OZero, LTF.FilletZero, null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx(ShortKeys.CommandFilletZero)));
				res.Add(null);
				base.GetCmdOptions(res);
			}

			public override void OnCmdOption(CmdOption opt)
			{
				if (opt.ID == CoreAPI.SNA.OZero)
				{
					CoreAPI.EchoLine(CoreAPI.CommandString(LTF.FilletZero));
					zero = true;
					InputResult = InputResult.OK;
				}
				else base.OnCmdOption(opt);
			}
		}

		/// <summary>
		/// Filter for the second pick. A polyline is accepted even if it was also the first pick,
		/// so two picks on one polyline reach the in-place path. Any other entity equal to the
		/// first pick is refused. Of the rest, only lines, arcs and circles pass.
		/// </summary>
		static bool FilletFilter(Entity ent)
		{
			if (ent is EntityPoly) return true;
			if (ent1 != null && ent == ent1.Data) return false;
			if (ent is EntityLine || ent is EntityArc || ent is EntityCircle) return true;
			return false;
		}

		/// <summary>
		/// Turns a leg into an Arc2d and returns false for any other entity type. trim tells Apply
		/// whether the leg's entity may be replaced. A circle becomes an arc around its center with
		/// trim false, so the circle itself stays whole.
		/// </summary>
		static bool GetArc(out Arc2d arc, Entity ent, ref bool trim)
		{
			trim = true;
			if (ent is EntityArc) arc = new Arc2d(((EntityArc)ent).Arc);
			else if (ent is EntityLine) arc = Arc2d.CreateFromLine(((EntityLine)ent).Line);
			else if (ent is EntityCircle)
			{
				trim = false;
				Circle2d circle = ((EntityCircle)ent).Circle;
				arc = Arc2d.CreateCRAA(circle.Center, circle.Radius, 0, 4, Direction.CCW); 
			}
			else
			{
				arc = null;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Finds the foot point on the leg's full line or full circle rather than on its bounded
		/// part, so tangent points beyond a segment's ends still count.
		/// </summary>
		static Point2d ClosestInfinite(Point2d from, Arc2d on)
		{
			if (on.Linear) return Line2d.CreateFromArc(on).ClosestPointInfinite(from);
			else
			{
				Circle2d circle = new Circle2d(on.Center, on.Radius);
				return circle.ClosestPoint(from);
			}
		}

		/// <summary>
		/// Each leg is offset by the radius toward the midpoint of the two picks, and the crossings
		/// of the offset curves are the candidate centers. Around each center, the fillet circle is
		/// split at the angles of its foot points on the two legs, and the part with the smaller
		/// sweep is kept. The candidate arc nearest pick2 wins.
		/// </summary>
		static bool ComputeFilletArc(Arc2d arc1, Arc2d arc2, double filletrad, out Arc2d filletarc)
		{
			Point2d tratt;           // middle point between picks			
			Arc2d tarc1 = new Arc2d(arc1);
			Arc2d tarc2 = new Arc2d(arc2);
			tratt = new Line2d(pick1, pick2).MidPoint;
			// Below 1e-06 the legs are not offset, so the candidate center is the sharp corner
			// itself and the fillet has zero radius.
			if (!(filletrad < 1e-06))
			{
				// For a circle, the offset is -filletrad if the other pick lies inside it and
				// +filletrad otherwise. Other legs take their side from OffsetSide at the picks'
				// midpoint.
				if(ent1.Data is EntityCircle) tarc1 = arc1.Offset(((EntityCircle)ent1.Data).Circle.Contains(pick2) ? -filletrad : filletrad);
				else tarc1 = arc1.Offset(CadUtil.OffsetSide(arc1.ToPoly(), tratt) == Side.Right ? filletrad : -filletrad);
				if (ent2.Data is EntityCircle) tarc2 = arc2.Offset(((EntityCircle)ent2.Data).Circle.Contains(pick1) ? -filletrad : filletrad);
				else tarc2 = arc2.Offset(CadUtil.OffsetSide(arc2.ToPoly(), tratt) == Side.Right ? filletrad : -filletrad);
			}
			filletarc = null;
			List<Point2d> biarcs = new List<Point2d>();
			int count = 0;
			// Two circles can cross twice, giving two candidate centers to choose between below.
			if (arc1.Linear && arc2.Linear) biarcs = Intersect2d.LineLine(Line2d.CreateFromArc(tarc1), Line2d.CreateFromArc(tarc2));
			else if (arc1.Linear) biarcs = Intersect2d.CircleLine(tarc2, Line2d.CreateFromArc(tarc1));
			else if (arc2.Linear) biarcs = Intersect2d.CircleLine(tarc1, Line2d.CreateFromArc(tarc2));
			else biarcs = Intersect2d.CircleCircle(tarc1, tarc2);
			count = biarcs.Count;
			if (count == 0) return false;
			Arc2d foundarc = null;
			Circle2d circle;
			Point2d pnt1, pnt2;
			Arc2d arctemp1 = null, arctemp2 = null;
			for (int i = 0; i < count; i++)
			{
				circle = new Circle2d(biarcs[i], filletrad);
				pnt1 = null;
				pnt2 = null;
				pnt1 = ClosestInfinite(circle.Center, arc1);
				pnt2 = ClosestInfinite(circle.Center, arc2);
				circle.Split(circle.Center.Angle(pnt1), circle.Center.Angle(pnt2), ref arctemp1, ref arctemp2);
				// Reversing the second part before comparing sweeps; whichever sweep is smaller
				// ends up in arctemp1.
				arctemp2.Reverse();
				if(arctemp2.SweepAngle < arctemp1.SweepAngle) arctemp1 = arctemp2;
				if (foundarc == null || arctemp1.Distance(pick2) < foundarc.Distance(pick2)) foundarc = arctemp1;
			}
			if (foundarc == null) return false;
			Point2d temp = arc1.ClosestPoint(pick1);
			filletarc = foundarc;
			return true;
		}

		static void Swap(ref int a, ref int b)
		{
			int temp = a;
			a = b;
			b = temp;
		}

		/// <summary>
		/// Fillets the corner between two edges of a polyline in place and returns false when that
		/// is not possible. Adjacent edges, including the last and first edges of a closed
		/// polyline, get a new fillet edge inserted between them. Edges two apart are handled only
		/// when both are straight, and then the edge between them is rebuilt as the fillet. Outside
		/// whole-polyline mode, the pair is first ordered so that seg1 comes first along the path.
		/// </summary>
		static bool FilletPolySegment(ref Poly2d inp, int seg1, int seg2, double filletrad, bool fullpolyfillet)
		{
			Arc2d foundarc, arc1, arc2;
			bool match = false;
			if (!fullpolyfillet && inp.Closed && inp.EdgeCount == 3 && Math.Abs(seg2 - seg1) == 2)
			{
				// A triangle's first and last edges are two apart but meet at its start: the last
				// one comes first.
				if (seg1 < seg2) Swap(ref seg1, ref seg2);
				match = true;
			}
			else if (seg2 - seg1 <= 2 && seg2 - seg1 > 0) match = true;
			else if (seg1 - seg2 <= 2 && seg1 - seg2 > 0)
			{
				// Picks given in reverse are swapped: edges 5 then 3 become seg1 3 and seg2 5. In
				// whole-polyline mode the caller's order is kept.
				if (!fullpolyfillet) Swap(ref seg1, ref seg2);
				match = true;
			}
			else if (inp.Closed)
			{
				// Handles the wrap on a closed polyline. With 6 edges, seg1 5 and seg2 0 give
				// moveby 0+6-5 = 1, so the pair is adjacent across the wrap.
				int moveby = (seg2 + inp.EdgeCount) - seg1;
				if (moveby > 0 && moveby <= 2) match = true;
				if (!match)
				{
					moveby = (seg1 + inp.EdgeCount) - seg2;
					if (moveby > 0 && moveby <= 2)
					{
						if (!fullpolyfillet) Swap(ref seg1, ref seg2);
						match = true;
					}
				}
			}
			if (seg2 == seg1 + 1 || (inp.Closed && seg2 == (seg1 + 1) % inp.EdgeCount))
			{   // last one will cause a problem if it is joined
				arc1 = inp.Arc(seg1);
				arc2 = inp.Arc(seg2);
				// Edges that are already tangent to each other have no corner to fillet.
				if (Calc.AngleEquals(arc1.EndTangent, arc2.StartTangent, 1e-06)) return false;
				if (!ComputeFilletArc(arc1, arc2, filletrad, out foundarc)) return false;
				if (!TrimFilletLegArcs(foundarc, true, true, filletrad, ref arc1, ref arc2)) return false;
				// The second edge's start vertex moves to its trimmed start, and both edges take
				// their new bulges. For a non-zero radius, a vertex at the fillet start that
				// carries the fillet's bulge is inserted before seg2, so the fillet becomes its
				// own edge.
				inp.Points[seg2].x = arc2.Start.X;  // Update next segment start point
				inp.Points[seg2].y = arc2.Start.Y;
				inp.Points[seg2].Bulge = arc2.Bulge;
				inp.Points[seg1].Bulge = arc1.Bulge;
				if (filletrad > 1e-06) inp.Points.Insert(seg2, new PolyPoint2d(new PolyPoint2d(foundarc.Start.x, foundarc.Start.y, foundarc.Bulge)));
				return true;
			}
			if (seg2 == seg1 + 2 || (inp.Closed && seg2 == (seg1 + 2) % inp.EdgeCount))
			{
				arc1 = inp.Arc(seg1);
				arc2 = inp.Arc(seg2);
				if (!arc1.Linear || !arc2.Linear) return false;
				// The pair is rejected when the first edge's end lies farther from the second
				// edge's line than its start does.
				if (arc1.End.Distance(ClosestInfinite(arc1.End, arc2)) > arc1.Start.Distance(ClosestInfinite(arc1.Start, arc2))) return false;
				if (!ComputeFilletArc(arc1, arc2, filletrad, out foundarc)) return false;
				if (!TrimFilletLegArcs(foundarc, true, true, filletrad, ref arc1, ref arc2)) return false;
				// The vertex after seg1 becomes the fillet start and carries its bulge. seg2's
				// start vertex becomes the fillet end with zero bulge, so the middle edge turns
				// into the fillet. With zero radius the two vertices coincide, and the first one
				// is removed.
				int seg1no = (seg1 + 1) % inp.NodeCount; 
				int seg2no = seg2;   // seg2 % inp.NodeCount never happens by above rule that seg2 can't reach beyond the end in this case
				inp.Points[seg1no].x = foundarc.Start.X;
				inp.Points[seg1no].y = foundarc.Start.Y;
				inp.Points[seg1no].Bulge = foundarc.Bulge;
				inp.Points[seg2no].x = foundarc.End.X;
				inp.Points[seg2no].y = foundarc.End.Y;
				inp.Points[seg2no].Bulge = 0;
				if (filletrad <= 1e-06) inp.Points.RemoveAt(seg1no);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Cuts the legs so that leg1 ends at the fillet start and leg2 begins at the fillet end.
		/// Both legs are ref parameters and are changed in place. For a non-zero radius, each leg
		/// is first turned to run along the fillet's tangent, then trimmed. It is rejected if the
		/// new end no longer meets the fillet tangentially. For radius zero, the side of each leg
		/// to keep is chosen from the picks.
		/// </summary>
		public static bool TrimFilletLegArcs(Arc2d filletarc, bool trim1, bool trim2, double filletrad, ref Arc2d leg1, ref Arc2d leg2)
		{
			Arc2d tleg1, tleg2;
			bool zero = filletrad < 1e-06;
			if (trim1)
			{
				if (zero)
				{
					Point2d tratt1 = leg1.ClosestPoint(pick1);
					// A leg that passes through the fillet center is treated as a circle; the side
					// of the pick relative to the fillet point is then kept. A leg that stops short
					// of the fillet point has its end nearer that point carried on to it.
					if (leg1.Distance(filletarc.Center) < 0.001)                       // == circle
					{
						if (leg1.Param(tratt1) < leg1.Param(filletarc.Start)) leg1.SetEnd(filletarc.Start);
						else leg1.SetStart(filletarc.Start);
					}
					else if (leg1.Start.Distance(filletarc.Start) < leg1.End.Distance(filletarc.Start)) leg1.SetStart(filletarc.Start);
					else leg1.SetEnd(filletarc.Start);
				}
				else
				{
					// After the reversal leg1 runs into the fillet, so SetEnd keeps the part
					// before the fillet start.
					if (!Calc.AngleEquals(leg1.Tangent(filletarc.Start), filletarc.StartTangent, 1e-06)) leg1.Reverse();
					tleg1 = new Arc2d(leg1);
					tleg1.SetEnd(filletarc.Start);
					// A leg shorter than 1e-06 skips the tangent check; Apply erases such a leg.
					if (!zero && tleg1.Length > 1e-06 && !Calc.AngleEquals(tleg1.EndTangent, filletarc.StartTangent, 1e-06)) return false;
					leg1 = tleg1;
				}
			}
			if (trim2)
			{
				if (zero)
				{
					Point2d tratt2 = leg2.ClosestPoint(pick2);
					if (leg2.Distance(filletarc.Center) < 0.001)                       // == circle
					{
						if (leg2.Param(tratt2) < leg2.Param(filletarc.Start)) leg2.SetEnd(filletarc.End);
						else leg2.SetStart(filletarc.End);
					}
					else
					{
						// The leg does not pass through the center. A line has its end moved to
						// the fillet point if the piece from its end to that point is shorter, and
						// its start otherwise. An arc makes the same comparison but from pick2's
						// foot point in place of the leg ends.
						Arc2d tbottom1 = Arc2d.CreateCSE(leg2.Center, leg2.End, filletarc.Start, leg2.Direction);
						Arc2d tbottom2 = Arc2d.CreateCSE(leg2.Center, filletarc.Start, leg2.Start, leg2.Direction);
						if (leg2.Linear)
						{
							if (tbottom1.Length < tbottom2.Length) leg2.SetEnd(filletarc.Start);
							else leg2.SetStart(filletarc.Start);
						}
						else
						{
							tbottom1 = Arc2d.CreateCSE(leg2.Center, tratt2, filletarc.Start, leg2.Direction);
							tbottom2 = Arc2d.CreateCSE(leg2.Center, filletarc.Start, tratt2, leg2.Direction);
							if (tbottom1.Length < tbottom2.Length) leg2.SetEnd(filletarc.Start);
							else leg2.SetStart(filletarc.Start);
						}
					}
				}
				else 
				{
					if (!Calc.AngleEquals(leg2.Tangent(filletarc.End), filletarc.EndTangent, 1e-06)) leg2.Reverse();
					tleg2 = new Arc2d(leg2);
					tleg2.SetStart(filletarc.End);
					if (!zero && tleg2.Length > 1e-06 && !Calc.AngleEquals(tleg2.StartTangent, filletarc.EndTangent, 1e-06)) return false;
					leg2 = tleg2;
				}
			}
			return true;
		}

		/// <summary>
		/// Fillets every corner of each picked polyline, one polyline per round, until selection is
		/// cancelled. A copy is edited. Picks are placed at 0.99 along each edge and 0.01 along the
		/// next, the wrapping pair included, so the pick-based helpers see that corner. The
		/// original is erased and the cleaned copy is added.
		/// </summary>
		static void DoPolyFillet(double filletrad)
		{
			LinkListNode<Entity> ePolyline;
			while (true)
			{
                if (CoreAPI.SelectEntity(out ePolyline, LTF.SelectObject, null, ent => ent is EntityPoly) != InputResult.OK) return;
                EntityPoly polyInfo = (ePolyline.Data.Copy() as EntityPoly);
				var poly = polyInfo.Poly;
                int i = 0;
                // Both static picks name the polyline, so ComputeFilletArc's circle checks stay
                // false.
                ent1 = ent2 = ePolyline;
				for (; i < poly.EdgeCount; i++)
				{
					pick1 = poly.Arc(i).Eval(0.99);
					int i2 = (i + 1) % poly.EdgeCount;
					pick2 = poly.Arc(i2).Eval(0.01);
					// EdgeCount is read again each time because inserted fillets grow the
					// polyline. For example, filleting edges 0 and 1 inserts an edge at index 1.
					// This increment plus the loop's own then reaches the old edge 1, now at index
					// 2.
					if (FilletPolySegment(ref poly, i, i2, filletrad, true)) i++;
				}
				CoreAPI.CurrentDrawing.EraseEntity(ePolyline);
				polyInfo.Poly.Clean();
				CoreAPI.AddEntity(CoreAPI.CurrentDrawing, polyInfo);
			}
		}

        /// <summary>
        /// Works like DoPolyFillet, except that when an adjacent pair fails, edge i is retried with
        /// the edge two further on. There, a middle edge between two straight edges is rebuilt as a
        /// fillet of the new radius. The index does not skip after a success.
        /// </summary>
        static void DoPolyFilletChange(double filletrad)
        {
            LinkListNode<Entity> ePolyline;
            while (true)
            {
                if (CoreAPI.SelectEntity(out ePolyline, LTF.SelectObject, null, ent => ent is EntityPoly) != InputResult.OK) return;
                EntityPoly polyInfo = (ePolyline.Data.Copy() as EntityPoly);
                var poly = polyInfo.Poly;
                int i = 0;
                int miss = 0;
                ent1 = ent2 = ePolyline;
                for (; i < poly.EdgeCount; i++)
                {
                    pick1 = poly.Arc(i).Eval(0.99);
                    int i2 = (i + 1) % poly.EdgeCount;
                    pick2 = poly.Arc(i2).Eval(0.01);
                    if (!FilletPolySegment(ref poly, i, i2, filletrad, true))
                    {
                        i2 = (i + 2) % poly.EdgeCount;
                        pick2 = poly.Arc(i2).Eval(0.01);
                        if (!FilletPolySegment(ref poly, i, i2, filletrad, true)) miss++;
                    }
                }
                CoreAPI.CurrentDrawing.EraseEntity(ePolyline);
                polyInfo.Poly.Clean();
                CoreAPI.AddEntity(CoreAPI.CurrentDrawing, polyInfo);
            }
        }

		/// <summary>
		/// Pick loop. The first pick may switch to whole-polyline or change mode, which then runs
		/// for the rest of the command. Otherwise a second pick follows, and the fillet is computed
		/// and the legs trimmed. A fillet with a radius is added as a line or arc with the first
		/// entity's properties. Each trimmable leg replaces its entity, or is erased when shorter
		/// than 1e-06. The loop ends when either pick is cancelled.
		/// </summary>
		public static void Apply(double filletrad)
		{
			Arc2d arc1;
			Arc2d arc2;
			Arc2d filletarc;
			// GetArc sets these flags, and sets them to false for a circle so it is never replaced
			// or erased.
			bool move1 = true;
			bool move2 = true;

			Drawing dwg = CoreAPI.GetDrawingOrExcept();

			while (true)
			{
				CoreAPI.UnselectAll();
				InputFilletEntity ia1 = new InputFilletEntity();
				CoreAPI.Echo(ia1.MakePrompt(LTF.SpecifyFirstObject, null));
				if (ia1.Activate() != InputResult.OK) break;
				CoreAPI.EchoLine(LTF.Warning);
                if (ia1.PolyMode)
                {
                    DoPolyFillet(filletrad);
                    return;
                }
                if (ia1.ChangeMode)
                {
                    DoPolyFilletChange(filletrad);
                    return;
                }
                ent1 = ia1.SelectedEntity;
				// The first pick stays highlighted while the second is asked for.
				ent1.Data.Selected = true;
				pick1 = ia1.PickedPoint;
				CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
				InputResult inputresult = CoreAPI.SelectEntity(out ent2, out pick2, LTF.SpecifySecondObject, null, FilletFilter); 
				if (inputresult != InputResult.OK) break;
				// A polyline is exploded only when paired with a different entity; the segment
				// nearest its pick becomes the leg.
				if (ent1 != ent2)
				{
					if (ent1.Data is EntityPoly) ent1 = ExplodePolyFindSegment(ent1, pick1);
					if (ent2.Data is EntityPoly) ent2 = ExplodePolyFindSegment(ent2, pick2);
				}
				if (ent1.Data is EntityPoly && ent1 == ent2)
				{
					EntityPoly polyInfo = (((EntityPoly)ent1.Data).Copy() as EntityPoly);
					int seg1 = polyInfo.Poly.ClosestSegment(pick1);
					int seg2 = polyInfo.Poly.ClosestSegment(pick2);
					Poly2d poly = polyInfo.Poly;
					if (FilletPolySegment(ref poly, seg1, seg2, filletrad, false))
					{
						dwg.EraseEntity(ent1);
						polyInfo.Poly.Clean();
						CoreAPI.AddEntity(dwg, polyInfo);
						CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
					}
					else CoreAPI.EchoLine(LTF.NotPossible);
				}
				else if (ent1 == ent2) CoreAPI.EchoLine(LTF.NotPossible);
				else if (!GetArc(out arc1, ent1.Data, ref move1)) CoreAPI.EchoLine(LTF.NotPossible);
				else if (!GetArc(out arc2, ent2.Data, ref move2)) CoreAPI.EchoLine(LTF.NotPossible);
				else
				{
					// Parallel legs get a half-circle cap rather than a radius fillet, so the set
					// radius (zero too) is ignored in that case: the legs meet the cap's radius.
					double rad = filletrad;
					if (!(ent1.Data is EntityCircle) && !(ent2.Data is EntityCircle) && IsParalellSegments(arc1, arc2))
					{
						if (!ComputeParalellFillet(arc1, arc2, out filletarc)) continue;
						rad = filletarc.Radius;
					}
					else if (!ComputeFilletArc(arc1, arc2, filletrad, out filletarc))
					{
						CoreAPI.EchoLine(LTF.NotPossible);
						continue;
					}
					if (!TrimFilletLegArcs(filletarc, move1, move2, rad, ref arc1, ref arc2)) CoreAPI.EchoLine(LTF.NotPossible); 
					else
					{
						// A zero-radius fillet adds no entity; only the legs are trimmed so that
						// they meet.
						if (rad > 1e-06)
						{
							Entity tfilletarc;
							if (filletarc.Linear) tfilletarc = new EntityLine(new Line2d(filletarc.Start, filletarc.End));
							else tfilletarc = new EntityArc(filletarc);
							ent1.Data.CopyBasePropertiesTo(tfilletarc);
							CoreAPI.AddEntity(dwg, tfilletarc);
						}
						if (move1)
						{
							if (arc1.Length < 1e-06) dwg.EraseEntity(ent1);
							else
							{
								Entity geo;
								if (arc1.Linear) geo = new EntityLine(new Line2d(arc1.Start, arc1.End));
								else geo = new EntityArc(arc1);
								ent1.Data.CopyBasePropertiesTo(geo);
								CoreAPI.ReplaceEntity(dwg, ent1, geo);
							}
						}
						if (move2)
						{
							if (arc2.Length < 1e-06) dwg.EraseEntity(ent2);
							else
							{
								Entity geo;
								if (arc2.Linear) geo = new EntityLine(new Line2d(arc2.Start, arc2.End));
								else geo = new EntityArc(arc2);
								ent2.Data.CopyBasePropertiesTo(geo);
								CoreAPI.ReplaceEntity(dwg, ent2, geo);
							}
						}
						ent1 = null;
						ent2 = null;
					}
				}
			}
		}

        /// <summary> 
        /// Explodes the polyline into separate segments, erases the polyline
        /// and returns the segment closest to the pick point.
        /// </summary>
        static LinkListNode<Entity> ExplodePolyFindSegment(LinkListNode<Entity> epl, Point2d pick)
        {
            Poly2d poly = (epl.Data as EntityPoly).Poly;
            List<LinkListNode<Entity>> segments = new List<LinkListNode<Entity>>();
            Drawing dwg = CoreAPI.CurrentDrawing;
            foreach (Arc2d arc in poly)
            {
                if (arc.Linear)
                {
                    EntityLine linseg = new EntityLine(Line2d.CreateFromArc(arc));
                    epl.Data.CopyBasePropertiesTo(linseg);
                    segments.Add(CoreAPI.AddEntity(dwg, linseg));
                }
                else
                {
                    EntityArc arcseg = new EntityArc(arc);
                    epl.Data.CopyBasePropertiesTo(arcseg);
                    segments.Add(CoreAPI.AddEntity(dwg, arcseg));
                }
            }
            dwg.EraseEntity(epl);
            // Segments were added in edge order, so the index from ClosestSegment selects the
            // matching new entity.
            int seg = poly.ClosestSegment(pick);
            return segments[seg];
        }

        static bool ComputeParalellFillet(Arc2d arc1, Arc2d arc2, out Arc2d filletarc)
		{
			if (arc1.Param(arc1.ClosestPoint(pick1)) < 0.5) filletarc = Arc2d.CreateSED(arc1.Start, ClosestInfinite(arc1.Start, arc2), arc1.StartTangent + Math.PI);
			else filletarc = Arc2d.CreateSED(arc1.End, ClosestInfinite(arc1.End, arc2), arc1.EndTangent);

			return true;
		}

		/// <summary>
		/// Legs count as parallel when arc2's start, middle and end are equally far from arc1's
		/// full line or circle, within 0.0001, and that distance is not zero. Distances 5, 5, 5
		/// pass; 5, 6, 7 and 0, 0, 0 do not.
		/// </summary>
		static bool IsParalellSegments(Arc2d arc1, Arc2d arc2) //can use on all geometry ent1,ent2
		{
			double tol = 0.0001;
			double first1, mid1, last1;
            if (arc1.Linear)
            {
                Line2d en1l = Line2d.CreateFromArc(arc1);
                first1 = en1l.DistanceInfinite(arc2.Start);
                mid1 = en1l.DistanceInfinite(arc2.MidPoint);
                last1 = en1l.DistanceInfinite(arc2.End);
            }
			else
			{
				Geometry2d en1c = new Circle2d(arc1.Center, arc1.Radius);
				first1 = en1c.Distance(arc2.Start);
				mid1 = en1c.Distance(arc2.MidPoint);
				last1 = en1c.Distance(arc2.End);
			}
			return (first1 > tol && Calc.Equals(first1, mid1, tol) && Calc.Equals(first1, last1, tol));
		}
	}
}
