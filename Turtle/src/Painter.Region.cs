namespace Turtle
{
    public abstract partial class Painter
    {
        /// <summary>
        /// Prepares a region for repeated drawing. The base keeps it as a path; backends may add
        /// their own compiled form.
        /// </summary>
        public virtual CompiledGFXPath CompileRegion(DALVEREX.Genamo.Region2d region, bool filled)
        {
            return new CompiledGFXPath(GeomUtil.RegionToPath(region), null, filled);
        }
    }
}
