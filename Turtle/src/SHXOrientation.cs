namespace Turtle
{
    /// <summary>The orientation byte of an SHX font's info record: 0 horizontal, 2 both.</summary>
    public enum SHXOrientation : byte
    {
        Horizontal = 0,
        Vertical = 1,
        Both = 2,
    }
}
