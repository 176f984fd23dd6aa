using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.DORROTRA.DataExchange;
using DALVEREX.Genamo;
using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// PostScript and IGES files opened and imported through the readers the running program
    /// registers (PSN behind FileReaderEPS, DALVEREXReader behind FileReaderDALVEREX).
    /// </summary>
    [Collection("Program")]
    public class ImportTests
    {
        static string Write(string ext, string text)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ext);
            File.WriteAllText(file, text);
            return file;
        }

        static List<Entity> Open(string file)
        {
            Extents2d ext = new Extents2d();
            try { return CoreAPI.LoadDrawingFile(file, ref ext).ModelSpace.Data.Entities.ToList(); }
            finally { File.Delete(file); }
        }

        /// <summary>An IGES file in fixed columns; each entity is (type, parameters, form, colour, status).</summary>
        static string Iges(params (int type, string pars, int form, int color, string status)[] ents)
        {
            var d = new List<string>();
            var p = new List<string>();
            Func<int, string> f = v => v.ToString().PadLeft(8);
            foreach (var e in ents)
            {
                int de = d.Count + 1;
                p.Add(e.pars.PadRight(64) + f(de) + "P" + (p.Count + 1).ToString().PadLeft(7));
                d.Add(f(e.type) + f(p.Count) + f(0) + f(0) + f(0) + f(0) + f(0) + f(0) + e.status + "D" + de.ToString().PadLeft(7));
                d.Add(f(e.type) + f(0) + f(e.color) + f(1) + f(e.form) + f(0) + f(0) + "".PadLeft(8) + f(0) + "D" + (de + 1).ToString().PadLeft(7));
            }
            return "Test".PadRight(72) + "S      1\n" + ",,4HTEST;".PadRight(72) + "G      1\n" +
                string.Join("\n", d.Concat(p)) + "\n" + "S      1G      1D      " + d.Count + "P      " + p.Count + "".PadRight(40) + "T      1\n";
        }

        [Fact]
        public void EpsStrokeAndArcFillBecomeAPolyAndAHatchInMillimetres()
        {
            Assert.Contains(Program.MainForm.FileReaderFormats, f => f.Type.Name == "FileReaderEPS");
            var ents = Open(Write(".eps", "%!PS-Adobe-3.0 EPSF-3.0\n%%BoundingBox: 0 0 200 200\n" +
                "newpath 0 0 moveto 72 0 lineto 72 72 lineto stroke\n" +
                "1 0 0 setrgbcolor 144 144 36 0 360 arc fill\nshowpage\n"));

            Assert.Equal(2, ents.Count);
            Poly2d stroke = ((EntityPoly)ents[0]).Poly;
            Assert.Equal(new[] { 0.0, 25.4, 25.4 }, stroke.Points.Select(n => Math.Round(n.x, 4)).ToArray());
            Assert.Equal(new[] { 0.0, 0.0, 25.4 }, stroke.Points.Select(n => Math.Round(n.y, 4)).ToArray());
            var fill = (EntityHatch)ents[1];
            Assert.Equal(-0xFF0000, fill.Color);
            Assert.Equal(50.8 - 12.7, fill.Extents.Left, 3);
            Assert.Equal(50.8 + 12.7, fill.Extents.Top, 3);
        }

        [Fact]
        public void EpsLineWidthFollowsTheScaleAndTheClipAndPageSizeAreA4()
        {
            var ents = Open(Write(".eps", "%!PS-Adobe-3.0 EPSF-3.0\n0.1 0.1 scale 10 setlinewidth 0 0 moveto 720 0 lineto stroke\n" +
                "initgraphics clippath pathbbox newpath moveto lineto stroke\n" +
                "currentpagedevice /PageSize get aload pop moveto 0 0 lineto stroke\n"));

            Assert.Equal(3, ents.Count);
            Assert.Equal(LineWeightID.LW0_35, ents[0].LineWeightID); // 10 units of 0.1 pt are 1 pt, 0.35 mm
            foreach (var e in ents.Skip(1))
                Assert.Equal(new[] { 210.0, 297.0, 0.0, 0.0 }, ((EntityPoly)e).Poly.Points.SelectMany(n => new[] { Math.Round(n.x, 2), Math.Round(n.y, 2) }).ToArray());
        }

        /// <summary>The one stroked poly an EPS program makes, as x, y pairs in mm to 3 places.</summary>
        static double[] EpsLine(string program)
        {
            return Open(Write(".eps", program)).OfType<EntityPoly>().Single().Poly.Points.SelectMany(n => new[] { Math.Round(n.x, 3), Math.Round(n.y, 3) }).ToArray();
        }

        [Fact]
        public void EpsRoundOfARealBeyondTheIntegerRangeKeepsItsValue()
        {
            Assert.Equal(new[] { 76.2, 0, 0, 0 }, EpsLine("3e9 round 1e9 div 72 mul 0 moveto 0 0 lineto stroke\n")); // 216 pt
        }

        [Fact]
        public void EpsAbsAndNegOfTheMostNegativeIntegerGiveAReal()
        {
            // 2^31 + 2^31 over 2^31 is 2: a line of 144 pt, 50.8 mm
            Assert.Equal(new[] { 50.8, 0, 0, 0 }, EpsLine("-2147483648 abs -2147483648 neg add 2147483648 div 72 mul 0 moveto 0 0 lineto stroke\n"));
        }

        [Fact]
        public void EpsDefaultMatrixIsTheDevicesOwn()
        {
            Assert.Equal(new[] { 0, 0, 25.4, 0 }, EpsLine("2 2 scale matrix defaultmatrix setmatrix 0 0 moveto 72 0 lineto stroke\n"));
        }

        [Fact]
        public void EpsPathbboxUnderARotationEnclosesThePath()
        {
            // (0,0) (72,0) (36,36) turned 45 degrees: the device box's four corners back in user space span 0 -36 72 36
            Assert.Equal(new[] { 25.4, 12.7, 0, -12.7 }, EpsLine("45 rotate 0 0 moveto 72 0 lineto 36 36 lineto pathbbox\n" +
                "initgraphics newpath moveto lineto stroke\n"));
        }

        [Fact]
        public void EpsStringwidthIsTheAdvanceShowMakesInUserSpace()
        {
            double[] line = EpsLine("/Helvetica findfont 10 scalefont setfont 0 0 moveto (II) show currentpoint\n" +
                "newpath 0 0 moveto lineto (II) stringwidth rlineto stroke\n");
            Assert.InRange(line[2], 1, 3);
            Assert.Equal(2 * line[2], line[4], 0.002);
            Assert.Equal(new[] { 0.0, 0, 0 }, new[] { line[1], line[3], line[5] });
        }

        [Fact]
        public void EpsMakefontAppliesTheFontMatrixBeforeTheGivenMatrix()
        {
            // [72 0 0 36 0 0] then a quarter turn: FontMatrix [0 72 -36 0 0 0], drawn from (c, d) to (a, b)
            Assert.Equal(new[] { -12.7, 0, 0, 25.4 }, EpsLine("/Helvetica findfont [72 0 0 36 0 0] makefont [0 1 -1 0 0 0] makefont\n" +
                "/FontMatrix get aload pop pop pop moveto lineto stroke\n"));
        }

        [Fact]
        public void EpsCshowRunsItsProcedureOnEachCharacterOfTheString()
        {
            // codes 72 (H) and 36 ($) of the substring, each a rlineto of its code in pt
            Assert.Equal(new[] { 0, 0, 25.4, 0, 38.1, 0 }, EpsLine("0 0 moveto { pop pop 0 rlineto } (xH$x) 1 2 getinterval cshow stroke\n"));
        }

        [Fact]
        public void EpsStringWithALoneCarriageReturnKeepsItAsANewline()
        {
            Assert.Equal(new[] { 76.2, 0, 0, 0 }, EpsLine("(a\rb) length 72 mul 0 moveto 0 0 lineto stroke\n")); // 3 characters, 216 pt
        }

        [Fact]
        public void EpsSearchComparesCharacterByCharacter()
        {
            // (ab) is not in (a\000b): search gives false and the line is 36 pt
            Assert.Equal(new[] { 12.7, 0, 0, 0 }, EpsLine("(a\\000b) (ab) search { 72 } { 36 } ifelse 0 moveto 0 0 lineto stroke\n"));
        }

        [Fact]
        public void EpsBitshiftBy32PlacesOrMoreShiftsEveryBitOut()
        {
            Assert.Equal(new[] { 25.4, 0, 0, 0 }, EpsLine("1 32 bitshift 1 -32 bitshift add 72 add 0 moveto 0 0 lineto stroke\n"));
        }

        [Fact]
        public void EpsOneBitImageRowsStartOnAByteSoAllTheirDataIsRead()
        {
            // 3 samples a row, a byte each (E0, C0): the line after the data is drawn
            Assert.Equal(new[] { 0, 0, 25.4, 0 }, EpsLine("3 2 1 [3 0 0 -2 0 2] {currentfile 1 string readhexstring pop} image\nE0C0\n" +
                "3 2 true [3 0 0 -2 0 2] {currentfile 1 string readhexstring pop} imagemask\nE0C0\n0 0 moveto 72 0 lineto stroke\n"));
        }

        [Fact]
        public void EpsISOLatin1EncodingIsItsOwnVector()
        {
            // code 233 is /eacute there (/Oslash in StandardEncoding): a line of 72 pt
            Assert.Equal(new[] { 25.4, 0, 0, 0 }, EpsLine("ISOLatin1Encoding 233 get /eacute eq { 72 } { 36 } ifelse 0 moveto 0 0 lineto stroke\n"));
        }

        [Fact]
        public void EpsType1FlexEndSetsTheCurrentPointFromTheGlyphOrigin()
        {
            // /A: 0 100 hsbw 36 36 rmoveto, flex end 50 36 72 3 0 callothersubr pop pop setcurrentpoint,
            // 36 0 rlineto 0 36 rlineto closepath endchar; charstring cipher 4330, a glyph unit is 1 pt
            int r = 4330;
            var hex = new System.Text.StringBuilder();
            foreach (int p in new[] { 0, 0, 0, 0, 139, 239, 13, 175, 175, 21, 189, 175, 211, 142, 139, 12, 16, 12, 17, 12, 17, 12, 33, 175, 139, 5, 139, 175, 5, 9, 14 })
            {
                int c = p ^ (r >> 8);
                hex.Append(c.ToString("x2"));
                r = ((c + r) * 52845 + 22719) & 0xFFFF;
            }
            var ents = Open(Write(".eps", "/T1 << /FontType 1 /FontMatrix [0.001 0 0 0.001 0 0] /Encoding 256 array dup 65 /A put /Private << /Subrs [ ] >>\n" +
                "/CharStrings << /A <" + hex + "> >> >> definefont 1000 scalefont setfont 72 72 moveto (A) show\n"));

            // the glyph starts at 72 72 + (36, 72): (108,144) (144,144) (144,180) pt
            Poly2d glyph = ((EntityHatch)ents.Single()).RawRegion.Single();
            Assert.Equal(new[] { 38.1, 50.8, 50.8, 50.8, 50.8, 63.5 }, glyph.Points.SelectMany(n => new[] { Math.Round(n.x, 3), Math.Round(n.y, 3) }));
        }

        [Fact]
        public void EpsType1LenIVMinusOneInPrivateMeansPlainCharstrings()
        {
            // /A as plain bytes: 0 100 hsbw 36 0 rmoveto 36 0 rlineto 0 36 rlineto closepath endchar
            var ents = Open(Write(".eps", "/T1 << /FontType 1 /FontMatrix [0.001 0 0 0.001 0 0] /Encoding 256 array dup 65 /A put /Private << /lenIV -1 /Subrs [ ] >>\n" +
                "/CharStrings << /A <8BEF0DAF8B15AF8B058BAF05090E> >> >> definefont 1000 scalefont setfont 72 72 moveto (A) show\n"));

            Poly2d glyph = ((EntityHatch)ents.Single()).RawRegion.Single();
            Assert.Equal(new[] { 38.1, 25.4, 50.8, 25.4, 50.8, 38.1 }, glyph.Points.SelectMany(n => new[] { Math.Round(n.x, 3), Math.Round(n.y, 3) }));
        }

        [Fact]
        public void EpsCharpathOfASystemFontGlyphStrokesAClosedOutline()
        {
            // Helvetica is drawn from a system font: the outline of the I is one closed contour.
            Poly2d glyph = ((EntityPoly)Open(Write(".eps", "/Helvetica findfont 100 scalefont setfont 0 0 moveto (I) false charpath stroke\n")).Single()).Poly;
            Assert.True(glyph.Closed);
            Assert.NotEqual(new[] { glyph[0].x, glyph[0].y }, new[] { glyph[glyph.NodeCount - 1].x, glyph[glyph.NodeCount - 1].y });
        }

        [Fact]
        public void EpsImportPutsTheLowerLeftCornerAtTheInsertPointAndKeepsArcnClockwise()
        {
            // a quarter circle clockwise about (144,72) pt from (144,144) to (216,72): its lower left corner is (144,72) pt
            string file = Write(".eps", "newpath 144 72 72 90 0 arcn stroke\n");
            CommandNew.Apply();
            try { Assert.True(CoreAPI.InsertFile(file, "x", new Point2d(100, 0), false, true)); }
            finally { File.Delete(file); }

            Poly2d arc = ((EntityPoly)CoreAPI.CurrentDrawing.ModelSpace.Data.Entities.Single()).Poly;
            Assert.Equal(new[] { 100.0, 25.4, 125.4, 0.0 }, new[] { arc[0].x, arc[0].y, arc[arc.NodeCount - 1].x, arc[arc.NodeCount - 1].y }.Select(v => Math.Round(v, 3)));
            Assert.All(arc.Points.Take(arc.NodeCount - 1), n => Assert.True(n.Bulge < 0));
        }

        [Fact]
        public void IgesLineArcAndPolylineBecomePolysWithTheirColours()
        {
            Assert.Contains(Program.MainForm.FileReaderFormats, f => f.Type == typeof(FileReaderDALVEREX));
            var ents = Open(Write(".iges", Iges(
                (314, "314,100.,0.,50.;", 0, 0, "00000200"),
                (110, "110,0.,0.,0.,10.,0.,0.;", 0, -1, "00000000"),
                (104, "104,1.,0.,1.,0.,0.,-25.,0.,5.,0.,0.,5.;", 1, 2, "00000000"),
                (106, "106,1,3,0.,20.,0.,30.,0.,30.,10.;", 11, 0, "00000000"))));

            Assert.Equal(3, ents.Count);
            Poly2d line = ((EntityPoly)ents[0]).Poly, arc = ((EntityPoly)ents[1]).Poly, path = ((EntityPoly)ents[2]).Poly;
            Assert.Equal(new[] { 0.0, 10.0 }, line.Points.Select(n => n.x).ToArray());
            Assert.Equal(-0xFF007F, ents[0].Color); // colour -1 points at the colour definition in DE 1 (100%, 0%, 50%)
            Assert.All(arc.Points, n => Assert.Equal(5.0, Math.Sqrt(n.x * n.x + n.y * n.y), 2));
            Assert.Equal(new[] { 5.0, 0.0, 0.0, 5.0 }, new[] { arc[0].x, arc[0].y, arc[arc.NodeCount - 1].x, arc[arc.NodeCount - 1].y }.Select(v => Math.Round(v, 6)));
            Assert.Equal(1, ents[1].Color); // IGES red
            Assert.Equal(new[] { 20.0, 30.0, 30.0 }, path.Points.Select(n => n.x).ToArray());
            Assert.Equal(7, ents[2].Color);
        }

        [Fact]
        public void AnIgesEntityIsFoundInTheDrawingViewItsViewFieldPointsAt()
        {
            // The line's view field holds the directory entry of the view (1), whose own view number is 7.
            string line = "     110       3" + string.Concat(Enumerable.Repeat("       0", 3));
            var ents = Open(Write(".iges", Iges((410, "410,7,1.,0,0,0,0,0,0;", 0, 0, "00000000"), (404, "404,1,1,0.,0.,0;", 0, 0, "00000000"),
                (110, "110,0.,0.,0.,10.,0.,0.;", 0, 0, "00000000")).Replace(line + "       0", line + "       1")));

            Assert.Equal(new[] { 0.0, 10.0 }, ((EntityPoly)ents.Single()).Poly.Points.Select(n => n.x));
        }

        [Fact]
        public void AnIgesTransformIsFollowedByTheTransformItPointsAt()
        {
            // The line (0,0)-(10,0) points at a quarter turn (DE 3), which points at a move by (100,0) (DE 1).
            string z = string.Concat(Enumerable.Repeat("       0", 4));
            var ents = Open(Write(".iges", Iges((124, "124,1.,0.,0.,100.,0.,1.,0.,0.,0.,0.,1.,0.;", 0, 0, "00000000"),
                (124, "124,0.,-1.,0.,0.,1.,0.,0.,0.,0.,0.,1.,0.;", 0, 0, "00000000"), (110, "110,0.,0.,0.,10.,0.,0.;", 0, 0, "00000000"))
                .Replace("     124       2" + z + "       0", "     124       2" + z + "       1").Replace("     110       3" + z + "       0", "     110       3" + z + "       3")));

            Poly2d line = ((EntityPoly)ents.Single()).Poly;
            Assert.Equal(new[] { 100.0, 0.0, 100.0, 10.0 }, line.Points.SelectMany(n => new[] { n.x, n.y }));
        }

        [Fact]
        public void AnIgesFileInInchesAtModelScale2IsReadInMillimetres()
        {
            // Global parameters 13 (model space scale 2) and 14 (units flag 1, inches): 10 model units are 5 in, 127 mm.
            var ents = Open(Write(".iges", Iges((110, "110,0.,0.,0.,10.,0.,0.;", 0, 0, "00000000")).Replace(",,4HTEST;        ", ",,,,,,,,,,,,2.,1;")));

            Assert.Equal(new[] { 0.0, 127.0 }, ((EntityPoly)ents.Single()).Poly.Points.Select(n => Math.Round(n.x, 9)));
        }

        [Fact]
        public void AnIgesLineThatIsOnlyLogicallyDependentIsRead()
        {
            // Subordinate switch 02: the line belongs to a group, no parent draws it.
            var ents = Open(Write(".iges", Iges((110, "110,0.,0.,0.,10.,0.,0.;", 0, 0, "00020000"))));

            Assert.Equal(new[] { 0.0, 10.0 }, ((EntityPoly)ents.Single()).Poly.Points.Select(n => n.x));
        }

        /// <summary>The dialect the NC reader detects for the lines.</summary>
        static INCParser NcParser(string[] lines)
        {
            return (INCParser)typeof(CommandNCReader).GetMethod("DetectParser", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(new CommandNCReader(), new object[] { lines });
        }

        static List<Arc2d> Moves(INCParser parser, string[] lines)
        {
            return parser.ParseLines(lines, false).Where(l => l.Arc != null).Select(l => l.Arc).ToList();
        }

        /// <summary>
        /// In an ESSI program a lone sign is a zero: "+1000+" moves 100 along x, and the arc's
        /// trailing sign (its turning direction) leaves "+2000++1500+-" as a clockwise half circle
        /// round (150,0). The lone signs were made "+,0", which no integer parse takes, so both
        /// lines were dropped.
        /// </summary>
        [Fact]
        public void EssiLoneSignsAreZerosSoTheMoveAndTheArcAreRead()
        {
            string[] lines = { "3", "4", "7", "8", "+1000+", "+2000++1500+-" };
            List<Arc2d> moves = Moves(NcParser(lines), lines);

            Assert.Equal(2, moves.Count);
            Assert.Equal(new[] { 0.0, 0.0, 100.0, 0.0 }, new[] { moves[0].X1, moves[0].Y1, moves[0].X2, moves[0].Y2 });
            Assert.Equal(new[] { 200.0, 0.0, 150.0, 0.0, -1.0 }, new[] { moves[1].X2, moves[1].Y2, moves[1].Center.x, moves[1].Center.y, moves[1].Bulge }.Select(v => Math.Round(v, 9)));
        }

        /// <summary>
        /// The NC reader's window parses an ESSI program again when its box is ticked: the second
        /// parse starts absolute as the first did (the "$METR" near the end left the parser
        /// incremental, so "+2000+0" before it became a step, to (300,0), not a move to (200,0)).
        /// </summary>
        [Fact]
        public void AnEssiProgramParsedAgainStartsAbsoluteAsTheFirstTime()
        {
            string[] lines = { "3", "4", "7", "8", "+1000+0", "+2000+0", "$METR", "+1000+0" };
            INCParser parser = NcParser(lines);
            Moves(parser, lines);
            Assert.Equal(new[] { 100.0, 200.0, 300.0 }, Moves(parser, lines).Select(a => a.X2));
        }

        /// <summary>
        /// An ISO program back in absolute coordinates (G90) after incremental ones leaves the
        /// axis a block does not name where the tool is: G1 Y5 from (40,0) goes to (40,5) (the G90
        /// block, read as incremental until its G90, cleared X, so the move went to (0,5)).
        /// </summary>
        [Fact]
        public void AnIsoProgramBackInAbsoluteCoordinatesKeepsTheAxisABlockLeavesOut()
        {
            CommandNew.Apply();
            string[] lines = { "G0 X30 Y0", "G91", "G1 X10", "G90", "G1 Y5" };
            Arc2d last = Moves(NcParser(lines), lines).Last();
            Assert.Equal(new[] { 40.0, 0.0, 40.0, 5.0 }, new[] { last.X1, last.Y1, last.X2, last.Y2 });
        }

        /// <summary>
        /// With incremental arc centres an ISO arc's I or J left out is 0, as the axes are in
        /// incremental blocks: G3 X0 Y20 I-10 from (20,20) turns round (10,20) (the J10 of the
        /// arc before was kept, which put the centre at (10,30)).
        /// </summary>
        [Fact]
        public void AnIsoArcCentreLeftOutIsZeroWhenTheCentresAreIncremental()
        {
            CommandNew.Apply();
            string[] lines = { "G0 X0 Y0", "G3 X20 Y0 I10 J0", "G3 X20 Y20 J10", "G3 X0 Y20 I-10" };
            Point2d centre = NcParser(lines).ParseLines(lines, true).Last().Arc.Center;
            Assert.Equal(new[] { 10.0, 20.0 }, new[] { centre.x, centre.y }.Select(v => Math.Round(v, 9)));
        }

        /// <summary>
        /// A SkyMaker curve of two unequal radii runs from node to node: r1 9 and r2 8 over the
        /// nodes (0,0) and (10,0) give an elliptic arc from (10,0) to (0,0) (its end vectors were
        /// turned the wrong way before the ellipse was fitted through them: it began at
        /// (10.53,0.88), off its node).
        /// </summary>
        [Fact]
        public void ASkyMakerCurveOfTwoRadiiRunsFromNodeToNode()
        {
            var ents = Open(Write(".skm", "{nodes:[{x:0,y:0},{x:10,y:0}],elements:{lines:[],curves:[{a:0,b:1,r1:9,r2:8,w:0}]}}"));
            Ellipse2d ell = ((EntityEllipse)ents.Single()).Ellipse;
            Assert.Equal(new[] { 10.0, 0.0, 0.0, 0.0 }, new[] { ell.Start.x, ell.Start.y, ell.End.x, ell.End.y }.Select(v => Math.Round(v, 6)));
        }

        [Fact]
        public void MalformedFilesAreRefusedAndTheImportLeavesNothingBehind()
        {
            IFileReader eps = CoreAPI.FindFileReaderForFile("x.eps", true);
            Extents2d ext = new Extents2d();
            Point2d inspt;
            var e = Assert.Throws<Exception>(() => eps.ReadStream(new MemoryStream(System.Text.Encoding.ASCII.GetBytes("0 0 moveto <zz> show\n")),
                new Drawing(), new Drawing().ModelSpace, ref ext, out inspt, true));
            Assert.Contains("invalid hex string", e.Message);

            Program.MainForm.GetUserCommand("873639c9-3772-4fc5-8f34-49c12dff789b").Execute();
            Drawing drw = CoreAPI.CurrentDrawing;
            int blocks = drw.Blocks.Count;
            foreach (string file in new[] { Write(".eps", "0 0 moveto <zz> show\n"), Write(".iges", Iges((110, "110,0.,0.,0.,10.,0.,0.;", 0, 0, "00000000")).Replace(",,4HTEST;", "4HTEST,,;")) })
            {
                Assert.False(CoreAPI.InsertFile(file, "x", Point2d.Origo, false, false));
                File.Delete(file);
            }
            Assert.Equal(blocks, drw.Blocks.Count);
            Assert.Equal(0, drw.ModelSpace.Data.Entities.Count);
        }
    }
}
