using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Tests.Stubs
{
    // The nesting engine stand-in (stubs/liblcns) through the program's CNS bindings (CNS.cs).
    public class NestingEngineTests
    {
        static CNS.Element[] Rect(double w, double h) => new[]
        {
            new CNS.Element { x = 0, y = 0 }, new CNS.Element { x = w, y = 0 },
            new CNS.Element { x = w, y = h }, new CNS.Element { x = 0, y = h }
        };

        [Fact]
        public void PartsArePlacedOnTheSheetsWithoutOverlap()
        {
            var order = CNS.NewLaunchingOrder();
            CNS.SetInterpartGap(order, 5);
            CNS.AddNonRectangularSheet(order, 2, Rect(1000, 500));
            var parts = new Dictionary<IntPtr, (double w, double h)>();
            var p = CNS.AddPart(order, 7, Rect(300, 200));
            CNS.SetPartAuthorizations(p, false, true, 90);
            parts[p.part] = (300, 200);
            var q = CNS.AddPart(order, 3, Rect(100, 400));
            CNS.SetPartAuthorizations(q, false, true, 90);
            parts[q.part] = (100, 400);

            var solution = CNS.GetSolution(CNS.LaunchLocalComputation(order, 1));
            int placed = 0;
            for (int i = 0; i < CNS.GetNumberOfNestings(solution); i++)
            {
                var nesting = CNS.GetNesting(solution, i);
                var boxes = new List<(double x0, double y0, double x1, double y1)>();
                for (int j = 0; j < CNS.GetNumberOfNestedParts(nesting); j++)
                {
                    CNS.Part part = default(CNS.Part); double x = 0, y = 0, angle = 0; bool flip = false;
                    CNS.GetNestedPart(nesting, j, ref part, ref x, ref y, ref flip, ref angle);
                    var (w, h) = parts[part.part];
                    // Corners of the part turned by angle (degrees) and moved by (x, y).
                    double c = Math.Cos(angle * Math.PI / 180), s = Math.Sin(angle * Math.PI / 180);
                    var xs = new[] { 0.0, w, w, 0 }.Zip(new[] { 0.0, 0, h, h }, (px, py) => (X: px * c - py * s + x, Y: px * s + py * c + y)).ToList();
                    boxes.Add((xs.Min(v => v.X), xs.Min(v => v.Y), xs.Max(v => v.X), xs.Max(v => v.Y)));
                }
                foreach (var b in boxes)
                    Assert.True(b.x0 >= -1e-9 && b.y0 >= -1e-9 && b.x1 <= 1000 + 1e-9 && b.y1 <= 500 + 1e-9);
                for (int a = 0; a < boxes.Count; a++)
                    for (int b = a + 1; b < boxes.Count; b++)
                        Assert.True(boxes[a].x1 + 5 <= boxes[b].x0 + 1e-9 || boxes[b].x1 + 5 <= boxes[a].x0 + 1e-9
                                 || boxes[a].y1 + 5 <= boxes[b].y0 + 1e-9 || boxes[b].y1 + 5 <= boxes[a].y0 + 1e-9);
                placed += boxes.Count;
            }
            Assert.Equal(10, placed);
            CNS.DeleteLaunchingOrder(order);
        }
    }
}
