/*
 * Picks one viewport entity under the cursor. Each mouse move gathers the entities under the
 * cursor, applies Filter, puts lines first and highlights the first candidate. The CYCLE option (N
 * key) steps through the candidates when there is more than one. A click projects the cursor onto
 * the chosen surface, quad or curve to fill SelectedPoint and SelectedNormal, restores the
 * highlight color and ends the event.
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
	/// エンティティを一本選択する
	/// </summary>
	class PickEntity : Event3d5x
	{
		/// <summary>
		/// Entity currently painted in the highlight color; its own color is held in
		/// HighlightedColor so it can be put back.
		/// </summary>
		Entity Highlighted;
		public Entity SelectedEntity;
		public Point MousePos;
		public Point3D SelectedPoint;
		public Vector3D SelectedNormal;
		Action<Entity> DrawFunc;
		Func<Entity, bool> Filter;
		/// <summary>
		/// Only the RGB of this color is kept; Highlight recomputes its alpha for each entity.
		/// </summary>
		public Color High = Color.Yellow;
		Color Selected = Color.Red;
		Color HighlightedColor = Color.Yellow;

		EventOption CycleOption = new EventOption("CYCLE", DALVEREX.DORROTRA.LTF.CycleOn, new ShortKey(Keys.N, false, false, false), true, true, true, null, true);
		/// <summary>
		/// Candidates from the last mouse move, in SortByType order; the CYCLE option steps through
		/// this list.
		/// </summary>
		List<Entity> CycleSelect = new List<Entity>();

		public PickEntity(string Caption, Func<Entity, bool> Filter = null, IEnumerable<EventOption> extraOptions = null, Action<Entity> DrawFunc = null) :
			base(Caption)
		{
			this.Filter = Filter;
			this.DrawFunc = DrawFunc;
			AddOption(CycleOption);
			CycleOption.Enabled = false;
			if (extraOptions != null)
			{
				foreach (EventOption o in extraOptions)
				{
					AddOption(o);
				}
			}
			vp.Entities.ClearSelection();
		}

		protected override void Startup()
		{
			vp.CursorShowPickBox = true; //Levelアップ
		}

		//----- VIEWPORT パブリック -----

		public override void DrawOverlayFull(DrawSceneParams myParams)
		{
			// Called even when SelectedEntity is null.
			DrawFunc?.Invoke(SelectedEntity);

			base.DrawOverlayFull(myParams);
		}

		public override void Cleanup()
		{
			// Restores the highlighted entity's own color before the pick box is hidden.
			Highlight(null);
			vp.CursorShowPickBox = false; //Levelアップ
		}

		public override void OnMouseMove(Point point)
		{
			int[] ids = vp.GetAllEntitiesUnderMouseCursor(point);

			//Levelアップ //Levelダウンで全て消えてしまいカーブが選択できなくなった対策
			foreach (int id in ids)
			{
				// A single out-of-range id abandons the whole move, so the previous selection and
				// highlight stay as they were.
				if (id < 0 || id >= vp.Entities.Count)
					return;
			}

			List<int> sl = new List<int>();
			foreach (int id in ids)
			{
				if (Filter == null || Filter(vp.Entities[id]))
				{
					sl.Add(id);
				}
			}
			ids = sl.ToArray();
			ids = SortByType(ids);

			int cid = -1;

			// The previous candidate count is kept so the viewport is redrawn only when the count,
			// and therefore the option caption, changes.
			int cstatus = CycleSelect.Count;
			CycleSelect.Clear();
			if (ids.Length > 0)
			{
				cid = ids[0];
				foreach (int id in ids)
				{
					CycleSelect.Add(vp.Entities[id]);
				}
			}
			//サイクルオプションの状態を更新
			if (CycleSelect.Count > 1)
			{
				// The caption carries the count, e.g. ", 3" for three candidates.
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

			//候補のエンティティが無い場合
			if (cid < 0)
			{
				SelectedEntity = null;
				Highlight(null);
				return;
			}

			// The first sorted candidate wins, so a line takes precedence over other entity types
			// under the cursor.
			SelectedEntity = vp.Entities[cid];
			Highlight(SelectedEntity);

			return;
		}

		/// <summary>
		/// エンティティをタイプ順に並べ変える
		/// </summary>
		/// <param name="ids"></param>
		/// <returns></returns>
		int[] SortByType(int[] ids)
		{
			// Lines come before all other entities, and each group is in ascending index order;
			// ids [5 arc, 2 line, 9 line] become [2, 9, 5].
			var sl = new List<KeyValuePair<int, bool>>();
			foreach (int id in ids)
			{
				sl.Add(new KeyValuePair<int, bool>(id, vp.Entities[id] is Line));
			}

			sl.Sort((a, b) =>
			{
				if (a.Value && b.Value)
					return a.Key.CompareTo(b.Key);
				if (a.Value && !b.Value)
					return -1;
				if (b.Value && !a.Value)
					return 1;
				return a.Key.CompareTo(b.Key);
			});
			List<int> ret = new List<int>();
			foreach (var a in sl)
			{
				ret.Add(a.Key);
			}
			return ret.ToArray();
		}

		//2024 7 16設定色変更対応  変わったのは(entity.Color)→(entity.color) 速いからいいけど Color.YellowでMath.MaxエラーはColor.Yellow.A が０だから
		private void Highlight(Entity ent)
		{
			// Restores the old entity's saved color, then saves the new entity's color, switches
			// it to by-entity coloring and paints it High. Passing the already highlighted entity
			// changes nothing, and the viewport is invalidated only on a change.
			bool change = false;
			if (Highlighted != ent)
			{
				if (Highlighted != null)
				{
					Highlighted.Color = HighlightedColor;
					Highlighted = null;
					change = true;
				}
			}

			if (ent != null && ent != Highlighted)
			{
				Highlighted = ent;
				HighlightedColor = ent.Color; //色設定追加
				ent.ColorMethod = colorMethodType.byEntity;
				// Keeps High's RGB and sets alpha to max(entity alpha, 50); an entity with alpha 0
				// gets 50.
				High = Color.FromArgb(Math.Max(ent.Color.A, (byte)50), High); //色設定追加(View側に飛ばしはじめはColor.black)
				Highlighted.Color = High;    //色設定追加
				change = true;
			}

			if (change)
				vp.Invalidate();
		}

		public override void OptionSelected(EventOption o, bool byshortkey)
		{
			// Advances to the candidate after the current one and wraps around; with three
			// candidates, index 2 goes to 0.
			if (o.id == "CYCLE" && CycleSelect.Count > 1 && SelectedEntity != null)
			{
				int pos = -1;
				for (int i = 0; i < CycleSelect.Count; i++)
				{
					if (CycleSelect[i] == SelectedEntity)
					{
						pos = i;
						break;
					}
				}
				if (pos >= 0)
				{
					pos = (pos + 1) % CycleSelect.Count;
					SelectedEntity = CycleSelect[pos];
					Highlight(SelectedEntity);
				}
			}
			else
			{
				// Any other option clears the selection before the base class handles it.
				SelectedEntity = null;
				base.OptionSelected(o, byshortkey);
			}
		}

		//追加
		/// <summary>
		/// エンティティのマウス座標
		/// </summary>
		/// <param name="point">マウス座標</param>
		/// <param name="e"></param>
		public override void OnMouseDown(Point point, System.Windows.Forms.MouseEventArgs e)
		{

			// A click with no candidate is ignored. Surfaces, quads and curves need a successful
			// projection, otherwise picking continues. Other types end with SelectedPoint and
			// SelectedNormal unchanged.
			if (SelectedEntity != null)
			{
				//Lv3.3【Bev5AX】スプラインバック対策、表面離れ検知
				if (SelectedEntity is devDept.Eyeshot.Entities.Surface || SelectedEntity is devDept.Eyeshot.Entities.Quad)
				{
					if (!BevAPI.PointOnSurface(SelectedEntity, point, out SelectedPoint, out SelectedNormal))
						return;
				}
				else if (SelectedEntity is devDept.Eyeshot.Entities.ICurve)
				{
					if (!BevAPI.PointOnCurve((devDept.Eyeshot.Entities.ICurve)SelectedEntity, point, out SelectedPoint, out SelectedNormal))
						return;
				}
				//
				MousePos = point;
				Highlight(null);
				End();
			}

		}



	}
}
