/*
 * Represents a leader: a polyline with an arrowhead at its first node. The node list is written to
 * and read from XML as a flat x,y array, and each node is a grip whose ID is its index. Regenerate
 * builds a drawing path from the polyline that Uncache throws away; Transform and Stretch call
 * Uncache after changing nodes. Explode turns the leader into a plain polyline entity plus an
 * arrow.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Turtle;

using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
	public class EntityDimLeader:EntityDim
	{
		Poly2d ply;		
		
		public EntityDimLeader()
		{
		}

		public EntityDimLeader(Poly2d ply)
		{
			this.ply=new Poly2d(ply);
		}
		
		public EntityDimLeader(EntityDimLeader toCopy):base(toCopy)
		{
			this.ply=new Poly2d(toCopy.ply);
		}

		


		#region File I/o
		public override void WriteToXml(DIGWriterData wd, ref XmlNode where)
		{
			
			base.WriteToXml(wd, ref where);
			
			// Flatten the nodes into x,y pairs, so the array is always twice the node count.
			double[] pts=new double[ply.NodeCount*2];
			
			int a=0;
			for(int x=0; x<ply.NodeCount; x++)
			{
				
				pts[a++]=ply[x].X;
				pts[a++]=ply[x].Y;
				
			}
			
			wd.WriteRealArray(where, ad.ajm.hds(), pts);
			
		}

		public override void WriteInfo()
		{
			CoreAPI.WriteInfoLine(LTF.Leader.ToUpper());
			base.WriteInfo();
		}

		public override void ReadFromXml(DIGReaderData rd, XmlNode where)
		{
			
			base.ReadFromXml(rd, where);
			
			double[] pts=rd.ReadRealArray(where, ad.ajm.hds());
			// The polyline is replaced with an empty one even when no array is found, so no old
			// nodes survive a read.
			ply=new Poly2d();
			
			if(pts==null)
				return;
			
			// Halving the length ignores an odd trailing value: 5 values give 2 nodes.
			int nodeCount=pts.Length>>1;
			for(int x=0; x<nodeCount; x++)
			{
				double px=pts[x*2], py=pts[(x*2)+1];
				ply.Add(px, py);
			}
			
		}
		#endregion
		
		#region Basic functions
		public override bool IsValid
		{ 
			get
			{
				// A leader needs at least two nodes to form one segment.
				if(ply==null || ply.NodeCount<2)
					return false;
				return true;
			}
		}
		#endregion
		
		#region Basic member functions
		public override void GetGripPoints(List<Grip> grips)
		{
			for(int x=0; x<ply.NodeCount; x++)
				grips.Add(new Grip(x, ply[x]));
		}

		public override void Transform(Matrix2d matrix)
		{
			ply.Transform(matrix);
			Uncache();
		}

		/// <summary>
		/// Drawing path built by Regenerate and cleared by Uncache, so it always reflects the
		/// current nodes.
		/// </summary>
		GFXPath cachedPolyPath=null;
		public override void Uncache()
		{
			base.Uncache();
			cachedPolyPath=null;
		}

		public override Entity Copy()
		{
			return new EntityDimLeader(this);
		}

		public override Extents2d Extents
		{
			get{return ply.Extents;}
		}
		#endregion
		
		#region Stretching Functions
		
		public override void SketchStretched(XORDrawer s, List<Grip> grips, Vector2d stretch)
		{
			
			if(grips.Count>0)
			{
				EntityDimLeader tmp=new EntityDimLeader(this);
				tmp.UndefineBasicProperties();
				tmp.Stretch(grips, stretch);
				
				tmp.DirectDraw(s.GetPainter(), new RegenData(CoreAPI.CurrentDrawing, s.GetPainter()), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
			}
			
		}

		public override void Stretch(List<Grip> grips, Vector2d stretch)
		{	
			// The grip ID is used directly as a node index, so it must come from GetGripPoints on
			// this polyline; the node is set to the grip position plus the drag vector.
			ply[grips[0].ID]=new PolyPoint2d(grips[0]+stretch);
			Uncache();
		}

		public override Region2d ToRegion(double tolerance)
		{
			Region2d reg=new Region2d();
			reg.Add(new Poly2d(ply));
			return reg;
		}
		#endregion
		
		#region Regeneration/DirectDraw Functions
		
		public override bool Regenerate(Painter painter)
		{
			
			if(!base.Regenerate(painter))
				return false;
			
			cachedPolyPath=DirectDrawUtil.ToPath(ply);
			
			return true;
		}
		
		public override void DirectDraw(Painter painter, RegenData regdata, DirectDrawMode mode, Drawing drw)
		{	
			
			DimensionSettings dimsets=regdata.ScaledDimensionSettings;
			
			Regenerate(painter);
			
			// Draw only when a path was built and there is at least one segment for the arrow to
			// follow.
			if(cachedPolyPath!=null && ply.EdgeCount>0)
			{
				Point2d start=ply.Start;
				SetDirectPainterAttribs(painter, regdata, mode);
				if(mode!=DirectDrawMode.Selected)
					painter.Color=ColorUtil.DORROTRAIntToRGB(dimsets.LineColor);
				
				painter.DrawPathT(cachedPolyPath);
				// Arrow sits on the first node, aimed along the start tangent of the first
				// segment.
				DrawArrow(painter, start, ply.Arc(0).StartTangent, dimsets);
			}
			
		}
		
		protected override void ComputeParts(DimensionSettings dset, out Arc2d dimLine, out Line2d witness1, out Line2d witness2, out Point2d arrow1, out Point2d arrow2, out bool flippedArrows, out string dimtext)
		{
			// A leader has no measured parts, so every output is null and it draws itself in
			// DirectDraw instead.
			dimLine=null;
			witness1=null;
			witness2=null;
			arrow1=null;
			arrow2=null;
			flippedArrows=false;
			dimtext=null;
		}
		#endregion
		
		#region Explode Functionality
		
		public override ActionBehaviour Explode(List<Entity> result, Matrix2d matrix, bool recursive)
		{
			
			DimensionSettings ds=GetScaledDimSettings(null);
			
			// Leaders shorter than 1e-06 add nothing to the result, but the method still returns
			// Done.
			if(ply.IsLongerThan(1e-06))
			{
				EntityPoly thread=new EntityPoly(ply);
				thread.Color=ds.LineColor;
				result.Add(thread);
				TryAddArrow(ds, ply.Start, ply.Arc(0).StartTangent, result);
			}
			
			return ActionBehaviour.Done;
		}
		#endregion
	}
}
