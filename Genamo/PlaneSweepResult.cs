namespace DALVEREX.Genamo
{
    public class PlaneSweepResult
    {
    }
}
