/*
 * Picks a curve by clicking clones of the given curves. Startup adds a clone of each curve with
 * line weight 2 to the viewport, and Cleanup removes them. OnMouseDown maps a clicked clone back
 * to its original through the shared list index.
 */
using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot.Entities;
using Point = System.Drawing.Point;

namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// カーブを選択する
	/// </summary>
	class PickICurve2 : Event3d5x
	{
		public ICurve SelectedCurve;
		List<ICurve> curves;
		/// <summary>
		/// ents[i] is the clone of curves[i]; OnMouseDown depends on this parallel order.
		/// </summary>
		List<Entity> ents = new List<Entity>();

		public PickICurve2(string Caption, List<ICurve> curves) : base(Caption)
		{
			this.curves = curves;
			vp.Entities.ClearSelection();
			AddOption(Accept);
		}

		protected override void Startup()
		{
			//セカンド表示
			foreach (ICurve c in curves)
			{
				Entity e = (Entity)((Entity)c).Clone();
				e.LineWeightMethod = colorMethodType.byEntity;
				e.LineWeight = 2;
				ents.Add(e);
				vp.Entities.Add(e);
			}
			vp.Redraw();

			base.Startup();
		}

		public override void Cleanup()
		{
			foreach (var e in ents)
			{
				vp.Entities.Remove(e);
			}
			base.Cleanup();
		}

		/// <summary>
		/// 2つめのカーブをクリック→カーブが見なくなる対策
		/// セカンド表示したエンティティをクリックするようにしたことで解消
		/// </summary>
		/// <param name="point"></param>
		/// <param name="e"></param>
		public override void OnMouseDown(Point point, System.Windows.Forms.MouseEventArgs e)
		{
			// The first id under the cursor that is one of the clones decides; clicks on anything
			// else do nothing.
			int[] ids = vp.GetAllEntitiesUnderMouseCursor(point);
			foreach (int id in ids)
			{
				for (int i = 0; i < ents.Count; i++)
				{
					if (vp.Entities[id] == ents[i])
					{
						SelectedCurve = curves[i];
						End();
						return;
					}
				}
			}
		}


	}
}
