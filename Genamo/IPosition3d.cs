namespace DALVEREX.Genamo
{
    /// <summary>Anything with a position in space, for KDTree3d.</summary>
    public interface IPosition3d
    {
        double X { get; }
        double Y { get; }
        double Z { get; }
    }
}
