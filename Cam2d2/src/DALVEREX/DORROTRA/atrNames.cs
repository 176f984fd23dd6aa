/*
 * Holds the fixed string keys of an entity's built-in attributes as compile-time constants; the
 * key for the type is the only one written in upper case.
 */
namespace DALVEREX.DORROTRA
{
    /// <summary>The names of an entity's built-in attributes (Entity.GetAttribute/SetAttribute).</summary>
    public static class atrNames
    {
        public const string Color = "Color";
        public const string Layer = "Layer";
        public const string Length = "Length";
        public const string Type = "TYPE";
        public const string Selected = "Selected";
        public const string Extents = "Extents";
        public const string Z = "Z";
        public const string LineWeightID = "LineWeightID";
    }
}
