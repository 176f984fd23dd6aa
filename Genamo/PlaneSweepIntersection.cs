namespace DALVEREX.Genamo
{
    public class PlaneSweepIntersection
    {
    }
}
