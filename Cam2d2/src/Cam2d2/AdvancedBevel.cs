/*
 * Builds a beveled toolpath between a top and a bottom contour. Each contour is cut to a
 * sub-range, and the pairs in con split both ranges into matched pieces. Each piece pair is
 * flattened and sampled at shared fractions, and every top point gets a tool direction reaching
 * its bottom point one thickness down. A second pass then re-aims the directions of points lying
 * between tilted anchor points.
 */
using System;
using System.Collections.Generic;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	public class AdvancedBevel
	{
		public bool uniform;
		public int top;
		public int bot;
		public double tp;
		public double tl;
		public double bp;
		public double bl;
		public double Accuracy = 0.011;
		/// <summary>
		/// Pairs of (top fraction, bottom fraction) within the ranges; consecutive pairs bound
		/// matched pieces, and the seeded (0,0),(1,1) maps both ranges end to end.
		/// </summary>
		public List<DALVEREX.Genamo.Pair<double, double>> con = new List<DALVEREX.Genamo.Pair<double, double>>();

		public AdvancedBevel(int top, int bot, double tp, double bp, double tl, double bl, bool uniform)
		{
			this.uniform = uniform;
			this.top = top;
			this.bot = bot;
			this.tp = tp;
			this.tl = tl;
			this.bp = bp;
			this.bl = bl;
			// The copy constructor builds new pairs so the two bevels never share entries.
			con.Add(new DALVEREX.Genamo.Pair<double, double>(0d, 0d));
			con.Add(new DALVEREX.Genamo.Pair<double, double>(1d, 1d));
		}

		public AdvancedBevel(AdvancedBevel b)
		{
			uniform = b.uniform;
			top = b.top;
			bot = b.bot;
			tp = b.tp;
			tl = b.tl;
			bp = b.bp;
			bl = b.bl;
			Accuracy = b.Accuracy;
			foreach (DALVEREX.Genamo.Pair<double, double> item in b.con)
			{
				con.Add(new DALVEREX.Genamo.Pair<double, double>(item.First, item.Second));
			}
		}

		public PartPoly Calculate(PartPoly top, PartPoly bot, double thick, double acc)
		{
			PartPoly topRange = top.SubPoly(tp, tl);
			PartPoly botRange = bot.SubPoly(bp, bl);
			// A negative top length selects reversed flattening for both pieces.
			bool reversed = tl < 0.0;
			PartPoly result = new PartPoly();
			DALVEREX.Genamo.Poly2d poly2d = new DALVEREX.Genamo.Poly2d();
			for (int i = 1; i < con.Count; i++)
			{
				double topStart = con[i - 1].First;
				double botStart = con[i - 1].Second;
				double topEnd = con[i].First;
				double botEnd = con[i].Second;
				double topSpan = topEnd - topStart;
				double botSpan = botEnd - botStart;
				// Pieces where neither side advances, such as (0.3,0.5) to (0.3,0.5), are skipped.
				if (topSpan > 1E-06 || botSpan > 1E-06)
				{
					PartPoly topPiece = topRange.SubPoly(topStart, topSpan);
					PartPoly botPiece = botRange.SubPoly(botStart, botSpan);
					DALVEREX.Genamo.Poly2d topFlat = topPiece.ToPoly().Flatten(acc, reversed ? DALVEREX.Genamo.FlattenMode.Reversed : DALVEREX.Genamo.FlattenMode.Standard);
					DALVEREX.Genamo.Poly2d botFlat = botPiece.ToPoly().Flatten(acc, reversed ? DALVEREX.Genamo.FlattenMode.Reversed : DALVEREX.Genamo.FlattenMode.Standard);
					// Merging both vertex sets samples every corner of either side. Top at 0, 0.5,
					// 1 and bottom at 0, 0.25, 1 give 0, 0.25, 0.5, 1.
					List<double> list = new List<double>();
					GetParsPoly(topFlat, list, acc);
					GetParsPoly(botFlat, list, acc);
					list.Sort();
					list = DALVEREX.Genamo.Calc.Unique(list, 1E-06);
					double topPieceLength = topPiece.Length;
					foreach (double item in list)
					{
						DALVEREX.Genamo.Point2d point2d = topFlat.Eval(item);
						DALVEREX.Genamo.Point2d point2d2 = botFlat.Eval(item);
						poly2d.Add(point2d2);
						DALVEREX.Genamo.Point3d point3d = new DALVEREX.Genamo.Point3d(point2d.x, point2d.y, 0d);
						// Runs from the top point at z=0 to the matching bottom point at z=-thick.
						DALVEREX.Genamo.Vector3d toolDir = new DALVEREX.Genamo.Point3d(point2d2.x, point2d2.y, 0d - thick) - point3d;
						// Quality comes from the top piece edge at this sample's arc length.
						PartPoint partPoint = new PartPoint(point2d.x, point2d.y, 0.0)
						{
							ToolDir = toolDir,
							Quality = GetQuality(topPiece, item * topPieceLength)
						};
						result.Add(partPoint);
					}
				}
			}
			int anchor = 0;
			for (int j = 1; j < result.NodeCount; j++)
			{
				// A node tilted at least 0.1 degree from straight down becomes the next anchor.
				// Nodes after the last anchor keep their directions.
				if (Math.Abs(result[j].ToolDir.Angle(-DALVEREX.Genamo.Vector3d.ZAxis) * DALVEREX.Genamo.Calc.RadToDeg) >= 0.1)
				{
					DALVEREX.Genamo.Vector3d fromDir = result[anchor].ToolDir;
					DALVEREX.Genamo.Vector3d toDir = result[j].ToolDir;
					double anchorParam = result.Param(result[anchor]);
					double paramSpan = result.Param(result[j]) - anchorParam;
					for (int k = anchor + 1; k < j; k++)
					{
						// Anchor at parameter 2, j at 4, k at 3 gives t=0.5.
						double t = (result.Param(result[k]) - anchorParam) / paramSpan;
						DALVEREX.Genamo.Vector3d blended = fromDir + t * (toDir - fromDir);
						DALVEREX.Genamo.Point3d point3d = new DALVEREX.Genamo.Point3d(result[k].x, result[k].y, 0.0);
						DALVEREX.Genamo.Point3d bottom = new DALVEREX.Genamo.Point3d(result[k].x, result[k].y, 0.0 - thick);
						DALVEREX.Genamo.Point3d blendedTip = point3d + blended;
						DALVEREX.Genamo.Point3d originalTip = point3d + result[k].ToolDir;
						// Aims from the blended tip through the point straight below, then scales
						// by the original tip's offset from it, floored at 0.01.
						DALVEREX.Genamo.Vector3d newDir = bottom - blendedTip;
						// A tiny nudge keeps Normalize away from a zero vector.
						if (newDir.Length < 1E-09)
							newDir.x += 0.0001;
						newDir.Normalize();
						double tipDist = bottom.Distance(originalTip);
						if (tipDist <= 0.01)
							tipDist = 0.01;
						newDir *= tipDist;
						result[k].ToolDir = bottom + newDir - point3d;
					}
					anchor = j;
				}
			}
			return result;
		}

		/// <summary>
		/// Draws a 2D line from the point to the point minus its tool direction, in colour col.
		/// </summary>
		private void PlotVector(PartPoint pp, double thick, int col)
		{
			DALVEREX.Genamo.Vector3d vector3d = new DALVEREX.Genamo.Vector3d(pp.ToolDir);
			DALVEREX.Genamo.Point3d point3d = new DALVEREX.Genamo.Point3d(pp.x, pp.y, 0.0);
			DALVEREX.Genamo.Point3d point3d2 = point3d - vector3d;
			DALVEREX.Genamo.Point2d pt = new DALVEREX.Genamo.Point2d(point3d.x, point3d.y);
			DALVEREX.Genamo.Point2d pt2 = new DALVEREX.Genamo.Point2d(point3d2.x, point3d2.y);
			DALVEREX.DORROTRA.CAD.CadAPI.AddLine(new DALVEREX.Genamo.Line2d(pt, pt2), col);
		}

		/// <summary>
		/// Returns the same sub-range that Calculate uses for the top.
		/// </summary>
		public PartPoly Top(PartPoly pl)
		{
			return pl.SubPoly(tp, tl);
		}

		public PartPoly Bot(PartPoly pl)
		{
			return pl.SubPoly(bp, bl);
		}

		/// <summary>
		/// Returns the start-node quality of the first edge ending past target. Edges 2 and 3 with
		/// target 2 give pl[1]. Past the end it gives the last node.
		/// </summary>
		private Quality GetQuality(PartPoly pl, double target)
		{
			double covered = 0.0;
			for (int i = 0; i < pl.EdgeCount; i++)
			{
				double length = pl.Arc(i).Length;
				if (covered + length > target + 1E-06)
				{
					return pl[i].Quality;
				}
				covered += length;
			}
			return pl[pl.NodeCount - 1].Quality;
		}

		/// <summary>
		/// Flattens first, but divides by the unflattened length.
		/// </summary>
		private static void GetPars(PartPoly pl, List<double> pars, double acc)
		{
			double length = pl.Length;
			double covered = 0.0;
			pars.Add(0.0);
			DALVEREX.Genamo.Poly2d poly2d = pl.ToPoly();
			poly2d = poly2d.Flatten(acc, DALVEREX.Genamo.FlattenMode.Default);
			for (int i = 0; i < poly2d.EdgeCount; i++)
			{
				DALVEREX.Genamo.Arc2d arc2d = poly2d.Arc(i);
				covered += arc2d.Length;
				pars.Add(covered / length);
			}
		}

		/// <summary>
		/// Appends 0 and then each edge's cumulative length fraction.
		/// </summary>
		private static void GetParsPoly(DALVEREX.Genamo.Poly2d p, List<double> pars, double acc)
		{
			double length = p.Length;
			double covered = 0.0;
			pars.Add(0.0);
			for (int i = 0; i < p.EdgeCount; i++)
			{
				DALVEREX.Genamo.Arc2d arc2d = p.Arc(i);
				covered += arc2d.Length;
				pars.Add(covered / length);
			}
		}
	}
}
