namespace DALVEREX.Genamo
{
    public class FastInside
    {
    }
}
