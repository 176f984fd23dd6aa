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
