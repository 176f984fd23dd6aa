namespace DALVEREX.Genamo
{
    public class DelaunayTriangulator
    {
    }
}
