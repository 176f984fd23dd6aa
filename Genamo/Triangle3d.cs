namespace DALVEREX.Genamo
{
    public class Triangle3d
    {
    }
}
