using System;
using System.Linq;
using System.Windows.Forms;
using Cam2d2.Bev5xV2;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Xunit;
using static Tests.Host.InputDriver;

namespace Tests.Host
{
    /// <summary>
    /// The windows whose designer code reads an image list from their resources (blank
    /// placeholders), opened the way the program opens them.
    /// </summary>
    [Collection("Program")]
    public class ImageListFormTests
    {
        static void Handler(object o, string name, EventArgs e) => o.GetType().GetMethod(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(o, new object[] { o, e });

        /// <summary>The toolpath window's engagement link: the style picked in its chooser is the toolpath's.</summary>
        [Fact]
        public void EngagementPickedInTheToolpathWindowIsTheToolpaths()
        {
            using (var frm = BevelJobsTests.OpenEditor())
            {
                // A block's edges: its top and bottom outlines and the upright edges (as BevelUseTests makes them).
                var corners = new[] { new Point3D(0, 0, 0), new Point3D(60, 0, 0), new Point3D(60, 40, 0), new Point3D(0, 40, 0), new Point3D(0, 0, 0) };
                foreach (double z in new[] { 10.0, 0 })
                    BevAPI.Viewport.Add(new LinearPath(corners.Select(c => new Point3D(c.X, c.Y, z)).ToArray()), System.Drawing.Color.Red);
                foreach (Point3D c in corners.Skip(1))
                    BevAPI.Viewport.Add(new Line(c.X, c.Y, 0, c.X, c.Y, 10), System.Drawing.Color.Red);
                BevelJobsTests.Run(frm, "AutoToolPath", BevelJobsTests.Dialog<AutoForm>(f => { }));
                BevelJobsTests.Run(frm, "ToolPath",
                    Later(BevelJobsTests.Window<ToolpathForm>(f =>
                    {
                        Get<ListBox>(f, "listBox1").SelectedIndex = 0;
                        Handler(f, "linkLabel1_LinkClicked", null);
                    })),
                    BevelJobsTests.Dialog<EngagementForm>(d => Get<ComboBox>(d, "Engagement").SelectedIndex = (int)EngagementType.ToolToBottom),
                    BevelJobsTests.Window<ToolpathForm>(f => BevelJobsTests.Click(f, "CloseBtn")));
                Assert.Equal(EngagementType.ToolToBottom, Assert.Single(BevelJobsTests.All<EntityToolPath>()).Settings.Engagement.Mode);
            }
        }
    }
}
