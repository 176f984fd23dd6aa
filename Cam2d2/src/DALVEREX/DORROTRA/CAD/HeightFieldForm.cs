/*
 * Builds a height map (a grid of heights) from an image, from CAD geometry or from clipboard text,
 * previews it as a coloured mesh in an Eyeshot viewport, and lets the user rescale or invert it.
 * Open sends images straight to ImportImage. Other files are read and shown in grey, and then
 * Convert tessellates them and hands the meshes to LoadMeshes, which samples heights through GetZ.
 * Each path that makes a map creates a new EntityHeightfield, adds it to the current drawing,
 * fills the editors while updating is set, and rebuilds the preview with ConvertToMesh. The ehf
 * field is the state all the handlers share, and the size group is enabled only once it exists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using DALVEREX.Genamo;
using Turtle;
using Point3D = devDept.Geometry.Point3D;
using Vector3d = DALVEREX.Genamo.Vector3d;

namespace DALVEREX.DORROTRA.CAD
{
    public class HeightFieldForm : Form
    {
        /// <summary>
        /// The height-field entity the size, range and invert controls act on. It may be null when
        /// the form opens, and each image, mesh or clipboard import replaces it with a new entity.
        /// </summary>
        EntityHeightfield ehf;
        /// <summary>
        /// True only while code is writing an entity's values into the editors; it is false at
        /// every other time.
        /// </summary>
        bool updating;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private devDept.Eyeshot.Control.Design singleViewportLayout1;
        private System.Windows.Forms.RadioButton radioButton2;
        private System.Windows.Forms.RadioButton radioButton1;
        private System.Windows.Forms.Button Open;
        private UniEdit SizeX;
        private UniEdit SizeY;
        private UniEdit MaxZ;
        private UniEdit MinZ;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button Convert;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button Clip;
        private System.Windows.Forms.Label label2;
        /// <summary>
        /// The Y count of grid cells that ImportImage and LoadMeshes sample at. The clipboard
        /// import ignores it, and Shown writes the loaded map's own count back into it.
        /// </summary>
        private System.Windows.Forms.NumericUpDown SamplesY;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// The X count of cells, used the same way as SamplesY.
        /// </summary>
        private System.Windows.Forms.NumericUpDown SamplesX;
        private System.Windows.Forms.Button button1;

        /// <summary>
        /// The entity passed in may be null. The size group then stays disabled until an import
        /// creates an entity.
        /// </summary>
        public HeightFieldForm(EntityHeightfield ehf)
        {
            InitializeComponent();
            Translator.TranslateForm(this, true);

            // Configure viewport.
            devDept.Eyeshot.Control.Design v = this.singleViewportLayout1;

            // Viewport handlers are attached after InitializeComponent, so the designer settings
            // exist by the time they are changed here.
            v.MouseDoubleClick += new MouseEventHandler(v_MouseDoubleClick);
            // These three mouse bindings replace the ones set by the designer: middle pans, right
            // rotates, and Ctrl with middle zooms.
            v.Viewports[0].Pan.MouseButton = new devDept.Eyeshot.Control.MouseButton(MouseButtons.Middle, devDept.Eyeshot.Control.modifierKeys.None);
            v.Viewports[0].Rotate.MouseButton = new devDept.Eyeshot.Control.MouseButton(MouseButtons.Right, devDept.Eyeshot.Control.modifierKeys.None);
            v.Viewports[0].Zoom.MouseButton = new devDept.Eyeshot.Control.MouseButton(MouseButtons.Middle, devDept.Eyeshot.Control.modifierKeys.Ctrl);
            v.Viewports[0].ToolBar.Visible = false;
            // The wheel direction follows the application-wide setting rather than a per-form
            // choice.
            v.Viewports[0].Zoom.ReverseMouseWheel = CoreAPI.SystemVariables.ReverseZoom;
            v.Rendered.ShadowMode = devDept.Graphics.shadowType.None;
            v.Rendered.PlanarReflections = false;

            // Stored for HeightFieldForm_Shown, which builds the first preview from it.
            this.ehf = ehf;
            ShowInTaskbar = false;
            groupBox1.Enabled = ehf != null;
        }

        /// <summary>
        /// Only a middle-button double click fits the view. The sender is the viewport control this
        /// handler was attached to.
        /// </summary>
        void v_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Middle)
                (sender as devDept.Eyeshot.Control.Model).ZoomFit();
        }

        /// <summary>
        /// Builds xp by yp coloured vertices by sampling hf at evenly spaced points over SizeX by
        /// SizeY, then joins them with 2·(xp−1)·(yp−1) triangles. Example: xp = yp = 3 gives 9
        /// vertices and 8 triangles. Callers pass the map's own cell counts, so there is one vertex
        /// per cell.
        /// </summary>
        devDept.Eyeshot.Entities.Mesh ConvertToMesh(HeightMap hf, ColorMap colmap, int xp, int yp)
        {
            // Generate range of Z values
            double minz = hf.Min;
            // The span of heights, used below to scale each vertex's height to the 0..1 input of
            // the colour map.
            double range = hf.Max - minz;

            // Build a mesh with the terrain.
            List<PointRGB> pts = new List<PointRGB>();
            for (int y = 0; y < yp; y++)
                for (int x = 0; x < xp; x++)
                {
                    // Samples run from 0 to SizeX inclusive, so the first and last columns land on
                    // the edges. This needs xp and yp of at least 2, or the division is by zero.
                    double px = (double)x / (xp - 1) * hf.SizeX;
                    double py = (double)y / (yp - 1) * hf.SizeY;
                    // The vertex height comes from hf at the world position just computed, not
                    // from a cell index.
                    double z = hf.GetLerp(px, py);
                    // Colour is the height scaled to 0..1 over the map's own range. A flat map
                    // gives range 0 and so a NaN lookup.
                    pts.Add(new PointRGB(px, py, z, colmap.Get((z - minz) / range)));
                }

            // Example with xp = 3 at cell x=0, y=0: i0=0, i1=1, i2=4 and i3=3 give the triangles
            // (0,1,3) and (1,4,3).
            List<SmoothTriangle> tris = new List<SmoothTriangle>();
            for (int y = 0; y < yp - 1; y++)
                for (int x = 0; x < xp - 1; x++)
                    {
                        // Vertex index is row * xp + column, matching the order of the loop above.
                        // Each grid cell is split into two triangles along the diagonal i1 to i3.
                        int i0 = y * xp + x;
                        int i1 = y * xp + x + 1;
                        int i2 = (y + 1) * xp + x + 1;
                        int i3 = (y + 1) * xp + x;
                        tris.Add(new SmoothTriangle(i0, i1, i3));
                        tris.Add(new SmoothTriangle(i1, i2, i3));
                    }

            // The multicolour nature lets the mesh use the per-vertex colours stored in the
            // PointRGB list. Normal averaging is turned off.
            return new devDept.Eyeshot.Entities.Mesh(pts.Count, tris.Count, devDept.Eyeshot.Entities.Mesh.natureType.MulticolorSmooth)
            {
                NormalAveragingMode = devDept.Eyeshot.Entities.Mesh.normalAveragingType.None,
                Vertices = pts.ToArray(),
                Triangles = tris.ToArray()};
        }

        private void HeightFieldForm_Shown(object sender, EventArgs e)
        {
            // The viewport is filled on Shown rather than in the constructor, so it already has a
            // size when ZoomFit runs.
            DisplayHF();

            // The view is fitted to the preview before the editors are filled. Filling the editors
            // does not change the geometry.
            singleViewportLayout1.ZoomFit();
            if (ehf != null)
            {
                // The flag is set while the editors are filled from the entity, so that code
                // watching it can tell a program change from a user edit.
                updating = true;
                // SizeX and SizeY take the entity's world size. SamplesX and SamplesY below take
                // the map's cell counts.
                SizeX.Value = ehf.Width;
                SizeY.Value = ehf.Height;
                MinZ.Value = ehf.hf.Min;
                MaxZ.Value = ehf.hf.Max;
                // A NumericUpDown accepts only values inside its Minimum..Maximum, 4 to 10000
                // here, so the map's cell counts must lie in that range.
                SamplesX.Value = ehf.hf.Width;
                SamplesY.Value = ehf.hf.Height;
                updating = false;
            }

            singleViewportLayout1.Refresh();
        }

        /// <summary>
        /// Replaces the viewport content with a mesh built from the current entity. With no entity
        /// the viewport is left empty.
        /// </summary>
        void DisplayHF()
        {
            singleViewportLayout1.Entities.Clear();

            if (ehf != null)
            {
                devDept.Eyeshot.Entities.Mesh msh = ConvertToMesh(ehf.hf, ehf.colmap, ehf.hf.Width, ehf.hf.Height);
                singleViewportLayout1.Entities.Add(msh);
            }

            singleViewportLayout1.Refresh();
        }

        /// <summary>
        /// Both radio buttons share this handler. It runs for each of them on a switch, and every
        /// call derives the mode from radioButton1 alone: rendered when it is checked, wireframe
        /// otherwise.
        /// </summary>
        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButton1.Checked)
                singleViewportLayout1.Viewports[0].DisplayMode = devDept.Eyeshot.displayType.Rendered;
            else singleViewportLayout1.Viewports[0].DisplayMode = devDept.Eyeshot.displayType.Wireframe;
            singleViewportLayout1.Refresh();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // The using block disposes the dialog once the chosen file has been handled.
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                // The filter is built by plain concatenation, so the order of these lines is the
                // order of the entries in the dialog's type list.
                string filter = TopSolid.Cad.Translator.Resources.STL;
                filter += TopSolid.Cad.Translator.Resources.STEP;
                filter += StandardStrings.CurrentResource.STEPS;
                filter += StandardStrings.CurrentResource.IGES;
                filter += TopSolid.Cad.Translator.Resources.OBJ;
                filter += TopSolid.Cad.Translator.Resources.ASC;
                filter += StandardStrings.CurrentResource.STEP3D;
                filter += StandardStrings.CurrentResource.PNG;
                filter += StandardStrings.CurrentResource.JPG;
                filter += StandardStrings.CurrentResource.BMP;
                filter += StandardStrings.CurrentResource.HFFilter;

                ofd.Filter = filter;

                // The path is checked to exist as well, so a missing file does nothing.
                if (ofd.ShowDialog() == DialogResult.OK && System.IO.File.Exists(ofd.FileName))
                {
                    devDept.Eyeshot.Translators.ReadFileAsync readerFilter = null;
                    // GetExtension keeps the leading dot. The result is upper-cased for the
                    // comparisons below.
                    string extension = System.IO.Path.GetExtension(ofd.FileName).ToUpper();

                    // Extensions are upper-cased before comparing, so the resource strings are
                    // expected to be upper case and include the dot.
                    if (extension == TopSolid.Cad.Translator.Resources.STL)
                    {
                        readerFilter = new devDept.Eyeshot.Translators.ReadSTL(ofd.FileName);
                    }
                    else if (extension == StandardStrings.CurrentResource.STEPS || extension == StandardStrings.CurrentResource.STEP3D)
                    {
                        readerFilter = new devDept.Eyeshot.Translators.ReadSTEP(ofd.FileName);
                    }
                    else if (extension == StandardStrings.CurrentResource.IGES)
                    {
                        readerFilter = new devDept.Eyeshot.Translators.ReadIGES(ofd.FileName, false);
                    }
                    else if (extension == TopSolid.Cad.Translator.Resources.OBJ)
                    {
                        readerFilter = new devDept.Eyeshot.Translators.ReadOBJ(ofd.FileName);
                    }
                    else if (extension == TopSolid.Cad.Translator.Resources.ASC)
                    {
                        readerFilter = new devDept.Eyeshot.Translators.ReadASC(ofd.FileName);
                    }
                    else if (extension == StandardStrings.CurrentResource.PNG || extension == StandardStrings.CurrentResource.JPG || extension == StandardStrings.CurrentResource.BMP)
                    {
                        // Images become a height map directly. The return skips the grey
                        // recolouring and the Convert step below.
                        ImportImage(ofd.FileName);
                        return;
                    }
                    else
                    {
                        // No reader was chosen for this extension, so the user is told and the
                        // current preview is left as it was.
                        if (readerFilter == null)
                        {
                            System.Windows.Forms.MessageBox.Show(StandardStrings.CurrentResource.XXFileNotSupported);
                            return;
                        }
                    }

                    // Reads the file synchronously on the UI thread.
                    readerFilter.DoWork();

                    // Sets read entities color to gray
                    foreach (devDept.Eyeshot.Entities.Entity ent in readerFilter.Entities)
                    {
                        // Each read entity takes the same fixed colour, so the source's own
                        // colours are not kept in the preview.
                        ent.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byLayer;
                        ent.Color = Color.Gray;
                    }


                    // Only the preview is replaced here. ehf still refers to any earlier entity,
                    // and groupBox1 is disabled below so the size controls cannot act on it
                    // meanwhile.
                    this.singleViewportLayout1.Entities.Clear();
                    this.singleViewportLayout1.Entities.AddRange(readerFilter.Entities);
                    this.singleViewportLayout1.ZoomFit();
                    this.singleViewportLayout1.Refresh();
                    // Imported geometry still has to be sampled with Convert. Size editing stays
                    // off until a height map exists.
                    Convert.Enabled = true;
                    groupBox1.Enabled = false;
                }
            }
        }

        /// <summary>
        /// rgb is a packed 0xRRGGBB value. Example: pure red 0xFF0000 gives 0.3, and white gives
        /// 0.3 + 0.59 + 0.11 = 1.0.
        /// </summary>
        double Luma(int rgb)
        {
            double r = ((rgb >> 16) & 0xff) / 255.0;
            double g = ((rgb >> 8) & 0xff) / 255.0;
            double b = ((rgb >> 0) & 0xff) / 255.0;
            // Weighted sum of the channels, giving 0 for black and 1 for white. Brighter pixels
            // become higher points.
            return (0.3 * r) + (0.59 * g) + (0.11 * b);
        }

        /// <summary>
        /// Scales the image to fit inside the sample counts while keeping its aspect ratio, turns
        /// each pixel's brightness into a height between 0 and 1, and makes that grid the new
        /// entity.
        /// </summary>
        void ImportImage(string png)
        {
            using (Image img = Image.FromFile(png))
            {
                int w = img.Width;
                int h = img.Height;
                // Resize to the sample resolution.
                double scalex = (int)SamplesX.Value / (double)w;
                double scaley = (int)SamplesY.Value / (double)h;
                // A single factor, the smaller of the two, keeps the aspect ratio. Example: a
                // 600×400 image with 300×300 samples gives 0.5 and 0.75, so scale is 0.5 and the
                // result is 300×200. Smaller images are scaled up.
                double scale = Math.Min(scalex, scaley);

                // Casting to int truncates, so fractional pixels are dropped.
                w = (int)(w * scale);
                h = (int)(h * scale);
                Image img2 = new Bitmap(w, h);
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(img2))
                {
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    g.DrawImage(img, 0, 0, w, h);
                }

                PictureWinRGB pp = PictureWinRGB.FromSoftPicture(new PictureGDIPlus(img2).ToSoftPicture());

                // The world size equals the pixel count, so each pixel covers one unit square.
                // LoadMeshes passes cell counts and world size in the same argument order.
                HeightMap hf = new HeightMap(pp.Width, pp.Height, pp.Width, pp.Height);
                for (int x = 0; x < pp.Width; x++)
                {
                    for (int y = 0; y < pp.Height; y++)
                    {
                        // Pixels are read straight into cells, so row 0 of the image becomes y=0
                        // of the map.
                        hf.Set(x, y, Luma(pp.UnsafeGetPixel(x, y)));
                    }
                }


                // Height 0 maps to yellow, the middle to blue and the top to green. The same
                // colour map is built in all three import paths.
                ColorMap colmap = new ColorMap();
                colmap.Add(0.0, Color.Yellow);
                colmap.Add(0.5, Color.Blue);
                colmap.Add(1.0, Color.Green);

                // The new entity goes into the drawing straight away and becomes the one the size,
                // range and invert controls act on.
                ehf = new EntityHeightfield(hf, colmap);
                // Each import adds one more entity to the drawing. Earlier ones are not removed
                // here.
                CoreAPI.AddEntity(CoreAPI.CurrentDrawing, ehf);


                updating = true;
                SizeX.Value = ehf.Width;
                SizeY.Value = ehf.Height;
                MinZ.Value = ehf.hf.Min;
                MaxZ.Value = ehf.hf.Max;
                updating = false;

                // One preview vertex per pixel, because the map's own cell counts are passed in.
                devDept.Eyeshot.Entities.Mesh msh = ConvertToMesh(hf, colmap, hf.Width, hf.Height);
                this.singleViewportLayout1.Entities.Clear();
                this.singleViewportLayout1.Entities.Add(msh);
                this.singleViewportLayout1.ZoomFit();
                this.singleViewportLayout1.Refresh();
                // The map already exists, so there is nothing left to convert.
                Convert.Enabled = false;
                groupBox1.Enabled = true;
            }
        }

        /// <summary>
        /// Moves the meshes into the camera's frame, collects their plan extents and lowest point,
        /// and indexes every triangle that is not edge-on by its 2D box. It then samples a grid the
        /// size of the spinners with GetZ, and makes the result the new entity with a top-view
        /// preview.
        /// </summary>
        void LoadMeshes(List<devDept.Eyeshot.Entities.Mesh> meshes)
        {
            // With no meshes the extents stay empty and no grid can be built, so nothing happens
            // and the current preview stays.
            if (meshes.Count <= 0) return;

            // Find map to world transform matrix.
            Point3D origo;
            Vector3D xAxis, yAxis, zAxis;
            // GetFrame gives the current camera's origin and axes in world coordinates.
            this.singleViewportLayout1.ActiveViewport.Camera.GetFrame(out origo, out xAxis, out yAxis, out zAxis);
            // The camera frame maps view space to world. It is inverted so the meshes are moved
            // into the frame the user is looking through, and their XY plane becomes the plan of
            // the relief.
            devDept.Geometry.Transformation tr = new devDept.Geometry.Transformation(origo, xAxis, yAxis, zAxis);
            tr.Invert();

            Extents2d ext = new Extents2d();
            // Starts above any real height, so the first mesh's BoxMin.Z always replaces it.
            double minz = double.MaxValue;

            // Find world coordinates of meshes and path extents.
            foreach (devDept.Eyeshot.Entities.Mesh msh in meshes)
            {
                // This changes the meshes in place. In the Convert path these are the entities in
                // the viewport, or meshes made from them.
                msh.TransformBy(tr);
                Point3D mi = msh.BoxMin;
                Point3D ma = msh.BoxMax;
                // Only the corners of each mesh's bounding box are added to the extents, which is
                // enough to bound every vertex.
                ext.Append(new Point2d(mi.X, mi.Y));
                ext.Append(new Point2d(ma.X, ma.Y));

                if (mi.Z < minz) minz = mi.Z;
            }

            // Create triangle grid.
            ExtentsGrid2d<Extents2d> words = new ExtentsGrid2d<Extents2d>(ext.Width / 20.0);
            Dictionary<Extents2d, Triangle3d> dict = new Dictionary<Extents2d, Triangle3d>();
            foreach (devDept.Eyeshot.Entities.Mesh msh in meshes)
            {
                foreach (devDept.Geometry.IndexTriangle tri in msh.Triangles)
                {
                    DALVEREX.Genamo.Point3d p1 = new DALVEREX.Genamo.Point3d(msh.Vertices[tri.V1].X, msh.Vertices[tri.V1].Y, msh.Vertices[tri.V1].Z);
                    DALVEREX.Genamo.Point3d p2 = new DALVEREX.Genamo.Point3d(msh.Vertices[tri.V2].X, msh.Vertices[tri.V2].Y, msh.Vertices[tri.V2].Z);
                    DALVEREX.Genamo.Point3d p3 = new DALVEREX.Genamo.Point3d(msh.Vertices[tri.V3].X, msh.Vertices[tri.V3].Y, msh.Vertices[tri.V3].Z);
                    Triangle3d t = new Triangle3d(p1, p2, p3);
                    // Shift every triangle so the lowest mesh point sits at z=0. Heights are then
                    // non-negative and match the 0 fallback in GetZ.
                    t.Translate(0, 0, -minz);

                    // skip horizontal triangles.
                    if (Calc.Equals(t.Normal.z, 0, 1e-9)) continue;

                    Extents2d ext2 = new Extents2d();
                    ext2.Append(new Point2d(t.p1.x, t.p1.y));
                    ext2.Append(new Point2d(t.p2.x, t.p2.y));
                    ext2.Append(new Point2d(t.p3.x, t.p3.y));
                    // The 2D bounding box is the dictionary key, so two triangles with equal boxes
                    // keep only the last one. The grid still holds both boxes, and GetZ looks both
                    // up to that same triangle.
                    dict[ext2] = t;
                    words.Add(ext2);
                }
            }

            // The sample counts come from the spinners, which allow 4 to 10000, and the size comes
            // from the plan extents of the meshes.
            HeightMap hf = new HeightMap((int)SamplesX.Value, (int)SamplesY.Value, ext.Width, ext.Height);
            for (int x = 0; x < hf.Width; x++)
            {
                for (int y = 0; y < hf.Height; y++)
                {
                    // ToWorld converts a cell index to a position inside the map's SizeX by SizeY.
                    Point2d w = hf.ToWorld(x, y);
                    // ToWorld gives coordinates relative to the map origin. Adding the lower-left
                    // corner of the extents moves the sample onto the mesh coordinates.
                    Point2d p = new Point2d(w.x + ext.Left, w.y + ext.Bottom);

                    // Samples outside every triangle get 0, which after the shift above is the
                    // model's lowest point.
                    double z = GetZ(p, words, dict, 0);
                    hf.Set(x, y, z);
                }
            }

            ColorMap colmap = new ColorMap();
            colmap.Add(0.0, Color.Yellow);
            colmap.Add(0.5, Color.Blue);
            colmap.Add(1.0, Color.Green);

            // The new entity replaces any earlier one as the target of the size and invert
            // controls.
            ehf = new EntityHeightfield(hf, colmap);
            CoreAPI.AddEntity(CoreAPI.CurrentDrawing, ehf);

            updating = true;
            SizeX.Value = ehf.Width;
            SizeY.Value = ehf.Height;
            MinZ.Value = ehf.hf.Min;
            MaxZ.Value = ehf.hf.Max;
            updating = false;

            devDept.Eyeshot.Entities.Mesh msh1 = ConvertToMesh(hf, colmap, hf.Width, hf.Height);
            this.singleViewportLayout1.Entities.Clear();
            this.singleViewportLayout1.Entities.Add(msh1);
            // A top view shows the map the way it was sampled, in plan.
            this.singleViewportLayout1.Viewports[0].SetView(devDept.Eyeshot.viewType.Top);
            this.singleViewportLayout1.ZoomFit();
            this.singleViewportLayout1.Refresh();
        }

        /// <summary>
        /// Returns the highest z, among the indexed triangles whose plan covers pt, of the plane
        /// through that triangle. It returns minz when none covers it.
        /// </summary>
        double GetZ(Point2d pt, ExtentsGrid2d<Extents2d> grid, 
            Dictionary<Extents2d, Triangle3d> dict, double minz)
        {
            // double.MinValue marks "no triangle found yet"; any real plane height replaces it.
            double z = double.MinValue;

            // A zero-size box at pt returns the candidate boxes that touch the point. Each
            // candidate then gets the exact edge test below.
            foreach (Extents2d extents in grid.FindOverlapping(new Extents2d(pt, pt)))
            {
                // The dictionary maps each box back to the triangle stored for it in LoadMeshes.
                Triangle3d t = dict[extents];
                // Each test reports which side of one edge pt lies on, with 1e-3 as the width of
                // the on-edge band.
                Genamo.Side a = pt.Side(new Point2d(t.p1.x, t.p1.y), new Point2d(t.p2.x, t.p2.y), 1e-3);
                Genamo.Side b = pt.Side(new Point2d(t.p2.x, t.p2.y), new Point2d(t.p3.x, t.p3.y), 1e-3);
                Genamo.Side c = pt.Side(new Point2d(t.p3.x, t.p3.y), new Point2d(t.p1.x, t.p1.y), 1e-3);

                // A point is outside only when the three edge tests disagree in sign. Points
                // within 1e-3 of an edge count as on it, so grid samples on shared edges are not
                // lost between neighbours. Either winding order is accepted.
                bool hasPos = (a == Genamo.Side.Right || b == Genamo.Side.Right || c == Genamo.Side.Right);
                bool hasNeg = (a == Genamo.Side.Left || b == Genamo.Side.Left || c == Genamo.Side.Left);

                if (hasNeg && hasPos) continue;

                Vector3d n = t.Normal;
                n.Normalize();
                // Ax + By + Cz + D = 0
                double A = n.x;
                double B = n.y;
                double C = n.z;
                // D makes the plane pass through the triangle's plane origin, so that point
                // satisfies Ax + By + Cz + D = 0.
                double D = -n.x * t.Plane.Origo.x - n.y * t.Plane.Origo.y - n.z * t.Plane.Origo.z;
                // Plane through the triangle's origin with unit normal (A,B,C), solved for z at
                // (x,y). C is never zero here, because horizontal-normal triangles were dropped
                // when the grid was built. Example: normal (0,0,1) with origin z=5 gives D=-5 and
                // Zn=5.
                double Zn = (-A * pt.x - B * pt.y - D) / C;

                // Where several triangles cover the point, the highest one wins, so the relief
                // follows the top surface seen from above.
                if (Zn > z) z = Zn;
            }

            // A point covered by no triangle gets minz. LoadMeshes passes 0, which after its shift
            // is the lowest point of the model.
            if (z == double.MinValue) z = minz;
            return z;
        }

        #region UI Functions

        private void SizeX_Validated(object sender, EventArgs e)
        {
        }

        private void SizeY_Validated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The Validated events of both MinZ and MaxZ are wired to this handler.
        /// </summary>
        private void MinZ_Validated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Applies the edited world size and height range to the current entity, then rebuilds the
        /// preview and redraws the drawing. Nothing happens when there is no entity.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            if (ehf != null)
            {
                ehf.Width = SizeX.Value;
                ehf.Height = SizeY.Value;
                // Rescales the stored heights to the typed range, so a later Fit starts from the
                // values already changed.
                ehf.hf.Fit(MinZ.Value, MaxZ.Value);
                // Uncache comes before DisplayHF and Redraw, so neither draws from data derived
                // from the old size or heights.
                ehf.Uncache();
                DisplayHF();
                CoreAPI.Redraw();
            }
        }
        #endregion

        /// <summary>
        /// Converts every mesh, surface, solid or Brep in the preview into a mesh and builds the
        /// height map from them. Entities of other types are skipped.
        /// </summary>
        private void button5_Click(object sender, EventArgs e)
        {
            List<devDept.Eyeshot.Entities.Mesh> msh = new List<devDept.Eyeshot.Entities.Mesh>();
            foreach (devDept.Eyeshot.Entities.Entity ent in this.singleViewportLayout1.Entities)
            {
                if (ent is devDept.Eyeshot.Entities.Mesh) msh.Add(ent as devDept.Eyeshot.Entities.Mesh);
                else if (ent is devDept.Eyeshot.Entities.Surface) {
                    devDept.Eyeshot.Entities.Surface srf = ent as devDept.Eyeshot.Entities.Surface;
                    double chordlengthtolerance = 0.1;
                    // Chordal tolerance is in model units. A finer value gives more triangles and
                    // a slower conversion.
                    msh.Add(srf.ConvertToMesh(chordlengthtolerance, 0, devDept.Eyeshot.Entities.Mesh.natureType.Smooth, false));
                }
                else if (ent is devDept.Eyeshot.Entities.Solid) msh.Add((ent as devDept.Eyeshot.Entities.Solid).ConvertToMesh(true));
                else if (ent is devDept.Eyeshot.Entities.Brep) msh.Add((ent as devDept.Eyeshot.Entities.Brep).ConvertToMesh(0.1, 0, devDept.Eyeshot.Entities.Mesh.natureType.ColorSmooth, true));
            }

            // Meshes already in the viewport are passed as they are, so LoadMeshes moves those
            // entities in place before it replaces the preview.
            LoadMeshes(msh);

            // After conversion the result is a height map, so Convert is turned off and the size
            // controls are turned on.
            Convert.Enabled = false;
            groupBox1.Enabled = true;
        }

        /// <summary>
        /// Makes a height map from clipboard text and then follows the same steps as the other
        /// imports: new entity, editor values, preview.
        /// </summary>
        private void button6_Click(object sender, EventArgs e)
        {
            // The text is parsed by the HeightMap constructor. Its size and heights come from the
            // clipboard, not from the sample spinners.
            HeightMap hf = new HeightMap(Clipboard.GetText());

            ColorMap colmap = new ColorMap();
            colmap.Add(0.0, Color.Yellow);
            colmap.Add(0.5, Color.Blue);
            colmap.Add(1.0, Color.Green);

            ehf = new EntityHeightfield(hf, colmap);
            CoreAPI.AddEntity(CoreAPI.CurrentDrawing, ehf);


            updating = true;
            SizeX.Value = ehf.Width;
            SizeY.Value = ehf.Height;
            MinZ.Value = ehf.hf.Min;
            MaxZ.Value = ehf.hf.Max;
            updating = false;

            devDept.Eyeshot.Entities.Mesh msh = ConvertToMesh(hf, colmap, hf.Width, hf.Height);
            this.singleViewportLayout1.Entities.Clear();
            this.singleViewportLayout1.Entities.Add(msh);
            this.singleViewportLayout1.ZoomFit();
            this.singleViewportLayout1.Refresh();
            Convert.Enabled = false;
            groupBox1.Enabled = true;
        }

        /// <summary>
        /// Inverts the current entity's heights. With no entity it does nothing.
        /// </summary>
        private void button1_Click_1(object sender, EventArgs e)
        {
            if (ehf == null) return;
            // Changes the heights in place. Uncache drops data derived from the old heights before
            // the preview and the drawing are redrawn.
            ehf.hf.Invert();
            ehf.Uncache();
            DisplayHF();
            CoreAPI.Redraw();
        }

        /// <summary>
        /// components holds the designer-created components. They are disposed only on an explicit
        /// dispose, before the base form cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the panel, the viewport and the controls, and wires the events: Open to
        /// button1_Click, Convert to button5_Click, Clip to button6_Click, button1 to
        /// button1_Click_1, button2 to button2_Click, both radio buttons to one handler, and Shown
        /// to HeightFieldForm_Shown. The viewport's mouse settings made here are overridden in the
        /// constructor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HeightFieldForm));
            devDept.Eyeshot.Control.BoundingBoxSettings boundingBoxSettings1 = new devDept.Eyeshot.Control.BoundingBoxSettings();
            devDept.Eyeshot.Control.BackgroundSettings backgroundSettings1 = new devDept.Eyeshot.Control.BackgroundSettings(devDept.Graphics.backgroundStyleType.LinearGradient, Color.WhiteSmoke, Color.White, Color.FromArgb(102, 163, 210), 0.75, null);
            devDept.Eyeshot.Camera camera1 = new devDept.Eyeshot.Camera(new Point3D(0d, 0d, 0d), 100d, new devDept.Geometry.Quaternion(0.12940952255126034, 0.2241438680420134, 0.4829629131445341, 0.8365163037378079), devDept.Eyeshot.projectionType.Perspective, 50d, 15.320004268373681, false);
            devDept.Eyeshot.Control.ZoomWindowToolBarButton zoomWindowToolBarButton1 = new devDept.Eyeshot.Control.ZoomWindowToolBarButton("Zoom Window", devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.ZoomToolBarButton zoomToolBarButton1 = new devDept.Eyeshot.Control.ZoomToolBarButton("Zoom", devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.PanToolBarButton panToolBarButton1 = new devDept.Eyeshot.Control.PanToolBarButton("Pan", devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.RotateToolBarButton rotateToolBarButton1 = new devDept.Eyeshot.Control.RotateToolBarButton("Rotate", devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.ZoomFitToolBarButton zoomFitToolBarButton1 = new devDept.Eyeshot.Control.ZoomFitToolBarButton("Zoom Fit", devDept.Eyeshot.Control.ToolBarButton.styleType.PushButton, true, true);
            devDept.Eyeshot.Control.ToolBar toolBar1 = new devDept.Eyeshot.Control.ToolBar(devDept.Eyeshot.Control.ToolBar.positionType.HorizontalTopCenter, true, new devDept.Eyeshot.Control.ToolBarButton[] { zoomWindowToolBarButton1, zoomToolBarButton1, panToolBarButton1, rotateToolBarButton1, zoomFitToolBarButton1 });
            devDept.Eyeshot.Control.Legend legend1 = new devDept.Eyeshot.Control.Legend(0d, 100d, "Title", "Subtitle", new System.Drawing.Point(24, 24), new System.Drawing.Size(10, 30), true, false, false, "{0:+0.###;-0.###;0}", Color.Transparent, Color.Black, Color.Black, new Font("Tahoma", 10F, FontStyle.Bold), new Font("Tahoma", 8.25F), new Color[] {
                Color.FromArgb(0, 0, 255),
                Color.FromArgb(0, 63, 255),
                Color.FromArgb(0, 127, 255),
                Color.FromArgb(0, 191, 255),
                Color.FromArgb(0, 255, 255),
                Color.FromArgb(0, 255, 191),
                Color.FromArgb(0, 255, 127),
                Color.FromArgb(0, 255, 63),
                Color.FromArgb(0, 255, 0),
                Color.FromArgb(63, 255, 0),
                Color.FromArgb(127, 255, 0),
                Color.FromArgb(191, 255, 0),
                Color.FromArgb(255, 255, 0),
                Color.FromArgb(255, 191, 0),
                Color.FromArgb(255, 127, 0),
                Color.FromArgb(255, 63, 0),
                Color.FromArgb(255, 0, 0)});
            devDept.Eyeshot.Control.Grid grid1 = new devDept.Eyeshot.Control.Grid(new Point3D(-50d, -50d, 0d), new Point3D(100d, 100d, 0d), 1d, new devDept.Geometry.Plane(new Point3D(0d, 0d, 0d), new devDept.Geometry.Vector3D(0d, 0d, 1d)), Color.FromArgb(127, 128, 128, 128), Color.FromArgb(127, 32, 32, 32), Color.FromArgb(127, 32, 32, 32), true, true, false, true, 10, 100, 10, Color.FromArgb(127, 90, 90, 90));
            devDept.Eyeshot.Control.OriginSymbol originSymbol1 = new devDept.Eyeshot.Control.OriginSymbol(5, devDept.Eyeshot.Control.originSymbolStyleType.Ball, new Font("Tahoma", 8.25F), Color.Black, Color.Red, Color.Green, Color.Blue, "Origin", "X", "Y", "Z", true);
            devDept.Eyeshot.Control.RotateSettings rotateSettings1 = new devDept.Eyeshot.Control.RotateSettings(new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Middle, devDept.Eyeshot.Control.modifierKeys.None), 10d, true, 1d, devDept.Eyeshot.rotationType.Trackball, devDept.Eyeshot.rotationCenterType.CursorLocation, new Point3D(0d, 0d, 0d));
            devDept.Eyeshot.Control.ZoomSettings zoomSettings1 = new devDept.Eyeshot.Control.ZoomSettings(new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Middle, devDept.Eyeshot.Control.modifierKeys.Shift), 25, true, devDept.Eyeshot.zoomStyleType.AtCursorLocation, false, 1d, Color.DeepSkyBlue, devDept.Eyeshot.Camera.perspectiveFitType.Accurate);
            devDept.Eyeshot.Control.PanSettings panSettings1 = new devDept.Eyeshot.Control.PanSettings(new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Middle, devDept.Eyeshot.Control.modifierKeys.Ctrl), 25, true);
            devDept.Eyeshot.Control.NavigationSettings navigationSettings1 = new devDept.Eyeshot.Control.NavigationSettings(devDept.Eyeshot.Camera.navigationType.Examine, new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Left, devDept.Eyeshot.Control.modifierKeys.None), new Point3D(-1000d, -1000d, -1000d), new Point3D(1000d, 1000d, 1000d), 8d, 50d, 50d);
            devDept.Eyeshot.Control.CoordinateSystemIcon coordinateSystemIcon1 = new devDept.Eyeshot.Control.CoordinateSystemIcon(new Font("Tahoma", 8.25F), Color.Black, Color.FromArgb(80, 80, 80), Color.FromArgb(80, 80, 80), Color.OrangeRed, "Origin", "X", "Y", "Z", false, devDept.Eyeshot.Control.coordinateSystemPositionType.BottomLeft, 37);
            devDept.Eyeshot.Control.ViewCubeIcon viewCubeIcon1 = new devDept.Eyeshot.Control.ViewCubeIcon(devDept.Eyeshot.Control.coordinateSystemPositionType.TopRight, true, Color.FromArgb(255, 69, 0), true, 300, "FRONT", "BACK", "LEFT", "RIGHT", "TOP", "BOTTOM", Color.FromArgb(240, 77, 77, 77), Color.FromArgb(240, 77, 77, 77), Color.FromArgb(240, 77, 77, 77), Color.FromArgb(240, 77, 77, 77), Color.FromArgb(240, 77, 77, 77), Color.FromArgb(240, 77, 77, 77), 'S', 'N', 'W', 'E', true, null, Color.White, Color.Black, 120, true, true);
            devDept.Eyeshot.Control.Viewport viewport1 = new devDept.Eyeshot.Control.Viewport(new System.Drawing.Point(0, 0), new System.Drawing.Size(703, 383), backgroundSettings1, camera1, toolBar1, new devDept.Eyeshot.Control.Legend[] { legend1 }, devDept.Eyeshot.displayType.Rendered, true, false, false, false, new devDept.Eyeshot.Control.Grid[] { grid1 }, originSymbol1, false, rotateSettings1, zoomSettings1, panSettings1, navigationSettings1, coordinateSystemIcon1, viewCubeIcon1);
            this.panel1 = new System.Windows.Forms.Panel();
            this.button1 = new System.Windows.Forms.Button();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.Clip = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.SamplesY = new System.Windows.Forms.NumericUpDown();
            this.Open = new System.Windows.Forms.Button();
            this.Convert = new System.Windows.Forms.Button();
            this.SamplesX = new System.Windows.Forms.NumericUpDown();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.SizeX = new UniEdit();
            this.button2 = new System.Windows.Forms.Button();
            this.SizeY = new UniEdit();
            this.MaxZ = new UniEdit();
            this.MinZ = new UniEdit();
            this.singleViewportLayout1 = new devDept.Eyeshot.Control.Design();
            this.panel1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SamplesY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SamplesX)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.singleViewportLayout1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.button1);
            this.panel1.Controls.Add(this.radioButton1);
            this.panel1.Controls.Add(this.radioButton2);
            this.panel1.Controls.Add(this.groupBox2);
            this.panel1.Controls.Add(this.groupBox1);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click_1);
            // 
            // radioButton1
            // 
            resources.ApplyResources(this.radioButton1, "radioButton1");
            this.radioButton1.Checked = true;
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.TabStop = true;
            this.radioButton1.UseVisualStyleBackColor = true;
            this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // radioButton2
            // 
            resources.ApplyResources(this.radioButton2, "radioButton2");
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.UseVisualStyleBackColor = true;
            this.radioButton2.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.Clip);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.SamplesY);
            this.groupBox2.Controls.Add(this.Open);
            this.groupBox2.Controls.Add(this.Convert);
            this.groupBox2.Controls.Add(this.SamplesX);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // Clip
            // 
            resources.ApplyResources(this.Clip, "Clip");
            this.Clip.Name = "Clip";
            this.Clip.UseVisualStyleBackColor = true;
            this.Clip.Click += new System.EventHandler(this.button6_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // SamplesY
            // 
            resources.ApplyResources(this.SamplesY, "SamplesY");
            this.SamplesY.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.SamplesY.Minimum = new decimal(new int[] { 4, 0, 0, 0 });
            this.SamplesY.Name = "SamplesY";
            this.SamplesY.Value = new decimal(new int[] { 300, 0, 0, 0 });
            // 
            // Open
            // 
            resources.ApplyResources(this.Open, "Open");
            this.Open.Name = "Open";
            this.Open.UseVisualStyleBackColor = true;
            this.Open.Click += new System.EventHandler(this.button1_Click);
            // 
            // Convert
            // 
            resources.ApplyResources(this.Convert, "Convert");
            this.Convert.Name = "Convert";
            this.Convert.UseVisualStyleBackColor = true;
            this.Convert.Click += new System.EventHandler(this.button5_Click);
            // 
            // SamplesX
            // 
            resources.ApplyResources(this.SamplesX, "SamplesX");
            this.SamplesX.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.SamplesX.Minimum = new decimal(new int[] { 4, 0, 0, 0 });
            this.SamplesX.Name = "SamplesX";
            this.SamplesX.Value = new decimal(new int[] { 300, 0, 0, 0 });
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.SizeX);
            this.groupBox1.Controls.Add(this.button2);
            this.groupBox1.Controls.Add(this.SizeY);
            this.groupBox1.Controls.Add(this.MaxZ);
            this.groupBox1.Controls.Add(this.MinZ);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // SizeX
            // 
            this.SizeX.EditUnit = UnitType.Millimeter;
            this.SizeX.EditValue = 1d;
            resources.ApplyResources(this.SizeX, "SizeX");
            this.SizeX.MinValue = 1d;
            this.SizeX.MinValueEnabled = true;
            this.SizeX.Name = "SizeX";
            this.SizeX.TextBackColor = System.Drawing.SystemColors.Window;
            this.SizeX.USEditUnit = UnitType.Millimeter;
            this.SizeX.Value = 1d;
            this.SizeX.Validated += new System.EventHandler(this.SizeX_Validated);
            // 
            // button2
            // 
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // SizeY
            // 
            this.SizeY.EditUnit = UnitType.Millimeter;
            this.SizeY.EditValue = 1d;
            resources.ApplyResources(this.SizeY, "SizeY");
            this.SizeY.MinValue = 1d;
            this.SizeY.MinValueEnabled = true;
            this.SizeY.Name = "SizeY";
            this.SizeY.TextBackColor = System.Drawing.SystemColors.Window;
            this.SizeY.USEditUnit = UnitType.Inch;
            this.SizeY.Value = 1d;
            this.SizeY.Validated += new System.EventHandler(this.SizeY_Validated);
            // 
            // MaxZ
            // 
            this.MaxZ.EditUnit = UnitType.Millimeter;
            this.MaxZ.EditValue = 1d;
            resources.ApplyResources(this.MaxZ, "MaxZ");
            this.MaxZ.MinValue = 1d;
            this.MaxZ.Name = "MaxZ";
            this.MaxZ.TextBackColor = System.Drawing.SystemColors.Window;
            this.MaxZ.USEditUnit = UnitType.Inch;
            this.MaxZ.Value = 1d;
            this.MaxZ.Validated += new System.EventHandler(this.MinZ_Validated);
            // 
            // MinZ
            // 
            this.MinZ.EditUnit = UnitType.Millimeter;
            this.MinZ.EditValue = 1d;
            resources.ApplyResources(this.MinZ, "MinZ");
            this.MinZ.MinValue = 1d;
            this.MinZ.Name = "MinZ";
            this.MinZ.TextBackColor = System.Drawing.SystemColors.Window;
            this.MinZ.USEditUnit = UnitType.Inch;
            this.MinZ.Value = 1d;
            this.MinZ.Validated += new System.EventHandler(this.MinZ_Validated);
            // 
            // singleViewportLayout1
            // 
            boundingBoxSettings1.LinePattern = 3855;
            boundingBoxSettings1.Max = new Point3D(1d, 1d, 1d);
            boundingBoxSettings1.Min = new Point3D(0d, 0d, 0d);
            boundingBoxSettings1.OverrideSceneExtents = false;
            boundingBoxSettings1.Visible = true;
            this.singleViewportLayout1.BoundingBox = boundingBoxSettings1;
            this.singleViewportLayout1.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.singleViewportLayout1, "singleViewportLayout1");
            this.singleViewportLayout1.LayoutMode = devDept.Eyeshot.viewportLayoutType.SingleViewport;
            this.singleViewportLayout1.Name = "singleViewportLayout1";
            viewport1.CoordinateSystemIcon = coordinateSystemIcon1;
            viewport1.Legends = new devDept.Eyeshot.Control.Legend[] { legend1 };
            this.singleViewportLayout1.Viewports.Add(viewport1);
            // 
            // HeightFieldForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.singleViewportLayout1);
            this.Controls.Add(this.panel1);
            this.MinimizeBox = false;
            this.Name = "HeightFieldForm";
            this.ShowIcon = false;
            this.Shown += new System.EventHandler(this.HeightFieldForm_Shown);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SamplesY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SamplesX)).EndInit();
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.singleViewportLayout1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
