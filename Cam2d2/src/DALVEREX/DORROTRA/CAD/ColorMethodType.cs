namespace DALVEREX.DORROTRA.CAD
{
    // The colour a CAD command gives what it adds: 258 (not set) takes the drawing's current colour.
    public static class ColorMethodType
    {
        public const int byEntity = 258;
    }
}
