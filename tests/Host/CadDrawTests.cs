using System.Linq;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using Xunit;
using static Tests.Host.InputDriver;

namespace Tests.Host
{
    /// <summary>
    /// The drawing commands as the program runs them (the registered command, picked and keyed input).
    /// </summary>
    [Collection("Program")]
    public class CadDrawTests
    {
        [Fact]
        public void LineAddsALineFromEachPickToTheNext()
        {
            CommandNew.Apply();
            Drawing drw = CoreAPI.CurrentDrawing;
            var cmd = (IUserCommand)System.Activator.CreateInstance(typeof(MainForm).Assembly.GetType("DALVEREX.DORROTRA.CAD.CommandLine"), true);
            Run(cmd, Pick(0, 0), Pick(10, 0), Pick(10, 5));
            var lines = drw.ModelSpace.Data.Entities.OfType<EntityLine>().ToList();
            Assert.Equal(2, lines.Count);
            Assert.Equal(10, lines[0].Line.Length, 6);
        }
    }
}
