using System;
using System.Collections.Generic;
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
                EntityToolPath tp = ToolpathOnBevelledBlock(frm, 1);
                double[] tilts = tp.Recalculate(false).SelectMany(l => l).Select(l => Vector3D.AngleBetween(Vector3D.AxisZ, new Vector3D(l.EndPoint, l.StartPoint)) * 180 / Math.PI).ToArray();
                Assert.Equal(14.04, tilts.Min(), 2);
                Assert.Equal(19.47, tilts.Max(), 2);
            }
        }

        /// <summary>
        /// The head adjust window (as HeadAdjustEvent opens it) on that toolpath lists each of its
        /// points, the last with no point after it among them (its Load read past the last one and threw).
        /// </summary>
        [Fact]
        public void HeadAdjustWindowListsEachPointOfTheToolpath()
        {
            using (var frm = BevelJobsTests.OpenEditor())
            {
                EntityToolPath tp = ToolpathOnBevelledBlock(frm, 1);
                var pths = new List<List<PrepCut3d.Point3DVec>>();
                tp.Recalculate(false, pths);
                using (var f = new HeadAdjustForm(tp) { Owner = frm })
                {
                    f.Show();
                    Assert.Equal(pths.Sum(p => p.Count - 1) + 1, ((System.Windows.Forms.ListBox)BevelJobsTests.Field(f, "listBox1")).Items.Count);
                }
            }
        }

        /// <summary>
        /// The head adjust window solves its own points (major axis limited to +-300 degrees) after
        /// the head angles of a shorter path were calculated (one point): each point gets valid angles (it weighed its start
        /// candidates with the other path's solutions and read past their end).
        /// </summary>
        [Fact]
        public void HeadAdjustWindowSolvesItsPointsAfterAnotherPathWasCalculated()
        {
            using (var frm = BevelJobsTests.OpenEditor())
            {
                EntityToolPath tp = ToolpathOnBevelledBlock(frm, 1);
                // Models of the default head's units, which the window shows.
                foreach (HeadDefinitionUnit u in new HeadDefinition().Units)
                    System.IO.File.WriteAllText(System.IO.Directory.CreateDirectory(DALVEREX.DORROTRA.CoreAPI.PathShared + "StaticHeads").FullName + "/" + new Cam2d2.Sim3d2.HeadUnit(u).Name + ".stl",
                        "solid p\nfacet normal 0 0 1\nouter loop\nvertex 0 0 0\nvertex 1 0 0\nvertex 0 1 0\nendloop\nendfacet\nendsolid p\n");
                CamAPI.Variables.Mac2.HeadPrimaryMin = -300;
                CamAPI.Variables.Mac2.HeadPrimaryMax = 300;
                HeadAdjustForm.Calculate(new List<PrepCut3d.Point3DVec> { new PrepCut3d.Point3DVec(new DALVEREX.Genamo.Point3d(0, 0, 0), new DALVEREX.Genamo.Vector3d(0.5, 0, 1), Quality.None) }, new HeadDefinition(), false, 0);
                using (var f = new HeadAdjustForm(tp) { Owner = frm })
                {
                    f.Show();
                    var vectors = (List<AB5XVEC>)BevelJobsTests.Field(f, "Vectors");
                    Assert.Equal(((System.Windows.Forms.ListBox)BevelJobsTests.Field(f, "listBox1")).Items.Count, vectors.Count);
                    Assert.All(vectors, v => Assert.True(v.Valid));
                }
            }
        }

        /// <summary>The toolpath above on the block made k times as large.</summary>
        static EntityToolPath ToolpathOnBevelledBlock(B3D5XV2Form frm, double k)
        {
            Point3D[] bot = { new Point3D(-3 * k, -2 * k, 0), new Point3D(3 * k, -2 * k, 0), new Point3D(3 * k, 2 * k, 0), new Point3D(-3 * k, 2 * k, 0), new Point3D(-3 * k, -2 * k, 0) };
            Point3D[] top = bot.Select(p => new Point3D(p.X - Math.Sign(p.X) * 0.5 * k, p.Y - Math.Sign(p.Y) * 0.5 * k, 2 * k)).ToArray();
            foreach (Point3D[] outline in new[] { bot, top })
            {
                BevAPI.Viewport.Add(new LinearPath(outline), System.Drawing.Color.Red);
                BevelJobsTests.Run(frm, "PrimSurface", BevelJobsTests.SelectAll);
            }
            for (int i = 0; i < 4; i++)
                BevAPI.Viewport.Add(new Line(bot[i], top[i]), System.Drawing.Color.Red);
            BevelJobsTests.Run(frm, "Curves", InputDriver.Later(BevelJobsTests.Window<ContourForm>(f => BevelJobsTests.Click(f, "button3"))),
                BevelJobsTests.Pick(0, 0, 2 * k), BevelJobsTests.Pick(2.8 * k, 1.8 * k, 0), BevelJobsTests.Key(System.Windows.Forms.Keys.Return),
                BevelJobsTests.Window<ContourForm>(f => BevelJobsTests.Click(f, "button7")));
            BevelJobsTests.Run(frm, "ToolPath", InputDriver.Later(BevelJobsTests.Window<ToolpathForm>(f => BevelJobsTests.Click(f, "button7"))),
                BevelJobsTests.Pick(0, -1.5 * k, 2 * k));
            return Assert.Single(BevelJobsTests.All<EntityToolPath>());
        }

        /// <summary>
        /// That toolpath on the block 10 times as large (top 50 x 30), with loops (LoopCalculator)
        /// from a lean of 5 degrees, line-arc-line of radius 2: each face is cut at its own lean
        /// (14.04 degrees) on past the corner, where the cut turns round a loop of radius 2 (out
        /// to 27.5 + 2 from the middle) onto the next face; the tool no longer sweeps through the
        /// corner edges' 19.47 degrees, and the cut ends where it began.
        /// </summary>
        [Fact]
        public void LoopsCutEachFaceAtItsLeanAndTurnRoundTheCorners()
        {
            using (var frm = BevelJobsTests.OpenEditor())
            {
                EntityToolPath tp = ToolpathOnBevelledBlock(frm, 10);
                tp.Settings.Loops = true;
                tp.Settings.LoopsTiltByMachine = false;
                tp.Settings.LoopsTilt = 5;
                tp.Settings.LoopsAngle = 30;
                tp.Settings.LoopsType = 2;
                tp.Settings.LoopsMinRadius = 2;
                List<Line> lines = tp.Recalculate(false).SelectMany(l => l).ToList();
                Assert.All(lines, l => Assert.InRange(Vector3D.AngleBetween(Vector3D.AxisZ, new Vector3D(l.EndPoint, l.StartPoint)) * 180 / Math.PI, 5, 14.05));
                Assert.InRange(lines.Max(l => l.StartPoint.X), 29.4, 29.52);
                Assert.Equal(0, lines[0].StartPoint.DistanceTo(lines[lines.Count - 1].StartPoint), 6);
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

        /// <summary>
        /// The motor path of the 45 degree head for two points whose tool leans 30 degrees, the
        /// second turned 10 degrees about Z: its second angles are the first's with A 10 degrees
        /// on (every step cost 1, so the path took the first candidate found, A 221 degrees on).
        /// </summary>
        [Fact]
        public void MotorPathOfTwoPointsMovesTheMotorsLeast()
        {
            var cut = new PartPoly();
            for (int i = 0; i < 2; i++)
                cut.Add(new PartPoint(10 * i, 0) { ToolDir = new DALVEREX.Genamo.Vector3d(0.5 * Math.Cos(i * 10 * Math.PI / 180), 0.5 * Math.Sin(i * 10 * Math.PI / 180), -Math.Sqrt(0.75)) });
            List<MotorAngles> path = HeadKinematic.TOPS45.ComputeOptimalPath(cut);
            Assert.Equal(2, path.Count);
            Assert.Equal(10, Math.Abs(path[1].A - path[0].A) * 180 / Math.PI, 3);
            Assert.Equal(0, path[1].B - path[0].B, 3);
        }
    }
}
