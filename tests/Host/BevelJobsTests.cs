using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Cam2d2.Bev5xV2;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// The 5-axis bevel editor as Command3D5XV2.Apply opens it (just behind its licence check and
    /// without its modal ShowDialog loop: the form is made, not shown), its jobs run by name through
    /// RunCommand as its toolbar runs them. The editor reads its own input (the viewport's mouse, the
    /// window's keys, the active Event3d5x), so the steps here go to that input, not InputDriver's.
    /// </summary>
    [Collection("Program")]
    public class BevelJobsTests
    {
        const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;

        /// <param name="make">The editor made as its command makes it (default: empty, as Command3D5XV2 opens it with nothing selected).</param>
        internal static B3D5XV2Form OpenEditor(Func<B3D5XV2Form> make = null)
        {
            // The editor's settings sit under hidden (here empty) keys: it starts from a fresh
            // user's settings, as on a first start.
            ProgramFixture.FreshSettings();
            // A drawing with a machine and material, as Command3D5XV2.Apply requires before it opens
            // the editor.
            DALVEREX.DORROTRA.Program.MainForm.GetUserCommand("873639c9-3772-4fc5-8f34-49c12dff789b").Execute();
            Cam2d2.CamAPI.Variables.Mac2 = new Cam2d2.Machine2();
            Cam2d2.CamAPI.Variables.Mat2 = new Cam2d2.Material2();
            // The X pointer (first in the screen's middle, over the viewport) kept off it: the moves
            // X sends as windows show and hide reach the active input, and one that came after a
            // Pick's click moved the picked point under the pointer.
            Cursor.Position = System.Drawing.Point.Empty;
            var frm = make?.Invoke() ?? new B3D5XV2Form("", null, null);
            frm.Show();
            Application.DoEvents();
            // The perspective view (a user setting): the stand-in's orthographic camera casts every
            // pick ray from one eye point, so only this view puts a pick under the mouse.
            var cam = frm.viewportLayout1.ActiveViewport.Camera;
            cam.ProjectionMode = devDept.Eyeshot.projectionType.Perspective;
            // The view turned as a user turns it (30 degrees about Z, tilted 60 degrees), so picks
            // both on the XY plane and along Z reach distinct points.
            cam.Rotation = new Quaternion(Vector3D.AxisZ, 30) * new Quaternion(Vector3D.AxisX, 60);
            cam.ZoomFactor = 20;
            return frm;
        }

        internal static System.Collections.IDictionary Commands(B3D5XV2Form frm) => (System.Collections.IDictionary)typeof(B3D5XV2Form)
            .GetField("Commands", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(frm);

        /// <summary>Runs the command from the table as RunCommand does, with no step around it.</summary>
        internal static void Invoke(B3D5XV2Form frm, string name) => ((Delegate)Commands(frm)[name]).DynamicInvoke();

        /// <summary>
        /// Runs the command by name as the toolbar does, giving each step from the message loop the
        /// command's input pumps once it waits; then Escape ends what still waits.
        /// </summary>
        internal static void Run(B3D5XV2Form frm, string name, params Func<bool>[] steps)
        {
            var queue = new Queue<Func<bool>>(steps);
            var before = Application.OpenForms.Cast<Form>().ToList();
            var timer = new Timer { Interval = 20 };
            timer.Tick += delegate
            {
                if (queue.Count > 0) { if (queue.Peek()()) queue.Dequeue(); }
                else if (!Key(Keys.Escape)()) InputDriver.Key(Keys.Escape)();
                // Once the steps are given, a dialog the command still shows is cancelled.
                if (queue.Count == 0)
                    foreach (Form f in Application.OpenForms.Cast<Form>().Except(before).Where(f => f.Modal).ToList())
                        f.DialogResult = DialogResult.Cancel;
            };
            timer.Start();
            try { frm.RunCommand(name); }
            finally { timer.Dispose(); }
            Assert.Empty(queue);
        }

        /// <summary>An input waits (one DoEvents may run several ticks, so an ended one is skipped).</summary>
        internal static bool Waiting => Bev5xViewport.ActiveEvent != null && !(bool)typeof(Event3d5x).GetField("done", Any).GetValue(Bev5xViewport.ActiveEvent);

        /// <summary>The mouse moved onto the viewport where the world point shows, and clicked there.</summary>
        internal static Func<bool> Pick(double x, double y, double z = 0) => () =>
        {
            if (!Waiting) return false;
            Bev5xViewport vp = BevAPI.Viewport;
            Point3D s = vp.WorldToScreen(new Point3D(x, y, z));
            int sx = (int)Math.Round(s.X), sy = (int)Math.Round(vp.Height - s.Y);
            typeof(Control).GetMethod("OnMouseMove", Any).Invoke(vp, new object[] { new MouseEventArgs(MouseButtons.None, 0, sx, sy, 0) });
            vp.Refresh();
            typeof(Control).GetMethod("OnMouseDown", Any).Invoke(vp, new object[] { new MouseEventArgs(MouseButtons.Left, 1, sx, sy, 0) });
            return true;
        };

        /// <summary>A key pressed in the editor window.</summary>
        internal static Func<bool> Key(Keys key) => () =>
        {
            if (!Waiting) return false;
            typeof(B3D5XV2Form).GetMethod("Form1_KeyDown", Any).Invoke(BevAPI.MainForm, new object[] { BevAPI.MainForm, new KeyEventArgs(key) });
            return true;
        };

        /// <summary>A character typed to the host's number input (the program's command line).</summary>
        internal static Func<bool> Typed(char c) => () =>
        {
            var sink = DALVEREX.DORROTRA.Program.MainForm.ActiveEventSink;
            if (sink == null || sink.GetType().Name != "InputNumber") return false;
            // Posted, so the numeric entry window it opens runs from the input's loop, not inside this tick.
            BevAPI.MainForm.BeginInvoke(new Action(() => sink.OnKeyPress(c)));
            return true;
        };

        /// <summary>Once a dialog of type T is open: fills it and ends it with its result.</summary>
        internal static Func<bool> Dialog<T>(Action<T> fill, DialogResult result = DialogResult.OK) where T : Form => () =>
        {
            T form = Application.OpenForms.OfType<T>().FirstOrDefault();
            if (form == null) return false;
            fill(form);
            form.DialogResult = result;
            return true;
        };

        /// <summary>Once a window of type T is open (a modeless one the command waits on): does the user's part in it.</summary>
        internal static Func<bool> Window<T>(Action<T> act) where T : Form => () =>
        {
            T form = Application.OpenForms.OfType<T>().FirstOrDefault();
            if (form == null) return false;
            act(form);
            return true;
        };

        internal static object Field(object o, string name) => o.GetType().GetField(name, Any).GetValue(o);

        internal static void Click(Form f, string button) => ((Button)Field(f, button)).PerformClick();

        /// <summary>Selection by the select-all key, then accepted.</summary>
        internal static readonly Func<bool>[] SelectAll = { Key(Keys.A | Keys.Control), Key(Keys.Return) };

        internal static Func<bool>[] Steps(params object[] steps) => steps.SelectMany(o => o as Func<bool>[] ?? new[] { (Func<bool>)o }).ToArray();

        internal static List<T> All<T>() where T : Entity => BevAPI.Viewport.Entities.OfType<T>().ToList();

        internal static Line AddLine(double x1, double y1, double x2, double y2, double z = 0)
        {
            var l = new Line(x1, y1, z, x2, y2, z);
            BevAPI.Viewport.Add(l, System.Drawing.Color.Red);
            return l;
        }

        [Fact]
        public void OpeningTheEditorRegistersItsCommands()
        {
            using (var frm = OpenEditor())
            {
                var commands = Commands(frm);
                foreach (string name in new[] { "New", "Save", "Undo", "Redo", "Line", "PrimBox", "ToolPath", "Extrude", "Text" })
                    Assert.True(commands.Contains(name), name);
                Assert.Same(frm, BevAPI.MainForm);
            }
        }

        [Fact]
        public void NewEmptiesTheModel()
        {
            using (var frm = OpenEditor())
            {
                AddLine(0, 0, 10, 0);
                frm.viewportLayout1.FlagSaved();
                Run(frm, "New");
                Assert.Empty(frm.viewportLayout1.Entities);
                Assert.Equal("", BevAPI.FileName);
            }
        }

        /// <summary>The XY plane made the sketch plane by the Sketch job (its plane options all mean XY here).</summary>
        internal static void SketchXY(B3D5XV2Form frm) => Run(frm, "Sketch", Key(Keys.X));

        [Fact]
        public void SketchSetsThePlaneAndEndsIt()
        {
            using (var frm = OpenEditor())
            {
                SketchXY(frm);
                Assert.Equal(1, Math.Abs(frm.viewportLayout1.SketchPlane.AxisZ.Z), 1);
                Run(frm, "Sketch");
                Assert.Null(frm.viewportLayout1.SketchPlane);
            }
        }

        [Fact]
        public void LineJoinsThePickedPoints()
        {
            using (var frm = OpenEditor())
            {
                SketchXY(frm);
                Run(frm, "Line", Pick(0, 0), Pick(40, 0), Pick(40, 30));
                var lines = All<Line>();
                Assert.Equal(2, lines.Count);
                Assert.Equal(40, lines[0].EndPoint.X, 1);
                Assert.Equal(30, lines[1].EndPoint.Y, 1);
            }
        }

        [Fact]
        public void UndoTakesBackTheLastCommandAndRedoBringsItBack()
        {
            using (var frm = OpenEditor())
            {
                Run(frm, "Line", Pick(0, 0), Pick(40, 0));
                Run(frm, "Undo");
                Assert.Empty(All<Line>());
                // RunCommand leaves Undo/Redo out of the history by their hidden (here empty)
                // names, so it records the undone state as a new step; Redo is run from the table.
                Run(frm, "Line", Pick(0, 0), Pick(40, 0));
                Invoke(frm, "Undo");
                Assert.Empty(All<Line>());
                Invoke(frm, "Redo");
                Assert.Single(All<Line>());
            }
        }
    
        [Fact]
        public void ArcPassesThroughThreePicks()
        {
            using (var frm = OpenEditor())
            {
                SketchXY(frm);
                Run(frm, "Arc", Pick(10, 0), Pick(0, 10), Pick(-10, 0));
                Arc a = Assert.Single(All<Arc>());
                Assert.Equal(10, a.Radius, 1);
            }
        }

        [Fact]
        public void CircleOnTheSketchPlaneTakesCenterAndRadius()
        {
            using (var frm = OpenEditor())
            {
                SketchXY(frm);
                Run(frm, "CircleCR", Pick(5, 5), Pick(5, 12));
                Circle c = Assert.Single(All<Circle>());
                Assert.Equal(7, c.Radius, 1);
                Assert.Equal(5, c.Center.X, 1);
            }
        }

        [Fact]
        public void RectangleSpansTheTwoCorners()
        {
            using (var frm = OpenEditor())
            {
                Run(frm, "Rectangle", Key(Keys.X), Pick(0, 0), Pick(30, 20));
                LinearPath r = Assert.Single(All<LinearPath>());
                Assert.Equal(100, r.Length(), 1);
                Assert.Null(frm.viewportLayout1.SketchPlane);
            }
        }

        [Fact]
        public void PolylineJoinsThePicksInOneEntity()
        {
            using (var frm = OpenEditor())
            {
                SketchXY(frm);
                Run(frm, "Polyline", Pick(0, 0), Pick(10, 0), Pick(10, 10), Key(Keys.Return));
                var e = Assert.Single(frm.viewportLayout1.Entities);
                Assert.Equal(20, ((ICurve)e).Length(), 1);
            }
        }

        [Fact]
        public void SplineRunsThroughThePicks()
        {
            using (var frm = OpenEditor())
            {
                SketchXY(frm);
                Run(frm, "Spline", Pick(0, 0), Pick(10, 5), Pick(20, 0), Key(Keys.Return));
                Curve c = Assert.Single(All<Curve>());
                Assert.Equal(20, c.EndPoint.X, 1);
            }
        }

        [Fact]
        public void IdShowsThePickedPoint()
        {
            using (var frm = OpenEditor())
            {
                SketchXY(frm);
                Run(frm, "Id", Pick(12, 7));
                var info = (Control)typeof(B3D5XV2Form).GetField("Info", Any).GetValue(frm);
                Assert.Equal(12, double.Parse(info.Text.Split(',')[0], System.Globalization.CultureInfo.InvariantCulture), 1);
            }
        }

        [Fact]
        public void ZeroPointAndProbePointTakeThePick()
        {
            using (var frm = OpenEditor())
            {
                SketchXY(frm);
                Run(frm, "ZeroPoint", Pick(3, 4));
                Assert.Equal(3, frm.viewportLayout1.ZeroPoint.X, 1);
                Run(frm, "ProbePoint", Pick(6, 8));
                Assert.Equal(8, frm.viewportLayout1.ProbePoint.Y, 1);
            }
        }

        [Fact]
        public void BoxExtrudesTheRectangleToThePickedHeight()
        {
            using (var frm = OpenEditor())
            {
                Run(frm, "PrimBox", Pick(0, 0), Pick(10, 20), Pick(0, 0, 5));
                Brep b = Assert.Single(All<Brep>());
                Assert.Equal(5, Math.Abs(b.BoxMax.Z - b.BoxMin.Z), 1);
                Assert.Equal(20, b.BoxMax.Y - b.BoxMin.Y, 1);
            }
        }

        [Fact]
        public void SphereTakesCenterAndRadius()
        {
            using (var frm = OpenEditor())
            {
                SketchXY(frm);
                Run(frm, "PrimSphere", Pick(0, 0), Pick(8, 0));
                Brep b = Assert.Single(All<Brep>());
                Assert.Equal(16, b.BoxMax.X - b.BoxMin.X, 1);
            }
        }

        [Fact]
        public void CylinderTakesCenterRadiusAndHeight()
        {
            using (var frm = OpenEditor())
            {
                Run(frm, "PrimCylinder", Pick(0, 0), Pick(5, 0), Pick(0, 0, 12));
                Brep b = Assert.Single(All<Brep>());
                Assert.Equal(12, Math.Abs(b.BoxMax.Z - b.BoxMin.Z), 1);
                Assert.Equal(10, b.BoxMax.X - b.BoxMin.X, 1);
            }
        }
    
        [Fact]
        public void MoveShiftsTheSelectionByTheTwoPicks()
        {
            using (var frm = OpenEditor())
            {
                SketchXY(frm);
                Line l = AddLine(0, 0, 10, 0);
                Run(frm, "Move", Steps(SelectAll, Pick(0, 0), Pick(5, 5)));
                Assert.Equal(5, Assert.Single(All<Line>()).StartPoint.Y, 1);
            }
        }

        [Fact]
        public void CopyPlacesACopyAtEachPick()
        {
            using (var frm = OpenEditor())
            {
                SketchXY(frm);
                AddLine(0, 0, 10, 0);
                Run(frm, "Copy", Steps(SelectAll, Pick(0, 0), Pick(0, 5), Pick(0, 10)));
                Assert.Equal(new[] { 0.0, 5, 10 }, All<Line>().Select(l => Math.Round(l.StartPoint.Y)).OrderBy(y => y));
            }
        }

        [Fact]
        public void DeleteRemovesTheSelection()
        {
            using (var frm = OpenEditor())
            {
                AddLine(0, 0, 10, 0);
                AddLine(0, 5, 10, 5);
                Run(frm, "Delete", SelectAll);
                Assert.Empty(frm.viewportLayout1.Entities);
            }
        }

        [Fact]
        public void RotateTurnsTheSelectionAboutTheSketchNormal()
        {
            using (var frm = OpenEditor())
            {
                SketchXY(frm);
                AddLine(0, 0, 10, 0);
                Run(frm, "Rotate", Steps(SelectAll, Pick(0, 0), Window<RotateForm>(f =>
                {
                    ((DALVEREX.DORROTRA.UniEdit)Field(f, "uniEdit1")).Value = 90;
                    Click(f, "OkBtn");
                })));
                // 90 degrees counter-clockwise seen from above: the XY sketch's normal points at
                // the viewer of the top view.
                Line l = Assert.Single(All<Line>());
                Assert.Equal(10, l.EndPoint.Y, 1);
            }
        }

        [Fact]
        public void MirrorAddsTheReflectedCopy()
        {
            using (var frm = OpenEditor())
            {
                SketchXY(frm);
                BevAPI.Viewport.Add(new Line(0, 0, 5, 10, 10, 15), System.Drawing.Color.Red);
                // A point picked beside the model gives the plane of its nearest box face: x = 12.
                Run(frm, "Mirror", Steps(SelectAll, Pick(12, 5)));
                Assert.Equal(new[] { 0.0, 24 }, All<Line>().Select(l => Math.Round(l.StartPoint.X)).OrderBy(x => x));
            }
        }
    
        [Fact]
        public void OffsetKeepsThePickedSide()
        {
            using (var frm = OpenEditor())
            {
                SketchXY(frm);
                AddLine(0, 0, 10, 0);
                Run(frm, "Offset", Pick(5, 0), Pick(0, 0), Pick(0, 2), Pick(5, 3));
                Assert.Equal(2, frm.viewportLayout1.Entities.Count);
                Assert.Contains(frm.viewportLayout1.Entities, e => e.BoxMin.Y > 1.5);
            }
        }

        // Escape at the side pick takes both offsets away again.
        [Fact]
        public void OffsetCancelledAtTheSidePickLeavesOnlyTheCurve()
        {
            using (var frm = OpenEditor())
            {
                SketchXY(frm);
                AddLine(0, 0, 10, 0);
                Run(frm, "Offset", Pick(5, 0), Pick(0, 0), Pick(0, 2));
                Assert.Single(frm.viewportLayout1.Entities);
            }
        }

        [Fact]
        public void TrimCutsOutThePartBetweenThePoints()
        {
            using (var frm = OpenEditor())
            {
                SketchXY(frm);
                AddLine(0, 0, 10, 0);
                Run(frm, "Trim", Pick(5, 0), Pick(3, 0), Pick(7, 0), Pick(5, 0));
                Assert.Equal(6, frm.viewportLayout1.Entities.OfType<ICurve>().Sum(c => c.Length()), 1);
            }
        }

        [Fact]
        public void ZeroFilletExtendsTwoCurvesToTheirCorner()
        {
            using (var frm = OpenEditor())
            {
                SketchXY(frm);
                AddLine(0, 0, 10, 0);
                AddLine(15, 5, 15, 20);
                Run(frm, "ZeroFillet", Pick(8, 0), Pick(15, 7));
                var added = All<Line>().Skip(2).ToList();
                Assert.Equal(2, added.Count);
                Assert.All(added, l => Assert.Equal(15, l.EndPoint.X, 1));
            }
        }
    
        [Fact]
        public void Join3DJoinsTouchingCurvesIntoOne()
        {
            using (var frm = OpenEditor())
            {
                SketchXY(frm);
                AddLine(0, 0, 10, 0);
                AddLine(10, 0, 10, 10);
                Run(frm, "Join3D", Steps(Pick(0, 0), Pick(0, 0.5), SelectAll));
                var c = Assert.Single(frm.viewportLayout1.Entities);
                Assert.Equal(20, ((ICurve)c).Length(), 1);
            }
        }

        [Theory]
        [InlineData("Layer", typeof(LayerForm))]
        [InlineData("MacMat", typeof(Cam2d2.MacMatForm2))]
        [InlineData("Preferences", typeof(SettingsForm))]
        [InlineData("Samples", typeof(SamplesForm))]
        public void WindowCommandsOpenTheirDialog(string name, Type dialog)
        {
            using (var frm = OpenEditor())
            {
                bool seen = false;
                Run(frm, name, () =>
                {
                    Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(o => o.GetType() == dialog);
                    if (f == null) return false;
                    seen = true;
                    f.DialogResult = DialogResult.Cancel;
                    return true;
                });
                Assert.True(seen);
            }
        }

        [Theory]
        [InlineData("Properties", "EventProperties")]
        [InlineData("Inspect", "InspectEvent")]
        [InlineData("ToolPath", "EventToolpath")]
        [InlineData("Curves", "EventContour")]
        [InlineData("DataPoints", "MeasurePointEvent")]
        [InlineData("zposition", "ZPositionEvent")]
        [InlineData("Measure", "GetPoint")]
        [InlineData("Revolve", "SelectEntities")]
        [InlineData("Section", "SliceEvent")]
        [InlineData("Adjust3P", "Adjust3PEvent")]
        [InlineData("QuickBevel", "EventQuickBevel")]
        [InlineData("Etch", "EtchEvent")]
        [InlineData("Wrap", "SelectExtrude")]
        [InlineData("Test", "PickEntity")]
        [InlineData("DeleteFixture", "SelectEntities")]
        [InlineData("UserFixture", "SelectEntities")]
        [InlineData("Extend", "PickICurve")]
        [InlineData("PolarArray", "SelectEntities")]
        [InlineData("RectangularArray", "SelectEntities")]
        [InlineData("DropCurve", "SelectEntities")]
        [InlineData("Align", "SelectFace")]
        [InlineData("DefineTubeOLD", "PickEntity")]
        [InlineData("NCReader3D", "GetPoint")]
        [InlineData("CatcherPosition", "GetPoint")]
        [InlineData("BooleanUnion", "PickEntity")]
        [InlineData("BooleanIntersection", "PickEntity")]
        [InlineData("BooleanSubtract", "PickEntity")]
        [InlineData("ChamferBrep", "GetDist")]
        [InlineData("FilletBrep", "GetDist")]
        [InlineData("Loft", "SelectEntities")]
        [InlineData("Explode", "SelectEntities")]
        [InlineData("STEPEXPORT", "SelectEntities")]
        [InlineData("Export", "SelectEntities")]
        [InlineData("ModelExtrudeAdd", "SelectEntities")]
        [InlineData("ModelExtrudeRemove", "SelectEntities")]
        public void InteractiveToolsWaitForInputUntilEscape(string name, string input)
        {
            using (var frm = OpenEditor())
            {
                // The etch window lays its area over the model's triangles as it shows, inside Show
                // (Mono raises Shown there): on an empty model that throws before its event waits.
                if (name == "Etch") BevAPI.Viewport.Add(Mesh.CreateBox(10, 20, 5), System.Drawing.Color.Gray);
                var seen = new List<string>();
                Run(frm, name, () =>
                {
                    if (Waiting) seen.Add(Bev5xViewport.ActiveEvent.GetType().Name);
                    return Waiting;
                });
                Assert.Contains(input, seen);
                Assert.Null(Bev5xViewport.ActiveEvent);
            }
        }
    
        [Fact]
        public void ConeTakesCenterRadiusAndHeight()
        {
            using (var frm = OpenEditor())
            {
                Run(frm, "PrimCone", Pick(0, 0), Pick(4, 0), Pick(0, 0, 9));
                Brep b = Assert.Single(All<Brep>());
                Assert.Equal(9, b.BoxMax.Z - b.BoxMin.Z, 1);
                Assert.Equal(8, b.BoxMax.X - b.BoxMin.X, 1);
            }
        }

        /// <summary>
        /// A cone on a tilted sketch plane stands on its base circle with its apex at the height
        /// picked along the plane's normal (it was built along world Z and, for a negative height,
        /// mirrored through the base plane while still at the origin).
        /// </summary>
        [Fact]
        public void ConeOnATiltedSketchPlaneRisesAlongItsNormal()
        {
            using (var frm = OpenEditor())
            {
                BevAPI.SetSketchPlane(B3D5XV2Form.SetSketchPlane(new Plane(Point3D.Origin, Vector3D.AxisX, new Vector3D(0, 1, 1))));
                Point3D apex = Point3D.Origin + frm.viewportLayout1.SketchPlane.AxisZ * 9;
                Run(frm, "PrimCone", Pick(0, 0), Pick(4, 0), Pick(apex.X, apex.Y, apex.Z));
                Point3D top = Assert.Single(All<Brep>()).Vertices.OrderBy(v => v.DistanceTo(Point3D.Origin)).Last();
                Assert.Equal(0, top.DistanceTo(apex), 1);
            }
        }

        [Fact]
        public void ModelExtrudeMakesASolidOfTheSelectedOutline()
        {
            using (var frm = OpenEditor())
            {
                BevAPI.Viewport.Add(new LinearPath(new Point3D(0, 0, 0), new Point3D(10, 0, 0), new Point3D(10, 10, 0), new Point3D(0, 0, 0)), System.Drawing.Color.Red);
                Run(frm, "ModelExtrude", SelectAll);
                Brep b = Assert.Single(All<Brep>());
                Assert.Equal(20, b.BoxMax.Z - b.BoxMin.Z, 1);
            }
        }

        [Fact]
        public void ScaleTakesTheFactorFromTheHostsNumberInput()
        {
            using (var frm = OpenEditor())
            {
                AddLine(0, 0, 10, 0);
                Run(frm, "Scale", Typed('2'), InputDriver.Dialog<DALVEREX.DORROTRA.InputStringForm>(f => { }));
                Assert.Equal(20, Assert.Single(All<Line>()).Length(), 1);
            }
        }

        [Theory]
        [InlineData("Import")]
        [InlineData("ImportPartPolys")]
        public void ImportsHandTheirStepToTheDrawingAndCloseTheEditor(string name)
        {
            using (var frm = OpenEditor())
            {
                frm.Response = null;
                Run(frm, name);
                Assert.NotNull(frm.Response);
                Assert.False(frm.Visible);
            }
        }

        [Theory]
        [InlineData("Open")]
        [InlineData("ImportFile")]
        [InlineData("SaveAs")]
        [InlineData("Save")]
        public void FileCommandsAskForTheFile(string name)
        {
            using (var frm = OpenEditor())
            {
                AddLine(0, 0, 10, 0);
                bool asked = false;
                Run(frm, name, () =>
                {
                    Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(o => o.GetType().DeclaringType == typeof(CommonDialog));
                    if (f == null || InputDriver.Listing(f)) return false;
                    asked = true;
                    f.DialogResult = DialogResult.Cancel;
                    return true;
                });
                Assert.True(asked);
                Assert.Single(All<Line>());
            }
        }
    }
}
