using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cam2d2;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using DALVEREX.Nest;
using Xunit;
using static Tests.Host.InputDriver;

namespace Tests.Host
{
    /// <summary>
    /// The nesting commands' jobs in a new drawing of the running program: parts and a sheet are
    /// made, the nest the command runs after its dialog's OK is run, and the parts it places must
    /// lie on the sheet without overlapping.
    /// </summary>
    [Collection("Program")]
    public class NestJobsTests
    {
        static LinkListNode<Entity> AddPart(Drawing drw, double w, double h, int qty)
        {
            var def = new PartDef(new Extents2d(0, 0, w, h).ToRegion(0), "P", qty, 0, ContourFlags.None);
            return drw.AddEntity(new EntityPart(def, Matrix2d.CreateTranslation(-500, -500)));
        }

        static LinkListNode<Entity> AddSheet(Drawing drw, double w, double h)
        {
            return drw.AddEntity(new EntitySheet("S", new Extents2d(0, 0, w, h).ToRegion(0), 0));
        }

        // The parts the nest added: every part entity but the originals, as boxes.
        static List<Extents2d> Placed(Drawing drw, ICollection<Entity> originals)
        {
            return drw.ModelSpace.Data.Entities.Where(e => e is EntityPart && !originals.Contains(e)).Select(e => e.Extents).ToList();
        }

        static void AssertOnSheetWithoutOverlap(List<Extents2d> boxes, Extents2d sheet)
        {
            const double tol = 1e-6;
            for (int i = 0; i < boxes.Count; i++)
            {
                Extents2d b = boxes[i];
                Assert.True(b.Left >= sheet.Left - tol && b.Bottom >= sheet.Bottom - tol && b.Right <= sheet.Right + tol && b.Top <= sheet.Top + tol,
                    $"({b.Left}, {b.Bottom}, {b.Right}, {b.Top}) off the sheet ({sheet.Left}, {sheet.Bottom}, {sheet.Right}, {sheet.Top})");
                for (int j = 0; j < i; j++)
                {
                    Extents2d o = boxes[j];
                    Assert.False(b.Left < o.Right - tol && o.Left < b.Right - tol && b.Bottom < o.Top - tol && o.Bottom < b.Top - tol);
                }
            }
        }

        // Rectangle nest (CommandRectangleNest, sheet mode): one pass of its search on the picked
        // sheet, then the sheet plotted into the drawing.
        [Fact]
        public void RectangleNestPlacesThePartsOnTheSheet()
        {
            Drawing drw = NewDrawing();
            LinkListNode<Entity> part = AddPart(drw, 30, 20, 6);
            var sheet = AddSheet(drw, 100, 50).Data as EntitySheet;
            var parts = new List<RectPart>();
            Region2d region = new Region2d((part.Data as EntityPart).CollisionGeometry(true, true, true, false));
            for (int i = 0; i < 6; i++)
                parts.Add(new RectPart(region.Extents, part, 1, "P"));
            Extents2d ext = sheet.GetClampedExtents();
            ext.Offset(-sheet.CollarWidth);
            var rs = new RectSheet(ext);
            rs.parts = new RectangleTestNest(true).Calculate(rs, parts, 0);
            rs.Update();
            rs.PlotSheet(1);

            List<Extents2d> placed = Placed(drw, new[] { part.Data });
            Assert.Equal(6, placed.Count);
            AssertOnSheetWithoutOverlap(placed, sheet.Extents);
        }

        // Rectangle nest without rotation on a sheet wider than tall (nested turned to portrait and
        // turned back): each copy of the triangle (0,0) (30,0) (0,10) keeps its right angle at its
        // box's lower left, as on a portrait sheet (it came out turned half a turn, at the upper
        // right).
        [Fact]
        public void RectangleNestWithoutRotationKeepsThePartsUpright()
        {
            Drawing drw = NewDrawing();
            LinkListNode<Entity> tri = drw.AddEntity(new EntityPoly(new Poly2d(new Point2d(200, 300), new Point2d(230, 300), new Point2d(200, 310)) { Closed = true }));
            var parts = Enumerable.Range(0, 3).Select(i => new RectPart(tri.Data.Extents, tri, 1, "P")).ToList();
            var rs = new RectSheet(new Extents2d(0, 0, 100, 50));
            rs.parts = new RectangleTestNest(false).Calculate(rs, parts, 4);
            rs.Update();
            rs.PlotSheet(1);

            List<EntityPoly> placed = drw.ModelSpace.Data.Entities.OfType<EntityPoly>().Where(e => e != tri.Data).ToList();
            Assert.Equal(3, placed.Count);
            AssertOnSheetWithoutOverlap(placed.Select(e => e.Extents).ToList(), new Extents2d(0, 0, 100, 50));
            foreach (EntityPoly e in placed)
                Assert.True(e.Poly[0].Distance(e.Extents.BottomLeft) < 1e-6, e.Poly[0].x + " " + e.Poly[0].y);
        }

        // The rectangle nests' working area on a 1000 x 500 sheet with 50 clamps on each side and
        // a 10 collar: 50 in from every edge, the clamps covering the collar (the right and top
        // edges took the collar off twice more: 930 x 430).
        [Fact]
        public void RectangleNestWorksInsideTheClampZonesOnEverySide()
        {
            Drawing drw = NewCamDrawing();
            Machine2 mac = CamAPI.Variables.Mac2;
            mac.UseClamps = true;
            mac.ClampLeft = mac.ClampRight = mac.ClampBottom = mac.ClampTop = 50;
            var sheet = drw.AddEntity(new EntitySheet("S", new Extents2d(0, 0, 1000, 500).ToRegion(0), 10)).Data as EntitySheet;
            sheet.UseClampZones = true;
            Extents2d ext = sheet.GetClampedExtents();
            ext.Offset(-sheet.CollarWidth);
            Assert.Equal("50 50 950 450", ext.Left + " " + ext.Bottom + " " + ext.Right + " " + ext.Top);
        }

        // Beldevan nest (BeldevanNest after its dialog's OK): BNest.MultiNest on the selected
        // outlines and the dialog's sheet; the placed outlines carry the nest item mark.
        [Fact]
        public void BeldevanNestPlacesThePartsOnANewSheet()
        {
            Drawing drw = NewDrawing();
            Type swrect = typeof(Beldevan.SwRect);
            var rects = new List<Beldevan.SwRect>();
            for (int i = 0; i < 3; i++)
            {
                Poly2d pl = new Extents2d(0, 0, 400, 300).ToPoly();
                rects.Add(new Beldevan.SwRect("", "P" + i, "", pl, pl.Extents, true, pl.Area, i, 1, 0));
            }
            Type bnest = swrect.Assembly.GetType("Beldevan.BNest");
            object nester = System.Activator.CreateInstance(bnest, true);
            bnest.GetField("Timeout", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(nester, 1);
            object[] args = { rects, new List<Extents2d> { new Extents2d(0, 0, 2000, 1000) }, "", new List<double> { 10 }, new List<string> { "S" }, new List<bool> { false } };
            bnest.GetMethod("MultiNest", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(nester, args);

            var items = drw.ModelSpace.Data.Entities.Where(e => e is EntityPoly && e.GetXDATA("RectNestItem", null) != null).Select(e => e.Extents).ToList();
            var sheets = drw.ModelSpace.Data.Entities.Where(e => e is EntityPoly && e.GetXDATA("RectNestNAME", null) != null).ToList();
            Assert.Equal(3, items.Count);
            Assert.Single(sheets);
            // The parts' outlines are the cut centre lines: they reach half the tool diameter
            // over the sheet's edge.
            Extents2d sheet = sheets[0].Extents;
            sheet.Offset((double)bnest.GetField("ToolDiameter", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(nester) * 0.5);
            AssertOnSheetWithoutOverlap(items, sheet);
        }

        // A part taller than the sheet, that may not turn, is left out and the others are nested
        // (the first fill found no sheet that took everything: the nest ran past its sheets).
        [Fact]
        public void BeldevanNestLeavesOutAPartTooLargeForTheSheet()
        {
            Drawing drw = NewDrawing();
            var rects = new List<Beldevan.SwRect>();
            foreach (Extents2d box in new[] { new Extents2d(0, 0, 400, 300), new Extents2d(0, 0, 400, 300), new Extents2d(0, 0, 500, 2000) })
                rects.Add(new Beldevan.SwRect("", "P" + rects.Count, "", box.ToPoly(), box, false, box.Area, rects.Count, 1, 0));
            Type bnest = typeof(Beldevan.SwRect).Assembly.GetType("Beldevan.BNest");
            object nester = System.Activator.CreateInstance(bnest, true);
            bnest.GetField("Timeout", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(nester, 1);
            object[] args = { rects, new List<Extents2d> { new Extents2d(0, 0, 2000, 1000) }, "", new List<double> { 10 }, new List<string> { "S" }, new List<bool> { false } };
            bnest.GetMethod("MultiNest", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(nester, args);

            var items = drw.ModelSpace.Data.Entities.Where(e => e is EntityPoly && e.GetXDATA("RectNestItem", null) != null).Select(e => e.Extents).ToList();
            Assert.Equal(2, items.Count);
            Assert.All(items, b => Assert.Equal(400 * 300, b.Width * b.Height, 0));
        }

        // Beldevan shape cut (BCut.Cut2 -> BeldevanCut.CutConvex): a closed outline split at two
        // points gives the two pieces either side: the halves of an octagon 1000 x 800 with 100
        // chamfers and its four corner wastes of 100 x 100 / 2, a square's section away from a
        // corner, a strip taken off at x = 50.
        [Fact]
        public void BeldevanShapeCutSplitsAClosedOutlineIntoTheTwoPiecesEitherSide()
        {
            Type cut = typeof(Beldevan.BeldevanCut);
            Func<string, object[], object> call = (name, a) => cut.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, a);
            var octagon = new Poly2d(new Point2d(600, 300), new Point2d(1400, 300), new Point2d(1500, 400), new Point2d(1500, 1000),
                new Point2d(1400, 1100), new Point2d(600, 1100), new Point2d(500, 1000), new Point2d(500, 400)) { Closed = true };
            object[] args = { octagon, null, null, null, null, null, null, null, null, null };
            Assert.True((bool)call("PrepareConvex", args));
            Assert.All(args.Skip(6), q => Assert.Equal(5000, Math.Abs(((Poly2d)q).Area), 6));

            var section = (Poly2d)call("SplitSection", new object[] { new Extents2d(0, 0, 100, 100).ToPoly(), new Point2d(0, 100), new Point2d(100, 0), new Point2d(100, 100), false });
            Assert.Equal(200, section.Length, 6);
            Assert.Equal(0, section.Distance(new Point2d(0, 0)), 6);

            Poly2d strip = new Extents2d(0, 0, 100, 100).ToPoly();
            object[] extract = { strip, strip.Param(new Point2d(50, 0)), strip.Param(new Point2d(50, 100)), false };
            Assert.Equal(50, ((Poly2d)call("Extract", extract)).Extents.Left, 6);
            Assert.Equal(50, ((Poly2d)extract[0]).Extents.Right, 6);
        }

        // CNS nest (CommandMelbelia after the dialog's Perform nest and the result's OK): the
        // dialog's order goes to the engine (stubs/liblcns), the result form's OK puts the placed
        // parts on the sheet.
        [Fact]
        public void CnsNestPlacesThePartsOnTheSheet()
        {
            Drawing drw = NewDrawing();
            LinkListNode<Entity> part = AddPart(drw, 30, 20, 6);
            LinkListNode<Entity> sheet = AddSheet(drw, 100, 50);
            Assembly asm = typeof(NestCNSMelbelia.LISPMelbelia).Assembly;
            Type form1 = asm.GetType("NestCNSMelbelia.NestingForm"), result = asm.GetType("NestCNSMelbelia.ResultForm");
            var none = new List<LinkListNode<Entity>>();
            object frm = System.Activator.CreateInstance(form1, new List<LinkListNode<Entity>> { part }, new List<LinkListNode<Entity>> { sheet }, none, false, false, false);
            form1.GetMethod("Respond", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(frm, new object[] { LTF.PerformNest });
            object res = System.Activator.CreateInstance(result, form1.GetField("order").GetValue(frm), form1.GetField("dictparts").GetValue(frm),
                form1.GetField("dictsheets").GetValue(frm), form1.GetField("Settings").GetValue(frm), false);
            result.GetMethod("Compute", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(res, null);
            result.GetMethod("Accept", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(res, null);

            List<Extents2d> placed = Placed(drw, new[] { part.Data });
            Assert.Equal(6, placed.Count);
            AssertOnSheetWithoutOverlap(placed, sheet.Data.Extents);
        }

        static object Invoke(object target, string name, params object[] args)
        {
            return target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }

        // Circle nest (CommandCircleNestR11 after its dialog's OK): the first nests of the
        // parts' circles on the picked sheet, plotted into the drawing (the search after them runs
        // until Escape).
        [Fact]
        public void CircleNestPlacesThePartsOnTheSheet()
        {
            Drawing drw = NewDrawing();
            LinkListNode<Entity> part = AddPart(drw, 20, 20, 5);
            var cmd = System.Activator.CreateInstance(typeof(MyCircle).Assembly.GetType("DALVEREX.Nest.CommandCircleNestR11"), true);
            var sheet = new SWCircleSheet(new Point2d(0, 0), new Point2d(100, 60), 0, StartCorner.BottomLeft, NestDirection.Horizontal);
            var circles = new List<MyCircle>();
            for (int i = 0; i < 5; i++)
                circles.Add(new MyCircle(-490, -490, Math.Sqrt(200), 0, 400, part));
            ((SWCircleSheet)Invoke(cmd, "InitialNests", sheet, circles)).Plot(1);

            // The squares lie inside their circles, so apart circles keep the squares apart.
            List<Extents2d> placed = Placed(drw, new[] { part.Data });
            Assert.Equal(5, placed.Count);
            AssertOnSheetWithoutOverlap(placed, new Extents2d(0, 0, 100, 60));
        }

        // Circle nest, direction Auto: a sheet wider than tall is filled along its length, as the
        // rectangle nests do: the circles (r 14.14) of four 20 x 20 parts on a 300 x 60 sheet stay
        // at its left end, the last at x = 60.80 (the sweep ran along the height: the second part
        // went to the far end, x = 275.86).
        [Fact]
        public void CircleNestAutoFillsAWideSheetAlongItsLength()
        {
            Drawing drw = NewDrawing();
            LinkListNode<Entity> part = AddPart(drw, 20, 20, 4);
            var cmd = System.Activator.CreateInstance(typeof(MyCircle).Assembly.GetType("DALVEREX.Nest.CommandCircleNestR11"), true);
            var sheet = new SWCircleSheet(new Point2d(0, 0), new Point2d(300, 60), 0, StartCorner.BottomLeft, NestDirection.Auto);
            var circles = Enumerable.Range(0, 4).Select(i => new MyCircle(-490, -490, Math.Sqrt(200), 0, 400, part)).ToList();
            ((SWCircleSheet)Invoke(cmd, "InitialNests", sheet, circles)).Plot(1);

            List<Extents2d> placed = Placed(drw, new[] { part.Data });
            Assert.Equal(4, placed.Count);
            AssertOnSheetWithoutOverlap(placed, new Extents2d(0, 0, 300, 60));
            Assert.InRange(placed.Max(b => b.Right), 0, 60.80 + 14.15);
        }

        // R11 rectangle nest (CommandRectangleNestR11 after its dialog's OK): one pass of the
        // sheet search (the full search runs until Escape), plotted into the drawing.
        [Fact]
        public void R11RectangleNestPlacesThePartsOnTheSheet()
        {
            Drawing drw = NewDrawing();
            LinkListNode<Entity> part = AddPart(drw, 30, 20, 6);
            var cmd = System.Activator.CreateInstance(typeof(MyCircle).Assembly.GetType("DALVEREX.Nest.CommandRectangleNestR11"), true);
            var sheet = new SWRectSheet(new Point2d(0, 0), new Point2d(100, 50), 1e-06, StartCorner.BottomLeft, NestDirection.Horizontal);
            var rects = new List<SWRect>();
            for (int i = 0; i < 6; i++)
                rects.Add(new SWRect(part.Data.Extents, true, part));
            Invoke(cmd, "NestSheet", sheet, rects, 0.0, false, false, false, true);

            List<Extents2d> placed = Placed(drw, new[] { part.Data });
            Assert.Equal(6, placed.Count);
            AssertOnSheetWithoutOverlap(placed, new Extents2d(0, 0, 100, 50));
        }

        // Nest report (CommandNestReport after the sheet pick): each part is matched to the sheet
        // it lies on, the sheet's count and utilisation come from the parts on it.
        [Fact]
        public void NestReportCountsThePartsOnTheSheet()
        {
            Drawing drw = NewDrawing();
            LinkListNode<Entity> sheet = AddSheet(drw, 100, 50);
            var def = new PartDef(new Extents2d(0, 0, 30, 20).ToRegion(0), "P", 3, 0, ContourFlags.None);
            foreach (Vector2d at in new[] { new Vector2d(10, 10), new Vector2d(50, 10), new Vector2d(200, 10) })
                drw.AddEntity(new EntityPart(def, Matrix2d.CreateTranslation(at.x, at.y)));
            Type report = typeof(MyCircle).Assembly.GetType("DALVEREX.Nest.CommandNestReport");
            object cmd = System.Activator.CreateInstance(report, true), inv = System.Activator.CreateInstance(report.GetNestedType("SheetInv", BindingFlags.NonPublic), sheet);
            var sheets = (System.Collections.IList)System.Activator.CreateInstance(typeof(List<>).MakeGenericType(inv.GetType()));
            sheets.Add(inv);
            for (var n = drw.ModelSpace.Data.Entities.First; n != null; n = n.Next)
                if (n.Data is EntityPart && Invoke(cmd, "FindSheet", n.Data, sheets) == inv)
                    inv.GetType().GetMethod("AddPart").Invoke(inv, new object[] { n });

            Assert.Equal(2, (int)inv.GetType().GetField("partcount").GetValue(inv));
            Assert.Equal(0.24, (double)inv.GetType().GetField("util").GetValue(inv), 6);
        }

        // Auto nest (CommandAutoNest after its dialog's OK and the sheet pick): the nest window's
        // engine set up from the nest data, one pass of its search (the next passes run until
        // the window stops them), the best result plotted into the drawing.
        [Fact]
        public void AutoNestPlacesThePartsOnTheSheet()
        {
            Drawing drw = NewDrawing();
            LinkListNode<Entity> part = AddPart(drw, 30, 20, 2), part2 = AddPart(drw, 20, 20, 2);
            var sheet = AddSheet(drw, 200, 100).Data as EntitySheet;
            var nr = new NestResult();
            nr.nestdata.PartDistance = 0;
            nr.nestdata.AddPart(part.Data as EntityPart);
            nr.nestdata.AddPart(part2.Data as EntityPart);
            nr.nestdata.AddSheet(sheet);
            // As NormalNest starts it (two parts: the many-part search).
            typeof(NestResult).GetField("running", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(nr, true);
            typeof(NestResult).GetField("tid", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(nr, System.Diagnostics.Stopwatch.StartNew());
            object[] prep = { null, null, 0, false };
            Invoke(nr, "PrepareNesting", prep);
            object[] pass = { prep[1], new List<NestPart>(), 0, double.MaxValue, 0, prep[0] };
            Assert.True((bool)Invoke(nr, "CGNest", pass));

            List<Extents2d> placed = Placed(drw, new[] { part.Data, part2.Data });
            Assert.Equal(4, placed.Count);
            AssertOnSheetWithoutOverlap(placed, sheet.Extents);
        }

        // Auto nest's result window with no part left to nest (its quantity set to 0): the nest
        // ends with nothing placed (the single-part path took the missing part and threw).
        [Fact]
        public void AutoNestWithNoQuantityLeftPlacesNothing()
        {
            Drawing drw = NewDrawing();
            LinkListNode<Entity> part = AddPart(drw, 30, 20, 2);
            var nr = new NestResult();
            nr.nestdata.AddPart(part.Data as EntityPart);
            nr.nestdata.Parts[0].Quantity = 0;
            nr.nestdata.AddSheet(AddSheet(drw, 200, 100).Data as EntitySheet);
            Invoke(nr, "StartNest");
            Assert.Empty(Placed(drw, new[] { part.Data }));
        }

        // The NFP nest's span grid (SpanGrid2, as NFPSNest places with it) on a 1.2 grid: two
        // bars 1190 x 7.2 (six rows each) stand at y 0 and 7.2, so a strip one row high goes on
        // at 14.4 (the second bar's row 7 * 1.2 / 1.2 came out a hair over 7 and was taken as
        // row 8, leaving row 7 free inside the bar).
        [Fact]
        public void SpanGridStampsAPartOnTheRowItWasFoundOn()
        {
            var sheet = DALVEREX.DORROTRA.Nest2.SpanGrid2.Create(new Extents2d(0, 0, 1200, 40), 1.2, true);
            Func<Poly2d, double> place = pl =>
            {
                var g = DALVEREX.DORROTRA.Nest2.SpanGrid2.Create(pl, 1.2);
                Assert.True(sheet.BLF(g, out Point2d pos, null));
                return sheet.Stamp(g, pos, false).y;
            };
            Assert.Equal(0, place(Rect(0, 0, 1190, 7.2)), 6);
            Assert.Equal(7.2, place(Rect(0, 0, 1190, 7.2)), 6);
            Assert.Equal(14.4, place(Rect(0, 0, 1190, 1.2)), 6);
        }

        // The span grid's min-waste pair (SpanGrid2.Cluster, as the cluster command pairs with it): a
        // 4 x 4 square with a 30 x 30 U whose notch is 10 wide goes in the notch, as near the U's
        // centre (x 15) as the grid lets it (every spot between touching one arm and touching the
        // other was stepped over, so it went against an arm, 2 off).
        [Fact]
        public void SpanGridClusterSetsASquareInAUsNotchNearestItsCentre()
        {
            var u = new Poly2d(new Point2d(0, 0), new Point2d(30, 0), new Point2d(30, 30), new Point2d(20, 30), new Point2d(20, 10), new Point2d(10, 10), new Point2d(10, 30), new Point2d(0, 30)) { Closed = true };
            var square = new Region2d(Rect(100, 100, 4, 4));
            square.Translate(DALVEREX.DORROTRA.Nest2.SpanGrid2.Cluster(new Region2d(u), square, 150));
            Extents2d e = square.Extents;
            Assert.True(e.Left >= 10 - 1e-6 && e.Right <= 20 + 1e-6 && e.Bottom >= 10 - 1e-6, $"({e.Left}, {e.Bottom})");
            Assert.Equal(15, (e.Left + e.Right) / 2, 0);
        }

        // The span grid's side-by-side pair (SpanGrid3.XSeparation): a 5 x 5 square at y 3 set
        // beside a 10 x 20 rectangle at the origin moves only along x, to x 10 (it was also moved
        // down 6, twice its rows' offset, as g2's row i was laid on g1's row i - 6, not i + 6).
        [Fact]
        public void SpanGridXSeparationKeepsThePartnersRows()
        {
            Vector2d v = DALVEREX.DORROTRA.Nest2.SpanGrid3.XSeparation(new Region2d(Rect(0, 0, 10, 20)), new Region2d(Rect(50, 3, 5, 5)), 0.5);
            Assert.Equal(-40, v.x, 6);
            Assert.Equal(0, v.y, 6);
        }
    }
}
