namespace DALVEREX.Genamo
{
    public class BitGrid
    {
    }
}
