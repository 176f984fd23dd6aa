using System;
using System.Collections.Generic;
using System.IO;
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
    /// CAM commands whose licence check refuses (TheCamLicenceChecksRefuseWithoutALicence), run
    /// from just behind the check: the command's own step that its Execute calls next, given the
    /// picks, keys and dialog answers a user would, on a drawing with a part or sheet made here.
    /// </summary>
    [Collection("Program")]
    public class CamBehindTests
    {
        const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

        /// <summary>The command made as the program makes it.</summary>
        static object Command(string name) => System.Activator.CreateInstance(typeof(MainForm).Assembly.GetType("Cam2d2." + name), true);

        static object Call(object o, string method, params object[] args) => o.GetType().GetMethod(method, Any).Invoke(o, args);

        static void Set(object o, string field, object value) => o.GetType().GetField(field, Any).SetValue(o, value);

        /// <summary>A pick with the cursor there (commands that read the cursor's place for the pick box).</summary>
        static Func<bool> PickAt(double x, double y)
        {
            Func<bool> pick = Pick(x, y);
            return () =>
            {
                Program.MainForm.MouseWorldPos = new Point2d(x, y);
                return pick();
            };
        }

        [Fact]
        public void HolesPutsAPointOperationAtTheCentreOfThePartsRoundHole()
        {
            // The hole picked (as the selection hands it over) goes to the point operations of its part.
            Drawing drw = NewCamDrawing();
            var outline = new Region2d();
            outline.Add(Rect(0, 0, 100, 100));
            outline.Add(Circle(50, 50, 10));
            var def = new PartDef(outline.NormalizeSplit()[0], "P1", 1, 0, 0);
            int hole = def.Geometry.FindIndex(p => p.ToPoly().Area < 1000);
            LinkListNode<Entity> node = drw.AddEntity(new EntityPart(def, Matrix2d.CreateTranslation(200, 0)));
            Call(Command("CommandHoles"), "PointConnected", new List<MultiObject> { new MultiObject(node, CuttingSource.Contour, hole) }, Quality.Medium);
            PrepPoint point = All<EntityPart>(drw).Single().Part.Operations.OfType<PrepPoint>().Single();
            Assert.Equal(50, point.Pos.x, 6);
            Assert.Equal(50, point.Pos.y, 6);
            Assert.Equal(10, point.Radius, 6);
            Assert.Equal(hole, point.Index);
        }

        [Fact]
        public void MarkingMarksThePickedContourOfThePart()
        {
            Drawing drw = NewCamDrawing();
            CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "P1");
            object cmd = Command("CommandMarking");
            Point2d cursor = Program.MainForm.MouseWorldPos;
            try { Run(new Behind(() => Call(cmd, "CutSingle", new Set<EntityPart>(), true, true, "", false)), PickAt(50, 0)); }
            finally { Program.MainForm.MouseWorldPos = cursor; }
            PrepMark mark = All<EntityPart>(drw).Single().Part.Operations.OfType<PrepMark>().Single();
            Assert.Equal(CuttingSource.Contour, mark.Source);
            Assert.Equal(0, mark.Index);
        }

        /// <summary>
        /// The microjoint command on a 100 x 50 part cut all round, with a joint 2 wide put where
        /// the pick (50, 0) is, as its single insert does.
        /// </summary>
        static object MicrojointAt50(Drawing drw)
        {
            var def = new PartDef(new Region2d(Rect(0, 0, 100, 50)), "P1", 1, 0, 0);
            var inst = new PartInstance(def);
            inst.OperationsAdd(new PrepCut(def, CuttingSource.Contour, 0, 0, 1, new Lead(), Compensation.Off, ""));
            CoreAPI.AddEntity(drw, new EntityPart(inst, new Matrix2d()));
            object cmd = Command("CommandMicrojoints");
            Set(cmd, "mac", CamAPI.Variables.Mac2);
            Set(cmd, "mat", CamAPI.Variables.Mat2);
            var joint = new Lead { Overcut = -2, Type = LeadType.Microjoint };
            Run(new Behind(() => Call(cmd, "PerformBridge", joint, false)), Pick(50, 0));
            return cmd;
        }

        [Fact]
        public void MicrojointsSplitsTheCutAtThePickLeavingTheJointUncut()
        {
            Drawing drw = NewCamDrawing();
            MicrojointAt50(drw);
            List<PrepCut> cuts = All<EntityPart>(drw).Single().Part.Operations.OfType<PrepCut>().ToList();
            Assert.Equal(2, cuts.Count);
            Poly2d i, o;
            Assert.Equal(298, cuts.Sum(c => c.Cutting(out i, out o).ToPoly().Length), 6);
        }

        [Fact]
        public void MicrojointsRemoveJoinsTheCutsAtThePickedJointAgain()
        {
            // The dialog's Remove: the joint's line picked, then Enter; the lines shown go again. The line
            // runs between the leads' ends, (48, -4) to (50, -4): a pick at the edge (50, 0) reached it only
            // while the view was small enough for the pick box (6 pixels each way) to reach 4 below.
            Drawing drw = NewCamDrawing();
            object cmd = MicrojointAt50(drw);
            Run(new Behind(() => Call(cmd, "Remove")), Pick(49, -4), Key(Keys.Enter));
            PrepCut cut = All<EntityPart>(drw).Single().Part.Operations.OfType<PrepCut>().Single();
            Poly2d i, o;
            Assert.Equal(300, cut.Cutting(out i, out o).ToPoly().Length, 6);
            Assert.Single(drw.ModelSpace.Data.Entities);
        }

        [Fact]
        public void MicrojointDialogShowsItsValuesAndHandsOnTheRepeatedInsert()
        {
            NewCamDrawing();
            ProgramFixture.FreshSettings(CamAPI.Variables.Mac2.Type.ToString()); // its settings' group
            using (var form = new MicroJointForm())
            {
                string width = null;
                Run(new Behind(() => form.ShowDialog()), Dialog<MicroJointForm>(f =>
                {
                    width = Get<TextBox>(Get<UniEdit>(f, "Width"), "textBox1").Text;
                    Get<RadioButton>(f, "radioButton1").Checked = true; // speed-up
                    Get<UniEdit>(f, "uniEdit2").Value = 4;
                    Click(f, "button4_Click");
                }));
                // The width field shows its 3 mm (a field of fixed decimals showed "0.2", its format).
                Assert.Equal("3.00", width);
                Assert.True(form.insert && form.multiinsert && form.Speedup);
                Assert.Equal(3, form.SpeedupWidth);
                Assert.Equal(100, form.MultiDist);
                Assert.Equal(4, form.MultiMaxQty);
            }
        }

        [Fact]
        public void ManualRapidMovesThroughThePicksOnTheCopyOfThePickedVoidPart()
        {
            // The void part picked (the command's copy of it takes its place), then Rapid.
            Drawing drw = NewCamDrawing();
            LinkListNode<Entity> node = CamAPI.CreatePart(Rect(200, 200, 10, 10), 1, "V");
            ((EntityPart)node.Data).Part.Part.VoidPart = true;
            Entity picked = node.Data;
            object cmd = Command("CommandManual");
            Set(cmd, "CurrentPart", Call(cmd, "FullCopyPart", node));
            Set(cmd, "OldPartEnt", node);
            Run(new Behind(() => Call(cmd, "DoRapid")), Pick(10, 0), Pick(20, 5));
            EntityPart part = All<EntityPart>(drw).Single();
            PrepRapid rapid = part.Part.Operations.OfType<PrepRapid>().Single();
            Assert.Equal(2, rapid.Points.NodeCount);
            var end = new Point2d(rapid.Points.End);
            end.Transform(part.Matrix);
            Assert.Equal(20, end.x, 6);
            Assert.Equal(5, end.y, 6);
            Assert.NotSame(picked, part);
        }

        [Fact]
        public void ManualStartLineAndNextAlongTheArcMakeOneCutWithItsLead()
        {
            // A new toolpath (Enter), zero point 0,0; Start: its window as it opens (the tool on
            // the right), the lead to 10,0; Line to 50,0; Next: the drawn arc from 50,0 round to
            // 70,20; Done. The start window threw building its empty image list, so no cut began.
            Drawing drw = NewCamDrawing();
            ProgramFixture.FreshSettings();
            CoreAPI.AddEntity(drw, new EntityArc(new Arc2d(new Point2d(50, 0), new Point2d(70, 20), Math.Tan(Math.PI / 8))));
            Run(PastCheck("Cam2d2.CommandManual"), Key(Keys.Enter), Pick(0, 0), Pressed<ManualForm>("StartBtn_Click"), Dialog<ManualStartForm>(f => { }), Pick(10, 0),
                Pressed<ManualForm>("LineBtn_Click"), Pick(50, 0), Key(Keys.Escape), Pressed<ManualForm>("NextBtn_Click"), Pressed<ManualForm>("DoneBtn_Click"));
            EntityPart part = All<EntityPart>(drw).Single();
            PrepCut cut = part.Part.Operations.OfType<PrepCut>().Single();
            PartPoly path = part.Part.Part.Geometry[cut.Index];
            Assert.Equal("10,0 50,0 70,20", string.Join(" ", Enumerable.Range(0, path.NodeCount).Select(i => Math.Round(path[i].x, 6) + "," + Math.Round(path[i].y, 6))));
            Assert.Equal(Math.Tan(Math.PI / 8), path[1].Bulge, 6);
            Assert.Equal(10, cut.Lead.InLength, 6);
            Assert.Equal(Compensation.ToolOnRight, cut.Compensation);
        }

        [Fact]
        public void ManualEndsWhenThePickOfTheToolpathIsCancelled()
        {
            // Escape at the pick of the toolpath (or Enter for a new one): the command ends, no
            // window for cutting with no part (its Rapid threw on the missing part).
            Drawing drw = NewCamDrawing();
            ProgramFixture.FreshSettings();
            Run(PastCheck("Cam2d2.CommandManual"), Key(Keys.Escape), Pressed<ManualForm>("RapidBtn_Click"), Pick(10, 0));
            Assert.Empty(All<EntityPart>(drw));
        }

        [Fact]
        public void CutBevelCutsThePartOnceRoundWithItsTopBevel()
        {
            // The 100 x 50 part, 10 thick, bevelled 30 degrees through the whole top (V), picked;
            // in the bevel window Cut: from 50,0 once round (Enter), forward (toward 100,25), the
            // lead in and out picked at 50,-5. The window threw reading its empty image list, and
            // the cut once round then threw on the zero-length piece between its two equal breaks.
            NewCamDrawing();
            ProgramFixture.FreshSettings();
            CamAPI.Variables.Mat2.SelectedThickness.Thickness = 10;
            LinkListNode<Entity> node = CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "P1");
            foreach (PartPoint p in ((EntityPart)node.Data).Part.Part.Geometry[0]) p.Chamfer = new ChamferInfo { AngleTop = Math.PI / 6, HeightTop = 10 };
            Func<bool> cut = () =>
            {
                CutBevelForm2 form = Application.OpenForms.OfType<CutBevelForm2>().FirstOrDefault(f => f.Visible);
                if (form != null) Click(form, "button5_Click");
                return form != null;
            };
            // The window keeps its settings under hidden (empty) ids, the one slot the command then
            // reads its lead settings of other types from: the slot is cleared before the last pick.
            Func<bool> leadOut = Pick(50, -5);
            Run(PastCheck("Cam2d2.CommandCutBevel2OLD"), Pick(50, 0), Later(cut), Pick(50, 0), Key(Keys.Enter), Pick(100, 25), Pick(50, -5),
                () => { ProgramFixture.FreshSettings(); return leadOut(); });
            PrepCut op = All<EntityPart>(CoreAPI.CurrentDrawing).Single().Part.Operations.OfType<PrepCut>().Single();
            Assert.Equal(1, op.ParametricLength, 6);
            Assert.All(op.bevelinfo, b => Assert.Equal(BevelEnum.Top, b.Second));
            // On top the cut runs the bevel's width (10 tan 30) inside the outline, from above 50,0,
            // its lead straight down from there.
            Poly2d lin, lout;
            Poly2d top = op.Cutting(out lin, out lout).ToPoly();
            double inset = 10 * Math.Tan(Math.PI / 6);
            Assert.Equal(50, top.Start.x, 6);
            Assert.Equal(inset, top.Start.y, 6);
            Assert.Equal(100 - 2 * inset, top.Extents.Width, 6);
            Assert.Equal(50, lin.Start.x, 6);
        }

        [Fact]
        public void IcamCalibrateKeepsThePickedPointOfEachGridPoint()
        {
            NewCamDrawing();
            object cmd = Command("CommandICAMCalibrate");
            using (var icf = new ICAMCalibrateForm())
            {
                // The fields filled as a user would, then what its Pick points button does.
                ((TextBox)icf.GetType().GetField("tbID", Any).GetValue(icf)).Text = "cambehindtests";
                ((NumericUpDown)icf.GetType().GetField("nuX", Any).GetValue(icf)).Value = 2;
                ((NumericUpDown)icf.GetType().GetField("nuY", Any).GetValue(icf)).Value = 2;
                Call(icf, "Apply");
                Run(new Behind(() => Call(cmd, "PickPoints", icf)), Pick(1, 2), Pick(101, 3), Pick(2, 98), Pick(100, 100));
                global::CaldeRo.CameraCalibration c = icf.CurrentCalibration;
                string file = CommandICAMCalibrate.SuggestedCalibrationFileName(c);
                try
                {
                    Assert.True(c.HaveValidPoints);
                    Assert.Equal(new System.Drawing.PointF(400, 0), c.WorldPoints[1, 0]);
                    Assert.Equal(new System.Drawing.PointF(101, 3), c.MappedPoints[1, 0]);
                    Assert.Equal(new System.Drawing.PointF(100, 100), c.MappedPoints[1, 1]);
                    Assert.True(global::CaldeRo.CameraCalibration.Load(file).HaveValidPoints);
                }
                finally { File.Delete(file); }
            }
        }

        [Fact]
        public void HistoryListsThePartLockedOnTheSheet()
        {
            NewCamDrawing();
            var sheet = (EntitySheet)CamAPI.CreateSheet(Rect(0, 0, 300, 200), 0, "S1").Data;
            CamAPI.CreatePart(Rect(50, 50, 100, 50), 1, "P1");
            EntitySheet locked = CommandLockSheet.Lock(sheet, true);
            ListView list = null;
            Run(new Behind(() => ((CommandHistory)Command("CommandHistory")).Apply(new List<EntitySheet> { locked })),
                Dialog<HistoryForm>(f => list = f.Controls.OfType<ListView>().Single()));
            Assert.Equal("P1", list.Items.Cast<ListViewItem>().Single().SubItems[3].Text);
        }

        [Fact]
        public void DefineBevelUniformKeepsTheOutlineOnTopAndGrowsTheBottomByTheBevel()
        {
            NewCamDrawing();
            CamAPI.Variables.Mat2.SelectedThickness.Thickness = 10;
            LinkListNode<Entity> node = CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "P1");
            // The outline picked, then its start point; 30 degrees (45 the machine's most).
            Run(new Behind(() => Call(Command("CommandDefineBevel"), "AddUniformBevel", node, 30.0, 45.0)), Pick(50, 0), Key(Keys.Enter), Pick(0, 0));
            PartDef def = ((EntityPart)node.Data).Part.Part;
            Assert.Single(def.Advanced);
            Extents2d top = def.Geometry[0].ToPoly().Extents, bottom = def.OtherObjects.Single().ToPoly().Extents;
            Assert.Equal(100, top.Width, 6);
            Assert.Equal(50, top.Height, 6);
            // Each side 10 * tan(30 degrees) out.
            Assert.Equal(100 + 20 * Math.Tan(Math.PI / 6), bottom.Width, 4);
            Assert.Equal(50 + 20 * Math.Tan(Math.PI / 6), bottom.Height, 4);
        }

        /// <summary>
        /// That uniform bevel (30 degrees, 45 the most) cut as the part's advanced bevel: each top
        /// corner is joined to its bottom corner, so the tool leans 30 degrees along the edges and
        /// atan(sqrt(2) tan 30) = 39.23 at the corners (the closing offset piece lost its edge tag,
        /// two corners went unpaired and the tool swept to 47.2 degrees, past the most).
        /// </summary>
        [Fact]
        public void DefineBevelUniformLeansTheToolNoMoreThanItsCornersNeed()
        {
            NewCamDrawing();
            CamAPI.Variables.Mat2.SelectedThickness.Thickness = 10;
            LinkListNode<Entity> node = CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "P1");
            Run(new Behind(() => Call(Command("CommandDefineBevel"), "AddUniformBevel", node, 30.0, 45.0)), Pick(50, 0), Key(Keys.Enter), Pick(0, 0));
            PartDef def = ((EntityPart)node.Data).Part.Part;
            PartPoly cut = def.Advanced.Single().Calculate(def.Geometry[0], def.OtherObjects[0], 10, 0.011);
            Assert.Equal(Math.Atan(Math.Sqrt(2) * Math.Tan(Math.PI / 6)) * 180 / Math.PI, cut.Cast<PartPoint>().Max(n => n.ToolDir.Angle(new Vector3d(0, 0, -1))) * 180 / Math.PI, 2);
        }

        [Fact]
        public void DefineBevelOffersTheTwoSidesOfAClosedOutlineBetweenItsPoints()
        {
            NewCamDrawing();
            object cmd = Command("CommandDefineBevel");
            // From (100, 25) to (0, 25) round the 100 x 50 outline: over the top, or under the bottom.
            foreach (var side in new[] { (y: 50.0, forward: true), (y: 0.0, forward: false) })
            {
                var args = new object[] { Rect(0, 0, 100, 50), new Point2d(100, 25), new Point2d(0, 25), null, null, null, null, null };
                object chosen = null;
                Run(new Behind(() => chosen = Call(cmd, "SelectSide", args)), Pick(50, side.y));
                Assert.Equal(true, chosen);
                Assert.Equal(side.forward, args[3]);
            }
        }

        [Fact]
        public void InlayFindsTheTwoEqualPiecesTheLineCutsTheSquareInto()
        {
            object cmd = Command("CommandInlay");
            var segs = new List<Arc2d>();
            foreach (Arc2d a in Rect(0, 0, 100, 100)) segs.Add(a);
            segs.Add(new Arc2d(new Point2d(50, 0), new Point2d(50, 100), 0));
            var faces = (List<Poly2d>)Call(cmd, "FindFaces", segs);
            var parts = (List<Region2d>)Call(cmd, "ExtractParts", faces);
            var similar = (System.Collections.IList)Call(cmd, "FindSimilarParts", parts);
            Assert.Equal(2, parts.Count);
            Assert.All(parts, p => Assert.Equal(5000, p.Area, 6));
            Assert.Equal(2, ((InlayPart)similar.Cast<object>().Single()).ids.Count);
        }

        [Fact]
        public void InlayTakesTheTwoSideTrianglesAsOnePieceOneOfThemMirrored()
        {
            // Lines from the top middle to the bottom corners: a middle triangle and two right
            // triangles that are mirror images (matched only if a piece's start may lie anywhere on
            // the other's outline).
            object cmd = Command("CommandInlay");
            var segs = new List<Arc2d>();
            foreach (Arc2d a in Rect(0, 0, 100, 100)) segs.Add(a);
            segs.Add(new Arc2d(new Point2d(50, 100), new Point2d(0, 0), 0));
            segs.Add(new Arc2d(new Point2d(50, 100), new Point2d(100, 0), 0));
            var parts = (List<Region2d>)Call(cmd, "ExtractParts", Call(cmd, "FindFaces", segs));
            InlayPart sides = ((System.Collections.IList)Call(cmd, "FindSimilarParts", parts)).Cast<InlayPart>().Single(p => p.ids.Count > 1);
            Assert.Equal(2500, parts[sides.ids[0]].Area, 6);
            Assert.Equal(new[] { false, true }, sides.mirrored);
        }
            /// <summary>Once the form of type T is open and has run its Shown handler (ready says so): filled, then closed with OK.</summary>
        static Func<bool> Shown<T>(Func<T, bool> ready, Action<T> fill) where T : Form => () =>
        {
            T form = Application.OpenForms.OfType<T>().FirstOrDefault();
            if (form == null || !ready(form)) return false;
            fill(form);
            form.DialogResult = DialogResult.OK;
            return true;
        };

        [Fact]
        public void CuttingParametersOkPutsTheEditedSetOnTheMachine()
        {
            NewCamDrawing();
            Machine2 mac = CamAPI.Variables.Mac2;
            Run(new Behind(() => { using (var f = new CuttingParametersForm(mac, CamAPI.Variables.Mat2)) f.ShowDialog(); }),
                Shown<CuttingParametersForm>(f => Get<object>(f, "cutpars") != null, f =>
                {
                    Get<UniEdit>(f, "WaterPressure").Value = 3000;
                    Call(f, "WaterPressure_Validated", null, EventArgs.Empty);
                    Call(f, "button1_Click", null, EventArgs.Empty);
                }));
            Assert.Equal(3000, mac.CutPars.Single().WaterPressure, 6);
        }

        [Fact]
        public void MethodOkPutsTheEditedStandOffOnTheMachine()
        {
            NewCamDrawing();
            Machine2 mac = CamAPI.Variables.Mac2;
            // Its page is kept under a hidden (empty) id, the slot other settings share: it
            // starts and leaves that slot empty.
            ProgramFixture.FreshSettings();
            try
            {
                Run(new Behind(() => { using (var f = new MethodForm(mac)) f.ShowDialog(); }),
                    Shown<MethodForm>(f => Get<object>(f, "pages") != null, f =>
                    {
                        Get<UniEdit>(f, "ZAxisStandOff").Value = 7;
                        Call(f, "button1_Click", null, EventArgs.Empty);
                    }));
            }
            finally { ProgramFixture.FreshSettings(); }
            Assert.Equal(7, mac.ZStandOff, 6);
        }

        [Fact]
        public void SheetReportListsTheMaterialModelsAndFiltersThemByMaterialAndThickness()
        {
            // The models of the shared Model.MM folder but its recipe database, then those with
            // "steel" and "10" in their name.
            NewCamDrawing();
            string models = Directory.CreateDirectory(CoreAPI.PathShared + "Model.MM").FullName;
            foreach (string name in new[] { "STEEL 10", "STEEL 2", "ALU 10", "RECIPE" })
                File.WriteAllText(Path.Combine(models, name + ".txt"), "");
            string listed = null, filtered = null;
            try
            {
                Run(new Behind(() => { using (var f = new SheetReportForm()) f.ShowDialog(); }),
                    Shown<SheetReportForm>(f => Get<ListView>(f, "listView1").Items.Count > 0, f =>
                    {
                        ListView list = Get<ListView>(f, "listView1");
                        listed = string.Join("|", list.Items.Cast<ListViewItem>().Select(i => i.Text));
                        Get<TextBox>(f, "Material").Text = "steel";
                        Get<TextBox>(f, "Thickness").Text = "10";
                        Call(f, "button1_Click", null, EventArgs.Empty);
                        filtered = string.Join("|", list.Items.Cast<ListViewItem>().Select(i => i.Text));
                    }));
            }
            finally { Directory.Delete(models, true); }
            Assert.Equal("ALU 10|STEEL 10|STEEL 2", listed);
            Assert.Equal("STEEL 10", filtered);
        }
    }
}
