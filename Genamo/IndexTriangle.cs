namespace DALVEREX.Genamo
{
    public class IndexTriangle
    {
    }
}
