/*
 * Moves selected entities by two points with a live preview. Copies are added to the viewport and
 * dragged while the originals are hidden. Afterwards the copies are removed and the originals
 * shown again, and if a second point was given they are translated by the base-to-second vector.
 */
using Entity = devDept.Eyeshot.Entities.Entity;
using System.Collections.Generic;
using DALVEREX.DORROTRA;
using devDept.Geometry;
using devDept.Eyeshot.Entities;

namespace Cam2d2.Bev5xV2
{
    class CommandMove
    {

		[Command("Move")]
		public static void Move()
		{
			BevAPI.SetCommand(LTF.Move);
			var ents = BevAPI.SelectEntitites(LTF.SelectObjects, null, false);
			var p1 = BevAPI.GetPoint(LTF.SpecifyBasePoint, null, null, GetPointAccept.None, true);
			Apply(ents, p1);
		}

		public static void Apply(List<Entity> entsorig, Point3D p1)
		{			
			Point3D lastp = new Point3D(p1.X, p1.Y, p1.Z);
			var ents = BevAPI.Copy(entsorig);
			foreach (Entity e in ents)
			{
				BevAPI.Viewport.Entities.Add(e);
			}
			foreach (Entity e in entsorig)
			{
				e.Visible = false;
			}
			BevAPI.Invalidate();


			Point3D p2 = null;
			try
			{
				var mpos = BevAPI.Viewport.currentMousePos;
				// The callback moves the copies only when the cursor's screen position has
				// changed, translating by the step from the last applied point. From base (0,0,0),
				// cursor points (2,0,0) and then (5,0,0) give steps of 2 and then 3.
				p2 = BevAPI.GetPoint(LTF.SpecifySecondPoint, p1, (a, b) =>
				{
					Transformation trm = new Transformation();
					Vector3D v = new Vector3D(lastp, b);
					var newmpos = BevAPI.Viewport.currentMousePos;
					if (newmpos.X != mpos.X || newmpos.Y != mpos.Y)
					{
						trm.Translation(v);
						lastp = new Point3D(b.X, b.Y, b.Z);
						foreach (var e in ents)
						{
							e.TransformBy(trm);
						}
						BevAPI.Viewport.Entities.Regen();
						BevAPI.Viewport.Invalidate();
					}
					mpos = newmpos;
				}, GetPointAccept.Ends, true);
			}
			catch (BreakCommandException)
			{
				BevAPI.ClearSelection();
				return;
			}
			finally
			{
				foreach (Entity e in ents)
				{
					BevAPI.Viewport.Entities.Remove(e);
				}
				foreach (Entity e in entsorig)
				{
					e.Visible = true;
				}
			}
			if (p2 != null)
			{
				// The final move goes directly from p1 to p2 and does not use the preview's
				// accumulated steps.
				Transformation t = new Transformation();
				Vector3D v = new Vector3D(p1, p2);
				t.Translation(v);
				BevAPI.Transform(t, entsorig);
			}
			BevAPI.ClearSelection();
		}
    }
}
