namespace DORROTRA.Piping
{
    /// <summary>
    /// Where round the pipe's cross-section the unfolded strip of a Connection is cut open
    /// (Connection.SplitIndex), counter-clockwise from East.
    /// </summary>
    public enum SplitPoint
    {
        East,
        NorthEast,
        North,
        NorthWest,
        West,
        SouthWest,
        South,
        SouthEast
    }
}
