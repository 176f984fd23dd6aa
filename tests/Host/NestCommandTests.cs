using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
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
    /// The nesting commands as the program runs them, their input given by InputDriver. A command
    /// behind a licence check is run from just behind it (Behind: what its Execute does after a
    /// passed check). A search that runs until Escape is ended by holding Escape on the X display
    /// (CoreAPI.IsEscapeDown asks it) once the search has put a result in the drawing.
    /// </summary>
    [Collection("Program")]
    public class NestCommandTests
    {
        static object Command(string type) => System.Activator.CreateInstance(typeof(MainForm).Assembly.GetType(type), true);

        static object Invoke(object target, string name, params object[] args) =>
            target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).Invoke(target, args);

        static object Field(object target, string name) =>
            target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(target);

        /// <summary>Once no input waits and done() holds: Escape held down (let go after Run).</summary>
        static Func<bool> EscapeWhen(Func<bool> done) => () =>
        {
            EventSink sink = Program.MainForm.ActiveEventSink;
            if (sink != null && sink.GetType().Name != "InputRoot" || !done()) return false;
            Xdo("keydown Escape");
            return true;
        };

        // Picks and keys only for an input that waits for them (not one that has its answer and
        // is about to end); Done once no input waits.
        static bool Fresh()
        {
            EventSink sink = Program.MainForm.ActiveEventSink;
            return sink != null && sink.GetType().Name != "InputRoot" && sink.InputResult == InputResult.None;
        }

        static Func<bool> P(double x, double y) { Func<bool> pick = Pick(x, y); return () => Fresh() && pick(); }

        static Func<bool> K(Keys key) { Func<bool> k = Key(key); return () => Fresh() && k(); }

        static Func<bool> Done() => () =>
        {
            EventSink sink = Program.MainForm.ActiveEventSink;
            return sink == null || sink.GetType().Name == "InputRoot";
        };

        /// <summary>Once a form of the named type is open: fill is given it.</summary>
        static Func<bool> Window(string type, Action<Form> fill) => () =>
        {
            Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().FullName == type && f.Visible);
            if (form == null) return false;
            fill(form);
            return true;
        };

        static void RunSearch(IUserCommand cmd, params Func<bool>[] steps)
        {
            try { Run(cmd, steps); }
            finally { Xdo("keyup Escape"); }
        }

        static List<T> Added<T>(Drawing drw, ICollection<Entity> before) where T : Entity =>
            drw.ModelSpace.Data.Entities.OfType<T>().Where(e => !before.Contains(e)).ToList();

        static void AssertOnSheetWithoutOverlap(List<Extents2d> boxes, Extents2d sheet)
        {
            const double tol = 1e-6;
            for (int i = 0; i < boxes.Count; i++)
            {
                Extents2d b = boxes[i];
                Assert.True(b.Left >= sheet.Left - tol && b.Bottom >= sheet.Bottom - tol && b.Right <= sheet.Right + tol && b.Top <= sheet.Top + tol,
                    $"({b.Left}, {b.Bottom}, {b.Right}, {b.Top}) off the sheet");
                for (int j = 0; j < i; j++)
                {
                    Extents2d o = boxes[j];
                    Assert.False(b.Left < o.Right - tol && o.Left < b.Right - tol && b.Bottom < o.Top - tol && o.Bottom < b.Top - tol);
                }
            }
        }

        // Auto colour parts: the selected parts' definitions each get their own colour.
        [Fact]
        public void AutoColorPartsGivesEachPartDefinitionItsColour()
        {
            NewCamDrawing();
            var a = CamAPI.CreatePart(Rect(0, 0, 30, 20), 1, "A");
            var b = CamAPI.CreatePart(Rect(50, 0, 30, 20), 1, "B");
            a.Data.Selected = b.Data.Selected = true;
            Run((IUserCommand)Command("NestCNSMelbelia.CommandAutoColorParts"));
            Color? ca = ((EntityPart)a.Data).Part.Part.PartColor, cb = ((EntityPart)b.Data).Part.Part.PartColor;
            Assert.True(CoreAPI.SystemVariables.ColoredParts);
            Assert.NotNull(ca);
            Assert.NotEqual(ca, cb);
        }

        // Circle multi nest: the circles picked one by one and the sheet picked after them; the
        // search puts the circles on the sheet's box, apart, until Escape.
        [Fact]
        public void CircleMultiNestPutsThePickedCirclesOnTheSheet()
        {
            Drawing drw = NewCamDrawing();
            var before = new List<Entity>();
            // The circles inside the drawing's limits, which a new drawing's view always shows (at -250 they
            // fell off the view once the bottom row was laid out, and their picks found nothing).
            for (int i = 0; i < 5; i++)
                before.Add(CadAPI.AddCircle(new Circle2d(120 + 20 * i, 150, 8), 1).Data);
            before.Add(CadAPI.AddPoly(Rect(0, 0, 100, 60), 1).Data);
            RunSearch((IUserCommand)Command("DALVEREX.Nest.CommandCircleMultiNest"),
                P(128, 150), P(148, 150), P(168, 150), P(188, 150), P(208, 150), K(Keys.Enter), P(50, 0),
                EscapeWhen(() => Added<EntityCircle>(drw, before).Count > 0));
            List<Circle2d> placed = Added<EntityCircle>(drw, before).Select(c => c.Circle).ToList();
            Assert.Equal(5, placed.Count);
            for (int i = 0; i < placed.Count; i++)
            {
                Assert.True(new Extents2d(-1e-6, -1e-6, 100 + 1e-6, 60 + 1e-6).Contains(placed[i].Extents));
                for (int j = 0; j < i; j++)
                    Assert.True(placed[i].Center.Distance(placed[j].Center) >= 16 - 1e-6);
            }
        }

        // Single nest (CommandSingle, a rectangular part, after its dialog's OK): copies of the
        // part fill the box dragged from the corner to the pick.
        [Fact]
        public void SingleNestFillsThePickedBoxWithCopies()
        {
            Drawing drw = NewCamDrawing();
            var part = CamAPI.CreatePart(Rect(-500, -500, 30, 20), 1, "P");
            object cmd = Command("DALVEREX.Nest.CommandSingle");
            Run(new Behind(() => Invoke(cmd, "DynamicRectangleNest", part.Data.Extents.ToPoly(), 0.0, new List<LinkListNode<Entity>> { part }, 0.0, new Point2d(0, 0), true)),
                P(100, 50), Done());
            List<Extents2d> placed = Added<EntityPart>(drw, new[] { part.Data }).Select(e => e.Extents).ToList();
            Assert.True(placed.Count >= 6, placed.Count.ToString());
            AssertOnSheetWithoutOverlap(placed, new Extents2d(0, 0, 100, 50));
        }

        // 1D nest (Command1DNest after its licence check): the nest window lists the bars the
        // pieces are cut from, longest piece first into the first bar it fits.
        [Fact]
        public void OneDNestListsTheBarsThePiecesAreCutFrom()
        {
            NewCamDrawing();
            var bars = new List<string>();
            Run(new Behind(() =>
            {
                Nest1DForm nest = new Nest1DForm();
                SystemEvents.OnRedrawWorld += nest.Redraw;
                new InputNonModalDialog(nest).Activate();
            }), Dialog<Nest1DForm>(f =>
            {
                var pieces = (DataGridView)Field(f, "pieces");
                pieces.Rows.Add("4000", "1");
                pieces.Rows.Add("2500", "2");
                pieces.Rows.Add("1500", "1");
                Invoke(f, "Nest");
                bars.AddRange(((ListBox)Field(f, "result")).Items.Cast<string>());
                f.Close();
            }));
            Assert.Equal(2, bars.Count);
            Assert.StartsWith("1: 4000", bars[0]);
            Assert.Contains("1500", bars[0]);
        }
    
        // Squeaky wheel (after its licence check, the parts and the sheet picked): the parts'
        // boxes, most penalised first, laid on the sheet again and again until Escape; the best
        // layout is drawn.
        [Fact]
        public void SqueakyWheelDrawsTheBestLayoutOnTheSheet()
        {
            Drawing drw = NewCamDrawing();
            object cmd = Command("DALVEREX.Nest.CommandSqueakyWheel");
            Type swrect = cmd.GetType().GetNestedType("SWRect", BindingFlags.NonPublic);
            var rects = (System.Collections.IList)System.Activator.CreateInstance(typeof(List<>).MakeGenericType(swrect));
            foreach (double w in new[] { 60.0, 40, 40, 30, 30, 20 })
                rects.Add(System.Activator.CreateInstance(swrect, w, 20.0, true));
            var before = drw.ModelSpace.Data.Entities.ToList();
            RunSearch(new Behind(() => Invoke(cmd, "ActionSpaceNest", rects, new Extents2d(0, 0, 100, 80))),
                EscapeWhen(() => Added<EntityPoly>(drw, before).Count > 0));
            List<Extents2d> placed = Added<EntityPoly>(drw, before).Select(e => e.Extents).ToList();
            Assert.Equal(6, placed.Count);
            AssertOnSheetWithoutOverlap(placed, new Extents2d(0, 0, 100, 80));
        }

        // Strip nest (CommandStripNest.GNest after its licence check): the sheet picked, the
        // selected outlines' boxes cut from it by guillotine cuts until Escape; the best yield is
        // drawn.
        [Fact]
        public void StripNestCutsTheOutlinesBoxesFromThePickedSheet()
        {
            Drawing drw = NewCamDrawing();
            CamAPI.CreateSheet(Rect(0, 0, 100, 50), 0, "S");
            foreach (double x in new[] { -300.0, -250, -200 })
                CadAPI.AddPoly(Rect(x, 0, 40, 20), 1).Data.Selected = true;
            var before = drw.ModelSpace.Data.Entities.ToList();
            object cmd = Command("DALVEREX.Nest.CommandStripNest");
            RunSearch(new Behind(() => Invoke(cmd, "GNest")), P(50, 0),
                EscapeWhen(() => Added<EntityPoly>(drw, before).Count > 0));
            List<Extents2d> placed = Added<EntityPoly>(drw, before).Select(e => e.Extents).ToList();
            Assert.Equal(3, placed.Count);
            AssertOnSheetWithoutOverlap(placed, new Extents2d(0, 0, 100, 50));
        }

        // Strip nest with its sheet pick cancelled (Escape): the command ends, nothing added (the
        // empty pick was read as the sheet and threw).
        [Fact]
        public void StripNestEndsWhenTheSheetPickIsCancelled()
        {
            Drawing drw = NewCamDrawing();
            int count = drw.ModelSpace.Data.Entities.Count();
            object cmd = Command("DALVEREX.Nest.CommandStripNest");
            Run(new Behind(() => Invoke(cmd, "GNest")), K(Keys.Escape));
            Assert.Equal(count, drw.ModelSpace.Data.Entities.Count());
        }

        // Rectangle nest OLD (after its licence check, the parts, distance and corner given): the
        // parts' boxes stacked in the region dragged from the corner (TowerNest); the copies are
        // put where it says.
        [Fact]
        public void RectangleNestOldStacksTheBoxesInTheDraggedRegion()
        {
            var tn = new TowerNest();
            tn.Add(new Extents2d(0, 0, 30, 20), true, 0, 0, 4);
            tn.Add(new Extents2d(0, 0, 50, 20), true, 0, 1, 1);
            List<TowerRectangle> res = tn.Nest(new Extents2d(0, 0, 100, 50));
            Assert.Equal(5, res.Count);
            AssertOnSheetWithoutOverlap(res.Select(t => new Extents2d(t.Pos.X, t.Pos.Y, t.Pos.X + t.Width, t.Pos.Y + t.Height)).ToList(), new Extents2d(0, 0, 100, 50));
        }

        // Auto nest R11 (after its licence check, parts and sheet picked): the nest window's Nest
        // puts copies of the parts on the sheet; its Close ends the command.
        [Fact]
        public void AutoNestR11PutsCopiesOfThePartsOnTheSheet()
        {
            Drawing drw = NewCamDrawing();
            var part = CamAPI.CreatePart(Rect(-500, -500, 30, 20), 4, "P");
            var sheet = CamAPI.CreateSheet(Rect(0, 0, 100, 50), 0, "S");
            Run(new Behind(() =>
            {
                using (NestR11Form dialog = new NestR11Form())
                {
                    dialog.AddSheet(sheet.Data as EntitySheet);
                    dialog.AddPart(CamAPI.CountPartsOnSheets(), part);
                    InputNonModalDialog dlg = new InputNonModalDialog(dialog);
                    while (dlg.Activate() == InputResult.OK && dialog.Action >= 0) { }
                }
            }), Dialog<NestR11Form>(f =>
            {
                ((TextBox)Field(f, "distance")).Text = "0";
                Invoke(f, "RunNest");
                f.Close();
            }));
            List<Extents2d> placed = Added<EntityPart>(drw, new[] { part.Data }).Select(e => e.Extents).ToList();
            Assert.Equal(4, placed.Count);
            AssertOnSheetWithoutOverlap(placed, sheet.Data.Extents);
        }

        // CNS renest (CommandMelbelia2): the parts lying on the picked sheet go to the CNS nest
        // window; a part off the sheet does not. (The window's buttons all answer with the same
        // empty text, so its nest run is not reached from here.)
        [Fact]
        public void Melbelia2HandsThePartsOnThePickedSheetToTheNestWindow()
        {
            NewCamDrawing();
            CamAPI.CreateSheet(Rect(0, 0, 100, 50), 0, "S");
            var on1 = CamAPI.CreatePart(Rect(10, 10, 30, 20), 1, "A");
            var on2 = CamAPI.CreatePart(Rect(50, 10, 30, 20), 1, "B");
            var off = CamAPI.CreatePart(Rect(200, 10, 30, 20), 1, "C");
            on1.Data.Selected = true;
            int found = -1;
            Run((IUserCommand)Command("NestCNSMelbelia.CommandMelbelia2"), P(50, 0), Window("NestCNSMelbelia.NestingForm", f =>
            {
                found = ((System.Collections.ICollection)Field(f, "dictparts")).Count;
                f.DialogResult = DialogResult.Cancel; // its Close button

            }));
            Assert.Equal(2, found);
        }

        // CNS nest (CommandMelbelia) on a selected part: it asks for the sheets and opens the nest
        // window on them (the part with its quantity, the sheet).
        [Fact]
        public void CnsNestOpensTheNestWindowOnTheSelectedPartAndThePickedSheet()
        {
            NewCamDrawing();
            CamAPI.CreateSheet(Rect(0, 0, 100, 50), 0, "S");
            CamAPI.CreatePart(Rect(150, 0, 30, 20), 5, "P").Data.Selected = true;
            CamAPI.CreatePart(Rect(200, 0, 10, 10), 2, "Q");
            string parts = null;
            int sheets = 0;
            Run((IUserCommand)Command("NestCNSMelbelia.CommandMelbelia"), P(50, 0), K(Keys.Enter), Window("NestCNSMelbelia.NestingForm", f =>
            {
                parts = string.Join(",", ((System.Collections.IDictionary)Field(f, "dictparts")).Values.Cast<NestCNSMelbelia.PartProperties>().Select(p => p.pdef.Name + p.Quantity));
                sheets = ((System.Collections.ICollection)Field(f, "Sheets")).Count;
                f.DialogResult = DialogResult.Cancel; // its Close button
            }));
            Assert.Equal("P5", parts);
            Assert.Equal(1, sheets);
        }

        // The CNS nest's result view (InputNestResult, as the nest window's Perform nest opens it;
        // from just behind that answer, which the window's loop cannot tell from the others by its
        // empty text): the result form nests when shown, and its OK puts the nest in the drawing.
        [Fact]
        public void CnsNestResultViewPutsTheNestInTheDrawingOnItsOK()
        {
            Drawing drw = NewCamDrawing();
            var part = CamAPI.CreatePart(Rect(150, 0, 30, 20), 5, "P");
            var sheet = CamAPI.CreateSheet(Rect(0, 0, 100, 50), 0, "S");
            Assembly asm = typeof(MainForm).Assembly;
            var none = new List<LinkListNode<Entity>>();
            object frm = System.Activator.CreateInstance(asm.GetType("NestCNSMelbelia.NestingForm"), new List<LinkListNode<Entity>> { part }, new List<LinkListNode<Entity>> { sheet }, none, false, false, false);
            Invoke(frm, "Respond", LTF.PerformNest);
            var res = (Form)System.Activator.CreateInstance(asm.GetType("NestCNSMelbelia.ResultForm"), Field(frm, "order"), Field(frm, "dictparts"), Field(frm, "dictsheets"), Field(frm, "Settings"), false);
            var view = (EventSink)System.Activator.CreateInstance(asm.GetType("NestCNSMelbelia.InputNestResult"), res);
            InputResult result = InputResult.None;
            Run(new Behind(() => result = view.Activate()), () =>
            {
                Button ok = res.Controls.OfType<Button>().FirstOrDefault(b => b.Enabled && b.DialogResult == DialogResult.None);
                if (!res.Visible || ok == null) return false;
                ok.PerformClick();
                return true;
            });
            Assert.Equal(InputResult.OK, result);
            List<Extents2d> placed = Added<EntityPart>(drw, new[] { part.Data }).Select(e => e.Extents).ToList();
            Assert.Equal(5, placed.Count);
            AssertOnSheetWithoutOverlap(placed, sheet.Data.Extents);
        }

        // A CNS assembly group of one 60 x 20 part whose rotations are the user's 90, on a 30 x 100
        // sheet: the group's copy of the part is nested turned 90 (the copy lost the user's
        // rotations, kept the default 0 and nothing fitted).
        [Fact]
        public void CnsAssemblyGroupNestsItsPartAtTheUsersRotation()
        {
            NewCamDrawing();
            var pp = new NestCNSMelbelia.PartProperties(CamAPI.CreatePart(Rect(0, 0, 60, 20), 1, "P"), 1, Color.Red);
            pp.RotationStep = NestCNSMelbelia.RotSteps.RUser;
            pp.UserRotation = "90";
            var group = new NestCNSMelbelia.GroupAssembly("G", 1, Color.Red);
            group.Parts.Add(new Pair<NestCNSMelbelia.PartProperties, int>(pp, 1));
            CNS.Order order = CNS.NewLaunchingOrder();
            CNS.AddNonRectangularSheet(order, 1, new[] { 0.0, 30, 30, 0, 0 }.Zip(new[] { 0.0, 0, 100, 100, 0 }, (x, y) => new CNS.Element { x = x, y = y }).ToArray());
            Invoke(group, "AddGroupToOrder", order, false, NestCNSMelbelia.MirrorPartEnum.No, new Dictionary<CNS.Part, NestCNSMelbelia.PartProperties>());
            CNS.Solution solution = CNS.GetSolution(CNS.LaunchLocalComputation(order, 1));
            var nested = new CNS.Part();
            double x0 = 0, y0 = 0, angle = 0;
            bool flip = false;
            if (CNS.GetNumberOfNestings(solution) > 0)
                CNS.GetNestedPart(CNS.GetNesting(solution, 0), 0, ref nested, ref x0, ref y0, ref flip, ref angle);
            CNS.DeleteLaunchingOrder(order);
            Assert.Equal(90, angle);
        }

        // The licence checks: each command behind one stops there, asks for nothing and adds
        // nothing to the drawing (Beldevan cut and process included).
        [Fact]
        public void CommandsBehindALicenceStopAtTheCheck()
        {
            Drawing drw = NewCamDrawing();
            CamAPI.CreatePart(Rect(0, 0, 30, 20), 2, "P").Data.Selected = true;
            CadAPI.AddPoly(Rect(0, 0, 100, 50), 1);
            int before = drw.ModelSpace.Data.Entities.Count();
            var open = Application.OpenForms.Cast<Form>().ToList();
            foreach (string type in new[] { "DALVEREX.Nest.Command1DNest", "DALVEREX.Nest.CommandAutoNestR11", "DALVEREX.Nest.CommandRectangleNestOLD",
                "DALVEREX.Nest.CommandSqueakyWheel", "DALVEREX.Nest.CommandStripNest", "DALVEREX.Nest.CommandSingle", "Beldevan.BeldevanCut", "Beldevan.BeldevanProcess" })
            {
                bool asked = false;
                Run((IUserCommand)Command(type), () => asked = Fresh() || Application.OpenForms.Cast<Form>().Any(f => f.Visible && !open.Contains(f) && f.GetType().Name != "MessageBoxForm"));
                Assert.False(asked, type);
            }
            Assert.Equal(before, drw.ModelSpace.Data.Entities.Count());
        }

        // 1D nest: a piece longer than the bar is listed apart, not cut; the kerf between two
        // pieces counts, so two that fill a bar exactly go to two bars.
        [Fact]
        public void OneDNestListsTooLongPiecesApartAndCountsTheKerf()
        {
            NewCamDrawing();
            var bars = new List<string>();
            Run(new Behind(() => new InputNonModalDialog(new Nest1DForm()).Activate()), Dialog<Nest1DForm>(f =>
            {
                var pieces = (DataGridView)Field(f, "pieces");
                pieces.Rows.Add("7000", "1");
                pieces.Rows.Add("3000", "2");
                ((NumericUpDown)Field(f, "kerf")).Value = 10;
                Invoke(f, "Nest");
                bars.AddRange(((ListBox)Field(f, "result")).Items.Cast<string>());
                f.Close();
            }));
            Assert.Equal(3, bars.Count);
            Assert.StartsWith("1: 3000", bars[0]);
            Assert.StartsWith("2: 3000", bars[1]);
            Assert.StartsWith("> 7000", bars[2]);
        }

        // Auto nest R11: what does not fit on the sheet stays in the part's quantity to nest.
        [Fact]
        public void AutoNestR11KeepsWhatDoesNotFitToNest()
        {
            Drawing drw = NewCamDrawing();
            var part = CamAPI.CreatePart(Rect(-500, -500, 30, 20), 20, "P");
            var sheet = CamAPI.CreateSheet(Rect(0, 0, 100, 50), 0, "S");
            var form = new NestR11Form();
            form.AddSheet(sheet.Data as EntitySheet);
            form.AddPart(CamAPI.CountPartsOnSheets(), part);
            ((TextBox)Field(form, "distance")).Text = "0";
            Invoke(form, "RunNest");
            int placed = Added<EntityPart>(drw, new[] { part.Data }).Count;
            object item = ((System.Collections.IList)Field(form, "parts"))[0];
            form.Dispose();
            Assert.InRange(placed, 1, 8);
            Assert.Equal(20 - placed, (int)Field(item, "qty"));
        }

        // No-fit polygon (CommandNFP) of a rectangle 10 x 20 moving around a triangle with legs 40
        // and 30: their Minkowski sum, its box 50 x 50 less the 40 x 30 / 2 corner beyond the
        // slanted side (that side pairs with the rectangle's corner that touches it).
        [Fact]
        public void NfpOfARectangleAroundATriangleIsTheirMinkowskiSum()
        {
            Drawing drw = NewCamDrawing();
            drw.AddEntity(new EntityPoly(new Poly2d(new Point2d(0, 0), new Point2d(40, 0), new Point2d(0, 30)) { Closed = true }));
            drw.AddEntity(new EntityPoly(Rect(100, 0, 10, 20)));
            Run(Registered("Cam2d2.CommandNFP"), P(20, 0), K(Keys.Enter), P(105, 0), K(Keys.Enter), P(60, 10));
            Assert.Equal(50 * 50 - 40 * 30 / 2, All<EntityPoly>(drw)[2].Poly.Area, 3);
        }

        // No-fit polygon with the triangle (legs 40 and 30) moving around the 10 x 20 rectangle,
        // picked at its lower left: the triangle is put there as it was drawn, touching the
        // rectangle at its slanted side (NFP.Calculate turned the picked outline itself: it came
        // out a quarter turn round, 30 x 40, over the rectangle).
        [Fact]
        public void NfpPutsTheMovingOutlineAsDrawnAgainstTheOther()
        {
            Drawing drw = NewCamDrawing();
            drw.AddEntity(new EntityPoly(Rect(0, 0, 10, 20)));
            drw.AddEntity(new EntityPoly(new Poly2d(new Point2d(100, 0), new Point2d(140, 0), new Point2d(100, 30)) { Closed = true }));
            Run(Registered("Cam2d2.CommandNFP"), P(5, 0), K(Keys.Enter), P(120, 0), K(Keys.Enter), P(-30, -30));
            Region2d placed = new Region2d(All<EntityPoly>(drw)[3].Poly);
            Assert.Equal("40 30 0", Math.Round(placed.Extents.Width, 3) + " " + Math.Round(placed.Extents.Height, 3) + " " + Math.Round(placed.Intersection(new Region2d(Rect(0, 0, 10, 20))).Area, 3));
        }

        // Circle multi nest: a nest's used length is measured from the sheet's left edge, so ten
        // circles r 10 on a 100 x 40 sheet give the same length and yield wherever the sheet lies.
        [Fact]
        public void CircleMultiNestMeasuresTheLengthFromTheSheetsLeftEdge()
        {
            NewCamDrawing();
            object cmd = Command("DALVEREX.Nest.CommandCircleMultiNest");
            Func<Extents2d, CircleNestResult> nest = sheet => (CircleNestResult)Invoke(cmd, "InitialNests", sheet,
                Enumerable.Range(0, 10).Select(i => new MyCircle(0, 0, 10, i, Math.PI * 100)).ToList());
            CircleNestResult at0 = nest(new Extents2d(0, 0, 100, 40)), left = nest(new Extents2d(-200, -100, -100, -60));
            Assert.Equal(at0.cnt, left.cnt);
            Assert.Equal(at0.length, left.length, 6);
            Assert.Equal(at0.ubox, left.ubox, 6);
        }

        // Squeaky wheel's choice of the best layout: one that places every part is never given up
        // for one that leaves parts out, and a tie keeps the layout held.
        [Fact]
        public void SqueakyWheelKeepsAFullLayoutAndTies()
        {
            object cmd = Command("DALVEREX.Nest.CommandSqueakyWheel");
            Func<int, double, int, double, double, bool> better = (count, util, cnt, u, u2) => (bool)Invoke(cmd, "CompareNest", 5, count, util, cnt, u, u2);
            Assert.False(better(5, 0.5, 4, 0.9, 0.9));
            Assert.True(better(4, 0.5, 4, 0.5, 0.6));
            Assert.False(better(4, 0.5, 4, 0.9, 0.5));
            Assert.True(better(5, 0.5, 5, 0.6, 0.1));
        }

        // Rectangle nest's dialog as shown: its sheet, corner and cancel buttons each take their
        // own place (its resx was not in the sources: every control stood at the form's corner,
        // the remove box over the buttons, so no button could be clicked).
        [Fact]
        public void RectangleNestDialogShowsItsButtonsApart()
        {
            using (var f = new RectangleNestForm(new Material2()))
            {
                f.Show();
                foreach (string name in new[] { "button3", "button4", "button2" })
                {
                    var b = (Button)Field(f, name);
                    Assert.Same(b, f.GetChildAtPoint(new Point(b.Left + b.Width / 2, b.Top + b.Height / 2)));
                }
            }
        }

        // Circle nest R11 as registered: the selected part goes to its dialog (its list entries,
        // looked up under hidden names, were missing and the dialog threw before it opened).
        [Fact]
        public void CircleNestR11OpensItsDialogWithTheSelectedPart()
        {
            NewCamDrawing();
            ProgramFixture.FreshSettings(); // its settings are under a hidden (empty) id that others share
            CamAPI.CreatePart(Circle(0, 0, 10), 5, "C").Data.Selected = true;
            int listed = -1;
            Run(Registered("DALVEREX.Nest.CommandCircleNestR11"), Window("DALVEREX.Nest.CircleNestForm", f =>
            {
                listed = ((System.Collections.ICollection)Field(f, "parts")).Count;
                f.Close();
            }));
            Assert.Equal(1, listed);
        }

        // Circle nest R11's dialog, its list sorted by quantity (as a header click sorts it): the
        // quantity typed for the selected row goes to that row's part (it went to the part first
        // in the unsorted list).
        [Fact]
        public void CircleNestR11QuantityGoesToTheSelectedRowsPartWhenSorted()
        {
            NewCamDrawing();
            ProgramFixture.FreshSettings(); // its settings are under a hidden (empty) id that others share
            var a = CamAPI.CreatePart(Circle(0, 0, 10), 3, "A");
            var b = CamAPI.CreatePart(Circle(50, 0, 10), 1, "B");
            a.Data.Selected = b.Data.Selected = true;
            List<R11Rect> parts = null;
            Run(Registered("DALVEREX.Nest.CommandCircleNestR11"), Window("DALVEREX.Nest.CircleNestForm", f =>
            {
                parts = (List<R11Rect>)Field(f, "parts");
                var grid = (DataGridView)Field(f, "dataGridView1");
                grid.Sort(grid.Columns[1], System.ComponentModel.ListSortDirection.Ascending);
                grid.ClearSelection();
                grid.Rows[0].Selected = true;
                ((UniEdit)Field(f, "Quantity")).Value = 7;
                Invoke(f, "Quantity_Validated", f, EventArgs.Empty);
                f.Close();
            }));
            Assert.Equal(3, parts.Single(p => p.n == a).qty);
            Assert.Equal(7, parts.Single(p => p.n == b).qty);
        }

        // Nest report (the data set of CommandNestReport behind its licence check): the sheet's row
        // takes its image and the report window opens (the image column was named apart from the
        // one the report writes, so it threw).
        [Fact]
        public void NestReportOpensTheReportOfTheSheet()
        {
            Drawing drw = NewCamDrawing();
            var sheet = CamAPI.CreateSheet(Rect(0, 0, 100, 50), 0, "S");
            var part = CamAPI.CreatePart(Rect(10, 10, 30, 20), 1, "P");
            Type report = typeof(MyCircle).Assembly.GetType("DALVEREX.Nest.CommandNestReport");
            object inv = System.Activator.CreateInstance(report.GetNestedType("SheetInv", BindingFlags.NonPublic), sheet);
            inv.GetType().GetMethod("AddPart").Invoke(inv, new object[] { part });
            var sheets = (System.Collections.IList)System.Activator.CreateInstance(typeof(List<>).MakeGenericType(inv.GetType()));
            sheets.Add(inv);
            bool shown = false;
            Run(new Behind(() => report.GetMethod("RunReportNewReport", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null,
                new object[] { sheets, drw, new List<LinkListNode<Entity>> { part }, 1, 1, 12.0, 12.0, 600.0, 5000.0 })),
                Window("DALVEREX.DORROTRA.Report3.Report3Form", f => { shown = true; f.Close(); }));
            Assert.True(shown);
        }

        // Auto nest's window (NestForm, as CommandAutoNest shows it behind its licence check): the
        // selected part listed with its quantity; Nest takes the typed distance and answers OK.
        [Fact]
        public void AutoNestWindowNestsTheListedPartsAtTheTypedDistance()
        {
            NewCamDrawing();
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            var part = CamAPI.CreatePart(Rect(0, 0, 30, 20), 4, "P");
            var dialog = new NestForm(mat, mac);
            dialog.AddPart(part.Data as EntityPart);
            dialog.Init();
            DialogResult res = DialogResult.None;
            Run(new Behind(() => res = dialog.ShowDialog()), Window("DALVEREX.Nest.NestForm", f =>
            {
                Assert.Equal(4, dialog.nestdata.Parts[0].Quantity);
                f.Controls.OfType<TextBox>().First().Text = "2.5";
                f.Controls.OfType<Button>().First().PerformClick();
            }));
            Assert.Equal(DialogResult.OK, res);
            Assert.Equal(2.5, dialog.nestdata.PartDistance, 6);
        }

        // Circle multi nest with no circle selected: the radii read from the data set file that
        // its file dialog opens (first line: a number, then the box's width and height), nested in
        // that box by its genetic search until Escape (the squeaky-wheel seeds read each copied
        // circle's placed mark, which the kernel's circle copy lost, so the command threw).
        [Fact]
        public void CircleMultiNestNestsTheRadiiOfTheOpenedDataSetInItsBox()
        {
            Drawing drw = NewCamDrawing();
            string file = System.IO.Path.Combine(System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "nestcommandtests")).FullName, "circles.txt");
            System.IO.File.WriteAllText(file, "7 100 40\n10\n10\n10\n8\n8\n5\n5\n");
            var before = new List<Entity>();
            var clock = Stopwatch.StartNew();
            RunSearch((IUserCommand)Command("DALVEREX.Nest.CommandCircleMultiNest"), K(Keys.Enter), FileName(file),
                EscapeWhen(() => Added<EntityCircle>(drw, before).Count >= 7 || clock.ElapsedMilliseconds > 20000));
            List<Circle2d> placed = Added<EntityCircle>(drw, before).Select(c => c.Circle).ToList();
            Assert.Equal(new[] { 5.0, 5, 8, 8, 10, 10, 10 }, placed.Select(c => c.Radius).OrderBy(r => r));
            for (int i = 0; i < placed.Count; i++)
            {
                Assert.True(new Extents2d(-1e-6, -1e-6, 100 + 1e-6, 40 + 1e-6).Contains(placed[i].Extents));
                for (int j = 0; j < i; j++)
                    Assert.True(placed[i].Center.Distance(placed[j].Center) >= placed[i].Radius + placed[j].Radius - 1e-6);
            }
        }

        // Circle nest R11's sheets button (part distance 2 typed, both sheets boxed): the 20
        // circles, more than one sheet holds, go over both sheets (its multi-sheet search until
        // Escape) the distance apart, and the nested original leaves the drawing.
        [Fact]
        public void CircleNestR11SpreadsThePartsOverTheBoxedSheets()
        {
            Drawing drw = NewCamDrawing();
            ProgramFixture.FreshSettings(); // its settings are under a hidden (empty) id that others share
            var part = CamAPI.CreatePart(Circle(-300, 0, 10), 20, "C");
            part.Data.Selected = true;
            List<Extents2d> sheets = new[] { 0.0, 200 }.Select(x =>
            {
                CamAPI.CreateSheet(Rect(x, 0, 100, 60), 0, "S");
                return new Extents2d(x - 1e-5, -1e-5, x + 100 + 1e-5, 60 + 1e-5);
            }).ToList();
            var clock = Stopwatch.StartNew();
            RunSearch(Registered("DALVEREX.Nest.CommandCircleNestR11"), Window("DALVEREX.Nest.CircleNestForm", f =>
            {
                ((UniEdit)Field(f, "PartDistance")).Value = 2;
                ((Button)Field(f, "button3")).PerformClick();
            }), Later(P(-10, -10)), P(310, 70), K(Keys.Enter),
                EscapeWhen(() => Added<EntityPart>(drw, new[] { part.Data }).Count >= 20 || clock.ElapsedMilliseconds > 20000));
            List<Extents2d> placed = Added<EntityPart>(drw, new[] { part.Data }).Select(e => e.Extents).ToList();
            Assert.Equal(20, placed.Count);
            Assert.All(sheets, sheet => Assert.Contains(placed, b => sheet.Contains(b)));
            Assert.All(placed, b => Assert.Contains(sheets, sheet => sheet.Contains(b)));
            for (int i = 0; i < placed.Count; i++)
                for (int j = 0; j < i; j++)
                    Assert.True(placed[i].Center.Distance(placed[j].Center) >= 22 - 1e-6);
            Assert.DoesNotContain(part.Data, drw.ModelSpace.Data.Entities);
        }

        // Auto nest's result window (NestResult, as CommandAutoNest opens it on the sheets picked):
        // it nests the two parts over both sheets when shown; its stop button, then its OK, leave
        // the best layout in the drawing.
        [Fact]
        public void AutoNestResultWindowLeavesItsLayoutOverBothSheets()
        {
            Drawing drw = NewCamDrawing();
            ProgramFixture.FreshSettings(); // its settings are under a hidden (empty) id that others share
            var a = CamAPI.CreatePart(Rect(-500, 0, 30, 20), 6, "A");
            var b = CamAPI.CreatePart(Rect(-400, 0, 20, 20), 6, "B");
            var sheets = new[] { 0.0, 200 }.Select(x => CamAPI.CreateSheet(Rect(x, 0, 100, 50), 0, "S").Data as EntitySheet).ToList();
            var nr = new NestResult();
            nr.nestdata.PartDistance = 0;
            nr.nestdata.AddPart(a.Data as EntityPart);
            nr.nestdata.AddPart(b.Data as EntityPart);
            sheets.ForEach(nr.nestdata.AddSheet);
            Func<List<EntityPart>> placed = () => Added<EntityPart>(drw, new[] { a.Data, b.Data });
            var clock = Stopwatch.StartNew();
            Run(new Behind(() => new InputNonModalDialog(nr).Activate()), () =>
            {
                if (placed().Count < 12 && clock.ElapsedMilliseconds < 20000) return false;
                ((Button)Field(nr, "button3")).PerformClick();
                return true;
            }, () =>
            {
                if (nr.Visible) ((Button)Field(nr, "button3")).PerformClick();
                return true;
            });
            List<Extents2d> boxes = placed().Select(e => e.Extents).ToList();
            Assert.Equal(12, boxes.Count);
            foreach (EntitySheet sheet in sheets)
                AssertOnSheetWithoutOverlap(boxes.Where(x => sheet.Extents.Contains(x)).ToList(), sheet.Extents);
            Assert.All(boxes, x => Assert.Contains(sheets, sheet => sheet.Extents.Contains(x)));
        }
    

        // Auto nest (its dialog as CommandAutoNest fills it, then the result window) with two
        // copies of a part wanted 3 times picked: three go on the sheet (each copy was listed
        // with the part's whole quantity: six).
        [Fact]
        public void AutoNestNestsAPartOfWhichTwoCopiesArePickedItsQuantityOnce()
        {
            Drawing drw = NewCamDrawing();
            ProgramFixture.FreshSettings();
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            var a = CamAPI.CreatePart(Rect(-500, 0, 30, 20), 3, "A");
            var b = drw.AddEntity(a.Data.Copy());
            b.Data.Transform(Matrix2d.CreateTranslation(0, -50));
            var dialog = new NestForm(mat, mac);
            dialog.AddPart(a.Data as EntityPart);
            dialog.AddPart(b.Data as EntityPart);
            var nr = new NestResult { nestdata = dialog.nestdata };
            nr.nestdata.PartDistance = 0;
            nr.nestdata.AddSheet(CamAPI.CreateSheet(Rect(0, 0, 200, 100), 0, "S").Data as EntitySheet);
            var clock = Stopwatch.StartNew();
            Run(new Behind(() => new InputNonModalDialog(nr).Activate()), () =>
            {
                if (clock.ElapsedMilliseconds < 3000) return false;
                ((Button)Field(nr, "button3")).PerformClick();
                return true;
            }, () =>
            {
                if (nr.Visible) ((Button)Field(nr, "button3")).PerformClick();
                return true;
            });
            Assert.Equal(3, Added<EntityPart>(drw, new[] { a.Data, b.Data }).Count);
        }

        // Auto nest's result window on a 100 x 100 frame (an 80 x 80 hole) and four 30 x 30
        // squares on a 105 x 105 sheet, which holds the frame and nothing beside it: the squares
        // go into the frame's hole, apart.
        [Fact]
        public void AutoNestResultWindowPutsThePartsIntoTheFramesHole()
        {
            Drawing drw = NewCamDrawing();
            ProgramFixture.FreshSettings();
            var holed = new Region2d { Rect(-500, 0, 100, 100), Rect(-490, 10, 80, 80) };
            holed.Normalize();
            var frame = CamAPI.CreatePart(holed, 1, "F")[0];
            var square = CamAPI.CreatePart(Rect(-300, 0, 30, 30), 4, "Q");
            var nr = new NestResult();
            nr.nestdata.PartDistance = 0;
            nr.nestdata.AddPart(frame.Data as EntityPart);
            nr.nestdata.AddPart(square.Data as EntityPart);
            nr.nestdata.AddSheet(CamAPI.CreateSheet(Rect(0, 0, 105, 105), 0, "S").Data as EntitySheet);
            Func<List<EntityPart>> placed = () => Added<EntityPart>(drw, new[] { frame.Data, square.Data });
            var clock = Stopwatch.StartNew();
            Run(new Behind(() => new InputNonModalDialog(nr).Activate()), () =>
            {
                if (placed().Count < 5 && clock.ElapsedMilliseconds < 20000) return false;
                ((Button)Field(nr, "button3")).PerformClick();
                return true;
            }, () =>
            {
                if (nr.Visible) ((Button)Field(nr, "button3")).PerformClick();
                return true;
            });
            Extents2d f = placed().Single(e => e.Part.Part.Name == "F").Extents;
            List<Extents2d> squares = placed().Where(e => e.Part.Part.Name == "Q").Select(e => e.Extents).ToList();
            Assert.Equal(4, squares.Count);
            AssertOnSheetWithoutOverlap(squares, new Extents2d(f.Left + 10, f.Bottom + 10, f.Right - 10, f.Top - 10));
            Assert.True(new Extents2d(-1e-6, -1e-6, 105 + 1e-6, 105 + 1e-6).Contains(f));
        }
    

        // Auto nest R11's nest area (what its Pick nest area answer runs after the pick, behind
        // its licence check): the outline picked inside, 100 x 50 with a 20 x 20 island, becomes
        // the sheet the 20 x 10 parts are nested on: 22 fit around the island, none over it.
        [Fact]
        public void AutoNestR11NestsThePickedAreaAroundItsIsland()
        {
            Drawing drw = NewCamDrawing();
            CadAPI.AddPoly(Rect(0, 0, 100, 50), 1);
            CadAPI.AddPoly(Rect(40, 15, 20, 20), 1);
            var part = CamAPI.CreatePart(Rect(-500, -500, 20, 10), 30, "P");
            DirectDrawUtil.ZoomWindow(drw, new Extents2d(-20, -20, 120, 70));
            var area = (Region2d)Invoke(Command("DALVEREX.Nest.CommandAutoNestR11"), "GetArea", new Point2d(50, 5));
            NestR11(new EntitySheet("", area, 0.0), part, "0");
            List<Extents2d> placed = Added<EntityPart>(drw, new[] { part.Data }).Select(e => e.Extents).ToList();
            Assert.Equal(22, placed.Count);
            AssertOnSheetWithoutOverlap(placed, new Extents2d(0, 0, 100, 50));
            Assert.All(placed, b => Assert.False(b.Left < 60 - 1e-6 && b.Right > 40 + 1e-6 && b.Bottom < 35 - 1e-6 && b.Top > 15 + 1e-6));
        }

        // Auto nest R11's dialog on a 100 x 50 sheet with a collar of 10 (distance 0): the parts
        // lie inside the sheet less its collar (the dialog nested on the whole sheet, into the
        // collar).
        [Fact]
        public void AutoNestR11KeepsThePartsOffTheSheetsCollar()
        {
            Drawing drw = NewCamDrawing();
            var part = CamAPI.CreatePart(Rect(-500, -500, 20, 10), 30, "P");
            var sheet = CamAPI.CreateSheet(Rect(0, 0, 100, 50), 10, "S").Data as EntitySheet;
            NestR11(sheet, part, "0");
            List<Extents2d> placed = Added<EntityPart>(drw, new[] { part.Data }).Select(e => e.Extents).ToList();
            Assert.NotEmpty(placed);
            AssertOnSheetWithoutOverlap(placed, new Extents2d(10, 10, 90, 40));
        }
        // Auto nest R11's dialog at a distance of 4 with a part on the sheet picked as an obstacle:
        // the new parts keep the whole distance from it, as from each other (they came 2 from it).
        [Fact]
        public void AutoNestR11KeepsThePartDistanceFromTheObstacle()
        {
            Drawing drw = NewCamDrawing();
            var part = CamAPI.CreatePart(Rect(-500, -500, 20, 10), 30, "P");
            var sheet = CamAPI.CreateSheet(Rect(0, 0, 100, 50), 0, "S").Data as EntitySheet;
            var onsheet = CamAPI.CreatePart(Rect(0, 0, 30, 50), 1, "Q");
            NestR11(sheet, part, "4", onsheet);
            List<Extents2d> placed = Added<EntityPart>(drw, new[] { part.Data, onsheet.Data }).Select(e => e.Extents).ToList();
            Assert.NotEmpty(placed);
            Assert.All(placed, b => Assert.True(b.Left >= 34 - 1e-6, $"({b.Left}, {b.Bottom}, {b.Right}, {b.Top})"));
        }

        /// <summary>Auto nest R11's dialog on the sheet (and the obstacle), the part distance typed, its nest run, closed.</summary>
        static void NestR11(EntitySheet sheet, LinkListNode<Entity> part, string distance, LinkListNode<Entity> obstacle = null)
        {
            Run(new Behind(() =>
            {
                using (NestR11Form dialog = new NestR11Form())
                {
                    dialog.AddSheet(sheet);
                    if (obstacle != null) dialog.AddObstacle(obstacle);
                    dialog.AddPart(CamAPI.CountPartsOnSheets(), part);
                    new InputNonModalDialog(dialog).Activate();
                }
            }), Dialog<NestR11Form>(f =>
            {
                ((TextBox)Field(f, "distance")).Text = distance;
                f.Controls.OfType<Button>().First(b => b.Left == 10).PerformClick();
                f.Close();
            }));
        }
    }
}
