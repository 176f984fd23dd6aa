namespace DALVEREX.Genamo
{
    public class SpanGrid
    {
    }
}
