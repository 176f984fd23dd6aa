using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Cam2d2;
using Cam2d2.Bev5xV2;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// The 5-axis bevel editor used as a user uses it on a model made in it (see BevelJobsTests for
    /// how the editor is opened just behind its licence check and driven).
    /// </summary>
    [Collection("Program")]
    public class BevelUseTests
    {
        /// <summary>The edges of a block: its top and bottom outlines and the upright edges.</summary>
        static void AddBlockEdges(double x, double y, double w, double h, double z)
        {
            var corners = new[] { new Point3D(x, y, 0), new Point3D(x + w, y, 0), new Point3D(x + w, y + h, 0), new Point3D(x, y + h, 0), new Point3D(x, y, 0) };
            foreach (double zz in new[] { z, 0 })
                BevAPI.Viewport.Add(new LinearPath(corners.Select(c => new Point3D(c.X, c.Y, zz)).ToArray()), System.Drawing.Color.Red);
            foreach (Point3D c in corners.Skip(1))
                BevAPI.Viewport.Add(new Line(c.X, c.Y, 0, c.X, c.Y, z), System.Drawing.Color.Red);
        }

        /// <summary>
        /// The automatic toolpaths of a plate with a hole: the outline is cut at the quality chosen
        /// for external contours, the hole at the one for internal contours.
        /// </summary>
        [Fact]
        public void AutoToolPathCutsTheOutlineAtTheExternalQualityAndTheHoleAtTheInternal()
        {
            using (var frm = BevelJobsTests.OpenEditor())
            {
                AddBlockEdges(0, 0, 60, 40, 10);
                AddBlockEdges(20, 10, 20, 20, 10);
                BevelJobsTests.Run(frm, "AutoToolPath", BevelJobsTests.Dialog<AutoForm>(f =>
                {
                    ((ComboBox)BevelJobsTests.Field(f, "cQuality")).SelectedItem = Quality.Fine;
                    ((ComboBox)BevelJobsTests.Field(f, "cQualityInternal")).SelectedItem = Quality.Rough;
                }));
                List<EntityToolPath> tps = BevelJobsTests.All<EntityToolPath>();
                Assert.Equal(2, tps.Count);
                // The outline's top contour is the longer one.
                EntityToolPath outer = tps.OrderBy(t => t.GetBlock().TopCurve.Length).Last(), hole = tps.First(t => t != outer);
                Assert.Equal(Quality.Fine, outer.Settings.Quality);
                Assert.Equal(Quality.Rough, hole.Settings.Quality);
            }
        }

        /// <summary>
        /// The face picked on a model's surface (its outline filled by PrimSurface) gives the contour
        /// round the face, as the contour window's face selection makes it.
        /// </summary>
        [Fact]
        public void CurvesOfThePickedFaceFollowItsOutline()
        {
            using (var frm = BevelJobsTests.OpenEditor())
            {
                BevAPI.Viewport.Add(new LinearPath(new Point3D(-3, -2, 0), new Point3D(3, -2, 0), new Point3D(3, 2, 0), new Point3D(-3, 2, 0), new Point3D(-3, -2, 0)), System.Drawing.Color.Red);
                BevelJobsTests.Run(frm, "PrimSurface", BevelJobsTests.SelectAll);
                // The face selection runs inside the button's click: given from its own timer (see InputDriver.Later).
                BevelJobsTests.Run(frm, "Curves", InputDriver.Later(BevelJobsTests.Window<ContourForm>(f => BevelJobsTests.Click(f, "button3"))),
                    BevelJobsTests.Pick(0, 0), BevelJobsTests.Key(Keys.Return), BevelJobsTests.Window<ContourForm>(f => BevelJobsTests.Click(f, "button7")));
                Assert.Equal(20, Assert.Single(BevelJobsTests.All<EntityContour>()).Length(), 3);
            }
        }

        /// <summary>
        /// A toolpath renamed in the toolpath window takes the name, and the list is repainted
        /// without an error (the window's name box does this when it is left or the window closes).
        /// </summary>
        [Fact]
        public void RenamingTheToolpathInItsWindowTakesTheName()
        {
            using (var frm = BevelJobsTests.OpenEditor())
            {
                AddBlockEdges(0, 0, 60, 40, 10);
                BevelJobsTests.Run(frm, "AutoToolPath", BevelJobsTests.Dialog<AutoForm>(f => { }));
                Exception thrown = null;
                BevelJobsTests.Run(frm, "ToolPath", BevelJobsTests.Window<ToolpathForm>(f =>
                {
                    ((ListBox)BevelJobsTests.Field(f, "listBox1")).SelectedIndex = 0;
                    ((TextBox)BevelJobsTests.Field(f, "TName")).Text = "Bevel";
                    try { f.GetType().GetMethod("textBox1_Validated", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(f, new object[] { null, EventArgs.Empty }); }
                    catch (System.Reflection.TargetInvocationException e) { thrown = e.InnerException; }
                    BevelJobsTests.Click(f, "CloseBtn");
                }));
                Assert.Null(thrown);
                Assert.Equal("Bevel", Assert.Single(BevelJobsTests.All<EntityToolPath>()).Settings.Name);
            }
        }

        /// <summary>
        /// The end rapid of the last toolpath (no toolpath follows it) given in the toolpath window
        /// as a height: it rises that height from the lead-out (going on to above the next
        /// toolpath, it read the missing one and threw).
        /// </summary>
        [Fact]
        public void EndRapidGivenAsAHeightRisesThatHighFromTheLeadOut()
        {
            using (var frm = BevelJobsTests.OpenEditor())
            {
                AddBlockEdges(0, 0, 60, 40, 10);
                BevelJobsTests.Run(frm, "AutoToolPath", BevelJobsTests.Dialog<AutoForm>(f => { }));
                RapidPoly end = null;
                BevelJobsTests.Run(frm, "ToolPath", InputDriver.Later(BevelJobsTests.Window<ToolpathForm>(f =>
                {
                    ((ListBox)BevelJobsTests.Field(f, "listBox1")).SelectedIndex = 0;
                    BevelJobsTests.Click(f, "RapidAfterBtn");
                })), BevelJobsTests.Key(Keys.W), BevelJobsTests.Typed('5'), InputDriver.Dialog<DALVEREX.DORROTRA.InputStringForm>(f => { }),
                // The window shows again once the end rapid is set.
                () => Application.OpenForms.OfType<ToolpathForm>().Any(f => f.Visible) && BevelJobsTests.Window<ToolpathForm>(f =>
                {
                    end = ((EntityRapid)BevelJobsTests.Field(f, "Rapids")).EndRapid;
                    BevelJobsTests.Click(f, "CloseBtn");
                })());
                Point3D leadout = Assert.Single(BevelJobsTests.All<EntityToolPath>()).LeadoutPos();
                DALVEREX.Genamo.Point3d top = Assert.Single(end.points).First;
                Assert.Equal(new[] { leadout.X, leadout.Y, leadout.Z + 5 }.Select(v => Math.Round(v, 6)), new[] { top.x, top.y, top.z }.Select(v => Math.Round(v, 6)));
            }
        }

        /// <summary>
        /// The quick bevel window on a part's bevel surfaces (100 x 50, 1 thick): it shows, outlining
        /// the part's top face, and its top bevel of 45 degrees round the outline picked closed
        /// from (50, 0) counter-clockwise gives a ruled cut whose tool leans 45 degrees out of the
        /// part (its settings file was looked for under the data folder joined to the full
        /// app-data path: the window's Load threw, it stayed hidden with no outline).
        /// </summary>
        [Fact]
        public void QuickBevelWindowOutlinesThePartAndItsTopBevelLeansTheCutOut()
        {
            // Its piercing type (an int) and tilted piercing (a bool) are kept under hidden (empty)
            // names, one slot: a window closed before leaves a bool that the next one's Load reads as an int.
            string settings = Application.UserAppDataPath + typeof(QuickBevelForm).FullName;
            using (var config = new DALVEREX.DORROTRA.UserConfig(settings, false, true)) config.Clear();
            using (var frm = BevelJobs2Tests.PartEditor(false, out EntityPart part))
            {
                bool shown = false;
                int outlines = 0;
                BevelJobsTests.Run(frm, "QuickBevel",
                    BevelJobsTests.Window<QuickBevelForm>(f => { shown = f.Visible; outlines = BevelJobsTests.All<EntityContour>().Count; }),
                    InputDriver.Later(BevelJobsTests.Window<QuickBevelForm>(f => BevelJobsTests.Click(f, "button1"))),
                    BevelJobsTests.Pick(50, 0, 1), BevelJobsTests.Pick(50, 0, 1), BevelJobsTests.Key(Keys.Return), BevelJobsTests.Pick(100, 25, 1),
                    BevelJobsTests.Pick(50, -10, 1), BevelJobsTests.Pick(50, -10, 1));
                Assert.True(shown);
                Assert.Equal(1, outlines);
                Line l = Assert.Single(BevelJobsTests.All<EntityToolPath>()).Recalculate(false).SelectMany(x => x).First();
                Assert.Equal(50, l.StartPoint.X, 6);
                // Down the tool as far as out of the part (-y): 45 degrees.
                Assert.Equal(l.StartPoint.Z - l.EndPoint.Z, l.StartPoint.Y - l.EndPoint.Y, 3);
                Assert.True(l.EndPoint.Y < l.StartPoint.Y);
            }
            using (var config = new DALVEREX.DORROTRA.UserConfig(settings, false, true)) config.Clear();
        }
    }
}
