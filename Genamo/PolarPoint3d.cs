namespace DALVEREX.Genamo
{
    public class PolarPoint3d
    {
    }
}
