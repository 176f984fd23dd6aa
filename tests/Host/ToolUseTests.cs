using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using Xunit;
using static Tests.Host.InputDriver;

namespace Tests.Host
{
    /// <summary>
    /// The tool modules used as a user would, on input made here, each result looked at: the
    /// faults found so are kept from coming back (parametric shapes, tile rows, ...).
    /// </summary>
    [Collection("Program")]
    public class ToolUseTests
    {
        static readonly Assembly Program_ = typeof(MainForm).Assembly;

        static List<Entity> Entities(Drawing drw) => drw.ModelSpace.Data.Entities.ToList();

        static List<Entity> Shape(string group, string name)
        {
            // As the parametric shapes command loads them into an empty list.
            if (!CoreAPI.ParametricShapes.Any(p => p.Group == group && p.Name == name))
                CoreAPI.LoadParamParts();
            return CoreAPI.ParametricShapes.First(p => p.Group == group && p.Name == name).Generate();
        }

        [Fact]
        public void ParametricOutlinesGoRoundTheirHolesAndBase()
        {
            // The link (054): the outline round both holes, 15 below the small one and 25 above the big one.
            Extents2d link = Shape("STANDARD", "054").OfType<EntityPoly>().Single().Poly.Extents;
            Assert.Equal("-15 110", Math.Round(link.Bottom, 6) + " " + Math.Round(link.Top, 6));
            // The flange (special 005): round the 55 radius middle and the two end lobes.
            Extents2d flange = Shape("SPECIAL", "005").OfType<EntityPoly>().Single().Poly.Extents;
            Assert.Equal("-85 -55 85 55", string.Join(" ", new[] { flange.Left, flange.Bottom, flange.Right, flange.Top }.Select(v => Math.Round(v, 6))));
            // The rounded triangle (041) on its 200 x 50 base strip: the tangents from the strip's
            // top corners to the radius 60 round the hole's centre (100,160), and that arc.
            double d = Math.Sqrt(100 * 100 + 110 * 110);
            Poly2d outline = Shape("STANDARD", "041").OfType<EntityPoly>().Single().Poly;
            Assert.Equal(200 * 50 + 200 * 110 / 2 + 60 * Math.Sqrt(d * d - 3600) + 1800 * (2 * Math.PI - 2 * Math.Acos(60 / d) - 2 * Math.Atan(100.0 / 110)), Math.Abs(outline.SignedArea), 6);
        }

        [Fact]
        public void TileRowsShiftedByThirdsStillCoverTheAreaFromItsLeftEdge()
        {
            CommandNew.Apply();
            var input = new DALVEREX.DORROTRA.SignMaker.TileMaker.Internal.TileMakerInput { TileWidth = 300, TileHeight = 200, JointSize = 10 };
            input.TilePattern = DALVEREX.DORROTRA.SignMaker.TileMaker.Internal.TileMakerInput.Pattern.JaggedTileGridThird;
            // What the tile maker command adds behind its licence check and dialog, over the area picked.
            object command = System.Activator.CreateInstance(Program_.GetType("DALVEREX.DORROTRA.SignMaker.TileMaker.CommandTileMaker"), true);
            command.GetType().GetMethod("AddEntities", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(command, new object[] { new DALVEREX.DORROTRA.SignMaker.TileMaker.Internal.TileMakerEngine(input), new Point2d(0, 0), new Point2d(1000, 700) });
            var rows = Entities(CoreAPI.CurrentDrawing).Select(e => e.ToPoly().Extents).GroupBy(x => Math.Round(x.Bottom)).OrderBy(r => r.Key).ToList();
            Assert.Equal(new double[] { 0, 210, 420, 630 }, rows.Select(r => r.Key));
            // Row by row the shift is 0, a third and two thirds of the step.
            Assert.Equal(new[] { 0, -103.333, -206.667, 0 }, rows.Select(r => Math.Round(r.Min(x => x.Left), 3)));
            Assert.All(rows, r => Assert.True(r.Max(x => x.Right) >= 1000));
        }

        [Fact]
        public void TileMakerCoversTheAreaUpToTheCornerItsPickSnappedTo()
        {
            // Behind its licence check and dialog: the area picked corner to corner on a drawn
            // 932 x 632 board, the running object snap on. The second pick, 4 short of the board's
            // corner, snaps to it: the 300 x 200 tiles with 10 joints then take a fourth column
            // (from 930) and a fourth row (from 630). The view tracks the cursor there first.
            var input = new DALVEREX.DORROTRA.SignMaker.TileMaker.Internal.TileMakerInput { TileWidth = 300, TileHeight = 200, JointSize = 10 };
            object command = System.Activator.CreateInstance(Program_.GetType("DALVEREX.DORROTRA.SignMaker.TileMaker.CommandTileMaker"), true);
            MethodInfo run = command.GetType().GetMethod("RunCommand", BindingFlags.NonPublic | BindingFlags.Instance);
            Drawing drw = NewDrawing();
            CoreAPI.AddEntity(drw, new EntityPoly(Rect(0, 0, 932, 632)));
            Run(Registered("DALVEREX.DORROTRA.CommandZoomExtents"));
            Func<bool> track = Later(() =>
            {
                if (Program.MainForm.ActiveEventSink.GetType().Name != "InputTileMaker") return false;
                var px = DirectDrawUtil.ToScreen(drw, new Point2d(928, 628));
                typeof(MainForm).GetMethod("MainPanel_MouseMove", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(Program.MainForm, new object[] { null, new MouseEventArgs(MouseButtons.None, 0, px.X, Program.MainForm.FlipY(px.Y), 0) });
                return true;
            });
            bool snap = CoreAPI.SystemVariables.RunningObjectSnap;
            CoreAPI.SystemVariables.RunningObjectSnap = true;
            try { Run(new Behind(() => run.Invoke(command, new object[] { input })), Later(Pick(0, 0)), track, Later(Pick(928, 628))); }
            finally { CoreAPI.SystemVariables.RunningObjectSnap = snap; }
            List<Extents2d> tiles = Entities(drw).Skip(1).Select(e => e.ToPoly().Extents).ToList();
            Assert.Equal(16, tiles.Count);
            Assert.Equal("930 630", tiles.Max(t => t.Left) + " " + tiles.Max(t => t.Bottom));
        }

        /// <summary>Once the command's input waits (the drawing shown again before a pick is hit-tested).</summary>
        static bool Shown()
        {
            EventSink sink = Program.MainForm.ActiveEventSink;
            return sink != null && sink.GetType().Name != "InputRoot";
        }

        [Fact]
        public void ImageTracerTracesThePictureWhoseEdgeIsPickedInItsPlace()
        {
            CommandNew.Apply();
            Drawing drw = CoreAPI.CurrentDrawing;
            // A 200 x 120 picture, one unit a pixel, as the image reader places it (behind its subscription check):
            // a dark 60 x 50 block whose top is 60 pixels down.
            var bmp = new System.Drawing.Bitmap(200, 120);
            using (var g = System.Drawing.Graphics.FromImage(bmp))
            {
                g.Clear(System.Drawing.Color.White);
                g.FillRectangle(System.Drawing.Brushes.Black, 120, 60, 60, 50);
            }
            CoreAPI.AddEntity(drw, new EntityImage(bmp, 0, 0, 0, 1, 1));
            Run(Registered("DALVEREX.DORROTRA.CommandZoomExtents"));
            Run(Registered("DALVEREX.DORROTRA.CAD.ImageTracer.CommandImageTracer"), Shown, Pick(0, 60));
            Extents2d traced = Entities(drw).OfType<EntityPoly>().Single().Poly.Extents;
            Assert.Equal("120 10 180 60", string.Join(" ", new[] { traced.Left, traced.Bottom, traced.Right, traced.Top }.Select(v => Math.Round(v, 6))));
        }

        [Fact]
        public void OrganizerInsertsTheRecordsFileLooseAtThePickedPoint()
        {
            // The organizer on its SQLite file: a record for the current drawing's machine and
            // material, its geometry an ActiveCad file (a line and a quarter arc) in the organizer folder.
            SystemVariables sv = CoreAPI.SystemVariables;
            bool before = sv.OrganizerUseMySQL;
            try
            {
                sv.OrganizerUseMySQL = false;
                CommandNew.Apply();
                var mac2 = Cam2d2.CamAPI.Variables.Mac2 = new Cam2d2.Machine2();
                var mat2 = Cam2d2.CamAPI.Variables.Mat2 = new Cam2d2.Material2();
                DALVEREX.DORROTRA.Organizer.OrganizerForm.UpdateDatabase();
                int id = DALVEREX.DORROTRA.DB.DBSQLite3.Create(CoreAPI.PathShared + @"\organizer.mdb").Insert("Drawings", new DALVEREX.DORROTRA.DB.Row
                {
                    ["PartName"] = "Plate", ["Quantity"] = 4, ["Material"] = mat2.Name, ["Quality"] = mat2.SelectedQuality.Name,
                    ["Thickness"] = mat2.Thickness, ["Machine"] = mac2.Name, ["Type"] = (int)mac2.Type,
                });
                System.IO.Directory.CreateDirectory(CoreAPI.PathShared + "Organizer");
                using (var bw = new System.IO.BinaryWriter(System.IO.File.Create(CoreAPI.PathShared + "Organizer/" + id + ".acd")))
                {
                    bw.Write("ACD:2DFILE ".ToCharArray());
                    foreach (int v in new[] { 0, 0, 0, 0, 0 }) bw.Write(v);
                    foreach (double v in new[] { 0.0, 0.0, 100.0, 100.0 }) bw.Write(v);
                    bw.Write(0); bw.Write(0); bw.Write(1.0); bw.Write(1.0);
                    bw.Write(1); bw.Write(1); bw.Write((byte)'0'); bw.Write(7); bw.Write(true); bw.Write(0); bw.Write(0);
                    bw.Write(2);
                    bw.Write(3); foreach (double v in new[] { 0.0, 0.0, 10.0, 0.0 }) bw.Write(v); bw.Write(0); bw.Write(1); bw.Write(0);
                    bw.Write(5); foreach (double v in new[] { 0.0, 0.0, Math.PI / 2, 10.0, 0.0 }) bw.Write(v); bw.Write(0); bw.Write(1); bw.Write(0);
                }
                // Behind the organizer command's licence check, once its dialog gives back the record checked.
                object cmd = Registered("DALVEREX.DORROTRA.Organizer.CommandOrganizer");
                MethodInfo insert = cmd.GetType().GetMethod("InsertParts", BindingFlags.NonPublic | BindingFlags.Instance);
                Drawing drw = CoreAPI.CurrentDrawing;
                Run(new Behind(() => insert.Invoke(cmd, new object[] { new List<int> { id } })), Shown, Pick(500, 300));
                Assert.Same(drw, CoreAPI.CurrentDrawing);
                Assert.Equal(new[] { "EntityLine 500 300 510 300", "EntityArc 500 300 510 310" },
                    Entities(drw).Select(e => e.GetType().Name + " " + string.Join(" ", new[] { e.Extents.Left, e.Extents.Bottom, e.Extents.Right, e.Extents.Top }.Select(v => Math.Round(v, 6)))));
            }
            finally { sv.OrganizerUseMySQL = before; }
        }
    }
}
