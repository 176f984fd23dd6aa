/*
 * Lets the user pick a placed part and then edit its operations in a non-modal dialog loop:
 * moving, picking or cloning leads, toggling corner loops, tool setup, setting the zero point,
 * defining rapids and re-sorting the operation order. SharedVariables holds the state that the
 * command, the pick input and the form share: the edited part, its drawing node, the selected
 * operation index and the start arrows. Before each edit, NewPart is called, and on the first one
 * it swaps the drawing entity for a private copy, so later edits change the copy. Apply registers
 * two redraw handlers, which draw numbered start arrows, the zero mark and a highlight of the
 * selected operation, and it removes them once the dialog loop ends.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using Turtle;

namespace Cam2d2
{
	/// <summary> 
	/// EditPart command handler
	/// </summary>
	public class CommandEditPart : DALVEREX.DORROTRA.IUserCommand
	{
		/// <summary>
		/// Set by Execute through GetMatMac, or filled with defaults by the redraw handler if still
		/// null; supplies the tool diameter, pierce diameter and default zero corner used below.
		/// </summary>
		private Machine2 mac;
		private Material2 mat;
		
		/// <summary>
		/// Created anew by every Apply call and handed to the InputEditPart and the EditPartForm,
		/// so all three see the same part and selection.
		/// </summary>
		private SharedVariables shared;
		
		/// <summary>
		/// State for one editing session; EditedPart and entity must be set before NewPart or
		/// UpdateArrows is called.
		/// </summary>
		public class SharedVariables
		{
			/// <summary>
			/// -1 means nothing is selected; otherwise it is an index into EditedPart's operation
			/// list, read by the redraw handler and by the edit actions.
			/// </summary>
			public int SelectedGroup = -1;
			public EntityPart EditedPart;
			/// <summary>
			/// Drawing node that currently holds EditedPart; NewPart replaces it with the node
			/// returned by ReplaceEntity so it keeps pointing at the copy.
			/// </summary>
			public LinkListNode<DALVEREX.DORROTRA.Entity> entity;
			/// <summary>
			/// Becomes true on the first NewPart call, after which the part instance is not copied
			/// again in this session.
			/// </summary>
			public bool modified = false;
			/// <summary>
			/// One pair per operation that produced an arrow: the start direction (zero length for
			/// operations that are not cuts) and the start position in world coordinates.
			/// </summary>
			public List<Pair<DALVEREX.Genamo.Vector2d, Point2d>> arrows = new List<Pair<DALVEREX.Genamo.Vector2d, Point2d>>();
			public bool ShowArrows = true;
			private bool partdefcopied = false;
			
			/// <summary>
			/// Replaces the edited part in the drawing with a copy before the first change, so
			/// other placements sharing the instance or definition are not altered. Once modified
			/// is set, later calls only copy the part definition, the first time one asks for it.
			/// </summary>
			public void NewPart(bool newpartdef=false, bool newpartinstance=false)
			{
				if (modified)
				{
					if (newpartdef && !partdefcopied)
					{
						partdefcopied = true;
						// Reached when the instance was already copied by an earlier edit but its
						// definition was not; the new definition must be assigned to every
						// operation too, or the operations would keep referring to the shared one.
						EditedPart.Part.Part = new PartDef(EditedPart.Part.Part);
						foreach (PrepBase op in EditedPart.Part.Operations)
							op.Part = EditedPart.Part.Part;
					}
					return;
				}
				modified = true;
				// If the definition is copied in this first call, later requests for a new
				// definition become no-ops.
				partdefcopied = newpartdef;
				
				// Create new copy of the part instance
				EntityPart tempep = new EntityPart(EditedPart);
				tempep.Part = new PartInstance(EditedPart.Part, !newpartinstance);
				
				// create new part def if supplied as an argument
				if (newpartdef)
					tempep.Part.Part = new PartDef (EditedPart.Part.Part);
				
				// save new part instance copy in the drawing
				entity = CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, entity, tempep);
				// The copied instance's operations are emptied and refilled with copies of each
				// operation, so edits to them leave the old instance's operations untouched; each
				// copy is pointed at the new instance's definition, which is the fresh PartDef
				// when newpartdef was set.
				tempep.Part.OperationsClear();
				// the part to edit
				Dictionary<PrepCut4, PrepCut4> sheetrimdict = new Dictionary<PrepCut4, PrepCut4>();
				foreach (PrepBase p in EditedPart.Part.Operations)
				{
					PrepBase pc = p.Copy();
					if (pc is PrepCut4)
						sheetrimdict[p as PrepCut4] = pc as PrepCut4;
					tempep.Part.OperationsAdd(pc);
					pc.Part = tempep.Part.Part;
				}
				
				EditedPart = tempep;

			}
			
			/// <summary>
			/// Falls back to default material and machine when none is chosen, because the arrow
			/// positions depend on the tool diameter.
			/// </summary>
			public void UpdateArrows()
			{
				Material2 mat;
				Machine2 mac;
				CamAPI.GetMatMacOrDefault(out mat, out mac);
				arrows = GetArrowPos(mac, EditedPart);
				CoreAPI.Redraw();
			}
			
			/// <summary>
			/// For a PrepCut, the cutting path is computed with half the tool diameter for both
			/// offsets, and the arrow uses the start point and start tangent of its first arc;
			/// other operations get their CutStart with a zero vector. Both are moved into world
			/// coordinates by the part matrix. An operation that throws gets no arrow, so
			/// DrawArrows numbers the later arrows one lower than when every operation produces
			/// one.
			/// </summary>
			private List<Pair<Vector2d, Point2d>> GetArrowPos(Machine2 mac, EntityPart ep)
			{
				Matrix2d m = ep.Matrix;
				List<Pair<Vector2d, Point2d>> arrows = new List<Pair<Vector2d, Point2d>>();
				for (int i = 0; i < ep.Part.OperationsCount; i++)
				{
					PrepBase preppydoo = ep.Part.OperationsGet(i);
					PrepCut pc = preppydoo as PrepCut;
					try
					{
						if (pc != null)
						{
							Poly2d dummy1;
							Poly2d dummy2;
							PartPoly pp = pc.Cutting(out dummy1, out dummy2, mac.ToolDiameter / 2.0, mac.ToolDiameter * 0.5, true);
							
							Point2d pos = pp.Arc(0).Start;
							Vector2d v = Vector2d.CreateFromAngle(pp.Arc(0).StartTangent);
							pos.Transform(m);
							v.Transform(m);
							
							arrows.Add(new Pair<Vector2d, Point2d>(v, pos));
						}
						else
						{
							Point2d pos = preppydoo.CutStart;
							pos.Transform(m);
							
							arrows.Add(new Pair<Vector2d, Point2d>(new Vector2d(0, 0), pos));
						}
					}
					catch (Exception)
					{
						// Just don't form any arrows for this entity instead of crashing.
					}
				}
				
				return arrows;
			}
		}
		
		/// <summary>
		/// Sets only the name and id; shortkey is left as the caller passed it.
		/// </summary>
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.EditPart;
			unique_id = ad.ajm.sok();
		}

		/// <summary>
		/// Stops silently when no material and machine are available or the part pick is not
		/// confirmed with OK.
		/// </summary>
		public void Execute()
		{
			// Get materials to base movements on
			if (!CamAPI.GetMatMac(out mat, out mac))
				return;

			// Pick up a part
			InputEditPart input = new InputEditPart(mac, null);
			if (input.Activate() != InputResult.OK)
				return;

			LinkListNode<Entity> workpart = input.SelectedEntity;
			Apply(workpart, input);
		}

		/// <summary>
		/// Draws in world coordinates on every redraw while the dialog is open: arrows first, then
		/// an XOR highlight of the selected operation, then its connection to the operation before
		/// it. Does nothing beyond the arrows when SelectedGroup is negative.
		/// </summary>
		void SystemEvents_OnRedrawWorld(object sender, RedrawEventArgs e)
		{
			if (mac == null)
				CamAPI.GetMatMacOrDefault(out mat, out mac);

			if (shared.ShowArrows)
				DrawArrows(e.painter, shared);
			
			
			// highlight selected group
			XORDrawer drawer = new XORDrawer(e.painter);
			drawer.SetPen(false, 3, 0xff00ff);
			if (shared.SelectedGroup >= 0)
			{
				// A selected rapid is drawn in blue together with its in and out connections, and
				// the method returns here, so the preceding-rapid highlighting below is skipped.
				if (shared.EditedPart.Part.OperationsGet(shared.SelectedGroup) as PrepRapid != null)
				{
					drawer.SetPen(false, 3, 0x0000ff);
					HighlightRapid(drawer, shared.SelectedGroup);
					drawer.SetPen(false, 3, 0xff00ff);
					return;
				}
				else if (shared.EditedPart.Part.OperationsGet(shared.SelectedGroup) as PrepCut != null)
				{
					PrepCut pc = shared.EditedPart.Part.OperationsGet(shared.SelectedGroup) as PrepCut;
					Poly2d dummy1, dummy2;
					// dummy1 and dummy2 receive the exit and loop positions (as the comments below
					// name them); all three results are moved into world coordinates before
					// drawing.
					PartPoly pp = pc.Cutting(out dummy1, out dummy2, mac.ToolDiameter * 0.5, mac.ToolDiameter * 0.5, true);
					pp.Transform(shared.EditedPart.Matrix);
					dummy1.Transform(shared.EditedPart.Matrix);
					dummy2.Transform(shared.EditedPart.Matrix);
					
					// An override quality colours the whole path in one colour; otherwise each
					// edge is coloured by its own quality.
					if (pc.QualityOverride != Quality.None)
					{
						drawer.SetPen(false, 3, CommandQuality.GetQualityRGB(pc.QualityOverride));
						drawer.DrawWorldPoly(pp.ToPoly());
					}
					else
					{
						for (int i = 0; i < pp.EdgeCount; i++)
						{
							Arc2d arc = pp.Arc(i);
							drawer.SetPen(false, 3, CommandQuality.GetQualityRGB(pp[i].Quality));
							drawer.DrawWorldArc(arc.X1, arc.Y1, arc.X2, arc.Y2, (arc.Bulge));
						}
					}
					
					drawer.SetPen(false, 3, ColorUtil.DORROTRAIntToRGB(104));
					drawer.DrawWorldPoly(dummy1);
					drawer.SetPen(false, 3, ColorUtil.DORROTRAIntToRGB(200));
					drawer.DrawWorldPoly(dummy2);
					
					// A one-node polygon gets its start node added again, so it has two nodes
					// before Swell is applied.
					if ( 	(dummy1.NodeCount == 1)
						|| (dummy2.NodeCount == 1)	)
					{
						if (dummy1.NodeCount == 1)
							dummy1.Add(dummy1.Start);
						if (dummy2.NodeCount == 1)
							dummy2.Add(dummy2.Start);
					}
					
					// Both are widened by the tool radius; minline is the shortest line between
					// the two widened outlines.
					Poly2d dummy1_large = dummy1.Swell(mac.ToolDiameter * 0.5);	// Exit position.
					Poly2d dummy2_large = dummy2.Swell(mac.ToolDiameter * 0.5);	// Loop position.
					Line2d minline = ClosestPoints2d.PolyPoly(dummy1_large, dummy2_large);
					
					// The pierce size is a diameter and is halved to get the circle radius; e.g.
					// tool diameter 2 and pierce 3 gives a circle of radius 1.5 at the exit start,
					// tested against the unwidened loop polygon, and that line replaces minline
					// only when it is shorter.
					double patchradius = CamAPI.DeterminePierceDiameter(mac, mat, pc.Lead.Piercing);
					if (patchradius > mac.ToolDiameter)
					{
						Circle2d circle = new Circle2d(dummy1.Start, patchradius * 0.5);

						Line2d circleline = ClosestPoints2d.PolyPoly(dummy2, circle.ToPoly());
						
						if (circleline.Length < minline.Length)
							minline = circleline;
					}
					
					drawer.SetPen(true, 2, 0xffff00);
					drawer.DrawWorldPoly(dummy1_large);
					drawer.DrawWorldPoly(dummy2_large);
					
					// Only drawn when there is a gap; overlapping outlines give no line.
					if (minline != null && minline.Length > 0)
					{
						drawer.SetPen(true, 2, 0x11ff99);
						drawer.DrawWorldLine(minline.Start, minline.End);
					}
				}
				else
				{
					Region2d region = shared.EditedPart.Part.OperationsGet(shared.SelectedGroup).ToRegion();
					region.Transform(shared.EditedPart.Matrix);
					drawer.DrawWorldRegion(region);
				}
				
				// Walks back over every directly preceding rapid; e.g. selection 5 with operations
				// 4 and 3 rapids and 2 a cut highlights 4 and 3, then stops.
				if (shared.SelectedGroup > 0 && shared.EditedPart.Part.OperationsGet(shared.SelectedGroup - 1) as PrepRapid != null)
				{ // highlight multiple preceeding rapid moves
					for (int i = shared.SelectedGroup - 1; i >= 0; i--)
					{
						if (shared.EditedPart.Part.OperationsGet(i) as PrepRapid == null)
							break;
						drawer.SetPen(false, 3, 0x0000ff);
						HighlightRapid(drawer, i);
						drawer.SetPen(false, 3, 0xff00ff);
					}
				}
				else if (shared.SelectedGroup > 0)
				{
					Point2d startpos = new Point2d(shared.EditedPart.Part.OperationsGet(shared.SelectedGroup - 1).CutEnd);
					startpos.Transform(shared.EditedPart.Matrix);
					Point2d endpos = new Point2d(shared.EditedPart.Part.OperationsGet(shared.SelectedGroup).CutStart);
					endpos.Transform(shared.EditedPart.Matrix);
					
					drawer.SetPen(false, 3, 0x0000ff);
					drawer.DrawWorldLine(startpos, endpos);
					drawer.SetPen(false, 3, 0xff00ff);
				}
			}
		}

		/// <summary>
		/// Works in screen coordinates with a fixed size of 20. The tip is pos plus direction times
		/// 20; the base corners are the point at 0.3 of that length rotated ±90° about pos. E.g.
		/// direction (1,0) at (0,0): tip (20,0), base (0,6) and (0,-6). Zero-length vectors get no
		/// triangle but still get a number, counted from 1 and drawn above the triangle's extents.
		/// </summary>
		private void DrawArrows(Painter p, SharedVariables shared)
		{
			if (shared.arrows == null)
				return;
			double length = 20.0;
			
			p.AntiGrain = true;
			p.Font = "Arial";

			int number = 1;
			foreach (Pair<Vector2d, Point2d> pair in shared.arrows)
			{
				Point2d pos = DirectDrawUtil.ToScreenD(CoreAPI.CurrentDrawing, pair.Second);

				Point2d a = pos + pair.First * length;
				Point2d tmp = pos + pair.First * length * 0.3;
				Point2d b = new Point2d(tmp);
				Point2d c = new Point2d(tmp);
				b.Rotate(Math.PI*0.5, pos);
				c.Rotate(-Math.PI*0.5, pos);

				p.Color = 0xf5f5f5;

				GFXPath path = new GFXPath();
				path.MoveTo(b.x, b.y);
				path.LineTo(c.x, c.y);
				path.LineTo(a.x, a.y);
				path.CloseSubPath();

				if(pair.First.Length > 0)
					p.FillPath(path);
				
				Extents2d ext = new Extents2d();
				ext.Append(b);
				ext.Append(c);
				ext.Append(a);
				Point2d textpos = new Point2d(ext.Center.x, ext.Top);
				p.DrawText(number.ToString(), textpos.x, textpos.y, 25, 0, TextAlign.CENTER_BOTTOM);
				number++;
			}
		}
		
		/// <summary>
		/// Draws the rapid's region plus a line from the previous operation's end to the rapid
		/// start, and from the rapid end to the next operation's start when one exists. For index 0
		/// the line starts at the entity's ZeroPoint, used untransformed as the zero-mark handler
		/// does.
		/// </summary>
		private void HighlightRapid(XORDrawer drawer, int idx)
		{
			PrepRapid pr = shared.EditedPart.Part.OperationsGet(idx) as PrepRapid;
				
			Region2d region = pr.ToRegion();
			region.Transform(shared.EditedPart.Matrix);
			drawer.DrawWorldRegion(region);
			
			Point2d startpos = new Point2d(shared.EditedPart.ZeroPoint);
			if (idx > 0)
			{
				startpos = new Point2d(shared.EditedPart.Part.OperationsGet(idx - 1).CutEnd);
				startpos.Transform(shared.EditedPart.Matrix);
			}
			Point2d endpos = new Point2d(pr.CutStart);
			endpos.Transform(shared.EditedPart.Matrix);
			drawer.DrawWorldLine(startpos, endpos);
			
			if (idx < shared.EditedPart.Part.OperationsCount - 1)
			{
				startpos = new Point2d(pr.CutEnd);
				startpos.Transform(shared.EditedPart.Matrix);
				endpos = new Point2d(shared.EditedPart.Part.OperationsGet(idx + 1).CutStart);
				endpos.Transform(shared.EditedPart.Matrix);
				drawer.DrawWorldLine(startpos, endpos);
			}
		}
		
		/// <summary>
		/// Runs one editing session on the given part node. Each dialog OK result carries an action
		/// that is carried out before the dialog is shown again; Close or any non-OK result ends
		/// the loop, after which the handlers are removed and the view updated.
		/// </summary>
		public void Apply(LinkListNode<Entity> entity, InputEditPart iep)
		{
			// Returns before any state or handler is set up.
			if (!CoreAPI.CheckForLicenseError(ad.ajm.ksa())) return;
			
			EntityPart ep = entity.Data as EntityPart; 
			shared = new SharedVariables();
			shared.EditedPart = ep;
			shared.entity = entity;

			ep.Selected = false;
	
			SystemEvents.OnRedrawWorld += new EventHandler<RedrawEventArgs>(SystemEvents_OnRedrawWorld);
			
			shared.UpdateArrows();
			iep.shared = shared;
			
			if (iep.PickedPoint != null)
			{	// init editing at selected location
				Point2d pickp = new Point2d(iep.PickedPoint);
				// The pick is in world coordinates; the inverse matrix takes it into part
				// coordinates, where ToRegion distances are measured.
				pickp.Transform(shared.EditedPart.Matrix.Inverse);
				double distmin = -1;
				int pos = 0;
				foreach (PrepBase p in shared.EditedPart.Part.Operations)
				{
					double dist = p.ToRegion().Distance(pickp);
					// Strict less-than keeps the first operation on ties; distmin < 0 accepts the
					// first one unconditionally.
					if (distmin < 0 || dist < distmin)
					{
						iep.shared.SelectedGroup = pos;
						distmin = dist;
					}
					pos++;
				}
			}
			
			// Kept in a variable so the same delegate instance can be unsubscribed after the loop.
			EventHandler<RedrawEventArgs> zeroevents =
				delegate(object sender2, RedrawEventArgs e2)
			{
				Point2d pos = shared.EditedPart.ZeroPoint;
				CamAPI.DrawZeroMark(e2.painter, pos.x, pos.y, false);
			};
			
			SystemEvents.OnRedrawWorld += zeroevents;
			
			using(EditPartForm form = new EditPartForm(shared, CoreAPI.CurrentDrawing))
			{
				DALVEREX.DORROTRA.InputNonModalDialog dia = new DALVEREX.DORROTRA.InputNonModalDialog(form); 
	
				while (dia.Activate() == InputResult.OK)
				{
					EditPartForm.UserAction action = form.Action;
					switch(action)
					{
						case EditPartForm.UserAction.PickZeroPoint:
							PickZero();
							form.UpdateList();
							break;
						case EditPartForm.UserAction.Rapid:
							DefineRapid(form);
							break;
						case EditPartForm.UserAction.Sort:
							Sort(form.comboSort.SelectedIndex);
							form.UpdateList();
							break;
						case EditPartForm.UserAction.MoveLead:
							// NewPart must run before fetching the operation: on the first edit it
							// replaces EditedPart with the copy, so an operation fetched earlier
							// would belong to the old instance. It runs even when the selection
							// turns out not to be a cut.
							shared.NewPart();
							if (shared.EditedPart.Part.OperationsGet(shared.SelectedGroup) as PrepCut != null)
							{
								PrepCut p = shared.EditedPart.Part.OperationsGet(shared.SelectedGroup) as PrepCut;
								MoveLead(p, shared.EditedPart.Matrix);
								form.UpdateList();
							}
							break;
						case EditPartForm.UserAction.PickLead:
							shared.NewPart();
							if (shared.EditedPart.Part.OperationsGet(shared.SelectedGroup) as PrepCut != null)
							{
								PrepCut p = shared.EditedPart.Part.OperationsGet(shared.SelectedGroup) as PrepCut;
								PickLead(p, shared.EditedPart.Matrix);
								form.UpdateList();
							}
							break;
						case EditPartForm.UserAction.CloneLead:
							shared.NewPart();
							if (shared.EditedPart.Part.OperationsGet(shared.SelectedGroup) as PrepCut != null)
							{
								PrepCut p = shared.EditedPart.Part.OperationsGet(shared.SelectedGroup) as PrepCut;
								CloneLead(p);
								p.InvalidateCache();
								shared.EditedPart.Part.Uncache();
								CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
								form.UpdateList();
							}
							break;
						case EditPartForm.UserAction.ToggleLoops:
							shared.NewPart();
							if (shared.EditedPart.Part.OperationsGet(shared.SelectedGroup) as PrepCut != null)
							{
								PrepCut p = shared.EditedPart.Part.OperationsGet(shared.SelectedGroup) as PrepCut;
								// ToggleLoops returns true for each accepted corner pick, so the
								// user can toggle corners one after another until a pick is
								// cancelled or hits no usable corner; the caches are refreshed
								// after every pick.
								while (ToggleLoops(p, shared.EditedPart.Matrix, form.LoopRadius))
								{
									p.InvalidateCache();
									shared.EditedPart.Part.Uncache();
									CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
								}
								form.UpdateList();
							}
							break;
						case EditPartForm.UserAction.ToolSetup:
							shared.NewPart();
							if (shared.EditedPart.Part.OperationsGet(shared.SelectedGroup) as PrepCut != null)
							{
								PrepCut p = shared.EditedPart.Part.OperationsGet(shared.SelectedGroup) as PrepCut;
								ToolpathToolSetupForm.Apply(p, shared.EditedPart, false);
								p.InvalidateCache();
								shared.EditedPart.Part.Uncache();
								CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
								form.UpdateList();
							}
							break;
					}
					
					if (action == EditPartForm.UserAction.Close)
						break;
				} // while( switch())
				
			} // using

			SystemEvents.OnRedrawWorld -= zeroevents;
			// A new delegate for the same method and target compares equal to the one added in
			// Apply, so this removes that subscription.
			SystemEvents.OnRedrawWorld -= new EventHandler<RedrawEventArgs>(SystemEvents_OnRedrawWorld);

			CamAPI.UpdateCAMEnts(-1);
			
			Program.MainForm.Focus();
			CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
		}
		
		/// <summary>
		/// Every PrepCut that SelectPrepCuts returns for the edited entity gets its own new copy of
		/// the selected cut's lead, so they do not share one Lead object.
		/// </summary>
		private void CloneLead(PrepCut pc)
		{
			Set<LinkListNode<Entity>> handles = new Set<LinkListNode<Entity>>();
			handles.Add(shared.entity);
			
			foreach (Pair<PrepCut, LinkListNode<Entity>> p in CamAPI.SelectPrepCuts(handles))
			{
				p.First.Lead = new Lead(pc.Lead);
			}
		}

		/// <summary>
		/// The path is closed and moved into world coordinates so the lead picks happen where the
		/// part is drawn; InputLead2 edits l in place through ref, and a negative ParametricLength
		/// is passed as the backward flag.
		/// </summary>
		private void PickLead(PrepCut pc, Matrix2d matrix)
		{
			PartPoly pp = new PartPoly(pc.GetPoly(), true);
			pp.Transform(matrix);

			Lead l = pc.Lead;
			if (InputLead2(ref l, l.InLength, l.OutLength, pc.Start, pc.ParametricLength, pp.ToPoly(), pc.ParametricLength < 0))
			{
				pc.Lead = l;
				pc.InvalidateCache();
				shared.EditedPart.Part.Uncache();
				CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
			}
		}
		
		/// <summary>
		/// Works on the cut's own sub-path from startparam over paramlen. The in-lead is offered
		/// opposite the start tangent and the out-lead along the end tangent; picked directions are
		/// stored relative to the path. E.g. start tangent 0 and an in-lead picked at π/2 gives
		/// InAngle π/2 + π before normalising; end tangent 0 and an out-lead at π/2 gives OutAngle
		/// −π/2. Backward cuts negate both angles, radii are set to 0, and a cancelled pick leaves
		/// that half of the lead unchanged.
		/// </summary>
		private bool InputLead2(ref Lead thelead, double inlen, double outlen, double startparam, double paramlen, Poly2d qg, bool backward)
		{
			PartPoly p2 = new PartPoly(qg, null);
			Poly2d temppp = p2.SubPoly(startparam, paramlen).ToPoly();
			temppp.Clean();
			
			double endtrav = temppp.Arc(temppp.EdgeCount - 1).EndTangent;
			double starttrav = temppp.Arc(0).StartTangent;
			double inleadangle = starttrav + Math.PI;
			double outleadangle = endtrav;

			Poly2d inpoly = null;
			
			if (GetLeadAngle2(temppp.Start, ref inlen, ref inleadangle, temppp, null))
			{
				// fake the geo for the outgco call.
				Poly2d poly = new Poly2d ();
				poly.Add (temppp.Start);
				poly.Add (temppp.Start.Polar(inleadangle, inlen));
				
				inpoly = poly;
				
				// Flip the angle...
				inleadangle = inleadangle - starttrav + Math.PI;

				thelead.InLength = inlen;
				thelead.InAngle = inleadangle;
				thelead.InRadius = 0.0;
				if (backward)
					thelead.InAngle = -thelead.InAngle;
				thelead.InAngle = Calc.NormalizeAngle(thelead.InAngle);
			}
			// The in-lead just picked is passed along so it stays visible while the out-lead is
			// picked.
			if (GetLeadAngle2(temppp.End, ref outlen, ref outleadangle, temppp, inpoly))
			{
				outleadangle = endtrav - outleadangle;

				thelead.OutLength = outlen;
				thelead.OutAngle = outleadangle;
				thelead.OutRadius = 0.0;
				if (backward)
					thelead.OutAngle = -thelead.OutAngle;
				thelead.OutAngle = Calc.NormalizeAngle(thelead.OutAngle);
			}
			
			return true;
		}
		
		/// <summary>
		/// Prompts for the lead's far end from frompt. The jig draws the geometry in red, the other
		/// lead in blue, a line of the current length toward the cursor and a thin line to the
		/// snapped cursor. OK sets both angle and length from the pick; Default sets only the
		/// angle, toward the last tracked point; any other result returns false and leaves both ref
		/// values unchanged.
		/// </summary>
		private bool GetLeadAngle2(Point2d frompt, ref double len, ref double angle, DALVEREX.Genamo.Poly2d geom, DALVEREX.Genamo.Poly2d lead)
		{
			double leadlen = len;
			double leadangle = angle;
			// Start value for the Default case, used if the jig never ran and so never updated it.
			Point2d pickpos = frompt.Polar (angle, len);
			
			Point2d pos;
			ObjectSnapType type;
			CmdOption option;
			InputResult res = CoreAPI.GetPoint(out pos, null,
			 LTF.Lead,
			 delegate(XORDrawer xs)
			 {
				xs.SetPen(false, 2, 0xff0000);
				if (geom != null)
					xs.DrawWorldPoly(geom);

				xs.SetPen(false, 2, 0x0000ff);
				if (lead != null)
					xs.DrawWorldPoly(lead);
				
				Point2d trackpos = new Point2d(xs.TrackingPoint);
				trackpos = SnapPos(trackpos, frompt, leadangle);	// honour snaps first
				pickpos = trackpos;
				xs.SetPen(false, 5, ColorUtil.DORROTRAIntToRGB(104));
				xs.DrawWorldLine(frompt, frompt.Polar(frompt.Angle(trackpos), leadlen));				
				xs.SetPen(true, 1, ColorUtil.DORROTRAIntToRGB(104));
				xs.DrawWorldLine(frompt, trackpos);
			 },
			 null, GetPointFlags.SetLastPoint, out type, null, out option
			);
			
			if (res == InputResult.OK)
			{
				if (type == ObjectSnapType.Point)
				{
					pos = SnapPos(pos, frompt, angle);	// honour non-default snaps.
				}
				
				angle = frompt.Angle(pos);
				len = frompt.Distance(pos);

				return true;
			}
			if (res == InputResult.Default)
			{
				angle = frompt.Angle(pickpos);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Snaps pos onto the line through frompt at ang, or onto its perpendicular, whichever is
		/// nearer, when that distance divided by WorldScale is under 20. E.g. frompt at the origin,
		/// ang 0, scale 1 and pos (10, 0.5): the distances are 0.5 and 10, so (10, 0) is returned.
		/// </summary>
		Point2d SnapPos(Point2d pos, Point2d frompt, double ang)
		{
			// ang measured from positive x-axis
			Line2d lnAng = new Line2d(frompt, frompt.Polar(ang, 1.0));
			// ang + 90 degrees measured from positive x-axis
			Line2d lnAng90 = new Line2d(frompt, frompt.Polar(ang + Math.PI*0.5, 1.0));
			
			double distAng = lnAng.DistanceInfinite(pos);
			double distAng90 = lnAng90.DistanceInfinite(pos);
			
			double distAngPos = distAng / DirectDrawUtil.WorldScale;
			double distAng90Pos = distAng90 / DirectDrawUtil.WorldScale;
			
			if (distAngPos <= distAng90Pos && distAngPos < 20)	// the latter is completely arbitrary
				return lnAng.ClosestPointInfinite(pos);
			else if (distAng90Pos <= distAngPos && distAng90Pos < 20)
				return lnAng90.ClosestPointInfinite(pos);
			
			return pos;
		}

		/// <summary>
		/// Corners are searched on the cut's own sub-path, including ramping length, in world
		/// coordinates, with a 0.1° tolerance and the cut's direction. The first search at the
		/// origin only checks that a corner exists; the jig then tracks the corner nearest the
		/// cursor. After OK, a corner index above 0 gets its override entry, added with −2
		/// (automatic) if missing, set to −1 (no loops) with Shift held or to LoopRadius otherwise,
		/// and true is returned.
		/// </summary>
		private bool ToggleLoops(PrepCut pc, Matrix2d m, double LoopRadius)
		{
			PartPoly pp = new PartPoly(pc.GetPoly(), true);
			pp.Transform(m);
			pp = pp.SubPoly(pc.Start, pc.ParametricLength, pc.RampingLength);
			pp.Clean(0.0001);
			Poly2d polypp = pp.ToPoly();
			
			bool ccw = pc.ParametricLength >= 0;
			int corner = polypp.ClosestOuterCorner(new Point2d(), 0.00174533, ccw);	// 0.1 degrees
			
			if (corner >= 0) {
			
				int corner2 = -1;
				Point2d pos;
				InputResult res =
					CoreAPI.GetPoint(out pos, null, ad.ajm.som(), delegate(XORDrawer xs)
  				{
					Painter p = xs.GetPainter();
					
					Point2d tpos = xs.TrackingPoint;

					corner2 = polypp.ClosestOuterCorner(tpos, 0.00174533, ccw);	// 0.1 degrees
					PartPoint ppp = pp[corner2];

					p.Color = 0xff0000;
					p.LineWidth = 2;
					p.DrawLineT(ppp.x, ppp.y, tpos.x, tpos.y);
				}, null, GetPointFlags.SetLastPoint);
				
				if (res != InputResult.OK)
					return false;
				
				// Corner index 0 is not toggled, and false is returned for it.
				if (corner2 > 0)
				{
					int manidx = -1;
					for (int i = 0; i < pc.OverrideLoopInfo.Count; i++)
					{
						if (pc.OverrideLoopInfo[i].First == corner2)
						{
							manidx = i;
							break;
						}
					}
					if (manidx < 0)
					{
						pc.OverrideLoopInfo.Add(new Pair<int, double>(corner2, -2));	// automatic
						manidx = pc.OverrideLoopInfo.Count-1;
					}
					
					if (CoreAPI.IsShiftDown())
					{
						pc.OverrideLoopInfo[manidx].Second = -1;	// no loops
					}
					else
					{
						pc.OverrideLoopInfo[manidx].Second = LoopRadius;	// loops
					}
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// The picked point is moved onto the closest point of the world-space path, and its
		/// parameter becomes the new cut start. Loop overrides are cleared because ToggleLoops
		/// numbers corners along the sub-path that begins at Start, so old entries would refer to
		/// other corners.
		/// </summary>
		private void MoveLead(PrepCut pc, Matrix2d matrix)
		{
			PartPoly pp = new PartPoly(pc.GetPoly(), true);
			pp.Transform(matrix);
			Point2d pos;
			InputResult res = CoreAPI.GetPoint(out pos, null, LTF.SpecifyNewPosition, delegate(XORDrawer xs)
  				{
					Painter p = xs.GetPainter();
					Point2d tpos = xs.TrackingPoint;
					Point2d cp = pp.ClosestPoint(tpos);
					
					p.LineStyle = LineStyle.Dot;
					p.Color = 0xff0000;
					p.DrawLineT(cp.x,cp.y, tpos.x,tpos.y);
				}, null, GetPointFlags.SetLastPoint);
			if (res != InputResult.OK)
				return;
			
			pos = pp.ClosestPoint(pos);

			if (pc.Source == CuttingSource.Contour && pc.Compensation == Compensation.Off && pc.Part.VoidPart)
			{
				pc.Part.Geometry[pc.Index].Closed = true;
			}

			double param = pp.Param(pos);
			pc.Start = param;
			pc.OverrideLoopInfo.Clear();

			pc.InvalidateCache();
			shared.EditedPart.Part.Uncache();
			CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
		}

		private void PickZero()
		{
			Point2d pos;
			// The prompt starts from the current zero point, and nothing changes if it is not
			// confirmed.
			if (CoreAPI.GetPoint(out pos, shared.EditedPart.ZeroPoint, LTF.SelectZeroPoint, null, null, GetPointFlags.SetLastPoint) != InputResult.OK)
				return;

			// The zero point belongs to the part definition, so a new definition is requested. It
			// is copied once per session, also when the part was copied by an earlier edit.
			shared.NewPart(true);

			// because the provided point was in the scaled system		
			pos.Transform(shared.EditedPart.Matrix.Inverse);

			// Stored in part coordinates on the definition.
			shared.EditedPart.Part.Part.ZeroPoint = pos;
		}

		// find all entityparts with partdefs that are the same as original_part and also replace them with similar, if in random order
		// This is to fix the known issue of one EntityPart having been replaced without the part instances in the workspace being updated.
		void UpdateOtherPartsToSamePartdef(EntityPart original_part, LinkListNode<DALVEREX.DORROTRA.Entity> workpart, Matrix2d trans)
		{
			PartDef orgpartdef = (original_part).Part.Part;
			List<LinkListNode<DALVEREX.DORROTRA.Entity>> partstoreplace = new List<LinkListNode<DALVEREX.DORROTRA.Entity>>();
			
			CoreAPI.TraverseEntities(delegate(DALVEREX.Genamo.LinkListNode<DALVEREX.DORROTRA.Entity> entity)
			{
				EntityPart ep = (entity.Data as EntityPart);
				if (
				   ep != null
				   && entity != workpart
				   && ep.Part.Part == orgpartdef
				)
					partstoreplace.Add(entity);
			});
			
			Dictionary<PartInstance, PartInstance> pidict = new Dictionary<PartInstance, PartInstance>();
			PartDef pd = (workpart.Data as EntityPart).Part.Part;
			
			foreach (LinkListNode<DALVEREX.DORROTRA.Entity> entity in partstoreplace)
			{
				EntityPart ep = (entity.Data as EntityPart);

				//  do not create new partinstances for all entityparts which have the partdef sought
				PartInstance newpi = null;
				if (!pidict.TryGetValue(ep.Part, out newpi)) {
					newpi = new PartInstance (ep.Part);
					newpi.Part = (pd); // point to the new partdef.
					pidict [ep.Part] = newpi;
				}
				
				// old partinstance, but new partdef; same transformation as the original part was changed.
				EntityPart tempep = new EntityPart (newpi, trans * (ep).Matrix);

				CoreAPI.ReplaceEntity (CoreAPI.CurrentDrawing, entity, tempep);
			}
		}

		/// <summary>
		/// Reorders the part's operations: non-cutting point operations first, in the order the
		/// chosen point sorter gives, then the cuts and cutting points in the order LevSort gives.
		/// Rapids are put in neither list, so the rebuilt list contains no rapids. For sortid 1 the
		/// zigzag settings dialog is shown first and saved to user config; cancelling it returns
		/// before the part is copied.
		/// </summary>
		private void Sort(int sortid)
		{
			if (sortid == 1)
			{
				using (UserConfig uc = new UserConfig(ad.ajm.hym()))
				{
					ZigZagForm form = new ZigZagForm();
					form.ZigZag = uc.Bool(ad.ajm.hct(), true);
					form.Horizontal = uc.Bool(ad.ajm.heu(), true);
					form.StartCorner = (SheetCorner)uc.Int(ad.ajm.hev(), 0);
					form.RegGrid = uc.Bool(ad.ajm.hcw(), false);
					form.RegAcc = uc.Real(ad.ajm.hcx(), 3.0);
					
					if (form.ShowDialog() != DialogResult.OK)
						return;

					uc[ad.ajm.hct()] = form.ZigZag;
					uc[ad.ajm.heu()] = form.Horizontal;
					uc[ad.ajm.hev()] = form.StartCorner;
					
					uc[ad.ajm.hcw()] = form.RegGrid;
					uc[ad.ajm.hcx()] = form.RegAcc;
					
					form.RegGrid = uc.Bool(ad.ajm.hcw(), false);
				}
			}

			shared.NewPart();

			// Parts and thus the sorted part doesn't need to be given a new part def, everything should still match.
			
			// Do cutting first, this is to not create lots of new entityparts and needing to adjust other parts in workspace with modified partdefs.
			EntityPart curpart = this.shared.EditedPart;
			Extents2d box = curpart.Part.Part.Original.Extents;
			
			List<Point2d> cutpoints = new List<Point2d>();
			List<Poly2d> cutpolys = new List<Poly2d>();
			Dictionary<Poly2d, int> cuttingidmap = new Dictionary<Poly2d, int>();
			// Keyed by point value. Operations with the same start point share a key and are
			// taken back in list order.
			Dictionary<Point2d, Queue<int>> rapididmap = new Dictionary<Point2d, Queue<int>>();
			
			for (int i = 0; i < curpart.Part.OperationsCount; i++)
			{
				if (curpart.Part.OperationsGet(i) is PrepCut) {
					
					PrepCut curcut = curpart.Part.OperationsGet (i) as PrepCut;
					Poly2d po = null;
					if (curcut.Source == CuttingSource.OtherObject)
						po = curpart.Part.Part.OtherObjects [curcut.Index].ToPoly ();
					else
						po = curpart.Part.Part.Geometry [curcut.Index].ToPoly ();

					if (!po.Closed) {
						// The tag is the point LevSort orders by: the midpoint for open geometry,
						// the cut start for closed geometry.
						po.Tag = po.Midpoint ();
					} else
						po.Tag = curcut.CutStart;
					
					cutpolys.Add(po);
					cuttingidmap [po] = i;
					
				} else if (curpart.Part.OperationsGet(i) is PrepRapid)
					;
				else if (curpart.Part.OperationsGet(i) is PrepPoint)
				{
					
					PrepPoint curpoint = curpart.Part.OperationsGet(i) as PrepPoint;
					if (curpoint.Type == PointType.Cutting)
					{
						Poly2d po = null;
						if (curpoint.Source == CuttingSource.OtherObject)
							po = (curpart.Part.Part.OtherObjects[curpoint.Index]).ToPoly();
						else
							po = (curpart.Part.Part.Geometry[curpoint.Index]).ToPoly();

						if (!po.Closed) {
							po.Tag = po.Midpoint();
						} else
							po.Tag = curpoint.CutStart;
						
						cutpolys.Add(po);
						cuttingidmap[po] = i;
					}
					else
					{
						Point2d pos2 = curpart.Part.OperationsGet(i).CutStart;
						cutpoints.Add(pos2);
						if (!rapididmap.ContainsKey(pos2))
							rapididmap[pos2] = new Queue<int>();
						rapididmap[pos2].Enqueue(i);
					}
				}
				else
				{
					Point2d pos2 = curpart.Part.OperationsGet(i).CutStart;
					cutpoints.Add(pos2);
					if (!rapididmap.ContainsKey(pos2))
						rapididmap[pos2] = new Queue<int>();
					rapididmap[pos2].Enqueue(i);
				}
			}
			
			// Ugly, mostly hardcoded for cut4 sorting
			Point2d lastpos;
			Point2d endpos;
			
			// Sorting starts at the machine's default zero corner of the part's extents and heads
			// toward the opposite corner.
			SetCorners(box, out lastpos, out endpos);

			PointSort sorter = GetSorter(sortid, box, cutpoints);
			if (sorter == null)
				return;
			
			List<Point2d> sortedrapids = sorter.Sort(cutpoints, lastpos, endpos);
			List<PrepBase> newrapidlist = new List<PrepBase>();

			foreach (Point2d pos in sortedrapids)
			{
				// Dequeue hands out indices in list order for equal points; e.g. two operations at
				// (5,5) with indices 2 and 7: the first (5,5) in the sorted list takes 2, the
				// second takes 7.
				newrapidlist.Add(curpart.Part.OperationsGet(rapididmap[pos].Dequeue()));
			}
			
			List<Poly2d> sortedcut = LevSort.Sort(cutpolys, sorter, lastpos, endpos);

			List<PrepBase> newcuttinglist = new List<PrepBase>();
			foreach (Poly2d po in sortedcut)
			{
				newcuttinglist.Add(curpart.Part.OperationsGet(cuttingidmap[po]));
			}
				
			// clear and insert in new order.
			curpart.Part.OperationsClear();
			curpart.Part.OperationsSet(newrapidlist);
			curpart.Part.OperationsAddRange(newcuttinglist);
	
			CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
		}
		
		
		/// <summary>
		/// Maps the combo index to a sorter: 0 closest, 1 zigzag from the same user config keys and
		/// defaults as the dialog, 2 and 3 side sorts left-to-right and right-to-left, 4 spread,
		/// anything else closest. The side sorts use 0.1% of the box width as minimum, e.g. 0.5 for
		/// width 500.
		/// </summary>
		private PointSort GetSorter(int sortid, Extents2d box, List<Point2d> points)
		{
			PointSort sorter = null;
			if (sortid == 0)
			{
				sorter =  new PointSortClosest();
			}
			else if(sortid == 1)
			{
				using (UserConfig uc = new UserConfig(ad.ajm.hym()))
				{
					sorter = new PointSortZigZag
						(uc.Bool(ad.ajm.hct(), true),
						uc.Bool(ad.ajm.heu(), true),
						(SheetCorner)uc.Int(ad.ajm.hev(), 0),

						uc.Bool(ad.ajm.hcw(), false),
						uc.Real(ad.ajm.hcx(), 3.0)
						);
				}
			}
			else if(sortid == 2)
			{
				// left to right - closest
				double min = box.Width * 0.001;
				sorter = new PointSortSide(true, min);
			}
			else if(sortid == 3)
			{
				// right to left - closest
				double min = box.Width * 0.001;
				sorter = new PointSortSide(false, min);
			}
			else if(sortid == 4)
			{
				sorter = new PointSortSpread();
			}
			else
				sorter = new PointSortClosest();
			
			return sorter;
		}
		
		/// <summary>
		/// Lower left to upper right is used when the machine's zero corner is none of the three
		/// corners tested below.
		/// </summary>
		private void SetCorners(Extents2d box, out Point2d lastpos, out Point2d endpos)
		{
			lastpos = new Point2d(box.BottomLeft);
			endpos = box.TopRight;
			if (mac.DefaultZeroCorner == SheetCorner.UpperLeft)
			{
				lastpos = new Point2d(box.TopLeft);
				endpos = box.BottomRight;
			}
			else if (mac.DefaultZeroCorner == SheetCorner.LowerRight)
			{
				lastpos = new Point2d(box.BottomRight);
				endpos = box.TopLeft;
			}
			else if (mac.DefaultZeroCorner == SheetCorner.UpperRight)
			{
				lastpos = new Point2d(box.TopRight);
				endpos = box.BottomLeft;
			}
		}
		
		// kluge the smart button function
		private void DefineRapid(EditPartForm form)
		{
			if (this.shared.SelectedGroup < 0)
				return;
			
			int idx = form.GroupList.SelectedIndex;
			if (idx <= 0)
				return;

			shared.NewPart();
			
			bool inserted = false;

			PrepRapid rapid = null;
			
			PrepBase pb = shared.EditedPart.Part.OperationsGet(shared.SelectedGroup);

			if (pb is PrepRapid)
				rapid = pb as PrepRapid;
			else
			{
				int idx2 = idx - 1;
				if (idx2 < 0)
				{
					rapid = new PrepRapid(shared.EditedPart.Part.Part);
					inserted = true;
				}
				else if (shared.EditedPart.Part.OperationsGet(idx2) is PrepRapid)
				{
					rapid = shared.EditedPart.Part.OperationsGet(idx2) as PrepRapid;
					idx = idx2;
				}
				else
				{
					rapid = new PrepRapid(shared.EditedPart.Part.Part);
					inserted = true;
				}
			}

			int startidx = idx - 1;
			// A new rapid goes before idx, so the operation at idx follows it; an existing rapid
			// at idx is followed by idx + 1.
			int endidx = inserted ? idx : idx + 1;
	
			Point2d startpos;
			if (startidx < 0)
				startpos = new Point2d(shared.EditedPart.Part.Part.ZeroPoint);
			else
				startpos = new Point2d(shared.EditedPart.Part.OperationsGet(startidx).CutEnd);
			startpos.Transform(shared.EditedPart.Matrix);
			
			RapidJigger j = new RapidJigger();

			Poly2d p;
			// Move...
			if (endidx >= form.GroupList.Items.Count)
			{
				p = j.InputRapids(startpos, null);
				
				// Remove the first point, this is the point the RapidJigger displays initially.
				if(p != null)
					p.Points.RemoveAt(0);
					
				if (p != null && p.NodeCount <= 0)
					p = null;
			}
			else
			{
				Point2d endpos = new Point2d(shared.EditedPart.Part.OperationsGet(endidx).CutStart);
				endpos.Transform(shared.EditedPart.Matrix);
				p = j.InputRapids(startpos, endpos);
				
				// Remove the first point, this is the point the RapidJigger displays initially.
				if(p != null)
				{
					p.Points.RemoveAt(0);
					// Both fixed ends are dropped; e.g. S, P1, P2, E becomes P1, P2, and S, E
					// alone becomes empty and is treated as no rapid.
					p.Points.RemoveAt(p.NodeCount - 1);
					
					if (p.NodeCount <= 0)
						p = null;
				}
			}
			
			if (p != null)
				p.Transform(shared.EditedPart.Matrix.Inverse);
			
			if (p == null && inserted)
				return;
			
			if (p == null)
			{
				shared.EditedPart.Part.OperationsRemoveAt(idx);
			}
			else if (inserted)
			{
				rapid.Points = p;
				rapid.Name = ad.ajm.dlv();
				shared.EditedPart.Part.OperationsInsert(idx, rapid);
			}
			else
			{
				rapid.Points = p;
				// The existing rapid was changed in place, so the part's cache is cleared to pick
				// up the new points.
				shared.EditedPart.Part.Uncache();
			}
			
			form.UpdateList();
		}
	}
}
