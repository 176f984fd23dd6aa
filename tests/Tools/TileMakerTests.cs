using System.Linq;
using DALVEREX.DORROTRA.SignMaker.TileMaker.Internal;
using Xunit;

namespace Tests.Tools
{
    /// <summary>
    /// The tile maker's layout (CommandTileMaker, just behind its licence check): one tile outline
    /// and its insertion points over the picked rectangle.
    /// </summary>
    public class TileMakerTests
    {
        static string Points(TileMakerEngine engine, double x1, double y1, double x2, double y2)
        {
            return string.Join(" ", engine.GetInsPoints(x1, y1, x2, y2).Select(p => p.x + "," + p.y));
        }

        [Fact]
        public void GridCoversTheRectangleWithJointsBetweenTiles()
        {
            var engine = new TileMakerEngine(new TileMakerInput { TileWidth = 300, TileHeight = 300, JointSize = 5 });
            Assert.Equal("0,0 300,0 300,300 0,300", string.Join(" ", engine.GetPolygon().Select(p => p.x + "," + p.y)));
            // 610 by 610: two tiles a row, 305 apart; the last 5 at the far sides are joint.
            Assert.Equal("100,50 405,50 100,355 405,355", Points(engine, 100, 50, 710, 660));
        }

        [Fact]
        public void JaggedGridShiftsEverySecondRowByHalfAStep()
        {
            var input = new TileMakerInput();
            input.TilePattern = TileMakerInput.Pattern.JaggedTileGrid;
            var engine = new TileMakerEngine(input);
            Assert.Equal("100,50 405,50 -52.5,355 252.5,355 557.5,355", Points(engine, 100, 50, 710, 660));
        }
    }
}
