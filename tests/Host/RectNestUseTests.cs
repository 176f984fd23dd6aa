using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Cam2d2;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using DALVEREX.Nest;
using Xunit;
using static Tests.Host.InputDriver;

namespace Tests.Host
{
    /// <summary>
    /// The rectangle nest as a user runs it: parts selected, the command as the program registered
    /// it, its dialog's corner button, the region given by two corner picks. Its search has no time
    /// limit: it runs until Escape is held (CoreAPI.IsEscapeDown asks the X display whether it is
    /// down now), as the user ends it; an Escape given to an input (none waits then) or a tap
    /// quicker than one pass of the search does not end it.
    /// </summary>
    [Collection("Program")]
    public class RectNestUseTests
    {
        // Six parts 30 x 20 selected, the command run with its dialog's corner choice, corners
        // picked at (0, 0) and (150, 80); Escape held once the search shows all six in the
        // drawing (or after 20 s, so a search that never places them fails): the command must
        // end within seconds, the six parts inside the region, apart.
        static void NestInPickedRegion(string command, Func<bool> corner)
        {
            Drawing drw = NewCamDrawing();
            LinkListNode<Entity> part = CamAPI.CreatePart(Rect(-500, -500, 30, 20), 6, "P");
            part.Data.Selected = true;
            Func<List<Extents2d>> placed = () => drw.ModelSpace.Data.Entities.Where(e => e is EntityPart && e != part.Data).Select(e => e.Extents).ToList();
            var clock = Stopwatch.StartNew();
            long held = -1;
            try
            {
                Run(Registered(command), corner, Pick(0, 0), Pick(150, 80), () =>
                {
                    if (placed().Count < 6 && clock.ElapsedMilliseconds < 20000) return false;
                    held = clock.ElapsedMilliseconds;
                    Xdo("keydown Escape");
                    return true;
                });
            }
            finally { Xdo("keyup Escape"); }

            Assert.True(held >= 0 && clock.ElapsedMilliseconds - held < 5000, $"Escape held at {held} ms, ended at {clock.ElapsedMilliseconds} ms");
            List<Extents2d> boxes = placed();
            Assert.Equal(6, boxes.Count);
            for (int i = 0; i < boxes.Count; i++)
            {
                Extents2d b = boxes[i];
                Assert.True(b.Left >= -1e-6 && b.Bottom >= -1e-6 && b.Right <= 150 + 1e-6 && b.Top <= 80 + 1e-6, $"({b.Left}, {b.Bottom}, {b.Right}, {b.Top}) off the region");
                for (int j = 0; j < i; j++)
                {
                    Extents2d o = boxes[j];
                    Assert.False(b.Left < o.Right - 1e-6 && o.Left < b.Right - 1e-6 && b.Bottom < o.Top - 1e-6 && o.Bottom < b.Top - 1e-6);
                }
            }
        }

        [Fact]
        public void RectangleNestFillsThePickedRegionAndEndsOnEscape()
        {
            NestInPickedRegion("DALVEREX.Nest.CommandRectangleNest", Dialog<RectangleNestForm>(f => Click(f, "button4_Click")));
        }

        // R11: its dialog stays open beside the drawing (non-modal); its corner button hides it.
        [Fact]
        public void R11RectangleNestFillsThePickedRegionAndEndsOnEscape()
        {
            NestInPickedRegion("DALVEREX.Nest.CommandRectangleNestR11", () =>
            {
                Form form = Application.OpenForms.OfType<RectangleNestR11Form>().FirstOrDefault(f => f.Visible);
                if (form != null) Click(form, "button4_Click");
                return form != null;
            });
        }
    }
}
