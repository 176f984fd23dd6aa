/*
 * Two interactive point pickers for placing a contour cut by hand. Each keeps a list of candidate
 * contours (SinglePoly) and finds the contour nearest the cursor. Unless Control is held, it snaps
 * the pick to a nearby segment end, then turns it into a PrepCut whose lead, direction and
 * compensation come from the ContourCutForm or from a Lisp script. OnPaintTempGraphics repeats the
 * search on every tracking move to draw a preview. OnMouseDown stores best, pos, idx and cutresult
 * for the caller to read after the pick. InputSingle's preview also draws the lead-in and
 * lead-out; InputFree's preview draws only the line to the found point.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Security.Cryptography;
using System.Timers;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DORROTRA.ILISP;

namespace Cam2d2
{
	/// <summary>
	/// One pickable contour. It holds the placed part, its polyline in world coordinates, the
	/// contour's index into the part geometry, and a box used to skip far contours. The polyline is
	/// compared with world picks and later mapped back by the part's inverse matrix.
	/// </summary>
	public class SinglePoly
	{
		public EntityPart prt;
		public Poly2d pl;
		public int idx;
		public Extents2d box;
		/// <summary>
		/// When two contours are equally near within tolerance, a void part wins the tie in
		/// FindBestPart.
		/// </summary>
		public bool IsVoidPart;
	}

	public class InputSingle : InputPoint
	{
		private List<SinglePoly> allparts;

		/// <summary>
		/// idx, pos and best are written only by OnMouseDown; pos is null when the click found no
		/// contour.
		/// </summary>
		public int idx;

		public Point2d pos;

		public EntityPart best;

		private ContourCutForm form;

		private Drawing drw;

		/// <summary>
		/// These leads belong to this picker; when a script is used, CalcLead can replace them with
		/// the script's leads.
		/// </summary>
		private Lead LeadExternal;

		private Lead LeadInternal;

		private Lead LeadCorner;

		public Lead LeadAlternative;

		/// <summary>
		/// CalcLead also runs during preview, so SelectedLead, dir and comp describe the last
		/// computation, not necessarily the last click.
		/// </summary>
		public Lead SelectedLead;

		/// <summary>
		/// Stays null until a click lands on a contour whose kind has an enabled lead.
		/// </summary>
		public PrepCut cutresult;

		public Direction dir;

		public bool comp;

		private Material2 mat;

		private Machine2 mac;
		private LispEngine L;

		/// <summary>
		/// The leads are built once here from the form, and rebuilt in CalcLead only in script
		/// mode.
		/// </summary>
		public InputSingle(List<SinglePoly> allparts, ContourCutForm form, LispEngine L) : base(null, GetPointFlags.None, null)
		{
			this.L = L;
			CamAPI.GetMatMac(out this.mat, out this.mac);
			this.allparts = allparts;
			this.form = form;
			this.drw = CoreAPI.CurrentDrawing;
			this.SetDefaultLeads(form, this.mat);
			this.cutresult = null;
		}

		/// <summary>
		/// A lead disabled on the form is left null, and CalcLead then produces no cut for that
		/// kind of contour. CalcLead calls this again before each script run, so leads set by an
		/// earlier script run do not carry over.
		/// </summary>
		private void SetDefaultLeads(ContourCutForm form, Material2 mat)
		{
			this.LeadExternal = (form.EnableExternal ? CommandContourCut.CreateLeadCopy(mat, form.LeadExternal, 0.0) : null);
			this.LeadInternal = (form.EnableInternal ? CommandContourCut.CreateLeadCopy(mat, form.LeadInternal, 0.0) : null);
			this.LeadCorner = (form.EnableCorner ? CommandContourCut.CreateLeadCopy(mat, form.LeadCorner, 0.0) : null);
			this.LeadAlternative = (form.EnableAlternative ? CommandContourCut.CreateLeadCopy(mat, form.LeadAlternative, 0.0) : null);
			if (this.LeadExternal != null)
			{
				this.LeadExternal.Type = LeadType.External;
			}
			if (this.LeadInternal != null)
			{
				this.LeadInternal.Type = LeadType.Internal;
			}
			if (this.LeadCorner != null)
			{
				this.LeadCorner.Type = LeadType.Corner;
			}
			if (this.LeadAlternative != null)
			{
				this.LeadAlternative.Type = LeadType.Alternative;
			}
		}

		/// <summary>
		/// Finds the contour point nearest pt over all candidates and returns false only when
		/// allparts is empty. pos is that nearest point, possibly snapped to a segment end, and
		/// best and idx identify the part and contour it lies on.
		/// </summary>
		private bool FindBestPart(List<SinglePoly> allparts, Point2d pt, out EntityPart best, out Point2d pos, out int idx)
		{
			best = null;
			pos = null;
			idx = -1;
			double bestDistance = 0.0;
			SinglePoly singlePoly = null;
			foreach (SinglePoly current in allparts)
			{
				// The first candidate is always measured. Later ones are skipped when even their
				// box lies more than 0.01 beyond the best distance so far, which avoids the
				// costlier ClosestPoint call.
				if (best == null || current.box.Distance(pt, true) <= bestDistance + 0.01)
				{
					Point2d point2d = current.pl.ClosestPoint(pt);
					double distance = point2d.Distance(pt);
					if (best == null || distance < bestDistance + 0.001)
					{
						// Together with the check above, a candidate replaces the current best
						// only when it is clearly closer or is a void part. Example: with the best
						// at 2.0, a contour at 1.5 replaces it, but one at 1.9995 falls inside the
						// 0.001 tolerance and wins only if IsVoidPart is set.
						if (!Calc.Equals(distance, bestDistance, 0.001) || best == null || current.IsVoidPart)
						{
							bestDistance = distance;
							best = current.prt;
							idx = current.idx;
							pos = point2d;
							singlePoly = current;
							// Holding Control keeps the exact nearest point; otherwise the pick
							// snaps to the end of its segment that lies within MaxToolDiameter.
							if (!CoreAPI.IsControlDown())
							{
								int segment = current.pl.ClosestSegment(pos);
								Arc2d arc2d = current.pl.Arc(segment);
								// Param is used as a fraction along the segment. Example: on a
								// segment 10 long with Param 0.95, toEnd is 0.5 and toStart is
								// 9.5; with MaxToolDiameter 2, pos becomes the segment's End. The
								// End is checked first, so it wins when both ends are close.
								double toEnd = (1.0 - arc2d.Param(pos)) * arc2d.Length;
								double toStart = arc2d.Param(pos) * arc2d.Length;
								if (toEnd < this.mac.MaxToolDiameter)
								{
									pos = arc2d.End;
								}
								else if (toStart < this.mac.MaxToolDiameter)
								{
									pos = arc2d.Start;
								}
							}
						}
					}
				}
			}
			return best != null;
		}

		/// <summary>
		/// base receives the snapped position, or null when nothing was found, and cutresult keeps
		/// its earlier value in that case.
		/// </summary>
		protected override void OnMouseDown(Point2d mp)
		{
			if (this.FindBestPart(this.allparts, mp, out this.best, out this.pos, out this.idx))
			{
				this.cutresult = this.CalcLead(this.best, this.pos, this.idx);
			}
			base.OnMouseDown(this.pos);
		}

		protected override void OnPaintTempGraphics(XORDrawer s)
		{
			base.OnPaintTempGraphics(s);
			Point2d trackingPoint = s.TrackingPoint;
			EntityPart entityPart;
			Point2d point2d;
			int index;
			if (this.FindBestPart(this.allparts, trackingPoint, out entityPart, out point2d, out index))
			{
				PrepCut prepCut = null;
				// In script mode no lead is computed for the preview, so the script runs only on
				// the click, and the preview shows just the line.
				if (!this.form.UseScript)
				{
					prepCut = this.CalcLead(entityPart, point2d, index);
				}
				s.SetPen(true, 1.0, ColorUtil.DORROTRAIntToRGB(CadColor.Foreground));
				s.DrawWorldLine(trackingPoint, point2d);
				if (prepCut != null)
				{
					Poly2d leadinPoly = prepCut.LeadinPoly;
					Poly2d leadoutPoly = prepCut.LeadoutPoly;
					// The lead polylines are in part coordinates and are moved to world by the
					// part matrix before drawing, with separate pens for lead-in and lead-out.
					leadinPoly.Transform(entityPart.Matrix);
					leadoutPoly.Transform(entityPart.Matrix);
					s.SetPen(false, 4.0, 65535);
					s.DrawWorldPoly(leadinPoly);
					s.SetPen(false, 4.0, 16711680);
					s.DrawWorldPoly(leadoutPoly);
				}
			}
		}

		/// <summary>
		/// Builds the cut for contour idx of the part, started at the picked point. It returns null
		/// when the lead needed for the contour's kind (corner, external or internal) is null.
		/// </summary>
		private PrepCut CalcLead(EntityPart best, Point2d pos, int idx)
		{
			Direction externalDir = this.form.ExternalDirection();
			bool compExternal = this.form.CompensateOnExternals();
			Direction internalDir = this.form.InternalDirection();
			bool compInternal = this.form.CompensateOnInternals();
			Point2d point2d = new Point2d(pos);
			// The world pick is moved into part coordinates, because the part geometry, its Param
			// and the corner test all work there.
			point2d.Transform(best.Matrix.Inverse);
			double param = best.Part.Part.Geometry[idx].Param(point2d);
			Poly2d poly2d = best.Part.Part.Geometry[idx].ToPoly();
			// A contour running Forward is treated as external, and any other as internal.
			bool isExternal = poly2d.Direction == Direction.Forward;
			bool isCorner = this.IsCornerPoint(poly2d, point2d);
			PrepCut result = null;
			if (this.form.UseScript)
			{
				// The script gets the contour in world coordinates together with the form's gap,
				// tab and lead settings. Any lead it leaves set in the Lisp variables overrides
				// the freshly reset default.
				this.SetDefaultLeads(this.form, this.mat);
				Poly2d worldPoly = new Poly2d(poly2d);
				worldPoly.Transform(best.Matrix);
				CommandContourCut.SetContourData(this.L, worldPoly, best.Part.Part.Geometry[idx][0].Quality, this.mat.LeadGap, this.form.GapMode, this.form.LeadFac, this.form.TabX, this.form.TabY, this.form.TabXSize, this.form.TabYSize, this.form.PreferBlind);
				this.L.DoString(this.form.Script, "<ScriptCutFree>");
				if (this.L["rm_lead_out_normal"] != null)
				{
					this.LeadExternal = (Lead)this.L["rm_lead_out_normal"];
				}
				if (this.L["rm_lead_in_normal"] != null)
				{
					this.LeadInternal = (Lead)this.L["rm_lead_in_normal"];
				}
				if (this.L["rm_lead_corner_normal"] != null)
				{
					this.LeadCorner = (Lead)this.L["rm_lead_corner_normal"];
				}
				if (this.L["rm_lead_alternative_normal"] != null)
				{
					this.LeadAlternative = (Lead)this.L["rm_lead_alternative_normal"];
				}
			}
			// sign is +1 when the form's direction for this kind matches the contour's own
			// direction. Example: an external contour running Forward with a Reverse direction
			// chosen on the form gets sign -1, and with compensation on, ToolOnLeft.
			this.dir = (isExternal ? externalDir : internalDir);
			this.comp = (isExternal ? compExternal : compInternal);
			double sign = 1.0;
			// The sign is -1 when the contour has to be cut against its own direction. The sign
			// then chooses the tool outside (on the right) or inside (on the left).
			if (poly2d.Direction != this.dir)
			{
				sign = -1.0;
			}
			Compensation compensation = Compensation.Off;
			if (this.comp)
			{
				compensation = ((sign > 0.0) ? Compensation.ToolOnRight : Compensation.ToolOnLeft);
			}
			// A corner lead takes priority over the external or internal one. PrepCut receives a
			// new Lead constructed from the field, while SelectedLead holds the field instance
			// itself.
			if (isCorner && this.LeadCorner != null)
			{
				this.SelectedLead = this.LeadCorner;
				result = new PrepCut(best.Part.Part, CuttingSource.Contour, idx, param, sign, new Lead(this.LeadCorner), compensation, "manu. " + (isExternal ? "outer corner" : "inner corner"));
			}
			else if (isExternal && this.LeadExternal != null)
			{
				this.SelectedLead = this.LeadExternal;
				result = new PrepCut(best.Part.Part, CuttingSource.Contour, idx, param, sign, new Lead(this.LeadExternal), compensation, "manu. external");
			}
			else if (!isExternal && this.LeadInternal != null)
			{
				this.SelectedLead = this.LeadInternal;
				result = new PrepCut(best.Part.Part, CuttingSource.Contour, idx, param, sign, new Lead(this.LeadInternal), compensation, "manu. internal");
			}
			return result;
		}

		/// <summary>
		/// A pick counts as a corner only when it sits on a node within 1E-06, which in practice
		/// happens after FindBestPart has snapped it to a segment end. The node must also pass
		/// IsOuterCorner with the system CornerAngle.
		/// </summary>
		private bool IsCornerPoint(Poly2d contour, Point2d pickpoint)
		{
			double distance;
			int node = contour.ClosestNode(pickpoint, out distance);
			return distance < 1E-06 && contour.IsOuterCorner(node, CamAPI.SystemVariables.CornerAngle, true);
		}
	}

	/// <summary>
	/// Same picking, snapping and lead logic as InputSingle; only the preview differs, drawing no
	/// leads.
	/// </summary>
	public class InputFree : InputPoint
	{
		private List<SinglePoly> allparts;

		public int idx;

		public Point2d pos;

		public EntityPart best;

		private ContourCutForm form;

		private Drawing drw;

		private Lead LeadExternal;

		private Lead LeadInternal;

		private Lead LeadCorner;

		public Lead LeadAlternative;

		public Lead SelectedLead;

		public PrepCut cutresult;

		public Direction dir;

		public bool comp;

		private Material2 mat;

		private Machine2 mac;
		private LispEngine L;

		public InputFree(List<SinglePoly> allparts, ContourCutForm form, LispEngine L) : base(null, GetPointFlags.None, null)
		{
			this.L = L;
			CamAPI.GetMatMac(out this.mat, out this.mac);
			this.allparts = allparts;
			this.form = form;
			this.drw = CoreAPI.CurrentDrawing;
			this.SetDefaultLeads(form, this.mat);
			this.cutresult = null;
		}

		private void SetDefaultLeads(ContourCutForm form, Material2 mat)
		{
			this.LeadExternal = (form.EnableExternal ? CommandContourCut.CreateLeadCopy(mat, form.LeadExternal, 0.0) : null);
			this.LeadInternal = (form.EnableInternal ? CommandContourCut.CreateLeadCopy(mat, form.LeadInternal, 0.0) : null);
			this.LeadCorner = (form.EnableCorner ? CommandContourCut.CreateLeadCopy(mat, form.LeadCorner, 0.0) : null);
			this.LeadAlternative = (form.EnableAlternative ? CommandContourCut.CreateLeadCopy(mat, form.LeadAlternative, 0.0) : null);
			if (this.LeadExternal != null)
			{
				this.LeadExternal.Type = LeadType.External;
			}
			if (this.LeadInternal != null)
			{
				this.LeadInternal.Type = LeadType.Internal;
			}
			if (this.LeadCorner != null)
			{
				this.LeadCorner.Type = LeadType.Corner;
			}
			if (this.LeadAlternative != null)
			{
				this.LeadAlternative.Type = LeadType.Alternative;
			}
		}

		/// <summary>
		/// Same nearest-contour search, void-part tie rule and Control-dependent end snapping as in
		/// InputSingle.
		/// </summary>
		private bool FindBestPart(List<SinglePoly> allparts, Point2d pt, out EntityPart best, out Point2d pos, out int idx)
		{
			best = null;
			pos = null;
			idx = -1;
			double bestDistance = 0.0;
			SinglePoly singlePoly = null;
			foreach (SinglePoly current in allparts)
			{
				if (best == null || current.box.Distance(pt, true) <= bestDistance + 0.01)
				{
					Point2d point2d = current.pl.ClosestPoint(pt);
					double distance = point2d.Distance(pt);
					if (best == null || distance < bestDistance + 0.001)
					{
						if (!Calc.Equals(distance, bestDistance, 0.001) || best == null || current.IsVoidPart)
						{
							bestDistance = distance;
							best = current.prt;
							idx = current.idx;
							pos = point2d;
							singlePoly = current;
							if (!CoreAPI.IsControlDown())
							{
								int segment = current.pl.ClosestSegment(pos);
								Arc2d arc2d = current.pl.Arc(segment);
								double toEnd = (1.0 - arc2d.Param(pos)) * arc2d.Length;
								double toStart = arc2d.Param(pos) * arc2d.Length;
								if (toEnd < this.mac.MaxToolDiameter)
								{
									pos = arc2d.End;
								}
								else if (toStart < this.mac.MaxToolDiameter)
								{
									pos = arc2d.Start;
								}
							}
						}
					}
				}
			}
			return best != null;
		}

		/// <summary>
		/// Stores the click's result for the caller; pos is null and cutresult is unchanged when no
		/// contour was found.
		/// </summary>
		protected override void OnMouseDown(Point2d mp)
		{
			if (this.FindBestPart(this.allparts, mp, out this.best, out this.pos, out this.idx))
			{
				this.cutresult = this.CalcLead(this.best, this.pos, this.idx);
			}
			base.OnMouseDown(this.pos);
		}

		protected override void OnPaintTempGraphics(XORDrawer s)
		{
			base.OnPaintTempGraphics(s);
			Point2d trackingPoint = s.TrackingPoint;
			EntityPart entityPart;
			Point2d point2d;
			int index;
			if (this.FindBestPart(this.allparts, trackingPoint, out entityPart, out point2d, out index))
			{
				PrepCut prepCut = null;
				// The computed cut is not drawn here; the call only updates SelectedLead, dir and
				// comp during the preview.
				if (!this.form.UseScript)
				{
					prepCut = this.CalcLead(entityPart, point2d, index);
				}
				s.SetPen(true, 1.0, ColorUtil.DORROTRAIntToRGB(CadColor.Foreground));
				s.DrawWorldLine(trackingPoint, point2d);
			}
		}

		/// <summary>
		/// Same lead choice as InputSingle.CalcLead: a corner lead first, then an external or
		/// internal one, with a null result when that lead is disabled.
		/// </summary>
		private PrepCut CalcLead(EntityPart best, Point2d pos, int idx)
		{
			Direction externalDir = this.form.ExternalDirection();
			bool compExternal = this.form.CompensateOnExternals();
			Direction internalDir = this.form.InternalDirection();
			bool compInternal = this.form.CompensateOnInternals();
			Point2d point2d = new Point2d(pos);
			point2d.Transform(best.Matrix.Inverse);
			double param = best.Part.Part.Geometry[idx].Param(point2d);
			Poly2d poly2d = best.Part.Part.Geometry[idx].ToPoly();
			bool isExternal = poly2d.Direction == Direction.Forward;
			bool isCorner = this.IsCornerPoint(poly2d, point2d);
			PrepCut result = null;
			if (this.form.UseScript)
			{
				this.SetDefaultLeads(this.form, this.mat);
				Poly2d worldPoly = new Poly2d(poly2d);
				worldPoly.Transform(best.Matrix);
				CommandContourCut.SetContourData(this.L, worldPoly, best.Part.Part.Geometry[idx][0].Quality, this.mat.LeadGap, this.form.GapMode, this.form.LeadFac, this.form.TabX, this.form.TabY, this.form.TabXSize, this.form.TabYSize, this.form.PreferBlind);
				this.L.DoString(this.form.Script, "<ScriptCutFree>");
				if (this.L["rm_lead_out_normal"] != null)
				{
					this.LeadExternal = (Lead)this.L["rm_lead_out_normal"];
				}
				if (this.L["rm_lead_in_normal"] != null)
				{
					this.LeadInternal = (Lead)this.L["rm_lead_in_normal"];
				}
				if (this.L["rm_lead_corner_normal"] != null)
				{
					this.LeadCorner = (Lead)this.L["rm_lead_corner_normal"];
				}
				if (this.L["rm_lead_alternative_normal"] != null)
				{
					this.LeadAlternative = (Lead)this.L["rm_lead_alternative_normal"];
				}
			}
			this.dir = (isExternal ? externalDir : internalDir);
			this.comp = (isExternal ? compExternal : compInternal);
			double sign = 1.0;
			// sign -1 means the contour is cut against its own direction, and it also picks the
			// compensation side below.
			if (poly2d.Direction != this.dir)
			{
				sign = -1.0;
			}
			Compensation compensation = Compensation.Off;
			if (this.comp)
			{
				compensation = ((sign > 0.0) ? Compensation.ToolOnRight : Compensation.ToolOnLeft);
			}
			if (isCorner && this.LeadCorner != null)
			{
				this.SelectedLead = this.LeadCorner;
				result = new PrepCut(best.Part.Part, CuttingSource.Contour, idx, param, sign, new Lead(this.LeadCorner), compensation, "manu. " + (isExternal ? "outer corner" : "inner corner"));
			}
			else if (isExternal && this.LeadExternal != null)
			{
				this.SelectedLead = this.LeadExternal;
				result = new PrepCut(best.Part.Part, CuttingSource.Contour, idx, param, sign, new Lead(this.LeadExternal), compensation, "manu. external");
			}
			else if (!isExternal && this.LeadInternal != null)
			{
				this.SelectedLead = this.LeadInternal;
				result = new PrepCut(best.Part.Part, CuttingSource.Contour, idx, param, sign, new Lead(this.LeadInternal), compensation, "manu. internal");
			}
			return result;
		}

		/// <summary>
		/// Requires the pick to lie on a node within 1E-06 and that node to be an outer corner at
		/// the system CornerAngle.
		/// </summary>
		private bool IsCornerPoint(Poly2d contour, Point2d pickpoint)
		{
			double distance;
			int node = contour.ClosestNode(pickpoint, out distance);
			return distance < 1E-06 && contour.IsOuterCorner(node, CamAPI.SystemVariables.CornerAngle, true);
		}
	}
}
