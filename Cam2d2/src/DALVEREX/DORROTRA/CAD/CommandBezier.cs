/*
 * Draws a spline through points the user clicks. The command asks for a first point, then
 * InputBezier collects further points with a live spline preview and Close/Undo options. An open
 * spline is then offered optional start and end tangents before it is added to the drawing.
 */
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;

namespace DALVEREX.DORROTRA.CAD
{
	public class CommandBezier : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.Spline;
			unique_id = "JKD0";
			shortkey = new ShortCutEx(ShortKeys.CommandSpline);
		}
			
		public void Execute()
		{
			TestPiecewise();			
		}

		void TestPiecewise()
		{
			Drawing drw = CoreAPI.CurrentDrawing;

			if (CoreAPI.GetPoint(out Point2d pt, drw.Variables.LastPoint, LTF.SpecifyFirstPoint, null, null, GetPointFlags.SetLastPoint) == InputResult.Cancel)
			{
				return;
			}

			InputBezier ib = new InputBezier(drw, pt);
			if (ib.Activate() == InputResult.Cancel)
			{
				return;
			}

			// A spline needs at least two points; fewer adds nothing.
			if (ib.pts.Count < 2)
			{
				return;
			}

			EntitySpline e = new EntitySpline(ib.pts);
			if (ib.closed)
			{
				e.Closed = true;				
			}
			else
			{
				CoreAPI.EchoLine(LTF.PressEnter);
				//startTangent
				if (CoreAPI.GetPoint(out Point2d start, null, LTF.StartTangent, (s) =>
				{
					// The tangent angle points away from the cursor: it is the angle from the end
					// toward the cursor plus PI. The preview redraws the spline with that tangent
					// each time the cursor moves.
					double ang = e.Start.Angle(s.TrackingPoint) + Math.PI;
					e.SetStartTangent(ang);
					foreach (Bezier2d bb in e.Bezier)
					{
						s.DrawWorldPoly(bb.ArcFit(0.1));
					}

					s.SetPen(true, 1, ColorUtil.DORROTRAIntToRGB(CadColor.Foreground));
					s.DrawWorldLine(e.Start, s.TrackingPoint);
					
				}, null, GetPointFlags.None) == InputResult.OK)
				{
					double angs = e.Start.Angle(start) + Math.PI;
					e.SetStartTangent(angs);
					// A tangent given by the user marks the first node Free.
					e.nodes[0].type = EntitySpline.BezierNodeType.Free;
				}
				else
				{
                    // Skipping the prompt clears the start control point and lets
                    // UpdateControlPoints rebuild it.
                    e.nodes[0].c1 = null;
					e.UpdateControlPoints();
				}

				//endTangent
				if (CoreAPI.GetPoint(out Point2d end, null, LTF.EndTangent, (s) =>
				{
					double ang = e.End.Angle(s.TrackingPoint) + Math.PI;
					e.SetEndTangent(ang);
					foreach (Bezier2d bb in e.Bezier)
					{
						s.DrawWorldPoly(bb.ArcFit(0.1));
					}

					s.SetPen(true, 1, ColorUtil.DORROTRAIntToRGB(CadColor.Foreground));
					s.DrawWorldLine(e.End, s.TrackingPoint);

				}, null, GetPointFlags.None) == InputResult.OK)
				{
					double angs = e.End.Angle(end) + Math.PI;
					e.SetEndTangent(angs);
					e.nodes[e.nodes.Count - 1].type = EntitySpline.BezierNodeType.Free;
				}
				else
				{
                    // Skipping the end tangent clears the last node's incoming control point in
                    // the same way.
                    e.nodes[e.nodes.Count - 1].c0 = null;
					e.UpdateControlPoints();
				}

			}			

			CoreAPI.AddEntity(CoreAPI.CurrentDrawing,e);
		}
	}

	/// <summary>
	/// Point input that gathers spline points in pts until Close or the end of input. closed
	/// records whether Close was chosen.
	/// </summary>
	class InputBezier : InputPoint
	{
		public List<Point2d> pts = new List<Point2d>();
		public bool closed = false;

		Drawing drw;

		public InputBezier(Drawing drw, Point2d pt) : base(null, GetPointFlags.SetLastPoint, null)
		{
			this.drw = drw;
			pts.Add(pt);
		}

		public override void OnActivate(bool active)
		{
			if (active)
			{
				CoreAPI.Echo(MakePrompt(LTF.SpecifyNextPoint, null));
			}

			base.OnActivate(active);
		}

		public override void GetCmdOptions(List<CmdOption> res)
		{
			// Close is offered only from three points on, and Undo only while a point beyond the
			// first exists.
			if (pts.Count > 2)
			{
				res.Add(new CmdOption(
					"Bezier_Close",
					LTF.Close,
					null,
					CommandOptionFlag.RightMenu | CommandOptionFlag.Console,
					new ShortCutEx(ShortKeys.CommandPolylineClose)));
			}

			if (pts.Count > 1)
			{
				res.Add(new CmdOption(
					"Bezier_Undo",
					LTF.Undo,
					GlyphsCAD.Undo,
					CommandOptionFlag.RightMenu | CommandOptionFlag.Console,
					new ShortCutEx(ShortKeys.CommandPolylineUndo)));
			}

			res.Add(null);

			base.GetCmdOptions(res);
		}

		public override void OnCmdOption(CmdOption opt)
		{
			if (opt.ID == "Bezier_Close")
			{
				closed = true;
				// Setting the result to OK ends the point input with closed set.
				InputResult = DALVEREX.DORROTRA.InputResult.OK;
				return;
			}
			else if (opt.ID == "Bezier_Undo")
			{
				if (pts.Count > 1)
				{
					pts.RemoveAt(pts.Count - 1);
					// LastPoint moves back to the new last point, so relative input and the rubber
					// band continue from there.
					drw.Variables.LastPoint = new Point2d(pts[pts.Count - 1]);
				}
				CoreAPI.EchoLine(string.Empty);
			}
			else
			{
				base.OnCmdOption(opt);
			}

			CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
			CoreAPI.Echo(MakePrompt(LTF.SpecifyNextPoint, null));
		}
		
		protected override void OnPaintTempGraphics(XORDrawer s)
		{
			if (pts.Count > 0)
			{
				s.DrawWorldLine(s.TrackingPoint, pts[pts.Count - 1]);
			}

			if (pts.Count > 1)
			{
				// The cursor point is appended only for the preview spline and removed straight
				// after, so pts holds clicked points alone.
				pts.Add(s.TrackingPoint);
				EntitySpline e = new EntitySpline(pts);
				s.GetPainter().DrawPathT(e.ToPath());
				pts.RemoveAt(pts.Count - 1);
			}

			base.OnPaintTempGraphics(s);
		}

		protected override void OnMouseDown(Point2d pos)
		{
			pts.Add(pos);
			drw.Variables.LastPoint = new Point2d(pos);
			CoreAPI.EchoLine(Format.PointToString(drw, pos, false));
			CoreAPI.Echo(MakePrompt(LTF.SpecifyNextPoint, null));
			CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
		}
	}
}
