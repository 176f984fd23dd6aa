using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Cam2d2;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using Xunit;
using static Tests.Host.InputDriver;

namespace Tests.Host
{
    [Collection("Program")]
    public class NestDirectionTests
    {
        const string NewId = "873639c9-3772-4fc5-8f34-49c12dff789b";

        static Drawing NewDrawing()
        {
            Program.MainForm.GetUserCommand(NewId).Execute();
            CamAPI.Variables.Mac2 = new Machine2();
            CamAPI.Variables.Mat2 = new Material2();
            return CoreAPI.CurrentDrawing;
        }

        static void Xdo(string args) => Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false }).WaitForExit();

        static Poly2d Outline(params double[] xy)
        {
            var p = new Poly2d();
            for (int i = 0; i < xy.Length; i += 2) p.Add(new Point2d(xy[i], xy[i + 1]));
            p.Closed = true;
            return p;
        }

        // Beam: the picked outline (an L of three 10 mm squares) nested on the dragged sheet at
        // many angles with partners from its no-fit outline, the best layout drawn, until Escape.
        // Two Ls make a 20 x 30 box: twelve fill the 60 x 60 sheet, found in the first angles.
        [Fact]
        public void BeamFillsThePickedSheetWithTheLShapedOutline()
        {
            Drawing drw = NewDrawing();
            CadAPI.AddPoly(Outline(-200, 0, -180, 0, -180, 10, -190, 10, -190, 20, -200, 20), 1);
            Func<List<EntityHatch>> placed = () => drw.ModelSpace.Data.Entities.OfType<EntityHatch>().ToList();
            var sw = Stopwatch.StartNew();
            try
            {
                // Escape at the latest after a minute, so a search that never fills the sheet fails.
                Run(Registered("Cam2d2.CommandBeam"), Pick(-200, 5), Key(Keys.Enter), Pick(0, 0), Pick(60, 60), () =>
                {
                    if (placed().Count < 12 && sw.ElapsedMilliseconds < 60000) return false;
                    Xdo("keydown Escape");
                    return true;
                });
            }
            finally { Xdo("keyup Escape"); }
            var all = new Region2d();
            foreach (EntityHatch h in placed()) all = all.Union(h.region);
            Assert.Equal(12, placed().Count);
            Assert.Equal(60 * 60, all.Area, 3);
            Assert.Equal(60, all.Extents.Width, 3);
            Assert.Equal(60, all.Extents.Height, 3);
            Assert.Equal(0, all.Extents.Left, 3);
            Assert.Equal(0, all.Extents.Bottom, 3);
        }
    }
}
