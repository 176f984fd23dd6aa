/*
 * Lets the user click a point inside an existing sheet and turns the part area around that point
 * into a new sub-sheet. Execute loops: it finds the sheet under the click and collects every
 * placed part outline that contains the point, along with that contour's lead geometry. It keeps
 * the smallest such outline, shrinks it by the tool diameter and cuts the leads out of it.
 * AddHolesTosheet then adds the nested parts and the parent sheet's holes. The user drags a
 * preview into place, and the result is added as a child sheet. The loop ends only when a point
 * prompt is cancelled or fails.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	public class CommandSubSheet : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.SubSheet;
			unique_id = ad.ajm.syk();
		}

		public void Execute()
		{
			if (!CoreAPI.clu(ad.ajm.ksa()))
			{
				return;
			}
			CamAPI.GetMatMacOrDefault(out var mat, out var mac);
			// Each pass makes at most one sheet; a pick that yields no usable area goes back to
			// asking for a point.
			while (true)
			{
				Point2d pickpt;
				Region2d SheetGeom;
				EntitySheet sheet;
				// Re-prompts until the click falls inside a sheet; any result other than OK ends
				// the command.
				do
				{
					if (CoreAPI.GetPoint(out pickpt, null, LTF.SpecifyPoint, null, null, GetPointFlags.SetLastPoint) != InputResult.OK)
					{
						return;
					}
					sheet = FindSheetAtPos(pickpt);
				}
				while (sheet == null);
				// Each candidate pairs a placed part outline that contains the click with the lead
				// collision geometry of that contour.
				List<Pair<Poly2d, Region2d>> candidates = new List<Pair<Poly2d, Region2d>>();
				CoreAPI.TraverseEntities(delegate(LinkListNode<Entity> e)
				{
					if (e.Data is EntityPart)
					{
						EntityPart entityPart = e.Data as EntityPart;
						if (!entityPart.Part.Part.VoidPart)
						{
							// Each ghost transform is one placed copy of the part, so the contour
							// is tested once per copy with the part matrix times the ghost
							// transform.
							foreach (Matrix2d item in entityPart.Tools.ComputeGhostTransforms())
							{
								for (int i = 0; i < entityPart.Part.Part.Geometry.Count; i++)
								{
									Poly2d poly0 = entityPart.Part.Part.Geometry[i].ToPoly();
									poly0.Transform(entityPart.Matrix * item);
									if (poly0.Direction == Direction.Positive && poly0.Contains(pickpt))
									{
										Region2d region2d = new Region2d();
										for (int j = 0; j < entityPart.Part.OperationsCount; j++)
										{
											PrepBase prepBase = entityPart.Part.OperationsGet(j);
											// Only contour cuts whose Index matches this geometry
											// entry contribute leads, so leads of other contours
											// stay out.
											if (prepBase.Index == i && prepBase is PrepCut && prepBase.Source == CuttingSource.Contour)
											{
												region2d.Add((prepBase as PrepCut).GetLeadCollisionGeometry(mac, mat));
											}
										}
										// The lead geometry gets the part matrix and the ghost
										// transform, the same as the contour.
										region2d.Transform(entityPart.Matrix * item);
										candidates.Add(new Pair<Poly2d, Region2d>(poly0, region2d));
									}
								}
							}
						}
					}
				});
				if (candidates.Count <= 0)
				{
					continue;
				}
				// Sorting by ascending area puts the smallest enclosing outline first; with
				// outlines of area 1200 and 300 around the click, the 300 one is used.
				candidates.Sort(delegate(Pair<Poly2d, Region2d> a, Pair<Poly2d, Region2d> b)
				{
					return a.First.Area.CompareTo(b.First.Area);
				});
				Poly2d poly2d = new Poly2d(candidates[0].First);
				poly2d.Direction = Direction.Undefined;
				// The outline is offset by minus the tool diameter; with a diameter of 10 the
				// offset distance is -10.
				Region2d shrunk = poly2d.OffsetUnion(0.0 - mac.ToolDiameter, OffsetGapType.Square, 0.0);
				shrunk.Normalize();
				if (candidates[0].Second.Count > 0)
				{
					Region2d leads = candidates[0].Second;
					shrunk = SubstractLeadGeometry(shrunk, leads);
				}
				// The shrink and lead subtraction can split the area, so only the first piece that
				// still contains the click is kept; if none does, the user picks again.
				poly2d = null;
				foreach (Poly2d item in shrunk)
				{
					if (item.Contains(pickpt))
					{
						poly2d = item;
						break;
					}
				}
				if (poly2d == null)
				{
					continue;
				}
				poly2d.Direction = Direction.Undefined;
				// SheetGeom is captured by the preview delegate below, so it must be set before
				// the prompt.
				SheetGeom = AddHolesTosheet(poly2d, sheet, mac.ToolDiameter);
				Point2d pt;
				InputResult inputResult = CoreAPI.GetPoint(out pt, pickpt, LTF.SpecifyPoint, delegate(XORDrawer s)
				{
					Region2d preview = new Region2d(SheetGeom);
					preview.Translate(s.TrackingPoint - pickpt);
					s.DrawWorldRegion(preview);
					s.DrawWorldLine(s.TrackingPoint, pickpt);
				}, pickpt, GetPointFlags.SetLastPoint);
				// Cancel ends the command, Default keeps the sheet where it was built, and OK
				// moves it by the drag; picking (100,50) then (300,50) shifts it by (200,0).
				switch (inputResult)
				{
				case InputResult.Cancel:
					return;
				case InputResult.Default:
					break;
				default:
					if (inputResult == InputResult.OK)
					{
						SheetGeom.Translate(pt - pickpt);
					}
					break;
				}
				// The new sheet copies the picked one and takes it as parent, unless the picked
				// sheet has no DBID of its own (negative) but has a parent, in which case that
				// parent is inherited.
				EntitySheet entitySheet = new EntitySheet(sheet);
				entitySheet.DBID = -1;
				entitySheet.DBIDParent = sheet.DBID;
				if (sheet.DBID < 0 && sheet.DBIDParent >= 0)
				{
					entitySheet.DBIDParent = sheet.DBIDParent;
				}
				entitySheet.ExtraTexts.Clear();
				entitySheet.LockedParts = ad.ajm.dkb();
				entitySheet.Geometry = SheetGeom;
				CoreAPI.AddEntity(CoreAPI.CurrentDrawing, entitySheet);
				CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
			}
		}

		/// <summary>
		/// Builds the sheet region: the hole outline, plus the grown outlines and leads of parts
		/// whose start lies inside it, plus the parent sheet's holes, the sheet shrunk by the
		/// offset round them.
		/// </summary>
		private Region2d AddHolesTosheet(Poly2d hole, EntitySheet sht, double off)
		{
			CamAPI.GetMatMacOrDefault(out var mat, out var mac);
			Region2d res = new Region2d();
			res.Add(hole);
			CoreAPI.TraverseEntities(delegate(LinkListNode<Entity> e)
			{
				if (e.Data is EntityPart)
				{
					EntityPart entityPart = e.Data as EntityPart;
					if (!entityPart.Part.Part.VoidPart)
					{
						foreach (Matrix2d item in entityPart.Tools.ComputeGhostTransforms())
						{
							for (int i = 0; i < entityPart.Part.Part.Geometry.Count; i++)
							{
								Poly2d poly2d = entityPart.Part.Part.Geometry[i].ToPoly();
								poly2d.Transform(entityPart.Matrix * item);
								// Only outer outlines (positive) whose start point lies in the hole
								// are added, so only their area is taken from the new sheet.
								if (poly2d.Direction == Direction.Positive && hole.Contains(poly2d.Start))
								{
									Region2d leads = new Region2d();
									for (int j = 0; j < entityPart.Part.OperationsCount; j++)
									{
										PrepBase prepBase = entityPart.Part.OperationsGet(j);
										if (prepBase.Index == i && prepBase is PrepCut && prepBase.Source == CuttingSource.Contour)
										{
											leads.Add((prepBase as PrepCut).GetLeadCollisionGeometry(mac, mat));
										}
									}
									leads.Transform(entityPart.Matrix * item);
									// Each nested part is grown by the offset and merged with its
									// leads, and only the positive pieces of that union are added
									// to the sheet region.
									Region2d grown = poly2d.OffsetUnion(off, OffsetGapType.Square, 0.0);
									grown = AddLeadGeometry(grown, leads);
									foreach (Poly2d piece in grown)
									{
										if (piece.Direction == Direction.Positive)
										{
											res.Add(piece);
										}
									}
								}
							}
						}
					}
				}
			});
			// Holes of the parent sheet that start inside the new outline carry over, offset by
			// minus the offset distance.
			foreach (Poly2d sheetHole in sht.Geometry)
			{
				if (sheetHole.Direction == Direction.Negative && hole.Contains(sheetHole.Start))
				{
					res.Add(sheetHole.OffsetUnion(0.0 - off, OffsetGapType.Square, 0.0));
				}
			}
			res.Normalize();
			return res;
		}

		private Region2d SubstractLeadGeometry(Region2d holereg, Region2d leads)
		{
			// With no leads the same region object is returned unchanged.
			if (leads.Count <= 0)
			{
				return holereg;
			}
			Region2d minuend = new Region2d(holereg);
			Region2d region2d = new Region2d();
			foreach (Poly2d lead in leads)
			{
				Poly2d poly2d = new Poly2d(lead);
				// Open leads are swelled by 0.1 so they enclose an area that can be subtracted.
				if (!poly2d.Closed)
				{
					poly2d = poly2d.Swell(0.1);
				}
				poly2d.Direction = Direction.Undefined;
				region2d.Add(poly2d);
			}
			// Both regions are flattened before the Clipper booleans, then arc-fitted afterwards.
			minuend = minuend.Flatten();
			region2d = region2d.Flatten();
			region2d = ClipperBoolean.Union(region2d);
			minuend = ClipperBoolean.Subtract(minuend, region2d);
			minuend = minuend.ArcFit();
			return minuend;
		}

		private Region2d AddLeadGeometry(Region2d holereg, Region2d leads)
		{
			// Same lead preparation as SubstractLeadGeometry, but the leads are united with the
			// region instead of removed.
			if (leads.Count <= 0)
			{
				return holereg;
			}
			Region2d region2d = new Region2d(holereg);
			foreach (Poly2d lead in leads)
			{
				Poly2d poly2d = new Poly2d(lead);
				if (!poly2d.Closed)
				{
					poly2d = poly2d.Swell(0.1);
				}
				poly2d.Direction = Direction.Undefined;
				region2d.Add(poly2d);
			}
			region2d = region2d.Flatten();
			region2d = ClipperBoolean.Union(region2d);
			region2d = region2d.ArcFit();
			return region2d;
		}

		private EntitySheet FindSheetAtPos(Point2d pickpt)
		{
			EntitySheet res = null;
			// Every sheet in model space is checked and res is overwritten on each hit, so the
			// last one containing the point wins; the result is null when none does.
			CoreAPI.TraverseEntities(CoreAPI.CurrentDrawing.ModelSpace.Data, delegate(LinkListNode<Entity> ent)
			{
				EntitySheet entitySheet = ent.Data as EntitySheet;
				if (entitySheet != null && entitySheet.Geometry.Contains(pickpt))
				{
					res = entitySheet;
				}
			});
			return res;
		}
	}
}
