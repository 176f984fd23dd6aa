/*
 * Checks the nesting engine from outside by building an order, running a local computation and
 * reading every placed part back. Each placed part is turned into an axis-aligned box, and only
 * then does the test check the placements against the sheet, the defect and the other parts. The
 * order is used in a fixed sequence: create it, add the gap, sheet, defect and part, launch, wait,
 * read the solution, and delete it at the end.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace Tests.Stubs
{
    public class NestEngineTests
    {
        /// <summary>
        /// Returns a closed outline of five points: the four corners in turn from (x0,y0), then the
        /// first corner repeated at the end.
        /// </summary>
        static CNS.Element[] Rect(double x0, double y0, double x1, double y1)
        {
            return new[] { new CNS.Element { x = x0, y = y0 }, new CNS.Element { x = x1, y = y0 }, new CNS.Element { x = x1, y = y1 },
                           new CNS.Element { x = x0, y = y1 }, new CNS.Element { x = x0, y = y0 } };
        }

        // Through CNS.cs's own wrapper: 12 parts of 200 x 100 with a gap of 5 on a 1000 x 500 sheet
        // with a defect; every placed part lies on the sheet, off the defect and 5 from the others.
        [Fact]
        public void PartsArePlacedOnTheSheetWithoutOverlap()
        {
            CNS.Order order = CNS.NewLaunchingOrder();
            CNS.SetInterpartGap(order, 5);
            CNS.Sheet sheet = CNS.AddNonRectangularSheet(order, 2, Rect(0, 0, 1000, 500));
            CNS.AddDefectToSheet(sheet, Rect(400, 200, 500, 300));
            CNS.Part part = CNS.AddPart(order, 12, Rect(10, 10, 210, 110));
            CNS.SetPartAuthorizations(part, false, true, 90);
            CNS.Computation comp = CNS.LaunchLocalComputation(order, 10);
            Assert.Equal(CNS.Status.Ok, CNS.WaitComputationTermination(comp));
            CNS.Solution sol = CNS.GetSolution(comp);
            var boxes = new List<double[]>();
            for (int n = 0; n < CNS.GetNumberOfNestings(sol); n++)
            {
                CNS.Nesting nesting = CNS.GetNesting(sol, n);
                for (int i = 0; i < CNS.GetNumberOfNestedParts(nesting); i++)
                {
                    // The out values are given starting values because C# requires ref arguments
                    // to be assigned before the call.
                    CNS.Part p = default(CNS.Part); double x = 0, y = 0, angle = 0; bool flip = false;
                    CNS.GetNestedPart(nesting, i, ref p, ref x, ref y, ref flip, ref angle);
                    Assert.Equal(part.part, p.part);
                    // Rounding snaps cos and sin to exactly 0 or ±1, so right-angle rotations give
                    // exact corners. For example, at 90° cs=0 and sn=1, so corner (10,10) maps to
                    // (x-10, y+10) and corner (210,110) maps to (x-110, y+210).
                    double cs = Math.Round(Math.Cos(angle * Math.PI / 180)), sn = Math.Round(Math.Sin(angle * Math.PI / 180));
                    double ax = 10 * cs - 10 * sn + x, ay = 10 * sn + 10 * cs + y, bx = 210 * cs - 110 * sn + x, by = 210 * sn + 110 * cs + y;
                    boxes.Add(new[] { Math.Min(ax, bx), Math.Min(ay, by), Math.Max(ax, bx), Math.Max(ay, by) });
                }
            }
            // The boxes already hold plain numbers, so the checks below need nothing from the
            // deleted order.
            CNS.DeleteLaunchingOrder(order);
            Assert.Equal(12, boxes.Count);
            foreach (var b in boxes)
            {
                Assert.True(b[0] >= -1e-6 && b[1] >= -1e-6 && b[2] <= 1000 + 1e-6 && b[3] <= 500 + 1e-6);
                // The strict comparisons let a box touch the defect edge at 400, 500, 200 or 300
                // without failing.
                Assert.False(b[0] < 500 && b[2] > 400 && b[1] < 300 && b[3] > 200);
                // The test skips comparing a box with itself by reference equality. Two boxes pass
                // if the gap of 5 separates them on at least one side, with 1e-6 of slack.
                foreach (var o in boxes)
                    Assert.True(o == b || b[2] + 5 <= o[0] + 1e-6 || o[2] + 5 <= b[0] + 1e-6 || b[3] + 5 <= o[1] + 1e-6 || o[3] + 5 <= b[1] + 1e-6);
            }
        }
    }
}
