namespace DALVEREX.DORROTRA.CAD
{
    public static class CmdOptionsID
    {
        public static readonly string IDC_CLOSE = "";
        public static readonly string IDC_UNDO = "";
    }
}
