namespace DALVEREX.DORROTRA.CAD
{
    public static class ExtendedCommandsHandler
    {
        public static readonly string CuttingEdges = "";
        public static readonly string Fence = "";
        public static readonly string Undo = "";
    }
}
