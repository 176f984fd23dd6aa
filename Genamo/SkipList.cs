namespace DALVEREX.Genamo
{
    public class SkipList<T>
    {
    }
}
