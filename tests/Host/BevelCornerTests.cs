using System;
using System.Linq;
using Cam2d2;
using Cam2d2.Bev5xV2;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Xunit;

namespace Tests.Host
{
    /// <summary>The 5-axis editor's ruled toolpath round a bevelled block (see BevelJobsTests for how the editor is driven).</summary>
    [Collection("Program")]
    public class BevelCornerTests
    {
        /// <summary>
        /// A block 6 x 4 at the bottom and 5 x 3 at the top 2 higher (faces leaning 14.04 degrees,
        /// corner edges atan(sqrt(0.5) / 2) = 19.47 degrees): its top and bottom faces picked as
        /// contours and the toolpath added by a pick in the middle of the long top edge. The ruled
        /// tool lines lean least mid-face and most on the corner edges, never more; the tool ends
        /// are paired along the tool-end polyline by length (they leaned up to 23.9 degrees near
        /// the start while the stand-in's polyline ran its parameter by vertex).
        /// </summary>
        [Fact]
        public void ToolpathAddedOnTheFacesOfABevelledBlockLeansNoMoreThanItsCornerEdges()
        {
            using (var frm = BevelJobsTests.OpenEditor())
            {
                Point3D[] bot = { new Point3D(-3, -2, 0), new Point3D(3, -2, 0), new Point3D(3, 2, 0), new Point3D(-3, 2, 0), new Point3D(-3, -2, 0) };
                Point3D[] top = bot.Select(p => new Point3D(p.X - Math.Sign(p.X) * 0.5, p.Y - Math.Sign(p.Y) * 0.5, 2)).ToArray();
                foreach (Point3D[] outline in new[] { bot, top })
                {
                    BevAPI.Viewport.Add(new LinearPath(outline), System.Drawing.Color.Red);
                    BevelJobsTests.Run(frm, "PrimSurface", BevelJobsTests.SelectAll);
                }
                for (int i = 0; i < 4; i++)
                    BevAPI.Viewport.Add(new Line(bot[i], top[i]), System.Drawing.Color.Red);
                BevelJobsTests.Run(frm, "Curves", InputDriver.Later(BevelJobsTests.Window<ContourForm>(f => BevelJobsTests.Click(f, "button3"))),
                    BevelJobsTests.Pick(0, 0, 2), BevelJobsTests.Pick(2.8, 1.8, 0), BevelJobsTests.Key(System.Windows.Forms.Keys.Return),
                    BevelJobsTests.Window<ContourForm>(f => BevelJobsTests.Click(f, "button7")));
                BevelJobsTests.Run(frm, "ToolPath", InputDriver.Later(BevelJobsTests.Window<ToolpathForm>(f => BevelJobsTests.Click(f, "button7"))),
                    BevelJobsTests.Pick(0, -1.5, 2));
                EntityToolPath tp = Assert.Single(BevelJobsTests.All<EntityToolPath>());
                double[] tilts = tp.Recalculate(false).SelectMany(l => l).Select(l => Vector3D.AngleBetween(Vector3D.AxisZ, new Vector3D(l.EndPoint, l.StartPoint)) * 180 / Math.PI).ToArray();
                Assert.Equal(14.04, tilts.Min(), 2);
                Assert.Equal(19.47, tilts.Max(), 2);
            }
        }

        /// <summary>
        /// The head angles of a tool leaning 30 degrees towards +X on the default head (C about Z,
        /// then B about Y), as the 5-axis output turns a measure point's direction into them: by hand
        /// (C 0, B -30) or (C 180, B 30). With C limited to +-90 the second is out of reach, so the
        /// first is given even when the previous C was positive (the second's B was checked against
        /// the C limit, so C 180 went out).
        /// </summary>
        [Fact]
        public void HeadAnglesOfA30DegreeBevelStayInsideTheMajorAxisLimits()
        {
            var head = new HeadDefinition { MajorMin = -90, MajorMax = 90 };
            DALVEREX.Genamo.Vector3d ab = Cam2d2.Bev5xV2.HeadAdjustForm.ABC(head, 0, new DALVEREX.Genamo.Vector3d(0.5, 0, -Math.Sqrt(0.75)), 0.1);
            Assert.Equal(0, ab.x * 180 / Math.PI, 2);
            Assert.Equal(-30, ab.y * 180 / Math.PI, 2);
        }
    }
}
