using System;
using System.Collections.Generic;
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
    /// The jobs that read which way an outline runs (the kernel's: outer outlines counter
    /// clockwise, holes clockwise, as Region2d.Normalize leaves them): no-fit polygon, lock sheet,
    /// the part's geometry optimization and the part offset, run as the program runs them.
    /// </summary>
    [Collection("Program")]
    public class DirectionTests
    {
        [Fact]
        public void NfpOfTwoRectanglesIsTheRectangleOfTheirSummedSides()
        {
            Drawing drw = NewCamDrawing();
            drw.AddEntity(new EntityPoly(Rect(0, 0, 40, 20)));
            drw.AddEntity(new EntityPoly(Rect(100, 0, 10, 30)));
            // The first shape, the second, then where the second goes (snapped to the no-fit outline).
            Run(Registered("Cam2d2.CommandNFP"), Pick(20, 0), Key(Keys.Enter), Pick(105, 0), Key(Keys.Enter), Pick(60, 10));
            List<Poly2d> added = All<EntityPoly>(drw).Skip(2).Select(e => e.Poly).ToList();
            Poly2d nfp = added.First();
            Assert.Equal(50 * 50, nfp.Area, 3);
            Assert.Equal(-5, nfp.Extents.Left, 3);
            Assert.Equal(35, nfp.Extents.Top, 3);
            // The second shape is put at the no-fit outline's point nearest the pick: beside the first.
            Assert.Equal(45, added.Last().Extents.Center.x, 3);
        }

        [Fact]
        public void LockSheetCutsThePartOutOfTheSheet()
        {
            // What the command does past its licence check for each picked sheet (Lock: the same
            // work for one sheet, with the parts that lie on it).
            NewCamDrawing();
            CamAPI.Variables.Mac2.ToolDiameter = 2;
            var sheet = (EntitySheet)CamAPI.CreateSheet(Rect(0, 0, 300, 200), 0, "S1").Data;
            CamAPI.CreatePart(Rect(50, 50, 100, 50), 1, "P1");
            EntitySheet locked = CommandLockSheet.Lock(sheet, true);
            Assert.Equal(2, locked.Geometry.Count);
            Poly2d outline = locked.Geometry.Polys.Single(p => p.Direction == Direction.CCW);
            Poly2d hole = locked.Geometry.Polys.Single(p => p.Direction == Direction.CW);
            Assert.Equal(300 * 200, outline.Area, 3);
            // The part grown by the tool diameter on each side.
            Assert.Equal(104, hole.Extents.Width, 1);
            Assert.Equal(54, hole.Extents.Height, 1);
        }

        [Fact]
        public void CreatePartWithGeometryOptimizationClosesASlotNarrowerThanTheDiameter()
        {
            Drawing drw = NewCamDrawing();
            ProgramFixture.FreshSettings();
            var slotted = new Poly2d();
            foreach (double[] xy in new[] { new[] { 0.0, 0 }, new[] { 100.0, 0 }, new[] { 100.0, 50 }, new[] { 51.0, 50 }, new[] { 51.0, 30 }, new[] { 49.0, 30 }, new[] { 49.0, 50 }, new[] { 0.0, 50 } })
                slotted.Add(new Point2d(xy[0], xy[1]));
            slotted.Closed = true;
            drw.AddEntity(new EntityPoly(slotted)).Data.Selected = true;
            Run(Registered("Cam2d2.CommandCreatePart"), Dialog<CreatePartForm>(f =>
            {
                Get<CheckBox>(f, "CreateToolpath").Checked = false;
                Get<CheckBox>(f, "GeometryOptimization").Checked = true;
                Get<UniEdit>(f, "OptDiam").Value = 5;
                f.GetType().GetMethod("button1_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { null, EventArgs.Empty });
            }));
            PartPoly outline = All<EntityPart>(drw).Single().Part.Part.Geometry.Single();
            Assert.Equal(100 * 50, outline.ToPoly().Area, 1);
        }

        [Fact]
        public void OffsetPartMovesThePickedOutlineOutByHalfTheDiameter()
        {
            // What the command does past its licence check: the outline picked, the diameter typed.
            // The diameter is kept under a hidden (empty) id, the slot other settings share: it
            // starts and leaves that slot empty.
            Drawing drw = NewCamDrawing();
            ProgramFixture.FreshSettings();
            CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "P1");
            object cmd = System.Activator.CreateInstance(typeof(MainForm).Assembly.GetType("Cam2d2.CommandOffsetPart"), true);
            try
            {
                Run(new Behind(() => cmd.GetType().GetMethod("OffsetPart", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cmd, null)),
                    Pick(50, 0), Key(Keys.Enter), Later(KeyPress('1')), Dialog<InputStringForm>(f => f.Controls.OfType<ComboBox>().Single().Text = "10"));
            }
            finally { ProgramFixture.FreshSettings(); }
            Extents2d box = All<EntityPart>(drw).Single().Part.Part.Geometry.Single().ToPoly().Extents;
            Assert.Equal(110, box.Width, 6);
            Assert.Equal(60, box.Height, 6);
        }

        [Fact]
        public void CnsSheetGeometryLosesTheCollarAtTheOutlineAndAroundTheHole()
        {
            NewCamDrawing();
            var geometry = new Region2d();
            geometry.Add(Rect(0, 0, 300, 200));
            geometry.Add(Rect(100, 50, 50, 50));
            geometry.Normalize();
            LinkListNode<Entity> sheet = CamAPI.CreateSheet(geometry, 5, "S1");
            Region2d usable = new NestCNSMelbelia.SheetProperties(sheet, new List<Pair<Region2d, bool>>()).geometry;
            Assert.Equal(2, usable.Count);
            Assert.Equal(290, usable.Polys.Single(p => p.Direction == Direction.CCW).Extents.Width, 3);
            Assert.Equal(60, usable.Polys.Single(p => p.Direction == Direction.CW).Extents.Width, 1);
        }

        [Fact]
        public void CutOrderSortedByLevelKeepsEveryPartAndCutsThePartInTheHoleFirst()
        {
            NewCamDrawing();
            var framed = new Region2d();
            framed.Add(Rect(0, 0, 200, 200));
            framed.Add(Rect(50, 50, 100, 100));
            framed.Normalize();
            LinkListNode<Entity> frame = CamAPI.CreatePart(framed, 1, "F")[0];
            LinkListNode<Entity> inner = CamAPI.CreatePart(Rect(75, 75, 50, 50), 1, "I");
            var order = (EntityCutOrder)CommandCutorder.CreateCutorder(new List<LinkListNode<Entity>> { frame, inner }).Data;
            List<EntityPart> parts = order.Nodes.Where(n => n.Part != null).Select(n => n.Part).ToList();
            Assert.Equal(new[] { "I", "F" }, parts.Select(p => p.Part.Part.Name));
        }

        [Fact]
        public void BumpKeepsThePartDistanceFromTheOtherPart()
        {
            // The bump input as CommandBump runs it past its licence check (less its key hint
            // tooltip): the part dragged half onto the other part is put the material's part
            // distance beside it.
            Drawing drw = NewCamDrawing();
            double gap = CamAPI.Variables.Mat2.PartDistance;
            CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "A");
            LinkListNode<Entity> b = CamAPI.CreatePart(Rect(-300, 0, 100, 50), 1, "B");
            var bump = (InputPoint)System.Activator.CreateInstance(typeof(MainForm).Assembly.GetType("Cam2d2.InputBump"), drw, new List<LinkListNode<Entity>> { b }, false, 0, 0.0);
            Run(new Behind(() => { while (bump.Activate() == InputResult.OK) ; }), Pick(130, 25));
            Extents2d placed = All<EntityPart>(drw).Last().Extents;
            Assert.True(gap > 0);
            Assert.InRange(placed.Left, 100 + gap - 0.5, 100 + gap + 0.5);
        }

        [Fact]
        public void GlideSeesTheMovingPartOverTheOtherPart()
        {
            // What CommandGlideBump runs past its licence check: the moving part put onto the
            // other part overlaps it (the glide then drops no copy there), beside it not.
            NewCamDrawing();
            LinkListNode<Entity> a = CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "A");
            LinkListNode<Entity> b = CamAPI.CreatePart(Rect(-300, 0, 100, 50), 1, "B");
            var glide = new InputBump2(new List<LinkListNode<Entity>> { b }, new List<LinkListNode<Entity>> { a }, new List<EntitySheet>(), 5);
            Func<double, bool> overlapsAt = x => (bool)typeof(InputBump2).GetMethod("CheckOverlap", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(glide,
                new[] { Get<object>(glide, "rm"), Get<object>(glide, "grid"), Get<object>(glide, "mov"), Get<Point2d>(glide, "cg"), new Point2d(x, 25), Get<object>(glide, "bbs") });
            Assert.True(overlapsAt(120));
            Assert.False(overlapsAt(200));
        }
    }
}
