namespace DALVEREX.DORROTRA.CAD
{
    // The skew command's caption, a hidden string too.
    public static class Res
    {
        public static readonly string COMMAND_CAPTION_BLKSKEW = "";
    }
}
