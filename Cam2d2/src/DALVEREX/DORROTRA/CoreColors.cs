/*
 * Colour constants: two public selection colours and a shared selection opacity, followed by
 * internal values for each drawing category.
 */
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
    public static class CoreColors
    {
        public const int RGBSelectWindow=0x000000FF;      //windows selection in shell  , blue
        public const int RGBSelectCrossing = 0x00008000;      //crossing selection in shell, green

        /// <summary>
        /// A fraction from 0 to 1; 0.15 means 15 percent opacity.
        /// </summary>
        public const double SelectionOpacity = 0.15;

        /// <summary>
        /// Several internal values repeat: RGBOtherObjects and RGBSheet are both 0x000006,
        /// RGBMarking and RGBSelect are both 0x000002, and RGBPartBorder and RGBGhostParts are both
        /// 0x0000FC.
        /// </summary>
        internal const int RGBPart = 0x000075; //part color
        internal const int RGBDBPart = 0x0000AD;
        internal const int RGBOtherObjects = 0x000006;
        internal const int RGBMarking = 0x000002;
        internal const int RGBDrilling = 0x0000E7;
        internal const int RGBPartBorder = 0x0000FC;
        internal const int RGBSelect = 0x000002;
        internal const int RGBSheetCollar = 0x0000FD;
        internal const int RGBSheet = 0x000006; //sheet color
        internal const int RGBCutting = 0x000001;
        internal const int RGBLead = 0x000003;
        internal const int RGBGhostParts = 0x0000FC;
        internal const int RGBCutOrder = 0x0000AB;
    }
}
