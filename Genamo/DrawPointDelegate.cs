namespace DALVEREX.Genamo
{
    /// <summary>Debug drawing hook: a point in a colour.</summary>
    public delegate void DrawPointDelegate(Point2d p, int color);
}
