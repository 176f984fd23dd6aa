/*
 * An interactive face-picking command for 3D entities. Moving the mouse highlights the surface,
 * solid face or mesh face under the cursor, and clicks turn highlighted entries into selections,
 * or remove them when Shift is held. All candidates live in Permanent, and unselected entries are
 * dropped on the next mouse move. Control-clicking a solid face also selects neighbouring faces
 * that meet it at under 5 degrees. Accept copies the surfaces of selected entries to
 * SelectedSurfaces, and with calccurves each click recomputes the selection's outline curves,
 * drawn in red.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using GuppyGUI;
using DALVEREX.DORROTRA;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Viewport = devDept.Eyeshot.Control.Workspace;
using Entity = devDept.Eyeshot.Entities.Entity;

namespace Cam2d2.Bev5xV2
{
	internal class SelectFaces : Event3d5x
	{
		/// <summary>
		/// Holds at most one entry per face, because IsInPermanent is checked before each add. An
		/// entry can be Highlighted (under the cursor), Selected (picked), or both.
		/// </summary>
		private List<SelectedFacesData2> Permanent = new List<SelectedFacesData2>();

		/// <summary>
		/// Only the keys matter here, since every value written is true. Each entity hovered during
		/// the command is recorded so that Cleanup can reset its colour and selection state.
		/// </summary>
		private Dictionary<Brep, bool> Solids = new Dictionary<Brep, bool>();
		private Dictionary<SelectionMesh, bool> Meshes = new Dictionary<SelectionMesh, bool>();
		private Dictionary<Surface, bool> Surfaces = new Dictionary<Surface, bool>();

		/// <summary>
		/// Stays null until Accept is chosen.
		/// </summary>
		public List<Surface> SelectedSurfaces;

		/// <summary>
		/// Replaced on every click when calccurves is set and stays empty otherwise.
		/// DrawOverlayFull reads it.
		/// </summary>
		public List<CompositeCurve> SelectedCurves = new List<CompositeCurve>();

		private bool calccurves;
		/// <summary>
		/// Accept is always added first, followed by any extra options in the order given.
		/// </summary>
		public SelectFaces(string Caption, IEnumerable<EventOption> extraOptions = null, bool calccurves = false) : base(Caption + TMTR + LTF.ControlTangent + MTPR)
		{
			this.calccurves = calccurves;
			AddOption(Accept);
			if (extraOptions != null)
			{
				foreach (var v in extraOptions)
				{
					AddOption(v);
				}
			}
		}


		/// <summary>
		/// Clears any entity, face or mesh selection left from before, so that stale marks are not
		/// taken as picks.
		/// </summary>
		protected override void Startup()
		{
			vp.Entities.ClearSelection();
			foreach (var e in vp.Entities)
			{
				if (e is Brep)
				{
					(e as Brep).ClearFacesSelectionForAllInstances();
				}
				else if (e is SelectionMesh)
				{
					(e as SelectionMesh).ClearSelection();
					(e as SelectionMesh).ClearHighlight();
				}
			}
			if (BevAPI.MainForm.MeshFaceSelection)
			{
				BevAPI.ConvertMeshEnts();
			}
			vp.Invalidate();
		}

		public override void OptionSelected(EventOption o, bool byshortkey)
		{
			if (o == Accept)
			{
				// Surfaces are collected only from selected entries, so a face that is merely
				// hovered is not accepted.
				SelectedSurfaces = new List<Surface>();
				foreach (var e in Permanent)
				{
					if (e.Selected) SelectedSurfaces.AddRange(e.surfs);
				}
				End();
			}
			// Runs for Accept as well, after End.
			base.OptionSelected(o, byshortkey);
		}



		public override void Cleanup()
		{
			vp.Entities.ClearSelection();
			foreach (var s in Surfaces.Keys)
			{
				s.Color = BevAPI.MainForm.GetSurfaceColor();
			}

			foreach (var s in Solids.Keys)
			{
				s.ClearFacesSelectionForAllInstances();
				// Solids touched by the command are left not selectable, and their per-face colour
				// overrides are removed.
				s.SelectionMode = devDept.Eyeshot.selectionFilterType.NotSelectable;
				s.RegenMode = devDept.Eyeshot.Entities.regenType.RegenOnly;
				s.Color = BevAPI.MainForm.GetSurfaceColor();
				foreach (var f in s.Faces)
				{
					f.Color = null;
				}

			}
			foreach (var s in Meshes.Keys)
			{
				s.ClearSelection();
				s.ClearHighlight();
			}
			// Regenerates after the colour and regen-mode changes so that they appear on the next
			// draw.
			vp.Entities.Regen();
			vp.Invalidate();
		}

		/// <summary>
		/// Acts only on the entry highlighted by the last mouse move. Shift plus click drops that
		/// entry if it is selected, and a plain click selects it if it is not. Example:
		/// Control-clicking face 4 of a solid whose search returns {4, 7, 9} skips 4, which is
		/// already stored, and adds 7 and 9 as selected.
		/// </summary>
		public override void OnMouseDown(System.Drawing.Point point, System.Windows.Forms.MouseEventArgs e)
		{
			var shift = CoreAPI.IsShiftDown();
			// Removals are collected first because Permanent cannot be changed while it is being
			// enumerated.
			List<SelectedFacesData2> todel = new List<SelectedFacesData2>();
			List<int> faceidx = new List<int>();
			Brep brep = null;
			foreach (var p in Permanent)
			{
				if (shift && p.Selected && p.Highlighted)
				{
					todel.Add(p);
				}
				else if (!shift && !p.Selected && p.Highlighted)
				{
					p.Selected = true;
					p.Highlighted = false;
					if (p.faceidx >= 0 && CoreAPI.IsControlDown())
					{
						brep = p.solid;
						if (brep != null)
						{
							faceidx = TestAdjacent(brep, p.faceidx);
						}
					}
				}
			}
			foreach (var d in todel)
			{
				Permanent.Remove(d);
			}
			foreach (var i in faceidx)
			{
				var p = new SelectedFacesData2(brep, i);
				if (IsInPermanent(p) == null)
				{
					p.Selected = true;
					p.Highlighted = false;
					Permanent.Add(p);
				}
			}
			// Curves are rebuilt from the whole selection, so removing a face also removes its
			// outline.
			if (calccurves)
			{
				SelectedCurves = CalcCurves(Permanent);
			}
		}


		public override void DrawOverlayFull(DrawSceneParams myParams)
		{
			foreach (var c in SelectedCurves)
			{ 
				vp.Draw(c, 3, Color.Red, true);
			}
		}

		/// <summary>
		/// Returns whether any entry was highlighted, which lets OnMouseMove redraw when the cursor
		/// leaves every entity. Selected entries stay in the list but lose their highlight.
		/// </summary>
		private bool RemoveHighlighted()
		{
			List<SelectedFacesData2> listToRemove = new List<SelectedFacesData2>();
			var highlighted = false;
			foreach (var p in Permanent)
			{
				if (p.Highlighted) highlighted = true;
				if (!p.Selected && p.Highlighted) listToRemove.Add(p);
				p.Highlighted = false;
			}
			foreach (SelectedFacesData2 k in listToRemove)
			{
				Permanent.Remove(k);
			}
			return highlighted;
		}

		/// <summary>
		/// Only one entry is highlighted at a time. A Brep face comes from the closest triangle's
		/// FaceIndex, and a mesh face comes from mesh.FaceIndex of the triangle index.
		/// </summary>
		public override void OnMouseMove(System.Drawing.Point point)
		{
			var repaint = RemoveHighlighted();
			var selectedEntityIndex = vp.GetEntityUnderMouseCursor(point, true);
			if (selectedEntityIndex >= 0)
			{
				var entity = vp.Entities[selectedEntityIndex];
				if (entity is Surface)
				{
					var surface = entity as Surface;
					var sf = new SelectedFacesData2(surface);
					var inperm = IsInPermanent(sf);
					if (inperm == null)
					{
						inperm = sf;
						Permanent.Add(inperm);
					}
					inperm.Highlighted = true;
					Surfaces[surface] = true;
				}
				else if (entity is Brep)
				{
					var brep = entity as Brep;
					// Only the first hit is used.
					var iList = vp.FindClosestTriangle(brep, point);
					if (iList.Count > 0)
					{
						{
							var sf = new SelectedFacesData2(brep, iList[0].FaceIndex);
							var inperm = IsInPermanent(sf);
							if (inperm == null)
							{
								inperm = sf;
								Permanent.Add(inperm);
							}
							inperm.Highlighted = true;
							Solids[brep] = true;
						}
					}
				}
				else if (entity is SelectionMesh)
				{
					var mesh = entity as SelectionMesh;
					var iList = vp.FindClosestTriangle(mesh, point);
					if (iList.Count > 0)
					{
						{
							var sf = new SelectedFacesData2(mesh, mesh.FaceIndex(iList[0].TriangleIndex));
							var inperm = IsInPermanent(sf);
							if (inperm == null)
							{
								inperm = sf;
								Permanent.Add(inperm);
							}
							inperm.Highlighted = true;
							Meshes[mesh] = true;
						}
					}
				}


				vp.Invalidate();
			}
			else if (repaint)
			{
				vp.Invalidate();
			}

		}

		private Dictionary<int, Surface> SDict = new Dictionary<int, Surface>();

		/// <summary>
		/// SDict is reset for each search, so the surface cache never spans two clicks. The
		/// returned keys include the starting face and are in no guaranteed order.
		/// </summary>
		private List<int> TestAdjacent(Brep s, int faceindex)
		{
			SDict = new Dictionary<int, Surface>();
			Dictionary<int, bool> selectedFaces = new Dictionary<int, bool>();
			selectedFaces[faceindex] = true;
			GuppyGUI.Window waitform = BevAPI.ShowNonModalInfo(LTF.Working, "");
			FindAdjacent(s, faceindex, selectedFaces);
			waitform.Dispose();

			return selectedFaces.Keys.ToList();
		}
		/// <summary>
		/// Runs a depth-first search across edges that have at least two parent faces, and
		/// recursion carries it along any chain of smoothly joined faces. Pressing Escape returns
		/// from the current call only, and callers higher in the recursion continue their own
		/// loops.
		/// </summary>
		private void FindAdjacent(Brep s, int faceindex, Dictionary<int, bool> selectedFaces)
		{
			var f = s.Faces[faceindex];
			if (!SDict.ContainsKey(faceindex))
			{
				// Keeps only the first converted surface, and each face is converted at most once
				// per search.
				SDict[faceindex] = f.ConvertToSurface(null)[0];
			}
			var surf = SDict[faceindex];
			foreach (var l in f.Loops)
			{
				foreach (var edge in l.Segments)
				{
					if (CoreAPI.IsEscapeDown()) return;
					var parents = s.Edges[edge.CurveIndex].Parents;
					if (parents.Length > 1)
					{
						var idx = parents[0];
						// When parents[0] is this face, parents[1] is taken instead. If both equal
						// this face, the check below skips the edge.
						if (idx == faceindex) idx = parents[1];
						if (idx != faceindex && !selectedFaces.ContainsKey(idx))
						{
							var crv = s.Edges[edge.CurveIndex].Curve;
							var p3d = crv.PointAt(crv.Domain.Mid);
							if (!SDict.ContainsKey(idx))
							{
								SDict[idx] = s.Faces[idx].ConvertToSurface(null)[0];
							}
							var newsurf = SDict[idx];
							surf.Project(p3d, out Point2D uv1);
							newsurf.Project(p3d, out Point2D uv2);

							var nV1 = surf.Normal(uv1);
							var nV2 = newsurf.Normal(uv2);
							nV1.Normalize();
							nV2.Normalize();
							// The normals are compared at the midpoint of the shared edge,
							// projected onto both surfaces. The limit is 5/180·π ≈ 0.0873 rad, so
							// faces meeting at 3 degrees join and faces at 10 degrees do not.
							if (Vector3D.AngleBetween(nV1, nV2) < 5.0 / 180.0 * Math.PI)
							{
								selectedFaces[idx] = true;
								FindAdjacent(s, idx, selectedFaces);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Runs a linear search and returns the stored instance, so callers change the flags on the
		/// entry already in Permanent.
		/// </summary>
		private SelectedFacesData2 IsInPermanent(SelectedFacesData2 p)
		{
			foreach (var t in Permanent)
			{
				if (t.IsEqual(p)) return t;
			}
			return null;
		}

		/// <summary>
		/// Takes the edges of every surface of every selected entry.
		/// </summary>
		private List<CompositeCurve> CalcCurves(List<SelectedFacesData2> sel)
		{
			List<ICurve> crvs = new List<ICurve>();
			foreach (var p in sel)
			{
				if (p.Selected)
				{
					foreach (var s in p.surfs)
					{
						crvs.AddRange(s.ExtractEdges());

					}
				}
			}
			return MergeCurves(crvs);
		}

		/// <summary>
		/// An edge shared by two selected faces appears twice and both copies cancel, which leaves
		/// the outline. Example: two adjacent rectangles give 8 edges, the shared pair is removed,
		/// and the remaining 6 join into one closed loop.
		/// </summary>
		public static List<CompositeCurve> MergeCurves(List<ICurve> curves)
		{
			RemoveOverlappingCurves(ref curves);
			return JoinCurves(curves, 0.001);
		}

		/// <summary>
		/// For each curve, only the first later curve that overlaps it is paired with it, and both
		/// are nulled. The caller's list is nulled in place before the parameter is replaced by the
		/// survivors.
		/// </summary>
		private static void RemoveOverlappingCurves(ref List<ICurve> curves)
		{
			List<ICurve> ret = new List<ICurve>();
			for (int i = 0; i < curves.Count; ++i)
			{
				if (curves[i] == null) continue;
				for (int k = i + 1; k < curves.Count; ++k)
				{
					if (curves[k] == null) continue;
					if (IsAdjacent(curves[i], curves[k], 0.1))
					{
						curves[i] = null;
						curves[k] = null;
						break;
					}
				}
				if (curves[i] != null) ret.Add(curves[i]);
			}
			curves = ret;
		}

		/// <summary>
		/// Regenerates a curve that has no bounding box, using the viewport's refinement deviation
		/// or 0.1. Curves whose boxes do not overlap are rejected quickly. Example: a from (0,0,0)
		/// to (10,0,0) and b from (10,0,0) back to (0,0,0) give e1a = e1b = 0 and e1c = e1d = 10.
		/// That takes the reversed branch, and a's midpoint (5,0,0) lies on b, so the result is
		/// true.
		/// </summary>
		private static bool IsAdjacent(ICurve a, ICurve b, double acc)
		{
			double tol = 0.1;
			if (BevAPI.Viewport != null) tol = BevAPI.Viewport.GetVisualRefinementDeviation();
			if ((a as Entity).BoxMin == null) (a as Entity).Regen(tol);
			if ((b as Entity).BoxMin == null) (b as Entity).Regen(tol);
			var extentsA = new Extents3d((a as Entity).BoxMin, (a as Entity).BoxMax);
			var extentsB = new Extents3d((b as Entity).BoxMin, (b as Entity).BoxMax);
			if (!extentsA.Overlaps(extentsB)) return false;

			var e1a = a.StartPoint.DistanceTo(b.EndPoint);
			var e1b = a.EndPoint.DistanceTo(b.StartPoint);
			var e1c = a.StartPoint.DistanceTo(b.StartPoint);
			var e1d = a.EndPoint.DistanceTo(b.EndPoint);
			if (e1a < acc && e1b < acc)
			{
				if (BevAPI.GreaterEqual(e1c, e1a) && BevAPI.GreaterEqual(e1c, e1b) && BevAPI.GreaterEqual(e1d, e1a) && BevAPI.GreaterEqual(e1d, e1b))
				{
					Point3D p = a.PointAt(a.Domain.Mid);
					b.Project(p, out double rp);
					Point3D p2 = b.PointAt(rp);
					if (p.DistanceTo(p2) < acc) return true;
				}
			}
			else if (e1c < acc && e1d < acc)
			{
				if (BevAPI.GreaterEqual(e1a, e1c) && BevAPI.GreaterEqual(e1a, e1d) && BevAPI.GreaterEqual(e1b, e1c) && BevAPI.GreaterEqual(e1b, e1d))
				{
					Point3D p = a.PointAt(a.Domain.Mid);
					b.Project(p, out double rp);
					Point3D p2 = b.PointAt(rp);
					if (p.DistanceTo(p2) < acc) return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Empties the input list. Each chain starts with the first curve remaining and grows until
		/// it closes or nothing is attached, so a chain can end up open.
		/// </summary>
		private static List<CompositeCurve> JoinCurves(List<ICurve> curves, double acc)
		{
			List<CompositeCurve> ret = new List<CompositeCurve>();
			while (curves.Count > 0)
			{
				List<ICurve> loop = new List<ICurve>();
				loop.Add(curves[0]);
				curves.RemoveAt(0);
				while (FindNextAndRemove(curves, loop, acc)) { }
				ret.Add(new CompositeCurve(loop));
			}
			return ret;
		}

		/// <summary>
		/// Stops when no curves remain or the chain's ends are closer than acc. Otherwise it takes
		/// the curve with an endpoint nearest to either end of the chain, however far away it is.
		/// It rejects that curve only when the chain's own gap is smaller.
		/// </summary>
		private static bool FindNextAndRemove(List<ICurve> curves, List<ICurve> loop, double acc)
		{
			if (curves.Count <= 0) return false;
			var closed = loop[0].StartPoint.DistanceTo(loop[loop.Count - 1].EndPoint);
			if (closed < acc) return false;
			int bestIdx = -1; double bestVal = double.MaxValue;
			var p0 = loop[loop.Count - 1].EndPoint;
			var p1 = loop[0].StartPoint;
			for (int i = 0; i < curves.Count; ++i)
			{
				var a = curves[i].StartPoint.DistanceTo(p0);
				var b = curves[i].EndPoint.DistanceTo(p0);
				var c = curves[i].StartPoint.DistanceTo(p1);
				var d = curves[i].EndPoint.DistanceTo(p1);
				var val = BevAPI.Min(a, b, c, d);
				if (val < bestVal)
				{
					bestIdx = i;
					bestVal = val;
				}
			}
			if (bestIdx < 0) return false;
			if (closed < bestVal) return false;
			AddCurve(loop, curves[bestIdx]);
			curves.RemoveAt(bestIdx);
			return true;
		}

		/// <summary>
		/// Orients c to fit the chain. If its start is nearest the tail it is appended, and if its
		/// end is nearest the tail it is reversed and appended. If its start is nearest the head it
		/// is reversed and prepended, and otherwise it is prepended as is. Ties go to the earlier
		/// case.
		/// </summary>
		private static void AddCurve(List<ICurve> loop, ICurve c)
		{
			var p0 = loop[loop.Count - 1].EndPoint;
			var p1 = loop[0].StartPoint;
			var a = c.StartPoint.DistanceTo(p0);
			var b = c.EndPoint.DistanceTo(p0);
			var d = c.StartPoint.DistanceTo(p1);
			var e = c.EndPoint.DistanceTo(p1);
			if (a <= b && a <= d && a <= e) { loop.Add(c); return; }
			if (b <= a && b <= d && b <= e) { c.Reverse(); loop.Add(c); return; }
			if (d <= a && d <= b && d <= e) { c.Reverse(); loop.Insert(0, c); return; }
			loop.Insert(0, c);
		}

		// The brackets around the caption's hint; like Lex, each gives an empty string.
		static string TMTR { get { return string.Empty; } }
		static string MTPR { get { return string.Empty; } }
	}
}
