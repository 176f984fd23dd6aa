namespace DALVEREX.Genamo
{
    public class ExtentsGrid2d<T>
    {
    }
}
