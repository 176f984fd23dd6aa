using System;
using DALVEREX.Genamo;
using Xunit;

namespace Tests.Genamo
{
    /// <summary>
    /// Offsets and boolean operations on regions (Clipper2 underneath), and the even-odd reading
    /// of holes that area and inside tests rest on.
    /// </summary>
    public class RegionRuleTests
    {
        static Region2d Square(double x, double y, double size)
        {
            return new Extents2d(x, y, x + size, y + size).ToRegion();
        }

        [Fact]
        public void OffsetGrowsWithRoundCornersAndShrinksBack()
        {
            Region2d grown = Square(0, 0, 10).Offset(1);
            Assert.Equal(100 + 40 + Math.PI, grown.Area, 2);
            Assert.Equal(64, Square(0, 0, 10).Offset(-1).Area, 3);
            Assert.Equal(144, Square(0, 0, 10).Offset(1, OffsetGapType.Extended, 4).Area, 3);
        }

        [Fact]
        public void BooleansOfOverlappingSquares()
        {
            Region2d a = Square(0, 0, 10), b = Square(5, 5, 10);
            Assert.Equal(175, a.Union(b).Area, 6);
            Assert.Equal(75, a.Difference(b).Area, 6);
            Assert.Equal(25, a.Intersection(b).Area, 6);
            Assert.Equal(175, ClipperBoolean.Union(new Region2d(a.Polys[0], b.Polys[0])).Area, 6);
            // small parts keep their size (no rounding to the clipper's default two decimals)
            Assert.Equal(2.5e-5, Square(0, 0, 0.005).Union().Area, 10);
        }

        [Fact]
        public void WindingUnionSubtractsClockwiseOutlinesAndJoinClosesChains()
        {
            Region2d r = Square(0, 0, 10);
            Poly2d cut = Square(5, 5, 10).Polys[0];
            cut.Reverse();
            r.Add(cut);
            Assert.Equal(75, PolyClip2d.Union(r, false, false).Area, 6);

            Join2d j = new Join2d();
            j.Add(new Arc2d(0, 0, 4, 0, 0));
            j.Add(new Arc2d(0, 4, 4, 0, 0));
            j.Add(new Arc2d(0, 0, 0, 4, 0));
            Region2d joined = j.Compute(1e-9);
            Assert.Single(joined.Polys);
            Assert.True(joined[0].Closed);
            Assert.Equal(8, joined[0].Area, 12);
        }

        [Fact]
        public void HoleCountsNegativeAndIsOutside()
        {
            Region2d r = Square(0, 0, 10);
            r.Add(Square(2, 2, 2));
            Assert.Equal(96, r.Area, 9);
            Assert.True(r.Inside(new Point2d(1, 1)));
            Assert.False(r.Inside(new Point2d(3, 3)));
            Assert.Equal(96, r.Offset(0).Area, 3);

            // Normalize turns the outline counter clockwise and the hole clockwise.
            r.Polys[0].Reverse();
            r.Normalize();
            Assert.Equal(Direction.CCW, r.Polys[0].Direction);
            Assert.Equal(Direction.CW, r.Polys[1].Direction);
            Assert.Single(r.NormalizeSplit());
        }

        [Fact]
        public void BoundaryScanFindsTheFaceAroundThePickWithItsIslands()
        {
            BoundaryPoly2d scan = new BoundaryPoly2d();
            scan.Add(Square(0, 0, 10));
            scan.Add(new Arc2d(0, 0, 10, 10, 0));
            scan.Add(Square(6, 1, 1));
            Region2d r = scan.Compute(new Point2d(8, 5), null, false);
            Assert.Single(r.Polys);
            Assert.Equal(50, r.Area, 9);
            r = scan.Compute(new Point2d(8, 5), null, true);
            Assert.Equal(2, r.Count);
            Assert.Equal(49, r.Area, 9);
            Assert.Empty(scan.Compute(new Point2d(20, 5), null, true).Polys);
        }

        [Fact]
        public void PolyOffsetGoesRightOfTheDirectionOfTravel()
        {
            Poly2d sq = Square(0, 0, 10).Polys[0];
            Assert.Equal(Direction.CCW, sq.Direction);
            Assert.Equal(144, sq.Offset(1, OffsetGapType.Extended, 4).Area, 3);
            sq.Reverse();
            Assert.Equal(64, sq.Offset(1, OffsetGapType.Extended, 4).Area, 3);

            // the offset command's trimmed offsets keep arcs and cut inner loops away
            Region2d round = Offset2d.GetTrimmed(Square(0, 0, 10).Polys[0], 1, 0, OffsetGapType.Revolve);
            Assert.Equal(100 + 40 + Math.PI, round.Area, 3);
            Assert.Equal(144, Offset2d.GetTrimmed(Square(0, 0, 10).Polys[0], 1, 1000, OffsetGapType.Chamfer).Area, 3);
            Assert.Equal(64, Offset2d.GetTrimmed(Square(0, 0, 10).Polys[0], -1, 1000, OffsetGapType.Chamfer).Area, 3);

            // a circle's offset stays a few arcs
            Poly2d ring = new Circle2d(0, 0, 5).ToPoly().Offset(-1, OffsetGapType.Round);
            Assert.True(ring.NodeCount <= 6);
            Assert.Equal(Math.PI * 16, ring.Area, 2);

            Poly2d line = new Poly2d(new Point2d(0, 0), new Point2d(10, 0));
            Poly2d right = line.Offset(2, OffsetGapType.Round);
            Assert.Equal(-2, right.Start.y, 9);
            Assert.InRange(line.Swell(2).Area, 40 + Math.PI * 4 - 0.05, 40 + Math.PI * 4);
        }
    }
}
