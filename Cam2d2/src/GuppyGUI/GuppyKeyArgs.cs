/*
 * Event arguments carrying a sender plus a key code wrapped in a GuppyKey.
 */
namespace GuppyGUI
{
    public class GuppyKeyArgs : GuppyEventArgs
    {
        public GuppyKeyArgs(object sender, KeyCode code) : base(sender)
        {
            Key = new GuppyKey(code);
        }

        public GuppyKey Key;
    }
}
