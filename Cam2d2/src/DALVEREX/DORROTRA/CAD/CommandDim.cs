/*
 * Implements interactive dimensioning commands for a 2D CAD drawing. Most command classes prompt
 * through CoreAPI for points or entities, preview the result in a callback that draws on an
 * XORDrawer, and then build a dimension entity and add it to the current drawing. Linear
 * dimensions pick horizontal, vertical or aligned orientation from where the cursor lies relative
 * to the measured edge. They also snap the dimension line to fixed distances from that edge.
 * DimensionSettings holds the style values the commands read, copies them, saves and loads them
 * from a config file, and makes a copy with DimensionScaling folded into its length values.
 */
using System;
using System.Windows.Forms;
using DALVEREX.Genamo;
using Turtle;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.DORROTRA.CAD;

namespace DALVEREX.DORROTRA.CAD
{
	/// <summary>
	/// Takes two points or a picked edge, then loops on a placement point. Keyword options switch
	/// the orientation until an actual point is given.
	/// </summary>
	public class CommandDimLinear : IUserCommand
	{

		#region IUserCommand Members

		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.LinearDimension;
			unique_id = unique_id = CommandIDS.CommandDimLinear;
		}

		public void Execute()
		{
			Drawing drw = CoreAPI.CurrentDrawing;
			if (drw == null) return;
			// Read once and shared by the preview callback and the final placement, so both snap
			// with the same distances.
			DimensionSettings dset = EntityDim.GetScaledDimSettings(drw);

			// Auto lets ComputeAutoAlignment choose the orientation from the cursor position. Once
			// an option sets another mode, that mode persists for the rest of the loop.
			DimAngleMode angmod = DimAngleMode.Auto;
			Point2d workpt;
			Line2d dimedge;

			Point2d tempbasept;
			InputResult ir = CoreAPI.GetPoint(out tempbasept, null, LTF.SpecifyFirstPoint, null);
			if (ir == InputResult.Cancel) return;
			// A Default result instead of a point switches to picking an existing edge. GetEdge
			// may also set angmod here.
			if (ir == InputResult.Default)
			{
				if (DimUtils.GetEdge(out dimedge, drw, false, out angmod, null, false) == false) return; //selected line edge
			}
			else
			{
				Point2d p2;
				ir = CoreAPI.GetPoint(out p2, null, LTF.SpecifySecondPoint, null);
				if (ir != InputResult.OK) return;
				dimedge = new Line2d(tempbasept, p2);
			}

			string command;
			// Each true return is either an option keyword or a point. An option only changes
			// angmod and loops again, so the preview redraws in the new orientation. A point adds
			// the dimension and breaks. A false return ends the command without adding anything.
			while (OptInputPoint.GetPoint(LTF.SpecifyPoint, out workpt, out command,
						  delegate(XORDrawer s)
						  {
							  // The tracking point is copied so snapping it by ref leaves
							  // s.TrackingPoint unchanged. The unsnapped point is still used for
							  // the text centre on the next line.
							  Point2d tp = new Point2d(s.TrackingPoint);
							  bool snapped = SnapDimPoint(dimedge, angmod, ref tp, dset);
							  Turtle.Painter p = s.GetPainter();
							  EntityDimLinear dimEnt = ComputeDimEnt(dimedge, tp, angmod);
							  dimEnt.textPosition = EntityDim.SnapTextCenter(dset, dimEnt, s.TrackingPoint);

							  RegenData rd = new RegenData(drw, p);
							  // Works on a copy so that turning the colours red for a snapped
							  // preview never changes dset, which later iterations and the final
							  // entity still use.
							  DimensionSettings dimset = new DimensionSettings(dset);
							  if (snapped)
							  {
								  dimset.LineColor = CadColor.Red;
								  dimset.TextColor = CadColor.Red;
							  }
							  dimEnt.DirectDraw(p, rd, DirectDrawMode.Normal, dimset);
						  },
						  new Tuple<string, string, ShortCutEx>(SysIDS.opt_opt_horz, LTF.Horizontal, new ShortCutEx(ShortKeys.CommandDimHorizontal)),
						  new Tuple<string, string, ShortCutEx>(SysIDS.opt_opt_vert, LTF.Vertical, new ShortCutEx(ShortKeys.CommandDimVertical)),
						  new Tuple<string, string, ShortCutEx>(SysIDS.opt_opt_algn, LTF.Aligned, new ShortCutEx(ShortKeys.CommandDimAligned))))
			{
				if (command == SysIDS.opt_opt_horz)
					angmod = DimAngleMode.Horizontal;
				else if (command == SysIDS.opt_opt_vert)
					angmod = DimAngleMode.Vertical;
				else if (command == SysIDS.opt_opt_algn)
					angmod = DimAngleMode.Aligned;
				else if (workpt != null)
				{
					// The final point goes through the same snap as the preview, so the added
					// dimension lands where the snapped preview was drawn.
					SnapDimPoint(dimedge, angmod, ref workpt, dset);
					EntityDimLinear dimEnt = ComputeDimEnt(dimedge, workpt, angmod);
					dimEnt.textPosition = EntityDim.SnapTextCenter(dset, dimEnt, workpt);
					EntityDim.AddDimToDrawing(drw, dimEnt);
					break;
				}
			}
		}

		#endregion

		/// <summary>
		/// Measures pt's perpendicular distance to a reference line. If that distance is within
		/// pixOffs of FirstDimensionSnap + i × AdjacentDimensionSnap for any i from 0 to 10, pt
		/// moves to exactly that distance. With the defaults 12 and 10 the targets are 12, 22, …,
		/// 112. A point 22.03 away with pixOffs 0.1 is moved to 22 and true is returned. Returns
		/// false when nothing matched.
		/// </summary>
		public bool SnapDimPoint(Line2d snapedge_in, DimAngleMode mode, ref Point2d pt, DimensionSettings dset)
		{
			// The tolerance is 4 × DirectDrawUtil.WorldScale, so it follows that scale factor
			// rather than being a fixed world distance.
			double pixOffs = 4 * DirectDrawUtil.WorldScale;

			bool aligned;
			double dimangle;
			ComputeAutoAlignment(snapedge_in, pt, out aligned, out dimangle, mode);

			bool retVal = false;

			Line2d edge;

			// Aligned dimensions measure from the edge itself. Otherwise the reference is a line
			// through an endpoint in the dimension direction (angle 0 or π/2). Its length of 100
			// only sets the direction, because DistanceInfinite treats it as unbounded. Of the two
			// endpoint lines, the one nearer pt is used.
			if (aligned)
			{
				edge = snapedge_in;
			}
			else if (new Line2d(snapedge_in.Start, snapedge_in.Start.Polar(dimangle, 100)).DistanceInfinite(pt) < new Line2d(snapedge_in.End, snapedge_in.End.Polar(dimangle, 100)).DistanceInfinite(pt))
			{
				edge = new Line2d(snapedge_in.Start, snapedge_in.Start.Polar(dimangle, 100));
			}
			else
			{
				edge = new Line2d(snapedge_in.End, snapedge_in.End.Polar(dimangle, 100));
			}

			double pdist = edge.DistanceInfinite(pt);

			for (int i = 0; i <= 10; i++)
			{
				double d = dset.FirstDimensionSnap + dset.AdjacentDimensionSnap * i;
				if (Calc.Equals(pdist, d, pixOffs))
				{
					Point2d sp = edge.ClosestPointInfinite(pt);
					// The new point lies on the ray from the foot of the perpendicular toward pt,
					// so it stays on the same side of the reference line as the cursor.
					Point2d newp = sp.Polar(sp.Angle(pt), d);
					pt = newp;
					retVal = true;
				}
			}
			return retVal;
		}

		/// <summary>
		/// Builds the entity with the edge ends as the measured points, pos as the dimension line
		/// location and an empty text string. The orientation is recomputed from pos so it matches
		/// what SnapDimPoint used.
		/// </summary>
		private EntityDimLinear ComputeDimEnt(Line2d dimedge, Point2d pos, DimAngleMode angmod)
		{
			double dimangle;
			bool aligned;
			ComputeAutoAlignment(dimedge, pos, out aligned, out dimangle, angmod);
			return new EntityDimLinear(dimedge.Start, dimedge.End, pos, LTF.Empty_string, aligned, dimangle);
		}

		/// <summary>
		/// Explicit modes fix the result. In Auto mode, a cursor inside the edge's bounding box
		/// gives aligned. An X within the box's span gives horizontal (angle 0). A Y within its
		/// span gives vertical (π/2). Any diagonal region gives aligned. For an edge (0,0)-(10,5),
		/// the cursor (4,12) has X in 0..10 and Y outside 0..5, so the dimension is horizontal.
		/// </summary>
		public void ComputeAutoAlignment(Line2d edge, Point2d trackingpoint,
						out bool aligned, out double dimangle, DimAngleMode angmod)
		{
			if (angmod == DimAngleMode.Vertical) { dimangle = Calc.PI_OVER_2; aligned = false; return; };
			if (angmod == DimAngleMode.Horizontal) { dimangle = 0; aligned = false; return; };
			if (angmod == DimAngleMode.Aligned) { dimangle = 0; aligned = true; return; };


			Extents2d ext = edge.Extents;
			if (ext.Contains(trackingpoint))
			{
				aligned = true;
				dimangle = 0;
				return;
			}

			if (trackingpoint.X >= ext.Left && trackingpoint.X <= ext.Right)
			{
				aligned = false;
				dimangle = 0;
				return;
			}

			if (trackingpoint.Y >= ext.Bottom && trackingpoint.Y <= ext.Top)
			{
				aligned = false;
				dimangle = Calc.PI_OVER_2;
				return;
			}

			aligned = true;
			dimangle = 0;
		}

	}

	public class CommandDimDiameter : IUserCommand
	{

		#region IUserCommand Members

		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.LinearDimension;
			unique_id = CommandIDS.CommandDimDiameter;
		}

		public void Execute()
		{
			Run(true);
		}

		#endregion

		/// <summary>
		/// Shared by the diameter and radius commands, which differ only in diameterMode (false for
		/// radius). It asks for an arc or circle, previews the dimension at the cursor, and adds it
		/// only when the placement prompt returns OK.
		/// </summary>
		internal static void Run(bool diameterMode)
		{
			Drawing drw = CoreAPI.CurrentDrawing;
			if (drw == null) return;

			Circle2d circ = DimUtils.GetArcOrCircle();
			if (circ == null) return;

			//Select location
			Point2d pt;
			if (CoreAPI.GetPoint(out pt, null, LTF.SpecifyPoint,
						delegate(XORDrawer s)
						{
							Painter p = s.GetPainter();
							EntityDimCircular dimEnt = new EntityDimCircular(circ.Center, circ.Radius, s.TrackingPoint, diameterMode);
							DimensionSettings ds = drw.GetDimensionSettings(true);
							dimEnt.DirectDraw(p, new RegenData(CoreAPI.CurrentDrawing), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
						}) != InputResult.OK) return;

			EntityDimCircular diament = new EntityDimCircular(circ.Center, circ.Radius, pt, diameterMode);
			EntityDim.AddDimToDrawing(CoreAPI.CurrentDrawing, diament);
		}

	}

	public class CommandDimRadius : IUserCommand
	{

		#region IUserCommand Members

		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.LinearDimension;
			unique_id = CommandIDS.CommandDimRadius;
		}

		public void Execute()
		{
			CommandDimDiameter.Run(false);
		}

		#endregion

	}

	/// <summary>
	/// Creates a leader: a polyline from a start point, or from the nearest point on a picked
	/// object, to an end point. When text is given, the polyline gets a horizontal tail under the
	/// text and the text is added as a separate entity.
	/// </summary>
	public class CommandDimLeader : IUserCommand
	{
		#region IUserCommand Members

		/// <summary>
		/// Static, so the text entered last time is offered again the next time the command runs in
		/// the same process.
		/// </summary>
		static string leadertext = LTF.Empty_string;

		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.LinearDimension;
			unique_id = CommandIDS.CommandDimLeader;
		}

		public void Execute()
		{

			Drawing drw = CoreAPI.GetDrawingOrExcept();
			DimensionSettings dset = EntityDim.GetScaledDimSettings(drw);
			if (dset == null) return;

			//First get the text...
			if (InputStringForm.Show(LTF.SpecifyText, LTF.Empty_string, ref leadertext, true, false, false) == false) return;
			// The text is built at the origin only to measure it. Its extents are then shifted so
			// their bottom-left is (0,0), leaving textext as a width-and-height box for
			// PlaceTextRect.
			EntityText texte = new EntityText(DatabaseIDS.default_, leadertext, Point2d.Origo,
							  0.0, dset.TextHeight, TextJustify.Left, TextJustify.Left, 0);
			texte.Color = dset.TextColor;
			Extents2d textext = texte.Extents;
			textext.Translate(-textext.Left, -textext.Bottom);

			Point2d leaderstart, leaderend;
			Poly2d leaderpoly = null;
			Region2d baseobject = null;

			// Empty or whitespace-only text produces a two-point leader with no tail and no text
			// entity.
			bool dotext = !string.IsNullOrWhiteSpace(leadertext);

			InputPoint ip = new InputPoint(null);
			InputResult ir = CoreAPI.GetPoint(out leaderstart, null, ip.MakePrompt(LTF.SpecifyFirstPoint, LTF.SelectObject));
			// A Default result switches to picking an entity. Its region then replaces the fixed
			// start point with the point on the object closest to the cursor.
			if (ir == InputResult.Default)
			{
				//..select a baseobject...
				LinkListNode<Entity> selectedEntity;
				if (CoreAPI.SelectEntity(out selectedEntity, LTF.SelectObject) != InputResult.OK) return;
				baseobject = selectedEntity.Data.ToRegion();
				if (baseobject.Count == 1 && baseobject[0].NodeCount == 1) // Poly has too few vertices
				{
					baseobject[0].Add(baseobject[0][0]);
				}
			}
			else if (ir != InputResult.OK)
			{
				return;
			}


			//..and get the text position
			if (CoreAPI.GetPoint(out leaderend, null, LTF.SpecifyNextPoint,
						delegate(XORDrawer s)
						{
							Point2d rfp = RealFirstPoint(leaderstart, s.TrackingPoint, baseobject);
							Point2d tp = s.TrackingPoint;
							s.DrawWorldLine(rfp, tp);
							Extents2d te = PlaceTextRect(rfp, tp, textext);
							s.DrawWorldRectangle(te.Left, te.Bottom, te.Right, te.Top);
						}) != InputResult.OK) return;

			// Recomputed from the final end point, because the closest point on the object depends
			// on where the leader ends.
			leaderstart = RealFirstPoint(leaderstart, leaderend, baseobject);

			//...then draw the poly and add it
			leaderpoly = new Poly2d();
			textext = PlaceTextRect(leaderstart, leaderend, textext);
			// Moves the text to its placed box, raised by TextGap so it sits above the leader's
			// tail.
			texte.Transform(Matrix2d.CreateTranslation(textext.Left, textext.Bottom + dset.TextGap));

			leaderpoly.Add(leaderstart);
			leaderpoly.Add(leaderend);
			// The tail runs from leaderend to the far edge of the text. For start (0,0), end
			// (10,5) and text 8 wide, the text box spans x 10..18, and the polyline is (0,0),
			// (10,5), (18,5).
			if (dotext)
			{
				if (leaderstart.x < leaderend.x)
					leaderpoly.Add(textext.Right, leaderend.y);
				else
					leaderpoly.Add(textext.Left, leaderend.y);
			}


			EntityDimLeader dle = new EntityDimLeader(leaderpoly);
			EntityDim.AddDimToDrawing(drw, dle);

			if (dotext) EntityDim.AddDimToDrawing(drw, texte);

			CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
		}

		private Point2d RealFirstPoint(Point2d defpt, Point2d pickpt, Region2d baseobject)
		{
			if (baseobject == null) return defpt;
			Point2d p = baseobject.ClosestPoint(pickpt);
			return p;
		}

		/// <summary>
		/// A leader pointing right gets text starting at leaderend. Otherwise the text ends at
		/// leaderend. This relies on textext having its bottom-left at (0,0).
		/// </summary>
		private Extents2d PlaceTextRect(Point2d leaderstart, Point2d leaderend, Extents2d textext)
		{
			Extents2d ext = new Extents2d(textext);
			if (leaderstart.x < leaderend.x)
				ext.Translate(leaderend.X, leaderend.Y);
			else
				ext.Translate(leaderend.X - textext.Width, leaderend.Y);
			return ext;
		}

		#endregion

	}

	#region CommandDimPosition

	public class CommandDimPosition : IUserCommand
	{

		#region IUserCommand Members

		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.PositionDimension;
			unique_id = CommandIDS.CommandDimPosition;
			CommandCustom.Add(unique_id, false);
		}

		public void Execute()
		{
			Point2d origo, tempbase;
			DimensionSettings dset = CoreAPI.GetDrawingOrExcept().GetDimensionSettings(false);
			if (dset == null) return;

			// Only a freshly picked base point (not Default) draws a zero symbol there.
			InputResult ir = CoreAPI.GetPoint(out origo, Point2d.Origo, LTF.SpecifyBasePoint);
			if (ir == InputResult.Cancel) return;
			if (ir != InputResult.Default)
			{
				double zeroMarkSize = 20 * dset.DimensionScaling;

				// Two arrows are added along +X and +Y, each 20 × DimensionScaling long with a
				// head size of 6 × DimensionScaling. They are copied into a block, inserted at
				// origo as one entity, and the loose originals are erased.
				List<LinkListNode<Entity>> zeroCollection = CadAPI.AddArrow(new Line2d(origo, new Point2d(origo.x + zeroMarkSize, origo.y)), 6 * dset.DimensionScaling, dset.LineColor);
				zeroCollection.AddRange(CadAPI.AddArrow(new Line2d(origo, new Point2d(origo.x, origo.y + zeroMarkSize)), 6 * dset.DimensionScaling, dset.LineColor));

				BlockDefinition zeroSymbol = new BlockDefinition(LTF.ZeroSymbol);
				foreach (LinkListNode<Entity> symbolItem in zeroCollection)
				{
					Entity symbolItemClone = symbolItem.Data.Copy();
					// Moving the copies by -origo makes the block geometry relative to its
					// insertion point. The insert's translation by +origo then puts it back in
					// place.
					symbolItemClone.Transform(Matrix2d.CreateTranslation(-origo.x, -origo.y));
					zeroSymbol.Entities.AddLast(symbolItemClone);
				}

				EntityInsert zeroInsert = new EntityInsert(CoreAPI.CurrentDrawing.AddBlock(zeroSymbol), Matrix2d.CreateTranslation(origo.x, origo.y));

				CoreAPI.CurrentDrawing.AddEntity(zeroInsert);

				CoreAPI.CurrentDrawing.EraseEntities(zeroCollection);
			}

			// The filter admits only circles. Each selected circle gets a position dimension from
			// origo to its centre, carrying its diameter.
			InputSelect inputs = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.Reselect);
			inputs.Filter += delegate(Entity e)
			{
				if (e is EntityCircle) return true;
				return false;
			};

			// Only Cancel aborts. Any other result continues, even with no circles selected, into
			// a loop of free point dimensions that ends on the first non-OK prompt.
			if (inputs.Activate() == InputResult.Cancel) return;
			foreach (LinkListNode<Entity> selectedEntity in inputs.SelectedEntites)
			{
				Circle2d circ = ((EntityCircle)selectedEntity.Data).Circle;
				EntityDimPosition dimpos = new EntityDimPosition(origo, circ.Center, circ.Radius * 2);
				CoreAPI.CurrentDrawing.AddEntity(dimpos);
			}

			while (true)
			{
				ir = CoreAPI.GetPoint(out tempbase, null, LTF.SpecifyPoint);
				if (ir != InputResult.OK) break;
				EntityDimPosition dimpos = new EntityDimPosition(origo, tempbase);
				CoreAPI.CurrentDrawing.AddEntity(dimpos);
			}
		}

		#endregion

	}

	#endregion

	public class CommandDimSettings : IUserCommand
	{
		#region IUserCommand Members

		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.DimensionStyle;
			unique_id = CommandIDS.CommandDimSettings;
		}

		public void Execute()
		{
			Drawing drw = CoreAPI.CurrentDrawing;
			if (drw == null) return;
			// The form receives the unscaled settings. On OK they replace the drawing's settings,
			// mark the drawing modified and uncache the dimensions in every block.
			using (DimSettingsForm dsf = new DimSettingsForm(CoreAPI.CurrentDrawing.GetDimensionSettings(false)))
			{
				if (dsf.ShowDialog() == DialogResult.OK)
				{
					DimensionSettings newSettings = dsf.CurrentDimensionSettings;
					drw.SetDimensionSettings(newSettings);
					drw.Modified = true;

					foreach (BlockDefinition bdef in drw.Blocks)
					{
						UncacheDimEntsOfBlock(bdef);
					}
				}
			}
		}

		private void UncacheDimEntsOfBlock(BlockDefinition bdef)
		{
			// This only goes through the block's top-level entities. It clears
			// cached geometry so dimensions redraw with the new style.
			foreach (Entity e in bdef.Entities)
			{
				if (e is EntityDim) e.Uncache();
			}
		}

		#endregion
	}

	/// <summary>
	/// Dimensions the angle between two picked edges. The witness points are the points on each
	/// edge closest to the cursor when that edge was picked. The angle centre is the intersection
	/// of the two lines.
	/// </summary>
	public class CommandDimAngular : IUserCommand
	{

		#region IUserCommand Members

		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.LinearDimension;
			unique_id = CommandIDS.CommandDimAngular;
		}

		public void Execute()
		{
			Drawing drw = CoreAPI.CurrentDrawing;
			if (drw == null) return;

			Line2d edge1, edge2;
			Point2d witness1, witness2, center;
			DimAngleMode angmod;

			if (DimUtils.GetEdge(out edge1, drw, true, out angmod, LTF.SelectFirstEdge, true) == false) return;
			witness1 = edge1.ClosestPoint(CoreAPI.CursorWorldPosition);
			if (DimUtils.GetEdge(out edge2, drw, true, out angmod, LTF.SelectSecondEdge, false) == false) return;
			CoreAPI.UnselectAll();
			witness2 = edge2.ClosestPoint(CoreAPI.CursorWorldPosition);

			// If LineLine reports no intersection, as with parallel edges, the command ends
			// without adding anything.
			if (DALVEREX.Genamo.Intersect2d.LineLine(edge1, edge2, out center) == false) return;

			Point2d dimarcpt;
			if (CoreAPI.GetPoint(out dimarcpt, null, LTF.SpecifyPoint,
						delegate(XORDrawer s)
						{
							Painter p = s.GetPainter();
							EntityDimAngular dimEnt = new EntityDimAngular(center, witness1, witness2, s.TrackingPoint);
							DimensionSettings ds = drw.GetDimensionSettings(true);

							dimEnt.DirectDraw(p, new RegenData(drw), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
						}) != InputResult.OK) return;

			EntityDimAngular dimAngEnt = new EntityDimAngular(center, witness1, witness2, dimarcpt);
			EntityDim.AddDimToDrawing(drw, dimAngEnt);
		}
		#endregion
	}

	/// <summary>
	/// Repeats until a prompt is not OK. Each pass records a freehand polyline, closes it when its
	/// ends nearly meet, arc-fits it and adds it in the current colour.
	/// </summary>
	public class CommandSketch : IUserCommand
	{

		#region IUserCommand Members

		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.Sketch;
			unique_id = CommandIDS.CommandSketch;
		}

		public void Execute()
		{
			while (true)
			{
				Point2d startPt;
				if (CoreAPI.GetPoint(out startPt, null, LTF.Sketch) != InputResult.OK) return;

				InputPoly polyIn = new InputPoly(startPt, true, false, false, 0);
				if (polyIn.Activate() != InputResult.OK) return;

				Poly2d poly = new Poly2d(polyIn.SelectedPoly);
				Extents2d extents = poly.Extents;
				double arcFitTolerance = DirectDrawUtil.WorldScale * 1.0;

				// Tolerance is 1 × WorldScale, and ends closer than twice that are joined. With
				// WorldScale 0.5, ends 0.9 apart close the poly, while 1.1 apart leaves it open.
				if (poly.Start.Distance(poly.End) < arcFitTolerance * 2) poly.Closed = true;

				poly = poly.ArcFit(arcFitTolerance);

				CadAPI.AddPoly(poly, CadColor.CurrentColor);
			}
		}
		#endregion
	}

	#region DimensionSettings

	/// <summary>
	/// Public fields holding dimension style. The lengths are unscaled; GetScaled applies
	/// DimensionScaling.
	/// </summary>
	public class DimensionSettings
	{
		public int LineColor = CadColor.Yellow;
		public int TextColor = CadColor.Green;
		public bool SuppressZeroes = false;
		public double TextHeight = 3.5;
		public double TextGap = 0.625;
		public double WitnessLineExtension = 1.25;
		public double WitnessLineOffset = 0.625;
		public string Layer = LTF.Empty_string;
		public double ValueScaling = 1.0;
		public int DecimalPlaces = 2;
		public int AngularDecimalPlaces = 1;
		public double ArrowLength = 3.5;
		/// <summary>
		/// Distances used by CommandDimLinear.SnapDimPoint. GetScaled does not multiply them.
		/// </summary>
		public double FirstDimensionSnap = 12;
		public double AdjacentDimensionSnap = 10;

		public double DimensionScaling = 1.0;

		#region constructor & copy constructor

		public DimensionSettings()
		{
		}

		/// <summary>
		/// Copies each field one by one. A new field must be added here and in SaveToCFG and
		/// LoadFromCFG, or it is lost on copy or save.
		/// </summary>
		public DimensionSettings(DimensionSettings toCopy)
		{
			LineColor = toCopy.LineColor;
			TextColor = toCopy.TextColor;
			SuppressZeroes = toCopy.SuppressZeroes;
			TextHeight = toCopy.TextHeight;
			TextGap = toCopy.TextGap;
			WitnessLineExtension = toCopy.WitnessLineExtension;
			WitnessLineOffset = toCopy.WitnessLineOffset;
			Layer = toCopy.Layer;
			ValueScaling = toCopy.ValueScaling;
			DecimalPlaces = toCopy.DecimalPlaces;
			AngularDecimalPlaces = toCopy.AngularDecimalPlaces;
			ArrowLength = toCopy.ArrowLength;
			FirstDimensionSnap = toCopy.FirstDimensionSnap;
			AdjacentDimensionSnap = toCopy.AdjacentDimensionSnap;
			DimensionScaling = toCopy.DimensionScaling;
		}

		#endregion

		#region Save-Load

		public void SaveToCFG(string cfg)
		{
			using (UserConfig uc = new UserConfig(cfg, false, false))
			{
				uc[SettingsIDS.dim_line_color] = LineColor;
				uc[SettingsIDS.dim_text_color] = TextColor;
				uc[SettingsIDS.dim_suppress_zeroes] = SuppressZeroes;
				uc[SettingsIDS.dim_txt_height] = TextHeight;
				uc[SettingsIDS.dim_text_gap] = TextGap;
				uc[SettingsIDS.dim_wit_ext] = WitnessLineExtension;
				uc[SettingsIDS.dim_wit_off] = WitnessLineOffset;
				uc[SettingsIDS.dim_layer] = Layer;
				uc[SettingsIDS.dim_val_scale] = ValueScaling;
				uc[SettingsIDS.dim_dec_pla] = DecimalPlaces;
				uc[SettingsIDS.dim_ang_dec_pla] = AngularDecimalPlaces;
				uc[SettingsIDS.dim_arrow_len] = ArrowLength;
				uc[SettingsIDS.dim_first_snap] = FirstDimensionSnap;
				uc[SettingsIDS.dim_next_snap] = AdjacentDimensionSnap;
				uc[SettingsIDS.dim_scale] = DimensionScaling;
			}
		}

		/// <summary>
		/// A key missing from the config takes the literal default passed to its getter.
		/// </summary>
		public void LoadFromCFG(string cfg)
		{
			using (UserConfig uc = new UserConfig(cfg, false, false))
			{
				LineColor = uc.Int(SettingsIDS.dim_line_color, 2);
				TextColor = uc.Int(SettingsIDS.dim_text_color, 3);
				SuppressZeroes = uc.Bool(SettingsIDS.dim_suppress_zeroes, false);
				TextHeight = uc.Real(SettingsIDS.dim_txt_height, 3.5);
				TextGap = uc.Real(SettingsIDS.dim_text_gap, 0.625);
				WitnessLineExtension = uc.Real(SettingsIDS.dim_wit_ext, 1.25);
				WitnessLineOffset = uc.Real(SettingsIDS.dim_wit_off, 0.625);
				Layer = uc.String(SettingsIDS.dim_layer, LTF.Empty_string);
				ValueScaling = uc.Real(SettingsIDS.dim_val_scale, 1.0);
				DecimalPlaces = uc.Int(SettingsIDS.dim_dec_pla, 3);
				AngularDecimalPlaces = uc.Int(SettingsIDS.dim_ang_dec_pla, 2);
				ArrowLength = uc.Real(SettingsIDS.dim_arrow_len, 2.5);
				FirstDimensionSnap = uc.Real(SettingsIDS.dim_first_snap, 12);
				AdjacentDimensionSnap = uc.Real(SettingsIDS.dim_next_snap, 10);
				DimensionScaling = uc.Real(SettingsIDS.dim_scale, 1.0);
			}
		}

		/// <summary>
		/// Returns a copy whose text height, text gap, witness extension, witness offset and arrow
		/// length are multiplied by DimensionScaling. DimensionScaling is reset to 1 so that
		/// scaling the copy again changes nothing. With scale 2, TextHeight 3.5 becomes 7. Colours,
		/// decimals, ValueScaling and snap distances are copied unchanged.
		/// </summary>
		public DimensionSettings GetScaled()
		{
			DimensionSettings returnval = new DimensionSettings(this);
			double tmpScale = DimensionScaling;
			returnval.TextHeight = returnval.TextHeight * tmpScale;
			returnval.TextGap = returnval.TextGap * tmpScale;
			returnval.WitnessLineExtension = returnval.WitnessLineExtension * tmpScale;
			returnval.WitnessLineOffset = returnval.WitnessLineOffset * tmpScale;
			returnval.ArrowLength = returnval.ArrowLength * tmpScale;
			returnval.DimensionScaling = 1.0;
			return returnval;
		}

		#endregion
	}
	#endregion
}
