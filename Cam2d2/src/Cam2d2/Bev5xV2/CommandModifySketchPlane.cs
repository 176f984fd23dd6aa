/*
 * Lets the user move or turn the sketch plane. A translucent preview grid follows the mouse along
 * the plane's normal, and a click, a picked point, a rotation point or a typed distance commits a
 * new plane to both the sketch plane and the sketch grid. The plane held at construction is kept,
 * so that cancelling or a failed prompt restores it. Startup builds the preview grid from the
 * sketch grid and Cleanup hides it. The mouse handlers and most options build the new plane from
 * the preview grid's normal.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using DALVEREX.DORROTRA;
using devDept.Eyeshot.Control;
using devDept.Geometry;

namespace Cam2d2.Bev5xV2
{
	class CommandModifySketchPlane
	{
		[Command("ModifySketch")]
		public static void ModifySketch()
		{
			// Without a current sketch plane there is nothing to modify, since the event reads its
			// origin and normal throughout.
			if (BevAPI.Viewport.SketchPlane == null)
			{
				return;
			}
			ModifySketchPlane eve = new ModifySketchPlane(LTF.ModifySketchPlane);
			eve.Run();
		}
	}

	class ModifySketchPlane : Event3d5x
	{
		Point3D pos;
		public ModifySketchPlane(string caption) : base(caption)
		{
			// Point and Rotate have their own ids, but every other option shares one id. Each
			// digit, minus or period key therefore opens the same distance dialog, captioned with
			// that option's text.
			AddOption(new EventOption(ad.ajm.kku(), LTF.Point, new ShortKey(Keys.P),true,true,true));
			AddOption(new EventOption(ad.ajm.lrq(), LTF.Rotate, new ShortKey(Keys.R), true,true,true));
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
			// This is the saved plane that cancelling and failed prompts restore.
			tmp = vp.SketchPlane;
		}

		Plane tmp;	

		protected override void Startup()
		{
			pos = vp.SketchPlane.Origin;
			// Grid 2 is the preview: a clone of the sketch grid at index 1, tinted translucent red
			// and drawn in front. Both indices must exist before the event starts.
			vp.ActiveViewport.Grids[2] = (Grid)vp.ActiveViewport.Grids[1].Clone();
			vp.ActiveViewport.Grids[2].FillColor = Color.FromArgb(50, 255, 0, 0);
			vp.ActiveViewport.Grids[2].AlwaysBehind = false;
			vp.ActiveViewport.Grids[2].Visible = true;
			vp.Invalidate();
			base.Startup();
		}

		public override void OptionSelected(EventOption o, bool byshortkey)
		{
			if (o.id == ad.ajm.kku())
			{
				// The sketch plane is cleared during the pick and restored straight after, before
				// the new plane is derived from it.
				vp.SketchPlane = null;
				Point3D p1 = new Point3D();
				try
				{
					p1 = BevAPI.GetPoint(LTF.SpecifyPoint, null, null, GetPointAccept.None, true);
					vp.SketchPlane = tmp;
					Segment3D seg = new Segment3D(vp.SketchPlane.Origin, vp.SketchPlane.Origin + vp.SketchPlane.AxisZ);
					// The picked point is projected onto the original plane's normal line, and the
					// new plane keeps the preview grid's normal. With origin (0,0,0), normal
					// (0,0,1) and a pick at (5,3,12), the new origin is (0,0,12).
					Plane sketch = new Plane(seg.PointAt(seg.Project(p1)), vp.ActiveViewport.Grids[2].Plane.AxisZ);
					vp.SketchPlane = sketch;
					vp.ActiveViewport.Grids[1].Plane = sketch;
					End();
				}
				catch 
				{
					vp.SketchPlane = tmp;//return to original position if something went wrong
				}
				
			}
			else if (o.id == ad.ajm.lrq())
			{
				Point3D p2 = new Point3D();
				try
				{
					// The preview grid is hidden while the direction is chosen.
					vp.ActiveViewport.Grids[2].Visible = false;
					vp.Invalidate();
					p2 = BevAPI.GetPoint(ad.ajm.wnf(), tmp.Origin, null, GetPointAccept.None, true);
					Vector3D r = new Vector3D(tmp.Origin, p2);
					r.Normalize();
					// Negating the cross product gives Z × r, so the new X axis points at the
					// picked point and the normal is unchanged. For r (0,1,0) and Z (0,0,1), s is
					// (-1,0,0).
					Vector3D s = Vector3D.Cross(r, tmp.AxisZ);
					s.Negate();
					Plane plane = new Plane(tmp.Origin, r, s);
					vp.SketchPlane = plane;
					vp.ActiveViewport.Grids[1].Plane = plane;
					End();
				}
				catch
				{
					vp.SketchPlane = tmp;
				}
			}
			else if (o.id == ad.ajm.vzp())
			{
				using (var di = new DistanceInput(o.caption))
				{
					if (di.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					{
						// The normal is cloned so that setting its length does not alter the
						// current plane's own normal; a distance of 5 moves the origin 5 units
						// along it.
						Vector3D v = (Vector3D)vp.SketchPlane.AxisZ.Clone();
						v.Length = di.Distance;
						// This normal is also cloned, so the committed plane shares no vector
						// object with the preview grid.
						Plane plane = new Plane(vp.SketchPlane.Origin + v, (Vector3D)vp.ActiveViewport.Grids[2].Plane.AxisZ.Clone());
						vp.SketchPlane = plane;
						vp.ActiveViewport.Grids[1].Plane = plane;
						End();
					}
				}
			}
			else
			{		
				base.OptionSelected(o, byshortkey);
			}
		}

		public override void OnCancel()
		{
			// Cancelling puts back the plane saved at construction.
			vp.SketchPlane = tmp;
			base.OnCancel();
		}

		public override void Cleanup()
		{
			// Only the preview grid is hidden; the sketch grid keeps whatever plane was committed.
			vp.ActiveViewport.Grids[2].Visible = false;
			base.Cleanup();
		}

		public override void OnMouseMove(System.Drawing.Point point)
		{
			// The nearest approach between the camera ray through the cursor and the plane's
			// normal line sets the preview height. When no such approach is found, the preview
			// stays where it was.
			Segment3D ray = BevAPI.GetCamRay(point);				
			Segment3D seg = new Segment3D(vp.SketchPlane.Origin, vp.SketchPlane.Origin + vp.SketchPlane.AxisZ);			
			Segment3D closest = BevAPI.ClosestSegment(ray, seg);
			if (closest == null)
			{
				return;
			}
			Plane plane = new Plane(closest.P1, vp.ActiveViewport.Grids[2].Plane.AxisZ);
			vp.ActiveViewport.Grids[2].Plane = plane;
			vp.Invalidate();		
		}

		public override void OnMouseDown(System.Drawing.Point point, MouseEventArgs e)
		{
			Segment3D ray = BevAPI.GetCamRay(point);
			Segment3D seg = new Segment3D(vp.SketchPlane.Origin, vp.SketchPlane.Origin + vp.SketchPlane.AxisZ);
			Segment3D closest = BevAPI.ClosestSegment(ray, seg);
			if (closest == null)
			{
				return;
			}
			// This uses the same construction as the mouse-move preview, but commits the result to
			// the sketch plane and sketch grid and ends the event.
			Plane plane = new Plane(closest.P1, (Vector3D)vp.ActiveViewport.Grids[2].Plane.AxisZ.Clone());
			vp.SketchPlane = plane;
			vp.ActiveViewport.Grids[1].Plane = plane;
			End();
		}
	}
}
