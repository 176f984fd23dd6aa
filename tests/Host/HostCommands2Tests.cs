using System;
using System.Collections.Generic;
using System.IO;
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
    /// The host's remaining commands (circle variants, import, recover, the debug and test
    /// commands, the ones whose target is hidden) run as the program registered them.
    /// </summary>
    [Collection("Program")]
    public class HostCommands2Tests
    {
        static readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "hostcommands2tests")).FullName;

        static Drawing NewDrawing()
        {
            CommandNew.Apply();
            return CoreAPI.CurrentDrawing;
        }

        static Func<bool> P(double x, double y) => Later(Pick(x, y));

        /// <summary>Once a file dialog is open: types the name and presses its Open/Save button.</summary>
        static Func<bool> FileName(string path) => () =>
        {
            Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "DialogForm" && f.Visible);
            if (form == null) return false;
            const BindingFlags all = BindingFlags.NonPublic | BindingFlags.Instance;
            object dlg = form.GetType().GetField("owner", all).GetValue(form);
            ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", all).GetValue(dlg)).Text = path;
            ((Button)typeof(FileDialog).GetField("openSaveButton", all).GetValue(dlg)).PerformClick();
            return true;
        };

        [Fact]
        public void Circle2PGoesThroughTheTwoPicks()
        {
            Drawing drw = NewDrawing();
            Run(Registered("DALVEREX.DORROTRA.CAD.CommandCircle2P"), P(0, 0), P(10, 0));
            Circle2d c = drw.ModelSpace.Data.Entities.OfType<EntityCircle>().Single().Circle;
            Assert.Equal(5, c.Radius, 6);
            Assert.Equal(5, c.Center.x, 6);
        }

        [Fact]
        public void Circle3PGoesThroughTheThreePicks()
        {
            Drawing drw = NewDrawing();
            Run(Registered("DALVEREX.DORROTRA.CAD.CommandCircle3P"), P(0, 0), P(10, 0), P(5, 5));
            Circle2d c = drw.ModelSpace.Data.Entities.OfType<EntityCircle>().Single().Circle;
            Assert.Equal(5, c.Radius, 6);
            Assert.Equal(5, c.Center.x, 6);
            Assert.Equal(0, c.Center.y, 6);
        }

        [Fact]
        public void Circle2PRGoesThroughTheTwoPicksWithThePickedRadius()
        {
            Drawing drw = NewDrawing();
            Run(Registered("DALVEREX.DORROTRA.CAD.CommandCircle2PR"), P(0, 0), P(6, 0), P(6, 5));
            Circle2d c = drw.ModelSpace.Data.Entities.OfType<EntityCircle>().Single().Circle;
            Assert.Equal(5, c.Radius, 6);
            Assert.Equal(0, c.Distance(new Point2d(0, 0)), 6);
            Assert.Equal(0, c.Distance(new Point2d(6, 0)), 6);
        }
    }
}
