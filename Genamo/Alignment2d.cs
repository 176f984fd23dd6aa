namespace DALVEREX.Genamo
{
    /// <summary>
    /// Where a fitted figure is placed in its target box (Calc.CalcFit): at its lower left
    /// corner.
    /// </summary>
    public enum Alignment2d
    {
        LeftBottom
    }
}
