using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using DALVEREX;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

namespace Beldevan
{
	internal class BNest
	{
		private readonly Random rnd = new Random();

		private double ToolDiameter = 1D;

		private double Zone1Width = 600D;

		private double Zone1Height = 600D;

		private double WasteWidth = 200D;

		private double WasteHeight = 300D;

		private double Anti = 500D;

		private int MaxRuntime = 3;

		private int Timeout = 20;

		public string NestName = "";

		public string ISOFolder = "";

		public BNest()
		{
			using (var userConfig = new UserConfig("Beldevan", placeinshared: false, configidispath: false))
			{
				ToolDiameter = userConfig.Real("ToolDiameter", 1.0);
				Zone1Width = userConfig.Real("Zone1Width", 600.0);
				Zone1Height = userConfig.Real("Zone1Height", 600.0);
				WasteWidth = userConfig.Real("WasteWidth", 200.0);
				WasteHeight = userConfig.Real("WasteHeight", 300.0);
				Anti = userConfig.Real("Anti", 500.0);
				MaxRuntime = userConfig.Int("MaxRuntime", 3);
				Timeout = userConfig.Int("Timeout", 20);
				NestName = userConfig.String("NestName", "");
				ISOFolder = userConfig.String("ISOFolder", "");
			}
		}

		/// <summary>
		/// Picks one random change from weights 80/20/20/5/5 out of 130. That gives one Cut about
		/// 62% of the time, two Cuts 15%, one Swap 15%, two Swaps 4%, and two Cuts plus a Swap 4%.
		/// </summary>
		private void Mutate(List<SwRect> tonest)
		{
			int num = 0 + 80;
			int num2 = num + 20;
			int num3 = num2 + 20;
			int num4 = num3 + 5;
			int num5 = num4 + 5;
			int num6 = rnd.Next(num5);
			if (num6 < num)
			{
				Cut(tonest);
			}
			else if (num6 < num2)
			{
				Cut(tonest);
				Cut(tonest);
			}
			else if (num6 < num3)
			{
				Swap(tonest);
			}
			else if (num6 < num4)
			{
				Swap(tonest);
				Swap(tonest);
			}
			else
			{
				Cut(tonest);
				Cut(tonest);
				Swap(tonest);
			}
		}

		/// <summary>
		/// Stable regroup into priority 0, then 1, then all others, keeping the order within each
		/// group.
		/// </summary>
		private void FixPrio(List<SwRect> tonest)
		{
			List<SwRect> list = new List<SwRect>();
			List<SwRect> list2 = new List<SwRect>();
			List<SwRect> list3 = new List<SwRect>();
			foreach (SwRect item in tonest)
			{
				if (item.prio == 0)
				{
					list.Add(item);
				}
				else if (item.prio == 1)
				{
					list2.Add(item);
				}
				else
				{
					list3.Add(item);
				}
			}
			tonest.Clear();
			tonest.AddRange(list);
			tonest.AddRange(list2);
			tonest.AddRange(list3);
		}

		/// <summary>
		/// Moves one random part to a random position. The insert index is drawn after the removal,
		/// so it is always in range. The list must not be empty.
		/// </summary>
		private void Cut(List<SwRect> tonest)
		{
			int num = rnd.Next(tonest.Count);
			SwRect item = tonest[num];
			tonest.RemoveAt(num);
			tonest.Insert(rnd.Next(tonest.Count), item);
		}

		/// <summary>
		/// Tries up to 20 redraws to find a partner that differs in size, since swapping two parts
		/// of the same size leaves the layout unchanged. If every draw matches, an equal pair may
		/// still be swapped.
		/// </summary>
		private void Swap(List<SwRect> tonest)
		{
			int index = rnd.Next(tonest.Count);
			int num = rnd.Next(tonest.Count);
			for (int i = 0; i < 20; i++)
			{
				if (RectEqual(tonest[index], tonest[num]))
				{
					num = rnd.Next(tonest.Count);
				}
			}
			if (index != num)
			{
				SwRect value = tonest[index];
				tonest[index] = tonest[num];
				tonest[num] = value;
			}
		}

		/// <summary>
		/// Sizes match directly, or crosswise when either part may be rotated.
		/// </summary>
		private bool RectEqual(SwRect r1, SwRect r2)
		{
			if (Calc.Equals(r1.Width, r2.Width) && Calc.Equals(r1.Height, r2.Height))
			{
				return true;
			}
			if ((r1.AllowRotate || r2.AllowRotate) && Calc.Equals(r1.Width, r2.Height) && Calc.Equals(r1.Height, r2.Width))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// True when the part is larger than the corner zone in both directions, either as given or
		/// rotated if rotation is allowed. With a 600x600 zone, a 700x650 part qualifies, and so
		/// does 650x700 when rotation is allowed.
		/// </summary>
		private bool Zone1Valid(SwRect r)
		{
			if (r.Width <= Zone1Width || r.Height <= Zone1Height)
			{
				if (r.AllowRotate && r.Height > Zone1Width)
				{
					return r.Width > Zone1Height;
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Same test as Zone1Valid, but against the strip width and WasteHeight. These are the
		/// parts that can fill the left strip above the corner zone.
		/// </summary>
		private bool Zone2Valid(SwRect r)
		{
			if (r.Width <= Zone1Width || r.Height <= WasteHeight)
			{
				if (r.AllowRotate && r.Height > Zone1Width)
				{
					return r.Width > WasteHeight;
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Lays out one sheet from the order of tonest and returns the rightmost x reached by any
		/// placed part. Works on copies of the parts, so the caller's rectangles are never moved.
		/// Parts go in three passes: at most one part into the corner zone, then parts along the
		/// left strip, then everything else in the space that remains.
		/// </summary>
		private double ActionNestSheet(SwSheet tonest, bool addbottom = true)
		{
			Extents2d sheet = new Extents2d(tonest.sheet);
			List<SwRect> list = tonest.tonest.Select((SwRect r) => new SwRect(r)).ToList();
			double num = sheet.Left;
			// Both lists are sorted ascending once, so First always holds the smallest area and
			// the smallest edge among parts not yet handled. SplitActions uses them to drop free
			// regions that no remaining part could fill.
			LinkList<double> minarealist = new LinkList<double>();
			LinkList<double> minedgelist = new LinkList<double>();
			foreach (SwRect item in list)
			{
				LinkListNode<double> ap = minarealist.AddLast(item.Width * item.Height);
				item.ap = ap;
				ap = (item.whp = minedgelist.AddLast(Math.Min(item.Width, item.Height)));
				item.placed = false;
			}
			minarealist.Sort();
			minedgelist.Sort();
			List<SwAction> list2 = new List<SwAction> { new SwAction(sheet) };
			if (addbottom)
			{
				list2[0].AddBottom(sheet.Left, sheet.Right);
			}
			list2[0].AddLeft(sheet.Bottom, sheet.Top);
			double ma = 0.0;
			double mwh = 0.0;
			foreach (SwRect item2 in list)
			{
				SwCorner swCorner = FindBestCornerZone1(list2, item2, tonest.sht);
				if (swCorner != null)
				{
					item2.pos = swCorner.pos;
					if (swCorner.rot)
					{
						item2.Rotated = !item2.Rotated;
					}
					item2.placed = true;
					if (item2.pos.x + item2.Width > num)
					{
						num = item2.pos.x + item2.Width;
					}
					minarealist.Erase(item2.ap);
					minedgelist.Erase(item2.whp);
					if (minarealist.First != null)
					{
						ma = minarealist.First.Data;
					}
					if (minedgelist.First != null)
					{
						mwh = minedgelist.First.Data;
					}
					SplitActions(ref list2, item2.Extents, ma, mwh);
					// Only one part may take the corner zone, so the first one that fits ends this
					// pass.
					break;
				}
			}
			// After the corner pass the whole corner square is cut out of the free regions,
			// whether or not a part went there, so later parts cannot use its leftover space.
			Extents2d extents2d = new Extents2d(sheet.Left, sheet.Bottom, sheet.Left + Zone1Width, sheet.Bottom + Zone1Height);
			SplitActions(ref list2, extents2d, ma, mwh);
			foreach (SwRect item3 in list)
			{
				if (!item3.placed)
				{
					SwCorner swCorner2 = FindBestCornerZone2(list2, item3, tonest.sht);
					if (swCorner2 != null)
					{
						item3.pos = swCorner2.pos;
						if (swCorner2.rot)
						{
							item3.Rotated = !item3.Rotated;
						}
						item3.placed = true;
						if (item3.pos.x + item3.Width > num)
						{
							num = item3.pos.x + item3.Width;
						}
						minarealist.Erase(item3.ap);
						minedgelist.Erase(item3.whp);
						if (minarealist.First != null)
						{
							ma = minarealist.First.Data;
						}
						if (minedgelist.First != null)
						{
							mwh = minedgelist.First.Data;
						}
						SplitActions(ref list2, item3.Extents, ma, mwh);
					}
				}
			}
			// The full left strip is blocked the same way before the general pass. Parts placed
			// after this point can only sit to the right of the strip.
			Extents2d extents2d2 = new Extents2d(sheet.Left, sheet.Bottom, sheet.Left + Zone1Width, sheet.Top);
			SplitActions(ref list2, extents2d2, ma, mwh);
			foreach (SwRect item4 in list)
			{
				if (item4.placed)
				{
					continue;
				}
				// The part is removed from the minimum lists before it is placed, so ma and mwh
				// describe only the parts still to come. A region that only this part could use is
				// then dropped once the part is placed.
				minarealist.Erase(item4.ap);
				minedgelist.Erase(item4.whp);
				if (minarealist.First != null)
				{
					ma = minarealist.First.Data;
				}
				if (minedgelist.First != null)
				{
					mwh = minedgelist.First.Data;
				}
				SwCorner swCorner3 = FindBestCorner2(list2, item4, ma, mwh, tonest.sht);
				if (swCorner3 != null)
				{
					item4.pos = swCorner3.pos;
					if (swCorner3.rot)
					{
						item4.Rotated = !item4.Rotated;
					}
					item4.placed = true;
					if (item4.pos.x + item4.Width > num)
					{
						num = item4.pos.x + item4.Width;
					}
					SplitActions(ref list2, item4.Extents, ma, mwh);
				}
			}
			tonest.res = new List<SwRect>(list);
			tonest.Util = -1.0;
			return num;
		}

		private SwCorner FindBestCorner2(IEnumerable<SwAction> action, SwRect r, double ma, double mwh, Extents2d sht)
		{
			SwCorner swCorner = null;
			Extents2d extents = r.Extents;
			SwCorner swCorner2 = null;
			SwAction swAction = null;
			SwAction swAction2 = null;
			foreach (SwAction item in action)
			{
				if (item.Width >= extents.Width - 1E-06 && item.Height >= extents.Height - 1E-06)
				{
					swAction = item;
				}
				if (r.AllowRotate && item.Width >= extents.Height - 1E-06 && item.Height >= extents.Width - 1E-06)
				{
					swAction2 = item;
				}
				if (swAction != null)
				{
					swCorner2 = swAction.Corner(extents, 0, false, ma, mwh);
					if (swCorner2 != null && (swCorner == null || swCorner2.CompareTo(swCorner) < 0))
					{
						swCorner = swCorner2;
					}
				}
				if (swAction2 != null)
				{
					swCorner2 = swAction2.Corner(extents, 0, true, ma, mwh);
					if (swCorner2 != null && (swCorner == null || swCorner2.CompareTo(swCorner) < 0))
					{
						swCorner = swCorner2;
					}
				}
			}
			return swCorner;
		}

		private SwCorner FindBestCornerZone1(IEnumerable<SwAction> action, SwRect r, Extents2d sht)
		{
			SwCorner swCorner = null;
			Extents2d extents = r.Extents;
			SwCorner swCorner2 = null;
			SwAction swAction = null;
			SwAction swAction2 = null;
			if (!Zone1Valid(r))
			{
				return null;
			}
			foreach (SwAction item in action)
			{
				// The sheet passed in as sht is offset by half the tool diameter, so a region's
				// corner lies half a tool inside it. Adding that back makes the sheet's own corner
				// test equal.
				double left = item.Left + ToolDiameter * 0.5;
				double bottom = item.Bottom + ToolDiameter * 0.5;
				if (!Calc.Equals(left, sht.Left) || !Calc.Equals(bottom, sht.Bottom))
				{
					continue;
				}
				if (item.Width >= extents.Width - 1E-06 && item.Height >= extents.Height - 1E-06)
				{
					swAction = item;
				}
				if (r.AllowRotate && item.Width >= extents.Height - 1E-06 && item.Height >= extents.Width - 1E-06)
				{
					swAction2 = item;
				}
				if (swAction != null)
				{
					swCorner2 = swAction.Corner(extents, 0, false, 0.0, 0.0);
					if (!ValidCorner(swCorner2, r, sht))
					{
						swCorner2 = null;
					}
					if (swCorner2 != null && (swCorner == null || swCorner2.CompareTo(swCorner) < 0))
					{
						swCorner = swCorner2;
					}
				}
				if (swAction2 != null)
				{
					swCorner2 = swAction2.Corner(extents, 0, true, 0.0, 0.0);
					if (!ValidCorner(swCorner2, r, sht))
					{
						swCorner2 = null;
					}
					if (swCorner2 != null && (swCorner == null || swCorner2.CompareTo(swCorner) < 0))
					{
						swCorner = swCorner2;
					}
				}
			}
			return swCorner;
		}

		private SwCorner FindBestCornerZone2(IEnumerable<SwAction> action, SwRect r, Extents2d sht)
		{
			SwCorner swCorner = null;
			Extents2d extents = r.Extents;
			SwCorner swCorner2 = null;
			SwAction swAction = null;
			SwAction swAction2 = null;
			if (!Zone2Valid(r))
			{
				return null;
			}
			foreach (SwAction item in action)
			{
				double left = item.Left + ToolDiameter * 0.5;
				if (!Calc.Equals(left, sht.Left))
				{
					continue;
				}
				if (item.Width >= extents.Width - 1E-06 && item.Height >= extents.Height - 1E-06)
				{
					swAction = item;
				}
				if (r.AllowRotate && item.Width >= extents.Height - 1E-06 && item.Height >= extents.Width - 1E-06)
				{
					swAction2 = item;
				}
				if (swAction != null)
				{
					swCorner2 = swAction.Corner(extents, 0, false, 0.0, 0.0);
					if (!ValidCorner(swCorner2, r, sht))
					{
						swCorner2 = null;
					}
					if (swCorner2 != null && (swCorner == null || swCorner2.CompareTo(swCorner) < 0))
					{
						swCorner = swCorner2;
					}
				}
				if (swAction2 != null)
				{
					swCorner2 = swAction2.Corner(extents, 0, true, 0.0, 0.0);
					if (!ValidCorner(swCorner2, r, sht))
					{
						swCorner2 = null;
					}
					if (swCorner2 != null && (swCorner == null || swCorner2.CompareTo(swCorner) < 0))
					{
						swCorner = swCorner2;
					}
				}
			}
			return swCorner;
		}

		/// <summary>
		/// Checks the part's cut outline, which is its box shrunk by half a tool on each side.
		/// Shapes must stay at least Anti clear of the left edge. A part that reaches into the
		/// corner square must sit exactly in the corner and cover the whole square. A part in the
		/// left strip must touch the left edge and extend past the strip. Any other part must be at
		/// least WasteWidth by WasteHeight.
		/// </summary>
		private bool ValidCorner(SwCorner c, SwRect bb, Extents2d sht)
		{
			SwRect swRect = new SwRect(bb);
			swRect.pos = c.pos;
			if (c.rot)
			{
				swRect.Rotated = !swRect.Rotated;
			}
			double num = swRect.pos.x + ToolDiameter * 0.5;
			double num2 = swRect.pos.y + ToolDiameter * 0.5;
			double num3 = num + swRect.Width - ToolDiameter;
			double num4 = num2 + swRect.Height - ToolDiameter;
			double num5 = num3 - num;
			double num6 = num4 - num2;
			double num7 = sht.Left + Zone1Width;
			double num8 = sht.Bottom + Zone1Height;
			if (bb.IsShape && num < sht.Left + Anti)
			{
				return false;
			}
			if (num < num7 && num2 < num8)
			{
				if (!Calc.Equals(num, sht.Left) || !Calc.Equals(num2, sht.Bottom) || num3 < num7 || num4 < num8)
				{
					return false;
				}
			}
			else if (num < num7)
			{
				if (!Calc.Equals(num, sht.Left) || num3 < num7)
				{
					return false;
				}
			}
			else if (num5 < WasteWidth || num6 < WasteHeight)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Rebuilds the free regions after bb is occupied. Regions that bb does not touch are kept
		/// if they are still large enough. Regions that it hits are split, and only pieces large
		/// enough are kept. A new piece is dropped when a kept region or a larger new piece already
		/// contains it.
		/// </summary>
		private void SplitActions(ref List<SwAction> action, Extents2d bb, double minarea, double minwh)
		{
			List<SwAction> list = new List<SwAction>();
			List<SwAction> list2 = new List<SwAction>();
			for (int i = 0; i < action.Count; i++)
			{
				SwAction swAction = action[i];
				if (!swAction.Overlaps(bb, 1E-06))
				{
					if (!(swAction.Area < minarea) && !(swAction.Width < minwh) && !(swAction.Height < minwh))
					{
						swAction.UpdateIntervals(bb);
						list2.Add(swAction);
					}
					continue;
				}
				foreach (SwAction item in swAction.Split(bb))
				{
					if (item.Area >= minarea && item.Width >= minwh && item.Height >= minwh)
					{
						list.Add(item);
					}
				}
			}
			// Both lists are sorted by area, largest first, so the containment scan can stop at
			// the first kept region smaller than the piece.
			list2.Sort((SwAction a, SwAction b) => b.Area.CompareTo(a.Area));
			list.Sort((SwAction a, SwAction b) => b.Area.CompareTo(a.Area));
			// The scan covers only the regions that existed before this call. New pieces are
			// checked against each other in the loop below.
			int count = list2.Count;
			for (int j = 0; j < list.Count; j++)
			{
				SwAction swAction2 = list[j];
				bool flag = false;
				for (int k = 0; k < count; k++)
				{
					SwAction swAction3 = list2[k];
					if (swAction3.Area < swAction2.Area)
					{
						break;
					}
					if (swAction3.Contains(swAction2, 1E-06))
					{
						flag = true;
						break;
					}
				}
				if (!flag)
				{
					for (int num = j - 1; num >= 0; num--)
					{
						SwAction swAction4 = list[num];
						if (swAction4.Contains(swAction2, 1E-06))
						{
							flag = true;
							break;
						}
					}
				}
				if (!flag)
				{
					list2.Add(swAction2);
				}
			}
			action = list2;
		}

		/// <summary>
		/// Builds the part list, logs what is excluded, places sheets to the right of the drawing,
		/// runs the nest and logs the result.
		/// </summary>
		internal void MultiNest(List<SwRect> parts, List<Extents2d> sheets, ref string log, List<double> thickness, List<string> sheetnames, List<bool> lowes)
		{
			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();
			double num = 0.0;
			List<SwRect> list = new List<SwRect>();
			List<SwRect> list2 = new List<SwRect>();
			int num2 = 0;
			int num3 = 0;
			int num4 = 0;
			List<SwRect> list3 = new List<SwRect>();
			foreach (SwRect part in parts)
			{
				Extents2d extents = part.bb;
				num3 += part.qty;
				// A part is excluded when neither its given orientation nor its allowed rotation
				// reaches WasteWidth by WasteHeight.
				if ((extents.Width < WasteWidth || extents.Height < WasteHeight) && (!part.AllowRotate || extents.Width < WasteHeight || extents.Height < WasteWidth))
				{
					num4 += part.qty;
					list3.Add(part);
					continue;
				}
				// Unpaired shapes must have room for a suction pad, otherwise they are excluded.
				if (part.IsShape && !part.IsPaired && !SuctionOk(part.pl, out var _))
				{
					num4 += part.qty;
					list3.Add(part);
					continue;
				}
				double area = part.area;
				for (int i = 0; i < part.qty; i++)
				{
					// Each unit of the quantity becomes its own rectangle with quantity 1 and a
					// running id.
					SwRect swRect = new SwRect(part.OrderNr, part.OrderId, part.Rack, part.pl, extents, part.AllowRotate, area, num2++, 1, part.prio);
					swRect.IsShape = part.IsShape;
					if (swRect.IsShape)
					{
						swRect.AllowRotate = false;
					}
					if (part.IsPaired)
					{
						swRect.pl2 = new Poly2d(part.pl2);
						swRect.IsPaired = true;
					}
					num += part.area;
					list.Add(swRect);
				}
			}
			if (num3 <= 0)
			{
				return;
			}
			log = log + "Num of parts to nest: " + num3.ToString() + "\n";
			log = log + "Num of parts excluded due minWH/minArea limits (280x0mm): " + num4.ToString() + "\n";
			foreach (SwRect item in list3)
			{
				log = log + "\tOrder: " + item.OrderId + " " + item.OrderNr + " " + item.Rack + " x" + item.qty + "\n";
			}
			Extents2d extents2d = new Extents2d();
			foreach (Entity entity in CoreAPI.CurrentDrawing.ModelSpace.Data.Entities)
			{
				extents2d.Append(entity.Extents);
			}
			List<SwSheet> list4 = new List<SwSheet>();
			double num5 = 0.0;
			for (int i = 0; i < sheets.Count; i++)
			{
				Extents2d extents2d2 = sheets[i];
				// Each sheet is placed 100 units right of everything already drawn, so sheets
				// never overlap the drawing or each other.
				extents2d2.Translate(extents2d.Right + 100.0, extents2d.Bottom);
				extents2d.Append(extents2d2);
				num5 += extents2d2.Area;
				Extents2d extents2d3 = new Extents2d(extents2d2);
				extents2d3.Offset(ToolDiameter * 0.5);
				list4.Add(new SwSheet(new List<SwRect>(), extents2d3, extents2d2, extents2d2.Area, ToolDiameter, NestName, list4.Count + 1, thickness[i], sheetnames[i], lowes[i]));
			}
			// Copies of the last sheet are added until the total sheet area is at least ten times
			// the total part area. This ensures the nest never runs out of sheets.
			while (num5 < num * 10.0)
			{
				Extents2d extents2d4 = new Extents2d(sheets[sheets.Count - 1]);
				extents2d4.Translate(extents2d.Right + 100.0, extents2d.Bottom);
				extents2d.Append(extents2d4);
				num5 += extents2d4.Area;
				Extents2d extents2d5 = new Extents2d(extents2d4);
				extents2d5.Offset(ToolDiameter * 0.5);
				list4.Add(new SwSheet(new List<SwRect>(), extents2d5, extents2d4, extents2d4.Area, ToolDiameter, NestName, list4.Count + 1, thickness[sheets.Count - 1], sheetnames[sheets.Count - 1], lowes[sheets.Count - 1]));
			}
			List<SwSheet> list5 = PerformMultiNest2(list, list2, list4);
			if (list5 == null)
			{
				list5 = new List<SwSheet>();
			}
			int num6 = 0;
			double num7 = 0.0;
			for (int j = 0; j < list5.Count; j++)
			{
				list5[j].Util = -1.0;
				num6 += list5[j].CountNested;
				if (j < list5.Count - 1)
				{
					num7 += list5[j].Util;
				}
			}
			// Full sheets count their Util, but the last sheet counts UtilBox. The result is
			// averaged over the number of sheets used.
			if (list5.Count > 0)
			{
				num7 += list5[list5.Count - 1].UtilBox;
				num7 /= (double)list5.Count;
			}
			log = log + "Num of parts nested: " + num6.ToString() + "\n";
			log = log + "Num of sheets used: " + list5.Count.ToString() + "\n";
			log = log + "Utility: " + Format.RealToString(num7 * 100.0, 2, true) + "%\n";
			log = log + "Nest time: " + Format.SecondsToString((double)stopwatch.ElapsedMilliseconds * 0.001) + "\n";
		}

		/// <summary>
		/// Scans a 50x50 grid of pad positions and accepts the first box whose four corners all lie
		/// inside the outline. q returns the pad's x offset from the suction zero line. Only
		/// corners are tested, so a notch between two corners is not detected.
		/// </summary>
		public static bool SuctionOk(Poly2d pl, out double q)
		{
			q = 0.0;
			int num = 50;
			Extents2d extents = pl.Extents;
			double num2 = (extents.Width - BCut.SuctionSafeX - BCut.SuctionZero) / (double)num;
			double num3 = (extents.Height - BCut.SuctionSafeY) / (double)num;
			for (int i = 0; i < num; i++)
			{
				for (int j = 0; j < num; j++)
				{
					Point2d point2d = new Point2d(extents.Left + BCut.SuctionZero + (double)i * num2, extents.Bottom + (double)j * num3);
					Extents2d bb = new Extents2d(point2d.x, point2d.y, point2d.x + BCut.SuctionSafeX, point2d.y + BCut.SuctionSafeY);
					if (BoxOk(pl, bb))
					{
						q = point2d.x - extents.Left - BCut.SuctionZero;
						return true;
					}
				}
			}
			return false;
		}

		private static bool BoxOk(Poly2d pl, Extents2d bb)
		{
			if (!pl.Contains(bb.BottomLeft))
			{
				return false;
			}
			if (!pl.Contains(bb.BottomRight))
			{
				return false;
			}
			if (!pl.Contains(bb.TopLeft))
			{
				return false;
			}
			if (!pl.Contains(bb.TopRight))
			{
				return false;
			}
			return true;
		}

		private List<SwSheet> PerformMultiNest2(List<SwRect> parts, List<SwRect> fillers, List<SwSheet> sheets)
		{
			if (parts.Count <= 0 && fillers.Count <= 0)
			{
				return null;
			}
			List<List<SwRect>> list = new List<List<SwRect>>();
			// Sorts by priority, then by area with the largest first, so the first greedy fill
			// places big parts early.
			parts.Sort((SwRect a, SwRect b) => (a.prio != b.prio) ? a.prio.CompareTo(b.prio) : b.area.CompareTo(a.area));
			int num = -999;
			foreach (SwRect part in parts)
			{
				if (part.prio != num)
				{
					list.Add(new List<SwRect>());
				}
				list[list.Count - 1].Add(part);
				num = part.prio;
			}
			int lastsheet = -1;
			return NestPrio(parts, ref lastsheet, sheets, Timeout, MaxRuntime);
		}

		private List<SwSheet> NestPrioNew(List<List<SwRect>> prios, ref int lastsheet, List<SwSheet> sheets, int timelimit, int maxruntime)
		{
			timelimit *= 1000;
			maxruntime *= 60000;
			List<LinkListNode<Entity>> list = new List<LinkListNode<Entity>>();
			List<SwSheet> list2 = new List<SwSheet>();
			bool flag = false;
			for (int prio = 0; prio < prios.Count; prio++)
			{
				Stopwatch stopwatch = new Stopwatch();
				stopwatch.Start();
				if (CoreAPI.IsEscapeDown())
				{
					break;
				}
				List<SwRect> list3 = prios[prio];
				for (int i = 0; i <= lastsheet; i++)
				{
					SwSheet sheet = sheets[i];
					list3 = Improve3(ref sheet, list3, out var _, lastsheet: false);
					sheets[i] = sheet;
				}
				List<SwRect> list4 = new List<SwRect>(list3);
				int num = -1;
				Stopwatch stopwatch2 = new Stopwatch();
				stopwatch2.Start();
				for (int j = lastsheet + 1; j < sheets.Count; j++)
				{
					sheets[j].tonest = new List<SwRect>(list3);
					ActionNestSheet(sheets[j]);
					list3 = sheets[j].CleanLists();
					if (list3.Count <= 0)
					{
						num = j;
						break;
					}
				}
				double num2 = (double)stopwatch2.ElapsedMilliseconds / (double)(num - lastsheet);
				if (num2 < 1.0)
				{
					num2 = 1.0;
				}
				int num3 = (int)(num2 * 20.0);
				while (true)
				{
					list3 = ZoneInit(list4, sheets, lastsheet, num);
					for (int k = lastsheet + 1; k <= num; k++)
					{
						sheets[k].tonest.AddRange(list3);
						ActionNestSheet(sheets[k]);
						list3 = sheets[k].CleanLists();
					}
					if (list3.Count <= 0)
					{
						break;
					}
					num++;
				}
				int num4 = 0;
				stopwatch2.Restart();
				double num5 = 0.0;
				while (stopwatch2.ElapsedMilliseconds <= timelimit && stopwatch.ElapsedMilliseconds <= maxruntime)
				{
					num4++;
					if (CoreAPI.IsEscapeDown())
					{
						break;
					}
					Application.DoEvents();
					List<SwRect> list5 = new List<SwRect>(sheets[num].tonest);
					bool flag2 = false;
					for (int l = lastsheet + 1; l < num; l++)
					{
						SwSheet sheet = sheets[l];
						list5 = Improve(ref sheet, list5, num3, breakonimprove: true, out var improved, lastsheet: false);
						sheets[l] = sheet;
						if (improved)
						{
							flag2 = true;
						}
						if (list5.Count == 0)
						{
							sheets[num].Clear();
							num--;
							break;
						}
					}
					if (list5.Count > 0)
					{
						if (!flag2)
						{
							SwSheet swSheet = sheets[num];
							Improve(ref swSheet, new List<SwRect>(), num3, breakonimprove: false, out var improved2, lastsheet: true);
							if (improved2)
							{
								sheets[num] = swSheet;
							}
						}
						else
						{
							do
							{
								sheets[num].Clear();
								SwSheet sheet = sheets[num];
								list5.Sort((SwRect a, SwRect b) => b.area.CompareTo(a.area));
								list5 = Improve(ref sheet, list5, num3 * 2, breakonimprove: false, out var _, lastsheet: true);
								sheets[num] = sheet;
								if (list5.Count > 0)
								{
									num++;
								}
							}
							while (list5.Count > 0);
						}
					}
					int num6 = 0;
					double num7 = 0.0;
					for (int m = 0; m <= num; m++)
					{
						sheets[m].Util = -1.0;
						if (m < num || num == 0)
						{
							num6 += sheets[m].CountNested;
							num7 += sheets[m].Util;
						}
					}
					if (num > 0)
					{
						num7 /= (double)num;
					}
					double num8 = (double)(timelimit - stopwatch2.ElapsedMilliseconds) * 0.001;
					if (num7 > num5)
					{
						num5 = num7;
						for (int n = 0; n < list2.Count; n++)
						{
							list2[n].Clear();
							list2[n].Plot(last: false);
						}
						list2.Clear();
						for (int num9 = 0; num9 <= num; num9++)
						{
							list2.Add(new SwSheet(sheets[num9]));
						}
						for (int num10 = 0; num10 < list2.Count; num10++)
						{
							list2[num10].Plot(num10 == list2.Count - 1);
						}
						CoreAPI.CurrentDrawing.EraseEntities(list);
						list.Clear();
						list.Add(CadAPI.AddText(NestName + " " + Format.RealToString(num5 * 100.0, 3, true) + "%", new Point2d(sheets[0].sheet.Left, sheets[0].sheet.Top + 300.0), sheets[0].sheet.Height * 0.3));
						if (!flag)
						{
							flag = true;
							DirectDrawUtil.ZoomExtents(CoreAPI.CurrentDrawing);
						}
						CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
						stopwatch2.Restart();
					}
					CoreAPI.TemporaryInfoText = "Iteration: " + num4 + " Nested parts: " + Format.RealToString(num5 * 100.0, 3, true) + "% Time left: " + Format.SecondsToString(num8) + " Total time: " + Format.SecondsToString((double)stopwatch.ElapsedMilliseconds * 0.001);
				}
				lastsheet = num;
			}
			return list2;
		}

		/// <summary>
		/// timelimit is given in seconds and maxruntime in minutes. Both are converted to
		/// milliseconds.
		/// </summary>
		private List<SwSheet> NestPrio(List<SwRect> tonest, ref int lastsheet, List<SwSheet> sheets, int timelimit, int maxruntime)
		{
			timelimit *= 1000;
			maxruntime *= 60000;
			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();
			List<SwRect> list = new List<SwRect>(tonest);
			int num = -1;
			Stopwatch stopwatch2 = new Stopwatch();
			stopwatch2.Start();
			for (int i = lastsheet + 1; i < sheets.Count; i++)
			{
				sheets[i].tonest = new List<SwRect>(tonest);
				ActionNestSheet(sheets[i]);
				tonest = sheets[i].CleanLists();
				if (tonest.Count <= 0)
				{
					num = i;
					break;
				}
			}
			if (num < 0)
			{
				num = sheets.Count - 1;
			}
			// The average time to fill one sheet, times 20, becomes each Improve budget in
			// milliseconds. For example, 150 ms over 3 sheets gives 50 ms, so each budget is 1000
			// ms. The average is floored at 1 ms.
			double num2 = (double)stopwatch2.ElapsedMilliseconds / (double)(num - lastsheet);
			if (num2 < 1.0)
			{
				num2 = 1.0;
			}
			int num3 = (int)(num2 * 20.0);
			// Large parts are spread round-robin over the sheets, and the rest are renested. Any
			// leftovers add one more sheet and the loop repeats while sheets remain.
			while (true)
			{
				tonest = ZoneInit(list, sheets, lastsheet, num);
				for (int j = lastsheet + 1; j <= num; j++)
				{
					sheets[j].tonest.AddRange(tonest);
					ActionNestSheet(sheets[j]);
					tonest = sheets[j].CleanLists();
				}
				if (tonest.Count <= 0 || num >= sheets.Count - 1)
				{
					break;
				}
				num++;
			}
			DirectDrawUtil.ZoomExtents(CoreAPI.CurrentDrawing);
			CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
			List<LinkListNode<Entity>> list2 = new List<LinkListNode<Entity>>();
			int num4 = 0;
			stopwatch2.Restart();
			double num5 = 0.0;
			List<SwSheet> list3 = new List<SwSheet>();
			int num6 = 0;
			bool flag = false;
			// stopwatch2 restarts on every improvement, so timelimit is the idle time allowed
			// since the last gain. maxruntime caps the whole run. Escape stops the run early.
			while (stopwatch2.ElapsedMilliseconds <= timelimit && stopwatch.ElapsedMilliseconds <= maxruntime)
			{
				num4++;
				if (CoreAPI.IsEscapeDown())
				{
					break;
				}
				Application.DoEvents();
				List<SwRect> list4 = new List<SwRect>(sheets[num].tonest);
				bool flag2 = false;
				// Tries to move the last sheet's parts into earlier sheets. If it becomes empty,
				// it is dropped.
				for (int k = lastsheet + 1; k < num; k++)
				{
					SwSheet sheet = sheets[k];
					list4 = Improve(ref sheet, list4, num3, breakonimprove: true, out var improved, lastsheet: false);
					sheets[k] = sheet;
					if (improved)
					{
						flag2 = true;
					}
					if (list4.Count == 0)
					{
						sheets[num].Clear();
						num--;
						break;
					}
				}
				if (list4.Count > 0)
				{
					// If no earlier sheet changed, only the last sheet is compacted. Otherwise it
					// is renested from its leftovers, which may spill onto new sheets.
					if (!flag2)
					{
						SwSheet swSheet = sheets[num];
						Improve(ref swSheet, new List<SwRect>(), num3, breakonimprove: false, out var improved2, lastsheet: true);
						if (improved2)
						{
							sheets[num] = swSheet;
						}
					}
					else
					{
						do
						{
							sheets[num].Clear();
							SwSheet sheet = sheets[num];
							list4.Sort((SwRect a, SwRect b) => b.area.CompareTo(a.area));
							list4 = Improve(ref sheet, list4, num3 * 2, breakonimprove: false, out var _, lastsheet: true);
							sheets[num] = sheet;
							if (list4.Count > 0 && num < sheets.Count - 1)
							{
								num++;
							}
							else
							{
								break;
							}
						}
						while (list4.Count > 0);
					}
				}
				int num7 = 0;
				double num8 = 0.0;
				for (int l = lastsheet + 1; l <= num; l++)
				{
					sheets[l].Util = -1.0;
					num7 += sheets[l].CountNested;
					if (l < num)
					{
						num8 += sheets[l].Util;
					}
				}
				num8 += sheets[num].UtilBox;
				num8 /= (double)(num - lastsheet);
				double num9 = (double)(timelimit - stopwatch2.ElapsedMilliseconds) * 0.001;
				// Only a strictly better score is kept. The earlier plot and label are cleared
				// before the new snapshot is drawn.
				if (num8 > num5)
				{
					num6 = num7;
					num5 = num8;
					for (int m = 0; m < list3.Count; m++)
					{
						list3[m].Clear();
						list3[m].Plot(last: false);
					}
					list3.Clear();
					for (int n = lastsheet + 1; n <= num; n++)
					{
						list3.Add(new SwSheet(sheets[n]));
					}
					for (int num10 = 0; num10 < list3.Count; num10++)
					{
						list3[num10].Plot(num10 == list3.Count - 1);
					}
					CoreAPI.CurrentDrawing.EraseEntities(list2);
					list2.Clear();
					list2.Add(CadAPI.AddText(NestName + " " + Format.RealToString(num5 * 100.0, 3, true) + "%", new Point2d(sheets[0].sheet.Left, sheets[0].sheet.Top + 300.0), sheets[0].sheet.Height * 0.3));
					if (!flag)
					{
						flag = true;
						DirectDrawUtil.ZoomExtents(CoreAPI.CurrentDrawing);
					}
					CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
					stopwatch2.Restart();
				}
				CoreAPI.TemporaryInfoText = "Iteration: " + num4 + " Max sheet: " + num6 + " Sheets: " + list3.Count + " Nested parts: " + Format.RealToString(num5 * 100.0, 3, true) + "% Time left: " + Format.SecondsToString(num9) + " Total time: " + Format.SecondsToString((double)stopwatch.ElapsedMilliseconds * 0.001);
			}
			stopwatch.Stop();
			CoreAPI.TemporaryInfoText = "COMPLETED! Max sheet:" + num6 + " Sheets: " + list3.Count + " Nested parts: " + Format.RealToString(num5 * 100.0, 3, true) + " Total time: " + Format.SecondsToString((double)stopwatch.ElapsedMilliseconds * 0.001);
			lastsheet = num;
			return list3;
		}

		/// <summary>
		/// Clears the sheets lastsheet+1..endsheet and deals corner-zone parts, then strip parts,
		/// round-robin into their queues. It returns the remaining parts for normal nesting.
		/// </summary>
		private List<SwRect> ZoneInit(List<SwRect> tonest, List<SwSheet> sheets, int lastsheet, int endsheet)
		{
			List<SwRect> list = new List<SwRect>();
			List<SwRect> list2 = new List<SwRect>();
			List<SwRect> list3 = new List<SwRect>();
			for (int i = 0; i < tonest.Count; i++)
			{
				SwRect swRect = tonest[i];
				if ((swRect.Width > Zone1Width && swRect.Height > Zone1Height) || (swRect.AllowRotate && swRect.Height > Zone1Width && swRect.Width > Zone1Height))
				{
					list.Add(swRect);
				}
				else if ((swRect.Width > Zone1Width && swRect.Height > WasteHeight) || (swRect.AllowRotate && swRect.Height > Zone1Width && swRect.Width > WasteHeight))
				{
					list2.Add(swRect);
				}
				else
				{
					list3.Add(swRect);
				}
			}
			for (int j = lastsheet + 1; j <= endsheet; j++)
			{
				sheets[j].Clear();
			}
			while (list.Count > 0)
			{
				for (int k = lastsheet + 1; k <= endsheet; k++)
				{
					sheets[k].tonest.Add(list[0]);
					list.RemoveAt(0);
					if (list.Count <= 0)
					{
						break;
					}
				}
			}
			while (list2.Count > 0)
			{
				for (int l = lastsheet + 1; l <= endsheet; l++)
				{
					sheets[l].tonest.Add(list2[0]);
					list2.RemoveAt(0);
					if (list2.Count <= 0)
					{
						break;
					}
				}
			}
			return list3;
		}

		/// <summary>
		/// Mutates one order repeatedly; changes accumulate and are not reset after a rejected try.
		/// A layout is kept only when it compares lower than the current sheet. Returns what the
		/// kept sheet could not place, or tonest unchanged if nothing improved.
		/// </summary>
		private List<SwRect> Improve(ref SwSheet s, List<SwRect> tonest, int timelimit, bool breakonimprove, out bool improved, bool lastsheet)
		{
			SwSheet swSheet = new SwSheet(s);
			swSheet.tonest.Clear();
			swSheet.tonest.AddRange(s.res);
			swSheet.tonest.AddRange(tonest);
			List<SwRect> list = new List<SwRect>(swSheet.tonest);
			// Starts from largest-first, which is the usual greedy order.
			list.Sort((SwRect a, SwRect b) => b.area.CompareTo(a.area));
			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();
			improved = false;
			while (stopwatch.ElapsedMilliseconds < timelimit)
			{
				Application.DoEvents();
				Mutate(list);
				swSheet.tonest = list;
				ActionNestSheet(swSheet, lastsheet);
				if (swSheet.CompareTo(s) < 0)
				{
					s = new SwSheet(swSheet);
					improved = true;
					if (breakonimprove)
					{
						break;
					}
				}
			}
			if (improved)
			{
				return s.CleanLists();
			}
			return tonest;
		}

		private List<SwRect> Improve2(ref SwSheet s, List<SwRect> tonest, out bool improved, bool lastsheet)
		{
			SwSheet swSheet = new SwSheet(s);
			swSheet.tonest.Clear();
			swSheet.tonest.AddRange(s.res);
			swSheet.tonest.AddRange(tonest);
			List<SwRect> tonest2 = new List<SwRect>(swSheet.tonest);
			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();
			improved = false;
			while (stopwatch.ElapsedMilliseconds < 1000)
			{
				Application.DoEvents();
				Mutate(tonest2);
				swSheet.tonest = tonest2;
				ActionNestSheet(swSheet, lastsheet);
				if (swSheet.CompareTo(s) < 0)
				{
					s = new SwSheet(swSheet);
					improved = true;
				}
			}
			if (improved)
			{
				return s.CleanLists();
			}
			return tonest;
		}

		private List<SwRect> Improve3(ref SwSheet s, List<SwRect> tonest, out bool improved, bool lastsheet)
		{
			SwSheet swSheet = new SwSheet(s);
			swSheet.tonest.Clear();
			swSheet.tonest.AddRange(s.res);
			swSheet.tonest.AddRange(tonest);
			List<SwRect> tonest2 = new List<SwRect>(swSheet.tonest);
			improved = false;
			swSheet.tonest = tonest2;
			ActionNestSheet(swSheet, lastsheet);
			// The mutation follows the only evaluation, so the reordered list is not scored here.
			Mutate(tonest2);
			FixPrio(tonest2);
			if (swSheet.CompareTo(s) < 0)
			{
				s = new SwSheet(swSheet);
				improved = true;
			}
			if (improved)
			{
				return s.CleanLists();
			}
			return tonest;
		}
	}
}
