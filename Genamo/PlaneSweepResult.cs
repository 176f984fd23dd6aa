namespace DALVEREX.Genamo
{
    /// <summary>
    /// What a PlaneSweep2d callback tells the sweep. The callers name the same three answers in
    /// several ways: go on (nothing found), go on having found something, stop now.
    /// </summary>
    public enum PlaneSweepResult
    {
        OK = 0,
        Continue = 0,
        Pass = 0,
        Reject = 0,
        Ignore = 0,
        Intersection = 0,
        Coincident = 0,

        Register = 1,
        Intersect = 1,
        Result = 1,
        Split = 1,

        Abort = 2,
        Coincidence = 2,
    }
}
