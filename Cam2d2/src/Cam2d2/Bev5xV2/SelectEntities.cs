/*
 * Runs an interactive selection command in the Eyeshot viewport, letting the user pick single
 * entities or drag a box, and optionally narrowing what can be picked to toolpaths, surfaces or
 * curves. The constructor records each entity's Selectable flag, applies the optional filter and
 * registers the options. Mouse events then drive a small state machine: a press starts a pick,
 * moving sideways more than 10 pixels switches to a box mode, and the next press or release
 * applies it in EndSelection. Cleanup puts the saved Selectable flags back, and OnCancel clears
 * every selection, including Brep faces and mesh triangles.
 */
using Entity = devDept.Eyeshot.Entities.Entity;
using DALVEREX.DORROTRA;

using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Cam2d2.Bev5xV2
{
	class SelectEntities : Event3d5x
	{
		/// <summary>
		/// Each entity's Selectable flag as it was when the command started; the mode toggles and
		/// Cleanup restore flags from here.
		/// </summary>
		Dictionary<Entity, bool> DictSelectable = new Dictionary<Entity, bool>();
		/// <summary>
		/// True adds to the selection and false removes from it; StartSelection sets it from the
		/// Shift key at each press.
		/// </summary>
		bool select = true;

		/// <summary>
		/// For curves picked by a single click, the point on the curve nearest the click, as found
		/// by BevAPI.PointOnCurve.
		/// </summary>
		public Dictionary<devDept.Eyeshot.Entities.Entity, Point3D> SelPos = new Dictionary<devDept.Eyeshot.Entities.Entity, Point3D>();
		/// <summary>
		/// The order in which entities were selected, taken from selcnt; Breps and SelectionMesh
		/// entities are not recorded here.
		/// </summary>
		public Dictionary<devDept.Eyeshot.Entities.Entity, int> SelOrder = new Dictionary<devDept.Eyeshot.Entities.Entity, int>();

		pickState currPickState;

		bool selecting;
		System.Drawing.Point initialLocation;
		System.Drawing.Point currentLocation;

		selectState selstate;

		bool allowfaceselection;
		int selcnt;

		public SelectEntities(string Caption, bool reselect = true, Func<Entity, bool> Filter = null, IEnumerable<EventOption> extraOptions = null, bool allowfaces = false) : base(Caption)
		{
			allowfaceselection = allowfaces;

			// Meshes are converted first so the loop below sees the converted entities and saves
			// their flags.
			if (BevAPI.MainForm.MeshFaceSelection)
			{
				BevAPI.ConvertMeshEnts();
			}

			vp.Entities.ClearSelection();

			// The saved flag is taken before the filter overwrites it, so the filter's effect can
			// be undone when the command ends.
			foreach(Entity e in vp.Entities)
			{
				if (e is Brep)
				{
					(e as Brep).ClearFacesSelectionForAllInstances();
				}
				
				DictSelectable[e] = e.Selectable;
				if (Filter != null)
				{
					e.Selectable = Filter(e);
				}
			}

			AddOption(Accept);
			AddOption(new EventOption(ad.ajm.vrt(), LTF.SelectAll, new ShortKey(Keys.A, true, false, false), true, true));

			if (Filter == null)
			{
				AddOption(new EventOption(ad.ajm.wqt(), LTF.Toolpaths, new ShortKey(Keys.T, false, false, false), true, true));
				AddOption(new EventOption(ad.ajm.wqu(), LTF.Surfaces, new ShortKey(Keys.S, false, false, false), true, true));
				AddOption(new EventOption(ad.ajm.syx(), LTF.Curves, new ShortKey(Keys.C, false, false, false), true, true));
			}

			if(extraOptions != null)
			{
				foreach(EventOption eo in extraOptions)
				{
					AddOption(eo);
				}
			}
		}

		protected override void Startup()
		{
		}

		public override void OptionSelected(EventOption o, bool byshortkey){
			if(o.id == ad.ajm.vrt()){
				vp.Entities.SelectAll();
				vp.Invalidate();
			}
			else if(o == Accept){
				End();
			}
			else if(o.id == ad.ajm.wqt())
			{
				// Each mode option acts as a toggle: choosing the active mode again gives every
				// entity back its saved flag and returns to All. The options are offered only
				// when no constructor filter is set.
				if (selstate == selectState.Toolpaths)
				{
					foreach (Entity e in vp.Entities)
					{
						// An entity with no saved flag, for example one added after the
						// constructor ran, becomes selectable here.
						e.Selectable = DictSelectable.TryGetValue(e, out bool wasSelectable) ? wasSelectable : true;
					}

					BevAPI.MainForm.SetPrompt(LTF.SelectObjects);
					selstate = selectState.All;
				}
				else
				{
					foreach (Entity e in vp.Entities)
					{
						e.Selectable = e is EntityToolPath;
					}

					BevAPI.MainForm.SetPrompt(LTF.SelectToolpaths);
					selstate = selectState.Toolpaths;
				}
			}
			else if (o.id == ad.ajm.wqu())
			{
				if (selstate == selectState.Surfaces)
				{
					foreach (Entity e in vp.Entities)
					{
						e.Selectable = DictSelectable.TryGetValue(e, out bool wasSelectable) ? wasSelectable : true;
					}

					BevAPI.MainForm.SetPrompt(LTF.SelectObjects);
					selstate = selectState.All;
				}
				else
				{
					foreach (Entity e in vp.Entities)
					{
						e.Selectable = e is Surface || e is Brep || e is SelectionMesh;
					}

					BevAPI.MainForm.SetPrompt(LTF.SelectSurfaces);
					selstate = selectState.Surfaces;
				}
			}
			else if (o.id == ad.ajm.syx())
			{
				if (selstate == selectState.Curves)
				{
					foreach (Entity e in vp.Entities)
					{
						e.Selectable = DictSelectable.TryGetValue(e, out bool wasSelectable) ? wasSelectable : true;
					}

					BevAPI.MainForm.SetPrompt(LTF.SelectObjects);
					selstate = selectState.All;
				}
				else
				{
					foreach (Entity e in vp.Entities)
					{
						e.Selectable = e is ICurve;
					}

					BevAPI.MainForm.SetPrompt(LTF.SelectCurves);
					selstate = selectState.Curves;
				}
			}
			else
			{
				base.OptionSelected(o, byshortkey);
			}
		}

		public override void Cleanup()
		{
			BevAPI.SetInfo(ad.ajm.dkb(), Color.Black);

			foreach (Entity e in vp.Entities)
			{
				if (DictSelectable.TryGetValue(e, out bool wasSelectable))
				{
					e.Selectable = wasSelectable;
				}
			}
		}

		public override void OnCancel()
		{
			vp.Entities.ClearSelection();
			foreach (Entity e in vp.Entities)
			{
				if (e is Brep)
				{
					(e as Brep).ClearFacesSelectionForAllInstances();
				}
				if (e is SelectionMesh)
				{
					(e as SelectionMesh).ClearSelection();
				}
			}
			vp.Invalidate();

			base.OnCancel();
		}

		void StartSelection(System.Drawing.Point point)
		{
			// A press over the view cube starts no selection and leaves the state unchanged.
			if (!vp.ActiveViewport.ViewCubeIcon.Contains(point))
			{
				selecting = true;
				initialLocation = new System.Drawing.Point(point.X, point.Y);
				currentLocation = new System.Drawing.Point(point.X, point.Y);
				currPickState = pickState.Pick;
				// Holding Shift at the press turns this gesture into a deselect.
				select = !Control.ModifierKeys.HasFlag(Keys.Shift);
			}
		}

		void EndSelection(System.Drawing.Point point)
		{
			selecting = false;
			
			int w = currentLocation.X - initialLocation.X;
			int h = currentLocation.Y - initialLocation.Y;
			System.Drawing.Point firstBoxCorner = initialLocation;
			System.Drawing.Point secondBoxCorner = currentLocation;
			// Sorts the corners so the first is the top-left, which the rectangles below need as
			// their origin.
			NormalizeBox(ref firstBoxCorner, ref secondBoxCorner);

			switch (currPickState)
			{
				case pickState.Pick:
					int iTrueEntityUnderMouse = -1;
					int allEntitiesUnderMouseCursorsIndex;
					// The hit list may include non-selectable entities, so the first selectable
					// index wins; -1 means nothing usable was hit.
					var allEntitiesUnderMouseCursor = vp.GetAllEntitiesUnderMouseCursor(currentLocation, true);
					for (allEntitiesUnderMouseCursorsIndex = 0; allEntitiesUnderMouseCursorsIndex < allEntitiesUnderMouseCursor.Length; allEntitiesUnderMouseCursorsIndex++)
					{
						int index = allEntitiesUnderMouseCursor[allEntitiesUnderMouseCursorsIndex];
						if(vp.Entities[index].Selectable)
						{
							iTrueEntityUnderMouse = index;
							break;
						}
					}

					if (iTrueEntityUnderMouse >= 0)
					{
						Entity x = vp.Entities[iTrueEntityUnderMouse];
						// In Surfaces mode with face selection allowed, a Brep gets only the face
						// under the cursor set, instead of the whole entity.
						if (selstate == selectState.Surfaces && x is Brep && allowfaceselection)
						{
							Brep brep = x as Brep;
							var res = vp.FindClosestTriangle(brep, point);
							if (res.Count > 0)
							{
								brep.SelectionMode = selectionFilterType.Face;
								brep.Selected = true;
								brep.SetFaceSelection(res[0].FaceIndex, select);
							}
						}
						else if (selstate == selectState.Surfaces && x is SelectionMesh && allowfaceselection)
						{
							SelectionMesh mesh = x as SelectionMesh;
							var res = vp.FindClosestTriangle(mesh, point);
							if (res.Count > 0)
							{
								mesh.SelectionMode = selectionFilterType.Face;
								mesh.Selected = true;
								mesh.SelectTriangle(res[0].TriangleIndex, true, false);
							}
						}
						else if (x is Brep)
						{
							(x as Brep).SelectionMode = selectionFilterType.Entity;
							(x as Brep).Selected = select;

							// Every face flag is set to match the entity flag, so face and entity
							// selection agree.
							for (int i = 0; i < (x as Brep).Faces.Length; i++)
							{
								(x as Brep).SetFaceSelection(i, select);
							}
						}
						else if (x is SelectionMesh)
						{
							(x as SelectionMesh).SelectionMode = selectionFilterType.Entity;
							(x as SelectionMesh).Selected = select;
							(x as SelectionMesh).ClearSelection();
						}
						else
						{
							vp.Entities[iTrueEntityUnderMouse].Selected = select;
							SelOrder[vp.Entities[iTrueEntityUnderMouse]] = selcnt++;

							if (vp.Entities[iTrueEntityUnderMouse] is ICurve)
							{
								ICurve selc = vp.Entities[iTrueEntityUnderMouse] as ICurve;
								// secondBoxCorner is the bottom-right corner of the normalized
								// box; with no mouse movement it equals the press point.
								if (BevAPI.PointOnCurve(selc, secondBoxCorner, out double t))
								{
									SelPos[vp.Entities[iTrueEntityUnderMouse]] = selc.PointAt(t);
								}
							}
						}
					}
					else
					{
						// A click on empty space keeps the gesture open, so the next mouse move
						// draws a box, and the next press or release applies it.
						selecting = true;
					}
					break;
				case pickState.Crossing:
					// A zero width or height means no box was dragged, so nothing is selected; for
					// example, a press at (40,40) and a release at (40,90) gives w = 0.
					if (w != 0 && h != 0)
					{
						System.Drawing.Rectangle r = new System.Drawing.Rectangle(firstBoxCorner, new System.Drawing.Size(Math.Abs(w), Math.Abs(h)));
						int[] entityIndices = vp.GetAllCrossingEntities(r, true);
						for (int i = 0; i < entityIndices.Length; i++)
						{
							Entity e = vp.Entities[entityIndices[i]];
							if (e is Brep)
							{
								(e as Brep).SelectionMode = selectionFilterType.Entity;
								(e as Brep).Selected = select;

								for (int j = 0; j < (e as Brep).Faces.Length; j++)
								{
									(e as Brep).SetFaceSelection(j, select);
								}
							}
							else
							{
								SelOrder[vp.Entities[entityIndices[i]]] = selcnt++;
								vp.Entities[entityIndices[i]].Selected = select;
							}
						}
					}
					break;
				case pickState.Enclosed:
					if (w != 0 && h != 0)
					{
						System.Drawing.Rectangle r = new System.Drawing.Rectangle(firstBoxCorner, new System.Drawing.Size(Math.Abs(w), Math.Abs(h)));
						var entityIndices = vp.GetAllEnclosedEntities(r);
						for (int i = 0; i < entityIndices.Length; i++)
						{
							Entity e = vp.Entities[entityIndices[i]];
							if (e is Brep)
							{
								(e as Brep).SelectionMode = selectionFilterType.Entity;
								(e as Brep).Selected = select;

								for (int j = 0; j < (e as Brep).Faces.Length; j++)
								{
									(e as Brep).SetFaceSelection(j, select);
								}
							}
							else
							{
								SelOrder[vp.Entities[entityIndices[i]]] = selcnt++;
								vp.Entities[entityIndices[i]].Selected = select;
							}
						}
					}
					break;
			}

			// Counts all selected entities, not only those changed by this gesture, and grows one
			// extent box from their bounding corners.
			int cnt = 0;
			Extents3d ext = new Extents3d();
			foreach(Entity e in vp.Entities)
			{
				if (e.Selected)
				{
					cnt++;
					if (e.BoxMin != null)
					{
						ext.Append(e.BoxMin);
					}
					if (e.BoxMax != null)
					{
						ext.Append(e.BoxMax);
					}
				}
			}

			// Shows the selection count followed by the size of the combined extents along X, Y
			// and Z.
			BevAPI.SetInfo(ad.ajm.dql() + cnt.ToString() + ad.ajm.dne() + ext.DXDYDZString());

			vp.Invalidate();
		}
		enum pickState { Pick, Enclosed, Crossing }

		public override void OnMouseDown(System.Drawing.Point point, MouseEventArgs e)
		{
			// A second press while a box is open (after a click on empty space) completes that box
			// instead of starting a new one.
			if (selecting)
			{
				EndSelection(point);
			}
			else
			{
				StartSelection(point);
			}
		}

		public override void OnMouseUp(System.Drawing.Point point)
		{
			if (selecting)
			{
				EndSelection(point);
			}
		}

		public override void OnMouseMove(System.Drawing.Point point)
		{
			if (selecting)
			{
				int dx = point.X - initialLocation.X;

				// Dragging right more than 10 pixels selects only entities fully inside the box;
				// dragging left more than 10 pixels also selects entities the box crosses; within
				// 10 pixels it stays a single pick.
				if (dx > 10)
				{
					currPickState = pickState.Enclosed;
				}
				else if (dx < -10)
				{
					currPickState = pickState.Crossing;
				}
				else
				{
					currPickState = pickState.Pick;
				}

				currentLocation = new System.Drawing.Point(point.X, point.Y);
				vp.Redraw();
			}
		}

		/// <summary>
		/// Reorders two corners into min and max; for example, (50,80) and (20,30) become (20,30)
		/// and (50,80).
		/// </summary>
		internal static void NormalizeBox(ref System.Drawing.Point p1, ref System.Drawing.Point p2)
		{
			int minX = Math.Min(p1.X, p2.X);
			int minY = Math.Min(p1.Y, p2.Y);
			int maxX = Math.Max(p1.X, p2.X);
			int maxY = Math.Max(p1.Y, p2.Y);

			p1.X = minX; p1.Y = minY;
			p2.X = maxX; p2.Y = maxY;
		}


		public override void DrawOverlay(DrawSceneParams myParams)
		{
			// Only the two box modes draw anything; a single pick has no overlay.
			if (selecting)
			{
				if (currPickState == pickState.Crossing)
				{
					// Crossing boxes are blue with a dotted border, and enclosed boxes are red
					// with a solid border.
					DrawSelectionBox(initialLocation, currentLocation, Color.DarkBlue, true, true);
					return;
				}
				if (currPickState == pickState.Enclosed)
				{
					DrawSelectionBox(initialLocation, currentLocation, Color.DarkRed, true, false);
				}
			}
		}

		enum selectState { All, Toolpaths, Surfaces, Curves }

		void DrawSelectionBox(System.Drawing.Point p1, System.Drawing.Point p2, Color transparentColor, bool drawBorder, bool dottedBorder)
		{
			// Mouse Y grows downward while drawing Y grows upward, so both corners are flipped
			// against the viewport height before they are sorted.
			p1.Y = vp.Height - p1.Y;
			p2.Y = vp.Height - p2.Y;
			NormalizeBox(ref p1, ref p2);
			int[] pr = vp.ActiveViewport.GetViewFrame();
			int l = pr[0];
			int t = pr[1] + pr[3];
			int r = l + pr[2];
			int b = pr[1];
			// Clamps the box one pixel inside the active view frame, whose bottom-left is (pr[0],
			// pr[1]) and whose size is pr[2] by pr[3].
			if (p2.X > r - 1)
				p2.X = r - 1;
			if (p2.Y > t - 1)
				p2.Y = t - 1;
			if (p1.X < l + 1)
				p1.X = l + 1;
			if (p1.Y < b + 1)
				p1.Y = b + 1;
			vp.RenderContext.SetState(blendStateType.SoildBlending);
			// The fill uses alpha 40 so the scene stays visible under the box; the border below
			// uses the same color at full alpha.
			vp.RenderContext.SetColorWireframe(System.Drawing.Color.FromArgb(40, transparentColor.R, transparentColor.G, transparentColor.B), false);
			vp.RenderContext.SetState(rasterizerStateType.CullingOff, false);
			int w = p2.X - p1.X;
			int h = p2.Y - p1.Y;
			// The fill is inset by one pixel so it sits inside the border lines.
			vp.RenderContext.DrawQuad(new RectangleF(p1.X + 1, p1.Y + 1, w - 1, h - 1));
			vp.RenderContext.SetState(blendStateType.Default);
			if (drawBorder)
			{
				vp.RenderContext.SetColorWireframe(System.Drawing.Color.FromArgb(255, transparentColor.R, transparentColor.G, transparentColor.B), false);
				List<Point3D> points = null;
				if (dottedBorder)
				{
					// The stipple stays on only while the border lines are drawn and is turned off
					// right after.
					vp.RenderContext.SetLineStipple(1, 0x0F0F, vp.Viewports[0].Camera);
					vp.RenderContext.EnableLineStipple(true);
				}
				int left = p1.X;
				int right = p2.X;
				// Under Direct3D the vertical edges are shifted one pixel to the right.
				if (vp.RenderContext.IsDirect3D)
				{
					left++;
					right++;
				}
				// Four line segments as vertex pairs: top, right, bottom and left edges of the
				// box.
				points = new List<Point3D>(new Point3D[]
				{
					new Point3D(left, p1.Y), new Point3D(p2.X, p1.Y),
					new Point3D(right, p1.Y), new Point3D(right, p2.Y),
					new Point3D(right, p2.Y), new Point3D(left, p2.Y),
					new Point3D(left, p2.Y), new Point3D(left, p1.Y),
				});
				vp.RenderContext.DrawLines(points.ToArray());
				if (dottedBorder)
				{
					vp.RenderContext.EnableLineStipple(false);
				}
			}
		}
	}
}
