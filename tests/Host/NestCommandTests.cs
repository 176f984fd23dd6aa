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
        const string NewId = "873639c9-3772-4fc5-8f34-49c12dff789b";

        class Behind : IUserCommand
        {
            readonly Action run;
            public Behind(Action run) { this.run = run; }
            public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey) { name = unique_id = ""; }
            public void Execute() { run(); }
        }

        static Drawing NewDrawing()
        {
            Program.MainForm.GetUserCommand(NewId).Execute();
            CamAPI.Variables.Mac2 = new Machine2();
            CamAPI.Variables.Mat2 = new Material2();
            return CoreAPI.CurrentDrawing;
        }

        static object Command(string type) => System.Activator.CreateInstance(typeof(MainForm).Assembly.GetType(type), true);

        static object Invoke(object target, string name, params object[] args) =>
            target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).Invoke(target, args);

        static object Field(object target, string name) =>
            target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(target);

        static void Xdo(string args) => Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false }).WaitForExit();

        /// <summary>Once no input waits and done() holds: Escape held down (let go after Run).</summary>
        static Func<bool> EscapeWhen(Func<bool> done) => () =>
        {
            EventSink sink = Program.MainForm.ActiveEventSink;
            if (sink != null && sink.GetType().Name != "InputRoot" || !done()) return false;
            Xdo("keydown Escape");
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

        static Poly2d Rect(double x, double y, double w, double h) => new Extents2d(x, y, x + w, y + h).ToPoly();

        // Auto colour parts: the selected parts' definitions each get their own colour.
        [Fact]
        public void AutoColorPartsGivesEachPartDefinitionItsColour()
        {
            NewDrawing();
            var a = CamAPI.CreatePart(Rect(0, 0, 30, 20), 1, "A");
            var b = CamAPI.CreatePart(Rect(50, 0, 30, 20), 1, "B");
            a.Data.Selected = b.Data.Selected = true;
            Run((IUserCommand)Command("NestCNSMelbelia.CommandAutoColorParts"));
            Color? ca = ((EntityPart)a.Data).Part.Part.PartColor, cb = ((EntityPart)b.Data).Part.Part.PartColor;
            Assert.True(CoreAPI.SystemVariables.ColoredParts);
            Assert.NotNull(ca);
            Assert.NotEqual(ca, cb);
        }

        // Circle multi nest: the circles picked by a window and the sheet picked after them; the
        // search puts the circles on the sheet's box, apart, until Escape.
        [Fact]
        public void CircleMultiNestPutsThePickedCirclesOnTheSheet()
        {
            Drawing drw = NewDrawing();
            var before = new List<Entity>();
            for (int i = 0; i < 5; i++)
                before.Add(CadAPI.AddCircle(new Circle2d(-250 + 20 * i, 0, 8), 1).Data);
            before.Add(CadAPI.AddPoly(Rect(0, 0, 100, 60), 1).Data);
            RunSearch((IUserCommand)Command("DALVEREX.Nest.CommandCircleMultiNest"),
                Pick(-300, -50), Pick(-100, 50), Key(Keys.Enter), Pick(50, 0),
                EscapeWhen(() => Added<EntityCircle>(drw, before).Count > 0));
            List<EntityCircle> placed = Added<EntityCircle>(drw, before);
            Assert.Equal(5, placed.Count);
            AssertOnSheetWithoutOverlap(placed.Select(c => c.Extents).ToList(), new Extents2d(0, 0, 100, 60));
        }

        // Single nest (CommandSingle, a rectangular part, after its dialog's OK): copies of the
        // part fill the box dragged from the corner to the pick.
        [Fact]
        public void SingleNestFillsThePickedBoxWithCopies()
        {
            Drawing drw = NewDrawing();
            var part = CamAPI.CreatePart(Rect(-500, -500, 30, 20), 1, "P");
            object cmd = Command("DALVEREX.Nest.CommandSingle");
            Run(new Behind(() => Invoke(cmd, "DynamicRectangleNest", part.Data.Extents.ToPoly(), 0.0, new List<LinkListNode<Entity>> { part }, 0.0, new Point2d(0, 0), true)),
                Pick(100, 50));
            List<Extents2d> placed = Added<EntityPart>(drw, new[] { part.Data }).Select(e => e.Extents).ToList();
            Assert.True(placed.Count >= 6, placed.Count.ToString());
            AssertOnSheetWithoutOverlap(placed, new Extents2d(0, 0, 100, 50));
        }

        // 1D nest (Command1DNest after its licence check): the nest window lists the bars the
        // pieces are cut from, longest piece first into the first bar it fits.
        [Fact]
        public void OneDNestListsTheBarsThePiecesAreCutFrom()
        {
            NewDrawing();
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
    }
}
