namespace DALVEREX.Genamo
{
    public class GeometryGrid3d<T>
    {
    }
}
