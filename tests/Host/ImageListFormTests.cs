using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Cam2d2;
using Cam2d2.Bev5xV2;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using NestTELDARAMelbelia;
using Xunit;
using static Tests.Host.InputDriver;

namespace Tests.Host
{
    /// <summary>
    /// The windows whose designer code reads an image list from their resources (blank
    /// placeholders): each is opened the way the program opens it and does its job.
    /// </summary>
    [Collection("Program")]
    public class ImageListFormTests
    {
        static readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "imagelistformtests")).FullName;

        static object Field(object o, string name) => o.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(o);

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
                        ((ListBox)Field(f, "listBox1")).SelectedIndex = 0;
                        Handler(f, "linkLabel1_LinkClicked", null);
                    })),
                    BevelJobsTests.Dialog<EngagementForm>(d => ((ComboBox)Field(d, "Engagement")).SelectedIndex = (int)EngagementType.ToolToBottom),
                    BevelJobsTests.Window<ToolpathForm>(f => BevelJobsTests.Click(f, "CloseBtn")));
                Assert.Equal(EngagementType.ToolToBottom, Assert.Single(BevelJobsTests.All<EntityToolPath>()).Settings.Engagement.Mode);
            }
        }

        /// <summary>
        /// The slits sorted by rows across X, left to right, as the form's Sort then OK give them
        /// (SortPolysForm.Sort, which nothing in the program calls, run as a command would).
        /// </summary>
        [Fact]
        public void SortPolysFormSortsTheSlitsInRowsAcrossX()
        {
            NewDrawing();
            var polys = new[] { 20.0, 0, 10 }.Select(x => new Poly2d(new[] { new Point2d(x, 0), new Point2d(x, 10) })).ToList();
            List<Poly2d> sorted = null;
            Run(new Behind(() => sorted = SortPolysForm.Sort(polys)), () =>
            {
                SortPolysForm f = Application.OpenForms.OfType<SortPolysForm>().FirstOrDefault(o => o.Visible);
                if (f == null) return false;
                ((ComboBox)Field(f, "SortMethod")).SelectedIndex = 1;
                ((Button)Field(f, "button3")).PerformClick();
                ((Button)Field(f, "button1")).PerformClick();
                return true;
            });
            Assert.Equal(new[] { 0.0, 10, 20 }, sorted.Select(p => p.Start.x));
        }

        /// <summary>
        /// The sheets given to the sheet library window (SheetStorageForm.Apply, which nothing in the
        /// program calls) are listed with their thumbnails once added (keeping them writes the library
        /// as a .dig file, whose tag names are hidden: not reached).
        /// </summary>
        [Fact]
        public void SheetStorageListsTheAddedSheetWithItsThumbnail()
        {
            string before = CoreAPI.SystemVariables.PathShared;
            string shared = Path.Combine(dir, "shared");
            if (Directory.Exists(shared)) Directory.Delete(shared, true);
            CoreAPI.SystemVariables.PathShared = Directory.CreateDirectory(shared).FullName;
            try
            {
                List<string> listed = null;
                Run(new Behind(() => SheetStorageForm.Apply(new List<EntitySheet> { new EntitySheet("S1", new Extents2d(0, 0, 300, 200).ToRegion(0), 0) })), Dialog<SheetStorageForm>(f =>
                {
                    ((Button)Field(f, "button17")).PerformClick();
                    listed = ((ListView)Field(f, "listView1")).Items.Cast<ListViewItem>().Select(i => i.ImageKey).Where(((ImageList)Field(f, "imageList1")).Images.ContainsKey).ToList();
                }, DialogResult.Cancel));
                Assert.Equal(new[] { "S1" }, listed);
            }
            finally { CoreAPI.SystemVariables.PathShared = before; }
        }

        /// <summary>
        /// The report window's Samples opens the samples window on the report's sample folder;
        /// cancelled, the report keeps its text. (No sample is listed under Mono: one without a
        /// picture takes the built-in one, looked up under a hidden name; one with a picture has it
        /// opened by a backslash path, which libgdiplus does not open.)
        /// </summary>
        [Fact]
        public void ReportSamplesWindowOpensFromTheReportWindow()
        {
            NewDrawing();
            string folder = Directory.CreateDirectory(Path.Combine(dir, "report")).FullName;
            string template = Path.Combine(folder, "t.igtxd");
            File.WriteAllText(template, "Cost report");
            Dictionary<string, Dictionary<string, DALVEREX.DORROTRA.Report3.MergeFieldFormat>> formats;
            System.Data.DataSet ds = DALVEREX.DORROTRA.Report3.RunReport3.CreateDataset(out formats);
            DALVEREX.DORROTRA.Report3.RunReport3.RegisterReport(ds, null);
            string path = null, text = null;
            Run(new Behind(() => DALVEREX.DORROTRA.Report3.RunReport3.RunReport("r", template, Path.Combine(folder, "r.tt3"), ds, formats, false, false, false)),
                Later(() =>
                {
                    var f = Application.OpenForms.OfType<DALVEREX.DORROTRA.Report3.Report3Form>().FirstOrDefault();
                    if (f == null) return false;
                    Handler(f, "M_Samples_Click", EventArgs.Empty);
                    return true;
                }),
                Dialog<DALVEREX.DORROTRA.Report3.SamplesForm>(s => path = (string)Field(s, "path"), DialogResult.Cancel),
                () =>
                {
                    var f = Application.OpenForms.OfType<DALVEREX.DORROTRA.Report3.Report3Form>().FirstOrDefault();
                    if (f == null) return false;
                    text = ((Control)Field(f, "textControl1")).Text;
                    f.DialogResult = DialogResult.Cancel;
                    return true;
                });
            Assert.Equal(CoreAPI.PathRes + "svg/r", path);
            Assert.Equal("Cost report", text);
        }
    }
}
