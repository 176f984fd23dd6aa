/*
 * Finds closed boundaries around points the user picks, built from the edges of selected entities.
 * Execute first reads a tolerance. It then collects every edge of the selection as an Arc2d with
 * padded extents, and adds short bridge segments across endpoint gaps smaller than the tolerance.
 * For each picked point it builds a fresh BoundaryPoly2d from all arcs, adds the first resulting
 * poly as an entity, and highlights it through InputBScanPoint.polys. Pressing Enter after at
 * least one boundary starts a move step that passes the found boundaries to CoreUtil.CopyTransform
 * with the chosen offset.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System.Collections.Generic;

namespace DORROTRA.CAMTools
{
	public class CommandBoundaryScan : IUserCommand
	{
		/// <summary>
		/// Started fresh for each boundary computation; Progress reads it to stop a search after 30
		/// seconds, so it must be set before Compute runs.
		/// </summary>
		private System.Diagnostics.Stopwatch sw;

		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.BoundaryScan;
			unique_id = ad.ajm.ruf();
		}

		/// <summary>
		/// Handed to BoundaryPoly2d as its DrawArc callback; adds the arc in the given colour, then
		/// calls CoreAPI.Halt.
		/// </summary>
		public void DrawArc(Arc2d a, int col)
		{
			CadAPI.AddArc(a, col);
			CoreAPI.Halt();
		}

		public void DrawPoint(Point2d pt, int col)
		{
			CadAPI.AddPoint(pt, col);
			CoreAPI.Halt();
		}

		/// <summary>
		/// Progress callback for BoundaryPoly2d.Compute; returning false ends the search when
		/// Escape is held or more than 30000 ms have passed since the pick started sw.
		/// </summary>
		public bool Progress(int cnt)
		{
			if (CoreAPI.IsEscapeDown() || sw.ElapsedMilliseconds > 30000)
				return false;
			return true;
		}

		public void Execute()
		{
			if (!CoreAPI.clu(ad.ajm.jya()))
				return;
			Drawing drawing = CoreAPI.GetDrawingOrExcept();
			double toldouble;
			if (CoreAPI.GetDist(out toldouble, null, LTF.SpecifyTolerance, CTApi.Variables.BoundaryScanTolerance) != InputResult.Cancel)
			{
				// Only an accepted value is clamped and stored; anything entered below 0.000001 is
				// raised to that floor.
				if (toldouble < 0.000001)
					toldouble = 0.000001;
				CTApi.Variables.BoundaryScanTolerance = toldouble;
			}
			InputSelect inputSelect = new InputSelect(LTF.SelectObjects, LTF.All, InputSelectStyle.UseExisting);
			inputSelect.Filter += delegate (Entity e)
			{
				if (e is EntityDim || e is EntityText)
					return false;
				return true;
			};
			if (inputSelect.Activate() != InputResult.OK)
				return;
			// An empty selection means the whole model space: every entity on a visible layer,
			// again skipping dimensions and text.
			if (inputSelect.SelectedEntites.Count == 0)
			{
				for (LinkListNode<Entity> linkListNode1 = drawing.ModelSpace.Data.Entities.First; linkListNode1 != null; linkListNode1 = linkListNode1.Next)
				{
					if (linkListNode1.Data.Layer.Data.Visible && !(linkListNode1.Data is EntityDim) && !(linkListNode1.Data is EntityText))
						inputSelect.SelectedEntites.Add(linkListNode1);
				}
			}
			CoreAPI.EchoLine(ad.ajm.dkb());
			List<Arc2d> arc2dList1 = new List<Arc2d>();
			List<Extents2d> extents2dList = new List<Extents2d>();
			int count1 = inputSelect.SelectedEntites.Count;
			for (int index = 0; index < count1; ++index)
			{
				LinkListNode<Entity> selectedEntite = inputSelect.SelectedEntites[index];
				Region2d region2d = selectedEntite.Data.ToRegion(CTApi.Variables.BoundaryScanTolerance);
				foreach (Poly2d poly in region2d.Polys)
				{
					for (int edge = 0; edge < poly.EdgeCount; ++edge)
					{
						Arc2d arc2d = poly.Arc(edge);
						// Extents are padded by half the tolerance on each side, so two boxes
						// overlap when their edges are up to one tolerance apart; with tolerance
						// 0.1, edges 0.08 apart still overlap.
						Extents2d extents1 = arc2d.Extents;
						extents1.Offset(toldouble / 2.0);
						arc2dList1.Add(arc2d);
						extents2dList.Add(extents1);
					}
				}
			}
			// count2 is fixed before bridging, so bridges appended below are never scanned as
			// sources and have no extents entry.
			int count2 = arc2dList1.Count;
			if (toldouble > 0.000001)
			{
				for (int index1 = 0; index1 < count2; ++index1)
				{
					double progress = (double)index1 / (double)count2;
					CoreAPI.SetProgress(progress, ((int)(progress * 100.0)).ToString());
					System.Windows.Forms.Application.DoEvents();
					Arc2d a = arc2dList1[index1];
					double bestStartGap = toldouble;
					Arc2d startBridge = null;
					// Looks for the nearest other edge within tolerance of a's start. If an
					// overlapping edge already touches the start (gap under 1E-20), the point is
					// connected and no bridge is made. Otherwise the smallest gap wins: gaps of
					// 0.03 and 0.07 with tolerance 0.1 give a bridge to the 0.03 edge.
					for (int index2 = 0; index2 < count2; ++index2)
					{
						if (CoreAPI.IsEscapeDown())
							return;
						if (extents2dList[index1].Overlaps(extents2dList[index2]) && index2 != index1)
						{
							Arc2d startEdge = arc2dList1[index2];
							double startGap = startEdge.Distance(a.Start);
							if (startGap < 1E-20)
							{
								startBridge = null;
								break;
							}
							if (startGap < toldouble && startGap < bestStartGap)
							{
								// The bridge runs from the open endpoint to the nearest point on
								// the other edge.
								startBridge = new Arc2d(a.Start, startEdge.ClosestPoint(a.Start), 0.0);
								bestStartGap = startGap;
							}
						}
					}
					if (startBridge != null)
						arc2dList1.Add(startBridge);
					// Same search for a's end point.
					Arc2d endBridge = null;
					double bestEndGap = toldouble;
					for (int index3 = 0; index3 < count2; ++index3)
					{
						if (CoreAPI.IsEscapeDown())
							return;
						if (extents2dList[index1].Overlaps(extents2dList[index3]) && index3 != index1)
						{
							Arc2d endEdge = arc2dList1[index3];
							double endGap = endEdge.Distance(a.End);
							if (endGap < 1E-20)
							{
								endBridge = null;
								break;
							}
							if (endGap < toldouble && endGap < bestEndGap)
							{
								endBridge = new Arc2d(a.End, endEdge.ClosestPoint(a.End), 0.0);
								bestEndGap = endGap;
							}
						}
					}
					if (endBridge != null)
						arc2dList1.Add(endBridge);
				}
			}
			CoreAPI.SetProgress(0.0, ad.ajm.dkb());
			InputBScanPoint inputBscanPoint = new InputBScanPoint(drawing);
			List<LinkListNode<Entity>> linkListNodeList1 = new List<LinkListNode<Entity>>();
			List<LinkListNode<Entity>> linkListNodeList2 = new List<LinkListNode<Entity>>();
			List<Poly2d> polyList = new List<Poly2d>();
			Point2d point2d = null;
			// Each pick rebuilds BoundaryPoly2d from the full arc list, bridges included, so every
			// search starts from the same input.
			while (true)
			{
				BoundaryPoly2d boundaryPoly2d = new BoundaryPoly2d();
				boundaryPoly2d.DrawArc = new DrawArcDelegate(DrawArc);
				boundaryPoly2d.DrawPoint = new DrawPointDelegate(DrawPoint);
				for (int index = 0; index < arc2dList1.Count; ++index)
					boundaryPoly2d.Add(arc2dList1[index]);
				CoreAPI.Echo(inputBscanPoint.MakePrompt(LTF.SpecifyPoint));
				inputBscanPoint.polys = polyList;
				InputResult inputResult = inputBscanPoint.Activate();
				// Cancel ends the command. Enter (Default) also ends it when no boundary is
				// pending; otherwise it starts the move step.
				if (inputResult != InputResult.Cancel && (linkListNodeList2.Count != 0 || inputResult != InputResult.Default))
				{
					if (inputResult == InputResult.OK)
					{
						CoreAPI.EchoLine(Format.PointToString(drawing, inputBscanPoint.SelectedPoint, false));
						sw = new System.Diagnostics.Stopwatch();
						sw.Start();
						LinkListNode<Entity> linkListNode2 = CadAPI.AddPoint(inputBscanPoint.SelectedPoint, CadColor.Yellow);
						linkListNodeList1.Add(linkListNode2);
						// Only the first poly of the computed region is added and shown; a null or
						// empty region gives a message box and nothing else.
						Region2d region2d = boundaryPoly2d.Compute(inputBscanPoint.SelectedPoint, new BoundaryPoly2d.BPolyProgressDelegate(Progress), false);
						if (region2d == null || region2d.Count <= 0)
						{
							System.Windows.Forms.MessageBox.Show(ad.ajm.rug());
						}
						else
						{
							EntityPoly entityPoly = new EntityPoly(region2d[0]);
							entityPoly.Color = inputBscanPoint.Color;
							LinkListNode<Entity> linkListNode3 = CoreAPI.AddEntity(drawing, entityPoly);
							if (linkListNode3 != null)
							{
								polyList.Add(region2d[0]);
								linkListNodeList2.Add(linkListNode3);
								linkListNodeList1.Add(linkListNode3);
								// point2d keeps the latest successful pick and serves as the base
								// point for the move step.
								point2d = new Point2d(inputBscanPoint.SelectedPoint);
							}
						}
					}
					else
					{
						CoreAPI.EchoLine(ad.ajm.dkb());
						CoreAPI.Echo(LTF.SpecifyNewPosition + ad.ajm.dvy());
						CoreAPI.CurrentDrawing.Variables.LastPoint = point2d;
						// The move applies to boundaries found since the last move; a plain Enter
						// uses a zero offset. Afterwards the pending lists are cleared, so the
						// next picks start a new group.
						InputMovePoint inputMovePoint = new InputMovePoint(point2d, linkListNodeList2);
						inputResult = inputMovePoint.Activate();
						if (inputResult == InputResult.Cancel)
							break;
						if (inputResult == InputResult.OK)
						{
							CoreUtil.CopyTransform(linkListNodeList2, Matrix2d.CreateTranslation(inputMovePoint.SelectedPoint.x - point2d.x, inputMovePoint.SelectedPoint.y - point2d.y));
							CoreAPI.EchoLine(Format.PointToString(drawing, inputMovePoint.SelectedPoint, false));
						}
						else
						{
							CoreUtil.CopyTransform(linkListNodeList2, Matrix2d.CreateTranslation(0.0, 0.0));
							CoreAPI.EchoLine(Format.PointToString(drawing, point2d, false));
						}
						linkListNodeList2.Clear();
						polyList.Clear();
						CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
					}
				}
				else
					break;
			}
			// linkListNodeList1 holds the yellow markers and the added boundary polys, all erased
			// here on exit.
			drawing.EraseEntities(linkListNodeList1);
			CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
		}
	}
}
