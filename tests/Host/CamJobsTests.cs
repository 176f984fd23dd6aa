using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cam2d2;
using Cam2d2.PostProcess;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using Xunit;
using static Tests.Host.InputDriver;

namespace Tests.Host
{
    /// <summary>
    /// The CAM chain on a part made in a new drawing: machine and material, part and sheet, cut
    /// order, and the NC text the LISP post-processor writes with a script made here. Each step
    /// starts just behind the command's licence check and dialog, at what its OK path calls. The
    /// contour-cut toolpath (leads) is not reached: its settings form has no image list resource.
    /// </summary>
    [Collection("Program")]
    public class CamJobsTests
    {

        [Fact]
        public void MachineAndMaterialSetOnTheDrawingAreTheValidPair()
        {
            NewCamDrawing();
            Material2 mat;
            Machine2 mac;
            Assert.True(CamAPI.GetMatMac(out mat, out mac));
            Assert.Same(CamAPI.Variables.Mac2, mac);
            Assert.Same(CamAPI.Variables.Mat2, mat);
        }

        [Fact]
        public void CreatePartAndSheetAddThemToTheDrawing()
        {
            NewCamDrawing();
            LinkListNode<Entity> sheet = CamAPI.CreateSheet(Rect(0, 0, 1000, 500), 5, "S1");
            LinkListNode<Entity> part = CamAPI.CreatePart(Rect(10, 10, 100, 50), 3, "P1");
            Assert.Contains(sheet.Data, CamAPI.FindAllSheets());
            Assert.Equal(3, ((EntityPart)part.Data).Part.Part.Quantity);
            Assert.True(CamAPI.IsPartInsideSheet((EntityPart)part.Data, new Pair<EntitySheet, Extents2d>((EntitySheet)sheet.Data, sheet.Data.Extents)));
        }

        [Fact]
        public void CutOrderTakesThePartsAndItsZeroPointFromTheSheet()
        {
            NewCamDrawing();
            CamAPI.Variables.Mac2.DefaultZeroCorner = SheetCorner.LowerRight;
            CamAPI.CreateSheet(Rect(-200, -100, 1000, 500), 0, "S1");
            LinkListNode<Entity> part = CamAPI.CreatePart(Rect(10, 10, 100, 50));
            LinkListNode<Entity> order = CommandCutorder.CreateCutorderRaw(new List<LinkListNode<Entity>> { part });
            var cutorder = (EntityCutOrder)order.Data;
            Assert.Same(part.Data, cutorder.Nodes[0].Part);
            Assert.Equal(800, cutorder.ZeroPoint.x, 6);
            Assert.Equal(-100, cutorder.ZeroPoint.y, 6);
        }

        // A 1000 x 500 sheet and a 90 x 40 part on it with one contour cut, its lead piercing as given.
        static LinkListNode<Entity> SheetAndPartWithCut(PiercingType piercing)
        {
            CamAPI.CreateSheet(Rect(0, 0, 1000, 500), 5, "S1");
            LinkListNode<Entity> node = CamAPI.CreatePart(Rect(10, 10, 100, 50), 1, "P1");
            var part = (EntityPart)node.Data;
            part.Part.OperationsAdd(new PrepCut(part.Part.Part, CuttingSource.Contour, 0, 0, 1, new Lead("L", 0, 0, 0, 0, 0, 0, 0, piercing), Compensation.Off, "Cutting"));
            return node;
        }

        /// <summary>
        /// The cut order of the part processed as the program does, through the pre-processor and
        /// the LISP post-processor running script: the post-processor, its Result the NC text.
        /// </summary>
        internal static PostProcessorLISP Process(Drawing drw, LinkListNode<Entity> part, string script)
        {
            CommandCutorder.CreateCutorderRaw(new List<LinkListNode<Entity>> { part });
            string dir = Path.Combine(CoreAPI.PathShared, "PostProcessorFolder");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "PostProcessorFile.lsp"), script);
            Material2 mat;
            Machine2 mac;
            Assert.True(CamAPI.GetMatMac(out mat, out mac));
            EntityCutOrder order;
            Assert.True(Utils.GetCutOrder(out order, mac));
            var options = new ProcessUserOptions();
            var post = new PostProcessorLISP(drw, mac, mat, options);
            var pre = new PreProcessor(new PostProcessorSimTrans(post), new ProcessSettings(mac.ToolDiameter / 2, mac.ToolDiameter * 0.5), options);
            string error;
            Assert.True(pre.RunPostprocessor(order, out error), error);
            return post;
        }

        [Fact]
        public void LispPostProcessorWritesTheNcText()
        {
            Drawing drw = NewCamDrawing();
            CamAPI.CreateSheet(Rect(0, 0, 1000, 500), 5, "S1");
            PostProcessorLISP post = Process(drw, CamAPI.CreatePart(Rect(10, 10, 100, 50), 1, "P1"),
                "(defun on-header () (write \"%\"))\n" +
                "(defun on-begin-part () (write (strcat \"(PART \" pd-part-name \")\")))\n" +
                "(defun on-rapid () (write (strcat \"G0 X\" (rts pd-X) \" Y\" (rts pd-Y))))\n" +
                "(defun program-tail-end () (write \"M30\"))\n");
            string nc = string.Join("\n", post.Result);
            Assert.StartsWith("%", nc);
            Assert.EndsWith("M30", nc);
            Assert.Contains("(PART P1)", nc);
        }

        /// <summary>
        /// A water machine pierces for its card's piercing time stretched to the machine's delay
        /// after piercing (2 s to 5 s): the script gets 5, not the delay after cutting (7).
        /// </summary>
        [Fact]
        public void WaterPiercingTimeIsStretchedToTheDelayAfterPiercing()
        {
            Drawing drw = NewCamDrawing();
            Machine2 mac = CamAPI.Variables.Mac2;
            Material2 mat = CamAPI.Variables.Mat2;
            mac.Type = MachineType.WATER;
            mat.SelectedThickness.AvailableWater = true;
            mat.SelectedThickness.WaterPiercingTime = 2;
            mac.WaterDelayAfterPiercing = 5;
            mac.WaterDelayAfterCutting = 7;
            LinkListNode<Entity> node = SheetAndPartWithCut(PiercingType.Direct);
            PostProcessorLISP post = Process(drw, node,
                "(defun on-piercing () (write (strcat \"P\" (rts pd-cutoff-time))))\n");
            Assert.Equal(new[] { "P" + post.FormatDist(5) }, post.Result.Where(l => l.StartsWith("P")));
        }

        /// <summary>
        /// The pump's pressure changes wait the machine's delay for the way they go: up to the
        /// cutting pressure first (11 s), down to 0 at the end (22 s); the two were swapped.
        /// </summary>
        [Fact]
        public void PressureChangesTakeTheDelayOfTheirDirection()
        {
            Drawing drw = NewCamDrawing();
            Machine2 mac = CamAPI.Variables.Mac2;
            Material2 mat = CamAPI.Variables.Mat2;
            mac.Type = MachineType.WATER;
            mat.SelectedThickness.AvailableWater = true;
            mac.WaterPressure = 3000;
            mac.AWJDelayPressureUp = 11;
            mac.AWJDelayPressureDown = 22;
            LinkListNode<Entity> node = SheetAndPartWithCut(PiercingType.Direct);
            PostProcessorLISP post = Process(drw, node,
                "(defun on-change-bar-gram () (write (strcat \"B\" (rts pd-bar) \" \" (rts pd-delay))))\n");
            Assert.Equal(new[] { "B" + post.FormatDist(3000) + " " + post.FormatDist(11), "B" + post.FormatDist(0) + " " + post.FormatDist(22) },
                post.Result.Where(l => l.StartsWith("B") && !l.StartsWith("BY")));
        }

        /// <summary>
        /// The first pressure and abrasive change counts from nothing sent (the pump off): up to
        /// 3000 bar is +3000 and no abrasive +0 (they counted from the unsent mark -1: +3001, +1).
        /// </summary>
        [Fact]
        public void TheFirstPressureChangeCountsFromThePumpOff()
        {
            Drawing drw = NewCamDrawing();
            Machine2 mac = CamAPI.Variables.Mac2;
            Material2 mat = CamAPI.Variables.Mat2;
            mac.Type = MachineType.WATER;
            mat.SelectedThickness.AvailableWater = true;
            mac.WaterPressure = 3000;
            LinkListNode<Entity> node = SheetAndPartWithCut(PiercingType.Direct);
            PostProcessorLISP post = Process(drw, node,
                "(defun on-change-bar-gram () (write (strcat \"R\" (rts pd-barrel) \" \" (rts pd-gramrel))))\n");
            Assert.Equal(new[] { "R" + post.FormatDist(3000) + " " + post.FormatDist(0), "R" + post.FormatDist(-3000) + " " + post.FormatDist(0) },
                post.Result.Where(l => l.StartsWith("R")));
        }

        /// <summary>
        /// A drilling of a hole of radius 5 tells the script the hole's diameter, 10 (it was 5).
        /// </summary>
        [Fact]
        public void ADrillingTellsTheHolesDiameter()
        {
            Drawing drw = NewCamDrawing();
            Machine2 mac = CamAPI.Variables.Mac2;
            Material2 mat = CamAPI.Variables.Mat2;
            CamAPI.CreateSheet(Rect(0, 0, 1000, 500), 5, "S1");
            LinkListNode<Entity> node = CamAPI.CreatePart(Rect(10, 10, 100, 50), 1, "P1");
            var part = (EntityPart)node.Data;
            part.Part.OperationsAdd(new PrepPoint(part.Part.Part) { Pos = new Point2d(30, 30), Type = PointType.Drilling, Radius = 5 });
            PostProcessorLISP post = Process(drw, node,
                "(defun on-drilling () (write (strcat \"D\" (rts pd-drill-hole-diameter))))\n");
            Assert.Equal(new[] { "D" + post.FormatDist(10) }, post.Result.Where(l => l.StartsWith("D")));
        }

        /// <summary>
        /// A cut that pierces by drilling, on a machine that drills by sheet: its lead's start is
        /// drilled in the drilling pass, then the cut's rapid comes back there (it was not drilled
        /// at all: the drilling pass skipped cuts and the cut's pass left drilling to it).
        /// </summary>
        [Fact]
        public void ACutThatPiercesByDrillingIsDrilledInTheDrillingPass()
        {
            Drawing drw = NewCamDrawing();
            CamAPI.Variables.Mac2.DrillByType = DrillMarkType.BySheet;
            LinkListNode<Entity> node = SheetAndPartWithCut(PiercingType.Drilling);
            PostProcessorLISP post = Process(drw, node,
                "(defun on-rapid () (write (strcat \"G0 X\" (rts pd-X) \" Y\" (rts pd-Y))))\n(defun on-drilling () (write (strcat \"D X\" (rts pd-X) \" Y\" (rts pd-Y))))\n");
            string[] moves = post.Result.Where(l => l.StartsWith("G0") || l.StartsWith("D")).ToArray();
            Assert.Equal(3, moves.Length);
            Assert.Equal(new[] { moves[0], moves[0].Replace("G0", "D"), moves[0] }, moves);
        }

        /// <summary>
        /// Two texts of a part marked, one with the attribute M1 and one with none: only the first
        /// is etched (the empty attribute was looked for on the new text record, never on the
        /// marking, so both were).
        /// </summary>
        [Fact]
        public void ATextMarkedWithNoAttributeIsNotEtched()
        {
            Drawing drw = NewCamDrawing();
            CamAPI.CreateSheet(Rect(0, 0, 1000, 500), 5, "S1");
            LinkListNode<Entity> node = CamAPI.CreatePart(Rect(10, 10, 100, 50), 1, "P1");
            PartDef def = ((EntityPart)node.Data).Part.Part;
            foreach (string attribute in new[] { "M1", "" })
            {
                def.AttachedObjects.Add(new EntityText("Arial", "T" + attribute, new Point2d(20, 20), 0, 10));
                ((EntityPart)node.Data).Part.OperationsAdd(new PrepText(def, CuttingSource.AttachedObject, def.AttachedObjects.Count - 1, attribute, false));
            }
            PostProcessorLISP post = Process(drw, node, "(defun on-text () (write (strcat \"E \" pd-text)))\n");
            Assert.Equal(new[] { "E TM1" }, post.Result.Where(l => l.StartsWith("E ")));
        }

        /// <summary>
        /// On a table whose X is the drawing's Y and whose Y is the drawing's -X (axis direction
        /// 5), a drilling at 30, 20 of a part placed at 10, 10 (40, 30 from the zero point at the
        /// origin) is at 30, -40 (it was at -30, 40).
        /// </summary>
        [Fact]
        public void OnATableTurnedAQuarterTheDrillingIsInTableAxes()
        {
            Drawing drw = NewCamDrawing();
            Machine2 mac = CamAPI.Variables.Mac2;
            Material2 mat = CamAPI.Variables.Mat2;
            mac.AxisDirection = 5;
            mac.DefaultZeroCorner = SheetCorner.Origo;
            CamAPI.CreateSheet(Rect(0, 0, 1000, 500), 5, "S1");
            LinkListNode<Entity> node = CamAPI.CreatePart(Rect(10, 10, 100, 50), 1, "P1");
            var part = (EntityPart)node.Data;
            part.Part.OperationsAdd(new PrepPoint(part.Part.Part) { Pos = new Point2d(30, 20), Type = PointType.Drilling, Radius = 5 });
            PostProcessorLISP post = Process(drw, node,
                "(defun on-drilling () (write (strcat \"D\" (rts pd-X) \" \" (rts pd-Y))))\n");
            Assert.Equal(new[] { "D" + post.FormatDist(30) + " " + post.FormatDist(-40) }, post.Result.Where(l => l.StartsWith("D")));
        }

        /// <summary>
        /// An abrasive machine that pierces by part, its piercing pressure the cutting pressure:
        /// no piercing pass is made, so the cut pierces circular, for its card's 4 s (it took
        /// it as pierced before and started in the air, for 0 s).
        /// </summary>
        [Fact]
        public void WithNoPiercingPassTheCutPiercesItself()
        {
            Drawing drw = NewCamDrawing();
            Machine2 mac = CamAPI.Variables.Mac2;
            Material2 mat = CamAPI.Variables.Mat2;
            mac.Type = MachineType.AWJ;
            mac.PiercingByType = DrillMarkType.ByPart;
            mac.AWJDelayAfterPiercing = 0;
            mat.SelectedThickness.AvailableAWJ = true;
            mat.SelectedThickness.AWJPiercingPressureByMachine = true;
            mat.SelectedThickness.AWJCuttingPressureByMachine = true;
            mat.SelectedThickness.AWJCircularPiercing = 4;
            LinkListNode<Entity> node = SheetAndPartWithCut(PiercingType.Circular);
            PostProcessorLISP post = Process(drw, node,
                "(defun on-piercing () (write (strcat \"P\" (rts pd-cutoff-time))))\n");
            Assert.Equal(new[] { "P" + post.FormatDist(4) }, post.Result.Where(l => l.StartsWith("P")));
        }

        /// <summary>
        /// Piercing by sheet at its own pressure (1500 bar, cutting 4100): a cut that pierces
        /// itself (direct) is left out of the piercing pass, so it is lowered and lifted once, in
        /// its cut (the piercing pass cut it off and lifted it too, where it never was).
        /// </summary>
        [Fact]
        public void APiercingPassLeavesACutThatPiercesItselfDown()
        {
            Drawing drw = NewCamDrawing();
            Machine2 mac = CamAPI.Variables.Mac2;
            Material2 mat = CamAPI.Variables.Mat2;
            mac.Type = MachineType.AWJ;
            mac.PiercingByType = DrillMarkType.BySheet;
            mat.SelectedThickness.AvailableAWJ = true;
            mat.SelectedThickness.AWJPiercingPressureByMachine = false;
            mat.SelectedThickness.AWJPiercingPressure = 1500;
            LinkListNode<Entity> node = SheetAndPartWithCut(PiercingType.Direct);
            PostProcessorLISP post = Process(drw, node,
                "(defun do-tool-down () (write \"M3\"))\n(defun do-tool-up () (write \"M5\"))\n(defun do-lead-out () (write \"OFF\"))\n");
            Assert.Equal(new[] { "M5", "M3", "OFF", "M5" }, post.Result.Where(l => l == "M3" || l == "M5" || l == "OFF"));
        }

        [Fact]
        public void StepFactorOfAnUnlistedQualityIsTheMediumStepFactorBlendedBetweenTheCards()
        {
            NewCamDrawing();
            Material2 mat;
            Machine2 mac;
            Assert.True(CamAPI.GetMatMac(out mat, out mac));
            mac.Type = MachineType.AWJ;
            var q = new MaterialQuality { Name = "Q1" };
            var t10 = new MaterialThickness { Thickness = 10, MStepFactor = 0.2, AvailableQualities = new List<string> { "Q1" } };
            var t20 = new MaterialThickness { Thickness = 20, MStepFactor = 0.4, AvailableQualities = new List<string> { "Q1" } };
            mat.AvailableQualities = new List<MaterialQuality> { q };
            mat.AvailableThicknesses = new List<MaterialThickness> { t10, t20 };
            mat.SelectQuality("Q1");
            // 15 lies halfway between the cards: (0.2 + 0.4) / 2, not the outer corner dec factor 1.0.
            Assert.Equal(0.3, new FormulaMaterial(mat, mac).StepFactor(15, Quality.None), 9);
        }
    }
}
