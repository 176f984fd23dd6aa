namespace DALVEREX.Genamo
{
    public class CollisionGrid2d
    {
    }
}
