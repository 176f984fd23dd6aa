using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using DALVEREX.Nest;
using Xunit;

namespace Tests.Nest
{
    public class RectangleNestTests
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
    }
}
