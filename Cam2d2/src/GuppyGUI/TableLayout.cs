namespace GuppyGUI
{
    /// <summary>
    /// A row or column of widgets without a frame.
    /// </summary>
    public class TableLayout : Frame
    {
        public TableLayout(CompositeWidget parent) : base(parent, null, false)
        {
        }
    }
}
