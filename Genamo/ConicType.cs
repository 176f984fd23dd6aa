namespace DALVEREX.Genamo
{
    /// <summary>The kind of a conic section (Conic2d.Type).</summary>
    public enum ConicType
    {
        Ellipse,
        Parabola,
        Hyperbola,
    }
}
