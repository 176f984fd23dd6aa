/*
 * Base dialog that handles keys itself: KeyPreview lets it see them before the focused control.
 * Tab moves focus, Escape closes, and Enter or Space clicks AcceptButton.
 */
using System;
using System.Windows.Forms;

namespace Cam2d2.Bev5xV2
{
  public class NonModalForm : Form
  {
    public NonModalForm()
    {
      this.KeyPreview = true;
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Tab)
      {
        this.SelectNextControl(this.ActiveControl == null ? (Control) this : this.ActiveControl, Control.ModifierKeys != Keys.Shift, true, true, true);
        e.SuppressKeyPress = true;
      }
      else if (e.KeyCode == Keys.Escape)
        this.Close();
      else if (e.KeyCode != Keys.F1)
      {
        // Enter inside a TextBox and Space on a button are left to the control. F1 is skipped.
        if ((e.KeyCode == Keys.Return || (e.KeyCode == Keys.Space && !(this.ActiveControl is ButtonBase))) && (!(this.ActiveControl is TextBox) && this.AcceptButton != null))
          this.AcceptButton.PerformClick();
      }
      base.OnKeyDown(e);
    }

    protected override void OnMouseEnter(EventArgs e)
    {
      base.OnMouseEnter(e);
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
      base.OnVisibleChanged(e);
    }
  }
}
