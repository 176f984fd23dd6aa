namespace DALVEREX.Genamo
{
    public class Quad3d
    {
    }
}
