using System;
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
    /// The program as Program.Main starts it (system, language, main window), with its toolbar
    /// and plug-ins made as the main window does once shown, just behind its licence check (which
    /// stays in force and is not run here). The licence messages the plug-ins show (no licence
    /// here) are answered as a user would, by closing them.
    /// </summary>
    public class ProgramFixture : IDisposable
    {
        static readonly System.Threading.Timer closer = new System.Threading.Timer(CloseMessageBoxes, null, 300, 300);

        static void CloseMessageBoxes(object state)
        {
            try
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                    if (f.GetType().Name == "MessageBoxForm")
                        f.BeginInvoke(new Action(f.Close));
            }
            catch (InvalidOperationException) { }
        }

        public ProgramFixture()
        {
            MainForm.InitSystem();
            Translator.InitLanguage("en-US");
            Program.MainForm = new MainForm();
            // Loaded (graphics, palette, auto-save), then what the shown window does behind its licence check.
            typeof(MainForm).GetMethod("Form1_Load", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Program.MainForm, new object[] { null, EventArgs.Empty });
            foreach (string step in new[] { "CreateToolbar", "LoadPlugins" })
                typeof(MainForm).GetMethod(step, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Program.MainForm, null);
        }

        /// <summary>
        /// The main window goes as the program's end takes it: once a dialog it owns has made its
        /// handle, an entity finalized later hands its uncaching to the window's thread unless the
        /// window is disposed, and at the end nothing runs that thread's messages any more.
        /// </summary>
        public void Dispose()
        {
            Program.MainForm.Dispose();
            Application.DoEvents(); // the uncaching handed over before
        }

        /// <summary>
        /// Runs what asks a question in a message box that its steps answer, with the closer held
        /// meanwhile: on its own timer it could close the box first, and the step would wait on.
        /// </summary>
        public static void CloserHeld(Action run)
        {
            closer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            try { run(); }
            finally { closer.Change(300, 300); }
        }

        /// <summary>
        /// Settings kept under hidden (here empty) ids or groups share one slot (the empty group's
        /// file), which any of them, here or in another run of the program on this machine, may have
        /// filled with a value of another type that a later read throws on: what runs next starts
        /// from a fresh user's settings in that group and in the groups named.
        /// </summary>
        public static void FreshSettings(params string[] groups)
        {
            foreach (string name in groups.Concat(new[] { string.Empty }))
                using (var config = new UserConfig(name)) config.Clear();
        }
    }

    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture> { }

    [Collection("Program")]
    public class ProgramTests
    {
        const string NewId = "873639c9-3772-4fc5-8f34-49c12dff789b";
        const string OpenId = "989d3e52-16fb-42ae-a987-28d18c4ee149";
        const string UndoId = "<undo-command-id>";
        const string RedoId = "75BC0241-9244-11db-AA73-935956D89593";

        [Fact]
        public void StartRegistersTheCommandsAndTheDrawingFormat()
        {
            foreach (string id in new[] { NewId, OpenId, UndoId, RedoId })
                Assert.NotNull(Program.MainForm.GetUserCommand(id));
            Assert.Contains(Program.MainForm.FileReaderFormats, f => f.Type == typeof(FileReaderDIG));
            Assert.Contains(Program.MainForm.FileWriterFormats, f => f.Type == typeof(FileWriterDIG));
        }

        [Fact]
        public void NewMakesAnEmptyCurrentDrawing()
        {
            Drawing first = NewDrawing();
            Drawing second = NewDrawing();
            Assert.NotSame(first, second);
            Assert.Same(second, CoreAPI.CurrentDrawing);
            Assert.Equal(0, second.ModelSpace.Data.Entities.Count);
        }

        [Fact]
        public void UndoTakesTheLineAwayAndRedoBringsItBack()
        {
            Drawing drw = NewDrawing();
            drw.AddEntity(new EntityLine(new Line2d(new Point2d(0, 0), new Point2d(5, 0))));
            drw.UndoStep("line");
            Program.MainForm.GetUserCommand(UndoId).Execute();
            Assert.Equal(0, drw.ModelSpace.Data.Entities.Count);
            Assert.True(drw.CanRedo);
            Program.MainForm.GetUserCommand(RedoId).Execute();
            Assert.Equal(1, drw.ModelSpace.Data.Entities.Count);
        }

        [Fact]
        public void ExitClosesTheDrawingsAndTheMainWindow()
        {
            MainForm running = Program.MainForm;
            var form = new MainForm();
            Program.MainForm = form;
            typeof(MainForm).GetMethod("CreateToolbar", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
            try
            {
                CommandNew.Apply();
                Type exit = typeof(MainForm).Assembly.GetType("DALVEREX.DORROTRA.CommandExit");
                ((IUserCommand)System.Activator.CreateInstance(exit, true)).Execute();
                Assert.True(Program.Terminated);
                Assert.Null(CoreAPI.CurrentDrawing);
            }
            finally
            {
                Program.MainForm = running;
                Program.Terminated = false;
            }
        }
    }
}
