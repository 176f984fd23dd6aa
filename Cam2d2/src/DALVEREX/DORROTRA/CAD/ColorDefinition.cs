namespace DALVEREX.DORROTRA.CAD
{
    // Entity colours by index; 258 is not set (the drawing's current colour).
    public static class ColorDefinition
    {
        public const int Default = 258;
    }
}
