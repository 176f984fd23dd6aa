namespace DALVEREX.DORROTRA.DataExchange
{
    /// <summary>
    /// The colour numbers the readers give what they read.
    /// </summary>
    public enum Col
    {
        Red = 1,
        Yellow = 2,
        Green = 3,
        Cyan = 4,
        Blue = 5,
        Magenta = 6,
        White = 7
    }
}
