using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using LTF = DALVEREX.DORROTRA.LTF;
using Glyphs = DALVEREX.DORROTRA.Glyphs;
using devDept.Eyeshot;

namespace Cam2d2.Bev5xV2
{
  /// <summary>
  /// Base for a modal viewport command: Run() pumps messages until End() sets done, so the caller
  /// of Run blocks until the command finishes or is cancelled.
  /// </summary>
  public abstract class Event3d5x
  {
    // base class for all events

    private bool done; // the event has been fully completed
    protected bool cancelled; // the event was cancelled instad of finished
    public EventOption SelectedOption; // the option that was last selected by the user
    protected Bev5xViewport vp;          //  viewport

    public List<EventOption>
       Options = new List<EventOption>(); // A list of Buttons or Radio buttons that the user can select from

    public ContextMenuStrip rightmenu;

    public bool IgnoreAccept = false;

    public string Caption = AD.kvm._;

    /// <summary>
    /// Shared by all events; the Return shortkey makes it the default key, so menus show it in bold
    /// and its ToString omits the key prefix.
    /// </summary>
    public static EventOption
      Accept = new EventOption(
                                "Accept", //$NON-NLS-1$
                                LTF.Done,
                                new ShortKey(Keys.Return),
                                true,
                                true,
                                false,
                                Glyphs.valid);

    public Event3d5x(string Caption)
    {
      this.Caption = Caption;
      vp = BevAPI.Viewport;
    }

    /// <summary>
    /// Set the caption of the status bar
    /// </summary>
    /// <param name="str"></param>
    public void SetCaption(string str)
    {
      Caption = str;
      BevAPI.MainForm.SetPrompt(str);
    }

    /// <summary>
    /// Launch Event and run until it's done
    /// </summary>
    public void Run()
    {
      // Save the old event - nesting is possible.

      Event3d5x oldevent = Bev5xViewport.ActiveEvent;
      // Everything after the swap sits in try so the finally always restores the previous active
      // event and its buttons, even when Startup throws or the command is cancelled.
      try
      {
        Bev5xViewport.ActiveEvent = this;
        done = false;

        BevAPI.MainForm.ClearOptions();

        AddOptionButtons();

        SetCaption(Caption);

        Startup();

        // Nested Run calls nest this loop, so an inner command must end before the outer loop can
        // see its own done flag.
        while (!done)
          BevAPI.HandleMessage();

        // Cancellation is reported as an exception so callers up the stack stop; it is thrown only
        // after the loop exits, and the finally still runs.
        if (cancelled)
          throw new BreakCommandException(AD.kvm._);
      }
      finally
      {
        // Cleanup runs before the option bar is rebuilt so a subclass can still touch its own
        // state while this event is active.
        Cleanup();

        if (rightmenu != null)
        {
          rightmenu.Dispose();
          rightmenu = null;
        }

        BevAPI.MainForm.ClearOptions();

        // Restoring only the outer event's buttons, not its Options list, is enough because
        // Options was never cleared; the caption is reapplied to the status bar.
        if (oldevent != null)
        {
          oldevent.AddOptionButtons();
          SetCaption(oldevent.Caption);
        }
        else
        {
          SetCaption(AD.kvm._);
        }
        Bev5xViewport.ActiveEvent = oldevent;
      }
    }

    /// <summary>
    /// Here's where all the event logic goes ... and wait
    /// </summary>
    protected virtual void Startup()
    {
    }

    /// <summary>
    /// Finalizes this instance.
    /// </summary>
    public virtual void End()
    {
      done = true;
    }

    /// <summary>
    /// Called when the mouse is moved
    /// </summary>
    /// <param name="point"></param>
    public virtual void OnMouseMove(Point point)
    {
    }

    /// <summary>
    /// Called when a mouse button is down
    /// </summary>
    /// <param name="point"></param>
    /// <param name="e"></param>
    public virtual void OnMouseDown(Point point, MouseEventArgs e)
    {
    }

    public virtual void OnMouseDoubleClick(Point point, MouseEventArgs e)
    {
    }

    /// <summary>
    /// Called when escape is pressed - default to cancelled
    /// </summary>
    public virtual void OnCancel()
    {
      // The flag must be set before End so that Run throws once the loop exits instead of
      // returning normally.
      cancelled = true;
      End();
    }

    /// <summary>
    /// Called when a key is pressed
    /// </summary>
    /// <param name="sk"></param>
    public virtual void KeyDown(ShortKey sk)
    {
    }

    /// <summary>
    /// Called when a key is released
    /// </summary>
    /// <param name="sk"></param>
    public virtual void KeyUp(ShortKey sk)
    {
    }

    public virtual void KeyPress(KeyPressEventArgs e)
    {
    }

    public virtual void Cleanup()
    {
    }

    /// <summary>
    /// Add all the enable Event buttons to the button bar
    /// </summary>
    public void AddOptionButtons()
    {
      // Only options flagged as Button reach the button bar; the others may still appear in the
      // right-click menu.
      foreach (EventOption b in Options)
        if (b.Button)
          BevAPI.MainForm.AddOption(b, b.ShowShortkeyOnButton);
    }

    /// <summary>
    /// Add an evenet to the list of options
    /// </summary>
    /// <param name="evt"></param>
    public void AddOption(EventOption evt)
    {
      Options.Add(evt);
    }

    public void EnableOption(EventOption evt, bool enable)
    {
      evt.Enabled = enable;
      // itm is set only once the option has a visible control; the text is refreshed because
      // ToString depends on the shortkey.
      if (evt.itm != null)
      {
        evt.itm.Enabled = enable;
        evt.itm.Text = evt.ToString();
      }
    }

    /// <summary>
    /// Clear the options list 
    /// </summary>
    public void ClearOptions()
    {
      Options.Clear();
      BevAPI.MainForm.ClearOptions();
    }

    /// <summary>
    /// Called by a button that was pressed or radio toggled
    /// </summary>
    /// <param name="o"></param>
    /// <param name="byshortkey"></param>
    public virtual void OptionSelected(EventOption o, bool byshortkey)
    {
      // Selecting any option ends the event by default; overrides that want to keep running must
      // not call the base.
      SelectedOption = o;
      End();
    }

    public virtual void DrawOverlay(DrawSceneParams myParams)
    {
    }

    public virtual void DrawOverlayFull(DrawSceneParams myParams)
    {
    }

    public virtual void OnMouseUp(Point point)
    {
    }

    internal void ShowRightMenu(Point point)
    {
      // A new menu is built on every call; any previous instance is left to Run's finally, which
      // disposes only the last one.
      rightmenu = new ContextMenuStrip();

      rightmenu.ImageScalingSize = new System.Drawing.Size(32, 32);

      foreach (EventOption b in Options)
      {
        if (b.RightMenu)
        {
          ToolStripMenuItem tsmi = rightmenu.Items.Add(b.caption, b.img) as ToolStripMenuItem;
          if (b.shortkey != null)
            tsmi.ShortcutKeyDisplayString = b.shortkey.ToString();
          tsmi.Tag = b;
          tsmi.Click += itm_Click;
          tsmi.Enabled = b.Enabled;

          // The default Enter option is shown bold to mark what Return will trigger.
          if ((b.shortkey != null) && (b.shortkey.IsDefaultKey()))
            tsmi.Font = new Font(tsmi.Font,tsmi.Font.Style | FontStyle.Bold);
        }
      }

      // An empty menu is never shown, so events with no RightMenu options silently ignore the
      // right click.
      if (rightmenu.Items.Count > 0)
        rightmenu.Show(vp, point);
    }

    private void itm_Click(object sender, EventArgs e)
    {
      ToolStripItem itm = sender as ToolStripItem;
      if (itm != null)
      {
        EventOption o = (EventOption)itm.Tag;
        if (null != o)
        {
          SelectedOption = o;
          // Passing false tells overrides the choice came from a menu click rather than a
          // shortkey.
          OptionSelected(o, false);
        }
      }
    }

    /// <summary>
    /// Option ids and captions of the events' key presets. Their texts are not in the sources:
    /// like Lex, each gives an empty string.
    /// </summary>
    protected static string GetEventName(EventData name)
    {
      return string.Empty;
    }
  }

  public class EventOption
  {
    // button definition used for the main form button bar and pop-up menus.

    public string id;
    public string caption;
    public ShortKey shortkey;

    public ToolStripItem itm;
    public bool RightMenu;
    public bool ShowShortkeyOnButton;
    public bool Button = true;
    public bool Enabled = true;
    public Image img;

    public EventOption(
      string id,
      string caption,
      ShortKey sk,
      bool button = true,
      bool right_menu = true,
      bool showshortkeyonbutton = false,
      Image img = null,
      bool enabled = true)
    {
      this.id = id;
      this.caption = caption;
      this.Enabled = enabled;
      this.shortkey = sk;
      this.RightMenu = right_menu;
      this.Button = button;
      this.ShowShortkeyOnButton = showshortkeyonbutton;
      this.img = img;
    }

    /// <summary>
    /// The default key is left out of the label since Return is implied.
    /// </summary>
    public override string ToString()
    {
      if ((shortkey == null) || (shortkey.IsDefaultKey()))
        return caption;
      else
        return shortkey.ToString() + AD.kvm.cbsq + caption;  //$NON-NLS-1$
    }
  }

}
