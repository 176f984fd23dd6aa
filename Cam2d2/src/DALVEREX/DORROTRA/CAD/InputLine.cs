/*
 * Runs the interactive line command: each click adds an EntityLine from the current point to the
 * clicked point, and the chain continues from that line's end. The first point can instead be a
 * pending tangent or pending perpendicular snap. In that case a nested InputPoint collects the
 * second point, and the geometry helpers compute a tangent, tangent-tangent, direction-tangent or
 * tangent-perpendicular line for circles, arcs and ellipses. Added lines are recorded so the Close
 * and Undo options can use them. prevpt, BasePoint and the drawing's LastPoint are moved together
 * whenever a line is added.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.Genamo;
using Turtle;

namespace DALVEREX.DORROTRA.CAD
{
	class InputLine : InputPoint
	{
		/// <summary>
		/// addedlines holds the drawing nodes of the lines this input has created, in order; Close
		/// reads the first one and Undo removes the last one.
		/// </summary>
		List<LinkListNode<Entity>> addedlines;

		/// <summary>
		/// prevpt is null until the first point is set, and that null is how the handlers tell
		/// first-point mode from chain mode.
		/// </summary>
		Point2d prevpt;
		Drawing drw;

		public InputLine(Drawing drw)
			: base(null, GetPointFlags.SetLastPoint | GetPointFlags.TanCircular | GetPointFlags.TanElliptical | GetPointFlags.TanPoint, null)
		{
			this.drw = drw;
			addedlines = new List<LinkListNode<Entity>>();
			prevpt = null;
			// NullTangent is set to true while the first point is still pending; OnMouseDown sets
			// it back to false on the first click.
			base.NullTangent = true;
		}

		/// <summary>
		/// Handles a first click that snapped to a pending perpendicular on from. The preview draws
		/// a line from the cursor to its perpendicular foot on from. If the second pick snaps to a
		/// tangent, the line runs from the foot on from to the tangent point on the snapped object.
		/// Otherwise the line runs from the perpendicular foot to the picked point.
		/// </summary>
		void FirstPointPerp(Entity from, Point2d pickpt)
		{
			Point2d pt2 = null;

			InputPoint inp_tan = new InputPoint(null, GetPointFlags.None, null);
			inp_tan.NullTangent = true;
			inp_tan.PaintTempGraphicsDelegate = delegate(XORDrawer s)
			{
				Point2d pt_from = null;
				if (from.ResolveSnap(ObjectSnapType.Perpendicular, pickpt, s.TrackingPoint, ref pt_from))
				{
					s.DrawWorldLine(s.TrackingPoint, pt_from);
				}
			};

			if (inp_tan.Activate() == InputResult.OK)
			{
				if (inp_tan.SnappedType == ObjectSnapType.Tangent)
				{
					Line2d tanline = ComputeTanPerpLine(inp_tan.SelectedPoint, inp_tan.SnappedObject, from);
					if (tanline != null)
					{
						// GotoPoint and then MakeLine leave the chain at tanline.Start, the
						// tangent point, because MakeLine continues from its second argument.
						GotoPoint(tanline.Start);
						MakeLine(tanline.End, tanline.Start);
					}
					else
					{
						CoreAPI.EchoLine(LTF.NotPossible);
						return;
					}
				}
				else if (from.ResolveSnap(ObjectSnapType.Perpendicular, pickpt, inp_tan.SelectedPoint, ref pt2))
				{
					GotoPoint(pt2);
					MakeLine(pt2, inp_tan.SelectedPoint);
				}
				CoreAPI.EchoLine(Format.PointToString(CoreAPI.CurrentDrawing, prevpt, true));
				CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
			}
		}

		public override string GetRunningText(Point2d cursorpos)
		{
			if (prevpt == null)
				return base.GetRunningText(cursorpos);
			else
				return CalcRunningTextAngleDist(prevpt, cursorpos);
		}

		/// <summary>
		/// Returns true with o cast to T when o is a T; otherwise it returns false with res set to
		/// default(T).
		/// </summary>
		bool Cast<T>(object o, out T res) 
		{
			if (o is T)
			{
				res = (T)o;
				return true;
			}
			else 
			{
				res = default(T);
				return false;
			}
		}

		/// <summary>
		/// Returns the line from a tangent point on the circle, arc or ellipse picked on from to
		/// dest, or null when none is found. The side of dest relative to the line from the pick to
		/// the center is flipped before TangentPoint is called. For arcs, the full circle is used.
		/// Any other pending object gives null.
		/// </summary>
		Line2d ComputeTangentLine(Point2d pickpt, Entity from, Point2d dest)
		{
			Line2d tanline = null;
			var geo = from.GetPendingTangentObject(Flags, pickpt);
			var ellipse = geo as Ellipse2d;
			var arc = geo as Arc2d;
			var circle = geo as Circle2d;

			if (ellipse != null)
			{
				Line2d ln = new Line2d(pickpt, ellipse.Center);
				Side side = ln.Side(dest);
				if (side == Side.Left) side = Side.Right;
				else side = Side.Left;
				Point2d tangentpoint = ellipse.TangentPoint(dest, side);
				if (tangentpoint != null)
				{
					tanline = new Line2d(tangentpoint, dest);
				}
			}
			else if (circle != null)
			{
				Line2d ln = new Line2d(pickpt, circle.Center);
				Side side = ln.Side(dest);
				if (side == Side.Left) side = Side.Right;
				else side = Side.Left;
				Point2d tangentpoint = circle.TangentPoint(dest, side);
				if (tangentpoint != null)
				{
					tanline = new Line2d(tangentpoint, dest);
				}
			}
			else if (arc != null)
			{
				Circle2d temp = new Circle2d(arc.Center, arc.Radius);
				Line2d ln = new Line2d(pickpt, temp.Center);
				Side side = ln.Side(dest);
				if (side == Side.Left) side = Side.Right;
				else side = Side.Left;
				Point2d tangentpoint = temp.TangentPoint(dest, side);
				if (tangentpoint != null)
				{
					tanline = new Line2d(tangentpoint, dest);
				}
			}

			return tanline;
		}

		/// <summary>
		/// Returns a line tangent to from that runs in the direction rel, starting at the tangent
		/// point nearer the pick. For a circle of center (0,0) and radius 2 with rel along +x, the
		/// candidates are (0,-2) and (0,2), and a pick at (1,1.5) selects (0,2). Entities other
		/// than circles, arcs and ellipses give null.
		/// </summary>
		Line2d ComputeRelativeTangentLine(Point2d pickpt, Entity from, Vector2d rel)
		{
			EntityEllipse ent_ellipse;
			EntityArc ent_arc;
			EntityCircle ent_circle;
			ICircular2d circular = null;
			Line2d res_line = null;

			if (Cast(from, out ent_circle))
			{
				circular = ent_circle.Circle;
			}
			else if (Cast(from, out ent_arc))
			{
				circular = ent_arc.Arc;
			}
			else if (Cast(from, out ent_ellipse))
			{
				// The rotation is applied to new objects built from the ellipse, the pick point
				// and the direction, so that rel lies along the x axis. The result is rotated back
				// afterwards.
				Ellipse2d ellipse = new Ellipse2d(ent_ellipse.Ellipse);
				pickpt = new Point2d(pickpt);
				rel = new Vector2d(rel);
				Matrix2d rot = Matrix2d.CreateRotation(-rel.Angle);
				ellipse.Transform(rot);
				pickpt.Transform(rot);
				rel.Transform(rot);
				double angle_op = Math.Atan(ellipse.MinorRadius / (ellipse.MajorRadius * Math.Tan(ellipse.MajorAxis.Angle)));
				Point2d pt1 = ellipse.Eval(angle_op);
				Point2d pt2 = ellipse.Eval(angle_op + Math.PI);
				if (pt1.Distance(pickpt) < pt2.Distance(pickpt))   
				{
					res_line = new Line2d(pt1, pt1 + rel);
				}
				else
				{
					res_line = new Line2d(pt2, pt2 + rel);
				}
				res_line.Transform(rot.Inverse);
			}

			if (circular != null)
			{
				double angle_rel = rel.Angle;

				// On a circle, the line with direction rel touches at the center offset by the
				// radius at a right angle to rel, on either side.
				Point2d pt1 = circular.Center.Polar(angle_rel - Calc.HalfPi, circular.Radius);
				Point2d pt2 = circular.Center.Polar(angle_rel + Calc.HalfPi, circular.Radius);
				if (pt1.Distance(pickpt) < pt2.Distance(pickpt))
				{
					res_line = new Line2d(pt1, pt1 + rel);
				}
				else
				{
					res_line = new Line2d(pt2, pt2 + rel);
				}
			}

			return res_line;
		}

		/// <summary>
		/// Reduces an entity to a circle or an ellipse; an arc becomes its full circle. For any
		/// other entity it returns false and both outputs are null.
		/// </summary>
		bool EntityToCircleOrEllipse(Entity ent1, out Circle2d c1, out Ellipse2d e1)
		{
			c1 = null;
			e1 = null;
			if (ent1 is EntityEllipse)
			{
				e1 = ((EntityEllipse)ent1).Ellipse;
			}
			else if (ent1 is EntityCircle)
			{
				c1 = ((EntityCircle)ent1).Circle;
			}
			else if (ent1 is EntityArc)
			{
				Arc2d arc = ((EntityArc)ent1).Arc;
				c1 = new Circle2d(arc.Center, arc.Radius);
			}
			else
				return false;
			return true;
		}

		/// <summary>
		/// Returns the common tangent of two circular or elliptical entities that lies closest to
		/// both picks. It returns null when either entity is unsupported or there are no common
		/// tangents.
		/// </summary>
		Line2d ComputeTanTanLine(Point2d pick1, Entity ent1, Point2d pick2, Entity ent2)
		{
			Ellipse2d e1 = null;
			Ellipse2d e2 = null;
			Circle2d c1 = null;
			Circle2d c2 = null;

			if (!EntityToCircleOrEllipse(ent1, out c1, out e1))
				return null;
			if (!EntityToCircleOrEllipse(ent2, out c2, out e2))
				return null;

			Line2d[] tanlines;
			if (c1 != null && c2 != null) 
			{
				tanlines = c1.CommonTangents(c2);
			}
			else 
			{
				// When only one side is an ellipse, the circle is turned into an ellipse with
				// equal radii so the ellipse common-tangent routine can handle the pair.
				if (e1 == null)
					e1 = new Ellipse2d(c1.Center, c1.Radius, c1.Radius);
				if (e2 == null)
					e2 = new Ellipse2d(c2.Center, c2.Radius, c2.Radius);
				tanlines = e1.CommonTangents(e2);
			}
			if (tanlines.Length == 0)
				return null;

			Line2d l12 = new Line2d(e1 != null ? e1.Center : c1.Center, e2 != null ? e2.Center : c2.Center);
			l12.Side(pick1);
			l12.Side(pick2);

			int minidx = -1;
			double mindist = double.MaxValue;
			for (int i = 0; i < tanlines.Length; i++) 
			{
				// The score is the sum of the two picks' distances to each infinite tangent line,
				// and the lowest score wins. For example, 0.5+1.2=1.7 beats 3+0.1=3.1.
				double dist = tanlines[i].DistanceInfinite(pick1) + tanlines[i].DistanceInfinite(pick2);
				if (minidx < 0 || dist < mindist) 
				{
					mindist = dist;
					minidx = i;
				}
			}
			if (minidx >= 0) 
			{
				return tanlines[minidx];
			}
			return null;
		}

        /// <summary>
        /// Handles a first click that snapped to a pending tangent. The loop repeats until a line
        /// can be built or the nested input returns something other than OK. The second input is
        /// tried as a tangent snap, then a relative direction, then a perpendicular snap, and
        /// otherwise a plain point. On success the line is added, the chain moves to the line's
        /// end, and the method returns true.
        /// </summary>
        bool FirstPointTan(Entity from, Point2d pickpt)
        {
            InputPoint inp_tan = new InputPoint(BasePoint, GetPointFlags.SetLastPoint, null);
            inp_tan.NullTangent = true;
            // The preview always shows the plain tangent through the cursor, even when the final
            // pick is resolved by a different rule.
            inp_tan.PaintTempGraphicsDelegate = delegate(XORDrawer s)
            {
                Line2d ln = ComputeTangentLine(pickpt, from, s.TrackingPoint);
                if (ln != null)
                {
                    s.DrawWorldLine(ln.Start, ln.End);
                }
            };

            while (inp_tan.Activate() == InputResult.OK)
            {
                Line2d ln = null;
                if (inp_tan.SnappedType == ObjectSnapType.Tangent
                   && inp_tan.SnappedObject != null)
                {
                    ln = ComputeTanTanLine(pickpt, from, inp_tan.SelectedPoint, inp_tan.SnappedObject);
                }
                else if (inp_tan.RelativePoint != null) {
					ln = ComputeRelativeTangentLine(pickpt, from, inp_tan.RelativePoint);
                }
                else if (inp_tan.SnappedType == ObjectSnapType.Perpendicular
                   && inp_tan.SnappedObject != null)
                {
                    ln = ComputeTanPerpLine(pickpt, from, inp_tan.SnappedObject);
                }
                else
                {
                    ln = ComputeTangentLine(pickpt, from, inp_tan.SelectedPoint);
                }

                if (ln != null)
                {
                    MakeLine(ln.Start, ln.End);
                    GotoPoint(ln.End);
                    return true;
                }
                else
                {
					// A failed construction only echoes the message; continue reopens the same
					// prompt.
					CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.NotPossible));
					continue;
                }
            }

            return false;
        }

		/// <summary>
		/// Builds the line from a point on tanent where a perpendicular to perpent's line is
		/// tangent, to the foot on that infinite line. It supports only circle, arc or ellipse
		/// tangent entities with a line as the perpendicular entity, and returns null otherwise.
		/// Everything is rotated so the line is horizontal, and the vertical tangent points are
		/// found. The one nearer the pick is used, and the result is rotated back.
		/// </summary>
		Line2d ComputeTanPerpLine(Point2d pickpt, Entity tanent, Entity perpent)
		{
			Ellipse2d tanellipse;
			Line2d perpline;

			if (tanent is EntityEllipse)
			{
				tanellipse = new Ellipse2d(((EntityEllipse)tanent).Ellipse);
			}
			else if (tanent is EntityCircle)
			{
				Circle2d circ = ((EntityCircle)tanent).Circle;
				tanellipse = new Ellipse2d(circ.Center, circ.Radius, circ.Radius);
			}
			else if (tanent is EntityArc)
			{
				Arc2d arc = ((EntityArc)tanent).Arc;
				tanellipse = new Ellipse2d(arc.Center, arc.Radius, arc.Radius);
			}
			else
				return null;

			if (perpent is EntityLine)
			{
				perpline = new Line2d(((EntityLine)perpent).Line);
			}
			else
				return null;

			Matrix2d rotmat = Matrix2d.CreateRotation(-perpline.Angle);

			perpline.Transform(rotmat);
			tanellipse.Transform(rotmat);
			pickpt.Transform(rotmat);

			double angle = -Math.Atan(tanellipse.MinorRadius * Math.Tan(tanellipse.MajorAxis.Angle) / tanellipse.MajorRadius);
			Point2d p1 = tanellipse.Eval(angle);
			Point2d p2 = tanellipse.Eval(angle + Math.PI);
			Point2d tangentpoint;
			if (p1.Distance(pickpt) < p2.Distance(pickpt))
			{
				tangentpoint = p1;
			}
			else
			{
				tangentpoint = p2;
			}

			Line2d result = new Line2d(tangentpoint, perpline.ClosestPointInfinite(tangentpoint));

			result.Transform(rotmat.Inverse);

			return result;
		}

		/// <summary>
		/// Sets the chain's current point without drawing anything. Flags is reduced to
		/// SetLastPoint, so the tangent snap flags from the constructor no longer apply to later
		/// picks.
		/// </summary>
		void GotoPoint(Point2d pos)
		{
			this.Flags = GetPointFlags.SetLastPoint;
			prevpt = pos;
			this.BasePoint = new Point2d(prevpt);
			CoreAPI.EchoLine(Format.PointToString(CoreAPI.CurrentDrawing, prevpt, true));
			CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
		}

		protected override void OnMouseDown(Point2d pos)
		{
			Drawing drw = CoreAPI.CurrentDrawing;
			// On the first click a pending perpendicular or pending tangent snap starts a
			// constructed line. Any other click only sets the start point.
			if (prevpt == null)
			{
				this.NullTangent = false;
				if (this.SnappedType == ObjectSnapType.PendingPerpendicular
				   && this.SnappedObject != null)
				{
					FirstPointPerp(this.SnappedObject, pos);
					return;
				}
				else if (this.SnappedType == ObjectSnapType.PendingTangent
				   && this.SnappedObject != null)
				{
					// A pending tangent whose object gives no tangent geometry, or whose nested
					// input is cancelled, echoes the not-possible message and leaves the first
					// point unset.
					if (SnappedObject.GetPendingTangentObject(this.Flags,pos) != null && FirstPointTan(this.SnappedObject, pos))
					{
						return;
					}
					else
					{
						CoreAPI.Echo(CoreAPI.NotifyString(LTF.NotPossible));
						return;
					}
				}
				else
				{
					GotoPoint(pos);
				}
			}
			else
			{
				// MakeLine moves prevpt to pos, so the echo that follows prints the new end point.
				MakeLine(prevpt, pos);
				CoreAPI.EchoLine(Format.PointToString(CoreAPI.CurrentDrawing, prevpt, true));
			}
			CoreAPI.Echo(this.MakePrompt(LTF.SpecifyNextPoint, null));
			// The snap type is cleared so the snap just used is not acted on again by the next
			// click.
			SnappedType = ObjectSnapType.None;
		}

		public override void OnActivate(bool active)
		{
			if (active)
			{
				// The prompt offers the drawing's LastPoint as the default first point, which
				// OnKeyDown uses when the default key is pressed.
				CoreAPI.Echo(this.MakePrompt(LTF.SpecifyFirstPoint, Format.PointToString(drw,CoreAPI.CurrentDrawing.Variables.LastPoint,true)));
			}
			base.OnActivate(active);
		}

		/// <summary>
		/// Adds the line pt1-pt2 to the drawing and records its node. It then sets prevpt,
		/// BasePoint and the drawing's LastPoint to new points built from pt2, so the next segment
		/// starts there.
		/// </summary>
		void MakeLine(Point2d pt1, Point2d pt2)
		{
			Drawing drawing = CoreAPI.CurrentDrawing;
			EntityLine ent = new EntityLine(pt1.x, pt1.y, pt2.x, pt2.y);
			LinkListNode<Entity> node = drawing.AddEntity(ent);
			addedlines.Add(node);
			prevpt = new Point2d(pt2);
			CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
			this.BasePoint = new Point2d(prevpt);
            CoreAPI.CurrentDrawing.Variables.LastPoint = new Point2d(prevpt);
		}

		public override void OnKeyDown(KeyEventArgs ke)
		{
			// Before any point is set, the default key starts the chain at LastPoint as though it
			// were clicked. After that, the default key echoes Done and the base class handles the
			// key.
			if (prevpt == null && CoreAPI.IsDefaultKey(ke))
			{
				OnMouseDown(CoreAPI.CurrentDrawing.Variables.LastPoint);
			}
			else
			{
				if (CoreAPI.IsDefaultKey(ke))
				{
					CoreAPI.EchoLine(LTF.Done);
				}
				base.OnKeyDown(ke);
			}
		}

		public override void GetCmdOptions(List<CmdOption> res)
		{
			bool added_sep = false;
			// Close needs at least two segments to make a closed figure, while Undo is offered
			// after one. A null entry is added as a separator only when at least one of these
			// options was added.
			if (addedlines.Count >= 2)
			{
                res.Add(new CmdOption(CmdOptionsID.IDC_CLOSE, LTF.Close, null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx(ShortKeys.CommandLineClose)));
				added_sep = true;
			}
			if (addedlines.Count > 0)
			{
                res.Add(new CmdOption(CmdOptionsID.IDC_UNDO, LTF.Undo, GlyphsCAD.Undo, CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx(ShortKeys.CommandLineUndo)));
				added_sep = true;
			}
			if (added_sep)
			{
				res.Add(null);
			}
			base.GetCmdOptions(res);
		}

		public override void OnCmdOption(CmdOption opt)
		{
            if (opt.ID == CmdOptionsID.IDC_CLOSE)
			{
				Entity firstent = addedlines[0].Data;
				EntityLine firstline = firstent as EntityLine;
				// Close adds a line from the current point back to the start of the first added
				// line, then ends the input with OK.
				MakeLine(prevpt, firstline.Line.Start);
				CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.Close));
				this.InputResult = InputResult.OK;
			}
            else if (opt.ID == CmdOptionsID.IDC_UNDO)
			{
				if (addedlines.Count > 0)
				{
					LinkListNode<Entity> lastent = addedlines[addedlines.Count - 1];
					EntityLine lastline = lastent.Data as EntityLine;
					// Undo moves the current point back to the start of the removed line. After
					// every line has been undone, prevpt stays at the first line's start instead
					// of returning to null.
					this.prevpt = lastline.Line.Start;
					this.BasePoint = new Point2d(prevpt);
					CoreAPI.CurrentDrawing.Variables.LastPoint = new Point2d(BasePoint);
					CoreAPI.CurrentDrawing.EraseEntity(lastent);
					addedlines.Remove(lastent);
					CoreAPI.EchoLine(LTF.Undo);
					CoreAPI.Echo(this.MakePrompt(LTF.SpecifyNextPoint, null));
					CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
				}
			}
			else
			{
				base.OnCmdOption(opt);
			}
		}

	}
}
