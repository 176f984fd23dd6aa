/*
 * Value type holding one key code, passed inside key event arguments.
 */
namespace GuppyGUI
{
    public struct GuppyKey
    {
        public GuppyKey(KeyCode code)
        {
            KeyCode = code;
        }

        public KeyCode KeyCode;
    }
}
