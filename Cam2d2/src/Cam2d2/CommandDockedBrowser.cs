/*
 * Toggles a docked part browser inside the host's dock panel. If the panel is visible, the single
 * static browser is detached, unsubscribed and disposed, and the panel is hidden. Otherwise a new
 * browser is made to fill the panel and loads the current drawing's parts.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System.Windows.Forms;

namespace Cam2d2
{
    public class CommandDockedBrowser : IUserCommand
    {
        public static DockedBrowser dockbrowser = null;

        public void Execute()
        {
            Apply();
        }

        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = ad.ajm.sdx();
            unique_id = ad.ajm.sdy();
            CommandCustom.Add(unique_id, true);
        }
        public static void Apply()
        {

            var dockPanel = CoreAPI.DockPanel();
            if (dockPanel.Visible)
            {
                if (dockbrowser != null)
                {
                    // End runs before Dispose so the browser's handlers are taken off the static
                    // events and the disposed control no longer receives them.
                    dockPanel.Controls.Remove(dockbrowser);
                    dockbrowser.End();
                    dockbrowser.Dispose();
                    dockbrowser = null;
                }
                dockPanel.Visible = false;
            }
            else
            {
                dockbrowser = new DockedBrowser();
                dockbrowser.Parent = dockPanel;
                dockbrowser.Dock = System.Windows.Forms.DockStyle.Fill;
                dockPanel.Controls.Add(dockbrowser);
                dockPanel.Visible = true;
                // ChangeDrawing runs after the panel is shown, so the browser already has its
                // docked width when it sizes the part tiles from this.Width.
                dockbrowser.ChangeDrawing();
            }

            CoreAPI.Redraw();
        }
    }
}
