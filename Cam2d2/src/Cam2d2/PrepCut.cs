/*
 * Turns one cutting operation on a part into a toolpath and then into NC commands. The cut is a
 * span of a source polyline (a contour, another object, or an advanced or ruled bevel), given by a
 * parametric start and a signed parametric length. Cutting builds the path for the current bevel
 * mode: it adds loops, trims the span, applies tool-radius offset and bevel offset, moves the
 * leads onto the path ends, and caches the result in the adv_ fields. WriteLispData calls Cutting,
 * transforms the result, plans feeds (TVL, Abrasive2 or TAC), computes head and C-axis angles, and
 * writes the NC_* commands in order: start, lead-in, path, lead-out and clear. The lead-in and
 * lead-out polylines are built lazily and are dropped by every setter that changes start, length,
 * lead, ramping or compensation. ReadFromXml and WriteToXml store the settings under matching
 * keys.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Cam2d2.Bev5xV2;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using PSN;
using Side = DALVEREX.Genamo.Side;
using DataFormats=System.Windows.Forms.DataFormats;

namespace Cam2d2
{
	/// <summary>
	/// One cutting operation: a span of a source polyline plus the lead, compensation, bevel, loop,
	/// feed and tool-roll settings needed to build its toolpath and write it out.
	/// </summary>
	public class PrepCut : PrepBase
	{
		/// <summary>
		/// Parametric start on the source polyline, where 0 and 1 are its two ends; RealizeMirror
		/// maps it to 1-start.
		/// </summary>
		private double start;
		/// <summary>
		/// Signed parametric length. A negative value cuts backwards, and an absolute value above 1
		/// means more than one full turn (Cutting and ApplyTVL add the excess as an extra turn).
		/// The constructor adds the lead's overcut to it.
		/// </summary>
		private double length;
		/// <summary>
		/// Lazily built lead-in, taken at RampingStartParam; null means it must be rebuilt on next
		/// access.
		/// </summary>
		private Poly2d leadinpoly;
		private Poly2d leadoutpoly;
		/// <summary>
		/// Lead-in and lead-out as moved by a Cutting call with half the tool diameter as offset;
		/// CutStart and CutEnd read them.
		/// </summary>
		public Poly2d leadinpoly_comp;
		public Poly2d leadoutpoly_comp;
		private Lead lead;
		private Compensation compensation;
		public BevelMode bevel;
		/// <summary>
		/// Named events with a parameter; copied by the copy constructor and stored only when the
		/// list is not empty.
		/// </summary>
		private List<CutEvent> Events=new List<CutEvent>();
		/// <summary>
		/// Pairs of (fraction of path length, bevel kind). CalcBevEnum treats them as ascending
		/// thresholds, so each edge takes the kind of the last entry whose fraction is at or before
		/// its midpoint.
		/// </summary>
		public List<Pair<double,BevelEnum>> bevelinfo=new List<Pair<double,BevelEnum>>();
		public bool SpeedByThickness=true;
		public Quality QualityOverride=Quality.None;
		/// <summary>
		/// Ramping length passed to SubPoly and used by RampingStartParam; its integer part and
		/// fractional part are read separately.
		/// </summary>
		private double rampinglength;
		/// <summary>
		/// Set to false to disable ramping at this cut.
		/// </summary>
		public bool AWJRamping=true;
		/// <summary>
		/// Parameter where the lead-in attaches when ramping is set. An even integer part measures
		/// the fractional rest from the start; an odd one measures it back from the end. Example:
		/// start 0.2, length 0.5, ramping 1.25 gives integer part 1 (odd) and rest 0.25, so
		/// 0.2+0.5-0.25 = 0.45. With ramping 2.25 it would be 0.2+0.25 = 0.45 measured from the
		/// start side instead.
		/// </summary>
		private double RampingStartParam
		{
			get
			{
				// Ramping of zero (or below 1e-6) attaches the lead at the plain start.
				if(rampinglength <= 1e-6)
				{
					return start;
				}
				int iLen=(int)Math.Truncate(rampinglength);
				double rest=rampinglength-iLen;
				if(iLen % 2 == 0)
				{
					// Math.Sign keeps the offset in the direction of travel, so a backward cut
					// moves toward lower parameters.
					return start+rest*Math.Sign(length);
				}
				return start+length-rest*Math.Sign(length);
			}
		}
		
		/// <summary>
		/// Feed range of the last written toolpath; WriteLispData resets both and recomputes them
		/// from node Feed values.
		/// </summary>
		public double MaxFeed,MinFeed;
		/// <summary>
		/// Kerf delta kept on the source polyline itself, not on the cut, so every cut on the same
		/// contour or object shares it. Other sources read 0 and ignore writes.
		/// </summary>
		public double DeltaKerf
		{
			get
			{
				if(Source == CuttingSource.Contour)
				{
					return Part.Geometry[Index].DeltaKerf;
				}
				if(Source == CuttingSource.OtherObject)
				{
					return Part.OtherObjects[Index].DeltaKerf;
				}
				return 0.0;
			}
			set
			{
				if(Source == CuttingSource.Contour)
				{
					Part.Geometry[Index].DeltaKerf=value;
				}
				else if(Source == CuttingSource.OtherObject)
				{
					Part.OtherObjects[Index].DeltaKerf=value;
				}
			}
		}
		/// <summary>
		/// Accuracy passed to Offset3d5x when a ruled bevel path is computed.
		/// </summary>
		public double RuledAcc=0.01;
		
		/// <summary>
		/// Setting the side also drops the cached lead polylines through InvalidateCache.
		/// </summary>
		public Compensation Compensation
		{
			get
			{
				return compensation;
			}
			set
			{
				compensation=value;
				this.InvalidateCache();
			}
		}
		/// <summary>
		/// Stored with the cut and used as the default for BevelLoops.All when that key is missing
		/// from XML.
		/// </summary>
		public bool ForceLoops;
		public double LoopMinRadius;
		public double AdvancedOvercut;
		/// <summary>
		/// Standoff distance; GetStandoffDelta turns it into a shift along the tool direction for
		/// every written point.
		/// </summary>
		public double Standoff;
		/// <summary>
		/// Pairs of (point, length) where PaintSpeedup sets a fixed fast feed; WriteLispData
		/// transforms the points by the output matrix.
		/// </summary>
		public List<Pair<Point2d,double>> Speedups;
		/// <summary>
		/// Passed to the head-angle calculation and written as 1 or 0 in the non-DORROTRA2LSP start
		/// command.
		/// </summary>
		public bool ToggleStart;
		/// <summary>
		/// Minimum signed turn, in degrees, at a corner before HasLoops inserts a loop there.
		/// </summary>
		public double LoopAngle=30.0;
		/// <summary>
		/// Radius of the loops inserted when HasLoops is set.
		/// </summary>
		public double LoopRadius=10.0;
		public bool HasLoops;
		/// <summary>
		/// Corner positions with their own loop radius; used when HasLoops is false but this list
		/// has entries.
		/// </summary>
		public List<LoopInfo> Loops=new List<LoopInfo>();
		public BevelLoopSettings BevelLoops=new BevelLoopSettings();
		/// <summary>
		/// Pairs of (node index, value) written into loopInfo of those nodes of the trimmed path
		/// for normal bevel; indexes outside the node range are ignored.
		/// </summary>
		public List<Pair<int,double>> OverrideLoopInfo=new List<Pair<int,double>>();
		/// <summary>
		/// Pairs of (enabled, position) for the tool roll. They drive the NC_TPROLL mask and gaps
		/// and GetGhostTransforms.
		/// </summary>
		public List<Pair<bool,double>> Tools=new List<Pair<bool,double>>();
		
		public override string TypeString => Language.S(LanguageDictionary.PROCESS_PLAN_CUTTING);

		/// <summary>
		/// Assigns each edge a BevelEnum by where its midpoint falls along the whole polyline.
		/// Example: two edges of length 2 (total 4) with bevlist [(0, Top), (0.5, Bottom)]: the
		/// first midpoint is at 0.25, so Top; the second is at 0.75, so Bottom. An edge before the
		/// first threshold gets None.
		/// </summary>
		public static void CalcBevEnum(PartPoly pp,List<Pair<double,BevelEnum>> bevlist)
		{
			double pos=0.0;
			double total=pp.Length;
			for(int i=0;i<pp.EdgeCount;++i)
			{
				double len=pp.Arc(i).Length;
				// Midpoint of this edge as a fraction of the total length.
				double mid=(pos+len*0.5)/total;
				pos+=len;
				BevelEnum be=BevelEnum.None;
				foreach(Pair<double,BevelEnum> p in bevlist)
				{
					if(mid < p.First)
					{
						break;
					}
					be=p.Second;
				}
				pp[i].BevelEnum=be;
			}
		}

		/// <summary>
		/// The lead's overcut is given in length units. It is turned into a parameter by dividing
		/// by the source polyline length and added in the direction of travel. Example: overcut 5
		/// on a 200-long contour is 0.025, so length 1.0 becomes 1.025 and -1.0 becomes -1.025.
		/// </summary>
		public PrepCut(PartDef Part,CuttingSource source,int index,double paramstart,double paramlength,Lead lead,Compensation comp,string name) : base(Part,source,index)
		{
			Name=name;
			this.lead=lead;
			start=paramstart;
			length=paramlength;
			compensation=comp;
			//Overcut
			double overcast=lead.Overcut/GetPoly().ToPoly().Length;
			if(length < 0.0)
			{
				length-=overcast;
			}
			else
			{
				length+=overcast;
			}
			// The overcut is now part of length, so it is cleared on the lead. This changes the
			// Lead object passed in by the caller.
			lead.Overcut=0.0;
		}

		/// <summary>
		/// Deep copy: leads, lists and loop settings get new objects. Reading cut.LeadinPoly and
		/// cut.LeadoutPoly forces the source to build its cached leads first. Compensated leads and
		/// the adv_ cache are not carried over, so they are rebuilt on demand.
		/// </summary>
		public PrepCut(PrepCut cut) : base(cut)
		{
			this.start=cut.start;
			this.length=cut.length;
			leadinpoly=new Poly2d(cut.LeadinPoly);
			leadoutpoly=new Poly2d(cut.LeadoutPoly);
			this.lead=new Lead(cut.lead);
			this.compensation=cut.compensation;
			this.bevel=cut.bevel;
			this.SpeedByThickness=cut.SpeedByThickness;
			this.ForceLoops=cut.ForceLoops;
			this.LoopMinRadius = cut.LoopMinRadius;
			this.QualityOverride = cut.QualityOverride;
			this.AdvancedOvercut=cut.AdvancedOvercut;
			foreach(CutEvent i in cut.Events)
			{
				Events.Add(new CutEvent(i.Name,i.Par));
			}
			rampinglength=cut.rampinglength;
			AWJRamping=cut.AWJRamping;
			foreach(Pair<double,BevelEnum> p in cut.bevelinfo)
			{
				bevelinfo.Add(new Pair<double,BevelEnum>(p.First,p.Second));
			}
			MaxFeed=cut.MaxFeed;
			MinFeed=cut.MinFeed;
			RuledAcc=cut.RuledAcc;
			// DeltaKerf lives on the source polyline, so this writes to the polyline the new cut
			// points at.
			DeltaKerf=cut.DeltaKerf;
			Standoff=cut.Standoff;
			HasLoops=cut.HasLoops;
			LoopAngle=cut.LoopAngle;
			LoopRadius=cut.LoopRadius;
			ToggleStart=cut.ToggleStart;
			BevelLoops=new BevelLoopSettings(cut.BevelLoops);
			foreach(LoopInfo li in cut.Loops)
			{
				Loops.Add(new LoopInfo(li));
			}
			foreach(Pair<int,double> li in cut.OverrideLoopInfo)
			{
				OverrideLoopInfo.Add(new Pair<int,double>(li.First,li.Second));
			}
			foreach(Pair<bool,double> li in cut.Tools)
			{
				Tools.Add(new Pair<bool,double>(li.First,li.Second));
			}
		}
		/// <summary>
		/// Leaves lead null, so every lead-based member fails until ReadFromXml or the Lead setter
		/// supplies one.
		/// </summary>
		public PrepCut()
		{
		}
		
		/// <summary>
		/// Mirroring reverses the traversal: the start becomes 1-start, the length changes sign,
		/// and left and right compensation swap so the tool stays on the same material side. For
		/// other objects only the leads are mirrored (their side, or a straight lead's angle).
		/// </summary>
		internal override void RealizeMirror()
		{
			if(Source == CuttingSource.Contour)
			{
				// Going through the Start and ParametricLength properties also drops the cached
				// lead polylines.
				Start=1.0-Start;
				ParametricLength=-ParametricLength;
				if(compensation == Cam2d2.Compensation.ToolOnLeft)
				{
					compensation=Cam2d2.Compensation.ToolOnRight;
				}
				else if(compensation == Cam2d2.Compensation.ToolOnRight)
				{
					compensation=Cam2d2.Compensation.ToolOnLeft;
				}
			}
			else if(Source == CuttingSource.AdvancedBevel)
			{
				ParametricLength=-ParametricLength;
				Start=1.0-Start;
				if(compensation == Cam2d2.Compensation.ToolOnLeft)
				{
					compensation=Cam2d2.Compensation.ToolOnRight;
				}
				else if(compensation == Cam2d2.Compensation.ToolOnRight)
				{
					compensation=Cam2d2.Compensation.ToolOnLeft;
				}
			}
			else if(Source == CuttingSource.RuledBevel)
			{
				// A ruled bevel cannot be mirrored; callers get an exception.
				throw new Exception("Internal Errors, this type of cut doesn't support this operation");
			}
			else if(Source == CuttingSource.OtherObject)
			{
				// A lead's side is its radius's sign; a straight lead (radius 0) turns by its angle.
				if(lead.InRadius!=0) lead.InRadius=-lead.InRadius; else lead.InAngle=Calc.NormalizeAngle(-lead.InAngle);
				if(lead.OutRadius!=0) lead.OutRadius=-lead.OutRadius; else lead.OutAngle=Calc.NormalizeAngle(-lead.OutAngle);
				if(compensation == Cam2d2.Compensation.ToolOnLeft)
				{
					compensation=Cam2d2.Compensation.ToolOnRight;
				}
				else if(compensation == Cam2d2.Compensation.ToolOnRight)
				{
					compensation=Cam2d2.Compensation.ToolOnLeft;
				}
			}
		}
		/// <summary>
		/// Returns a deep copy through the copy constructor.
		/// </summary>
		public override PrepBase Copy()
		{
			return new PrepCut(this);
		}
		/// <summary>
		/// Picks the polyline the cut follows by source kind. An advanced bevel follows its top
		/// contour. A ruled bevel wraps p1 in a new PartPoly on each call, so changes to the result
		/// are not kept.
		/// </summary>
		public PartPoly GetPoly()
		{
			PartPoly pp=null;
			if(Source == CuttingSource.Contour)
			{
				pp=Part.Geometry[Index];
			}
			else if(Source == CuttingSource.OtherObject)
			{
				pp=Part.OtherObjects[Index];
			}
			else if(Source == CuttingSource.AdvancedBevel)
			{
				pp=Part.Geometry[Part.Advanced[Index].top];
			}
			else if(Source == CuttingSource.RuledBevel)
			{
				pp=new PartPoly(Part.RuledBevels[Index].p1,null);
			}
			else
			{
				throw new Exception("Internal Errors, this type of cut doesn't support this operation");
			}
			return pp;
		}
		/// <summary>
		/// Built once from the source polyline at RampingStartParam, reversed for negative lengths,
		/// and reused until a setter clears it.
		/// </summary>
		public Poly2d LeadinPoly
		{
			get
			{
				if(leadinpoly == null)
				{
					leadinpoly=lead.GetLeadin(GetPoly().ToPoly(),RampingStartParam,length < 0.0);
				}
				return leadinpoly;
			}
		}
		/// <summary>
		/// Built at the end parameter start+length, so the overcut added in the constructor is
		/// included.
		/// </summary>
		public Poly2d LeadoutPoly
		{
			get
			{
				if(leadoutpoly == null)
				{
					leadoutpoly=lead.GetLeadout(GetPoly().ToPoly(),start+length,length < 0.0);
				}
				return leadoutpoly;
			}
		}
		/// <summary>
		/// Fills the compensated leads by running Cutting with half the tool diameter as both
		/// offsets. Only the out leads are kept, but the call also refreshes the adv_ cache through
		/// SaveCache.
		/// </summary>
		private void UpdateCompensatedLeads()
		{
			if(leadinpoly_comp == null || leadoutpoly_comp == null)
			{
				Material2 mat;
				Machine2 mac;
				CamAPI.GetMatMacOrDefault(out mat,out mac);
				Cutting(out leadinpoly_comp,out leadoutpoly_comp,mac.ToolDiameter*0.5,mac.ToolDiameter*0.5,true);
			}
		}
		/// <summary>
		/// Start of the compensated lead-in, that is the pierce point after tool offset.
		/// </summary>
		public override Point2d CutStart
		{
			get
			{
				UpdateCompensatedLeads();
				return leadinpoly_comp.Start;
			}
		}
		/// <summary>
		/// End of the compensated lead-out.
		/// </summary>
		public override Point2d CutEnd
		{
			get
			{
				UpdateCompensatedLeads();
				return leadoutpoly_comp.End;
			}
		}
		/// <summary>
		/// The getter returns a copy, so edits to it only take effect when assigned back. The
		/// setter drops all four cached lead polylines.
		/// </summary>
		public Lead Lead
		{
			get
			{
				return new Lead(lead);
			}
			set
			{
				lead=value;
				leadinpoly=null;
				leadoutpoly=null;
				leadinpoly_comp=null;
				leadoutpoly_comp=null;
			}
		}
		
		
		/// <summary>
		/// Changing the start moves both lead attachment points, so all lead caches are dropped.
		/// </summary>
		public double Start
		{
			get
			{
				return start;
			}
			set
			{
				start=value;
				leadinpoly=null;
				leadoutpoly=null;
				leadinpoly_comp=null;
				leadoutpoly_comp=null;
			}
		}
		/// <summary>
		/// Drops only the lead caches; the adv_ path cache stays until ResetCache or the next
		/// Cutting call with recalc.
		/// </summary>
		public override void InvalidateCache()
		{
			leadinpoly=null;
			leadoutpoly=null;
			leadinpoly_comp=null;
			leadoutpoly_comp=null;
		}
		/// <summary>
		/// Ramping moves the lead-in attachment (see RampingStartParam), so the lead caches are
		/// dropped.
		/// </summary>
		public double RampingLength
		{
			get
			{
				return rampinglength;
			}
			set
			{
				rampinglength=value;
				leadinpoly=null;
				leadoutpoly=null;
				leadinpoly_comp=null;
				leadoutpoly_comp=null;
			}
		}
		/// <summary>
		/// A new length moves the lead-out attachment and the travel direction, so the lead caches
		/// are dropped.
		/// </summary>
		public double ParametricLength
		{
			get
			{
				return length;
			}
			set
			{
				length=value;
				leadinpoly=null;
				leadoutpoly=null;
				leadinpoly_comp=null;
				leadoutpoly_comp=null;
			}
		}
		/// <summary>
		/// Last path and leads from Cutting, with the thickness, offsets and machine flags they
		/// were built with. A call with recalc=false compares these keys before reusing them.
		/// </summary>
		private PartPoly	adv_pp;
		private Poly2d		adv_lin;
		private Poly2d		adv_lout;
		private double		adv_th,adv_dia,adv_off;
		private bool		adv_addradius,adv_addradiusoutside;
		private int			adv_InternalToolCompensationI;
		private double		adv_maxdia;
		/// <summary>
		/// Last path stored by Cutting as a Poly2d, or null before any Cutting call or after
		/// ResetCache.
		/// </summary>
		public Poly2d GetCompensatedPoly()
		{
			if(adv_pp==null)
				return null;
			return adv_pp.ToPoly();
		}
		/// <summary>
		/// Clears the path cache and the compensated leads, so the next Cutting and CutStart calls
		/// compute everything again.
		/// </summary>
		public void ResetCache()
		{
			adv_pp=null;
			adv_lin=null;
			adv_lout=null;
			adv_th=0;
			adv_dia=0;
			adv_off=0;
			adv_addradius=false;
			adv_addradiusoutside=false;
			adv_InternalToolCompensationI=0;
			adv_maxdia=0;
			leadinpoly_comp=null;
			leadoutpoly_comp=null;
		}
		/// <summary>
		/// Stores copies of the path and leads, so later edits by callers do not reach the cache.
		/// bevoff here is the doubled bevel offset that Cutting compares against.
		/// </summary>
		private void SaveCache(Material2 mat,Machine2 mac,double off,double bevoff,PartPoly pp,Poly2d lin,Poly2d lout)
		{
			adv_pp=new PartPoly(pp,true);
			adv_lin=new Poly2d(lin);
			adv_lout=new Poly2d(lout);
			adv_th=mat.Thickness;
			adv_dia=bevoff;
			adv_off=off;
			adv_addradius=mac.AddRadius;	
			adv_addradiusoutside=mac.AddRadiusOutside;
			adv_InternalToolCompensationI=mac.InternalToolCompensationI;
			adv_maxdia=mac.MaxToolDiameter;
		}
		/// <summary>
		/// Computes the cut path for the current bevel mode. It returns the path and, through the
		/// out values, the leads moved to meet its ends. off is the tool radius offset and
		/// bevelOffset the bevel radius. With recalc=false a cached result may be reused when
		/// thickness and offsets match.
		/// </summary>
		/// <summary>
		/// The cut path itself (no offset), with its lead in and lead out.
		/// </summary>
		public PartPoly Cutting(out Poly2d lin,out Poly2d lout)
		{
			// Zero offsets: the bare path with its leads.
			return Cutting(out lin, out lout, 0.0, 0.0);
		}

		public PartPoly Cutting(out Poly2d lin,out Poly2d lout,double off,double bevelOffset,bool recalc=true)
		{
			Machine2 mac;
			Material2 mat;

            // Falls back to the default material and machine when no current ones are set.
            if (!CamAPI.GetMatMac(out mat, out mac)) {
                CamAPI.GetMatMacOrDefault(out mat, out mac);
            }
		 						 
			#region -- Offseting the tool radius based on tool dia and kerf --
			// For internal compensation modes 0 and 1, half the kerf delta is added to positive
			// offsets and negative offsets are clamped to zero. Example: off 0.5 with DeltaKerf
			// 0.1 gives 0.55. Modes 2 and up pass the offsets through unchanged.
			if(mac.InternalToolCompensationI < 2)
			{
				if(off > 0)
				{
					off+=DeltaKerf*0.5;
				}
				if(off < 0)
				{
					off=0;
				}
				if(bevelOffset > 0)
				{
					bevelOffset+=DeltaKerf*0.5;
				}
				if(bevelOffset < 0)
				{
					bevelOffset=0;
				}
			}
			#endregion

			// Copies, so translating the leads below does not move the cached LeadinPoly and
			// LeadoutPoly.
			lin=new Poly2d(LeadinPoly);
			lout=new Poly2d(LeadoutPoly);
			// Doubled bevel offset: used as the cache key and as the offset for ruled bevels, and
			// halved again wherever a radius is needed.
			double bevoffs=bevelOffset*2;
			if(bevel == BevelMode.Ruled)
			{
				// Ruled cache reuse checks only the thickness and bevel offset, not off or machine
				// flags.
				if(recalc == false && adv_pp != null && adv_lin != null && adv_lout != null && adv_th == mat.Thickness && adv_dia == bevoffs)
				{
					lin=new Poly2d(adv_lin);
					lout=new Poly2d(adv_lout);
					return new PartPoly(adv_pp,true);
				}
				PartPoly cutpol;
				// Builds the ruled 5-axis path from the ruled bevel definition at the material
				// thickness, with RuledAcc as accuracy.
				cutpol=Part.RuledBevels[Index].Offset3d5x(mat.Thickness, 
														  bevoffs, 
														  this.Compensation,
														  RuledAcc,
														  1.0.ToRadians(),
														  0.2);
				if(AdvancedOvercut!=0)
					cutpol=BevelOffset.ApplyOvercut(cutpol,AdvancedOvercut);
				// Shifts the leads without changing their shape, so the lead-in ends at the path
				// start and the lead-out begins at the path end.
				lin.Translate(cutpol.Start-lin.End);
				lout.Translate(cutpol.End-lout.Start);
				SaveCache(mat,mac,off,bevoffs,cutpol,lin,lout);
				return cutpol;
			}
			else if(bevel == BevelMode.Advanced)
			{
				if(recalc==false && adv_pp!=null && adv_lin!=null && adv_lout!=null && adv_th==mat.Thickness && adv_dia==bevoffs)
				{
					lin=new Poly2d(adv_lin);
					lout=new Poly2d(adv_lout);
					return new PartPoly(adv_pp,true);
				}
				// The advanced bevel joins a top contour from Geometry with a bottom object from
				// OtherObjects.
				AdvancedBevel adv=Part.Advanced[Index];
				PartPoly toppol=adv.Calculate(Part.Geometry[adv.top],Part.OtherObjects[adv.bot],mat.Thickness,adv.Accuracy);
				#region plotting
				// With Control and Shift held, the intermediate top and offset paths are drawn
				// into the CAD view and processing halts after each.
				bool plot=false;
				if(CoreAPI.IsControlDown() && CoreAPI.IsShiftDown())
				{
					CadAPI.AddPoly(toppol.ToPoly(),CadColor.Red);
					CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
					CoreAPI.Halt();
					plot=true;
				}
				#endregion
				Direction contourDirection=Part.Geometry[adv.top].Direction;
				// Offsets the advanced path by the bevel radius, passing the travel direction and
				// the top contour's winding.
				PartPoly cutpol=BevelOffset.OffsetAdvanced(toppol,bevoffs*0.5,0.001,mat.Thickness,ParametricLength<0,contourDirection,plot);
				#region plotting
				if(plot)
				{
					CadAPI.AddPoly(cutpol.ToPoly(),CadColor.Yellow);
					CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
					CoreAPI.Halt();
				}
				#endregion
				if(AdvancedOvercut!=0)
				{
					cutpol=BevelOffset.ApplyOvercut(cutpol,AdvancedOvercut);
				}
				lin.Translate(cutpol.Start-lin.End);
				lout.Translate(cutpol.End-lout.Start);
				SaveCache(mat,mac,off,bevoffs,cutpol,lin,lout);
				return cutpol;
			}
			else
			{
				// Contour-based modes (normal bevel, directional, none and deprecated) start from
				// the untrimmed source polyline and map the span onto it.
				PartPoly BasePath=GetPoly();
				double Start=this.Start;
				double Length=this.ParametricLength;
				// Builds loops at every qualifying corner, then finds the new start and end
				// parameters by evaluating the old positions and locating them on the longer
				// looped polyline.
				if(HasLoops)
				{
					Point2d startPos=BasePath.Eval(Start);
					Point2d endPos=BasePath.Eval(Start+Length);
					List<Poly2d> ls;
					PartPoly pl=CreateLoops(BasePath,LoopAngle,LoopRadius,startPos,out ls);
					
					double new_Start=pl.Param(startPos);
					double new_end=pl.Param(endPos);
					
					
					double new_length;
					// Forward case. If the end parameter wrapped past the start, the length goes
					// through 1.0. Example: start 0.9 and end 0.1 give 0.2. A pass over more than
					// one full turn gets one extra turn added back. Parameters equal within 1e-9 (a
					// whole turn from a start mid-edge) count as a full turn.
					if(ParametricLength>0)
					{
						if(new_end>new_Start+1e-9)
							new_length=new_end-new_Start;
						else
							new_length=1-new_Start+new_end;
						if(ParametricLength>1)
							new_length++;
					}
					else
					{
						// Backward case mirrors the forward one. Equal parameters (within 1e-9)
						// count as a full reverse turn (-1).
						if(new_end>=new_Start-1e-9)
							new_length=-1+new_end-new_Start;
						else
							new_length=-new_Start+new_end;
						if(ParametricLength<-1)
							new_length--;
					}
					
					Start=new_Start;
					Length=new_length;
					
					// The looped polyline takes over the source's properties before it replaces
					// BasePath.
					pl.CopyProperties(BasePath);
					BasePath=pl;
				}
				else if(Loops.Count>0)
				{
					Point2d startPos=BasePath.Eval(Start);
					PartPoly pl=CreateLoops(BasePath,Loops);
					double oldLen=BasePath.Length*Math.Abs(ParametricLength)-BasePath.Length;
					Length=1+oldLen/pl.Length;
					if(ParametricLength<0)
						Length=-Length;
					Start=pl.Param(startPos);
					pl.CopyProperties(BasePath);
					BasePath=pl;
				}
				// Cuts the span out of the (possibly looped) polyline, with the ramping length
				// passed on.
				BasePath=BasePath.SubPoly(Start,Length,rampinglength);
				BasePath.Clean();
				// Normal bevel: cache reuse also requires the same off. Then bevel kinds and loop
				// overrides are written onto the trimmed nodes.
				if(bevel == BevelMode.NormalBevel)
				{
					if(recalc==false && adv_pp!=null && adv_lin!=null && adv_lout!=null && adv_th==mat.Thickness && adv_dia==bevoffs && adv_off==off)
					{
						lin=new Poly2d(adv_lin);
						lout=new Poly2d(adv_lout);
						return new PartPoly(adv_pp,true);
					}
					CalcBevEnum(BasePath,bevelinfo);
					foreach(Pair<int,double> li in OverrideLoopInfo)
					{
						if(li.First>=0 && li.First<BasePath.NodeCount)
						{
							BasePath[li.First].loopInfo=li.Second;
						}
					}
					PartPoly cutpol=null;

					// Other objects get per-node tool directions from their own chamfers. Contours
					// go through BevelPolyGenerator with the tilt taken from the machine head
					// limit or from the bevel loop settings.
					if(Source == CuttingSource.OtherObject)
					{
						cutpol=CalcOtherObjectBevel(BasePath,(length < 0.0),mat.Thickness);
					}
					else
					{
						cutpol=BevelPolyGenerator.Compute(BasePath,
						          bevoffs*0.5,
						          mat.Thickness,
						          ParametricLength<0,
						          (BevelLoops.TiltByMachine ? mac.HeadMaxTilt : BevelLoops.Tilt).ToRadians(),
						          SpeedByThickness,
						          BevelLoops.All,
						          BevelLoops.LoopRadius,
						          BevelLoops.TurnAngle.ToRadians(),
						          BevelLoops.Off);
					}
					lin.Translate(cutpol.Start-lin.End);
					lout.Translate(cutpol.End-lout.Start);
					SaveCache(mat,mac,off,bevoffs,cutpol,lin,lout);
					return cutpol;
				}
				else if(bevel==BevelMode.Directional)
				{
					// Directional bevel: one tool direction for the whole path, from the first
					// node's chamfer. Its length is set from the distance to the plane at material
					// thickness.
					if(recalc==false && adv_pp!=null && adv_lin!=null && adv_lout!=null && adv_th==mat.Thickness && adv_dia==bevoffs && adv_off==off)
					{
						lin=new Poly2d(adv_lin);
						lout=new Poly2d(adv_lout);
						return new PartPoly(adv_pp,true);
					}
					double _tooldiam=bevoffs;
					PartPoly cutpol=OffsetDirectionalBevelPoly(BasePath,_tooldiam,ParametricLength<0.0);
					Vector3d toold=CalcToolDir(this,null,cutpol[0].Chamfer,null,null);
					toold.Length=toold.DistanceToXYPlane(mat.Thickness);
					// The same vector object is assigned to every node.
					for(int i=0;i<cutpol.NodeCount;++i)
					{
						cutpol[i].ToolDir=toold;
					}
					lin.Translate(cutpol.Start-lin.End);
					lout.Translate(cutpol.End-lout.Start);
					SaveCache(mat,mac,off,bevoffs,cutpol,lin,lout);
					return cutpol;
				}
				else
				{
					// Plain cut: cache reuse also needs unchanged machine radius and compensation
					// settings, because they change the corner treatment below.
					if(recalc==false && adv_pp!=null && adv_lin!=null && adv_lout!=null && adv_th==mat.Thickness && adv_dia==bevoffs && adv_off==off &&
						adv_addradius==mac.AddRadius && adv_addradiusoutside==mac.AddRadiusOutside && adv_InternalToolCompensationI==mac.InternalToolCompensationI && adv_maxdia==mac.MaxToolDiameter)
					{
						lin=new Poly2d(adv_lin);
						lout=new Poly2d(adv_lout);
						return new PartPoly(adv_pp,true);
					}
					PartPoly cutpol;
					// Offsetting only happens for a nonzero off. Node tags hold original indexes
					// so feeds, quality and chamfers can be copied back after the offset.
					if(off!=0)
					{
						Poly2d pl=BasePath.ToPoly();
						for(int i=0;i<pl.NodeCount;++i)
						{
							pl[i].Tag=i;
						}
						if(compensation == Cam2d2.Compensation.ToolOnLeft)
						{
							// Tool on the left offsets by -off and tool on the right by +off.
							Poly2d npl=pl.Offset(-off,OffsetGapType.Rounded,0.0,true);
							// The offset collapsed, for example a hole smaller than the tool. A
							// tiny diagonal at the extents center stands in for it, with half-size
							// min(0.1, off*0.1). For off 0.5 that is 0.05 on each axis.
							if(npl.NodeCount<2)
							{
								Extents2d exts=pl.Extents;
								double d=Math.Min(0.1,off*0.1);
								pl=new Line2d(exts.Center.x-d,exts.Center.Y-d,exts.Center.X+d,exts.Center.Y+d).ToPoly();
								pl[0].Tag=0;
								pl[1].Tag=1;
							}
							else
								pl=npl;
						}
						else if(compensation == Cam2d2.Compensation.ToolOnRight)
						{
							Poly2d npl=pl.Offset(off,OffsetGapType.Rounded,0.0,true);
							if(npl.NodeCount<2)
							{
								Extents2d exts=pl.Extents;
								double d=Math.Min(0.1,off*0.1);
								pl=new Line2d(exts.Center.x-d,exts.Center.Y-d,exts.Center.X+d,exts.Center.Y+d).ToPoly();
								pl[0].Tag=0;
								pl[0].Tag=0;
								pl[1].Tag=1;
							}
							else
								pl=npl;
						}
						else
						{
							// No compensation side: the trimmed path is returned with no offset
							// and no corner treatment.
							SaveCache(mat,mac,off,bevoffs,BasePath,lin,lout);
							return BasePath;
						}
						// The lead offset uses the same sign as the path offset, so the leads stay
						// on the tool side.
						double leadoff=off;
						if(compensation == Cam2d2.Compensation.ToolOnLeft)
						{
							leadoff=-off;
						}
						// Both helpers may trim the path at the point where the moved lead meets
						// it. A lead-out of zero length becomes a single point at the path end.
						CompensateLeadin(ref pl,ref lin,leadoff);
						if(lout.Length>0.000001)
						{
							CompensateLeadout(ref pl,ref lout,leadoff);
						}
						else if(pl.NodeCount>0)
							lout=new Poly2d(pl.End);
						// Each offset node takes quality, feeds and chamfer from the base node
						// whose index is in its tag.
						cutpol=new PartPoly(pl,BasePath);
						for(int i=0;i<cutpol.NodeCount;++i)
						{
							int idx=(int)pl[i].Tag;
							cutpol[i].Quality=BasePath[idx].Quality;
							cutpol[i].Feed=BasePath[idx].Feed;
							cutpol[i].Feed2=BasePath[idx].Feed2;
							cutpol[i].Chamfer=BasePath[idx].Chamfer;
							if(bevel==BevelMode.DeprecatedTop)
								cutpol[i].ToolDir=new Vector3d(3,4,5);
							else if(bevel==BevelMode.DeprecatedBottom)
								cutpol[i].ToolDir=new Vector3d(1,2,3);
						}
					}
					else
					{
						cutpol=BasePath;
					}
					// and then clean the geometry
					cutpol.Clean();
					// Inner corners get fillets. The radius is half the largest tool diameter for
					// internal mode 2, otherwise half the difference to the current tool. Example:
					// largest 1.2 and tool 1.0 give 0.1.
					if(mac.AddRadius)
					{
						double radius;
						if(mac.InternalToolCompensationI == 2)
							radius=CamAPI.MaxToolDiameter()*0.5;
						else
							radius=(CamAPI.MaxToolDiameter()-mac.ToolDiameter)*0.5;
						cutpol=CommandProcess2.FilletInnerCorners(cutpol,compensation,radius);
					}
					// Unless the machine wants rounded outside corners, the offset's rounded
					// outside corners of radius |off| are made sharp again.
					if(!mac.AddRadiusOutside)
					{
						if(Math.Abs(off)>0.001)
							cutpol=SharpOutsideCorners(cutpol,compensation,Math.Abs(off));
					}
					SaveCache(mat,mac,off,bevoffs,cutpol,lin,lout);
					return cutpol;
				}
			}
		}
		/// <summary>
		/// Loops that HasLoops would add to the cut, as separate polylines; empty when HasLoops is
		/// false, even if Loops has entries.
		/// </summary>
		public List<Poly2d> GetLoops()
		{
			List<Poly2d> ls=new List<Poly2d>();
			PartPoly BasePath=GetPoly();
			double Start=this.Start;
			if(HasLoops)
			{
				Point2d startPos=BasePath.Eval(Start);
				CreateLoops(BasePath,LoopAngle,LoopRadius,startPos,out ls);
			}
			return ls;
		}
		/// <summary>
		/// Copies each edge and, after it, inserts a loop at the next corner when the turn reaches
		/// ang degrees. The corner at the cut start (within 1e-6) never gets a loop. Open polylines
		/// stop after the last edge. Loop nodes take the quality of the edge before them.
		/// </summary>
		private PartPoly CreateLoops(PartPoly pp,double ang,double rad,Point2d start,out List<Poly2d>loops)
		{
			loops=new List<Poly2d>();
			bool closed=pp.Closed;
			PartPoly ret=new PartPoly();
			for(int i=1;i<=pp.EdgeCount;++i)
			{
				Arc2d prev=pp.Arc(i-1);
				Arc2d next=pp.Arc(i);
				
				ret.Add(prev);
				ret[ret.NodeCount-1].Quality=pp[i-1].Quality;
				ret[ret.NodeCount-2].Quality=pp[i-1].Quality;
				if(i == pp.EdgeCount && closed == false)
				{
					break;
				}
				if(next.Start.Distance(start)>0.000001)
				{
					PartPoly pl=Loop(prev,next,ang,rad);
					if(pl != null && pl.EdgeCount>0)
					{
						loops.Add(pl.ToPoly());
						for(int j=0;j<pl.NodeCount;++j)
						{
							pl[j].Quality=pp[i-1].Quality;
						}
						ret.Add(pl);
					}
				}
			}
			return ret;
		}
		/// <summary>
		/// Same walk, but a corner gets a loop only when a LoopInfo entry lies on it with a
		/// positive radius. The -180 threshold lets every turn pass the angle test.
		/// </summary>
		private PartPoly CreateLoops(PartPoly pp,List<LoopInfo>loops)
		{
			bool closed=pp.Closed;
			PartPoly ret=new PartPoly();
			for(int i=1;i<=pp.EdgeCount;++i)
			{
				Arc2d prev=pp.Arc(i-1);
				Arc2d next=pp.Arc(i);
				
				ret.Add(prev);
				ret[ret.NodeCount-1].Quality=pp[i-1].Quality;
				ret[ret.NodeCount-2].Quality=pp[i-1].Quality;
				if(i == pp.EdgeCount && closed == false)
				{
					break;
				}
				double rad=GetLoopRadius(next.Start,loops);
				if(rad>0)
				{
					PartPoly pl=Loop(prev,next,-180,rad);
					if(pl != null && pl.EdgeCount>0)
					{
						for(int j=0;j<pl.NodeCount;++j)
						{
							pl[j].Quality=pp[i-1].Quality;
						}
						ret.Add(pl);
					}
				}
			}
			return ret;
		}
		/// <summary>
		/// Radius of the first entry within 1e-6 of pt; 0 means no loop at that corner.
		/// </summary>
		private double GetLoopRadius(Point2d pt,List<LoopInfo>loops)
		{
			foreach(LoopInfo l in loops)
			{
				if(pt.Distance(l.Pos)<1e-6)
				{
					return l.Radius;
				}
			}
			return 0;
		}
		/// <summary>
		/// Builds a loop at the corner between two edges. The circle center is where both tangent
		/// lines, offset by rad toward the turn side, meet. The loop runs along the previous
		/// tangent to the circle, around it, and back along the next tangent to the next edge
		/// start. Null for degenerate edges, a signed turn (in degrees) below ang, or parallel
		/// offset lines.
		/// </summary>
		private PartPoly Loop(Arc2d prevarc,Arc2d nextarc,double ang,double rad)
		{
			if(prevarc.Length < 1e-6 || nextarc.Length < 1e-6)
			{
				return null;
			}
			Vector2d prevdir=Vector2d.CreateFromAngle(prevarc.EndTangent);
			Vector2d nextdir=Vector2d.CreateFromAngle(nextarc.StartTangent);
			double angleDif=prevdir.DifferentialAngle(nextdir) * Calc.RTOD;
			if(angleDif<ang)
			{
				return null;
			}
			Line2d prevLine=new Line2d(prevarc.End,prevarc.End+prevdir);
			Line2d nextLine=new Line2d(nextarc.Start,nextarc.Start+nextdir);
			Line2d prevoffset=prevLine.Offset(rad*((angleDif<0)?-1:1));
			Line2d nextoffset=nextLine.Offset(rad*((angleDif<0)?-1:1));
			Point2d ptCenter;
			if(!Intersect2d.LineLine(prevoffset,nextoffset,out ptCenter))
			{
				return null;
			}
			Circle2d cir=new Circle2d(ptCenter,rad);
			prevLine=new Line2d(prevarc.End,prevLine.ClosestPointInfinite(cir.Center));
			nextLine=new Line2d(nextLine.ClosestPointInfinite(cir.Center),nextarc.Start);
			return new PartPoly
			{
				Arc2d.CreateFromLine(prevLine),
				Arc2d.CreateSED(prevLine.End,nextLine.Start,prevdir.Angle),
				Arc2d.CreateFromLine(nextLine)
			};
		}
		/// <summary>
		/// Builds a path with two nodes per original edge: one with the tool direction from the
		/// edge's start tangent and one with the direction from its end tangent, at the same
		/// positions. The tool can then turn at each corner. Directions come from each node's
		/// chamfer and bevel kind, scaled to the thickness. The first input node gets its ToolDir
		/// set in place.
		/// </summary>
		private PartPoly CalcOtherObjectBevel(PartPoly pp,bool reversed,double thickness)
		{
			PartPoly ret=new PartPoly();
			PartPoint D=pp[0];
			Arc2d prevarc=pp.Arc(0);
			Vector3d tiltd=AdjustThickness(ToolDirFromDirAndTiltNew(prevarc.StartTangent,D.Chamfer,D.BevelEnum),thickness);
			PartPoint B=new PartPoint(D);
			D.ToolDir=tiltd;
			ret.Add(D);
			for(int i=1;i<pp.EdgeCount;++i)
			{
				B=new PartPoint(D);
				B.x=prevarc.X2;
				B.y=prevarc.Y2;
				B.ToolDir=AdjustThickness(ToolDirFromDirAndTiltNew(prevarc.EndTangent,D.Chamfer,D.BevelEnum),thickness);
				ret.Add(B);
				Arc2d nextarc=pp.Arc(i);
				B=pp[i];
				B=new PartPoint(B);
				B.ToolDir=AdjustThickness(ToolDirFromDirAndTiltNew(nextarc.StartTangent,B.Chamfer,B.BevelEnum),thickness);
				ret.Add(B);
				
				D=B;
				prevarc=nextarc;
			}
			Vector3d tiltfin=AdjustThickness(ToolDirFromDirAndTiltNew(prevarc.EndTangent,D.Chamfer,D.BevelEnum),thickness);
			B=new PartPoint(pp[pp.NodeCount-1]);
			B.ToolDir=tiltfin;
			ret.Add(B);
			return ret;
		}
		/// <summary>
		/// Example: (0.5, 0, -1) with thickness 10 scales by 10 to (5, 0, -10). A vector with no
		/// vertical part is returned unchanged.
		/// </summary>
		private Vector3d AdjustThickness(Vector3d tooldir,double thickness)
		{
			/*
			 * If only direction of vector is important, not the length, then 
			 * we multiply the vector with a scalar, so the Z coordinate of 
			 * the vector matches the thickness.
			 */
			if(Calc.IsZero(tooldir.z,1e-6))
			{
				return tooldir;
			}
			double scalar=Math.Abs(thickness/tooldir.z);
			return tooldir*scalar;
		}
		/// <summary>
		/// Turns rounded outside corners back into sharp ones. An inner edge counts as such a
		/// corner when its radius equals the offset and it bends to the tool side: clockwise for
		/// right, counterclockwise for left. Its neighbours are extended to meet, and both corner
		/// nodes move to that point, so the arc becomes a zero-length edge.
		/// </summary>
		private PartPoly SharpOutsideCorners(PartPoly pp,Compensation compensation,double radius)
		{
			PartPoly np=new PartPoly(pp,true);
			for(int i=1;i<np.EdgeCount-1;i++)
			{
				Arc2d currArc=np.Arc(i);
				if(currArc.Length<0.001)
					continue;
				if(!Calc.Equals(currArc.Radius,radius))
					continue;
				if(!((currArc.Direction==Direction.Clockwise && compensation==Cam2d2.Compensation.ToolOnRight)||
				   (currArc.Direction==Direction.CounterClockwise && compensation==Cam2d2.Compensation.ToolOnLeft)))
					continue;
				Arc2d prevArc=np.Arc(i-1);
				Arc2d nextArc=np.Arc(i+1);
				if(prevArc.Length<1e-6 || nextArc.Length<1e-6)
					continue;
				Point2d pt=Poly2d.CalcOffsetExtendPointSimple(prevArc,nextArc,radius*2,currArc.Center);
				if(pt==null)
					continue;
				prevArc.SetEnd(pt);
				nextArc.SetStart(pt);
				np[i-1].Bulge=prevArc.Bulge;
				np[i].x=pt.x;np[i].y=pt.y;np[i].Bulge=0;
				np[i+1].x=pt.x;np[i+1].y=pt.y;np[i+1].Bulge=nextArc.Bulge;
			}
			return np;
		}
		/// <summary>
		/// Appends the normalized parameter of the point nearest pntin, once for each edge within
		/// 1e-6. A vertex therefore adds two equal values. Example: edges of 30 and 70 with the
		/// point 15 into the second give (30+15)/100 = 0.45. Values within 1e-6 of an end snap to 0
		/// or 1.
		/// </summary>
		public static void ExtractParams(Poly2d pl,Point2d pntin,List<double> par)
		{
			Point2d pnt=pl.ClosestPoint(pntin);
			
			double len=pl.Length;
			double cpar=0.0;
			for(int i=0;i<pl.EdgeCount;++i)
			{
				Arc2d arc=pl.Arc(i);
				if(arc.Distance(pnt) <= 1e-6)
				{
					double ratio=(cpar+arc.Param(pnt)*arc.Length)/len;
					if(ratio < 1e-6)
					{
						ratio=0.0;
					}
					else if(ratio > 0.999999)
					{
						ratio=1.0;
					}
					par.Add(ratio);
				}
				cpar+=arc.Length;
			}
		}
		
		/// <summary>
		/// Moves the offset lead-in so it meets the offset path, trimming the path where they cross
		/// and keeping the longer piece. The lead's first point is always restored to the original
		/// lead start, so only the end meeting the path changes.
		/// </summary>
		private void CompensateLeadin(ref Poly2d pl,ref Poly2d lin,double off)
		{
			if(pl.NodeCount <= 0)
			{
				return;
			}
			// A zero-length lead becomes two points at the path start.
			if(lin.Length <= 0.0)
			{
				lin.Clear();
				lin.Add(pl.Start);
				lin.Add(pl.Start);
				return;
			}
			Point2d ls=new Point2d(lin.Start);
			Point2d le=new Point2d(lin.End);
			//Offsetting the leadin.
			if(lin.EdgeCount == 3)
			{
				Poly2d old_lin=new Poly2d(new Point2d[]{lin[0],lin[1]});
				lin=lin.Offset(off,OffsetGapType.Rounded);
				//If the node count is not 3 then the offsetting lead
				//has failed and should be corrected.
				if(lin.EdgeCount > 2)
				{
					int ln=lin.NodeCount;
					List<Point2d> l=new List<Point2d>();
					//Find an intersection between the last segment of the offsetted leadin
					//and the contour of the part and make that as a new point.
					//Final result should look like an upside T
					//___|___
					Intersect2d.PolyLine(pl,new Line2d(lin[ln-2],lin[ln-1]),l);
					if(l.Count>0)
					{
						Point2d pt=l[0];
						for(int i=1;i<l.Count;++i)
						{
							if(lin[ln-2].Distance(l[i])<lin[ln-2].Distance(pt))
							{
								pt=l[i];
							}
						}
						lin.Points[ln-1]=new PolyPoint2d(pt);
						// The path is split at the hit, then split again at the same point,
						// keeping the longer part.
						pl=pl.Split(pt)[1];
						double newpar=pl.Param(pt);
						Poly2d a,b;
						pl.Split(newpar,out a,out b);
						if(a.Length>b.Length)
						{
							pl=a;
						}
						else
						{
							pl=b;
						}
						lin.Points[0]=new PolyPoint2d(ls);
						return;
					}
				}
				// No usable hit: the first two points of the original lead are kept as a straight
				// lead, and the general case below handles it.
				lin=old_lin;
			}
			lin=lin.Offset(off,OffsetGapType.Rounded);
			double par=0.0;
			// Straight or single-arc lead: the earliest crossing with the path (lowest parameter)
			// becomes the lead end. The lead end touching the path start counts as a crossing.
			if(lin.EdgeCount == 1)
			{
				List<Point2d> pnt=new List<Point2d>();
				Intersect2d.PolyArc(pl,lin.Arc(0),pnt);
				if(lin.End.Distance(pl.Start)<0.0001)
					pnt.Add(pl.Start);
				if(pnt.Count > 0)
				{
					List<double> cuts=new List<double>();
					foreach(Point2d ip in pnt)
					{
						ExtractParams(pl,ip,cuts);
					}
					cuts.Sort();
					par=cuts[0];
					lin.Points[1]=new PolyPoint2d(pl.Eval(par));
					if(par > 1e-6)
					{
						Poly2d a,b;
						pl.Split(par,out a,out b);
						if(a.Length>b.Length)
						{
							pl=a;
						}
						else
						{
							pl=b;
						}
					}
				}
				else
				{
					// No crossing. If the lead start lies within |off| of the original lead end,
					// the lead simply ends at the path start. Otherwise a tangent from the lead
					// start to that circle, chosen by nearness to the offset lead end, is cast as
					// a ray. The ray is cut with the first path edge (extended backwards when
					// straight, a full circle when an arc), and the path start moves there with
					// its tag kept.
					pnt.Clear();
					Circle2d c=new Circle2d(le,Math.Abs(off));
					if(c.Contains(ls))
					{
						lin.Points[1]=new PolyPoint2d(pl.Start);
						return;
					}
					Point2d ct1=c.TangentPoint(ls,Side.Left);
					Point2d ct2=c.TangentPoint(ls,Side.Right);
					if(ct1==null)
						ct1=c.ClosestPoint(ls);
					if(ct2==null)
						ct2=c.ClosestPoint(ls);
					Point2d ctg=ct1;
					Line2d ray=new Line2d(lin.Arc(0).End,lin.Arc(0).End.Polar(lin.Arc(0).EndTangent,Math.Abs(off)+1));
					if(ray.Start.Distance(ct2)<ray.Start.Distance(ct1))
					{
						ctg=ct2;
					}
					ray=new Line2d(ctg,ctg.Polar(ls.Angle(ctg),Math.Abs(off)+1));
					Arc2d ap=pl.Arc(0);
					if(ap.Linear)
					{
						Line2d each=new Line2d(ap.Start,ap.Start.Polar(ap.StartTangent+Math.PI,Math.Abs(off)+1));
						pnt=Intersect2d.SegmentSegment(ray,each,out Point2d sp) ? new List<Point2d> { sp } : new List<Point2d>();
					}
					else
					{
						pnt=Intersect2d.CircleSegment(new Circle2d(ap.Center,ap.Radius),ray);
					}
					
					if(pnt.Count>0)
					{
						ap.SetStart(pnt[0]);
						object tag=pl.Points[0].Tag;
						pl.Points[0]=new PolyPoint2d(ap.Start,ap.Bulge);
						pl.Points[0].Tag=tag;
					}
					lin.Points[1]=new PolyPoint2d(pl.Start);
				}
			}
			else if(lin.NodeCount <= 0)
			{
				lin.Add(ls);
			}
			lin.Points[0]=new PolyPoint2d(ls);
		}
		#region old code
		/// <summary>
		/// Older lead-in method: ends the offset lead at its first crossing with the first path
		/// edge, or at the path start, then moves the path start to the lead end. With Shift held
		/// the crossing is drawn.
		/// </summary>
		private void CompensateLeadinOLD(ref Poly2d pl,ref Poly2d lin,double off)
		{
			Point2d ls=new Point2d(lin.Start);
			lin=lin.Offset(off,OffsetGapType.Rounded);
			if(lin.EdgeCount == 1)
			{
				List<Point2d> pnts=Intersect2d.ArcArc(pl.Arc(0),lin.Arc(0));
				if(pnts.Count > 0)
				{
					if(CoreAPI.IsShiftDown())
					{
						CadAPI.AddPoint(pnts[0],CadColor.Blue);
					}
					lin.Points[1]=new PolyPoint2d(pnts[0]);
				}
				else
				{
					lin.Points[1]=new PolyPoint2d(pl.Start);
				}
			}
			else if(lin.NodeCount <= 0)
			{
				lin.Add(ls);
			}
			lin.Points[0]=new PolyPoint2d(ls);

			
			Arc2d ap=pl.Arc(0);
			ap.Start=lin.End;
			object tag=pl.Points[0].Tag;
			pl.Points[0]=new PolyPoint2d(ap.Start.X,ap.Start.Y,ap.Bulge);
			pl.Points[0].Tag=tag;
		}
		#endregion
		/// <summary>
		/// Mirror of CompensateLeadin for the lead-out. rad, the larger of the lead length and
		/// |off|, caps how much path may be trimmed: when both pieces of a split are longer than
		/// rad the path is left whole.
		/// </summary>
		private void CompensateLeadout(ref Poly2d pl,ref Poly2d lout,double off)
		{
			if(pl.NodeCount <= 0)
			{
				return;
			}
			double rad=Math.Max(lout.Length,Math.Abs(off));
			//Offsetting the leadout.
			if(lout.EdgeCount == 3)
			{
				bool attach_end=true;
				// Fallback if the three-edge case finds no hit: a zero-length lead at the original
				// fourth point.
				Poly2d old_lout=new Poly2d(new Point2d[]{lout[3],lout[3]});
				lout=new Poly2d(new Point2d[]{lout[0],lout[1],lout[2]});
				lout=lout.Offset(off,OffsetGapType.Rounded);
				//If the node count is not 3 then the offsetting lead
				//has failed and should be corrected.
				if(lout.EdgeCount > 1)
				{
					List<Point2d> l=new List<Point2d>();
					//Find an intersection between the first segment of the offsetted leadout
					//and the contour of the part and make that as a new point.
					Intersect2d.PolyLine(pl,new Line2d(lout[1],lout[0]),l);
					if(l.Count>0)
					{
						Point2d pt=l[0];
						for(int i=1;i<l.Count;++i)
						{
							if(lout[0].Distance(l[i])<lout[0].Distance(pt))
							{
								pt=l[i];
							}
						}
						lout.Points[0]=new PolyPoint2d(pt);
						double newpar=pl.Param(pt);
						Poly2d a,b;
						pl.Split(newpar,out a,out b);
						if(Math.Min(a.Length,b.Length) > rad)
						{
							return;
						}
						if(a.Length>b.Length)
						{
							pl=a;
						}
						else
						{
							pl=b;
						}
						if(attach_end)
						{
							lout=new Poly2d(new Point2d[]{lout.Points[0],lout.Points[1],lout.Points[2]});
						}
						return;
					}
				}
				lout=old_lout;
			}
			Point2d le=new Point2d(lout.End);
			lout=lout.Offset(off,OffsetGapType.Rounded);
			double par=1;
			if(lout.EdgeCount == 1)
			{
				List<Point2d> pnt=new List<Point2d>();
				// Single-edge lead: crossings with the path, plus the nearest path point when the
				// lead start lies on the path. The latest one (highest parameter) becomes the lead
				// start.
				Intersect2d.PolyArc(pl,lout.Arc(0),pnt);
				Point2d ps=pl.ClosestPoint(lout.Start);
				if(lout.Start.Distance(ps)<0.0001)
					pnt.Add(ps);
				if(pnt.Count > 0)
				{
					List<double> cuts=new List<double>();
					foreach(Point2d ip in pnt)
					{
						ExtractParams(pl,ip,cuts);
					}
					if(cuts.Count>0)
					{
						cuts.Sort();
						par=cuts[cuts.Count-1];
						Arc2d lsl=lout.Arc(0);
						lsl.SetStart(pl.Eval(par));
						lout.Clear();
						lout.Add(lsl);
					}
					else
					{
						Arc2d lsl=lout.Arc(0);
						lsl.SetStart(pl.End);
						lout.Clear();
						lout.Add(lsl);
					}
				}
				else
				{
					// No crossing: the lead starts at the path end.
					lout.Points[0]=new PolyPoint2d(pl.End);
				}
			}
			else if(lout.NodeCount <= 0)
			{
				lout.Add(le);
			}
			// par stays 1 when nothing was found, so the split leaves the full path as the longer
			// piece.
			if(par>0.000001)
			{
				Poly2d a,b;
				pl.Split(par,out a,out b);
				if(Math.Min(a.Length,b.Length) > rad)
				{
					return;
				}
				if(a.Length>b.Length)
				{
					pl=a;
					return;
				}
				pl=b;
			}
		}
		/// <summary>
		/// Region of the trimmed, uncompensated span.
		/// </summary>
		public override Region2d ToRegion()
		{
			PartPoly pp=GetPoly().SubPoly(Start,ParametricLength,rampinglength);
			return new Region2d(){pp.ToPoly()};
		}
		/// <summary>
		/// Signed turn from the end of a1 to the start of a2; 0 when either is missing or shorter
		/// than 1e-9. Written with each arc as its turn angle.
		/// </summary>
		internal static double TurnAngle(Arc2d a1,Arc2d a2)
		{
			if(a1 == null || a2 == null)
				return 0;
			if(a1.Length < 1e-9 || a2.Length <1e-9)
			{
				return 0;
			}
			return Vector2d.CreateFromAngle(a1.EndTangent).DifferentialAngle(Vector2d.CreateFromAngle(a2.StartTangent));
		}
		/// <summary>
		/// Index of the first edge where either end's tool direction is not straight down; -1 when
		/// the whole path is vertical.
		/// </summary>
		internal static int FirstVectorWithTiltedTool(PartPoly pply)
		{
			int pcount=pply.NodeCount-1;
			Vector3d ztilt=-Vector3d.ZAxis;
			for(int i=0;i<pcount;++i)
			{
				if(pply[i].ToolDir.DirectionalWith(ztilt,1e-6) && pply[i+1].ToolDir.DirectionalWith(ztilt,1e-6))
				{
					continue;
				}
				return i;
			}
			return -1;
		}
		/// <summary>
		/// double.MaxValue for a path with no edges.
		/// </summary>
		private double ShortestSegment(PartPoly cutpol)
		{
			double minlen=double.MaxValue;
			for(int i=0;i<cutpol.EdgeCount;++i)
			{
				double l=cutpol.Arc(i).Length;
				if(l < minlen)
				{
					minlen=l;
				}
			}
			return minlen;
		}
		/// <summary>
		/// Runs the waterjet feed planner on the path. VOC is an offset correction worked out here
		/// before the final planning pass. addlen is the path length beyond one turn: for a path of
		/// 110 and ParametricLength 1.1 it is 110/1.1*0.1 = 10.
		/// </summary>
		private PartPoly ApplyTVL(PartPoly pp,bool apply_tac,bool apply_voc,bool apply_lag,bool flin, bool g4142, double tooldiam,
		                          double compradius)
		{
			double addlen=0;
			if(Math.Abs(ParametricLength)>1)
			{
				double extralen=Math.Abs(ParametricLength)-1;
				addlen=pp.Length/Math.Abs(ParametricLength)*extralen;
			}
			Material2 mat;
			Machine2 mac;
			CamAPI.GetMatMacOrDefault(out mat,out mac);
			
			List<PrepCut3d.Point3DVec> srcvec=pp.ToPoint3DVec(this.bevel,QualityOverride);
			// Every node starts as a TAC position. Any loop node turns VOC off.
			foreach(PrepCut3d.Point3DVec itm in srcvec)
			{
				itm.TacPos=true;
				if(itm.Loop)
					apply_voc=false;
			}
			// Normal bevel paths over one turn get no VOC either.
			if(apply_voc && addlen > 0.000001)
			{
				if(bevel == BevelMode.NormalBevel)
				{
					apply_voc=false;
				}
			}
			
			// Diameter passed to the planner: the largest tool, or the largest minus the current
			// tool in internal mode 1.
			double compdia;
			compdia=mac.MaxToolDiameter;
			if(mac.InternalToolCompensationI==1)
				compdia=mac.MaxToolDiameter-tooldiam;
			
			if(apply_voc)
			{
				NCSeg3D.TestPlot=false;
				// Remembers the TAC positions before replanning, since the planner returns new
				// nodes.
				List<Point3d> known=new List<Point3d>();
				foreach(PrepCut3d.Point3DVec itm in srcvec)
				{
					if(itm.TacPos)
						known.Add(new Point3d(itm.Position));
					itm.TacPos=false;
				}
				//morph
				{
					// voc from adjusted tooldiam
					double extravoc=0;
					// With internal compensation the planner also gets 2.1 times the VOC spread
					// from GetMaxVoc.
					if(g4142)
					{
						//multiply max.voc by 2.1
						extravoc=this.GetMaxVoc(srcvec)*2.1;
					}
					srcvec=FormulaLabForm.PlanFeeds3(srcvec,this.Compensation,
													false,false,false, //no tac/voc/lag
													true,0.1,g4142 ? compdia+extravoc : 0
					                                ,null,
													addlen,0.04,false,compradius);
					foreach(PrepCut3d.Point3DVec itm in srcvec)
					{
						itm.TacPos=false;
					}
					// After the first planning pass only the ends and the nodes nearest each
					// remembered position (within twice extravoc, at least 0.1) stay TAC
					// positions.
					srcvec[0].TacPos=true;
					srcvec[srcvec.Count-1].TacPos=true;
					if(extravoc<=0)
						extravoc=0.1;
					foreach(Point3d itm in known)
					{
						int i=FindClosestNode(srcvec,itm,extravoc);
						if(i<0)
						{
							FindClosestNode(srcvec,itm,extravoc);
							continue;
						}
						srcvec[i].TacPos=true;
					}
					// Flatten, apply the VOC offset, refit arcs and merge them, then recompute
					// addlen, since the path length has changed.
					srcvec=PrepCut3d.Point3DVec.Flatten(srcvec,0.01,false);
					//offset
					srcvec=Offset(srcvec,0,this.Compensation,true);
					srcvec=ArcFit3d.Execute(srcvec,0.025,370.0.ToRadians(),1e9);
					ArcFit3d.MergeArcs(srcvec,0.03);
					if(Math.Abs(ParametricLength)>1)
					{
						double extralen=Math.Abs(ParametricLength)-1;
						addlen=GetLength(srcvec)/Math.Abs(ParametricLength)*extralen;
					}
				}
			}
			NCSeg3D.TestPlot=false;
			// Final planning pass with the requested TAC, VOC and LAG settings.
			srcvec=FormulaLabForm.PlanFeeds3(srcvec,this.Compensation,
				                                        apply_tac,apply_voc,apply_lag,
				                                        flin,0.1,g4142 ? compdia : 0,null,
				                                        addlen,0.04,false,compradius);
			PartPoly plys=PrepCut3d.Point3DVec.ToPartPoly(srcvec);
			plys.ContourFlags=pp.ContourFlags;
			double tvlwarnfeed;
			// Feeds outside the TAC table range set the static warning flag and the feed that
			// triggered it.
			if((apply_tac || apply_voc) && CheckTVLFeedWarning(plys,out tvlwarnfeed))
			{
				NCLisp2.TVLWarning=true;
				NCLisp2.TVLWarningFeed=tvlwarnfeed;
			}
			return plys;
		}
		/// <summary>
		/// Index of the nearest node within twice maxvoc; -1 when none is close enough.
		/// </summary>
		private int FindClosestNode(List<PrepCut3d.Point3DVec> sr,Point3d tp,double maxvoc)
		{
			int ret=-1;
			double fdist=double.MaxValue;
			for(int i=0;i<sr.Count;++i)
			{
				double dist=tp.Distance(sr[i].Position);
				if(dist<fdist && dist<=maxvoc*2)
				{
					fdist=dist;
					ret=i;
				}
			}
			return ret;
		}
		/// <summary>
		/// Length of the chain of three-point arcs through Position and ArcPos.
		/// </summary>
		private double GetLength(List<PrepCut3d.Point3DVec> sr)
		{
			double ret=0.0;
			for(int i=1;i<sr.Count;i++)
			{
				PrepCut3d.Point3DVec prev=sr[i-1];
				Arc3d arc=new Arc3d(prev.Position,prev.ArcPos,sr[i].Position);
				ret+=arc.Length;
			}
			return ret;
		}
		/// <summary>
		/// Ends, or nodes missing a neighbour arc, count as corners; otherwise a turn above 10
		/// degrees does.
		/// </summary>
		private bool IsCorner(List<PrepCut3d.Point3DVec> sr,int i)
		{
			Arc3d prev=PrepCut3d.Point3DVec.PrevArcTop(sr,i);
			Arc3d next=PrepCut3d.Point3DVec.NextArcTop(sr,i);
			if(prev==null || next==null || i==0 || i==sr.Count-1)
				return true;
			Vector3d prevd=prev.Tangent(1);
			Vector3d nextd=next.Tangent(0);
			return prevd.Angle(nextd)>10.0.ToRadians();
		}
		/// <summary>
		/// Finds inner corners where the neighbours' offset arcs leave a gap over 1e-3 and do not
		/// cross, and draws them. The list is returned unchanged.
		/// </summary>
		private List<PrepCut3d.Point3DVec> FixInnerCorners(List<PrepCut3d.Point3DVec> sr,Compensation comp,double off)
		{
			off=(comp==Cam2d2.Compensation.ToolOnLeft)?-off:off;
			for(int i=1;i<sr.Count-1;++i)
			{
				Arc3d prev=new Arc3d(sr[i-1].Position,sr[i-1].ArcPos,sr[i].Position);
				Arc3d next=new Arc3d(sr[i].Position,sr[i].ArcPos,sr[i+1].Position);
				if(!FormulaLabForm.IsInnerCorner(comp,prev,next,3))
				{
					continue;
				}
				Arc2d ap=prev.ToArc2d(0);
				Arc2d an=next.ToArc2d(0);
				Arc2d aop=ap.Offset(off);
				Arc2d aon=an.Offset(off);
				if(aop.End.Distance(aon.Start)>1e-3)
				{
					if(Intersect2d.ArcArc(aop,aon).Count>0)
						continue;
					CadAPI.AddPoint(next.StartPoint,CadColor.Red);
					CadAPI.AddArc(ap,CadColor.Yellow);
					CadAPI.AddArc(an,CadColor.Yellow);
					CadAPI.AddArc(aop,CadColor.Green);
					CadAPI.AddArc(aon,CadColor.Green);
				}
			}
			return sr;
		}
		
		/// <summary>
		/// Spread of the half, negated VOC over all points. Both bounds start at 0, so zero is
		/// always inside the range. Example: VOC values 0.4 and -0.2 become -0.2 and 0.1, giving
		/// 0.3.
		/// </summary>
		private double GetMaxVoc(List<PrepCut3d.Point3DVec> lines)
		{
			double minvoc=0,maxvoc=0;
			FormulaMaterial mat=new FormulaMaterial();
			for(int i=0;i<lines.Count;++i)
			{
				double tac,voc,lag;
				mat.TVL(lines[i].CutDir.Length,lines[i].Feed,out tac,out voc,out lag);
				voc=-voc*0.5;
				if(voc<minvoc)
				{
					minvoc=voc;
				}
				if(voc>maxvoc)
				{
					maxvoc=voc;
				}
			}
			return maxvoc-minvoc;
		}
		/// <summary>
		/// Uses the first and last x of the TAC table as the allowed feed range. Returns true with
		/// the first Feed or Feed2 outside it. Nodes without table data are skipped.
		/// </summary>
		private bool CheckTVLFeedWarning(PartPoly pts,out double feed)
		{
			FormulaMaterial mat=new FormulaMaterial();
			for(int i=0;i<pts.NodeCount;++i)
			{
				TVLData dat=mat.GetTVLData(pts[i].ToolDir.Length);
				if(dat==null || dat.TAC==null)
				{
					continue;
				}
				double minfeed=dat.TAC[0].x;
				double maxfeed=dat.TAC[dat.TAC.Count-1].x;
				if(pts[i].Feed<minfeed || pts[i].Feed>maxfeed)
				{
					feed=pts[i].Feed;
					return true;
				}
				if(pts[i].Feed2<minfeed || pts[i].Feed2>maxfeed)
				{
					feed=pts[i].Feed2;
					return true;
				}
			}
			feed=0;
			return false;
		}
		/// <summary>
		/// Debug drawing of a planned list: cut directions in red, TAC positions as points, and the
		/// path in colour v. The last direction is drawn at length 100 and then restored.
		/// </summary>
		private void Plot(List<PrepCut3d.Point3DVec> split,int v)
		{
			Poly2d pl2d=new Poly2d();
			for(int i=1;i<split.Count;++i)
			{
				PrepCut3d.Point3DVec prev=split[i-1];
				Arc3d arc=new Arc3d(prev.Position,prev.ArcPos,split[i].Position);
				double olen=prev.CutDir.Length;
				CadAPI.AddLine(new Line2d(prev.Position.x,prev.Position.y,prev.Position.x+prev.CutDir.x,prev.Position.y+prev.CutDir.y),CadColor.Red);
				prev.CutDir.Length=olen;
				pl2d.Add(arc.ToArc2d(0));
				if(split[i-1].TacPos)
				{
					CadAPI.AddPoint(arc.StartPoint,CadColor.Foreground);
				}
				if(i==split.Count-1)
				{
					PrepCut3d.Point3DVec lst=split[i];
					double l=lst.CutDir.Length;
					lst.CutDir.Length=100;
					CadAPI.AddLine(new Line2d(lst.Position.x,lst.Position.y,lst.Position.x+lst.CutDir.x,lst.Position.y+lst.CutDir.y),CadColor.Red);
					lst.CutDir.Length=l;
					if(split[i].TacPos)
					{
						CadAPI.AddPoint(new Point2d(lst.Position.X,lst.Position.Y),CadColor.Foreground);
					}
				}
			}
			CadAPI.AddPoly(pl2d,v);
		}
		/// <summary>
		/// Debug drawing of each arc with FEED and FEED2 stored as extended data.
		/// </summary>
		private void Plot2(List<PrepCut3d.Point3DVec> split,int v)
		{
			for(int i=1;i<split.Count;++i)
			{
				PrepCut3d.Point3DVec prev=split[i-1];
				Arc3d arc=new Arc3d(prev.Position,prev.ArcPos,split[i].Position);
				DALVEREX.Genamo.LinkListNode<Entity> en=CadAPI.AddArc(arc.ToArc2d(0),v);
				en.Data.SetXDATA("FEED",prev.Feed.ToString());
				en.Data.SetXDATA("FEED2",prev.Feed2.ToString());
			}
		}
		/// <summary>
		/// Offsets a planned list through OffsetToolpath3d4 with the cut direction reversed.
		/// Positive offsets mean tool on the left. With apply_voc, half the VOC is added per node
		/// and capped to 0.4 of the largest tool diameter once it passes half. Example: largest
		/// diameter 1.0 and offset 0.6 become 0.4. Only the first output node from each input keeps
		/// its TacPos.
		/// </summary>
		private List<PrepCut3d.Point3DVec> Offset(List<PrepCut3d.Point3DVec> lines,double radius,Compensation compensation,bool apply_voc)
		{
			Material2 mat;
			Machine2 mac;
			CamAPI.GetMatMacOrDefault(out mat,out mac);
			
			FormulaMaterial mt=new FormulaMaterial();
			
			List<Cutting5xNode> nodes=new List<Cutting5xNode>();
			for(int i=0;i<lines.Count;++i)
			{
				Cutting5xNode tmp=new Cutting5xNode(new Point3d(lines[i].Position),new Vector3d(-lines[i].CutDir),0);
				tmp.OriginalIndex=i;
				tmp.offset=(compensation==Cam2d2.Compensation.ToolOnLeft)?radius:-radius;
				if(apply_voc)
				{
					double tac,voc,lag;
					mt.TVL(lines[i].CutDir.Length,lines[i].Feed,out tac,out voc,out lag);
					voc=-voc*0.5;
					voc=(compensation==Cam2d2.Compensation.ToolOnLeft) ? voc : -voc;
					tmp.offset+=voc;
					if(Math.Abs(tmp.offset)>mac.MaxToolDiameter*0.5)
					{
						if(tmp.offset<0)
						{
							tmp.offset=-mac.MaxToolDiameter*0.4;
						}
						else
						{
							tmp.offset=mac.MaxToolDiameter*0.4;
						}
					}
				}
				nodes.Add(tmp);
			}
			List<Cutting5xNode> newones=OffsetToolpath3d4.Offset(nodes,false,false,true,false);
			List<PrepCut3d.Point3DVec> ret=new List<PrepCut3d.Point3DVec>();
			int osel=-1;
			foreach(Cutting5xNode itm in newones)
			{
				PrepCut3d.Point3DVec nt=new PrepCut3d.Point3DVec(itm.pt,-itm.CutVector,200,200);
				nt.Q=lines[itm.OriginalIndex].Q;
				if(itm.OriginalIndex!=osel)
				{
					nt.TacPos=lines[itm.OriginalIndex].TacPos;
				}
				osel=itm.OriginalIndex;
				ret.Add(nt);
			}
			return ret;
		}
		/// <summary>
		/// Writes this cut's NC commands. It builds and transforms the path, plans feeds, fixes
		/// tool and head angles, handles piercing, then writes the start command, lead-in arcs,
		/// path arcs (with loops, pauses and abrasive-off markers), lead-out arcs and a clear.
		/// maxslope returns the largest tool tilt from vertical.
		/// </summary>
		internal override void WriteLispData(StringWriter sw,int indent,Machine2 mac,Material2 mat,out double maxslope,ProcessSettings procSet,Matrix2d mtx)
		{
			int current=procSet.CurrentOperations.IndexOf(this);
			MaxFeed=0.0;
			MinFeed=Double.MaxValue;
			maxslope=0;
			Poly2d lin,lout;
			PartPoly cutpol;
			#region TVL on/off
			// TVL planning needs an AWJ machine in a non-fixed speed mode. It is off for
			// directional bevels and when the source polyline has ramping off.
			bool applyTVL=UseTVL(procSet,mac,mat);
			if(bevel==BevelMode.Directional)	// no TVL for directional
				applyTVL=false;
			if(applyTVL && !GetPoly().RampingOn)
				applyTVL=false;
			#endregion
			
			// With VOC or LAG in internal mode 2 on an unbevelled TVL cut, no radius is applied
			// here.
			double Radius=procSet.CompensationRadius;
			if((procSet.ApplyVOC || procSet.ApplyLAG)
			   && bevel==BevelMode.None && applyTVL && mac.InternalToolCompensationI==2)
			{
				Radius=0;
			}
			// Chooses who compensates. Internal mode 2 with TVL: the path stays bare and the
			// controller gets the side. Internal mode 1 with TVL: the offset is applied here and
			// the controller gets Off. External cases: the offset is applied here, and ManualComp
			// marks mode 0 or bevelled cuts. Otherwise: a bare path with the side passed to the
			// controller.
			bool IntComp=(mac.InternalToolCompensationI > 0 && bevel == BevelMode.None && applyTVL);
			bool ManualComp=false;
			Compensation crmp;
			if(IntComp)
			{
				if(mac.InternalToolCompensationI == 2)
				{
					crmp=compensation;
					cutpol=Cutting(out lin,out lout,0,0,true);
				}
				else
				{
					crmp=Cam2d2.Compensation.Off;
					cutpol=Cutting(out lin,out lout,Radius,procSet.BevelCompensationRadius,true);
				}
			}
			else if((mac.InternalToolCompensationI < 2 || bevel!=BevelMode.None) || applyTVL)
			{ //external compensation
				crmp=Cam2d2.Compensation.Off;
				cutpol=Cutting(out lin,out lout,Radius,procSet.BevelCompensationRadius,true);
				ManualComp = mac.InternalToolCompensationI==0 || bevel!=BevelMode.None;
			}
			else
			{
				crmp=compensation;
				cutpol=Cutting(out lin,out lout,0,0,true);
			}
			// The path, its tool directions (by the 3x3 part of the matrix), the leads and the
			// speedup points all move into output coordinates.
			cutpol.Transform(mtx);
			Matrix3d m3x3=new Matrix3d(mtx);
			for(int i=0;i<cutpol.NodeCount;++i)
			{
				if(cutpol[i].ToolDir!=null)
				{
					cutpol[i].ToolDir.Transform(m3x3);
				}
			}
			lin.Transform(mtx);
			lout.Transform(mtx);
			
			if(this.Speedups!=null)
			{
				foreach(Pair<Point2d,double> p in this.Speedups)
				{
					p.First.Transform(mtx);
				}
			}
			// Nothing is written for an empty path.
			if(cutpol.EdgeCount<=0)
			{
				return;
			}
			
			// The directional tilt and chamfer are read before dividing the path, which may
			// replace node data.
			Vector3d directionalTilt=new Vector3d(cutpol[0].ToolDir);
			ChamferInfo directionalInfo=cutpol[0].Chamfer;
			
			if(applyTVL==false)
			{
				// Without TVL the path is divided at 45-degree direction changes before abrasive
				// planning.
				cutpol=ToolpathDivider.DivideToolpath(this,cutpol,mac,mat,procSet,Math.PI/4,bevel);
			}

			if(cutpol.EdgeCount==0)
			{
				MessageBox.Show("Geometry error");
				return;
			}
			cutpol.Clean();
			Material2 mmaterial; Machine2 mmachine;
			CamAPI.GetMatMacOrDefault(out mmaterial, out mmachine);
			// Side used by Abrasive2 for tool vectors. When the controller does not compensate it
			// follows the travel direction (forward right, backward left), and None when the cut
			// has no compensation.
			Side attsc=(Compensation==Cam2d2.Compensation.ToolOnLeft)?Side.Left:Side.Right;
			if(crmp==Cam2d2.Compensation.Off)
			{
				if(Compensation==Cam2d2.Compensation.Off)
				{
					attsc=Side.None;
				}
				else
				{
					attsc=(length>=0)?Side.Right:Side.Left;
				}
			}
			bool attachToolsToBevelVector=crmp!=Cam2d2.Compensation.Off;
			double tak=0.0;
			double voc=0.0;
			double lag=0.0;
			// Tangential inclusion values for the non-DORROTRA2LSP start command; zero when the
			// calculation fails.
			int firstvec=FirstVectorWithTiltedTool(cutpol);
			if(!CommandProcess2.TangentialInclusion(cutpol.ToPoly(),ref tak,ref voc,ref lag,firstvec))
			{
				tak=voc=lag=0;
			}
			List<Vector3d> tacVectors;
			bool hasTACAngles=TACCalculator.GetTACVectors(this,ref cutpol,mac,mat,procSet,out tacVectors);
			//check for tool vectors that are not vertical
			bool changeZ=false;
			// Any node with a non-vertical tool sets flag 2 later.
			for(int i=0;i<cutpol.NodeCount;++i)
			{
				if(!Calc.Equals(cutpol[i].ToolDir.x,0) || !Calc.Equals(cutpol[i].ToolDir.y,0))
				{
					changeZ=true;
					break;
				}
			}
			#region leads with tvl
			// Publishes straight first and last lead edges to the static feed planner fields; they
			// are cleared again after planning.
			AddTVLLeads(lin,lout);
			#endregion
			#region Flatten LASER/OXYFUEL
			if(mac.FlattenAllArcs)
			{
				lin=lin.Flatten(Math.Max(0.001,mac.VectorizingAcc),FlattenMode.Height);
				lout=lout.Flatten(Math.Max(0.001,mac.VectorizingAcc),FlattenMode.Height);
			}
			#endregion
			#region --Abrasive feedrate calculation--
			// TVL branch: TAC and LAG need TaperMod. Without 5-axis kinematics DORROTRA2LSP
			// disables them and forces machine speed. After planning the leads are re-attached and
			// the path is divided again, twice when an edge is still shorter than MinLineLength.
			// hasTACAngles is cleared because TVL already set the tool vectors.
			if(AWJRamping)
			{ 				
				if(applyTVL)
				{
					bool applyTac=procSet.ApplyTAC && cutpol.TaperMod;
					bool applyLag=procSet.ApplyLAG && cutpol.TaperMod;
					bool applyVoc=procSet.ApplyVOC;
					bool speedmachine=mmachine.SpeedMode==SpeedMode.ByMachine;
					if(mmachine.UseDORROTRA2LSP)
					{
						if(!mmachine.Has5XKinematics)
						{
							applyTac=applyLag=false;
						}
						speedmachine=true;
					}
					double maxdia=Math.Max(procSet.CompensationRadius*2,mac.MaxToolDiameter);
					cutpol=ApplyTVL(cutpol,applyTac,applyVoc,applyLag,speedmachine,IntComp,maxdia,procSet.CompensationRadius);
					lin.Translate(new Vector2d(lin.End,cutpol.Start));
					lout.Translate(new Vector2d(lout.Start,cutpol.End));
					cutpol=ToolpathDivider.DivideToolpath(this,cutpol,mac,mat,procSet,Math.PI/4,applyTac||applyLag,bevel);
					if(ShortestSegment(cutpol)<mac.MinLineLength)
					{
						cutpol=ToolpathDivider.DivideToolpath(this,cutpol,mac,mat,procSet,Math.PI/4,applyTac||applyLag,bevel);
					}
					// Mode 0 controllers without angle interpolation get long straight edges split
					// into smaller C-axis steps.
					if(mac.InternalToolCompensationI == 0 && !mac.ControllerAngleInterpolation)
					{
						SplitLinesForLargeCAxisChange(ref cutpol);
					}
					hasTACAngles=false;
				}
				else
				{
					cutpol.Clean();
					// Non-TVL branch: Abrasive2 sets feeds and tool vectors and may update the TAC
					// vectors.
					cutpol=Abrasive2.Calculate(cutpol,attsc,attachToolsToBevelVector,mmaterial,mmachine,this.bevel,
					                           ParametricLength<0,SpeedByThickness,QualityOverride,ref tacVectors,!cutpol.RampingOn);
				}
				if(DALVEREX.DORROTRA.CoreAPI.IsShiftDown())
				{
					DebugAddCutPolyWithToolVectorsAndLoops(cutpol,tacVectors);
				}
			}
			#endregion
			// Flag 128 is set when the source polyline has ramping off.
			bool ShowTVLCmd=!cutpol.RampingOn;
			FormulaLabForm.LEADIN=null;
			FormulaLabForm.LEADOUT=null;
			// TAC vectors are capped at 10 degrees, split along straight edges, and mixed into the
			// node tool directions.
			if(hasTACAngles)
			{
				LimitToolTACAngles(tacVectors);
				SplitLinesForLargeCAxisTACChange(ref cutpol,ref tacVectors);
				TACCalculator.MixinTACVectors(mac,mat,cutpol,tacVectors,compensation);
			}
			// Caps every tool direction at the machine head's maximum tilt.
			LimitTiltAngles(cutpol);
			if(cutpol.EdgeCount > 1)
			{
				cutpol.Clean();
			}
			if(cutpol.NodeCount<=0)
			{
				return;
			}
			// Feed range over the start feed of each edge.
			for(int i=0;i<cutpol.EdgeCount;++i)
			{
				if(cutpol[i].Feed>MaxFeed)
				{
					MaxFeed=cutpol[i].Feed;
				}
				if(cutpol[i].Feed<MinFeed)
				{
					MinFeed=cutpol[i].Feed;
				}
			}
			if(bevel==BevelMode.Directional)
			{ // in case of directional, we only have one ToolDir, and we set all chamfers
			  // to the one set in the first one
				for(int i=0;i<cutpol.NodeCount;++i)
				{
					cutpol[i].Chamfer=directionalInfo;
				}
			}
			if(lin.NodeCount == 1)
			{// leadin/leadout have always two points
				lin.Add(lin[0]);
			}
			// Still fewer than two points means no lead-in at all.
			if(lin.NodeCount < 2)
			{
				throw new Exception("This is an internal error!");
			}
			// The first lead-in edge is not written as an arc. Its start and end go into the start
			// command, and nextarc gives the tangent written with it.
			Arc2d lastarc=lin.Arc(0);
			Arc2d nextarc=null;
			ChamferInfo nextchamf=null;
			ChamferInfo lastchamf=cutpol[0].Chamfer;
			if(lin.EdgeCount>=2)
			{
				nextarc=lin.Arc(1);
			}
			else if(cutpol.EdgeCount>0)
			{
				nextarc=cutpol.Arc(0);
			}
			else
			{
				nextarc=null;
			}
			int lastQuality=(int)cutpol[0].Quality;
			// -1 for clockwise contours, 1 for other contours, 0 for non-contour sources.
			int insidecut=CalcInsideCut();
			// Lead-in feed comes from the thickness table for plasma, gas and laser; other
			// machines use the first path feed.
			double leadinFeed=cutpol[0].Feed;
			if(mac.Type==MachineType.PLASMA)
			{
				leadinFeed=mat.SelectedThickness.PlasmaLeadinSpeed;
			}
			else if(mac.Type==MachineType.GAS)
			{
				leadinFeed=mat.SelectedThickness.OxyfuelLeadinSpeed;
			}
			else if(mac.Type==MachineType.LASER)
			{
				leadinFeed=mat.SelectedThickness.LaserLeadinSpeed;
			}
			PartPoint abrasiveOffNode=null;
			PartPoint cuttingOffNode=null;
			// Flying abrasive: off-delays are counted from the path end, so the lead-out time is
			// subtracted first. Example: a lead-out of 6 at Feed2 120 takes 3 seconds, so a
			// 5-second delay leaves 2. Inside cuts with internal compensation scale the delays by
			// contour radius over tool radius, treating the path as a circle: length 62.83 gives
			// radius 10, and with Radius 1 the ratio is 10/9.
			if(mac.AWJFlyingAbrasive && mac.UseDORROTRA2LSP)
			{
				double leadoutTime=lout.Length/(cutpol[cutpol.NodeCount-2].Feed2/60);
				double abrasiveDelay=mac.AWJDelayAbrasiveWaterOff-leadoutTime;
				double cuttingDelay=mac.AWJDelayAfterCutting-leadoutTime;
				if(mac.InternalToolCompensationI>0 && insidecut>=0)
				{
					double contourRadius=cutpol.Length/Math.PI*0.5;
					double toolRadius=contourRadius-Radius;
					double ratio=contourRadius/toolRadius;
					abrasiveDelay*=ratio;
					cuttingDelay*=ratio;
				}
				abrasiveDelay=Math.Max(0.0,abrasiveDelay);
				cuttingDelay=Math.Max(0.0,cuttingDelay);
				if(mac.AWJDelayAbrasiveWaterOff>0)
				{
					// Each split marks the node where abrasive or cutting stops; the path loop
					// writes NC_SCLOSE there.
					cutpol=ExperimentalPrematureAbrasiveSplit(abrasiveDelay,cutpol,out abrasiveOffNode);
				}
				if(mac.AWJDelayAfterCutting>0)
				{
					cutpol=ExperimentalPrematureAbrasiveSplit(cuttingDelay,cutpol,out cuttingOffNode);
				}
			}
			// Coordinates are written relative to the part zero point, except for DORROTRA2LSP,
			// which takes absolute values.
			double zeroX=Part.ZeroPoint.x;
			double zeroY=Part.ZeroPoint.y;
			if(mac.UseDORROTRA2LSP)
			{
				zeroX=0;
				zeroY=0;
			}
			// Flag bits: 1 tilted piercing (bevel without vertical piercing), 2 bevel or any
			// tilted tool, 16 advanced or ruled, 32 directional, 64 taper mod, 128 ramping off,
			// and 256 last cut (DORROTRA2LSP only).
			int flags;
			if(bevel==BevelMode.None || lead.VerticalPiercing)
			{
				flags=0;
			}
			else
			{
				flags=1;
			}
			if(bevel!=BevelMode.None)
			{
				flags|=2;
			}
			if(changeZ)
			{
				flags|=2;
			}
			if(bevel==BevelMode.Advanced || bevel==BevelMode.Ruled)
			{
				flags|=16;
			}
			if(bevel==BevelMode.Directional)
			{
				flags|=32;
			}
			if(cutpol.TaperMod)
			{
				flags|=64;
			}
			if(ShowTVLCmd)
			{
				flags|=128;
			}
			Vector3d zdown=-Vector3d.ZAxis;
			// maxslope is the largest tool angle from straight down over node directions and loop
			// tags, plus the directional angle for directional cuts.
			foreach(PartPoint pp in cutpol)
			{
				if(bevel==BevelMode.Directional)
				{
					pp.ToolDir=directionalTilt;
				}
				Vector3d td=pp.ToolDir;
				if(pp.loopPoly!=null)
				{
					foreach(PolyPoint2d lp in pp.loopPoly.Points)
					{
						Vector3d ltd=lp.Tag as Vector3d;
						if(ltd!=null)
						{
							maxslope=Math.Max(maxslope,ltd.Angle(zdown));
						}
					}
				}
				else if(td!=null)
				{
					maxslope=Math.Max(maxslope,td.Angle(zdown));
				}
				double slope=0;
				if(bevel==BevelMode.Directional)
				{
					slope=Math.Abs(directionalInfo.DirectionalAngle);
				}
				else if((bevel==BevelMode.Advanced || bevel==BevelMode.Ruled) && pp.ToolDir!=null)
				{
					slope=pp.ToolDir.Angle(zdown);
				}
				maxslope=Math.Max(maxslope,slope);
			}
			// Area and length of the whole source polyline are written unless the part is a void
			// part.
			Poly2d basePoly=GetPoly().ToPoly();
			Vector3d tooldir;
			if(bevel==BevelMode.Directional)
			{
				tooldir=directionalTilt;
			}
			else
			{
				tooldir=MaybeNormalizeVector(cutpol[0].ToolDir);
			}
			if(this.Speedups!=null)
			{
				foreach(Pair<Point2d,double> p in this.Speedups)
				{
					PaintSpeedup(cutpol,p.First,p.Second,mac.SpeedMaxCutting);
				}
			}
			double cutonPlaneAngle=0;
			List<double> planeAngles=new List<double>();
			if(bevel!=BevelMode.Directional)
			{
				// Works out a cut-on plane angle and one plane angle per node, filling
				// near-vertical tools from their neighbours. Directional cuts use the chamfer's
				// single angle everywhere.
				FixCAxisTilts(ref tooldir,ref cutonPlaneAngle,cutpol,planeAngles,mac.HeadMinTilt);
			}
			else
			{
				cutonPlaneAngle=cutpol[0].Chamfer.DirectionalAngle;
				for(int i=0;i<cutpol.NodeCount;++i)
				{
					planeAngles.Add(cutonPlaneAngle);
				}
			}
			// Example: tool straight down with Standoff 2 gives (0, 0, 2), so points are written 2
			// above the top surface.
			Vector3d standoff=GetStandoffDelta(tooldir);
			List<AB5XVEC> headAngles=null;
			// DORROTRA2LSP head angles come from the reversed cut directions. Directional cuts
			// copy the first angles to every node, and machines without 5-axis kinematics get zero
			// angles. When every angle is zero the major axis takes the parking angle.
			if(mac.UseDORROTRA2LSP)
			{
				List<PrepCut3d.Point3DVec> vecs=cutpol.ToPoint3DVec(bevel,QualityOverride);
				foreach(PrepCut3d.Point3DVec v in vecs)
				{
					v.CutDir=-v.CutDir;
				}
				if(mac.Has5XKinematics)
				{
					headAngles=HeadAdjustForm.Calculate(vecs,mac.GetHeadDefinition(),ToggleStart,mac.HeadPos);
					if(bevel==BevelMode.Directional)
					{
						for(int i=1;i<headAngles.Count;++i)
						{
							headAngles[i].Major=headAngles[0].Major;
							headAngles[i].Minor=headAngles[0].Minor;
						}
					}
				}
				else
				{
					headAngles=new List<AB5XVEC>();
					foreach(PrepCut3d.Point3DVec v in vecs)
					{
						headAngles.Add(new AB5XVEC());
					}
				}
				bool allZero=true;
				foreach(AB5XVEC hv in headAngles)
				{
					if(hv.Major!=0 || hv.Minor!=0)
					{
						allZero=false;
						break;
					}
				}
				if(allZero)
				{
					foreach(AB5XVEC hv in headAngles)
					{
						hv.Major=mac.HeadPrimaryParkingAngle*Calc.DegToRad;
						hv.RewindMajor=hv.Major;
					}
				}
			}
			// Drilling falls back to circular when no drilling tool exists. Drilling, stationary
			// and circular piercing fill the pre-piercing record at the lead start with standoff,
			// and the cut itself then starts as AirStart. Other types clear the record.
			PiercingType piercing=lead.Piercing;
			if(procSet.PrePiercing!=null)
			{
				procSet.PrePiercing.Attribute=this.Attribute;
				if(piercing==PiercingType.Drilling && !mac.HasDrillingTools)
					piercing=PiercingType.Circular;
				if(piercing==PiercingType.Drilling)
				{
					procSet.PrePiercing.X=lastarc.Start.x-zeroX+standoff.x;
					procSet.PrePiercing.Y=lastarc.Start.y-zeroY+standoff.y;
					procSet.PrePiercing.Z=mat.Thickness+standoff.z;
					procSet.PrePiercing.Diameter=mac.DrillDiameter;
					procSet.PrePiercing.Drill=true;
					procSet.PrePiercing.DrillDepth=mat.Thickness;
					piercing=PiercingType.AirStart;
				}
				else if(piercing==PiercingType.Stationary || piercing==PiercingType.Circular)
				{
					procSet.PrePiercing.X=lastarc.Start.x-zeroX+standoff.x;
					procSet.PrePiercing.Y=lastarc.Start.y-zeroY+standoff.y;
					procSet.PrePiercing.Z=mat.Thickness+standoff.z;
					procSet.PrePiercing.Ptype=(int)piercing;
					procSet.PrePiercing.Leadname=lead.Name;
					procSet.PrePiercing.Nodename=Name;
					procSet.PrePiercing.Cutdir=FixToolDirLength(tooldir,mat.Thickness);
					procSet.PrePiercing.Flag=flags;
					procSet.PrePiercing.Leadplane=-Vector3d.ZAxis;
					procSet.PrePiercing.CAxis=0;
					procSet.PrePiercing.ABC=headAngles!=null ? new Vector3d(headAngles[0].Major,headAngles[0].Minor,0) : null;
					procSet.PrePiercing.Drill=false;
					piercing=PiercingType.AirStart;
				}
				else
				{
					procSet.PrePiercing=null;
				}
			}
			
            // Extents of the path and both leads, written by NC_CSIZ.
            Extents2d exts = cutpol.Extents;
			exts.Append(lin.Extents);
			exts.Append(lout.Extents);
			if(mac.UseDORROTRA2LSP)
			{
				int mcstyl = 0;
				if (Part.VoidPart)
					mcstyl |= 1;
                Point3d p1=new Point3d(lastarc.Start.x-zeroX+standoff.x,lastarc.Start.y-zeroY+standoff.y,mat.Thickness+standoff.z);
				ProcessForm2.WriteCommand(sw,indent,"NC_APSPD",true,
				                          p1,null,0,
				                          new Vector3d(headAngles[0].Major,headAngles[0].Minor,0),
				                          !this.Lead.VerticalPiercing,flags);
				Point3d p2=new Point3d(lastarc.End.x-zeroX+standoff.x,lastarc.End.y-zeroY+standoff.y,mat.Thickness+standoff.z);
				// Enabled tool i sets bit i, and gaps are the spacing between consecutive tool
				// positions, enabled or not. Example: (true,0), (false,50), (true,120) give mask 5
				// and gaps [50, 70]. The returned command text is kept on the pre-piercing record.
				if(this.Tools.Count>0)
				{
					int i_roll=0;
					List<double> _gaps=new List<double>();
					List<Pair<bool,double>> tools=this.Tools;
					for(int i=0;i<tools.Count;++i)
					{
						if(tools[i].First)
						{
							i_roll|=(int)Math.Pow(2,i);
						}
						if(i>0)
						{
							_gaps.Add(tools[i].Second - tools[i-1].Second);
						}
					}
					string schk=ProcessForm2.WriteCommand(sw,indent,"NC_TPROLL",true,i_roll,_gaps,p1);
					if(procSet.PrePiercing!=null)
					{
						procSet.PrePiercing.TPToolSet=schk;
					}
				}
				ProcessForm2.WriteCommand(sw,indent,"NC_CSIZ",true,exts,mcstyl);
				// Marks the last cut of the plan with flag 256 before the start command.
				if (procSet.IsLastCut(this)) flags |= 256;
				ProcessForm2.WriteCommand(sw, indent, "NC_SPATH", true,
				                           p2, (int)this.compensation, (int)piercing, lastQuality,
				                           cutpol.Length,
				                           Part.VoidPart ? 0.0 : basePoly.Area,
				                           Part.VoidPart ? 0.0 : basePoly.Length,
				                           lead.Name, this.Name, insidecut, p1,
				                           ManualComp,
				                           leadinFeed,
				                           FixToolDirLength(tooldir,mat.Thickness),
				                           flags,
				                           maxslope, nextarc.StartTangent, -Vector3d.ZAxis,
				                           headAngles!=null ? (object)new Vector3d(headAngles[0].Major,headAngles[0].Minor,0) : 0,
				                           lin.Length,Attribute
				                          );
			}
			else
			{
				ProcessForm2.WriteCommand(sw,indent,"NC_SPATH",true,
				                           lastarc.End.x - zeroX + standoff.x,
				                           lastarc.End.y - zeroY + standoff.y,
				                           mat.Thickness + standoff.z,
				                           (int)this.compensation,
				                           (int)piercing,
				                           lastQuality,
				                           cutpol.Length,
				                           Part.VoidPart ? 0.0 : basePoly.Area,
				                           Part.VoidPart ? 0.0 : basePoly.Length,
				                           lead.Name,
				                           this.Name,
				                           tak,
				                           voc,
				                           lag,
				                           insidecut,
				                           lastarc.Start.x - zeroX + standoff.x,
				                           lastarc.Start.y - zeroY + standoff.y,
				                           mat.Thickness + standoff.z,
				                           ManualComp,
				                           leadinFeed,
				                           FixToolDirLength(tooldir,mat.Thickness),
				                           flags,
				                           maxslope,
				                           nextarc!=null ? nextarc.StartTangent : 0.0,
				                           -Vector3d.ZAxis,
				                           cutonPlaneAngle,
				                           0,
				                           null,
				                           ToggleStart ? 1 : 0,
				                           0.0,
				                           headAngles!=null ? (object)new Vector3d(headAngles[0].Major,headAngles[0].Minor,0) : 0,
				                           lin.Length,Attribute
				                          );
			}
            // Remaining lead-in edges at the lead-in feed with flag 1, using the first node's tool
            // direction and plane angle. The last one turns toward the first path edge.
            for (int i=1;i<lin.EdgeCount;++i)
			{
				if(i<lin.EdgeCount-1)
				{
					nextarc=lin.Arc(i+1);
				}
				else
				{
					nextarc=cutpol.Arc(0);
				}
				Arc2d curr=lin.Arc(i);
				tooldir=MaybeNormalizeVector(cutpol[0].ToolDir);
				standoff=GetStandoffDelta(tooldir);
				CommandProcess2.WriteArcOrLine(sw,curr,
				                               mat.Thickness+standoff.z,-zeroX+standoff.x,-zeroY+standoff.y,indent,
				                               leadinFeed,
				                               leadinFeed,1,PrepCut.TurnAngle(curr,nextarc),
				                               FixToolDirLength(tooldir,mat.Thickness),
				                               planeAngles[0],
				                               false,
				                               headAngles!=null ? (object)new Vector3d(headAngles[0].Major,headAngles[0].Minor,0) : 0,
				                               -1.0
				                              );
				lastarc=curr;
            }
            Point2d lastp=lastarc.End;
			Vector3d lastq=tooldir;

			// Slows an edge when the head cannot rotate within its travel time. Example: length 10
			// at feeds 600 and 600 is 10 per second, so 1 second. If the head needs 2 seconds, the
			// feed becomes 60*10/2 = 300.
			if(headAngles!=null && mac.UseDORROTRA2LSP && mac.ClampLinearFeed)
			{
				for(int i=1;i<cutpol.EdgeCount;++i)
				{
					double prevMajor=headAngles[i-1].Major;
					double prevMinor=headAngles[i-1].Minor;
					double nextMajor=headAngles[i].Major;
					double nextMinor=headAngles[i].Minor;
					Arc2d ca=cutpol.Arc(i-1);
					if(ca.Length<=0)
						continue;
					double a=cutpol[i-1].Feed;
					double b=cutpol[i-1].Feed2;
					double c=(a+b)*0.5/60.0;
					double d=ca.Length/c;
					double e=Math.Abs(nextMajor-prevMajor)*Calc.RadToDeg;
					double f=Math.Abs(nextMinor-prevMinor)*Calc.RadToDeg;
					double primaryTime=Calc.AccelTime(e,mac.HeadPrimaryMaxSpeed*60,mac.AxisAcceleration,true)*0.001;
					double secondaryTime=Calc.AccelTime(f,mac.HeadSecondaryMaxSpeed*60,mac.AxisAcceleration,true)*0.001;
					double bestime=Math.Max(primaryTime,secondaryTime);
					if(bestime>d)
					{
						c=60.0*ca.Length/bestime;
						cutpol[i-1].Feed=c;
						cutpol[i-1].Feed2=c;
					}
				}
			}
			//We are writing all arcs till the last point.
			double abrasiveOffTime=0;
			double cuttingOffTime=0;
			bool abrasiveOff=false;
			bool cuttingOff=false;
			// Path edges: each uses the end node's tool direction, plane angle and head angles.
			// Rewinds, abrasive and cutting close commands, and quality changes are written before
			// the edge they apply to.
			for(int i=0;i < cutpol.EdgeCount;++i)
			{
				if(headAngles!=null && headAngles[i].Rewind)
				{
					ProcessForm2.WriteCommand(sw,indent,"NC_ABCREWIND",new object[]{new Vector3d(headAngles[i].RewindMajor,headAngles[i].RewindMinor,0)});
				}
				object _daNew=headAngles!=null ? (object)new Vector3d(headAngles[i+1].Major,headAngles[i+1].Minor,0) : 0;
				int state2=0;
				// The edge starting at the abrasive-off node carries state 128.
				if(ReferenceEquals(cutpol[i],abrasiveOffNode))
				{
					state2=128;
				}
				if(ReferenceEquals(cutpol[i],abrasiveOffNode))
				{
					ProcessForm2.WriteCommand(sw,indent,"NC_SCLOSE",new object[]{3});
				}
				if(ReferenceEquals(cutpol[i],cuttingOffNode))
				{
					ProcessForm2.WriteCommand(sw,indent,"NC_SCLOSE",new object[]{4});
				}
				if(ReferenceEquals(cutpol[i],abrasiveOffNode))
				{
					abrasiveOff=true;
				}
				if(ReferenceEquals(cutpol[i],cuttingOffNode))
				{
					cuttingOff=true;
				}
				if(i<cutpol.EdgeCount-1)
				{
					nextarc=cutpol.Arc(i+1);
				}
				else
				{
					nextarc= lout.EdgeCount>0 ? lout.Arc(0) : null;
				}
				// A change of quality between edges writes NC_MUTEPIERCING with the new value.
				int ny=(int)cutpol[i].Quality;
				if(ny!=lastQuality)
				{
					lastQuality=ny;
					ProcessForm2.WriteCommand(sw,indent,"NC_MUTEPIERCING",new object[]{lastQuality});
				}
				Arc2d cArc=cutpol.Arc(i);
				if(i<cutpol.NodeCount-1)
				{
					nextchamf=cutpol[i+1].Chamfer;
				}
				else
				{
					nextchamf=lastchamf;
				}
				if(bevel==BevelMode.Directional)
				{
					tooldir=MaybeNormalizeVector(directionalTilt);
				}
				else
				{
					tooldir=MaybeNormalizeVector(cutpol[i+1].ToolDir);
				}
				standoff=GetStandoffDelta(tooldir);
				if(abrasiveOff)
				{
					double speed=(cutpol[i].Feed+cutpol[i].Feed2)*0.5/60;
					abrasiveOffTime+=cArc.Length/speed;
				}
				if(cuttingOff)
				{
					double speed=(cutpol[i].Feed+cutpol[i].Feed2)*0.5/60;
					cuttingOffTime+=cArc.Length/speed;
				}
				// Modes other than normal bevel write each edge as it is.
				if(bevel!=BevelMode.NormalBevel)
				{
					CommandProcess2.WriteArcOrLine(sw,cArc,
					                               mat.Thickness+standoff.z,-zeroX+standoff.x,-zeroY+standoff.y,indent,
					                               cutpol[i].Feed,cutpol[i].Feed2,0|state2,
					                               PrepCut.TurnAngle(cArc,nextarc),
					                               FixToolDirLength(tooldir,mat.Thickness),
					                               planeAngles[i+1],false,
					                               _daNew,-1.0
					                              );
				}
				else
				{
					Poly2d loopin=null;
					bool hasloop=false;
					// A loop polyline on the end node is written after the edge, and its first tag
					// sets the tool direction for this edge.
					if(i>=0 && i < cutpol.EdgeCount-1 && cutpol[i+1].loopPoly != null)
					{
						loopin=cutpol[i+1].loopPoly;
						hasloop=true;
					}
					if(loopin != null)
					{
						tooldir=MaybeNormalizeVector(loopin[0].Tag as Vector3d);
						standoff=GetStandoffDelta(tooldir);
					}
					// A short straight edge becomes a pause when turning the tool would sweep
					// farther than MinLineLength at thickness: distance = 2*tan(turn/2)*thickness.
					// Example: 30 degrees at thickness 10 gives about 5.36. The pause time is half
					// that distance over the feed; smaller turns are skipped.
					if(cArc.Linear && lastp.Distance(cArc.End) < mac.MinLineLength)
					{
						double dirdif=lastq.Angle(tooldir);
						double dist=2*Math.Tan(dirdif*0.5)*mat.Thickness;
						if(dist>mac.MinLineLength)
						{
							double swtime=dist/cutpol[i].Feed*0.5;
							if(mac.UseDORROTRA2LSP)
							{
								if(headAngles!=null)
								{
									ProcessForm2.WriteCommand(sw,indent,"NC_SPIERCEPAUSE",new object[]{
									                          FixToolDirLength(tooldir,mat.Thickness),
									                          swtime,
									                          _daNew,
									                          cutpol[i].Feed,
									                          0});
								}
								else
								{
									ProcessForm2.WriteCommand(sw,indent,"NC_SPIERCEPAUSE",new object[]{
									                          FixToolDirLength(tooldir,mat.Thickness),
									                          swtime,
									                          0.0,
									                          cutpol[i].Feed,
									                          0});
								}
							}
							else if(headAngles!=null)
							{
								ProcessForm2.WriteCommand(sw,indent,"NC_SPIERCEPAUSE",new object[]{
								                          FixToolDirLength(tooldir,mat.Thickness),
								                          swtime,planeAngles[i+1],
								                          _daNew,cutpol[i].Feed,0,0});
							}
							else
							{
								ProcessForm2.WriteCommand(sw,indent,"NC_SPIERCEPAUSE",new object[]{
								                          FixToolDirLength(tooldir,mat.Thickness),
								                          swtime,planeAngles[i+1],
								                          0.0,cutpol[i].Feed,0,0});
							}
							lastq=tooldir;
						}
					}
					else
					{
						// Rebuilds the arc with the zero point removed and the standoff's x and y
						// added to its ends, then writes it without a further shift.
						Arc2d correct=Arc2d.CreateCSE(new Point2d(cArc.Center.x-zeroX,cArc.Center.y-zeroY),
						                              new Point2d(cArc.Start.x-zeroX+standoff.x,cArc.Start.y-zeroY+standoff.y),
						                              new Point2d(cArc.End.x-zeroX+standoff.x,cArc.End.y-zeroY+standoff.y),
						                              cArc.Direction);
						CommandProcess2.WriteArcOrLine(sw,correct,
						                               mat.Thickness+standoff.z,0,0,indent,
						                               cutpol[i].Feed,cutpol[i].Feed2,0|state2,
						                               PrepCut.TurnAngle(cArc,nextarc),
						                               FixToolDirLength(tooldir,mat.Thickness),
						                               planeAngles[i+1],false,_daNew,-1.0
						                              );
						lastp=cArc.End;
						lastq=tooldir;
					}
					// Loop edges go to a separate writer with flag 16 and one extra indent, then
					// are written as one block.
					if(hasloop)
					{
						StringWriter lps=new StringWriter();
						lps.WriteLine();
						for(int j=0;j<loopin.EdgeCount;++j)
						{
							Arc2d carc=loopin.Arc(j);
							tooldir=MaybeNormalizeVector(new Vector3d(loopin[j+1].Tag as Vector3d));
							standoff=GetStandoffDelta(tooldir);
							CommandProcess2.WriteArcOrLine(lps,carc,
							                               mat.Thickness+standoff.z,-zeroX+standoff.x,-zeroY+standoff.y,indent+1,
							                               cutpol[i].Feed,cutpol[i].Feed,16|state2,
							                               0,
							                               FixToolDirLength(tooldir,mat.Thickness),
							                               0,false,_daNew,-1.0
							                              );
							lastp=carc.End;
							lastq=tooldir;
						}
						lps.Write(new string('\t',indent));
						sw.WriteLine(lps.ToString());
					}
				}
				lastarc=cArc;
				lastchamf=nextchamf;
			}
			// Abrasive or cutting stopping at the final node closes after the last edge.
			if(ReferenceEquals(cutpol[cutpol.NodeCount-1],abrasiveOffNode))
			{
				ProcessForm2.WriteCommand(sw,indent,"NC_SCLOSE",new object[]{3});
			}
			if(ReferenceEquals(cutpol[cutpol.NodeCount-1],cuttingOffNode))
			{
				ProcessForm2.WriteCommand(sw,indent,"NC_SCLOSE",new object[]{4});
			}
			
			// Lead-out edges at the last edge's Feed2 with flag 2, reusing the last plane angle,
			// head angles and tool direction.
			double lastPlaneAngle=planeAngles[cutpol.NodeCount-1];
			if(lout.IsLongerThan(0.001))
			{
				object idir=headAngles!=null ? (object)new Vector3d(headAngles[headAngles.Count-1].Major,headAngles[headAngles.Count-1].Minor,0) : 0;
				for(int i=0;i < lout.EdgeCount;++i)
				{
					if(i<lout.EdgeCount-1)
					{
						nextarc=lout.Arc(i+1);
					}
					else
					{
						nextarc=null;
					}
					Arc2d curr=lout.Arc(i);
					CommandProcess2.WriteArcOrLine(sw,curr,
					                               mat.Thickness+standoff.z,-zeroX+standoff.x,-zeroY+standoff.y,indent,
					                               cutpol[cutpol.NodeCount-2].Feed2,cutpol[cutpol.NodeCount-2].Feed2,2,
					                               PrepCut.TurnAngle(curr,nextarc),
					                               FixToolDirLength(tooldir,mat.Thickness),
					                               lastPlaneAngle,false,
					                               idir,-1.0
					                              );
					lastarc=curr;
				}
			}
			int clearFlag=0;
			if (mac.UseDORROTRA2LSP)
			{
				ProcessForm2.WriteCommand(sw, indent, "NC_CLEAR", true, clearFlag, new Point3d(0, 0, 0));
			}
			else
			{
				ProcessForm2.WriteCommand(sw, indent, "NC_CLEAR", true, clearFlag, 0, 0, 0);
			}
		}
		/// <summary>
		/// Spaces tool positions. Tools up to the first enabled one sit at index times
		/// ToolMinDistance. Between two enabled tools, the ones in between are spread evenly. Tools
		/// after the last enabled one are ToolMinDistance apart. Example: min 50 with enabled tools
		/// at indexes 1 and 3 (position 200) gives 0, 50, 125, 200, 250. The new list holds the
		/// same Pair objects, so the caller's values change too.
		/// </summary>
		private List<Pair<bool,double> > SpaceEqual(List<Pair<bool,double> > tools)
		{
			Material2 mat;
			Machine2 mac;
			CamAPI.GetMatMacOrDefault(out mat,out mac);
			
			
			double ctoolmdist=mac.ToolMinDistance;
			
			List<Pair<bool,double> > tools2=new List<Pair<bool,double> >();
			foreach(Pair<bool,double> it in tools)
			{
				tools2.Add(it);
			}
			
			int k_pins=-1;
			for(int i_rolli_4=0;i_rolli_4<tools2.Count;++i_rolli_4)
			{
				if(tools2[i_rolli_4].First)
				{
					if(k_pins>=0)
					{
						double rolls=(tools2[i_rolli_4].Second-tools2[k_pins].Second)/(i_rolli_4-k_pins);
						for(int i_rolli_23=k_pins+1;i_rolli_23<i_rolli_4;++i_rolli_23)
						{
							tools2[i_rolli_23].Second=tools2[i_rolli_23-1].Second+rolls;
						}
					}
					else
					{
						for(int i_rolli_23=0;i_rolli_23<=i_rolli_4;++i_rolli_23)
						{
							tools2[i_rolli_23].Second=i_rolli_23*ctoolmdist;
						}
					}
					k_pins=i_rolli_4;
				}
			}
			for(int first=k_pins+1;first<tools2.Count;++first)
			{
				tools2[first].Second=tools2[first-1].Second+ctoolmdist;
			}
			return tools2;
		}
		#region Tool operations
		/// <summary>
		/// A tool tilted past HeadMaxTilt is rebuilt as a unit vector at exactly that tilt, keeping
		/// its horizontal direction.
		/// </summary>
		private void LimitTiltAngles(PartPoly cutpol)
		{
			Material2 tncimat;
			Machine2 tncimac;
			CamAPI.GetMatMacOrDefault(out tncimat,out tncimac);
			double maxtiltangle=tncimac.HeadMaxTilt*Calc.DegToRad;
			double sin30=Math.Sin(maxtiltangle);
			double cos30=-Math.Cos(maxtiltangle);
			for(int i=0;i<cutpol.NodeCount;++i)
			{
				Vector3d td=cutpol[i].ToolDir;
				if(td==null)
				{
					continue;
				}
				double ang=td.Angle(-Vector3d.ZAxis);
				if(ang>maxtiltangle)
				{
					double an=Point2d.Origo.Angle(new Point2d(td.x,td.y));
					td=new Vector3d(Math.Cos(an)*sin30,Math.Sin(an)*sin30,cos30);
					cutpol[i].ToolDir=td;
				}
			}
			
		}
		/// <summary>
		/// Largest |v2^2-v1^2|/(2*length) over edges, with feeds divided by 60 to get per-second
		/// speeds.
		/// </summary>
		private double MaxAccDec(PartPoly pl)
		{
			double acc=0.0;
			for(int i=0;i<pl.EdgeCount;++i)
			{
				double f2=pl[i].Feed/60;
				double f1=pl[i].Feed2/60;
				double len=pl.Arc(i).Length;
				double accelerat=(f2*f2-f1*f1)/(2*len);
				accelerat=Math.Abs(accelerat);
				if(accelerat>acc)
					acc=accelerat;
			}
			return acc;
		}
		/// <summary>
		/// Makes the feed profile meet an acceleration limit. First, adjoining feeds are set to
		/// their minimum. acc is then scaled to per-minute-squared units. A backward pass caps each
		/// start feed so it can slow to its end feed over the edge, and a forward pass caps each
		/// end feed likewise. Example: acc 100 becomes 360000, so an end feed of 600 over length 1
		/// allows a start feed of about 1039.
		/// </summary>
		public static void RebalanceFeeds(PartPoly pl,double acc)
		{
			for(int i=0;i<pl.NodeCount;++i)
			{
				if(i>0)
				{
					double f=Math.Min(pl[i-1].Feed2,pl[i].Feed);
					pl[i-1].Feed2=f;
					pl[i].Feed=f;
				}
			}
			acc*=60*60;
			for(int i=pl.NodeCount-1;i>=0;--i)
			{
				PartPoint pp=pl[i];
				pp.Feed=Math.Min(pp.Feed,Math.Sqrt(pp.Feed2*pp.Feed2+2*acc*pl.Arc(i).Length));
				if(i>0)
				{
					pp.Feed=Math.Min(pp.Feed,pl[i-1].Feed2);
					pl[i-1].Feed2=pp.Feed;
				}
			}
			for(int i=0;i<pl.NodeCount;++i)
			{
				PartPoint pp=pl[i];
				pp.Feed2=Math.Min(pp.Feed2,Math.Sqrt(pp.Feed*pp.Feed+2*acc*pl.Arc(i).Length));
				if(i<pl.NodeCount-1)
				{
					pp.Feed2=Math.Min(pp.Feed2,pl[i+1].Feed);
					pl[i+1].Feed=pp.Feed2;
				}
			}
		}
		#endregion
		#region Tool operations
		/// <summary>
		/// Only a straight last lead-in edge and a straight first lead-out edge are published to
		/// the feed planner; curved ones leave the fields null.
		/// </summary>
		private void AddTVLLeads(Poly2d lin,Poly2d lout)
		{
			FormulaLabForm.LEADIN=null;
			FormulaLabForm.LEADOUT=null;
			if(lin!=null && lin.EdgeCount>0)
			{
				Arc2d lina=lin.Arc(lin.EdgeCount-1);
				Point3d pt1=new Point3d(lina.Start.x,lina.Start.y,0);
				Point3d pt2=new Point3d(lina.MidPoint.x,lina.MidPoint.y,0);
				Point3d pt3=new Point3d(lina.End.x,lina.End.y,0);
				NCSeg3D seg=new NCSeg3D{Arc=new Arc3d(pt1,pt2,pt3)};
				if(lina.Linear)
				{
					FormulaLabForm.LEADIN=seg;
				}
			}
			if(lout!=null && lout.EdgeCount>0)
			{
				Arc2d lina=lout.Arc(0);
				Point3d pt1=new Point3d(lina.Start.x,lina.Start.y,0);
				Point3d pt2=new Point3d(lina.MidPoint.x,lina.MidPoint.y,0);
				Point3d pt3=new Point3d(lina.End.x,lina.End.y,0);
				NCSeg3D seg=new NCSeg3D{Arc=new Arc3d(pt1,pt2,pt3)};
				if(lina.Linear)
				{
					FormulaLabForm.LEADOUT=seg;
				}
			}
		}
		/// <summary>
		/// Debug drawing of each edge as an entity with feed data, plus tool direction lines at
		/// both ends.
		/// </summary>
		private void PlotPoints(PartPoly sr,int v)
		{
			Poly2d pl=new Poly2d();
			for(int i=1;i<sr.NodeCount;++i)
			{
				Arc3d arc=new Arc3d(new Arc2d(sr.Arc(i-1)),0);
				Point2d lstp=new Point2d(arc.StartPoint.x,arc.StartPoint.y);
				Point2d mid=new Point2d(arc.MidPoint.x,arc.MidPoint.y);
				Point2d end=new Point2d(arc.EndPoint.x,arc.EndPoint.y);
				EntityArc ea=new EntityArc(arc.ToArc2d(0));
				ea.SetXDATA("FEED",sr[i-1].Feed.ToString());
				ea.SetXDATA("FEED2",sr[i-1].Feed2.ToString());
				ea.Color=v;
				CoreAPI.AddEntity(CoreAPI.CurrentDrawing,ea);
				pl.Add(Arc2d.Create3p(lstp,mid,end));
				CadAPI.AddLine(new Line2d(lstp,lstp+new Vector2d(sr[i-1].ToolDir.x,sr[i-1].ToolDir.y)),CadColor.Yellow);
				CadAPI.AddLine(new Line2d(end,end+new Vector2d(sr[i].ToolDir.x,sr[i].ToolDir.y)),CadColor.Yellow);
			}
		}
		/// <summary>
		/// Shows a message for each node whose start feed differs from the previous end feed.
		/// </summary>
		private void ValidateFeeds(PartPoly cutpol)
		{
			for(int i=1;i<cutpol.NodeCount;++i)
			{
				if(!Calc.Equals(cutpol[i].Feed,cutpol[i-1].Feed2))
				{
					MessageBox.Show("Feed Failture");
				}
			}
		}
		/// <summary>
		/// Point on the corner bisector at the offset distance divided by the cosine of half the
		/// angle between the neighbour tangents. Example: with 90 degrees between them and distance
		/// 1 it lies 1.414 from the node.
		/// </summary>
		private Point2d GetOffsetBisectorPoint(PartPoly pl,int i,double signedDist)
		{
			Arc2d prev=pl.Arc(i-1);
			Arc2d curr=pl.Arc(i);
			Vector2d prevTangent=Vector2d.CreateFromAngle(-prev.EndTangent);
			Vector2d currTangent=Vector2d.CreateFromAngle(curr.StartTangent);
			Point2d bisectorPoint=Calc.Bisect(pl[i],pl[i]+prevTangent,pl[i]+currTangent);
			Vector2d trueOffsetVector=new Vector2d(pl[i],bisectorPoint);
			double angleCos=Math.Cos(prevTangent.DifferentialAngle(currTangent)*0.5);
			trueOffsetVector.Length=Math.Abs(signedDist)/angleCos;
			return pl[i]+trueOffsetVector;
		}
		#endregion
		
		/// <summary>
		/// True only for AWJ machines that are in neither fixed-speed nor spark speed mode.
		/// </summary>
		public static bool UseTVL(ProcessSettings procSet,Machine2 mac, Material2 mat)
		{
			if(mac.SpeedMode==SpeedMode.FixedSpeed || mac.SpeedMode == SpeedMode.BySpark || mac.Type != MachineType.AWJ)
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// From the point nearest pt, inserts nodes over a parameter span of length/len and sets
		/// every feed between them to feed. Example: length 20 on a 200-long path spans 0.1.
		/// Nothing changes when either insertion fails.
		/// </summary>
		private void PaintSpeedup(PartPoly pl,Point2d pt,double length,double feed)
		{
			Point2d clp=pl.ClosestPoint(pt);
			double len=pl.Length;
			double srt=pl.Param(clp);
			double current=srt+length/len;
			int i=pl.InsertNode(srt);
			int j=pl.InsertNode(current);
			if(i>=0 && j>= 0)
			{
				for(int k=i;k<j;++k)
				{
					pl[k].Feed= pl[k].Feed2 = feed;
				}
			}
		}
		/// <summary>
		/// Toolpath direction scaled so that its vertical
		/// component equals the thickness.
		/// </summary>
		/// <param name="dir"></param>
		/// <param name="thickness"></param>
		/// <returns></returns>
		private Vector3d FixToolDirLength(Vector3d dir,double thickness)
		{
			double z=Math.Cos(dir.Angle(-Vector3d.ZAxis));
			if(Math.Abs(z)<0.000001)
			{
				return dir;
			}
			Vector3d ret=new Vector3d(dir);
			ret.Length=thickness/z;
			return ret;
		}
		/// <summary>
		/// Finds where abrasive should stop, delay seconds before the path end. Edge times use the
		/// mean of Feed and Feed2 per second. Example: edges of 2 and 3 seconds with delay 1 leave
		/// 4 seconds, so the split falls at (4-2)/3 = 0.667 of the second edge. A delay under 0.01
		/// marks the last node; a path shorter than the delay marks nothing.
		/// </summary>
		private PartPoly ExperimentalPrematureAbrasiveSplit(double delay,PartPoly cutpol,out PartPoint abrasiveOffNode)
		{
			abrasiveOffNode=null;
			if(delay<0.01)
			{
				abrasiveOffNode=cutpol[cutpol.NodeCount-1];
				return cutpol;
			}
			double total=0;
			for(int i=0;i<cutpol.EdgeCount;++i)
			{
				double speed=(cutpol[i].Feed+cutpol[i].Feed2)*0.5/60;
				double time=cutpol.Arc(i).Length/speed;
				total+=time;
			}
			double timeleft=total-delay;
			if(timeleft<0.01)
			{
				abrasiveOffNode=null;
				return cutpol;
			}
			PartPoly ret=new PartPoly(cutpol,false);
			double total2=0;
			for(int i=0;i<cutpol.EdgeCount;++i)
			{
				double speed=(cutpol[i].Feed+cutpol[i].Feed2)*0.5/60;
				double time=cutpol.Arc(i).Length/speed;
				ret.AddRaw(cutpol[i]);
				if((total2+time)>=timeleft && abrasiveOffNode==null)
				{
					Arc2d newarcnow=cutpol.Arc(i);
					double nt=Calc.Map(timeleft,total2,total2+time,0,1);
					Arc2d first,second;
					newarcnow.Split(nt,out first,out second);
					// Both pieces longer than 0.01: a new node is inserted with interpolated
					// position, tool direction and feed. Otherwise the nearer existing node is
					// marked.
					if(first.Length>0.01 && second.Length>0.01)
					{
						ret[ret.NodeCount-1].Bulge=first.Bulge;
						PartPoint zx=new PartPoint(cutpol[i]);
						zx.loopPoly=null;
						zx.x=second.Start.X;
						zx.y=second.Start.Y;
						zx.Bulge=second.Bulge;
						zx.ToolDir=newarcnow.InterpolateVectors(cutpol[i].ToolDir,cutpol[i+1].ToolDir,nt,false,false);
						double feed=Calc.Interpolate(cutpol[i].Feed,cutpol[i].Feed2,nt);
						zx.Feed=feed;
						zx.Feed2=ret[ret.NodeCount-1].Feed2;
						ret[ret.NodeCount-1].Feed2=feed;
						ret.AddRaw(zx);
						abrasiveOffNode=zx;
					}
					else if(first.Length<second.Length)
					{
						abrasiveOffNode=cutpol[i];
					}
					else
					{
						abrasiveOffNode=cutpol[i+1];
					}
				}
				total2+=time;
			}
			PartPoint zxc=cutpol[cutpol.NodeCount-1];
			ret.AddRaw(zxc);
			return ret;
		}
		/// <summary>
		/// Time from node n to the path end, with edge speed taken as the mean of its two feeds.
		/// </summary>
		private double CheckTime(PartPoly pl,PartPoint n)
		{
			double total=0;
			bool fail=false;
			for(int i=0;i<pl.EdgeCount;++i)
			{
				if(pl[i]==n)
				{
					fail=true;
				}
				if(fail)
				{
					double speed=(pl[i].Feed + pl[i].Feed2)*0.5/60;
					total+=pl.Arc(i).Length/speed;
				}
			}
			return total;
		}
		/// <summary>
		/// Shift for the standoff: along the tool direction, negated, so a downward tool lifts the
		/// point. Without a usable direction it is Standoff straight up.
		/// </summary>
		private Vector3d GetStandoffDelta(Vector3d tooldir)
		{
			Vector3d ret;
			if(tooldir != null && tooldir.TryGetNormalized(out ret))
			{
				ret*=-Standoff;
				return ret;
			}
			return new Vector3d(0,0,Standoff);
		}
		/// <summary>
		/// Splits straight edges whose horizontal tool direction turns by 12.5 degrees or more into
		/// floor(angle/12.5)+1 equal parts. Tool directions and feeds are interpolated along the
		/// edge. Example: 30 degrees gives 2 new nodes at 1/3 and 2/3. Arcs and edges not allowed
		/// to split are copied unchanged.
		/// </summary>
		private void SplitLinesForLargeCAxisChange(ref PartPoly cutpol)
		{
			PartPoly np=new PartPoly();
			for(int i=0;i<cutpol.NodeCount-1;++i)
			{
				Arc2d ca=cutpol.Arc(i);
				if(!ca.Linear || !cutpol[i].AllowSplit)
				{
					np.Add(cutpol[i]);
				}
				else
				{
					Vector3d tda=cutpol[i].ToolDir;
					Vector3d tdb=cutpol[i+1].ToolDir;
					double angdiff=new Vector2d(tda.x,tda.y).SmallestAngle(new Vector2d(tdb.x,tdb.y));
					const double MAX_STEP_ANGLE=12.5 * Calc.DegToRad;
					double splits=Math.Floor(angdiff/MAX_STEP_ANGLE);
					np.Add(cutpol[i]);
					if(splits>=0.99)
					{
						double mid=1.0/(splits+1);
						double ti=mid;
						for(int j=0;j<splits;++j)
						{
							Point2d p=ca.Eval(ti);
							PartPoint pp=new PartPoint(cutpol[i]);
							pp.loopPoly=null;
							pp.x=p.x;
							pp.y=p.y;
							pp.Bulge=0;
							pp.Feed=Calc.Map(ti,0,1,cutpol[i].Feed,cutpol[i].Feed2);
							pp.Feed2=Calc.Map(ti+mid,0,1,cutpol[i].Feed,cutpol[i].Feed2);
							pp.ToolDir=tda.Interpolate(tdb,ti);
							if(j==0)
							{
								np[np.NodeCount-1].Feed2=pp.Feed;
							}
							np.Add(pp);
							ti+=mid;
						}
					}
					
				}
			}
			np.Add(cutpol[cutpol.NodeCount-1]);
			np.ContourFlags=cutpol.ContourFlags;
			cutpol=np;
		}
		
		/// <summary>
		/// Same split as above, driven by the turn of the TAC vectors instead, with TAC vectors
		/// interpolated so both lists stay in step node by node.
		/// </summary>
		private void SplitLinesForLargeCAxisTACChange(ref PartPoly cutpol,ref List<Vector3d> tacVectors)
		{
			PartPoly np=new PartPoly();
			List<Vector3d> tacsplit=new List<Vector3d>();
			for(int i=0;i<cutpol.NodeCount-1;++i)
			{
				Arc2d ca=cutpol.Arc(i);
				if(!ca.Linear)
				{
					np.Add(cutpol[i]);
					tacsplit.Add(tacVectors[i]);
				}
				else
				{
					Vector3d tda=cutpol[i].ToolDir;
					Vector3d tdb=cutpol[i+1].ToolDir;
					Vector3d tacdira=tacVectors[i];
					Vector3d tacdirb=tacVectors[i+1];
					double angdiff=new Vector2d(tacdira.x,tacdira.y).SmallestAngle(new Vector2d(tacdirb.x,tacdirb.y));
					const double MAX_STEP_ANGLE=12.5 * Calc.DegToRad;
					double splits=Math.Floor(angdiff/MAX_STEP_ANGLE);
					np.Add(cutpol[i]);
					tacsplit.Add(tacdira);
					if(splits>=0.99)
					{
						double mid=1.0/(splits+1);
						double ti=mid;
						for(int j=0;j<splits;++j)
						{
							Point2d p=ca.Eval(ti);
							PartPoint pp=new PartPoint(cutpol[i]);
							pp.loopPoly=null;
							pp.x=p.x;
							pp.y=p.y;
							pp.Bulge=0;
							pp.ToolDir=tda.Interpolate(tdb,ti);
							pp.Feed=Calc.Map(ti,0,1,cutpol[i].Feed,cutpol[i].Feed2);
							pp.Feed2=Calc.Map(ti+mid,0,1,cutpol[i].Feed,cutpol[i].Feed2);
							if(j==0)
							{
								np[np.NodeCount-1].Feed2=pp.Feed;
							}
							np.Add(pp);
							tacsplit.Add(InterpolateTACVectors(tacdira,tacdirb,ti));
							ti+=mid;
						}
					}
					
				}
			}
			np.Add(cutpol[cutpol.NodeCount-1]);
			tacsplit.Add(tacVectors[tacVectors.Count-1]);
			np.ContourFlags=cutpol.ContourFlags;
			cutpol=np;
			tacVectors=tacsplit;
		}
		/// <summary>
		/// x, y and length are interpolated linearly, and z is the positive remainder that keeps
		/// that length.
		/// </summary>
		private Vector3d InterpolateTACVectors(Vector3d v1,Vector3d v2,double t)
		{
			double r=Calc.Interpolate(v1.x,v2.x,t);
			double s=Calc.Interpolate(v1.y,v2.y,t);
			double d=Calc.Interpolate(v1.Length,v2.Length,t);
			double tt=Math.Sqrt(d*d-r*r-s*s);
			return new Vector3d(r,s,tt);
		}
		/// <summary>
		/// Works out a plane angle for each node. Tools within the limit (clamped to 0.01 to 2
		/// degrees) of vertical have no clear direction. data[0] is the cut-on direction and
		/// data[i+1] is node i. If no direction is usable, every angle is 0.
		/// </summary>
		internal static void FixCAxisTilts(ref Vector3d cutonToolDir, ref double cutonPlanAngle, PartPoly cutpol, List<double> cutpolPlaneAngles, double limitDegrees)
		{
			limitDegrees=Calc.Clamp(limitDegrees,0.01,2.0);
			double limitAngle=limitDegrees.ToRadians();
			Vector3d zu=Vector3d.ZAxis;
			Vector3d zd=-Vector3d.ZAxis;
			List<CAxisTiltFixData> data=new List<CAxisTiltFixData>();
			double distFromLast=0;
			bool atleastonevalid=false;
			// A near-vertical tool is left null and filled from its neighbours later.
			if((cutonToolDir.Angle(zu)<limitAngle)||(cutonToolDir.Angle(zd)<limitAngle))
				data.Add(new CAxisTiltFixData(null,distFromLast));
			else
			{
				data.Add(new CAxisTiltFixData(cutonToolDir,distFromLast));
				atleastonevalid=true;
			}
			double iterationlen=0;
			for(int i=0;i<cutpol.NodeCount;++i)
			{
				PartPoint pp=cutpol[i];
				Arc2d currentarc;
				if(cutpol.EdgeCount>0)
					currentarc=cutpol.Arc(i);
				else
					currentarc=new Arc2d(cutpol[0],cutpol[0],0);
				if((pp.ToolDir.Angle(zu)<limitAngle)||(pp.ToolDir.Angle(zd)<limitAngle))
				{
					data.Add(new CAxisTiltFixData(null,iterationlen));
					iterationlen+=currentarc.Length;
				}
				else
				{
					atleastonevalid=true;
					distFromLast+=currentarc.Length;
					data.Add(new CAxisTiltFixData(pp.ToolDir??-Vector3d.ZAxis,0));
					for(int j=i;j>=0;--j)
					{
						if(data[j].ToolVector!=null || data[j].SpanLength>=0)
							break;
						data[j].SpanLength=iterationlen;
					}
					iterationlen=currentarc.Length;
				}
			}
			if(!atleastonevalid)
			{
				cutonPlanAngle=0;
				for(int i=0;i<cutpol.NodeCount;++i)
					cutpolPlaneAngles.Add(0);
				return;
			}
			Vector3d lastValid=null;
			bool fvalid=true;
			// Each entry gets the next and previous usable direction. Entries before the first
			// usable one, or after the last, copy the nearest one.
			for(int i=data.Count-1;i>=0;--i)
			{
				if(data[i].ToolVector!=null)
				{
					lastValid=data[i].ToolVector;
					if(fvalid)
					{
						fvalid=false;
						for(int j=i;j<data.Count;++j)
							data[j].NextValid=data[i].ToolVector;
					}
				}
				data[i].NextValid=lastValid;
			}
			Vector3d prevValid=null;
			fvalid=true;
			for(int i=0;i<data.Count;++i)
			{
				if(data[i].ToolVector!=null)
				{
					prevValid=data[i].ToolVector;
					if(fvalid)
					{
						fvalid=false;
						for(int j=i;j>=0;--j)
							data[j].PrevValid=data[i].ToolVector;
					}
				}
				data[i].PrevValid=prevValid;
			}
			
			// A filled direction turns from the previous usable one toward the next by the shorter
			// angle, in proportion to distance. Opposite directions (both ways within 0.1 degree)
			// do not turn. z is interpolated, and the horizontal length -z*tan(limit) gives a tilt
			// of exactly the limit.
			for(int i=0;i<data.Count;++i)
			{
				if(data[i].ToolVector!=null)
					continue;
				Vector2d prev=new Vector2d(data[i].PrevValid.x,data[i].PrevValid.y);
				Vector2d next=new Vector2d(data[i].NextValid.x,data[i].NextValid.y);
				
				double ao=prev.AngleCCW(next);
				double a2=prev.AngleCW(next);
				double av=(ao<a2)?ao:-a2;
				if(Calc.Equals(ao,a2,(0.1).ToRadians()))
				{
					av=0;
				}
				double localProg=data[i].DistFromLast/data[i].SpanLength;
				double slope=prev.Angle+av*localProg;
				
				double slope_prime=data[i].PrevValid.z+((data[i].NextValid-data[i].PrevValid)*localProg).z;
				
				double zsp=-slope_prime*Math.Tan(limitAngle);
				
				Vector2d slp=Vector2d.CreateFromAngleAndLength(slope,zsp);
				
				data[i].ToolVector=new Vector3d(slp.x,slp.y,slope_prime);
				if(data[i].ToolVector.Length<0.000001)
					data[i].ToolVector.z=-0.01;
			}
			cutonPlanAngle=new Vector2d(data[0].ToolVector.x,data[0].ToolVector.y).Angle;
			for(int i=0;i<cutpol.NodeCount;++i)
			{
				cutpolPlaneAngles.Add(new Vector2d(data[i+1].ToolVector.x,data[i+1].ToolVector.y).Angle);
			}
		}
		/// <summary>
		/// Variant that interpolates plane angles by each node's normalized distance along the path
		/// between the nearest usable nodes, using the signed angle between their horizontal
		/// directions.
		/// </summary>
		internal static void FixCAxisTiltsNew(ref Vector3d cutonToolDir, ref double cutonPlanAngle, PartPoly cutpol,
		                                      List<double> cutpolPlaneAngles, double limitDegrees)
		{
			limitDegrees = Calc.Clamp(limitDegrees, 0.01, 2.0);
			double limitAngle = limitDegrees.ToRadians();
			Vector3d zd = -Vector3d.ZAxis;
			
			double totalLength = cutpol.Length;
			if(totalLength < 1e-6)
				totalLength = 1e-6;
			
			int nodeCount = cutpol.NodeCount;
			var fixCAxisRotData = new FixCAxisRotData[nodeCount];
			double distFromLast = 0;
			
			int firstValidNodeIndex = -1;
			#region compute t and isValid
			for(int i = 0; i < nodeCount; i++)
			{
				var rotData = new FixCAxisRotData();
				rotData.IsValid = cutpol[i].ToolDir.Angle(zd) >= limitAngle;
				rotData.T = distFromLast / totalLength;
				distFromLast += cutpol.Arc(i).Length;
				if(rotData.IsValid && firstValidNodeIndex == -1)
					firstValidNodeIndex = i;
				fixCAxisRotData[i] = rotData;
			}
			#endregion
			#region compute prevValid
			int currentValidNodeIndex = firstValidNodeIndex;
			for(int i = 0; i < nodeCount; i++)
			{
				var rotData = fixCAxisRotData[i];
				if(rotData.IsValid)
				{
					currentValidNodeIndex = i; 
				}
				rotData.prevValid = currentValidNodeIndex;
			}
			#endregion
			#region compute nextValid
			for(int i = nodeCount - 1; i >= 0; i--)
			{
				var rotData = fixCAxisRotData[i];
				if(rotData.IsValid)
				{
					currentValidNodeIndex = i; 
				}
				rotData.nextValid = currentValidNodeIndex;
			}
			#endregion
			#region fill rotation data
			for(int i = 0; i < nodeCount; i++)
			{
				var rotData = fixCAxisRotData[i];
				if(rotData.IsValid)
				{
					//copy data
					var normal = cutpol[i].ToolDir;
					cutpolPlaneAngles.Add(new Vector2d(normal.x, normal.y).Angle);
				}
				else
				{
					var prevValidTiltData = cutpol[rotData.prevValid].ToolDir;
					var nextValidTiltData = cutpol[rotData.nextValid].ToolDir;
					var prevValid = new Vector2d(prevValidTiltData.x, prevValidTiltData.y);
					var nextValid = new Vector2d(nextValidTiltData.x, nextValidTiltData.y);

					double prevValidT = fixCAxisRotData[rotData.prevValid].T;
					double nextValidT = fixCAxisRotData[rotData.nextValid].T;

					double t = Calc.Map(rotData.T, prevValidT, nextValidT, 0, 1);
					double angleDif = prevValid.DifferentialAngle(nextValid);
					cutpolPlaneAngles.Add(cutpolPlaneAngles[rotData.prevValid] + angleDif * t);
				}
			}
			#endregion
		}
		/// <summary>
		/// Per-node data for FixCAxisTiltsNew: usability, normalized position T, and indexes of the
		/// nearest usable nodes.
		/// </summary>
		private class FixCAxisRotData
		{
			public bool IsValid;
			public double T;
			public int nextValid, prevValid;
			public override string ToString()
			{
				return string.Format(CultureInfo.InvariantCulture, "IsValid: {0}, T: {1}, nextValid: {2}, prevValid: {3}", IsValid, T, nextValid, prevValid);
			}
		}
		/// <summary>
		/// Per-entry data for FixCAxisTilts. SpanLength stays -1 until a later usable node fills
		/// it. A null ToolVector marks an entry still to be filled.
		/// </summary>
		private class CAxisTiltFixData
		{
			public double SpanLength=-1;
			public Vector3d PrevValid;
			public Vector3d NextValid;
			public Vector3d ToolVector;
			public double DistFromLast;
			public CAxisTiltFixData(Vector3d tooldir,double distFormLast)
			{
				DistFromLast=distFormLast;
				ToolVector=tooldir;
			}
			public override string ToString()
			{
				if(ToolVector==null)
				{
					return "TO CALC";
				}
				return ToolVector.ToString();
			}
		}
		/// <summary>
		/// Debug drawing of the path, node tool directions (or circles where missing) and loop tool
		/// directions.
		/// </summary>
		private void DebugAddCutPolyWithToolVectorsAndLoops(PartPoly cutpol,List<Vector3d> tacVectors)
		{
			CadAPI.AddPoly(cutpol.ToPoly(),CadColor.Cyan);
			for(int i=0;i<cutpol.NodeCount;++i)
			{
				Vector3d td=new Vector3d(cutpol[i].ToolDir);
				if(td==null)
				{
					CadAPI.AddCircle(new Circle2d(cutpol[i].x,cutpol[i].y,1),CadColor.Foreground);
				}
				else
				{
					CadAPI.AddLine(new Line2d(cutpol[i].x,cutpol[i].y,cutpol[i].x+td.x,cutpol[i].y+td.y),CadColor.Foreground);
				}
				if(cutpol[i].loopPoly!=null)
				{
					CadAPI.AddPoly(cutpol[i].loopPoly,CadColor.Blue);
					for(int j=0;j<cutpol[i].loopPoly.NodeCount;++j)
					{
						PolyPoint2d pp=cutpol[i].loopPoly[j];
						td=pp.Tag as Vector3d;
						if(td==null)
						{
							CadAPI.AddCircle(new Circle2d(pp.x,pp.y,1),8);
						}
						else
						{
							CadAPI.AddLine(new Line2d(pp.x,pp.y,pp.x+td.x,pp.y+td.y),CadColor.Magenta);
						}
					}
				}
			}
		}
		/// <summary>
		/// Debug drawing of each edge with the tool directions at its ends.
		/// </summary>
		private void DebugPlotPolyWithVectors(PartPoly cutpol,int col)
		{
			for(int i=0;i<cutpol.EdgeCount;++i)
			{
				Arc2d ca=cutpol.Arc(i);
				CadAPI.AddArc(ca,col);
				Vector3d va=cutpol[i].ToolDir;
				Vector3d vb=cutpol[i+1].ToolDir;
				Point2d pa=new Point2d(ca.Start.x+va.x,ca.Start.y+va.y);
				Point2d pb=new Point2d(ca.End.x+vb.x,ca.End.y+vb.y);
				CadAPI.AddLine(ca.Start,pa,col);
				CadAPI.AddLine(ca.End,pb,col);
			}
		}
		#region waterjet
		/// <summary>
		/// Shifts nodes sideways by an amount that grows as the feed falls from the Rough feed to
		/// the XFine feed: factor 1-(feed-min)/(max-min). Example: min 100, max 500 and feed 200
		/// give 0.75. End nodes move along the offset end edges. Inner nodes move along the
		/// bisector, using the offset corner distance unless the sine of the angle between the
		/// edges is 0.087 or less. The leads follow the ends.
		/// </summary>
		private PartPoly ComputeVOC(PartPoly cutpol,Material2 _mat,Machine2 _mac,ref Poly2d leadin,ref Poly2d leadout,
		                            Compensation compensation)
		{
			if(compensation==Cam2d2.Compensation.Off)
			{
				return cutpol;
			}
			bool plot=false;
			PartPoly vp=new PartPoly(cutpol,true);
			double maxspd=_mat.HighFeed(_mac,Quality.Rough);
			double minspd=_mat.HighFeed(_mac,Quality.XFine);
			double maxcut=_mat.SelectedThickness.AWJDynOff(_mac);
			double sign=compensation==Cam2d2.Compensation.ToolOnRight ? -1 : 1;
			double tm=1.0-(cutpol[0].Feed-minspd)/(maxspd-minspd);
			Arc2d tmarc=cutpol.Arc(0).Offset(-maxcut*tm*sign);
			vp[0].x=tmarc.Start.X;
			vp[0].y=tmarc.Start.Y;
			tmarc=cutpol.Arc(cutpol.EdgeCount-1).Offset(-maxcut*tm*sign);
			vp[cutpol.NodeCount-1].x=tmarc.End.X;
			vp[cutpol.NodeCount-1].y=tmarc.End.Y;
			leadin=new Poly2d(leadin);
			leadout=new Poly2d(leadout);
			leadin.Translate(vp[0]-cutpol[0]);
			leadout.Translate(vp[vp.NodeCount-1]-cutpol[cutpol.NodeCount-1]);
			for(int i=1;i<vp.NodeCount-1;++i)
			{
				Vector2d v1=-Vector2d.CreateFromAngle(cutpol.Arc(i-1).EndTangent),
						 v2= Vector2d.CreateFromAngle(cutpol.Arc(i).StartTangent);
				Vector2d mbi=new Vector2d(v1);
				mbi.Rotate(-v2.AngleCCW(v1)*0.5);
				mbi.Normalize();
				double off=maxcut;
				if(compensation==Cam2d2.Compensation.ToolOnRight)
				{
					off=-off;
				}
				Arc2d a1=cutpol.Arc(i-1);
				Arc2d a2=cutpol.Arc(i);
				Vector2d arv1=-Vector2d.CreateFromAngle(a1.EndTangent);
				Vector2d arv2=Vector2d.CreateFromAngle(a2.StartTangent);
				Line2d l1=new Line2d(cutpol[i],cutpol[i]+arv1);
				Line2d l2=new Line2d(cutpol[i],cutpol[i]+arv2);
				l1=l1.Offset(off);
				l2=l2.Offset(-off);
				arv1.Normalize();
				arv2.Normalize();
				double ang=Math.Abs(arv1.PerpendicularDotProduct(arv2));
				Point2d p;
				if(Intersect2d.LineLine(l1,l2,out p) && ang>0.087)
				{
					if(p.X>300 && plot)
					{
						CadAPI.AddLine(l1,CadColor.Foreground);
						CadAPI.AddLine(l2,CadColor.Foreground);						
					}
					off=cutpol[i].Distance(p);
					if(compensation==Cam2d2.Compensation.ToolOnRight)
					{
						off=-off;
					}
				}
				double d=1-(cutpol[i].Feed-minspd)/(maxspd-minspd);
				mbi.Length*=off*Calc.Clamp(d,0,1.0);
				vp[i].x+=mbi.x;
				vp[i].y+=mbi.y;
			}
			if(plot)
			{
				CadAPI.AddPoly(cutpol.ToPoly(),CadColor.Red);
				CadAPI.AddPoly(vp.ToPoly(),CadColor.Yellow);
			}
			return vp;
		}
		#endregion

		/// <summary>
		/// Returns v unchanged, or straight down when v is null.
		/// </summary>
		private Vector3d MaybeNormalizeVector(Vector3d v)
		{
			if(v==null)
			{
				return -Vector3d.ZAxis;
			}
			return v;
		}

        /// <summary>
        /// A down vector tilted by tiltang about the Y axis and then turned by dirang about the Z
        /// axis.
        /// </summary>
        private static Vector3d CalcDirectionalToolDir(double tiltang, double dirang)
		{
			Vector3d ret=new Vector3d(0,0,-1);
			ret.Transform(Matrix3d.Rotate(Point3d.Origo,Vector3d.YAxis,-tiltang));
			ret.Transform(Matrix3d.Rotate(Point3d.Origo,Vector3d.ZAxis,dirang));
			return ret;
		}
		/// <summary>
		/// Same cap as LimitTiltAngles, at a fixed 10 degrees.
		/// </summary>
		private void LimitToolTACAngles(List<Vector3d> tacVectors)
		{
			double maxangle=10 * Calc.DegToRad;
			double sin30=Math.Sin(maxangle);
			double cos30=-Math.Cos(maxangle);
			
			for(int index=0;index<tacVectors.Count;++index)
			{
				Vector3d td=tacVectors[index];
				if(td==null)
				{
					continue;
				}
				double ang=td.Angle(-Vector3d.ZAxis);
				if(ang>maxangle)
				{
					double an=Point2d.Origo.Angle(new Point2d(td.x,td.y));
					td=new Vector3d(Math.Cos(an)*sin30,Math.Sin(an)*sin30,cos30);
					tacVectors[index]=td;
				}
			}
		}
		/// <summary>
		/// Next edge from index l that is long enough (at least 0.0001) and whose arc radius suits
		/// the tool. Arcs turning one way need more than the tool radius; the other way need more
		/// than half of the largest minus the current tool diameter. l is left after the returned
		/// edge; null when none remain or l is negative.
		/// </summary>
		private Arc2d GetNextTACArc(Machine2 mac,PartPoly cutpol,ref int l,bool backward_cut)
		{
			int count=cutpol.EdgeCount;
			if(l<0)
			{
				return null;
			}
			for(;l<count;++l)
			{
				Arc2d cutarc=cutpol.Arc(l);
				if(cutarc.Length<0.0001)
				{
					continue;
				}
				if(!cutarc.Linear)
				{
					if(((!backward_cut)&&(cutarc.Bulge>0)) || 
					   ((backward_cut)&&(cutarc.Bulge<0)))
					{
						if(cutarc.Radius<=mac.ToolDiameter*0.5+0.000001)
						{
							continue;
						}
					}
					else if(((backward_cut)&&(cutarc.Bulge>0)) || 
							((!backward_cut)&&(cutarc.Bulge<0)))
					{
						double mr=(CamAPI.MaxToolDiameter()-mac.ToolDiameter)*0.5;
						if(cutarc.Radius<=mr+0.000001)
						{
							continue;
						}
					}
				}
				++l;
				return cutarc;
			}
			return null;
		}
		#region Workpiece data
		/// <summary>
		/// A directional chamfer on either side wins. With only one side given, its tangent and
		/// chamfer decide. Equal tangents, or a zero-length side, use the other side. At a real
		/// corner the two tilt planes (tool direction crossed with the tangent) are crossed to get
		/// their shared direction, turned to point downward.
		/// </summary>
		internal static Vector3d CalcToolDir(PrepCut cut,Arc2d a1,ChamferInfo c1,Arc2d a2,ChamferInfo c2)
		{
			if((c1!=null && c1.Directional) || (c2!=null && c2.Directional))
			{
				ChamferInfo ci=c1;
				if(ci==null)
				{
					ci=c2;
				}
				return CalcDirectionalToolDir(ci.DirectionalAngle,ci.DirectionalDir);
			}
			
			if(a1==null || c1==null)
			{
				if(a2==null || c2==null)
				{
					return -Vector3d.ZAxis;
				}
				return ToolDirFromDirAndTilt(cut,a2.StartTangent,c2);
			}
			if(a2==null || c2==null)
			{
				return ToolDirFromDirAndTilt(cut,a1.EndTangent,c1);
			}
			double d1=a1.EndTangent;
			double d2=a2.StartTangent;
			if(Calc.AngleEquals(d1,d2,1e-6))
			{
				return ToolDirFromDirAndTilt(cut,d1,c1);
			}
			if(a1.Length<1e-6)
			{
				return ToolDirFromDirAndTilt(cut,d2,c2);
			}
			if(a2.Length<1e-6)
			{
				return ToolDirFromDirAndTilt(cut,d1,c1);
			}
			Vector3d tilt1=ToolDirFromDirAndTilt(cut,d1,c1)
				.Cross(new Vector3d(Math.Cos(d1),Math.Sin(d1),0));
			Vector3d tilt2=ToolDirFromDirAndTilt(cut,d2,c2)
				.Cross(new Vector3d(Math.Cos(d2),Math.Sin(d2),0))
				.Cross(tilt1);
			tilt2.Normalize();
			if(tilt2.z>0)
			{
				tilt2=-tilt2;
			}
			return tilt2;
		}
		#endregion
		/// <summary>
		/// Unbevelled cuts tilt by AngleTop, others by AngleBottom to the other side. Forward cuts
		/// swap the side, and the vector is turned to the tangent direction.
		/// </summary>
		private static Vector3d ToolDirFromDirAndTilt(PrepCut cut,double dir,ChamferInfo tilt)
		{
			Vector3d ret;
			if(cut.bevel==BevelMode.None)
			{
				ret=new Vector3d(0,Math.Sin(tilt.AngleTop),-Math.Cos(tilt.AngleTop));
			}
			else
			{
				ret=new Vector3d(0,-Math.Sin(tilt.AngleBottom),-Math.Cos(tilt.AngleBottom));
			}
			if(cut.length>0)
			{
				ret.y=-ret.y;
			}
			Matrix3d rotMatrix=Matrix3d.Rotate(Point3d.Origo,Vector3d.ZAxis,dir);
			ret.Transform(rotMatrix);
			return ret;
		}
		/// <summary>
		/// Straight and None give a vertical tool. Top tilts by AngleTop and other kinds by
		/// AngleBottom to the opposite side. Forward cuts add a half turn to the direction.
		/// </summary>
		private Vector3d ToolDirFromDirAndTiltNew(double dir,ChamferInfo tilt,BevelEnum bevelMode)
		{
			if(bevelMode==BevelEnum.Straight || bevelMode==BevelEnum.None)
			{
				return -Vector3d.ZAxis;
			}
			Vector3d ret;	//BevelEnum.Top
			if(bevelMode==BevelEnum.Top)
			{
				ret=new Vector3d(0,Math.Sin(tilt.AngleTop),-Math.Cos(tilt.AngleTop));
			}
			else
			{
				ret=new Vector3d(0,-Math.Sin(tilt.AngleBottom),-Math.Cos(tilt.AngleBottom));
			}
			if(length>0)
			{
				dir+=Math.PI;
			}
			Matrix3d rotMatrix=Matrix3d.Rotate(Point3d.Origo,Vector3d.ZAxis,dir);
			ret.Transform(rotMatrix);
			return ret;
		}
		private int CalcInsideCut()
		{
			if(this.Source==CuttingSource.Contour)
			{
				if(Index>=0 && Index < Part.Geometry.Count)
				{
					if(Part.Geometry[Index].Direction == Direction.Clockwise)
					{
						return -1;
					}
					return 1;
				}
				else
					return 0;
			}
			return 0;
		}
		/// <summary>
		/// Missing keys fall back to the defaults shown. The loop keys named LOOP_TURN_ANGLE hold
		/// radius and position, as WriteToXml writes them.
		/// </summary>
		public override void ReadFromXml(DALVEREX.DORROTRA.DIGReaderData rd,XmlNode where)
		{
			base.ReadFromXml(rd,where);
			start=rd.ReadReal(where,"START");
			length=rd.ReadReal(where,"LENGTH");
			lead=new Lead();
			lead.ReadFromXml(rd,where);
			this.compensation=(Compensation)rd.ReadInteger(where,"COMP");
			this.bevel=(BevelMode)rd.ReadInteger(where,"BEVEL",0);
			rampinglength=rd.ReadReal(where,"RAMP_LEN",0);
			AWJRamping=rd.ReadBool(where,"AWJ_RAMP",true);
			SpeedByThickness=rd.ReadBool(where,"SPDBYTHICK",true);
			this.ForceLoops=rd.ReadBool(where,"FORCEIL",false);
			LoopMinRadius=rd.ReadReal(where,"LOOPMINRAD",0);
			this.QualityOverride=(Quality)rd.ReadInteger(where,"QUAC",(int)Quality.None);
			this.AdvancedOvercut=rd.ReadReal(where,"ADVOVERCUT",0);
			RuledAcc=rd.ReadReal(where,"RULEACC",0.01);
			// DeltaKerf is stored on the source polyline, so the part and index must already be
			// set at this point.
			DeltaKerf=rd.ReadReal(where,"DELTAKERF",0);
			Standoff=rd.ReadReal(where,"STANDOFF",0);
			HasLoops=rd.ReadBool(where,"LOOPS",false);
			LoopAngle=rd.ReadReal(where,"LOOPAMBL",30);
			LoopRadius=rd.ReadReal(where,"LOOPRADIUS",10);
			ToggleStart=rd.ReadBool(where,"TOGGLESTART",false);
			BevelLoops.Off=rd.ReadBool(where,"BEVOFF",false);
			BevelLoops.All=rd.ReadBool(where,"ILALL",ForceLoops);
			BevelLoops.TiltByMachine=rd.ReadBool(where,"TILTBYMACHINE",true);
			BevelLoops.LoopRadius=rd.ReadReal(where,"BEVRAD",3);
			BevelLoops.TurnAngle=rd.ReadReal(where,"BEVTURN",15);
			BevelLoops.Tilt=rd.ReadReal(where,"BEVTILT",45);
			int cnt=rd.ReadInteger(where,"LOOPCOUNT",0);
			for(int i=0;i<cnt;++i)
			{
				double rad=rd.ReadReal(where,"LOOP_TURN_ANGLE_"+i.ToString(),0);
				double x=rd.ReadReal(where,"LOOP_TURN_ANGLE_X"+i.ToString(),0);
				double y=rd.ReadReal(where,"LOOP_TURN_ANGLE_Y"+i.ToString(),0);
				Loops.Add(new LoopInfo(rad,new Point2d(x,y)));
			}
			cnt=rd.ReadInteger(where,"OVERRIDE_LOOP_COUNT",0);
			for(int i=0;i<cnt;++i)
			{
				int idx=rd.ReadInteger(where,"OVERRIDE_LOOP_INDEX_"+i.ToString(),0);
				double rad=rd.ReadReal(where,"OVERRIDE_LOOP_RADIUS_"+i.ToString(),0);
				OverrideLoopInfo.Add(new Pair<int, double>(idx,rad));
			}
			cnt=rd.ReadInteger(where,"TOOL_COUNT",0);
			for(int i=0;i<cnt;++i)
			{
				bool any=rd.ReadBool(where,"TOOL_REG_"+i.ToString(),false);
				double len=rd.ReadReal(where,"TOOL_LEN_"+i.ToString(),0);
				Tools.Add(new Pair<bool, double>(any,len));
			}
			int cnt1=rd.ReadInteger(where,"EVENT_COUNT",0);
			for(int i=0;i<cnt1;++i)
			{
				string name=rd.ReadString(where,"EVENT_NAME_"+i.ToString());
				double par=rd.ReadReal(where,"EVENT_PARAM_"+i.ToString());
				Events.Add(new CutEvent(name,par));
			}
			int count=rd.ReadInteger(where,"BEV_INFO",0);
			for(int i=0;i<count;++i)
			{
				double cpos=rd.ReadReal(where,"BEV_CPOS_"+i.ToString());
				BevelEnum be=(BevelEnum)rd.ReadInteger(where,"BEV_ENUM_"+i.ToString());
				bevelinfo.Add(new Pair<double, BevelEnum>(cpos,be));
			}
			#region Support for deprecated 5x axis cutting
			// Deprecated top and bottom modes are read as normal bevel with one bevel entry from
			// the start.
			if(bevel==BevelMode.DeprecatedTop)
			{
				bevelinfo.Add(new Pair<double, BevelEnum>(0,BevelEnum.Top));
				bevel=BevelMode.NormalBevel;
			}
			else if(bevel==BevelMode.DeprecatedBottom)
			{
				bevelinfo.Add(new Pair<double, BevelEnum>(0,BevelEnum.Bottom));
				bevel=BevelMode.NormalBevel;
			}
			#endregion
		}
		/// <summary>
		/// Writes the settings under the keys ReadFromXml reads. RAMP_LEN is skipped when zero,
		/// which the reader's default restores, and events and bevel entries are written only when
		/// present or in normal bevel mode.
		/// </summary>
		public override void WriteToXml(DALVEREX.DORROTRA.DIGWriterData wd,ref XmlNode where)
		{
			base.WriteToXml(wd,ref where);
			wd.WriteReal(where,"START",start);
			wd.WriteReal(where,"LENGTH",length);
			lead.WriteToXml(wd,ref where);
			wd.WriteInteger(where,"COMP",(int)compensation);
			wd.WriteInteger(where,"BEVEL",(int)bevel);
			wd.WriteBool(where,"SPDBYTHICK",this.SpeedByThickness);
			wd.WriteBool(where,"FORCEIL",this.ForceLoops);
			wd.WriteReal(where,"LOOPMINRAD",this.LoopMinRadius);
			wd.WriteInteger(where,"QUAC",(int)QualityOverride);
			wd.WriteReal(where,"ADVOVERCUT",this.AdvancedOvercut);
			wd.WriteReal(where,"RULEACC",this.RuledAcc);
			wd.WriteReal(where,"DELTAKERF",this.DeltaKerf);
			wd.WriteReal(where,"STANDOFF",this.Standoff);
			wd.WriteBool(where,"LOOPS",this.HasLoops);
			wd.WriteReal(where,"LOOPAMBL",this.LoopAngle);
			wd.WriteReal(where,"LOOPRADIUS",this.LoopRadius);
			wd.WriteBool(where,"TOGGLESTART",ToggleStart);
			wd.WriteBool(where,"BEVOFF",this.BevelLoops.Off);
			wd.WriteBool(where,"ILALL",this.BevelLoops.All);
			wd.WriteBool(where,"TILTBYMACHINE",this.BevelLoops.TiltByMachine);
			wd.WriteReal(where,"BEVRAD",this.BevelLoops.LoopRadius);
			wd.WriteReal(where,"BEVTURN",this.BevelLoops.TurnAngle);
			wd.WriteReal(where,"BEVTILT",this.BevelLoops.Tilt);
			wd.WriteInteger(where,"LOOPCOUNT",this.Loops.Count);
			for(int i=0;i<Loops.Count;++i)
			{
				wd.WriteReal(where,"LOOP_TURN_ANGLE_"+i.ToString(),this.Loops[i].Radius);
				wd.WriteReal(where,"LOOP_TURN_ANGLE_X"+i.ToString(),this.Loops[i].Pos.x);
				wd.WriteReal(where,"LOOP_TURN_ANGLE_Y"+i.ToString(),this.Loops[i].Pos.y);
			}
			wd.WriteInteger(where,"OVERRIDE_LOOP_COUNT",this.OverrideLoopInfo.Count);
			for(int i=0;i<OverrideLoopInfo.Count;++i)
			{
				wd.WriteInteger(where,"OVERRIDE_LOOP_INDEX_"+i.ToString(),this.OverrideLoopInfo[i].First);
				wd.WriteReal(where,"OVERRIDE_LOOP_RADIUS_"+i.ToString(),this.OverrideLoopInfo[i].Second);
			}
			wd.WriteInteger(where,"TOOL_COUNT",this.Tools.Count);
			for(int i=0;i<Tools.Count;++i)
			{
				wd.WriteBool(where,"TOOL_REG_"+i.ToString(),this.Tools[i].First);
				wd.WriteReal(where,"TOOL_LEN_"+i.ToString(),this.Tools[i].Second);
			}
			if(rampinglength!=0)
			{
				wd.WriteReal(where,"RAMP_LEN",rampinglength);
			}
			wd.WriteBool(where,"AWJ_RAMP",AWJRamping);
			if(Events.Count>0)
			{
				wd.WriteInteger(where,"EVENT_COUNT",Events.Count);
				for(int i=0;i<Events.Count;++i)
				{
					wd.WriteString(where,"EVENT_NAME_"+i.ToString(),Events[i].Name);
					wd.WriteReal(where,"EVENT_PARAM_"+i.ToString(),Events[i].Par);
				}
			}
			if(bevel==BevelMode.NormalBevel)
			{
				wd.WriteInteger(where,"BEV_INFO",bevelinfo.Count);
				for(int i=0;i<bevelinfo.Count;++i)
				{
					wd.WriteReal(where,"BEV_CPOS_"+i.ToString(),bevelinfo[i].First);
					wd.WriteReal(where,"BEV_ENUM_"+i.ToString(),(int)bevelinfo[i].Second);
				}
			}
		}
		/// <summary>
		/// Collision outline of the lead at this cut's start and end with tool and pierce
		/// diameters. The lead result and position it reports are discarded. Null without a lead.
		/// </summary>
		public Region2d GetLeadCollisionGeometry(Machine2 mac,Material2 mat)
		{
			if(lead==null)
			{
				return null;
			}
			GetPoly().ToPoly();
			LeadResult lr=LeadResult.LeadOk;
			Point2d ldrpos=null;
			return new Region2d(lead.GetCollisionGeometry(GetPoly().ToPoly(),start,start+length,length<0.0,mac.ToolDiameter,CamAPI.DeterminePierceDiameter(mac,mat,lead.Piercing),ref lr,ref ldrpos));
		}
		/// <summary>
		/// Offsets for a directional bevel in a skewed frame. The path is flattened, rotated by
		/// -dir and squeezed along x by cos(angle), offset by the tool radius, then unsqueezed and
		/// unrotated. Example: diameter 2 at 30 degrees gives radius 1 and scale 0.866. Quality
		/// travels in the tags, and after trimming and arc fitting it is re-read from the closest
		/// source segment. All nodes share one ChamferInfo.
		/// </summary>
		internal static PartPoly OffsetDirectionalBevelPoly(PartPoly ipin,double tooldiam,bool backward)
		{
			if(tooldiam<1e-6)
			{
				return ipin;
			}
			ChamferInfo ci=new ChamferInfo(ipin[0].Chamfer);
			const double MIN_ARC_LEN=0.001;
			double maxoff=tooldiam/2;
			double skew=maxoff/Math.Cos(ci.DirectionalAngle);
			double angle=ci.DirectionalDir;
			double scale=maxoff/skew;

			Poly2d plstp=ipin.ToPoly();
			// A flattened polyline with a different node count cannot carry quality tags, so a
			// message is shown.
			if(plstp.NodeCount!=ipin.NodeCount)
			{
				MessageBox.Show(DALVEREX.RefactorThis.LongName("Internal Sort Send Error"));
			}
			else
			{
				for(int debugcnt=0;debugcnt<ipin.NodeCount;++debugcnt)
				{
					plstp[debugcnt].Tag=ipin[debugcnt].Quality;
				}
			}
			#region Offsetting the skewed polygon:
			plstp=plstp.Flatten(MIN_ARC_LEN,FlattenMode.EqualLength);
			plstp.Transform(Matrix2d.CreateRotation(-angle)*Matrix2d.CreateScaling(scale,1));
			plstp=plstp.Offset((backward)?-maxoff:maxoff,OffsetGapType.Rounded,0);
			plstp=plstp.Flatten(MIN_ARC_LEN,FlattenMode.EqualLength);
			scale=1/scale;
			plstp.Transform(Matrix2d.CreateScaling(scale,1)*Matrix2d.CreateRotation(angle));
			#endregion
			#region Prepare dynamic chamfer for points
			PartPoly ret=new PartPoly(plstp,null);
			int count=0;
			foreach(PartPoint pp in ret)
			{
				pp.Chamfer=ci;
				if(plstp[count].Tag is Quality)
				{
					pp.Quality=(Quality)plstp[count].Tag;
				}
				else
				{
					pp.Quality=Quality.Medium;
				}
				++count;
			}
			#endregion
			ret=BevelOffset.PoorTrimAdvancedBevel(ret,0.2,false);
			ret=new PartPoly(ret.ToPoly().ArcFit(0.01),null);
			Poly2d tmp=ipin.ToPoly();
			foreach(PartPoint pp in ret)
			{
				pp.Chamfer=ci;
				int segment_idx=tmp.ClosestSegment(pp);
				pp.Quality=ipin[segment_idx].Quality;
			}
			return ret;
		}

		/// <summary>
		/// Copies node data onto pnt, with new ChamferInfo, ToolDir and loop polyline objects so
		/// later edits stay apart.
		/// </summary>
		public static void CopyPointData(Arc2d arc,PartPoint pnt,PartPoint oldpnt)
		{
			pnt.Chamfer=new ChamferInfo(oldpnt.Chamfer);
			pnt.Feed=oldpnt.Feed;
			pnt.Feed2=oldpnt.Feed2;
			pnt.Quality=oldpnt.Quality;
			pnt.Tag=oldpnt.Tag;
			pnt.ToolDir=new Vector3d(oldpnt.ToolDir);
			pnt.BevelEnum=oldpnt.BevelEnum;
			pnt.loopInfo=oldpnt.loopInfo;
			if(oldpnt.loopPoly!=null)
			{
				pnt.loopPoly=new Poly2d(oldpnt.loopPoly);
			}
		}

		/// <summary>
		/// One translation for each enabled tool after the first, by its position minus the first
		/// enabled position along the machine's tool direction. Example: enabled tools at 0 and
		/// 120, left to right, give (120, 0).
		/// </summary>
		internal IEnumerable<Matrix2d> GetGhostTransforms()
		{
			Material2 tampmaterial; Machine2 tampmachine;
			CamAPI.GetMatMacOrDefault(out tampmaterial,out tampmachine);
			List<Matrix2d> ret=new List<Matrix2d>();
			int breaker=-1;
			double d1start=0;
			for(int i=0;i<Tools.Count;++i)
			{
				if(Tools[i].First)
				{
					d1start=Tools[i].Second;
					break;
				}
			}
			for(int i=0;i<Tools.Count;++i)
			{
				if(Tools[i].First)
				{
					if(breaker>=0)
					{
						double auth=Tools[i].Second-d1start;
						double tx=0,ty=0;
						if(tampmachine.ToolDirection==ToolDirection.LeftToRight)
						{
							tx=auth;
						}
						if(tampmachine.ToolDirection==ToolDirection.RightToLeft)
						{
							tx=-auth;
						}
						if(tampmachine.ToolDirection==ToolDirection.BottomToTop)
						{
							ty=auth;
						}
						if(tampmachine.ToolDirection==ToolDirection.TopToBottom)
						{
							ty=-auth;
						}
						ret.Add(Matrix2d.CreateTranslation(tx,ty));
					}
					breaker=i;
				}
			}
			return ret;
		}
	}
}
