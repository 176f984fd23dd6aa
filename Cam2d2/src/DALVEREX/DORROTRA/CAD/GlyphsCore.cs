namespace DALVEREX.DORROTRA.CAD
{
    // A glyph of the command prompts, a hidden string too.
    public static class GlyphsCore
    {
        public static readonly string Chevrons = "";
    }
}
