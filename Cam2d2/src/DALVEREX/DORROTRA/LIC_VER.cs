namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Program versions a licence may run to: year (since 2000) times 100 plus the quarter.
    /// </summary>
    public enum LIC_VER
    {
        R24_1 = 2401
    }
}
