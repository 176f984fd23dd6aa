using System;
using System.IO;
using System.Linq;
using PSN;
using Xunit;

namespace Tests.PSN
{
    public class OperatorRuleTests
    {
        static string Stack(string program)
        {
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
            Assert.EndsWith("true /" + error, Stack("{ " + body + " } stopped $error /errorname get"));
        }

        [Fact]
        public void ErrorsOutsideStoppedReachTheCaller()
        {
            var stop = Assert.Throws<Stop>(() => new RecordingDevice().Run("1 2 nosuchname"));
            Assert.Equal(PostScriptError.undefined, stop.Error);
            Assert.Equal("stackunderflow", Assert.ThrowsAny<Exception>(() => new RecordingDevice().Run("clear pop")).Message);
            var ctx = new ExecutionContext(new Interpreter(new RecordingDevice()));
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
            Assert.Equal(stack, Stack(program));
        }

        [Theory]
        [InlineData("/d 2 dict def d begin /a 1 def end d /a known userdict /a known", "true false")]
        [InlineData("<< /k (v) 1 2 >> dup /k get exch 1 get", "(v) 2")]
        [InlineData("/v 1 def save /v 2 def restore v", "1")]
        [InlineData("1 2 3 3 -1 roll 2 index", "2 3 1 2")]
        [InlineData("(abc) (abd) lt 2.0 2 eq /a (a) eq 5 3 xor 1 3 bitshift", "true true true 6 8")]
        [InlineData("16#FF 2#101 <4142> (a\\101\\n) length 12 (xxxx) cvs { //add }", "255 5 (AB) 3 (12) {-add-}")]
        public void DictionariesStacksAndTokens(string program, string stack)
        {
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
        public void MatricesColorsAndPathQueries(string program, string stack)
        {
            Assert.Equal(stack, Stack(program));
        }

        [Fact]
        public void EndOfTheBaseDictionaryStackIsAnError()
        {
            Assert.Equal("dictstackunderflow", Assert.ThrowsAny<Exception>(() => new RecordingDevice().Run("end")).Message);
        }

        [Fact]
        public void PathIsKeptInDeviceSpaceAndReadBackInUserSpace()
        {
            var dev = new RecordingDevice();
            var ctx = dev.Run(@"100 200 translate 90 rotate
                0 0 moveto 10 0 lineto 10 10 lineto closepath
                gsave 7 7 translate 1 0 0 setrgbcolor grestore currentpoint currentrgbcolor
                5 0 rlineto stroke");
            Assert.Equal("0 0 0 0 0", string.Join(" ", ctx.OpStack.Select(t => t.ToString())));
            var tri = dev.Strokes[0].SubPaths[0];
            Assert.True(tri.Closed);
            Assert.Equal(210, tri.Points[2].y, 9);
            Assert.Equal(90, tri.Points[2].x, 9);
            // after closepath the next segment starts again at the subpath start
            var next = dev.Strokes[0].SubPaths[1].Points;
            Assert.Equal(new[] { 100.0, 200.0, 100.0, 205.0 }, new[] { next[0].x, next[0].y, next[1].x, next[1].y }.Select(v => Math.Round(v, 9)).ToArray());
        }
    }
}
