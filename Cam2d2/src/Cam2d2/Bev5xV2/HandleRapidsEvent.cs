/*
 * Lets the user change the heights of rapid-move paths held by a RapidsForm, either by dragging
 * them in the 3D viewport or by typing a value after a shortcut. HandleRapidsEvent picks the path
 * under the cursor on mouse move, builds a drag plane on mouse down, and shifts the path's inner
 * vertices by the cursor's Z change while dragging. On mouse up or a typed entry, it writes the
 * new height into frm.rapidinfo and redraws with frm.DrawStops. frm.paths, frm.rapidinfo and
 * frm.appret are read with the same index. HandleRapidsEvent2 opens the form and ends when the
 * form closes.
 */
using Cam2d2;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using DALVEREX.DORROTRA;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Point = System.Drawing.Point;

namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// A path's height is read from a different vertex by position: vertex 0 on the first path, the
	/// last vertex on the last path, and vertex 2 on any other path. Height edits are only taken
	/// when rapidinfo for that path is non-negative or the path is the last one.
	/// </summary>
	public class HandleRapidsEvent : Event3d5x
	{
		RapidsForm frm;
		/// <summary>
		/// The path under the cursor, or the path being dragged; null when nothing is picked.
		/// </summary>
		LinearPath cur;
		bool dragging;
		/// <summary>
		/// The plane that cursor rays are intersected with during a drag; it is null outside a
		/// drag.
		/// </summary>
		Plane dragplane;
		/// <summary>
		/// Z of the previous drag intersection, so each mouse move applies only the change since
		/// the last one.
		/// </summary>
		double Z0;
		/// <summary>
		/// Set on hover: whether the path has an approach at its end or a retract at its start,
		/// whose vertices a drag keeps fixed.
		/// </summary>
		bool hasapproach, hasretract;
		Material2 mat;
		Machine2 mac;

		public HandleRapidsEvent(string Caption, RapidsForm frm)
			: base(Caption)
		{
			// mac supplies ZMaxMovement, the upper limit for every height set here.
			CamAPI.GetMatMacOrDefault(out mat, out mac);
			this.frm = frm;
			AddOption(Accept);
			// Digit keys 0-9 and minus on the top row, the same keys on the numpad, and period all
			// share one option id. The height applied is whatever is typed into the dialog, which
			// is titled with the option's caption.
			AddOption(new EventOption(GetEventName(EventData.GuppyTuner_Adjust_Height_), GetEventName(EventData.GuppyTuner_750mm__30_), new ShortKey(Keys.D0, false, false, false), false, false, false, null, true));
			AddOption(new EventOption(GetEventName(EventData.GuppyTuner_Adjust_Height_), GetEventName(EventData.GuppyTuner_1000mm__40_), new ShortKey(Keys.D1, false, false, false), false, false, false, null, true));
			AddOption(new EventOption(GetEventName(EventData.GuppyTuner_Adjust_Height_), GetEventName(EventData.GuppyTuner_1250mm__50_), new ShortKey(Keys.D2, false, false, false), false, false, false, null, true));
			AddOption(new EventOption(GetEventName(EventData.GuppyTuner_Adjust_Height_), GetEventName(EventData.GuppyTuner_1500mm__60_), new ShortKey(Keys.D3, false, false, false), false, false, false, null, true));
			AddOption(new EventOption(GetEventName(EventData.GuppyTuner_Adjust_Height_), GetEventName(EventData.GuppyTuner_1750mm__70_), new ShortKey(Keys.D4, false, false, false), false, false, false, null, true));
			AddOption(new EventOption(GetEventName(EventData.GuppyTuner_Adjust_Height_), GetEventName(EventData.GuppyTuner_2000mm__80_), new ShortKey(Keys.D5, false, false, false), false, false, false, null, true));
			AddOption(new EventOption(GetEventName(EventData.GuppyTuner_Adjust_Height_), GetEventName(EventData.GuppyTuner_2250mm__90_), new ShortKey(Keys.D6, false, false, false), false, false, false, null, true));
			AddOption(new EventOption(GetEventName(EventData.GuppyTuner_Adjust_Height_), GetEventName(EventData.GuppyTuner_2500mm__100_), new ShortKey(Keys.D7, false, false, false), false, false, false, null, true));
			AddOption(new EventOption(GetEventName(EventData.GuppyTuner_Adjust_Height_), GetEventName(EventData.GuppyTuner_2750mm__110_), new ShortKey(Keys.D8, false, false, false), false, false, false, null, true));
			AddOption(new EventOption(GetEventName(EventData.GuppyTuner_Adjust_Height_), GetEventName(EventData.GuppyTuner_3000mm__120_), new ShortKey(Keys.D9, false, false, false), false, false, false, null, true));
			AddOption(new EventOption(GetEventName(EventData.GuppyTuner_Adjust_Height_), GetEventName(EventData.GuppyTuner_Exact_Height_), new ShortKey(Keys.OemMinus, false, false, false), false, false, false, null, true));
			AddOption(new EventOption(GetEventName(EventData.GuppyTuner_Adjust_Height_), GetEventName(EventData.GuppyTuner_750mm__30_), new ShortKey(Keys.NumPad0, false, false, false), false, false, false, null, true));
			AddOption(new EventOption(GetEventName(EventData.GuppyTuner_Adjust_Height_), GetEventName(EventData.GuppyTuner_1000mm__40_), new ShortKey(Keys.NumPad1, false, false, false), false, false, false, null, true));
			AddOption(new EventOption(GetEventName(EventData.GuppyTuner_Adjust_Height_), GetEventName(EventData.GuppyTuner_1250mm__50_), new ShortKey(Keys.NumPad2, false, false, false), false, false, false, null, true));
			AddOption(new EventOption(GetEventName(EventData.GuppyTuner_Adjust_Height_), GetEventName(EventData.GuppyTuner_1500mm__60_), new ShortKey(Keys.NumPad3, false, false, false), false, false, false, null, true));
			AddOption(new EventOption(GetEventName(EventData.GuppyTuner_Adjust_Height_), GetEventName(EventData.GuppyTuner_1750mm__70_), new ShortKey(Keys.NumPad4, false, false, false), false, false, false, null, true));
			AddOption(new EventOption(GetEventName(EventData.GuppyTuner_Adjust_Height_), GetEventName(EventData.GuppyTuner_2000mm__80_), new ShortKey(Keys.NumPad5, false, false, false), false, false, false, null, true));
			AddOption(new EventOption(GetEventName(EventData.GuppyTuner_Adjust_Height_), GetEventName(EventData.GuppyTuner_2250mm__90_), new ShortKey(Keys.NumPad6, false, false, false), false, false, false, null, true));
			AddOption(new EventOption(GetEventName(EventData.GuppyTuner_Adjust_Height_), GetEventName(EventData.GuppyTuner_2500mm__100_), new ShortKey(Keys.NumPad7, false, false, false), false, false, false, null, true));
			AddOption(new EventOption(GetEventName(EventData.GuppyTuner_Adjust_Height_), GetEventName(EventData.GuppyTuner_2750mm__110_), new ShortKey(Keys.NumPad8, false, false, false), false, false, false, null, true));
			AddOption(new EventOption(GetEventName(EventData.GuppyTuner_Adjust_Height_), GetEventName(EventData.GuppyTuner_3000mm__120_), new ShortKey(Keys.NumPad9, false, false, false), false, false, false, null, true));
			AddOption(new EventOption(GetEventName(EventData.GuppyTuner_Adjust_Height_), GetEventName(EventData.GuppyTuner_Exact_Height_), new ShortKey(Keys.Subtract, false, false, false), false, false, false, null, true));
			AddOption(new EventOption(GetEventName(EventData.GuppyTuner_Adjust_Height_), GetEventName(EventData.GuppyTuner_Max_Height), new ShortKey(Keys.OemPeriod, false, false, false), false, false, false, null, true));
		}

		public override void OptionSelected(EventOption o, bool byshortkey)
		{
			// Every height shortcut is handled here; other options fall through to the base event.
			if (o.id == GetEventName(EventData.GuppyTuner_Adjust_Height_) && cur != null)
			{
				int index = frm.paths.IndexOf(cur);
				if (frm.rapidinfo[index] >= 0.0 || index == frm.rapidinfo.Count - 1)
				{
					using (DistanceInput di = new DistanceInput(o.caption))
					{
						if (di.ShowDialog() == DialogResult.OK)
						{
							// The path leaves the viewport before its vertices change and is added
							// back in purple at weight 3.
							vp.Remove(cur);
							double z = di.Distance;
							// Only an upper bound applies: with ZMaxMovement 2000, a typed 2500
							// becomes 2000.
							if (z > mac.ZMaxMovement)
							{
								z = mac.ZMaxMovement;
							}
							if (index == 0)
							{
								cur.Vertices[0].Z = z;
								frm.rapidinfo[index] = cur.Vertices[0].Z;
							}
							else if (index == frm.rapidinfo.Count - 1)
							{
								cur.Vertices[cur.Vertices.Length - 1].Z = z;
								frm.rapidinfo[index] = cur.Vertices[cur.Vertices.Length - 1].Z;
							}
							else
							{
								// Both vertices of the raised middle segment get the new height,
								// so that segment stays level.
								cur.Vertices[1].Z = cur.Vertices[2].Z = z;
								frm.rapidinfo[index] = cur.Vertices[2].Z;
							}
							frm.lastdef = false;
							cur.LineWeightMethod = colorMethodType.byEntity;
							cur.LineWeight = 3.0f;
							vp.Add(cur, Color.Purple, false);
							// frm.lastdef is cleared before the form redraws its stops.
							frm.DrawStops();
						}
					}
				}
			}
			else
				base.OptionSelected(o, byshortkey);
		}

		public override void DrawOverlayFull(DrawSceneParams myParams)
		{
			if (cur != null)
			{
				// The hovered or dragged path is highlighted in red, thicker than the purple
				// weight-3 drawing.
				vp.Draw(cur, 4.0f, Color.Red, false);
				int index = frm.paths.IndexOf(cur);
				if (frm.rapidinfo[index] >= 0.0 || index == frm.rapidinfo.Count - 1)
				{
					double z = 0.0;
					if (index == 0)
					{
						z = (double)cur.Vertices[0].Z;
					}
					else if (index == frm.rapidinfo.Count - 1)
					{
						z = (double)cur.Vertices[cur.Vertices.Length - 1].Z;
					}
					else
					{
						z = (double)cur.Vertices[2].Z;
					}
					string str = DALVEREX.DORROTRA.Format.DistToString(CoreAPI.CurrentDrawing, z, false, true);
					Color color = BevAPI.IsDarkBackground ? Color.White : Color.Black;
					// The label sits 10 pixels right of and above the cursor; Y is flipped because
					// mouse Y counts from the top while this point counts from the bottom.
					var pt = new Point2D(BevAPI.Viewport.currentMousePos.X + 10, BevAPI.Viewport.Height - BevAPI.Viewport.currentMousePos.Y + 10);
					BevAPI.Viewport.Draw(str, pt, color, 8.25f, ContentAlignment.BottomLeft, FontStyle.Regular);
				}
			}
		}

		public override void OnMouseDown(Point point, MouseEventArgs e)
		{
			if (cur != null)
			{
				dragging = true;
				// The plane passes through the path's start, end and midpoint, so dragging follows
				// the path's own vertical plane.
				dragplane = new Plane(cur.StartPoint, cur.EndPoint, cur.PointAt(cur.Domain.Mid));
				// Collinear points give a zero normal; the camera near plane is then used instead.
				if (dragplane.AxisZ.Length <= 0)
				{
					dragplane = BevAPI.Viewport.ActiveViewport.Camera.NearPlane;
				}
				if (BevAPI.GetCamRay(point).IntersectWith(dragplane, true, out var intpt))
				{
					Z0 = intpt.Z;
					// The path is taken out of the viewport while dragging and is drawn only by
					// the red overlay. If the ray misses the plane, the drag does not start.
					vp.Remove(cur);
				}
				else
				{
					dragging = false;
				}
				vp.Redraw();
			}
		}

		public override void OnMouseUp(Point point)
		{
			if (dragging)
			{
				int index = frm.paths.IndexOf(cur);
				// As with the typed input, releasing a drag stores the height where rapidinfo
				// is non-negative, or on the last path.
				if (frm.rapidinfo[index] >= 0.0 || index == frm.rapidinfo.Count - 1)
				{
					if (index == 0)
					{
						frm.rapidinfo[index] = cur.Vertices[0].Z;
					}
					else if (index == frm.rapidinfo.Count - 1)
					{
						frm.rapidinfo[index] = cur.Vertices[cur.Vertices.Length - 1].Z;
					}
					else
					{
						frm.rapidinfo[index] = cur.Vertices[2].Z;
					}
				}
				// These steps run after every drag, even when the height was not stored in
				// rapidinfo.
				frm.lastdef = false;
				cur.LineWeightMethod = colorMethodType.byEntity;
				cur.LineWeight = 3.0f;
				BevAPI.Viewport.Add(cur, Color.Purple, false);
				frm.DrawStops();
			}
			dragging = false;
			dragplane = null;
		}

		public override void OnMouseMove(Point point)
		{
			if (dragging && dragplane != null)
			{
				if (BevAPI.GetCamRay(point).IntersectWith(dragplane, true, out var intpt))
				{
					var pts = new List<Point3D>();
					int index = frm.paths.IndexOf(cur);
					// On the first path every vertex except the last moves, and the second-to-last
					// also stays when there is an approach. With 4 vertices and an approach,
					// vertices 0 and 1 move, while 2 and 3 stay.
					if (index == 0)
					{
						for (int i = 0; i < cur.Vertices.Length; i++)
						{
							var p = (Point3D)cur.Vertices[i].Clone();
							if (i < cur.Vertices.Length - 1)
							{
								if (!hasapproach || i != cur.Vertices.Length - 2)
								{
									p.Z += intpt.Z - Z0;
								}
							}
							pts.Add(p);
						}
					}
					else
					{
						// On other paths the first and last vertices stay, vertex 1 stays if there
						// is a retract, and the second-to-last stays if there is an approach. With
						// 5 vertices and both present, only vertex 2 moves.
						for (int i = 0; i < cur.Vertices.Length; i++)
						{
							var p = (Point3D)cur.Vertices[i].Clone();
							if (i > 0 && i < cur.Vertices.Length - 1)
							{
								if (!hasretract || i != 1)
								{
									if (!hasapproach || i != cur.Vertices.Length - 2)
									{
										p.Z += intpt.Z - Z0;
									}
								}
							}
							// The last vertex also moves on the final path when its index is at
							// least frm.entcnt.
							if (i == cur.Vertices.Length - 1 && index == frm.paths.Count - 1 && index >= frm.entcnt) p.Z += intpt.Z - Z0;
							pts.Add(p);
						}
					}
					foreach (Point3D q in pts)
					{
						q.Z = Math.Min(q.Z, mac.ZMaxMovement);
					}
					// The rebuilt path replaces the old one in frm.paths, so later IndexOf calls
					// find it. Z0 then moves on: from 100 to an intersection at 130 adds 30, and
					// the next move measures from 130.
					cur = new LinearPath(pts);
					frm.paths[index] = cur;
					vp.Redraw();
					Z0 = intpt.Z;
				}
			}
			else
			{
				// Hover picking: the first LinearPath under the cursor that is the same object as
				// an entry in frm.paths becomes cur.
				cur = null;
				foreach (int i in vp.GetAllEntitiesUnderMouseCursor(point, true))
				{
					var e = vp.Entities[i];
					if (e is LinearPath ent)
					{
						int idx = frm.paths.IndexOf(ent);
						foreach (LinearPath path in frm.paths)
						{
							if (e == path)
							{
								// Approach is taken from this path's appret entry (First) and
								// retract from the previous entry (Second), only for paths whose
								// rapidinfo is non-negative.
								if (idx >= 0 && frm.rapidinfo[idx] >= 0)
								{
									if (idx < frm.appret.Count)
									{
										hasapproach = frm.appret[idx].First.Length > 0;
									}
									else hasapproach = false;
									if (idx > 0)
									{
										hasretract = frm.appret[idx - 1].Second.Length > 0;
									}
								}
								cur = path;
								break;
							}
						}
						if (cur != null) break;
					}
				}
				vp.Redraw();
			}
		}
	}

	/// <summary>
	/// Opens a RapidsForm, which is not modal, for the length of the event and ends the event when
	/// that form closes.
	/// </summary>
	public class HandleRapidsEvent2 : Event3d5x
	{
		RapidsForm frm;
		public HandleRapidsEvent2(string Caption)
			: base(Caption)
		{

		}

		protected override void Startup()
		{
			// Rapids display is turned off while the form is open and turned back on in
			// Frm_FormClosed.
			BevAPI.ShowRapids(false);
			frm = new RapidsForm(false);
			frm.Owner = BevAPI.MainForm;
			frm.FormClosed += Frm_FormClosed;
			frm.Show();
		}

		public override void OnCancel()
		{
			// Closing the form raises FormClosed, so cancelling also restores the rapids display
			// and ends the event.
			frm.Close();
		}

		void Frm_FormClosed(object sender, FormClosedEventArgs e)
		{
			BevAPI.ShowRapids(true);
			End();
		}
	}
}
