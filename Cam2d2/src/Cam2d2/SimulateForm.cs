using System.Collections.Generic;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	/// <summary>
	/// Plays the processed cut order in the drawing: the moves of the simulation (rapids dashed
	/// grey, cuts in the cut colour), placed at the zero point (over the parts, wherever the offset
	/// chosen puts the table), drawn up to the move that the slider is at.
	/// </summary>
	public class SimulateForm : System.Windows.Forms.Form
	{
		readonly List<DALVEREX.Genamo.Arc2d> moves = new List<DALVEREX.Genamo.Arc2d>();
		readonly List<bool> rapids = new List<bool>();
		readonly System.Windows.Forms.TrackBar bar;
		readonly System.Windows.Forms.Label info;

		public SimulateForm(List<SimNode> nodes, DALVEREX.Genamo.Point2d origo, DALVEREX.Genamo.Point2d offset)
		{
			DALVEREX.Genamo.Point2d zero = new DALVEREX.Genamo.Point2d(origo);
			DALVEREX.Genamo.Point2d cur = new DALVEREX.Genamo.Point2d(zero);
			foreach (SimNode n in nodes)
			{
				DALVEREX.Genamo.Arc2d move = null;
				bool rapid = false;
				if (n is SimRapid)
				{
					SimRapid r = (SimRapid)n;
					move = new DALVEREX.Genamo.Arc2d(cur, new DALVEREX.Genamo.Point2d(zero.x + r.X, zero.y + r.Y), 0);
					rapid = true;
				}
				else if (n is SimLine)
				{
					SimLine l = (SimLine)n;
					move = new DALVEREX.Genamo.Arc2d(cur, new DALVEREX.Genamo.Point2d(zero.x + l.X, zero.y + l.Y), 0);
				}
				else if (n is SimArc)
				{
					SimArc a = (SimArc)n;
					move = DALVEREX.Genamo.Arc2d.CreateCSE(new DALVEREX.Genamo.Point2d(zero.x + a.I, zero.y + a.J), cur,
						new DALVEREX.Genamo.Point2d(zero.x + a.X, zero.y + a.Y), a.Dir);
				}
				if (move == null)
					continue;
				moves.Add(move);
				rapids.Add(rapid);
				cur = move.End;
			}

			Text = LTF.Simulate;
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			ClientSize = new System.Drawing.Size(320, 70);
			bar = new System.Windows.Forms.TrackBar() { Left = 5, Top = 5, Width = 310, Minimum = 0, Maximum = moves.Count, Value = moves.Count, TickStyle = System.Windows.Forms.TickStyle.None };
			info = new System.Windows.Forms.Label() { Left = 10, Top = 45, Width = 300 };
			bar.Scroll += (s, e) => { ShowInfo(); CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay); };
			Controls.Add(bar);
			Controls.Add(info);
			ShowInfo();
		}

		void ShowInfo()
		{
			info.Text = bar.Value + " / " + moves.Count;
		}

		/// <summary>
		/// Draws the moves up to the slider.
		/// </summary>
		public void PaintTempGFX(XORDrawer s)
		{
			Turtle.Painter p = s.GetPainter();
			int color = p.Color;
			for (int i = 0; i < bar.Value && i < moves.Count; i++)
			{
				DALVEREX.Genamo.Arc2d a = moves[i];
				p.Color = rapids[i] ? Turtle.Painter.RGB(128, 128, 128) : color;
				p.DrawArcT(a.Start.x, a.Start.y, a.End.x, a.End.y, a.Bulge);
			}
			p.Color = color;
		}
	}
}
