/*
 * Turns convex part outlines on a sheet into ordered cutting steps. Execute and Process collect
 * tagged polylines that lie on a sheet and pass them to BCut.Cut. CutConvex and CutConvexPaired
 * instead take one outline: PrepareConvex splits off the four corner regions between the outline
 * and its bounding box, and the RemoveQ1 to RemoveQ4 helpers emit cuts for each region. A region
 * for which CalcSuction returns at most one index is sliced by SplitStrips and SplitShapeWaste and
 * cut piece by piece. Every step is appended to the shared nc list, so the order of calls is the
 * order of output, and all helpers read the public static tuning fields.
 */
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;
using System;
using System.Collections.Generic;
using static ad.ajm;

namespace Beldevan
{
	public class BeldevanCut : IUserCommand
	{
		/// <summary>
		/// These tuning values are shared by every instance and static method, so a change affects
		/// all later calls. WasteWidth and WasteHeight cap the width of strips and the height of
		/// sections. LeadLength sets the length of lead-ins and exit arcs. Gap is added to the end
		/// of each separating cut in Q4. NormalSpeed and SuperSpeed are the speeds given to cutting
		/// paths and linking paths.
		/// </summary>
		public static double WasteWidth = 200.0;
		public static double WasteHeight = 300.0;
		public static double LeadLength = 2.0;
		public static double Gap = 0.2;
		public static double SlowDown = 30.0;
		public static double SlowDownDist = 2.5;
		public static double NormalSpeed = 3000.0;
		public static double HighSpeed = 6000.0;
		public static double SuperSpeed = 10000.0;
		public static double RapidSpeed = 30000.0;
		public static double Anti = 500.0;
		public static bool NormalScrapMode = true;

		/// <summary>
		/// Fills name and unique_id from rsu() and rsv(). shortkey is left unchanged.
		/// </summary>
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = rsu();
			unique_id = rsv();
		}

		/// <summary>
		/// Holding Ctrl runs the TestConvex preview and returns. Otherwise, once CoreAPI.clu(dvd())
		/// returns true, the user picks a sheet and the parts lying on it are handed to BCut.Cut.
		/// </summary>
		public void Execute()
		{
			if (CoreAPI.IsControlDown())
			{
				TestConvex();
				return;
			}
			if (!CoreAPI.clu(dvd()))
			{
				return;
			}

			InputSelect input = new InputSelect(LTF.SelectSheets, null, InputSelectStyle.UseExisting);
			// Only polylines whose XDATA read with dqy() and default dkb() differs from dkb() can
			// be picked. The same entry is parsed below as the part distance.
			input.Filter += delegate(Entity e)
			{
				EntityPoly entityPoly = e as EntityPoly;
				if (entityPoly != null && entityPoly.GetXDATA(dqy(), dkb()) != dkb())
				{
					return true;
				}
				return false;
			};
			if (input.Activate() != InputResult.OK)
			{
				return;
			}
			// Only the first selected entity is used.
			if (input.SelectedEntites.Count > 0)
			{
				Extents2d extents2d = input.SelectedEntites[0].Data.Extents;
				double partDist = Format.ParseReal(input.SelectedEntites[0].Data.GetXDATA(dqy(), dmw()));
				double thickness = Format.ParseReal(input.SelectedEntites[0].Data.GetXDATA(drb(), dmw()));
				string filename = input.SelectedEntites[0].Data.GetXDATA(drc(), dkb());
				// lowe is true only when the drd() entry equals dmx().
				bool lowe = input.SelectedEntites[0].Data.GetXDATA(drd(), dmw()) == dmx();
				List<CutExt> rects = new List<CutExt>();
				GetPartsFromDrawing(extents2d, partDist, rects);
				BCut bCut = new BCut();
				bCut.Cut(extents2d, rects, partDist, true, dkb(), filename, thickness, lowe);
			}
		}

		/// <summary>
		/// Appends a CutExt for each model-space polyline tagged under dqs() whose box centre lies
		/// inside sheet. Entries are appended, so rects may already hold some. The box of a paired
		/// part is widened to include the triangle from SwRect.CreatePairedTriangle, so the centre
		/// test and the stored extents cover both pieces.
		/// </summary>
		private static void GetPartsFromDrawing(Extents2d sheet, double partdist, List<CutExt> rects)
		{
			foreach (object entity in CoreAPI.CurrentDrawing.ModelSpace.Data.Entities)
			{
				EntityPoly poly = entity as EntityPoly;
				if (poly != null && poly.GetXDATA(dqs(), dkb()) != dkb())
				{
					bool paired = poly.GetXDATA(dqx(), dmw()) == dmx();
					Poly2d poly2d = new Poly2d(poly.Poly);
					// Cleaning with tolerance 0.001 happens before the extents and the stored
					// outline are taken, so both see the cleaned polyline.
					poly2d.Clean(0.001);
					Extents2d extents2d = poly2d.Extents;
					if (paired)
					{
						Poly2d poly2d2 = SwRect.CreatePairedTriangle(poly2d, 0.0);
						extents2d.Append(poly2d2.Extents);
					}
					CutExt cutExt = new CutExt(extents2d);
					cutExt.pl = poly2d;
					cutExt.ordernr = poly.GetXDATA(dqt(), dkb());
					cutExt.orderid = poly.GetXDATA(dqu(), dkb());
					cutExt.rack = poly.GetXDATA(dqv(), dkb());
					cutExt.IsShape = (poly.GetXDATA(dqw(), dmw()) == dmx());
					cutExt.IsPaired = (poly.GetXDATA(dqx(), dmw()) == dmx());
					// Parts are filtered by centre only, so a part that crosses the sheet edge is
					// kept when its centre is inside.
					if (sheet.Contains(cutExt.Center))
					{
						rects.Add(cutExt);
					}
				}
			}
		}

		/// <summary>
		/// Works on a given sheet polyline without user input. It reads only the part distance from
		/// the sheet's XDATA, gathers parts the same way as Execute, and calls BCut.Cut with false
		/// and the given file and sheet names.
		/// </summary>
		public void Process(EntityPoly sht, string filename, string sheetname, double thickness, bool lowe)
		{
			Extents2d extents2d = sht.Extents;
			double partDist = Format.ParseReal(sht.GetXDATA(dqy(), dmw()));
			List<CutExt> rects = new List<CutExt>();
			GetPartsFromDrawing(extents2d, partDist, rects);
			BCut bCut = new BCut();
			bCut.Cut(extents2d, rects, partDist, false, filename, sheetname, thickness, lowe);
		}

		/// <summary>
		/// Preview for each selected entity. It runs CutConvex against a fixed 6000 by 3210 sheet
		/// at the origin, then draws each returned cut in yellow and halts after each one. For cuts
		/// with Tag set, it first plots the suction indices for the whole outline in magenta,
		/// halts, and erases them again.
		/// </summary>
		public static void TestConvex()
		{
			InputSelect inputSelect = new InputSelect(LTF.SelectObjects, dkb(), InputSelectStyle.Reselect);
			if (inputSelect.Activate() != InputResult.OK)
			{
				return;
			}
			foreach (LinkListNode<Entity> selectedEntite in inputSelect.SelectedEntites)
			{
				Poly2d poly2d = selectedEntite.Data.ToPoly();
				List<BCutResult> results = new List<BCutResult>();
				List<Poly2d> cuts = CutConvex(poly2d, results, new Extents2d(0.0, 0.0, 6000.0, 3210.0));
				BCut bCut = new BCut();
				foreach (Poly2d item in cuts)
				{
					// Clean changes the returned cut object itself, so the entries of cuts change
					// too.
					item.Clean();
					if (item.Tag != null)
					{
						double dist;
						List<int> cups = bCut.CalcSuction(new Extents2d(0.0, 0.0, 6000.0, 3210.0), poly2d, item.Start, out dist);
						List<LinkListNode<Entity>> suctionEntities = bCut.PlotSuction(cups, 0.0, CadColor.Magenta, new Extents2d(0.0, 0.0, 6000.0, 3210.0), item.Start);
						CoreAPI.Redraw();
						CoreAPI.Halt();
						CoreAPI.CurrentDrawing.EraseEntities(suctionEntities);
					}
					// FilletPoly rounds sharp joints with radius 1 for display only; nc is not
					// touched.
					CadAPI.AddPoly(FilletPoly(item, 1.0), CadColor.Yellow);
					CoreAPI.Redraw();
					CoreAPI.Halt();
				}
			}
		}

		/// <summary>
		/// Plans a paired part: the shape plus the triangle from SwRect.CreatePairedTriangle,
		/// separated along a dividing edge. Corner regions come from the convex hull of both. The
		/// triangle and the shape are each freed by a cut with Tag 1 and lifted with SUCTION, and a
		/// closing SHAPEPART entry carries the hull. Three cases are handled: no corner regions, an
		/// upper-right region, or an upper-left region. When only lower regions exist, it returns
		/// an empty list and leaves nc unchanged.
		/// </summary>
		public static List<Poly2d> CutConvexPaired(Poly2d pl, List<BCutResult> nc, Extents2d sheet)
		{
			Poly2d shape = new Poly2d(pl);
			shape.Closed = true;
			shape.Direction = Direction.CCW;
			// The dividing edge is whichever of edges 0 to 2 starts furthest right, with ties
			// keeping the lower index. pl therefore needs at least three edges.
			int dividingEdge = 0;
			if (pl.Arc(1).Start.X > pl.Arc(dividingEdge).Start.X)
			{
				dividingEdge = 1;
			}
			if (pl.Arc(2).Start.X > pl.Arc(dividingEdge).Start.X)
			{
				dividingEdge = 2;
			}
			Line2d dividingLine = new Line2d(pl.Arc(dividingEdge).Start, pl.Arc(dividingEdge).End);
			Poly2d triangle = SwRect.CreatePairedTriangle(pl, 0.0);
			List<Point2d> hullPoints = new List<Point2d>();
			// The hull input is the nodes of the shape followed by the nodes of the triangle.
			for (int i = 0; i < pl.NodeCount; i++)
			{
				hullPoints.Add(new Point2d(pl[i]));
			}
			for (int j = 0; j < triangle.NodeCount; j++)
			{
				hullPoints.Add(new Point2d(triangle[j]));
			}
			// From here on pl is the hull of shape and triangle; hullCopy keeps the hull for the
			// final SHAPEPART entry, while shape keeps the original shape.
			pl = new Poly2d(ConvexHull2d.GrahamScan(hullPoints));
			pl.Closed = true;
			pl.Direction = Direction.CCW;
			Poly2d hullCopy = new Poly2d(pl);
			Poly2d q4pl = null;
			Poly2d q3pl = null;
			Poly2d q2pl = null;
			Poly2d q1pl = null;
			Extents2d q4bb = null;
			Extents2d hullBox = pl.Extents;
			Poly2d q;
			Poly2d q2;
			Poly2d q3;
			Poly2d q4;
			// PrepareConvex runs on the hull, so the corner regions lie between the hull and its
			// box, not between the bare shape and its box.
			if (!PrepareConvex(pl, ref q4pl, ref q3pl, ref q2pl, ref q1pl, ref q4bb, out q, out q2, out q3, out q4))
			{
				return new List<Poly2d>();
			}
			List<Poly2d> cuts = new List<Poly2d>();
			// No corner region survived, so only the dividing cut and the cut along the hull's
			// left and bottom edges remain.
			if (q == null && q2 == null && q3 == null && q4 == null)
			{
				// The dividing cut starts LeadLength to the right of the edge start, runs along
				// the edge, and leaves with a quarter arc up and to the right.
				Poly2d cut = new Poly2d(new Point2d(dividingLine.Start.x + LeadLength, dividingLine.Start.y), dividingLine.Start, dividingLine.End);
				cut.Add(Arc2d.CreateSED(cut.End, new Point2d(cut.End.x + LeadLength, cut.End.y + LeadLength), System.Math.PI / 2.0));
				cut.Tag = 1;
				cuts.Add(cut);
				nc.Add(BCutResult.Cut(cut, NormalSpeed));
				nc.Add(BCutResult.CutOff());
				BCut bCut = new BCut();
				BCutResult bCutResult = new BCutResult();
				double dist;
				// Suction for the triangle is computed from the end of the dividing cut. After
				// that, pl switches to the bare shape for the next cut and pickup.
				List<int> cups = bCut.CalcSuction(sheet, triangle, cut.End, out dist);
				bCutResult.AddPiece(triangle, BCutPieceType.SUCTION, rsw(), cups, dist);
				nc.Add(bCutResult);
				pl = shape;
				cut = new Poly2d();
				// When the hull sits on the sheet bottom (within 0.0001) there is no bottom edge
				// to cut. The path then enters with an arc from above the top-left corner and runs
				// down the left side to LeadLength below the bottom. Otherwise it cuts the bottom
				// from right to left, turns up with a 1-unit arc, climbs the left side and exits
				// with a quarter arc.
				if (hullBox.Bottom < sheet.Bottom + 0.0001)
				{
					cut.Add(Arc2d.CreateSED(new Point2d(hullBox.Left + LeadLength, hullBox.Top + LeadLength), new Point2d(hullBox.Left, hullBox.Top), System.Math.PI));
					cut.Add(new Point2d(hullBox.Left, hullBox.Bottom - LeadLength));
				}
				else
				{
					cut.Add(new Point2d(hullBox.Right + LeadLength, hullBox.Bottom));
					cut.Add(new Point2d(hullBox.Left + 1.0, hullBox.Bottom));
					cut.Add(Arc2d.CreateSED(new Point2d(hullBox.Left + 1.0, hullBox.Bottom), new Point2d(hullBox.Left, hullBox.Bottom + 1.0), System.Math.PI));
					cut.Add(hullBox.TopLeft);
					cut.Add(Arc2d.CreateSED(hullBox.TopLeft, new Point2d(hullBox.Left + LeadLength, hullBox.Top + LeadLength), System.Math.PI / 2.0));
				}
				cut.Tag = 1;
				cuts.Add(cut);
				nc.Add(BCutResult.Cut(cut, NormalSpeed));
				nc.Add(BCutResult.CutOff());
				bCutResult = new BCutResult();
				cups = bCut.CalcSuction(sheet, pl, cut.End, out dist);
				bCutResult.AddPiece(pl, BCutPieceType.SUCTION, rsw(), cups, dist);
				nc.Add(bCutResult);
				bCutResult = new BCutResult();
				bCutResult.AddPiece(hullCopy, BCutPieceType.SHAPEPART, rsx());
				nc.Add(bCutResult);
				return cuts;
			}
			// When an upper-right region exists, it is removed before the dividing cut that frees
			// the triangle.
			if (q != null)
			{
				RemoveQ1(pl, q, q1pl, nc, cuts, sheet);
				Poly2d cut = new Poly2d(new Point2d(dividingLine.Start.x + LeadLength, dividingLine.Start.y), dividingLine.Start, dividingLine.End);
				cut.Add(Arc2d.CreateSED(cut.End, new Point2d(cut.End.x + LeadLength, cut.End.y + LeadLength), System.Math.PI / 2.0));
				cut.Tag = 1;
				cuts.Add(cut);
				nc.Add(BCutResult.Cut(cut, NormalSpeed));
				nc.Add(BCutResult.CutOff());
				BCut bCut2 = new BCut();
				BCutResult bCutResult2 = new BCutResult();
				double dist2;
				List<int> cups = bCut2.CalcSuction(sheet, triangle, cut.End, out dist2);
				bCutResult2.AddPiece(triangle, BCutPieceType.SUCTION, rsw(), cups, dist2);
				nc.Add(bCutResult2);
				pl = shape;
				// The left cut follows the lower-left run reversed, from bottom to top, when that
				// run exists. Otherwise it follows a 1-unit stub at the bottom-left corner. It
				// then continues to the top-left corner and exits with a quarter arc.
				Poly2d leftEdge = q3pl != null ? new Poly2d(q3pl) : new Poly2d(new Point2d(hullBox.Left, hullBox.Bottom + 1.0), hullBox.BottomLeft);
				leftEdge.Reverse();
				cut = new Poly2d(new Point2d(leftEdge.Start.x + LeadLength, leftEdge.Start.y), leftEdge.Start);
				cut.Add(leftEdge, reverse: false);
				cut.Add(hullBox.TopLeft);
				cut.Add(Arc2d.CreateSED(hullBox.TopLeft, new Point2d(hullBox.Left + LeadLength, hullBox.Top + LeadLength), System.Math.PI / 2.0));
				cut.Tag = 1;
				cuts.Add(cut);
				nc.Add(BCutResult.Cut(cut, NormalSpeed));
				nc.Add(BCutResult.CutOff());
				bCutResult2 = new BCutResult();
				cups = bCut2.CalcSuction(sheet, pl, cut.End, out dist2);
				bCutResult2.AddPiece(pl, BCutPieceType.SUCTION, rsw(), cups, dist2);
				nc.Add(bCutResult2);
				// The lower-left region is removed only after the shape's suction entry.
				if (q3 != null)
				{
					RemoveQ3(pl, q3, q3pl, nc, cuts, sheet);
				}
				bCutResult2 = new BCutResult();
				bCutResult2.AddPiece(hullCopy, BCutPieceType.SHAPEPART, rsx());
				nc.Add(bCutResult2);
				return cuts;
			}
			// With an upper-left region, the order is: the bottom edge (only when the hull is
			// above the sheet bottom), the lower-right region, the upper-left run with a lead-in
			// arc that starts heading downward, and then the dividing cut.
			if (q2 != null)
			{
				Poly2d bottomCut = new Poly2d(new Point2d(hullBox.Right + LeadLength, hullBox.Bottom), hullBox.BottomLeft);
				if (hullBox.Bottom > sheet.Bottom + 0.0001)
				{
					cuts.Add(bottomCut);
					nc.Add(BCutResult.Cut(bottomCut, NormalSpeed));
					nc.Add(BCutResult.CutOff());
				}
				if (q4 != null)
				{
					RemoveQ4(pl, q4, q4pl, nc, cuts, sheet);
				}
				Point2d p = new Point2d(q2pl.Start.x + LeadLength, q2pl.Start.y + LeadLength);
				Poly2d cut = new Poly2d();
				cut.Add(Arc2d.CreateSED(p, q2pl.Start, System.Math.PI * 3.0 / 2.0));
				cut.Add(q2pl, reverse: false);
				cut.Tag = 1;
				cuts.Add(cut);
				nc.Add(BCutResult.Cut(cut, NormalSpeed));
				nc.Add(BCutResult.CutOff());
				cut = new Poly2d(new Point2d(dividingLine.Start.x + LeadLength, dividingLine.Start.y), dividingLine.Start, dividingLine.End);
				cut.Add(Arc2d.CreateSED(cut.End, new Point2d(cut.End.x + LeadLength, cut.End.y + LeadLength), System.Math.PI / 2.0));
				cut.Tag = 1;
				cuts.Add(cut);
				nc.Add(BCutResult.Cut(cut, NormalSpeed));
				nc.Add(BCutResult.CutOff());
				BCut bCut3 = new BCut();
				BCutResult bCutResult3 = new BCutResult();
				double dist3;
				List<int> cups = bCut3.CalcSuction(sheet, triangle, cut.End, out dist3);
				bCutResult3.AddPiece(triangle, BCutPieceType.SUCTION, rsw(), cups, dist3);
				nc.Add(bCutResult3);
				pl = shape;
				cut = new Poly2d();
				// Once the triangle is gone, the shape is freed by a cut from the dividing edge's
				// end down to the hull's bottom-left corner, entered with an arc from above and to
				// the right.
				cut.Add(Arc2d.CreateSED(new Point2d(dividingLine.End.x + LeadLength, dividingLine.End.y + LeadLength), dividingLine.End, System.Math.PI));
				cut.Add(hullBox.BottomLeft);
				cut.Tag = 1;
				cuts.Add(cut);
				nc.Add(BCutResult.Cut(cut, NormalSpeed));
				nc.Add(BCutResult.CutOff());
				bCutResult3 = new BCutResult();
				cups = bCut3.CalcSuction(sheet, pl, cut.End, out dist3);
				bCutResult3.AddPiece(pl, BCutPieceType.SUCTION, rsw(), cups, dist3);
				nc.Add(bCutResult3);
				// The upper-left waste is removed after the shape's suction entry.
				RemoveQ2(pl, q2, q2pl, nc, cuts, sheet);
				bCutResult3 = new BCutResult();
				bCutResult3.AddPiece(hullCopy, BCutPieceType.SHAPEPART, rsx());
				nc.Add(bCutResult3);
				return cuts;
			}
			return new List<Poly2d>();
		}

		/// <summary>
		/// Removes the upper-left region q2. If CalcSuction from its box's top-left corner returns
		/// more than one index, the region is cut free in one pass up its box's left side, with arc
		/// entry and exit. It is then lifted (SUCTION with rsy()) and recorded as SMALL. Otherwise
		/// it is split into strips no wider than WasteWidth and sections no taller than
		/// WasteHeight. Each section is cut by CutQ2New2 and recorded as SMALL, and a CutOff ends
		/// each strip.
		/// </summary>
		private static void RemoveQ2(Poly2d pl, Poly2d q2, Poly2d q2pl, List<BCutResult> nc, List<Poly2d> tocut, Extents2d sheet)
		{
			BCut bCut = new BCut();
			Extents2d extents = q2.Extents;
			double dist;
			List<int> cups = bCut.CalcSuction(sheet, q2, extents.TopLeft, out dist);
			if (cups.Count > 1)
			{
				Poly2d cut = new Poly2d();
				cut.Add(Arc2d.CreateSED(new Point2d(extents.Left + LeadLength, extents.Bottom - LeadLength), extents.BottomLeft, System.Math.PI));
				cut.Add(extents.TopLeft);
				cut.Add(Arc2d.CreateSED(extents.TopLeft, new Point2d(extents.Left + LeadLength, extents.Top + LeadLength), System.Math.PI / 2.0));
				tocut.Add(cut);
				nc.Add(BCutResult.Cut(cut, NormalSpeed));
				nc.Add(BCutResult.CutOff());
				BCutResult bCutResult = new BCutResult();
				List<int> liftCups = bCut.CalcSuction(sheet, q2, cut.End, out dist);
				bCutResult.AddPiece(q2, BCutPieceType.SUCTION, rsy(), liftCups, dist);
				nc.Add(bCutResult);
				bCutResult = new BCutResult();
				bCutResult.AddPiece(q2, BCutPieceType.SMALL);
				nc.Add(bCutResult);
				return;
			}
			// Strips come from right to left. Only the last, leftmost strip may end in a loop.
			// lastpt restarts at null for each strip, so the first section of a strip gets no link
			// move.
			List<Poly2d> strips = SplitStrips(pl, q2, WasteWidth);
			for (int i = 0; i < strips.Count; i++)
			{
				Poly2d strip = strips[i];
				Point2d lastpt = null;
				foreach (Poly2d item in SplitShapeWaste(strip, WasteHeight))
				{
					// A copy is taken first because CutQ2New2 sets item to clockwise while
					// trimming it; the copy is made CCW for the SMALL entry.
					Poly2d section = new Poly2d(item);
					section.Closed = true;
					section.Direction = Direction.CCW;
					tocut.Add(CutQ2New2(item, pl, nc, ref lastpt, i == strips.Count - 1));
					BCutResult piece = new BCutResult();
					piece.AddPiece(section, BCutPieceType.SMALL);
					nc.Add(piece);
				}
				nc.Add(BCutResult.CutOff());
			}
		}

		/// <summary>
		/// Builds the cut for one upper-left section. SplitSectionQ3New trims the closed section to
		/// an open run between its top-left corner and its lowest node, on the side nearest its
		/// bottom-left corner. A lead point is added LeadLength to the right of the start.
		/// CreateLoop may replace the final edge, but only when useloop is set. When lastpt holds
		/// the previous section's end, a SuperSpeed link move without suction comes first. lastpt
		/// is then advanced and the cut is emitted without suction.
		/// </summary>
		private static Poly2d CutQ2New2(Poly2d pl, Poly2d orig, List<BCutResult> nc, ref Point2d lastpt, bool useloop)
		{
			Extents2d extents2d = pl.Extents;
			pl = SplitSectionQ3New(pl, extents2d);
			pl.Clean();
			pl.Points.Insert(0, new PolyPoint2d(pl.Start.x + LeadLength, pl.Start.y, 0.0));
			pl.Clean();
			Poly2d poly2d = CreateLoop(pl);
			if (!useloop)
			{
				poly2d = new Poly2d(pl);
			}
			if (lastpt != null)
			{
				Poly2d poly2d2 = new Poly2d();
				poly2d2.Add(lastpt);
				// The link climbs to 5 above the section at an x no less than LeadLength right of
				// its box. Example: box right 400, start x 395 and LeadLength 2 give x 402. The
				// link then drops to the start's height at x 402 and moves across to the start.
				double x = System.Math.Max(extents2d.Right + LeadLength, poly2d.Start.x);
				poly2d2.Add(new Point2d(x, extents2d.Top + 5.0));
				if (x > poly2d.Start.x)
				{
					poly2d2.Add(new Point2d(x, poly2d.Start.y));
				}
				poly2d2.Add(poly2d.Start);
				nc.Add(BCutResult.Cut(poly2d2, SuperSpeed, suction: false));
			}
			lastpt = poly2d.End;
			nc.Add(BCutResult.Cut(poly2d, NormalSpeed, suction: false));
			return poly2d;
		}

		/// <summary>
		/// Removes the lower-right region q4. If CalcSuction from its box's bottom-left corner
		/// returns more than one index, the region is cut free along its run reversed, with an
		/// AddLead2 lead-in. It is then lifted with rsy() and recorded as SMALL. Otherwise its
		/// strips go to Q4, and a CutOff closes the run.
		/// </summary>
		private static void RemoveQ4(Poly2d pl, Poly2d q4, Poly2d q4pl, List<BCutResult> nc, List<Poly2d> tocut, Extents2d sheet)
		{
			BCut bCut = new BCut();
			Extents2d extents = q4.Extents;
			double dist;
			List<int> cups = bCut.CalcSuction(sheet, q4, extents.BottomLeft, out dist);
			if (cups.Count > 1)
			{
				Poly2d edge = new Poly2d(q4pl);
				edge.Reverse();
				AddLead2(ref edge, LeadLength, pl.Extents);
				Poly2d cut = new Poly2d();
				cut.Add(edge, reverse: false);
				tocut.Add(cut);
				nc.Add(BCutResult.Cut(cut, NormalSpeed));
				nc.Add(BCutResult.CutOff());
				BCutResult bCutResult = new BCutResult();
				List<int> liftCups = bCut.CalcSuction(sheet, q4, cut.End, out dist);
				bCutResult.AddPiece(q4, BCutPieceType.SUCTION, rsy(), liftCups, dist);
				nc.Add(bCutResult);
				bCutResult = new BCutResult();
				bCutResult.AddPiece(q4, BCutPieceType.SMALL);
				nc.Add(bCutResult);
				return;
			}
			List<Poly2d> strips = SplitStrips(pl, q4, WasteWidth);
			Q4(strips, tocut, nc, pl.Extents);
			nc.Add(BCutResult.CutOff());
		}

		/// <summary>
		/// Removes the lower-left region q3. In the one-pass case, a region above the sheet bottom
		/// is cut along its bottom from right to left. The path turns up with a 1-unit arc, climbs
		/// to q3pl's start and leaves with a quarter arc. A region on the sheet bottom is cut
		/// instead down its left side, from an arc above the top-left corner to LeadLength below
		/// the bottom. Otherwise its strips and sections are cut by CutQ3New, as in RemoveQ2.
		/// </summary>
		private static void RemoveQ3(Poly2d pl, Poly2d q3, Poly2d q3pl, List<BCutResult> nc, List<Poly2d> tocut, Extents2d sheet)
		{
			BCut bCut = new BCut();
			Extents2d extents = q3.Extents;
			double dist;
			List<int> cups = bCut.CalcSuction(sheet, q3, extents.TopLeft, out dist);
			if (cups.Count > 1)
			{
				Poly2d cut = new Poly2d();
				if (extents.Bottom > sheet.Bottom + 0.0001)
				{
					cut = new Poly2d(new Point2d(extents.Right + LeadLength, extents.Bottom), new Point2d(extents.Left + 1.0, extents.Bottom));
					cut.Add(Arc2d.CreateSED(new Point2d(extents.Left + 1.0, extents.Bottom), new Point2d(extents.Left, extents.Bottom + 1.0), System.Math.PI));
					cut.Add(q3pl.Start);
					cut.Add(Arc2d.CreateSED(q3pl.Start, new Point2d(q3pl.Start.x + LeadLength, q3pl.Start.y + LeadLength), System.Math.PI / 2.0));
				}
				else
				{
					cut.Add(Arc2d.CreateSED(new Point2d(extents.Left + LeadLength, extents.Top + LeadLength), extents.TopLeft, System.Math.PI));
					cut.Add(new Point2d(extents.Left, extents.Bottom - LeadLength));
				}
				tocut.Add(cut);
				nc.Add(BCutResult.Cut(cut, NormalSpeed));
				nc.Add(BCutResult.CutOff());
				BCutResult bCutResult = new BCutResult();
				List<int> liftCups = bCut.CalcSuction(sheet, q3, cut.End, out dist);
				bCutResult.AddPiece(q3, BCutPieceType.SUCTION, rsy(), liftCups, dist);
				nc.Add(bCutResult);
				bCutResult = new BCutResult();
				bCutResult.AddPiece(q3, BCutPieceType.SMALL);
				nc.Add(bCutResult);
				return;
			}
			List<Poly2d> strips = SplitStrips(pl, q3, WasteWidth);
			for (int i = 0; i < strips.Count; i++)
			{
				Poly2d strip = strips[i];
				Point2d lastpt = null;
				foreach (Poly2d item in SplitShapeWaste(strip, WasteHeight))
				{
					Poly2d section = new Poly2d(item);
					section.Closed = true;
					section.Direction = Direction.CCW;
					tocut.Add(CutQ3New(item, nc, ref lastpt, sheet, i == strips.Count - 1));
					BCutResult piece = new BCutResult();
					piece.AddPiece(section, BCutPieceType.SMALL);
					nc.Add(piece);
				}
				nc.Add(BCutResult.CutOff());
			}
		}

		/// <summary>
		/// Builds the cut for one lower-left section. SplitSection keeps the piece between the
		/// section box's top-left and bottom-right corners that lies nearest the bottom-left
		/// corner.
		/// </summary>
		private static Poly2d CutQ3New(Poly2d pl, List<BCutResult> nc, ref Point2d lastpt, Extents2d sheet, bool useloop)
		{
			Extents2d extents2d = pl.Extents;
			try
			{
				pl = SplitSection(pl, extents2d.TopLeft, extents2d.BottomRight, extents2d.BottomLeft, keep: true);
			}
			catch (Exception)
			{
				pl = new Poly2d();
				throw;
			}
			pl.Clean();
			Extents2d extents = pl.Extents;
			bool onSheetBottom = false;
			// For a section touching the sheet bottom (within 0.0001), the first point is moved
			// LeadLength straight below the second, and a quarter-arc exit is added. Every section
			// after the first in a strip is then reversed, and no loop is used.
			if (extents.Bottom < sheet.Bottom + 0.0001)
			{
				pl.Points[0].x = pl.Points[1].x;
				pl.Points[0].y = pl.Points[1].y - LeadLength;
				pl.Add(Arc2d.CreateSED(pl.End, new Point2d(pl.End.x + LeadLength, pl.End.y + LeadLength), System.Math.PI / 2.0));
				if (lastpt != null)
				{
					pl.Reverse();
				}
				onSheetBottom = true;
			}
			else
			{
				// Away from the sheet bottom, the lead point goes LeadLength up and to the right
				// of the start instead.
				pl.Points.Insert(0, new PolyPoint2d(pl.Start.x + LeadLength, pl.Start.y + LeadLength, 0.0));
			}
			Poly2d poly2d = CreateLoop(pl);
			if (!useloop)
			{
				poly2d = new Poly2d(pl);
			}
			if (onSheetBottom)
			{
				poly2d = new Poly2d(pl);
			}
			// A link from a section on the sheet bottom goes straight to the new start. Any other
			// link first climbs to 5 above the section's untrimmed box.
			if (lastpt != null)
			{
				Poly2d poly2d2 = new Poly2d();
				poly2d2.Add(lastpt);
				if (onSheetBottom)
				{
					poly2d2.Add(poly2d.Start);
				}
				else
				{
					poly2d2.Add(new Point2d(poly2d.Start.x, extents2d.Top + 5.0));
					poly2d2.Add(poly2d.Start);
				}
				nc.Add(BCutResult.Cut(poly2d2, SuperSpeed, suction: false));
			}
			lastpt = poly2d.End;
			nc.Add(BCutResult.Cut(poly2d, NormalSpeed, suction: false));
			return poly2d;
		}

		/// <summary>
		/// Removes the upper-right region q1. The one-pass cut follows q1pl and leaves with a
		/// quarter arc. It enters with an arc from below-right when that point stays above pl's
		/// bottom, and with a straight lead from the right otherwise. Suction for the lift is taken
		/// from q1pl's end. In the other case, q1 is mirrored about the horizontal centre line of
		/// pl's box and cut by Q4 with that mirror line, so each path is reflected back. Example: a
		/// box from y 0 to 1000 maps y 900 to y 100.
		/// </summary>
		private static void RemoveQ1(Poly2d pl, Poly2d q1, Poly2d q1pl, List<BCutResult> nc, List<Poly2d> tocut, Extents2d sheet)
		{
			BCut bCut = new BCut();
			Extents2d extents = q1.Extents;
			double dist;
			List<int> cups = bCut.CalcSuction(sheet, q1, extents.TopLeft, out dist);
			if (cups.Count > 1)
			{
				Poly2d cut = new Poly2d();
				Point2d point2d = new Point2d(q1pl.Start.x + LeadLength, q1pl.Start.y - LeadLength);
				if (point2d.y > pl.Extents.Bottom)
				{
					Arc2d arc2d = Arc2d.CreateSED(q1pl.Start, point2d, q1pl.Arc(0).StartTangent + System.Math.PI);
					arc2d.Reverse();
					cut.Add(arc2d);
				}
				else
				{
					cut.Add(new Point2d(q1pl.Start.x + LeadLength, q1pl.Start.y));
				}
				cut.Add(q1pl, reverse: false);
				cut.Add(Arc2d.CreateSED(q1pl.End, new Point2d(q1pl.End.x + LeadLength, q1pl.End.y + LeadLength), System.Math.PI / 2.0));
				tocut.Add(cut);
				nc.Add(BCutResult.Cut(cut, NormalSpeed));
				nc.Add(BCutResult.CutOff());
				BCutResult bCutResult = new BCutResult();
				List<int> liftCups = bCut.CalcSuction(sheet, q1, q1pl.End, out dist);
				bCutResult.AddPiece(q1, BCutPieceType.SUCTION, rsy(), liftCups, dist);
				nc.Add(bCutResult);
				bCutResult = new BCutResult();
				bCutResult.AddPiece(q1, BCutPieceType.SMALL);
				nc.Add(bCutResult);
				return;
			}
			Extents2d plBox = pl.Extents;
			Poly2d mirrored = new Poly2d(q1);
			Line2d mirrorLine = new Line2d(new Point2d(plBox.Right, plBox.Center.y), new Point2d(plBox.Left, plBox.Center.y));
			mirrored.Mirror(mirrorLine.Start, mirrorLine.End);
			List<Poly2d> strips = SplitStrips(pl, mirrored, WasteWidth);
			Q4(strips, tocut, nc, plBox, lastcuton: false, mirrorLine);
			nc.Add(BCutResult.CutOff());
		}

		/// <summary>
		/// Counterpart of CutQ2New2 for an upper-right section, without the useloop switch. It
		/// keeps the part of the section away from its top-right corner, adds a lead point to the
		/// right, always applies CreateLoop, and links from lastpt through a point 5 above the box.
		/// </summary>
		private static Poly2d CutQ1New(Poly2d pl, List<BCutResult> nc, ref Point2d lastpt)
		{
			Extents2d extents = pl.Extents;
			pl = SplitSection(pl, extents.TopLeft, extents.BottomRight, extents.TopRight);
			pl.Clean();
			pl.Points.Insert(0, new PolyPoint2d(pl.Start.x + LeadLength, pl.Start.y, 0.0));
			Poly2d poly2d = CreateLoop(pl);
			if (lastpt != null)
			{
				Poly2d poly2d2 = new Poly2d();
				poly2d2.Add(lastpt);
				poly2d2.Add(new Point2d(poly2d.Start.x, extents.Top + 5.0));
				poly2d2.Add(poly2d.Start);
				nc.Add(BCutResult.Cut(poly2d2, SuperSpeed, suction: false));
			}
			lastpt = poly2d.End;
			nc.Add(BCutResult.Cut(poly2d, NormalSpeed, suction: false));
			return poly2d;
		}

		/// <summary>
		/// Only splits pl into sections no taller than WasteHeight and appends them to tocut; nc is
		/// not written.
		/// </summary>
		private static void CutVerticalWaste(Poly2d pl, List<BCutResult> nc, List<Poly2d> tocut)
		{
			foreach (Poly2d item in SplitShapeWaste(pl, WasteHeight))
			{
				tocut.Add(item);
			}
		}

		/// <summary>
		/// Finds pl's top point (highest, ties to the left) and bottom point (lowest, ties to the
		/// right), and splits pl there. With pl running CCW, the half that starts nearest the top
		/// is the left side. FindLeft and FindRight split each side at its extreme x, giving four
		/// outline runs: q1 upper right, q2 upper left, q3 lower left and q4 lower right. Returns
		/// false when the first split does not give two halves.
		/// </summary>
		private static bool PrepareConvex(Poly2d pl, ref Poly2d q4pl, ref Poly2d q3pl, ref Poly2d q2pl, ref Poly2d q1pl, ref Extents2d q4bb, out Poly2d q1, out Poly2d q2, out Poly2d q3, out Poly2d q4)
		{
			Point2d a = null;
			Point2d a2 = null;
			q1 = null;
			q2 = null;
			q3 = null;
			q4 = null;
			foreach (Arc2d item in pl)
			{
				if (CompareTop(item.Start, a))
				{
					a = item.Start;
				}
				if (CompareTop(item.End, a))
				{
					a = item.End;
				}
				if (CompareBot(item.Start, a2))
				{
					a2 = item.Start;
				}
				if (CompareBot(item.End, a2))
				{
					a2 = item.End;
				}
				if (item.Linear)
				{
					continue;
				}
				// The extreme point of an arc can lie inside it, so the arc's points at 0°, 90°,
				// 180° and 270° are also tested, when IsCirclePointOnArc accepts them.
				List<Point2d> quadrantPoints = new List<Point2d>();
				quadrantPoints.Add(new Point2d(item.Center.x + item.Radius, item.Center.y));
				quadrantPoints.Add(new Point2d(item.Center.x, item.Center.y + item.Radius));
				quadrantPoints.Add(new Point2d(item.Center.x - item.Radius, item.Center.y));
				quadrantPoints.Add(new Point2d(item.Center.x, item.Center.y - item.Radius));
				foreach (Point2d item2 in quadrantPoints)
				{
					if (item.IsCirclePointOnArc(item2))
					{
						if (CompareTop(item2, a))
						{
							a = item2;
						}
						if (CompareBot(item2, a2))
						{
							a2 = item2;
						}
					}
				}
			}
			List<Poly2d> halves = pl.Split(pl.Param(a), pl.Param(a2));
			if (halves.Count == 2)
			{
				Poly2d poly2d = halves[0];
				Poly2d poly2d2 = halves[1];
				if (poly2d.Start.Distance(a) > poly2d2.Start.Distance(a))
				{
					poly2d = halves[1];
					poly2d2 = halves[0];
				}
				FindRight(poly2d2, out q1, out q4);
				FindLeft(poly2d, out q2, out q3);
				Extents2d extents = pl.Extents;
				// Straight edges lying on a side of pl's box are dropped, so a run that only
				// follows the box yields null and no region.
				q1 = Clean(q1, extents);
				q2 = Clean(q2, extents);
				q3 = Clean(q3, extents);
				q4 = Clean(q4, extents);
				// Each run is first saved as the open cut path qNpl. It is then closed through its
				// box corner to form the region, and a region under 0.001 in area is dropped
				// together with its path. Example: the run (100,0) to (0,100) closed through the
				// corner (100,100) gives a triangle of area 5000.
				if (q1 != null)
				{
					q1pl = new Poly2d(q1);
					q1.Add(extents.TopRight);
					q1.Closed = true;
					if (q1.Area < 0.001)
					{
						q1 = null;
						q1pl = null;
					}
				}
				if (q2 != null)
				{
					q2pl = new Poly2d(q2);
					q2.Add(extents.TopLeft);
					q2.Closed = true;
					if (q2.Area < 0.001)
					{
						q2 = null;
						q2pl = null;
					}
				}
				if (q3 != null)
				{
					q3pl = new Poly2d(q3);
					q3.Add(extents.BottomLeft);
					q3.Closed = true;
					if (q3.Area < 0.001)
					{
						q3 = null;
						q3pl = null;
					}
				}
				if (q4 != null)
				{
					q4pl = new Poly2d(q4);
					q4.Add(extents.BottomRight);
					q4.Closed = true;
					q4bb = q4.Extents;
					if (q4.Area < 0.001)
					{
						q4 = null;
						q4pl = null;
						q4bb = null;
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Plans one convex shape on sheet. The order is: the upper-right region; then the bottom
		/// edge and the lower-right region; then the cut that frees the shape (SUCTION, or SUCTION2
		/// plus ShapeUnload when an upper-left region exists); then the upper-left and lower-left
		/// regions; and finally a SHAPEPART entry. nc receives every step. The returned list holds
		/// the same paths, with touching untagged paths merged.
		/// </summary>
		public static List<Poly2d> CutConvex(Poly2d pl, List<BCutResult> nc, Extents2d sheet)
		{
			// The caller's pl is closed and turned CCW in place, which PrepareConvex's choice of
			// left and right halves depends on.
			pl.Closed = true;
			pl.Direction = Direction.CCW;
			Poly2d q4pl = null;
			Poly2d q3pl = null;
			Poly2d q2pl = null;
			Poly2d q1pl = null;
			Extents2d q4bb = null;
			Extents2d extents2d = pl.Extents;
			Poly2d q;
			Poly2d q2;
			Poly2d q3;
			Poly2d q4;
			if (!PrepareConvex(pl, ref q4pl, ref q3pl, ref q2pl, ref q1pl, ref q4bb, out q, out q2, out q3, out q4))
			{
				return new List<Poly2d>();
			}
			SplitStrips(pl, q, WasteWidth);
			SplitStrips(pl, q2, WasteWidth);
			SplitStrips(pl, q3, WasteWidth);
			SplitStrips(pl, q4, WasteWidth);
			List<Poly2d> cuts = new List<Poly2d>();
			if (q != null)
			{
				RemoveQ1(pl, q, q1pl, nc, cuts, sheet);
			}
			if (q2 == null)
			{
				if (q4 == null)
				{
					// With no upper-left and no lower-right region, and no lower-left region
					// either: off the sheet bottom, the bottom is cut right to left and turned up
					// with a 1-unit arc. On the sheet bottom, only a stub from LeadLength below to
					// 1 above the corner is cut.
					if (q3pl == null)
					{
						if (extents2d.Bottom > sheet.Bottom + 0.0001)
						{
							Poly2d poly2d = new Poly2d(new Point2d(extents2d.Right + LeadLength, extents2d.Bottom), new Point2d(extents2d.Left + 1.0, extents2d.Bottom));
							poly2d.Add(Arc2d.CreateSED(poly2d.End, new Point2d(extents2d.Left, extents2d.Bottom + 1.0), System.Math.PI));
							cuts.Add(poly2d);
							nc.Add(BCutResult.Cut(poly2d, NormalSpeed));
						}
						else
						{
							Poly2d poly2d2 = new Poly2d(new Point2d(extents2d.Left, extents2d.Bottom - LeadLength), new Point2d(extents2d.Left, extents2d.Bottom + 1.0));
							cuts.Add(poly2d2);
							nc.Add(BCutResult.Cut(poly2d2, NormalSpeed, suction: false));
						}
					}
					else
					{
						// With a lower-left region, the path first runs along the bottom to q3pl's
						// end (off the sheet bottom only). It then follows q3pl reversed, stopping
						// 1 unit of length before the start, and turns with an arc to 1 above
						// q3pl's start, where the left-side cut later begins. Example: q3pl length
						// 50 gives split parameter 1 - 1/50 = 0.98.
						Poly2d poly2d3 = new Poly2d();
						if (extents2d.Bottom > sheet.Bottom + 0.0001)
						{
							poly2d3.Add(new Point2d(extents2d.Right + LeadLength, extents2d.Bottom));
							poly2d3.Add(q3pl.End);
						}
						Poly2d poly2d4 = new Poly2d(q3pl);
						poly2d4.Reverse();
						double param = 1.0 - 1.0 / poly2d4.Length;
						Poly2d poly2d5 = poly2d4.Split(param)[0];
						poly2d5.Add(Arc2d.CreateSED(poly2d5.End, new Point2d(q3pl.Start.x, q3pl.Start.y + 1.0), poly2d5.LastEdge.EndTangent));
						poly2d3.Add(poly2d5, reverse: false);
						cuts.Add(poly2d3);
						nc.Add(BCutResult.Cut(poly2d3, NormalSpeed));
					}
				}
				else
				{
					// With a lower-right region, the bottom up to q4pl's start is cut first when
					// off the sheet bottom. q4 is then removed, and the remaining bottom-left part
					// is cut.
					if (extents2d.Bottom > sheet.Bottom + 0.0001)
					{
						Poly2d poly2d6 = new Poly2d(new Point2d(extents2d.Right + LeadLength, extents2d.Bottom), q4pl.Start);
						cuts.Add(poly2d6);
						nc.Add(BCutResult.Cut(poly2d6, NormalSpeed, suction: false));
						nc.Add(BCutResult.CutOff());
					}
					RemoveQ4(pl, q4, q4pl, nc, cuts, sheet);
					if (q3pl == null)
					{
						// If q4pl starts at the box's bottom-left corner, the cut starts at
						// FindLeadPos 3 units in from the left. On the sheet bottom, only the stub
						// at the corner is cut. Otherwise the cut runs from q4pl's start along the
						// bottom and turns up.
						if (q4pl.Start.Distance(extents2d.BottomLeft) < 0.01)
						{
							Point2d start = FindLeadPos(q4pl, 3);
							Point2d p = new Point2d(extents2d.Left + 1.0, extents2d.Bottom);
							Point2d p2 = new Point2d(extents2d.Left, extents2d.Bottom + 1.0);
							Poly2d poly2d7 = new Poly2d(start, p);
							poly2d7.Add(Arc2d.CreateSED(p, p2, System.Math.PI));
							cuts.Add(poly2d7);
							nc.Add(BCutResult.Cut(poly2d7, NormalSpeed, suction: false));
						}
						else if (extents2d.Bottom < sheet.Bottom + 0.0001)
						{
							Poly2d poly2d8 = new Poly2d(new Point2d(extents2d.Left, extents2d.Bottom - LeadLength), new Point2d(extents2d.Left, extents2d.Bottom + 1.0));
							cuts.Add(poly2d8);
							nc.Add(BCutResult.Cut(poly2d8, NormalSpeed, suction: false));
						}
						else
						{
							Poly2d poly2d9 = new Poly2d(q4pl.Start, new Point2d(extents2d.Left + 1.0, extents2d.Bottom));
							poly2d9.Add(Arc2d.CreateSED(poly2d9.End, new Point2d(extents2d.Left, extents2d.Bottom + 1.0), System.Math.PI));
							cuts.Add(poly2d9);
							nc.Add(BCutResult.Cut(poly2d9, NormalSpeed, suction: false));
						}
					}
					else
					{
						// With both lower regions, the cut enters at FindLeadPos(q4pl, 3), passes
						// q4pl's start, then follows q3pl reversed and ends 1 above q3pl's start.
						Poly2d poly2d10 = new Poly2d();
						poly2d10.Add(q4pl.Start);
						Poly2d poly2d11 = new Poly2d(q3pl);
						poly2d11.Reverse();
						double param2 = 1.0 - 1.0 / poly2d11.Length;
						Poly2d poly2d12 = poly2d11.Split(param2)[0];
						poly2d12.Add(Arc2d.CreateSED(poly2d12.End, new Point2d(q3pl.Start.x, q3pl.Start.y + 1.0), poly2d12.LastEdge.EndTangent));
						poly2d10.Add(poly2d12, reverse: false);
						poly2d10.Points.Insert(0, new PolyPoint2d(FindLeadPos(q4pl, 3), 0.0));
						poly2d10.Clean();
						cuts.Add(poly2d10);
						nc.Add(BCutResult.Cut(poly2d10, NormalSpeed, suction: false));
					}
				}
			}
			else
			{
				// With an upper-left region, the bottom is cut first, and only when off the sheet
				// bottom. With a lower-left region, that cut continues along q3pl reversed. On the
				// sheet bottom, it starts LeadLength to the right of q3pl's end instead.
				if (q3pl == null)
				{
					if (extents2d.Bottom > sheet.Bottom + 0.0001)
					{
						Poly2d poly2d13 = new Poly2d(new Point2d(extents2d.Right + LeadLength, extents2d.Bottom), new Point2d(extents2d.Left, extents2d.Bottom));
						cuts.Add(poly2d13);
						nc.Add(BCutResult.Cut(poly2d13, NormalSpeed, suction: false));
						nc.Add(BCutResult.CutOff());
					}
				}
				else
				{
					Poly2d poly2d14 = new Poly2d();
					Poly2d poly2d15 = new Poly2d(q3pl);
					poly2d15.Reverse();
					if (extents2d.Bottom > sheet.Bottom + 0.0001)
					{
						poly2d14.Add(new Point2d(extents2d.Right + LeadLength, extents2d.Bottom));
						poly2d14.Add(q3pl.End);
						poly2d14.Add(poly2d15, reverse: false);
					}
					else
					{
						poly2d14.Add(new Point2d(q3pl.End.x + LeadLength, q3pl.End.y));
						poly2d14.Add(q3pl.End);
						poly2d14.Add(poly2d15, reverse: false);
					}
					cuts.Add(poly2d14);
					nc.Add(BCutResult.Cut(poly2d14, NormalSpeed, suction: false));
					nc.Add(BCutResult.CutOff());
				}
				if (q4 != null)
				{
					RemoveQ4(pl, q4, q4pl, nc, cuts, sheet);
				}
			}
			// With no upper-left region, the shape is freed by a tagged cut up the left side to
			// the top-left corner, with a quarter-arc exit. The cut starts 1 above q3pl's start,
			// or 1 above the bottom-left corner. The shape is then lifted with SUCTION from the
			// cut's end.
			if (q2 == null)
			{
				Line2d line2d;
				if (q3pl != null)
				{
					line2d = new Line2d(new Point2d(q3pl.Start.x, q3pl.Start.y + 1.0), extents2d.TopLeft);
				}
				else
				{
					line2d = new Line2d(new Point2d(extents2d.Left, extents2d.Bottom + 1.0), extents2d.TopLeft);
				}
				Poly2d poly2d16 = new Poly2d(line2d.Start, line2d.End);
				poly2d16.Add(Arc2d.CreateSED(poly2d16.End, new Point2d(poly2d16.End.x + LeadLength, poly2d16.End.y + LeadLength), System.Math.PI / 2.0));
				poly2d16.Tag = 1;
				cuts.Add(poly2d16);
				nc.Add(BCutResult.Cut(poly2d16, NormalSpeed));
				nc.Add(BCutResult.CutOff());
				BCut bCut2 = new BCut();
				BCutResult bCutResult = new BCutResult();
				double dist;
				List<int> cups = bCut2.CalcSuction(sheet, pl, poly2d16.End, out dist);
				bCutResult.AddPiece(pl, BCutPieceType.SUCTION, rsw(), cups, dist);
				nc.Add(bCutResult);
			}
			else
			{
				// With an upper-left region, the freeing cut enters q2pl's start with a
				// three-quarter arc. The arc starts from a point LeadLength back along q2pl's
				// start tangent and LeadLength to its side. The cut then follows q2pl and runs
				// straight to q3pl's start, or to the bottom-left corner. With a lower-left
				// region, the path is passed through Shorten(0.2). The shape is lifted with
				// SUCTION2 and ShapeUnload before the upper-left waste is removed.
				Poly2d poly2d17 = new Poly2d();
				Arc2d item = Arc2d.CreateSED(q2pl.Start.Polar(q2pl.Arc(0).StartTangent + System.Math.PI, LeadLength).Polar(q2pl.Arc(0).StartTangent - System.Math.PI / 2.0, LeadLength), q2pl.Start, System.Math.PI * 3.0 / 2.0);
				poly2d17.Add(item);
				BCut bCut3 = new BCut();
				poly2d17.Add(q2pl, reverse: false);
				Poly2d poly2d18 = new Poly2d();
				poly2d18.Add(q2pl.End);
				if (q3pl != null)
				{
					poly2d18.Add(q3pl.Start);
				}
				else
				{
					poly2d18.Add(extents2d.BottomLeft);
				}
				poly2d17.Add(poly2d18, reverse: false);
				if (q3pl != null)
				{
					poly2d17 = poly2d17.Shorten(0.2);
				}
				poly2d17.Clean();
				nc.Add(BCutResult.Cut(poly2d17, NormalSpeed));
				cuts.Add(poly2d17);
				nc.Add(BCutResult.CutOff());
				BCutResult bCutResult2 = new BCutResult();
				double dist2;
				List<int> cups = bCut3.CalcSuction(sheet, pl, poly2d17.End, out dist2);
				bCutResult2.AddPiece(pl, BCutPieceType.SUCTION2, rsw(), cups, dist2);
				nc.Add(bCutResult2);
				nc.Add(BCutResult.ShapeUnload());
				RemoveQ2(pl, q2, q2pl, nc, cuts, sheet);
			}
			if (q3 != null)
			{
				RemoveQ3(pl, q3, q3pl, nc, cuts, sheet);
			}
			BCutResult bCutResult3 = new BCutResult();
			bCutResult3.AddPiece(pl, BCutPieceType.SHAPEPART, rsx());
			nc.Add(bCutResult3);
			List<Poly2d> joined = new List<Poly2d>();
			// Indexing cuts[0] assumes at least one cut was produced; every branch above adds one.
			joined.Add(cuts[0]);
			// A tagged cut always starts a new entry and never absorbs the next cut. An untagged
			// cut is appended to the previous untagged entry when it starts within 1E-06 of that
			// entry's end. Appending changes that earlier Poly2d object itself. nc keeps the
			// separate steps.
			for (int i = 1; i < cuts.Count; i++)
			{
				Poly2d poly2d19 = cuts[i];
				if (poly2d19.Tag != null)
				{
					joined.Add(poly2d19);
					continue;
				}
				Poly2d poly2d20 = joined[joined.Count - 1];
				if (poly2d19.Start.Distance(poly2d20.End) < 1E-06 && poly2d20.Tag == null)
				{
					joined[joined.Count - 1].Add(poly2d19, reverse: false);
				}
				else
				{
					joined.Add(poly2d19);
				}
			}
			return joined;
		}

		/// <summary>
		/// Returns the single crossing of q2pl with a vertical line p units right of its box's left
		/// edge, reaching 1 beyond the top and bottom. Returns null when there is not exactly one
		/// crossing.
		/// </summary>
		private static Point2d FindSafeExtendPosQ2(Poly2d q2pl, double p)
		{
			Extents2d extents = q2pl.Extents;
			Line2d line = new Line2d(extents.Left + p, extents.Top + 1.0, extents.Left + p, extents.Bottom - 1.0);
			List<Point2d> list = new List<Point2d>();
			Intersect2d.PolyLine(q2pl, line, list);
			if (list.Count != 1)
			{
				return null;
			}
			return list[0];
		}

		/// <summary>
		/// Casts a vertical line l units right of pl's box left edge. With exactly one crossing, it
		/// returns the midpoint between that crossing and the box bottom on the same line;
		/// otherwise it returns pl's start. Example: box left 10, bottom 0, l 3 and a crossing at
		/// (13, 8) give (13, 4).
		/// </summary>
		private static Point2d FindLeadPos(Poly2d pl, int l)
		{
			Extents2d extents = pl.Extents;
			Point2d point2d = new Point2d(extents.Left + l, extents.Top + 1.0);
			Point2d point2d2 = new Point2d(extents.Left + l, extents.Bottom - 1.0);
			Line2d line = new Line2d(point2d, point2d2);
			List<Point2d> list = new List<Point2d>();
			Intersect2d.PolyLine(pl, line, list);
			if (list.Count != 1)
			{
				return pl.Start;
			}
			point2d2 = new Point2d(extents.Left + l, extents.Bottom);
			Line2d other = new Line2d(point2d2, list[0]);
			return other.MidPoint;
		}

		/// <summary>
		/// Cuts strips in the right-to-left order SplitStrips gives. In each strip, the boundaries
		/// between the sections from SplitShapeWaste are cut with a lead from the right. The
		/// strip's outline side is then cut with a lead-in, and the whole strip is recorded as
		/// SMALL. With mirror set, each path and piece is reflected back and no Q4 start or end
		/// markers are written.
		/// </summary>
		private static void Q4(List<Poly2d> sq4, List<Poly2d> tocut, List<BCutResult> nc, Extents2d plbb, bool lastcuton = false, Line2d mirror = null)
		{
			if (mirror == null)
			{
				nc.Add(BCutResult.Q4(start: true));
			}
			for (int i = 0; i < sq4.Count; i++)
			{
				Poly2d poly2d = sq4[i];
				Extents2d extents = poly2d.Extents;
				Poly2d poly2d2 = new Poly2d(poly2d);
				// The side cut is the part of the strip between its bottom-left and top-right
				// corners that lies away from the bottom-right corner, reversed.
				Poly2d poly2d3 = SplitSection(poly2d2, extents.BottomLeft, extents.TopRight, extents.BottomRight);
				poly2d3.Reverse();
				List<Poly2d> sections = SplitShapeWaste(poly2d, WasteHeight);
				// The loop stops before the last section, the bottom remainder, so only the bottom
				// edges of the upper sections, which are the boundaries between sections, are cut.
				for (int j = 0; j < sections.Count - 1; j++)
				{
					Poly2d poly2d4 = CutQ4(sections[j]);
					poly2d4.Points.Insert(0, new PolyPoint2d(poly2d4.Start.x + LeadLength, poly2d4.Start.y, 0.0));
					if (mirror != null)
					{
						poly2d4.Mirror(mirror.Start, mirror.End);
					}
					poly2d4.Clean(0.0001);
					// The end point moves Gap to the right. The mirror line is horizontal, so this
					// stays a shift to the right after mirroring.
					poly2d4.Points[poly2d4.NodeCount - 1].x += Gap;
					tocut.Add(poly2d4);
					nc.Add(BCutResult.Cut(poly2d4, NormalSpeed, suction: false));
					nc.Add(BCutResult.CutOff());
				}
				// A mirrored strip whose side cut starts within 1.1 × LeadLength (2.2 by default)
				// of plbb's top gets a straight lead from the right instead of AddLead2.
				if (mirror != null && poly2d3.Start.y > plbb.Top - LeadLength * 1.1)
				{
					poly2d3.Points.Insert(0, new PolyPoint2d(poly2d3.Start.x + LeadLength, poly2d3.Start.y, 0.0));
				}
				else
				{
					AddLead2(ref poly2d3, LeadLength, plbb);
				}
				if (mirror != null)
				{
					poly2d3.Mirror(mirror.Start, mirror.End);
				}
				tocut.Add(poly2d3);
				// Only the last strip's side cut gets cutOn, and only when lastcuton is set.
				// CutOff separates strips, and the caller adds the final one.
				bool cutOn = i == sq4.Count - 1 && lastcuton;
				nc.Add(BCutResult.Cut(poly2d3, NormalSpeed, cutOn));
				if (i < sq4.Count - 1)
				{
					nc.Add(BCutResult.CutOff());
				}
				Poly2d poly2d5 = new Poly2d(poly2d);
				if (mirror != null)
				{
					poly2d5.Mirror(mirror.Start, mirror.End);
				}
				poly2d5.Closed = true;
				poly2d5.Direction = Direction.CCW;
				BCutResult bCutResult = new BCutResult();
				bCutResult.AddPiece(poly2d5, BCutPieceType.SMALL);
				nc.Add(bCutResult);
			}
			if (mirror == null)
			{
				nc.Add(BCutResult.Q4(start: false));
			}
		}

		/// <summary>
		/// Rounds each sharp joint of pl with a tangent arc of the given radius; pl is cleaned in
		/// place first. Joints whose tangents already match (1E-06) are kept. Otherwise both edges
		/// are offset by radius and must meet in exactly one point, and the other side is tried if
		/// they do not. A joint with no single meeting point stays sharp. The previous edge is
		/// trimmed to its closest point to the meeting point, the arc is added, and the next edge
		/// starts at its own closest point.
		/// </summary>
		private static Poly2d FilletPoly(Poly2d pl, double radius)
		{
			pl.Clean(0.0001);
			Poly2d poly2d = new Poly2d();
			Arc2d a = pl.Arc(0);
			for (int i = 1; i < pl.EdgeCount; i++)
			{
				Arc2d arc2d = pl.Arc(i);
				if (Calc.AngleEquals(a.EndTangent, arc2d.StartTangent, 1E-06))
				{
					poly2d.Add(a);
					a = new Arc2d(arc2d);
					continue;
				}
				Arc2d arc2d2 = a.Offset(radius);
				Arc2d arc2d3 = arc2d.Offset(radius);
				if (Intersect2d.ArcArc(arc2d2, arc2d3, out var p, out var _) != 1)
				{
					arc2d2 = a.Offset(0.0 - radius);
					arc2d3 = arc2d.Offset(0.0 - radius);
					if (Intersect2d.ArcArc(arc2d2, arc2d3, out p, out var _) != 1)
					{
						poly2d.Add(a);
						a = new Arc2d(arc2d);
						continue;
					}
				}
				Point2d point2d = a.ClosestPoint(p);
				Point2d p2 = arc2d.ClosestPoint(p);
				a.SetEnd(point2d);
				Arc2d a2 = Arc2d.CreateSED(point2d, p2, a.EndTangent);
				poly2d.Add(a);
				poly2d.Add(a2);
				arc2d.SetStart(p2);
				a = new Arc2d(arc2d);
			}
			poly2d.Add(a);
			return poly2d;
		}

		/// <summary>
		/// Sets pl clockwise in place and splits it at the parameters of p1 and p2, clamped to 0 to
		/// 1. With keep, it returns the piece nearer rem; without keep, the piece farther from it.
		/// Returns null when the split does not give two pieces.
		/// </summary>
		private static Poly2d SplitSection(Poly2d pl, Point2d p1, Point2d p2, Point2d rem, bool keep = false)
		{
			pl.Direction = Direction.CW;
			double param = pl.Param(p1);
			double param2 = pl.Param(p2);
			param = Calc.Clamp(param, 0.0, 1.0);
			param2 = Calc.Clamp(param2, 0.0, 1.0);
			List<Poly2d> list = pl.Split(param, param2);
			if (list.Count != 2)
			{
				return null;
			}
			if (keep)
			{
				if (list[0].Distance(rem) < list[1].Distance(rem))
				{
					return list[0];
				}
				return list[1];
			}
			if (list[0].Distance(rem) < list[1].Distance(rem))
			{
				return list[1];
			}
			return list[0];
		}

		/// <summary>
		/// When the last edge's end tangent lies between 80° and 135° (about 1.396 to 2.356 rad), a
		/// new polyline is built: the earlier edges, followed by the cut edges BCut.ScrapXCut
		/// returns for that last edge with the fixed arguments shown. Any other end tangent returns
		/// pl itself.
		/// </summary>
		private static Poly2d CreateLoop(Poly2d pl)
		{
			double minTangent = 80.0 * System.Math.PI / 180.0;
			double maxTangent = 3.0 * System.Math.PI / 4.0;
			Arc2d arc2d = pl.Arc(pl.EdgeCount - 1);
			if (arc2d.EndTangent < minTangent || arc2d.EndTangent > maxTangent)
			{
				return pl;
			}
			Poly2d streif = new Poly2d(arc2d.ToPoly());
			Point2d start;
			BCutResult bCutResult = new BCut().ScrapXCut(streif, usehighspeed: false, out start, 3.0, 50.0, 1.0, 30.0);
			Poly2d poly2d = new Poly2d();
			for (int i = 0; i < pl.EdgeCount - 1; i++)
			{
				poly2d.Add(pl.Arc(i));
			}
			foreach (Arc2d item in bCutResult.cut)
			{
				poly2d.Add(item);
			}
			return poly2d;
		}

		/// <summary>
		/// Like CutQ1New without linking. It trims the section, adds a lead from the right, applies
		/// CreateLoop, and records the result through AddCut with dkb(), followed by a CutOff.
		/// </summary>
		private static Poly2d CutQ1(Poly2d pl, List<BCutResult> nc)
		{
			Extents2d extents = pl.Extents;
			pl = SplitSection(pl, extents.TopLeft, extents.BottomRight, extents.TopRight);
			pl.Clean();
			pl.Points.Insert(0, new PolyPoint2d(pl.Start.x + LeadLength, pl.Start.y, 0.0));
			Poly2d poly2d = CreateLoop(pl);
			BCutResult bCutResult = new BCutResult();
			bCutResult.AddCut(poly2d, NormalSpeed, dkb());
			nc.Add(bCutResult);
			nc.Add(BCutResult.CutOff());
			return poly2d;
		}

		/// <summary>
		/// Lower-left form of CutQ1: it keeps the piece nearest the bottom-left corner, adds a
		/// diagonal lead point LeadLength up and to the right, applies CreateLoop, and records the
		/// result with AddCut and a CutOff.
		/// </summary>
		private static Poly2d CutQ3(Poly2d pl, List<BCutResult> nc)
		{
			Poly2d poly2d = new Poly2d(pl);
			Extents2d extents = pl.Extents;
			try
			{
				pl = SplitSection(pl, extents.TopLeft, extents.BottomRight, extents.BottomLeft, keep: true);
			}
			catch (Exception)
			{
				throw;
			}
			pl.Clean();
			pl.Points.Insert(0, new PolyPoint2d(pl.Start.x + LeadLength, pl.Start.y + LeadLength, 0.0));
			Poly2d poly2d2 = CreateLoop(pl);
			BCutResult bCutResult = new BCutResult();
			bCutResult.AddCut(poly2d2, NormalSpeed, dkb());
			nc.Add(bCutResult);
			nc.Add(BCutResult.CutOff());
			return poly2d2;
		}

		/// <summary>
		/// Single-section form of CutQ2New2. It always uses CreateLoop, has no link move, and
		/// records the result with AddCut followed by a CutOff.
		/// </summary>
		private static Poly2d CutQ2New(Poly2d pl, Poly2d orig, List<BCutResult> nc)
		{
			Extents2d extents = pl.Extents;
			pl = SplitSectionQ3New(pl, extents);
			pl.Clean();
			pl.Points.Insert(0, new PolyPoint2d(pl.Start.x + LeadLength, pl.Start.y, 0.0));
			pl.Clean();
			Poly2d poly2d = CreateLoop(pl);
			BCutResult bCutResult = new BCutResult();
			bCutResult.AddCut(poly2d, NormalSpeed, dkb());
			nc.Add(bCutResult);
			nc.Add(BCutResult.CutOff());
			return poly2d;
		}

		/// <summary>
		/// Prefixes pl with a lead-in from the side opposite its start tangent. The lead point is
		/// lead back along that tangent, but never less than 1 to the right of the start. If the
		/// point lies right of plbb, the lead is a straight line from there. Otherwise the point
		/// moves a further lead to the right, and an arc from it runs into the start. Example:
		/// start (100,50) heading left gives (102,50); inside plbb this becomes (104,50) with an
		/// arc.
		/// </summary>
		private static void AddLead2(ref Poly2d pl, double lead, Extents2d plbb)
		{
			pl.Clean(0.0001);
			double angle = pl.Arc(0).StartTangent + System.Math.PI;
			angle = Calc.NormalizeAngle(angle);
			Poly2d poly2d = new Poly2d();
			Point2d p = pl.Start.Polar(angle, lead);
			if (p.x <= pl.Start.x + 1.0)
			{
				p.x = pl.Start.x + 1.0;
			}
			if (p.x > plbb.Right)
			{
				poly2d.Add(p);
				poly2d.Add(pl, reverse: false);
				pl = poly2d;
				return;
			}
			p.x += lead;
			Arc2d arc2d = Arc2d.CreateSED(pl.Start, p, angle);
			arc2d.Reverse();
			poly2d.Add(arc2d);
			poly2d.Add(pl, reverse: false);
			pl = poly2d;
		}

		/// <summary>
		/// Sets pl clockwise and finds its lowest node, with ties going to the right. It splits pl
		/// between the parameter of bb's top-left corner and that node. It returns the piece
		/// starting within 0.1 of bb's bottom-left corner, or else the piece nearer that corner.
		/// Returns null when the split does not give two pieces.
		/// </summary>
		private static Poly2d SplitSectionQ3New(Poly2d pl, Extents2d bb)
		{
			pl.Direction = Direction.CW;
			Point2d point2d = pl[0];
			for (int i = 0; i < pl.NodeCount; i++)
			{
				if (Calc.Equals(pl[i].y, point2d.y))
				{
					if (pl[i].x > point2d.x)
					{
						point2d = pl[i];
					}
				}
				else if (pl[i].y < point2d.y)
				{
					point2d = pl[i];
				}
			}
			double param = pl.Param(bb.TopLeft);
			double param2 = pl.Param(point2d);
			param = Calc.Clamp(param, 0.0, 1.0);
			param2 = Calc.Clamp(param2, 0.0, 1.0);
			List<Poly2d> list = pl.Split(param, param2);
			if (list.Count != 2)
			{
				return null;
			}
			if (list[0].Start.Distance(bb.BottomLeft) < 0.1)
			{
				return list[0];
			}
			if (list[1].Start.Distance(bb.BottomLeft) < 0.1)
			{
				return list[1];
			}
			if (list[0].Distance(bb.BottomLeft) < list[1].Distance(bb.BottomLeft))
			{
				return list[0];
			}
			return list[1];
		}

		/// <summary>
		/// Keeps the part of a section between its bottom-left and bottom-right corners that lies
		/// away from the top-right corner, which is the bottom side.
		/// </summary>
		private static Poly2d CutQ4(Poly2d pl)
		{
			Extents2d extents = pl.Extents;
			return SplitSection(pl, extents.BottomLeft, extents.BottomRight, extents.TopRight);
		}

		/// <summary>
		/// Cuts pl into horizontal bands of equal height, each no taller than h, starting from the
		/// top. count = ceil(height / h), step = height / count, and each line that crosses the
		/// outline exactly twice splits off the band above it through Extract. A line with any
		/// other number of crossings leaves its band joined to the next one. The leftover bottom
		/// part comes last, and a zero-height outline gives an empty list. Example: height 700 and
		/// h 300 give three bands of 233.3.
		/// </summary>
		private static List<Poly2d> SplitShapeWaste(Poly2d pl, double h)
		{
			Extents2d extents = pl.Extents;
			double x = extents.Right + 1.0;
			double x2 = extents.Left - 1.0;
			List<Poly2d> sections = new List<Poly2d>();
			if (pl != null && pl.Length > 1E-06)
			{
				Extents2d extents2d = pl.Extents;
				int count = (int)System.Math.Ceiling(extents2d.Height / h);
				double step = extents2d.Height / (double)count;
				count--;
				for (int i = 0; i <= count; i++)
				{
					if (i == count)
					{
						sections.Add(pl);
						break;
					}
					Point2d p = new Point2d(x, extents2d.Top - (double)i * step - step);
					Point2d p2 = new Point2d(x2, extents2d.Top - (double)i * step - step);
					Line2d line = new Line2d(p, p2);
					List<Point2d> hits = new List<Point2d>();
					Intersect2d.PolyLine(pl, line, hits);
					if (hits.Count == 2)
					{
						double par = pl.Param(hits[0]);
						double par2 = pl.Param(hits[1]);
						Poly2d item = Extract(ref pl, par, par2, hor: true);
						sections.Add(item);
					}
				}
			}
			return sections;
		}

		/// <summary>
		/// Copies q but drops each straight edge whose two ends both lie within 1E-06 of the same
		/// side of bb. Returns null when no edge remains.
		/// </summary>
		private static Poly2d Clean(Poly2d q, Extents2d bb)
		{
			Poly2d poly2d = new Poly2d();
			List<Line2d> edges = new List<Line2d>();
			edges.Add(new Line2d(bb.BottomLeft, bb.TopLeft));
			edges.Add(new Line2d(bb.BottomRight, bb.TopRight));
			edges.Add(new Line2d(bb.BottomLeft, bb.BottomRight));
			edges.Add(new Line2d(bb.TopLeft, bb.TopRight));
			foreach (Arc2d item in q)
			{
				bool keep = true;
				if (item.Linear)
				{
					foreach (Line2d item2 in edges)
					{
						Geometry2d geometry2d = item2;
						double startDist = geometry2d.Distance(item.Start);
						double endDist = geometry2d.Distance(item.End);
						if (startDist < 1E-06 && endDist < 1E-06)
						{
							keep = false;
							break;
						}
					}
				}
				if (keep)
				{
					poly2d.Add(item);
				}
			}
			if (poly2d.EdgeCount <= 0)
			{
				return null;
			}
			return poly2d;
		}

		/// <summary>
		/// Vertical counterpart of SplitShapeWaste applied to q1. It cuts strips of equal width,
		/// each no wider than w, starting from the right, using lines that reach 1 beyond pl's box
		/// at the top and bottom. Example: width 450 and w 200 give three strips of 150. A null,
		/// zero-length or zero-width q1 gives an empty list.
		/// </summary>
		private static List<Poly2d> SplitStrips(Poly2d pl, Poly2d q1, double w)
		{
			Extents2d extents = pl.Extents;
			double y = extents.Top + 1.0;
			double y2 = extents.Bottom - 1.0;
			List<Poly2d> strips = new List<Poly2d>();
			if (q1 != null && q1.Length > 1E-06)
			{
				Extents2d extents2d = q1.Extents;
				int count = (int)System.Math.Ceiling(extents2d.Width / w);
				double step = extents2d.Width / (double)count;
				count--;
				for (int i = 0; i <= count; i++)
				{
					if (i == count)
					{
						strips.Add(q1);
						break;
					}
					Point2d p = new Point2d(extents2d.Right - (double)i * step - step, y);
					Line2d line = new Line2d(new Point2d(extents2d.Right - (double)i * step - step, y2), p);
					List<Point2d> hits = new List<Point2d>();
					Intersect2d.PolyLine(q1, line, hits);
					if (hits.Count == 2)
					{
						double par = q1.Param(hits[0]);
						double par2 = q1.Param(hits[1]);
						Poly2d item = Extract(ref q1, par, par2, hor: false);
						strips.Add(item);
					}
				}
			}
			return strips;
		}

		/// <summary>
		/// Splits pl at two parameters, raising negative ones to 0, and closes both pieces. With
		/// hor, it returns the piece with the higher box top; otherwise, the piece with the box
		/// further right. The other piece is left in pl through ref. Split must yield at least two
		/// pieces.
		/// </summary>
		private static Poly2d Extract(ref Poly2d pl, double par1, double par2, bool hor)
		{
			if (par1 < 0.0)
			{
				par1 = 0.0;
			}
			if (par2 < 0.0)
			{
				par2 = 0.0;
			}
			List<Poly2d> list = pl.Split(par1, par2);
			list[0].Closed = true;
			list[1].Closed = true;
			if (hor)
			{
				if (list[0].Extents.Top > list[1].Extents.Top)
				{
					pl = list[1];
					return list[0];
				}
				pl = list[0];
				return list[1];
			}
			if (list[0].Extents.Right > list[1].Extents.Right)
			{
				pl = list[1];
				return list[0];
			}
			pl = list[0];
			return list[1];
		}

		/// <summary>
		/// Draws each interval of grid as an outlined row of cells. Row i and interval columns x1
		/// to x2 are scaled by Gridsize and shifted by Pos plus dx and dy cells. The inner borders
		/// of the first and last cells are drawn as well.
		/// </summary>
		private static void PlotGrid(SpanGrid grid, int dx, int dy, int col)
		{
			for (int i = 0; i < grid.Height; i++)
			{
				for (int j = 0; j < grid.Count(i); j++)
				{
					SpanGrid.Interval interval = grid.GetInterval(i, j);
					double y = (double)i * grid.Gridsize + grid.Pos.Y * grid.Gridsize + (double)dy * grid.Gridsize;
					double x1 = (double)interval.x1 * grid.Gridsize + grid.Pos.X * grid.Gridsize + (double)dx * grid.Gridsize;
					double x2 = (double)interval.x2 * grid.Gridsize + grid.Pos.X * grid.Gridsize + (double)dx * grid.Gridsize;
					CadAPI.AddLine(new Line2d(x1, y, x2 + grid.Gridsize, y), col);
					CadAPI.AddLine(new Line2d(x1, y + grid.Gridsize, x2 + grid.Gridsize, y + grid.Gridsize), col);
					CadAPI.AddLine(new Line2d(x1, y, x1, y + grid.Gridsize), col);
					CadAPI.AddLine(new Line2d(x2 + grid.Gridsize, y, x2 + grid.Gridsize, y + grid.Gridsize), col);
					CadAPI.AddLine(new Line2d(x1 + grid.Gridsize, y, x1 + grid.Gridsize, y + grid.Gridsize), col);
					CadAPI.AddLine(new Line2d(x2, y, x2, y + grid.Gridsize), col);
				}
			}
		}

		/// <summary>
		/// Finds the leftmost point of the left half, counting arc quarter points and breaking ties
		/// toward the higher point. It splits the half there, and the first piece becomes q2 and
		/// the second q3.
		/// </summary>
		private static void FindLeft(Poly2d left, out Poly2d q2, out Poly2d q3)
		{
			Point2d a = null;
			foreach (Arc2d item in left)
			{
				if (CompareLeft(item.Start, a))
				{
					a = item.Start;
				}
				if (CompareLeft(item.End, a))
				{
					a = item.End;
				}
				if (item.Linear)
				{
					continue;
				}
				List<Point2d> quadrantPoints = new List<Point2d>();
				quadrantPoints.Add(new Point2d(item.Center.x + item.Radius, item.Center.y));
				quadrantPoints.Add(new Point2d(item.Center.x, item.Center.y + item.Radius));
				quadrantPoints.Add(new Point2d(item.Center.x - item.Radius, item.Center.y));
				quadrantPoints.Add(new Point2d(item.Center.x, item.Center.y - item.Radius));
				foreach (Point2d item2 in quadrantPoints)
				{
					if (item.IsCirclePointOnArc(item2) && CompareLeft(item2, a))
					{
						a = item2;
					}
				}
			}
			List<Poly2d> halves = left.Split(left.Param(a));
			q2 = halves[0];
			q3 = halves[1];
		}

		/// <summary>
		/// Finds the rightmost point, counting arc quarter points and breaking ties toward the
		/// lower point. It splits right there, and the first piece becomes q4 and the second q1.
		/// </summary>
		private static void FindRight(Poly2d right, out Poly2d q1, out Poly2d q4)
		{
			Point2d a = null;
			foreach (Arc2d item in right)
			{
				if (CompareRight(item.Start, a))
				{
					a = item.Start;
				}
				if (CompareRight(item.End, a))
				{
					a = item.End;
				}
				if (item.Linear)
				{
					continue;
				}
				List<Point2d> quadrantPoints = new List<Point2d>();
				quadrantPoints.Add(new Point2d(item.Center.x + item.Radius, item.Center.y));
				quadrantPoints.Add(new Point2d(item.Center.x, item.Center.y + item.Radius));
				quadrantPoints.Add(new Point2d(item.Center.x - item.Radius, item.Center.y));
				quadrantPoints.Add(new Point2d(item.Center.x, item.Center.y - item.Radius));
				foreach (Point2d item2 in quadrantPoints)
				{
					if (item.IsCirclePointOnArc(item2) && CompareRight(item2, a))
					{
						a = item2;
					}
				}
			}
			List<Poly2d> halves = right.Split(right.Param(a));
			q4 = halves[0];
			q1 = halves[1];
		}

		/// <summary>
		/// A null p2 always loses. Otherwise a smaller x wins, and on equal x the point at the same
		/// or greater height wins.
		/// </summary>
		private static bool CompareLeft(Point2d p1, Point2d p2)
		{
			if (p2 == null)
			{
				return true;
			}
			if (Calc.Equals(p1.x, p2.x))
			{
				return p1.y >= p2.y;
			}
			return p1.x < p2.x;
		}

		/// <summary>
		/// A null p2 always loses. Otherwise a larger x wins, and on equal x the strictly lower
		/// point wins.
		/// </summary>
		private static bool CompareRight(Point2d p1, Point2d p2)
		{
			if (p2 == null)
			{
				return true;
			}
			if (Calc.Equals(p1.x, p2.x))
			{
				return p1.y < p2.y;
			}
			return p1.x > p2.x;
		}

		/// <summary>
		/// A null p2 always loses. Otherwise a higher y wins, and on equal y the point further left
		/// wins.
		/// </summary>
		private static bool CompareTop(Point2d p1, Point2d p2)
		{
			if (p2 == null)
			{
				return true;
			}
			if (Calc.Equals(p1.y, p2.y))
			{
				return p1.x < p2.x;
			}
			return p1.y > p2.y;
		}

		/// <summary>
		/// A null p2 always loses. Otherwise a lower y wins, and on equal y the point further right
		/// wins.
		/// </summary>
		private static bool CompareBot(Point2d p1, Point2d p2)
		{
			if (p2 == null)
			{
				return true;
			}
			if (Calc.Equals(p1.y, p2.y))
			{
				return p1.x > p2.x;
			}
			return p1.y < p2.y;
		}
	}
}
