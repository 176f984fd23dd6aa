using System;
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
	/// <summary>
	/// Command Chamfer
	/// Generate a chamfer with length cd between two lines
	/// </summary>
	public class CommandChamfer : IUserCommand
	{
		private Drawing drw;
		//------------------------------------------------------------------------------
		// IUserCommand
		//------------------------------------------------------------------------------
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name       = LTF.Chamfer;
			unique_id  = "DALVEREX.DORROTRA.CAD.CommandChamfer";
		}
		//------------------------------------------------------------------------------
		// Execute
		//------------------------------------------------------------------------------
		public void Execute()
		{
			drw = CoreAPI.GetDrawingOrExcept();

			CoreAPI.UnselectAll();

			// Ask chamfer distance
			double len1;
			// The first distance defaults to the last chamfer distance that was used, and Cancel
			// leaves the stored values unchanged.
			if (CoreAPI.GetDist(out len1, null, LTF.SpecifyDistance + "\\f6\\i(" + "OK/Cancel" + ")\\fArial;", CadAPI.Variables.ChamferDist1) == InputResult.Cancel) { return; }
			CadAPI.Variables.ChamferDist1 = len1;

			double len2;
			// The second distance defaults to the first, so confirming it gives a symmetric
			// chamfer.
			if (CoreAPI.GetDist(out len2, null, LTF.SpecifyDistance + "\\f6\\i(" + "OK/Cancel" + ")\\fArial;", len1) == InputResult.Cancel) { return; }
			CadAPI.Variables.ChamferDist2 = len2;

			LinkListNode<Entity> e1, e2;
			Point2d pick1, pick2;
			int edgeCount = 0;

			// The command repeats until a selection is interrupted, so several chamfers can be
			// made with the same distances.
			while (true)
			{
				// Ask first line or polyline
				CoreAPI.Echo(LTF.SpecifyFirstLine + "\\f1\\i (" + LTF.AltPolyChamfer + ")\\fArial;: ");
				InputEntity input1 = new InputEntity();
				// Selecting is interrupted
				if (input1.Activate() != InputResult.OK) { return; }
				e1    = input1.SelectedEntity;
				pick1 = input1.PickedPoint;

				// Polyline mode
				if (CoreAPI.IsAltDown())
				{
					if (!(e1.Data is EntityPoly))
					{
						CoreAPI.EchoLine("");
						continue;
					}
					PolyChamfer(e1);
				}
				else
				{
					// Counted anew for each first pick: a line leaves it 0.
					edgeCount = 0;
					if (!(e1.Data is EntityLine))
					{	
						if (e1.Data is EntityPoly)
						{
							Poly2d poly1 = (e1.Data as EntityPoly).Poly;
							// For a polyline, only the picked segment has to be straight, and the
							// edge count decides below whether the second pick must be the same
							// polyline.
							if (poly1.Arc(poly1.ClosestSegment(pick1)).Linear)
							{
								edgeCount = poly1.EdgeCount;
							}
							else
							{
								CoreAPI.EchoLine("");
								continue;
							}
						}
						else
						{
							CoreAPI.EchoLine("");
							continue;
						}
					}

					// Second line
					while (true)
					{
						CoreAPI.EchoLine("");
						CoreAPI.Echo(LTF.SpecifySecondLine + "\\f1\\i (" + "Press Enter to close polyline" + ")\\fArial;: ");
						InputEntity input2 = new InputEntity();
						// Selecting is interrupted 
						if (input2.Activate() != InputResult.OK) { return; } 
						e2 = input2.SelectedEntity;
						// Polyline with more than 2 edges
						if (edgeCount > 1)
						{
							// Select other polyline
							if (e1 != e2) { continue; }	
						}
						// Polyline with 2 edges and other line
						if (edgeCount <2)
						{
							// Select other polyline
							if (e2 == e1) { continue; }
						}
						pick2 = input2.PickedPoint;
						if (e2.Data is EntityLine)
						{
							break;
						}
						if (e2.Data is EntityPoly)
						{
							Poly2d poly2 = (e2.Data as EntityPoly).Poly;
							// A polyline of more edges chamfers only with itself, as when picked first.
							if (poly2.Arc(poly2.ClosestSegment(pick2)).Linear && (e2 == e1 || poly2.EdgeCount < 2)) break;
						}
					}
					// Create chamfers
					LineChamfer(e1, pick1, e2, pick2);	
				}
			}
		}
		//------------------------------------------------------------------------------
		// InternalPolyChamfer
		// For polylines with more than two edges or Closed Polylines
		//------------------------------------------------------------------------------
		private void InternalPolyChamfer(LinkListNode<Entity> e, Point2d pick1, Point2d pick2)
		{
			double chamferdist1 = CadAPI.Variables.ChamferDist1;
			double chamferdist2 = CadAPI.Variables.ChamferDist2;

			Poly2d poly = new Poly2d((e.Data as EntityPoly).Poly);
			
			int index1 = poly.ClosestSegment(pick1);
			int index2 = poly.ClosestSegment(pick2);

			// The edges are sorted by index so that index1 is always the lower one; the distances
			// are swapped too, so each one stays with its own edge.
			if (index1 > index2)
			{
				Calc.Swap(ref index1 , ref index2);	
				Calc.Swap(ref pick1  , ref pick2  );
				Calc.Swap(ref chamferdist1 , ref chamferdist2 );
			}

			Arc2d edge1 = poly.Arc(index1);
			Arc2d edge2 = poly.Arc(index2);

			if (!edge1.Linear || !edge2.Linear)
			{
				CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.NotPossible));
				return;	
			}
			
			// Is this a chamfer between peers
			if (index2 != index1 + 1 && !(poly.Closed && index1 == 0 && index2 == poly.EdgeCount - 1))
			{
				CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.NotPossible));
				return;
			}

			Line2d line1 = new Line2d(edge1.Start, edge1.End);
			Line2d line2 = new Line2d(edge2.Start, edge2.End);
			
			Line2d lo1 = null, lo2 = null, lo3 = null;
			
			// lo1 new position of Edge1, lo2 new chamfer, lo3 new position of Edge2

			if (!Chamfer(chamferdist1, chamferdist2, pick1, pick2, line1, line2, ref lo1, ref lo2, ref lo3))
			{
				CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.NotPossible));
				return;	
			}
			// Is it the edge between last and first edge?
			if (poly.Closed && index1 == 0 && index2 == poly.EdgeCount - 1)
			{
				poly.Points[0] = new PolyPoint2d(lo1.End.X, lo1.End.Y, 0);
				poly.Points.Insert(0, new PolyPoint2d(lo2.End.X, lo2.End.Y, 0));
			}
			// An internal edge
			else
			{
				// The shared vertex sits at index1 + 1; it is replaced by the trimmed end of the
				// first edge, and the start of the second edge is inserted after it.
				poly.Points[index1 + 1] = new PolyPoint2d(lo1.End.X, lo1.End.Y, 0);
				poly.Points.Insert(index1 + 2, new PolyPoint2d(lo2.End.X, lo2.End.Y, 0));
			}
			
			EntityPoly polyOut = new EntityPoly(poly);
			e.Data.CopyBasePropertiesTo(polyOut);
			CoreAPI.AddEntity(drw,polyOut);
			drw.EraseEntity(e);
		}
		//------------------------------------------------------------------------------
		// LineChamfer
		// Generates a Chamfer between two line segment entities
		//------------------------------------------------------------------------------
		private void LineChamfer(LinkListNode<Entity> e1, Point2d pick1, LinkListNode<Entity> e2, Point2d pick2)
		{
			if (e1 == e2)
			{
				InternalPolyChamfer(e1, pick1, pick2);
				return;
			}	
			Line2d line1 = null;
			// A polyline that reaches this point has one edge, so segment 0 is the picked edge.
			if (e1.Data is EntityLine) line1 = new Line2d((e1.Data as EntityLine).Line);
			else
			{
				Arc2d arc = (e1.Data as EntityPoly).Poly.Arc(0);
				line1 = new Line2d(arc.Start,arc.End);
			}   
			Line2d line2 = null;
			if (e2.Data is EntityLine) line2 = new Line2d((e2.Data as EntityLine).Line);
			else
			{
				Arc2d arc = (e2.Data as EntityPoly).Poly.Arc(0);
				line2 = new Line2d(arc.Start,arc.End);
			}

			Line2d lo1 = null, lo2 = null, lo3 = null;
			// lo1 new position of Line1, lo2 new chamfer, lo3 new position of Line2

			if (!Chamfer(CadAPI.Variables.ChamferDist1, CadAPI.Variables.ChamferDist2, pick1, pick2, line1, line2, ref lo1, ref lo2, ref lo3))
			{
				CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.NotPossible));
				return;	
			}

			// Write changes to the drawing
			EntityLine tmpL = new EntityLine(lo1);
			e1.Data.CopyBasePropertiesTo(tmpL);
			CoreAPI.AddEntity(drw ,tmpL);

			tmpL = new EntityLine(lo2);
			e1.Data.CopyBasePropertiesTo(tmpL);
			CoreAPI.AddEntity(drw ,tmpL);

			tmpL = new EntityLine(lo3);
			e2.Data.CopyBasePropertiesTo(tmpL);
			CoreAPI.AddEntity(drw ,tmpL);

			drw.EraseEntity(e1);
			drw.EraseEntity(e2);
		}
		//------------------------------------------------------------------------------
		// PolyChamfer
		//------------------------------------------------------------------------------
		private void PolyChamfer(LinkListNode<Entity> e)
		{
			double chamferdist1 = CadAPI.Variables.ChamferDist1;
			double chamferdist2 = CadAPI.Variables.ChamferDist2;
			
			Poly2d poly = new Poly2d((e.Data as EntityPoly).Poly);

			// Step through the edge sequence
			for (int i = (poly.Closed ? 0 : 1); i < (poly.Closed ? poly.NodeCount : poly.EdgeCount); i++)
			{
				Arc2d edge1 = poly.Arc(i - 1);
				Arc2d edge2 = poly.Arc(i);

				if (edge1.Linear && edge2.Linear)
				{
					Line2d line1 = new Line2d(edge1.Start, edge1.End);
					Line2d line2 = new Line2d(edge2.Start, edge2.End);
						
					Line2d lo1 = null, lo2 = null, lo3 = null;
					// lo1 new position of Line1, lo2 new chamfer, lo3 new position of Line2
					// Take the edge middle to determine what side has to be removed
					if (Chamfer(chamferdist1, chamferdist2, line1.MidPoint, line2.MidPoint, line1, line2, ref lo1, ref lo2, ref lo3))
					{
						poly.Points[i] = new PolyPoint2d(lo3.Start.X, lo3.Start.Y, 0);
						poly.Points.Insert(i, new PolyPoint2d(lo1.End.X, lo1.End.Y, 0));
						// The inserted vertex shifts the rest of the list by one, so i is
						// increased an extra time to move past the new point.
						i++;
					}
				}
			}
			EntityPoly all = new EntityPoly(poly);
			e.Data.CopyBasePropertiesTo(all);
			CoreAPI.AddEntity(drw ,all);
			drw.EraseEntity(e);
		}
		//------------------------------------------------------------------------------
		// Chamfer
		// This function chamfers two lines
		//------------------------------------------------------------------------------
		private bool Chamfer(double chamferdist1, double chamferdist2, Point2d p1, Point2d p2, Line2d l1, Line2d l2, ref Line2d lo1, ref Line2d lo2, ref Line2d lo3)
		{
			lo1 = new  Line2d(l1);
			lo2 = new  Line2d(l2);

			Point2d dest;
			// Parallel or collinear lines never meet, so no chamfer can be made and false is
			// returned.
			if (!Intersect2d.LineLine(lo1, lo2, out dest))
			{
				// parallel, nothing to do
				return false;
			}

			// Force writing direction of the segments
			if (lo2.Distance(lo1.End) > lo2.Distance(lo1.Start))
			{
				lo1.Reverse();
			}
			if (lo1.Distance(lo2.End) > lo1.Distance(lo2.Start))
			{
				lo2.Reverse();
			}

			Point2d intersectPoint;

			//Only change end point if the line segment doesn't already contain the intersectpoint.
			if (!Intersect2d.SegmentLine(lo1, lo2, out intersectPoint)) lo1.End = dest;
			if (!Intersect2d.SegmentLine(lo2, lo1, out intersectPoint)) lo2.End = dest;
		
			List<Line2d> lv    = new List<Line2d>();

			// Segments for 4 combinations
			lv.Add(new Line2d(lo1.Start,dest));
			lv.Add(new Line2d(lo1.End  ,dest));
			lv.Add(new Line2d(lo2.Start,dest));
			lv.Add(new Line2d(lo2.End  ,dest));

			// geometry: a              
			//              \de        d  b p
			//               \        a-----e---
			//                \f       c-----------
			//           ----g+        f  g p
			//                \c
			//                 \b

			// Determine wanted remaining geometry
			if (lv[0].Distance(p1) < lv[1].Distance(p1)) lo1 = lv[0];
			else lo1 = lv[1];
			if (lv[2].Distance(p2) < lv[3].Distance(p2)) lo3 = lv[2];
			else lo3 = lv[3];
	
			// Edge too small to chamfer
			if (lo1.Length < chamferdist1) return false;
			if (lo3.Length < chamferdist2) return false;
			
			// Space for the chamfer needed!
			lo1.End = lo1.Start.Polar(lo1.Angle, lo1.Length - chamferdist1);
			lo3.End = lo3.Start.Polar(lo3.Angle, lo3.Length - chamferdist2);

			// lo3 is reversed so that its Start is the chamfer end, and lo2 joins the two trimmed
			// ends.
			lo3.Reverse();
			lo2 = new Line2d(lo1.End, lo3.Start);
			return true;
		}
	}
}
