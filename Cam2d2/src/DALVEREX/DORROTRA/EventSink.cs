using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.Genamo;
using Turtle;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// An input of the view: it gets the mouse and keyboard events while it is active, offers its
    /// options, draws its rubber-band graphics, and ends by setting InputResult. InputRoot is the
    /// one active when no command asks for input.
    /// </summary>
    public abstract class EventSink : IDisposable
    {
        public InputResult InputResult = InputResult.None;

        /// <summary>
        /// Whether the grips of selected entities are drawn while this input is active.
        /// </summary>
        public bool DrawGrips;

        /// <summary>
        /// Runs the input until it has a result.
        /// </summary>
        public virtual InputResult Activate()
        {
            return InputSystem.Run(this);
        }

        public virtual void OnActivate(bool active)
        {
        }

        /// <summary>
        /// The prompt with the options offered on the command line and the default, e.g.
        /// "Specify point [Undo/Close] &lt;10&gt;: "; the same options (and the default, which
        /// takes Enter) are the buttons of the main window's command bar.
        /// </summary>
        public string MakePrompt(string prompt, string def = null)
        {
            List<CmdOption> options = new List<CmdOption>();
            GetCmdOptions(options);
            List<string> names = new List<string>();
            Program.MainForm.ClearOptions();
            foreach (CmdOption o in options)
            {
                if (o != null && o.ShowInConsole)
                {
                    names.Add(o.MenuText);
                    Program.MainForm.AddOption(o, false);
                }
            }
            string res = prompt;
            if (names.Count > 0)
                res += " [" + string.Join("/", names.ToArray()) + "]";
            if (!string.IsNullOrEmpty(def))
            {
                res += " <" + def + ">";
                Program.MainForm.AddOption(new CmdOption(null, "<" + def + ">", null, CommandOptionFlag.Console, null), true);
            }
            return res + ": ";
        }

        public virtual void GetCmdOptions(List<CmdOption> res)
        {
        }

        public virtual void OnCmdOption(CmdOption opt)
        {
        }

        /// <summary>
        /// Escape cancels; a key that is the shortcut of an option chooses it.
        /// </summary>
        public virtual void OnKeyDown(KeyEventArgs ke)
        {
            if (ke.KeyCode == Keys.Escape)
            {
                this.InputResult = InputResult.Cancel;
                return;
            }
            List<CmdOption> options = new List<CmdOption>();
            GetCmdOptions(options);
            foreach (CmdOption o in options)
            {
                if (o != null && o.Shortcut != null && !o.Shortcut.IsEmpty && o.Shortcut.MatchesKeyEvent(ke))
                {
                    OnCmdOption(o);
                    return;
                }
            }
        }

        /// <summary>
        /// A typed digit, sign or decimal point opens the input's numeric entry.
        /// </summary>
        public virtual void OnKeyPress(char c)
        {
            if (char.IsDigit(c) || c == '-' || c == '.' || c == ',' || c == '@')
                ShowNumericEntryWin(c);
        }

        protected virtual void ShowNumericEntryWin(char ch)
        {
        }

        public virtual void TriggerMouseDown(Point2d pos)
        {
            OnMouseDown(pos);
        }

        /// <summary>
        /// A pick ends the input (InputPoint keeps the point first); inputs that take more than
        /// one pick override it.
        /// </summary>
        protected virtual void OnMouseDown(Point2d pos)
        {
            InputResult = InputResult.OK;
        }

        public virtual void OnMouseUp()
        {
        }

        public virtual void OnIdle()
        {
        }

        public virtual void TriggerTempGraphics(XORDrawer s)
        {
            OnPaintTempGraphics(s);
            if (PaintTempGraphicsDelegate != null)
                PaintTempGraphicsDelegate(s);
        }

        /// <summary>
        /// The caller's own rubber band, drawn after the input's.
        /// </summary>
        public PaintDelegate PaintTempGraphicsDelegate;

        protected virtual void OnPaintTempGraphics(XORDrawer s)
        {
        }

        /// <summary>
        /// The cursor of an input: the hair cross (HairCrossPixels) and/or the pick box
        /// (AperturePixels) around the cursor, in view pixels.
        /// </summary>
        protected void DrawHairCross(XORDrawer s, bool haircross, bool pickbox = false)
        {
            int x = s.CursorPosition.X, y = s.CursorPosition.Y;
            if (haircross)
            {
                int h = s.TempGraphicsCursorSize;
                s.DrawLine(x - h, y, x + h, y);
                s.DrawLine(x, y - h, x, y + h);
            }
            if (pickbox)
            {
                int b = CoreAPI.SystemVariables.AperturePixels;
                s.DrawRectangle(x - b, y - b, x + b, y + b);
            }
        }

        public virtual void OnRedrawWorld(Painter p)
        {
        }

        /// <summary>
        /// The text beside the cursor: its world coordinates.
        /// </summary>
        public virtual string GetRunningText(Point2d cursorpos)
        {
            if (cursorpos == null)
                return "";
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.###}, {1:0.###}", cursorpos.X, cursorpos.Y);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
