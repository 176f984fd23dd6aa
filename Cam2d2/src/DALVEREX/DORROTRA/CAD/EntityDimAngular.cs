/*
 * Represents an angular dimension between two lines that meet at a centre point, with the
 * dimension arc passing through a user-placed point. GetRawDimensionLine is the core: it picks
 * which of the four sectors formed by the two lines holds that point and builds an arc there. The
 * constructor, Stretch and ComputeParts all rely on that arc, and DirectDraw draws it with a gap
 * for the text. The text position is reset to the arc midpoint whenever a defining point changes,
 * but not when the text grip itself is dragged.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Turtle;

using DALVEREX.Genamo;


namespace DALVEREX.DORROTRA.CAD
{
	public class EntityDimAngular:EntityDim
	{
		/// <summary>
		/// Vertex of the angle; the dimension arc is centred here.
		/// </summary>
		Point2d center;
		/// <summary>
		/// Points that fix the direction of each measured line through center; each witness line
		/// runs from one of these to an arc end.
		/// </summary>
		Point2d witness1dir, witness2dir;
		/// <summary>
		/// Any point on the wanted arc: its distance from center gives the radius and its side of
		/// each line picks the sector.
		/// </summary>
		Point2d dimLinePosition;
		
		public EntityDimAngular()
		{
		}

		public EntityDimAngular(Point2d center, Point2d witness1def, Point2d witness2def, Point2d dimLinePosition)
		{
			this.center=new Point2d(center);
			this.witness1dir=new Point2d(witness1def);
			this.witness2dir=new Point2d(witness2def);
			this.dimLinePosition=new Point2d(dimLinePosition);
			// Text defaults to the middle of the arc, so the arc must be computable from the four
			// points set just above.
			this.textPosition=GetRawDimensionLine().MidPoint;
		}
		
		public EntityDimAngular(EntityDimAngular toCopy):base(toCopy)
		{
			this.center=new Point2d(toCopy.center);
			this.witness1dir=new Point2d(toCopy.witness1dir);
			this.witness2dir=new Point2d(toCopy.witness2dir);
			this.textPosition=new Point2d(toCopy.textPosition);
			this.dimLinePosition=new Point2d(toCopy.dimLinePosition);
			this.text=toCopy.text;
		}
		
		#region File I/o
		public override void WriteToXml(DIGWriterData wd, ref System.Xml.XmlNode where)
		{
			
			base.WriteToXml(wd, ref where);
			
			wd.WriteReal(where, ad.ajm.rcg(), center.X);
			wd.WriteReal(where, ad.ajm.rch(), center.Y);
			wd.WriteReal(where, ad.ajm.kxb(), witness1dir.X);
			wd.WriteReal(where, ad.ajm.kxc(), witness1dir.Y);
			wd.WriteReal(where, ad.ajm.zob(), witness2dir.X);
			wd.WriteReal(where, ad.ajm.zoc(), witness2dir.Y);
			wd.WriteReal(where, ad.ajm.znw(), dimLinePosition.X);
			wd.WriteReal(where, ad.ajm.znx(), dimLinePosition.Y);
			
		}

		public override void ReadFromXml(DIGReaderData rd, XmlNode where)
		{
			
			base.ReadFromXml(rd, where);
			
			double x, y;
			
			x=rd.ReadReal(where, ad.ajm.rcg());
			y=rd.ReadReal(where, ad.ajm.rch());
			center=new Point2d(x, y);
			
			x=rd.ReadReal(where, ad.ajm.kxb());
			y=rd.ReadReal(where, ad.ajm.kxc());
			witness1dir=new Point2d(x, y);
			
			x=rd.ReadReal(where, ad.ajm.zob());
			y=rd.ReadReal(where, ad.ajm.zoc());
			witness2dir=new Point2d(x, y);
			
			x=rd.ReadReal(where, ad.ajm.znw());
			y=rd.ReadReal(where, ad.ajm.znx());
			dimLinePosition=new Point2d(x, y);
			
		}

		public override void WriteInfo()
		{
			CoreAPI.WriteInfoLine(LTF.AngularDimension.ToUpper());
			base.WriteInfo();
		}
		
		#endregion
		
		
		
		#region Basic functions
		private Arc2d GetRawDimensionLine()
		{
			
			// Classify the arc point against each line so the branches below can choose a ray or
			// its opposite (+PI) for each arc end, and choose the sweep direction.
			Side sw1=dimLinePosition.Side(center, witness1dir, 1e-06);
			Side sw2=dimLinePosition.Side(center, witness2dir, 1e-06);
			
			double r=center.Distance(dimLinePosition);
			
			Arc2d dimLine;
			
			// The tests use != so a result other than Left or Right passes either test for that
			// line, letting the earliest matching branch win.
			if(sw1!=Side.Right && sw2!=Side.Left)
				dimLine=Arc2d.CreateCRAA(center, r, center.Angle(witness1dir), center.Angle(witness2dir), Direction.CCW);
			else if(sw1!=Side.Right && sw2!=Side.Right)
				dimLine=Arc2d.CreateCRAA(center, r, center.Angle(witness1dir)+Math.PI, center.Angle(witness2dir), Direction.CW);
			else if(sw1!=Side.Left && sw2!=Side.Right)
				dimLine=Arc2d.CreateCRAA(center, r, center.Angle(witness1dir)+Math.PI, center.Angle(witness2dir)+Math.PI, Direction.CCW);
			else
				dimLine=Arc2d.CreateCRAA(center, r, center.Angle(witness1dir), center.Angle(witness2dir)+Math.PI, Direction.CW);
			
			//Make sure we stay in the bounds of 0 to less than PI
			if(dimLine.SweepAngle> Math.PI)
			{
				// An arc sweeping 270 degrees has a 90-degree complement on the far side of the
				// circle; rotating that by PI about center puts it in the vertically opposite
				// sector, between the opposite rays.
				dimLine=dimLine.Complement();
				dimLine.Rotate(Math.PI, center);
			}
			
			return dimLine;
		}
		#endregion
		
		#region Basic member functions
		/// <summary>
		/// Grip IDs are what Stretch switches on: 0 center, 1 and 2 the witness points, 3 the text,
		/// 4 the arc point.
		/// </summary>
		public override void GetGripPoints(List<Grip> grips)
		{
			grips.Add(new Grip(0, center.X, center.Y));
			grips.Add(new Grip(1, witness1dir));
			grips.Add(new Grip(2, witness2dir));
			grips.Add(new Grip(3, textPosition));
			grips.Add(new Grip(4, dimLinePosition));
		}

		public override void Transform(Matrix2d matrix)
		{
			
			// Clear cached drawing data before the points move so nothing stale is drawn.
			Uncache();
			
			this.center.Transform(matrix);
			this.witness1dir.Transform(matrix);
			this.witness2dir.Transform(matrix);
			this.textPosition.Transform(matrix);
			this.dimLinePosition.Transform(matrix);
		}

		public override Entity Copy()
		{
			return new EntityDimAngular(this);
		}
		#endregion
		
		protected override void ComputeParts(DimensionSettings dset, out Arc2d dimArc, out Line2d witness1, out Line2d witness2, out Point2d arrow1, out Point2d arrow2, out bool flippedArrows, out string dimtext)
		{
			dimArc=GetRawDimensionLine();
			
			arrow1=dimArc.Start;
			arrow2=dimArc.End;
			// Witness lines join each defining point to the matching arc end, so their length
			// follows the arc radius.
			witness1=new Line2d(witness1dir, dimArc.Start);
			witness2=new Line2d(witness2dir, dimArc.End);
			
			flippedArrows=false;
			// The measured value is the arc sweep, which GetRawDimensionLine keeps below PI.
			dimtext=FormatText(text, dset, ad.ajm.dkb(), dimArc.SweepAngle, true);
		}
		
		#region Stretching Functions
		
		public override void SketchStretched(XORDrawer s, List<Grip> grips, Vector2d stretch)
		{
			
			if(grips.Count>0)
			{
				// Stretch a throwaway copy so the preview leaves this entity unchanged.
				EntityDimAngular tmp=new EntityDimAngular(this);
				tmp.UndefineBasicProperties();
				tmp.Stretch(grips, stretch);
				
				tmp.DirectDraw(s.GetPainter(), new RegenData(CoreAPI.CurrentDrawing, s.GetPainter()), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
			}
			
		}

		public override void Stretch(List<Grip> grips, Vector2d stretch)
		{
			
			Grip g=grips[0];
			bool regenTextPos=false;
			
			if(g.ID==0)
				Transform(Matrix2d.CreateTranslation(stretch.x, stretch.y));
			else if(g.ID==1)
			{
				witness1dir+=stretch;
				regenTextPos=true;
			}
			else if(g.ID==2)
			{
				witness2dir+=stretch;
				regenTextPos=true;
			}
			else if(g.ID==3)
			{
				// Text stays at its current radius and only changes angle: text 10 units from
				// center, dragged anywhere, lands on the radius-10 circle at the new angle.
				double r=center.Distance(textPosition);
				double a=center.Angle(textPosition+stretch);
				
				textPosition=center.Polar(a, r);
			}
			else if(g.ID==4)
			{
				dimLinePosition+=stretch;
				regenTextPos=true;
			}
			
			if(regenTextPos)
			{
				// After a witness or arc point moves, any custom text placement is dropped and the
				// text returns to the new arc midpoint.
				Arc2d tmp=GetRawDimensionLine();
				textPosition=tmp.MidPoint;
			}
			
		}
		#endregion
		
		#region Regeneration/DirectDraw Functions
		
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
			
			// In Selected mode the colour from SetDirectPainterAttribs is kept instead of the
			// dimension line and text colours.
			bool nonSelected=!(drawmode==DirectDrawMode.Selected);
			if(nonSelected)
				painter.Color=ColorUtil.DORROTRAIntToRGB(dimsets.LineColor);
			
			Line2d dim1, dim2;
			Arc2d dimlineDraw;
			Point2d arrow1, arrow2;
			bool flippedArrows;
			string dimtext;
			ComputeParts(GetScaledDimSettings(null), out dimlineDraw, out dim1, out dim2, out arrow1, out arrow2, out flippedArrows, out dimtext);
			
			Rectangle2 rtext=null;
			GFXPath textPath=painter.GetTextPath(dimtext, textPosition.x, textPosition.y, dimsets.TextHeight, 0, TextAlign.MiddleCenter, Transform2.Identity);								
			rtext=textPath.Extents;
			// Pad the text box by a quarter of the text height so the arc stops short of the text.
			rtext=rtext.Offset(dimsets.TextHeight*0.25);
			
			Arc2d trim1, trim2;
			// Split the arc around the padded box; either piece may come back null when the box
			// covers that end.
			TrimArcToExtents(new Extents2d(rtext.XMin, rtext.YMin, rtext.XMax, rtext.YMax), dimlineDraw, out trim1, out trim2);

			if(dim1!=null)
				painter.DrawLineT(dim1.X1, dim1.Y1, dim1.X2, dim1.Y2);
			if(dim2!=null)
				painter.DrawLineT(dim2.X1, dim2.Y1, dim2.X2, dim2.Y2);
			if(trim1!=null)
				painter.DrawArcT(trim1.X1, trim1.Y1, trim1.X2, trim1.Y2, trim1.Bulge);
			if(trim2!=null)
				painter.DrawArcT(trim2.X1, trim2.Y1, trim2.X2, trim2.Y2, trim2.Bulge);
			
			DrawArrow(painter, dimlineDraw.Start, dimlineDraw.StartTangent, dimsets);
			// The end tangent is reversed so the second arrow faces the opposite way along the arc
			// from the first.
			DrawArrow(painter, dimlineDraw.End, dimlineDraw.EndTangent+Math.PI, dimsets);
			
			if(nonSelected)
				painter.Color=ColorUtil.DORROTRAIntToRGB(dimsets.TextColor);
			painter.DrawPathT(textPath);
			
		}
		#endregion
	}
}
