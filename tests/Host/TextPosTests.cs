using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using Xunit;

namespace Tests.Host
{
    /// <summary>Where a text entity's letters sit against its insertion point.</summary>
    [Collection("Program")]
    public class TextPosTests
    {
        /// <summary>
        /// Baseline-left text (as DXF TEXT and the text command place it) stands on its insertion point:
        /// the region of "H" at (0,0), capital height 10, lies on [0,10] in y.
        /// </summary>
        [Fact]
        public void BaselineTextStandsOnItsPoint()
        {
            var t = new EntityText("Arial", "H", new Point2d(0, 0), 0, 10, TextJustify.Left, TextJustify.Left, 0);
            Extents2d e = t.ToRegion(0.01).Extents;
            Assert.InRange(e.BottomLeft.y, -0.3, 0.3);
            Assert.InRange(e.TopRight.y, 9.7, 10.3);
        }

        /// <summary>
        /// The letters are sized and spaced to the fraction, not to whole capital heights: an "H" of
        /// height 100 reaches y = 100, and a centred "iii" (an "i" is under half a capital height
        /// wide, its side bearings even) stands about its point.
        /// </summary>
        [Fact]
        public void LettersAreSizedAndSpacedToTheFractionOfTheirHeight()
        {
            Extents2d h = new EntityText("Arial", "H", new Point2d(0, 0), 0, 100, TextJustify.Left, TextJustify.Left, 0).ToRegion(0.01).Extents;
            Assert.Equal(100, h.TopRight.y - h.BottomLeft.y, 1);
            Extents2d i = new EntityText("Arial", "iii", new Point2d(0, 0), 0, 10, TextJustify.Center, TextJustify.Left, 0).ToRegion(0.01).Extents;
            Assert.InRange(i.BottomLeft.x + i.TopRight.x, -0.3, 0.3);
        }
    }
}
