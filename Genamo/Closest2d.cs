namespace DALVEREX.Genamo
{
    public class Closest2d<T>
    {
    }
}
