using System.Windows.Forms;

namespace DALVEREX.DORROTRA.UserControls
{
    /// <summary>
    /// The drawing view of the main window. The main window paints all of it (GFX), so the
    /// panel paints no background of its own; it takes focus and the arrow keys.
    /// </summary>
    public class ViewportPanel : Panel
    {
        public ViewportPanel()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.Opaque | ControlStyles.Selectable, true);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Up:
                case Keys.Down:
                    return true;
            }
            return base.IsInputKey(keyData);
        }
    }
}
