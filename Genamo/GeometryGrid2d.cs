namespace DALVEREX.Genamo
{
    public class GeometryGrid2d<T>
    {
    }
}
