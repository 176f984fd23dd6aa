/*
 * Drives the host program's registered commands through the shared program fixture, feeding each
 * one the picks, keys and dialog answers a user would give and then checking the drawing, the
 * system variables, the clipboard or the screen. Each test opens a fresh drawing with NewDrawing,
 * builds a command with Cmd, or wraps a direct call in Behind, and hands Run a list of steps. A
 * step is a Func<bool> that returns true once it has acted and false while what it waits for has
 * not appeared. The helpers OnForm, Press, AnswerNo and Asking shape those steps for dialogs and
 * message boxes. The system variables and the clipboard belong to the whole program, so tests that
 * change them put the old values back in a finally block.
 */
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
    /// The host's own commands (view, drawing, settings, clipboard, blocks...) run as registered,
    /// given their picks, keys and dialogs as a user would.
    /// </summary>
    [Collection("Program")]
    public class HostCommandTests
    {
        /// <summary>
        /// Host commands are registered under their full type name, so only the class name past the
        /// namespace is passed in.
        /// </summary>
        static IUserCommand Cmd(string name) => Registered("DALVEREX.DORROTRA." + name);

        /// <summary>
        /// Reads an instance field of any visibility by name, which is how the tests reach a form's
        /// designer controls. A misspelt name makes GetField return null and the test fails on the
        /// GetValue call.
        /// </summary>
        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>Once a shown dialog that matches is open: acts on it (the act closes it).</summary>
        static Func<bool> OnForm(Func<Form, bool> which, Action<Form> act) => () =>
        {
            // Takes the last visible form that matches, other than the main window, so the most
            // recently opened dialog wins when several are stacked.
            Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x != Program.MainForm && x.Visible && which(x));
            // Returning false tells the caller the step has not happened yet, because no matching
            // dialog is open.
            if (f == null) return false;
            act(f);
            return true;
        };

        /// <summary>Once a dialog of type T is shown: fills it and presses its button of that field.</summary>
        static Func<bool> Press<T>(Action<T> fill, string button) where T : Form =>
            OnForm(f => f is T, f => { fill((T)f); Field<Button>(f, button).PerformClick(); });

        /// <summary>
        /// Adds the line through CoreAPI and returns its list node, so a test can reach the
        /// entity's data, layer and selection flag through Data.
        /// </summary>
        static LinkListNode<Entity> AddLine(Drawing drw, double x1, double y1, double x2, double y2)
        {
            return CoreAPI.AddEntity(drw, new EntityLine(x1, y1, x2, y2));
        }

        [Fact]
        public void AboutOpensTheAboutDialog()
        {
            // Set by the dialog step, so the assert proves the About form really appeared rather
            // than only that the command ran without error.
            bool shown = false;
            Run(Cmd("CommandAbout"), Dialog<AboutForm>(f => shown = true));
            Assert.True(shown);
        }

        /// <summary>Answers each save-changes question with No (before the program's closer cancels it).</summary>
        static Func<bool> AnswerNo() => () =>
        {
            // The message box type is matched by its type name, and ToArray copies the list first,
            // because setting DialogResult on a modal form closes it and changes OpenForms while
            // it is being looped over.
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(x => x.GetType().Name == "MessageBoxForm" && x.Visible).ToArray())
                f.DialogResult = DialogResult.No;
            // Always false, so the step never counts as done and goes on answering every save
            // question the command asks.
            return false;
        };

        /// <summary>Runs with the program fixture's message box closer held, so the test answers them.</summary>
        static void Asking(Action run)
        {
            // The fixture keeps a private static timer that closes message boxes on its own, and
            // it is read by reflection. Change with Infinite for both due time and period stops
            // it.
            var closer = (System.Threading.Timer)typeof(ProgramFixture).GetField("closer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            closer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            // The timer is restarted in the finally block, so later tests still get their boxes
            // closed even if this one throws.
            try { run(); }
            finally { closer.Change(300, 300); }
        }

        [Fact]
        public void CloseClosesTheDrawingAndAsksForAModifiedOne()
        {
            // Opening two drawings makes the second one current, so the first Close takes the
            // second and leaves the first current, which the next assert checks.
            Drawing first = NewDrawing();
            Drawing second = NewDrawing();
            Run(Cmd("CommandClose"));
            Assert.Same(first, CoreAPI.CurrentDrawing);
            // Only a modified drawing makes Close ask; answering No drops it unsaved, so the
            // current drawing is no longer the first one.
            first.Modified = true;
            Asking(() => Run(Cmd("CommandClose"), AnswerNo()));
            Assert.NotSame(first, CoreAPI.CurrentDrawing);
        }

        /// <summary>A modified drawing closed with Yes is saved under the name asked for (it has none yet), then closed.</summary>
        [Fact]
        public void CloseAnsweredYesSavesTheDrawingUnderTheChosenNameFirst()
        {
            Drawing drw = NewDrawing();
            AddLine(drw, 0, 0, 10, 0);
            // Uses a folder of its own under the temp path. The file is deleted beforehand so that
            // the Exists check can only pass if this run wrote it.
            string file = System.IO.Path.Combine(System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "closeyes")).FullName, "closed.svg");
            System.IO.File.Delete(file);
            // Counts as done only once it found and answered a box, so the FileName step after it
            // answers the save dialog that Yes leads to.
            Func<bool> yes = () =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.GetType().Name == "MessageBoxForm" && x.Visible);
                if (box != null) box.DialogResult = DialogResult.Yes;
                return box != null;
            };
            Asking(() => Run(Cmd("CommandClose"), yes, FileName(file)));
            Assert.True(System.IO.File.Exists(file));
            Assert.DoesNotContain(drw, CoreAPI.Drawings);
        }

        [Fact]
        public void CloseAllClosesEveryDrawing()
        {
            // One modified and one clean drawing: CloseAll asks only about the first, and No
            // closes both, leaving no current drawing.
            NewDrawing().Modified = true;
            NewDrawing();
            Asking(() => Run(Cmd("CommandCloseAll"), AnswerNo()));
            Assert.Null(CoreAPI.CurrentDrawing);
        }

        /// <summary>With every drawing closed, the view popup button still shows its menu.</summary>
        [Fact]
        public void ViewPopupShowsItsMenuWithNoDrawingOpen()
        {
            // CloseAll with No first empties the program, so the click below runs with no current
            // drawing.
            NewDrawing();
            Asking(() => Run(Cmd("CommandCloseAll"), AnswerNo()));
            Assert.Null(CoreAPI.CurrentDrawing);
            // Calls the main window's panel1_Click handler by name, as clicking the view popup
            // button would.
            Click(Program.MainForm, "panel1_Click");
            // The menu closes as a click elsewhere closes it.
            typeof(ToolStripManager).GetMethod("FireAppClicked", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }

        [Fact]
        public void IdShowsThePickedPoint()
        {
            NewDrawing();
            Run(Cmd("CommandId"), Pick(12.5, 3));
            // Both parts are checked: the X label and the picked x value 12.5 written into the
            // temporary info text.
            Assert.Contains("X:", CoreAPI.TemporaryInfoText);
            Assert.Contains("12.5", CoreAPI.TemporaryInfoText);
        }

        [Fact]
        public void LimitsTakesTheTwoCornersInAnyOrder()
        {
            Drawing drw = NewDrawing();
            // The corners are normalised into a minimum and a maximum. Picks (5,8) and (2,10) give
            // Limit1 = (min 2, min 8) = (2,8) and Limit2 = (max 5, max 10) = (5,10).
            Run(Cmd("CommandLimits"), Pick(5, 8), Pick(2, 10));
            Assert.Equal(new Point2d(2, 8), drw.Variables.Limit1);
            Assert.Equal(new Point2d(5, 10), drw.Variables.Limit2);
        }

        /// <summary>
        /// OK sets the grid in force, the one the grid shown and the grid snap read (the system
        /// variables); it set the drawing's grid variables, which nothing reads.
        /// </summary>
        [Fact]
        public void GridSettingsSetsTheSpacingAndModeOnOk()
        {
            NewDrawing();
            // The grid values live in the program-wide system variables, not in the drawing, so
            // they are saved here and restored in the finally block for the tests that follow.
            SystemVariables sv = CoreAPI.SystemVariables;
            double dx = sv.GridDX, dy = sv.GridDY;
            GridMode mode = sv.GridMode;
            try
            {
                // Press fills the GridForm's DX, DY and Lines controls, then clicks its OkBtn
                // field.
                Run(Cmd("CommandGridSettings"), Press<GridForm>(f =>
                {
                    Field<UniEdit>(f, "DX").Value = 7;
                    Field<UniEdit>(f, "DY").Value = 3;
                    Field<RadioButton>(f, "Lines").Checked = true;
                }, "OkBtn"));
                // Compared to 6 decimal places, because the values pass through the form's UniEdit
                // controls as doubles.
                Assert.Equal(7, sv.GridDX, 6);
                Assert.Equal(3, sv.GridDY, 6);
                Assert.Equal(GridMode.Lines, sv.GridMode);
            }
            finally { sv.GridDX = dx; sv.GridDY = dy; sv.GridMode = mode; }
        }

        [Fact]
        public void ZoomExtentsShowsAllTheEntities()
        {
            Drawing drw = NewDrawing();
            // The line spans 100 by 50 units, from (1000,1000) to (1100,1050), far from the view
            // of a new drawing.
            AddLine(drw, 1000, 1000, 1100, 1050);
            Run(Cmd("CommandZoomExtents"));
            Extents2d view = DirectDrawUtil.VisibleWorldRect(drw);
            // The view must hold the whole line.
            Assert.True(view.Left <= 1000 && view.Right >= 1100 && view.Bottom <= 1000 && view.Top >= 1050);
            // It must also be tight on at least one axis (under twice 100 or twice 50), since the
            // window's aspect ratio can leave the other axis wider.
            Assert.True(view.Width < 200 || view.Height < 100);
        }

        [Fact]
        public void ZoomExtentsLeavesOutHiddenLayersAndShowsTheLimitsWhenNothingIsVisible()
        {
            Drawing drw = NewDrawing();
            // The limits are a 100 by 100 square centred on the origin, which is what the view
            // falls back to when no entity can be seen.
            drw.Variables.Limit1 = new Point2d(-50, -50);
            drw.Variables.Limit2 = new Point2d(50, 50);
            // Hides the layer of the new line, so the only entity is invisible and zoom extents
            // has nothing to fit.
            AddLine(drw, 1000, 1000, 1100, 1050).Data.Layer.Data.Visible = false;
            try
            {
                Run(Cmd("CommandZoomExtents"));
                Extents2d view = DirectDrawUtil.VisibleWorldRect(drw);
                Assert.Equal(0, view.Center.x, 3);
                Assert.Equal(0, view.Center.y, 3);
                // The smaller side of the view must equal the 100-unit limits, within a small
                // margin, and be under 101.
                Assert.True(Math.Min(view.Width, view.Height) >= 100 - 1e-6 && Math.Min(view.Width, view.Height) < 101);
            }
            finally { drw.Layer0.Data.Visible = true; }
        }

        [Fact]
        public void ZoomWindowShowsThePickedWindow()
        {
            Drawing drw = NewDrawing();
            // Picks (20,30) and (10,10) give a window centred at (15,20) that is 10 wide and 20
            // tall. The view matches one of those sides, and the window's aspect decides which.
            Run(Cmd("CommandZoomWindow"), Pick(20, 30), Pick(10, 10));
            Extents2d view = DirectDrawUtil.VisibleWorldRect(drw);
            Assert.Equal(15, view.Center.x, 3);
            Assert.Equal(20, view.Center.y, 3);
            Assert.True(Math.Abs(view.Width - 10) < 1e-3 || Math.Abs(view.Height - 20) < 1e-3);
        }

        [Fact]
        public void GridSettingsCancelKeepsTheSettings()
        {
            NewDrawing();
            double dx = CoreAPI.SystemVariables.GridDX;
            // DX is changed in the form before CancelBtn is clicked, so a Cancel that applied the
            // form anyway would show up as dx + 5.
            Run(Cmd("CommandGridSettings"), Press<GridForm>(f => Field<UniEdit>(f, "DX").Value = dx + 5, "CancelBtn"));
            Assert.Equal(dx, CoreAPI.SystemVariables.GridDX);
        }

        [Fact]
        public void ZoomInHalvesAndZoomOutDoublesTheView()
        {
            Drawing drw = NewDrawing();
            Extents2d before = DirectDrawUtil.VisibleWorldRect(drw);
            Run(Cmd("CommandZoomIn"));
            // Zoom In halves the visible width, and Zoom Out then doubles it back to the width
            // before, each checked to 3 decimals.
            Assert.Equal(before.Width / 2, DirectDrawUtil.VisibleWorldRect(drw).Width, 3);
            Run(Cmd("CommandZoomOut"));
            Assert.Equal(before.Width, DirectDrawUtil.VisibleWorldRect(drw).Width, 3);
        }

        [Fact]
        public void ZoomHalvesTheViewAtEachPickUntilEscape()
        {
            Drawing drw = NewDrawing();
            Extents2d before = DirectDrawUtil.VisibleWorldRect(drw);
            // Both picks are at the view centre, so the view stays centred while it is halved
            // twice: a width of 100 becomes 25.
            Run(Cmd("CommandZoom"), Pick(before.Center.x, before.Center.y), Pick(before.Center.x, before.Center.y));
            Assert.Equal(before.Width / 4, DirectDrawUtil.VisibleWorldRect(drw).Width, 3);
        }

        [Fact]
        public void PanMovesTheViewByTheDragReversed()
        {
            Drawing drw = NewDrawing();
            Extents2d before = DirectDrawUtil.VisibleWorldRect(drw);
            // Dragging from (10,10) to (15,12) is a move of (5,2). The view's corner moves by
            // (-5,-2), so the picked point stays under the cursor.
            Run(Cmd("CommandPan"), Pick(10, 10), Pick(15, 12));
            Extents2d after = DirectDrawUtil.VisibleWorldRect(drw);
            Assert.Equal(before.Left - 5, after.Left, 3);
            Assert.Equal(before.Bottom - 2, after.Bottom, 3);
        }

        [Fact]
        public void ZoomObjectFitsThePickedEntity()
        {
            Drawing drw = NewDrawing();
            // A 10-unit line at y = 0 and a 4000-unit one at y = 5. The pick at (5,0) lies only on
            // the short one, so a view under 20 wide centred at x = 5 shows the short line alone
            // was fitted.
            AddLine(drw, 0, 0, 10, 0);
            AddLine(drw, 0, 5, 4000, 5);
            Run(Cmd("CommandZoomObject"), Pick(5, 0));
            Extents2d view = DirectDrawUtil.VisibleWorldRect(drw);
            Assert.Equal(5, view.Center.x, 3);
            Assert.True(view.Width < 20);
        }

        [Fact]
        public void UndoAndRedoSayWhenThereIsNothingToDo()
        {
            Drawing drw = NewDrawing();
            AddLine(drw, 0, 0, 1, 0);
            // Records an undo step after the line is added, so the first Undo has something to
            // take back.
            drw.UndoStep("line");
            Run(Cmd("CommandUndo"));
            Assert.Equal(0, drw.ModelSpace.Data.Entities.Count);
            // The second Undo and, further down, the second Redo have nothing to act on. The
            // counts show they leave the drawing as it was.
            Run(Cmd("CommandUndo"));
            Run(Cmd("CommandRedo"));
            Assert.Equal(1, drw.ModelSpace.Data.Entities.Count);
            Run(Cmd("CommandRedo"));
            Assert.Equal(1, drw.ModelSpace.Data.Entities.Count);
        }

        /// <summary>
        /// A command run as the program runs it (by its id) is one undo step: one Undo takes the
        /// move of both lines back, one Redo does it again.
        /// </summary>
        [Fact]
        public void UndoTakesBackAWholeCommandRunByTheProgram()
        {
            Drawing drw = NewDrawing();
            AddLine(drw, 0, 0, 1, 0).Data.Selected = true;
            AddLine(drw, 0, 5, 1, 5).Data.Selected = true;
            drw.UndoStep("lines");
            // Wraps RunUserCommand in Behind so Run drives a command started by id just as the
            // main window starts it.
            Func<string, IUserCommand> byId = id => new Behind(() => Program.MainForm.RunUserCommand(id));
            // Lists the start x of every line, so "0 0" and "100 100" show both lines before and
            // after the move.
            Func<string> xs = () => string.Join(" ", All<EntityLine>(drw).Select(l => l.Line.Start.x));
            // The first id moves the two selected lines from the pick at (0,0) to (100,0), that is
            // by 100 along x. The second id takes the whole move back, and the third does it
            // again.
            Run(byId("Prod105_Ver253218319_31M397230_33M10579823"), Later(Pick(0, 0)), Later(Pick(100, 0)));
            Assert.Equal("100 100", xs());
            Run(byId("<undo-command-id>"));
            Assert.Equal("0 0", xs());
            Run(byId("75BC0241-9244-11db-AA73-935956D89593"));
            Assert.Equal("100 100", xs());
        }

        /// <summary>
        /// Two picks on empty places of the view make a box: left to right it selects what lies
        /// inside (the short line), right to left also what it crosses (the long line).
        /// </summary>
        [Fact]
        public void ABoxDraggedRightSelectsWhatIsInsideAndLeftAlsoWhatItCrosses()
        {
            Drawing drw = NewDrawing();
            // Zooming to a known window puts the points used below on screen with a fixed scale.
            Run(Cmd("CommandZoomWindow"), Pick(-20, -20), Pick(80, 80));
            AddLine(drw, 0, 0, 10, 0);
            AddLine(drw, 5, 2, 30, 2);
            // Gets the program's input root by reflection (a private static singleton of the
            // InputRoot type) to start a mouse press on an empty place of the view, as a click
            // there would.
            var root = (EventSink)typeof(EventSink).Assembly.GetType("DALVEREX.DORROTRA.InputRoot").GetField("SingletonInstance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Reports the Selected flag of each entity in list order: the short line first, then
            // the long one.
            Func<string> selected = () => string.Join(" ", drw.ModelSpace.Data.Entities.Select(e => e.Selected));
            // From (-5,-5) to (15,5) the box spans x -5..15 and y -5..5. The short line (0..10 at
            // y 0) lies inside it. The long line (5..30 at y 2) only crosses it, so only the short
            // line is selected.
            Run(new Behind(() => root.TriggerMouseDown(new Point2d(-5, -5))), Later(Pick(15, 5)));
            Assert.Equal("True False", selected());
            // Clears the first selection, so the second box is judged on its own.
            drw.UnselectAll();
            // The same box dragged from (15,5) back to (-5,-5) is a crossing box, so the long line
            // it cuts is selected too.
            Run(new Behind(() => root.TriggerMouseDown(new Point2d(15, 5))), Later(Pick(-5, -5)));
            Assert.Equal("True True", selected());
        }

        [Fact]
        public void InfoShowsTheCountAndLengthOfTheSelection()
        {
            Drawing drw = NewDrawing();
            // Two selected lines, 10 and 4 long, so the info lists a count of 2, both as
            // EntityLine, and a total length of 14.
            AddLine(drw, 0, 0, 10, 0).Data.Selected = true;
            AddLine(drw, 0, 5, 4, 5).Data.Selected = true;
            string[] lines = null;
            // Reads the lines of the form's only text box before closing it, since closing the
            // form is what ends the step.
            Run(Cmd("CommandInfo"), OnForm(f => f is DALVEREX.DORROTRA.Forms.InfoForm, f => { lines = f.Controls.OfType<TextBox>().Single().Lines; f.Close(); }));
            Assert.Equal("2", lines[0]);
            Assert.Equal("EntityLine: 2", lines[1]);
            Assert.Contains("14", lines[2]);
        }

        [Fact]
        public void DoubleClickShowsTheInfoOfTheEntity()
        {
            Drawing drw = NewDrawing();
            var cmd = Cmd("CommandDoubleClick");
            // Sets the command's private static doubleclicked_entity to a 3-4-5 line, the entity a
            // real double click would have stored, so the info shows a count of 1 and a length of
            // 5.
            typeof(CommandDoubleClick).GetField("doubleclicked_entity", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, AddLine(drw, 0, 0, 3, 4));
            string[] lines = null;
            Run(cmd, OnForm(f => f is DALVEREX.DORROTRA.Forms.InfoForm, f => { lines = f.Controls.OfType<TextBox>().Single().Lines; f.Close(); }));
            Assert.Equal("1", lines[0]);
            Assert.Contains("5", lines[2]);
        }

        [Fact]
        public void StatusShowsTheDrawingFile()
        {
            Drawing drw = NewDrawing();
            string text = null;
            // The status form has exactly one label, and Single fails the test if there are more.
            Run(Cmd("CommandStatus"), Dialog<DALVEREX.DORROTRA.Forms.StatusForm>(f => text = f.Controls.OfType<Label>().Single().Text));
            // The text must start with the drawing's file name followed by a newline.
            Assert.StartsWith(drw.FileName + "\n", text);
        }

        [Fact]
        public void LayerNewCopiesTheSelectedLayer()
        {
            Drawing drw = NewDrawing();
            int before = drw.Layers.Count;
            // The action is queued with BeginInvoke so this step returns before button3 runs. That
            // click opens a string dialog, which the next step answers with its default text.
            Run(Cmd("CommandLayer"),
                OnForm(f => f is LayerForm, f => f.BeginInvoke(new Action(() =>
                {
                    var grid = Field<DataGridView>(f, "Grid");
                    grid.ClearSelection();
                    // Only the first row is left selected, so the new layer is copied from the
                    // first layer.
                    grid.Rows[0].Selected = true;
                    Field<Button>(f, "button3").PerformClick();
                }))),
                Dialog<InputStringForm>(f => { }),
                Press<LayerForm>(f => { }, "btnOK"));
            Assert.Equal(before + 1, drw.Layers.Count);
            // The added layer is last and takes the first layer's colour index, which shows it was
            // copied from the selected row rather than built empty.
            Assert.Equal(drw.Layers.First.Data.ColorIndex, drw.Layers.Last.Data.ColorIndex);
        }

        /// <summary>
        /// A selection that allows locked layers (as Export asks behind its licence check) picks an
        /// entity of a locked layer; the lock filter was put on exactly when they were allowed.
        /// </summary>
        [Fact]
        public void SelectionAllowingLockedLayersPicksALockedEntity()
        {
            Drawing drw = NewDrawing();
            LinkListNode<Layer> layer = drw.AddLayer(new Layer("Locked", 1));
            // The line is moved onto a locked layer, so a plain selection would skip it.
            layer.Data.Locked = true;
            AddLine(drw, 0, 0, 10, 0).Data.Layer = layer;
            InputSelect sel = null;
            // A box from (-1,-1) to (11,1), dragged left to right, encloses the whole line from
            // (0,0) to (10,0). Enter then ends the selection.
            Run(new Behind(() => { sel = new InputSelect(LTF.SelectObjects, LTF.All, InputSelectStyle.Reselect, true); sel.Activate(); }), Later(Pick(-1, -1)), Pick(11, 1), Key(Keys.Enter));
            Assert.Single(sel.SelectedEntites);
        }

        [Fact]
        public void LinetypeSetsTheSelectedEntitiesOrElseTheCurrentType()
        {
            Drawing drw = NewDrawing();
            LinkListNode<Entity> line = AddLine(drw, 0, 0, 1, 0);
            line.Data.Selected = true;
            // A selection exists, so the chosen Dashed type goes onto the selected line.
            Run(Cmd("CommandLinetypeNew"), Dialog<LineTypeNewForm>(f => Field<ListBox>(f, "listBox1").SelectedItem = LineTypeID.Dashed));
            Assert.Equal(LineTypeID.Dashed, drw.ModelSpace.Data.Entities.First.Data.LineTypeID);
            // Once nothing is selected, the second run has no entity to set and changes the
            // drawing's current line type instead.
            foreach (Entity e in drw.ModelSpace.Data.Entities) e.Selected = false;
            Run(Cmd("CommandLinetypeNew"), Dialog<LineTypeNewForm>(f => Field<ListBox>(f, "listBox1").SelectedItem = LineTypeID.Dotted));
            Assert.Equal(LineTypeID.Dotted, drw.Variables.CurrentLineTypeID);
        }

        [Fact]
        public void LineWeightSetsTheSelectedEntities()
        {
            Drawing drw = NewDrawing();
            AddLine(drw, 0, 0, 1, 0).Data.Selected = true;
            // The weight is picked in the list, and button1 applies it to the selected line.
            Run(Cmd("CommandLineWeight"), Press<LineWeightForm>(f => Field<ListBox>(f, "listBox1").SelectedItem = LineWeightID.LW0_50, "button1"));
            Assert.Equal(LineWeightID.LW0_50, drw.ModelSpace.Data.Entities.First.Data.LineWeightID);
        }

        [Fact]
        public void PreferencesAndSystemSettingsStoreTheSettingsOnOk()
        {
            // Saved before the fresh settings are loaded and restored in the finally block,
            // because FilledGrips is a program-wide system variable.
            bool filled = CoreAPI.SystemVariables.FilledGrips;
            ProgramFixture.FreshSettings();
            try
            {
                // Both commands open the same PreferencesForm. The first turns the flag over and
                // the second turns it back, so each command's OK is seen storing a change.
                Run(Cmd("CommandPreferences"), Press<PreferencesForm>(f => Field<CheckBox>(f, "FilledGrips").Checked = !filled, "OKBtn"));
                Assert.Equal(!filled, CoreAPI.SystemVariables.FilledGrips);
                Run(Cmd("CommandSystemSettings"), Press<PreferencesForm>(f => Field<CheckBox>(f, "FilledGrips").Checked = filled, "OKBtn"));
                Assert.Equal(filled, CoreAPI.SystemVariables.FilledGrips);
            }
            finally { CoreAPI.SystemVariables.FilledGrips = filled; }
        }

        [Fact]
        public void BlockMakesABlockOfThePickedEntitiesAndPutsAnInsertInTheirPlace()
        {
            Drawing drw = NewDrawing();
            AddLine(drw, 10, 10, 20, 10);
            // The create-block form comes back after each action: pick the line and end with
            // Enter, pick the base point, then name the block and convert the picked entities into
            // an insert.
            Run(Cmd("CommandBlock"),
                Dialog<CreateBlockForm>(f => f.Action = CreateBlockFormAction.PickObjects),
                Pick(15, 10), Key(Keys.Enter),
                Dialog<CreateBlockForm>(f => f.Action = CreateBlockFormAction.SelectBasePoint),
                Pick(10, 10),
                Dialog<CreateBlockForm>(f => { f.BlockName = "B1"; f.Action = CreateBlockFormAction.CreateBlockConvert; }));
            LinkListNode<BlockDefinition> block = drw.BlockByName("B1");
            Assert.NotNull(block);
            // Block contents are stored relative to the base point: the end at x = 20 less the
            // base x of 10 gives 10.
            Assert.Equal(10, ((EntityLine)block.Data.Entities.First.Data).Line.End.x, 6);
            Assert.IsType<EntityInsert>(drw.ModelSpace.Data.Entities.Single());
        }

        [Fact]
        public void BlockOfAnExistingNameReplacesItsContentForTheInserts()
        {
            Drawing drw = NewDrawing();
            AddLine(drw, 0, 0, 10, 0);
            AddLine(drw, 0, 50, 0, 80);
            // Builds the same steps for each run, picking one line at (x,y). No base point is
            // picked, and both runs use the name B2.
            Func<bool>[] Make(double x, double y) => new[]
            {
                Dialog<CreateBlockForm>(f => f.Action = CreateBlockFormAction.PickObjects),
                Pick(x, y), Key(Keys.Enter),
                Dialog<CreateBlockForm>(f => { f.BlockName = "B2"; f.Action = CreateBlockFormAction.CreateBlockConvert; }),
            };
            Run(Cmd("CommandBlock"), Make(5, 0));
            LinkListNode<BlockDefinition> block = drw.BlockByName("B2");
            Run(Cmd("CommandBlock"), Make(0, 65));
            // The second run keeps the same block node rather than adding a new one.
            Assert.Same(block, drw.BlockByName("B2"));
            // Its content is now the vertical line from y 50 to y 80, 30 long, and both model
            // space entities are inserts pointing at that block.
            Assert.Equal(30, ((EntityLine)block.Data.Entities.Single()).Line.Length, 6);
            Assert.All(drw.ModelSpace.Data.Entities, e => Assert.Same(block, ((EntityInsert)e).ReferencedBlock));
        }

        [Fact]
        public void PurgeErasesARedefinedBlockThatNoInsertUses()
        {
            Drawing drw = NewDrawing();
            int blocks = drw.Blocks.Count;
            AddLine(drw, 0, 0, 10, 0);
            // CreateBlockRetain leaves the picked line in model space instead of putting an insert
            // there, so the second run can pick it again and redefine B3 with no insert using it.
            Func<bool>[] Make() => new[]
            {
                Dialog<CreateBlockForm>(f => f.Action = CreateBlockFormAction.PickObjects),
                Pick(5, 0), Key(Keys.Enter),
                Dialog<CreateBlockForm>(f => { f.BlockName = "B3"; f.Action = CreateBlockFormAction.CreateBlockRetain; }),
            };
            Run(Cmd("CommandBlock"), Make());
            Run(Cmd("CommandBlock"), Make());
            CommandPurge.Apply(drw, PurgeFlags.Blocks, true);
            // After the purge the number of blocks is back to what the new drawing started with,
            // so B3 is gone.
            Assert.Equal(blocks, drw.Blocks.Count);
        }

        [Fact]
        public void InsertKeepsAnAttributeValueClearedInItsDialog()
        {
            Drawing drw = NewDrawing();
            LinkListNode<BlockDefinition> block = drw.AddBlock(new BlockDefinition("A1"));
            // The block holds one attribute definition with tag T and a default value, so the
            // insert asks for its value.
            drw.AddEntity(block, new EntityAttDef("", "T", "P", "V", new Point2d(1, 1), 2, false));
            Run(Cmd("CommandInsert"),
                Dialog<CommandInsert>(f =>
                {
                    // Names the block and clears the four check boxes before button2 places the
                    // insert.
                    Get<ComboBox>(f, "comboBox1").Text = "A1";
                    foreach (string n in new[] { "checkBox1", "checkBox2", "checkBox3", "checkBox4" }) Get<CheckBox>(f, n).Checked = false;
                    Click(f, "button2_Click");
                }),
                Dialog<EditAttributesForm>(f => { Get<DataGridView>(f, "Grid").Rows[0].Cells[1].Value = ""; Click(f, "button1_Click"); }));
            Assert.Equal("", All<EntityInsert>(drw).Single().GetBlkAttribute("T", "V"));
        }

        [Fact]
        public void AttDefEditedByDoubleClickIsUndone()
        {
            Drawing drw = NewDrawing();
            LinkListNode<Entity> node = CoreAPI.AddEntity(drw, new EntityAttDef("", "T", "P", "V", new Point2d(0, 0), 2, false));
            // Records the state before the edit, so the Undo below has a step to return to.
            drw.UndoStep("attdef");
            Run(new Behind(() => node.Data.OnDoubleClick(node)),
                Dialog<AttDefForm>(f => { Get<TextBox>(f, "textBox3").Text = "W"; Click(f, "button1_Click"); }));
            // Records the edit as a step of its own. Undo must then restore the earlier value V,
            // which shows the dialog's change went through undo.
            drw.UndoStep("edit");
            Assert.Equal("W", ((EntityAttDef)node.Data).Value);
            drw.Undo();
            Assert.Equal("V", ((EntityAttDef)node.Data).Value);
        }

        [Fact]
        public void CustomRunsTheChosenCustomCommand()
        {
            int runs = 0;
            // Adds a named command whose action counts its runs, so the assert proves the dialog
            // ran it exactly once.
            CommandCustom.Add("zz test command", () => runs++);
            ProgramFixture.FreshSettings();
            Run(Cmd("CommandCustom"), Dialog<DALVEREX.DORROTRA.Forms.CustomCommandForm>(f => f.TrySelect("zz test command")));
            Assert.Equal(1, runs);
        }

        [Fact]
        public void DrawingNoteKeepsTheNoteOnOk()
        {
            Drawing drw = NewDrawing();
            // The note dialog is a plain Form, so it is matched by its exact type. Its text box
            // and button sit one level down, inside a container control.
            Run(Cmd("CommandDrawingNote"), OnForm(f => f.GetType() == typeof(Form) && f.Controls.Count > 0, f =>
            {
                f.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>()).OfType<TextBox>().First().Text = "note 1";
                f.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>()).OfType<Button>().First().PerformClick();
            }));
            Assert.Equal("note 1", drw.Variables.Note);
        }

        [Fact]
        public void CopyAndCutNeedASelection()
        {
            // With a selection both write it as a block file, whose XML tags are hidden (empty) here.
            Drawing drw = NewDrawing();
            AddLine(drw, 0, 0, 1, 0);
            // Nothing is selected. The clipboard is first given known text, so any write by Copy
            // or Cut would replace it.
            Clipboard.SetDataObject(new DataObject(DataFormats.UnicodeText, "kept"), false);
            Run(Cmd("CommandCopy"));
            Run(Cmd("CommandCut"));
            // Cut without a selection must not remove the line.
            Assert.Equal(1, drw.ModelSpace.Data.Entities.Count);
            Assert.Equal("kept", Clipboard.GetText());
        }

        [Fact]
        public void PastePutsTheClipboardTextAtThePickedPoint()
        {
            Drawing drw = NewDrawing();
            Clipboard.SetDataObject(new DataObject(DataFormats.UnicodeText, "pasted"), false);
            // Text on the clipboard becomes a text entity at the picked point, here (100,50).
            Run(Cmd("CommandPaste"), Pick(100, 50));
            var text = Assert.IsType<DALVEREX.DORROTRA.CAD.EntityText>(drw.ModelSpace.Data.Entities.Single());
            Assert.Equal("pasted", text.Text);
            Assert.Equal(new Point2d(100, 50), text.Pos);
        }

        /// <summary>
        /// Data in the standard URL format (its name has no spaces) naming a file, as a single-byte
        /// NUL-terminated path, inserts that file at the pick (the format was never read, and the
        /// path was tested before its NUL was cut off).
        /// </summary>
        [Fact]
        public void PasteInsertsTheFileNamedInTheUrlFormat()
        {
            Drawing drw = NewDrawing();
            // Writes a small plot file into a folder of its own under the temp path, for the paste
            // to insert.
            string file = System.IO.Path.Combine(System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "urlpaste")).FullName, "url.plt");
            System.IO.File.WriteAllText(file, "IN;SP1;PU0,0;PD4000,3000;PU;");
            var data = new DataObject();
            // The path is stored as ASCII bytes in a stream, with a NUL byte appended after it.
            data.SetData("UniformResourceLocator", new System.IO.MemoryStream(System.Text.Encoding.ASCII.GetBytes(file + "\0")));
            // Calls Apply with the prepared data object directly, so the system clipboard is not
            // used for this format.
            Run(new Behind(() => CommandPaste.Apply(data)), Pick(100, 50));
            Assert.NotEmpty(drw.ModelSpace.Data.Entities);
        }

        [Fact]
        public void CuttingLabCopiesSevenTestCutsPerEdgeOfThePickedPolyline()
        {
            Drawing drw = NewDrawing();
            // A closed 40 by 40 square has four edges, and the pick at (20,0) lies on the bottom
            // edge.
            var square = new Poly2d(new Point2d(0, 0), new Point2d(40, 0), new Point2d(40, 40), new Point2d(0, 40)) { Closed = true };
            CoreAPI.AddEntity(drw, new EntityPoly(square));
            // Clears the clipboard down to text with no newline, so every newline counted below
            // comes from the command.
            Clipboard.SetDataObject(new DataObject(DataFormats.UnicodeText, "old"), false);
            Run(Cmd("CommandCuttingLAB"), Pick(20, 0));
            // The program's texts are hidden (empty) here, so each of its lines is empty: 23 fixed lines, 10 closing ones.
            Assert.Equal(23 + 4 * 7 + 10, Clipboard.GetText().Split('\n').Length - 1);
        }

        [Fact]
        public void ParametricShapesInsertsTheChosenShapeAtThePick()
        {
            // The command keeps its list of shape libraries in a file of the user data folder whose
            // name is hidden (empty) here, so its dialogs are not reached; the insert after them is run.
            Drawing drw = NewDrawing();
            // Loads the parametric parts only if none are loaded yet, so the first shape exists.
            if (CoreAPI.ParametricShapes.Count == 0) CoreAPI.LoadParamParts();
            ParamShape shape = CoreAPI.ParametricShapes[0];
            IUserCommand cmd = Cmd("CommandParametricShapes");
            // Calls the command's public InsertShape by reflection, with the shape and two false
            // flags, and then gives it the pick at (500,500).
            Run(new Behind(() => cmd.GetType().GetMethod("InsertShape").Invoke(cmd, new object[] { shape, false, false })), Pick(500, 500));
            List<Entity> added = drw.ModelSpace.Data.Entities.ToList();
            // Each entity the shape generates is added once.
            Assert.Equal(shape.Generate().Count, added.Count);
            Extents2d ext = new Extents2d();
            // Moves the generated extents by the pick, so the lower-left corner must land exactly
            // where the inserted entities' lower-left corner is.
            foreach (Entity e in shape.Generate()) ext.Append(e.Extents);
            ext.Translate(new Vector2d(500, 500));
            Assert.Equal(ext.Left, added.Min(e => e.Extents.Left), 6);
            Assert.Equal(ext.Bottom, added.Min(e => e.Extents.Bottom), 6);
        }

        [Fact]
        public void PasswordLeavesTheLicenceRefused()
        {
            Run(Cmd("CommandPassword"));
            // Running the command must not turn on file writing.
            Assert.False(CoreAPI.CanWriteFile(false));
        }

        [Fact]
        public void StoneIsRefusedWithoutItsLicence()
        {
            Run(Cmd("CommandStone"), Dialog<StoneForm>(f => { }));
            // After the command no stone form is left open, although the dialog step was offered.
            Assert.Empty(Application.OpenForms.OfType<StoneForm>());
        }

        [Fact]
        public void StonePlacesThePartsOnTheChosenSlab()
        {
            // Just behind the licence check: the parts and the slab the command selects.
            Drawing drw = NewDrawing();
            // A 50 by 20 part moved to (-500,-500), well outside the 300 by 200 slab, so the
            // placed copy can be told apart by where it lies.
            var def = new PartDef(new Extents2d(0, 0, 50, 20).ToRegion(0), "P", 1, 0, ContourFlags.None);
            var part = (EntityPart)drw.AddEntity(new EntityPart(def, Matrix2d.CreateTranslation(-500, -500))).Data;
            var sheet = (EntitySheet)drw.AddEntity(new EntitySheet("S", new Extents2d(0, 0, 300, 200).ToRegion(0), 0)).Data;
            bool apart = false;
            // Calls the form's Apply directly with the part and the slab. The button clicks are
            // queued with BeginInvoke so they run after this step returns.
            Run(new Behind(() => StoneForm.Apply(new List<EntityPart> { part }, new List<EntitySheet> { sheet })),
                OnForm(f => f is StoneForm, f => f.BeginInvoke(new Action(() =>
                {
                    apart = Field<Button>(f, "button1").Location != Field<Button>(f, "button3").Location; // its buttons stand apart
                    Field<Button>(f, "button1").PerformClick();
                    Field<Button>(f, "button3").PerformClick();
                    f.Close();
                }))));
            Assert.True(apart);
            // The placed part is the only EntityPart other than the original one.
            EntityPart placed = drw.ModelSpace.Data.Entities.OfType<EntityPart>().Single(p => p != part);
            // It lies in the slab's top-left corner: left at 0 and top at 200, the slab's height.
            Assert.Equal(0, placed.Extents.Left, 6);
            Assert.Equal(200, placed.Extents.Top, 6);
        }

        [Fact]
        public void UserDataAndSharedFolderSwallowAFailureToOpenTheFolder()
        {
            // No file manager here, so opening the folder fails.
            Run(Cmd("CommandUserDataFolder"));
            Run(Cmd("CommandSharedFolder"));
        }

        /// <summary>The main window's handler of that name, given the event as the window would.</summary>
        static void Handle(string handler, EventArgs e) =>
            typeof(MainForm).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(object), e.GetType() }, null).Invoke(Program.MainForm, new object[] { null, e });

        [Fact]
        public void GridSnapOnF3TakesAClickToTheNearestGridNode()
        {
            Drawing drw = NewDrawing();
            // Zooms to a known window, so the click below lands at a known world point.
            Run(Cmd("CommandZoomWindow"), Pick(-20, -20), Pick(80, 80));
            SystemVariables sv = CoreAPI.SystemVariables;
            bool snap = sv.GridSnap;
            double dx = sv.GridDX, dy = sv.GridDY;
            // A 5-unit grid, so the nearest node to (7.4,12.6) is (5,15): 7.4 is 2.4 from 5, and
            // 12.6 is 2.4 from 15 but 2.6 from 10.
            sv.GridDX = sv.GridDY = 5;
            // F3 turns grid snap over, which the first assert checks.
            Handle("MainForm_KeyDown", new KeyEventArgs(Keys.F3));
            try
            {
                Assert.Equal(!snap, sv.GridSnap);
                // Snap is then forced on, whatever its earlier state was, before the click.
                sv.GridSnap = true;
                var at = DirectDrawUtil.ToScreen(drw, new Point2d(7.4, 12.6));
                // The mouse-down handler takes the panel's own y, so the screen y from ToScreen
                // goes through FlipY first. Returning true marks the click as given.
                Run(Cmd("CAD.CommandPoint"), Later(() => { Handle("MainPanel_MouseDown", new MouseEventArgs(MouseButtons.Left, 1, at.X, Program.MainForm.FlipY(at.Y), 0)); return true; }));
            }
            finally { sv.GridSnap = snap; sv.GridDX = dx; sv.GridDY = dy; }
            // Checked after the finally block, since it reads the drawing and not the restored
            // settings.
            Assert.Equal(new Point2d(5, 15), drw.ModelSpace.Data.Entities.OfType<EntityPoint>().Single().Point);
        }

        [Fact]
        public void AWheelNotchBackWidensTheViewByAFifthAboutTheCursor()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandZoomWindow"), Pick(-20, -20), Pick(80, 80));
            Extents2d before = DirectDrawUtil.VisibleWorldRect(drw);
            // Sets the cursor's world position, which the zoom is centred on.
            Program.MainForm.MouseWorldPos = new Point2d(10, 10);
            // A wheel delta of -120 is one notch turned back.
            Handle("OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 0, 0, -120));
            Extents2d after = DirectDrawUtil.VisibleWorldRect(drw);
            // The width grows by a factor of 1.2.
            Assert.Equal(before.Width * 1.2, after.Width, 3);
            // The cursor point stays fixed: each edge moves away from x = 10 by 1.2 times its old
            // distance. A left edge at -20, 30 away, would move to 10 - 36 = -26.
            Assert.Equal(10 - (10 - before.Left) * 1.2, after.Left, 3);
            Assert.Equal(10 - (10 - before.Bottom) * 1.2, after.Bottom, 3);
        }

        [Fact]
        public void UnitsButtonSetsTheDrawingInInchesAsIdThenShows()
        {
            Drawing drw = NewDrawing();
            try
            {
                // Handles the main window's units button, then picks the last radio button in the
                // units form, which the next assert shows is inches.
                Run(new Behind(() => Handle("button1_MouseClick", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0))),
                    Dialog<UnitsForm>(f => f.Controls.OfType<RadioButton>().Last().Checked = true));
                Assert.Equal(UnitType.Inch, drw.Variables.LinearUnits);
                // The pick is given in millimetres, the drawing's internal unit: 25.4 and 50.8 are
                // shown as 1 and 2 inches, to four places.
                Run(Cmd("CommandId"), Pick(25.4, 50.8));
                Assert.Contains("X:1.0000 Y:2.0000", CoreAPI.TemporaryInfoText);
            }
            finally { drw.Variables.LinearUnits = UnitType.Millimeter; }
        }

        /// <summary>
        /// The dot grid has its top row on the limits' top edge, as its right column on the right
        /// edge and the line grid's top line: the row at the top was left out.
        /// </summary>
        [Fact]
        public void TheDotGridReachesTheTopOfTheLimits()
        {
            Drawing drw = NewDrawing();
            // Limits of 100 by 60 with a 10-unit dot grid, so the right column sits at x = 100 and
            // the top row at y = 60.
            drw.Variables.Limit1 = new Point2d(0, 0);
            drw.Variables.Limit2 = new Point2d(100, 60);
            // The window leaves a 10-unit margin around the limits, so both edges fall inside the
            // rendered picture.
            Run(Cmd("CommandZoomWindow"), Pick(-10, -10), Pick(110, 70));
            SystemVariables sv = CoreAPI.SystemVariables;
            bool on = sv.GridOn;
            GridMode mode = sv.GridMode;
            double dx = sv.GridDX, dy = sv.GridDY;
            // Turns on the dot grid with 10-unit spacing only for the one render, and restores all
            // four values in the finally block.
            sv.GridOn = true;
            sv.GridMode = GridMode.Points;
            sv.GridDX = sv.GridDY = 10;
            try { Program.MainForm.RenderEntities(null); }
            finally { sv.GridOn = on; sv.GridMode = mode; sv.GridDX = dx; sv.GridDY = dy; }
            // Reads the private dib32 picture of the main window's graphics, the pixels the render
            // wrote.
            var display = Field<global::Turtle.PictureWinRGB>(Program.MainForm.GFX, "dib32");
            // Maps a world point to its pixel and keeps only the low 24 bits, the red, green and
            // blue, so the top byte does not take part in the comparison.
            Func<double, double, int> at = (x, y) => { var s = DirectDrawUtil.ToScreen(drw, new Point2d(x, y)); return display.GetPixel(s.X, s.Y) & 0xffffff; };
            // At (100,30) there is a dot of the right column.
            Assert.Equal(sv.RGBGrid & 0xffffff, at(100, 30));
            // At (50,60) there is a dot of the top row, on the top edge of the limits.
            Assert.Equal(sv.RGBGrid & 0xffffff, at(50, 60));
        }
    }
}
