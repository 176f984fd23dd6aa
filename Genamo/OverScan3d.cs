namespace DALVEREX.Genamo
{
    public class OverScan3d<T>
    {
    }
}
