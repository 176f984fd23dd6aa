/*
 * Checks the host's file readers and writers from start to finish. Most tests write a small text
 * or binary file into a shared temp folder, load it with CoreAPI.LoadDrawingFile, and inspect the
 * entities that reach the drawing's model space, in the order the file gave them. Helpers build
 * the inputs: Open writes text and loads it, Dxf wraps entity groups in an ENTITIES section, and
 * Acd writes a fixed binary header before the entities a test supplies. Wmf feeds records straight
 * into the WMF reader's record callback through reflection. SVG and writer tests call the SVG
 * classes directly, and several first start a fresh current drawing with CommandNew.Apply. The
 * class is in the xUnit "Program" collection, so it never runs in parallel with other tests in
 * that collection, which share the program's global state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.DORROTRA.DataExchange;
using DALVEREX.DORROTRA.DataExchange.SVG;
using DALVEREX.Genamo;
using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// The host's file formats (other than DIG, EPS/PS and IGES) as Open and Import use them:
    /// the reader or writer registered for the file's extension.
    /// </summary>
    [Collection("Program")]
    public class FormatTests
    {
        /// <summary>
        /// Created once, when the type is initialised. CreateDirectory returns the existing folder
        /// if there is one. Each test writes under its own file name, so files from earlier runs
        /// are simply overwritten.
        /// </summary>
        static readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "formattests")).FullName;

        /// <summary>
        /// The reader is chosen by the file name's extension, so the name passed in decides which
        /// format parses the text. The extents passed by reference are discarded.
        /// </summary>
        static Drawing Open(string name, string text)
        {
            // File.WriteAllText writes UTF-8 without a byte order mark and replaces any file left
            // by an earlier run.
            string file = Path.Combine(dir, name);
            File.WriteAllText(file, text);
            Extents2d ext = new Extents2d();
            return CoreAPI.LoadDrawingFile(file, ref ext);
        }

        /// <summary>
        /// Copies the model space entities into a list so tests can index them in the order the
        /// reader added them.
        /// </summary>
        static List<Entity> Entities(Drawing drw)
        {
            return drw.ModelSpace.Data.Entities.ToList();
        }

        /// <summary>
        /// Creates a non-public type from the DataExchange namespace of the assembly that holds
        /// MainForm. The true argument lets Activator use a non-public constructor. An unknown name
        /// makes GetType return null, and CreateInstance then throws.
        /// </summary>
        static object Hidden(string type)
        {
            return System.Activator.CreateInstance(typeof(MainForm).Assembly.GetType("DALVEREX.DORROTRA.DataExchange." + type), true);
        }

        [Fact]
        public void TheReadersAndWritersAreRegisteredByTheirExtensions()
        {
            // Every listed extension must resolve to a reader. The lookup uses only the extension,
            // so the base name "a" is arbitrary.
            foreach (string ext in new[] { "hpgl", "plt", "geo", "dat", "svg", "svgz", "wmf", "ncp", "skm", "icdf", "isf", "mec", "ord", "tag", "pdf", "dwf", "dxf", "dwg", "acd" })
                Assert.NotNull(CoreAPI.FindFileReaderForFile("a." + ext, true));
            // SVG is the only format checked for a writer, with or without compression.
            foreach (string ext in new[] { "svg", "svgz" })
                Assert.NotNull(CoreAPI.FindFileWriterForFile("a." + ext));
            // An extension no reader claims gives null rather than an exception.
            Assert.Null(CoreAPI.FindFileReaderForFile("a.xyz", true));
            // Raster images are offered only with the image subscription, which is not held here.
            Assert.Null(CoreAPI.FindFileReaderForFile("a.png", true));
        }

        [Fact]
        public void HpglPenDownGivesALineAndAnArc()
        {
            // Plotter units are scaled down by 40: PD4000,0 puts the line's end at x = 100.
            // AA0,0,90 then turns the pen 90 degrees around (0,0), from (100,0) to (0,100).
            Drawing drw = Open("a.plt", "IN;SP1;PU0,0;PD4000,0;AA0,0,90;PU;");
            List<Entity> ents = Entities(drw);
            // One line and one arc, in file order. IN, SP and the closing PU add no entities.
            Assert.Equal(2, ents.Count);
            Line2d line = ((EntityLine)ents[0]).Line;
            Assert.Equal(100.0, line.End.X, 6);
            Arc2d arc = ((EntityArc)ents[1]).Arc;
            Assert.Equal(0.0, arc.End.X, 6);
            Assert.Equal(100.0, arc.End.Y, 6);
        }

        [Fact]
        public void HpglErrorPaths()
        {
            // PD40 gives a single coordinate where a pair is expected, so reading the missing y
            // raises ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => Open("odd.plt", "PU0,0;PD40;"));
            // "4x" is not a number, so the coordinate parse raises FormatException.
            Assert.Throws<FormatException>(() => Open("nan.plt", "PU0,0;PD4x,0;"));
            // With the pen up, neither the move to 4000,0 nor the arc draws anything.
            Assert.Empty(Entities(Open("up.plt", "PU0,0;PU4000,0;AA0,0,90;")));
        }

        [Fact]
        public void HpglInLowerCaseIsReadWithoutAnUnknownCommandMessage()
        {
            // Set by the timer if a message box is seen while the file loads.
            bool message = false;
            // A Windows Forms timer ticks on the UI message loop. A modal message box runs that
            // loop, so the tick still fires while Open waits on the box.
            using (var t = new System.Windows.Forms.Timer { Interval = 50 })
            {
                // Every 50 ms, any visible form of type MessageBoxForm is recorded and closed with
                // OK, so a message cannot block the test.
                t.Tick += delegate { foreach (var f in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Where(f => f.GetType().Name == "MessageBoxForm" && f.Visible).ToList()) { message = true; f.DialogResult = System.Windows.Forms.DialogResult.OK; } };
                t.Start();
                // Lower-case commands must still give exactly one line, from PD4000,0.
                Assert.IsType<EntityLine>(Assert.Single(Entities(Open("lower.plt", "in;sp1;pu0,0;pd4000,0;pu;"))));
            }
            // The flag proves that no message box opened during the load.
            Assert.False(message);
        }

        [Fact]
        public void HpglFullTurnWithThePenUpDrawsNoCircle()
        {
            // The pen is lifted after the line: the full turn around (0,0) draws nothing.
            Assert.IsType<EntityLine>(Assert.Single(Entities(Open("upcircle.plt", "IN;PU0,0;PD4000,0;PU;AA0,0,360;PU;"))));
        }

        [Fact]
        public void GeoPointsLinesAndArcs()
        {
            // P records define numbered points, and LIN and ARC refer to them by number. The arc
            // names points 1, 2 and 3, and its end lands at y = 10, the height of point 3 at
            // (0,10).
            Drawing drw = Open("a.geo", "P\n1\n0 0\nP\n2\n10 0\nP\n3\n0 10\nLIN\n3\n1 2\nARC\n1\n1 2 3\n1\n");
            List<Entity> ents = Entities(drw);
            // Three point records and two shape records give two entities. Points alone do not
            // become entities.
            Assert.Equal(2, ents.Count);
            // The colour numbers in the file are not taken as entity colours as they stand: the
            // line comes out as 5 and the arc as 7.
            Assert.Equal(5, ents[0].Color);
            Assert.Equal(7, ents[1].Color);
            Arc2d arc = ((EntityArc)ents[1]).Arc;
            Assert.Equal(10.0, arc.End.Y, 6);
        }

        [Fact]
        public void GeoEntityBeforeItsPointsThrows()
        {
            // The LIN record refers to points 1 and 2 before they are defined. The points are
            // looked up by number as each record is read, so the missing key throws.
            Assert.Throws<KeyNotFoundException>(() => Open("b.geo", "LIN\n1\n1 2\nP\n1\n0 0\nP\n2\n10 0\n"));
        }

        [Fact]
        public void SvgStrokedPathBehindTheTagNamesBecomesPolylines()
        {
            // Starts a fresh current drawing so the stroke is the only entity in model space.
            CommandNew.Apply();
            Drawing drw = CoreAPI.CurrentDrawing;
            // Strokes the parsed path straight into a render target on the drawing, without an SVG
            // document.
            new SvgCadRenderTarget(drw).StrokePath(SvgPathGeometry.FromSVGString("M 10 10 L 90 10 A 40 40 0 0 1 10 90"), SvgColor.Black);
            EntityPoly ply = (EntityPoly)Assert.Single(Entities(drw));
            // The straight part alone reaches x = 90. The check allows for a polyline whose
            // extents do not fall exactly on 90.
            Assert.True(ply.Extents.TopRight.X > 89);
        }

        [Fact]
        public void SvgPathAfterZGoesOnFromTheSubpathStart()
        {
            // After z the current point goes back to the subpath start (10,10), so the relative m5
            // 5 moves to (15,15).
            SvgPathGeometry path = SvgPathGeometry.FromSVGString("M10 10 l10 0 l0 10 z m5 5 l1 0");
            // Points holds (10,10), (20,10), (20,20) and then (15,15) at index 3. This shows that
            // z adds no point of its own.
            Assert.Equal(new[] { 15.0, 15.0 }, new[] { path.Points[3].X, path.Points[3].Y });
        }

        [Fact]
        public void SvgStrokedLineAfterZIsItsOwnPolylineFromTheSubpathStart()
        {
            CommandNew.Apply();
            Drawing drw = CoreAPI.CurrentDrawing;
            // Z ends the first subpath, and L20 20 starts a new one from the subpath start (0,0),
            // not from (10,10).
            new SvgCadRenderTarget(drw).StrokePath(SvgPathGeometry.FromSVGString("M0 0 L10 0 L10 10 Z L20 20"), SvgColor.Black);
            List<Entity> ents = Entities(drw);
            Assert.Equal(2, ents.Count);
            // The closed triangle keeps its three nodes.
            Assert.Equal(3, ((EntityPoly)ents[0]).Poly.NodeCount);
            // The second polyline runs from (0,0) to (20,20).
            Assert.Equal(new[] { 0.0, 0.0, 20.0, 20.0 }, ((EntityPoly)ents[1]).Poly.Points.SelectMany(n => new[] { n.x, n.y }));
        }

        [Fact]
        public void SvgSmoothCurvesMirrorOnlyTheControlPointOfTheCurveJustBefore()
        {
            // After a line, S and T take the current point (20,0) as their first control point.
            Point2d t = SvgPathGeometry.FromSVGString("M0 0 Q5 5 10 0 L20 0 T30 0").Points[4];
            // Points also holds control points. For the T path, index 4 is T's control point after
            // (0,0), (5,5), (10,0) and (20,0). For the S path, index 5 is S's first control point
            // after the four points of M and C and the end of L.
            Point2d s = SvgPathGeometry.FromSVGString("M0 0 C0 5 10 5 10 0 L20 0 S30 5 30 0").Points[5];
            Assert.Equal(new[] { 20.0, 0.0, 20.0, 0.0 }, new[] { t.X, t.Y, s.X, s.Y });
            // Right after a curve the control point is mirrored through the current point.
            Point2d mirrored = SvgPathGeometry.FromSVGString("M0 0 Q5 5 10 0 T20 0").Points[3];
            // Q's control point (5,5) is reflected through the current point (10,0): 2·10 − 5 = 15
            // and 2·0 − 5 = −5, stored at index 3.
            Assert.Equal(new[] { 15.0, -5.0 }, new[] { mirrored.X, mirrored.Y });
        }

        [Fact]
        public void SvgSizesComeToPixelsAt96PerInchAndPxIsThePixel()
        {
            // Each pair is a width and height text and the pixel size expected for it. "10px" and
            // a bare "10" are both 10. One inch and 25.4 mm are both 96 at 96 per inch.
            foreach (var size in new[] { Tuple.Create("10px", 10.0), Tuple.Create("10", 10.0), Tuple.Create("1in", 96.0), Tuple.Create("25.4mm", 96.0) })
            {
                var doc = SvgDocument.Load(new MemoryStream(System.Text.Encoding.UTF8.GetBytes("<svg width=\"" + size.Item1 + "\" height=\"" + size.Item1 + "\"/>")));
                // The third constructor argument is the resolution, 96 per inch, used for the
                // absolute units.
                Assert.Equal(size.Item2, new SvgContext(doc, new SvgCadRenderTarget(new Drawing()), 96.0, new SvgTextData()).Width, 6);
            }
        }

        [Fact]
        public void SvgViewBoxWithCommaAndSpaceBetweenItsNumbersGivesTheSize()
        {
            // With no width attribute, the width comes from the viewBox. Its numbers are separated
            // by a comma and space in one place and by two spaces in another, and the third
            // number, 40, must still be read as the width.
            var doc = SvgDocument.Load(new MemoryStream(System.Text.Encoding.UTF8.GetBytes("<svg viewBox=\"0, 0, 40  20\"/>")));
            Assert.Equal(40.0, new SvgContext(doc, new SvgCadRenderTarget(new Drawing()), 96.0, new SvgTextData()).Width, 6);
        }

        [Fact]
        public void SvgArcFlagsWrittenTogetherWithTheEndPointAreOneDigitEach()
        {
            // Flags 1 (large arc) and 0 (sweep) run into x = 10: a half circle through (5,5).
            SvgPathGeometry path = SvgPathGeometry.FromSVGString("M0 0 a5 5 0 1010 0");
            // The end (10,0) proves the digits after "a5 5 0" were split as flag 1, flag 0 and x =
            // 10, rather than read as one number.
            Assert.Equal(new[] { 10.0, 0.0 }, new[] { path.Points.Last().X, path.Points.Last().Y });
            // The half circle's highest point sets the box's top at 5, which is the radius.
            Assert.Equal(5.0, path.Box.Top, 6);
        }

        [Fact]
        public void SvgLineAndCircleTakeTheirYInPercentOfTheHeight()
        {
            // The element names are hidden, so the shapes are made from their nodes as the document would.
            var xml = new System.Xml.XmlDocument();
            // The height is 200. The line's y1 of 50% is 100 and its y2 of 100% is 200. The
            // circle's cy of 25% of 200 is 50, and its cx of 50% of the width 100 is 50.
            xml.LoadXml("<svg width=\"100\" height=\"200\"><l x1=\"0\" y1=\"50%\" x2=\"100%\" y2=\"100%\"/><c cx=\"50%\" cy=\"25%\" r=\"10\"/></svg>");
            var doc = SvgDocument.Load(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml.OuterXml)));
            var target = new SvgCadRenderTarget(new Drawing());
            var ctx = new SvgContext(doc, target, 96.0, new SvgTextData());
            // The shapes are built from the parsed XML nodes, with the document passed as both
            // their document and their parent.
            SvgShape line = new SvgShapeLine(xml.DocumentElement.ChildNodes[0], doc, doc), circle = new SvgShapeCircle(xml.DocumentElement.ChildNodes[1], doc, doc);
            // The shape is pushed onto the context before ToPath so its percentages resolve, and
            // popped afterwards so the push and pop stay balanced for the next shape.
            ctx.Push(line, target);
            // Only the y values are compared: 100 and 200 from the two percentages.
            Assert.Equal(new[] { 100.0, 200.0 }, line.ToPath(ctx).Points.Select(p => p.Y).ToArray());
            ctx.Pop(target);
            ctx.Push(circle, target);
            // With cx = 50, cy = 50 and r = 10, the first point is (60, 50).
            Point2d start = circle.ToPath(ctx).Points[0]; // the circle starts at (cx + r, cy)
            Assert.Equal(new[] { 60.0, 50.0 }, new[] { start.X, start.Y });
            ctx.Pop(target);
        }

        [Fact]
        public void SvgClipPathInUserSpaceClipsAtItsOwnCoordinates()
        {
            // A 100 square drawn through a clip path holding a 50 wide rectangle. The names are hidden as above,
            // so the shapes paint with a gradient "g" (black without stops), the one paint found by name here.
            var xml = new System.Xml.XmlDocument();
            // Element k is the clip path (a rectangle 50 wide in user space). The first r is the
            // 100 square clipped by url(#c). The empty g element is the node given to the
            // gradient.
            xml.LoadXml("<svg width=\"100\" height=\"100\"><k clipPathUnits=\"userSpaceOnUse\"><r width=\"50\" height=\"100\" fill=\"#g\" stroke=\"#g\"/></k><r width=\"100\" height=\"100\" fill=\"#g\" stroke=\"#g\" clip-path=\"url(#c)\"/><g/></svg>");
            var doc = SvgDocument.Load(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml.OuterXml)));
            // The clip path is built from its node, and its rectangle is added by hand with the
            // clip path as its parent.
            var clip = new SvgClipPath(xml.DocumentElement.ChildNodes[0], doc, doc);
            clip.Children.Add(new SvgShapeRect(xml.DocumentElement.ChildNodes[0].ChildNodes[0], doc, clip));
            // Registered as "c" so that clip-path="url(#c)" on the square finds it.
            doc.AddNamedObject("c", clip);
            // The gradient type is reached through reflection with its public instance
            // constructor: linear mode, the g node, and the document as both document and parent.
            // It is registered as "g" so that fill and stroke "#g" resolve.
            doc.AddNamedObject("g", (SvgObject)System.Activator.CreateInstance(typeof(SvgDocument).Assembly.GetType("DALVEREX.DORROTRA.DataExchange.SVG.SvgGradient"),
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, new object[] { SvgGradientMode.Linear, xml.DocumentElement.ChildNodes[2], doc, doc }, null));
            var drw = new Drawing();
            var target = new SvgCadRenderTarget(drw);
            // Only the square is rendered. The clip path reaches the output only through the
            // square's clip-path reference.
            new SvgShapeRect(xml.DocumentElement.ChildNodes[1], doc, doc).Render(target, new SvgContext(doc, target, 96.0, new SvgTextData()));
            // No entity reaches past x = 50, so the 100 square was cut at the clip rectangle's own
            // width in user space.
            Assert.Equal(50.0, Entities(drw).Max(e => e.Extents.TopRight.X), 6);
        }

        [Fact]
        public void SvgWithoutAnSvgElementThrows()
        {
            // ThrowsAny accepts any exception type, so only the fact that the load fails is fixed
            // here.
            Assert.ThrowsAny<Exception>(() => Open("none.svg", "<html/>"));
        }

        [Fact]
        public void SvgWriterBehindTheLicenceWritesTheLineAndTheArc()
        {
            CommandNew.Apply();
            Drawing drw = CoreAPI.CurrentDrawing;
            // AddEntity returns the entity's list node, which is the type CreateSVG takes.
            var line = drw.AddEntity(new EntityLine(new Line2d(new Point2d(0, 0), new Point2d(100, 0))));
            // A quarter circle about the origin, counter-clockwise from (50,0) to (0,50), so its
            // radius is 50.
            var arc = drw.AddEntity(new EntityArc(Arc2d.CreateCSE(Point2d.Origo, new Point2d(50, 0), new Point2d(0, 50), Direction.CCW)));
            // CreateSVG is called directly, and the bytes of the stream it returns are read back
            // as text.
            string svg = new StreamReader(new MemoryStream(FileWriterSVG.CreateSVG(new List<LinkListNode<Entity>> { line, arc }).ToArray())).ReadToEnd();
            // Keeps a copy of the text in the temp folder. Nothing reads it back here.
            File.WriteAllText(Path.Combine(dir, "behind.svg"), svg);
            Assert.Contains("<line x1=", svg);
            // The arc is written with radius 50 for both axes, rotation 0, the large-arc flag 0 (a
            // quarter turn) and the sweep flag 1.
            Assert.Contains(" A 50 50 0 0 1 ", svg);
            Assert.Contains("</svg>", svg);
        }

        [Fact]
        public void SvgWriterWritesNothingWithoutTheLicence()
        {
            CommandNew.Apply();
            CoreAPI.CurrentDrawing.AddEntity(new EntityLine(new Line2d(new Point2d(0, 0), new Point2d(100, 0))));
            string file = Path.Combine(dir, "out.svg");
            // Saving goes through the writer registered for the .svg extension.
            CoreAPI.SaveCurrentDrawing(file);
            // FileInfo.Length throws if the file does not exist, so this also proves the file was
            // created, but with no bytes in it.
            Assert.Equal(0, new FileInfo(file).Length);
        }

        [Fact]
        public void ImageBehindTheSubscriptionBecomesAnImageEntityAndAPreview()
        {
            string file = Path.Combine(dir, "a.png");
            // A 200 × 400 bitmap saved as PNG: twice as tall as it is wide.
            using (Bitmap bmp = new Bitmap(200, 400))
                bmp.Save(file, System.Drawing.Imaging.ImageFormat.Png);
            // The image reader is created directly through Hidden, since the lookup by extension
            // returns null for .png here.
            IFileReader reader = (IFileReader)Hidden("FileReaderImage");
            Drawing drw = new Drawing();
            Extents2d ext = new Extents2d();
            Point2d inspt;
            using (FileStream fs = File.OpenRead(file))
                reader.ReadStream(fs, drw, drw.ModelSpace, ref ext, out inspt, true);
            Assert.IsType<EntityImage>(Assert.Single(Entities(drw)));
            string info = null;
            Image preview = reader.GetPreviewImage(file, ref info);
            // The preview is 85 × 170, keeping the source's 1 : 2 ratio.
            Assert.Equal(85, preview.Width);
            Assert.Equal(170, preview.Height);
            // A missing file gives a null preview rather than an exception.
            Assert.Null(reader.GetPreviewImage(Path.Combine(dir, "missing.png"), ref info));
        }

        [Fact]
        public void NcpPlacesThePartOfTheNest()
        {
            // The NEST block places part 1 at X100 Y0 with angle 0. The part moves to 0,0, draws a
            // line to 10,0, a G3 arc to 0,10 and a line back to 0,0.
            Drawing drw = Open("a.ncp", "NEST\nX100Y0A0P1\nENDNEST\nPROFILE\nPART\nG0X0Y0\nG1X10Y0\nG3X0Y10R0S0\nG1X0Y0\nENDPART\nENDPROFILE\n");
            EntityPoly ply = (EntityPoly)Assert.Single(Entities(drw));
            // The three drawing moves become three edges of one polyline. G0 only sets the start.
            Assert.Equal(3, ply.Poly.EdgeCount);
            // The part is 0 to 10 wide, and placing it at X100 shifts its extents to 100 to 110.
            Assert.Equal(100.0, ply.Extents.BottomLeft.X, 6);
            Assert.Equal(110.0, ply.Extents.TopRight.X, 6);
        }

        [Fact]
        public void NcpArcBackToItsStartIsTheFullCircle()
        {
            // G3 from (10,0) round the centre (0,0) back to (10,0), the part placed at x = 100.
            EntityPoly ply = (EntityPoly)Assert.Single(Entities(Open("circle.ncp", "NEST\nX100Y0A0P1\nENDNEST\nPROFILE\nPART\nG0X10Y0\nG3X10Y0R0S0\nENDPART\nENDPROFILE\n")));
            // A circle of radius 10 around (100,0): 90 to 110 across and −10 to 10 up and down.
            // Rounding to six places hides floating-point noise so the arrays compare exactly.
            Assert.Equal(new[] { 90.0, -10.0, 110.0, 10.0 }, new[] { ply.Extents.Left, ply.Extents.Bottom, ply.Extents.Right, ply.Extents.Top }.Select(v => Math.Round(v, 6)));
        }

        [Fact]
        public void NcpWithoutTheEndOfTheNestIsRejected()
        {
            // Assert.Throws requires the exact type, so the reader must raise a plain Exception
            // when ENDNEST is missing.
            Assert.Throws<Exception>(() => Open("b.ncp", "NEST\nX0Y0A0P1\n"));
        }

        [Fact]
        public void SkyMakerLinesJoinTheirNodes()
        {
            // Keys are unquoted. A line refers to its nodes by index: a = 0 and b = 1 join (0,0)
            // to (10,5).
            Drawing drw = Open("a.skm", "{nodes:[{x:0,y:0},{x:10,y:5}],elements:{lines:[{a:0,b:1}],curves:[]}}");
            Assert.Equal(10.0, ((EntityLine)Assert.Single(Entities(drw))).Line.End.X, 6);
            // Index 1 of a one-node list is used as it stands, and the array access throws.
            Assert.Throws<IndexOutOfRangeException>(() => Open("b.skm", "{nodes:[{x:0,y:0}],elements:{lines:[{a:0,b:1}],curves:[]}}"));
        }

        [Fact]
        public void SkyMakerCurveOfTwoRadiiAsLongAsTheChordIsTheHalfCircleOverIt()
        {
            // r1 + r2 = the nodes' distance: the centre (5,0) lies on the chord, the half circle reaches y = 5.
            EntityEllipse ell = (EntityEllipse)Assert.Single(Entities(Open("half.skm", "{nodes:[{x:0,y:0},{x:10,y:0}],elements:{lines:[],curves:[{a:0,b:1,r1:5,r2:5,w:0}]}}")));
            // The extents stay between y = 0 and y = 5: only the half over the chord is drawn, not
            // the whole ellipse.
            Assert.Equal(new[] { 0.0, 0.0, 10.0, 5.0 }, new[] { ell.Extents.Left, ell.Extents.Bottom, ell.Extents.Right, ell.Extents.Top }.Select(v => Math.Round(v, 6)));
        }

        [Fact]
        public void SkyMakerImportPutsTheLinesIntoTheInsertedBlock()
        {
            string file = Path.Combine(dir, "import.skm");
            File.WriteAllText(file, "{nodes:[{x:0,y:0},{x:10,y:5}],elements:{lines:[{a:0,b:1}],curves:[]}}");
            CommandNew.Apply();
            // The file is imported as block "x" at (100,0). The call returns true on success.
            Assert.True(CoreAPI.InsertFile(file, "x", new Point2d(100, 0), false, false));
            // An import adds one insert instead of the line itself.
            EntityInsert insert = Assert.IsType<EntityInsert>(Assert.Single(Entities(CoreAPI.CurrentDrawing)));
            // The line's end at x = 10, moved to the insertion point at x = 100, gives 110.
            Assert.Equal(110.0, insert.Extents.TopRight.X, 6);
        }

        [Fact]
        public void IcdfImageRecordBecomesAnImageAndItsPreviewIsRead()
        {
            string file = Path.Combine(dir, "a.icdf");
            byte[] png;
            using (Bitmap bmp = new Bitmap(20, 10))
            using (MemoryStream ms = new MemoryStream())
            {
                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                png = ms.ToArray();
            }
            using (BinaryWriter bw = new BinaryWriter(File.Create(file)))
            {
                // BinaryWriter.Write(string) puts the string's length before its characters, so
                // the signature is stored as a length byte followed by the four letters.
                bw.Write("ICDF");
                bw.Write((byte)1);
                bw.Write(0);
                bw.Write((byte)0);
                // Each PNG is written as an Int32 byte count followed by the bytes.
                bw.Write(png.Length);
                bw.Write(png);
                bw.Write(1);
                bw.Write((byte)0);
                foreach (double d in new[] { 5.0, 6.0, 1.0, 1.0 })
                    bw.Write(d);
                bw.Write(png.Length);
                bw.Write(png);
                bw.Write(999);
            }
            Extents2d ext = new Extents2d();
            // The file gives exactly one image entity.
            Assert.IsType<EntityImage>(Assert.Single(Entities(CoreAPI.LoadDrawingFile(file, ref ext))));
            string info = null;
            // The preview is read from the same file and keeps the bitmap's width of 20.
            Assert.Equal(20, new FileReaderICDF().GetPreviewImage(file, ref info).Width);
        }

        [Fact]
        public void IcdfWithAnotherSignatureIsRejected()
        {
            string file = Path.Combine(dir, "b.icdf");
            using (BinaryWriter bw = new BinaryWriter(File.Create(file)))
                bw.Write("ABCD");
            Extents2d ext = new Extents2d();
            // The exact message text is part of what is checked.
            Assert.Equal("Not an ICDF File", Assert.Throws<Exception>(() => CoreAPI.LoadDrawingFile(file, ref ext)).Message);
            string info = null;
            // For a file with the wrong signature, the preview gives null instead of throwing.
            Assert.Null(new FileReaderICDF().GetPreviewImage(file, ref info));
        }

        [Fact]
        public void MecRowsGiveALineAndAnArcAndBadRowsAreSkipped()
        {
            // After the header row, a row starting with 1 gives a line and a row starting with 2
            // gives an arc. The short row "1 0 0" and the row "x" are skipped without failing the
            // load.
            Drawing drw = Open("a.mec", "CODE GESTIONE: 2\n1 0 0 0 0 0 10 0\n2 0 0 0 0 0 10 0 1 10 0 0 10\n1 0 0\nx\n");
            List<Entity> ents = Entities(drw);
            Assert.Equal(2, ents.Count);
            Assert.Equal(10.0, ((EntityLine)ents[0]).Line.End.X, 6);
            Arc2d arc = ((EntityArc)ents[1]).Arc;
            // The arc's radius and end both come out as 10.
            Assert.Equal(10.0, arc.Radius, 6);
            Assert.Equal(10.0, arc.End.Y, 6);
        }

        [Fact]
        public void TagRowsUpToTheEndMarker()
        {
            // Reading stops at the END row, so the line to x = 20 after it never appears.
            Drawing drw = Open("a.tag", "HEADER\n2,0,0,10,0,0\n3,0,0,10,0,90,0\n2,0,0,10,0,4\nEND,0,0,0,0,0,0\n2,0,0,20,0,0\n");
            List<Entity> ents = Entities(drw);
            Assert.Equal(2, ents.Count);
            Assert.IsType<EntityLine>(ents[0]);
            // The arc ends at y = 10, a quarter turn on radius 10.
            Assert.Equal(10.0, ((EntityArc)ents[1]).Arc.End.Y, 6);
        }

        [Fact]
        public void OmaxRowsUpToQualityZeroMakeAPolyline()
        {
            // Each row holds x, y, a third value and a quality. The three rows with quality 1
            // become the nodes. The quality-0 row ends the polyline, and the row after it adds no
            // entity.
            Drawing drw = Open("a.ord", "0,0,0,1\n10,0,0,1\n10,10,0,1\n0,0,0,0\n20,0,0,1\n");
            EntityPoly ply = (EntityPoly)Assert.Single(Entities(drw));
            // Three nodes, open, give two edges.
            Assert.Equal(2, ply.Poly.EdgeCount);
        }

        [Fact]
        public void DxfLineAndArcComeInThroughTheAutodeskReader()
        {
            // Group codes and values alternate, one per line. The line runs from 0,0 to 10,0. The
            // arc has centre 0,0, radius 10 (code 40), and angles 0 to 90 degrees (codes 50 and
            // 51).
            string dxf = string.Join("\n", "0", "SECTION", "2", "ENTITIES", "0", "LINE", "8", "0", "10", "0", "20", "0", "11", "10", "21", "0",
                "0", "ARC", "8", "0", "10", "0", "20", "0", "40", "10", "50", "0", "51", "90", "0", "ENDSEC", "0", "EOF") + "\n";
            List<Entity> ents = Entities(Open("a.dxf", dxf));
            Assert.Equal(2, ents.Count);
            Assert.Equal(10.0, ((EntityLine)ents[0]).Line.End.X, 6);
            Assert.Equal(10.0, ((EntityArc)ents[1]).Arc.End.Y, 6);
        }

        [Fact]
        public void DxfLwpolylineWithSubclassMarkersAndANamedLayerIsRead()
        {
            // Code 5 is a handle and the 100 codes are subclass markers, and neither may stop the
            // reading. The layer "Walls" has no table entry. Code 90 gives 3 vertices and 70 = 1
            // closes the polyline.
            string dxf = string.Join("\n", "0", "SECTION", "2", "ENTITIES", "0", "LWPOLYLINE", "5", "2F", "100", "AcDbEntity", "8", "Walls", "100", "AcDbPolyline",
                "90", "3", "70", "1", "10", "0", "20", "0", "10", "10", "20", "0", "10", "10", "20", "10", "0", "ENDSEC", "0", "EOF") + "\n";
            EntityPoly ply = (EntityPoly)Assert.Single(Entities(Open("lw.dxf", dxf)));
            Assert.True(ply.Poly.Closed);
            // Closed, the three vertices give three edges.
            Assert.Equal(3, ply.Poly.EdgeCount);
        }

        [Fact]
        public void DxfLwpolylineBulgesBecomeArcsOnTheirSide()
        {
            // (0,0) -> (10,0) with bulge 1, a half circle counter-clockwise, so below the chord; then back straight.
            string dxf = string.Join("\n", "0", "SECTION", "2", "ENTITIES", "0", "LWPOLYLINE", "8", "0", "90", "2", "70", "1",
                "10", "0", "20", "0", "42", "1", "10", "10", "20", "0", "0", "ENDSEC", "0", "EOF") + "\n";
            // Code 42 sets the bulge of the vertex before it, the first one, on the way to (10,0).
            EntityPoly ply = (EntityPoly)Assert.Single(Entities(Open("bulge.dxf", dxf)));
            Assert.Equal(1.0, ply.Poly[0].Bulge, 6);
            // The half circle on the 10-long chord has radius 5, so it reaches 5 below the chord
            // and none of it lies above.
            Assert.Equal(-5.0, ply.Extents.Bottom, 6);
            Assert.Equal(0.0, ply.Extents.Top, 6);
        }

        [Fact]
        public void DxfColoursMirroredArcEllipseSplineAndBlockInsertAreRead()
        {
            // A layer "Blue" (5), a red circle (62 1), an arc with extrusion 0,0,-1 (centre 5,0 in its
            // system is -5,0 seen from above), a full ellipse, a quadratic spline and block "Peg"
            // (a line 2 long from its base point) inserted at 10,0, scaled 2, turned 90 degrees.
            string dxf = string.Join("\n", "0", "SECTION", "2", "TABLES", "0", "TABLE", "2", "LAYER", "0", "LAYER", "2", "Blue", "70", "0", "62", "5", "0", "ENDTAB", "0", "ENDSEC",
                "0", "SECTION", "2", "BLOCKS", "0", "BLOCK", "8", "0", "2", "Peg", "70", "0", "10", "1", "20", "1", "30", "0", "0", "LINE", "8", "0", "10", "1", "20", "1", "11", "3", "21", "1", "0", "ENDBLK", "0", "ENDSEC",
                "0", "SECTION", "2", "ENTITIES", "0", "LINE", "8", "Blue", "10", "0", "20", "0", "11", "10", "21", "0",
                "0", "CIRCLE", "8", "0", "62", "1", "10", "0", "20", "0", "40", "2",
                "0", "ARC", "8", "0", "10", "5", "20", "0", "40", "2", "50", "0", "51", "90", "210", "0", "220", "0", "230", "-1",
                "0", "ELLIPSE", "8", "0", "10", "20", "20", "0", "30", "0", "11", "4", "21", "0", "31", "0", "40", "0.5", "41", "0", "42", "6.283185307179586",
                "0", "SPLINE", "8", "0", "71", "2", "72", "6", "73", "3", "40", "0", "40", "0", "40", "0", "40", "1", "40", "1", "40", "1", "10", "0", "20", "10", "10", "5", "20", "20", "10", "10", "20", "10",
                "0", "INSERT", "8", "0", "2", "Peg", "10", "10", "20", "0", "41", "2", "42", "2", "50", "90", "0", "ENDSEC", "0", "EOF") + "\n";
            // The sections are read in the order TABLES, BLOCKS, ENTITIES, so the layer and the
            // block exist before the entities refer to them.
            Drawing drw = Open("mixed.dxf", dxf);
            List<Entity> ents = Entities(drw);
            Assert.Equal(6, ents.Count);
            // The line on layer Blue has no code 62, so it keeps 256, the by-layer code, and does
            // not copy the layer's 5.
            Assert.Equal(256, ents[0].Color);
            Assert.Equal(5, drw.LayerByName("Blue").Data.ColorIndex);
            Assert.Equal(1, ((EntityCircle)ents[1]).Color);
            Extents2d arc = ((EntityArc)ents[2]).Extents;
            // Within its own system the arc runs from (7,0) to (5,2). Mirroring x gives (−7,0) to
            // (−5,2), so the extents go from −7 to −5 across with a top of 2.
            Assert.Equal(-7.0, arc.Left, 6);
            Assert.Equal(-5.0, arc.Right, 6);
            Assert.Equal(2.0, arc.Top, 6);
            // The major axis end (4,0) is relative to the centre, so the major radius is 4. Code
            // 40 gives the minor radius as half of that.
            Assert.Equal(4.0, ((EntityEllipse)ents[3]).Ellipse.MajorRadius, 6);
            // Control points (0,10), (5,20) and (10,10) with clamped knots 0 0 0 1 1 1. At t =
            // 0.5, y = 0.25·10 + 0.5·20 + 0.25·10 = 15. Two places allow for the curve being
            // approximated.
            Assert.Equal(15.0, ents[4].Extents.Top, 2);
            Extents2d peg = ((EntityInsert)ents[5]).Extents;
            // The block's line runs from its base (1,1) to (3,1), so it is 2 long. Scaled by 2 it
            // becomes 4, turned 90 degrees it points up, and placed at (10,0) it runs from (10,0)
            // to (10,4).
            Assert.Equal(10.0, peg.Left, 6);
            Assert.Equal(4.0, peg.Top, 6);
        }

        /// <summary>
        /// Wraps the given group code and value strings in an ENTITIES section and ends it with
        /// ENDSEC and EOF.
        /// </summary>
        static string Dxf(params string[] entities)
        {
            return string.Join("\n", new[] { "0", "SECTION", "2", "ENTITIES" }.Concat(entities).Concat(new[] { "0", "ENDSEC", "0", "EOF" })) + "\n";
        }

        [Fact]
        public void DxfColourTenIsItsOwnNotRed()
        {
            // Colour 62 = 10 must survive as 10 and not be turned into red.
            EntityCircle cir = (EntityCircle)Assert.Single(Entities(Open("aci10.dxf", Dxf("0", "CIRCLE", "8", "0", "62", "10", "10", "0", "20", "0", "40", "2"))));
            Assert.Equal(10, cir.Color);
        }

        [Fact]
        public void DxfMtextRotationIsRead()
        {
            // 50: a quarter turn, in radians.
            EntityText t = (EntityText)Assert.Single(Entities(Open("mtext.dxf", Dxf("0", "MTEXT", "8", "0", "10", "5", "20", "5", "40", "2", "1", "Up", "50", "1.5707963267948966"))));
            // Code 50 is taken as radians here, so 1.5707963267948966 gives an x axis at π/2.
            Assert.Equal(Math.PI / 2, t.Matrix.XAxis.Angle, 6);
        }

        [Fact]
        public void DxfMtextDegreeAndPlusMinusCodesAreTheirSigns()
        {
            EntityText t = (EntityText)Assert.Single(Entities(Open("mtextsigns.dxf", Dxf("0", "MTEXT", "8", "0", "10", "5", "20", "5", "40", "2", "1", "45%%d %%p0.1"))));
            // %%d becomes the degree sign and %%p the plus-minus sign. The rest, including the
            // space, is kept.
            Assert.Equal("45\u00B0 \u00B10.1", t.Text);
        }

        [Fact]
        public void DxfMtextSinglePercentIsKeptAsItIs()
        {
            EntityText t = (EntityText)Assert.Single(Entities(Open("mtextpercent.dxf", Dxf("0", "MTEXT", "8", "0", "10", "5", "20", "5", "40", "2", "1", "5% off 50%"))));
            // A percent sign not followed by a second one is left as it is.
            Assert.Equal("5% off 50%", t.Text);
        }

        [Fact]
        public void DxfAttribGivesTheInsertItsValue()
        {
            // Block "Tag" holds the definition of NO; its insert carries NO = 42 (66 1: ATTRIB records up to SEQEND follow).
            string dxf = string.Join("\n", "0", "SECTION", "2", "BLOCKS", "0", "BLOCK", "8", "0", "2", "Tag", "70", "2", "10", "0", "20", "0",
                "0", "ATTDEF", "8", "0", "10", "0", "20", "0", "40", "1", "1", "0", "3", "Number", "2", "NO", "70", "0", "0", "ENDBLK", "0", "ENDSEC") + "\n"
                + Dxf("0", "INSERT", "8", "0", "66", "1", "2", "Tag", "10", "5", "20", "5", "0", "ATTRIB", "8", "0", "10", "5", "20", "5", "40", "1", "1", "42", "2", "NO", "70", "0", "0", "SEQEND");
            // The insert's 66 1 makes the reader take the ATTRIB records up to SEQEND as part of
            // the insert, not as separate entities.
            EntityInsert ins = (EntityInsert)Assert.Single(Entities(Open("attrib.dxf", dxf)));
            // The value is read back by its tag, NO, as the string "42".
            Assert.Equal("42", ins.GetBlkAttribute("NO", null));
        }

        /// <summary>A block's attribute definition keeps the height it has in the file (it took the unit height).</summary>
        [Fact]
        public void DxfAttdefKeepsItsHeight()
        {
            // The ATTDEF has height 2.5 (code 40), and the insert only makes the block part of the
            // file.
            string dxf = string.Join("\n", "0", "SECTION", "2", "BLOCKS", "0", "BLOCK", "8", "0", "2", "Tall", "70", "2", "10", "0", "20", "0",
                "0", "ATTDEF", "8", "0", "10", "0", "20", "0", "40", "2.5", "1", "0", "3", "Number", "2", "NO", "70", "0", "0", "ENDBLK", "0", "ENDSEC") + "\n"
                + Dxf("0", "INSERT", "8", "0", "2", "Tall", "10", "5", "20", "5");
            Drawing drw = Open("attdefheight.dxf", dxf);
            // The block "Tall" must hold exactly one attribute definition.
            EntityAttDef def = (EntityAttDef)Assert.Single(drw.BlockByName("Tall").Data.Entities.OfType<EntityAttDef>());
            Assert.Equal(2.5, def.Height, 6);
        }

        /// <summary>
        /// A block's line drawn by block (62 0) inserted by layer on layer Red is drawn red: the
        /// insert handed its own colour code, by layer, to the line, which then drew white.
        /// </summary>
        [Fact]
        public void DxfByBlockLineOfAnInsertOnARedLayerIsDrawnRed()
        {
            // Layer Red has colour 1. Block Bar's line has 62 0, which means by block. The insert
            // on layer Red has no 62, so it is by layer.
            string dxf = string.Join("\n", "0", "SECTION", "2", "TABLES", "0", "TABLE", "2", "LAYER", "0", "LAYER", "2", "Red", "70", "0", "62", "1", "0", "ENDTAB", "0", "ENDSEC",
                "0", "SECTION", "2", "BLOCKS", "0", "BLOCK", "8", "0", "2", "Bar", "70", "0", "10", "0", "20", "0", "0", "LINE", "8", "0", "62", "0", "10", "0", "20", "0", "11", "10", "21", "0", "0", "ENDBLK", "0", "ENDSEC") + "\n"
                + Dxf("0", "INSERT", "8", "Red", "2", "Bar", "10", "0", "20", "0");
            Drawing drw = Open("byblock.dxf", dxf);
            // Renders 100 × 20 pixels over x −1 to 11 and y −1 to 1 on black, so pixel column 50
            // falls near x = 5, the middle of the line. Every row of that column is searched for
            // red, which allows for where the line lands vertically.
            using (var bmp = new ImageDumper2().CreateImage(drw, Entities(drw), 100, 20, new Extents2d(-1, -1, 11, 1), 0, Color.Black, false))
                Assert.Contains(Enumerable.Range(0, 20), y => bmp.GetPixel(50, y).ToArgb() == Color.Red.ToArgb());
        }

        [Fact]
        public void DxfHatchWithAPolylineAndACircleBoundaryIsRead()
        {
            // A solid fill in the square 0..10 (a polyline path) less the circle of radius 2 at 5,5 (one arc edge).
            EntityHatch h = (EntityHatch)Assert.Single(Entities(Open("hatch.dxf", Dxf("0", "HATCH", "8", "0", "10", "0", "20", "0", "30", "0", "2", "SOLID", "70", "1", "71", "0", "91", "2",
                "92", "3", "72", "0", "73", "1", "93", "4", "10", "0", "20", "0", "10", "10", "20", "0", "10", "10", "20", "10", "10", "0", "20", "10", "97", "0",
                "92", "16", "93", "1", "72", "2", "10", "5", "20", "5", "40", "2", "50", "0", "51", "360", "73", "1", "97", "0", "75", "0", "76", "1", "98", "0"))));
            // The polyline path and the circle path each become one polygon of the region.
            Assert.Equal(2, h.region.Polys.Count);
            Assert.Equal(10.0, h.Extents.Right, 6);
        }

        [Fact]
        public void DxfDimensionComesInAsTheEntitiesOfItsBlock()
        {
            // The dimension's block *D1 holds one line drawn in the block's colour (62 0); the dimension is green (3).
            string dxf = string.Join("\n", "0", "SECTION", "2", "BLOCKS", "0", "BLOCK", "8", "0", "2", "*D1", "70", "1", "10", "0", "20", "0",
                "0", "LINE", "8", "0", "62", "0", "10", "0", "20", "0", "11", "10", "21", "0", "0", "ENDBLK", "0", "ENDSEC") + "\n"
                + Dxf("0", "DIMENSION", "8", "0", "62", "3", "2", "*D1", "10", "10", "20", "0", "11", "5", "21", "1", "70", "32", "13", "0", "23", "0", "14", "10", "24", "0");
            // The dimension turns into the single line of its block *D1, not a dimension entity.
            EntityLine line = (EntityLine)Assert.Single(Entities(Open("dim.dxf", dxf)));
            // The line's colour 0, by block, takes the dimension's green, 3.
            Assert.Equal(3, line.Color);
            Assert.Equal(10.0, line.Line.End.X, 6);
        }

        // Mono's Graphics.EnumerateMetafile is not implemented, so the reader's record callback is
        // fed the records of a placeable metafile (MoveTo 0,0; LineTo 96,0) as the enumeration would.
        static List<Entity> Wmf(params Tuple<System.Drawing.Imaging.EmfPlusRecordType, short[]>[] records)
        {
            // The reader's fields and the callback are private instance members.
            const System.Reflection.BindingFlags all = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            // Only the header of this metafile is used. The records that are read come from the
            // arguments.
            byte[] wmf = Convert.FromBase64String("183GmgAAAAAAAOgD6APoAwAAAAD5VAEACQAAAxYAAAAAAAUAAAAAAAUAAAAUAgAAAAAFAAAAEwIAAGQAAwAAAAAA");
            Drawing drw = new Drawing();
            Type wmfreader = typeof(MainForm).Assembly.GetType("DALVEREX.DORROTRA.CAD.FileReaderWMF");
            object reader = System.Activator.CreateInstance(wmfreader, true);
            // The header, drawing and root block are set before any record is fed, because the
            // callback reads these fields.
            wmfreader.GetField("header", all).SetValue(reader, new System.Drawing.Imaging.Metafile(new MemoryStream(wmf)).GetMetafileHeader());
            wmfreader.GetField("drawing", all).SetValue(reader, drw);
            wmfreader.GetField("rootblock", all).SetValue(reader, drw.ModelSpace);
            var callback = wmfreader.GetMethod("EnumMetaRecordCallback", all);
            foreach (var rec in records)
            {
                // The record's shorts are pinned so their address stays valid while the callback
                // reads them through the pointer.
                var h = System.Runtime.InteropServices.GCHandle.Alloc(rec.Item2, System.Runtime.InteropServices.GCHandleType.Pinned);
                // The arguments follow the metafile enumeration callback: record type, flags 0,
                // data size in bytes (two per short), the data pointer, and no callback data.
                try { callback.Invoke(reader, new object[] { rec.Item1, 0, 2 * rec.Item2.Length, h.AddrOfPinnedObject(), null }); }
                finally { h.Free(); }
            }
            return Entities(drw);
        }

        [Fact]
        public void WmfMoveToAndLineToGiveALineBehindTheEnumeration()
        {
            // A WMF LineTo stores y before x, so { 0, 96 } moves to x = 96, y = 0.
            Line2d line = ((EntityLine)Assert.Single(Wmf(Tuple.Create(System.Drawing.Imaging.EmfPlusRecordType.WmfMoveTo, new short[] { 0, 0 }),
                Tuple.Create(System.Drawing.Imaging.EmfPlusRecordType.WmfLineTo, new short[] { 0, 96 })))).Line;
            // The line only has to reach positive x and stay horizontal. Its length depends on the
            // header's scale.
            Assert.True(line.End.X > 0);
            Assert.Equal(line.Start.Y, line.End.Y, 6);
        }

        [Fact]
        public void WmfLineToAndPolygonDrawWithThePenAndThePolygonIsClosed()
        {
            // A red pen (COLORREF 0x0000FF) is made and selected; the default brush is hollow.
            List<Entity> ents = Wmf(Tuple.Create(System.Drawing.Imaging.EmfPlusRecordType.WmfCreatePenIndirect, new short[] { 0, 1, 0, 0xFF, 0 }),
                Tuple.Create(System.Drawing.Imaging.EmfPlusRecordType.WmfSelectObject, new short[] { 0 }),
                Tuple.Create(System.Drawing.Imaging.EmfPlusRecordType.WmfMoveTo, new short[] { 0, 0 }),
                Tuple.Create(System.Drawing.Imaging.EmfPlusRecordType.WmfLineTo, new short[] { 0, 96 }),
                Tuple.Create(System.Drawing.Imaging.EmfPlusRecordType.WmfPolygon, new short[] { 3, 0, 0, 96, 0, 96, 96 }));
            // The line and the polygon are the only entities: creating and selecting the pen add
            // none.
            Assert.Equal(2, ents.Count);
            // Both entities take the selected pen's colour, which the reader stores as −0xFF0000.
            Assert.All(ents, e => Assert.Equal(-0xFF0000, e.Color));
            // The polygon's three points (0,0), (96,0) and (96,96) become a closed polyline.
            Assert.True(((EntityPoly)ents[1]).Poly.Closed);
        }

        [Fact]
        public void WmfEllipseOutlineIsClosed()
        {
            // The record holds bottom, right, top, left: the 1000 x 1000 unit square at 1000 units per inch.
            EntityPoly ply = (EntityPoly)Assert.Single(Wmf(Tuple.Create(System.Drawing.Imaging.EmfPlusRecordType.WmfCreatePenIndirect, new short[] { 0, 1, 0, 0xFF, 0 }),
                Tuple.Create(System.Drawing.Imaging.EmfPlusRecordType.WmfSelectObject, new short[] { 0 }),
                Tuple.Create(System.Drawing.Imaging.EmfPlusRecordType.WmfEllipse, new short[] { 1000, 1000, 0, 0 })));
            // The ellipse becomes one closed polyline drawn with the selected pen.
            Assert.True(ply.Poly.Closed);
            // 1000 units at 1000 units per inch is one inch, so the right edge is 25.4.
            Assert.Equal(25.4, ply.Extents.Right, 6);
        }

        /// <summary>
        /// The header text is written as a character array with no length prefix. The fields after
        /// it are fixed, so only the entities and the header text differ between tests.
        /// </summary>
        static string Acd(string name, Action<BinaryWriter> entities, string header = "ACD:2DFILE ")
        {
            string file = Path.Combine(dir, name);
            using (BinaryWriter bw = new BinaryWriter(File.Create(file)))
            {
                bw.Write(header.ToCharArray());
                for (int i = 0; i < 5; i++)
                    bw.Write(0);
                foreach (double d in new[] { 0.0, 0.0, 100.0, 100.0 })
                    bw.Write(d);
                bw.Write(0); bw.Write(0); bw.Write(1.0); bw.Write(1.0);
                bw.Write(1); bw.Write(1); bw.Write((byte)'0'); bw.Write(7); bw.Write(true);
                bw.Write(0);
                bw.Write(0);
                // The caller writes the entity count and the entity records last, after the fixed
                // fields.
                entities(bw);
            }
            return file;
        }

        [Fact]
        public void AcdLineAndArcAreRead()
        {
            string file = Acd("a.acd", bw =>
            {
                // The entity count comes first. Type code 3 then gives the line from (0,0) to
                // (10,0), which becomes the first entity.
                bw.Write(2);
                bw.Write(3);
                foreach (double d in new[] { 0.0, 0.0, 10.0, 0.0 })
                    bw.Write(d);
                bw.Write(0); bw.Write(1); bw.Write(0);
                // Type code 5 gives the second entity, the arc, whose radius and end y both come
                // out as 10.
                bw.Write(5);
                foreach (double d in new[] { 0.0, 0.0, Math.PI / 2, 10.0, 0.0 })
                    bw.Write(d);
                bw.Write(0); bw.Write(1); bw.Write(0);
            });
            Extents2d ext = new Extents2d();
            List<Entity> ents = Entities(CoreAPI.LoadDrawingFile(file, ref ext));
            Assert.Equal(2, ents.Count);
            Assert.Equal(10.0, ((EntityLine)ents[0]).Line.End.X, 6);
            Arc2d arc = ((EntityArc)ents[1]).Arc;
            Assert.Equal(10.0, arc.Radius, 6);
            Assert.Equal(10.0, arc.End.Y, 6);
        }

        [Fact]
        public void AcdTextIsReadUnturnedAsTurned()
        {
            string file = Acd("t.acd", bw =>
            {
                // Two text records follow, each with code 7 and the character count 2 before "AB".
                // They differ only in the third double.
                bw.Write(2);
                foreach (double rotation in new[] { 0.0, 0.5 })
                {
                    bw.Write(7);
                    bw.Write(2); bw.Write("AB".ToCharArray());
                    foreach (double d in new[] { 5.0, 6.0, rotation, 2.5 })
                        bw.Write(d);
                    bw.Write(0); bw.Write(1); bw.Write(0);
                }
            });
            Extents2d ext = new Extents2d();
            // Both texts are read with their characters unchanged, turned or not.
            Assert.Equal(new[] { "AB", "AB" }, Entities(CoreAPI.LoadDrawingFile(file, ref ext)).Cast<EntityText>().Select(t => t.Text));
        }

        [Fact]
        public void AcdOfTheSecondVersionReadsItsLongerInserts()
        {
            // A second-version file: an insert (of a block the file lacks) carries two counts and two
            // values more than the first version's, and a line follows it.
            string file = Acd("v2.acd", bw =>
            {
                // Count 2, then record 9 for the insert. The longer layout is used because of the
                // "ACD:2DFIL2 " header passed in below.
                bw.Write(2);
                bw.Write(9);
                bw.Write("B\0".ToCharArray());
                foreach (double d in new[] { 0.0, 0.0, 1.0, 1.0, 0.0 })
                    bw.Write(d);
                bw.Write(0); bw.Write(0); bw.Write(0.0); bw.Write(0.0);
                bw.Write(0); bw.Write(1); bw.Write(0);
                bw.Write(3);
                foreach (double d in new[] { 0.0, 0.0, 10.0, 0.0 })
                    bw.Write(d);
                bw.Write(0); bw.Write(1); bw.Write(0);
            }, "ACD:2DFIL2 ");
            Extents2d ext = new Extents2d();
            // The insert of the absent block "B" adds no entity. The line after it is still read
            // correctly, which shows the extra fields were consumed.
            Assert.Equal(10.0, ((EntityLine)Entities(CoreAPI.LoadDrawingFile(file, ref ext)).Single()).Line.End.X, 6);
        }

        [Fact]
        public void AcdErrorPaths()
        {
            Extents2d ext = new Extents2d();
            // The count is 1 and type code 1 matches no object, so the load throws a plain
            // Exception with the expected message at the start.
            string unknown = Acd("b.acd", bw => { bw.Write(1); bw.Write(1); });
            Assert.StartsWith("Ogiltigt objekt!", Assert.Throws<Exception>(() => CoreAPI.LoadDrawingFile(unknown, ref ext)).Message);
            // A text record whose character count is −1 raises InvalidDataException.
            string badtext = Acd("c.acd", bw => { bw.Write(1); bw.Write(7); bw.Write(-1); });
            Assert.Throws<InvalidDataException>(() => CoreAPI.LoadDrawingFile(badtext, ref ext));
        }
    }
}
