namespace DALVEREX.Nest
{
    /// <summary>
    /// How a nest result takes its colour: from its layer, its block, or the current colour
    /// (the logical colour numbers of DALVEREX.DORROTRA.LogicalColor).
    /// </summary>
    internal enum ColorMethod
    {
        byLayer = DALVEREX.DORROTRA.LogicalColor.ByLayer,
        byBlock = DALVEREX.DORROTRA.LogicalColor.ByBlock,
        byEntity = DALVEREX.DORROTRA.LogicalColor.Undefined
    }
}
