namespace DALVEREX.Nest
{
    /// <summary>
    /// The licence features of the nest commands.
    /// </summary>
    internal enum DD_MODE
    {
        FIGURE_NEST
    }
}
