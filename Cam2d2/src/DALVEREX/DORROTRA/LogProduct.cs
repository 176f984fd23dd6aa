namespace DALVEREX.DORROTRA
{    
    /// <summary>
    /// DORROTRA here is an enum member, not the namespace.
    /// </summary>
    public enum LogProduct {DORROTRA, CNC};
}
