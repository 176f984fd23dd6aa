using System;
using System.Reflection;
using Cam2d2.Bev5xV2;
using devDept.Eyeshot.Entities;
using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// The 5-axis bevel editor as Command3D5XV2.Apply opens it (just behind its licence check and
    /// without its modal ShowDialog loop: the form is made, not shown), its jobs run by name from the
    /// table RegisterCommands fills (the delegate RunCommand invokes; RunCommand itself crashes the
    /// Mono runtime here, see the report).
    /// </summary>
    [Collection("Program")]
    public class BevelJobsTests
    {
        static B3D5XV2Form OpenEditor()
        {
            return new B3D5XV2Form("", null, null);
        }

        static System.Collections.IDictionary Commands(B3D5XV2Form frm) => (System.Collections.IDictionary)typeof(B3D5XV2Form)
            .GetField("Commands", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(frm);

        static void Run(B3D5XV2Form frm, string name) => ((Delegate)Commands(frm)[name]).DynamicInvoke();

        static int Count(Bev5xViewport vp) => vp.Entities.Count;

        static void AddLine(Bev5xViewport vp)
        {
            vp.Add(new Line(0, 0, 0, 10, 0, 0), System.Drawing.Color.Red);
        }

        [Fact]
        public void OpeningTheEditorRegistersItsCommands()
        {
            using (var frm = OpenEditor())
            {
                var commands = Commands(frm);
                foreach (string name in new[] { "New", "Save", "Undo", "Redo", "Line", "PrimBox", "ToolPath", "Extrude", "Text" })
                    Assert.True(commands.Contains(name), name);
                Assert.Same(frm, BevAPI.MainForm);
            }
        }

        [Fact]
        public void NewEmptiesTheModel()
        {
            using (var frm = OpenEditor())
            {
                AddLine(frm.viewportLayout1);
                frm.viewportLayout1.FlagSaved();
                Run(frm, "New");
                Assert.Equal(0, Count(frm.viewportLayout1));
                Assert.Equal("", BevAPI.FileName);
            }
        }
    }
}
