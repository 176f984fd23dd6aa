namespace DALVEREX.Nest
{
    /// <summary>
    /// The angles the strip nest turns its parts by.
    /// </summary>
    internal static class Constant
    {
        public const double PI = System.Math.PI;
        public const double PIby2 = System.Math.PI / 2;
        public const double TwoPI = System.Math.PI * 2;
    }
}
