namespace DALVEREX.DORROTRA.Organizer
{
    /// <summary>
    /// The organizer database's tables that the code names.
    /// </summary>
    internal static class TableNames
    {
        public const string VariableNames = "VariableNames";
    }
}
