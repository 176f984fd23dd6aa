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
    /// Drawing commands checked again by use, each through the command as the program registered it.
    /// </summary>
    [Collection("Program")]
    public class CadFixTests
    {
        /// <summary>
        /// Escape at both tangent prompts leaves every node Auto: at the middle pick of a peak the
        /// handles lie level, the one toward the previous pick on its side, a quarter of the
        /// shorter span long (the bisector meets the chord 100 away, past the cap).
        /// </summary>
        [Fact]
        public void BezierWithSkippedTangentsRunsSmoothlyOverTheMiddlePick()
        {
            CommandNew.Apply();
            Drawing drw = CoreAPI.CurrentDrawing;
            Run(Registered("DALVEREX.DORROTRA.CAD.CommandBezier"), Later(Pick(0, 0)), Later(Pick(100, 100)), Later(Pick(200, 0)),
                Later(Key(Keys.Enter)), Later(Key(Keys.Escape)), Later(Key(Keys.Escape)));
            EntitySpline.BezierNode top = drw.ModelSpace.Data.Entities.OfType<EntitySpline>().Single().nodes[1];
            double quarter = System.Math.Sqrt(2) * 100 / 4;
            Assert.Equal(100 - quarter, top.c0.x, 6);
            Assert.Equal(100 + quarter, top.c1.x, 6);
            Assert.Equal(100, top.c0.y, 6);
        }

        /// <summary>
        /// Behind Skew's licence check: the picked quarter arc, skewed (X axis to 45 degrees, Y axis
        /// to 60), becomes an elliptic arc over the same quarter, not over the other three.
        /// </summary>
        [Fact]
        public void SkewTurnsAnArcIntoAnEllipticArcOverTheSamePiece()
        {
            object skew = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(CommandSkew));
            var m = (Matrix2d)typeof(CommandSkew).GetMethod("SkewMatrix", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(skew, new object[] { new Point2d(0, 0), System.Math.PI / 4, System.Math.PI / 3 });
            double d = 10 * System.Math.Sqrt(0.5);
            var arc = new EntityArc(Arc2d.Create3p(new Point2d(10, 0), new Point2d(d, d), new Point2d(0, 10)));
            var res = new List<Entity>();
            arc.TransformConvert(m, res);
            Point2d mid = ((EntityEllipse)res.Single()).Ellipse.MidPoint;
            mid.Transform(m.Inverse);
            Assert.Equal(0, mid.Distance(new Point2d(d, d)), 6);
        }
    }
}
