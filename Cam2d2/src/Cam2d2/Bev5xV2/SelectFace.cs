using System;
using System.Collections.Generic;
using Cam2d2.Bev5xV2;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace Cam2d2.Bev5xV2
{
  /// <summary>
  /// Interactive pick that highlights the face under the cursor while the mouse moves, and on a
  /// click finds a point and normal on one of the highlighted surfaces, then ends. OnMouseMove
  /// rebuilds the Selected list from a standalone Surface, from a Brep face's parametric surfaces,
  /// or from a SelectionMesh face's triangle surfaces. OnMouseDown tests only that list, so a click
  /// that no hover came before finds nothing. The solids and meshes maps remember the entities that
  /// were touched, so ClearSelection and Cleanup can reset them.
  /// </summary>
  class SelectFace : Event3d5x
  {
    /// <summary>
    /// Set together with SelectedNormal and SelectedSurface by OnMouseDown. They stay null when the
    /// event ends through Accept.
    /// </summary>
    public Point3D SelectedPoint = null;
    public Vector3D SelectedNormal = null;
    public Surface SelectedSurface = null;
    /// <summary>
    /// Candidate surfaces under the cursor, cleared and refilled on every mouse move.
    /// </summary>
    private List<Surface> Selected = new List<Surface>();
    /// <summary>
    /// Used as sets, only the keys are ever read.
    /// </summary>
    private Dictionary<Brep, bool> solids = new Dictionary<Brep, bool>();
    private Dictionary<SelectionMesh, bool> meshes = new Dictionary<SelectionMesh, bool>();

    public SelectFace(string Caption, IEnumerable<EventOption> extraOptions = null)
      : base(Caption)
    {
      AddOption(Cam2d2.Bev5xV2.Event3d5x.Accept);

      if (extraOptions != null)
      {
        foreach(EventOption o in extraOptions)
        {
          AddOption(o);
        }
      }
    }

    public override void OptionSelected(EventOption o, bool byshortkey)
    {
      // Accept ends the pick without setting SelectedPoint, so callers must handle nulls.
      if (o == Cam2d2.Bev5xV2.Event3d5x.Accept)
      {
        this.End();
      }

      base.OptionSelected(o, byshortkey);
    }

    protected override void Startup()
    {
      // Drops face highlights left on Breps before this pick starts.
      foreach (Entity entity in this.vp.Entities)
      {
        if (entity is Brep)
        {
          (entity as Brep).ClearFacesSelectionForAllInstances();
        }
      }

      if (BevAPI.MainForm.MeshFaceSelection)
      {
        BevAPI.ConvertMeshEnts();
      }
    }

    public override void Cleanup()
    {
      foreach (Brep b in this.solids.Keys)
      {
        b.ClearFacesSelectionForAllInstances();
        // Restores the entity-level selection mode that OnMouseMove switched to Face.
        b.SelectionMode = devDept.Eyeshot.selectionFilterType.Entity;
      }

      this.ClearSelection();
      this.vp.Invalidate();
    }

    private void ClearSelection()
    {
      vp.Entities.ClearSelection();

      foreach (SelectionMesh s in meshes.Keys)
      {
        s.ClearSelection();
      }
    }

    public override void OnMouseDown(System.Drawing.Point point, System.Windows.Forms.MouseEventArgs e)
    {
      // Only the display highlight is cleared here. The Selected list is kept because the loop
      // below tests it.
      ClearSelection();

      foreach (Surface s in Selected)
      {
        // The first surface that PointOnSurface reports as hit wins. Because these are out
        // parameters, every try overwrites SelectedPoint and SelectedNormal, even on a miss.
        if (BevAPI.PointOnSurface(s, point, out SelectedPoint, out SelectedNormal))
        {
          SelectedSurface = s;
          End();
          return;
        }
      }
    }

    public override void DrawOverlayFull(devDept.Eyeshot.DrawSceneParams myParams)
    {

    }

    public override void OnMouseMove(System.Drawing.Point point)
    {
      int i = vp.GetEntityUnderMouseCursor(point, true);

      ClearSelection();
      Selected.Clear();

      // A negative index means nothing is under the cursor, and the highlight stays cleared.
      if (i >= 0)
      {
        Entity entity = vp.Entities[i];

        if (entity is Surface)
        {
          entity.Selected = true;

          Selected.Add(entity as Surface);
        }
        else if (entity is Brep)
        {
          Brep b = entity as Brep;
          b.ClearFacesSelectionForAllInstances();

          System.Collections.Generic.IList<HitTriangle> list = this.vp.FindClosestTriangle(b, point);

          if (list.Count > 0)
          {
            b.SetFaceSelection(list[0].FaceIndex, true, null);
            b.SelectionMode = devDept.Eyeshot.selectionFilterType.Face;
            b.Selected = true;
            solids[b] = true;

            // Parametric surfaces are built by Rebuild on demand when absent, before they are
            // enumerated.
            if (b.Faces[list[0].FaceIndex].Parametric == null) b.Rebuild(0, true);

            foreach (Surface s in b.Faces[list[0].FaceIndex].Parametric)
            {
              Selected.Add(s);
            }
          }
        }
        else if (entity is SelectionMesh)
        {
          SelectionMesh sm = entity as SelectionMesh;
          System.Collections.Generic.IList<HitTriangle> list = this.vp.FindClosestTriangle(sm, point);

          if (list.Count > 0)
          {
            meshes[sm] = true;
            sm.SelectTriangle(list[0].TriangleIndex, true,false);
            // Maps the hit triangle to its face, so every surface of that face becomes a
            // candidate, not just the triangle.
            int tfi = sm.FaceIndex(list[0].TriangleIndex);
            Selected.AddRange(sm.GetTriangleSurfaces(tfi));
          }
        }

        this.vp.Invalidate();
      }
    }

  }

  /// <summary>
  /// Wraps one chosen face taken from a standalone surface, a Brep face, or a SelectionMesh face,
  /// with one constructor per source. Setting Selected or Highlighted repaints it at once through
  /// SetColor.
  /// </summary>
  class SelectedFacesData2
	{
		public List<Surface> surfs = new List<Surface>();

		public Brep solid = null;

    public SelectionMesh mesh = null;

		/// <summary>
		/// Original colors saved by AddSurface. The mesh constructor bypasses AddSurface, so the
		/// restore branch in SetColor is reached only when both solid and mesh are null.
		/// </summary>
		private Dictionary<Surface, System.Drawing.Color> surfcolors = new Dictionary<Surface, System.Drawing.Color>();

		private bool mSelected = false;

		private bool mHighlighted = false;

		/// <summary>
		/// Stays -1 for a standalone surface.
		/// </summary>
		public int faceidx = -1;

		public bool Selected
		{
			get
			{
				return mSelected;
			}
			set
			{
				mSelected = value;
				SetColor();
			}
		}

		public bool Highlighted
		{
			get
			{
				return mHighlighted;
			}
			set
			{
				mHighlighted = value;
				SetColor();
			}
		}

		private void SetColor()
		{
			System.Drawing.Color color = BevAPI.MainForm.GetSurfaceColor();
			// Selection keeps the base alpha but uses yellow RGB. Highlight then darkens it,
			// raises any translucent alpha to 200 (for example 128 becomes 200, while 255 stays),
			// and adds 30 to blue, capped at 255.
			if (Selected) color = System.Drawing.Color.FromArgb(color.A, System.Drawing.Color.Yellow);
			if (Highlighted)
			{
				color = System.Drawing.Color.FromArgb(color.A, System.Windows.Forms.ControlPaint.Dark(color));
				int alpha = color.A; if (alpha < 255) alpha = 200;
				color = System.Drawing.Color.FromArgb(alpha, color.R, color.G, Math.Min(color.B + 30, 255));
			}

			if (solid == null && mesh == null)
			{
				foreach (Surface s in surfs)
				{
					if (Selected || Highlighted)
						s.Color = color;
					else
						s.Color = surfcolors[s];
				}
			}
			else if (mesh != null)
			{
				mesh.SelectFace(faceidx, Selected);
				// The mesh tracks selection and highlight separately, and the trailing true marks
				// this second call as the highlight state.
				mesh.SelectFace(faceidx, Highlighted, true);
				BevAPI.Invalidate();
			}
			else if (solid != null)
			{
				// A Brep face has a single selection flag, so selected and highlighted look the
				// same here.
				solid.SetFaceSelection(faceidx, Selected || Highlighted, null);
			}
		}

		private void AddSurface(Surface s)
		{
			surfs.Add(s);
			surfcolors[s] = s.Color;
		}

		public SelectedFacesData2(Surface s)
		{
			AddSurface(s);
		}

		public SelectedFacesData2(devDept.Eyeshot.Entities.Brep s, int faceidx)
		{
			this.faceidx = faceidx;
			if (s.Faces[this.faceidx].Parametric == null) s.Rebuild(0, true);
			foreach (Surface c in s.Faces[this.faceidx].Parametric) AddSurface(c);
			solid = s;
		}

    public SelectedFacesData2(SelectionMesh m, int faceidx)
    {
      this.faceidx = faceidx;
      this.mesh = m;
      surfs.AddRange(m.GetTriangleSurfaces(faceidx));
    }


    /// <summary>
    /// Faces match only when they come from the same kind of source. Standalone faces compare their
    /// first surface by reference. Brep and mesh faces compare the owning entity and the face
    /// index.
    /// </summary>
    public bool IsEqual(SelectedFacesData2 s)
		{
      if (mesh != null && s.mesh == null) return false;
      if (mesh == null && s.mesh != null) return false;

      if (solid != null && s.solid == null) return false;
			if (solid == null && s.solid != null) return false;

			if (solid == null && s.solid == null && mesh==null && s.mesh==null) return (surfs[0] == s.surfs[0]);
			if (solid != s.solid) return false;
      if (mesh != s.mesh) return false;

			return faceidx == s.faceidx;
		}
	}
}
