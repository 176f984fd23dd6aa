/*
 * Lets the user pick faces in the viewport, then turns the chosen faces into surfaces and,
 * optionally, into joined boundary curves. SelectFacesNew switches the viewport into multi-select
 * planar-face mode on Startup and restores it on Cleanup. It keeps a face-to-selected map that the
 * Accept option turns into SelectedSurfaces and, when asked, SelectedCurves. Curve merging first
 * drops pairs of coincident edges and then chains what is left into CompositeCurves by nearest
 * endpoint. SelectionMesh is a separate Mesh subclass that groups triangles into faces on demand,
 * compiles one vertex buffer per face and draws selection and highlight colours over the normal
 * mesh.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Eyeshot.Scripting;
using devDept.Eyeshot.Labels;
using devDept.Geometry;
using devDept.Graphics;
using Cam2d2;
using System.Windows;
using Surface = devDept.Eyeshot.Entities.Surface;
using Region = devDept.Eyeshot.Entities.Region;
using Line = devDept.Eyeshot.Entities.Line;

namespace Cam2d2.Bev5xV2
{
    /// <summary>
    /// Selection step for faces; the Accept option, added first in the constructor, ends it and
    /// publishes the results.
    /// </summary>
    internal class SelectFacesNew : Event3d5x
    {
        /// <summary>
        /// Filled only when Accept is chosen; stays null until then.
        /// </summary>
        public List<Surface> SelectedSurfaces;
        /// <summary>
        /// Starts empty so DrawOverlayFull can iterate it before any curves have been computed.
        /// </summary>
        public List<CompositeCurve> SelectedCurves = new List<CompositeCurve>();
        /// <summary>
        /// When true, Accept also builds SelectedCurves from the edges of the selected faces.
        /// </summary>
        bool calccurves;
        /// <summary>
        /// Keyed by Brep face; deselecting stores false instead of removing the key, so every
        /// reader must check the value.
        /// </summary>
        Dictionary<Brep.Face, bool> sel = new Dictionary<Brep.Face, bool>();
        public SelectFacesNew(string Caption, IEnumerable<EventOption> extraOptions = null, bool calccurves = false) : base(Caption)
        {
            this.calccurves = calccurves;
            AddOption(Accept);
            if (extraOptions != null)
                foreach (EventOption e in extraOptions)
                    AddOption(e);
        }

        protected override void Startup()
        {
            // Both the collection-level selection and each entity's per-instance selection are
            // cleared so nothing selected earlier leaks into this step.
            vp.Entities.ClearSelection();
            foreach (var ent in vp.Entities)
                ent.ClearSelectionForAllInstances();

            vp.ActionMode = actionType.SelectPlanarFaces;
            vp.SelectionFilterMode = selectionFilterType.Face;
            vp.SelectionChanged += Viewport_SelectionChanged;
            vp.MultipleSelection = true;
            vp.Invalidate();
        }

        /// <summary>
        /// Subscribed in Startup and removed in Cleanup so the viewport holds no reference to this
        /// step after it ends.
        /// </summary>
        void Viewport_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Only faces of Brep entities are handled; rem true deselects the face and records false
        /// for it.
        /// </summary>
        void SelectItem(SelectedItem itm, bool rem)
        {
            if (itm is SelectedFace && ((itm as SelectedFace).Item is Brep))
            {
                itm.Select(!rem);
                SelectedFace sf = (SelectedFace)itm;
                Brep surf = (sf.Item as Brep);
                // A face without a parametric form is rebuilt first, because CalcCurves2 and
                // Accept read Face.Parametric for every selected face.
                if (surf.Faces[sf.Index].Parametric == null)
                    surf.Rebuild(0);
                sel[surf.Faces[sf.Index]] = !rem;
            }
        }

        /// <summary>
        /// Gathers the edges of every parametric surface of each selected face and merges them, so
        /// edges shared by two selected faces cancel and the rest are chained into curves.
        /// </summary>
        List<CompositeCurve> CalcCurves2()
        {
            var curves = new List<ICurve>();
            foreach (var s in sel)
            {
                if (s.Value)
                {
                    foreach (var b in s.Key.Parametric)
                        foreach (var c in b.ExtractEdges())
                        {
                            curves.Add(c);
                        }
                }
            }
            return MergeCurves(curves);
        }

        public override void OptionSelected(EventOption o, bool byshortkey)
        {
            // Order matters here: results are filled in before End() so callers see them, and
            // base.OptionSelected still runs for every option, Accept included.
            if (o == Accept)
            {
                SelectedSurfaces = new List<Surface>();
                foreach (var b in sel)
                {
                    if (!b.Value)
                        continue;
                    foreach (var c in b.Key.Parametric)
                        SelectedSurfaces.Add(c);
                }
                if (calccurves)
                    SelectedCurves = CalcCurves2();
                End();
            }
            base.OptionSelected(o, byshortkey);
        }


        /// <summary>
        /// Undoes each viewport setting made in Startup and clears any selection left by this step.
        /// </summary>
        public override void Cleanup()
        {
            vp.SelectionChanged -= Viewport_SelectionChanged;
            vp.ActionMode = actionType.None;
            vp.SelectionFilterMode = selectionFilterType.Entity;
            vp.MultipleSelection = false;

            vp.Entities.ClearSelection();
            foreach (var ent in vp.Entities)
                ent.ClearSelectionForAllInstances();
        }

        public override void DrawOverlayFull(DrawSceneParams myParams)
        {
            // Before Accept, or when calccurves is false, the list is empty and nothing is drawn.
            foreach (var crv in SelectedCurves)
            {
                vp.Draw(crv, 4, Color.Red, true);
            }
        }

        /// <summary>
        /// Removes coincident pairs with a tolerance of 0.1, then joins the rest with a tighter
        /// 0.001 gap test; the input list reference is replaced, not the caller's variable.
        /// </summary>
        public static List<CompositeCurve> MergeCurves(List<ICurve> curves)
        {
            RemoveOverlappingCurves(ref curves);
            return JoinCurves(curves, 0.001);
        }

        /// <summary>
        /// For each curve the first later curve found adjacent is taken, and both are dropped.
        /// Shared edges appear once per face, so with two selected neighbours their common edge
        /// disappears and only the outline stays. With three coincident copies, the first two
        /// cancel and the third is kept.
        /// </summary>
        static void RemoveOverlappingCurves(ref List<ICurve> curves)
        {
            List<ICurve> newcurves = new List<ICurve>();
            for (int i = 0; i < curves.Count; i++)
            {
                if (curves[i] != null)
                {
                    for (int j = i + 1; j < curves.Count; j++)
                    {
                        if (curves[j] != null)
                        {
                            if (IsAdjacent(curves[i], curves[j], 0.1))
                            {
                                // Nulling rather than removing keeps the indices of the outer and
                                // inner loops valid during the scan.
                                curves[i] = null;
                                curves[j] = null;
                                break;
                            }
                        }
                    }
                    if (curves[i] != null)
                        newcurves.Add(curves[i]);
                }
            }
            curves = newcurves;
        }

        /// <summary>
        /// True when b lies on a within acc in either direction: a's ends match b's ends reversed
        /// or in the same order, and a's midpoint projects onto b within acc.
        /// </summary>
        static bool IsAdjacent(ICurve a, ICurve b, double acc)
        {
            // Bounding boxes are only filled after a Regen, so a curve without one is regenerated
            // before its extents are used.
            if ((a as Entity).BoxMin == null)
                (a as Entity).Regen(BevAPI.Viewport.GetVisualRefinementDeviation());
            if ((b as Entity).BoxMin == null)
                (b as Entity).Regen(BevAPI.Viewport.GetVisualRefinementDeviation());
            var a_extents = new Extents3d((a as Entity).BoxMin, (a as Entity).BoxMax);
            var b_extents = new Extents3d((b as Entity).BoxMin, (b as Entity).BoxMax);
            // The cheap box test rejects far-apart curves before any point distances are computed.
            if (!a_extents.Overlaps(b_extents))
                return false;
            double dist_a_b_start = a.StartPoint.DistanceTo(b.EndPoint);
            double dist_a_b_end = a.EndPoint.DistanceTo(b.StartPoint);
            double dist_a_b_ss = a.StartPoint.DistanceTo(b.StartPoint);
            double dist_a_b_ee = a.EndPoint.DistanceTo(b.EndPoint);

            // Reversed case, for example a from (0,0) to (10,0) and b from (10,0) to (0,0): both
            // cross distances are 0, ss and ee are 10, so the checks pass and a's midpoint (5,0)
            // lies on b.
            if (dist_a_b_start < acc && dist_a_b_end < acc)
            {
                // For very short curves both pairings can fall inside acc; these checks accept the
                // reversed pairing only when it is at least as close as the same-direction one.
                if (BevAPI.GreaterEqual(dist_a_b_ss, dist_a_b_start) && BevAPI.GreaterEqual(dist_a_b_ss, dist_a_b_end))
                {
                    if (BevAPI.GreaterEqual(dist_a_b_ee, dist_a_b_start) && BevAPI.GreaterEqual(dist_a_b_ee, dist_a_b_end))
                    {
                        //Check the middle point too
                        var pt = a.PointAt(a.Domain.Mid);
                        double t;
                        b.Project(pt, out t);
                        var pt2 = b.PointAt(t);
                        if (pt.DistanceTo(pt2) < acc)
                            return true;
                    }
                }
            }
            else if (dist_a_b_ss < acc && dist_a_b_ee < acc)
            {
                // Same-direction case, with the roles of the cross and straight distances swapped
                // compared with the branch above.
                if (BevAPI.GreaterEqual(dist_a_b_start, dist_a_b_ss) && BevAPI.GreaterEqual(dist_a_b_start, dist_a_b_ee))
                {
                    if (BevAPI.GreaterEqual(dist_a_b_end, dist_a_b_ss) && BevAPI.GreaterEqual(dist_a_b_end, dist_a_b_ee))
                    {
                        //Check the middle point too
                        var pt = a.PointAt(a.Domain.Mid);
                        double t;
                        b.Project(pt, out t);
                        var pt2 = b.PointAt(t);
                        if (pt.DistanceTo(pt2) < acc)
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Greedily builds chains: takes the first remaining curve, appends or prepends neighbours
        /// until FindNextAndRemove stops, and wraps each chain in a CompositeCurve. The input list
        /// is emptied, and open chains are returned as well as closed ones.
        /// </summary>
        static List<CompositeCurve> JoinCurves(List<ICurve> curves, double acc)
        {
            List<CompositeCurve> retdata = new List<CompositeCurve>();
            while (curves.Count > 0)
            {
                var loop = new List<ICurve>();
                loop.Add(curves[0]);
                curves.RemoveAt(0);
                while (FindNextAndRemove(curves, loop, acc)) ;
                retdata.Add(new CompositeCurve(loop));
            }
            return retdata;
        }

        /// <summary>
        /// Returns false without changing anything when no curves remain or the chain is already
        /// closed, meaning its start and end are within acc.
        /// </summary>
        static bool FindNextAndRemove(List<ICurve> curves, List<ICurve> loop, double acc)
        {
            if (curves.Count <= 0)
                return false;
            var loopstart = loop[0].StartPoint;
            var loopend = loop[loop.Count - 1].EndPoint;
            var dist_loop_current = loopstart.DistanceTo(loopend);
            if (dist_loop_current < acc)
                return false;
            int mindistidx = -1;
            double mindist = double.MaxValue;

            var pt1 = loop[loop.Count - 1].EndPoint;
            var pt2 = loop[0].StartPoint;
            // The nearest candidate is the one with the smallest distance from either of its
            // endpoints to either free end of the chain.
            for (int i = 0; i < curves.Count; i++)
            {
                var dist1 = curves[i].StartPoint.DistanceTo(pt1);
                var dist2 = curves[i].EndPoint.DistanceTo(pt1);
                var dist3 = curves[i].StartPoint.DistanceTo(pt2);
                var dist4 = curves[i].EndPoint.DistanceTo(pt2);
                var dist = BevAPI.Min(dist1, dist2, dist3, dist4);
                if (dist < mindist)
                {
                    mindistidx = i;
                    mindist = dist;
                }
            }
            if (mindistidx < 0)
                return false;
            // A candidate is rejected if it is farther away than the chain's own start-to-end gap.
            // For example, with a gap of 10, a curve 0 away is added, but one 12 away ends the
            // chain.
            if (dist_loop_current < mindist)
                return false;
            AddCurve(loop, curves[mindistidx]);
            curves.RemoveAt(mindistidx);
            return true;
        }

        /// <summary>
        /// Attaches c at whichever chain end its nearest endpoint touches, reversing c in place
        /// when needed so the chain keeps running from start to end. On ties the earlier branch
        /// wins, so appending is preferred.
        /// </summary>
        private static void AddCurve(List<ICurve> loop, ICurve c)
        {
            var pt1 = loop[loop.Count - 1].EndPoint;
            var pt2 = loop[0].StartPoint;

            var dist1 = c.StartPoint.DistanceTo(pt1);
            var dist2 = c.EndPoint.DistanceTo(pt1);
            var dist3 = c.StartPoint.DistanceTo(pt2);
            var dist4 = c.EndPoint.DistanceTo(pt2);

            if (dist1 <= dist2 && dist1 <= dist3 && dist1 <= dist4)//Add to end dir:1
            {
                loop.Add(c);
                return;
            }
            else if (dist2 <= dist1 && dist2 <= dist3 && dist2 <= dist4)//Add to end dir:-1
            {
                c.Reverse();
                loop.Add(c);
                return;
            }
            else if (dist3 <= dist1 && dist3 <= dist2 && dist3 <= dist4)// Add to start dir:-1
            {
                c.Reverse();
                loop.Insert(0, c);
                return;
            }
            else //Add to start dir:1
                loop.Insert(0, c);
        }
    }

    /// <summary>
    /// Mesh that groups its triangles into faces lazily and keeps selection and highlight flags per
    /// face, drawn as coloured overlays.
    /// </summary>
    public class SelectionMesh : Mesh
    {
        /// <summary>
        /// Compiled vertex buffer for each face id, created once in CompileFace and drawn when that
        /// face is selected or highlighted.
        /// </summary>
        Dictionary<int, OglEntityGraphicsData> seldata = new Dictionary<int, OglEntityGraphicsData>();

        /// <summary>
        /// Triangle index to face id; a triangle missing here has not yet been assigned to any
        /// face.
        /// </summary>
        Dictionary<int, int> trianglefacedict = new Dictionary<int, int>();
        /// <summary>
        /// Face id to triangle indices. Ids are assigned as the current count, so they run 0, 1, 2
        /// in creation order and none are removed.
        /// </summary>
        Dictionary<int, List<int>> facetrianglesdict = new Dictionary<int, List<int>>();
        /// <summary>
        /// selstatus and highstatus each hold a flag for every face id; clearing sets flags to
        /// false but keeps the keys.
        /// </summary>
        Dictionary<int, bool> selstatus = new Dictionary<int, bool>();
        Dictionary<int, bool> highstatus = new Dictionary<int, bool>();


        public SelectionMesh(Mesh other)
            : base(other)
        {

        }
        private int GetFace(int triidx)
        {
            if (trianglefacedict.ContainsKey(triidx))
                return trianglefacedict[triidx];
            return -1;
        }
        /// <summary>
        /// On the first touch of a triangle, GetFaceTriangles with the viewport's face selection
        /// angle finds its face, which gets a new id, a compiled buffer and both flags false.
        /// Afterwards only the chosen flag changes.
        /// </summary>
        public void SelectTriangle(int idx, bool status, bool highlight)
        {
            int newfaceidx = GetFace(idx);
            if (newfaceidx < 0)
            {
                List<int> inds = GetFaceTriangles(idx, BevAPI.Viewport.FaceSelectionAngle);
                newfaceidx = facetrianglesdict.Count;
                facetrianglesdict[newfaceidx] = inds;
                foreach (var i in inds)
                    trianglefacedict[i] = newfaceidx;
                CompileFace(newfaceidx);
                selstatus[newfaceidx] = false;
                highstatus[newfaceidx] = false;
            }
            if (highlight)
                highstatus[newfaceidx] = status;
            else
                selstatus[newfaceidx] = status;
        }

        /// <summary>
        /// fidx should be an id created by SelectTriangle or FaceIndex, since
        /// GetSelectedTriangleEdges looks up the triangles of each id in selstatus.
        /// </summary>
        public void SelectFace(int fidx, bool status, bool highlight = false)
        {
            if (highlight)
                highstatus[fidx] = status;
            else
                selstatus[fidx] = status;
        }

        /// <summary>
        /// Same lazy face creation as SelectTriangle, but only returns the id and leaves the flags
        /// unchanged.
        /// </summary>
        public int FaceIndex(int idx)
        {
            int fi = GetFace(idx);
            if (fi < 0)
            {
                List<int> inds = GetFaceTriangles(idx, BevAPI.Viewport.FaceSelectionAngle);
                fi = facetrianglesdict.Count;
                facetrianglesdict[fi] = inds;
                foreach (var i in inds)
                    trianglefacedict[i] = fi;
                CompileFace(fi);
                selstatus[fi] = false;
                highstatus[fi] = false;
            }
            return fi;
        }

        public void ClearSelection()
        {
            // Keys are copied first because setting a value while enumerating the dictionary's
            // keys would throw.
            foreach (int k in selstatus.Keys.ToArray())
                selstatus[k] = false;
        }
        public void ClearHighlight()
        {
            foreach (int k in highstatus.Keys.ToArray())
                highstatus[k] = false;
        }

        /// <summary>
        /// Builds flat float buffers of positions and normals for one face and compiles them into
        /// seldata. The callback draws the same triangles directly from the point and normal
        /// arrays.
        /// </summary>
        void CompileFace(int fidx)
        {
            Point3D[] pts;
            Vector3D[] selNormals;

            VBOParams vboP = new VBOParams();
            GetFaceData(fidx, out pts, out selNormals);
            vboP.vertices = ConvertToFloatArray(pts);
            vboP.normals = ConvertToFloatArray(selNormals);
            vboP.primitiveMode = primitiveType.Triangles;

            seldata[fidx] = new OglEntityGraphicsData();
            BevAPI.Viewport.RenderContext.CompileVBO(seldata[fidx], (a, b) =>
            {
                a.DrawTriangles(pts, selNormals, null, false);
            }, vboP, false);
        }

        /// <summary>
        /// Writes three entries per triangle, so a face of 2 triangles yields 6 points and 6
        /// normals.
        /// </summary>
        void GetFaceData(int fidx, out Point3D[] pts, out Vector3D[] selNormals)
        {
            var triindices = facetrianglesdict[fidx];
            pts = new Point3D[triindices.Count * 3];
            selNormals = new Vector3D[pts.Length];
            int index = 0;
            // Only the first triangle is checked for normal indices, and that choice is then used
            // for all triangles of the face.
            if (Triangles[0] is ITriangleSupportsNormals)
            {
                for (int i = 0; i < triindices.Count; i++)
                {
                    var t = Triangles[triindices[i]];
                    pts[index] = Vertices[t.V1];
                    pts[index + 1] = Vertices[t.V2];
                    pts[index + 2] = Vertices[t.V3];
                    var n = (ITriangleSupportsNormals)t;
                    selNormals[index] = Normals[n.N1];
                    selNormals[index + 1] = Normals[n.N2];
                    selNormals[index + 2] = Normals[n.N3];
                    index += 3;
                }
            }
            else
            {
                for (int i = 0; i < triindices.Count; i++)
                {
                    var t = Triangles[triindices[i]];
                    pts[index] = Vertices[t.V1];
                    pts[index + 1] = Vertices[t.V2];
                    pts[index + 2] = Vertices[t.V3];
                    // Without per-vertex normal indices, Normals is indexed by triangle, and that
                    // one normal is repeated for all three corners.
                    selNormals[index] = Normals[triindices[i]];
                    selNormals[index + 1] = Normals[triindices[i]];
                    selNormals[index + 2] = Normals[triindices[i]];
                    index += 3;
                }
            }
        }

        /// <summary>
        /// Flattens each point into consecutive X, Y and Z floats, so 6 points become 18 floats.
        /// </summary>
        private float[] ConvertToFloatArray(Point3D[] pts)
        {
            float[] data = new float[pts.Length * 3];
            int index = 0;
            for (int i = 0; i < pts.Length; i++)
            {
                data[index++] = (float)pts[i].X;
                data[index++] = (float)pts[i].Y;
                data[index++] = (float)pts[i].Z;
            }
            return data;
        }

        private float[] ConvertToFloatArray(Vector3D[] pts)
        {
            float[] data = new float[pts.Length * 3];
            int index = 0;
            for (int i = 0; i < pts.Length; i++)
            {
                data[index++] = (float)pts[i].X;
                data[index++] = (float)pts[i].Y;
                data[index++] = (float)pts[i].Z;
            }
            return data;
        }

        /// <summary>
        /// Starts from the main form's surface colour. Selection turns it yellow but keeps its
        /// alpha. Highlighting darkens it, raises blue by 30 up to 255 (240 becomes 255), and lifts
        /// a translucent alpha to 200 while leaving an opaque 255 as it is.
        /// </summary>
        Color GetColor(bool sel, bool highlighted)
        {
            Color retdata = BevAPI.MainForm.GetSurfaceColor(null);
            if (sel)
                retdata = Color.FromArgb(retdata.A, Color.Yellow);

            if (highlighted)
            {
                retdata = Color.FromArgb(retdata.A, System.Windows.Forms.ControlPaint.Dark(retdata));
                byte newa = retdata.A;
                if (newa < 255)
                    newa = 200;
                retdata = Color.FromArgb(newa, retdata.R, retdata.G, (byte)Math.Min(retdata.B + 30, 255));
            }
            return retdata;
        }

        void DrawSelectedTriangles(DrawParams data, bool wireframe)
        {
            bool changedepthstate = false;

            // When the current drawing is opaque, depth testing switches to less-or-equal without
            // depth writes, so the overlay passes on the same depth as the mesh it covers without
            // changing the depth buffer.
            if (data.RenderContext.LightingEnabled() && data.RenderContext.CurrentMaterial.Diffuse.A == 255)
            {
                data.RenderContext.PushDepthStencilState();
                data.RenderContext.SetState(depthStencilStateType.LessOrEqualNoWrite);
                changedepthstate = true;
            }
            else if (!data.RenderContext.LightingEnabled() && data.RenderContext.CurrentWireColor.A == 255)
            {
                data.RenderContext.PushDepthStencilState();
                data.RenderContext.SetState(depthStencilStateType.LessOrEqualNoWrite);
                changedepthstate = true;
            }

            // The wire colour and front and back diffuse colours are saved so they can be restored
            // after the per-face colour changes.
            var priorwirecolor = data.RenderContext.CurrentWireColor;
            var priormaterial = data.RenderContext.CurrentMaterial.Diffuse;
            var priorbackmaterial = data.RenderContext.CurrentBackMaterial.Diffuse;

            foreach (var faceidx in facetrianglesdict)
            {

                int fidx = faceidx.Key;
                bool selected = selstatus[fidx];
                bool highlighted = highstatus[fidx];
                Color c = GetColor(selected, highlighted);
                if (data.RenderContext.LightingEnabled())
                    data.RenderContext.SetMaterialFrontAndBackDiffuse(c);
                else
                    data.RenderContext.SetColorWireframe(c);

                // With shaders on, each face's shader is pushed and popped around its draw, so the
                // shader in use before is restored after each face.
                if (BevAPI.Viewport.UseShaders)
                {
                    data.RenderContext.PushShader();
                    var mod = BevAPI.Viewport.ActiveViewport.DisplayMode;
                    switch (mod)
                    {
                        case displayType.Wireframe:
                        case displayType.Rendered:
                        case displayType.RenderedWireframe:
                            data.RenderContext.SetShader(shaderType.Monochrome);
                            break;
                        default:
                            data.RenderContext.SetShader(shaderType.DefaultWithEdges);
                            break;

                    }

                }
                // Faces that are neither selected nor highlighted only set state and draw nothing.
                if (selected || highlighted)
                    data.RenderContext.Draw(seldata[fidx], primitiveType.Triangles);
                if (BevAPI.Viewport.UseShaders)
                {
                    data.RenderContext.PopShader();
                }
            }

            data.RenderContext.SetColorWireframe(priorwirecolor);
            data.RenderContext.SetMaterialFrontDiffuse(priormaterial);
            data.RenderContext.SetMaterialBackDiffuse(priorbackmaterial);

            if (changedepthstate)
                data.RenderContext.PopDepthStencilState();
        }

        /// <summary>
        /// The normal mesh is drawn first so the face overlays are drawn on top of it.
        /// </summary>
        protected override void Draw(DrawParams data)
        {
            base.Draw(data);
            DrawSelectedTriangles(data, false);
        }

        /// <summary>
        /// Rendering uses the same path as Draw, so overlays also appear in rendered output.
        /// </summary>
        protected override void Render(RenderParams data)
        {
            Draw(data);
        }

        /// <summary>
        /// Passes the edges of the selected triangles to SelectFaces.MergeCurves and returns each
        /// resulting item as an ICurve.
        /// </summary>
        public List<ICurve> GetFaceEdges()
        {
            var faces = SelectFaces.MergeCurves(GetSelectedTriangleEdges());
            List<ICurve> retdata = new List<ICurve>();
            foreach (var f in faces)
                retdata.Add(f);
            return retdata;
        }

        /// <summary>
        /// Adds three lines per triangle of every selected face, so an edge shared by two triangles
        /// is in the list twice, once for each.
        /// </summary>
        public List<ICurve> GetSelectedTriangleEdges()
        {
            List<ICurve> edges = new List<ICurve>();
            foreach (var facib in selstatus)
            {
                if (!facib.Value)
                    continue;
                foreach (var ib in facetrianglesdict[facib.Key])
                {
                    edges.Add(new Line(Vertices[Triangles[ib].V1], Vertices[Triangles[ib].V2]));
                    edges.Add(new Line(Vertices[Triangles[ib].V2], Vertices[Triangles[ib].V3]));
                    edges.Add(new Line(Vertices[Triangles[ib].V3], Vertices[Triangles[ib].V1]));
                }
            }
            return edges;
        }

        /// <summary>
        /// Makes one planar surface per triangle of the face. The fourth point repeats the first so
        /// the LinearPath is closed before it becomes a Region.
        /// </summary>
        internal IEnumerable<Surface> GetTriangleSurfaces(int faceidx)
        {
            List<Surface> retdata = new List<Surface>();
            foreach (int i in facetrianglesdict[faceidx])
            {
                Point3D[] pts = new Point3D[] { Vertices[Triangles[i].V1], Vertices[Triangles[i].V2], Vertices[Triangles[i].V3], Vertices[Triangles[i].V1] };
                Region triang = new Region(new LinearPath(pts));
                var s = triang.ConvertToSurface();
                s.Regen(0.1);
                retdata.Add(s);
            }
            return retdata;
        }
    }
}
