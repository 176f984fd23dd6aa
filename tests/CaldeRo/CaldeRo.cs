/*
 * Tests for the CaldeRo camera code: saving and reloading a calibration through a file, checking
 * IP strings, warping a raw picture through a calibration grid with and without a thickness
 * correction, and fetching snapshots over HTTP or from a TCP server that is sent a command. Each
 * test builds its own inputs. The synthetic pictures encode each pixel's own coordinates in its
 * value, so every expected pixel shows where it was sampled from. The network tests run a loopback
 * server on a task and wait on it afterwards to confirm it served every request.
 */
using System.Drawing;
using System.IO;
using CaldeRo;
using Xunit;
using System.Drawing.Imaging;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Tests.CaldeRo
{
    public class CameraCalibrationTests
    {
        [Fact]
        public void SaveThenLoadKeepsGridPointsAndAddress()
        {
            var cc = new CameraCalibration("127.0.0.1", "Bench", 2, 2, 100, 50, 1, 300);
            cc.HaveValidPoints = true;
            cc.WorldPoints = new PointF[2, 2];
            cc.MappedPoints = new PointF[2, 2];
            // Only this one mapped point is non-zero, so a load that dropped the array contents
            // would fail the check below.
            cc.MappedPoints[1, 1] = new PointF(640, 480);
            string file = Path.GetTempFileName();
            cc.Save(file);
            var back = CameraCalibration.Load(file);
            File.Delete(file);
            Assert.Equal("127.0.0.1", back.ID);
            Assert.Equal(new PointF(640, 480), back.MappedPoints[1, 1]);
            Assert.Equal(100.0, back.DX);
        }
    }
}

namespace Tests.CaldeRo
{
    public class CameraTests
    {
        // A picture 200x100 whose pixel (x,y), counted from the bottom as CameraPicture does, has
        // green x and blue y.
        static byte[] PatternPng()
        {
            using (var bmp = new Bitmap(200, 100, PixelFormat.Format32bppArgb))
            {
                // Rows are filled from the top, so blue 99 - i gives the bottom row blue 0.
                for (int i = 0; i < 100; i++)
                    for (int x = 0; x < 200; x++)
                        bmp.SetPixel(x, i, Color.FromArgb(255, 0, x, 99 - i));
                var ms = new MemoryStream();
                bmp.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        // 3x2 grid over 100x50 world units, mapped onto picture columns 20, 60, 180 (unequal cells)
        // and rows 10, 90.
        static CameraCalibration Grid(string id)
        {
            var cc = new CameraCalibration(id, "Bench", 3, 2, 100, 50, 1, 301);
            cc.HaveValidPoints = true;
            float[] xs = { 20, 60, 180 }, ys = { 10, 90 };
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 2; j++)
                    cc.MappedPoints[i, j] = new PointF(xs[i], ys[j]);
            return cc;
        }

        /// <summary>
        /// Packs green into bits 8 to 15 and blue into the low byte, with red and alpha zero; for
        /// example Rgb(40, 50) is 40 * 256 + 50 = 10290.
        /// </summary>
        static int Rgb(int g, int b) { return (g << 8) | b; }

        [Fact]
        public void StringIsValidIPAcceptsDottedQuadsOnly()
        {
            Assert.True(Camera.StringIsValidIP("127.0.0.1"));
            Assert.False(Camera.StringIsValidIP("256.0.0.1"));
            Assert.False(Camera.StringIsValidIP("127.0.1"));
            Assert.False(Camera.StringIsValidIP("cam-uuid"));
            Assert.False(Camera.StringIsValidIP("127.0.0.1:80/snap.png"));
            Assert.False(Camera.StringIsValidIP(" "));
        }

        [Fact]
        public void GetCalibratedImageMapsEachGridCellOntoItsQuadAndScalesForSheetThickness()
        {
            var src = new CameraPicture(200, 100);
            for (int y = 0; y < 100; y++)
                for (int x = 0; x < 200; x++)
                    src.SetPixel(x, y, Rgb(x, y));
            var cc = Grid("127.0.0.1");

            // The grid spans columns 20 to 180 and rows 10 to 90, so the output is 160x80. Each
            // output pixel covers 100/160 = 50/80 = 0.625 world units. Each world cell becomes 80
            // output pixels wide, so x 40 samples the middle of source columns 20 to 60, and x 120
            // the middle of 60 to 180.
            var p = Camera.GetCalibratedImageFromRawImage(cc, src, 1, out double sx, out double sy);
            Assert.Equal(160, p.Width);
            Assert.Equal(80, p.Height);
            Assert.Equal(0.625, sx);
            Assert.Equal(0.625, sy);
            Assert.Equal(Rgb(40, 50), p.GetPixel(40, 40));   // middle of the narrow cell
            Assert.Equal(Rgb(120, 50), p.GetPixel(120, 40)); // middle of the wide cell

            // A sheet 100 thicker than the jig, lens 300 above the jig: grid spread 1.5 times about
            // the picture centre.
            p = Camera.GetCalibratedImageFromRawImage(cc, src, 101, out sx, out sy);
            // Spreading about centre column 100 by 1.5 moves columns 20, 60 and 180 to -20, 40 and
            // 220, and rows to -10 and 110. The cell middles become columns 10 and 130, while row
            // 50 stays.
            Assert.Equal(Rgb(10, 50), p.GetPixel(40, 40));
            Assert.Equal(Rgb(130, 50), p.GetPixel(120, 40));
        }

        [Fact]
        public void TakeSnapshotFetchesOverHttpWhenIdIsAPath()
        {
            int port;
            // Binding to port 0 lets the system pick a free port, which is then released for the
            // HTTP listener.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            byte[] png = PatternPng();
            var http = new HttpListener();
            http.Prefixes.Add("http://127.0.0.1:" + port + "/");
            http.Start();
            var server = Task.Run(() =>
            {
                // Two requests are answered, one for each TakeSnapshot call below.
                for (int n = 0; n < 2; n++)
                {
                    var ctx = http.GetContext();
                    ctx.Response.OutputStream.Write(png, 0, png.Length);
                    ctx.Response.Close();
                }
            });
            try
            {
                // The id carries a port and path, so it fails the IP check and the picture is
                // fetched over HTTP. Uncalibrated, pixels come back as sent, counted from the
                // bottom, with scale 1.
                var raw = Camera.TakeSnapshot(Grid("127.0.0.1:" + port + "/snap.png"), new PointF(5, 5), 1, false, out double sx, out double sy);
                Assert.Equal(200, raw.Width);
                Assert.Equal(Rgb(7, 3), raw.GetPixel(7, 3));
                Assert.Equal(1.0, sx);

                var cal = Camera.TakeSnapshot(Grid("127.0.0.1:" + port + "/snap.png"), new PointF(5, 5), 1, true, out sx, out sy);
                Assert.Equal(160, cal.Width);
                Assert.Equal(0.625, sx);
                Assert.Equal(Rgb(120, 50), cal.GetPixel(120, 40));
                // Waiting confirms the server answered both requests.
                Assert.True(server.Wait(5000));
            }
            finally { http.Close(); }
        }

        [Fact]
        public void TakeSnapshotWithIpIdSendsCommandAndReadsImageUntilDataEnd()
        {
            byte[] png = PatternPng();
            // TakeSnapshot with a plain IP id connects to this fixed port on that address.
            var listener = new TcpListener(IPAddress.Loopback, 1646);
            listener.Start();
            string command = null;
            var server = Task.Run(() =>
            {
                using (var c = listener.AcceptTcpClient())
                {
                    var ns = c.GetStream();
                    var buf = new byte[256];
                    var got = new StringBuilder();
                    // The command ends with a dash, so reading stops once the accumulated text
                    // ends with one, however the bytes are split across reads.
                    while (!got.ToString().EndsWith("-"))
                        got.Append(Encoding.ASCII.GetString(buf, 0, ns.Read(buf, 0, buf.Length)));
                    command = got.ToString();
                    ns.Write(png, 0, png.Length);
                    Thread.Sleep(100); // the end marker arrives in a later packet
                    // The marker follows the PNG bytes, so the reader must keep reading past the
                    // image until it sees this.
                    ns.Write(Encoding.ASCII.GetBytes("DATAEND"), 0, 7);
                    Thread.Sleep(100);
                }
            });
            try
            {
                var p = Camera.TakeSnapshot(Grid("127.0.0.1"), PointF.Empty, 1, false, out double sx, out double sy);
                // Waiting before reading command also ensures the server task has finished writing
                // it.
                Assert.True(server.Wait(5000));
                Assert.Equal("/opt/vc/bin/raspistill -t 1 -o -", command);
                Assert.Equal(100, p.Height);
                // Bitmap row 0 has blue 99, so its right-hand pixel reads as (199, 99) when rows
                // are counted from the bottom.
                Assert.Equal(Rgb(199, 99), p.GetPixel(199, 99));
            }
            finally { listener.Stop(); }
        }
    }
}
