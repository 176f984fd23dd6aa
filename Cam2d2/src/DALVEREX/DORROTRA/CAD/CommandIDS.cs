namespace DALVEREX.DORROTRA.CAD
{
    // The dimension commands' ids and setting names (CommandDim.cs), hidden strings too.
    public static class CommandIDS
    {
        public static readonly string CommandDimAngular = "";
        public static readonly string CommandDimDiameter = "";
        public static readonly string CommandDimLeader = "";
        public static readonly string CommandDimLinear = "";
        public static readonly string CommandDimPosition = "";
        public static readonly string CommandDimRadius = "";
        public static readonly string CommandDimSettings = "";
        public static readonly string CommandSketch = "";
    }
}
