using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using Xunit;
using static Tests.Host.InputDriver;

namespace Tests.Host
{
    /// <summary>
    /// The drawing commands as the program runs them (the registered command, picked and keyed input).
    /// </summary>
    [Collection("Program")]
    public class CadDrawTests
    {
        /// <summary>The command as the program registered it, else made as the program would.</summary>
        static IUserCommand Cmd(string name) => Registered("DALVEREX.DORROTRA.CAD." + name);

        static Func<bool> P(double x, double y) => Later(Pick(x, y));

        static Func<bool> K(Keys key) => Later(Key(key));

        static Func<bool> Type(char c) => Later(KeyPress(c));

        /// <summary>The active input's option at the index in the list it offers (its menu), chosen.</summary>
        static Func<bool> Option(int index) => Later(() =>
        {
            EventSink sink = Program.MainForm.ActiveEventSink;
            if (sink == null || sink.GetType().Name == "InputRoot") return false;
            var options = new List<CmdOption>();
            sink.GetCmdOptions(options);
            sink.OnCmdOption(options[index]);
            return true;
        });

        /// <summary>The numeric entry a typed character opened, ended with OK as typed.</summary>
        static Func<bool> Typed() => Dialog<InputStringForm>(f => { });

        static T Add<T>(Drawing drw, T e, bool selected = false) where T : Entity
        {
            CoreAPI.AddEntity(drw, e);
            e.Selected = selected;
            return e;
        }

        [Fact]
        public void LineAddsALineFromEachPickToTheNext()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandLine"), P(0, 0), P(10, 0), P(10, 5));
            var lines = All<EntityLine>(drw);
            Assert.Equal(2, lines.Count);
            Assert.Equal(10, lines[0].Line.Length, 6);
        }

        [Fact]
        public void CircleByCenterAndRadiusPicks()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandCircle"), P(1, 1), P(4, 5));
            Circle2d c = All<EntityCircle>(drw).Single().Circle;
            Assert.Equal(1, c.Center.x, 6);
            Assert.Equal(5, c.Radius, 6);
        }

        [Fact]
        public void ArcThroughThreePicks()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandArc"), P(10, 0), P(0, 10), P(-10, 0));
            Arc2d a = All<EntityArc>(drw).Single().Arc;
            Assert.Equal(10, a.Radius, 6);
            Assert.Equal(0, a.Center.y, 6);
        }

        [Fact]
        public void ArcCenterStartEndPutsTheEndOnTheCircle()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandArcCSE"), P(0, 0), P(5, 0), P(0, 20));
            Arc2d a = All<EntityArc>(drw).Single().Arc;
            Assert.Equal(5, a.Radius, 6);
            Assert.Equal(5, a.End.y, 6);
        }

        [Fact]
        public void ArcStartCenterAngleSweepsFromTheStart()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandArcSCA"), P(5, 0), P(0, 0), P(0, 3));
            Arc2d a = All<EntityArc>(drw).Single().Arc;
            Assert.Equal(0, a.End.x, 6);
            Assert.Equal(5, a.End.y, 6);
        }

        [Fact]
        public void ArcStartCenterLengthTurnsCounterClockwiseFromTheStart()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandArcSCL"), P(5, 0), P(0, 0), P(5, 5));
            Arc2d a = All<EntityArc>(drw).Single().Arc;
            Assert.Equal(5, a.Radius, 6);
            Assert.Equal(5, a.Start.x, 6);
            Assert.True(a.End.y > 0);
            // The length is the chord, as the preview draws it: a chord of 5 on a radius of 5.
            Assert.Equal(5, a.Start.Distance(a.End), 6);
        }

        [Fact]
        public void ArcStartEndAngleGivesTheIncludedAngle()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandArcSEA"), P(0, 0), P(10, 0), P(0, 10));
            Arc2d a = All<EntityArc>(drw).Single().Arc;
            Assert.Equal(5 / Math.Sin(Math.PI / 4), a.Radius, 6);
        }

        [Fact]
        public void ArcStartEndDirectionIsTangentAtTheStart()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandArcSED"), P(0, 0), P(10, 0), P(0, 10));
            Arc2d a = All<EntityArc>(drw).Single().Arc;
            Assert.Equal(5, a.Radius, 6);
        }

        /// <summary>
        /// A direction pointing away from the end gives the straight edge: from (0,0) to (10,0) at
        /// 180 degrees it had a bulge of rounding size (radius 2e16, its midpoint at (1.25,0)).
        /// </summary>
        [Fact]
        public void ArcStartEndDirectionAwayFromTheEndGivesTheStraightEdge()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandArcSED"), P(0, 0), P(10, 0), P(-5, 0));
            Arc2d a = All<EntityArc>(drw).Single().Arc;
            Assert.True(a.Linear);
            Assert.Equal(5, a.MidPoint.x, 6);
        }

        [Fact]
        public void ArcStartEndRadiusRaisesASmallRadiusToHalfTheChord()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandArcSER"), P(0, 0), P(10, 0), P(1, 0));
            Arc2d a = All<EntityArc>(drw).Single().Arc;
            Assert.Equal(5, a.Radius, 6);
        }

        [Fact]
        public void DistanceShowsTheMeasuredLength()
        {
            NewDrawing();
            Run(Cmd("CommandDistance"), P(0, 0), P(3, 4));
            Assert.Contains("5", CoreAPI.TemporaryInfoText);
        }

        [Fact]
        public void EnclosingCircleSurroundsTheSelection()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityLine(-5, 0, 5, 0), true);
            Run(Cmd("CommandEnclosingCircle"));
            Circle2d c = All<EntityCircle>(drw).Single().Circle;
            Assert.Equal(5, c.Radius, 6);
        }
    
        [Fact]
        public void RectangleByTwoCorners()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandRectangle"), P(1, 1), P(5, 3));
            Poly2d p = All<EntityPoly>(drw).Single().Poly;
            Assert.True(p.Closed);
            Assert.Equal(8, p.Area, 6);
        }

        [Fact]
        public void RectangleBoundingBoxOfTheSelection()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityCircle(0, 0, 2), true);
            Run(Cmd("CommandRectangleBB"));
            Poly2d p = All<EntityPoly>(drw).Single().Poly;
            Assert.Equal(16, p.Area, 6);
        }

        /// <summary>
        /// The box of an ellipse (radii 10 and 5) turned by 30 degrees touches it: half sides
        /// sqrt(100 cos^2 + 25 sin^2) = sqrt(81.25) and sqrt(43.75) (the box was that of a
        /// polygon through the ellipse, 0.0006 short).
        /// </summary>
        [Fact]
        public void RectangleBoundingBoxOfATurnedEllipseTouchesIt()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityEllipse(new Ellipse2d(new Point2d(0, 0), 10, 5, Math.PI / 6)), true);
            Run(Cmd("CommandRectangleBB"));
            Assert.Equal(4 * Math.Sqrt(81.25 * 43.75), All<EntityPoly>(drw).Single().Poly.Area, 6);
        }

        [Fact]
        public void RectangleBySidesCenterAndAngle()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandRectangleXYC"), P(0, 0), P(4, 0), P(0, 0), P(0, 2), P(10, 5), P(10, 8));
            Poly2d p = All<EntityPoly>(drw).Single().Poly;
            Assert.Equal(8, p.Area, 6);
            Assert.Equal(10, p.Extents.Center.x, 6);
            Assert.Equal(4, p.Extents.Height, 6);
        }

        [Fact]
        public void EllipseByAxisEndsAndOtherRadius()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandEllipse"), P(-4, 0), P(4, 0), P(0, 2));
            Ellipse2d e = All<EntityEllipse>(drw).Single().Ellipse;
            Assert.Equal(4, e.MajorRadius, 6);
            Assert.Equal(2, e.MinorRadius, 6);
        }

        [Fact]
        public void PolygonWithTypedEdgeCount()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandNGon"), Type('6'), Typed(), P(0, 0), P(5, 0));
            Poly2d p = All<EntityPoly>(drw).Single().Poly;
            Assert.Equal(6, p.NodeCount);
        }

        [Fact]
        public void ObroundSwellsTheLineByTheRadius()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandObround"), P(0, 0), P(0, 1), P(10, 0));
            Poly2d p = All<EntityPoly>(drw).Single().Poly;
            Assert.Equal(12, p.Extents.Width, 2);
            Assert.Equal(2, p.Extents.Height, 2);
        }

        [Fact]
        public void PointAddsAPointAtEachPick()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandPoint"), P(1, 2), P(3, 4));
            Assert.Equal(2, All<EntityPoint>(drw).Count);
        }

        [Fact]
        public void PolylineAddsAnEdgePerPick()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandPolyline"), P(0, 0), P(10, 0), P(10, 10), K(Keys.Enter));
            Poly2d p = All<EntityPoly>(drw).Single().Poly;
            Assert.Equal(3, p.NodeCount);
        }
    
        [Fact]
        public void BezierSplineThroughThePicksWithFreeTangents()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandBezier"), P(0, 0), P(5, 5), P(10, 0), K(Keys.Enter), K(Keys.Enter), K(Keys.Enter));
            EntitySpline sp = All<EntitySpline>(drw).Single();
            Assert.Equal(10, sp.End.x, 6);
        }

        [Fact]
        public void BiarcJoinsTwoLinesIntoOnePolyline()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityLine(0, 0, 10, 0));
            Add(drw, new EntityLine(20, 5, 30, 5));
            Run(Cmd("CommandBiarc"), P(9, 0), P(21, 5));
            Poly2d p = All<EntityPoly>(drw).Single().Poly;
            Assert.Empty(All<EntityLine>(drw));
            Assert.Equal(30, p.End.x, 6);
            Assert.Equal(4, p.EdgeCount);
        }

        [Fact]
        public void BiarcPickedTwiceClosesTheCurveWithTwoArcsBackToItsStart()
        {
            // From (10,10) going up back to (0,0) going along x: two arcs of radius 10 about (0,10).
            Drawing drw = NewDrawing();
            Add(drw, new EntityPoly(new Poly2d(new Point2d(0, 0), new Point2d(10, 0), new Point2d(10, 10))));
            Run(Cmd("CommandBiarc"), P(5, 0), P(10, 5));
            Poly2d p = All<EntityPoly>(drw).Single().Poly;
            Assert.True(p.Closed);
            Assert.Equal(4, p.EdgeCount);
            Assert.Equal(10, p.Arc(3).Radius, 6);
            Assert.Equal(0, p.Arc(3).End.Distance(new Point2d(0, 0)), 6);
        }

        [Fact]
        public void SolidFillsThePickedCircle()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityCircle(0, 0, 2));
            Run(Cmd("CommandSolid"), P(2, 0), K(Keys.Enter));
            Assert.Empty(All<EntityCircle>(drw));
            Assert.Equal(4, All<EntityHatch>(drw).Single().Extents.Width, 2);
        }

        /// <summary>An open line bounds no area: Solid adds nothing and the line stays (it was erased).</summary>
        [Fact]
        public void SolidOfAnOpenLineKeepsTheLine()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityLine(0, 0, 10, 0));
            Run(Cmd("CommandSolid"), P(5, 0), K(Keys.Enter));
            Assert.Single(All<EntityLine>(drw));
            Assert.Empty(All<EntityHatch>(drw));
        }
    
        [Fact]
        public void DimLinearMeasuresThePickedPoints()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandDimLinear"), P(0, 0), P(10, 0), P(5, 3));
            Assert.Single(All<EntityDimLinear>(drw));
        }

        [Fact]
        public void DimDiameterAndRadiusOfThePickedCircle()
        {
            foreach (string cmd in new[] { "CommandDimDiameter", "CommandDimRadius" })
            {
                Drawing drw = NewDrawing();
                Add(drw, new EntityCircle(0, 0, 5));
                Run(Cmd(cmd), P(5, 0), P(8, 8));
                Assert.Single(All<EntityDimCircular>(drw));
            }
        }

        [Fact]
        public void DimLeaderWithTypedText()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandDimLeader"), Dialog<InputStringForm>(f => f.Controls.OfType<ComboBox>().Single().Text = "A1"), P(0, 0), P(10, 10));
            Assert.Single(All<EntityDimLeader>(drw));
            Assert.Equal("A1", All<EntityText>(drw).Single().Text);
        }

        [Fact]
        public void DimPositionOfTheSelectedCircleAndThePickedPoint()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityCircle(10, 10, 2));
            Run(Cmd("CommandDimPosition"), P(0, 0), P(12, 10), K(Keys.Enter), P(20, 5));
            Assert.Equal(2, All<EntityDimPosition>(drw).Count);
            Assert.Single(All<EntityInsert>(drw));
        }

        /// <summary>
        /// The zero mark's two arrows are 20 long times the dimension scaling: at scaling 2 they
        /// reach from the base point (1,2) to x = 41 and y = 42.
        /// </summary>
        [Fact]
        public void DimPositionZeroMarkGrowsWithTheDimensionScaling()
        {
            Drawing drw = NewDrawing();
            drw.Variables.DIMDimensionScaling = 2;
            Run(Cmd("CommandDimPosition"), P(1, 2), K(Keys.Enter));
            Extents2d e = All<EntityInsert>(drw).Single().Extents;
            Assert.Equal(41, e.Right, 6);
            Assert.Equal(42, e.Top, 6);
        }

        /// <summary>
        /// Each copy of a position dimension is moved on its own: copied up by 5 and by 10, the
        /// original stays at y = 5 (copies shared its point, so all three ended at y = 15).
        /// </summary>
        [Fact]
        public void MultiCopyOfAPositionDimensionMovesOnlyTheCopies()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityDimPosition(new Point2d(0, 0), new Point2d(20, 5)), true);
            Run(Cmd("CommandMultiCopy"), P(0, 0), P(0, 5), P(0, 10));
            Assert.Equal(new[] { 5.0, 10, 15 }, All<EntityDimPosition>(drw).Select(d => Get<Point2d>(d, "pos").y).OrderBy(y => y));
        }

        /// <summary>
        /// A position dimension scaled by 2 with its circle shows the circle's new diameter, 8 (it kept 4).
        /// </summary>
        [Fact]
        public void ScaleOfAPositionDimensionScalesItsDiameter()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityCircle(12, 10, 2), true);
            Add(drw, new EntityDimPosition(new Point2d(0, 0), new Point2d(12, 10), 4), true);
            Run(Cmd("CommandScale"), P(0, 0), P(0, 2));
            Assert.Equal(8, All<EntityCircle>(drw).Single().Circle.Radius * 2, 6);
            Assert.Equal(8, Get<double>(All<EntityDimPosition>(drw).Single(), "diam"), 6);
        }

        /// <summary>
        /// A vertical dimension right of the edge (0,0)-(25,40) snaps its line 22 from the edge's
        /// nearer end, to x = 47 (it snapped from the far end (0,0), or not at all).
        /// </summary>
        [Fact]
        public void DimLinearSnapsItsLineFromTheNearerEndOfTheEdge()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandDimLinear"), P(0, 0), P(25, 40), P(48, 20));
            var grips = new List<Grip>();
            All<EntityDimLinear>(drw).Single().GetGripPoints(grips);
            Assert.Equal(47, grips[3].x, 6);
        }

        /// <summary>
        /// An aligned dimension picked 62 right of the edge (0,0)-(30,40) keeps its line there, ending
        /// at (79.6,2.8) (its line grip sat 62 left of the edge, so a stretch flipped the line over).
        /// </summary>
        [Fact]
        public void DimLinearAlignedKeepsItsLineOnThePickedSide()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandDimLinear"), P(0, 0), P(30, 40), P(49.6, -37.2));
            var grips = new List<Grip>();
            All<EntityDimLinear>(drw).Single().GetGripPoints(grips);
            Assert.Equal(79.6, grips[3].x, 6);
            Assert.Equal(2.8, grips[3].y, 6);
        }

        [Fact]
        public void DimSettingsTakesTheDialogsSettings()
        {
            Drawing drw = NewDrawing();
            drw.Modified = false;
            Run(Cmd("CommandDimSettings"), Dialog<DimSettingsForm>(f => { }));
            Assert.True(drw.Modified);
        }

        /// <summary>
        /// The dialog's automatic scaling is 0.005 per unit of the height the drawing shows: a
        /// 300 x 200 drawing, narrower than the view, shows its 200 high, so 1 (it took the height
        /// of the width fitted to the view, 131.3, for any drawing wider than high).
        /// </summary>
        [Fact]
        public void DimSettingsAutoScalingFollowsTheHeightTheDrawingShows()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityPoly(Rect(0, 0, 300, 200)));
            Extents2d view = DirectDrawUtil.VisibleWorldRect(drw);
            Assert.True(view.Width / view.Height > 1.5);
            Run(Cmd("CommandDimSettings"), Dialog<DimSettingsForm>(f => Click(f, "button1_Click")));
            Assert.Equal(1, drw.Variables.DIMDimensionScaling, 6);
        }

        [Fact]
        public void DimAngularBetweenTwoPickedLines()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityLine(10, 0, 20, 0));
            Add(drw, new EntityLine(0, 10, 0, 20));
            Run(Cmd("CommandDimAngular"), P(15, 0), P(0, 15), P(8, 8));
            Assert.Single(All<EntityDimAngular>(drw));
        }

        [Fact]
        public void SketchAddsThePickedStroke()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandSketch"), P(0, 0), P(5, 0), P(5, 5), K(Keys.Enter));
            Poly2d p = All<EntityPoly>(drw).Single().Poly;
            Assert.Equal(5, p.End.y, 6);
        }
    
        [Fact]
        public void TextTakesTheTypedLine()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandText"), P(0, 0), P(0, 3), Type('H'), Type('i'), K(Keys.Enter));
            EntityText t = All<EntityText>(drw).Single();
            Assert.Equal("Hi", t.Text);
            Assert.Equal(3, t.Height, 6);
        }

        [Fact]
        public void AttDefReplacesThePickedText()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandText"), P(0, 0), P(0, 3), Type('H'), Type('i'), K(Keys.Enter));
            Run(Cmd("CommandAttDef"), P(0.5, 1), Dialog<AttDefForm>(f => { }));
            Assert.Equal("Hi", All<EntityText>(drw).OfType<EntityAttDef>().Single().Text);
            Assert.Single(All<EntityText>(drw));
        }
    
        static void AssertLine(Drawing drw, double x1, double y1, double x2, double y2)
        {
            Assert.Contains(All<EntityLine>(drw), e => e.Line.Start.Distance(new Point2d(x1, y1)) < 1e-6 && e.Line.End.Distance(new Point2d(x2, y2)) < 1e-6);
        }

        [Fact]
        public void MoveTranslatesTheSelectionFromTheBasePoint()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityLine(0, 0, 5, 0), true);
            Run(Cmd("CommandMove"), P(0, 0), P(2, 3));
            AssertLine(drw, 2, 3, 7, 3);
            Assert.Single(All<EntityLine>(drw));
        }

        [Fact]
        public void MirrorAddsTheMirroredCopyAndKeepsTheOriginal()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityLine(1, 0, 5, 0), true);
            Run(Cmd("CommandMirror"), P(0, 0), P(0, 10));
            AssertLine(drw, -1, 0, -5, 0);
            AssertLine(drw, 1, 0, 5, 0);
        }

        /// <summary>The keep-original question answered No (the program fixture's message box closer held, as it would cancel it).</summary>
        [Fact]
        public void MirrorAnsweredNoErasesTheOriginal()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityLine(1, 0, 5, 0), true);
            ProgramFixture.CloserHeld(() => Run(Cmd("CommandMirror"), P(0, 0), P(0, 10), () =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);
                if (box != null) box.DialogResult = DialogResult.No;
                return box != null;
            }));
            AssertLine(drw, -1, 0, -5, 0);
            Assert.Single(All<EntityLine>(drw));
        }

        /// <summary>
        /// A linear dimension 30 long, its line at y 10, exploded: its text, its two witness lines
        /// at x 0 and 30 reaching past the dimension line, and that line's pieces from 0 to 30.
        /// </summary>
        [Fact]
        public void ExplodeOfALinearDimensionLeavesItsLinesAndText()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityDimLinear(new Point2d(0, 0), new Point2d(30, 0), new Point2d(0, 10), null, false), true);
            Run(Cmd("CommandExplode"));
            Assert.Empty(All<EntityDim>(drw));
            Assert.Single(All<EntityText>(drw));
            var lines = All<EntityLine>(drw).Select(e => e.Line).ToList();
            foreach (double x in new[] { 0.0, 30 })
                Assert.Contains(lines, l => Math.Abs(l.Start.x - x) < 1e-6 && Math.Abs(l.End.x - x) < 1e-6 && Math.Max(l.Start.y, l.End.y) > 10);
            var dimLine = lines.Where(l => Math.Abs(l.Start.y - 10) < 1e-6 && Math.Abs(l.End.y - 10) < 1e-6).ToList();
            Assert.Equal(0, dimLine.Min(l => Math.Min(l.Start.x, l.End.x)), 6);
            Assert.Equal(30, dimLine.Max(l => Math.Max(l.Start.x, l.End.x)), 6);
        }

        /// <summary>
        /// That dimension with a blank text exploded: no text, and its line whole from 0 to 30
        /// at y 10 (only the pieces split round a text were added, so it was lost).
        /// </summary>
        [Fact]
        public void ExplodeOfALinearDimensionWithBlankTextKeepsItsLine()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityDimLinear(new Point2d(0, 0), new Point2d(30, 0), new Point2d(0, 10), " ", false), true);
            Run(Cmd("CommandExplode"));
            Assert.Empty(All<EntityText>(drw));
            Assert.Contains(All<EntityLine>(drw), e => Math.Abs(e.Line.Start.y - 10) < 1e-6 && Math.Abs(e.Line.End.y - 10) < 1e-6
                && Math.Abs(e.Line.Length - 30) < 1e-6);
        }

        /// <summary>
        /// The Path page of the array dialog: three copies of the circle at (0, 0), 10 apart, along
        /// the picked line from the picked start toward the picked direction (the cursor tracked
        /// there first, as the input reads the path under it).
        /// </summary>
        [Fact]
        public void ArrayAlongAPathStepsTheCopiesFromThePickedStart()
        {
            Func<double, Func<bool>> track = x => Later(() =>
            {
                EventSink sink = Program.MainForm.ActiveEventSink;
                if (sink == null || sink.GetType().Name == "InputRoot" || sink.InputResult != InputResult.None) return false;
                MoveMouse(x, 50);
                return true;
            });
            var at = ArrayAlongThePath(3, track(20), P(20, 50), track(30), P(30, 50));
            Assert.Equal(3, at.Count);
            Assert.All(at, c => Assert.Equal(50, c.y, 6));
            Assert.Equal(20, at[0].x, 1);
            Assert.Equal(new[] { 10.0, 20 }, new[] { at[1].x - at[0].x, at[2].x - at[0].x }.Select(d => Math.Round(d, 6)));
        }

        /// <summary>
        /// The start picked with no cursor tracked before it: the path is the line under the pick
        /// (it was taken from the tracking only, and the command threw).
        /// </summary>
        [Fact]
        public void ArrayAlongAPathTakesAStartPickedWithoutTracking()
        {
            var at = ArrayAlongThePath(2, P(20, 50), P(30, 50));
            Assert.Equal(2, at.Count);
            Assert.All(at, c => Assert.Equal(50, c.y, 6));
            Assert.Equal(20, at[0].x, 1);
        }

        /// <summary>The array dialog's Path page: qty copies of the circle at (0, 0), 10 apart, along the line (0, 50)-(100, 50) picked at 60; the copies' centres.</summary>
        static List<Point2d> ArrayAlongThePath(int qty, params Func<bool>[] picks)
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityCircle(0, 0, 1), true);
            Add(drw, new EntityLine(0, 50, 100, 50));
            Run(Registered("DALVEREX.DORROTRA.CommandZoomExtents"));
            Run(Cmd("CommandArray"), new[] { Dialog<ArrayForm>(f =>
            {
                f.tabControl1.SelectedTab = f.tabPage3;
                f.PathQty.Value = qty;
                f.PathDist.Value = 10;
                f.PathX.Value = f.PathY.Value = 0;
                f.PathRotate.Checked = false;
                Click(f, "button1_Click");
            }), P(60, 50) }.Concat(picks).ToArray());
            return All<EntityCircle>(drw).Skip(1).Select(c => c.Circle.Center).ToList();
        }

        [Fact]
        public void RotateAddsTheTurnedCopy()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityLine(0, 0, 5, 0), true);
            Run(Cmd("CommandRotate"), P(0, 0), P(0, 10));
            AssertLine(drw, 0, 0, 0, 5);
        }

        [Fact]
        public void ScaleByThePickedDistance()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityLine(0, 0, 5, 0), true);
            Run(Cmd("CommandScale"), P(0, 0), P(0, 2));
            AssertLine(drw, 0, 0, 10, 0);
            Assert.Single(All<EntityLine>(drw));
        }

        [Fact]
        public void EraseRemovesTheSelection()
        {
            foreach (string cmd in new[] { "CommandErase", "CommandErase2" })
            {
                Drawing drw = NewDrawing();
                Add(drw, new EntityLine(0, 0, 5, 0), true);
                Add(drw, new EntityCircle(0, 0, 1));
                Run(Cmd(cmd));
                Assert.Empty(All<EntityLine>(drw));
                Assert.Single(All<EntityCircle>(drw));
            }
        }
    
        [Fact]
        public void StretchMovesTheGripsInTheCrossingWindow()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityLine(0, 0, 10, 0));
            Run(Cmd("CommandStretch"), P(14, 30), P(8, -30), K(Keys.Enter), P(10, 0), P(15, 0));
            AssertLine(drw, 0, 0, 15, 0);
        }

        /// <summary>
        /// A pick on a grip of a selected polyline drags that grip (the input root's grip editing):
        /// the arc's midpoint (15, 5) of the half circle from (10, 0) to (10, 10) taken to (16, 5)
        /// gives the arc through it, bulge 6 / 5; the corner (0, 10) taken to (-3, 12) moves only it.
        /// </summary>
        [Fact]
        public void PickedGripsOfASelectedPolylineMoveItsArcMidpointAndCorner()
        {
            Drawing drw = NewDrawing();
            var pl = new Poly2d(new Point2d(0, 0), new Point2d(10, 0), new Point2d(10, 10), new Point2d(0, 10));
            pl[1].Bulge = 1;
            Add(drw, new EntityPoly(pl), true);
            Run(Registered("DALVEREX.DORROTRA.CommandZoomExtents"));
            var root = (EventSink)typeof(EventSink).Assembly.GetType("DALVEREX.DORROTRA.InputRoot").GetField("SingletonInstance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            Run(new Behind(() => root.TriggerMouseDown(new Point2d(15, 5))), P(16, 5));
            Run(new Behind(() => root.TriggerMouseDown(new Point2d(0, 10))), P(-3, 12));
            Poly2d p = All<EntityPoly>(drw).Single().Poly;
            Assert.Equal(1.2, p[1].Bulge, 6);
            Assert.Equal("0 0 10 0 10 10 -3 12", string.Join(" ", Enumerable.Range(0, 4).Select(k => Math.Round(p[k].x, 6) + " " + Math.Round(p[k].y, 6))));
        }

        [Fact]
        public void SuperMoveMovesThePickedEntity()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityLine(0, 0, 10, 0));
            Run(Cmd("CommandSuperMove"), P(5, 0), P(5, 3));
            AssertLine(drw, 0, 3, 10, 3);
        }

        [Fact]
        public void OffsetAddsTheParallelOnThePickedSide()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityLine(0, 0, 10, 0));
            Run(Cmd("CommandOffset"), P(0, 0), P(0, 2), P(5, 0), P(5, 5));
            AssertLine(drw, 0, 2, 10, 2);
        }

        /// <summary>
        /// A 10 x 10 square offset out by 1: with no corner option (Extend) the edges are carried on
        /// to sharp corners, 12 x 12; with the Arc option the corners are rounded, 140 + pi (the two
        /// were swapped).
        /// </summary>
        [Fact]
        public void OffsetExtendsTheCornersOfAPolylineAndRoundsThemWithTheArcOption()
        {
            foreach (bool arc in new[] { false, true })
            {
                Drawing drw = NewDrawing();
                Add(drw, new EntityPoly(Rect(0, 0, 10, 10)));
                var steps = new List<Func<bool>> { P(0, 0), P(0, 1), P(5, 0), P(5, -3) };
                if (arc) steps.Insert(0, Option(1));
                Run(Cmd("CommandOffset"), steps.ToArray());
                Assert.Equal(arc ? 140 + Math.PI : 144, Math.Abs(All<EntityPoly>(drw).Last().Poly.Area), 4);
            }
        }

        /// <summary>
        /// A polyline circle of r 0.4 offset inward by 0.5 has no offset, as a square that small has
        /// none: nothing is added (a circle of r 0.1 was, the circle moved past its centre).
        /// </summary>
        [Fact]
        public void OffsetOfACircleInwardByMoreThanItsRadiusAddsNothing()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityPoly(Circle(0, 0, 0.4)));
            Run(Cmd("CommandOffset"), P(0, 0), P(0, 0.5), P(0.4, 0), P(0, 0.05));
            Assert.Single(All<EntityPoly>(drw));
        }

        /// <summary>
        /// A circle of radius 5 and a quarter arc of radius 10 offset inward by 12 have no offset,
        /// as a polyline circle has none: nothing is added (each was moved through its centre, the
        /// circle to radius 7, the arc to radius 2 on the far side).
        /// </summary>
        [Fact]
        public void OffsetOfACircleOrArcInwardPastItsCentreAddsNothing()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityCircle(0, 0, 5));
            Add(drw, new EntityArc(new Arc2d(new Point2d(10, 0), new Point2d(0, 10), Math.Tan(Math.PI / 8))));
            DirectDrawUtil.ZoomWindow(drw, new Extents2d(new Point2d(-20, -20), new Point2d(20, 20)));
            Run(Cmd("CommandOffset"), P(0, 0), P(0, 12), P(5, 0), P(1, 0), P(7.0711, 7.0711), P(3, 3));
            Assert.Equal(2, drw.ModelSpace.Data.Entities.Count);
        }

        /// <summary>
        /// A closed outline of (0,0)-(10,0), a half circle about (10,5) and back by (0,10), offset
        /// out by 1: 11 x 12 with the half circle of radius 6, starting at (10,-1) (it came out
        /// refitted from a polygon: the arc began at (10.069,-0.9996), the area 0.0014 short).
        /// </summary>
        [Fact]
        public void OffsetOfAnOutlineWithAnArcKeepsTheArcsEnds()
        {
            Drawing drw = NewDrawing();
            var d = new Poly2d(new Point2d(0, 0), new Point2d(10, 0), new Point2d(10, 10), new Point2d(0, 10)) { Closed = true };
            d[1].Bulge = 1;
            Add(drw, new EntityPoly(d));
            Run(Cmd("CommandOffset"), P(0, 0), P(0, 1), P(5, 0), P(5, -3));
            Poly2d p = All<EntityPoly>(drw).Last().Poly;
            Assert.Equal(132 + 18 * Math.PI, Math.Abs(p.Area), 6);
            Assert.Contains(p.Points, q => q.Bulge == 1 && q.Distance(new Point2d(10, -1)) < 1e-9);
        }

        /// <summary>
        /// A 10 x 10 square whose bottom edge bows out (bulge 0.3: radius 9.0833), offset inward
        /// by 1: one outline, its bottom the arc of radius 8.0833 from x = 1 to 9 (the corner at
        /// the outline's start was left unjoined, the moved bottom edge starting past it, and the
        /// trim added a sliver of that spur besides the refitted outline).
        /// </summary>
        [Fact]
        public void OffsetInwardJoinsTheCornerAtTheOutlinesStart()
        {
            Drawing drw = NewDrawing();
            Poly2d sq = Rect(0, 0, 10, 10);
            sq[0].Bulge = 0.3;
            Add(drw, new EntityPoly(sq));
            Run(Cmd("CommandOffset"), P(0, 0), P(0, 1), P(5, 10), P(5, 5));
            Poly2d p = All<EntityPoly>(drw).Skip(1).Single().Poly;
            Arc2d bottom = p.Arc(p.ClosestSegment(new Point2d(5, 0)));
            Assert.Equal(10 * 1.09 / 1.2 - 1, bottom.Radius, 6);
            Assert.Equal(new[] { 1.0, 9 }, new[] { bottom.Start.x, bottom.End.x }.OrderBy(x => x).Select(x => Math.Round(x, 6)));
        }

        [Fact]
        public void MultiOffsetAddsTheOffsetOutlineAndKeepsTheOriginal()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityCircle(0, 0, 5), true);
            Run(Cmd("CommandMultiOffset"), P(0, 0), P(0, 1));
            Assert.Equal(2, drw.ModelSpace.Data.Entities.Count);
            Assert.Contains(drw.ModelSpace.Data.Entities, e => Math.Abs(e.Extents.Width - 10) > 1);
        }

        [Fact]
        public void MultiOffsetWithChamferCutsTheCornersAtTheDistance()
        {
            // A 10 x 10 square grown by 1 with the Chamfer option: each corner cut square to its
            // bisector 1 from the corner, 4 x (sqrt 2 - 1)^2 off the 12 x 12 square.
            Drawing drw = NewDrawing();
            Add(drw, new EntityPoly(Rect(0, 0, 10, 10)), true);
            Run(Cmd("CommandMultiOffset"), Option(0), P(0, 0), P(0, 1));
            double area = All<EntityPoly>(drw).Max(e => Math.Abs(e.Poly.Area));
            Assert.Equal(144 - 4 * (Math.Sqrt(2) - 1) * (Math.Sqrt(2) - 1), area, 2);
        }

        [Fact]
        public void MultiCopyCopiesTheSelectionToEachPick()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityLine(0, 0, 5, 0), true);
            Run(Cmd("CommandMultiCopy"), P(0, 0), P(0, 5), P(0, 10));
            AssertLine(drw, 0, 0, 5, 0);
            AssertLine(drw, 0, 5, 5, 5);
            AssertLine(drw, 0, 10, 5, 10);
        }

        [Fact]
        public void JoinMakesOnePolylineOfTheTouchingLines()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityLine(0, 0, 5, 0), true);
            Add(drw, new EntityLine(5, 0, 5, 5), true);
            Run(Cmd("CommandJoin"), P(0, 0), P(0, 0.1));
            Assert.Empty(All<EntityLine>(drw));
            Assert.Equal(3, All<EntityPoly>(drw).Single().Poly.NodeCount);
        }

        /// <summary>
        /// A quarter ellipse (radii 10 and 5) and a line on from its end, joined with a tolerance
        /// of 0.1: one open polyline from (10,0) to (-10,5) (the ellipse's flattened edges, shorter
        /// than the tolerance, were joined as pieces of their own, each pair closed on itself).
        /// </summary>
        [Fact]
        public void JoinKeepsAnEllipticArcWithEdgesShorterThanTheToleranceInOnePiece()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityEllipse(new Ellipse2d(new Point2d(0, 0), 10, 5, 0, 0, Math.PI / 2)), true);
            Add(drw, new EntityLine(0, 5, -10, 5), true);
            Run(Cmd("CommandJoin"), P(0, 0), P(0, 0.1));
            Poly2d p = All<EntityPoly>(drw).Single().Poly;
            Assert.False(p.Closed);
            Assert.Equal(new[] { -10.0, 5, 10, 0 }, (p.Start.x < 0 ? new[] { p.Start, p.End } : new[] { p.End, p.Start }).SelectMany(q => new[] { q.x, q.y }).Select(v => Math.Round(v, 6)));
        }

        [Fact]
        public void FilletZeroExtendsTheTwoLinesToTheirCorner()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityLine(0, 0, 10, 0));
            Add(drw, new EntityLine(12, 2, 12, 10));
            Run(Cmd("CommandFilletZero"), P(5, 0), P(12, 6));
            AssertLine(drw, 0, 0, 12, 0);
        }
    
        /// <summary>
        /// Fillet zero carries the first line on to the corner from its end nearer the corner,
        /// wherever it is picked: (0,0)-(5,0) picked at (2,0) meets the half circle at (15,0) (its
        /// start was moved there, so the line turned into (15,0)-(5,0)).
        /// </summary>
        [Fact]
        public void FilletZeroCarriesTheNearerEndOfTheFirstLineToTheCorner()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityLine(0, 0, 5, 0));
            Add(drw, new EntityArc(new Arc2d(new Point2d(20, 5), new Point2d(20, -5), 1)));
            Run(Cmd("CommandFilletZero"), P(2, 0), P(16.4645, 3.5355));
            AssertLine(drw, 0, 0, 15, 0);
        }

        /// <summary>
        /// Fillet zero of two parallel lines, (0,0)-(10,0) and (0,4)-(8,4), picked near their right
        /// ends: the half circle about (10,2) joins them, the second carried on to (10,4), as with
        /// any radius (its zero radius trimmed the second line as to a corner, at the first
        /// line's end: (0,4)-(10,0), and no half circle).
        /// </summary>
        [Fact]
        public void FilletZeroCapsTwoParallelLinesWithAHalfCircle()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityLine(0, 0, 10, 0));
            Add(drw, new EntityLine(0, 4, 8, 4));
            DirectDrawUtil.ZoomWindow(drw, new Extents2d(new Point2d(-5, -5), new Point2d(15, 10)));
            Run(Cmd("CommandFilletZero"), P(9, 0), P(7, 4));
            Arc2d cap = All<EntityArc>(drw).Single().Arc;
            Assert.Equal(0, cap.Center.Distance(new Point2d(10, 2)), 6);
            Assert.Equal(2, cap.Radius, 6);
            Extents2d second = All<EntityLine>(drw).Single(l => l.Line.Start.y > 1).Extents;
            Assert.Equal(new[] { 0.0, 4, 10, 4 }, new[] { second.Left, second.Bottom, second.Right, second.Top }.Select(v => Math.Round(v, 6)));
        }

        /// <summary>
        /// The corner at the start of a closed triangle is rounded when its two edges are picked,
        /// in either order: radius 1 at the right angle takes 1 - pi/4 off the area 50 (the edges
        /// were taken as two apart, with the third between them, and refused).
        /// </summary>
        [Fact]
        public void FilletRoundsTheCornerAtTheStartOfAClosedTriangle()
        {
            foreach (bool swap in new[] { false, true })
            {
                Drawing drw = NewDrawing();
                Add(drw, new EntityPoly(new Poly2d(new Point2d(0, 0), new Point2d(10, 0), new Point2d(0, 10)) { Closed = true }));
                Run(Cmd("CommandFillet"), P(0, 0), P(0, 1), swap ? P(0, 5) : P(5, 0), swap ? P(5, 0) : P(0, 5));
                Assert.Equal(50 - (1 - Math.PI / 4), Math.Abs(All<EntityPoly>(drw).Single().Poly.Area), 6);
            }
        }

        /// <summary>
        /// Two lines are chamfered after a polyline corner in the same run, 1 from their corner
        /// (the polyline's edge count stayed with the next first pick, so the second line was
        /// refused as not the same polyline).
        /// </summary>
        [Fact]
        public void ChamferOfTwoLinesAfterAPolylineCornerInTheSameRun()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityPoly(new Poly2d(new Point2d(0, 0), new Point2d(10, 0), new Point2d(10, 10))));
            Add(drw, new EntityLine(20, 0, 28, 0));
            Add(drw, new EntityLine(30, 2, 30, 10));
            DirectDrawUtil.ZoomWindow(drw, new Extents2d(new Point2d(-10, -20), new Point2d(40, 20)));
            Run(Cmd("CommandChamfer"), P(-5, 15), P(-5, 16), K(Keys.Enter), P(5, 0), P(10, 5), P(24, 0), P(30, 6));
            AssertLine(drw, 29, 0, 30, 1);
        }

        /// <summary>
        /// A line, then the second edge of a two-edge polyline: refused, as the polyline picked
        /// first refuses the line (it was taken as its first edge: the line chamfered toward
        /// (0,0) and the polyline erased, its picked edge gone).
        /// </summary>
        [Fact]
        public void ChamferOfALineWithAnEdgeOfALongerPolylineLeavesBoth()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityLine(12, 12, 20, 20));
            Add(drw, new EntityPoly(new Poly2d(new Point2d(0, 0), new Point2d(10, 0), new Point2d(10, 8))));
            DirectDrawUtil.ZoomWindow(drw, new Extents2d(new Point2d(-5, -5), new Point2d(25, 25)));
            Run(Cmd("CommandChamfer"), P(0, 0), P(0, 1), K(Keys.Enter), P(16, 16), P(10, 4));
            AssertLine(drw, 12, 12, 20, 20);
            Assert.Equal(3, All<EntityPoly>(drw).Single().Poly.NodeCount);
        }

        /// <summary>
        /// A line extended to an edge is an edge for the next pick of the run: (12,-10)-(12,-3)
        /// reaches (0,0)-(15,0), just extended from (10,0) (the run's edges kept the erased line,
        /// which ends short of x = 12).
        /// </summary>
        [Fact]
        public void ExtendReachesALineExtendedEarlierInTheRun()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityLine(0, 0, 10, 0));
            Add(drw, new EntityLine(15, -5, 15, 5));
            Add(drw, new EntityLine(12, -10, 12, -3));
            DirectDrawUtil.ZoomWindow(drw, new Extents2d(new Point2d(-5, -15), new Point2d(20, 10)));
            Run(Cmd("CommandExtend"), P(8, 0), P(12, -4));
            AssertLine(drw, 12, -10, 12, 0);
        }

        /// <summary>
        /// A full ellipse (radii 10 and 5) trimmed at y = 3, picked on its top, keeps the rest:
        /// from (-8,3) round the bottom to (8,3) (the kept piece ran from its end parameter down
        /// to its start, so the picked top stayed and the rest went).
        /// </summary>
        [Fact]
        public void TrimOfAFullEllipseCutsAwayThePickedPiece()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityEllipse(new Ellipse2d(new Point2d(0, 0), 10, 5)));
            Add(drw, new EntityLine(-20, 3, 20, 3));
            DirectDrawUtil.ZoomWindow(drw, new Extents2d(new Point2d(-20, -20), new Point2d(20, 20)));
            Run(Cmd("CommandTrim"), P(0, 5));
            Ellipse2d rest = All<EntityEllipse>(drw).Single().Ellipse;
            Assert.True(rest.Start.IsEqualTo(new Point2d(-8, 3), 1e-6) && rest.End.IsEqualTo(new Point2d(8, 3), 1e-6));
            Assert.Equal(-5, rest.Extents.Bottom, 6);
            Assert.Equal(3, rest.Extents.Top, 6);
        }

        [Fact]
        public void SwellAddsTheOutlineAroundTheSelection()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityLine(0, 0, 10, 0));
            Run(Cmd("CommandSwell"), P(5, 0), K(Keys.Enter), P(0, 0), P(0, 1));
            Poly2d p = All<EntityPoly>(drw).Single().Poly;
            Assert.Equal(12, p.Extents.Width, 2);
        }

        /// <summary>
        /// A square whose right side is drawn as two lines overlapping from 4 to 6: the boundary
        /// is the square (the kernel's crossing of two segments on one line gave no point, the
        /// lines were not cut at the ends of their overlap and the pick found no boundary).
        /// </summary>
        [Fact]
        public void BPolyFindsTheSquareWhoseSideIsTwoOverlappingLines()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityLine(0, 0, 10, 0));
            Add(drw, new EntityLine(10, 0, 10, 6));
            Add(drw, new EntityLine(10, 4, 10, 10));
            Add(drw, new EntityLine(10, 10, 0, 10));
            Add(drw, new EntityLine(0, 10, 0, 0));
            Run(Cmd("CommandBPoly"), P(5, 5));
            Assert.Equal(100, Math.Abs(All<EntityPoly>(drw).Single().Poly.Area), 6);
        }

        [Fact]
        public void BPolyAddsTheBoundaryAroundThePick()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityLine(0, 0, 10, 0));
            Add(drw, new EntityLine(10, 0, 10, 10));
            Add(drw, new EntityLine(10, 10, 0, 10));
            Add(drw, new EntityLine(0, 10, 0, 0));
            Run(Cmd("CommandBPoly"), P(5, 5));
            Assert.Equal(100, Math.Abs(All<EntityPoly>(drw).Single().Poly.Area), 6);
        }

        /// <summary>
        /// Each pick gets its own area, though the outlines found at the earlier picks lie over
        /// the edges the later ones are found from.
        /// </summary>
        [Fact]
        public void BPolyFindsEachPickedAreaOfOverlappingSquaresInOneRun()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityPoly(new Poly2d(new Point2d(0, 0), new Point2d(10, 0), new Point2d(10, 10), new Point2d(0, 10)) { Closed = true }));
            Add(drw, new EntityPoly(new Poly2d(new Point2d(5, 5), new Point2d(15, 5), new Point2d(15, 15), new Point2d(5, 15)) { Closed = true }));
            DirectDrawUtil.ZoomWindow(drw, new Extents2d(new Point2d(-5, -5), new Point2d(20, 20)));
            Run(Cmd("CommandBPoly"), P(7, 7), P(2, 2), P(12, 12));
            var found = All<EntityPoly>(drw).Skip(2).Select(e => Math.Round(Math.Abs(e.Poly.Area), 6));
            Assert.Equal(new[] { 25.0, 75, 75 }, found);
        }

        /// <summary>
        /// A straight edge rebuilt from its fixed end stays straight: the end of an open
        /// polyline lengthened, and a line's far end carried to the corner by fillet zero.
        /// </summary>
        [Fact]
        public void LengthenAndFilletZeroMoveTheEndOfAStraightEdge()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityPoly(new Poly2d(new Point2d(0, 0), new Point2d(10, 0), new Point2d(10, 10))));
            Run(Cmd("CommandLengthen"), P(10, 9), P(3, 15));
            Poly2d p = All<EntityPoly>(drw).Single().Poly;
            Assert.Equal(25, p.Length, 6);
            Assert.Equal(15, p.End.y, 6);

            drw = NewDrawing();
            Add(drw, new EntityLine(0, 0, 10, 0));
            Add(drw, new EntityLine(12, 10, 12, 2));
            Run(Cmd("CommandFilletZero"), P(5, 0), P(12, 6));
            AssertLine(drw, 12, 10, 12, 0);
        }

        [Fact]
        public void ProjectionStretchesAcrossTheTilt()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityLine(0, 0, 10, 0));
            Run(Cmd("CommandProjection"), P(5, 0), P(0, 0), P(10, 0), P(1, Math.Sqrt(3)));
            AssertLine(drw, 0, 0, 20, 0);
            Assert.Single(All<EntityLine>(drw));
        }

        [Fact]
        public void QuickScaleFromTheMeasuredToTheTypedDistance()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityLine(0, 0, 10, 0), true);
            Run(Cmd("CommandQuickScale"), P(0, 0), P(0, 5), Type('1'), Dialog<InputStringForm>(f => f.Controls.OfType<ComboBox>().Single().Text = "10"));
            AssertLine(drw, -5, 0, 15, 0);
        }
    
        [Fact]
        public void BooleanUnitesThePickedCircles()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityCircle(0, 0, 5));
            Add(drw, new EntityCircle(6, 0, 5));
            Run(Cmd("CommandBoolean"), P(-5, 0), P(11, 0), K(Keys.Enter));
            Assert.Empty(All<EntityCircle>(drw));
            Poly2d p = All<EntityPoly>(drw).Single().Poly;
            Assert.Equal(16, p.Extents.Width, 2);
            // Its outline is the circles' four arcs (each circle's halves, cut where they cross).
            Assert.Equal(4, p.NodeCount);
            Assert.All(p.Points, n => Assert.NotEqual(0, n.Bulge));
            Assert.Equal(2 * Math.PI * 25 - (50 * Math.Acos(0.6) - 24), Math.Abs(p.Area), 1);
        }

        [Fact]
        public void UnswellGivesTheCenterLineOfTheObround()
        {
            Drawing drw = NewDrawing();
            var obround = new Poly2d();
            obround.Add(new Arc2d(new Point2d(0, -1), new Point2d(10, -1), 0));
            obround.Add(new Arc2d(new Point2d(10, -1), new Point2d(10, 1), 1));
            obround.Add(new Arc2d(new Point2d(10, 1), new Point2d(0, 1), 0));
            obround.Add(new Arc2d(new Point2d(0, 1), new Point2d(0, -1), 1));
            obround.Closed = true;
            Add(drw, new EntityPoly(obround), true);
            // Its setting's names are hidden (empty), so other commands' settings share its slot:
            // it gets the distance an earlier run leaves there.
            Type ajm = typeof(MainForm).Assembly.GetType("ad.ajm");
            Func<string, string> hidden = m => (string)ajm.GetMethod(m, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).Invoke(null, null);
            using (var cfg = new UserConfig(hidden("nlm"), false, false))
                cfg[hidden("ymg")] = 0.5;
            Run(Cmd("Commands.CommandUnswell"), P(0, 0), P(0, 2));
            Assert.Equal(2, All<EntityPoly>(drw).Count);
            Poly2d p = All<EntityPoly>(drw).Last().Poly;
            Assert.Equal(10, p.Extents.Width, 2);
            Assert.Equal(0, p.Extents.Height, 2);
        }
    
        [Fact]
        public void PocketingFillsTheSelectedOutlineWithPaths()
        {
            Drawing drw = NewDrawing();
            var square = new Poly2d(new Point2d(0, 0), new Point2d(10, 0), new Point2d(10, 10), new Point2d(0, 10)) { Closed = true };
            Add(drw, new EntityPoly(square), true);
            Run(Cmd("Pocketing.CommandPocketing"), P(0, 0), P(10, 0), P(0, 0), P(0, 1));
            Assert.True(All<EntityPoly>(drw).Count > 1);
            Assert.All(All<EntityPoly>(drw), e => Assert.True(e.Poly.Extents.Width <= 10 + 1e-6));
        }

        [Fact]
        public void PocketingAroundAnIslandRunsEveryPassHalfASpacingInside()
        {
            // Spacing 1 in 20 x 10 with the island 8..12 x 3.2..6.7: passes at y 0.5 to 9.5, from
            // x 0.5 to 19.5, those at 3.5 to 6.5 broken by the island grown by 0.5 (7.5..12.5).
            Drawing drw = NewDrawing();
            Add(drw, new EntityPoly(Rect(0, 0, 20, 10)), true);
            Add(drw, new EntityPoly(Rect(8, 3.2, 4, 3.5)), true);
            Run(Cmd("Pocketing.CommandPocketing"), P(0, 0), P(10, 0), P(0, 0), P(0, 1));
            var edges = All<EntityPoly>(drw).Skip(2).SelectMany(e => e.Poly).Where(a => a.Linear && Math.Abs(a.Start.y - a.End.y) < 1e-6).ToList();
            for (int k = 0; k < 10; k++)
                Assert.Equal(k >= 3 && k <= 6 ? 14 : 19, edges.Where(a => Math.Abs(a.Start.y - (k + 0.5)) < 1e-4).Sum(a => a.Length), 3);
        }

        /// <summary>The outline of a standard parametric shape with its default values.</summary>
        static Poly2d ShapeOutline(string name)
        {
            if (!CoreAPI.ParametricShapes.Any(s => s.Group == "STANDARD" && s.Name == name))
                CoreAPI.LoadParamParts();
            return CoreAPI.ParametricShapes.First(s => s.Group == "STANDARD" && s.Name == name).Generate().OfType<EntityPoly>().Single().Poly;
        }

        [Fact]
        public void ParametricShape032CutsItsBottomLeftCornerByAQuarterCircle()
        {
            // 200 x 150 less the corner (200,70)-(60,150) and a quarter circle of radius 40 about the origin.
            Poly2d p = ShapeOutline("032");
            Assert.Equal(200 * 150 - 140 * 80 / 2 - Math.PI * 40 * 40 / 4, Math.Abs(p.Area), 6);
            Assert.Equal(0, p.Extents.Left, 6);
        }

        [Fact]
        public void ParametricShape034RoundsItsNotchCornerAndCutsItsBottomLeftCorner()
        {
            // 200 x 150 less the notch 60 x 70, its inner corner rounded by 40, the corner at the
            // origin cut by a quarter circle of radius 50.
            Poly2d p = ShapeOutline("034");
            Assert.Equal(200 * 150 - 60 * 70 + (1 - Math.PI / 4) * 40 * 40 - Math.PI * 50 * 50 / 4, Math.Abs(p.Area), 6);
            Assert.Equal("0 0 200 150", string.Join(" ", new[] { p.Extents.Left, p.Extents.Bottom, p.Extents.Right, p.Extents.Top }.Select(v => Math.Round(v, 6))));
        }

        [Fact]
        public void ParametricShape047IsTheRingSectorOfItsAngle()
        {
            // Radii 200 and 400 over 30 degrees, moved left by 200.
            Poly2d p = ShapeOutline("047");
            Assert.Equal((400 * 400 - 200 * 200) * Math.PI / 6 / 2, Math.Abs(p.Area), 6);
            Assert.Equal(200 * Math.Cos(Math.PI / 6) - 200, p.Extents.Left, 6);
        }

        [Fact]
        public void ParametricShape039RoundsItsTipAboutTheHole()
        {
            // The tip is rounded by radius 60 about the hole's centre (60,150): up x = 0 from the
            // origin, over the top at 210.
            Poly2d p = ShapeOutline("039");
            Assert.Equal("0 0 200 210", string.Join(" ", new[] { p.Extents.Left, p.Extents.Bottom, p.Extents.Right, p.Extents.Top }.Select(v => Math.Round(v, 6))));
        }

        [Fact]
        public void ParametricShape049IsAnArchWithAnArchedHoleInside()
        {
            // 150 x 150 under a half circle over its top (radius 75, up to 225); the hole 70 x 50
            // from (40,100) under its half circle of radius 35 (up to 185).
            if (!CoreAPI.ParametricShapes.Any(s => s.Group == "STANDARD" && s.Name == "049"))
                CoreAPI.LoadParamParts();
            List<Poly2d> p = CoreAPI.ParametricShapes.First(s => s.Group == "STANDARD" && s.Name == "049").Generate().Select(e => e.ToPoly()).ToList();
            Assert.Equal(150 * 150 + Math.PI * 75 * 75 / 2, Math.Abs(p[0].Area), 6);
            Assert.Equal(225, p[0].Extents.Top, 6);
            Assert.Equal(185, p[1].Extents.Top, 6);
            Assert.True(p[0].Inside(p[1].Extents.Center));
        }

        [Fact]
        public void PuzzleCutsTheBoxIntoTheDialogsRowsAndColumns()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("Puzzle.CommandPuzzle"), Dialog<DALVEREX.DORROTRA.CAD.Puzzle.PuzzleForm>(f => { }), P(0, 0), P(30, 20));
            Assert.True(All<EntityPoly>(drw).Count > 1);
            Assert.Contains(All<EntityPoly>(drw), e => e.Poly.Closed && Math.Abs(e.Poly.Area) > 599);
        }

        [Fact]
        public void ImageStopsAtItsLicenceCheck()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandImage"));
            // Its file dialog is not reached (the licence stand-in refuses), so nothing is added.
            Assert.Empty(drw.ModelSpace.Data.Entities);
        }
    
        [Fact]
        public void RescaleImageReplacesTheImageByOneAtScreenResolution()
        {
            Drawing drw = NewDrawing();
            EntityImage image = Add(drw, new EntityImage(new System.Drawing.Bitmap(100, 50), 0, 0, 0, 1, 1), true);
            DirectDrawUtil.ZoomWindow(drw, new Extents2d(new Point2d(-10, -10), new Point2d(110, 60)));
            Run(Cmd("CommandRescaleImage"));
            EntityImage rescaled = All<EntityImage>(drw).Single();
            Assert.NotSame(image, rescaled);
            Assert.Equal(0, rescaled.Extents.Left, 6);
        }

        [Fact]
        public void PolylineEditorOpensItsWindowForThePickedPolyline()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityPoly(new Poly2d(new Point2d(0, 0), new Point2d(10, 0), new Point2d(10, 10))));
            bool shown = false;
            Run(Cmd("CommandPolylineEditor"), P(5, 0), () => shown = Application.OpenForms.OfType<PolylineEditorForm>().Any(f => f.Visible));
            Assert.True(shown);
            Assert.Empty(Application.OpenForms.OfType<PolylineEditorForm>());
        }

        [Fact]
        public void PolylineEditorAsksForThePolylineWhenTwoAreSelected()
        {
            // Two polylines selected: the editor is not for the first of them but for the one then picked.
            Drawing drw = NewDrawing();
            Add(drw, new EntityPoly(new Poly2d(new Point2d(0, 0), new Point2d(10, 0), new Point2d(10, 10))), true);
            EntityPoly picked = Add(drw, new EntityPoly(new Poly2d(new Point2d(0, 50), new Point2d(10, 50), new Point2d(10, 60))), true);
            Entity edited = null;
            Run(Cmd("CommandPolylineEditor"), P(5, 50), () =>
            {
                PolylineEditorForm form = Application.OpenForms.OfType<PolylineEditorForm>().FirstOrDefault(f => f.Visible);
                edited = form == null ? null : Get<LinkListNode<Entity>>(form, "node").Data;
                return form != null;
            });
            Assert.Same(picked, edited);
        }

        [Fact]
        public void HeightFieldStopsAtItsLicenceCheck()
        {
            Drawing drw = NewDrawing();
            // Its window is not reached (the licence stand-in refuses); an unanswered window would block here.
            Run(Cmd("Commands.CommandHeightField"));
            Assert.Empty(Application.OpenForms.OfType<HeightFieldForm>());
        }

        /// <summary>
        /// A smart horizontal dimension of the line (0,0)-(200,0.5) picked at y = 22.5 snaps its line
        /// 22 from the nearer end, so it stays at 22.5 (the far end's line was taken, as the cursor
        /// is nearer the far end along the edge, and the dimension snapped to 22 from it).
        /// </summary>
        [Fact]
        public void SmartDimensionSnapsFromTheNearerEndOfTheLine()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityLine(0, 0, 200, 0.5));
            DirectDrawUtil.ZoomWindow(drw, new Extents2d(new Point2d(-10, -60), new Point2d(210, 60)));
            Run(Cmd("CommandSmartDimension"), P(100, 0.25), P(1, 22.5));
            var grips = new List<Grip>();
            All<EntityDimLinear>(drw).Single().GetGripPoints(grips);
            Assert.Equal(22.5, grips[3].y, 6);
        }

        [Fact]
        public void SmartDimensionOfThePickedLine()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityLine(0, 0, 10, 0));
            // Zoomed in, so the pick at the middle snaps to the line rather than to an end point.
            DirectDrawUtil.ZoomWindow(drw, new Extents2d(new Point2d(-1, -5), new Point2d(11, 5)));
            Run(Cmd("CommandSmartDimension"), P(5, 0), P(5, 3));
            Assert.Single(All<EntityDimLinear>(drw));
        }
    
        [Fact]
        public void CircleByTwoPointsFromItsFirstOption()
        {
            // The input's first option is the two-point circle.
            Drawing drw = NewDrawing();
            Run(Cmd("CommandCircle"), Option(0), P(0, 0), P(10, 0));
            Circle2d c = All<EntityCircle>(drw).Single().Circle;
            Assert.Equal(5, c.Radius, 6);
            Assert.Equal(5, c.Center.x, 6);
        }

        [Fact]
        public void CircleTangentToThreeCirclesPickedOnTheirOuterSidesGoesRoundThem()
        {
            // Each pick with the tangent snap (its option's id is a hidden string: the input's snap
            // mode set as the option sets it). The circle round all three touches each from inside:
            // centre (5.5575,2.4531), radius 7.0748 (the kernel gave only the one between them, 4.0748).
            Drawing drw = NewDrawing();
            Run(Registered("DALVEREX.DORROTRA.CommandZoomWindow"), P(-20, -20), P(30, 30));
            Add(drw, new EntityCircle(new Circle2d(0, 0, 1)));
            Add(drw, new EntityCircle(new Circle2d(10, 0, 2)));
            Add(drw, new EntityCircle(new Circle2d(5, 8, 1.5)));
            Func<bool> Tan() => Later(() =>
            {
                EventSink sink = Program.MainForm.ActiveEventSink;
                if (sink == null || sink.GetType().Name == "InputRoot") return false;
                const System.Reflection.BindingFlags all = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                typeof(InputPoint).GetField("snaptype", all).SetValue(sink, ObjectSnapType.Tangent);
                var mode = typeof(InputPoint).GetField("autosnapon", all);
                mode.SetValue(sink, Enum.ToObject(mode.FieldType, 1));
                return true;
            });
            Run(Cmd("CommandCircle3P"), Tan(), P(-1, 0.05), Tan(), P(12, 0.05), Tan(), P(5.05, 9.5));
            Circle2d c = All<EntityCircle>(drw).Last().Circle;
            Assert.Equal(7.0748, c.Radius, 4);
            Assert.Equal(c.Radius - 2, c.Center.Distance(new Point2d(10, 0)), 6);
        }

        [Fact]
        public void QuickSelectByPartNameTakesOnlyThatPart()
        {
            // Its quick filter (option 7) with a part name, then all (option 2): the filter compared
            // the type name, stripped of "Entity", with "EntityPart", so every part passed.
            Drawing drw = NewCamDrawing();
            Cam2d2.CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "A");
            Cam2d2.CamAPI.CreatePart(Rect(150, 0, 100, 50), 1, "B");
            Run(Cmd("CommandErase"), Option(7), Dialog<QSelectForm>(f => { Get<CheckBox>(f, "usepartname").Checked = true; Get<TextBox>(f, "partname").Text = "A"; }),
                Option(2), K(Keys.Enter));
            Assert.Equal("B", All<Cam2d2.EntityPart>(drw).Single().ToString());
        }

        [Fact]
        public void CancelledOrEmptyInputLeavesNothing()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandPolyline"), P(0, 0));
            Run(Cmd("CommandCircle"), P(0, 0));
            Run(Cmd("CommandText"), P(0, 0), P(0, 3), K(Keys.Enter));
            Run(Cmd("CommandRectangle"), P(0, 0));
            Assert.Empty(drw.ModelSpace.Data.Entities);
        }

        [Fact]
        public void RectangleDefaultKeyTakesTheOriginAsFirstCorner()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandRectangle"), K(Keys.Enter), P(4, 3));
            Poly2d p = All<EntityPoly>(drw).Single().Poly;
            Assert.Equal(0, p.Extents.Left, 6);
            Assert.Equal(12, Math.Abs(p.Area), 6);
        }

        [Fact]
        public void PerpendicularSnapOnAnEllipticArcTakesTheFootOnItsEllipse()
        {
            // No foot from (0,-200) lies on the arc itself; as for an arc's circle, the snap takes
            // the nearer one on the whole ellipse (it threw on the empty list before).
            Drawing drw = NewDrawing();
            Add(drw, new EntityEllipse(new Ellipse2d(new Point2d(0, 0), 60, 30, 0, 0.3, 1.2)));
            SystemVariables sv = CoreAPI.SystemVariables;
            ObjectSnapType mode = sv.DefaultSnapMode;
            bool running = sv.RunningObjectSnap;
            sv.DefaultSnapMode = ObjectSnapType.Perpendicular;
            sv.RunningObjectSnap = true;
            try { Run(Cmd("CommandLine"), P(0, -200), P(33.9, 24.75)); }
            finally { sv.DefaultSnapMode = mode; sv.RunningObjectSnap = running; }
            Line2d l = All<EntityLine>(drw).Single().Line;
            Assert.Equal(0, l.End.x, 6);
            Assert.Equal(30, l.End.y, 6);
        }

        /// <summary>
        /// The Arc option turns the next edge into an arc leaving the last edge along it: from
        /// (10,0) going along x to (10,10), a half circle about (10,5); Line goes back to straight.
        /// </summary>
        [Fact]
        public void PolylineArcOptionMakesTheNextEdgeATangentArc()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandPolyline"), P(0, 0), P(10, 0), Option(0), P(10, 10), Option(0), P(0, 10), K(Keys.Enter));
            Poly2d p = All<EntityPoly>(drw).Single().Poly;
            Assert.Equal(new[] { 0.0, 1, 0 }, p.Points.Take(3).Select(n => Math.Round(n.Bulge, 6)));
            Assert.Equal(15, p.Extents.Right, 6);
        }

        [Fact]
        public void LineCloseOptionDrawsBackToTheFirstPoint()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandLine"), P(0, 0), P(10, 0), P(10, 10), Option(0));
            Assert.Equal(3, All<EntityLine>(drw).Count);
            AssertLine(drw, 10, 10, 0, 0);
        }

        /// <summary>
        /// Circumscribed (the option), the corners lie on the picked circle: a square of radius 5
        /// has its corner at (5,0) and the area 50 (inscribed it would be 100).
        /// </summary>
        [Fact]
        public void PolygonCircumscribedOptionPutsTheCornersOnThePickedCircle()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandNGon"), Type('4'), Typed(), P(0, 0), Option(0), P(5, 0));
            Poly2d p = All<EntityPoly>(drw).Single().Poly;
            Assert.Equal(50, Math.Abs(p.Area), 6);
            Assert.Equal(5, p.Extents.Right, 6);
        }

        /// <summary>
        /// The prompt's options are the command bar's buttons: the polygon's Circumscribed clicked
        /// there puts the corners on the picked circle, as the option does (area 50, not 100).
        /// </summary>
        [Fact]
        public void PolygonOptionClickedOnTheCommandBar()
        {
            Drawing drw = NewDrawing();
            Func<bool> bar = Later(() =>
            {
                Get<ToolStrip>(Program.MainForm, "toolStrip1").Items.OfType<ToolStripButton>().FirstOrDefault(b => (b.Tag as CmdOption)?.ID == "35894")?.PerformClick();
                return true;
            });
            Run(Cmd("CommandNGon"), Type('4'), Typed(), P(0, 0), bar, P(5, 0));
            Assert.Equal(50, Math.Abs(All<EntityPoly>(drw).Single().Poly.Area), 6);
        }

        [Fact]
        public void EllipseCenterOptionTakesTheFirstPickAsItsCentre()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandEllipse"), Option(0), P(1, 1), P(5, 1), P(1, 3));
            Ellipse2d e = All<EntityEllipse>(drw).Single().Ellipse;
            Assert.Equal(0, e.Center.Distance(new Point2d(1, 1)), 6);
            Assert.Equal(4, e.MajorRadius, 6);
            Assert.Equal(2, e.MinorRadius, 6);
        }

        /// <summary>
        /// A small ellipse zoomed to fill the view is drawn smooth: every point of it is within 2
        /// pixels of the line in the dumped picture (it was flattened to a world tolerance, 1/16
        /// drawing unit, so its chords fell far inside).
        /// </summary>
        [Fact]
        public void EllipseIsDrawnSmoothAtAnyZoom()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandEllipse"), P(-1, 0), P(1, 0), P(0, 0.5));
            var area = new Extents2d(-1.2, -0.8, 1.2, 0.8);
            DirectDrawUtil.ZoomWindow(drw, area);
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "caddraw-ellipse.png");
            Assert.True(DumpImage2Form.SaveToFile(area, file));
            using (var img = new System.Drawing.Bitmap(file))
            {
                double s = Math.Min(img.Width / area.Width, img.Height / area.Height);
                Func<int, int, bool> lit = (x, y) => x >= 0 && y >= 0 && x < img.Width && y < img.Height && img.GetPixel(x, y).GetBrightness() > 0.7;
                for (int k = 0; k < 72; k++)
                {
                    double t = k * Math.PI / 36;
                    int px = (int)Math.Round(img.Width / 2.0 + Math.Cos(t) * s), py = (int)Math.Round(img.Height / 2.0 - 0.5 * Math.Sin(t) * s);
                    Assert.True(Enumerable.Range(-2, 5).Any(dx => Enumerable.Range(-2, 5).Any(dy => lit(px + dx, py + dy))), "no line near " + px + "," + py);
                }
            }
            System.IO.File.Delete(file);
        }

        /// <summary>
        /// The Diameter option takes the picked distance as the diameter: 10 gives radius 5. The
        /// mode is kept for the next circle (in the user's settings), so it is set back after.
        /// </summary>
        [Fact]
        public void CircleDiameterOptionTakesThePickedDistanceAsTheDiameter()
        {
            using (var cfg = new UserConfig("commands"))
                cfg["circlesr"] = true;
            try
            {
                Drawing drw = NewDrawing();
                Run(Cmd("CommandCircle"), P(0, 0), Option(0), P(10, 0));
                Assert.Equal(5, All<EntityCircle>(drw).Single().Circle.Radius, 6);
            }
            finally
            {
                using (var cfg = new UserConfig("commands"))
                    cfg["circlesr"] = true;
            }
        }

        [Fact]
        public void TextReturnStartsTheNextLineOneLineSpacingBelow()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandText"), P(0, 0), P(0, 3), Type('A'), K(Keys.Enter), Type('B'), K(Keys.Enter), K(Keys.Enter));
            var texts = All<EntityText>(drw);
            Assert.Equal(new[] { "A", "B" }, texts.Select(t => t.Text));
            Assert.Equal(0, texts[1].BasePoint.x, 6);
            Assert.Equal(-texts[0].GetLineSpacing() * 3, texts[1].BasePoint.y, 6);
        }

        /// <summary>Undo takes the last pick back; Close ends the spline closed.</summary>
        [Fact]
        public void SplineUndoAndCloseOptions()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandBezier"), P(0, 0), P(10, 0), P(10, 10), Option(1), P(20, 10), Option(0));
            EntitySpline sp = All<EntitySpline>(drw).Single();
            Assert.True(sp.Closed);
            Assert.Equal(new[] { 0.0, 10, 20 }, sp.nodes.Select(n => n.pos.x));
        }

        static Func<bool> HatchDialog(string button, int style = -1, double spacing = -1) => Dialog<HatchForm>(f =>
        {
            if (style >= 0) Get<ComboBox>(f, "comboBox1").SelectedIndex = style;
            if (spacing > 0) f.Distance.Value = spacing;
            Click(f, button);
        });

        /// <summary>
        /// Cross style, the spacing picked by the dialog's Distance step, the area found around a
        /// picked point inside the square: one cross hatch of the square at spacing 2.
        /// </summary>
        [Fact]
        public void HatchCrossOfTheAreaAroundThePickAtThePickedSpacing()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityPoly(Rect(0, 0, 10, 10)));
            Run(Cmd("CommandHatch"), HatchDialog("DistanceButton_Click", 1), P(0, 0), P(0, 2), HatchDialog("button4_Click"), P(5, 5), K(Keys.Escape), HatchDialog("button1_Click"));
            EntityHatch h = All<EntityHatch>(drw).Single();
            Assert.Equal(HatchStyle.Cross, h.style);
            Assert.Equal(2, h.spacing, 6);
            Assert.Equal(10, h.Extents.Width, 6);
        }

        [Fact]
        public void HatchOfTheSelectedCircle()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityCircle(0, 0, 5));
            Run(Cmd("CommandHatch"), HatchDialog("button3_Click", 0), P(5, 0), K(Keys.Enter), HatchDialog("button1_Click"));
            Assert.Equal(10, All<EntityHatch>(drw).Single().Extents.Width, 2);
        }

        /// <summary>A double click on a hatch opens its dialog; its OK puts the new settings in the drawing's hatch.</summary>
        [Fact]
        public void HatchDoubleClickedTakesTheDialogsSettings()
        {
            Drawing drw = NewDrawing();
            LinkListNode<Entity> node = CoreAPI.AddEntity(drw, new EntityHatch(new Region2d(Rect(0, 0, 10, 10)), HatchStyle.Diagonal, 0, 1, new Point2d(5, 5)));
            typeof(CommandDoubleClick).GetField("doubleclicked_entity", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, node);
            Run(Registered("DALVEREX.DORROTRA.CommandDoubleClick"), HatchDialog("button1_Click", 1, 2.5));
            EntityHatch h = All<EntityHatch>(drw).Single();
            Assert.Equal(HatchStyle.Cross, h.style);
            Assert.Equal(2.5, h.spacing, 6);
        }

        /// <summary>
        /// The default key at the first point picks an edge to measure: the line (0,0)-(10,10)
        /// measured from above is 10 across (the key cancelled the command).
        /// </summary>
        [Fact]
        public void DimLinearDefaultKeyMeasuresThePickedEdge()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityLine(0, 0, 10, 10));
            Run(Cmd("CommandDimLinear"), K(Keys.Enter), P(5, 5), P(5, 20));
            Assert.Equal("10.000", All<EntityDimLinear>(drw).Single().ComputeFinalText(EntityDim.GetScaledDimSettings(drw)));
        }

        /// <summary>
        /// The default key at the first point picks the object the leader points at: it starts on
        /// the circle, on the way to its text at (10,10) (the key cancelled the command).
        /// </summary>
        [Fact]
        public void DimLeaderDefaultKeyStartsOnThePickedCircle()
        {
            Drawing drw = NewDrawing();
            Add(drw, new EntityCircle(0, 0, 5));
            Run(Cmd("CommandDimLeader"), Dialog<InputStringForm>(f => f.Controls.OfType<ComboBox>().Single().Text = "A1"), K(Keys.Enter), P(5, 0), P(10, 10));
            Extents2d e = All<EntityDimLeader>(drw).Single().Extents;
            Assert.Equal(5 / Math.Sqrt(2), e.Left, 6);
            Assert.Equal(5 / Math.Sqrt(2), e.Bottom, 6);
        }

        /// <summary>
        /// The running snaps (the preferences' snap modes) take a pick near an entity to its
        /// end, middle, centre, crossing, tangent point (from the last point) or nearest point.
        /// </summary>
        [Fact]
        public void RunningSnapsTakeThePickToTheSnappedPoint()
        {
            Drawing drw = NewDrawing();
            Run(Registered("DALVEREX.DORROTRA.CommandZoomWindow"), P(-20, -20), P(80, 80));
            Add(drw, new EntityLine(0, 0, 10, 0));
            Add(drw, new EntityLine(0, 20, 10, 10));
            Add(drw, new EntityLine(0, 10, 10, 20));
            Add(drw, new EntityCircle(new Circle2d(50, 0, 10)));
            SystemVariables sv = CoreAPI.SystemVariables;
            ObjectSnapType mode = sv.DefaultSnapMode;
            bool running = sv.RunningObjectSnap;
            Func<ObjectSnapType, double, double, string> snapped = (m, x, y) =>
            {
                sv.DefaultSnapMode = m;
                Run(Cmd("CommandPoint"), P(x, y));
                Point2d pt = All<EntityPoint>(drw).Last().Point;
                return Math.Round(pt.x, 4) + "," + Math.Round(pt.y, 4);
            };
            sv.RunningObjectSnap = true;
            try
            {
                Assert.Equal("10,0", snapped(ObjectSnapType.EndPoint, 9.5, 0.1));
                Assert.Equal("5,0", snapped(ObjectSnapType.MidPoint, 4.5, 0.1));
                Assert.Equal("3.3,0", snapped(ObjectSnapType.Nearest, 3.3, 0.1));
                Assert.Equal("5,15", snapped(ObjectSnapType.Intersection, 5.1, 15));
                Assert.Equal("50,0", snapped(ObjectSnapType.Center, 60.1, 0));
                Assert.Equal("80,0", snapped(ObjectSnapType.Point, 80, 0));
                // From (80,0), 30 from the centre: the tangent point is 10*10/30 = 3.333 along
                // and 10*sqrt(800)/30 = 9.428 up.
                Assert.Equal("53.3333,9.4281", snapped(ObjectSnapType.Tangent, 53, 9.6));
            }
            finally { sv.DefaultSnapMode = mode; sv.RunningObjectSnap = running; }
        }

        [Fact]
        public void OrthoTurnsTheLineToTheNearestStepAngle()
        {
            Drawing drw = NewDrawing();
            SystemVariables sv = CoreAPI.SystemVariables;
            bool on = sv.AnchorOn;
            double step = sv.AnchorStepAngle;
            sv.AnchorOn = true;
            sv.AnchorStepAngle = Math.PI / 4;
            try { Run(Cmd("CommandLine"), P(0, 0), P(10, 9)); }
            finally { sv.AnchorOn = on; sv.AnchorStepAngle = step; }
            Line2d l = All<EntityLine>(drw).Single().Line;
            Assert.Equal(9.5, l.End.x, 6);
            Assert.Equal(9.5, l.End.y, 6);
        }
    }
}
