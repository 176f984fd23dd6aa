/*
 * Extends open lines, arcs, open polylines and elliptical arcs to the nearest cutting edge,
 * repeating picks until the prompt is not OK or Escape is down. Which end moves depends on the
 * half of the curve the pick falls in. FindClosestInt searches beyond that end for the first hit,
 * and the curve is replaced by a new entity carrying the original's base properties. The cutting
 * list pairs each edge's node with its extents as captured when added, and persists across picks
 * within one run.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using ad;
namespace DALVEREX.DORROTRA.CAD
{
	public class CommandExtend : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.Extend;
			unique_id = ajm.yji();
		}

		public void Execute()
		{
			Drawing drawingOrExcept = CoreAPI.GetDrawingOrExcept();
			CoreAPI.UnselectAll();
			List<Pair<LinkListNode<Entity>, Extents2d>> cutting = new List<Pair<LinkListNode<Entity>, Extents2d>>();
			ExtendSelect extendSelect = new ExtendSelect(drawingOrExcept);
			// Each pass handles one prompt, either a new cutting-edge selection or one pick to
			// extend.
			for (;;)
			{
				if (CoreAPI.IsEscapeDown())
				{
					return;
				}
				if (extendSelect.Activate() != InputResult.OK)
				{
					break;
				}
				if (extendSelect.specifycuttingedges)
				{
					InputSelect inputSelect = new InputSelect(LTF.SpecifyCuttingEdges, null, InputSelectStyle.UseExisting);
					// A cancelled cutting-edge selection keeps the previous list.
					if (inputSelect.Activate() == InputResult.OK)
					{
						cutting.Clear();
						foreach (LinkListNode<Entity> linkListNode in inputSelect.SelectedEntites)
						{
							cutting.Add(new Pair<LinkListNode<Entity>, Extents2d>(linkListNode, linkListNode.Data.Extents));
						}
					}
					CoreAPI.EchoLine(ajm.dkb());
				}
				else
				{
					// With no edges chosen, every model-space entity on a visible layer becomes a
					// cutting edge, the picked entity included, and the list then stays filled for
					// later picks.
					if (cutting.Count <= 0)
					{
						for (LinkListNode<Entity> node = drawingOrExcept.ModelSpace.Data.Entities.First; node != null; node = node.Next)
						{
							if (node.Data.Layer != null && node.Data.Layer.Data.Visible)
							{
								cutting.Add(new Pair<LinkListNode<Entity>, Extents2d>(node, node.Data.Extents));
							}
						}
					}
					CoreAPI.EchoLine(ajm.dkb());
					if (extendSelect.SelectedEntity.Data is EntityEllipse)
					{
						Ellipse2d ellipse = new Ellipse2d((extendSelect.SelectedEntity.Data as EntityEllipse).Ellipse);
						// A full ellipse has no free end, so only elliptical arcs are extended.
						if (ellipse.IsArc())
						{
							double pickParam = ellipse.Param01(ellipse.Param(ellipse.ClosestPoint(extendSelect.PickedPoint)));
							// The complementary arc, from EndParam round to StartParam a turn on, is the gap
							// the extension may cover; intersections are searched only there.
							Ellipse2d ellipse2d = new Ellipse2d(ellipse);
							ellipse2d.StartParam = ellipse.EndParam;
							ellipse2d.EndParam = ellipse.StartParam + Math.PI * 2.0;
							Point2d pt = null;
							if (this.FindClosestInt(ellipse2d, cutting, pickParam, ref pt))
							{
								// A Param01 value below 0.5 moves the start, otherwise the end
								// moves.
								if (pickParam < 0.5)
								{
									ellipse.StartParam = ellipse.Param(pt) - Math.PI * 2.0;
								}
								else
								{
									ellipse.EndParam = ellipse.Param(pt);
								}
								EntityEllipse entityEllipse = new EntityEllipse(ellipse);
								LinkListNode<Entity> extended = CoreAPI.AddEntity(drawingOrExcept, entityEllipse);
								extendSelect.SelectedEntity.Data.CopyBasePropertiesTo(extended.Data);
								drawingOrExcept.EraseEntity(extendSelect.SelectedEntity);
								// The extended curve takes the erased one's place among the cutting edges, so a
								// later pick of this run can reach it.
								int k = cutting.FindIndex(c => c.First == extendSelect.SelectedEntity);
								if (k >= 0) cutting[k] = new Pair<LinkListNode<Entity>, Extents2d>(extended, extended.Data.Extents);
							}
						}
					}
					else
					{
						// Other entity types are ignored and the loop prompts again.
						if (!(extendSelect.SelectedEntity.Data is EntityArc) && !(extendSelect.SelectedEntity.Data is EntityPoly) && !(extendSelect.SelectedEntity.Data is EntityLine))
						{
							continue;
						}
						// A closed polyline has no free end to extend.
						if (extendSelect.SelectedEntity.Data is EntityPoly && (extendSelect.SelectedEntity.Data as EntityPoly).Poly.Closed)
						{
							continue;
						}
						// Only the first poly of the region is used.
						Poly2d poly2d = extendSelect.SelectedEntity.Data.ToRegion(0.0)[0];
						double pickPos = poly2d.Param(poly2d.ClosestPoint(extendSelect.PickedPoint));
						Arc2d arc2d = poly2d.LastEdge;
						// A pick position below 0.5 extends the start: the first edge is reversed
						// so its End is the poly's start, because FindClosestInt always extends
						// from End.
						if (pickPos < 0.5)
						{
							arc2d = poly2d.FirstEdge;
							arc2d.Reverse();
						}
						Point2d pt2 = null;
						if (this.FindClosestInt(arc2d, cutting, ref pt2))
						{
							// The edge is stretched to the hit, then reversed back in the start
							// case before its points are written.
							arc2d.SetEnd(pt2);
							if (pickPos < 0.5)
							{
								arc2d.Reverse();
								poly2d.Points[0] = new PolyPoint2d(arc2d.Start.X, arc2d.Start.Y, arc2d.Bulge);
							}
							else
							{
								// The last edge spans the last two points: the second-to-last
								// takes the edge's start and bulge, and the last takes the new end
								// with zero bulge because no edge follows it.
								poly2d.Points[poly2d.Points.Count - 2] = new PolyPoint2d(arc2d.Start.X, arc2d.Start.Y, arc2d.Bulge);
								poly2d.Points[poly2d.Points.Count - 1] = new PolyPoint2d(arc2d.End.X, arc2d.End.Y, 0.0);
							}
							LinkListNode<Entity> extended = CadAPI.SmartAddPoly(poly2d, CadColor.Red);
							extendSelect.SelectedEntity.Data.CopyBasePropertiesTo(extended.Data);
							drawingOrExcept.EraseEntity(extendSelect.SelectedEntity);
							// The extended curve takes the erased one's place among the cutting edges, so a
							// later pick of this run can reach it.
							int k = cutting.FindIndex(c => c.First == extendSelect.SelectedEntity);
							if (k >= 0) cutting[k] = new Pair<LinkListNode<Entity>, Extents2d>(extended, extended.Data.Extents);
						}
					}
				}
			}
		}

		/// <summary>
		/// True when the line through l separates the box's corners, within a 1E-06 side tolerance;
		/// e.g. the line y=0 against a box spanning y 1 to 2 has all four corners on one side and
		/// returns false.
		/// </summary>
		private bool ExtentsLineOverlap(Extents2d ex, Line2d l)
		{
			Side side = l.Side(ex.BottomLeft, 1E-06);
			return l.Side(ex.BottomRight, 1E-06) != side || l.Side(ex.TopRight, 1E-06) != side || l.Side(ex.TopLeft, 1E-06) != side;
		}

		/// <summary>
		/// Searches the gap arc e1 for hits, skipping edges whose stored extents miss e1's and hits
		/// at e1's own ends. When par is below 0.5 it keeps the largest Param01 value, which is the
		/// hit just before the original start; otherwise it keeps the smallest, just after the
		/// original end. pt is written only on a hit.
		/// </summary>
		private bool FindClosestInt(Ellipse2d e1, List<Pair<LinkListNode<Entity>, Extents2d>> cutting, double par, ref Point2d pt)
		{
			double bestParam = -1.0;
			Extents2d extents = e1.Extents;
			int index = 0;
			while (index < cutting.Count)
			{
				Pair<LinkListNode<Entity>, Extents2d> pair = cutting[index];
				if (pair.Second.Overlaps(extents))
				{
					List<Point2d> hits = new List<Point2d>();
					if (pair.First.Data is EntityEllipse)
					{
						Ellipse2d ellipse = (pair.First.Data as EntityEllipse).Ellipse;
						hits = Intersect2d.EllipseEllipse(e1, ellipse);
					}
					else
					{
						// Non-ellipse edges are flattened to a region at the FlattenAccuracy
						// tolerance before intersecting.
						hits = Intersect2d.RegionEllipse(pair.First.Data.ToRegion(CoreAPI.SystemVariables.FlattenAccuracy), e1);
					}
					for (int i = 0; i < hits.Count; i++)
					{
						Point2d point2d = e1.ClosestPoint(hits[i]);
						if (!point2d.Equals(e1.End, 0.0001) && !point2d.Equals(e1.Start, 0.0001))
						{
							double param = e1.Param01(e1.Param(point2d));
							if (par < 0.5)
							{
								if (bestParam < 0.0 || param > bestParam)
								{
									pt = point2d;
									bestParam = param;
								}
							}
							else if (bestParam < 0.0 || param < bestParam)
							{
								pt = point2d;
								bestParam = param;
							}
						}
					}
				}
				index++;
			}
			return bestParam > 0.0;
		}

		/// <summary>
		/// Finds the first cutting hit beyond a1.End, along a ray from End for a straight edge or
		/// along the rest of the circle from End back round to Start for a curved one. Returns
		/// false and leaves pt unchanged when nothing lies ahead.
		/// </summary>
		private bool FindClosestInt(Arc2d a1, List<Pair<LinkListNode<Entity>, Extents2d>> cutting, ref Point2d pt)
		{
			double bestDist = -1.0;
			// A ray from the end along its tangent, long enough to reach past every cutting edge;
			// only hits ahead of the end (Param > 0) are taken.
			Extents2d reach = new Extents2d(a1.End, a1.End);
			foreach (Pair<LinkListNode<Entity>, Extents2d> c in cutting)
				reach.Append(c.Second);
			// Width plus height is at least the diagonal of the box holding End and every edge, so
			// the ray reaches any edge; e.g. a 3 by 4 box gives length 7 against a diagonal of 5.
			Line2d line2d = new Line2d(a1.End, a1.End.Polar(a1.EndTangent, reach.Width + reach.Height));
			// The rest of a1's circle, from its end angle to its start angle in the same
			// direction, where a curved edge can grow.
			Arc2d arc2d = Arc2d.CreateCRAA(a1.Center, a1.Radius, a1.EndAngle, a1.StartAngle, a1.Direction);
			for (int i = 0; i < cutting.Count; i++)
			{
				Pair<LinkListNode<Entity>, Extents2d> pair = cutting[i];
				if (pair.First.Data is EntityEllipse)
				{
					Ellipse2d ellipse = (pair.First.Data as EntityEllipse).Ellipse;
					if (a1.Linear)
					{
						// Until a hit is found only the line-through-box test applies; after that,
						// the edge's extents must also overlap the ray, which has been shortened
						// to the best hit.
						if (this.ExtentsLineOverlap(pair.Second, line2d) && (bestDist < 0.0 || pair.Second.Overlaps(line2d.Extents)))
						{
							foreach (Point2d point2d in Intersect2d.EllipseLine(ellipse, line2d))
							{
								if (!point2d.Equals(a1.End, 1E-06))
								{
									double dist = line2d.Start.Distance(point2d);
									if (line2d.Param(point2d) > 0.0 && dist > 0.0 && (bestDist < 0.0 || dist < bestDist))
									{
										bestDist = dist;
										pt = point2d;
										// Shortening the ray to the hit lets the extents test skip
										// edges that lie beyond it.
										line2d.End = pt;
									}
								}
							}
						}
						continue;
					}
					if (pair.Second.Overlaps(arc2d.Extents))
					{
						List<Point2d> hits = Intersect2d.EllipseArc(ellipse, arc2d);
						for (int j = 0; j < hits.Count; j++)
						{
							Point2d hit = arc2d.ClosestPoint(hits[j]);
							if (!hit.Equals(a1.End, 0.0001) && !hit.Equals(a1.Start, 0.0001))
							{
								// On the circle the parameter serves as the distance, so the
								// smallest positive value is the first hit after End.
								double dist = arc2d.Param(hit);
								if (dist > 0.0 && (bestDist < 0.0 || dist < bestDist))
								{
									bestDist = dist;
									pt = hit;
								}
							}
						}
					}
				}
				else
				{
					Region2d region2d = pair.First.Data.ToRegion(CoreAPI.SystemVariables.FlattenAccuracy);
					if (a1.Linear)
					{
						if (this.ExtentsLineOverlap(pair.Second, line2d) && (bestDist < 0.0 || pair.Second.Overlaps(line2d.Extents)))
						{
							List<Point2d> lineHits = new List<Point2d>();
							Intersect2d.RegionLine(region2d, line2d, lineHits);
							foreach (Point2d hit in lineHits)
							{
								if (!hit.Equals(a1.End, 1E-06))
								{
									double dist = line2d.Start.Distance(hit);
									if (line2d.Param(hit) > 0.0 && dist > 0.0 && (bestDist < 0.0 || dist < bestDist))
									{
										bestDist = dist;
										pt = hit;
										line2d.End = pt;
									}
								}
							}
						}
					}
					else
					{
						if (pair.Second.Overlaps(arc2d.Extents))
						{
							List<Point2d> arcHits = new List<Point2d>();
							Intersect2d.RegionArc(region2d, arc2d, arcHits);
							for (int k = 0; k < arcHits.Count; k++)
							{
								Point2d hit = arc2d.ClosestPoint(arcHits[k]);
								// Hits at a1's own ends are dropped, since the picked curve itself
								// can be in the cutting list.
								if (!hit.Equals(a1.End, 0.0001) && !hit.Equals(a1.Start, 0.0001))
								{
									double dist = arc2d.Param(hit);
									if (dist > 0.0 && (bestDist < 0.0 || dist < bestDist))
									{
										bestDist = dist;
										pt = hit;
									}
								}
							}
						}
					}
				}
			}
			return bestDist > 0.0;
		}
	}
}
