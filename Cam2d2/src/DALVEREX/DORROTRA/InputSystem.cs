using System.Threading;
using System.Windows.Forms;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// The modal input loop: an input (EventSink) is made the one that gets the view's mouse and
    /// keyboard events, and the window's messages are pumped until it has a result; then the
    /// input that was active before gets them again.
    /// </summary>
    public static class InputSystem
    {
        public static InputResult Run(EventSink input)
        {
            MainForm form = Program.MainForm;
            EventSink previous = form.ActiveEventSink;
            input.InputResult = InputResult.None;
            form.ActiveEventSink = input;
            input.OnActivate(true);
            CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
            try
            {
                while (input.InputResult == InputResult.None && !form.IsDisposed && !Program.Terminated)
                {
                    Application.DoEvents();
                    if (input.InputResult != InputResult.None)
                        break;
                    input.OnIdle();
                    Thread.Sleep(10);
                }
                if (input.InputResult == InputResult.None)
                    input.InputResult = InputResult.Cancel;
            }
            finally
            {
                input.OnActivate(false);
                form.ActiveEventSink = previous;
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
            }
            return input.InputResult;
        }
    }
}
