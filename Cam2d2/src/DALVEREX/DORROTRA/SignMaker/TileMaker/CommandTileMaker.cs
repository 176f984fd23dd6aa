/*
 * Registers a command that fills a user-picked rectangle with tile polygons. It checks the licence
 * and shows a settings dialog over a static TileMakerInput. The user then picks a base point and
 * drags the opposite corner while InputTileMaker previews the rectangle and every tile placed in
 * it. On OK, a closed polyline is added and selected at each insertion point the engine returns.
 */
using DALVEREX.DORROTRA.CAD;
using DALVEREX.DORROTRA.SignMaker.TileMaker.Internal;
using System.Windows.Forms;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.SignMaker.TileMaker
{
	public class CommandTileMaker : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.TileMaker;
			unique_id = "Telnevel.Commands.TileMaker";
		}

		public void Execute()
		{
			if (!CoreAPI.licenseok("TILEMAKER_FEATURE"))
				return;
			// The same static input object is passed to every dialog, so settings from one run
			// carry over to the next within this process.
			TileMakerForm dlg = new TileMakerForm(input);
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				RunCommand(input);
			}
		}

		void RunCommand(TileMakerInput input)
		{
			Point2d basePoint;
			var result = CoreAPI.GetPoint(out basePoint, null, LTF.SpecifyPoint, null, null, GetPointFlags.SetLastPoint);
			if (result != InputResult.OK)
			{
				return;
			}

			var engine = new TileMakerEngine(input);

			var inputblock = new InputTileMaker(engine, basePoint);
			if (inputblock.Activate() != InputResult.OK)
			{
				return;
			}

			Point2d otherPoint = inputblock.SelectedPoint;
			// The final corner comes from SelectedPoint on the base InputPoint, while otherPoint
			// only drives the preview.
			AddEntities(engine, basePoint, otherPoint);
		}

		void AddEntities(TileMakerEngine engine, Point2d basePoint, Point2d otherPoint)
		{
			var tilePoints = engine.GetPolygon();
			Poly2d tile = new Poly2d();
			foreach (var p in tilePoints)
			{
				tile.Add(p);
			}
			tile.Closed = true;

			var rect = new Extents2d(basePoint, otherPoint);
			var inspts = engine.GetInsPoints(rect.Left, rect.Bottom, rect.Right, rect.Top);
			foreach (var p in inspts)
			{
                // A new Poly2d is built from the closed template for each insertion point and
                // moved by that point's coordinates.
                Poly2d tile2 = new Poly2d(tile);
				tile2.Translate(p.x, p.y);
				CadAPI.AddPoly(tile2, CadColor.CurrentColor).Data.Selected = true;
			}
		}

		class InputTileMaker : InputPoint
		{
			TileMakerEngine engine;
			Poly2d poly;
			Point2d basePoint;
			public Point2d otherPoint = Point2d.Origo;

			public InputTileMaker(TileMakerEngine engine, Point2d basePoint) :
				base(null, GetPointFlags.None, null)
			{
				this.engine = engine;
				this.basePoint = basePoint;
				this.poly = new Poly2d();
				var points = engine.GetPolygon();
				foreach (var p in points)
				{
					poly.Add(p);
				}
				// The first point is repeated so that iterating the segments also draws the
				// closing edge. The engine's polygon must not be empty.
				poly.Add(points[0]);
			}

			void DrawPoly(XORDrawer s, Point2d offset)
			{
				foreach (var arc in poly)
				{
                    s.DrawWorldLine(arc.Start.x + offset.x, arc.Start.y + offset.y, arc.End.x + offset.x, arc.End.y + offset.y);
                }
			}

			protected override void OnPaintTempGraphics(XORDrawer s)
			{
				base.OnPaintTempGraphics(s);
				UpdateOtherPoint(s);
				DrawOutline(s);
				// Shows the number of tiles drawn as temporary info text, updated on each repaint.
				CoreAPI.TemporaryInfoText = DrawPolygons(s).ToString();
			}

			private void UpdateOtherPoint(XORDrawer s)
			{
				otherPoint.x = s.TrackingPoint.x;
				otherPoint.y = s.TrackingPoint.y;
			}

			int DrawPolygons(XORDrawer s)
			{
				s.SetPen(false, 1, ColorUtil.DORROTRAIntToRGB(CadColor.Foreground), false);
				var extents = new Extents2d(basePoint, otherPoint);
				var inspts = engine.GetInsPoints(extents.Left, extents.Bottom, extents.Right, extents.Top);
				int count = 0;
				foreach (var p in inspts)
				{
					DrawPoly(s, p);
					count++;
				}
				return count;
			}

			void DrawOutline(XORDrawer s)
			{
				s.SetPen(true, 2, 0xff0000);
				double x1 = basePoint.x;
				double y1 = basePoint.y;
				double x2 = otherPoint.x;
				double y2 = otherPoint.y;
				s.DrawWorldLine(x1, y1, x2, y1);
				s.DrawWorldLine(x2, y1, x2, y2);
				s.DrawWorldLine(x2, y2, x1, y2);
				s.DrawWorldLine(x1, y2, x1, y1);
			}
		}

		static TileMakerInput input = new TileMakerInput();
	}
}
