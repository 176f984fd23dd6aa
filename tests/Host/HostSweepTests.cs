using System;
using System.Linq;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using Xunit;
using static Tests.Host.InputDriver;

namespace Tests.Host
{
    /// <summary>
    /// Faults a sweep of the host's registered commands met, each through the command as registered.
    /// </summary>
    [Collection("Program")]
    public class HostSweepTests
    {
        static IUserCommand Cmd(string name) => Registered("DALVEREX.DORROTRA.CAD." + name);

        static Func<bool> P(double x, double y) => Later(Pick(x, y));

        [Fact]
        public void BooleanUnionAddsOnlyTheResultOutline()
        {
            Drawing drw = NewDrawing();
            CoreAPI.AddEntity(drw, new EntityCircle(0, 0, 5));
            CoreAPI.AddEntity(drw, new EntityCircle(6, 0, 5));
            Run(Cmd("CommandBoolean"), P(-5, 0), P(11, 0), Later(Key(Keys.Enter)));
            ProgramFixture.FreshSettings();
            Assert.IsType<EntityPoly>(drw.ModelSpace.Data.Entities.Cast<Entity>().Single());
        }

        [Fact]
        public void PocketingLeavesTheSelectedOutlineWhereItIs()
        {
            Drawing drw = NewDrawing();
            var square = new EntityPoly(new Poly2d(new Point2d(0, 0), new Point2d(10, 0), new Point2d(10, 10), new Point2d(0, 10)) { Closed = true });
            CoreAPI.AddEntity(drw, square).Data.Selected = true;
            // The paths run at 45 degrees, one apart.
            Run(Cmd("Pocketing.CommandPocketing"), P(0, 0), P(10, 10), P(0, 0), P(0, 1));
            ProgramFixture.FreshSettings(); // it keeps its answers under hidden (empty) ids: the slot other settings share
            Assert.True(drw.ModelSpace.Data.Entities.Count > 1);
            Extents2d e = square.Poly.Extents;
            Assert.Equal(new[] { 0.0, 0, 10, 10 }, new[] { e.Left, e.Bottom, e.Right, e.Top }.Select(v => Math.Round(v, 6)));
        }
    }
}
