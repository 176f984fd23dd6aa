using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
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
        static Drawing NewDrawing()
        {
            CommandNew.Apply();
            return CoreAPI.CurrentDrawing;
        }

        /// <summary>The command of that class as the program registered it, else a new one.</summary>
        static IUserCommand Cmd(string name)
        {
            Type t = typeof(MainForm).Assembly.GetType("DALVEREX.DORROTRA." + name);
            var commands = (Dictionary<string, IUserCommand>)typeof(MainForm).GetField("usercommands", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Program.MainForm);
            return commands.Values.FirstOrDefault(c => c.GetType() == t) ?? (IUserCommand)System.Activator.CreateInstance(t, true);
        }

        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>Once a shown dialog that matches is open: acts on it (the act closes it).</summary>
        static Func<bool> OnForm(Func<Form, bool> which, Action<Form> act) => () =>
        {
            Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x != Program.MainForm && x.Visible && which(x));
            if (f == null) return false;
            act(f);
            return true;
        };

        /// <summary>Once a dialog of type T is shown: fills it and presses its button of that field.</summary>
        static Func<bool> Press<T>(Action<T> fill, string button) where T : Form =>
            OnForm(f => f is T, f => { fill((T)f); Field<Button>(f, button).PerformClick(); });

        static LinkListNode<Entity> AddLine(Drawing drw, double x1, double y1, double x2, double y2)
        {
            return CoreAPI.AddEntity(drw, new EntityLine(x1, y1, x2, y2));
        }

        [Fact]
        public void AboutOpensTheAboutDialog()
        {
            bool shown = false;
            Run(Cmd("CommandAbout"), Dialog<AboutForm>(f => shown = true));
            Assert.True(shown);
        }

        [Fact]
        public void CloseClosesTheUnmodifiedDrawingAndCloseAllClosesEveryDrawing()
        {
            Drawing first = NewDrawing();
            Drawing second = NewDrawing();
            Run(Cmd("CommandClose"));
            Assert.NotSame(second, CoreAPI.CurrentDrawing);
            NewDrawing();
            Run(Cmd("CommandCloseAll"));
            Assert.Null(CoreAPI.CurrentDrawing);
        }

        [Fact]
        public void IdShowsThePickedPoint()
        {
            NewDrawing();
            Run(Cmd("CommandId"), Pick(12.5, 3));
            Assert.Contains("X:", CoreAPI.TemporaryInfoText);
            Assert.Contains("12.5", CoreAPI.TemporaryInfoText);
        }

        [Fact]
        public void LimitsTakesTheTwoCornersInAnyOrder()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandLimits"), Pick(5, 8), Pick(2, 10));
            Assert.Equal(new Point2d(2, 8), drw.Variables.Limit1);
            Assert.Equal(new Point2d(5, 10), drw.Variables.Limit2);
        }

        [Fact]
        public void GridSettingsSetsTheSpacingAndModeOnOk()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandGridSettings"), Press<GridForm>(f =>
            {
                Field<UniEdit>(f, "DX").Value = 7;
                Field<UniEdit>(f, "DY").Value = 3;
                Field<RadioButton>(f, "Lines").Checked = true;
            }, "OkBtn"));
            Assert.Equal(7, drw.Variables.GridDX, 6);
            Assert.Equal(3, drw.Variables.GridDY, 6);
            Assert.Equal(GridMode.Lines, drw.Variables.GridMode);
        }

        [Fact]
        public void ZoomExtentsShowsAllTheEntities()
        {
            Drawing drw = NewDrawing();
            AddLine(drw, 1000, 1000, 1100, 1050);
            Run(Cmd("CommandZoomExtents"));
            Extents2d view = DirectDrawUtil.VisibleWorldRect(drw);
            Assert.True(view.Left <= 1000 && view.Right >= 1100 && view.Bottom <= 1000 && view.Top >= 1050);
            Assert.True(view.Width < 200 || view.Height < 100);
        }

        [Fact]
        public void ZoomWindowShowsThePickedWindow()
        {
            Drawing drw = NewDrawing();
            Run(Cmd("CommandZoomWindow"), Pick(20, 30), Pick(10, 10));
            Extents2d view = DirectDrawUtil.VisibleWorldRect(drw);
            Assert.Equal(15, view.Center.x, 3);
            Assert.Equal(20, view.Center.y, 3);
            Assert.True(Math.Abs(view.Width - 10) < 1e-3 || Math.Abs(view.Height - 20) < 1e-3);
        }

        [Fact]
        public void ZoomInHalvesAndZoomOutDoublesTheView()
        {
            Drawing drw = NewDrawing();
            Extents2d before = DirectDrawUtil.VisibleWorldRect(drw);
            Run(Cmd("CommandZoomIn"));
            Assert.Equal(before.Width / 2, DirectDrawUtil.VisibleWorldRect(drw).Width, 3);
            Run(Cmd("CommandZoomOut"));
            Assert.Equal(before.Width, DirectDrawUtil.VisibleWorldRect(drw).Width, 3);
        }

        [Fact]
        public void ZoomHalvesTheViewAtEachPickUntilEscape()
        {
            Drawing drw = NewDrawing();
            Extents2d before = DirectDrawUtil.VisibleWorldRect(drw);
            Run(Cmd("CommandZoom"), Pick(before.Center.x, before.Center.y), Pick(before.Center.x, before.Center.y));
            Assert.Equal(before.Width / 4, DirectDrawUtil.VisibleWorldRect(drw).Width, 3);
        }

        [Fact]
        public void PanMovesTheViewByTheDragReversed()
        {
            Drawing drw = NewDrawing();
            Extents2d before = DirectDrawUtil.VisibleWorldRect(drw);
            Run(Cmd("CommandPan"), Pick(10, 10), Pick(15, 12));
            Extents2d after = DirectDrawUtil.VisibleWorldRect(drw);
            Assert.Equal(before.Left - 5, after.Left, 3);
            Assert.Equal(before.Bottom - 2, after.Bottom, 3);
        }

        [Fact]
        public void ZoomObjectFitsThePickedEntity()
        {
            Drawing drw = NewDrawing();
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
            drw.UndoStep("line");
            Run(Cmd("CommandUndo"));
            Assert.Equal(0, drw.ModelSpace.Data.Entities.Count);
            Run(Cmd("CommandUndo"));
            Run(Cmd("CommandRedo"));
            Assert.Equal(1, drw.ModelSpace.Data.Entities.Count);
            Run(Cmd("CommandRedo"));
            Assert.Equal(1, drw.ModelSpace.Data.Entities.Count);
        }
    }
}
