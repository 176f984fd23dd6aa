using System.Linq;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using Turtle;
using Xunit;

namespace Tests.Host
{
    /// <summary>Where justified text stands against its point (capital height 10, the DXF text alignments).</summary>
    [Collection("Program")]
    public class TextAlignTests
    {
        /// <summary>
        /// The text entity at each horizontal justification, top (Right) and middle (Center) on y: the
        /// capitals' top, or their middle, is at the point; left, centre or right of the text there on x.
        /// </summary>
        [Fact]
        public void TopAndMiddleJustifiedTextStandsOnItsPoint()
        {
            foreach (TextJustify xj in new[] { TextJustify.Left, TextJustify.Center, TextJustify.Right })
                foreach (TextJustify yj in new[] { TextJustify.Right, TextJustify.Center })
                {
                    var t = new EntityText("Arial", "H", new Point2d(0, 0), 0, 10, xj, yj, 0);
                    Extents2d e = t.ToRegion(0.01).Extents;
                    double top = yj == TextJustify.Right ? 0 : 5;
                    Assert.InRange(e.TopRight.y, top - 0.3, top + 0.3);
                    Assert.InRange(e.BottomLeft.y, top - 10.3, top - 9.7);
                    double x = xj == TextJustify.Left ? e.BottomLeft.x : xj == TextJustify.Right ? -e.TopRight.x : 0;
                    Assert.InRange(x, 0, 2);
                    if (xj == TextJustify.Center)
                        Assert.InRange(e.BottomLeft.x + e.TopRight.x, -1, 1);
                }
        }

        /// <summary>
        /// Multi-line text exploded into one text per line: each line stands where it stood in the
        /// text, at each horizontal justification (turned 30 degrees, top-justified).
        /// </summary>
        [Fact]
        public void ExplodedLinesStandWhereTheTextStood()
        {
            foreach (TextJustify xj in new[] { TextJustify.Left, TextJustify.Center, TextJustify.Right })
            {
                var t = new EntityText("Arial", "AB\nC", new Point2d(100, 50), System.Math.PI / 6, 10, xj, TextJustify.Right, 0);
                var lines = new System.Collections.Generic.List<DALVEREX.DORROTRA.Entity>();
                t.ExplodeMultiLineText(lines, new Matrix2d(), false);
                var whole = t.ToRegion(0.01).Polys.Select(p => p.Extents.Center).OrderBy(p => p.x).ThenBy(p => p.y).ToList();
                var parts = lines.SelectMany(l => l.ToRegion(0.01).Polys).Select(p => p.Extents.Center).OrderBy(p => p.x).ThenBy(p => p.y).ToList();
                Assert.Equal(whole.Count, parts.Count);
                for (int i = 0; i < whole.Count; i++)
                    Assert.Equal(0, whole[i].Distance(parts[i]), 3);
            }
        }

        /// <summary>Multi-line text exploded: each line keeps the text's colour.</summary>
        [Fact]
        public void ExplodedLinesKeepTheTextsColour()
        {
            var t = new EntityText("Arial", "A\nB", new Point2d(0, 0), 0, 10);
            t.Color = 3;
            var lines = new System.Collections.Generic.List<DALVEREX.DORROTRA.Entity>();
            t.ExplodeMultiLineText(lines, new Matrix2d(), false);
            Assert.Equal(new[] { 3, 3 }, lines.Select(l => l.Color));
        }

        /// <summary>
        /// Bottom-aligned text (as the painter the text entity uses draws it) stands on the descent line:
        /// the foot of a "g" just above the point, at each horizontal alignment.
        /// </summary>
        [Fact]
        public void BottomAlignedTextStandsOnItsDescentLine()
        {
            using (var p = new PainterGDIPlus(true))
            {
                p.Font = "Arial";
                foreach (TextAlign a in new[] { TextAlign.BottomLeft, TextAlign.BottomCenter, TextAlign.Bottom | TextAlign.Right })
                    Assert.InRange(p.GetTextPath("Hg", 0, 0, 10, 0, a).Extents.YMin, -0.3, 1.5);
            }
        }
    }
}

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
