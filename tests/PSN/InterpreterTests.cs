using System;
using System.IO;
using System.Linq;
using PSN;
using Xunit;

namespace Tests.PSN
{
    public class InterpreterTests
    {
        static double Num(ExecutionContext ctx, int idx) { return ((TNumber)ctx.PeekOp(idx)).RealValue; }

        [Fact]
        public void ProgramPaintsPathsOnTheDevice()
        {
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
            Assert.Equal(new[] { 100.0, 120.0, 120.0, 100.0 }, box.Points.Select(p => p.x).ToArray());
            Assert.Equal(new[] { 100.0, 100.0, 120.0, 120.0 }, box.Points.Select(p => p.y).ToArray());

            // the circle is four bezier quarters on radius 50, then one filled glyph path per letter
            var circle = dev.Fills[0].SubPaths[0];
            Assert.Equal(13, circle.Points.Count);
            Assert.All(circle.Points.Where(p => p.Type != PathPointType.CurveCtrl),
                p => Assert.Equal(50.0, Math.Sqrt((p.x - 300) * (p.x - 300) + (p.y - 300) * (p.y - 300)), 6));
            Assert.Equal(255, dev.FillColors[0].R);
            Assert.Equal(3, dev.Fills.Count);
            var glyph = dev.Fills[1].SubPaths.SelectMany(s => s.Points).ToList();
            Assert.InRange(glyph.Min(p => p.x), 49, 56);
            Assert.InRange(glyph.Max(p => p.y), 710, 720);
            Assert.True(dev.Fills[2].SubPaths.SelectMany(s => s.Points).Min(p => p.x) > glyph.Max(p => p.x) - 1);
            Assert.Equal(1, dev.Pages);
        }

        [Fact]
        public void EpsFileIsReadFromAStream()
        {
            string file = System.IO.Path.GetTempFileName();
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
            Assert.Equal(127, dev.FillColors[0].G);
            Assert.Equal(1, dev.Pages);
        }
    }
}
