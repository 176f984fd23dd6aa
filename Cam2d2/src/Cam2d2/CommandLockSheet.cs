using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;

namespace Cam2d2
{
	/// <summary>
	/// Builds a new sheet whose geometry has the selected parts, leads and shapes cut out of it,
	/// and then erases the selection including the old sheets.
	/// </summary>
	public class CommandLockSheet : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = DALVEREX.DORROTRA.LTF.Lock;
			unique_id = M.spe();
		}

		public void Execute()
		{
			if (!CoreAPI.clu(M.ksa()))
			{
				return;
			}

			Machine2 mac;
			Material2 mat;
			CamAPI.GetMatMacOrDefault(out mat, out mac);

			List<EntityText> textents = new List<EntityText>();
			InputSelect isel = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.Reselect);

			double textheight; //textheight now implemented in sheet
			int textcolor = CadColor.Magenta; //Colors are base on Drawing Color and not Autocad color.)

			// Välj ark.
			if (isel.Activate() != InputResult.OK)
			{
				return;
			}

			List<LinkListNode<Entity>> sellist = new List<LinkListNode<Entity>>();
			foreach (LinkListNode<Entity> llsheets in isel.SelectedEntites)
			{
				if (llsheets.Data is EntitySheet)
				{
					sellist.Add(llsheets);
				}
			}

			if (sellist.Count <= 0)	//Selection does not contain Sheet Entity -> Skip.
			{
				return;
			}


			foreach (LinkListNode<Entity> llsheet in sellist)
			{
				EntitySheet sheet = (EntitySheet)llsheet.Data;
				Extents2d sheetext = sheet.Extents;

				textheight = sheet.TextHeight;
				textents.Clear();
				Region2d unionpolys = new Region2d(); // SolidUnion, som används sist och som bekräftar den slutgiltiga ytan. 
				Region2d reg = new Region2d(); // Det låsta arket.
				foreach (Poly2d ply in sheet.Geometry.Polys)
				{
					// Counter-clockwise polys are kept as the sheet outline. The others are turned
					// counter-clockwise and joined with the cut-outs, so existing holes merge with the new
					// ones.
					if (ply.Direction == Direction.CCW)
						reg.Add(new Poly2d(ply));
					else
					{
						Poly2d tmpPoly = new Poly2d(ply);
						tmpPoly.Direction = Direction.CCW;
						unionpolys.Polys.Add(tmpPoly);
					}
				}
				// Only objects whose extents overlap the sheet's outer contour contribute to it.
				Extents2d outerext = reg.Extents;

				List<LockedPartInfo> lpi = new List<LockedPartInfo>();
				List<Poly2d> openvoid = new List<Poly2d>();

				foreach (LinkListNode<Entity> ent in isel.SelectedEntites)
				{
					if (ent.Data is EntitySheet)
					{
						continue;
					}

					EntityPart ep = ent.Data as EntityPart;
					if (ep != null)
					{
						foreach (Poly2d ply in new Region2d(ep.CollisionGeometry(true, true, true, false)))
						{
							if (ply.Closed && ply.Direction == Direction.CCW && ply.Extents.Overlaps(outerext))
							{
								// The part outline is grown by the tool diameter so the hole also
								// covers the cutting width.
								Poly2d p = ply.Offset(mac.ToolDiameter, OffsetGapType.Square);
								unionpolys.Add(p);
							}
						}

						//Open void subtraction from sheet
						if (ep.Part.Part.VoidPart && ep.Part.Part.Name.ToUpper() == "OPEN VOID")
						{
							Region2d opVoid = ep.Part.Part.ToRegionAll();
							opVoid.Transform(ep.Matrix);
							foreach (Matrix2d m in ep.Tools.ComputeGhostTransforms())
							{
								Region2d tmp = new Region2d(opVoid);
								tmp.Transform(m);
								foreach (Poly2d p in tmp)
								{
									if (!p.Closed)	//Only Open PolyArcSpline
										openvoid.Add(p);
								}
							}
						}

						foreach (Poly2d ply in ep.ToRegion())
						{
							if (ply.Closed && ply.Direction == Direction.CCW && ply.Extents.Overlaps(outerext))
							{
								string pname = ep.Part.Part.Name.Trim();
								if (pname != M.dkb())
								{
									// The text height is kept at least 0.001, so a sheet with a
									// zero or negative text height still gives measurable text
									// extents for placement.
									EntityText et = new EntityText(M.edn(), pname, Point2d.Origo, 0d, Math.Max(.001, textheight));
									Point2d p = PlaceTextRectangle(ply, et.Extents);
									lpi.Add(new LockedPartInfo(ep, p));
									et.Transform(Matrix2d.CreateTranslation(p.x, p.y));
									et.Color = textcolor;
								}
							}
						}

						// Leaders
						foreach (Poly2d ply in ep.GetLeads())
						{
							// Only open leads with a length are swelled by the tool diameter into
							// closed areas; closed leads add nothing.
							if (ply.Length > 0 && ply.Extents.Overlaps(outerext))
							{
								if (!ply.Closed)
								{
									Poly2d p = ply.Swell(mac.ToolDiameter);
									unionpolys.Add(p);
								}
							}
						}
					}
					else if (ent.Data is EntityText)
					{
						EntityText et = ent.Data as EntityText;
						et.Color = textcolor;
						if (et.Extents.Overlaps(outerext))
							textents.Add(et);
					}
					else
					{
						// Other objects are sampled at a quarter scale and counted only if closed,
						// forced counter-clockwise so they union as solids.
						foreach (Poly2d ply in ent.Data.ToRegion(0.25).Polys) // Gör dessa om till Poly2d
						{
							if (ply.Closed && ply.Extents.Overlaps(outerext))
							{
								ply.Direction = Direction.CCW;
								unionpolys.Add(ply);
							}
						}
					}
				}

				// The union runs on line-flattened polys with a tolerance of 0.1, then arcs are
				// refitted to a tolerance tied to the height. For example, 1500 high gives 0.5.
				unionpolys = ClipperBoolean.Union(unionpolys.Flatten(0.1, FlattenMode.LinesMode));
				unionpolys = unionpolys.ArcFit(unionpolys.Extents.Height / 3000);
				foreach (Poly2d ply in unionpolys)
				{
					if (!ply.Closed)
					{
						ply.Closed = true;
						reg.Add(ply);
					}
					else if (ply.Direction == Direction.CCW)
					{
						// Solid union results are turned clockwise so they act as holes in the
						// locked sheet. Clockwise results are dropped.
						ply.Direction = Direction.CW;
						reg.Add(ply);
					}
				}

				// Nu är allt inskrivet i unionpolys, som kommer att bli GEOMETRYN till det nya arket.
				EntitySheet plate = new EntitySheet(sheet);
				plate.DBID = -1; // Nytt DBID.
				plate.DBIDParent = sheet.DBID;

				// When the source sheet is itself unsaved (negative DBID), the new sheet inherits
				// its parent so the chain points back to a saved sheet.
				if (sheet.DBID < 0 && sheet.DBIDParent >= 0)
				{
					plate.DBIDParent = sheet.DBIDParent;
				}

				// Reg Här är de Poly2d som skall in i geometryn hos det låsta arket.
				// The holes take away where they lie on the outline: the union by positive winding.
				plate.Geometry = PolyClip2d.Union(reg, false, false);

				plate.ExtraTexts.AddRange(textents);
				plate.AppendLockedParts(lpi);

				// KLART. NU KAN DETTA ARK SPARAS
				LinkListNode<Entity> llnnew = CoreAPI.AddEntity(CoreAPI.CurrentDrawing, plate);

				if (openvoid.Count > 0)
				{
					// The sheet is split along the open-void curves, and the undivided sheet is
					// then erased.
					CommandDivideSheet.Apply(new List<LinkListNode<Entity>> { llnnew }, openvoid);
					CoreAPI.CurrentDrawing.EraseEntity(llnnew);
				}
			}
			// Erases every selected entity, not only the sheets: parts, texts and shapes go too.
			CoreAPI.CurrentDrawing.EraseEntities(isel.SelectedEntites);
			CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
		}

		/// <summary>
		/// Does the same work as Execute for one sheet without a selection, looking at all
		/// model-space objects that overlap it, or only parts when partsonly is true. It returns
		/// the new sheet without adding it or erasing anything.
		/// </summary>
		public static EntitySheet Lock(EntitySheet sheet, bool partsonly = false)
		{
			Machine2 mac;
			Material2 mat;
			CamAPI.GetMatMacOrDefault(out mat, out mac);

			Extents2d sheetext = sheet.Extents;

			double textheight = sheet.TextHeight;
			int textcolor = CadColor.Magenta; //Colors are base on Drawing Color and not Autocad color.)

			List<EntityText> textents = new List<EntityText>();
			Region2d unionpolys = new Region2d(); // SolidUnion, som används sist och som bekräftar den slutgiltiga ytan. 
			Region2d reg = new Region2d(); // Det låsta arket.
			foreach (Poly2d ply in sheet.Geometry.Polys)
			{
				if (ply.Direction == Direction.CCW)
					reg.Add(new Poly2d(ply));
				else
				{
					Poly2d tmpPoly = new Poly2d(ply);
					tmpPoly.Direction = Direction.CCW;
					unionpolys.Polys.Add(tmpPoly);
				}
			}
			Extents2d outerext = reg.Extents;

			List<LockedPartInfo> lpi = new List<LockedPartInfo>();
			List<Poly2d> openvoid = new List<Poly2d>();

			CoreAPI.TraverseEntities(CoreAPI.CurrentDrawing.ModelSpace.Data, delegate(LinkListNode<Entity> ent)
			{
				if (ent.Data is EntitySheet)
				{
					return;
				}
				if (partsonly && !(ent.Data is EntityPart))
				{
					return;
				}
				// A whole-entity overlap pre-check skips objects clear of the sheet before any
				// geometry is built.
				if (!ent.Data.Extents.Overlaps(outerext))
				{
					return;
				}

				EntityPart ep = ent.Data as EntityPart;
				if (ep != null)
				{
					foreach (Poly2d ply in new Region2d(ep.CollisionGeometry(true, true, true, false)))
					{
						if (ply.Closed && ply.Direction == Direction.CCW && ply.Extents.Overlaps(outerext))
						{
							Poly2d p = ply.Offset(mac.ToolDiameter, OffsetGapType.Square);
							unionpolys.Add(p);
						}
					}

					//Open void subtraction from sheet
					if (ep.Part.Part.VoidPart && ep.Part.Part.Name.ToUpper() == "OPEN VOID")
					{
						Region2d opVoid = ep.Part.Part.ToRegionAll();
						opVoid.Transform(ep.Matrix);
						// Unlike Execute, ghost transforms are not applied here, and the collected
						// open voids are never used for dividing.
						foreach (Poly2d p in opVoid)
						{
							if (!p.Closed)	//Only Open PolyArcSpline
								openvoid.Add(p);
						}
					}

					foreach (Poly2d ply in ep.ToRegion())
					{
						if (ply.Closed && ply.Direction == Direction.CCW && ply.Extents.Overlaps(outerext))
						{
							string pname = ep.Part.Part.Name.Trim();
							if (pname != M.dkb())
							{
								EntityText et = new EntityText(M.edn(), pname, Point2d.Origo, 0d, Math.Max(.001, textheight));
								Point2d p = PlaceTextRectangle(ply, et.Extents);
								lpi.Add(new LockedPartInfo(ep, p));
								et.Transform(Matrix2d.CreateTranslation(p.x, p.y));
								et.Color = textcolor;
							}
						}
					}

					// Leaders
					foreach (Poly2d ply in ep.GetLeads())
					{
						if (ply.Length > 0 && ply.Extents.Overlaps(outerext))
						{
							if (!ply.Closed)
							{
								Poly2d p = ply.Swell(mac.ToolDiameter);
								unionpolys.Add(p);
							}
						}
					}
				}
				else if (ent.Data is EntityText)
				{
					EntityText et = ent.Data as EntityText;
					et.Color = textcolor;
					textents.Add(et);
				}
				else
				{
					foreach (Poly2d ply in ent.Data.ToRegion(0.25).Polys) // Gör dessa om till Poly2d
					{
						if (ply.Closed && ply.Extents.Overlaps(outerext))
						{
							ply.Direction = Direction.CCW;
							unionpolys.Add(ply);
						}
					}
				}
			});

			unionpolys = ClipperBoolean.Union(unionpolys.Flatten(0.1, FlattenMode.LinesMode));
			unionpolys = unionpolys.ArcFit(unionpolys.Extents.Height / 3000);
			foreach (Poly2d ply in unionpolys)
			{
				if (!ply.Closed)
				{
					ply.Closed = true;
					reg.Add(ply);
				}
				else if (ply.Direction == Direction.CCW)
				{
					ply.Direction = Direction.CW;
					reg.Add(ply);
				}
			}

			// Nu är allt inskrivet i unionpolys, som kommer att bli GEOMETRYN till det nya arket.
			EntitySheet plate = new EntitySheet(sheet);
			plate.DBID = -1; // Nytt DBID.
			plate.DBIDParent = sheet.DBID;

			if (sheet.DBID < 0 && sheet.DBIDParent >= 0)
			{
				plate.DBIDParent = sheet.DBIDParent;
			}

			// Reg Här är de Poly2d som skall in i geometryn hos det låsta arket.
			plate.Geometry = PolyClip2d.Union(reg, false, false);

			plate.ExtraTexts.AddRange(textents);
			plate.AppendLockedParts(lpi);

			return plate;
		}
		/// <summary>
		/// Tests a 20 by 20 grid of positions across the poly's extents. It prefers the position
		/// whose text rectangle has the most corners inside and whose centre lies furthest from the
		/// contour, and returns that rectangle's bottom-left.
		/// </summary>
		static Point2d PlaceTextRectangle(Poly2d ply, Extents2d origoext)
		{
			Point2d p = ply.Start;
			double dist = 0d;
			int cornercount = 0;
			Extents2d poly_ext = ply.Extents;
			for (int x = 0; x < 20; x++)
			{
				// Dividing by 19 makes the 20 steps reach both edges, from BottomLeft to
				// BottomLeft plus Width.
				double xx = poly_ext.BottomLeft.x + (poly_ext.Width / 19) * x;
				for (int y = 0; y < 20; y++)
				{
					// Loop through the contract and check if the corners are contained within the contour.
					double yy = poly_ext.BottomLeft.y + (poly_ext.Height / 19) * y;

					int corners = 0;
					Extents2d testext = new Extents2d(origoext);
					testext.Translate(xx, yy);
					if (ply.Contains(testext.BottomLeft)) { corners++; }
					if (ply.Contains(testext.TopLeft)) { corners++; }
					if (ply.Contains(testext.BottomRight)) { corners++; }
					if (ply.Contains(testext.TopRight)) { corners++; }

					Point2d cp = testext.Center;
					double dist2 = ply.Distance(cp);
					bool contained = ply.Contains(cp);
					// A candidate only counts if the rectangle centre lies inside. If none does,
					// the poly start point is returned.
					if (contained)
					{
						if (corners > cornercount || (corners == cornercount && dist2 > dist))
						{
							dist = dist2;
							cornercount = corners;
							p = testext.BottomLeft;
						}
					}
				}
			}
			return p;
		}
	}
}
