/*
 * Pairs a GFXPath with a double DX, both read-only once the constructor sets them.
 */
namespace Turtle
{
    internal class GFNGlyph
    {
        public readonly double DX;
        public readonly GFXPath Path;

        public GFNGlyph(GFXPath path, double dx)
        {
            Path = path;
            DX = dx;
        }
    }
}
