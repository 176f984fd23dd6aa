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
    /// Faults seen using the CAD host's commands in the running program, each where the use met it.
    /// </summary>
    [Collection("Program")]
    public class HostUseTests
    {
        static Func<bool> P(double x, double y) => Later(Pick(x, y));

        static Func<bool> K(Keys key) => Later(Key(key));

        [Fact]
        public void ScaleTakesTheSelectionsCentreAsBasePointOnTheDefaultKey()
        {
            Drawing drw = NewDrawing();
            var line = new EntityLine(0, 0, 4, 0) { Selected = true };
            CoreAPI.AddEntity(drw, line);
            // Return at the base point takes the offered centre (2,0); the pick 3 away scales by 3.
            Run(Registered("DALVEREX.DORROTRA.CAD.CommandScale"), K(Keys.Enter), P(2, 3));
            Line2d l = drw.ModelSpace.Data.Entities.OfType<EntityLine>().Single().Line;
            Assert.Equal(-4, l.Start.x, 6);
            Assert.Equal(8, l.End.x, 6);
        }

        [Fact]
        public void PolygonTakesTheOfferedEdgeCountOnTheDefaultKey()
        {
            Drawing drw = NewDrawing();
            int edges = CadAPI.Variables.NGonEdges;
            Run(Registered("DALVEREX.DORROTRA.CAD.CommandNGon"), K(Keys.Enter), P(0, 0), P(5, 0));
            Assert.Equal(edges, drw.ModelSpace.Data.Entities.OfType<EntityPoly>().Single().Poly.NodeCount);
        }

        [Fact]
        public void PreferencesKeepTheRunningSnapModesOnOk()
        {
            // The form showed every snap mode checked, so its OK turned them all on.
            SystemVariables sv = CoreAPI.SystemVariables;
            ObjectSnapType mode = sv.DefaultSnapMode;
            ProgramFixture.FreshSettings();
            sv.DefaultSnapMode = ObjectSnapType.EndPoint;
            try
            {
                Run(Registered("DALVEREX.DORROTRA.CommandPreferences"), () =>
                {
                    PreferencesForm f = Application.OpenForms.OfType<PreferencesForm>().FirstOrDefault(x => x.Visible);
                    f?.Controls.Find("OKBtn", true).OfType<Button>().Single().PerformClick();
                    return f != null;
                });
                Assert.Equal(ObjectSnapType.EndPoint | ObjectSnapType.Point, sv.DefaultSnapMode);
            }
            finally { sv.DefaultSnapMode = mode; }
        }
    }
}
