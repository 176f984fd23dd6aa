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
    /// The tool commands as the program registers and runs them (their Execute, given picks, keys
    /// and dialogs): corner cutout, the piping test command, the licence command; the commands
    /// behind a licence check refuse, and their own steps behind it are run as the command would.
    /// </summary>
    [Collection("Program")]
    public class ToolCommandTests
    {
        static readonly Assembly Program_ = typeof(MainForm).Assembly;

        static Drawing NewDrawing()
        {
            CommandNew.Apply();
            return CoreAPI.CurrentDrawing;
        }

        /// <summary>The command as the program registered it, else made as it makes it.</summary>
        static IUserCommand Command(string type)
        {
            Type t = Program_.GetType(type);
            var commands = (Dictionary<string, IUserCommand>)typeof(MainForm).GetField("usercommands", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Program.MainForm);
            return commands.Values.FirstOrDefault(c => c.GetType() == t) ?? (IUserCommand)System.Activator.CreateInstance(t, true);
        }

        /// <summary>Once a form of the named (internal) type is open: ends it with the result.</summary>
        static Func<bool> Close(string formType, DialogResult result) => () =>
        {
            Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == formType);
            if (form != null) form.DialogResult = result;
            return form != null;
        };

        static LinkListNode<Entity> AddLine(Drawing drw, double x1, double y1, double x2, double y2)
        {
            return CoreAPI.AddEntity(drw, new EntityLine(x1, y1, x2, y2));
        }

        [Fact]
        public void CornerCutoutCutsARoundReliefIntoThePickedCorner()
        {
            Drawing drw = NewDrawing();
            AddLine(drw, 0, 0, 10, 0);
            AddLine(drw, 0, 0, 0, 10);
            // First shape (a circle round the corner), radius 0.55; the dialog again at the end is cancelled.
            Run(Command("DORROTRA.CAMTools.CommandCornerCutout"), Close("CornerCutoutForm", DialogResult.OK),
                Pick(5, 0), Pick(0, 5), Key(Keys.Escape), Close("CornerCutoutForm", DialogResult.Cancel));
            List<Entity> ents = drw.ModelSpace.Data.Entities.ToList();
            Assert.Equal(new[] { 9.45, 9.45 }, ents.OfType<EntityLine>().Select(l => Math.Round(l.Line.Length, 6)));
            Arc2d relief = ents.OfType<EntityArc>().Single().Arc;
            Assert.Equal(0.55, relief.Radius, 6);
            Assert.Equal(0, relief.Center.Distance(new Point2d(0, 0)), 6);
            Assert.Equal(1.5 * Math.PI * 0.55, relief.Length, 6);
        }
    }
}
