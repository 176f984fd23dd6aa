namespace DALVEREX.Genamo
{
    public class KDTree3d<T>
    {
    }
}
