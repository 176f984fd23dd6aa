namespace DALVEREX.Genamo
{
    public class Arc3d
    {
    }
}
