/*
 * Checks what each CAD command's working step does to a fresh drawing from NewDrawing, without
 * going through the prompts that would normally gather its picks. Most tests set up entities, call
 * one step, and then check the entities left in ModelSpace against numbers worked out by hand, to
 * six decimal places. Steps that the program keeps internal or private are reached through
 * reflection: Apply for static entry points, and Run for instance steps on a command built without
 * its constructor. A few tests drive a whole command through InputDriver.Run with queued picks and
 * keys. The tests share the "Program" collection, so xUnit never runs them in parallel, which
 * matters because some write static state such as CadAPI.Variables or CommandFillet's fields.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using Xunit;
using static Tests.Host.InputDriver;

namespace Tests.Host
{
    /// <summary>
    /// The CAD commands' work after their input (picks and selections): what each applies to the
    /// entities of a new drawing.
    /// </summary>
    [Collection("Program")]
    public class CadJobsTests
    {
        /// <summary>Calls the static Apply of a command class the program keeps internal.</summary>
        static object Apply(string command, params object[] args)
        {
            // Looks the class up by its full name in the assembly that holds MainForm, then calls
            // its public Apply with a null target, so Apply must be static. A misspelt name makes
            // GetType return null and the call throw. The result comes back boxed, so tests
            // compare it as an object.
            return typeof(MainForm).Assembly.GetType(command).GetMethod("Apply").Invoke(null, args);
        }

        /// <summary>
        /// Runs the private step a command applies after its input, on the drawing given; the
        /// command's dialogs are not made (their field initialisers are not run).
        /// </summary>
        static object Run<T>(Drawing drw, string step, params object[] args)
        {
            // Builds the command without running any constructor or field initialiser, so only the
            // fields set here hold values and every other field is null or zero.
            object cmd = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(T));
            FieldInfo field = typeof(T).GetField("drw", BindingFlags.NonPublic | BindingFlags.Instance);
            // Commands with no drw field are left without one; their step must then work only on
            // the arguments it is given, as the Lengthen and Skew tests do by passing null.
            if (field != null) field.SetValue(cmd, drw);
            // The step is a non-public instance method, and the arguments must match its
            // parameters in number and type.
            return typeof(T).GetMethod(step, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cmd, args);
        }

        /// <summary>
        /// Returns the list node rather than the entity, because the commands take selections and
        /// picks as nodes.
        /// </summary>
        static LinkListNode<Entity> AddLine(Drawing drw, double x1, double y1, double x2, double y2)
        {
            return CoreAPI.AddEntity(drw, new EntityLine(x1, y1, x2, y2));
        }

        /// <summary>
        /// Checks start and end separately, so a reversed line fails even when it covers the same
        /// segment.
        /// </summary>
        static void AssertLine(Entity e, double x1, double y1, double x2, double y2)
        {
            Line2d l = ((EntityLine)e).Line;
            Assert.Equal(x1, l.Start.x, 6);
            Assert.Equal(y1, l.Start.y, 6);
            Assert.Equal(x2, l.End.x, 6);
            Assert.Equal(y2, l.End.y, 6);
        }

        [Fact]
        public void ExplodeReplacesAClosedPolylineByItsFourLines()
        {
            Drawing drw = NewDrawing();
            // A closed 4 by 2 rectangle, whose four edges add up to 4 + 2 + 4 + 2 = 12.
            var rect = new Poly2d(new Point2d(0, 0), new Point2d(4, 0), new Point2d(4, 2), new Point2d(0, 2)) { Closed = true };
            LinkListNode<Entity> poly = CoreAPI.AddEntity(drw, new EntityPoly(rect));
            LinkListNode<Entity> circle = CoreAPI.AddEntity(drw, new EntityCircle(0, 0, 1));

            // The result is the number of selected entities that could not be exploded; here that
            // is the circle, which stays in the drawing, hence 1.
            object notExploded = Apply("DALVEREX.DORROTRA.CAD.CommandExplode", drw, 0, new List<LinkListNode<Entity>> { poly, circle });

            Assert.Equal(1, notExploded);
            List<Entity> ents = drw.ModelSpace.Data.Entities.ToList();
            Assert.Equal(4, ents.OfType<EntityLine>().Count());
            Assert.DoesNotContain(ents, e => e is EntityPoly);
            // The 12 confirms that the four lines are the rectangle's own edges and not new
            // geometry.
            Assert.Equal(12, ents.OfType<EntityLine>().Sum(l => l.Line.Length), 6);
        }

        [Fact]
        public void MoveTranslatesTheLine()
        {
            Drawing drw = NewDrawing();
            Entity line = AddLine(drw, 0, 0, 5, 0).Data;
            // Translating by (2,3) moves (0,0) to (2,3) and (5,0) to (7,3).
            line.Transform(Matrix2d.CreateTranslation(2, 3));
            AssertLine(line, 2, 3, 7, 3);
        }

        [Fact]
        public void MirrorRotateAndScaleGiveTransformedCopies()
        {
            Drawing drw = NewDrawing();
            Entity line = AddLine(drw, 1, 0, 3, 0).Data;
            var res = new List<Entity>();
            // Mirroring in the y axis turns (1,0) into (-1,0) and (3,0) into (-3,0).
            line.TransformConvert(Matrix2d.CreateMirroring(new Point2d(0, 0), new Point2d(0, 1)), res);
            // Turning a quarter turn about the origin sends (1,0) to (0,1) and (3,0) to (0,3).
            line.TransformConvert(Matrix2d.CreateRotation(System.Math.PI / 2, new Point2d(0, 0)), res);
            // Scaling by 3 about the origin moves the centre (1,1) to (3,3) and makes radius 2
            // into 6.
            new EntityCircle(1, 1, 2).TransformConvert(Matrix2d.CreateScaling(3, new Point2d(0, 0)), res);

            AssertLine(res[0], -1, 0, -3, 0);
            AssertLine(res[1], 0, 1, 0, 3);
            Circle2d c = ((EntityCircle)res[2]).Circle;
            Assert.Equal(6, c.Radius, 6);
            Assert.Equal(3, c.Center.x, 6);
            // TransformConvert adds copies to res in call order and leaves its source untouched,
            // so the line still lies at (1,0)-(3,0).
            AssertLine(line, 1, 0, 3, 0);
        }

        [Fact]
        public void ScaleByUnequalFactorsTurnsACircleIntoAnEllipse()
        {
            var res = new List<Entity>();
            // Scaling 2 in x and 1 in y gives exactly one entity, and it is no longer a circle.
            new EntityCircle(0, 0, 1).TransformConvert(Matrix2d.CreateScaling(2, 1), res);
            Assert.Single(res);
            Assert.IsNotType<EntityCircle>(res[0]);
        }

        [Fact]
        public void OffsetPutsTheCopyOnTheSideOfThePickedPoint()
        {
            Drawing drw = NewDrawing();
            var line = (IOffsettable)AddLine(drw, 0, 0, 10, 0).Data;
            var res = new List<Entity>();
            // Offset by 2 from the pick at (5,0): the side point (5,5) lies above, so the copy
            // runs at y = 2; below it, at (5,-5), the copy runs at y = -2.
            Assert.True(line.Offset(res, 2, OffsetGapMode.Extend, new Point2d(5, 0), new Point2d(5, 5)));
            Assert.True(line.Offset(res, 2, OffsetGapMode.Extend, new Point2d(5, 0), new Point2d(5, -5)));
            AssertLine(res[0], 0, 2, 10, 2);
            AssertLine(res[1], 0, -2, 10, -2);
        }

        [Fact]
        public void BringToFrontAndSendToBackSetZBeyondTheOthers()
        {
            Drawing drw = NewDrawing();
            LinkListNode<Entity> a = AddLine(drw, 0, 0, 1, 0);
            // The second line gets Z 4; the first line's own Z is not set here.
            AddLine(drw, 0, 1, 1, 1).Data.Z = 4;
            CommandBringToFront.Apply(new List<LinkListNode<Entity>> { a });
            // Bring to front puts the chosen line one above the highest other Z, 4 + 1 = 5.
            Assert.Equal(5, drw.ModelSpace.Data.Entities.Max(e => e.Z));

            // Walks the list to the line raised to 5; this loop relies on that line being there.
            LinkListNode<Entity> top = drw.ModelSpace.Data.Entities.First;
            while (top.Data.Z != 5) top = top.Next;
            CommandSendToBack.Apply(new List<LinkListNode<Entity>> { top });
            // Send to back puts it one below the lowest other Z, 4 − 1 = 3.
            Assert.Equal(3, drw.ModelSpace.Data.Entities.Min(e => e.Z));
        }

        [Fact]
        public void SelectAllSelectsTheEntitiesOfVisibleLayers()
        {
            Drawing drw = NewDrawing();
            AddLine(drw, 0, 0, 1, 0);
            AddLine(drw, 0, 1, 1, 1);
            // SelectAll takes only the drawing and marks both lines selected.
            Apply("DALVEREX.DORROTRA.CommandSelectAll", drw);
            Assert.All(drw.ModelSpace.Data.Entities, e => Assert.True(e.Selected));
        }

        [Fact]
        public void EraseRemovesTheLineAndUndoRestoresIt()
        {
            Drawing drw = NewDrawing();
            LinkListNode<Entity> line = AddLine(drw, 0, 0, 1, 0);
            // Records a step after the add, so that Undo returns to the state with the line and
            // not to an empty drawing.
            drw.UndoStep("line");
            drw.EraseEntity(line);
            // The erase only becomes an undo step once UndoStep is called, and Undo then steps
            // back over it.
            drw.UndoStep("erase");
            Assert.Equal(0, drw.ModelSpace.Data.Entities.Count);
            drw.Undo();
            Assert.Equal(1, drw.ModelSpace.Data.Entities.Count);
        }

        [Fact]
        public void BreakSplitsTheLineAtThePoints()
        {
            Drawing drw = NewDrawing();
            LinkListNode<Entity> line = AddLine(drw, 0, 0, 10, 0);
            // Breaking at x = 3 and x = 6 gives the pieces 0–3, 3–6 and 6–10, whose lengths sort
            // to 3, 3 and 4.
            Run<CommandBreak>(drw, "BreakLine", line, new List<Point2d> { new Point2d(3, 0), new Point2d(6, 0) });
            // Lengths are rounded before they are compared, because splitting can leave small
            // floating error.
            List<double> lengths = drw.ModelSpace.Data.Entities.Cast<EntityLine>().Select(l => l.Line.Length).OrderBy(l => l).ToList();
            Assert.Equal(new[] { 3.0, 3.0, 4.0 }, lengths.Select(l => System.Math.Round(l, 6)));
        }

        [Fact]
        public void LengthenMovesTheNearEndToThePoint()
        {
            var line = new EntityLine(0, 0, 10, 0);
            // The same line is passed to both calls, and the second result is also 15 long rather
            // than 20, so LengthenLine returns a new entity and leaves its input as it was.
            var atEnd = (EntityLine)Run<CommandLengthen>(null, "LengthenLine", line, 0.9, new Point2d(15, 3));
            var atStart = (EntityLine)Run<CommandLengthen>(null, "LengthenLine", line, 0.1, new Point2d(-5, 1));
            // The point (15,3) yields length 15 and not √(15²+3²), so only its distance along the
            // line counts, not its offset from it.
            Assert.Equal(15, atEnd.Line.Length, 6);
            // The parameter 0.1 picks the start end, which moves to x = −5, giving 10 + 5 = 15.
            Assert.Equal(15, atStart.Line.Length, 6);
        }

        [Fact]
        public void ArrayRectangularAndPolarAddTheCopies()
        {
            Drawing drw = NewDrawing();
            var sel = new List<LinkListNode<Entity>> { CoreAPI.AddEntity(drw, new EntityCircle(1, 0, 0.5)) };
            // Two rows and three columns make 6 circles, the original included.
            Run<CommandArray>(drw, "ArrayRect", sel, 2, 3, 10.0, 5.0);
            Assert.Equal(6, drw.ModelSpace.Data.Entities.Count);
            // The circle at (21,5) is the third along x, at 1 + 2·10, and the second along y, at 0
            // + 5, so the spacing is 10 in x and 5 in y.
            Assert.Contains(drw.ModelSpace.Data.Entities, e => ((EntityCircle)e).Circle.Center.Distance(new Point2d(21, 5)) < 1e-6);

            drw = NewDrawing();
            sel = new List<LinkListNode<Entity>> { CoreAPI.AddEntity(drw, new EntityCircle(1, 0, 0.5)) };
            // Four items over a full turn about the origin, a quarter turn apart, so the copies of
            // the circle at (1,0) lie at (0,1), (−1,0) and (0,−1).
            Run<CommandArray>(drw, "ArrayPolar", sel, 0.0, 0.0, 4, 2 * System.Math.PI, System.Math.PI / 2, true, 1.0, 0.0);
            Assert.Equal(4, drw.ModelSpace.Data.Entities.Count);
            Assert.Contains(drw.ModelSpace.Data.Entities, e => ((EntityCircle)e).Circle.Center.Distance(new Point2d(-1, 0)) < 1e-6);
        }

        [Fact]
        public void JoinMakesOneClosedOutlineOfThreeTouchingLines()
        {
            Drawing drw = NewDrawing();
            // The three lines meet end to end, forming the 3-4-5 triangle whose perimeter is 12.
            var lines = new[] { AddLine(drw, 0, 0, 4, 0), AddLine(drw, 4, 0, 0, 3), AddLine(drw, 0, 3, 0, 0) };
            var join = new Join2d();
            foreach (LinkListNode<Entity> l in lines)
                join.Add(l.Data.ToRegion(CoreAPI.SystemVariables.FlattenAccuracy));
            // Ends closer together than 1e-6 are joined, so the three open edges make one closed
            // outline.
            Region2d r = join.Compute(1e-6);
            Assert.Single(r.Polys);
            Assert.True(r.Polys[0].Closed);
            Assert.Equal(12, r.Polys[0].Length, 6);
        }

        [Fact]
        public void ExplodeOfABlockInsertPutsItsPartsWhereTheInsertShowsThem()
        {
            Drawing drw = NewDrawing();
            // The block holds a line from (0,0) to (2,0) in its own coordinates.
            LinkListNode<BlockDefinition> block = drw.AddBlock(new BlockDefinition("b"));
            drw.AddEntity(block, new EntityLine(0, 0, 2, 0));
            LinkListNode<Entity> insert = drw.AddEntity(new EntityInsert(block, Matrix2d.CreateTranslation(5, 1)));

            // A block insert can be exploded, so 0 entities are left unexploded and the insert
            // gives way to its parts.
            object notExploded = Apply("DALVEREX.DORROTRA.CAD.CommandExplode", drw, 0, new List<LinkListNode<Entity>> { insert });

            Assert.Equal(0, notExploded);
            // The block's line, moved by the insert's (5,1), lies at (5,1)-(7,1), and it is the
            // only entity left.
            AssertLine(drw.ModelSpace.Data.Entities.Single(), 5, 1, 7, 1);
        }

        [Fact]
        public void DimensionsShowTheLengthAndDiameterTheyMeasure()
        {
            Drawing drw = NewDrawing();
            // The measured points are 50 apart, since √(30² + 40²) = 50.
            var linear = new EntityDimLinear(new Point2d(0, 0), new Point2d(30, 40), new Point2d(0, 10), null, true);
            var diameter = new EntityDimCircular(new Point2d(0, 0), 6, new Point2d(10, 10), true);
            CoreAPI.AddEntity(drw, linear);
            CoreAPI.AddEntity(drw, diameter);
            DimensionSettings dset = EntityDim.GetScaledDimSettings(drw);
            // Checking with Contains leaves room for any prefix or suffix in the text.
            Assert.Contains("50", linear.ComputeFinalText(dset));
            // A circle of radius 6 has a diameter of 12.
            Assert.Contains("12", diameter.ComputeFinalText(dset));
        }

        /// <summary>
        /// A dimension's text keeps its decimals' zeros unless the settings suppress them: 30.00 at
        /// two places, 30 when suppressed (the two were swapped).
        /// </summary>
        [Fact]
        public void DimensionTextSuppressesZerosOnlyWhenSet()
        {
            Drawing drw = NewDrawing();
            var linear = new EntityDimLinear(new Point2d(0, 0), new Point2d(30, 0), new Point2d(0, 10), null, false);
            CoreAPI.AddEntity(drw, linear);
            DimensionSettings dset = EntityDim.GetScaledDimSettings(drw);
            // The test sets its own settings, so its result does not depend on the drawing's
            // defaults.
            dset.DecimalPlaces = 2;
            dset.SuppressZeroes = false;
            Assert.Equal("30.00", linear.ComputeFinalText(dset));
            dset.SuppressZeroes = true;
            Assert.Equal("30", linear.ComputeFinalText(dset));
        }

        [Fact]
        public void ChamferCutsTheCornerOfTwoLines()
        {
            Drawing drw = NewDrawing();
            // These variables are static and outlive this test, so other tests see the value 2 as
            // well.
            CadAPI.Variables.ChamferDist1 = 2;
            CadAPI.Variables.ChamferDist2 = 2;
            LinkListNode<Entity> a = AddLine(drw, 0, 0, 10, 0), b = AddLine(drw, 0, 0, 0, 10);
            // Both lines start at the corner (0,0); cutting 2 off each leaves legs of 8 and a
            // chamfer line from (2,0) to (0,2), √8 long.
            Run<CommandChamfer>(drw, "LineChamfer", a, new Point2d(5, 0), b, new Point2d(0, 5));
            List<double> lengths = drw.ModelSpace.Data.Entities.Cast<EntityLine>().Select(l => System.Math.Round(l.Line.Length, 6)).OrderBy(l => l).ToList();
            Assert.Equal(new[] { System.Math.Round(2 * System.Math.Sqrt(2), 6), 8, 8 }, lengths);
        }

        [Fact]
        public void SkewTurnsTheXAxisToTheGivenAngleAboutTheBasePoint()
        {
            // The result is the transform matrix alone; the command's state is not used.
            var m = (Matrix2d)Run<CommandSkew>(null, "SkewMatrix", new Point2d(1, 1), System.Math.PI / 4, System.Math.PI / 2);
            var line = new EntityLine(1, 1, 3, 1);
            line.Transform(m);
            // The base (1,1) stays put and (3,1) rises to (3,3), so y grows by x·tan 45° measured
            // from the base.
            AssertLine(line, 1, 1, 3, 3);
        }

        [Fact]
        public void PurgeErasesOnlyTheBlocksNothingInserts()
        {
            Drawing drw = NewDrawing();
            LinkListNode<BlockDefinition> used = drw.AddBlock(new BlockDefinition("used"));
            LinkListNode<BlockDefinition> unused = drw.AddBlock(new BlockDefinition("unused"));
            drw.AddEntity(new EntityInsert(used, new Matrix2d()));

            // Only the block that no insert refers to is removed from drw.Blocks.
            CommandPurge.Apply(drw, PurgeFlags.Blocks, true);

            Assert.Contains(used.Data, drw.Blocks);
            Assert.DoesNotContain(unused.Data, drw.Blocks);
        }

        [Fact]
        public void OffsetOfAnArcTakesTheSideFromTheTangentAtItsStart()
        {
            // the start projected back on its circle lands a rounding error short of it: still parameter 0
            Arc2d a = new Arc2d(new Point2d(1, 1), new Point2d(11, 1), 0.5);
            Assert.Equal(0, a.Param(a.ClosestPointInfinite(a.Start)), 9);
            Assert.Equal(0, a.ToPoly().Param(a.Start), 9);
            // a side point outside the circle, beyond the start: the arc grows
            var result = new List<Entity>();
            // Offset by 1 with no pick point; the side point lies outside the circle, so the new
            // radius is 6.25 + 1 = 7.25.
            new EntityArc(a).Offset(result, 1, OffsetGapMode.Round, null, new Point2d(-1, 1));
            Assert.Equal(7.25, ((EntityArc)result[0]).Arc.Radius, 9);
        }

        [Fact]
        public void OffsetOfAnOpenPolylineCutsTheLoopsAtItsInnerCorners()
        {
            // inside the corner the moved edges cross: (0,1)-(9,1)-(9,10), the loop past (9,1) cut away
            var result = new List<Entity>();
            // The side point (5,5) lies inside the corner, so each edge moves 1 inward.
            new EntityPoly(new Poly2d(new Point2d(0, 0), new Point2d(10, 0), new Point2d(10, 10))).Offset(result, 1, OffsetGapMode.Round, null, new Point2d(5, 5));
            Poly2d p = ((EntityPoly)result.Single()).Poly;
            // The two legs left are 9 long each, from (0,1) to (9,1) and from (9,1) to (9,10),
            // giving 18.
            Assert.Equal(18, p.Length, 9);
            Assert.True(p[1].IsEqualTo(new Point2d(9, 1), 1e-9));
        }

        [Fact]
        public void TrimCutsAwayThePickedSideAtTheCuttingEdge()
        {
            Drawing drw = NewDrawing();
            // The cutting edge crosses the line at x = 5.
            LinkListNode<Entity> line = AddLine(drw, 0, 0, 10, 0), edge = AddLine(drw, 5, -5, 5, 5);
            var cutting = new List<Pair<LinkListNode<Entity>, Extents2d>> { new Pair<LinkListNode<Entity>, Extents2d>(edge, edge.Data.Extents) };
            // TrimUndo is a private nested type, so the undo list has to be built at runtime as a
            // List of it.
            System.Type undoType = typeof(CommandTrim).GetNestedType("TrimUndo", BindingFlags.NonPublic);
            var undo = (System.Collections.IList)System.Activator.CreateInstance(typeof(List<>).MakeGenericType(undoType));
            // The parameter types are spelt out, so the lookup finds this overload of Trim and no
            // other.
            MethodInfo trim = typeof(CommandTrim).GetMethod("Trim", BindingFlags.NonPublic | BindingFlags.Instance, null,
                new[] { typeof(Drawing), typeof(LinkListNode<Entity>), typeof(Point2d), typeof(bool), cutting.GetType(), undo.GetType() }, null);

            // The pick (8,0) lies right of the edge, so the piece from 5 to 10 is cut away.
            trim.Invoke(new CommandTrim(), new object[] { drw, line, new Point2d(8, 0), false, cutting, undo });

            // The one trimmed line adds one undo record.
            Assert.Equal(1, undo.Count);
            Entity rest = drw.ModelSpace.Data.Entities.Single(e => e != edge.Data);
            Assert.Equal(5, rest.Extents.Right, 6);
            Assert.Equal(0, rest.Extents.Left, 6);
        }

        [Fact]
        public void TheCommandsWithFormsAreRegistered()
        {
            // Reads the private command table of the running main form.
            var commands = (Dictionary<string, IUserCommand>)typeof(MainForm).GetField("usercommands", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Program.MainForm);
            // Commands are compared by type name, since the registered instances cannot be found
            // any other way.
            var registered = commands.Values.Select(c => c.GetType().Name).ToList();
            // CommandHatch and CommandInsert are made too, but their ids are hidden strings (empty), so the
            // last command made with an empty id holds that slot.
            foreach (string name in new[] { "CommandArray", "CommandAppLoad", "CommandPlotPDF2" })
                Assert.Contains(name, registered);
        }

        [Fact]
        public void FilletJoinsTwoLinesWithAnArcOfTheRadiusAndTrimsThem()
        {
            Drawing drw = NewDrawing();
            LinkListNode<Entity> a = AddLine(drw, 0, 0, 10, 0), b = AddLine(drw, 0, 0, 0, 10);
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
            // The class is internal, so it is looked up by name.
            System.Type fillet = typeof(MainForm).Assembly.GetType("DALVEREX.DORROTRA.CAD.CommandFillet");
            // The picks the command keeps in its static fields: the fillet goes on their side.
            fillet.GetField("ent1", flags).SetValue(null, a);
            // These static fields stay set after the test.
            fillet.GetField("ent2", flags).SetValue(null, b);
            fillet.GetField("pick1", flags).SetValue(null, new Point2d(5, 0));
            fillet.GetField("pick2", flags).SetValue(null, new Point2d(0, 5));
            // The fourth slot is the out parameter; Invoke writes the computed arc back into it.
            var args = new object[] { Arc2d.CreateFromLine(((EntityLine)a.Data).Line), Arc2d.CreateFromLine(((EntityLine)b.Data).Line), 2.0, null };

            // With the legs along the two axes and radius 2, the arc's centre lies 2 from each
            // leg, at (2,2).
            Assert.True((bool)fillet.GetMethod("ComputeFilletArc", flags).Invoke(null, args));
            var arc = (Arc2d)args[3];
            // Slots 4 and 5 get the trimmed legs back; the 2.0 is the radius once more.
            var trim = new object[] { arc, true, true, 2.0, args[0], args[1] };
            // TrimFilletLegArcs is found without binding flags, so it is public.
            Assert.True((bool)fillet.GetMethod("TrimFilletLegArcs").Invoke(null, trim));

            Assert.Equal(2, arc.Radius, 6);
            Assert.Equal(0, arc.Center.Distance(new Point2d(2, 2)), 6);
            Assert.Equal(8, ((Arc2d)trim[4]).Length, 6);
            // Each leg loses the 2 up to its tangent point, (2,0) or (0,2), leaving 8.
            Assert.Equal(8, ((Arc2d)trim[5]).Length, 6);
        }

        [Fact]
        public void ExtendFindsTheCuttingEdgeAheadOfTheLineEnd()
        {
            Drawing drw = NewDrawing();
            LinkListNode<Entity> line = AddLine(drw, 0, 0, 5, 0), edge = AddLine(drw, 8, -5, 8, 5);
            var cutting = new List<Pair<LinkListNode<Entity>, Extents2d>> { new Pair<LinkListNode<Entity>, Extents2d>(edge, edge.Data.Extents) };
            // MakeByRefType matches the out Point2d parameter, without which the lookup fails.
            MethodInfo find = typeof(CommandExtend).GetMethod("FindClosestInt", BindingFlags.NonPublic | BindingFlags.Instance, null,
                new[] { typeof(Arc2d), cutting.GetType(), typeof(Point2d).MakeByRefType() }, null);
            // The last edge of the line's region is the segment itself; slot 2 receives the
            // intersection.
            var args = new object[] { line.Data.ToRegion(0.0)[0].LastEdge, cutting, null };

            Assert.True((bool)find.Invoke(new CommandExtend(), args));
            // The edge at x = 8 lies ahead of the end at x = 5, and the line meets it at (8,0).
            Assert.Equal(0, ((Point2d)args[2]).Distance(new Point2d(8, 0)), 6);
        }

        /// <summary>
        /// A line is extended to a cutting edge however far off it is: 145 past its end (the search
        /// ray was 100 long, so the line stayed as it was).
        /// </summary>
        [Fact]
        public void ExtendReachesACuttingEdgeFarFromTheLineEnd()
        {
            Drawing drw = NewDrawing();
            AddLine(drw, 0, 0, 5, 0);
            AddLine(drw, 150, -5, 150, 5);
            // The pick at (4,0) is nearer the end (5,0), so the end is extended; Escape ends the
            // command.
            InputDriver.Run(new CommandExtend(), Later(Pick(4, 0)), Later(Key(System.Windows.Forms.Keys.Escape)));
            // The extended line is checked as the last entity in the list.
            AssertLine(drw.ModelSpace.Data.Entities.Last.Data, 0, 0, 150, 0);
        }

        [Fact]
        public void HatchFillsTheSquareWithLinesAtTheSpacing()
        {
            var square = new Poly2d(new Point2d(0, 0), new Point2d(10, 0), new Point2d(10, 10), new Point2d(0, 10)) { Closed = true };
            var hatch = new EntityHatch(square, HatchStyle.Pattern, 0, 1, new Point2d(5, 5));
            var lines = new List<Line2d>();
            // At angle 0 with spacing 1, lines run at y = 1 through 9; the edges at y = 0 and y =
            // 10 give none.
            hatch.GenerateHatch(0, 1, lines);

            Assert.All(lines, l => Assert.InRange(l.Start.y, 0, 10));
            // Nine lines, each 10 long, add up to 90.
            Assert.Equal(90, lines.Sum(l => l.Length), 6);
            Assert.False(hatch.TooManyLines(100));
            // With 9 lines, the count stays under a limit of 100 and goes over one of 5.
            Assert.True(hatch.TooManyLines(5));
        }

        /// <summary>
        /// Ring (0,0)-(10,10) minus the hole (2,2)-(8,8), spacing 1: the lines on the hole's bottom and top edge keep
        /// both pieces [0,2] and [8,10]. By hand 2*10 + 5*4 + 2*4 = 48 (the outer edges at y=0 and y=10 give none).
        /// </summary>
        [Fact]
        public void HatchKeepsBothPiecesOfALineOnAHoleEdge()
        {
            var ring = new Region2d();
            ring.Add(Rect(0, 0, 10, 10));
            // Rect takes a corner, a width and a height, so (2,2) with 6 by 6 is the hole from
            // (2,2) to (8,8).
            ring.Add(Rect(2, 2, 6, 6));
            var hatch = new EntityHatch(ring, HatchStyle.Pattern, 0, 1, new Point2d(5, 5));
            var lines = new List<Line2d>();
            hatch.GenerateHatch(0, 1, lines);
            Assert.Equal(48, lines.Sum(l => l.Length), 6);
        }

        [Fact]
        public void TextTypesTheKeysIntoTheTextEntity()
        {
            Drawing drw = NewDrawing();
            // The text starts empty and gets its content only from the keys.
            var et = new EntityText(CadAPI.Variables.CurrentFontText, "", new Point2d(0, 0), 0, 2.5);
            drw.AddEntity(et);
            // InputText is internal and is built with the drawing and the entity it types into.
            var input = (InputPoint)System.Activator.CreateInstance(typeof(MainForm).Assembly.GetType("DALVEREX.DORROTRA.CAD.InputText"), drw, et);
            input.OnKeyPress('A');
            input.OnKeyPress('B');
            // The tab adds nothing: if it did, Back would remove it and leave "AB" instead of "A".
            input.OnKeyPress('\t');
            input.OnKeyDown(new System.Windows.Forms.KeyEventArgs(System.Windows.Forms.Keys.Back));
            Assert.Equal("A", et.Text);
            // Typing updates the entity's extents as well as its text.
            Assert.True(et.Extents.Right > 0);
        }

        [Fact]
        public void PolylineEditorClosesThePolylineInTheDrawing()
        {
            Drawing drw = NewDrawing();
            var open = new Poly2d(new Point2d(0, 0), new Point2d(4, 0), new Point2d(4, 2));
            LinkListNode<Entity> node = CoreAPI.AddEntity(drw, new EntityPoly(open));
            // Ticking the form's private "closed" box writes straight into the polyline in the
            // drawing, with no OK needed.
            using (var form = new PolylineEditorForm(node))
                ((System.Windows.Forms.CheckBox)typeof(PolylineEditorForm).GetField("closed", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Checked = true;
            var poly = ((EntityPoly)drw.ModelSpace.Data.Entities.Single()).Poly;
            Assert.True(poly.Closed);
            // Closing does not repeat the first point, so the count stays at 3.
            Assert.Equal(3, poly.Points.Count);
        }

        [Fact]
        public void GroupPutsTheSelectionIntoABlockInsertedWhereItWas()
        {
            Drawing drw = NewDrawing();
            AddLine(drw, 2, 3, 6, 3).Data.Selected = true;
            AddLine(drw, 2, 3, 2, 7).Data.Selected = true;
            // Execute takes no drawing and acts on the one NewDrawing set up, replacing the
            // selected lines with one insert.
            new CommandGroup().Execute();
            var insert = (EntityInsert)drw.ModelSpace.Data.Entities.Single();
            // The block holds both lines.
            Assert.Equal(2, insert.ReferencedBlock.Data.Entities.Count);
            Assert.Equal(2, insert.Extents.Left, 6);
            // The insert covers the lines' own area, x from 2 and y up to 7, so the group stays
            // where it was.
            Assert.Equal(7, insert.Extents.Top, 6);
        }
    

        /// <summary>
        /// A pattern hatch is drawn at its PatternScale: scaled by 2 its pattern grows with it (1.5 to 3),
        /// so the square four times the size holds as many pattern lines as before.
        /// </summary>
        [Fact]
        public void GroupAgainInTheDrawingGroupsIntoABlockOfItsOwn()
        {
            // Each group's block took one fixed name: the second group threw (the name was taken).
            Drawing drw = NewDrawing();
            // Each group is made from its own selection, so the second group takes only the new
            // line.
            AddLine(drw, 0, 0, 10, 0).Data.Selected = true;
            new CommandGroup().Execute();
            AddLine(drw, 0, 10, 10, 10).Data.Selected = true;
            new CommandGroup().Execute();
            List<EntityInsert> inserts = All<EntityInsert>(drw);
            Assert.Equal(2, inserts.Count);
            // Two distinct blocks, one per group.
            Assert.NotSame(inserts[0].ReferencedBlock, inserts[1].ReferencedBlock);
        }

        [Fact]
        public void ScaleOfAPatternHatchScalesItsPattern()
        {
            var square = new Region2d(new Poly2d(new Point2d(0, 0), new Point2d(10, 0), new Point2d(10, 10), new Point2d(0, 10)) { Closed = true });
            // Any pattern will do, so the first one is taken.
            string name = HatchPattern.Patterns.Keys.First();
            // The hatch has angle 0.3 and pattern scale 1.5.
            var hatch = new EntityHatch(square, name, 0.3, 1.5, new Point2d(5, 5));
            var before = new List<Line2d>();
            hatch.GeneratePatternHatch(name, hatch.PatternScale, before);
            // Scaling by 2 about the origin makes the square 20 by 20 and the pattern scale 1.5 ·
            // 2 = 3.
            hatch.Transform(Matrix2d.CreateScaling(2));
            var after = new List<Line2d>();
            hatch.GeneratePatternHatch(name, hatch.PatternScale, after);
            Assert.Equal(3, hatch.PatternScale, 9);
            // The spacing grows with the square, so the number of pattern lines is unchanged.
            Assert.Equal(before.Count, after.Count);
        }

        /// <summary>
        /// A pattern hatch of the square (0,0)-(10,10) mirrored in the y axis holds the mirror image
        /// of its six dashes along x, 13.65 long, and no dash of no length (a dash ending where a
        /// line starts left a dot at (0,9.525)).
        /// </summary>
        [Fact]
        public void MirrorOfAPatternHatchLeavesNoDot()
        {
            var square = new Region2d(new Poly2d(new Point2d(0, 0), new Point2d(10, 0), new Point2d(10, 10), new Point2d(0, 10)) { Closed = true });
            string name = HatchPattern.Patterns.Keys.First();
            // With its origin at (0,0), the pattern lines up with the mirror axis.
            var hatch = new EntityHatch(square, name, 0, 1, new Point2d(0, 0));
            hatch.Transform(Matrix2d.CreateMirroring(new Point2d(0, 0), new Point2d(0, 1)));
            var lines = new List<Line2d>();
            // Only the pattern's first family of lines is generated.
            hatch.GenerateHatch(HatchPattern.Patterns[name].Lines[0], lines);
            Assert.Equal(6, lines.Count);
            // The number and total length of dashes confirm that none of zero length is left.
            Assert.Equal(13.65, lines.Sum(l => l.Length), 6);
        }

        /// <summary>
        /// An insert scaled 2 in x and 1 in y shows its quarter arc of radius 10 as a quarter ellipse:
        /// its extents end at 20 and 10, not round the circular arc through the scaled ends (10.81 high).
        /// </summary>
        [Fact]
        public void ExtentsOfAnInsertUnderUnequalScaleAreThoseOfItsEllipse()
        {
            Drawing drw = NewDrawing();
            LinkListNode<BlockDefinition> block = drw.AddBlock(new BlockDefinition("q"));
            // d = 10·√0.5 ≈ 7.071 is the 45° point on a circle of radius 10, so the three points
            // give the quarter arc about the origin.
            double d = 10 * System.Math.Sqrt(0.5);
            drw.AddEntity(block, new EntityArc(Arc2d.Create3p(new Point2d(10, 0), new Point2d(d, d), new Point2d(0, 10))));
            // The insert sits at the origin with no rotation and scales 2 in x and 1 in y, sending
            // the ends to (20,0) and (0,10).
            Extents2d e = new EntityInsert(block, new Point2d(0, 0), 0, 2, 1).Extents;
            Assert.Equal(new[] { 0.0, 0, 20, 10 }, new[] { e.Left, e.Bottom, e.Right, e.Top }.Select(v => System.Math.Round(v, 6)));
        }

        /// <summary>
        /// Closed curves keep every piece where it was: a full ellipse broken at its two major axis ends
        /// gives the two halves (the cut at the ellipse's own start was dropped), and a circle trimmed
        /// at x = 8 on its right keeps the arc from (8,6) round the left to (8,-6) (it came out turned
        /// by 45 degrees).
        /// </summary>
        [Fact]
        public void BreakAndTrimOfClosedCurvesKeepThePiecesWhereTheyWere()
        {
            Drawing drw = NewDrawing();
            LinkListNode<Entity> ellipse = CoreAPI.AddEntity(drw, new EntityEllipse(new Ellipse2d(new Point2d(0, 0), 10, 5)));
            // The cuts at (10,0) and (−10,0) split the full ellipse into halves of π each.
            Run<CommandBreak>(drw, "BreakEllipse", ellipse, new List<Point2d> { new Point2d(10, 0), new Point2d(-10, 0) });
            List<Ellipse2d> halves = drw.ModelSpace.Data.Entities.Cast<EntityEllipse>().Select(e => e.Ellipse).ToList();
            Assert.Equal(2, halves.Count);
            Assert.All(halves, h => Assert.Equal(System.Math.PI, h.EndParam - h.StartParam, 9));

            drw = NewDrawing();
            // The edge x = 8 crosses the circle at (8,±6), since 8² + 6² = 10².
            LinkListNode<Entity> circle = CoreAPI.AddEntity(drw, new EntityCircle(0, 0, 10)), edge = AddLine(drw, 8, -20, 8, 20);
            var cutting = new List<Pair<LinkListNode<Entity>, Extents2d>> { new Pair<LinkListNode<Entity>, Extents2d>(edge, edge.Data.Extents) };
            System.Type undoType = typeof(CommandTrim).GetNestedType("TrimUndo", BindingFlags.NonPublic);
            var undo = (System.Collections.IList)System.Activator.CreateInstance(typeof(List<>).MakeGenericType(undoType));
            typeof(CommandTrim).GetMethod("Trim", BindingFlags.NonPublic | BindingFlags.Instance, null,
                new[] { typeof(Drawing), typeof(LinkListNode<Entity>), typeof(Point2d), typeof(bool), cutting.GetType(), undo.GetType() }, null)
                .Invoke(new CommandTrim(), new object[] { drw, circle, new Point2d(10, 0), false, cutting, undo });
            Arc2d rest = drw.ModelSpace.Data.Entities.OfType<EntityArc>().Single().Arc;
            Assert.True(rest.Start.IsEqualTo(new Point2d(8, 6), 1e-6) && rest.End.IsEqualTo(new Point2d(8, -6), 1e-6));
            // The arc left runs round the left side, through (−10,0).
            Assert.True(rest.MidPoint.IsEqualTo(new Point2d(-10, 0), 1e-6));
        }

        /// <summary>
        /// Extend picked near the start of a quarter ellipse arc (radii 10 and 5) carries the start on
        /// round to the line y = -3, at (8,-3); picked near its end, on to the line x = -6, at (-6,4).
        /// </summary>
        [Fact]
        public void ExtendCarriesAnEllipticArcOnToTheEdge()
        {
            // The arc spans 0 to π/2 on radii 10 and 5, from (10,0) to (0,5). (8,−3) lies on it
            // since 64/100 + 9/25 = 1, and (−6,4) since 36/100 + 16/25 = 1.
            foreach (var c in new[] { new { pick = new Point2d(10, 0.1), edge = new[] { -20.0, -3, 20, -3 }, start = new Point2d(8, -3), end = new Point2d(0, 5) },
                                      new { pick = new Point2d(0.1, 5), edge = new[] { -6.0, -20, -6, 20 }, start = new Point2d(10, 0), end = new Point2d(-6, 4) } })
            {
                Drawing drw = NewDrawing();
                CoreAPI.AddEntity(drw, new EntityEllipse(new Ellipse2d(new Point2d(0, 0), 10, 5, 0, 0, System.Math.PI / 2)));
                AddLine(drw, c.edge[0], c.edge[1], c.edge[2], c.edge[3]);
                // A pick near an end extends that end only, so the other end stays at (0,5) or
                // (10,0).
                InputDriver.Run(new CommandExtend(), Later(Pick(c.pick.x, c.pick.y)), Later(Key(System.Windows.Forms.Keys.Escape)));
                Ellipse2d arc = drw.ModelSpace.Data.Entities.OfType<EntityEllipse>().Single().Ellipse;
                Assert.True(arc.Start.IsEqualTo(c.start, 1e-6) && arc.End.IsEqualTo(c.end, 1e-6));
            }
        }
    }
}
