/*
 * Runs an interactive quick-cut command that turns picked drawing geometry into PrepCut
 * operations. It first snapshots every line, polyline, circle, arc and spline, plus each placed
 * part's contours and other objects, as world-space polylines. It then reopens a dialog until it
 * is cancelled; each OK runs a multi-slit, single-slit or single-contour mode. Each mode adds cuts
 * either to a private copy of the picked part or to one void part that is created lazily and
 * shared across rounds through a ref parameter. Cut positions are polyline parameters that the
 * code treats as fractions 0 to 1 of the whole path, and a negative length means cutting
 * backwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using System.Windows.Forms;
using System.Drawing;

namespace Cam2d2
{
	/// <summary>
	/// Has no fields, so everything shared between dialog rounds lives in locals of Execute and is
	/// passed down by reference.
	/// </summary>
	public class CommandQuick : IUserCommand
	{
		/// <summary>
		/// Leaves shortkey unchanged.
		/// </summary>
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.Quick;
			unique_id = ad.ajm.swk();
		}

		public void Execute()
		{
			// The command stops silently if this check fails or if no material and machine are
			// available.
			if (!CoreAPI.clu(ad.ajm.ksa()))
			{
				return;
			}
			Machine2 tool;
			Material2 matl;
			if (!CamAPI.GetMatMac(out matl, out tool))
			{
				return;
			}
			// Taken once, before the dialog opens, so the used flags and entity replacements made
			// in one round carry into the next; the void part created later is not in this list.
			List<QuickGeometry> geoms = CollectGeometries();
			// Holds the entity nodes already replaced by a private part copy, so that picking a
			// part again in any later round adds operations to the same copy instead of copying it
			// once more.
			Set<LinkListNode<Entity>> replacedlut = new Set<LinkListNode<Entity>>();
			EntityPart voidpart = null;
			using (QuickForm qf = new QuickForm(tool.MaxToolDiameter))
			{
				while (qf.ShowDialog() == DialogResult.OK)
				{
                    if (qf.MultiMode)
                    {
                        DoMultiSlit(qf, geoms, replacedlut, ref voidpart, qf.Attr);
                    }
                    else if (qf.ModeCombo.SelectedIndex == 0)
					{
						DoSingleSlit(qf, geoms, replacedlut, ref voidpart, qf.Attr);
					}
					else
					{
						DoSingleContour(qf, geoms, replacedlut, ref voidpart, qf.Attr);
					}
					// Holding Escape when a mode returns ends the command even though the dialog
					// would reopen.
					if (CoreAPI.IsEscapeDown())
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Plain curves become one entry each, with index -1. A part yields one entry per Geometry
		/// polygon and then one per OtherObjects polygon, all pointing at the same entity node. The
		/// index counts within its own list, so source and index together address the item inside
		/// the part definition.
		/// </summary>
		List<QuickGeometry> CollectGeometries()
		{
			List<QuickGeometry> geoms = new List<QuickGeometry>();
			CoreAPI.TraverseEntities(delegate(LinkListNode<Entity> ent) {
				if (ent.Data is EntityPoly || ent.Data is EntityLine || ent.Data is EntityCircle || ent.Data is EntityArc || ent.Data is EntitySpline)
				{
					QuickGeometry q = new QuickGeometry();
					q.entity = ent;
					q.geom = ent.Data.ToPoly();
					q.extents = q.geom.Extents;
					q.source = CuttingSource.OtherObject;
					q.index = -1;
					geoms.Add(q);
				}
				else if (ent.Data is EntityPart)
				{
					EntityPart ep = ent.Data as EntityPart;
					Region2d reg = new Region2d();
					int idx = 0;
					foreach (var p in ep.Part.Part.Geometry)
					{
						Poly2d pl = p.ToPoly();
						// Moved into world coordinates so that cursor distances and picked
						// parameters match what is drawn.
						pl.Transform(ep.Matrix);
						QuickGeometry q = new QuickGeometry();
						q.entity = ent;
						q.geom = pl;
						q.source = CuttingSource.Contour;
						q.index = idx;
						q.extents = q.geom.Extents;
						geoms.Add(q);
						idx++;
					}
					// Restarted because PrepCut addresses other objects by their position in
					// OtherObjects, not after the contours.
					idx = 0;
					foreach (var p in ep.Part.Part.OtherObjects)
					{
						Poly2d pl = p.ToPoly();
						pl.Transform(ep.Matrix);
						QuickGeometry q = new QuickGeometry();
						q.entity = ent;
						q.geom = pl;
						q.source = CuttingSource.OtherObject;
						q.index = idx;
						q.extents = q.geom.Extents;
						geoms.Add(q);
						idx++;
					}
				}
			});
			return geoms;
		}
		void DoSingleSlit(QuickForm qf, List<QuickGeometry> geoms, Set<LinkListNode<Entity>> replacedlut, ref EntityPart voidpart, string attr)
		{
			Lead lead = new Lead(ad.ajm.swl(), 0,0,0,0,0,0,0,PiercingType.OnContour);
            
			QuickGeometry qg;
			Point2d cursor;
			// Each pass is one pick. Cancelling the entity pick ends the mode, and the dialog then
			// reopens.
			while (SelectSingleGeometry(geoms, out qg, out cursor, qf.ConnectPart.Checked))
			{
				// Only DoMultiSlit sets used, so geometry already cut in multi mode is skipped
				// here without a message.
				if (qg.used) continue;
				int n1, n2;
				bool backward;
				// Cancelling the end or direction prompt leaves the mode instead of restarting the
				// pick.
				if (!GetSingleCutPath(qg, cursor, out n1, out n2, out backward, Compensation.Off, qf.DualCut)) return;
				double start = qg.geom.Param(qg.geom[n1]);
				double end = qg.geom.Param(qg.geom[n2]);
                // Equal start and end means a full loop. With start 0.25, end becomes 1.25:
                // forward gives length 1.0, and backward gives 0.25+1-1.25 = 0, which is forced to
                // 1 and then negated to -1.
                if(Calc.Equals(start,end)==true)
                {
                    end++;
                }
				double length;
				if (!backward)
				{
					// A forward cut that crosses the polyline's start wraps around; for example,
					// start 0.8 and end 0.2 give 0.2+1-0.8 = 0.4.
					if (end >= start)
						length = end - start;
					else
						length = end + 1 - start;
				}
				else
				{
					// Backward mirrors this: start 0.2 and end 0.8 give 0.2+1-0.8 = 0.4, which
					// becomes -0.4.
					if (end >= start)
						length = start + 1 - end;
					else
						length = start - end;
                    if (length<=0)
                    {
                        length = 1;
                    }
					length = -length;
				}
				Lead cutlead = lead;
				Compensation comp = Compensation.Off;
				double overcut = 0;
				double absolutelen = qf.OverCut;
				// On a full closed loop the overcut extends the cut past one turn in its own
				// direction. For example, length -1 with overcut 5 on a 100-long loop gives -1.05.
				if(qg.geom.Closed==true && Calc.Equals(Math.Abs(length),1))
				{
					if (!Calc.IsZero(absolutelen, 0.000001))
					{
						double dblLen = absolutelen / qg.geom.Length;
						length += dblLen * Math.Sign(length);
					}
				}
				else if (qf.DualCut || !Calc.IsZero(absolutelen, 0.000001))
				{
					double glen = qg.geom.Length;
					if (qf.DualCut && Calc.IsZero(absolutelen, 0.000001))
					{
						glen -= 0.000001;
					}
					if (qf.DualCut)
					{
						absolutelen += glen;
					}
					overcut = Math.Abs(absolutelen / qg.geom.Length);
					if (overcut < 0.000001)
						overcut = 0;
				}
                
				if (qg.entity.Data is EntityPart)
				{
					EntityPart ep = qg.entity.Data as EntityPart;
                    // Connected mode cuts the part itself. The first time a part is hit, its
                    // entity is swapped for a copy with its own PartInstance, and qg.entity is
                    // moved to the new node.
                    if(qf.ConnectPart.Checked)
					{
						if(!replacedlut.Contains(qg.entity))
						{
							ep = new EntityPart(ep);
							ep.Part = new PartInstance(ep.Part);
							qg.entity = CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, qg.entity, ep);
							replacedlut.Add(qg.entity);
						}
						PrepCut prep = new PrepCut(ep.Part.Part, qg.source, qg.index, start, length, cutlead, comp, ad.ajm.swl());
						prep.Attribute = attr;
						prep.RampingLength = overcut;
						ep.Part.OperationsAdd(prep);
					}
					else
					{
						// Otherwise the picked item is copied into the void part. Its index is the
						// OtherObjects count before the add, which is the position the copy takes.
						if (voidpart == null)
						{
							voidpart = CreateVoidPart();
						}
						int idx = voidpart.Part.Part.OtherObjects.Count;
						PartPoly pp;
						if (qg.source == CuttingSource.Contour)
							pp = new PartPoly(ep.Part.Part.Geometry[qg.index], true);
						else if (qg.source == CuttingSource.OtherObject)
							pp = new PartPoly(ep.Part.Part.OtherObjects[qg.index], true);
						else if (qg.source == CuttingSource.AttachedObject)
						{
							pp = new PartPoly(ep.Part.Part.AttachedObjects[qg.index].ToPoly(), null);
						}
						else
						{
							// An unknown source abandons the whole mode, not just this pick.
							return;
						}
						// Part-local geometry is moved by the part matrix so that the void part
						// holds it in world coordinates.
						pp.Transform(ep.Matrix);
						voidpart.Part.Part.OtherObjects.Add(pp);
						PrepCut prep = new PrepCut(voidpart.Part.Part, CuttingSource.OtherObject, idx, start, length, cutlead, comp, ad.ajm.swl());
						prep.Attribute = attr;
						prep.RampingLength = overcut;
						voidpart.Part.OperationsAdd(prep);
						// The quality from the dialog is reapplied to the whole void part on every
						// cut.
						voidpart.Part.Part.SetQuality(qf.qualityCombo1.SelectedQuality,qf.qualityCombo1.SelectedQuality,qf.qualityCombo1.SelectedQuality);
						CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
					}
					CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
				}
				else
				{
					if (voidpart == null)
					{
						voidpart = CreateVoidPart();
					}
					int idx = voidpart.Part.Part.OtherObjects.Count;
					// A plain curve's polyline is already in world coordinates, so it is added
					// without a transform.
					voidpart.Part.Part.OtherObjects.Add(new PartPoly(qg.geom, null));
					PrepCut prep = new PrepCut(voidpart.Part.Part, CuttingSource.OtherObject, idx, start, length, cutlead, comp, ad.ajm.swl());
					prep.Attribute = attr;
					prep.RampingLength = overcut;
					voidpart.Part.OperationsAdd(prep);
					voidpart.Part.Part.SetQuality(qf.qualityCombo1.SelectedQuality,qf.qualityCombo1.SelectedQuality,qf.qualityCombo1.SelectedQuality);
					CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
				}
			}
		}
		/// <summary>
		/// Works like DoSingleSlit, but the start comes from a snapped point on the geometry rather
		/// than a node, and it adds leads and tool compensation. Overcut stays 0 in this mode.
		/// </summary>
		void DoSingleContour(QuickForm qf, List<QuickGeometry> geoms, Set<LinkListNode<Entity>> replacedlut, ref EntityPart voidpart, string attr)
		{
			Lead lead = new Lead(ad.ajm.swl(), 0,0,0,0,0,0,0,PiercingType.OnContour);

            double pickpar;
			QuickGeometry qg;
			while (SelectSingleGeometryNew(geoms, out qg, out pickpar, qf.ConnectPart.Checked))
			{
				if (qg.used) continue;
				double par2;
				bool backward;
				if (!SelectEndAndDirection(qg, pickpar, out par2, out backward, qf.DualCut))
					return;
                // Same full-loop rule as in DoSingleSlit: equal parameters become a length of +1
                // or -1.
                if(Calc.Equals(pickpar,par2))
                {
                    par2++;
                }
				double length;

				if (!backward)
				{
					if (par2 >= pickpar)
						length = par2 - pickpar;
					else
						length = par2 + 1 - pickpar;
				}
				else
				{
					if (par2 >= pickpar)
						length = pickpar + 1 - par2;
					else
						length = pickpar - par2;
					if (length <= 0)
					{
						length = 1;
					}
					length = -length;
				}
				Lead cutlead = lead;
				double overcut = 0;
				// InputLead2 returns relative lead angles; cancelling any of its prompts ends the
				// mode.
				if (!InputLead2(ref cutlead, qf.LeadInLength, qf.uniEdit2.Value, pickpar, length, qg, qf.piercingCombo1.SelectedPiercingType, qf.checkBox2.Checked, backward))
					return;
				// For backward cuts the relative lead angles are mirrored.
				if (backward)
				{
					cutlead.InAngle = -cutlead.InAngle;
					cutlead.OutAngle = -cutlead.OutAngle;
				}

				Compensation comp = Compensation.Off;
				if (qf.Compensated.Checked)
				{
					// A part contour in connected mode takes its side from the direction alone:
					// backward gives left and forward gives right.
					if(qf.ConnectPart.Checked && qg.source == CuttingSource.Contour)
					{
						comp = (backward ? Compensation.ToolOnLeft : Compensation.ToolOnRight);
					}
					else
					{
						// cExpective is the side the direction implies. If the user picks the
						// other side and leads were computed automatically, the lead angles are
						// mirrored again.
						Compensation cExpective = (backward ? Compensation.ToolOnLeft : Compensation.ToolOnRight);
						comp = SelectCompensation(qg, backward, pickpar, length);
						// Off here means the side prompt was cancelled.
						if (comp == Compensation.Off)
							return;
						if (!qf.checkBox2.Checked && comp != cExpective)
						{
							cutlead.InAngle = -cutlead.InAngle;
							cutlead.OutAngle = -cutlead.OutAngle;
						}
					}
				}
				else
				{
					// Without compensation, an open path with automatic leads gets both relative
					// angles set to zero.
					if(qg.geom.Closed==false && !qf.checkBox2.Checked)
					{
						cutlead.InAngle = 0;
						cutlead.OutAngle = 0;
					}
				}
				if (qg.entity.Data is EntityPart)
				{
					EntityPart ep = qg.entity.Data as EntityPart;
                    if (qf.ConnectPart.Checked)
					{
						if (!replacedlut.Contains(qg.entity))
						{
							ep = new EntityPart(ep);
							ep.Part = new PartInstance(ep.Part);
							qg.entity = CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, qg.entity, ep);
							replacedlut.Add(qg.entity);
						}
						PrepCut prep = new PrepCut(ep.Part.Part, qg.source, qg.index, pickpar, length, cutlead, comp, ad.ajm.swl());
						prep.Attribute = attr;
						prep.RampingLength = overcut;
						ep.Part.OperationsAdd(prep);
					}
					else
					{
						if (voidpart == null)
						{
							voidpart = CreateVoidPart();
						}
						int idx = voidpart.Part.Part.OtherObjects.Count;
						PartPoly pp;
						if (qg.source == CuttingSource.Contour)
							pp = new PartPoly(ep.Part.Part.Geometry[qg.index], true);
						else if (qg.source == CuttingSource.OtherObject)
							pp = new PartPoly(ep.Part.Part.OtherObjects[qg.index], true);
						else if (qg.source == CuttingSource.AttachedObject)
							pp = new PartPoly(ep.Part.Part.AttachedObjects[qg.index].ToPoly(), null);
						else
						{
							return;
						}
						pp.Transform(ep.Matrix);
						voidpart.Part.Part.OtherObjects.Add(pp);
						PrepCut prep = new PrepCut(voidpart.Part.Part, CuttingSource.OtherObject, idx, pickpar, length, cutlead, comp, ad.ajm.swl());
						prep.Attribute = attr;
						prep.RampingLength = overcut;
						voidpart.Part.OperationsAdd(prep);
						voidpart.Part.Part.SetQuality(qf.qualityCombo1.SelectedQuality,qf.qualityCombo1.SelectedQuality,qf.qualityCombo1.SelectedQuality);
						CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
					}
					CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
				}
				else
				{
					if (voidpart == null)
					{
						voidpart = CreateVoidPart();
					}
					int idx = voidpart.Part.Part.OtherObjects.Count;
					voidpart.Part.Part.OtherObjects.Add(new PartPoly(qg.geom, null));
					PrepCut prep = new PrepCut(voidpart.Part.Part, CuttingSource.OtherObject, idx, pickpar, length, cutlead, comp, ad.ajm.swl());
					prep.Attribute = attr;
					prep.RampingLength = overcut;
					voidpart.Part.OperationsAdd(prep);
					voidpart.Part.Part.SetQuality(qf.qualityCombo1.SelectedQuality,qf.qualityCombo1.SelectedQuality,qf.qualityCombo1.SelectedQuality);
					CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
				}
				
			}
		}
		/// <summary>
		/// Offsets the sub-path to be cut by the machine's largest tool diameter on both sides,
		/// using a positive offset for the right side. The preview draws whichever offset is nearer
		/// the cursor, plus a small circle beside the path start on that side. After the pick, the
		/// nearer offset decides the result. Cancel returns Off, which callers treat as abort.
		/// </summary>
		Compensation SelectCompensation(QuickGeometry qg, bool backward, double par1, double parlen)
		{
			double tan;
			int backRGB = CommandQuality.ComputeMediumBackColor();
			Material2 matl;
			Machine2 mach;
			CamAPI.GetMatMacOrDefault(out matl, out mach);
			Poly2d pl = new Poly2d(qg.geom);
			// Built from the start parameter and the signed length, so the offsets follow the
			// chosen cutting direction.
			pl = pl.SubPoly(par1, parlen);
			Poly2d right = pl.Offset(mach.MaxToolDiameter, OffsetGapType.Radius, 0);
			Poly2d left = pl.Offset(-mach.MaxToolDiameter, OffsetGapType.Radius, 0);
			pl.Eval(0, out tan);
			Point2d er;
			InputResult ir = CoreAPI.GetPoint(out er, null, ad.ajm.fjx(), delegate(XORDrawer s) {
				Turtle.Painter p = s.GetPainter();
				// Two compensation sides
				double dr = right.Distance(s.TrackingPoint);
				double dl = left.Distance(s.TrackingPoint);
				s.SetPen(false, 3, 0xffff00);
				// The marker size is 10 multiplied by DirectDrawUtil.WorldScale.
				double czmDist = 10 * DirectDrawUtil.WorldScale;
				if (dr <= dl)
				{
					s.DrawWorldPoly(right);
					Point2d pt = pl.Start.Polar(tan - Math.PI / 2, czmDist);
					p.DrawCircleT(pt.x, pt.y, czmDist);
				}
				else
				{
					s.DrawWorldPoly(left);
					Point2d pt = pl.Start.Polar(tan + Math.PI / 2, czmDist);
					p.DrawCircleT(pt.x, pt.y, czmDist);
				}

			}, null, GetPointFlags.SetLastPoint);
			if (ir == InputResult.Cancel)
				return Compensation.Off;
			double dr2 = right.Distance(er);
			double dl2 = left.Distance(er);
			if (dr2 <= dl2)
				return Compensation.ToolOnRight;
			else
				return Compensation.ToolOnLeft;
		}
		/// <summary>
		/// Asks for the end point, with the start marked by a red cross and a rubber line to the
		/// nearest point on the path. Accepting the default instead of a point makes the end equal
		/// the start, which callers treat as a full loop. SelectSide then fixes the direction.
		/// </summary>
		bool SelectEndAndDirection(QuickGeometry qg, double par1, out double par2, out bool backward, bool dualcut)
		{
			par2 = par1;
			backward = false;

			int backRGB = CommandQuality.ComputeMediumBackColor();
			Point2d firstpoint = qg.geom.Eval(par1);
			_ = qg;
			Point2d er;
			InputResult ir = CoreAPI.GetPoint(out er, null, LTF.SpecifyEnd + ad.ajm.gbx() + LTF.Close + ad.ajm.gby(), delegate(XORDrawer s) {
				Turtle.Painter p = s.GetPainter();
				Point2d pseudo = qg.geom.ClosestPoint(s.TrackingPoint);
				s.SetPen(true, 2, backRGB ^ 0xffffff);
				s.DrawWorldLine(s.TrackingPoint, pseudo);

				s.SetPen(false, 3, 0xffff00);
				s.DrawWorldPoly(qg.geom);

				p.Color = 0xff0000;
				p.DrawMarkT(firstpoint.X, firstpoint.y, Turtle.MarkType.Cross, 6);
			}, null, GetPointFlags.SetLastPoint);
			if (ir == InputResult.Cancel) return false;
			if (ir == InputResult.Default)
			{
				par2 = par1;
			}
			else
			{
				par2 = qg.geom.Param(qg.geom.ClosestPoint(er));
			}
			if (!SelectSide(qg.geom, par1, par2, out backward))
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Open paths get their direction without a prompt: backward only when par2 is below par1,
		/// or when both are 1. The par2 assignments there change only the local copy.
		/// </summary>
		bool SelectSide(Poly2d ply, double par1, double par2, out bool backward)
		{
			List<Poly2d> plys;
			backward = false;
			if (!ply.Closed)
			{
				if (par1 == 0 && par1 == par2)
				{
					par2 = 1;
					return true;
				}
				else if (par1 == 1 && par1 == par2)
				{
					par2 = 0;
					backward = true;
					return true;
				}
				else if (par1 == par2)
				{
					par2 = 1;
					return true;
				}
				else if (par2 < par1)
				{
					backward = true;
					return true;
				}
				return true;
			}
			// On a closed path, equal parameters are split at the opposite point; for example, 0.8
			// is split at 0.8 and 0.3.
			if (par1 == par2)
			{
				plys = ply.Split(new double[] { par1, (par1 + 0.5) % 1 });
			}
			else
			{
				plys = ply.Split(new double[] { par1, par2 });
			}
			// Any result other than two pieces aborts the caller's mode.
			if (plys.Count != 2)
			{
				return false;
			}
			Point2d er;
			// Reordered so that plys[0] starts at par1. Picking it means forward, and picking the
			// other piece means backward.
			if (ply.Eval(par1).Distance(plys[0].Start) > 0.001)
			{
				Poly2d swapper = plys[0];
				plys[0] = plys[1];
				plys[1] = swapper;
			}
			bool fwd = true;
			InputResult ir = CoreAPI.GetPoint(out er, null, LTF.SelectPath, delegate(XORDrawer s) {
				s.SetPen(false, 6, 0xffff00, true);
				if (plys[0].Distance(s.TrackingPoint) < plys[1].Distance(s.TrackingPoint))
				{
					s.DrawWorldPoly(plys[0]);
					fwd = true;
				}
				else
				{
					s.DrawWorldPoly(plys[1]);
					fwd = false;
				}
			}, null, GetPointFlags.SetLastPoint);
			if (ir != InputResult.OK) return false;
			backward = !fwd;
			return true;
		}
		/// <summary>
		/// Builds absolute lead angles first: the lead-in points back along the start tangent, and
		/// the lead-out follows the end tangent. Unless the point is an outer corner, with a
		/// tolerance of π/60 (3 degrees), automatic mode turns each lead 90° to the side given by
		/// the direction. Both angles are then made relative to the tangents. For example, a
		/// forward smooth start with sTan 0 gives an absolute 3π/2 and a stored value of 5π/2.
		/// </summary>
		bool InputLead2(ref Lead thelead, double inlen, double outlen, double startparam, double paramlen, QuickGeometry qg, PiercingType ptype, bool interactive, bool backward)
		{
			bool sOuterCorner = qg.geom.IsOuterCornerAtParam(startparam, Math.PI / 60.0);
			bool eOuterCorner = qg.geom.IsOuterCornerAtParam(startparam + paramlen, Math.PI / 60.0);
			// Clean runs before the first and last edge tangents are read.
			Poly2d onlyPart = new PartPoly(qg.geom, null).SubPoly(startparam, paramlen).ToPoly();
			onlyPart.Clean();
			double eTan = onlyPart.Arc(onlyPart.EdgeCount - 1).EndTangent;
			double sTan = onlyPart.Arc(0).StartTangent;
			double inAngle = sTan + Math.PI;
			double outAngle = eTan;
			if (!interactive)
			{
				if (!sOuterCorner)
				{
					inAngle += backward ? -Math.PI / 2.0 : Math.PI / 2;
				}
				if (!eOuterCorner)
				{
					outAngle += backward ? Math.PI / 2.0 : -Math.PI / 2;
				}
			}
			// Interactive mode lets the user set both the length and the angle of each lead;
			// cancelling returns false.
			if (interactive && !GetLeadAngle2(onlyPart.Start, ref inlen, ref inAngle, onlyPart,null))
			{
				return false;
			}
			// The chosen lead-in is kept as a polyline so it can be drawn as a reference while the
			// lead-out is picked.
			Poly2d inLP = new Poly2d();
			inLP.Add(onlyPart.Start);
			inLP.Add(onlyPart.Start.Polar(inAngle, inlen));
			inAngle = inAngle - sTan + Math.PI;
			if (interactive && !GetLeadAngle2(onlyPart.End, ref outlen, ref outAngle, onlyPart, inLP))
			{
				return false;
			}
			outAngle = eTan - outAngle;
			thelead = new Lead(ad.ajm.swl(), inlen, 0, inAngle, outlen, 0, outAngle, 0, ptype);
			return true;
		}
		/// <summary>
		/// Picks a lead end point. The preview snaps the cursor to the default direction or to its
		/// perpendicular and draws the default length along the cursor direction. OK takes the
		/// angle and distance to the picked point, snapping again only when the object-snap type is
		/// Point. Default keeps len and takes the angle from the last preview position.
		/// </summary>
		bool GetLeadAngle2(Point2d frompt, ref double len, ref double angle, Poly2d geom, Poly2d lead)
		{
			double dirdist = len;
			double dirangle = angle;
			// This is the starting default if the preview never runs; each preview frame
			// overwrites it.
			Point2d defpos = frompt.Polar(angle, len);
			Point2d er;
			ObjectSnapType ost;
			CmdOption coch;
			InputResult ir = CoreAPI.GetPoint(out er, null, LTF.Lead, delegate(XORDrawer s) {
				s.SetPen(false, 2, 0xff0000);
				if (geom != null)
					s.DrawWorldPoly(geom);
				s.SetPen(false, 2, 255);
				if (lead != null)
					s.DrawWorldPoly(lead);
				Point2d wp = new Point2d(s.TrackingPoint);
				wp = SnapPos(wp, frompt, dirangle);
				defpos = wp;
				s.SetPen(false, 5, ColorUtil.DORROTRAIntToRGB(104));
				s.DrawWorldLine(frompt, frompt.Polar(frompt.Angle(wp), dirdist));
				s.SetPen(true, 1, ColorUtil.DORROTRAIntToRGB(104));
				s.DrawWorldLine(frompt, wp);
			}, null, GetPointFlags.SetLastPoint,out ost,null,out coch);
			if (ir == InputResult.OK)
			{
				if(ost == ObjectSnapType.Point)
				{
					er = SnapPos(er,frompt,dirangle);
				}
				angle = frompt.Angle(er);
				len = frompt.Distance(er);
				return true;
			}
			else if (ir == InputResult.Default)
			{
				angle = frompt.Angle(defpos);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Within 20 screen units (distance divided by WorldScale), a point is projected onto
		/// whichever is nearer: the line through frompt at ang, or its perpendicular. For example,
		/// with ang 0 and a point 5 units above, the point lands on the horizontal line.
		/// </summary>
		Point2d SnapPos(Point2d pos, Point2d frompt, double ang)
		{
			Line2d snap1 = new Line2d(frompt, frompt.Polar(ang,1));
			Line2d snap2 = new Line2d(frompt, frompt.Polar(ang+Math.PI/2, 1));
			double d1 = snap1.DistanceInfinite(pos)/DirectDrawUtil.WorldScale;
			double d2 = snap2.DistanceInfinite(pos)/DirectDrawUtil.WorldScale;
			if(d1<=d2 && d1<20)
			{
				return snap1.ClosestPointInfinite(pos);
			}
			if(d2<=d1 && d2<20)
			{
				return snap2.ClosestPointInfinite(pos);
			}
			return pos;
		}
		/// <summary>
		/// Variant with a fixed lead length. A direction is asked only for a lead longer than
		/// 0.0001; a shorter lead keeps the absolute tangent-based default, and only the lead-in is
		/// made relative.
		/// </summary>
		bool InputLead(ref Lead thelead, double inlen, double outlen, double startparam, double paramlen, QuickGeometry qg, PiercingType ptype, bool interactive)
		{
			Poly2d onlyPart = new PartPoly(qg.geom, null).SubPoly(startparam, paramlen).ToPoly();
			onlyPart.Clean();
			double eTan = onlyPart.Arc(onlyPart.EdgeCount - 1).EndTangent;
			double sTan = onlyPart.Arc(0).StartTangent;
			double inAngle = sTan + Math.PI;
			double outAngle = eTan;
			if (Math.Abs(inlen) > 0.0001)
			{
				if (interactive && !GetLeadAngle(onlyPart.Start, inlen, ref inAngle)) return false;

				inAngle = inAngle - sTan + Math.PI;
			}
			if (Math.Abs(outlen) > 0.0001)
			{
				if (interactive && !GetLeadAngle(onlyPart.End, outlen, ref outAngle)) return false;
				outAngle = eTan - outAngle;
			}
			thelead = new Lead(ad.ajm.swl(), inlen, 0, inAngle, outlen, 0, outAngle, 0, ptype);
			return true;
		}
		/// <summary>
		/// OK replaces the angle with the direction from frompt to the picked point; Default leaves
		/// the angle unchanged and still succeeds.
		/// </summary>
		bool GetLeadAngle(Point2d frompt, double len, ref double angle)
		{
			Point2d er;
			InputResult ir = CoreAPI.GetPoint(out er, null, LTF.SpecifyDirection + ad.ajm.gbx() + LTF.Tangential + ad.ajm.gby(), delegate(XORDrawer s) {
				s.SetPen(false, 5, ColorUtil.DORROTRAIntToRGB(104));
				s.DrawWorldLine(frompt, frompt.Polar(frompt.Angle(s.TrackingPoint), len));
				s.SetPen(true, 1, ColorUtil.DORROTRAIntToRGB(104));
			}, frompt, GetPointFlags.SetLastPoint);
			if (ir == InputResult.OK)
			{
				angle = frompt.Angle(er);
				return true;
			}
			if (ir == InputResult.Default)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Offers a selectable region for each candidate geometry. Part contours are left out when
		/// the mode index is 0, and non-part geometry is left out in connected mode. The chosen
		/// items are grouped by host. Each group is then cut in greedy nearest-endpoint order, with
		/// one full-path operation per item.
		/// </summary>
		void DoMultiSlit(QuickForm qf, List<QuickGeometry> geoms, Set<LinkListNode<Entity>> replacedlut, ref EntityPart voidpart, string attr)
		{
			Dictionary<Region2d, QuickGeometry> d = new Dictionary<Region2d, QuickGeometry>();
			List<Region2d> regs = new List<Region2d>();
			List<Region2d> selected;
			List<QuickGeometry> tocut = new List<QuickGeometry>();
			Lead lead = new Lead(ad.ajm.fyc(), 0, 0, 0, 0, 0, 0, 0, PiercingType.OnContour);
			foreach (var g in geoms)
			{
				if(qf.ModeCombo.SelectedIndex==0 && g.source == CuttingSource.Contour)
					continue;
				if (qf.ConnectPart.Checked && !(g.entity.Data is EntityPart))
					continue;
				Region2d r = new Region2d();
				r.AddRaw(g.geom);
				// The region object is the key, so each selected region maps back to its geometry
				// by reference.
				d[r] = g;
				regs.Add(r);
			}
			InputResult ir = CamAPI.SelectRegions(regs, out selected, false, LTF.SelectObjects, null);
			if (ir != InputResult.OK)
			{
				return;
			}
			foreach (var r in selected)
			{
				tocut.Add(d[r]);
			}
			if (tocut.Count <= 0) return;
			List<LinkListNode<Entity>> savedents = tocut.Select(q => q.entity).ToList();
			// When not connecting to parts, entities are cleared so that PartitionByPart puts
			// everything in one group that goes to the void part. savedents restores them
			// afterwards, in the same order.
			if(!qf.ConnectPart.Checked)
			{
				foreach(var q in tocut)
				{
					q.entity = null;
				}
			}
			List<List<QuickGeometry>> grouplist = PartitionByPart(tocut);
			foreach(var grouped in grouplist)
			{
				QuickGeometry seed = grouped[0];
				EntityPart host;
				Point2d lastcutpoint;

				bool needcreatevoidpart = false;
				if(seed.entity != null && seed.entity.Data is EntityPart)
				{
					host = seed.entity.Data as EntityPart;
					if (!replacedlut.Contains(seed.entity))
					{
						host = new EntityPart(host);
						host.Part = new PartInstance(host.Part);
						seed.entity = CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, seed.entity, host);
						replacedlut.Add(seed.entity);
					}
				}
				else
				{
					needcreatevoidpart = true;
					if (voidpart == null)
					{
						voidpart = CreateVoidPart();
					}
					host = voidpart;
				}

				// The chain starts from the end of the host's last operation, or from the
				// bottom-left of its extents when the host has no operations yet.
				if(host.Part.OperationsCount>0)
				{
					lastcutpoint = host.CutEnd;
				}
				else
				{
					lastcutpoint = host.Extents.BottomLeft;
				}
				QuickGeometry current;
				while (FindNotUsedPartClosestTo(grouped, lastcutpoint, out current))
				{
					int idxInPart;
					if (needcreatevoidpart)
					{
						// Void-part items are copied in and addressed by their new position; part
						// items keep their own index and source.
						idxInPart = voidpart.Part.Part.OtherObjects.Count;
						voidpart.Part.Part.OtherObjects.Add(new PartPoly(current.geom, null));
						voidpart.Part.Part.SetQuality(qf.qualityCombo1.SelectedQuality,qf.qualityCombo1.SelectedQuality,qf.qualityCombo1.SelectedQuality);
					}
					else
					{
						idxInPart = current.index;
					}
					// Closed paths are always cut backward from parameter 1. Open paths run
					// forward from 0 only when their start is nearer the previous cut end.
					double start = 1, len = -1, overcut = 0;
					if (!current.geom.Closed)
					{
						if (lastcutpoint.Distance(current.geom.Start) < lastcutpoint.Distance(current.geom.End))
						{
							len=1;
							start = 0;
						}
					}
					double absolutelen = qf.OverCut;
					if (!Calc.IsZero(absolutelen, 0.000001))
					{
						// Overcut follows the single-slit rule, without dual cut: it extends full
						// loops past one turn, and otherwise becomes a ramp fraction.
						if (current.geom.Closed && Calc.Equals(Math.Abs(len), 1))
						{
							double dblLen = absolutelen / current.geom.Length;
							len += dblLen * Math.Sign(len);
						}
						else
						{
							overcut = Math.Abs(qf.OverCut / current.geom.Length);
							if (overcut < 0.000001)
								overcut = 0;
						}
					}
					PrepCut fuse = new PrepCut(host.Part.Part, needcreatevoidpart ? CuttingSource.OtherObject : current.source, idxInPart, start, len, lead, Compensation.Off, ad.ajm.swl());
					fuse.Attribute = attr;
					fuse.RampingLength = overcut;
					host.Part.OperationsAdd(fuse);
					// A forward cut (start 0) ends at End and a backward one ends at Start; for
					// closed paths both points are the same.
					lastcutpoint = start<0.5?current.geom.End:current.geom.Start;
					// This flag also makes later single-mode picks skip the item.
					current.used = true;
				}
				CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
			}
			if (!qf.ConnectPart.Checked)
			{
				for (int i = 0; i < tocut.Count; i++)
				{
					tocut[i].entity = savedents[i];
				}
			}
		}
		/// <summary>
		/// Measures to the nearer endpoint of each unused item. On ties the earlier item is kept,
		/// and false means every item is used.
		/// </summary>
		bool FindNotUsedPartClosestTo(List<QuickGeometry> partlist, Point2d lastcutpoint, out QuickGeometry res)
		{
			double mindist = double.MaxValue;
			res = null;
			foreach (var q in partlist)
			{
				if (q.used) continue;
				double d = Math.Min(lastcutpoint.Distance(q.geom.Start), lastcutpoint.Distance(q.geom.End));
				if (d < mindist)
				{
					mindist = d;
					res = q;
				}
			}
			return res != null;
		}
		/// <summary>
		/// Items with no part entity go into one leading group, and the rest are grouped by
		/// EntityPart instance. The result never holds an empty group.
		/// </summary>
		List<List<QuickGeometry>> PartitionByPart(List<QuickGeometry> tocut)
		{
			List<QuickGeometry> firstpartition = new List<QuickGeometry>();
			Set<QuickGeometry> todo = new Set<QuickGeometry>(tocut);
			Dictionary<EntityPart, List<QuickGeometry>> d = new Dictionary<EntityPart, List<QuickGeometry>>();
			while (todo.Count > 0)
			{
				QuickGeometry q = todo.Any;
				if (q.entity != null && q.entity.Data is EntityPart)
				{
					EntityPart p = q.entity.Data as EntityPart;
					if (!d.ContainsKey(p))
					{
						d[p] = new List<QuickGeometry>();
					}
					d[p].Add(q);
				}
				else
				{
					firstpartition.Add(q);
				}
				todo.Remove(q);
			}
			List<List<QuickGeometry>> res = new List<List<QuickGeometry>>();
			if(firstpartition.Count>0)
			{
				res.Add(new List<QuickGeometry>(firstpartition));
			}
			foreach(var parts in d.Values)
			{
				res.Add(parts);
			}
			return res;
		}

		/// <summary>
		/// Creates an empty part flagged as a void part, with Z set to 1, and adds it to the
		/// current drawing. Callers keep it through ref voidpart, so one command run reuses a
		/// single void part.
		/// </summary>
		private EntityPart CreateVoidPart()
		{
			EntityPart voidpart = new EntityPart(new PartDef(), new Matrix2d());
			voidpart.Z = 1;
			voidpart.Part.Part.VoidPart = true;
			voidpart.Part.Part.Name = ad.ajm.swl();
			voidpart.Part.Part.OptimizeDiameter = CamAPI.MaxToolDiameter();
			CoreAPI.AddEntity(CoreAPI.CurrentDrawing, voidpart);
			return voidpart;
		}

		/// <summary>
		/// On a closed path, the start is the node nearest the cursor and the user picks the end
		/// node, with Default meaning the same node. The path is split there, and both pieces are
		/// oriented to start at n1. The direction is then either derived from compensation or
		/// picked by hovering over a piece. On an open path the nearer end is the start, and dual
		/// cut swaps the ends so the cut begins at the far one.
		/// </summary>
		static bool GetSingleCutPath(QuickGeometry qg, Point2d cursor, out int n1, out int n2, out bool backward, Compensation comp, bool dualcut)
		{
			n1 = 0;
			n2 = 0;
			backward = false;
			if (qg.geom.Closed)
			{
				QuickGeometry ttm = qg;
				n1 = qg.geom.ClosestNode(cursor);
				int n1cpy = n1;
				Point2d er;
				InputResult ir = CoreAPI.GetPoint(out er, null, LTF.SpecifyEnd + ad.ajm.gbx() + LTF.Close + ad.ajm.gby(), delegate(XORDrawer s) {
					Turtle.Painter p = s.GetPainter();
					s.SetPen(false, 3, 0xff0000, false);
					Point2d dc = s.WorldToScreen(ttm.geom[n1cpy]);
					p.DrawMark(dc.x, dc.y, Turtle.MarkType.Asterisk, 6);
					int n2trk = ttm.geom.ClosestNode(s.TrackingPoint);
					dc = s.WorldToScreen(ttm.geom[n2trk]);
					s.SetPen(false, 2, 0xffff00, false);
					p.DrawMark(dc.x, dc.y, Turtle.MarkType.Diamond, 5);
				}, null, GetPointFlags.SetLastPoint);
				if (ir == InputResult.Cancel) return false;
				if (ir == InputResult.Default)
				{
					if (qg.geom.Closed) n2 = n1;
					else return false;
				}
				else
				{
					n2 = qg.geom.ClosestNode(er);
				}
				bool samenode = false;
				if (n1 == n2)
					samenode = true;
				List<Poly2d> subplys = qg.geom.Split(new Point2d[] { qg.geom[n1], qg.geom[n2] });
				// When the split yields a single piece, it is duplicated so that two direction
				// candidates always exist.
				if (subplys.Count == 1)
					subplys.Add(new Poly2d(subplys[0]));
				List<Poly2d> jigplys = new List<Poly2d>();
				if (samenode)
				{
					// With the same start and end node, the loop is halved at 0.5 so that the
					// preview can show the two directions as separate halves.
					List<Poly2d> tsplys = subplys[0].Split(new double[] { 0.5 });
					jigplys.AddRange(tsplys);
				}
				else
				{
					foreach (var a in subplys)
					{
						jigplys.Add(new Poly2d(a));
					}
				}
				if(jigplys[0].Start.Distance(qg.geom[n1]) > 0.001)
				{
					Poly2d swapper = subplys[0];
					subplys[0] = subplys[1];
					subplys[1] = swapper;
					swapper = jigplys[0];
					jigplys[0] = jigplys[1];
					jigplys[1] = swapper;
				}
				// Reversed so that the second piece also begins at n1, which makes the pair read
				// as the two ways round.
				subplys[1].Reverse();
				jigplys[1].Reverse();

				if (qg.entity.Data is EntityPart && qg.source==CuttingSource.Contour && comp!=Compensation.Off)
				{
					if (comp == Compensation.ToolOnRight)
					{
						backward = false;
					}
					else
					{
						backward = true;
					}
				}
				else
				{
					Point2d wpt;
					if (CoreAPI.GetPoint(out wpt, null, LTF.SpecifyDirection, delegate(XORDrawer s) {
						s.SetPen(false, 4, 0xffff00, false);
						if (jigplys[0].Distance(s.TrackingPoint) < jigplys[1].Distance(s.TrackingPoint))
						{
							s.DrawWorldPoly(jigplys[0]);
							DrawTool(subplys[0], s, comp);
						}
						else
						{
							s.DrawWorldPoly(jigplys[1]);
							DrawTool(subplys[1], s, comp);
						}
					}, null, GetPointFlags.SetLastPoint) != InputResult.OK)
					{
						return false;
					}
					if (jigplys[0].Distance(wpt) < jigplys[1].Distance(wpt))
					{
						backward = false;
					}
					else
					{
						backward = true;
					}
				}
			}
			else
			{
				if(cursor.Distance(qg.geom.Start) < cursor.Distance(qg.geom.End))
				{
					n1 = 0;
					n2 = qg.geom.NodeCount-1;
					backward = false;
				}
				else
				{
					n1 = qg.geom.NodeCount - 1;
					n2 = 0;
					backward = true;
				}
				if (dualcut)
				{
					Calc.Swap(ref n1, ref n2);
					backward = !backward;
				}
			}
			return true;
		}

		/// <summary>
		/// Marks where the tool starts with a circle. Uncompensated, it is at the start of the
		/// piece's first edge. Compensated, it is at the start of the first edge longer than 0.001,
		/// offset by 10 times WorldScale toward the tool side.
		/// </summary>
		static void DrawTool(Poly2d subply,XORDrawer s,Compensation comp)
		{
			Arc2d arc = null;
			if (comp == Compensation.Off)
			{
				arc = subply.Arc(0);
			}
			else
			{
				foreach (var a in subply)
				{
					if (a.Length > 0.001)
					{
						arc = a;
						break;
					}
				}
				if (arc == null) return;
				double off = 10 * DirectDrawUtil.WorldScale * (comp == Compensation.ToolOnRight ? 1 : -1);
				arc = arc.Offset(off);
			}
			s.SetPen(false, 1, DALVEREX.DORROTRA.ColorUtil.DORROTRAIntToColor(CadColor.Foreground).ToArgb() & 0xffffff, false);
			Turtle.Point2i m = DALVEREX.DORROTRA.DirectDrawUtil.ToScreen(DALVEREX.DORROTRA.CoreAPI.CurrentDrawing, arc.Start);
			s.GetPainter().DrawMark(m.X, m.Y, Turtle.MarkType.Circle, 10);
		}

		/// <summary>
		/// Asks for an entity, restricted to parts when partonly is set, then takes that entity's
		/// nearest snapshot geometry to the cursor. The prompt repeats if the entity has no
		/// snapshot entry; cancelling returns false.
		/// </summary>
		static bool SelectSingleGeometry(List<QuickGeometry> geoms, out QuickGeometry qg, out Point2d cursor, bool partonly)
		{
			cursor = null;
			qg = null;
			do
			{
				LinkListNode<Entity> ent;
				if (CoreAPI.SelectEntity(out ent, LTF.SelectStartPoint, null, delegate(Entity e) {
					return !partonly || e is EntityPart; }) != InputResult.OK)
				{
					return false;
				}

				double dist = double.PositiveInfinity;
				cursor = CoreAPI.CursorWorldPosition;

				foreach (var q in geoms)
				{
					if (q.entity == ent)
					{
						double d = q.geom.Distance(cursor);
						if (d < dist || qg == null)
						{
							dist = d;
							qg = q;
						}
					}
				}
			} while (qg == null);
			return true;
		}
		/// <summary>
		/// Probes with the origin only to learn whether any candidate exists, since a null result
		/// means none. After the pick, the nearest point is recomputed; if several geometries tie
		/// for it, the user chooses among them. pickpar is the parameter of the snapped point.
		/// </summary>
		static bool SelectSingleGeometryNew(List<QuickGeometry> geoms, out QuickGeometry qg, out double pickpar,bool partonly)
		{
			pickpar = 0;
			qg = null;
			int backRGB = CommandQuality.ComputeMediumBackColor();
			List<int> idxs = new List<int>();
			Point2d closest = ClosestPoint(new Point2d(), geoms, idxs,partonly);
			if (closest == null) return false;
			InputResult ir = CoreAPI.GetPoint(out closest, null, LTF.SpecifyStart, delegate(XORDrawer s) {
				List<int> preview = new List<int>();
				Point2d cps = ClosestPoint(s.TrackingPoint, geoms, preview, partonly);
				s.SetPen(true, 2, backRGB ^ 0xffffff);
				s.DrawWorldLine(s.TrackingPoint, cps);
			}, null, GetPointFlags.SetLastPoint);
			if (ir != InputResult.OK)
			{
				return false;
			}
			idxs.Clear();
			closest = ClosestPoint(closest, geoms, idxs,partonly);
			if (closest == null)
			{
				return false;
			}
			int idx = idxs[0];
			if(idxs.Count>1)
			{
				idx = SelectContour(geoms, idxs);
			}
			if (idx < 0)
			{
				return false;
			}
			qg = geoms[idx];
			pickpar = qg.geom.Param(closest);
			return true;
		}
		/// <summary>
		/// The result is the geometry highlighted in the last preview frame, or -1 on cancel.
		/// </summary>
		static int SelectContour(List<QuickGeometry> geoms, List<int> idxs)
		{
			int idx = -1;
			Point2d er;
			InputResult ir = CoreAPI.GetPoint(out er, null, LTF.SelectPath, delegate(XORDrawer s) {
				s.SetPen(false, 6, 0xffff00, true);
				idx = ClosestContour(geoms, idxs, s.TrackingPoint);
				s.DrawWorldPoly(geoms[idx].geom);
			}, null, GetPointFlags.SetLastPoint);
			if(ir!=InputResult.OK)
			{
				return -1;
			}
			return idx;
		}
		/// <summary>
		/// Returns the first strictly nearest index, or -1 when idxs is empty.
		/// </summary>
		static int ClosestContour(List<QuickGeometry> geoms, List<int> idxs, Point2d pt)
		{
			int res = -1;
			double mind = 0;
			foreach (int i in idxs)
			{
				double d = geoms[i].geom.Distance(pt);
				if (res < 0 || d<mind)
				{
					res = i;
					mind = d;
				}
			}
			return res;
		}
		/// <summary>
		/// Indices at a distance equal to the current minimum (by Calc.Equals) are appended, while
		/// a strictly nearer one clears the list. res always holds the point from the first minimum
		/// found, and it is null when partonly filters out every geometry.
		/// </summary>
		static Point2d ClosestPoint(Point2d pt, List<QuickGeometry> geoms, List<int> idxs, bool partonly)
		{
			double mind = double.MaxValue;
			Point2d res = null;
			for (int i = 0; i < geoms.Count; i++)
			{
				if(partonly && !(geoms[i].entity.Data is EntityPart))
				{
					continue;
				}
				Point2d p = geoms[i].geom.ClosestPoint(pt);
				double d = pt.Distance(p);
				if (Calc.Equals(d, mind))
				{
					idxs.Add(i);
				}
				else if (d < mind)
				{
					idxs.Clear();
					idxs.Add(i);
					mind = d;
					res = p;
				}
			}
			return res;
		}
	}//class CommandQuick

}//namespace Cam2d2
