using System.Linq;
using DALVEREX.Genamo;
using ImageTracer;
using Xunit;

namespace Tests.Tools
{
    /// <summary>
    /// The image tracer (CommandImageTracer on a picture's dark pixels): outlines of the set
    /// pixels, outer ones counter-clockwise, holes clockwise.
    /// </summary>
    public class ImageTracerTests
    {
        [Fact]
        public void SquareWithHoleGivesOutlineAndHole()
        {
            var grid = new BitGrid(20, 20);
            for (int x = 2; x < 12; x++)
                for (int y = 3; y < 13; y++)
                    grid[x, y] = !(x >= 5 && x < 9 && y >= 6 && y < 10);
            Region2d raw, fitted;
            Tracer.Trace(grid, out raw, out fitted, new TracerSettings());
            Assert.Equal(new[] { -16.0, 100.0 }, raw.Polys.Select(p => p.SignedArea).OrderBy(a => a).ToArray());
            Assert.Equal(2, fitted.Polys.Count);
        }
    }
}
