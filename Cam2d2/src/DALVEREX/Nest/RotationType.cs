namespace DALVEREX.Nest
{
    /// <summary>
    /// How a part may be turned: only by its own rotations, or freely (every 10 degrees).
    /// </summary>
    internal static class RotationType
    {
        public const int Fixed = 0;
        public const int Free = 1;
    }
}
