/*
 * Handles opening and importing model files into the shared viewport, plus developer tests for
 * interpolating a direction vector along an arc, sample and undo/redo commands, and surface
 * colouring. OpenFile picks a reader by file extension, runs it on the viewport, then converts to
 * millimetres, explodes block references and drops entities whose bounds are broken. The string
 * overload also recolours the new geometry and handles whole-file formats (.BIN, images, .SIM) on
 * separate early-return paths. When importing, it snapshots the current entities and layers before
 * clearing the viewport and puts them back afterwards, so they survive both success and failure.
 */
using Cam2d2;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing.Drawing2D;
using System.Diagnostics.Eventing.Reader;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using GuppyGUI;
using devDept.Geometry;
using System.IO;
using DALVEREX.Genamo;
using devDept.Eyeshot.Translators;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using System.Linq.Expressions;
using System.Drawing.Imaging;
using aq = DALVEREX.DORROTRA.LTF;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using System.Security.Policy;
using System.Security.Cryptography;
using System.Xml.Linq;
using devDept.Eyeshot.Control.Menus;
using System.Runtime.InteropServices.ComTypes;
using System.Diagnostics.Tracing;
using System.Windows.Forms.VisualStyles;

using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using System.ServiceModel.Configuration;
using Microsoft.Win32;
using System.Xml.Serialization;
using System.ServiceModel.Channels;
using System.Collections.Immutable;
using devDept.Bend;
using System.Xml.Xsl;
using devDept.Graphics;
using System.Data.OleDb;
using DALVEREXReader;
using Entity = devDept.Eyeshot.Entities.Entity;
using Layer = devDept.Eyeshot.Layer;

namespace Cam2d2.Bev5xV2
{
    public partial class B3D5XV2Form : Form, IHelpIDOverride
    {
        static void TestArcVecInterpolate()
        {
            // Interactive test: the user picks an arc and two lines. Each line's end point,
            // measured from the arc's start or end point, gives the direction vector at that end
            // of the arc.
            var arc = BevAPI.GetEntity(DALVEREX.DORROTRA.LTF.SelectArc, e => e is Arc) as Arc;
            var l1 = BevAPI.GetEntity(DALVEREX.DORROTRA.LTF.SelectLine, e => e is Line) as Line;
            var l2 = BevAPI.GetEntity(DALVEREX.DORROTRA.LTF.SelectLine, e => e is Line) as Line;
            var s = arc.StartPoint;
            var m = arc.MidPoint;
            var end = arc.EndPoint;

            // The arc is rebuilt through its start, mid and end points so the three-point Arc3d
            // constructor gets the same geometry.
            Arc3d arc3d = new Arc3d(new Point3d(s.X, s.Y, s.Z), new Point3d(m.X, m.Y, m.Z), new Point3d(end.X, end.Y, end.Z));
            var v1 = new Vector3d(new Point3d(s.X, s.Y, s.Z), new Point3d(l1.EndPoint.X, l1.EndPoint.Y, l1.EndPoint.Z));
            var v2 = new Vector3d(new Point3d(end.X, end.Y, end.Z), new Point3d(l2.EndPoint.X, l2.EndPoint.Y, l2.EndPoint.Z));

            // Samples t from 0 to 1 in steps of 0.05. The 1.01 bound keeps the final sample even
            // when the repeated additions drift slightly past 1.0.
            for (double x = 0; x <= 1.01; x += 0.05)
            {
                Vector3d lineEnd = InterpolateVectors(arc3d, v1, v2, x, true);
                var testPt = arc3d.Eval(x);
                // Draws each interpolated vector as a line starting at the arc point for the same
                // parameter, so the fan of lines shows how the direction turns along the arc.
                var testrtLine = new Line(testPt.x, testPt.y, testPt.z, testPt.x + lineEnd.x, testPt.y + lineEnd.y, testPt.z + lineEnd.z);
                BevAPI.Viewport.Add(testrtLine, Color.Blue);
            }
        }

        /// <summary>
        /// Moves both directions into the arc's local frame so the arc lies in its own XY plane,
        /// where the 2D overload can rotate them about Z. The result is mapped back to world space,
        /// and its length is blended linearly between the two input lengths. Example: with start
        /// length 2, end length 6 and t = 0.25, the result has length 2 + 4·0.25 = 3. With plot
        /// set, the local arc and the local result are also drawn for inspection.
        /// </summary>
        private static Vector3d InterpolateVectors(Arc3d arc, Vector3d startDir, Vector3d endDir, double t, bool plot = false)
        {
            // Copies are transformed, so the caller's vectors are left unchanged.
            Vector3d sd = new Vector3d(startDir);
            Vector3d ed = new Vector3d(endDir);
            Vector3d arcNormal = new Vector3d(arc.Normal);
            Matrix3d m = arc.WorldMatrix;
            Matrix3d inv = m.Inverse;
            sd.Transform(inv);
            ed.Transform(inv);
            arcNormal.Transform(inv);
            // The sign of the normal's local z is passed as the flipped flag, which tells the 2D
            // step whether the local frame faces against the arc normal.
            var outVec = InterpolateVectors(arc.Arc, sd, ed, t, arcNormal.z > 0);
            if (plot)
            {
                var pt = arc.Arc.Eval(t);
                CadAPI.AddArc(arc.Arc, CadColor.Yellow);
                CadAPI.AddLine(new Line2d(pt.x, pt.y, pt.x + outVec.x, pt.y + outVec.y), CadColor.Red);
            }
            // The local result is mapped back with the forward world matrix, undoing the inverse
            // applied above. The length is set only after this so the transform cannot change it.
            outVec.Transform(m);
            var startLen = startDir.Length;
            var endLen = endDir.Length;
            outVec.Length = startLen + ((endLen - startLen) * t);
            return outVec;
        }

        /// <summary>
        /// Each end vector is carried along the arc before blending, so the result turns with the
        /// arc instead of cutting straight across. The start vector is rotated forward by t times
        /// the signed sweep. The end vector is rotated back by (1 − t) times the sweep. Both are
        /// then blended by t. Example with a quarter-turn sweep at t = 0.5: the start vector turns
        /// +1/8 turn and the end vector −1/8 turn, so both sit in the midpoint's frame before
        /// averaging. At t = 0 the blend returns the start vector unrotated; at t = 1 it returns
        /// the end vector unrotated.
        /// </summary>
        private static Vector3d InterpolateVectors(Arc2d arc, Vector3d startDir, Vector3d endDir, double t, bool flipped)
        {
            // A degenerate, straight arc has no rotation to follow, so the vectors are blended
            // directly.
            if (arc.Linear)
            {
                return startDir.Interpolate(endDir, t);
            }
            Vector3d sd = new Vector3d(startDir);
            Vector3d ed = new Vector3d(endDir);
            double swp = arc.SignedSweepAngle;
            sd.RotateZ(t * swp);
            ed.RotateZ((t * swp) - swp);
            return sd.Interpolate(ed, t);
        }

        /// <summary>
        /// Stress test: each round draws a random three-point arc with random end vectors, fans the
        /// interpolated vectors along it, and waits for a click before starting over.
        /// </summary>
        static void RandomArcVecInterpolate()
        {
            var r = new Random();

            // Entities drawn in the previous round are kept here so each new round can delete them
            // before drawing.
            List<Entity> trash = new List<Entity>();

            while (true)
            {
                foreach (var x in trash)
                {
                    BevAPI.Viewport.Entities.Remove(x);
                }
                trash.Clear();
                var arc3d = new Arc3d(RandomPoint(r),
                    RandomPoint(r),
                    RandomPoint(r));
                var sd = RandomVec(r);
                var ed = RandomVec(r);
                var ent = BevAPI.Arc3dToEntity(arc3d);
                ent.LineWeightMethod = colorMethodType.byEntity;
                ent.LineWeight = 3;
                BevAPI.Viewport.Entities.Add(ent, Color.Purple);
                trash.Add(ent);

                var l1 = new Line(arc3d.StartPoint.x, arc3d.StartPoint.y, arc3d.StartPoint.z,
                    arc3d.StartPoint.x + sd.x, arc3d.StartPoint.y + sd.y, arc3d.StartPoint.z + sd.z);
                var l2 = new Line(arc3d.EndPoint.x, arc3d.EndPoint.y, arc3d.EndPoint.z,
                    arc3d.EndPoint.x + ed.x, arc3d.EndPoint.y + ed.y, arc3d.EndPoint.z + ed.z);

                BevAPI.Viewport.Entities.Add(l1, Color.Green);
                BevAPI.Viewport.Entities.Add(l2, Color.Orange);
                trash.Add(l1);
                trash.Add(l2);

                // Steps of 0.01 up to 1.001 include the endpoint despite floating-point drift.
                // Only the non-flipped result is added to the viewport.
                for (double x = 0; x <= 1.001; x += 0.01)
                {
                    var iLine = arc3d.InterpolateVectors(sd, ed, x);
                    var iLineFlip = arc3d.InterpolateVectors(sd, ed, x, true, true);
                    var testPt = arc3d.Eval(x);
                    var testrtLine = new Line(testPt.x, testPt.y, testPt.z, testPt.x + iLine.x, testPt.y + iLine.y, testPt.z + iLine.z);
                    var testrtLineFlip = new Line(testPt.x, testPt.y, testPt.z, testPt.x + iLineFlip.x, testPt.y + iLineFlip.y, testPt.z + iLineFlip.z);
                    BevAPI.Viewport.Entities.Add(testrtLine, Color.Yellow);
                    trash.Add(testrtLine);
                }
                // The view is aimed along the arc plane's Z axis so the arc and its vectors are
                // seen face-on.
                var pln = (ent as Arc).Plane;
                BevAPI.Viewport.SetView(pln.AxisZ, pln.AxisY);
                BevAPI.Viewport.Invalidate();
                BevAPI.Viewport.ZoomFit();
                BevAPI.Viewport.Invalidate();
                BevAPI.GetPoint($"Click To Keep Going (Ctrl-C to Quit)");
            }
        }
        /// <summary>
        /// Each coordinate is uniform in [−50, 50).
        /// </summary>
        private static Point3d RandomPoint(Random rnd)
        {
            var x = (rnd.NextDouble() * 100) - 50;
            var y = (rnd.NextDouble() * 100) - 50;
            var z = (rnd.NextDouble() * 100) - 50;
            return new Point3d(x, y, z);
        }
        /// <summary>
        /// Each component is uniform in [−20, 20).
        /// </summary>
        private static Vector3d RandomVec(Random rnd)
        {
            var x = (rnd.NextDouble() * 40) - 20;
            var y = (rnd.NextDouble() * 40) - 20;
            var z = (rnd.NextDouble() * 40) - 20;
            return new Vector3d(x, y, z);
        }

        #region Samples

        /// <summary>
        /// Opens a bundled sample chosen in SamplesForm as a new document, replacing the current
        /// one, and adds it to the recent-files list.
        /// </summary>
        [Command("Samples")]
        static void Samples()
        {
            BevAPI.SetCommand(DALVEREX.DORROTRA.LTF.Samples);
            using (SamplesForm form = new SamplesForm())
            {
                // Proceeds only when the dialog was confirmed and the chosen path is non-empty and
                // exists on disk.
                if (form.ShowDialog() == DialogResult.OK &&
                    form.SelectedFile != "" &&
                    System.IO.File.Exists(form.SelectedFile))
                {
                    if (BevAPI.NeedSave)
                    {
                        // Unsaved work triggers a Yes/No prompt that defaults to No, so pressing
                        // Enter keeps the current document.
                        if (MessageBox.Show(LTF.AreYouSure, LTF.CloseWithoutSaving, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                            return;
                    }

                    OpenFile(form.SelectedFile, true, false);
                }
            }
        }
        #endregion

        #region Undo/Redo

        /// <summary>
        /// Rapid moves are recomputed after undo and redo because the restored entities can change
        /// the tool path between cuts.
        /// </summary>
        [Command("Undo")]
        static void CommandUndo()
        {
            BevAPI.SetCommand(DALVEREX.DORROTRA.LTF.Undo);
            BevAPI.Viewport.Undo();
            BevAPI.UpdateRapids();
        }
        [Command("Redo")]
        static void CommandRedo()
        {
            BevAPI.SetCommand(DALVEREX.DORROTRA.LTF.Redo);
            BevAPI.Viewport.Redo();
            BevAPI.UpdateRapids();
        }
        #endregion

        /// <summary>
        /// With transparency on, the light grey gets alpha from Transparency; otherwise it is
        /// opaque light grey.
        /// </summary>
        public Color GetSurfaceColor(Color? c = null)
        {
            if (ShowTransparent) return Color.FromArgb(Transparency, Color.LightGray);
            else return Color.LightGray;
        }

        /// <summary>
        /// Setting the flag immediately reapplies transparency so the display matches the new
        /// value.
        /// </summary>
        public bool IsTransparent
        {
            get
            {
                return ShowTransparent;
            }
            set
            {
                ShowTransparent = value;
                UpdateTransparency();
            }
        }

        /// <summary>
        /// Deletes null entities and entities whose bounding box is missing or whose diagonal is
        /// infinite or NaN. Zoom-fit and other extent-based steps run after this.
        /// </summary>
        static void RemoveInvalidEnts()
        {
            var vp = BevAPI.Viewport;
            // Entities are collected first and removed after the loop, so the collection is not
            // changed while it is being enumerated.
            List<Entity> trash = new List<Entity>();
            foreach (var ent in vp.Entities)
            {
                if (ent == null ||
                    ent.BoxMax == null ||
                    ent.BoxMin == null)
                {
                    trash.Add(ent);
                    continue;
                }
                var bb = new Extents3d(ent.BoxMin, ent.BoxMax);
                var test = bb.Diagonal;
                if (Double.IsInfinity(test) || Double.IsNaN(test))
                {
                    trash.Add(ent);
                }
            }
            foreach (var x in trash)
            {
                vp.Entities.Remove(x);
            }
        }

        /// <summary>
        /// Loads a file into the given viewport without clearing it, recolouring it or touching the
        /// document name. Unknown extensions and missing files return silently.
        /// </summary>
        public static void OpenFile(Bev5xViewport vp, string fname)
        {
            if (!System.IO.File.Exists(fname)) return;
            // The upper-cased extension makes the comparisons case-insensitive, so ".stp" and
            // ".STP" match the same branch.
            string ext = System.IO.Path.GetExtension(fname).ToUpper();
            ReadFileAsync worker = null;
            if (ext == ".STL")
            {
                worker = new ReadSTL(fname);
            }
            else if (ext == ".STEP" || ext == ".STP")
            {
                worker = new ReadSTEP(fname);
            }
            else if (ext == ".IGES" || ext == ".DALVEREX")
            {
                worker = new ReadIGES(fname, false);
            }
            else if (ext == ".OBJ")
            {
                worker = new ReadOBJ(fname);
            }
            else if (ext == ".ASC")
            {
                worker = new ReadASC(fname);
            }
            else if (ext == ".BIN")
            {
                // The native .BIN format is loaded directly and needs no unit or block handling.
                SaveLoad.Load(vp, fname);
                return;
            }
            else if (ext == ".DWG" || ext == ".DXF")
            {
                worker = new ReadAutodesk(fname, null);
                if (worker == null) return;
            }
            else if (ext == ".DWF")
            {
                worker = new ReadDWF(fname);
                if (worker == null) return;
            }
            else
            {
                //unknown
                return;
            }
            // Any failure while reading or adding returns without a message. Whatever was added
            // before the failure stays in the viewport.
            try
            {
                vp.DoWork(worker);
                worker.AddTo(vp);
            }
            catch { return; }

            // Only STEP and IGES readers report units; every other format is taken to be in
            // millimetres.
            linearUnitsType importUnits = linearUnitsType.Millimeters;
            if (worker is ReadSTEP) importUnits = (worker as ReadSTEP).Units;
            else if (worker is ReadIGES) importUnits = (worker as ReadIGES).Units;
            double scale = 1;
            // The scale factor converts into millimetres. Example: Inches gives 25.4, and Feet
            // gives 25.4·12 = 304.8. An unrecognised unit shows a message and keeps scale 1.
            switch (importUnits)
            {
                case linearUnitsType.Centimeters:
                    scale = 10; break;
                case linearUnitsType.Feet:
                    scale = 25.4 * 12; break;
                case linearUnitsType.Inches:
                    scale = 25.4; break;
                case linearUnitsType.Kilometers:
                    scale = 1000000; break;
                case linearUnitsType.Meters:
                    scale = 1000; break;
                case linearUnitsType.Miles:
                    scale = 1000000 * 1.609344; break;
                case linearUnitsType.Millimeters:
                    scale = 1; break;
                default:
                    MessageBox.Show(LTF.UnitsAreNotKnown);
                    break;
            }

            List<Entity> addlist = new List<Entity>();
            List<Entity> trash = new List<Entity>();
            foreach (var ent in vp.Entities)
            {
                if (ent is BlockReference)
                {
                    var bref = (BlockReference)ent;
                    // Each block reference is exploded one level. The pieces are added and the
                    // reference removed after the loop, so the entity collection is not changed
                    // during enumeration.
                    addlist.AddRange(vp.Entities.Explode(bref, true, false, false));
                    trash.Add(ent);
                }
            }
            foreach (var ent in trash)
            {
                vp.Entities.Remove(ent);
            }
            foreach (var ent in addlist)
            {
                vp.Entities.Add(ent);
            }
            addlist.Clear(); trash.Clear();


            // Scaling applies to every entity in the viewport, including any that were there
            // before this call. Regen rebuilds the display data after the geometry changes.
            if (scale != 1)
            {
                foreach (var ent in vp.Entities)
                {
                    ent.Scale(scale, scale, scale);
                }
                vp.Entities.Regen();
            }
        }

        /// <summary>
        /// Main open command. When import is false, the file becomes the current document. When
        /// import is true, its contents are added beside the existing entities and layers.
        /// </summary>
        public static void OpenFile(string fname, bool addtomru = true, bool import = false)
        {
            // Stock settings are reset on both open and import, before any file checks.
            StockForm.ResetStockSettings();
            bool color3dfaces = true;
            Bev5xViewport vp = BevAPI.Viewport;
            if (!System.IO.File.Exists(fname)) return;
            // An import becomes the document name only when no name is set yet. A normal open
            // always takes over the name.
            if (import && BevAPI.FileName == "") BevAPI.FileName = fname;
            else if (!import) BevAPI.FileName = fname;
            string ext = System.IO.Path.GetExtension(fname).ToUpper();
            ReadFileAsync worker = null;
            if (ext == ".STL")
            {
                worker = new ReadSTL(fname);
            }
            else if (ext == ".STEP" || ext == ".STP")
            {
                worker = new ReadSTEP(fname);
            }
            else if (ext == ".IGES" || ext == ".DALVEREX")
            {
                worker = new ReadIGES(fname, false);
            }
            else if (ext == ".OBJ")
            {
                worker = new ReadOBJ(fname);
            }
            else if (ext == ".ASC")
            {
                worker = new ReadASC(fname);
            }
            else if (ext == ".PDF")
            {
                worker = new ReadPDF(fname);
            }
            else if (ext == ".BIN")
            {
                // A non-modal "working" notice stays up during the load and is disposed before
                // returning.
                var a = BevAPI.ShowNonModalInfo(DALVEREX.DORROTRA.LTF.Working);
                SaveLoad.Load(fname, import);
                RemoveInvalidEnts();
                if (addtomru) BevAPI.MainForm.AddToMru(fname);
                BevAPI.RecalcAllToolpaths();
                a.Dispose();
                // Flagging the document saved right after loading keeps it from prompting for
                // unsaved changes. Transparency and projection are reapplied from the main form's
                // current settings.
                BevAPI.Viewport.FlagSaved();
                BevAPI.MainForm.UpdateTransparency();
                BevAPI.Viewport.ActiveViewport.Camera.ProjectionMode = BevAPI.MainForm.ShowPerspective ? projectionType.Perspective : projectionType.Orthographic;
                BevAPI.Invalidate();
                return;
            }
            else if (ext == ".DWG" || ext == ".DXF")
            {
                worker = new ReadAutodesk(fname, null);
                if (worker == null) return;
            }
            else if (ext == ".DWF")
            {
                worker = new ReadDWF(fname);
                if (worker == null) return;
            }
            else if(ext == ".JPG" || ext == ".JPEG" || ext == ".PNG" || ext == ".BMP")
            {
                var a = BevAPI.ShowNonModalInfo(DALVEREX.DORROTRA.LTF.Working);
                // An image or .SIM model replaces the viewport contents on open but adds to them
                // on import.
                if (!import)
                    BevAPI.Viewport.Clear();
                ImportImage(fname);
                if (addtomru) BevAPI.MainForm.AddToMru(fname);
                a.Dispose();
                return;
            }
            else if (ext == ".SIM")
            {
                var a = BevAPI.ShowNonModalInfo(DALVEREX.DORROTRA.LTF.Working);
                if (!import)
                    BevAPI.Viewport.Clear();
                foreach (var ent in Cam2d2.Sim3d2.LoadMeshModel.Load(fname))
                {
                    BevAPI.Viewport.Add(ent, false);
                }
                BevAPI.Viewport.FlagSaved();
                BevAPI.MainForm.UpdateTransparency();
                BevAPI.Viewport.ActiveViewport.Camera.ProjectionMode = BevAPI.MainForm.ShowPerspective ? projectionType.Perspective : projectionType.Orthographic;
                BevAPI.Invalidate();
                if (addtomru) BevAPI.MainForm.AddToMru(fname);
                a.Dispose();
                return;
            }
            else if (ext == ".TMG")
            {
                var a = BevAPI.ShowNonModalInfo(DALVEREX.DORROTRA.LTF.Working);
                // A .TMG file is converted to a new file first. If the converted file exists it is
                // read as STEP; otherwise the user is told the converter seems to be missing.
                string s = ConvertTransMagic(fname);
                if (System.IO.File.Exists(s))
                {
                    worker = new ReadSTEP(s);
                }
                else
                {
                    a.Dispose();
                    MessageBox.Show(LTF.YourMachineDoesNotAppearToHaveTransMagicInstalled);
                    return;
                }
                a.Dispose();
            }
            else
            {
                //unknown
                return;
            }
            var b = BevAPI.ShowNonModalInfo(DALVEREX.DORROTRA.LTF.Working);
            // When importing, the current entities and layers are copied here before the viewport
            // is cleared. They are restored after the new geometry has been recoloured and scaled,
            // so they keep their own colour and size.
            List<Entity> oldRapids = new List<Entity>();
            List<Layer> oldLayers = new List<Layer>();
            if (import)
            {
                foreach (var x in vp.Entities)
                {
                    oldRapids.Add(x);
                }
                foreach (var x in vp.Layers)
                {
                    oldLayers.Add(x);
                }
            }
            try
            {
                // The viewport is emptied before reading, so only the new file's entities are
                // processed below.
                vp.Clear();
                vp.DoWork(worker);
                worker.AddTo(vp);
            }
            catch
            {
                // On failure the snapshot is restored and an error is shown. On a plain open the
                // snapshot is empty, so the viewport is left cleared.
                foreach (var x in oldLayers)
                {
                    vp.Layers.TryAdd(x);
                }
                vp.Entities.AddRange(oldRapids);
                vp.RebuildEnts();
                vp.Invalidate();
                MessageBox.Show(DALVEREX.DORROTRA.LTF.Error);
                b.Dispose();
                return;
            }

            linearUnitsType importUnits = linearUnitsType.Millimeters;
            if (worker is ReadSTEP) importUnits = (worker as ReadSTEP).Units;
            else if (worker is ReadIGES) importUnits = (worker as ReadIGES).Units;
            double scale = 1;
            // Same millimetre conversion as the viewport overload. An unknown unit shows its name
            // and keeps scale 1.
            switch(importUnits)
            {
                case linearUnitsType.Centimeters:
                    scale = 10; break;
                case linearUnitsType.Feet:
                    scale = 25.4 * 12; break;
                case linearUnitsType.Inches:
                    scale = 25.4; break;
                case linearUnitsType.Kilometers:
                    scale = 1000000; break;
                case linearUnitsType.Meters:
                    scale = 1000; break;
                case linearUnitsType.Miles:
                    scale = 1000000 * 1.609344; break;
                case linearUnitsType.Millimeters:
                    scale = 1; break;
                default:
                    MessageBox.Show(LTF.UnitsAre + importUnits.ToString() + LTF.Assuming);
                    break;
            }

            List<Entity> addlist = new List<Entity>();
            List<Entity> trash = new List<Entity>();
            foreach (var ent in vp.Entities)
            {
                if (ent is BlockReference)
                {
                    // Nested block references are expanded into addlist, and the reference itself
                    // is removed after the loop.
                    ExplodeRecursive(vp, (BlockReference)ent, addlist);
                    trash.Add(ent);
                }
            }
            foreach (var ent in trash)
            {
                vp.Entities.Remove(ent);
            }
            foreach (var ent in addlist)
            {
                vp.Entities.Add(ent);
            }
            addlist.Clear(); trash.Clear();


            // Curves are drawn blue and everything else gets the surface colour. Clearing the
            // material name and switching to by-entity colouring makes these colours the ones
            // displayed.
            foreach (var ent in vp.Entities)
            {
                if (ent is ICurve)
                {
                    ent.Color = Color.Blue;
                }
                else
                {
                    ent.Color = BevAPI.MainForm.GetSurfaceColor();
                }
                ent.ColorMethod = colorMethodType.byEntity;
                ent.MaterialName = "";
                if (ent is Brep)
                {
                    // Brep faces carry their own colours, so each face is also set to the surface
                    // colour.
                    foreach (var face in (ent as Brep).Faces)
                    {
                        face.Color = BevAPI.MainForm.GetSurfaceColor();
                    }
                    if (!color3dfaces)
                    {
                        trash.Add(ent);
                        addlist.AddRange((ent as Brep).ConvertToSurfaces(0));
                    }
                }
                else if (ent is Solid)
                {
                    ent.Color = BevAPI.MainForm.GetSurfaceColor(ent.Color);
                    // Solids and meshes get their green channel raised by 20 to tint them apart
                    // from Breps.
                    ent.Color = System.Drawing.Color.FromArgb(ent.Color.A, ent.Color.R, ent.Color.G + 20, ent.Color.B);
                }
                else if (ent is Mesh)
                {
                    ent.Color = BevAPI.MainForm.GetSurfaceColor(ent.Color);
                    ent.Color = System.Drawing.Color.FromArgb(ent.Color.A, ent.Color.R, ent.Color.G + 20, ent.Color.B);
                }
            }


            foreach (var ent in trash)
            {
                vp.Entities.Remove(ent);
            }
            foreach (var ent in addlist)
            {
                vp.Entities.Add(ent);
            }


            // Scaling happens while only the new entities are present, since the imported snapshot
            // is added back afterwards.
            if (scale != 1)
            {
                foreach (var ent in vp.Entities)
                {
                    ent.Scale(scale, scale, scale);
                }
                vp.Entities.Regen();
            }
            try
            {
                // Any exception from the cleanup is swallowed so the open still finishes.
                RemoveInvalidEnts();
            }
            catch { }
            // The pre-import layers and entities are restored here, after the new geometry has
            // been processed.
            foreach (var x in oldLayers)
            {
                vp.Layers.TryAdd(x);
            }
            vp.Entities.AddRange(oldRapids);
            vp.RebuildEnts();
            // Last-point, zero-point and probe state are reset, so the new model does not keep
            // picks made on the previous one.
            Self.LastPointLabel = null;
            GetPoint.LastPoint = new Point3D(0, 0, 0);
            vp.ZeroPoint = new Point3D(0, 0, 0);
            vp.ProbePoint = null;
            b.Dispose();
            // The notice is closed before the final purge and zoom-fit, which frames everything
            // now in the viewport.
            vp.Purge();
            vp.ZoomFit();
            vp.Invalidate();
            if (addtomru) BevAPI.MainForm.AddToMru(fname);
        }

        /// <summary>
        /// Builds the converter library path from a value under the LocalMachine registry key, with
        /// a fixed relative path appended. Returns an empty string when the key does not exist.
        /// </summary>
        static string TransMagicPath()
        {
            using (RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(LTF.SOFTWARE_Wow6432NodeTransMagic))
            {
                if (registryKey != null)
                {
                    string filePath = (string)registryKey.GetValue(LTF.TransMagicDll) + LTF.Bin_TmcadLibDLL;
                    return filePath;

                }
                else
                {
                    return "";
                }

            }
        }
    }

}
