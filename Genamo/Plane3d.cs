namespace DALVEREX.Genamo
{
    public class Plane3d
    {
    }
}
