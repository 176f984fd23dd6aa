namespace DALVEREX.Genamo
{
    public class Poly3d
    {
    }
}
