namespace DALVEREX.DORROTRA.CAD
{
    // The pocketing command's colours for the pocket and the work extents (palette indexes).
    public static class EntityColors
    {
        public const int N1_SubLayer_Work = 1;
        public const int N5_Layer_5_Interior = 5;
    }
}
