namespace DALVEREX.Genamo
{
    public class IntervalTree<T>
    {
    }
}
