/*
 * Checks the PSN PostScript interpreter by running programs through it and reading back what they
 * leave. Each test builds an ExecutionContext over an Interpreter wired to a RecordingDevice. It
 * feeds the program in as text through DoString (via the device's Run) or as bytes through
 * DoStream. It then inspects either the operand stack or the device-space paths, fill colours and
 * page count the device kept. Errors come out in two ways: caught by name inside stopped through
 * $error, or thrown to the C# caller as a Stop holding a PostScriptError.
 */
using System;
using System.IO;
using System.Linq;
using PSN;
using Xunit;
using System.Collections.Generic;
using System.Text;

namespace Tests.PSN
{
    public class InterpreterTests
    {
        /// <summary>
        /// Reads one operand as a real, whatever its numeric type; the asserts treat -1 as the last
        /// value pushed, -2 as the one below it, and so on.
        /// </summary>
        static double Num(ExecutionContext ctx, int idx) { return ((TNumber)ctx.PeekOp(idx)).RealValue; }

        [Fact]
        public void ProgramPaintsPathsOnTheDevice()
        {
            // The device's default matrix is identity, so recorded coordinates are user
            // coordinates after the program's own translate, scale and rotate.
            var dev = new RecordingDevice();
            dev.Run(@"
                /box { % x y size box -
                  /s exch def moveto s 0 rlineto 0 s rlineto s neg 0 rlineto closepath } def
                gsave 100 100 translate 2 2 scale 0 0 10 box stroke grestore
                1 0 0 setrgbcolor 300 300 50 0 360 arc fill
                /Helvetica findfont 20 scalefont setfont 50 700 moveto (Hi) show
                showpage");

            Assert.Single(dev.Strokes);
            var box = dev.Strokes[0].SubPaths[0];
            Assert.True(box.Closed);
            // box 0 0 10 under 2 2 scale and 100 100 translate turns (0,0),(10,0),(10,10),(0,10)
            // into (100,100),(120,100),(120,120),(100,120); closepath sets Closed instead of
            // adding a fifth point.
            Assert.Equal(new[] { 100.0, 120.0, 120.0, 100.0 }, box.Points.Select(p => p.x).ToArray());
            Assert.Equal(new[] { 100.0, 100.0, 120.0, 120.0 }, box.Points.Select(p => p.y).ToArray());

            // the circle is four bezier quarters on radius 50, then one filled glyph path per letter
            var circle = dev.Fills[0].SubPaths[0];
            // One start point, plus three points (two controls and an end) for each quarter: 1 + 4
            // × 3 = 13.
            Assert.Equal(13, circle.Points.Count);
            Assert.All(circle.Points.Where(p => p.Type != PathPointType.CurveCtrl),
                p => Assert.Equal(50.0, Math.Sqrt((p.x - 300) * (p.x - 300) + (p.y - 300) * (p.y - 300)), 6));
            Assert.Equal(255, dev.FillColors[0].R);
            // The circle plus one fill for each glyph of "Hi".
            Assert.Equal(3, dev.Fills.Count);
            var glyph = dev.Fills[1].SubPaths.SelectMany(s => s.Points).ToList();
            // The text starts at moveto 50 700 at size 20, so the first glyph begins just right of
            // x 50 and its top stays within 20 of the baseline.
            Assert.InRange(glyph.Min(p => p.x), 49, 56);
            Assert.InRange(glyph.Max(p => p.y), 710, 720);
            // The second glyph starts where the first ends, which shows that show moved the
            // current point on.
            Assert.True(dev.Fills[2].SubPaths.SelectMany(s => s.Points).Min(p => p.x) > glyph.Max(p => p.x) - 1);
            // showpage counts as the one finished page.
            Assert.Equal(1, dev.Pages);
        }

        [Fact]
        public void ReencodedSystemFontDrawsTheGlyphItsEncodingNames()
        {
            // code 65 named /W: stringwidth and show advance as Helvetica's W, not its A
            var ctx = new RecordingDevice().Run(@"/Helvetica findfont dup length dict begin { 1 index /FID ne { def } { pop pop } ifelse } forall
                /Encoding StandardEncoding 256 array copy def Encoding 65 /W put currentdict end /H2 exch definefont 10 scalefont setfont
                (A) stringwidth pop 0 0 moveto (A) show currentpoint pop /Helvetica findfont 10 scalefont setfont (W) stringwidth pop (A) stringwidth pop");
            // The stack, bottom to top, holds H2's width of (A), the x after showing (A) from 0,
            // Helvetica's W width and Helvetica's A width. The first two checks tie H2's A to W,
            // and the third proves that W and A differ.
            Assert.Equal(Num(ctx, -2), Num(ctx, -4));
            Assert.Equal(Num(ctx, -2), Num(ctx, -3));
            Assert.NotEqual(Num(ctx, -1), Num(ctx, -2));
        }

        [Fact]
        public void EpsFileIsReadFromAStream()
        {
            string file = System.IO.Path.GetTempFileName();
            // The line after %%EOF must never run: the asserts expect one fill, one page and no
            // error, so the test relies on the stream reader stopping at that marker.
            File.WriteAllText(file, "%!PS-Adobe-3.0 EPSF-3.0\r\n%%BoundingBox: 0 0 100 100\r\n" +
                "newpath 10 10 moveto 90 10 lineto 50 80 lineto closepath 0.5 setgray fill\r\n" +
                "showpage\r\n%%EOF\r\n this is not run\r\n");
            var dev = new RecordingDevice();
            var ctx = new ExecutionContext(new Interpreter(dev));
            using (var s = File.OpenRead(file)) ctx.DoStream(s);
            File.Delete(file);

            Assert.Single(dev.Fills);
            Assert.Equal(new[] { 10.0, 90.0, 50.0 }, dev.Fills[0].SubPaths[0].Points.Select(p => p.x).ToArray());
            Assert.True(dev.Fills[0].SubPaths[0].Closed);
            // 0.5 setgray on a 0 to 255 channel comes out as 127.
            Assert.Equal(127, dev.FillColors[0].G);
            Assert.Equal(1, dev.Pages);
        }
    }
}

namespace Tests.PSN
{
    /// <summary>
    /// Each case runs on a fresh device and interpreter, so no definition carries over from one
    /// case to the next.
    /// </summary>
    public class OperatorRuleTests
    {
        static string Stack(string program)
        {
            // Operands are listed bottom to top, each in its token's print form; for example "1 2
            // 3 3 -1 roll 2 index" gives "2 3 1 2".
            return string.Join(" ", new RecordingDevice().Run(program).OpStack.Select(t => t.ToString()));
        }

        [Theory]
        [InlineData("pop", "stackunderflow")]
        [InlineData("1 add", "stackunderflow")]
        [InlineData("nosuchname", "undefined")]
        [InlineData("(a) 1 add", "typecheck")]
        [InlineData("1 0 idiv", "undefinedresult")]
        [InlineData("newpath 1 1 lineto", "nocurrentpoint")]
        [InlineData("mark 1 2 3 >>", "rangecheck")]
        [InlineData("5 dict readonly /a 1 put", "invalidaccess")]
        [InlineData("(ab) 2 get", "rangecheck")]
        [InlineData("3 setlinecap", "rangecheck")]
        [InlineData("[0 0] 0 setdash", "rangecheck")]
        [InlineData("0.5 setmiterlimit", "rangecheck")]
        [InlineData("[1 0 0 0 0 0] setmatrix 1 1 itransform", "undefinedresult")]
        public void ErrorsInsideStoppedAreCaughtByName(string body, string error)
        {
            // stopped pushes true when the body fails, and the errorname from $error goes above
            // it; EndsWith ignores whatever operands the body leaves below them.
            Assert.EndsWith("true /" + error, Stack("{ " + body + " } stopped $error /errorname get"));
        }

        [Fact]
        public void ErrorsOutsideStoppedReachTheCaller()
        {
            // Without stopped, the error leaves Run as a Stop carrying the error's enum value;
            // ThrowsAny on "clear pop" only pins the message text.
            var stop = Assert.Throws<Stop>(() => new RecordingDevice().Run("1 2 nosuchname"));
            Assert.Equal(PostScriptError.undefined, stop.Error);
            Assert.Equal("stackunderflow", Assert.ThrowsAny<Exception>(() => new RecordingDevice().Run("clear pop")).Message);
            var ctx = new ExecutionContext(new Interpreter(new RecordingDevice()));
            // A bare exit read from a stream has no loop to leave, and the interpreter reports
            // that as invalidexit.
            var exit = Assert.Throws<Stop>(() => ctx.DoStream(new MemoryStream(new byte[] { (byte)'e', (byte)'x', (byte)'i', (byte)'t' })));
            Assert.Equal(PostScriptError.invalidexit, exit.Error);
        }

        [Theory]
        [InlineData("0 1 1 10 { add } for", "55")]
        [InlineData("0 0.5 1 { } for", "0 0.5 1")]
        [InlineData("0 { 1 add dup 5 eq { exit } if } loop", "5")]
        [InlineData("0 3 { 2 add } repeat", "6")]
        [InlineData("0 [1 2 3] { add } forall 0 (AB) { add } forall", "6 131")]
        [InlineData("1 2 lt { (y) } { (n) } ifelse", "(y)")]
        [InlineData("/sq { dup mul } def 3 sq", "9")]
        [InlineData("/x 3 def /f { x } bind def /x 4 def f", "4")]
        public void ControlOperatorsRunProcedures(string program, string stack)
        {
            // 0 1 1 10 { add } for sums 1 to 10 into 55. The for control value is pushed on each
            // round, so an empty body leaves 0 0.5 1. forall over (AB) adds the codes 65 + 66 =
            // 131. bind leaves x as a name because it is no operator, so f sees the later 4.
            Assert.Equal(stack, Stack(program));
        }

        [Theory]
        [InlineData("/d 2 dict def d begin /a 1 def end d /a known userdict /a known", "true false")]
        [InlineData("<< /k (v) 1 2 >> dup /k get exch 1 get", "(v) 2")]
        [InlineData("/v 1 def save /v 2 def restore v", "1")]
        [InlineData("1 2 3 3 -1 roll 2 index", "2 3 1 2")]
        [InlineData("(abc) (abd) lt 2.0 2 eq /a (a) eq 5 3 xor 1 3 bitshift", "true true true 6 8")]
        [InlineData("16#FF 2#101 <4142> (a\\101\\n) length 12 (xxxx) cvs { //add }", "255 5 (AB) 3 (12) {-add-}")]
        [InlineData("(a\\\nb) length (c\\\r\nd) length", "2 2")]
        [InlineData("/caf\u00e9 5 def caf\u00e9", "5")]
        [InlineData("2147483647 1 add -2147483648 1 sub 65536 65536 mul 2 3 mul dup type", "2147483648 -2147483649 4294967296 6 integertype")]
        public void DictionariesStacksAndTokens(string program, string stack)
        {
            // 16#FF is 255, 2#101 is 5 and <4142> is AB. \101 is an octal escape, so (a\101\n) has
            // 3 characters. //add is replaced by the operator while scanning and prints as -add-.
            // A backslash before \n or \r\n drops both, giving length 2. Integer sums past 32 bits
            // stay exact, while 2 3 mul stays an integer.
            Assert.Equal(stack, Stack(program));
        }

        [Theory]
        [InlineData("10 20 translate 2 2 scale 1 1 transform", "12 22")]
        [InlineData("10 20 translate 2 2 scale 12 22 itransform 1 1 dtransform", "1 1 2 2")]
        [InlineData("[2 0 0 2 5 5] [1 0 0 1 10 0] matrix concatmatrix", "[2 0 0 2 15 5]")]
        [InlineData("[2 0 0 4 10 20] matrix invertmatrix", "[0.5 0 0 0.25 -5 -5]")]
        [InlineData("/Helvetica findfont [10 0 0 20 0 0] makefont 2 scalefont /FontMatrix get", "[20 0 0 40 0 0]")]
        [InlineData("0 1 1 sethsbcolor currentrgbcolor 1 0 0 0 setcmykcolor currentrgbcolor", "1 0 0 0 1 1")]
        [InlineData("100 100 translate 0 0 moveto 10 0 lineto { } { } { } { } pathforall pathbbox", "0 0 10 0 0 0 10 0")]
        [InlineData("0 0 moveto 10 0 20 0 2 arcto", "10 0 10 0")]
        public void MatricesColorsAndPathQueries(string program, string stack)
        {
            // 10 20 translate 2 2 scale maps 1 1 to 12 22, and dtransform ignores the translation.
            // concatmatrix applies the first matrix and then the second, adding 10 to the x offset
            // 5. Inverting [2 0 0 4 10 20] gives offsets -10/2 and -20/4. pathforall reports 0 0
            // and 10 0 in user space despite the translate. arcto on collinear points puts both
            // tangent points at the corner 10 0.
            Assert.Equal(stack, Stack(program));
        }

        [Fact]
        public void FindfontReturnsTheFontThatDefinefontRegistered()
        {
            // definefont registers the dictionary under /T3, and findfont returns that same
            // dictionary, whose FontType is 3.
            Assert.Equal("3", Stack("/T3 << /FontType 3 >> definefont pop /T3 findfont /FontType get"));
        }

        [Fact]
        public void EndOfTheBaseDictionaryStackIsAnError()
        {
            // end cannot pop the base dictionaries at the bottom of the dictionary stack.
            Assert.Equal("dictstackunderflow", Assert.ThrowsAny<Exception>(() => new RecordingDevice().Run("end")).Message);
        }

        [Fact]
        public void PathIsKeptInDeviceSpaceAndReadBackInUserSpace()
        {
            var dev = new RecordingDevice();
            // translate 100 200 and rotate 90 map user (x, y) to device (100 - y, 200 + x).
            var ctx = dev.Run(@"100 200 translate 90 rotate
                0 0 moveto 10 0 lineto 10 10 lineto closepath
                gsave 7 7 translate 1 0 0 setrgbcolor grestore currentpoint currentrgbcolor
                5 0 rlineto stroke");
            // grestore undoes the inner translate and red, and after closepath currentpoint is the
            // subpath start, so the stack holds 0 0 and black 0 0 0.
            Assert.Equal("0 0 0 0 0", string.Join(" ", ctx.OpStack.Select(t => t.ToString())));
            var tri = dev.Strokes[0].SubPaths[0];
            Assert.True(tri.Closed);
            // User (10,10) maps to device (90,210).
            Assert.Equal(210, tri.Points[2].y, 9);
            Assert.Equal(90, tri.Points[2].x, 9);
            // after closepath the next segment starts again at the subpath start
            var next = dev.Strokes[0].SubPaths[1].Points;
            // 5 0 rlineto from user (0,0) lands at device (100,205), from the start at (100,200).
            Assert.Equal(new[] { 100.0, 200.0, 100.0, 205.0 }, new[] { next[0].x, next[0].y, next[1].x, next[1].y }.Select(v => Math.Round(v, 9)).ToArray());
        }
    }
}

namespace Tests.PSN
{
    /// <summary>
    /// A one-glyph Type 1 font, built here with the charstring (4330) and eexec (55665) ciphers.
    /// </summary>
    public class Type1FontTests
    {
        /// <summary>
        /// Four zero bytes go before the plain text. Each byte is XORed with the key's high byte,
        /// and the key then steps as (cipher + key) × 52845 + 22719 mod 65536. The reader drops
        /// those four bytes after decrypting.
        /// </summary>
        static byte[] Encrypt(byte[] plain, int r)
        {
            var res = new List<byte>();
            foreach (byte p in new byte[4].Concat(plain))
            {
                int c = p ^ (r >> 8);
                res.Add((byte)c);
                r = ((c + r) * 52845 + 22719) & 0xFFFF;
            }
            return res.ToArray();
        }

        // numbers -107..107 are one byte; hsbw 13, rmoveto 21, rlineto 5, closepath 9, endchar 14, callsubr 10, return 11
        static byte[] CharString(params int[] code) { return Encrypt(code.Select(b => (byte)b).ToArray(), 4330); }
        /// <summary>
        /// Code page 28591 maps each character from 0 to 255 to one byte of the same value, so
        /// header text and binary parts line up byte for byte.
        /// </summary>
        static byte[] Latin1(string s) { return Encoding.GetEncoding(28591).GetBytes(s); }

        static byte[] Font(bool hex)
        {
            byte[] subr = CharString(139 + 40, 139, 5, 11);                                   // 40 0 rlineto return
            // hsbw sets side bearing 0 and width 50; the pen goes to (5,0), the subroutine draws
            // to (45,0), then the outline goes to (25,70), making a triangle in glyph units.
            byte[] glyph = CharString(139, 139 + 50, 13, 139 + 5, 139, 21, 139, 10,           // 0 50 hsbw 5 0 rmoveto 0 callsubr
                                      139 - 20, 139 + 70, 5, 9, 14);                          // -20 70 rlineto closepath endchar
            var priv = new MemoryStream();
            // RD reads the given count of raw bytes straight after its single trailing space,
            // Subrs and CharStrings hold the encrypted charstrings, and closefile on currentfile
            // ends the encrypted section.
            foreach (var part in new object[] {
                "dup /Private 8 dict dup begin /RD {string currentfile exch readstring pop} executeonly def\n",
                "/Subrs 1 array dup 0 " + subr.Length + " RD ", subr, " put def\n",
                "2 index /CharStrings 1 dict dup begin /A " + glyph.Length + " RD ", glyph, " def end end\n",
                "readonly put noaccess put dup /FontName get exch definefont pop mark currentfile closefile\n" })
            {
                // Each part is either a byte array written as it is or text written as Latin-1.
                byte[] b = part as byte[] ?? Latin1((string)part);
                priv.Write(b, 0, b.Length);
            }
            // The whole private part is eexec-encrypted, with its own four-byte prefix.
            byte[] body = Encrypt(priv.ToArray(), 55665);
            // Hex mode writes each encrypted byte as two lowercase hex digits.
            if (hex) body = Latin1(string.Concat(body.Select(b => b.ToString("x2"))) + "\n");
            string head = "%!PS-AdobeFont-1.0: T1 001\n10 dict begin /FontName /T1 def /FontType 1 def\n" +
                "/FontMatrix [0.01 0 0 0.01 0 0] def /Encoding 256 array dup 65 /A put def\ncurrentdict end currentfile eexec\n";
            // Eight lines of 64 zeros and cleartomark close the font. The rest draws with it: show
            // of (AA) at 100 100, stringwidth of (A), ashow adding 2 0 after each glyph, and
            // widthshow adding 3 1 only after code 65.
            string tail = string.Concat(Enumerable.Repeat(new string('0', 64) + "\n", 8)) + "cleartomark\n" +
                "FontDirectory /T1 get 10 scalefont setfont 100 100 moveto (AA) show currentpoint (A) stringwidth\n" +
                "0 0 moveto 2 0 (AA) ashow currentpoint 0 0 moveto 3 1 65 (AA) widthshow currentpoint\n";
            return Latin1(head).Concat(body).Concat(Latin1(tail)).ToArray();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void EexecFontDrawsItsGlyphsAndAdvances(bool hex)
        {
            var dev = new RecordingDevice();
            var ctx = new ExecutionContext(new Interpreter(dev));
            // eexec switches to decrypting the same stream that DoStream is reading.
            ctx.DoStream(new MemoryStream(Font(hex)));

            // glyph units are 1/10 point at 10 scalefont: advance 5, outline from x+0.5 to x+4.5, 7 high
            Assert.Equal("110 100 5 0 14 0 16 2", string.Join(" ", ctx.OpStack.Select(t => ((TNumber)t).RealValue.ToString("0.###"))));
            // Two glyphs each for show, ashow and widthshow make six fills.
            Assert.Equal(6, dev.Fills.Count);
            var second = dev.Fills[1].SubPaths[0].Points;
            // The second A of show starts at x 105, so its triangle runs from 105.5 to 109.5, with
            // its apex at 107.5 and 7 above the baseline 100.
            Assert.Equal(new[] { 105.5, 109.5, 107.5 }, second.Select(p => System.Math.Round(p.x, 6)).ToArray());
            Assert.Equal(107, second[2].y, 6);
        }
    }
}
