namespace DALVEREX.DORROTRA
{
    /// <summary>The space of a drawing that a command works in.</summary>
    public enum DrawingSpace
    {
        Model,
    }
}
