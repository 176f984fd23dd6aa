namespace DALVEREX.Genamo
{
    public class KDTree2d<T>
    {
    }
}
