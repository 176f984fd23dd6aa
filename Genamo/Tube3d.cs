namespace DALVEREX.Genamo
{
    public class Tube3d
    {
    }
}
