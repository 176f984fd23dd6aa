/*
 * Packs rectangular parts onto stock sheets and reshuffles the packing order at random to raise
 * sheet utilisation. MultiNest expands each part by quantity, drops parts below the waste size or
 * shapes with no suction spot, lays the sheets out to the right of the drawing, and hands over to
 * PerformMultiNest2, which sorts by priority and area and calls NestPrio. NestPrio fills the
 * sheets greedily, reseeds them through ZoneInit, then loops Improve until no better result
 * appears within the time limit, plotting each new best set of sheets. ActionNestSheet places
 * parts in three passes (corner zone, left strip, anywhere) and shrinks the free-rectangle list
 * through SplitActions after each placement. All randomness comes from the shared rnd used by
 * Mutate, Cut and Swap.
 */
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
		/// <summary>
		/// Default-seeded source shared by Mutate, Cut and Swap, so two runs on the same input can
		/// end with different nests.
		/// </summary>
		private readonly Random rnd = new Random();

		/// <summary>
		/// Half of this value is added to free-rectangle and part positions before they are
		/// compared with the sheet's sht extents, and ValidCorner subtracts the full value from a
		/// part's size to get its cut extents.
		/// </summary>
		private double ToolDiameter = 1D;

		/// <summary>
		/// With Zone1Height, sets the bottom-left corner zone measured from sht; parts larger than
		/// it on both axes are kept for that corner.
		/// </summary>
		private double Zone1Width = 600D;

		private double Zone1Height = 600D;

		/// <summary>
		/// With WasteHeight, the minimum part size: MultiNest drops smaller parts, and ValidCorner
		/// rejects smaller placements right of the corner zone.
		/// </summary>
		private double WasteWidth = 200D;

		private double WasteHeight = 300D;

		/// <summary>
		/// Shape parts must start at least this far right of the sheet's left edge (see
		/// ValidCorner).
		/// </summary>
		private double Anti = 500D;

		/// <summary>
		/// Minutes of total search per NestPrio call; converted to milliseconds there.
		/// </summary>
		private int MaxRuntime = 3;

		/// <summary>
		/// Seconds the search may run without a new best before NestPrio stops; the timer restarts
		/// on each improvement.
		/// </summary>
		private int Timeout = 20;

		public string NestName = "";

		public string ISOFolder = "";

		public BNest()
		{
			// Settings come from the user (not shared) config section; any key that is missing
			// keeps the default written beside it.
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
		/// Picks one random edit of the part order with weights 80/20/20/5/5 out of 130: roll 0-79
		/// one Cut, 80-99 two Cuts, 100-119 one Swap, 120-124 two Swaps, 125-129 two Cuts and a
		/// Swap. Example: roll 103 gives a single Swap. Edits accumulate on the list passed in.
		/// </summary>
		private void Mutate(List<SwRect> tonest)
		{
			int oneCutLimit = 0 + 80;
			int twoCutsLimit = oneCutLimit + 20;
			int swapLimit = twoCutsLimit + 20;
			int twoSwapsLimit = swapLimit + 5;
			int totalWeight = twoSwapsLimit + 5;
			int roll = rnd.Next(totalWeight);
			if (roll < oneCutLimit)
			{
				Cut(tonest);
			}
			else if (roll < twoCutsLimit)
			{
				Cut(tonest);
				Cut(tonest);
			}
			else if (roll < swapLimit)
			{
				Swap(tonest);
			}
			else if (roll < twoSwapsLimit)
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
		/// Stable regrouping of the list into priority 0, then priority 1, then all other
		/// priorities (negative ones included), keeping the relative order within each group.
		/// </summary>
		private void FixPrio(List<SwRect> tonest)
		{
			List<SwRect> prio0Parts = new List<SwRect>();
			List<SwRect> prio1Parts = new List<SwRect>();
			List<SwRect> otherParts = new List<SwRect>();
			foreach (SwRect item in tonest)
			{
				if (item.prio == 0)
				{
					prio0Parts.Add(item);
				}
				else if (item.prio == 1)
				{
					prio1Parts.Add(item);
				}
				else
				{
					otherParts.Add(item);
				}
			}
			tonest.Clear();
			tonest.AddRange(prio0Parts);
			tonest.AddRange(prio1Parts);
			tonest.AddRange(otherParts);
		}

		/// <summary>
		/// Moves one random part to a random index among the remaining n-1 entries. Needs a
		/// non-empty list, since rnd.Next(0) yields 0 and indexing an empty list throws.
		/// </summary>
		private void Cut(List<SwRect> tonest)
		{
			int index = rnd.Next(tonest.Count);
			SwRect item = tonest[index];
			tonest.RemoveAt(index);
			tonest.Insert(rnd.Next(tonest.Count), item);
		}

		private void Swap(List<SwRect> tonest)
		{
			int index = rnd.Next(tonest.Count);
			int other = rnd.Next(tonest.Count);
			// Redraws the partner up to 20 times while it has the same size as the first pick,
			// because swapping two equal rectangles would leave the nest unchanged; after 20
			// misses the equal pair is kept.
			for (int i = 0; i < 20; i++)
			{
				if (RectEqual(tonest[index], tonest[other]))
				{
					other = rnd.Next(tonest.Count);
				}
			}
			if (index != other)
			{
				SwRect value = tonest[index];
				tonest[index] = tonest[other];
				tonest[other] = value;
			}
		}

		/// <summary>
		/// Same size within Calc tolerance, or transposed when either part may rotate. Example:
		/// 300x500 and a rotatable 500x300 count as equal.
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
		/// True when the part is larger than the corner zone on both axes as it stands, or after a
		/// rotation when rotation is allowed. Example with 600x600: 700x650 passes, a fixed 500x800
		/// fails, and a rotatable 650x700 passes directly.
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
		/// Like Zone1Valid, but the height only has to exceed WasteHeight. Example with defaults:
		/// 700x400 passes (700 &gt; 600, 400 &gt; 300), 700x250 fails.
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
		/// Nests the sheet's tonest list in its given order and returns the rightmost x reached by
		/// any placed part. Free space is a list of SwAction rectangles; after each placement
		/// SplitActions cuts the part out and drops pieces smaller than the smallest area (ma) or
		/// edge (mwh) of the parts not yet handled, since no remaining part could use them.
		/// </summary>
		private double ActionNestSheet(SwSheet tonest, bool addbottom = true)
		{
			Extents2d sheet = new Extents2d(tonest.sheet);
			// Placement fields are written to these new SwRect objects, which all end up in res.
			List<SwRect> parts = tonest.tonest.Select((SwRect r) => new SwRect(r)).ToList();
			double right = sheet.Left;
			LinkList<double> minarealist = new LinkList<double>();
			LinkList<double> minedgelist = new LinkList<double>();
			foreach (SwRect item in parts)
			{
				// Each part keeps its own node in both lists so it can be erased directly once
				// handled; after sorting, First is read as the smallest remaining area or edge.
				LinkListNode<double> ap = minarealist.AddLast(item.Width * item.Height);
				item.ap = ap;
				ap = (item.whp = minedgelist.AddLast(Math.Min(item.Width, item.Height)));
				item.placed = false;
			}
			minarealist.Sort();
			minedgelist.Sort();
			// Starts with one free rectangle covering the sheet. The bottom edge is registered
			// only when addbottom is true; Improve passes its lastsheet flag here.
			List<SwAction> actions = new List<SwAction> { new SwAction(sheet) };
			if (addbottom)
			{
				actions[0].AddBottom(sheet.Left, sheet.Right);
			}
			actions[0].AddLeft(sheet.Bottom, sheet.Top);
			double ma = 0.0;
			double mwh = 0.0;
			// Pass 1: the first part that fits the corner zone is placed there and the loop ends,
			// so the corner holds at most one part.
			foreach (SwRect part in parts)
			{
				SwCorner corner = FindBestCornerZone1(actions, part, tonest.sht);
				if (corner != null)
				{
					part.pos = corner.pos;
					if (corner.rot)
					{
						part.Rotated = !part.Rotated;
					}
					part.placed = true;
					if (part.pos.x + part.Width > right)
					{
						right = part.pos.x + part.Width;
					}
					minarealist.Erase(part.ap);
					minedgelist.Erase(part.whp);
					if (minarealist.First != null)
					{
						ma = minarealist.First.Data;
					}
					if (minedgelist.First != null)
					{
						mwh = minedgelist.First.Data;
					}
					SplitActions(ref actions, part.Extents, ma, mwh);
					break;
				}
			}
			// Removes the whole corner zone from free space whether pass 1 filled it or not, so
			// later passes cannot use it.
			Extents2d cornerZone = new Extents2d(sheet.Left, sheet.Bottom, sheet.Left + Zone1Width, sheet.Bottom + Zone1Height);
			SplitActions(ref actions, cornerZone, ma, mwh);
			// Pass 2: parts large enough for the left strip are placed against the sheet's left
			// edge.
			foreach (SwRect part in parts)
			{
				if (!part.placed)
				{
					SwCorner corner = FindBestCornerZone2(actions, part, tonest.sht);
					if (corner != null)
					{
						part.pos = corner.pos;
						if (corner.rot)
						{
							part.Rotated = !part.Rotated;
						}
						part.placed = true;
						if (part.pos.x + part.Width > right)
						{
							right = part.pos.x + part.Width;
						}
						minarealist.Erase(part.ap);
						minedgelist.Erase(part.whp);
						if (minarealist.First != null)
						{
							ma = minarealist.First.Data;
						}
						if (minedgelist.First != null)
						{
							mwh = minedgelist.First.Data;
						}
						SplitActions(ref actions, part.Extents, ma, mwh);
					}
				}
			}
			// Removes the full-height strip Zone1Width wide, so pass 3 only uses space to its
			// right.
			Extents2d leftStrip = new Extents2d(sheet.Left, sheet.Bottom, sheet.Left + Zone1Width, sheet.Top);
			SplitActions(ref actions, leftStrip, ma, mwh);
			// Pass 3: any part left over goes into the best corner anywhere else on the sheet.
			foreach (SwRect part in parts)
			{
				if (part.placed)
				{
					continue;
				}
				// The part is erased from the size lists before its search, so ma and mwh describe
				// only the parts after it. It is dropped even if it then fails to fit.
				minarealist.Erase(part.ap);
				minedgelist.Erase(part.whp);
				if (minarealist.First != null)
				{
					ma = minarealist.First.Data;
				}
				if (minedgelist.First != null)
				{
					mwh = minedgelist.First.Data;
				}
				SwCorner corner = FindBestCorner2(actions, part, ma, mwh, tonest.sht);
				if (corner != null)
				{
					part.pos = corner.pos;
					if (corner.rot)
					{
						part.Rotated = !part.Rotated;
					}
					part.placed = true;
					if (part.pos.x + part.Width > right)
					{
						right = part.pos.x + part.Width;
					}
					SplitActions(ref actions, part.Extents, ma, mwh);
				}
			}
			// res receives every copy, placed or not; the placed flag tells them apart.
			tonest.res = new List<SwRect>(parts);
			tonest.Util = -1.0;
			return right;
		}

		/// <summary>
		/// Returns the lowest corner by SwCorner.CompareTo among free rectangles that fit the part,
		/// upright or rotated when allowed. swAction and swAction2 keep the last rectangle that
		/// fitted, so a later rectangle that is too small makes the loop query that earlier one
		/// again. The 1e-6 slack accepts exact fits despite rounding.
		/// </summary>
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

		/// <summary>
		/// Same search, but only for parts Zone1Valid accepts and only in free rectangles whose
		/// bottom-left, shifted by half the tool diameter, matches sht's bottom-left. Each corner
		/// must also pass ValidCorner. ma and mwh are passed as 0 here.
		/// </summary>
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

		/// <summary>
		/// Only the left coordinate is matched, so a strip part may sit at any height along sht's
		/// left edge.
		/// </summary>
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
		/// Tests a trial copy of the part at the corner, rotated when c.rot is set. Its cut extents
		/// are moved in by half the tool diameter: with tool 1, pos.x 0 and width 700, left is 0.5
		/// and right 699.5. Shape parts must start at least Anti from sht.Left. A part reaching
		/// into the corner zone must sit exactly at the corner and cover the whole zone. A part in
		/// the left strip must touch sht.Left and reach zoneRight. Any other part must be at least
		/// WasteWidth by WasteHeight.
		/// </summary>
		private bool ValidCorner(SwCorner c, SwRect bb, Extents2d sht)
		{
			SwRect swRect = new SwRect(bb);
			swRect.pos = c.pos;
			if (c.rot)
			{
				swRect.Rotated = !swRect.Rotated;
			}
			double left = swRect.pos.x + ToolDiameter * 0.5;
			double bottom = swRect.pos.y + ToolDiameter * 0.5;
			double right = left + swRect.Width - ToolDiameter;
			double top = bottom + swRect.Height - ToolDiameter;
			double width = right - left;
			double height = top - bottom;
			double zoneRight = sht.Left + Zone1Width;
			double zoneTop = sht.Bottom + Zone1Height;
			if (bb.IsShape && left < sht.Left + Anti)
			{
				return false;
			}
			if (left < zoneRight && bottom < zoneTop)
			{
				if (!Calc.Equals(left, sht.Left) || !Calc.Equals(bottom, sht.Bottom) || right < zoneRight || top < zoneTop)
				{
					return false;
				}
			}
			else if (left < zoneRight)
			{
				if (!Calc.Equals(left, sht.Left) || right < zoneRight)
				{
					return false;
				}
			}
			else if (width < WasteWidth || height < WasteHeight)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Replaces the free-rectangle list with one cut around bb. Rectangles clear of bb are
		/// kept, with their intervals updated, if they are still large enough. Overlapping ones are
		/// split, and pieces below minarea or minwh are discarded. A piece is then kept only if no
		/// kept rectangle and no earlier piece contains it, so nested duplicates do not pile up.
		/// </summary>
		private void SplitActions(ref List<SwAction> action, Extents2d bb, double minarea, double minwh)
		{
			List<SwAction> pieces = new List<SwAction>();
			List<SwAction> kept = new List<SwAction>();
			for (int i = 0; i < action.Count; i++)
			{
				SwAction swAction = action[i];
				if (!swAction.Overlaps(bb, 1E-06))
				{
					if (!(swAction.Area < minarea) && !(swAction.Width < minwh) && !(swAction.Height < minwh))
					{
						swAction.UpdateIntervals(bb);
						kept.Add(swAction);
					}
					continue;
				}
				foreach (SwAction item in swAction.Split(bb))
				{
					if (item.Area >= minarea && item.Width >= minwh && item.Height >= minwh)
					{
						pieces.Add(item);
					}
				}
			}
			// Both lists are sorted largest first so the inner scan can stop at the first kept
			// rectangle smaller than the piece, which cannot contain it. count fixes the scan to
			// the rectangles kept before any piece is added.
			kept.Sort((SwAction a, SwAction b) => b.Area.CompareTo(a.Area));
			pieces.Sort((SwAction a, SwAction b) => b.Area.CompareTo(a.Area));
			int count = kept.Count;
			for (int j = 0; j < pieces.Count; j++)
			{
				SwAction piece = pieces[j];
				bool contained = false;
				for (int k = 0; k < count; k++)
				{
					SwAction keptAction = kept[k];
					if (keptAction.Area < piece.Area)
					{
						break;
					}
					if (keptAction.Contains(piece, 1E-06))
					{
						contained = true;
						break;
					}
				}
				if (!contained)
				{
					// Earlier pieces are at least as large, so only they can contain this one.
					for (int prev = j - 1; prev >= 0; prev--)
					{
						SwAction earlier = pieces[prev];
						if (earlier.Contains(piece, 1E-06))
						{
							contained = true;
							break;
						}
					}
				}
				if (!contained)
				{
					kept.Add(piece);
				}
			}
			action = kept;
		}

		/// <summary>
		/// Entry point. Builds one SwRect per unit, sizes the sheet pool, runs the nest, and
		/// appends counts, utilisation and elapsed time to log. thickness, sheetnames and lowes are
		/// indexed in step with sheets.
		/// </summary>
		internal void MultiNest(List<SwRect> parts, List<Extents2d> sheets, ref string log, List<double> thickness, List<string> sheetnames, List<bool> lowes)
		{
			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();
			double partArea = 0.0;
			List<SwRect> toNest = new List<SwRect>();
			List<SwRect> fillers = new List<SwRect>();
			int nextId = 0;
			int partCount = 0;
			int excludedCount = 0;
			List<SwRect> excluded = new List<SwRect>();
			foreach (SwRect part in parts)
			{
				Extents2d extents = part.bb;
				partCount += part.qty;
				// Excludes a part that is under WasteWidth by WasteHeight as it stands and cannot
				// rotate or is also too small rotated. Example with 200x300: 250x250 is excluded,
				// a rotatable 350x250 stays because rotated it is 250x350.
				if ((extents.Width < WasteWidth || extents.Height < WasteHeight) && (!part.AllowRotate || extents.Width < WasteHeight || extents.Height < WasteWidth))
				{
					excludedCount += part.qty;
					excluded.Add(part);
					continue;
				}
				// Unpaired shape parts also need a spot for the suction box (see SuctionOk).
				if (part.IsShape && !part.IsPaired && !SuctionOk(part.pl, out var _))
				{
					excludedCount += part.qty;
					excluded.Add(part);
					continue;
				}
				double area = part.area;
				for (int i = 0; i < part.qty; i++)
				{
					// Every unit becomes its own rectangle with quantity 1 and a fresh id from
					// nextId.
					SwRect swRect = new SwRect(part.OrderNr, part.OrderId, part.Rack, part.pl, extents, part.AllowRotate, area, nextId++, 1, part.prio);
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
					partArea += part.area;
					toNest.Add(swRect);
				}
			}
			// partCount includes excluded parts, so when everything is excluded nesting still runs
			// with an empty list.
			if (partCount <= 0)
			{
				return;
			}
			log = log + "Num of parts to nest: " + partCount.ToString() + "\n";
			log = log + "Num of parts excluded due minWH/minArea limits (280x0mm): " + excludedCount.ToString() + "\n";
			foreach (SwRect item in excluded)
			{
				log = log + "\tOrder: " + item.OrderId + " " + item.OrderNr + " " + item.Rack + " x" + item.qty + "\n";
			}
			// New sheets are placed left to right, each 100 units right of everything drawn so far
			// and level with its bottom.
			Extents2d drawn = new Extents2d();
			foreach (Entity entity in CoreAPI.CurrentDrawing.ModelSpace.Data.Entities)
			{
				drawn.Append(entity.Extents);
			}
			List<SwSheet> nestSheets = new List<SwSheet>();
			double sheetArea = 0.0;
			for (int i = 0; i < sheets.Count; i++)
			{
				Extents2d placedSheet = sheets[i];
				placedSheet.Translate(drawn.Right + 100.0, drawn.Bottom);
				drawn.Append(placedSheet);
				sheetArea += placedSheet.Area;
				Extents2d usable = new Extents2d(placedSheet);
				usable.Offset(ToolDiameter * 0.5);
				nestSheets.Add(new SwSheet(new List<SwRect>(), usable, placedSheet, placedSheet.Area, ToolDiameter, NestName, nestSheets.Count + 1, thickness[i], sheetnames[i], lowes[i]));
			}
			// Adds copies of the last sheet until sheet area reaches ten times the part area.
			// Example: part area 1,000,000 and one 3,000,000 sheet need three copies (12,000,000).
			// Needs at least one sheet once any part is to be nested.
			while (sheetArea < partArea * 10.0)
			{
				Extents2d copySheet = new Extents2d(sheets[sheets.Count - 1]);
				copySheet.Translate(drawn.Right + 100.0, drawn.Bottom);
				drawn.Append(copySheet);
				sheetArea += copySheet.Area;
				Extents2d copyUsable = new Extents2d(copySheet);
				copyUsable.Offset(ToolDiameter * 0.5);
				nestSheets.Add(new SwSheet(new List<SwRect>(), copyUsable, copySheet, copySheet.Area, ToolDiameter, NestName, nestSheets.Count + 1, thickness[sheets.Count - 1], sheetnames[sheets.Count - 1], lowes[sheets.Count - 1]));
			}
			List<SwSheet> nested = PerformMultiNest2(toNest, fillers, nestSheets);
			// PerformMultiNest2 returns null when there was nothing to nest.
			if (nested == null)
			{
				nested = new List<SwSheet>();
			}
			int nestedCount = 0;
			double util = 0.0;
			// Utilisation is the Util of each sheet but the last, plus the last sheet's UtilBox,
			// divided by the sheet count. Example: 0.8 and 0.9 plus a last UtilBox of 0.5 give
			// 0.733.
			for (int j = 0; j < nested.Count; j++)
			{
				nested[j].Util = -1.0;
				nestedCount += nested[j].CountNested;
				if (j < nested.Count - 1)
				{
					util += nested[j].Util;
				}
			}
			if (nested.Count > 0)
			{
				util += nested[nested.Count - 1].UtilBox;
				util /= (double)nested.Count;
			}
			log = log + "Num of parts nested: " + nestedCount.ToString() + "\n";
			log = log + "Num of sheets used: " + nested.Count.ToString() + "\n";
			log = log + "Utility: " + Format.RealToString(util * 100.0, 2, true) + "%\n";
			log = log + "Nest time: " + Format.SecondsToString((double)stopwatch.ElapsedMilliseconds * 0.001) + "\n";
		}

		/// <summary>
		/// Scans a 50 by 50 grid of positions for a SuctionSafeX by SuctionSafeY box inside the
		/// polygon's bounding box, starting SuctionZero in from the left. Columns run outermost, so
		/// the leftmost fitting column wins. On success q is that box's x offset from Left plus
		/// SuctionZero; on failure q stays 0.
		/// </summary>
		public static bool SuctionOk(Poly2d pl, out double q)
		{
			q = 0.0;
			int steps = 50;
			Extents2d extents = pl.Extents;
			double stepX = (extents.Width - BCut.SuctionSafeX - BCut.SuctionZero) / (double)steps;
			double stepY = (extents.Height - BCut.SuctionSafeY) / (double)steps;
			for (int i = 0; i < steps; i++)
			{
				for (int j = 0; j < steps; j++)
				{
					Point2d point2d = new Point2d(extents.Left + BCut.SuctionZero + (double)i * stepX, extents.Bottom + (double)j * stepY);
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

		/// <summary>
		/// Only the four box corners are tested against pl, and the first corner outside ends the
		/// check.
		/// </summary>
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
			// Returns null for empty input; MultiNest treats that as no sheets used.
			if (parts.Count <= 0 && fillers.Count <= 0)
			{
				return null;
			}
			List<List<SwRect>> prioGroups = new List<List<SwRect>>();
			// Sorts in place by ascending priority, then by descending area, so large parts of the
			// first priority lead; prioGroups collects runs of equal priority from that order,
			// while NestPrio receives the whole sorted list starting before sheet 0.
			parts.Sort((SwRect a, SwRect b) => (a.prio != b.prio) ? a.prio.CompareTo(b.prio) : b.area.CompareTo(a.area));
			int lastPrio = -999;
			foreach (SwRect part in parts)
			{
				if (part.prio != lastPrio)
				{
					prioGroups.Add(new List<SwRect>());
				}
				prioGroups[prioGroups.Count - 1].Add(part);
				lastPrio = part.prio;
			}
			int lastsheet = -1;
			return NestPrio(parts, ref lastsheet, sheets, Timeout, MaxRuntime);
		}

		/// <summary>
		/// Priority-by-priority form of NestPrio: each group is first offered to the sheets already
		/// filled through Improve3, then nested greedily and improved on fresh sheets, and
		/// lastsheet moves past the sheets used before the next group.
		/// </summary>
		private List<SwSheet> NestPrioNew(List<List<SwRect>> prios, ref int lastsheet, List<SwSheet> sheets, int timelimit, int maxruntime)
		{
			timelimit *= 1000;
			maxruntime *= 60000;
			List<LinkListNode<Entity>> label = new List<LinkListNode<Entity>>();
			List<SwSheet> best = new List<SwSheet>();
			bool zoomed = false;
			for (int prio = 0; prio < prios.Count; prio++)
			{
				Stopwatch stopwatch = new Stopwatch();
				stopwatch.Start();
				if (CoreAPI.IsEscapeDown())
				{
					break;
				}
				List<SwRect> rest = prios[prio];
				for (int i = 0; i <= lastsheet; i++)
				{
					SwSheet sheet = sheets[i];
					rest = Improve3(ref sheet, rest, out var _, lastsheet: false);
					sheets[i] = sheet;
				}
				List<SwRect> prioParts = new List<SwRect>(rest);
				int lastUsed = -1;
				Stopwatch stopwatch2 = new Stopwatch();
				stopwatch2.Start();
				for (int j = lastsheet + 1; j < sheets.Count; j++)
				{
					sheets[j].tonest = new List<SwRect>(rest);
					ActionNestSheet(sheets[j]);
					rest = sheets[j].CleanLists();
					if (rest.Count <= 0)
					{
						lastUsed = j;
						break;
					}
				}
				// The greedy time per sheet gives each Improve call a budget of 20 times that, at
				// least 20 ms.
				double msPerSheet = (double)stopwatch2.ElapsedMilliseconds / (double)(lastUsed - lastsheet);
				if (msPerSheet < 1.0)
				{
					msPerSheet = 1.0;
				}
				int budget = (int)(msPerSheet * 20.0);
				while (true)
				{
					rest = ZoneInit(prioParts, sheets, lastsheet, lastUsed);
					for (int k = lastsheet + 1; k <= lastUsed; k++)
					{
						sheets[k].tonest.AddRange(rest);
						ActionNestSheet(sheets[k]);
						rest = sheets[k].CleanLists();
					}
					if (rest.Count <= 0)
					{
						break;
					}
					lastUsed++;
				}
				int iteration = 0;
				stopwatch2.Restart();
				double bestUtil = 0.0;
				while (stopwatch2.ElapsedMilliseconds <= timelimit && stopwatch.ElapsedMilliseconds <= maxruntime)
				{
					iteration++;
					if (CoreAPI.IsEscapeDown())
					{
						break;
					}
					Application.DoEvents();
					List<SwRect> left = new List<SwRect>(sheets[lastUsed].tonest);
					bool anyImproved = false;
					for (int l = lastsheet + 1; l < lastUsed; l++)
					{
						SwSheet sheet = sheets[l];
						left = Improve(ref sheet, left, budget, breakonimprove: true, out var improved, lastsheet: false);
						sheets[l] = sheet;
						if (improved)
						{
							anyImproved = true;
						}
						if (left.Count == 0)
						{
							sheets[lastUsed].Clear();
							lastUsed--;
							break;
						}
					}
					if (left.Count > 0)
					{
						if (!anyImproved)
						{
							SwSheet swSheet = sheets[lastUsed];
							Improve(ref swSheet, new List<SwRect>(), budget, breakonimprove: false, out var improved2, lastsheet: true);
							if (improved2)
							{
								sheets[lastUsed] = swSheet;
							}
						}
						else
						{
							do
							{
								sheets[lastUsed].Clear();
								SwSheet sheet = sheets[lastUsed];
								left.Sort((SwRect a, SwRect b) => b.area.CompareTo(a.area));
								left = Improve(ref sheet, left, budget * 2, breakonimprove: false, out var _, lastsheet: true);
								sheets[lastUsed] = sheet;
								if (left.Count > 0)
								{
									lastUsed++;
								}
							}
							while (left.Count > 0);
						}
					}
					int nestedCount = 0;
					double util = 0.0;
					for (int m = 0; m <= lastUsed; m++)
					{
						sheets[m].Util = -1.0;
						// Sums the sheets before the last, or the only sheet when just one is in
						// use.
						if (m < lastUsed || lastUsed == 0)
						{
							nestedCount += sheets[m].CountNested;
							util += sheets[m].Util;
						}
					}
					if (lastUsed > 0)
					{
						util /= (double)lastUsed;
					}
					double timeLeft = (double)(timelimit - stopwatch2.ElapsedMilliseconds) * 0.001;
					if (util > bestUtil)
					{
						bestUtil = util;
						for (int n = 0; n < best.Count; n++)
						{
							best[n].Clear();
							best[n].Plot(last: false);
						}
						best.Clear();
						for (int s = 0; s <= lastUsed; s++)
						{
							best.Add(new SwSheet(sheets[s]));
						}
						for (int t = 0; t < best.Count; t++)
						{
							best[t].Plot(t == best.Count - 1);
						}
						CoreAPI.CurrentDrawing.EraseEntities(label);
						label.Clear();
						label.Add(CadAPI.AddText(NestName + " " + Format.RealToString(bestUtil * 100.0, 3, true) + "%", new Point2d(sheets[0].sheet.Left, sheets[0].sheet.Top + 300.0), sheets[0].sheet.Height * 0.3));
						if (!zoomed)
						{
							zoomed = true;
							DirectDrawUtil.ZoomExtents(CoreAPI.CurrentDrawing);
						}
						CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
						stopwatch2.Restart();
					}
					CoreAPI.TemporaryInfoText = "Iteration: " + iteration + " Nested parts: " + Format.RealToString(bestUtil * 100.0, 3, true) + "% Time left: " + Format.SecondsToString(timeLeft) + " Total time: " + Format.SecondsToString((double)stopwatch.ElapsedMilliseconds * 0.001);
				}
				lastsheet = lastUsed;
			}
			return best;
		}

		/// <summary>
		/// Runs the full search on sheets after lastsheet and returns copies of the best set found;
		/// lastsheet comes back as the last sheet in use. The time limit arrives in seconds and the
		/// total runtime in minutes.
		/// </summary>
		private List<SwSheet> NestPrio(List<SwRect> tonest, ref int lastsheet, List<SwSheet> sheets, int timelimit, int maxruntime)
		{
			timelimit *= 1000;
			maxruntime *= 60000;
			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();
			List<SwRect> allParts = new List<SwRect>(tonest);
			int lastUsed = -1;
			Stopwatch stopwatch2 = new Stopwatch();
			stopwatch2.Start();
			// Greedy pass: leftovers of each sheet flow to the next until nothing remains. If they
			// never run out, every sheet counts as used.
			for (int i = lastsheet + 1; i < sheets.Count; i++)
			{
				sheets[i].tonest = new List<SwRect>(tonest);
				ActionNestSheet(sheets[i]);
				tonest = sheets[i].CleanLists();
				if (tonest.Count <= 0)
				{
					lastUsed = i;
					break;
				}
			}
			if (lastUsed < 0)
			{
				lastUsed = sheets.Count - 1;
			}
			// Budget per Improve call is 20 times the greedy time per sheet, at least 20 ms.
			// Example: 30 ms over three sheets gives 10 ms each and a 200 ms budget.
			double msPerSheet = (double)stopwatch2.ElapsedMilliseconds / (double)(lastUsed - lastsheet);
			if (msPerSheet < 1.0)
			{
				msPerSheet = 1.0;
			}
			int budget = (int)(msPerSheet * 20.0);
			// Large parts are spread round-robin over the sheets, and the rest are renested. Any
			// leftovers add one more sheet and the loop repeats while sheets remain.
			while (true)
			{
				// ZoneInit empties the sheets and deals out the large parts; the remaining parts
				// are appended to each sheet in turn, with each sheet's leftovers passed on.
				tonest = ZoneInit(allParts, sheets, lastsheet, lastUsed);
				for (int j = lastsheet + 1; j <= lastUsed; j++)
				{
					sheets[j].tonest.AddRange(tonest);
					ActionNestSheet(sheets[j]);
					tonest = sheets[j].CleanLists();
				}
				if (tonest.Count <= 0 || lastUsed >= sheets.Count - 1)
				{
					break;
				}
				lastUsed++;
			}
			DirectDrawUtil.ZoomExtents(CoreAPI.CurrentDrawing);
			CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
			List<LinkListNode<Entity>> label = new List<LinkListNode<Entity>>();
			int iteration = 0;
			stopwatch2.Restart();
			double bestUtil = 0.0;
			List<SwSheet> best = new List<SwSheet>();
			int maxSheet = 0;
			bool zoomed = false;
			// Ends when the time limit passes without a new best, the total runtime runs out, or
			// Esc is held; DoEvents keeps the window responsive.
			while (stopwatch2.ElapsedMilliseconds <= timelimit && stopwatch.ElapsedMilliseconds <= maxruntime)
			{
				iteration++;
				if (CoreAPI.IsEscapeDown())
				{
					break;
				}
				Application.DoEvents();
				// The parts on the last sheet are offered to the earlier sheets, each getting one
				// budgeted Improve that stops at its first gain; what it cannot take moves to the
				// next. If nothing is left, the last sheet is cleared and dropped.
				List<SwRect> left = new List<SwRect>(sheets[lastUsed].tonest);
				bool anyImproved = false;
				for (int k = lastsheet + 1; k < lastUsed; k++)
				{
					SwSheet sheet = sheets[k];
					left = Improve(ref sheet, left, budget, breakonimprove: true, out var improved, lastsheet: false);
					sheets[k] = sheet;
					if (improved)
					{
						anyImproved = true;
					}
					if (left.Count == 0)
					{
						sheets[lastUsed].Clear();
						lastUsed--;
						break;
					}
				}
				if (left.Count > 0)
				{
					// When no earlier sheet improved, only the last sheet is reshuffled with no
					// new parts.
					if (!anyImproved)
					{
						SwSheet swSheet = sheets[lastUsed];
						Improve(ref swSheet, new List<SwRect>(), budget, breakonimprove: false, out var improved2, lastsheet: true);
						if (improved2)
						{
							sheets[lastUsed] = swSheet;
						}
					}
					else
					{
						// Otherwise the last sheet is rebuilt from the leftovers, largest first,
						// with twice the budget, spilling onto further sheets while any remain.
						do
						{
							sheets[lastUsed].Clear();
							SwSheet sheet = sheets[lastUsed];
							left.Sort((SwRect a, SwRect b) => b.area.CompareTo(a.area));
							left = Improve(ref sheet, left, budget * 2, breakonimprove: false, out var _, lastsheet: true);
							sheets[lastUsed] = sheet;
							if (left.Count > 0 && lastUsed < sheets.Count - 1)
							{
								lastUsed++;
							}
							else
							{
								break;
							}
						}
						while (left.Count > 0);
					}
				}
				int nestedCount = 0;
				double util = 0.0;
				// Scored as in MultiNest: the full sheets' Util plus the last sheet's UtilBox,
				// averaged over the sheets in use. Example: Util 0.8 and last UtilBox 0.6 over two
				// sheets give 0.7.
				for (int l = lastsheet + 1; l <= lastUsed; l++)
				{
					sheets[l].Util = -1.0;
					nestedCount += sheets[l].CountNested;
					if (l < lastUsed)
					{
						util += sheets[l].Util;
					}
				}
				util += sheets[lastUsed].UtilBox;
				util /= (double)(lastUsed - lastsheet);
				double timeLeft = (double)(timelimit - stopwatch2.ElapsedMilliseconds) * 0.001;
				// Only a strict gain replaces the best: old plots are cleared, copies of the
				// current sheets are stored and plotted, and the percentage label is redrawn 300
				// units above the first sheet at 0.3 of its height. The view zooms only the first
				// time, and stopwatch2 restarts.
				if (util > bestUtil)
				{
					maxSheet = nestedCount;
					bestUtil = util;
					for (int m = 0; m < best.Count; m++)
					{
						best[m].Clear();
						best[m].Plot(last: false);
					}
					best.Clear();
					for (int n = lastsheet + 1; n <= lastUsed; n++)
					{
						best.Add(new SwSheet(sheets[n]));
					}
					for (int t = 0; t < best.Count; t++)
					{
						best[t].Plot(t == best.Count - 1);
					}
					CoreAPI.CurrentDrawing.EraseEntities(label);
					label.Clear();
					label.Add(CadAPI.AddText(NestName + " " + Format.RealToString(bestUtil * 100.0, 3, true) + "%", new Point2d(sheets[0].sheet.Left, sheets[0].sheet.Top + 300.0), sheets[0].sheet.Height * 0.3));
					if (!zoomed)
					{
						zoomed = true;
						DirectDrawUtil.ZoomExtents(CoreAPI.CurrentDrawing);
					}
					CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
					stopwatch2.Restart();
				}
				CoreAPI.TemporaryInfoText = "Iteration: " + iteration + " Max sheet: " + maxSheet + " Sheets: " + best.Count + " Nested parts: " + Format.RealToString(bestUtil * 100.0, 3, true) + "% Time left: " + Format.SecondsToString(timeLeft) + " Total time: " + Format.SecondsToString((double)stopwatch.ElapsedMilliseconds * 0.001);
			}
			stopwatch.Stop();
			CoreAPI.TemporaryInfoText = "COMPLETED! Max sheet:" + maxSheet + " Sheets: " + best.Count + " Nested parts: " + Format.RealToString(bestUtil * 100.0, 3, true) + " Total time: " + Format.SecondsToString((double)stopwatch.ElapsedMilliseconds * 0.001);
			lastsheet = lastUsed;
			return best;
		}

		/// <summary>
		/// Splits the parts into corner parts (larger than the zone on both axes), strip parts
		/// (wider than Zone1Width and taller than WasteHeight) and the rest. It clears sheets
		/// lastsheet+1 through endsheet and deals corner parts, then strip parts, round-robin from
		/// the first of them. Example: five corner parts on three sheets give 2, 2, 1. The range
		/// must be non-empty whenever large parts exist, since dealing ends only when the lists are
		/// drained.
		/// </summary>
		private List<SwRect> ZoneInit(List<SwRect> tonest, List<SwSheet> sheets, int lastsheet, int endsheet)
		{
			List<SwRect> cornerParts = new List<SwRect>();
			List<SwRect> stripParts = new List<SwRect>();
			List<SwRect> rest = new List<SwRect>();
			for (int i = 0; i < tonest.Count; i++)
			{
				SwRect swRect = tonest[i];
				if ((swRect.Width > Zone1Width && swRect.Height > Zone1Height) || (swRect.AllowRotate && swRect.Height > Zone1Width && swRect.Width > Zone1Height))
				{
					cornerParts.Add(swRect);
				}
				else if ((swRect.Width > Zone1Width && swRect.Height > WasteHeight) || (swRect.AllowRotate && swRect.Height > Zone1Width && swRect.Width > WasteHeight))
				{
					stripParts.Add(swRect);
				}
				else
				{
					rest.Add(swRect);
				}
			}
			for (int j = lastsheet + 1; j <= endsheet; j++)
			{
				sheets[j].Clear();
			}
			while (cornerParts.Count > 0)
			{
				for (int k = lastsheet + 1; k <= endsheet; k++)
				{
					sheets[k].tonest.Add(cornerParts[0]);
					cornerParts.RemoveAt(0);
					if (cornerParts.Count <= 0)
					{
						break;
					}
				}
			}
			while (stripParts.Count > 0)
			{
				for (int l = lastsheet + 1; l <= endsheet; l++)
				{
					sheets[l].tonest.Add(stripParts[0]);
					stripParts.RemoveAt(0);
					if (stripParts.Count <= 0)
					{
						break;
					}
				}
			}
			return rest;
		}

		/// <summary>
		/// Merges the sheet's res with the new parts, sorts them largest first, then repeatedly
		/// mutates that order and renests a trial copy until timelimit ms pass. Edits build on each
		/// other rather than restarting from the best. A trial replaces s when SwSheet.CompareTo
		/// ranks it ahead. Returns s's CleanLists after any gain, otherwise the tonest passed in.
		/// </summary>
		private List<SwRect> Improve(ref SwSheet s, List<SwRect> tonest, int timelimit, bool breakonimprove, out bool improved, bool lastsheet)
		{
			SwSheet swSheet = new SwSheet(s);
			swSheet.tonest.Clear();
			swSheet.tonest.AddRange(s.res);
			swSheet.tonest.AddRange(tonest);
			List<SwRect> order = new List<SwRect>(swSheet.tonest);
			order.Sort((SwRect a, SwRect b) => b.area.CompareTo(a.area));
			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();
			improved = false;
			while (stopwatch.ElapsedMilliseconds < timelimit)
			{
				Application.DoEvents();
				Mutate(order);
				swSheet.tonest = order;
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

		/// <summary>
		/// Same search with a fixed one-second budget, no early exit and the merged order left
		/// unsorted.
		/// </summary>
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

		/// <summary>
		/// One attempt only: the merged list is nested in its current order. Mutate and FixPrio
		/// then reorder tonest2, the list carried by the trial sheet, after the placement has
		/// already been scored.
		/// </summary>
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
