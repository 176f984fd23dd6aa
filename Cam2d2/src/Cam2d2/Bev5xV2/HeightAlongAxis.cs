/*
 * Lets the user pick a height along an axis from a base point and holds it in SelectedHeight.
 * Mouse movement updates the height live from the nearest approach between the camera ray and the
 * axis, and a click commits it. Options set the height from a picked point or a typed distance
 * instead. Each overlay pass draws the axis segment of that height with its value at the midpoint,
 * and passes the height to an optional callback.
 */
using System;
using DALVEREX.DORROTRA;
using System.Windows.Forms;
using System.Drawing;
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Eyeshot.Entities;

namespace Cam2d2.Bev5xV2
{
	class HeightAlongAxis : Event3d5x
	{
		Point3D basepoint;
		Vector3D axis;
		/// <summary>
		/// This callback is optional; it receives the current height on each overlay pass.
		/// </summary>
		Action<double> DrawFunc;
		public double SelectedHeight;
		public HeightAlongAxis(string caption, Point3D bp, Vector3D axis, Action<double> DrawFunc=null) : base(caption)
		{
			basepoint = bp;
			this.axis = axis;
			this.DrawFunc = DrawFunc;
			// Every option except Point shares one id, and each of them opens the distance dialog
			// with its own caption.
			AddOption(new EventOption(ad.ajm.kku(), LTF.Point, new ShortKey(Keys.P), true,true,true));
			AddOption(new EventOption(ad.ajm.vzp(), ad.ajm.dmw(), new ShortKey(Keys.D0)));
			AddOption(new EventOption(ad.ajm.vzp(), ad.ajm.dmx(), new ShortKey(Keys.D1)));
			AddOption(new EventOption(ad.ajm.vzp(), ad.ajm.fmp(), new ShortKey(Keys.D2)));
			AddOption(new EventOption(ad.ajm.vzp(), ad.ajm.fla(), new ShortKey(Keys.D3)));
			AddOption(new EventOption(ad.ajm.vzp(), ad.ajm.fmq(), new ShortKey(Keys.D4)));
			AddOption(new EventOption(ad.ajm.vzp(), ad.ajm.fmr(), new ShortKey(Keys.D5)));
			AddOption(new EventOption(ad.ajm.vzp(), ad.ajm.fms(), new ShortKey(Keys.D6)));
			AddOption(new EventOption(ad.ajm.vzp(), ad.ajm.fmu(), new ShortKey(Keys.D7)));
			AddOption(new EventOption(ad.ajm.vzp(), ad.ajm.fmv(), new ShortKey(Keys.D8)));
			AddOption(new EventOption(ad.ajm.vzp(), ad.ajm.fmw(), new ShortKey(Keys.D9)));
			AddOption(new EventOption(ad.ajm.vzp(), ad.ajm.fis(), new ShortKey(Keys.OemMinus)));
			AddOption(new EventOption(ad.ajm.vzp(), ad.ajm.dmw(), new ShortKey(Keys.NumPad0)));
			AddOption(new EventOption(ad.ajm.vzp(), ad.ajm.dmx(), new ShortKey(Keys.NumPad1)));
			AddOption(new EventOption(ad.ajm.vzp(), ad.ajm.fmp(), new ShortKey(Keys.NumPad2)));
			AddOption(new EventOption(ad.ajm.vzp(), ad.ajm.fla(), new ShortKey(Keys.NumPad3)));
			AddOption(new EventOption(ad.ajm.vzp(), ad.ajm.fmq(), new ShortKey(Keys.NumPad4)));
			AddOption(new EventOption(ad.ajm.vzp(), ad.ajm.fmr(), new ShortKey(Keys.NumPad5)));
			AddOption(new EventOption(ad.ajm.vzp(), ad.ajm.fms(), new ShortKey(Keys.NumPad6)));
			AddOption(new EventOption(ad.ajm.vzp(), ad.ajm.fmu(), new ShortKey(Keys.NumPad7)));
			AddOption(new EventOption(ad.ajm.vzp(), ad.ajm.fmv(), new ShortKey(Keys.NumPad8)));
			AddOption(new EventOption(ad.ajm.vzp(), ad.ajm.fmw(), new ShortKey(Keys.NumPad9)));
			AddOption(new EventOption(ad.ajm.vzp(), ad.ajm.fis(), new ShortKey(Keys.Subtract)));
			AddOption(new EventOption(ad.ajm.vzp(), ad.ajm.dtz(), new ShortKey(Keys.OemPeriod)));
		}

		public override void OptionSelected(EventOption o, bool byshortkey)
		{
			if (o.id == ad.ajm.kku())
			{
				// The sketch plane is cleared during the pick and put back afterwards, including
				// when the prompt fails.
				Plane p = vp.SketchPlane;
				vp.SketchPlane = null;
				Point3D p1 = new Point3D();
				try
				{	
					
					p1 = BevAPI.GetPoint(LTF.SpecifyPoint, null, null, GetPointAccept.None, true);					
					Segment3D seg = new Segment3D(basepoint, basepoint + axis);
					// The height is the picked point's projection onto the axis line. With base
					// (0,0,0), a unit axis (0,0,1) and a pick at (3,4,7), the height is 7.
					SelectedHeight = seg.Project(p1);
					vp.SketchPlane = p;					
					End();
				}
				catch
				{
					vp.SketchPlane = p;
				}
			}
			else if (o.id == ad.ajm.vzp())
			{
				using (var di = new DistanceInput(o.caption))
				{
					if (di.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					{
						// A typed distance is taken as the height directly.
						SelectedHeight = di.Distance;
						End();
					}
				}
			}
			else
			{
				base.OptionSelected(o, byshortkey);
			}
		}

		public override void DrawOverlayFull(DrawSceneParams myParams)
		{
			DrawFunc?.Invoke(SelectedHeight);	
			// The axis is cloned so that setting the length leaves the stored axis unchanged. For
			// a height of 7 in the example above, the line runs to (0,0,7) with its label at
			// (0,0,3.5).
			Vector3D v = (Vector3D)axis.Clone();
			v.Length = SelectedHeight;
			Line l = new Line(basepoint, basepoint + v);
			vp.Draw(l,0,null);
			Point3D mid = l.MidPoint;
			vp.Draw(SelectedHeight.ToString(ad.ajm.ecf()), mid.X, mid.Y, mid.Z, Color.Blue,8.25f);
			base.DrawOverlayFull(myParams);
		}

		public override void OnMouseMove(System.Drawing.Point point)
		{
			Segment3D ray = BevAPI.GetCamRay(point);
			Segment3D seg = new Segment3D(basepoint, basepoint + axis);			
			Segment3D closest = BevAPI.ClosestSegment(ray, seg);
			// The height is reset first, so a cursor with no nearest approach shows a height of
			// zero.
			SelectedHeight = 0;
			if (closest == null)
			{
				return;
			}
			SelectedHeight = seg.Project(closest.P1);
		}

		public override void OnMouseDown(System.Drawing.Point point, MouseEventArgs e)
		{
			Segment3D ray = BevAPI.GetCamRay(point);
			Segment3D seg = new Segment3D(basepoint, basepoint + axis);
			Segment3D closest = BevAPI.ClosestSegment(ray, seg);
			if (closest == null)
			{
				return;
			}
			// This uses the same projection as the mouse-move preview, but the event ends with
			// this height.
			SelectedHeight = seg.Project(closest.P1);	
			End();
		}
	}
}
