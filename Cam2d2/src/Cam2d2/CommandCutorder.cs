/*
 * Creates and edits cut orders, which are ordered lists of part entities in the current drawing,
 * each node optionally holding a rapid path from the previous part's cut end to its own cut start.
 * Execute gathers the drawing's sheets and asks the user for an existing order or a set of parts.
 * New parts become one order per sheet, parts merged into the first sheet's order, or a single
 * order. A chosen or single new order goes to ApplyCommand, whose dialog loop dispatches resort,
 * rapid, detach, zero-point and tip-up actions. Edits pass through ReplaceEntity, which copies an
 * existing order once and swaps the copy into its drawing node, so the fields cutorder, node and
 * replaced must change together. The static CreateCutorder, CreateCutorderRaw and GetLastSorter
 * build orders or sorters without the dialog.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;

using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;

namespace Cam2d2
{
	/// <summary>
	/// Serves as a user command through GetCommandInfo and Execute, and offers an options entry
	/// through CommandOption; one instance keeps its state across a whole ApplyCommand dialog
	/// session.
	/// </summary>
	public class CommandCutorder : IUserCommand, IUserCommandOption
	{
		/// <summary>
		/// True when cutorder is already the object held by node, either a fresh order or a copy
		/// made by ReplaceEntity, so further edits must not copy it again.
		/// </summary>
		private bool replaced;
		/// <summary>
		/// Drawing node whose data is cutorder; ReplaceEntity swaps a copy into it, and
		/// ApplyCommand erases it when the order ends up empty.
		/// </summary>
		private LinkListNode<Entity> node;
		/// <summary>
		/// The order being edited; ReplaceEntity and AddCuttings assign a new object here, so
		/// anything holding the old reference must re-read this field.
		/// </summary>
		public EntityCutOrder cutorder;
		/// <summary>
		/// Material and machine filled by Execute and ApplyCommand; the machine name forms the
		/// config section names, and its sheet and zero-corner settings drive SelectZeroPoint.
		/// </summary>
		private Material2 mat;
		private Machine2 mac;
        /// <summary>
        /// Copied from the dialog's checkbox on each pass and passed as the last Sort argument by
        /// Resort, AddCuttings and AddCutorder.
        /// </summary>
        private bool tooloptimization;

		/// <summary>
		/// shortkey is passed by ref and left unchanged.
		/// </summary>
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.Order;
			unique_id = ad.ajm.snz();
		}

		/// <summary>
		/// Sheet entities gathered by Execute (sorted there when there are several);
		/// SelectZeroPoint searches this list, so before Execute runs it is empty.
		/// </summary>
		private List<EntitySheet> sheets = new List<EntitySheet>();

		/// <summary>
		/// Returns true with either cutorder set and parts null, or cutorder null and parts holding
		/// the selection; returns false when nothing usable was chosen.
		/// </summary>
		private bool GetCutOrderOrParts(out LinkListNode<Entity> cutorder, out List<LinkListNode<Entity>> parts)
		{
			string deftext = null;
			
			List<LinkListNode<Entity>> oldorders = new List<LinkListNode<Entity>>();
			// Existing orders serve twice: a lone one becomes the default answer, and all of them
			// exclude their parts in the filter below.
			CoreAPI.TraverseEntities(delegate(LinkListNode<Entity> e)
			{
				if (e.Data is EntityCutOrder)
				{
					oldorders.Add(e);
				}
			});
			if (oldorders.Count == 1)
			{
				deftext = LTF.ExistingCutOrder;
			}

			cutorder = null;
			parts = new List<LinkListNode<Entity>>();
			// Counts the parts the filter accepts that have at least one operation; a selection
			// with no such part is refused at the end.
			int opcnt = 0;
			InputSelect inpsel = new InputSelect(LTF.SelectCutOrderOrParts, deftext, InputSelectStyle.UseExisting);
			// Accepts any cut order; rejects non-parts and every part already listed as a node or
			// an associated part of an existing order.
			inpsel.Filter += delegate(Entity ent)
			{
				if (ent is EntityCutOrder)
				{
					return true;	// take all cut orders
				}

				if (!(ent is EntityPart))
				{
					return false;
				}

				foreach (LinkListNode<Entity> en in oldorders)
				{
					var co = en.Data as EntityCutOrder;
					foreach (CutOrderNode n in co.Nodes)
					{
						if (n.Part == ent)
						{
							return false;
						}
					}
					if (co.AssociatedParts.Contains(ent.Guid))
					{
						return false;
					}
				}
				if (((EntityPart)ent).Part.OperationsCount > 0)
				{
					opcnt++;
				}
				return true;
			};

			InputResult res = inpsel.Activate();
			// This runs before the result check, so an empty selection with exactly one existing
			// order yields that order whatever the input result was.
			if (inpsel.SelectedEntites.Count <= 0 && oldorders.Count == 1)
			{
				parts = null;
				cutorder = oldorders[0];
				return true;
			}

			if (res != InputResult.OK)
			{
				return false;
			}
			if (inpsel.SelectedEntites.Count <= 0)
			{
				return false;
			}

			// The first cut order in the selection wins, and any parts collected before it are
			// dropped.
			foreach (LinkListNode<Entity> node in inpsel.SelectedEntites)
			{
				if (node.Data is EntityCutOrder)
				{
					cutorder = node;
					parts = null;
					return true;
				}
				parts.Add(node);
			}

			if (opcnt <= 0)
			{
				return false;
			}

			return true;
		}


		public void Execute()
		{
			if (!CoreAPI.IgnoreSystemLocks(ad.ajm.ksa()))
			{
				return;
			}

			// The machine is needed below for config section names and for SelectZeroPoint.
			if (!CamAPI.GetMatMac(out mat, out mac))
			{
				return;
			}
			// Rebuilt on each run so sheets from an earlier run are not reused.
			sheets = new List<EntitySheet>();
			CoreAPI.TraverseEntities(delegate(LinkListNode<Entity> e)
			{
				if (e.Data is EntitySheet)
				{
					sheets.Add(e.Data as EntitySheet);
				}
			});

			// An existing order picked by the user must be copied before its first edit.
			replaced = false;
			LinkListNode<Entity> cutorder;
			List<LinkListNode<Entity>> parts;
			if (!GetCutOrderOrParts(out cutorder, out parts))
			{
				return;
			}

			CoreAPI.EchoLine(ad.ajm.dkb());

			// New parts were selected, so orders must be built from them.
			if (cutorder == null)
			{
                // The stored sort index defaults to 0, which picks the closest-first sorter.
                int sortmethod = 0;
                using (UserConfig config = new UserConfig(ad.ajm.hcs() + mac.Name, false, false))
                {
                    sortmethod = config.Int(ad.ajm.hud(), 0);
                }
                // Read from the same config section that CommandOption edits, defaulting to true.
                bool combine = false;
                using (UserConfig config = new UserConfig(ad.ajm.soa(), false, false))
                {
                    combine = config.Bool(ad.ajm.nnk(), true);
                }

                // With several sheets, the sheets are put in closest-first order from a default
                // Point2d, so parts are grouped per sheet in that order.
                if (sheets.Count > 1)
				{
					List<Entity> sortedsheets = new List<Entity>();
					foreach(EntitySheet es in sheets)
                    {
						sortedsheets.Add(es);
                    }
					sortedsheets = PointSortClosest.Sort(sortedsheets, new Point2d());

                    sheets.Clear();
					foreach(Entity e in sortedsheets)
                    {
						sheets.Add(e as EntitySheet);
                    }

					List<LinkListNode<Entity>> addedCutorders = new List<LinkListNode<Entity>>();
					// Extents are taken once per sheet and passed with it to IsPartInsideSheet.
					List<Pair<EntitySheet, Extents2d>> sheetAndExtents = new List<Pair<EntitySheet, Extents2d>>();
					foreach(EntitySheet s in sheets)
					{
						sheetAndExtents.Add(new Pair<EntitySheet, Extents2d>(s, s.Geometry.Extents));
                    }

					// Each part goes to the first sheet in sorted order that contains it; setting
					// its slot to null stops later sheets and the leftover pass from taking it
					// again.
					foreach(var sheet in sheetAndExtents)
                    {
						List<LinkListNode<Entity>> addParts = new List<LinkListNode<Entity>>();
						for (int i = 0; i < parts.Count; i++)
						{
							var p = parts[i];
							if (p == null)
							{
								continue;
							}

							if (CamAPI.IsPartInsideSheet(p.Data as EntityPart, sheet))
							{
								addParts.Add(p);
								parts[i] = null;
							}
						}

						if (addParts.Count > 0)
						{
							// When combine is true, every sheet gets its own new order in the
							// drawing; when false, only the first sheet does, and later sheets'
							// parts are appended to it.
							if ((addedCutorders.Count <= 0) | combine)
                            {
								addedCutorders.Add(CoreAPI.AddEntity(CoreAPI.CurrentDrawing, AddCutorder(sortmethod, addParts)));
							}
							else
                            {
								// The temporary order is built only for its sorting and is never
								// added to the drawing; its nodes' part nodes are appended in
								// sorted order, and nodes without a part node are skipped.
								foreach(CutOrderNode n in AddCutorder(sortmethod, addParts).Nodes)
                                {
									if (n.PartNode != null)
                                    {
										(addedCutorders[0].Data as EntityCutOrder).Add(n.PartNode);
                                    }
                                }
                            }
						}
					}

					// Parts inside no sheet are compacted into a new list and handled by the same
					// create-or-merge rule.
					List<LinkListNode<Entity>> remstPart = new List<LinkListNode<Entity>>();
					foreach (LinkListNode<Entity> part in parts)
                    {
						if (part != null)
                        {
							remstPart.Add(part);
                        }
                    }
					parts = remstPart;
					if (parts.Count > 0)
					{
						if ((addedCutorders.Count <= 0) | combine)
                        {
							addedCutorders.Add(CoreAPI.AddEntity(CoreAPI.CurrentDrawing, AddCutorder(sortmethod, parts)));
						}
						else
                        {
							foreach (CutOrderNode n in AddCutorder(sortmethod, parts).Nodes)
							{
								if (n.PartNode != null)
								{
									(addedCutorders[0].Data as EntityCutOrder).Add(n.PartNode);
								}
							}
						}
					}

					// The dialog opens only when exactly one order resulted; with several, they
					// stay in the drawing without it. The order is new, so replaced is passed as
					// true.
					if (addedCutorders.Count == 1)
                    {
						ApplyCommand(addedCutorders[0], true);
                    }

					return;
				}
                else
                {
					// One sheet or none: clearing the fields makes AddCuttings create and add a
					// new order, and replaced = true stops ReplaceEntity from copying that new
					// object.
					this.cutorder = null;
					this.replaced = true;
					this.node = null;
					AddCuttings(sortmethod, parts);
					// AddCuttings set the node field to the new order's drawing node.
					cutorder = node;
				}
            }
			// For an existing order replaced is still false, so the first edit copies it.
			ApplyCommand(cutorder, replaced);
		}

		/// <summary>
		/// Builds an unsorted order from the given nodes with zone detection off and adds it to the
		/// drawing; returns null when the list is empty or holds no parts.
		/// </summary>
		public static LinkListNode<Entity> CreateCutorderRaw(List<LinkListNode<Entity>> ents)
		{
			Material2 mat;
			Machine2 mac;
			CamAPI.GetMatMacOrDefault(out mat, out mac);
			
			if (ents.Count <= 0)
			{
				return null;
			}

			List<EntitySheet> sheets = new List<EntitySheet>();
			CoreAPI.TraverseEntities(delegate(LinkListNode<Entity> e)
			{
				if (e.Data is EntitySheet)
				{
					sheets.Add(e.Data as EntitySheet);
				}
			});

			EntityCutOrder cutOrder = new EntityCutOrder();
			cutOrder.ZoneDetection = false;
			Extents2d allPartsExtents = new Extents2d();
			foreach (var node in ents)
			{
				EntityPart ep = node.Data as EntityPart;
				if (ep != null)
				{
					// Only part entities widen the extents; other nodes are ignored here and when
					// nodes are added below.
					allPartsExtents.Append(ep.Extents);
				}
			}
			// Example: parts spanning (10,10)-(50,30) have centre (30,20); a sheet spanning
			// (0,0)-(100,50) contains it, so with LowerLeft the zero point becomes (0,0), while a
			// machine that ignores sheets gets (10,10).
			Extents2d partSheetExtent = new Extents2d(allPartsExtents);
			
			if (!mac.IgnoreSheets)
			{
				foreach (EntitySheet sheet in sheets)
				{
					Extents2d ext = sheet.Extents;
					if (ext.Contains(allPartsExtents.Center))
					{
						partSheetExtent = ext;
						break;
					}
				}
			}
			// A corner value outside these five leaves ZeroPoint as the EntityCutOrder constructor
			// set it.
			if (mac.DefaultZeroCorner == SheetCorner.LowerLeft)
			{
				cutOrder.ZeroPoint = new ZeroPoint(partSheetExtent.BottomLeft);
			}
			else if (mac.DefaultZeroCorner == SheetCorner.LowerRight)
			{
				cutOrder.ZeroPoint = new ZeroPoint(partSheetExtent.BottomRight);
			}
			else if (mac.DefaultZeroCorner == SheetCorner.UpperLeft)
			{
				cutOrder.ZeroPoint = new ZeroPoint(partSheetExtent.TopLeft);
			}
			else if (mac.DefaultZeroCorner == SheetCorner.UpperRight)
			{
				cutOrder.ZeroPoint = new ZeroPoint(partSheetExtent.TopRight);
			}
			else if (mac.DefaultZeroCorner == SheetCorner.Origo)
			{
				cutOrder.ZeroPoint = new ZeroPoint(0.0, 0.0);
			}


			foreach (LinkListNode<Entity> node in ents)
			{
				if (node.Data is EntityPart)
				{
					cutOrder.Add(node);
				}
			}

			// Checked before AddEntity, so a list without parts adds nothing to the drawing.
			if (cutOrder.Nodes.Count <= 0)
			{
				return null;
			}

			return CoreAPI.AddEntity(CoreAPI.CurrentDrawing, cutOrder);
		}

		/// <summary>
		/// Maps the stored sort index to a sorter without prompting; unknown indices fall back to
		/// closest-first.
		/// </summary>
		public static PointSort GetLastSorter()
        {
			Material2 mat;
			Machine2 mac;
			CamAPI.GetMatMacOrDefault(out mat, out mac);

			int sortmethod = 0;
			using (UserConfig config = new UserConfig(ad.ajm.hcs() + mac.Name, false, false))
			{
				sortmethod = config.Int(ad.ajm.hud(), 0);
			}

			PointSort pointSort = null;

			if (sortmethod == 5)	// Manual
			{
                pointSort = new PointSortManual();
			}
			else if (sortmethod == 0)	// Closest
			{
				pointSort = new PointSortClosest();
			}
			else if (sortmethod == 1)	// Zigzag
			{
				using (UserConfig config = new UserConfig(ad.ajm.hcs() + mac.Name, false, false))
				{
					// The form only holds the values read from config; it is not shown, and
					// nothing is written back here.
					ZigZagForm form = new ZigZagForm();
					form.ZigZag = config.Bool(ad.ajm.hct(), true);
					form.RegGrid = config.Bool(ad.ajm.hcw(), false);
					form.Horizontal = config.Bool(ad.ajm.hcu(), true);
					form.StartCorner = (SheetCorner)config.Int(ad.ajm.hcv(), (int)SheetCorner.LowerLeft);
					form.RegAcc = config.Real(ad.ajm.hcx(), 3.0);

					pointSort = new PointSortZigZag(form.ZigZag, form.Horizontal, form.StartCorner, form.RegGrid, form.RegAcc);
				}
			}
			else if (sortmethod == 2)	// Side
			{
				pointSort = new PointSortSide(true, 3.0);
			}
			else if (sortmethod == 3)	// Side
			{
				pointSort = new PointSortSide(false, 3.0);
			}
			else if (sortmethod == 4)	// Created order
			{
				pointSort = new PointSortCreated();
			}
			else if (sortmethod == 6)	// Spread
			{
				pointSort = new PointSortSpread();
			}
			else if (sortmethod == 7)
			{
				pointSort = new PointSortUpDown(true, 3.0);
			}
			else if (sortmethod == 8)
			{
				pointSort = new PointSortUpDown(false, 3.0);
			}
			else if (sortmethod == 9)
			{
				pointSort = new PointSortRightToLeftSpecial(3.0);
			}
			else
			{
				pointSort = new PointSortClosest();
			}

			return pointSort;
		}

		/// <summary>
		/// Like CreateCutorderRaw, but reads the sort index, zone detection and the final Sort flag
		/// from the machine's config, and sorts all nodes after adding the order to the drawing.
		/// </summary>
		public static LinkListNode<Entity> CreateCutorder(List<LinkListNode<Entity>> ents)
		{
			Material2 mat;
			Machine2 mac;
			CamAPI.GetMatMacOrDefault(out mat, out mac);

			if (ents.Count <= 0)
			{
				return null;
			}
			int sortmethod = 0;
			bool combineRapids = false;
			// zd sets the order's ZoneDetection; combineRapids becomes the last Sort argument.
			bool zd = false;
			using (UserConfig config = new UserConfig(ad.ajm.hcs() + mac.Name, false, false))
			{
				sortmethod = config.Int(ad.ajm.hud(), 0);
				combineRapids = config.Bool(ad.ajm.huf(), false);
				zd = config.Bool(ad.ajm.hug(), false);
			}

			List<EntitySheet> sheets = new List<EntitySheet>();
			CoreAPI.TraverseEntities(delegate(LinkListNode<Entity> e)
			{
				if (e.Data is EntitySheet)
				{
					sheets.Add(e.Data as EntitySheet);
				}
			});

			EntityCutOrder cutOrder = new EntityCutOrder();
			cutOrder.ZoneDetection = zd;
			Extents2d allPartsExtents = new Extents2d();
			foreach (var node in ents)
			{
				EntityPart ep = node.Data as EntityPart;
				if (ep != null)
				{
					allPartsExtents.Append(ep.Extents);
				}
			}
			Extents2d partSheetExtent = new Extents2d(allPartsExtents);

			if (!mac.IgnoreSheets)
			{
				foreach (EntitySheet sheet in sheets)
				{
					Extents2d ext = sheet.Extents;
					if (ext.Contains(allPartsExtents.Center))
					{
						partSheetExtent = ext;
						break;
					}
				}
			}
			if (mac.DefaultZeroCorner == SheetCorner.LowerLeft)
			{
				cutOrder.ZeroPoint = new ZeroPoint(partSheetExtent.BottomLeft);
			}
			else if (mac.DefaultZeroCorner == SheetCorner.LowerRight)
			{
				cutOrder.ZeroPoint = new ZeroPoint(partSheetExtent.BottomRight);
			}
			else if (mac.DefaultZeroCorner == SheetCorner.UpperLeft)
			{
				cutOrder.ZeroPoint = new ZeroPoint(partSheetExtent.TopLeft);
			}
			else if (mac.DefaultZeroCorner == SheetCorner.UpperRight)
			{
				cutOrder.ZeroPoint = new ZeroPoint(partSheetExtent.TopRight);
			}
			else if (mac.DefaultZeroCorner == SheetCorner.Origo)
			{
				cutOrder.ZeroPoint = new ZeroPoint(0.0, 0.0);
			}

			
			foreach (LinkListNode<Entity> node in ents)
			{
				if (node.Data is EntityPart)
				{
					cutOrder.Add(node);
				}
			}
			
			if (cutOrder.Nodes.Count <= 0)
			{
				return null;
			}

			// Sort below changes this same object in place, so the returned node holds the sorted
			// order.
			LinkListNode<Entity> node2 = CoreAPI.AddEntity(CoreAPI.CurrentDrawing, cutOrder);

			PointSort pointsort = null;
			if (sortmethod == 5)	// Manual
			{
				pointsort = new PointSortManual();
			}
			else if (sortmethod == 0)	// Closest
			{
				pointsort = new PointSortClosest();
			}
			else if (sortmethod == 1)	// Zigzag
			{
				using (UserConfig config = new UserConfig(ad.ajm.hcs() + mac.Name, false, false))
				{
					ZigZagForm form = new ZigZagForm();
					form.ZigZag = config.Bool(ad.ajm.hct(), true);
					form.RegGrid = config.Bool(ad.ajm.hcw(), false);
					form.Horizontal = config.Bool(ad.ajm.hcu(), true);
					form.StartCorner = (SheetCorner)config.Int(ad.ajm.hcv(), (int)SheetCorner.LowerLeft);
					form.RegAcc = config.Real(ad.ajm.hcx(), 3.0);

					// Writes the values just read back under the same keys, so keys that were
					// missing are set to the defaults above.
					config[ad.ajm.hct()] = form.ZigZag;
					config[ad.ajm.hcu()] = form.Horizontal;
					config[ad.ajm.hcv()] = form.StartCorner;
					config[ad.ajm.hcw()] = form.RegGrid;
					config[ad.ajm.hcx()] = form.RegAcc;

					pointsort = new PointSortZigZag(form.ZigZag, form.Horizontal, form.StartCorner, form.RegGrid, form.RegAcc);
				}
			}
			else if (sortmethod == 2)	// Side
			{
				pointsort = new PointSortSide(true, 3.0);
			}
			else if (sortmethod == 3)	// Side
			{
				pointsort = new PointSortSide(false, 3.0);
			}
			else if (sortmethod == 4)	// Created order
			{
				pointsort = new PointSortCreated();
			}
			else if (sortmethod == 6)	// Spread
			{
				pointsort = new PointSortSpread();
			}
			else if (sortmethod == 7)
			{
				pointsort = new PointSortUpDown(true, 3.0);
			}
			else if (sortmethod == 8)
			{
				pointsort = new PointSortUpDown(false, 3.0);
			}
			else if (sortmethod == 9)
			{
				pointsort = new PointSortRightToLeftSpecial(3.0);
			}
			else
			{
				pointsort = new PointSortClosest();
			}
			// Sorts the whole range, index 0 through Count - 1.
			cutOrder.Sort(pointsort, 0, cutOrder.Nodes.Count - 1, true, combineRapids);

			return node2;
		}

		/// <summary>
		/// Returns false only when no material and machine are available; otherwise it loops the
		/// dialog until the input is not OK or Done is chosen, runs each chosen action, then
		/// redraws.
		/// </summary>
		public bool ApplyCommand(LinkListNode<Entity> node, bool replaced)
		{
			this.replaced = replaced;
			if (!CamAPI.GetMatMac(out mat, out mac))
			{
				return false;
			}
			this.node = node;

			// A null node opens the dialog with no order; actions that need one just show the
			// dialog again.
			cutorder = null;
			if (node != null)
			{
				cutorder = node.Data as EntityCutOrder;
			}
			using (CutorderForm dlg = new CutorderForm(this))
			{
				dlg.cutorder = cutorder;
				InputCutorderForm inputForm = new InputCutorderForm(dlg);
				while (true)
				{
					// Reassigned on each pass because ReplaceEntity and AddCuttings may have put a
					// new object in the field.
					dlg.cutorder = cutorder;
					if (inputForm.Activate() != InputResult.OK)
					{
						break;
					}
                    // Read before the action so Resort and AddCuttings use the current checkbox
                    // state.
                    tooloptimization = dlg.ToolOptimization.Checked;
					if (dlg.Action == CutOrderFormAction.Done)
					{
                        // An order left with no nodes is erased from the drawing rather than kept
                        // empty.
                        dlg.cutorder.Uncache();
						if (dlg.cutorder.Nodes.Count > 0)
						{
							break;
						}
						else
                        {
							CoreAPI.CurrentDrawing.EraseEntity(node);
							break;
                        }
					}
					else if (dlg.Action == CutOrderFormAction.AddCuttings)
					{
						// A null list makes AddCuttings prompt for parts; the dialog's sort index
						// sorts only the newly added nodes.
						AddCuttings(dlg.SortCombo.SelectedIndex, null);
						CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
					}
					else if (dlg.Action == CutOrderFormAction.Stop)
					{
					}
					else if (dlg.Action == CutOrderFormAction.Resort)
					{
						if (cutorder == null)
						{
							// continue shows the dialog again without acting.
							continue;
						}
						this.Resort(dlg.SortCombo.SelectedIndex);
					}
					else if (dlg.Action == CutOrderFormAction.TipupAvoidance)
					{
						TipupAvoidanceForm tform = new TipupAvoidanceForm();
						if (tform.ShowDialog() == System.Windows.Forms.DialogResult.OK)
						{
						 	if (tform.Action == TipupAvoidanceAction.BoxRapids)
							{
								if (cutorder == null)
								{
									continue;
								}
								// BoxRapids does not copy the order itself, so the copy is made
								// here first.
								this.ReplaceEntity();
								this.BoxRapids(tform.boxdir);
							}
							else if (tform.Action == TipupAvoidanceAction.FindCollisions)
							{
								if (cutorder == null)
								{
									continue;
								}
								this.TipUp();
							}
						}
					}
					else
					{
						if (dlg.Action == CutOrderFormAction.AddRapids)
						{
							if (cutorder == null)
							{
								continue;
							}
							this.AddRapids();
						}
						else if (dlg.Action == CutOrderFormAction.AddStartRapids)
						{
							if (cutorder == null)
							{
								continue;
							}
							// The start-rapid attribute is set only when the list has rows and the
							// first rapid was redefined with points; it goes on the new node that
							// RedefineRapid stored at index 0.
							if (dlg.listBox1.Items.Count > 0 && RedefineRapid(0))
                            {
								CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
								cutorder.Nodes[0].RapidAttribute = StartRapidsForm.ShowStartRapidsForm();
                            }
						}
						else if (dlg.Action == CutOrderFormAction.RedefineRapid)
						{
							if (cutorder == null)
							{
								continue;
							}
							this.RedefineRapid(dlg.listBox1.SelectedIndex);
						}
						else if (dlg.Action == CutOrderFormAction.Detach)
						{
							if (cutorder == null)
							{
								continue;
							}
							this.DetachNode(dlg.listBox1.SelectedIndex);
						}
						else if (dlg.Action == CutOrderFormAction.ZeroPoint)
						{
							Point2d pt;
							// No check for a null order.
							if (CoreAPI.GetPoint(out pt, null, LTF.SelectZeroPoint, null, null, GetPointFlags.SetLastPoint) == InputResult.OK)
							{
								// Copying first keeps the new zero point off an existing order
								// that has not been edited yet.
								this.ReplaceEntity();
								cutorder.ZeroPoint = new ZeroPoint(pt);
							}
						}
					}
				}
			}

			Program.MainForm.Focus();
			CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
			return true;
		}

		/// <summary>
		/// Copies the order at most once per session: the copy replaces the data in node, and later
		/// edits change only the copy. Callers store new CutOrderNode objects instead of changing
		/// existing ones.
		/// </summary>
		public void ReplaceEntity()
		{
			if (replaced)
			{
				return;
			}
			cutorder = new EntityCutOrder(cutorder);
			CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, node, cutorder);
			CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
			replaced = true;
		}

		/// <summary>
		/// Rebuilds each rapid after the first part so it runs sideways outside the box of the
		/// parts cut before it; boxdir 0 goes right and any other value goes left, offset by the
		/// tool's outside diameter.
		/// </summary>
		private void BoxRapids(int boxdir)
		{
			if (cutorder.Nodes.Count < 2)
			{
				return;
			}
			// Two nodes where the second is the part-less trailing rapid leave only one part, so
			// there is nothing to route around.
			if (cutorder.Nodes.Count == 2 && cutorder.Nodes[1].Part == null)
			{
				return;
			}
			EntityPart firstPart = cutorder.FirstPart();
			EntityPart lastPart = cutorder.LastPart();
			if (firstPart == null || lastPart == null)
			{
				return;
			}
			Machine2 mac;
			Material2 mat;
			CamAPI.GetMatMac(out mat, out mac);

			bool toRight = (boxdir == 0);

			Extents2d box = new Extents2d();
			for (int i = 0; i < cutorder.Nodes.Count; i++)
			{
				EntityPart ep = cutorder.Nodes[i].Part;
				if (ep != null)
				{
					Geometry2d geom = ep.Part.ToRegionAll();
					geom.Transform(ep.Matrix);
					Extents2d partExt = geom.Extents;
					// BoxRapid runs before this part's extents join the box, so the box covers
					// only the parts before it.
					if (i > 0)
					{
						BoxRapid(cutorder, i, ref box, toRight, mac.ToolOutsideDiameter);
					}
					box.Append(partExt);
				}
			}
		}

		/// <summary>
		/// Example: box right edge 200, off 20, previous cut end (150,40), cut start (120,80),
		/// going right: pb = (220,40); 120 &lt; 220 adds (220,80), so the rapid goes out to x =
		/// 220, up, and then on to the cut start.
		/// </summary>
		private void BoxRapid(EntityCutOrder cutorder, int i, ref Extents2d box, bool toright, double off)
		{
			Poly2d poly = new Poly2d();
			Point2d pe = cutorder.Nodes[i - 1].Part.CutEnd;
			Point2d ps = cutorder.Nodes[i].Part.CutStart;
			// Adding the previous cut end first means an end point beyond the box still pushes the
			// detour past it.
			box.Append(pe);
			Point2d pb = new Point2d(pe);
			if (toright)
			{
				pb.x = box.Right + off;
			}
			else
			{
				pb.x = box.Left - off;
			}
			poly.Add(pb);
			if (toright && ps.X < pb.X)
			{
				Point2d pbs = new Point2d(ps);
				pbs.x = pb.x;
				poly.Add(pbs);
			}
			else if(!toright && ps.X > pb.X)
			{
				Point2d pbs = new Point2d(ps);
				pbs.x = pb.x;
				poly.Add(pbs);
			}
			// Only the middle points are stored; GetRapid supplies the previous cut end and this
			// cut start as the ends.
			cutorder.Nodes[i] = new CutOrderNode(cutorder.Nodes[i].PartNode, poly);
		}

		/// <summary>
		/// Re-sorts the whole order with the chosen method; fewer than two nodes leave it
		/// unchanged.
		/// </summary>
		private void Resort(int sortidx)
		{
			if (cutorder.Nodes.Count < 2)
			{
				return;
			}
			ReplaceEntity();
			// A part-less trailing rapid is dropped because it has no part to take part in the
			// sort.
			if (cutorder.Nodes[cutorder.Nodes.Count - 1].Part == null)
			{
				cutorder.Nodes.RemoveAt(cutorder.Nodes.Count - 1);
			}

			// All old rapids are cleared, since they were drawn for the previous order and would
			// be wrong after a resort; on copies of the nodes, which the order before the edit
			// (what undo brings back) shares.
			for (int i = 0; i < cutorder.Nodes.Count; i++)
			{
				CutOrderNode node = new CutOrderNode(cutorder.Nodes[i]);
				node.Rapid.Clear();
				cutorder.Nodes[i] = node;
			}

			PointSort sortmethod = null;
			if (sortidx == 0)	// Closest
			{
				sortmethod = new PointSortClosest();
			}
			else if (sortidx == 1)	// ZigZag
			{
				using (UserConfig config = new UserConfig(ad.ajm.hcs() + mac.Name, false, false))
				{
					ZigZagForm form = new ZigZagForm();
					form.ZigZag = config.Bool(ad.ajm.hct(), true);
					form.Horizontal = config.Bool(ad.ajm.hcu(), true);
					form.StartCorner = (SheetCorner)config.Int(ad.ajm.hcv(), (int)SheetCorner.LowerLeft);
					form.RegGrid = config.Bool(ad.ajm.hcw(), false);
					form.RegAcc = config.Real(ad.ajm.hcx(), 3.0);

					config[ad.ajm.hct()] = form.ZigZag;
					config[ad.ajm.hcu()] = form.Horizontal;
					config[ad.ajm.hcv()] = form.StartCorner;
					config[ad.ajm.hcw()] = form.RegGrid;
					config[ad.ajm.hcx()] = form.RegAcc;

					sortmethod = new PointSortZigZag(form.ZigZag, form.Horizontal, form.StartCorner, form.RegGrid, form.RegAcc);
				}
			}
			else if (sortidx == 2)	// Side
			{
				sortmethod = new PointSortSide(true, 3.0);
			}
			else if (sortidx == 3)	// Side
			{
				sortmethod = new PointSortSide(false, 3.0);
			}
			else if (sortidx == 4)	// Created order
			{
				sortmethod = new PointSortCreated();
			}
			else if (sortidx == 5)	// Manual
			{
				// Manual order is first taken from the user's selection, and PointSortManual then
				// sorts that arrangement.
				ManualSort(cutorder);
				sortmethod = new PointSortManual();
			}
			else if (sortidx == 6)	// Spread
			{
				sortmethod = new PointSortSpread();
			}
			else if (sortidx == 7)
			{
				sortmethod = new PointSortUpDown(true, 3.0);
			}
			else if (sortidx == 8)
			{
				sortmethod = new PointSortUpDown(false, 3.0);
			}
			else if (sortidx == 9)
			{
				sortmethod = new PointSortRightToLeftSpecial(3.0);
			}
            else
            {
                return;
            }
			bool avoidTipup = true;
			// The final argument is the dialog's checkbox state copied in ApplyCommand.
			cutorder.Sort(sortmethod, 0, cutorder.Nodes.Count - 1, avoidTipup, tooloptimization);
		}

		/// <summary>
		/// Reorders the nodes so the selected parts come first, then the rest in their previous
		/// order; unless the input is OK both lists stay empty and nothing changes.
		/// </summary>
		private void ManualSort(EntityCutOrder cutorder)
		{
			InputSelect inpsel = new InputSelect(LTF.SelectParts, null, InputSelectStyle.Reselect);
			// Only parts that already belong to this order can be picked.
			inpsel.Filter += delegate(Entity e)
			{
				EntityPart ep = e as EntityPart;
				if (ep == null)
				{
					return false;
				}
				foreach (CutOrderNode n in cutorder.Nodes)
				{
					if (n.Part == ep)
					{
						return true;
					}
				}
				return false;
			};
			List<LinkListNode<Entity>> rest = new List<LinkListNode<Entity>>();
			List<LinkListNode<Entity>> sel = new List<LinkListNode<Entity>>();
			InputResult res = inpsel.Activate();
			if (res == InputResult.OK)
			{
				foreach (LinkListNode<Entity> node in inpsel.SelectedEntites)
				{
					sel.Add(node);
				}
				foreach (CutOrderNode n in cutorder.Nodes)
				{
					bool left = true;
					foreach (LinkListNode<Entity> node in sel)
					{
						if (node == n.PartNode)
						{
							left = false;
							break;
						}
					}
					if (left)
					{
						rest.Add(n.PartNode);
					}
				}
				// Re-adding through Add rebuilds each node from its part node, so rapids stored on
				// the old nodes are not carried over. Example: order A,B,C,D with C then A
				// selected gives C,A,B,D, assuming SelectedEntites lists them in that order.
				cutorder.Nodes.Clear();
			}
			foreach (LinkListNode<Entity> node in sel)
			{
				cutorder.Add(node);
			}
			foreach (LinkListNode<Entity> node in rest)
			{
				cutorder.Add(node);
			}
		}

		/// <summary>
		/// Reads the combine flag (default true) and writes it back so the key exists before the
		/// edit form opens for that config section.
		/// </summary>
		public void CommandOption()
		{
			using (UserConfig config = new UserConfig(ad.ajm.soa(), false, false))
			{
				bool comb = config.Bool(ad.ajm.nnk(), true);
				config[ad.ajm.nnk()] = comb;
			}
			DALVEREX.DORROTRA.UserConfigEditForm.Apply(ad.ajm.soa());
		}

		/// <summary>
		/// Finds rapids that cross earlier parts which are small in width or height, counting them
		/// in a first pass; a second pass asks the user to redefine each one, showing progress and
		/// marking visited parts in yellow.
		/// </summary>
		private void TipUp()
		{
			Machine2 mac;
			Material2 mat;
			if (!CamAPI.GetMatMac(out mat, out mac))
			{
				return;
			}
			// Thresholds default to 100 and come from a config section named after the machine.
			double w = 100.0;
			double h = 100.0;
			using (UserConfig config = new UserConfig(ad.ajm.izu() + mac.Name, false, false))
			{
				w = config.Real(ad.ajm.izv(), 100.0);
				h = config.Real(ad.ajm.izw(), 100.0);
			}
			ReplaceEntity();
			int tipups = 0;

			List<Poly2d> exceptionRegions = new List<Poly2d>();
			for (int i = 0; i < cutorder.Nodes.Count; i++)
			{
				// The rapid that Add rapids puts last has no part to reach.
				if (cutorder.Nodes[i].Part == null)
				{
					continue;
				}
				List<Poly2d> polys = cutorder.Nodes[i].Part.ToRegion().Polys;
				if (polys.Count <= 0)
				{
					continue;
				}
				bool hasException = false;

				foreach (Poly2d poly in polys)
				{
					if (poly.Direction != Direction.CounterClockwise)
					{
						continue;
					}
					Extents2d ext = poly.Extents;
					// A part counts as small when any counter-clockwise poly has width <= w or
					// height <= h. Example: with 100 and 100, an 80 by 300 outline qualifies
					// because 80 <= 100.
					if (ext.Width <= w || ext.Height <= h)
					{
						hasException = true;
						break;
					}
				}
				Poly2d rapid = GetRapid(cutorder, i);
				// The part's own polys join the list only after its rapid is tested, so a rapid is
				// compared only with parts cut before it. The radius is half the tool's outside
				// diameter.
				if (Collides(rapid, exceptionRegions, mac.ToolOutsideDiameter * 0.5))
				{
					tipups++;
				}

				if (hasException)
				{
					foreach (Poly2d poly in polys)
					{
						exceptionRegions.Add(poly);
					}
				}
			}

			// The first pass filled this list, so it is emptied before the second pass repeats the
			// same scan.
			exceptionRegions = new List<Poly2d>();
			List<LinkListNode<Entity>> tempPoly = new List<LinkListNode<Entity>>();
			int tipup = 1;
			for (int i = 0; i < cutorder.Nodes.Count; i++)
			{
				if (cutorder.Nodes[i].Part == null)
				{
					continue;
				}
				List<Poly2d> polys = cutorder.Nodes[i].Part.ToRegion().Polys;
				if (polys.Count <= 0)
				{
					continue;
				}
				bool hasException = false;
				
				foreach (Poly2d poly in polys)
				{
					if (poly.Direction != Direction.CounterClockwise)
					{
						continue;
					}
					Extents2d ext = poly.Extents;
					if (ext.Width <= w || ext.Height <= h)
					{
						hasException = true;
						break;
					}
				}
				Poly2d rapid = GetRapid(cutorder, i);
				// The test uses the rapid as it was before this redefinition; the total shown is
				// the first pass's count.
				if (Collides(rapid, exceptionRegions, mac.ToolOutsideDiameter * 0.5))
				{
					CoreAPI.TemporaryInfoText = ad.ajm.dql() + tipup.ToString() + ad.ajm.dox() + tipups.ToString();
					tipup++;
					this.RedefineRapid(i);
					// Escape ends the scan, but the cleanup below still runs.
					if (CoreAPI.IsEscapeDown())
					{
						break;
					}
				}
				foreach (Poly2d poly in polys)
				{
					tempPoly.Add(CadAPI.AddPoly(poly, CadColor.Yellow));
				}
				CoreAPI.Redraw();

				if (hasException)
				{
					foreach (Poly2d poly in polys)
					{
						exceptionRegions.Add(poly);
					}
				}
			}

			// Restores the info text and removes the temporary yellow copies.
			CoreAPI.TemporaryInfoText = ad.ajm.dkb();
			CoreAPI.CurrentDrawing.EraseEntities(tempPoly);
			CoreAPI.Redraw();
		}

		/// <summary>
		/// Any intersection between a region's boundary and the swollen rapid's outline counts as a
		/// collision.
		/// </summary>
		private bool Collides(Poly2d rapid, List<Poly2d> collision, double radius)
		{
			Poly2d r = Swell(rapid, radius);
			foreach (Poly2d p in collision)
			{
				List<Point2d> xp = Intersect2d.PolyPoly(p, r);
				if (xp.Count > 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Trims the first radius-length of the rapid before swelling; its start lies on the
		/// previous part's cut end, whose region may already be in the list. Example: length 50,
		/// radius 5 gives 0.1, and the piece after that split is kept; a rapid no longer than the
		/// radius, or of zero length, is swollen whole.
		/// </summary>
		private static Poly2d Swell(Poly2d rapid, double radius)
		{
			double len = rapid.Length;
			double fract = radius / len;
			if (fract < 1.0)
			{
				rapid.Eval(fract);
				rapid = rapid.Split(fract)[1];
			}
			return rapid.Swell(radius);
		}

		/// <summary>
		/// Precondition: node idx has a part, and so does node idx - 1 when idx &gt; 0; the path
		/// starts at the zero point for idx 0.
		/// </summary>
		private Poly2d GetRapid(EntityCutOrder cutorder, int idx)
		{
			Poly2d ret = new Poly2d();

			if (idx == 0)
			{
				ret.Add(cutorder.ZeroPoint.As2dPoint());
			}
			else
			{
				ret.Add(cutorder.Nodes[idx - 1].Part.CutEnd);
			}
			if (cutorder.Nodes[idx].Rapid.NodeCount > 0)
			{
				ret.Add(cutorder.Nodes[idx].Rapid, false);
			}
			ret.Add(cutorder.Nodes[idx].Part.CutStart);

			return ret;
		}

		private void DetachNode(int idx)
		{
			// idx is a list-box index, so -1 (no row selected) does nothing.
			if (idx < 0)
			{
				return;
			}
			ReplaceEntity();
			CutOrderNode node = cutorder.Nodes[idx];
			cutorder.Nodes.RemoveAt(idx);
			if (node.Part != null)
			{
				// The part's guid is also removed from the associated parts, so the order keeps no
				// reference to it and the part can be selected again later.
				cutorder.AssociatedParts.Remove(node.Part.Guid);
			}
		}

		/// <summary>
		/// Returns true only when the new rapid keeps at least one point between its ends; a null
		/// result from the jigger leaves the node unchanged.
		/// </summary>
		private bool RedefineRapid(int idx)
		{
			if (cutorder.Nodes.Count <= 0)
			{
				return false;
			}
			if (idx < 0)
			{
				return false;
			}
			ReplaceEntity();

			Point2d ptf = cutorder.ZeroPoint.As2dPoint();
			if (idx > 0)
			{
				ptf = cutorder.Nodes[idx - 1].Part.CutEnd;
			}
			// The trailing rapid has no part, so it has no point to end at.
			Point2d ptt = cutorder.Nodes[idx].Part == null ? null : cutorder.Nodes[idx].Part.CutStart;

			RapidJigger rj = new RapidJigger();
			Poly2d poly = rj.InputRapids(ptf, ptt);

			if (poly == null)
			{
				return false;
			}
			// The jigger returns the from and to points as its first and last nodes; only the
			// points between them are stored as the rapid, because the node's own ends come from
			// the previous part and this part. The trailing rapid keeps its last picked point, as
			// in AddRapids.
			poly.Points.RemoveAt(0);
			// Example: the jigger returns ptf, a, b, ptt and a, b are stored; ptf, ptt leaves
			// nothing, so the node gets a null rapid and the method returns false.
			if (ptt != null)
			{
				poly.Points.RemoveAt(poly.NodeCount - 1);
			}
			if (poly.NodeCount <= 0)
			{
				poly = null;
			}
			cutorder.Nodes[idx] = new CutOrderNode(cutorder.Nodes[idx].PartNode, poly);
			return poly != null;
		}

		/// <summary>
		/// Appends a part-less trailing node whose rapid starts at the last part's cut end; an
		/// existing trailing node is removed first, so there is at most one.
		/// </summary>
		private void AddRapids()
		{
			if (cutorder.Nodes.Count <= 0)
			{
				return;
			}
			ReplaceEntity();

			if (cutorder.Nodes[cutorder.Nodes.Count - 1].Part == null)
			{
				cutorder.Nodes.RemoveAt(cutorder.Nodes.Count - 1);
				CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
			}

			Point2d ptf = cutorder.LastPart().CutEnd;
			RapidJigger rj = new RapidJigger();
			Poly2d poly = rj.InputRapids(ptf, null);
			if (poly == null)
			{
				return;
			}
			// Only the start point is dropped; the rapid ends at the user's last picked point.
			poly.Points.RemoveAt(0);
			cutorder.Nodes.Add(new CutOrderNode(null, poly));
		}

		/// <summary>
		/// Same part filter as GetCutOrderOrParts but without cut orders; returns an empty list on
		/// cancel and the input's own selection list otherwise.
		/// </summary>
		private List<LinkListNode<Entity>> SelectParts()
		{
			List<LinkListNode<Entity>> selnodes = new List<LinkListNode<Entity>>();
			List<LinkListNode<Entity>> orders = CamAPI.FindAllCutOrders();

			InputSelect inpsel = new InputSelect(LTF.SelectParts, null, InputSelectStyle.Reselect);
			int opcnt = 0;
			inpsel.Filter += delegate(Entity e)
			{
				if (!(e is EntityPart))
				{
					return false;
				}
				EntityPart ep = e as EntityPart;
				foreach (LinkListNode<Entity> node in orders)
				{
					var co = node.Data as EntityCutOrder;
					foreach (CutOrderNode n in co.Nodes)
					{
						if (n.Part == ep)
						{
							return false;
						}
					}
					if (co.AssociatedParts.Contains(ep.Guid))
					{
						return false;
					}
				}
				if (ep.Part.OperationsCount > 0)
				{
					opcnt++;
				}
				return true;
			};

			InputResult result = inpsel.Activate();
			if (result == InputResult.Cancel)
			{
				return selnodes;
			}

			if (opcnt <= 0)
			{
				// A selection whose parts all lack operations is emptied, so AddCuttings stops.
				inpsel.SelectedEntites.Clear();
			}
			if (selnodes != null)
			{
				CoreAPI.WriteLine(inpsel.SelectedEntites.Count.ToString());
			}
			return inpsel.SelectedEntites;
		}

		/// <summary>
		/// Appends parts to cutorder, creating and adding a new order first when there is none, and
		/// sorts only the appended nodes; every entry in ents must be a part.
		/// </summary>
		private bool AddCuttings(int sortidx, List<LinkListNode<Entity>> ents)
		{
			if (ents == null)
			{
				ents = SelectParts();
				if (ents.Count <= 0)
				{
					return false;
				}
			}

			if (cutorder == null)
			{
				cutorder = new EntityCutOrder();
                using (UserConfig config = new UserConfig(ad.ajm.hcs() + mac.Name, false, false))
                {
                    cutorder.ZoneDetection = config.Bool(ad.ajm.hug(), false);
                }
                node = CoreAPI.AddEntity(CoreAPI.CurrentDrawing, cutorder);
			}
			ReplaceEntity();

			// The trailing rapid is removed so new parts follow the last part.
			if (cutorder.Nodes.Count > 0)
			{
				if (cutorder.Nodes[cutorder.Nodes.Count - 1].Part == null)
				{
					cutorder.Nodes.RemoveAt(cutorder.Nodes.Count - 1);
				}
			}

			// Index of the first new node. Example: three parts plus a trailing rapid become three
			// parts, endnode = 3, and adding two parts with operations sorts only indices 3 to 4.
			int endnode = cutorder.Nodes.Count;

			// The zero point is chosen only for an empty order; an order that already has nodes
			// keeps its own.
			if (cutorder.Nodes.Count <= 0)
			{
				Extents2d allPartsExtents = new Extents2d();
				foreach (var node in ents)
				{
					EntityPart ep = node.Data as EntityPart;
					allPartsExtents.Append(ep.Extents);
				}

				SelectZeroPoint(cutorder, ents[0], allPartsExtents);
			}

			foreach (LinkListNode<Entity> node in ents)
			{
				if ((node.Data as EntityPart).Part.OperationsCount > 0)
				{
					cutorder.Add(node);
				}
				else
				{
					// Parts without operations are kept as associated parts, not cut nodes, and
					// the part filters skip them later.
					cutorder.AddAssociatedPart(node);
				}
			}
            
            PointSort sortmethod = null;
            if (sortidx == 5)	// Manual
            {
                sortmethod = new PointSortManual();
            }
            else if (sortidx == 0)	// Closest
            {
                sortmethod = new PointSortClosest();
            }
            else if (sortidx == 1)	// Zigzag
            {
                using (UserConfig config = new UserConfig(ad.ajm.hcs() + mac.Name, false, false))
                {
                    ZigZagForm form = new ZigZagForm();
                    form.ZigZag = config.Bool(ad.ajm.hct(), true);
                    form.RegGrid = config.Bool(ad.ajm.hcw(), false);
                    form.Horizontal = config.Bool(ad.ajm.hcu(), true);
                    form.StartCorner = (SheetCorner)config.Int(ad.ajm.hcv(), 0);
                    form.RegAcc = config.Real(ad.ajm.hcx(), 3.0);

                    config[ad.ajm.hct()] = form.ZigZag;
                    config[ad.ajm.hcu()] = form.Horizontal;
                    config[ad.ajm.hcv()] = form.StartCorner;
                    config[ad.ajm.hcw()] = form.RegGrid;
                    config[ad.ajm.hcx()] = form.RegAcc;

                    sortmethod = new PointSortZigZag(form.ZigZag, form.Horizontal, form.StartCorner, form.RegGrid, form.RegAcc);
                }
            }
            else if (sortidx == 2)	// Side
            {
                sortmethod = new PointSortSide(true, 3.0);
            }
            else if (sortidx == 3)	// Side
            {
                sortmethod = new PointSortSide(false, 3.0);
            }
            else if (sortidx == 4)	// Created order
            {
                sortmethod = new PointSortCreated();
            }
            else if (sortidx == 6)	// Spread
            {
                sortmethod = new PointSortSpread();
            }
            else if (sortidx == 7)
            {
                sortmethod = new PointSortUpDown(true, 3.0);
            }
            else if (sortidx == 8)
            {
                sortmethod = new PointSortUpDown(false, 3.0);
            }
            else if (sortidx == 9)
            {
                sortmethod = new PointSortRightToLeftSpecial(3.0);
            }
            else
            {
                sortmethod = new PointSortClosest();
            }
            // The fourth argument is true only when the order has more than one node in total.
            cutorder.Sort(sortmethod, endnode, cutorder.Nodes.Count - 1, cutorder.Nodes.Count > 1, tooloptimization);
			return true;
		}

		/// <summary>
		/// Builds a sorted order that is not added to the drawing; the caller adds it or copies its
		/// nodes. ents must be non-empty parts, since ents[0] picks the zero point.
		/// </summary>
		private EntityCutOrder AddCutorder(int sortidx, List<LinkListNode<Entity>> ents)
		{
			EntityCutOrder cutorder = new EntityCutOrder();
            using (UserConfig config = new UserConfig(ad.ajm.hcs() + mac.Name, false, false))
            {
                cutorder.ZoneDetection = config.Bool(ad.ajm.hug(), false);
            }

            Extents2d allPartsExtents = new Extents2d();
			foreach (var node in ents)
			{
				EntityPart ep = node.Data as EntityPart;
				allPartsExtents.Append(ep.Extents);
			}

			SelectZeroPoint(cutorder, ents[0], allPartsExtents);

			foreach (LinkListNode<Entity> node in ents)
			{
				if ((node.Data as EntityPart).Part.OperationsCount > 0)
				{
					cutorder.Add(node);
				}
				else
				{
					cutorder.AddAssociatedPart(node);
				}
			}

			PointSort sortmethod = null;
			if (sortidx == 5)	// Manual
			{
				sortmethod = new PointSortManual();
			}
			else if (sortidx == 0)	// Closest
			{
				sortmethod = new PointSortClosest();
			}
			else if (sortidx == 1)	// Zigzag
			{
				using (UserConfig config = new UserConfig(ad.ajm.hcs() + mac.Name, false, false))
				{
					ZigZagForm form = new ZigZagForm();
					form.ZigZag = config.Bool(ad.ajm.hct(), true);
					form.RegGrid = config.Bool(ad.ajm.hcw(), false);
					form.Horizontal = config.Bool(ad.ajm.hcu(), true);
					form.StartCorner = (SheetCorner)config.Int(ad.ajm.hcv(), 0);
					form.RegAcc = config.Real(ad.ajm.hcx(), 3.0);

					config[ad.ajm.hct()] = form.ZigZag;
					config[ad.ajm.hcu()] = form.Horizontal;
					config[ad.ajm.hcv()] = form.StartCorner;
					config[ad.ajm.hcw()] = form.RegGrid;
					config[ad.ajm.hcx()] = form.RegAcc;

					sortmethod = new PointSortZigZag(form.ZigZag, form.Horizontal, form.StartCorner, form.RegGrid, form.RegAcc);
				}
			}
			else if (sortidx == 2)	// Side
			{
				sortmethod = new PointSortSide(true, 3.0);
			}
			else if (sortidx == 3)	// Side
			{
				sortmethod = new PointSortSide(false, 3.0);
			}
			else if (sortidx == 4)	// Created order
			{
				sortmethod = new PointSortCreated();
			}
			else if (sortidx == 6)	// Spread
			{
				sortmethod = new PointSortSpread();
			}
			else if (sortidx == 7)
			{
				sortmethod = new PointSortUpDown(true, 3.0);
			}
			else if (sortidx == 8)
			{
				sortmethod = new PointSortUpDown(false, 3.0);
			}
			else if (sortidx == 9)
			{
				sortmethod = new PointSortRightToLeftSpecial(3.0);
			}
			else
			{
				sortmethod = new PointSortClosest();
			}
			cutorder.Sort(sortmethod, 0, cutorder.Nodes.Count - 1, cutorder.Nodes.Count > 1, tooloptimization);

			return cutorder;
		}

		/// <summary>
		/// Places the order's zero point at the machine's default corner of the sheet holding the
		/// first part, or of the given extents when no sheet qualifies or sheets are ignored.
		/// </summary>
		private void SelectZeroPoint(EntityCutOrder co, LinkListNode<Entity> ent, Extents2d allPartsExtents)
		{
			Region2d regPart = new Region2d((ent.Data as EntityPart).GetGeometry());
			if (regPart.Count <= 0)
			{
				// A part with no region geometry falls back to its extents turned into a region.
				regPart = ent.Data.Extents.ToRegion(0.1);
			}
			Extents2d extPart = regPart.Extents;
			Point2d ptPart = null;
			if (extPart.Valid)
			{
				// The first point of the first poly is a second probe for the containing sheet,
				// besides the centre of the part's extents.
				ptPart = regPart[0].Points[0];
			}

			if (!mac.IgnoreSheets)
			{
				foreach (EntitySheet sheet in sheets)
				{
					Extents2d ext = sheet.Extents;
					if (ext.Contains(ent.Data.Extents.Center) || (ptPart != null && ext.Contains(ptPart)))
					{
						// Reassigning the parameter changes only which extents this method uses.
						// Example: a part centred at (500,300) on a sheet spanning
						// (0,0)-(1000,600) with UpperRight gives a zero point of (1000,600).
						allPartsExtents = ext;
						break;
					}
				}
			}
			if (mac.DefaultZeroCorner == SheetCorner.LowerLeft)
			{
				co.ZeroPoint = new ZeroPoint(allPartsExtents.BottomLeft);
			}
			else if (mac.DefaultZeroCorner == SheetCorner.LowerRight)
			{
				co.ZeroPoint = new ZeroPoint(allPartsExtents.BottomRight);
			}
			else if (mac.DefaultZeroCorner == SheetCorner.UpperLeft)
			{
				co.ZeroPoint = new ZeroPoint(allPartsExtents.TopLeft);
			}
			else if (mac.DefaultZeroCorner == SheetCorner.UpperRight)
			{
				co.ZeroPoint = new ZeroPoint(allPartsExtents.TopRight);
			}
			else if (mac.DefaultZeroCorner == SheetCorner.Origo)
			{
				co.ZeroPoint = new ZeroPoint(0.0, 0.0);
			}
		}
	}
}
