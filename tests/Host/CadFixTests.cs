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

        /// <summary>A union of two circles adds its one outline and nothing else.</summary>
        [Fact]
        public void BooleanUnionAddsOnlyTheResultOutline()
        {
            Drawing drw = NewDrawing();
            CoreAPI.AddEntity(drw, new EntityCircle(0, 0, 5));
            CoreAPI.AddEntity(drw, new EntityCircle(6, 0, 5));
            Run(Registered("DALVEREX.DORROTRA.CAD.CommandBoolean"), Later(Pick(-5, 0)), Later(Pick(11, 0)), Later(Key(Keys.Enter)));
            ProgramFixture.FreshSettings(); // its prompts keep their answers under hidden (empty) ids: the slot other settings share
            Assert.IsType<EntityPoly>(drw.ModelSpace.Data.Entities.Cast<Entity>().Single());
        }

        /// <summary>Pocketing paths its own copy of the selected outline: the outline stays where it is.</summary>
        [Fact]
        public void PocketingLeavesTheSelectedOutlineWhereItIs()
        {
            Drawing drw = NewDrawing();
            var square = new EntityPoly(new Poly2d(new Point2d(0, 0), new Point2d(10, 0), new Point2d(10, 10), new Point2d(0, 10)) { Closed = true });
            CoreAPI.AddEntity(drw, square).Data.Selected = true;
            // The paths run at 45 degrees, one apart.
            Run(Registered("DALVEREX.DORROTRA.CAD.Pocketing.CommandPocketing"), Later(Pick(0, 0)), Later(Pick(10, 10)), Later(Pick(0, 0)), Later(Pick(0, 1)));
            ProgramFixture.FreshSettings();
            Assert.True(drw.ModelSpace.Data.Entities.Count > 1);
            Extents2d e = square.Poly.Extents;
            Assert.Equal(new[] { 0.0, 0, 10, 10 }, new[] { e.Left, e.Bottom, e.Right, e.Top }.Select(v => Math.Round(v, 6)));
        }
    }
}
