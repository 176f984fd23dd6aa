using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Cam2d2.Bev5xV2
{
  /// <summary>
  /// A combination of Key presses.
  /// </summary>
  public class ShortKey
  {
    private Keys key;

    private bool ctrl;

    private bool shift;

    private bool alt;

    // Summary:
    //    Initializes a new instance of the ShortKey class. 
    //
    // Parameters:
    //   key:
    //     The key press.
    //
    //   ctrl:
    //     If true, use the Ctrl keypress
    //
    //   alt:
    //     If true, use the Ald keypress
    //
    //   shift:
    //     If true, use the shift keypress
    public ShortKey(Keys key, bool ctrl = false, bool shift = false, bool alt = false)
    {
      this.key = key;
      this.ctrl = ctrl;
      this.shift = shift;
      this.alt = alt;
    }

    /// <summary>
    /// Construct a shortkey combo from a string
    /// </summary>
    /// <param name="str"></param>
    public ShortKey(string str)
    {
      // Tokens are matched case-insensitively; unrecognised tokens leave key as Keys.None rather
      // than failing, and a later key token overwrites an earlier one.
      string[] words = str.Split(new char[] { '+' });
      shift = false;
      alt = false;
      ctrl = false;
      key = Keys.None;
      foreach (string s in words)
      {
        string word = s.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
        if (word == AD.kvm.ipf)
          shift = true;
        else if (word == AD.kvm.ipg)
          ctrl = true;
        else if (word == AD.kvm.iph)
          alt = true;
        else
        {
          // Hack...there should really be a function somewhere to do this
          if ((word.Length > 0) && char.IsDigit(word[0]))
            word = AD.kvm.efj + word;

          // Linear scan over every Keys name; the first case-insensitive match wins, which matters
          // where enum values share names.
          foreach (Keys x in Enum.GetValues(typeof(Keys)))
          {
            if (x.ToString().ToUpper(System.Globalization.CultureInfo.InvariantCulture) == word)
            {
              key = x;
              break;
            }
          }
        }
      }
    }

    /// <summary>
    /// TRUe if this is the default "Enter" key
    /// </summary>
    /// <returns>True if default</returns>
    public bool IsDefaultKey()
    {
      return ((key == Keys.Return) && (!ctrl) && (!shift) && (!alt));
    }

    /// <summary>
    /// TRUE if the event matches that shortkey
    /// </summary>
    /// <param name="ke">Event</param>
    /// <returns>match</returns>
    public bool MatchesKeyEvent(KeyEventArgs ke)
    {
      // the shiftness must match
      if (ke.Shift != shift)
        return false;

      // the controlness must match
      if (ke.Control != ctrl)
        return false;

      // the alrness must match
      if (ke.Alt != alt)
        return false;

      // The modifier checks above already passed, so only the key code decides here, with one
      // exception for the period key.
      if (ke.KeyCode != key)
      {
        // Special handling for the period key during number entry.
        if (( key == Keys.OemPeriod) && (ke.ToString()== AD.kvm.fjf))
          return true;


        return false;
      }
      return true;
    }

    /// <summary>
    /// Convert a shortkey to a displayable string
    /// </summary>
    /// <returns>as a string</returns>
    public override string ToString()
    {
      List<string> l = new List<string>();
      if (ctrl)
        l.Add(AD.kvm.jiq);
      if (shift)
        l.Add(AD.kvm.jir);
      if (alt)
        l.Add(AD.kvm.jis);

      // KeysConverter gives the localized display name, so this text is for display and may not
      // parse back through the string constructor.
      KeysConverter kc = new KeysConverter();
      string m = kc.ConvertTo(key, typeof(string)) as string;
      l.Add(m);

      return string.Join(AD.kvm.ecn, l);
    }

    /// <summary>
    /// Hashing only the key is consistent with Equals, since equal shortkeys always share a key;
    /// combos differing only in modifiers collide.
    /// </summary>
    public override int GetHashCode()
    {
      return key.GetHashCode();
    } 

    public override bool Equals(object obj)
    {
      if (obj is ShortKey)
      {
        ShortKey c = obj as ShortKey;
        if ((c.shift == this.shift) && (c.ctrl == this.ctrl) && (c.alt == this.alt) && (this.key == c.key))
          return true;
        else
          return false;
      }
      else
        return base.Equals(obj);  
    }
  }
}
