using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.DORROTRA.DataExchange;
using DALVEREX.Genamo;
using Xunit;
using static Tests.Host.InputDriver;

namespace Tests.Host
{
    /// <summary>
    /// The file commands (open, import, export, save, templates, write block, dump image) as the
    /// program runs them, and the file readers/writers the format tests leave out.
    /// </summary>
    [Collection("Program")]
    public class FileCommandTests
    {
        static readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "filecommandtests")).FullName;

        static IUserCommand Command(string type)
        {
            return (IUserCommand)System.Activator.CreateInstance(typeof(MainForm).Assembly.GetType(type), true);
        }

        static Drawing DrawingWithALine()
        {
            CommandNew.Apply();
            Drawing drw = CoreAPI.CurrentDrawing;
            CoreAPI.AddEntity(drw, new EntityLine(0, 0, 10, 0));
            return drw;
        }

        static T Internal<T>(string type, string method, params object[] args)
        {
            return (T)typeof(MainForm).Assembly.GetType(type).GetMethod(method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, args);
        }

        static string Plt(string name)
        {
            string file = Path.Combine(dir, name);
            File.WriteAllText(file, "IN;SP1;PU0,0;PD4000,0;PU;");
            return file;
        }

        [Fact]
        public void OpenReadsTheChosenFileIntoANewCurrentDrawing()
        {
            string file = Plt("open.plt");
            Run(Program.MainForm.GetUserCommand("989d3e52-16fb-42ae-a987-28d18c4ee149"), FileName(file));
            Drawing drw = CoreAPI.CurrentDrawing;
            Assert.Equal(file, drw.FileName);
            Assert.False(drw.Modified);
            Assert.Equal(100.0, ((EntityLine)Assert.Single(drw.ModelSpace.Data.Entities)).Line.Length, 6);
        }

        /// <summary>Runs Open, enters this folder in its dialog and chooses name in the list: the preview shown goes to seen, then OK (ok) or Cancel.</summary>
        static void ChooseInOpen(string name, Action<System.Drawing.Bitmap> seen, bool ok)
        {
            Run(Program.MainForm.GetUserCommand("989d3e52-16fb-42ae-a987-28d18c4ee149"), () =>
            {
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Controls.OfType<PreviewOpenDialog>().Any());
                if (form == null) return false;
                form.Controls.OfType<TextBox>().Single().Text = dir;
                form.AcceptButton.PerformClick();
                form.Controls.OfType<ListBox>().Single().SelectedItem = name;
                seen((System.Drawing.Bitmap)AllControls(form).OfType<PictureBox>().Single().Image);
                (ok ? form.AcceptButton : form.CancelButton).PerformClick();
                return true;
            });
        }

        /// <summary>Open's dialog shows the preview that the reader gives of the file chosen in its list (an ICDF file's picture).</summary>
        [Fact]
        public void OpensDialogShowsTheChosenFilesPreview()
        {
            string file = Path.Combine(dir, "preview.icdf");
            using (var bmp = new System.Drawing.Bitmap(20, 10))
            using (var png = new MemoryStream())
            using (var bw = new BinaryWriter(File.Create(file)))
            {
                bmp.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                bw.Write("ICDF");
                bw.Write((byte)1);
                bw.Write(0); // the preview record
                bw.Write((byte)0);
                bw.Write((int)png.Length);
                bw.Write(png.ToArray());
                bw.Write(999);
            }
            System.Drawing.Size shown = default;
            ChooseInOpen("preview.icdf", preview => shown = preview.Size, true);
            Assert.Equal(new System.Drawing.Size(20, 10), shown);
            Assert.Equal(file, CoreAPI.CurrentDrawing.FileName);
        }

        /// <summary>The DIG preview's info line gives a four-digit year as it is stored.</summary>
        [Fact]
        public void DigPreviewInfoGivesAFourDigitYearAsStored()
        {
            string file = Path.Combine(dir, "year.dig");
            File.WriteAllText(file, "<DIG><Preview><Year>2023</Year><Month>5</Month><Day>1</Day><Weekday>1</Weekday></Preview></DIG>");
            string info = null;
            new FileReaderDIG().GetPreviewImage(file, ref info);
            Assert.StartsWith("2023", info);
        }

        /// <summary>With "ForceFilePreview" set, a file whose reader gives no preview (HPGL) is read and drawn: its line on the view's colour, not the crossed placeholder.</summary>
        [Fact]
        public void OpensDialogDrawsAFileWithoutPreviewWhenForced()
        {
            string file = Path.Combine(dir, "force.plt");
            File.WriteAllText(file, "IN;SP1;PU0,0;PD4000,3000;PU;");
            System.Drawing.Color background = default, middle = default;
            CoreAPI.SystemVariables.ForceFilePreview = true;
            try
            {
                ChooseInOpen("force.plt", preview =>
                {
                    background = preview.GetPixel(100, 5);
                    middle = preview.GetPixel(100, 75);
                }, false);
            }
            finally { CoreAPI.SystemVariables.ForceFilePreview = false; }
            Assert.Equal(ColorUtil.RGBToColor(CoreAPI.SystemVariables.RGBGradientTop).ToArgb(), background.ToArgb());
            Assert.NotEqual(background.ToArgb(), middle.ToArgb());
        }

        /// <summary>
        /// New with a default template set is the template's drawing under a new name, shown on
        /// the drawing's tab too (the tab kept the template's file name: the changed name was
        /// shown in the window's title only).
        /// </summary>
        [Fact]
        public void NewFromTheDefaultTemplateIsItsDrawingUnderANewNameOnTheTab()
        {
            string tpl = Plt("template.plt"), before = CoreAPI.SystemVariables.DefaultTemplate;
            CoreAPI.SystemVariables.DefaultTemplate = tpl;
            try { NewDrawing(); }
            finally { CoreAPI.SystemVariables.DefaultTemplate = before; }
            Drawing drw = CoreAPI.CurrentDrawing;
            Assert.Single(drw.ModelSpace.Data.Entities);
            Assert.NotEqual(tpl, drw.FileName);
            Assert.False(drw.Modified);
            Assert.Equal(drw.FileName, Program.MainForm.toolbar.TabControl.ActiveDrawing.caption);
        }

        /// <summary>
        /// New with the default template in use elsewhere (Open refuses it) makes a drawing of the
        /// defaults and leaves the drawing open before as it was (it was renamed as the new one).
        /// </summary>
        [Fact]
        public void NewWithTheTemplateInUseLeavesTheOpenDrawingsName()
        {
            Drawing open = NewDrawing();
            string name = open.FileName, tpl = Plt("inuse.plt"), before = CoreAPI.SystemVariables.DefaultTemplate;
            CoreAPI.SystemVariables.DefaultTemplate = tpl;
            try
            {
                using (new FileStream(tpl, FileMode.Open, FileAccess.Read, FileShare.None))
                    NewDrawing();
            }
            finally { CoreAPI.SystemVariables.DefaultTemplate = before; }
            Assert.Equal(name, open.FileName);
            Assert.NotSame(open, CoreAPI.CurrentDrawing);
        }

        /// <summary>With file locking on, an opened file is held: opened again it is refused, closed it is free.</summary>
        [Fact]
        public void OpenWithFileLockingHoldsTheFileUntilItsDrawingCloses()
        {
            string file = Plt("locked.plt");
            CoreAPI.SystemVariables.UseFileLocking = true;
            try
            {
                IUserCommand open = Program.MainForm.GetUserCommand("989d3e52-16fb-42ae-a987-28d18c4ee149");
                Run(open, FileName(file));
                Drawing drw = CoreAPI.CurrentDrawing;
                Assert.True(FileLocker.IsFileLocked(file));
                Run(open, FileName(file));
                Assert.Same(drw, CoreAPI.CurrentDrawing);
                Assert.Single(CoreAPI.Drawings, d => d.FileName == file);
                Run(Command("DALVEREX.DORROTRA.CommandClose"));
                Assert.False(FileLocker.IsFileLocked(file));
            }
            finally { CoreAPI.SystemVariables.UseFileLocking = false; }
        }

        [Fact]
        public void OpenSamplesOpensTheChosenSample()
        {
            string file = Plt("sample.plt");
            Run(Command("DALVEREX.DORROTRA.Commands.CommandOpenSamples"), FileName(file));
            Assert.Equal(file, CoreAPI.CurrentDrawing.FileName);
        }

        [Fact]
        public void SaveOfADrawingNotNamedAsDigAsksForANameAndWritesThere()
        {
            Drawing drw = DrawingWithALine();
            drw.FileName = Plt("save.plt");
            string file = Path.Combine(dir, "save.svg");
            File.Delete(file);
            InputDriver.Run(new Behind(() => Internal<object>("DALVEREX.DORROTRA.CommandSave", "Apply")), FileName(file));
            Assert.True(File.Exists(file));
            Assert.Equal(file, drw.FileName);
            Assert.False(drw.Modified);
        }

        [Fact]
        public void SaveAsWritesWithTheWriterOfTheExtensionAndTakesTheName()
        {
            Drawing drw = DrawingWithALine();
            string file = Path.Combine(dir, "saveas.svgz");
            Internal<object>("DALVEREX.DORROTRA.CommandSaveAs", "Apply", file);
            Assert.Equal(file, drw.FileName);
            using (var gz = new System.IO.Compression.GZipStream(File.OpenRead(file), System.IO.Compression.CompressionMode.Decompress))
                Assert.Equal(-1, gz.ReadByte()); // the SVG writer writes nothing without its licence
            var e = Assert.Throws<TargetInvocationException>(() => Internal<object>("DALVEREX.DORROTRA.CommandSaveAs", "Apply", Path.Combine(dir, "a.xyz")));
            Assert.EndsWith("a.xyz", e.InnerException.Message);
        }

        [Fact]
        public void ExportAsksAmongTheOtherFormatsStartingAtTheLastExtension()
        {
            DrawingWithALine();
            string file = Path.Combine(dir, "export.svg"), filter = null, name = file;
            int index = 0;
            IFileWriter writer = null;
            Func<bool> look = () =>
            {
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.GetType().Name == "DialogForm" && f.Visible);
                if (form == null) return false;
                var dlg = (FileDialog)form.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                filter = dlg.Filter;
                index = dlg.FilterIndex;
                return true;
            };
            // As CommandExport asks behind its licence check, after an export to .svgz.
            Run(new Behind(() => CoreAPI.SelectSaveFileName(ref name, out writer, false, false, ".svgz")), look, FileName(file));
            Assert.Equal("SVG-files (*.SVG)|*.SVG|SVGZ-files (*.SVGZ)|*.SVGZ", filter);
            Assert.Equal(2, index);
            Assert.IsType<FileWriterSVG>(writer);
        }

        [Fact]
        public void CommandsBehindTheLicenceAskNothingAndWriteNothingWithoutIt()
        {
            DrawingWithALine();
            string file = Path.Combine(dir, "refused.svg");
            File.Delete(file);
            foreach (string cmd in new[] { "CommandSave", "CommandSaveAs", "CommandExport", "CommandWriteBlock", "DataExchange.CommandNCReader" })
                Run(Command("DALVEREX.DORROTRA." + cmd), FileName(file));
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void WriteBlockBehindTheLicenceStopsAtTheHiddenDigTagNames()
        {
            Drawing drw = DrawingWithALine();
            var ents = new List<LinkListNode<Entity>> { drw.ModelSpace.Data.Entities.First };
            Assert.Throws<ArgumentException>(() => CoreAPI.WriteBlock(Path.Combine(dir, "block.dig"), ents, true, Point2d.Origo));
        }

        [Fact]
        public void SaveTemplateStopsQuietlyAtItsHiddenTemplateName()
        {
            DrawingWithALine();
            Directory.CreateDirectory(CoreAPI.PathTemplates);
            int before = Directory.GetFiles(CoreAPI.PathTemplates).Length;
            Run(Command("DALVEREX.DORROTRA.CommandSaveTemplate"), Dialog<InputStringForm>(f => { }, DialogResult.Cancel));
            Assert.Equal(before, Directory.GetFiles(CoreAPI.PathTemplates).Length);
        }

        [Fact]
        public void TemplatesListsTheEmptyTemplateAndTheTemplateFiles()
        {
            Directory.CreateDirectory(CoreAPI.PathTemplates);
            File.WriteAllText(Path.Combine(CoreAPI.PathTemplates, "mytemplate.tpl"), "");
            List<string> items = null;
            Run(Command("DALVEREX.DORROTRA.CommandTemplates"), Dialog<TemplateForm>(f =>
                items = f.Controls.OfType<ListBox>().Single().Items.Cast<object>().Select(i => i.ToString()).ToList(), DialogResult.Cancel));
            Assert.True(items.Count >= 2);
            Assert.Contains(items, i => i.Contains("mytemplate"));
        }

        // The command takes the area's two corners and opens its window on them; the window's
        // screen-style save of that area is then run without its file dialog.
        [Fact]
        public void DumpImage2SavesThePickedAreaAtItsScreenSize()
        {
            Drawing drw = DrawingWithALine();
            bool opened = false;
            Run(Command("DALVEREX.DORROTRA.Commands.CommandDumpImage2"), Pick(-1, -5), Pick(11, 5), Dialog<DumpImage2Form>(f => opened = true, DialogResult.Cancel));
            Assert.True(opened);
            // Not in the folder the file dialogs show: their thumbnail thread would read it after they close.
            string file = Path.Combine(Directory.CreateDirectory(Path.Combine(dir, "images")).FullName, "dump2.png");
            File.Delete(file);
            Extents2d area = new Extents2d(-1, -5, 11, 5);
            Assert.True(DumpImage2Form.SaveToFile(area, file));
            var screen = DirectDrawUtil.ToScreen(drw, area);
            using (var img = System.Drawing.Image.FromFile(file))
                Assert.Equal(new System.Drawing.Size(Math.Min(Math.Max(screen.Width, 16), 2000), Math.Min(Math.Max(screen.Height, 16), 2000)), img.Size);
        }

        [Fact]
        public void NcReaderBehindTheLicenceMovesTheIsoProgramToThePickedZero()
        {
            CommandNew.Apply();
            Type form = typeof(MainForm).Assembly.GetType("DALVEREX.DORROTRA.DataExchange.NCReaderForm");
            string[] lines = { "G0 X0 Y0", "G1 X10 Y0" };
            object parser = typeof(CommandNCReader).GetMethod("DetectParser", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new CommandNCReader(), new object[] { lines });
            using ((Form)System.Activator.CreateInstance(form, lines, parser, new Point2d(5, 5), 20, "a.nc"))
            {
                var program = (List<NCLine>)form.GetField("Program").GetValue(null);
                Arc2d cut = program.Last().Arc;
                Assert.Equal(new[] { 5.0, 5.0, 15.0, 5.0 }, new[] { cut.X1, cut.Y1, cut.X2, cut.Y2 });
            }
        }

        [Fact]
        public void NcReaderReadsIsoNumbersWithoutALeadingDigit()
        {
            var iso = (INCParser)System.Activator.CreateInstance(typeof(MainForm).Assembly.GetType("DALVEREX.DORROTRA.DataExchange.ISOMachine"), true);
            CommandNew.Apply();
            Arc2d cut = iso.ParseLines(new[] { "G1 X10 Y0", "G1 X.5 Y-.5" }, true).Last().Arc;
            Assert.Equal(new[] { 10.0, 0.0, 0.5, -0.5 }, new[] { cut.X1, cut.Y1, cut.X2, cut.Y2 });
        }

        [Fact]
        public void DwfAndPdfComeInEmptyFromTheStandInTranslators()
        {
            foreach (string name in new[] { "a.dwf", "a.pdf" })
            {
                string file = Path.Combine(dir, name);
                File.WriteAllText(file, "x");
                Extents2d ext = new Extents2d();
                Assert.Equal(0, CoreAPI.LoadDrawingFile(file, ref ext).ModelSpace.Data.Entities.Count);
            }
        }

        [Fact]
        public void OrdFlowRowsGiveALineAndAnArc()
        {
            string file = Path.Combine(dir, "flow.ord");
            // x, y, tangent (-1 counter-clockwise), quality (0 ends the path), thickness, arc centre
            File.WriteAllText(file, "VER 5.0\n0,0,0,1,0\n10,0,-1,1,0,10,10\n20,10,0,0,0\n");
            Extents2d ext = new Extents2d();
            EntityPoly ply = (EntityPoly)Assert.Single(CoreAPI.LoadDrawingFile(file, ref ext).ModelSpace.Data.Entities);
            Assert.Equal(2, ply.Poly.EdgeCount);
            Assert.Equal(0.0, ply.Poly[0].Bulge);
            Assert.Equal(Math.Tan(Math.PI / 8), ply.Poly[1].Bulge, 6); // a quarter circle, counter-clockwise
            Assert.Equal(new[] { 0.0, 0.0, 20.0, 10.0 }, new[] { ply.Extents.Left, ply.Extents.Bottom, ply.Extents.Right, ply.Extents.Top }.Select(v => Math.Round(v, 6)));
        }

        [Fact]
        public void GenV2ReachesOnlyItsBevelLegendBehindTheHiddenTagNames()
        {
            Drawing drw = new Drawing();
            Extents2d ext = new Extents2d();
            Point2d ins;
            new FileReaderGenV2().ReadStream(new MemoryStream(System.Text.Encoding.ASCII.GetBytes("\n\n\n\nA\n")), drw, drw.ModelSpace, ref ext, out ins);
            EntityText legend = (EntityText)Assert.Single(drw.ModelSpace.Data.Entities);
            Assert.Equal(16, legend.Color); // the first colour of the bevel cycle
            Assert.StartsWith("A", legend.Text);
            // A segment count line needs the hidden separator, so the contours themselves are not reached.
            Assert.ThrowsAny<Exception>(() => new FileReaderGenV2().ReadStream(new MemoryStream(System.Text.Encoding.ASCII.GetBytes("\n\n5\n")), drw, drw.ModelSpace, ref ext, out ins));
        }

        [Fact]
        public void DxfWriterStopsAtItsHiddenEncodingName()
        {
            Drawing drw = DrawingWithALine();
            Assert.Throws<ArgumentException>(() => new FileWriterDXF().WriteStream(new MemoryStream(), drw, drw.ModelSpace.Data, null));
        }

        /// <summary>Once a modal GuppyGUI window (a plain form) is open: closes it.</summary>
        static Func<bool> Guppy() => () =>
        {
            Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType() == typeof(Form) && f.Modal);
            if (form == null) return false;
            form.DialogResult = DialogResult.OK;
            return true;
        };

        [Fact]
        public void PlotPdfDrawsTheDrawingOnItsPage()
        {
            DrawingWithALine();
            string file = CoreAPI.PathData + @"\plot.pdf";
            Run(Registered("DALVEREX.DORROTRA.CommandPlotPDF2"), Dialog<CommandPlotPDF2>(f => { }));
            // The line across the drawing's extents runs across the A4 page (595 points wide).
            Assert.Contains(" m 595.2756 ", File.ReadAllText(file));
        }

        [Fact]
        public void PlotPdfDrawsWithThePlotStyleChosenInItsDialog()
        {
            DrawingWithALine();
            var wide = new PlotStyle("Wide", false);
            for (int i = 0; i < wide.Penwidth.Length; i++) wide.Penwidth[i] = 2;
            var plot = Registered("DALVEREX.DORROTRA.CommandPlotPDF2");
            var styles = Get<List<PlotStyle>>(plot, "plotstyles");
            styles.Add(wide);
            try
            {
                Run(plot, Dialog<CommandPlotPDF2>(f => { var list = Get<ComboBox>(f, "PlotStylesList"); list.SelectedIndex = list.Items.IndexOf(wide); }));
                // 2 mm pens are 5.6693 points wide.
                Assert.Contains("5.6693 w", File.ReadAllText(CoreAPI.PathData + @"\plot.pdf"));
            }
            finally { styles.Remove(wide); }
        }

        /// <summary>
        /// A picture keeps the border asked on each side: a 100 x 50 area drawn 200 x 100 with a
        /// 4 pixel border spans 92 rows (scale 1.84); the border was kept twice (84 rows).
        /// </summary>
        [Fact]
        public void DumpedImageKeepsTheBorderAskedAroundTheArea()
        {
            Drawing drw = DrawingWithALine();
            var ents = new List<Entity> { new EntityLine(0, 0, 100, 0) { Color = 1 }, new EntityLine(0, 50, 100, 50) { Color = 1 } };
            using (var bmp = new ImageDumper2().CreateImage(drw, ents, 200, 100, new Extents2d(0, 0, 100, 50), 4, System.Drawing.Color.White, false))
            {
                var rows = Enumerable.Range(0, 100).Where(y => bmp.GetPixel(100, y).G < 200).ToList();
                Assert.Equal(2, rows.Count);
                Assert.Equal(92, rows[1] - rows[0]);
            }
        }

        /// <summary>
        /// A dimension drawn into a picture shows its line and its text: a painter with no font set
        /// draws text in the basic font (it drew none, and the empty text's box cut the whole
        /// dimension line away, leaving the arrows and witness lines).
        /// </summary>
        [Fact]
        public void DumpedImageShowsADimensionsLineAndText()
        {
            Drawing drw = DrawingWithALine();
            var dim = new EntityDimLinear(new Point2d(0, 0), new Point2d(100, 0), new Point2d(50, 20), null, true);
            CoreAPI.AddEntity(drw, dim);
            using (var bmp = new ImageDumper2().CreateImage(drw, new List<Entity> { dim }, 200, 100, new Extents2d(0, 0, 100, 50), 0, System.Drawing.Color.White, false))
            {
                // Rows inked between the columns: the dimension line a fifth of the way along, the text in the middle.
                Func<int, int, int> rows = (x0, x1) => Enumerable.Range(0, 100).Count(y => Enumerable.Range(x0, x1 - x0).Any(x => bmp.GetPixel(x, y).B < 128));
                Assert.InRange(rows(20, 21), 1, 3);
                Assert.InRange(rows(80, 120), 5, 12);
            }
        }

        /// <summary>
        /// An angular and a diameter dimension draw their text centred on its position, as their
        /// extents (and explode) place it: pictured in their extents within a 10 pixel border, no
        /// ink reaches the picture's right side (the text ran from its position rightward, half
        /// its width past the extents: a plot of the extents cut the angle's text off).
        /// </summary>
        [Fact]
        public void DumpedAngleAndDiameterDimensionsKeepTheirTextInTheirExtents()
        {
            Drawing drw = DrawingWithALine();
            foreach (EntityDim dim in new EntityDim[] { new EntityDimAngular(new Point2d(0, 0), new Point2d(10, 0), new Point2d(0, 10), new Point2d(7, 7)),
                new EntityDimCircular(new Point2d(0, 0), 5, new Point2d(10, 5), true) })
            {
                CoreAPI.AddEntity(drw, dim);
                using (var bmp = new ImageDumper2().CreateImage(drw, new List<Entity> { dim }, 200, 200, dim.Extents, 10, System.Drawing.Color.White, false))
                    Assert.DoesNotContain(Enumerable.Range(0, 200), y => Enumerable.Range(194, 6).Any(x => bmp.GetPixel(x, y).B < 128));
            }
        }

        /// <summary>
        /// A line of line type by block in a by-layer insert on a dashed layer is drawn dashed, as
        /// the layer's own lines are (the insert handed its by-layer code on, which the line took
        /// to its own layer 0: solid).
        /// </summary>
        [Fact]
        public void DumpedByBlockLineOfAnInsertOnADashedLayerIsDashed()
        {
            Drawing drw = DrawingWithALine();
            var dashed = drw.AddLayer(new Layer("Dashed", 1) { LineTypeID = LineTypeID.Dashed }, true);
            var block = drw.AddBlock(new BlockDefinition("dashedbar"));
            drw.AddEntity(block, new EntityLine(0, 0, 100, 0) { Color = 1, LineTypeID = LineTypeID.ByBlock });
            var insert = new EntityInsert(block, Point2d.Origo, 0, 1, 1);
            CoreAPI.AddEntity(drw, insert);
            insert.Layer = dashed;
            using (var bmp = new ImageDumper2().CreateImage(drw, new List<Entity> { insert }, 400, 20, new Extents2d(0, -1, 100, 1), 0, System.Drawing.Color.White, false))
                Assert.InRange(Enumerable.Range(0, 20).Max(y => Enumerable.Range(0, 400).Count(x => bmp.GetPixel(x, y).G < 128)), 200, 360);
        }

        /// <summary>
        /// A picture turned a quarter turn stands turned in the dumped image (GDI+) and on the
        /// screen's software painter: red, blue left to right, turned, is red below blue
        /// (both drew the picture unturned, squeezed into the box of its turned corners).
        /// </summary>
        [Fact]
        public void DumpedImageShowsATurnedPictureTurned()
        {
            Drawing drw = DrawingWithALine();
            var bmp = new System.Drawing.Bitmap(20, 10);
            for (int i = 0; i < 200; i++)
                bmp.SetPixel(i % 20, i / 20, i % 20 < 10 ? System.Drawing.Color.Red : System.Drawing.Color.Blue);
            var ents = new List<Entity> { new EntityImage(bmp, 0, 0, Math.PI / 2, 1, 1) }; // x -10..0, y 0..20
            var area = new Extents2d(-10, 0, 0, 20);
            using (var dump = new ImageDumper2().CreateImage(drw, ents, 100, 200, area, 0, System.Drawing.Color.White, false))
                foreach (int x in new[] { 25, 75 })
                {
                    Assert.True(dump.GetPixel(x, 150).R > 200 && dump.GetPixel(x, 150).B < 50);  // rows top down
                    Assert.True(dump.GetPixel(x, 50).B > 200 && dump.GetPixel(x, 50).R < 50);
                }
            var pic = new global::Turtle.PictureWinRGB(100, 200);
            using (var p = new global::Turtle.PainterWinRGB(pic))
                new ImageDumper2().CreateImage(drw, p, ents, area, 0, System.Drawing.Color.White, false);
            Assert.Equal(new[] { 0xFF0000, 0xFF0000, 0x0000FF, 0x0000FF }, new[] { pic.GetPixel(25, 50), pic.GetPixel(75, 50), pic.GetPixel(25, 150), pic.GetPixel(75, 150) });
        }

        /// <summary>
        /// A thumbnail (a transparent image of the entities) is transparent around them: the image
        /// painter cleared to opaque white for the transparent colour the dumper asks with.
        /// </summary>
        [Fact]
        public void DumpedThumbnailIsTransparentAroundTheEntities()
        {
            DrawingWithALine();
            using (var bmp = new ImageDumper2().CreateImage(new List<Entity> { new EntityCircle(0, 0, 5) }, 40, 40))
            {
                Assert.Equal(0, bmp.GetPixel(1, 1).A);
                Assert.NotEqual(0, bmp.GetPixel(20, 1).A);  // the circle's top
            }
        }

        /// <summary>
        /// A template renamed to a name typed with spaces around it takes the name as checked,
        /// without them (the new file was named before the check trimmed it: " b .tpl").
        /// </summary>
        [Fact]
        public void TemplateRenamedTakesTheCheckedName()
        {
            string folder = Directory.CreateDirectory(CoreAPI.PathTemplates).FullName;
            File.WriteAllText(Path.Combine(folder, "renamed-a.tpl"), "");
            File.Delete(Path.Combine(folder, "renamed-b.tpl"));
            Run(Command("DALVEREX.DORROTRA.CommandTemplates"), Later(Dialog<TemplateForm>(f =>
            {
                ListBox list = f.Controls.OfType<ListBox>().Single();
                list.SelectedItem = list.Items.Cast<object>().Single(i => i.ToString() == "renamed-a");
                Click(f, "btnRename_Click");
            })), Dialog<InputStringForm>(f => f.Controls.OfType<ComboBox>().Single().Text = " renamed-b "));
            Assert.True(File.Exists(Path.Combine(folder, "renamed-b.tpl")));
            Assert.False(File.Exists(Path.Combine(folder, "renamed-a.tpl")));
        }

        /// <summary>
        /// The default plot style (gray scale) plots a red line gray (30% of its red: 0.298), a
        /// black and white one plots it black; the gray scale style plotted it black, the black
        /// and white one red.
        /// </summary>
        [Fact]
        public void PlotPdfDrawsInTheColourModeOfItsPlotStyle()
        {
            DrawingWithALine().ModelSpace.Data.Entities.First.Data.Color = 1;
            var bw = new PlotStyle("Black", false) { ColorMode = PlotColorMode.BlackAndWhite };
            var plot = Registered("DALVEREX.DORROTRA.CommandPlotPDF2");
            var styles = Get<List<PlotStyle>>(plot, "plotstyles");
            styles.Add(bw);
            try
            {
                Run(plot, Dialog<CommandPlotPDF2>(f => Get<ComboBox>(f, "PlotStylesList").SelectedIndex = 0));
                Assert.Contains("\n0.298 0.298 0.298 RG", File.ReadAllText(CoreAPI.PathData + @"\plot.pdf"));
                Run(plot, Dialog<CommandPlotPDF2>(f => { var list = Get<ComboBox>(f, "PlotStylesList"); list.SelectedIndex = list.Items.IndexOf(bw); }));
                Assert.Contains("\n0 0 0 RG", File.ReadAllText(CoreAPI.PathData + @"\plot.pdf"));
            }
            finally { styles.Remove(bw); }
        }

        /// <summary>The registered plot dialog as the other plot tests expect it: A4 portrait, the extents.</summary>
        static void PlotDefaults(object plot)
        {
            Get<RadioButton>(plot, "Portrait").Checked = true;
            Get<ComboBox>(plot, "PaperSize").SelectedIndex = 4;
            Get<ComboBox>(plot, "Method").SelectedIndex = 1;
        }

        /// <summary>
        /// A picked window (-5,-5)-(15,5) fills the width of a landscape A3 page (1190.55 points
        /// wide, 59.53 a unit): the line starts 5 units in and lies at mid-height.
        /// </summary>
        [Fact]
        public void PlotPdfFitsThePickedWindowToALandscapeA3Page()
        {
            DrawingWithALine();
            var plot = Registered("DALVEREX.DORROTRA.CommandPlotPDF2");
            try
            {
                Run(plot, Dialog<CommandPlotPDF2>(f =>
                {
                    Get<RadioButton>(f, "Landscape").Checked = true;
                    Get<ComboBox>(f, "PaperSize").SelectedIndex = 3;
                    Get<ComboBox>(f, "Method").SelectedIndex = 3;
                }), Pick(-5, -5), Pick(15, 5));
            }
            finally { PlotDefaults(plot); }
            string pdf = File.ReadAllText(CoreAPI.PathData + @"\plot.pdf");
            Assert.Contains("[0 0 1190.5512 841.8898]", pdf);
            Assert.Contains("297.6378 420.9449 m 892.9134 420.9449 l", pdf);
        }

        /// <summary>
        /// The quick plot at 1 m = 1 m plots the page's size around the pick at one unit a
        /// millimetre: the 10 long line is 28.35 points long, starting 100 mm from the left.
        /// </summary>
        [Fact]
        public void QuickPlotPdfPlotsAtTheChosenScaleAroundThePick()
        {
            DrawingWithALine();
            var plot = Registered("DALVEREX.DORROTRA.CommandPlotPDF2");
            try
            {
                Run(plot, Dialog<CommandPlotPDF2>(f =>
                {
                    Get<ComboBox>(f, "Method").SelectedIndex = 4;
                    Get<ComboBox>(f, "ScaleCombo").SelectedIndex = 9;
                }), Pick(5, 0));
            }
            finally { PlotDefaults(plot); }
            Assert.Contains("283.4646 420.9449 m 311.811 420.9449 l", File.ReadAllText(CoreAPI.PathData + @"\plot.pdf"));
        }

        /// <summary>
        /// A new plot style (the dialog's add button) edited in the pen dialog is kept in the
        /// style file and plots with its pen: colour 1 at 1.5 mm, 4.252 points.
        /// </summary>
        [Fact]
        public void PlotStyleAddedAndGivenAPenWidthPlotsWithItAndIsKept()
        {
            DrawingWithALine().ModelSpace.Data.Entities.First.Data.Color = 1;
            var plot = Registered("DALVEREX.DORROTRA.CommandPlotPDF2");
            string file = CoreAPI.PathData + "PlotStyles.xml";
            Func<string, Func<bool>> press = button => Later(() =>
            {
                Form f = Application.OpenForms.OfType<CommandPlotPDF2>().FirstOrDefault(x => x.Visible);
                if (f != null) Click(f, button);
                return f != null;
            });
            try
            {
                Run(plot, press("button7_Click"), Dialog<InputStringForm>(f => f.Controls.OfType<ComboBox>().Single().Text = "Thick"),
                    press("button8_Click"), Later(() =>
                    {
                        PlotStyleForm f = Application.OpenForms.OfType<PlotStyleForm>().FirstOrDefault(x => x.Visible);
                        if (f == null) return false;
                        var rows = Get<DataGridView>(f, "dataGridView1");
                        rows.ClearSelection();
                        rows.Rows[0].Selected = true;
                        Click(f, "SelLineWeight_Click");
                        return true;
                    }), Dialog<InputStringForm>(f => f.Controls.OfType<ComboBox>().Single().Text = "1.5"),
                    () =>
                    {
                        PlotStyleForm f = Application.OpenForms.OfType<PlotStyleForm>().FirstOrDefault(x => x.Visible);
                        if (f != null) Click(f, "OkButton_Click");
                        return f != null;
                    }, () =>
                    {
                        bool edited = !Application.OpenForms.OfType<PlotStyleForm>().Any(x => x.Visible);
                        return edited && Dialog<CommandPlotPDF2>(f => { })();
                    });
                Assert.Contains("\n4.252 w", File.ReadAllText(CoreAPI.PathData + @"\plot.pdf"));
                Assert.Equal(1.5, CommandPlotPDF2.LoadPlotStyles().Single(s => s.Name == "Thick").Penwidth[1]);
            }
            finally
            {
                File.Delete(file);
                Get<List<PlotStyle>>(plot, "plotstyles").RemoveAll(s => s.Name == "Thick");
            }
        }
    }
}
