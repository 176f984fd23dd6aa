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

        // The rectangle nest's placing (RectNest.Nest) on a 100 x 50 sheet at the origin: the first
        // 30 x 20 rectangle goes in its corner and the sheet is left as it was (its grid grew the
        // sheet itself by 0.1, so the rectangle went at -0.1, off the sheet).
        [Fact]
        public void RectNestPlacesTheFirstRectangleInTheSheetsCorner()
        {
            var sheet = new Extents2d(0, 0, 100, 50);
            Extents2d first = RectNest.Nest(sheet, new List<Extents2d> { new Extents2d(0, 0, 30, 20) })[0];
            Assert.Equal("0 0 0 0 100 50", string.Join(" ", first.Left, first.Bottom, sheet.Left, sheet.Bottom, sheet.Right, sheet.Top));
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

        // R11's dialog, its list sorted by quantity (as a header click sorts it): rotation set
        // off for the selected row goes to that row's part (it went to the part first in the
        // unsorted list).
        [Fact]
        public void R11RectangleNestRotationGoesToTheSelectedRowsPartWhenSorted()
        {
            NewCamDrawing();
            ProgramFixture.FreshSettings();
            LinkListNode<Entity> a = CamAPI.CreatePart(Rect(-500, 0, 30, 20), 3, "A"), b = CamAPI.CreatePart(Rect(-400, 0, 40, 10), 1, "B");
            a.Data.Selected = b.Data.Selected = true;
            List<R11Rect> parts = null;
            Run(Registered("DALVEREX.Nest.CommandRectangleNestR11"), () =>
            {
                Form form = Application.OpenForms.OfType<RectangleNestR11Form>().FirstOrDefault(f => f.Visible);
                if (form == null) return false;
                parts = Get<List<R11Rect>>(form, "parts");
                DataGridView grid = AllControls(form).OfType<DataGridView>().First();
                grid.Sort(grid.Columns[1], System.ComponentModel.ListSortDirection.Ascending);
                foreach (DataGridViewRow row in grid.Rows)
                    row.Selected = row.Index == 0;
                Get<ComboBox>(form, "Rotation").SelectedIndex = 1;
                form.Close();
                return true;
            });
            Assert.True(parts.Single(p => p.n == a).rotate);
            Assert.False(parts.Single(p => p.n == b).rotate);
        }

        // R11's sheets button on both sheets boxed, the second part's rotation set off in the
        // dialog: the 14 parts, more than one sheet holds, go over both sheets apart, and the
        // 40 x 10 part is never turned.
        [Fact]
        public void R11RectangleNestSpreadsThePartsOverTheBoxedSheetsTurningOnlyThoseAllowed()
        {
            Drawing drw = NewCamDrawing();
            ProgramFixture.FreshSettings();
            LinkListNode<Entity> a = CamAPI.CreatePart(Rect(-500, 0, 30, 20), 8, "A"), b = CamAPI.CreatePart(Rect(-400, 0, 40, 10), 6, "B");
            a.Data.Selected = b.Data.Selected = true;
            List<Extents2d> sheets = new[] { 0.0, 200 }.Select(x =>
            {
                CamAPI.CreateSheet(Rect(x, 0, 100, 50), 0, "S");
                return new Extents2d(x - 1e-5, -1e-5, x + 100 + 1e-5, 50 + 1e-5);
            }).ToList();
            Func<List<EntityPart>> placed = () => drw.ModelSpace.Data.Entities.OfType<EntityPart>().Where(e => e != a.Data && e != b.Data).ToList();
            var clock = Stopwatch.StartNew();
            try
            {
                Run(Registered("DALVEREX.Nest.CommandRectangleNestR11"), () =>
                {
                    Form form = Application.OpenForms.OfType<RectangleNestR11Form>().FirstOrDefault(f => f.Visible);
                    if (form == null) return false;
                    foreach (DataGridViewRow row in AllControls(form).OfType<DataGridView>().First().Rows)
                        row.Selected = row.Index == 1;
                    Get<ComboBox>(form, "Rotation").SelectedIndex = 1;
                    Get<UniEdit>(form, "PartDistance").Value = 0;
                    Click(form, "button3_Click");
                    return true;
                }, Later(Pick(-10, -10)), Pick(310, 70), Key(Keys.Enter), () =>
                {
                    if (placed().Count < 14 && clock.ElapsedMilliseconds < 20000) return false;
                    Xdo("keydown Escape");
                    return true;
                });
            }
            finally { Xdo("keyup Escape"); }
            List<EntityPart> parts = placed();
            Assert.Equal(14, parts.Count);
            Assert.All(parts.Where(p => p.Part.Part.Name == "B"), p => Assert.Equal(40, p.Extents.Width, 6));
            Assert.All(parts, p => Assert.Contains(sheets, s => s.Contains(p.Extents)));
            for (int i = 0; i < parts.Count; i++)
                for (int j = 0; j < i; j++)
                {
                    Extents2d p = parts[i].Extents, o = parts[j].Extents;
                    Assert.False(p.Left < o.Right - 1e-6 && o.Left < p.Right - 1e-6 && p.Bottom < o.Top - 1e-6 && o.Bottom < p.Top - 1e-6);
                }
        }
    

        // The rectangle nest's sheet button on both sheets boxed, no part distance: the 14 parts
        // 30 x 20, more than one 100 x 50 sheet holds, are spread over both, on them and apart.
        [Fact]
        public void RectangleNestSpreadsThePartsOverTheBoxedSheets()
        {
            Drawing drw = NewCamDrawing();
            ProgramFixture.FreshSettings();
            LinkListNode<Entity> a = CamAPI.CreatePart(Rect(-500, 0, 30, 20), 14, "A");
            a.Data.Selected = true;
            List<Extents2d> sheets = new[] { 0.0, 200 }.Select(x =>
            {
                CamAPI.CreateSheet(Rect(x, 0, 100, 50), 0, "S");
                return new Extents2d(x - 1e-6, -1e-6, x + 100 + 1e-6, 50 + 1e-6);
            }).ToList();
            Func<List<Extents2d>> placed = () => drw.ModelSpace.Data.Entities.OfType<EntityPart>().Where(e => e != a.Data).Select(e => e.Extents).ToList();
            var clock = Stopwatch.StartNew();
            try
            {
                Run(Registered("DALVEREX.Nest.CommandRectangleNest"), Dialog<RectangleNestForm>(f => { Get<UniEdit>(f, "uniEdit1").Value = 0; Click(f, "button3_Click"); }),
                    Later(Pick(-10, -10)), Pick(310, 70), Key(Keys.Enter), () =>
                {
                    if (placed().Count < 14 && clock.ElapsedMilliseconds < 20000) return false;
                    Xdo("keydown Escape");
                    return true;
                });
            }
            finally { Xdo("keyup Escape"); }
            List<Extents2d> boxes = placed();
            Assert.Equal(14, boxes.Count);
            Assert.All(boxes, b => Assert.Contains(sheets, s => s.Contains(b)));
            for (int i = 0; i < boxes.Count; i++)
                for (int j = 0; j < i; j++)
                {
                    Extents2d p = boxes[i], o = boxes[j];
                    Assert.False(p.Left < o.Right - 1e-6 && o.Left < p.Right - 1e-6 && p.Bottom < o.Top - 1e-6 && o.Bottom < p.Top - 1e-6);
                }
        }
    }
}
