using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Cam2d2;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using DORROTRA.ILISP;
using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// The parts the program joins in: its LISP engine (on the LISP library) and LISP editor console, its camera request
    /// code, the image tracer, the trajectory calculator's G-code parser and the acceleration profile.
    /// </summary>
    [Collection("Program")]
    public class JoinsTests
    {
        const string NewId = "873639c9-3772-4fc5-8f34-49c12dff789b";

        [Fact]
        public void TheProgramsLispEngineRunsAScriptThatDrawsALine()
        {
            Program.MainForm.GetUserCommand(NewId).Execute();
            Drawing drw = CoreAPI.CurrentDrawing;
            using (var L = new DORROTRALispEngine())
            {
                // The script names are hidden strings (empty here), so the test names the host's own handler.
                MethodInfo addLine = typeof(DORROTRALispEngine).GetMethod("LISPAddLine", BindingFlags.NonPublic | BindingFlags.Instance);
                L.Defun("test-line", (LispSharpDelegate)Delegate.CreateDelegate(typeof(LispSharpDelegate), L, addLine));
                L.DoString("(test-line '(0 0) '(10 5))", "test");
            }
            var line = Assert.IsType<EntityLine>(drw.ModelSpace.Data.Entities.Last.Data);
            Assert.Equal(10, line.Line.End.X, 6);
            Assert.Equal(5, line.Line.End.Y, 6);
        }

        [Fact]
        public void TheCameraRequestGetsTheImageFromALocalServer()
        {
            var ms = new MemoryStream();
            using (var bmp = new Bitmap(8, 6))
                bmp.Save(ms, ImageFormat.Png);
            byte[] reply = ms.ToArray().Concat(System.Text.Encoding.ASCII.GetBytes("DATAEND")).ToArray();
            var server = new TcpListener(IPAddress.Loopback, 1646);
            server.Start();
            string asked = null;
            var serve = new Thread(() =>
            {
                using (TcpClient c = server.AcceptTcpClient())
                {
                    var buf = new byte[64];
                    asked = System.Text.Encoding.ASCII.GetString(buf, 0, c.GetStream().Read(buf, 0, buf.Length));
                    c.GetStream().Write(reply, 0, reply.Length);
                    Thread.Sleep(500);
                }
            });
            serve.Start();
            try
            {
                Bitmap got = CommandICAMSnap.RequestImage(new IPEndPoint(IPAddress.Loopback, 1646), "snap");
                Assert.NotNull(got);
                Assert.Equal(new Size(8, 6), got.Size);
                serve.Join();
                Assert.Equal("snap", asked);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void TheImageTracerTracesAFilledSquareIntoOneContour()
        {
            var grid = new BitGrid(30, 30);
            for (int x = 10; x < 20; x++)
                for (int y = 10; y < 20; y++)
                    grid[x, y] = true;
            Region2d raw, fitted;
            ImageTracer.Tracer.Trace(grid, out raw, out fitted, new ImageTracer.TracerSettings());
            Assert.Equal(1, raw.PolyCount);
            List<Point2d> pts = raw.GetPoints();
            Assert.InRange(pts.Min(p => p.X), 9, 11);
            Assert.InRange(pts.Max(p => p.X), 19, 21);
            Assert.NotEqual(0, fitted.PolyCount);
        }

        [Fact]
        public void TheTrajectoryCalculatorFollowsModalMovesAndIncrementalMode()
        {
            var data = TrajectoryCalculator.CNCParser.ParseGCode("G0 X10 Y0\n(comment)\nG1 Y10\nG91 X5\nG2 X-5 I0 J5", new TrajectoryCalculator.CNCParserSettings());
            Assert.Equal(new[] { 1, 3, 4, 5 }, data.Select(d => d.LineNumber));
            Assert.True(data[0].Rapid);
            Assert.False(data[1].Rapid);
            Assert.Equal(10, data[1].AbsPosition.Y);
            Assert.Equal(15, data[2].AbsPosition.X);
            Assert.Equal(10, data[3].AbsPosition.X);
            Assert.NotNull(data[3].ArcCenter);
            Assert.False(data[3].CCW);
        }

        [Fact]
        public void TheCameraSnapshotStaysBehindItsLicence()
        {
            Assert.Null(CommandICAMSnap.TakeSnapshot("", new Point2d(0, 0), 0, false, false));
        }

        [Fact]
        public void ACalibratedCameraPictureTracesToItsShapeInPlaceAndScale()
        {
            // A picture 200 x 100 with a black L (its foot at the bottom), a grid of 100 x 60 mm
            // whose corners are the pixels (20,20) to (120,80) counted from the bottom: 1 mm a pixel.
            var bmp = new Bitmap(200, 100);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                g.FillRectangle(Brushes.Black, 20, 20, 20, 60);
                g.FillRectangle(Brushes.Black, 20, 60, 80, 20);
            }
            var cc = new global::CaldeRo.CameraCalibration("127.0.0.1", "Bench", 2, 2, 100, 60, 0, 1000) { HaveValidPoints = true };
            cc.MappedPoints[0, 0] = new PointF(20, 20);
            cc.MappedPoints[1, 0] = new PointF(120, 20);
            cc.MappedPoints[0, 1] = new PointF(20, 80);
            cc.MappedPoints[1, 1] = new PointF(120, 80);
            var pic = global::CaldeRo.Camera.GetCalibratedImageFromRawImage(cc, global::CaldeRo.CameraPicture.FromBitmap(bmp), 0, out double su, out double sv);
            InputDriver.NewDrawing();
            // Placed at the picked point as the snapshot places it (CommandICAMSnap.TakeSnapshot, behind its licence).
            global::Turtle.Picture picture;
            using (global::Turtle.Painter painter = CoreAPI.GFX.CreateDisplayPainter())
                picture = painter.CreatePictureFromSoftPicture(new global::Turtle.SoftPicture(pic.Width, pic.Height, pic.Pixels));
            DALVEREX.DORROTRA.CAD.ImageTracer.CommandImageTracer.Apply(new EntityImage(picture, 1000, 500, 0, su, sv));
            Poly2d outline = CoreAPI.CurrentDrawing.ModelSpace.Data.Entities.Single().ToPoly();
            Assert.Equal(2400, outline.Area, 0);
            Assert.Equal(1000, outline.Extents.Left, 6);
            Assert.Equal(500, outline.Extents.Bottom, 6);
            Assert.Equal(1080, outline.Extents.Right, 6);
            Assert.Equal(560, outline.Extents.Top, 6);
            Assert.True(new Region2d(new Poly2d[] { outline }).Contains(new Point2d(1070, 510)));
        }

        [Fact]
        public void TheAccelerationProfileAcceleratesCruisesAndStops()
        {
            var cc = new GalilHMI.AccelerationCalculator();
            // Feed 10 over 100 from and to standstill, acceleration 10: 1 s up, 9 s at feed, 1 s down.
            Assert.Equal(11, cc.Init(10, 10, 0, 0, 10, 10, 100), 6);
            Assert.Equal(5, cc.GetFeed(0.5), 6);
            Assert.Equal(10, cc.GetFeed(5.5), 6);
            Assert.Equal(1, cc.GetPar(11), 3);
        }

        [Fact]
        public void TheFeedAtAPlaceFollowsTheRampNotTheAverageSpeed()
        {
            var cc = new GalilHMI.AccelerationCalculator();
            // 0 to 10 over the first 5 at acceleration 10: a quarter of the way up, v = sqrt(2 * 10 * 1.25) = 5.
            cc.Init(10, 10, 0, 0, 10, 10, 100);
            Assert.Equal(5, cc.GetFeedPar(0.0125), 6);
            // The program's own trial profile: programmed 10 to 30 over 30, braking at 30 to a stop from 19.6 on.
            cc.Init(10, 30, 10, 0, 30, 30, 30);
            Assert.Equal(Math.Sqrt(100 + 2 * (800.0 / 60) * 15), cc.GetFeedPar(0.5), 6);
            Assert.Equal(Math.Sqrt(2 * 30 * 3), cc.GetFeedPar(0.9), 6);
        }

        [Fact]
        public void ASegmentEnteredAtItsFeedBrakesFromThatFeedAtTimeZero()
        {
            var cc = new GalilHMI.AccelerationCalculator();
            // In at feed 10, braking at 10 to a stop over 5: 1 s, feed 10 at the start.
            Assert.Equal(1, cc.Init(10, 10, 10, 0, 10, 10, 5), 9);
            Assert.Equal(10, cc.GetFeed(0), 9);
        }

        [Fact]
        public void TheLookAheadSlowsForAGentleCornerByItsRoundingArc()
        {
            // A 45 degree turn between two 100 long lines, chord error 0.1: the rounding arc has
            // r = 0.1 sin(67.5) / (1 - sin(67.5)) = 1.2137, so the joint feed is sqrt(2 * 400 * r).
            var pts = new[] { new Point3d(0, 0, 0), new Point3d(100, 0, 0), new Point3d(100 + 100 / Math.Sqrt(2), 100 / Math.Sqrt(2), 0) };
            var segs = new List<GalilHMI.LookAheadSegment>();
            for (int i = 0; i < 2; i++)
                segs.Add(new GalilHMI.LookAheadSegment(null, new Arc3d(pts[i], new Point3d((pts[i].x + pts[i + 1].x) / 2, (pts[i].y + pts[i + 1].y) / 2, 0), pts[i + 1]),
                    300, 300, Vector3d.ZAxis, Vector3d.ZAxis, 400, 400));
            GalilHMI.LookAhead.Calculate(segs, 10, 0.1);
            double s = Math.Sin(67.5 * Math.PI / 180);
            Assert.Equal(Math.Sqrt(800 * 0.1 * s / (1 - s)), segs[0].EndFeed, 6);
            Assert.Equal(segs[0].EndFeed, segs[1].StartFeed, 9);
        }

        [Fact]
        public void TheGCodeParserTakesG70InchValuesInMillimetres()
        {
            var data = TrajectoryCalculator.CNCParser.ParseGCode("G70 G2 X1 Y2 I0.5 J0\nG71 G1 X1", new TrajectoryCalculator.CNCParserSettings());
            Assert.Equal(new[] { 25.4, 50.8, 12.7, 1 }, new[] { data[0].AbsPosition.X, data[0].AbsPosition.Y, data[0].ArcCenter.x, data[1].AbsPosition.X }.Select(v => Math.Round(v, 9)));
        }

        [Fact]
        public void TheGCodeParserFindsTheArcCenterFromTheRadiusWord()
        {
            var data = TrajectoryCalculator.CNCParser.ParseGCode("G1 X10 Y0\nG2 X0 Y10 R10", new TrajectoryCalculator.CNCParserSettings());
            Assert.Equal(new[] { 10.0, 10.0 }, new[] { data[1].ArcCenter.x, data[1].ArcCenter.y }.Select(v => Math.Round(v, 9)));
        }

        [Fact]
        public void TheGCodeParserPutsEachVariableByItsWholeNumber()
        {
            var data = TrajectoryCalculator.CNCParser.ParseGCode("#1=5\n#12=7\nG1 X#12 Y#1", new TrajectoryCalculator.CNCParserSettings());
            Assert.Equal(7, data.Single().AbsPosition.X);
            Assert.Equal(5, data.Single().AbsPosition.Y);
        }

        [Fact]
        public void TheCentreLineOfAStrokeRunsMidStroke()
        {
            // A stroke 30 pixels long and 3 thick: its outline is y 10 to 13, so its centre line runs at y 11.5.
            var grid = new BitGrid(40, 20);
            for (int x = 5; x < 35; x++)
                for (int y = 10; y < 13; y++)
                    grid[x, y] = true;
            Region2d raw, fitted;
            ImageTracer.Tracer.Trace(grid, out raw, out fitted, new ImageTracer.TracerSettings { CenterLine = true });
            Poly2d line = Assert.Single(fitted.Polys);
            Assert.False(line.Closed);
            Assert.All(line.Points, p => Assert.Equal(11.5, p.Y, 9));
            // As long as the stroke, less up to its thickness at the ends.
            Assert.InRange(line.Length, 26, 30);
        }

        [Fact]
        public void ThinningKeepsAStrokeTwoPixelsThickOnTheDiagonal()
        {
            // Rows 5 to 29, two pixels a row stepping one right a row: thinned, every row keeps a pixel.
            var grid = new BitGrid(40, 40);
            for (int i = 5; i < 30; i++)
                grid[i, i] = grid[i + 1, i] = true;
            ImageTracer.ThinImage.Compute(grid);
            Assert.All(Enumerable.Range(5, 25), y => Assert.Contains(Enumerable.Range(0, 40), x => grid[x, y]));
        }

        [Fact]
        public void TheLispEditorConsoleEvaluatesWhatIsTypedAfterThePrompt()
        {
            Type formType = typeof(MainForm).Assembly.GetTypes().First(t => t.Name == "LispEditForm3");
            using (var form = (Form)System.Activator.CreateInstance(formType, BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { new DORROTRALispEngine() }, null))
            {
                var console = (Control)formType.GetField("console", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                console.Text += "(+ 1 (* 2 3))";
                console.GetType().GetProperty("CurrentPos").SetValue(console, console.Text.Length);
                var key = new KeyEventArgs(Keys.Return);
                formType.GetMethod("syntaxEdit1_KeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { console, key });
                Assert.True(key.Handled);
                Assert.EndsWith("(+ 1 (* 2 3))" + Environment.NewLine + "7" + Environment.NewLine + "> ", console.Text);
            }
        }
    }
}
