using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.DORROTRA.SignMaker.CurvedText;
using DALVEREX.DORROTRA.SignMaker.TileMaker.Internal;
using DALVEREX.Genamo;
using Xunit;
using static Tests.Host.InputDriver;

namespace Tests.Host
{
    /// <summary>
    /// The tool jobs in the running program, each through the code its command runs, just behind
    /// its licence check and its modal dialog: parametric shapes and pipe parts (the parametric
    /// shapes command's list and insert), the CAM tools on a contour (convex hull, clean-up, divide,
    /// vectorize, curve fit), the tile maker, curved text.
    /// </summary>
    [Collection("Program")]
    public class ToolJobsTests
    {
        static readonly Assembly Program_ = typeof(MainForm).Assembly;

        static List<Entity> Entities(Drawing drw)
        {
            var res = new List<Entity>();
            for (var n = drw.ModelSpace.Data.Entities.First; n != null; n = n.Next)
                res.Add(n.Data);
            return res;
        }

        static LinkListNode<Entity> AddSquare(Drawing drw, double size)
        {
            var poly = new Poly2d();
            poly.Add(new Point2d(0, 0));
            poly.Add(new Point2d(size, 0));
            poly.Add(new Point2d(size, size));
            poly.Add(new Point2d(0, size));
            poly.Closed = true;
            return drw.AddEntity(new EntityPoly(poly));
        }

        static object Command(string name)
        {
            return System.Activator.CreateInstance(Program_.GetType(name), true);
        }

        static ParamShape LoadedShape(string group, string name)
        {
            // The command loads the module shapes into an empty list (other tests may add parts).
            if (!CoreAPI.ParametricShapes.Any(p => p.Group == group && p.Name == name))
                CoreAPI.LoadParamParts();
            return CoreAPI.ParametricShapes.First(p => p.Group == group && p.Name == name);
        }

        /// <summary>What InsertShape adds once its position input gives the point.</summary>
        static void Insert(ParamShape shape, Point2d pos)
        {
            foreach (var e in shape.Generate())
            {
                e.Transform(Matrix2d.CreateTranslation(pos.x, pos.y));
                CoreAPI.AddEntity(CoreAPI.CurrentDrawing, e);
            }
        }

        [Fact]
        public void ParametricRectangleIsMadeIntoTheDrawingWithItsParameters()
        {
            Drawing drw = NewDrawing();
            ParamShape shape = LoadedShape("STANDARD", "001");
            shape.Params["A"] = 40;
            shape.Params["B"] = 10;
            Insert(shape, new Point2d(100, 50));
            Region2d reg = Entities(drw).Single().ToRegion();
            Assert.Equal(400, Math.Abs(reg.Polys[0].SignedArea), 6);
            Assert.Equal("80,45", reg.Polys[0].Extents.Left + "," + reg.Polys[0].Extents.Bottom);
        }

        [Fact]
        public void PipeReducerUnfoldsIntoItsFlatPattern()
        {
            Drawing drw = NewDrawing();
            // D2 100 at the foot, D1 50 at height 100: the unfolded edges are the two rims.
            Insert(LoadedShape("PIPING", "001"), new Point2d(0, 0));
            Poly2d flat = Entities(drw).Select(e => e.ToPoly()).Single();
            Assert.True(flat.Closed);
            double slant = Math.Sqrt(100 * 100 + 25 * 25);
            Assert.Equal(Math.PI * 100 + Math.PI * 50 + 2 * slant, flat.Length, 0);
        }

        [Fact]
        public void PipeStripCutOpenOnADiagonalStartsThere()
        {
            // A leg of radius 75 up to 200, mitred at 45 degrees to the next: the generator at angle a
            // from East is 200 + 75 sin a long, and the strip's first edge is the one it is cut at.
            foreach (var split in new[] { global::DORROTRA.Piping.SplitPoint.NorthEast, global::DORROTRA.Piping.SplitPoint.NorthWest })
            {
                var pb = new global::DORROTRA.Piping.PipeBuilder();
                var k0 = pb.AddKnot(new Point3d(0, 0, 0), 0, 0, 75, 75);
                var k1 = pb.AddKnot(new Point3d(0, 200, 0), 0, 0, 75, 75);
                var k2 = pb.AddKnot(new Point3d(250, 200, 0), 0, 0, 75, 75);
                pb.Connect(k0, k1, new Vector3d(-1, 0, 0)).SplitPoint = split;
                pb.Connect(k1, k2, new Vector3d(0, 1, 0));
                Poly2d strip = pb.Unfold()[0].Polys.Single();
                Assert.Equal(200 + 75 * Math.Sin(Math.PI / 4), strip.Arc(0).Length, 6);
            }
        }

        [Fact]
        public void HeightFieldOfARampMeshReachesItsTopAtItsFarEdge()
        {
            // The height field form's Convert of a mesh: a ramp 100 long and 50 wide rising to 100,
            // sampled 5 x 4 (the first and last samples on its edges, as the field is read).
            Drawing drw = NewDrawing();
            var mesh = new devDept.Eyeshot.Entities.Mesh(
                new List<devDept.Geometry.Point3D> { new devDept.Geometry.Point3D(0, 0, 0), new devDept.Geometry.Point3D(100, 0, 100), new devDept.Geometry.Point3D(100, 50, 100), new devDept.Geometry.Point3D(0, 50, 0) },
                new List<devDept.Geometry.IndexTriangle> { new devDept.Geometry.IndexTriangle(0, 1, 2), new devDept.Geometry.IndexTriangle(0, 2, 3) });
            using (var form = new HeightFieldForm(null))
            {
                Get<System.Windows.Forms.NumericUpDown>(form, "SamplesX").Value = 5;
                Get<System.Windows.Forms.NumericUpDown>(form, "SamplesY").Value = 4;
                form.GetType().GetMethod("LoadMeshes", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { new List<devDept.Eyeshot.Entities.Mesh> { mesh } });
            }
            HeightMap hf = All<EntityHeightfield>(drw).Single().hf;
            Assert.Equal(100, hf.Max, 6);
            Assert.Equal(50, hf.GetLerp(50, 25), 6);
            Assert.Equal(37.5, hf.GetBicubic(37.5, 25), 6);
        }

        [Fact]
        public void HeightMapDistributesAValueAtItsFarCornerOntoThatSample()
        {
            // Fractions 1, 1 of a 3 x 3 map: the whole value lands on its last sample (the next
            // column and row were written, past the array's end).
            var map = new HeightMap(3, 3, 2, 2);
            map.Distibute(1.0, 1.0, 5);
            Assert.Equal(5, map.Get(2, 2), 6);
        }

        [Fact]
        public void ConvexHullOfTheSelectionIsAddedAsAClosedOutline()
        {
            Drawing drw = NewDrawing();
            AddSquare(drw, 10).Data.Selected = true;
            drw.AddEntity(new EntityLine(new Line2d(new Point2d(5, 5), new Point2d(5, 20)))).Data.Selected = true;
            ((IUserCommand)Command("DORROTRA.CAMTools.CommandConvexHull")).Execute();
            Poly2d hull = Entities(drw).Last().ToPoly();
            Assert.True(hull.Closed);
            // The square and the triangle up to the line's far end.
            Assert.Equal(100 + 0.5 * 10 * 10, Math.Abs(hull.SignedArea), 6);
        }

        [Fact]
        public void ConvexHullWithArcsOfAnOutlineSpansItsNotch()
        {
            // A 10 x 10 square whose top edge is a half circle dipping in: its hull is the square.
            var notched = new Poly2d();
            notched.Add(0, 0, 0);
            notched.Add(10, 0, 0);
            notched.Add(10, 10, -1);
            notched.Add(0, 10, 0);
            notched.Closed = true;
            Assert.Equal(100, Math.Abs(Cam2d2.ConvexHullArcs.Hull(new List<Poly2d> { notched }).SignedArea), 6);
        }

        [Fact]
        public void ConvexHullWithArcsOfTwoCirclesRunsAlongTheirTangents()
        {
            // Circles r 5 at (0, 0) and (20, 0): the hull is a slot, two half circles and a 20 x 10 strip.
            var left = new Poly2d();
            left.Add(-5, 0, 1);
            left.Add(5, 0, 1);
            left.Closed = true;
            var right = new Poly2d();
            right.Add(15, 0, 1);
            right.Add(25, 0, 1);
            right.Closed = true;
            Assert.Equal(Math.PI * 25 + 200, Math.Abs(Cam2d2.ConvexHullArcs.Hull(new List<Poly2d> { left, right }).SignedArea), 6);
        }

        [Fact]
        public void SimplifyFillsTheNotchAndDropsTheNodesLeftInLine()
        {
            // What the simplify command runs on the closed outline it is given, down to 4 nodes with
            // no area limit: a square with a notch up into its bottom edge.
            var notched = new Poly2d(new Point2d(0, 0), new Point2d(4, 0), new Point2d(5, 1), new Point2d(6, 0), new Point2d(10, 0), new Point2d(10, 10), new Point2d(0, 10)) { Closed = true };
            object cmd = System.Activator.CreateInstance(Program_.GetType("Cam2d2.CommandSimplify"), true);
            var square = (Poly2d)cmd.GetType().GetMethod("Simplify2", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cmd, new object[] { notched, 4, 0.0 });
            Assert.Equal(4, square.NodeCount);
            Assert.Equal(100, square.Area, 6);
        }

        [Fact]
        public void SimplifyStopsBeforeTheAreaLimit()
        {
            // The notch (area 1) is more than 0.5 % of the outline's 99: the outline stays as it is.
            var notched = new Poly2d(new Point2d(0, 0), new Point2d(4, 0), new Point2d(5, 1), new Point2d(6, 0), new Point2d(10, 0), new Point2d(10, 10), new Point2d(0, 10)) { Closed = true };
            object cmd = System.Activator.CreateInstance(Program_.GetType("Cam2d2.CommandSimplify"), true);
            var same = (Poly2d)cmd.GetType().GetMethod("Simplify2", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cmd, new object[] { notched, 4, 0.005 });
            Assert.Equal(7, same.NodeCount);
            Assert.Equal(99, same.Area, 6);
        }

        [Fact]
        public void CleanUpJoinsOverlappingSegmentsIntoOne()
        {
            Drawing drw = NewDrawing();
            var ents = new List<LinkListNode<Entity>>
            {
                drw.AddEntity(new EntityLine(new Line2d(new Point2d(0, 0), new Point2d(10, 0)))),
                drw.AddEntity(new EntityLine(new Line2d(new Point2d(5, 0), new Point2d(20, 0)))),
            };
            Program_.GetType("DORROTRA.CAMTools.CommandCleanUp").GetMethod("Apply").Invoke(null, new object[] { drw, 0.01, ents, true });
            Poly2d joined = Entities(drw).Single().ToPoly();
            Assert.Equal(20, joined.Length, 6);
        }

        [Fact]
        public void CleanUpProgressIsTheShareOfSegmentsDone()
        {
            Drawing drw = NewDrawing();
            var ents = Enumerable.Range(0, 3).Select(i => drw.AddEntity(new EntityLine(new Line2d(new Point2d(0, 10 * i), new Point2d(5, 10 * i))))).ToList();
            Program_.GetType("DORROTRA.CAMTools.CommandCleanUp").GetMethod("Apply").Invoke(null, new object[] { drw, 0.01, ents, true });
            Assert.Equal(3, Entities(drw).Count);
            // The last segment starts with two of three done.
            Assert.Equal(2 / 3.0, Get<double>(Program.MainForm, "progress"), 6);
        }

        [Fact]
        public void DivideCutsTheContourIntoPiecesOfTheDistance()
        {
            Drawing drw = NewDrawing();
            var ents = new List<LinkListNode<Entity>> { AddSquare(drw, 10) };
            Program_.GetType("DORROTRA.CAMTools.CommandDivide").GetMethod("Apply").Invoke(null, new object[] { drw, ents, 15.0 });
            List<double> lengths = Entities(drw).Select(e => Math.Round(e.ToPoly().Length, 6)).OrderBy(l => l).ToList();
            Assert.Equal(new[] { 10.0, 15.0, 15.0 }, lengths);
        }

        [Fact]
        public void TileMakerAddsOneTileAtEachInsertionPoint()
        {
            Drawing drw = NewDrawing();
            var engine = new TileMakerEngine(new TileMakerInput { TileWidth = 300, TileHeight = 300, JointSize = 5 });
            var command = Command("DALVEREX.DORROTRA.SignMaker.TileMaker.CommandTileMaker");
            command.GetType().GetMethod("AddEntities", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(command, new object[] { engine, new Point2d(100, 50), new Point2d(710, 660) });
            List<Poly2d> tiles = Entities(drw).Select(e => e.ToPoly()).ToList();
            Assert.Equal(4, tiles.Count);
            Assert.All(tiles, t => Assert.Equal(300 * 300, Math.Abs(t.SignedArea), 6));
            Extents2d last = tiles.Select(t => t.Extents).OrderBy(x => x.Left + x.Bottom).Last();
            Assert.Equal("405,355", last.Left + "," + last.Bottom);
        }

        [Fact]
        public void CurvedTextPutsEachTypedCharacterOnThePath()
        {
            Drawing drw = NewDrawing();
            var path = new Poly2d();
            path.Add(new Point2d(0, 0));
            path.Add(new Point2d(100, 0));
            var typing = new CurvedTextInteraction(drw, path, new Point2d(10, 0), 5);
            foreach (char c in "A B")
                typing.OnKeyPress(c);
            List<EntityText> chars = Entities(drw).Cast<EntityText>().ToList();
            Assert.Equal(new[] { "A", "B" }, chars.Select(t => t.Text));
            Assert.True(chars[1].Position.x > chars[0].Position.x);
            Assert.All(chars, t => Assert.Equal(0, t.Position.y, 6));
        }

        [Fact]
        public void CurvedTextTypedWithItsCharacterMapShownLeavesTheProgramRunning()
        {
            // Behind its licence check: the typing input, its character map shown (its option), a
            // letter typed. The map lists the font's glyphs through gdi32, whose font selection
            // found no entry on Mono: the Graphics it left behind ended the program once collected.
            Drawing drw = NewDrawing();
            var typing = new CurvedTextInteraction(drw, new Poly2d(new Point2d(0, 0), new Point2d(100, 0)), new Point2d(10, 0), 10);
            Run(new Behind(() => typing.Activate()), Later(() =>
            {
                if (Program.MainForm.ActiveEventSink != typing) return false;
                var options = new List<CmdOption>();
                typing.GetCmdOptions(options);
                typing.OnCmdOption(options[1]);
                return true;
            }), Later(KeyPress('A')));
            // Collected, with this thread's messages run meanwhile: an entity's finalizer hands its
            // uncaching to this thread (waiting here alone, the two waited on each other).
            GC.Collect();
            var finalized = new System.Threading.ManualResetEvent(false);
            System.Threading.ThreadPool.QueueUserWorkItem(_ => { GC.WaitForPendingFinalizers(); finalized.Set(); });
            while (!finalized.WaitOne(10))
                System.Windows.Forms.Application.DoEvents();
            Assert.Equal("A", Entities(drw).Cast<EntityText>().Single().Text);
        }

        [Fact]
        public void CurvedTextTurnsEachCharacterToThePathAtItsMiddle()
        {
            // On a circle of radius 50 from its foot: the first H stands at (0,-50), turned by the
            // angle of the arc to its middle, half its width over the radius.
            Drawing drw = NewDrawing();
            var typing = new CurvedTextInteraction(drw, Circle(0, 0, 50), new Point2d(0, -50), 10);
            typing.OnKeyPress('H');
            EntityText h = Entities(drw).Cast<EntityText>().Single();
            Assert.Equal(0, h.Position.Distance(new Point2d(0, -50)), 6);
            Assert.Equal(h.DX / 2 / 50, h.Angle, 6);
        }

        [Fact]
        public void RightJustifiedCurvedTextEndsAtItsPoint()
        {
            Drawing drw = NewDrawing();
            var writer = new DALVEREX.DORROTRA.SignMaker.FontTracer.CurvedTextWriter(drw, new Poly2d(new Point2d(0, 0), new Point2d(100, 0)), new Point2d(50, 0));
            writer.SetHeight(10);
            writer.SetFont("Arial", TextJustify.Left, TextJustify.Right);
            foreach (char c in "HiH")
                writer.GetType().GetMethod("AddChar", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(writer, new object[] { c });
            List<EntityText> chars = Entities(drw).Cast<EntityText>().ToList();
            // Each character one width after the one before, the last ending at x = 50.
            Assert.Equal(chars[0].Position.x + chars[0].DX, chars[1].Position.x, 6);
            Assert.Equal(50, chars[2].Position.x + chars[2].DX, 6);
        }

        [Fact]
        public void CurvedTextBackspaceTakesAStopOutOfTheDrawingAndASpaceOnlyOutOfTheText()
        {
            // "A. B" and three backspaces: the B, the space (never in the drawing) and the stop go.
            Drawing drw = NewDrawing();
            var typing = new CurvedTextInteraction(drw, new Poly2d(new Point2d(0, 0), new Point2d(100, 0)), new Point2d(10, 0), 10);
            foreach (char c in "A. B\b\b\b")
                typing.OnKeyPress(c);
            Assert.Equal("A", Entities(drw).Cast<EntityText>().Single().Text);
            Assert.Equal(1, drw.ModelSpace.Data.Entities.Count);
        }

        [Fact]
        public void VectorizeTurnsACircleIntoChordsAndCurveFitBringsBackArcs()
        {
            Drawing drw = NewDrawing();
            var ents = new List<LinkListNode<Entity>> { drw.AddEntity(new EntityCircle(new Circle2d(new Point2d(0, 0), 10))) };
            new global::DORROTRA.CAMTools.CommandVectorize().Apply(drw, ents, 0.01);
            Poly2d chords = Entities(drw).Single().ToPoly();
            Assert.True(chords.NodeCount > 20);
            Assert.All(Enumerable.Range(0, chords.NodeCount), i => Assert.Equal(10, chords[i].Distance(new Point2d(0, 0)), 6));
            ents = new List<LinkListNode<Entity>> { drw.ModelSpace.Data.Entities.First };
            new global::DORROTRA.CAMTools.CommandCurveFit().Apply(drw, ents, 0.01);
            Poly2d fitted = Entities(drw).Single().ToPoly();
            Assert.True(fitted.NodeCount < chords.NodeCount / 4);
            Assert.Equal(2 * Math.PI * 10, fitted.Length, 1);
        }
    }
}
