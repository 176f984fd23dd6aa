/*
 * Provides an interactive placement tool. A ghost of the selected entities follows the cursor, and
 * each click adds a transformed copy to the current drawing, shifted to a nearby spot that does
 * not collide with what is already there. The constructor and every option that changes rotation,
 * mirroring, gap or accuracy run CalcGrid, which rebuilds the collision outlines (polys, bb) and
 * drops the cached grid. The next click then rebuilds that grid. A click flows OnMouseDown →
 * CalculateBump → FindBestPos → Bump: nearby drawing geometry becomes an obstacle grid, the
 * nearest free cell offset is chosen, and the copy is slid back toward the obstacles. Added clones
 * go into undo, and placed and copies feed the status text.
 */
using System;
using System.Collections.Generic;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;

namespace Cam2d2 {
	/// <summary>
	/// A point-input command. BasePoint starts at the selection's centre and, after each placement,
	/// moves to the bumped click position.
	/// </summary>
	class InputBump : InputPoint {
		/// <summary>
		/// Exposes the entities this tool has added to the drawing, in the order they were added.
		/// </summary>
		public List<LinkListNode<Entity>> Nested {
			get { return undo; }
		}

		/// <summary>
		/// Half a degree in radians, the step used by the smooth rotate options.
		/// </summary>
		private double smallrot = 0.5 / 180.0 * Math.PI;
		/// <summary>
		/// Labels for the accuracy levels, indexed by curqual. The start value 1 is the second
		/// label, and acc is 1.0 at that level.
		/// </summary>
		private string[] quals = new string[4];
		private int curqual = 1;
		/// <summary>
		/// dist1, dist2 and dist3 are the gap candidates chosen by partdist: 0 is the material part
		/// distance, 1 the tool diameter, 2 the custom value.
		/// </summary>
		private double dist1 = 1.0;
		private double dist2 = 2;
		public double dist3 = 2;
		/// <summary>
		/// Scales both the flatten tolerance (acc * 0.2) and the grid cell size. CalcGrid sets it
		/// from curqual.
		/// </summary>
		private double acc=1.0;
		
		private Drawing drw;
		/// <summary>
		/// Scratch region rebuilt by GetReg. The constructor reads its extents, and painting draws
		/// it as the ghost.
		/// </summary>
		private Region2d reg=new Region2d();
		/// <summary>
		/// User rotation in radians about basept, accumulated by the rotate and Align options.
		/// baserot stays 0 in this class.
		/// </summary>
		private double rot;
		private bool MirrorV;
		private bool MirrorH;
		private double baserot;
		private List<LinkListNode<Entity>> ents;
		private Point2d basept;
		/// <summary>
		/// Offset of the click from the previous BasePoint, with components under 1e-6 snapped to
		/// exactly 0. With the anchor on, a zero component makes FindBestPos and Bump keep motion
		/// to one axis.
		/// </summary>
		double Dx, Dy;
		/// <summary>
		/// Extents of polys in the unplaced frame, the frame centred on basept.
		/// </summary>
		private Extents2d bb;
		private List<Poly2d> polys;
		/// <summary>
		/// Built lazily on the first click after CalcGrid, because CalcGrid sets it to null.
		/// </summary>
		private SpanGrid grid;
		/// <summary>
		/// Smallest remaining quantity over the non-void parts in the selection. It stays -1 when
		/// there is no such part, and ShowCopies then omits the total.
		/// </summary>
		private int copies = -1;
		public int partdist;
		double dist;
		private List<LinkListNode<Entity>> undo;
		int DrawColor=0xffffff;
		private bool debug=false;

		private Machine2 mac;
		private Material2 mat;

		int placed = 0;
		/// <summary>
		/// When true, OnMouseDown places nothing.
		/// </summary>
		bool selfintersect;
		bool nocollisioncheck;
		/// <summary>
		/// Order matters here: dist must be chosen before CalcGrid offsets by it, and basept must
		/// come from the region's centre before CalcGrid rotates and mirrors about it.
		/// </summary>
		public InputBump(Drawing drw, List<LinkListNode<Entity>> ents,bool nocollisioncheck,int partdist,double dist3) : base(null, GetPointFlags.None, null) {
			CamAPI.GetMatMacOrDefault(out mat, out mac);
			this.drw = drw;
			this.ents = ents;
			this.partdist = partdist;
			this.dist3 = dist3;
			if(!CoreAPI.IsDarkBackground())
				DrawColor = 0x000000;

			// Remaining count per part is quantity minus copies already on sheets, clamped at 0.
			// Example: quantities 10 and 6 with 7 and 1 on sheets give 3 and 5, so copies becomes
			// 3. A part missing from the dictionary keeps q = 0.
			Dictionary<Guid, int> onsheets = CamAPI.CountPartsOnSheets();
			foreach(LinkListNode<Entity> node in ents) {
				if(node.Data is EntityPart) {
					PartDef pd = (node.Data as EntityPart).Part.Part;
					if(!pd.VoidPart) {
						int q = 0;
						if(onsheets.ContainsKey(pd.guid))
							q = pd.Quantity - onsheets[pd.guid];
						if(q < 0)
							q = 0;
						if(copies < 0 || q < copies)
							copies = q;
					}
				}
			}

			this.nocollisioncheck = nocollisioncheck;
			baserot = 0;
			quals[0] = LTF.Rough;
			quals[1] = LTF.Normal;
			quals[2] = LTF.Fine;
			quals[3] = LTF.XFine;
			undo = new List<LinkListNode<Entity>>();
			// Gap candidates come from the current material and machine. dist then takes the one
			// selected by partdist.
			dist1 = mat.PartDistance;
			dist2 = mac.ToolDiameter;
			dist3 = mac.ToolDiameter;
			dist = GetPartDistance();
			// The identity transform gives the untransformed outline, whose centre becomes the
			// pivot for rotation and mirroring.
			GetReg(ents, new Matrix2d());
			basept = reg.Extents.Center;
			CalcGrid();
			base.BasePoint = new Point2d(basept);
			CoreAPI.CurrentDrawing.Variables.LastPoint = new Point2d(basept);
			ShowCopies();
		}

		/// <summary>
		/// Any partdist outside 0 to 2 falls back to dist1.
		/// </summary>
		double GetPartDistance() {
			if(partdist == 0)
				return dist1;
			else if(partdist == 1)
				return dist2;
			else if(partdist == 2)
				return dist3;
			return dist1;
		}
		
		/// <summary>
		/// Fills the shared reg with the outlines of ents moved by mat. Each part's collision
		/// geometry is added once per tool ghost transform, after mat is applied. Any other entity
		/// whose region is a single closed left-winding contour has that contour reversed before it
		/// is added.
		/// </summary>
		private void GetReg(List<LinkListNode<Entity>> ents, Matrix2d mat) {
			reg.Clear();
			foreach(LinkListNode<Entity> node in ents) {
				if(node.Data is EntityPart) {
					EntityPart ep = node.Data as EntityPart;
					Region2d ep_reg = new Region2d(ep.CollisionGeometry(false, true, true, false));
					ep_reg.Transform(mat);
					foreach(Matrix2d tool_m in ep.Tools.ComputeGhostTransforms()) {
						Region2d tool_reg = new Region2d(ep_reg);
						tool_reg.Transform(tool_m);
						reg.Add(tool_reg);
					}
				} else {
					Region2d r = node.Data.ToRegion();
					r.Transform(mat);
					if(r.Count == 1 && r[0].Closed && r[0].Direction == Direction.Left)
						r[0].Reverse();
					reg.Add(r);
				}				
			}
		}

		/// <summary>
		/// Rebuilds polys in the current orientation. Each outline is rotated, then mirrored about
		/// the vertical and then the horizontal line through basept. Mirroring flips winding, so
		/// ReversePolys follows each mirror to restore it. The gap is then applied, and finally the
		/// box, grid and acc are reset.
		/// </summary>
		void CalcGrid() {
			polys = new List<Poly2d>();
			foreach(LinkListNode<Entity> node in ents) {
				Region2d reg = new Region2d();
				if(node.Data is EntityPart) {
					EntityPart part = node.Data as EntityPart;
					Region2d ep_reg = new Region2d(part.CollisionGeometry(false, true, true, false));
					ep_reg.Rotate(-baserot);
					ep_reg.Rotate(rot, basept);
					if(MirrorV) {
						ep_reg.Mirror(basept, basept + Point2d.YAxis);
						ep_reg.ReversePolys();
					}
					if(MirrorH) {
						ep_reg.Mirror(basept, basept + Point2d.XAxis);
						ep_reg.ReversePolys();
					}
					foreach(Matrix2d tool_m in part.Tools.ComputeGhostTransforms()) {
						Region2d tool_reg = new Region2d(ep_reg);
						tool_reg.Transform(tool_m);
						reg.Add(tool_reg);
					}
				} else {
					reg = node.Data.ToRegion();
					reg.Rotate(-baserot);
					reg.Rotate(rot, basept);
					if(MirrorV) {
						reg.Mirror(basept, basept + Point2d.YAxis);
						reg.ReversePolys();
					}
					if(MirrorH) {
						reg.Mirror(basept, basept + Point2d.XAxis);
						reg.ReversePolys();
					}
				}
				// A lone closed contour winding right is reversed so it takes the outer-contour
				// path below and gets the gap.
				if(reg.Count == 1 && reg[0].Closed && reg[0].Direction == Direction.Right)
					reg[0].Reverse();
				foreach(Poly2d p in reg) {
					if(p.NodeCount < 2)
						continue;
					Poly2d off = new Poly2d(p);
					// Only outer contours winding left are offset by the gap. Closed contours
					// winding right are not added, so they never collide.
					if(p.Closed && p.Direction == Direction.Left) {
						off = off.OffsetRound(dist);
						off = off.Flatten(acc * 0.2,FlattenMode.Unsafe);
						polys.Add(off);
						continue;
					}
					// Open polylines become closed bands around the line: dist 2 gives a band
					// reaching 2 to each side. A gap of 0 or less still gets a 0.001 band so the
					// line keeps an area.
					if(!p.Closed) {
						if(dist <= 0)
							off = off.Swell(0.001);
						else
							off = off.Swell(dist);
						off = off.Flatten(acc * 0.2,FlattenMode.Unsafe);
						polys.Add(off);
					}
				}
			}
			// Drops outlines of length 0.001 or less, which the offset or swell can leave nearly
			// empty.
			List<Poly2d> polys2 = new List<Poly2d>();
			foreach(Poly2d p in polys) {
				if(p.Length > 0.001)
					polys2.Add(p);
			}
			polys = polys2;
			bb = new Extents2d();
			for(int i=0; i<polys.Count; i++) {
				bb.Append(polys[i].Extents);
				if(debug)
					CadAPI.AddPoly(polys[i],CadColor.Magenta);
			}
			// Forces OnMouseDown to rebuild the grid from the new outlines and cell size.
			grid = null;
			acc = 1.0;
			// Quality 0 gives acc 2, 1 gives 1, 2 gives 0.5, and 3 gives 0.1.
			if(curqual == 0)
				acc = 2;
			else if(curqual == 2)
				acc = 0.5;
			else if(curqual == 3)
				acc = 0.1;
		}

		public override void OnActivate(bool active) {
			if(active)
				CoreAPI.Echo(MakePrompt(LTF.PlaceObject, null));			
			base.OnActivate(active);
		}

		/// <summary>
		/// The quality and distance labels embed the current values, so the menu shows the state
		/// when it is built.
		/// </summary>
		public override void GetCmdOptions(List<CmdOption> res) {
			res.Add(new CmdOption("Rotate",LTF.Rotate + "  " + Format.AngleToString(drw,Math.PI,false,true),null,CommandOptionFlag.RightMenu,new ShortCutEx("OaOb")));
			res.Add(new CmdOption("RotateM", LTF.Rotate + "  " + Format.AngleToString(drw, Math.PI/4, false, true), null, CommandOptionFlag.RightMenu,new ShortCutEx("aO")));
			res.Add(new CmdOption("RotateP",LTF.Rotate + LTF.CounterClockwise,null,CommandOptionFlag.RightMenu,new ShortCutEx("Oa")));
			res.Add(new CmdOption("RotateSP",LTF.RotateSmooth + LTF.CounterClockwise,null,CommandOptionFlag.RightMenu, new ShortCutEx("OA")));
			res.Add(new CmdOption("RotateSM",LTF.RotateSmooth + LTF.Clockwise,null,CommandOptionFlag.RightMenu,new ShortCutEx("Ob")));
			res.Add(new CmdOption("MirrorV",LTF.Mirror + "  " + LTF.Vertical + LTF.CounterClockwise,null,CommandOptionFlag.RightMenu,new ShortCutEx("OBaja")));
			res.Add(new CmdOption("MirrorH",LTF.Mirror + "  " + LTF.Horizontal + LTF.CounterClockwise,null,CommandOptionFlag.RightMenu,new ShortCutEx("A")));
			res.Add(new CmdOption("Reset",LTF.Reset,null,CommandOptionFlag.RightMenu,new ShortCutEx("OABl")));
			res.Add(new CmdOption("MoveCopy",LTF.ToggleMoveCopy,null,CommandOptionFlag.RightMenu,new ShortCutEx("Oja")));
			res.Add(new CmdOption("Undo",LTF.Undo,Glyphs.Undo,CommandOptionFlag.RightMenu,new ShortCutEx("Ib")));
			res.Add(new CmdOption("Align",LTF.Align, null, CommandOptionFlag.RightMenu, new ShortCutEx("bBAr")));
			res.Add(new CmdOption("ToggleQuality",LTF.ToggleAccuracy+ "  " + quals[curqual] + "  ",null,CommandOptionFlag.RightMenu,new ShortCutEx("OEb")));
			res.Add(new CmdOption("ToggleDist",LTF.TogglePartDistance + "  " + Format.DistToString(drw,dist,true,true) + "  ",null,CommandOptionFlag.RightMenu,new ShortCutEx("Ocb")));
			res.Add(new CmdOption("CusDist",LTF.CustomDistance,null,CommandOptionFlag.RightMenu, new ShortCutEx("Oc")));
			res.Add(new CmdOption("ToggleColor",LTF.ToggleColor,null,CommandOptionFlag.RightMenu, new ShortCutEx("Od")));
		}

		/// <summary>
		/// Options that change orientation, gap or accuracy call CalcGrid before redrawing, so the
		/// collision outlines match the ghost that is drawn.
		/// </summary>
		public override void OnCmdOption(CmdOption opt) {
			if(opt.ID == "RotateM") {
				CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.Rotate + "  " + Format.AngleToString(drw, Math.PI/4, false, true)));
				rot += Math.PI / 4;
				CalcGrid();
				CoreAPI.Echo(MakePrompt(LTF.PlaceObject, null));
				CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
			} else if(opt.ID == "ToggleColor") {
				DrawColor = DrawColor == 0xffffff ? 0 : 0xffffff;
				CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
			} else if(opt.ID == "Debug") {
				debug = !debug;
			} else if(opt.ID == "Rotate") {
				CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.Rotate + "  " + Format.AngleToString(drw,Math.PI, false, true)));
				rot += Math.PI;
				CalcGrid();
				CoreAPI.Echo(MakePrompt(LTF.PlaceObject, null));
				CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
			} else if(opt.ID == "RotateP") {
				CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.Rotate + "  " + Format.AngleToString(drw, -Math.PI/4, false, true)));
				rot -= Math.PI / 4;
				CalcGrid();
				CoreAPI.Echo(MakePrompt(LTF.PlaceObject, null));
				CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
			} else if(opt.ID == "RotateSP") {
				CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.Rotate + "  " + LTF.CounterClockwise));
				rot += smallrot;
				CalcGrid();
				CoreAPI.Echo(MakePrompt(LTF.PlaceObject, null));
				CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
			} else if(opt.ID == "RotateSM") {
				CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.Rotate + "  " + LTF.Clockwise));
				rot -= smallrot;
				CalcGrid();
				CoreAPI.Echo(MakePrompt(LTF.PlaceObject, null));
				CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
			} else if(opt.ID == "MirrorV") {
				CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.Mirror));
				MirrorV = !MirrorV;
				CalcGrid();
				CoreAPI.Echo(MakePrompt(LTF.PlaceObject, null));
				CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
			} else if(opt.ID == "MirrorH") {
				CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.Mirror));
				MirrorH = !MirrorH;
				CalcGrid();
				CoreAPI.Echo(MakePrompt(LTF.PlaceObject, null));
				CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
			} else if(opt.ID == "Reset") {
				CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.Reset));
				rot = 0;
				CalcGrid();
				CoreAPI.Echo(MakePrompt(LTF.PlaceObject, null));
			} else if(opt.ID == "MoveCopy") {
				CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.ToggleMoveCopy));
				// Only the first entity is checked. If the selection sits in a drawing it is
				// erased (move mode); otherwise the originals are added back (copy mode).
				if(ents[0].Data.Drawing != null)
					drw.EraseEntities(ents);
				else
					foreach(LinkListNode<Entity> node in ents)
						CoreAPI.AddEntity(CoreAPI.CurrentDrawing,node.Data);
				CoreAPI.Echo(MakePrompt(LTF.PlaceObject, null));
				CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
			} else if(opt.ID == "Undo") {
				// Treats one placement as ents.Count undo entries and erases that many from the
				// end. Example: 3 selected and 7 recorded erases entries 6, 5 and 4, leaving 4.
				if(undo.Count == 0) {
					CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.Undo + Format.Seperator + LTF.NothingToUndo));
					return;
				}
				CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.Undo));
				int echos = Math.Min(ents.Count, undo.Count);
				for(int i = 0; i < echos; i++)
					drw.EraseEntity(undo[undo.Count - i - 1]);
				undo.RemoveRange(undo.Count - echos, echos);
				CoreAPI.Echo(MakePrompt(LTF.PlaceObject, null));
				CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
				placed--;
				ShowCopies();
			} else if(opt.ID == "Align") {
				CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.Align));

				// The grid is rebuilt only when Align changed rot.
				if(Align())
					CalcGrid();

				CoreAPI.Echo(MakePrompt(LTF.PlaceObject, null));
				CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
			} else if(opt.ID == "ToggleQuality") {
				// Cycles quality 1 → 2 → 3 → 0 → 1.
				curqual = (curqual + 1) % 4;
				CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.ToggleAccuracy + "  " + quals[curqual] + "  "));
				CalcGrid();
				CoreAPI.Echo(MakePrompt(LTF.PlaceObject, null));
				CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
			} else if(opt.ID == "ToggleDist") {
				// Cycles the gap source 0 → 1 → 2 → 0, then refreshes dist and the status text.
				partdist = (partdist + 1) % 3;
				dist = GetPartDistance();
				CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.TogglePartDistance + "  " + Format.DistToString(drw, dist, true, true) + "  "));
				CalcGrid();
				CoreAPI.Echo(MakePrompt(LTF.PlaceObject, null));
				ShowCopies();
				CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
			} else if(opt.ID == "CusDist") {
				double d;
				// A cancelled prompt leaves dist3, partdist and the outlines unchanged.
				if(CoreAPI.GetDist(out d,null,LTF.SpecifyDistance,dist3) != InputResult.Cancel) {
					dist3 = d;
					partdist = 2;
					dist = GetPartDistance();
					CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.CustomDistance+ "  " + Format.DistToString(drw, dist, true, true) + "  "));
					CalcGrid();
					CoreAPI.Echo(MakePrompt(LTF.PlaceObject, null));
					ShowCopies();
					CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
				}
			}
		}

		/// <summary>
		/// Shows the gap and the placed count, with "/copies" added when copies is known. Example:
		/// "…  2 mm; 3/5".
		/// </summary>
		void ShowCopies() {
			String distS = Format.DistToString(drw,dist,false,true);
			if(copies < 0)
				CoreAPI.TemporaryInfoText = LTF.Quick + "  " + distS + "; " + placed.ToString();
			else
				CoreAPI.TemporaryInfoText = LTF.Quick + "  " + distS + "; " + placed.ToString() + "/" + copies.ToString();
		}		

		/// <summary>
		/// Turns the ghost at the cursor so that one of its straight edges becomes parallel to a
		/// straight drawing edge it crosses, using the smallest such turn. Returns false when
		/// nothing crosses or every crossing pair is already parallel.
		/// </summary>
		bool Align() {
			Point2d cursorpos = CoreAPI.CursorWorldPosition;
			Matrix2d m = Matrix2d.CreateTranslation(cursorpos.x - basept.x, cursorpos.y - basept.y);
			Extents2d sbb = new Extents2d(bb);
			sbb.Transform(m);

			PlaneSweep2d ps = new PlaneSweep2d();

			// Drawing edges are tagged 0. Only straight edges that overlap the ghost's box at the
			// cursor are kept.
			for(LinkListNode<Entity> nodee = drw.ModelSpace.Data.Entities.First; nodee!=null; nodee = nodee.Next) {
				Region2d regee = nodee.Data.ToRegion();
				foreach(Poly2d p in regee) {
					if(p.Extents.Overlaps(sbb)) {
						for(int j = 0; j < p.EdgeCount; j++) {
							Arc2d a = p.Arc(j);
							if(a.Linear && a.Extents.Overlaps(sbb))
								ps.Add(a, 0);
						}
					}
				}
			}

			// Ghost edges are moved to the cursor and tagged 1, so the callback compares only the
			// two sets with each other.
			foreach(Poly2d p in polys) {
				for(int i = 0; i < p.EdgeCount; i++) {
					Arc2d a = p.Arc(i);
					if(a.Linear) {
						a.Transform(m);
						ps.Add(a, 1);
					}
				}
			}

			List<PlaneSweepIntersection> elements=new List<PlaneSweepIntersection>();

			ps.Sweep(PlaneSweepCallback, ref elements);

			if(elements.Count <= 0)
				return false;

			// 2π means nothing was found yet. A zero difference, meaning already parallel, is
			// skipped by the q > 0 tests.
			double minangle = 2 * Math.PI;
			double minangle2 = 2 * Math.PI;
			// For each crossing, both directions of each segment are compared, and the smallest
			// positive turn in each sense is kept.
			foreach(MyInts mt in elements) {
				double a2 = mt.l2.End.Angle(mt.l2.Start);
				double a3 = mt.l2.Start.Angle(mt.l2.End);				
				double a4 = mt.l1.End.Angle(mt.l1.Start);
				double a5 = mt.l1.Start.Angle(mt.l1.End);

				double d1 = Math.Min(Calc.AngularDifferance(a3, a4, Direction.Right), Calc.AngularDifferance(a3, a5, Direction.Right));
				double d2 = Math.Min(Calc.AngularDifferance(a2, a4, Direction.Right), Calc.AngularDifferance(a2, a5, Direction.Right));
				double q=Math.Min(d1, d2);
				if(q>0 && q < minangle) {
					minangle = q;
				}

				double d3 = Math.Min(Calc.AngularDifferance(a3, a4, Direction.Left), Calc.AngularDifferance(a3, a5, Direction.Left));
				d2 = Math.Min(Calc.AngularDifferance(a2, a4, Direction.Left), Calc.AngularDifferance(a2, a5, Direction.Left));
				q = Math.Min(d3, d2);
				if(q > 0 && q < minangle2) {
					minangle2 = q;
				}
			}

			if(minangle >= 2 * Math.PI && minangle2 >= 2 * Math.PI)
				return false;
			double res = minangle;
			// minangle is a clockwise turn, so it is taken off rot; 2π − minangle2 turns by
			// minangle2 the other way round. Example: minangle2 0.1 gives rot -= 6.18.
			if(minangle2 < res)
				res = 2 * Math.PI - minangle2;
			rot -= res;
			return true;
		}

		/// <summary>
		/// Skips pairs with the same tag. For a crossing it stores the lower-tagged segment, the
		/// drawing edge, as l1 and the ghost edge as l2, which is what Align relies on.
		/// </summary>
		internal PlaneSweepResult PlaneSweepCallback(IExtents2d o1, IExtents2d o2, int id1, int id2, ref List<PlaneSweepIntersection> result) {
			if(id1 == id2)
				return PlaneSweepResult.Continue;
			Line2d l1 = Line2d.CreateFromArc(o1 as Arc2d);
			Line2d l2 = Line2d.CreateFromArc(o2 as Arc2d);
			Point2d pos;
			if(Intersect2d.SegmentSegment(l1, l2, out pos)) {
				if(id1 < id2)
					result.Add(new MyInts(l1, l2, pos));
				else
					result.Add(new MyInts(l2, l1, pos));
				return PlaneSweepResult.Intersect;
			}
			return PlaneSweepResult.Continue;
		}

		/// <summary>
		/// A crossing record carrying both segments, so Align can measure their angles.
		/// </summary>
		class MyInts:PlaneSweepIntersection {
			public Line2d l1;
			public Line2d l2;
			public Point2d pos;
			public MyInts(Line2d l1, Line2d l2,Point2d pos):base(pos,0,0) {
				this.l1 = l1;
				this.l2 = l2;
				this.pos = pos;
			}
		}

		/// <summary>
		/// Cell size is (width + height) / 500 * acc. Example: bb 100 × 50 with acc 1 gives 0.3.
		/// </summary>
		protected override void OnMouseDown(Point2d pos) {
			if(grid == null)
				grid = new SpanGrid(polys, (bb.Width + bb.Height) / 500 * acc);
			// m moves the unplaced outlines from basept to the click. CalculateBump may extend it
			// and returns the extra shift in bm.
			Matrix2d m = Matrix2d.CreateTranslation(pos.x - basept.x, pos.y - basept.y);
			Dx = pos.X - BasePoint.X;
			Dy = pos.Y - BasePoint.Y;
			if(Math.Abs(Dx) <= 1e-6)
				Dx = 0;
			if(Math.Abs(Dy) <= 1e-6)
				Dy = 0;
			Matrix2d bm = new Matrix2d();
			// With nocollisioncheck set, CalculateBump is skipped, bm stays identity, and the copy
			// lands exactly at the click.
			if(!selfintersect) {
				if(nocollisioncheck || CalculateBump(ref m, bb, grid, polys, ref bm)) {
					BasePoint = new Point2d(pos);
					BasePoint.Transform(bm);
					CoreAPI.CurrentDrawing.Variables.LastPoint = new Point2d(BasePoint);
					Matrix2d mirk = new Matrix2d();
					Matrix2d mirj = new Matrix2d();
					if(MirrorV) {
						mirk = Matrix2d.CreateMirroring(basept, basept + Point2d.YAxis);
					}
					if(MirrorH) {
						mirj = Matrix2d.CreateMirroring(basept, basept + Point2d.XAxis);
					}
					// Same composition as the ghost in OnPaintTempGraphics, so the placed copy
					// matches what was shown, followed by the bump shift carried in m.
					Matrix2d mr = Matrix2d.CreateRotation(-baserot) * Matrix2d.CreateRotation(rot, basept) * mirk * mirj * m;
					if(mr.IsValid) {
						List<Entity> clones = new List<Entity>();
						foreach(LinkListNode<Entity> node in ents)
							node.Data.Copy().TransformConvert(mr, clones);
						// Every clone goes on the undo list, and placed counts placements.
						foreach(Entity e in clones) {
							// Every clone goes on the undo list, and placed counts placements.
							undo.Add(CoreAPI.AddEntity(CoreAPI.CurrentDrawing, e));
						}
						placed++;
						ShowCopies();
					}
				}
			}
			// Echoed whether or not a copy was placed.
			CoreAPI.EchoLine(LTF.NextObjectClickOne2);
			base.OnMouseDown(pos);
		}

		/// <summary>
		/// Tests each pair of outlines once, and only runs the exact intersection when their boxes
		/// overlap.
		/// </summary>
		bool SelfIntersect(List<Poly2d> polys) {
			for(int i = 0; i < polys.Count; i++)
				for(int j = i + 1; j < polys.Count; j++) {
					if(polys[i].Extents.Overlaps(polys[j].Extents))
						if(Intersect2d.PolyPoly(polys[i], polys[j]).Count > 0) 
							return true;						
				}
			return false;
		}

		/// <summary>
		/// Draws the ghost with the placement transform at the tracking point but without any bump.
		/// GetReg overwrites the shared reg on every paint.
		/// </summary>
		protected override void OnPaintTempGraphics(XORDrawer s) {
			Point2d p = s.TrackingPoint;
			s.SetPen(false, 1, this.DrawColor);
			Matrix2d mirk = new Matrix2d();
			Matrix2d mirj = new Matrix2d();
			if(MirrorV) {
				mirk = Matrix2d.CreateMirroring(basept, basept + Point2d.YAxis);
			}
			if(MirrorH) {
				mirj = Matrix2d.CreateMirroring(basept, basept + Point2d.XAxis);
			}
			Matrix2d m = Matrix2d.CreateRotation(-baserot) * Matrix2d.CreateRotation(rot, basept) * mirk * mirj * Matrix2d.CreateTranslation(p.x - basept.x, p.y - basept.y);

			GetReg(ents, m);
			Region2d dragged = new Region2d(reg);
			s.DrawWorldRegion(dragged);

			base.OnPaintTempGraphics(s);
		}

		/// <summary>
		/// Measures from basept, the selection's original centre, not from the moving BasePoint.
		/// </summary>
		public override string GetRunningText(Point2d cursorpos) {
            if(basept == null)
                return base.GetRunningText(cursorpos);
            return CalcRunningTextAngleDist(basept, cursorpos);
		}

		/// <summary>
		/// Collects obstacles inside a window around the click and converts them into the unplaced
		/// frame. It then finds a free cell offset and applies Bump. Returns false only when no
		/// free offset exists in the window.
		/// </summary>
		private bool CalculateBump(ref Matrix2d m, Extents2d bb, 
			SpanGrid grid, List<Poly2d> polys,ref Matrix2d bm) {
			Matrix2d m0 = m.Inverse;
			Extents2d bb0 = new Extents2d(bb);
			// The window grows bb by half its size on each side, and each half is at least half
			// the other. Example: bb 40 × 10 gives offx 20 and offy 5, raised to 10.
			double offx = bb0.Width / 2;
			double offy = bb0.Height / 2;
			if(offx < offy / 2)
				offx = offy / 2;
			if(offy < offx / 2)
				offy = offx / 2;
			bb0.Transform(m);
			bb0.Left -= offx;
			bb0.Right += offx;
			bb0.Bottom -= offy;
			bb0.Top += offy;
			LinkListNode<Entity> n=drw.ModelSpace.Data.Entities.First;
			List<Poly2d> all = new List<Poly2d>();
			Poly2d result = null;
			while(n!= null) {
				// Entities with no layer are always considered. Hidden or locked layers are
				// skipped.
				if(n.Data.Layer != null)
					if(!n.Data.Layer.Data.Visible || n.Data.Layer.Data.Locked) {
						n = n.Next;
						continue;
					}							
				if(n.Data is EntityImage || n.Data is EntityDim || n.Data is EntityText) {
					n = n.Next;
					continue;
				}
				Region2d reg=n.Data.ToRegion();
				if(n.Data is EntityPart) {
					// Parts collide through their collision geometry rather than their plain
					// region.
					reg.Polys = (n.Data as EntityPart).CollisionGeometry(true, true, true, false);
				} else
				if(n.Data is EntitySheet) {
					EntitySheet sh = n.Data as EntitySheet;
					// The collar contour, inset by the collar width minus the gap, and each
					// further sheet contour are added in both windings. The clamp zones are added
					// as well.
					reg = CompCollar(sh.Geometry[0], sh.CollarWidth-dist);
					Region2d reg2 = new Region2d(reg);
					foreach(Poly2d pp in reg)
						pp.Reverse();
					reg.Add(reg2);
					for(int ii = 1; ii < sh.Geometry.Count; ii++) {
						Poly2d p = new Poly2d(sh.Geometry[ii]);
						p.Reverse();
						reg.Add(sh.Geometry[ii]);
						reg.Add(p);
					}
					reg.Add(sh.GetTrimmedClampZones());
				}
				foreach(Poly2d p in reg) {
					if(p.NodeCount < 2)
						continue;
					Poly2d off=new Poly2d(p);
					if(!off.Closed) {
						// An open poly that cannot be swelled is left out as an obstacle.
						try {
							off = off.Swell(0.001);
						} catch { 
							continue; 
						}	
					}
					off=off.Flatten(acc* 0.2, FlattenMode.Unsafe);
					if(off.Extents.Overlaps(bb0)) {
						if(off.Clip(bb0, ref result)) {
							// m0 undoes the move to the click, so obstacles share the frame of
							// polys and grid.
							result.Transform(m0);
							result.Clean(1e-6);
							all.Add(result);
						}
					}
				}
				n = n.Next;
			}

			if(debug) {
				foreach(Poly2d v in all)
					CadAPI.AddPoly(v, v.Direction == Direction.Right ? CadColor.Yellow : CadColor.Green);
				foreach(Poly2d v in polys)
					CadAPI.AddPoly(v, CadColor.Cyan);
			}

			if(debug)
				CadAPI.AddPoly(bb0.ToPoly(),CadColor.Red);

			// Uses the same cell size so obstacle cells line up with the ghost's cells.
			SpanGrid md = new SpanGrid(all, grid.Gridsize);

			int xx, yy;
			// The window size is passed in cells. An offset in cells is converted back to a
			// distance by multiplying by Gridsize.
			if(!FindBestPos(md, grid, (int) (bb0.Width / grid.Gridsize), (int) (bb0.Height / grid.Gridsize), out xx, out yy)) {				
				return false;
			} else {
				bm = Matrix2d.CreateTranslation(xx * grid.Gridsize, yy * grid.Gridsize);
				m = m * bm;

				Matrix2d bumpm;
				// The slide back toward the obstacles is capped at five cells.
				Bump(polys, all, ref m, xx * grid.Gridsize, yy * grid.Gridsize, grid.Gridsize * 5, out bumpm);
				bm = bm * bumpm;
			}
			return true;
		}

		/// <summary>
		/// Returns a region holding only the given contour offset by -off with radial gaps.
		/// </summary>
		Region2d CompCollar(Poly2d poly, double off) {
			Region2d ret = new Region2d();
			Region2d outside = new Region2d();
			outside.Add(poly.Offset(-off, OffsetGapType.Radial, 100, false));
			ret.Polys.AddRange(outside);
			return ret;
		}

		/// <summary>
		/// Moves the outlines to the free offset, then measures how far they can travel back toward
		/// the click. Anchor locks, or an offset lying on an axis, allow only that straight move.
		/// Otherwise two corner moves along the axes are also tried, and the longest of the three
		/// wins.
		/// </summary>
		void Bump(List<Poly2d> polys, List<Poly2d> all, ref Matrix2d m, double dx, double dy, double maxdist, out Matrix2d bm) {
			bool lockx = false;
			bool locky = false;
			if(CoreAPI.SystemVariables.AnchorOn) {
				if(this.Dx == 0) {					
					locky = true;
				} else if(this.Dy == 0) {
					lockx = true;
				}
			}
			bm = new Matrix2d();
			List<Poly2d> t = new List<Poly2d>(); ;			
			foreach(Poly2d p in polys) {
				Poly2d p2 = new Poly2d(p);
				p2.Translate(dx, dy);
				t.Add(p2);
			}

			Vector2d bvec = new Vector2d(-dx, -dy);
			
			double d1 = BumpDistance.Distance(t,all,bvec.Angle,maxdist,null);
			if(lockx || locky) {
				if(d1 < maxdist) {
					bvec.Length = d1;
					bm = Matrix2d.CreateTranslation(bvec.x,bvec.y);
					m = m * bm;
				}
				return;
			}

			double v0;
			double v1;
			// The axis directions point back toward the click. Example: dx > 0 and dy > 0 give v0
			// = π (−x) and v1 = 1.5π (−y).
			if(dx > 0 && dy > 0) {
				v0 = Math.PI;
				v1 = Math.PI * 1.5;
			} else if(dx < 0 && dy > 0) {
				v0 = 0;
				v1 = Math.PI * 1.5;
			} else if(dx < 0 && dy < 0) {
				v0 = 0;
				v1 = Math.PI / 2;
			} else if(dx > 0 && dy < 0) {
				v0 = Math.PI;
				v1 = Math.PI / 2;
			} else {
				if(d1 < maxdist) {
					bvec.Length = d1;
					bm = Matrix2d.CreateTranslation(bvec.x,bvec.y);
					m = m * bm;
				}
				return;
			}

			// A distance that reached the cap counts as no contact, so that straight move becomes
			// zero.
			if(d1 >= maxdist)
				d1 = 0;

			bvec.Length = d1;
			Vector2d bvec2 = BumpDirs(t,all,v0,v1,maxdist);
			Vector2d bvec3 = BumpDirs(t, all, v1, v0, maxdist);

			if(bvec.Length >= bvec2.Length && bvec.Length >= bvec3.Length) {
				bm = Matrix2d.CreateTranslation(bvec.x, bvec.y);
			} else if(bvec2.Length >= bvec.Length && bvec2.Length >= bvec3.Length) {
				bm = Matrix2d.CreateTranslation(bvec2.x, bvec2.y);
			} else {
				bm = Matrix2d.CreateTranslation(bvec3.x, bvec3.y);
			}
			m = m*bm;
		}

		/// <summary>
		/// Slides copies of the outlines along v0 until contact, then along v1, and returns the
		/// combined shift. The v1 part is added only when the v0 slide made contact.
		/// </summary>
		Vector2d BumpDirs(List<Poly2d> parts,List<Poly2d> all,double v0,double v1,double maxdist) {
			List<Poly2d> polys2 = new List<Poly2d>();
			foreach(Poly2d p in parts) {
				Poly2d q = new Poly2d(p);
				polys2.Add(q);
			}
			Vector2d res=new Vector2d(0,0);
			double d1 = BumpDistance.Distance(polys2,all,v0,maxdist,null);
			if(d1 < maxdist) {
				res = Vector2d.CreateFromAngleAndLength(v0,d1);
				for(int j=0;j<polys2.Count;j++) {
					polys2[j].Translate(res);
				}
			}
			double d2 = BumpDistance.Distance(polys2,all,v1,maxdist,null);
			if(d1 < maxdist)
				res += Vector2d.CreateFromAngleAndLength(v1, d2);
			return res;
		}

		/// <summary>
		/// An unshifted ghost that overlaps nothing returns (0, 0) at once. Otherwise every offset
		/// in the window is scanned, and the free offset with the smallest squared cell distance
		/// from the click is kept.
		/// </summary>
		private bool FindBestPos(SpanGrid sht, SpanGrid grid, int w, int h, out int xpos, out int ypos) {
			int sx = grid.Pos.X - sht.Pos.X;
			int sy = grid.Pos.Y - sht.Pos.Y;
			xpos = 0; ypos = 0;
			int bestdist = -1;
			if(!sht.Overlap(grid, grid.Pos.X - sht.Pos.X, grid.Pos.Y - sht.Pos.Y))
				return true;

			bool lockx = false;
			bool locky = false;
			if(CoreAPI.SystemVariables.AnchorOn) {
				if(this.Dx == 0) {					
					locky = true;
				} else if(this.Dy == 0) {
					lockx = true;
				}
			}

			// Offsets are centred on the click. Example: w 20 and grid width 10 give xdo 5, so i =
			// 0..9 maps to dx = -5..4.
			int ydo = (h - grid.Height) / 2;
			int xdo = (w - grid.Width) / 2;

			for(int j = 0; j < h - grid.Height; j++) {
				// With the anchor on, lockx allows only the row with dy = 0 and locky only the
				// column with dx = 0.
				if(lockx) {
					if(j < ydo)
						continue;
					if(j > ydo)
						break;
				}
				int step = 1;
				for(int i = 0; i < w - grid.Width; i += step) {
					if(locky) {
						if(i < xdo)
							continue;
						if(i > xdo)
							break;
					}
					int dx = i-xdo;
					int dy = j-ydo;
					int dist = dx * dx + dy * dy;
					if(bestdist <= 0 || dist < bestdist)
						if(!sht.Overlap(grid, sx + dx, sy + dy, ref step)) {
							bestdist = dist;
							xpos = dx;
							ypos = dy;
						}
				}
			}
			return bestdist >= 0;
		}

		/// <summary>
		/// Draws each span as line outlines in world units, shifted by dx, dy cells.
		/// </summary>
		static void PlotGrid(SpanGrid grid, int dx, int dy, int col) {
			for(int y = 0; y < grid.Height; y++)
				for(int i = 0; i < grid.Count(y); i++) {
					SpanGrid.Interval ii = grid.GetInterval(y, i);
					double yy = y * grid.Gridsize + grid.Pos.Y * grid.Gridsize + dy * grid.Gridsize;
					double x1 = ii.x1 * grid.Gridsize + grid.Pos.X * grid.Gridsize + dx * grid.Gridsize;
					double x2 = ii.x2 * grid.Gridsize + grid.Pos.X * grid.Gridsize + dx * grid.Gridsize;

					CadAPI.AddLine(new Line2d(x1, yy, x2 + grid.Gridsize, yy), col);
					CadAPI.AddLine(new Line2d(x1, yy + grid.Gridsize, x2 + grid.Gridsize, yy + grid.Gridsize), col);
					CadAPI.AddLine(new Line2d(x1, yy, x1, yy + grid.Gridsize), col);
					CadAPI.AddLine(new Line2d(x2 + grid.Gridsize, yy, x2 + grid.Gridsize, yy + grid.Gridsize), col);
					CadAPI.AddLine(new Line2d(x1 + grid.Gridsize, yy, x1 + grid.Gridsize, yy + grid.Gridsize), col);
					CadAPI.AddLine(new Line2d(x2, yy, x2, yy + grid.Gridsize), col);
				}
		}

	}
}
