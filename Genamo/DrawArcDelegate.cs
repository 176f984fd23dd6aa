namespace DALVEREX.Genamo
{
    /// <summary>Debug drawing hook: an arc in a colour.</summary>
    public delegate void DrawArcDelegate(Arc2d a, int color);
}
