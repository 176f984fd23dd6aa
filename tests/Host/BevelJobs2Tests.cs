using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Cam2d2;
using Cam2d2.Bev5xV2;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using Xunit;
using static Tests.Host.InputDriver;

namespace Tests.Host
{
    /// <summary>
    /// The bevel commands of the program (the registered IUserCommands), run as the program runs
    /// them on a drawing with a machine and material.
    /// </summary>
    [Collection("Program")]
    public class BevelJobs2Tests
    {

        /// <summary>A part whose 5-axis cut runs a half circle of radius 50 with its cut direction tilted outwards.</summary>
        static EntityPart PartWith3dCut()
        {
            var part = (EntityPart)CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "P1").Data;
            var cut = new PrepCut3d(part.Part.Part);
            for (int i = 0; i <= 30; ++i)
            {
                double a = Math.PI * i / 30;
                cut.Add(new Point3d(50 + 50 * Math.Cos(a), 50 * Math.Sin(a), 0), new Vector3d(3 * Math.Cos(a), 3 * Math.Sin(a), -10));
            }
            cut.Leadin = new PrepCut3d.Point3DVec(cut.points[0]);
            cut.Leadout = new PrepCut3d.Point3DVec(cut.points[30]);
            part.Part.OperationsAdd(cut);
            return part;
        }

        /// <summary>
        /// A part with a 5-axis cut whose points run at 500 and whose first stretch is an arc,
        /// mirrored: the mirrored part's cut keeps the feeds and the arc (they were reset to 200
        /// and a straight line).
        /// </summary>
        [Fact]
        public void AMirroredPartsFiveAxisCutKeepsItsFeedsAndArcs()
        {
            NewCamDrawing();
            EntityPart part = PartWith3dCut();
            PrepCut3d cut = part.Part.Operations.OfType<PrepCut3d>().Single();
            foreach (PrepCut3d.Point3DVec p in cut.points)
                p.Feed = p.Feed2 = 500;
            cut.points[0].ArcPos = new Point3d(50 + 50 * Math.Cos(Math.PI / 60), 50 * Math.Sin(Math.PI / 60), 0);
            var mirrored = new List<DALVEREX.DORROTRA.Entity>();
            part.TransformConvert(Matrix2d.CreateMirroring(new Point2d(0, 0), new Point2d(0, 1)), mirrored);
            PrepCut3d copy = ((EntityPart)mirrored.Single()).Part.Operations.OfType<PrepCut3d>().Single();
            Assert.All(copy.points, p => Assert.Equal(500, p.Feed));
            Assert.NotNull(copy.points[0].ArcPos);
        }

        /// <summary>
        /// The abrasive waterjet speed studies plot their curves of the picked part's 5-axis cut
        /// (speeds, curvature, cut depth along the path) into the drawing, on an AWJ machine whose
        /// speed the program sets.
        /// </summary>
        [Theory]
        [InlineData("Cam2d2.Bev5xV2.Abrasive5X")]
        [InlineData("Cam2d2.Bev5xV2.Bev5xAbrasive")]
        [InlineData("Cam2d2.Bev5xV2.Bev5xAbrasive3")]
        public void AbrasiveStudiesPlotTheSpeedsOfThePickedPartsCut(string type)
        {
            Drawing drw = NewCamDrawing();
            CamAPI.Variables.Mac2.Type = MachineType.AWJ;
            CamAPI.Variables.Mac2.SpeedMode = SpeedMode.ByMachine;
            PartWith3dCut();
            int before = All<EntityPoly>(drw).Count;
            Run(Registered(type), Pick(50, 0));
            Assert.True(All<EntityPoly>(drw).Count >= before + 2);
        }

        /// <summary>Once the window of that class is open (a modeless one the command waits on): does the user's part in it.</summary>
        static Func<bool> Window(string type, Action<Form> act) => () =>
        {
            Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().FullName == type);
            if (form == null) return false;
            act(form);
            return true;
        };

        /// <summary>
        /// The fixture window opens over the model (its preview grid); closed before any
        /// calculation, it leaves no fixture behind.
        /// </summary>
        [Fact]
        public void FixtureOpensItsWindowAndClosingItUncalculatedAddsNothing()
        {
            using (var frm = BevelJobsTests.OpenEditor())
            {
                BevelJobsTests.Run(frm, "PrimBox", BevelJobsTests.Pick(0, 0), BevelJobsTests.Pick(100, 50), BevelJobsTests.Pick(0, 0, 10));
                bool opened = false;
                BevelJobsTests.Run(frm, "Fixture", Window("Cam2d2.Bev5xV2.FixtureForm", f =>
                {
                    opened = f.Visible;
                    Click(f, "button3_Click");
                }));
                Assert.True(opened);
                Assert.DoesNotContain(BevelJobsTests.All<devDept.Eyeshot.Entities.Entity>(), e => e.GetType().Name == "EntityFixture");
                Assert.Null(Bev5xViewport.ActiveEvent);
            }
        }

        /// <summary>The preferences window shows the viewport's shading and, cancelled, leaves it (it had set the first mode as it was made).</summary>
        [Fact]
        public void PreferencesShowTheViewportsShadingAndCancelledKeepIt()
        {
            using (var frm = BevelJobsTests.OpenEditor())
            {
                BevAPI.Viewport.ActiveViewport.DisplayMode = devDept.Eyeshot.displayType.Shaded;
                int shown = -1;
                BevelJobsTests.Run(frm, "Preferences", BevelJobsTests.Dialog<SettingsForm>(f => shown = Get<ComboBox>(f, "Shading").SelectedIndex, DialogResult.Cancel));
                Assert.Equal((int)devDept.Eyeshot.displayType.Shaded, shown);
                Assert.Equal(devDept.Eyeshot.displayType.Shaded, BevAPI.Viewport.ActiveViewport.DisplayMode);
            }
        }

        /// <summary>The editor as Command3D5XV2.Apply makes it for a part (its outline bevelled down to the material's thickness).</summary>
        internal static B3D5XV2Form PartEditor(bool bevelDefine, out EntityPart part)
        {
            EntityPart p = null;
            var frm = BevelJobsTests.OpenEditor(() =>
            {
                p = (EntityPart)CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "P1").Data;
                return new B3D5XV2Form("", p.Part.Part, BevAPI.Matrix2dToTransform(p.Matrix), null, null, null, true, bevelDefine, false, bevelDefine ? p : null);
            });
            part = p;
            return frm;
        }

        /// <summary>The bevel window: a top bevel of 30 degrees on the surface's edges, then OK.</summary>
        static readonly Func<bool> Bevel30 = BevelJobsTests.Window<BevelForm>(f =>
        {
            f.Controls.OfType<ComboBox>().First().SelectedItem = BevelEnum.Top;
            f.Controls.OfType<UniEdit>().First().Value = 30;
            f.AcceptButton.PerformClick();
        });

        [Fact]
        public void BevelSetsTheAnglesOfThePartsBevelSurface()
        {
            using (var frm = PartEditor(false, out EntityPart part))
            {
                Assert.NotEmpty(BevelJobsTests.All<BevelSurface>());
                BevelJobsTests.Run(frm, "Bevel", Bevel30);
                // The part's top face (the one that holds its outline) is the one edited.
                Assert.Equal(BevelEnum.Top, BevelJobsTests.All<BevelSurface>().Single(b => b.Polys != null).Bev);
            }
        }

        /// <summary>
        /// Command3D5XBevel, just behind its licence check, for the picked part: the editor opens
        /// in bevel-define mode (as Command3D5XV2.Apply opens it, without Apply's loop: see
        /// the report), the bevel window is given a 30 degree top bevel, and the part takes the
        /// bevelled outline; the editor then closes itself.
        /// </summary>
        [Fact]
        public void Bevel3D5XDefinesTheBevelOfThePartAndCloses()
        {
            B3D5XV2Form frm = null;
            EntityPart part = null;
            Run(new Behind(() => frm = PartEditor(true, out part)), Bevel30);
            using (frm)
            {
                PartPoint edge = part.Part.Part.Geometry[0][0];
                Assert.Equal(BevelEnum.Top, edge.BevelEnum);
                Assert.Equal(30, edge.Chamfer.AngleTop * 180 / Math.PI, 6);
                Assert.False(frm.Visible);
            }
        }

        [Fact]
        public void PrimSurfaceFillsTheSelectedOutline()
        {
            using (var frm = BevelJobsTests.OpenEditor())
            {
                BevAPI.Viewport.Add(new LinearPath(new Point3D(0, 0, 0), new Point3D(10, 0, 0), new Point3D(10, 10, 0), new Point3D(0, 10, 0), new Point3D(0, 0, 0)), System.Drawing.Color.Red);
                BevelJobsTests.Run(frm, "PrimSurface", BevelJobsTests.SelectAll);
                Surface srf = Assert.IsType<Surface>(Assert.Single(frm.viewportLayout1.Entities));
                Assert.Equal(10, srf.PointAt(1, 1).X, 6);
            }
        }

        [Fact]
        public void ModifySketchMovesThePlaneToThePickedHeight()
        {
            using (var frm = BevelJobsTests.OpenEditor())
            {
                BevelJobsTests.SketchXY(frm);
                BevelJobsTests.Run(frm, "ModifySketch", BevelJobsTests.Pick(0, 0, 5));
                Assert.Equal(5, frm.viewportLayout1.SketchPlane.Origin.Z, 1);
            }
        }

        /// <summary>
        /// ModifySketch moves a tilted sketch plane along its own normal and keeps it tilted (it
        /// took the normal of the sketch grid, which stayed on XY when the plane was set).
        /// </summary>
        [Fact]
        public void ModifySketchKeepsTheTiltedPlanesNormal()
        {
            using (var frm = BevelJobsTests.OpenEditor())
            {
                BevAPI.SetSketchPlane(B3D5XV2Form.SetSketchPlane(new Plane(Point3D.Origin, Vector3D.AxisX, new Vector3D(0, 1, 1))));
                Vector3D n = frm.viewportLayout1.SketchPlane.AxisZ;
                Point3D q = Point3D.Origin + n * 5;
                BevelJobsTests.Run(frm, "ModifySketch", BevelJobsTests.Pick(q.X, q.Y, q.Z));
                Assert.Equal(1, Vector3D.Dot(frm.viewportLayout1.SketchPlane.AxisZ, n), 6);
                Assert.Equal(0, frm.viewportLayout1.SketchPlane.Origin.DistanceTo(q), 1);
            }
        }

        /// <summary>
        /// Axis offers the axis of each arc to pick and takes the offered lines away again after
        /// the pick (its red marker of the picked axis is not reached with the stand-in's points:
        /// see the report).
        /// </summary>
        [Fact]
        public void AxisOffersTheAxesOfTheArcsToPick()
        {
            using (var frm = BevelJobsTests.OpenEditor())
            {
                BevAPI.Viewport.Add(new Arc(new Point3D(0, 0, 0), 10, 0, Math.PI), System.Drawing.Color.Red);
                Line offered = null;
                BevelJobsTests.Run(frm, "Axis", () => (offered = BevelJobsTests.All<Line>().SingleOrDefault()) != null, BevelJobsTests.Pick(0, 0, 0));
                Assert.Equal(-10, offered.StartPoint.Z, 6);
                Assert.Equal(10, offered.EndPoint.Z, 6);
                Assert.DoesNotContain(offered, frm.viewportLayout1.Entities);
            }
        }

        /// <summary>Axis offers the axis of a circle too (a hole drawn whole: only arcs gave one, and Axis ended at once).</summary>
        [Fact]
        public void AxisOffersTheAxisOfACircle()
        {
            using (var frm = BevelJobsTests.OpenEditor())
            {
                BevAPI.Viewport.Add(new Circle(new Point3D(5, 0, 0), 10), System.Drawing.Color.Red);
                Line offered = null;
                BevelJobsTests.Run(frm, "Axis", () => (offered = BevelJobsTests.All<Line>().SingleOrDefault()) != null, BevelJobsTests.Pick(5, 0, 0));
                Assert.Equal(new[] { 5.0, 0, -10, 5, 0, 10 }, new[] { offered.StartPoint.X, offered.StartPoint.Y, offered.StartPoint.Z, offered.EndPoint.X, offered.EndPoint.Y, offered.EndPoint.Z }.Select(v => Math.Round(v, 6)));
            }
        }

        [Fact]
        public void FixTopologyKeepsTheSolids()
        {
            using (var frm = BevelJobsTests.OpenEditor())
            {
                BevelJobsTests.Run(frm, "PrimBox", BevelJobsTests.Pick(0, 0), BevelJobsTests.Pick(10, 20), BevelJobsTests.Pick(0, 0, 5));
                BevelJobsTests.Run(frm, "FixTopology");
                Assert.Single(BevelJobsTests.All<Brep>());
            }
        }

        /// <summary>The edges of a 40 x 20 x 10 block: its top and bottom outlines and the four upright edges.</summary>
        static void AddBlockEdges(double x = 0)
        {
            var corners = new[] { new Point3D(x, 0, 0), new Point3D(x + 40, 0, 0), new Point3D(x + 40, 20, 0), new Point3D(x, 20, 0), new Point3D(x, 0, 0) };
            foreach (double z in new[] { 10.0, 0 })
                BevAPI.Viewport.Add(new LinearPath(corners.Select(c => new Point3D(c.X, c.Y, z)).ToArray()), System.Drawing.Color.Red);
            foreach (Point3D c in corners.Skip(1))
                BevAPI.Viewport.Add(new Line(c.X, c.Y, 0, c.X, c.Y, 10), System.Drawing.Color.Red);
        }

        [Fact]
        public void AutoToolPathCutsTheTopOutlineDownToTheBottomOne()
        {
            using (var frm = BevelJobsTests.OpenEditor())
            {
                AddBlockEdges();
                BevelJobsTests.Run(frm, "AutoToolPath", BevelJobsTests.Dialog<AutoForm>(f => { }));
                EntityToolPath tp = Assert.Single(BevelJobsTests.All<EntityToolPath>());
                // Its cut starts at the top outline.
                Assert.Equal(10, Math.Max(tp.FirstCut.StartPoint.Z, tp.FirstCut.EndPoint.Z), 3);
            }
        }

        /// <summary>
        /// The part CreatePart4 and Process3d5x make of the model: its outline and one 5-axis cut
        /// per toolpath, as Process3d5x builds it (CreatePart4Internal without the dialogs). Both
        /// commands then write the model into the part, which stops at the file's hidden (empty)
        /// header: see the report.
        /// </summary>
        [Fact]
        public void CreatePart4BuildsThePartOfTheToolpaths()
        {
            using (var frm = BevelJobsTests.OpenEditor())
            {
                AddBlockEdges();
                BevelJobsTests.Run(frm, "AutoToolPath", BevelJobsTests.Dialog<AutoForm>(f => { }));
                var part = (EntityPart)typeof(B3D5XV2Form).Assembly.GetType("Cam2d2.Bev5xV2.CommandCreatePart").GetMethod("CreatePart4Internal").Invoke(null, new object[] { true, false });
                Assert.Equal(40, part.Extents.Width, 0);
                Assert.Single(part.Part.Operations.OfType<PrepCut4>());
            }
        }

        /// <summary>HandleNormals' flip-all option turns every surface's normal over.</summary>
        [Fact]
        public void HandleNormalsFlipsAllSurfaces()
        {
            using (var frm = BevelJobsTests.OpenEditor())
            {
                Surface srf = Region.CreateRectangle(Plane.XY, 0, 0, 10, 10).ConvertToSurface();
                BevAPI.Viewport.Add(srf, System.Drawing.Color.Gray);
                double before = srf.Normal(0.5, 0.5).Z;
                BevelJobsTests.Run(frm, "HandleNormals", BevelJobsTests.Key(Keys.A));
                Assert.Equal(-before, srf.Normal(0.5, 0.5).Z, 6);
            }
        }

        /// <summary>Project lays the picked curve onto the chosen plane (XY) along its normal.</summary>
        [Fact]
        public void ProjectLaysThePickedCurveOntoThePlane()
        {
            using (var frm = BevelJobsTests.OpenEditor())
            {
                BevAPI.Viewport.Add(new Line(0, 0, 5, 10, 0, 8), System.Drawing.Color.Red);
                BevelJobsTests.Run(frm, "Project", BevelJobsTests.Pick(5, 0, 6.5), BevelJobsTests.Key(Keys.Return), BevelJobsTests.Key(Keys.X), BevelJobsTests.Key(Keys.Return));
                LinearPath lp = Assert.Single(BevelJobsTests.All<LinearPath>());
                Assert.All(lp.Vertices, v => Assert.Equal(0, v.Z, 6));
                Assert.Equal(10, lp.Length(), 6);
            }
        }

        /// <summary>
        /// Bridge joins the toolpath picked to its nearest neighbour: two lines 4 apart at the top
        /// and at the bottom, and the uprights at their ends.
        /// </summary>
        [Fact]
        public void BridgeJoinsThePickedToolpathToTheNearestOne()
        {
            using (var frm = BevelJobsTests.OpenEditor())
            {
                AddBlockEdges();
                AddBlockEdges(50);
                BevelJobsTests.Run(frm, "AutoToolPath", BevelJobsTests.Dialog<AutoForm>(f => { }));
                int lines = BevelJobsTests.All<Line>().Count;
                BevelJobsTests.Run(frm, "Bridge", BevelJobsTests.Pick(40, 10, 10));
                List<Line> bridge = BevelJobsTests.All<Line>().Skip(lines).ToList();
                Assert.Equal(8, bridge.Count);
                // The first two span the 10 wide gap at the top, 2 either side of the pick.
                Assert.Equal(new[] { 8.0, 12 }, bridge.Take(2).Select(l => Math.Round(l.StartPoint.Y, 6)));
                Assert.All(bridge.Take(2), l => Assert.Equal(10, l.Length(), 6));
            }
        }

        /// <summary>A mesh of the two triangles of a 10 x 10 square on the XY plane.</summary>
        static Mesh Square() => new Mesh(new[] { new Point3D(0, 0, 0), new Point3D(10, 0, 0), new Point3D(10, 10, 0), new Point3D(0, 10, 0) },
            new[] { new IndexTriangle(0, 1, 2), new IndexTriangle(0, 2, 3) });

        /// <summary>ExportMesh asks for the file of the picked mesh.</summary>
        [Fact]
        public void ExportMeshAsksForTheFileOfThePickedMesh()
        {
            using (var frm = BevelJobsTests.OpenEditor())
            {
                BevAPI.Viewport.Add(Square(), System.Drawing.Color.Gray);
                bool asked = false;
                BevelJobsTests.Run(frm, "ExportMesh", BevelJobsTests.Pick(1, 1), () =>
                {
                    Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(o => o.GetType().DeclaringType == typeof(CommonDialog));
                    if (f == null || InputDriver.Listing(f)) return false;
                    asked = true;
                    f.DialogResult = DialogResult.Cancel;
                    return true;
                });
                Assert.True(asked);
            }
        }

        /// <summary>
        /// OptimizeSTL drops the triangles nothing can see (here one inside a closed cube) from
        /// the picked mesh, once the user has chosen none of them to keep: the new mesh is added
        /// last (the pick of the triangles to keep splits the meshes shown into their faces).
        /// </summary>
        [Fact]
        public void OptimizeSTLDropsTheHiddenTriangles()
        {
            using (var frm = BevelJobsTests.OpenEditor())
            {
                var corners = new[] { 0, 1, 2, 3 }.Select(i => new Point3D(i == 1 || i == 2 ? 10 : 0, i >= 2 ? 10 : 0, 0)).ToList();
                var pts = corners.Concat(corners.Select(c => new Point3D(c.X, c.Y, 10))).Concat(new[] { new Point3D(4, 4, 5), new Point3D(6, 4, 5), new Point3D(5, 6, 5) }).ToList();
                int[] tris = { 0, 2, 1, 0, 3, 2, 4, 5, 6, 4, 6, 7, 0, 1, 5, 0, 5, 4, 3, 7, 6, 3, 6, 2, 0, 4, 7, 0, 7, 3, 1, 2, 6, 1, 6, 5, 8, 9, 10 };
                var mesh = new Mesh(pts, Enumerable.Range(0, 13).Select(i => new IndexTriangle(tris[3 * i], tris[3 * i + 1], tris[3 * i + 2])).ToList());
                BevAPI.Viewport.Add(mesh, System.Drawing.Color.Gray);
                BevelJobsTests.Run(frm, "OptimizeSTL", BevelJobsTests.Pick(1, 1), BevelJobsTests.Key(Keys.Return));
                Mesh result = BevelJobsTests.All<Mesh>().Last();
                Assert.Equal(12, result.Triangles.Length);
                Assert.DoesNotContain(result.Triangles, t => result.Vertices[t.V1].Z == 5);
            }
        }

        /// <summary>
        /// Stock shows the box of the model (a 40 x 20 x 10 block) with its top raised by the
        /// stock height, and takes it away when its window closes.
        /// </summary>
        [Fact]
        public void StockShowsTheModelsBoxRaisedByTheStockHeight()
        {
            using (var frm = BevelJobsTests.OpenEditor())
            {
                AddBlockEdges();
                frm.FlatMode = false;
                BevAPI.Viewport.StockDZ = 3;
                devDept.Eyeshot.Entities.Entity stock = null;
                BevelJobsTests.Run(frm, "Stock", BevelJobsTests.Window<StockMaterialForm>(f =>
                {
                    stock = (devDept.Eyeshot.Entities.Entity)BevelJobsTests.Field(f, "stock");
                    f.Close();
                }));
                Assert.Equal(new[] { 0.0, 0, 0, 40, 20, 13 }, new[] { stock.BoxMin.X, stock.BoxMin.Y, stock.BoxMin.Z, stock.BoxMax.X, stock.BoxMax.Y, stock.BoxMax.Z }.Select(v => Math.Round(v, 6)));
                Assert.DoesNotContain(stock, frm.viewportLayout1.Entities);
            }
        }

        /// <summary>Two blocks 10 apart and a toolpath on each, with their rapids, on a bevel head (not flat mode).</summary>
        internal static B3D5XV2Form TwoToolpaths()
        {
            var frm = BevelJobsTests.OpenEditor();
            AddBlockEdges();
            AddBlockEdges(50);
            BevelJobsTests.Run(frm, "AutoToolPath", BevelJobsTests.Dialog<AutoForm>(f => { }));
            frm.FlatMode = false;
            return frm;
        }

        /// <summary>
        /// HandleRapids' lift raises each move the offset (10) above its higher end: the toolpaths'
        /// lead-ins and lead-outs lie at Z 10, so every move runs at Z 20, and OK keeps that
        /// height for each toolpath and the end move.
        /// </summary>
        [Fact]
        public void HandleRapidsLiftsTheMovesByTheOffset()
        {
            using (var frm = TwoToolpaths())
            {
                BevelJobsTests.Run(frm, "HandleRapids", BevelJobsTests.Window<RapidsForm>(f =>
                {
                    BevelJobsTests.Click(f, "button10");
                    BevelJobsTests.Click(f, "button4");
                }));
                Assert.All(BevelJobsTests.All<EntityToolPath>(), tp => Assert.Equal(20, tp.DefaultRapidZ, 6));
                Point3D end = Assert.Single(BevAPI.GetRapids().EndRapid.Vertices);
                Assert.Equal(new[] { 72, -0.5, 20 }, new[] { end.X, end.Y, end.Z }.Select(v => Math.Round(v, 6)));
            }
        }

        /// <summary>
        /// CatcherRapids shows the move into each toolpath at the toolpath's rapid height (100):
        /// down onto the first lead-in, then up from the first lead-out, across and down onto the
        /// second lead-in.
        /// </summary>
        [Fact]
        public void CatcherRapidsShowsTheMovesAtTheRapidHeight()
        {
            using (var frm = TwoToolpaths())
            {
                List<LinearPath> paths = null;
                BevelJobsTests.Run(frm, "CatcherRapids", BevelJobsTests.Window<CatcherRapidsForm>(f =>
                {
                    paths = f.paths.ToList();
                    f.Close();
                }));
                Assert.Equal(2, paths.Count);
                Assert.Equal(new[] { 22, -0.5, 10, 22, -0.5, 100, 65, -0.5, 100, 65, -0.5, 10 },
                    paths[1].Vertices.SelectMany(v => new[] { v.X, v.Y, v.Z }).Select(v => Math.Round(v, 6)));
                Assert.Equal(100, paths[0].StartPoint.Z, 6);
            }
        }

        /// <summary>
        /// DesignTube, just behind its licence check: the tube designer opens on the default round
        /// tube (radius 100, length 800) lying along X from the origin, with its axis.
        /// </summary>
        [Fact]
        public void DesignTubeShowsTheRoundTubeAlongX()
        {
            using (var frm = BevelJobsTests.OpenEditor())
            {
                var boxes = new List<double[]>();
                Run(new Behind(() => { B3D5XV2Form.tfrm = new TubeDesign(); B3D5XV2Form.tfrm.ShowDialog(); }), () =>
                {
                    var f = Application.OpenForms.OfType<TubeDesign>().FirstOrDefault();
                    if (f == null || !f.Visible) return false;
                    foreach (var e in ((devDept.Eyeshot.Control.Design)BevelJobsTests.Field(f, "viewportLayout1")).Entities)
                        boxes.Add(new[] { e.BoxMin.X, e.BoxMin.Y, e.BoxMin.Z, e.BoxMax.X, e.BoxMax.Y, e.BoxMax.Z }.Select(v => Math.Round(v, 6)).ToArray());
                    f.Close();
                    return true;
                });
                Assert.Contains(new[] { 0.0, -100, -100, 800, 100, 100 }, boxes);
                Assert.Contains(new[] { 0.0, 0, 0, 800, 0, 0 }, boxes);
            }
        }

        /// <summary>
        /// DesignTube's circular hole (radius 20, 100 along the round tube, at its top): its page
        /// shows the cut swept from the axis out through the wall and on by the outline's diagonal
        /// (282.84 past the wall), 40 wide round X 100 (the page threw on opening).
        /// </summary>
        [Fact]
        public void DesignTubeCircularHoleShowsItsCutFromTheAxisThroughTheWall()
        {
            using (BevelJobsTests.OpenEditor())
            {
                double[] box = null;
                Run(new Behind(() => { B3D5XV2Form.tfrm = new TubeDesign(); B3D5XV2Form.tfrm.ShowDialog(); }), () =>
                {
                    var f = Application.OpenForms.OfType<TubeDesign>().FirstOrDefault();
                    if (f == null || !f.Visible) return false;
                    BevelJobsTests.Click(f, "CircularHoleBtn");
                    Solid cut = ((List<devDept.Eyeshot.Entities.Entity>)BevelJobsTests.Field(f, "Preview")).OfType<Solid>().Single();
                    box = new[] { cut.BoxMin.X, cut.BoxMin.Y, cut.BoxMin.Z, cut.BoxMax.X, cut.BoxMax.Y, cut.BoxMax.Z }.Select(v => Math.Round(v, 3)).ToArray();
                    f.Close();
                    return true;
                });
                Assert.Equal(new[] { 80, -20, 0, 120, 20, 382.843 }, box);
            }
        }

        /// <summary>
        /// DesignTube on a rounded-rectangle tube 120 x 60 (the outline's X upright, as the solid
        /// is built): a planar cutoff at rotation 0 is placed on the tube's top face, 60 above the
        /// axis (it was placed at 30, inside the tube: the outline the cuts are placed on lay a
        /// quarter turn from the solid's section).
        /// </summary>
        [Fact]
        public void DesignTubePlacesACutOnTheRectangularTubesFace()
        {
            using (BevelJobsTests.OpenEditor())
            {
                Point3D at = null;
                double top = 0;
                Run(new Behind(() => { B3D5XV2Form.tfrm = new TubeDesign(); B3D5XV2Form.tfrm.ShowDialog(); }), () =>
                {
                    var f = Application.OpenForms.OfType<TubeDesign>().FirstOrDefault();
                    if (f == null || !f.Visible) return false;
                    BevelJobsTests.Click(f, "TubeBtn");
                    ((RadioButton)BevelJobsTests.Field(f, "radioButton2")).Checked = true;
                    ((UniEdit)BevelJobsTests.Field(f, "TX")).Value = 120;
                    ((UniEdit)BevelJobsTests.Field(f, "TY")).Value = 60;
                    BevelJobsTests.Click(f, "OKTube");
                    BevelJobsTests.Click(f, "CutoffPlanarBtn");
                    BevelJobsTests.Click(f, "OKPCO");
                    object cutoff = ((ListBox)BevelJobsTests.Field(f, "listBox1")).Items[0];
                    at = new Point3D();
                    at.TransformBy((Transformation)cutoff.GetType().GetMethod("GetTransformation").Invoke(cutoff, new[] { BevelJobsTests.Field(f, "TubeDefinition") }));
                    top = ((Solid)BevelJobsTests.Field(f, "Tube")).BoxMax.Z;
                    f.Close();
                    return true;
                });
                Assert.Equal(60, top, 6);
                Assert.Equal(new[] { 100.0, 0, 60 }, new[] { at.X, at.Y, at.Z }.Select(v => Math.Round(v, 6)));
            }
        }

        /// <summary>
        /// HandleRapids' standard moves, for toolpaths whose moves were stored as drawn (here the
        /// flat moves, kept by OK), run at the machine's rapid height (100), as the loaded moves
        /// of a toolpath with no height do (they ran at Z -1, the height that marks a drawn move,
        /// into the block).
        /// </summary>
        [Fact]
        public void HandleRapidsStandardMovesOfDrawnRapidsRunAtTheRapidHeight()
        {
            using (var frm = TwoToolpaths())
            {
                BevelJobsTests.Run(frm, "HandleRapids", BevelJobsTests.Window<RapidsForm>(f =>
                {
                    BevelJobsTests.Click(f, "button14");
                    BevelJobsTests.Click(f, "button4");
                }));
                List<LinearPath> paths = null;
                BevelJobsTests.Run(frm, "HandleRapids", BevelJobsTests.Window<RapidsForm>(f =>
                {
                    BevelJobsTests.Click(f, "button1");
                    paths = ((List<LinearPath>)BevelJobsTests.Field(f, "paths")).ToList();
                    f.Close();
                }));
                Assert.Equal(new[] { 10.0, 100, 100, 10 }, paths[1].Vertices.Select(v => Math.Round(v.Z, 6)));
                Assert.Equal(100, paths[2].EndPoint.Z, 6);
            }
        }

        /// <summary>
        /// HandleRapids' lift keeps the moves below the machine's maximum height (here 15, under
        /// the lift's 20), and OK stores that height for the toolpaths (it stored the unclamped
        /// 20 that the window did not show).
        /// </summary>
        [Fact]
        public void HandleRapidsLiftStoresTheHeightItClampedTo()
        {
            using (var frm = TwoToolpaths())
            {
                CamAPI.Variables.Mac2.ZMaxMovement = 15;
                BevelJobsTests.Run(frm, "HandleRapids", BevelJobsTests.Window<RapidsForm>(f =>
                {
                    BevelJobsTests.Click(f, "button10");
                    BevelJobsTests.Click(f, "button4");
                }));
                Assert.All(BevelJobsTests.All<EntityToolPath>(), tp => Assert.Equal(15, tp.DefaultRapidZ, 6));
            }
        }

        /// <summary>
        /// HandleRapids' route round the part (its outline offset by 100) from the right block's
        /// toolpath back to the left one's: up, straight to the offset outline below, along it to
        /// the left, and up to the left lead-in (it jumped to the left end first and ran the
        /// outline back to the right, as the outline runs).
        /// </summary>
        [Fact]
        public void HandleRapidsRoutesRoundThePartTowardsTheNextToolpath()
        {
            using (var frm = BevelJobsTests.OpenEditor())
            {
                AddBlockEdges(50);
                AddBlockEdges();
                BevelJobsTests.Run(frm, "AutoToolPath", BevelJobsTests.Dialog<AutoForm>(f => { }));
                frm.FlatMode = false;
                LinearPath move = null;
                BevelJobsTests.Run(frm, "HandleRapids", BevelJobsTests.Window<RapidsForm>(f =>
                {
                    BevelJobsTests.Click(f, "button12");
                    move = ((List<LinearPath>)BevelJobsTests.Field(f, "paths"))[1];
                    f.Close();
                }));
                Assert.Equal(new[] { 72, -0.5, 10, 72, -0.5, 20, 72, -100, 20, 15, -100, 20, 15, -0.5, 20, 15, -0.5, 10 },
                    move.Vertices.SelectMany(v => new[] { v.X, v.Y, v.Z }).Select(v => Math.Round(v, 6)));
            }
        }

        /// <summary>
        /// HandleRapids' lift clears the model under a move by the offset (10): a 30 high block
        /// near the second toolpath, under the move between the two (with a 100 high column far
        /// off), lifts that move to 40 (the wall it searched left out the lower part of its far
        /// half: the move ran at 25, through the block).
        /// </summary>
        [Fact]
        public void HandleRapidsLiftClearsTheModelUnderTheMove()
        {
            using (var frm = TwoToolpaths())
            {
                Mesh block = Mesh.CreateBox(4, 10, 30), column = Mesh.CreateBox(1, 1, 100);
                block.Translate(58, -5, 0);
                column.Translate(200, 200, 0);
                BevAPI.Viewport.Add(block, System.Drawing.Color.Gray);
                BevAPI.Viewport.Add(column, System.Drawing.Color.Gray);
                LinearPath move = null;
                BevelJobsTests.Run(frm, "HandleRapids", BevelJobsTests.Window<RapidsForm>(f =>
                {
                    BevelJobsTests.Click(f, "button10");
                    move = ((List<LinearPath>)BevelJobsTests.Field(f, "paths"))[1];
                    f.Close();
                }));
                Assert.Equal(new[] { 10.0, 40, 40, 10 }, move.Vertices.Select(v => Math.Round(v.Z, 6)));
            }
        }

        /// <summary>
        /// A toolpath whose drawn rapid holds no points and whose rapid height is unset gets the
        /// machine's rapid height (100) when the rapids are drawn, as one with no drawn rapid does
        /// (its height stayed -1, and its moves ran at Z -1, into the part).
        /// </summary>
        [Fact]
        public void RapidsOfAToolpathWithAnEmptyDrawnRapidRunAtTheRapidHeight()
        {
            using (var frm = TwoToolpaths())
            {
                foreach (EntityToolPath tp in BevelJobsTests.All<EntityToolPath>())
                {
                    tp.Rapid = new RapidPoly();
                    tp.DefaultRapidZ = -1;
                }
                BevAPI.GetRapids().Update();
                Assert.All(BevelJobsTests.All<EntityToolPath>(), tp => Assert.Equal(100, tp.DefaultRapidZ, 6));
            }
        }

        /// <summary>
        /// A drawn rapid shifted 5 along X keeps the tool direction at its points upright (the shift
        /// was added to the direction).
        /// </summary>
        [Fact]
        public void ShiftingADrawnRapidKeepsItsToolDirections()
        {
            var rapid = new RapidPoly(new List<Point3D> { new Point3D(0, 0, 10), new Point3D(10, 0, 10) });
            rapid.points[0].Second.Direction = new Vector3d(0, 0, 1);
            rapid.Transform(new devDept.Geometry.Translation(5, 0, 0));
            Vector3d dir = rapid.points[0].Second.Direction;
            Assert.Equal(new[] { 0.0, 0, 1 }, new[] { dir.x, dir.y, dir.z }.Select(v => Math.Round(v, 6)));
        }

        /// <summary>
        /// A drawn rapid turned a quarter turn about Y by a matrix turns the tool direction at its
        /// points with it: upright becomes +X (the direction kept its old orientation).
        /// </summary>
        [Fact]
        public void TurningADrawnRapidByAMatrixTurnsItsToolDirections()
        {
            var rapid = new RapidPoly(new List<Point3D> { new Point3D(0, 0, 10), new Point3D(10, 0, 10) });
            rapid.points[0].Second.Direction = new Vector3d(0, 0, 1);
            rapid.Transform(Matrix3d.Rotate(Point3d.Origo, Vector3d.YAxis, Math.PI / 2));
            Vector3d dir = rapid.points[0].Second.Direction;
            Assert.Equal(new[] { 1.0, 0, 0 }, new[] { dir.x, dir.y, dir.z }.Select(v => Math.Round(v, 6)));
        }

        /// <summary>
        /// A length typed into the distance input is worked out as an expression, and a minus
        /// before a bracket negates it: 2*-(1+2) is -6 (it gave -3: the minus was taken as a
        /// subtraction from 2 times nothing).
        /// </summary>
        [Fact]
        public void DistanceInputNegatesTheBracketAfterAMinus()
        {
            using (var input = new DistanceInput("2*-(1+2)"))
                Assert.Equal(-6, input.Distance, 6);
        }
    }
}

namespace Tests.Host
{
    using System.Reflection;
    using B = Tests.Host.BevelJobsTests;

    /// <summary>
    /// The 3D editor's measuring and model-editing commands, run by name in the 5-axis editor
    /// (opened as BevelJobsTests opens it) on geometry made here, with the numbers they give checked.
    /// </summary>
    [Collection("Program")]
    public class Bev5xCmdsTests
    {
        /// <summary>A 10 x 20 x 5 block as a mesh (an STL read in), its corner at the origin.</summary>
        static Mesh Block()
        {
            var m = Mesh.CreateBox(10, 20, 5);
            BevAPI.Viewport.Add(m, System.Drawing.Color.Gray);
            return m;
        }

        /// <summary>Etch's rows once its window has laid its area over the model and <paramref name="calculate"/> has set and calculated it; the window is closed.</summary>
        static List<Poly3d> EtchRows(B3D5XV2Form frm, Action<EtchForm> calculate)
        {
            List<Poly3d> rows = null;
            B.Run(frm, "Etch", () =>
            {
                EtchForm f = Application.OpenForms.OfType<EtchForm>().FirstOrDefault();
                if (f == null || B.Field(f, "Triangles") == null) return false;
                calculate(f);
                rows = (List<Poly3d>)B.Field(f, "Rows");
                B.Click(f, "Close");
                return true;
            });
            return rows;
        }

        /// <summary>A click (down and up) where the world point shows, as the window selection takes it.</summary>
        static Func<bool> Click(double x, double y, double z) => () =>
        {
            if (!B.Waiting) return false;
            var vp = BevAPI.Viewport;
            Point3D s = vp.WorldToScreen(new Point3D(x, y, z));
            var at = new MouseEventArgs(MouseButtons.Left, 1, (int)Math.Round(s.X), (int)Math.Round(vp.Height - s.Y), 0);
            foreach (string m in new[] { "OnMouseMove", "OnMouseDown", "OnMouseUp" })
                typeof(Control).GetMethod(m, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vp, new object[] { at });
            return true;
        };

        [Fact]
        public void SectionOfABlockIsItsRectangleAtThePickedHeight()
        {
            using (var frm = B.OpenEditor())
            {
                Block();
                B.Run(frm, "Section", B.Pick(0, 0, 2.5));
                var c = Assert.Single(B.All<CompositeCurve>());
                Assert.True(c.IsClosed);
                Assert.Equal(60, c.Length(), 1);
                Assert.Equal(2.5, c.StartPoint.Z, 1);
            }
        }

        /// <summary>
        /// Etch's hatch over the block's top at a stepover of 5: one zig-zag row of lines across the
        /// top, each from one side of the block to the other.
        /// </summary>
        [Fact]
        public void EtchHatchesTheTopOfTheBlockFromSideToSide()
        {
            using (var frm = B.OpenEditor())
            {
                Block();
                List<Poly3d> rows = EtchRows(frm, f =>
                {
                    ((UniEdit)B.Field(f, "Stepover")).Value = 5;
                    B.Click(f, "Calculate");
                });
                Poly3d row = Assert.Single(rows);
                Assert.Equal("0,0 10,0 10,5 0,5 0,10 10,10 10,15 0,15 0,20 10,20", string.Join(" ", Enumerable.Range(0, row.NodeCount).Select(i => Math.Round(row[i].x, 6) + "," + Math.Round(row[i].y, 6))));
                Assert.All(Enumerable.Range(0, row.NodeCount), i => Assert.Equal(5, row[i].z, 6));
            }
        }

        /// <summary>
        /// Etch calculated again after the area's right side is typed in at 5: the rows stop at x 5
        /// (the first calculation's area, the whole top, was kept).
        /// </summary>
        [Fact]
        public void EtchCalculatedAgainTakesTheTypedArea()
        {
            using (var frm = B.OpenEditor())
            {
                Block();
                List<Poly3d> rows = EtchRows(frm, f =>
                {
                    ((UniEdit)B.Field(f, "Stepover")).Value = 5;
                    B.Click(f, "Calculate");
                    ((UniEdit)B.Field(f, "Right")).Value = 5;
                    B.Click(f, "Calculate");
                });
                Assert.Equal(5, rows.SelectMany(r => Enumerable.Range(0, r.NodeCount).Select(i => r[i].x)).Max(), 6);
            }
        }

        /// <summary>Etch by contours with a stepover (50) larger than the block's top gives no rows (setting up its progress for none threw).</summary>
        [Fact]
        public void EtchByContoursWithAStepoverLargerThanTheAreaGivesNoRows()
        {
            using (var frm = B.OpenEditor())
            {
                Block();
                Exception error = null;
                List<Poly3d> rows = EtchRows(frm, f =>
                {
                    ((RadioButton)B.Field(f, "PContour")).Checked = true;
                    ((UniEdit)B.Field(f, "Stepover")).Value = 50;
                    try { B.Click(f, "Calculate"); }
                    catch (Exception e) { error = e; }
                });
                Assert.Null(error);
                Assert.Empty(rows);
            }
        }

        /// <summary>The line runs on from its nearer end to the plane picked (the ground: the pick lies nearest the model's bottom).</summary>
        [Fact]
        public void ExtendRunsTheCurveOnToThePickedPlane()
        {
            using (var frm = B.OpenEditor())
            {
                B.SketchXY(frm);
                BevAPI.Viewport.Add(new Line(0, 0, 5, 10, 0, 10), System.Drawing.Color.Red);
                B.Run(frm, "Extend", B.Pick(5, 0, 7.5), B.Pick(-8, 8, 0));
                Line l = B.All<Line>().Last();
                Assert.Equal(0, l.StartPoint.DistanceTo(new Point3D(0, 0, 5)), 6);
                Assert.Equal(0, l.EndPoint.DistanceTo(new Point3D(-10, 0, 0)), 6);
            }
        }

        /// <summary>
        /// The line and a sloping mesh (z = x / 2, two facets) in the editor, the line dropped onto the mesh by DropCurve, its
        /// question answered No, with the fixture's closer held (on its own timer it could close the question first).
        /// </summary>
        static void DropOntoSlope(B3D5XV2Form frm, Line line)
        {
            BevAPI.Viewport.Add(new Mesh(new[] { new Point3D(0, 0, 0), new Point3D(10, 0, 5), new Point3D(10, 20, 5), new Point3D(0, 20, 0) },
                new[] { new IndexTriangle(0, 1, 2), new IndexTriangle(0, 2, 3) }), System.Drawing.Color.Gray);
            BevAPI.Viewport.Add(line, System.Drawing.Color.Red);
            ProgramFixture.CloserHeld(() => B.Run(frm, "DropCurve", B.Steps(B.SelectAll, Click(5, 10, 2.5), B.Key(Keys.Return), B.Key(Keys.Return),
                () => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible) is Form box && (box.DialogResult = DialogResult.No) == DialogResult.No)));
        }

        /// <summary>A line above a sloping mesh (z = x / 2), dropped straight down onto it by its triangles.</summary>
        [Fact]
        public void DropCurveLaysTheCurveOntoTheMesh()
        {
            using (var frm = B.OpenEditor())
            {
                DropOntoSlope(frm, new Line(1, 1, 10, 9, 19, 10));
                var c = Assert.Single(B.All<CompositeCurve>());
                Assert.Equal(0, c.StartPoint.DistanceTo(new Point3D(1, 1, 0.5)), 6);
                Assert.Equal(0, c.EndPoint.DistanceTo(new Point3D(9, 19, 4.5)), 6);
                Assert.Empty(B.All<Line>());
            }
        }

        /// <summary>A line that only touches the mesh's lower facet at its start (on the diagonal) drops as one curve, with no curve of no length beside it.</summary>
        [Fact]
        public void DropCurveMakesNoCurveWhereTheLineOnlyTouchesAFacet()
        {
            using (var frm = B.OpenEditor())
            {
                DropOntoSlope(frm, new Line(1, 2, 10, 1, 18, 10));
                Assert.Equal(16, Assert.Single(B.All<CompositeCurve>()).Length(), 6);
            }
        }

        /// <summary>Measure draws the dimension of the two points picked, with its length as text.</summary>
        [Fact]
        public void MeasureDimensionsTheTwoPicks()
        {
            using (var frm = B.OpenEditor())
            {
                B.SketchXY(frm);
                List<KeyValuePair<Line, string>> dims = null;
                B.Run(frm, "Measure", B.Pick(0, 0), B.Pick(30, 40), () =>
                {
                    // The command's dimensions, from its overlay painter.
                    var overlay = (Delegate)typeof(Bev5xViewport).GetField("OverlayEventFull", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(BevAPI.Viewport);
                    object cmd = overlay.GetInvocationList().Select(h => h.Target).Single(t => t?.GetType().Name == "CommandMeasure");
                    dims = (List<KeyValuePair<Line, string>>)B.Field(cmd, "dims");
                    return true;
                });
                var d = Assert.Single(dims);
                Assert.Equal(50, d.Key.Length(), 1);
                Assert.StartsWith("50.0", d.Value);
            }
        }

        /// <summary>The data point window's Add takes the point picked on the block's top into the model's data points.</summary>
        [Fact]
        public void DataPointsAddsThePickedPoint()
        {
            using (var frm = B.OpenEditor())
            {
                Block();
                BevAPI.SetSketchPlane(new Plane(new Point3D(0, 0, 5), Vector3D.AxisZ));
                B.Run(frm, "DataPoints", InputDriver.Later(B.Window<DataPointsForm>(f => B.Click(f, "AddBtn"))), B.Pick(5, 10, 5), B.Key(Keys.Return),
                    B.Window<DataPointsForm>(f => f.Close()));
                DataPoint dp = Assert.Single(BevAPI.Viewport.DataPoints);
                Assert.Equal(0, new Point3D(dp.X, dp.Y, dp.Z).DistanceTo(new Point3D(5, 10, 5)), 1);
            }
        }

        /// <summary>The Z position window moves the model so its top stands at the height typed, and its third button sets it on Z 0.</summary>
        [Fact]
        public void ZPositionMovesTheModelToTheHeightGiven()
        {
            using (var frm = B.OpenEditor())
            {
                Mesh m = Block();
                B.Run(frm, "zposition", B.Window<ZPositionForm>(f =>
                {
                    ((UniEdit)B.Field(f, "uniEdit2")).Value = 12;
                    B.Click(f, "button1");
                }));
                Assert.Equal(7, m.BoxMin.Z, 6);
                Assert.Equal(12, m.BoxMax.Z, 6);
                B.Run(frm, "zposition", B.Window<ZPositionForm>(f => B.Click(f, "button3")));
                Assert.Equal(0, m.BoxMin.Z, 6);
            }
        }

        /// <summary>A circle offset outwards is the circle 2 larger (it came out as a point: the circle was taken for an open arc).</summary>
        [Fact]
        public void OffsetOfACircleKeepsItsDistance()
        {
            using (var frm = B.OpenEditor())
            {
                B.SketchXY(frm);
                BevAPI.Viewport.Add(new Circle(0, 0, 0, 10), System.Drawing.Color.Red);
                B.Run(frm, "Offset", B.Pick(10, 0), B.Pick(0, 0), B.Pick(0, 2), B.Pick(13, 0));
                var c = Assert.Single(B.All<CompositeCurve>());
                Assert.Equal(2 * Math.PI * 12, c.Length(), 0);
                Assert.All(c.Vertices, v => Assert.Equal(12, v.DistanceTo(Point3D.Origin), 1));
            }
        }

        /// <summary>
        /// A DXF opened in the editor gives each entity once (the viewport's DoWork added them and
        /// AddTo again), and its block insert exploded at the insert's scale (circles kept their size).
        /// </summary>
        [Fact]
        public void OpeningADxfGivesItsEntitiesOnceAndItsBlockAtScale()
        {
            string fname = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "bevel-open.dxf");
            System.IO.File.WriteAllText(fname, string.Join("\n", ("0 SECTION 2 BLOCKS 0 BLOCK 2 B1 10 0 20 0 0 CIRCLE 10 0 20 0 40 2 0 ENDBLK 0 ENDSEC " +
                "0 SECTION 2 ENTITIES 0 LINE 10 0 20 0 11 10 21 0 0 INSERT 2 B1 10 80 20 10 41 2 42 2 43 2 0 ENDSEC 0 EOF").Split(' ')));
            using (var frm = B.OpenEditor())
            {
                B3D5XV2Form.OpenFile(fname, false, false);
                Assert.Single(B.All<Line>());
                var c = Assert.Single(B.All<Circle>());
                Assert.Equal(4, c.Radius, 6);
                Assert.Equal(0, c.Center.DistanceTo(new Point3D(80, 10, 0)), 6);
            }
        }

        /// <summary>
        /// A job saved and read again (its contents, past the file's header) keeps its toolpath's
        /// microjoint: lead-in 2, lead-out 5, no tilted piercing, speed-up (the two lengths came
        /// back swapped).
        /// </summary>
        [Fact]
        public void ASavedJobReadAgainKeepsTheMicrojointsLeads()
        {
            using (var frm = BevelJobs2Tests.TwoToolpaths())
            {
                ToolPathBlock Block(EntityToolPath tp) => (ToolPathBlock)BevAPI.Viewport.Blocks[tp.BlockName];
                Block(B.All<EntityToolPath>()[0]).MicroJoints.Add(new Microjoint5X(new Point3D(0, 0, 0), 0.5, 3, 2, 5, PiercingType.Stationary, false, true));
                Type io = typeof(B3D5XV2Form).Assembly.GetType("Cam2d2.Bev5xV2.SaveLoad");
                var ms = new System.IO.MemoryStream();
                io.GetMethod("Save", BindingFlags.NonPublic | BindingFlags.Static, null, new[] { typeof(Bev5xViewport), typeof(System.IO.BinaryWriter) }, null).Invoke(null, new object[] { BevAPI.Viewport, new System.IO.BinaryWriter(ms) });
                BevAPI.Viewport.Clear();
                ms.Position = 0;
                io.GetMethod("Load", BindingFlags.NonPublic | BindingFlags.Static, null, new[] { typeof(Bev5xViewport), typeof(System.IO.BinaryReader) }, null).Invoke(null, new object[] { BevAPI.Viewport, new System.IO.BinaryReader(ms) });
                Microjoint5X mj = Assert.Single(B.All<EntityToolPath>().SelectMany(tp => Block(tp).MicroJoints));
                Assert.Equal(new[] { 2.0, 5 }, new[] { mj.lin, mj.lout });
                Assert.False(mj.TiltedPiercing);
                Assert.True(mj.SpeedUp);
            }
        }

        /// <summary>
        /// An STL read in is one mesh whose facets share their corners, so the editor's mesh face
        /// selection keeps a flat plane of two facets whole and a click on it deletes it all (the
        /// facets came in apart: the plane split in two and one half was left).
        /// </summary>
        [Fact]
        public void AClickDeletesAWholeStlPlane()
        {
            string stl = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "bevel-plane.stl");
            System.IO.File.WriteAllText(stl, "solid s\nfacet normal 0 0 1\nouter loop\nvertex 0 0 0\nvertex 10 0 0\nvertex 10 20 0\nendloop\nendfacet\n" +
                "facet normal 0 0 1\nouter loop\nvertex 0 0 0\nvertex 10 20 0\nvertex 0 20 0\nendloop\nendfacet\nendsolid s\n");
            using (var frm = B.OpenEditor())
            {
                B3D5XV2Form.OpenFile(stl, false, false);
                B.Run(frm, "Delete", Click(8, 2, 0), B.Key(Keys.Return));
                Assert.Empty(B.All<Mesh>());
            }
        }

        /// <summary>
        /// NCReader3D draws the file's moves from the base point picked, here with the head's axis
        /// letters A and B typed in: the rapid and the two cuts (the window threw as it was made:
        /// its empty arc mode entries matched the translator's empty text, and the change handler
        /// read the file before the window had it).
        /// </summary>
        [Fact]
        public void NCReader3DDrawsTheMovesOfTheFileFromTheBasePoint()
        {
            string nc = System.IO.Path.Combine(System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "bevel-read")).FullName, "bevel-read.nc");
            System.IO.File.WriteAllText(nc, "G0 X10 Y5\nG1 X20 Y5\nG1 X20 Y15\n");
            using (var frm = B.OpenEditor())
            {
                B.SketchXY(frm);
                var moves = new List<devDept.Eyeshot.Entities.Entity>();
                B.Run(frm, "NCReader3D", B.Pick(0, 0), InputDriver.FileName(nc), B.Window<NCReader3DForm>(f =>
                {
                    ((TextBox)B.Field(f, "MajorAxis")).Text = "A";
                    ((TextBox)B.Field(f, "MinorAxis")).Text = "B";
                    f.GetType().GetMethod("MajorAxis_Validated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { null, EventArgs.Empty });
                    moves.AddRange(((List<devDept.Eyeshot.Entities.Entity>)B.Field(f, "Rapids")).Take(1).Concat(((List<devDept.Eyeshot.Entities.Entity>)B.Field(f, "Lines")).Skip(1)));
                    f.Close();
                }));
                Assert.Equal(new[] { 0.0, 0, 10, 5, 10, 5, 20, 5, 20, 5, 20, 15 },
                    moves.Cast<Line>().SelectMany(l => new[] { l.StartPoint.X, l.StartPoint.Y, l.EndPoint.X, l.EndPoint.Y }).Select(v => Math.Round(v, 1)));
            }
        }

        /// <summary>
        /// Align lays the model on the face picked (its side at x = 10, a surface): the face lies
        /// on Z 0 under the model's middle and the far edge (the line at x = 0) 10 above it (the
        /// devDept stand-in's surfaces gave no triangles to pick and did not move).
        /// </summary>
        [Fact]
        public void AlignLaysThePickedFaceOnTheGround()
        {
            using (var frm = B.OpenEditor())
            {
                Surface face = devDept.Eyeshot.Entities.Region.CreateRectangle(Plane.YZ, 0, 0, 20, 5).ConvertToSurface();
                face.Translate(10, 0, 0);
                BevAPI.Viewport.Add(face, System.Drawing.Color.Gray);
                Line edge = B.AddLine(0, 0, 0, 20);
                B.Run(frm, "Align", B.Pick(10, 10, 2.5));
                Assert.All(face.Vertices, v => Assert.Equal(0, v.Z, 6));
                Assert.Equal(0, face.PointAt(0.5, 0.5).DistanceTo(new Point3D(5, 10, 0)), 6);
                Assert.All(edge.Vertices, v => Assert.Equal(10, v.Z, 6));
            }
        }
    }
}
