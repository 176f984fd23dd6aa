namespace GuppyGUI
{
    /// <summary>
    /// Key codes, with the numbers of the Windows virtual keys.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Back = 8, Tab = 9, Enter = 13, Escape = 27, Space = 32,
        Left = 37, Up = 38, Right = 39, Down = 40, Delete = 46,
        KC_Escape = Escape
    }
}
