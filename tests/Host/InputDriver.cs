using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows.Forms;
using Cam2d2;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;

namespace Tests.Host
{
    /// <summary>
    /// Gives an interactive command its input as a user would: the command is run, and each step
    /// is given in turn, from the window's message loop that the command's input or dialog pumps,
    /// once what it answers waits (a pick, a key or an option for the active input; a dialog for
    /// Dialog; an input that has its answer already gets no more). Once the steps are given, Escape ends what still waits.
    /// </summary>
    static class InputDriver
    {
        /// <summary>A new drawing, made by the program's New command.</summary>
        public static Drawing NewDrawing()
        {
            Program.MainForm.GetUserCommand("873639c9-3772-4fc5-8f34-49c12dff789b").Execute();
            // The X pointer kept off the view (the bevel editor moves it, and the moves X sends as windows
            // show and hide reach the active input), and the mouse where the program starts it (a test
            // that moved it would leave the next test its place).
            Cursor.Position = System.Drawing.Point.Empty;
            Application.DoEvents();
            Program.MainForm.MouseWorldPos = new Point2d();
            typeof(MainForm).GetField("mousePos", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Program.MainForm, new global::Turtle.Point2i(0, 0));
            return CoreAPI.CurrentDrawing;
        }

        /// <summary>A new drawing with a machine and material of their defaults.</summary>
        public static Drawing NewCamDrawing()
        {
            Drawing drw = NewDrawing();
            CamAPI.Variables.Mac2 = new Machine2();
            CamAPI.Variables.Mat2 = new Material2();
            return drw;
        }

        /// <summary>Every control inside c, at any depth, in order.</summary>
        public static IEnumerable<Control> AllControls(Control c) => c.Controls.Cast<Control>().SelectMany(k => new[] { k }.Concat(AllControls(k)));

        public static Poly2d Rect(double x, double y, double w, double h) => new Extents2d(x, y, x + w, y + h).ToPoly();

        public static Poly2d Circle(double x, double y, double r)
        {
            var pl = new Poly2d();
            pl.Add(new Point2d(x + r, y), 1);
            pl.Add(new Point2d(x - r, y), 1);
            pl.Closed = true;
            return pl;
        }

        public static List<T> All<T>(Drawing drw) => drw.ModelSpace.Data.Entities.OfType<T>().ToList();

        public static T Get<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);

        /// <summary>Keys on the X display the program reads (xdotool), e.g. Escape held down for a search that runs until it is.</summary>
        public static void Xdo(string args) => System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("xdotool", args) { UseShellExecute = false }).WaitForExit();

        /// <summary>What the form's button with that click handler does.</summary>
        public static void Click(Form f, string handler) => f.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { null, EventArgs.Empty });

        /// <summary>Once a window of type T shows: what its button with that click handler does.</summary>
        public static Func<bool> Pressed<T>(string handler) where T : Form => () =>
        {
            T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
            if (form != null) Click(form, handler);
            return form != null;
        };

        /// <summary>
        /// The modal dialog a Dialog step answered last. Until its window is gone the input that
        /// showed it has no result yet, and Mono runs the messages (the driver's ticks among them)
        /// while it takes the window down: a pick given then went to that input (a number input
        /// ended by it with its default).
        /// </summary>
        static Form answered;

        static EventSink Waiting()
        {
            if (answered != null && answered.IsHandleCreated && !answered.IsDisposed) return null;
            EventSink sink = Program.MainForm.ActiveEventSink;
            return sink == null || sink.GetType().Name == "InputRoot" || sink.InputResult != InputResult.None ? null : sink;
        }

        static Func<bool> ToInput(Action<EventSink> step) => () =>
        {
            EventSink sink = Waiting();
            if (sink != null) step(sink);
            return sink != null;
        };

        /// <summary>The mouse moved over that point of the current drawing: the view takes it as the cursor's place.</summary>
        public static void MoveMouse(double x, double y)
        {
            global::Turtle.Point2i at = DirectDrawUtil.ToScreen(CoreAPI.CurrentDrawing, new Point2d(x, y));
            typeof(MainForm).GetMethod("MainPanel_MouseMove", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Program.MainForm, new object[] { null, new MouseEventArgs(MouseButtons.None, 0, at.X, Program.MainForm.FlipY(at.Y), 0) });
        }

        public static Func<bool> Pick(double x, double y) => ToInput(s => s.TriggerMouseDown(new Point2d(x, y)));

        /// <summary>
        /// The cursor over that point of the active input, which marks what it would pick there (or
        /// draws its rubber band there); the ruled bevel window's input is waited past.
        /// </summary>
        public static Func<bool> Hover(double x, double y) => () =>
        {
            EventSink sink = Program.MainForm.ActiveEventSink;
            if (sink == null || sink.GetType().Name == "InputRoot" || sink.GetType().Name == "InputRuled") return false;
            MoveMouse(x, y);
            sink.TriggerTempGraphics(new XORDrawer(new global::Turtle.PainterExtentsRecorder()) { TrackingPoint = new Point2d(x, y) });
            return true;
        };

        public static Func<bool> Key(Keys key) => ToInput(s => s.OnKeyDown(new KeyEventArgs(key)));

        /// <summary>A character typed to the active input (a digit opens its numeric entry).</summary>
        public static Func<bool> KeyPress(char c) => ToInput(s => s.OnKeyPress(c));

        /// <summary>Once a dialog of type T is open (the newest shown: one closed and not disposed stays listed): fills it and ends it with its result.</summary>
        public static Func<bool> Dialog<T>(Action<T> fill, DialogResult result = DialogResult.OK) where T : Form => () =>
        {
            T form = Application.OpenForms.OfType<T>().LastOrDefault(f => f.Visible);
            if (form == null) return false;
            fill(form);
            if (form.Modal) answered = form;
            form.DialogResult = result;
            return true;
        };

        /// <summary>
        /// Whether the folder listing thread of a file dialog's window still runs: it posts to the
        /// window, and throws (ending the runner) once that is closed, so no step ends it before.
        /// </summary>
        public static bool Listing(Form dialog)
        {
            const BindingFlags all = BindingFlags.NonPublic | BindingFlags.Instance;
            object vfs = typeof(FileDialog).GetField("vfs", all).GetValue(dialog.GetType().GetField("owner", all).GetValue(dialog));
            return (vfs.GetType().GetField("worker", all).GetValue(vfs) as System.Threading.Thread)?.IsAlive == true;
        }

        /// <summary>
        /// Once a file dialog is open: goes to the file's folder, then types the name and presses its
        /// Open/Save button. The dialog opens on the folder that the last one on this machine showed
        /// (~/.mono/mwf_config, shared by every run): once that folder is gone it opens on the desktop
        /// (none here), and while it shows a folder that does not exist it refuses every name. The
        /// program's own open dialog (OpenFileDialogEx) is given the folder typed, then the file
        /// chosen in its list, each with OK.
        /// </summary>
        public static Func<bool> FileName(string path)
        {
            bool there = false;
            return () =>
            {
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => (f.GetType().Name == "DialogForm" || f.Controls.OfType<CustomControls.Controls.OpenFileDialogEx>().Any()) && f.Visible);
                if (form == null) return false;
                if (form.GetType().Name != "DialogForm")
                {
                    ListBox list = form.Controls.OfType<ListBox>().Single();
                    if (there)
                    {
                        list.SelectedItem = System.IO.Path.GetFileName(path);
                        form.AcceptButton.PerformClick();
                        return true;
                    }
                    list.ClearSelected();
                    form.Controls.OfType<TextBox>().Single().Text = System.IO.Path.GetDirectoryName(path);
                    form.AcceptButton.PerformClick();
                    there = true;
                    return false;
                }
                if (Listing(form)) return false;
                const BindingFlags all = BindingFlags.NonPublic | BindingFlags.Instance;
                object dlg = form.GetType().GetField("owner", all).GetValue(form);
                if (!there)
                {
                    object view = typeof(FileDialog).GetField("mwfFileView", all).GetValue(dlg);
                    view.GetType().GetMethod("ChangeDirectory", new[] { typeof(object), typeof(string) }).Invoke(view, new object[] { null, System.IO.Path.GetDirectoryName(path) });
                    there = true;
                    return false;
                }
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", all).GetValue(dlg)).Text = path;
                ((Button)typeof(FileDialog).GetField("openSaveButton", all).GetValue(dlg)).PerformClick();
                return true;
            };
        }

        /// <summary>The command of that class as the program registered it, else made as the program makes it.</summary>
        public static IUserCommand Registered(string type)
        {
            Type t = typeof(MainForm).Assembly.GetType(type, true);
            var commands = (Dictionary<string, IUserCommand>)typeof(MainForm).GetField("usercommands", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Program.MainForm);
            return commands.Values.FirstOrDefault(c => c.GetType() == t) ?? (IUserCommand)System.Activator.CreateInstance(t, true);
        }

        /// <summary>A step run as a command: what a command runs just behind its licence check.</summary>
        public sealed class Behind : IUserCommand
        {
            readonly Action run;
            public Behind(Action run) { this.run = run; }
            public void Execute() { run(); }
            public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey) { name = unique_id = ""; }
        }

        /// <summary>
        /// The command's own Execute (or the method it hands over to) run from just behind its
        /// licence check, for a command whose work follows the check in that method: its code as compiled (copied instruction by
        /// instruction into a method of the command's class), the check (its argument, the call
        /// to clu, IgnoreSystemLocks, CanWriteFile, IsValidOrWarn, CheckCAMPermission or RunningKey and the test of its answer) replaced by a jump to where the passed check goes on.
        /// </summary>
        public static IUserCommand PastCheck(string type, string method = "Execute")
        {
            Type t = typeof(MainForm).Assembly.GetType(type, true);
            MethodInfo execute = t.GetMethod(method);
            MethodBody body = execute.GetMethodBody();
            byte[] il = body.GetILAsByteArray();
            var codes = typeof(OpCodes).GetFields().Select(f => (OpCode)f.GetValue(null)).ToDictionary(o => (ushort)o.Value);
            // The instructions: offset, opcode, operand (raw).
            var ins = new List<Tuple<int, OpCode, long, int[]>>();
            for (int at = 0; at < il.Length;)
            {
                int start = at;
                ushort v = il[at++];
                if (v == 0xFE) v = (ushort)(0xFE00 | il[at++]);
                OpCode op = codes[v];
                long arg = 0;
                int[] targets = null;
                switch (op.OperandType)
                {
                    case OperandType.InlineNone: break;
                    case OperandType.ShortInlineBrTarget: arg = (sbyte)il[at]; at += 1; targets = new[] { at + (int)arg }; break;
                    case OperandType.ShortInlineI: arg = op == OpCodes.Ldc_I4_S ? (sbyte)il[at] : il[at]; at += 1; break;
                    case OperandType.ShortInlineVar: arg = il[at]; at += 1; break;
                    case OperandType.InlineVar: arg = BitConverter.ToUInt16(il, at); at += 2; break;
                    case OperandType.InlineI8:
                    case OperandType.InlineR: arg = BitConverter.ToInt64(il, at); at += 8; break;
                    case OperandType.InlineSwitch:
                        int n = BitConverter.ToInt32(il, at);
                        int end = at + 4 + 4 * n;
                        targets = Enumerable.Range(0, n).Select(k => end + BitConverter.ToInt32(il, at + 4 + 4 * k)).ToArray();
                        at = end;
                        break;
                    case OperandType.InlineBrTarget: arg = BitConverter.ToInt32(il, at); at += 4; targets = new[] { at + (int)arg }; break;
                    default: arg = BitConverter.ToInt32(il, at); at += 4; break;
                }
                ins.Add(Tuple.Create(start, op, arg, targets));
            }
            Module module = t.Module;
            int check = ins.FindIndex(i => i.Item2 == OpCodes.Call && new[] { "clu", "IgnoreSystemLocks", "CanWriteFile", "IsValidOrWarn", "CheckCAMPermission", "get_RunningKey" }.Contains(module.ResolveMethod((int)i.Item3).Name));
            int test = ins.FindIndex(check, i => i.Item2 == OpCodes.Brfalse_S || i.Item2 == OpCodes.Brfalse);
            // The check's argument: none, a literal, or a literal looked up (Main.Language("...")).
            int from = module.ResolveMethod((int)ins[check].Item3).GetParameters().Length == 0 ? check
                : ins[check - 1].Item2 == OpCodes.Call && ins[check - 2].Item2 == OpCodes.Ldstr ? check - 2 : check - 1;
            var dm = new DynamicMethod("Execute", typeof(void), new[] { t }, t, true);
            ILGenerator g = dm.GetILGenerator();
            foreach (LocalVariableInfo local in body.LocalVariables) g.DeclareLocal(local.LocalType, local.IsPinned);
            var labels = ins.Where(i => i.Item4 != null).SelectMany(i => i.Item4).Distinct().ToDictionary(o => o, o => g.DefineLabel());
            var clauses = body.ExceptionHandlingClauses;
            for (int k = 0; k < ins.Count; k++)
            {
                var i = ins[k];
                int at = i.Item1;
                // The generator writes its own leave/endfinally at the block edges: after the
                // method's own, never reached.
                foreach (var c in clauses.Where(c => c.HandlerOffset + c.HandlerLength == at).OrderByDescending(c => c.TryOffset)) g.EndExceptionBlock();
                foreach (var c in clauses.Where(c => c.HandlerOffset == at))
                    if (c.Flags == ExceptionHandlingClauseOptions.Finally) g.BeginFinallyBlock();
                    else if (c.Flags == ExceptionHandlingClauseOptions.Fault) g.BeginFaultBlock();
                    else g.BeginCatchBlock(c.CatchType);
                foreach (var c in clauses.Where(c => c.TryOffset == at).OrderByDescending(c => c.HandlerOffset + c.HandlerLength)) g.BeginExceptionBlock();
                if (labels.ContainsKey(at)) g.MarkLabel(labels[at]);
                if (k == from) { g.Emit(OpCodes.Br, labels[ins[test].Item4[0]]); continue; }
                if (k > from && k <= test) continue;
                OpCode op = i.Item2;
                switch (op.OperandType)
                {
                    case OperandType.InlineNone: g.Emit(op); break;
                    case OperandType.ShortInlineBrTarget:
                    case OperandType.InlineBrTarget:
                        // Long forms: the code is not the same length as it was.
                        var longForm = op.OperandType == OperandType.InlineBrTarget ? op : codes.Values.First(o => o.OperandType == OperandType.InlineBrTarget && o.Name == op.Name.Replace(".s", ""));
                        g.Emit(longForm, labels[i.Item4[0]]);
                        break;
                    case OperandType.InlineSwitch: g.Emit(op, i.Item4.Select(o => labels[o]).ToArray()); break;
                    case OperandType.ShortInlineI: if (op == OpCodes.Ldc_I4_S) g.Emit(op, (sbyte)i.Item3); else g.Emit(op, (byte)i.Item3); break;
                    case OperandType.ShortInlineVar: g.Emit(op, (byte)i.Item3); break;
                    case OperandType.InlineVar: g.Emit(op, (short)i.Item3); break;
                    case OperandType.InlineI: g.Emit(op, (int)i.Item3); break;
                    case OperandType.InlineI8: g.Emit(op, i.Item3); break;
                    case OperandType.ShortInlineR: g.Emit(op, BitConverter.ToSingle(BitConverter.GetBytes((int)i.Item3), 0)); break;
                    case OperandType.InlineR: g.Emit(op, BitConverter.Int64BitsToDouble(i.Item3)); break;
                    case OperandType.InlineString: g.Emit(op, module.ResolveString((int)i.Item3)); break;
                    case OperandType.InlineField: g.Emit(op, module.ResolveField((int)i.Item3)); break;
                    case OperandType.InlineType: g.Emit(op, module.ResolveType((int)i.Item3)); break;
                    default:
                        MemberInfo m = module.ResolveMember((int)i.Item3);
                        if (m is ConstructorInfo) g.Emit(op, (ConstructorInfo)m);
                        else if (m is MethodInfo) g.Emit(op, (MethodInfo)m);
                        else if (m is FieldInfo) g.Emit(op, (FieldInfo)m);
                        else g.Emit(op, (Type)m);
                        break;
                }
            }
            object command = System.Activator.CreateInstance(t, true);
            return new Behind(() => dm.Invoke(null, new[] { command }));
        }

        /// <summary>
        /// Gives the step from a timer of its own rather than from the driver's timer tick, so an
        /// input the step starts (a pick that asks for the radius, ...) can get the next steps
        /// (the timer does not tick again while its own tick runs).
        /// </summary>
        public static Func<bool> Later(Func<bool> step)
        {
            bool posted = false, started = false;
            return () =>
            {
                if (!posted)
                {
                    posted = true;
                    var once = new Timer { Interval = 1 };
                    once.Tick += delegate { once.Dispose(); started = true; if (!step()) posted = started = false; };
                    once.Start();
                }
                return started && posted;
            };
        }

        public static void Run(IUserCommand command, params Func<bool>[] steps)
        {
            var queue = new Queue<Func<bool>>(steps);
            var timer = new Timer { Interval = 20 };
            timer.Tick += delegate
            {
                if (queue.Count > 0) { if (queue.Peek()()) queue.Dequeue(); }
                else Key(Keys.Escape)();
            };
            timer.Start();
            try { command.Execute(); }
            finally { timer.Dispose(); }
        }
    }
}
