/*
 * Represents a radius or diameter dimension for a circle, stored as a centre, a point on the
 * circle and a flag for which kind. ComputeParts turns these and the text position into a straight
 * dimension line plus one or two arrow points, and whether the text lies inside the circle decides
 * the layout. DirectDraw uses those parts, trimming the line around the text. Construction and
 * every Stretch case keep the point on the circle and the text at the same angle from the centre.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Turtle;

using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
	public class EntityDimCircular:EntityDim
	{
		Point2d center;
		/// <summary>
		/// Point on the circle; its distance from center is the measured radius.
		/// </summary>
		Point2d onCircle;
		/// <summary>
		/// True for a diameter dimension, false for a radius dimension.
		/// </summary>
		bool diameter;
		
		public EntityDimCircular()
		{
		}

		public EntityDimCircular(Point2d center, double radius, Point2d textpos, bool diameter)
		{
			this.center=new Point2d(center);
			// Put the circle point in the direction of the text: center (0,0), radius 5, text
			// (10,0) gives onCircle (5,0).
			this.onCircle=center.Polar(center.Angle(textpos), radius);
			this.textPosition=new Point2d(textpos);
			this.diameter=diameter;
		}
		
		public EntityDimCircular(EntityDimCircular toCopy):base(toCopy)
		{
			this.center=new Point2d(toCopy.center);
			this.onCircle=new Point2d(toCopy.onCircle);
			this.textPosition=new Point2d(toCopy.textPosition);
			this.diameter=toCopy.diameter;
			this.text=toCopy.text;
		}
		
		#region File Export/Import
		public override void WriteToXml(DIGWriterData wd, ref XmlNode where)
		{
			
			base.WriteToXml(wd, ref where);
			
			wd.WriteReal(where, ad.ajm.rcg(), center.X);
			wd.WriteReal(where, ad.ajm.rch(), center.Y);
			wd.WriteReal(where, ad.ajm.kwv(), onCircle.X);
			wd.WriteReal(where, ad.ajm.kww(), onCircle.Y);
			wd.WriteBool(where, ad.ajm.zoa(), diameter);
			
		}

		public override void ReadFromXml(DIGReaderData rd, XmlNode where)
		{
			
			base.ReadFromXml(rd, where);
			
			double x, y;
			
			x=rd.ReadReal(where, ad.ajm.rcg());
			y=rd.ReadReal(where, ad.ajm.rch());
			center=new Point2d(x, y);
			
			x=rd.ReadReal(where, ad.ajm.kwv());
			y=rd.ReadReal(where, ad.ajm.kww());
			onCircle=new Point2d(x, y);
			
			diameter=rd.ReadBool(where, ad.ajm.zoa());
		}
		
		
		public override void WriteInfo()
		{
			
			if(diameter)
				CoreAPI.WriteInfoLine(LTF.DiameterDimension.ToUpper());
			else
				CoreAPI.WriteInfoLine(LTF.RadiusDimension.ToUpper());
			
			base.WriteInfo();
			
		}
		#endregion
		
		
		#region Basic member functions
		
		public override void GetGripPoints(List<Grip> grips)
		{
			
			grips.Add(new Grip(0, center));
			grips.Add(new Grip(1, onCircle));
			grips.Add(new Grip(2, textPosition));
			
		}

		public override void Transform(Matrix2d matrix)
		{
			
			Uncache();
			
			center.Transform(matrix);
			onCircle.Transform(matrix);
			textPosition.Transform(matrix);
			
		}

		public override bool ResolveSnap(ObjectSnapType type, Point2d pickpoint, Point2d lastpoint, ref Point2d result)
		{
			
			switch(type)
			{
				
					case ObjectSnapType.EndPoint:
					{
						// The endpoint snap gives the point on the circle; other snap types return
						// false.
						if(onCircle!=null)
							result=onCircle;
						return true;
					}
			}
			
			return false;
			
		}

		public override Entity Copy()
		{
			return new EntityDimCircular(this);
		}

		protected override void ComputeParts(DimensionSettings dset, out Arc2d dimline, out Line2d witness1, out Line2d witness2, out Point2d arrow1, out Point2d arrow2, out bool flippedArrow, out string dimtext)
		{
			double r=center.Distance(onCircle);
			// Flipped means the text lies inside the circle, so the line runs from the text
			// outward to the circle instead of across from the far side.
			flippedArrow=(r>center.Distance(textPosition));
			witness1=null;
			witness2=null;
			
			if(diameter)
			{
				if(!flippedArrow)
				{
					Vector2d tmp=onCircle-center;
					Point2d oppositePoint=center-tmp;
					// Diameter with text outside: the line runs from the point opposite onCircle
					// through to the text. Center (0,0), onCircle (5,0), text (8,0) gives a line
					// from (-5,0) to (8,0) with arrows at (5,0) and (-5,0).
					dimline=new Arc2d(oppositePoint, textPosition, 0.0);
					arrow1=onCircle;
					arrow2=oppositePoint;
				}
				else
				{
					// Text inside the circle: only a short line from the text to the circle with a
					// single arrow.
					dimline=new Arc2d(textPosition, onCircle, 0.0);
					arrow1=onCircle;
					arrow2=null;
				}
			}
			else
			{
				arrow1=onCircle;
				arrow2=null;
				
				if(!flippedArrow)
					dimline=new Arc2d(center, textPosition, 0.0);
				else
					dimline=new Arc2d(textPosition, onCircle, 0.0);
			}
			
			if(diameter)
				dimtext=FormatText(text, dset, EntityDim.diameterSymbol, center.Distance(onCircle)*2, false);
			else
				dimtext=FormatText(text, dset, ad.ajm.fgg(), center.Distance(onCircle), false);
			
		}
		#endregion
		
		
		#region Stretch member functions
		
		public override void SketchStretched(XORDrawer s, List<Grip> grips, Vector2d stretch)
		{
			
			if(grips.Count>0)
			{
				EntityDimCircular tmp=new EntityDimCircular(this);
				tmp.UndefineBasicProperties();
				tmp.Stretch(grips, stretch);
				
				tmp.DirectDraw(s.GetPainter(), new RegenData(CoreAPI.CurrentDrawing, s.GetPainter()), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
				
			}
			
		}

		public override void Stretch(List<Grip> grips, Vector2d stretch)
		{
			
			switch(grips[0].ID)
			{
				
					case 0:
					{
						// Moving the centre shifts all three points together, so the circle size
						// and text offset are unchanged.
						center+=stretch;
						onCircle+=stretch;
						textPosition+=stretch;
						break;
					}
					
					case 1:
					{
						// Dragging the circle point only changes the angle: both the circle point
						// and the text keep their distances and turn to the new angle.
						double a=center.Angle(onCircle+stretch);
						onCircle=center.Polar(a, center.Distance(onCircle));
						textPosition=center.Polar(a, center.Distance(textPosition));
						break;
					}
					
					case 2:
					{
						
						// Dragging the text moves it freely while the circle point turns to the
						// same angle at the old radius.
						double a=center.Angle(textPosition+stretch);
						double rdum=center.Distance(textPosition+stretch);
						double r=center.Distance(onCircle);
						onCircle=center.Polar(a, r);
						textPosition=center.Polar(a, rdum);
						break;
					}
					
			}
			
		}
		#endregion
		
		
		#region Regeneration / Direct Draw
		
		public override bool Regenerate(Painter painter)
		{
			
			if(!base.Regenerate(painter))
				return false;
			
			return true;
			
		}

		public override void DirectDraw(Painter painter, RegenData regdata, DirectDrawMode drawmode, Drawing drw)
		{
			
			DimensionSettings dimsets=regdata.ScaledDimensionSettings;
			
			Regenerate(painter);
			
			SetDirectPainterAttribs(painter, regdata, drawmode);
			
			bool nonSelected=!(drawmode==DirectDrawMode.Selected);
			if(nonSelected)
				painter.Color=ColorUtil.DORROTRAIntToRGB(dimsets.LineColor);
			
			Arc2d dimlineDraw;
			Point2d arrow1, arrow2;
			bool flippedArrow;
			Line2d witness1, witness2;
			string dimtext;
			ComputeParts(GetScaledDimSettings(null), out dimlineDraw, out witness1, out witness2, out arrow1, out arrow2, out flippedArrow, out dimtext);
			
			Rectangle2 rtext=null;
			GFXPath textPath=painter.GetTextPath(dimtext, textPosition.x, textPosition.y, dimsets.TextHeight, 0, TextAlign.MiddleCenter, Transform2.Identity);								
			rtext=textPath.Extents;
			rtext=rtext.Offset(dimsets.TextHeight*0.25);
			
			if(arrow1!=null)
				DrawArrow(painter, arrow1, dimlineDraw.Start.Angle(dimlineDraw.End)+(flippedArrow?Math.PI:0), dimsets);
			if(arrow2!=null)
				DrawArrow(painter, arrow2, dimlineDraw.Start.Angle(dimlineDraw.End)+(flippedArrow?0:Math.PI), dimsets);
			
			Line2d d1, d2;
			// The dimension Arc2d is treated as a straight segment here and trimmed around the
			// padded text box; pieces covered by the box come back null.
			TrimLineToExtents(new Extents2d(rtext.CornerMin.X, rtext.CornerMin.Y, rtext.CornerMax.X, rtext.CornerMax.Y), new Line2d(dimlineDraw.Start, dimlineDraw.End), out d1, out d2);
			if(d1!=null)
			{
				painter.DrawLineT(d1.X1, d1.Y1, d1.X2, d1.Y2);
			}
			if(d2!=null)
			{
				painter.DrawLineT(d2.X1, d2.Y1, d2.X2, d2.Y2);
			}
			
			if(nonSelected)
				painter.Color=ColorUtil.DORROTRAIntToRGB(dimsets.TextColor);
			painter.DrawPathT(textPath);
			
		}
		
		#endregion
		
	}
}
