namespace GuppyGUI
{
    /// <summary>
    /// An event of a widget; a handler of a validating event sets Block to keep the focus.
    /// </summary>
    public class GuppyEventArgs
    {
        public GuppyEventArgs(object sender)
        {
            Sender = sender;
        }

        public object Sender;
        public bool Block;
    }
}
