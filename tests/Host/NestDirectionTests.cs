using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Cam2d2;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using Xunit;
using static Tests.Host.InputDriver;

namespace Tests.Host
{
    /// <summary>
    /// Nest jobs that read which way an outline runs (the kernel's: outer outlines counter
    /// clockwise, holes clockwise), and the Beam search, run as the program runs them.
    /// </summary>
    [Collection("Program")]
    public class NestDirectionTests
    {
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
            Drawing drw = NewCamDrawing();
            // Inside the drawing's limits, which a new drawing's view always shows (at x -200 it lay on the
            // 1024 x 549 view's left edge and the pick found nothing).
            CadAPI.AddPoly(Outline(150, 100, 170, 100, 170, 110, 160, 110, 160, 120, 150, 120), 1);
            Func<List<EntityHatch>> placed = () => drw.ModelSpace.Data.Entities.OfType<EntityHatch>().ToList();
            var sw = Stopwatch.StartNew();
            try
            {
                // Escape at the latest after a minute, so a search that never fills the sheet fails.
                Run(Registered("Cam2d2.CommandBeam"), Pick(150, 105), Key(Keys.Enter), Pick(0, 0), Pick(60, 60), () =>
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

        // Single nest past its licence check, its dialog answered with no gap and 90 degree
        // steps: the part with a hole, as its outer outline (what Execute keeps of the part's
        // collision outlines), nested on a 100 x 100 sheet: eight whole copies, none over another.
        [Fact]
        public void SingleNestingPutsWholeCopiesOfThePartWithAHoleOnTheSheet()
        {
            Drawing drw = NewCamDrawing();
            var holed = new Region2d();
            holed.Add(new Extents2d(-300, 0, -260, 30).ToPoly());
            holed.Add(new Extents2d(-290, 10, -270, 20).ToPoly());
            holed.Normalize();
            LinkListNode<Entity> part = CamAPI.CreatePart(holed, 1, "H")[0];
            part.Data.Selected = true;
            var outline = ((EntityPart)part.Data).CollisionGeometry(true, true, true, false).Where(p => p.Direction == Direction.CCW).ToList();
            object cmd = System.Activator.CreateInstance(typeof(MainForm).Assembly.GetType("DALVEREX.Nest.CommandSingle"), true);
            const BindingFlags all = BindingFlags.NonPublic | BindingFlags.Instance;
            Run(new Behind(() =>
            {
                var ss = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
                ss.Activate();
                cmd.GetType().GetField("ss", all).SetValue(cmd, ss);
                cmd.GetType().GetField("acc", all).SetValue(cmd, 0.04);
                cmd.GetType().GetMethod("SingleNesting", all).Invoke(cmd, new object[] { outline, new Extents2d(0, 0, 100, 100), 40, 0.0, 0, 0.0, 5 });
            }));
            List<EntityPart> copies = drw.ModelSpace.Data.Entities.OfType<EntityPart>().Where(e => e != part.Data).ToList();
            var covered = new Region2d();
            foreach (EntityPart c in copies)
            {
                Region2d r = new Region2d(c.CollisionGeometry(true, true, true, false));
                Assert.Equal(1200 - 200, Math.Abs(r.Area), 3);
                covered = covered.Union(new Region2d(r.Polys.Where(p => p.Direction == Direction.CCW).ToArray()));
            }
            Assert.Equal(8, copies.Count);
            Assert.Equal(8 * 1200, covered.Area, 1);
            Assert.True(covered.Extents.Left > -1e-6 && covered.Extents.Bottom > -1e-6 && covered.Extents.Right < 100 + 1e-6 && covered.Extents.Top < 100 + 1e-6);
        }
    }
}
