using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cam2d2;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// Nests used as a user uses them, on parts and sheets made in a new CAM drawing; the placed
    /// parts are checked in the drawing.
    /// </summary>
    [Collection("Program")]
    public class NestUseTests
    {
        const string NewId = "873639c9-3772-4fc5-8f34-49c12dff789b";

        static Drawing NewDrawing()
        {
            Program.MainForm.GetUserCommand(NewId).Execute();
            CamAPI.Variables.Mac2 = new Machine2();
            CamAPI.Variables.Mat2 = new Material2();
            return CoreAPI.CurrentDrawing;
        }

        static void Shot(string name)
        {
            string dir = Environment.GetEnvironmentVariable("NESTUSE_SHOTS");
            if (dir == null) return;
            if (!Program.MainForm.Visible) { Program.MainForm.Show(); Program.MainForm.WindowState = System.Windows.Forms.FormWindowState.Maximized; }
            for (int i = 0; i < 20; i++) { System.Windows.Forms.Application.DoEvents(); System.Threading.Thread.Sleep(50); }
            DirectDrawUtil.ZoomExtents(CoreAPI.CurrentDrawing);
            Program.MainForm.Refresh();
            for (int i = 0; i < 20; i++) { System.Windows.Forms.Application.DoEvents(); System.Threading.Thread.Sleep(50); }
            System.Diagnostics.Process.Start("mono", "/work/tools/shot.exe " + dir + "/" + name + ".png 1280 1024").WaitForExit();
        }

        // CNS nest (the dialog's Perform nest, the result's OK) on a sheet with a hole: the
        // parts go around the hole, none over it.
        [Fact]
        public void CnsNestKeepsThePartsOutOfTheSheetsHole()
        {
            Drawing drw = NewDrawing();
            LinkListNode<Entity> part = CamAPI.CreatePart(new Extents2d(-500, -500, -470, -480).ToPoly(), 4, "P");
            var holed = new Region2d { new Extents2d(0, 0, 100, 50).ToPoly(), new Extents2d(35, 5, 65, 45).ToPoly() };
            LinkListNode<Entity> sheet = CamAPI.CreateSheet(holed, 0, "S");
            Assembly asm = typeof(NestCNSMelbelia.LISPMelbelia).Assembly;
            Type form1 = asm.GetType("NestCNSMelbelia.Form1"), result = asm.GetType("NestCNSMelbelia.ResultForm");
            var none = new List<LinkListNode<Entity>>();
            object frm = System.Activator.CreateInstance(form1, new List<LinkListNode<Entity>> { part }, new List<LinkListNode<Entity>> { sheet }, none, false, false, false);
            form1.GetMethod("Respond", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(frm, new object[] { LTF.PerformNest });
            object res = System.Activator.CreateInstance(result, form1.GetField("order").GetValue(frm), form1.GetField("dictparts").GetValue(frm),
                form1.GetField("dictsheets").GetValue(frm), form1.GetField("Settings").GetValue(frm), false);
            result.GetMethod("Compute", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(res, null);
            result.GetMethod("Accept", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(res, null);
            Shot("cns-holed-sheet");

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
            Drawing drw = NewDrawing();
            LinkListNode<Entity> part = CamAPI.CreatePart(new Extents2d(-500, -500, -470, -480).ToPoly(), 3, "P");
            LinkListNode<Entity> sheet = CamAPI.CreateSheet(new Extents2d(0, 0, 100, 50).ToPoly(), 0, "S");
            LinkListNode<Entity> onsheet = CamAPI.CreatePart(new Extents2d(0, 0, 30, 20).ToPoly(), 1, "Q");
            LinkListNode<Entity> outline = CadAPI.AddPoly(new Extents2d(70, 0, 100, 50).ToPoly(), 1);
            var before = drw.ModelSpace.Data.Entities.ToList();
            Assembly asm = typeof(NestCNSMelbelia.LISPMelbelia).Assembly;
            Type form1 = asm.GetType("NestCNSMelbelia.Form1"), result = asm.GetType("NestCNSMelbelia.ResultForm");
            object frm = System.Activator.CreateInstance(form1, new List<LinkListNode<Entity>> { part }, new List<LinkListNode<Entity>> { sheet },
                new List<LinkListNode<Entity>> { onsheet, outline }, false, false, false);
            form1.GetMethod("Respond", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(frm, new object[] { LTF.PerformNest });
            object res = System.Activator.CreateInstance(result, form1.GetField("order").GetValue(frm), form1.GetField("dictparts").GetValue(frm),
                form1.GetField("dictsheets").GetValue(frm), form1.GetField("Settings").GetValue(frm), false);
            result.GetMethod("Compute", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(res, null);
            result.GetMethod("Accept", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(res, null);
            Shot("cns-obstacles");

            List<Extents2d> placed = drw.ModelSpace.Data.Entities.OfType<EntityPart>().Where(e => !before.Contains(e)).Select(e => e.Extents).ToList();
            Assert.NotEmpty(placed);
            foreach (Extents2d b in placed)
            {
                Assert.True(b.Right <= 70 + 1e-6, $"({b.Left}, {b.Bottom}, {b.Right}, {b.Top}) over the outline");
                Assert.True(b.Left >= 30 - 1e-6 || b.Bottom >= 20 - 1e-6, $"({b.Left}, {b.Bottom}, {b.Right}, {b.Top}) over the part");
            }
        }
    }
}
