using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using Turtle;
using Xunit;
using static Tests.Host.InputDriver;

namespace Tests.Host
{
    /// <summary>
    /// Faults the jobs showed, each where the job meets it: a dashed line type drawn, an outline
    /// filled on the display, the app list saved and read back, a point inside a circle made of two
    /// arcs.
    /// </summary>
    [Collection("Program")]
    public class FaultTests
    {
        [Fact]
        public void ADashedLineTypeIsDrawnWithGapsAfterAContinuousEntity()
        {
            var drw = new Drawing();
            var solid = new EntityLine(0, 10, 190, 10) { LineTypeID = LineTypeID.Continuous };
            var dashed = new EntityLine(0, 30, 190, 30) { LineTypeID = LineTypeID.Dashed };
            var pic = new PictureWinRGB(200, 40);
            using (var p = new PainterWinRGB(pic))
            {
                p.Clear(0);
                foreach (Entity e in new Entity[] { solid, dashed })
                    e.DirectDraw(p, drw.CreateRegenData(), DirectDrawMode.Normal, drw);
            }
            Func<int, int> gaps = y => Enumerable.Range(0, 190).Count(x => pic.GetPixel(x, y) == 0);
            Assert.Equal(0, gaps(10));
            Assert.True(gaps(30) > 20);
        }

        [Fact]
        public void AnOutlineWithASpikeAlongARowIsFilledOnTheDisplay()
        {
            // A small text's glyphs, rounded to pixels, run out and back along one row; the fill
            // read a crossing past the row's last and threw, so the screen drew nothing after it.
            var path = new GFXPath();
            path.MoveTo(0, 0);
            foreach (var pt in new[] { new[] { 8, 0 }, new[] { 8, 4 }, new[] { 4, 4 }, new[] { 8, 4 }, new[] { 8, 8 }, new[] { 0, 8 } })
                path.LineTo(pt[0], pt[1]);
            path.CloseSubPath();
            var pic = new PictureWinRGB(10, 10);
            using (var p = new PainterWinRGB(pic) { Color = 0xffffff })
            {
                p.Clear(0);
                p.FillPath(path);
            }
            Assert.Equal(0xffffff, pic.GetPixel(2, 2));
        }

        /// <summary>
        /// A sheet given a picture as its texture (the sheet window fits an image to it: the
        /// picture's pixels mapped by the image's matrix) shows the picture at that size: here two
        /// pixels, red and blue, ten units each. The texture never showed (the sheet colour was
        /// filled), and a picture fill was laid in screen pixels.
        /// </summary>
        [Fact]
        public void ASheetsPictureTextureIsDrawnInTheDrawingsUnits()
        {
            var drw = new Drawing();
            var bmp = new System.Drawing.Bitmap(2, 1);
            bmp.SetPixel(0, 0, System.Drawing.Color.Red);
            bmp.SetPixel(1, 0, System.Drawing.Color.Blue);
            var sheet = new Cam2d2.EntitySheet("", new Region2d(new Extents2d(0, 0, 20, 10).ToPoly()), 0) { Texture = new Texture(bmp), ShowText = false };
            sheet.PatternTransform = Matrix2d.CreateScaling(10);
            var pic = new PictureWinRGB(200, 100);
            using (var p = new PainterWinRGB(pic) { Transform = Transform2.Scale(10) })
            {
                p.Clear(0);
                sheet.DirectDraw(p, drw.CreateRegenData(), DirectDrawMode.Normal, drw);
            }
            Assert.Equal(new[] { 0xFF0000, 0x0000FF }, new[] { pic.GetPixel(50, 50), pic.GetPixel(150, 50) });
        }

        /// <summary>
        /// A selected fill is marked by a cross hatch over it, so it still shows between the
        /// hatch lines (the selection filled it solid black).
        /// </summary>
        [Fact]
        public void ASelectedFillIsCrossHatchedOverItsColour()
        {
            var drw = new Drawing();
            var hatch = new EntityHatch(new Extents2d(0, 0, 20, 10).ToPoly(), HatchStyle.Solid, 0, 1, new Point2d(0, 0)) { Color = 3 };
            var pic = new PictureWinRGB(200, 100);
            using (var p = new PainterWinRGB(pic) { Transform = Transform2.Scale(10) })
                foreach (DirectDrawMode mode in new[] { DirectDrawMode.Normal, DirectDrawMode.Selected })
                    hatch.DirectDraw(p, drw.CreateRegenData(), mode, drw);
            var row = Enumerable.Range(40, 20).Select(x => pic.GetPixel(x, 49)).ToList();
            Assert.Contains(ColorUtil.DORROTRAIntToRGB(3), row);
            Assert.Contains(0, row);
        }

        [Fact]
        public void TheAppListSavedIsTheOneLoadedBack()
        {
            string file = CoreAPI.PathData + "/CustomApps.cfg";
            string before = File.Exists(file) ? File.ReadAllText(file) : null;
            var apps = CoreAPI.LoadedApps.ToList();
            try
            {
                CoreAPI.LoadedApps.Clear();
                CoreAPI.LoadedApps.Add(new LoadedApp("/tmp/fault-a.lsp", "A", "G", new System.Drawing.Bitmap(16, 16), true, false, null, "1"));
                CoreAPI.LoadedApps.Add(new LoadedApp("/tmp/fault-b.lsp", "B", "G", null, false, false, null, "2"));
                Exception error = null;
                // The dialog's OK as a user presses it: the list is saved, then the toolbar is made from the file.
                Run(Registered("DALVEREX.DORROTRA.CommandAppLoad"), Dialog<CommandAppLoad>(f =>
                {
                    try { typeof(CommandAppLoad).GetMethod("button2_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { null, EventArgs.Empty }); }
                    catch (Exception e) { error = e; }
                }));
                Assert.Null(error);
                Assert.Equal("A G /tmp/fault-a.lsp True True 1, B G /tmp/fault-b.lsp False False 2",
                    string.Join(", ", CoreAPI.LoadedApps.Select(l => string.Join(" ", l.Name, l.Group, l.Path, l.Used, l.Image != null, l.UniqueID))));
            }
            finally
            {
                if (before == null) File.Delete(file); else File.WriteAllText(file, before);
                CoreAPI.LoadedApps.Clear();
                CoreAPI.LoadedApps.AddRange(apps);
            }
        }

        /// <summary>The palette is the light-background one before any background sets it (it was null: the field read the table before its initializer ran).</summary>
        [Fact]
        public void ThePaletteIsSetBeforeABackgroundIsChosen()
        {
            // A domain of its own, where the program's classes start afresh.
            AppDomain domain = AppDomain.CreateDomain("palette", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(ReadPaletteEntry);
                Assert.Equal(0, domain.GetData("entry7"));
            }
            finally { AppDomain.Unload(domain); }
        }

        static void ReadPaletteEntry() => AppDomain.CurrentDomain.SetData("entry7", ColorUtil.CurrentPalette[7]);

        /// <summary>The app list reordered in the dialog, the dialog then closed by its close box (not Cancel), is the list as it was.</summary>
        [Fact]
        public void TheAppListIsKeptWhenItsDialogIsClosedByTheCloseBox()
        {
            var apps = CoreAPI.LoadedApps.ToList();
            try
            {
                CoreAPI.LoadedApps.Clear();
                CoreAPI.LoadedApps.Add(new LoadedApp("/tmp/fault-a.lsp", "A", "G", null, true, false, null, "1"));
                CoreAPI.LoadedApps.Add(new LoadedApp("/tmp/fault-b.lsp", "B", "G", null, true, false, null, "2"));
                Run(Registered("DALVEREX.DORROTRA.CommandAppLoad"), Dialog<CommandAppLoad>(f =>
                {
                    var grid = Get<System.Windows.Forms.DataGridView>(f, "dataGridView1");
                    grid.ClearSelection();
                    grid.Rows[1].Selected = true;
                    Click(f, "button7_Click");
                }, System.Windows.Forms.DialogResult.Cancel));
                Assert.Equal("A, B", string.Join(", ", CoreAPI.LoadedApps.Select(l => l.Name)));
            }
            finally
            {
                CoreAPI.LoadedApps.Clear();
                CoreAPI.LoadedApps.AddRange(apps);
            }
        }

        [Fact]
        public void ACircleOfTwoArcsContainsThePointsOnTheirChord()
        {
            // Half circles on the diagonal (their chord), either way round, and a quarter with its three quarters.
            double r = 10, q = Math.PI / 4;
            foreach (var c in new[] { new[] { q, Math.PI, 1 }, new[] { q, -Math.PI, -1 }, new[] { 0, Math.PI / 2, 1 } })
            {
                Point2d a = new Point2d(r * Math.Cos(c[0]), r * Math.Sin(c[0])), b = new Point2d(r * Math.Cos(c[0] + c[1]), r * Math.Sin(c[0] + c[1]));
                var circle = new Poly2d();
                circle.Add(new PolyPoint2d(a.x, a.y, Math.Tan(c[1] / 4)));
                circle.Add(new PolyPoint2d(b.x, b.y, c[2] * Math.Tan((2 * Math.PI - Math.Abs(c[1])) / 4)));
                circle.Closed = true;
                for (double t = 0.05; t < 1; t += 0.05)
                    Assert.True(circle.Contains(new Point2d(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t)), c[0] + " " + t);
                Assert.False(circle.Contains(new Point2d(a.x + (a.x - b.x) * 0.05, a.y + (a.y - b.y) * 0.05)));
            }
        }
    }
}
