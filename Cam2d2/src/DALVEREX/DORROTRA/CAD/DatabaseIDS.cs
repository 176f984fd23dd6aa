namespace DALVEREX.DORROTRA.CAD
{
    public static class DatabaseIDS
    {
        public static readonly string default_ = "";
    }
}
