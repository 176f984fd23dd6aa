using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Cam2d2.Bev5xV2;
using DALVEREX.DORROTRA;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Xunit;
using B = Tests.Host.BevelJobsTests;

namespace Tests.Host
{
    /// <summary>
    /// The 3D editor's measuring and model-editing commands, run by name in the 5-axis editor
    /// (opened as BevelJobsTests opens it) on geometry made here, with the numbers they give checked.
    /// </summary>
    [Collection("Program")]
    public class Bev5xCmdsTests
    {
        /// <summary>A 10 x 20 x 5 block as a mesh (an STL read in), its corner at the origin.</summary>
        static Mesh Block()
        {
            var m = Mesh.CreateBox(10, 20, 5);
            BevAPI.Viewport.Add(m, System.Drawing.Color.Gray);
            return m;
        }

        /// <summary>A click (down and up) where the world point shows, as the window selection takes it.</summary>
        static Func<bool> Click(double x, double y, double z) => () =>
        {
            if (!B.Waiting) return false;
            var vp = BevAPI.Viewport;
            Point3D s = vp.WorldToScreen(new Point3D(x, y, z));
            var at = new MouseEventArgs(MouseButtons.Left, 1, (int)Math.Round(s.X), (int)Math.Round(vp.Height - s.Y), 0);
            foreach (string m in new[] { "OnMouseMove", "OnMouseDown", "OnMouseUp" })
                typeof(Control).GetMethod(m, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vp, new object[] { at });
            return true;
        };

        [Fact]
        public void SectionOfABlockIsItsRectangleAtThePickedHeight()
        {
            using (var frm = B.OpenEditor())
            {
                Block();
                B.Run(frm, "Section", B.Pick(0, 0, 2.5));
                var c = Assert.Single(B.All<CompositeCurve>());
                Assert.True(c.IsClosed);
                Assert.Equal(60, c.Length(), 1);
                Assert.Equal(2.5, c.StartPoint.Z, 1);
            }
        }

        /// <summary>The line runs on from its nearer end to the plane picked (the ground: the pick lies nearest the model's bottom).</summary>
        [Fact]
        public void ExtendRunsTheCurveOnToThePickedPlane()
        {
            using (var frm = B.OpenEditor())
            {
                B.SketchXY(frm);
                BevAPI.Viewport.Add(new Line(0, 0, 5, 10, 0, 10), System.Drawing.Color.Red);
                B.Run(frm, "Extend", B.Pick(5, 0, 7.5), B.Pick(-8, 8, 0));
                Line l = B.All<Line>().Last();
                Assert.Equal(0, l.StartPoint.DistanceTo(new Point3D(0, 0, 5)), 6);
                Assert.Equal(0, l.EndPoint.DistanceTo(new Point3D(-10, 0, 0)), 6);
            }
        }

        /// <summary>A line above a sloping mesh (z = x / 2), dropped straight down onto it by its triangles.</summary>
        [Fact]
        public void DropCurveLaysTheCurveOntoTheMesh()
        {
            using (var frm = B.OpenEditor())
            {
                BevAPI.Viewport.Add(new Mesh(new[] { new Point3D(0, 0, 0), new Point3D(10, 0, 5), new Point3D(10, 20, 5), new Point3D(0, 20, 0) },
                    new[] { new IndexTriangle(0, 1, 2), new IndexTriangle(0, 2, 3) }), System.Drawing.Color.Gray);
                BevAPI.Viewport.Add(new Line(1, 1, 10, 9, 19, 10), System.Drawing.Color.Red);
                B.Run(frm, "DropCurve", B.Steps(B.SelectAll, Click(5, 10, 2.5), B.Key(Keys.Return), B.Key(Keys.Return),
                    () => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal) is Form box && (box.DialogResult = DialogResult.No) == DialogResult.No));
                var c = Assert.Single(B.All<CompositeCurve>());
                Assert.Equal(0, c.StartPoint.DistanceTo(new Point3D(1, 1, 0.5)), 6);
                Assert.Equal(0, c.EndPoint.DistanceTo(new Point3D(9, 19, 4.5)), 6);
                Assert.Empty(B.All<Line>());
            }
        }

        /// <summary>Measure draws the dimension of the two points picked, with its length as text.</summary>
        [Fact]
        public void MeasureDimensionsTheTwoPicks()
        {
            using (var frm = B.OpenEditor())
            {
                B.SketchXY(frm);
                List<KeyValuePair<Line, string>> dims = null;
                B.Run(frm, "Measure", B.Pick(0, 0), B.Pick(30, 40), () =>
                {
                    // The command's dimensions, from its overlay painter.
                    var overlay = (Delegate)typeof(Bev5xViewport).GetField("OverlayEventFull", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(BevAPI.Viewport);
                    object cmd = overlay.GetInvocationList().Select(h => h.Target).Single(t => t?.GetType().Name == "CommandMeasure");
                    dims = (List<KeyValuePair<Line, string>>)B.Field(cmd, "dims");
                    return true;
                });
                var d = Assert.Single(dims);
                Assert.Equal(50, d.Key.Length(), 1);
                Assert.StartsWith("50.0", d.Value);
            }
        }

        /// <summary>The data point window's Add takes the point picked on the block's top into the model's data points.</summary>
        [Fact]
        public void DataPointsAddsThePickedPoint()
        {
            using (var frm = B.OpenEditor())
            {
                Block();
                BevAPI.SetSketchPlane(new Plane(new Point3D(0, 0, 5), Vector3D.AxisZ));
                B.Run(frm, "DataPoints", InputDriver.Later(B.Window<DataPointsForm>(f => B.Click(f, "AddBtn"))), B.Pick(5, 10, 5), B.Key(Keys.Return),
                    B.Window<DataPointsForm>(f => f.Close()));
                DataPoint dp = Assert.Single(BevAPI.Viewport.DataPoints);
                Assert.Equal(0, new Point3D(dp.X, dp.Y, dp.Z).DistanceTo(new Point3D(5, 10, 5)), 1);
            }
        }

        /// <summary>The Z position window moves the model so its top stands at the height typed, and its third button sets it on Z 0.</summary>
        [Fact]
        public void ZPositionMovesTheModelToTheHeightGiven()
        {
            using (var frm = B.OpenEditor())
            {
                Mesh m = Block();
                B.Run(frm, "zposition", B.Window<ZPositionForm>(f =>
                {
                    ((UniEdit)B.Field(f, "uniEdit2")).Value = 12;
                    B.Click(f, "button1");
                }));
                Assert.Equal(7, m.BoxMin.Z, 6);
                Assert.Equal(12, m.BoxMax.Z, 6);
                B.Run(frm, "zposition", B.Window<ZPositionForm>(f => B.Click(f, "button3")));
                Assert.Equal(0, m.BoxMin.Z, 6);
            }
        }

        /// <summary>A circle offset outwards is the circle 2 larger (it came out as a point: the circle was taken for an open arc).</summary>
        [Fact]
        public void OffsetOfACircleKeepsItsDistance()
        {
            using (var frm = B.OpenEditor())
            {
                B.SketchXY(frm);
                BevAPI.Viewport.Add(new Circle(0, 0, 0, 10), System.Drawing.Color.Red);
                B.Run(frm, "Offset", B.Pick(10, 0), B.Pick(0, 0), B.Pick(0, 2), B.Pick(13, 0));
                var c = Assert.Single(B.All<CompositeCurve>());
                Assert.Equal(2 * Math.PI * 12, c.Length(), 0);
                Assert.All(c.Vertices, v => Assert.Equal(12, v.DistanceTo(Point3D.Origin), 1));
            }
        }
    }
}
