/*
 * Picks one curve from a caller-supplied list rather than from viewport entities. Each mouse move
 * hit-tests the list through GetClosestCurves. The overlay draws the candidate as a thick red
 * polyline, or hands it to DrawFunc. A click projects the cursor onto the curve for point and
 * normal, then ends the event.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Point = System.Drawing.Point;

namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// カーブを選択する
	/// </summary>
	class PickICurve : Event3d5x
	{
		public ICurve SelectedCurve;
		public Point MousePos;
		public Point3D SelectedPoint;
		public Vector3D SelectedNormal;
		Action<Entity> DrawFunc;
		List<ICurve> curves;
		EventOption CycleOption = new EventOption("CYCLE", DALVEREX.DORROTRA.LTF.CycleOn, new ShortKey(Keys.N, false, false, false), true, true, true, null, true);
		List<ICurve> CycleSelect = new List<ICurve>();
		Dictionary<Entity, bool> DictSelectable = new Dictionary<Entity, bool>();

		public PickICurve(string Caption,
			List<ICurve> curves,
			IEnumerable<EventOption> extraOptions = null,
			Action<Entity> DrawFunc = null) : base(Caption)
		{
			this.curves = curves;
			this.DrawFunc = DrawFunc;
			vp.Entities.ClearSelection();

			AddOption(CycleOption);
			CycleOption.Enabled = false;
			if (extraOptions != null)
			{
				// Accept is added only when no extra option already uses the default key, so at
				// most one option claims that key.
				bool accept = false;
				foreach (EventOption o in extraOptions)
				{
					if (o.shortkey != null)
						if (o.shortkey.IsDefaultKey())
							accept = true;
					AddOption(o);
				}
				if (!accept)
					AddOption(Accept);
			}
			else
			{
				AddOption(Accept);
			}
		}

		protected override void Startup()
		{
			vp.Redraw();//Levelアップ
			base.Startup();
		}
		//----- VIEWPORT パブリック -----

		public override void DrawOverlayFull(DrawSceneParams myParams)
		{
			// The default drawing is a red, 4-wide wireframe of the curve's vertices. DrawFunc
			// replaces it and is still called when nothing is selected.
			if (SelectedCurve != null)
			{
				if (DrawFunc == null)
				{
					vp.RenderContext.SetColorWireframe(Color.Red);
					vp.RenderContext.EnableThickLines();
					vp.RenderContext.SetLineSize(4, true);
					vp.DrawVertexList(((Entity)SelectedCurve).Vertices);
				}
			}
			DrawFunc?.Invoke((Entity)SelectedCurve);
			base.DrawOverlayFull(myParams);
		}

		public override void OnMouseMove(Point point)
		{
			//候補のカーブを取得する
			List<int> ids = GetClosestCurves(point);
			// GetClosestCurves returns at most one index, so CycleSelect holds zero or one curve
			// and the CYCLE option stays disabled here.
			int cid = -1;


			int cstatus = CycleSelect.Count;

			//候補のインデックスを候補リストに変換する
			CycleSelect.Clear();
			if (ids.Count > 0)
			{
				cid = ids[0];
				foreach (int id in ids)
				{
					CycleSelect.Add(curves[id]);
				}
			}
			//サイクルオプションの状態を更新
			if (CycleSelect.Count > 1)
			{
				CycleOption.caption = DALVEREX.DORROTRA.LTF.CycleOn + ", " + CycleSelect.Count;
				EnableOption(CycleOption, true);
			}
			else
			{
				CycleOption.caption = DALVEREX.DORROTRA.LTF.CycleOn;
				EnableOption(CycleOption, false);
			}
			//
			if (cstatus != CycleSelect.Count) vp.Redraw();


			//候補のカーブが無い場合
			if (cid < 0)
			{
				SelectedCurve = null;
				vp.Redraw();
				return;
			}
			//候補のカーブがある場合
			SelectedCurve = curves[cid];
			// The viewport is redrawn on every move so the overlay follows the cursor.
			vp.Redraw();
		}


		/// <summary>
		/// マウスイベントで使用するマウス座標のカーブのみピックアップ
		/// </summary>
		/// <param name="point">マウス座標</param>
		/// <returns></returns>
		List<int> GetClosestCurves(Point point)
		{
			// Each curve that the cursor projects onto is mapped back to the screen and compared
			// with the cursor, whose Y is flipped to bottom-up. Only hits within 40 screen units
			// count, and the nearest wins. Curves at 12 and 30 return the 12 one; if all are
			// beyond 40, the list is empty.
			List<int> ret = new List<int>();
			double closeness = double.MaxValue;
			int pos = -1;
			for (int i = 0; i < curves.Count; i++)
			{
				if (BevAPI.PointOnCurve(curves[i], point, out double param))
				{
					var p = curves[i].PointAt(param);
					Point3D p1 = vp.WorldToScreen(p);
					Point2D d1 = new Point2D(point.X, vp.Height - point.Y);

					//真下の直線を引く対策
					var d = Point2D.Distance(p1, d1);
					if (d < 40)//カーブの辺のギリギリをクリックしてカーブを選択できるように。
					{
						if (d < closeness)
						{
							closeness = d;
							pos = i;
						}
					}
				}
			}
			if (pos >= 0) ret.Add(pos);

			return ret;
		}


		/// <summary>
		/// 現在のCYCLEオプション
		/// </summary>
		/// <param name="o"></param>
		/// <param name="byshortkey"></param>
		public override void OptionSelected(EventOption o, bool byshortkey)
		{
			// Same wrap-around stepping as in PickEntity, over CycleSelect.
			if (o.id == "CYCLE" && CycleSelect.Count > 1 && SelectedCurve != null)
			{
				int pos = -1;
				for (int i = 0; i < CycleSelect.Count; i++)
				{
					if (CycleSelect[i] == SelectedCurve)
					{
						pos = i;
						break;
					}
				}
				if (pos >= 0)
				{
					pos = (pos + 1) % CycleSelect.Count;
					SelectedCurve = CycleSelect[pos];
					vp.Redraw();
				}
			}
			else
			{
				SelectedCurve = null;
				base.OptionSelected(o, byshortkey);
			}
		}

		//追加
		/// <summary>
		/// カーブの座標
		/// </summary>
		/// <param name="point">マウス座標</param>
		/// <param name="e"></param>
		public override void OnMouseDown(Point point, System.Windows.Forms.MouseEventArgs e)
		{
			if (SelectedCurve != null)
			{
				// If the projection misses, picking continues without ending.
				if (!BevAPI.PointOnCurve(SelectedCurve, point, out SelectedPoint, out SelectedNormal))
					return;

				MousePos = point;

				End();
			}
		}


	}
}
