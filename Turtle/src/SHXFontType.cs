namespace Turtle
{
    /// <summary>The three kinds of SHX file, named by the second word of the file header.</summary>
    public enum SHXFontType
    {
        Shapes,
        BigFont,
        UniFont,
    }
}
