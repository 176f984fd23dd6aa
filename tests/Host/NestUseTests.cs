using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cam2d2;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using Xunit;
using static Tests.Host.InputDriver;

namespace Tests.Host
{
    /// <summary>
    /// Nests used as a user uses them, on parts and sheets made in a new CAM drawing; the placed
    /// parts are checked in the drawing.
    /// </summary>
    [Collection("Program")]
    public class NestUseTests
    {
        // The CNS nest as the dialog's Perform nest and the result form's OK run it (the part
        // distance of the material, or the given one).
        static void CnsNest(LinkListNode<Entity> part, LinkListNode<Entity> sheet, params LinkListNode<Entity>[] obstacles) => CnsNest(null, part, sheet, obstacles);

        static void CnsNest(double? gap, LinkListNode<Entity> part, LinkListNode<Entity> sheet, params LinkListNode<Entity>[] obstacles) =>
            CnsNest(gap, new List<LinkListNode<Entity>> { part }, false, sheet, obstacles);

        // The parts picked (or, renest set, the copies on the sheet that the renest hands it).
        static void CnsNest(double? gap, List<LinkListNode<Entity>> parts, bool renest, LinkListNode<Entity> sheet, params LinkListNode<Entity>[] obstacles)
        {
            Assembly asm = typeof(NestCNSMelbelia.LISPMelbelia).Assembly;
            Type form1 = asm.GetType("NestCNSMelbelia.NestingForm"), result = asm.GetType("NestCNSMelbelia.ResultForm");
            object frm = System.Activator.CreateInstance(form1, parts, new List<LinkListNode<Entity>> { sheet }, obstacles.ToList(), renest, false, false);
            var settings = (NestCNSMelbelia.NestSettings)form1.GetField("Settings").GetValue(frm);
            settings.PartDistanceByMaterial = gap == null;
            settings.PartDistance = gap ?? 0;
            form1.GetMethod("Respond", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(frm, new object[] { LTF.PerformNest });
            object res = System.Activator.CreateInstance(result, form1.GetField("order").GetValue(frm), form1.GetField("dictparts").GetValue(frm),
                form1.GetField("dictsheets").GetValue(frm), form1.GetField("Settings").GetValue(frm), false);
            result.GetMethod("Compute", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(res, null);
            result.GetMethod("Accept", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(res, null);
        }

        // CNS nest (the dialog's Perform nest, the result's OK) on a sheet with a hole: the
        // parts go around the hole, none over it.
        [Fact]
        public void CnsNestKeepsThePartsOutOfTheSheetsHole()
        {
            Drawing drw = NewCamDrawing();
            LinkListNode<Entity> part = CamAPI.CreatePart(new Extents2d(-500, -500, -470, -480).ToPoly(), 4, "P");
            var holed = new Region2d { new Extents2d(0, 0, 100, 50).ToPoly(), new Extents2d(35, 5, 65, 45).ToPoly() };
            LinkListNode<Entity> sheet = CamAPI.CreateSheet(holed, 0, "S");
            CnsNest(part, sheet);

            List<Extents2d> placed = drw.ModelSpace.Data.Entities.OfType<EntityPart>().Where(e => e != part.Data).Select(e => e.Extents).ToList();
            Assert.Equal(4, placed.Count);
            foreach (Extents2d b in placed)
                Assert.True(b.Right <= 35 + 1e-6 || b.Left >= 65 - 1e-6, $"({b.Left}, {b.Bottom}, {b.Right}, {b.Top}) over the hole");
        }

        // CNS nest with obstacles picked with the sheet (a part already on it, an outline): the
        // new parts go beside them, none over them.
        [Fact]
        public void CnsNestKeepsThePartsOffTheObstacles()
        {
            Drawing drw = NewCamDrawing();
            LinkListNode<Entity> part = CamAPI.CreatePart(new Extents2d(-500, -500, -470, -480).ToPoly(), 3, "P");
            LinkListNode<Entity> sheet = CamAPI.CreateSheet(new Extents2d(0, 0, 100, 50).ToPoly(), 0, "S");
            LinkListNode<Entity> onsheet = CamAPI.CreatePart(new Extents2d(0, 0, 30, 20).ToPoly(), 1, "Q");
            LinkListNode<Entity> outline = CadAPI.AddPoly(new Extents2d(70, 0, 100, 50).ToPoly(), 1);
            var before = drw.ModelSpace.Data.Entities.ToList();
            CnsNest(part, sheet, onsheet, outline);

            List<Extents2d> placed = drw.ModelSpace.Data.Entities.OfType<EntityPart>().Where(e => !before.Contains(e)).Select(e => e.Extents).ToList();
            Assert.NotEmpty(placed);
            foreach (Extents2d b in placed)
            {
                Assert.True(b.Right <= 70 + 1e-6, $"({b.Left}, {b.Bottom}, {b.Right}, {b.Top}) over the outline");
                Assert.True(b.Left >= 30 - 1e-6 || b.Bottom >= 20 - 1e-6, $"({b.Left}, {b.Bottom}, {b.Right}, {b.Top}) over the part");
            }
        }

        // Fenlatra rectangle nest (the LISP nest of rectangles, from just behind its licence
        // check): each sheet lists its parts' name, origin and angle; the parts laid out so lie
        // on the sheet within its border, apart.
        [Fact]
        public void FenlatraNestListsPartsThatLieOnTheSheet()
        {
            var parts = new List<List<object>> { new List<object> { "A", 30.0, 20.0, 4, true }, new List<object> { "B", 45.0, 10.0, 2, true } };
            List<List<List<object>>> sheets = new Fenlatra.Nest.FenlatraRectNest().NestLisp(100, 50, 2, 0, parts);
            var boxes = new List<Extents2d>();
            foreach (List<object> r in sheets[0])
            {
                Extents2d e = (string)r[0] == "A" ? new Extents2d(0, 0, 30, 20) : new Extents2d(0, 0, 45, 10);
                e.Transform(Matrix2d.CreateRotation((double)r[3]) * Matrix2d.CreateTranslation((double)r[1], (double)r[2]));
                boxes.Add(e);
            }
            Assert.Equal(new[] { 6 }, sheets.Select(s => s.Count).ToArray());
            for (int i = 0; i < boxes.Count; i++)
            {
                Assert.True(new Extents2d(2 - 1e-6, 2 - 1e-6, 98 + 1e-6, 48 + 1e-6).Contains(boxes[i]), $"({boxes[i].Left}, {boxes[i].Bottom}, {boxes[i].Right}, {boxes[i].Top})");
                for (int j = 0; j < i; j++)
                    Assert.False(boxes[i].Left < boxes[j].Right - 1e-6 && boxes[j].Left < boxes[i].Right - 1e-6 && boxes[i].Bottom < boxes[j].Top - 1e-6 && boxes[j].Bottom < boxes[i].Top - 1e-6);
            }
        }

        // CNS nest of an L-shaped part, its rotation automatic, no part distance, on a sheet that
        // takes all copies only with one turned: the copies put in the drawing lie on the sheet and apart (their outlines).
        [Fact]
        public void CnsNestPutsTurnedLShapedPartsOnTheSheet()
        {
            Drawing drw = NewCamDrawing();
            var l = new Poly2d();
            foreach (var p in new[] { new Point2d(-500, -500), new Point2d(-470, -500), new Point2d(-470, -490), new Point2d(-490, -490), new Point2d(-490, -480), new Point2d(-500, -480) })
                l.Add(p);
            l.Closed = true;
            LinkListNode<Entity> part = CamAPI.CreatePart(l, 4, "L");
            ((EntityPart)part.Data).Part.Part.Rot = NestCNSMelbelia.RotSteps.Auto;
            LinkListNode<Entity> sheet = CamAPI.CreateSheet(new Extents2d(0, 0, 50, 65).ToPoly(), 0, "S");
            CnsNest(0, part, sheet);

            var placed = drw.ModelSpace.Data.Entities.OfType<EntityPart>().Where(e => e != part.Data).Select(e => new Region2d(e.CollisionGeometry(true, true, true, false))).ToList();
            var all = new Region2d();
            foreach (Region2d r in placed)
                all = all.Union(r);
            Assert.Equal(4, placed.Count);
            Assert.Equal(4 * 400, all.Area, 3);
            Assert.True(new Extents2d(-1e-6, -1e-6, 50 + 1e-6, 65 + 1e-6).Contains(all.Extents), $"({all.Extents.Left}, {all.Extents.Bottom}, {all.Extents.Right}, {all.Extents.Top})");
        }
    
        // CNS nest with the dialog's part distance of 5 (not the material's): the engine keeps the
        // copies 5 apart; on a 120 x 70 sheet with a collar of 10 six of seven fit.
        [Fact]
        public void CnsNestKeepsThePartDistanceBetweenTheParts()
        {
            Drawing drw = NewCamDrawing();
            LinkListNode<Entity> part = CamAPI.CreatePart(new Extents2d(-500, -500, -470, -480).ToPoly(), 7, "P");
            LinkListNode<Entity> sheet = CamAPI.CreateSheet(new Extents2d(0, 0, 120, 70).ToPoly(), 0, "S");
            ((EntitySheet)sheet.Data).CollarWidth = 10;
            CnsNest(5, part, sheet);

            List<Extents2d> placed = drw.ModelSpace.Data.Entities.OfType<EntityPart>().Where(e => e != part.Data).Select(e => e.Extents).ToList();
            Assert.Equal(6, placed.Count);
            for (int i = 0; i < placed.Count; i++)
            {
                Assert.True(new Extents2d(10 - 1e-6, 10 - 1e-6, 110 + 1e-6, 60 + 1e-6).Contains(placed[i]), $"({placed[i].Left}, {placed[i].Bottom}, {placed[i].Right}, {placed[i].Top})");
                for (int j = 0; j < i; j++)
                    Assert.True(placed[i].Left >= placed[j].Right + 5 - 1e-6 || placed[j].Left >= placed[i].Right + 5 - 1e-6 || placed[i].Bottom >= placed[j].Top + 5 - 1e-6 || placed[j].Bottom >= placed[i].Top + 5 - 1e-6);
            }
        }
    

        // CNS nest of a part wanted twice with four fillers (the part's Filler): the sheet the
        // two go on is filled up with the fillers, 6 of 30 x 20 on the 100 x 50 sheet, apart.
        [Fact]
        public void CnsNestFillsTheUsedSheetUpWithTheFillers()
        {
            Drawing drw = NewCamDrawing();
            LinkListNode<Entity> part = CamAPI.CreatePart(new Extents2d(-500, -500, -470, -480).ToPoly(), 2, "P");
            ((EntityPart)part.Data).Part.Part.Filler = 4;
            CnsNest(0, part, CamAPI.CreateSheet(new Extents2d(0, 0, 100, 50).ToPoly(), 0, "S"));

            List<Extents2d> placed = drw.ModelSpace.Data.Entities.OfType<EntityPart>().Where(e => e != part.Data).Select(e => e.Extents).ToList();
            Assert.Equal(6, placed.Count);
            for (int i = 0; i < placed.Count; i++)
            {
                Assert.True(new Extents2d(-1e-6, -1e-6, 100 + 1e-6, 50 + 1e-6).Contains(placed[i]));
                for (int j = 0; j < i; j++)
                    Assert.False(placed[i].Left < placed[j].Right - 1e-6 && placed[j].Left < placed[i].Right - 1e-6 && placed[i].Bottom < placed[j].Top - 1e-6 && placed[j].Bottom < placed[i].Top - 1e-6);
            }
        }
    

        // CNS nest of an L forced mirrored: the copies put in the drawing are the mirrored L (its
        // foot on top) as outlines running the way a part's outline runs, so a second CNS nest
        // with them on the sheet as obstacles keeps its squares off them (the copies kept the
        // mirroring in their matrices, their outlines ran clockwise and were taken as holes: the
        // squares went onto them).
        [Fact]
        public void CnsNestKeepsTheNextPartsOffTheMirroredPartsItPlaced()
        {
            Drawing drw = NewCamDrawing();
            var l = new Poly2d();
            foreach (var p in new[] { new Point2d(-500, -500), new Point2d(-460, -500), new Point2d(-460, -490), new Point2d(-490, -490), new Point2d(-490, -470), new Point2d(-500, -470) })
                l.Add(p);
            l.Closed = true;
            LinkListNode<Entity> part = CamAPI.CreatePart(l, 2, "L");
            ((EntityPart)part.Data).Part.Part.Mirror = true;
            ((EntityPart)part.Data).Part.Part.Rot = NestCNSMelbelia.RotSteps.None;
            LinkListNode<Entity> sheet = CamAPI.CreateSheet(new Extents2d(0, 0, 100, 50).ToPoly(), 0, "S");
            CnsNest(0, part, sheet);
            var ls = new List<LinkListNode<Entity>>();
            for (var n = drw.ModelSpace.Data.Entities.First; n != null; n = n.Next)
                if (n.Data is EntityPart && n.Data != part.Data)
                    ls.Add(n);
            LinkListNode<Entity> square = CamAPI.CreatePart(new Extents2d(-300, -300, -280, -280).ToPoly(), 6, "Q");
            CnsNest(0, square, sheet, ls.ToArray());

            Assert.Equal(2, ls.Count);
            List<Region2d> squares = drw.ModelSpace.Data.Entities.OfType<EntityPart>().Where(e => e.Part.Part.Name == "Q" && e != square.Data).Select(e => new Region2d(e.CollisionGeometry(true, true, true, false))).ToList();
            Assert.NotEmpty(squares);
            foreach (LinkListNode<Entity> n in ls)
            {
                var r = new Region2d(((EntityPart)n.Data).CollisionGeometry(true, true, true, false));
                Extents2d b = r.Extents;
                Assert.Equal(600, r.Area, 6);
                Assert.True(r.Contains(new Point2d(b.Left + 30, b.Top - 5)) && !r.Contains(new Point2d(b.Left + 30, b.Bottom + 5)));
                Assert.All(squares, q => Assert.Equal(0, q.Intersection(r).Area, 6));
            }
        }
    

        // CNS nest of ten parts on a sheet that holds six; then, as the nest command goes on with
        // the four left (their quantities taken off, the order made anew), Perform nest again:
        // with the used sheet's quantity spent, the command asks for sheets (the second sheet,
        // selected) and the four go there (the used sheet was offered again and the four were put
        // on it over the first six).
        [Fact]
        public void CnsNestAgainPutsThePartsLeftOnANewSheetNotOnTheUsedOne()
        {
            Drawing drw = NewCamDrawing();
            LinkListNode<Entity> part = CamAPI.CreatePart(new Extents2d(-500, -500, -470, -480).ToPoly(), 10, "P");
            LinkListNode<Entity> used = CamAPI.CreateSheet(new Extents2d(0, 0, 100, 50).ToPoly(), 0, "S"), next = CamAPI.CreateSheet(new Extents2d(200, 0, 300, 50).ToPoly(), 0, "S");
            next.Data.Selected = true;
            Type form1 = typeof(NestCNSMelbelia.LISPMelbelia).Assembly.GetType("NestCNSMelbelia.NestingForm"), result = form1.Assembly.GetType("NestCNSMelbelia.ResultForm");
            const BindingFlags any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
            object frm = System.Activator.CreateInstance(form1, new List<LinkListNode<Entity>> { part }, new List<LinkListNode<Entity>> { used }, new List<LinkListNode<Entity>>(), false, false, false);
            var settings = (NestCNSMelbelia.NestSettings)form1.GetField("Settings").GetValue(frm);
            settings.PartDistanceByMaterial = false;
            settings.PartDistance = 0;
            for (int pass = 0; pass < 2; pass++)
            {
                form1.GetMethod("Respond", any).Invoke(frm, new object[] { LTF.PerformNest });
                var dictsheets = (Dictionary<CNS.Sheet, NestCNSMelbelia.SheetProperties>)form1.GetField("dictsheets").GetValue(frm);
                if (dictsheets.Values.Sum(sp => sp.Quantity) <= 0)
                    Run(new Behind(() => typeof(NestCNSMelbelia.CommandMelbelia).GetMethod("SelectSheetsOnDrawing", any).Invoke(null,
                        new object[] { new List<LinkListNode<Entity>>(), new List<LinkListNode<Entity>>(), CamAPI.Variables.Mat2, frm })));
                object res = System.Activator.CreateInstance(result, form1.GetField("order").GetValue(frm), form1.GetField("dictparts").GetValue(frm), dictsheets, settings, false);
                result.GetMethod("Compute", any).Invoke(res, null);
                result.GetMethod("Accept", any).Invoke(res, null);
                form1.GetMethod("ModifyQuantity", any).Invoke(frm, new[] { result.GetField("FinalSolution").GetValue(res) });
                form1.GetMethod("CalcPartdDict", any).Invoke(frm, null);
            }

            List<Extents2d> placed = drw.ModelSpace.Data.Entities.OfType<EntityPart>().Where(e => e != part.Data).Select(e => e.Extents).ToList();
            Assert.Equal(6, placed.Count(b => new Extents2d(0, 0, 100, 50).Contains(b)));
            Assert.Equal(4, placed.Count(b => new Extents2d(200, 0, 300, 50).Contains(b)));
        }

        // CNS nest with the dialog's part distance of 4 and a part already on the sheet (picked
        // as an obstacle, grown by half the distance for the engine): the new parts keep the
        // whole distance from it, as from each other (they came 2 from it).
        [Fact]
        public void CnsNestKeepsThePartDistanceFromThePartOnTheSheet()
        {
            Drawing drw = NewCamDrawing();
            LinkListNode<Entity> part = CamAPI.CreatePart(new Extents2d(-500, -500, -470, -480).ToPoly(), 3, "P");
            LinkListNode<Entity> sheet = CamAPI.CreateSheet(new Extents2d(0, 0, 100, 50).ToPoly(), 0, "S");
            LinkListNode<Entity> onsheet = CamAPI.CreatePart(new Extents2d(0, 0, 30, 50).ToPoly(), 1, "Q");
            var before = drw.ModelSpace.Data.Entities.ToList();
            CnsNest(4, part, sheet, onsheet);

            List<Extents2d> placed = drw.ModelSpace.Data.Entities.OfType<EntityPart>().Where(e => !before.Contains(e)).Select(e => e.Extents).ToList();
            Assert.Equal(3, placed.Count);
            Assert.All(placed, b => Assert.True(b.Left >= 34 - 1e-6, $"({b.Left}, {b.Bottom}, {b.Right}, {b.Top})"));
        }

        // CNS renest (what CommandMelbelia2 hands the nest window, renest set: the three copies of
        // P lying on the sheet, P wanted 3 times): the nest puts three copies back (each copy was
        // taken at P's whole quantity: nine were asked for, six put on the sheet).
        [Fact]
        public void CnsRenestNestsTheCopiesOnTheSheetOnceEach()
        {
            Drawing drw = NewCamDrawing();
            LinkListNode<Entity> sheet = CamAPI.CreateSheet(new Extents2d(0, 0, 100, 50).ToPoly(), 0, "S");
            LinkListNode<Entity> part = CamAPI.CreatePart(new Extents2d(0, 0, 30, 20).ToPoly(), 3, "P");
            var copies = new List<LinkListNode<Entity>> { part };
            for (int k = 1; k < 3; k++)
            {
                Entity copy = part.Data.Copy();
                copy.Transform(Matrix2d.CreateTranslation(35 * k, 0));
                copies.Add(drw.AddEntity(copy));
            }
            var before = drw.ModelSpace.Data.Entities.ToList();
            CnsNest(0, copies, true, sheet);

            Assert.Equal(3, drw.ModelSpace.Data.Entities.OfType<EntityPart>().Count(e => !before.Contains(e)));
        }

        // CNS nest of a part wanted 5 times, two of them already on another sheet: the nest puts
        // the three left on the sheet (it took the whole quantity: five).
        [Fact]
        public void CnsNestNestsOnlyWhatIsNotOnASheetYet()
        {
            Drawing drw = NewCamDrawing();
            LinkListNode<Entity> part = CamAPI.CreatePart(new Extents2d(-500, -500, -470, -480).ToPoly(), 5, "P");
            LinkListNode<Entity> sheet = CamAPI.CreateSheet(new Extents2d(0, 0, 100, 50).ToPoly(), 0, "S");
            CamAPI.CreateSheet(new Extents2d(200, 0, 300, 50).ToPoly(), 0, "S");
            for (int k = 0; k < 2; k++)
            {
                Entity copy = part.Data.Copy();
                copy.Transform(Matrix2d.CreateTranslation(700 + 35 * k, 500));
                drw.AddEntity(copy);
            }
            CnsNest(0, part, sheet);

            Assert.Equal(3, drw.ModelSpace.Data.Entities.OfType<EntityPart>().Count(e => new Extents2d(0, 0, 100, 50).Contains(e.Extents)));
        }

        // CNS nest beside a 50 x 50 frame on the sheet (picked as an obstacle) with a 30 x 30
        // hole: of six 20 x 20 squares, four go beside the frame and one into its hole (the
        // stand-in engine took the hole's boundary and left it out: four).
        [Fact]
        public void CnsNestPutsAPartIntoTheHoleOfTheFrameOnTheSheet()
        {
            Drawing drw = NewCamDrawing();
            LinkListNode<Entity> part = CamAPI.CreatePart(new Extents2d(-500, -500, -480, -480).ToPoly(), 6, "P");
            LinkListNode<Entity> sheet = CamAPI.CreateSheet(new Extents2d(0, 0, 100, 50).ToPoly(), 0, "S");
            var holed = new Region2d { new Extents2d(0, 0, 50, 50).ToPoly(), new Extents2d(10, 10, 40, 40).ToPoly() };
            holed.Normalize();
            LinkListNode<Entity> frame = CamAPI.CreatePart(holed, 1, "F")[0];
            var before = drw.ModelSpace.Data.Entities.ToList();
            CnsNest(0, part, sheet, frame);

            List<Extents2d> placed = drw.ModelSpace.Data.Entities.OfType<EntityPart>().Where(e => !before.Contains(e)).Select(e => e.Extents).ToList();
            Assert.Equal(5, placed.Count);
            Assert.Equal(4, placed.Count(b => b.Left >= 50 - 1e-6));
            Assert.Single(placed, b => new Extents2d(10 - 1e-6, 10 - 1e-6, 40 + 1e-6, 40 + 1e-6).Contains(b));
        }

        // CNS nest with two copies of a part wanted 3 times selected: the nest puts three on the
        // sheet (each copy was listed with the part's whole quantity: six).
        [Fact]
        public void CnsNestNestsAPartOfWhichTwoCopiesArePickedItsQuantityOnce()
        {
            Drawing drw = NewCamDrawing();
            LinkListNode<Entity> part = CamAPI.CreatePart(new Extents2d(-500, -500, -470, -480).ToPoly(), 3, "P");
            Entity copy = part.Data.Copy();
            copy.Transform(Matrix2d.CreateTranslation(0, -50));
            LinkListNode<Entity> sheet = CamAPI.CreateSheet(new Extents2d(0, 0, 100, 50).ToPoly(), 0, "S");
            CnsNest(0, new List<LinkListNode<Entity>> { part, drw.AddEntity(copy) }, false, sheet);

            Assert.Equal(3, drw.ModelSpace.Data.Entities.OfType<EntityPart>().Count(e => new Extents2d(0, 0, 100, 50).Contains(e.Extents)));
        }
    }
}
