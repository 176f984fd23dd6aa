using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;

namespace Tests.Host
{
    /// <summary>
    /// Gives an interactive command its input as a user would: the command is run, and each step
    /// is applied in turn to the input it waits for (a pick, a key, an option), from the window's
    /// message loop that the input pumps. Once the steps are given, Escape ends what still waits.
    /// </summary>
    static class InputDriver
    {
        public static Action<EventSink> Pick(double x, double y) => s => s.TriggerMouseDown(new Point2d(x, y));

        public static Action<EventSink> Key(Keys key) => s => s.OnKeyDown(new KeyEventArgs(key));

        public static void Run(IUserCommand command, params Action<EventSink>[] steps)
        {
            var queue = new Queue<Action<EventSink>>(steps);
            var timer = new Timer { Interval = 20 };
            timer.Tick += delegate
            {
                EventSink sink = Program.MainForm.ActiveEventSink;
                if (sink == null || sink.GetType().Name == "InputRoot")
                    return;
                (queue.Count > 0 ? queue.Dequeue() : Key(Keys.Escape))(sink);
            };
            timer.Start();
            try { command.Execute(); }
            finally { timer.Dispose(); }
        }
    }
}
