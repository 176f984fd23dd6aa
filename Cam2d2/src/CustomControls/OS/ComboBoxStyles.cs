/*
 * Win32 combo box style bits held as long. The low two bits form a style number rather than
 * separate flags, so CBS_DROPDOWNLIST 3 equals SIMPLE|DROPDOWN.
 */
namespace CustomControls.OS
{
    public enum ComboBoxStyles : long
    {
        CBS_SIMPLE = 1u,
        CBS_DROPDOWN = 2u,
        CBS_DROPDOWNLIST = 3u,
        CBS_OWNERDRAWFIXED = 0x10u,
        CBS_OWNERDRAWVARIABLE = 0x20u,
        CBS_AUTOHSCROLL = 0x40u,
        CBS_OEMCONVERT = 0x80u,
        CBS_SORT = 0x100u,
        CBS_HASSTRINGS = 0x200u,
        CBS_NOINTEGRALHEIGHT = 0x400u,
        CBS_DISABLENOSCROLL = 0x800u,
        CBS_UPPERCASE = 0x2000u,
        CBS_LOWERCASE = 0x4000u
    }
}
