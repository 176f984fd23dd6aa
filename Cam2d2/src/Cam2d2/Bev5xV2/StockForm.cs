/*
 * Lets the user pick and preview the machining stock, and holds the chosen settings in static
 * fields that other code reads through GetStock, GetStockMesh and VecDistToStock. Stock mode is
 * the combo box index: 0 gives no stock, 1 and 2 give boxes around the model extents, and 3 and up
 * use an entity held in StockMesh. When the form is shown, the static values are copied into the
 * controls. Edits and selection changes rebuild a translucent preview in the viewport through
 * CreateStock or one of the picker methods. FormClosing copies the controls back into the statics
 * and recalculates all toolpaths, and FormClosed then removes the preview.
 */
using Entity = devDept.Eyeshot.Entities.Entity;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using DALVEREX.DORROTRA;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Genamo = DALVEREX.Genamo;
using Point = System.Drawing.Point;
using Region = devDept.Eyeshot.Entities.Region;

namespace Cam2d2.Bev5xV2
{
    public partial class StockForm : NonModalForm, IHelpIDOverride
    {
        /// <summary>
        /// Holds the selected StockType index between form instances, and is read by the static
        /// geometry methods.
        /// </summary>
        public static int StockMode = 0;
        public static bool StockCollisions = false;
        /// <summary>
        /// The S*D* fields keep the six box offsets from the editors in millimetres: R for the max
        /// side, L for the min side. Only mode 2 uses them.
        /// </summary>
        public static double SRDX = 0;
        public static double SRDY = 0;
        public static double SRDZ = 0;
        public static double SLDX = 0;
        public static double SLDY = 0;
        public static double SLDZ = 0;
        /// <summary>
        /// True when StockMesh was created by this form (an extruded tube or a surface copy), so
        /// RemoveStockModel deletes it. False when StockMesh is an entity from the user's model,
        /// which is restored instead.
        /// </summary>
        public static bool DesignedStock = false;
        public static double TubeRadius = 0;
        /// <summary>
        /// Set only when the tube picker finds a single cylindrical face. VecDistToStock then uses
        /// the exact cylinder in mode 4 rather than triangles.
        /// </summary>
        public static Segment3D TubeAxis = null;
        public static Entity StockMesh = null;
        /// <summary>
        /// Cached tessellation of StockMesh for modes 3 and up. GetStock returns this same list
        /// instance, so clearing or refilling it changes what earlier callers hold.
        /// </summary>
        public static List<Genamo.Triangle3d> StockTriangles = new List<Genamo.Triangle3d>();

        /// <summary>
        /// Model extents captured once at construction. The form's preview boxes use this snapshot,
        /// while the static methods read BevAPI.ModelExtents again on each call.
        /// </summary>
        Extents3d bb;

        /// <summary>
        /// The preview box this form added to the viewport. It is removed before any new box is
        /// added and when the form closes.
        /// </summary>
        private Mesh stock = null;

        public StockForm()
        {
            InitializeComponent();
            Translator.TranslateForm(this, true);
            // Places the form at the viewport's top-left corner in screen coordinates, matching
            // the Manual StartPosition.
            Location = BevAPI.Viewport.PointToScreen(Point.Empty);
            bb = BevAPI.ModelExtents;
        }

        /// <summary>
        /// Rebuilds the viewport preview for the current combo index, in red when collisions are
        /// enabled and in yellow otherwise.
        /// </summary>
        private void CreateStock()
        {
            // Drops the old box first, so repeated edits do not stack several boxes in the
            // viewport.
            if (stock is not null) BevAPI.Viewport.Entities.Remove(stock);

            if (StockType.SelectedIndex < 3)
            {
                // Box and no-stock modes give up any model-based stock, which restores or deletes
                // it as RemoveStockModel decides.
                RemoveStockModel();
            }

            if (StockType.SelectedIndex >= 3)
            {
                if (StockMesh is not null)
                {
                    StockMesh.Visible = true;
                    StockMesh.Selectable = false;
                    // Model-based stock is drawn with alpha 40, a little less transparent than the
                    // alpha 20 boxes.
                    StockMesh.Color = Color.FromArgb(40, UseForCollisions.Checked ? Color.Red : Color.Yellow);
                }
            }
            else if (StockType.SelectedIndex > 0)
            {
                // Mode 1 widens the extents by their own size in X and Y and keeps Z. For example,
                // X from 0 to 100 (DX 100) becomes -100 to 200.
                Extents3d bb = new Extents3d(this.bb.MinPoint.X - this.bb.DX, this.bb.MinPoint.Y - this.bb.DY, this.bb.MinPoint.Z, this.bb.MaxPoint.X + this.bb.DX, this.bb.MaxPoint.Y + this.bb.DY, this.bb.MaxPoint.Z);
                if (StockType.SelectedIndex == 2)
                {
                    // Mode 2 moves each face out by its editor value. With X from 0 to 100, LDX 5
                    // and RDX 10, the box spans -5 to 110.
                    bb = new Extents3d(this.bb.MinPoint.X - LDX.Value, this.bb.MinPoint.Y - LDY.Value, this.bb.MinPoint.Z - LDZ.Value, this.bb.MaxPoint.X + RDX.Value, this.bb.MaxPoint.Y + RDY.Value, this.bb.MaxPoint.Z + RDZ.Value);
                }
                // CreateBox builds the box from the origin, so it is translated to the min corner
                // to line up with the extents.
                stock = Mesh.CreateBox(bb.DX, bb.DY, bb.DZ);
                stock.Selectable = false;
                stock.Translate(bb.MinPoint.X, bb.MinPoint.Y, bb.MinPoint.Z);
                BevAPI.Viewport.Entities.Add(stock, 0, Color.FromArgb(20, UseForCollisions.Checked ? Color.Red : Color.Yellow));

            }
            BevAPI.Invalidate();
        }

        /// <summary>
        /// Returns the stock as triangles for collision use: the cached model tessellation for
        /// modes 3 and up, a freshly built box for modes 1 and 2, and an empty list for mode 0.
        /// </summary>
        public static List<Genamo.Triangle3d> GetStock()
        {
            if (StockMode >= 3)
            {
                // Tessellation is built lazily. An empty cache is rebuilt on every call, including
                // when StockMesh is null.
                if (StockTriangles.Count <= 0)
                {
                    CreateStockTriangles();
                }
                return StockTriangles;
            }

            List<Genamo.Triangle3d> ret = new List<Genamo.Triangle3d>();
            Extents3d bb = BevAPI.ModelExtents;
            if (StockMode > 0)
            {
                // Uses the same box rules as CreateStock, but with the saved static offsets and
                // the current model extents.
                Extents3d sbb = new Extents3d(bb.MinPoint.X - bb.DX, bb.MinPoint.Y - bb.DY, bb.MinPoint.Z, bb.MaxPoint.X + bb.DX, bb.MaxPoint.Y + bb.DY, bb.MaxPoint.Z);
                if (StockMode == 2)
                {
                    sbb = new Extents3d(bb.MinPoint.X - SLDX, bb.MinPoint.Y - SLDY, bb.MinPoint.Z - SLDZ, bb.MaxPoint.X + SRDX, bb.MaxPoint.Y + SRDY, bb.MaxPoint.Z + SRDZ);
                }
                Mesh stock = Mesh.CreateBox(sbb.DX, sbb.DY, sbb.DZ);
                stock.Translate(sbb.MinPoint.X, sbb.MinPoint.Y, sbb.MinPoint.Z);
                foreach (devDept.Geometry.IndexTriangle tri in stock.Triangles)
                {
                    Genamo.Point3d triV1 = new Genamo.Point3d(stock.Vertices[tri.V1].X, stock.Vertices[tri.V1].Y, stock.Vertices[tri.V1].Z);
                    Genamo.Point3d triV2 = new Genamo.Point3d(stock.Vertices[tri.V2].X, stock.Vertices[tri.V2].Y, stock.Vertices[tri.V2].Z);
                    Genamo.Point3d triV3 = new Genamo.Point3d(stock.Vertices[tri.V3].X, stock.Vertices[tri.V3].Y, stock.Vertices[tri.V3].Z);
                    ret.Add(new Genamo.Triangle3d(triV1, triV2, triV3));
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns a display entity for the stock: a red copy of StockMesh, a red box, or null for
        /// mode 0 or when no model stock is set.
        /// </summary>
        public static Entity GetStockMesh()
        {
            if (StockMode >= 3)
            {
                Entity stockMesh = null;
                if (StockMesh is not null)
                {
                    // Returns a clone, so callers can recolour or add it without changing the
                    // entity that the picker or viewport holds.
                    stockMesh = (Entity)StockMesh.Clone();
                    stockMesh.ColorMethod = colorMethodType.byEntity;
                    stockMesh.Color = Color.FromArgb(40, Color.Red);
                    stockMesh.Selectable = false;
                    stockMesh.Visible = true;
                }
                return stockMesh;
            }

            List<Genamo.Triangle3d> ret = new List<Genamo.Triangle3d>();
            Extents3d bb = BevAPI.ModelExtents;
            Mesh stock = null;
            if (StockMode > 0)
            {
                Extents3d sbb = new Extents3d(bb.MinPoint.X - bb.DX, bb.MinPoint.Y - bb.DY, bb.MinPoint.Z, bb.MaxPoint.X + bb.DX, bb.MaxPoint.Y + bb.DY, bb.MaxPoint.Z);
                if (StockMode == 2)
                {
                    sbb = new Extents3d(bb.MinPoint.X - SLDX, bb.MinPoint.Y - SLDY, bb.MinPoint.Z - SLDZ, bb.MaxPoint.X + SRDX, bb.MaxPoint.Y + SRDY, bb.MaxPoint.Z + SRDZ);
                }
                stock = Mesh.CreateBox(sbb.DX, sbb.DY, sbb.DZ);
                stock.Translate(sbb.MinPoint.X, sbb.MinPoint.Y, sbb.MinPoint.Z);
                stock.ColorMethod = colorMethodType.byEntity;
                stock.Color = Color.FromArgb(20, Color.Red);
                stock.Selectable = false;
            }
            return stock;
        }

        public string HelpID => "StockOptions";

        /// <summary>
        /// Restores the no-stock defaults and gives StockTriangles a new list, so references handed
        /// out earlier keep their old contents.
        /// </summary>
        public static void ResetStockSettings()
        {
            StockMode = 0;
            StockCollisions = false;
            SRDX = 0;
            SRDY = 0;
            SRDZ = 0;
            SLDX = 0;
            SLDY = 0;
            SLDZ = 0;
            StockMesh = null;
            StockTriangles = new List<Genamo.Triangle3d>();
        }

        /// <summary>
        /// Copies the static settings into the controls. The editors are filled before the combo
        /// index is set, so the preview built from the index change uses the restored offsets.
        /// </summary>
        private void StockForm_Shown(object sender, EventArgs e)
        {

            RDX.Value = SRDX;
            RDY.Value = SRDY;
            RDZ.Value = SRDZ;
            LDX.Value = SLDX;
            LDY.Value = SLDY;
            LDZ.Value = SLDZ;

            // A model-based mode without a stored entity cannot be previewed, so it falls back to
            // no stock.
            if (StockMode >= 3 && StockMesh is null)
            {
                StockMode = 0;
            }
            DesignedStock = StockMode == 4 || StockMode == 5;
            // The combo starts at -1, so this assignment always raises SelectedIndexChanged. That
            // handler then builds the preview or starts a picker.
            StockType.SelectedIndex = StockMode;
            groupBox1.Enabled = StockType.SelectedIndex == 2;
            UseForCollisions.Checked = StockCollisions;
        }

        /// <summary>
        /// Runs after FormClosing has saved the settings. It only clears the preview, hiding
        /// StockMesh without deleting it.
        /// </summary>
        private void StockForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (stock is not null) BevAPI.Viewport.Entities.Remove(stock);
            if (StockMesh is not null)
            {
                StockMesh.Visible = false;
                BevAPI.Invalidate();
            }
        }

        /// <summary>
        /// All six offset editors share this handler, as wired in the designer, so any validated
        /// edit rebuilds the preview.
        /// </summary>
        private void LDX_Validated(object sender, EventArgs e)
        {
            CreateStock();
        }

        private void StockType_SelectedIndexChanged(object sender, EventArgs e)
        {
            groupBox1.Enabled = StockType.SelectedIndex == 2;
            // Switching to model selection discards a designed stock, so case 3 sees a null
            // StockMesh and starts a fresh pick.
            if (StockType.SelectedIndex == 3 && StockMesh is not null && DesignedStock) RemoveStockModel();

            switch (StockType.SelectedIndex)
            {
                case 3:
                    // Cases 3 to 5 open a picker only when no stock entity is stored yet.
                    // Otherwise they just redraw the existing one.
                    if (StockMesh is null) SelectStockModel();
                    else CreateStock();
                    break;
                case 4:
                    if (StockMesh is null) TubeStockModel();
                    else CreateStock();
                    break;
                case 5:
                    if (StockMesh is null) SurfaceStockModel();
                    else CreateStock();
                    break;
                default:
                    CreateStock();
                    break;
            }
        } 

        /// <summary>
        /// Lets the user pick a Brep or Surface from the model and uses that entity itself as
        /// stock, with DesignedStock false so it is later restored rather than deleted. The form is
        /// hidden during the pick, and finally shows it again on every path.
        /// </summary>
        private void SelectStockModel()
        {
            Visible = false;
            DesignedStock = false;
            try
            {
                if (stock is not null)
                {
                    BevAPI.Viewport.Entities.Remove(stock);
                    BevAPI.Invalidate();
                }
                Entity e = BevAPI.GetEntity("Model",
                    e => e is Brep || e is Surface);
                // Releases any previous stock before the new one is stored.
                RemoveStockModel();
                if (e is not null)
                {
                    StockMesh = e;
                    CreateStockTriangles();
                    CreateStock();
                }
                else StockType.SelectedIndex = 0;
            }
            catch
            {
                RemoveStockModel();
                StockType.SelectedIndex = 0;
            }
            finally
            {
                Visible = true;
            }
        }

        /// <summary>
        /// Lets the user select a face and uses an untrimmed copy of it as designed stock. The copy
        /// is added to the viewport, so RemoveStockModel later deletes it.
        /// </summary>
        private void SurfaceStockModel()
        {
            Visible = false;
            DesignedStock = false;
            try
            {
                if (stock is not null)
                {
                    BevAPI.Viewport.Entities.Remove(stock);
                    BevAPI.Invalidate();
                }

                SelectFacesNew sf = new SelectFacesNew(LTF.SelectSurface, null, false);
                sf.Run();
                RemoveStockModel();
                if (sf.SelectedSurfaces.Count > 0)
                {
                    StockMesh = CreateMeshFromSurface(sf.SelectedSurfaces[0]);
                    DesignedStock = true;
                    BevAPI.Viewport.Entities.Add(StockMesh, Color.Yellow);
                    CreateStockTriangles();
                    CreateStock();
                }
                else StockType.SelectedIndex = 0;
            }
            catch
            {
                RemoveStockModel();
                StockType.SelectedIndex = 0;
            }
            finally
            {
                Visible = true;
            }
        }

        /// <summary>
        /// Works on a clone so the picked face is left unchanged. Untrim returns the full untrimmed
        /// patch, and Regen at the viewport's deviation makes it drawable.
        /// </summary>
        private Entity CreateMeshFromSurface(Surface s)
        {
            Surface sClone = (Surface)s.Clone();
            sClone.Untrim();
            sClone.Regen(BevAPI.Viewport.GetVisualRefinementDeviation());
            return sClone;
        }

        /// <summary>
        /// Builds a tube stock by extruding the selected profile curves along Tube5XForm.Axis.
        /// Without that axis it reverts to no stock at once.
        /// </summary>
        private void TubeStockModel()
        {
            if (Tube5XForm.Axis is null)
            {
                StockType.SelectedIndex = 0;
                return;
            }
            Visible = false;
            try
            {
                if (stock is not null)
                {
                    BevAPI.Viewport.Entities.Remove(stock);
                    BevAPI.Invalidate();
                }

                SelectFaces sf = new SelectFaces(LTF.SelectSurface, null, true);
                sf.Run();
                // Cleared before checking the selection, so anything other than one cylindrical
                // face leaves VecDistToStock on the triangle path.
                TubeRadius = 0;
                TubeAxis = null;
                if (sf.SelectedSurfaces.Count == 1)
                {
                    Surface s = sf.SelectedSurfaces[0];
                    if (s is CylindricalSurface)
                    {
                        CylindricalSurface cs = (CylindricalSurface)s;
                        TubeRadius = cs.Radius;
                        Vector3D ax = (Vector3D)cs.Axis.Clone();
                        // Setting the length to 10000 makes the segment run 10000 on each side of
                        // the cylinder centre, 20000 in all.
                        ax.Length = 10000;
                        TubeAxis = new Segment3D(cs.Center - ax, cs.Center + ax);
                    }
                }

                // wko is twice the axis direction, and the plane sits a quarter of wko, half the
                // direction, behind StartPoint. If Direction has length 100, the plane is 50
                // behind the start and the extrusion covers 200, from -50 to 150 along the axis.
                Vector3D wko = (Vector3D)Tube5XForm.Axis.Direction.Clone();
                wko.Length = wko.Length * 2;
                Plane shiftedWP = new Plane(Tube5XForm.Axis.StartPoint - wko * .25, wko);

                List<ICurve> projCurves = new List<ICurve>();
                foreach (CompositeCurve crv in sf.SelectedCurves)
                {
                    // Each selected curve is projected onto the shifted plane along the axis and
                    // turned into a composite curve with a 0.1 tolerance, so the region is built
                    // flat on that plane.
                    LinearPath lrTemp = BevAPI.Project(crv, shiftedWP, wko);
                    Poly3D poly2 = new Poly3D(new List<ICurve>() { lrTemp }, 0.1);
                    projCurves.Add(poly2.ToCompositeCurve());
                }
                Region temp = new Region(projCurves);
                bool ret = false;
                if (temp is not null)
                {
                    Brep b = temp.ExtrudeAsBrep(wko, 0, 0);

                    if (b is not null)
                    {
                        RemoveStockModel();
                        BevAPI.Viewport.Add(b, Color.Yellow, false);
                        // The extruded Brep is owned by this form, so removing the stock deletes
                        // it from the viewport.
                        DesignedStock = true;
                        StockMesh = b;
                        CreateStock();
                        ret = true;
                    }

                }

                // A failed extrusion reverts to no stock. The finally block still makes the form
                // visible again.
                if (!ret)
                {
                    StockType.SelectedIndex = 0;
                    return;
                }
                BevAPI.Invalidate();
            }
            catch
            {
                RemoveStockModel();
                StockType.SelectedIndex = 0;
            }
            finally
            {
                Visible = true;
            }

        }

        /// <summary>
        /// Recolours both kinds of preview with the same alpha values CreateStock uses, without
        /// rebuilding them.
        /// </summary>
        private void UseForCollisions_CheckedChanged(object sender, EventArgs e)
        {
            if (stock is not null)
            {
                stock.Color = Color.FromArgb(20, UseForCollisions.Checked ? Color.Red : Color.Yellow);
                BevAPI.Invalidate();
            }
            if (StockMesh is not null)
            {
                StockMesh.Color = Color.FromArgb(40, UseForCollisions.Checked ? Color.Red : Color.Yellow);
                BevAPI.Invalidate();
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Casts a ray from pt_in along v_in and returns the largest hit parameter on the stock, or
        /// 0 when nothing is hit, capped at maxval. For hits at 3 and 7 with maxval 5, the result
        /// is 5.
        /// </summary>
        internal static double VecDistToStock(Point3D pt_in, Vector3D v_in, double maxval)
        {
            Genamo.Point3d pti = new Genamo.Point3d(pt_in.X, pt_in.Y, pt_in.Z);
            Genamo.Vector3d v = new Genamo.Vector3d(v_in.X, v_in.Y, v_in.Z);
            // The direction is normalised, so the line runs from pti to a point one unit away.
            v.Normalize();
            Genamo.Point3d norm = pti + v;
            Genamo.Line3d l = new Genamo.Line3d(pti, norm);

            double ret = 0;
            if (StockMode == 4 && TubeRadius > 0 && TubeAxis is not null)
            {
                double t;
                double t2;
                bool inter = Genamo.Intersect3d.LineCylinderParametric(l, new Genamo.Point3d(TubeAxis.P0.X, TubeAxis.P0.Y, TubeAxis.P0.Z), new Genamo.Point3d(TubeAxis.P1.X, TubeAxis.P1.Y, TubeAxis.P1.Z), TubeRadius, out t, out t2);
                // In tube mode, the far hit of the two cylinder crossings is used.
                if (inter) ret = Math.Max(t, t2);
            }
            else
            {
                double temp;
                foreach (Genamo.Triangle3d tri in StockForm.GetStock())
                {
                    // Triangle hits only replace ret when larger, so hits with parameters at or
                    // below 0 leave the result at 0.
                    if (Genamo.Intersect3d.TriangleLineParametric(tri, l, out temp))
                    {
                        if (temp > ret) ret = temp;
                    }
                }
            }

            return Math.Min(ret, maxval);
        }

        /// <summary>
        /// Refills the shared triangle cache from StockMesh. A Brep is tessellated smoothly and a
        /// Surface plainly, and any other entity type leaves the cache empty.
        /// </summary>
        public static void CreateStockTriangles()
        {
            StockTriangles.Clear();
            if (StockMesh is null) return;

            Mesh? mesh = null;
            if (StockMesh is Brep) mesh = (StockMesh as Brep).ConvertToMesh(0, 0, Mesh.natureType.Smooth, true);
            else if (StockMesh is Surface) mesh = (StockMesh as Surface).ConvertToMesh(0, 0, Mesh.natureType.Plain, false);
            if (mesh is not null)
            {
                foreach (devDept.Geometry.IndexTriangle tri in mesh.Triangles)
                {
                    Genamo.Point3d triV1 = new Genamo.Point3d(mesh.Vertices[tri.V1].X, mesh.Vertices[tri.V1].Y, mesh.Vertices[tri.V1].Z);
                    Genamo.Point3d triV2 = new Genamo.Point3d(mesh.Vertices[tri.V2].X, mesh.Vertices[tri.V2].Y, mesh.Vertices[tri.V2].Z);
                    Genamo.Point3d triV3 = new Genamo.Point3d(mesh.Vertices[tri.V3].X, mesh.Vertices[tri.V3].Y, mesh.Vertices[tri.V3].Z);
                    StockTriangles.Add(new Genamo.Triangle3d(triV1, triV2, triV3));
                }
            }
        }

        /// <summary>
        /// Frees the current stock. Designed stock is removed from the viewport, while a picked
        /// model entity gets its surface colour, selectability and visibility back. In both cases
        /// StockMesh ends up null and the cache empty.
        /// </summary>
        private static void RemoveStockModel()
        {
            StockTriangles.Clear();
            if (StockMesh is not null)
            {
                if (DesignedStock)
                {
                    BevAPI.Viewport.Remove(StockMesh);
                    StockMesh = null;
                    DesignedStock = false;
                }
                else
                {
                    StockMesh.Color = BevAPI.MainForm.GetSurfaceColor();
                    StockMesh.Selectable = true;
                    StockMesh.Visible = true;
                }
            }
            StockMesh = null;
        }

        private void OpenStock()
        {
            using (var openFileDialog1 = new OpenFileDialog())
            {
                string filter = "";
                filter = Language.Resources.CombinationAnyFilter;
                filter += LTF.AllKnownFiles + "|";
                filter += "DORROTRA 3D (*.blk)|*.blk|";
                filter += "Parasolid (*.x_t)|*.x_t|";
                filter += "IGES (*.dalverex; *.iges)|*.dalverex; *.iges|";
                filter += "STEP (*.step; *.stp)|*.step; *.stp|";
                filter += @"Stereolithography (*.stl)|*.stl|";
                filter += "Wavefront (*.obj)|*.obj|";
                filter += "Suppple Foe (*.sf)|*.sf|";
                filter += "BMP (*.bmp)|*.bmp";
                openFileDialog1.Filter = filter;


                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    StockMesh = null;
                    StockTriangles.Clear();

                    Bev5xViewport vp = new Bev5xViewport();
                    B3D5XV2Form.OpenFile(vp, openFileDialog1.FileName);

                    foreach (Entity en in vp.Entities)
                    {
                        if (en is EntityFixture) continue;
                        Mesh? mesh = null;
                        if (en is Surface surf)
                        {
                            mesh = surf.ConvertToMesh(0, 0, Mesh.natureType.Plain, false);
                        }
                        else if (en is Mesh m)
                        {
                            mesh = m;
                        }
                        else if (en is Solid s)
                        {
                            mesh = s.ConvertToMesh(true);
                        }
                        else if (en is Brep b)
                        {
                            mesh = b.ConvertToMesh(0, 0, Mesh.natureType.Smooth, true);
                        }
                        if (mesh is not null)
                        {
                            foreach (devDept.Geometry.IndexTriangle tri in mesh.Triangles)
                            {
                                Genamo.Point3d triV1 = new Genamo.Point3d(mesh.Vertices[tri.V1].X, mesh.Vertices[tri.V1].Y, mesh.Vertices[tri.V1].Z);
                                Genamo.Point3d triV2 = new Genamo.Point3d(mesh.Vertices[tri.V2].X, mesh.Vertices[tri.V2].Y, mesh.Vertices[tri.V2].Z);
                                Genamo.Point3d triV3 = new Genamo.Point3d(mesh.Vertices[tri.V3].X, mesh.Vertices[tri.V3].Y, mesh.Vertices[tri.V3].Z);
                                StockTriangles.Add(new Genamo.Triangle3d(triV1, triV2, triV3));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saves the control state into the statics on every close, including the Close button's
        /// Cancel result, then recalculates all toolpaths so they use the new stock.
        /// </summary>
        private void StockForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            StockMode = StockType.SelectedIndex;
            StockCollisions = UseForCollisions.Checked;
            SRDX = RDX.Value;
            SRDY = RDY.Value;
            SRDZ = RDZ.Value;
            SLDX = LDX.Value;
            SLDY = LDY.Value;
            SLDZ = LDZ.Value;
            BevAPI.RecalcAllToolpaths();
        }

        private void button1_Click_1(object sender, EventArgs e)
        {

        }

        private void button1_Click_2(object sender, EventArgs e)
        {

        }
    }
}
