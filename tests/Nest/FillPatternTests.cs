using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using DALVEREX.Nest;
using Xunit;

namespace Tests.Nest
{
    public class FillPatternTests
    {
        // The fill pattern of the single-part nest: every placed 30 x 20 rectangle (upright or
        // turned) lies on the 100 x 50 sheet, none overlaps another, and turning beats the upright
        // grid's 6.
        [Fact]
        public void FillPatternStaysOnTheSheetWithoutOverlap()
        {
            List<Matrix2d> placements = RectangleNest.Calculate(100, 50, 30, 20);
            var boxes = new List<Extents2d>();
            foreach (Matrix2d m in placements)
            {
                var box = new Extents2d();
                foreach (var p in new[] { new Point2d(0, 0), new Point2d(30, 0), new Point2d(30, 20), new Point2d(0, 20) })
                {
                    p.Transform(m);
                    box.Append(p);
                }
                Assert.True(box.Left >= -1e-9 && box.Bottom >= -1e-9 && box.Right <= 100 + 1e-9 && box.Top <= 50 + 1e-9);
                foreach (Extents2d o in boxes)
                    Assert.False(box.Left < o.Right - 1e-9 && o.Left < box.Right - 1e-9 && box.Bottom < o.Top - 1e-9 && o.Bottom < box.Top - 1e-9);
                boxes.Add(box);
            }
            Assert.True(placements.Count > RectangleNest.CalculateNoRot(100, 50, 30, 20).Count);
        }

        // The circle nest's pattern (the circle nest command and the single-part nest): circles of
        // radius 10 on a 100 x 50 sheet lie on it, 20 apart at least, more than the 10 of a square grid.
        [Fact]
        public void CirclePatternStaysOnTheSheetWithoutOverlap()
        {
            List<Point2d> centres = CircleNest.Calculate(100, 50, 10, -1);
            for (int i = 0; i < centres.Count; i++)
            {
                Point2d c = centres[i];
                Assert.True(c.x >= 10 - 1e-9 && c.y >= 10 - 1e-9 && c.x <= 90 + 1e-9 && c.y <= 40 + 1e-9);
                for (int j = 0; j < i; j++)
                    Assert.True(Math.Sqrt((c.x - centres[j].x) * (c.x - centres[j].x) + (c.y - centres[j].y) * (c.y - centres[j].y)) >= 20 - 1e-9);
            }
            Assert.True(centres.Count > 10);
        }
    }
}
