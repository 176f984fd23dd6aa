/*
 * Represents a keyboard shortcut as one key plus Shift, Ctrl and Alt flags, built from a key
 * event, a Keys value or text such as "Ctrl+Shift+S". ToString writes it back out with the
 * modifiers in the fixed order Ctrl, Shift, Alt, and the parser reads that text back.
 * MatchesKeyEvent compares a live key event, and Equals and GetHashCode let shortcuts be compared
 * or used as dictionary keys.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace DALVEREX.DORROTRA
{
    public class ShortCutEx
    {
        /// <summary>
        /// True when no key is set, including when the text given to the parser named no known key.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return this.key == Keys.None;
            }
        }
        public ShortCutEx(KeyEventArgs karg)
        {
            this.key = karg.KeyCode;
            this.shift = karg.Shift;
            this.ctrl = karg.Control;
            this.alt = karg.Alt;
        }
        public ShortCutEx(string str)
        {
            shift = alt = ctrl = false;
            key = Keys.None;
            if (str == null || str == Languages.MultilingualResource.GetMultilingualString(""))
                return;
            // Tokens are compared in upper case under the invariant culture, so "ctrl+s" and
            // "CTRL+S" parse the same. If several tokens are not modifiers, the last one that
            // matches a key wins.
            string[] strs = str.Split(new char[] { '+' });
            foreach (string st in strs)
            {
                string s = st.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
                if (s == Languages.MultilingualResource.GetMultilingualString("SHIFT"))
                {
                    shift = true;
                }
                else if (s == Languages.MultilingualResource.GetMultilingualString("CTRL"))
                {
                    ctrl = true;
                }
                else if (s == Languages.MultilingualResource.GetMultilingualString("ALT"))
                {
                    alt = true;
                }
                else
                {
                    // A token starting with a digit gets a D prefix, so "5" is looked up as D5,
                    // the Keys name for that digit key.
                    if (s.Length > 0 && Char.IsDigit(s[0]))
                    {
                        s = Languages.MultilingualResource.GetMultilingualString("D") + s;
                    }
                    // Linear search through the Keys enum names, ignoring case; the first name
                    // that matches wins.
                    foreach (Keys kv in Enum.GetValues(typeof(Keys)))
                    {
                        if (kv.ToString().ToUpper(System.Globalization.CultureInfo.InvariantCulture) == s)
                        {
                            key = kv;
                            break;
                        }
                    }
                }
                //end of one key name
            }
            // Text that names no known key is reported, and the shortcut stays empty even if
            // modifiers were parsed.
            if (key == Keys.None)
            {
                CoreAPI.WriteLine(Languages.MultilingualResource.GetMultilingualString("//shortcutkeyerr ") + str + Languages.MultilingualResource.GetMultilingualString(""));
            }
        }
        public override string ToString()
        {
            if (key == Keys.None)
            {
                return Languages.MultilingualResource.GetMultilingualString("");
            }
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (ctrl)
            {
                sb.Append(Languages.MultilingualResource.GetMultilingualString("CTRL+"));
            }
            if (shift)
            {
                sb.Append(Languages.MultilingualResource.GetMultilingualString("SHIFT+"));
            }
            if (alt)
            {
                sb.Append(Languages.MultilingualResource.GetMultilingualString("ALT+"));
            }
            string str = key.ToString();
            // Reverses the digit prefix so the text reads naturally: Keys.D5 with Ctrl becomes
            // "CTRL+5", which parses back to the same shortcut.
            if (str.Length == 2 && str.StartsWith(Languages.MultilingualResource.GetMultilingualString("D")))
            {
                str = str.Substring(1);
            }
            sb.Append(str);
            return sb.ToString();
        }
        /// <summary>
        /// Every modifier must match exactly, so Ctrl+S does not match a Ctrl+Shift+S event.
        /// KeyCode carries no modifier bits.
        /// </summary>
        public bool MatchesKeyEvent(KeyEventArgs ke)
        {
            if (ke.Shift != shift) return false;
            if (ke.Control != ctrl) return false;
            if (ke.Alt != alt) return false;
            if (ke.KeyCode != key) return false;
            return true;
        }
        /// <summary>
        /// Merges the key and the modifier flags into one KeyData value: S with Ctrl becomes Keys.S
        /// | Keys.Control, whose KeyCode is S and whose Control property is true.
        /// </summary>
        public KeyEventArgs ToKeyEventArgs()
        {
            Keys k = key;
            if (shift)
            {
                k = k | Keys.Shift;
            }
            if (ctrl)
            {
                k = k | Keys.Control;
            }
            if (alt)
            {
                k = k | Keys.Alt;
            }
            return new KeyEventArgs(k);
        }

        [DllImport("user32", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int GetKeyNameTextW(uint lParam, System.Text.StringBuilder lpString, int nSize);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern uint MapVirtualKeyW(uint uCode, uint uMapType);

        public override bool Equals(object obj)
        {
            ShortCutEx sx = obj as ShortCutEx;
            if (sx != null)
            {
                return this.key == sx.key && this.shift == sx.shift && this.ctrl == sx.ctrl && this.alt == sx.alt;
            }
            else
            {
                // Any other object falls back to object.Equals.
                return base.Equals(obj);
            }
        }
        public override int GetHashCode()
        {
            // Only the key is hashed, which stays consistent with Equals. Shortcuts that differ
            // only in their modifiers share a hash but still compare unequal.
            return this.key.GetHashCode();
        }
        private Keys key;
        private bool shift;
        private bool ctrl;
        private bool alt;

        /// <summary>
        /// A key with its modifiers (Keys.Z | Keys.Control).
        /// </summary>
        public ShortCutEx(Keys keydata) : this(new KeyEventArgs(keydata))
        {
        }
    }

}
