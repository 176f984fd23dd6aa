/*
 * Runs the form's file commands and a set of interactive geometry tests. Open and Import build a
 * dialog filter and call OpenFile, while Save, Save As and New work on BevAPI.FileName,
 * BevAPI.NeedSave and the viewport's save flag. Open and New ask before discarding unsaved work,
 * and Save hands off to Save As when the current name cannot be saved in place. STEP export
 * gathers exportable geometry from a selection and writes it in millimetres. The test routines
 * share the PlotLine, PlotBox and PlotQuad helpers, which add their results straight into
 * BevAPI.Viewport.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Rendering;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.Genamo;
using System.Linq;
using System.IO;
using DALVEREX.DORROTRA;
using devDept.Serialization;
using System.Data.Common;
using GuppyGUI;
using WMPLib;
using Block = devDept.Eyeshot.Block;
using Ionic.Zip;
using TXTextControl.DocumentServer;
using Cam2d2.Bev5xV2;
using Entity = devDept.Eyeshot.Entities.Entity;
using Cam2d2;
namespace Cam2d2.Bev5xV2
{
    public partial class B3D5XV2Form : Form, IHelpIDOverride
    {
        /// <summary>
        /// Builds the filter from the known-file lists plus fourteen fixed filters. When the file
        /// at TransMagicPath exists, a different known-files list is used and one extra filter is
        /// appended.
        /// </summary>
        [Command("Open")]
        private static void CommandOpen()
        {
            string path = TransMagicPath();
            GetTransmagicInfo();
            BevAPI.SetCommand(LTF.Open);
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                string s = Bev5xStrings.Blank();
                // The same File.Exists test is repeated below. The known-files entry and the
                // trailing TransMagic filter therefore always appear together or not at all.
                if (File.Exists(path))
                {
                    s = s + LTF.AllKnownFiles +
                    Bev5xStrings.TransMagicKnownFiles();
                }
                else
                {
                    s = s + LTF.AllKnownFiles +
                    Bev5xStrings.KnownFiles();
                }
                s += Bev5xStrings.Filter01();
                s += Bev5xStrings.Filter02();
                s += Bev5xStrings.Filter03();
                s += Bev5xStrings.Filter04();
                s += Bev5xStrings.Filter05();
                s += Bev5xStrings.Filter06();
                s += Bev5xStrings.Filter07();
                s += Bev5xStrings.Filter08();
                s += Bev5xStrings.Filter09();
                s += Bev5xStrings.Filter10();
                s += Bev5xStrings.Filter11();
                s += Bev5xStrings.Filter12();
                s += Bev5xStrings.Filter13();
                s += Bev5xStrings.Filter14();
                if (File.Exists(path))
                {
                    s += Bev5xStrings.TransMagicFilter();
                }
                openFileDialog.Filter = s;
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // The unsaved-changes prompt comes only after a file has been chosen, so
                    // cancelling the dialog never asks. Button2 makes "No" the default, and "No"
                    // leaves the current drawing open.
                    if (BevAPI.NeedSave)
                        if (MessageBox.Show(LTF.AreYouSure, LTF.CloseWithoutSaving, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2)==DialogResult.No)
                            return;
                    // Any non-native file replaces the viewport's filename list with just this
                    // path. A native file leaves the list as it is.
                    if (!openFileDialog.FileName.ToUpperInvariant().EndsWith(
                            Bev5xStrings.NativeExtension()))
                    {
                        BevAPI.Viewport.filenames.Clear();
                        BevAPI.Viewport.filenames.Add(openFileDialog.FileName);
                    }
                    OpenFile(openFileDialog.FileName, true);
                }
            }
        }
        /// <summary>
        /// Imports into the current drawing without clearing it, then moves only the newly added
        /// entities. Its filter list leaves out Filter11 and any TransMagic entries.
        /// </summary>
        [Command("ImportFile")]
        private static void CommandImport()
        {
            BevAPI.SetCommand(LTF.Import);
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                string s = Bev5xStrings.Blank();
                s = s + LTF.AllKnownFiles +
                Bev5xStrings.ImportKnownFiles();
                s += Bev5xStrings.Filter01();
                s += Bev5xStrings.Filter02();
                s += Bev5xStrings.Filter03();
                s += Bev5xStrings.Filter04();
                s += Bev5xStrings.Filter05();
                s += Bev5xStrings.Filter06();
                s += Bev5xStrings.Filter07();
                s += Bev5xStrings.Filter08();
                s += Bev5xStrings.Filter09();
                s += Bev5xStrings.Filter10();
                s += Bev5xStrings.Filter12();
                s += Bev5xStrings.Filter13();
                s += Bev5xStrings.Filter14();
                openFileDialog.Filter = s;
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // Snapshot of the entities present before the import. New entities are later
                    // found by comparing against it.
                    List<Entity> prevEnts = new List<Entity>();
                    foreach (Entity ent in BevAPI.Viewport.Entities)
                        prevEnts.Add(ent);
                    // Unlike Open, Import appends to the filename list instead of replacing it.
                    BevAPI.Viewport.filenames.Add(openFileDialog.FileName);
                    OpenFile(openFileDialog.FileName,false,true);
                    List<Entity> newEnts = new List<Entity>();
                    foreach (Entity ent in BevAPI.Viewport.Entities)
                        if (!prevEnts.Contains(ent))
                            newEnts.Add(ent);
                    // The count check keeps EntitiesExtents from running on an empty list.
                    // CommandMove.Apply receives the minimum corner of the imported entities'
                    // combined extents.
                    if (newEnts.Count>0)
                        CommandMove.Apply(newEnts, BevAPI.EntitiesExtents(newEnts).MinPoint);
                }
            }
        }
        /// <summary>
        /// Saves in place only when the current name ends with the native extension and the file
        /// already exists on disk. Otherwise it goes through Save As, so a drawing opened from a
        /// foreign format is never overwritten in that format.
        /// </summary>
        [Command("Save")]
        private static void CommandSave()
        {
            BevAPI.SetCommand(LTF.Save);
            // The file name is upper-cased before the EndsWith test, matching how Open compares
            // against NativeExtension.
            string ext = BevAPI.FileName.ToUpperInvariant();
            if (!ext.EndsWith(
                    Bev5xStrings.NativeExtension()) || !File.Exists(BevAPI.FileName))
            {
                CommandSaveAs();
                return;
            }
            SaveLoad.Save(BevAPI.FileName);
            // Clearing the modified flag after a successful write is what stops the next Open or
            // New from asking for confirmation.
            BevAPI.Viewport.FlagSaved();
            BevAPI.Invalidate();
        }
        /// <summary>
        /// The dialog suggests the current name without its extension. FileName changes only after
        /// SaveLoad.Save returns, so a failing save leaves the old name in place.
        /// </summary>
        [Command("SaveAs")]
        private static void CommandSaveAs()
        {
            BevAPI.SetCommand(LTF.SaveAs);
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.FileName = Path.GetFileNameWithoutExtension(BevAPI.FileName);
            sfd.Filter = Bev5xStrings.SaveAsFilter();
            if (sfd.ShowDialog() == DialogResult.OK)
            {
                SaveLoad.Save(sfd.FileName);
                BevAPI.FileName = sfd.FileName;
                Self.AddToMru(sfd.FileName); //adding to MRU only in SaveAs, because
                //SaveLoad should not add to MRU.
                BevAPI.Viewport.FlagSaved();
            }
        }
        /// <summary>
        /// Resets the viewport and the shared picking state after the same unsaved-changes prompt
        /// that Open uses.
        /// </summary>
        [Command("New")]
        private static void New()
        {
            BevAPI.SetCommand(LTF.New);
            if (BevAPI.NeedSave)
                if (MessageBox.Show(LTF.AreYouSure, LTF.CloseWithoutSaving, MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                    return;
            BevAPI.Viewport.Clear();
            // The last picked point, zero point and probe point are reset along with the entities.
            // Otherwise later point prompts in the empty drawing would still refer to the old one.
            GetPoint.LastPoint = new Point3D(0, 0, 0);
            BevAPI.Viewport.ZeroPoint = new Point3D(0, 0, 0);
            BevAPI.Viewport.ProbePoint = null;
            // RebuildEnts runs before Invalidate so the redraw shows the cleared state.
            BevAPI.Viewport.RebuildEnts();
            BevAPI.Viewport.Invalidate();
            BevAPI.FileName = Bev5xStrings.Blank();
        }
        /// <summary>
        /// The user selects objects before choosing the file name. Cancelling the dialog returns
        /// without writing anything.
        /// </summary>
        [Command("STEPEXPORT")]
        private static void ExportToSTEP()
        {
            List<Entity> ents = BevAPI.SelectEntitites(LTF.SelectObjects, null);
            SaveFileDialog saveFileDialog = new SaveFileDialog();

            string fname = Bev5xStrings.Blank();
            saveFileDialog.FileName = Bev5xStrings.StepDefaultName();
            saveFileDialog.Filter = Bev5xStrings.StepFilter();
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                fname = saveFileDialog.FileName;
            }
            else
                return;

            Window window = BevAPI.ShowNonModalInfo(LTF.Working,Bev5xStrings.ExportingStep());
            List<Entity> ents2 = new List<Entity>();
            // Only B-reps, curves, surfaces, solids and meshes are exported directly, and every
            // other entity type is dropped. Fixtures are exploded using the viewport's block
            // table, and their parts are added without further type checks.
            foreach (Entity ent in ents)
                if (ent is Brep || ent is ICurve || ent is Surface || ent is Solid || ent is Mesh)
                    ents2.Add(ent);
                else if (ent is EntityFixture)
                {
                    foreach (Entity rent in (ent as EntityFixture).Explode(BevAPI.Viewport.Blocks, true))
                        ents2.Add(rent);
                }
            (new WriteSTEP(new WriteParamsWithUnits(ents2, BevAPI.Viewport.Layers, BevAPI.Viewport.Blocks, linearUnitsType.Millimeters), fname)).DoWork();
            // The progress window is disposed only after DoWork returns, because the export runs
            // synchronously on this thread.
            window.Dispose();
            BevAPI.ClearSelection();
        }
        [Command("Etch")]
        private static void Etch()
        {
            EtchForm.Apply();
        }
        /// <summary>
        /// Runs TestArcVecInterpolate.
        /// </summary>
        [Command("Test")]
        private static void Test()
        {
            TestArcVecInterpolate();
        }
        /// <summary>
        /// Turns a picked curve into a planar region mesh and textures it with a bitmap material.
        /// </summary>
        private static void TestTextureMapping()
        {
            PickEntity pk = new PickEntity(Bev5xStrings.SelectCurvePrompt(),(Entity ent)=> ent is ICurve);
            pk.Run();
            if (pk.SelectedEntity==null)
                return;
            Mesh m = (new devDept.Eyeshot.Entities.Region(pk.SelectedEntity as ICurve)).ConvertToMesh();
            Material mat = new Material(
                Bev5xStrings.TextureMaterialName(),
            (new Bitmap(Bev5xStrings.TextureImageFile())).ToByteArray());
            // With repeat turned off on both axes, the image is placed once instead of being tiled
            // across the mesh.
            mat.RepeatX = false;
            mat.RepeatY = false;
            BevAPI.Viewport.Materials.Add(mat);
            m.ApplyMaterial(
                Bev5xStrings.TextureMaterialName());
            // byEntity makes the mesh use its own material and color settings rather than its
            // layer's.
            m.ColorMethod = colorMethodType.byEntity;
            BevAPI.Viewport.Add(m);
            BevAPI.Viewport.Invalidate();
        }
        private static void TestBevel()
        {
            EntityPart p = null;
            bool hasPart;
            BevelCutForm.BevelCut(ref p, out hasPart, true);
        }
        /// <summary>
        /// Offsets a picked curve to both sides within its best-fit plane, shows both results and
        /// keeps whichever side the user points at.
        /// </summary>
        private static void TestOffset()
        {
            List<ICurve> cl = new List<ICurve>();
            foreach (Entity ent in BevAPI.Viewport.Entities)
                if (ent is ICurve)
                    cl.Add(ent as ICurve);
            var ic = BevAPI.SelectICurve(LTF.SelectCurve, cl, out _, out _);
            if (ic == null)
                return;
            double offDist = BevAPI.GetDist(Bev5xStrings.OffsetDistancePrompt());
            // The curve is flattened and projected along the plane's normal so the 2D offset
            // routines can work on it.
            var plane = BevAPI.FindBestPlane(BevAPI.FlattenICurve(ic));
            var pl = CommandExport.Project(ic,plane,plane.AxisZ);
            pl.TryClose();
            Region2d r1 = new Region2d();
            Region2d r2 = new Region2d();
            // For an open profile, each region holds one offset polyline per side. A closed
            // profile replaces both regions with OffsetUnion results.
            r1.Add(pl.Offset(offDist, OffsetGapType.RoundedBulge));
            r2.Add(pl.Offset(-offDist, OffsetGapType.RoundedBulge));
            if (pl.Closed)
            {
                r1 = pl.OffsetUnion(offDist, OffsetGapType.RoundedBulge);
                r2 = pl.OffsetUnion(-offDist, OffsetGapType.RoundedBulge);
            }

            var curvePlane1 = BevAPI.RegionToPlane(r1, plane);
            var curvePlane2 = BevAPI.RegionToPlane(r2, plane);
            
            foreach(ICurve curve in curvePlane1)
                BevAPI.Viewport.Add((Entity)curve,Color.Red);
            foreach (ICurve curve in curvePlane2)
                BevAPI.Viewport.Add((Entity)curve, Color.Red);

            // SelectSide returns true when the first offset is nearer the cursor. In that case the
            // second offset is removed from the viewport, and otherwise the first is.
            if (SelectSide(curvePlane1, curvePlane2))
                foreach (ICurve curve in curvePlane2)
                    BevAPI.Viewport.Remove((Entity)curve);
            else
                foreach (ICurve curve in curvePlane1)
                    BevAPI.Viewport.Remove((Entity)curve);
        }
        /// <summary>
        /// Returns the smallest screen distance from pos to any curve. An empty list gives
        /// double.MaxValue, so an empty side loses to any side that has curves.
        /// </summary>
        static double MinDistToCurves(List<ICurve>curves,System.Drawing.Point pos)
        {
            if (curves.Count<=0)
                return double.MaxValue;
            double ret = BevAPI.DistToCurve(curves[0], pos);
            for (int i=1;i<curves.Count;i++)
            {
                double dist = BevAPI.DistToCurve(curves[i], pos);
                if (dist<ret)
                    ret = dist;
            }
            return ret;
        }
        /// <summary>
        /// Asks for a point while the callback highlights whichever curve set is nearer the mouse.
        /// The picked point is discarded, and only the side chosen on the last callback run is
        /// returned.
        /// </summary>
        static bool SelectSide(List<ICurve>ic1,List<ICurve>ic2)
        {
            bool retic1 = true;
            BevAPI.GetPoint(LTF.SpecifyDirection, null,
        (mp, fp) =>
        {
            // Both distances are measured from the viewport's current mouse position, not from the
            // callback's point arguments.
            double dist1 = MinDistToCurves(ic1, BevAPI.Viewport.currentMousePos);
            double dist2 = MinDistToCurves(ic2, BevAPI.Viewport.currentMousePos);
            BevAPI.Viewport.RenderContext.SetColorWireframe(Color.Red);
            BevAPI.Viewport.RenderContext.EnableThickLines();
            BevAPI.Viewport.RenderContext.SetLineSize(4, true);
            // Ties go to the second set. If both lists are empty, both distances are
            // double.MaxValue, the test fails and false is returned.
            if (dist1<dist2)
            {
                retic1 = true;
                foreach(ICurve ic in ic1)
                    BevAPI.Viewport.Draw(ic);
            }
            else
            {
                retic1 = false;
                foreach (ICurve ic in ic2)
                    BevAPI.Viewport.Draw(ic);
            }
        }, GetPointAccept.None, false, Bev5xStrings.Blank());
        return retic1;
        }
        /// <summary>
        /// Joins the selected curves within a tolerance that defaults to 0.01. The originals are
        /// removed and the joined curves are added in red.
        /// </summary>
        private static void TestJoin()
        {
            var accuracy = BevAPI.GetDist(LTF.Accuracy, null, 0.01);
            var curveEnts = BevAPI.SelectEntitites(LTF.SelectCurves,
                ent => ent is ICurve);
            var curves = new List<ICurve>();
            foreach (var ent in curveEnts)
                curves.Add(ent as ICurve);
            var joinCurves = BevAPI.JoinCurves(curves, accuracy);
            foreach (var ent in curveEnts)
                BevAPI.Viewport.Remove(ent);
            foreach (var cc in joinCurves)
                BevAPI.Viewport.Add(cc, Color.Red);
        }
        /// <summary>
        /// Draws each edge of the box as a line in the given color.
        /// </summary>
        private static void PlotBox(Extents3d bb, Color color)
        {
            foreach(Line3d ed in bb.Edges)
                PlotLine(ed.Start, ed.End, color);
        }
        
        /// <summary>
        /// LineWeightMethod byEntity makes lw take effect instead of the layer's weight. The entity
        /// added to the viewport is returned.
        /// </summary>
        private static Entity PlotLine(Point3d pt1, Point3d pt2, Color c, float lw=1)
        {
            var line = new Line(pt1.x, pt1.y, pt1.z, pt2.x, pt2.y, pt2.z);
            line.LineWeightMethod = colorMethodType.byEntity;
            line.LineWeight = lw;
            return BevAPI.Viewport.Add(line, c);
        }
        
        /// <summary>
        /// The three picked points only fix the extents. Each pass then draws a random triangle
        /// inside those extents, and the loop has no exit.
        /// </summary>
        private static void TestGrid()
        {
            var pt1 = BevAPI.GetPoint(Bev5xStrings.FirstPointPrompt(), null);
            var pt2 = BevAPI.GetPoint(Bev5xStrings.SecondPointPrompt(), null);
            var pt3 = BevAPI.GetPoint(Bev5xStrings.ThirdPointPrompt(), null);
            var tri1 = new Triangle3d(BevAPI.Point3d(pt1), BevAPI.Point3d(pt2), BevAPI.Point3d(pt3));
            var ext = tri1.Extents;
            Random r = new Random();

            BevAPI.Viewport.Clear();
            while(true)
            {
                // Each coordinate is r.NextDouble() mapped by Calc.Map onto the matching axis
                // range of the first triangle's extents.
                double px1 = Calc.Map(r.NextDouble(), 0, 1, ext.MinPoint.X,
                    ext.MaxPoint.X);
                double px2 = Calc.Map(r.NextDouble(), 0, 1, ext.MinPoint.X,
                    ext.MaxPoint.X);
                double px3 = Calc.Map(r.NextDouble(), 0, 1, ext.MinPoint.X,
                    ext.MaxPoint.X);
                double py1 = Calc.Map(r.NextDouble(), 0, 1, ext.MinPoint.Y,
                    ext.MaxPoint.Y);
                double py2 = Calc.Map(r.NextDouble(), 0, 1, ext.MinPoint.Y,
                    ext.MaxPoint.Y);
                double py3 = Calc.Map(r.NextDouble(), 0, 1, ext.MinPoint.Y,
                    ext.MaxPoint.Y);
                double pz1 = Calc.Map(r.NextDouble(), 0, 1, ext.MinPoint.Z,
                    ext.MaxPoint.Z);
                double pz2 = Calc.Map(r.NextDouble(), 0, 1, ext.MinPoint.Z,
                    ext.MaxPoint.Z);
                double pz3 = Calc.Map(r.NextDouble(), 0, 1, ext.MinPoint.Z,
                    ext.MaxPoint.Z);
                pt1 = new Point3D(px1, py1, pz1);
                pt2 = new Point3D(px2, py2, pz2);
                pt3 = new Point3D(px3, py3, pz3);
                // pt3 is passed twice, so the quad collapses to the triangle being tested.
                PlotQuad(new Quad3d(BevAPI.Point3d(pt1), BevAPI.Point3d(pt2), BevAPI.Point3d(pt3), 
                    BevAPI.Point3d(pt3)),Color.Red);
                GeometryGrid3d<Triangle3d> grid = new GeometryGrid3d<Triangle3d>(ext, 30);                
                tri1 = new Triangle3d(BevAPI.Point3d(pt1), BevAPI.Point3d(pt2), BevAPI.Point3d(pt3));
                grid.Add(tri1);
                // Every grid cell is visited, and those the triangle intersects are outlined in
                // green.
                for (int x = 0; x < grid.xcnt; x++)
                    for (int y = 0; y < grid.ycnt; y++)
                        for (int z = 0; z < grid.zcnt; z++)
                        {
                            var boxList = grid.GetBox(x, y, z);
                            if (tri1.Intersects(boxList))
                                PlotBox(boxList,Color.Green);
                        }
                BevAPI.Invalidate();
                // The point prompt only pauses the loop until the user clicks. The viewport is
                // then cleared for the next random triangle.
                BevAPI.GetPoint(Bev5xStrings.Blank(), null);
                BevAPI.Viewport.Clear();
            }
        }

        /// <summary>
        /// Wraps each picked entity in its own block and reference and times a collision check. It
        /// then shifts the second reference 10 units along Z and times the same detector again.
        /// </summary>
        static void TestCollision()
        {
            var ent1 = BevAPI.GetEntity(Bev5xStrings.FirstEntityPrompt(), null);
            var ent2 = BevAPI.GetEntity(Bev5xStrings.SecondEntityPrompt(), null);
            Block block1 = new Block(Bev5xStrings.FirstBlockName());
            block1.Entities.Add(ent1);
            Block block2 = new Block(Bev5xStrings.SecondBlockName());
            block2.Entities.Add(ent2);
            BlockKeyedCollection blocks = new BlockKeyedCollection();
            blocks.Add(block1);
            blocks.Add(block2);
            BlockReference b1 = new BlockReference(Bev5xStrings.FirstBlockName());
            BlockReference b2 = new BlockReference(Bev5xStrings.SecondBlockName());
            devDept.Eyeshot.CollisionDetection c = new devDept.Eyeshot.CollisionDetection(new List<Entity>() { b1, b2 }, blocks, true);
            // Entities that only coincide are not reported as colliding.
            c.CoincidenceAsCollision = false;
            Stopwatch s = new Stopwatch();
            s.Start();
            c.DoWork();
            // A non-null, non-empty Result is treated as a collision.
            var b = c.Result != null && c.Result.Length > 0;
            System.Windows.Forms.MessageBox.Show(
                $"{s.ElapsedMilliseconds.ToString()}{Bev5xStrings.ResultSeparator()}{b.ToString()}");
            // The same CollisionDetection instance is reused, so the second run checks the moved
            // reference against the same block table.
            b2.Translate(0, 0, 10);
            s.Restart();
            c.DoWork();
            b = c.Result != null && c.Result.Length > 0;
            System.Windows.Forms.MessageBox.Show(
                $"{s.ElapsedMilliseconds.ToString()}{Bev5xStrings.ResultSeparator()}{b.ToString()}");
        }
        static void TestDynSel()
        {
            SelectFacesNew sel = new SelectFacesNew(Bev5xStrings.SelectFacesPrompt(),null,true);
            sel.Run();
        }
        static void Viewport_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Lofts the edge from corner 0 to corner 3 against the edge from corner 1 to corner 2 and
        /// adds only the first surface returned.
        /// </summary>
        static void PlotQuad(Quad3d q1, Color color)
        {
            List<ICurve> ic = new List<ICurve>();
            ic.Add(new Line(BevAPI.Point3D(q1[0]), BevAPI.Point3D(q1[3])));
            ic.Add(new Line(BevAPI.Point3D(q1[1]), BevAPI.Point3D(q1[2])));
            BevAPI.Viewport.Add(Surface.Loft(ic)[0], color);
        }
        /// <summary>
        /// Shows a translucent quad from four picked points. It then loops with no exit, reporting
        /// the distance and edge index from Quad3d.Distance2 for each test point and drawing the
        /// segment to the nearest point.
        /// </summary>
        static void TestBentQuad()
        {
            var p1 = BevAPI.GetPoint(Bev5xStrings.FirstPointPrompt());
            var p2 = BevAPI.GetPoint(Bev5xStrings.SecondPointPrompt());
            var p3 = BevAPI.GetPoint(Bev5xStrings.ThirdPointPrompt());
            var p4 = BevAPI.GetPoint(Bev5xStrings.FourthPointPrompt());
            Quad3d q = new Quad3d(BevAPI.Point3d(p1), BevAPI.Point3d(p2), BevAPI.Point3d(p3), BevAPI.Point3d(p4));
            PlotQuad(q, Color.FromArgb(30,Color.Yellow));
            while (true)
            {
                var lp = BevAPI.GetPoint(Bev5xStrings.TestPointPrompt());
                int edge;
                Point3d np;
                var d = q.Distance2(BevAPI.Point3d(lp), out np, out edge);
                var s = new devDept.Eyeshot.Entities.Line(lp.X, lp.Y, lp.Z, np.x,
                    np.y, np.z);
                BevAPI.Viewport.Add(s, Color.Red);
                System.Windows.Forms.MessageBox.Show(d.ToString() + Bev5xStrings.EdgeSeparator() + edge.ToString());
            }
        }

        /// <summary>
        /// Draws every segment from BevAPI.CollectConnectionSegments as a red line of weight 2.
        /// </summary>
        static void TestCons()
        {
            var table = BevAPI.CollectConnectionSegments();
            foreach (var item in table)
            {
                var l = new Line(item);
                l.LineWeightMethod = colorMethodType.byEntity;
                l.LineWeight = 2;
                BevAPI.Viewport.Add(l, Color.Red);
            }
        }
        static void TestRoughing()
        {
            TrimPathEvent trim = new TrimPathEvent(Bev5xStrings.Blank());
            trim.Run();
        }
        /// <summary>
        /// Nudges points so that no segment is vertical, meaning no two consecutive nodes share
        /// both x and y. The polyline is changed in place.
        /// </summary>
        static void RemoveVertical(Poly3d pl)
        {
            for (int j = 1; j < pl.NodeCount; j++)
            {
                Point3d p1 = pl[j - 1];
                Point3d p2 = pl[j];

                // Node j is moved 0.01 units toward node j+1. The ratio 0.01/Length turns that
                // distance into a parameter along the segment; for a segment 5 long, the parameter
                // is 0.002.
                if (Calc.Equals(p1.x, p2.x) && Calc.Equals(p1.y, p2.y))
                {
                    if (j < pl.NodeCount - 1)
                    {
                        Point3d p3 = pl[j + 1];
                        Line3d tmpLine = new Line3d(p2, p3);
                        double tmp = 0.01 / tmpLine.Length;
                        Point3d newpos = tmpLine.Eval(tmp);
                        pl[j].x = newpos.x;
                        pl[j].y = newpos.y;
                        pl[j].z = newpos.z;
                    }
                    else
                    {
                        // A vertical final segment instead moves node j-1 0.01 units back toward
                        // node j-2. A two-node polyline has no such node and is left unchanged.
                        if (j>1)
                        {
                            Line3d tmpLine = new Line3d(p1, pl[j - 2]);
                            double tmp = 0.01 / tmpLine.Length;
                            Point3d newpos = tmpLine.Eval(tmp);
                            pl[j - 1].x = newpos.x;
                            pl[j - 1].y = newpos.y;
                            pl[j - 1].z = newpos.z;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Picks the lower curve nearest to a vertical line through the midpoint of pl. lowerCurves
        /// must hold at least one polyline, since index 0 is read unconditionally.
        /// </summary>
        static Poly3d FindBotPl(Poly3d pl, List<Poly3d> lowerCurves)
        {
            Point3d cp = pl.Eval(0.5);
            // The line is one unit long along Z through the midpoint.
            Line3d cpDir = new Line3d(cp, cp + Vector3d.ZAxis);
            // Each lower curve is turned into a linear path, and the length of the closest segment
            // between that path and the vertical line is its distance.
            var cl = BevAPI.ClosestSegment(new Segment3D(cpDir.Start.x, cpDir.Start.y, cpDir.Start.z, cpDir.End.x,
                        cpDir.End.y, cpDir.End.z),
                        BevAPI.PolyToLinearPath(
                        lowerCurves[0], 3f));
            int closest = 0;
            double closestDist = cl.Length;
            for (int i = 1; i < lowerCurves.Count; i++)
            {
                var dist = BevAPI.ClosestSegment(new Segment3D(cpDir.Start.x, cpDir.Start.y, cpDir.Start.z, cpDir.End.x,
                        cpDir.End.y, cpDir.End.z),
                        BevAPI.PolyToLinearPath(
                        lowerCurves[i], 3f)).Length;
                // A strict less-than means that on equal distances the earlier curve in the list
                // is kept.
                if (dist < closestDist)
                {
                    closestDist = dist;
                    closest = i;
                }
            }
            return lowerCurves[closest];
        }
    }
}
